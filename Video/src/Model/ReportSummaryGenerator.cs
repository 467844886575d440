/*
 * Builds the plain-text summary shown for one job: run id and times, file totals by type, success
 * and savings figures, skipped and error breakdowns, global errors, and the configuration the job
 * ran with. Every figure comes from a ReportDataAccessor created on each call for the requested
 * job id. The text is assembled by appending to one string with CRLF line breaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedCS;
using SharedCS.BaseCounters;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;
using VideoShared;

namespace Video.Model
{
    public class ReportSummaryGenerator
    {
        private DBConnection _db;

        public ReportSummaryGenerator(DBConnection db)
        {
            _db = db;
        }

        public string FormattedText(ulong jobId, string start, string end)
        {
            var filecounters = new VideoShared.FileCounterGroups();
            IReportDataAccessor ds = new ReportDataAccessor(_db, filecounters, jobId);

            string str;

            var br = "\r\n";
            // Start and end arrive as preformatted strings and are inserted as given; only jobId
            // goes through a resource pattern as a number.
            str = string.Format(Properties.Resources.RunID, jobId) + br;
            str = str + string.Format(Properties.Resources.ReportSummaryStart, start) + br;
            str = str + string.Format(Properties.Resources.ReportSummaryEnd, end) + br;
            str += br;

            str = str + string.Format(Properties.Resources.ReportSummaryJobStatus,
                ds.JobStatus) + br;
            str += br;

            str += string.Format(Properties.Resources.ReportSummaryFilesFound,
                ds.CandidateFiles.TotalFileCount);
            const string filesMessage = " ({0})";
            // The total size is appended in parentheses on the same line as the files-found text,
            // before any per-type lines.
            str += string.Format(filesMessage, NumUtils.FormatByteSize(ds.CandidateFiles.TotalFileSize.ToString()));

            // Per-type lines appear only for types with at least one file, each on its own
            // tab-indented line.
            if (0 < ds.MP4Files.TotalFileCount)
            {
                str += br;
                str += "\t" + string.Format(Properties.Resources.ReportSummaryMP4Files,
                                                ds.MP4Files.TotalFileCount,
                                                NumUtils.FormatByteSize(ds.MP4Files.TotalFileSize.ToString()));
            }

            if (0 < ds.MOVFiles.TotalFileCount)
            {
                str += br;
                str += "\t" + string.Format(Properties.Resources.ReportSummaryMOVFiles,
                                                ds.MOVFiles.TotalFileCount,
                                                NumUtils.FormatByteSize(ds.MOVFiles.TotalFileSize.ToString()));
            }

            str += br;
            str += br;

            // The format below receives the count, then the OptimizedBeforeCounts size, then the
            // Success size, then Saving, which is not the order these three strings are built in.
            string total_file_size =
                NumUtils.FormatByteSize(ds.Success.TotalFileSize.ToString());
            string total_base_file_size =
                NumUtils.FormatByteSize(ds.OptimizedBeforeCounts.TotalFileSize.ToString());
            string total_savings =
                NumUtils.FormatByteSize(ds.Saving.ToString());
            str += string.Format(Properties.Resources.ReportSummarySuccess,
                                 ds.Success.TotalFileCount,
                                 total_base_file_size,
                                 total_file_size,
                                 total_savings);
            
            str += br;
            str += br;

            // The skipped total is always printed, even at zero, and each skipped reason follows
            // on its own tab-indented line as "reason: count (size)".
            str += string.Format(Properties.Resources.ReportSummaryFilesSkipped,
                ds.Skipped.TotalFileCount, NumUtils.FormatByteSize(ds.Skipped.TotalFileSize.ToString()));
            
            // Iterate through skipped counts
            Dictionary<string, IFileCounters> skipped_details = ds.SkippedDetails;
            foreach (KeyValuePair<string, IFileCounters> entry in skipped_details)
            {
                str = str + br + "\t" + entry.Key +
                    string.Format(": {0} ({1})", entry.Value.TotalFileCount,
                    NumUtils.FormatByteSize(entry.Value.TotalFileSize.ToString()));
            }

            str += br;
            str += br;
            
            // Iterate through error_files count if any
            Dictionary<string, IFileCounters> error_details = ds.ErrorDetails;
            // The error section, heading included, is written only when there is at least one
            // error detail entry; the heading totals come from ErrorFiles, not from summing those
            // entries.
            if (error_details.Count > 0)
            {
                str += string.Format(Properties.Resources.ReportSummaryErrorFiles,
                                    ds.ErrorFiles.TotalFileCount,
                                    NumUtils.FormatByteSize(ds.ErrorFiles.TotalFileSize.ToString()));

                foreach (KeyValuePair<string, IFileCounters> entry in error_details)
                {
                    str = str + br + "\t" + entry.Key +
                          string.Format(": {0} ({1})", entry.Value.TotalFileCount,
                                        NumUtils.FormatByteSize(entry.Value.TotalFileSize.ToString()));
                }
                str += br;
                str += br;
            }

            List<string> global_errors = ds.GlobalErrors;
            // Only the global-error heading and entries depend on this check; the two line breaks
            // after it are written in every case.
            if (0 < global_errors.Count)
            {
                str += Properties.Resources.ReportSummaryGlobalErrors;
                foreach (string global_error in global_errors)
                {
                    str = str + br + "\t" + global_error;
                }
            } // if (0 < global_errors.Count)
            str += br;
            str += br;

            str += Properties.Resources.ReportSummaryConfiguration;
            str += br;
            str += br;
            str += Properties.Resources.ReportSummarySelectedFolders;
            str += br;
            List<string> selectedFolders = ds.SelectedRootFolders;
            // Each selected folder goes on its own tab-indented line; an empty list leaves the
            // heading followed directly by a blank line.
            foreach (string folder in selectedFolders)
            {
                str = str + "\t" + folder;
                str += br;
            }

            str += br;

            List<string> excluded = ds.SelectedExcludedFolders;
            // The excluded-folder block, heading and trailing blank line included, is skipped
            // entirely when nothing is excluded.
            if (0 < excluded.Count)
            {
                str += Properties.Resources.ReportSummaryExcludedFolders;
                str += br;

                foreach (string folder in excluded)
                {
                    str = str + "\t" + folder;
                    str += br;
                }
                str += br;
            }

            str += Properties.Resources.ReportSummaryPreferences;

            str += br;

            // Read-only inclusion shows Yes only when the setting exists and equals "true"
            // exactly; a missing key or another spelling such as "True" shows No.
            bool incReadOnly = ds.Settings.ContainsKey("IncludeReadOnlyFiles") && ds.Settings["IncludeReadOnlyFiles"] == "true";

            List<string> exts = ds.SelectedExtensions;
            string exts_str = "";
            int extCount = 0;
            // Joins extensions upper-cased with ", " and no trailing separator, for example mp4
            // and mov give "MP4, MOV"; an empty list gives an empty string.
            foreach (string ext in exts)
            {
                exts_str += ext.ToUpper();
                extCount++;
                if (extCount < exts.Count)
                {
                    exts_str = exts_str + ", ";
                }
            }

            str = str + "\t" + string.Format(Properties.Resources.ReportSummaryFilesToInclude, exts_str);
            str += br;
            str = str + "\t" + string.Format(Properties.Resources.ReportSummaryIncludeReadOnly, (incReadOnly ? Properties.Resources.Yes : Properties.Resources.No));
            str += br;

            return str;
        }
    }
}
