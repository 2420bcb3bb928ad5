/*
 * A Windows Forms control that lays items out in a grid of fixed-size cells and paints each
 * thumbnail centred with a title below. It handles mouse selection, using an anchor item for range
 * selection. Items come in through AddFolder, which keeps a .yuv file only when its device serial
 * is allowed. Scrolling, resizing and adding restart a one-shot timer whose tick loads thumbnails
 * of visible items on thread-pool threads, and each completion returns to the UI thread to start
 * the next. The Delete key only raises RemoveImageRequest; actual removal goes through DeleteItem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZuneFramework.Extensions;
using ZuneFramework.Media;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// A grid of picture thumbnails with their titles, scrolled vertically. Frames (.yuv) are
    /// taken only from the devices whose serials are in YUVAllowedCodes, the licence.
    /// Thumbnails load in the background, at most ConcurrentLoads at once, LoadImagesDelay
    /// milliseconds after the visible items change.
    /// </summary>
    public class ZuneImagesGroupSlider : Control, IZuneToolTip
    {
        public enum StoredImageKind
        {
            Thumbnail,
            FullImage
        }

        public class ImageItem : IDisposable
        {
            /// <summary>
            /// The full path, used to load the thumbnail and returned by FilesAsArray. Filename
            /// holds only the name part and is the default title.
            /// </summary>
            public string OriginalFileName;
            public string Filename;
            public object Tag;
            /// <summary>
            /// Set by a pool thread in LoadVisibleImages, read by OnPaint on the UI thread, and
            /// released by Dispose.
            /// </summary>
            public Bitmap Image;

            /// <summary>-1 not loaded, 0 loading, 1 loaded, 2 failed.</summary>
            internal int Status = -1;

            public void Dispose()
            {
                if (Image != null)
                {
                    Image.Dispose();
                    Image = null;
                }
            }
        }

        public class ImageItemsCollection
        {
            /// <summary>
            /// The list is public, but changes made through it directly skip FixScrollBar,
            /// Invalidate and the load timer, which AddFolder and DeleteItem run.
            /// </summary>
            public readonly List<ImageItem> items = new List<ImageItem>();

            public int Count
            {
                get { return items.Count; }
            }
        }

        /// <summary>
        /// The title of Item; a CustomItemTitle handler may change Value.
        /// </summary>
        public class FieldArg
        {
            public ImageItem Item { get; private set; }
            public string Value { get; set; }

            public FieldArg(ImageItem item, string value)
            {
                Item = item;
                Value = value;
            }
        }

        public delegate void DoubleClickItemEvent(object sender, ImageItem item);
        public delegate void RemoveImageRequestEvent(object sender, ImageItem[] items);
        public delegate void CustomItemTitleEvent(object sender, FieldArg arg);

        public event DoubleClickItemEvent DoubleClickImage;
        public event RemoveImageRequestEvent RemoveImageRequest;
        public event CustomItemTitleEvent CustomItemTitle;

        /// <summary>
        /// The serials of the devices whose frames may be loaded; none when there is no licence.
        /// </summary>
        public static List<string> YUVAllowedCodes = new List<string>();

        private readonly ImageItemsCollection items = new ImageItemsCollection();
        private readonly List<ImageItem> selectedItems = new List<ImageItem>();
        private readonly ZuneScrollBar vScrollBar = new ZuneScrollBar();
        private readonly System.Windows.Forms.Timer loadTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// The number of loads started and not yet finished. It rises on the UI thread and is
        /// normally lowered there through BeginInvoke, so LoadVisibleImages keeps it at
        /// ConcurrentLoads or below.
        /// </summary>
        private int runningLoads;
        /// <summary>
        /// The item last clicked without Shift, where a Shift click starts its run. It may be a
        /// deleted item, which OnMouseDown checks for.
        /// </summary>
        private ImageItem anchorItem;

        public ZuneImagesGroupSlider()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            SetStyle(ControlStyles.Selectable, true);
            ItemSize = new Size(160, 120);
            ConcurrentLoads = 3;
            LoadImagesDelay = 100;
            MultiSelect = true;

            vScrollBar.Orientation = ZuneScrollBar.BarOrientation.Vertical;
            vScrollBar.Dock = DockStyle.Right;
            vScrollBar.Width = 8;
            // Scrolling repaints at once but defers loading, so fast scrolling starts loads only
            // for the rows where it stops.
            vScrollBar.OnScroll += (sender, value) => { Invalidate(); StartLoadTimer(); };
            Controls.Add(vScrollBar);

            // The timer fires once: the tick disables it before loading, and StartLoadTimer arms
            // it again.
            loadTimer.Tick += (sender, e) => { loadTimer.Enabled = false; LoadVisibleImages(); };
        }

        public string ToolTip { get; set; }
        public int ConcurrentLoads { get; set; }
        public bool CreateThumbnails { get; set; }
        public object DataSource { get; set; }
        public string FieldDescription { get; set; }
        public string FieldGroup { get; set; }
        public string FieldImage { get; set; }
        public string FieldTitle { get; set; }
        public string FieldToolTip { get; set; }
        public bool FixExifOrientation { get; set; }
        public double ImageAcceptableFixer { get; set; }
        public StoredImageKind ImageKind { get; set; }
        public int ItemPaddingBottom { get; set; }
        public int ItemPaddingRight { get; set; }
        public Size ItemSize { get; set; }
        public int LoadImagesDelay { get; set; }
        public bool MultiSelect { get; set; }
        public string SortedColumn { get; set; }

        [Browsable(false)]
        public ImageItemsCollection Items
        {
            get { return items; }
        }

        [Browsable(false)]
        public List<ImageItem> SelectedItems
        {
            get { return selectedItems; }
        }

        /// <summary>
        /// Adds the files of folder that match pattern (and those of its subfolders when asked),
        /// in name order. A .yuv file is added only when its device is in YUVAllowedCodes, with a
        /// YuvExtData of its data as Tag; a file that cannot be read is skipped.
        /// </summary>
        public void AddFolder(string folder, bool includeSubfolders, string pattern)
        {
            // Errors from GetFiles itself, such as a missing folder, reach the caller. Only the
            // per-file .yuv errors below are swallowed.
            var files = Directory.GetFiles(folder, pattern, includeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            // The sort compares whole paths case-insensitively by character code, so this is also
            // the grid order.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                var item = new ImageItem { OriginalFileName = file, Filename = Path.GetFileName(file) };
                if (string.Equals(Path.GetExtension(file), ".yuv", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // Only .yuv files are opened here. Other files are added unread and are
                        // first read when their thumbnail loads.
                        using (var yuv = new YUVImage())
                        {
                            yuv.LoadYUV(file);
                            // continue inside the using block still disposes yuv. A null list
                            // rejects every .yuv file, just as an empty one does.
                            if (YUVAllowedCodes == null || !YUVAllowedCodes.Contains(yuv.Serial)) continue;
                            item.Tag = new YuvExtData { When = yuv.When, Speed = yuv.DetectedSpeed, PhotoIndex = yuv.PhotoIndex, Latitude = yuv.LatitudeAsDouble, Longitude = yuv.LongitudeAsDouble };
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                items.items.Add(item);
            }
            // The scroll range must follow the new count before painting, and the timer then loads
            // the newly visible thumbnails.
            FixScrollBar();
            Invalidate();
            StartLoadTimer();
        }

        public string[] FilesAsArray()
        {
            return items.items.Select(i => i.OriginalFileName).ToArray();
        }

        public ImageItem[] ItemsAsArray()
        {
            return items.items.ToArray();
        }

        public void SelectAndShowItem(ImageItem item)
        {
            int index = items.items.IndexOf(item);
            // An item not in the list changes nothing, not even the selection.
            if (index < 0) return;
            selectedItems.Clear();
            selectedItems.Add(item);
            anchorItem = item;
            // The scroll value counts rows. With 4 columns, item 9 is in row 2, and the view moves
            // only enough to show that row: to the top if the row is above, or as the last visible
            // row if below.
            int row = index / Columns;
            if (row < vScrollBar.Value)
                vScrollBar.Value = row;
            else if (row >= vScrollBar.Value + VisibleRows)
                vScrollBar.Value = row - VisibleRows + 1;
            Invalidate();
        }

        /// <summary>
        /// Takes item out of the list and disposes it; the file stays where it is.
        /// </summary>
        public void DeleteItem(ImageItem item)
        {
            // The item leaves both lists before its image is disposed.
            items.items.Remove(item);
            selectedItems.Remove(item);
            item.Dispose();
            FixScrollBar();
            Invalidate();
        }

        public void DeleteSelectedItems()
        {
            // A copy is iterated because DeleteItem removes from selectedItems.
            foreach (var item in selectedItems.ToArray())
                DeleteItem(item);
        }

        /// <summary>
        /// The title under an item: its file name, unless a CustomItemTitle handler sets another.
        /// </summary>
        private string TitleOf(ImageItem item)
        {
            // A new FieldArg is built on every paint, so the handler always starts from the file
            // name and runs once per visible item per repaint.
            var arg = new FieldArg(item, item.Filename);
            if (CustomItemTitle != null) CustomItemTitle(this, arg);
            return arg.Value;
        }

        private int CellWidth { get { return ItemSize.Width + ItemPaddingRight; } }
        private int CellHeight { get { return ItemSize.Height + ItemPaddingBottom; } }
        /// <summary>
        /// Columns fit in the width left by the scroll bar and the horizontal padding, with at
        /// least one. Width 700, bar 8, no padding and cells of 170 give (700 - 8) / 170 = 4.
        /// </summary>
        private int Columns { get { return Math.Max(1, (ClientSize.Width - vScrollBar.Width - Padding.Horizontal) / Math.Max(1, CellWidth)); } }
        /// <summary>
        /// Only whole rows count here. A partly shown bottom row is still painted, but it does not
        /// count as visible for scrolling.
        /// </summary>
        private int VisibleRows { get { return Math.Max(1, (ClientSize.Height - Padding.Top) / Math.Max(1, CellHeight)); } }

        private Rectangle ItemBounds(int index)
        {
            // The position is relative to the top visible row. Index 9 with 4 columns and scroll
            // value 1 lands in column 1 and screen row 2 - 1 = 1.
            return new Rectangle(Padding.Left + (index % Columns) * CellWidth, Padding.Top + (index / Columns - vScrollBar.Value) * CellHeight, ItemSize.Width, ItemSize.Height);
        }

        private int ItemAt(Point p)
        {
            // The scan starts at the first item of the top visible row and stops once a cell
            // begins below the client area.
            for (int i = vScrollBar.Value * Columns; i < items.Count; i++)
            {
                Rectangle r = ItemBounds(i);
                if (r.Top > ClientSize.Height) break;
                // The hit area includes the bottom padding, where the title is drawn, but not the
                // right padding.
                if (new Rectangle(r.X, r.Y, r.Width, CellHeight).Contains(p)) return i;
            }
            return -1;
        }

        private void FixScrollBar()
        {
            // The row count is rounded up: 9 items in 4 columns make 3 rows.
            int rows = (items.Count + Columns - 1) / Columns;
            vScrollBar.PageSize = VisibleRows;
            // With no items, MaxValue keeps its previous value.
            if (rows > 0) vScrollBar.MaxValue = rows;
            vScrollBar.Visible = rows > VisibleRows;
            // Hiding the bar also scrolls to the top, so no rows stay scrolled off when all of
            // them fit.
            if (!vScrollBar.Visible) vScrollBar.Value = 0;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FixScrollBar();
            StartLoadTimer();
        }

        private void StartLoadTimer()
        {
            // Disabling first restarts the countdown, so calls closer together than
            // LoadImagesDelay push the load back each time. The interval is at least 1 because
            // Timer rejects values below 1.
            loadTimer.Enabled = false;
            loadTimer.Interval = Math.Max(1, LoadImagesDelay);
            loadTimer.Enabled = true;
        }

        /// <summary>
        /// Starts a background load for each visible item without its thumbnail, while fewer than
        /// ConcurrentLoads run; each finished load starts the next.
        /// </summary>
        private void LoadVisibleImages()
        {
            // Completed loads call this again through BeginInvoke, so it can run after the control
            // has been disposed.
            if (IsDisposed) return;
            for (int i = vScrollBar.Value * Columns; i < items.Count && runningLoads < ConcurrentLoads; i++)
            {
                if (ItemBounds(i).Top > ClientSize.Height) break;
                ImageItem item = items.items[i];
                // Only never-tried items start. Loading (0), loaded (1) and failed (2) items are
                // passed over, so a failed file is not retried.
                if (item.Status != -1) continue;
                item.Status = 0;
                runningLoads++;
                // The size is copied on the UI thread so the pool thread does not read the
                // control's property.
                Size size = ItemSize;
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        item.Image = Extensions.GetThumbnail(null, item.OriginalFileName, size, null);
                        item.Status = 1;
                    }
                    catch (Exception)
                    {
                        item.Status = 2;
                    }
                    // Completion goes back to the UI thread to lower the count, repaint and start
                    // the next visible load. Without a live handle BeginInvoke cannot be used, so
                    // the count is lowered on the pool thread instead.
                    if (IsHandleCreated && !IsDisposed)
                        BeginInvoke((MethodInvoker)delegate { runningLoads--; Invalidate(); LoadVisibleImages(); });
                    else
                        runningLoads--;
                });
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(BackColor);
            for (int i = vScrollBar.Value * Columns; i < items.Count; i++)
            {
                Rectangle r = ItemBounds(i);
                if (r.Top > ClientSize.Height) break;
                ImageItem item = items.items[i];
                bool selected = selectedItems.Contains(item);
                if (selected)
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, r.X - 3, r.Y - 3, r.Width + 6, r.Height + Font.Height + 12);
                if (item.Image != null)
                {
                    Size s = item.Image.Size;
                    // The image is drawn centred at its own size, not scaled to the cell.
                    e.Graphics.DrawImage(item.Image, r.X + (r.Width - s.Width) / 2, r.Y + (r.Height - s.Height) / 2, s.Width, s.Height);
                }
                else
                    e.Graphics.FillRectangle(Brushes.WhiteSmoke, r);
                e.Graphics.DrawFadedString(TitleOf(item), Font, new Rectangle(r.X, r.Bottom + 2, r.Width, Font.Height + 4),
                    selected ? SystemColors.HighlightText : ForeColor, selected ? SystemColors.Highlight : BackColor);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (vScrollBar.Visible)
                vScrollBar.Value = Math.Max(0, vScrollBar.Value + (e.Delta > 0 ? -1 : 1));
        }

        /// <summary>
        /// A click selects the item under the pointer; with MultiSelect, Ctrl adds or removes it
        /// and Shift selects the run from the last clicked item.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus lets OnKeyDown receive the Delete key afterwards, which the Selectable
            // style set in the constructor permits.
            Focus();
            int index = ItemAt(e.Location);
            // Clicks on empty space or with another button leave the selection as it was.
            if (index < 0 || e.Button != MouseButtons.Left) return;
            ImageItem item = items.items[index];
            if (MultiSelect && (ModifierKeys & Keys.Shift) != 0 && anchorItem != null && items.items.Contains(anchorItem))
            {
                int from = items.items.IndexOf(anchorItem);
                selectedItems.Clear();
                // Shift keeps the anchor, so later Shift clicks extend from the same item. An
                // anchor at 2 and a click on 5 give GetRange(2, 4), items 2 to 5.
                selectedItems.AddRange(items.items.GetRange(Math.Min(from, index), Math.Abs(from - index) + 1));
            }
            else if (MultiSelect && (ModifierKeys & Keys.Control) != 0)
            {
                // Remove returns false when the item was not selected, and the item is then added,
                // so a Ctrl click toggles it.
                if (!selectedItems.Remove(item)) selectedItems.Add(item);
                anchorItem = item;
            }
            else
            {
                selectedItems.Clear();
                selectedItems.Add(item);
                anchorItem = item;
            }
            Invalidate();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int index = ItemAt(e.Location);
            if (index >= 0 && DoubleClickImage != null)
                DoubleClickImage(this, items.items[index]);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // The control removes nothing itself. The handler decides what to do, for example by
            // calling DeleteSelectedItems.
            if (e.KeyCode == Keys.Delete && selectedItems.Count > 0 && RemoveImageRequest != null)
                RemoveImageRequest(this, selectedItems.ToArray());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                loadTimer.Dispose();
                // Every item's image is released along with the control, including images not yet
                // painted.
                foreach (var item in items.items)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
