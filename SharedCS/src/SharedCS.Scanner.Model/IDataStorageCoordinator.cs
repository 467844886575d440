using System.Collections.Generic;
using SharedCS.Settings;

namespace SharedCS.Scanner.Model
{
    /// <summary>
    /// The run's stored state as the presenters, the application process and the dashboard see it.
    /// </summary>
    public interface IDataStorageCoordinator : IStorageFileAccessor, IStorageDirectoryData
    {
        List<PersistedLocation> RootIncludedLocations { get; set; }
        List<PersistedLocation> ExcludedLocations { get; set; }
        string GetSetting(string name);
        void SetSetting(string name, string value);
        bool IncludeReadOnlyFiles { get; }

        /// <summary>
        /// Files done, files found, bytes saved, bytes of the files found, then the InfoTypes
        /// positions.
        /// </summary>
        List<ulong> GetProgress();
    }

    public interface IStorageDirectoryData
    {
        bool IsScanFinished(bool alreadyLocked);
    }

    /// <summary>
    /// The candidate files of the current run, taken one by one by the application process.
    /// </summary>
    public interface IStorageFileAccessor
    {
        CandidateFile GetNextCandidateFile();
        void SetCandidateFileProcessState(long id, ulong state, NowProvider now);
        void SetCandidateFileProcessedResult(long id, ulong counterGroup, ulong outputSize, NowProvider now);
        ulong GetCandidateFileUnproccessedCount();
        bool FatalExceptionThrown();
    }

    public interface IStorageCandidateFileAccessor
    {
        DBConnection DBConnection { get; }
        ICustomCounters CustomCounters { get; }
    }

    /// <summary>
    /// The recorded runs: their events, errors and end.
    /// </summary>
    public interface IJobDataAccessor
    {
        void SetJobEvent(string eventName, NowProvider now);
        void SetJobUnhandledError(NowProvider now, string error);
        void SetJobHandledError(string path, string message);
        bool IsJobEventNamesSetup();
        void SetUpJobEventNames();
        void EndRun(NowProvider now, ulong jobStatus);
    }

    /// <summary>
    /// Positions in the list that GetProgress returns: EXTENSIONSIZE the bytes of the files of the
    /// selected extensions found, MP4SEGMENTSSAVE the bytes saved on .mp4 and .m4v files,
    /// RESULTSSIZE the bytes reclaimed.
    /// </summary>
    public enum InfoTypes { EXTENSIONSIZE = 4, MP4SEGMENTSSAVE = 5, RESULTSSIZE = 6 }
}
