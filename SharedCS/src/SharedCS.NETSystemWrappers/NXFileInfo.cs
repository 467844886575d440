/*
 * Keeps the full name given at construction; nothing reads the disk.
 */
namespace SharedCS.NETSystemWrappers
{
    public class NXFileInfo : INXFileInfo
    {
        public NXFileInfo(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
    }
}
