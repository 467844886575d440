/*
 * Checks the storage layer directly, without the service: a run is recorded with NewRun and
 * AddScannedFolder, then candidates are taken and resolved in the order GetNextCandidateFile,
 * SetCandidateFileProcessState, SetCandidateFileProcessedResult, and the run is ended through
 * JobDataAccessor. Coordinators from separate Open calls on the same folder see one another's
 * locations, settings and run state, which is how a dashboard and a service, or a restarted
 * service, are modelled. The reports, progress array and CSV export are then read back and
 * compared with the recorded sizes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharedCS;
using SharedCS.FileTypes;
using SharedCS.FileTypes.Model;
using SharedCS.Scanner.Model;
using SharedCS.Settings;
using Video.Model;
using VideoShared;
using Xunit;
using static SharedCS.Scanner.Model.StorageFactory;
using IFileCounters = SharedCS.BaseCounters.IFileCounters;

namespace Tests
{
    public class StorageTests : TempStorageTest
    {
        /// <summary>
        /// Shared by storage, job accessor, report readers and exporter, so group codes and names
        /// agree.
        /// </summary>
        readonly FileCounterGroups _counters = new FileCounterGroups();
        readonly NowProvider _now = new NowProvider();
        readonly string _root, _skip;

        public StorageTests()
        {
            _root = Path.Combine(Folder, "videos");
            _skip = Path.Combine(_root, "skip");
        }

        (DBConnection db, DataStorageCoordinator dsc, JobDataAccessor jda) Open(StorageType type = StorageType.DB)
        {
            // Each call builds new storage from the factory and uses it for both coordinator
            // roles, so a second Open reaches the same stored data anew.
            var cfa = new StorageFactory().CreateStorage(type, _counters);
            return (cfa.DBConnection, new DataStorageCoordinator(cfa, cfa), new JobDataAccessor(cfa.DBConnection, _counters));
        }

        /// <summary>
        /// A new run over _root without _skip whose one scanned folder held the given candidates
        /// and two files of 70 bytes that were not.
        /// </summary>
        ScanRun Record(DataStorageCoordinator dsc, params (string name, ulong size)[] files)
        {
            var run = dsc.NewRun(new List<Location> { new Location(_root, null, null, Location.RuleType.Include),
                new Location(_skip, null, null, Location.RuleType.Exclude) }, _now);
            // These two 70-byte non-candidates are added to TotalFiles: three candidates give 5,
            // five candidates give 7.
            var all = new SharedCS.BaseCounters.FileCounters("All");
            all.UpdateFileCount(2);
            all.UpdateFileSize(70);
            // The run has one root folder, so Single picks its key; each candidate's size comes
            // from its tuple.
            dsc.AddScannedFolder(_root, run.RootFolders.Keys.Single(),
                files.Select(f => new CandidateFile { Path = Path.Combine(_root, f.name), OriginalFileSize = f.size }).ToList(),
                new Dictionary<string, IFileCounters> { ["All"] = all });
            return run;
        }

        /// <summary>
        /// Takes the next candidates as ProcessVideo does and stores each result.
        /// </summary>
        void Process(DataStorageCoordinator dsc, params (FileCounterGroups.Groups group, ulong size)[] results)
        {
            foreach (var result in results)
            {
                var file = dsc.GetNextCandidateFile();
                // Marks the file in progress before the result, as a service stopped at this point
                // would leave it.
                dsc.SetCandidateFileProcessState(file.ID, 1, _now);
                dsc.SetCandidateFileProcessedResult(file.ID, (ulong)result.group, result.size, _now);
            }
        }

        [Fact]
        public void RecordedRunIsReadBackByTheReports()
        {
            var (db, dsc, jda) = Open();
            dsc.SelectedFileExtensions = new List<ExtensionType> { new ExtensionType(FileTypeCategory.MP4, "mp4"),
                new ExtensionType(FileTypeCategory.MOV, "mov") };
            dsc.IncludeReadOnlyFiles = true;
            dsc.SetSetting("PerformanceIndex", "1");
            jda.SetUpJobEventNames();
            // Candidate size 1000+500+300 = 1800; MP4 files 1300 across two, MOV 500.
            var run = Record(dsc, ("a.mp4", 1000), ("b.mov", 500), ("c.mp4", 300));
            dsc.SetScanFinished();
            // a.mp4 succeeds at 600 (saving 400), b.mov is skipped as CannotReduce (500 counted),
            // and c.mp4 fails with GeneralFailure (300 counted as error).
            Process(dsc, (0, 600), (FileCounterGroups.Groups.CannotReduce, 0), (FileCounterGroups.Groups.GeneralFailure, 0));
            jda.SetJobHandledError("c.mp4", "handled");
            jda.SetJobUnhandledError(_now, "unhandled");
            // Status 1 is reported as a completed run; the progress test shows that 2 is reported
            // as aborted.
            jda.EndRun(_now, 1);

            var item = new ReportsListAccessor(db).ReportsList.Single();
            Assert.Equal((ulong)run.Id, item.JobId);
            // Start and end times must fall within a minute before now, allowing a second of clock
            // difference.
            Assert.InRange((DateTime.Now - item.StartTime).TotalSeconds, -1, 60);
            Assert.InRange((DateTime.Now - item.EndTime).TotalSeconds, -1, 60);
            var report = new ReportDataAccessor(db, _counters, item.JobId);
            Assert.Equal(Video.Properties.Resources.ReportSummaryRunCompleted, report.JobStatus);
            Assert.Equal(5ul, report.TotalFiles);
            Assert.Equal((3ul, 1800ul), (report.CandidateFiles.TotalFileCount, report.CandidateFiles.TotalFileSize));
            Assert.Equal((2ul, 1300ul, 1ul, 500ul), (report.MP4Files.TotalFileCount, report.MP4Files.TotalFileSize,
                report.MOVFiles.TotalFileCount, report.MOVFiles.TotalFileSize));
            Assert.Equal((1ul, 600ul, 400ul), (report.Success.TotalFileCount, report.Success.TotalFileSize, report.Saving));
            Assert.Equal((1ul, 500ul, 1ul, 300ul), (report.Skipped.TotalFileCount, report.Skipped.TotalFileSize,
                report.ErrorFiles.TotalFileCount, report.ErrorFiles.TotalFileSize));
            Assert.Equal(new[] { _root }, report.SelectedRootFolders);
            Assert.Equal(new[] { _skip }, report.SelectedExcludedFolders);
            Assert.Equal(new[] { "mp4", "mov" }, report.SelectedExtensions);
            // Settings come back as text, with the boolean stored as "true".
            Assert.Equal(("true", "1"), (report.Settings["IncludeReadOnlyFiles"], report.Settings["PerformanceIndex"]));
            // A handled error is prefixed with its file name; an unhandled one appears as it was
            // given.
            Assert.Equal(new[] { "c.mp4: handled", "unhandled" }, report.GlobalErrors);
            Assert.Contains("MP4, MOV", new ReportSummaryGenerator(db).FormattedText(item.JobId, "s", "e"));

            string csv = Path.Combine(Folder, "report.csv");
            new ReportDataExporter(db, _counters).ExportReportToCsv(csv, item.JobId);
            // The header is skipped; the fourth column holds Success or the counter name of each
            // stored group code, in candidate order.
            var rows = File.ReadAllLines(csv).Skip(1).Select(l => l.Split(',')).ToList();
            Assert.Equal(new[] { "Success", _counters.GetName(106, false, false), _counters.GetName(111, false, false) }, rows.Select(r => r[3]));
            // The row layout starts with run id, root, path, result, original size and new size.
            Assert.Equal(new[] { run.Id + "", _root, Path.Combine(_root, "a.mp4"), "Success", "1000", "600" }, rows[0].Take(6));
            new ReportDataExporter(db, _counters).ExportAllReportsToCsv(csv);
            // A header plus one row for each of the three candidates, since only one run exists.
            Assert.Equal(4, File.ReadAllLines(csv).Length);
        }

        [Fact]
        public void LocationsAndSettingsOfOneCoordinatorReachASecondOnTheSameFile()
        {
            var dashboard = Open().dsc;
            dashboard.RootIncludedLocations = new List<PersistedLocation> { new PersistedLocation(_root), new PersistedLocation("/b") };
            dashboard.ExcludedLocations = new List<PersistedLocation> { new PersistedLocation(_skip) };
            dashboard.SelectedFileExtensions = new List<ExtensionType> { new ExtensionType(FileTypeCategory.MOV, "mov") };
            dashboard.SetSetting("PerformanceIndex", "2");
            dashboard.IncludeReadOnlyFiles = true;

            // Opened with the other storage type on the same folder, which is how the service sees
            // what the dashboard saved.
            var service = Open(StorageType._InMemCollectiveStorage).dsc;
            // Locations are listed with the included roots first, in stored order, then the
            // exclusions.
            var locations = new SharedCS.Locations.Model.LocationsModel(new PersistLocations(service), null, null, null).GetLocations();
            Assert.Equal(new[] { (_root, Location.RuleType.Include), ("/b", Location.RuleType.Include), (_skip, Location.RuleType.Exclude) },
                locations.Select(l => (l.Path, l.Rule)));
            Assert.Equal(("mov", FileTypeCategory.MOV), service.SelectedFileExtensions.Select(e => (e.Extension, e.Category)).Single());
            Assert.Equal(("2", true), (service.GetSetting("PerformanceIndex"), service.IncludeReadOnlyFiles));
            dashboard.IncludeReadOnlyFiles = false;
            // The change is seen at once, so nothing is cached between the two coordinators.
            Assert.False(service.IncludeReadOnlyFiles);

            // And the run the service records reaches the dashboard.
            Record(service, ("a.mov", 100), ("b.mov", 50));
            Process(service, (0, 60));
            // Processed 1 of 2 candidates, 40 saved (100 down to 60), and 150 in total candidate
            // size.
            Assert.Equal(new ulong[] { 1, 2, 40, 150 }, dashboard.GetProgress().Take(4));
            // The scan is not finished because SetScanFinished was never called, and b.mov is
            // still unprocessed.
            Assert.Equal((false, 1ul), (dashboard.IsScanFinished(false), dashboard.GetCandidateFileUnproccessedCount()));
        }

        [Fact]
        public void RunStateInTheDatabaseLetsARestartedServiceResume()
        {
            var (_, dsc, jda) = Open(StorageType._InMemCollectiveStorage);
            // An empty database counts as finished with nothing left and no fatal error.
            Assert.Equal((true, 0ul, true, false), (dsc.IsScanFinished(false), dsc.GetCandidateFileUnproccessedCount(),
                dsc.AreAllCandidateFilesProcessed(), dsc.FatalExceptionThrown()));
            var run = Record(dsc, ("a.mp4", 100), ("b.mp4", 100));
            var first = dsc.GetNextCandidateFile();
            dsc.SetCandidateFileProcessState(first.ID, 1, _now);

            // The service stops with a.mp4 in progress; its next process opens the database anew.
            var (_, again, jda2) = Open(StorageType._InMemCollectiveStorage);
            Assert.Equal(run.Id, again.GetResumableRun().Id);
            Assert.Equal(new[] { _root }, again.GetScannedFolders());
            // The in-progress a.mp4 still counts as unprocessed, so both files remain and a.mp4
            // comes back with its original ID.
            Assert.Equal((false, 2ul, false), (again.IsScanFinished(false), again.GetCandidateFileUnproccessedCount(),
                again.AreAllCandidateFilesProcessed()));
            var next = again.GetNextCandidateFile();
            Assert.Equal((first.ID, Path.Combine(_root, "a.mp4"), 100ul), (next.ID, next.Path, next.OriginalFileSize));
            again.SetScanFinished();
            // The application process that found no file just before the scan recorded these still takes them.
            Assert.Equal((true, false), (again.IsScanFinished(false), again.IsScanFinished(true)));
            Process(again, (0, 50), (FileCounterGroups.Groups.CannotReduce, 0));
            // When nothing is left, GetNextCandidateFile returns an object whose IsNull is set
            // rather than null.
            Assert.True(again.GetNextCandidateFile().IsNull);
            Assert.True(again.AreAllCandidateFilesProcessed());

            jda2.SetJobUnhandledError(_now, "boom");
            // The error stored through the second accessor reaches the first coordinator and
            // removes the resumable run.
            Assert.True(dsc.FatalExceptionThrown());
            Assert.Null(dsc.GetResumableRun());
        }

        [Fact]
        public void ProgressKeepsTheDashboardPositionsAndClearKeepsTheRecordedRuns()
        {
            var (db, dsc, jda) = Open();
            var run = Record(dsc, ("a.mp4", 1000), ("b.mov", 500), ("c.m4v", 300), ("d.mp4", 200), ("e.mp4", 100));
            Process(dsc, (0, 600), (0, 400), (FileCounterGroups.Groups.RestoreReadOnlyPropertyFailed, 100),
                (FileCounterGroups.Groups.CannotReduce, 0));
            var progress = dsc.GetProgress();
            // 4 of 5 processed, 700 saved (400+100+200, with nothing for the CannotReduce file)
            // and 2100 in total candidate size.
            Assert.Equal(new ulong[] { 4, 5, 700, 2100 }, progress.Take(4));
            Assert.Equal((2100ul, 600ul, 700ul), (progress[(int)InfoTypes.EXTENSIONSIZE], progress[(int)InfoTypes.MP4SEGMENTSSAVE],
                progress[(int)InfoTypes.RESULTSSIZE]));
            Assert.Empty(new ReportsListAccessor(db).ReportsList);

            jda.EndRun(_now, 2);
            dsc.Clear();
            // Clear resets the run state and removes the resumable run but keeps the progress
            // figures and the recorded run.
            Assert.Equal((true, 0ul, false), (dsc.IsScanFinished(false), dsc.GetCandidateFileUnproccessedCount(), dsc.FatalExceptionThrown()));
            Assert.Null(dsc.GetResumableRun());
            Assert.Equal(progress, dsc.GetProgress());
            Assert.Equal((ulong)run.Id, new ReportsListAccessor(db).ReportsList.Single().JobId);
            var report = new ReportDataAccessor(db, _counters, (ulong)run.Id);
            // Status 2 is reported as aborted; 7 is the five candidates plus the two 70-byte
            // files.
            Assert.Equal((Video.Properties.Resources.ReportSummaryRunAborted, 7ul), (report.JobStatus, report.TotalFiles));

            // A run left running by a service that died is ended as failed by the next new run.
            var died = Record(dsc, ("a.mp4", 1000));
            jda.SetJobUnhandledError(_now, "boom");
            Record(dsc);
            Assert.Equal(Video.Properties.Resources.ReportSummaryRunError, new ReportDataAccessor(db, _counters, (ulong)died.Id).JobStatus);
            // The new run with no candidates resets all seven progress entries to zero.
            Assert.Equal(new ulong[] { 0, 0, 0, 0, 0, 0, 0 }, dsc.GetProgress());
        }
    }
}
