/*
 * Checks that YUVImage.LoadYUV reads a frame file's header values and picture, and that it rejects
 * damaged files. Frames.Write makes each input file in a fresh folder from MapTests.NewFolder. The
 * first test reads back the time, speeds, position and one converted pixel. The second builds four
 * broken variants of a good frame and expects each load to throw.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;
using ZuneFramework.Media;

namespace Tests
{
    public class YUVImageTests
    {
        [Fact]
        public void FrameDataAndPictureColoursReadBack()
        {
            // The extra header line has a key that the loader has no use for, and the load must
            // still succeed, so unknown keys are passed over.
            string file = Frames.Write(Path.Combine(MapTests.NewFolder(), "a.yuv"), "SN1", 12, extraHeader: "Unknown=1\r\n");
            using (var yuv = new YUVImage())
            {
                yuv.LoadYUV(file);
                Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 15), yuv.When);
                // Joining the seven fields with spaces checks them all in one assertion, each
                // formatted by its default ToString.
                Assert.Equal("Vizier SN1 12 87 0 50 1", string.Join(" ", yuv.Instrument, yuv.Serial, yuv.PhotoIndex, yuv.DetectedSpeed, yuv.PoliceSpeed, yuv.SpeedLimit, yuv.Direction));
                Assert.Equal("45.4642", yuv.Latitude);
                Assert.Equal(9.19, yuv.LongitudeAsDouble);
                Assert.Equal("Via Roma", yuv.Position);
                Assert.Equal(new Size(8, 6), yuv.Image.Size);
                // Y 81, U 90, V 240 is BT.601 red.
                Color c = yuv.Image.GetPixel(7, 5);
                // A tolerance of five per channel allows for rounding in the colour conversion.
                Assert.InRange(c.R, 250, 255);
                Assert.InRange(c.G, 0, 5);
                Assert.InRange(c.B, 0, 5);
            }
        }

        [Fact]
        public void MalformedFramesThrow()
        {
            string folder = MapTests.NewFolder();
            string good = Frames.Write(Path.Combine(folder, "good.yuv"), "SN1", 1);
            byte[] data = File.ReadAllBytes(good);
            // Dropping the last byte makes the file one byte shorter than the good frame it was
            // copied from.
            File.WriteAllBytes(Path.Combine(folder, "short.yuv"), data.Take(data.Length - 1).ToArray());
            // This header has no blank line to end it and no pixel data after it.
            File.WriteAllText(Path.Combine(folder, "noend.yuv"), "Width=8\nHeight=6\n");
            // This is the same frame but seven pixels wide, an odd width.
            Frames.Write(Path.Combine(folder, "odd.yuv"), "SN1", 1, width: 7);
            // A header line without '=' is followed by the blank line that ends the header.
            File.WriteAllBytes(Path.Combine(folder, "badline.yuv"), System.Text.Encoding.ASCII.GetBytes("Width 8\n\n"));

            // ThrowsAny accepts any exception type, so each file only has to fail in some way.
            foreach (string name in new[] { "short", "noend", "odd", "badline" })
                Assert.ThrowsAny<Exception>(() => new YUVImage().LoadYUV(Path.Combine(folder, name + ".yuv")));
        }
    }
}
