/*
 * Paints a scrollable, column-based list of rows from a data source, with a bold header row, hover
 * and selection highlighting, and owner-draw hooks. DataSource is read as an IList, DataTable or
 * DataView: ItemsCount and GetItem go through whichever view matches, and table or view change
 * events call Recalculate. Recalculate splits the width among columns, fixed widths first and then
 * percentages of what remains, and sizes the ZuneScrollBar. The bar's Value is the index of the
 * top visible row, and painting, hit testing and selection all share it. OnPaint draws the header
 * and then calls DrawItemBackground and DrawItem for each visible row; DrawItem records each
 * column's widest text, which a header double-click uses to fit that column.
 */
using System.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// DefaultEvent makes ItemClick the event the designer wires up first, and DockingBehavior.Ask
    /// makes the designer offer to dock the control when it is dropped.
    /// </summary>
    [DefaultEvent("ItemClick")]
    [Docking(DockingBehavior.Ask)]
    public class ZuneTabbedListBox : Control
    {
        /// <summary>
        /// Raised by the SelectedIndex setter with the index held after the set.
        /// </summary>
        public delegate void ItemClickEvent(object sender, int index);
        /// <summary>
        /// Raised at the start of DrawItem, before any cell is drawn, so whatever a handler paints
        /// lies under the cell text; rect is the content area inset 5 pixels from the left.
        /// </summary>
        public delegate void DrawItemEvent(object sender, Graphics g, Rectangle rect, bool selected, bool hover, int index);
        /// <summary>
        /// Raised after the built-in selected or hover fill, with the full row rectangle, so a
        /// handler paints over that fill.
        /// </summary>
        public delegate void DrawBackItemEvent(object sender, Graphics g, Rectangle rect, bool selected, bool hover, int index);
        /// <summary>
        /// Raised once per cell; a handler that sets Handled stops both CustomCellText and the
        /// built-in text for that cell.
        /// </summary>
        public delegate void DrawItemEventCell(object sender, CustomDrawCellArg arg);
        /// <summary>
        /// Raised on a double-click inside a row, with the row index, the column index and the
        /// Column itself.
        /// </summary>
        public delegate void ItemCellDoubleEvent(object sender, int index, int cellindex, Column c);

        public event ItemClickEvent ItemClick;
        public event DrawItemEvent OwnerDrawItem;
        public event DrawBackItemEvent OwnerDrawItemBackground;
        public event DrawItemEventCell OwnerDrawItemCell;
        public event ItemCellDoubleEvent ItemCellDoubleClick;

        /// <summary>
        /// DrawItemBackground fills with these two brushes, while GetItemBackColor returns fixed
        /// colors for the faded text edge, so replacing a brush does not change the color passed to
        /// DrawFadedString.
        /// </summary>
        public Brush ListBoxHilightBrush = new SolidBrush(Color.FromArgb(240, 240, 240));
        public Brush ListBoxHotBrush = new SolidBrush(Color.FromArgb(248, 248, 248));
        /// <summary>
        /// Draws the line under the header.
        /// </summary>
        public Pen ListBoxPen = new Pen(Color.FromArgb(212, 212, 212), 1.0f);
        /// <summary>
        /// Used for the header captions and for measuring them into Column.maxDrawnSize.
        /// </summary>
        public Font ListBoxBoldFont = new Font("Segoe UI Semibold", 9.75f, FontStyle.Regular, GraphicsUnit.Point);
        public Font ListBoxFont = new Font("Segoe UI", 9.75f, FontStyle.Regular, GraphicsUnit.Point);
        public Font ListBoxFontStrikeout = new Font("Segoe UI", 9.75f, FontStyle.Strikeout, GraphicsUnit.Point);
        public Font ListBoxFontUnderline = new Font("Segoe UI", 9.75f, FontStyle.Underline, GraphicsUnit.Point);
        public Font ListBoxItalicFont = new Font("Segoe UI", 9.75f, FontStyle.Italic, GraphicsUnit.Point);

        /// <summary>
        /// A 4-pixel pen with an arrow end cap, created in the constructor, that draws the small
        /// arrow at the left of a cell when HasArrow is set.
        /// </summary>
        Pen arrowPen;

        /// <summary>
        /// Set once in the constructor; when true, OnPaint outlines the control with a dashed
        /// rectangle.
        /// </summary>
        bool RealDesignMode;
        /// <summary>
        /// The column that is still drawn when the NoColumnDisplayIndex field is empty; -1 means no
        /// column is exempt.
        /// </summary>
        private int mainColumnIndex = -1;
        public int MainColumnIndex
        {
            get { return mainColumnIndex; }
            set
            {
                if (mainColumnIndex != value)
                {
                    mainColumnIndex = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// -1 turns the empty-field check in DrawItem off.
        /// </summary>
        private int noDisplayExceptMainIfFieldIsEmpty = -1;
        /// <summary>
        /// Specify an index of a field that, if empty, will not show others fields
        /// </summary>
        public int NoColumnDisplayIndex
        {
            get { return noDisplayExceptMainIfFieldIsEmpty; }
            set { if (noDisplayExceptMainIfFieldIsEmpty != value) { noDisplayExceptMainIfFieldIsEmpty = value; Invalidate(); } }
        }
        /// <summary>
        /// Width in pixels of the header hit zone after each column edge, also added as padding
        /// when a double-click fits a column.
        /// </summary>
        int colSeparator = 4;
        /// <summary>
        /// Row under the mouse pointer, or -1; HotTrackItem keeps it in step with the repainted
        /// rows.
        /// </summary>
        public int HotTrackItemIndex = -1;
        /// <summary>
        /// Draws the dashed design-time frame, then the header captions, then every row from the
        /// top visible index until the rows or the control's height run out.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (RealDesignMode)
            {
                using (Pen ptn = new Pen(Color.LightGray))
                {
                    ptn.DashStyle = DashStyle.Dash;
                    pe.Graphics.DrawRectangle(ptn, new Rectangle(2, 2, Width - 4, Height - 4));
                }
            }
            // One StringFormat is shared by all header captions, and its alignment is set again
            // for each column.
            StringFormat sf = new StringFormat();

            //Draw Header
            pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            int stringX = 5;
            foreach (Column c in this.Columns)
            {
                // A caption is measured only while maxDrawnSize is zero or less, so the first
                // paint seeds it with the caption width and DrawItem later raises it to the widest
                // cell text.
                if (c.maxDrawnSize <= 0)
                {
                    SizeF strLength = pe.Graphics.MeasureString(c.Caption, ListBoxBoldFont);
                    c.maxDrawnSize = (int)strLength.Width;
                }
                // Captions are laid out left to right from x = 5, each CurrentRealWidth wide; with
                // widths 100 and 50 they start at x = 5 and x = 105.
                Rectangle r = new Rectangle(stringX, 0, c.CurrentRealWidth, ItemHeight);
                if (c.DisplayAlignment == Column.displayAlignmentEnum.Far)
                {
                    sf.Alignment = StringAlignment.Far;
                }
                else if (c.DisplayAlignment == Column.displayAlignmentEnum.Middle)
                {
                    sf.Alignment = StringAlignment.Center;
                }
                else
                {
                    sf.Alignment = StringAlignment.Near;
                }
                pe.Graphics.DrawString(c.Caption, ListBoxBoldFont, SystemBrushes.ControlText, r, sf);
                stringX += c.CurrentRealWidth;
            }
            // Separates the header, which takes the first ItemHeight pixels, from the rows.
            pe.Graphics.DrawLine(ListBoxPen, 0, ItemHeight, Width, ItemHeight);

            // Rows start two pixels below the header line; the first row drawn is the scroll bar's
            // Value while the bar shows, otherwise row 0.
            int y = ItemHeight + 2;
            Int32 topItemIndex = vScrollBar.Visible ? vScrollBar.Value : 0;
            // The background rectangle stops at the scroll bar only while the bar is visible.
            int BarWidth = vScrollBar.Visible ? vScrollBar.Width : 0;

            // The loop tests only the row's top edge, so a partly visible last row is still drawn.
            while (y < Height && topItemIndex < ItemsCount)
            {
                Rectangle rc = new Rectangle(5, y, (Width - vScrollBar.Width - 10), ItemHeight);
                Rectangle rect = new Rectangle(0, y, Width - BarWidth, ItemHeight);
                // Rows outside the clip rectangle are skipped, so an InvalidateItem call repaints
                // only the rows it covers.
                if (rc.Bottom > pe.ClipRectangle.Top && rc.Top < pe.ClipRectangle.Bottom)
                {
                    DrawItemBackground(pe.Graphics, rect, (SelectedIndex == topItemIndex), (HotTrackItemIndex == topItemIndex), topItemIndex);
                    DrawItem(pe.Graphics, rc, (SelectedIndex == topItemIndex), (HotTrackItemIndex == topItemIndex), topItemIndex);
                }
                topItemIndex++;
                y += ItemHeight;
            }

            base.OnPaint(pe);
        }

        /// <summary>
        /// Sums column widths from x = 0 and returns the first column whose right edge lies past
        /// px, or -1 beyond the last; with widths 100 and 50, px 120 gives 1 and px 160 gives -1.
        /// </summary>
        private int ColumnFromPoint(int px)
        {
            int pos = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                pos += Columns[i].CurrentRealWidth;
                if (px < pos)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// A double-click on a header separator fits that column to its content; anywhere else
        /// inside a row it raises ItemCellDoubleClick.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            int c = ColumnSeparatorFromPoint(e.Location);
            if (c >= 0)
            {
                // A maxDrawnSize of zero means nothing has been measured yet, so the column is
                // left as it is.
                if (Columns[c].maxDrawnSize > 0)
                {
                    // Setting FixedWidth switches the column to fixed sizing for later Recalculate
                    // calls; with a widest text of 80 the width becomes 84, and 94 for the first
                    // column.
                    Columns[c].FixedWidth = Columns[c].maxDrawnSize + colSeparator;
                    if (c == 0) //Due alle frecce
                    {
                        Columns[c].FixedWidth += 10;
                    }
                    // The FixedWidth setter neither recomputes widths nor repaints, so Recalculate
                    // is needed for the change to show.
                    Recalculate();
                }
            }
            else
            {
                int nc = ItemFromPoint(e.Location);
                if ((nc >= 0) && (nc < ItemsCount))
                {
                    // Only reached for a point inside a valid row, so the column lookup here never
                    // lands in the header.
                    int col = ColumnFromPoint(e.X);
                    if ((ItemCellDoubleClick != null) && (col >= 0))
                        ItemCellDoubleClick(this, nc, col, Columns[col]);
                }
            }
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// The fill is inset 2 pixels on each side, and selection wins over hover; the background
        /// handler then draws over the fill.
        /// </summary>
        public virtual void DrawItemBackground(Graphics g, Rectangle rect, bool selected, bool hover, int index)
        {
            if (selected)
                g.FillRectangle(ListBoxHilightBrush, rect.Left + 2, rect.Top + 2, rect.Width - 4, rect.Height - 4);
            else if (hover)
                g.FillRectangle(ListBoxHotBrush, rect.Left + 2, rect.Top + 2, rect.Width - 4, rect.Height - 4);

            //Draw Parent
            if (OwnerDrawItemBackground != null)
                OwnerDrawItemBackground(this, g, rect, selected, hover, index);
        }

        /// <summary>
        /// Null, DBNull and values whose text is empty give 0, and any conversion exception is
        /// swallowed and also gives 0; DrawItem uses it to detect numeric zeros.
        /// </summary>
        public static double ToDouble(object o)
        {
            try
            {
                if ((o == null) || (o == DBNull.Value) || (o.ToString() == "")) return 0;
                return Convert.ToDouble(o);
            }
            catch { }
            return 0;
        }

        public static double ToInt32(object o)
        {
            try
            {
                if ((o == null) || (o == DBNull.Value) || (o.ToString() == "")) return 0;
                return Convert.ToInt32(o);
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// For each row it raises OwnerDrawItem, lets CustomizeRowAppearance adjust a fresh
        /// CustomDecorateLineArg, then draws each column through the cell owner-draw hook, the
        /// CustomCellText hook or the built-in formatted field value, in that order of precedence.
        /// </summary>
        public virtual void DrawItem(Graphics g, Rectangle rect, bool selected, bool hover, int index)
        {
            if (OwnerDrawItem != null) OwnerDrawItem(this, g, rect, selected, hover, index);
            int stringX = 5;
            // Defaults that a CustomizeRowAppearance handler may change: font, text color,
            // first-column arrow and first-column offset.
            CustomDecorateLineArg arg = new CustomDecorateLineArg();
            arg.Font = ListBoxFont;
            arg.HasArrow = false;
            arg.Index = index;
            arg.Offset = 0;
            arg.Row = GetItemRow(index);
            arg.TextColor = Color.FromArgb(64, 64, 64);
            if (CustomizeRowAppearance != null)
                CustomizeRowAppearance(this, arg);

            // When NoColumnDisplayIndex is set and the item is a DataRow, an empty value in that
            // field hides every column but MainColumnIndex; DBNull formats as empty text, so a
            // null field counts as empty.
            bool cellsOk = true;
            if ((NoColumnDisplayIndex >= 0) && (arg.Row != null))
            {
                cellsOk = !string.IsNullOrEmpty(string.Format("{0}", arg.Row[Columns[NoColumnDisplayIndex].FieldName]));
            }

            for (int i = 0; i < Columns.Count; i++)
            {
                bool doRegularDraw = true;
                // Cell text starts 5 pixels into its column and is 5 pixels narrower, and stringX
                // starts at 5 as in the header.
                Rectangle strRect = new Rectangle(stringX + 5, rect.Top, Columns[i].CurrentRealWidth - 5, ItemHeight);

                if (OwnerDrawItemCell != null)
                {
                    CustomDrawCellArg carg = new CustomDrawCellArg();
                    carg.Bounds = strRect;
                    carg.Column = Columns[i];
                    carg.Graphic = g;
                    carg.Hover = hover;
                    carg.Selected = selected;
                    carg.Index = index;
                    OwnerDrawItemCell(this, carg);
                    carg.Column = null;
                    carg.Graphic = null;
                    // Handled set by the handler means the cell is finished and neither text path
                    // runs.
                    doRegularDraw = !carg.Handled;
                }

                // Once any CustomCellText handler is attached it supplies the text of every cell
                // not handled above, and the row's fields, NoColumnDisplayIndex and
                // MainColumnIndex are not consulted.
                if ((CustomCellText != null) & doRegularDraw)
                {
                    CustomValueArg textArg = new CustomValueArg();
                    textArg.Column = Columns[i];
                    textArg.Index = index;
                    textArg.Foreground = GetItemForeColor();
                    CustomCellText(this, textArg);
                    // The arrow is a short horizontal stroke at mid-height 5 pixels into the cell,
                    // and the text rectangle then moves 10 pixels right to clear it.
                    if (textArg.HasArrow)
                    {
                        g.DrawLine(arrowPen, strRect.Left + 5, strRect.Y + strRect.Height / 2, strRect.Left + 9, strRect.Y + strRect.Height / 2);
                        strRect = new Rectangle(strRect.Left + 10, strRect.Top, strRect.Width - 10, strRect.Height);
                    }
                    if (!string.IsNullOrEmpty(textArg.Text))
                    {
                        // The fade blends into the row's selected or hover color from
                        // GetItemBackColor.
                        g.DrawFadedString(textArg.Text, ListBoxFont, strRect, textArg.Foreground, GetItemBackColor(selected, hover));
                        SizeF strLength = g.MeasureString(textArg.Text, ListBoxFont);
                        // maxDrawnSize only grows, so it holds the widest text of every row
                        // painted so far, not just the visible ones.
                        textArg.Column.maxDrawnSize = Math.Max((int)strLength.Width, textArg.Column.maxDrawnSize);
                    }
                    textArg.Column = null;
                }
                else if (doRegularDraw && (cellsOk || (i == MainColumnIndex)))
                {
                    // The built-in path needs a DataRow; IList items that are neither DataRow nor
                    // DataRowView draw no text here.
                    if (arg.Row != null)
                    {
                        // Arrow and offset apply to the first column only, and an arrow takes
                        // precedence over an offset.
                        if (i == 0)
                        {
                            if (arg.HasArrow)
                            {
                                g.DrawLine(arrowPen, strRect.Left + 5, strRect.Y + strRect.Height / 2, strRect.Left + 9, strRect.Y + strRect.Height / 2);
                                strRect = new Rectangle(strRect.Left + 10, strRect.Top, strRect.Width - 10, strRect.Height);
                            }
                            else if (arg.Offset > 0)
                            {
                                strRect = new Rectangle(strRect.Left + arg.Offset, strRect.Top, strRect.Width - arg.Offset, strRect.Height);
                                
                            }
                        }
                        string txtValue = "";
                        // Without a DisplayFormat the raw field value is formatted with "{0}", so
                        // DBNull shows as nothing.
                        if (string.IsNullOrEmpty(Columns[i].DisplayFormat))
                        {
                            txtValue = string.Format("{0}", arg.Row[Columns[i].FieldName]);
                        }
                        else
                        {
                            if (!arg.Row[Columns[i].FieldName].IsNumber() || (ToDouble(arg.Row[Columns[i].FieldName]) != 0))
                            {
                                if (Columns[i].DisplayFormat.Contains('#'))
                                {
                                    txtValue = string.Format(Columns[i].DisplayFormat, ToInt32(arg.Row[Columns[i].FieldName]));
                                }
                                else
                                {
                                    txtValue = string.Format(Columns[i].DisplayFormat, arg.Row[Columns[i].FieldName]);
                                }
                            }
                            else
                            {
                                txtValue = "";
                            }
                        }
                        // Empty text is neither drawn nor measured, so it cannot widen the
                        // column's maxDrawnSize.
                        if (!string.IsNullOrEmpty(txtValue))
                        {
                            // Far and Middle alignments use plain DrawString with a new
                            // StringFormat; Near, the default, uses DrawFadedString.
                            if (Columns[i].DisplayAlignment == Column.displayAlignmentEnum.Far)
                            {
                                StringFormat f = new StringFormat();
                                f.Alignment = StringAlignment.Far;
                                // Text cells use the row's TextColor from CustomizeRowAppearance,
                                // while link cells take GetItemForeColor(column).
                                using (Brush b = new SolidBrush(Columns[i].CellKind == Column.CellKindEnum.Text ? arg.TextColor : GetItemForeColor(Columns[i])))
                                {
                                    g.DrawString(txtValue, arg.Font, b, strRect, f);
                                }
                            }
                            else if (Columns[i].DisplayAlignment == Column.displayAlignmentEnum.Middle)
                            {
                                StringFormat f = new StringFormat();
                                f.Alignment = StringAlignment.Center;
                                using (Brush b = new SolidBrush(Columns[i].CellKind == Column.CellKindEnum.Text ? arg.TextColor : GetItemForeColor(Columns[i])))
                                {
                                    g.DrawString(txtValue, arg.Font, b, strRect, f);
                                }
                            }
                            else
                            {
                                g.DrawFadedString(txtValue, arg.Font, strRect, Columns[i].CellKind == Column.CellKindEnum.Text ? arg.TextColor : GetItemForeColor(Columns[i]), GetItemBackColor(selected, hover));
                            }
                            // The width is measured with ListBoxFont even when a handler changed
                            // arg.Font.
                            SizeF strLength = g.MeasureString(txtValue, ListBoxFont);
                            Columns[i].maxDrawnSize = Math.Max((int)strLength.Width, Columns[i].maxDrawnSize);
                        }
                    }
                }
                // The position advances by the full column width whether or not the cell drew
                // text, keeping cells under their header captions.
                stringX += Columns[i].CurrentRealWidth;
            }
        }

        /// <summary>
        /// Default text color, handed to CustomCellText handlers as the starting Foreground.
        /// </summary>
        public Color GetItemForeColor()
        {
            return Color.FromArgb(64, 64, 64);
        }

        /// <summary>
        /// Text cells get the same color as the default; WebLink and EmailLink cells get HotPink.
        /// </summary>
        public Color GetItemForeColor(Column c)
        {
            if (c.CellKind == Column.CellKindEnum.Text)
                return Color.FromArgb(64, 64, 64);
            return Color.HotPink;
        }

        /// <summary>
        /// Selection wins over hover, and neither gives Transparent; the two colors equal the
        /// starting colors of ListBoxHilightBrush and ListBoxHotBrush.
        /// </summary>
        public Color GetItemBackColor(bool s, bool h)
        {
            if (!s && !h) return Color.Transparent;
            if (s) return Color.FromArgb(240, 240, 240);
            if (h) return Color.FromArgb(248, 248, 248);
            return Color.Transparent;
        }

        /// <summary>
        /// Content serialization makes the designer write out the column entries themselves rather
        /// than assign a new collection.
        /// </summary>
        [Category("Data")]
        [Description("Columns")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColumnsCollection Columns
        {
            get { return columns; }
            set { columns = value; }
        }
        /// <summary>
        /// Each insert, remove or replace points the Column at the owning control and calls
        /// Recalculate, so column widths follow every change to the collection.
        /// </summary>
        public class ColumnsCollection : Collection<Column>, IDisposable
        {
            public ZuneTabbedListBox Owner;
            public void Dispose()
            {
                if (Owner != null)
                {
                    Owner.Dispose();
                    Owner = null;
                }
            }

            public ColumnsCollection(ZuneTabbedListBox owner)
                : base()
            {
                this.Owner = owner;
            }
            protected override void InsertItem(int index, Column item)
            {
                // Owner is set before the base insert so the Column repaints the right control
                // from then on.
                item.Owner = this.Owner;
                base.InsertItem(index, item);
                if (Owner != null)
                    Owner.Recalculate();
            }
            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                if (Owner != null)
                    Owner.Recalculate();
            }
            protected override void SetItem(int index, Column item)
            {
                base.SetItem(index, item);
                if (Owner != null)
                    Owner.Recalculate();
            }
        }
        /// <summary>
        /// Describes one displayed field: caption, DataRow column name, width rules, format string,
        /// alignment and kind. Caption, DisplayAlignment and DisplayFormat repaint the owner when
        /// changed, while the width setters take effect only at the next Recalculate.
        /// </summary>
        public class Column : IDisposable
        {
            public ZuneTabbedListBox Owner;
            private string caption = "Column";
            private string fieldName;
            private int fieldIndex = -1;
            /// <summary>
            /// -1 selects percentage sizing; a positive value is used as the width as it is, and 0
            /// leaves CurrentRealWidth at -1 because neither pass of Recalculate sizes it.
            /// </summary>
            private int fixedWidth = -1;
            /// <summary>
            /// Fraction of the width left after fixed columns, 0.2 by default.
            /// </summary>
            private float percentualWidth = 0.2f;
            private int minWidth = 10;
            /// <summary>
            /// Written only by Recalculate, and -1 until then; painting and hit testing read it.
            /// </summary>
            public int CurrentRealWidth = -1;
            /// <summary>
            /// Widest text measured in pixels, caption or cell, that a header double-click fits the
            /// column to.
            /// </summary>
            public int maxDrawnSize;
            private string displayFormat = "";
            private displayAlignmentEnum displayAlignment = displayAlignmentEnum.Near;
            private CellKindEnum cellKind = CellKindEnum.Text;
            private CellSizeKindEnum cellSize = CellSizeKindEnum.Percent;

            public enum CellKindEnum { Text, WebLink, EmailLink }
            public enum CellSizeKindEnum { Percent, Fixed, Spring }
            public enum displayAlignmentEnum { Far, Middle, Near }

            public Column()
            {
            }
            public Column(ZuneTabbedListBox owner, string capt)
            {
                this.Owner = owner;
                this.caption = capt;
            }
            public string DisplayFormat
            {
                get { return displayFormat; }
                // The value is a composite format passed to string.Format with the field value as
                // argument 0, such as "{0:N2}".
                set { if (displayFormat != value) { displayFormat = value; if (Owner != null) Owner.Invalidate(); } }
            }
            public displayAlignmentEnum DisplayAlignment
            {
                get { return displayAlignment; }
                set { if (displayAlignment != value) { displayAlignment = value; if (Owner != null) Invalidate(); } }
            }

            public CellKindEnum CellKind
            {
                get { return cellKind; }
                set { cellKind = value; }
            }
            public CellSizeKindEnum CellSize
            {
                get { return cellSize; }
                set { cellSize = value; }
            }

            /// <summary>
            /// Only detaches the column from its control.
            /// </summary>
            public void Dispose()
            {
                if (Owner != null)
                {
                    Owner = null;
                }
            }
            /// <summary>
            /// Repaints the owning control when the column is attached to one.
            /// </summary>
            private void Invalidate()
            {
                if (Owner != null)
                    Owner.Invalidate();
            }

            public string Caption
            {
                get { return caption; }
                set { if (caption != value) { caption = value; Invalidate(); } }
            }
            public string FieldName
            {
                get { return fieldName; }
                // Name of the DataRow column that DrawItem and OnMouseMove index the row with.
                set { fieldName = value; }
            }

            public float PercentualWidth
            {
                get { return percentualWidth; }
                set { percentualWidth = value; }
            }

            public int FieldIndex
            {
                get { return fieldIndex; }
                set { fieldIndex = value; }
            }

            public int FixedWidth
            {
                get { return fixedWidth; }
                set { fixedWidth = value; }
            }
            /// <summary>
            /// Lower bound in pixels for a percentage column; a column raised to it also shrinks
            /// the space shared by the columns after it.
            /// </summary>
            public int MinWidth
            {
                get { return minWidth; }
                set { minWidth = value; }
            }
        }

        /// <summary>
        /// Passed to CustomizeRowAppearance once per row, before any cell is drawn.
        /// </summary>
        public class CustomDecorateLineArg
        {
            public Font Font;
            public Color TextColor;
            public bool HasArrow;
            /// <summary>
            /// Pixels the first column's text is shifted right when there is no arrow.
            /// </summary>
            public Int32 Offset;
            public int Index;
            public DataRow Row;
        }
        /// <summary>
        /// Bounds is the cell's text rectangle, already inset 5 pixels from the column edge.
        /// </summary>
        public class CustomDrawCellArg
        {
            public Graphics Graphic;
            public Rectangle Bounds;
            public bool Selected;
            public bool Hover;
            public int Index;
            public Column Column;
            public bool Handled;
        }

        public delegate void CustomizeRowAppearanceEvent(ZuneTabbedListBox sender, CustomDecorateLineArg arg);

        public event CustomizeRowAppearanceEvent CustomizeRowAppearance;

        /// <summary>
        /// A CustomCellText handler fills Text and may change Foreground or set HasArrow; null or
        /// empty Text draws nothing.
        /// </summary>
        public class CustomValueArg
        {
            public Column Column;
            public int Index;
            public string Text;
            public Color Foreground;
            public bool HasArrow;
        }

        public delegate void CustomCellTextEvent(object sender, CustomValueArg arg);

        public event CustomCellTextEvent CustomCellText;

        /// <summary>
        /// Created in the constructor with this control as owner.
        /// </summary>
        private ColumnsCollection columns;
        /// <summary>
        /// Its Value is the top visible row, MaxValue the row count and PageSize the whole rows
        /// that fit below the header.
        /// </summary>
        ZuneScrollBar vScrollBar;


        /// <summary>
        /// Height of the header and of every row; the setter ignores zero or negative values, which
        /// ItemFromPoint and Recalculate divide by.
        /// </summary>
        private int itemHeight = 21;
        [Category("Data")]
        public int ItemHeight
        {
            get { return itemHeight; }
            set
            {
                if ((value > 0) && (itemHeight != value))
                {
                    itemHeight = value;
                    // Only repaints; the scroll bar's PageSize keeps its old value until the next
                    // Recalculate.
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// With Value 10 and PageSize 8 this gives 17, and with only 15 items it is clamped to 14.
        /// </summary>
        private Int32 BottomVisibleItem
        {
            get
            {
                // This is the index of the last fully visible row, clamped to the last row.
                Int32 Index = vScrollBar.Value + vScrollBar.PageSize - 1;
                if (Index >= ItemsCount)
                    Index = ItemsCount - 1;
                return Index;
            }
        }



        /// <summary>
        /// -1 means no row is selected.
        /// </summary>
        private int selectedIndex = -1;
        [Category("Data"), Description("Selected Item index")]
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // A changed value first repaints the old row; only an index inside 0..ItemsCount-1
                // is stored, but ItemClick is raised for any different value, so Up on row 0
                // raises it with the index unchanged.
                if (selectedIndex != value)
                {
                    if (selectedIndex >= 0)
                    {
                        InvalidateItem(selectedIndex);
                    }
                    if ((value >= 0) && (value < (ItemsCount)))
                    {
                        selectedIndex = value;
                        InvalidateItem(selectedIndex);
                        // A row above the window becomes the top row.
                        if (selectedIndex < vScrollBar.Value)
                        {
                            vScrollBar.Value = selectedIndex;
                            Invalidate();
                        }
                        else if (selectedIndex >= vScrollBar.Value + vScrollBar.PageSize)
                        {
                            // A row below the window becomes the last visible row; with PageSize
                            // 8, selecting 20 while Value is 10 sets the top to 13, showing rows
                            // 13 to 20.
                            int newTop = selectedIndex - vScrollBar.PageSize + 1;
                            if (newTop < 0)
                                newTop = 0;
                            vScrollBar.Value = newTop;
                            Invalidate();
                        }
                    }
                    if (ItemClick != null)
                        ItemClick(this, selectedIndex);
                }

            }
        }

        /// <summary>
        /// OnPaint reads the bar's Value directly, so a repaint is all a scroll needs.
        /// </summary>
        private void vScrollBar_OnScroll(object sender, int value)
        {
            Invalidate();
        }
        /// <summary>
        /// Invalidates only when the row's rectangle overlaps the control vertically, so rows
        /// scrolled away cost nothing.
        /// </summary>
        private void InvalidateItem(int idx)
        {
            Rectangle r = GetItemRect(idx);
            if (r.Bottom >= 0 && r.Top < this.Height)
                Invalidate(r);
        }
        /// <summary>
        /// A row's top is ItemHeight plus its distance from the top row; with ItemHeight 21, top
        /// row 10 and index 12 it is 63.
        /// </summary>
        private Rectangle GetItemRect(int idx)
        {
            int topItemIndex = vScrollBar.Visible ? vScrollBar.Value : 0;
            return new Rectangle(0, ItemHeight + ((idx - topItemIndex) * ItemHeight), this.Width, ItemHeight);
        }
        /// <summary>
        /// Points in the header give -1; integer division counts the header as slot 0, hence the
        /// minus one, so Y 50 with ItemHeight 21 and top row 10 gives row 11.
        /// </summary>
        private int ItemFromPoint(Point pt)
        {
            if (pt.Y < ItemHeight) return -1;

            int topItemIndex = vScrollBar.Visible ? vScrollBar.Value : 0;
            int idx = ((pt.Y / ItemHeight) + topItemIndex) - 1;
            if ((idx >= 0) && (idx < (ItemsCount)))
            {
                return idx;
            }
            return -1;
        }

        /// <summary>
        /// A size change alters both the share given to percentage columns and the number of rows
        /// per page.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Recalculate();
        }
        /// <summary>
        /// First pass applies fixed widths and takes them off the available width; second pass
        /// sizes percentage columns from what is left. With Width 405, one fixed column of 100 and
        /// another at 0.5, barWidth is 300 and the second column gets 150. It then sets the scroll
        /// range and shows the bar only when rows overflow.
        /// </summary>
        public void Recalculate()
        {
            try
            {
                // Exits once the control is disposed, because data-source handlers and column
                // changes can still call in afterwards.
                if (this.IsDisposed)
                    return;
                // 5 pixels are reserved to match the left margin that header and cells start at.
                int barWidth = Width - 5;
                foreach (Column c in this.Columns)
                {
                    if (c.FixedWidth > 0)
                    {
                        c.CurrentRealWidth = c.FixedWidth;
                        barWidth -= c.FixedWidth;
                    }
                    else
                    {
                        c.CurrentRealWidth = -1;
                    }
                }

                foreach (Column c in this.Columns)
                {
                    if (c.FixedWidth < 0)
                    {
                        float w = (c.PercentualWidth * barWidth);
                        if (w < (c.MinWidth))
                        {
                            w = c.MinWidth;
                            barWidth -= (int)w;
                        }
                        c.CurrentRealWidth = (int)w;
                    }
                }

                // PageSize counts only whole rows below the header: Height 200 with ItemHeight 21
                // gives 179 / 21 = 8.
                vScrollBar.MaxValue = ItemsCount;
                vScrollBar.PageSize = (Height - ItemHeight) / ItemHeight;
                if (!IsDisposed)
                {
                    // Data-source events may arrive on another thread, and Invoke runs the
                    // visibility change on the thread that owns the control's handle.
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new MethodInvoker(delegate { vScrollBar.Enabled = vScrollBar.Visible = (vScrollBar.MaxValue > vScrollBar.PageSize); }));
                    }
                    else
                    {
                        vScrollBar.Enabled = vScrollBar.Visible = (vScrollBar.MaxValue > vScrollBar.PageSize);
                    }
                    Invalidate();
                }
            }
            catch { }
        }

        /// <summary>
        /// Only the header row has separators; each hit zone runs from a column's right edge to
        /// colSeparator pixels past it, and the first match wins.
        /// </summary>
        private int ColumnSeparatorFromPoint(Point p)
        {
            if (p.Y < ItemHeight)
            {
                int width = 0;
                for (int i = 0; i < this.Columns.Count; i++)
                {
                    width += this.Columns[i].CurrentRealWidth;
                    // The separator hit zone starts at each column's right edge and is
                    // colSeparator pixels wide.
                    if ((p.X >= width) && (p.X <= (width + colSeparator)))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }


        /// <summary>
        /// Updates hot tracking, then picks the cursor: VSplit over a header separator, Hand over a
        /// WebLink or EmailLink cell whose field holds a non-empty string, otherwise the default.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Cursor c = Cursors.Default;
            int item = ItemFromPoint(e.Location);
            HotTrackItem(item);
            if (ColumnSeparatorFromPoint(e.Location) >= 0)
            {
                c = Cursors.VSplit;
            }
            else
            {
                int col = ColumnFromPoint(e.Location.X);
                if (col >= 0)
                {
                    if ((Columns[col].CellKind == Column.CellKindEnum.EmailLink) || (Columns[col].CellKind == Column.CellKindEnum.WebLink))
                    {
                        if (item >= 0)
                        {
                            DataRow r = GetItemRow(item);
                            if ((r != null) && !string.IsNullOrEmpty(Columns[col].FieldName))
                            {
                                // The 'as string' cast means non-string field values never show
                                // the Hand cursor.
                                if (!string.IsNullOrEmpty((r[Columns[col].FieldName] as string)))
                                {
                                    c = Cursors.Hand;
                                }
                            }
                        }
                    }
                }
            }
            this.Cursor = c;
            base.OnMouseMove(e);
        }
        /// <summary>
        /// Clears hot tracking so no row stays highlighted after the pointer leaves.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            HotTrackItem(-1);
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Taking focus on hover lets wheel and key input reach the control without a click.
        /// </summary>
        protected override void OnMouseHover(EventArgs e)
        {
            if (!Focused)
                Select();
            base.OnMouseHover(e);
        }

        /// <summary>
        /// Pressing over a row selects it; presses in the header or below the last row leave the
        /// selection alone.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int item = ItemFromPoint(e.Location);
            if (item >= 0)
            {
                SelectedIndex = item;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Only the sign of Delta is used, so each wheel event moves the view one row regardless of
        /// its size.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (vScrollBar.Visible)
            {
                int newVal = vScrollBar.Value = vScrollBar.Value + (e.Delta > 0 ? -1 : 1);
                if ((newVal >= 0) && (newVal < vScrollBar.MaxValue))
                {
                    vScrollBar.Value = newVal;
                    Invalidate();
                }
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Held as a plain object; asList, asDataTable and asDataView read it through type casts.
        /// </summary>
        object dataSource;
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                // Handlers on the old table or view are removed before the source is replaced, so
                // later changes there stop recalculating this control.
                if (asDataTable != null)
                {
                    asDataTable.RowChanged -= new DataRowChangeEventHandler(asDataTable_RowChanged);
                    asDataTable.RowDeleted -= new DataRowChangeEventHandler(asDataTable_RowDeleted);
                    asDataTable.TableNewRow -= new DataTableNewRowEventHandler(asDataTable_TableNewRow);
                }
                if (asDataView != null)
                {
                    asDataView.ListChanged -= new ListChangedEventHandler(asDataView_ListChanged);
                }
                dataSource = value;
                if (asDataTable != null)
                {
                    asDataTable.RowChanged += new DataRowChangeEventHandler(asDataTable_RowChanged);
                    asDataTable.RowDeleted += new DataRowChangeEventHandler(asDataTable_RowDeleted);
                    asDataTable.TableNewRow += new DataTableNewRowEventHandler(asDataTable_TableNewRow);
                }
                if (asDataView != null)
                {
                    asDataView.ListChanged += new ListChangedEventHandler(asDataView_ListChanged);
                }
                // Recalculate refreshes the scroll range for the new row count.
                Recalculate();
                Invalidate();
            }
        }

        /// <summary>
        /// Any list change can alter the row count, so the scroll range is recomputed.
        /// </summary>
        void asDataView_ListChanged(object sender, ListChangedEventArgs e)
        {
            Recalculate();
        }

        /// <summary>
        /// TableNewRow fires when NewRow creates a row, before it is added; the add itself arrives
        /// through RowChanged.
        /// </summary>
        void asDataTable_TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            Recalculate();
        }

        /// <summary>
        /// Handles the RowDeleted event of the table object.
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the row changed event args (ignored)</param>
        void asDataTable_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            Recalculate();
        }

        /// <summary>
        /// Handles the RowChanged event of the table object.
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the row changed event args (ignored)</param>
        void asDataTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            Recalculate();
        }

        /// <summary>
        /// The IList test comes first and DataView implements IList, so a DataView is counted and
        /// read through asList, and its items are DataRowView objects.
        /// </summary>
        public Int32 ItemsCount
        {
            get
            {
                if (dataSource != null)
                {
                    if (asList != null)
                        return asList.Count;
                    else if (asDataTable != null)
                        return asDataTable.Rows.Count;
                    else if (asDataView != null)
                        return asDataView.Count;
                }
                return 0;
            }
        }





        System.Collections.IList asList
        {
            get { return dataSource as System.Collections.IList; }
        }
        DataTable asDataTable
        {
            get { return dataSource as DataTable; }
        }
        DataView asDataView
        {
            get { return dataSource as DataView; }
        }
        /// <summary>
        /// Unwraps a DataRowView to its DataRow and passes a DataRow through; any other item type
        /// gives null, which disables the built-in cell text.
        /// </summary>
        public DataRow GetItemRow(int index)
        {
            object o = GetItem(index);
            if (o is DataRowView)
                return (o as DataRowView).Row;
            else if (o is DataRow)
                return o as DataRow;
            return null;
        }
        /// <summary>
        /// No range check is made, so index must lie within 0..ItemsCount-1.
        /// </summary>
        public object GetItem(int index)
        {
            if (asList != null)
                return asList[index];
            else if (asDataTable != null)
                return asDataTable.Rows[index];
            else if (asDataView != null)
                return asDataView[index];
            return null;
        }


        /// <summary>
        /// Returning true keeps arrow and page keys, plus unmodified C and V, from being used for
        /// focus navigation so they reach OnKeyDown.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Next:
                case Keys.Prior:
                    return true;
            }
            if ((keyData == Keys.C) || (keyData == Keys.V))
                return true;

            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Page Down moves to the last visible row, or when already there, one page less a row
        /// further, clamped to the last row; with Value 10 and PageSize 8, row 12 goes to 17 and
        /// row 17 to 24.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Prior)
            {
                // Page Up moves up by one row less than a page, and stops at row 0.
                SelectedIndex = Math.Max(SelectedIndex - (vScrollBar.PageSize - 1), 0);
            }
            if (e.KeyData == Keys.Next)
            {
                if (SelectedIndex == BottomVisibleItem)
                {
                    SelectedIndex = Math.Min(SelectedIndex + vScrollBar.PageSize - 1, ItemsCount - 1);
                }
                else
                {
                    SelectedIndex = BottomVisibleItem;
                }
            }
            if (e.KeyData == Keys.Down)
            {
                // Up and Down step by one, and a step past either end is rejected by the
                // SelectedIndex setter.
                SelectedIndex++;
            }
            if (e.KeyData == Keys.Up)
            {
                SelectedIndex--;
            }
            if (e.KeyData == Keys.Home)
            {
                SelectedIndex = 0;
            }
            if (e.KeyData == Keys.End)
            {
                // With no rows this is -1, which the setter does not store.
                SelectedIndex = ItemsCount - 1;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Only the previously hot row and the newly hot row are repainted.
        /// </summary>
        private void HotTrackItem(int i)
        {
            if (i != HotTrackItemIndex)
            {
                if (HotTrackItemIndex >= 0)
                    InvalidateItem(HotTrackItemIndex);
                HotTrackItemIndex = i;
                if (HotTrackItemIndex >= 0)
                    InvalidateItem(HotTrackItemIndex);
            }
        }

        /// <summary>
        /// Builds the arrow pen and column collection, turns on double buffering and resize redraw,
        /// then adds the scroll bar docked right, 8 pixels wide and disabled until Recalculate
        /// finds more rows than fit.
        /// </summary>
        public ZuneTabbedListBox()
        {
            // LicenseManager.UsageMode reports design time inside a constructor, where the
            // DesignMode property is not yet set.
            RealDesignMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            arrowPen = new Pen(Color.LightGray, 4);
            arrowPen.StartCap = LineCap.Flat;
            arrowPen.EndCap = LineCap.ArrowAnchor;
            columns = new ColumnsCollection(this);
            this.ResizeRedraw = true;
            this.DoubleBuffered = true;
            InitializeComponent();
            vScrollBar = new ZuneScrollBar();
            vScrollBar.Size = new Size(8, 100);
            vScrollBar.OnScroll += new ZuneScrollBar.Scroll(vScrollBar_OnScroll);
            vScrollBar.MinValue = 0;
            this.Controls.Add(vScrollBar);
            vScrollBar.Enabled = false;
            vScrollBar.Cursor = Cursors.Arrow;
            vScrollBar.Dock = DockStyle.Right;
            vScrollBar.Orientation = ZuneScrollBar.BarOrientation.Vertical;
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZuneTabbedListBox
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ResumeLayout(false);

        }
    }
}
