/*
 * A modal dialog takes several folder paths typed one per line into a memo. Each edit raises
 * MultipleEntriesValueChanged, so a listener can check the text and set OKEnabled. On OK, the
 * lines are passed to OkClicked and the dialog closes.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraEditors;
using SharedCS;
using SharedCS.Locations.View;

namespace Video
{
    public class AddMultipleFoldersDlg : NXForm, IAddMultipleLocations
    {
        public delegate void OkClickedHandler(string[] selPaths);
        public event OkClickedHandler OkClicked;

        public delegate void MultipleEntriesValueChangedHandler();
        public event MultipleEntriesValueChangedHandler MultipleEntriesValueChanged;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl labelControlHeader;
        private DevExpress.XtraEditors.MemoEdit memoEditLocations;
        private DevExpress.XtraEditors.SimpleButton cancelBtn;
        private DevExpress.XtraEditors.SimpleButton okBtn;

        public bool OKEnabled { set { okBtn.Enabled = value; } }

        public AddMultipleFoldersDlg(IResourceAccessor accessor) : base(accessor)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the memo before showing, so entries from an earlier use do not carry over.
        /// </summary>
        public void ShowView()
        {
            memoEditLocations.Text = "";
            ShowDialog();
        }

        public string[] GetFolders()
        {
            // Splits on '\n' only: blank lines give empty strings, an empty memo gives one empty
            // string, and with CR LF breaks "C:\a\r\nD:\b" gives "C:\a\r" and "D:\b".
            return memoEditLocations.Text.Split('\n');
        }

        private void memoEditLocations_EditValueChanged(object sender, EventArgs e)
        {
            if (MultipleEntriesValueChanged != null)
            {
                MultipleEntriesValueChanged();
            }
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Listeners get the folders before the dialog closes.
        /// </summary>
        private void okBtn_Click(object sender, EventArgs e)
        {
            if (OkClicked != null)
            {
                OkClicked(GetFolders());
            }
            Close();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddMultipleFoldersDlg));
            this.labelControlHeader = new DevExpress.XtraEditors.LabelControl();
            this.memoEditLocations = new DevExpress.XtraEditors.MemoEdit();
            this.cancelBtn = new DevExpress.XtraEditors.SimpleButton();
            this.okBtn = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditLocations.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControlHeader
            // 
            resources.ApplyResources(this.labelControlHeader, "labelControlHeader");
            this.labelControlHeader.Name = "labelControlHeader";
            // 
            // memoEditLocations
            // 
            resources.ApplyResources(this.memoEditLocations, "memoEditLocations");
            this.memoEditLocations.Name = "memoEditLocations";
            this.memoEditLocations.EditValueChanged += new System.EventHandler(this.memoEditLocations_EditValueChanged);
            // 
            // cancelBtn
            // 
            resources.ApplyResources(this.cancelBtn, "cancelBtn");
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // okBtn
            // 
            resources.ApplyResources(this.okBtn, "okBtn");
            this.okBtn.Name = "okBtn";
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // AddMultipleFoldersDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.memoEditLocations);
            this.Controls.Add(this.labelControlHeader);
            this.Name = "AddMultipleFoldersDlg";
            ((System.ComponentModel.ISupportInitialize)(this.memoEditLocations.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
