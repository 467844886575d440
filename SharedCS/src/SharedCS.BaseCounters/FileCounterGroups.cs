namespace SharedCS.BaseCounters
{
    /// <summary>
    /// The scanner's own counter groups, the values 2..100 below the product's groups. Their names
    /// are the counter keys and FileCounterType.type: Candidate and NonCandidate are the files the
    /// scan kept and left out, Candidates the files of the selected extensions, All (stored per
    /// run) every file the scan left out, so that All plus the candidates is every file found.
    /// </summary>
    public static class FileCounterGroups
    {
        public enum Groups : long { Candidate = 2, NonCandidate = 3, Candidates = 4, All = 5 }

        public static string GetDisplayName(long group)
        {
            return System.Enum.IsDefined(typeof(Groups), group) ? ((Groups)group).ToString() : "";
        }
    }
}
