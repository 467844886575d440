namespace SharedCS.FileTypes
{
    /// <summary>
    /// A view that lets the user pick the file-types profile of a location.
    /// </summary>
    public interface IFileTypesProfileChooser
    {
    }
}
