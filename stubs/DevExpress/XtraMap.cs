// Stand-in for DevExpress XtraMap. The real control draws tiles from an online map service; this
// one keeps the layers, the centre and the zoom level, draws each pushpin (with its text) on a
// plain background around CenterPoint, and hit-tests them. Called members only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Map;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraMap.Native;

namespace DevExpress.Map
{
    /// <summary>A point of the map; two points are equal when their coordinates are.</summary>
    public abstract class CoordPoint
    {
        protected CoordPoint(double y, double x) { YCoord = y; XCoord = x; }
        public double XCoord { get; private set; }
        public double YCoord { get; private set; }

        public static bool operator ==(CoordPoint a, CoordPoint b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.XCoord == b.XCoord && a.YCoord == b.YCoord);
        }

        public static bool operator !=(CoordPoint a, CoordPoint b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj as CoordPoint; }
        public override int GetHashCode() { return XCoord.GetHashCode() ^ YCoord.GetHashCode(); }
    }
}

namespace DevExpress.XtraMap
{
    public class GeoPoint : CoordPoint
    {
        public GeoPoint(double latitude, double longitude) : base(latitude, longitude) { }
        public double Latitude { get { return YCoord; } }
        public double Longitude { get { return XCoord; } }
    }

    public enum BingMapKind { Area, Road, Hybrid }

    public class MapCacheOptions
    {
        public string DiskFolder { get; set; }
        public TimeSpan DiskExpireTime { get; set; }
        public int DiskLimit { get; set; }
    }

    public class BingMapDataProvider
    {
        public BingMapDataProvider() { CacheOptions = new MapCacheOptions { DiskLimit = 100 }; }
        public string BingKey { get; set; }
        public object TileSource { get; set; }
        public BingMapKind Kind { get; set; }
        public MapCacheOptions CacheOptions { get; private set; }
    }

    public abstract class LayerBase { }

    public class ImageTilesLayer : LayerBase
    {
        public BingMapDataProvider DataProvider { get; set; }
    }

    public class MapItemStyle
    {
        public Font Font { get; set; }
        public Color TextGlowColor { get; set; }
    }

    public interface IMapDataAdapter { }

    public class MapItemStorage : IMapDataAdapter
    {
        public MapItemStorage() { Items = new List<MapItem>(); }
        public List<MapItem> Items { get; private set; }
    }

    public class VectorItemsLayer : LayerBase
    {
        public VectorItemsLayer() { ItemStyle = new MapItemStyle(); SelectedItemStyle = new MapItemStyle(); }
        public MapItemStyle ItemStyle { get; private set; }
        /// <summary>
        /// Stored only: nothing marks a selected item and TextGlowColor is never drawn, unlike
        /// DevExpress.
        /// </summary>
        public MapItemStyle SelectedItemStyle { get; private set; }
        public IMapDataAdapter Data { get; set; }
    }

    public abstract class MapItem
    {
        public object Information { get; set; }
    }

    public class MapPushpin : MapItem
    {
        public CoordPoint Location { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Stored only; no tooltip is ever shown, while DevExpress can show one built from this
        /// pattern.
        /// </summary>
        public string ToolTipPattern { get; set; }
    }

    public class MapItemClickEventArgs : EventArgs
    {
        public MapItemClickEventArgs(MapItem item) { Item = item; }
        public MapItem Item { get; private set; }
    }

    public delegate void MapItemClickEventHandler(object sender, MapItemClickEventArgs e);

    public class NavigationPanelOptions
    {
        public bool ShowCoordinates { get; set; }
        public bool ShowMilesScale { get; set; }
        public bool ShowScrollButtons { get; set; }
        public bool ShowZoomTrackbar { get; set; }
        public bool Visible { get; set; }
    }

    public class MapControl : Control, ISupportInitialize
    {
        private const int PinRadius = 12;
        private CoordPoint centerPoint = new GeoPoint(0, 0);
        private double zoomLevel = 1;

        public MapControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.FromArgb(229, 227, 223);
            Layers = new List<LayerBase>();
            NavigationPanelOptions = new NavigationPanelOptions();
        }

        public List<LayerBase> Layers { get; private set; }
        /// <summary>
        /// Stored only: no navigation panel, scroll buttons or zoom bar is drawn, and the mouse
        /// neither pans nor zooms the map as it does in DevExpress.
        /// </summary>
        public NavigationPanelOptions NavigationPanelOptions { get; private set; }
        public BorderStyles BorderStyle { get; set; }
        public event MapItemClickEventHandler MapItemClick;

        public CoordPoint CenterPoint
        {
            get { return centerPoint; }
            set { centerPoint = value; Invalidate(); }
        }

        public double ZoomLevel
        {
            get { return zoomLevel; }
            set { zoomLevel = value; Invalidate(); }
        }

        private IEnumerable<MapPushpin> Pushpins
        {
            get
            {
                return Layers.OfType<VectorItemsLayer>().Select(l => l.Data).OfType<MapItemStorage>().SelectMany(s => s.Items).OfType<MapPushpin>().Where(p => p.Location != null);
            }
        }

        /// <summary>Web Mercator pixels: the whole world is 256 * 2^ZoomLevel pixels wide.</summary>
        private PointF ToScreen(CoordPoint p)
        {
            double scale = 256 * Math.Pow(2, zoomLevel) / 360.0;
            Func<double, double> mercator = lat => 180 / Math.PI * Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360));
            return new PointF((float)(Width / 2 + (p.XCoord - centerPoint.XCoord) * scale),
                (float)(Height / 2 - (mercator(p.YCoord) - mercator(centerPoint.YCoord)) * scale));
        }

        public MapHitInfo CalcHitInfo(Point point)
        {
            MapPushpin hit = Pushpins.LastOrDefault(p =>
            {
                PointF s = ToScreen(p.Location);
                return Math.Pow(point.X - s.X, 2) + Math.Pow(point.Y - (s.Y - PinRadius), 2) <= PinRadius * PinRadius;
            });
            return new MapHitInfo(hit);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            MapHitInfo hit = CalcHitInfo(e.Location);
            if (hit.InMapPushpin && MapItemClick != null) MapItemClick(this, new MapItemClickEventArgs(hit.MapPushpin));
            base.OnMouseClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var font = Layers.OfType<VectorItemsLayer>().Select(l => l.ItemStyle.Font).FirstOrDefault(f => f != null) ?? Font;
            foreach (MapPushpin pin in Pushpins)
            {
                PointF s = ToScreen(pin.Location);
                var head = new RectangleF(s.X - PinRadius, s.Y - 2 * PinRadius, 2 * PinRadius, 2 * PinRadius);
                e.Graphics.FillPolygon(Brushes.Firebrick, new[] { new PointF(s.X - PinRadius / 2f, s.Y - PinRadius), new PointF(s.X + PinRadius / 2f, s.Y - PinRadius), s });
                e.Graphics.FillEllipse(Brushes.Firebrick, head);
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    e.Graphics.DrawString(pin.Text, font, Brushes.White, head, format);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraMap.Native
{
    public class MapHitInfo
    {
        public MapHitInfo(MapPushpin pushpin) { MapPushpin = pushpin; }
        public MapPushpin MapPushpin { get; private set; }
        public bool InMapPushpin { get { return MapPushpin != null; } }
    }
}
