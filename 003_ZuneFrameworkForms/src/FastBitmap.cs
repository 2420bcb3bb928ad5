using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// A mutable opaque colour. QuadDistort hands one instance around and changes its channels.
    /// </summary>
    public class RGBColor
    {
        public byte R;
        public byte G;
        public byte B;

        public RGBColor(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// A new instance each time, so changing it leaves no other colour changed.
        /// </summary>
        public static RGBColor White
        {
            get { return new RGBColor(255, 255, 255); }
        }
    }

    /// <summary>
    /// A bitmap held as an ARGB array in memory, for pixel by pixel work without GDI+ calls. A
    /// new canvas is transparent; a painted pixel is opaque. Reads outside the picture take the
    /// nearest edge pixel and writes outside it are dropped.
    /// </summary>
    public class FastBitmap
    {
        private readonly int[] pixels;

        public int Width { get; private set; }
        public int Height { get; private set; }

        public CompositingMode CompositingMode { get; set; }

        public FastBitmap(Size size)
        {
            Width = size.Width;
            Height = size.Height;
            pixels = new int[Width * Height];
        }

        public FastBitmap(Bitmap source) : this(source.Size)
        {
            BitmapData data = source.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < Height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * Width, Width);
            source.UnlockBits(data);
        }

        public RGBColor GetPixel(int x, int y)
        {
            int p = pixels[Math.Max(0, Math.Min(Height - 1, y)) * Width + Math.Max(0, Math.Min(Width - 1, x))];
            return new RGBColor((byte)(p >> 16), (byte)(p >> 8), (byte)p);
        }

        public void SetPixel(int x, int y, RGBColor color)
        {
            if (x >= 0 && y >= 0 && x < Width && y < Height)
                pixels[y * Width + x] = unchecked((int)0xFF000000) | (color.R << 16) | (color.G << 8) | color.B;
        }

        public static implicit operator Image(FastBitmap fastBitmap)
        {
            Bitmap result = new Bitmap(fastBitmap.Width, fastBitmap.Height, PixelFormat.Format32bppArgb);
            BitmapData data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < fastBitmap.Height; y++)
                Marshal.Copy(fastBitmap.pixels, y * fastBitmap.Width, data.Scan0 + y * data.Stride, fastBitmap.Width);
            result.UnlockBits(data);
            return result;
        }
    }
}
