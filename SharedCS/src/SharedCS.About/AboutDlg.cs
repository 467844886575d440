/*
 * Builds the About box in code, with labels stacked at fixed heights and a row of buttons at y
 * 133. Each button's click stores its Choice in Chosen and closes the form, so the caller reads
 * Chosen after ShowDialog returns. Closing from the window frame runs no click handler, which
 * leaves Chosen at None.
 */
using System.Drawing;
using System.Windows.Forms;
using SharedCS.RegistrationEntry;

namespace SharedCS.About
{
    /// <summary>
    /// The About box: title, version, copyright and registration state. Enter Code (unregistered) or
    /// Enter New Key (registered), Licence and Close each close it, leaving their choice in Chosen.
    /// </summary>
    public class AboutDlg : NXForm
    {
        public enum Choice { None, EnterCode, EnterNewKey, ShowLicence }

        public Choice Chosen { get; private set; }

        public AboutDlg(IResourceAccessor resourceAccessor, string productTitle, string version, string copyright, AboutDetails details)
            : base(resourceAccessor)
        {
            Text = string.Format(Properties.Resources.AboutTitle, productTitle);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 170);
            // The bold font replaces the label's own at the same family and 12 points, so the
            // title stands out from the other lines.
            AddLabel("titleLabel", productTitle, 12).Font = new Font(Font.FontFamily, 12f, FontStyle.Bold);
            AddLabel("versionLabel", string.Format(Properties.Resources.AboutVersion, version), 44);
            AddLabel("copyrightLabel", copyright, 66);
            // Not registered wins over expiry: with IsRegistered false the text is
            // AboutNotRegistered whatever IsExpired says. Only a registered, expired licence shows
            // ExpiryDate, and only a registered, unexpired one shows Name.
            string state = !details.IsRegistered ? Properties.Resources.AboutNotRegistered
                : details.IsExpired ? string.Format(Properties.Resources.AboutExpired, details.ExpiryDate)
                : string.Format(Properties.Resources.AboutRegisteredTo, details.Name);
            AddLabel("registrationLabel", state, 98);
            // The first button slot at x 12 holds Enter New Key or Enter Code, never both.
            if (details.IsRegistered)
            {
                AddButton("enterNewKeyButton", Properties.Resources.AboutEnterNewKey, 12, Choice.EnterNewKey);
            }
            else
            {
                AddButton("enterCodeButton", Properties.Resources.AboutEnterCode, 12, Choice.EnterCode);
            }
            AddButton("licenceButton", Properties.Resources.AboutShowLicence, 138, Choice.ShowLicence);
            // Close serves as both the Enter and Escape button, and its choice None tells the
            // caller to do nothing.
            CancelButton = AcceptButton = AddButton("closeButton", resourceAccessor.MsgBoxButtonClose, 294, Choice.None);
        }

        private Label AddLabel(string name, string text, int y)
        {
            var label = new Label { Name = name, Text = text, AutoSize = true, Location = new Point(12, y) };
            Controls.Add(label);
            return label;
        }

        private Button AddButton(string name, string text, int x, Choice choice)
        {
            // Every button is 114 wide on the same row, so x 12, 138 and 294 end at 126, 252 and
            // 408, which leaves 12 pixels before the 420-wide client edge.
            var button = new Button { Name = name, Text = text, Location = new Point(x, 133), Size = new Size(114, 25) };
            // The lambda captures this call's choice, so each button reports its own value.
            button.Click += (s, e) => { Chosen = choice; Close(); };
            Controls.Add(button);
            return button;
        }
    }
}
