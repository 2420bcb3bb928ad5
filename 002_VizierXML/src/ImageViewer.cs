namespace Vizier_XML
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Drawing.Imaging;

    public partial class ImageViewer : UserControl
    {
        public delegate void ImageNextEvent(object sender, bool Previous);
        public event ImageNextEvent ImageNext;

        private Image bmp;
        /// <summary>
        /// When Locked is true, wheel zoom and panning are ignored, but arrow keys still raise
        /// ImageNext.
        /// </summary>
        public bool Locked = false;

        private PointF origin = new PointF(0, 0);
        private float zoom = 1.0f;
        public float Zoom { get { return zoom; } set { zoom = value; this.Invalidate(); } }

        private bool bPanning = false;
        private Point panningLast = new Point();

        public ImageViewer()
        {
            InitializeComponent();
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }

        public Image Image
        {
            get { return bmp; }
            // The previous image is not disposed here. Dispose releases only the image assigned
            // last.
            set
            {
                bmp = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// This returns a new 8bpp indexed bitmap with a 256-step gray palette, and the caller owns
        /// it. The source may be 8bpp indexed, 24bpp RGB, 32bpp ARGB or 32bpp RGB. Any other format
        /// throws InvalidOperationException.
        /// </summary>
        public static unsafe Bitmap ColorToGrayscale(Bitmap bmp)
        {
            int w = bmp.Width;
            int h = bmp.Height;
            PixelFormat pfDest = PixelFormat.Format8bppIndexed;
            ColorPalette sPal;
            Bitmap rBmp = new Bitmap(w, h, PixelFormat.Format8bppIndexed);
            sPal = rBmp.Palette;
            for (int i = 0; i < 256; i++)
            {
                sPal.Entries[i] = Color.FromArgb(255, i, i, i);
            }
            rBmp.Palette = sPal;

            //the RGB values for every pixel and check for the source pixel format (if the source already is indexed, we don't have to do all the color conversion stuff)
            PixelFormat pfSrc = bmp.PixelFormat;
            if (pfSrc == PixelFormat.Format8bppIndexed)          //our work is already done -> just clone the image
            {
                // The clone keeps the source's index values, so each one is replaced by the
                // luminance of its source palette colour, which the gray palette reads as that level.
                Color[] srcPal = bmp.Palette.Entries;
                rBmp = (Bitmap)bmp.Clone();
                rBmp.Palette = sPal;
                BitmapData bdIdx = rBmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, pfSrc);
                byte* pIdx = (byte*)bdIdx.Scan0.ToPointer();
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        Color c = srcPal[pIdx[y * bdIdx.Stride + x]];
                        pIdx[y * bdIdx.Stride + x] = (byte)(c.R * 0.299f + c.G * 0.587f + c.B * 0.114f);
                    }
                rBmp.UnlockBits(bdIdx);
                return rBmp;
            }

            int bppSrc;
            switch (pfSrc)
            {
                case PixelFormat.Format24bppRgb: bppSrc = 3; break;
                case PixelFormat.Format32bppArgb: bppSrc = 4; break;
                case PixelFormat.Format32bppRgb: bppSrc = 4; break;
                default: throw new InvalidOperationException("Image format not supported");
            }

            BitmapData bdSrc = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, pfSrc);      //lock source bitmap in memory
            BitmapData bdDst = rBmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, pfDest);   //lock destination bitmap in memory

            // Rows can be padded, so each row starts at y × stride, not y × width. For example, an
            // 8bpp row 3 pixels wide has a stride of 4.
            int strideSrc = bdSrc.Stride;                 //byte-length of one source image line
            int strideDst = bdDst.Stride;                 //byte-length of one destination image line

            byte* pSrc = (byte*)bdSrc.Scan0.ToPointer();       //source pointer
            byte* pDst = (byte*)bdDst.Scan0.ToPointer();       //destination pointer

            if (bppSrc == 3 || pfSrc == PixelFormat.Format32bppRgb)             //source bitmap has no alpha channel
            {
                // GDI+ stores pixels as B, G, R, so offset 2 is red. The byte cast truncates, so
                // pure red gives 255 × 0.299 = 76.2, stored as 76.
                for (int y = 0; y < h; y++)
                    for (int x = 0, xs = 0; x < w; x++, xs += bppSrc)
                        //formula for grayscale: greyscale value is a weighted sum of the three color channels
                        // ( greyscale = r * 0.299 + g * 0.587 + b * 0.114 )
                        // alpha channel is dropped during convertion
                        pDst[y * strideDst + x] = (byte)(pSrc[y * strideSrc + xs + 2] * 0.299f + pSrc[y * strideSrc + xs + 1] * 0.587f + pSrc[y * strideSrc + xs + 0] * 0.114f);
            }
            else                         //source bitmap has alpha channel
            {
                for (int y = 0; y < h; y++)
                    for (int x = 0, xs = 0; x < w; x++, xs += 4)
                        //if the image has an alpha channel, then compute greyscale ccolor of a pixel depending on its alpha value
                        pDst[y * strideDst + x] = (byte)((pSrc[y * strideSrc + xs + 3] / 255f) * (pSrc[y * strideSrc + xs + 2] * 0.299f + pSrc[y * strideSrc + xs + 1] * 0.587f + pSrc[y * strideSrc + xs + 0] * 0.114f));
                //for a completely transparent pixel, the alpha value is 0 -> (0 / 255 = 0) * greyscale value = 0 -> pixel is completely black
                //for a completely opaque pixel, the alpha value is 255 -> (255 / 255 = 1) * greyscale value = greyscale value -> pixel keeps its greyscale value
                //for all other pixels, the alpha coefficient makes it darker or lighter depending on its alpha value - smooth drawing can keep its effect this way
            }
            bmp.UnlockBits(bdSrc);
            rBmp.UnlockBits(bdDst);
            return rBmp;
        }

        private bool Panning
        {
            get { return bPanning; }
            set { if (value == true) { this.bPanning = value; this.Cursor = Cursors.Hand; } else { this.bPanning = value; this.Cursor = Cursors.Default; } }
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Taking focus on enter lets wheel and key events reach this control without a click.
            this.Focus();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (this.Locked) return;
            if (this.Image == null) return;
            // The step is 1.25 up and 0.75 down, and these are not inverses. One notch in and one
            // out leaves the zoom at 0.9375.
            float newZoom = e.Delta > 0 ? this.Zoom * 1.25f : this.Zoom * 0.75f;
            // If the new zoom would make the image fit inside the control in both directions, pan
            // is reset. Zoom then fits a fixed 1920×1163 area, not the image size. For example, a
            // 960×600 control gives min(0.5, 0.516) = 0.5.
            if (this.Image != null && (this.Image.Width * newZoom) < this.Width && (this.Image.Height * newZoom) < this.Height)
            {
                this.origin = new PointF(0, 0);
                this.Zoom = Math.Min(this.Width / 1920f, this.Height / 1163f);
                this.Invalidate();
                return;
            }
            // origin is in image pixels. The image point under the cursor is kept fixed. With
            // origin 0, zoom 1, cursor x 100 and new zoom 1.25: rel is 100, new is 80, and
            // origin.X becomes 20. (100 − 20) × 1.25 = 100.
            float relX = (this.origin.X + e.Location.X / this.Zoom);
            float relY = (this.origin.Y + e.Location.Y / this.Zoom);

            float newX = e.Location.X / newZoom;
            float newY = e.Location.Y / newZoom;

            this.origin.X = relX - newX;
            this.origin.Y = relY - newY;

            // Pan is clamped only at the left and top edge.
            if ((origin.X) < 0) origin.X = 0;
            if ((origin.Y) < 0) origin.Y = 0;

            this.Zoom = newZoom;

            base.OnMouseWheel(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!this.Locked)
            {
                this.Panning = true;
                this.panningLast = e.Location;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.Panning = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.Panning = false;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.Image != null && this.Panning && !this.Locked)
            {
                // Mouse movement is divided by zoom to turn screen pixels into image pixels.
                // Dragging right moves the origin left.
                float xDifference = this.panningLast.X - e.Location.X;
                float yDifference = this.panningLast.Y - e.Location.Y;

                float newX = this.origin.X + xDifference / this.Zoom;
                float newY = this.origin.Y + yDifference / this.Zoom;

                float maxWidth = this.Image.Width - this.Width / this.Zoom;
                float maxHeight = this.Image.Height - this.Height / this.Zoom;

                if (newX > maxWidth) newX = maxWidth;
                if (newY > maxHeight) newY = maxHeight;
                if (newX < 0) newX = 0;
                if (newY < 0) newY = 0;

                this.origin.X = newX;
                this.origin.Y = newY;

                this.Invalidate();
                // The last point is updated after each move, so each difference is measured from
                // the previous event, not from the mouse-down.
                this.panningLast = e.Location;

            }
            base.OnMouseMove(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Right and Down request the next image. Left and Up request the previous one.
            if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Down)
            {
                if (this.ImageNext != null)
                    this.ImageNext(this, false);
            }
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Up)
            {
                if (this.ImageNext != null)
                    this.ImageNext(this, true);
            }
            base.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.bmp != null)
            {
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                e.Graphics.DrawImage(bmp, -origin.X * zoom, -origin.Y * zoom, bmp.Width * this.Zoom, bmp.Height * this.Zoom);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            this.origin = new PointF(0, 0);
            // Every resize drops the pan and zoom and fits the same 1920×1163 area.
            this.Zoom = Math.Min(this.Width / 1920f, this.Height / 1163f);
            base.OnResize(e);
        }

        /// <summary>
        /// This shrinks only, keeping the aspect ratio, and integer division truncates. For
        /// example, 4000×3000 into 1920×1080 goes to 1920×1440, then to 1440×1080.
        /// </summary>
        public static Size ScaleImageEx(int w, int h, int mw, int mh)
        {
            if (w <= mw && h <= mh)
            {
                return new Size(w, h);
            }
            int max_width = mw;
            int max_height = mh;
            int width = w;
            int height = h;
            //calcolo il nuovo ingombro in caso superi il massimo previsto per la larghezza.
            if (width > max_width)
            {
                width = max_width;
                height = (h * width) / w;
            }
            //calcolo il nuovo ingombro in caso superi il massimo previsto per l'altezza.
            if (height > max_height)
            {
                height = max_height;
                width = (w * height) / h;
            }

            return new Size(width, height);
        }
        /// <summary>
        /// There is no early return, but a size that already fits passes through unchanged.
        /// </summary>
        public static SizeF ScaleImageEx(float w, float h, float mw, float mh)
        {
            float max_width = mw;
            float max_height = mh;
            float width = w;
            float height = h;
            //calcolo il nuovo ingombro in caso superi il massimo previsto per la larghezza.
            if (width > max_width)
            {
                width = max_width;
                height = (h * width) / w;
            }
            //calcolo il nuovo ingombro in caso superi il massimo previsto per l'altezza.
            if (height > max_height)
            {
                height = max_height;
                width = (w * height) / h;
            }

            return new SizeF(width, height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (bmp != null)
                {
                    bmp.Dispose();
                    bmp = null;
                }

            }
            base.Dispose(disposing);
        }
    }
}
