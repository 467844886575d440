// Stand-in for the commercial folder-tree control library, written for this project on plain WinForms.
// A tree of this machine's folders (folders only, children loaded on expand), rooted at RootFolder or at
// a special folder; on this system Desktop, MyComputer and Network all mean the file-system root "/".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace LogicNP.FolderViewControl
{
    public enum SpecialFolders { Desktop, MyComputer, Network }

    /// <summary>ForParsing gives the full path, otherwise the folder's own name; both spellings are used.</summary>
    [Flags] public enum DisplayNameFlags { Normal = 0, ForParsing = 0x8000, SHGDN_NORMAL = Normal, SHGDN_FORPARSING = ForParsing }

    /// <summary>Identifies a folder for SelectNode and GetDisplayNameFromPIDL; here it carries the full path.</summary>
    public sealed class FolderPidl
    {
        internal FolderPidl(string path) { Path = path; }
        internal string Path { get; }
    }

    public delegate void AfterSelectHandler(object sender, FolderViewEventArgs e);
    public delegate void BeforeShellCommandExecuteHandler(object sender, BeforeShellCommandExecuteEventArgs e);
    public delegate void FolderViewDragStartEventHandler(object sender, FolderViewDragStartEventArgs e);
    public delegate void FolderViewDragOverEventHandler(object sender, FolderViewDragOverEventArgs e);
    public delegate void FolderViewDragDropEventHandler(object sender, FolderViewDragDropEventArgs e);
    public delegate void PopupContextMenuEventHandler(object sender, PopupContextMenuEventArgs e);

    public class FolderViewEventArgs : EventArgs
    {
        public FOVTreeNode Node { get; set; }
    }

    public class FolderViewCancelEventArgs : FolderViewEventArgs { public bool Cancel { get; set; } }
    public class BeforeShellCommandExecuteEventArgs : FolderViewCancelEventArgs { }
    public class PopupContextMenuEventArgs : FolderViewCancelEventArgs { }

    /// <summary>Drag arguments; the start and over events name the effect Effects, the drop event Effect.</summary>
    public class FolderViewDragEventArgs : FolderViewEventArgs
    {
        public DragDropEffects Effects { get; set; }
        public DragDropEffects Effect { get => Effects; set => Effects = value; }
    }
    public class FolderViewDragStartEventArgs : FolderViewDragEventArgs { }
    public class FolderViewDragOverEventArgs : FolderViewDragEventArgs { }
    public class FolderViewDragDropEventArgs : FolderViewDragEventArgs { }

    /// <summary>One folder. Its sub-folders are read the first time they are needed.</summary>
    public class FOVTreeNode : TreeNode
    {
        readonly bool showHidden; bool loaded;
        internal FOVTreeNode(string path, string text, bool showHidden) : base(text)
        {
            Path = path; this.showHidden = showHidden;
            if (HasSubFolders()) Nodes.Add(new TreeNode());   // placeholder: shows the expand box
        }
        public string Path { get; }
        public FolderPidl Pidl => new FolderPidl(Path);
        public bool HasChildren => Nodes.Count > 0;
        public List<FOVTreeNode> GetChildNodes() { EnsureLoaded(); return Nodes.OfType<FOVTreeNode>().ToList(); }

        internal void EnsureLoaded()
        {
            if (loaded) return;
            loaded = true;
            Nodes.Clear();
            string[] dirs;
            try { dirs = Directory.GetDirectories(Path).Where(Shown).OrderBy(d => d, StringComparer.OrdinalIgnoreCase).ToArray(); }
            catch (Exception) { dirs = new string[0]; }
            foreach (var dir in dirs) Nodes.Add(new FOVTreeNode(dir, System.IO.Path.GetFileName(dir), showHidden));
        }

        bool HasSubFolders()
        {
            try { return Directory.EnumerateDirectories(Path).Any(Shown); }
            catch (Exception) { return false; }
        }

        bool Shown(string dir)
        {
            if (showHidden) return true;
            try { return !System.IO.Path.GetFileName(dir).StartsWith(".") && (File.GetAttributes(dir) & FileAttributes.Hidden) == 0; }
            catch (Exception) { return false; }
        }
    }

    /// <summary>Special-folder and display-name helpers, reached through FolderView.Utilities.</summary>
    public class FolderViewUtilities
    {
        public FolderPidl GetSpecialFolderPIDL(SpecialFolders folder) => new FolderPidl(FolderView.FileSystemRoot);
        public string GetDisplayNameFromPIDL(FolderPidl pidl, DisplayNameFlags flags)
        {
            if (pidl == null) return "";
            if ((flags & DisplayNameFlags.ForParsing) != 0) return pidl.Path;
            var name = Path.GetFileName(pidl.Path);
            return string.IsNullOrEmpty(name) ? pidl.Path : name;
        }
    }

    public class FolderView : TreeView
    {
        internal static readonly string FileSystemRoot = Path.GetPathRoot(Path.GetFullPath("."));
        static readonly string Sep = Path.DirectorySeparatorChar.ToString();
        string rootFolder; bool showHidden;

        public FolderView() { HideSelection = false; }

        public FolderViewUtilities Utilities { get; } = new FolderViewUtilities();
        public bool ShowHiddenObjects { get => showHidden; set { if (showHidden != value) { showHidden = value; Reload(); } } }
        /// <summary>
        /// This stub only stores ShowSpecialFolders, and the tree holds file-system folders alone.
        /// The shell-based control can also list virtual folders.
        /// </summary>
        public bool ShowSpecialFolders { get; set; }
        public bool AllowDragDrop { get; set; } = true;
        public bool AllowNodeRenaming { get; set; }
        public bool AllowZipFolders { get; set; }

        /// <summary>The folder at the top of the tree; setting it reloads the tree.</summary>
        public string RootFolder { get => rootFolder; set { rootFolder = value; Reload(); } }
        public void SetSpecialFolderAsRoot(SpecialFolders folder) { RootFolder = FileSystemRoot; }

        public new FOVTreeNode SelectedNode => base.SelectedNode as FOVTreeNode;
        public FOVTreeNode GetFirstNode() { EnsureTree(); return Nodes.Count > 0 ? (FOVTreeNode)Nodes[0] : null; }

        public new event AfterSelectHandler AfterSelect;
        public event BeforeShellCommandExecuteHandler BeforeShellCommandExecute;
        public event FolderViewDragStartEventHandler FolderViewDragStart;
        public event FolderViewDragOverEventHandler FolderViewDragOver;
        public event FolderViewDragDropEventHandler FolderViewDragDrop;
        public event PopupContextMenuEventHandler PopupContextMenu;

        public bool SelectNode(FolderPidl pidl, bool expand) => pidl != null && SelectNode(pidl.Path, expand, false);
        public bool SelectNode(FolderPidl pidl, bool expand, bool isNetwork) => pidl != null && SelectNode(pidl.Path, expand, isNetwork);

        /// <summary>Opens the branches down to path and selects its node; false when path is not under the root.</summary>
        public bool SelectNode(string path, bool expand, bool isNetwork)
        {
            var node = FindNode(path);
            if (node == null) return false;
            base.SelectedNode = node;
            if (expand) { node.EnsureLoaded(); node.Expand(); }
            node.EnsureVisible();
            return true;
        }

        FOVTreeNode FindNode(string path)
        {
            var node = GetFirstNode();
            if (node == null || string.IsNullOrEmpty(path)) return null;
            string target = Normal(path), at = Normal(node.Path);
            if (target == at) return node;
            string prefix = at.EndsWith(Sep) ? at : at + Sep;
            if (!target.StartsWith(prefix, StringComparison.Ordinal)) return null;
            foreach (var part in target.Substring(prefix.Length).Split(Path.DirectorySeparatorChar))
            {
                node.EnsureLoaded(); node.Expand();
                node = node.Nodes.OfType<FOVTreeNode>().FirstOrDefault(n => System.IO.Path.GetFileName(n.Path) == part);
                if (node == null) return null;
            }
            return node;
        }

        static string Normal(string path)
        {
            var full = Path.GetFullPath(path);
            return full.Length > FileSystemRoot.Length ? full.TrimEnd(Path.DirectorySeparatorChar) : full;
        }

        void EnsureTree() { if (Nodes.Count == 0) Reload(); }

        void Reload()
        {
            BeginUpdate();
            Nodes.Clear();
            var root = rootFolder ?? FileSystemRoot;
            if (Directory.Exists(root))
            {
                var node = new FOVTreeNode(Normal(root), Normal(root), showHidden);
                Nodes.Add(node);
                node.EnsureLoaded();
                node.Expand();
            }
            EndUpdate();
        }

        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); EnsureTree(); }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            (e.Node as FOVTreeNode)?.EnsureLoaded();
            base.OnBeforeExpand(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            AfterSelect?.Invoke(this, new FolderViewEventArgs { Node = e.Node as FOVTreeNode });
        }

        // There is no shell menu, no shell command and no dragging: a right click only asks PopupContextMenu.
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && GetNodeAt(e.Location) is FOVTreeNode node)
                PopupContextMenu?.Invoke(this, new PopupContextMenuEventArgs { Node = node });
        }
    }
}
