/*
 * Hosts tab pages in a fill-docked panel under a strip of caption labels, with a right-aligned
 * command menu beside the strip and an adjustable spacer below it. Adding a page to Items docks it
 * into the page area and rebuilds every header label, tagging each label with its page; the first
 * page added becomes selected. Clicking a label goes through SelectedPage to SelectedPageIndex,
 * which shows only the chosen page, moves the header highlight and raises the changing and changed
 * events. Caption edits on a page flow back through the collection to refresh the matching label.
 */
namespace ZuneFramework.Forms
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Windows.Forms;

    [System.ComponentModel.Designer("ZuneFramework.Forms.ZuneTabControlDesigner", typeof(IDesigner))]
    public class ZuneTabControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Created in the constructor before InitializeComponent and not reassigned anywhere in
        /// this class.
        /// </summary>
        private MetroTabPagesCollection items;
        public event TabPageChanging OnTabPageChanging;
        public event TabPageChanged OnTabPageChanged;

        [Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
        public System.Windows.Forms.Panel WorkingArea
        {
            get { return this.tabPanel; }
        }

        [Category("Data"), Description("Control pages"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MetroTabPagesCollection Items
        {
            get { return this.items; }
        }

        [Category("Data")]
        public int PaddingPanelHeight
        {
            get { return this.paddingPanel.Height; }
            set { this.paddingPanel.Height = value; }
        }

        public ZuneMenuPanel CommandPanel
        {
            get { return this.rightCommandMenu; }
        }

        /// <summary>
        /// Called by the collection when a page raises its caption-change event; it finds the
        /// header label by reference through its Tag and stops at the first match, so a page with
        /// no label changes nothing.
        /// </summary>
        public void PageCaptionChange(ZuneTabPage page)
        {
            foreach (ZuneFramework.Forms.ZuneMenuPanel.LabelInfo item in this.tabPagesHeader.Items)
            {
                if (item.Tag == page)
                {
                    item.Caption = page.Caption;
                    this.tabPagesHeader.Invalidate();
                    break;
                }
            }
        }

        /// <summary>
        /// Adds the page to the hosting panel, not to Items; the collection calls this after
        /// storing the page, so the header rebuild below already includes it.
        /// </summary>
        public void AddPageInternal(ZuneTabPage page)
        {
            this.tabPanel.Controls.Add(page);
            page.Dock = System.Windows.Forms.DockStyle.Fill;
            AddPageHeader(page);
        }

        public int TabStripeHeight
        {
            get { return this.tabPagesHeader.Height; }
        }

        /// <summary>
        /// The point is in this control's coordinates, which match the header's because the header
        /// and its container both sit at the origin; the result is true only inside the strip
        /// height and over a label found at that X.
        /// </summary>
        public bool IsPointOnLabels(System.Drawing.Point pt)
        {
            return pt.Y < tabPagesHeader.Height && tabPagesHeader.ItemFromPoint(pt.X) != null;
        }

        /// <summary>
        /// The page argument is not used: each call clears all labels and re-adds one per item in
        /// collection order, with the page as tag and its position as the third argument, so labels
        /// stay in step after an insert at any index.
        /// </summary>
        public void AddPageHeader(ZuneTabPage page)
        {
            this.tabPagesHeader.Items.Clear();
            for (int i = 0; i < this.items.Count; i++)
            {
                this.tabPagesHeader.AddItem(this.items[i].Caption, this.items[i], i);
            }
        }

        public delegate void TabPageChanged(object sender, int index, ZuneTabPage page);
        public delegate void TabPageChanging(object sender, int index, ZuneTabPage page);

        public class MetroTabPagesCollection : Collection<ZuneTabPage>
        {
            public ZuneTabControl Owner;

            public MetroTabPagesCollection(ZuneTabControl owner)
            {
                this.Owner = owner;
            }

            protected override void InsertItem(int index, ZuneTabPage item)
            {
                // A page without a caption is named from its 1-based insert position, for example
                // index 2 gives "Tab page 3".
                if (item.Caption == null)
                {
                    item.Caption = "Tab page " + (index + 1);
                }

                base.InsertItem(index, item);
                Owner.AddPageInternal(item);

                // Only the first page triggers automatic selection; later inserts leave the
                // selected index as it is.
                if (Count == 1)
                {
                    Owner.SelectedPageIndex = 0;
                }

                // Links the page's caption changes to its header label through PageCaptionChange.
                item.OnCaptionChange += new ZuneTabPage.CaptionChange(this.item_OnCaptionChange);
            }

            private void item_OnCaptionChange(object sender, string text)
            {
                Owner.PageCaptionChange(sender as ZuneTabPage);
            }
        }
        /// <summary>
        /// -1 means no page is selected, which holds until a page is added or an index is set.
        /// </summary>
        private int selectedPageIndex = -1;
        public ZuneTabControl()
        {
            items = new MetroTabPagesCollection(this);
            this.InitializeComponent();
            if (items.Count > 0)
            {
                SelectedPageIndex = 0;
            }
            DoubleBuffered = true;
        }

        [Category("Data"), Description("Selected Item index")]
        public int SelectedPageIndex
        {
            get { return selectedPageIndex; }
            // The order is fixed: every page's visibility is switched first, then
            // OnTabPageChanging gets the old index and page, then the index and header highlight
            // change, then OnTabPageChanged gets the new ones. Each event fires only when its
            // index lies in 0..Count-1, so setting -1 or an out-of-range value hides all pages and
            // raises no changed event. Setting the current index again still raises both events.
            set
            {
                if (items != null && items.Count > 0)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        items[i].Visible = i == value;
                    }
                }

                if (OnTabPageChanging != null && selectedPageIndex >= 0 && selectedPageIndex < items.Count)
                {
                    OnTabPageChanging(this, selectedPageIndex, items[selectedPageIndex]);
                }

                selectedPageIndex = value;
                tabPagesHeader.SelectedItemIndex = value;

                if (OnTabPageChanged != null && selectedPageIndex >= 0 && selectedPageIndex < items.Count)
                {
                    OnTabPageChanged(this, selectedPageIndex, items[selectedPageIndex]);
                }
            }
        }

        [Category("Data"), Description("Selected items")]
        public ZuneTabPage SelectedPage
        {
            get
            {
                if (SelectedPageIndex >= 0 && SelectedPageIndex < this.items.Count)
                {
                    return this.items[this.SelectedPageIndex];
                }

                return null;
            }
            // Pages are matched by reference; null or a page not in Items leaves the selection
            // unchanged.
            set
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] == value)
                    {
                        SelectedPageIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// When called from another thread it re-runs itself on the UI thread through Invoke; it
        /// changes only the direct child controls of each page, not controls nested inside them.
        /// </summary>
        public void EnableAllPagesChilds(bool bEnable)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => {
                        this.EnableAllPagesChilds(bEnable);
                    }));
                    return;
                }

                foreach (ZuneTabPage item in this.Items)
                {
                    foreach (System.Windows.Forms.Control c in item.Controls)
                    {
                        c.Enabled = bEnable;
                    }
                }
            }
            catch
            {
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The dashed outline is drawn only in the designer, so the control's bounds show while
            // a form is laid out.
            if (this.DesignMode)
            {
                using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.LightGray))
                {
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    e.Graphics.DrawRectangle(pen, new System.Drawing.Rectangle(2, 2, this.Width - 4, this.Height - 4));
                }
            }
        }

        /// <summary>
        /// Each label's Tag holds its page, set in AddPageHeader, so selection goes through the
        /// page lookup.
        /// </summary>
        private void tabPagesHeader_OnItemClick(object sender, ZuneFramework.Forms.ZuneMenuPanel.LabelInfo item)
        {
            this.SelectedPage = item.Tag as ZuneTabPage;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private ZuneMenuPanel tabPagesHeader;
        private System.Windows.Forms.Panel tabPanel;
        private System.Windows.Forms.Panel panel1;
        private ZuneMenuPanel rightCommandMenu;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel paddingPanel;

        /// <summary>
        /// Docking follows the reverse of the last three Controls.Add calls: panel1, the 35-pixel
        /// label and command strip, docks at the top first, paddingPanel, 30 pixels high and
        /// exposed as PaddingPanelHeight, docks below it, and tabPanel fills the rest, which is why
        /// it starts at Y 65.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabPagesHeader = new ZuneFramework.Forms.ZuneMenuPanel();
            this.rightCommandMenu = new ZuneFramework.Forms.ZuneMenuPanel();
            this.paddingPanel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPanel
            // 
            this.tabPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPanel.Font = new System.Drawing.Font("Segoe UI Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPanel.Location = new System.Drawing.Point(0, 65);
            this.tabPanel.Name = "tabPanel";
            this.tabPanel.Size = new System.Drawing.Size(759, 362);
            this.tabPanel.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tabPagesHeader);
            this.panel1.Controls.Add(this.rightCommandMenu);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(759, 35);
            this.panel1.TabIndex = 2;
            // 
            // tabPagesHeader
            // 
            this.tabPagesHeader.BackColor = System.Drawing.Color.Transparent;
            this.tabPagesHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPagesHeader.Font = new System.Drawing.Font("Segoe UI Light", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPagesHeader.ItemColor = System.Drawing.Color.DarkGray;
            this.tabPagesHeader.ItemDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(58)))), ((int)(((byte)(61)))));
            this.tabPagesHeader.ItemLightColor = System.Drawing.Color.LightGray;
            this.tabPagesHeader.ItemsAlignment = ZuneFramework.Forms.ZuneMenuPanel.Alignment.Left;
            this.tabPagesHeader.Location = new System.Drawing.Point(0, 0);
            this.tabPagesHeader.Margin = new System.Windows.Forms.Padding(5);
            this.tabPagesHeader.Name = "tabPagesHeader";
            this.tabPagesHeader.SelectedItem = null;
            this.tabPagesHeader.SelectedItemIndex = -1;
            this.tabPagesHeader.SelectionMode = ZuneFramework.Forms.ZuneMenuPanel.SelectMode.SelectItem;
            this.tabPagesHeader.Size = new System.Drawing.Size(240, 35);
            this.tabPagesHeader.TabIndex = 0;
            this.tabPagesHeader.OnItemClick += new ZuneFramework.Forms.ZuneMenuPanel.ItemClick(this.tabPagesHeader_OnItemClick);
            // 
            // rightCommandMenu
            // 
            this.rightCommandMenu.BackColor = System.Drawing.Color.Transparent;
            this.rightCommandMenu.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightCommandMenu.Font = new System.Drawing.Font("Segoe UI Light", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rightCommandMenu.ItemColor = System.Drawing.Color.DarkGray;
            this.rightCommandMenu.ItemDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(58)))), ((int)(((byte)(61)))));
            this.rightCommandMenu.ItemLightColor = System.Drawing.Color.LightGray;
            this.rightCommandMenu.ItemsAlignment = ZuneFramework.Forms.ZuneMenuPanel.Alignment.Right;
            this.rightCommandMenu.Location = new System.Drawing.Point(240, 0);
            this.rightCommandMenu.Margin = new System.Windows.Forms.Padding(7);
            this.rightCommandMenu.Name = "rightCommandMenu";
            this.rightCommandMenu.SelectedItem = null;
            this.rightCommandMenu.SelectedItemIndex = -1;
            this.rightCommandMenu.SelectionMode = ZuneFramework.Forms.ZuneMenuPanel.SelectMode.ClickItem;
            this.rightCommandMenu.Size = new System.Drawing.Size(519, 35);
            this.rightCommandMenu.TabIndex = 1;
            // 
            // paddingPanel
            // 
            this.paddingPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.paddingPanel.Location = new System.Drawing.Point(0, 35);
            this.paddingPanel.Name = "paddingPanel";
            this.paddingPanel.Size = new System.Drawing.Size(759, 30);
            this.paddingPanel.TabIndex = 3;
            // 
            // ZuneTabControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tabPanel);
            this.Controls.Add(this.paddingPanel);
            this.Controls.Add(this.panel1);
            this.Name = "ZuneTabControl";
            this.Size = new System.Drawing.Size(759, 427);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
