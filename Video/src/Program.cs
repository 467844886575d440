/*
 * Starts the video desktop application. It allows only one instance, logs the environment, and
 * picks a storage model and a video processor from the command line. It then builds the
 * registration, locations, reports, preferences and scanner models and presenters, wires their
 * events to the main dialog, and runs that dialog. In service mode the Start button starts or
 * stops a Windows service, and ServiceStatus events drive the view states. A confirmed stop runs a
 * fixed chain of handlers: stop, end the run, generate the report, clear the data. All shared
 * state lives in static fields set by Main, so every handler assumes Main has already built them.
 */
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using SharedCS;
using SharedCS.About;
using SharedCS.Configuration;
using SharedCS.Locations.Model;
using SharedCS.Locations.Presenter;
using SharedCS.Registration;
using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Presenter;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Video.Model;
using Video.Presenter;
using VideoShared;

namespace Video
{
    static class Program
    {
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int state);
        /// <summary>
        /// One-shot flag. While it is true, the next ShowRunCompleteView call only clears it and
        /// does not show the view. Main sets it when no run is in progress at startup, and
        /// ForceStateRefresh sets it after a registration attempt.
        /// </summary>
        private static bool _suppressRunCompleteView = false;
        private static MainDlg _mainDlg;
        private static LocationsMVPDelegate _locMVP;
        private static SettingsProfilesAccessor _settingsProfAccessor;
        private static FileTypesProfilesAccessor _fileTypesProfAccessor;
        private static PersistLocations _persistLocs;
        private static LocationsModel _locsModel;
        private static Locations _locsPres;
        private static ServiceController _svcController;
        private static ScannerMVP _scannerMVP;
        /// <summary>
        /// Starts as DB in Main and may be changed by the first command-line argument. StartClicked
        /// passes the locations to the service as JSON only when this is not DB.
        /// </summary>
        private static SharedCS.Scanner.Model.StorageFactory.StorageType _storageTypeTrait;
        private static SharedCS.FileTypes.FileTypesMVPDelegate _prefsMVP;
        private static EnterRegistrationDlg _enterRegistrationDlg;
        private static Registration _iRegisterProductModel;
        private static ViewControlStates _viewControlStates;
        private static ServiceStatus _serviceStatus;
        /// <summary>
        /// Set to true in Main. It picks service-controlled runs, with ServiceStatus and
        /// ViewControlStates, over driving the scanner presenter directly.
        /// </summary>
        private static bool _useServiceTrait;
        private static StopConfirmation _stopConfirmationPresenter;
        private static RunComplete _runCompleteReportPresenter;
        private static DataStorageCoordinator _dataStorageCoordinator;
        private static IJobDataAccessor _jobDataAccessor;
        private static ReportsDlg _reportsDlg;
        private static Video.Presenter.Reports _reportsPresenter;
        private static ReportGenerator _reportGenerator;
        /// <summary>
        /// Kept in a static field and passed to GC.KeepAlive after Application.Run, so the named
        /// mutex stays owned while the main dialog runs.
        /// </summary>
        private static Mutex _mutex;
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Add the event handler for handling UI thread exceptions to the event.
            Application.ThreadException += new ThreadExceptionEventHandler(UnhandledThreadExceptions);

            // Set the unhandled exception mode to force all Windows Forms errors to go through
            // our handler.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // Add the event handler for handling non-UI thread exceptions to the event.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptions);

            // With initialOwner true, createdMutex comes back true only in the process that
            // created the named mutex. Any later instance gets false and takes the branch below.
            bool createdMutex = true;
            _mutex = new Mutex(true, "NXPowerLite Video", out createdMutex);
            if (!createdMutex)
            {
                Process currentProcess = Process.GetCurrentProcess();
                // Candidates are processes with the same name. A match also needs a different Id
                // and the same main module path, so this process and same-named programs elsewhere
                // are skipped.
                Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
                foreach (Process process in processes)
                {
                    // Null when the module cannot be read, and such processes are never activated.
                    ProcessModule thisMainModule = GetMainModule(process);
                    if (process.Id != currentProcess.Id && thisMainModule != null && thisMainModule.FileName == currentProcess.MainModule.FileName)
                    {
                        // Shows the other instance's main window with state value 5, then tries to
                        // bring it to the front. If SetForegroundWindow fails, the already-in-use
                        // message is shown.
                        ShowWindow(process.MainWindowHandle, 5);
                        if (!SetForegroundWindow(process.MainWindowHandle))
                        {
                            // The user interface is not just inactive but has been terminated or hung and cannot be recovered.
                            ShowStartupErrorAlreadyInUse();
                        }
                    }
                }

                // A second instance always exits here, whether or not it managed to activate the
                // first one.
                return;
            }
            {
                ResourceAccessor resourceAccessor = new ResourceAccessor();
                NXLogger.LogInfo("Starting up");

                Assembly exeAssembly = Assembly.GetExecutingAssembly();
                // The product version comes from the version resource of the running executable
                // file, not from the assembly version used for the About box.
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(exeAssembly.Location);
                string NXPVideoVersion = fvi.ProductVersion;
                NXLogger.LogInfo($"Version: {NXPVideoVersion}");

                bool is64BitOS = Os64BitUtils.IsOS64Bit();
                string bitsOS = is64BitOS ? "64-Bit" : "32-Bit";
                NXLogger.LogInfo($"Platform Info: {Environment.OSVersion.VersionString}");
                NXLogger.LogInfo($"Platform Info: The Operating System is {bitsOS}");

                string clr = Environment.Version.ToString();
                NXLogger.LogInfo($"Common Language Runtime: {clr}");

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Defaults are database storage, service mode and real video processing. Only the
                // parsing below can change the storage type and the processor.
                _storageTypeTrait = SharedCS.Scanner.Model.StorageFactory.StorageType.DB;
                _useServiceTrait = true;
                bool useProcessVideo = true;
                // With two arguments, args[0] picks the storage type and args[1] containing "-d"
                // picks the dummy processor. The checks use substrings, and the combined test
                // comes first: "memdb" contains both "mem" and "db" and gives MEMDB, where it
                // would otherwise match the "mem" branch.
                if (args.Count() == 2)
                {
                    if (args[1].Contains("-d"))
                    {
                        useProcessVideo = false;
                    }
                    if (args[0].Contains("mem") && args[0].Contains("db"))
                    {
                        _storageTypeTrait = SharedCS.Scanner.Model.StorageFactory.StorageType.MEMDB;
                    }
                    else if (args[0].Contains("mem"))
                    {
                        _storageTypeTrait = SharedCS.Scanner.Model.StorageFactory.StorageType.MEM;
                    }
                    else if (args[0].Contains("db"))
                    {
                        _storageTypeTrait = SharedCS.Scanner.Model.StorageFactory.StorageType.DB;
                    }
                }
                // With one argument, only one of storage type, "-d" or help can take effect,
                // because the branches are exclusive. For example, "-d" contains neither "mem" nor
                // "db", so it reaches the dummy branch. Any other argument count keeps the
                // defaults.
                if (args.Count() == 1)
                {
                    if (args[0].Contains("mem") && args[0].Contains("db"))
                    {
                        _storageTypeTrait = SharedCS.Scanner.Model.StorageFactory.StorageType.MEMDB;
                    }
                    else if (args[0].Contains("mem"))
                    {
                        _storageTypeTrait = SharedCS.Scanner.Model.StorageFactory.StorageType.MEM;
                    }
                    else if (args[0].Contains("db"))
                    {
                        _storageTypeTrait = SharedCS.Scanner.Model.StorageFactory.StorageType.DB;
                    }
                    else if (args[0].Contains("-d"))
                    {
                        useProcessVideo = false;
                    }
                    else if (args[0].Contains("-h") || args[0].Contains("--help"))
                    {
                        string helpText = "Usage: NXPVideoDashboard.exe [ -h | --help ] to see this usage message\n" +
                                          "NXPVideoDashboard.exe -d\nto replace video processing with dummy\n" +
                                          "NXPVideoDashboard.exe [ mem | db | memdb ] [-d]\nto determine the storage model that NXPVideoDashboard.exe will use\n" +
                                          "  mem: in memory storage\n  membd: in memory database storage\n  bd: database storage\n-d: use a dummy process\n";
                        MessageBox.Show(helpText, "Video Help");
                        // Help returns before any model or dialog is built.
                        return;
                    }
                }
                try
                {
                    VideoFileFilter videoFileFilter = null;
                    FileCounterGroups fileCounterGroups = new FileCounterGroups();
                    StorageFactory storageFactory = new StorageFactory();
                    // A single storage object fills both constructor slots of the coordinator. Its
                    // DBConnection is then shared by the job data accessor, the reports list and
                    // the reports presenter. fileCounterGroups is shared with the storage, the job
                    // accessor and the scanner.
                    IStorageCandidateFileAccessor cfa = storageFactory.CreateStorage(_storageTypeTrait, fileCounterGroups);
                    _dataStorageCoordinator = new DataStorageCoordinator(cfa, cfa);
                    _jobDataAccessor = new JobDataAccessor(cfa.DBConnection, fileCounterGroups);

                    ProductRegistrationInformationProvider regProdInfoProv = new ProductRegistrationInformationProvider();
                    RegistrationVerifier regPassVerifer = new RegistrationVerifier();
                    RegistrationPersistence regPersRegStatService = new RegistrationPersistence(regProdInfoProv);
                    // regProdInfoProv is kept because its ValidProductVersion later keys the
                    // registry settings for the real video processor.
                    _iRegisterProductModel = new Registration(regProdInfoProv, regPassVerifer, regPersRegStatService);
                    
                    _mainDlg = new MainDlg(resourceAccessor, _iRegisterProductModel);

                    _settingsProfAccessor = new SettingsProfilesAccessor();
                    _fileTypesProfAccessor = new FileTypesProfilesAccessor();
                    _persistLocs = new PersistLocations(_dataStorageCoordinator);
                    _locsModel = new LocationsModel(_persistLocs, _settingsProfAccessor, _fileTypesProfAccessor, _mainDlg);
                    _locMVP = new LocationsMVPDelegate(_locsModel);
                    // The location buttons and drops go to the delegate, which changes
                    // LocationsModel. The model's LocationsChanged event then reaches the
                    // presenter, and in service mode the view states as well.
                    _mainDlg.AddLocationBtnClicked += _locMVP.OnAddLocation;
                    _mainDlg.AddSubFolderRuleBtnClicked += _locMVP.OnAddSubFolderRule;
                    _mainDlg.AddMultipleFoldersMenuClicked += _locMVP.OnAddMultipleFolders;
                    _mainDlg.AddMultipleFoldersDropped += _locMVP.OnAddMultipleFoldersDropped;

                    _locsPres = new Locations(_mainDlg, _locsModel);
                    _locsModel.LocationsChanged += _locsPres.OnLocationsChanged;
                    _mainDlg.LocationSelected += _locsPres.OnLocationSelected;
                    if (_useServiceTrait)
                    {
                        // Built only in service mode. The service branch below, AbortService and
                        // FatalErrorHandler all call into it.
                        _viewControlStates = new ViewControlStates(_mainDlg, _mainDlg, _iRegisterProductModel, _dataStorageCoordinator);
                        _locsModel.LocationsChanged += _viewControlStates.OnLocationsChanged;
                        _locsPres.StateNotifications.SinglePathIsSelectedWhichIsRootPathWithSubfolders += _viewControlStates.OnSingleSelection;
                    }
                    // Runs after the LocationsChanged subscribers are attached, so any change
                    // event raised while loading reaches them.
                    _locsModel.InitialiseLocations();

                    _reportsDlg = new ReportsDlg(resourceAccessor);
                    ReportsListAccessor reportsListAccessor = new ReportsListAccessor(cfa.DBConnection);
                    _reportsPresenter = new Video.Presenter.Reports(_reportsDlg, reportsListAccessor, cfa.DBConnection);
                    _mainDlg.ReportsClicked += _reportsPresenter.OnShowDialog;
                    _reportsDlg.ReportsSelectedIndexChanged += _reportsPresenter.OnSelectedReportChanged;
                    _reportsDlg.ExportReport += _reportsPresenter.OnExportReport;
                    _reportsDlg.ExportAllReports += _reportsPresenter.OnExportAllReports;

                    //
                    // File Types
                    //
                    PreferencesDlg prefsDlg = new PreferencesDlg();
                    Settings settingsPresenter = new Settings(prefsDlg, _dataStorageCoordinator);
                    prefsDlg.OKButtonHandler += settingsPresenter.UpdateSettings;
                    SharedCS.FileTypes.FileTypesModel fileTypesModel = new SharedCS.FileTypes.FileTypesModel();
                    List<SharedCS.FileTypes.Model.FileTypeCategoryItem> categories = new List<SharedCS.FileTypes.Model.FileTypeCategoryItem> {
                        new SharedCS.FileTypes.Model.FileTypeCategoryItem(SharedCS.Properties.Resources.FileTypesMP4, SharedCS.FileTypes.Model.FileTypeCategory.MP4, false),
                        new SharedCS.FileTypes.Model.FileTypeCategoryItem(SharedCS.Properties.Resources.FileTypesMOV, SharedCS.FileTypes.Model.FileTypeCategory.MOV, false)
                    };
                    SharedCS.FileTypes.IFileTypesValuesMutable fileTypesVals = _dataStorageCoordinator;
                    // Seeds the file type selection only when nothing is stored yet: mp4 and m4v
                    // under MP4, and mov under MOV. Later starts keep whatever the user saved.
                    if (fileTypesVals.SelectedFileExtensions.Count == 0)
                    {
                        List<SharedCS.FileTypes.ExtensionType> extTypes = new List<SharedCS.FileTypes.ExtensionType>
                        {
                            new SharedCS.FileTypes.ExtensionType(SharedCS.FileTypes.Model.FileTypeCategory.MP4, "mp4"),
                            new SharedCS.FileTypes.ExtensionType(SharedCS.FileTypes.Model.FileTypeCategory.MP4, "m4v"),
                            new SharedCS.FileTypes.ExtensionType(SharedCS.FileTypes.Model.FileTypeCategory.MOV, "mov")
                        };
                        fileTypesVals.SelectedFileExtensions = extTypes;
                    }
                    // The job event names are written once. Each start after that only checks that
                    // they exist.
                    if (_jobDataAccessor.IsJobEventNamesSetup() == false)
                    {
                        _jobDataAccessor.SetUpJobEventNames();
                    }
                    SharedCS.FileTypes.PersistentGlobalFileTypes persistentGlobalUserFileTypes = new SharedCS.FileTypes.PersistentGlobalFileTypes(fileTypesModel, fileTypesVals);

                    _prefsMVP = new SharedCS.FileTypes.FileTypesMVPDelegate(prefsDlg, fileTypesModel, persistentGlobalUserFileTypes, categories);
                    // Both handlers run in subscription order when preferences are opened: the
                    // settings presenter first, then the file types delegate, which share the same
                    // PreferencesDlg.
                    _mainDlg.LaunchPreferencesDlgClicked += settingsPresenter.OnShowDialog;
                    _mainDlg.LaunchPreferencesDlgClicked += _prefsMVP.OnShowDialog;
                    fileTypesModel.FileTypesProfilesChanged += persistentGlobalUserFileTypes.OnUpdatePersistedFileTypes;

                    _enterRegistrationDlg = new EnterRegistrationDlg(resourceAccessor);
                    EnterRegistration regPresenter = new EnterRegistration(_enterRegistrationDlg, _iRegisterProductModel, resourceAccessor);
                    _enterRegistrationDlg.OkClicked += regPresenter.OnDoRegistration;
                    // Handlers run in subscription order, so ForceStateRefresh follows the
                    // registration attempt made by regPresenter.
                    _enterRegistrationDlg.OkClicked += ForceStateRefresh;
                    _mainDlg.RegisterMenuClicked += regPresenter.OnEnterRegistrationCode;
                    regPresenter.DoRegistrationComplete += _mainDlg.HideRegisterMenuItemIfRegistered;

                    string productTitle = Properties.Resources.ProductTitle;
                    string copyrightNotice = Properties.Resources.ProductCopyright;
                    string separator = ".";
                    var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString();
                    version += separator;
                    version += System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString();
                    version += separator;
                    version += System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build.ToString();

                    AboutMVPDelegate aboutPres = new AboutMVPDelegate(_iRegisterProductModel, resourceAccessor, productTitle, false, version, copyrightNotice, false);
                    _mainDlg.AboutMenuClicked += aboutPres.OnAbout;
                    // Both About buttons open the same registration-entry flow.
                    aboutPres.EnterNewKeyClicked += regPresenter.OnEnterRegistrationCode;
                    aboutPres.EnterCodeClicked += regPresenter.OnEnterRegistrationCode;
                    SharedCS.LicenceDialog.LicenceDialogMVP licenceMVP = new SharedCS.LicenceDialog.LicenceDialogMVP(new VideoLicenceProvider(), resourceAccessor, null);
                    aboutPres.ShowLicenceButtonClicked += licenceMVP.OnShowLicence;

                    // Create and set ICustomApplicationProcess process;
                    ICustomApplicationProcess process = null;
                    // The "-d" switch swaps the registry-configured ProcessVideo for DummyProcess.
                    // Both are handed to the scanner through the same interface.
                    if (useProcessVideo == true)
                    {
                        IRegistrySettings vidReg = new RegistrySettings(regProdInfoProv.ValidProductVersion);
                        process = new ProcessVideo(vidReg);
                    }
                    else
                    {
                        process = new DummyProcess();
                    }

                    _reportGenerator = new ReportGenerator(_dataStorageCoordinator);

                    _stopConfirmationPresenter = new StopConfirmation(_mainDlg);
                    // A confirmed stop runs these handlers in order: stop the scanner or service,
                    // end the run as aborted, generate the report, then clear the coordinator.
                    // Clear must stay after Generate, or the report would be built from storage
                    // that has already been emptied.
                    _stopConfirmationPresenter.StopConfirmedClicked += StopConfirmed;
                    _stopConfirmationPresenter.StopConfirmedClicked += EndRun;
                    _stopConfirmationPresenter.StopConfirmedClicked += _reportGenerator.Generate;
                    _stopConfirmationPresenter.StopConfirmedClicked += _dataStorageCoordinator.Clear;

                    _runCompleteReportPresenter = new RunComplete(_mainDlg);
                    _runCompleteReportPresenter.ViewReportClicked += _reportsPresenter.OnShowDialog;

                    // The file filter passed here is null.
                    _scannerMVP = new ScannerMVP(_dataStorageCoordinator, _jobDataAccessor, _mainDlg, _mainDlg, _locsModel, videoFileFilter, fileCounterGroups, process, null, 
                        _useServiceTrait, _iRegisterProductModel, _reportGenerator);
                    // Without the service, Start goes straight to the scanner presenter. Abort
                    // goes through the stop confirmation in both modes.
                    if (_useServiceTrait == false)
                    {
                        _mainDlg.StartBtnClicked += _scannerMVP.Presenter.OnStart;
                        _mainDlg.ScanAborted += AbortClicked;
                    }
                    else
                    {
                        _svcController = new ServiceController();
                        _mainDlg.StartBtnClicked += StartClicked;
                        _mainDlg.ScanAborted += AbortClicked;

                        _serviceStatus = new ServiceStatus(_svcController, _mainDlg, _scannerMVP.DataStorageCoordinator, _iRegisterProductModel);
                        // When no run is in progress at startup, the view is set to stopped. The
                        // first run-complete view that follows is suppressed.
                        if (!_serviceStatus.InMidRun)
                        {
                            _viewControlStates.OnRunStopped();
                            _suppressRunCompleteView = true;
                        }
                        // Every status event updates the view states first. Fatal errors then also
                        // run FatalErrorHandler, and both stop and abort show the run-complete
                        // view.
                        _serviceStatus.FatalError += _viewControlStates.OnFatalError;
                        _serviceStatus.FatalError += FatalErrorHandler;
                        _serviceStatus.RunAborted += _viewControlStates.OnRunStopped;
                        _serviceStatus.RunAborted += ShowRunCompleteView;
                        _serviceStatus.RunAborting += _viewControlStates.OnRunStopping;
                        _serviceStatus.RunStopped += _viewControlStates.OnRunStopped;
                        _serviceStatus.RunStopped += ShowRunCompleteView;
                        _serviceStatus.RunStopping += _viewControlStates.OnRunStopping;
                        _serviceStatus.RunStarted += _viewControlStates.OnRunStarted;
                        _serviceStatus.RunStarting += _viewControlStates.OnRunStarting;
                        _serviceStatus.RunPaused += _viewControlStates.OnRunPaused;
                        _serviceStatus.RunPausing += _viewControlStates.OnRunPausing;
                        _serviceStatus.RunResuming += _viewControlStates.OnRunResuming;
                        _serviceStatus.RunRunning += _viewControlStates.OnRunRunning;
                    }
                   
                    _mainDlg.RemoveLocationBtnClicked += _locsPres.OnRemoveSelectedLocations;

                    // Blocks until the main dialog closes. The mutex is only released when the
                    // process ends after this.
                    Application.Run(_mainDlg);
                    GC.KeepAlive(_mutex);
                }
                catch (Exception e)
                {
                    // Any exception while building or running the main dialog is logged as fatal
                    // and shown in the error dialog. Main then returns and the process ends.
                    string errorMessage = "Unhandled Exception: Application failed to start: " + e.ToString();
                    NXLogger.LogFatal(errorMessage);
                    FatalErrorMessageDlg(e, Properties.Resources.FatalErrorMessageContentStartError);
                }
            }
        }

        /// <summary>
        /// Toggles the service. When it is Stopped, a valid licence starts it and an invalid one
        /// opens the About dialog. When it is Running, a Stop job event is recorded and the service
        /// is stopped. Pending states and a missing controller do nothing.
        /// </summary>
        public static void StartClicked()
        {
            ServiceControllerStatus status = ServiceControllerStatus.Stopped;
            if (_svcController != null)
            {
                status = _svcController.ServiceControllerStatus;
            }
            string jsonString = null;
            if (StorageFactory.StorageType.DB != _storageTypeTrait)
            {
                List<Location> locations = _locsModel.GetLocations();
                jsonString = JsonConvert.SerializeObject(locations, Formatting.None);
            }
            // For DB storage the service starts with no arguments. Otherwise the current locations
            // are serialized to one JSON string and passed as the only start argument.
            string[] args = jsonString == null ? new string[0] : new string[] { jsonString };
            if (_svcController != null)
            {
                if (status == ServiceControllerStatus.Stopped)
                {
                    if (IsLicenceValid())
                    {
                        _svcController.StartService(args);
                    }
                    else
                    {
                        _mainDlg.ShowAboutDlg();
                    }
                }
                else if (status == ServiceControllerStatus.Running)
                {
                    NowProvider now = new NowProvider();
                    _scannerMVP.JobDataAccessor.SetJobEvent(JobEventNames.JobEventName.Stop.ToString(), now);
                    _svcController.StopService(false, false);
                }
            }
        }

        /// <summary>
        /// Second handler in the confirmed-stop chain, after StopConfirmed and before the report is
        /// generated.
        /// </summary>
        private static void EndRun()
        {
            NowProvider now = new NowProvider();
            // A run that ends through a confirmed stop is ended as aborted. The fatal-error path
            // ends it as failed.
            _jobDataAccessor.EndRun(now, (ulong)JobStatus.Jobstatus_Aborted); // This is needed to update within db the endtime and runner.
        }

        /// <summary>
        /// Reads the progress totals as a list indexed by InfoTypes. The list must be long enough
        /// for those indexes, or indexing throws.
        /// </summary>
        private static void ShowRunCompleteView()
        {
            List<ulong> progress = _dataStorageCoordinator.GetProgress();
            _ = progress.ToArray()[(int)InfoTypes.EXTENSIONSIZE];
            _ = progress.ToArray()[(int)InfoTypes.MP4SEGMENTSSAVE];
            // The RESULTSSIZE entry is the value handed to the run-complete view.
            ulong reclaim = progress.ToArray()[(int)InfoTypes.RESULTSSIZE];

            // When the one-shot flag is set, this call only resets it, so just the next stop or
            // abort notification is swallowed.
            if (_suppressRunCompleteView == false)
            {
                _runCompleteReportPresenter.OnShowRunCompleteView(reclaim);
            }
            else
            {
                _suppressRunCompleteView = false;
            }
        }

        private static bool IsLicenceValid()
        {
            // det starts as a new object, but GetAboutDetails takes it by ref and may replace it,
            // so it is still checked for null.
            AboutDetails det = new AboutDetails();
            _iRegisterProductModel.GetAboutDetails(ref det);
            bool valid = true;
            // A licence is invalid if the details are missing, the status is None, the product is
            // not registered, or it is registered but expired. An invalid licence is written to
            // both the log and the event log.
            if ((det == null) ||
                (det.RegistrationStatus == RegStatus.None) ||
                (!det.IsRegistered) ||
                (det.IsRegistered && det.IsExpired))
            {
                string message = "Service not started as not registered or licence has expired.";
                NXLogger.LogInfo(message);
                NXEventLogger.LogDetectFatal(message);
                valid = false;
            }
            return valid;
        }

        private static void AbortClicked()
        {
            // Only asks for confirmation. The real stop work runs from the StopConfirmedClicked
            // handlers once the user confirms.
            _stopConfirmationPresenter.OnShowStopConfirmationView();
        }

        public static void StopConfirmed()
        {
            // The busy states of both background workers are read from the main dialog. Only the
            // in-process scanner path uses them.
            bool isScanWorkerBusy = _mainDlg.IsBackgroundWorkerScanBusy();
            bool isAppWorkerBusy = _mainDlg.IsBackgroundWorkerAppBusy();
            if (_useServiceTrait == false)
            {
                _scannerMVP.Presenter.OnAborted(isScanWorkerBusy, isAppWorkerBusy);
            }
            else
            {
                Program.AbortService(isScanWorkerBusy, isAppWorkerBusy);
            }
        }

        /// <summary>
        /// Always records an Abort job event and sets Aborting first, then acts on the service
        /// state. Running stops the service. StopPending only moves the view to stopping. Stopped
        /// moves the view to stopped, forces a status refresh and clears Aborting. Any other state
        /// leaves only the event and the flag.
        /// </summary>
        public static void AbortService(bool isScanWorkerBusy, bool isAppWorkerBusy)
        {
            NXLogger.LogInfo("Run canceled");
            NowProvider now = new NowProvider();
            _scannerMVP.JobDataAccessor.SetJobEvent(JobEventNames.JobEventName.Abort.ToString(), now);
            ServiceControllerStatus status = ServiceControllerStatus.Stopped;
            _serviceStatus.Aborting = true;
            if (_svcController != null)
            {
                status = _svcController.ServiceControllerStatus;
                if (status == ServiceControllerStatus.Running)
                {
                    _svcController.StopService(false, false);
                }
                else if (status == ServiceControllerStatus.StopPending)
                {
                    _viewControlStates.OnRunStopping();
                }
                else if(status == ServiceControllerStatus.Stopped)
                {
                    _viewControlStates.OnRunStopped();
                    _serviceStatus.ForceRefresh();
                    _serviceStatus.Aborting = false;
                }
            }
        }

        private static string GetAssemblyAttribute<T>(Func<T, string> value) where T : Attribute
        {
            // Attribute.GetCustomAttribute returns null when the assembly lacks the attribute, so
            // the selector must accept null.
            T attribute = (T)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T));
            return value.Invoke(attribute);
        }
        /// <summary>
        /// The name and code arguments are not used. The signature only has to match the OkClicked
        /// event.
        /// </summary>
        private static void ForceStateRefresh(string name, string code)
        {
            _suppressRunCompleteView = true;
            _serviceStatus.ForceRefresh();
        }

        /// <summary>
        /// This event handler deals with a fatal error reported for the run.
        /// </summary>
        public static void FatalErrorHandler()
        {
            // The run is ended only when candidate files remain unprocessed. The failed status,
            // report and data reset run just in that case, while the view is always updated.
            if (!_dataStorageCoordinator.AreAllCandidateFilesProcessed())
            {
                // Log the error.
                string messageStr = "Fatal error occurred in run.";
                NXLogger.LogFatal(messageStr);

                // Abort.
                NXLogger.LogInfo("Run error");
                NowProvider now = new NowProvider();
                _scannerMVP.JobDataAccessor.SetJobEvent(JobEventNames.JobEventName.Abort.ToString(), now);

                // End run in database. A run that ends in error is ended as failed, so it can be
                // told apart from one stopped by the user.
                _jobDataAccessor.EndRun(now, (ulong)JobStatus.Jobstatus_Failed);

                // Run has ended.
                // Generate report.
                // Reset App database.
                _reportGenerator.Generate();
                // Clearing comes after Generate for the same reason as in the confirmed-stop
                // chain.
                _dataStorageCoordinator.Clear();
            }

            // Update Dlg according to run status.
            _viewControlStates.OnFatalError();
        }

        /// <summary>
        /// This event handler deals with all unhandled exceptions.
        /// </summary>
        public static void UnhandledExceptions(object sender, UnhandledExceptionEventArgs e)
        {
            // Log the unhandled exception before we exit.
            string message = "Unhandled Exception: " + e.ExceptionObject.ToString();
            // Raised for exceptions on any thread that nothing else caught. The process exits
            // after the error dialog closes.
            NXLogger.LogFatal(message);

            FatalErrorMessageDlg((Exception)e.ExceptionObject, Properties.Resources.FatalErrorMessageContentUnhandledError);

            Application.Exit();
        }

        /// <summary>
        /// This event handler deals with all unhandled thread exceptions.
        /// </summary>
        public static void UnhandledThreadExceptions(object sender, ThreadExceptionEventArgs e)
        {
            // Log the unhandled thread exception before we exit.
            string message = "Unhandled Thread Exception: " + e.Exception.ToString();
            // Receives UI-thread exceptions because Main sets
            // UnhandledExceptionMode.CatchException. This handler then exits the application.
            NXLogger.LogFatal(message);

            FatalErrorMessageDlg(e.Exception, Properties.Resources.FatalErrorMessageContentUnhandledThreadError);

            Application.Exit();
        }

        public static void SetJobUnhandledError(Exception ex)
        {
            string errorMessage = ex.ToString();
            NowProvider now = new NowProvider();
            // Stores the full exception text with the current time as the job's unhandled error.
            _jobDataAccessor.SetJobUnhandledError(now, errorMessage);
        }

        public static void FatalErrorMessageDlg(Exception ex, string fatalErrorMsgContent)
        {
            ResourceAccessor resAccessor = new ResourceAccessor();
            string title = Properties.Resources.FatalErrorMessageTitle;
            Bitmap fatalImage = Properties.Resources.Warning;
            string header = Properties.Resources.FatalErrorMessageHeader;
            // fatalErrorMsgContent is a format string whose first placeholder takes the full
            // exception text, stack trace included.
            string content = string.Format(fatalErrorMsgContent, ex.ToString());
            string closeButtonText = Properties.Resources.FatalErrorMessageButton1;
            ErrorDlg errorDlg = new ErrorDlg(title, header, content, closeButtonText, fatalImage, resAccessor);
            // The dialog is modal, so callers such as the unhandled-exception handlers only exit
            // after the user closes it.
            errorDlg.ShowDialog();
        }

        private static ProcessModule GetMainModule(Process p)
        {
            try
            {
                // Reading MainModule throws for processes this one cannot inspect.
                return p.MainModule;
            }
            catch (Exception)
            {
                // Wrong bitness, most probably
                return null;
            }
        }

        private static void ShowStartupErrorAlreadyInUse()
        {
            // Called once for each matching instance that could not be brought to the front.
            XtraMessageBox.Show(Properties.Resources.UIAlreadyInUse, Properties.Resources.VideoTitleString);
        }
    }
}
