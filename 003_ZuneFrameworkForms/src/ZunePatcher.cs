/*
 * Runs a full-window Direct2D slideshow: a mosaic of grayscale thumbnails laid out from a fixed
 * pattern grid, under four semi-transparent gradient triangles whose colours drift over time, with
 * fading close, minimise and full-screen buttons in the top right. ShowPatcher hides a form's
 * controls, docks a new instance over the form and hands it image paths, and AssignImages then
 * turns the cell grid built in the constructor into PatchItem tiles. A 50 ms timer calls Tick,
 * which now and then reloads a random tile and steps the tint colours, and then invalidates so
 * that OnPaint calls ControlRender. Tiles load lazily from the render loop, one at a time across
 * the process, on a DXBitmapPatcherLoader thread; PatchItem's handlers turn the loaded pixels into
 * Direct2D bitmaps on the UI thread. CloseViewer restores the form and disposes everything.
 */
#region im here
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SharpDX.DXGI;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Windows;
using SharpDX;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using Convert = System.Convert;
using System.Linq;
using Bitmap = SharpDX.Direct2D1.Bitmap;
using RectangleF = SharpDX.RectangleF;
using Rectangle = System.Drawing.Rectangle;
using Color = SharpDX.Color;
using PixelFormat = SharpDX.Direct2D1.PixelFormat;
using Timer = System.Windows.Forms.Timer;
using Size = System.Drawing.Size;
using AlphaMode = SharpDX.Direct2D1.AlphaMode;

#endregion

namespace ZuneFramework.Forms
{
    /// <summary>
    /// A RenderControl that shows an animated mosaic of image thumbnails
    /// </summary>
    public class ZunePatcher : RenderControl
    {
        #region Fields
        #region DirectX Properties
        /// <summary>
        /// Created by InitDirect2DAndDirectWrite while the control is constructed, and disposed in
        /// Dispose.
        /// </summary>
        public SharpDX.Direct2D1.Factory Factory2D { get; private set; }
        public SharpDX.DirectWrite.Factory FactoryDWrite { get; private set; }
        /// <summary>
        /// Bound to this control's window handle. Every tile and button bitmap is created on it,
        /// and Direct2D bitmaps belong to the render target that made them, so they can only be
        /// drawn through this one.
        /// </summary>
        public SharpDX.Direct2D1.WindowRenderTarget RenderTarget2D { get; private set; }
        #endregion
        #region Visual Properties
        /// <summary>
        /// Tiles in draw order. AssignImages refills it in shuffled order, ControlRender walks it
        /// every frame, Tick picks from it at random, and Dispose disposes each tile.
        /// </summary>
        private List<PatchItem> Items = new List<PatchItem>();
        /// <summary>
        /// Shared by the constructor's layout offsets and by Tick's tile and colour choices;
        /// AssignImages uses its own generator.
        /// </summary>
        private Random rnd;
        /// <summary>
        /// Tile-size pattern indexed [column, row], copied transposed from the row-major literal in
        /// the constructor. A positive entry is a square tile's side in cells, and -1 means no tile
        /// starts there.
        /// </summary>
        private int[,] BaseGrid;
        /// <summary>
        /// A 40 by 22 cell map read by AssignImages. A positive value marks a tile's top-left cell
        /// and gives its side in cells; -1 marks a cell that is covered by a larger tile or left
        /// empty.
        /// </summary>
        private int[,] DisplayGrid;
        /// <summary>
        /// Current tint colours of the overlay triangles, read by ControlRender every frame and
        /// moved by Tick toward WannabeEdges. Each channel is a byte divided by 255, so 0x80/255 is
        /// about 0.502.
        /// </summary>
        private Color4[] Edges = new[] {
            new Color4(0xB4 / 255f, 0x05 / 255f, 0x08 / 255f, 0xA8 / 255f), 
            new Color4(0xF1 / 255f, 0x0E / 255f, 0xA0 / 255f, 0x80 / 255f), 
            new Color4(0x2E / 255f, 0x0A / 255f, 0x10 / 255f, 0x50 / 255f),
            new Color4(0xE9 / 255f, 0x52 / 255f, 0x14 / 255f, 0x80 / 255f)
        };
        /// <summary>
        /// Target colours for Edges. Tick rewrites one random channel of each entry and then steps
        /// Edges toward these values a little per tick, so the drawn colours change gradually
        /// rather than jumping.
        /// </summary>
        private Color4[] WannabeEdges = new[] {
            new Color4(0xB4 / 255f, 0x05 / 255f, 0x08 / 255f, 0xA8 / 255f), 
            new Color4(0xF1 / 255f, 0x0E / 255f, 0xA0 / 255f, 0x80 / 255f), 
            new Color4(0x2E / 255f, 0x0A / 255f, 0x10 / 255f, 0x50 / 255f),
            new Color4(0xE9 / 255f, 0x52 / 255f, 0x14 / 255f, 0x80 / 255f)
        };
        /// <summary>
        /// Button images, each with a hover variant ending in H. The constructor creates them from
        /// resources on RenderTarget2D and Dispose frees them. ControlRender, not the names,
        /// decides which rectangle shows which pair.
        /// </summary>
        private Bitmap SysMin;
        private Bitmap SysMinH;
        private Bitmap SysMax;
        private Bitmap SysMaxH;
        private Bitmap SysIco;
        private Bitmap SysIcoH;
        private Bitmap SysClose;
        private Bitmap SysCloseH;
        /// <summary>
        /// Button rectangles in client pixels, placed by OnResize from the control width.
        /// ControlRender draws into them, and OnMouseUp and WndProc test the cursor against them.
        /// </summary>
        private RectangleF rcSysClose;
        private RectangleF rcSysMin;
        private RectangleF rcSysMax;
        /// <summary>
        /// Ticks left before Tick acts on colours. It starts at 20 and is reset to 20 at each pick
        /// of new targets, so 21 ticks (about 1 s at 50 ms) pass after a pick before stepping
        /// begins.
        /// </summary>
        private int ColorSwitchCounter = 20;
        /// <summary>
        /// True when the next active colour tick should pick new targets. It is cleared after a
        /// pick and set again only by a stepping tick in which no channel moved.
        /// </summary>
        private bool bNewCountNeed = true;
        /// <summary>
        /// Gate for the FullScreen setter; while it is false, setting FullScreen does nothing.
        /// </summary>
        private bool ShowFullScreen = true;
        /// <summary>
        /// Backing field of FullScreen. Writing it directly skips the owner-form setup and restore
        /// that the setter performs.
        /// </summary>
        public bool bFullScreen = false;
        /// <summary>
        /// Fade progress of the window buttons, lowered from 1 to 0 by 0.03 per timer tick (about
        /// 34 ticks, or 1.7 s). ControlRender turns it into an opacity according to ControlsStatus.
        /// </summary>
        private float ControlsTransparency = 1;
        /// <summary>
        /// 1 while the buttons are shown or fading in, 0 while they fade out or are hidden.
        /// Starting at 1 with transparency 1 makes the buttons fade in once at start. They then
        /// stay until a mouse move arms the hide countdown, because ControlsTimers starts at 0.
        /// </summary>
        private int ControlsStatus = 1;
        /// <summary>
        /// Border style and window state of the host form, saved by the FullScreen setter on entry
        /// and put back on exit.
        /// </summary>
        private System.Windows.Forms.FormBorderStyle previousBorderStyle;
        private FormWindowState previousWindowState;
        /// <summary>
        /// A Windows Forms timer, so its Tick handler runs on the UI thread alongside painting and
        /// mouse handling and never overlaps them.
        /// </summary>
        private Timer WTimer;

        /// <summary>
        /// Paths that tiles pick their images from. It is null until AddFilename is first called,
        /// and Tick and AssignImages choose no file while it is null or empty.
        /// </summary>
        public List<string> AvailableImages;
        #endregion
        /// <summary>
        /// Host form location and size, saved by Fullscreen() before it fills the screen and
        /// restored when it toggles back.
        /// </summary>
        private ClientRect restore;
        /// <summary>
        /// Toggle state for Fullscreen(), kept separately from the FullScreen property and
        /// bFullScreen.
        /// </summary>
        private bool fullscreen;
        /// <summary>
        /// Width in pixels of the band along each edge that WndProc makes transparent to hit
        /// testing.
        /// </summary>
        private const int RESIZE_VAL = 8;
        private System.ComponentModel.IContainer components;
        #endregion fieldS

        #region Ctor
        /// <summary>
        /// Construction runs in a fixed order. InitializeComponent sets the size, the render target
        /// is created from the handle and that size, and the tile layout is built. Next come the
        /// button bitmaps, which need the render target, and their rectangles. Last, the timer
        /// starts ticking and repainting.
        /// </summary>
        public ZunePatcher()
            : base()
        {
            InitializeComponent();
            // Repaints the whole control after every resize, because the triangles span its full
            // width and height.
            ResizeRedraw = true;
            InitDirect2DAndDirectWrite();

            rnd = new Random();
            // Ten rows of sixteen tile sizes, read cyclically by the fill loop below.
            int[,] bg = {
                           {4, -1, -1, -1, 1,1,1,1,1,3, -1,  -1, 4, -1,  -1, -1 , },
                           {4, -1, -1, -1, 1,3,-1,-1,1,-1, -1,  -1, -1, -1, -1,  -1 },
                           {4, -1, -1, -1, 1,-1,-1,-1,1,-1, -1,  -1, -1, -1, -1,  -1 },
                           {4, -1, -1, -1, 1,-1,-1,-1,3,-1, -1,  1, -1, -1, -1,  -1 },
                           {1, 1,1,1,3,-1, -1,1, -1, -1,  -1, 1,  1, 1,1,1 },
                           {1,1,1,1, -1,-1,-1, 1, -1, -1,  -1, 1,  1, 1,1,1 },
                           { -1,-1,1,1, -1,-1,-1, 1, 1, 1,1, 3,  -1, -1,1,1 },
                           { -1,-1,3, -1, -1,1, 3, -1, -1, 1,1, -1, -1, -1,3, -1 },
                           { -1,-1, -1, -1, -1,1, -1, -1, -1, 1,1, -1, -1, -1, -1, -1 },
                           {1,1,-1,-1,-1,1,-1,-1,-1, 1,1,1,1,1, -1,-1}
                       };
            // Stored transposed so that later code can index it [x, y], the same way as
            // DisplayGrid.
            BaseGrid = new int[16, 10];
            for (int y = 0; y < 10; y++)
            {
                for (int x = 0; x < 16; x++)
                {
                    BaseGrid[x, y] = bg[y, x];
                }
            }
            // One entry per 70-pixel cell. AssignImages walks a 32 by 20 corner of it, covering
            // 1920×1080 plus a 280-pixel lead-in above and to the left.
            DisplayGrid = new int[40, 22];

            // Random start in the pattern, at column 2 to 5 and row 0 to 3, so each instance lays
            // out a different window of the same pattern.
            int patternX = 2 + rnd.Next(4);
            int patternY = rnd.Next(4);
            int startPatternX = patternX;
            // Zero means unassigned; the fill loop below places a tile only on a zero cell.
            for (int y = 0; y < 22; y++)
            {
                for (int x = 0; x < 40; x++)
                {
                    DisplayGrid[x, y] = 0;
                }
            }
            // Row by row, each unassigned cell takes the size at the current pattern position.
            // With patternX 2 and patternY 0, cell (0,0) reads BaseGrid[2,0] = -1, so its block
            // loops do nothing and it becomes -1. Cell (1,0) also reads -1, and cell (2,0) reads 1
            // and becomes a single-cell tile.
            for (int y = 0; y < 22; y++)
            {
                for (int x = 0; x < 40; x++)
                {
                    if (DisplayGrid[x, y] == 0)
                    {
                        int sz = BaseGrid[patternX, patternY];
                        // Marks the whole sz by sz block as -1, clipped at the grid edge, before
                        // the top-left cell is given sz below. With sz = -1 the loops do not run,
                        // and the cell simply ends up as -1.
                        for (int y2 = 0; y2 < sz; y2++)
                        {
                            for (int x2 = 0; x2 < sz; x2++)
                            {
                                // Blocks near the right or bottom edge are cut off here, but
                                // AssignImages still gives the tile its full size in pixels.
                                if (y + y2 < 22 && x + x2 < 40)
                                {
                                    DisplayGrid[x + x2, y + y2] = -1;
                                }
                            }
                        }
                        DisplayGrid[x, y] = sz;
                    }
                    // The pattern column advances for every cell, including cells already covered,
                    // and wraps to 0 after column 11.
                    patternX++;
                    if (patternX >= 12) patternX = 0;
                }
                // Each grid row moves one pattern row down, wrapping after row 9, and starts again
                // from the same pattern column.
                patternY++;
                patternX = startPatternX;
                if (patternY >= 10) patternY = 0;
            }

            // The button images need the render target, so they can only be created after
            // InitDirect2DAndDirectWrite. LoadFromBitmap returns null if the conversion throws.
            SysMin = LoadFromBitmap(RenderTarget2D, Properties.Resources.button_minmode_white);
            SysMinH = LoadFromBitmap(RenderTarget2D, Properties.Resources.button_minmode_hover_white);
            SysMax = LoadFromBitmap(RenderTarget2D, Properties.Resources.button_max_white);
            SysMaxH = LoadFromBitmap(RenderTarget2D, Properties.Resources.button_max_hover_white);
            SysIco = LoadFromBitmap(RenderTarget2D, Properties.Resources.button_iconize_white);
            SysIcoH = LoadFromBitmap(RenderTarget2D, Properties.Resources.button_iconize_hover_white);
            SysClose = LoadFromBitmap(RenderTarget2D, Properties.Resources.button_close_white);
            SysCloseH = LoadFromBitmap(RenderTarget2D, Properties.Resources.button_close_hover_white);
            // The size set before the render target and buttons existed is applied now.
            OnResize(EventArgs.Empty);

            
            // Every 50 ms while the control is visible, this counts down the hide delay, fades the
            // buttons, runs Tick and requests a repaint. That repaint rate paces ControlRender and
            // with it every per-frame transition step.
            WTimer = new Timer();
            WTimer.Interval = 50;
            WTimer.Tick += (sender, e) =>
                                {
                                    if (Visible)
                                    {
                                        // Mouse activity sets ControlsTimers to 160, which is 8 s
                                        // at 50 ms. When it reaches 0 while the buttons are shown,
                                        // they switch to fading out, with transparency reset to 1
                                        // so the fade starts from full opacity.
                                        if (ControlsTimers > 0)
                                        {
                                            ControlsTimers--;
                                            if (ControlsTimers == 0 && ControlsStatus == 1)
                                            {
                                                ControlsStatus = 0;
                                                ControlsTransparency = 1;
                                            }
                                        }

                                        // One fade counter serves both directions. ControlRender
                                        // uses it as the opacity when fading out and 1 minus it
                                        // when fading in; after 10 ticks from 1 it is 0.7, so a
                                        // fade-in shows 0.3.
                                        if (ControlsTransparency > 0.000f)
                                        {
                                            ControlsTransparency -= 0.03f;
                                            if (ControlsTransparency < 0.000f) ControlsTransparency = 0.000f;
                                        }

                                        // Invalidate only queues a paint; ControlRender runs later
                                        // from OnPaint on the UI thread.
                                        Tick();
                                        Invalidate();
                                    
                                    }
                                };
            WTimer.Enabled = true;

            
            
        }



        /// <summary>
        /// Converts a GDI+ bitmap into a Direct2D bitmap on renderTarget. It locks the source as
        /// premultiplied 32-bit pixels, copies them into an array, swaps blue and red in each pixel
        /// to get the RGBA order of R8G8B8A8_UNorm, and builds the bitmap from a DataStream. It
        /// returns null if any step throws, and the caller owns the result.
        /// </summary>
        public static Bitmap LoadFromBitmap(SharpDX.Direct2D1.RenderTarget renderTarget, System.Drawing.Bitmap bitmap)
        {
            try
            {
                Rectangle sourceArea = new Rectangle(0, 0, bitmap.Width, bitmap.Height);

                var bitmapProperties = new BitmapProperties(new PixelFormat(SharpDX.DXGI.Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));
                var size = new Size2(bitmap.Width, bitmap.Height);

                // Rows are packed at four bytes per pixel. GDI+ pads rows to four-byte multiples,
                // which 32-bit rows already are, so the locked stride equals this and one
                // contiguous copy covers all rows.
                int stride = bitmap.Width * 4;
                using (var tempStream = new SharpDX.DataStream(bitmap.Height * stride, true, true))
                {
                    // Format32bppPArgb makes GDI+ hand over premultiplied alpha, matching
                    // AlphaMode.Premultiplied. In memory each pixel is stored as B, G, R, A.
                    var bitmapData = bitmap.LockBits(sourceArea, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                    byte[] pixels = new byte[bitmap.Height * stride];
                    Marshal.Copy(bitmapData.Scan0, pixels, 0, pixels.Length);
                    int bytesPerPixel = 4;
                    int bmpw = bitmap.Width;
                    // Each iteration touches only its own row, so rows can run in parallel without
                    // locking. For example, pixel bytes 10, 20, 30, 255 (B, G, R, A) become 30,
                    // 20, 10, 255.
                    System.Threading.Tasks.Parallel.For(0, bitmap.Height, (y) =>
                    {
                        for (int x = 0; x < bmpw; x++)
                        {
                            int idx = y * stride + x*bytesPerPixel;
                            byte tb = pixels[idx + 0];
                            pixels[idx + 0] = pixels[idx + 2];
                            pixels[idx + 2] = tb;
                        }
                    });
                    tempStream.WriteRange(pixels, 0, bitmap.Height * stride);

                    bitmap.UnlockBits(bitmapData);
                    // Rewinds so the Bitmap constructor reads from the first byte. Direct2D copies
                    // the data into the bitmap, so the stream can be disposed when the using block
                    // ends.
                    tempStream.Position = 0;

                    return new Bitmap(renderTarget, size, tempStream, stride, bitmapProperties);
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Same result as LoadFromBitmap, but for an image file, and the pixels are repacked one by
        /// one into RGBA order. It returns null on any failure, and the GDI+ image is disposed in
        /// either case.
        /// </summary>
        public static Bitmap LoadFromFile(RenderTarget renderTarget, string file)
        {
            try
            {
                // The cast throws if the file decodes to an image that is not a bitmap, such as a
                // metafile, and the catch below turns that into null.
                using (var bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(file))
                {
                    Rectangle sourceArea = new Rectangle(0, 0, bitmap.Width, bitmap.Height);

                    var bitmapProperties = new BitmapProperties(new PixelFormat(SharpDX.DXGI.Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));
                    var size = new Size2(bitmap.Width, bitmap.Height);

                    int stride = bitmap.Width * 4;
                    using (var tempStream = new SharpDX.DataStream(bitmap.Height * stride, true, true))
                    {
                        var bitmapData = bitmap.LockBits(sourceArea, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                        for (int y = 0; y < bitmap.Height; y++)
                        {

                            // Each source row starts at the locked data's own stride, so any
                            // source padding is skipped, while output rows are written back to
                            // back at Width*4.
                            int rowOffset = bitmapData.Stride * y;

                            for (int x = 0; x < bitmap.Width; x++)
                            {
                                byte B = Marshal.ReadByte(bitmapData.Scan0, rowOffset++);
                                byte G = Marshal.ReadByte(bitmapData.Scan0, rowOffset++);
                                byte R = Marshal.ReadByte(bitmapData.Scan0, rowOffset++);
                                byte A = Marshal.ReadByte(bitmapData.Scan0, rowOffset++);


                                // Packs the bytes so that little-endian storage writes R, G, B, A.
                                // With B=10, G=20, R=30 and A=255, argb is 0xFF0A141E, which is
                                // stored as bytes 30, 20, 10, 255.
                                int argb = (R) | (G << 8) | (B << 16) | (A << 24);

                                tempStream.Write(argb);
                            }
                        }

                        bitmap.UnlockBits(bitmapData);
                        tempStream.Position = 0;

                        return new Bitmap(renderTarget, size, tempStream, stride, bitmapProperties);
                    }
                }
            }
            catch (Exception e)
            {
            }

            return null;

        }

        /// <summary>
        /// Stream overload of LoadFromFile with the same pixel repacking. The caller keeps
        /// ownership of the stream, which is not closed here.
        /// </summary>
        public static Bitmap LoadFromFile(RenderTarget renderTarget, Stream file)
        {
            try
            {
                using (var bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(file))
                {
                    Rectangle sourceArea = new Rectangle(0, 0, bitmap.Width, bitmap.Height);

                    var bitmapProperties = new BitmapProperties(new PixelFormat(SharpDX.DXGI.Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));
                    var size = new Size2(bitmap.Width, bitmap.Height);

                    int stride = bitmap.Width * 4;
                    using (var tempStream = new SharpDX.DataStream(bitmap.Height * stride, true, true))
                    {
                        var bitmapData = bitmap.LockBits(sourceArea, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                        for (int y = 0; y < bitmap.Height; y++)
                        {

                            int rowOffset = bitmapData.Stride * y;

                            for (int x = 0; x < bitmap.Width; x++)
                            {
                                byte B = Marshal.ReadByte(bitmapData.Scan0, rowOffset++);
                                byte G = Marshal.ReadByte(bitmapData.Scan0, rowOffset++);
                                byte R = Marshal.ReadByte(bitmapData.Scan0, rowOffset++);
                                byte A = Marshal.ReadByte(bitmapData.Scan0, rowOffset++);


                                int argb = (R) | (G << 8) | (B << 16) | (A << 24);

                                tempStream.Write(argb);
                            }
                        }

                        bitmap.UnlockBits(bitmapData);
                        tempStream.Position = 0;

                        return new Bitmap(renderTarget, size, tempStream, stride, bitmapProperties);
                    }
                }
            }
            catch
            {
            }

            return null;

        }

        /// <summary>
        /// Called once per timer tick. It sometimes starts replacing one tile's image, then
        /// advances the tint colour cycle, whose timing is set by ColorSwitchCounter and
        /// bNewCountNeed.
        /// </summary>
        public void Tick()
        {
            if (Items != null)
            {
                // Change one image
                if (AvailableImages != null && AvailableImages.Count > 0 &&
                    Items.Count > 0 && rnd.Next(25) == 1)
                {
                    // rnd.Next(25) returns 0 to 24, so comparing with 1 gives a 1-in-25 chance.
                    // That is one random tile about every 1.25 s.
                    int idx = rnd.Next(Items.Count);
                    // Only a tile that is showing an image and has finished its last transition
                    // gets reloaded. Its status stays Loaded, so the new image lands in BackImg
                    // and is cross-faded. If another load holds the slot, LoadImage returns at
                    // once, and the new FileName waits for this tile's next load.
                    if (Items[idx].Status == PatchItem.StatusValues.Loaded &&
                        Items[idx].TransTick <= 0)
                    {
                        Items[idx].FileName = AvailableImages[rnd.Next(AvailableImages.Count)];
                        Items[idx].LoadImage();
                    }
                }

            }

            // Counts down every tick, and once it is negative it stays negative, so the stepping
            // branch below runs on every tick until the colours settle.
            ColorSwitchCounter--;
            if (ColorSwitchCounter < 0)
            {
                if (bNewCountNeed)
                {
                    ColorSwitchCounter = 20;
                    // select new
                    for (int z = 0; z < 4; z++)
                    {
                        // Each of the four colours gets exactly one channel changed, chosen at
                        // random; the other three channels keep their previous targets.
                        switch (rnd.Next(4))
                        {
                            case 0:
                                WannabeEdges[z].Red = (float)RandomUtil.NextDouble(rnd, 0.07, 0.86);
                                break;
                            case 1:
                                WannabeEdges[z].Green = (float)RandomUtil.NextDouble(rnd, 0.07, 0.86);
                                break;
                            case 2:
                                WannabeEdges[z].Blue = (float)RandomUtil.NextDouble(rnd, 0.07, 0.86);
                                break;
                            case 3:
                                WannabeEdges[z].Alpha = (float)RandomUtil.NextDouble(rnd, 0.31, 0.63);
                                break;
                        }

                    }
                    bNewCountNeed = false;
                }
                else
                {
                    // Each channel steps 0.004 per tick toward its target; a full 0.07 to 0.86
                    // move takes about 198 ticks, roughly 10 s. New targets are picked only after
                    // a tick in which no channel moved; a channel within one step of its target
                    // counts as there.
                    float colorStep = 0.004f;
                    bNewCountNeed = true;
                    for (int z = 0; z < 4; z++)
                    {
                        // A channel moves only while it is more than one step from its target, so
                        // it never passes the target. For example, alpha 0.60 heading to 0.40
                        // takes about 49 ticks and ends within 0.004 of 0.40.
                        if (Edges[z].Alpha > WannabeEdges[z].Alpha + colorStep)
                        {
                            Edges[z].Alpha -= colorStep;
                            bNewCountNeed = false;
                        }
                        if (Edges[z].Red > WannabeEdges[z].Red + colorStep)
                        {
                            Edges[z].Red -= colorStep;
                            bNewCountNeed = false;
                        }
                        if (Edges[z].Green > WannabeEdges[z].Green + colorStep)
                        {
                            Edges[z].Green -= colorStep;
                            bNewCountNeed = false;
                        }
                        if (Edges[z].Blue > WannabeEdges[z].Blue + colorStep)
                        {
                            Edges[z].Blue -= colorStep;
                            bNewCountNeed = false;
                        }



                        if (Edges[z].Alpha < WannabeEdges[z].Alpha - colorStep)
                        {
                            Edges[z].Alpha += colorStep;
                            bNewCountNeed = false;
                        }
                        if (Edges[z].Red < WannabeEdges[z].Red - colorStep)
                        {
                            Edges[z].Red += colorStep;
                            bNewCountNeed = false;
                        }
                        if (Edges[z].Green < WannabeEdges[z].Green - colorStep)
                        {
                            Edges[z].Green += colorStep;
                            bNewCountNeed = false;
                        }
                        if (Edges[z].Blue < WannabeEdges[z].Blue - colorStep)
                        {
                            Edges[z].Blue += colorStep;
                            bNewCountNeed = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Items from DisplayGrid. It walks 70-pixel cells over a fixed 1920×1080 area
        /// plus a 280-pixel lead-in, makes a tile for each tile-start cell whose square reaches
        /// into that area, gives it a random file if there are any, and then shuffles. New tiles
        /// start Idle with no image, and ControlRender starts their loads. The layout does not
        /// depend on the control's size.
        /// </summary>
        public void AssignImages()
        {
            if (Items == null) Items = new List<PatchItem>();
            else Items.Clear();
            Random rn = new Random();
            List<PatchItem> tmpImgs = new List<PatchItem>();
            try
            {
                // Starting four cells (280 px) off-screen lets tiles of up to four cells that
                // begin left of or above the area still show the part that reaches into it.
                int xpos = -280;
                int dxpos = 0;
                int ypos = -280;
                int dypos = 0;
                

                while (ypos < 1080)
                {
                    for (xpos = -280, dxpos = 0; xpos < 1920; xpos += 70)
                    {
                        // Only tile-start cells create tiles; cells holding -1 are covered or
                        // empty.
                        if (DisplayGrid[dxpos, dypos]>0)
                        {
                            try
                            {
                                // The side is the cell count times 70. A 3 at xpos -140 spans -140
                                // to 70, crosses the left edge and is kept.
                                RectangleF rr = new RectangleF(xpos, ypos, DisplayGrid[dxpos, dypos] * 70,
                                                              DisplayGrid[dxpos, dypos] * 70);

                                if (rr.Bottom > 0 && rr.Left < 1920 && rr.Right > 0 && rr.Top < 1080)
                                {
                                    // Shrinks the square by one pixel on every side, leaving
                                    // two-pixel gaps between neighbouring tiles where the black
                                    // clear shows through.
                                    rr.Inflate(-1,-1);

                                    PatchItem p = new PatchItem(this) {Bounds = rr};

                                    // Without available files, the tile keeps a null FileName.
                                    if (AvailableImages != null && AvailableImages.Count > 0)
                                        p.FileName = AvailableImages[rn.Next(AvailableImages.Count)];

                                    tmpImgs.Add(p);
                                }
                            }
                            catch
                            {
                            }
                        }

                        dxpos++;
                        // Wraps if the walk runs past the grid; 32 columns and 20 rows stay inside
                        // the 40 by 22 grid.
                        if (dxpos >= DisplayGrid.GetLength(0)) dxpos = 0;
                    }
                    dypos++;
                    dxpos = 0;
                    if (dypos >= DisplayGrid.GetLength(1)) dypos = 0;
                    ypos += 70;
                    xpos = -280;
                }

                // Now put them in a random order
                for (int x = tmpImgs.Count - 1; x >= 0; x--)
                {
                    // Each pass moves one random remaining tile into Items. rn.Next(x) picks from
                    // 0 to x-1, so the last remaining slot is passed over until the final pass,
                    // where Next(0) returns 0. ControlRender starts loads in list order, so this
                    // order decides which tiles appear first.
                    int idx = rn.Next(x);
                    Items.Add(tmpImgs[idx]);
                    tmpImgs.RemoveAt(idx);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends a path and creates the list on first use. Duplicates are kept, which makes that
        /// file proportionally more likely to be picked.
        /// </summary>
        public void AddFilename(string file)
        {
            if (AvailableImages == null)
                AvailableImages = new List<string>();

            AvailableImages.Add(file);
        }
        /// <summary>
        /// Empties the list without touching the tiles. File names already assigned stay, and Tick
        /// picks no new ones until files are added again.
        /// </summary>
        public void ClearFiles()
        {
            if (AvailableImages != null)
                AvailableImages.Clear();
        }

        
       





        /// <summary>
        /// Toggles a borderless, top-most window over the primary screen by resizing ParentForm
        /// directly, after saving its location and size in restore. This is separate from the
        /// FullScreen property and its owner form. Leaving always sets the form to Normal and
        /// Sizable, not to whatever it had before.
        /// </summary>
        public void Fullscreen()
        {
            if (!fullscreen)
            {
                // now go fullscreen
                restore.location = ParentForm.Location;
                restore.width = ParentForm.Width;
                restore.height = ParentForm.Height;

                ParentForm.TopMost = true;
                ParentForm.Location = new System.Drawing.Point(0, 0);
                ParentForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                ParentForm.Width = Screen.PrimaryScreen.Bounds.Width;
                ParentForm.Height = Screen.PrimaryScreen.Bounds.Height;
                fullscreen = true;
            }
            else
            {
                ParentForm.TopMost = false;
                ParentForm.Location = restore.location;
                ParentForm.Width = restore.width;
                ParentForm.Height = restore.height;
                ParentForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
                ParentForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                fullscreen = false;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates the Direct2D factory, the DirectWrite factory and the window render target that
        /// all drawing here goes through.
        /// </summary>
        private void InitDirect2DAndDirectWrite()
        {
            Factory2D = new SharpDX.Direct2D1.Factory();
            FactoryDWrite = new SharpDX.DirectWrite.Factory();

            var properties = new HwndRenderTargetProperties();
            // Reading Handle forces the window to be created, which the render target needs. The
            // starting pixel size is the client size at that moment, 637×346 from
            // InitializeComponent, and OnResize keeps it in step afterwards.
            properties.Hwnd = Handle;
            properties.PixelSize = new Size2(ClientSize.Width, ClientSize.Height);
            // With no present options, EndDraw waits for the display refresh before presenting the
            // frame.
            properties.PresentOptions = PresentOptions.None;

            RenderTarget2D = new WindowRenderTarget(Factory2D,
                new RenderTargetProperties(new PixelFormat(SharpDX.DXGI.Format.Unknown, AlphaMode.Premultiplied)),
                properties);
            RenderTarget2D.AntialiasMode = AntialiasMode.PerPrimitive;
            RenderTarget2D.TextAntialiasMode = SharpDX.Direct2D1.TextAntialiasMode.Cleartype;
        }

        /// <summary>
        /// Draws one frame. It clears to black, draws the tiles in Items order with their per-frame
        /// transition steps, then draws four gradient triangles that cover the control and meet at
        /// its centre, and finally the window buttons. Transition counters advance here, so their
        /// speed follows the paint rate set by the 50 ms timer. Any exception silently drops the
        /// frame.
        /// </summary>
        private void ControlRender()
        {
            try
            {
                RenderTarget2D.BeginDraw();
                RenderTarget2D.Clear((Color4)Color.Black);
                for (int i = 0; i < Items.Count; i++)
                {
                    try
                    {
                        // An Idle tile starts its load here and draws nothing this frame.
                        // LoadImage returns at once while another load is running, so the first
                        // Idle tile in list order gets the next free slot.
                        if (Items[i].Status == PatchItem.StatusValues.Idle)
                        {
                            Items[i].LoadImage();
                        }
                        else
                        {
                            if (Items[i].Status == PatchItem.StatusValues.Loaded && Items[i].Img != null)
                            {
                                // A BackImg means a replacement arrived while Img was showing. The
                                // two are cross-faded over about 34 frames, with TransTick
                                // dropping 0.03 per frame.
                                if (Items[i].BackImg!=null)
                                {
                                    if (Items[i].TransTick > 0)
                                    {
                                        float fn = Items[i].TransTick;
                                        // Top image fade in
                                        if (fn > 0.5)
                                        {
                                            // While TransTick is above 0.5, the old Img is drawn
                                            // at (TransTick - 0.5) × 2, which falls from 1 to 0;
                                            // at 0.8 that is 0.6.
                                            fn -= 0.5f;
                                            fn *= 2;
                                            if (fn > 1) fn = 1;
                                            if (fn < 0) fn = 0;
                                            RenderBitmap(Items[i].Img, Items[i].Bounds, fn);
                                        }
                                        else
                                        {
                                            // Back image fading out
                                            fn *= 2;
                                            // While TransTick is 0.5 or below, BackImg is drawn at
                                            // 1 - TransTick × 2, rising from 0 to 1; at 0.2 that
                                            // is 0.6. Both halves draw over black, so the tile is
                                            // dark at the midpoint.
                                            if (fn > 1) fn = 1;
                                            if (fn < 0) fn = 0;
                                            RenderBitmap(Items[i].BackImg, Items[i].Bounds, 1 - fn);
                                        }
                                        Items[i].TransTick -= 0.03f;
                                    }
                                    else
                                    {
                                        // swap images     FULL
                                        Items[i].Img = Items[i].BackImg;
                                        // Assigning Img disposes the old image through its setter.
                                        // BackImg is cleared so the new bitmap has only one owner.
                                        Items[i].BackImg = null;
                                        RenderBitmap(Items[i].Img, Items[i].Bounds, 1);
                                    }
                                }
                                else
                                {
                                    // A first appearance, with no BackImg. The image opens from a
                                    // vertical centre line to full width over 10 frames, with
                                    // TransTick dropping 0.1 per frame, while it fades in.
                                    if (Items[i].TransTick > 0)
                                    {
                                        // wid is the inset on each side. A 138-pixel tile at
                                        // TransTick 0.6 has wid 41.4 and draws 55.2 pixels wide at
                                        // opacity 0.4. At TransTick 1 the width is 0, and
                                        // RenderBitmap skips it.
                                        float wid = Items[i].Bounds.Width*(Items[i].TransTick/2);
                                        float fn = 1 - Items[i].TransTick;
                                        if (fn < 0) fn = 0;
                                        if (fn > 1) fn = 1;
                                        RenderBitmap(Items[i].Img,
                                                     new RectangleF(Items[i].Bounds.Left + wid, Items[i].Bounds.Top,
                                                                    Items[i].Bounds.Width - wid*2, Items[i].Bounds.Height),
                                                     (float) fn);
                                        Items[i].TransTick -= 0.1f;
                                    }
                                    else
                                    {
                                        RenderBitmap(Items[i].Img, Items[i].Bounds, 1);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // Draws the triangles without antialiasing. Nothing sets the mode back, so after
                // the first frame the tiles are drawn aliased as well.
                RenderTarget2D.AntialiasMode = AntialiasMode.Aliased;

                {
                    // Left quarter: top-left corner, centre, bottom-left corner. The geometry,
                    // stops and brush of each triangle are rebuilt from Edges every frame, which
                    // is how Tick's colour changes reach the screen.
                    var leftTri = new PathGeometry(Factory2D);
                    using (var path = leftTri.Open())
                    {
                        Vector2 p1 = new Vector2(0, 0);
                        Vector2 p2 = new Vector2(Width / 2f, Height / 2f);
                        Vector2 p3 = new Vector2(0, Height);
                        path.BeginFigure(p1, FigureBegin.Filled);
                        path.AddLine(p2);
                        path.AddLine(p3);
                        path.EndFigure(FigureEnd.Closed);
                        path.Close();
                    }
                    // Create a List of GradientsStops
                    var gradientStops = new GradientStopCollection(RenderTarget2D, new[] {
                                                                   new GradientStop {Color = Edges[0], Position = 0.0f},
                                                                   new GradientStop {Color = Edges[1], Position = 0.5f},
                                                                   new GradientStop
                                                                       {
                                                                           Color = Edges[0],
                                                                           Position = 1.0f
                                                                       }
                                                               });

                    // Create the Linear gradient brush.
                    var lineargradientbrush = new LinearGradientBrush(
                        RenderTarget2D,
                        new LinearGradientBrushProperties
                            {
                                StartPoint = new Vector2(0,0),
                                EndPoint = new Vector2(Width, Height)
                            },
                        gradientStops);
                    // The gradient colours carry Edges' alpha, so the tiles stay visible through
                    // the tint.
                    RenderTarget2D.FillGeometry(leftTri, lineargradientbrush);
                    lineargradientbrush.GradientStopCollection.Dispose();
                    lineargradientbrush.Dispose();
                    gradientStops.Dispose();
                    leftTri.Dispose();
                }
            

            {
                    // Top quarter: top-left corner, centre, top-right corner. Like every triangle,
                    // its gradient runs along the diagonal from (0,0) to (Width, Height).
                    var TopTri = new PathGeometry(Factory2D);
                    using (var path = TopTri.Open())
                    {
                        Vector2 p1 = new Vector2(0, 0);
                        Vector2 p2 = new Vector2(Width / 2f, Height / 2f);
                        Vector2 p3 = new Vector2(Width, 0);
                        path.BeginFigure(p1, FigureBegin.Filled);
                        path.AddLine(p2);
                        path.AddLine(p3);
                        path.EndFigure(FigureEnd.Closed);
                        path.Close();
                    }
                    // Create a List of GradientsStops
                    var gradientStops = new GradientStopCollection(RenderTarget2D, new[] {
                                                                   new GradientStop {Color = Edges[0], Position = 0.0f},
                                                                   new GradientStop {Color = Edges[1], Position = 0.5f},
                                                                   new GradientStop
                                                                       {
                                                                           Color = Edges[2],
                                                                           Position = 1.0f
                                                                       }
                                                               });

                    // Create the Linear gradient brush.
                    var lineargradientbrush = new LinearGradientBrush(
                        RenderTarget2D,
                        new LinearGradientBrushProperties
                            {
                                StartPoint = new Vector2(0,0),
                                EndPoint = new Vector2(Width, Height)
                            },
                        gradientStops);
                    RenderTarget2D.FillGeometry(TopTri, lineargradientbrush);
                    lineargradientbrush.GradientStopCollection.Dispose();
                    lineargradientbrush.Dispose();
                    gradientStops.Dispose();
                    TopTri.Dispose();
                }

                {
                    // Right quarter: top-right corner, centre, bottom-right corner.
                    var RightTri = new PathGeometry(Factory2D);
                    using (var path = RightTri.Open())
                    {
                        Vector2 p1 = new Vector2(Width, 0);
                        Vector2 p2 = new Vector2(Width / 2f, Height / 2f);
                        Vector2 p3 = new Vector2(Width, Height);
                        path.BeginFigure(p1, FigureBegin.Filled);
                        path.AddLine(p2);
                        path.AddLine(p3);
                        path.EndFigure(FigureEnd.Closed);
                        path.Close();
                    }
                    // Create a List of GradientsStops
                    var gradientStops = new GradientStopCollection(RenderTarget2D, new[] {
                                                                   new GradientStop {Color = Edges[2], Position = 0.0f},
                                                                   new GradientStop {Color = Edges[1], Position = 0.5f},
                                                                   new GradientStop
                                                                       {
                                                                           Color = Edges[2],
                                                                           Position = 1.0f
                                                                       }
                                                               });

                    // Create the Linear gradient brush.
                    var lineargradientbrush = new LinearGradientBrush(
                        RenderTarget2D,
                        new LinearGradientBrushProperties
                            {
                                StartPoint = new Vector2(0,0),
                                EndPoint = new Vector2(Width, Height)
                            },
                        gradientStops);
                    RenderTarget2D.FillGeometry(RightTri, lineargradientbrush);
                    lineargradientbrush.Dispose();
                    gradientStops.Dispose();
                    RightTri.Dispose();
                }

                {
                    // Bottom quarter: bottom-right corner, centre, bottom-left corner, with the
                    // same stops as the top quarter.
                    var BottomTri = new PathGeometry(Factory2D);
                    using (var path = BottomTri.Open())
                    {
                        Vector2 p1 = new Vector2(Width, Height);
                        Vector2 p2 = new Vector2(Width / 2f, Height / 2f);
                        Vector2 p3 = new Vector2(0, Height);
                        path.BeginFigure(p1, FigureBegin.Filled);
                        path.AddLine(p2);
                        path.AddLine(p3);
                        path.EndFigure(FigureEnd.Closed);
                        path.Close();
                    }
                    // Create a List of GradientsStops
                    var gradientStops = new GradientStopCollection(RenderTarget2D, new[] {
                                                                   new GradientStop {Color = Edges[0], Position = 0.0f},
                                                                   new GradientStop {Color = Edges[1], Position = 0.5f},
                                                                   new GradientStop
                                                                       {
                                                                           Color = Edges[2],
                                                                           Position = 1.0f
                                                                       }
                                                               });

                    // Create the Linear gradient brush.
                    var lineargradientbrush = new LinearGradientBrush(
                        RenderTarget2D,
                        new LinearGradientBrushProperties
                            {
                                StartPoint = new Vector2(0,0),
                                EndPoint = new Vector2(Width, Height)
                            },
                        gradientStops);
                    RenderTarget2D.FillGeometry(BottomTri, lineargradientbrush);
                    lineargradientbrush.GradientStopCollection.Dispose();
                    lineargradientbrush.Dispose();
                    gradientStops.Dispose();
                    BottomTri.Dispose();
                }
                // Status 0 (fading out) uses the transparency as the opacity, and status 1 (fading
                // in) uses its complement. For example, status 1 with transparency 0.4 gives 0.6.
                float ctrlOp = ControlsStatus == 0 ? ControlsTransparency : 1 - ControlsTransparency;
                if (ControlsStatus==1 || ctrlOp>0)
                {
                    // MousePosition is in screen coordinates, so it is converted to client pixels
                    // for the hover test. Hover is only checked when a frame is drawn.
                    var pt = this.PointToClient(System.Windows.Forms.Control.MousePosition);
                    SharpDX.Point mouse = new SharpDX.Point(pt.X,pt.Y);

                    var idleOpacity = 0.6f;
                    var hoverOpacity = 1f;

                    // Idle buttons reach at most 0.6 and hovered buttons 1, both scaled by the
                    // fade. At ctrlOp 0.5 they draw at 0.3 and 0.5.
                    idleOpacity = idleOpacity*ctrlOp;
                    hoverOpacity = hoverOpacity*ctrlOp;

                    // The minimise rectangle shows the SysIco pair.
                    if (rcSysMin.Contains(mouse))
                    {
                        RenderTarget2D.DrawBitmap(SysIcoH, rcSysMin, hoverOpacity, BitmapInterpolationMode.Linear);
                    }
                    else
                    {
                        RenderTarget2D.DrawBitmap(SysIco, rcSysMin, idleOpacity, BitmapInterpolationMode.Linear);
                    }

                    if (rcSysClose.Contains(mouse))
                    {
                        RenderTarget2D.DrawBitmap(SysCloseH, rcSysClose, hoverOpacity, BitmapInterpolationMode.Linear);
                    }
                    else
                    {
                        RenderTarget2D.DrawBitmap(SysClose, rcSysClose, idleOpacity, BitmapInterpolationMode.Linear);
                    }


                    if (rcSysMax.Contains(mouse))
                    {
                        // The full-screen rectangle shows the SysMin pair while FullScreen is on
                        // and the SysMax pair otherwise.
                        RenderTarget2D.DrawBitmap(FullScreen ? SysMinH : SysMaxH, rcSysMax, hoverOpacity, BitmapInterpolationMode.Linear);
                    }
                    else
                    {
                        RenderTarget2D.DrawBitmap(FullScreen ? SysMin : SysMax, rcSysMax, idleOpacity, BitmapInterpolationMode.Linear);
                    }


                }

                // Presents the frame. If this or any earlier call throws, the catch below drops
                // the frame.
                RenderTarget2D.EndDraw();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws b stretched into rc at opacity t, capped at 1. It skips zero or negative opacity,
        /// zero-sized rectangles and null or disposed bitmaps, so the transition code can call it
        /// at either end of its ranges, and it swallows drawing errors.
        /// </summary>
        private void RenderBitmap(Bitmap b, RectangleF rc, float t)
        {
            try
            {
                if (t <= 0) return;
                if (rc.Width == 0 || rc.Height == 0 || b==null || b.IsDisposed) return;
                if (t > 1) t = 1;
                RenderTarget2D.DrawBitmap(b, rc, t, BitmapInterpolationMode.Linear);
            }
            catch
            {
            }
        }

        #endregion
        #region Overrides
        protected override void OnResize(EventArgs e)
        {
            // InitializeComponent's size comes before the render target and buttons exist.
            if (SysClose == null) { base.OnResize(e); return; }
            // The buttons sit 20 pixels apart near the right edge at y 17, each sized from a
            // button image. A width of 637 puts close at x 609, full-screen at 589 and minimise at
            // 569.
            rcSysClose = new RectangleF(this.Width - 28, 17, SysClose.Size.Width, SysClose.Size.Height);
            rcSysMax = new RectangleF(this.Width - 48, 17, SysIco.Size.Width, SysIco.Size.Height);
            rcSysMin = new RectangleF(this.Width - 68, 17, SysMax.Size.Width, SysMax.Size.Height);

            // Keeps the render target's pixel size equal to the control, so drawing coordinates
            // keep matching client pixels.
            RenderTarget2D.Resize(new Size2(Size.Width, Size.Height)); 
            base.OnResize(e);
        }
        /// <summary>
        /// Draws with Direct2D instead of GDI+. base.OnPaint is not called, so Paint event handlers
        /// are not raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            ControlRender();
        }


        /// <summary>
        /// For example, a low word of 0xFFF6 gives x = -10, as for a cursor on a monitor to the
        /// left of the primary one.
        /// </summary>
        private System.Drawing.Point PointFromLParam(IntPtr lParam)
        {
            // The low word is x and the high word y, each sign-extended by the cast to short.
            int x = (short)(lParam.ToInt32() & 0xFFFF);
            int y = (short)((lParam.ToInt32() >> 16) & 0xFFFF);
            return new System.Drawing.Point(x, y);
        }

        /// <summary>
        /// Answers WM_NCHITTEST with HTTRANSPARENT (-1) for an 8-pixel band at each edge and for
        /// the top 80 pixels outside the three buttons, so those hit tests go to the window
        /// underneath in the same thread. Hits on the buttons and the rest of the body fall through
        /// to base.WndProc and reach the mouse handlers.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)

        {
            const int WM_NCHITTEST = 0x84;  // Sent when the cursor is moved. or a mouse button is pressed or released
            if (m.Msg == WM_NCHITTEST)
            {
                // LParam holds the cursor in screen coordinates; converting it to client pixels
                // makes it comparable with the control size and the button rectangles.
                System.Drawing.Point pntLocation = this.PointToClient(this.PointFromLParam(m.LParam));
                if (pntLocation.X < RESIZE_VAL || pntLocation.X > this.Width - RESIZE_VAL)
                {
                    m.Result = (IntPtr)(-1);  // transparent in hit test - passes message to underlying dialog
                    return;
                }
                if (pntLocation.Y < RESIZE_VAL || pntLocation.Y > this.Height - RESIZE_VAL)
                {
                    m.Result = (IntPtr)(-1); // transparent in hit test
                    return;
                }

                // For example, (300, 40) is in the top band and outside the buttons, so it is
                // transparent, while a point inside rcSysClose goes on to OnMouseUp.
                if (pntLocation.Y < 80 && 
                    !rcSysClose.Contains(pntLocation.X,pntLocation.Y) &&
                    !rcSysMax.Contains(pntLocation.X, pntLocation.Y) &&
                    !rcSysMin.Contains(pntLocation.X, pntLocation.Y))
                {
                    m.Result = (IntPtr) (-1); // transparent in hit test
                    return;
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Escape or Backspace closes the viewer, and the method returns at once because
        /// CloseViewer has disposed this control. Keys arrive only while the control has focus,
        /// which ShowPatcher gives it and OnMouseMove takes back.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Back)
            {
                CloseViewer();
                e.Handled = true;
                return; 
            }

            base.OnKeyDown(e);
        }
        /// <summary>
        /// Countdown until the window controls start to fade out
        /// </summary>
        private int ControlsTimers = 0;
        /// <summary>
        /// Any mouse movement takes focus for key handling and sets the hide delay back to 160
        /// ticks (8 s). If the buttons were fading out or hidden, they restart fading in from
        /// transparency 1, which is opacity 0.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!Focused)
                Select();

            ControlsTimers = 160;
            if (ControlsStatus == 0)
            {
                // Show the controls again
                ControlsTransparency = 1;
                ControlsStatus = 1;
                Invalidate();
            }

            base.OnMouseMove(e);
        }
        /// <summary>
        /// The buttons are checked in the order close, minimise, full-screen, and each returns
        /// without setting the hide delay. After CloseViewer the control is disposed, so nothing
        /// else may run. Any other click acts like a mouse move for the buttons. base.OnMouseUp is
        /// not called, so the MouseUp event is not raised.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            SharpDX.Point mouse = new SharpDX.Point(e.X, e.Y);
            if (rcSysClose.Contains(mouse))
            {
                CloseViewer();
                return;
            }
            if (rcSysMin.Contains(mouse))
            {
                // Minimises the host form, not this control.
                ParentForm.WindowState = FormWindowState.Minimized;
                return;
            }
            if (rcSysMax.Contains(mouse))
            {
                FullScreen = !FullScreen;
                return;
            }

            ControlsTimers = 160;
            if (ControlsStatus == 0)
            {
                // Show the controls again
                ControlsTransparency = 1;
                ControlsStatus = 1;
                Invalidate();
            }
        }


        /// <summary>
        /// Host form set by ShowPatcher. The buttons, keys, full screen and close all act on it, so
        /// it must be set before they are used. Dispose clears it.
        /// </summary>
        public Form parentForm;
        /// <summary>
        /// Host form padding saved by ShowPatcher, which sets the padding to zero so the control
        /// fills the form; CloseViewer puts it back.
        /// </summary>
        public Padding ParentPadding;
        public Form ParentForm
        {
            get { return parentForm; }
            set
            {
                parentForm = value;
            }
        }
        /// <summary>
        /// Turning it on maximises the host form, removes its border and gives it a new borderless
        /// owner form sized to the primary screen. Turning it off closes that owner and restores
        /// the saved border style and window state. Setting the current value does nothing.
        /// </summary>
        public bool FullScreen
        {
            get { return bFullScreen; }
            set
            {
                if (!ShowFullScreen) return;
                if (bFullScreen == value) return;

                // Set before the owner form is closed. Closing raises f_FormClosing, which sets
                // FullScreen to false again, and that nested call returns early because the value
                // already matches.
                bFullScreen = value;
                if (bFullScreen)
                {
                    previousBorderStyle = ParentForm.FormBorderStyle;
                    previousWindowState = ParentForm.WindowState;
                    ParentForm.WindowState = FormWindowState.Maximized;

                    // The owner is a separate top-level form. Windows Forms keeps an owned form
                    // above its owner, so the host stays in front of this screen-sized window.
                    Form owner = new Form
                                     {
                                         ShowInTaskbar = false,
                                         ShowIcon = false,
                                         FormBorderStyle = System.Windows.Forms.FormBorderStyle.None
                                     };
                    // Closing the owner by any route leaves full screen through f_FormClosing.
                    owner.FormClosing += f_FormClosing;
                    ParentForm.Owner = owner;
                    ParentForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                    // Placed at (-1, -1) with the primary screen's size, so it reaches one pixel
                    // past the top and left edges and stops one pixel short of the right and
                    // bottom.
                    owner.Left = -1;
                    owner.Top = -1;
                    owner.Width = Screen.PrimaryScreen.Bounds.Width;
                    owner.Height = Screen.PrimaryScreen.Bounds.Height;
                    owner.Show();
                    // Takes focus back for this control after the owner form is shown, so Escape
                    // and Backspace keep reaching OnKeyDown.
                    Select();
                    return;
                }

                // The owner is detached before it is closed, because closing a form also closes
                // the forms it owns, and that would close the host.
                Form f = ParentForm.Owner;
                ParentForm.Owner = null;
                f.Close();
                // Restores the saved border style and window state.
                ParentForm.FormBorderStyle = previousBorderStyle;
                ParentForm.WindowState = previousWindowState;
                Select();
            }
        }
        /// <summary>
        /// Undoes ShowPatcher. It leaves full screen while ParentForm is still set, removes this
        /// control from the host, restores the padding, and shows every control left in the host
        /// whatever its visibility was before, then disposes this control. The instance must not be
        /// used afterwards.
        /// </summary>
        public void CloseViewer()
        {
            if (FullScreen) FullScreen = false;


            // Clearing ActiveControl first means the form is not left pointing at a control that
            // is about to be removed and disposed.
            if (ParentForm.ActiveControl==this)
                ParentForm.ActiveControl = null;

            ParentForm.Controls.Remove(this);
            ParentForm.Padding = ParentPadding;
            foreach (Control c in ParentForm.Controls)
                c.Show();
            Dispose();
            GC.Collect();
        }
        /// <summary>
        /// Runs whenever the owner form closes, including the close done by the FullScreen setter
        /// itself; in that case it does nothing, because FullScreen is already false.
        /// </summary>
        void f_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (FullScreen) FullScreen = false;
        }
        /// <summary>
        /// Shows the patcher inside the given form, using the given image files.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="folders"></param>
        public static void ShowPatcher(Form parent, string[] folders)
        {
            // Constructing the control creates its window handle and render target and starts the
            // timer before it is placed in the form.
            ZunePatcher gp = new ZunePatcher();
            gp.ParentForm = parent;
            gp.ParentPadding = parent.Padding;

            // KeyPreview makes the host form receive key events before the focused control does.
            parent.KeyPreview = true;
            // Hides every existing control; CloseViewer shows all controls in the form again.
            foreach (Control c in parent.Controls)
                c.Hide();
            parent.Padding = new Padding(0, 0, 0, 0);
            parent.Controls.Add(gp);
            gp.Dock = DockStyle.Fill;
            gp.Name = "ThePatcher";
            // Giving the control focus lets Escape and Backspace reach OnKeyDown.
            parent.ActiveControl = gp;

            try
            {
                // Each entry is stored as an image path. Tiles only get paths in AssignImages, so
                // the paths must be added first.
                for (int x = 0; x < folders.Length; x++)
                    gp.AddFilename(folders[x]);
                gp.AssignImages();

            }
            catch { }

            gp = null;
        }
        /// <summary>
        /// Releases everything the constructor created, plus the tiles. Disposing a tile sets its
        /// Parent to null, and pending load callbacks check that so they free the shared load slot
        /// without touching this control. When this runs on the UI thread, as from CloseViewer, the
        /// timer cannot tick partway through.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();

                if (parentForm != null)
                    parentForm = null;


                if (Factory2D != null)
                {
                    Factory2D.Dispose();
                    Factory2D = null;
                }
                if (FactoryDWrite != null)
                {
                    FactoryDWrite.Dispose();
                    FactoryDWrite = null;
                }
                if (RenderTarget2D != null)
                {
                    RenderTarget2D.Dispose();
                    RenderTarget2D = null;
                }
                if (SysCloseH != null)
                {
                    SysCloseH.Dispose();
                    SysCloseH = null;
                }
                if (SysClose != null)
                {
                    SysClose.Dispose();
                    SysClose = null;
                }
                if (SysIcoH != null)
                {
                    SysIcoH.Dispose();
                    SysIcoH = null;
                }
                if (SysIco != null)
                {
                    SysIco.Dispose();
                    SysIco = null; 
                }
                if (SysMaxH != null)
                {
                    SysMaxH.Dispose();
                    SysMaxH = null;
                }
                if (SysMax != null)
                {
                    SysMax.Dispose();
                    SysMax = null;
                }
                if (SysMinH != null)
                {
                    SysMinH.Dispose();
                    SysMinH = null;
                }
                if (SysMin != null)
                {
                    SysMin.Dispose();
                    SysMin = null;
                }
                if (Items!=null && Items.Count>0)
                {
                    foreach (PatchItem it in Items) it.Dispose();
                    Items.Clear();
                }

                if (WTimer != null)
                {
                    WTimer.Dispose();
                    WTimer = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The size set here is also the render target's first pixel size.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "ZunePatcher";
            this.Size = new System.Drawing.Size(637, 346);
            this.ResumeLayout(false);
        }

        #endregion
        #region SubClasses
        /// <summary>
        /// Builds one tile's pixels on a worker thread. It takes the shell thumbnail of Filename,
        /// draws it in grayscale, centred and cropped to Bounds, converts it to premultiplied RGBA
        /// in tempStream, and raises LoadImage, or LoadFailed if that did not complete. The
        /// Direct2D bitmap is created by the LoadImage handler, so this class never touches the
        /// render target.
        /// </summary>
        public class DXBitmapPatcherLoader
        {
            public string Filename;
            /// <summary>
            /// Pixel rows for the tile, allocated by LoadAsync and positioned at 0 when LoadImage
            /// is raised; the LoadImage handler takes ownership and disposes it.
            /// </summary>
            public SharpDX.DataStream tempStream;
            /// <summary>
            /// The integer width and height of Bounds; stride is Width*4 with no row padding.
            /// </summary>
            public SharpDX.Size2 size;
            public int stride;
            /// <summary>
            /// The tile rectangle, used only for its size: choosing the thumbnail, scaling, and the
            /// output dimensions.
            /// </summary>
            public RectangleF Bounds; 
            
            public delegate void ImageLoadEvent(DXBitmapPatcherLoader sender);

            /// <summary>
            /// Raised on the loader thread, so handlers have to move to the UI thread themselves
            /// before using Direct2D.
            /// </summary>
            public event ImageLoadEvent LoadImage;
            public event ImageLoadEvent LoadFailed;
            public BitmapProperties bitmapProperties = new BitmapProperties(new PixelFormat(SharpDX.DXGI.Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));

            /// <summary>
            /// Scales w by h to cover the tile: wider images take the tile's height, others its
            /// width. For a 138 by 138 tile, 256×192 becomes 184×138 and 192×256 becomes 138×184,
            /// and the overflow is cropped because the target is only tile-sized. A zero dimension
            /// throws, which ends the load as a failure.
            /// </summary>
            private Size ScaleImage(int w, int h)
            {
                int nh,nw = 0;
                if (w>h)
                {
                    nh = (int) this.Bounds.Height;
                    return new Size(nh*w/h, nh);
                }

                nw = (int) this.Bounds.Width;
                nh = nw*h/w;

                return new Size(nw, nh);
            }

            /// <summary>
            /// Runs all GDI+ work on a new foreground thread (IsBackground is left false, so a
            /// running load keeps the process alive until it ends). LoadFailed is raised whenever
            /// LoadImage did not return normally, as long as it has a handler.
            /// </summary>
            public void LoadAsync()
            {
                Thread LoadThread = new Thread(
                    () =>
                        {
                            bool loaded = false;
                            try
                            {
                                var file = Microsoft.WindowsAPICodePack.Shell.ShellFile.FromFilePath(this.Filename);
                                System.Drawing.Image bmp;

                                // Tiles wider than 200 pixels use the large thumbnail and smaller
                                // ones the medium one. A 3-cell tile is 208 wide and takes the
                                // large thumbnail; a 2-cell tile is 138 wide and takes the medium
                                // one.
                                if (this.Bounds.Width > 200)
                                {
                                    bmp =  file.Thumbnail.LargeBitmap;
                                    
                                } else
                                {
                                    bmp = file.Thumbnail.MediumBitmap;
                                }
                                Size ns = this.ScaleImage(bmp.Width,bmp.Height);

                                // The target is exactly the tile's size in pixels, so at full size
                                // the tile bitmap is drawn 1:1.
                                using (System.Drawing.Bitmap destImage = new System.Drawing.Bitmap((int)this.Bounds.Width, (int)this.Bounds.Height))
                                {
                                    // Negative offsets centre an oversized image and let its edges
                                    // fall outside; a 184-wide image in a 138-wide tile gets left
                                    // = -23.
                                    int left = ((int) this.Bounds.Width - ns.Width)/2;
                                    int top = ((int) this.Bounds.Height - ns.Height)/2;
                                    using (var graphics = System.Drawing.Graphics.FromImage(destImage))
                                    {
                                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                                        // GDI+ colour-matrix rows are input R, G, B, A and a
                                        // translation row. Every output colour channel gets 0.3R +
                                        // 0.59G + 0.11B, a luminance grayscale, and alpha passes
                                        // through. For example, R 200, G 100, B 50 gives about
                                        // 124.5 in all three.
                                        ColorMatrix cm = new ColorMatrix(
                                            new float[][]{
                                                 new float[]{0.3f,0.3f,0.3f,0f,0f}, 
                                                 new float[]{0.59f,0.59f,0.59f,0f,0f}, 
                                                 new float[]{0.11f,0.11f,0.11f,0f,0f}, 
                                                 new float[]{0,0,0,1,0f}, 
                                                 new float[]{0.00f,0f,0.00f,0,1}});
                                        ImageAttributes ia = new ImageAttributes();
                                        ia.SetColorMatrix(cm);

                                        graphics.DrawImage(bmp, new System.Drawing.Rectangle(left, top, ns.Width, ns.Height),
                                            0,0,bmp.Width, bmp.Height, System.Drawing.GraphicsUnit.Pixel, ia);
                                    }

                                    var sourceArea = new Rectangle(0, 0, destImage.Width, destImage.Height);

                                    this.bitmapProperties =
                                        new BitmapProperties(new PixelFormat(SharpDX.DXGI.Format.R8G8B8A8_UNorm,
                                                                         AlphaMode.Premultiplied));
                                    this.size = new Size2(destImage.Width, destImage.Height);
                                    this.stride = destImage.Width*4;
                                    // Allocated for each load and handed to the LoadImage handler;
                                    // if anything below fails, it is closed and the field is
                                    // cleared.
                                    this.tempStream= new SharpDX.DataStream(destImage.Height*this.stride, true, true);
                                    try
                                    {
                                        // Uses the same premultiplied lock, single copy and
                                        // blue–red swap as LoadFromBitmap, giving RGBA rows for
                                        // R8G8B8A8_UNorm.
                                        var bitmapData = destImage.LockBits(sourceArea,
                                                                            ImageLockMode.ReadOnly,
                                                                            System.Drawing.Imaging.
                                                                                PixelFormat.
                                                                                Format32bppPArgb);

                                        byte[] pixels = new byte[destImage.Height*this.stride];
                                        Marshal.Copy(bitmapData.Scan0, pixels, 0, pixels.Length);
                                        int bytesPerPixel = 4;
                                        int bmpw = destImage.Width;
                                        System.Threading.Tasks.Parallel.For(0, destImage.Height, (y) =>
                                        {
                                            for (int x = 0; x < bmpw; x++)
                                            {
                                                int idx = y*this.stride + x*bytesPerPixel;
                                                byte tb = pixels[idx + 0];
                                                pixels[idx + 0] = pixels[idx + 2];
                                                pixels[idx + 2] = tb;
                                            }
                                        });

                                        this.tempStream.WriteRange(pixels, 0, destImage.Height*this.stride);

                                        destImage.UnlockBits(bitmapData);
                                        this.tempStream.Position = 0;

                                        // The handler runs synchronously on this thread, and
                                        // PatchItem's handler waits for the UI thread, so loaded
                                        // is set only after the bitmap has been built from the
                                        // stream.
                                        this.LoadImage.Invoke(this);
                                        loaded = true;


                                    }
                                    catch
                                    {
                                        this.tempStream.Close();
                                        this.tempStream.Dispose();
                                        this.tempStream = null;

                                    }
                                }
                            }catch{}

                            // Failures from both the inner and outer blocks end here, because
                            // loaded is set only after LoadImage returns.
                            if (!loaded && this.LoadFailed != null)
                                this.LoadFailed(this);

                        })
                {
                    Name = "ZunePatcher.LoadAsynch",
                };
                LoadThread.Start();
            }


        }

        #endregion

        /// <summary>
        /// One tile: its screen rectangle, chosen file, current and incoming Direct2D bitmaps,
        /// transition counter and load status. Loads run through DXBitmapPatcherLoader and finish
        /// on the UI thread through the owning ZunePatcher.
        /// </summary>
        public class PatchItem : IDisposable
        {
            /// <summary>
            /// ControlRender loads Idle tiles, Loading marks a first load in progress, Loaded tiles
            /// are drawn and may be reloaded by Tick, and Error tiles are neither drawn nor
            /// retried.
            /// </summary>
            public enum StatusValues
            {
                Idle,
                Loading,
                Loaded,
                Error,
                Refresh
            };

            /// <summary>
            /// Static, so it is shared by every tile of every viewer in the process, and LoadImage
            /// starts a load only while it is 0. LoadImage raises it on the UI thread, and it drops
            /// again when a load completes or fails.
            /// </summary>
            private static int ThreadRunning;
            private Bitmap img;
            private Bitmap backImg;
            /// <summary>
            /// Transition progress. It is set to 1 when a load lands and counted down by
            /// ControlRender: 0.1 per frame for a first appearance, 0.03 for a cross-fade. Zero or
            /// less means no transition, which Tick requires before reloading.
            /// </summary>
            public float TransTick = 0;

            public RectangleF Bounds;
            public string FileName;
            private StatusValues status;
            public ZunePatcher Parent;

            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Clears Parent first, which pending load callbacks use to tell that the tile is gone,
            /// then releases both bitmaps. The finalizer path releases nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Parent = null;
                    if (img != null)
                    {
                        img.Dispose();
                        img = null;
                    }
                    if (BackImg != null)
                    {
                        BackImg.Dispose();
                        BackImg = null;
                    }
                    if (Parent != null)
                        Parent = null;
                }
            }
            ~PatchItem()
            {
                Dispose(false);
            }
            #endregion


            /// <summary>
            /// Setting Loaded while Img is null stores Idle instead, so a tile left without an
            /// image goes back into ControlRender's load queue.
            /// </summary>
            public StatusValues Status
            {
                get { return status; }
                set
                {
                    status = value;
                    if (status == StatusValues.Loaded && Img == null)
                        status = StatusValues.Idle;
                }
            }

            /// <summary>
            /// Assigning disposes the previous bitmap first, so the old value must not be kept
            /// anywhere else, and assigning the same bitmap again would dispose it.
            /// </summary>
            public Bitmap Img
            {
                get { return img; }
                set
                {
                    if (img != null)
                    {
                        img.Dispose();
                        img = null;
                    }
                    img = value;
                }
            }

            /// <summary>
            /// Unlike Img, assigning does not dispose the previous value; ControlRender moves it
            /// into Img and then clears it.
            /// </summary>
            public Bitmap BackImg
            {
                get { return backImg; }
                set { backImg = value; }
            }

            public PatchItem(ZunePatcher parent)
            {
                Parent = parent;
            }

            /// <summary>
            /// Starts loading FileName unless the parent's render target is gone or another load
            /// holds the slot. Only an Idle tile moves to Loading, and a Loaded tile keeps its
            /// status, which sends the result to BackImg for a cross-fade. Handlers are attached
            /// before LoadAsync so the thread cannot finish unobserved.
            /// </summary>
            public void LoadImage()
            {
                if (Parent.RenderTarget2D==null) return;
                if (ThreadRunning > 0) return;
                if (Status == StatusValues.Idle)
                    Status = StatusValues.Loading;
                ThreadRunning++;
                DXBitmapPatcherLoader dxb = new DXBitmapPatcherLoader
                                                {
                                                    Filename = FileName,
                                                    Bounds = this.Bounds
                                                };
                dxb.LoadImage += dxb_LoadImage;
                dxb.LoadFailed += dxb_LoadFailed;
                dxb.LoadAsync();
            }

            void dxb_LoadImage(DXBitmapPatcherLoader sender)
            {
                // Invoke blocks the loader thread until this runs on the UI thread, where the
                // render target was created and all drawing happens. The stream is copied into the
                // Direct2D bitmap and disposed here, so the loader must not touch it once the
                // event returns. A tile disposed meanwhile has no viewer, but still frees the
                // loader for the other tiles.
                if (Parent == null) { sender.tempStream.Dispose(); ThreadRunning--; return; }
                Parent.Invoke(new MethodInvoker(()=>
                    {
                        if (Status==StatusValues.Loading)
                        {
                            // Loading means a first load, so the bitmap becomes Img. Otherwise Img
                            // is on screen and the new bitmap waits in BackImg for ControlRender's
                            // cross-fade.
                            Img = new Bitmap(
                                Parent.RenderTarget2D,
                                sender.size, sender.tempStream,
                                sender.stride, sender.bitmapProperties);
                        } else
                        {
                            BackImg = new Bitmap(
                                Parent.RenderTarget2D,
                                sender.size, sender.tempStream,
                                sender.stride, sender.bitmapProperties);
                        }
                        sender.tempStream.Close();
                        sender.tempStream.Dispose();

                        TransTick = 1; // Start the transition
                        Status = StatusValues.Loaded;
                        // ThreadRunning lets one load run at a time, and only the load in flight
                        // lowers it, which is why a plain counter is enough.
                        ThreadRunning--;
                    }
                    ));
            }

            /// <summary>
            /// A first load in the Loading state becomes Error, while a failed reload leaves the
            /// tile Loaded with its current image. BeginInvoke queues the update without blocking
            /// the loader thread.
            /// </summary>
            void dxb_LoadFailed(DXBitmapPatcherLoader sender)
            {
                if (Parent == null) { ThreadRunning--; return; }
                try
                {
                    Parent.BeginInvoke(new MethodInvoker(() =>
                        {
                            if (Status == StatusValues.Loading)
                                Status = StatusValues.Error;
                            ThreadRunning--;
                        }));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Host form location and size, saved and restored by Fullscreen().
        /// </summary>
        private struct ClientRect
        {
            public System.Drawing.Point location;
            public int width;
            public int height;
        }
    }
}
