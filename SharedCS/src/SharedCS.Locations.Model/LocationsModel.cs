using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharedCS.QueueProcessor;
using SharedCS.Settings;

namespace SharedCS.Locations.Model
{
    /// <summary>
    /// The included roots and the folders excluded under them. They live only in the store behind
    /// IPersistLocations, which is read on every call, so the service, which never calls
    /// InitialiseLocations, sees what the dashboard stored.
    /// </summary>
    public class LocationsModel
    {
        public delegate void LocationsChangedHandler();
        public event LocationsChangedHandler LocationsChanged;

        private static readonly StringComparison PathComparison =
            Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        private readonly IPersistLocations _persistLocations;
        private readonly IProfilesAccessor _settingsProfiles;
        private readonly IProfilesAccessor _fileTypesProfiles;
        private readonly IRunManager _runManager;

        public LocationsModel(IPersistLocations persistLocations, IProfilesAccessor settingsProfiles, IProfilesAccessor fileTypesProfiles, IRunManager runManager)
        {
            _persistLocations = persistLocations;
            _settingsProfiles = settingsProfiles;
            _fileTypesProfiles = fileTypesProfiles;
            _runManager = runManager;
        }

        /// <summary>
        /// Loads the stored locations into the views listening to LocationsChanged.
        /// </summary>
        public void InitialiseLocations()
        {
            LocationsChanged?.Invoke();
        }

        /// <summary>
        /// The included roots (Include), then the excluded folders (Exclude).
        /// </summary>
        public List<Location> GetLocations()
        {
            return GetIncludedLocations().Concat(GetExcludedLocations()).ToList();
        }

        public List<Location> GetIncludedLocations()
        {
            return _persistLocations.GetIncludedLocations();
        }

        public List<Location> GetExcludedLocations()
        {
            return _persistLocations.GetExcludedLocations();
        }

        public bool IsIncluded(string path)
        {
            return GetIncludedLocations().Any(l => SamePath(l.Path, path));
        }

        public bool IsExcluded(string path)
        {
            return GetExcludedLocations().Any(l => SamePath(l.Path, path));
        }

        /// <summary>
        /// Adds each path, trimmed, as a root; empty entries and those already listed are skipped.
        /// </summary>
        public void AddLocations(IEnumerable<string> paths)
        {
            var roots = GetIncludedLocations().Select(l => l.Path).ToList();
            if (AddNew(roots, paths))
            {
                _persistLocations.SetIncludedLocations(ToPersisted(roots));
                OnChanged();
            }
        }

        /// <summary>
        /// Excludes a folder from the root that holds it, unless it is already excluded.
        /// </summary>
        public void AddExcludeRule(string path)
        {
            var excluded = GetExcludedLocations().Select(l => l.Path).ToList();
            if (AddNew(excluded, new[] { path }))
            {
                _persistLocations.SetExcludedLocations(ToPersisted(excluded));
                OnChanged();
            }
        }

        /// <summary>
        /// Removes the given roots and exclusions; an exclusion left without a root goes with its root.
        /// </summary>
        public void RemoveLocations(IEnumerable<Location> locations)
        {
            var gone = locations.ToList();
            Func<Location, bool> kept = l => !gone.Any(g => g.Rule == l.Rule && SamePath(g.Path, l.Path));
            var roots = GetIncludedLocations().Where(kept).ToList();
            var excluded = GetExcludedLocations().Where(l => kept(l) && RootOf(l.Path, roots) != null).ToList();
            _persistLocations.SetIncludedLocations(ToPersisted(roots.Select(l => l.Path)));
            _persistLocations.SetExcludedLocations(ToPersisted(excluded.Select(l => l.Path)));
            OnChanged();
        }

        public string SettingsProfileName(Location location)
        {
            return ProfileName(_settingsProfiles, location.SettingsId);
        }

        public string FileTypesProfileName(Location location)
        {
            return ProfileName(_fileTypesProfiles, location.FileTypesId);
        }

        /// <summary>
        /// The innermost of the roots that holds path below it, or null.
        /// </summary>
        public static Location RootOf(string path, IEnumerable<Location> roots)
        {
            return roots.Where(r => IsBelow(path, r.Path)).OrderByDescending(r => Normalise(r.Path).Length).FirstOrDefault();
        }

        /// <summary>
        /// True when path is a folder strictly below root.
        /// </summary>
        public static bool IsBelow(string path, string root)
        {
            string p = Normalise(path), r = Normalise(root);
            return p.Length > r.Length && p.StartsWith(r, PathComparison)
                && (r.EndsWith("/") || r.EndsWith("\\") || p[r.Length] == '/' || p[r.Length] == '\\');
        }

        public static bool SamePath(string a, string b)
        {
            return string.Equals(Normalise(a), Normalise(b), PathComparison);
        }

        /// <summary>
        /// Trims blanks and any trailing separator, except from a root such as "/" or "C:\".
        /// </summary>
        private static string Normalise(string path)
        {
            string p = (path ?? "").Trim();
            string t = p.TrimEnd('/', '\\');
            return t.Length == 0 || t.EndsWith(":") ? p : t;
        }

        private static bool AddNew(List<string> list, IEnumerable<string> paths)
        {
            int count = list.Count;
            foreach (string p in paths.Select(Normalise))
            {
                if (p.Length > 0 && !list.Any(l => SamePath(l, p)))
                {
                    list.Add(p);
                }
            }
            return list.Count > count;
        }

        private static List<PersistedLocation> ToPersisted(IEnumerable<string> paths)
        {
            return paths.Select(p => new PersistedLocation(p)).ToList();
        }

        private static string ProfileName(IProfilesAccessor profiles, UniqueProfileID id)
        {
            if (profiles == null)
            {
                return "";
            }
            return id == null ? profiles.GetDefaultName() : profiles.GetExtraBuiltInProfileName(id);
        }

        private void OnChanged()
        {
            _runManager?.ResetCurrentRunWithAbort(false);
            LocationsChanged?.Invoke();
        }
    }
}
