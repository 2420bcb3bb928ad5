/*
 * Builds small synthetic .yuv frame files for the other tests. Each has a fixed text header, in
 * which the serial, photo index, size and optional extra lines vary, followed by planes of one
 * constant value each.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace Tests
{
    // Writes .yuv frames as the README defines them: Key=Value header, empty line, I420 planes.
    internal static class Frames
    {
        public static string Write(string file, string serial, int photoIndex, byte y = 81, byte u = 90, byte v = 240, int width = 8, int height = 6, string extraHeader = "")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // extraHeader goes in just before the final newline, so it must end with its own
            // newline to keep the empty separator line. The jobs tests pass PoliceSpeed=30 this
            // way, repeating a key the fixed header already sets to 0.
            string header = "Width=" + width + "\nHeight=" + height + "\nWhen=2024-03-05 14:30:15\nInstrument=Vizier\nSerial=" + serial +
                "\nPhotoIndex=" + photoIndex + "\nDetectedSpeed=87\nPoliceSpeed=0\nSpeedLimit=50\nDirection=1\nLatitude=45.4642\nLongitude=9.1900\nPosition=Via Roma\n" + extraHeader + "\n";
            // The Y plane has one byte per pixel and U and V a quarter each, so the default 8 by 6
            // frame gets 48, 12 and 12 bytes.
            var data = Encoding.ASCII.GetBytes(header)
                .Concat(Enumerable.Repeat(y, width * height))
                .Concat(Enumerable.Repeat(u, width * height / 4))
                .Concat(Enumerable.Repeat(v, width * height / 4));
            File.WriteAllBytes(file, data.ToArray());
            return file;
        }
    }
}
