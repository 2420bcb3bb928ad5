using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;

namespace ZuneFramework.Forms
{
    public static class Extensions
    {
        /// <summary>
        /// Draws one line of text in rect. Text wider than rect fades over its last 24 pixels
        /// from fore into back, instead of being cut hard.
        /// </summary>
        public static void DrawFadedString(this Graphics g, string text, Font font, Rectangle rect, Color fore, Color back)
        {
            if (string.IsNullOrEmpty(text) || rect.Width <= 0 || rect.Height <= 0) return;
            using (var format = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.None })
            {
                bool fits = g.MeasureString(text, font).Width <= rect.Width;
                using (Brush brush = fits ? (Brush)new SolidBrush(fore) : new LinearGradientBrush(rect, fore, back, LinearGradientMode.Horizontal)
                {
                    Blend = new Blend { Factors = new[] { 0f, 0f, 1f }, Positions = new[] { 0f, Math.Max(0f, 1f - 24f / rect.Width), 1f } }
                })
                    g.DrawString(text, font, brush, rect, format);
            }
        }

        /// <summary>
        /// True for a value of a numeric type, boxed or not.
        /// </summary>
        public static bool IsNumber(this object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }

        /// <summary>
        /// Downloads the picture at url and sets fileTime to the server's last modified time. A
        /// failed request or an answer that is no picture returns image unchanged.
        /// </summary>
        public static Bitmap FromURL(this Bitmap image, string url, ref DateTime fileTime)
        {
            try
            {
                var request = WebRequest.Create(url);
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    var memory = new MemoryStream();
                    stream.CopyTo(memory);
                    var result = (Bitmap)Image.FromStream(memory);
                    var http = response as HttpWebResponse;
                    if (http != null) fileTime = http.LastModified;
                    return result;
                }
            }
            catch (Exception)
            {
                return image;
            }
        }

        /// <summary>
        /// Loads a picture file with its EXIF tags (Mono's GDI+ reads them only from a file); a
        /// .yuv frame is decoded.
        /// </summary>
        public static Bitmap LoadFromFileExt(this Bitmap image, string fileName)
        {
            if (string.Equals(Path.GetExtension(fileName), ".yuv", StringComparison.OrdinalIgnoreCase))
                using (var yuv = new ZuneFramework.Media.YUVImage())
                {
                    yuv.LoadYUV(fileName);
                    return new Bitmap(yuv.Image);
                }
            return (Bitmap)Image.FromFile(fileName);
        }

        /// <summary>
        /// The picture of fileName, scaled down to fit maxSize when that is given.
        /// </summary>
        public static Bitmap GetThumbnail(this Bitmap image, string fileName, Size? maxSize, InterpolationMode? quality)
        {
            Bitmap picture = image.LoadFromFileExt(fileName);
            if (maxSize == null || (picture.Width <= maxSize.Value.Width && picture.Height <= maxSize.Value.Height))
                return picture;
            double scale = Math.Min((double)maxSize.Value.Width / picture.Width, (double)maxSize.Value.Height / picture.Height);
            var thumbnail = new Bitmap(Math.Max(1, (int)(picture.Width * scale)), Math.Max(1, (int)(picture.Height * scale)));
            using (var g = Graphics.FromImage(thumbnail))
            {
                g.InterpolationMode = quality ?? InterpolationMode.HighQualityBicubic;
                g.DrawImage(picture, 0, 0, thumbnail.Width, thumbnail.Height);
            }
            picture.Dispose();
            return thumbnail;
        }
    }
}
