/*
 * Shows a modal preferences dialog with a checkable tree of file categories and extensions, a
 * read-only-files option and a performance choice, and reports user actions through events.
 * Callers build the tree with CreateCategory, then pass the returned node to AddExtension,
 * attaching tied data to each node. Whether the tree is editable decides both whether a node may
 * be checked and whether its checkbox is drawn disabled. The performance list is filled in the
 * constructor according to the CPU count, and its selected index is read and written through
 * getPerformanceIndex and setPerformanceIndex. Many interface members return fixed values and
 * discard whatever is written to them.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using Video.View;
using Video.Properties;

using SharedCS;
using SharedCS.FileTypes;
using SharedCS.FileTypes.View;
using SharedCS.FileTypes.FileTypesViewEventTypes;

namespace Video
{
    public partial class PreferencesDlg : SharedCS.NXForm, IDetailedFileTypes, ISettings
    {
        /// <summary>
        /// Each event is raised only when it has a subscriber, so nothing happens if none is
        /// attached.
        /// </summary>
        public event FileTypesEventNotification CheckboxClicked;
        public event ButtonHandler OKButtonHandler;
        public event FileTypesDialogCancelledHandler FileTypesDialogCancelled;

        public event FileTypesDlgProfileNameChangedHandler FileTypesDlgProfileNameChanged;
        public event FileTypesImageOlderThanChangedHandler ImgOptOlderThanCheckChanged;
        public event FileTypesImageOlderThanChangedHandler ImgOptOlderThanChanged;
        public event FileTypesImageOlderThanChangedHandler ImgOptNewerThanChanged;
        public event FileTypesLimitFilesByDateChangedHandler LimitFilesByDateChanged;

        public string ProfileName {
            get { return null; }
            set { }
        }
        public bool OkEnabled {
            set { this.preferencesOkButton.Enabled = value; }
        }
        public bool ExcludeReadOnlyFiles
        {
            // The checkbox means "include", so this property is true when the box is unchecked and
            // writing true clears it.
            get { return !this.checkIncludeReadOnly.Checked; } 
            set { this.checkIncludeReadOnly.Checked = !value; }
        }
        /// <summary>
        /// These members hold no state: getters return constants and setters discard their value.
        /// </summary>
        public bool ExcludeFilesModified { get { return false; } set { } }
        public bool IncludeFilesModified { get { return false; } set { } }
        public bool LimitFilesByDate { get { return false; } set { } }

        /// <summary>
        /// Always reports true, whatever is assigned.
        /// </summary>
        public bool ExcludeFilesInZip { get { return true; } set { } }

        public int ImgOptOlderThan { get { return 0; } set { } }
        public int ImgOptNewerThan { get { return 0; } set { } }

        public bool ImgOptOlderThanEnabled { set { } }
        public bool ImgOptNewerThanEnabled { set { } }
        public int SpinImageIncludeDaysMin { set { } }
        public int SpinImageIncludeDaysMax { set { } }
        public int SpinImageExcludeDaysMin { set { } }
        public int SpinImageExcludeDaysMax { set { } }
        public bool SpinImageExcludeDaysEnabled { set { } }
        public bool RadioIncludeFilesEnabled { set { } }
        public bool RadioExcludeFilesEnabled { set { } }
        public bool LabelIncludeDaysEnabled { set { } }
        public bool LabelExcludeDaysEnabled { set { } }

        public PreferencesDlg() : base(ResourceAccessor.Accessor)
        {
            InitializeComponent();

            // On 1 CPU the list is High speed and Low CPU with the combo disabled. On 2 CPUs it is
            // High speed and Low CPU, enabled. On 4 CPUs Balanced sits between them. So index 1
            // means Balanced on more than two CPUs but Low CPU on two.
            int numberCPU = Environment.ProcessorCount;
            this.performanceComboBoxEdit.Properties.Items.Add(Resources.PeformanceHighSpeed);
            this.performanceComboBoxEdit.Enabled = true;
            if (1 == numberCPU)
                this.performanceComboBoxEdit.Enabled = false;
            else if (2 < numberCPU)
            {
                string performanceBalancedString = Resources.PerformanceBalanced;
                this.performanceComboBoxEdit.Properties.Items.Add(performanceBalancedString);
            }
            this.performanceComboBoxEdit.Properties.Items.Add(Resources.PerformanceLowCPU);
            // Index 0 is always High speed, the first item added.
            this.performanceComboBoxEdit.SelectedIndex = 0;
        }

        public void ShowFileTypesDlg(string profileName)
        {
            // Blocks until the dialog closes; the profile name is not used.
            this.ShowDialog();
        }

        public void SetControlsInitialEnableStates(bool isDefaultProfileSelected)
        {
        }

        public void DisplayWarning(string warning)
        {
        }

        private void fileTypesOkButton_Click(object sender, EventArgs e)
        {
            if (null != OKButtonHandler)
                OKButtonHandler();
        }

        public TreeListNode CreateCategory(string categoryName, object tiedData)
        {
            // A null parent makes this a root node; the returned node is the parent to pass to
            // AddExtension.
            return this.fileTypesTree.AppendNode(new object[] { categoryName }, null, tiedData);
        }

        public void AddExtension(TreeListNode parent, string name, object tiedData)
        {
            this.fileTypesTree.AppendNode(new object[] { name }, parent, tiedData);
        }

        private void fileTypesTree_AfterCheckNode(object sender, NodeEventArgs args)
        {
            if (null != CheckboxClicked)
            {
                // The tag of any checked node, category or extension, is cast to ExtensionType, so
                // tied data must be that type while a handler is attached.
                var tag = (ExtensionType)args.Node.Tag;
                CheckboxClicked(tag, args.Node.Checked);
            }
        }

        private void fileTypesTree_BeforeCheckNode(object sender, CheckNodeEventArgs e)
        {
            // Checking is allowed exactly when the tree's Editable option is set.
            bool isTreeReadOnly = !this.fileTypesTree.OptionsBehavior.Editable;
            if (isTreeReadOnly) 
                e.CanCheck = false;
            else 
                e.CanCheck = true;
        }

        private void OnImgOptOlderThanChanged(object sender, EventArgs e)
        {
            if (null != ImgOptOlderThanChanged)
                ImgOptOlderThanChanged();
        }

        private void OnImgOptOlderThanCheckChanged(object sender, EventArgs e)
        {
            if (null != ImgOptOlderThanCheckChanged)
                ImgOptOlderThanCheckChanged();
        }

        private void OnImgOptNewerThanChanged(object sender, EventArgs e)
        {
            if (null != ImgOptNewerThanChanged)
                ImgOptNewerThanChanged();
        }

        private void OnLimitFilesByDateChanged(object sender, EventArgs e)
        {
            if (null != LimitFilesByDateChanged)
                LimitFilesByDateChanged();
        }

        private void dummyMethodToUseUnusedEventsSoCompilerWillBuild()
        {
            if (null != FileTypesDlgProfileNameChanged)
                FileTypesDlgProfileNameChanged();
        }

        private void fileTypesTree_CustomDrawNodeCheckBox(object sender, CustomDrawNodeCheckBoxEventArgs e)
        {
            // Only the read-only case changes the drawing; otherwise the default checkbox state is
            // kept.
            bool isTreeReadOnly = !this.fileTypesTree.OptionsBehavior.Editable;
            if (isTreeReadOnly)
                e.ObjectArgs.State = DevExpress.Utils.Drawing.ObjectState.Disabled;
        }

        private void btnFileTypesCancel_Click(object sender, EventArgs e)
        {
            // The form is closed before subscribers are told of the cancel.
            this.Close();
            if (null != FileTypesDialogCancelled)
                FileTypesDialogCancelled();
        }

        /// <summary>
        /// The meaning of the index depends on the CPU-dependent list built in the constructor.
        /// </summary>
        public int getPerformanceIndex()
        {
            return this.performanceComboBoxEdit.SelectedIndex;
        }

        public void setPerformanceIndex(int index)
        {
            this.performanceComboBoxEdit.SelectedIndex = index;
        }
    }
}
