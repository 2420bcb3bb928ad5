/*
 * Implements a borderless window that paints its own chrome: a caption, a gradient marker, a one
 * pixel border, a size grip, a progress line and small image buttons for close, maximize,
 * minimize, options and back. The buttons are FakeButton objects kept in one list, created in
 * OnLoad or by the CloseButton and OptionsButton setters, drawn in OnPaint and driven by the mouse
 * handlers, which set their hover and pressed flags. WndProc answers hit-test messages so that the
 * edges resize the window, the buttons stay clickable and the rest of the upper area drags it.
 * Property setters change shared drawing state such as the caption font, the gradient brush and
 * the animation step, then invalidate, and OnPaintBackground draws from that state. With the
 * search box enabled, typing or pasting opens a search prompt whose result is reported through the
 * SearchText event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Drawing.Drawing2D;
using ZuneFramework.Properties;

namespace ZuneFramework.Forms
{
    public class ZuneForm : Form
    {
        private class FakeButton
        {
            /// <summary>
            /// Must be set before Size or Location, because both setters read Owner.Width and
            /// Owner.Height; the parameterless constructor leaves it null.
            /// </summary>
            public Form Owner;
            private Size size = new Size(0, 0);
            /// <summary>
            /// Gaps from the button's right and bottom edges to the owner's edges, captured
            /// whenever Size or Location is set; ScreenRectangle uses them to keep those gaps when
            /// the owner is resized.
            /// </summary>
            private Size asize = new Size(0, 0);
            private Point location = new Point(0, 0);
            Point alocation = new Point(0, 0);
            /// <summary>
            /// Only the Right and Bottom flags, alone or paired with Left and Top, change the
            /// rectangle; Top|Left or no flags keep the stored location.
            /// </summary>
            public AnchorStyles Anchor;

            /// <summary>
            /// Hover and pressed only pick the image in Paint; the form's mouse handlers decide
            /// what a click does.
            /// </summary>
            private bool isHover = false;
            private bool isPressed = false;
            private bool isEnabled = true;

            public int Id = 0;

            public Bitmap DefaultImage = null;
            public Bitmap HoverImage = null;
            public Bitmap DisabledImage = null;

            /// <summary>
            /// Picks the image in priority order: the disabled image when disabled and one is set,
            /// otherwise the hover image while hovered and not pressed, otherwise the default, so a
            /// held button shows its default look. The image is drawn at its own pixel size at the
            /// anchored location, not scaled to Size.
            /// </summary>
            public void Paint(Graphics g)
            {
                Bitmap drawImage = DefaultImage;

                if (IsHover && !IsPressed)
                    drawImage = HoverImage;

                if (isEnabled == false)
                {
                    if (DisabledImage != null)
                        drawImage = DisabledImage;
                }

                g.DrawImage(drawImage, this.Location.X, this.Location.Y, drawImage.Width, drawImage.Height);
            }

            public FakeButton(Form owner)
            {
                Owner = owner;
            }

            public FakeButton()
            {

            }

            /// <summary>
            /// The getter returns the anchored size. The setter recomputes asize from the new size
            /// and the current location, and the Location setter does the same, so Size and
            /// Location may be set in either order.
            /// </summary>
            public Size Size
            {
                get
                {
                    return ScreenRectangle.Size;
                }
                set
                {
                    this.size = value;
                    asize = new Size(Owner.Width - this.location.X - this.size.Width, Owner.Height - this.location.Y - this.size.Height);
                }
            }

            /// <summary>
            /// The getter returns the anchored position. Setting it recaptures the gaps against the
            /// owner's current size, which is why MarkerKind can shift buttons vertically by
            /// reading and writing Location without losing their right-edge anchoring.
            /// </summary>
            public Point Location
            {
                get
                {
                    return ScreenRectangle.Location;
                }
                set
                {
                    this.location = value;
                    alocation = location;
                    asize = new Size(Owner.Width - this.location.X - this.size.Width, Owner.Height - this.location.Y - this.size.Height);
                }
            }

            /// <summary>
            /// Worked example: with the owner 700 wide, a button at x 672 and width 11 gives
            /// asize.Width 17. After the owner widens to 800, a Top|Right button lands at x = 800 -
            /// 11 - 17 = 772, which keeps the 17 pixel gap.
            /// </summary>
            public Rectangle ScreenRectangle
            {
                get
                {
                    int x = location.X;
                    int y = location.Y;
                    int width = size.Width;
                    int height = size.Height;
                    if ((Anchor & AnchorStyles.Right) != 0)
                    {
                        if ((Anchor & AnchorStyles.Left) == 0)
                        {
                            x = Owner.Width - width - asize.Width;
                        }
                        else
                        {
                            width = Owner.Width - asize.Width;
                        }
                    }
                    if ((Anchor & AnchorStyles.Bottom) != 0)
                    {
                        // Bottom without Top mirrors the horizontal case: y is recomputed so the
                        // captured bottom gap stays the same.
                        if ((Anchor & AnchorStyles.Top) == 0)
                        {
                            y = Owner.Height - height - asize.Height;
                        }
                        else
                        {
                            height = Owner.Height - asize.Height;
                        }
                    }
                    return new Rectangle(x, y, width, height);
                }
            }

            /// <summary>
            /// Same size as ScreenRectangle, but placed at the origin, which gives the button's own
            /// coordinate space.
            /// </summary>
            public Rectangle ClientRectangle
            {
                get
                {
                    return new Rectangle(new Point(0, 0), this.ScreenRectangle.Size);
                }
            }

            /// <summary>
            /// Changing hover also clears the pressed flag, so leaving and re-entering a button
            /// while holding the mouse does not show it pressed. Only a real change invalidates,
            /// and only the button's rectangle.
            /// </summary>
            public bool IsHover
            {
                get
                {
                    return isHover;
                }
                set
                {
                    if (this.isHover != value)
                    {
                        this.isHover = value;
                        this.isPressed = false;
                        this.Owner.Invalidate(this.ScreenRectangle);
                    }
                }
            }

            /// <summary>
            /// Like IsHover, this repaints only on a real change and only over the button's area.
            /// </summary>
            public bool IsPressed
            {
                get
                {
                    return isPressed;
                }
                set
                {
                    if (this.isPressed != value)
                    {
                        this.isPressed = value;
                        this.Owner.Invalidate(this.ScreenRectangle);
                    }
                }
            }

            /// <summary>
            /// When disabled, Paint uses DisabledImage if one is set; only the back button in this
            /// form sets one.
            /// </summary>
            public bool Enabled
            {
                get
                {
                    return this.isEnabled;
                }
                set
                {
                    if (this.isEnabled != value)
                    {
                        this.isEnabled = value;
                        this.Owner.Invalidate(this.ScreenRectangle);
                    }
                }
            }
        }

        /// <summary>
        /// DisplaySmall makes OnLoad create the small back button; the mode is read only there.
        /// </summary>
        public enum BackArrowModes
        {
            Hidden,
            DisplaySmall
        }

        /// <summary>
        /// Selects where CreateGradient places the gradient: a side block, a full-width strip at
        /// the top or bottom, a short bar for message boxes, or nothing.
        /// </summary>
        public enum MarkerKinds
        {
            None,
            SideBlock,
            TopBar,
            MessageBox,
            BottomBar
        }

        /// <summary>
        /// Each value applied in the TitleKind setter picks the caption font, position and brush;
        /// None stops the caption from being drawn.
        /// </summary>
        public enum TitleKinds
        {
            None,
            Genesis,
            ZuneFramework,
            MessageBox,
            ZuneFrameworkCaps
        }

        /// <summary>
        /// Starting drawing state for the default SideBlock marker and Genesis title.
        /// CreateGradient replaces the gradient fields on the first paint because validGradient
        /// starts false, and the constructor or TitleKind replace the caption values.
        /// </summary>
        Rectangle GradientRect = new Rectangle(0, 32, 15, 53); 
        Brush GradientBrush = new LinearGradientBrush(new Rectangle(0, 5, 15, 53), Color.FromArgb(241, 13, 161), Color.FromArgb(233, 82, 20), 270.0f, false);
        Font CaptionFont = new Font("Segoe UI Light", 30, FontStyle.Regular);
        /// <summary>
        /// The negative offset starts the large 30 point caption above and left of the client
        /// origin, so its top-left part is cut off by the form edges.
        /// </summary>
        Point CaptionPosition = new Point(-10, -20);
        Brush CaptionBrush = Brushes.WhiteSmoke;

        /// <summary>
        /// Adds or removes the close button (Id 1) in the button list right away, with the same
        /// placement as OnLoad: 28 pixels from the right, and 15 pixels down under a TopBar marker
        /// so it clears the 7 pixel strip, otherwise 8.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Buttons")]
        public bool CloseButton
        {
            get
            {
                return showCloseButton;
            }
            set
            {
                if (showCloseButton != value)
                {
                    showCloseButton = value;
                    if (showCloseButton == false)
                    {
                        FakeButtons.RemoveAll((v) => v.Id == 1);
                    }
                    else
                    {
                        int offTop = MarkerKind == ZuneForm.MarkerKinds.TopBar ? 15 : 8;

                        FakeButton BtnClose = new FakeButton(this);
                        BtnClose.Size = new Size(11, 11);
                        BtnClose.Location = new Point(Width - 28, offTop);
                        BtnClose.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                        BtnClose.DefaultImage = Resources.button_close; BtnClose.HoverImage = Resources.button_close_hover;
                        BtnClose.Id = 1;
                        FakeButtons.Add(BtnClose);
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Works like CloseButton for the options button (Id 5), which is 14 pixels square and 94
        /// pixels from the right; WndProc raises OptionsClick when the mouse is released over it.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Buttons")]
        public bool OptionsButton
        {
            get
            {
                return showOptionsButton;
            }
            set
            {
                if (showOptionsButton != value)
                {
                    showOptionsButton = value;
                    if (showOptionsButton == false)
                    {
                        FakeButtons.RemoveAll((v) => v.Id == 5);
                    }
                    else
                    {
                        int offTop = MarkerKind == ZuneForm.MarkerKinds.TopBar ? 15 : 8;

                        FakeButton BtnOptions = new FakeButton(this);
                        BtnOptions.Size = new Size(14, 14);
                        BtnOptions.Location = new Point(Width - 94, offTop);
                        BtnOptions.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                        BtnOptions.DefaultImage = Resources.options; BtnOptions.HoverImage = Resources.options_hover;
                        BtnOptions.Id = 5;
                        FakeButtons.Add(BtnOptions);
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// By default the close button is shown and the options button is hidden; OnLoad reads
        /// these flags to build the initial buttons.
        /// </summary>
        bool showCloseButton = true;
        bool showOptionsButton = false;

        /// <summary>
        /// When set, OnPaintBackground draws the form icon at a spot chosen by MarkerKind.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Force icon display")]
        public bool ForceIconDisplay
        {
            get
            {
                return forceIconDisplay;
            }
            set
            {
                if (forceIconDisplay != value)
                {
                    forceIconDisplay = value;
                    Invalidate();
                }
            }
        }

        bool forceIconDisplay = false;
        bool forceSystemMenuBehaviour = false;

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Close window by double click top left")]
        public bool ForceSystemMenuBehaviour
        {
            get
            {
                return forceSystemMenuBehaviour;
            }
            set
            {
                forceSystemMenuBehaviour = value;
            }
        }

        /// <summary>
        /// The caption is drawn in the background paint rather than by a native title bar, so a
        /// text change needs a repaint.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            this.Invalidate();
            base.OnTextChanged(e);
        }

        TitleKinds titleKind = TitleKinds.Genesis;

        /// <summary>
        /// Genesis lowercases Text itself and MessageBox uppercases it; assigning Text goes through
        /// OnTextChanged and repaints. Fonts fall back to Microsoft Sans Serif when IsWindowsXP is
        /// true. Painting still lowercases every kind except ZuneFrameworkCaps, whatever case Text
        /// holds.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Title display mode")]
        public TitleKinds TitleKind
        {
            get
            {
                return titleKind;
            }
            set
            {
                if (titleKind != value)
                {
                    this.titleKind = value;
                    if (titleKind == TitleKinds.Genesis)
                    {
                        string fontName = IsWindowsXP ? "Microsoft Sans Serif" : "Segoe UI Light";
                        CaptionFont = new Font(fontName, 30, FontStyle.Regular);
                        // The Genesis caption sits 7 pixels lower under a TopBar marker (-13
                        // instead of -20) to clear the top strip; the MarkerKind setter applies
                        // the same rule.
                        CaptionPosition = MarkerKind == MarkerKinds.TopBar ? new Point(-10, -13) : new Point(-10, -20);
                        CaptionBrush = Brushes.WhiteSmoke;
                        this.Text = this.Text.ToLower();
                    }

                    if (titleKind == TitleKinds.ZuneFramework)
                    {
                        string fontName = IsWindowsXP ? "Microsoft Sans Serif" : "Segoe UI";
                        CaptionFont = new Font(fontName, 18, FontStyle.Regular);
                        CaptionPosition = new Point(10, 10);
                        CaptionBrush = Brushes.Gray;
                    }

                    if (titleKind == TitleKinds.MessageBox)
                    {
                        string fontName = IsWindowsXP ? "Microsoft Sans Serif" : "Segoe UI";
                        CaptionFont = new Font(fontName, 14, FontStyle.Regular);
                        CaptionPosition = new Point(25, 34);
                        CaptionBrush = Brushes.Gray;
                        this.Text = this.Text.ToUpper();
                    }

                    if (titleKind == TitleKinds.ZuneFrameworkCaps)
                    {
                        string fontName = IsWindowsXP ? "Microsoft Sans Serif" : "Segoe UI Semibold";
                        CaptionFont = new Font(fontName, 18, FontStyle.Regular);
                        CaptionPosition = new Point(10, 10);
                        CaptionBrush = Brushes.DimGray;
                    }

                    this.Invalidate();
                }
            }
        }

        MarkerKinds markerKind = MarkerKinds.SideBlock;

        /// <summary>
        /// Forces the gradient to be rebuilt, realigns a Genesis caption and moves every existing
        /// button to y 15 under TopBar or 8 otherwise, keeping each button's current x.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Gradient bar display mode")]
        public MarkerKinds MarkerKind
        {
            get
            {
                return markerKind;
            }
            set
            {
                if (markerKind != value)
                {
                    this.markerKind = value;
                    validGradient = false;

                    if (TitleKind == TitleKinds.Genesis)
                        CaptionPosition = MarkerKind == MarkerKinds.TopBar ? new Point(-10, -13) : new Point(-10, -20);

                    if (MarkerKind == MarkerKinds.TopBar)
                    {
                        foreach (FakeButton fakebtn in FakeButtons)
                            fakebtn.Location = new Point(fakebtn.Location.X, 15);
                    }
                    else
                    {
                        foreach (FakeButton fakebtn in FakeButtons)
                            fakebtn.Location = new Point(fakebtn.Location.X, 8);
                    }
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Min and max set the scale that ProgressToPixel maps onto ProgressBarRect; changing
        /// either one does not repaint by itself.
        /// </summary>
        double progressMinValue = 0;

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Show progress bar")]
        public double ProgressMinValue
        {
            get
            {
                return progressMinValue;
            }
            set { progressMinValue = value; }
        }

        double progressMaxValue = 100;

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Show progress bar")]
        public double ProgressMaxValue
        {
            get
            {
                return progressMaxValue;
            }
            set { progressMaxValue = value; }
        }

        /// <summary>
        /// Set in OnResize to a 13 pixel strip inset 4 pixels on each side along the bottom; it
        /// stays empty until the first resize.
        /// </summary>
        Rectangle ProgressBarRect;

        /// <summary>
        /// Maps ProgressBarValue linearly onto the strip and returns an x coordinate. Example: a
        /// 700 wide form gives a strip at Left 4 and Width 692, and a value of 50 on 0..100 gives
        /// 50 * 692 / 100 = 346, so x is 350. When min equals max the offset is 0, so the end sits
        /// at Left and no bar is drawn.
        /// </summary>
        int ProgressToPixel
        {
            get
            {
                int scrVal = (int)((ProgressMaxValue != ProgressMinValue) ? ((ProgressBarValue - ProgressMinValue) * ProgressBarRect.Width / (ProgressMaxValue - ProgressMinValue)) : 0.0);
                return scrVal + ProgressBarRect.Left;
            }
        }

        double progressCurrentValue = 0;

        /// <summary>
        /// Repaints only the progress strip, and only when the value changes; values of 0 or less
        /// draw no bar.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Show progress bar")]
        public double ProgressBarValue
        {
            get
            {
                return progressCurrentValue;
            }
            set
            {
                if (value != progressCurrentValue)
                {
                    progressCurrentValue = value;
                    this.Invalidate(ProgressBarRect);
                }
            }
        }

        /// <summary>
        /// Created the first time ProgressAnimation is started and reused afterwards, so only one
        /// Tick handler is ever attached.
        /// </summary>
        Timer wTimer;

        /// <summary>
        /// iProgressAniStep is the x of the moving highlight's center, with -1 meaning stopped,
        /// which the ProgressAnimation getter checks. iProgressAniDir is +1 or -1 and keeps its
        /// value between starts.
        /// </summary>
        int iProgressAniStep = -1;
        int iProgressAniDir = 1;

        /// <summary>
        /// Starting does nothing when MarkerKind is None. The highlight starts at half the width
        /// and moves 10 pixels every 50 ms, turning back past three quarters or below one quarter
        /// of the width. Example: at width 700 it starts at 350, climbs to 530 (the first value
        /// above 525), falls to 170 (the first below 175), then climbs again. Each tick invalidates
        /// only GradientRect.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Start gradient bar animation")]
        public bool ProgressAnimation
        {
            get
            {
                return iProgressAniStep >= 0;
            }
            set
            {
                if (value == false)
                {
                    if (wTimer != null) wTimer.Enabled = false;
                    iProgressAniStep = -1;
                    this.Invalidate(GradientRect);
                }
                else
                {
                    if (MarkerKind != ZuneForm.MarkerKinds.None)
                    {
                        this.iProgressAniStep = this.Width / 2;

                        if (wTimer == null)
                        {
                            wTimer = new Timer();
                            wTimer.Interval = 50;
                            wTimer.Tick += (sender, e) =>
                            {
                                if (iProgressAniDir > 0)
                                {
                                    iProgressAniStep += 10;
                                    if (iProgressAniStep > (this.Width * 3 / 4))
                                        iProgressAniDir = -1;
                                }
                                else
                                {
                                    iProgressAniStep -= 10;
                                    if (iProgressAniStep < (this.Width / 4))
                                        iProgressAniDir = 1;
                                }

                                this.Invalidate(GradientRect);
                            };
                        }
                        wTimer.Enabled = true;
                        this.Invalidate(GradientRect);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds GradientRect and GradientBrush only when validGradient is false, then marks
        /// them valid; callers clear the flag when the marker kind or colors change, or, for
        /// full-width bars, when the size changes. The angle sets the direction of the color run.
        /// For None no case matches and the old values stay, but painting skips None.
        /// </summary>
        private void CreateGradient()
        {
            if (validGradient == false)
            {
                switch (this.markerKind)
                {
                    case ZuneForm.MarkerKinds.TopBar:
                        GradientRect = new Rectangle(0, 0, this.Width, 7);
                        GradientBrush = new LinearGradientBrush(GradientRect, this.StartGradient, this.EndGradient, 180.0f);
                        break;
                    case ZuneForm.MarkerKinds.BottomBar:
                        GradientRect = new Rectangle(0, this.Height - 8, this.Width, 7);
                        GradientBrush = new LinearGradientBrush(GradientRect, this.StartGradient, this.EndGradient, 180.0f);
                        break;
                    case ZuneForm.MarkerKinds.MessageBox:
                        GradientRect = new Rectangle(30, 25, 109, 6);
                        GradientBrush = new LinearGradientBrush(GradientRect, this.StartGradient, this.EndGradient, 0.0f);
                        break;
                    case ZuneForm.MarkerKinds.SideBlock:
                        GradientRect = new Rectangle(0, 32, 15, 53);
                        GradientBrush = new LinearGradientBrush(GradientRect, this.StartGradient, this.EndGradient, 270.0f);
                        break;
                }

                validGradient = true;
            }
        }

        /// <summary>
        /// False makes the next CreateGradient call rebuild the rectangle and brush.
        /// </summary>
        bool validGradient = false;
        Color startGradient = Color.FromArgb(241, 13, 161);

        /// <summary>
        /// The setter clears validGradient but does not invalidate, so a new color appears only at
        /// the next repaint; EndGradient behaves the same way.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Begin gradient color")]
        public Color StartGradient
        {
            get
            {
                return startGradient;
            }
            set
            {
                if (startGradient != value)
                {
                    startGradient = value;
                    validGradient = false;
                }
            }
        }

        Color endGradient = Color.FromArgb(233, 82, 20);

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("End gradient color")]
        public Color EndGradient
        {
            get
            {
                return endGradient;
            }
            set
            {
                if (endGradient != value)
                {
                    endGradient = value;
                    validGradient = false;
                }
            }
        }

        /// <summary>
        /// Raised with the text confirmed in the search prompt, or with null when Backspace or
        /// Escape is pressed while the search box is enabled.
        /// </summary>
        public delegate void SearchTextEvent(object sender, string search);
        public event SearchTextEvent SearchText;

        /// <summary>
        /// All painted buttons. Lookups and removals go by Id, and each mouse and hit-test handler
        /// scans the whole list.
        /// </summary>
        List<FakeButton> FakeButtons = new List<FakeButton>();

        /// <summary>
        /// ResizeRedraw repaints fully on every resize, because the border, bars and grip depend on
        /// the size; DoubleBuffered keeps the timer-driven repaints from flickering. MaximumSize
        /// keeps a maximized window inside the primary screen's working area.
        /// </summary>
        public ZuneForm()
        {
            if (IsWindowsXP)
                CaptionFont = new Font("Microsoft Sans Serif", 30, FontStyle.Regular);

            InitializeComponent();
            this.ResizeRedraw = true;
            this.DoubleBuffered = true;
            this.MaximumSize = Screen.PrimaryScreen.WorkingArea.Size;
        }

        /// <summary>
        /// True unless the platform is Win32NT with version 5.2 or higher. Examples: 6.1 returns
        /// false at the major check, 5.2 returns false at the minor check, and 5.1 returns true;
        /// any other platform returns true.
        /// </summary>
        public static bool IsWindowsXP
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    if (Environment.OSVersion.Version.Major > 5)
                        return false;
                    else if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 2)
                        return false;
                return true;
            }
        }

        bool bSearchBoxEnabled = false;

        /// <summary>
        /// Also drives KeyPreview, so the form sees keys before the focused child control; turning
        /// the search box off turns KeyPreview off too.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        public bool EnableSearchBox
        {
            get
            {
                return bSearchBoxEnabled;
            }
            set
            {
                this.KeyPreview = bSearchBoxEnabled = value;
            }
        }

        /// <summary>
        /// Ctrl+C returns before base.OnKeyDown, so the form's KeyDown event is not raised for it.
        /// With the search box enabled, Ctrl+V opens the search prompt seeded with the clipboard
        /// text, and Backspace or Escape raise SearchText with null.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.C && e.Control) return;

            if (EnableSearchBox)
            {
                if (e.KeyCode == Keys.V && e.Control)
                {
                    // Any exception from reading the clipboard or running the prompt is swallowed,
                    // and the key then passes on unhandled.
                    try
                    {
                        var text = Clipboard.GetText();
                        // Empty clipboard text opens nothing and leaves the key unhandled.
                        if (!string.IsNullOrEmpty(text))
                        {
                            // The prompt is modal; SearchText is raised only when it closes with
                            // OK and a handler is attached.
                            using (var msg = new ZuneOSDSearch() { Search = text })
                                if (msg.ShowDialog() == System.Windows.Forms.DialogResult.OK && SearchText != null)
                                    SearchText(this, msg.Search);

                            e.Handled = true;
                        }
                    }
                    catch
                    {
                    }
                }

                if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Escape)
                {
                    if (this.SearchText != null)
                        this.SearchText(this, null);
                }
            }

            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Ctrl combinations are skipped so shortcuts do not open the prompt.
            if (EnableSearchBox && !(ModifierKeys).HasFlag(Keys.Control))
            {
                // A letter, digit, punctuation or separator character opens the modal prompt
                // seeded with that character, so the first keystroke starts the search text. The
                // key is marked handled whether or not the prompt is confirmed.
                if (char.IsLetterOrDigit(e.KeyChar) || char.IsPunctuation(e.KeyChar) || char.IsSeparator(e.KeyChar))
                {
                    using (var msg = new ZuneOSDSearch() { Search = e.KeyChar.ToString() })
                        if (msg.ShowDialog() == System.Windows.Forms.DialogResult.OK && SearchText != null)
                            SearchText(this, msg.Search);
                    e.Handled = true;
                }
            }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Builds the initial buttons after base.OnLoad, never in the designer, and only when
        /// ControlBox is true. Window buttons are anchored Top|Right at 28, 48, 68 and 94 pixels
        /// from the right, measured from Width at load time; the back button is anchored Top|Left
        /// at (5, 50).
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (this.DesignMode)
            {
                return;
            }

            if (ControlBox)
            {
                int offTop = MarkerKind == ZuneForm.MarkerKinds.TopBar ? 15 : 8;

                if (CloseButton)
                {
                    FakeButton BtnClose = new FakeButton(this);
                    BtnClose.Size = new Size(11, 11);
                    BtnClose.Location = new Point(Width - 28, offTop);
                    BtnClose.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                    BtnClose.DefaultImage = Resources.button_close; BtnClose.HoverImage = Resources.button_close_hover;
                    BtnClose.Id = 1;
                    FakeButtons.Add(BtnClose);
                }

                if (MaximizeBox)
                {
                    FakeButton BtnMaximize = new FakeButton(this);
                    BtnMaximize.Size = new Size(11, 11);
                    BtnMaximize.Location = new Point(Width - 48, offTop);
                    BtnMaximize.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                    // Shows the restore images if the form is already maximized at load; OnMouseUp
                    // swaps them on each toggle.
                    BtnMaximize.DefaultImage = this.WindowState == FormWindowState.Maximized ? Resources.button_minmode : Resources.button_max; BtnMaximize.HoverImage = this.WindowState == FormWindowState.Maximized ? Resources.button_minmode_hover : Resources.button_max_hover;
                    BtnMaximize.Id = 2;
                    FakeButtons.Add(BtnMaximize);
                }

                if (MinimizeBox)
                {
                    FakeButton BtnMinimize = new FakeButton(this);
                    BtnMinimize.Size = new Size(11, 11);
                    BtnMinimize.Location = new Point(Width - 68, offTop);
                    BtnMinimize.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                    BtnMinimize.DefaultImage = Resources.button_iconize; BtnMinimize.HoverImage = Resources.button_iconize_hover;
                    BtnMinimize.Id = 3;
                    FakeButtons.Add(BtnMinimize);
                }

                if (OptionsButton)
                {
                    FakeButton BtnOptions = new FakeButton(this);
                    BtnOptions.Size = new Size(14, 14);
                    BtnOptions.Location = new Point(Width - 94, offTop);
                    BtnOptions.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                    BtnOptions.DefaultImage = Resources.options; BtnOptions.HoverImage = Resources.options_hover;
                    BtnOptions.Id = 5;
                    FakeButtons.Add(BtnOptions);
                }

                if (this.BackArrowMode == BackArrowModes.DisplaySmall)
                {
                    FakeButton BtnBackSmall = new FakeButton(this);
                    BtnBackSmall.Size = new Size(17, 17);
                    BtnBackSmall.Location = new Point(5, 50);
                    BtnBackSmall.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
                    BtnBackSmall.DefaultImage = Resources.back_small_enabled; BtnBackSmall.HoverImage = Resources.back_small_hover; BtnBackSmall.DisabledImage = Resources.back_small_disabled;
                    // Takes its enabled state from BackArrowEnabled, so that value can be set
                    // before the form loads.
                    BtnBackSmall.Enabled = backArrowEnabled;
                    BtnBackSmall.Id = 4;
                    FakeButtons.Add(BtnBackSmall);
                }
            }
        }

        /// <summary>
        /// Window class style bit that adds a drop shadow; CreateParams adds it because the
        /// borderless form has no system frame.
        /// </summary>
        private const int CS_DROPSHADOW = 0x20000;
        /// <summary>
        /// Width in pixels of the band along each edge that WndProc reports as a resize border.
        /// </summary>
        private const int RESIZE_VAL = 8;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle = cp.ClassStyle | CS_DROPSHADOW;
                return cp;
            }
        }

        /// <summary>
        /// The low word of lParam is X and the high word is Y, each sign-extended, so points on
        /// monitors left of or above the primary one stay negative.
        /// </summary>
        Point PointFromLParam(IntPtr lParam)
        {
            int x = (short)(lParam.ToInt32() & 0xffff);
            int y = (short)((lParam.ToInt32() >> 16) & 0xffff);
            return new Point(x, y);
        }

        /// <summary>
        /// A left double-click in the top-left 32 pixel square closes the form while the close
        /// button is shown. WndProc reports that square as client area so the clicks reach this
        /// handler instead of the caption.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left && showCloseButton)
            {
                if (e.X < 32 && e.Y < 32)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// On left release, runs the action of the button under the pointer: Id 1 closes, Id 2
        /// toggles between maximized and normal and swaps its images, Id 3 minimizes. Pressed flags
        /// are cleared on all buttons first, and only the release position is checked, so releasing
        /// over a button fires it even if the press began elsewhere.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                foreach (FakeButton fakebtn in FakeButtons)
                {
                    fakebtn.IsPressed = false;
                    if (fakebtn.ScreenRectangle.Contains(e.Location))
                    {
                        if (fakebtn.Id == 1)
                            this.Close();

                        if (fakebtn.Id == 2)
                        {
                            if (this.WindowState == FormWindowState.Maximized)
                            {
                                this.WindowState = FormWindowState.Normal;
                                fakebtn.DefaultImage = Resources.button_max; fakebtn.HoverImage = Resources.button_max_hover;
                            }
                            else
                            {
                                this.WindowState = FormWindowState.Maximized;
                                fakebtn.DefaultImage = Resources.button_minmode; fakebtn.HoverImage = Resources.button_minmode_hover;
                            }
                        }

                        if (fakebtn.Id == 3)
                        {
                            this.WindowState = FormWindowState.Minimized;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks only the button under the pointer as pressed, which makes Paint show its default
        /// image instead of the hover image.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                foreach (FakeButton fakebtn in FakeButtons)
                {
                    if (fakebtn.ScreenRectangle.Contains(e.Location))
                    {
                        fakebtn.IsPressed = true;
                    }
                    else fakebtn.IsPressed = false;
                }
            }
        }

        /// <summary>
        /// In the designer every message goes straight to the base. When MaximizeBox is false, a
        /// double-click in the non-client area is swallowed before base processing, because the
        /// upper area is reported as caption and a caption double-click would otherwise maximize.
        /// Button-up and hit-test messages are handled after base processing so they can override
        /// its result.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (this.DesignMode)
            {
                base.WndProc(ref m);
                return;
            }

            switch (m.Msg)
            {
                case 0xA3:
                    {
                        // no maximize
                        if (this.MaximizeBox == false)
                        {
                            m.Result = IntPtr.Zero;
                            return;
                        }
                        break;
                    }
            }

            base.WndProc(ref m);

            switch (m.Msg)
            {
                // For this left-button-up message lParam is in client coordinates, so it is
                // compared with the button rectangle directly. After OptionsClick the result is
                // set to 1 and handling ends.
                case 0x0202:
                    {
                        if (this.OptionsButton && this.OptionsClick != null)
                        {
                            Point pt = PointFromLParam(m.LParam);
                            FakeButton x = FakeButtons.Find((fx) => fx.Id == 5);
                            if (x != null && x.ScreenRectangle.Contains(pt))
                            {
                                OptionsClick();
                                m.Result = new IntPtr(1);
                                return;
                            }
                        }
                        break;
                    }

                // Hit-test coordinates arrive in screen space and are converted to client space.
                // Pointer movement produces these messages, so every button's hover flag is
                // refreshed here.
                case 0x84:
                    {
                        Point pt = this.PointToClient(PointFromLParam(m.LParam));

                        foreach (FakeButton fakebtn in FakeButtons)
                        {
                            fakebtn.IsHover = fakebtn.ScreenRectangle.Contains(pt);
                        }

                        // Resize bands apply only when the form is not maximized and the grip is
                        // shown. Corners are tested before edges, so they win where the bands
                        // overlap: at client width 700, point (695, 3) lies within 8 pixels of
                        // both the top and the right and returns 14, the top-right code, not 12.
                        // Codes 10 to 17 are the standard left, right, top, top-left, top-right,
                        // bottom, bottom-left and bottom-right hit-test values.
                        if (this.WindowState != FormWindowState.Maximized && this.SizeGripStyle != SizeGripStyle.Hide)
                        {

                            if (pt.Y < RESIZE_VAL && pt.X > (this.ClientSize.Width - RESIZE_VAL))
                            {
                                m.Result = new IntPtr(14);
                                return;
                            }

                            if (pt.Y < RESIZE_VAL && (pt.X < RESIZE_VAL))
                            {
                                m.Result = new IntPtr(13);
                                return;
                            }

                            if (pt.Y > (this.ClientSize.Height - RESIZE_VAL) && pt.X > (this.ClientSize.Width - RESIZE_VAL))
                            {
                                m.Result = new IntPtr(17);
                                return;
                            }

                            if (pt.Y > (this.ClientSize.Height - RESIZE_VAL) && (pt.X < RESIZE_VAL))
                            {
                                m.Result = new IntPtr(16);
                                return;
                            }

                            if (pt.Y > (this.ClientSize.Height - RESIZE_VAL))
                            {
                                m.Result = new IntPtr(15);
                                return;
                            }

                            if (pt.X > (this.ClientSize.Width - RESIZE_VAL))
                            {
                                m.Result = new IntPtr(11);
                                return;
                            }

                            if (pt.Y < RESIZE_VAL)
                            {
                                m.Result = new IntPtr(12);
                                return;
                            }

                            if (pt.X < RESIZE_VAL)
                            {
                                m.Result = new IntPtr(10);
                                return;
                            }
                        }

                        // Reports the top-left 32 pixel square as client area (1) so double-clicks
                        // there reach OnMouseDoubleClick.
                        if (showCloseButton && pt.X < 32 && pt.Y < 32)
                        {
                            m.Result = new IntPtr(1);
                            return;
                        }

                        // Client points in the top 264 pixels that are not over a button are
                        // reported as caption (2), which lets the system drag the window. Points
                        // over buttons stay client so the mouse handlers receive them, and points
                        // lower down stay client for child controls.
                        if (m.Result == new IntPtr(1) && pt.Y < 264)
                        {
                            bool pass = false;
                            foreach (FakeButton fakebtn in FakeButtons)
                            {
                                if (fakebtn.ScreenRectangle.Contains(pt))
                                {
                                    fakebtn.IsHover = true;
                                    pass = true;
                                }
                                else fakebtn.IsHover = false;
                            }

                            // for classic drag-n-drop movment
                            if (!pass)
                            {
                                m.Result = new IntPtr(0x02);
                                return;
                            }
                        }
                    }
                    break;

                default: break;
            }
        }

        /// <summary>
        /// Buttons are drawn after the base paint, on top of everything OnPaintBackground drew.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (FakeButton fakebtn in FakeButtons)
                fakebtn.Paint(e.Graphics);
        }


        /// <summary>
        /// Full-width top and bottom strips depend on the form's size, so their gradient is rebuilt
        /// here; the other markers use fixed rectangles. Example: a Height of 451 puts the progress
        /// strip at y 437 to 449, just above the bottom border line at 450. Exceptions from the
        /// base call and from this work are swallowed.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try { base.OnResize(e); }
            catch { }

            {
                try
                {
                    if (MarkerKind == MarkerKinds.TopBar || MarkerKind == MarkerKinds.BottomBar)
                    {
                        this.validGradient = false;
                        CreateGradient();
                    }

                    ProgressBarRect = new Rectangle(4, Height - 14, Width - 8, 13);
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns the larger of the height and width scale factors, so an image drawn at that
        /// scale covers the whole form and the overflow is clipped. Example: an 800 by 600 image on
        /// a 700 by 451 form gives 451/600 ≈ 0.75 and 700/800 = 0.875, so it is drawn 700 by 525
        /// and its lowest 74 pixels fall outside.
        /// </summary>
        public float FixedNumber(float OldHeight, float OldWidth, float NewHeight, float NewWidth)
        {
            float percentage_h = NewHeight / OldHeight;
            float percentage_w = NewWidth / OldWidth;
            float percentToUse = Math.Max(percentage_h, percentage_w);
            return percentToUse;
        }

        BackArrowModes backArrowMode = BackArrowModes.Hidden;

        /// <summary>
        /// This setter only repaints; the back button is created from this mode in OnLoad, so the
        /// mode must be set before load to take effect.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        public BackArrowModes BackArrowMode
        {
            get
            {
                return this.backArrowMode;
            }
            set
            {
                if (value != backArrowMode)
                {
                    this.backArrowMode = value;
                    this.Invalidate();
                }
            }
        }

        bool backArrowEnabled = true;

        /// <summary>
        /// Updates the existing back button if there is one; if set before OnLoad, the stored value
        /// is used when the button is created.
        /// </summary>
        public bool BackArrowEnabled
        {
            get
            {
                return this.backArrowEnabled;
            }
            set
            {
                if (this.backArrowEnabled != value)
                {
                    FakeButton x = FakeButtons.Find((b) => { return b.Id == 4; });
                    this.backArrowEnabled = value;
                    if (x != null)
                    {
                        x.Enabled = value;
                        this.Invalidate(x.ScreenRectangle);
                    }
                }
            }
        }

        /// <summary>
        /// Paints in layers: background image or color, caption, gradient marker (animated
        /// highlight or solid brush), optional icon, one pixel border, size grip dots, then the
        /// progress line. Any exception ends painting for that pass and is swallowed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                if (BackgroundImage != null)
                {
                    // The image is anchored at the top-left and scaled evenly by FixedNumber,
                    // keeping its proportions.
                    float percent = FixedNumber(BackgroundImage.Height, BackgroundImage.Width, this.Height, this.Width);
                    e.Graphics.DrawImage(BackgroundImage, new RectangleF(0.0f, 0.0f, BackgroundImage.Width * percent, BackgroundImage.Height * percent));
                }
                else
                    e.Graphics.Clear(BackColor);

                // ZuneFrameworkCaps draws uppercase text; every other kind except None draws
                // lowercase.
                if (titleKind == TitleKinds.ZuneFrameworkCaps)
                    e.Graphics.DrawString(this.Text.ToUpper(), CaptionFont, CaptionBrush, CaptionPosition);

                else
                    if (titleKind != TitleKinds.None)
                        e.Graphics.DrawString(this.Text.ToLower(), CaptionFont, CaptionBrush, CaptionPosition);

                if (MarkerKind != MarkerKinds.None)
                {
                    CreateGradient();
                    // While the animation runs, a path gradient fills GradientRect with BackColor
                    // at the highlight's x and the two gradient colors toward the outline, so the
                    // pale spot moves with iProgressAniStep.
                    if (ProgressAnimation)
                    {
                        // progress
                        using (GraphicsPath pth = new GraphicsPath())
                        {
                            pth.AddRectangle(GradientRect);
                            using (PathGradientBrush pgb = new PathGradientBrush(pth))
                            {
                                pgb.CenterPoint = new PointF(this.iProgressAniStep, GradientRect.Height >> 1);
                                pgb.CenterColor = this.BackColor;
                                pgb.SurroundColors = new Color[] { StartGradient, EndGradient };
                                e.Graphics.FillPath(pgb, pth);
                            }
                        }
                    }
                    else
                    {
                        // block
                        e.Graphics.FillRectangle(GradientBrush, GradientRect);
                    }
                }

                // Where the icon goes depends on the marker: a 16 pixel icon in the corner above a
                // side block, or a 32 pixel icon lower down for None, BottomBar and TopBar. A
                // MessageBox marker draws no icon.
                if (ForceIconDisplay)
                    if (this.Icon != null)
                    {
                        if (this.MarkerKind == MarkerKinds.None || this.MarkerKind == MarkerKinds.BottomBar)
                            e.Graphics.DrawIcon(this.Icon, new Rectangle(26, 45, 32, 32));

                        if (this.MarkerKind == MarkerKinds.SideBlock)
                            e.Graphics.DrawIcon(this.Icon, new Rectangle(2, 2, 16, 16));

                        if (this.MarkerKind == MarkerKinds.TopBar)
                            e.Graphics.DrawIcon(this.Icon, new Rectangle(15, 50, 32, 32));
                    }

                // Four HotPink lines trace the outermost pixels as the border, since the
                // borderless form has no system frame.
                e.Graphics.DrawLine(Pens.HotPink, this.Width - 1, 0, this.Width - 1, this.Height - 1);
                e.Graphics.DrawLine(Pens.HotPink, 0, this.Height - 1, this.Width - 1, this.Height - 1);

                e.Graphics.DrawLine(Pens.HotPink, 0, this.Height - 1, 0, 0);
                e.Graphics.DrawLine(Pens.HotPink, 0, 0, this.Width - 1, 0);

                // Six 2 pixel squares at offsets 6, 10 and 14 from the bottom-right corner form a
                // triangular grip, shown under the same SizeGripStyle check that WndProc uses for
                // its resize edges.
                if (this.SizeGripStyle != SizeGripStyle.Hide)
                {
                    Brush xBrush = Brushes.Gray;
                    Size s = new Size(2, 2);
                    e.Graphics.FillRectangles(xBrush, new Rectangle[] {
                        new Rectangle(new Point(this.ClientRectangle.Width - 6, this.ClientRectangle.Height - 6), s),
                        new Rectangle(new Point(this.ClientRectangle.Width - 10, this.ClientRectangle.Height - 10), s),
                        new Rectangle(new Point(this.ClientRectangle.Width - 10, this.ClientRectangle.Height - 6), s),
                        new Rectangle(new Point(this.ClientRectangle.Width - 6, this.ClientRectangle.Height - 10), s),
                        new Rectangle(new Point(this.ClientRectangle.Width - 14, this.ClientRectangle.Height - 6), s),
                        new Rectangle(new Point(this.ClientRectangle.Width - 6, this.ClientRectangle.Height - 14), s)
                    });
                }


				// The progress line is a horizontal stroke across the strip's middle (Top + 7). It
				// is flanked by bands one pixel further out each, in paler colors, up to 7 pixels
				// on each side, and short diagonal strokes taper both ends. Nothing is drawn until
				// the value maps past the strip's left edge.
				if(ProgressBarValue > 0)
				{
					int endpx = ProgressToPixel;
					if(endpx > ProgressBarRect.Left)
					{
						int stpx = ProgressBarRect.Left;
						int posy = ProgressBarRect.Top + 7;

						using (Pen pen = new Pen(Color.FromArgb(33, 135, 231))) // blue
							e.Graphics.DrawLine(pen, stpx, posy, endpx, posy);

						using (Pen pen = new Pen(Color.FromArgb(192, 33, 135, 231))) // blue
						{
							e.Graphics.DrawLine(pen, stpx, posy - 1, endpx, posy - 1);
							e.Graphics.DrawLine(pen, stpx, posy + 1, endpx, posy + 1);
							e.Graphics.DrawLine(pen, endpx, posy - 1, endpx + 1, posy);
							e.Graphics.DrawLine(pen, endpx, posy + 1, endpx + 1, posy);
							e.Graphics.DrawLine(pen, stpx, posy - 1, stpx - 1, posy);
							e.Graphics.DrawLine(pen, stpx, posy + 1, stpx - 1, posy);
						}

						using (Pen pen = new Pen(Color.FromArgb(64, 33, 135, 231))) // blue
						{
							e.Graphics.DrawLine(pen, stpx, posy - 2, endpx, posy - 2);
							e.Graphics.DrawLine(pen, stpx, posy + 2, endpx, posy + 2);
							e.Graphics.DrawLine(pen, endpx - 1, posy - 2, endpx + 2, posy);
							e.Graphics.DrawLine(pen, endpx - 1, posy + 2, endpx + 2, posy);
							e.Graphics.DrawLine(pen, stpx + 1, posy - 2, stpx - 2, posy);
							e.Graphics.DrawLine(pen, stpx + 1, posy + 2, stpx - 2, posy);
						}

						using (Pen pen = new Pen(Color.FromArgb(212, 246, 255))) // blue
						{
							e.Graphics.DrawLine(pen, stpx, posy - 3, endpx, posy - 3);
							e.Graphics.DrawLine(pen, stpx, posy + 3, endpx, posy + 3);
							e.Graphics.DrawLine(pen, endpx - 2, posy - 3, endpx + 3, posy);
							e.Graphics.DrawLine(pen, endpx - 2, posy + 3, endpx + 3, posy);
							e.Graphics.DrawLine(pen, stpx + 2, posy - 3, stpx - 3, posy);
							e.Graphics.DrawLine(pen, stpx + 2, posy + 3, stpx - 3, posy);
						}

						using (Pen pen = new Pen(Color.FromArgb(222, 248, 255))) // blue
						{
							e.Graphics.DrawLine(pen, stpx, posy - 4, endpx, posy - 4);
							e.Graphics.DrawLine(pen, stpx, posy + 4, endpx, posy + 4);
						}

						using (Pen pen = new Pen(Color.FromArgb(231, 249, 255))) // blue
						{
							e.Graphics.DrawLine(pen, stpx, posy - 5, endpx, posy - 5);
							e.Graphics.DrawLine(pen, stpx, posy + 5, endpx, posy + 5);
						}

						using (Pen pen = new Pen(Color.FromArgb(240, 251, 255))) // blue
						{
							e.Graphics.DrawLine(pen, stpx, posy - 6, endpx, posy - 6);
							e.Graphics.DrawLine(pen, stpx, posy + 6, endpx, posy + 6);
						}

						using (Pen pen = new Pen(Color.FromArgb(245, 252, 255))) // blue
						{
							e.Graphics.DrawLine(pen, stpx, posy - 7, endpx, posy - 7);
							e.Graphics.DrawLine(pen, stpx, posy + 7, endpx, posy + 7);
						}
					}
				}
			}
			catch { }
        }

        /// <summary>
        /// Releases the owned components, gradient brush, caption font and timer. CaptionBrush is
        /// only cleared, because every value assigned to it comes from the shared Brushes class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                if (GradientBrush != null)
                {
                    GradientBrush.Dispose();
                    GradientBrush = null;
                }

                if (CaptionFont != null)
                {
                    CaptionFont.Dispose();
                    CaptionFont = null;
                }

                if (wTimer != null)
                {
                    wTimer.Dispose();
                    wTimer = null;
                }

				if (CaptionBrush != null)
				{
					CaptionBrush = null;
				}
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Makes the form borderless with a white background, a 700 by 451 client size and no
        /// automatic scaling; being borderless is why the form draws its own border, caption and
        /// buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZuneForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(700, 451);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ZuneForm";
            this.Text = "ZuneForm";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Raised from WndProc when the left button is released over the options button, and only
        /// while OptionsButton is true.
        /// </summary>
        public delegate void OptionsClickEvent();
        public event OptionsClickEvent OptionsClick;
    }
}
