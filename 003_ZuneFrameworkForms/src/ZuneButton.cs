/*
 * Draws a push button entirely by itself. It fills the area white, draws a rounded rectangle
 * filled with a vertical gray gradient and outlined with a pen chosen from the focus and press
 * state, then centers the caption. The two gradient brushes are built on the first paint and
 * rebuilt whenever the size changes, so they span the current client area. Mouse down and up,
 * hover and leave, and focus changes only set the pressed and hover flags and invalidate, leaving
 * every drawing decision to OnPaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZuneFramework.Forms
{
    [DefaultEvent("Click")]
    public class ZuneButton : Button
    {
        private DialogResult myDialogResult = DialogResult.None;

        private bool isDefault = false;

        private Brush InternalBrush, HoverInternalBrush;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Caption is what gets drawn, not the base Text. Setting it repaints only when the value
        /// actually changes.
        /// </summary>
        public string Caption {
            get {
                return caption;
            }
            set {
                if (caption != value) {
                    caption = value;
                    this.Invalidate();
                }
            }
        }
        
        private bool pressed = false, hover = false;

        private string caption = "BUTTON";

        /// <summary>
        /// FocusBorder outlines the button while it has focus and is not pressed, and Border is
        /// used otherwise.
        /// </summary>
        private Pen FocusBorder = new Pen(Color.HotPink, 1), Border = new Pen(Color.FromArgb(193, 193, 193), 1);


        public ZuneButton()
        {
            InitializeComponent();

            this.ResizeRedraw = true;
            this.DoubleBuffered = true;

            this.LostFocus += (sender, e) => Invalidate();
            this.GotFocus += (sender, e) => Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The first paint builds the gradients if no size change has built them yet.
            if (InternalBrush == null)
                CreateGradients();
            
            // Because OnPaintBackground is suppressed, this fill is what clears the dirty area
            // before drawing.
            e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            Brush b = hover ? HoverInternalBrush : InternalBrush;

            // Focused and not pressed gives the pink border, while pressed or unfocused gives the
            // gray one, so a press briefly drops the focus color.
            Pen p =  this.Focused ? (pressed ? Border : FocusBorder) : Border;

            Brush tx = new SolidBrush(Color.FromArgb(55, 58, 61));

            DrawRoundedRectangle(e.Graphics, this.ClientRectangle, 6, p, b);

            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

            SizeF size = e.Graphics.MeasureString(Caption, this.Font);

            // The caption is centered from its measured size. For example, a width of 75 and a
            // text width of 40 give x = 17.5.
            e.Graphics.DrawString(Caption, this.Font, tx, (this.ClientRectangle.Width - size.Width) / 2, (this.ClientRectangle.Height - size.Height) / 2);
            tx.Dispose();
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Leave empty to prevent background painting
        }

        /// <summary>
        /// Insets the bounds by the pen width rounded up, so the stroke stays inside the control; a
        /// 1-pixel pen turns 75x23 into 73x21 at (1,1). Each corner arc is CornerRadius wide and
        /// tall, so a value of 6 gives 3-pixel rounding. The arcs run clockwise from the top-left,
        /// and CloseAllFigures joins them with straight edges. This method also sets round caps on
        /// the pen it is given.
        /// </summary>
        private void DrawRoundedRectangle(Graphics gfx, Rectangle Bounds, int CornerRadius, Pen DrawPen, Brush FillBrush) 
        {
            int strokeOffset = Convert.ToInt32(Math.Ceiling(DrawPen.Width));
            Bounds = Rectangle.Inflate(Bounds, -strokeOffset, -strokeOffset);
            
            DrawPen.EndCap = DrawPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            
            GraphicsPath gfxPath = new GraphicsPath();
            gfxPath.AddArc(Bounds.X, Bounds.Y, CornerRadius, CornerRadius, 180, 90);
            gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y, CornerRadius, CornerRadius, 270, 90);
            gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
            gfxPath.AddArc(Bounds.X, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
            gfxPath.CloseAllFigures();

            gfx.FillPath(FillBrush, gfxPath);
            gfx.DrawPath(DrawPen, gfxPath);
            gfxPath.Dispose();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            hover = true;
            Invalidate();
            base.OnMouseHover(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hover = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        private void ZuneButton_SizeChanged(object sender, EventArgs e)
        {
            CreateGradients();
        }

        /// <summary>
        /// Inflating by 2 makes the gradient extend 2 pixels past every edge. Angle 90 runs it from
        /// top to bottom, light at the top down to gray 212, with the hover brush starting darker
        /// at 238. The old brushes are disposed before they are replaced.
        /// </summary>
        private void CreateGradients()
        {
            Rectangle r = this.ClientRectangle;
            r.Inflate(2, 2);
            if (InternalBrush != null) InternalBrush.Dispose();
            if (HoverInternalBrush != null) HoverInternalBrush.Dispose();
            InternalBrush = new LinearGradientBrush(r, Color.FromArgb(250, 250, 250), Color.FromArgb(212, 212, 212), 90, false);
            HoverInternalBrush = new LinearGradientBrush(r, Color.FromArgb(238, 238, 238), Color.FromArgb(212, 212, 212), 90, false);

            
        }

        /// <summary>
        /// Pens and brushes are disposed and set to null only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (FocusBorder != null)
                {
                    FocusBorder.Dispose();
                    FocusBorder = null;
                }

                if (Border != null)
                {
                    Border.Dispose();
                    Border = null;
                }

               if(InternalBrush != null)
               {
                   InternalBrush.Dispose();
                   InternalBrush = null;
               }


                if (HoverInternalBrush != null)
               {
                   HoverInternalBrush.Dispose();
                   HoverInternalBrush = null;
               }
                
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZuneButton
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ZuneButton";
            this.Size = new System.Drawing.Size(75, 23);
            this.SizeChanged += new System.EventHandler(this.ZuneButton_SizeChanged);
            this.ResumeLayout(false);

        }
    }
}
