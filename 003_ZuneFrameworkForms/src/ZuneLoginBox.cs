/*
 * Shows a bitmap and, when a different bitmap is assigned, plays a flip of about one second. In
 * the flip a square is rotated about the vertical axis, projected in perspective and filled first
 * with the old image and then with the new one. Assigning CurrentImage starts a 50 ms timer. Each
 * tick advances the angle field and invalidates the control, and OnPaint reads that angle to
 * either draw the image flat (angle 0) or build the projected quad. The quad's corners go to
 * QuadDistort.DrawBitmap, which maps the texture onto a client-sized scratch FastBitmap line by
 * line and then patches holes by averaging neighbours, with Point3D supplying the rotation and
 * projection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// Custom-painted control whose only animation state is angle; an angle of 0 means idle.
    /// </summary>
    public class ZuneLoginBox : Control
    {
        /// <summary>
        /// Created on the first image change, reused for later ones, and disposed in Dispose.
        /// </summary>
        private Timer wTimer = null;
        private Bitmap currentImage = null;
        /// <summary>
        /// The image being replaced; it is kept only until the flip ends, when wTimer_Tick clears
        /// it.
        /// </summary>
        private Bitmap previousImage = null;
        /// <summary>
        /// Rotation in radians: 0 when idle, otherwise it starts at 0.01 and rises to just past PI.
        /// </summary>
        private double angle;

        private System.ComponentModel.IContainer components;

        public ZuneLoginBox()
        {
            DoubleBuffered = true;
            InitializeComponent();
            // SupportsTransparentBackColor has to be set before BackColor becomes Transparent
            // below, because WinForms rejects a transparent BackColor on a control without that
            // style; the assignment also replaces the white set in InitializeComponent.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);

            BackColor = Color.Transparent;
        }

        public Bitmap CurrentImage
        {
            get
            {
                return currentImage;
            }

            set
            {
                // Reassigning the same bitmap is ignored, so it does not restart the flip; a new
                // bitmap assigned mid-flip restarts at 0.01, and the old current image becomes
                // previousImage.
                if (currentImage != value)
                {
                    if (wTimer == null)
                    {
                        wTimer = new Timer();
                        wTimer.Interval = 50;
                        wTimer.Tick += new EventHandler(wTimer_Tick);
                    }

                    wTimer.Enabled = true;

                    previousImage = currentImage;
                    currentImage = value;

                    // Nonzero so that OnPaint takes the animated path; nothing is invalidated
                    // here, so the first flip frame appears on the first tick.
                    angle = 0.01;
                }
            }
        }

        /// <summary>
        /// Timing: angle starts at 0.01 and gains PI/20 (about 0.157) each 50 ms tick. Tick 19
        /// leaves about 2.994 and tick 20 gives about 3.152 &gt; PI, so the flip lasts about a
        /// second, after which angle returns to 0, the old image is released and the timer stops.
        /// </summary>
        private void wTimer_Tick(object sender, EventArgs e)
        {
            angle += Math.PI / 20.0f;

            if (angle > Math.PI)
            {
                angle = 0;
                previousImage = null;

                (sender as Timer).Enabled = false;
            }

            // Also runs on the final tick, so the flat image is painted once angle is back to 0.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (CurrentImage != null)
            {
                if (angle == 0)
                {
                    // Idle path: the image is drawn at its own size at the top-left, not scaled to
                    // the control.
                    pe.Graphics.DrawImage(CurrentImage, 0, 0, CurrentImage.Width, CurrentImage.Height);
                }
                else
                {
                    float xOffset, yOffset;

                    // Integer division truncates the centre; a 36x36 control gives 18, 18.
                    xOffset = Width / 2;
                    yOffset = Height / 2;

                    Point3D camera = new Point3D(0, 0, 1);
                    // Zoom follows the primary screen width: at 1920 pixels zoom is 1280, and at
                    // angle PI/2 a corner 20 units out lands about 20/1380*1280 ≈ 18.6 pixels from
                    // the centre, so the square spans about 37 pixels.
                    double zoom = Screen.PrimaryScreen.Bounds.Width / 1.5;

                    double hw = 20;
                    // Corners of a 40x40 square in the z = 0 plane, in model order top-left,
                    // top-right, bottom-right, bottom-left (positive Y is up).
                    Point3D[] rect = new Point3D[] 
                    {
                        new Point3D(-hw, hw, 0),
                        new Point3D(hw, hw, 0),
                        new Point3D(hw, -hw, 0),
                        new Point3D(-hw, -hw, 0) 
                    };

                    for (int i = 0; i < rect.Length; i++)
                    {
                        rect[i].Camera = camera;
                        rect[i].Zoom = zoom;
                        rect[i].OffsetX = xOffset;
                        rect[i].OffsetY = yOffset;
                        // RotateY(a) turns a corner (x, y, 0) into (-x sin a, y, x cos a), so the
                        // square is edge-on near 0 and PI and faces the viewer at PI/2.
                        rect[i].RotateY(angle);
                    }

                    // Nothing is drawn in a frame where both top corners project to the same pixel
                    // column.
                    if (rect[0].Point.X != rect[1].Point.X)
                    {
                        // While painting, angle lies between 0.01 and PI, so this picks the
                        // previous image before PI/2 and the current image from PI/2 on.
                        Bitmap img = angle < Math.PI / 2 || angle > Math.PI * 3.0f / 2.0f ? previousImage : currentImage;

                        if (img != null)
                        {
                            FastBitmap from = new FastBitmap(img);
                            // The canvas matches the client area, so DrawBitmap can write at the
                            // projected control coordinates directly.
                            FastBitmap canvasBitmap = new FastBitmap(ClientSize);

                            // Point2D divides by the negative Z - 1380, so rect[0] projects left
                            // of rect[1] for every angle in (0, PI). Before PI/2 the two are
                            // passed swapped, which maps the previous image mirrored left to
                            // right; after that they are passed in screen order.
                            if (angle < Math.PI / 2)
                            {
                                QuadDistort.DrawBitmap(from, rect[1].Point, rect[0].Point, rect[3].Point, rect[2].Point, canvasBitmap);
                            }
                            else
                            {
                                QuadDistort.DrawBitmap(from, rect[0].Point, rect[1].Point, rect[2].Point, rect[3].Point, canvasBitmap);
                            }

                            using (Image shown = canvasBitmap)
                                pe.Graphics.DrawImageUnscaled(shown, Point.Empty);
                        }
                    }
                }
            }

            base.OnPaint(pe);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (wTimer != null)
                {
                    wTimer.Dispose();
                    wTimer = null;
                }

                // The bitmaps are only dereferenced, not disposed, so whoever assigned them keeps
                // ownership.
                if (currentImage != null)
                {
                    currentImage = null;
                }

                if (previousImage != null)
                {
                    previousImage = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Design-time defaults: a 36x36 size and a white BackColor, which the constructor then
        /// replaces with Transparent.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.BackColor = Color.White;
            this.Size = new System.Drawing.Size(36, 36);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Mutable 3D point that carries its own zoom and screen offset, which Point2D uses to
        /// project it.
        /// </summary>
        public class Point3D
        {
            public float OffsetX, OffsetY;
            public Point3D Camera;
            public double X, Y, Z;
            public double Zoom = 1;

            public Point3D(double x, double y, double z)
            {
                this.X = x;
                this.Y = y;
                this.Z = z;
            }

            /// <summary>
            /// Rotates in place about the Y axis, computing into locals first so the second formula
            /// still sees the old X; for example, (20, 20, 0) at PI/2 becomes (-20, 20, ~0).
            /// </summary>
            public void RotateY(double ang)
            {
                double newZ = X * Math.Cos(ang) + Z * Math.Sin(ang);
                double newY = Y;
                double newX = -Math.Sin(ang) * X + Z * Math.Cos(ang);
                X = newX;
                Y = newY;
                Z = newZ;
            }

            public override string ToString()
            {
                return String.Format("{0:0.00}, {1:0.00}, {2:0.00}", X, Y, Z);
            }

            public Point Point
            {
                get
                {
                    PointF pointF = this.Point2D;
                    // The cast truncates toward zero, so 18.9 becomes 18 and -0.5 becomes 0.
                    return new Point((int) pointF.X, (int) pointF.Y);
                }
            }
            
            /// <summary>
            /// Perspective with the eye at Z = 1380: for small Z the divisor is negative, so
            /// positive X lands left of OffsetX and positive Y lands above OffsetY, matching screen
            /// Y growing downward; a larger Z enlarges the offset from the centre.
            /// </summary>
            public PointF Point2D
            {
                get
                {
                    PointF result = new PointF();

                    result.X = OffsetX + (float)(X / (Z - 1380)) * (float)Zoom;
                    result.Y = OffsetY + (float)(Y / (Z - 1380)) * (float)Zoom;

                    return result;
                }
            }
        }

        /// <summary>
        /// Maps a whole texture onto an arbitrary quadrilateral of a FastBitmap canvas, by sampling
        /// the top and bottom edges and drawing lines between matched samples.
        /// </summary>
        public class QuadDistort
        {
            /// <summary>
            /// When false, each pixel takes the texture pixel at the truncated read position
            /// instead of a bilinear blend.
            /// </summary>
            public static bool InterpolationActive = true;
            /// <summary>
            /// Scratch colour that Interpolate writes and returns.
            /// </summary>
            private static RGBColor _Interpolate = RGBColor.White;

            /// <summary>
            /// Width and Height are max minus min, so a box touching x = 10 and x = 15 has Width 5
            /// but covers 6 columns; this is why callers add 1.
            /// </summary>
            private static Rectangle _ComputeBox(params Point[] oPoints)
            {
                int oTop = int.MaxValue, oLeft = int.MaxValue, oRight = int.MinValue, oBottom = int.MinValue;
                foreach (Point oPoint in oPoints)
                {
                    oTop = Math.Min(oTop, oPoint.Y);
                    oLeft = Math.Min(oLeft, oPoint.X);
                    oRight = Math.Max(oRight, oPoint.X);
                    oBottom = Math.Max(oBottom, oPoint.Y);
                }

                return new Rectangle(oLeft, oTop, oRight - oLeft, oBottom - oTop);
            }

            /// <summary>
            /// The top edge is sampled at texture y 0 and the bottom edge at texture y Height, with
            /// x spread across the width. Each sample on the longer edge is then joined to its
            /// proportional partner on the shorter edge by a line that walks the texture linearly,
            /// and finally unpainted pixels in the bounding box are filled from painted neighbours.
            /// </summary>
            public static void DrawBitmap(FastBitmap oTexture, Point topLeft, Point topRight, Point bottomRight, Point bottomLeft, FastBitmap oCanvas)
            {
                float aDeltaX = topRight.X - topLeft.X;
                float aDeltaY = topRight.Y - topLeft.Y;

                // The step count is the edge's longer axis length, so each step moves at most one
                // pixel; an edge of (30, -4) gives 30 steps of (1, -0.133).
                float aDom = AbsMax(aDeltaX, aDeltaY);

                float aStepX = aDeltaX / aDom;
                float aStepY = aDeltaY / aDom;

                FastPointF aMapStart = new FastPointF(topLeft.X, topLeft.Y);

                // Texture x advances this much per step, so the samples run from 0 to just under
                // the texture width.
                float aUS = oTexture.Width / aDom;
                float aCU = 0;

                PointMap oMap;
                oMap.To = aMapStart;

                FastPointF aSourceStart = new FastPointF(0, 0);

                PointMap[] aTop = new PointMap[(int)aDom];

                // PointMap and FastPointF are structs, so storing oMap copies it, and later
                // changes leave earlier entries alone.
                for (int aX = 0; aX < aDom; aX++)
                {
                    oMap.To = aMapStart;
                    aSourceStart.X = aCU;
                    oMap.From = aSourceStart;

                    aTop[aX] = oMap;

                    aCU += aUS;

                    aMapStart.X += aStepX;
                    aMapStart.Y += aStepY;
                }

                aDeltaX = bottomRight.X - bottomLeft.X;
                aDeltaY = bottomRight.Y - bottomLeft.Y;
                aDom = AbsMax(aDeltaX, aDeltaY);
                aStepX = aDeltaX / aDom;
                aStepY = aDeltaY / aDom;
                aMapStart = new FastPointF(bottomLeft.X, bottomLeft.Y);
                aUS = oTexture.Width / aDom;
                aCU = 0;
                
                int aDepth = oTexture.Height;

                oMap = new PointMap();
                aSourceStart = new FastPointF(0, aDepth);

                PointMap[] aBottom = new PointMap[(int)aDom];

                for (int aX = 0; aX < aDom; aX++)
                {
                    oMap.To = aMapStart;
                    aSourceStart.X = aCU;
                    oMap.From = aSourceStart;

                    aBottom[aX] = oMap;

                    aMapStart.X += aStepX;
                    aMapStart.Y += aStepY;
                    aCU += aUS;
                }

                // Lines are driven from the edge with more samples, and each of its samples is
                // matched by position to one on the other edge.
                PointMap[] aBig = aTop.Length >= aBottom.Length ? aTop : aBottom;
                PointMap[] aSmall = aTop.Length >= aBottom.Length ? aBottom : aTop;

                float aFit = (float)aSmall.Length / aBig.Length;

                Rectangle oBox = _ComputeBox(topLeft, topRight, bottomLeft, bottomRight);
                int aBX = oBox.X;
                int aBY = oBox.Y;

                // Marks which box pixels received a sample; it is indexed relative to the box
                // origin and sized +1 to include the right and bottom edges.
                bool[,] oMask = new bool[oBox.Width + 1, oBox.Height + 1];

                for (int a = 0; a < aBig.Length; a++)
                {
                    FastPointF aTo = aBig[a].To;
                    FastPointF aFrom = aBig[a].From;

                    // With 30 top and 20 bottom samples aFit is 2/3, so top sample 15 is joined to
                    // bottom sample 10.
                    int aSmX = (int)(aFit * a);

                    FastPointF bTo = aSmall[aSmX].To;
                    FastPointF bFrom = aSmall[aSmX].From;

                    aDeltaX = bTo.X - aTo.X;
                    aDeltaY = bTo.Y - aTo.Y;

                    // Same one-pixel-per-step rule as for the edges; the texture position moves by
                    // the matching fraction of the gap between the two edge samples.
                    aDom = AbsMax(aDeltaX, aDeltaY);

                    aStepX = aDeltaX / aDom;
                    aStepY = aDeltaY / aDom;

                    float aMapDeltaX = bFrom.X - aFrom.X;
                    float aMapDeltaY = bFrom.Y - aFrom.Y;

                    aUS = aMapDeltaX / aDom;
                    float aUT = aMapDeltaY / aDom;

                    FastPointF oCanvasPos = aTo;
                    FastPointF oTextureRead = aFrom;

                    for (int i = 0; i < aDom; i++)
                    {
                        RGBColor oColor = oTexture.GetPixel((int)oTextureRead.X, (int)oTextureRead.Y);

                        if (InterpolationActive)
                        {
                            oColor = Interpolate(oTexture, oTextureRead);
                        }

                        oCanvas.SetPixel((int)oCanvasPos.X, (int)oCanvasPos.Y, oColor);
                        oMask[(int)(oCanvasPos.X - aBX), (int)(oCanvasPos.Y - aBY)] = true;

                        oCanvasPos.X += aStepX;
                        oCanvasPos.Y += aStepY;
                        oTextureRead.X += aUS;
                        oTextureRead.Y += aUT;
                    }
                }

                oCanvas.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

                int aCWidth = oCanvas.Width;
                int aCHeight = oCanvas.Height;

                int aHeight = oBox.Height;
                int aWidth = oBox.Width;

                RGBColor oP;

                int aCounter, R, G, B;

                // Each unmarked pixel in the box that has a marked left, top, right or bottom
                // neighbour takes the average RGB of those neighbours, and pixels with none are
                // left unchanged. Filled pixels stay unmarked, so they never feed later pixels.
                for (int y = 0; y < aHeight; y++)
                {
                    for (int x = 0; x < aWidth; x++)
                    {
                        if (!oMask[x, y])
                        {
                            aCounter = 0;
                            R = 0;
                            G = 0;
                            B = 0;

                            if (x > 0 && oMask[x - 1, y])
                            {
                                oP = oCanvas.GetPixel(x + aBX - 1, y + aBY);
                                R += oP.R;
                                G += oP.G;
                                B += oP.B;
                                ++aCounter;
                            }

                            if (y > 0 && oMask[x, y - 1])
                            {
                                oP = oCanvas.GetPixel(x + aBX, y + aBY - 1);
                                R += oP.R;
                                G += oP.G;
                                B += oP.B;
                                ++aCounter;
                            }

                            if (x < aCWidth - 1 && oMask[x + 1, y])
                            {
                                oP = oCanvas.GetPixel(x + aBX + 1, y + aBY);
                                R += oP.R;
                                G += oP.G;
                                B += oP.B;
                                ++aCounter;
                            }

                            if (y < aCHeight - 1 && oMask[x, y + 1])
                            {
                                oP = oCanvas.GetPixel(x + aBX, y + aBY + 1);
                                R += oP.R;
                                G += oP.G;
                                B += oP.B;
                                ++aCounter;
                            }

                            if (aCounter != 0)
                            {
                                // Integer averages: neighbours with R values 200 and 101 give 150.
                                oCanvas.SetPixel(x + aBX, y + aBY, new RGBColor((byte)(R / aCounter), (byte)(G / aCounter), (byte)(B / aCounter)));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Larger absolute value, e.g. (-7, 3) gives 7; callers use it as a step count.
            /// </summary>
            public static float AbsMax(float val1, float val2)
            {
                if (val1 < 0)
                {
                    val1 *= -1;
                }

                if (val2 < 0)
                {
                    val2 *= -1;
                }

                return val1 > val2 ? val1 : val2;
            }

            /// <summary>
            /// Bilinear blend of the four texture pixels around the position: for x = 3.25, x0 = 3
            /// and x1 = 4, so the result is 0.75 of column 3 plus 0.25 of column 4. At the last
            /// column or row x1 equals x0, and the weights still sum to 1 across the two identical
            /// samples.
            /// </summary>
            private static RGBColor Interpolate(FastBitmap oTexture, FastPointF oSource)
            {
                double x = oSource.X;
                double y = oSource.Y;
                double x0 = (int)x;
                double y0 = (int)y;

                double x1 = x0 + 1;
                if (x1 >= oTexture.Width)
                {
                    x1 = x0;
                }

                double y1 = y0 + 1;
                if (y1 >= oTexture.Height)
                {
                    y1 = y0;
                }

                double wx0 = 1 - (x1 - x);
                double wy0 = 1 - (y1 - y);
                double wx1 = 1 - wx0;
                double wy1 = 1 - wy0;

                RGBColor c00 = oTexture.GetPixel((int)x0, (int)y0);
                RGBColor c10 = oTexture.GetPixel((int)x1, (int)y0);
                RGBColor c01 = oTexture.GetPixel((int)x0, (int)y1);
                RGBColor c11 = oTexture.GetPixel((int)x1, (int)y1);

                // Each channel is truncated to a byte after the horizontal blend and again after
                // the vertical one.
                byte r0 = (byte)((c00.R) * wx1 + (c10.R) * wx0);
                byte r1 = (byte)((c01.R) * wx1 + (c11.R) * wx0);
                byte R = (byte)(r0 * wy1 + r1 * wy0);

                byte g0 = (byte)((c00.G) * wx1 + (c10.G) * wx0);
                byte g1 = (byte)((c01.G) * wx1 + (c11.G) * wx0);
                byte G = (byte)(g0 * wy1 + g1 * wy0);

                byte b0 = (byte)((c00.B) * wx1 + (c10.B) * wx0);
                byte b1 = (byte)((c01.B) * wx1 + (c11.B) * wx0);
                byte B = (byte)(b0 * wy1 + b1 * wy0);

                // The blend is written into the static _Interpolate field, which is then returned.
                _Interpolate.R = R;
                _Interpolate.G = G;
                _Interpolate.B = B;

                return _Interpolate;
            }

            /// <summary>
            /// Mutable value type for fractional canvas and texture positions.
            /// </summary>
            private struct FastPointF
            {
                public float X;
                public float Y;

                public FastPointF(float x, float y)
                {
                    X = x;
                    Y = y;
                }

                public override string ToString()
                {
                    return "[" + X + "," + Y + "]";
                }
            }

            /// <summary>
            /// Pairs a canvas position (To) with the texture position (From) that it samples.
            /// </summary>
            private struct PointMap
            {
                public FastPointF From;
                public FastPointF To;

                public PointMap(FastPointF oFrom, FastPointF oTo)
                {
                    From = oFrom;
                    To = oTo;
                }
            }
        }
    }
}
