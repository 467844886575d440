using System.Collections.Generic;
using System.Linq;
using SharedCS.Locations.Model;
using SharedCS.Locations.View;

namespace SharedCS.Locations.Presenter
{
    /// <summary>
    /// Adds the folders typed in the multiple-folders dialog, or dropped on the main window. Each entry
    /// is trimmed; those the add-folder dialog would refuse (empty, not a folder, already listed, a
    /// reparse point) are skipped.
    /// </summary>
    public class AddMultipleLocations
    {
        private readonly IAddMultipleLocations _view;
        private readonly LocationsModel _model;
        private readonly IResourceAccessor _resources;

        public AddMultipleLocations(IAddMultipleLocations view, LocationsModel model, IResourceAccessor resources)
        {
            _view = view;
            _model = model;
            _resources = resources;
        }

        public void OnShowDialogAndAddMultipleLocations()
        {
            _view.OKEnabled = false;
            _view.ShowView();
        }

        /// <summary>
        /// OK is enabled while some line names a folder that can be added.
        /// </summary>
        public void OnMultipleEntriesValueChanged()
        {
            _view.OKEnabled = Addable(_view.GetFolders()).Any();
        }

        public void OnAcceptPaths(string[] paths)
        {
            _model.AddLocations(Addable(paths));
        }

        private List<string> Addable(string[] paths)
        {
            return paths.Select(p => p.Trim()).Where(p => FolderChecks.RootWarning(p, _model, _resources) == null).ToList();
        }
    }
}
