using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using SharedCS.BaseCounters;
using SharedCS.Locations.Model;
using SharedCS.NETSystemWrappers;
using SharedCS.RegistrationEntry.Model;
using SharedCS.Scanner.Model;
using SharedCS.Scanner.View;

namespace SharedCS.Scanner
{
    /// <summary>
    /// Runs a scan on the view's two background workers: the scan worker records the candidate
    /// files of the run's folders one folder at a time, and the app worker runs the application
    /// process, which takes them one by one. The run lives in the database, so a start after a stop
    /// resumes it.
    /// </summary>
    public class Presenter : IPresenter
    {
        private readonly DataStorageCoordinator _dataStorageCoordinator;
        private readonly IJobDataAccessor _jobDataAccessor;
        private readonly LocationsModel _locationsModel;
        private readonly ICustomFileFilter _fileFilter;
        private readonly ICustomCounters _customCounters;
        private readonly ICustomApplicationProcess _process;
        private readonly IService _service;
        private readonly IService _workers;
        private readonly bool _showReportAndStop;
        private readonly IRegisterProduct _registerProduct;
        private readonly IReportGenerator _reportGenerator;
        private List<Location> _locations;
        private ScanRun _run;
        private volatile bool _stopRequested;
        private int _busyWorkers;

        public Presenter(DataStorageCoordinator dataStorageCoordinator, IJobDataAccessor jobDataAccessor, IScanner scanner,
            LocationsModel locationsModel, ICustomFileFilter fileFilter, ICustomCounters customCounters,
            ICustomApplicationProcess process, IService service, bool showReportAndStop, IRegisterProduct registerProduct,
            IReportGenerator reportGenerator)
        {
            _dataStorageCoordinator = dataStorageCoordinator;
            _jobDataAccessor = jobDataAccessor;
            _locationsModel = locationsModel;
            _fileFilter = fileFilter;
            _customCounters = customCounters;
            _process = process;
            _service = service;
            _workers = service ?? (IService)scanner;
            _showReportAndStop = showReportAndStop;
            _registerProduct = registerProduct;
            _reportGenerator = reportGenerator;

            scanner?.CreateBackgroundWorker();
            _workers.SetBackgroundWorkerScanCancellation(true);
            _workers.SetBackgroundWorkerAppCancellation(true);
            _workers.SetBackgroundWorkerOnStartHandler(OnScan);
            _workers.SetBackgroundWorkerOnFinishedHandler(OnWorkerFinished);
            _workers.SetBackgroundWorkerAppOnStartHandler(OnProcess);
            _workers.SetBackgroundWorkerAppOnFinishedHandler(OnWorkerFinished);
        }

        /// <summary>
        /// Released after each folder that gave candidates, when the scan finishes, and on a stop,
        /// so the application process waiting for candidates wakes.
        /// </summary>
        public Semaphore AppSemaphore { get; private set; } = new Semaphore(0, int.MaxValue);

        public bool IsAppCancellationPending() => _workers.IsBackgroundWorkerAppCancellationPending();

        public bool IsScanCancellationPending() => _workers.IsBackgroundWorkerScanCancellationPending();

        /// <summary>
        /// The locations (Include and Exclude rules) of the next new run, in place of the
        /// LocationsModel's.
        /// </summary>
        public void SetLocations(List<Location> locations)
        {
            _locations = locations;
        }

        /// <summary>
        /// Resumes the current run if it can go on, else starts a new one of the locations, and
        /// starts both workers. Does nothing while a worker is busy.
        /// </summary>
        public void OnStart()
        {
            if (_workers.IsBackgroundWorkerScanBusy() || _workers.IsBackgroundWorkerAppBusy())
            {
                return;
            }
            var now = new NowProvider();
            _run = _dataStorageCoordinator.GetResumableRun();
            bool resume = _run != null;
            if (!resume)
            {
                _run = _dataStorageCoordinator.NewRun(_locations ?? _locationsModel.GetLocations(), now);
            }
            var startEvent = resume ? JobEventNames.JobEventName.Resume : JobEventNames.JobEventName.Start;
            _jobDataAccessor.SetJobEvent(startEvent.ToString(), now);
            NXLogger.LogInfo(string.Format("Run {0} {1}", _run.Id, resume ? "resumed" : "started"));

            _stopRequested = false;
            _busyWorkers = 2;
            AppSemaphore = new Semaphore(0, int.MaxValue);
            _process.Init(this, _dataStorageCoordinator, _jobDataAccessor, _customCounters, _registerProduct);
            _workers.RunBackgroundWorkerASync();
            _workers.RunBackgroundWorkerAppASync();
        }

        /// <summary>
        /// Cancels both workers; the work not done stays in the database for the next start.
        /// </summary>
        public void OnStopService()
        {
            NXLogger.LogInfo("Run stopping");
            OnAborted(true, true);
        }

        public void OnAborted(bool scanWorkerBusy, bool appWorkerBusy)
        {
            _stopRequested = true;
            if (scanWorkerBusy)
            {
                _workers.StopBackgroundWorkerScan();
            }
            if (appWorkerBusy)
            {
                _workers.StopBackgroundWorkerApp();
            }
            AppSemaphore.Release();
        }

        private void OnScan(object sender, DoWorkEventArgs e)
        {
            if (_dataStorageCoordinator.IsScanFinished(false))
            {
                return;
            }
            var scanned = _dataStorageCoordinator.GetScannedFolders();
            foreach (var root in _run.RootFolders)
            {
                var folders = new Stack<string>();
                folders.Push(root.Value);
                while (folders.Count > 0)
                {
                    string folder = folders.Pop();
                    if (IsScanCancellationPending())
                    {
                        e.Cancel = true;
                        return;
                    }
                    if (_run.ExcludedFolders.Any(excluded => LocationsModel.SamePath(excluded, folder)))
                    {
                        continue;
                    }
                    try
                    {
                        foreach (var sub in Directory.GetDirectories(folder))
                        {
                            if ((File.GetAttributes(sub) & FileAttributes.ReparsePoint) == 0)
                            {
                                folders.Push(sub);
                            }
                        }
                        if (!scanned.Contains(folder) && !ScanFolder(root.Key, folder))
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        NXLogger.LogError(string.Format("Folder not scanned: {0}: {1}", folder, ex.Message));
                    }
                }
            }
            _dataStorageCoordinator.SetScanFinished();
            NXLogger.LogDebug("Scan finished");
            AppSemaphore.Release();
        }

        /// <summary>
        /// Records one folder's files: a file of a selected extension (read-only only when the run
        /// allows) that the file filter, if any, passes (1) is a candidate; the others count under
        /// All, and those the filter refused also under the filter's group. False when cancelled.
        /// </summary>
        private bool ScanFolder(long rootFolderId, string folder)
        {
            var candidates = new List<CandidateFile>();
            var nonCandidates = new Dictionary<string, IFileCounters>();
            void Count(string type, ulong size)
            {
                if (!nonCandidates.TryGetValue(type, out var counter))
                {
                    nonCandidates[type] = counter = new FileCounters(type);
                }
                counter.UpdateFileCount(1);
                counter.UpdateFileSize(size);
            }

            foreach (var path in Directory.GetFiles(folder))
            {
                if (IsScanCancellationPending())
                {
                    return false;
                }
                var info = new FileInfo(path);
                ulong size = (ulong)info.Length;
                bool selected = _run.Extensions.Contains(info.Extension.TrimStart('.').ToLowerInvariant())
                    && (_run.IncludeReadOnlyFiles || !info.IsReadOnly);
                long status = !selected ? 0 : _fileFilter?.FilterStatus(new NXFileInfo(path)) ?? 1;
                if (status == 1)
                {
                    candidates.Add(new CandidateFile { Path = path, OriginalFileSize = size });
                    continue;
                }
                Count(FileCounterGroups.Groups.All.ToString(), size);
                if (selected)
                {
                    Count(_customCounters.GetName(status, false, true), size);
                }
            }
            _dataStorageCoordinator.AddScannedFolder(folder, rootFolderId, candidates, nonCandidates);
            if (candidates.Count > 0)
            {
                AppSemaphore.Release();
            }
            return true;
        }

        private void OnProcess(object sender, DoWorkEventArgs e)
        {
            _process.DoCustomProcess();
            e.Cancel = IsAppCancellationPending();
        }

        /// <summary>
        /// When both workers are done: a run not stopped whose files are all processed ends as a
        /// success and gets its report; then with showReportAndStop the service is asked to stop. A
        /// worker's error is stored against the run and stops the other worker.
        /// </summary>
        private void OnWorkerFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                NXLogger.LogFatal("Unhandled exception in a scan worker: " + e.Error);
                var errorTime = new NowProvider();
                _jobDataAccessor.SetJobEvent(JobEventNames.JobEventName.Finished.ToString(), errorTime);
                _jobDataAccessor.SetJobUnhandledError(errorTime, e.Error.ToString());
                OnAborted(true, true);
            }
            if (Interlocked.Decrement(ref _busyWorkers) > 0)
            {
                return;
            }
            if (!_stopRequested && _dataStorageCoordinator.AreAllCandidateFilesProcessed())
            {
                var now = new NowProvider();
                _jobDataAccessor.SetJobEvent(JobEventNames.JobEventName.Finished.ToString(), now);
                _jobDataAccessor.EndRun(now, (ulong)JobStatus.Jobstatus_Success);
                NXLogger.LogInfo(string.Format("Run {0} finished", _run.Id));
                _reportGenerator?.Generate();
            }
            if (_showReportAndStop)
            {
                _service?.Stop();
            }
        }
    }
}
