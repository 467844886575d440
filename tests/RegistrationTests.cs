/*
 * Tests for the video dashboard's licensing, meant to show the product stays locked until a key
 * the licence library accepts is stored. DashboardTest runs the real Program.Main, or a dialog's
 * own show call, on the test's thread and drives its dialogs with steps that Windows Forms timers
 * fire inside whatever message loop is running. RegistrationTests drive the unlicensed dashboard
 * through the menus and the About and registration dialogs. They also call Registration directly
 * with a fake licence library and a registry key unique to each test, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SharedCS;
using SharedCS.About;
using SharedCS.LicenceDialog;
using SharedCS.Registration;
using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Presenter;
using SharedCS.Scanner.Model;
using Video;
using VideoShared;
using Xunit;
using Res = SharedCS.Properties.Resources;

namespace Tests
{
    /// <summary>
    /// Runs the dashboard's Program.Main (or another call that shows a dialog) on the test's thread
    /// and drives it from timers: the steps run in turn, each every 50 ms until it returns true, so a
    /// step may block in a dialog it opens while the next ones go on. The program must then end by
    /// itself; once a step throws, or after 30 s, what is still open is closed and the test fails.
    /// </summary>
    public abstract class DashboardTest : TempStorageTest
    {
        /// <summary>
        /// Main and the _mutex field are private statics on Program, so both are reached through
        /// reflection with these flags.
        /// </summary>
        protected const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        protected static void RunMain(params Func<bool>[] steps) => RunMain(new string[0], steps);

        /// <summary>
        /// Main gets the given command-line arguments; the steps then run inside the message loop
        /// it starts.
        /// </summary>
        protected static void RunMain(string[] args, params Func<bool>[] steps)
        {
            try
            {
                Drive(() => typeof(Program).GetMethod("Main", Private).Invoke(null, new object[] { args }), steps);
            }
            finally
            {
                // Main's handlers and its one-copy mutex would outlive it in this process.
                Application.ThreadException -= Program.UnhandledThreadExceptions;
                AppDomain.CurrentDomain.UnhandledException -= Program.UnhandledExceptions;
                // ReleaseMutex succeeds only on the thread that owns the mutex; Main ran on this
                // same thread, so a mutex it took here can be released here.
                var mutex = (Mutex)typeof(Program).GetField("_mutex", Private).GetValue(null);
                mutex.ReleaseMutex();
                mutex.Dispose();
            }
        }

        /// <summary>
        /// start must run a message loop, such as Application.Run or ShowDialog, or the timers
        /// never tick and no step runs.
        /// </summary>
        protected static void Drive(Action start, params Func<bool>[] steps)
        {
            // Index of the step the next tick runs; it only moves forward when a step returns
            // true.
            int next = 0;
            Exception error = null;
            bool ended = false, forced = false;
            var clock = Stopwatch.StartNew();
            var timers = new List<System.Windows.Forms.Timer>();
            // Each tick arms a fresh one-shot timer before running its step, so if the step blocks
            // in a modal dialog, that dialog's loop still fires the next step.
            void Schedule()
            {
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timers.Add(timer);
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    // After a failure or the last step no further timer is armed, and the ticking
                    // stops.
                    if (error != null || next == steps.Length)
                        return;
                    Schedule();
                    // next is advanced before the step runs, so a tick nested inside a blocking
                    // step runs the following step rather than the same one.
                    int i = next++;
                    // A false result puts next back to i, so the timer armed above retries this
                    // step 50 ms later; with steps A, B, where A returns false twice, A runs at
                    // about 50, 100 and 150 ms and B at about 200 ms.
                    try { if (!steps[i]()) next = i; }
                    catch (Exception x) { error = x; }
                };
                timer.Start();
            }
            // The helper's handle is created on the test's thread, which lets the watchdog thread
            // post CloseTop back onto it with BeginInvoke.
            using (var helper = new Control())
            {
                IntPtr handle = helper.Handle;
                // Closes only the top form per call, so a modal dialog ends before its owner; when
                // no form is open it ends the message loop instead.
                void CloseTop()
                {
                    forced = true;
                    var open = Application.OpenForms.Cast<Form>().ToList();
                    if (open.Count > 0) open.Last().Close(); else Application.ExitThread();
                }
                // Runs every 200 ms on a pool thread and keeps posting CloseTop, one form per
                // call, until start returns.
                var watchdog = new System.Threading.Timer(_ =>
                {
                    // Holding the lock while testing ended means no BeginInvoke is posted after
                    // the finally block has marked the run over and the helper is about to be
                    // disposed.
                    lock (timers)
                        if (!ended && (error != null || clock.Elapsed.TotalSeconds > 30)) helper.BeginInvoke(new Action(CloseTop));
                }, null, 200, 200);
                try
                {
                    Schedule();
                    start();
                }
                finally
                {
                    lock (timers) ended = true;
                    watchdog.Dispose();
                    timers.ForEach(t => t.Dispose());
                }
            }
            // A step's exception is rethrown with its original stack trace, so it is what the test
            // reports rather than the forced close.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            // Example: with four steps and next at 2 the message reads "step 3 of 4 not done in 30
            // s". A program that ended by itself passes here, even with steps left.
            Assert.False(forced, next < steps.Length ? $"step {next + 1} of {steps.Length} not done in 30 s" : "the program did not end in 30 s");
        }

        /// <summary>
        /// The visible form of type T opened last, or null.
        /// </summary>
        protected static T Open<T>() where T : Form => Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);

        /// <summary>
        /// A step that waits for a T to be open and then runs act on it.
        /// </summary>
        protected static Func<bool> On<T>(Action<T> act) where T : Form => () =>
        {
            // Looked up again on every tick, so a dialog that opens later is found on a retry.
            T form = Open<T>();
            if (form != null)
                act(form);
            return form != null;
        };

        protected static Func<bool> Close<T>() where T : Form => On<T>(f => f.Close());

        /// <summary>
        /// Always returns true, so it runs exactly once.
        /// </summary>
        protected static Func<bool> Do(Action act) => () => { act(); return true; };

        /// <summary>
        /// Once no dialog is open, closes the main window.
        /// </summary>
        protected static readonly Func<bool> CloseMain = () =>
        {
            // Hidden forms are ignored, so a dialog that is closed but still listed does not hold
            // the main window open.
            bool alone = Application.OpenForms.Cast<Form>().All(f => f is MainDlg || !f.Visible);
            if (alone)
                Open<MainDlg>().Close();
            return alone;
        };

        protected static void Click(Control parent, string name) => Find<Button>(parent, name).PerformClick();

        /// <summary>
        /// An item of the main window's menu, found by the captions a user sees.
        /// </summary>
        protected static ToolStripItem MenuItem(MainDlg main, params string[] captions)
        {
            ToolStripItem item = null;
            // The first caption is searched in the top-level menu, each later one in the previous
            // item's drop-down. Single throws unless exactly one item has that caption.
            foreach (string caption in captions)
                item = (item == null ? main.MainMenuStrip.Items : ((ToolStripMenuItem)item).DropDownItems).Cast<ToolStripItem>().Single(i => i.Text == caption);
            return item;
        }

        protected static void Menu(params string[] captions) => MenuItem(Open<MainDlg>(), captions).PerformClick();
    }

    public class RegistrationTests : DashboardTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own registry key and an
        /// empty fake library.
        /// </summary>
        private readonly TestKeyProduct _product = new TestKeyProduct();
        private readonly Verifier _verifier = new Verifier();

        public override void Dispose()
        {
            // false lets this pass when the test never wrote the key.
            Registry.CurrentUser.DeleteSubKeyTree(_product.SubKey, false);
            base.Dispose();
        }

        /// <summary>
        /// The product's version and editions, with the licence kept under a registry key of the test's own.
        /// </summary>
        private class TestKeyProduct : IProductRegistrationInformationProvider
        {
            /// <summary>
            /// Version and edition checks are passed to the product's real provider; only where the
            /// licence is kept differs.
            /// </summary>
            private readonly ProductRegistrationInformationProvider _real = new ProductRegistrationInformationProvider();
            /// <summary>
            /// A GUID without dashes makes the key unique to this instance.
            /// </summary>
            public readonly string SubKey = @"Software\RegTest" + Guid.NewGuid().ToString("N");
            /// <summary>
            /// Settable, so a test can point the store at a key that cannot be read.
            /// </summary>
            public TestKeyProduct() { LicenceRegistryKey = @"HKEY_CURRENT_USER\" + SubKey + @"\v{0}"; }
            public int ValidProductVersion => _real.ValidProductVersion;
            public bool IsValidProductCode(ProductCode pc) => _real.IsValidProductCode(pc);
            public string LicenceRegistryKey { get; set; }
        }

        /// <summary>
        /// A licence library that knows the keys a test gives it: their version, edition and expiry.
        /// </summary>
        private class Verifier : IRegistrationVerifier
        {
            /// <summary>
            /// Keys are looked up case-sensitively exactly as a test adds them. An unknown key
            /// reads as invalid, not expired, with version and edition 0.
            /// </summary>
            public readonly Dictionary<string, (int Version, ProductCode Code, bool Expired)> Keys = new Dictionary<string, (int, ProductCode, bool)>();
            public int ProductVersionForKeyDelegate(string key) => Keys.TryGetValue(key, out var k) ? k.Version : 0;
            public int ProductCodeForKeyDelegate(string key) => Keys.TryGetValue(key, out var k) ? (int)k.Code : 0;
            public bool IsValidDelegate(string key) => Keys.ContainsKey(key);
            public bool IsExpiredDelegate(string key) => Keys.TryGetValue(key, out var k) && k.Expired;
            /// <summary>
            /// Always the same date, whatever the key.
            /// </summary>
            public string ExpiryDateDelegate(string key) => "2020-01-31";
        }

        /// <summary>
        /// A new instance shares only the product and the fake library with earlier ones, so a name
        /// it reports must have come back through the registry key.
        /// </summary>
        private Registration Registration() => new Registration(_product, _verifier, new RegistrationPersistence(_product));

        private static AboutDetails Details(Registration registration)
        {
            AboutDetails details = null;
            // The call fills details through the ref argument.
            registration.GetAboutDetails(ref details, true);
            return details;
        }

        /// <summary>
        /// Types a name and code into the registration dialog and clicks OK; the dialog must stay
        /// open with a warning, which is returned.
        /// </summary>
        private static string Ok(EnterRegistrationDlg dlg, string name, string code)
        {
            Find<TextBox>(dlg, "companyNameTextEdit").Text = name;
            Find<TextBox>(dlg, "registrationCodeTextEdit").Text = code;
            Click(dlg, "okButton");
            // The dialog must stay visible with its warning shown; a dialog that closed on OK
            // fails here.
            Assert.True(dlg.Visible && Find<Label>(dlg, "warningLabel").Visible);
            return Find<Label>(dlg, "warningLabel").Text;
        }

        [Fact]
        public void MainWindowOpensAboutOnShownWhileUnlicensed()
        {
            // The About dialog is waited for first, and the main window must already be open when
            // it appears.
            RunMain(On<AboutDlg>(about => { Assert.True(Open<MainDlg>() != null); about.Close(); }), CloseMain);
        }

        [Fact]
        public void HelpAboutShowsTitleVersionCopyrightAndNotRegistered()
        {
            Version v = typeof(Program).Assembly.GetName().Version;
            // The first step closes the About dialog that opens by itself while unlicensed; only
            // then can the menu be used.
            RunMain(Close<AboutDlg>(), Do(() => Menu("Help", "About...")), On<AboutDlg>(about =>
            {
                Assert.Equal(new[] { Video.Properties.Resources.ProductTitle, string.Format(Res.AboutVersion, $"{v.Major}.{v.Minor}.{v.Build}"),
                        Video.Properties.Resources.ProductCopyright, Res.AboutNotRegistered },
                    new[] { "titleLabel", "versionLabel", "copyrightLabel", "registrationLabel" }.Select(n => Find<Label>(about, n).Text));
                about.Close();
            }), CloseMain);
        }

        [Fact]
        public void AboutButtonsOpenRegistrationAndLicenceDialogs()
        {
            // Closing the registration dialog also closes the About dialog that opened it, so
            // About must be opened again from the menu before the licence button can be used.
            RunMain(On<AboutDlg>(about => Click(about, "enterCodeButton")), Close<EnterRegistrationDlg>(),
                Do(() => Menu("Help", "About...")), On<AboutDlg>(about => Click(about, "licenceButton")), On<LicenceDlg>(licence =>
                {
                    Assert.Equal(Video.Properties.Resources.VideoLicenceDialogTitle, licence.Text);
                    Assert.NotEmpty(Find<RichTextBox>(licence, "licenceText").Text.Trim());
                    licence.Close();
                }), CloseMain);
        }

        [Fact]
        public void HelpRegisterOpensRegistrationDialog()
        {
            RunMain(Close<AboutDlg>(), Do(() => Menu("Help", "Register...")), Close<EnterRegistrationDlg>(), CloseMain);
        }

        [Fact]
        public void OkWithoutNameOrCodeWarnsAndKeepsDialogOpen()
        {
            RunMain(Close<AboutDlg>(), Do(() => Menu("Help", "Register...")), On<EnterRegistrationDlg>(dlg =>
            {
                // A name of only spaces counts as missing, and the name is checked before the
                // code.
                Assert.Equal(Res.RegistrationNameMissing, Ok(dlg, " ", "ABCD-1234"));
                Assert.Equal(Res.RegistrationCodeMissing, Ok(dlg, "Ann", ""));
                dlg.Close();
            }), CloseMain);
        }

        [Fact]
        public void OkWithAnyCodeIsRefusedByTheLicenceLibrary()
        {
            RunMain(Close<AboutDlg>(), Do(() => Menu("Help", "Register...")), On<EnterRegistrationDlg>(dlg =>
            {
                // Main uses the real licence library, which refuses this code.
                Assert.Equal(Res.RegistrationCodeInvalid, Ok(dlg, "Ann", "ABCD-1234-EFGH-5678"));
                dlg.Close();
            }), CloseMain);
        }

        [Fact]
        public void CancelClosesRegistrationDialog()
        {
            // This step stays false until the dialog is gone, so a Cancel that leaves the dialog
            // open stops the test in this step.
            RunMain(Close<AboutDlg>(), Do(() => Menu("Help", "Register...")), On<EnterRegistrationDlg>(dlg => Click(dlg, "cancelButton")),
                () => Open<EnterRegistrationDlg>() == null, CloseMain);
        }

        [Fact]
        public void StartOpensAboutInsteadOfStartingTheService()
        {
            // A new ServiceController is made for each call, so the status is read fresh each
            // time.
            ServiceControllerStatus Status() => new Video.ServiceController().ServiceControllerStatus;
            Assert.Equal(ServiceControllerStatus.Stopped, Status());
            // StartClicked blocks in the About dialog it opens; the nested timer then runs the
            // next step, which checks the service is still stopped.
            RunMain(Close<AboutDlg>(), Do(Program.StartClicked), On<AboutDlg>(about =>
            {
                Assert.Equal(ServiceControllerStatus.Stopped, Status());
                about.Close();
            }), CloseMain);
        }

        [Fact]
        public void ProcessVideoStopsBeforeTheFirstFileWhileUnlicensed()
        {
            var counters = new FileCounterGroups();
            var cfa = new StorageFactory().CreateStorage(StorageFactory.StorageType.MEMDB, counters);
            var dsc = new DataStorageCoordinator(cfa, cfa);
            // One run over the test folder, holding one 10-byte candidate file.
            var run = dsc.NewRun(new List<Location> { new Location { Path = Folder, Rule = Location.RuleType.Include } }, new NowProvider());
            dsc.AddScannedFolder(Folder, run.RootFolders.Keys.Single(), new List<CandidateFile> { new CandidateFile { Path = Folder + "/a.mp4", OriginalFileSize = 10 } },
                new Dictionary<string, SharedCS.BaseCounters.IFileCounters>());
            // The product's registration as Program joins it, with a stored key the licence library judges.
            var product = new ProductRegistrationInformationProvider();
            // The edition and version rules are the product's real ones and the library is the
            // real one, but the key is stored under the test's own registry key.
            var registration = new Registration(product, new RegistrationVerifier(), new RegistrationPersistence(_product));
            // The same code the real library refuses in the dialog test above.
            new RegistrationPersistence(_product).Write("Ann", "ABCD-1234-EFGH-5678");
            var process = new ProcessVideo(new RegistrySettings(product.ValidProductVersion));
            process.Init(null, dsc, new JobDataAccessor(cfa.DBConnection, counters), counters, registration);

            process.DoCustomProcess();

            using (var cmd = cfa.DBConnection.Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT process_status FROM CandidateFileVector";
                // The scalar is unboxed as a long, so the enum is widened to compare; NotProcessed
                // means the file was left before processing.
                Assert.Equal((long)SharedCS.Scanner.MachineOptStatus.NotProcessed, (long)cmd.ExecuteScalar());
            }
        }

        [Fact]
        public void StoredAcceptedKeyReadsAsRegistered()
        {
            _verifier.Keys["GOOD"] = (_product.ValidProductVersion, ProductCode.VideoPro, false);

            // The key is accepted only because its version matches the product and VideoPro is an
            // edition the real provider accepts.
            Assert.Equal(RegStatus.Registered, Registration().Register("Ann", "GOOD"));

            // A fresh Registration reads the stored name back, not the instance that registered.
            AboutDetails details = Details(Registration());
            Assert.Equal((RegStatus.Registered, true, false, "Ann"), (details.RegistrationStatus, details.IsRegistered, details.IsExpired, details.Name));
        }

        [Fact]
        public void RefusedOrExpiredKeyIsNotStored()
        {
            int version = _product.ValidProductVersion;
            _verifier.Keys["OLD"] = (version - 1, ProductCode.VideoPro, false);
            // Edition code 3 is refused by the real product rules.
            _verifier.Keys["OTHER"] = (version, (ProductCode)3, false);
            _verifier.Keys["LATE"] = (version, ProductCode.VideoFull, true);

            // Each key goes to a new Registration. Only the expired key reports Expired; an
            // unknown key, an old version and a foreign edition all report Invalid.
            Assert.Equal(new[] { RegStatus.Invalid, RegStatus.Invalid, RegStatus.Invalid, RegStatus.Expired },
                new[] { "UNKNOWN", "OLD", "OTHER", "LATE" }.Select(key => Registration().Register("Ann", key)).ToArray());

            // None of the four keys were stored, so nothing is registered.
            AboutDetails details = Details(Registration());
            Assert.Equal((RegStatus.None, false), (details.RegistrationStatus, details.IsRegistered));
        }

        [Fact]
        public void StoredKeyIsJudgedAgainOnEachRead()
        {
            _verifier.Keys["GOOD"] = (_product.ValidProductVersion, ProductCode.VideoFull, false);
            Registration registration = Registration();
            registration.Register("Ann", "GOOD");

            // The same key is now marked expired; reading again must ask the library rather than
            // reuse the earlier answer.
            _verifier.Keys["GOOD"] = (_product.ValidProductVersion, ProductCode.VideoFull, true);
            AboutDetails expired = null;
            registration.GetAboutDetails(ref expired, false);
            _verifier.Keys.Clear();
            AboutDetails refused = Details(registration);

            // An expired key still counts as registered, but is flagged as expired.
            Assert.Equal((RegStatus.Expired, true, true), (expired.RegistrationStatus, expired.IsRegistered, expired.IsExpired));
            Assert.Equal((RegStatus.Invalid, false), (refused.RegistrationStatus, refused.IsRegistered));
        }

        [Fact]
        public void UnreadableStoreReadsAsReadError()
        {
            // HKEY_NOWHERE is no registry root, so reading the store fails.
            _product.LicenceRegistryKey = @"HKEY_NOWHERE\Software\v{0}";

            AboutDetails details = Details(Registration());

            Assert.Equal((RegStatus.ReadError, false), (details.RegistrationStatus, details.IsRegistered));
        }

        [Fact]
        public void RegistrationDialogWarnsOfExpiredCodeAndStoresAcceptedOne()
        {
            _verifier.Keys["LATE"] = (_product.ValidProductVersion, ProductCode.VideoPro, true);
            _verifier.Keys["GOOD"] = (_product.ValidProductVersion, ProductCode.VideoPro, false);
            Registration registration = Registration();
            var accessor = new ResourceAccessor();
            using (var main = new MainDlg(accessor, registration))
            using (var dlg = new EnterRegistrationDlg(accessor))
            {
                // Wired by hand as the dashboard would: OK goes to the presenter, and a completed
                // registration hides the main menu's Register item.
                var presenter = new EnterRegistration(dlg, registration, accessor);
                dlg.OkClicked += presenter.OnDoRegistration;
                presenter.DoRegistrationComplete += main.HideRegisterMenuItemIfRegistered;
                // Nothing here closes the dialog, so an accepted code must close it for the test
                // to pass within 30 s.
                Drive(presenter.OnEnterRegistrationCode, On<EnterRegistrationDlg>(d =>
                {
                    // The library holds "LATE" in upper case, so this warning shows only if the
                    // code typed in lower case is upper-cased before the check.
                    Assert.Equal(Res.RegistrationCodeExpired, Ok(d, "Ann", "late"));
                    // Spaces around the code and lower case must both be removed to match "GOOD".
                    Find<TextBox>(d, "registrationCodeTextEdit").Text = " good ";
                    Click(d, "okButton");
                }));

                // Read through a new Registration, so the name must be in the registry key.
                Assert.Equal("Ann", Details(Registration()).Name);
                // The menu item is hidden once the presenter reports completion.
                Assert.False(MenuItem(main, "Help", "Register...").Available);
            }
        }

        [Fact]
        public void AboutOfRegisteredProductShowsTheNameAndOffersANewKey()
        {
            _verifier.Keys["GOOD"] = (_product.ValidProductVersion, ProductCode.VideoPro, false);
            Registration registration = Registration();
            registration.Register("Ann", "GOOD");
            // No step closes this dialog, so it must close after the new-key click for Drive to
            // return.
            var about = new AboutMVPDelegate(registration, new ResourceAccessor(), "Video", false, "1.0.0", "(c)", false);
            bool newKey = false;
            about.EnterNewKeyClicked += () => newKey = true;

            Drive(about.OnAbout, On<AboutDlg>(dlg =>
            {
                Assert.Equal(string.Format(Res.AboutRegisteredTo, "Ann"), Find<Label>(dlg, "registrationLabel").Text);
                Click(dlg, "enterNewKeyButton");
            }));

            // The click must also raise EnterNewKeyClicked.
            Assert.True(newKey);
        }
    }
}
