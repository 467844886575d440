using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SharedCS;
using SharedCS.Locations.Model;
using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Model;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;
using Video.Model;
using VideoShared;
using Xunit;
using static SharedCS.Scanner.Model.StorageFactory;

// The storage folder is one static setting, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Points the database and the log at a new temporary folder for each test.
    /// </summary>
    public abstract class TempStorageTest : IDisposable
    {
        protected readonly string Folder;

        protected TempStorageTest()
        {
            Folder = Path.Combine(Path.GetTempPath(), "video-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            StorageFactory.DataFolder = Folder;
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Makes a small video with ffmpeg; with a high crf, one the optimiser can't make smaller.
        /// </summary>
        protected static string MakeVideo(string path, int seconds = 2, int crf = 5)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var p = Process.Start(new ProcessStartInfo("ffmpeg",
                $"-loglevel error -y -f lavfi -i testsrc=duration={seconds}:size=320x240:rate=25 -c:v libx264 -crf {crf} \"{path}\"")
                { UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            return path;
        }

        /// <summary>
        /// The log from the given offset; the service may still be writing to it.
        /// </summary>
        protected static string Log(long from = 0)
        {
            using (var stream = new FileStream(NXLogger.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                stream.Seek(from, SeekOrigin.Begin);
                return reader.ReadToEnd();
            }
        }

        protected static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();
    }

    /// <summary>
    /// Runs in the test assembly's folder, where ProcessVideo and VideoFileFilter find the
    /// optimiser stand-in by bare name.
    /// </summary>
    public abstract class ServiceTest : TempStorageTest
    {
        readonly string _directory = Environment.CurrentDirectory;

        protected ServiceTest()
        {
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(ServiceTest).Assembly.Location);
        }

        public override void Dispose()
        {
            Environment.CurrentDirectory = _directory;
            base.Dispose();
        }

        /// <summary>
        /// The scan presenter as the service's Program joins it to the given service, with the given
        /// licence and filter, on in-memory storage.
        /// </summary>
        protected static ScannerMVP WireService(VideoService.Service1 service, IRegisterProduct product, FileCounterGroups counters,
            out DBConnection db, ICustomFileFilter filter = null)
        {
            var cfa = new StorageFactory().CreateStorage(StorageType._InMemCollectiveStorage, counters);
            var dsc = new DataStorageCoordinator(cfa, cfa);
            var process = new ProcessVideo(new RegistrySettings(new ProductRegistrationInformationProvider().ValidProductVersion));
            var mvp = new ScannerMVP(dsc, new JobDataAccessor(cfa.DBConnection, counters), service, service,
                new LocationsModel(new PersistLocations(dsc), null, null, null), filter, counters, process, service, true,
                product, new ReportGenerator(dsc));
            service.SetPresenter(mvp.Presenter);
            db = cfa.DBConnection;
            return mvp;
        }
    }

    /// <summary>
    /// A test's own product registration that reads as registered: tests start behind the licence
    /// check with it.
    /// </summary>
    public class LicensedProduct : IRegisterProduct
    {
        public void GetAboutDetails(ref AboutDetails aboutDetails, bool reread)
        {
            aboutDetails = new AboutDetails { IsRegistered = true, RegistrationStatus = RegStatus.Registered };
        }
    }
}
