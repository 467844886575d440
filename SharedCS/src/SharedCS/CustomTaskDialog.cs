/*
 * Builds a modal two-button WinForms dialog in code and returns which button closed it. Icon,
 * header and content are laid out top to bottom, and the buttons go below them. The config's
 * acceptButton and cancelButton choose which of the two buttons Enter and Escape press, and
 * acceptButton also gets the focus. TaskDialogOpen is true only while ShowDialog is running.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SharedCS
{
    /// <summary>
    /// What a task dialog shows, and which of its two buttons Enter and Escape press.
    /// </summary>
    public class CustomTaskDialogConfig
    {
        public Form parent;
        public string titleString;
        public string headerString;
        public string contentString;
        public Bitmap icon;
        public string button1String;
        public string button2String;
        public CustomTaskDialog.ButtonEnum acceptButton;
        public CustomTaskDialog.ButtonEnum cancelButton;
    }

    /// <summary>
    /// A modal message box with an icon, a header, a text and two buttons.
    /// </summary>
    public static class CustomTaskDialog
    {
        public enum ButtonEnum { Button1, Button2 }

        public static bool TaskDialogOpen { get; private set; }

        /// <summary>
        /// Shows the dialog over config.parent and returns the button pressed; closing the window
        /// counts as the cancel button.
        /// </summary>
        public static ButtonEnum ShowCustomTaskDialogSync(CustomTaskDialogConfig config)
        {
            // Closing the window by its frame runs no button handler, so this starting value is
            // what gets returned.
            ButtonEnum result = config.cancelButton;
            using (var form = new Form())
            {
                form.Text = config.titleString;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Controls.Add(new PictureBox { Image = config.icon, Location = new Point(12, 12), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom });
                var header = new Label { Text = config.headerString, Font = new Font(form.Font.FontFamily, 11f, FontStyle.Bold) };
                var content = new Label { Text = config.contentString };
                int y = 12;
                foreach (var label in new[] { header, content })
                {
                    label.Location = new Point(56, y);
                    label.Size = label.GetPreferredSize(new Size(360, 0));
                    form.Controls.Add(label);
                    // Each label pushes y down by its own height plus a 12-pixel gap, so the
                    // content starts below the header however many lines the header wraps to.
                    y = label.Bottom + 12;
                }
                var buttons = new Button[2];
                foreach (ButtonEnum b in new[] { ButtonEnum.Button1, ButtonEnum.Button2 })
                {
                    // Button1 sits at x 210 and Button2 at x 316; 316 + 100 = 416 leaves a
                    // 12-pixel margin in the 428-pixel-wide client area.
                    var button = new Button { Text = b == ButtonEnum.Button1 ? config.button1String : config.button2String, Size = new Size(100, 25), Location = new Point(b == ButtonEnum.Button1 ? 210 : 316, y + 8) };
                    // Each lambda captures its own b, because a foreach variable is fresh on every
                    // pass; pressing a button records it and then closes the form.
                    button.Click += (s, e) => { result = b; form.Close(); };
                    form.Controls.Add(button);
                    buttons[(int)b] = button;
                }
                // The buttons start at y + 8 and are 25 pixels high, so they end at y + 33; adding
                // 45 leaves a 12-pixel bottom margin.
                form.ClientSize = new Size(428, y + 45);
                // Button1 is 0 and Button2 is 1, so each enum value indexes its own button in the
                // array.
                form.AcceptButton = buttons[(int)config.acceptButton];
                form.CancelButton = buttons[(int)config.cancelButton];
                form.ActiveControl = buttons[(int)config.acceptButton];
                TaskDialogOpen = true;
                try
                {
                    form.ShowDialog(config.parent);
                }
                finally
                {
                    // This runs in a finally block, so the flag is cleared even if ShowDialog
                    // throws.
                    TaskDialogOpen = false;
                }
            }
            return result;
        }
    }
}
