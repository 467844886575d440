using System.Collections.Generic;

namespace SharedCS.Settings
{
    /// <summary>
    /// Where the included roots and the excluded folders are kept between runs.
    /// </summary>
    public interface IPersistLocations
    {
        void SetIncludedLocations(List<PersistedLocation> locs);
        void SetExcludedLocations(List<PersistedLocation> locs);
        List<Location> GetIncludedLocations();
        List<Location> GetExcludedLocations();
    }

    public class PersistedLocation
    {
        public PersistedLocation(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    /// <summary>
    /// Identifies a settings or file-types profile; this product has only the default profile.
    /// </summary>
    public class UniqueProfileID
    {
    }
}
