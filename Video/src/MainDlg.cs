/*
 * Main window for a folder scanning tool: it shows scan locations as a tree, turns button, menu
 * and drag-drop actions into events for outside listeners, and lends out its two
 * BackgroundWorkers, its timer and its status bar for other code to drive. Loading the tree is a
 * call sequence: PrepareToLoadLocations clears the tree, then each AddRootNodeLocationToView is
 * followed by the subfolder rules that belong under that root. _listParentRootNodes is the state
 * shared by these calls, because rule nodes always attach to its last entry. Each node's Tag holds
 * its LocationDisplayable, which the add-rule button and the cell-style handler read back. When
 * the form is first shown it checks registration and may raise the about event.
 */
namespace Video
{
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Nodes;
    using SharedCS;
    using SharedCS.Locations.Presenter;
    using SharedCS.QueueProcessor;
    using SharedCS.Scanner.View;
    using SharedCS.Settings;
    using SharedCS.RegistrationEntry.Model;
    using SharedCS.RegistrationEntry;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Data;
    using Video.View;
    using DevExpress.XtraBars;
    using Video.Properties;

    /// <summary>
    /// The form implements several view interfaces, so one instance can be handed to different
    /// presenters. Every event below is raised only when it has at least one subscriber, so a click
    /// with no subscriber does nothing.
    /// </summary>
    public class MainDlg : SharedCS.NXForm, IRunManager, SharedCS.Locations.View.ILocations, IScanner, IStatusView, Video.View.IViewControlStatesSetters, IMain, IService
    {
        public delegate void AddLocationBtnHandler();
        public event AddLocationBtnHandler AddLocationBtnClicked;

        /// <summary>
        /// Handlers get a profile name and a default flag, but the preferences menu in this form
        /// always raises it with an empty name and false.
        /// </summary>
        public delegate void LaunchPreferencesDlgBtnHandler(string profileName, bool defaultProfileSelected);
        public event LaunchPreferencesDlgBtnHandler LaunchPreferencesDlgClicked;

        public delegate void StartBtnHandler();
        public event StartBtnHandler StartBtnClicked;

        public delegate void RemoveLocationBtnHandler();
        public event RemoveLocationBtnHandler RemoveLocationBtnClicked;

        public delegate void RegisterMenuClickedHandler();
        public event RegisterMenuClickedHandler RegisterMenuClicked;

        public delegate void AboutMenuClickedHandler();
        public event AboutMenuClickedHandler AboutMenuClicked;

        public delegate void ScanAbortHandler();
        public event ScanAbortHandler ScanAborted;

        /// <summary>
        /// The argument is the Location.Path of the first selected node, which may be a root or a
        /// rule node.
        /// </summary>
        public delegate void AddSubFolderRuleBtnHandler(string rootPath);
        public event AddSubFolderRuleBtnHandler AddSubFolderRuleBtnClicked;

        public delegate void LocationSelectedHandler(string selectedPath);
        /// <summary>
        /// The argument is the folders-column text of the first selected node, or String.Empty once
        /// the selection becomes empty.
        /// </summary>
        public event LocationSelectedHandler LocationSelected;

        public delegate void ReportsClickedHandler();
        public event ReportsClickedHandler ReportsClicked;

        public delegate void AddMultipleFoldersMenuHandler();
        public event AddMultipleFoldersMenuHandler AddMultipleFoldersMenuClicked;

        /// <summary>
        /// Only dropped paths that are directories are passed on, so the array can be empty when a
        /// drop mixes in no folders.
        /// </summary>
        public delegate void AddMultipleFoldersDroppedHandler(string[] locs);
        public event AddMultipleFoldersDroppedHandler AddMultipleFoldersDropped;
        
        /// <summary>
        /// Null until the first root is added. Its last element is the parent for every following
        /// include or exclude rule, so roots and their rules must be added in order.
        /// </summary>
        private List<TreeListNode> _listParentRootNodes;  // Referecnes to all the root nodes... handy during clean up and closing
        private IRegisterProduct _iRegisterProductModel;
        /// <summary>
        /// Built once from the first non-empty image set and then reused; it is also assigned to
        /// the tree's SelectImageList.
        /// </summary>
        private ImageList _locationsImageList;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl emptyFoldersListLabel;
        private DevExpress.XtraTreeList.TreeList foldersTreeList;
        private System.Windows.Forms.TableLayoutPanel locationsTableLayoutPanel;
        private DevExpress.XtraEditors.SimpleButton addFolderButton;
        private DevExpress.XtraEditors.SimpleButton removeFolderButton;
        private DevExpress.XtraTreeList.Columns.TreeListColumn foldersColumn;
        private System.ComponentModel.BackgroundWorker backgroundWorkerScan;
        private System.ComponentModel.BackgroundWorker backgroundWorkerApp;
        private System.Windows.Forms.Timer _mainDlgTimer;
        private DevExpress.XtraEditors.SimpleButton buttonAddRule;
        private DevExpress.XtraEditors.SimpleButton buttonStart;
        private DevExpress.XtraEditors.SimpleButton buttonStop;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar mainMenuBar;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarButtonItem addFolderMenuItem;
        private DevExpress.XtraBars.BarButtonItem preferencesMenuItem;
        private DevExpress.XtraBars.BarButtonItem exitMenuItem;
        private DevExpress.XtraBars.Bar statusBar;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private DevExpress.XtraBars.BarButtonItem reportsMenuItem;
        private DevExpress.XtraBars.BarSubItem helpSubItem;
        private DevExpress.XtraBars.BarButtonItem helpMenuItem;
        private DevExpress.XtraBars.BarButtonItem registerMenuItem;
        private DevExpress.XtraBars.BarButtonItem aboutMenuItem;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarEditItem statusBarPic;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private DevExpress.XtraBars.BarStaticItem statusBarStatusText;
        private DevExpress.XtraBars.BarButtonItem addMultipleFoldersMenuItem;
        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;

        /// <summary>
        /// Returns the form itself so interface users can parent dialogs or check state without a
        /// cast.
        /// </summary>
        public Form Form { get { return this; } }

        // Constructor
        public MainDlg(SharedCS.IResourceAccessor resourceAccessor, IRegisterProduct iRegisterProductModel) : base(resourceAccessor)
        {
            // All designer controls must exist before any other member touches them, so this call
            // comes first.
            InitializeComponent();
            _iRegisterProductModel = iRegisterProductModel;
        }

        public void SetEmptyLocationsLabelToVisible()
        {
           emptyFoldersListLabel.Visible = true;
        }

        // Creates root level folders
        public void AddRootNodeLocationToView(LocationDisplayable locDisp, SharedCS.Locations.Presenter.Locations.LocationsImageIndex imgIndex)
        {
            if (_listParentRootNodes == null)
            {
                _listParentRootNodes = new List<TreeListNode>();    // Initialized if it's the first folder added
            }

            // A null parent makes the node a root. The path is the first value, which lines up
            // with the tree's single folders column.
            _listParentRootNodes.Add(foldersTreeList.AppendNode(new object[] { locDisp.Location.Path, locDisp.FileTypesProfName, locDisp.SettingsProfName }, null));
            // The enum value is used as an index into the image list, so the images must be in
            // enum order. For example, an enum value of 2 selects the third image.
            _listParentRootNodes[_listParentRootNodes.Count - 1].ImageIndex = (int)imgIndex;    // Set Icon of node
            _listParentRootNodes[_listParentRootNodes.Count - 1].SelectImageIndex = (int)imgIndex;    // Set Icon of node
            // Later handlers cast Tag back to LocationDisplayable, so every node added by this
            // form carries one.
            _listParentRootNodes[_listParentRootNodes.Count - 1].Tag = locDisp;    // Attach to node
            // Double-click expansion is turned off in the designer, so expanding in code is what
            // keeps rule nodes visible.
            foldersTreeList.ExpandAll();
        }

        // Adds include subfolder type rules
        public void AddInclSubfolderRuleToView(LocationDisplayable locDisp, SharedCS.Locations.Presenter.Locations.LocationsImageIndex imgIndex)
        {
            // The parent is the most recently added root. After roots A and then B, this rule goes
            // under B.
            TreeListNode node = foldersTreeList.AppendNode(new object[] { locDisp.Location.Path, locDisp.FileTypesProfName, locDisp.SettingsProfName }, _listParentRootNodes[_listParentRootNodes.Count - 1]);

            node.ImageIndex = (int)imgIndex;    // Set Icon of node
            node.SelectImageIndex = (int)imgIndex;    // Set Icon of node
            node.Tag = locDisp;    // Attach to node
            foldersTreeList.ExpandAll();
        }

        // Adds exclude subfolder type rules
        public void AddExclSubfolderRuleToView(LocationDisplayable locDisp, SharedCS.Locations.Presenter.Locations.LocationsImageIndex imgIndex)
        {
            // An exclude rule that arrives before any root is dropped without a node being
            // created.
            if (_listParentRootNodes == null || _listParentRootNodes.Count == 0)
            {
                return;
            }
            // Exclude rules carry no profile names, so empty strings take the place of both
            // profile values.
            TreeListNode node = foldersTreeList.AppendNode(new object[] { locDisp.Location.Path, "", "" }, _listParentRootNodes[_listParentRootNodes.Count - 1]);

            node.ImageIndex = (int)imgIndex;    // Set Icon of node
            node.SelectImageIndex = (int)imgIndex;    // Set Icon of node
            node.Tag = locDisp;    // Attach to node
            foldersTreeList.ExpandAll();
        }

        // Clears locations to prepare for incoming
        public void PrepareToLoadLocations(List<Image> images)
        {
            // Images are only taken on the first call, or when the list is empty, so later calls
            // ignore the images argument.
            LoadImagesForFoldersTreeList(images);
            // The empty-list label is hidden here and is only shown again through
            // SetEmptyLocationsLabelToVisible.
            emptyFoldersListLabel.Visible = false;

            // Nodes and root references are cleared together, so no rule can attach to a root that
            // is no longer in the tree.
            foldersTreeList.ClearNodes();

            if (_listParentRootNodes != null)
            {
                _listParentRootNodes.Clear();
            }
        }

        // Returns Locations currently selected by user
        public List<int> GetLocationsListSelectedIndices()
        {
            // Multi-select is on, so this can hold several nodes in the tree's selection order.
            TreeListMultiSelection selectedNodes = foldersTreeList.Selection;
            List<int> selectedRows = new List<int>();
            foreach (TreeListNode nRow in selectedNodes)
            {
                // These are TreeList node Ids; GetSingleSelectionNode turns them back into nodes
                // with FindNodeByID.
                selectedRows.Add(nRow.Id);
            }
            return selectedRows;
        }

        public void SetSelectedLocation(string path)
        {
        }
        // Helper to load the images for the TreeList
        private void LoadImagesForFoldersTreeList(List<Image> images)
        {
            //add all images (WHICH SHOULD MATCH THE ENUM INDEX AND ORDER !!!)
            //to the a temporary list once only. this is responsible for storing the in memory copy
            //and does not need to be done each time a new location is added. the tree list display control
            //grid/list/view also needs that image list to display the correct icons next to each location
            if (_locationsImageList == null || _locationsImageList.Images.Count == 0)
            {
                // A fresh ImageList is made whenever the field is null or empty, and it is then
                // filled from the images argument.
                _locationsImageList = new ImageList();
                // 32-bit depth keeps the alpha channel of the icons.
                _locationsImageList.ColorDepth = ColorDepth.Depth32Bit;

                foreach (Image img in images)
                {
                    //add the images to the image list collection
                    _locationsImageList.Images.Add(img);
                }

                //the TreeList tree list view is able to use an image list
                foldersTreeList.SelectImageList = _locationsImageList;
            }
        }

        public void ResetCurrentRunWithAbort(bool resetAntiThrashingOnly)
        {
        }

        public bool IsRegistered()
        {
            AboutDetails aboutDetails = null;
            // The model fills aboutDetails through the ref argument. If it stays null, this method
            // reports the product as unregistered.
            this._iRegisterProductModel.GetAboutDetails(ref aboutDetails, false);

            if (aboutDetails != null && aboutDetails.IsRegistered)
            {
                return true;
            }
            return false;
        }

        // Events
        private void removeFolderButton_Click(object sender, EventArgs e)
        {
            if (RemoveLocationBtnClicked != null)
            {
                RemoveLocationBtnClicked();
            }
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            if (StartBtnClicked != null)
            {
                StartBtnClicked();
            }
        }

        // Stops the background worker, used in timer thread such that the thread isn't stopped by the timer thread when user hits Stop
        public void StopBackgroundWorkerScan()
        {
            // CancelAsync only sets CancellationPending; the DoWork handler has to poll
            // IsBackgroundWorkerScanCancellationPending and stop itself. BackgroundWorker throws
            // if WorkerSupportsCancellation was not set to true first through
            // SetBackgroundWorkerScanCancellation.
            backgroundWorkerScan.CancelAsync();
        }

        public bool IsBackgroundWorkerScanCancellationPending()
        {
            return backgroundWorkerScan.CancellationPending;
        }

        public void SetStartButtonText(string btnText)
        {
            this.buttonStart.Text = btnText;
        }

        public string GetStartButtonText()
        {
            return this.buttonStart.Text;
        }

        public bool IsBackgroundWorkerScanBusy()
        {
            // Before the designer has run, the worker is null, and this reports it as not busy.
            if (this.backgroundWorkerScan == null)
            {
                return false;
            }

            return this.backgroundWorkerScan.IsBusy;
        }

        public void CreateBackgroundWorker()
        {
        }

        public void SetBackgroundWorkerOnStartHandler(DoWorkEventHandler onStartHandler)
        {
            // Subscribing the same handler twice makes it run twice per run, so each Set call
            // should be paired with its UnSet call.
            this.backgroundWorkerScan.DoWork += new DoWorkEventHandler(onStartHandler);
        }

        public void UnSetBackgroundWorkerOnStartHandler(DoWorkEventHandler onStartHandler)
        {
            // Removal matches by delegate equality, so the same method passed to the Set call
            // unsubscribes it.
            this.backgroundWorkerScan.DoWork -= onStartHandler;
        }

        public void SetBackgroundWorkerOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler)
        {
            this.backgroundWorkerScan.RunWorkerCompleted += new RunWorkerCompletedEventHandler(onFinishedHandler);
        }

        public void UnSetBackgroundWorkerOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler)
        {
            this.backgroundWorkerScan.RunWorkerCompleted -= onFinishedHandler;
        }

        public void SetBackgroundWorkerScanCancellation(bool allowCancellation)
        {
            this.backgroundWorkerScan.WorkerSupportsCancellation = allowCancellation;
        }

        public void RunBackgroundWorkerASync()
        {
            // BackgroundWorker throws InvalidOperationException when started while busy, so
            // callers check IsBackgroundWorkerScanBusy first.
            this.backgroundWorkerScan.RunWorkerAsync();
        }




        public void SetBackgroundWorkerAppOnStartHandler(DoWorkEventHandler onStartHandler)
        {
            // The app worker mirrors the scan worker: the same pairing, cancellation and busy
            // rules apply to each of its methods.
            this.backgroundWorkerApp.DoWork += new DoWorkEventHandler(onStartHandler);
        }

        public void UnSetBackgroundWorkerAppOnStartHandler(DoWorkEventHandler onStartHandler)
        {
            this.backgroundWorkerApp.DoWork -= onStartHandler;
        }

        public void SetBackgroundWorkerAppOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler)
        {
            this.backgroundWorkerApp.RunWorkerCompleted += new RunWorkerCompletedEventHandler(onFinishedHandler);
        }

        public void UnSetBackgroundWorkerAppOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler)
        {
            this.backgroundWorkerApp.RunWorkerCompleted -= onFinishedHandler;
        }

        public void RunBackgroundWorkerAppASync()
        {
            // As with the scan worker, starting while IsBusy is true throws.
            this.backgroundWorkerApp.RunWorkerAsync();
        }

        public void SetBackgroundWorkerAppCancellation(bool allowCancellation)
        {
            this.backgroundWorkerApp.WorkerSupportsCancellation = allowCancellation;
        }

        public void StopBackgroundWorkerApp()
        {
            this.backgroundWorkerApp.CancelAsync();
        }

        public bool IsBackgroundWorkerAppBusy()
        {
            if (this.backgroundWorkerApp == null)
                return false;
            return this.backgroundWorkerApp.IsBusy;
        }

        public bool IsBackgroundWorkerAppCancellationPending()
        {
            return backgroundWorkerApp.CancellationPending;
        }

        private delegate void StringArgReturningVoidDelegate(string text);

        // Sets status text, used by status band
        public void SetStatusText(string text)
        {
            // The caption is set on the calling thread. A DoWork handler must marshal to the UI
            // thread first, while timer ticks and RunWorkerCompleted handlers already run on it.
            this.statusBarStatusText.Caption = text;
        }

        public void SetStatusImageToActive()
        {
            // Each status image comes from the project Resources and is shown through a read-only
            // picture editor in the status bar.
            statusBarPic.EditValue = Resources.activity;
        }

        public void SetStatusImageToPaused()
        {
            statusBarPic.EditValue = Resources.activityPaused;
        }

        public void SetStatusImageToInfo()
        {
            statusBarPic.EditValue = Resources.info;
        }

        public void SetStatusImageToWarning()
        {
            statusBarPic.EditValue = Resources.Warning;
        }

        public void SetStatusVisible(bool isVisible)
        {
            // Only the text item is toggled; the status picture stays visible.
            this.statusBarStatusText.Visibility = isVisible ? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        public void StartTimer()
        {
            // The interval is set to 500 ms in InitializeComponent, and a Windows Forms timer
            // raises Tick on the UI thread.
            _mainDlgTimer.Start();
        }

        public void StopTimer()
        {
            _mainDlgTimer.Stop();
        }

        public void SetTimerTickHandler(EventHandler OnTimerTick)
        {
            // Tick handlers add up like the worker handlers, so they must be unset with the same
            // delegate.
            this._mainDlgTimer.Tick += OnTimerTick;
        }

        public void UnsetTimerTickHandler(EventHandler OnTimerTick)
        {
            this._mainDlgTimer.Tick -= OnTimerTick;
        }

        #region Button "Stop" event handlers
        private void buttonStop_Click(object sender, EventArgs e)
        {
            // The Stop button only raises ScanAborted; cancelling the workers is left to whoever
            // handles the event.
            if (ScanAborted != null)
            {
                ScanAborted();
            }
        }

        public void Stop()
        {
        }
        #endregion

        private void buttonAddRule_Click(object sender, EventArgs e)
        {
            if (AddSubFolderRuleBtnClicked != null)
            {
                // With no selection nothing is raised; with several selected nodes only the first
                // is used.
                TreeListNode selectedNode = GetSingleSelectionNode();
                if (selectedNode != null)
                {
                    // The cast relies on every node Tag having been set by one of the Add methods.
                    LocationDisplayable selLocDisplayable = (LocationDisplayable)selectedNode.Tag;
                    AddSubFolderRuleBtnClicked(selLocDisplayable.Location.Path); // Pass the Location path as the root for the subfolder rule
                }
            }

        }

        private TreeListNode GetSingleSelectionNode()
        {
            TreeListNode result = null;
            // The first Id follows the tree's selection order, which is the same order
            // SelectedLocationIndexChanged uses.
            List<int> selectedIndices = GetLocationsListSelectedIndices();

            if (selectedIndices.Count > 0)
            {
                result = foldersTreeList.FindNodeByID(selectedIndices[0]);
            }
            return result;
        }

        private void SelectedLocationIndexChanged(object sender, EventArgs e)
        {
            // Signal to show profile drop down in main window
            if (LocationSelected != null)
            {
                // Update selected location
                TreeListMultiSelection selectedNodes = foldersTreeList.Selection;
                String selectedPath = String.Empty;
                if (selectedNodes.Count > 0)
                {
                    // The folders column shows the node's path, so this is the path text of the
                    // first selected node.
                    selectedPath = selectedNodes[0].GetDisplayText(foldersColumn);
                }
                LocationSelected(selectedPath);
            }
        }

        public void ShowAboutDlg()
        {
            if (AboutMenuClicked != null)
            {
                AboutMenuClicked();
            }
        }

        /// <summary>
        /// Returns true when the about dialog was raised. That happens when there are no details,
        /// when the product is not registered, or when it is registered with TRIAL_EXPIRED status.
        /// </summary>
        private bool ShowAboutDialogIfNotValidLicence()
        {
            AboutDetails aboutDetails = null;
            this._iRegisterProductModel.GetAboutDetails(ref aboutDetails, false);
            // For example, details with IsRegistered true and RegistrationStatus TRIAL_EXPIRED
            // still open the about dialog.
            if (aboutDetails == null || !aboutDetails.IsRegistered ||
                (aboutDetails.IsRegistered && aboutDetails.RegistrationStatus == RegStatus.TRIAL_EXPIRED))
            {
                ShowAboutDlg();
                return true;
            }

            return false;
        }

        public void HideRegisterMenuItemIfRegistered()
        {
            // The menu item is only hidden, never shown again during this form's life.
            if (IsRegistered())
            {
                this.registerMenuItem.Visibility = BarItemVisibility.Never;
            }
        }

        private void dialog_Shown(object sender, EventArgs e)
        {
            // The register menu is settled before the about dialog is raised, so it already
            // reflects the registration state while that dialog is open.
            HideRegisterMenuItemIfRegistered();
            ShowAboutDialogIfNotValidLicence();
        }


        public void EnableAddFolderButton(bool state)
        {
            addFolderButton.Enabled = state;
        }

        public void EnableAddFolderMenuItem(bool state)
        {
            addFolderMenuItem.Enabled = state;
        }

        public void EnableAddRuleButton(bool state)
        {
            this.buttonAddRule.Enabled = state;
        }

        public void EnableRemoveFolderButton(bool state)
        {
            this.removeFolderButton.Enabled = state;
        }

        public void EnableStopButton(bool state)
        {
            this.buttonStop.Enabled = state;
        }

        public void EnableStartButton(bool state)
        {
            this.buttonStart.Enabled = state;
        }

        public void EnablePreferencesMenuItem(bool state)
        {
            this.preferencesMenuItem.Enabled = state;
        }

        private void MainDlg_Load(object sender, EventArgs e)
        {
        }

        #region Main Menu
        private void preferencesMenuClick(object sender, ItemClickEventArgs e)
        {
            if (LaunchPreferencesDlgClicked != null)
            {
                // The menu always opens preferences with an empty profile name and the default
                // flag set to false.
                LaunchPreferencesDlgClicked("", false); // Profile name
            }
        }

        private void exitMenu_click(object sender, ItemClickEventArgs e)
        {
            // Close goes through the normal FormClosing and FormClosed steps and leaves disposal
            // to the form's owner.
            this.Close();
        }

        private void addFolderMenuItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (AddLocationBtnClicked != null)
            {
                AddLocationBtnClicked();
            }
        }

        private void barButtonItem1_ItemClick(object sender, ItemClickEventArgs e)
        {
            MessageBox.Show("Not yet implemented!");
        }

        private void reportsMenuItemClick(object sender, ItemClickEventArgs e)
        {
            if (ReportsClicked != null)
            {
                ReportsClicked();
            }
        }

        private void helpMenuItemClick(object sender, ItemClickEventArgs e)
        {
            MessageBox.Show("Not yet implemented!");
        }

        private void registerMenuItemClick(object sender, ItemClickEventArgs e)
        {
            if (RegisterMenuClicked != null)
            {
                RegisterMenuClicked();
            }

        }

        private void aboutMenuItemClick(object sender, ItemClickEventArgs e)
        {
            if (AboutMenuClicked != null)
            {
                AboutMenuClicked();
            }

        }
        #endregion

        private void addFolderButton_Click(object sender, EventArgs e)
        {
            if (AddLocationBtnClicked != null)
            {
                AddLocationBtnClicked();
            }

        }

        public bool IsShowingModalDialogs()
        {
            // There's no way to inquire about a Form within a modal state, but any dialog that gets
            //  created as a result to launching a modal dialog will take focus.   So this system is
            //  the way to examine that.
            return this.Visible && !this.CanFocus;
        }

        // Event handler to paint the node a different color if the path doesn't exist
        private void foldersTreeList_NodeCellStyle(object sender, DevExpress.XtraTreeList.GetCustomNodeCellStyleEventArgs e)
        {
            // The as cast skips nodes whose Tag is not a LocationDisplayable instead of throwing.
            LocationDisplayable loc = e.Node.Tag as LocationDisplayable;
            if (loc != null && loc.Exists == false)
            {
                // Only paths whose Exists is false are greyed; every other node keeps the default
                // colour.
                e.Appearance.ForeColor = Color.DarkGray;
            }
        }

        private void addMultipleFoldersMenuItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (AddMultipleFoldersMenuClicked != null)
            {
                AddMultipleFoldersMenuClicked();
            }
        }

        private bool IsDirectory(string potentialDirectory)
        {
            // GetAttributes works for files and folders alike, and the Directory flag tells them
            // apart.
            FileAttributes attr = File.GetAttributes(potentialDirectory);
            return (attr & FileAttributes.Directory) == FileAttributes.Directory;
        }
        private void MainDlg_DragDrop(object sender, DragEventArgs e)
        {
            if (AddMultipleFoldersDropped != null)
            {
                // FileDrop data is a string array of full paths.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                List<string> directories = new List<string>();
                foreach (string f in files)
                {
                    // For example, dropping a folder together with a single file passes on only
                    // the folder's path.
                    if (IsDirectory(f))
                        directories.Add(f);
                }
                AddMultipleFoldersDropped(directories.ToArray());
            }
        }

        private void MainDlg_DragEnter(object sender, DragEventArgs e)
        {
            // The Copy effect is set only when at least one dropped path is a directory. Otherwise
            // the effect stays None, and Windows Forms then raises no DragDrop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                foreach (string file in files)
                {
                    if (IsDirectory(file))
                    {
                        e.Effect = DragDropEffects.Copy;
                        break;
                    }
                }
            }
        }

        private void foldersTreeList_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Refusing the menu keeps the tree list's built-in context menu from appearing.
            e.Allow = false;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the timer, the bar manager and the behavior manager, so disposing it
            // releases them with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Creates every control, applies text and layout from the form's resources, and wires the
        /// handlers used above: clicks, tree selection, cell style, popup menu, Shown and the drag
        /// events. It also turns on multi-select, sets the timer to 500 ms, and builds the menu and
        /// status bars. The help submenu uses "Ab" as its resource key and name.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainDlg));
            this.emptyFoldersListLabel = new DevExpress.XtraEditors.LabelControl();
            this.foldersTreeList = new DevExpress.XtraTreeList.TreeList();
            this.foldersColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.addFolderButton = new DevExpress.XtraEditors.SimpleButton();
            this.removeFolderButton = new DevExpress.XtraEditors.SimpleButton();
            this.locationsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonAddRule = new DevExpress.XtraEditors.SimpleButton();
            this.backgroundWorkerScan = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerApp = new System.ComponentModel.BackgroundWorker();
            this._mainDlgTimer = new System.Windows.Forms.Timer(this.components);
            this.buttonStart = new DevExpress.XtraEditors.SimpleButton();
            this.buttonStop = new DevExpress.XtraEditors.SimpleButton();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.mainMenuBar = new DevExpress.XtraBars.Bar();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.addFolderMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.addMultipleFoldersMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.preferencesMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.exitMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.reportsMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.helpSubItem = new DevExpress.XtraBars.BarSubItem();
            this.registerMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.aboutMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.statusBar = new DevExpress.XtraBars.Bar();
            this.statusBarPic = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.statusBarStatusText = new DevExpress.XtraBars.BarStaticItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.helpMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.foldersTreeList)).BeginInit();
            this.locationsTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // emptyFoldersListLabel
            // 
            resources.ApplyResources(this.emptyFoldersListLabel, "emptyFoldersListLabel");
            this.emptyFoldersListLabel.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.emptyFoldersListLabel.Appearance.Options.UseBackColor = true;
            this.emptyFoldersListLabel.Appearance.Options.UseTextOptions = true;
            this.emptyFoldersListLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.emptyFoldersListLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.emptyFoldersListLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.emptyFoldersListLabel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.emptyFoldersListLabel.Name = "emptyFoldersListLabel";
            // 
            // foldersTreeList
            // 
            resources.ApplyResources(this.foldersTreeList, "foldersTreeList");
            this.foldersTreeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.foldersColumn});
            this.foldersTreeList.CustomizationFormBounds = new System.Drawing.Rectangle(584, 338, 250, 200);
            this.foldersTreeList.Name = "foldersTreeList";
            this.foldersTreeList.OptionsBehavior.AllowExpandOnDblClick = false;
            this.foldersTreeList.OptionsSelection.MultiSelect = true;
            this.foldersTreeList.OptionsSelection.UseIndicatorForSelection = true;
            this.foldersTreeList.OptionsView.ShowHorzLines = false;
            this.foldersTreeList.OptionsView.ShowIndicator = false;
            this.foldersTreeList.OptionsView.ShowRoot = false;
            this.foldersTreeList.OptionsView.ShowVertLines = false;
            this.locationsTableLayoutPanel.SetRowSpan(this.foldersTreeList, 6);
            this.foldersTreeList.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.foldersTreeList_NodeCellStyle);
            this.foldersTreeList.SelectionChanged += new System.EventHandler(this.SelectedLocationIndexChanged);
            this.foldersTreeList.PopupMenuShowing += new DevExpress.XtraTreeList.PopupMenuShowingEventHandler(this.foldersTreeList_PopupMenuShowing);
            // 
            // foldersColumn
            // 
            this.foldersColumn.AllowIncrementalSearch = false;
            resources.ApplyResources(this.foldersColumn, "foldersColumn");
            this.foldersColumn.FieldName = "Folders";
            this.foldersColumn.Name = "foldersColumn";
            this.foldersColumn.OptionsColumn.AllowEdit = false;
            this.foldersColumn.OptionsColumn.AllowFocus = false;
            this.foldersColumn.OptionsColumn.AllowMove = false;
            this.foldersColumn.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.foldersColumn.OptionsColumn.AllowSize = false;
            this.foldersColumn.OptionsColumn.AllowSort = false;
            this.foldersColumn.OptionsColumn.ReadOnly = true;
            this.foldersColumn.OptionsFilter.AllowAutoFilter = false;
            this.foldersColumn.OptionsFilter.AllowFilter = false;
            this.foldersColumn.OptionsFilter.ShowEmptyDateFilter = false;
            // 
            // addFolderButton
            // 
            resources.ApplyResources(this.addFolderButton, "addFolderButton");
            this.addFolderButton.AutoWidthInLayoutControl = true;
            this.addFolderButton.Name = "addFolderButton";
            this.addFolderButton.Click += new System.EventHandler(this.addFolderButton_Click);
            // 
            // removeFolderButton
            // 
            resources.ApplyResources(this.removeFolderButton, "removeFolderButton");
            this.removeFolderButton.AutoWidthInLayoutControl = true;
            this.removeFolderButton.Name = "removeFolderButton";
            this.removeFolderButton.Click += new System.EventHandler(this.removeFolderButton_Click);
            // 
            // locationsTableLayoutPanel
            // 
            resources.ApplyResources(this.locationsTableLayoutPanel, "locationsTableLayoutPanel");
            this.locationsTableLayoutPanel.Controls.Add(this.buttonAddRule, 2, 1);
            this.locationsTableLayoutPanel.Controls.Add(this.foldersTreeList, 0, 0);
            this.locationsTableLayoutPanel.Controls.Add(this.addFolderButton, 2, 0);
            this.locationsTableLayoutPanel.Controls.Add(this.removeFolderButton, 2, 5);
            this.locationsTableLayoutPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.locationsTableLayoutPanel.Name = "locationsTableLayoutPanel";
            // 
            // buttonAddRule
            // 
            resources.ApplyResources(this.buttonAddRule, "buttonAddRule");
            this.buttonAddRule.AutoWidthInLayoutControl = true;
            this.buttonAddRule.Name = "buttonAddRule";
            this.buttonAddRule.Click += new System.EventHandler(this.buttonAddRule_Click);
            // 
            // _mainDlgTimer
            // 
            this._mainDlgTimer.Interval = 500;
            // 
            // buttonStart
            // 
            resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.AutoWidthInLayoutControl = true;
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // buttonStop
            // 
            resources.ApplyResources(this.buttonStop, "buttonStop");
            this.buttonStop.AutoWidthInLayoutControl = true;
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // barManager1
            // 
            this.barManager1.AllowCustomization = false;
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.mainMenuBar,
            this.statusBar});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barSubItem1,
            this.addFolderMenuItem,
            this.barStaticItem1,
            this.preferencesMenuItem,
            this.exitMenuItem,
            this.reportsMenuItem,
            this.barButtonItem2,
            this.helpSubItem,
            this.helpMenuItem,
            this.registerMenuItem,
            this.aboutMenuItem,
            this.statusBarPic,
            this.statusBarStatusText,
            this.addMultipleFoldersMenuItem});
            this.barManager1.MainMenu = this.mainMenuBar;
            this.barManager1.MaxItemId = 16;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemPictureEdit1});
            this.barManager1.StatusBar = this.statusBar;
            // 
            // mainMenuBar
            // 
            this.mainMenuBar.BarName = "Custom 2";
            this.mainMenuBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.mainMenuBar.DockCol = 0;
            this.mainMenuBar.DockRow = 0;
            this.mainMenuBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.mainMenuBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem1),
            new DevExpress.XtraBars.LinkPersistInfo(this.reportsMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.helpSubItem)});
            this.mainMenuBar.OptionsBar.AllowQuickCustomization = false;
            this.mainMenuBar.OptionsBar.DisableClose = true;
            this.mainMenuBar.OptionsBar.DisableCustomization = true;
            this.mainMenuBar.OptionsBar.DrawDragBorder = false;
            this.mainMenuBar.OptionsBar.MultiLine = true;
            this.mainMenuBar.OptionsBar.UseWholeRow = true;
            resources.ApplyResources(this.mainMenuBar, "mainMenuBar");
            // 
            // barSubItem1
            // 
            resources.ApplyResources(this.barSubItem1, "barSubItem1");
            this.barSubItem1.Id = 0;
            this.barSubItem1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.addFolderMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.addMultipleFoldersMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.preferencesMenuItem, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.exitMenuItem, true)});
            this.barSubItem1.Name = "barSubItem1";
            // 
            // addFolderMenuItem
            // 
            resources.ApplyResources(this.addFolderMenuItem, "addFolderMenuItem");
            this.addFolderMenuItem.Id = 1;
            this.addFolderMenuItem.Name = "addFolderMenuItem";
            this.addFolderMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.addFolderMenuItem_ItemClick);
            // 
            // addMultipleFoldersMenuItem
            // 
            resources.ApplyResources(this.addMultipleFoldersMenuItem, "addMultipleFoldersMenuItem");
            this.addMultipleFoldersMenuItem.Id = 15;
            this.addMultipleFoldersMenuItem.Name = "addMultipleFoldersMenuItem";
            this.addMultipleFoldersMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.addMultipleFoldersMenuItem_ItemClick);
            // 
            // preferencesMenuItem
            // 
            resources.ApplyResources(this.preferencesMenuItem, "preferencesMenuItem");
            this.preferencesMenuItem.Id = 3;
            this.preferencesMenuItem.Name = "preferencesMenuItem";
            this.preferencesMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.preferencesMenuClick);
            // 
            // exitMenuItem
            // 
            resources.ApplyResources(this.exitMenuItem, "exitMenuItem");
            this.exitMenuItem.Id = 4;
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.exitMenu_click);
            // 
            // reportsMenuItem
            // 
            resources.ApplyResources(this.reportsMenuItem, "reportsMenuItem");
            this.reportsMenuItem.Id = 5;
            this.reportsMenuItem.Name = "reportsMenuItem";
            this.reportsMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.reportsMenuItemClick);
            // 
            // helpSubItem
            // 
            resources.ApplyResources(this.helpSubItem, "Ab");
            this.helpSubItem.Id = 7;
            this.helpSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.helpMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.registerMenuItem, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.aboutMenuItem, true)});
            this.helpSubItem.Name = "Ab";
            // 
            // registerMenuItem
            // 
            resources.ApplyResources(this.registerMenuItem, "registerMenuItem");
            this.registerMenuItem.Id = 9;
            this.registerMenuItem.Name = "registerMenuItem";
            this.registerMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.registerMenuItemClick);
            // 
            // aboutMenuItem
            // 
            resources.ApplyResources(this.aboutMenuItem, "aboutMenuItem");
            this.aboutMenuItem.Id = 10;
            this.aboutMenuItem.Name = "aboutMenuItem";
            this.aboutMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.aboutMenuItemClick);
            // 
            // statusBar
            // 
            this.statusBar.BarName = "Status bar";
            this.statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.statusBar.DockCol = 0;
            this.statusBar.DockRow = 0;
            this.statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.statusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.statusBarPic, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(this.statusBarStatusText)});
            this.statusBar.OptionsBar.AllowQuickCustomization = false;
            this.statusBar.OptionsBar.DisableClose = true;
            this.statusBar.OptionsBar.DisableCustomization = true;
            this.statusBar.OptionsBar.DrawDragBorder = false;
            this.statusBar.OptionsBar.UseWholeRow = true;
            resources.ApplyResources(this.statusBar, "statusBar");
            // 
            // statusBarPic
            // 
            this.statusBarPic.AllowRightClickInMenu = false;
            this.statusBarPic.CanOpenEdit = false;
            this.statusBarPic.Edit = this.repositoryItemPictureEdit1;
            resources.ApplyResources(this.statusBarPic, "statusBarPic");
            this.statusBarPic.Id = 13;
            this.statusBarPic.Name = "statusBarPic";
            // 
            // repositoryItemPictureEdit1
            // 
            this.repositoryItemPictureEdit1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.repositoryItemPictureEdit1.Appearance.Options.UseBackColor = true;
            this.repositoryItemPictureEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            this.repositoryItemPictureEdit1.ReadOnly = true;
            this.repositoryItemPictureEdit1.ShowMenu = false;
            // 
            // statusBarStatusText
            // 
            this.statusBarStatusText.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.statusBarStatusText.Id = 14;
            this.statusBarStatusText.Name = "statusBarStatusText";
            resources.ApplyResources(this.statusBarStatusText, "statusBarStatusText");
            this.statusBarStatusText.Width = 600;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager1;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager1;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager1;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager1;
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Id = 2;
            this.barStaticItem1.Name = "barStaticItem1";
            // 
            // barButtonItem2
            // 
            resources.ApplyResources(this.barButtonItem2, "barButtonItem2");
            this.barButtonItem2.Id = 6;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // helpMenuItem
            // 
            resources.ApplyResources(this.helpMenuItem, "helpMenuItem");
            this.helpMenuItem.Id = 8;
            this.helpMenuItem.Name = "helpMenuItem";
            this.helpMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.helpMenuItemClick);
            // 
            // MainDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.emptyFoldersListLabel);
            this.Controls.Add(this.locationsTableLayoutPanel);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "MainDlg";
            this.Load += new System.EventHandler(this.MainDlg_Load);
            this.Shown += new System.EventHandler(this.dialog_Shown);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainDlg_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainDlg_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.foldersTreeList)).EndInit();
            this.locationsTableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    } 
}
