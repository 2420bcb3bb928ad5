/*
 * Loads shapefile geometry into layer objects for a Windows Forms map and keeps the view state
 * (pan location and zoom) used to turn screen points into map coordinates. ImportShapefile uses
 * the .shx index to find each record in the .shp buffer. It parses polyline, measured-polyline and
 * polygon records into ShapeItems made of Parts, negating every Y value. It then stores the new
 * layer in Items and widens Map.Bounds, which FitToScreen and GetFitScale later read.
 * ShapefileLayer adds hit testing for a double-click event, and picks fill colours either from a
 * handler or from a colour ramp built over a column of the table loaded from the .dbf file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// Holds the layers plus one shared view: Location is the map point drawn at the screen origin,
    /// and Zoom scales map units to screen units.
    /// </summary>
    public class Map
    {
        public Map()
        {
        }

        /// <summary>
        /// Screen units per map unit, because ScreenToMapLocation divides screen offsets by it. A
        /// zero zoom makes those divisions infinite.
        /// </summary>
        public float Zoom
        {
            get
            {
                return zoom;
            }

            set
            {
                if (zoom != value)
                {
                    zoom = value;
                }
            }
        }
        private float zoom = 1f;

        /// <summary>
        /// Union of the bounds of every imported layer that has items, kept in the same negated-Y
        /// space as the parsed points.
        /// </summary>
        public RectangleF Bounds = RectangleF.Empty;

        /// <summary>
        /// Inverts the view transform, map = Location + screen / Zoom. For example, Location (100,
        /// 50), Zoom 2 and screen point (40, 20) give map point (120, 60).
        /// </summary>
        public PointF ScreenToMapLocation(Point p)
        {
            return new PointF(this.Location.X + p.X / Zoom, this.Location.Y + p.Y / Zoom);
        }
        public float MinVisibleZoom=0;
        /// <summary>
        /// Map coordinate shown at screen pixel (0, 0); FitToScreen sets it to the top-left corner
        /// of Bounds.
        /// </summary>
        public PointF Location = new PointF(0, 0);
        /// <summary>
        /// Layers in import order; ImportShapefile appends only layers that produced at least one
        /// shape.
        /// </summary>
        public List<Map.Layer> Items = new List<Map.Layer>();

        /// <summary>
        /// Returns the zoom at which the larger side of the box spans 10 screen units. A 200 by 50
        /// box gives 10/200 = 0.05 and 10/50 = 0.2, so the result is 0.05. If either side is zero
        /// or negative, its factor is 0 and the result is 0.
        /// </summary>
        static public float CalculateMinZoom(RectangleF bound)
        {
            float fx = (bound.Width > 0) ? (10 / (bound.Width)) : (0);
            float fy = (bound.Height > 0) ? (10 / (bound.Height)) : (0);
            return Math.Min(fx, fy);
        }

        /// <summary>
        /// Grows Bounds to enclose the given box. While Bounds is still empty it simply takes the
        /// new box, so the first layer sets the extent instead of being joined with the default
        /// empty rectangle at the origin.
        /// </summary>
        public void MergeLayerBound(RectangleF bound)
        {
            if (Bounds.IsEmpty)
            {
                Bounds = bound;
                return;
            }
            float x1 = Math.Min(Bounds.Left, bound.Left);
            float y1 = Math.Min(Bounds.Top, bound.Top);
            float x2 = Math.Max(Bounds.Right, bound.Right);
            float y2 = Math.Max(Bounds.Bottom, bound.Bottom);
            Bounds = RectangleF.FromLTRB(x1, y1, x2, y2);
        }

        /// <summary>
        /// Reads the .shp, .shx and, when fieldIndex is zero or more, .dbf files that share the
        /// name of file. It returns the parsed layer, or null if anything throws, including an
        /// unsupported shape type. fieldIndex is stored on the layer, and becomes -1 when the table
        /// cannot be loaded.
        /// </summary>
        public ShapefileLayer ImportShapefile(string file, int fieldIndex = -1)
        {
            try
            {
                ShapefileLayer newlayer = new ShapefileLayer();
                newlayer.FileName = file;
                string shpFileName = Path.ChangeExtension(file, ".shp");
                string shxFileName = Path.ChangeExtension(file, ".shx");
                string dbFileName = Path.ChangeExtension(file, ".dbf");

                //get table if we need
                if (fieldIndex >= 0)
                {
                    ZuneFramework.Forms.DbfFile df = new DbfFile();
                    // A failure to open or convert the .dbf file does not abort the import. The
                    // layer is still built, just without attribute colouring (FieldIndex -1).
                    try
                    {
                        df.Open(dbFileName, FileMode.Open);
                        newlayer.Table = df.ToDataTable();
                        df.Close();
                    }
                    catch
                    {
                        df.Close();
                        fieldIndex = -1;
                    }

                    // A conversion that returns no table also disables the field, so AskForFill
                    // never uses the handler path without data.
                    if (newlayer.Table == null)
                        fieldIndex = -1;
                }

                newlayer.FieldIndex = fieldIndex;

                // Both files are read whole. A missing .shp or .shx makes ReadAllBytes throw, and
                // the outer catch turns that into a null result.
                byte[] shpBuf = File.ReadAllBytes(shpFileName);

                byte[] shxBuf = File.ReadAllBytes(shxFileName);

                // Each constructor checks the file code and version and throws on a mismatch,
                // which also ends the import with null.
                ShapefileLayer.Header shpheader = new ShapefileLayer.Header(shpBuf);
                ShapefileLayer.Header shxheader = new ShapefileLayer.Header(shxBuf);

                // FileLength counts 16-bit words. The 100-byte header is 50 words and each index
                // entry is 8 bytes, or 4 words. A .shx length of 90 words therefore gives (90 -
                // 50) / 4 = 10 records.
                int numrecords = (shxheader.FileLength - 50) / 4;

                // Y is negated and the min/max swap roles, so larger map Y ends up smaller, i.e.
                // higher on a screen whose Y grows downward. The same flip is applied to every
                // point and box parsed below.
                newlayer.Bounds = RectangleF.FromLTRB((float)shpheader.XMin, -(float)shpheader.YMax, (float)shpheader.XMax, -(float)shpheader.YMin);

                // Layer-wide threshold from the file's overall extent, using the rule in
                // CalculateMinZoom.
                newlayer.MinVisibleZoom = CalculateMinZoom(newlayer.Bounds);

                for (int i = 0; i < numrecords; i++)
                {

                    // Index entries start after the 100-byte header and are 8 bytes each; entry 3
                    // sits at byte 124.
                    int offset = 100 + i * 8;

                    // Get the record number - big endian
                    int recordNumber = ShapefileLayer.EndianBitConverter.ToInt32(shxBuf, offset, ShapefileLayer.ProvidedOrder.Big);
                    // The index stores the content length in words and excludes the 8-byte record
                    // header. Doubling and adding 8 gives the full record size in bytes, so 20
                    // words become 48 bytes. Every later offset in this loop is measured from the
                    // start of that record header.
                    int contentLength = ShapefileLayer.EndianBitConverter.ToInt32(shxBuf, offset + 4, ShapefileLayer.ProvidedOrder.Big) * 2 + 8;
                    // The first index value, doubled, is used as the byte offset of the record
                    // inside shpBuf, so it is treated as a count of 16-bit words.
                    int startIndex = (recordNumber) * 2;

                    // Twelve bytes is the 8-byte record header plus the 4-byte shape type, the
                    // least needed before the type can be read.
                    if (contentLength < 12) throw new ArgumentException("shapeData must be at least 12 bytes long");

                    int shapeRecNum = ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex, ShapefileLayer.ProvidedOrder.Big);
                    int shapeContentLength = ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 4, ShapefileLayer.ProvidedOrder.Big);

                    // Read the shape type from the buffer: 
                    ShapefileLayer.ShapeType shapeType = (ShapefileLayer.ShapeType)ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 8, ShapefileLayer.ProvidedOrder.Little);

                    startIndex = (recordNumber) * 2;

                    // Only the types listed here are accepted. Any other value reaches the default
                    // case and fails the whole import.
                    switch (shapeType)
                    {
                        // Null and Point records are skipped without adding an item, so a file
                        // holding only those yields a layer that is not added to Items.
                        case ShapefileLayer.ShapeType.Null: break;
                        case ShapefileLayer.ShapeType.Point: break;
                        case ShapefileLayer.ShapeType.PolyLine:
                            {
                                // Forty-four bytes covers the record header, the shape type and
                                // the four-double bounding box at offset 12.
                                if (contentLength < 44) throw new InvalidOperationException("Invalid shape data");

                                ShapefileLayer.ShapeItem s = new ShapefileLayer.ShapeItem();
                                // Closed reflects the last non-skipped record read, so a file
                                // mixing shape types ends with the flag of its final record.
                                newlayer.Closed = false;
                                newlayer.Items.Add(s);

                                // The box holds four little-endian doubles starting right after
                                // the shape type; ParseBoundingBox flips it into the negated-Y
                                // space.
                                s.Bounds = ParseBoundingBox(shpBuf, startIndex + 12, ShapefileLayer.ProvidedOrder.Little);
                                s.RecordNumber = shapeRecNum;
                                s.MinVisibleZoom = CalculateMinZoom(s.Bounds);

                                float points = 0;
                                // The record's own number, not the loop index, is copied onto the
                                // item and its parts; AskForFill uses it to find the table row.
                                int numparts = ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 44, ShapefileLayer.ProvidedOrder.Little); // The number of parts (loops in a polygon, segments of a polyline, etc)
                                int numpoints = ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 48, ShapefileLayer.ProvidedOrder.Little); // Total number of points for all parts.

                                // The part index array of numparts 4-byte ints begins at 52, and
                                // point pairs follow it. With 2 parts, points start at byte 60 of
                                // the record.
                                int startPoints = 52 + 4 * numparts; // This the position of the 'first' XY of the actual geometry points

                                for (int p = 0; p < numparts; p++)
                                {
                                    ShapefileLayer.ShapeItem.Part partItem = new ShapefileLayer.ShapeItem.Part();
                                    partItem.RecordNumber = shapeRecNum;
                                    s.Parts.Add(partItem);

                                    // Each part index counts points, and a point is two doubles
                                    // (16 bytes). With part indexes [0, 3] and startPoints 60,
                                    // part 0 starts at byte 60 and part 1 at byte 108.
                                    int startPoint = (ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 52 + 4 * p, ShapefileLayer.ProvidedOrder.Little) * 16) + startPoints;
                                    int len;

                                    if (p == numparts - 1)
                                    {
                                        // The last part runs to the end of the record. Continuing
                                        // the example with 5 points, contentLength is 60 + 80 =
                                        // 140, so len = 140 - 108 = 32, which is 2 points.
                                        len = contentLength - startPoint;
                                    }
                                    else
                                    {
                                        // An earlier part ends where the next one starts: part 0
                                        // gets 3 × 16 + 60 - 60 = 48 bytes, i.e. 3 points.
                                        len = (ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 52 + 4 * (p + 1), ShapefileLayer.ProvidedOrder.Little) * 16) + startPoints - startPoint;
                                    }

                                    // Divide final length by 16 (2 doubles) to get number of XY points.
                                    int pointsRead = len / 16;
                                    partItem.Points = new PointF[pointsRead];

                                    // Create components for part geometry points
                                    for (int j = 0; j < pointsRead; j++)
                                    {
                                        // Each pair is narrowed from double to float, and Y is
                                        // negated to match the layer bounds. The running sums feed
                                        // the centre computed after the loop.
                                        partItem.Points[j].X = (float)ShapefileLayer.EndianBitConverter.ToDouble(shpBuf, startIndex + startPoint + 16 * j, ShapefileLayer.ProvidedOrder.Little);
                                        partItem.Points[j].Y = -(float)ShapefileLayer.EndianBitConverter.ToDouble(shpBuf, startIndex + startPoint + 8 + 16 * j, ShapefileLayer.ProvidedOrder.Little);
                                        s.Center.X += partItem.Points[j].X;
                                        s.Center.Y += partItem.Points[j].Y;
                                    }
                                    // Enumerable.Min and Max throw on an empty array, so a part
                                    // with no points makes the whole import return null.
                                    partItem.CalculateBounds();
                                    partItem.MinVisibleZoom = CalculateMinZoom(partItem.Bounds);
                                    points += pointsRead;
                                }
                                // Center becomes the mean of all vertices across parts; a shape
                                // whose parts hold no points keeps (0, 0).
                                if (points > 0)
                                {
                                    s.Center.X /= points;
                                    s.Center.Y /= points;
                                }
                                break;
                            }

                        case ShapefileLayer.ShapeType.PolyLineM:
                            {
                                if (contentLength < 44) throw new InvalidOperationException("Invalid shape data");

                                ShapefileLayer.ShapeItem s = new ShapefileLayer.ShapeItem();
                                newlayer.Items.Add(s);
                                newlayer.Closed = false;

                                s.Bounds = ParseBoundingBox(shpBuf, startIndex + 12, ShapefileLayer.ProvidedOrder.Little);
                                s.RecordNumber = shapeRecNum;
                                s.MinVisibleZoom = CalculateMinZoom(s.Bounds);

                                float points = 0;

                                int numparts = ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 44, ShapefileLayer.ProvidedOrder.Little);
                                int numpoints = ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 48, ShapefileLayer.ProvidedOrder.Little);

                                int startPoints = 52 + 4 * numparts; // This the position of the 'first' XY of the actual geometry points

                                for (int p = 0; p < numparts; p++)
                                {
                                    ShapefileLayer.ShapeItem.Part partItem = new ShapefileLayer.ShapeItem.Part();
                                    partItem.RecordNumber = shapeRecNum;
                                    s.Parts.Add(partItem);

                                    int startPoint = (ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 52 + 4 * p, ShapefileLayer.ProvidedOrder.Little) * 16) + startPoints;
                                    int len;

                                    // Get the length of the current set of points. This requires us to acknoledge the 8 bytes for minimum and maximum measured value
                                    // that are placed at the end of the file: 
                                    if (p == numparts - 1)
                                    {
                                        len = contentLength - startPoint;    // Encompases the last 8 bytes of the record
                                        // Measured records end with a 16-byte M range and one
                                        // 8-byte M value per point, which are not coordinates.
                                        // With 5 points, 56 bytes are removed from the last part's
                                        // length.
                                        len -= ((numpoints * 8) + 16);       // Subtract the measured values from the read length
                                    }
                                    else
                                    {
                                        len = (ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 52 + 4 * (p + 1), ShapefileLayer.ProvidedOrder.Little) * 16) + startPoints - startPoint;
                                    }

                                    // Divide final length by 16 (2 doubles) to get number of XY points.
                                    int pointsRead = len / 16;
                                    partItem.Points = new PointF[pointsRead];

                                    // Create components for part geometry points
                                    for (int j = 0; j < pointsRead; j++)
                                    {
                                        partItem.Points[j].X = (float)ShapefileLayer.EndianBitConverter.ToDouble(shpBuf, startIndex + startPoint + 16 * j, ShapefileLayer.ProvidedOrder.Little);
                                        partItem.Points[j].Y = -(float)ShapefileLayer.EndianBitConverter.ToDouble(shpBuf, startIndex + startPoint + 8 + 16 * j, ShapefileLayer.ProvidedOrder.Little);
                                        s.Center.X += partItem.Points[j].X;
                                        s.Center.Y += partItem.Points[j].Y;
                                    }
                                    points += pointsRead;
                                    partItem.CalculateBounds();
                                    partItem.MinVisibleZoom = CalculateMinZoom(partItem.Bounds);
                                }
                                // For measured polylines the summed centre is discarded and
                                // replaced by the middle vertex of the first part, e.g. index 2 of
                                // 5 points. A record with no parts, or a first part with no
                                // points, throws here and the import returns null.
                                s.Center.X = s.Parts[0].Points[s.Parts[0].Points.Length / 2].X;
                                s.Center.Y = s.Parts[0].Points[s.Parts[0].Points.Length / 2].Y;
                                break;
                            }

                        case ShapefileLayer.ShapeType.Polygon:
                            {
                                if (contentLength < 44) throw new InvalidOperationException("Invalid shape data");

                                ShapefileLayer.ShapeItem s = new ShapefileLayer.ShapeItem();
                                newlayer.Items.Add(s);

                                // Polygons mark the layer as closed; the rest of the parsing
                                // matches the plain polyline case.
                                newlayer.Closed = true;

                                s.Bounds = ParseBoundingBox(shpBuf, startIndex + 12, ShapefileLayer.ProvidedOrder.Little);
                                s.RecordNumber = shapeRecNum;
                                s.MinVisibleZoom = CalculateMinZoom(s.Bounds);

                                float points = 0;

                                int numparts = ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 44, ShapefileLayer.ProvidedOrder.Little);
                                int numpoints = ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 48, ShapefileLayer.ProvidedOrder.Little);

                                // Presizes the part list, since the number of parts is known
                                // before the loop.
                                s.Parts.Capacity = numparts;

                                int startPoints = 52 + 4 * numparts; // This the position of the 'first' XY of the actual geometry points

                                for (int p = 0; p < numparts; p++)
                                {
                                    ShapefileLayer.ShapeItem.Part partItem = new ShapefileLayer.ShapeItem.Part();
                                    partItem.RecordNumber = shapeRecNum;
                                    s.Parts.Add(partItem);

                                    int startPoint = (ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 52 + 4 * p, ShapefileLayer.ProvidedOrder.Little) * 16) + startPoints;
                                    int len;

                                    if (p == numparts - 1)
                                    {
                                        len = contentLength - startPoint;
                                    }
                                    else
                                    {
                                        len = (ShapefileLayer.EndianBitConverter.ToInt32(shpBuf, startIndex + 52 + 4 * (p + 1), ShapefileLayer.ProvidedOrder.Little) * 16) + startPoints - startPoint;
                                    }

                                    // Divide final length by 16 (2 doubles) to get number of XY points.
                                    int pointsRead = len / 16;
                                    partItem.Points = new PointF[pointsRead];

                                    // Create components for part geometry points
                                    for (int j = 0; j < pointsRead; j++)
                                    {
                                        partItem.Points[j].X = (float)ShapefileLayer.EndianBitConverter.ToDouble(shpBuf, startIndex + startPoint + 16 * j, ShapefileLayer.ProvidedOrder.Little);
                                        partItem.Points[j].Y = -(float)ShapefileLayer.EndianBitConverter.ToDouble(shpBuf, startIndex + startPoint + 8 + 16 * j, ShapefileLayer.ProvidedOrder.Little);
                                        s.Center.X += partItem.Points[j].X;
                                        s.Center.Y += partItem.Points[j].Y;
                                    }
                                    points += pointsRead;
                                    partItem.CalculateBounds();
                                    partItem.MinVisibleZoom = CalculateMinZoom(partItem.Bounds);
                                }
                                // As for polylines, the centre is the vertex mean, not an area
                                // centroid.
                                if (points > 0)
                                {
                                    s.Center.X /= points;
                                    s.Center.Y /= points;
                                }
                                break;
                            }
                        default:
                            // The exception is swallowed by the outer catch, so one unsupported
                            // record discards every shape already parsed.
                            throw new NotImplementedException(string.Format("Shapetype {0} is not implemented", shapeType));
                    }
                }
                // A layer with no shapes is still returned, but it is neither listed in Items nor
                // merged into Map.Bounds.
                if (newlayer.Items.Count > 0)
                {
                    Items.Add(newlayer);
                    MergeLayerBound(newlayer.Bounds);
                }

                return newlayer;
            }
            catch (Exception)
            {
            }
            // Reached only when an exception was thrown anywhere in the import.
            return null;

        }

        /// <summary>
        /// Reads xmin, ymin, xmax, ymax in that order and returns them in the negated-Y space. With
        /// ymin 10 and ymax 30, the rectangle's top is -30 and its bottom is -10, matching the
        /// negated point Y values.
        /// </summary>
        protected RectangleF ParseBoundingBox(byte[] value, int startIndex, ShapefileLayer.ProvidedOrder order)
        {
            float left = (float)ShapefileLayer.EndianBitConverter.ToDouble(value, startIndex, order);
            float top = (float)ShapefileLayer.EndianBitConverter.ToDouble(value, startIndex + 8, order);
            float right = (float)ShapefileLayer.EndianBitConverter.ToDouble(value, startIndex + 16, order);
            float bottom = (float)ShapefileLayer.EndianBitConverter.ToDouble(value, startIndex + 24, order);
            return RectangleF.FromLTRB(left, -bottom, right, -top);
        }

        /// <summary>
        /// Puts the bounds' top-left corner at the screen origin and zooms so that they fit. Bounds
        /// must have a positive width and height, or the zoom becomes infinite or NaN.
        /// </summary>
        public void FitToScreen(int w, int h)
        {
            this.Location = new PointF(this.Bounds.Left, this.Bounds.Top);
            this.Zoom = GetFitScale(w, h);
        }
        /// <summary>
        /// Picks the smaller axis ratio so the whole of Bounds fits. An 800 by 600 screen and 400
        /// by 100 bounds give ratios 2 and 6, so the result is 2.
        /// </summary>
        public float GetFitScale(float screenWidth, float screenHeight)
        {
            float widthRatio = screenWidth / Bounds.Width;
            float heightRatio = screenHeight / Bounds.Height;
            return Math.Min(widthRatio, heightRatio);
        }
        /// <summary>
        /// Base for map layers. Map.Items holds these, and double-click dispatch goes through
        /// DoubleClickCheck.
        /// </summary>
        public class Layer
        {
            public enum LayerKinds
            {
                Unknow,
                Shapefile,

            }
            public LayerKinds LayerKind;
            public RectangleF Bounds=RectangleF.Empty;
            public float MinVisibleZoom = 0;
            public string FileName;
            public override string ToString()
            {
                // Shows the source file path when one is set, e.g. in list controls; otherwise it
                // falls back to the type name.
                if (!string.IsNullOrEmpty(this.FileName))
                    return this.FileName;
                return base.ToString();
            }
            public bool Visible = true;
            /// <summary>
            /// The base layer never claims a click; ShapefileLayer overrides this to hit-test its
            /// shapes.
            /// </summary>
            public virtual bool DoubleClickCheck(PointF p)
            {
                return false;
            }
        }

        public class ShapefileLayer : Layer
        {
            public static double ToDouble(object o)
            {
                try
                {
                    if (o == null || o == System.DBNull.Value || o.ToString() == "") return 0;
                    return Convert.ToDouble(o);
                }
                catch
                {
                }
                return 0;
            }

            public bool ShowOutline = true;
            public Color ColorOutline = Color.FromArgb(51, 51, 102, 0);
            public Color ColorInside = Color.White;
            public bool ShowLegend;

            public bool FillInside;
            public float PenWidth = 1;

            /// <summary>
            /// Widest pixel width among the legend title and the value labels measured by
            /// FillArrayColorIndex; it is reset to 0 on each call.
            /// </summary>
            public float MaxLabelWidth;

            /// <summary>
            /// One step of the colour ramp: shapes whose value is at least Value and below the next
            /// step's Value get these colours.
            /// </summary>
            public class ColorValueItem
            {
                public double Value;
                public Color FillColor;
                public bool UseOutlineColor;
                public Color OutlineColor = Color.White;
                public bool UseFillColor = true;
            }
            public List<ColorValueItem> ColorValues = new List<ColorValueItem>();
            public bool UseColorArray;
            /// <summary>
            /// Builds steps evenly spaced buckets over the values of column field and sets
            /// UseColorArray. With no Table it only clears ColorValues and MaxLabelWidth. Because
            /// the colour increments use integer division, a steps value of 0 throws
            /// DivideByZeroException.
            /// </summary>
            public void FillArrayColorIndex(int field, Color from, Color to, int steps, Color outlineColor, bool bUseOnlyAlpha = false, bool useOutlineColor = false,
                double forcemin = double.MaxValue, double forcemax = double.MinValue)
            {
                ColorValues.Clear();
                MaxLabelWidth = 0;
                if (Table != null)
                {
                    ColorArrayFieldIndex = field;

                    // The defaults start min and max at the opposite extremes, so they come purely
                    // from the data. A supplied forcemin can only lower the minimum, and forcemax
                    // can only raise the maximum.
                    double min = forcemin;
                    double max = forcemax;
                    foreach (var w in Table.Rows)
                    {
                        var f = ToDouble(((DataRow)w)[ColorArrayFieldIndex]);
                        min = Math.Min(min, f);
                        max = Math.Max(max, f);
                    }
                    // Colour steps are truncated by integer division, so the last entry usually
                    // stops short of to. With R from 255 to 0 in 4 steps, the increment is 63,
                    // giving 255, 192, 129, 66. With bUseOnlyAlpha, RGB stays at from and only
                    // alpha changes.
                    var valueincrement = (max - min) / steps;
                    var redincrement = bUseOnlyAlpha ? 0 : (from.R - to.R) / steps;
                    var greenincrement = bUseOnlyAlpha ? 0 : (from.G - to.G) / steps;
                    var blueincrement = bUseOnlyAlpha ? 0 : (from.B - to.B) / steps;
                    var alphaincrement = (from.A - to.A) / steps;

                    // The fonts are used only to measure legend text and are disposed after the
                    // loop.
                    var valueFont = new Font("Segoe UI", 12, FontStyle.Regular, GraphicsUnit.Pixel);
                    var titleFont = new Font("Segoe UI Semibold", 16, FontStyle.Regular, GraphicsUnit.Pixel);
                    var s = TextRenderer.MeasureText(Table.Columns[ColorArrayFieldIndex].ColumnName, titleFont);
                    MaxLabelWidth = Math.Max(MaxLabelWidth, s.Width);
                    for (int i = 0; i < steps; i++)
                    {
                        ColorValueItem it = new ColorValueItem();
                        // The step values start at min and never include max; a range of 0 to 100
                        // in 4 steps gives 0, 25, 50, 75.
                        it.Value = min + (i * valueincrement);
                        it.FillColor = Color.FromArgb(from.A - (i * alphaincrement),
                            from.R - (i * redincrement), from.G - (i * greenincrement), from.B - (i * blueincrement));
                        it.OutlineColor = outlineColor;
                        it.UseOutlineColor = useOutlineColor;
                        ColorValues.Add(it);
                        s = TextRenderer.MeasureText($"{it.Value:n}", valueFont);
                        MaxLabelWidth = Math.Max(MaxLabelWidth, s.Width);
                    }
                    valueFont.Dispose();
                    titleFont.Dispose();
                    UseColorArray = true;
                }
            }
            /// <summary>
            /// Linear scan for the last bucket whose Value is not above v. With values 0, 25, 50,
            /// 75, v = 30 returns the 25 bucket and v = 80 returns the 75 bucket. Anything below
            /// the second value maps to the first bucket, and an empty list makes Last throw.
            /// </summary>
            private ColorValueItem FindFromValue(double v)
            {
                for (int i = 1; i < ColorValues.Count; i++)
                {
                    if (v < ColorValues[i].Value) return ColorValues[i - 1];
                }
                return ColorValues.Last();
            }

            /// <summary>
            /// Column used by the colour ramp; it is set only when FillArrayColorIndex finds a
            /// table.
            /// </summary>
            public int ColorArrayFieldIndex = -1;
            /// <summary>
            /// True for polygon data and false for polylines; ImportShapefile sets it per record.
            /// </summary>
            public bool Closed = true;
            /// <summary>
            /// Shapes in file order, containing only the parsed polyline, measured-polyline and
            /// polygon records.
            /// </summary>
            public List<ShapefileLayer.ShapeItem> Items = new List<ShapefileLayer.ShapeItem>();
            public enum ShapeType
            {
                Null = 0,
                Point = 1,
                PolyLine = 3,
                Polygon = 5,
                MultiPoint = 8,
                PointZ = 11,
                PolyLineZ = 13,
                PolygonZ = 15,
                MultiPointZ = 18,
                PointM = 21,
                PolyLineM = 23,
                PolygonM = 25,
                MultiPointM = 28,
                MultiPatch = 31

            }

            public ShapefileLayer()
            {
                LayerKind = LayerKinds.Shapefile;
            }

            /// <summary>
            /// When a handler is attached and FieldIndex is at least 0, AskForFill lets it set
            /// colours on a fresh argument, taking priority over the colour ramp.
            /// </summary>
            public event CustomFillColorEvent CustomFillColor;
            public class CustomFillColorEventArg : EventArgs
            {
                public bool FillShape;
                public bool DrawOutline;
                public Color FillColor = Color.White;
                public Color OutlineColor = Color.Black;
                public float OutlineStroke = 1;
                public int RecordIndex = -1;
                public int FieldIndex = -1;
                public CustomFillColorEventArg(int recIdx, int fldIdx)
                {
                    RecordIndex = recIdx;
                    FieldIndex = fldIdx;
                }
            }
            public delegate void CustomFillColorEvent(ShapefileLayer sender, CustomFillColorEventArg arg);



            public event DoubleClickShapeEvent DoubleClickShape;
            public delegate void DoubleClickShapeEvent(ShapefileLayer sender, ShapeItem item);

            /// <summary>
            /// With a DoubleClickShape handler attached, hit-tests p and raises the event for the
            /// first shape containing it, returning true. Without a handler, no hit test is done
            /// and the result is false.
            /// </summary>
            public override bool DoubleClickCheck(PointF p)
            {
                if (DoubleClickShape != null)
                {
                    var sf = FromCoordinates(p);
                    if (sf != null)
                    {
                        DoubleClickShape(this, sf);
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// p must be in the layer's negated-Y map space, as produced by ScreenToMapLocation.
            /// The layer bounds reject far-off points before any shape is tested, and the first
            /// matching shape in Items order wins.
            /// </summary>
            public ShapefileLayer.ShapeItem FromCoordinates(PointF p)
            {
                if (Bounds.Contains(p))
                {
                    foreach (var si in Items)
                    {
                        if (si.HasPoint(p))
                            return si;
                    }
                }
                return null;
            }
            /// <summary>
            /// Even-odd ray test that counts polygon edges crossing the horizontal line through
            /// testPoint to its left. For the square (0,0), (10,0), (10,10), (0,10) and point
            /// (5,5), only the left edge crosses at x = 0 &lt; 5, so one toggle gives true. Because
            /// j wraps from the last vertex to the first, the ring does not need to repeat its
            /// first point.
            /// </summary>
            public static bool IsPointInPolygon(PointF[] polygon, PointF testPoint)
            {
                bool result = false;
                int j = polygon.Count() - 1;
                for (int i = 0; i < polygon.Count(); i++)
                {
                    // The half-open test (< on one end, >= on the other) counts a vertex shared by
                    // two edges once. It also skips horizontal edges, so the division below never
                    // has a zero denominator.
                    if (polygon[i].Y < testPoint.Y && polygon[j].Y >= testPoint.Y || polygon[j].Y < testPoint.Y && polygon[i].Y >= testPoint.Y)
                    {
                        if (polygon[i].X + (testPoint.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) * (polygon[j].X - polygon[i].X) < testPoint.X)
                        {
                            result = !result;
                        }
                    }
                    j = i;
                }
                return result;
            }

            /// <summary>
            /// Returns fill settings for one shape: from the CustomFillColor handler if one is
            /// attached and FieldIndex is at least 0, otherwise from the colour ramp when
            /// UseColorArray is set, otherwise null. In the ramp case, record number n is read from
            /// table row n - 1.
            /// </summary>
            public CustomFillColorEventArg AskForFill(ShapefileLayer.ShapeItem si)
            {
                if (CustomFillColor != null && FieldIndex >= 0)
                {
                    CustomFillColorEventArg arg = new CustomFillColorEventArg(si.RecordNumber, this.FieldIndex);
                    CustomFillColor(this, arg);
                    return arg;
                }
                else if (UseColorArray)
                {

                    //ask color from colorarray
                    var f = ToDouble(Table.Rows[si.RecordNumber - 1][ColorArrayFieldIndex]);
                    var colorValue = FindFromValue(f);

                    return new CustomFillColorEventArg(si.RecordNumber, ColorArrayFieldIndex) { FillColor = colorValue.FillColor, FillShape = true, DrawOutline = colorValue.UseOutlineColor, OutlineColor = colorValue.OutlineColor };
                }
                return null;
            }

            /// <summary>
            /// Attribute rows loaded from the .dbf file; it stays null when no field was requested
            /// or loading failed.
            /// </summary>
            public DataTable Table;
            /// <summary>
            /// Column passed to the CustomFillColor handler; -1 disables the handler path.
            /// </summary>
            public int FieldIndex;
            public int ColorIndex;
            public bool Filled;

            /// <summary>
            /// Reads integers and doubles from byte buffers in a stated byte order, since shapefile
            /// headers mix big-endian and little-endian fields.
            /// </summary>
            public static class EndianBitConverter
            {
                public static int ToInt32(byte[] value, int startIndex, ShapefileLayer.ProvidedOrder order)
                {
                    if (value == null) throw new ArgumentNullException("value");
                    // Rejects reads that would run past the end of the buffer, so a truncated file
                    // fails here rather than with a less specific error.
                    if (startIndex + 4 > value.Length) throw new ArgumentException("startIndex invalid (not enough space in value to extract an integer", "startIndex");

                    // Bytes are reversed only on a little-endian host reading big-endian data; in
                    // every other case BitConverter reads them in host order.
                    if (BitConverter.IsLittleEndian && order == ShapefileLayer.ProvidedOrder.Big)
                    {
                        byte[] tmp = new byte[4];
                        Array.Copy(value, startIndex, tmp, 0, 4);
                        Array.Reverse(tmp);
                        return BitConverter.ToInt32(tmp, 0);
                    }
                    else return BitConverter.ToInt32(value, startIndex);
                }
                /// <summary>
                /// Same rules as ToInt32, but for 8-byte doubles.
                /// </summary>
                public static double ToDouble(byte[] value, int startIndex, ShapefileLayer.ProvidedOrder order)
                {
                    if (value == null) throw new ArgumentNullException("value");
                    if (startIndex + 8 > value.Length) throw new ArgumentException("startIndex invalid (not enough space in value to extract a double", "startIndex");

                    if (BitConverter.IsLittleEndian && order == ShapefileLayer.ProvidedOrder.Big)
                    {
                        byte[] tmp = new byte[8];
                        Array.Copy(value, startIndex, tmp, 0, 8);
                        Array.Reverse(tmp);
                        return BitConverter.ToDouble(tmp, 0);
                    }
                    else return BitConverter.ToDouble(value, startIndex);
                }
            }

            public enum ProvidedOrder { Big = 0, Little = 1 }

            /// <summary>
            /// One shapefile record: its box, its record number and one Part per ring or line
            /// segment.
            /// </summary>
            public class ShapeItem
            {
                public RectangleF Bounds = RectangleF.Empty;
                public float MinVisibleZoom = 0;
                public int RecordNumber = -1;
                public int ColorIndex;
                /// <summary>
                /// Filled in by ImportShapefile: the vertex mean for polylines and polygons, the
                /// middle vertex of the first part for measured polylines.
                /// </summary>
                public PointF Center;
                public class Part
                {
                    public int RecordNumber = -1;
                    public PointF[] Points;
                    public RectangleF Bounds;
                    public float MinVisibleZoom=0;
                    /// <summary>
                    /// Sets Bounds to the tight box around Points; an empty array throws from Min.
                    /// </summary>
                    public void CalculateBounds()
                    {
                        float minx = Points.Min((v) => { return v.X; });
                        float miny = Points.Min((v) => { return v.Y; });
                        float maxx = Points.Max((v) => { return v.X; });
                        float maxy = Points.Max((v) => { return v.Y; });
                        this.Bounds = RectangleF.FromLTRB(minx, miny, maxx, maxy);

                    }
                    /// <summary>
                    /// RectangleF.Contains includes the left and top edges but excludes the right
                    /// and bottom ones, so a point on the far edge of the box is reported as
                    /// outside before the polygon test runs.
                    /// </summary>
                    public bool HasPoint(PointF p)
                    {
                        if (Bounds.Contains(p))
                        {
                            return ShapefileLayer.IsPointInPolygon(Points, p);
                        }
                        return false;
                    }
                }
                public List<Part> Parts = new List<Part>();
                /// <summary>
                /// True if p lies inside any part, after first checking the record's bounding box.
                /// </summary>
                public bool HasPoint(PointF p)
                {
                    if (Bounds.Contains(p))
                    {
                        foreach (var s in Parts)
                        {
                            if (s.HasPoint(p))
                                return true;
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// Parses and checks the 100-byte header that .shp and .shx files share. It throws if
            /// fewer than 100 bytes are given or if the file code or version differ from the
            /// expected values.
            /// </summary>
            public class Header
            {
                public const int HeaderLength = 100;
                private const int ExpectedFileCode = 9994;
                private const int ExpectedVersion = 1000;
                public Header(byte[] headerBytes)
                {
                    if (headerBytes == null) throw new ArgumentNullException("headerBytes");
                    if (headerBytes.Length < Header.HeaderLength)
                        throw new InvalidOperationException(string.Format("headerBytes must be {0} bytes long", Header.HeaderLength));

                    // The file code is the only big-endian field checked here; the version is read
                    // little-endian below.
                    _fileCode = ShapefileLayer.EndianBitConverter.ToInt32(headerBytes, 0, ShapefileLayer.ProvidedOrder.Big);
                    if (_fileCode != ExpectedFileCode)
                        throw new InvalidOperationException(string.Format("Header File code is {0}, expected {1}", _fileCode, ExpectedFileCode));

                    // Read and validate the VERSION (little endian)
                    _version = ShapefileLayer.EndianBitConverter.ToInt32(headerBytes, 28, ShapefileLayer.ProvidedOrder.Little);
                    if (_version != ExpectedVersion)
                        throw new InvalidOperationException(string.Format("Header version is {0}, expected {1}", _version, ExpectedVersion));

                    // Read unvalidated header fields
                    _fileLength = ShapefileLayer.EndianBitConverter.ToInt32(headerBytes, 24, ShapefileLayer.ProvidedOrder.Big);
                    // FileLength is read big-endian and counted in 16-bit words; the shape type
                    // and all ranges after it are little-endian.
                    _shapeType = (ShapefileLayer.ShapeType)ShapefileLayer.EndianBitConverter.ToInt32(headerBytes, 32, ShapefileLayer.ProvidedOrder.Little);
                    // The X/Y box takes four consecutive doubles starting at byte 36, in the order
                    // xmin, ymin, xmax, ymax.
                    _xMin = ShapefileLayer.EndianBitConverter.ToDouble(headerBytes, 36, ShapefileLayer.ProvidedOrder.Little);
                    _yMin = ShapefileLayer.EndianBitConverter.ToDouble(headerBytes, 44, ShapefileLayer.ProvidedOrder.Little);
                    _xMax = ShapefileLayer.EndianBitConverter.ToDouble(headerBytes, 52, ShapefileLayer.ProvidedOrder.Little);
                    _yMax = ShapefileLayer.EndianBitConverter.ToDouble(headerBytes, 60, ShapefileLayer.ProvidedOrder.Little);
                    // The Z and M ranges are stored but not used by the importer, which reads only
                    // the X/Y box.
                    _zMin = ShapefileLayer.EndianBitConverter.ToDouble(headerBytes, 68, ShapefileLayer.ProvidedOrder.Little);
                    _zMax = ShapefileLayer.EndianBitConverter.ToDouble(headerBytes, 76, ShapefileLayer.ProvidedOrder.Little);
                    _mMin = ShapefileLayer.EndianBitConverter.ToDouble(headerBytes, 84, ShapefileLayer.ProvidedOrder.Little);
                    _mMax = ShapefileLayer.EndianBitConverter.ToDouble(headerBytes, 92, ShapefileLayer.ProvidedOrder.Little);
                }

                private int _fileCode;
                private int _fileLength;
                private int _version;
                private ShapefileLayer.ShapeType _shapeType;
                private double _xMin;
                private double _yMin;
                private double _xMax;
                private double _yMax;
                private double _zMin;
                private double _zMax;
                private double _mMin;
                private double _mMax;

                public int FileCode { get { return _fileCode; } }
                public int FileLength { get { return _fileLength; } }
                public int Version { get { return _version; } }
                public ShapefileLayer.ShapeType ShapeType { get { return _shapeType; } }
                public double XMin { get { return _xMin; } }
                public double YMin { get { return _yMin; } }
                public double XMax { get { return _xMax; } }
                public double YMax { get { return _yMax; } }
                public double ZMin { get { return _zMin; } }
                public double ZMax { get { return _zMax; } }
                public double MMin { get { return _mMin; } }
                public double MMax { get { return _mMax; } }
            }
        }

    }
}
