// Stand-in for the commercial UI control library, written for this project on plain WinForms.
// A tree list built on TreeView: one text per node (its visible columns' values), multi-select,
// node images, user check boxes with Before/AfterCheckNode, and per-node colours from NodeCellStyle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
    /// <summary>One column; its index in TreeList.Columns picks the node value it shows.</summary>
    public class TreeListColumn : Component
    {
        internal int Index;
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; }
        public int Width { get; set; }
        public bool AllowIncrementalSearch { get; set; } = true;
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public TreeListOptionsColumnFilter OptionsFilter { get; } = new TreeListOptionsColumnFilter();
    }

    // Look-only option sets: kept as set.
    public class TreeListOptionsColumn
    {
        public bool AllowEdit = true, AllowFocus = true, AllowMove = true, AllowMoveToCustomizationForm = true, AllowSize = true, AllowSort = true, ReadOnly;
    }

    public class TreeListOptionsColumnFilter { public bool AllowAutoFilter = true, AllowFilter = true, ShowEmptyDateFilter = true; }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A row: Id is its append order since the last ClearNodes; SelectImageIndex is the selected-state image.</summary>
    public class TreeListNode : TreeNode
    {
        readonly object[] values;
        internal Color StyleFore, StyleBack;
        internal TreeListNode(int id, object[] values) { Id = id; this.values = values; }
        public int Id { get; }
        public TreeList TreeList => TreeView as TreeList;
        /// <summary>Setting the tag re-asks NodeCellStyle for the node's colours, which depend on it.</summary>
        public new object Tag { get => base.Tag; set { base.Tag = value; TreeList?.RestyleNode(this); } }
        public int SelectImageIndex { get => SelectedImageIndex; set => SelectedImageIndex = value; }
        public string GetDisplayText(TreeListColumn column) => (column.Index < values.Length ? values[column.Index] : null)?.ToString() ?? "";
        internal string RowText(IList<TreeListColumn> columns)
        {
            var shown = columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            return shown.Count == 0 ? (values.Length > 0 ? values[0]?.ToString() : "") : string.Join("    ", shown.Select(GetDisplayText));
        }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum DefaultNodeCheckBoxStyle { Default, Check, Radio }

    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
    public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);
    public delegate void CustomDrawNodeCheckBoxEventHandler(object sender, CustomDrawNodeCheckBoxEventArgs e);

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public class CheckNodeEventArgs : NodeEventArgs
    {
        public CheckNodeEventArgs(TreeListNode node) : base(node) { }
        public bool CanCheck { get; set; } = true;
    }

    public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column) : base(node) { Column = column; }
        public TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(Point point) { Point = point; }
        public Point Point { get; }
        public bool Allow { get; set; } = true;
    }

    public class CustomDrawNodeCheckBoxEventArgs : NodeEventArgs
    {
        public CustomDrawNodeCheckBoxEventArgs(TreeListNode node) : base(node) { }
        public ObjectInfoArgs ObjectArgs { get; } = new ObjectInfoArgs();
    }

    /// <summary>The selected nodes, in the order they were selected.</summary>
    public class TreeListMultiSelection : IEnumerable
    {
        readonly List<TreeListNode> nodes;
        internal TreeListMultiSelection(List<TreeListNode> nodes) { this.nodes = nodes; }
        public int Count => nodes.Count;
        public TreeListNode this[int index] => nodes[index];
        public IEnumerator GetEnumerator() => nodes.ToList().GetEnumerator();
    }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        public new void AddRange(IEnumerable<TreeListColumn> columns)
        {
            base.AddRange(columns);
            for (int i = 0; i < Count; i++) this[i].Index = i;
        }
    }

    public class TreeListOptionsBehavior { public bool Editable = true, AllowExpandOnDblClick = true; }

    /// <summary>
    /// This stub reads only MultiSelect and keeps the other flags unused, whereas the library
    /// applies them to focus and selection painting.
    /// </summary>
    public class TreeListOptionsSelection { public bool MultiSelect, UseIndicatorForSelection, EnableAppearanceFocusedCell = true, EnableAppearanceFocusedRow = true; }

    public class TreeListOptionsView
    {
        readonly TreeList tree;
        internal TreeListOptionsView(TreeList tree) { this.tree = tree; }
        public bool ShowRoot { get => tree.ShowRootLines; set => tree.ShowRootLines = value; }
        public DefaultNodeCheckBoxStyle CheckBoxStyle { get => tree.CheckBoxes ? DefaultNodeCheckBoxStyle.Check : DefaultNodeCheckBoxStyle.Default; set => tree.CheckBoxes = value != DefaultNodeCheckBoxStyle.Default; }
        /// <summary>
        /// In this stub, ShowColumns, ShowHorzLines, ShowVertLines and ShowIndicator are stored but
        /// never drawn, since a TreeView has no column header, grid lines or row indicator, unlike
        /// the library, which shows or hides each part by these flags.
        /// </summary>
        public bool ShowColumns = true, ShowHorzLines = true, ShowVertLines = true, ShowIndicator = true;
    }

    public class TreeList : TreeView, ISupportInitialize
    {
        readonly List<TreeListNode> all = new List<TreeListNode>(), selected = new List<TreeListNode>();
        TreeListNode anchor; TreeNode mouseSelected; bool selecting, blockExpand;

        public TreeList()
        {
            OptionsView = new TreeListOptionsView(this);
            Selection = new TreeListMultiSelection(selected);
            HideSelection = false;
        }

        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; }
        public TreeListMultiSelection Selection { get; }
        public Rectangle CustomizationFormBounds { get; set; }
        public ImageList SelectImageList { get => ImageList; set => ImageList = value; }

        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event EventHandler SelectionChanged;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event CheckNodeEventHandler BeforeCheckNode;
        public event NodeEventHandler AfterCheckNode;
        /// <summary>
        /// This stub never raises CustomDrawNodeCheckBox, so TreeView always draws the check boxes
        /// itself, unlike the library, which raises it for each node's check box as it paints.
        /// </summary>
        public event CustomDrawNodeCheckBoxEventHandler CustomDrawNodeCheckBox;

        public void BeginInit() { }
        public void EndInit() { }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) => AppendNode(nodeData, parentNode, null);

        /// <summary>nodeData is one value per column (an object[]); extra values are kept but not shown.</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            var node = new TreeListNode(all.Count, nodeData as object[] ?? new[] { nodeData });
            node.Text = node.RowText(Columns);
            all.Add(node);
            (parentNode == null ? Nodes : parentNode.Nodes).Add(node);
            node.Tag = tag;
            return node;
        }

        public TreeListNode FindNodeByID(int id) => id >= 0 && id < all.Count ? all[id] : null;

        public void ClearNodes()
        {
            bool hadSelection = selected.Count > 0;
            selected.Clear(); anchor = null;
            selecting = true;
            try { Nodes.Clear(); } finally { selecting = false; }
            all.Clear();
            if (hadSelection) SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void RestyleNode(TreeListNode node)
        {
            if (node.TreeView != this) return;
            // This stub raises NodeCellStyle only when a node's Tag is set, once per node and with
            // only the first column, and applies the colours to the whole row, unlike the library,
            // which asks for each cell as it is painted.
            var args = new GetCustomNodeCellStyleEventArgs(node, Columns.FirstOrDefault());
            NodeCellStyle?.Invoke(this, args);
            node.StyleFore = args.Appearance.ForeColor; node.StyleBack = args.Appearance.BackColor;
            PaintNode(node);
        }

        void PaintNode(TreeListNode node)
        {
            bool on = selected.Contains(node);
            node.BackColor = on ? SystemColors.Highlight : node.StyleBack;
            node.ForeColor = on ? SystemColors.HighlightText : node.StyleFore;
        }

        // Selection: the TreeView's own selection is the focused node; Ctrl adds or removes, Shift selects a range.
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (selecting || !(e.Node is TreeListNode node)) return;
            if (e.Action == TreeViewAction.ByMouse) mouseSelected = node;
            var keys = OptionsSelection.MultiSelect && e.Action != TreeViewAction.Unknown ? ModifierKeys : Keys.None;
            if ((keys & Keys.Control) != 0) Toggle(node);
            else if ((keys & Keys.Shift) != 0 && anchor != null && anchor.TreeView == this) SetSelection(VisibleRange(anchor, node));
            else { anchor = node; SetSelection(new[] { node }); }
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            bool handled = mouseSelected == e.Node;
            mouseSelected = null;
            if (!handled && e.Button == MouseButtons.Left && e.Node == SelectedNode && OptionsSelection.MultiSelect && (ModifierKeys & Keys.Control) != 0
                && e.Node is TreeListNode node && e.Node.Bounds.Contains(e.Location))
                Toggle(node);
        }

        void Toggle(TreeListNode node)
        {
            var list = selected.ToList();
            if (!list.Remove(node)) list.Add(node);
            anchor = node;
            SetSelection(list);
            if (!selected.Contains(node))
            {
                selecting = true;
                try { SelectedNode = selected.LastOrDefault(); } finally { selecting = false; }
            }
        }

        List<TreeListNode> VisibleRange(TreeNode a, TreeNode b)
        {
            var rows = new List<TreeListNode>();
            for (var n = Nodes.Count > 0 ? Nodes[0] : null; n != null; n = n.NextVisibleNode)
                if (n is TreeListNode t) rows.Add(t);
            int i = rows.IndexOf((TreeListNode)a), j = rows.IndexOf((TreeListNode)b);
            if (i < 0 || j < 0) return new List<TreeListNode> { (TreeListNode)b };
            return rows.GetRange(Math.Min(i, j), Math.Abs(i - j) + 1);
        }

        void SetSelection(IEnumerable<TreeListNode> nodes)
        {
            var old = selected.ToList();
            selected.Clear(); selected.AddRange(nodes.Distinct());
            if (old.SequenceEqual(selected)) return;
            foreach (var n in old.Union(selected)) PaintNode(n);
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        // Check boxes: only the user's clicks and keys raise BeforeCheckNode/AfterCheckNode.
        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            base.OnBeforeCheck(e);
            if (e.Action == TreeViewAction.Unknown || !(e.Node is TreeListNode node)) return;
            var args = new CheckNodeEventArgs(node);
            BeforeCheckNode?.Invoke(this, args);
            e.Cancel = !args.CanCheck;
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (e.Action != TreeViewAction.Unknown && e.Node is TreeListNode node)
                AfterCheckNode?.Invoke(this, new NodeEventArgs(node));
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_LBUTTONDBLCLK = 0x203;   // a double click toggles the node inside the default handling
            if (m.Msg != WM_LBUTTONDBLCLK || OptionsBehavior.AllowExpandOnDblClick) { base.WndProc(ref m); return; }
            blockExpand = true;
            try { base.WndProc(ref m); } finally { blockExpand = false; }
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e) { base.OnBeforeExpand(e); if (blockExpand) e.Cancel = true; }
        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e) { base.OnBeforeCollapse(e); if (blockExpand) e.Cancel = true; }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // This stub shows no menu of its own and never reads Allow after the handlers run,
            // unlike the library, where clearing Allow stops its built-in menu from showing.
            if (e.Button == MouseButtons.Right) PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(e.Location));
        }
    }
}
