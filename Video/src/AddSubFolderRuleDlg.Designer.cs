namespace Video
{
    partial class AddSubFolderRuleDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddSubFolderRuleDlg));
            this.folderDivider = new DevExpress.XtraEditors.LabelControl();
            this.addSubFolderRuleFolderView = new LogicNP.FolderViewControl.FolderView();
            this.warningLabel = new DevExpress.XtraEditors.LabelControl();
            this.saveLocationButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelLocationButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // folderDivider
            // 
            resources.ApplyResources(this.folderDivider, "folderDivider");
            this.folderDivider.LineVisible = true;
            this.folderDivider.Name = "folderDivider";
            // 
            // addSubFolderRuleFolderView
            // 
            resources.ApplyResources(this.addSubFolderRuleFolderView, "addSubFolderRuleFolderView");
            this.addSubFolderRuleFolderView.Name = "addSubFolderRuleFolderView";
            this.addSubFolderRuleFolderView.AfterSelect += new LogicNP.FolderViewControl.AfterSelectHandler(this.AddSubFolderRuleFolderView_AfterSelect);
            // 
            // warningLabel
            // 
            resources.ApplyResources(this.warningLabel, "warningLabel");
            this.warningLabel.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("warningLabel.Appearance.ForeColor")));
            this.warningLabel.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.warningLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.warningLabel.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.warningLabel.Name = "warningLabel";
            // 
            // saveLocationButton
            // 
            resources.ApplyResources(this.saveLocationButton, "saveLocationButton");
            this.saveLocationButton.Name = "saveLocationButton";
            this.saveLocationButton.Click += new System.EventHandler(this.saveLocationButton_Click);
            // 
            // cancelLocationButton
            // 
            resources.ApplyResources(this.cancelLocationButton, "cancelLocationButton");
            this.cancelLocationButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelLocationButton.Name = "cancelLocationButton";
            // 
            // AddSubFolderRuleDlg
            // 
            this.AcceptButton = this.saveLocationButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelLocationButton;
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.saveLocationButton);
            this.Controls.Add(this.cancelLocationButton);
            this.Controls.Add(this.addSubFolderRuleFolderView);
            this.Controls.Add(this.folderDivider);
            this.Name = "AddSubFolderRuleDlg";
            this.Load += new System.EventHandler(this.AddSubFolderRuleDlg_Load);
            this.Shown += new System.EventHandler(this.AddSubFolderRuleDlg_Shown);
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.LabelControl folderDivider;
        private LogicNP.FolderViewControl.FolderView addSubFolderRuleFolderView;
        private DevExpress.XtraEditors.LabelControl warningLabel;
        private DevExpress.XtraEditors.SimpleButton saveLocationButton;
        private DevExpress.XtraEditors.SimpleButton cancelLocationButton;
    }
}
