/*
 * A file's full name, behind an interface that NXFileInfo implements.
 */
namespace SharedCS.NETSystemWrappers
{
    public interface INXFileInfo
    {
        string FullName { get; }
    }
}
