/*
 * Shows a vertical list of text captions in a self-painted control, with an arrow marker beside
 * the selected row, a hover highlight, and a right-docked scroll bar that appears only when the
 * rows outnumber one page. An owned item collection calls back into the control on every insert,
 * removal or clear, so the control can set the selection, rescale the scroll bar through
 * Recalculate and repaint. Adding the first item starts a timer-driven animation that slides the
 * rows in from the left while each caption fades in from transparent. Keys, mouse clicks and code
 * all change the selection through the SelectedItemIndex setter, which repaints the old and new
 * rows and raises the two change events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;

namespace ZuneFramework.Forms
{
    public class ZuneArrowsListBox : Control
    {
        /// <summary>
        /// A single list row: only Caption and Transparency are read by the list itself, and Id,
        /// Path and Tag are carried for the caller.
        /// </summary>
        public class Item
        {
            public Item(string caption, int id = 0, string path = null, object tag = null)
            {
                Caption = caption;
                Id = id;
                Path = path;
                Tag = tag;
            }

            public string Caption { get; set; }
            public int Id { get; set; }
            public string Path { get; set; }
            public object Tag { get; set; }

            /// <summary>
            /// Alpha used to draw the caption, from 0 (invisible) to 255. It starts at 0 for a new
            /// item, and the animation timer raises it by 25 per tick, so a caption needs 11 ticks
            /// (0, 25, ... 250, then clamped to 255) to become opaque.
            /// </summary>
            public int Transparency;

        }

        /// <summary>
        /// The overrides below call back into the owning list, so every edit goes through them and
        /// each one needs the owner reference set by the constructor.
        /// </summary>
        public class ItemsCollection : Collection<Item>, IDisposable
        {
            ZuneArrowsListBox Owner;

            public void Dispose()
            {
                if (Owner != null)
                    Owner = null;
            }

            public ItemsCollection(ZuneArrowsListBox owner)
            {
                Owner = owner;
            }

            /// <summary>
            /// Inserting into an empty list selects the new first item. Every insert restarts the
            /// slide and fade animation and recomputes the scroll range.
            /// </summary>
            protected override void InsertItem(int index, ZuneArrowsListBox.Item item)
            {
                base.InsertItem(index, item);
                if (Count == 1)
                    Owner.SelectedItemIndex = 0;

                Owner.RestartAnimation();

                Owner.Recalculate();
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                Owner.Recalculate();
            }

            /// <summary>
            /// The selection is reset to -1, which raises no change events because the setter fires
            /// them only for in-range indexes.
            /// </summary>
            protected override void ClearItems()
            {
                base.ClearItems();
                Owner.SelectedItemIndex = -1;
                Owner.Recalculate();
            }
        }

        public delegate void SelectedItemIndexChangedEvent(object sender, int index);
        /// <summary>
        /// Both events are raised from the SelectedItemIndex setter, and only when the new index
        /// lies inside Items.
        /// </summary>
        public event SelectedItemIndexChangedEvent SelectedItemIndexChanged;

        public delegate void SelectedItemChangedEvent(object sender, Item item);
        public event SelectedItemChangedEvent SelectedItemChanged;

        public bool DrawSideLine
        {
            get
            {
                return bDrawingSideLine;
            }
            set
            {
                if (bDrawingSideLine != value)
                {
                    bDrawingSideLine = value;
                    Invalidate();
                }
            }
        }

        ToolTip toolTip1 = new ToolTip();

        /// <summary>
        /// Offset is the current slide distance in pixels, and rows are drawn at x = MaxOffset -
        /// Offset. With both at 24 the rows start at x=0 and end at x=24 once the timer has brought
        /// Offset down to 0.
        /// </summary>
        public int Offset = 24;
        public int MaxOffset = 24;

        Color textColor = Color.FromArgb(55, 58, 61);
        [Category("Data")]
        public Color TextColor
        {
            get { return textColor; }
            // The cached brush is rebuilt so that painting uses the new color. Captions that are
            // still fading build their own brush from textColor instead.
            set { if (textColor != value) { textColor = value; brTextColor = new SolidBrush(value); } }
        }
        Color hiTextColor = Color.FromArgb(130, 134, 137);
        [Category("Data")]
        public Color HiTextColor
        {
            get { return hiTextColor; }
            set { if (hiTextColor != value) { hiTextColor = value; brHiTextColor = new SolidBrush(value); } }
        }

        Brush brTextColor = new SolidBrush(Color.FromArgb(55, 58, 61));
        Brush brHiTextColor = new SolidBrush(Color.FromArgb(130, 134, 137));


        /// <summary>
        /// Index of the row under the mouse, or -1 when there is none. DrawItem paints that row in
        /// HiTextColor.
        /// </summary>
        public int HotTrackItemIndex = -1;

#region Properties

        int itemHeight = 18;
        [Category("Data")]
        public int ItemHeight
        {
            get { return itemHeight; }
            // Zero or negative heights are ignored, which also keeps the Height / ItemHeight
            // division in Recalculate from dividing by zero.
            set { if (value > 0 && itemHeight != value) { itemHeight = value; Recalculate(); } }
        }
        [Category("Data"), Description("Control pages")]
        public ItemsCollection Items
        {
            get { return items; }
        }

        int selectedItemIndex = -1;
        [Category("Data"), Description("Selected Item index")]
        public int SelectedItemIndex {
            get { return selectedItemIndex; }
            set
            {
                if (selectedItemIndex != value)
                {
                    //Invalidate previously selected item
                    if (selectedItemIndex >= 0) {
                        InvalidateItem(selectedItemIndex);
                    }

                    //Value assignment happens after invalidation
                    selectedItemIndex = value;

                    // Change events fire only for indexes inside Items, so setting -1 or an
                    // out-of-range value repaints without raising anything. Handlers run before
                    // the new row is invalidated.
                    if (selectedItemIndex >= 0 && selectedItemIndex < Items.Count)
                    {
                        if (SelectedItemChanged != null)
                            SelectedItemChanged(this, selectedItemIndex >= 0 ? Items[selectedItemIndex] : null);

                        if (SelectedItemIndexChanged != null)
                            SelectedItemIndexChanged(this, selectedItemIndex);
                    }

                    InvalidateItem(selectedItemIndex);
                }
            }
        }

        [Category("Data"), Description("Selected items")]
        public Item SelectedItem
        {
            get
            {
                if (SelectedItemIndex >= 0 && SelectedItemIndex < items.Count)
                    return items[SelectedItemIndex];
                
                return null;
            }
            // Looks the item up by reference with a linear scan. An item that is not in the list
            // leaves the selection as it is.
            set
            {
                for (int i = 0; i < items.Count; i++)
                    if (items[i] == value)
                    {
                        SelectedItemIndex = i;
                        return;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Reporting these keys as input keys stops the form from using them for focus navigation,
        /// so they reach OnKeyDown.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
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
            // Up stops at index 0 and Down stops at the last item. With no selection (-1), Down
            // selects item 0 and Up does nothing.
            if (items != null && items.Count > 0)
            {
                if (e.KeyData == Keys.Up && SelectedItemIndex > 0)
                    SelectedItemIndex--;

                if (e.KeyData == Keys.Down && SelectedItemIndex < items.Count - 1)
                    SelectedItemIndex++;

                if (e.KeyData == Keys.Home)
                    SelectedItemIndex = 0;

                if (e.KeyData == Keys.End)
                    SelectedItemIndex = items.Count - 1;
            }
            base.OnKeyDown(e);
        }

		/// <summary>
		/// The scroll range gets one step per item, and the page size is the number of whole rows
		/// that fit. For example, Height 180 with ItemHeight 18 gives a page of 10, so 12 items
		/// show the bar and 10 items do not.
		/// </summary>
		public void Recalculate() 
		{
			vScrollBar.MaxValue = Items.Count;
			vScrollBar.PageSize = Height / ItemHeight;

			// The count, not MaxValue, which the bar keeps above its minimum when the list empties.
			vScrollBar.Enabled = vScrollBar.Visible = Items.Count > vScrollBar.PageSize;

			Invalidate();
		}

        private ZuneScrollBar vScrollBar;
        private Pen arrowPen;

        public ZuneArrowsListBox()
        {
            items = new ItemsCollection(this);
            InitializeComponent();

            ResizeRedraw = true;

            Padding = new Padding(0, 20, 0, 0);

            vScrollBar = new ZuneScrollBar();

            vScrollBar.Size = new Size(8, 100);

            vScrollBar.OnScroll += new ZuneScrollBar.Scroll(vScrollBar_OnScroll);
            vScrollBar.MinValue = 0;
            Controls.Add(vScrollBar);
            // The bar starts disabled, and Recalculate turns it on once the items exceed a page.
            vScrollBar.Enabled = false;

            vScrollBar.Cursor = Cursors.Arrow;
            vScrollBar.Dock = DockStyle.Right;
            vScrollBar.Orientation = ZuneScrollBar.BarOrientation.Vertical;


            toolTip1.AutoPopDelay = 5000;
            toolTip1.BackColor = Color.White;
            toolTip1.InitialDelay = 500;
            toolTip1.ReshowDelay = 100;

            toolTip1.SetToolTip(this, null);

            DoubleBuffered = true;

            // A 4-pixel-wide pen with an arrow-head end cap. DrawItem strokes only 4 pixels with
            // it, so the marker is mostly the arrow head.
            arrowPen = new Pen(Color.Black, 4);
            arrowPen.StartCap = LineCap.Flat;
            arrowPen.EndCap = LineCap.ArrowAnchor;

            // The timer ticks every 25 ms on the UI thread. RestartAnimation starts it, and the
            // tick handler stops it once nothing is moving.
            offsettimer = new System.Windows.Forms.Timer();
            offsettimer.Interval = 25;

            offsettimer.Tick += new EventHandler(offsettimer_Tick);
        }

        /// <summary>
        /// Each tick shrinks Offset to two-thirds using integer division, giving 24, 16, 10, 6, 4,
        /// 2, 1, 0 over seven ticks. It also raises the alpha of every unfinished item by 25 and
        /// repaints each row. The timer stops on the first tick where nothing changed.
        /// </summary>
        void offsettimer_Tick(object sender, EventArgs e)
        {
            bool stillMoving = false;
            if (Offset != 0) {
                Offset = (Offset*2) / 3;

                Invalidate();
                stillMoving = true;
            }
            
            for (int i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                if (item.Transparency < 255)
                {
                    item.Transparency += 25;
                    if (item.Transparency > 254)
                        item.Transparency = 255;

                    stillMoving = true;
                }
                InvalidateItem(i);
            }

            if (!stillMoving)
                offsettimer.Stop();
        }

        /// <summary>
        /// The slide replays only when the list has just received its first item. Later inserts
        /// only resume the timer, so their new captions can fade in.
        /// </summary>
        public void RestartAnimation()
        {
            if (Items.Count == 1)
                Offset = MaxOffset;               

            if (!offsettimer.Enabled)
                offsettimer.Start();
        }

        /// <summary>
        /// Rows are painted starting from the bar's Value, so a scroll only needs a repaint.
        /// </summary>
        void vScrollBar_OnScroll(object sender, int value)
        {
            Invalidate();
        }

        string toolTip;

        public string ToolTip
        {
            get
            {
                return toolTip;
            }
            set
            {
                toolTip = value;
                toolTip1.SetToolTip(this, toolTip);
            }
        }

#region drawing/mouse routines
        /// <summary>
        /// Returns the full-width slot for an index, measured from the first visible row. For
        /// example, index 5 with the bar at 3 and ItemHeight 18 gives Y=36, and rows above the view
        /// get a negative Y.
        /// </summary>
        Rectangle GetItemRect(int idx)
        {
            int curVal = vScrollBar.Visible ? vScrollBar.Value : 0;

            return new Rectangle(0, (idx-curVal) * ItemHeight, Width, ItemHeight);
        }

        void InvalidateItem(int idx)
        {
            Rectangle rect = GetItemRect(idx);

            // Rows scrolled completely out of view are not invalidated.
            if (rect.Bottom >= 0 && rect.Top < Height)
                Invalidate(rect);
        }

        /// <summary>
        /// Maps a point to an item by whole rows plus the scroll value. For example, Y=40 with
        /// ItemHeight 18 and Value 3 gives 2 + 3 = 5, and a point past the last item gives -1.
        /// </summary>
        int ItemFromPoint(Point pt)
        {
            int curVal = vScrollBar.Visible ? vScrollBar.Value : 0;

            int idx = pt.Y / ItemHeight + curVal;

            return idx >= 0 && idx < Items.Count ? idx : -1;
        }
#endregion

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // Walks the items from the first visible one, advancing y by ItemHeight, until it
            // reaches the bottom of the control or the end of the list. Only rows that meet the
            // clip rectangle are drawn.
            for (int i = vScrollBar.Visible ? vScrollBar.Value : 0, y = 0; y < Height && i < items.Count; i++, y += ItemHeight)
            {
                // During the slide each row both moves right and widens. With Offset 24 it is at
                // x=0 with width Width-48, and at rest it is at x=24 with width Width-24.
                Rectangle r = new Rectangle(MaxOffset - Offset, y, Width - MaxOffset - Offset, ItemHeight);
                if (r.Bottom > pe.ClipRectangle.Top && r.Top < pe.ClipRectangle.Bottom)
                    DrawItem(pe.Graphics, r, i);
            }

            if (bDrawingSideLine)
                    pe.Graphics.DrawLine(Pens.LightGray, Width - 1, 0, Width - 1, Height);
        }
        void DrawItem(Graphics g, Rectangle rc, int index)
        {
     
            // The arrow sits in the left 8 pixels of the row, centered vertically, and the caption
            // starts at rc.Left + 8.
            if (SelectedItemIndex == index)
                g.DrawLine(arrowPen, rc.Left, rc.Top + rc.Height / 2, rc.Left + 4, rc.Top + rc.Height / 2);
                 

            // The hovered row is drawn at full opacity in HiTextColor, even while its caption is
            // still fading.
            if (HotTrackItemIndex == index)
                g.DrawString(Items[index].Caption, Font, brHiTextColor, rc.Left + 8, rc.Top);
            else
            {
                // Captions that are still fading use a temporary brush whose alpha is the item's
                // Transparency.
                if(Items[index].Transparency <255)
                {
                    using(Brush brTransparent = new SolidBrush(Color.FromArgb(Items[index].Transparency,textColor)))
                        g.DrawString(Items[index].Caption, Font, brTransparent, rc.Left + 8, rc.Top);
                }
                else
                    g.DrawString(Items[index].Caption, Font, brTextColor, rc.Left + 8, rc.Top);
            }
                

        }
        /// <summary>
        /// Each wheel event moves the bar by one row, upward for a positive Delta, whatever the
        /// size of Delta.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (vScrollBar.Visible)
            {
                int val = (vScrollBar.Value += (e.Delta > 0 ? -1 : 1));
                if (val >= 0 && val < vScrollBar.MaxValue)
                {
                    vScrollBar.Value = val;
                    Invalidate();
                }
            }
            base.OnMouseWheel(e);
        }
        /// <summary>
        /// Repaints both the previously hovered row and the newly hovered one, so the highlight
        /// moves without a full redraw. Passing -1 clears the highlight.
        /// </summary>
        void HotTrackItem(int i)
        {
            if (HotTrackItemIndex >= 0)
                InvalidateItem(HotTrackItemIndex);

            HotTrackItemIndex = i;
            if (HotTrackItemIndex >= 0)
                InvalidateItem(HotTrackItemIndex);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            int idx = ItemFromPoint(e.Location);
            HotTrackItem(idx);

            base.OnMouseMove(e);
        }

        /// <summary>
        /// If this control is not focused, get the focus
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseHover(EventArgs e)
        {
            if (!Focused)
                Select();

            base.OnMouseHover(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            HotTrackItem(-1);
            base.OnMouseLeave(e);
        }
        /// <summary>
        /// A click outside every item leaves the selection unchanged.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int idx = ItemFromPoint(e.Location);
            if (idx >= 0)
                SelectedItemIndex = idx;

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Keeps the page size and the bar's visibility in step with the new height.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Recalculate();
            
            base.OnResize(e);
        }
        
        /// <remarks>Clean up any resources being used.</remarks>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZuneArrowsListBox
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.ResumeLayout(false);

        }

        private Timer offsettimer;

        private bool bDrawingSideLine;

        private ItemsCollection items;
    }
}
