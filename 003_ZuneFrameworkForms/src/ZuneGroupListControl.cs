/*
 * Shows one or more titled groups of rows in a vertically scrolling owner-drawn list, where each
 * group reads its rows from an IList, DataTable or DataView. Recalculate flattens every group into
 * one list of display rows: a header row, a blank spacer, one row per data item, and a closing
 * spacer. OnPaint draws those rows at a fixed ItemHeight from the scroll offset, and stores each
 * row's measured text width. ItemFromPoint then uses that width to decide which row a mouse click
 * or hover hits. A click raises ItemClick, or changes a check box state in CheckBox groups, either
 * at once through ItemCheckbox or later through ItemDelayedCheckbox, which a 2.5 second timer
 * fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;

namespace ZuneFramework.Forms {
    [DefaultEvent("ItemClick")]
    [Docking(DockingBehavior.Ask)]
    public partial class ZuneGroupListControl : System.Windows.Forms.Control {
        #region Events
        /// <summary>
        /// Raised by OnMouseDown for group rows (headers and items) whose click does not go to a
        /// check box event; arg.Index is -1 for a group header.
        /// </summary>
        public delegate void ItemClickEvent(object sender, ItemClickEventArg arg);

        public event ItemClickEvent ItemClick;

        /// <summary>
        /// Raised at once when the check box area of a CheckBox group row is clicked; the handler
        /// may overwrite arg.Checked, and the control keeps the value it leaves there.
        /// </summary>
        public delegate void ItemCheckboxEvent(object sender, ItemClickEventArg arg);

        public event ItemCheckboxEvent ItemCheckbox;

        /// <summary>
        /// Used only when ItemCheckbox has no handler: clicks are gathered and raised from
        /// DelayedTimer_Tick, one event per changed row, with only Checked, Index and PrimaryKey
        /// filled in.
        /// </summary>
        public delegate void ItemDelayedCheckboxEvent(object sender, ItemClickEventArg arg);

        public event ItemDelayedCheckboxEvent ItemDelayedCheckbox;
        #endregion Events

        #region Inner classes
        public enum GroupItemKinds {
            CheckBox,
            PlainLink,
            SideInfo,
            Calendar
        }

        /// <summary>
        /// Carries a clicked row to handlers; Checked holds a three-state value in the range 0 to
        /// 2, which SwitchChecked cycles.
        /// </summary>
        public class ItemClickEventArg : EventArgs {
            public GroupItem Group;
            public int Index;
            public object Item;
            public int Checked;

            public int PrimaryKey;

            /// <summary>
            /// Steps Checked through 0, 1, 2 and back to 0, so a value of 2 becomes 0.
            /// </summary>
            public void SwitchChecked() {
                Checked = Checked + 1;
                if (Checked > 2)
                    Checked = 0;
            }
        }

        /// <summary>
        /// One display row in the flattened Items list: GroupIndex -1 with an owner is a group
        /// header, a null owner is a spacer, and any other value is the row's position in its
        /// group's data source.
        /// </summary>
        public class Item {
            public GroupItem GroupOwner;
            public int GroupIndex;
            public int Checked;
            public int IndexValue;
            /// <summary>
            /// Remains -1 until OnPaint measures the row; ItemFromPoint only counts a click when X
            /// is below this width, so a row that has not been painted cannot be hit.
            /// </summary>
            public int TextWidth = -1;

            public Item(GroupItem gi, int idx) {
                GroupOwner = gi;
                GroupIndex = idx;
            }
        }

        /// <summary>
        /// A named group bound to one data source; it rebuilds its owner whenever the source or its
        /// data changes, and turns row objects into display text.
        /// </summary>
        public class GroupItem {

            public string ItemField;
            public string LeftField;
            public string RightField;
            public bool GroupUnderline;
            public bool LinkUnderline;
            public string IndexField;
            /// <summary>
            /// DataSource's setter calls Owner.Recalculate, so a group's owner must be set before a
            /// data source is assigned.
            /// </summary>
            public ZuneGroupListControl Owner;//Owner of this group
            public delegate void CustomTextEvent(object sender, CustomTextEventArg arg);
            public event CustomTextEvent CustomText;

            /// <summary>
            /// A CustomText handler takes priority and its CustomText value is returned even when
            /// null; otherwise DataRow and DataRowView rows read ItemField, and a non-string column
            /// value gives null. Any exception, including a null row beyond the source's end,
            /// returns the exception message as the text.
            /// </summary>
            public string GetItemText(int index) {
                try {
                    object o = GetItemObject(index);

                    if (CustomText != null) {
                        CustomTextEventArg arg = new CustomTextEventArg();
                        arg.Group = this;
                        arg.Index = index;
                        arg.Item = o;

                        CustomText(Owner, arg);
                        return arg.CustomText;
                    }

                    if (o is DataRow) {
                        if (!string.IsNullOrEmpty(ItemField))
                            return (o as DataRow)[ItemField] as string;
                    } else if (o is DataRowView) {
                        if (!string.IsNullOrEmpty(ItemField))
                            return (o as DataRowView).Row[ItemField] as string;
                    }

                    return o.ToString();
                } catch (Exception ex) {
                    return ex.Message;
                }
            }

            /// <summary>
            /// Works like GetItemText but returns CustomSideText or the RightField column, so a
            /// CustomText handler is called again for each side text a row draws.
            /// </summary>
            public string GetItemSideText(int index) {
                try {
                    object o = GetItemObject(index);

                    if (CustomText != null) {
                        CustomTextEventArg arg = new CustomTextEventArg();
                        arg.Group = this;
                        arg.Index = index;
                        arg.Item = o;

                        CustomText(Owner, arg);
                        return arg.CustomSideText;
                    }

                    if (o is DataRow) {
                        if (!string.IsNullOrEmpty(RightField))
                            return (o as DataRow)[RightField] as string;
                    } else if (o is DataRowView) {
                        if (!string.IsNullOrEmpty(RightField))
                            return (o as DataRowView).Row[RightField] as string;
                    }

                    return o.ToString();
                } catch (Exception ex) {
                    return ex.Message;
                }
            }
            public class CustomTextEventArg : EventArgs {
                public string CustomText;
                public string CustomSideText;
                public GroupItem Group;
                public int Index;
                public object Item;
            }
            /// <summary>
            /// Stays PlainLink unless the constructor assigns another kind; OnPaint and OnMouseDown
            /// branch on this value.
            /// </summary>
            public GroupItemKinds Kind = GroupItemKinds.PlainLink;
            public int Id = -1;
            /// <summary>
            /// Owner is assigned before DataSource because the DataSource setter calls
            /// Owner.Recalculate; that call runs before AddGroup puts the group in the list, so
            /// AddGroup recalculates again.
            /// </summary>
            public GroupItem(ZuneGroupListControl owner, string name, object dataSource, string indexField, GroupItemKinds kind, int idx = -1, string itemField = null, string leftField = null, string rightField = null) {
                Owner = owner;
                GroupName = name;
                DataSource = dataSource;
                Kind = kind;
                Id = idx;
                ItemField = itemField;
                LeftField = leftField;
                RightField = rightField;
                IndexField = indexField;
            }
            /// <summary>
            /// Changing the name repaints the owner, and only when the value really changes.
            /// </summary>
            private string groupName;
            public string GroupName {
                get { return groupName; }
                set {
                    if (groupName != value) {
                        groupName = value;
                        if (Owner != null)
                            Owner.Invalidate();
                    }
                }
            }

            private object dataSource;
            /// <summary>
            /// The old source's handlers are removed through the as-properties before dataSource is
            /// replaced, because those properties read the current field; the new source's handlers
            /// are attached only after the assignment.
            /// </summary>
            public object DataSource {
                get { return dataSource; }
                set {
                    //disconnect events
                    if (asDataTable != null) {
                        asDataTable.RowChanged -= new DataRowChangeEventHandler(asDataTable_RowChanged);
                        asDataTable.RowDeleted -= new DataRowChangeEventHandler(asDataTable_RowDeleted);
                        asDataTable.TableNewRow -= new DataTableNewRowEventHandler(asDataTable_TableNewRow);

                    }
                    if (asDataView != null) {
                        asDataView.ListChanged -= new ListChangedEventHandler(asDataView_ListChanged);
                    }
                    dataSource = value;

                    //connect events
                    if (asDataTable != null) {
                        asDataTable.RowChanged += new DataRowChangeEventHandler(asDataTable_RowChanged);
                        asDataTable.RowDeleted += new DataRowChangeEventHandler(asDataTable_RowDeleted);
                        asDataTable.TableNewRow += new DataTableNewRowEventHandler(asDataTable_TableNewRow);

                    }
                    if (asDataView != null) {
                        asDataView.ListChanged += new ListChangedEventHandler(asDataView_ListChanged);
                    }
                    Owner.Recalculate();

                    Owner.Invalidate();
                }
            }



            /// <summary>
            /// Exceptions from the rebuild are swallowed here, so a list change never reaches the
            /// data view's caller as an error.
            /// </summary>
            void asDataView_ListChanged(object sender, ListChangedEventArgs e) {
                try {

                    Owner.Recalculate();
                } catch {
                }
            }

            void asDataTable_TableNewRow(object sender, DataTableNewRowEventArgs e) {
                Owner.Recalculate();
            }

            void asDataTable_RowDeleted(object sender, DataRowChangeEventArgs e) {
                Owner.Recalculate();
            }

            void asDataTable_RowChanged(object sender, DataRowChangeEventArgs e) {
                Owner.Recalculate();
            }

            /// <summary>
            /// Checks the source as an IList first, then as a DataTable, then as a DataView; a null
            /// or unsupported source counts as zero rows.
            /// </summary>
            public int ItemsCount {
                get {
                    if (dataSource != null) {
                        if (asList != null)
                            return asList.Count;

                        if (asDataTable != null)
                            return asDataTable.Rows.Count;

                        if (asDataView != null)
                            return asDataView.Count;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Uses the same lookup order as ItemsCount; an out-of-range index or a source of
            /// another type returns null instead of throwing.
            /// </summary>
            public object GetItemObject(int index) {
                try {
                    if (asList != null)
                        return asList[index];

                    if (asDataTable != null)
                        return asDataTable.Rows[index];

                    if (asDataView != null)
                        return asDataView[index];
                } catch {
                }
                return null;
            }

            /// <summary>
            /// These typed views reread dataSource on every access, so they follow the field as
            /// soon as it changes.
            /// </summary>
            private IList asList {
                get { return dataSource as IList; }
            }

            private DataTable asDataTable {
                get { return dataSource as DataTable; }
            }

            private DataView asDataView {
                get { return dataSource as DataView; }
            }
        }
        #endregion Inner classes

        /// <summary>
        /// Created and docked by the constructor; its Value is the index of the first visible row,
        /// and it is read only while it is Visible.
        /// </summary>
        private ZuneScrollBar vScrollBar;
        /// <summary>
        /// Groups in display order; Recalculate walks them in this order to build Items.
        /// </summary>
        private List<GroupItem> groupitems = new List<GroupItem>();
        /// <summary>
        /// The flat row list that painting, hit testing and keyboard selection index into;
        /// Recalculate rebuilds it.
        /// </summary>
        private List<Item> Items = new List<Item>();

        /// <summary>
        /// Creates the group with this control as owner, appends it after the existing groups and
        /// rebuilds the rows at once.
        /// </summary>
        public GroupItem AddGroup(string name, object dataSource, string indexField, GroupItemKinds knd, int id = -1, string itemField = null, string leftField = null, string rightField = null) {

            var gi = new GroupItem(this, name, dataSource, indexField, knd, id, itemField, leftField, rightField);
            groupitems.Add(gi);
            Recalculate();
            return gi;
        }

        /// <summary>
        /// Affects only the first group whose Id matches; if no group matches, nothing happens.
        /// </summary>
        public void ForceUpdateGroupDataSource(int id, object newDataSource) {
            var item = groupitems.Find(g => g.Id == id);
            if (item != null) {
                item.DataSource = newDataSource;
                Recalculate();
            }
        }

        /// <summary>
        /// Returns 0 for null, DBNull or a value that cannot be converted, so "12" gives 12 and
        /// "abc" gives 0.
        /// </summary>
        public static int ToInt32(object o) {
            try {
                if (o == null || o == DBNull.Value) return 0;
                return Convert.ToInt32(o);
            } catch {
            }
            return 0;
        }

        /// <summary>
        /// Rebuilds Items from scratch, which resets every TextWidth to -1 until the next paint.
        /// For example, a group with three rows followed by an empty group gives 6 + 3 = 9 rows: a
        /// header, a spacer, three items and a spacer, then a header and two spacers.
        /// </summary>
        public void Recalculate() {
            var previous = Items.ToArray();
            Items.Clear();
            foreach (var gi in groupitems) {
                Items.Add(new Item(gi, -1));
                Items.Add(new Item(null, 0));
                for (int i = 0; i < gi.ItemsCount; i++) {
                    Item item1 = new Item(gi, i);
                    object obj = gi.GetItemObject(i);
                    // IndexValue becomes the row's key for check box events, and Calendar groups
                    // use it to spot header rows; without an IndexField, or for plain list items,
                    // it stays 0.
                    if (!string.IsNullOrEmpty(gi.IndexField)) {
                        if (obj is DataRow) {
                            item1.IndexValue = ToInt32((obj as DataRow)[gi.IndexField]);
                        } else if (obj is DataRowView) {
                            item1.IndexValue = ToInt32((obj as DataRowView)[gi.IndexField]);
                        }
                    }
                    // An entry keeps the check box state it had before the rebuild.
                    var was = Array.Find(previous, p => p.GroupOwner == gi && p.GroupIndex == i);
                    if (was != null) item1.Checked = was.Checked;
                    Items.Add(item1);
                }
                Items.Add(new Item(null, 0));
            }
            // The scroll range counts display rows, including headers and spacers, and the page
            // size comes from the current height.
            vScrollBar.MaxValue = ItemsCount;
            vScrollBar.PageSize = ItemsInPage;
            Invalidate();


        }

        /// <summary>
        /// Row index = Y / ItemHeight + scroll offset; with ItemHeight 18 and offset 3, Y = 40
        /// gives row 5. The row counts as hit only if X falls inside its measured text width,
        /// otherwise -1 is returned.
        /// </summary>
        private int ItemFromPoint(Point pt) {
            int si = vScrollBar.Visible ? vScrollBar.Value : 0;
            int i = pt.Y / ItemHeight + si;
            if (i >= 0 && i < ItemsCount) {
                if (pt.X < Items[i].TextWidth)
                    return i;
            }
            return -1;
        }

        #region overrides
        /// <summary>
        /// Example: Height 100 and ItemHeight 18 give 5 whole rows; the result is never less than
        /// 1.
        /// </summary>
        public int ItemsInPage {
            get {
                int items = ItemHeight > 0 ? Height / ItemHeight : 1;
                if (items > 0) return items;
                return 1;
            }
        }

        public int ItemsCount {
            get {
                return Items.Count;
            }
        }

        private Timer DelayedTimer = new Timer();
        /// <summary>
        /// LicenseManager is checked here because DesignMode is not yet set during construction.
        /// The derived fonts come after InitializeComponent, which sets the base Font they copy.
        /// </summary>
        public ZuneGroupListControl() {
            RealDesignMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;

            InitializeComponent();

            underLineFont = new System.Drawing.Font(Font, FontStyle.Underline);
            boldFont = new System.Drawing.Font(Font.FontFamily, 9, FontStyle.Bold);
            smallFont = new System.Drawing.Font(Font.FontFamily, 7, FontStyle.Regular);
            boldUnderLineFont = new System.Drawing.Font(boldFont, FontStyle.Bold | FontStyle.Underline);


            this.ResizeRedraw = true;

            // An 8-pixel-wide bar docked on the right; OnPaint narrows each row by its width.
            vScrollBar = new ZuneScrollBar();
            vScrollBar.Size = new Size(8, 100);
            vScrollBar.OnScroll += new ZuneScrollBar.Scroll(vScrollBar_OnScroll);
            vScrollBar.MinValue = 0;
            Controls.Add(vScrollBar);
            vScrollBar.Enabled = false;
            vScrollBar.Cursor = Cursors.Arrow;
            vScrollBar.Dock = DockStyle.Right;
            vScrollBar.Orientation = ZuneScrollBar.BarOrientation.Vertical;
            DoubleBuffered = true;
            // One click in delayed mode restarts this 2.5 second countdown, and the queued events
            // fire only after it runs out.
            DelayedTimer.Interval = 2500;
            DelayedTimer.Tick += new EventHandler(DelayedTimer_Tick);
        }

        /// <summary>
        /// Each wheel notch moves the view by one row, and only while the scroll bar is visible.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) {
            if (vScrollBar.Visible) {
                int newValue = vScrollBar.Value += e.Delta > 0 ? -1 : 1;
                if (newValue >= 0 && newValue < vScrollBar.MaxValue) {
                    vScrollBar.Value = newValue;
                    Invalidate();
                }
            }
            base.OnMouseWheel(e);
        }

        void vScrollBar_OnScroll(object sender, int value) {
            Invalidate();
        }

        private Font underLineFont;
        private Font boldFont;
        private Font boldUnderLineFont;
        private Font smallFont;

        /// <summary>
        /// The default matches the brush field below, so both agree before the setter has ever run.
        /// </summary>
        private Color textColor = Color.FromArgb(55, 58, 61);
        [Category("Data")]
        public Color TextColor {
            get { return textColor; }
            set {
                if (textColor != value) {
                    textColor = value;
                    // Painting draws with the brush, so a new brush is built whenever the color
                    // changes.
                    brTextColor = new SolidBrush(value);
                }
            }
        }

        private Color hiTextColor = Color.FromArgb(130, 134, 137);
        [Category("Data")]
        public Color HiTextColor {
            get { return hiTextColor; }
            set {
                if (hiTextColor != value) {
                    hiTextColor = value;
                    brHiTextColor = new SolidBrush(value);
                }
            }
        }

        private Brush brTextColor = new SolidBrush(Color.FromArgb(55, 58, 61));
        private Brush brHiTextColor = new SolidBrush(Color.FromArgb(130, 134, 137));
        /// <summary>
        /// Index into Items of the row under the mouse, or -1; painting uses it to underline that
        /// row or draw its header in bold underline.
        /// </summary>
        public int HotTrackItemIndex = -1;

        private int itemHeight = 18;
        [Category("Data")]
        public int ItemHeight {
            get { return itemHeight; }
            set {
                if (itemHeight > 0)
                    if (itemHeight != value) {
                        itemHeight = value;
                        Invalidate();
                    }
            }
        }

        private int groupItemHeight = 28;
        [Category("Data")]
        public int GroupItemHeight {
            get { return groupItemHeight; }
            set {
                if (groupItemHeight > 0)
                    if (groupItemHeight != value) {
                        groupItemHeight = value;
                        Invalidate();
                    }
            }
        }

        private int selectedItemIndex = -1;
        [Category("Data")]
        [System.ComponentModel.Description("Selected Item index")]
        public int SelectedItemIndex {
            get { return selectedItemIndex; }
            set {
                if (selectedItemIndex >= 0) {
                    InvalidateItem(selectedItemIndex);
                }
                selectedItemIndex = value;
                InvalidateItem(selectedItemIndex);
            }
        }

        /// <summary>
        /// Example: row 7 with scroll offset 3 and ItemHeight 18 gives a rectangle at Y = 72.
        /// </summary>
        private Rectangle GetItemRect(int idx) {
            int sc = vScrollBar.Visible ? vScrollBar.Value : 0;
            return new Rectangle(0, (idx - sc) * ItemHeight, Width, ItemHeight);
        }

        /// <summary>
        /// Rows scrolled out of view are not invalidated.
        /// </summary>
        private void InvalidateItem(int idx) {
            var ir = GetItemRect(idx);
            if (ir.Bottom >= 0 && ir.Top < Height) {
                Invalidate(ir);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }

                if (underLineFont != null) {
                    underLineFont.Dispose(); underLineFont = null;
                }
                if (boldFont != null) {
                    boldFont.Dispose(); boldFont = null;
                }
                if (boldUnderLineFont != null) {
                    boldUnderLineFont.Dispose(); boldUnderLineFont = null;
                }
                if (brTextColor != null) {
                    brTextColor.Dispose(); brTextColor = null;
                }
                if (brHiTextColor != null) {
                    brHiTextColor.Dispose(); brHiTextColor = null;
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Claiming these keys as input keys sends them to OnKeyDown instead of using them for
        /// focus navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData) {
            if (keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Home || keyData == Keys.End)
                return true;
            return base.IsInputKey(keyData);
        }


        protected override void OnKeyDown(KeyEventArgs e) {
            if (Items != null && Items.Count > 0) {
                // Up stops at row 0 and Down at the last row; when nothing is selected (-1), Down
                // selects row 0 and Up does nothing.
                if (e.KeyData == Keys.Up && SelectedItemIndex > 0) SelectedItemIndex--;
                if (e.KeyData == Keys.Down && SelectedItemIndex < Items.Count - 1) SelectedItemIndex++;
                if (e.KeyData == Keys.Home) SelectedItemIndex = 0;
                if (e.KeyData == Keys.End) SelectedItemIndex = Items.Count - 1;
            }
            base.OnKeyDown(e);
        }

        #region mouse
        /// <summary>
        /// The hand cursor shows over header and item rows, but not over spacers or the space past
        /// a row's text.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            var ii = ItemFromPoint(e.Location);
            HotTrackItem(ii);
            // The first 14 pixels from the left count as the check box area; OnMouseDown and
            // OnPaint both read this flag.
            HotTrackItemCheckBox = e.Location.X < 14;
            if (ii >= 0 && Items[ii].GroupOwner != null) {
                Cursor = Cursors.Hand;
            } else {
                Cursor = Cursors.Default;
            }
            base.OnMouseMove(e);
        }
        bool HotTrackItemCheckBox;
        protected override void OnMouseDown(MouseEventArgs e) {
            int ii = ItemFromPoint(e.Location);
            if (ii >= 0) {
                if (Items[ii].GroupOwner != null) {
                    //Checkbox group
                    if (Items[ii].GroupOwner.Kind == GroupItemKinds.CheckBox) {
                        // Checked is cycled before the handler runs, and the handler's value is
                        // written back. The early return skips ItemClick and base.OnMouseDown for
                        // this click.
                        if (HotTrackItemCheckBox && ItemCheckbox != null) {
                            var arg = new ItemClickEventArg();
                            arg.Group = Items[ii].GroupOwner;
                            arg.Index = Items[ii].GroupIndex;
                            if (arg.Index >= 0) arg.Item = Items[ii].GroupOwner.GetItemObject(arg.Index);
                            arg.Checked = Items[ii].Checked;
                            arg.PrimaryKey = Items[ii].IndexValue;
                            arg.SwitchChecked();
                            ItemCheckbox(this, arg);
                            Items[ii].Checked = arg.Checked;
                            InvalidateItem(ii);
                            return;
                        //delayed update
                        } else if (HotTrackItemCheckBox && ItemDelayedCheckbox != null) {
                            // Cycles the state at once for display, and then the click is queued.
                            Items[ii].Checked = Items[ii].Checked + 1;
                            if (Items[ii].Checked > 2) Items[ii].Checked = 0;

                            
                            lock (scheduler) {
                                // Pending changes are keyed by position in group and by
                                // IndexValue, so several clicks on one row before the timer fires
                                // leave only the last state.
                                var item = scheduler.Find(sc => sc.GroupId == Items[ii].GroupIndex && sc.PrimaryKey==Items[ii].IndexValue);
                                if (item != null) {
                                    item.Status = Items[ii].Checked;
                                } else {
                                    item = new DelayedScheduler();
                                    item.GroupId = Items[ii].GroupIndex;
                                    item.PrimaryKey = Items[ii].IndexValue;
                                    item.Status = Items[ii].Checked;
                                    scheduler.Add(item);

                                }
                            }
                            // Stopping and then starting restarts the countdown, so the events
                            // wait until 2.5 seconds after the last click.
                            DelayedTimer.Stop();
                            DelayedTimer.Start();
                            InvalidateItem(ii);
                            return;
                        }
                    }
                    
                    

                    // Reached by clicks on rows of any group kind outside the check box path,
                    // including header rows, for which Index is -1 and Item stays null.
                    if (ItemClick != null) {
                        var arg = new ItemClickEventArg();
                        arg.Group = Items[ii].GroupOwner;
                        arg.Index = Items[ii].GroupIndex;
                        arg.PrimaryKey = Items[ii].IndexValue;
                        if (arg.Index >= 0) arg.Item = Items[ii].GroupOwner.GetItemObject(arg.Index);
                        ItemClick(this, arg);
                    }

                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Holds pending delayed check box changes until DelayedTimer_Tick empties it.
        /// </summary>
        private List<DelayedScheduler> scheduler = new List<DelayedScheduler>();
        private class DelayedScheduler {
            public int GroupId;
            public int PrimaryKey;
            public int Status;
        }
        /// <summary>
        /// Raises one ItemDelayedCheckbox event per pending entry in the order it was queued, then
        /// clears the queue and stops the timer, so each countdown fires once.
        /// </summary>
        void DelayedTimer_Tick(object sender, EventArgs e) {
            if (scheduler.Count > 0) {
                for (int i = 0; i < scheduler.Count;i++ ) {
                    ItemClickEventArg arg=new ItemClickEventArg();
                    arg.Checked = scheduler[i].Status;
                    arg.Index = scheduler[i].GroupId;
                    arg.PrimaryKey = scheduler[i].PrimaryKey;
                    ItemDelayedCheckbox(this, arg);
                }
                scheduler.Clear();
            }
            DelayedTimer.Stop();
        }

        /// <summary>
        /// Taking focus on hover lets the wheel and arrow keys reach this control without a click
        /// first.
        /// </summary>
        protected override void OnMouseHover(EventArgs e) {
            if (!Focused) {
                Select();
            }
            base.OnMouseHover(e);
        }
        protected override void OnMouseLeave(EventArgs e) {
            // With no row hot, the last underlined row is repainted plainly.
            HotTrackItem(-1);
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Repaints both the previous and the new hot row so the underline moves without redrawing
        /// the whole control.
        /// </summary>
        private void HotTrackItem(int i) {
            if (HotTrackItemIndex >= 0) InvalidateItem(HotTrackItemIndex);
            HotTrackItemIndex = i;
            if (HotTrackItemIndex >= 0) InvalidateItem(HotTrackItemIndex);
        }
        #endregion mouse


        /// <summary>
        /// Rebuilding after a resize updates the scroll bar's page size to the new height.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            Recalculate();
        }

        private bool RealDesignMode;

        protected override void OnPaint(PaintEventArgs pe) {
            base.OnPaint(pe);

            if (RealDesignMode) {
                using (var pen = new Pen(System.Drawing.Color.LightGray)) {
                    pen.DashStyle = DashStyle.Dash;
                }
            }
            // Painting begins at the scroll offset and moves down one ItemHeight per row until the
            // control's height or the end of Items is reached.
            int sc = vScrollBar.Visible ? vScrollBar.Value : 0;
            pe.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            for (int h = 0; h < Height && sc < ItemsCount; sc++, h += ItemHeight) {
                var ir = new Rectangle(0, h, Width - vScrollBar.Width, ItemHeight);
                // Rows outside the clip rectangle are skipped, which keeps single-row
                // invalidations cheap.
                if (ir.Bottom > pe.ClipRectangle.Top && ir.Top < pe.ClipRectangle.Bottom) {
                    var si = SelectedItemIndex;
                    var item = Items[sc];
                    // Spacer rows have no owner and draw nothing.
                    if (item.GroupOwner != null) {
                        if (item.GroupIndex < 0) {
                            //draw group name
                            pe.Graphics.FillRectangle(System.Drawing.Brushes.WhiteSmoke, ir);
                            // Header widths are measured once with the bold font, so the clickable
                            // area does not change when the header is drawn underlined.
                            pe.Graphics.DrawString(item.GroupOwner.GroupName, HotTrackItemIndex == sc ? boldUnderLineFont : boldFont, brTextColor, ir);
                            if (item.TextWidth < 0) {
                                item.TextWidth = (int)pe.Graphics.MeasureString(item.GroupOwner.GroupName, boldFont).Width;
                            }

                        } else {
                            //draw group item
                            var s = item.GroupOwner.GetItemText(item.GroupIndex);
                            // Rows with empty text are not drawn, so their TextWidth stays -1 and
                            // they cannot be clicked.
                            if (!string.IsNullOrEmpty(s)) {

                                if (item.GroupOwner.Kind == GroupItemKinds.CheckBox) {
                                    //Checkbox markup
                                    var rl = new Rectangle(16, h, Width - vScrollBar.Width - 28, ItemHeight);
                                    // Maps the stored state to a glyph: 0 draws checked, 1
                                    // unchecked and 2 mixed, each shown hot when the pointer is in
                                    // the check box area of this row.
                                    var st = HotTrackItemIndex == sc && HotTrackItemCheckBox ? CheckBoxState.CheckedHot : CheckBoxState.CheckedNormal;
                                    if (item.Checked == 2) {
                                        st = HotTrackItemIndex == sc && HotTrackItemCheckBox ? CheckBoxState.MixedHot : CheckBoxState.MixedNormal;
                                    }

                                    if (item.Checked == 1) {
                                        st = HotTrackItemIndex == sc && HotTrackItemCheckBox ? CheckBoxState.UncheckedHot : CheckBoxState.UncheckedNormal;
                                    }
                                    CheckBoxRenderer.DrawCheckBox(pe.Graphics, ir.Location, rl, s, HotTrackItemIndex == sc && !HotTrackItemCheckBox ? underLineFont : Font, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.WordEllipsis, false, st);
                                } else if (item.GroupOwner.Kind == GroupItemKinds.SideInfo) {
                                    //simple link markup, additional side info
                                    pe.Graphics.DrawString(s, HotTrackItemIndex == sc ? underLineFont : Font, System.Drawing.SystemBrushes.WindowText, ir);
                                    var ss = item.GroupOwner.GetItemSideText(item.GroupIndex);
                                    var sf = new StringFormat();
                                    sf.Alignment = StringAlignment.Far;
                                    pe.Graphics.DrawString(ss, boldFont, SystemBrushes.WindowText, ir, sf);
                                    pe.Graphics.DrawLine(Pens.LightGray, ir.Left, ir.Bottom - 1, ir.Right, ir.Bottom - 1);
                                } else if (item.GroupOwner.Kind == GroupItemKinds.Calendar) {
                                    // A negative IndexValue marks a calendar heading; its
                                    // TextWidth of 0 makes it unclickable.
                                    if (item.IndexValue < 0) {
                                        //Headers
                                        pe.Graphics.DrawString(s, boldFont, SystemBrushes.WindowText, ir);
                                        // Two separator segments leave a gap from 63 to 65 pixels
                                        // at the column boundary.
                                        pe.Graphics.DrawLine(Pens.LightGray, ir.Left, ir.Bottom - 1, 63, ir.Bottom - 1);
                                        pe.Graphics.DrawLine(Pens.LightGray, 65, ir.Bottom - 1, ir.Width - 65, ir.Bottom - 1);
                                        item.TextWidth = 0;
                                    } else {
                                        //simple link markup, additional side info

                                        var sf = new StringFormat();
                                        sf.LineAlignment = StringAlignment.Center;
                                        var ss = item.GroupOwner.GetItemSideText(item.GroupIndex);
                                        // The side text fills the left column in a small gray
                                        // font, centred vertically, and the main text starts at X
                                        // = 65.
                                        pe.Graphics.DrawString(ss, smallFont, Brushes.Gray, ir, sf);
                                        var rl = new Rectangle(65, h, Width - vScrollBar.Width - 65, ItemHeight);
                                        pe.Graphics.DrawString(s, HotTrackItemIndex == sc ? underLineFont : Font, SystemBrushes.WindowText, rl);
                                        if (item.TextWidth < 0) {
                                            // The clickable width includes the 65-pixel offset, so
                                            // a 40-pixel title gives 105.
                                            item.TextWidth = ((int)pe.Graphics.MeasureString(s, Font).Width)+65;
                                        }
                                    }
                                } else {
                                    //simple link markup
                                    pe.Graphics.DrawFadedString(s, HotTrackItemIndex == sc ? underLineFont : Font, ir, System.Drawing.SystemColors.WindowText, System.Drawing.Color.White);
                                }
                                // The fallback measurement uses the regular font, adding 16 pixels
                                // for CheckBox rows to cover the glyph drawn before the text.
                                if (item.TextWidth < 0) {
                                    item.TextWidth = (int)pe.Graphics.MeasureString(s, Font).Width;
                                    if (item.GroupOwner.Kind == GroupItemKinds.CheckBox) item.TextWidth += 16;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }

}
