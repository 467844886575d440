using System.Collections.Generic;
using System.Drawing;
using SharedCS.Locations.Presenter;

namespace SharedCS.Locations.View
{
    /// <summary>
    /// The folder list of the main window: a root node per included location, its rules under it.
    /// </summary>
    public interface ILocations
    {
        void SetEmptyLocationsLabelToVisible();
        void AddRootNodeLocationToView(LocationDisplayable locDisp, Presenter.Locations.LocationsImageIndex imgIndex);
        void AddExclSubfolderRuleToView(LocationDisplayable locDisp, Presenter.Locations.LocationsImageIndex imgIndex);

        /// <summary>
        /// Empties the list; images are in LocationsImageIndex order.
        /// </summary>
        void PrepareToLoadLocations(List<Image> images);

        /// <summary>
        /// The selected nodes' ids: a node's id is its append order since PrepareToLoadLocations.
        /// </summary>
        List<int> GetLocationsListSelectedIndices();
    }
}
