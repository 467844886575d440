using System.Collections.Generic;
using SharedCS.FileTypes.Model;

namespace SharedCS.FileTypes
{
    /// <summary>
    /// A file extension (lower case, no dot) and the category it is listed under.
    /// </summary>
    public class ExtensionType
    {
        public ExtensionType(FileTypeCategory category, string ext)
        {
            Category = category;
            Extension = ext;
        }

        public FileTypeCategory Category { get; }
        public string Extension { get; }
    }

    /// <summary>
    /// The stored extension selection, and whether read-only files are included.
    /// </summary>
    public interface IFileTypesValuesMutable
    {
        List<ExtensionType> SelectedFileExtensions { get; set; }
        bool IncludeReadOnlyFiles { get; set; }
    }
}
