using SharedCS.Locations.Model;
using SharedCS.RegistrationEntry.Model;
using SharedCS.Scanner.Model;
using SharedCS.Scanner.View;

namespace SharedCS.Scanner
{
    /// <summary>
    /// Builds the scan presenter over the run storage and the view that owns its two background
    /// workers: the service passes itself as the IService; the dashboard passes no IService, and its
    /// main window (an IScanner that is also an IService) gives the workers.
    /// </summary>
    public class ScannerMVP
    {
        public ScannerMVP(DataStorageCoordinator dataStorageCoordinator, IJobDataAccessor jobDataAccessor, IScanner scanner,
            IStatusView statusView, LocationsModel locationsModel, ICustomFileFilter fileFilter, ICustomCounters customCounters,
            ICustomApplicationProcess process, IService service, bool showReportAndStop, IRegisterProduct registerProduct,
            IReportGenerator reportGenerator)
        {
            DataStorageCoordinator = dataStorageCoordinator;
            JobDataAccessor = jobDataAccessor;
            Presenter = new Presenter(dataStorageCoordinator, jobDataAccessor, scanner, locationsModel, fileFilter, customCounters,
                process, service, showReportAndStop, registerProduct, reportGenerator);
        }

        public Presenter Presenter { get; }
        public DataStorageCoordinator DataStorageCoordinator { get; }
        public IJobDataAccessor JobDataAccessor { get; }
    }
}
