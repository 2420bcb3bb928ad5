using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZuneFramework.Forms
{
	/// <summary>
	/// Flat progress bar. It paints a one-pixel border inset by 1 px, a filled bar from the left
	/// edge, and the background colour over the rest of the interior.
	/// </summary>
	public class ZuneProgressBar : Control
	{
		private Color barBrushColor = Color.DeepSkyBlue;
		private Color backBrushColor = Color.WhiteSmoke;
		private Color borderPenColor = Color.Gainsboro;
		
		private Pen borderPen = new Pen(Color.Gainsboro, 1);
		private Brush barBrush = new SolidBrush(Color.DeepSkyBlue);
		private Brush backBrush = new SolidBrush(Color.WhiteSmoke);
		
		private float minValue;
		
		[Category("Data")]
		public float MinimumValue
		{
			get { return minValue; }
			set {
				minValue = value;
				// A higher minimum pulls the current value up with it but does not repaint.
				if (currentValue < minValue) 
				   currentValue = minValue;
		    }
	    }

		private float maxValue = 100;
		
		[Category("Data")]
		public float MaximumValue
		{
		    get { return maxValue; }
			set {
				maxValue = value;
				if (currentValue > maxValue) 
				   currentValue = maxValue;
			}
		}
		
		private float currentValue = 40;
		
		[Category("Data")]
		public float Value
		{
			get { return currentValue; }
			// The value is clamped into the range from minimum to maximum. The control repaints
			// even when the value is unchanged.
			set {
				if (currentValue != value)
				{
					currentValue = value;
					if (currentValue < minValue)  
			           currentValue = minValue;
		               if (currentValue > maxValue) 
				           currentValue = maxValue;
				}
				Invalidate();
			}
		}
		
		[Category("Data")]
		public Color BorderPen 
		{
			get { return borderPenColor; }
			// A replacement pen is 0.5 wide, while the initial pen is 1 wide.
			set { borderPenColor = value; borderPen = new Pen(borderPenColor, 0.5f); }
		}
		
		[Category("Data")]
		public Color BarColor 
		{
			get { return barBrushColor; }
			set { barBrushColor = value; barBrush = new SolidBrush(barBrushColor); }
		}
		
		[Category("Data")]
		public Color BackBarColor 
		{
			get { return backBrushColor; }
			set { backBrushColor = value; backBrush = new SolidBrush(backBrushColor); }
		}
		
		public ZuneProgressBar()
		{
		}
        protected override void OnPaint(PaintEventArgs e)
		{
			// border rect
			e.Graphics.DrawRectangle(borderPen, 1, 1, Width - 3, Height - 3);
			
			// Only the border is drawn when the maximum is not above the minimum, so the division
			// below never divides by zero.
			if (maxValue <= minValue) return;
			
			// This is the share between MinimumValue and MaximumValue. For example, Width 102 and
			// Value 40 of 0 to 100 give pc 0.4: the bar covers x 2 to 42 and the background covers
			// the remaining 58 px.
			float pc = (currentValue - minValue) / (maxValue - minValue);
			
			if (pc > 0f)
				e.Graphics.FillRectangle(barBrush, 2f, 2f, (Width - 2) * pc, Height - 4);
			
			e.Graphics.FillRectangle(backBrush, 2 + (Width - 2) * pc, 2, Width - 4 - (Width - 2) * pc, Height - 4);
		    
		}

	}
}
