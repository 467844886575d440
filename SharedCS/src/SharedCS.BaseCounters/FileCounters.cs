namespace SharedCS.BaseCounters
{
    /// <summary>
    /// A count of files and their total size.
    /// </summary>
    public interface IFileCounters
    {
        ulong TotalFileCount { get; }
        ulong TotalFileSize { get; }
        void UpdateFileCount(ulong count);
        void UpdateFileSize(ulong size);
    }

    /// <summary>
    /// A named file counter; the updates add to the totals.
    /// </summary>
    public class FileCounters : IFileCounters
    {
        public FileCounters(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public ulong TotalFileCount { get; private set; }
        public ulong TotalFileSize { get; private set; }

        public void UpdateFileCount(ulong count)
        {
            TotalFileCount += count;
        }

        public void UpdateFileSize(ulong size)
        {
            TotalFileSize += size;
        }
    }
}
