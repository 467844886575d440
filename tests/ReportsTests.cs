/*
 * Exercises the dashboard's Reports dialog, its CSV exports, the Help and File menus, the
 * command-line options and the handling of an unhandled exception, each by running the main window
 * through a chain of steps. Runs are written straight into database storage through the
 * coordinator and job accessor with fixed clock times. Reports is then opened from the menu, and
 * its list, summary text or saved file is compared with strings rebuilt from the same resources,
 * sizes and times. Small step builders find an open form by its class name and act on it, filling
 * in the save dialog or reading and closing a message box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SharedCS;
using SharedCS.About;
using IFileCounters = SharedCS.BaseCounters.IFileCounters;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;
using Video;
using VideoShared;
using Xunit;
using R = Video.Properties.Resources;

namespace Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the constructor's storage set-up and Dispose's
    /// clean-up run around every test.
    /// </summary>
    public class ReportsTests : DashboardTest
    {
        /// <summary>
        /// Shared by every test; GetName on it gives the name that summaries and exports are
        /// expected to show for a result group.
        /// </summary>
        private static readonly ICustomCounters Counters = new FileCounterGroups();
        /// <summary>
        /// The two start times are 23 hours apart, so the second run is the newer one and lists
        /// first.
        /// </summary>
        private static readonly DateTime Start1 = new DateTime(2024, 3, 4, 10, 0, 0), Start2 = new DateTime(2024, 3, 5, 9, 0, 0);
        private readonly DBConnection _db;
        private readonly DataStorageCoordinator _dsc;
        private readonly JobDataAccessor _jda;
        /// <summary>
        /// The UI culture in force before the test; Dispose puts it back because
        /// RecordTwoRunsInOtherCultures changes it on this thread.
        /// </summary>
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public ReportsTests()
        {
            // One database storage serves as both candidate-file accessor and, through its
            // connection, the job accessor, so runs recorded through _dsc and _jda land in the
            // same database.
            IStorageCandidateFileAccessor cfa = new StorageFactory().CreateStorage(StorageFactory.StorageType.DB, Counters);
            _db = cfa.DBConnection;
            _dsc = new DataStorageCoordinator(cfa, cfa);
            _jda = new JobDataAccessor(_db, Counters);
            _jda.SetUpJobEventNames();
            // The three extensions the summary lists as files to include: mov maps to the MOV
            // category and mp4 and m4v to MP4, which is why a3.m4v counts among the MP4 files in
            // the summary test.
            _dsc.SelectedFileExtensions = new[] { "mp4", "m4v", "mov" }
                .Select(e => new SharedCS.FileTypes.ExtensionType(e == "mov" ? SharedCS.FileTypes.Model.FileTypeCategory.MOV : SharedCS.FileTypes.Model.FileTypeCategory.MP4, e)).ToList();
        }

        public override void Dispose()
        {
            // The connection is disposed and the UI culture restored before the base clean-up, so
            // the next test on this thread starts in the culture this one began with.
            _db.Connection.Dispose();
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            base.Dispose();
        }

        /// <summary>
        /// A NowProvider that always reports one fixed time, so every timestamp a step stores is
        /// known exactly and the expected report text can be rebuilt from it.
        /// </summary>
        private class At : NowProvider
        {
            private readonly DateTime _time;
            public At(DateTime time) { _time = time; }
            public override DateTime Now => _time;
        }

        /// <summary>
        /// Records a run of root (with root/skip excluded) as the service does: the files found, each
        /// processed a minute after start with its result group and size two minutes after, and the
        /// run ended with status three minutes after start.
        /// </summary>
        private long Record(string root, DateTime start, ulong status, string error, params (string Name, ulong Size, long Group, ulong After)[] files)
        {
            // The root is included and root/skip excluded; the summary test expects these back as
            // the selected and excluded folders.
            var locations = new List<Location> { new Location { Path = root, Rule = Location.RuleType.Include }, new Location { Path = root + "/skip", Rule = Location.RuleType.Exclude } };
            ScanRun run = _dsc.NewRun(locations, new At(start));
            // Every file becomes a candidate under the run's only root folder (Single throws on
            // any other count), with its path under root and its original size; no counters are
            // passed.
            _dsc.AddScannedFolder(root, run.RootFolders.Keys.Single(), files.Select(f => new CandidateFile { Path = root + "/" + f.Name, OriginalFileSize = f.Size }).ToList(),
                new Dictionary<string, IFileCounters>());
            _dsc.SetScanFinished();
            // Results are paired with candidates by position: the n-th entry of files gives its
            // group and compressed size to the n-th candidate GetNextCandidateFile hands out, and
            // the CSV tests rely on that order. In the first run a1.mp4 goes from 1000 to 600
            // bytes in group 0, which exports as Success.
            foreach (var f in files)
            {
                CandidateFile file = _dsc.GetNextCandidateFile();
                _dsc.SetCandidateFileProcessState(file.ID, (ulong)MachineOptStatus.InProgress, new At(start.AddMinutes(1)));
                _dsc.SetCandidateFileProcessedResult(file.ID, (ulong)f.Group, f.After, new At(start.AddMinutes(2)));
            }
            // The handled error is filed against root/broken.mp4, a path not among the files, and
            // appears in the summary's global errors as path: error.
            if (error != null)
                _jda.SetJobHandledError(root + "/broken.mp4", error);
            // Ending at start plus three minutes gives the end time that the list and the summary
            // show.
            _jda.EndRun(new At(start.AddMinutes(3)), status);
            // The coordinator is cleared after each run, before the next Record calls NewRun.
            _dsc.Clear();
            return run.Id;
        }

        /// <summary>
        /// The two runs: the first ended by itself, with read-only files included, one file optimised,
        /// one skipped, one failed and an error; the second, a day later, stopped.
        /// </summary>
        private (long, long) RecordTwoRuns()
        {
            // Read-only inclusion is on only while the first run is recorded, so that run's
            // summary reads Yes for it; the second run is recorded with it off.
            _dsc.IncludeReadOnlyFiles = true;
            // Worked through: three files of 1000, 2000 and 500 bytes (3500 in all); a1 is
            // optimised to 600, saving 400; a2 is already optimised at 2000; a3 is denied access
            // at 500.
            long first = Record("/videos/a", Start1, (ulong)JobStatus.Jobstatus_Success, "cannot read",
                ("a1.mp4", 1000, 0, 600), ("a2.mov", 2000, (long)FileCounterGroups.Groups.AlreadyOptimised, 2000),
                ("a3.m4v", 500, (long)FileCounterGroups.Groups.AccessDenied, 0));
            _dsc.IncludeReadOnlyFiles = false;
            // The second run is aborted, yet its one file b1 still exports with Success status and
            // 3000 to 1000 bytes.
            return (first, Record("/videos/b", Start2, (ulong)JobStatus.Jobstatus_Aborted, null, ("b1.mp4", 3000, 0, 1000)));
        }

        /// <summary>
        /// The two runs, recorded under a UI culture with another time separator and read under one
        /// with another calendar.
        /// </summary>
        private (long, long) RecordTwoRunsInOtherCultures()
        {
            // Only the UI culture is switched; DateTime formatting in Shown and Csv follows the
            // thread's current culture, which these switches leave as it was, so the expected
            // strings do not move with them.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fi-FI");
            var runs = RecordTwoRuns();
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("th-TH");
            return runs;
        }

        /// <summary>
        /// Long date, then short time, as the list items and the summary are expected to show start
        /// and end times.
        /// </summary>
        private static string Shown(DateTime time) => time.ToLongDateString() + " " + time.ToShortTimeString();

        /// <summary>
        /// Byte counts go through the same NumUtils call the summary is expected to use, from their
        /// decimal string.
        /// </summary>
        private static string Size(ulong bytes) => NumUtils.FormatByteSize(bytes.ToString());

        /// <summary>
        /// One expected export row: run id, the file's directory as Path.GetDirectoryName returns
        /// it, the path, status and both sizes. Then come the processing start (start plus one
        /// minute) and end (start plus two minutes), each as a short date and a long time, matching
        /// the times Record stores.
        /// </summary>
        private static string Csv(long run, string path, string status, ulong size, ulong after, DateTime start) =>
            string.Join(",", run, Path.GetDirectoryName(path), path, status, size, after, start.AddMinutes(1).ToShortDateString(),
                start.AddMinutes(1).ToLongTimeString(), start.AddMinutes(2).ToShortDateString(), start.AddMinutes(2).ToLongTimeString());

        /// <summary>
        /// The header row, built from the same resources in column order.
        /// </summary>
        private static readonly string CsvHeader = string.Join(",", R.SaveReportHeaderJobId, R.SaveReportHeaderSelectedFolder, R.SaveReportHeaderPath,
            R.SaveReportHeaderStatus, R.SaveReportHeaderOrgFileSize, R.SaveReportHeaderCompFileSize, R.SaveReportHeaderStartDate,
            R.SaveReportHeaderStartTime, R.SaveReportHeaderEndDate, R.SaveReportHeaderEndTime);

        private static ListBox List(ReportsDlg dlg) => Find<ListBox>(dlg, "reportsListBox");

        /// <summary>
        /// A step that waits for the open form whose class is named typeName.
        /// </summary>
        private static Func<bool> On(string typeName, Action<Form> act) => () =>
        {
            // The last match in OpenForms is taken, so when several visible forms share the class
            // name the last one listed is acted on.
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.GetType().Name == typeName);
            if (form != null)
                act(form);
            // Returns false while no such form is visible, so the step reports that it has not
            // happened yet.
            return form != null;
        };

        /// <summary>
        /// A step that saves to path in the file dialog.
        /// </summary>
        private static Func<bool> SaveAs(string path) => On("DialogForm", dlg =>
        {
            // The file name box is found as the first combo box with the editable DropDown style,
            // and the dialog's Save button by its text.
            dlg.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            dlg.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
        });

        /// <summary>
        /// A step that checks the caption and text of the message box, and closes it.
        /// </summary>
        private static Func<bool> Message(Action<string, string> check) => On("MessageBoxForm", box =>
        {
            // The message text is read by reflection from the form's private msgbox_text field and
            // passed, with the caption, to check before the box is closed.
            check(box.Text, (string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
            box.Close();
        });

        [Fact]
        public void ReportsListsTheEndedRunsNewestFirst()
        {
            (long first, long second) = RecordTwoRunsInOtherCultures();
            // A run started an hour after the second one but never ended, then cleared; the list
            // must leave it out and show just the two ended runs.
            _dsc.NewRun(new List<Location>(), new At(Start2.AddHours(1)));
            _dsc.Clear();

            RunMain(Close<AboutDlg>(), Do(() => Menu("Reports")), On<ReportsDlg>(dlg =>
            {
                // Items are expected newest first, each pairing its job id with its end time
                // (start plus three minutes) as Shown formats it.
                Assert.Equal(new[] { (second, Shown(Start2.AddMinutes(3))), (first, Shown(Start1.AddMinutes(3))) },
                    List(dlg).Items.Cast<ReportsDlg.ListItem>().Select(i => ((long)i.JobId, i.ToString())));
                dlg.Close();
            }), CloseMain);
        }

        [Fact]
        public void SelectingARunShowsItsSummary()
        {
            (long first, _) = RecordTwoRuns();
            // Names of the skipped and failed result groups, as the per-group lines under skipped
            // and error files print them.
            string skipped = Counters.GetName((long)FileCounterGroups.Groups.AlreadyOptimised), failed = Counters.GetName((long)FileCounterGroups.Groups.AccessDenied);
            // Totals from RecordTwoRuns: 3 files and 3500 bytes found; MP4 covers a1 and a3.m4v, 2
            // files and 1500 bytes; MOV is a2 at 2000; one success from 1000 to 600 saving 400;
            // one skip at 2000; one error at 500.
            string[] expected =
            {
                string.Format(R.RunID, first), string.Format(R.ReportSummaryStart, Shown(Start1)), string.Format(R.ReportSummaryEnd, Shown(Start1.AddMinutes(3))),
                string.Format(R.ReportSummaryJobStatus, R.ReportSummaryRunCompleted),
                string.Format(R.ReportSummaryFilesFound, 3) + $" ({Size(3500)})",
                "\t" + string.Format(R.ReportSummaryMP4Files, 2, Size(1500)), "\t" + string.Format(R.ReportSummaryMOVFiles, 1, Size(2000)),
                string.Format(R.ReportSummarySuccess, 1, Size(1000), Size(600), Size(400)),
                string.Format(R.ReportSummaryFilesSkipped, 1, Size(2000)), $"\t{skipped}: 1 ({Size(2000)})",
                string.Format(R.ReportSummaryErrorFiles, 1, Size(500)), $"\t{failed}: 1 ({Size(500)})",
                R.ReportSummaryGlobalErrors, "\t/videos/a/broken.mp4: cannot read",
                R.ReportSummarySelectedFolders, "\t/videos/a", R.ReportSummaryExcludedFolders, "\t/videos/a/skip",
                "\t" + string.Format(R.ReportSummaryFilesToInclude, "MP4, M4V, MOV"), "\t" + string.Format(R.ReportSummaryIncludeReadOnly, R.Yes)
            };

            RunMain(Close<AboutDlg>(), Do(() => Menu("Reports")), On<ReportsDlg>(dlg =>
            {
                // Index 1 is the older, first run because the list is newest first.
                List(dlg).SelectedIndex = 1;
                string[] shown = Find<TextBox>(dlg, "reportSummary").Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
                // The summary may hold other lines; filtering the shown lines to those in expected
                // must give expected exactly, so each expected line appears once and in this
                // order.
                Assert.Equal(expected, shown.Where(expected.Contains));
                dlg.Close();
            }), CloseMain);
        }

        [Fact]
        public void ExportWritesTheSelectedRunToTheChosenCsvFile()
        {
            (long first, _) = RecordTwoRuns();
            string csv = Path.Combine(Folder, "run.csv");

            RunMain(Close<AboutDlg>(), Do(() => Menu("Reports")), On<ReportsDlg>(dlg =>
            {
                // Selecting index 1 picks the first run, whose three files should be the only rows
                // written.
                List(dlg).SelectedIndex = 1;
                Click(dlg, "exportButton");
            }), SaveAs(csv), Close<ReportsDlg>(), CloseMain);

            // Rows follow Record's order a1, a2, a3; group 0 exports as the literal Success and
            // the others as their counter group names.
            Assert.Equal(new[]
            {
                CsvHeader, Csv(first, "/videos/a/a1.mp4", "Success", 1000, 600, Start1),
                Csv(first, "/videos/a/a2.mov", Counters.GetName((long)FileCounterGroups.Groups.AlreadyOptimised), 2000, 2000, Start1),
                Csv(first, "/videos/a/a3.m4v", Counters.GetName((long)FileCounterGroups.Groups.AccessDenied), 500, 0, Start1)
            }, File.ReadAllLines(csv));
        }

        [Fact]
        public void ExportAllWritesEveryRunToTheChosenCsvFile()
        {
            (long first, long second) = RecordTwoRunsInOtherCultures();
            string csv = Path.Combine(Folder, "all.csv");

            // Export all needs no selection in the list.
            RunMain(Close<AboutDlg>(), Do(() => Menu("Reports")), On<ReportsDlg>(dlg => Click(dlg, "exportAllButton")), SaveAs(csv),
                Close<ReportsDlg>(), CloseMain);

            // Every data row starts with its run id; the first run's three rows come before the
            // second run's one, so export all writes the oldest run first, the reverse of the
            // list's order.
            Assert.Equal(new[] { first, first, first, second }, File.ReadAllLines(csv).Skip(1).Select(l => long.Parse(l.Split(',')[0])));
            // The last row is b1 from the aborted run, checked field by field.
            Assert.Equal(Csv(second, "/videos/b/b1.mp4", "Success", 3000, 1000, Start2), File.ReadAllLines(csv).Last());
        }

        [Fact]
        public void WithNoRecordedRunsBothExportButtonsAreDisabled()
        {
            RunMain(Close<AboutDlg>(), Do(() => Menu("Reports")), On<ReportsDlg>(dlg =>
            {
                // No run is recorded in this test, so the list is empty and neither export button
                // is enabled.
                Assert.Equal((0, false, false), (List(dlg).Items.Count, Find<Button>(dlg, "exportButton").Enabled, Find<Button>(dlg, "exportAllButton").Enabled));
                dlg.Close();
            }), CloseMain);
        }

        [Fact]
        public void HelpTopicsSaysNotYetImplemented()
        {
            // Only the message text is checked; the caption is ignored.
            RunMain(Close<AboutDlg>(), Do(() => Menu("Help", "Help Topics")),
                Message((caption, text) => Assert.Equal("Not yet implemented!", text)), CloseMain);
        }

        [Fact]
        public void FileExitClosesTheDashboard()
        {
            // No CloseMain step follows; the Exit item is left to close the main window.
            RunMain(Close<AboutDlg>(), Do(() => Menu("File", "Exit")));
        }

        [Fact]
        public void HelpOptionShowsTheUsageAndExits()
        {
            // Both spellings of the help option must give the same usage box.
            foreach (string option in new[] { "-h", "--help" })
            {
                RunMain(new[] { option }, Message((caption, text) =>
                {
                    Assert.Equal("Video Help", caption);
                    Assert.StartsWith("Usage: NXPVideoDashboard.exe [ -h | --help ]", text);
                    // The usage box must appear while no main window is open.
                    Assert.Null(Open<MainDlg>());
                }));
            }
        }

        [Fact]
        public void CommandLinePicksTheStorageAndTheDummyProcess()
        {
            // Each case gives args, the expected storage type and the expected process class: no
            // argument means DB, mem, db and memdb pick their storage, and -d selects DummyProcess
            // alongside any storage argument, otherwise ProcessVideo.
            var cases = new[]
            {
                (new string[0], StorageFactory.StorageType.DB, typeof(ProcessVideo)), (new[] { "mem" }, StorageFactory.StorageType.MEM, typeof(ProcessVideo)),
                (new[] { "db" }, StorageFactory.StorageType.DB, typeof(ProcessVideo)), (new[] { "memdb" }, StorageFactory.StorageType.MEMDB, typeof(ProcessVideo)),
                (new[] { "-d" }, StorageFactory.StorageType.DB, typeof(DummyProcess)), (new[] { "memdb", "-d" }, StorageFactory.StorageType.MEMDB, typeof(DummyProcess))
            };
            foreach (var (args, storage, process) in cases)
            {
                RunMain(args, Close<AboutDlg>(), CloseMain);

                // The choices are read back by reflection from Program's static fields after
                // RunMain returns: the storage type directly, and the process as the type of the
                // presenter's private _process field.
                var presenter = ((ScannerMVP)typeof(Program).GetField("_scannerMVP", Private).GetValue(null)).Presenter;
                Assert.Equal((storage, process), ((StorageFactory.StorageType)typeof(Program).GetField("_storageTypeTrait", Private).GetValue(null),
                    presenter.GetType().GetField("_process", Private).GetValue(presenter).GetType()));
            }
        }

        [Fact]
        public void UnhandledExceptionShowsTheErrorAndClosesTheDashboard()
        {
            RunMain(Close<AboutDlg>(), Do(() =>
            {
                MainDlg main = Open<MainDlg>();
                // Only the first paint throws; the flag keeps later repaints from throwing again
                // while the error dialog is up.
                bool once = true;
                main.Paint += (s, e) =>
                {
                    if (once)
                    {
                        once = false;
                        throw new InvalidOperationException("test failure");
                    }
                };
                // Invalidate forces a repaint so that the throwing handler runs.
                main.Invalidate();
            }), On<ErrorDlg>(dlg =>
            {
                Assert.Contains("System.InvalidOperationException: test failure", Find<TextBox>(dlg, "memoEditErrorDescription").Text);
                // Clicking button1 on the error dialog must close the dashboard, since no
                // CloseMain step follows.
                Click(dlg, "button1");
            }));
        }
    }
}
