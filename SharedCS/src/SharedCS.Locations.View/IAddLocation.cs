namespace SharedCS.Locations.View
{
    /// <summary>
    /// The dialog that picks a folder to add as a root.
    /// </summary>
    public interface IAddLocation
    {
        bool IsEditMode { set; }
        void SetInitialControlsState();
        void ShowAddLocationView();
        void ChangeWarning(string warning);
        void SetWarningVisibility(bool isVisible);
        void SetOKEnabled(bool state);
        void SetTitleText(string title);
    }

    /// <summary>
    /// The dialog that picks a folder under a root to exclude.
    /// </summary>
    public interface IAddSubFolderRule
    {
        bool IsEditMode { set; }
        void ShowAddSubFolderRuleView();
        void SetInitialControlsState(string rootPath);
        void SelectFirstChildOfRoot();
        void ChangeWarning(string warning);
        void SetWarningVisibility(bool isVisible);
        void SetOKEnabled(bool state);
        void SetProfilesControlsState(bool enabled);
        void SetFolderTypeControl(bool isIncludedSelected);
    }

    /// <summary>
    /// The dialog that takes folder paths typed one per line.
    /// </summary>
    public interface IAddMultipleLocations
    {
        bool OKEnabled { set; }
        void ShowView();
        string[] GetFolders();
    }
}
