/*
 * Stores and reads the included and excluded scan locations through a data storage coordinator
 * given at construction. Setters hand lists straight to the coordinator and do nothing when it is
 * null; getters turn each stored path into a Location marked Include or Exclude.
 */
using System.Collections.Generic;
using SharedCS;
using SharedCS.Scanner.Model;
using SharedCS.Settings;

namespace VideoShared
{
	public class PersistLocations : IPersistLocations
	{
        private IDataStorageCoordinator _storageCoordinator;
        public PersistLocations(IDataStorageCoordinator storageCoordinator)
		{
			_storageCoordinator = storageCoordinator;
		}

        public void GetIncludedLocations(SharedCS.IStructuredMessage settingsData)
        {
        }
        
        public void SetIncludedLocations(List<PersistedLocation> locs)
        {
            if (null != _storageCoordinator)
            {
                _storageCoordinator.RootIncludedLocations = locs;
            }
        }
        public void GetExcludedLocations(SharedCS.IStructuredMessage settingsData)
        {
        }
        public void SetExcludedLocations(List<PersistedLocation> locs)
        {
            if (null != _storageCoordinator)
            {
                _storageCoordinator.ExcludedLocations = locs;
            }
        }
        /// <summary>
        /// Unlike the setters, this dereferences the coordinator without a null check; a null
        /// stored list gives an empty result, and null is passed for the two middle Location
        /// arguments.
        /// </summary>
        public List<SharedCS.Location> GetIncludedLocations()
        {
            var persistedLocs = _storageCoordinator.RootIncludedLocations;
            var locs = new List<SharedCS.Location>();
            if (persistedLocs != null)
            {
                foreach (var pl in persistedLocs)
                {
                    locs.Add(new SharedCS.Location(pl.Path, null, null, SharedCS.Location.RuleType.Include));
                }
            }
            return locs;
        }
        /// <summary>
        /// Mirrors GetIncludedLocations but reads ExcludedLocations and marks each entry Exclude.
        /// </summary>
        public List<SharedCS.Location> GetExcludedLocations()
        {
            var persistedLocs = _storageCoordinator.ExcludedLocations;
            var locs = new List<SharedCS.Location>();
            if (persistedLocs != null)
            {
                foreach (var pl in persistedLocs)
                {
                    locs.Add(new SharedCS.Location(pl.Path, null, null, SharedCS.Location.RuleType.Exclude));
                }
            }
            return locs;
        }
    }
}
