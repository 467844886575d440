/*
 * Lazily builds and caches the dialogs and presenters used to add locations to one shared
 * LocationsModel, then forwards each user action to the matching presenter. One ResourceAccessor
 * is created on first need and handed to the dialogs and presenters built after it. Each presenter
 * is created once, and its handlers are attached to its dialog's events at that moment. Dialogs
 * and presenters persist between calls and are reused.
 */
using SharedCS.Locations.Model;
using SharedCS.Locations.View;
using DevExpress.XtraTreeList;
using SharedCS.Locations.Presenter;

namespace Video {
    class LocationsMVPDelegate {
        AddLocation _addLocPres;
        AddFolderDlg _addFolderDlg;
        LocationsModel _locationsModel;
        ResourceAccessor _resourceAccessor;
        AddSubFolderRuleDlg _addSubRuleDlg;
        AddSubFolderRule _addSubFolderRulePres;
        AddMultipleFoldersDlg _addMultipleLocDlg;
        AddMultipleLocations _addMultLocPres;

        public LocationsMVPDelegate(LocationsModel locationsModel) {
            _locationsModel = locationsModel;
        }
        public void OnAddLocation() {
            // The accessor must exist before the dialog is set up, because
            // SetUpAddFolderDlgIfNecessary does not create it and passes it straight into the
            // AddFolderDlg constructor.
            CheckResourceAccessor();
            SetUpAddFolderDlgIfNecessary();
            // The presenter and its event subscriptions are made only on the first call, so
            // repeated calls reuse them rather than attaching the same handlers again.
            if (_addLocPres == null) {
                _addLocPres = new AddLocation(_addFolderDlg, _locationsModel, _resourceAccessor);
                _addFolderDlg.AddOkClicked += new AddFolderDlg.OkClickedHandler(_addLocPres.OnAcceptPath);
                _addFolderDlg.AddPathSelected += new AddFolderDlg.PathSelectedHandler(_addLocPres.OnPathSelected);
                _addFolderDlg.AddWarningChanged += new AddFolderDlg.WarningChangedHandler(_addLocPres.OnWarningChanged);
            }
            _addLocPres.OnAddLocation();
        }

        public void OnAddMultipleFolders() {
            SetUpAddMultipleFoldersDlgIfNecessary();
            _addMultLocPres.OnShowDialogAndAddMultipleLocations();
        }

        /// <summary>
        /// Dropped paths go directly to OnAcceptPaths, the same handler the dialog's OkClicked
        /// event calls, without showing the dialog.
        /// </summary>
        public void OnAddMultipleFoldersDropped(string[] locations) {
            SetUpAddMultipleFoldersDlgIfNecessary();
            _addMultLocPres.OnAcceptPaths(locations);
        }


        public void OnAddSubFolderRule(string rootPath) {
            SetUpSubfolderRuleDialogIfNecessary();
            if (_addSubFolderRulePres == null) {
                _addSubFolderRulePres = new AddSubFolderRule(_addSubRuleDlg, _locationsModel, _resourceAccessor);
                _addSubRuleDlg.AddOkClicked += new AddSubFolderRuleDlg.OkClickedHandler(_addSubFolderRulePres.OnAcceptPath);
                _addSubRuleDlg.AddPathSelected += new AddSubFolderRuleDlg.PathSelectedHandler(_addSubFolderRulePres.OnPathSelected);
                _addSubRuleDlg.AddWarningChanged += new AddSubFolderRuleDlg.WarningChangedHandler(_addSubFolderRulePres.OnWarningChanged);
            }
            _addSubFolderRulePres.OnAddSubFolderRule(rootPath);
        }
        /// <summary>
        /// The accessor is ensured here even though this dialog's constructor does not take it,
        /// because the presenter created next in OnAddSubFolderRule needs it.
        /// </summary>
        void SetUpSubfolderRuleDialogIfNecessary() {
            CheckResourceAccessor();
            if (_addSubRuleDlg == null) {
                _addSubRuleDlg = new AddSubFolderRuleDlg();
            }
        }
        void CheckResourceAccessor() {
            if (_resourceAccessor == null) {
                _resourceAccessor = new ResourceAccessor();
            }
        }

        void SetUpAddMultipleFoldersDlgIfNecessary(){
            CheckResourceAccessor();
            if (_addMultipleLocDlg == null) {
                _addMultipleLocDlg = new AddMultipleFoldersDlg(_resourceAccessor);
            }
            // Here the presenter is wired inside the setup method, so both the show-dialog and
            // drop entry points get a ready presenter.
            if (_addMultLocPres == null) {
                _addMultLocPres = new AddMultipleLocations(_addMultipleLocDlg, _locationsModel, _resourceAccessor);
                _addMultipleLocDlg.OkClicked += new AddMultipleFoldersDlg.OkClickedHandler(_addMultLocPres.OnAcceptPaths);
                _addMultipleLocDlg.MultipleEntriesValueChanged += new AddMultipleFoldersDlg.MultipleEntriesValueChangedHandler(_addMultLocPres.OnMultipleEntriesValueChanged);
            }
        }

        /// <summary>
        /// This depends on the caller having run CheckResourceAccessor first.
        /// </summary>
        void SetUpAddFolderDlgIfNecessary() {
            if (_addFolderDlg == null) {
                _addFolderDlg = new AddFolderDlg(_resourceAccessor);
            }
        }
    }

}
