/*
 * The categories that group the extensions in the file-types preferences.
 */
namespace SharedCS.FileTypes.Model
{
    public enum FileTypeCategory { MP4, MOV }
}
