using SharedCS.Locations.Model;
using SharedCS.Locations.View;
using SharedCS.Settings;

namespace SharedCS.Locations.Presenter
{
    /// <summary>
    /// Drives the rule dialog: a folder picked under a root is excluded from it.
    /// </summary>
    public class AddSubFolderRule
    {
        private readonly IAddSubFolderRule _view;
        private readonly LocationsModel _model;
        private readonly IResourceAccessor _resources;
        private string _rootPath;

        public AddSubFolderRule(IAddSubFolderRule view, LocationsModel model, IResourceAccessor resources)
        {
            _view = view;
            _model = model;
            _resources = resources;
        }

        /// <summary>
        /// Shows the dialog modally, its tree rooted at rootPath with the first subfolder selected.
        /// </summary>
        public void OnAddSubFolderRule(string rootPath)
        {
            _rootPath = rootPath;
            _view.IsEditMode = false;
            _view.SetInitialControlsState(rootPath);
            _view.SetProfilesControlsState(false);
            _view.SetFolderTypeControl(false);
            _view.SetOKEnabled(false);
            _view.SelectFirstChildOfRoot();
            _view.ShowAddSubFolderRuleView();
        }

        public void OnPathSelected(string path, UniqueProfileID settingsId, UniqueProfileID fileTypesId, Location.RuleType ruleType)
        {
            string warning = Check(path);
            _view.ChangeWarning(warning ?? "");
            _view.SetWarningVisibility(warning != null);
            _view.SetOKEnabled(warning == null);
        }

        /// <summary>
        /// Only exclusions are kept: an included root's subfolders are included already.
        /// </summary>
        public void OnAcceptPath(string path, UniqueProfileID settingsId, UniqueProfileID fileTypesId, bool isIncludePath)
        {
            if (!isIncludePath && Check(path) == null)
            {
                _model.AddExcludeRule(path);
            }
        }

        /// <summary>
        /// The view echoes the warning it was given; the presenter has already set the controls.
        /// </summary>
        public void OnWarningChanged(string warning)
        {
        }

        /// <summary>
        /// The warning for path, or null when it can be excluded under the root.
        /// </summary>
        private string Check(string path)
        {
            string warning = FolderChecks.FolderWarning(path, _resources);
            if (warning != null)
            {
                return warning;
            }
            if (!LocationsModel.IsBelow(path, _rootPath))
            {
                return _resources.LocationSameLevelAsSubFolderRulesWarning ?? "";
            }
            if (_model.IsExcluded(path))
            {
                return _resources.LocationAlreadyAddedWarning ?? "";
            }
            return FolderChecks.ReparsePointWarning(path, _resources);
        }
    }
}
