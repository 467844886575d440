using System.Windows.Forms;

namespace SharedCS
{
    /// <summary>
    /// The base of every dialog: it keeps the product's resource accessor and shows its icon.
    /// </summary>
    public class NXForm : Form
    {
        protected IResourceAccessor _resourceAccessor;

        public NXForm()
        {
        }

        public NXForm(IResourceAccessor resourceAccessor)
        {
            _resourceAccessor = resourceAccessor;
            if (resourceAccessor?.ApplicationIcon != null)
            {
                Icon = resourceAccessor.ApplicationIcon;
            }
        }

        /// <summary>
        /// Leaves a combo box item to the list's own drawing.
        /// </summary>
        protected void ComboBoxEdit_OnDrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
        {
        }
    }
}
