namespace Video
{
    partial class ReportsDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportsDlg));
            this.reportsListBox = new DevExpress.XtraEditors.ListBoxControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.reportSummary = new DevExpress.XtraEditors.MemoEdit();
            this.exportButton = new DevExpress.XtraEditors.SimpleButton();
            this.closeButton = new DevExpress.XtraEditors.SimpleButton();
            this.exportAllButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.reportsListBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportSummary.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // reportsListBox
            // 
            resources.ApplyResources(this.reportsListBox, "reportsListBox");
            this.reportsListBox.HorizontalScrollbar = true;
            this.reportsListBox.Name = "reportsListBox";
            this.reportsListBox.SelectedIndexChanged += new System.EventHandler(this.reportsListBox_SelIndexChanged);
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            // 
            // reportSummary
            // 
            resources.ApplyResources(this.reportSummary, "reportSummary");
            this.reportSummary.Name = "reportSummary";
            this.reportSummary.Properties.Appearance.Options.UseTextOptions = true;
            this.reportSummary.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.reportSummary.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.reportSummary.Properties.AppearanceReadOnly.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.reportSummary.Properties.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
            this.reportSummary.Properties.ReadOnly = true;
            // 
            // exportButton
            // 
            resources.ApplyResources(this.exportButton, "exportButton");
            this.exportButton.Name = "exportButton";
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // exportAllButton
            // 
            resources.ApplyResources(this.exportAllButton, "exportAllButton");
            this.exportAllButton.Name = "exportAllButton";
            this.exportAllButton.Click += new System.EventHandler(this.exportAllButton_Click);
            // 
            // ReportsDlg
            // 
            this.AcceptButton = this.closeButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.exportAllButton);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.exportButton);
            this.Controls.Add(this.reportSummary);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.reportsListBox);
            this.Name = "ReportsDlg";
            ((System.ComponentModel.ISupportInitialize)(this.reportsListBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportSummary.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.ListBoxControl reportsListBox;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.MemoEdit reportSummary;
        private DevExpress.XtraEditors.SimpleButton exportButton;
        private DevExpress.XtraEditors.SimpleButton closeButton;
        private DevExpress.XtraEditors.SimpleButton exportAllButton;
    }
}
