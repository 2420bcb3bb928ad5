/*
 * An owner-drawn WinForms button that paints its own background for hover, pressed and checked
 * states, then centers either a bitmap or one of four built-in text glyphs chosen by Id. The mouse
 * overrides update private hover and pressed flags, and those setters call Invalidate only when
 * the value changes, so each real state change costs one repaint. A click either raises ItemClick
 * directly or, in check mode, toggles IsChecked, whose setter raises ItemClick. Colors are cached
 * as brushes and a pen; the color setters replace them and Dispose releases them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ZuneFramework.Forms
{
    [DefaultEvent("ItemClick")]
    public class ZuneHoverButton : Control, IZuneToolTip
    {
        #region Events
        /// <summary>
        /// Raised once per click in both modes: from OnMouseClick for plain buttons, or from the
        /// IsChecked setter when the checked state actually changes.
        /// </summary>
        public event ItemClickItemEvent ItemClick;
        public delegate void ItemClickItemEvent(ZuneHoverButton sender);
        #endregion

        #region Properties
        /// <summary>
        /// Selects the glyph drawn when ButtonImage is null: values 1 to 4 each draw a styled
        /// letter, and any other value draws nothing.
        /// </summary>
        private int id;
        private Color checkedColor = Color.FromArgb(194, 213, 242);
        private Color pressedColor = Color.FromArgb(163, 189, 227);
        private Color checkedHoverColor = Color.FromArgb(213, 225, 242);
        private Color checkedHoverBdr = Color.FromArgb(163, 189, 227);

        /// <summary>
        /// These brushes and the pen start with the same colors as the fields above, and the
        /// setters keep the two in step. OnPaint draws only with these objects, never with the
        /// Color fields.
        /// </summary>
        private Brush checkedBrush = new SolidBrush(Color.FromArgb(194, 213, 242));
        private Brush pressedBrush = new SolidBrush(Color.FromArgb(163, 189, 227));
        private Brush checkedHoverBrush = new SolidBrush(Color.FromArgb(213, 225, 242));
        private Pen checkedHoverBdrPen = new Pen(Color.FromArgb(163, 189, 227));

        private Bitmap img;
        private bool isCheckButton;
        private bool isChecked;
        private bool isHover;
        private bool isPressed;

        private IContainer components;

        public int Id
        {
            get { return id; }
            set { id = value; Invalidate(); }
        }

        public Color ColorChecked
        {
            get { return checkedColor; }
            set {
                // The setter disposes the old brush before replacing it, but it does not call
                // Invalidate, so a new color only appears on the next repaint.
                if (checkedBrush != null) checkedBrush.Dispose();
                checkedColor = value;
                checkedBrush = new SolidBrush(value);
            }
        }
        public Color ColorPressed
        {
            get { return pressedColor; }
            set {
                if (pressedBrush != null) pressedBrush.Dispose();
                pressedColor = value;
                pressedBrush = new SolidBrush(value);
            }
        }
        public Color ColorCheckedHover
        {
            get { return checkedHoverColor; }
            set {
                if (checkedHoverBrush != null) checkedHoverBrush.Dispose();
                checkedHoverColor = value;
                checkedHoverBrush = new SolidBrush(value);
            }
        }
        public Color ColorCheckedHoverBorder
        {
            get { return checkedHoverBdr; }
            set {
                if (checkedHoverBdrPen != null) checkedHoverBdrPen.Dispose();
                checkedHoverBdr = value;
                checkedHoverBdrPen = new Pen(checkedHoverBdr);
            }
        }

        public Bitmap ButtonImage
        {
            get { return img; }
            set {
                // The comparison is by reference, so assigning the same Bitmap again does not
                // repaint. Dispose never touches img, so the caller keeps ownership of the bitmap.
                if (img != value)
                {
                    img = value;
                    Invalidate();
                }
            }
        }

        [Category("Data")]
        [Description("Select if button is a checked/unchecked or a press button")]
        public bool IsCheckedButton
        {
            get { return isCheckButton; }
            set
            {
                if (isCheckButton != value)
                {
                    isCheckButton = value;
                    Invalidate();
                }
            }
        }

        [Category("Data")]
        [Description("Button check/uncheck status")]
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Setting the current value is a no-op and raises nothing. A real change raises
                // ItemClick even when IsCheckedButton is false, because this setter does not check
                // the mode.
                if (isChecked != value)
                {
                    isChecked = value;
                    Invalidate();
                    if (ItemClick != null) ItemClick(this);
                }
            }
        }
        /// <summary>
        /// Changes the checked state and repaints without raising ItemClick. For example, a handler
        /// can uncheck sibling buttons this way without re-entering ItemClick handlers.
        /// </summary>
        public void SetCheckUnnoticed(bool bst)
        {
            if (bst != isChecked)
            {
                isChecked = bst;
                Invalidate();
            }
        }

        private bool IsHover
        {
            get { return isHover; }
            set
            {
                if (isHover != value)
                {
                    isHover = value;
                    Invalidate();
                }
            }
        }

        private bool IsPressed
        {
            get { return isPressed; }
            set
            {
                if (isPressed != value)
                {
                    isPressed = value;
                    Invalidate();
                }
            }
        }

        public string ToolTip { get; set; }
        #endregion

        public ZuneHoverButton()
        {
            BackColor = Color.White;
            InitializeComponent();
            // Double buffering makes each Invalidate from a hover or press change repaint as one
            // frame.
            DoubleBuffered = true;
        }

        #region Overrided Methods
        /// <summary>
        /// Drawing order is the design-time outline, then the state background, then the image or
        /// glyph on top. When the button is neither hovered nor checked, no fill is drawn and the
        /// BackColor painted underneath shows through.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (DesignMode)
            {
                using (Pen pen = new Pen(Color.LightGray))
                {
                    pen.DashStyle = DashStyle.Dash;
                    pe.Graphics.DrawRectangle(pen, new Rectangle(2, 2, Width - 4, Height - 4));
                }
            }

            // The pressed shade needs hover as well. After a press, dragging the pointer off the
            // control falls back to the checked or empty look until the button is released.
            if (IsPressed && IsHover)
            {
                pe.Graphics.FillRectangle(pressedBrush, ClientRectangle);
            }
            else
            {
                if (IsHover)
                {
                    pe.Graphics.FillRectangle(checkedHoverBrush, ClientRectangle);
                    // Width - 1 and Height - 1 keep the one-pixel outline inside the client area,
                    // since a pen outline extends one pixel past the right and bottom of the given
                    // size.
                    if (IsCheckedButton && IsChecked) pe.Graphics.DrawRectangle(checkedHoverBdrPen, 0, 0, Width - 1, Height - 1);
                }
                else
                {
                    if (IsCheckedButton && IsChecked) pe.Graphics.FillRectangle(checkedBrush, ClientRectangle);
                }
            }

            if (ButtonImage != null)
            {
                // The image is centered at its native size. For example, a 16-pixel image in the
                // default 22-pixel width gives x = 3. An image larger than the control gets a
                // negative offset and is cropped on both sides.
                int x = (Width - ButtonImage.Width) / 2;
                int y = (Height - ButtonImage.Height) / 2;
                pe.Graphics.DrawImage(ButtonImage, new Rectangle(x, y, ButtonImage.Width, ButtonImage.Height));
            }
            else // draw predefined symbol
            {
                pe.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                // Each Id block creates and disposes its own Font. With no ButtonImage set, only
                // an Id of 1 to 4 draws anything.
                if (Id == 1)
                {
                    using (Font f = new Font("Segoe UI", 8.0f, FontStyle.Bold))
                    {
                        // Centering on both axes within ClientRectangle, together with NoWrap,
                        // keeps the glyph on one line in the middle of the small button.
                        StringFormat sf = new StringFormat();
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Alignment = StringAlignment.Center;
                        sf.FormatFlags = StringFormatFlags.NoWrap;
                        pe.Graphics.DrawString("G", f, Brushes.DimGray, ClientRectangle, sf);
                        sf.Dispose();
                    }
                }
                if (Id == 2)
                {
                    using (Font f = new Font("Segoe UI", 8.0f, FontStyle.Bold | FontStyle.Italic))
                    {
                        StringFormat sf = new StringFormat();
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Alignment = StringAlignment.Center;
                        sf.FormatFlags = StringFormatFlags.NoWrap;
                        pe.Graphics.DrawString("C", f, Brushes.DimGray, ClientRectangle, sf);
                        sf.Dispose();
                    }
                }
                if (Id == 3)
                {
                    using (Font f = new Font("Segoe UI", 8.0f, FontStyle.Bold | FontStyle.Underline))
                    {
                        StringFormat sf = new StringFormat();
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Alignment = StringAlignment.Center;
                        sf.FormatFlags = StringFormatFlags.NoWrap;
                        pe.Graphics.DrawString("U", f, Brushes.DimGray, ClientRectangle, sf);
                        sf.Dispose();
                    }
                }
                if (Id == 4)
                {
                    using (Font f = new Font("Segoe UI", 8.0f, FontStyle.Strikeout))
                    {
                        StringFormat sf = new StringFormat();
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Alignment = StringAlignment.Center;
                        sf.FormatFlags = StringFormatFlags.NoWrap;
                        pe.Graphics.DrawString("abc", f, Brushes.DimGray, ClientRectangle, sf);
                        sf.Dispose();
                    }
                }
            }

            base.OnPaint(pe);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // WinForms captures the mouse while a button is held down, so move events keep
            // arriving outside the bounds. This test then clears hover, which removes the pressed
            // shade when the pointer is dragged away.
            if (ClientRectangle.Contains(e.Location)) IsHover = true; else IsHover = false;
            base.OnMouseMove(e);
        }
        protected override void OnMouseHover(EventArgs e)
        {
            IsHover = true;
            base.OnMouseHover(e);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            IsHover = true;
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            IsHover = false;
            base.OnMouseLeave(e);
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // The toggle goes through the property, so the IsChecked setter raises the event. The
            // else keeps check mode from raising ItemClick a second time.
            if (IsCheckedButton) IsChecked = !IsChecked;
            else if (ItemClick != null) ItemClick(this);
            
            base.OnMouseClick(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Any mouse button sets the pressed state. The matching OnMouseUp clears it.
            IsPressed = true;
            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            IsPressed = false;
            base.OnMouseUp(e);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The cached brushes and pen are released only on an explicit dispose, never from a
            // finalizer path. The caller-owned ButtonImage is left alone.
            if (disposing)
            {
                checkedBrush.Dispose();
                pressedBrush.Dispose();
                checkedHoverBrush.Dispose();
                checkedHoverBdrPen.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Sets the default 22 by 23 size. The layout is suspended, and then resumed without
        /// forcing a layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZuneHoverButton
            // 
            this.Size = new System.Drawing.Size(22, 23);
            this.ResumeLayout(false);

        }
    }
}
