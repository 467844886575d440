using System;
using System.Diagnostics;
using System.IO;
using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Model;
using SharedCS.Scanner.Model;
using Xunit;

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
