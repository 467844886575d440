namespace SharedCS.FileTypes.Model
{
    /// <summary>
    /// A category as the preferences tree lists it.
    /// </summary>
    public class FileTypeCategoryItem
    {
        public FileTypeCategoryItem(string displayName, FileTypeCategory category, bool isHidden)
        {
            DisplayName = displayName;
            Category = category;
            IsHidden = isHidden;
        }

        public string DisplayName { get; }
        public FileTypeCategory Category { get; }

        /// <summary>
        /// A hidden category is left out of the tree.
        /// </summary>
        public bool IsHidden { get; }
    }
}
