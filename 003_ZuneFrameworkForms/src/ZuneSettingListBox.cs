/*
 * Draws a vertical list of setting page captions, one row of ItemHeight pixels each, with a
 * ZuneScrollBar docked on the right whose Value is the index of the first row shown. Adding or
 * removing a page through Items calls Recalculate, which sizes the scroll bar to the page count
 * and the rows that fit; adding also starts a 25 ms timer that slides the captions in from the
 * left and fades them from transparent to opaque. Selecting an index shows only that page and
 * marks its row with an arrow, and clicks and arrow keys go through SelectFromUser so an enclosing
 * ZuneSettingsControl makes the change. Mouse movement hot-tracks the row under the pointer.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections.ObjectModel;

namespace ZuneFramework.Forms
{
    public class ZuneSettingListBox : Control
    {
        /// <summary>
        /// Current slide distance of the captions in pixels; the timer shrinks it to 0.
        /// </summary>
        public int Offset = 24;
        /// <summary>
        /// Slide distance at the start of the animation, and the left margin of every row once it
        /// settles.
        /// </summary>
        public int MaxOffset = 24;
        private ToolTip toolTip1 = new ToolTip();

        private Color textColor = Color.FromArgb(55, 58, 61);
        private Color hiTextColor = Color.FromArgb(130, 134, 137);
        private Brush brTextColor = new SolidBrush(Color.FromArgb(55, 58, 61));
        private Brush brHiTextColor = new SolidBrush(Color.FromArgb(130, 134, 137));
        
        private ZuneScrollBar vScrollBar;

        /// <summary>
        /// Row under the pointer, or -1 for none; it is drawn with the lighter caption color.
        /// </summary>
        public int HotTrackItemIndex = -1;
        private int itemHeight = 18;

        private Pen arrowPen;
        private System.Windows.Forms.Timer offsettimer;

        private System.ComponentModel.IContainer components;

        [Category("Data")]
        public Color TextColor 
        { 
        	get { return textColor; }
        	// The old brush is disposed before a new one replaces it, and only when the color
        	// changes.
        	set { 
        		if (textColor != value) {
        			textColor = value; 
        			brTextColor.Dispose();
        			brTextColor = new SolidBrush(value); 
        		}
        	}
        }
        
        [Category("Data")]
        public Color HiTextColor 
        { 
        	get { return hiTextColor; } 
          	set { 
          		if (hiTextColor != value) {
        			hiTextColor = value; 
        			brHiTextColor.Dispose();
        			brHiTextColor = new SolidBrush(value); 
        		}        	
        	}
        }
        
        [Category("Data")]
        public int ItemHeight {
        	get { return itemHeight; }
        	set {
        		// Zero or negative heights are ignored, since row placement and hit tests divide
        		// by this value.
        		if ((value > 0) && (itemHeight != value)) {
        			itemHeight = value;
        			this.Invalidate();
        		}
        	}
        }
        
        private SettingPagesCollection items;

        [Category("Data"), Description("Control pages")]
        public SettingPagesCollection Items
        {
            get { return items; }
        }

        private int selectedPageIndex = -1;
        
        [Category("Data"), Description("Selected Item index")]
        public int SelectedPageIndex 
        {
        	get { return selectedPageIndex; }
        	// Makes only the page at value visible, so an index outside the list hides them all.
        	// The old row and the new row are both repainted so the arrow moves.
        	set { 
        		if (this.items != null && this.items.Count > 0) {
        			for (int i = 0; i < this.items.Count; i++) {
        				this.items[i].Visible = (i == value);
        			}
        		}
        		if (this.selectedPageIndex >= 0)
        			this.InvalidateItem(this.selectedPageIndex);
        		this.selectedPageIndex = value;
        		this.InvalidateItem(this.selectedPageIndex);
        	}
        }
        
        protected override bool IsInputKey(Keys keyData)
        {
        	// Arrow keys, Home and End are claimed as input so they reach OnKeyDown instead of
        	// moving focus.
        	switch (keyData)
        	{
        		case Keys.Up:
        		case Keys.Down:
        		case Keys.Home:
        		case Keys.End:
        			return true;
        	}
        	return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Up and Down stop at the first and last page, and Home and End jump to them; every
            // change goes through SelectFromUser.
            if (this.items != null && this.items.Count > 0) {
                if (e.KeyData == Keys.Up && this.SelectedPageIndex > 0)
                    SelectFromUser(this.SelectedPageIndex - 1);
                if (e.KeyData == Keys.Down && this.selectedPageIndex < this.items.Count - 1)
                    SelectFromUser(this.SelectedPageIndex + 1);
                if (e.KeyData == Keys.Home)
                    SelectFromUser(0);
                if (e.KeyData == Keys.End)
                    SelectFromUser(this.items.Count - 1);
            }
        	
        	
        	base.OnKeyDown(e);
        }
        
        [Category("Data"), Description("Selected items")]
        public ZuneSettingPage SelectedPage
        {
        	// Null when no valid page is selected, such as index -1 or an empty list.
        	get {
        		if (this.SelectedPageIndex >= 0 && this.SelectedPageIndex < this.items.Count)
        			return this.items[this.SelectedPageIndex];
        		else 
        			return null;
        	}
        	set {
        		// A page not in the list leaves the selection as it was; a page listed twice
        		// selects its first position.
        		for (int i = 0; i < this.items.Count; i++) {
        			if (this.items[i] == value) {
        				this.SelectedPageIndex = i;
        				break;
        			}
        		}
        	}
        }

        #region Private & Protected Methods
        
        /// <summary>
        /// The scroll range is the page count and the page is the number of whole rows that fit:
        /// Height 100 with ItemHeight 18 gives 5. The bar is shown only when there are more pages
        /// than that, for example 7.
        /// </summary>
        public void Recalculate()
        {
            this.vScrollBar.MaxValue = this.Items.Count;
            this.vScrollBar.PageSize = this.Height/ItemHeight;
            this.vScrollBar.Enabled = this.vScrollBar.Visible = vScrollBar.MaxValue > vScrollBar.PageSize;
            this.Invalidate();

        }
        public ZuneSettingListBox()
        {
        	// The collection is created before the scroll bar, and nothing calls Recalculate until
        	// pages are added or the control is resized.
        	this.items = new SettingPagesCollection(this);
        	InitializeComponent();
        	ResizeRedraw = true;
            this.Padding = new Padding(0, 20, 0, 0);
            this.vScrollBar = new ZuneScrollBar();
            this.vScrollBar.Size = new Size(8, 100);
            this.vScrollBar.OnScroll += new ZuneScrollBar.Scroll(vScrollBar_OnScroll);
            this.vScrollBar.MinValue = 0;
            this.Controls.Add(this.vScrollBar);
            this.vScrollBar.Enabled = false;
            this.vScrollBar.Cursor = Cursors.Arrow;
            this.vScrollBar.Dock = DockStyle.Right;
            this.vScrollBar.Orientation = ZuneScrollBar.BarOrientation.Vertical;
            
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.BackColor = Color.White;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            this.toolTip1.SetToolTip(this, null);
            this.DoubleBuffered = true;
            
            this.arrowPen = new Pen(Color.Black, 4f);
            this.arrowPen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
            this.arrowPen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
            
            this.offsettimer = new System.Windows.Forms.Timer();
            this.offsettimer.Interval = 25;
            this.offsettimer.Tick += new EventHandler(offsettimer_Tick);
        }

        public void RestartAnimation()
        {
            // Only the first page added resets the slide; later additions let a running animation
            // continue. The timer is started once and stops itself.
            if (this.Items.Count == 1)
                Offset = MaxOffset;
            if (!this.offsettimer.Enabled)
                this.offsettimer.Start();
        }



        void offsettimer_Tick(object sender, EventArgs e)
        {
            bool stillMoving = false;
			// Integer shrink by a third per tick: 24, 16, 10, 6, 4, 2, 1, 0, so seven ticks to
			// settle.
			if (this.Offset != 0) {
				this.Offset = this.Offset * 2 / 3;
				this.Invalidate();
				stillMoving = true;
			}
			for (int i = 0; i < this.Items.Count; i++) {
				ZuneSettingPage page = this.Items[i];
				// Each page not yet opaque gains 25 per tick, capped at 255: 0, 25, up to 250,
				// then 255 on the eleventh tick.
				if (page.Transparency < byte.MaxValue) {
					page.Transparency += 25;
					if (page.Transparency > 254) 
						page.Transparency = 255;
					stillMoving = true;
				}
				this.InvalidateItem(i);
			}
			// The timer stops only when neither the slide nor any fade moved on this tick.
			if (!stillMoving)
				this.offsettimer.Stop();
		}

        /// <summary>
        /// Scrolling changes which page is first on screen, so the whole list is repainted.
        /// </summary>
        void vScrollBar_OnScroll(object sender, int value)
        {
            this.Invalidate();
        }

        private string toolTip;
        public string ToolTip
        {
        	get { return this.toolTip; }
        	set { 
        		this.toolTip = value;
        		this.toolTip1.SetToolTip(this, this.toolTip);
        	}
        }

        /// <summary>
        /// Full-width row rectangle of a page index, used for invalidation: ItemHeight 18 with
        /// first row 2 puts index 5 at y 54. A hidden scroll bar means no scroll offset.
        /// </summary>
        private Rectangle GetItemRect(int idx)
        {
            int off = vScrollBar.Visible ? vScrollBar.Value : 0;
            Rectangle rc = new Rectangle(0, (idx - off) * ItemHeight, this.Width, ItemHeight);
            return rc;
        }

        private void InvalidateItem(int idx)
        {
            Rectangle rc = GetItemRect(idx);
            // Rows wholly above or below the client area are skipped.
            if ((rc.Bottom >= 0) && (rc.Top < this.Height))
                Invalidate(rc);
        }

        private int ItemFromPoint(Point pt)
        {
            int off = vScrollBar.Visible ? vScrollBar.Value : 0;
            // Inverse of GetItemRect: y 40 with ItemHeight 18 and first row 2 gives index 4.
            // Points past the last page give -1.
            int i = pt.Y / ItemHeight + off;
            if ((i >= 0) && (i < this.Items.Count))
                return i;
            return -1;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            
            
            // i is the row's y in pixels and first the page index; drawing stops at the bottom
            // edge or after the last page.
            int first = vScrollBar.Visible ? vScrollBar.Value : 0;
            for (int i = 0; (i < this.Height) && (first < this.items.Count); first++, i+=ItemHeight) {
                // With Offset 24 and MaxOffset 24 a row starts at x 0; as Offset falls to 0 it
                // slides right to x 24 and its width grows by the same amount.
                Rectangle rc = new Rectangle(this.MaxOffset - this.Offset, i, this.Width - this.MaxOffset - this.Offset, this.ItemHeight);
                // Only rows crossing the clip rectangle are drawn, so a single-row invalidation
                // repaints one row.
                if (rc.Bottom > pe.ClipRectangle.Top && rc.Top < pe.ClipRectangle.Bottom)
                    DrawItem(pe.Graphics, rc, first);
            }
        }

        private void DrawItem(System.Drawing.Graphics g, Rectangle rc, int index)
        {
            // The selected row gets a short arrow pointing right at its vertical middle, in the
            // margin before the caption.
            if (this.SelectedPageIndex == index)
            	g.DrawLine(this.arrowPen, rc.Left, rc.Top + rc.Height/2, rc.Left + 4, rc.Top + rc.Height/2);
            
            if (HotTrackItemIndex == index)
                g.DrawString(this.Items[index].Caption, Font, brHiTextColor, rc.Left + 8, rc.Top);
            else {
            	// While a page fades in, its caption uses the text color with the page's
            	// Transparency as alpha; the cached brush serves once it reaches 255. The
            	// hot-tracked row skips the fade.
            	if (Items[index].Transparency < 255) {
            		using (Brush br = new SolidBrush(Color.FromArgb(Items[index].Transparency, this.textColor))) {
	                    g.DrawString(this.Items[index].Caption, Font, br, rc.Left + 8, rc.Top);
					}
            	} else
            		g.DrawString(this.Items[index].Caption, Font, brTextColor, rc.Left + 8, rc.Top);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (this.vScrollBar.Visible) {
                // The compound assignment already stores the moved value, which the scroll bar
                // clamps, while val holds the unclamped sum; the check then decides whether to
                // store it again and repaint. A positive delta moves one row up.
                int val = vScrollBar.Value += (e.Delta > 0) ? -1 : 1;
                if ((val >= 0) && (val < vScrollBar.MaxValue)) {
                    vScrollBar.Value = val;
                    this.Invalidate();
                }
            }
            base.OnMouseWheel(e);
        }

        private void HotTrackItem(int i)
        {
            // The previous and the new row are both repainted so the highlight moves; -1 clears
            // it.
            if (HotTrackItemIndex >= 0)
                InvalidateItem(HotTrackItemIndex);
            HotTrackItemIndex = i;
            if (HotTrackItemIndex >= 0)
                InvalidateItem(HotTrackItemIndex);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            int i = ItemFromPoint(e.Location);
            HotTrackItem(i);
            base.OnMouseMove(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            // Hovering takes focus so the arrow keys work without a click.
            if (!this.Focused) Select();
            base.OnMouseHover(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            HotTrackItem(-1);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            int i = ItemFromPoint(e.Location);
            // Clicks below the last row are ignored.
            if (i >= 0) {
                SelectFromUser(i);
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// A page the user picks is selected through the settings control that holds this list,
        /// so that control's selection and page events follow.
        /// </summary>
        private void SelectFromUser(int index)
        {
            // The nearest ancestor of that type handles the change; with none, the list selects on
            // its own.
            for (Control c = Parent; c != null; c = c.Parent)
                if (c is ZuneSettingsControl) {
                    ((ZuneSettingsControl)c).SelectedPageIndex = index;
                    return;
                }
            this.SelectedPageIndex = index;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // Rows per page depend on Height, so the scroll bar is updated before the base handler
            // runs.
            this.Recalculate();
            base.OnResize(e);
        }
        
        
        protected override void Dispose(bool disposing)
		{
			// Disposes the tooltip, pen, timer and both text brushes, and detaches the pages
			// collection from this list.
			if (disposing) {
				
				if (components != null) {
					components.Dispose();
				}
				if (toolTip1 != null) {
					toolTip1.Dispose();
					toolTip1 = null;
				}
				if (this.arrowPen != null) {
					this.arrowPen.Dispose();
					this.arrowPen = null;
				}
				if (this.offsettimer != null) {
					this.offsettimer.Dispose();
					this.offsettimer = null;
				}
				brTextColor.Dispose();
				brHiTextColor.Dispose();
				if (this.items != null) {
					this.items.Dispose();
					this.items = null;
				}
			}
			base.Dispose(disposing);
		}
        #endregion
        #region Settings page collection
        public class SettingPagesCollection : Collection<ZuneSettingPage>, IDisposable
		{
			private ZuneSettingListBox Owner;
			
			public void Dispose()
			{
				// Only the back reference to the list is cleared; the pages themselves are not
				// disposed here.
				if (Owner != null)
					Owner = null;
			}
			
			public SettingPagesCollection(ZuneSettingListBox owner)
			{
				Owner = owner;
			}
			
			/// <summary>
			/// Every insertion, including Add, restarts the animation and recalculates the scroll
			/// bar; a removal only recalculates.
			/// </summary>
			protected override void InsertItem(int index, ZuneSettingPage item)
			{
				base.InsertItem(index, item);
				Owner.RestartAnimation();
				Owner.Recalculate();
			}
			
			protected override void RemoveItem(int index)
			{
				base.RemoveItem(index);
				Owner.Recalculate();
			}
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
            this.SuspendLayout();
            this.BackColor = Color.White;
            this.Font = new System.Drawing.Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ResumeLayout(false);
        }
        #endregion

    }
}
