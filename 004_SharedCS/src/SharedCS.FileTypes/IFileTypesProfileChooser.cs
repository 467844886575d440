using System.Collections.Generic;
using SharedCS.Settings;

namespace SharedCS.FileTypes
{
    /// <summary>
    /// A view that lets the user pick the file-types profile of a location.
    /// </summary>
    public interface IFileTypesProfileChooser
    {
        List<ProfileNameIdPair> FileTypesProfileOptions { set; }
        bool FileTypesProfileEditBtnState { set; }
        string FileTypesProfileEditBtnText { set; }
        int FileTypesSelProfile { get; set; }
        ProfileNameIdPair FileTypesSelProfileNameIdPair { get; set; }
    }
}
