/*
 * Builds a list of name and value pairs from a bitmap's property items, once, in the constructor.
 * Known tags are named from a fixed table. Each value's bytes are decoded according to its EXIF
 * type code. The list is then read through Count and enumeration, and each element is a
 * System.Web.UI Pair.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Web.UI;

namespace ZuneFramework.EXIF
{
    /// <summary>
    /// Lists a picture's EXIF tags as pairs of tag name (First) and value (Second). Known tags
    /// get their EXIF name, others "0x" and the tag id; whole numbers come as numbers, text as
    /// text, rationals as "n/d", several values joined by the separator.
    /// </summary>
    public class EXIFextractor : IEnumerable
    {
        private static readonly Dictionary<int, string> TagNames = new Dictionary<int, string>
        {
            { 0x010F, "Make" }, { 0x0110, "Model" }, { 0x0112, "Orientation" }, { 0x0131, "Software" },
            { 0x0132, "DateTime" }, { 0x829A, "ExposureTime" }, { 0x829D, "FNumber" },
            { 0x8827, "ISOSpeedRatings" }, { 0x9003, "DateTimeOriginal" }, { 0x920A, "FocalLength" },
            { 0xA002, "PixelXDimension" }, { 0xA003, "PixelYDimension" },
        };

        private readonly List<Pair> tags = new List<Pair>();

        public EXIFextractor(ref Bitmap bitmap, string separator)
        {
            // Each property item gives exactly one pair, in the bitmap's own order, repeated ids
            // included. The bitmap is passed by ref but never reassigned.
            foreach (var item in bitmap.PropertyItems)
            {
                string name;
                if (!TagNames.TryGetValue(item.Id, out name))
                    name = "0x" + item.Id.ToString("X4");
                tags.Add(new Pair(name, Value(item, separator)));
            }
        }

        public int Count
        {
            get { return tags.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return tags.GetEnumerator();
        }

        private static object Value(System.Drawing.Imaging.PropertyItem item, string separator)
        {
            // A null value array is treated as empty, and an empty array yields an empty string
            // for every type.
            byte[] v = item.Value ?? new byte[0];
            var values = new List<string>();
            switch (item.Type)
            {
                case 2:
                    return Encoding.ASCII.GetString(v).TrimEnd('\0');
                case 3:
                    // Type 3 holds 16-bit values read two bytes at a time. The i + 1 bound drops a
                    // trailing odd byte.
                    for (int i = 0; i + 1 < v.Length; i += 2) values.Add(System.BitConverter.ToUInt16(v, i).ToString());
                    break;
                case 4:
                case 9:
                    // Types 4 and 9 are 32-bit values, unsigned and signed, read four bytes at a
                    // time.
                    for (int i = 0; i + 3 < v.Length; i += 4) values.Add(item.Type == 4 ? System.BitConverter.ToUInt32(v, i).ToString() : System.BitConverter.ToInt32(v, i).ToString());
                    break;
                case 5:
                case 10:
                    // Types 5 and 10 are rationals of two 32-bit numbers, numerator first. Eight
                    // bytes holding 1 and 250 give "1/250".
                    for (int i = 0; i + 7 < v.Length; i += 8) values.Add(item.Type == 5 ? System.BitConverter.ToUInt32(v, i) + "/" + System.BitConverter.ToUInt32(v, i + 4) : System.BitConverter.ToInt32(v, i) + "/" + System.BitConverter.ToInt32(v, i + 4));
                    break;
                default:
                    foreach (byte b in v) values.Add(b.ToString());
                    break;
            }
            // A single whole value comes back as a long, so one type-3 value of 200 is 200L. A
            // lone rational stays a string, and several values are joined with the separator.
            if (values.Count == 1 && item.Type != 5 && item.Type != 10)
                return long.Parse(values[0]);
            return string.Join(separator, values);
        }
    }
}
