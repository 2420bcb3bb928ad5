// Stand-in for DevExpress XtraEditors and DevExpress.Utils: the editors that the settings page
// uses, each a plain Windows Forms control, with the Properties and Appearance objects its
// designer code sets forwarded to that control. Called members only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.Utils
{
    public enum VertAlignment { Default, Top, Center, Bottom }

    public class TextOptions
    {
        public VertAlignment VAlignment { get; set; }
    }

    public class AppearanceOptions
    {
        /// <summary>
        /// Use flags are only stored: Font and ForeColor take effect on assignment whatever they
        /// hold, while DevExpress applies such a setting only while its Use flag is set.
        /// </summary>
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBorderColor { get; set; }
    }

    /// <summary>Colours and font of an editor, passed on to its control when set.</summary>
    public class AppearanceObject
    {
        private readonly Control owner;

        public AppearanceObject(Control owner)
        {
            this.owner = owner;
            TextOptions = new TextOptions();
            Options = new AppearanceOptions();
        }

        public TextOptions TextOptions { get; private set; }
        public AppearanceOptions Options { get; private set; }
        public Color BorderColor { get; set; }
        public Font Font { get { return owner.Font; } set { owner.Font = value; } }
        public Color ForeColor { get { return owner.ForeColor; } set { owner.ForeColor = value; } }
        public Color BackColor { get { return owner.BackColor; } set { owner.BackColor = value; } }
        public Color BackColor2 { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple }
    public enum ButtonPredefines { Ellipsis, Combo }
    public enum PictureSizeMode { Clip, Stretch, Zoom }
    public enum TextEditStyles { Standard, DisableTextEditor }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; private set; }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; private set; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, Numeric }

    public class MaskProperties
    {
        public string EditMask { get; set; }
        public MaskType MaskType { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    /// <summary>An editor's settings; each one that has a Windows Forms meaning is passed on to the editor's control.</summary>
    public class RepositoryItem : ISupportInitialize
    {
        private readonly Control owner;

        public RepositoryItem(Control owner)
        {
            this.owner = owner;
            Appearance = new AppearanceObject(owner);
            // Shares the owner with Appearance, so these settings change the control at once and
            // always, not only while it has focus as in DevExpress.
            AppearanceFocused = new AppearanceObject(owner);
            Buttons = new List<EditorButton>();
            // Mask settings are only stored and no input is restricted, whereas a DevExpress
            // Numeric mask lets only numbers be typed.
            Mask = new Mask.MaskProperties();
        }

        public AppearanceObject Appearance { get; private set; }
        public AppearanceObject AppearanceFocused { get; private set; }
        public List<EditorButton> Buttons { get; private set; }
        public Mask.MaskProperties Mask { get; private set; }
        public bool AllowFocused { get { return owner.TabStop; } set { owner.TabStop = value; } }
        public string Caption { get { return owner.Text; } set { owner.Text = value; } }
        public BorderStyles BorderStyle { get; set; }
        public ComboBox.ObjectCollection Items { get { return ((ComboBox)owner).Items; } }
        public bool ReadOnly { get { return ((TextBox)owner).ReadOnly; } set { ((TextBox)owner).ReadOnly = value; } }

        public PictureSizeMode SizeMode
        {
            get { return ((PictureBox)owner).SizeMode == PictureBoxSizeMode.Zoom ? PictureSizeMode.Zoom : PictureSizeMode.Clip; }
            set { ((PictureBox)owner).SizeMode = value == PictureSizeMode.Zoom ? PictureBoxSizeMode.Zoom : value == PictureSizeMode.Stretch ? PictureBoxSizeMode.StretchImage : PictureBoxSizeMode.Normal; }
        }

        public TextEditStyles TextEditStyle
        {
            get { return ((ComboBox)owner).DropDownStyle == ComboBoxStyle.DropDownList ? TextEditStyles.DisableTextEditor : TextEditStyles.Standard; }
            set { ((ComboBox)owner).DropDownStyle = value == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A label; Vertical auto size keeps the width and grows the height to the wrapped text.</summary>
    public class LabelControl : Label
    {
        private LabelAutoSizeMode autoSizeMode;

        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; private set; }

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set { autoSizeMode = value; AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal; FitHeight(); }
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); FitHeight(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); FitHeight(); }

        private void FitHeight()
        {
            if (autoSizeMode == LabelAutoSizeMode.Vertical && Width > 0)
            {
                int height = TextRenderer.MeasureText(Text, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak).Height;
                if (height != Height) Height = height;
            }
        }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit() { Properties = new RepositoryItem(this); }
        public RepositoryItem Properties { get; private set; }
    }

    /// <summary>A text box whose EditValue is its text; EditValueChanged follows each change.</summary>
    public class TextEdit : TextBox
    {
        public TextEdit() { Properties = new RepositoryItem(this); }
        public RepositoryItem Properties { get; private set; }
        public event EventHandler EditValueChanged;
        /// <summary>
        /// EditValue is always the text as a string: assigning 5 reads back "5", whereas DevExpress
        /// keeps the assigned object.
        /// </summary>
        public object EditValue { get { return Text; } set { Text = Convert.ToString(value); } }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); if (EditValueChanged != null) EditValueChanged(this, e); }
    }

    /// <summary>A text box with a button at its right end that raises ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        public ButtonEdit()
        {
            // One "..." button is always shown, whatever Properties.Buttons holds or its Kind
            // says, while DevExpress draws one button per entry.
            var button = new Button { Text = "...", Dock = DockStyle.Right, Width = 24, Cursor = Cursors.Default };
            button.Click += (s, e) => { if (ButtonClick != null) ButtonClick(this, new ButtonPressedEventArgs(Properties.Buttons.Count > 0 ? Properties.Buttons[0] : null)); };
            Controls.Add(button);
        }

        public event ButtonPressedEventHandler ButtonClick;
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit() { Properties = new RepositoryItem(this); }
        public RepositoryItem Properties { get; private set; }
        public object EditValue { get { return SelectedItem ?? Text; } set { Text = Convert.ToString(value); } }
    }

    /// <summary>A link whose EditValue is the address that a click opens.</summary>
    public class HyperLinkEdit : LinkLabel
    {
        public HyperLinkEdit() { Properties = new RepositoryItem(this); }
        public RepositoryItem Properties { get; private set; }
        public object EditValue { get { return Text; } set { Text = Convert.ToString(value); } }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            try { Process.Start(Text); } catch (Exception) { }
        }
    }

    public class PictureEdit : PictureBox
    {
        public PictureEdit() { Properties = new RepositoryItem(this); }
        public RepositoryItem Properties { get; private set; }
        /// <summary>
        /// Only an Image is kept; any other value, such as a byte array that DevExpress would load
        /// as a picture, clears the picture.
        /// </summary>
        public object EditValue { get { return Image; } set { Image = value as Image; } }
    }
}
