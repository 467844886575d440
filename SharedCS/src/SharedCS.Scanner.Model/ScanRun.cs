using System.Collections.Generic;

namespace SharedCS.Scanner.Model
{
    /// <summary>
    /// What the scan of a run needs: its roots (SelectedRootFolders id to path), excluded folders,
    /// extensions (lower case, no dot) and whether read-only files are included.
    /// </summary>
    public class ScanRun
    {
        public long Id { get; set; }
        public Dictionary<long, string> RootFolders { get; } = new Dictionary<long, string>();
        public List<string> ExcludedFolders { get; } = new List<string>();
        public List<string> Extensions { get; } = new List<string>();
        public bool IncludeReadOnlyFiles { get; set; }
    }
}
