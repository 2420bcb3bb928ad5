/*
 * A custom-drawn scroll bar whose thumb position is an integer Value between MinValue and the
 * largest value the page allows, with PageSize setting both the thumb length and the step for
 * track clicks, the wheel and Page Up/Down. Each change to Value clamps it, raises OnScroll and
 * starts a fade: a 25 ms timer counts vanishingTicker down and OnPaint washes the bar with white
 * until it is blank. Hovering, dragging or a key press keep the bar drawn. GetBarRect supplies the
 * thumb rectangle to painting, hit testing and drag start, and drag moves map the pointer back
 * through the same scale.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;

namespace ZuneFramework.Forms {
	public class ZuneScrollBar : Control
	{
		/// <summary>
		/// Handler type for OnScroll; value is the new Value after clamping.
		/// </summary>
		public delegate void Scroll(object sender, int value);
		public enum BarOrientation { Horizontal = 0, Vertical = 1 };
		/// <summary>
		/// Where a press lands relative to the thumb; in vertical orientation Left also stands for
		/// above and Right for below.
		/// </summary>
		private enum HitBarEnums { Left = 0, Bar = 1, Right = 2 };
		private BarOrientation orientation = BarOrientation.Horizontal;
		
		private System.ComponentModel.IContainer components;
		
		public BarOrientation Orientation {
			get { return orientation; }
			set { orientation = value; this.Invalidate(); }
		}
		
		private int maxValue = 100;
		
		public int MaxValue
		{
			get { return maxValue; }
			// A value not above MinValue is ignored; otherwise Value is pulled down to fit and the
			// repaint shows the new scale.
			set {
				if (value > minValue) {
					maxValue = value;
					if (currentValue > maxValue) currentValue = maxValue;
					valueFraction = (this.Range > 0) ? (float)currentValue / this.Range : 0.0f;
					this.Invalidate();
				}
			}
		}
		
		private int minValue = 0;
		
		public int MinValue {
			get { return minValue; }
			// Mirrors MaxValue: a value not below MaxValue is ignored, and a Value now under the
			// minimum is raised to it.
			set {
				if (value < maxValue) {					
					minValue = value;
					if (currentValue < minValue) currentValue = minValue;
					this.pageFraction = (Range - pageSize > 0) ? (float)pageSize / Range : 0.0f; 
					this.valueFraction = (this.Range > 0) ? (float)currentValue / Range : 0.0f;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Span used to scale the thumb; with the defaults 0 and 100 it is 100.
		/// </summary>
		private int Range { get {return maxValue - minValue;} }
		/// <summary>
		/// Highest Value accepted: with MaxValue 100 and PageSize 20 it is 81. MinValue takes no
		/// part here.
		/// </summary>
		private int DisplayRange { get{return this.maxValue - this.pageSize + 1;}}
		
		private int currentValue;
		
		public int Value
		{
			get { return currentValue; }
			// Clamps to DisplayRange first and then to MinValue, so MinValue wins if the two
			// cross; only a real change raises OnScroll and restarts the fade.
			set { 
				int val = (value > DisplayRange) ? DisplayRange : value;
				if (val < minValue) val = minValue;
				if (val != currentValue)
				{
					currentValue = val;
					this.valueFraction = (Range > 0) ? (float)currentValue / Range : 0.0f;
					this.pageFraction = (Range > 0) ? (float)pageSize / Range : 0.0f;
					if (OnScroll != null) OnScroll(this, this.currentValue);
					this.Vanishing = true;
					this.Invalidate();
				}
			}
		}

		private int pageSize = 20;
		private float pageFraction = 0.2f;
		
		public int PageSize
		{
			get { return pageSize; }
			set {
				// Value is not clamped here; a PageSize above Range makes OnPaint draw the bar
				// blank.
				if (pageSize != value)
				{
					this.pageSize = value;
					this.pageFraction = (this.Range> 0) ? (float)this.pageSize / this.Range : 0.0f;
					this.Invalidate();
				}
			}
		}
		
		private float valueFraction;
		
		private System.Windows.Forms.Timer vanishTimer = new System.Windows.Forms.Timer();
		private int vanishingTicker = 0;

		private Brush backBrush = new SolidBrush(Color.FromArgb(234, 234, 234));
		private Brush foreBrush = new SolidBrush(Color.FromArgb(221, 221, 221));
		private Color hiColor = Color.Black;
		private Brush hiBrush = new SolidBrush(Color.Black);
		
		#region Properties
		
		public override Color BackColor
		{
			get { return base.BackColor; }
			set { 
				base.BackColor = value;
				this.backBrush = new SolidBrush(value);
			}
		}
		
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set { 
				base.ForeColor = value;
				this.foreBrush = new SolidBrush(value);
			}
		}
		
		public Color BarColor
		{
			get { return this.hiColor; }
			set { 
				this.hiColor = value;
				this.hiBrush = new SolidBrush(value);
			}
		}
		
		/// <summary>
		/// True while the fade runs. Setting true restarts the countdown at 600; at 10 per 25 ms
		/// tick that is 60 ticks, about 1.5 s, before the bar goes blank. Setting false ends it at
		/// once.
		/// </summary>
		private bool Vanishing {
			get {
				return (this.vanishingTicker > 0);
			}
			set {
				if (value) {
					this.vanishingTicker = 600;
					this.vanishTimer.Enabled = true;
				} else {
					this.vanishingTicker = 0;
					this.vanishTimer.Enabled = false;
				}
			}
		}
		
		private bool IsHover = false;
		private bool draggingBar = false;
		private int offsetClick = 0;
		#endregion
		
		#region Constructor/Destructor

		public ZuneScrollBar()
		{
			this.InitializeComponent();
			this.MouseWheel += new MouseEventHandler(ZuneScrollBar_MouseWheel);
			this.DoubleBuffered = true;
			this.ResizeRedraw = true;
			vanishTimer.Tick += new EventHandler(vanishTimer_Tick);
			vanishTimer.Interval = 25;
		}
		
		#endregion
		
		#region Events
		
		public event Scroll OnScroll;
		#endregion
		
		#region Event handlers
		
	    private void vanishTimer_Tick(object sender, EventArgs e)
		{
			// Each tick lowers the countdown and repaints; the timer stops itself once the
			// countdown reaches zero or below.
			this.vanishingTicker -= 10;
			if (this.vanishingTicker <= 0)
				vanishTimer.Enabled = false;
			this.Invalidate();
		}
		
		void ZuneScrollBar_MouseWheel(object sender, MouseEventArgs e)
		{
			// A negative delta moves forward by a page; the Value setter clamps the result.
			if (e.Delta < 0) Value += PageSize;
			else Value -= PageSize;
		}
		
		/// <summary>
		/// Thumb start and length are scaled by control length over Range. Horizontal, Width 200,
		/// Range 100, Value 40, MinValue 0, PageSize 20: scale 2, thumb at x 80 and 40 px wide.
		/// Length never drops below 5 px, so a large Range still leaves a thumb to grab.
		/// </summary>
		private Rectangle GetBarRect() {
			if (this.Orientation == BarOrientation.Horizontal) {
				float range = this.Range;
				float value = this.currentValue - this.minValue;
				float ratiow = (range > 0) ? this.Width/range : 0.0f;
				float ratioh = (range > 0) ? this.Width/range : 0.0f;
				float pos = ratiow * value;
				float size = ratioh * this.pageSize;
				if (size < 5f) size = 5f;
				return new Rectangle((int)pos, 0, (int)size, this.Height);
			} else {
				float range = this.Range;
				float value = this.currentValue - this.minValue;
				float ratiow = (range > 0) ? this.Height/range : 0.0f;
				float ratioh = (range > 0) ? this.Height/range : 0.0f;
				float pos = ratiow * value;
				float size = ratioh * this.pageSize;
				if (size < 5f) size = 5f;
				return new Rectangle(0, (int)pos, this.Width, (int)size);
			}
		}
		
		protected override void OnLostFocus(EventArgs e)
		{
			// Restarts the fade only if one was already running; the thumb area is then repainted
			// so its focus highlight goes away.
			if (this.vanishingTicker > 0) this.Vanishing = true;
			this.Invalidate(this.GetBarRect());
			base.OnLostFocus(e);
		}
		
		protected override void OnPaint(PaintEventArgs pe)
		{
			#region draw blank
			// Blank when the whole range fits in one page, or when the fade has ended and the
			// pointer is neither over nor dragging the bar.
			if (this.pageSize > this.Range || (vanishingTicker == 0 && !IsHover && !draggingBar))
			{
				pe.Graphics.FillRectangle(Brushes.White, this.ClientRectangle);
				return;
			}
			#endregion
			
			Rectangle r = this.GetBarRect();
			
			pe.Graphics.FillRectangle(backBrush, this.ClientRectangle);
			
			// Highlight color while hovered, focused or dragged; otherwise the foreground color.
			if ((IsHover || this.Focused) || this.draggingBar)
				pe.Graphics.FillRectangle(hiBrush, r);
			else
				pe.Graphics.FillRectangle(foreBrush, r);
				
			// White lines across the control at each end of the thumb separate it from the track.
			if (this.Orientation == BarOrientation.Horizontal)
			{
				pe.Graphics.DrawLine(Pens.White, r.Left, 0, r.Left, this.ClientSize.Height);
				pe.Graphics.DrawLine(Pens.White, r.Right, 0, r.Right, this.ClientSize.Height);
			}
			else
			{
				pe.Graphics.DrawLine(Pens.White, 0, r.Top, this.ClientSize.Width, r.Top);
				pe.Graphics.DrawLine(Pens.White, 0, r.Bottom, ClientSize.Width, r.Bottom);
			}
			
			#region draw vanish
			// In the last part of the fade a white overlay grows more opaque as the countdown
			// falls: countdown 200 gives alpha 55, countdown 10 gives 245.
			if (vanishingTicker < 255 && !IsHover && !draggingBar) {
				using (Brush br = new SolidBrush(Color.FromArgb(255 - vanishingTicker, Color.White))) {
					pe.Graphics.FillRectangle(br, ClientRectangle);
				}
			}
			#endregion
			base.OnPaint(pe);
		}
		
		/// <summary>
		/// Points on the thumb edges count as Bar, since only points strictly outside its span go
		/// to Left or Right.
		/// </summary>
		private HitBarEnums HitTest(Point p) {
			Rectangle r = this.GetBarRect();
			if (this.Orientation == BarOrientation.Horizontal) {
				if (p.X < r.Left) return HitBarEnums.Left;
				if (p.X > r.Right) return HitBarEnums.Right;
			} else {
				if (p.Y < r.Top) return HitBarEnums.Left;
				if (p.Y > r.Bottom) return HitBarEnums.Right;
			}
			return HitBarEnums.Bar;
		}
		
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Any pointer movement cancels the fade, so the bar stays drawn while hovered.
			this.Vanishing = false;			
			if (this.draggingBar) {
				if (this.Orientation == BarOrientation.Horizontal) {
					// The pointer position minus the grab offset is converted back to a value,
					// at the scale the thumb is drawn with.
					float value = (float)(e.X - this.offsetClick) * Range / Width + minValue;							
					// For example, Width 200, Range 100, MinValue 0 and the pointer at x 110 after
					// grabbing 10 px into the thumb give 50; the setter then clamps it.
					Value = (int)value;
				} else {
					float value = (float)(e.Y - this.offsetClick) * this.Range / Height + minValue;
					this.Value = (int)value;
				}
			}
			
			if (!this.IsHover) {
				this.IsHover = true;
				Invalidate();
			}
			
			base.OnMouseMove(e);
		}
		
		protected override void OnMouseLeave(EventArgs e)
		{
			this.IsHover = false;			
			// The fade starts when the pointer leaves, unless a drag is still under way.
			if (!this.draggingBar) this.Vanishing = true;
			Invalidate();			
			base.OnMouseLeave(e);
		}
		
		protected override void OnMouseEnter(EventArgs e)
		{
			this.IsHover = true;
			Invalidate();
			base.OnMouseEnter(e);
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			HitBarEnums hit = this.HitTest(e.Location);
			// Pressing the track before or after the thumb pages by PageSize; pressing the thumb
			// starts a drag and records how far into it the press landed, so the thumb does not
			// jump under the pointer.
			if (hit == HitBarEnums.Left) Value -= this.PageSize;
			else if (hit == HitBarEnums.Right) Value += this.PageSize;
			else {
				draggingBar = true;
				Rectangle r = this.GetBarRect();
				if (this.Orientation == BarOrientation.Horizontal)
					this.offsetClick = e.X - r.Left;
				else 
					this.offsetClick = e.Y - r.Top;					
			}				
            // Taking focus lets OnKeyDown receive Page Up and Page Down and makes OnPaint use the
            // highlight color.
            this.Select();
			base.OnMouseDown(e);
		}
		


		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this.draggingBar) {
				this.draggingBar = false;
			}
			base.OnMouseUp(e);
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			this.Vanishing = false;
			// Keys.Next and Keys.Prior are Page Down and Page Up; each moves one page, clamped by
			// the Value setter.
			if (e.KeyCode == Keys.Next) this.Value += this.PageSize;
			if (e.KeyCode == Keys.Prior) this.Value -= this.PageSize;
			base.OnKeyDown(e);
		}
		

		
		#endregion
		
		#region Disposing
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		
		#region Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
