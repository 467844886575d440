using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;

namespace SharedCS.Scanner.Model
{
    /// <summary>
    /// Opens the run database. DB and _InMemCollectiveStorage (the service's) open the same file,
    /// DatabasePath, so the locations and settings the dashboard stores reach the service and the
    /// run the service records reaches the dashboard; MEM and MEMDB keep a database of this process
    /// only, in memory.
    /// </summary>
    public class StorageFactory
    {
        public enum StorageType { DB, MEM, MEMDB, _InMemCollectiveStorage }

        /// <summary>
        /// The folder of the database file and of the log: a folder under the common application
        /// data folder (/usr/share under Mono). Tests set it to a folder of their own.
        /// </summary>
        public static string DataFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VideoOptimiser");

        public static string DatabasePath => Path.Combine(DataFolder, "Runs.db");

        /// <summary>
        /// Every table is created only if absent, so running this on each open keeps existing data.
        /// CandidateFileVector allows one row per path per run, and FileCounter one row per counter
        /// group per run. end_datetime columns are NOT NULL, so an unended run or file stores
        /// Db.NotEnded.
        /// </summary>
        private const string Schema = @"
            CREATE TABLE IF NOT EXISTS Jobs (id INTEGER PRIMARY KEY AUTOINCREMENT, start_datetime TEXT NOT NULL,
                end_datetime TEXT NOT NULL, job_status INTEGER NOT NULL);
            CREATE TABLE IF NOT EXISTS JobExtensions (run_id INTEGER NOT NULL, extension TEXT NOT NULL);
            CREATE TABLE IF NOT EXISTS JobSettings (run_id INTEGER NOT NULL, name TEXT NOT NULL, value TEXT);
            CREATE TABLE IF NOT EXISTS Paths (id INTEGER PRIMARY KEY, path TEXT NOT NULL UNIQUE);
            CREATE TABLE IF NOT EXISTS SelectedRootFolders (id INTEGER PRIMARY KEY, path TEXT NOT NULL UNIQUE);
            CREATE TABLE IF NOT EXISTS Jobs_SelectedRootFolders (run_id INTEGER NOT NULL, selected_folder_id INTEGER NOT NULL);
            CREATE TABLE IF NOT EXISTS SelectedExcludedFolders (id INTEGER PRIMARY KEY, path TEXT NOT NULL UNIQUE);
            CREATE TABLE IF NOT EXISTS Jobs_SelectedExcludedFolders (run_id INTEGER NOT NULL, excluded_folder_id INTEGER NOT NULL);
            CREATE TABLE IF NOT EXISTS CandidateFileVector (id INTEGER PRIMARY KEY, run_id INTEGER NOT NULL,
                path_id INTEGER NOT NULL, selected_folder_id INTEGER NOT NULL, size_before INTEGER NOT NULL,
                after_size INTEGER NOT NULL, opt_status INTEGER NOT NULL, process_status INTEGER NOT NULL,
                file_start_datetime TEXT NOT NULL, file_end_datetime TEXT NOT NULL, UNIQUE (run_id, path_id));
            CREATE TABLE IF NOT EXISTS FileCounterType (id INTEGER PRIMARY KEY, type TEXT NOT NULL UNIQUE);
            CREATE TABLE IF NOT EXISTS FileCounter (run_id INTEGER NOT NULL, type_id INTEGER NOT NULL,
                num_of_file INTEGER NOT NULL, size_of_files INTEGER NOT NULL, PRIMARY KEY (run_id, type_id));
            CREATE TABLE IF NOT EXISTS JobHandledErrors (run_id INTEGER, path TEXT, error_description TEXT);
            CREATE TABLE IF NOT EXISTS JobUnhandledErrors (run_id INTEGER, error_datetime TEXT, error_description TEXT);
            CREATE TABLE IF NOT EXISTS JobEventNames (id INTEGER PRIMARY KEY, name TEXT NOT NULL UNIQUE);
            CREATE TABLE IF NOT EXISTS JobEvents (run_id INTEGER, event_name_id INTEGER NOT NULL, event_datetime TEXT NOT NULL);
            CREATE TABLE IF NOT EXISTS Settings (name TEXT PRIMARY KEY, value TEXT);
            CREATE TABLE IF NOT EXISTS Locations (path TEXT NOT NULL, rule INTEGER NOT NULL);
            CREATE TABLE IF NOT EXISTS Extensions (extension TEXT PRIMARY KEY, category INTEGER NOT NULL);
            CREATE TABLE IF NOT EXISTS CurrentRun (run_id INTEGER NOT NULL, scan_finished INTEGER NOT NULL);
            CREATE TABLE IF NOT EXISTS ScannedFolders (run_id INTEGER NOT NULL, path TEXT NOT NULL);";

        public IStorageCandidateFileAccessor CreateStorage(StorageType storageType, ICustomCounters customCounters)
        {
            // Each ":memory:" connection is its own private database, so two MEM storages share
            // nothing, and nothing survives closing the connection.
            bool inMemory = storageType == StorageType.MEM || storageType == StorageType.MEMDB;
            var builder = new SQLiteConnectionStringBuilder { DataSource = inMemory ? ":memory:" : DatabasePath };
            // SQLite creates a missing database file but not a missing folder. CreateDirectory
            // does nothing when the folder already exists.
            if (!inMemory)
            {
                Directory.CreateDirectory(DataFolder);
            }
            var connection = new SQLiteConnection(builder.ConnectionString);
            connection.Open();
            var db = new DBConnection(connection);
            // Another process may hold the shared file. A locked database is waited on for up to
            // 30 seconds before the statement fails as busy.
            Db.Exec(db, "PRAGMA busy_timeout = 30000");
            if (!inMemory)
            {
                // WAL lets one process read while another writes. The setting is stored in the
                // file, and NORMAL synchronisation is the usual pairing with it.
                Db.Exec(db, "PRAGMA journal_mode = WAL");
                Db.Exec(db, "PRAGMA synchronous = NORMAL");
            }
            // The whole multi-statement schema runs in one command.
            Db.Exec(db, Schema);
            // The connection stays open for as long as the returned storage uses it.
            return new Storage(db, customCounters);
        }

        private class Storage : IStorageCandidateFileAccessor
        {
            public Storage(DBConnection db, ICustomCounters customCounters)
            {
                DBConnection = db;
                CustomCounters = customCounters;
            }

            public DBConnection DBConnection { get; }
            public ICustomCounters CustomCounters { get; }
        }
    }

    /// <summary>
    /// Runs SQL on the shared connection under its lock, with the arguments bound as @p0, @p1, ...
    /// </summary>
    internal static class Db
    {
        /// <summary>
        /// This is spliced into SQL text rather than bound. With no CurrentRun row the subquery
        /// yields NULL, so inserts store a NULL run_id and an UPDATE of Jobs matches no row.
        /// </summary>
        public const string CurrentRunId = "(SELECT run_id FROM CurrentRun)";
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ssZ";

        /// <summary>
        /// The time as the report readers parse it: UTC with the Z designator, so they show it in
        /// local time.
        /// </summary>
        public static string Time(NowProvider now) =>
            now.Now.ToUniversalTime().ToString(TimeFormat, CultureInfo.InvariantCulture);

        /// <summary>
        /// The end time of a run, or a file, not yet ended: it parses as year 1.
        /// </summary>
        public static string NotEnded => DateTime.MinValue.ToString(TimeFormat, CultureInfo.InvariantCulture);

        /// <summary>
        /// Returns the affected row count. The lock serialises statements from the scan and app
        /// workers that share one connection.
        /// </summary>
        public static int Exec(DBConnection db, string sql, params object[] args)
        {
            lock (db.LockObj)
            {
                using (var command = Command(db, sql, args))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        public static object Scalar(DBConnection db, string sql, params object[] args)
        {
            lock (db.LockObj)
            {
                using (var command = Command(db, sql, args))
                {
                    object value = command.ExecuteScalar();
                    // A NULL column and a query with no row both come back as null, so callers
                    // test a single value.
                    return value is DBNull ? null : value;
                }
            }
        }

        /// <summary>
        /// Rows are copied out while the lock is held, so the reader is closed before another
        /// thread can use the connection.
        /// </summary>
        public static List<object[]> Rows(DBConnection db, string sql, params object[] args)
        {
            var rows = new List<object[]>();
            lock (db.LockObj)
            {
                using (var command = Command(db, sql, args))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Null and DBNull count as 0. A negative stored value makes Convert.ToUInt64 throw
        /// OverflowException.
        /// </summary>
        public static ulong ULong(object value) => value == null || value is DBNull ? 0 : Convert.ToUInt64(value);

        private static SQLiteCommand Command(DBConnection db, string sql, object[] args)
        {
            var command = db.Connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                // Arguments bind by position: Exec(db, "... @p0, @p1", time, text) binds time to
                // @p0 and text to @p1. A null argument becomes SQL NULL.
                command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            return command;
        }
    }
}
