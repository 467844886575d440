using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SharedCS.Configuration;

namespace SharedCS.LicenceDialog
{
    /// <summary>
    /// Names the product's licence file and the licence dialog's title.
    /// </summary>
    public abstract class LicenceProviderBase
    {
        /// <summary>
        /// The licence file's name, in the folder of the provider's assembly, for a two-letter UI language id.
        /// </summary>
        protected internal abstract string LicenceForLanguage(string langId);

        public abstract string DialogTitle { get; }
    }

    /// <summary>
    /// Shows the licence in the current UI language.
    /// </summary>
    public class LicenceDialogMVP
    {
        private readonly LicenceProviderBase _provider;
        private readonly IResourceAccessor _resourceAccessor;

        /// <param name="config">Unused: the licence is only shown, never accepted here.</param>
        public LicenceDialogMVP(LicenceProviderBase provider, IResourceAccessor resourceAccessor, IConfigWrapper config)
        {
            _provider = provider;
            _resourceAccessor = resourceAccessor;
        }

        public void OnShowLicence()
        {
            string fileName = _provider.LicenceForLanguage(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            using (var dlg = new LicenceDlg(_resourceAccessor, _provider.DialogTitle, Path.Combine(Path.GetDirectoryName(_provider.GetType().Assembly.Location), fileName)))
            {
                dlg.ShowDialog();
            }
        }
    }

    /// <summary>
    /// The licence's RTF text, read-only, with a Close button.
    /// </summary>
    public class LicenceDlg : NXForm
    {
        public LicenceDlg(IResourceAccessor resourceAccessor, string title, string rtfPath)
            : base(resourceAccessor)
        {
            Text = title;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(600, 450);
            var licenceText = new RichTextBox { Name = "licenceText", Dock = DockStyle.Fill, ReadOnly = true };
            licenceText.LoadFile(rtfPath, RichTextBoxStreamType.RichText);
            var closeButton = new Button { Name = "closeButton", Text = resourceAccessor.LicenceDialogClose, Dock = DockStyle.Bottom, Height = 30, DialogResult = DialogResult.Cancel };
            Controls.Add(licenceText);
            Controls.Add(closeButton);
            AcceptButton = CancelButton = closeButton;
            ActiveControl = closeButton;
        }
    }
}
