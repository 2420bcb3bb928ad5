using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;
using Atp.Compression;
using Vizier_XML.Properties;

namespace Vizier_XML
{
    /// <summary>
    /// A frame as Vizier XML shows and exports it: the picture with the data band that the
    /// settings ask for, and the frame's data as XML with the plate, location and agent typed in.
    /// </summary>
    public class YUVImage : ZuneFramework.Media.YUVImage
    {
        private Bitmap exported;

        public string Agent { get; set; }
        public string Location { get; set; }
        public string Plate { get; set; }

        /// <summary>
        /// The picture with contrast, brightness and gamma applied (1 leaves each as it is), and
        /// under it a band with the frame's data: date, time and device always; recorded,
        /// allowed and patrol speed (never in stationary mode), photo number, coordinates and
        /// comment as the settings say.
        /// </summary>
        public Bitmap RaiseContrast(float contrast, float brightness, float gamma)
        {
            Bitmap picture = base.Image;
            var lines = new List<string>
            {
                string.Format("{0:dd/MM/yyyy HH:mm:ss}   {1} {2}", When, Instrument, Serial)
            };
            var speeds = new List<string>();
            if (Settings.Default.PrintRecordedSpeed) speeds.Add(string.Format("Velocità rilevata {0} km/h", DetectedSpeed));
            if (Settings.Default.PrintAllowedSpeed) speeds.Add(string.Format("Limite {0} km/h", SpeedLimit));
            if (Settings.Default.PrintPatrolSpeed && PoliceSpeed != 0) speeds.Add(string.Format("Velocità pattuglia {0} km/h", PoliceSpeed));
            if (Settings.Default.PrintProgressivePhoto) speeds.Add(string.Format("Foto {0:000000}", PhotoIndex));
            if (speeds.Count > 0) lines.Add(string.Join("   ", speeds));
            if (!Settings.Default.NoJpegCoords) lines.Add(string.Format("{0} {1}", Latitude, Longitude));
            if (Settings.Default.ShowJPegComment && !string.IsNullOrEmpty(MainFrame.CurrentComment)) lines.Add(MainFrame.CurrentComment);

            using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(8, picture.Width / 60f), GraphicsUnit.Pixel))
            {
                int lineHeight = font.Height + 2;
                var result = new Bitmap(picture.Width, picture.Height + lineHeight * lines.Count + 6, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(result))
                using (var attributes = new ImageAttributes())
                {
                    g.Clear(Color.Black);
                    float scale = contrast * brightness, offset = 0.5f * (1 - contrast);
                    attributes.SetColorMatrix(new ColorMatrix(new[]
                    {
                        new[] { scale, 0, 0, 0, 0 },
                        new[] { 0, scale, 0, 0, 0 },
                        new[] { 0, 0, scale, 0, 0 },
                        new[] { 0f, 0, 0, 1, 0 },
                        new[] { offset, offset, offset, 0, 1 },
                    }));
                    attributes.SetGamma(gamma);
                    g.DrawImage(picture, new Rectangle(0, 0, picture.Width, picture.Height), 0, 0, picture.Width, picture.Height, GraphicsUnit.Pixel, attributes);
                    for (int i = 0; i < lines.Count; i++)
                        g.DrawString(lines[i], font, Brushes.White, 4, picture.Height + 3 + i * lineHeight);
                }
                return result;
            }
        }

        /// <summary>
        /// The frame as it is exported: unadjusted, with its data band.
        /// </summary>
        public override Bitmap Image
        {
            get
            {
                if (exported == null)
                    exported = RaiseContrast(1, 1, 1);
                return exported;
            }
        }

        /// <summary>
        /// Writes the frame into zip as "name.xml" (unless NoExportXML) with "name.jpg" beside it
        /// when ExportJPEG is set. Without a zip the picture goes beside zipFile.
        /// </summary>
        public void SaveXMLFile(Zip zip, string imageFile, string zipFile)
        {
            string name = Path.GetFileNameWithoutExtension(imageFile);
            if (zip != null)
            {
                if (!Settings.Default.NoExportXML)
                    zip.AddFile(XmlBytes(), name + ".xml");
                if (Settings.Default.ExportJPEG)
                    using (var jpeg = new MemoryStream())
                    {
                        Image.Save(jpeg, ImageFormat.Jpeg);
                        zip.AddFile(jpeg.ToArray(), name + ".jpg");
                    }
            }
            else if (Settings.Default.ExportJPEG)
            {
                Image.Save(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(zipFile)), name + ".jpg"), ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// Writes "file" with .xml (unless NoExportXML) and .jpg (with ExportJPEG) as its
        /// extension, creating the folders it needs.
        /// </summary>
        public void SaveXMLFile(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            if (!Settings.Default.NoExportXML)
                File.WriteAllBytes(Path.ChangeExtension(file, ".xml"), XmlBytes());
            if (Settings.Default.ExportJPEG)
                Image.Save(Path.ChangeExtension(file, ".jpg"), ImageFormat.Jpeg);
        }

        /// <summary>
        /// The frame's data; coordinates only with ExportGPS, the agent only with ExportAgent.
        /// </summary>
        private byte[] XmlBytes()
        {
            using (var memory = new MemoryStream())
            {
                using (XmlWriter xml = XmlWriter.Create(memory, new XmlWriterSettings { Indent = true }))
                {
                    xml.WriteStartElement("Fotogramma");
                    xml.WriteElementString("When", When.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    xml.WriteElementString("Instrument", Instrument);
                    xml.WriteElementString("Serial", Serial);
                    xml.WriteElementString("PhotoIndex", PhotoIndex.ToString(CultureInfo.InvariantCulture));
                    xml.WriteElementString("DetectedSpeed", DetectedSpeed.ToString(CultureInfo.InvariantCulture));
                    xml.WriteElementString("PoliceSpeed", PoliceSpeed.ToString(CultureInfo.InvariantCulture));
                    xml.WriteElementString("SpeedLimit", SpeedLimit.ToString(CultureInfo.InvariantCulture));
                    xml.WriteElementString("Direction", Direction == 0 ? "allontanamento" : "avvicinamento");
                    xml.WriteElementString("Position", Position);
                    xml.WriteElementString("Location", Location ?? "");
                    xml.WriteElementString("Plate", Plate ?? "");
                    if (Settings.Default.ExportGPS)
                    {
                        xml.WriteElementString("Latitude", Latitude);
                        xml.WriteElementString("Longitude", Longitude);
                    }
                    if (Settings.Default.ExportAgent)
                        xml.WriteElementString("Agent", Agent ?? "");
                    xml.WriteEndElement();
                }
                return memory.ToArray();
            }
        }

        public override void Dispose()
        {
            if (exported != null)
            {
                exported.Dispose();
                exported = null;
            }
            base.Dispose();
        }
    }
}
