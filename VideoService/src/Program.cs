/*
 * Builds the objects for a Windows service and runs it. One in-memory storage accessor and one set
 * of file counters are shared by the data storage coordinator, the job data accessor, the
 * locations model and the report generator. These parts, plus the registration and process
 * objects, are given to ScannerMVP. Service1 serves as several of its views, so the presenter is
 * handed back to Service1 before ServiceBase.Run calls OnStart. Exceptions are logged, and
 * unhandled ones are recorded against the job before the service is stopped.
 */
using System;
using System.ServiceProcess;
using VideoShared;
using VideoService;
using SharedCS.Scanner.Model;
using SharedCS;
using SharedCS.Registration;
using SharedCS.Scanner;
using SharedCS.Scanner.View;
using static SharedCS.Scanner.Model.StorageFactory;
using SharedCS.Locations.Model;
using SharedCS.RegistrationEntry.Model;

namespace VideoService
{
    static class Program
    {
        static SharedCS.Locations.Model.LocationsModel   _locsModel;
        static VideoShared.PersistLocations        _persistLocs;
        static SharedCS.Scanner.Model.DataStorageCoordinator _dataStorageCoordinator;
        /// <summary>
        /// Held in static fields so that ServiceUnhandledExceptions, which has no other route to
        /// them, can write the job's final state.
        /// </summary>
        static IJobDataAccessor                _jobDataAccessor;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
		{
			try
			{
				// Subscribed before any construction so that exceptions escaping from any thread
				// during setup or later service work reach the handler.
				AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ServiceUnhandledExceptions);

                VideoFileFilter customFilter = null;

                // Also passed to Service1, where this in-memory type makes OnStart ignore its
                // start arguments.
                StorageType storageType = StorageType._InMemCollectiveStorage;
                FileCounterGroups counters = new FileCounterGroups();
                StorageFactory factory = new StorageFactory();
                SharedCS.Scanner.Model.IStorageCandidateFileAccessor storageAccessor = factory.CreateStorage(storageType, counters);
                // The single accessor is passed for both constructor parameters, so both roles
                // work on the same store.
                _dataStorageCoordinator = new SharedCS.Scanner.Model.DataStorageCoordinator(storageAccessor, storageAccessor);
                // Shares the storage's own DBConnection and the same counters, so job records and
                // file counts stay in one place.
                _jobDataAccessor = new JobDataAccessor(storageAccessor.DBConnection, counters);

                _persistLocs = new PersistLocations( _dataStorageCoordinator );
                _locsModel    = new LocationsModel(_persistLocs, null, null, null );

                ProductRegistrationInformationProvider productInformation = new ProductRegistrationInformationProvider();
				IRegistrationVerifier verifier                             = new RegistrationVerifier();
                IRegistrationPersistence persister                         = new RegistrationPersistence( productInformation );

				IRegistration registration                                 = new Registration( productInformation, verifier, persister );
                IRegistrySettings    registrySettings                      = new RegistrySettings( productInformation.ValidProductVersion );
                ICustomApplicationProcess process                          = new VideoShared.ProcessVideo( registrySettings );

                // service1 fills three view roles in ScannerMVP, and the presenter is wired back
                // with SetPresenter once ScannerMVP exists.
                Service1 service1 = new Service1(storageType);
                bool showReportAndStop = true;
                SharedCS.IReportGenerator reportGenerator = new ReportGenerator(_dataStorageCoordinator);

                ScannerMVP scannerMVP  = new ScannerMVP( _dataStorageCoordinator, _jobDataAccessor, service1, service1, _locsModel, customFilter, counters, process, 
                    service1, showReportAndStop, (IRegisterProduct)registration, reportGenerator );

                service1.SetPresenter(scannerMVP.Presenter);

				ServiceBase[] ServicesToRun = new ServiceBase[] 
					{ 
                        service1
					};

				// Blocks until the service stops, so the unsubscribe below runs only after
				// shutdown.
				ServiceBase.Run(ServicesToRun);

				AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(ServiceUnhandledExceptions);
			}
			catch (Exception e)
			{

				// Catches failures in construction and in Run, and writes them to both the log and
				// the event log.
				string strExcep = "Service Unhandled Exception: Service Faied to Start: " + e.ToString();
				NXLogger.LogFatal(strExcep);
				NXEventLogger.LogStopFatal(strExcep);
			}

		}

        public static void ServiceUnhandledExceptions(object sender, UnhandledExceptionEventArgs e)
        {
            string strExcep = "Service Unhandled Exception: " + e.ExceptionObject.ToString();
            NXLogger.LogFatal( strExcep );
            NXEventLogger.LogStopFatal(strExcep);

            NowProvider now = new NowProvider();
            string error = e.ExceptionObject.ToString();

            // Both job entries use the same NowProvider, so the finished event and the error
            // record share one timestamp source.
            _jobDataAccessor.SetJobEvent(JobEventNames.JobEventName.Finished.ToString(), now);
            _jobDataAccessor.SetJobUnhandledError( now, error );

            // Stop the service
            ServiceController ctl = new ServiceController("NXPowerLite Video");
            // Stops the service by the same name that InitializeComponent gives ServiceName.
            ctl.Stop();
        }
	}

}
