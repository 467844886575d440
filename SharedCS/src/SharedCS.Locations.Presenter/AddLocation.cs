using System.IO;
using SharedCS.Locations.Model;
using SharedCS.Locations.View;
using SharedCS.Settings;

namespace SharedCS.Locations.Presenter
{
    /// <summary>
    /// Drives the add-folder dialog: the OK button is enabled only for a folder that can become a root.
    /// </summary>
    public class AddLocation
    {
        private readonly IAddLocation _view;
        private readonly LocationsModel _model;
        private readonly IResourceAccessor _resources;

        public AddLocation(IAddLocation view, LocationsModel model, IResourceAccessor resources)
        {
            _view = view;
            _model = model;
            _resources = resources;
        }

        /// <summary>
        /// Shows the dialog modally; the title is the resource accessor's when it has one.
        /// </summary>
        public void OnAddLocation()
        {
            _view.IsEditMode = false;
            if (!string.IsNullOrEmpty(_resources.AddFolderWindowTitle))
            {
                _view.SetTitleText(_resources.AddFolderWindowTitle);
            }
            _view.SetInitialControlsState();
            _view.SetOKEnabled(false);
            _view.ShowAddLocationView();
        }

        public void OnPathSelected(string path, UniqueProfileID settingsId, UniqueProfileID fileTypesId)
        {
            string warning = FolderChecks.RootWarning(path, _model, _resources);
            _view.ChangeWarning(warning ?? "");
            _view.SetWarningVisibility(warning != null);
            _view.SetOKEnabled(warning == null);
        }

        public void OnAcceptPath(string path, UniqueProfileID settingsId, UniqueProfileID fileTypesId)
        {
            if (FolderChecks.RootWarning(path, _model, _resources) == null)
            {
                _model.AddLocations(new[] { path });
            }
        }

        /// <summary>
        /// The view echoes the warning it was given; the presenter has already set the controls.
        /// </summary>
        public void OnWarningChanged(string warning)
        {
        }
    }

    internal static class FolderChecks
    {
        /// <summary>
        /// The warning for a path that can't become a root, or null when it can be added.
        /// </summary>
        internal static string RootWarning(string path, LocationsModel model, IResourceAccessor resources)
        {
            return FolderWarning(path, resources) ?? (model.IsIncluded(path) ? resources.LocationAlreadyAddedWarning ?? "" : ReparsePointWarning(path, resources));
        }

        /// <summary>
        /// The warning for a path that is not an absolute path of an existing folder; null otherwise.
        /// </summary>
        internal static string FolderWarning(string path, IResourceAccessor resources)
        {
            return string.IsNullOrEmpty(path) || !Path.IsPathRooted(path) || !Directory.Exists(path) ? resources.NotFileSystemDirWarning ?? "" : null;
        }

        /// <summary>
        /// The warning for a reparse point (a symbolic link on Linux), which is not followed; null otherwise.
        /// </summary>
        internal static string ReparsePointWarning(string path, IResourceAccessor resources)
        {
            return (File.GetAttributes(path) & FileAttributes.ReparsePoint) != 0 ? resources.ReparsePointSelectedWarning ?? "" : null;
        }
    }
}
