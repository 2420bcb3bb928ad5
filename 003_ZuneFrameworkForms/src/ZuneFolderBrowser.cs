/*
 * Shows a scrollable tree of folders in a WinForms control, one 20-pixel row per visible item,
 * with roots added either by scanning the disk or as plain path strings. Layout and painting walk
 * the tree the same depth-first way. SetItemsRect gives each visible item an unscrolled rectangle
 * and returns the running bottom edge, which FixScrollBars turns into a scroll range counted in
 * rows. OnPaint and the mouse hit tests shift by scroll value times 20 to match that layout. A
 * background thread moves each item's Animation value toward zero, and DrawFolder renders that
 * value as a text fade-in or a highlight fade-in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Drawing.Drawing2D;

namespace ZuneFramework.Forms
{
    public class ZuneFolderBrowser : Control
    {
        public delegate void FolderSelectionChangedEvent(object sender, string Folder);
        public delegate void MultiFolderSelectionChangedEvent(object sender, string[] Folders);
        /// <summary>
        /// Raised with the path of the newly selected item, and only when the selection changes to
        /// a non-null item.
        /// </summary>
        public event FolderSelectionChangedEvent FolderSelectionChanged;
        /// <summary>
        /// Carries the selected path followed by every descendant's path in depth-first order,
        /// including branches that are closed.
        /// </summary>
        public event MultiFolderSelectionChangedEvent FoldersSelectionChanged;
        private ZuneScrollBar vScrollBar;
        ToolTip toolTip1 = new ToolTip();
        string toolTip;
        public ZuneFolderBrowser()
        {
            InitializeComponent();
            ResizeRedraw = true;
            // The 20-pixel top band is clipped out in OnPaint, and layout starts its first row at
            // Padding.Top.
            Padding = new Padding(0, 20, 0, 0);

            vScrollBar = new ZuneScrollBar();
            vScrollBar.Size = new Size(15, 100);
            vScrollBar.OnScroll += new ZuneScrollBar.Scroll(vScrollBar_OnScroll);
            vScrollBar.MinValue = 0;
            Controls.Add(vScrollBar);
            // Enabled and Visible are set later by FixScrollBars once the content height is known.
            vScrollBar.Enabled = false;
            vScrollBar.Cursor = Cursors.Arrow;
            vScrollBar.Dock = DockStyle.Right;
            vScrollBar.Orientation = ZuneScrollBar.BarOrientation.Vertical;
            MouseWheel += new MouseEventHandler(ZuneFolderBrowser_MouseWheel);

            toolTip1.AutoPopDelay = 5000;
            toolTip1.BackColor = Color.White;
            toolTip1.InitialDelay = 500;
            toolTip1.ReshowDelay = 100;
            toolTip1.SetToolTip(this, null);

            DoubleBuffered = true;
            if (!DesignMode)
            {
                // Every 25 ms the thread steps each listed item's Animation by 25 toward zero and
                // repaints that row. It drops items that have settled and exits once the control
                // is disposed; any exception ends the loop silently.
                new Thread(() =>
                    {
                        try
                        {
                            while (!IsDisposed)
                            {
                                // Walking backwards lets RemoveAt drop an entry without shifting
                                // the indices still to be visited.
                                for (int X = ItemsAnimations.Count - 1; X >= 0; X--)
                                {
                                    if (ItemsAnimations[X].Animation > 0)
                                    {
                                        // A highlight that starts at 255 goes 230, 205, and so on
                                        // down to 5. The next step gives -20, which is clamped to
                                        // 0, so the fade lasts 11 ticks, about 275 ms.
                                        ItemsAnimations[X].Animation -= 25;
                                        if (ItemsAnimations[X].Animation <= 0)
                                            ItemsAnimations[X].Animation = 0;
                                        InvalidateItem(ItemsAnimations[X]);
                                    }
                                    else if (ItemsAnimations[X].Animation < 0)
                                    {
                                        // Text fade-ins start at -255 and climb the same way,
                                        // clamping at 0 instead of overshooting into the highlight
                                        // range.
                                        ItemsAnimations[X].Animation += 25;
                                        if (ItemsAnimations[X].Animation >= 0)
                                            ItemsAnimations[X].Animation = 0;
                                        InvalidateItem(ItemsAnimations[X]);
                                    }
                                    else
                                        lock (ItemsAnimations)
                                            // A value set meanwhile keeps the item animating.
                                            if (ItemsAnimations[X].Animation == 0)
                                                ItemsAnimations.RemoveAt(X);
                                }

                                Thread.Sleep(25);
                            }
                        }
                        catch { }
                    }) { Name = "ZuneFolderBrowser.Constructor" }.Start();
            }
        }

        /// <summary>
        /// Each wheel notch moves one row, up for a positive Delta and down otherwise, whatever the
        /// size of the delta.
        /// </summary>
        void ZuneFolderBrowser_MouseWheel(object sender, MouseEventArgs e)
        {
            if (vScrollBar.Visible)
            {
                int value = vScrollBar.Value += (e.Delta > 0 ? -1 : 1);
                // The stepped value is assigned again only when it lies between 0 and MaxValue
                // minus 1. The control repaints in either case.
                if (value >= 0 && value < vScrollBar.MaxValue)
                {
                    vScrollBar.Value = value;
                    Invalidate();
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Holds the bottom pixel from the last SetItemsRect call, so a resize can recompute the
        /// scroll range without laying the tree out again.
        /// </summary>
        int LastMaxHeight;
        protected override void OnResize(EventArgs e)
        {
            FixScrollBars(LastMaxHeight);
            base.OnResize(e);
        }

        private void vScrollBar_OnScroll(object sender, int value)
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (DesignMode)
            {
                // At design time only a gray frame, inset 3 pixels, is drawn.
                Rectangle rect = ClientRectangle;
                rect.Inflate(-3, -3);
                pe.Graphics.DrawRectangle(Pens.Gray, rect);
                return;
            }

            pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // Rows scrolled upward would otherwise paint over the reserved top band.
            if(Padding.Top > 0)
                pe.Graphics.ExcludeClip(new Rectangle(0, 0, Width, Padding.Top));

            // Root text starts 20 pixels in, leaving room for the expand arrow drawn at x minus
            // 10.
            int X = 20;
            // Rows are stacked in screen coordinates. For example, with scroll value 3 and
            // Padding.Top 20, the first root is drawn at y = -40 and stays hidden under the clip.
            int Y = -(vScrollBar.Value) * 20 + Padding.Top;

            for (int I = 0; I < Items.Count; I++)
            {
                // DrawFolder returns the y just below the item and its open descendants, so the
                // next root stacks beneath them.
                Y = Items[I].DrawFolder(pe.Graphics, X, Y, Font);
            }

            base.OnPaint(pe);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Item rectangles are kept in unscrolled layout coordinates, so the scroll offset is
            // added to the mouse y before the hit test.
            HitFolderInfo i = ItemFromPoint(e.X, e.Y + (vScrollBar.Value * 20));
            if (i != null)
                HoveredItem = i.Item;
            else
                HoveredItem = null;
            base.OnMouseMove(e);
        }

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

        /// <summary>
        /// Taking focus on hover lets mouse wheel messages, which WinForms sends to the focused
        /// control, reach this control.
        /// </summary>
        protected override void OnMouseHover(EventArgs e)
        {
            if (!Focused)
                Select();
            base.OnMouseHover(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            HoveredItem = null;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            HitFolderInfo i = ItemFromPoint(e.X, e.Y + (vScrollBar.Value * 20));
            if (i != null)
            {
                
                // Selection is set before any toggle, so a click on the arrow also selects the
                // row.
                SelectedFolder = i.Item;
                // SideArrow is true for any point left of the item's rectangle, which means
                // anywhere in its indentation and not only on the arrow glyph.
                if (i.Item.Items.Count > 0 && i.SideArrow)
                {
                    i.Item.Open = !i.Item.Open;
                    // Opening or closing a branch shifts every row below it, so the whole tree is
                    // laid out again from the top.
                    int MaxHeight = Padding.Top;
                    for (int Z = 0; Z < Items.Count; Z++)
                        MaxHeight = SetItemsRect(Items[Z], 20, MaxHeight);
                    FixScrollBars(MaxHeight);
                }
                Invalidate();
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Result of a hit test: the item whose row contains the point, and whether the point fell
        /// in that row's indentation.
        /// </summary>
        public class HitFolderInfo
        {
            public FolderItem Item;
            public bool SideArrow;

            public HitFolderInfo(FolderItem i, bool side)
            {
                Item = i;
                SideArrow = side;
            }
        }

        /// <summary>
        /// Roots are tried in order, and the first item whose row band holds y wins.
        /// </summary>
        private HitFolderInfo ItemFromPoint(int x, int y)
        {
            for (int I = 0; I < Items.Count; I++)
            {
                HitFolderInfo hit = SubItemFromPoint(Items[I], x, y);
                if (hit != null)
                    return hit;
            }
            return null;
        }

        private HitFolderInfo SubItemFromPoint(FolderItem it, int x, int y)
        {
            // Only the vertical band is compared. The x coordinate decides SideArrow but never
            // rejects a hit.
            if (it.Rect.Top <= y && it.Rect.Bottom > y)
            {
                return new HitFolderInfo(it, x < it.Rect.Left);
            }
            else if(it.Open)
            {
                foreach (FolderItem i in it.Items)
                {
                    HitFolderInfo h = SubItemFromPoint(i, x, y);
                    if (h != null)
                        return h;
                }
            }
            return null;
        }

        public int InternalWidth
        {
            get
            {
                // This width is used to fill row backgrounds and as the tooltip threshold, and it
                // shrinks when the scroll bar is showing.
                int w = ClientSize.Width - Padding.Left - Padding.Right;
                if (vScrollBar.Visible)
                    w -= vScrollBar.Width;
                return w;
            }
        }

        public int InternalHeight
        {
            get
            {
                return ClientSize.Height - Padding.Top - Padding.Bottom;
            }
        }

        FolderItem hoverItem;
        public FolderItem HoveredItem
        {
            get
            {
                return hoverItem;
            }
            set
            {
                if (hoverItem != value)
                {
                    // The previously hovered row is repainted so its highlight disappears.
                    if (hoverItem != null)
                        InvalidateItem(hoverItem);

                    hoverItem = value;

                    if (hoverItem != null)
                    {
                        // A value of 255 makes the hover background fade in from transparent,
                        // because DrawFolder uses 255 minus Animation as the fill alpha.
                        SetItemAnimation(hoverItem, 255);
                        InvalidateItem(hoverItem);
                        // TextWidth includes the item's indent and stays 0 until the item is first
                        // painted. The full name is shown as a tooltip only when it runs past the
                        // visible width.
                        if (hoverItem.TextWidth > InternalWidth)
                            ToolTip = hoverItem.Display;
                        else
                            ToolTip = null;
                    }
                    else
                        ToolTip = null;
                }
            }
        }

        private void InvalidateItem(FolderItem i)
        {
            // The layout top is converted to screen y by subtracting the scroll offset, and the
            // whole row width is invalidated.
            Rectangle rect = new Rectangle(0, i.Rect.Top - (vScrollBar.Value * 20), InternalWidth, i.Rect.Height);
            Invalidate(rect);
        }

        FolderItem selectedFolder = null;
        public FolderItem SelectedFolder
        {
            get
            {
                return selectedFolder;
            }
            set
            {
                // Setting the same item again does nothing, and setting null repaints without
                // raising either event.
                if (selectedFolder != value)
                {
                    selectedFolder = value;

                    if (selectedFolder != null)
                    {
                        SetItemAnimation(selectedFolder, 255);

                        if (FolderSelectionChanged != null)
                            FolderSelectionChanged(this, selectedFolder.Folder);

                        if (FoldersSelectionChanged != null)
                            FoldersSelectionChanged(this, FetchSelectedFolders());
                    }

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The lock matches the animation thread's removal check. The new value is written even
        /// when the item is already listed, and the linear search keeps each item listed once so it
        /// is stepped only once per tick.
        /// </summary>
        public void SetItemAnimation(FolderItem i, int anim)
        {
            lock (ItemsAnimations)
            {
                i.Animation = anim;
                foreach (FolderItem item in ItemsAnimations)
                    if (item == i)
                        return;
                ItemsAnimations.Add(i);
            }
        }

        private string[] FetchSelectedFolders()
        {
            List<string> l = new List<string>();
            FetchSelectedSubFolders(SelectedFolder, l);
            return l.ToArray();
        }

        /// <summary>
        /// Every descendant is added whether or not its branch is open. A path-string root has no
        /// children, so it yields only its own path.
        /// </summary>
        private void FetchSelectedSubFolders(FolderItem i, List<string> l)
        {
            l.Add(i.Folder);
            if (i.Items.Count > 0)
                foreach (FolderItem i2 in i.Items)
                    FetchSelectedSubFolders(i2, l);
        }

        public void AddHtmlFolder(string folder)
        {
            AddHtmlFolder(folder, false);
        }

        /// <summary>
        /// Adds a root from a path string without touching the disk, so it never gets children.
        /// </summary>
        public void AddHtmlFolder(string folder, bool openFolder)
        {
            FolderItem Root = new FolderItem(folder, this, null, true);
            Items.Add(Root);
            Root.Open = openFolder;

            // Only the first root added is selected automatically. Its events fire before the
            // layout below runs.
            if (Items.Count == 1)
                SelectedFolder = Root;

            int MaxHeight = Padding.Top;
            for (int I = 0; I < Items.Count; I++)
                MaxHeight = SetItemsRect(Items[I], 20, MaxHeight);
            FixScrollBars(MaxHeight);
        }

        public void AddFolder(string folder)
        {
            // Failures in the disk scan are swallowed by this overload. A subfolder that can't be
            // read is listed empty, but the root added to Items before a failure elsewhere can be
            // left in the tree partly filled and with no layout.
            try
            {
                AddFolder(folder, false);
            }
            catch { }
        }

        public void AddFolder(string folder, bool openFolder)
        {
            // A disk root uses DirectoryInfo for its display name.
            FolderItem Root = new FolderItem(folder, this, null, false);
            Items.Add(Root);
            Root.Open = openFolder;
            // FillSubFolders recurses, so the root's entire subtree is read from disk before this
            // method returns.
            Root.FillSubFolders();

            if (Items.Count == 1)
                SelectedFolder = Root;

            int MaxHeight = Padding.Top;
            for (int I = 0; I < Items.Count; I++)
                MaxHeight = SetItemsRect(Items[I], 20, MaxHeight);
            FixScrollBars(MaxHeight);
        }

        /// <summary>
        /// The argument is a bottom pixel coordinate, not a row count.
        /// </summary>
        public void FixScrollBars(int MaxValue)
        {
            try
            {
                // For example, ten rows below the 20-pixel band end at 220, which gives (220 - 40)
                // / 20 = 9.
                vScrollBar.MaxValue = (MaxValue - 40) / 20;
                // With a client height of 200, InternalHeight is 180, or 9 rows. Since 9 >= 9, the
                // bar is shown and enabled.
                vScrollBar.Enabled = vScrollBar.Visible = vScrollBar.MaxValue >= InternalHeight / 20;
                vScrollBar.PageSize = InternalHeight / 20;
                Invalidate();
            }
            catch { }
        }

        /// <summary>
        /// Each visible item gets a 20-pixel row from its indent to the right edge, and children
        /// are indented another 20. The return value is the y just below the last visible
        /// descendant.
        /// </summary>
        public int SetItemsRect(FolderItem i, int x, int y)
        {
            i.Rect = new Rectangle(x, y, ClientSize.Width - x, 20);
            y += 20;
            if (i.Open)
                foreach (FolderItem i2 in i.Items)
                    y = SetItemsRect(i2, x + 20, y);
            // The outermost call returns last, so after a full pass this holds the bottom of the
            // whole tree.
            LastMaxHeight = y;
            return y;
        }

        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here. The animation thread ends on its own
            // when it next sees IsDisposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // ZuneFolderBrowser
            this.BackColor = System.Drawing.Color.White;
            this.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ResumeLayout(false);

        }

        #endregion

        // Items
        List<FolderItem> Items = new List<FolderItem>();
        /// <summary>
        /// Shared with the animation thread. Adds and removals are done under a lock on this list.
        /// </summary>
        List<FolderItem> ItemsAnimations = new List<FolderItem>();

        /// <summary>
        /// One node of the tree, holding its own children, its layout rectangle and its animation
        /// state.
        /// </summary>
        public class FolderItem
        {
            // Fields
            public ZuneFolderBrowser Owner;
            /// <summary>
            /// Parent is null for roots, which ends the ancestor walk in SelectedParent.
            /// </summary>
            public FolderItem Parent;
            public string Display;
            public string Folder;
            public List<FolderItem> Items = new List<FolderItem>();
            public Rectangle Rect = Rectangle.Empty;
            public bool Open;
            public bool Selected;
            /// <summary>
            /// When true, no disk scan is done and the display name is taken from splitting the
            /// path.
            /// </summary>
            public bool HtmlFolder;

            public int SelectionStatus
            {
                get
                {
                    return 0;
                }
            }

            // ToString
            public override string ToString()
            {
                return string.Format("{0} ({1})", Display, Items.Count);
            }

            // Constructors
            public FolderItem(string display, string folder, ZuneFolderBrowser owner, FolderItem parent)
            {
                Display = display;
                Folder = folder;
                Owner = owner;
                Parent = parent;
                // Each constructor registers the new item at -255 so that its text fades in.
                Owner.SetItemAnimation(this, -255);
            }

            public FolderItem(string display, string folder, ZuneFolderBrowser owner, FolderItem parent, bool html)
            {
                Display = display;
                Folder = folder;
                Owner = owner;
                Parent = parent;
                HtmlFolder = html;
                Owner.SetItemAnimation(this, -255);
            }

            public FolderItem(string folder, ZuneFolderBrowser owner, FolderItem parent, bool html)
            {
                Folder = folder;
                HtmlFolder = html;
                if (HtmlFolder)
                {
                    // A trailing separator leaves an empty last segment. For example, "a/b/"
                    // splits into "a", "b" and "", so "b" is used.
                    string[] splitName = folder.Split('/', '\\');
                    Display = splitName[splitName.Length - 1];
                    if (string.IsNullOrEmpty(Display))
                        Display = splitName[splitName.Length - 2];
                }
                else
                {
                    Display = new DirectoryInfo(folder).Name;
                }

                Owner = owner;
                Parent = parent;
                Owner.SetItemAnimation(this, -255);
            }

            // Properties
            public bool SelectedParent
            {
                get
                {
                    // Walks up the ancestors and returns true if any of them is the selected
                    // folder, which gives descendants of the selection a lighter background.
                    FolderItem i = Parent;
                    while (i != null)
                    {
                        if (i == Owner.SelectedFolder)
                            return true;
                        i = i.Parent;
                    }
                    return false;
                }
            }

            // DrawOpenArrow
            public void DrawOpenArrow(Graphics g, int x, int y)
            {
                // A filled right triangle, 7 pixels on each side and in dark gray, marks an open
                // branch.
                Point[] connectorLine = new Point[3];
                connectorLine[0] = new Point(x, y + 7);
                connectorLine[1] = new Point(x + 7, y + 7);
                connectorLine[2] = new Point(x + 7, y);
                using (Brush b = new SolidBrush(Color.FromArgb(80, 80, 80)))
                    g.FillPolygon(b, connectorLine);
            }

            public void DrawClosedArrow(Graphics g, int x, int y)
            {
                // A narrow triangle in lighter gray, 9 pixels tall and 5 wide, points right to
                // mark a closed branch.
                Point[] connectorLine = new Point[3];
                connectorLine[0] = new Point(x, y);
                connectorLine[1] = new Point(x, y + 9);
                connectorLine[2] = new Point(x + 5, y + 4);
                using (Brush b = new SolidBrush(Color.FromArgb(180, 180, 180)))
                    g.FillPolygon(b, connectorLine);
            }

            public int BackAnimation
            {
                get
                {
                    // Uses the same formula as the background alpha in DrawFolder.
                    return Animation > 0 ? 255 - Animation : 255;
                }
            }

            /// <summary>
            /// Positive values mean a highlight fade-in is pending, negative values mean a text
            /// fade-in is pending, and zero means the item has settled.
            /// </summary>
            public int Animation;
            public int TextWidth;
            // DrawFolder
            public int DrawFolder(Graphics g, int x, int y, Font f)
            {
                try
                {
                    // For example, Animation 180 gives a background alpha of 75 with full text,
                    // and -100 gives a full background with text alpha 155.
                    int backAnim = Animation > 0 ? 255 - Animation : 255;
                    int textAnim = Animation < 0 ? 255 + Animation : 255;

                    // Selected comes before hovered, which comes before descendant-of-selected.
                    // Only one background is drawn.
                    if (Owner.SelectedFolder == this)
                    {
                        using (Brush b = new SolidBrush(Color.FromArgb(backAnim, 216, 216, 217)))
                            g.FillRectangle(b, 0, y, Owner.InternalWidth, 18);
                    }
                    else if (Owner.HoveredItem == this)
                    {
                        using (Brush b = new SolidBrush(Color.FromArgb(backAnim, 230, 230, 230)))
                            g.FillRectangle(b, 0, y, Owner.InternalWidth, 18);
                    }
                    else if (SelectedParent)
                    {
                        using (Brush b = new SolidBrush(Color.FromArgb(backAnim, 239, 239, 240)))
                            g.FillRectangle(b, 0, y, Owner.InternalWidth, 18);
                    }

                    // Measured once on first paint and cached, including the x indent, so that it
                    // can be compared directly with InternalWidth.
                    if (TextWidth == 0)
                        TextWidth = (int)g.MeasureString(Display, f).Width + x;

                    g.DrawFadedString(Display, f, new Rectangle(x, y, Owner.InternalWidth - x, 18),
                        Color.FromArgb(textAnim, Owner.ForeColor),
                        Color.Transparent);

                    if (Items.Count > 0)
                    {
                        // The arrow sits in the indentation 10 pixels left of the text, the same
                        // area that the hit test reports as SideArrow.
                        if (Open)
                            DrawOpenArrow(g, x - 10, y + 6);
                        else
                            DrawClosedArrow(g, x - 10, y + 4);
                    }

                    // Rows advance by 20 pixels while the fill is 18 high, which leaves a 2-pixel
                    // gap between highlighted rows.
                    y += 20;

                    // Children are drawn only when the branch is open, each level indented 20
                    // pixels more, matching SetItemsRect.
                    if (Open)
                        for (int i = 0; i < Items.Count; i++)
                            y = Items[i].DrawFolder(g, x + 20, y, f);
                }
                catch { }

                return y;
            }

            // FillSubFolders
            public void FillSubFolders()
            {
                if (!HtmlFolder)
                {
                    // Only the top level is listed here, and the recursive call below goes deeper.
                    string[] Dirs = Directory.GetDirectories(Folder, "*", SearchOption.TopDirectoryOnly);
                    foreach (string s in Dirs)
                    {
                        // Hidden directories and their subtrees are left out.
                        if ((new DirectoryInfo(s).Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                        {
                            FolderItem i = new FolderItem(s, Owner, this, false);
                            Items.Add(i);
                            // A subfolder that can't be read is listed with no subfolders.
                            try { i.FillSubFolders(); }
                            catch (UnauthorizedAccessException) { }
                        }
                    }
                }
            }
        }
    }
}
