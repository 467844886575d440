/*
 * A modal dialog lets the user pick one folder from a shell folder tree rooted at the Desktop, and
 * it reports the choice through events rather than a return value. Each selection change in the
 * tree raises AddPathSelected with the folder's parsing name. The save button raises AddOkClicked
 * with the selected node's path and then closes. Warning text set by the listener is shown in a
 * label with an icon and echoed through AddWarningChanged. All three events are held back while
 * _editMode is true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using SharedCS;
using SharedCS.Locations.View;
using SharedCS.Settings;
using SharedCS.FileTypes;

namespace Video
{
    public class AddFolderDlg : NXForm, IAddLocation, IFileTypesProfileChooser, ISettingsProfileChooser
    {
        /// <summary>
        /// When true, AddOkClicked, AddPathSelected and AddWarningChanged are not raised, but the
        /// dialog still updates its warning text and closes on save.
        /// </summary>
        private bool _editMode = false;

        /// <summary>
        /// Both profile ID arguments are always null when this dialog raises the event.
        /// </summary>
        public delegate void OkClickedHandler(string selectedPath, UniqueProfileID settingsProfID, UniqueProfileID filetypesProfID);
        public event OkClickedHandler AddOkClicked;

        /// <summary>
        /// Gets the selected folder's parsing display name, or an empty string when no node is
        /// selected, and null for both profile IDs.
        /// </summary>
        public delegate void PathSelectedHandler(string selectedPath, UniqueProfileID settingsId, UniqueProfileID filetypesId);
        public event PathSelectedHandler AddPathSelected;

        public delegate void WarningChangedHandler(string warning);
        public event WarningChangedHandler AddWarningChanged;

        /// <summary>
        /// Raised from the form's Load handler, so a listener can prepare controls before the
        /// dialog is first painted.
        /// </summary>
        public delegate void AddFolderDlgLoadHandler();
        public event AddFolderDlgLoadHandler AddFolderDlgLoad;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton saveLocationButton;
        private DevExpress.XtraEditors.SimpleButton cancelLocationButton;
        private LogicNP.FolderViewControl.FolderView addLocationFolderView;
        private DevExpress.XtraEditors.LabelControl warningLabel;
        private DevExpress.XtraEditors.GroupControl groupControl2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit1;
        private DevExpress.XtraEditors.LabelControl folderDivider;

        public System.Collections.Generic.List<SharedCS.Settings.ProfileNameIdPair> FileTypesProfileOptions
        {
            set { }
        }

        public bool FileTypesProfileEditBtnState
        {
            set { }
        }

        public string FileTypesProfileEditBtnText
        {
            set { }
        }

        public int FileTypesSelProfile
        {
            get { return 0; }
            set { }
        }

        public SharedCS.Settings.ProfileNameIdPair FileTypesSelProfileNameIdPair
        {
            get { return null; }
            set { }
        }

        public System.Collections.Generic.List<SharedCS.Settings.ProfileNameIdPair> SettingsProfileOptions
        {
            set { }
        }

        public bool SettingsProfileEditBtnState
        {
            set { }
        }

        public string SettingsProfileEditBtnText
        {
            set { }
        }

        public int SettingsSelProfile
        {
            get { return 0; }
            set { }
        }

        public SharedCS.Settings.ProfileNameIdPair SettingsSelProfileNameIdPair
        {
            get { return null; }
            set { }
        }

        public bool IsEditMode { set { } }

        public AddFolderDlg(IResourceAccessor accessor) : base(accessor)
        {
            InitializeComponent();
            // The warning icon is put in a 32-bit image list so the label can draw it at
            // ImageIndex 0, the only image added.
            var imageList = new System.Windows.Forms.ImageList();
            imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            var warningImage = SharedCS.Properties.Resources.Warning;
            imageList.Images.Add(warningImage);
            warningLabel.Appearance.ImageList = imageList;
            warningLabel.Appearance.ImageIndex = 0;
            // The list and bitmap are created here rather than by the designer, so they are
            // released when the form is disposed.
            Disposed += (sender, e) => { imageList.Dispose(); warningImage.Dispose(); };
            warningLabel.Appearance.ForeColor = _resourceAccessor.WarningTextColour;
        }

        public void SetSettingsId(SharedCS.Settings.ProfileNameIdPair settingsPair)
        {
        }

        public void SetFileTypesId(SharedCS.Settings.ProfileNameIdPair filetypesPair)
        {
        }

        /// <summary>
        /// Hides the warning, stops the tree showing hidden objects, special folders and zip
        /// folders, blocks drag and rename, and roots the tree at the Desktop.
        /// </summary>
        public void SetInitialControlsState()
        {
            warningLabel.Visible = false;
            addLocationFolderView.ShowHiddenObjects = false;
            addLocationFolderView.ShowSpecialFolders = false;
            addLocationFolderView.AllowDragDrop = false;
            addLocationFolderView.AllowNodeRenaming = false;
            addLocationFolderView.AllowZipFolders = false;
            addLocationFolderView.SetSpecialFolderAsRoot(LogicNP.FolderViewControl.SpecialFolders.Desktop);
        }

        public void ShowAddLocationView()
        {
            ShowDialog();
        }

        /// <summary>
        /// Null, empty or missing paths are ignored, leaving the current selection and raising no
        /// event.
        /// </summary>
        public void SelectFolderPath(string pathToSelect)
        {
            if (!string.IsNullOrEmpty(pathToSelect) && System.IO.Directory.Exists(pathToSelect))
            {
                bool isNetwork = false;

                // The Network or My Computer branch is selected first, depending on
                // BasicPathUtils, before the target path itself is selected.
                if (SharedCS.BasicPathUtils.IsPathNetworkPath(pathToSelect))
                {
                    addLocationFolderView.SelectNode(addLocationFolderView.Utilities.GetSpecialFolderPIDL(LogicNP.FolderViewControl.SpecialFolders.Network), false, true);
                    isNetwork = true;
                }
                else
                {
                    addLocationFolderView.SelectNode(addLocationFolderView.Utilities.GetSpecialFolderPIDL(LogicNP.FolderViewControl.SpecialFolders.MyComputer), false, true);
                }

                addLocationFolderView.SelectNode(pathToSelect, true, isNetwork);
                // The handler is called directly so listeners get AddPathSelected for a path
                // chosen in code; it ignores its sender and args, so nulls are fine.
                addLocationFolderView_AfterSelect(null, null);
            }
        }

        /// <summary>
        /// The label text changes even in edit mode; only the echo to listeners depends on
        /// _editMode.
        /// </summary>
        public void ChangeWarning(string warning)
        {
            if (warningLabel != null)
            {
                warningLabel.Text = warning;
                if (!_editMode && AddWarningChanged != null)
                {
                    AddWarningChanged(warning);
                }
            }
        }

        /// <summary>
        /// Showing the warning is kept apart from setting its text, so the caller chooses both
        /// separately.
        /// </summary>
        public void SetWarningVisibility(bool isVisible)
        {
            warningLabel.Visible = isVisible;
        }

        public void SetOKEnabled(bool state)
        {
            saveLocationButton.Enabled = state;
        }

        /// <summary>
        /// With no node selected the click does nothing and the dialog stays open.
        /// </summary>
        private void saveLocationButton_Click(object sender, EventArgs e)
        {
            if (addLocationFolderView != null && addLocationFolderView.SelectedNode != null)
            {
                // If edit form, ignore this event & prevent chance of spamming OK to edit multiple times
                if (!_editMode && AddOkClicked != null)
                {
                    // Passes the node's Path, while AfterSelect reports the parsing display name
                    // from the PIDL, so the two events get their strings from different sources.
                    AddOkClicked(addLocationFolderView.SelectedNode.Path, null, null);
                }
                Close();
            }
        }

        private void addLocationFolderView_AfterSelect(object sender, EventArgs e)
        {
            // Selections made while the form is hidden, such as during setup, raise no event.
            if (Visible)
            {
                string chosenFolderDisplayName = string.Empty;
                if (addLocationFolderView.SelectedNode != null)
                {
                    chosenFolderDisplayName = addLocationFolderView.Utilities.GetDisplayNameFromPIDL(addLocationFolderView.SelectedNode.Pidl, LogicNP.FolderViewControl.DisplayNameFlags.ForParsing);
                }

                if (!_editMode && AddPathSelected != null) // If edit form, ignore
                {
                    AddPathSelected(chosenFolderDisplayName, null, null);
                }
            }
        }

        /// <summary>
        /// Drag and drop is refused at start, over and drop, so the tree cannot move or copy files.
        /// </summary>
        private void addLocationFolderView_FolderViewDragStart(object sender, LogicNP.FolderViewControl.FolderViewDragStartEventArgs e)
        {
            e.Effects = DragDropEffects.None;
        }

        private void addLocationFolderView_FolderViewDragOver(object sender, LogicNP.FolderViewControl.FolderViewDragOverEventArgs e)
        {
            e.Effects = DragDropEffects.None;
        }

        private void addLocationFolderView_FolderViewDragDrop(object sender, LogicNP.FolderViewControl.FolderViewDragDropEventArgs e)
        {
            e.Effect = DragDropEffects.None;
        }

        private void cancelLocationButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Cancelling shell commands and the context menu keeps the tree to selection only, with no
        /// file actions.
        /// </summary>
        private void addLocationFolderView_BeforeShellCommandExecute(object sender, LogicNP.FolderViewControl.BeforeShellCommandExecuteEventArgs e)
        {
            e.Cancel = true;
        }

        private void addLocationFolderView_PopupContextMenu(object sender, LogicNP.FolderViewControl.PopupContextMenuEventArgs e)
        {
            e.Cancel = true;
        }

        private void fileTypesEditButton_Click(object sender, EventArgs e)
        {

        }

        private void settingsEditButton_Click(object sender, EventArgs e)
        {

        }

        private void filesToIncludeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void optimizationSettingsCombo_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void AddFolderDlg_Load(object sender, EventArgs e)
        {
            if (AddFolderDlgLoad != null)
                AddFolderDlgLoad();
        }

        /// <summary>
        /// Owner-draws combo items using the shared drawing in NXForm.
        /// </summary>
        private void OnDrawComboBoxItem(object sender, ListBoxDrawItemEventArgs e)
        {
            base.ComboBoxEdit_OnDrawItem(sender, e);
        }

        public void SetTitleText(string title)
        {
            Text = title;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the save button is the AcceptButton and the cancel button is the
        /// CancelButton with DialogResult.Cancel, so Enter saves and Esc cancels.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddFolderDlg));
            this.saveLocationButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelLocationButton = new DevExpress.XtraEditors.SimpleButton();
            this.addLocationFolderView = new LogicNP.FolderViewControl.FolderView();
            this.warningLabel = new DevExpress.XtraEditors.LabelControl();
            this.groupControl2 = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.comboBoxEdit1 = new DevExpress.XtraEditors.ComboBoxEdit();
            this.folderDivider = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).BeginInit();
            this.SuspendLayout();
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
            this.cancelLocationButton.Click += new System.EventHandler(this.cancelLocationButton_Click);
            // 
            // addLocationFolderView
            // 
            resources.ApplyResources(this.addLocationFolderView, "addLocationFolderView");
            this.addLocationFolderView.Name = "addLocationFolderView";
            this.addLocationFolderView.AfterSelect += new LogicNP.FolderViewControl.AfterSelectHandler(this.addLocationFolderView_AfterSelect);
            this.addLocationFolderView.BeforeShellCommandExecute += new LogicNP.FolderViewControl.BeforeShellCommandExecuteHandler(this.addLocationFolderView_BeforeShellCommandExecute);
            this.addLocationFolderView.FolderViewDragStart += new LogicNP.FolderViewControl.FolderViewDragStartEventHandler(this.addLocationFolderView_FolderViewDragStart);
            this.addLocationFolderView.FolderViewDragOver += new LogicNP.FolderViewControl.FolderViewDragOverEventHandler(this.addLocationFolderView_FolderViewDragOver);
            this.addLocationFolderView.FolderViewDragDrop += new LogicNP.FolderViewControl.FolderViewDragDropEventHandler(this.addLocationFolderView_FolderViewDragDrop);
            this.addLocationFolderView.PopupContextMenu += new LogicNP.FolderViewControl.PopupContextMenuEventHandler(this.addLocationFolderView_PopupContextMenu);
            // 
            // warningLabel
            // 
            resources.ApplyResources(this.warningLabel, "warningLabel");
            this.warningLabel.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.warningLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.warningLabel.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.warningLabel.Name = "warningLabel";
            // 
            // groupControl2
            // 
            this.groupControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            resources.ApplyResources(this.groupControl2, "groupControl2");
            this.groupControl2.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.groupControl2.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl2.Name = "groupControl2";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.simpleButton1, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this.simpleButton2, 2, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // simpleButton1
            // 
            resources.ApplyResources(this.simpleButton1, "simpleButton1");
            this.simpleButton1.Name = "simpleButton1";
            // 
            // simpleButton2
            // 
            resources.ApplyResources(this.simpleButton2, "simpleButton2");
            this.simpleButton2.Name = "simpleButton2";
            // 
            // comboBoxEdit1
            // 
            resources.ApplyResources(this.comboBoxEdit1, "comboBoxEdit1");
            this.comboBoxEdit1.Name = "comboBoxEdit1";
            this.comboBoxEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxEdit1.Properties.Buttons"))))});
            this.comboBoxEdit1.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // folderDivider
            // 
            resources.ApplyResources(this.folderDivider, "folderDivider");
            this.folderDivider.LineVisible = true;
            this.folderDivider.Name = "folderDivider";
            // 
            // AddFolderDlg
            // 
            this.AcceptButton = this.saveLocationButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelLocationButton;
            this.Controls.Add(this.folderDivider);
            this.Controls.Add(this.addLocationFolderView);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.saveLocationButton);
            this.Controls.Add(this.cancelLocationButton);
            this.Name = "AddFolderDlg";
            this.Load += new System.EventHandler(this.AddFolderDlg_Load);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
