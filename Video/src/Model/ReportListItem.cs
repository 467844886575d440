/*
 * Holds one job's ID with its start and end times, as the reports accessor builds it from a Jobs
 * row and the reports dialog displays it.
 */
using System;
using SharedCS;
using SharedCS.Scanner.Model;
using System.Data.SQLite;

namespace Video.Model
{
    public class ReportListItem
    {
        public DateTime StartTime, EndTime;
        public UInt64 JobId;

        public ReportListItem(DateTime start, DateTime end, UInt64 job_id)
        {
            this.StartTime = start;
            this.EndTime = end;
            this.JobId = job_id;
        }
    }
}
