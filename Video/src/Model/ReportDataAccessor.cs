/*
 * Builds report figures for one job run from the SQLite job database. The constructor reads the
 * selected extensions, per-extension candidate totals, skipped, error and success counters and the
 * job settings once, and keeps them in dictionaries that most properties then return. JobStatus,
 * TotalFiles, SelectedRootFolders, SelectedExcludedFolders and GlobalErrors instead query the
 * database on every read. Each query in this class runs while holding _db.LockObj around the
 * shared connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using SharedCS;
using SharedCS.BaseCounters;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;

namespace Video.Model
{
  public class ReportDataAccessor : IReportDataAccessor
  {
    /// <summary>
    /// Shared connection wrapper; its LockObj is taken around every command this class issues.
    /// </summary>
    private DBConnection _db;
    private ulong _jobId;
    /// <summary>
    /// Summary counters under fixed keys: mp4, mov, the Candidates group name, Skipped, ErrorFiles,
    /// OptimizedAfterCounts and OptimizedBeforeCounts. ReadCounterData creates all of them, so the
    /// properties index without a missing-key check.
    /// </summary>
    private Dictionary<string, IFileCounters> _counters;
    /// <summary>
    /// Per-status breakdown of skipped files, keyed by the display name that
    /// _customCounters.GetName returns for each status.
    /// </summary>
    private Dictionary<string, IFileCounters> _skippedCounters;
    /// <summary>
    /// Per-status breakdown of failed files, keyed by display name in the same way as
    /// _skippedCounters.
    /// </summary>
    private Dictionary<string, IFileCounters> _errorCounters;
    private ICustomCounters _customCounters;
    private List<string> _selectedExtensions;
    /// <summary>
    /// Job settings as name to value pairs; if a name repeats, the last row read wins.
    /// </summary>
    private Dictionary<string, string> _settings;

    public ReportDataAccessor(DBConnection db, ICustomCounters customCounters, ulong jobId)
    {
      _db = db;
      _customCounters = customCounters;
      _jobId = jobId;
      _counters = new Dictionary<string, IFileCounters>();
      _skippedCounters = new Dictionary<string, IFileCounters>();
      _errorCounters = new Dictionary<string, IFileCounters>();
      _settings = new Dictionary<string, string>();
      // All counter queries run here, so every cached counter exists before any property is read;
      // a database failure surfaces from the constructor.
      ReadCounterData();
    }

    /// <summary>
    /// Runs every snapshot query in sequence on one command, replacing CommandText before each
    /// query and reading each result set fully before the next one starts.
    /// </summary>
    private void ReadCounterData()
    {
      lock (_db.LockObj)
      {
        using (var command = _db.Connection.CreateCommand())
        {
          // fill selected extension list
          command.CommandText = "SELECT extension FROM JobExtensions WHERE run_id = @run_id";
          command.Parameters.AddWithValue("@run_id", _jobId);
          // Extensions are kept exactly as stored in JobExtensions; the Contains checks below
          // compare them with lowercase mp4, m4v and mov.
          _selectedExtensions = new List<string>();
          using (IDataReader reader = command.ExecuteReader())
          {
            while (reader.Read())
            {
              String ext = Convert.ToString(reader["extension"]);
              _selectedExtensions.Add(ext);
            }
          }

          // read analyzed file count
          String totalAnalyzedCountSql =
            @"SELECT COUNT(1) as candidate_file_count, COALESCE(SUM(size_before), 0) as candidate_file_size, Paths.path AS path 
                              FROM CandidateFileVector 
                              INNER JOIN Paths ON CandidateFileVector.path_id = Paths.id
                              WHERE run_id = @run_id";

          command.Parameters.AddWithValue("@run_id", _jobId);

          ulong mp4FileCount = 0;
          ulong mp4FileSize = 0;
          ulong movFileCount = 0;
          ulong movFileSize = 0;

          // m4v files are counted together with mp4, so MP4Files covers both extensions.
          if (_selectedExtensions.Contains("mp4") || _selectedExtensions.Contains("m4v"))
          {
            // The extension filter is appended after the shared WHERE clause; SQLite LIKE ignores
            // ASCII case, so names ending in .MP4 also match.
            command.CommandText = totalAnalyzedCountSql + " AND (path LIKE '%.mp4' OR path LIKE '%.m4v')";
            using (IDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
              // An aggregate without GROUP BY yields one row even when nothing matches, and
              // COALESCE turns the empty sum into 0 instead of null.
              if (reader.Read())
              {
                mp4FileCount = Convert.ToUInt64(reader["candidate_file_count"]);
                mp4FileSize = Convert.ToUInt64(reader["candidate_file_size"]);
              }
            }
          }

          if (_selectedExtensions.Contains("mov"))
          {
            command.CommandText = totalAnalyzedCountSql + " AND (path LIKE '%.mov')";
            using (IDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
              if (reader.Read())
              {
                movFileCount = Convert.ToUInt64(reader["candidate_file_count"]);
                movFileSize = Convert.ToUInt64(reader["candidate_file_size"]);
              }
            }
          }

          // create dummy counters to provide details for all selected extensions
          String mp4 = "mp4";
          // All three entries are created even for unselected extensions, holding zeros, so
          // MP4Files, MOVFiles and CandidateFiles always find their key.
          _counters[mp4] = new FileCounters(mp4);
          _counters[mp4].UpdateFileCount(mp4FileCount);
          _counters[mp4].UpdateFileSize(mp4FileSize);

          String mov = "mov";
          _counters[mov] = new FileCounters(mov);
          _counters[mov].UpdateFileCount(movFileCount);
          _counters[mov].UpdateFileSize(movFileSize);

          String total = FileCounterGroups.Groups.Candidates.ToString();
          _counters[total] = new FileCounters(total);
          // Candidates is only the sum of the two queries above: e.g. 3 mp4 files totalling 100
          // bytes and 2 mov files totalling 50 bytes give 5 files and 150 bytes; files with any
          // other extension are not counted here.
          _counters[total].UpdateFileCount(mp4FileCount + movFileCount);
          _counters[total].UpdateFileSize(mp4FileSize + movFileSize);

          // fetch error status details
          command.CommandText = @"SELECT DISTINCT opt_status FROM CandidateFileVector 
                              WHERE run_id = @run_id 
                              AND opt_status != 0 
                              ORDER BY opt_status";
          command.Parameters.AddWithValue("@run_id", _jobId);
          var expectedFailures = new Dictionary<long, string>();
          var unexpectedFailures = new Dictionary<long, string>();
          using (var reader = command.ExecuteReader())
          {
            while (reader.Read())
            {
              // DISTINCT gives each nonzero status once; _customCounters then classes it as
              // expected (reported as skipped) or unexpected (reported as an error).
              var key = Convert.ToInt64(reader["opt_status"]);
              // RestoreReadOnlyPropertyFailed goes into neither dictionary, so files with it count
              // as neither skipped nor failed.
              if (key != (long)VideoShared.FileCounterGroups.Groups.RestoreReadOnlyPropertyFailed)
              {
                // If _customCounters is null neither branch runs, no status is classified, and
                // Skipped and ErrorFiles both stay at zero files and zero bytes.
                if (_customCounters != null && _customCounters.IsExpectedFailure(key))
                {
                  expectedFailures[key] = _customCounters.GetName(key, false, false);
                }
                else if (_customCounters != null && !_customCounters.IsExpectedFailure(key))
                {
                  unexpectedFailures[key] = _customCounters.GetName(key, false, false);
                }
              }
            }
          }

          // skipped counter
          ulong skippedFilesCount = 0;
          ulong skippedFilesSize = 0;
          // One count and size query per expected status; each result becomes a detail entry and
          // is added to the Skipped totals.
          foreach (var errorStatus in expectedFailures)
          {
            if (0 != errorStatus.Key)
            {
              // exclude Success rows as they don't belong to skipped files
              command.CommandText = @"SELECT COUNT(1) as error_file_count, COALESCE(SUM(size_before), 0) as error_file_size 
                FROM CandidateFileVector WHERE run_id = @run_id AND opt_status = @opt_status";
              command.Parameters.AddWithValue("@run_id", _jobId);
              command.Parameters.AddWithValue("@opt_status", errorStatus.Key);
              using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
              {
                if (reader.Read())
                {
                  ulong errorCount = Convert.ToUInt64(reader["error_file_count"]);
                  ulong errorSize = Convert.ToUInt64(reader["error_file_size"]);
                  
                  // Keyed by display name: if two statuses share a name, the later entry replaces
                  // the earlier one in the details while the running totals still include both.
                  _skippedCounters[errorStatus.Value] = new FileCounters(errorStatus.Value);
                  _skippedCounters[errorStatus.Value].UpdateFileCount(errorCount);
                  _skippedCounters[errorStatus.Value].UpdateFileSize(errorSize);

                  skippedFilesCount += errorCount;
                  skippedFilesSize += errorSize;
                }
              }
            }
          }

          // Created even when there are no expected failures, so Skipped reads 0 files and 0 bytes
          // rather than a missing key.
          _counters["Skipped"] = new FileCounters("Skipped");
          _counters["Skipped"].UpdateFileCount(skippedFilesCount);
          _counters["Skipped"].UpdateFileSize(skippedFilesSize);

          // error files counter
          ulong errorFilesCount = 0;
          ulong errorFilesSize = 0;
          // Same per-status pass as for skipped files, here filling ErrorDetails and the
          // ErrorFiles totals.
          foreach (var errorStatus in unexpectedFailures)
          {
            if (0 != errorStatus.Key)
            {
              // exclude Success rows as they don't belong to error files
              command.CommandText = @"SELECT COUNT(1) as error_file_count, COALESCE(SUM(size_before), 0) as error_file_size 
                FROM CandidateFileVector WHERE run_id = @run_id AND opt_status = @opt_status";
              command.Parameters.AddWithValue("@run_id", _jobId);
              command.Parameters.AddWithValue("@opt_status", errorStatus.Key);
              using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
              {
                if (reader.Read())
                {
                  ulong errorCount = Convert.ToUInt64(reader["error_file_count"]);
                  ulong errorSize = Convert.ToUInt64(reader["error_file_size"]);

                  _errorCounters[errorStatus.Value] = new FileCounters(errorStatus.Value);
                  _errorCounters[errorStatus.Value].UpdateFileCount(errorCount);
                  _errorCounters[errorStatus.Value].UpdateFileSize(errorSize);

                  errorFilesCount += errorCount;
                  errorFilesSize += errorSize;
                }
              }
            }
          }

          // Always created, like Skipped, so ErrorFiles never hits a missing key.
          _counters["ErrorFiles"] = new FileCounters("ErrorFiles");
          _counters["ErrorFiles"].UpdateFileCount(errorFilesCount);
          _counters["ErrorFiles"].UpdateFileSize(errorFilesSize);

          // fetch success details
          ulong successCount = 0;
          ulong successBeforeSize = 0;
          ulong successAfterSize = 0;

          // Files whose read-only restore failed are counted as optimized here, which matches
          // their exclusion from the skipped and error sets above.
          command.CommandText = @"SELECT COUNT(1) as optimized_file_count, COALESCE(SUM(size_before), 0) as optimized_orig_file_size, 
            COALESCE(SUM(after_size), 0) as optimized_opt_file_size 
            FROM CandidateFileVector 
            WHERE run_id = @run_id 
            AND (opt_status = 0 OR opt_status = @restoreReadOnlyFailed)";
          command.Parameters.AddWithValue("@run_id", _jobId);
          command.Parameters.AddWithValue("@restoreReadOnlyFailed", VideoShared.FileCounterGroups.Groups.RestoreReadOnlyPropertyFailed);
          using (IDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
          {
            if (reader.Read())
            {
              successCount = Convert.ToUInt64(reader["optimized_file_count"]);
              successBeforeSize = Convert.ToUInt64(reader["optimized_orig_file_size"]);
              successAfterSize = Convert.ToUInt64(reader["optimized_opt_file_size"]);
            }
          }

          // Both success entries share one file count and differ only in size: size after
          // optimization here, original size in OptimizedBeforeCounts; Saving subtracts one from
          // the other.
          _counters["OptimizedAfterCounts"] = new FileCounters("OptimizedAfterCounts");
          _counters["OptimizedAfterCounts"].UpdateFileCount(successCount);
          _counters["OptimizedAfterCounts"].UpdateFileSize(successAfterSize);

          _counters["OptimizedBeforeCounts"] = new FileCounters("OptimizedBeforeCounts");
          _counters["OptimizedBeforeCounts"].UpdateFileCount(successCount);
          _counters["OptimizedBeforeCounts"].UpdateFileSize(successBeforeSize);

          // Bug 5502, also consider settings for report generation
          // Fetch settings
          command.CommandText = @"SELECT name, value
          FROM JobSettings
          WHERE run_id = @jobId";
          command.Parameters.AddWithValue("@jobId", _jobId);
          // Settings are read after the counters, under the same lock, and are exposed unchanged
          // through Settings.
          using (IDataReader reader = command.ExecuteReader())
          {
            while (reader.Read())
            {
              String name = Convert.ToString(reader["name"]);
              String value = Convert.ToString(reader["value"]);

              _settings[name] = value;
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Reads the stored status fresh on each access and maps it to a localized summary text; any
    /// value other than success, aborted or failed yields an empty string.
    /// </summary>
    public string JobStatus
    {
      get
      {
        lock (_db.LockObj)
        {
          using (var command = _db.Connection.CreateCommand())
          {
            command.CommandText = @"SELECT job_status FROM Jobs WHERE id = @jobId";
            command.Parameters.AddWithValue("@jobId", _jobId);
            Int32 status = Convert.ToInt32(command.ExecuteScalar());
            SharedCS.Scanner.JobStatus jobStatus = (SharedCS.Scanner.JobStatus)status;
            switch (jobStatus)
            {
              case SharedCS.Scanner.JobStatus.Jobstatus_Success:
                return Video.Properties.Resources.ReportSummaryRunCompleted;
              case SharedCS.Scanner.JobStatus.Jobstatus_Aborted:
                return Video.Properties.Resources.ReportSummaryRunAborted;
              case SharedCS.Scanner.JobStatus.Jobstatus_Failed:
                return Video.Properties.Resources.ReportSummaryRunError;
              default:
                return "";
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Queried on each read: the file count stored for the All counter group plus the number of
    /// candidate rows for this run, e.g. 40 plus 5 gives 45.
    /// </summary>
    public ulong TotalFiles
    {
      get
      {
        lock (_db.LockObj)
        {
          ulong fileCounterNum = 0;
          ulong candidatesNum = 0;
          using (var command = _db.Connection.CreateCommand())
          {
            command.CommandText = @"SELECT num_of_file 
              FROM FileCounter 
              INNER JOIN FileCounterType ON FileCounterType.id = FileCounter.type_id 
              WHERE type = @type AND run_id = @jobId";

            String groupTypeString = FileCounterGroups.Groups.All.ToString();
            command.Parameters.AddWithValue("@type", groupTypeString);
            command.Parameters.AddWithValue("@jobId", _jobId);
            // When no FileCounter row matches, ExecuteScalar returns null and Convert.ToUInt64
            // turns it into 0, so only the candidate count remains.
            fileCounterNum = Convert.ToUInt64(command.ExecuteScalar());

            command.CommandText =
              @"SELECT COUNT(1) FROM CandidateFileVector WHERE run_id = @jobId";
            command.Parameters.AddWithValue("@jobId", _jobId);
            candidatesNum = Convert.ToUInt64(command.ExecuteScalar());
          }

          return fileCounterNum + candidatesNum;
        }
      }
    }

    /// <summary>
    /// Entry created in ReadCounterData under the Candidates group name; it holds the mp4 plus mov
    /// totals.
    /// </summary>
    public IFileCounters CandidateFiles
    {
      get
      {
        String groupTypeString = FileCounterGroups.Groups.Candidates.ToString();
        return _counters[groupTypeString];
      }
    }
    
    public IFileCounters MP4Files
    {
      get
      {
        return _counters["mp4"];
      }
    }

    public IFileCounters MOVFiles
    {
      get
      {
        return _counters["mov"];
      }
    }

    /// <summary>
    /// Reports optimized files with their size after optimization; the original size is in
    /// OptimizedBeforeCounts.
    /// </summary>
    public IFileCounters Success
    {
      get
      {
        return _counters["OptimizedAfterCounts"];
      }
    }

    public IFileCounters OptimizedBeforeCounts
    {
      get
      {
        return _counters["OptimizedBeforeCounts"];
      }
    }

    /// <summary>
    /// Bytes saved by the optimized files, computed as original total minus optimized total: e.g.
    /// 1000 bytes before and 600 after give 400.
    /// </summary>
    public ulong Saving
    {

      get
      {
        return _counters["OptimizedBeforeCounts"].TotalFileSize - _counters["OptimizedAfterCounts"].TotalFileSize;
      }
    }

    public IFileCounters Skipped
    {
      get
      {
        return _counters["Skipped"];
      }
    }

    public IFileCounters ErrorFiles
    {
      get
      {
        return _counters["ErrorFiles"];
      }
    }

    /// <summary>
    /// Returns the internal dictionary itself rather than a copy, so a caller's changes are visible
    /// to this accessor.
    /// </summary>
    public Dictionary<string, IFileCounters> SkippedDetails
    {
      get
      {
        return _skippedCounters;
      }
    }

    public Dictionary<string, IFileCounters> ErrorDetails
    {
      get
      {
        return _errorCounters;
      }
    }

    /// <summary>
    /// Filled once in the constructor from JobExtensions; later reads do not query the database
    /// again.
    /// </summary>
    public List<string> SelectedExtensions
    {
      get
      {
        return _selectedExtensions;
      }
    }

    /// <summary>
    /// Queried on each read; returns a new list with the path of every root folder linked to this
    /// run through Jobs_SelectedRootFolders.
    /// </summary>
    public List<string> SelectedRootFolders
    {
      get
      {
        List<string> selectedRootFolders = new List<string>();

        lock (_db.LockObj)
        {
          using (var command = _db.Connection.CreateCommand())
          {
            command.CommandText = @"SELECT selected_folder_id, SelectedRootFolders.PATH as path
              FROM Jobs_SelectedRootFolders 
              INNER JOIN SelectedRootFolders ON SelectedRootFolders.id = Jobs_SelectedRootFolders.selected_folder_id 
              WHERE run_id = @jobId";
            command.Parameters.AddWithValue("@jobId", _jobId);
            using (var reader = command.ExecuteReader())
            {
              while (reader.Read())
              {
                var path = Convert.ToString(reader["path"]);
                selectedRootFolders.Add(path);
              }
            }
          }
        }

        return selectedRootFolders;
      }
    }

    /// <summary>
    /// Same pattern as SelectedRootFolders, using the excluded-folder tables and returning a new
    /// list on each read.
    /// </summary>
    public List<string> SelectedExcludedFolders
    {
      get
      {
        List<string> selectedExcludedFolders = new List<string>();

        lock (_db.LockObj)
        {
          using (var command = _db.Connection.CreateCommand())
          {
            command.CommandText = @"SELECT excluded_folder_id, SelectedExcludedFolders.PATH as path
              FROM Jobs_SelectedExcludedFolders 
              INNER JOIN SelectedExcludedFolders ON SelectedExcludedFolders.id = Jobs_SelectedExcludedFolders.excluded_folder_id 
              WHERE run_id = @jobId";
            command.Parameters.AddWithValue("@jobId", _jobId);
            using (var reader = command.ExecuteReader())
            {
              while (reader.Read())
              {
                var path = Convert.ToString(reader["path"]);
                selectedExcludedFolders.Add(path);
              }
            }
          }
        }

        return selectedExcludedFolders;
      }
    }

    /// <summary>
    /// The dictionary filled by ReadCounterData, returned directly, so a caller's changes are
    /// visible here too.
    /// </summary>
    public Dictionary<string, string> Settings
    {
      get
      {
        return _settings;
      }
    }

    /// <summary>
    /// Builds a new list on each read: handled errors come first, each written as path, colon,
    /// description (e.g. a.mp4: access denied), followed by unhandled errors as bare descriptions.
    /// </summary>
    public List<string> GlobalErrors
    {
      get
      {
        List<string> globalErrors = new List<string>();
        lock (_db.LockObj)
        {
          using (var command = _db.Connection.CreateCommand())
          {
            command.CommandText = @"SELECT path, error_description
              FROM JobHandledErrors
              WHERE run_id = @jobId";
            command.Parameters.AddWithValue("@jobId", _jobId);
            using (var reader = command.ExecuteReader())
            {
              while (reader.Read())
              {
                var path = Convert.ToString(reader["path"]);
                var error = Convert.ToString(reader["error_description"]);
                globalErrors.Add(path + ": " + error);
              }
            }

            command.CommandText = @"SELECT error_description
              FROM JobUnhandledErrors
              WHERE run_id = @jobId";
            command.Parameters.AddWithValue("@jobId", _jobId);
            using (var reader = command.ExecuteReader())
            {
              while (reader.Read())
              {
                var error = Convert.ToString(reader["error_description"]);
                globalErrors.Add(error);
              }
            }
          }
        }
        
        return globalErrors;
      }
    }
  }
}
