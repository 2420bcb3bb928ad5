// Stand-in for Microsoft.WindowsAPICodePack.Shell: a file's shell thumbnail, computed here from
// the picture file itself (the large one fits 256 pixels, the medium one 96).
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile
    {
        private ShellFile(string path)
        {
            Path = path;
            Thumbnail = new ShellThumbnail(path);
        }

        public string Path { get; private set; }
        public ShellThumbnail Thumbnail { get; private set; }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException(path);
            return new ShellFile(path);
        }
    }

    public class ShellThumbnail
    {
        private readonly string path;

        internal ShellThumbnail(string path)
        {
            this.path = path;
        }

        public Bitmap LargeBitmap
        {
            get { return Scaled(256); }
        }

        public Bitmap MediumBitmap
        {
            get { return Scaled(96); }
        }

        private Bitmap Scaled(int side)
        {
            // Only picture files work here; others throw from Image.FromStream, while the shell
            // gives an icon or preview for any file.
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
            using (var picture = Image.FromStream(stream))
            {
                double scale = Math.Min(1.0, Math.Min((double)side / picture.Width, (double)side / picture.Height));
                return new Bitmap(picture, Math.Max(1, (int)(picture.Width * scale)), Math.Max(1, (int)(picture.Height * scale)));
            }
        }
    }
}
