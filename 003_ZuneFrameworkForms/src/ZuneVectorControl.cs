/*
 * A Windows Forms control that draws a vector map of shapefile layers with Direct2D and
 * DirectWrite, and lets the user pan and zoom it. The constructor creates the factories, a window
 * render target bound to the control's handle, and three text formats. OnPaint renders each frame
 * into that target, and OnResize resizes the target. Shapefiles are imported on a background
 * thread into the Map held by MapDrawing, with LayerLoading and LayerLoaded reporting progress,
 * and the view is then refitted on the UI thread. Wheel, left-drag and arrow keys change the map's
 * Location and Zoom, which rendering uses to turn map coordinates into pixels as (point −
 * Location) × Zoom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Threading;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Windows;
using Factory = SharpDX.Direct2D1.Factory;
using AlphaMode = SharpDX.Direct2D1.AlphaMode;
using FactoryDWrite = SharpDX.DirectWrite.Factory;
using FontWeight = SharpDX.DirectWrite.FontWeight;
using FontStyle = SharpDX.DirectWrite.FontStyle;
using FontStretch = SharpDX.DirectWrite.FontStretch;
using Ellipse = SharpDX.Direct2D1.Ellipse;
using RectangleF = System.Drawing.RectangleF;
using Rectangle = System.Drawing.Rectangle;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace ZuneFramework.Forms
{
    [Docking(DockingBehavior.Ask)]
    public class ZuneVectorControl : RenderControl
    {
        public delegate void LayerLoadedEvent(ZuneVectorControl sender, Map.Layer layer);
        /// <summary>
        /// iFile is the zero-based index of the file about to load, and iMax is the total number of
        /// files found. The event is raised only by ImportShapefileFolder, before each file.
        /// </summary>
        public delegate void LayerLoadingEvent(ZuneVectorControl sender, int iFile, int iMax, string fileName);
        public event LayerLoadedEvent LayerLoaded;
        public event LayerLoadingEvent LayerLoading;

        /// <summary>
        /// The factories and the render target are created once, in the constructor. The render
        /// target is bound to this control's window handle, so building it forces the handle to be
        /// created.
        /// </summary>
        public Factory Factory2D { get; private set; }
        public FactoryDWrite FactoryDWrite { get; private set; }
        public WindowRenderTarget RenderTarget2D { get; private set; }
        /// <summary>
        /// LegendText draws legend values and LegendHeadText draws the legend header, both left
        /// aligned. ShapesText draws shape labels, right aligned. All three are released in
        /// Dispose.
        /// </summary>
        public TextFormat LegendText, ShapesText, LegendHeadText;

        private System.ComponentModel.IContainer components;

        private Map mapDrawing;
        /// <summary>
        /// Setting a non-null map calls FitToScreen with the current control size and then
        /// repaints. Setting null only repaints, and rendering then draws a blank white area.
        /// </summary>
        public Map MapDrawing
        {
            get { return mapDrawing; }
            set
            {
                mapDrawing = value;
                if (mapDrawing != null)
                {
                    mapDrawing.FitToScreen(this.Width, this.Height);
                }
                this.Invalidate();
            }
        }

        /// <summary>
        /// A marker drawn as a filled dot over the map. ControlRender reads only Location and
        /// Color; Id, Description and Tag are carried for callers.
        /// </summary>
        public class SpecialItem
        {
            public PointF Location;
            public int Id;
            public string Description;
            public object Tag;
            public Color Color;
            /// <summary>
            /// The coordinates are narrowed from double to float. When drawing, ControlRender
            /// negates Y, so Y is stored with the opposite sign to the layer coordinates.
            /// </summary>
            public SpecialItem(double x, double y, Color cr, int id = -1, string description = null, object tag = null)
            {
                Location = new PointF((float)x, (float)y);
                Id = id;
                Description = description;
                Tag = tag;
                Color = cr;
            }
        }
        /// <summary>
        /// Markers are drawn in list order on top of all layers, and only while a map with at least
        /// one layer is set.
        /// </summary>
        public List<SpecialItem> SpecialItems = new List<SpecialItem>();

        public ZuneVectorControl()
            : base()
        {
            InitializeComponent();
            this.ResizeRedraw = true;
            InitDirect2DAndDirectWrite();

            this.MouseWheel += new MouseEventHandler(ZuneVectorControl_MouseWheel);
        }

        /// <summary>
        /// The map is created on the calling thread if it is missing; the imports then run on a new
        /// thread. GetFiles with a pattern searches only the top folder. Each file is loaded with
        /// field index -1, so its shapes get no text labels. Both events are raised on the worker
        /// thread, so any handler that touches controls must marshal to the UI thread itself. A
        /// file that throws is skipped and the loop goes on. A failure to list the folder ends the
        /// thread silently.
        /// </summary>
        public void ImportShapefileFolder(string folder)
        {
            if (MapDrawing == null)
            {
                MapDrawing = new Map();
            }
            var th = new System.Threading.Thread(() =>
            {
                try
                {
                    string[] rec = Directory.GetFiles(folder, "*.shp");
                    for (int i = 0; i < rec.Length; i++)
                    {
                        try {
                            if (LayerLoading != null)
                            {
                                LayerLoading(this, i, rec.Length, rec[i]);
                            }
                            int fieldIndex = -1;
                            var layer = MapDrawing.ImportShapefile(rec[i], fieldIndex);
                            if (LayerLoaded != null) LayerLoaded(this, layer);
                        }
                        catch { }
                    }

                    // Invoke runs FitToScreen on the UI thread and blocks the worker until it
                    // returns. This needs the control's handle to exist.
                    this.Invoke(new MethodInvoker(() =>
                        {
                            this.MapDrawing.FitToScreen(this.Width, this.Height);
                        }));
                    this.Invalidate();
                }
                catch (Exception ee) { }
            });
            th.Name = "ZuneVectorControl.ImportShapefileFolder";
            th.Start();
        }

        /// <summary>
        /// files[i] is paired with fieldIndexs[i]. A null or shorter array yields -1 for the
        /// missing entries. For example, three files with fieldIndexs {2} load with 2, -1 and -1.
        /// Threading and error handling are the same as in ImportShapefileFolder, except that no
        /// LayerLoading events are raised.
        /// </summary>
        public void ImportShapefile(string[] files, int[] fieldIndexs)
        {
            if (MapDrawing == null)
            {
                MapDrawing = new Map();
            }
            var th = new System.Threading.Thread(() =>
            {
                try
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        try {
                            int fieldIndex = fieldIndexs != null && fieldIndexs.Length > i ? fieldIndexs[i] : -1;
                            var layer = MapDrawing.ImportShapefile(files[i], fieldIndex);
                            if (LayerLoaded != null) LayerLoaded(this, layer);
                        }
                        catch { }
                    }

                    this.Invoke(new MethodInvoker(() =>
                    {
                        this.MapDrawing.FitToScreen(this.Width, this.Height);
                    }));
                    this.Invalidate();
                }
                catch (Exception ee) { }
            });
            th.Name = "ZuneVectorControl.ImportShapefile";
            th.Start();
        }

        /// <summary>
        /// Zooms around the cursor, so the map point under the pointer stays at the same pixel. For
        /// example, with Location.X 100, Zoom 2 and cursor X 200, the map X is 100 + 200/2 = 200.
        /// Zooming in gives Zoom 2.5 and Location.X = 200 − 200/2.5 = 120, and (200 − 120) × 2.5 is
        /// again 200.
        /// </summary>
        void ZuneVectorControl_MouseWheel(object sender, MouseEventArgs e)
        {
            if (MapDrawing != null)
            {
                float newZoom;
                // Any positive delta is one step in, whatever its size; zero or a negative delta
                // is one step out. The factors 1.25 and 0.75 are not inverses, so one step in and
                // one step out turns Zoom 2 into 2.5 and then 1.875.
                if (e.Delta > 0)
                {
                    newZoom = MapDrawing.Zoom * 1.25f;
                }
                else
                {
                    newZoom = MapDrawing.Zoom * 0.75f;
                }
                float oldAreaX = MapDrawing.Location.X + e.Location.X / MapDrawing.Zoom;
                float oldAreaY = MapDrawing.Location.Y + e.Location.Y / MapDrawing.Zoom;
                float newAreaX = e.Location.X / newZoom, newAreaY = e.Location.Y / newZoom;
                MapDrawing.Location.X = oldAreaX - newAreaX;
                MapDrawing.Location.Y = oldAreaY - newAreaY;
                MapDrawing.Zoom = newZoom;
                this.Invalidate();
            }
        }

        private void InitDirect2DAndDirectWrite()
        {
            this.Factory2D = new Factory();
            this.FactoryDWrite = new FactoryDWrite();
            // The pixel size is the client size at construction time. OnResize keeps the target in
            // step afterwards.
            var renderTargetProperties = new HwndRenderTargetProperties()
            {
                Hwnd = this.Handle,
                PixelSize = new SharpDX.Size2(this.ClientSize.Width, this.ClientSize.Height),
                PresentOptions = SharpDX.Direct2D1.PresentOptions.None
            };
            // Format.Unknown lets Direct2D pick the pixel format, paired here with premultiplied
            // alpha.
            this.RenderTarget2D = new WindowRenderTarget(Factory2D, new RenderTargetProperties(
                        new SharpDX.Direct2D1.PixelFormat(SharpDX.DXGI.Format.Unknown, AlphaMode.Premultiplied)),
                        renderTargetProperties);
            // Aliased mode draws geometry without antialiasing. ControlRender sets it again at the
            // start of each frame.
            RenderTarget2D.AntialiasMode = AntialiasMode.Aliased;
            RenderTarget2D.TextAntialiasMode = SharpDX.Direct2D1.TextAntialiasMode.Grayscale;
            LegendText = new TextFormat(FactoryDWrite, "Segoe UI", 12f)
            {
                TextAlignment = TextAlignment.Leading,
                ParagraphAlignment = ParagraphAlignment.Center
            };          
            ShapesText = new TextFormat(FactoryDWrite, "Segoe UI", 12f)
            {
                TextAlignment = TextAlignment.Trailing,
                ParagraphAlignment = ParagraphAlignment.Center
            };
            LegendHeadText = new TextFormat(FactoryDWrite, "Segoe UI Semibold", 16f)
            {
                TextAlignment = TextAlignment.Leading,
                ParagraphAlignment = ParagraphAlignment.Center
            };
        }

        
        /// <summary>
        /// Each resize resizes the render target to the full control Size, not ClientSize, and
        /// refits the map to that size before the base handler runs.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            RenderTarget2D.Resize(new SharpDX.Size2(this.Size.Width, this.Size.Height));
            if (MapDrawing != null)
            {
                MapDrawing.FitToScreen(this.Size.Width, this.Size.Height);
            }
            base.OnResize(e);
        }

        /// <summary>
        /// avg is the running mean frame time in milliseconds, and ct is the number of frames
        /// measured. The update is (ct × avg + t) / (ct + 1). For example, avg 10 over 3 frames
        /// followed by a 14 ms frame gives (30 + 14) / 4 = 11. Only frames that reach the end of
        /// the try block are counted.
        /// </summary>
        private double avg = 0, ct = 0;
        /// <summary>
        /// Draws one frame. Each shape is skipped unless the map, its layer, the shape itself and
        /// each part all pass two tests: Zoom exceeds their MinVisibleZoom, and their Bounds
        /// intersect the view rectangle. For each shape it builds one path geometry with a figure
        /// per part, fills and outlines it, and may add a label. Layer legends stack down the right
        /// edge, then special items are drawn. Brushes are created each frame and disposed after
        /// EndDraw.
        /// </summary>
        private void ControlRender()
        {
            try
            {
                RenderTarget2D.BeginDraw();
                RenderTarget2D.Clear((SharpDX.Color4)SharpDX.Color.White);
                RenderTarget2D.AntialiasMode = AntialiasMode.Aliased;

                var d = DateTime.Now;
                var clrBlack = new SolidColorBrush(RenderTarget2D, new SharpDX.Color4(0f, 0f, 0f, 1f));
                var clrLight = new SolidColorBrush(RenderTarget2D, new SharpDX.Color4(0.2f, 0.4f, 0f, 0.2f));
                var clr = new SolidColorBrush(RenderTarget2D, new SharpDX.Color4(0.5f, 0f, 0f, 1f));
                var cl2 = new SolidColorBrush(RenderTarget2D, new SharpDX.Color4(0f, 0.5f, 0f, 1f));
                var cl3 = new SolidColorBrush(RenderTarget2D, new SharpDX.Color4(0f, 0f, 0.5f, 1f));
                var fill = new SolidColorBrush(RenderTarget2D, new SharpDX.Color4(0.2f, 0.4f, 0f, 0.2f));

                var clre = new SolidColorBrush[] { clrLight, clr, cl2, cl3 };
                int figures = 0;
                // lim counts points dropped by pixel decimation, and figures counts the figures
                // added to paths.
                int lim = 0;
                // nt is the vertical pen position for legends. It starts 10 px from the top and is
                // shared by all layers, so each legend is drawn below the previous one.
                float nt = 10;
                if (MapDrawing != null && MapDrawing.Items.Count > 0)
                {
                    // The view rectangle is in map units: its left and top are Location, and its
                    // size is the control size divided by Zoom. For example, Width 800, Zoom 4 and
                    // Location.X 50 give a right edge of 250.
                    float viewTop = MapDrawing.Location.Y;
                    float viewLeft = MapDrawing.Location.X;
                    float viewRight = MapDrawing.Location.X + Width / MapDrawing.Zoom;
                    float viewBottom = MapDrawing.Location.Y + Height / MapDrawing.Zoom;

                    RectangleF rct = RectangleF.FromLTRB(viewLeft, viewTop, viewRight, viewBottom);
                    var points = new List<SharpDX.Mathematics.Interop.RawVector2>();
                    // One list is reused for every part; it is cleared before each part, and the
                    // preset capacity avoids regrowth.
                    points.Capacity = 20000;
                    Random rndSample = new Random();
                    // The whole-map check runs first, so nothing is drawn when the map is zoomed
                    // out past its minimum or lies wholly outside the view.
                    if (MapDrawing.Zoom > MapDrawing.MinVisibleZoom && rct.IntersectsWith(MapDrawing.Bounds))
                    {
                        // The foreach casts each item to Map.ShapefileLayer. An item of another
                        // type throws, and the outer catch then ends the frame.
                        foreach (Map.ShapefileLayer layer in MapDrawing.Items)
                        {
                            if (layer.Visible && MapDrawing.Zoom > layer.MinVisibleZoom && rct.IntersectsWith(layer.Bounds))
                            {
                                foreach (var shape in layer.Items)
                                {
                                    fill.Color = clrLight.Color;
                                    if (MapDrawing.Zoom > shape.MinVisibleZoom && rct.IntersectsWith(shape.Bounds))
                                    {
                                        // One PathGeometry is built per shape and disposed once
                                        // that shape is drawn.
                                        using (var pth = new PathGeometry(Factory2D))
                                        {
                                            using (var gt = pth.Open())
                                            {
                                                foreach (var part in shape.Parts)
                                                {
                                                    if (MapDrawing.Zoom > part.MinVisibleZoom && rct.IntersectsWith(part.Bounds))
                                                    {
                                                        int lx = 0, ly = 0;
                                                        points.Clear();
                                                        for (int i = 0; i < part.Points.Length; i++)
                                                        {
                                                            // The projection is pixel = (map − view origin) ×
                                                            // Zoom on both axes, with no Y flip, unlike the
                                                            // special items below.
                                                            float mx = (part.Points[i].X - viewLeft) * MapDrawing.Zoom;
                                                            float my = (part.Points[i].Y - viewTop) * MapDrawing.Zoom;

                                                            // A point is kept only when its truncated pixel
                                                            // position moves more than 4 px on either axis from
                                                            // the last kept point. For example, after (10,10) is
                                                            // kept, (13,12) is dropped and (15,10) is kept. lx
                                                            // and ly start at 0, so a first point within 4 px of
                                                            // the pixel origin is dropped. The final point can
                                                            // also be dropped.
                                                            int imx = (int)mx, imy = (int)my;
                                                            if (Math.Abs(imx - lx) > 4 || Math.Abs(imy - ly) > 4)
                                                            {
                                                                points.Add(new Vector2(mx, my));
                                                                lx = imx;
                                                                ly = imy;
                                                            }
                                                            else
                                                            {
                                                                lim++;
                                                            }
                                                        }
                                                        // A part whose points were all dropped adds no
                                                        // figure.
                                                        if (points.Count > 0)
                                                        {
                                                            gt.BeginFigure(points[0], SharpDX.Direct2D1.FigureBegin.Filled);
                                                            gt.AddLines(points.ToArray());
                                                            // Figures begin as Filled so FillGeometry can fill
                                                            // them. The layer's Closed flag decides whether a
                                                            // closing segment back to the first point is added.
                                                            gt.EndFigure(layer.Closed ? FigureEnd.Closed : FigureEnd.Open);
                                                            figures++;
                                                        }
                                                    }
                                                }
                                                // The sink must be closed before the path geometry
                                                // is filled or drawn.
                                                gt.Close();
                                                // A non-null result from AskForFill decides fill and
                                                // outline for this shape with its own colors and
                                                // stroke width. A null result falls back to the
                                                // layer's settings.
                                                var ev = layer.AskForFill(shape);
                                                if (ev != null)
                                                {
                                                    if (ev.FillShape)
                                                    {
                                                        fill.Color = FromColor(ev.FillColor);
                                                        RenderTarget2D.FillGeometry(pth, fill);
                                                    }
                                                    if (ev.DrawOutline)
                                                    {
                                                        fill.Color = FromColor(ev.OutlineColor);
                                                        RenderTarget2D.DrawGeometry(pth, fill, ev.OutlineStroke);
                                                    }
                                                }
                                                else
                                                {
                                                    if (layer.FillInside)
                                                    {
                                                        fill.Color = FromColor(layer.ColorInside);
                                                        RenderTarget2D.FillGeometry(pth, fill);
                                                    }
                                                    // An unfilled layer always gets an outline; a filled
                                                    // layer gets one only when ShowOutline is set.
                                                    if (!layer.FillInside || layer.ShowOutline)
                                                    {
                                                        fill.Color = FromColor(layer.ColorOutline);
                                                        RenderTarget2D.DrawGeometry(pth, fill, layer.PenWidth);
                                                    }
                                                }
                                            }
                                        }
                                        // A label is drawn only when the layer has a label field
                                        // and the shape is wider than 100 px on screen. The text
                                        // is right aligned in a 100 × 100 box centred on the
                                        // shape's Center.
                                        if (layer.FieldIndex >= 0 && shape.Bounds.Width * MapDrawing.Zoom > 100)
                                        {
                                            float mx = (shape.Center.X - viewLeft) * MapDrawing.Zoom;
                                            float my = (shape.Center.Y - viewTop) * MapDrawing.Zoom;
                                            var rc = new SharpDX.RectangleF(mx - 50, my - 50, 100, 100);
                                            // RecordNumber is used as a one-based row number, so
                                            // record 1 reads table row 0.
                                            string txt = string.Format("{0}", layer.Table.Rows[shape.RecordNumber - 1][layer.FieldIndex]);
                                            RenderTarget2D.DrawText(txt, ShapesText, rc, clrBlack);
                                        }
                                    }
                                }
                            }
                            // This check sits outside the visibility test, so a layer with
                            // ShowLegend gets a legend even when hidden or zoomed out, as long as
                            // the map-level check passed.
                            if (layer.ShowLegend)
                            {
                                float colorHeight = 16;
                                float colorSpace = 3;
                                float colorWidth = 30;
                                // The swatch column ends 5 px from the right edge: with Width 800
                                // and colorWidth 30, swatches start at x = 765.
                                float colorPosition = Width - 5 - colorWidth;
                                // The background covers a 30 px header plus 19 px per value,
                                // measured from y = 0 because nt is included. For example, with nt
                                // 10 and four values the height is 10 + 30 + 76 = 116.
                                float height = nt + 30 + layer.ColorValues.Count * (colorHeight + colorSpace);

                                fill.Color = new SharpDX.Color4(1f, 1f, 1f, 0.6f);
                                // The background starts MaxLabelWidth + 40 px from the right edge
                                // and 3 px above the header, and it is drawn translucent white at
                                // 0.6 alpha.
                                var rbc = new SharpDX.RectangleF(Width - layer.MaxLabelWidth - colorWidth - 10, nt - 3, layer.MaxLabelWidth + colorWidth + 8, height);
                                RenderTarget2D.FillRectangle(rbc, fill);

                                // The header shows the name of the table column at
                                // ColorArrayFieldIndex.
                                var lgFieldText = layer.Table.Columns[layer.ColorArrayFieldIndex].ColumnName;
                                // Header and value text share a box 196 px wide that ends 4 px
                                // left of the swatches. Text drawn there is vertically centred on
                                // the swatch height.
                                var lgRect = new SharpDX.RectangleF(colorPosition-200, nt, 196, colorHeight);
                                RenderTarget2D.DrawText(lgFieldText, LegendHeadText, lgRect, clrBlack);

                                nt += 30;
                                for (int i = 0; i < layer.ColorValues.Count; i++)
                                {
                                    fill.Color = FromColor(layer.ColorValues[i].FillColor);
                                    RenderTarget2D.FillRectangle(new SharpDX.RectangleF(colorPosition, nt, colorWidth, colorHeight), fill);
                                    lgRect = new SharpDX.RectangleF(colorPosition-200, nt, 196,colorHeight);
                                    // The "n" format prints the value with group separators and
                                    // the current culture's default number of decimals.
                                    var lgt = string.Format("{0:n}", layer.ColorValues[i].Value);
                                    RenderTarget2D.DrawText(lgt, LegendText, lgRect, clrBlack);

                                    nt += colorHeight + colorSpace;
                                }
                            }
                        }
                    }

                    // Y is negated before projection. The ellipse centre is offset by −4 px on
                    // both axes, and its radius is 9 px.
                    foreach (var sp in SpecialItems)
                    {
                        float mx = (sp.Location.X - viewLeft) * MapDrawing.Zoom;
                        float my = (-sp.Location.Y - viewTop) * MapDrawing.Zoom;
                        fill.Color = FromColor(sp.Color);
                        var rct1 = new Ellipse(new Vector2(mx - 4, my - 4), 9, 9);
                        RenderTarget2D.FillEllipse(rct1, fill);
                    }
                }
                RenderTarget2D.EndDraw();
                foreach (var brush in new[] { clrBlack, clrLight, clr, cl2, cl3, fill }) brush.Dispose();
                var d2 = DateTime.Now;
                // Frame time covers everything from just after the clear to EndDraw and the brush
                // disposal.
                avg = (ct * avg + (d2 - d).TotalMilliseconds) / (ct + 1);
                ct++;
            }
            catch (Exception)
            {
                // A failed frame still ends its drawing, so that the next one can begin.
                try { RenderTarget2D.EndDraw(); } catch (Exception) { }
            }
        }
        /// <summary>
        /// Returning true for every key makes arrow keys, Tab and the like reach OnKeyDown instead
        /// of being taken for focus navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }

        /// <summary>
        /// Each channel is divided by 256, so 255 becomes about 0.996 and 0 stays 0.
        /// </summary>
        public static SharpDX.Color4 FromColor(Color cr)
        {
            return new SharpDX.Color4((float)cr.R / 256, (float)cr.G / 256, (float)cr.B / 256, (float)cr.A / 256);
        }

        /// <summary>
        /// Each arrow key pans by a quarter of the control's width or height, converted to map
        /// units. For example, Width 800 at Zoom 2 moves Location.X by 100. Right lowers
        /// Location.X, so the content shifts right on screen; Up raises Location.Y.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Right && MapDrawing != null)
            {
                MapDrawing.Location.X -= this.Width / 4f / MapDrawing.Zoom;
                this.Invalidate();
            }
            if (e.KeyCode == Keys.Left && MapDrawing != null)
            {
                MapDrawing.Location.X += this.Width / 4f / MapDrawing.Zoom;
                this.Invalidate();
            }
            if (e.KeyCode == Keys.Down && MapDrawing != null)
            {
                MapDrawing.Location.Y -= this.Height / 4f / MapDrawing.Zoom;
                this.Invalidate();
            }
            if (e.KeyCode == Keys.Up && MapDrawing != null)
            {
                MapDrawing.Location.Y += this.Height / 4f / MapDrawing.Zoom;
                this.Invalidate();
            }
            base.OnKeyDown(e);
        }
        
        /// <summary>
        /// Drawing goes straight to the Direct2D target. base.OnPaint is not called, so handlers
        /// attached to the Paint event are not raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            ControlRender();
        }

        /// <summary>
        /// bPanning is true while the left button is held. lastPan is the previous mouse position,
        /// used to turn each move into a delta.
        /// </summary>
        bool bPanning = false;
        private Point lastPan;
        protected override void OnMouseMove(MouseEventArgs e)
        {          
            if (bPanning && mapDrawing != null)
            {
                this.Cursor = Cursors.Hand;
                // The view moves by the opposite of the mouse delta divided by Zoom, so the map
                // follows the pointer. Dragging 40 px right at Zoom 2 lowers Location.X by 20.
                float dx = (lastPan.X - e.Location.X);
                float dy = (lastPan.Y - e.Location.Y);
                mapDrawing.Location.X += dx / mapDrawing.Zoom;
                mapDrawing.Location.Y += dy / mapDrawing.Zoom;
                Invalidate();
                // lastPan is updated after every move, so each event applies only the movement
                // since the previous one.
                lastPan = e.Location;
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                bPanning = true;
                lastPan = e.Location;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                bPanning = false;
                this.Cursor = Cursors.Default;
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// The click point is converted to map coordinates and offered to each layer in order. The
        /// loop stops at the first layer whose DoubleClickCheck returns true.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (MapDrawing != null)
            {
                var pt = MapDrawing.ScreenToMapLocation(e.Location);
                foreach (var layer in MapDrawing.Items)
                {
                    if (layer.DoubleClickCheck(pt)) break;
                }
            }
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Each text format is nulled after disposal, so a second Dispose call does not release it
        /// again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
                if (LegendText != null)
                {
                    LegendText.Dispose();
                    LegendText = null;
                }
                if (ShapesText != null)
                {
                    ShapesText.Dispose();
                    ShapesText = null;
                }
                if (LegendHeadText != null)
                {
                    LegendHeadText.Dispose();
                    LegendHeadText = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
