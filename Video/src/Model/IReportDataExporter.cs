namespace Video.Model
{
    public interface IReportDataExporter
    {
        /// <summary>
        /// Writes the full report list to a .csv file
        /// </summary>
        /// <param name="filename"></param>
        void ExportReportToCsv(string filename, ulong job_id);
        /// <summary>
        /// Writes every report into one .csv file, unlike ExportReportToCsv, which takes one job
        /// id.
        /// </summary>
        void ExportAllReportsToCsv(string filename);
    }
}
