/*
 * Tests the program's entry point, the settings page, the licence check, the data band drawn under
 * a frame, and two ImageViewer behaviours: dragging a zoomed image and grayscale conversion.
 * LicenceMadeWith signs a licence with a freshly generated RSA key. This lets the licence test
 * show that a licence which decrypts correctly is still refused when its key is not the project's.
 * Settings persist, so tests that change them reset them before and after.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Vizier_XML;
using Vizier_XML.Properties;
using Xunit;

namespace Tests
{
    public class VizierTests
    {
        // A licence as the project's licence file holds it, but made with a key of the test's own.
        internal static string LicenceMadeWith(RSAParameters key, string text)
        {
            // Pads the text into a block as long as the modulus: a zero byte, a 1, a run of 0xFF,
            // one zero byte, then the text at the end. The block is then raised to the private
            // exponent modulo the modulus, the raw RSA private-key operation, and the result is
            // base64-encoded. The text must leave room for the three marker bytes.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
            byte[] block = new byte[key.Modulus.Length];
            block[1] = 1;
            for (int i = 2; i < block.Length - data.Length - 1; i++) block[i] = 0xFF;
            data.CopyTo(block, block.Length - data.Length);
            // BigInteger reads little-endian two's-complement bytes, so the big-endian block is
            // reversed and a zero byte appended to keep it positive.
            Func<byte[], BigInteger> number = b => new BigInteger(Enumerable.Reverse(b).Concat(new byte[] { 0 }).ToArray());
            // The result is turned back to big-endian and its leading zero bytes are dropped, so
            // it can come out shorter than the modulus.
            byte[] result = Enumerable.Reverse(BigInteger.ModPow(number(block), number(key.D), number(key.Modulus)).ToByteArray()).SkipWhile(b => b == 0).ToArray();
            return Convert.ToBase64String(result);
        }

        [Fact]
        public void MainWindowStartsThroughProgramMain()
        {
            Exception failure = null;
            // Main runs the message loop and blocks, so it runs on its own thread. Any exception
            // is kept for the assertion at the end.
            var thread = new Thread(() =>
            {
                try { typeof(MainFrame).Assembly.GetType("Vizier_XML.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null); }
                catch (Exception e) { failure = e; }
            });
            thread.Start();
            // Waits up to 200 × 50 ms = 10 seconds for the window to exist, have a handle and be
            // visible.
            for (int i = 0; i < 200 && (MainFrame.MainWindow == null || !MainFrame.MainWindow.IsHandleCreated || !MainFrame.MainWindow.Visible); i++)
                Thread.Sleep(50);
            MainFrame main = MainFrame.MainWindow;
            Assert.NotNull(main);
            string texts = null;
            // The controls belong to the UI thread, so the captions are read and the window is
            // closed through Invoke. Closing ends Main, which Join then waits for.
            main.Invoke((MethodInvoker)delegate
            {
                texts = string.Join("|", main.Controls.Find("zuneMenuPanel2", true).Cast<ZuneFramework.Forms.ZuneMenuPanel>().Single().Items.Select(i => i.Caption));
                main.Close();
            });
            Assert.True(thread.Join(10000));
            Assert.Null(failure);
            Assert.Equal("esporta xml|esporta xml completo|esporta pdf|esporta pdf completo", texts);
            Assert.Equal("Vizier XML", main.Text);
        }

        [Fact]
        public void ASettingChangedOnTheSettingsPageIsSaved()
        {
            Settings.Default.Reset();
            using (var form = new Form())
            {
                var page = new SettingsView { Dock = DockStyle.Fill };
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                var box = (CheckBox)page.Controls.Find("chkExportGPS", true).Single();
                Assert.False(box.Checked);
                Assert.True(((CheckBox)page.Controls.Find("chkShowProgressiveNr", true).Single()).Checked);
                // Set while the form is open. Reload after disposal reads what was stored, which
                // proves the change was saved at once.
                box.Checked = true;
            }
            Settings.Default.Reload();
            Assert.True(Settings.Default.ExportGPS);
            Settings.Default.Reset();
        }

        [Fact]
        public void ALicenceNotMadeWithTheProjectsKeyAuthorisesNothing()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                // The matching public key recovers the text, so the licence is well formed.
                // ValidYuv still yields nothing for it.
                string licence = LicenceMadeWith(rsa.ExportParameters(true), "VXML/SN1/SN2");

                var own = new RSAEncryption();
                own.LoadPublicFromXmlString(rsa.ToXmlString(false));
                Assert.Equal("VXML/SN1/SN2", System.Text.Encoding.UTF8.GetString(own.PublicDecryption(Convert.FromBase64String(licence))));

                Settings.Default.Licence = licence;
                try
                {
                    Assert.Empty(Program.ValidYuv());
                }
                finally
                {
                    Settings.Default.Reset();
                }
            }
        }

        [Fact]
        public void TheDataBandFollowsThePrintSettings()
        {
            string file = Frames.Write(Path.Combine(MapTests.NewFolder(), "a.yuv"), "SN1", 7, width: 320, height: 180);
            Settings.Default.Reset();
            try
            {
                Func<int> bandHeight = () =>
                {
                    using (var yuv = new Vizier_XML.YUVImage())
                    {
                        yuv.LoadYUV(file);
                        // The returned picture is the frame with the data band added below it, so
                        // its height minus the frame's 180 rows is the band.
                        using (Bitmap b = yuv.RaiseContrast(1, 1, 1))
                            return b.Height - 180;
                    }
                };
                int all = bandHeight();
                // First the four speed and index settings go off, then the coordinates. The test
                // expects each step to shrink the band by the same height.
                Settings.Default.PrintRecordedSpeed = Settings.Default.PrintAllowedSpeed = Settings.Default.PrintPatrolSpeed = Settings.Default.PrintProgressivePhoto = false;
                int noSpeeds = bandHeight();
                Settings.Default.NoJpegCoords = true;
                int dateOnly = bandHeight();
                Assert.True(all > noSpeeds && noSpeeds > dateOnly && dateOnly > 0);
                Assert.Equal(all - noSpeeds, noSpeeds - dateOnly);
            }
            finally
            {
                Settings.Default.Reset();
            }
        }

        [Fact]
        public void AZoomedFrameIsDraggedNoFurtherThanItsRightAndBottomEdges()
        {
            using (var picture = new Bitmap(400, 300))
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), FormBorderStyle = FormBorderStyle.None, ClientSize = new Size(200, 150) })
            {
                using (var g = Graphics.FromImage(picture)) g.Clear(Color.Lime);
                // The 400 by 300 picture is twice the size of the 200 by 150 view. The borderless
                // form at 0, 0 makes client and screen coordinates the same.
                var viewer = new ImageViewer { Dock = DockStyle.Fill, BackColor = Color.Black, Image = picture };
                form.Controls.Add(viewer);
                form.Show();
                viewer.Zoom = 1;
                ZuneImagesGroupSliderTests.Wait(300);
                // Each pass drags from near the bottom-right corner 180 by 130 pixels towards the
                // top-left. Two passes, 360 by 260, ask for more than the 200 by 150 hidden at
                // zoom 1. The corner pixel must still be picture, not the black background.
                for (int i = 0; i < 2; i++)
                    ZuneImagesGroupSliderTests.Xdotool("mousemove 190 140 mousedown 1 mousemove 100 75 mousemove 10 10 mouseup 1");
                using (var shown = new Bitmap(200, 150))
                {
                    viewer.DrawToBitmap(shown, new Rectangle(0, 0, 200, 150));
                    Assert.Equal(Color.Lime.ToArgb(), shown.GetPixel(195, 145).ToArgb());
                }
            }
        }

        [Fact]
        public void GrayscaleIsTheLuminanceOfIndexedAndUnusedAlphaPixels()
        {
            using (var indexed = new Bitmap(2, 1, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
            using (var rgb = new Bitmap(2, 1, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
            {
                // The test relies on both indexed pixels using entry 0, which is set to red.
                var palette = indexed.Palette;
                palette.Entries[0] = Color.Red;
                indexed.Palette = palette;
                var bits = rgb.LockBits(new Rectangle(0, 0, 2, 1), System.Drawing.Imaging.ImageLockMode.WriteOnly, rgb.PixelFormat);
                // Each pixel is blue, green and red bytes followed by the fourth byte, which this
                // format does not use and which is left at 0, so both pixels are red.
                System.Runtime.InteropServices.Marshal.Copy(new byte[] { 0, 0, 255, 0, 0, 0, 255, 0 }, 0, bits.Scan0, 8);
                rgb.UnlockBits(bits);
                foreach (var source in new[] { indexed, rgb })
                    using (var gray = ImageViewer.ColorToGrayscale(source))
                        Assert.Equal(76, gray.GetPixel(0, 0).R);
            }
        }
    }
}
