/*
 * Writes per-file optimization results from the SQLite database to a UTF-8 CSV file, for one job
 * or for every row in the Jobs table. The constructor builds a fixed ten-column header from
 * localized resources. Both export methods hold the database lock, write that header once and pass
 * one command to WriteToCSV, which runs a joined query per job and appends one line per file.
 * Status text comes from GetVideoOptStatusName, which uses the injected counters to name
 * non-success outcomes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;
using VideoShared;
using SharedCS;

namespace Video.Model
{
    public class ReportDataExporter : IReportDataExporter
    {
        private DBConnection _db;
        private ICustomCounters _customCounters;

        /// <summary>
        /// Header columns are in the same order WriteToCSV writes row values, so changing either
        /// means changing both; the resource text is joined as is, without CsvField quoting.
        /// </summary>
        private readonly string CSV_HEADER;

        public ReportDataExporter(DBConnection db, ICustomCounters customCounters)
        {
            _db = db;
            _customCounters = customCounters;

            StringBuilder h = new StringBuilder();
            h.Append(Properties.Resources.SaveReportHeaderJobId).Append(",")
             .Append(Properties.Resources.SaveReportHeaderSelectedFolder).Append(",")
             .Append(Properties.Resources.SaveReportHeaderPath).Append(",")
             .Append(Properties.Resources.SaveReportHeaderStatus).Append(",")
             .Append(Properties.Resources.SaveReportHeaderOrgFileSize).Append(",")
             .Append(Properties.Resources.SaveReportHeaderCompFileSize).Append(",")
             .Append(Properties.Resources.SaveReportHeaderStartDate).Append(",")
             .Append(Properties.Resources.SaveReportHeaderStartTime).Append(",")
             .Append(Properties.Resources.SaveReportHeaderEndDate).Append(",")
             .Append(Properties.Resources.SaveReportHeaderEndTime);

            CSV_HEADER = h.ToString();
        }

        public void ExportReportToCsv(string filename, ulong job_id)
        {
            // The lock on the connection's shared object is held through the whole export,
            // including file writing, so other code locking the same object waits until the file
            // is closed.
            lock (_db.LockObj)
            {
                // open csv file
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filename, false, Encoding.UTF8))
                {
                    using (IDbCommand cmd = _db.Connection.CreateCommand())
                    {
                        // The header is written even when the job has no matching rows, so such an
                        // export is a one-line file.
                        sw.WriteLine(CSV_HEADER);
                        WriteToCSV(sw, job_id, cmd);
                    }
                }
            }
        }

        public void ExportAllReportsToCsv(string filename)
        {
            lock (_db.LockObj)
            {
                using (IDbCommand cmd = _db.Connection.CreateCommand())
                {
                    List<ulong> jobsIDs = new List<ulong>();
                    // Get all jobids
                    cmd.CommandText = "SELECT id FROM Jobs";
                    // All ids are read and the reader disposed before any per-job query, because
                    // WriteToCSV reuses this same command and changes its text.
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ulong job_id = Convert.ToUInt64(reader["id"]);
                            jobsIDs.Add(job_id);
                        }
                    }
                    // open csv file
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filename, false, Encoding.UTF8))
                    {
                        // With an empty Jobs table only the header line is written; otherwise job
                        // rows follow in the order the ids came back from the query.
                        sw.WriteLine(CSV_HEADER);
                        foreach(var job_id in jobsIDs)
                        {
                            // Each call rewrites the command text and replaces the @run_id
                            // parameter on the shared command.
                            WriteToCSV(sw, job_id, cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Values are joined with commas; a text value holding a comma, quote or line break is quoted.
        /// </summary>
        private void WriteToCSV(System.IO.StreamWriter sw, ulong run_id, IDbCommand cmd)
        {
            // Because both joins are inner joins, a file row whose path id or selected-folder id
            // has no match is left out of the report.
            cmd.CommandText = @"SELECT size_before, SelectedRootFolders.path AS selected_folder, 
                Paths.path AS path, process_status, opt_status, after_size, 
                file_start_datetime, file_end_datetime 
                FROM CandidateFileVector 
                INNER JOIN Paths ON CandidateFileVector.path_id = Paths.id 
                INNER JOIN SelectedRootFolders ON CandidateFileVector.selected_folder_id = SelectedRootFolders.id 
                WHERE run_id = @run_id";

            // The cast requires the command to come from a System.Data.SQLite connection; any
            // other provider throws InvalidCastException here.
            cmd.Parameters.Clear();
            ((System.Data.SQLite.SQLiteParameterCollection)cmd.Parameters).AddWithValue("@run_id", run_id);

            // Iterate all files form DB
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Convert.ToUInt64 throws on a NULL column value, so a missing size or status
                    // ends the export partway, leaving the rows written so far in the file.
                    ulong size_before = Convert.ToUInt64(reader["size_before"]);
                    string selected_folder = Convert.ToString(reader["selected_folder"]);
                    string file_path = Convert.ToString(reader["path"]);

                    ulong process_status = Convert.ToUInt64(reader["process_status"]);
                    ulong opt_status = Convert.ToUInt64(reader["opt_status"]);

                    string opt_status_str = GetVideoOptStatusName(process_status, opt_status);
                    ulong size_after = Convert.ToUInt64(reader["after_size"]);

                    string file_start_datetime = Convert.ToString(reader["file_start_datetime"]);
                    string file_end_datetime = Convert.ToString(reader["file_end_datetime"]);

                    // Stored times must match the pattern exactly, whatever the UI culture, for
                    // example "2020-01-31 14:05:09Z"; any other form throws and stops the whole
                    // export.
                    DateTime startDateTime = DateTime.ParseExact(file_start_datetime, "yyyy-MM-dd HH:mm:ssZ",
                                System.Globalization.CultureInfo.InvariantCulture);
                    DateTime endDateTime = DateTime.ParseExact(file_end_datetime, "yyyy-MM-dd HH:mm:ssZ",
                                System.Globalization.CultureInfo.InvariantCulture);

                    // Dates and times are formatted with the current culture, so the same database
                    // gives different text on machines with different regional settings.
                    string startDate = startDateTime.ToShortDateString();
                    string startTime = startDateTime.ToLongTimeString();

                    string endDate = endDateTime.ToShortDateString();
                    string endTime = endDateTime.ToLongTimeString();

                    // Write results to CSV format
                    sw.WriteLine(run_id + "," + CsvField(selected_folder) + "," + CsvField(file_path) + "," + CsvField(opt_status_str) + ","
                               + size_before + "," + size_after + "," + startDate + "," + startTime + "," + endDate + "," + endTime);

                } // while
            } // using
        } // WriteToCSV

        /// <summary>
        /// Quotes a value only when it holds a comma, double quote, CR or LF, doubling inner
        /// quotes; for example a,"b" becomes "a,""b""" and plain text is returned unchanged.
        /// </summary>
        private static string CsvField(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Returns "Success" only when the file was processed successfully and its optimization
        /// code equals OPT_SUCCESS; a processed file with any other code is named by looking that
        /// code up, as a long, in the counters; every unprocessed file reads "NotProcessed"
        /// whatever its optimization code.
        /// </summary>
        private string GetVideoOptStatusName(ulong process_status, ulong opt_status)
        {
            string opt_status_str = null;

            if ((ulong)MachineOptStatus.ProcessSuccess == process_status)
            {
                if ((ulong)VideoOptCounters.OPT_SUCCESS == opt_status) opt_status_str = "Success";
                else opt_status_str = _customCounters.GetName((long)opt_status);
            }
            else opt_status_str = "NotProcessed";

            return opt_status_str;
        }
    }
}
