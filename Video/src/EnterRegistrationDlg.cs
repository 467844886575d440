/*
 * Registration entry dialog. It collects a company name and a registration code and hands them to
 * OkClicked subscribers. The dialog does not close on OK; the subscriber calls CloseDialog, or it
 * shows feedback through EnterWaitState, LeaveWaitState and UpdateWarning.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using SharedCS.RegistrationEntry.View;

namespace Video
{
    public partial class EnterRegistrationDlg : SharedCS.NXForm, IEnterRegistration
    {
        public event OkClickedHandler OkClicked = delegate { };

        public EnterRegistrationDlg(SharedCS.IResourceAccessor iResourceAccessor)
            : base(iResourceAccessor)
        {
            InitializeComponent();
            // Builds a one-image 32-bit list so the warning icon can be shown by the label at
            // index 0.
            var imgList = new ImageList();
            imgList.ColorDepth = ColorDepth.Depth32Bit;
            var imgWarning = SharedCS.Properties.Resources.Warning;
            imgList.Images.Add(imgWarning);
            warningIconLabel.Appearance.ImageList = imgList;
            warningIconLabel.Appearance.ImageIndex = 0;
        }

        public void ShowEnterRegistrationView()
        {
            // Clears any earlier message and link, so every showing starts without a warning.
            UpdateWarning(null /*msg*/, null /*url*/);
            ShowDialog();
        }

        public void CloseDialog()
        {
            Close();
        }

        public void EnterWaitState(string msg)
        {
            warningLabel.Text = msg;
            // Stores the message in the label but keeps it hidden. Only UpdateWarning makes the
            // label visible.
            warningLabel.Visible = false;
            this.UseWaitCursor = true;
        }

        public void LeaveWaitState()
        {
            UseWaitCursor = false;
        }

        public void UpdateWarning(string msg, string url)
        {
            warningLabel.Text = msg;
            // The icon and the text appear together, and only for a non-empty message. Null or ""
            // hides both.
            warningLabel.Visible = warningIconLabel.Visible = !string.IsNullOrEmpty(msg);
            moreInfoHyperLink.Text = url;
            moreInfoHyperLink.Visible = !string.IsNullOrEmpty(url);
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            if (OkClicked != null)
            {
                // The name is passed as typed, while the code is trimmed and uppercased, so "
                // ab12-cd " becomes "AB12-CD".
                OkClicked(companyNameTextEdit.Text, registrationCodeTextEdit.Text.Trim().ToUpper());
            }
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void hyperLinkEdit1_OpenLink(object sender, OpenLinkEventArgs e)
        {
            new SharedCS.HelpDocProvider().ShowHelp("Evaluation and Registration.html#WhatChangesRegistration");
        }

        public void SetTitleText(string text)
        {
        }

        public void SetTopText(string text)
        {
        }

        public void SetHyperlinkVisibility(bool isVisible)
        {
        }

        public void SetHyperlinkText(string text)
        {
        }

        public delegate void OkClickedHandler(string name, string code);
    }
}
