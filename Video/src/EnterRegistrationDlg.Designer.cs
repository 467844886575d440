namespace Video
{
    partial class EnterRegistrationDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnterRegistrationDlg));
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.companyNameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.registrationCodeTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.okButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.warningIconLabel = new DevExpress.XtraEditors.LabelControl();
            this.warningLabel = new DevExpress.XtraEditors.LabelControl();
            this.moreInfoHyperLink = new DevExpress.XtraEditors.HyperLinkEdit();
            ((System.ComponentModel.ISupportInitialize)(this.companyNameTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.registrationCodeTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.moreInfoHyperLink.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            // 
            // labelControl3
            // 
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Name = "labelControl3";
            // 
            // companyNameTextEdit
            // 
            resources.ApplyResources(this.companyNameTextEdit, "companyNameTextEdit");
            this.companyNameTextEdit.Name = "companyNameTextEdit";
            this.companyNameTextEdit.Properties.MaxLength = 36;
            // 
            // registrationCodeTextEdit
            // 
            resources.ApplyResources(this.registrationCodeTextEdit, "registrationCodeTextEdit");
            this.registrationCodeTextEdit.Name = "registrationCodeTextEdit";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // warningIconLabel
            // 
            resources.ApplyResources(this.warningIconLabel, "warningIconLabel");
            this.warningIconLabel.Name = "warningIconLabel";
            // 
            // warningLabel
            // 
            this.warningLabel.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("warningLabel.Appearance.ForeColor")));
            this.warningLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.warningLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.warningLabel, "warningLabel");
            this.warningLabel.Name = "warningLabel";
            // 
            // moreInfoHyperLink
            // 
            resources.ApplyResources(this.moreInfoHyperLink, "moreInfoHyperLink");
            this.moreInfoHyperLink.Name = "moreInfoHyperLink";
            this.moreInfoHyperLink.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("moreInfoHyperLink.Properties.Appearance.BackColor")));
            this.moreInfoHyperLink.Properties.Appearance.BorderColor = ((System.Drawing.Color)(resources.GetObject("moreInfoHyperLink.Properties.Appearance.BorderColor")));
            this.moreInfoHyperLink.Properties.Appearance.Options.UseBackColor = true;
            this.moreInfoHyperLink.Properties.Appearance.Options.UseBorderColor = true;
            this.moreInfoHyperLink.Properties.AppearanceDisabled.BackColor = ((System.Drawing.Color)(resources.GetObject("moreInfoHyperLink.Properties.AppearanceDisabled.BackColor")));
            this.moreInfoHyperLink.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.moreInfoHyperLink.Properties.AppearanceFocused.BackColor = ((System.Drawing.Color)(resources.GetObject("moreInfoHyperLink.Properties.AppearanceFocused.BackColor")));
            this.moreInfoHyperLink.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.moreInfoHyperLink.Properties.AppearanceReadOnly.BackColor = ((System.Drawing.Color)(resources.GetObject("moreInfoHyperLink.Properties.AppearanceReadOnly.BackColor")));
            this.moreInfoHyperLink.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.moreInfoHyperLink.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.moreInfoHyperLink.Properties.Caption = resources.GetString("moreInfoHyperLink.Properties.Caption");
            this.moreInfoHyperLink.Properties.ImageAlignment = DevExpress.Utils.HorzAlignment.Default;
            // 
            // EnterRegistrationDlg
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.moreInfoHyperLink);
            this.Controls.Add(this.warningIconLabel);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.registrationCodeTextEdit);
            this.Controls.Add(this.companyNameTextEdit);
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterRegistrationDlg";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.companyNameTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.registrationCodeTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.moreInfoHyperLink.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.TextEdit companyNameTextEdit;
        private DevExpress.XtraEditors.TextEdit registrationCodeTextEdit;
        private DevExpress.XtraEditors.SimpleButton okButton;
        private DevExpress.XtraEditors.SimpleButton cancelButton;
        private DevExpress.XtraEditors.LabelControl warningIconLabel;
        private DevExpress.XtraEditors.LabelControl warningLabel;
        private DevExpress.XtraEditors.HyperLinkEdit moreInfoHyperLink;
    }
}
