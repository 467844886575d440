namespace Video
{
    partial class PreferencesDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesDlg));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.fileTypesTree = new DevExpress.XtraTreeList.TreeList();
            this.fileTypesCategory = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.btnPreferencesCancel = new DevExpress.XtraEditors.SimpleButton();
            this.preferencesOkButton = new DevExpress.XtraEditors.SimpleButton();
            this.checkIncludeReadOnly = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.performanceComboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileTypesTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkIncludeReadOnly.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.performanceComboBoxEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.fileTypesTree, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // fileTypesTree
            // 
            resources.ApplyResources(this.fileTypesTree, "fileTypesTree");
            this.fileTypesTree.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.fileTypesCategory});
            this.fileTypesTree.Name = "fileTypesTree";
            this.fileTypesTree.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.fileTypesTree.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.fileTypesTree.OptionsView.CheckBoxStyle = DevExpress.XtraTreeList.DefaultNodeCheckBoxStyle.Check;
            this.fileTypesTree.OptionsView.ShowColumns = false;
            this.fileTypesTree.OptionsView.ShowHorzLines = false;
            this.fileTypesTree.OptionsView.ShowIndicator = false;
            this.fileTypesTree.OptionsView.ShowVertLines = false;
            this.fileTypesTree.BeforeCheckNode += new DevExpress.XtraTreeList.CheckNodeEventHandler(this.fileTypesTree_BeforeCheckNode);
            this.fileTypesTree.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.fileTypesTree_AfterCheckNode);
            this.fileTypesTree.CustomDrawNodeCheckBox += new DevExpress.XtraTreeList.CustomDrawNodeCheckBoxEventHandler(this.fileTypesTree_CustomDrawNodeCheckBox);
            // 
            // fileTypesCategory
            // 
            resources.ApplyResources(this.fileTypesCategory, "fileTypesCategory");
            this.fileTypesCategory.FieldName = "fileTypesCategory";
            this.fileTypesCategory.Name = "fileTypesCategory";
            this.fileTypesCategory.OptionsColumn.AllowEdit = false;
            // 
            // btnPreferencesCancel
            // 
            resources.ApplyResources(this.btnPreferencesCancel, "btnPreferencesCancel");
            this.btnPreferencesCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnPreferencesCancel.Name = "btnPreferencesCancel";
            this.btnPreferencesCancel.Click += new System.EventHandler(this.btnFileTypesCancel_Click);
            // 
            // preferencesOkButton
            // 
            resources.ApplyResources(this.preferencesOkButton, "preferencesOkButton");
            this.preferencesOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.preferencesOkButton.Name = "preferencesOkButton";
            this.preferencesOkButton.Click += new System.EventHandler(this.fileTypesOkButton_Click);
            // 
            // checkIncludeReadOnly
            // 
            resources.ApplyResources(this.checkIncludeReadOnly, "checkIncludeReadOnly");
            this.checkIncludeReadOnly.AutoSizeInLayoutControl = true;
            this.checkIncludeReadOnly.Name = "checkIncludeReadOnly";
            this.checkIncludeReadOnly.Properties.Caption = resources.GetString("checkIncludeReadOnly.Properties.Caption");
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // performanceComboBoxEdit
            // 
            resources.ApplyResources(this.performanceComboBoxEdit, "performanceComboBoxEdit");
            this.performanceComboBoxEdit.Name = "performanceComboBoxEdit";
            this.performanceComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("performanceComboBoxEdit.Properties.Buttons"))))});
            this.performanceComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            // 
            // PreferencesDlg
            // 
            this.AcceptButton = this.preferencesOkButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnPreferencesCancel;
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.performanceComboBoxEdit);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.checkIncludeReadOnly);
            this.Controls.Add(this.btnPreferencesCancel);
            this.Controls.Add(this.preferencesOkButton);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "PreferencesDlg";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fileTypesTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkIncludeReadOnly.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.performanceComboBoxEdit.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraTreeList.TreeList fileTypesTree;
        private DevExpress.XtraTreeList.Columns.TreeListColumn fileTypesCategory;
        private DevExpress.XtraEditors.SimpleButton btnPreferencesCancel;
        private DevExpress.XtraEditors.SimpleButton preferencesOkButton;
        private DevExpress.XtraEditors.CheckEdit checkIncludeReadOnly;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ComboBoxEdit performanceComboBoxEdit;
        private DevExpress.XtraEditors.LabelControl labelControl2;
    }
}
