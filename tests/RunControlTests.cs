/*
 * Drives the dashboard's start, pause, resume and stop handling against the service's own classes,
 * hosted on a thread of this process, over a folder of four small videos. The constructor wires
 * the window, locations, view states, reports, stop confirmation and ServiceStatus and writes them
 * into Program's private static fields, so Program's handlers act on these objects. Tests start
 * the service with StartService, call Program by reflection, and tick until the status bar shows
 * the awaited state. Gates on OnStart and OnStop keep the starting and stopping states visible,
 * DialogAnswerer clicks through modal dialogs, and outcomes are read from the status bar, the
 * buttons, the log and the database.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using SharedCS;
using SharedCS.Locations.Model;
using SharedCS.Locations.Presenter;
using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Model;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;
using Video;
using Video.Model;
using Video.Presenter;
using Video.Properties;
using VideoShared;
using Xunit;
using Program = Video.Program;
using Service1 = VideoService.Service1;

namespace Tests
{
    /// <summary>
    /// The dashboard's run control as Program.Main joins it, over a folder of small videos, with the
    /// service's classes run by the service-manager stand-in on a thread of this process (the service
    /// program itself always runs unlicensed). ServiceStatus's timer is stepped by the test.
    /// </summary>
    public class RunControlTests : ServiceTest
    {
        /// <summary>
        /// The number of videos made, which is also the total the progress text is expected to
        /// count to.
        /// </summary>
        const int Files = 4;
        static readonly string ServiceName = new Service1(StorageFactory.StorageType._InMemCollectiveStorage).ServiceName;
        /// <summary>
        /// Upper bound on every wait in this class: gate waits, thread joins, the held licence
        /// check and TickUntil.
        /// </summary>
        static readonly TimeSpan Bound = TimeSpan.FromSeconds(30);
        readonly string _videos;
        /// <summary>
        /// Both gates start open; a test resets one to hold the hosted service's OnStart or OnStop
        /// until it sets that gate again.
        /// </summary>
        readonly ManualResetEventSlim _startGate = new ManualResetEventSlim(true), _stopGate = new ManualResetEventSlim(true);
        readonly MainDlg _main;
        readonly ServiceStatus _status;
        readonly DataStorageCoordinator _storage;
        /// <summary>
        /// The hosted service's thread, null until StartService runs; _serviceError keeps any
        /// exception that thread threw, and TickUntil fails on it.
        /// </summary>
        Thread _service;
        Exception _serviceError;
        /// <summary>
        /// Created on first use by Dialogs and disposed with the test.
        /// </summary>
        DialogAnswerer _dialogs;

        public RunControlTests()
        {
            _videos = Path.Combine(Folder, "videos");
            // Makes v0.mp4 to v3.mp4 in a videos folder under the test folder.
            for (int i = 0; i < Files; i++)
                MakeVideo(Path.Combine(_videos, "v" + i + ".mp4"));

            IRegisterProduct product = new LicensedProduct();
            var counters = new VideoShared.FileCounterGroups();
            IStorageCandidateFileAccessor cfa = new StorageFactory().CreateStorage(StorageFactory.StorageType.DB, counters);
            _storage = new DataStorageCoordinator(cfa, cfa);
            // The videos folder is the only included root and mp4 the only extension, so a run
            // finds exactly the four videos.
            _storage.RootIncludedLocations = new List<SharedCS.Settings.PersistedLocation> { new SharedCS.Settings.PersistedLocation(_videos) };
            _storage.SelectedFileExtensions = new List<SharedCS.FileTypes.ExtensionType> { new SharedCS.FileTypes.ExtensionType(SharedCS.FileTypes.Model.FileTypeCategory.MP4, "mp4") };
            var jobs = new JobDataAccessor(cfa.DBConnection, counters);
            jobs.SetUpJobEventNames();
            _main = new MainDlg(new ResourceAccessor(), product);
            var locsModel = new LocationsModel(new PersistLocations(_storage), new SettingsProfilesAccessor(), new FileTypesProfilesAccessor(), _main);
            var locsPres = new Locations(_main, locsModel);
            // Both handlers are subscribed before InitialiseLocations, so the loaded locations
            // reach both the locations presenter and the view states.
            locsModel.LocationsChanged += locsPres.OnLocationsChanged;
            var viewStates = new ViewControlStates(_main, _main, product, _storage);
            locsModel.LocationsChanged += viewStates.OnLocationsChanged;
            locsModel.InitialiseLocations();
            var reportsDlg = new ReportsDlg(new ResourceAccessor());
            var reports = new Video.Presenter.Reports(reportsDlg, new ReportsListAccessor(cfa.DBConnection), cfa.DBConnection);
            var reportGenerator = new ReportGenerator(_storage);
            var stop = new StopConfirmation(_main);
            // Stop-confirmed handlers run in subscription order: Program's own handler, EndRun,
            // the report, and finally clearing storage, so the report is made after the run ends
            // and before its data is cleared.
            stop.StopConfirmedClicked += Program.StopConfirmed;
            stop.StopConfirmedClicked += () => Call("EndRun");
            stop.StopConfirmedClicked += reportGenerator.Generate;
            stop.StopConfirmedClicked += _storage.Clear;
            var runComplete = new RunComplete(_main);
            // View Report on the run-complete dialog opens the Reports dialog, as the run-ending
            // test checks.
            runComplete.ViewReportClicked += reports.OnShowDialog;
            var scanner = new ScannerMVP(_storage, jobs, _main, _main, locsModel, null, counters, null, null, true, product, reportGenerator);
            var controller = new Video.ServiceController();
            _status = new ServiceStatus(controller, _main, scanner.DataStorageCoordinator, product);
            // The window's own timer is stopped, so status updates come only from the calls in
            // Tick.
            _main.StopTimer();
            // With no run in progress at set-up, the view is put into its stopped state; the same
            // flag is copied into Program's _suppressRunCompleteView below.
            bool suppress = !_status.InMidRun;
            if (suppress)
                viewStates.OnRunStopped();
            // A fatal error goes both to the view states and to Program's fatal error handler.
            _status.FatalError += viewStates.OnFatalError;
            _status.FatalError += Program.FatalErrorHandler;
            _status.RunAborted += viewStates.OnRunStopped;
            // A run that aborts or stops also shows the run-complete view through Program's
            // ShowRunCompleteView.
            _status.RunAborted += () => Call("ShowRunCompleteView");
            _status.RunAborting += viewStates.OnRunStopping;
            _status.RunStopped += viewStates.OnRunStopped;
            _status.RunStopped += () => Call("ShowRunCompleteView");
            _status.RunStopping += viewStates.OnRunStopping;
            _status.RunStarted += viewStates.OnRunStarted;
            _status.RunStarting += viewStates.OnRunStarting;
            _status.RunPaused += viewStates.OnRunPaused;
            _status.RunPausing += viewStates.OnRunPausing;
            _status.RunResuming += viewStates.OnRunResuming;
            _status.RunRunning += viewStates.OnRunRunning;
            // Each key names a private static field of Program; GetField returns null for a name
            // it lacks, and SetValue on that null throws a NullReferenceException.
            var fields = new Dictionary<string, object>
            {
                ["_mainDlg"] = _main, ["_locsModel"] = locsModel, ["_svcController"] = controller, ["_scannerMVP"] = scanner,
                ["_storageTypeTrait"] = StorageFactory.StorageType.DB, ["_viewControlStates"] = viewStates, ["_serviceStatus"] = _status,
                ["_useServiceTrait"] = true, ["_stopConfirmationPresenter"] = stop, ["_runCompleteReportPresenter"] = runComplete,
                ["_dataStorageCoordinator"] = _storage, ["_jobDataAccessor"] = jobs, ["_reportsDlg"] = reportsDlg,
                ["_reportsPresenter"] = reports, ["_reportGenerator"] = reportGenerator, ["_suppressRunCompleteView"] = suppress,
            };
            foreach (var field in fields)
                typeof(Program).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, field.Value);
            // The window's first timer tick.
            _status.OnTimer(null, EventArgs.Empty);
        }

        public override void Dispose()
        {
            // Stays true when no service thread is alive, so only a live thread that fails to end
            // within the bound fails the test.
            bool stopped = true;
            if (_service != null && _service.IsAlive)
            {
                // Both gates are opened first, so a held OnStart or OnStop cannot keep the service
                // from stopping.
                _startGate.Set();
                _stopGate.Set();
                // The service is stopped through the service controller by name; an
                // InvalidOperationException, which ServiceController raises when the service
                // cannot be found or stopped, is ignored and the join decides the outcome.
                try { new System.ServiceProcess.ServiceController(ServiceName).Stop(); } catch (InvalidOperationException) { }
                stopped = _service.Join(Bound);
            }
            // Clean-up runs in full before the assertion, so the dialog timer and the window are
            // disposed even when the service is stuck.
            _dialogs?.Dispose();
            _main.Dispose();
            base.Dispose();
            Assert.True(stopped, "The hosted service did not stop.");
        }

        [Fact]
        public void Start_ShowsStartingThenProgressWithSizes_StartBecomesPause_EditingLocked()
        {
            // OnStart is held so that the starting state lasts.
            _startGate.Reset();
            // HeldProduct(1) lets one file be compressed and then holds each licence check until a
            // stop is asked, so the run stays in progress through the checks below.
            StartService(new HeldProduct(1));
            // While the service is starting, the start button must be disabled.
            TickUntil(() => StatusText == Resources.StatusBarStarting);
            Assert.False(Enabled("buttonStart"));
            _startGate.Set();
            // Total size of all videos in bytes, formatted as the fourth argument of the progress
            // text.
            string total = NumUtils.FormatByteSize(Directory.GetFiles(_videos).Sum(f => new FileInfo(f).Length).ToString());
            // Regex.Escape escapes the opening brace but not the closing one, so each placeholder
            // appears as \{n} and is replaced: {0} by any count, {1} by 4, {2} by any text and {3}
            // by the escaped total. For example, a format "{0} of {1}" becomes \d+\ of\ 4.
            string progress = Regex.Escape(Resources.StatusBarProcessingFiles).Replace(@"\{0}", @"\d+").Replace(@"\{1}", Files.ToString())
                .Replace(@"\{2}", ".+").Replace(@"\{3}", Regex.Escape(total));
            TickUntil(() => Regex.IsMatch(StatusText, "^" + progress + "$"));
            Assert.Equal(Resources.StartButtonPause, _main.GetStartButtonText());
            Assert.True(Enabled("buttonStart") && Enabled("buttonStop"));
            // Location and preference editing must be locked while the run goes on.
            Assert.False(Enabled("addFolderButton") || Enabled("removeFolderButton") || Enabled("buttonAddRule")
                || Enabled("addFolderMenuItem") || Enabled("preferencesMenuItem"));
        }

        [Fact]
        public void Pause_ShowsPausingThenPaused_ButtonReadsResume_ResumeCarriesOnWithFilesLeft()
        {
            StartService(new HeldProduct(1));
            // At least one file done, with the button reading Pause, means the run is under way
            // before the pause.
            TickUntil(() => _storage.GetProgress()[0] >= 1 && _main.GetStartButtonText() == Resources.StartButtonPause);
            // OnStop is held so that the pausing state lasts.
            _stopGate.Reset();
            // StartClicked during a run pauses it.
            Program.StartClicked();
            TickUntil(() => StatusText == Resources.StatusBarPausing);
            _stopGate.Set();
            TickUntil(() => StatusText == Resources.StatusBarPaused);
            Assert.Equal(Resources.StartButtonResume, _main.GetStartButtonText());
            // A paused run's service thread ends, so Join must succeed within the bound.
            Assert.True(Enabled("buttonStart") && Enabled("buttonStop") && _service.Join(Bound));
            ulong done = _storage.GetProgress()[0];
            // Exactly one file is done, because HeldProduct(1) holds later licence checks once a
            // file is compressed, until the pause asks the service to stop.
            Assert.Equal(1UL, done);

            _startGate.Reset();
            // Resuming starts the service again with a plain LicensedProduct, so the rest of the
            // run goes through to its end.
            StartService();
            TickUntil(() => StatusText == Resources.StatusBarResuming);
            _startGate.Set();
            Assert.True(_service.Join(Bound));
            // A single Jobs row must span the pause and the resume, its highest job_status read
            // back as text.
            Assert.Equal("1 1", Sql("SELECT COUNT(1) || ' ' || MAX(job_status) FROM Jobs"));
            // Each of the four files is compressed exactly once over both starts, so the file done
            // before the pause is not compressed again.
            Assert.Equal(Files, Regex.Matches(Log(), "Compressed file").Count);
            // Job events, in insertion order by rowid, must be exactly Start, Stop, Resume and
            // Finished.
            Assert.Equal("Start Stop Resume Finished", Sql(@"SELECT GROUP_CONCAT(name, ' ') FROM (SELECT name FROM JobEvents
                INNER JOIN JobEventNames ON JobEventNames.id = event_name_id ORDER BY JobEvents.rowid)"));
        }

        [Fact]
        public void Stop_AsksToConfirm_CancelChangesNothing_FinishEndsReportsAndClearsTheRun()
        {
            // HeldProduct(0) holds every licence check, since no count is below zero, until a stop
            // is asked or the bound passes, so the run cannot end by itself.
            StartService(new HeldProduct(0));
            TickUntil(() => _main.GetStartButtonText() == Resources.StartButtonPause);
            // The queued answer for the stop confirmation is Cancel.
            Dialogs(Resources.CancelBtnText);
            Call("AbortClicked");
            // The confirmation must be the only dialog seen so far.
            Assert.Contains(Resources.StopConfirmationHeaderText, Dialogs().Seen.Single());
            Tick();
            // Cancelling must leave the button at Pause, the job status unchanged and the service
            // running.
            Assert.Equal(Resources.StartButtonPause, _main.GetStartButtonText());
            Assert.Equal("0", Sql("SELECT job_status FROM Jobs"));
            Assert.Equal(ServiceControllerStatus.Running, new System.ServiceProcess.ServiceController(ServiceName).Status);

            _stopGate.Reset();
            // Finish answers the confirmation, then Close answers the run-complete dialog.
            Dialogs(Resources.FinishBtnText, Resources.CloseBtnText);
            Call("AbortClicked");
            TickUntil(() => StatusText == Resources.StatusBarStopping);
            _stopGate.Set();
            TickUntil(() => !_service.IsAlive && StatusText == Resources.StatusBarReadyWithLocations);
            // Three dialogs in all: the cancelled confirmation, the confirmed one and the
            // run-complete dialog.
            Assert.Equal(3, Dialogs().Seen.Count);
            // Rows whose end_datetime begins with 0001 are left out, so only ended jobs are
            // counted.
            Assert.Equal("2", Sql("SELECT job_status FROM Jobs WHERE end_datetime NOT LIKE '0001%'"));
            // The report must be generated exactly once.
            Assert.Single(Regex.Matches(Log(), "REPORT").Cast<Match>());
            // Sql gives null only when the query yields no row, so CurrentRun must be empty once
            // storage is cleared.
            Assert.Null(Sql("SELECT run_id FROM CurrentRun"));
            Assert.Equal(Resources.StartButtonStart, _main.GetStartButtonText());
            Assert.True(Enabled("buttonStart") && Enabled("addFolderButton") && !Enabled("buttonStop"));
        }

        [Fact]
        public void RunEndingByItself_StopsThenReady_RunCompleteShowsReclaimed_ViewReportOpensReports()
        {
            // Total size before the run, used to work out the bytes reclaimed.
            long before = Directory.GetFiles(_videos).Sum(f => new FileInfo(f).Length);
            _stopGate.Reset();
            // A licensed product with no hold, so the run ends by itself and the service goes
            // through stopping.
            StartService();
            TickUntil(() => StatusText == Resources.StatusBarStopping);
            _stopGate.Set();
            // Only View Report is queued; it answers the run-complete dialog, and the Reports
            // dialog it opens is closed because no answer is left.
            var seen = Dialogs(Resources.ViewReportBtnText).Seen;
            TickUntil(() => !_service.IsAlive && StatusText == Resources.StatusBarReadyWithLocations);
            long after = Directory.GetFiles(_videos).Sum(f => new FileInfo(f).Length);
            Assert.Equal(2, seen.Count);
            // Reclaimed bytes are the drop in the folder's total size, formatted as the
            // run-complete text shows them.
            Assert.Contains(string.Format(Resources.RunCompleteTotalReclaimed, NumUtils.FormatByteSize((before - after).ToString())), seen[0]);
            // Seen entries begin with the form's class name.
            Assert.StartsWith(nameof(ReportsDlg), seen[1]);
        }

        [Fact]
        public void FatalErrorFromTheService_ShowsWarning_EndsAndReportsTheRun()
        {
            // Every licence read throws, so the service fails and the window must report a fatal
            // error.
            StartService(new FailingProduct());
            TickUntil(() => !_service.IsAlive && StatusText == Resources.UnhandledExceptionWarning);
            // The status picture must be the Warning image, compared pixel by pixel.
            Assert.True(SameImage(Resources.Warning, (Bitmap)Field<BarEditItem>("statusBarPic").EditValue));
            Assert.Equal("3", Sql("SELECT job_status FROM Jobs"));
            Assert.Single(Regex.Matches(Log(), "REPORT").Cast<Match>());
            Assert.Null(Sql("SELECT run_id FROM CurrentRun"));
            Assert.Equal(Resources.StartButtonStart, _main.GetStartButtonText());
        }

        /// <summary>
        /// Stop on a paused run: the service is already stopped, so a forced refresh brings the
        /// window to ready and the run-complete dialog.
        /// </summary>
        [Fact]
        public void Stop_WhilePaused_EndsTheRunAndRefreshesTheView()
        {
            StartService(new HeldProduct(1));
            TickUntil(() => _storage.GetProgress()[0] >= 1 && _main.GetStartButtonText() == Resources.StartButtonPause);
            Program.StartClicked();
            TickUntil(() => StatusText == Resources.StatusBarPaused);
            Dialogs(Resources.FinishBtnText, Resources.CloseBtnText);
            Call("AbortClicked");
            Tick();
            Assert.Equal(2, Dialogs().Seen.Count);
            Assert.Equal(Resources.StatusBarReadyWithLocations, StatusText);
            Assert.Equal(Resources.StartButtonStart, _main.GetStartButtonText());
            Assert.Equal("2", Sql("SELECT job_status FROM Jobs"));
        }

        /// <summary>
        /// A licence entered while stopped refreshes the view without a run-complete dialog.
        /// </summary>
        [Fact]
        public void ForceStateRefresh_RefreshesTheStoppedViewWithoutRunCompleteDialog()
        {
            // Blanking the status first means the ready text checked below must come from the
            // refresh.
            _main.SetStatusText("");
            // ForceStateRefresh takes a name and a code, passed by reflection.
            Call("ForceStateRefresh", "name", "code");
            // The tick also creates the dialog answerer, so any dialog the refresh opened would be
            // recorded in Seen.
            Tick();
            Assert.Empty(Dialogs().Seen);
            Assert.Equal(Resources.StatusBarReadyWithLocations, StatusText);
        }

        /// <summary>
        /// The progress text counts the file in hand, and all files once all are done.
        /// </summary>
        [Fact]
        public void RunningText_CountsTheFileInHand_AndNoneFoundYet()
        {
            var viewStates = (ViewControlStates)typeof(Program).GetField("_viewControlStates", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // A run is started straight on the storage, without the service, and OnRunRunning is
            // called by hand.
            var run = _storage.NewRun(new List<Location> { new Location(_videos, null, null, Location.RuleType.Include) }, new NowProvider());
            // With no candidate files yet, the text must read that no files are found.
            viewStates.OnRunRunning();
            Assert.Equal(Resources.NoFilesFoundYet, StatusText);
            // Four candidates of 100 bytes each, 400 in total.
            var files = Directory.GetFiles(_videos).Select(f => new CandidateFile { Path = f, OriginalFileSize = 100 }).ToList();
            _storage.AddScannedFolder(_videos, run.RootFolders.Keys.Single(), files, new Dictionary<string, SharedCS.BaseCounters.IFileCounters>());
            var next = _storage.GetNextCandidateFile();
            // One file finishes at 60 bytes, so 40 are reclaimed.
            _storage.SetCandidateFileProcessedResult(next.ID, 0, 60, new NowProvider());
            viewStates.OnRunRunning();
            // One file done reads as file 2 of 4, the count including the next file, with 40 of
            // 400 bytes.
            Assert.Equal(string.Format(Resources.StatusBarProcessingFiles, 2, Files, "40 bytes", "400 bytes"), StatusText);
            // GetNextCandidateFile returns a file with IsNull set once no candidates are left,
            // which ends the loop.
            for (next = _storage.GetNextCandidateFile(); !next.IsNull; next = _storage.GetNextCandidateFile())
                _storage.SetCandidateFileProcessedResult(next.ID, 0, 60, new NowProvider());
            viewStates.OnRunRunning();
            // With all four done, the count stays at 4 rather than 5, and 4 × 40 gives 160 bytes
            // reclaimed.
            Assert.Equal(string.Format(Resources.StatusBarProcessingFiles, Files, Files, "160 bytes", "400 bytes"), StatusText);
        }

        /// <summary>
        /// Runs the service's classes as its Program.Main joins them, with the given registration,
        /// on a thread of this process; StartService stands in for the service manager's Start.
        /// </summary>
        void StartService(IRegisterProduct product = null)
        {
            // Any state folder left under the temp path for this service name is deleted before
            // each start.
            string state = Path.Combine(Path.GetTempPath(), "ServiceProcessStandIn", ServiceName);
            if (Directory.Exists(state))
                Directory.Delete(state, true);
            var service = new GatedService(_startGate, _stopGate);
            // HeldProduct needs the scanner's presenter to see a stop request, so it gets it here,
            // before the thread starts and its first licence check.
            var scanner = WireService(service, product ?? new LicensedProduct(), new VideoShared.FileCounterGroups(), out _);
            if (product is HeldProduct held)
                held.Presenter = scanner.Presenter;
            // The thread ends, as the service's process would, once the presenter is done with both workers.
            var workersDone = new CountdownEvent(2);
            service.SetBackgroundWorkerOnFinishedHandler((s, e) => workersDone.Signal());
            service.SetBackgroundWorkerAppOnFinishedHandler((s, e) => workersDone.Signal());
            // A background thread, so a stuck service cannot keep the test process alive.
            _service = new Thread(() =>
            {
                // ServiceBase.Run, then up to Bound for both workers to finish; any exception is
                // kept for TickUntil to fail on.
                try { ServiceBase.Run(new ServiceBase[] { service }); workersDone.Wait(Bound); }
                catch (Exception e) { _serviceError = e; }
            }) { IsBackground = true };
            _service.Start();
        }

        /// <summary>
        /// Caption of the window's private status-bar text item.
        /// </summary>
        string StatusText => Field<BarStaticItem>("statusBarStatusText").Caption;

        bool Enabled(string name)
        {
            object item = Field<object>(name);
            // The field may be a WinForms control or a DevExpress bar item; any other type throws
            // on the cast.
            return item is Control control ? control.Enabled : ((BarItem)item).Enabled;
        }

        /// <summary>
        /// Reads a private instance field of the test's MainDlg by reflection.
        /// </summary>
        T Field<T>(string name) => (T)typeof(MainDlg).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_main);

        /// <summary>
        /// Invokes Program's static method of that name, public or not; a missing name gives a
        /// NullReferenceException on the Invoke.
        /// </summary>
        static void Call(string name, params object[] args) =>
            typeof(Program).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, args);

        /// <summary>
        /// The answerer of this thread's dialogs, with more answers queued.
        /// </summary>
        DialogAnswerer Dialogs(params string[] answers)
        {
            // Created on the first call and reused, so answers queued in one call wait for the
            // next dialogs.
            _dialogs = _dialogs ?? new DialogAnswerer();
            foreach (string answer in answers)
                _dialogs.Answers.Enqueue(answer);
            return _dialogs;
        }

        void Tick()
        {
            // The answerer must exist before OnTimer runs, since a tick may open a modal dialog,
            // and its timer keeps firing inside that dialog's message loop.
            Dialogs();
            _status.OnTimer(null, EventArgs.Empty);
        }

        void TickUntil(Func<bool> done)
        {
            // Deadline of Bound; at 20 ms per loop that is about 1500 ticks at most.
            var end = DateTime.Now + Bound;
            // Ticks once before the first check, then again after each failed one.
            for (Tick(); !done(); Tick())
            {
                // A failure on the service thread ends the wait at once instead of at the
                // deadline.
                Assert.Null(_serviceError);
                Assert.True(DateTime.Now < end, "Still waiting; the status bar reads: " + StatusText);
                Thread.Sleep(20);
            }
        }

        string Sql(string sql)
        {
            using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + StorageFactory.DatabasePath))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                // ExecuteScalar gives null when there is no row, so this returns null; a NULL
                // value comes back as an empty string.
                return command.ExecuteScalar()?.ToString();
            }
        }

        static bool SameImage(Bitmap a, Bitmap b) =>
            a.Size == b.Size && Enumerable.Range(0, a.Width * a.Height).All(i => a.GetPixel(i % a.Width, i / a.Width) == b.GetPixel(i % a.Width, i / a.Width));

        /// <summary>
        /// Service1 whose OnStart and OnStop wait for their gates, so the pending states last.
        /// </summary>
        class GatedService : Service1
        {
            readonly ManualResetEventSlim _start, _stop;

            public GatedService(ManualResetEventSlim start, ManualResetEventSlim stop) : base(StorageFactory.StorageType._InMemCollectiveStorage)
            {
                _start = start;
                _stop = stop;
            }

            protected override void OnStart(string[] args)
            {
                // Each gate wait gives up after Bound, and the base call then goes ahead anyway.
                _start.Wait(Bound);
                base.OnStart(args);
            }

            protected override void OnStop()
            {
                _stop.Wait(Bound);
                base.OnStop();
            }
        }

        /// <summary>
        /// A registration whose store fails to read: the service's optimiser worker throws.
        /// </summary>
        class FailingProduct : IRegisterProduct
        {
            /// <summary>
            /// Every read throws, whatever reread says.
            /// </summary>
            public void GetAboutDetails(ref AboutDetails aboutDetails, bool reread) => throw new IOException("The licence store can't be read.");
        }

        /// <summary>
        /// A registration that reads as registered; once the given number of files is compressed,
        /// each licence check waits until the service is asked to stop, so the run can't end by itself.
        /// </summary>
        class HeldProduct : IRegisterProduct
        {
            readonly int _files;
            public IPresenter Presenter;

            public HeldProduct(int files) => _files = files;

            public void GetAboutDetails(ref AboutDetails aboutDetails, bool reread)
            {
                // Waits until fewer than _files files are compressed, a stop is pending, or Bound
                // passes. With _files 1, checks pass at once until a file is compressed and wait
                // after that; the details then come from LicensedProduct.
                SpinWait.SpinUntil(() => Regex.Matches(Log(), "Compressed file").Count < _files || Presenter.IsAppCancellationPending(), Bound);
                new LicensedProduct().GetAboutDetails(ref aboutDetails, reread);
            }
        }

        /// <summary>
        /// Answers the modal dialogs this thread opens, in turn, with the button of the next queued
        /// text, or else closes them, until they close; Seen holds each one's type, title and texts.
        /// </summary>
        sealed class DialogAnswerer : IDisposable
        {
            public readonly List<string> Seen = new List<string>();
            public readonly Queue<string> Answers = new Queue<string>();
            /// <summary>
            /// The answer chosen for each form when it is first seen, kept so later ticks press the
            /// same button while the form stays open.
            /// </summary>
            readonly Dictionary<Form, string> _answered = new Dictionary<Form, string>();
            /// <summary>
            /// A WinForms timer ticks on the thread that created it, and that thread also runs
            /// modal dialogs' loops, so dialogs opened on this thread get answered.
            /// </summary>
            readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };

            public DialogAnswerer()
            {
                _timer.Tick += (s, e) =>
                {
                    // A copy of the list, since clicking or closing changes Application.OpenForms
                    // while it is walked.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        var controls = form.Controls.Cast<Control>().ToList();
                        if (!_answered.TryGetValue(form, out string answer))
                        {
                            // Each Seen entry holds the class name, the caption and each top-level
                            // control's text, joined by " | ".
                            Seen.Add(form.GetType().Name + ": " + form.Text + ": " + string.Join(" | ", controls.Select(c => c.Text)));
                            // With no queued answer the value is null, which matches no button
                            // text, so the form is closed instead.
                            _answered[form] = answer = Answers.Count > 0 ? Answers.Dequeue() : null;
                        }
                        var button = controls.OfType<Button>().FirstOrDefault(b => b.Text == answer);
                        if (button != null)
                            button.PerformClick();
                        else
                            form.Close();
                    }
                };
                _timer.Start();
            }

            public void Dispose() => _timer.Dispose();
        }
    }
}
