/*
 * Drives the dashboard's folder list and preferences through their real forms, then checks the
 * presenters and model that decide which folders and rules are accepted. Dashboard wires a main
 * window, a LocationsModel and their presenters over one DB storage and shows the window. Modal
 * lets a test act inside a dialog that is shown modally, and the reflection helpers reach private
 * menu items and handlers. Saved data outlives a Dashboard, so a test can dispose one and open a
 * second, or open the storage as the service does with ServiceStorage, and read back what was
 * kept. Every folder comes from Dir, under the base class's Folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using SharedCS;
using SharedCS.FileTypes;
using SharedCS.FileTypes.Model;
using SharedCS.Locations.Model;
using SharedCS.Locations.Presenter;
using SharedCS.Locations.View;
using SharedCS.Scanner.Model;
using Video;
using VideoShared;
using Xunit;
using SettingsPresenter = Video.Presenter.Settings;

namespace Tests
{
    /// <summary>
    /// The folder list and preferences jobs of the dashboard, then the rules they rest on.
    /// </summary>
    public class LocationsTests : TempStorageTest
    {
        /// <summary>
        /// Non-public instance members: the private menu fields, the BarItem's View field and the
        /// form event handlers that ClickMenu, Call and SetCheck reach.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// The menu entry and the Add button open the same dialog. A folder that is already listed
        /// keeps Save disabled and shows the warning, and cancelling leaves the list at one entry.
        /// </summary>
        [Fact]
        public void AddFolderFromMenuListsIt_AddButtonOnTheSameFolderWarnsAndDisablesOk()
        {
            string dir = Dir("videos");
            using (var app = new Dashboard())
            {
                Modal<AddFolderDlg>(() => ClickMenu(app.Main, "addFolderMenuItem"), d =>
                {
                    d.SelectFolderPath(dir);
                    Assert.True(Find<Control>(d, "saveLocationButton").Enabled);
                    d.AcceptButton.PerformClick();
                });
                Assert.Equal(new[] { dir }, Listed(app.Main));

                Modal<AddFolderDlg>(() => Find<Button>(app.Main, "addFolderButton").PerformClick(), d =>
                {
                    d.SelectFolderPath(dir);
                    Assert.False(Find<Control>(d, "saveLocationButton").Enabled);
                    Assert.True(Find<Control>(d, "warningLabel").Visible);
                    d.CancelButton.PerformClick();
                });
                Assert.Equal(new[] { dir }, Listed(app.Main));
            }
        }

        /// <summary>
        /// A text holding only a blank line and a missing folder leaves OK disabled. Once real
        /// folders are typed, padded with spaces and mixed with blank and missing lines, OK is
        /// enabled, and only a and b are listed, trimmed and in the order typed.
        /// </summary>
        [Fact]
        public void AddMultipleFoldersAddsTheFolderLinesAndSkipsBlankAndWrongOnes()
        {
            string a = Dir("a"), b = Dir("b");
            using (var app = new Dashboard())
            {
                Modal<AddMultipleFoldersDlg>(() => ClickMenu(app.Main, "addMultipleFoldersMenuItem"), d =>
                {
                    var memo = Find<Control>(d, "memoEditLocations");
                    var ok = Find<Button>(d, "okBtn");
                    memo.Text = "\n/no/such/folder\n";
                    Assert.False(ok.Enabled);
                    memo.Text = $"  {a}  \n\n/no/such/folder\n{b}\n";
                    Assert.True(ok.Enabled);
                    ok.PerformClick();
                });
                Assert.Equal(new[] { a, b }, Listed(app.Main));
            }
        }

        /// <summary>
        /// The private drag handlers are called by reflection with DragEventArgs built by hand, so
        /// no real drag takes place. DragEnter must answer Copy, and dropping a, a file and b lists
        /// only the two folders.
        /// </summary>
        [Fact]
        public void FoldersDroppedOnTheWindowAreListedAndFilesAreNot()
        {
            string a = Dir("a"), b = Dir("b"), file = Path.Combine(Folder, "clip.mp4");
            File.WriteAllText(file, "");
            using (var app = new Dashboard())
            {
                var data = new DataObject(DataFormats.FileDrop, new[] { a, file, b });
                var enter = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                Assert.True(app.Main.AllowDrop);
                Call(app.Main, "MainDlg_DragEnter", app.Main, enter);
                Assert.Equal(DragDropEffects.Copy, enter.Effect);
                Call(app.Main, "MainDlg_DragDrop", app.Main, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
                Assert.Equal(new[] { a, b }, Listed(app.Main));
            }
        }

        /// <summary>
        /// The root holds a and b. The rule dialog opens with a folder already chosen, so Save is
        /// enabled, and accepting excludes a, which is shown indented under the root.
        /// </summary>
        [Fact]
        public void AddRuleOnTheSelectedRootExcludesItsFirstSubfolder()
        {
            string root = Dir("root"), sub = Dir("root/a");
            Dir("root/b");
            using (var app = new Dashboard())
            {
                app.Model.AddLocations(new[] { root });
                Tree(app.Main).SelectedNode = Tree(app.Main).Nodes[0];
                Modal<AddSubFolderRuleDlg>(() => Find<Button>(app.Main, "buttonAddRule").PerformClick(), d =>
                {
                    Assert.True(Find<Control>(d, "saveLocationButton").Enabled);
                    d.AcceptButton.PerformClick();
                });
                Assert.Equal(new[] { root, "  " + sub }, Listed(app.Main));
            }
        }

        [Fact]
        public void RemoveTakesTheSelectedRuleOrTheSelectedRootWithItsRules()
        {
            string a = Dir("a"), a1 = Dir("a/1"), b = Dir("b"), b1 = Dir("b/1");
            using (var app = new Dashboard())
            {
                app.Model.AddLocations(new[] { a, b });
                app.Model.AddExcludeRule(a1);
                app.Model.AddExcludeRule(b1);
                var tree = Tree(app.Main);
                var remove = Find<Button>(app.Main, "removeFolderButton");

                // Nodes[0].Nodes[0] is the rule a/1, so only that rule goes, and b keeps its own
                // rule.
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                remove.PerformClick();
                Assert.Equal(new[] { a, b, "  " + b1 }, Listed(app.Main));

                // Nodes[1] is root b. Removing it also drops b/1 from the model, not only from the
                // tree, as GetExcludedLocations shows.
                tree.SelectedNode = tree.Nodes[1];
                remove.PerformClick();
                Assert.Equal(new[] { a }, Listed(app.Main));
                Assert.Empty(app.Model.GetExcludedLocations());
            }
        }

        [Fact]
        public void TheFolderListSurvivesARestartAndTheServiceReadsIt()
        {
            string a = Dir("a"), a1 = Dir("a/1");
            using (var app = new Dashboard())
            {
                app.Model.AddLocations(new[] { a });
                app.Model.AddExcludeRule(a1);
            }
            using (var app = new Dashboard())
            {
                Assert.Equal(new[] { a, "  " + a1 }, Listed(app.Main));
            }
            var service = ServiceStorage();
            // Opened as the service opens it, with null accessors and no window. The root comes
            // back with the rule Include and the subfolder with Exclude.
            var locations = new LocationsModel(new PersistLocations(service), null, null, null).GetLocations();
            Assert.Equal(new[] { "Include " + a, "Exclude " + a1 }, locations.Select(l => l.Rule + " " + l.Path));
        }

        [Fact]
        public void PreferencesOkKeepsTheChoicesCancelDropsThemAndTheServiceReadsThem()
        {
            using (var app = new Dashboard())
            {
                Action<PreferencesDlg> showsSaved = d =>
                {
                    var tree = Find<TreeList>(d, "fileTypesTree");
                    Assert.True(tree.Nodes[0].Nodes.Cast<TreeNode>().All(n => n.Checked));
                    Assert.False(tree.Nodes[1].Nodes[0].Checked);
                    Assert.True(d.ExcludeReadOnlyFiles);
                    Assert.Equal(1, d.getPerformanceIndex());
                };
                Modal<PreferencesDlg>(() => ClickMenu(app.Main, "preferencesMenuItem"), d =>
                {
                    var tree = Find<TreeList>(d, "fileTypesTree");
                    // These are the defaults on a fresh storage: the Dashboard seeded mp4, m4v and
                    // mov, so the MOV entry starts checked, and read-only files are not excluded.
                    Assert.True(tree.Nodes[1].Nodes[0].Checked);
                    Assert.False(d.ExcludeReadOnlyFiles);
                    SetCheck(d, tree.Nodes[1].Nodes[0], false);
                    d.ExcludeReadOnlyFiles = true;
                    d.setPerformanceIndex(1);
                    // OK saves three choices: MOV off, read-only files excluded and performance
                    // index 1.
                    d.AcceptButton.PerformClick();
                });
                Modal<PreferencesDlg>(() => ClickMenu(app.Main, "preferencesMenuItem"), d =>
                {
                    showsSaved(d);
                    var tree = Find<TreeList>(d, "fileTypesTree");
                    // Every change made here, including unchecking the whole MP4 category, is
                    // dropped by Cancel, as the third dialog shows.
                    SetCheck(d, tree.Nodes[0], false);
                    SetCheck(d, tree.Nodes[1].Nodes[0], true);
                    d.ExcludeReadOnlyFiles = false;
                    d.setPerformanceIndex(0);
                    d.CancelButton.PerformClick();
                });
                Modal<PreferencesDlg>(() => ClickMenu(app.Main, "preferencesMenuItem"), d =>
                {
                    showsSaved(d);
                    d.CancelButton.PerformClick();
                });
            }
            var service = ServiceStorage();
            // Only MP4's two extensions remain. ExcludeReadOnlyFiles set to true reaches the
            // service as IncludeReadOnlyFiles false, and the performance index is stored as the
            // text "1".
            Assert.Equal(new[] { "MP4 mp4", "MP4 m4v" }, service.SelectedFileExtensions.Select(e => e.Category + " " + e.Extension));
            Assert.False(service.IncludeReadOnlyFiles);
            Assert.Equal("1", service.GetSetting("PerformanceIndex"));
        }

        [Fact]
        public void AddFolderRefusesListedMissingRelativeFileAndSymlinkPaths()
        {
            string listed = Dir("listed"), fresh = Dir("fresh"), file = Path.Combine(Folder, "f.mp4"), link = Path.Combine(Folder, "link");
            File.WriteAllText(file, "");
            Symlink(fresh, link);
            var model = Model();
            model.AddLocations(new[] { listed });
            // Refused paths: a listed folder, the same folder with a trailing separator, a missing
            // path, the relative name of an existing folder under Folder, a file, and a symlink to
            // an unlisted folder. Only fresh is accepted.
            var refused = new[] { listed, listed + "/", Path.Combine(Folder, "missing"), "listed", file, link };
            using (var dlg = new AddFolderDlg(ResourceAccessor.Accessor))
            {
                var presenter = new AddLocation(dlg, model, ResourceAccessor.Accessor);
                Modal<AddFolderDlg>(presenter.OnAddLocation, d =>
                {
                    foreach (string path in refused.Concat(new[] { fresh }))
                    {
                        presenter.OnPathSelected(path, null, null);
                        bool ok = path == fresh;
                        // Save and the warning must be opposite for every path. They are checked
                        // after each selection, so a state left over from the previous path would
                        // show.
                        Assert.True(ok == Find<Control>(d, "saveLocationButton").Enabled, path);
                        Assert.True(ok != Find<Control>(d, "warningLabel").Visible, path);
                    }
                });
                // Accepting each refused path directly, without going through the disabled button,
                // still adds nothing, so accepting does not rely on the button state.
                foreach (string path in refused)
                {
                    presenter.OnAcceptPath(path, null, null);
                }
            }
            Assert.Equal(new[] { listed }, model.GetLocations().Select(l => l.Path));
        }

        [Fact]
        public void AddRuleRefusesPathsOutsideOrEqualToTheRootMissingExcludedOrSymlinked()
        {
            string root = Dir("r"), sub = Dir("r/sub"), deep = Dir("r/sub/deep"), sibling = Dir("rr"), link = Path.Combine(root, "link");
            Symlink(sibling, link);
            var model = Model();
            model.AddLocations(new[] { root });
            using (var dlg = new AddSubFolderRuleDlg())
            {
                var presenter = new AddSubFolderRule(dlg, model, ResourceAccessor.Accessor);
                Modal<AddSubFolderRuleDlg>(() => presenter.OnAddSubFolderRule(root), d =>
                {
                    Action<string, bool> expect = (path, ok) =>
                    {
                        presenter.OnPathSelected(path, null, null, Location.RuleType.Sub);
                        Assert.True(ok == Find<Control>(d, "saveLocationButton").Enabled, path);
                        Assert.True(ok != Find<Control>(d, "warningLabel").Visible, path);
                    };
                    expect(sub, true);
                    // A folder two levels down is accepted, so rules are not limited to direct
                    // children.
                    expect(deep, true);
                    // Refused paths: the root itself with or without a trailing separator, the
                    // sibling rr whose name begins with r but lies outside the root, the root's
                    // parent, a missing folder, and a symlink inside the root that points to rr.
                    foreach (string path in new[] { root, root + "/", sibling, Folder, Path.Combine(root, "missing"), link })
                    {
                        expect(path, false);
                    }
                    // Once sub is excluded, choosing it again is refused, though a moment earlier
                    // it was accepted.
                    model.AddExcludeRule(sub);
                    expect(sub, false);
                });
            }
        }

        [Fact]
        public void DroppedOrTypedEntriesAreTrimmedAndEmptyDuplicateAndListedOnesSkipped()
        {
            string a = Dir("a"), b = Dir("b"), c = Dir("c"), file = Path.Combine(Folder, "f.mp4");
            File.WriteAllText(file, "");
            var model = Model();
            model.AddLocations(new[] { a });
            // No view is given here, so OnAcceptPaths is exercised on the model alone.
            new AddMultipleLocations(null, model, ResourceAccessor.Accessor)
                .OnAcceptPaths(new[] { "  " + b + " ", "", "   ", b + "/", a, c + "\r", file, "relative", "/no/such" });
            // Traced: the padded b is trimmed to b, which makes "b/" a duplicate. a is already
            // listed, and "c\r" loses its carriage return. The empty, blank, file, relative and
            // missing entries are skipped, giving a, b, c.
            Assert.Equal(new[] { a, b, c }, model.GetLocations().Select(l => l.Path));
        }

        [Fact]
        public void RulesShowUnderTheirOwnRootAndGoWithIt()
        {
            string a = Dir("a"), ab = Dir("ab"), inner = Dir("a/in"), a2 = Dir("a/2"), ab1 = Dir("ab/1"), in3 = Dir("a/in/3");
            var model = Model();
            using (var main = new MainDlg(new ResourceAccessor(), new LicensedProduct()))
            {
                model.LocationsChanged += new Locations(main, model).OnLocationsChanged;
                // inner is a root nested inside root a, and ab has a's name as a prefix.
                model.AddLocations(new[] { a, ab, inner });
                foreach (string rule in new[] { ab1, in3, a2 })
                {
                    model.AddExcludeRule(rule);
                }
                // Each rule sits under its closest root: a/in/3 under a/in rather than a, and ab/1
                // under ab rather than a. Roots keep the order in which they were added, whatever
                // the order of the rules.
                Assert.Equal(new[] { a, "  " + a2, ab, "  " + ab1, inner, "  " + in3 }, Listed(main));
                model.RemoveLocations(model.GetIncludedLocations().Where(l => l.Path == ab));
                Assert.Equal(new[] { a, "  " + a2, inner, "  " + in3 }, Listed(main));
                // Removing ab removes ab/1 with it. The other rules stay in the order they were
                // added.
                Assert.Equal(new[] { in3, a2 }, model.GetExcludedLocations().Select(l => l.Path));
            }
        }

        [Fact]
        public void RuleButtonNoticeIsOnlyForASingleSelectedRootWithSubfolders()
        {
            string root = Dir("r"), rule = Dir("r/s"), empty = Dir("e");
            // Gives the rule folder r/s a subfolder, so the only reason it fails is that it is a
            // rule.
            Dir("r/s/t");
            var model = Model();
            model.AddLocations(new[] { root, empty });
            model.AddExcludeRule(rule);
            var view = new SelectionView();
            var presenter = new Locations(view, model);
            var notices = new List<bool>();
            presenter.StateNotifications.SinglePathIsSelectedWhichIsRootPathWithSubfolders += notices.Add;
            // Selection counts paired with paths: one root with subfolders (its only subfolder is
            // excluded by a rule, yet it still counts), one root without subfolders, one rule, two
            // selected, and none. The notice is raised for each of the five and is true only for
            // the first.
            foreach (var (selected, path) in new[] { (1, root), (1, empty), (1, rule), (2, root), (0, "") })
            {
                view.Selected = Enumerable.Range(0, selected).ToList();
                presenter.OnLocationSelected(path);
            }
            Assert.Equal(new[] { true, false, false, false, false }, notices);
        }

        /// <summary>
        /// The dashboard as Program.Main joins the folder list and preferences, its main window shown.
        /// </summary>
        private sealed class Dashboard : IDisposable
        {
            public readonly MainDlg Main;
            public readonly LocationsModel Model;
            private readonly IStorageCandidateFileAccessor _storage;
            private readonly PreferencesDlg _prefs = new PreferencesDlg();

            public Dashboard()
            {
                // The same storage object fills both roles of the coordinator, and Dispose closes
                // its connection.
                _storage = new StorageFactory().CreateStorage(StorageFactory.StorageType.DB, new FileCounterGroups());
                var coordinator = new DataStorageCoordinator(_storage, _storage);
                var registration = new LicensedProduct();
                Main = new MainDlg(new ResourceAccessor(), registration);
                Model = new LocationsModel(new PersistLocations(coordinator), new SettingsProfilesAccessor(), new FileTypesProfilesAccessor(), Main);
                var mvp = new LocationsMVPDelegate(Model);
                Main.AddLocationBtnClicked += mvp.OnAddLocation;
                Main.AddSubFolderRuleBtnClicked += mvp.OnAddSubFolderRule;
                Main.AddMultipleFoldersMenuClicked += mvp.OnAddMultipleFolders;
                Main.AddMultipleFoldersDropped += mvp.OnAddMultipleFoldersDropped;
                var locations = new Locations(Main, Model);
                Model.LocationsChanged += locations.OnLocationsChanged;
                Main.LocationSelected += locations.OnLocationSelected;
                var states = new ViewControlStates(Main, Main, registration, coordinator);
                Model.LocationsChanged += states.OnLocationsChanged;
                locations.StateNotifications.SinglePathIsSelectedWhichIsRootPathWithSubfolders += states.OnSingleSelection;
                // Called once every LocationsChanged handler and the selection handler are
                // attached.
                Model.InitialiseLocations();

                var settings = new SettingsPresenter(_prefs, coordinator);
                _prefs.OKButtonHandler += settings.UpdateSettings;
                var fileTypes = new FileTypesModel();
                var categories = new List<FileTypeCategoryItem>
                {
                    new FileTypeCategoryItem(SharedCS.Properties.Resources.FileTypesMP4, FileTypeCategory.MP4, false),
                    new FileTypeCategoryItem(SharedCS.Properties.Resources.FileTypesMOV, FileTypeCategory.MOV, false)
                };
                IFileTypesValuesMutable values = coordinator;
                // Seeds all three extensions only when the storage holds none. A fresh storage
                // therefore starts with MOV checked, while a later Dashboard keeps the saved
                // choices, unless all of them were unchecked, in which case all three come back.
                if (values.SelectedFileExtensions.Count == 0)
                {
                    values.SelectedFileExtensions = new List<ExtensionType>
                    {
                        new ExtensionType(FileTypeCategory.MP4, "mp4"), new ExtensionType(FileTypeCategory.MP4, "m4v"), new ExtensionType(FileTypeCategory.MOV, "mov")
                    };
                }
                var persistent = new PersistentGlobalFileTypes(fileTypes, values);
                var prefsMVP = new FileTypesMVPDelegate(_prefs, fileTypes, persistent, categories);
                Main.LaunchPreferencesDlgClicked += settings.OnShowDialog;
                Main.LaunchPreferencesDlgClicked += prefsMVP.OnShowDialog;
                fileTypes.FileTypesProfilesChanged += persistent.OnUpdatePersistedFileTypes;
                Main.RemoveLocationBtnClicked += locations.OnRemoveSelectedLocations;
                states.OnRunStopped();
                // Shown, not run with Application.Run. The tests call into it directly, and the
                // message loop of any modal dialog drives the events.
                Main.Show();
            }

            public void Dispose()
            {
                // Closes the forms, then the storage connection that the constructor opened
                // through CreateStorage.
                Main.Dispose();
                _prefs.Dispose();
                _storage.DBConnection.Connection.Dispose();
            }
        }

        /// <summary>
        /// A folder list view that only reports a chosen selection.
        /// </summary>
        private class SelectionView : ILocations
        {
            /// <summary>
            /// The presenter reads only the number of selected indices; the notice test varies that
            /// count.
            /// </summary>
            public List<int> Selected = new List<int>();
            public List<int> GetLocationsListSelectedIndices() => Selected;
            public void SetEmptyLocationsLabelToVisible() { }
            public void AddRootNodeLocationToView(LocationDisplayable l, Locations.LocationsImageIndex i) { }
            public void AddExclSubfolderRuleToView(LocationDisplayable l, Locations.LocationsImageIndex i) { }
            public void PrepareToLoadLocations(List<Image> images) { }
        }

        /// <summary>
        /// Calls open, which shows a T modally, and runs act on it once it is visible; the dialog is
        /// closed afterwards if still open, and a dialog not shown within 10 s fails the test.
        /// </summary>
        private static void Modal<T>(Action open, Action<T> act) where T : Form
        {
            T dlg = null;
            Exception error = null;
            var clock = Stopwatch.StartNew();
            // A WinForms Timer ticks only while a message loop runs on its thread. open blocks
            // inside the dialog's modal loop, which drives the ticks, so the timer has to start
            // before open is called.
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    // Looked up again on each 20 ms tick until a visible T appears.
                    dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                    if (dlg == null)
                    {
                        if (clock.Elapsed.TotalSeconds > 10)
                        {
                            timer.Stop();
                            error = new TimeoutException(typeof(T).Name + " did not open");
                            // Closing every modal form ends the modal loop that open is stuck in,
                            // so the test fails instead of hanging.
                            Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
                        }
                        return;
                    }
                    timer.Stop();
                    // The exception is kept rather than thrown from the Tick handler, and it is
                    // rethrown once open has returned.
                    try { act(dlg); } catch (Exception x) { error = x; }
                    if (dlg.Visible)
                    {
                        // Closing the dialog ends its modal loop so that open returns. A dialog
                        // that act already closed is left alone.
                        dlg.Close();
                    }
                };
                timer.Start();
                open();
            }
            if (error != null)
            {
                // Rethrown with its original stack trace.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            // Fails when open returned before any tick found the dialog, which leaves dlg null.
            Assert.True(dlg != null, typeof(T).Name + " did not open");
        }

        /// <summary>
        /// The folder list: each root's path, each rule's indented under it.
        /// </summary>
        private static List<string> Listed(MainDlg main)
        {
            // For root a with rule a/1 and root b, this gives [a, "  a/1", b]. Only two levels are
            // read.
            return Tree(main).Nodes.Cast<TreeListNode>()
                .SelectMany(r => new[] { NodePath(r) }.Concat(r.Nodes.Cast<TreeListNode>().Select(n => "  " + NodePath(n)))).ToList();
        }

        private static string NodePath(TreeListNode node) => ((LocationDisplayable)node.Tag).Location.Path;

        private static TreeList Tree(MainDlg main) => Find<TreeList>(main, "foldersTreeList");

        private static void ClickMenu(MainDlg main, string item)
        {
            // MainDlg keeps the menu entry in a private BarItem field. That item's private View
            // field holds the ToolStripItem that is clicked.
            var barItem = (BarItem)typeof(MainDlg).GetField(item, Private).GetValue(main);
            ((ToolStripItem)typeof(BarItem).GetField("View", Private).GetValue(barItem)).PerformClick();
        }

        /// <summary>
        /// Reflection wraps an exception thrown by the called method in TargetInvocationException.
        /// </summary>
        private static void Call(object target, string method, params object[] args) => target.GetType().GetMethod(method, Private).Invoke(target, args);

        /// <summary>
        /// Checks or unchecks a preferences tree node as a user's click does.
        /// </summary>
        private static void SetCheck(PreferencesDlg dlg, TreeNode node, bool on)
        {
            node.Checked = on;
            // After Checked is set, the dialog's private after-check handler is called with the
            // node's tree as sender, as a user's click would raise it.
            Call(dlg, "fileTypesTree_AfterCheckNode", node.TreeView, new NodeEventArgs((TreeListNode)node));
        }

        private LocationsModel Model()
        {
            // A model over a fresh DB storage with no profile accessors and no main window, for
            // tests that use no dashboard.
            var storage = new StorageFactory().CreateStorage(StorageFactory.StorageType.DB, new FileCounterGroups());
            return new LocationsModel(new PersistLocations(new DataStorageCoordinator(storage, storage)), null, null, null);
        }

        /// <summary>
        /// The storage as the service's Program.Main opens it.
        /// </summary>
        private static DataStorageCoordinator ServiceStorage()
        {
            // Uses the same kind of FileCounterGroups as the dashboard, but the
            // _InMemCollectiveStorage type.
            var storage = new StorageFactory().CreateStorage(StorageFactory.StorageType._InMemCollectiveStorage, new FileCounterGroups());
            return new DataStorageCoordinator(storage, storage);
        }

        /// <summary>
        /// Creates any missing parents too, and returns the absolute path that the tests compare
        /// against the list.
        /// </summary>
        private string Dir(string relative) => Directory.CreateDirectory(Path.Combine(Folder, relative)).FullName;

        /// <summary>
        /// Runs ln -s and waits for it to finish, so these tests need ln on the system.
        /// </summary>
        private static void Symlink(string target, string link) => Process.Start("ln", $"-s \"{target}\" \"{link}\"").WaitForExit();
    }
}
