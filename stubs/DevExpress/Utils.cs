// Stand-in for the commercial UI control library, written for this project on plain WinForms.
// Appearance settings, alignment enums, look-and-feel and the behaviour manager: only what the forms set.
using System;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }

    /// <summary>Colours, font, text layout and image of a control part; Changed tells the owner to repaint.</summary>
    public class AppearanceObject
    {
        Color back, fore, border; Font font; object imageList; int imageIndex = -1;
        ContentAlignment imageAlign = ContentAlignment.MiddleCenter;
        public event EventHandler Changed;
        public AppearanceObject() { TextOptions = new TextOptions(OnChanged); }
        internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
        T Set<T>(ref T field, T value) { field = value; OnChanged(); return value; }
        public Color BackColor { get => back; set => Set(ref back, value); }
        public Color ForeColor { get => fore; set => Set(ref fore, value); }
        public Color BorderColor { get => border; set => Set(ref border, value); }
        public Font Font { get => font; set => Set(ref font, value); }
        /// <summary>A System.Windows.Forms.ImageList; ImageIndex picks the image.</summary>
        public object ImageList { get => imageList; set => Set(ref imageList, value); }
        public int ImageIndex { get => imageIndex; set => Set(ref imageIndex, value); }
        public ContentAlignment ImageAlign { get => imageAlign; set => Set(ref imageAlign, value); }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; }

        internal Image GetImage()
        {
            var list = imageList as System.Windows.Forms.ImageList;
            return list != null && imageIndex >= 0 && imageIndex < list.Images.Count ? list.Images[imageIndex] : null;
        }
    }

    public class AppearanceOptions { public bool UseBackColor, UseBorderColor, UseTextOptions; }

    public class TextOptions
    {
        readonly Action changed; HorzAlignment h; VertAlignment v; WordWrap w;
        internal TextOptions(Action changed) { this.changed = changed; }
        public HorzAlignment HAlignment { get => h; set { h = value; changed(); } }
        public VertAlignment VAlignment { get => v; set { v = value; changed(); } }
        public WordWrap WordWrap { get => w; set { w = value; changed(); } }
    }
}

namespace DevExpress.Utils.Drawing
{
    public enum ObjectState { Normal, Hot, Pressed, Disabled }

    /// <summary>Drawing state of one painted element, handed to custom-draw handlers.</summary>
    public class ObjectInfoArgs
    {
        public ObjectState State { get; set; }
    }
}

namespace DevExpress.Utils.Behaviors
{
    /// <summary>Holds attached behaviours; none are used here, so it only joins the form's component container.</summary>
    public class BehaviorManager : Component, ISupportInitialize
    {
        public BehaviorManager(IContainer container) { container?.Add(this); }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Skin }

    /// <summary>Paint style of a control; kept as set, drawing stays plain WinForms.</summary>
    public class UserLookAndFeel
    {
        public LookAndFeelStyle Style = LookAndFeelStyle.Skin;
        public bool UseDefaultLookAndFeel = true;
    }
}

