/*
 * Shows jobs in a list box and turns user actions into events. Selecting a row raises
 * ReportsSelectedIndexChanged with that row's job ID and formatted times. The two export buttons
 * raise ExportReport and ExportAllReports. Code outside the dialog handles these events and sends
 * results back through LoadReportsList, LoadReportSummary and the two button-enable methods.
 * ShowView opens the dialog modally.
 */
using System;
using System.Collections.Generic;
using Video.Properties;
using SharedCS;
using System.Windows.Forms;
using Video.Model;
using Video.View;


namespace Video
{
    public partial class ReportsDlg : SharedCS.NXForm, IReports
    {
        public delegate void ReportsSelectedIndexChangedHandler(UInt64 jobId, String start, String end);
        public delegate void ExportReportHandler(UInt64 jobId);
        public delegate void ExportAllReportsHandler();
        public event ReportsSelectedIndexChangedHandler ReportsSelectedIndexChanged;
        public event ExportReportHandler ExportReport;
        public event ExportAllReportsHandler ExportAllReports;

        /// <summary>
        /// Wraps one job for the list box, which shows ToString, so each row reads as the job's end
        /// time.
        /// </summary>
        public class ListItem
        {
            private UInt64 _jobId = 0;
            private DateTime _start;
            private DateTime _end;
            public ListItem(ulong jobId, DateTime start, DateTime end)
            {
                _jobId = jobId;
                _start = start;
                _end = end;
            }

            public UInt64 JobId
            {
                get
                {
                    return _jobId;
                }
            }

            /// <summary>
            /// Long date plus short time in the current culture, so the text passed with
            /// ReportsSelectedIndexChanged follows the user's regional settings.
            /// </summary>
            public string StartTime
            {
                get
                {
                    string dateStr = this._start.ToLongDateString();
                    string timeStr = this._start.ToShortTimeString();
                    return dateStr + " " + timeStr;
                }
            }

            public string EndTime
            {
                get
                {
                    string dateStr = this._end.ToLongDateString();
                    string timeStr = this._end.ToShortTimeString();
                    return dateStr + " " + timeStr;
                }
            }

            public override string ToString()
            {
                return EndTime;
            }
        }

        public ReportsDlg(ResourceAccessor accessor):base(accessor)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// ShowDialog is modal, so this call blocks until the dialog closes.
        /// </summary>
        public void ShowView()
        {
            this.ShowDialog();
        }

        /// <summary>
        /// Nothing is raised when no row is selected or no handler is attached, so the 0 fallback
        /// for jobId is never sent.
        /// </summary>
        private void exportButton_Click(object sender, EventArgs e)
        {
            object oSelected = this.reportsListBox.SelectedItem;
            // LoadReportsList adds ListItem objects, and this cast relies on every row being one.
            ReportsDlg.ListItem item = (ReportsDlg.ListItem)oSelected;
            UInt64 jobId = item != null ? item.JobId : 0;
            if (oSelected != null && ExportReport != null)
            {
                ExportReport(jobId);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void exportAllButton_Click(object sender, EventArgs e)
        {
            // reportsListBox is set in InitializeComponent, so in practice only the handler check
            // decides whether the event fires.
            if (this.reportsListBox != null && ExportAllReports != null)
            {
                this.ExportAllReports();
            }
        }

        /// <summary>
        /// A null list leaves the current rows untouched; any other list replaces them all.
        /// </summary>
        public void LoadReportsList(List<ReportListItem> reports)
        {
            if (reports == null)
                return;

            this.reportsListBox.Items.Clear();
            // Reverse works in place, so the caller's own list is left reversed, and rows appear
            // in the opposite order to the one received.
            reports.Reverse();

            foreach (ReportListItem item in reports)
            {
                this.reportsListBox.Items.Add(new ReportsDlg.ListItem(item.JobId, item.StartTime, item.EndTime));
            }
        }

        public void LoadReportSummary(string text)
        {
            this.reportSummary.Text = text;
        }

        public void EnableExportButton(bool state)
        {
            this.exportButton.Enabled = state;
        }

        public void EnableExportAllButton(bool state)
        {
            this.exportAllButton.Enabled = state;
        }

        /// <summary>
        /// A null selection raises nothing; otherwise the handler gets the same culture-formatted
        /// strings the list shows.
        /// </summary>
        private void reportsListBox_SelIndexChanged(object sender, EventArgs e)
        {
            object oSelected = this.reportsListBox.SelectedItem;
            ReportsDlg.ListItem item = (ReportsDlg.ListItem)oSelected;
            if (oSelected != null && ReportsSelectedIndexChanged != null)
            {
                ReportsSelectedIndexChanged(item.JobId, item.StartTime, item.EndTime);
            }
        }
    }
}
