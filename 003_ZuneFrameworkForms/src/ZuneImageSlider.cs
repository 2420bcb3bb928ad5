#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;

#endregion

namespace ZuneFramework.Forms
{
    /// <summary>
    /// A scrollable gallery of image thumbnails with hover, fade-in and sliding effects
    /// </summary>
    [ToolboxBitmap(typeof(PictureBox))]
    public partial class ZuneImageSlider : Control
    {
        #region DisplayImageArg

        /// <summary>
        /// Carries a file name to DisplayFullSizeImage handlers; GetItemFullImageFileName creates
        /// one from the item's Filename with Load true and reads both fields back after the handler
        /// returns.
        /// </summary>
        public class DisplayImageArg
        {
            /// <summary>
            /// A handler may replace this path; GetItemFullImageFileName returns whatever it holds
            /// afterwards, as long as Load is still true.
            /// </summary>
            public string Filename;
            /// <summary>
            /// Starts true; a handler that sets it false makes GetItemFullImageFileName return null
            /// instead of a path.
            /// </summary>
            public bool Load;

            public DisplayImageArg(string file)
            {
                Filename = file;
                Load = true;
            }
        }


        #endregion

        #region DragSpeedControl

        /// <summary>
        /// Momentum scrolling for Sliding mode. It listens to the owner's left-button mouse events,
        /// moves Scroller by each drag step and turns the last step into Speed on release. The
        /// owner's DoAnimationMotion timer tick then decays Speed, applies it and clears
        /// RenderLock. Its handlers run on every left drag whatever the mode, but Scroller only
        /// shapes the layout while Sliding is true, because ScrollValue reads it only then.
        /// </summary>
        private class DragSpeedControl
        {
            /// <summary>
            /// Signed speed in pixels per second; DoAnimationMotion multiplies it by a fixed 0.05 s
            /// per tick. Positive values move toward the end of the content.
            /// </summary>
            public float Speed = 0;
            public float LastTime;
            /// <summary>
            /// Per-tick decay factor. Starting from 2000, Speed falls below 20, where a step is
            /// under one pixel, after about 44 ticks of 50 ms (roughly 2.2 s), having covered a
            /// little under 900 px because each step is truncated to whole pixels.
            /// </summary>
            public float Deceleration = 0.9f;
            /// <summary>
            /// Bound that MouseUp applies to the fling speed in both directions; the wheel in
            /// OnMouseWheel adds to Speed without this bound.
            /// </summary>
            public float MaxSpeed = 2000;
            /// <summary>
            /// Pixels the pointer moved along the scroll axis in the last accepted drag step,
            /// positive when it moved left or up; MouseUp reads it to size the fling and then
            /// zeroes it.
            /// </summary>
            public int DraggedDistance = 0;
            /// <summary>
            /// Fraction of the remaining overshoot that DoAnimationMotion pulls back on each tick
            /// once momentum has run out.
            /// </summary>
            public float SnapBack = 0.2f;
            /// <summary>
            /// Converts the last drag step into a fling speed: a final step of 12 px gives 600
            /// px/s, and one of 50 px gives 2500, which MaxSpeed clamps to 2000.
            /// </summary>
            public float DragDistanceFactor = 50;

            /// <summary>
            /// Set by MouseMove when it takes a drag step and cleared by every DoAnimationMotion
            /// tick, so at most one step is applied per 50 ms tick. Moves in between are ignored
            /// without updating PreviousPoint, so the next accepted step covers the whole distance
            /// since the last one. MouseUp sets a fling speed only while it is still set, meaning a
            /// step was taken since the last tick.
            /// </summary>
            public bool RenderLock = false;
            /// <summary>
            /// True between a left press and release; while set, DoAnimationMotion neither decays
            /// nor applies Speed, and the mouse wheel does not add to it.
            /// </summary>
            public bool MouseDragging = false;
            /// <summary>
            /// Pointer position at the press or at the last accepted drag step.
            /// </summary>
            public Point PreviousPoint = new Point(0, 0);
            /// <summary>
            /// Content length along the scroll axis in pixels, written through ScrollMaximum by
            /// FixScrollBars while Sliding is on; in the vertical layout it holds a height.
            /// </summary>
            public int MaxWidth = 0;

            public ZuneImageSlider Owner;
            /// <summary>
            /// Content offset in pixels; ScrollValue reports its negation, so scrolling toward the
            /// end makes it negative, and a positive value means the content has been pulled past
            /// its start.
            /// </summary>
            public int Scroller = 0;

            /// <summary>
            /// The control's OnMouseDown, OnMouseMove and OnMouseUp overrides call their base
            /// methods first, and those raise these events, so a drag step runs before the hover
            /// and hit-test logic of the same mouse event.
            /// </summary>
            public DragSpeedControl(ZuneImageSlider owner)
            {
                Owner = owner;
                Owner.MouseMove += new MouseEventHandler(Owner_MouseMove);
                Owner.MouseUp += new MouseEventHandler(Owner_MouseUp);
                Owner.MouseDown += new MouseEventHandler(Owner_MouseDown);

            }

            /// <summary>
            /// Only the left button starts a drag.
            /// </summary>
            private void Owner_MouseDown(object sender, MouseEventArgs e)
            {

                if (e.Button != MouseButtons.Left) return;
                MouseDown(e.Location);
            }

            private void Owner_MouseUp(object sender, MouseEventArgs e)
            {
                if (e.Button != MouseButtons.Left) return;
                MouseUp();
            }

            /// <summary>
            /// Fires for every move with the left button held; the owner's size is passed as the
            /// limit that ScrollItems uses to stop momentum beyond the leading edge.
            /// </summary>
            private void Owner_MouseMove( object sender,MouseEventArgs e)
            {
                if (e.Button != MouseButtons.Left) return;
                MouseMove(e.Location, Owner.Width, Owner.Height);
            }

            /// <summary>
            /// Takes one drag step along the active axis. With PreviousPoint.Y at 100 and a move to
            /// 90, DraggedDistance is 10 and Scroller drops by 10, so ScrollValue rises by 10 and
            /// the content follows the pointer upward.
            /// </summary>
            public void MouseMove(Point loc, int w,int h)
            {
                if (!RenderLock)
                {
                    RenderLock = true;
                    if (Owner.ScrollBars == ScrollBarsValues.Horizontal)
                    {
                        DraggedDistance = PreviousPoint.X - loc.X;
                        PreviousPoint = loc;
                        ScrollItems(DraggedDistance, w);
                    }
                    else
                    {
                        DraggedDistance = PreviousPoint.Y - loc.Y;
                        PreviousPoint = loc;
                        ScrollItems(DraggedDistance, h);
                    }
                }
            }

            /// <summary>
            /// Ends the drag and, if a step was taken since the last tick, keeps the content moving
            /// in the direction of that step.
            /// </summary>
            public void MouseUp()
            {
                MouseDragging = false;
                if (RenderLock)
                {
                    // We want this for reverse slow-down
                    Speed = Math.Min(Math.Max(DragDistanceFactor * DraggedDistance, -MaxSpeed), MaxSpeed);
                    // Cleared so that a later release without a new drag step cannot reuse this
                    // distance.
                    DraggedDistance = 0;
                }
            }

            /// <summary>
            /// Applies v pixels of scroll: Scroller drops by v, so a positive v moves toward the
            /// end. Before moving, it zeroes Speed when Scroller already lies beyond the whole
            /// content (below -MaxWidth) or more than sw pixels before the start. With MaxWidth
            /// 2000, a Scroller of -2050 stops the fling and leaves the pull-back to
            /// DoAnimationMotion.
            /// </summary>
            public void ScrollItems(int v,int sw)
            {
                if (Scroller < -MaxWidth || Scroller > sw)
                {
                    Speed = 0;
                }

                // A zero step skips the repaint.
                if (v != 0)
                {
                    Scroller -= v;
                    Owner.Invalidate();
                }
            }


            /// <summary>
            /// A press stops any fling at once and anchors the next drag step at the press point.
            /// </summary>
            public void MouseDown(Point loc)
            {
                Speed = 0;
                MouseDragging = true;
                PreviousPoint = loc;
            }
        }
        #endregion

        #region ImageItem

        /// <summary>
        /// One gallery entry and its thumbnail. Status drives OnPaint: -1 means not loaded yet, 0
        /// loading on a worker thread, 1 loaded with Image and ImageSize valid, and 2 failed.
        /// Animation is a 0 to 4 countdown that the owner's animation thread decrements and OnPaint
        /// turns into overlay opacity. Transparency is the 0 to 1 fade-in level raised by
        /// DoAnimationMotion.
        /// </summary>
        public class ImageItem
        {
            /// <summary>
            /// Raised by FxLoadImage on the loader thread after Image is assigned but before
            /// ImageSize and Status are updated, so handlers run on that worker thread.
            /// </summary>
            public delegate void ImageLoaded(object sender);
            public event ImageLoaded OnImageLoaded;

            /// <summary>
            /// The thumbnail drawn by OnPaint, already scaled to fit ItemSize once Status is 1.
            /// </summary>
            public Bitmap Image;
            /// <summary>
            /// Set to 4 when hover or a press begins or ends on this item, then decremented once
            /// per pass for each entry in the owner's ItemsAnimations list; OnPaint maps it to
            /// overlay alpha in fifths.
            /// </summary>
            public int Animation;
            public string Filename;
            public string Description;
            public string Tooltip;
            public ImageItemsCollection Owner;
            /// <summary>
            /// OnPaint draws this as a date only when it is later than DateTime.MinValue, which is
            /// also the default, so items built without a time show no date.
            /// </summary>
            public DateTime FileTime;
            public object Tag;
            /// <summary>
            /// Fade-in opacity from 0 to 1, applied through a color matrix when the owner's
            /// UseFadeIn is on.
            /// </summary>
            public float Transparency;
            /// <summary>
            /// Starts at -1 so the first paint of a visible cell calls LoadImage for file-based
            /// items.
            /// </summary>
            public int Status = -1;
            /// <summary>
            /// Size of the scaled thumbnail. It stays 0x0 until loading succeeds, so until then
            /// GetItemRect returns an empty rectangle and the item cannot be hovered or clicked.
            /// </summary>
            public Size ImageSize = new Size(0, 0);

            public ImageItem(ImageItemsCollection owner)
            {
                Owner = owner;
            }

            /// <summary>
            /// The description defaults to the file name without its extension, e.g. "beach" for
            /// "C:\pics\beach.jpg".
            /// </summary>
            public ImageItem(ImageItemsCollection owner, string file)
            {
                Owner = owner;
                Filename = file;
                Description = System.IO.Path.GetFileNameWithoutExtension(file);
            }

            public ImageItem(ImageItemsCollection owner, string file, string description, DateTime filetime)
            {
                Owner = owner;
                Filename = file;
                Description = description;
                FileTime = filetime;
            }

            public ImageItem(ImageItemsCollection owner, string file, string description, string tooltip)
            {
                Owner = owner;
                Filename = file;
                Description = description;
                Tooltip = tooltip;
            }

            /// <summary>
            /// Wraps an image already in memory, so Status is 1 at once and no loader thread is
            /// ever started for it. Filename is empty, so IsURL is false, and LoadFullImage falls
            /// back to Image when reading an empty path throws.
            /// </summary>
            public ImageItem(ImageItemsCollection owner, System.Drawing.Image i, string description, string tooltip)
            {
                Owner = owner;
                Filename = "";
                Image = i as Bitmap;
                ImageSize = i.Size;
                Description = description;
                Tooltip = tooltip;
                Status = 1;
            }

            /// <summary>
            /// Starts a background load unless one already ran (Status is not -1) or
            /// ConcurrentLoads workers are busy. In the second case the item stays at -1 and
            /// OnPaint calls again on a later paint; each finishing worker invalidates the owner,
            /// which brings that paint about.
            /// </summary>
            public void LoadImage()
            {
                if (Status >= 0 || Owner.Owner.RunningThreads >= Owner.Owner.ConcurrentLoads)
                {
                    return;
                }
                // The counter is raised here on the calling thread and lowered by the worker in
                // FxLoadImage, so it counts workers still running.
                Interlocked.Increment(ref Owner.Owner.RunningThreads);
                // Status moves to 0 before the thread starts, so a repaint in the meantime does
                // not start a second worker for the same item.
                Status = 0;
                (new Thread(FxLoadImage) { Name = "ImageItem.FxLoadImage", Priority = ThreadPriority.BelowNormal }).Start();
            }

            /// <summary>
            /// Upper-cases Filename and looks for "HTTP:" anywhere in it, so "http:" and "Http:"
            /// prefixes both count as URLs.
            /// </summary>
            public bool IsURL
            {
                get { return Filename.ToUpper().Contains("HTTP:"); }
            }

            /// <summary>
            /// Full-size image for the Ctrl+C copy in OnKeyDown, fetched through Extensions.FromURL
            /// for URLs or read with Image.FromFile otherwise. Any exception returns the thumbnail
            /// instead.
            /// </summary>
            public System.Drawing.Image LoadFullImage()
            {
                try
                {
                    if (IsURL)
                    {
                        return Extensions.FromURL(Image, Filename, ref FileTime);
                    }
                    return System.Drawing.Image.FromFile(Filename);
                }
                catch
                {
                    return Image;
                }
            }

            /// <summary>
            /// Worker-thread body started by LoadImage. It builds the thumbnail from one of three
            /// sources: for URLs, a server-side thumbnail folder named after ItemSize and then the
            /// full image; without CreateThumbnails, an in-memory thumbnail resized to ItemSize;
            /// with CreateThumbnails, a JPEG cache folder next to the file. It ends with Status 1
            /// on success or 2 on any exception, then releases its RunningThreads slot and
            /// invalidates the owner so the cell repaints.
            /// </summary>
            private void FxLoadImage()
            {
                try
                {
                    try
                    {
                        if (IsURL)
                        {
                            string folder = System.IO.Path.GetDirectoryName(Filename);
                            string name = System.IO.Path.GetFileName(Filename);
                            try
                            {
                                // The thumbnail URL inserts a WxH folder before the file name,
                                // named the same way as the local cache folder.
                                string thumbUrl = folder + string.Format("\\{0}x{1}\\", Owner.Owner.ItemSize.Width, Owner.Owner.ItemSize.Height) + name;
                                thumbUrl = thumbUrl.Replace("\\", "/").Replace("http:/", "http://");
                                Image = Extensions.FromURL(Image, thumbUrl, ref FileTime);
                            }
                            catch
                            {
                                // A failed thumbnail fetch is treated like a missing one and falls
                                // through to the full image below.
                                Image = null;
                            }
                            if (Image == null)
                            {
                                // With no thumbnail at the WxH location, the full image is fetched
                                // instead.
                                Image = Extensions.FromURL(Image, Filename, ref FileTime);
                            }
                        }
                        else if (!Owner.Owner.CreateThumbnails)
                        {
                            // The thumbnail from Extensions.GetThumbnail is resized again so it
                            // fits inside ItemSize.
                            Image = Extensions.GetThumbnail(Image, Filename, null, null);
                            Image = ResizeImage(Image, Owner.Owner.ItemSize.Width, Owner.Owner.ItemSize.Height) as Bitmap;
                        }
                        else
                        {
                            // Cache folder beside the source file, named after ItemSize. With
                            // "C:\pics\a.jpg" and 180x180 it is "C:\pics\180x180\", created on
                            // first use, and the cached file becomes "C:\pics\180x180\a.jpg".
                            string thumbFile = System.IO.Path.GetDirectoryName(Filename) + string.Format("\\{0}x{1}\\", Owner.Owner.ItemSize.Width, Owner.Owner.ItemSize.Height);
                            if (!System.IO.Directory.Exists(thumbFile))
                            {
                                System.IO.Directory.CreateDirectory(thumbFile);
                            }
                            thumbFile += System.IO.Path.GetFileName(Filename);
                            // A cached thumbnail is reused as it is, without checking whether the
                            // source file changed after it was written.
                            if (System.IO.File.Exists(thumbFile))
                            {
                                using (System.IO.FileStream fs = new System.IO.FileStream(thumbFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                                using (System.Drawing.Image decoded = System.Drawing.Image.FromStream(fs))
                                {
                                    // A copy, since the decoded image keeps reading its stream.
                                    Image = new Bitmap(decoded);
                                    fs.Close();
                                }
                            }
                            else
                            {
                                // With no cached file yet, ResizeImage scales the original and
                                // writes the JPEG cache file when it had to shrink it.
                                Image = ResizeImage(Filename, Owner.Owner.ItemSize.Width, Owner.Owner.ItemSize.Height, thumbFile) as Bitmap;
                            }
                        }

                        // Handlers run before ImageSize and Status change, so during the event the
                        // item still reports Status 0.
                        if (OnImageLoaded != null)
                        {
                            OnImageLoaded(this);
                        }
                        // ImageSize and then Status are set last because OnPaint draws with both
                        // as soon as it sees Status 1; a null Image throws here and ends at Status
                        // 2.
                        ImageSize = Image.Size;
                        Status = 1;
                    }
                    catch
                    {
                        // Any failure in the chosen source marks the item as failed; OnPaint then
                        // draws a gray frame and LoadImage never retries it.
                        Status = 2;
                    }
                    // Runs after both success and failure, so the slot is returned for the next
                    // waiting item.
                    Interlocked.Decrement(ref Owner.Owner.RunningThreads);
                    // The repaint shows the result and also gives items still waiting at Status -1
                    // their next chance to start loading.
                    Owner.Owner.Invalidate();
                }
                catch
                {
                }
            }

            /// <summary>
            /// Fits w x h inside mw x mh, keeping the aspect ratio and never enlarging. For 800x600
            /// into 180x180, width is capped to 180 and height becomes 600*180/800 = 135, giving
            /// 180x135. For 600x800, width 180 gives height 240, which is then capped to 180 with
            /// width 600*180/800 = 135, giving 135x180. Integer division truncates each computed
            /// side.
            /// </summary>
            public static Size ScaleImageEx(int w, int h, int mw, int mh)
            {
                if (w <= mw && h <= mh)
                {
                    return new Size(w, h);
                }
                int newWidth = w;
                int newHeight = h;
                if (newWidth > mw)
                {
                    newWidth = mw;
                    newHeight = h * newWidth / w;
                }
                if (newHeight > mh)
                {
                    newHeight = mh;
                    newWidth = w * newHeight / h;
                }
                return new Size(newWidth, newHeight);
            }

            /// <summary>
            /// Loads the original from disk and returns a copy that fits inside the maximum size.
            /// An image already small enough is returned as loaded, undisposed and without a cache
            /// file, so it is read and checked again on each load.
            /// </summary>
            public System.Drawing.Image ResizeImage(string filename, int maxWidth, int maxHeight, string newfile)
            {
                System.Drawing.Image original = new Bitmap(filename);
                Size scaled = ScaleImageEx(original.Width, original.Height, maxWidth, maxHeight);
                if (scaled.Width == original.Width && scaled.Height == original.Height)
                {
                    return original;
                }
                // The Bitmap constructor already yields a scaled copy; the Graphics pass then
                // redraws every pixel from the original with high-quality bilinear filtering.
                Bitmap result = new Bitmap(original, scaled.Width, scaled.Height);
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    g.DrawImage(original, 0, 0, result.Width, result.Height);
                }
                // The JPEG cache file is written at quality 80 only when CreateThumbnails is on
                // and a target path was given.
                if (Owner.Owner.CreateThumbnails && newfile != null)
                {
                    if (original.Width > maxWidth || original.Height > maxHeight)
                    {
                        saveJpeg(newfile, result, 80L);
                    }
                }
                // The result is an independent bitmap, so the original can be released here.
                original.Dispose();
                return result;
            }

            /// <summary>
            /// In-memory variant of the resize. When it scales, it disposes originalImage, so
            /// callers must use only the returned image; when no scaling is needed, the same
            /// instance comes back.
            /// </summary>
            public System.Drawing.Image ResizeImage(System.Drawing.Image originalImage, int maxWidth, int maxHeight)
            {
                Size scaled = ScaleImageEx(originalImage.Width, originalImage.Height, maxWidth, maxHeight);
                if (scaled.Width == originalImage.Width && scaled.Height == originalImage.Height)
                {
                    return originalImage;
                }
                Bitmap result = new Bitmap(originalImage, scaled.Width, scaled.Height);
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    g.DrawImage(originalImage, 0, 0, result.Width, result.Height);
                }
                originalImage.Dispose();
                return result;
            }

            /// <summary>
            /// Writes img as a JPEG at the given quality. Missing JPEG support or any save error is
            /// swallowed, so the in-memory thumbnail is still used, and the next load resizes from
            /// the original again.
            /// </summary>
            private void saveJpeg(string path, Bitmap img, long quality)
            {
                try
                {
                    System.Drawing.Imaging.EncoderParameter qualityParam = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                    System.Drawing.Imaging.ImageCodecInfo jpegCodec = getEncoderInfo("image/jpeg");
                    if (jpegCodec == null)
                    {
                        return;
                    }
                    System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
                    encoderParams.Param[0] = qualityParam;
                    img.Save(path, jpegCodec, encoderParams);
                }
                catch
                {
                }
            }

            /// <summary>
            /// Linear search over the installed GDI+ encoders by MIME type; returns null when none
            /// matches.
            /// </summary>
            private System.Drawing.Imaging.ImageCodecInfo getEncoderInfo(string mimeType)
            {
                System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
                for (int i = 0; i < codecs.Length; i++)
                {
                    if (codecs[i].MimeType == mimeType)
                    {
                        return codecs[i];
                    }
                }
                return null;
            }
        }

        #endregion

        #region ImageItemsCollection

        /// <summary>
        /// Item list of one control. The Add overloads create each ImageItem bound to this
        /// collection, and items reach the control's settings and load counter through Owner:
        /// ItemSize, CreateThumbnails, ConcurrentLoads, RunningThreads and Invalidate.
        /// </summary>
        public class ImageItemsCollection : Collection<ImageItem>, IDisposable
        {
            public ZuneImageSlider Owner;

            public ImageItemsCollection(ZuneImageSlider owner)
            {
                Owner = owner;
            }

            /// <summary>
            /// Only detaches from the control; the items and their bitmaps stay as they are.
            /// </summary>
            public void Dispose()
            {
                if (Owner != null)
                {
                    Owner = null;
                }
            }

            protected override void InsertItem(int index, ImageItem item)
            {
                base.InsertItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
            }

            /// <summary>
            /// IndexOf uses ImageItem's default equality, which is reference identity here, and
            /// returns -1 for an item not in the list.
            /// </summary>
            public int IndexFromItem(ImageItem i)
            {
                return IndexOf(i);
            }

            /// <summary>
            /// Item for a file path; its description becomes the file name without extension, and
            /// its image loads on first paint.
            /// </summary>
            public ImageItem Add(string filename)
            {
                ImageItem item = new ImageItem(this, filename);
                base.Add(item);
                return item;
            }

            /// <summary>
            /// Used by the folder and pattern loaders with FileInfo data, so the item shows the
            /// file's last write time as a date.
            /// </summary>
            public ImageItem Add(string filename, string description, DateTime fileTime)
            {
                ImageItem item = new ImageItem(this, filename, description, fileTime);
                base.Add(item);
                return item;
            }

            public ImageItem Add(string filename, string description, string tooltip)
            {
                ImageItem item = new ImageItem(this, filename, description, tooltip);
                base.Add(item);
                return item;
            }

            /// <summary>
            /// Items built from an image in memory start at Status 1 and never spawn a loader
            /// thread.
            /// </summary>
            public ImageItem Add(Image i, string description, string tooltip)
            {
                ImageItem item = new ImageItem(this, i, description, tooltip);
                base.Add(item);
                return item;
            }

            public ImageItem Add(Image i, string description, string tooltip, object tag)
            {
                ImageItem item = new ImageItem(this, i, description, tooltip);
                item.Tag = tag;
                base.Add(item);
                return item;
            }

            /// <summary>
            /// Used by the tab-separated list loader, which passes its fourth field as the tag.
            /// </summary>
            public ImageItem Add(string filename, string description, string tooltip, object tag)
            {
                ImageItem item = new ImageItem(this, filename, description, tooltip);
                item.Tag = tag;
                base.Add(item);
                return item;
            }
        }

        #endregion

        #region enum

        /// <summary>
        /// Chooses the scroll axis, the grid layout and which of the two scroll bars is used.
        /// </summary>
        public enum ScrollBarsValues
        {
            Vertical,
            Horizontal
        }


        #endregion

        #region Events

        // image related events

        public delegate void DoubleClickItemEvent(object sender, ZuneImageSlider.ImageItem item);
        /// <summary>
        /// Raised on a left double-click over an item, before the internal viewer opens when
        /// UseInternalViewer is set.
        /// </summary>
        public event DoubleClickItemEvent DoubleClickImage;
        public delegate void DisplayFullSizeImageEvent(object sender, DisplayImageArg arg);
        /// <summary>
        /// Lets a handler redirect or cancel the full-size path that GetItemFullImageFileName
        /// returns.
        /// </summary>
        public event DisplayFullSizeImageEvent DisplayFullSizeImage;
        public delegate void AddImageRequestEvent(object sender, Image item);
        /// <summary>
        /// Raised on Ctrl+V when the clipboard holds an image; the control does not add the image
        /// itself.
        /// </summary>
        public event AddImageRequestEvent AddImageRequest;
        public delegate void RemoveImageRequestEvent(object sender, ZuneImageSlider.ImageItem item);
        /// <summary>
        /// Raised on Delete for a selected item whose image has loaded; the control does not remove
        /// the item itself, but a handler can call RemoveImage.
        /// </summary>
        public event RemoveImageRequestEvent RemoveImageRequest;

        #endregion

        #region Variables

        /// <summary>
        /// Tells the animation thread to leave its loop; set in OnHandleDestroyed.
        /// </summary>
        private bool ShuttingDown = false;
        private bool createThumbnails = false;
        /// <summary>
        /// Size of the box each thumbnail is fitted into, 180x180 by default.
        /// </summary>
        private Size imageSize = new Size(180, 180);
        /// <summary>
        /// Gaps added to each cell: with the defaults a cell is 180+30 = 210 px wide and 180+65 =
        /// 245 px tall, and the extra height holds the caption drawn 4 px and the date drawn 22 px
        /// below the image box.
        /// </summary>
        private int paddingHorizontal = 30;
        private int paddingVertical = 65;
        /// <summary>
        /// Passed as the small scroll step, and subtracted from ClientHeight to size the vertical
        /// page step in FixScrollBars.
        /// </summary>
        private int deltaStep = 90;
        /// <summary>
        /// Upper bound on concurrent loader threads, read through ConcurrentLoads.
        /// </summary>
        private int loadingThreads = 3;
        private string toolTip = null;
        private DragSpeedControl Speeder;
        /// <summary>
        /// Number of loader threads running; it is a public field so the workers can update it with
        /// Interlocked through a ref.
        /// </summary>
        public int RunningThreads = 0;
        /// <summary>
        /// Folder reused by the LoadFromFolderAsynch overloads when they are called with a null or
        /// empty path.
        /// </summary>
        public string LastFolderLoaded = "";
        private ToolTip toolTip1 = new ToolTip();
        private ZuneScrollBar vScrollBar;
        private ZuneScrollBar hScrollBar;
        private ScrollBarsValues bars = ScrollBarsValues.Vertical;
        private ImageItemsCollection items;
        /// <summary>
        /// Indexes whose Animation is counting down. Entries are added without a duplicate check,
        /// so an index added twice is decremented twice per pass and fades in half the time.
        /// </summary>
        private List<int> ItemsAnimations = new List<int>();
        private bool useFadeIn = false;
        /// <summary>
        /// Index of the selected item, or -1 for none.
        /// </summary>
        private int selectedItem = -1;
        /// <summary>
        /// Index of the item under the pointer, or -1 for none.
        /// </summary>
        private int hoverItem = -1;
        /// <summary>
        /// Overlay drawn over a hovered image and faded out when hover leaves; LightImage is drawn
        /// instead while the left button is held.
        /// </summary>
        private Image ShadowImage;
        private Image LightImage;
        /// <summary>
        /// Runs FxAnimationThread from the constructor until the handle is destroyed.
        /// </summary>
        private Thread aniThread;
        private bool useSliding = false;
        /// <summary>
        /// UI-thread timer whose 50 ms interval matches the 0.05 s step that DoAnimationMotion
        /// assumes.
        /// </summary>
        private System.Windows.Forms.Timer wtimer;

        #endregion

        #region Internal Viewer

        /// <summary>
        /// Nearest Form among the control's ancestors, or null when the control is not placed on a
        /// form; ShowInternalViewer needs it to host the viewer.
        /// </summary>
        public System.Windows.Forms.Form ParentForm
        {
            get
            {
                return GetParentForm(Parent);
            }
        }
        /// <summary>
        /// Walks up the Parent chain recursively and returns the first container that is a Form.
        /// </summary>
        private System.Windows.Forms.Form GetParentForm(Control parent)
        {

            System.Windows.Forms.Form result = parent as System.Windows.Forms.Form;
            if (result != null)
            {
                return result;
            }

            if (parent != null)
            {
                return GetParentForm(parent.Parent);
            }

            return null;
        }



        /// <summary>
        /// If true the control will handle itself the parentform to display internal viewer
        /// </summary>
        [System.ComponentModel.Category("Data")]
        public bool UseInternalViewer
        {
            // When true, a left double-click hands the item to ShowInternalViewer.
            get;
            set;
        }


        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Creates the item list first, then both custom scroll bars, docked and disabled until
        /// FixScrollBars finds more content than fits. The drag controller, the overlay images, the
        /// animation thread and the 50 ms motion timer are set up last.
        /// </summary>
        public ZuneImageSlider()
        {
            items = new ImageItemsCollection(this);

            InitializeComponent();

            // Tooltip timings in milliseconds: a tip stays visible for 5 s, appears after 0.5 s,
            // and takes 0.1 s to reappear when moving across items.
            toolTip1.AutoPopDelay = 5000;
            toolTip1.BackColor = System.Drawing.Color.White;
            toolTip1.InitialDelay = 500;
            toolTip1.ReshowDelay = 100;



            toolTip1.SetToolTip(this, null);

            // ResizeRedraw repaints the whole control on every resize, since the grid reflows, and
            // double buffering hides the frequent whole-control invalidations made during
            // animation.
            ResizeRedraw = true;
            DoubleBuffered = true;

            vScrollBar = new ZuneScrollBar();
            vScrollBar.Orientation = ZuneScrollBar.BarOrientation.Vertical;
            vScrollBar.OnScroll += new ZuneScrollBar.Scroll(vScrollBar_OnScroll);
            vScrollBar.MinValue = 0;
            Controls.Add(vScrollBar);

            // Each bar starts disabled; only the one that matches ScrollBars is visible.
            vScrollBar.Enabled = false;
            vScrollBar.Visible = ScrollBars == ScrollBarsValues.Vertical;

            vScrollBar.Cursor = Cursors.Arrow;
            vScrollBar.Dock = DockStyle.Right;

            hScrollBar = new ZuneScrollBar();
            hScrollBar.Orientation = ZuneScrollBar.BarOrientation.Horizontal;
            hScrollBar.OnScroll += new ZuneScrollBar.Scroll(hScrollBar_OnScroll);
            hScrollBar.MaxValue = 0;
            Controls.Add(hScrollBar);


            hScrollBar.Enabled = false;
            hScrollBar.Visible = ScrollBars == ScrollBarsValues.Horizontal;

            hScrollBar.Cursor = Cursors.Arrow;
            hScrollBar.Dock = DockStyle.Bottom;

            // Created after the scroll bars; ScrollValue and ScrollMaximum read and write it when
            // Sliding is on.
            Speeder = new DragSpeedControl(this);

            ShadowImage = ZuneFramework.Properties.Resources.overlay;
            LightImage = ZuneFramework.Properties.Resources.overlay_w;
            // Started here, before the control has a handle; it exits when the control is disposed
            // or ShuttingDown is set.
            aniThread = new Thread(FxAnimationThread);
            aniThread.Start();

            wtimer = new System.Windows.Forms.Timer();
            wtimer.Interval = 50;
            // Each tick advances momentum scrolling and the fade-in on the UI thread.
            wtimer.Tick += delegate { DoAnimationMotion(); };
            wtimer.Enabled = true;

            toolTip1.SetToolTip(this, null);

        }

        /// <summary>
        /// Every 25 ms it walks ItemsAnimations from the end so that RemoveAt does not skip an
        /// entry. It decrements each listed item's Animation, invalidates its cell, and drops
        /// entries that reached 0, so an Animation of 4 runs out in four passes, about 100 ms. The
        /// try encloses the whole loop, so any exception ends the thread.
        /// </summary>
        private void FxAnimationThread()
        {
            try
            {
                while (!IsDisposed && !ShuttingDown)
                {
                    for (int i = ItemsAnimations.Count - 1; i >= 0; i--)
                    {
                        // An index past a removed last item is dropped from the list.
                        if (ItemsAnimations[i] < Items.Count && Items[ItemsAnimations[i]].Animation > 0)
                        {
                            Items[ItemsAnimations[i]].Animation--;
                            InvalidateItem(ItemsAnimations[i]);
                            continue;
                        }
                        ItemsAnimations.RemoveAt(i);
                    }

                    Thread.Sleep(25);
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Hovering takes focus, so wheel scrolling and the Ctrl+C, Ctrl+V and Delete keys reach
        /// the control without a click.
        /// </summary>
        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            if (!Focused)
            {
                Select();
            }

        }

        /// <summary>
        /// Stops the animation thread before the handle goes away: it sets ShuttingDown, waits up
        /// to 50 ms for the loop to notice, and aborts the thread if it is still alive.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (aniThread != null && aniThread.IsAlive)
            {
                ShuttingDown = true;
                aniThread.Join(50);
                if (aniThread != null && aniThread.IsAlive)
                {
                    aniThread.Abort();
                }
            }
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// In Sliding mode the wheel adds to the momentum instead of moving directly: one notch of
        /// +120 adds -1800 px/s, which moves toward the start, and the wheel is ignored while a
        /// drag is in progress. Otherwise ScrollValue moves by the delta itself and is kept within
        /// the range that keeps the last page in view.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Sliding)
            {
                if (!Speeder.MouseDragging)
                {
                    Speeder.Speed += e.Delta * -15;
                }
            }
            else
            {
                if (bars == ScrollBarsValues.Horizontal)
                {
                    int value = ScrollValue;
                    value -= e.Delta;
                    if (value < 0)
                    {
                        value = 0;
                    }
                    // Largest horizontal value is the total width minus the visible columns. With
                    // 12 columns of 210 px and 3 visible, ScrollMaximum is 2520 and the limit is
                    // 2520 - 630 = 1890.
                    if (value > ((ScrollMaximum - (ColumnsInPage * ItemsPadWidth))))
                    {
                        value = ((ScrollMaximum - (ColumnsInPage * ItemsPadWidth)));
                    }
                    if (value != ScrollValue)
                    {
                        ScrollValue = value;
                    }
                    return;
                }
                if (bars == ScrollBarsValues.Vertical)
                {
                    int value = ScrollValue;
                    value -= e.Delta;
                    if (value < 0)
                    {
                        value = 0;
                    }
                    // Vertical scrolling stops when the last page of rows is in view.
                    if (value > ((ScrollMaximum - ClientHeight)))
                    {
                        // With 10 rows of 245 px (2450) and a ClientHeight of 600, the limit is
                        // 1850.
                        value = ((ScrollMaximum - ClientHeight));
                    }
                    if (value != ScrollValue)
                    {
                        ScrollValue = value;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Scroll bar movement repaints at once: Invalidate marks the whole control, and Update
        /// paints it before returning, so the grid tracks the thumb while it is dragged.
        /// </summary>
        private void hScrollBar_OnScroll(object sender, int value)
        {
            Invalidate();
            Update();
        }

        private void vScrollBar_OnScroll(object sender, int value)
        {
            Invalidate();
            Update();
        }

        /// <summary>
        /// Same immediate repaint for a ValueChanged notification.
        /// </summary>
        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
            Update();
        }

        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
            Update();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting this also updates the tooltip shown for the control; HoveredItem sets it to the
        /// hovered item's Tooltip, or to null when nothing is hovered.
        /// </summary>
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
        /// When true, local thumbnails are cached as JPEG files in a WxH folder beside the source;
        /// when false, they are built in memory on every load.
        /// </summary>
        public bool CreateThumbnails
        {
            get { return createThumbnails; }
            set { createThumbnails = value; }
        }

        /// <summary>
        /// Values below 1 are stored as 1, so at least one loader can run; 0 and -5 both give 1.
        /// </summary>
        public int ConcurrentLoads
        {
            get { return loadingThreads; }
            set
            {
                if (value < 1)
                {
                    loadingThreads = 1;
                }
                else
                {
                    loadingThreads = value;
                }
            }
        }

        public int DeltaStep
        {
            get { return deltaStep; }
            set { deltaStep = value; }
        }


        /// <summary>
        /// Switching the axis only toggles which bar is visible; the range and page sizes are
        /// recomputed by the next FixScrollBars call, from a resize, a load, a removal or Clear.
        /// </summary>
        public ScrollBarsValues ScrollBars
        {
            get { return bars; }
            set
            {
                bars = value;
                if (hScrollBar != null)
                {
                    hScrollBar.Visible = bars == ScrollBarsValues.Horizontal;
                }
                if (vScrollBar != null)
                {
                    vScrollBar.Visible = bars == ScrollBarsValues.Vertical;
                }
            }
        }

        /// <summary>
        /// Collection of the control's images
        /// </summary>
        [System.ComponentModel.Category("Data"),
         System.ComponentModel.Description("Control pages")]
        public ImageItemsCollection Items
        {
            // The live item list; the layout, the loaders and the painting all index into it.
            get { return items; }
        }

        /// <summary>
        /// Invalidates the item's cell, inflated by 4 px for the selected item so that the
        /// selection frame drawn 3 px outside the image is covered, and by 1 px otherwise. The
        /// following Invalidate() then marks the whole control, so the entire grid repaints.
        /// </summary>
        public void InvalidateItem(ImageItem it)
        {
            int idx = Items.IndexFromItem(it);
            // Items not in the list, such as one already removed, are ignored.
            if ((idx < 0) || (idx >= Items.Count)) return;

            Rectangle r = GetFullItemRect(idx);
            if (idx == SelectedItem)
            {
                r.Inflate(4, 4);
            }
            else
            {
                r.Inflate(1, 1);
            }
            Invalidate(r);
            Invalidate();
        }

        /// <summary>
        /// Index-based version of the same invalidation; out-of-range indexes are ignored, so
        /// callers may pass -1 or a stale index.
        /// </summary>
        public void InvalidateItem(int i)
        {
            if ((i < 0) || (i >= Items.Count)) return;
            Rectangle r = GetFullItemRect(i);
            if (i == SelectedItem)
            {
                r.Inflate(4, 4);
            }
            else
            {
                r.Inflate(1, 1);
            }
            Invalidate(r);
            Invalidate();
        }

        /// <summary>
        /// Height available to the grid: the client height less the visible horizontal bar and the
        /// top padding.
        /// </summary>
        private int ClientHeight
        {
            get
            {
                if (hScrollBar != null && hScrollBar.Visible)
                {
                    return ClientSize.Height - hScrollBar.Height - Padding.Top;
                }
                else
                {
                    return ClientSize.Height - Padding.Top;
                }
            }
        }

        /// <summary>
        /// Width available to the grid: the client width less the visible vertical bar and the left
        /// padding.
        /// </summary>
        private int ClientWidth
        {
            get
            {
                if (vScrollBar != null && vScrollBar.Visible)
                {
                    return ClientSize.Width - vScrollBar.Width - Padding.Left;
                }
                else
                {
                    return ClientSize.Width - Padding.Left;
                }
            }
        }

        /// <summary>
        /// Height of one grid cell including its vertical gap; 245 px with the defaults.
        /// </summary>
        private int ItemsPadHeight
        {
            get
            {
                return ItemSize.Height + PaddingVertical;
            }
        }

        /// <summary>
        /// Width of one grid cell including its horizontal gap; 210 px with the defaults.
        /// </summary>
        private int ItemsPadWidth
        {
            get
            {
                return ItemSize.Width + PaddingHorizontal;
            }
        }

        /// <summary>
        /// Whole cells that fit across, e.g. 650 px / 210 = 3. A control narrower than one cell
        /// still gets 1, which keeps the divisions and modulo operations that use this value away
        /// from zero.
        /// </summary>
        private int ColumnsInPage
        {
            get
            {
                int columns = ClientWidth / ItemsPadWidth;
                if (columns <= 0) return 1;
                return columns;
            }
        }

        /// <summary>
        /// Whole cells that fit down, e.g. 600 px / 245 = 2; it is never less than 1, for the same
        /// reason as ColumnsInPage.
        /// </summary>
        private int RowsInPage
        {
            get
            {
                int rows = ClientHeight / ItemsPadHeight;
                if (rows <= 0) return 1;
                return rows;
            }
        }

        /// <summary>
        /// A change affects the layout at once, but thumbnails already loaded keep their old size
        /// until they are reloaded.
        /// </summary>
        public Size ItemSize
        {
            get { return imageSize; }
            set { imageSize = value; }
        }

        public int PaddingVertical
        {
            get { return paddingVertical; }
            set { paddingVertical = value; }
        }

        public int PaddingHorizontal
        {
            get { return paddingHorizontal; }
            set { paddingHorizontal = value; }
        }
        #endregion

        #region Methods


        /// <summary>
        /// Adds one file synchronously with its name and last write time and updates the scroll
        /// range; the image itself still loads on first paint. Returns false when any of these
        /// steps throws.
        /// </summary>
        public bool LoadImage(string img)
        {
            try
            {
                System.IO.FileInfo f = new System.IO.FileInfo(img);
                // FullName becomes the path, Name with its extension the caption, and
                // LastWriteTime the date.
                Items.Add(f.FullName, f.Name, f.LastWriteTime);
                FixScrollBars();
                Invalidate();
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Starts a worker thread that reads an HTTP directory listing and adds every linked file
        /// whose extension equals pat.
        /// </summary>
        public void LoadFromURLFolder(string url, string pat)
        {
            (new Thread(FxLoadURLAsynch) { Name = "GfxImagesSlider.LoadFromURLFolder" }).Start(new LoadAsynchArgs(url, pat));
        }


        /// <summary>
        /// Runs on a worker thread. It downloads the listing page, matches anchors with a regular
        /// expression and takes the link text, not the href, as the file name. Names whose
        /// extension matches args.pattern, ignoring case, are added as args.path plus the name, so
        /// args.path needs its trailing slash. Errors end the scan silently, and LoadingStatus
        /// shows the AppStarting cursor for the duration.
        /// </summary>
        private void FxLoadURLAsynch(object a)
        {
            LoadingStatus = true;
            LoadAsynchArgs args = a as LoadAsynchArgs;
            try
            {
                System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(args.path);
                using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)req.GetResponse())
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        string s = sr.ReadToEnd();
                        System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("<a href=\".*\">(?<name>.*)</a>");
                        System.Text.RegularExpressions.MatchCollection mc = r.Matches(s);
                        if (mc.Count > 0)
                        {
                            foreach (System.Text.RegularExpressions.Match m in mc)
                            {
                                if (m.Success)
                                {
                                    string filename = m.Groups["name"].ToString().Trim();

                                    if (System.IO.Path.GetExtension(filename).ToUpper() == args.pattern.ToUpper())
                                    {
                                        // The item's date is the time of loading, since the
                                        // listing gives none.
                                        this.Items.Add(args.path + filename, filename, DateTime.Now);
                                    }
                                }
                            }
                        }
                    }
                }
                // FixScrollBars marshals itself onto the UI thread, so it can be called from this
                // worker.
                FixScrollBars();
                Invalidate();
            }
            catch
            {
            }
            LoadingStatus = false;
        }



        /// <summary>
        /// Runs the default loader on the calling thread, adding every .jpg, .jpeg, .png, .bmp and
        /// .yuv file in path. Unlike the Asynch overloads, it does not update LastFolderLoaded.
        /// </summary>
        public void LoadFromFolder(string path)
        {
            FxLoadAsynch(new LoadAsynchArgs(path));
        }


        /// <summary>
        /// Load images from specific folder and filenames,  the codes param accept *.descriptions as filename wildcard
        /// </summary>
        public void LoadFromFolderAsynch(string path, List<string> codes)
        {
            // Loads a list of codes relative to path: each entry is a name, optionally followed by
            // a tab and a tooltip, and maps to path + name + ".jpg". With path "C:\lib\" and entry
            // "A12\tRed", the file is "C:\lib\A12.jpg" with the tooltip "Red", so path needs its
            // trailing separator. A null or empty path reuses LastFolderLoaded, and a non-empty
            // one replaces it.
            if (string.IsNullOrEmpty(path))
            {
                path = this.LastFolderLoaded;
            }
            else
            {
                LastFolderLoaded = path;
            }

            (new Thread(FxLoadAsynch) { Name = "GfxImagesSlider.LoadFromFolderAsynch" }).Start(new LoadAsynchArgs(path, codes));
        }


        /// <summary>
        /// Loads tab-separated entries of the form file, tooltip, description, tag; only the file
        /// field is needed, and missing trailing fields stay null.
        /// </summary>
        public void LoadFromFolderAsynch(List<string> filesDescs)
        {
            (new Thread(FxLoadAsynch) { Name = "GfxImagesSlider.LoadFromFolderAsynch" }).Start(new LoadAsynchArgs(filesDescs));
        }
        /// <summary>
        /// Loads the files in path that match a search pattern such as "*.png"; an empty path
        /// reuses LastFolderLoaded.
        /// </summary>
        public void LoadFromFolderAsynch(string path, string pattern)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = this.LastFolderLoaded;
            }
            else
            {
                LastFolderLoaded = path;
            }
            (new Thread(FxLoadAsynch) { Name = "GfxImagesSlider.LoadFromFolderAsynch" }).Start(new LoadAsynchArgs(path, pattern));
        }


        /// <summary>
        /// Load from a folder or filesDescs or url folder
        /// </summary>
        public void LoadFromFolderAsynch(string path)
        {
            // A null or empty path reuses the last folder; any other path becomes the new last
            // folder.
            if (string.IsNullOrEmpty(path))
            {
                path = this.LastFolderLoaded;
            }
            else
            {
                LastFolderLoaded = path;
            }
            // A path starting with HTTP, in any case, is treated as a web directory listing from
            // which only .JPG links are added; every other path loads the default image types from
            // the local folder.
            if (path.ToUpper().StartsWith("HTTP"))
            {
                LoadFromURLFolder(path, ".JPG");
            }
            else
                (new Thread(FxLoadAsynch) { Name = "GfxImagesSlider.LoadFromFolderAsynch" }).Start(new LoadAsynchArgs(path));
        }

        /// <summary>
        /// Worker body for the folder loaders. Which fields of LoadAsynchArgs are set chooses the
        /// branch: a pattern, a file list without a path, a file list with a path, or a plain
        /// folder. Items are added from this thread, and LoadingStatus shows AppStarting until the
        /// load finishes. Any exception ends the load quietly.
        /// </summary>
        private void FxLoadAsynch(object o)
        {
            LoadingStatus = true;

            try
            {

                LoadAsynchArgs args = o as LoadAsynchArgs;
                // Pattern branch: every matching file is added, with no check against items
                // already in the list.
                if (args.pattern != null) //is pattern
                {
                    System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(args.path);
                    foreach (System.IO.FileInfo f in d.GetFiles(args.pattern))
                    {
                        Items.Add(f.FullName, f.Name, f.LastWriteTime);
                    }
                }
                else if (args.files != null && string.IsNullOrEmpty(args.path) && string.IsNullOrEmpty(args.pattern))  //filesDescs
                {
                    // Each entry is split on tabs, so "C:\pics\a.jpg\tTip\tBeach\t42" gives the
                    // file, tooltip, description and tag in that order.
                    foreach (string str in args.files)
                    {
                        string[] dt = str.Split('\t');
                        string filename = null;
                        string tooltip = null;
                        string description = null;
                        string tag = null;

                        if (dt.Length > 0) //filesDescs name
                        {
                            filename = dt[0];
                        }

                        if (dt.Length > 1) //tooltip
                        {
                            tooltip = dt[1];
                        }

                        if (dt.Length > 2) //description
                        {
                            description = dt[2];
                        }

                        if (dt.Length > 3) //tag
                        {
                            tag = dt[3];
                        }



                        // An entry whose file name is already in Items is skipped, so reloading
                        // the same list adds only new entries.
                        bool found = false;
                        for (int x = 0; x < Items.Count; x++)
                        {
                            if (Items[x].Filename == filename)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {


                            // An existing file becomes a normal lazily loaded item. A missing file
                            // with a tooltip becomes an 80x80 placeholder image showing the
                            // tooltip text, and a missing file without one is skipped.
                            if (System.IO.File.Exists(filename))
                            {
                                this.Items.Add(filename, description, tooltip, tag);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(tooltip))
                                {
                                    // Placeholder with the tooltip text wrapped inside its 80x80
                                    // square; it is added as an in-memory item, so its Status is 1
                                    // and no loader runs for it.
                                    Image newImage = new Bitmap(80, 80);

                                    using (Graphics graphics = Graphics.FromImage(newImage))
                                    {
                                        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                                        using (System.Drawing.Font font = new System.Drawing.Font("Segoe UI Light", 7.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))))
                                        {
                                            StringFormat sf = new StringFormat();
                                            graphics.DrawString(tooltip, font, System.Drawing.SystemBrushes.WindowText, new RectangleF(0, 0, 80, 80), sf);
                                        }
                                    }
                                    this.Items.Add(newImage, description, tooltip, tag);
                                }
                            }
                        }
                    }
                }
                else if (args.files != null)  // ilib
                {
                    // Path-relative list branch: each entry is a code, optionally followed by a
                    // tab and a tooltip.
                    foreach (string filename in args.files)
                    {
                        string filedescription = filename;
                        string tooltip = null;
                        int t = filename.IndexOf('\t');
                        if (t >= 0)
                        {
                            tooltip = filename.Substring(t + 1);
                            filedescription = filename.Substring(0, t);
                        }

                        string filepath = string.Format("{0}{1}.jpg", args.path, filedescription);
                        bool found = false;
                        for (int x = 0; x < Items.Count; x++)
                        {
                            // Here an item counts as already loaded only when both its path and
                            // its tooltip match, so the same code with a different tooltip is
                            // added again.
                            if (Items[x].Filename == filepath && Items[x].Tooltip == tooltip)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {


                            if (System.IO.File.Exists(filepath))
                            {
                                if (string.IsNullOrEmpty(tooltip))
                                {
                                    // Without a tooltip, the description becomes the code itself,
                                    // which is the file name without .jpg.
                                    this.Items.Add(filepath);
                                }
                                else
                                {
                                    this.Items.Add(filepath, System.IO.Path.GetFileNameWithoutExtension(filepath), tooltip);
                                }
                            }
                            else
                            {
                                // A missing file with a tooltip gets the same 80x80 text
                                // placeholder as in the list branch, described by its code.
                                if (!string.IsNullOrEmpty(tooltip))
                                {

                                    Image newImage = new Bitmap(80, 80);

                                    using (Graphics graphics = Graphics.FromImage(newImage))
                                    {
                                        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                                        using (System.Drawing.Font font = new System.Drawing.Font("Segoe UI Light", 7.75F,
FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))))
                                        {
                                            StringFormat sf = new StringFormat();
                                            graphics.DrawString(tooltip, font, System.Drawing.SystemBrushes.WindowText,
            new RectangleF(0, 0, 80, 80), sf);
                                        }
                                    }

                                    this.Items.Add(newImage, System.IO.Path.GetFileNameWithoutExtension(filepath), tooltip);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Default branch: one pass per extension, so all .jpg files come before all
                    // .jpeg files and so on, each pass in the order GetFiles returns, with no
                    // duplicate check.
                    System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(args.path);
                    foreach (System.IO.FileInfo f in d.GetFiles("*.jpg"))
                    {
                        Items.Add(f.FullName, f.Name, f.LastWriteTime);
                    }
                    foreach (System.IO.FileInfo f in d.GetFiles("*.jpeg"))
                    {
                        Items.Add(f.FullName, f.Name, f.LastWriteTime);
                    }
                    foreach (System.IO.FileInfo f in d.GetFiles("*.png"))
                    {
                        Items.Add(f.FullName, f.Name, f.LastWriteTime);
                    }
                    foreach (System.IO.FileInfo f in d.GetFiles("*.bmp"))
                    {
                        Items.Add(f.FullName, f.Name, f.LastWriteTime);
                    }
                    foreach (System.IO.FileInfo f in d.GetFiles("*.yuv"))
                    {
                        Items.Add(f.FullName, f.Name, f.LastWriteTime);
                    }
                }

                // One range update and one repaint after all items are added.
                FixScrollBars();
                Invalidate();
            }
            catch
            {
            }
            LoadingStatus = false;
        }

        /// <summary>
        /// Removes the item, then recomputes the scroll range and repaints.
        /// </summary>
        public void RemoveImage(ImageItem i)
        {
            Items.Remove(i);
            FixScrollBars();
            Invalidate();

        }

        /// <summary>
        /// Index of the first item in the leading row or column, which may be partly scrolled off.
        /// Vertical example: ScrollValue 500 with 245 px rows gives floor(2.04) = 2 rows scrolled
        /// past, times 3 columns, so item 6. In Sliding mode ScrollValue can be negative while
        /// overscrolled, making this negative too; the paint loops skip negative indexes but still
        /// advance their position.
        /// </summary>
        private int FirstPartialVisibleItem
        {
            get
            {
                if (bars == ScrollBarsValues.Horizontal)
                {
                    return ((int)(Math.Floor((float)ScrollValue / ItemsPadWidth))) * RowsInPage;
                }

                return ((int)(Math.Floor((float)ScrollValue / ItemsPadHeight))) * ColumnsInPage;
            }
        }

        /// <summary>
        /// Hit test: finds the grid cell under the point relative to the first visible item, then
        /// accepts the index only if the point lies inside that item's image rectangle, so the
        /// caption, the padding and items not yet loaded give -1. Vertical example with 3 columns,
        /// ScrollValue 500 and no padding: the first item is 6 and the row offset is 2*245 - 500 =
        /// -10. The point (250, 300) gives column 250/210 = 1 and row (300+10)/245 = 1, so the
        /// index is 6 + 3 + 1 = 10.
        /// </summary>
        private int ItemFromPosition(int px, int py)
        {
            if (bars == ScrollBarsValues.Horizontal)
            {
                int firstitem = FirstPartialVisibleItem;
                // Left edge of the first visible column; it is negative when that column is partly
                // scrolled off.
                int xoffset = (FirstPartialVisibleItem / RowsInPage) * ItemsPadWidth - ScrollValue + Padding.Top;

                int row = (py + Padding.Top) / ItemsPadHeight;
                int column = (px - xoffset) / ItemsPadWidth;

                // The horizontal layout fills columns top to bottom, so the index advances by
                // RowsInPage per column.
                int idx = firstitem + column * RowsInPage + row;

                if (idx < 0) return -1;
                if (idx >= Items.Count) return -1;

                // Confirms the hit against the actual image, which also rejects cells computed
                // from a point in the gap between images.
                Rectangle r = GetItemRect(idx);
                if (!r.Contains(px, py))
                {
                    return -1;
                }

                return idx;
            }

            if (bars == ScrollBarsValues.Vertical)
            {
                int firstitem = FirstPartialVisibleItem;
                int yoffset = (FirstPartialVisibleItem / ColumnsInPage) * ItemsPadHeight - ScrollValue + Padding.Top;
                int column = (px + Padding.Left) / ItemsPadWidth;
                int row = (py - yoffset) / ItemsPadHeight;
                int idx = firstitem + row * ColumnsInPage + column;
                if (idx < 0) return -1;
                if (idx >= Items.Count) return -1;

                if (!GetItemRect(idx).Contains(px, py))
                {
                    return -1;
                }

                return idx;
            }
            return -1;
        }

        /// <summary>
        /// Screen rectangle of the item's image: the thumbnail is centered in the ItemSize box, and
        /// the box is placed by the item's row and column, less the scroll offset and plus padding.
        /// With idx 10, 3 columns, ScrollValue 500, no padding and a 180x135 thumbnail, the
        /// centered part is (0, 22, 180, 135) and the offset is (1*210, 3*245 - 500) = (210, 235).
        /// The result (210, 257, 180, 135) contains (250, 300). Out-of-range indexes give an empty
        /// rectangle.
        /// </summary>
        private Rectangle GetItemRect(int idx)
        {
            if (idx < 0) return new Rectangle();
            if (idx >= Items.Count) return new Rectangle();

            ImageItem it = Items[idx];

            // Before loading, ImageSize is 0x0, which yields an empty rectangle that contains no
            // point.
            Rectangle ar = new Rectangle((ItemSize.Width - it.ImageSize.Width) / 2, (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height);

            if (bars == ScrollBarsValues.Horizontal)
            {
                // Horizontal indexes run down a column first, so idx 5 with 2 rows sits in column
                // 2, row 1.
                int yy = (idx % RowsInPage) * ItemsPadHeight;
                int xx = (idx / RowsInPage) * ItemsPadWidth - ScrollValue;
                ar.Offset(xx + Padding.Left, yy + Padding.Top);
                return ar;
            }
            else
            {
                // Vertical indexes run along a row first, so idx 10 with 3 columns sits in row 3,
                // column 1.
                int xx = (idx % ColumnsInPage) * ItemsPadWidth;
                int yy = ((idx / ColumnsInPage) * ItemsPadHeight) - ScrollValue;
                ar.Offset(xx + Padding.Left, yy + Padding.Top);
                return ar;
            }
        }


        /// <summary>
        /// Whole cell rectangle, including the padding below and beside the image, used to
        /// invalidate an item together with its caption and date.
        /// </summary>
        private Rectangle GetFullItemRect(int idx)
        {
            if (idx < 0) return new Rectangle();
            if (idx >= Items.Count) return new Rectangle();
            ImageItem it = Items[idx];
            Rectangle ar = new Rectangle(0, 0, ItemsPadWidth, ItemsPadHeight);
            if (bars == ScrollBarsValues.Horizontal)
            {
                int yy = (idx % RowsInPage) * ItemsPadHeight;
                int xx = (idx / RowsInPage) * ItemsPadWidth - ScrollValue;
                ar.Offset(xx + Padding.Left, yy + Padding.Top);
                return ar;
            }
            else
            {
                int xx = (idx % ColumnsInPage) * ItemsPadWidth;
                int yy = ((idx / ColumnsInPage) * ItemsPadHeight) - ScrollValue;
                ar.Offset(xx + Padding.Left, yy + Padding.Top);
                return ar;
            }
        }


        /// <summary>
        /// Runs on each 50 ms timer tick. In Sliding mode it first clears RenderLock so the next
        /// drag step is accepted. When no drag is in progress, it decays Speed and moves by Speed *
        /// 0.05 px, and once that step is under one pixel it eases the content back inside its
        /// bounds. With UseFadeIn on, it then raises the opacity of loaded items.
        /// </summary>
        public void DoAnimationMotion()
        {
            if (Speeder != null && Sliding)
            {
                Speeder.RenderLock = false;
                if (!Speeder.MouseDragging) // self scrolling)
                {
                    // The decay comes before the step, so a fling of 1000 px/s moves 1000 * 0.9 *
                    // 0.05 = 45 px on its first tick.
                    Speeder.Speed *= Speeder.Deceleration; 
                    float ElapsedTime =0.05f; 
                    float distance=Speeder.Speed * ElapsedTime;
                   
                    if (bars == ZuneImageSlider.ScrollBarsValues.Horizontal)
                    {
                        if (Math.Abs(distance) < 1)
                        {
                            // Past the far end: content longer than the view whose trailing edge
                            // is left of the view's right edge, or content shorter than the view
                            // that has been scrolled forward at all. The step is 20% of the gap
                            // and at least 1 px. With MaxWidth 2000, Width 600 and Scroller -1500,
                            // the gap is 2000 - 1500 - 600 = -100, so v is -20 and Scroller moves
                            // back to -1480.
                            if (Speeder.MaxWidth > ClientWidth && Speeder.MaxWidth + Speeder.Scroller < ClientWidth ||
                                Speeder.MaxWidth < ClientWidth && Speeder.MaxWidth + Speeder.Scroller < Speeder.MaxWidth)
                            {
                                Speeder.ScrollItems(-1 * Math.Max(1, -1 * (int)(Speeder.SnapBack * (Speeder.Scroller + Speeder.MaxWidth - Width))), Width);
                            }
                            else if (ClientWidth - Speeder.Scroller < ClientWidth)
                            {
                                // Before the start, which the condition above reduces to Scroller
                                // > 0. Each tick removes 20% of the offset, truncated, so 100 goes
                                // to 80, 64, 52 and so on, and movement stops once the offset is
                                // below 5 px, where the step truncates to 0.
                                Speeder.ScrollItems((int)(Speeder.SnapBack * Speeder.Scroller), Width);
                            }
                        }
                        else
                        {
                            // Normal momentum step. The cast truncates toward zero, and the
                            // magnitude of distance is at least 1 here, so the step is never 0.
                            Speeder.ScrollItems((int)distance, Width);
                        }
                    } 
                    else if (bars == ZuneImageSlider.ScrollBarsValues.Vertical)
                    {
                        // Same snap-back logic for the vertical axis using heights; here MaxWidth
                        // holds the content height.
                        if (Math.Abs(distance) < 1)
                        {
                            if (Speeder.MaxWidth > ClientHeight && Speeder.MaxWidth + Speeder.Scroller < ClientHeight ||
                                Speeder.MaxWidth < ClientHeight && Speeder.MaxWidth + Speeder.Scroller < Speeder.MaxWidth)
                            {
                                Speeder.ScrollItems(-1 * Math.Max(1, -1 * (int)(Speeder.SnapBack * (Speeder.Scroller + Speeder.MaxWidth - Height))), Height);
                            }
                            else if (ClientHeight - Speeder.Scroller < ClientHeight)
                            {
                                Speeder.ScrollItems((int)(Speeder.SnapBack * Speeder.Scroller), Height);
                            }
                        }
                        else
                        {
                            Speeder.ScrollItems((int)distance, Height);
                        }
                    }
                }

            }

            // Fade-in: each loaded item below full opacity gains 0.2 per tick, so it becomes
            // opaque after 5 ticks (250 ms). At most 7 items advance per tick, taken in list
            // order, and the control repaints only when one did.
            if (useFadeIn)
            {
                int c = 0;
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Status == 1)
                    {
                        if (Items[i].Transparency < 1)
                        {
                            Items[i].Transparency += .2F;
                            if (Items[i].Transparency > 1)
                            {
                                Items[i].Transparency = 1;
                            }
                            c++;
                        }
                    }
                    if (c >= 7)
                    {
                        break;
                    }
                }
                if (c > 0)
                {
                    Invalidate();
                }
            }

        }

        /// <summary>
        /// Empties the gallery and resets the view. Animations, hover and selection are cleared
        /// before the items, so HoveredItem and SelectedItem hold no index into the emptied list.
        /// With Items empty, the ScrollValue setter only zeroes Speeder.Scroller and leaves the
        /// scroll bar's value as it is; ScrollMaximum 0 then goes to the bar or the drag
        /// controller, and Update paints the empty control at once.
        /// </summary>
        public void Clear()
        {
            ItemsAnimations.Clear();
            hoverItem = -1;
            selectedItem = -1;
            Items.Clear();
            ScrollValue = 0;
            ScrollMaximum = 0;
            FixScrollBars();
            Invalidate();
            Update();
        }

        #endregion

        #region Scrolling

        /// <summary>
        /// When false, Transparency is never raised, and OnPaint draws loaded images fully opaque.
        /// </summary>
        public bool UseFadeIn
        {
            get
            {
                return useFadeIn;
            }
            set
            {
                useFadeIn = value;
            }
        }


        /// <summary>
        /// Write-only flag for the loaders: true shows the AppStarting cursor and false restores
        /// the default. It can be set from any thread.
        /// </summary>
        public bool LoadingStatus
        {
            set
            {
                loadStatus(value);
            }
        }

        /// <summary>
        /// Re-enters itself on the UI thread through Invoke when called from a worker, because
        /// Windows Forms controls must be changed on the thread that owns them.
        /// </summary>
        private void loadStatus( bool s)
        {
            if (InvokeRequired)
            {
                Invoke( new MethodInvoker( delegate{loadStatus(s);})  );
                return;
            }

            if (s)
            {
                Cursor = Cursors.AppStarting;
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Recomputes the scroll range for the current axis from the item count. Horizontal:
        /// columns = ceil(Count / RowsInPage), so 25 items in 2 rows make 13 columns, a
        /// ScrollMaximum of 13*210 = 2730 and a page step of 3 visible columns, 630. Vertical: rows
        /// = ceil(Count / ColumnsInPage), so 25 items in 3 columns make 9 rows, a ScrollMaximum of
        /// 9*245 = 2205 and a page step of ClientHeight - DeltaStep, 600 - 90 = 510. It marshals
        /// itself onto the UI thread and swallows any exception.
        /// </summary>
        private void FixScrollBars()
        {
            try
            {
                if (hScrollBar.InvokeRequired)
                {
                    hScrollBar.Invoke(new MethodInvoker(delegate{FixScrollBars();}));
                    return;
                }

                if (bars == ScrollBarsValues.Horizontal && hScrollBar != null)
                {
                    int columns = (int)Math.Ceiling((double)Items.Count / RowsInPage);
                    // The bar is shown and enabled only when the content exceeds one page and
                    // Sliding is off. Hiding it changes ClientHeight or ClientWidth, which feed
                    // RowsInPage and ColumnsInPage.
                    if (columns > ColumnsInPage)
                    {
                        if (!Sliding)
                        {
                            ScrollMaximum = (((columns) * (ItemsPadWidth)));
                        }
                        else
                        {
                            ScrollMaximum = (((columns) * (ItemsPadWidth)));
                        }
                        ScrollSmallStep = DeltaStep;
                        ScrollLargeStep = ((ColumnsInPage) * (ItemsPadWidth));

                        if (!Sliding)
                        {
                            hScrollBar.Visible = hScrollBar.Enabled = true;
                        }
                    }
                    else
                    {
                        hScrollBar.Visible = hScrollBar.Enabled = false;
                    }

                    // In Sliding mode the drag controller gets the content length even when
                    // everything fits, since the snap-back in DoAnimationMotion needs it.
                    if (Sliding)
                    {
                        ScrollMaximum = (((columns) * (ItemsPadWidth)));
                    }

                }
                else if (bars == ScrollBarsValues.Vertical && vScrollBar != null)
                {
                    int rows = (int)Math.Ceiling((double)Items.Count / ColumnsInPage);

                    if (rows > RowsInPage)
                    {

                        if (!Sliding)
                        {
                            ScrollMaximum = (((rows) * (ItemsPadHeight)));
                        }
                        else
                        {
                            ScrollMaximum = (((rows) * (ItemsPadHeight)));
                        }
                        ScrollSmallStep = DeltaStep;
                        ScrollLargeStep = ((ClientHeight) - DeltaStep);

                        if (!Sliding)
                        {
                            vScrollBar.Visible = vScrollBar.Enabled = true;
                        }
                    }
                    else
                    {
                        vScrollBar.Visible = vScrollBar.Enabled = false;
                    }

                    // Again, in Sliding mode the content height reaches the drag controller
                    // whatever the row count.
                    if (Sliding)
                    {
                        ScrollMaximum = (((rows) * (ItemsPadHeight)));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turning Sliding on hides both bars so that dragging and the wheel drive the view;
        /// turning it off shows no bar until FixScrollBars decides that one is needed.
        /// </summary>
        public bool Sliding
        {
            get { return useSliding; }
            set
            {
                useSliding = value;
                if (useSliding)
                {
                    if (vScrollBar != null)
                    {
                        vScrollBar.Visible = false;
                    }
                    if (hScrollBar != null)
                    {
                        hScrollBar.Visible = false;
                    }

                }
            }
        }

        /// <summary>
        /// Current scroll offset in pixels along the active axis, taken from the drag controller in
        /// Sliding mode or from the visible bar otherwise. In Sliding mode a Scroller of -500 reads
        /// as 500.
        /// </summary>
        private int ScrollValue
        {
            get
            {
                if (Sliding)
                {
                    return -Speeder.Scroller;
                }
                else if (bars == ScrollBarsValues.Vertical)
                {
                    return vScrollBar.Value;
                }
                else
                {
                    return hScrollBar.Value;
                }
            }
            // With an empty list only the drag controller is reset; otherwise the value goes to
            // Scroller in Sliding mode, or to the bar of the active axis.
            set
            {
                if (Items.Count <= 0)
                {
                    Speeder.Scroller = 0;
                }
                else


                    if (Sliding)
                    {
                        Speeder.Scroller = value;
                    }
                    else if (bars == ScrollBarsValues.Vertical)
                    {
                        vScrollBar.Value = value;
                    }
                    else if (bars == ScrollBarsValues.Horizontal)
                    {
                        hScrollBar.Value = value;
                    }
            }
        }

        /// <summary>
        /// Length of the scrollable content: the drag controller's MaxWidth in Sliding mode,
        /// otherwise the active bar's MaxValue.
        /// </summary>
        private int ScrollMaximum
        {
            get
            {
                if (Sliding)
                {
                    return Speeder.MaxWidth;
                }
                else if (bars == ScrollBarsValues.Vertical)
                {
                    return vScrollBar.MaxValue;
                }
                else
                {
                    return hScrollBar.MaxValue;
                }
            }
            set
            {
                if (Sliding)
                {
                    Speeder.MaxWidth = value;
                }
                else if (bars == ScrollBarsValues.Vertical)
                {
                    vScrollBar.MaxValue = value;
                }
                else if (bars == ScrollBarsValues.Horizontal)
                {
                    hScrollBar.MaxValue = value;
                }
            }
        }

        /// <summary>
        /// Page size of the active bar, which FixScrollBars sets to one page of columns or to
        /// ClientHeight - DeltaStep.
        /// </summary>
        public int ScrollLargeStep
        {
            set
            {
                if (bars == ScrollBarsValues.Vertical)
                {
                    vScrollBar.PageSize = value;
                }
                else
                {
                    hScrollBar.PageSize = value;
                }
            }
        }

        public int ScrollSmallStep
        {
            set
            {
            }
        }

        #endregion

        #region Graphic

        /// <summary>
        /// A change of selection invalidates both the old and the new item so the frame moves.
        /// </summary>
        private int SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (selectedItem != value)
                {
                    if (selectedItem != -1)
                    {
                        InvalidateItem(selectedItem);
                    }
                    selectedItem = value;
                    if (selectedItem != -1)
                    {
                        InvalidateItem(selectedItem);
                    }
                }
            }
        }

        /// <summary>
        /// A change of hover restarts the 4-step overlay animation on the item being left, whose
        /// overlay fades out, and on the item being entered, whose overlay fades in, and it shows
        /// the new item's tooltip. An index no longer in Items throws here, and the catch resets
        /// hoverItem to -1.
        /// </summary>
        private int HoveredItem
        {
            get
            {
                return hoverItem;
            }
            set
            {
                try
                {


                    if (hoverItem != value)
                    {
                        if (hoverItem != -1)
                        {
                            Items[hoverItem].Animation = 4;
                            ItemsAnimations.Add(hoverItem);
                            InvalidateItem(hoverItem);
                        }
                        hoverItem = value;
                        if (hoverItem != -1)
                        {
                            Items[hoverItem].Animation = 4;
                            ItemsAnimations.Add(hoverItem);
                            InvalidateItem(hoverItem);
                            ToolTip = Items[hoverItem].Tooltip;
                        }
                        else
                        {
                            ToolTip = null;
                        }
                    }
                }
                catch
                {
                    hoverItem = -1;
                }
            }
        }

        /// <summary>
        /// Paints the visible part of the grid. The scroll bars are cut out of the clip, then one
        /// of two loops runs for the active axis, starting at FirstPartialVisibleItem and stepping
        /// cell by cell. Each cell that meets the clip rectangle is drawn by Status: -1 starts
        /// LoadImage and shows only the caption, 0 shows only the caption, 2 shows a gray frame,
        /// and 1 shows the image with fade-in, selection frame, caption, date and hover or press
        /// overlay. Each loop sits in its own try, so an exception stops painting the rest of the
        /// grid for that pass.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // In the designer, the control is outlined with a dashed rectangle.
            if (this.DesignMode)
            {
                using (System.Drawing.Pen p = new System.Drawing.Pen(System.Drawing.Color.LightGray))
                {
                    p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

                    e.Graphics.DrawRectangle(p, new System.Drawing.Rectangle(2, 2, this.Width - 4, this.Height - 4));
                }
            }
            try
            {
                // The strips under the bars, plus a 1 px seam, are removed from the clip so images
                // scrolled under a bar cannot paint over it.
                if (hScrollBar.Visible)
                {
                    e.Graphics.ExcludeClip(new Rectangle(hScrollBar.Left, hScrollBar.Top - 1, hScrollBar.Width, hScrollBar.Height + 1));
                }
                if (vScrollBar.Visible)
                {
                    e.Graphics.ExcludeClip(new Rectangle(vScrollBar.Left - 1, vScrollBar.Top, vScrollBar.Width + 1, vScrollBar.Height));
                }
            }
            catch
            {
            }
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            try
            {
                if (bars == ScrollBarsValues.Horizontal)
                {
                    int currentitem = FirstPartialVisibleItem;

                    int yp = Padding.Top;
                    // Left edge of the first visible column: with ScrollValue 500 and 210 px
                    // columns, column 2 starts at 420 - 500 = -80, partly off the left side.
                    int xp = (FirstPartialVisibleItem / RowsInPage) * ItemsPadWidth - ScrollValue + Padding.Left;

                    // Stops at the end of the list or at the first column that starts beyond the
                    // visible width.
                    for (int x = currentitem; (x < Items.Count) && (xp < ClientWidth); x++)
                    {
                        // Overscroll in Sliding mode can make the start index negative; such slots
                        // are skipped but still take up their place.
                        if (x >= 0)
                        {
                            ImageItem it = Items[x];

                            Rectangle r = new Rectangle(xp, yp, ItemsPadWidth, ItemsPadHeight);
                            // Cells outside the damaged area are skipped, and only cells that get
                            // painted start loading.
                            if (r.IntersectsWith(e.ClipRectangle))
                            {
                                // Loading starts lazily here; if ConcurrentLoads workers are busy,
                                // the item stays at -1 and tries again on a later paint.
                                if (it.Status == -1)
                                {
                                    it.LoadImage();
                                    // A caption wider than the box is drawn clipped to the box
                                    // with a gradient brush, so it fades toward BackColor at its
                                    // right end instead of being cut off sharply; a caption that
                                    // fits is drawn plainly.
                                    SizeF headLineSize = e.Graphics.MeasureString(it.Description, Font);
                                    if (headLineSize.Width > ItemSize.Width)
                                    {
                                        Rectangle rd = new Rectangle(xp, yp + ItemSize.Height + 4, (ItemSize.Width), (int)headLineSize.Height + 2);

                                        // The brush rectangle's top is 0, which does not matter
                                        // for this horizontal (360 degree) gradient; only its x
                                        // and width set where the fade lies.
                                        using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(xp, 0, ItemSize.Width, (int)headLineSize.Height + 2),
                                                BackColor, Color.Black, 360F))
                                        {
                                            System.Drawing.Drawing2D.Blend b = new System.Drawing.Drawing2D.Blend();
                                            // A factor of 1 gives all Black and 0 all BackColor,
                                            // so the text stays near black up to 75% of the width
                                            // and fades to the background by the right edge.
                                            b.Factors = new float[] { 1F, 0.9F, 0.7F, 0.5F, 0.3F, 0.1F, 0.0f };
                                            b.Positions = new float[] { 0.0f, 0.75f, 0.86f, 0.90f, 0.95f, 0.98f, 1.0f };
                                            br.Blend = b;


                                            e.Graphics.DrawString(it.Description, Font, br, rd);
                                        }
                                    }
                                    else
                                    {
                                        e.Graphics.DrawString(it.Description, Font, System.Drawing.SystemBrushes.WindowText, xp, yp + ItemSize.Height + 4);
                                    }
                                }
                                else
                                    if (it.Status == 0)
                                    {
                                        SizeF headLineSize = e.Graphics.MeasureString(it.Description, Font);
                                        if (headLineSize.Width > ItemSize.Width)
                                        {
                                            Rectangle rd = new Rectangle(xp, yp + ItemSize.Height + 4, (ItemSize.Width), (int)headLineSize.Height + 2);

                                            using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(xp, 0, ItemSize.Width, (int)headLineSize.Height + 2),
                                                    BackColor, Color.Black, 360F))
                                            {
                                                System.Drawing.Drawing2D.Blend b = new System.Drawing.Drawing2D.Blend();
                                                b.Factors = new float[] { 1F, 0.9F, 0.7F, 0.5F, 0.3F, 0.1F, 0.0f };
                                                b.Positions = new float[] { 0.0f, 0.75f, 0.86f, 0.90f, 0.95f, 0.98f, 1.0f };
                                                br.Blend = b;

                                                e.Graphics.DrawString(it.Description, Font, br, rd);

                                            }
                                        }
                                        else
                                        {
                                            e.Graphics.DrawString(it.Description, Font, System.Drawing.SystemBrushes.WindowText, xp, yp + ItemSize.Height + 4);
                                        }
                                    }
                                    else
                                        if (it.Status == 2)
                                        {
                                            // A failed load shows an empty gray frame the size of
                                            // the image box.
                                            e.Graphics.DrawRectangle(SystemPens.GrayText, xp, yp, ItemSize.Width, ItemSize.Height);
                                        }
                                        else
                                            if (it.Status == 1)
                                            {
                                                // At full opacity, or without fade-in, the thumbnail
                                                // is drawn directly, centered in the box.
                                                if (!UseFadeIn || it.Transparency == 1)
                                                {
                                                    e.Graphics.DrawImage(it.Image, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height);
                                                }
                                                else
                                                {
                                                    System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix();
                                                    // Matrix33 scales the alpha channel, so 0.4 draws
                                                    // the thumbnail at 40% opacity.
                                                    m.Matrix33 = it.Transparency;

                                                    using (System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes())
                                                    {
                                                        ia.SetColorMatrix(m, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                                                        e.Graphics.DrawImage(it.Image, new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height), 0, 0, it.ImageSize.Width, it.ImageSize.Height, GraphicsUnit.Pixel, ia);
                                                    }
                                                }

                                                // The selection frame runs from 3 px before to 2 px
                                                // past the image on each axis, which
                                                // InvalidateItem's 4 px inflation covers.
                                                if (x == SelectedItem)
                                                {
                                                    e.Graphics.DrawRectangle(SystemPens.WindowText, -3 + xp + (ItemSize.Width - it.ImageSize.Width) / 2, -3 + yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width + 5, it.ImageSize.Height + 5);
                                                }
                                                SizeF headLineSize = e.Graphics.MeasureString(it.Description, Font);
                                                // Here the caption is compared with the thumbnail's
                                                // own width and aligned with its left edge, not with
                                                // the box.
                                                if (headLineSize.Width > it.Image.Width)
                                                {
                                                    Rectangle rd = new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + ItemSize.Height + 4, (it.ImageSize.Width), (int)headLineSize.Height + 2);

                                                    using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, 0, it.ImageSize.Width, (int)headLineSize.Height + 2),
                                                            BackColor, Color.Black, 360F))
                                                    {
                                                        System.Drawing.Drawing2D.Blend b = new System.Drawing.Drawing2D.Blend();
                                                        b.Factors = new float[] { 1F, 0.9F, 0.7F, 0.5F, 0.3F, 0.1F, 0.0f };
                                                        b.Positions = new float[] { 0.0f, 0.75f, 0.86f, 0.90f, 0.95f, 0.98f, 1.0f };
                                                        br.Blend = b;


                                                        e.Graphics.DrawString(it.Description, Font, br, rd);


                                                    }
                                                }
                                                else
                                                {
                                                    e.Graphics.DrawString(it.Description, Font, System.Drawing.SystemBrushes.WindowText, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + ItemSize.Height + 4);
                                                }
                                                if (it.FileTime > System.DateTime.MinValue)
                                                {
                                                    e.Graphics.DrawString(it.FileTime.ToString("dd/MM/yyyy"), Font, (x == HoveredItem ? System.Drawing.SystemBrushes.WindowText : System.Drawing.SystemBrushes.GrayText), xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + ItemSize.Height + 22);
                                                }
                                                if (x == HoveredItem)
                                                {
                                                    // While the left button is held over the hovered
                                                    // item, the light overlay and a frame mark it as
                                                    // pressed.
                                                    if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left)
                                                    {
                                                        if (Items[x].Animation > 0)
                                                        {
                                                            System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix();
                                                            // Overlay opacity rises as Animation counts down: 4
                                                            // gives 0.2, 3 gives 0.4, 2 gives 0.6 and 1 gives
                                                            // 0.8, and at 0 the plain DrawImage below draws it
                                                            // at full opacity.
                                                            m.Matrix33 = 1 - (Items[x].Animation / 5f);

                                                            using (System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes())
                                                            {
                                                                ia.SetColorMatrix(m, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                                                                e.Graphics.DrawImage(LightImage, new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height), 0, 0, LightImage.Width, LightImage.Height, GraphicsUnit.Pixel, ia);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            e.Graphics.DrawImage(LightImage, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height);
                                                        }
                                                        e.Graphics.DrawRectangle(SystemPens.WindowText, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height);
                                                    }
                                                    else
                                                    {
                                                        // Hovered but not pressed: the shadow overlay fades
                                                        // in the same way.
                                                        if (Items[x].Animation > 0)
                                                        {
                                                            System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix();
                                                            m.Matrix33 = 1 - (Items[x].Animation / 5f);

                                                            using (System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes())
                                                            {
                                                                ia.SetColorMatrix(m, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                                                                e.Graphics.DrawImage(ShadowImage, new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height), 0, 0, ShadowImage.Width, ShadowImage.Height, GraphicsUnit.Pixel, ia);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            e.Graphics.DrawImage(ShadowImage, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // An item no longer hovered has its shadow fade out
                                                    // with opacity Animation/5, from 0.8 down to 0.2,
                                                    // and drawn no more once Animation reaches 0.
                                                    if (Items[x].Animation > 0)
                                                    {
                                                        System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix();
                                                        m.Matrix33 = Items[x].Animation / 5f;

                                                        using (System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes())
                                                        {
                                                            ia.SetColorMatrix(m, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                                                            e.Graphics.DrawImage(ShadowImage, new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height), 0, 0, ShadowImage.Width, ShadowImage.Height, GraphicsUnit.Pixel, ia);
                                                        }
                                                    }
                                                }
                                            }
                            }
                        }
                        // Next cell down the column; when another cell would not fit in
                        // ClientHeight, the layout moves to the top of the next column, which with
                        // no top padding matches RowsInPage.
                        yp += ItemsPadHeight;
                        if (yp + ItemsPadHeight > ClientHeight)
                        {
                            yp = Padding.Top;
                            xp += ItemsPadWidth;
                        }
                    }
                }
            }
            catch
            {
            }

            try
            {
                if (bars == ScrollBarsValues.Vertical)
                {
                    int currentitem = FirstPartialVisibleItem;

                    int xp = Padding.Left;
                    // Top of the first visible row; with ScrollValue 500 and 245 px rows it is
                    // 2*245 - 500 = -10.
                    int yp = (FirstPartialVisibleItem / ColumnsInPage) * ItemsPadHeight - ScrollValue + Padding.Top;

                    // Unlike the horizontal loop, this one ends on a position check after each
                    // cell rather than in the loop condition.
                    for (int x = currentitem; x < Items.Count; x++)
                    {
                        if (x >= 0)
                        {
                            ImageItem it = Items[x];

                            Rectangle r = new Rectangle(xp, yp, ItemsPadWidth, ItemsPadHeight);
                            if (r.IntersectsWith(e.ClipRectangle))
                            {

                                if (it.Status == -1)
                                {
                                    it.LoadImage();

                                    SizeF headLineSize = e.Graphics.MeasureString(it.Description, Font);
                                    if (headLineSize.Width > ItemSize.Width)
                                    {
                                        Rectangle rd = new Rectangle(xp, yp + ItemSize.Height + 4, (ItemSize.Width), (int)headLineSize.Height + 2);

                                        using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(xp, 0, ItemSize.Width, (int)headLineSize.Height + 2),
                                                BackColor, Color.Black, 360F))
                                        {
                                            System.Drawing.Drawing2D.Blend b = new System.Drawing.Drawing2D.Blend();
                                            b.Factors = new float[] { 1F, 0.9F, 0.7F, 0.5F, 0.3F, 0.1F, 0.0f };
                                            b.Positions = new float[] { 0.0f, 0.75f, 0.86f, 0.90f, 0.95f, 0.98f, 1.0f };
                                            br.Blend = b;


                                            e.Graphics.DrawString(it.Description, Font, br, rd);

                                        }
                                    }
                                    else
                                    {
                                        e.Graphics.DrawString(it.Description, Font, System.Drawing.SystemBrushes.WindowText, xp, yp + ItemSize.Height + 4);
                                    }

                                }
                                else
                                    if (it.Status == 0)
                                    {
                                        SizeF headLineSize = e.Graphics.MeasureString(it.Description, Font);
                                        if (headLineSize.Width > ItemSize.Width)
                                        {
                                            Rectangle rd = new Rectangle(xp, yp + ItemSize.Height + 4, (ItemSize.Width), (int)headLineSize.Height + 2);

                                            using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(xp, 0, ItemSize.Width, (int)headLineSize.Height + 2),
                                                    BackColor, Color.Black, 360F))
                                            {
                                                System.Drawing.Drawing2D.Blend b = new System.Drawing.Drawing2D.Blend();
                                                b.Factors = new float[] { 1F, 0.9F, 0.7F, 0.5F, 0.3F, 0.1F, 0.0f };
                                                b.Positions = new float[] { 0.0f, 0.75f, 0.86f, 0.90f, 0.95f, 0.98f, 1.0f };
                                                br.Blend = b;


                                                e.Graphics.DrawString(it.Description, Font, br, rd);

                                            }
                                        }
                                        else
                                        {
                                            e.Graphics.DrawString(it.Description, Font, System.Drawing.SystemBrushes.WindowText, xp, yp + ItemSize.Height + 4);
                                        }
                                    }
                                    else
                                        if (it.Status == 2)
                                        {
                                            e.Graphics.DrawRectangle(SystemPens.GrayText, xp, yp, ItemSize.Width, ItemSize.Height);
                                        }
                                        else
                                            if (it.Status == 1)
                                            {
                                                if (!UseFadeIn || it.Transparency == 1)
                                                {
                                                    e.Graphics.DrawImage(it.Image, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height);
                                                }
                                                else if (it.Transparency > 0)
                                                {
                                                    System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix();
                                                    m.Matrix33 = it.Transparency;

                                                    using (System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes())
                                                    {
                                                        ia.SetColorMatrix(m, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                                                        e.Graphics.DrawImage(it.Image, new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height), 0, 0, it.ImageSize.Width, it.ImageSize.Height, GraphicsUnit.Pixel, ia);
                                                    }
                                                }
                                                if (x == SelectedItem)
                                                {
                                                    e.Graphics.DrawRectangle(SystemPens.WindowText, -3 + xp + (ItemSize.Width - it.ImageSize.Width) / 2, -3 + yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width + 5, it.ImageSize.Height + 5);
                                                }
                                                SizeF headLineSize = e.Graphics.MeasureString(it.Description, Font);
                                                if (headLineSize.Width > it.Image.Width)
                                                {
                                                    Rectangle rd = new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + ItemSize.Height + 4, (it.ImageSize.Width), (int)headLineSize.Height + 2);

                                                    using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, 0, it.ImageSize.Width, (int)headLineSize.Height + 2),
                                                            BackColor, Color.Black, 360F))
                                                    {
                                                        System.Drawing.Drawing2D.Blend b = new System.Drawing.Drawing2D.Blend();
                                                        b.Factors = new float[] { 1F, 0.9F, 0.7F, 0.5F, 0.3F, 0.1F, 0.0f };
                                                        b.Positions = new float[] { 0.0f, 0.75f, 0.86f, 0.90f, 0.95f, 0.98f, 1.0f };
                                                        br.Blend = b;


                                                        e.Graphics.DrawString(it.Description, Font, br, rd);

                                                    }
                                                }
                                                else
                                                {
                                                    e.Graphics.DrawString(it.Description, Font, System.Drawing.SystemBrushes.WindowText, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + ItemSize.Height + 4);
                                                }
                                                if (it.FileTime > System.DateTime.MinValue)
                                                {
                                                    e.Graphics.DrawString(it.FileTime.ToString("dd/MM/yyyy"), Font, (x == HoveredItem ? System.Drawing.SystemBrushes.WindowText : System.Drawing.SystemBrushes.GrayText), xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + ItemSize.Height + 22);
                                                }
                                                if (x == HoveredItem)
                                                {
                                                    if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left)
                                                    {
                                                        if (Items[x].Animation > 0)
                                                        {
                                                            System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix();
                                                            m.Matrix33 = 1 - (Items[x].Animation / 5f);

                                                            using (System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes())
                                                            {
                                                                ia.SetColorMatrix(m, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                                                                e.Graphics.DrawImage(LightImage, new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height), 0, 0, LightImage.Width, LightImage.Height, GraphicsUnit.Pixel, ia);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            e.Graphics.DrawImage(LightImage, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height);
                                                        }
                                                        e.Graphics.DrawRectangle(SystemPens.WindowText, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height);
                                                    }
                                                    else
                                                    {
                                                        if (Items[x].Animation > 0)
                                                        {
                                                            System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix();
                                                            m.Matrix33 = 1 - (Items[x].Animation / 5f);

                                                            using (System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes())
                                                            {
                                                                ia.SetColorMatrix(m, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                                                                e.Graphics.DrawImage(ShadowImage, new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height), 0, 0, ShadowImage.Width, ShadowImage.Height, GraphicsUnit.Pixel, ia);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            e.Graphics.DrawImage(ShadowImage, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height);
                                                        }

                                                        // The vertical layout also outlines a hovered image
                                                        // with four 2 px edge strips from the resources.
                                                        e.Graphics.DrawImage(ZuneFramework.Properties.Resources.top_effect, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, 2);
                                                        e.Graphics.DrawImage(ZuneFramework.Properties.Resources.bottom_effect, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2 + it.ImageSize.Height, it.ImageSize.Width, 2);
                                                        e.Graphics.DrawImage(ZuneFramework.Properties.Resources.left_effect, xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, 2, it.ImageSize.Height);
                                                        e.Graphics.DrawImage(ZuneFramework.Properties.Resources.right_effect, xp + (ItemSize.Width - it.ImageSize.Width) / 2 + it.ImageSize.Width, yp + (ItemSize.Height - it.ImageSize.Height) / 2, 2, it.ImageSize.Height);
                                                    }
                                                }
                                                else
                                                {
                                                    if (Items[x].Animation > 0)
                                                    {
                                                        System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix();
                                                        m.Matrix33 = Items[x].Animation / 5f;

                                                        using (System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes())
                                                        {
                                                            ia.SetColorMatrix(m, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                                                            e.Graphics.DrawImage(ShadowImage, new Rectangle(xp + (ItemSize.Width - it.ImageSize.Width) / 2, yp + (ItemSize.Height - it.ImageSize.Height) / 2, it.ImageSize.Width, it.ImageSize.Height), 0, 0, ShadowImage.Width, ShadowImage.Height, GraphicsUnit.Pixel, ia);
                                                        }
                                                    }
                                                }
                                            }
                            }
                        }
                        xp += ItemsPadWidth;
                        // Vertical layout wraps to a new row after ColumnsInPage items, as the hit
                        // test counts them, and stops once rows start below the control.
                        if ((x + 1) % ColumnsInPage == 0)
                        {
                            xp = Padding.Left;
                            yp += ItemsPadHeight;
                        }
                        if (yp > ClientSize.Height)
                        {
                            break;
                        }
                    }
                }

            }
            catch
            {
            }

        }

        /// <summary>
        /// The range is recomputed before the base method raises Resize, since the rows and columns
        /// per page depend on the new size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            FixScrollBars();
            base.OnResize(e);
        }

        /// <summary>
        /// Hover follows the pointer; base runs first, so during a drag the controller's step is
        /// taken before the hit test.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            try
            {
                HoveredItem = ItemFromPosition(e.X, e.Y);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Leaving the control clears the hover, which fades out the last hovered item's overlay.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            HoveredItem = -1;
        }

        /// <summary>
        /// A left press on an item restarts its animation so the pressed overlay fades in.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                int idx = ItemFromPosition(e.X, e.Y);
                if (idx >= 0)
                {
                    Items[idx].Animation = 4;
                    ItemsAnimations.Add(idx);
                    InvalidateItem(idx);
                }
            }
        }

        /// <summary>
        /// A left release over an item selects it, including at the end of a drag that finishes
        /// over an item.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                int idx = ItemFromPosition(e.X, e.Y);
                if (idx >= 0)
                {
                    SelectedItem = idx;
                    InvalidateItem(idx);
                }
            }
        }

        /// <summary>
        /// you should use DisplayFullSizeImage for full image retrieve
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Raises DoubleClickImage for the item under the pointer and then, when
            // UseInternalViewer is set, opens the built-in viewer on it.
            base.OnMouseDoubleClick(e);
            if (e.Button == MouseButtons.Left)
            {
                int idx = ItemFromPosition(e.X, e.Y);
                if (idx >= 0)
                {
                    if (DoubleClickImage != null)
                    {
                        DoubleClickImage(this, Items[idx]);
                    }
                    if (UseInternalViewer)
                    {
                        ShowInternalViewer(Items[idx]);
                    }
                }
            }
        }


        /// <summary>
        /// Path to use for the full-size image of item i. A DisplayFullSizeImage handler may change
        /// it, or cancel with Load = false, which returns null; with no handler, the item's
        /// Filename is returned. i must be a valid index, since there is no bounds check.
        /// </summary>
        public string GetItemFullImageFileName(int i)
        {
            if (DisplayFullSizeImage != null)
            {
                DisplayImageArg arg = new DisplayImageArg(Items[i].Filename);
                DisplayFullSizeImage(this, arg);
                if (arg.Load)
                {
                    return arg.Filename;
                }
                return null;
            }
            return Items[i].Filename;
        }

        /// <summary>
        /// Copy to clipboard and Request Adding Image from Clipboard
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Ctrl+C copies the selected loaded item's full image to the clipboard under a wait
            // cursor, ignoring any failure. Ctrl+V asks the host to add the clipboard image, and
            // Delete asks the host to remove the selected loaded item; these two only raise
            // events.
            base.OnKeyDown(e);
            if ((e.KeyCode == Keys.C) && e.Control)
            {
                // Items not loaded yet, with a Status other than 1, are not copied.
                if (SelectedItem >= 0 && Items[SelectedItem].Status == 1)
                {
                    try
                    {
                        UseWaitCursor = true;
                        System.Windows.Forms.Clipboard.SetImage(Items[SelectedItem].LoadFullImage());
                    }
                    catch
                    {
                    }
                    finally
                    {
                        UseWaitCursor = false;
                    }
                }
            }
            if ((e.KeyCode == Keys.V) && e.Control)
            {
                if (AddImageRequest != null)
                {
                    if (System.Windows.Forms.Clipboard.ContainsImage())
                    {
                        AddImageRequest(this, System.Windows.Forms.Clipboard.GetImage());
                    }
                }
            }
            if (e.KeyCode == Keys.Delete)
            {
                if (SelectedItem >= 0 && Items[SelectedItem].Status == 1)
                {
                    if (RemoveImageRequest != null)
                    {
                        RemoveImageRequest(this, Items[SelectedItem]);
                    }
                }
            }
        }



        /// <summary>
        /// Special Function to open images in linerar sequence sliding
        /// </summary>       
        public void ShowInternalViewer(ImageItem i)
        {
            // Replaces the content of the parent form with a full-size viewer: every control on
            // the form is hidden, the form's padding is cleared after the old value is handed to
            // the viewer, and the viewer is docked to fill the form. KeyPreview lets the form see
            // keys first, and the viewer asks for neighbors through ChangeImage. ParentForm must
            // not be null here.
            ZuneImageViewer iv = new ZuneImageViewer();
            iv.ImageAcceptableFixer = ImageAcceptableFixer;
            iv.ParentForm = ParentForm;
            iv.ParentPadding = ParentForm.Padding;
            ParentForm.KeyPreview = true;
            foreach (var c in ParentForm.Controls)
            {
                ((Control)c).Hide();
            }
            ParentForm.Padding = new Padding(0, 0, 0, 0);
            ParentForm.Controls.Add(iv);
            iv.Dock = DockStyle.Fill;
            iv.Name = "BigWolf1";
            iv.ChangeImage += new ZuneImageViewer.ChangeImageEvent(iv_ChangeImage);
            iv.SetImage(Items.IndexFromItem(i), i.Filename);
            ParentForm.ActiveControl = iv;
            iv = null;
        }

        /// <summary>
        /// Moves the viewer to the previous or next item with wrap-around: with 5 items, next from
        /// index 4 goes to 0, and previous from 0 goes to 4.
        /// </summary>
        private void iv_ChangeImage(object sender, ZuneImageViewer.ChangeImageEventArg arg)
        {
            ZuneImageViewer iv = sender as ZuneImageViewer;
            if (arg.Previous)
            {
                arg.CurrentImage--;
                if (arg.CurrentImage < 0)
                {
                    arg.CurrentImage = Items.Count - 1;
                }
            }
            else
            {
                arg.CurrentImage++;
                if (arg.CurrentImage >= Items.Count)
                {
                    arg.CurrentImage = 0;
                }
            }
            iv.SetImage(arg.CurrentImage, Items[arg.CurrentImage].Filename);
        }


        /// <summary>
        /// Passed to each viewer created by ShowInternalViewer; a change repaints the control.
        /// </summary>
        double imageAcceptableFixer = 0.1;
        [System.ComponentModel.Category("Data")]
        public double ImageAcceptableFixer
        {
            set
            {
                if (imageAcceptableFixer != value)
                {
                    imageAcceptableFixer = value;
                    Invalidate();
                }
            }
            get
            {
                return imageAcceptableFixer;
            }
        }


        #endregion
        /// <summary>
        /// Arguments for the loader threads. Which fields are set selects the FxLoadAsynch branch,
        /// and the URL loader reads path and pattern.
        /// </summary>
        private class LoadAsynchArgs
        {
            public string path;
            public string pattern;
            public List<string> files;

            public LoadAsynchArgs(string pth, string pat)
            {
                path = pth;
                pattern = pat;
            }
            public LoadAsynchArgs(string pth)
            {
                path = pth;
                pattern = null;
            }
            public LoadAsynchArgs(string pth, List<string> filenames)
            {
                path = pth;
                pattern = null;
                files = filenames;
            }
            public LoadAsynchArgs(List<string> filenames)
            {
                path = null;
                pattern = null;
                files = filenames;
            }

        }

        #region Dispose

        /// <summary>
        /// Releases the tooltip, the overlay images and the timer, and detaches the item list from
        /// the control before the base Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (toolTip1 != null)
                {
                    toolTip1.Dispose();
                    toolTip1 = null;
                }
                if (items != null)
                {
                    items.Dispose();
                    items = null;
                }

                if (ShadowImage != null)
                {
                    ShadowImage.Dispose();
                    ShadowImage = null;
                }
                if (LightImage != null)
                {
                    LightImage.Dispose();
                    LightImage = null;
                }
                if (wtimer != null)
                {
                    wtimer.Dispose();
                    wtimer = null;
                }
            }
            base.Dispose(disposing); // the custom dispose routines must be written before this line.
        }

        #endregion
    }

}
