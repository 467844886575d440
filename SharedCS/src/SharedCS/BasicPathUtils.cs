using System;
using System.IO;

namespace SharedCS
{
    public static class BasicPathUtils
    {
        /// <summary>
        /// True for a UNC path (\\server\share or //server/share) or a path on a network drive.
        /// </summary>
        public static bool IsPathNetworkPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (path.StartsWith(@"\\") || path.StartsWith("//"))
            {
                return true;
            }
            try
            {
                string root = Path.GetPathRoot(Path.GetFullPath(path));
                return !string.IsNullOrEmpty(root) && new DriveInfo(root).DriveType == DriveType.Network;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets size to the file's length; false, leaving size alone, when the file can't be read.
        /// </summary>
        public static bool GetFileSize(string path, ref UInt64 size)
        {
            try
            {
                var info = new FileInfo(path);
                if (!info.Exists)
                {
                    return false;
                }
                size = (ulong)info.Length;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
