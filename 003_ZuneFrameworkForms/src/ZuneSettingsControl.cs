/*
 * Builds a settings screen from a split container: the left panel holds a list box of page
 * headers, and the right panel, exposed as WorkingArea, holds the pages. The nested
 * SettingPagesCollection keeps both sides in step, so inserting, removing or replacing a page
 * updates the right panel and the list box together. Selection takes effect only through
 * SelectedPageIndex, which shows the chosen page, hides the others, syncs the list box and raises
 * the changing and changed events. A caption handler attached to each inserted page reaches
 * PageCaptionChange, which repaints the headers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace ZuneFramework.Forms
{
    [Designer(typeof(ZuneSettingsControlDesigner))]
    public partial class ZuneSettingsControl : UserControl
    {
        public delegate void SettingPageChanged(object sender, int index, ZuneSettingPage page);
        public delegate void SettingPageChanging(object sender, int index, ZuneSettingPage page);


        public event SettingPageChanging OnSettingPageChanging;
        public event SettingPageChanged OnSettingPageChanged;

        /// <summary>
        /// -1 means no page is selected.
        /// </summary>
        private int selectedPageIndex = -1;

        [Browsable(false)]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Panel WorkingArea
        {
            // Pages are hosted in Panel2, while the header list box sits in Panel1.
            get
            {
                return this.splitContainer1.Panel2;
            }
        }

        [Category("Data")]
        [Description("Control pages")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SettingPagesCollection Items
        {
            get
            {
                return items;
            }
        }

        [Category("Data")]
        [Description("Selected Item index")]
        public int SelectedPageIndex
        {
            get
            {
                return selectedPageIndex;
            }
            set
            {
                // A value outside 0..Count-1, such as -1, hides every page; the value is stored
                // without a range check.
                if ((items != null) && (items.Count > 0))
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        items[i].Visible = i == value;
                    }
                }
                // Changing receives the old index and page before the field moves; changed
                // receives the new ones afterwards. With three pages, going from 0 to 2 raises
                // changing with page 0 and changed with page 2.
                if ((this.OnSettingPageChanging != null) && (selectedPageIndex >= 0) && (selectedPageIndex < items.Count))
                    OnSettingPageChanging(this, selectedPageIndex, items[selectedPageIndex]);
                selectedPageIndex = value;
                this.zuneSettingListBox1.SelectedPageIndex = value;
                if ((this.OnSettingPageChanged != null) && (selectedPageIndex >= 0) && (selectedPageIndex < items.Count))
                    OnSettingPageChanged(this, selectedPageIndex, items[selectedPageIndex]);
            }
        }

        [Category("Data")]
        [Description("Selected items")]
        public ZuneSettingPage SelectedPage
        {
            // Yields null whenever the stored index is out of range, including -1.
            get
            {
                if ((SelectedPageIndex >= 0) && (SelectedPageIndex < items.Count))
                    return items[SelectedPageIndex];
                return null;
            }
            set
            {
                // The match is by reference; a page not in the collection leaves the selection
                // unchanged.
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] == value)
                    {
                        this.SelectedPageIndex = i;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The page argument is not used; the whole header list is invalidated so that the new
        /// caption is drawn.
        /// </summary>
        public void PageCaptionChange(ZuneSettingPage page)
        {
            zuneSettingListBox1.Invalidate();
        }


        private void AddPageInternal(ZuneSettingPage page)
        {

            // Docking fills Panel2, so all pages overlap, and the Visible flags set by
            // SelectedPageIndex decide which one shows.
            this.WorkingArea.Controls.Add(page);
            page.Dock = DockStyle.Fill;
            AddPageHeader(page);
        }

        public bool IsPointOnLabels(Point pt)
        {
            // The band is 10 pixels wider than the left panel; with the designer's splitter
            // distance of 260, any x below 270 counts as on the labels.
            if (pt.X < (SplitterDistance + 10))
                return true;
            return false;
        }


        public void AddPageHeader(ZuneSettingPage page)
        {
            // Headers are compared by reference, so adding the same page twice gives one list
            // entry.
            foreach (ZuneSettingPage item in this.zuneSettingListBox1.Items)
            {
                if (item == page)
                    return;
            }
            this.zuneSettingListBox1.Items.Add(page);
        }

        public class SettingPagesCollection : Collection<ZuneSettingPage>, IDisposable
        {
            public ZuneSettingsControl Owner;

            public void Dispose()
            {
                if (Owner != null)
                {
                    Owner.Dispose();
                    Owner = null;
                }
            }


            public SettingPagesCollection(ZuneSettingsControl owner)
            {
                Owner = owner;
            }

            protected override void InsertItem(int index, ZuneSettingPage item)
            {
                // A missing caption is numbered from the insert position, so index 0 becomes "Tab
                // page 1".
                if (item.Caption == null)
                    item.Caption = "Tab page " + (index + 1).ToString();
                base.InsertItem(index, item);
                Owner.AddPageInternal(item);
                // The first page added is selected automatically, which makes it visible and
                // highlights its header.
                if (Count == 1)
                    Owner.SelectedPageIndex = 0;

                item.OnCaptionChange += new ZuneSettingPage.CaptionChange(item_OnCaptionChange);
            }

            /// <summary>
            /// A page taken out leaves the panel and the list box as well, and a replacement takes
            /// its place in both.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                Owner.WorkingArea.Controls.Remove(this[index]);
                Owner.zuneSettingListBox1.Items.Remove(this[index]);
                base.RemoveItem(index);
            }

            /// <summary>
            /// The new page takes the old header's position in the list box instead of being
            /// appended.
            /// </summary>
            protected override void SetItem(int index, ZuneSettingPage item)
            {
                Owner.WorkingArea.Controls.Remove(this[index]);
                Owner.zuneSettingListBox1.Items[Owner.zuneSettingListBox1.Items.IndexOf(this[index])] = item;
                base.SetItem(index, item);
                Owner.WorkingArea.Controls.Add(item);
                item.Dock = DockStyle.Fill;
                item.OnCaptionChange += new ZuneSettingPage.CaptionChange(item_OnCaptionChange);
                // Assigning the index to itself reapplies visibility, so the new page shows or
                // hides to match the current selection and the events fire again.
                Owner.SelectedPageIndex = Owner.SelectedPageIndex;
            }

            void item_OnCaptionChange(object sender, string text)
            {
                Owner.PageCaptionChange(sender as ZuneSettingPage);
            }

        }

        public ZuneSettingsControl()
        {
            // The collection is created before anything can insert pages, because InsertItem and
            // SelectedPageIndex both reach through it.
            items = new SettingPagesCollection(this);
            InitializeComponent();
            if (items.Count > 0)
                SelectedPageIndex = 0;
            this.DoubleBuffered = true;
        }


     
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.DesignMode)
            {
                // At design time a one-pixel border marks the control's bounds; the -1 keeps the
                // right and bottom edges inside the client area.
                e.Graphics.DrawRectangle(Pens.LightGray, 0, 0, this.Width - 1, this.Height - 1);
            }

            base.OnPaint(e);
        }

        public int SplitterDistance 
        {
            get
            {
                return splitContainer1.SplitterDistance;
            }
            set
            {
                this.splitContainer1.SplitterDistance = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (items != null)
                {
                    // The collection is emptied and the field cleared, so later use of Items
                    // returns null.
                    items.Clear();
                    items = null;
                }
            }
            base.Dispose(disposing);
        }

        private SettingPagesCollection items;
      
    }
}
