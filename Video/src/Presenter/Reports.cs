/*
 * Drives the reports dialog: it fills the view with the report list, regenerates the text summary
 * whenever the selected job changes, and exports one or all jobs to CSV after the user picks a
 * file. Each summary or export builds a new generator or exporter over the shared database
 * connection instead of keeping one.
 */
using System.Windows.Forms;

using Video.View;
using Video.Model;
using Video.Presenter;
using VideoShared;


namespace Video.Presenter
{
    class Reports
    {
        private IReports _view;
        private IReportsListAccessor _reports;
        SharedCS.Scanner.Model.DBConnection _db;

        public Reports(IReports view, IReportsListAccessor reports, SharedCS.Scanner.Model.DBConnection db)
        {
            _view = view;
            _reports = reports;
            _db = db;
        }

        public void OnShowDialog()
        {
            if (_view != null)
            {
                _view.LoadReportsList(_reports.ReportsList);
                // Both export buttons are enabled only when at least one report is listed.
                bool enable = !(_reports.ReportsList.Count == 0);
                _view.EnableExportButton(enable);
                _view.EnableExportAllButton(enable);
                _view.ShowView();
            }
        }

        public void OnSelectedReportChanged(ulong jobid, string startdatetime, string enddatetime)
        {
            ReportSummaryGenerator summaryGenerator = new ReportSummaryGenerator(_db);
            string report = summaryGenerator.FormattedText(jobid, startdatetime, enddatetime);
            _view.LoadReportSummary(report);
        }

        public void OnExportReport(ulong jobid)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Title = "Save Report";
            fileDialog.Filter = Properties.Resources.SaveReportFilter;
            fileDialog.RestoreDirectory = true;

            // A cancelled dialog writes nothing; on OK a new FileCounterGroups serves as the
            // exporter's source of status names for files processed without success.
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                FileCounterGroups fileCounters = new FileCounterGroups();
                IReportDataExporter reportExport = new ReportDataExporter(_db, fileCounters);
                reportExport.ExportReportToCsv(fileDialog.FileName, jobid);
            }
        }

        public void OnExportAllReports()
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Title = Properties.Resources.SaveReportTitle;
            fileDialog.Filter = Properties.Resources.SaveReportFilter;
            fileDialog.RestoreDirectory = true;

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                FileCounterGroups fileCounters = new FileCounterGroups();
                IReportDataExporter reportExport = new ReportDataExporter(_db, fileCounters);
                reportExport.ExportAllReportsToCsv(fileDialog.FileName);
            }
        }
    }
}
