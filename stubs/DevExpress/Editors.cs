// Stand-in for the commercial UI control library, written for this project on plain WinForms.
// Editors (buttons, labels, text, combo, check, picture, link, list box) built on the WinForms controls,
// with the Properties objects the forms configure.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, Style3D }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum ButtonPredefines { Glyph, Ellipsis, Combo, DropDown }

    /// <summary>A button inside an editor; the combo's own drop-down arrow stands for it.</summary>
    public class EditorButton
    {
        /// <summary>
        /// This stub ignores the kind, while the library's EditorButton keeps it as its Kind and
        /// draws the button to match.
        /// </summary>
        public EditorButton(ButtonPredefines kind) { }
    }

    public class EditorButtonCollection : List<EditorButton> { }

    /// <summary>
    /// This stub's OpenLinkEventArgs is empty, unlike the library's, which carries the link value
    /// and a Handled flag.
    /// </summary>
    public class OpenLinkEventArgs : EventArgs { }
}

namespace DevExpress.XtraEditors.Repository
{
    public enum ExportMode { Default, Value, DisplayText }

    /// <summary>Editor settings; the owning editor re-applies them on every change.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        bool readOnly, allowFocused = true; BorderStyles borderStyle;
        internal event EventHandler Changed;
        public RepositoryItem()
        {
            foreach (var a in new[] { Appearance, AppearanceDisabled, AppearanceFocused, AppearanceReadOnly })
                a.Changed += (s, e) => OnChanged();
        }
        void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
        protected void Set<T>(ref T field, T value) { field = value; OnChanged(); }
        public string Name { get; set; }
        public bool ReadOnly { get => readOnly; set => Set(ref readOnly, value); }
        public bool AllowFocused { get => allowFocused; set => Set(ref allowFocused, value); }
        public BorderStyles BorderStyle { get => borderStyle; set => Set(ref borderStyle, value); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
        public void BeginInit() { }
        public void EndInit() => OnChanged();
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        int maxLength;
        public int MaxLength { get => maxLength; set => Set(ref maxLength, value); }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public ExportMode ExportMode { get; set; }
    }

    public class RepositoryItemComboBox : RepositoryItemTextEdit
    {
        TextEditStyles style;
        /// <summary>The owning combo box's own item list.</summary>
        public ComboBox.ObjectCollection Items { get; internal set; }
        /// <summary>
        /// This stub neither draws nor clicks buttons added here, unlike the library, which shows
        /// each one inside the editor.
        /// </summary>
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => style; set => Set(ref style, value); }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string caption;
        public string Caption { get => caption; set => Set(ref caption, value); }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemTextEdit
    {
        string caption;
        public string Caption { get => caption; set => Set(ref caption, value); }
        public HorzAlignment ImageAlignment { get; set; }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public bool ShowMenu { get; set; } = true;
    }
}

namespace DevExpress.XtraEditors
{
    public enum ImageAlignToText { None, LeftCenter }

    /// <summary>A push button: AcceptButton, CancelButton and DialogResult work as on any Button.</summary>
    public class SimpleButton : Button
    {
        public bool AutoWidthInLayoutControl { get; set; }
    }

    /// <summary>
    /// A label drawing its text with Appearance (colours, font, alignment, wrap), an optional image from
    /// Appearance.ImageList/ImageIndex, and with LineVisible a separator line after the text.
    /// </summary>
    public class LabelControl : Label
    {
        ImageAlignToText imageAlignToText; bool lineVisible;
        public LabelControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Appearance.Changed += (s, e) => Invalidate();
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// This stub never reads BorderStyle in OnPaint, so no border is drawn, whereas the
        /// library's LabelControl paints the chosen border around the label.
        /// </summary>
        public new BorderStyles BorderStyle { get; set; }
        public ImageAlignToText ImageAlignToText { get => imageAlignToText; set { imageAlignToText = value; Invalidate(); } }
        public bool LineVisible { get => lineVisible; set { lineVisible = value; Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            var a = Appearance; var g = e.Graphics; var r = ClientRectangle;
            if (!a.BackColor.IsEmpty && a.BackColor.A > 0)
                using (var b = new SolidBrush(a.BackColor)) g.FillRectangle(b, r);
            var img = a.GetImage();
            if (img != null)
            {
                if (imageAlignToText == ImageAlignToText.LeftCenter)
                {
                    g.DrawImage(img, r.X, r.Y + (r.Height - img.Height) / 2, img.Width, img.Height);
                    r.X += img.Width + 4; r.Width -= img.Width + 4;
                }
                else
                    g.DrawImage(img, Align(img.Size, r, a.ImageAlign));
            }
            var font = a.Font ?? Font;
            var t = a.TextOptions;
            var flags = (t.HAlignment == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : t.HAlignment == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left)
                | (t.VAlignment == VertAlignment.Top ? TextFormatFlags.Top : t.VAlignment == VertAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter)
                | (t.WordWrap == WordWrap.Wrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            var color = !Enabled ? SystemColors.GrayText : a.ForeColor.IsEmpty ? ForeColor : a.ForeColor;
            TextRenderer.DrawText(g, Text, font, r, color, flags);
            if (lineVisible)
            {
                int x = r.X + (string.IsNullOrEmpty(Text) ? 0 : TextRenderer.MeasureText(Text, font).Width + 4), y = r.Y + r.Height / 2;
                g.DrawLine(SystemPens.ControlDark, x, y, r.Right, y);
                g.DrawLine(SystemPens.ControlLightLight, x, y + 1, r.Right, y + 1);
            }
        }

        static Rectangle Align(Size s, Rectangle r, ContentAlignment a)
        {
            const ContentAlignment left = ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft;
            const ContentAlignment right = ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight;
            const ContentAlignment top = ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight;
            const ContentAlignment bottom = ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight;
            int x = (a & left) != 0 ? r.X : (a & right) != 0 ? r.Right - s.Width : r.X + (r.Width - s.Width) / 2;
            int y = (a & top) != 0 ? r.Y : (a & bottom) != 0 ? r.Bottom - s.Height : r.Y + (r.Height - s.Height) / 2;
            return new Rectangle(new Point(x, y), s);
        }
    }

    /// <summary>A captioned frame.</summary>
    public class GroupControl : GroupBox, ISupportInitialize
    {
        /// <summary>
        /// In this stub, BorderStyle and LookAndFeel are only stored and change nothing on screen,
        /// so the plain GroupBox frame is drawn whatever they hold, unlike the library, which
        /// paints the group by them.
        /// </summary>
        public BorderStyles BorderStyle { get; set; }
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A single-line text box; EditValueChanged follows every text change.</summary>
    public class TextEdit : TextBox
    {
        public TextEdit() : this(new RepositoryItemTextEdit()) { }
        protected TextEdit(RepositoryItemTextEdit properties)
        {
            Properties = properties;
            properties.Changed += (s, e) => ApplyProperties();
        }
        public RepositoryItemTextEdit Properties { get; }
        public event EventHandler EditValueChanged;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        void ApplyProperties()
        {
            var p = Properties;
            MaxLength = p.MaxLength > 0 ? p.MaxLength : 32767;
            ReadOnly = p.ReadOnly || !p.AllowFocused;
            if (!p.Appearance.BackColor.IsEmpty) BackColor = p.Appearance.BackColor;
            BorderStyle = p.BorderStyle == BorderStyles.NoBorder ? BorderStyle.None : p.BorderStyle == BorderStyles.Simple ? BorderStyle.FixedSingle : BorderStyle.Fixed3D;
            if (p.Appearance.TextOptions.WordWrap != Utils.WordWrap.Default) WordWrap = p.Appearance.TextOptions.WordWrap == Utils.WordWrap.Wrap;
        }
    }

    /// <summary>A multi-line, word-wrapping text box.</summary>
    public class MemoEdit : TextEdit
    {
        public MemoEdit() : base(new RepositoryItemMemoEdit())
        {
            Multiline = true; AcceptsReturn = true; ScrollBars = ScrollBars.Vertical;
        }
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
    }

    /// <summary>A drop-down list; TextEditStyle other than Standard makes it pick-only. A SelectedIndex out of range clears the selection.</summary>
    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox { Items = Items };
            Properties.Changed += (s, e) => DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
        }
        public RepositoryItemComboBox Properties { get; }
        public override int SelectedIndex
        {
            get => base.SelectedIndex;
            set => base.SelectedIndex = value >= 0 && value < Items.Count ? value : -1;
        }
    }

    /// <summary>A check box whose text is Properties.Caption.</summary>
    public class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            Properties.Changed += (s, e) => { if (Properties.Caption != null) Text = Properties.Caption; };
        }
        public RepositoryItemCheckEdit Properties { get; } = new RepositoryItemCheckEdit();
        public bool AutoSizeInLayoutControl { get; set; }
    }

    /// <summary>Shows Image centred.</summary>
    public class PictureEdit : PictureBox
    {
        public PictureEdit()
        {
            SizeMode = PictureBoxSizeMode.CenterImage;
            Properties.Changed += (s, e) =>
            {
                if (!Properties.Appearance.BackColor.IsEmpty) BackColor = Properties.Appearance.BackColor;
                BorderStyle = Properties.BorderStyle == BorderStyles.NoBorder || Properties.BorderStyle == BorderStyles.Default ? BorderStyle.None : BorderStyle.FixedSingle;
            };
        }
        public RepositoryItemPictureEdit Properties { get; } = new RepositoryItemPictureEdit();
    }

    /// <summary>A link showing Properties.Caption (or, without one, Text); Text holds the address opened on click.</summary>
    public class HyperLinkEdit : Control
    {
        readonly LinkLabel link = new LinkLabel { Dock = DockStyle.Fill, AutoSize = false, TextAlign = ContentAlignment.MiddleLeft };
        string address;
        public HyperLinkEdit()
        {
            Controls.Add(link);
            Properties.Changed += (s, e) => ShowCaption();
            // This stub opens the address straight away, with no OpenLink event first, unlike the
            // library's HyperLinkEdit, which raises OpenLink and lets a handler stop or change the
            // opening.
            link.LinkClicked += (s, e) =>
            {
                try { if (!string.IsNullOrEmpty(address)) System.Diagnostics.Process.Start(address); }
                catch (Exception) { }
            };
        }
        public RepositoryItemHyperLinkEdit Properties { get; } = new RepositoryItemHyperLinkEdit();
        public override string Text { get => address; set { address = value; ShowCaption(); } }
        void ShowCaption()
        {
            link.Text = string.IsNullOrEmpty(Properties.Caption) ? address : Properties.Caption;
            if (!Properties.Appearance.BackColor.IsEmpty && Properties.Appearance.BackColor.A == 255) BackColor = Properties.Appearance.BackColor;
        }
    }

    /// <summary>A list box showing each item's ToString().</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// This stub shows the standard Windows message box, not the library's own skinned dialog.
        /// </summary>
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
    }

    /// <summary>Arguments for owner-drawing one item of a list or combo drop-down.</summary>
    public class ListBoxDrawItemEventArgs : EventArgs { }
}
