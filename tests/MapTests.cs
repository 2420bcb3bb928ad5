/*
 * Builds tiny shapefiles byte by byte and checks what Map.ImportShapefile makes of them: the
 * layer, its records and points, its attribute table and the map bounds. WriteShapefile assembles
 * the .shp, its .shx index and a .dbf table through the Header, BigEndian and Field helpers. Some
 * tests then patch a single byte of the written .shp to change a record's shape type. NewFolder
 * gives each test, including those in the other test classes, a fresh temporary folder. The last
 * test checks the EXIF reader instead, on a JPEG built in memory with one injected segment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZuneFramework.Forms;

namespace Tests
{
    public class MapTests
    {
        // Writes name.shp, name.shx and name.dbf: one polyline record per array of points, and a
        // table with the character field NAME and the numeric field VALUE.
        internal static string WriteShapefile(string folder, double[][] lines, string[] names, double[] values)
        {
            string file = Path.Combine(folder, "layer");
            // Each record's content follows the polyline layout: shape type 3, bounding box, part
            // count 1, point count, the part's start index 0, then the coordinates as alternating
            // x, y doubles, all little-endian. For { 0, 0, 10, 20 } that is 4 + 32 + 4 + 4 + 4 +
            // 32 = 80 bytes.
            var records = lines.Select(points =>
            {
                var content = new List<byte>();
                content.AddRange(BitConverter.GetBytes(3));
                // Even positions are x and odd ones y, so the box is min x, min y, max x, max y.
                // An empty points array would make Min throw.
                foreach (double d in new[] { points.Where((v, i) => i % 2 == 0).Min(), points.Where((v, i) => i % 2 == 1).Min(), points.Where((v, i) => i % 2 == 0).Max(), points.Where((v, i) => i % 2 == 1).Max() })
                    content.AddRange(BitConverter.GetBytes(d));
                content.AddRange(BitConverter.GetBytes(1));
                content.AddRange(BitConverter.GetBytes(points.Length / 2));
                content.AddRange(BitConverter.GetBytes(0));
                foreach (double d in points) content.AddRange(BitConverter.GetBytes(d));
                return content.ToArray();
            }).ToArray();

            // File lengths count 16-bit words: 50 for the 100-byte header, plus 4 per record for
            // its 8-byte record header, plus half its content. The first test's records of 80 and
            // 96 bytes give 50 + 44 + 52 = 146.
            var shp = new List<byte>(Header(50 + records.Sum(r => 4 + r.Length / 2)));
            var shx = new List<byte>(Header(50 + 4 * records.Length));
            for (int i = 0; i < records.Length; i++)
            {
                // Each index entry is the record's offset in words, read before the record is
                // appended. The first entry therefore points at 50, just past the header, and the
                // second at 50 + 44 = 94.
                shx.AddRange(BigEndian(shp.Count / 2));
                shx.AddRange(BigEndian(records[i].Length / 2));
                // Record numbers start at 1, which the first test reads back as RecordNumber.
                shp.AddRange(BigEndian(i + 1));
                shp.AddRange(BigEndian(records[i].Length / 2));
                shp.AddRange(records[i]);
            }
            File.WriteAllBytes(file + ".shp", shp.ToArray());
            File.WriteAllBytes(file + ".shx", shx.ToArray());

            // A dBASE table header follows: a version byte and three date bytes, the record count,
            // the header length, the record length, and 20 zero bytes that fill the 32-byte block.
            var dbf = new List<byte> { 3, 124, 1, 1 };
            dbf.AddRange(BitConverter.GetBytes(names.Length));
            // The header length is the 32-byte block, two 32-byte field descriptors and the 0x0D
            // terminator, 97 bytes. The record length is one flag byte plus the 10- and
            // 8-character fields, 19 bytes.
            dbf.AddRange(BitConverter.GetBytes((short)(32 + 2 * 32 + 1)));
            dbf.AddRange(BitConverter.GetBytes((short)(1 + 10 + 8)));
            dbf.AddRange(new byte[20]);
            dbf.AddRange(Field("NAME", 'C', 10));
            dbf.AddRange(Field("VALUE", 'N', 8));
            dbf.Add(0x0D);
            // Each row starts with a space as its not-deleted flag. Names must fit in 10
            // characters and values in 8, or the rows stop matching the declared record length.
            // values needs an entry for every name.
            for (int i = 0; i < names.Length; i++)
                dbf.AddRange(Encoding.ASCII.GetBytes(" " + names[i].PadRight(10) + values[i].ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(8)));
            // 0x1A ends the table after the last record.
            dbf.Add(0x1A);
            File.WriteAllBytes(file + ".dbf", dbf.ToArray());
            return file + ".shp";
        }

        /// <summary>
        /// A 32-byte field descriptor: the name zero-padded from offset 0 (it must fit in 11
        /// bytes), the type letter at 11, the length at 16, and zeros elsewhere.
        /// </summary>
        private static byte[] Field(string name, char type, byte length)
        {
            var field = new byte[32];
            Encoding.ASCII.GetBytes(name).CopyTo(field, 0);
            field[11] = (byte)type;
            field[16] = length;
            return field;
        }

        /// <summary>
        /// The file code, file length and record headers are big-endian. BitConverter gives the
        /// machine's order, little-endian here, so the bytes are reversed.
        /// </summary>
        private static byte[] BigEndian(int value)
        {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// The 100-byte main header holds a big-endian file code and length, then a little-endian
        /// version and shape type 3, then a fixed box from 0, 0 to 10, 20 as doubles at offsets 36
        /// to 60. The box is not computed from the records, and the remaining range fields stay
        /// zero.
        /// </summary>
        private static byte[] Header(int lengthInWords)
        {
            var header = new byte[100];
            BigEndian(9994).CopyTo(header, 0);
            BigEndian(lengthInWords).CopyTo(header, 24);
            BitConverter.GetBytes(1000).CopyTo(header, 28);
            BitConverter.GetBytes(3).CopyTo(header, 32);
            foreach (var (offset, v) in new[] { (36, 0.0), (44, 0.0), (52, 10.0), (60, 20.0) })
                BitConverter.GetBytes(v).CopyTo(header, offset);
            return header;
        }

        internal static string NewFolder()
        {
            // The GUID in its 32-digit form makes every call's folder distinct.
            string folder = Path.Combine(Path.GetTempPath(), "zune-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ImportShapefileReadsLinesAndTheirTable()
        {
            string shp = WriteShapefile(NewFolder(), new[] { new[] { 0.0, 0.0, 10.0, 20.0 }, new[] { 2.0, 4.0, 6.0, 8.0, 10.0, 12.0 } }, new[] { "Roma", "Milano" }, new[] { 5.0, 7.5 });
            var map = new Map();

            // The second argument comes back as the layer's FieldIndex.
            var layer = map.ImportShapefile(shp, 1);

            Assert.Same(layer, map.Items.Single());
            Assert.Equal(new[] { 1, 2 }, layer.Items.Select(i => i.RecordNumber));
            Assert.Equal(3, layer.Items[1].Parts[0].Points.Length);
            // The first line's second point is (10, 20) and is read back with Y negated. The
            // expected bounds therefore run from x 0 to 10 and from y -20 to 0.
            Assert.Equal(-20f, layer.Items[0].Parts[0].Points[1].Y);
            Assert.Equal(1, layer.FieldIndex);
            Assert.Equal("Milano", layer.Table.Rows[1]["NAME"]);
            Assert.Equal(7.5, layer.Table.Rows[1]["VALUE"]);
            Assert.Equal(new System.Drawing.RectangleF(0, -20, 10, 20), map.Bounds);
        }

        [Fact]
        public void PolygonsCloseTheLayerAndFitToScreenShowsTheBounds()
        {
            string folder = NewFolder();
            string shp = WriteShapefile(folder, new[] { new[] { 0.0, 0.0, 10.0, 0.0, 10.0, 20.0, 0.0, 0.0 } }, new[] { "Zona" }, new[] { 1.0 });
            byte[] data = File.ReadAllBytes(shp);
            // Byte 108 is the first byte of the first record's shape type: 100 for the file header
            // plus 8 for the record header. Writing 5 turns the polyline into a polygon, while the
            // file header's type stays 3.
            data[100 + 8] = 5;
            File.WriteAllBytes(shp, data);
            var map = new Map();
            var layer = map.ImportShapefile(shp);
            Assert.True(layer.Closed);
            // The field index is not passed here, and no table is expected even though a .dbf was
            // written.
            Assert.Null(layer.Table);
            Assert.Equal(4, layer.Items[0].Parts[0].Points.Length);

            map.FitToScreen(50, 400);
            // The bounds are 10 wide and 20 tall. Fitting them into 50 by 400 is limited by the
            // width: 50 / 10 = 5, against 400 / 20 = 20.
            Assert.Equal(5f, map.Zoom);
            System.Drawing.PointF topLeft = map.ScreenToMapLocation(new System.Drawing.Point(0, 0)), bottomRight = map.ScreenToMapLocation(new System.Drawing.Point(50, 400));
            // The two screen corners mapped back to the map must enclose the whole layer.
            Assert.True(System.Drawing.RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y).Contains(map.Bounds));
        }

        [Fact]
        public void ARecordOfAnUnknownShapeTypeFailsTheWholeImport()
        {
            string shp = WriteShapefile(NewFolder(), new[] { new[] { 0.0, 0.0, 1.0, 1.0 } }, new[] { "X" }, new[] { 1.0 });
            byte[] data = File.ReadAllBytes(shp);
            // With 31 as the record's type, the test expects the whole import to return null and
            // leave the map empty, rather than to return a layer without that record.
            data[100 + 8] = 31;
            File.WriteAllBytes(shp, data);
            var map = new Map();
            Assert.Null(map.ImportShapefile(shp));
            Assert.Empty(map.Items);
        }

        [Fact]
        public void TheExifOrientationTagIsReadBackFromAPicture()
        {
            string file = Path.Combine(NewFolder(), "photo.jpg");
            byte[] jpeg;
            using (var bitmap = new System.Drawing.Bitmap(8, 4))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            // An EXIF segment with one tag, Orientation (0x0112) = 6, put right after the JPEG's start.
            byte[] tiff = { 0x49, 0x49, 0x2A, 0, 8, 0, 0, 0, 1, 0, 0x12, 0x01, 3, 0, 1, 0, 0, 0, 6, 0, 0, 0, 0, 0, 0, 0 };
            byte[] exifHeader = Encoding.ASCII.GetBytes("Exif\0\0");
            // A JPEG segment length counts its own two length bytes but not the marker: 2 + 6 + 26
            // = 34.
            int length = 2 + exifHeader.Length + tiff.Length;
            var app1 = new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }.Concat(exifHeader).Concat(tiff);
            // Splicing after the first two bytes, the start-of-image marker, makes the new segment
            // the file's first.
            File.WriteAllBytes(file, jpeg.Take(2).Concat(app1).Concat(jpeg.Skip(2)).ToArray());
            var picture = ZuneFramework.Forms.Extensions.LoadFromFileExt(null, file);
            var exif = new ZuneFramework.EXIF.EXIFextractor(ref picture, "");
            // The extractor enumerates Pair entries named by tag. Convert reads the value whatever
            // numeric type it comes back as.
            var orientation = exif.Cast<System.Web.UI.Pair>().Single(p => p.First.ToString() == "Orientation");
            Assert.Equal(6, Convert.ToInt32(orientation.Second));
        }
    }
}
