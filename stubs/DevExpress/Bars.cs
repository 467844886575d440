// Stand-in for the commercial UI control library, written for this project on plain WinForms.
// Bar manager: at EndInit the main-menu bar becomes a MenuStrip and the status bar a StatusStrip,
// hosted in the form's top and bottom dock controls. Each item drives one ToolStripItem.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never }
    [Flags] public enum BarCanDockStyle { None = 0, Top = 4, Bottom = 16, All = 31 }
    public enum BarDockStyle { None, Left, Top, Right, Bottom }
    public enum BarStaticItemSize { None, Content, Spring }
    public enum BarLinkUserDefines { None, PaintStyle }
    public enum BarItemPaintStyle { Standard, Caption }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    /// <summary>One link of an item into a bar or sub-menu; BeginGroup puts a separator before it.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        /// <summary>
        /// This stub drops the link user define and the paint style, so a Caption link draws like a
        /// standard one; DevExpress applies the link's paint style.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, BarItemPaintStyle paintStyle) : this(item) { }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public abstract class BarItem : Component
    {
        internal readonly ToolStripItem View;
        BarItemVisibility visibility;
        protected BarItem(ToolStripItem view)
        {
            View = view;
            view.Click += (s, e) => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
        public string Name { get; set; }
        public int Id { get; set; }
        public string Caption { get => View.Text; set => View.Text = value; }
        public bool Enabled { get => View.Enabled; set => View.Enabled = value; }
        public BarItemVisibility Visibility
        {
            get => visibility;
            set { visibility = value; View.Available = value != BarItemVisibility.Never; if (View.Owner != null) TidySeparators(View.Owner.Items); }
        }
        public event ItemClickEventHandler ItemClick;
        protected override void Dispose(bool disposing) { if (disposing) View.Dispose(); base.Dispose(disposing); }

        internal static void AddLinks(ToolStripItemCollection target, IEnumerable<LinkPersistInfo> links)
        {
            foreach (var link in links)
            {
                if (link.BeginGroup && target.Count > 0)
                    target.Add(new ToolStripSeparator());
                (link.Item as BarSubItem)?.BuildMenu();
                target.Add(link.Item.View);
            }
            TidySeparators(target);
        }

        /// <summary>Shows a group separator only between two shown items.</summary>
        static void TidySeparators(ToolStripItemCollection items)
        {
            ToolStripItem pending = null; bool seen = false;
            foreach (ToolStripItem item in items)
            {
                if (item is ToolStripSeparator) { item.Available = false; if (seen && pending == null) pending = item; }
                else if (item.Available) { if (pending != null) pending.Available = true; pending = null; seen = true; }
            }
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem() : base(new ToolStripMenuItem()) { }
    }

    /// <summary>A sub-menu holding the items of its links.</summary>
    public class BarSubItem : BarItem
    {
        public BarSubItem() : base(new ToolStripMenuItem()) { }
        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();
        internal void BuildMenu()
        {
            var menu = (ToolStripMenuItem)View;
            menu.DropDownItems.Clear();
            AddLinks(menu.DropDownItems, LinksPersistInfo);
        }
    }

    /// <summary>Text in the status bar; AutoSize Spring takes the free width.</summary>
    public class BarStaticItem : BarItem
    {
        BarStaticItemSize autoSize = BarStaticItemSize.Content; int width;
        public BarStaticItem() : base(new ToolStripStatusLabel { TextAlign = ContentAlignment.MiddleLeft }) { }
        public BarStaticItemSize AutoSize { get => autoSize; set { autoSize = value; ApplySize(); } }
        public int Width { get => width; set { width = value; ApplySize(); } }
        void ApplySize()
        {
            var label = (ToolStripStatusLabel)View;
            label.Spring = autoSize == BarStaticItemSize.Spring;
            label.AutoSize = autoSize != BarStaticItemSize.None;
            if (autoSize == BarStaticItemSize.None && width > 0) label.Width = width;
        }
    }

    /// <summary>An editor in a bar; here only a picture: EditValue (an Image) is shown.</summary>
    public class BarEditItem : BarItem
    {
        object editValue;
        /// <summary>
        /// In this stub the item is a status label that shows EditValue only when it is an Image.
        /// Edit, AllowRightClickInMenu and CanOpenEdit are stored but ignored, whereas DevExpress
        /// hosts the repository item's editor.
        /// </summary>
        public BarEditItem() : base(new ToolStripStatusLabel { ImageScaling = ToolStripItemImageScaling.None }) { }
        public RepositoryItem Edit { get; set; }
        public bool AllowRightClickInMenu { get; set; } = true;
        public bool CanOpenEdit { get; set; } = true;
        public object EditValue { get => editValue; set { editValue = value; View.Image = value as Image; } }
    }

    /// <summary>
    /// These options are stored but never read in this stub; in DevExpress they change how the bar
    /// is drawn and handled.
    /// </summary>
    public class BarOptions { public bool AllowQuickCustomization = true, DisableClose, DisableCustomization, DrawDragBorder = true, MultiLine, UseWholeRow; }

    public class Bar : Component
    {
        public string BarName { get; set; }
        public string Text { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();
        public BarOptions OptionsBar { get; } = new BarOptions();
    }

    /// <summary>A strip along one edge of the form that hosts the bars docked there.</summary>
    public class BarDockControl : Panel
    {
        public BarManager Manager { get; set; }
    }

    public class BarManager : Component, ISupportInitialize
    {
        bool built;
        public BarManager(IContainer container) { container?.Add(this); }
        public List<Bar> Bars { get; } = new List<Bar>();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public Control Form { get; set; }
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        public int MaxItemId { get; set; }
        /// <summary>
        /// MaxItemId and AllowCustomization are kept but not used here; in DevExpress,
        /// AllowCustomization lets users customise bars at run time.
        /// </summary>
        public bool AllowCustomization { get; set; } = true;

        public void BeginInit() { }
        public void EndInit() { Build(); }

        /// <summary>Dock controls without a Dock of their own take Top, Bottom, Left, Right in the order added.</summary>
        void Build()
        {
            if (built || Form == null) return;
            built = true;
            var sides = new[] { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right };
            for (int i = 0; i < DockControls.Count; i++)
            {
                var dock = DockControls[i];
                if (dock.Dock == DockStyle.None) dock.Dock = sides[i % 4];
                if (dock.Dock == DockStyle.Left || dock.Dock == DockStyle.Right) dock.Width = 0;
                else dock.Height = 0;
            }
            foreach (var bar in Bars)
            {
                bool bottom = bar == StatusBar || bar.DockStyle == BarDockStyle.Bottom;
                // In this stub, bars docked Left or Right go to the top, and DockCol, DockRow and
                // CanDockStyle are ignored. DevExpress docks bars on all four sides and in the
                // given rows and columns.
                ToolStrip strip = bottom ? new StatusStrip() : bar == MainMenu ? new MenuStrip() : new ToolStrip();
                strip.Text = bar.Text;
                strip.Dock = bottom ? DockStyle.Bottom : DockStyle.Top;
                BarItem.AddLinks(strip.Items, bar.LinksPersistInfo);
                var host = DockControls.FirstOrDefault(d => d.Dock == strip.Dock);
                if (host == null) Form.Controls.Add(strip);
                else
                {
                    host.Controls.Add(strip);
                    host.Height = host.Controls.Cast<Control>().Sum(c => c.Height);
                    strip.SizeChanged += (s, e) => host.Height = host.Controls.Cast<Control>().Sum(c => c.Height);
                }
                if (strip is MenuStrip menu && Form is System.Windows.Forms.Form form) form.MainMenuStrip = menu;
            }
        }
    }
}
