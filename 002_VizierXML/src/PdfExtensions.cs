/*
 * Turns a System.Drawing picture into a MigraDoc image by encoding it as JPEG in memory. MigraDoc
 * then gets an image source that reads those bytes. Before that, an ImageSharp image source is
 * registered if none is set yet.
 */
using System.Drawing.Imaging;
using System.IO;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;

namespace Vizier_XML
{
    internal static class PdfExtensions
    {
        /// <summary>
        /// Adds picture to the section as a JPEG image named name.
        /// </summary>
        public static MigraDocCore.DocumentObjectModel.Shapes.Image AddImage(this Section section, System.Drawing.Image picture, string name)
        {
            // FromStream needs a process-wide ImageSource implementation. It is set here on first
            // use, and an implementation that is already set is kept.
            if (ImageSource.ImageSourceImpl == null)
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            byte[] jpeg;
            using (var stream = new MemoryStream())
            {
                picture.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            // The lambda opens a new stream over the same byte array each time it is called, so
            // MigraDoc can read the image more than once. The value 90 goes to the quality
            // parameter.
            return section.AddImage(ImageSource.FromStream(name, () => new MemoryStream(jpeg), 90));
        }
    }
}
