/*
 * Holds the extension selection being edited, where two entries match when they have the same
 * category and their extensions are equal ignoring case. Load replaces the whole state, and Save
 * only raises FileTypesProfilesChanged, leaving the storing to its subscriber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedCS.FileTypes.Model;

namespace SharedCS.FileTypes
{
    /// <summary>
    /// The extension selection and read-only choice being edited; FileTypesProfilesChanged asks for
    /// them to be stored.
    /// </summary>
    public class FileTypesModel
    {
        public delegate void FileTypesProfilesChangedHandler();
        public event FileTypesProfilesChangedHandler FileTypesProfilesChanged;

        /// <summary>
        /// The extensions each category lists.
        /// </summary>
        public static readonly IReadOnlyDictionary<FileTypeCategory, string[]> CategoryExtensions = new Dictionary<FileTypeCategory, string[]>
        {
            { FileTypeCategory.MP4, new[] { "mp4", "m4v" } },
            { FileTypeCategory.MOV, new[] { "mov" } }
        };

        public List<ExtensionType> SelectedExtensions { get; } = new List<ExtensionType>();
        public bool IncludeReadOnlyFiles { get; set; }

        public void Load(IEnumerable<ExtensionType> selected, bool includeReadOnlyFiles)
        {
            SelectedExtensions.Clear();
            // A null selection loads as empty. Duplicates in the input are kept as they are.
            SelectedExtensions.AddRange(selected ?? Enumerable.Empty<ExtensionType>());
            IncludeReadOnlyFiles = includeReadOnlyFiles;
        }

        public bool IsSelected(ExtensionType ext)
        {
            return SelectedExtensions.Any(e => Same(e, ext));
        }

        public void SetSelected(ExtensionType ext, bool selected)
        {
            // Every match is removed before at most one is added back, so selecting "MP4" while
            // "mp4" is stored leaves the single entry "MP4".
            SelectedExtensions.RemoveAll(e => Same(e, ext));
            if (selected)
            {
                SelectedExtensions.Add(ext);
            }
        }

        /// <summary>
        /// Raises FileTypesProfilesChanged so the current values are stored.
        /// </summary>
        public void Save()
        {
            FileTypesProfilesChanged?.Invoke();
        }

        private static bool Same(ExtensionType a, ExtensionType b)
        {
            // The category must match too, so the same extension listed under two categories
            // counts separately. Two null extensions, meaning whole-category entries, compare
            // equal.
            return a.Category == b.Category && string.Equals(a.Extension, b.Extension, StringComparison.OrdinalIgnoreCase);
        }
    }
}
