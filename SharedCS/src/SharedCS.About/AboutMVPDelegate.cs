using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Model;

namespace SharedCS.About
{
    /// <summary>
    /// Shows the About box and passes on the button it was closed with.
    /// </summary>
    public class AboutMVPDelegate
    {
        public delegate void ButtonClickedHandler();
        public event ButtonClickedHandler EnterCodeClicked;
        public event ButtonClickedHandler EnterNewKeyClicked;
        public event ButtonClickedHandler ShowLicenceButtonClicked;

        private readonly IRegisterProduct _registerProduct;
        private readonly IResourceAccessor _resourceAccessor;
        private readonly string _productTitle;
        private readonly string _version;
        private readonly string _copyright;

        /// <param name="isMetered">Unused: this product has no metered licence.</param>
        /// <param name="isSubscription">Unused: this product has no subscription licence.</param>
        public AboutMVPDelegate(IRegisterProduct registerProduct, IResourceAccessor resourceAccessor, string productTitle, bool isMetered,
            string version, string copyright, bool isSubscription)
        {
            _registerProduct = registerProduct;
            _resourceAccessor = resourceAccessor;
            _productTitle = productTitle;
            _version = version;
            _copyright = copyright;
        }

        public void OnAbout()
        {
            AboutDetails details = null;
            // The details start as null and are filled through the ref argument. AboutDlg reads
            // their fields, so they must come back non-null.
            _registerProduct.GetAboutDetails(ref details, false);
            AboutDlg.Choice choice;
            using (var dlg = new AboutDlg(_resourceAccessor, _productTitle, _version, _copyright, details))
            {
                dlg.ShowDialog();
                // Chosen is copied out before the using block disposes the form.
                choice = dlg.Chosen;
            }
            // The events fire only after the About box has closed, so a handler can open the next
            // dialog without the About box still showing.
            switch (choice)
            {
                case AboutDlg.Choice.EnterCode:
                    EnterCodeClicked?.Invoke();
                    break;
                case AboutDlg.Choice.EnterNewKey:
                    EnterNewKeyClicked?.Invoke();
                    break;
                case AboutDlg.Choice.ShowLicence:
                    ShowLicenceButtonClicked?.Invoke();
                    break;
            }
        }
    }
}
