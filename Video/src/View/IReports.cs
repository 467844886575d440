/*
 * Defines the report window operations: fill the report list and summary text, show the window,
 * and switch each export button on or off.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Video.View
{
    using Model;

    public interface IReports
    {
        void LoadReportsList(List<ReportListItem> reports);

        void LoadReportSummary(string text);

        void ShowView();

        void EnableExportButton(bool state);

        void EnableExportAllButton(bool state);
    }
}
