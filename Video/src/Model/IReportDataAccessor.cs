using System.Collections.Generic;

namespace Video.Model
{
    using SharedCS.BaseCounters;
    
    /// <summary>
    /// Supplies the figures and lists that make up a report summary.
    /// </summary>
    public interface IReportDataAccessor
    {
        /// <summary>
        /// The status of the job
        /// </summary>
        string JobStatus { get; }

        ulong TotalFiles { get; }

        /// <summary>
        /// The file(s) that were attemped for optimization
        /// </summary>
        IFileCounters CandidateFiles { get; }
        
        /// <summary>
        /// Indicates files that have been successfully optimized
        /// </summary>
        IFileCounters Success { get; }

        /// <summary>
        /// Size of the files before optimization
        /// </summary>
        IFileCounters OptimizedBeforeCounts { get; }

        /// <summary>
        /// Total amount of data or storage that has been saved
        /// </summary>
        ulong Saving { get; }

        /// <summary>
        /// Number of .MP4 files found
        /// </summary>
        IFileCounters MP4Files { get; }

        /// <summary>
        /// Number of .MOV files found
        /// </summary>
        IFileCounters MOVFiles { get; }

        /// <summary>
        /// The file(s) that were skipped for various reasons
        /// </summary>
        IFileCounters Skipped { get; }

        /// <summary>
        /// The file(s) that have generated errors during the optimize run
        /// </summary>
        IFileCounters ErrorFiles { get; }
        /// <summary>
        /// Skipped and error counters broken down by a string key, next to the Skipped and
        /// ErrorFiles totals.
        /// </summary>
        Dictionary<string, IFileCounters> SkippedDetails { get; }
        Dictionary<string, IFileCounters> ErrorDetails { get; }
        /// <summary>
        /// The folders, exclusions and extensions chosen for the run.
        /// </summary>
        List<string> SelectedRootFolders { get; }
        List<string> SelectedExcludedFolders { get; }
        List<string> SelectedExtensions { get; }
        Dictionary<string, string> Settings { get; }
        List<string> GlobalErrors { get; }
    }
}
