/*
 * Shows a modal folder tree rooted at a given path so the user can pick a subfolder for a
 * subfolder rule. Callers set the root and tree options with SetInitialControlsState before
 * ShowAddSubFolderRuleView, because ShowDialog blocks until the dialog closes. When the dialog is
 * shown, and after each tree selection, it raises AddPathSelected with the selected node's full
 * parsing path and RuleType.Sub, so subscribers can validate the path and reply through
 * ChangeWarning, SetWarningVisibility and SetOKEnabled. Save raises AddOkClicked with the selected
 * path, null profile ids and isIncludePath false, then closes the dialog.
 */
using System;
using LogicNP.FolderViewControl;
using SharedCS.Locations.View;
using static SharedCS.Location;
using SharedCS.Settings;
using System.Windows.Forms;

namespace Video
{
    public partial class AddSubFolderRuleDlg : SharedCS.NXForm, IAddSubFolderRule
    {
        /// <summary>
        /// Each event starts with an empty delegate, so raising it with no subscribers does not
        /// throw a null reference.
        /// </summary>
        public event WarningChangedHandler AddWarningChanged = delegate { };
        public event OkClickedHandler AddOkClicked = delegate { };
        public event PathSelectedHandler AddPathSelected = delegate { };
        public bool IsEditMode
        {
            set { }
        }

        public AddSubFolderRuleDlg()
            : base(ResourceAccessor.Accessor)
        {
            InitializeComponent();
        }

        private void AddSubFolderRuleDlg_Load(object sender, EventArgs e) {}

        public void ShowAddSubFolderRuleView()
        {
            ShowDialog();
        }

        /// <summary>
        /// Hides the warning and locks the tree down: no hidden or special folders, no drag and
        /// drop, no renaming and no zip folders.
        /// </summary>
        public void SetInitialControlsState(string rootPath)
        {
            warningLabel.Visible = false;
            addSubFolderRuleFolderView.RootFolder = rootPath;
            addSubFolderRuleFolderView.ShowHiddenObjects = false;
            addSubFolderRuleFolderView.ShowSpecialFolders = false;
            addSubFolderRuleFolderView.AllowDragDrop = false;
            addSubFolderRuleFolderView.AllowNodeRenaming = false;
            addSubFolderRuleFolderView.AllowZipFolders = false;
        }

        /// <summary>
        /// Selects only the first child of the root node, because the loop breaks after one
        /// iteration. If there is no root node, or the root has no children, nothing is selected.
        /// </summary>
        public void SelectFirstChildOfRoot()
        {
            FOVTreeNode rootNode = this.addSubFolderRuleFolderView.GetFirstNode();
            if (rootNode != null)
            {
                if (rootNode.HasChildren)
                {
                    var subNodes = rootNode.GetChildNodes();

                    foreach (LogicNP.FolderViewControl.FOVTreeNode childNode in subNodes)
                    {
                        this.addSubFolderRuleFolderView.SelectNode(childNode.Pidl, false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the label text and then re-raises the text to AddWarningChanged subscribers.
        /// Visibility is left to SetWarningVisibility.
        /// </summary>
        public void ChangeWarning(string warning)
        {
            warningLabel.Text = warning;
            AddWarningChanged(warning);
        }

        public void SetWarningVisibility(bool isVisible)
        {
            warningLabel.Visible = isVisible;
        }

        public void SetOKEnabled(bool state)
        {
            this.saveLocationButton.Enabled = state;
        }

        public void SetProfilesControlsState(bool enabled)
        {
        }

        public void SetTitleText(string title)
        {
            Text = title;
        }

        /// <summary>
        /// Tree selections made while the form is still hidden are not reported. The Shown handler
        /// calls this method again so that the selection in place at first display is still
        /// reported.
        /// </summary>
        private void NotifyPathSelectedEvent()
        {
            if (Visible)
            {
                if (addSubFolderRuleFolderView != null)
                {
                    // Stays an empty string when no node is selected, so subscribers receive ""
                    // rather than null.
                    var path = "";
                    var node = addSubFolderRuleFolderView.SelectedNode;
                    if (node != null)
                    {
                        // SHGDN_FORPARSING asks the shell for the parsing name, which is the full
                        // path rather than the friendly display name.
                        path = addSubFolderRuleFolderView.Utilities.GetDisplayNameFromPIDL(node.Pidl, DisplayNameFlags.SHGDN_FORPARSING);
                    }

                    const RuleType ruleType = RuleType.Sub;

                    AddPathSelected(path, null, null, ruleType);
                }
            }
        }

        private void AddSubFolderRuleFolderView_AfterSelect(object sender, FolderViewEventArgs e)
        {
            NotifyPathSelectedEvent();
        }

        public void SetSettingsId(ProfileNameIdPair settingsId)
        {
        }

        public void SetFileTypesId(ProfileNameIdPair filetypesId)
        {
        }

        public void SelectFolderPath(string pathToSelect)
        {
        }

        public void SetFolderTypeControl(bool isIncludedSelected)
        {
        }

        /// <summary>
        /// This path comes from SelectedNode.Path, while AddPathSelected reports the
        /// SHGDN_FORPARSING name of the same node.
        /// </summary>
        private void saveLocationButton_Click(object sender, EventArgs e)
        {
            const bool isIncludePath = false;

            AddOkClicked(addSubFolderRuleFolderView.SelectedNode.Path, null, null, isIncludePath);

            Close();
        }

        private void AddSubFolderRuleDlg_Shown(object sender, EventArgs e)
        {
            NotifyPathSelectedEvent();
        }

        public delegate void OkClickedHandler(string selectedPath, UniqueProfileID settingsProfID, UniqueProfileID filetypesProfID, bool isIncludePath);

        public delegate void WarningChangedHandler(String warning);

        public delegate void PathSelectedHandler(string selectedPath, UniqueProfileID settingsId, UniqueProfileID filetypesId, RuleType ruleType);

        public delegate void ExcludeFolderRadioBtnClickedHandler();
    }
}
