namespace SharedCS.Scanner.Model
{
    public static class JobEventNames
    {
        public enum JobEventName { Start, Resume, Stop, Abort, Finished }
    }

    /// <summary>
    /// Writes the current run's events, errors and end. An event or error with no current run is
    /// stored with no run.
    /// </summary>
    public class JobDataAccessor : IJobDataAccessor
    {
        private readonly DBConnection _db;

        /// <summary>
        /// The job records need no counter names; customCounters is taken for the callers' sake.
        /// </summary>
        public JobDataAccessor(DBConnection db, ICustomCounters customCounters)
        {
            _db = db;
        }

        public void SetJobEvent(string eventName, NowProvider now)
        {
            Db.Exec(_db, @"INSERT OR IGNORE INTO JobEventNames (name) VALUES (@p0);
                INSERT INTO JobEvents (run_id, event_name_id, event_datetime)
                SELECT " + Db.CurrentRunId + ", id, @p1 FROM JobEventNames WHERE name = @p0", eventName, Db.Time(now));
        }

        public void SetJobUnhandledError(NowProvider now, string error)
        {
            Db.Exec(_db, "INSERT INTO JobUnhandledErrors (run_id, error_datetime, error_description) VALUES ("
                + Db.CurrentRunId + ", @p0, @p1)", Db.Time(now), error);
        }

        public void SetJobHandledError(string path, string message)
        {
            Db.Exec(_db, "INSERT INTO JobHandledErrors (run_id, path, error_description) VALUES (" + Db.CurrentRunId
                + ", @p0, @p1)", path, message);
        }

        public bool IsJobEventNamesSetup()
        {
            return Db.ULong(Db.Scalar(_db, "SELECT COUNT(1) FROM JobEventNames"))
                >= (ulong)System.Enum.GetNames(typeof(JobEventNames.JobEventName)).Length;
        }

        public void SetUpJobEventNames()
        {
            foreach (var name in System.Enum.GetNames(typeof(JobEventNames.JobEventName)))
            {
                Db.Exec(_db, "INSERT OR IGNORE INTO JobEventNames (name) VALUES (@p0)", name);
            }
        }

        /// <summary>
        /// Ends the current run with a JobStatus value: the callers pass 2 (Jobstatus_Aborted) for a
        /// user stop and 3 (Jobstatus_Failed) for an error; a run that ends by itself is 1.
        /// </summary>
        public void EndRun(NowProvider now, ulong jobStatus)
        {
            Db.Exec(_db, "UPDATE Jobs SET end_datetime = @p0, job_status = @p1 WHERE id = " + Db.CurrentRunId,
                Db.Time(now), (long)jobStatus);
        }
    }
}
