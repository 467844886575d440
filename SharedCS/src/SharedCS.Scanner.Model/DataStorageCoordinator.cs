using System.Collections.Generic;
using System.Linq;
using SharedCS.BaseCounters;
using SharedCS.FileTypes;
using SharedCS.FileTypes.Model;
using SharedCS.Settings;

namespace SharedCS.Scanner.Model
{
    /// <summary>
    /// The stored locations, settings and extensions, and the current run: the one in the
    /// CurrentRun table, which lives until Clear so that a stopped service resumes it. The run
    /// state reads of a process with no current run answer as for a finished run.
    /// </summary>
    public class DataStorageCoordinator : IDataStorageCoordinator, IFileTypesValuesMutable
    {
        private const string IncludeReadOnlyFilesSetting = "IncludeReadOnlyFiles";
        private readonly DBConnection _db;
        private readonly ICustomCounters _customCounters;

        /// <summary>
        /// Both programs pass the same storage for the run state and the candidate files; the
        /// first is used for both.
        /// </summary>
        public DataStorageCoordinator(IStorageCandidateFileAccessor storage, IStorageCandidateFileAccessor candidateFileStorage)
        {
            _db = storage.DBConnection;
            _customCounters = storage.CustomCounters;
        }

        public List<PersistedLocation> RootIncludedLocations
        {
            get => GetLocations(Location.RuleType.Include);
            set => SetLocations(Location.RuleType.Include, value);
        }

        public List<PersistedLocation> ExcludedLocations
        {
            get => GetLocations(Location.RuleType.Exclude);
            set => SetLocations(Location.RuleType.Exclude, value);
        }

        /// <summary>
        /// The stored value, or null when the setting was never set.
        /// </summary>
        public string GetSetting(string name)
        {
            return (string)Db.Scalar(_db, "SELECT value FROM Settings WHERE name = @p0", name);
        }

        public void SetSetting(string name, string value)
        {
            Db.Exec(_db, "INSERT OR REPLACE INTO Settings (name, value) VALUES (@p0, @p1)", name, value);
        }

        /// <summary>
        /// Stored as the setting "IncludeReadOnlyFiles", "true" or "false"; included until the user unticks it.
        /// </summary>
        public bool IncludeReadOnlyFiles
        {
            get => GetSetting(IncludeReadOnlyFilesSetting) != "false";
            set => SetSetting(IncludeReadOnlyFilesSetting, value ? "true" : "false");
        }

        public List<ExtensionType> SelectedFileExtensions
        {
            get => Db.Rows(_db, "SELECT category, extension FROM Extensions ORDER BY rowid")
                .Select(r => new ExtensionType((FileTypeCategory)(long)r[0], (string)r[1])).ToList();
            set
            {
                lock (_db.LockObj)
                {
                    using (var transaction = _db.Connection.BeginTransaction())
                    {
                        Db.Exec(_db, "DELETE FROM Extensions");
                        foreach (var ext in value ?? new List<ExtensionType>())
                        {
                            Db.Exec(_db, "INSERT OR REPLACE INTO Extensions (extension, category) VALUES (@p0, @p1)",
                                ext.Extension.ToLowerInvariant(), (long)ext.Category);
                        }
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// The current run's progress, or the last run's when there is none: files done, files
        /// found, bytes saved, bytes of the files found, then the InfoTypes positions.
        /// </summary>
        public List<ulong> GetProgress()
        {
            var row = Db.Rows(_db, @"SELECT TOTAL(process_status = @p1), COUNT(1), TOTAL(CASE WHEN process_status = @p1
                    AND opt_status IN (0, @p2) AND size_before > after_size THEN size_before - after_size END),
                    TOTAL(size_before), TOTAL(CASE WHEN process_status = @p1 AND opt_status IN (0, @p2)
                    AND size_before > after_size AND (path LIKE '%.mp4' OR path LIKE '%.m4v') THEN size_before - after_size END)
                FROM CandidateFileVector INNER JOIN Paths ON CandidateFileVector.path_id = Paths.id WHERE run_id = @p0",
                ReportedRunId(), (long)MachineOptStatus.ProcessSuccess, _customCounters.ReadOnlyRestoreFailedValue())[0];
            var figures = row.Select(Db.ULong).ToList();
            return new List<ulong> { figures[0], figures[1], figures[2], figures[3], figures[3], figures[4], figures[2] };
        }

        /// <summary>
        /// True with no current run. alreadyLocked is passed by the application processes just after
        /// GetNextCandidateFile found no file: then false while a file is left to take, so one the
        /// scan recorded in between, before it finished, is still taken.
        /// </summary>
        public bool IsScanFinished(bool alreadyLocked)
        {
            var finished = Db.Scalar(_db, "SELECT scan_finished FROM CurrentRun");
            return (finished == null || (long)finished != 0) && (!alreadyLocked || GetCandidateFileUnproccessedCount() == 0);
        }

        public CandidateFile GetNextCandidateFile()
        {
            var rows = Db.Rows(_db, @"SELECT CandidateFileVector.id, path, size_before FROM CandidateFileVector
                INNER JOIN Paths ON CandidateFileVector.path_id = Paths.id
                WHERE run_id = " + Db.CurrentRunId + " AND process_status != @p0 ORDER BY CandidateFileVector.id LIMIT 1",
                (long)MachineOptStatus.ProcessSuccess);
            return rows.Count == 0 ? new CandidateFile()
                : new CandidateFile { ID = (long)rows[0][0], Path = (string)rows[0][1], OriginalFileSize = Db.ULong(rows[0][2]) };
        }

        public void SetCandidateFileProcessState(long id, ulong state, NowProvider now)
        {
            Db.Exec(_db, "UPDATE CandidateFileVector SET process_status = @p1, file_start_datetime = @p2 WHERE id = @p0",
                id, (long)state, Db.Time(now));
        }

        public void SetCandidateFileProcessedResult(long id, ulong counterGroup, ulong outputSize, NowProvider now)
        {
            Db.Exec(_db, @"UPDATE CandidateFileVector SET opt_status = @p1, after_size = @p2, process_status = @p3,
                file_end_datetime = @p4 WHERE id = @p0",
                id, (long)counterGroup, (long)outputSize, (long)MachineOptStatus.ProcessSuccess, Db.Time(now));
        }

        public ulong GetCandidateFileUnproccessedCount()
        {
            return Db.ULong(Db.Scalar(_db, "SELECT COUNT(1) FROM CandidateFileVector WHERE run_id = " + Db.CurrentRunId
                + " AND process_status != @p0", (long)MachineOptStatus.ProcessSuccess));
        }

        /// <summary>
        /// Whether an unhandled error was stored against the current run.
        /// </summary>
        public bool FatalExceptionThrown()
        {
            return Db.Scalar(_db, "SELECT 1 FROM JobUnhandledErrors WHERE run_id = " + Db.CurrentRunId + " LIMIT 1") != null;
        }

        /// <summary>
        /// The scan is finished and every candidate has its result.
        /// </summary>
        public bool AreAllCandidateFilesProcessed()
        {
            return IsScanFinished(true);
        }

        /// <summary>
        /// Logs the current (or last) run's counters through the custom counters: the files kept
        /// and left out by the scan, with the errors the files left out and the failed results
        /// per group, and the successes' sizes before and after.
        /// </summary>
        public void LogCounters(bool includeSuccessful, bool includeErrors)
        {
            long runId = ReportedRunId();
            var counters = new Dictionary<string, IFileCounters>();
            void Add(string name, object count, object size)
            {
                var counter = new FileCounters(name);
                counter.UpdateFileCount(Db.ULong(count));
                counter.UpdateFileSize(Db.ULong(size));
                counters[name] = counter;
            }

            var candidates = Db.Rows(_db, "SELECT COUNT(1), TOTAL(size_before) FROM CandidateFileVector WHERE run_id = @p0",
                runId)[0];
            Add(FileCounterGroups.Groups.Candidate.ToString(), candidates[0], candidates[1]);
            Add(FileCounterGroups.Groups.NonCandidate.ToString(), null, null);
            foreach (var row in Db.Rows(_db, @"SELECT type, num_of_file, size_of_files FROM FileCounter
                INNER JOIN FileCounterType ON FileCounterType.id = FileCounter.type_id WHERE run_id = @p0", runId))
            {
                if ((string)row[0] == FileCounterGroups.Groups.All.ToString())
                {
                    Add(FileCounterGroups.Groups.NonCandidate.ToString(), row[1], row[2]);
                }
                else if (includeErrors)
                {
                    Add((string)row[0], row[1], row[2]);
                }
            }
            // A result whose read-only flag could not be restored still counts as a success.
            foreach (var row in Db.Rows(_db, @"SELECT CASE WHEN opt_status IN (0, @p2) THEN 0 ELSE opt_status END AS result,
                COUNT(1), TOTAL(size_before), TOTAL(after_size) FROM CandidateFileVector
                WHERE run_id = @p0 AND process_status = @p1 GROUP BY result",
                runId, (long)MachineOptStatus.ProcessSuccess, _customCounters.ReadOnlyRestoreFailedValue()))
            {
                long group = (long)row[0];
                if (group != 0 && includeErrors)
                {
                    Add(_customCounters.GetName(group, false, true), row[1], row[2]);
                }
                else if (group == 0 && includeSuccessful)
                {
                    Add("OptimizedBeforeCounts", row[1], row[2]);
                    Add("OptimizedAfterCounts", row[1], row[3]);
                }
            }
            _customCounters.LogCounters(counters, false, true);
        }

        /// <summary>
        /// Ends the current run's working state (which run is current, how far its scan got); the
        /// recorded runs stay for the reports.
        /// </summary>
        public void Clear()
        {
            Db.Exec(_db, "DELETE FROM ScannedFolders; DELETE FROM CurrentRun");
        }

        /// <summary>
        /// Records a new run of the given locations (Include rules are the roots, Exclude rules the
        /// excluded folders) with the selected extensions and the settings, and makes it the current
        /// run. A current run left by an unhandled error and never ended is ended as failed.
        /// </summary>
        public ScanRun NewRun(List<Location> locations, NowProvider now)
        {
            string time = Db.Time(now);
            lock (_db.LockObj)
            {
                using (var transaction = _db.Connection.BeginTransaction())
                {
                    Db.Exec(_db, "UPDATE Jobs SET end_datetime = @p0, job_status = @p1 WHERE id = " + Db.CurrentRunId
                        + " AND job_status = @p2", time, (long)JobStatus.Jobstatus_Failed, (long)JobStatus.Jobstatus_Running);
                    Db.Exec(_db, "INSERT INTO Jobs (start_datetime, end_datetime, job_status) VALUES (@p0, @p1, @p2)",
                        time, Db.NotEnded, (long)JobStatus.Jobstatus_Running);
                    long runId = _db.Connection.LastInsertRowId;
                    foreach (var location in locations)
                    {
                        string table = location.Rule == Location.RuleType.Include ? "SelectedRootFolders"
                            : location.Rule == Location.RuleType.Exclude ? "SelectedExcludedFolders" : null;
                        if (table != null)
                        {
                            string idColumn = table == "SelectedRootFolders" ? "selected_folder_id" : "excluded_folder_id";
                            Db.Exec(_db, "INSERT OR IGNORE INTO " + table + " (path) VALUES (@p0)", location.Path);
                            Db.Exec(_db, "INSERT INTO Jobs_" + table + " (run_id, " + idColumn + ") SELECT @p0, id FROM "
                                + table + " WHERE path = @p1", runId, location.Path);
                        }
                    }
                    // The run keeps the read-only choice in effect, also when the user never saved one.
                    IncludeReadOnlyFiles = IncludeReadOnlyFiles;
                    Db.Exec(_db, @"INSERT INTO JobExtensions (run_id, extension) SELECT @p0, extension FROM Extensions ORDER BY rowid;
                        INSERT INTO JobSettings (run_id, name, value) SELECT @p0, name, value FROM Settings;
                        DELETE FROM ScannedFolders; DELETE FROM CurrentRun;
                        INSERT INTO CurrentRun (run_id, scan_finished) VALUES (@p0, 0)", runId);
                    transaction.Commit();
                    return ReadRun(runId);
                }
            }
        }

        /// <summary>
        /// The current run when it can go on: not ended, and stopped by no unhandled error; else
        /// null.
        /// </summary>
        public ScanRun GetResumableRun()
        {
            lock (_db.LockObj)
            {
                var runId = Db.Scalar(_db, "SELECT id FROM Jobs WHERE id = " + Db.CurrentRunId + " AND job_status = @p0",
                    (long)JobStatus.Jobstatus_Running);
                return runId == null || FatalExceptionThrown() ? null : ReadRun((long)runId);
            }
        }

        /// <summary>
        /// The folders of the current run whose files are all recorded.
        /// </summary>
        public HashSet<string> GetScannedFolders()
        {
            return new HashSet<string>(Db.Rows(_db, "SELECT path FROM ScannedFolders WHERE run_id = " + Db.CurrentRunId)
                .Select(r => (string)r[0]));
        }

        /// <summary>
        /// Records, at once, the candidates found in one folder of the current run (each keeps the
        /// group of a file not finished until its result is stored), the counters of the files left
        /// out there (keyed by FileCounterType.type), and the folder as scanned.
        /// </summary>
        public void AddScannedFolder(string folder, long rootFolderId, List<CandidateFile> candidates,
            Dictionary<string, IFileCounters> nonCandidates)
        {
            lock (_db.LockObj)
            {
                using (var transaction = _db.Connection.BeginTransaction())
                {
                    var runId = Db.Scalar(_db, "SELECT run_id FROM CurrentRun");
                    if (runId == null)
                    {
                        return;
                    }
                    foreach (var candidate in candidates)
                    {
                        Db.Exec(_db, "INSERT OR IGNORE INTO Paths (path) VALUES (@p0)", candidate.Path);
                        Db.Exec(_db, @"INSERT OR IGNORE INTO CandidateFileVector (run_id, path_id, selected_folder_id, size_before,
                            after_size, opt_status, process_status, file_start_datetime, file_end_datetime)
                            SELECT @p0, id, @p2, @p3, 0, @p4, @p5, @p6, @p6 FROM Paths WHERE path = @p1",
                            runId, candidate.Path, rootFolderId, (long)candidate.OriginalFileSize,
                            _customCounters.UserCancelledValue(), (long)MachineOptStatus.NotProcessed, Db.NotEnded);
                    }
                    foreach (var counter in nonCandidates)
                    {
                        Db.Exec(_db, @"INSERT OR IGNORE INTO FileCounterType (type) VALUES (@p1);
                            INSERT OR IGNORE INTO FileCounter (run_id, type_id, num_of_file, size_of_files)
                                SELECT @p0, id, 0, 0 FROM FileCounterType WHERE type = @p1;
                            UPDATE FileCounter SET num_of_file = num_of_file + @p2, size_of_files = size_of_files + @p3
                                WHERE run_id = @p0 AND type_id = (SELECT id FROM FileCounterType WHERE type = @p1)",
                            runId, counter.Key, (long)counter.Value.TotalFileCount, (long)counter.Value.TotalFileSize);
                    }
                    Db.Exec(_db, "INSERT INTO ScannedFolders (run_id, path) VALUES (@p0, @p1)", runId, folder);
                    transaction.Commit();
                }
            }
        }

        public void SetScanFinished()
        {
            Db.Exec(_db, "UPDATE CurrentRun SET scan_finished = 1");
        }

        private long ReportedRunId()
        {
            return (long)Db.ULong(Db.Scalar(_db, "SELECT COALESCE(" + Db.CurrentRunId + ", MAX(id), 0) FROM Jobs"));
        }

        private ScanRun ReadRun(long runId)
        {
            var run = new ScanRun { Id = runId };
            foreach (var row in Db.Rows(_db, @"SELECT id, path FROM SelectedRootFolders INNER JOIN Jobs_SelectedRootFolders
                ON SelectedRootFolders.id = Jobs_SelectedRootFolders.selected_folder_id WHERE run_id = @p0", runId))
            {
                run.RootFolders[(long)row[0]] = (string)row[1];
            }
            run.ExcludedFolders.AddRange(Db.Rows(_db, @"SELECT path FROM SelectedExcludedFolders
                INNER JOIN Jobs_SelectedExcludedFolders ON SelectedExcludedFolders.id = Jobs_SelectedExcludedFolders.excluded_folder_id
                WHERE run_id = @p0", runId)
                .Select(r => (string)r[0]));
            run.Extensions.AddRange(Db.Rows(_db, "SELECT extension FROM JobExtensions WHERE run_id = @p0", runId)
                .Select(r => (string)r[0]));
            run.IncludeReadOnlyFiles = (string)Db.Scalar(_db, "SELECT value FROM JobSettings WHERE run_id = @p0 AND name = @p1",
                runId, IncludeReadOnlyFilesSetting) == "true";
            return run;
        }

        private List<PersistedLocation> GetLocations(Location.RuleType rule)
        {
            return Db.Rows(_db, "SELECT path FROM Locations WHERE rule = @p0 ORDER BY rowid", (long)rule)
                .Select(r => new PersistedLocation((string)r[0])).ToList();
        }

        private void SetLocations(Location.RuleType rule, List<PersistedLocation> locations)
        {
            lock (_db.LockObj)
            {
                using (var transaction = _db.Connection.BeginTransaction())
                {
                    Db.Exec(_db, "DELETE FROM Locations WHERE rule = @p0", (long)rule);
                    foreach (var location in locations ?? new List<PersistedLocation>())
                    {
                        Db.Exec(_db, "INSERT INTO Locations (path, rule) VALUES (@p0, @p1)", location.Path, (long)rule);
                    }
                    transaction.Commit();
                }
            }
        }
    }
}
