/*
 * Draws a horizontal strip of text items that can be clicked, selected, hot-tracked and scrolled
 * sideways by dragging. Items live in a LabelInfoCollection that points back at the panel, and
 * every insert makes the panel recompute each item's Left and repaint. Each item carries an
 * iOffset gap that a 30 ms timer shrinks by a fifth per tick, so new or re-shown items slide into
 * place; RecalculatePositions, LabelsWidth and OnPaint all add that gap to item widths. Mouse
 * handlers turn a short left press-and-release into a click and selection, a longer press-and-move
 * into a change of the shared Offset, and a release after dragging into a decaying scroll run on a
 * separate thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Timers;
using System.Threading;
using System.Linq;
using System.ComponentModel;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// Makes OnItemClick the event the designer wires up when the control is double-clicked.
    /// </summary>
    [DefaultEvent("OnItemClick")]
    public class ZuneMenuPanel : UserControl
    {
        /// <summary>
        /// Set once in the constructor from LicenseManager, which is already valid there, unlike
        /// DesignMode. When true, the timer never starts, layout ignores the item gaps, and OnPaint
        /// draws a dashed outline.
        /// </summary>
        bool RealDesignMode;

        /// <summary>
        /// Raised from OnMouseUp after a short left click on an item, once selection has been
        /// updated; it is raised in both selection modes.
        /// </summary>
        public event ItemClick OnItemClick;
        /// <summary>
        /// Raised on right mouse down over an item and passes that item's rectangle from
        /// GetItemRect.
        /// </summary>
        public event RightItemClickEvent OnItemRightClick;
        /// <summary>
        /// Created in the constructor and never replaced, so Items is never null.
        /// </summary>
        private LabelInfoCollection items;

        [Category("Data")]
        [Description("Items")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LabelInfoCollection Items { get { return items; } }
        /// <summary>
        /// Scroll position added to each item's drawn x and removed again in ItemFromPoint.
        /// Dragging keeps it between Width - LabelsWidth and 0, so it is zero or negative while
        /// scrolled. It is a public field, so writing it does not repaint.
        /// </summary>
        public int Offset;
        /// <summary>
        /// Padding in pixels added to each measured caption width; a caption measuring 60 px gets
        /// Width 70.
        /// </summary>
        int ItemsOffset = 10;

        /// <summary>
        /// Used for hot-tracked items; see LabelInfo.Forecolor.
        /// </summary>
        private Color itemColor = Color.DarkGray;

        [Category("Data")]
        [Description("Items normal color")]
        public Color ItemColor
        {
            get { return itemColor; }
            set
            {
                itemColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Used for the current item in SelectItem mode and for ForceHilight items in ClickItem
        /// mode.
        /// </summary>
        private Color itemDarkColor = Color.FromArgb(55, 58, 61);

        [Category("Data")]
        [Description("Items dark color")]
        public Color ItemDarkColor
        {
            get { return itemDarkColor; }
            set
            {
                itemDarkColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Used for items that are neither current, hot-tracked nor forced.
        /// </summary>
        private Color itemLightColor = Color.LightGray;

        [Category("Data")]
        [Description("Items light color")]
        public Color ItemLightColor
        {
            get { return itemLightColor; }
            set
            {
                itemLightColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Items selection options
        /// </summary>
        public enum SelectMode
        {
            /// <summary>
            /// Only one item selected at a Time
            /// </summary>
            SelectItem,
            /// <summary>
            /// Click event only, no selection at all
            /// </summary>
            ClickItem
        }

        /// <summary>
        /// Items side align
        /// </summary>
        public enum Alignment
        {
            /// <summary>
            /// Items displayed starting at Left (inits position)
            /// </summary>
            Left,
            /// <summary>
            /// Items displayed to the right
            /// </summary>
            Right
        }

        /// <summary>
        /// Defaults to SelectItem, the first enum member.
        /// </summary>
        private SelectMode itemsSelect;

        [Category("Data")]
        [Description("Items selection mode")]
        public SelectMode SelectionMode
        {
            get { return itemsSelect; }
            set
            {
                if (itemsSelect != value)
                {
                    itemsSelect = value;
                    Invalidate();
                }
            }
        }

        [Category("Data")]
        [Description("Selected item")]
        public int SelectedItemIndex
        {
            get
            {
                // Returns -1 in ClickItem mode even if an item's Current flag is set, and also
                // when no item is current.
                if (SelectionMode == SelectMode.SelectItem)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i].Current) return i;
                    }

                }
                return -1;
            }
            set
            {
                // Works in either mode. Any value outside 0..Count-1, such as -1, clears every
                // item's Current flag.
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Current = (i == value);
                }
                Invalidate();
            }
        }

        [Category("Data")]
        [Description("Selected item")]
        public LabelInfo SelectedItem
        {
            get
            {
                // Returns null in ClickItem mode and when no item is current.
                if (SelectionMode == SelectMode.SelectItem)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i].Current) return items[i];
                    }
                }
                return null;
            }
            set
            {
                // Compares references, so only that exact item becomes current; null clears all.
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Current = (items[i] == value);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Scroll speed in pixels per 50 ms step for the glide after a drag. OnMouseMove sets it to
        /// three times the last move, and the glide thread cuts it by a quarter per step until it
        /// reaches 0 or ±1.
        /// </summary>
        int acceleration = 100;

        public ZuneMenuPanel()
        {
            RealDesignMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            items = new LabelInfoCollection(this);
            InitializeComponent();
            DoubleBuffered = true;
            ResizeRedraw = true;
            // Double buffering with AllPaintingInWmPaint keeps the 30 ms timer repaints from
            // flickering. SupportsTransparentBackColor must be set before BackColor can be
            // Transparent.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = Color.Transparent;
            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item.Width <= 0) item.Width = TextRenderer.MeasureText(item.Caption, this.Font).Width + ItemsOffset;
                }
                RecalculatePositions();
            }
        }

        private Alignment itemsAlignment;

        [Category("Data")]
        [Description("Items alignment")]
        public Alignment ItemsAlignment
        {
            get { return itemsAlignment; }
            set
            {
                if (itemsAlignment != value)
                {
                    itemsAlignment = value;
                    // Alignment changes where every item's Left starts, so positions are rebuilt
                    // before the repaint.
                    RecalculatePositions();
                    Invalidate();
                }
            }
        }

        public LabelInfo ItemFromId(int id)
        {
            // Throws InvalidOperationException when no item has the id, because First has no
            // default. With duplicate ids, the earliest item in the list wins.
            return Items.First(s => s.Id == id);
        }

        /// <summary>
        /// Add item, its Left is calculated from total items width
        /// </summary>
        /// <param name="caption">Displayed text</param>
        /// <param name="tag">Some attached data</param>
        /// <param name="id">item ID or -1</param>
        public void AddItem(string caption, object tag, int id)
        {
            // The item starts just past the current total width, gaps included, and is mirrored
            // from the right edge when right-aligned. With Width 485, LabelsWidth 150 and an item
            // width of 70, it starts at 265. The inserting collection replaces this Left through
            // RecalculatePositions right away.
            var endPos = LabelsWidth;
            var width = TextRenderer.MeasureText(caption, this.Font).Width + ItemsOffset;
            if (ItemsAlignment == Alignment.Right)
                endPos = this.Width - width - endPos;
            var item = new LabelInfo(this, caption, tag, endPos, id);
            item.Width = width;
            // At design time the item gets no gap, so it appears in place without sliding.
            if (RealDesignMode) item.iOffset = 0;
            Items.Add(item);
            // Starts or restarts the timer that shrinks the new item's 20 px gap.
            StartTimer();
        }

        public void InsertItemAt(int index, string caption, object tag, int id)
        {
            var endPos = LabelsWidth;
            var width = TextRenderer.MeasureText(caption, this.Font).Width + ItemsOffset;
            if (ItemsAlignment == Alignment.Right)
                endPos = this.Width - width - endPos;
            var item = new LabelInfo(this, caption, tag, endPos, id);
            item.Width = width;
            if (RealDesignMode) item.iOffset = 0;
            // Collection.Insert throws ArgumentOutOfRangeException for an index outside 0..Count;
            // like Add, it goes through InsertItem.
            Items.Insert(index, item);
            StartTimer();
        }

        public void ClearItems()
        {
            // Removes items without disposing them or their Page forms.
            Items.Clear();
            Invalidate();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // UserControl raises Load once, when the control is first shown; this starts any
            // pending slide-in for items added earlier.
            if (Items.Count > 0)
                StartTimer();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && Items.Count > 0)
            {
                // Each time the panel becomes visible, every item's gap is reset to 20, so the
                // strip slides in again.
                foreach (var l in Items)
                    l.iOffset = ItemStartOffset;
                StartTimer();
            }
        }

        /// <summary>
        /// Created on the first StartTimer call outside the designer and disposed in Dispose.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Does nothing in the designer. Otherwise it creates the timer once and re-enables it, so
        /// calling it during a running slide just keeps it going.
        /// </summary>
        void StartTimer()
        {
            if (!RealDesignMode)
            {
                if (timer == null)
                {
                    // Elapsed is raised on the UI thread through the panel, where the items,
                    // their layout and painting are used.
                    timer = new System.Timers.Timer(30) { SynchronizingObject = this };
                    timer.Elapsed += (sender, e) => {
                        var redraw = false;
                        for (var i = 0; i < Items.Count; i++)
                        {
                            if (Items[i].iOffset > 0)
                            {
                                // Integer division shrinks a 20 px gap as 20, 16, 12, 9, 7, 5, 4,
                                // 3, 2, 1, 0, which takes ten ticks, about 300 ms.
                                Items[i].iOffset = Items[i].iOffset * 4 / 5;
                                redraw = true;
                            }
                        }
                        RecalculatePositions();
                        Invalidate();
                        // Turns itself off on the first tick where no gap was positive, after one
                        // last relayout and repaint.
                        if (!redraw) timer.Enabled = false;
                    };
                }
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Total width of all items. Outside the designer, remaining gaps are included, so the
        /// strip is wider while sliding. This uses Control.DesignMode, not RealDesignMode.
        /// </summary>
        int LabelsWidth
        {
            get
            {
                if (DesignMode)
                {
                    return Items.Sum(v => v.Width);
                }
                else
                    return Items.Sum(v => v.Width + v.iOffset);
            }
        }

        /// <summary>
        /// Measures any item whose Width is still unset (-1 or 0). It then places items left to
        /// right, starting at 0, or at Width - LabelsWidth when right-aligned. Each Left is the sum
        /// of the earlier widths and gaps: widths 70 and 80 with gaps of 20 give Lefts 0 and 90.
        /// Offset is not included here.
        /// </summary>
        void RecalculatePositions()
        {
            foreach (var item in Items)
            {
                if (item.Width <= 0) item.Width = TextRenderer.MeasureText(item.Caption, this.Font).Width + ItemsOffset;
            }
            var lw = 0;
            if (ItemsAlignment == Alignment.Right)
                lw = this.Width - LabelsWidth;

            // The designer layout skips gaps, matching AddItem, which zeroes them there.
            if (RealDesignMode)
            {
                {
                    for (int i = 0; i < Items.Count; i++)
                    {
                        Items[i].Left = lw;
                        lw += Items[i].Width;
                    }
                    return;
                }
            }

            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Left = lw;
                lw += Items[i].Width + Items[i].iOffset;
            }
        }

        /// <summary>
        /// The starting gap for items built with the parameterized LabelInfo constructor, and the
        /// value restored when the panel becomes visible.
        /// </summary>
        const int ItemStartOffset = 20;

        /// <summary>
        /// Draws each caption from Offset, or from Width - LabelsWidth + Offset when right-aligned,
        /// and advances by width plus gap, so each item lands at its Left + Offset. The first item
        /// that would cross the right edge is squeezed into the space left, with an ellipsis, and
        /// nothing after it is drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            if (RealDesignMode)
            {
                using (var p = new Pen(Color.LightGray))
                {
                    p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    e.Graphics.DrawRectangle(p, new Rectangle(2, 2, this.Width - 4, this.Height - 4));
                }

                {
                    var left = 0;
                    if (ItemsAlignment == Alignment.Right)
                    {
                        left = this.Width - LabelsWidth + Offset;
                    }
                    else left = Offset;
                    for (int i = 0; i < Items.Count; i++)
                    {
                        var w = Items[i].Width;
                        // Designer variant of the loop below, advancing by width alone.
                        if (left + w > this.Width)
                        {
                            var cr = new Rectangle(left, 0, this.Width - left, this.Height);
                            TextRenderer.DrawText(e.Graphics, Items[i].Caption, this.Font, cr, Items[i].Forecolor, TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis);
                            return;
                        }
                        else
                        {
                            var cr = new Rectangle(left, 0, this.Width, this.Height);
                            TextRenderer.DrawText(e.Graphics, Items[i].Caption, this.Font, cr, Items[i].Forecolor, TextFormatFlags.VerticalCenter);
                        }
                        left += w;
                    }
                }
                return;
            }

            var ls = 0;
            if (ItemsAlignment == Alignment.Right)
            {
                ls = this.Width - LabelsWidth + Offset;
            }
            else ls = Offset;
            for (var i = 0; i < Items.Count; i++)
            {
                var w = Items[i].iOffset + Items[i].Width;
                if (ls + w > this.Width)
                {
                    var cr = new Rectangle(ls, 0, this.Width - ls, this.Height);
                    TextRenderer.DrawText(e.Graphics, Items[i].Caption, this.Font, cr, Items[i].Forecolor, TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis);
                    break;
                }
                else
                {
                    var cr = new Rectangle(ls, 0, this.Width, this.Height);
                    TextRenderer.DrawText(e.Graphics, Items[i].Caption, this.Font, cr, Items[i].Forecolor, TextFormatFlags.VerticalCenter);
                }
                ls += w;
            }
            // Raises Paint for subscribers after the items are drawn.
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // With a transparent BackColor, the base call paints the parent's background behind
            // the strip.
            base.OnPaintBackground(e);
        }

        /// <summary>
        /// Subtracts Offset to return to layout coordinates, then returns the first item whose span
        /// [Left, Left + Width) holds x. With Offset -50, x 100 tests position 150. The gap after
        /// an item hits nothing, and the method returns null past the last item.
        /// </summary>
        public LabelInfo ItemFromPoint(int x)
        {
            x -= Offset;
            foreach (var item in Items)
            {
                if ((x >= item.Left) && (x < item.Left + item.Width))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Gives the rectangle used for partial repaints and for right-click handlers: Left +
        /// Offset, full height, shifted by the remaining gap, to the left when right-aligned and to
        /// the right otherwise. Once the gap is 0, it matches the hit-test span.
        /// </summary>
        Rectangle GetItemRect(LabelInfo i)
        {
            Rectangle r = new Rectangle(i.Left + Offset, 0, i.Width, this.Height);
            if (ItemsAlignment == Alignment.Right)
                r.Offset(-i.iOffset, 0);
            else
                r.Offset(i.iOffset, 0);
            return r;
        }

        void InvalidateItem(LabelInfo i)
        {
            Invalidate(GetItemRect(i));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears every hot-track flag but repaints only items that are not current, since a
            // current item's color in SelectItem mode does not depend on hover.
            foreach (var item in Items)
            {
                if (item.hotTrack && !item.Current)
                {
                    item.hotTrack = false;
                    InvalidateItem(item);
                }
                else item.hotTrack = false;
            }

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// buttonDown lasts for a left press. isDragging turns on once the press has moved more
        /// than 10 px on a strip wider than the panel, and OnMouseUp clears both.
        /// </summary>
        bool buttonDown, isDragging;
        /// <summary>
        /// The x of the left press. Each drag step moves it to the latest x, so every move scrolls
        /// by its own delta.
        /// </summary>
        int xClickBegin;

        /// <summary>
        /// Overriding InsertItem covers Add, Insert and indexed inserts alike, so every item
        /// entering the list gets this panel as Owner, and the panel is laid out again and
        /// repainted.
        /// </summary>
        public class LabelInfoCollection : System.Collections.ObjectModel.Collection<LabelInfo>
        {
            ZuneMenuPanel Owner;
            public LabelInfoCollection(ZuneMenuPanel owner)
            {
                Owner = owner;
            }

            protected override void InsertItem(int index, LabelInfo item)
            {
                // Owner is set before layout so that RecalculatePositions can measure an
                // unmeasured item with the panel's font.
                item.Owner = Owner;
                base.InsertItem(index, item);
                if (Owner != null)
                {
                    Owner.RecalculatePositions();
                    Owner.Invalidate();
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A left press only records its start; click or drag is decided in OnMouseMove and
            // OnMouseUp.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                buttonDown = true;
                xClickBegin = e.X;
            }
            else if ((e.Button == System.Windows.Forms.MouseButtons.Right) && (OnItemRightClick != null))
            {
                // A right press hit-tests right away and needs no release.
                var result = ItemFromPoint(e.X);
                if (result != null)
                    OnItemRightClick(this, result, GetItemRect(result));
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Selects the first item whose Tag equals the given one and clears the others.
        /// </summary>
        public void SelectItemByTag(object tag)
        {
            foreach (var item in Items)
            {
                // Uses static object.Equals, so a null tag matches an item whose Tag is null. If
                // nothing matches, the selection stays as it was.
                if (Equals(item.Tag, tag))
                {
                    SelectedItem = item;
                    return;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (!isDragging)
                {
                    // A click requires the release to land within 10 px of the press. A move of
                    // exactly 10 px is neither a drag nor a click.
                    if (Math.Abs(e.X - xClickBegin) < 10)
                    {
                        var result = ItemFromPoint(e.X);
                        if (result != null)
                        {
                            {
                                // In SelectItem mode, Current moves to the clicked item, and only
                                // items whose flag changed are repainted.
                                if (SelectionMode == SelectMode.SelectItem)
                                    foreach (var d in Items)
                                    {
                                        if (d == result)
                                        {
                                            if (!d.Current)
                                            {
                                                d.Current = true;
                                                InvalidateItem(result);
                                            }
                                        }
                                        else if (d.Current)
                                        {
                                            d.Current = false;
                                            InvalidateItem(d);
                                        }
                                    }
                                if (OnItemClick != null)
                                    OnItemClick(this, result);
                            }
                        }
                    }
                }
                else if (!RealDesignMode)
                {
                    // After a drag, a new thread keeps scrolling. Each 50 ms step cuts the speed
                    // by a quarter, adds it to Offset and clamps Offset to [Width - LabelsWidth,
                    // 0]. A last move of 8 px gives a speed of 24, then steps of 18, 13, 9, 6, 4,
                    // 3 and 2, a 55 px glide, and the speed of 1 that follows ends it.
                    new Thread((ThreadStart)delegate ()
                    {
                        while (acceleration != 0)
                        {
                            var lw = LabelsWidth;
                            acceleration = acceleration * 3 / 4;
                            if ((acceleration == 1) || (acceleration == -1))
                            {
                                acceleration = 0;
                                return;
                            }
                            

                            Offset += acceleration;
                            if (Offset > 0) Offset = 0;
                            if (Offset < this.Width - lw) Offset = this.Width - lw;

                            Invalidate();
                            Thread.Sleep(50);
                        }
                    }).Start();
                }
                // Resets both flags whether the release was a click or the end of a drag.
                isDragging = false;
                buttonDown = false;
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Past the 10 px threshold, the press is treated as a drag, and the method returns
            // before hot-tracking. The strip scrolls only when it is wider than the panel.
            if (buttonDown && Math.Abs(e.X - xClickBegin) > 10)
            {
                var lw = LabelsWidth;
                if (Width < lw)
                {
                    isDragging = true;
                    Cursor = Cursors.Hand;
                    var d = e.X - xClickBegin;

                    var p = Offset + d;
                    if (p > 0) p = 0;
                    // Clamping keeps the strip's left end at or before 0 and its right end at or
                    // past the panel's right edge.
                    if (p < this.Width - lw) p = this.Width - lw;
                    if (p != Offset)
                    {
                        Offset = p;
                        Invalidate();
                        // Three times the last move becomes the glide speed that OnMouseUp uses.
                        acceleration = d * 3;
                    }
                    xClickBegin = e.X;
                }
                return;
            }

            var i = ItemFromPoint(e.X);
            // With no button held, hover sets the hand cursor and hot-tracks only items that are
            // not current, repainting just the ones that change.
            Cursor = (i != null) ? Cursors.Hand : Cursors.Default;

            foreach (var item in Items)
            {
                if (item == i)
                {
                    if (!item.hotTrack && !item.Current)
                    {
                        item.hotTrack = true;
                        InvalidateItem(i);
                    }
                }
                else if (item.hotTrack && !item.Current)
                {
                    item.hotTrack = false;
                    InvalidateItem(item);
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Any scroll is reset to 0, since the clamp range Width - LabelsWidth changes with the
            // width.
            if (Offset < 0) { Offset = 0; Invalidate(); }
            // Right-aligned items start from the new width.
            RecalculatePositions();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// One entry of the strip: caption, any Tag, an optional Page form, layout values (Left,
        /// Width, iOffset) and state flags. Owner supplies the font, colors and repaints.
        /// </summary>
        public class LabelInfo : IDisposable
        {
            public object Tag;
            public ZuneMenuPanel Owner;

            public int Left;

            private string caption = "new item";
            public string Caption
            {
                get { return caption; }
                set
                {
                    caption = value;
                    if (Owner != null)
                    {
                        // Remeasures only when an Owner exists. Without one, Width stays as it was
                        // until RecalculatePositions measures an unset width.
                        Width = TextRenderer.MeasureText(caption, Owner.Font).Width + Owner.ItemsOffset;
                        Owner.Invalidate();
                    }
                }
            }

            private int id = -1;

            /// <summary>
            /// ID value, used for identifying unique items
            /// </summary>
            public int Id
            {
                get { return id; }
                set { id = value; }
            }

            /// <summary>
            /// -1 means not measured yet. RecalculatePositions measures any item with Width &lt;=
            /// 0.
            /// </summary>
            public int Width = -1;
            /// <summary>
            /// The remaining slide gap in pixels after this item; the timer shrinks it to 0 when
            /// settled.
            /// </summary>
            public int iOffset = ItemStartOffset;
            public bool hotTrack;

            /// <summary>
            /// Setting this field directly does not repaint; SelectedItem and SelectedItemIndex do.
            /// </summary>
            public bool Current;
            /// <summary>
            /// Disposed together with the item.
            /// </summary>
            public System.Windows.Forms.Form Page = null;

            private bool forceHilight;

            /// <summary>
            /// Force the item to be highlighthed
            /// </summary>
            public bool ForceHilight
            {
                get { return forceHilight; }
                set
                {
                    forceHilight = value;
                    if (Owner != null) Owner.Invalidate();
                }
            }
            
            /// <summary>
            /// Color for renderer, calculated based on options
            /// </summary>
            public Color Forecolor
            {
                get
                {
                    if (Owner == null) return Color.Black;

                    // In SelectItem mode, being current beats hover. In ClickItem mode, hover
                    // beats ForceHilight, and Current is ignored.
                    if (Owner.SelectionMode == SelectMode.SelectItem)
                    {
                        if (Current) return Owner.ItemDarkColor;
                        if (hotTrack) return Owner.ItemColor;
                        return Owner.ItemLightColor;
                    }
                    else
                    {
                        if (hotTrack) return Owner.ItemColor;
                        if (ForceHilight) return Owner.ItemDarkColor;
                        return Owner.ItemLightColor;
                    }
                }
            }

            public LabelInfo(ZuneMenuPanel owner, string caption, object tag, int left, int id)
            {
                Owner = owner;
                Tag = tag;
                // Owner is assigned first so that the Caption setter measures Width with the
                // panel's font.
                Caption = caption;
                Left = left;
                Id = id;
            }

            public LabelInfo()
            {
                // Such items have no Owner and an unset Width until a collection inserts them.
                // They start with a 50 px gap.
                iOffset = 50;
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (Owner != null)
                    {
                        // Disposing an item lets go of the owning panel, which stays, and disposes
                        // the attached Page form.
                        Owner = null;
                    }
                    if (Page != null)
                    {
                        Page.Dispose();
                        Page  = null;
                    }
                }
            }

            ~LabelInfo()
            {
                // The finalizer path does nothing, because Dispose(false) skips all cleanup.
                Dispose(false);
            }
        }

        /// <summary>
        /// sender is the panel that raised the event.
        /// </summary>
        public delegate void ItemClick(object sender, LabelInfo item);
        public delegate void RightItemClickEvent(object sender, LabelInfo item, Rectangle rect);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
                // Disposing the timer stops further Elapsed ticks on this panel.
                if (timer != null) { timer.Dispose(); timer = null; }
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Sets an 18 pt font, turns off autoscaling and sets the default size to 485×45. This font
        /// is what every item width is measured with.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZuneMenuPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(13F, 32F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Font = new System.Drawing.Font("Segoe UI Light", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(7);
            this.Name = "ZuneMenuPanel";
            this.Size = new System.Drawing.Size(485, 45);
            this.ResumeLayout(false);

        }

    }
}
