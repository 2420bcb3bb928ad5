/*
 * An animated strip for showing ongoing work. It fills a diagonal gradient between two colors,
 * then tiles a striped image across it at an offset that a 50 ms timer advances. The timer runs
 * only while Working is true, and each tick repaints the bar. The gradient brush is rebuilt when
 * either color changes or the control resizes, but only while width and height are both positive.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using ZuneFramework.Properties;

namespace ZuneFramework.Forms
{
    public class ZuneWorkingBar : Control
    {
        public Color BarBackColor
        {
            get { return backColor; }
            set
            {
                // The brush is rebuilt when the color changes or when no brush exists yet. With a
                // zero size only the color is stored, and the brush waits for OnResize.
                if (backColor != value || backBrush == null)
                {
                    backColor = value;
                    if (Width > 0 && Height > 0)
                    {
                        backBrush = new LinearGradientBrush(new Point(0, 0), new Point(Width, Height), backColor, foreColor);
                    }
                }
            }
        }

        public Color BarForeColor
        {
            get { return foreColor; }
            set
            {
                if (foreColor != value || backBrush == null)
                {
                    foreColor = value;
                    if (Width > 0 && Height > 0)
                    {
                        backBrush = new LinearGradientBrush(new Point(0, 0), new Point(Width, Height), backColor, foreColor);
                    }
                }
            }
        }

        private Color backColor = Color.FromArgb(248, 197, 176),
                      foreColor = Color.FromArgb(250, 174, 223);
        /// <summary>
        /// The brush stays null until the first resize to a positive size; OnPaint needs it to be
        /// set by the time the control is painted.
        /// </summary>
        private Brush backBrush = null;
        private bool working = true;
        private Timer wTimer;
        /// <summary>
        /// x is the stripe offset in pixels, cycling from 0 to 9.
        /// </summary>
        private int x = 0;
        public bool Working
        {
            get
            {
                return working;
            }
            set
            {
                // Setting Working starts or stops the timer. A stopped bar keeps its last offset,
                // so the stripes stay frozen.
                working = value;
                this.wTimer.Enabled = working;
            }
        }
        
        public ZuneWorkingBar()
        {
            ForeColor = backColor;
            BackColor = foreColor;
            ResizeRedraw = true;
            DoubleBuffered = true;
            // A maximum width of 0 means no width limit, so only the height is capped, at 5 px.
            MaximumSize = new Size(0, 5);
            InitializeComponent();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // A Windows Forms timer raises Tick on the UI thread, so the handler can call
            // Invalidate directly.
            wTimer = new Timer() { Interval = 50, Enabled = working };
            wTimer.Tick += (sender, e) =>
            {
                x++;
                if (x > 9) x = 0;
                Invalidate();
            };
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            pe.Graphics.FillRectangle(backBrush, ClientRectangle);
            // x cycles 0 to 9 on each 50 ms tick while tiles repeat every 10 px, so the stripes
            // slide right 1 px per tick. Starting at -9 + x keeps the left edge covered.
            for (int i = -9 + x; i < Width+9; i += 10)
            {
                pe.Graphics.DrawImageUnscaled(Resources.working_overbar_20, i, 0);
            }
        }

        /// <summary>
        /// Rebuilding on resize makes the gradient span the new diagonal from the top-left corner
        /// to the bottom-right corner.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (Width > 0 && Height > 0)
            {
                backBrush = new LinearGradientBrush(new Point(0, 0), new Point(Width, Height), backColor, foreColor);
            }
            base.OnResize(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
                // The brush and timer are disposed and nulled so a repeated Dispose skips them.
                if (this.backBrush != null)
                {
                    this.backBrush.Dispose();
                    this.backBrush = null;
                }
                if (wTimer != null)
                {
                    wTimer.Dispose();
                    wTimer = null;
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // ZuneWorkingBar
            this.ResumeLayout(false);
        }
    }
}
