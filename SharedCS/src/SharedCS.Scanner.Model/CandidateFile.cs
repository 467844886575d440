namespace SharedCS.Scanner.Model
{
    /// <summary>
    /// A file the scan found to process; a new one, with no path, is the null file that says there
    /// is none to take now.
    /// </summary>
    public class CandidateFile
    {
        public long ID { get; set; }
        public string Path { get; set; }
        public ulong OriginalFileSize { get; set; }
        public bool IsNull => Path == null;
    }
}
