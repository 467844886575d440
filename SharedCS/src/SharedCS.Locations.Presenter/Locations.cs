using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using SharedCS.Locations.Model;
using SharedCS.Locations.View;

namespace SharedCS.Locations.Presenter
{
    /// <summary>
    /// Fills the main window's folder list from the model and removes the entries selected there.
    /// </summary>
    public class Locations
    {
        /// <summary>
        /// The position of each node image in the list handed to PrepareToLoadLocations.
        /// </summary>
        public enum LocationsImageIndex { Folder, MissingFolder, ExcludedFolder }

        /// <summary>
        /// Tells the controls' state keeper about the selection.
        /// </summary>
        public class Notifications
        {
            public delegate void SingleSelectionHandler(bool hasSubFolders);
            public event SingleSelectionHandler SinglePathIsSelectedWhichIsRootPathWithSubfolders;

            internal void OnSingleSelection(bool hasSubFolders)
            {
                SinglePathIsSelectedWhichIsRootPathWithSubfolders?.Invoke(hasSubFolders);
            }
        }

        private static readonly List<Image> Images = new List<Image>
        {
            FolderImage(Color.Goldenrod), FolderImage(Color.DarkGray), FolderImage(Color.IndianRed)
        };

        private readonly ILocations _view;
        private readonly LocationsModel _model;

        /// <summary>
        /// The entries in the order they were appended to the view, so a node id indexes it.
        /// </summary>
        private readonly List<LocationDisplayable> _shown = new List<LocationDisplayable>();

        public Locations(ILocations view, LocationsModel model)
        {
            _view = view;
            _model = model;
        }

        public Notifications StateNotifications { get; } = new Notifications();

        public void OnLocationsChanged()
        {
            _shown.Clear();
            _view.PrepareToLoadLocations(Images);
            var roots = _model.GetIncludedLocations();
            var excluded = _model.GetExcludedLocations();
            if (roots.Count == 0)
            {
                _view.SetEmptyLocationsLabelToVisible();
                return;
            }
            foreach (Location root in roots)
            {
                var rootDisp = Show(root);
                _view.AddRootNodeLocationToView(rootDisp, rootDisp.Exists ? LocationsImageIndex.Folder : LocationsImageIndex.MissingFolder);
                foreach (Location rule in excluded.Where(e => LocationsModel.RootOf(e.Path, roots) == root))
                {
                    _view.AddExclSubfolderRuleToView(Show(rule), LocationsImageIndex.ExcludedFolder);
                }
            }
        }

        /// <summary>
        /// path is the first selected entry's; rules can be added only to a lone selected root with subfolders.
        /// </summary>
        public void OnLocationSelected(string path)
        {
            bool singleRoot = _view.GetLocationsListSelectedIndices().Count == 1 && _model.IsIncluded(path);
            StateNotifications.OnSingleSelection(singleRoot && HasSubFolders(path));
        }

        public void OnRemoveSelectedLocations()
        {
            var selected = _view.GetLocationsListSelectedIndices().Where(i => i >= 0 && i < _shown.Count).Select(i => _shown[i].Location).ToList();
            if (selected.Count > 0)
            {
                _model.RemoveLocations(selected);
            }
        }

        private LocationDisplayable Show(Location location)
        {
            var disp = new LocationDisplayable(location, _model.FileTypesProfileName(location), _model.SettingsProfileName(location), Directory.Exists(location.Path));
            _shown.Add(disp);
            return disp;
        }

        private static bool HasSubFolders(string path)
        {
            try
            {
                return Directory.Exists(path) && Directory.EnumerateDirectories(path).Any();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static Image FolderImage(Color colour)
        {
            var image = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(image))
            using (var brush = new SolidBrush(colour))
            {
                g.FillRectangle(brush, 1, 2, 6, 3);
                g.FillRectangle(brush, 1, 4, 14, 10);
            }
            return image;
        }
    }

    /// <summary>
    /// A location as the folder list shows it.
    /// </summary>
    public class LocationDisplayable
    {
        public LocationDisplayable(Location location, string fileTypesProfName, string settingsProfName, bool exists)
        {
            Location = location;
            FileTypesProfName = fileTypesProfName;
            SettingsProfName = settingsProfName;
            Exists = exists;
        }

        public Location Location { get; }
        public string FileTypesProfName { get; }
        public string SettingsProfName { get; }

        /// <summary>
        /// False when the folder is missing; the list greys it.
        /// </summary>
        public bool Exists { get; }
    }
}
