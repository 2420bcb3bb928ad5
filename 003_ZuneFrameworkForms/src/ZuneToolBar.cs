/*
 * Draws a horizontal row of image buttons whose pictures come from a shared ImageList, looked up
 * by each item's indices, and reports clicks on them. Items join through InfoCollection, which
 * sets their owner so that later property changes on an item repaint the toolbar. Painting, hover
 * tracking and click hit-testing each walk the visible items left to right from X 0, advancing by
 * image width plus an 8-pixel gap; the hit tests count only items that have a default image.
 * HoverIndex, set by mouse movement and cleared when the pointer leaves, picks which item is drawn
 * in its highlighted form.
 */
namespace ZuneFramework.Forms
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [DefaultEvent("OnItemClick")]
    public class ZuneToolBar : Control
    {
        public delegate void ItemClick(object sender, ZuneToolBarItem item);
        public event ItemClick OnItemClick;

        /// <summary>
        /// An item holds only indices into its owner's ImageList, plus a command id and a caption;
        /// its images are null until it belongs to a toolbar whose ImageList covers the index.
        /// </summary>
        public class ZuneToolBarItem : IDisposable
        {
            public ZuneToolBar Owner;
            /// <summary>
            /// -1 means no image; any index outside the ImageList makes HasDefaultImage false
            /// rather than throwing.
            /// </summary>
            private int itemIndex = -1;
            private int itemHoverIndex = -1;
            /// <summary>
            /// Ids need not be unique; HideItem and ShowItem act on every item that carries the id.
            /// </summary>
            private int cmdId = -1;
            private string caption = "";
            private bool visible = true;

            public ZuneToolBarItem() { }

            public Image DefaultImage
            {
                get
                {
                    if (HasDefaultImage)
                    {
                        return Owner.Images.Images[itemIndex];
                    }
                    return null;
                }
            }

            public Image HoverImage
            {
                get
                {
                    if (HasHoverImage)
                    {
                        return Owner.Images.Images[itemHoverIndex];
                    }
                    return null;
                }
            }

            public bool HasDefaultImage
            {
                get
                {
                    return Owner != null && Owner.Images != null && itemIndex >= 0 && itemIndex < Owner.Images.Images.Count;
                }
            }

            public bool HasHoverImage
            {
                get
                {
                    return Owner != null && Owner.Images != null && itemHoverIndex >= 0 && itemHoverIndex < Owner.Images.Images.Count;
                }
            }

            public bool Visible
            {
                get { return visible; }
                // The setters in this class repaint the owner only when the value changes and the
                // item is attached to a toolbar.
                set { if (visible != value) { visible = value; if (Owner != null) Owner.Invalidate(); } }
            }

            public int Id { get { return cmdId; } set { cmdId = value; } }
            public string Caption
            {
                get { return caption; }
                set { if (caption != value) { caption = value; if (Owner != null) { Owner.Invalidate(); } } }
            }

            public int ItemIndex { get { return itemIndex; } set { if (itemIndex != value) { itemIndex = value; if (Owner != null) { Owner.Invalidate(); } } } }
            public int ItemHoverIndex { get { return itemHoverIndex; } set { if (itemHoverIndex != value) { itemHoverIndex = value; if (Owner != null) { Owner.Invalidate(); } } } }

            /// <summary>
            /// Detaches the item from its toolbar only; the images stay in the ImageList.
            /// </summary>
            public void Dispose()
            {
                if (Owner != null)
                {
                    Owner = null;
                }
            }
        }

        /// <summary>
        /// Inserted and replacing items get this toolbar as owner before they are stored, so their
        /// image getters can reach Images at once, and each change repaints the toolbar.
        /// </summary>
        public class InfoCollection : Collection<ZuneToolBarItem>
        {
            private ZuneToolBar Owner;
            public InfoCollection(ZuneToolBar owner) { Owner = owner; }

            protected override void InsertItem(int index, ZuneToolBarItem item)
            {
                item.Owner = Owner;
                base.InsertItem(index, item);
                if (Owner != null)
                {
                    Owner.Invalidate();
                }
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                if (Owner != null)
                {
                    Owner.Invalidate();
                }
            }

            protected override void SetItem(int index, ZuneToolBarItem item)
            {
                item.Owner = Owner;
                base.SetItem(index, item);
                if (Owner != null)
                {
                    Owner.Invalidate();
                }
            }
        }

        private InfoCollection items;
        /// <summary>
        /// Assigning a new ImageList does not trigger a repaint.
        /// </summary>
        private ImageList images;

        [Category("Data")]
        [Description("Items"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public InfoCollection Items
        {
            get { return items; }
            set { items = value; }
        }

        [Category("Data"), Description("Images")]
        public ImageList Images
        {
            get { return images; }
            set { images = value; }
        }

        public ZuneToolBar()
        {
            items = new InfoCollection(this);
            DoubleBuffered = true;
            BackColor = System.Drawing.Color.White;
            InitializeComponent();
        }

        /// <summary>
        /// The hovered item is drawn with its plain default image and its caption at the left edge
        /// near the bottom; a hovered item with no default image is skipped and takes no space.
        /// Other visible items show their hover-index image when they have one, and otherwise the
        /// default image under a half-transparent white wash with alpha 128, so they look faded.
        /// Example: two unhovered items with only 32-pixel default images are drawn faded at X 0
        /// and X 40, leaving x at 80.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (this.DesignMode)
            {
                pe.Graphics.DrawRectangle(System.Drawing.SystemPens.GrayText, 0, 0, this.Width - 2, this.Height - 2);
            }
            int x = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (HoverIndex == i)
                {
                    if (Items[i].Visible && Items[i].HasDefaultImage)
                    {
                        pe.Graphics.DrawImageUnscaled(Items[i].DefaultImage, x, 0);
                        x += Items[i].DefaultImage.Width + this.itemSeparator;

                        if (!string.IsNullOrEmpty(Items[i].Caption))
                        {
                            pe.Graphics.DrawString(Items[i].Caption, this.Font, SystemBrushes.ControlText, 0, Height - 16);
                        }
                    }
                }
                else
                {
                    if (Items[i].Visible)
                    {
                        if (Items[i].HasHoverImage)
                        {
                            pe.Graphics.DrawImageUnscaled(Items[i].HoverImage, x, 0);
                            x += Items[i].HoverImage.Width + itemSeparator;
                        }
                        else if (Items[i].HasDefaultImage)
                        {
                            pe.Graphics.DrawImageUnscaled(Items[i].DefaultImage, x, 0);
                            using (Brush br = new SolidBrush(Color.FromArgb(128, Color.White)))
                            {
                                Rectangle rc = new Rectangle(x, 0, Items[i].DefaultImage.Width, Items[i].DefaultImage.Height);
                                pe.Graphics.FillRectangle(br, rc);
                            }
                            x += Items[i].DefaultImage.Width + itemSeparator;
                        }
                    }
                }
            }
            base.OnPaint(pe);
        }

        /// <summary>
        /// The hit test uses default-image widths, and a separator gap counts toward the next item.
        /// With 32 px images and a separator of 8, X = 35 is past item 0 (35 ≥ 32) but below 40 +
        /// 32, so it hits item 1. A point past the last item clears HoverIndex.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            int x = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Visible && Items[i].HasDefaultImage)
                {
                    if (e.X < x + Items[i].DefaultImage.Width)
                    {
                        HoverIndex = i;
                        return;
                    }
                    x += Items[i].DefaultImage.Width + itemSeparator;
                }
            }
            HoverIndex = -1;
            // Reached only when the pointer is over no item, because a hit returns early.
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Pixel gap after each drawn image, used by painting and by both hit tests.
        /// </summary>
        private int itemSeparator = 8;
        private int hoverIndex = -1;
        public int HoverIndex
        {
            get { return hoverIndex; }
            // Repaints only when the value changes, so mouse moves within the same item cause no
            // redraw.
            set { if (hoverIndex != value) { hoverIndex = value; Invalidate(); } }
        }

        /// <summary>
        /// Every item with a matching id is hidden; each one already repaints through Visible, and
        /// the final Invalidate also runs when nothing matches.
        /// </summary>
        public void HideItem(int id)
        {
            foreach (ZuneToolBarItem item in Items)
            {
                if (item.Id == id)
                {
                    item.Visible = false;
                }
            }
            Invalidate();
        }

        public void ShowItem(int id)
        {
            foreach (ZuneToolBarItem item in Items)
            {
                if (item.Id == id)
                {
                    item.Visible = true;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Uses the same layout as OnMouseMove, so a click in a separator gap selects the next
        /// item; the first hit raises OnItemClick and returns before base click handling. Only X is
        /// tested, so the click can be at any height inside the control.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            int x = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Visible && Items[i].HasDefaultImage)
                {
                    if (e.X < x + Items[i].DefaultImage.Width)
                    {
                        if (OnItemClick != null)
                        {
                            OnItemClick(this, Items[i]);
                        }
                        return;
                    }
                    x += Items[i].DefaultImage.Width + itemSeparator;
                }
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Clearing the hover index here keeps an item from staying highlighted after the pointer
        /// leaves.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            HoverIndex = -1;
            base.OnMouseLeave(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The assigned ImageList belongs to whoever assigned it, so it is only let go.
                if (images != null)
                {
                    images = null;
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZuneToolBar
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Font = new System.Drawing.Font("Segoe UI Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(58)))), ((int)(((byte)(61)))));
            this.Size = new System.Drawing.Size(300, 50);
            this.ResumeLayout(false);

        }
    }
}
