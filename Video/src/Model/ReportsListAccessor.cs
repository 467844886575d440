/*
 * Reads every row of the Jobs table into a fresh list of report items each time ReportsList is
 * read. It holds the connection's lock for the whole query. Without a connection, the getter
 * returns the stored list, which stays null because nothing else fills it. No query runs until the
 * property is read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SharedCS;
using SharedCS.Scanner.Model;
using System.Data;
using System.Data.SQLite;

namespace Video.Model
{
    public class ReportsListAccessor : IReportsListAccessor
    {
        private  List<ReportListItem> _reportsList;
        private SharedCS.Scanner.Model.DBConnection _db;
        public List<ReportListItem> ReportsList
        {
            get
            {
                if (_db == null)
                    return _reportsList;

                // A new list replaces the old one on each read, so a list handed out earlier keeps
                // its old contents and is never updated.
                _reportsList = new List<ReportListItem>();
                // Other code that locks the same LockObj waits until the reader is closed, so the
                // shared connection is never used by two queries at once.
                lock (_db.LockObj)
                {
                    using (IDbCommand cmd = _db.Connection.CreateCommand())
                    {
                        cmd.CommandText = "SELECT * FROM Jobs";
                        using (IDataReader rd = cmd.ExecuteReader())
                        {
                            while (rd.Read())
                            {
                                UInt64 job_id = Convert.ToUInt64(rd["ID"]);
                                string start = Convert.ToString(rd["start_datetime"]);
                                // A database null becomes an empty string through
                                // Convert.ToString, which the end-time check below maps to
                                // MinValue.
                                string end = Convert.ToString(rd["end_datetime"]);
                                // Stored times are read in the invariant culture, whatever the UI
                                // culture. A value that fails to parse throws and ends the whole
                                // read.
                                DateTime startDt
                                    = DateTime.ParseExact(start, "yyyy-MM-dd HH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);

                                DateTime endDt = string.IsNullOrEmpty(end) ? DateTime.MinValue
                                    : DateTime.ParseExact(end, "yyyy-MM-dd HH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);

                                // Rows with no end, or whose end parses to year 1, are left out.
                                if (endDt.Year != 1) //!!! Means end time is null
                                    _reportsList.Add(new ReportListItem(startDt, endDt, job_id));
                            }
                        }
                    }
                }
                return _reportsList;
            }
        }

        /// <summary>
        /// Only keeps the connection; no query runs until ReportsList is read.
        /// </summary>
        public ReportsListAccessor(SharedCS.Scanner.Model.DBConnection db)
        {
            _db = db;
        }
    }
}
