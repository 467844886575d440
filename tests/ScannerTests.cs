/*
 * Runs the video service end to end and checks its files, database and log. Each test wires a
 * presenter and view over one storage, sets locations and extensions, calls OnStart, and polls
 * until both background workers are idle. The tests then check file sizes on disk, the report
 * accessors, or raw SQL against the run tables, taking the latest run as the highest Jobs id. Some
 * tests put a shell script in place of the optimiser, in a new working directory, to check that
 * heavy output on both streams does not stall a run. Two tests start the service by name through
 * ServiceController on the common application data folder, then put its locations and extensions
 * back and point StorageFactory.DataFolder back at the test folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using SharedCS;
using SharedCS.FileTypes;
using SharedCS.FileTypes.Model;
using SharedCS.NETSystemWrappers;
using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Model;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;
using SharedCS.Settings;
using Video.Model;
using VideoShared;
using Xunit;
using static SharedCS.Scanner.Model.StorageFactory;

namespace Tests
{
    public class ScannerTests : ServiceTest
    {
        /// <summary>
        /// Passed both to WireService and to every ReportDataAccessor, so the names looked up
        /// through GetName in the assertions come from the same group table the run used.
        /// </summary>
        readonly FileCounterGroups _counters = new FileCounterGroups();
        readonly string _root;

        public ScannerTests()
        {
            _root = Path.Combine(Folder, "videos");
        }

        /// <summary>
        /// Licence source that ignores reread and hands back a default-constructed AboutDetails,
        /// unlike LicensedProduct, which the optimising tests use.
        /// </summary>
        class Unlicensed : IRegisterProduct
        {
            public void GetAboutDetails(ref AboutDetails aboutDetails, bool reread) => aboutDetails = new AboutDetails();
        }

        /// <summary>
        /// The presenter as the service's Program wires it, with the given licence and filter.
        /// </summary>
        (ScannerMVP mvp, VideoService.Service1 view, DBConnection db) Wire(IRegisterProduct product, ICustomFileFilter filter = null)
        {
            // The view is returned beside the presenter so tests can poll its worker flags, and
            // the connection from WireService's out parameter so they can query results.
            var view = new VideoService.Service1(StorageType._InMemCollectiveStorage);
            return (WireService(view, product, _counters, out var db, filter), view, db);
        }

        /// <summary>
        /// Two small videos and a text file in _root, stored as the only location, with mp4 selected.
        /// </summary>
        Dictionary<string, long> MakeFolder(DataStorageCoordinator dsc)
        {
            dsc.RootIncludedLocations = new List<PersistedLocation> { new PersistedLocation(_root) };
            dsc.ExcludedLocations = new List<PersistedLocation>();
            dsc.SelectedFileExtensions = new List<ExtensionType> { new ExtensionType(FileTypeCategory.MP4, "mp4") };
            // The text file has no selected extension, so it must not become a candidate, but it
            // is still counted in TotalFiles; that is why the licensed run expects 3 files and 2
            // successes.
            var videos = new[] { MakeVideo(Path.Combine(_root, "a.mp4"), 1), MakeVideo(Path.Combine(_root, "b.mp4"), 2) };
            File.WriteAllText(Path.Combine(_root, "notes.txt"), "text");
            // Maps each video path to its length before any run, so tests can compare sizes
            // afterwards.
            return videos.ToDictionary(v => v, v => new FileInfo(v).Length);
        }

        /// <summary>
        /// Checks the condition every 50 ms and fails the test through Assert.True once the limit
        /// (60 seconds by default) has passed, so it never hangs.
        /// </summary>
        static void WaitFor(Func<bool> done, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Several tests pair this with a report or log condition, because idle workers alone do
        /// not show that the run has written its report.
        /// </summary>
        static bool Idle(VideoService.Service1 view) => !view.IsBackgroundWorkerScanBusy() && !view.IsBackgroundWorkerAppBusy();

        static List<string> Column(DBConnection db, string sql)
        {
            // Takes the connection's LockObj so this query cannot interleave with the service's
            // own commands on the shared connection.
            lock (db.LockObj)
            using (var command = db.Connection.CreateCommand())
            {
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                {
                    var values = new List<string>();
                    while (reader.Read())
                    {
                        // Convert.ToString turns each first-column value, numbers included, into
                        // text, so a COUNT result compares equal to "1".
                        values.Add(Convert.ToString(reader[0]));
                    }
                    return values;
                }
            }
        }

        /// <summary>
        /// A Clear keeps earlier runs in the database, so queries use this subquery to look only at
        /// the most recent run, for example the second run of the scan test.
        /// </summary>
        const string LastRun = "(SELECT MAX(id) FROM Jobs)";

        /// <summary>
        /// Joins Paths to get the text path and sorts by it for a stable order: a.mp4, ro.mp4, then
        /// sub/B.MOV.
        /// </summary>
        static List<string> Candidates(DBConnection db) => Column(db, "SELECT path FROM CandidateFileVector INNER JOIN Paths"
            + " ON Paths.id = path_id WHERE run_id = " + LastRun + " ORDER BY path");

        /// <summary>
        /// Runs in a folder holding an optimiser that writes a short line, more than a pipe holds on
        /// stderr and then on stdout, and last its output file: the file it was given.
        /// </summary>
        void UseVerboseOptimiser()
        {
            string folder = Path.Combine(Folder, "verbose");
            Directory.CreateDirectory(folder);
            string program = Path.Combine(folder, "NXPVideoOptimizer.exe");
            // Stderr is filled before anything past the first line reaches stdout, so a caller
            // that reads stdout to the end before draining stderr would block and never see the
            // outfile line, which gives back $1, the input path.
            File.WriteAllText(program, "#!/bin/sh\necho done\nyes 'a line of diagnostics' | head -n 10000 >&2\n"
                + "yes 'a line of diagnostics' | head -n 10000\necho \"outfile:$1\"\n");
            // Only the executable bit lets the script run through its shebang under the name the
            // service launches.
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            // The optimiser is found through the current directory; the filter test shows that
            // switching back to Folder, where no script exists, makes the launch fail.
            Environment.CurrentDirectory = folder;
        }

        [Fact]
        public void LicensedRunOptimisesTheVideosAndEndsAsSuccess()
        {
            var (mvp, view, db) = Wire(new LicensedProduct());
            var before = MakeFolder(mvp.DataStorageCoordinator);
            mvp.Presenter.OnStart();
            // The report banner is written at the end of the run, so waiting for it as well as for
            // idle workers ensures the report rows exist.
            WaitFor(() => Idle(view) && Log().Contains("=========== REPORT"));

            var after = before.Keys.ToDictionary(v => v, v => new FileInfo(v).Length);
            // Each video must end up non-empty and strictly smaller than it started.
            Assert.All(before, v => Assert.InRange(after[v.Key], 1, v.Value - 1));
            var item = new ReportsListAccessor(db).ReportsList.Single();
            var report = new ReportDataAccessor(db, _counters, item.JobId);
            Assert.Equal(Video.Properties.Resources.ReportSummaryRunCompleted, report.JobStatus);
            Assert.Equal(3ul, report.TotalFiles);
            // The report's before-size must equal the summed original lengths and its success size
            // the summed new lengths.
            Assert.Equal((2ul, (ulong)before.Values.Sum(), (ulong)after.Values.Sum()),
                (report.Success.TotalFileCount, report.OptimizedBeforeCounts.TotalFileSize, report.Success.TotalFileSize));
        }

        [Fact]
        public void RunReadsAllTheOptimisersOutputAndKeepsTheOutputFileNamedLast()
        {
            var (mvp, view, db) = Wire(new LicensedProduct());
            mvp.DataStorageCoordinator.SelectedFileExtensions = new List<ExtensionType> { new ExtensionType(FileTypeCategory.MP4, "mp4") };
            mvp.DataStorageCoordinator.RootIncludedLocations = new List<PersistedLocation> { new PersistedLocation(_root) };
            // MakeVideo is not used here, so the folder has to be created before the five-byte
            // placeholder is written.
            Directory.CreateDirectory(_root);
            File.WriteAllText(Path.Combine(_root, "a.mp4"), "video");
            UseVerboseOptimiser();
            mvp.Presenter.OnStart();
            WaitFor(() => Idle(view) && new ReportsListAccessor(db).ReportsList.Count == 1);

            var report = new ReportDataAccessor(db, _counters, new ReportsListAccessor(db).ReportsList.Single().JobId);
            // The script names the input itself as output, so the success size is 5, the length of
            // "video".
            Assert.Equal((1ul, 5ul), (report.Success.TotalFileCount, report.Success.TotalFileSize));
        }

        [Fact]
        public void StopRequestStopsTheWorkersAndStartResumesTheSameRun()
        {
            var (mvp, view, db) = Wire(new LicensedProduct());
            var before = MakeFolder(mvp.DataStorageCoordinator);
            var dsc = mvp.DataStorageCoordinator;
            mvp.Presenter.OnStart();
            // Waits until one candidate is marked in progress (process_status 1), so the stop
            // lands during optimisation.
            WaitFor(() => Column(db, "SELECT COUNT(1) FROM CandidateFileVector WHERE process_status = 1")[0] == "1");
            mvp.Presenter.OnStopService();
            WaitFor(() => Idle(view));
            // Kept to check that the report produced after resuming belongs to this same run.
            long run = dsc.GetResumableRun().Id;
            Assert.False(dsc.AreAllCandidateFilesProcessed());
            // No report after the stop shows that stopping leaves the run open instead of ending
            // it.
            Assert.Empty(new ReportsListAccessor(db).ReportsList);

            mvp.Presenter.OnStart();
            WaitFor(() => Idle(view) && new ReportsListAccessor(db).ReportsList.Count == 1);
            Assert.Equal((ulong)run, new ReportsListAccessor(db).ReportsList.Single().JobId);
            Assert.Equal(2ul, new ReportDataAccessor(db, _counters, (ulong)run).Success.TotalFileCount);
            // Both videos shrink, including the one that was in progress when the service stopped.
            Assert.All(before, v => Assert.True(new FileInfo(v.Key).Length < v.Value));
        }

        [Fact]
        public void VideoThatCannotBeMadeSmallerKeepsItsOriginalAndIsReportedSkipped()
        {
            var (mvp, view, db) = Wire(new LicensedProduct());
            var dsc = mvp.DataStorageCoordinator;
            dsc.SelectedFileExtensions = new List<ExtensionType> { new ExtensionType(FileTypeCategory.MP4, "mp4") };
            dsc.RootIncludedLocations = new List<PersistedLocation> { new PersistedLocation(_root) };
            // The crf 51 input is the case the test name describes as not possible to make
            // smaller; its length is kept to show the file was not replaced.
            string video = MakeVideo(Path.Combine(_root, "low.mp4"), 1, crf: 51);
            long size = new FileInfo(video).Length;
            mvp.Presenter.OnStart();
            WaitFor(() => Idle(view) && new ReportsListAccessor(db).ReportsList.Count == 1);

            Assert.Equal(size, new FileInfo(video).Length);
            var report = new ReportDataAccessor(db, _counters, new ReportsListAccessor(db).ReportsList.Single().JobId);
            Assert.Equal((0ul, 1ul), (report.Success.TotalFileCount, report.Skipped.TotalFileCount));
            // SkippedDetails is keyed by the display name GetName gives for the group code, with
            // both flags false.
            Assert.Equal(1ul, report.SkippedDetails[_counters.GetName((long)FileCounterGroups.Groups.CannotReduce, false, false)].TotalFileCount);
        }

        [Fact]
        public void ScanKeepsTheSelectedFilesOfTheRunsLocationsThatTheFilterPasses()
        {
            var (mvp, view, db) = Wire(new Unlicensed(), new VideoFileFilter());
            var dsc = mvp.DataStorageCoordinator;
            dsc.SelectedFileExtensions = new List<ExtensionType> { new ExtensionType(FileTypeCategory.MP4, "mp4"),
                new ExtensionType(FileTypeCategory.MOV, "mov") };
            // This stored root is overridden: the run uses the locations passed to SetLocations
            // below.
            dsc.RootIncludedLocations = new List<PersistedLocation> { new PersistedLocation(Folder) };
            string a = MakeVideo(Path.Combine(_root, "a.mp4"), 1), b = MakeVideo(Path.Combine(_root, "sub", "B.MOV"), 1);
            string readOnly = MakeVideo(Path.Combine(_root, "ro.mp4"), 1);
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);
            MakeVideo(Path.Combine(_root, "skip", "c.mp4"), 1);
            File.WriteAllText(Path.Combine(_root, "notes.txt"), "text");
            // The file has a selected extension but cannot be parsed, so the filter rejects it
            // instead of adding it as a candidate.
            File.WriteAllText(Path.Combine(_root, "broken.mp4"), "text");
            mvp.Presenter.SetLocations(new List<Location> { new Location(_root, null, null, Location.RuleType.Include),
                new Location(Path.Combine(_root, "skip"), null, null, Location.RuleType.Exclude) });

            // Read-only files are included until the user unticks them.
            mvp.Presenter.OnStart();
            WaitFor(() => Idle(view));
            // B.MOV is found through the lower-case "mov" extension, and ro.mp4 is included
            // because read-only files are included by default.
            Assert.Equal(new[] { a, readOnly, b }, Candidates(db));

            // Clear resets the run state so the next OnStart records a new run, which LastRun then
            // selects.
            dsc.Clear();
            dsc.IncludeReadOnlyFiles = false;
            mvp.Presenter.OnStart();
            WaitFor(() => Idle(view));
            Assert.Equal(new[] { a, b }, Candidates(db));
            // Only counter types with rows for the latest run appear, sorted by type name; the
            // broken mp4 is the one FailedParsingContainer file.
            Assert.Equal(new[] { "All:3", "FailedParsingContainer:1" }, Column(db, "SELECT type || ':' || num_of_file FROM FileCounter"
                + " INNER JOIN FileCounterType ON FileCounterType.id = type_id WHERE run_id = " + LastRun + " ORDER BY type"));
        }

        [Fact]
        public void FilterGivesOneForAVideoAndTheMappedGroupForABrokenFile()
        {
            var filter = new VideoFileFilter();
            string broken = Path.Combine(Folder, "broken.mp4");
            File.WriteAllText(broken, "text");
            // FilterStatus returns 1 for a file that passes and a group code for each kind of
            // rejection.
            Assert.Equal(1, filter.FilterStatus(new NXFileInfo(MakeVideo(Path.Combine(Folder, "a.mp4"), 1))));
            Assert.Equal((long)FileCounterGroups.Groups.FailedParsingContainer, filter.FilterStatus(new NXFileInfo(broken)));
            Assert.Equal((long)FileCounterGroups.Groups.FileNotFound, filter.FilterStatus(new NXFileInfo(broken + ".gone")));
        }

        [Fact]
        public async Task FilterReadsAllTheOptimisersOutputAndCountsOneThatCannotStartAsFailedToLaunch()
        {
            var filter = new VideoFileFilter();
            string video = Path.Combine(Folder, "a.mp4");
            File.WriteAllText(video, "video");
            UseVerboseOptimiser();
            var filtered = Task.Run(() => filter.FilterStatus(new NXFileInfo(video)));
            // Assert.Same checks that the filter task, not the 30-second delay, finished first, so
            // a stalled output read fails the test instead of hanging it.
            Assert.Same(filtered, await Task.WhenAny(filtered, Task.Delay(TimeSpan.FromSeconds(30))));
            Assert.Equal(1, await filtered);

            // No optimiser script exists in Folder, so the launch fails and the filter returns
            // FailedToLaunchOptimiserProcess.
            Environment.CurrentDirectory = Folder;
            Assert.Equal((long)FileCounterGroups.Groups.FailedToLaunchOptimiserProcess, filter.FilterStatus(new NXFileInfo(video)));
        }

        /// <summary>
        /// Runs the real service through the service-manager stand-in on the data folder it uses,
        /// with its run state cleared, its locations and extensions put back afterwards; returns
        /// what it logged.
        /// </summary>
        string RunService(Action<DataStorageCoordinator> setUp, Action<DataStorageCoordinator, DBConnection> check)
        {
            // Points storage at the folder the service itself uses, so this coordinator and the
            // started service share one database; the finally block points it back at Folder.
            StorageFactory.DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VideoOptimiser");
            var cfa = new StorageFactory().CreateStorage(StorageType.DB, _counters);
            var dsc = new DataStorageCoordinator(cfa, cfa);
            // The service's own locations and extensions, put back in the finally block after
            // Clear.
            var saved = (dsc.RootIncludedLocations, dsc.ExcludedLocations, dsc.SelectedFileExtensions);
            // The controller is addressed by the ServiceName of a freshly built Service1, so it
            // targets the same service.
            var controller = new ServiceController(new VideoService.Service1(StorageType._InMemCollectiveStorage).ServiceName);
            try
            {
                dsc.Clear();
                setUp(dsc);
                // The current log length, so Log(logStart) returns only what this run appended.
                long logStart = File.Exists(NXLogger.LogFilePath) ? new FileInfo(NXLogger.LogFilePath).Length : 0;
                controller.Start(new string[0]);
                // Both callers expect the service to stop on its own; Refresh is needed because
                // ServiceController caches Status.
                WaitFor(() => { controller.Refresh(); return controller.Status == ServiceControllerStatus.Stopped; });
                check(dsc, cfa.DBConnection);
                return Log(logStart);
            }
            finally
            {
                controller.Refresh();
                // If the wait timed out, the service may still be running and is stopped here so
                // later tests start clean.
                if (controller.Status == ServiceControllerStatus.Running)
                {
                    controller.Stop();
                }
                dsc.Clear();
                (dsc.RootIncludedLocations, dsc.ExcludedLocations, dsc.SelectedFileExtensions) = saved;
                cfa.DBConnection.Connection.Dispose();
                StorageFactory.DataFolder = Folder;
            }
        }

        [Fact]
        public void ServiceStartedThroughTheServiceManagerRecordsTheVideosAndUnlicensedOptimisesNone()
        {
            Dictionary<string, long> before = null;
            string log = RunService(dsc => before = MakeFolder(dsc), (dsc, db) =>
            {
                Assert.Equal(before.Keys, Candidates(db));
                // The first two progress entries are files processed and candidates found: none of
                // the two videos was optimised.
                Assert.Equal((0ul, 2ul), (dsc.GetProgress()[0], dsc.GetProgress()[1]));
                Assert.False(dsc.AreAllCandidateFilesProcessed());
            });
            Assert.All(before, v => Assert.Equal(v.Value, new FileInfo(v.Key).Length));
            // Sizes are unchanged, and the log shows the not-registered message and then the stop.
            Assert.Contains("not registered", log);
            Assert.Contains("Service stopped", log);
        }

        [Fact]
        public void UnhandledErrorInTheServiceIsStoredAndStopsIt()
        {
            // An empty root makes the scan worker throw.
            RunService(dsc => dsc.RootIncludedLocations = new List<PersistedLocation> { new PersistedLocation("") }, (dsc, db) =>
            {
                // The thrown error is stored as fatal, its description is kept for the run, a
                // Finished event is recorded, and no resumable run remains.
                Assert.True(dsc.FatalExceptionThrown());
                Assert.Contains("ArgumentException", Column(db, "SELECT error_description FROM JobUnhandledErrors WHERE run_id = " + LastRun).Single());
                Assert.Contains("Finished", Column(db, "SELECT name FROM JobEvents INNER JOIN JobEventNames"
                    + " ON JobEventNames.id = event_name_id WHERE run_id = " + LastRun));
                Assert.Null(dsc.GetResumableRun());
            });
        }
    }
}
