/*
 * Writes the end-of-run report: a banner to the log, then the coordinator's counters, then a
 * report-generated event log entry.
 */
using SharedCS;
using SharedCS.Scanner.Model;

namespace VideoShared
{
    public class ReportGenerator : SharedCS.IReportGenerator
    {
        DataStorageCoordinator _dataStorageCoordinator;

        public ReportGenerator(DataStorageCoordinator dataStorageCoordinator)
        {
            _dataStorageCoordinator = dataStorageCoordinator;
        }

        public void Generate()
        {
            // Only error counters are logged; counters for successful files are left out of the
            // report.
            var includeSuccessful = false;
            var includeErrors = true;

            NXLogger.LogInfo("=========== REPORT=========== ");

            // Log the counters
            _dataStorageCoordinator.LogCounters(includeSuccessful, includeErrors);

            // [EVENTLOG MESSAGE]
            NXEventLogger.LogInfo((long)EventLogMessages.Id.ReportGenerated,
                EventLogMessages.Message(EventLogMessages.Id.ReportGenerated));
        }
    }
}
