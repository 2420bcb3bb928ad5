/*
 * Shows a vertically scrolling list of fixed-height rows taken from a data source held as an
 * IList, DataTable or DataView, with a docked scroll bar whose range and page size are recomputed
 * whenever the size, row height or data changes. Painting runs row by row from the scroll offset,
 * drawing a built-in highlight and separator and leaving row content to owner-draw events. Mouse
 * and keyboard input funnel into the SelectedIndex setter, which clamps the index, maintains an
 * optional Shift or Control multiselection, scrolls the row into view, pushes the position to a
 * binding manager when the source is a DataView and starts a timer that raises the click event
 * later. A reentrancy counter keeps the binding manager's position echo from feeding back into the
 * setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Drawing.Drawing2D;


namespace ZuneFramework.Forms
{
    /// <summary>
    /// The designer treats ItemClick as the default event and offers docking options when the
    /// control is dropped on a form.
    /// </summary>
    [DefaultEvent("ItemClick"), Docking(DockingBehavior.Ask)] 
    public class ZuneListBox : Control
    {
        /// <summary>
        /// Raised on Ctrl+C with the current SelectedIndex; the list itself puts nothing on the
        /// clipboard.
        /// </summary>
        public delegate void ClipboardCopyToEvent(object sender, int index);

        /// <summary>
        /// Raised after the built-in highlight and separator are drawn, so a handler paints over
        /// them.
        /// </summary>
        public delegate void DrawBackItemEvent(object sender, Graphics g, Rectangle rect, bool selected, bool hover, int index);

        /// <summary>
        /// Raised for each visible row to draw its content; without a handler a row shows only its
        /// background.
        /// </summary>
        public delegate void DrawItemEvent(object sender, Graphics g, Rectangle rect, bool selected, bool hover, int index);

        /// <summary>
        /// Raised after DelayClickInterval has elapsed, and only if the same row is still selected.
        /// </summary>
        public delegate void ItemClickEvent(object sender, int index);

        /// <summary>
        /// Raised by a mouse double-click or by Enter on the selected row.
        /// </summary>
        public delegate void ItemDoubleClickEvent(object sender, int index);

        /// <summary>
        /// Indices of rows in the current selection, kept free of duplicates; the first entry
        /// serves as the anchor for Shift range selection. Even in single-select mode it holds the
        /// one selected row.
        /// </summary>
        [Browsable(false)]
        public List<int> SelectedItems = new List<int>();

        /// <summary>
        /// Docked to the right edge; its Value is the index of the top visible row and its PageSize
        /// the number of whole rows that fit.
        /// </summary>
        private ZuneScrollBar vScrollBar;
        /// <summary>
        /// Nesting counter raised while this control writes bindingManager.Position, so the
        /// resulting PositionChanged event is ignored instead of setting SelectedIndex again.
        /// </summary>
        private int lockPosition;
        private IContainer components;

        /// <summary>
        /// Row under the mouse pointer, or -1 when none; keyboard navigation clears it.
        /// </summary>
        public int HotTrackItemIndex = -1;

        public event ItemClickEvent ItemClick;

        public event ItemDoubleClickEvent ItemDoubleClick;

        public event DrawItemEvent OwnerDrawItem;

        public event DrawBackItemEvent OwnerDrawItemBackground;

        public event ClipboardCopyToEvent ClipboardCopyTo;

        /// <summary>
        /// Created on the first delayed click and reused; restarted on every new selection.
        /// </summary>
        private Timer wtimer;
        /// <summary>
        /// Obtained from BindingContext only for DataView sources; keeps the selection and the
        /// view's current row in step.
        /// </summary>
        private BindingManagerBase bindingManager;
        private bool bShowBorder;
        /// <summary>
        /// Milliseconds; zero or less raises ItemClick immediately.
        /// </summary>
        private int delayClickInterval = 500;
        /// <summary>
        /// Row captured when the timer was started, compared with the selection when it fires.
        /// </summary>
        private int delayedClickItemIndex = -1;
        private string sortField;
        private int itemHeight = 80;
        /// <summary>
        /// -1 means nothing is selected.
        /// </summary>
        private int selectedIndex = -1;
        private object dataSource;

        /// <summary>
        /// Selected-row fill; GetItemBackColor returns the same color for code that paints its own
        /// backgrounds. These brushes, the pen and the fonts are owned by the control and released
        /// in Dispose.
        /// </summary>
        public Brush ListBoxHilightBrush = new SolidBrush(Color.FromArgb(240, 240, 240));
        public Brush ListBoxHotBrush = new SolidBrush(Color.FromArgb(248, 248, 248));
        public Pen ListBoxPen = new Pen(Color.FromArgb(212, 212, 212), 1.0f);
        public Font ListBoxBoldFont = new Font("Segoe UI Semibold", 9.75f, FontStyle.Regular, GraphicsUnit.Point);
        public Font ListBoxFont = new Font("Segoe UI Light", 9.75f, FontStyle.Regular, GraphicsUnit.Point);

        [Category("Data"), Description("Delay in milliseconds before the click event is triggered")]
        public int DelayClickInterval
        {
            get { return delayClickInterval; }
            set { delayClickInterval = value; }
        }

        public bool ShowBorder
        {
            get { return bShowBorder; }
            set
            {
                // Repaints only when the value actually changes.
                if (bShowBorder != value)
                {
                    bShowBorder = value;
                    Invalidate();
                }
            }
        }

        [Browsable(false)]
        public int SelectedItemsCount
        {
            get
            {
                return SelectedItems.Count;
            }
        }

        [Category("Data"), Description("Allow multiselection")]
        public bool AllowMultiSelection { get; set; }

        public ZuneListBox()
        {
            // Row widths depend on the control width, so the whole control repaints on resize;
            // double buffering avoids flicker while rows repaint.
            ResizeRedraw = true;
            DoubleBuffered = true;

            InitializeComponent();

            vScrollBar = new ZuneScrollBar();
            vScrollBar.Size = new Size(8, 100);
            // Scrolling only needs a repaint, because painting reads the scroll value directly.
            vScrollBar.OnScroll += (vScrollBar_OnScroll);
            vScrollBar.MinValue = 0;

            Controls.Add(vScrollBar);
            vScrollBar.Enabled = false;
            vScrollBar.Cursor = Cursors.Arrow;
            vScrollBar.Dock = DockStyle.Right;
            vScrollBar.Orientation = ZuneScrollBar.BarOrientation.Vertical;

        }

        /// <summary>
        /// Waits before raising ItemClick so that quick moves through several rows raise it once,
        /// for the row where the user stops. With no ItemClick handler nothing is scheduled.
        /// </summary>
        private void DelayedClick(int index)
        {
            if (ItemClick == null) return;

            if (delayClickInterval > 0)
            {
                if (wtimer == null)
                {
                    wtimer = new Timer();
                    wtimer.Tick += wtimer_Tick;
                }
                else
                {
                    // Stopping before re-enabling restarts the countdown. Example with 500 ms:
                    // pressing Down three times 200 ms apart raises ItemClick once, 500 ms after
                    // the last press, for the third row.
                    wtimer.Enabled = false;
                }

                wtimer.Interval = delayClickInterval;
                delayedClickItemIndex = index;
                wtimer.Enabled = true;
            }
            else
            {
                ItemClick(this, index);
            }

        }

        /// <summary>
        /// Sort expression for a DataView source; with an IList or DataTable source it is only
        /// stored, and it is applied later when a DataView is assigned.
        /// </summary>
        public string SortField
        {
            get
            {
                return sortField;
            }
            set
            {
                if (sortField != value)
                {
                    sortField = value;

                    if (asDataView != null)
                    {
                        asDataView.Sort = sortField;
                    }
                }
            }
        }

        /// <summary>
        /// Raises ItemClick only if the selection has not moved since the timer started; the timer
        /// is stopped either way so it fires once per selection.
        /// </summary>
        private void wtimer_Tick(object sender, EventArgs e)
        {
            if (SelectedIndex == delayedClickItemIndex)
            {
                if (ItemClick != null)
                {
                    ItemClick(this, delayedClickItemIndex);
                }
            }
            (sender as Timer).Enabled = false;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Page size depends on the height, so the scroll range is refreshed on every resize.
            Recalculate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            int i = ItemFromPoint(e.Location);
            // Moves the hover highlight, or clears it over empty space below the last row.
            HotTrackItem(i);
            base.OnMouseMove(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            // Takes focus under the pointer so keyboard and wheel input reach the list without a
            // prior click.
            if (!Focused)
                Select();

            base.OnMouseHover(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only left clicks on a row change the selection; clicks below the last row leave
                // it as it is.
                int i = ItemFromPoint(e.Location);
                if (i >= 0)
                {
                    SelectedIndex = i;
                }
            }
            base.OnMouseClick(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int i = ItemFromPoint(e.Location);
                if (i >= 0)
                {
                    // With a double-click handler the row is reported and the base event is
                    // skipped; without one the click just selects the row. The first click of the
                    // pair has already selected it through OnMouseClick.
                    if ((e.Clicks > 1) && (ItemDoubleClick != null))
                    {
                        ItemDoubleClick(this, i);
                        return;
                    }

                    SelectedIndex = i;
                }
            }
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            HotTrackItem(-1);
            base.OnMouseLeave(e);
        }

        private void vScrollBar_OnScroll(object sender, int value)
        {
            Invalidate();
        }

        /// <summary>
        /// Accepts an IList, a DataTable or a DataView; any other object is stored but counts as
        /// zero rows.
        /// </summary>
        public object DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                // Handlers are detached from the old source before it is replaced, so the old
                // table or view stops triggering recalculations of this control.
                if ((asDataTable != null))
                {
                    asDataTable.RowChanged -= (asDataTable_RowChanged);
                    asDataTable.RowDeleted -= (asDataTable_RowDeleted);
                    asDataTable.TableNewRow -= (asDataTable_TableNewRow);
                }

                if (asDataView != null)
                {
                    asDataView.ListChanged -= (asDataView_ListChanged);

                    if (bindingManager != null)
                    {
                        bindingManager.PositionChanged -= (bindingManager_PositionChanged);
                    }
                }

                dataSource = value;

                if (asDataTable != null)
                {
                    asDataTable.RowChanged += (asDataTable_RowChanged);
                    asDataTable.RowDeleted += (asDataTable_RowDeleted);
                    asDataTable.TableNewRow += (asDataTable_TableNewRow);
                }

                if (asDataView != null)
                {
                    // The view's current row becomes the initial selection.
                    bindingManager = BindingContext[asDataView];
                    bindingManager.PositionChanged += (bindingManager_PositionChanged);
                    SelectedIndex = bindingManager.Position;

                    asDataView.ListChanged += (asDataView_ListChanged);

                    // A sort set before the source arrived is applied now.
                    if (!string.IsNullOrEmpty(SortField))
                    {
                        asDataView.Sort = SortField;
                    }
                }

                // Scroll range and page size are rebuilt for the new row count.
                Recalculate();
                Invalidate();
            }
        }

        private void bindingManager_PositionChanged(object sender, EventArgs e)
        {
            // Changes made by this control itself are ignored, and a position beyond the last row
            // leaves the selection as it is.
            if (lockPosition == 0)
            {
                if (bindingManager.Position > (ItemsCount - 1)) return;
                SelectedIndex = bindingManager.Position;
            }
        }

        private void asDataView_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // Any change in the view's list scrolls back to the top; exceptions from the scroll
            // bar or recalculation are swallowed.
            try
            {
                vScrollBar.Value = 0;
                Recalculate();
            }
            catch { }
        }

        /// <summary>
        /// Row additions, deletions and edits can change the row count, so the scroll range is
        /// refreshed.
        /// </summary>
        private void asDataTable_TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            Recalculate();
        }

        private void asDataTable_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            Recalculate();
        }

        private void asDataTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            Recalculate();
        }

        /// <summary>
        /// Checked in this order; a DataView also implements IList, so it is counted through the
        /// first branch. Returns 0 with no source or an unsupported type.
        /// </summary>
        public int ItemsCount
        {
            get
            {
                if (dataSource != null)
                {
                    if (asList != null)
                    {
                        return asList.Count;
                    }


                    if (asDataTable != null)
                    {
                        return asDataTable.Rows.Count;
                    }

                    if (asDataView != null)
                    {
                        return asDataView.Count;
                    }
                }
                return 0;
            }
        }

        //Data types

        private IList asList
        {
            get
            {
                return dataSource as IList;
            }
        }

        /// <summary>
        /// A DataTable is not an IList, so it is read through its Rows collection.
        /// </summary>
        private DataTable asDataTable
        {
            get
            {
                return dataSource as DataTable;
            }
        }

        private DataView asDataView
        {
            get
            {
                return dataSource as DataView;
            }
        }

        /// <summary>
        /// Returns the list element, the DataRow or the view row at the index, or null when there
        /// is no source or the index is out of range, because lookup exceptions are swallowed.
        /// SelectedItem relies on this to give null when nothing is selected.
        /// </summary>
        public object GetItem(int index)
        {
            try
            {
                if (asList != null)
                {
                    return asList[index];
                }

                if (asDataTable != null)
                {
                    return asDataTable.Rows[index];
                }

                if (asDataView != null)
                {
                    return asDataView[index];
                }
            }
            catch { }
            return null;
        }

        //To help defend against illicit use of keystrokes, controls should override this method to return true for any keystrokes that they use as input.
        //This method is called during preprocessing of messages, before TranslateAccelerator is called for the message. This method is optional and is only required if the methods used in implementing IMessageFilter do not suffice.
        protected override bool IsInputChar(char charCode)
        {
            return base.IsInputChar(charCode);
        }

        /// <summary>
        /// Marks the up and down arrows, Page Up, Page Down, Enter and C as input keys so the form
        /// does not take them for dialog navigation before OnKeyDown sees them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Next:
                case Keys.Prior:
                case Keys.Return:
                case Keys.C:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Ctrl+C hands over the selected index, which is -1 when nothing is selected.
            if ((e.KeyCode == Keys.C) && (e.Control) && (ClipboardCopyTo != null))
            {
                ClipboardCopyTo(this, SelectedIndex);
                e.Handled = true;
            }

            // These branches compare KeyData, so they run only when no modifier is held. Page Up
            // moves back one page less one row, and the setter clamps anything below zero to the
            // first row.
            if (e.KeyData == Keys.Prior)
            {
                SelectedIndex -= vScrollBar.PageSize - 1;
            }

            if (e.KeyData == Keys.Next)
            {
                // Page Down first jumps to the last visible row and only then pages onward.
                // Example: scroll value 0, page size 6, selected row 2 moves to row 5; a second
                // press moves to row 10 and the setter scrolls it into view.
                if (SelectedIndex == BottomVisibleItem)
                {
                    SelectedIndex += vScrollBar.PageSize - 1;
                }
                else
                {
                    SelectedIndex = BottomVisibleItem;
                }
            }

            if (e.KeyData == Keys.Down)
            {
                // The hover highlight is cleared so it does not compete with the keyboard
                // selection.
                HotTrackItem(-1);
                SelectedIndex += 1;
            }


            if (e.KeyData == Keys.Up)
            {
                HotTrackItem(-1);
                SelectedIndex -= 1;
            }


            if (e.KeyData == Keys.Home)
            {
                SelectedIndex = 0;
            }

            if (e.KeyData == Keys.End)
            {
                SelectedIndex = ItemsCount - 1;
            }

            // Enter acts like a double-click on the selected row when a handler is attached.
            if ((e.KeyData == Keys.Return) && (SelectedIndex >= 0))
            {
                if (ItemDoubleClick != null)
                {
                    ItemDoubleClick(this, SelectedIndex);
                    e.Handled = true;
                }
            }

            base.OnKeyDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Scrolls one row per wheel event whatever the delta size; the repaint follows only
            // when the new value lies between 0 and MaxValue - 1.
            if (vScrollBar.Visible)
            {
                int newValue = (vScrollBar.Value += (e.Delta > 0) ? -1 : 1);

                if (((newValue >= 0)) && (newValue < vScrollBar.MaxValue))
                {
                    vScrollBar.Value = newValue;
                    Invalidate();
                }
            }

            base.OnMouseWheel(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            // Painting starts at the row at the top of the view.
            int i = (vScrollBar.Visible) ? vScrollBar.Value : 0;

            pe.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            // Rows are laid out top to bottom at ItemHeight steps until the control's height or
            // the last item is reached.
            for (int y = 0; (y < Height) && (i < ItemsCount); i++, y += ItemHeight)
            {
                // Rows stop short of the scroll bar's width.
                Rectangle rect = new Rectangle(0, y, Width - vScrollBar.Width, ItemHeight);

                // Rows outside the clip rectangle are skipped, so invalidating a single row
                // repaints only that row.
                if (rect.Bottom <= pe.ClipRectangle.Top)
                {
                    continue;
                }

                if (rect.Top >= pe.ClipRectangle.Bottom)
                {
                    continue;
                }

                // The multiselection list counts only while AllowMultiSelection is on.
                bool itemSelected = ((SelectedIndex == i) || (AllowMultiSelection && HasItemInSelection(i)));

                DrawItemBackground(pe.Graphics, rect, itemSelected, HotTrackItemIndex == i, i);

                DrawItem(pe.Graphics, rect, itemSelected, HotTrackItemIndex == i, i);
            }

            if (ShowBorder)
            {
                // The border leaves out the scroll bar strip when the bar is visible.
                if (vScrollBar.Visible)
                    pe.Graphics.DrawRectangle(Pens.LightGray, 0, 0, Width - vScrollBar.Width - 1, Height - 1);
                else
                    pe.Graphics.DrawRectangle(Pens.LightGray, 0, 0, Width - 1, Height - 1);
            }

        }

        /// <summary>
        /// Virtual so a subclass can change the look; the base version fills the row inset by 2
        /// pixels on each side, selection taking precedence over hover, draws a separator along the
        /// top edge and then raises OwnerDrawItemBackground so handlers paint on top.
        /// </summary>
        public virtual void DrawItemBackground(Graphics g, Rectangle rect, bool selected, bool hover, int index)
        {
            if (selected)
            {
                g.FillRectangle(ListBoxHilightBrush, rect.Left + 2, rect.Top + 2, rect.Width - 4, rect.Height - 4);
            }
            else
            {
                if (hover)
                {
                    g.FillRectangle(ListBoxHotBrush, rect.Left + 2, rect.Top + 2, rect.Width - 4, rect.Height - 4);
                }
            }

            g.DrawLine(ListBoxPen, rect.Left, rect.Top, rect.Right, rect.Top);

            if (OwnerDrawItemBackground != null)
            {
                OwnerDrawItemBackground(this, g, rect, selected, hover, index);
            }
        }

        /// <summary>
        /// Draws nothing itself; row content comes only from OwnerDrawItem or an override.
        /// </summary>
        public virtual void DrawItem(Graphics g, Rectangle rect, bool selected, bool hover, int index)
        {
            if (OwnerDrawItem != null)
            {
                OwnerDrawItem(this, g, rect, selected, hover, index);
            }
        }

        /// <summary>
        /// Fixed dark grey for owner-draw code that wants the standard text color.
        /// </summary>
        public Color GetItemForeColor()
        {
            return Color.FromArgb(64, 64, 64);
        }

        /// <summary>
        /// Matches the fills in DrawItemBackground: the first flag wins over the second, and with
        /// neither set the result is Transparent.
        /// </summary>
        public Color GetItemBackColor(bool s, bool h)
        {
            if (s)
            {
                return Color.FromArgb(240, 240, 240);
            }
            if (h)
            {
                return Color.FromArgb(248, 248, 248);
            }
            return Color.Transparent;
        }


        /// <summary>
        /// Invalidates the old hover row and the new one so only those two rows repaint; passing -1
        /// clears hovering.
        /// </summary>
        private void HotTrackItem(int i)
        {
            if (HotTrackItemIndex >= 0)
            {
                InvalidateItem(HotTrackItemIndex);
            }

            HotTrackItemIndex = i;

            if (HotTrackItemIndex >= 0)
            {
                InvalidateItem(HotTrackItemIndex);
            }
        }

        [Category("Data")]
        public int ItemHeight
        {
            get
            {
                return itemHeight;
            }
            set
            {
                // Zero and negative heights are rejected, which keeps the divisions by ItemHeight
                // safe. The scroll page size follows the new height.
                if ((value > 0) && (itemHeight != value))
                {
                    itemHeight = value;
                    Recalculate();
                }
            }
        }

        /// <summary>
        /// Index of the last row in the current page. Example: scroll value 10 and page size 5 give
        /// 14; near the end the result is limited to ItemsCount.
        /// </summary>
        private int BottomVisibleItem
        {
            get
            {
                int lastVisibleIndex = vScrollBar.Value + vScrollBar.PageSize - 1;
                if (lastVisibleIndex >= ItemsCount) lastVisibleIndex = ItemsCount;

                return lastVisibleIndex;
            }
        }

        /// <summary>
        /// Clears both selections and sets the binding manager position to -1 under the lock; does
        /// nothing when no row is selected. Unlike the SelectedIndex setter it schedules no click.
        /// </summary>
        public void ClearSelection()
        {
            if (SelectedIndex >= 0)
            {
                ClearMultiSelection();

                selectedIndex = -1;

                if (bindingManager != null)
                {
                    lockPosition++;

                    try
                    {
                        if (bindingManager.Position != selectedIndex)
                        {
                            bindingManager.Position = selectedIndex;
                        }
                    }
                    finally
                    {
                        lockPosition--;
                    }
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Each selected row is invalidated before the list is cleared, so its highlight is erased
        /// on the next paint.
        /// </summary>
        private void ClearMultiSelection()
        {
            for (int i = 0; i < SelectedItemsCount; i++)
            {
                Invalidate(GetItemRect(SelectedItems[i]));
            }

            SelectedItems.Clear();
        }

        private void AddItemToSelection(int i)
        {
            if (!HasItemInSelection(i))
            {
                SelectedItems.Add(i);
                Invalidate(GetItemRect(i));
            }
        }

        private void RemoveItemFromSelection(int i)
        {
            if (HasItemInSelection(i))
            {
                Invalidate(GetItemRect(i));
                SelectedItems.Remove(i);
            }
        }

        private bool HasItemInSelection(int i)
        {
            return SelectedItems.Contains(i);
        }

        [Category("Data"), Description("Selected Item index")]
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                // Clamped to the last and then the first row, so with an empty list the index
                // becomes 0. Example: 10 rows and value 15 give 9; value -3 gives 0.
                int newIndex = value;

                if (newIndex >= ItemsCount) newIndex = ItemsCount - 1;
                if (newIndex < 0) newIndex = 0;

                if (AllowMultiSelection) 
                {
                    
                    // Shift extends from the anchor, the first entry in SelectedItems, to the new
                    // row. Example: anchor 3 and a Shift-click on row 7 select 3 to 7; a following
                    // Shift-click on row 1 selects 1 to 3, because the anchor is re-added first
                    // and stays first.
                    if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        //MULTI SELECT 
                        if (SelectedItemsCount == 0)
                        {
                            AddItemToSelection(newIndex);

                        }
                        else
                        {
                            int  lastIndex = SelectedItems.First();
                            ClearMultiSelection();
                            AddItemToSelection(lastIndex);
                            if (newIndex < lastIndex )
                            {
                                //ADD ALL INDEX BETWEEN SELECTED INDEX AND LAST SELECTED INDEX
                                for (int i = newIndex; i <= lastIndex ; i++)
                                {
                                    AddItemToSelection(i);
                                }
                            }
                            else
                            {
                                //ADD ALL INDEX BETWEEN SELECTED INDEX AND LAST SELECTED INDEX
                                for (int i = lastIndex ; i <= newIndex; i++)
                                {
                                    AddItemToSelection(i);
                                }
                            }
                        }
                    }
                    else
                        if ((ModifierKeys & Keys.Control) == Keys.Control)
                        {
                            //MULTI SELECT   
                            if (HasItemInSelection(newIndex))
                            {
                                // Control toggles the row; removing it returns early, so
                                // SelectedIndex, scrolling and the click timer stay unchanged.
                                RemoveItemFromSelection(newIndex);
                                return;
                            }
                            else
                            {
                                AddItemToSelection(newIndex);
                            }
                        }
                        else
                        {
                            //SINGLE SELECT
                            ClearMultiSelection();
                            // Without a modifier the selection shrinks to the new row alone.
                            AddItemToSelection(newIndex);
                        }
                }
                else
                {
                    //SINGLE SELECT
                    ClearMultiSelection();
                    // SelectedItems is kept in step even when multiselection is off.
                    AddItemToSelection(newIndex); 
                }

                // The rest runs only when the primary selection actually moves.
                if (selectedIndex != newIndex)
                {
                    if (selectedIndex >= 0)
                    {
                        InvalidateItem(selectedIndex);
                    }

                    if ((newIndex >= 0) && (newIndex < ItemsCount))
                    {
                        selectedIndex = newIndex;
                        InvalidateItem(selectedIndex);

                        if (bindingManager != null)
                        {
                            // The lock stops PositionChanged from re-entering this setter while
                            // the position is written; the finally block restores it even if the
                            // write throws.
                            lockPosition++;

                            try
                            {
                                if (bindingManager.Position != selectedIndex)
                                {
                                    bindingManager.Position = selectedIndex;
                                }
                            }
                            finally
                            {
                                lockPosition--;
                            }
                        }

                        // Scrolls the least distance that brings the row into view: to the top
                        // when it is above, otherwise so it becomes the last visible row. Example:
                        // page size 5, scroll value 0, selecting row 8 sets the value to 4.
                        if (selectedIndex < vScrollBar.Value)
                        {
                            vScrollBar.Value = selectedIndex;
                            Invalidate();
                        }
                        else
                            if (selectedIndex >= (vScrollBar.Value + vScrollBar.PageSize))
                            {
                                int newVScrollValue = selectedIndex - vScrollBar.PageSize + 1;

                                if (newVScrollValue < 0)
                                {
                                    newVScrollValue = 0;
                                }

                                vScrollBar.Value = newVScrollValue;
                                Invalidate();
                            }
                    }

                    // Every change of the primary selection schedules a click.
                    DelayedClick(selectedIndex);
                }
            }
        }

        /// <summary>
        /// Null when nothing is selected, since GetItem swallows the out-of-range lookup.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return GetItem(SelectedIndex);
            }
        }

        /// <summary>
        /// Only rows that overlap the client area vertically are invalidated.
        /// </summary>
        private void InvalidateItem(int idx)
        {
            Rectangle rect = GetItemRect(idx);
            if ((rect.Bottom >= 0) && (rect.Top < Height))
            {
                Invalidate(rect);
            }
        }

        /// <summary>
        /// Row position relative to the top visible row. Example: item height 80, scroll value 10,
        /// row 12 lies at y = 160. Uses the full width, so the scroll bar strip is included.
        /// </summary>
        private Rectangle GetItemRect(int idx)
        {
            int i = (vScrollBar.Visible) ? vScrollBar.Value : 0;

            return new Rectangle(0, (idx - i) * ItemHeight, Width, ItemHeight);
        }

        /// <summary>
        /// Inverse of GetItemRect: y 170 with item height 80 and scroll value 10 gives row 12;
        /// points below the last row give -1.
        /// </summary>
        private int ItemFromPoint(Point pt)
        {
            int i = (vScrollBar.Visible) ? vScrollBar.Value : 0;

            int idx = (pt.Y / ItemHeight) + i;

            if ((idx >= 0) && (idx < ItemsCount))
            {
                return idx;
            }

            return -1;
        }

        public int ItemsInPage
        {
            get
            {
                // Number of whole rows that fit, at least one. Example: height 250 and item height
                // 80 give 3.
                int itemsInVisibleArea = (ItemHeight > 0) ? (Height / ItemHeight) : 1;

                if (itemsInVisibleArea > 0)
                {
                    return itemsInVisibleArea;
                }

                return 1;
            }
        }

        /// <summary>
        /// Called on resize, data changes and row height changes, so the scroll bar always reflects
        /// the current row count and rows per page.
        /// </summary>
        private void Recalculate()
        {
            vScrollBar.MaxValue = ItemsCount;
            vScrollBar.PageSize = ItemsInPage;

            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // Letting go of the source detaches the handlers that the table or view holds.
            if (disposing) DataSource = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The drawing objects and the timer are released even when disposing is false, and
            // each field is nulled so a later call skips it.
            if (ListBoxHilightBrush != null)
            {
                ListBoxHilightBrush.Dispose();
                ListBoxHilightBrush = null;
            }

            if (ListBoxHotBrush != null)
            {
                ListBoxHotBrush.Dispose();
                ListBoxHotBrush = null;
            }

            if (ListBoxPen != null)
            {
                ListBoxPen.Dispose();
                ListBoxPen = null;
            }

            if (ListBoxBoldFont != null)
            {
                ListBoxBoldFont.Dispose();
                ListBoxBoldFont = null;
            }

            if (ListBoxFont != null)
            {
                ListBoxFont.Dispose();
                ListBoxFont = null;
            }

            if (wtimer != null)
            {
                wtimer.Dispose();
                wtimer = null;
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        ///                 Required method for Designer support - do not modify 
        ///                 the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.BackColor = System.Drawing.Color.White;

            this.ResumeLayout(false);
        }

        #endregion

    }
}
