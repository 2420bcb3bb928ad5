/*
 * Drives a live MainFrame through real input: xdotool mouse and key commands, timers that answer
 * modal dialogs, and direct calls where only a running message loop would deliver the input. Each
 * test gets a fresh window over three generated frames, of which the allowed device list admits
 * two. Private controls such as the list view, the detail view and the slider are reached by
 * reflection through Field. The tests check what the list, the detail page, the settings page and
 * the exports make of those frames. Settings are reset before and after each test so that no test
 * sees another's choices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Vizier_XML;
using Vizier_XML.Properties;
using Xunit;
using ZuneFramework.Extensions;
using ZuneFramework.Forms;
using static Tests.ZuneImagesGroupSliderTests;

namespace Tests
{
    // The frame jobs as the program joins them: MainFrame, its list page and its detail page.
    public class VizierJobsTests : IDisposable
    {
        /// <summary>
        /// There is one window per test. xUnit builds a new instance, and so runs the constructor
        /// and Dispose, around every test.
        /// </summary>
        private readonly MainFrame main;
        /// <summary>
        /// The folder path keeps its trailing separator because the cancelled-load test compares
        /// it, as given, with ImportFolder.
        /// </summary>
        private readonly string folder;

        public VizierJobsTests()
        {
            // Settings persist between runs, so every test starts from the defaults.
            Settings.Default.Reset();
            folder = MapTests.NewFolder() + Path.DirectorySeparatorChar;
            // 1.yuv and sub/2.yuv carry the admitted serial SN1, while other.yuv carries SN9 and
            // stays out of the list. 64 by 48 gives planes of 3072, 768 and 768 bytes.
            Frames.Write(Path.Combine(folder, "1.yuv"), "SN1", 1, width: 64, height: 48);
            Frames.Write(Path.Combine(folder, "sub", "2.yuv"), "SN1", 2, width: 64, height: 48, extraHeader: "PoliceSpeed=30\n");
            Frames.Write(Path.Combine(folder, "other.yuv"), "SN9", 3, width: 64, height: 48);
            // A fixed position and size keep the screen points from ScreenOf the same from run to
            // run.
            main = new MainFrame { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(1024, 700), WindowState = FormWindowState.Normal };
            main.Show();
            main.ShowFilesList();
            // Behind the licence check: the test names the allowed device itself.
            ZuneImagesGroupSlider.YUVAllowedCodes = new List<string> { "SN1" };
            main.ImportFolder = folder;
            Slider.AddFolder(folder, true, "*.yuv");
            // Gives the loading time to finish before the test body starts.
            Wait(300);
        }

        public void Dispose()
        {
            // A message timer that never found its box is still running. Disposing it keeps it
            // from answering a dialog in a later test.
            if (answer != null) answer.Dispose();
            main.Close();
            main.Dispose();
            Settings.Default.Reset();
        }

        /// <summary>
        /// Reads a private instance field declared on the owner's runtime type. A wrong name makes
        /// GetField return null, and the call then throws a NullReferenceException.
        /// </summary>
        private T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private ImagesFolderView List { get { return Field<ImagesFolderView>(main, "folderView"); } }
        private ImagesDetailView Detail { get { return Field<ImagesDetailView>(main, "detailView"); } }
        private ZuneImagesGroupSlider Slider { get { return Field<ZuneImagesGroupSlider>(List, "zuneImagesGroupSlider1"); } }
        /// <summary>
        /// Converts a point in a control's client area to the screen coordinates that xdotool
        /// clicks need.
        /// </summary>
        private Point ScreenOf(Control c, int x, int y) { return c.PointToScreen(new Point(x, y)); }

        /// <summary>
        /// Polls every 100 ms for up to 15 seconds. It returns quietly on timeout, so the caller's
        /// next assertion is what reports the failure.
        /// </summary>
        internal static void WaitFor(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 15000) Wait(100);
        }

        private void OpenFirstFrame()
        {
            // The point 60, 40 is where the first frame's tile is expected. Two clicks 80 ms apart
            // make the double click that opens the detail page.
            Point p = ScreenOf(Slider, 60, 40);
            Xdotool(string.Format("mousemove {0} {1} click --repeat 2 --delay 80 1", p.X, p.Y));
        }

        private void ClickMenu(string menu, int id)
        {
            var panel = Field<ZuneMenuPanel>(main, menu);
            var item = panel.ItemFromId(id);
            // Offset shifts the items within the panel, so it is added to the item's left edge;
            // the click lands on the item's centre, halfway down the panel.
            Point p = ScreenOf(panel, panel.Offset + item.Left + item.Width / 2, panel.Height / 2);
            Xdotool(string.Format("mousemove {0} {1} click 1", p.X, p.Y));
        }

        // Answers the next folder dialog, Mono's tree under Desktop, My Computer and the root file
        // system: opens the tree along the path and presses OK, or presses Cancel without a path.
        private static void AnswerFolderDialog(string path)
        {
            // Must be started before the click that opens the dialog. ShowDialog blocks the
            // caller, but its modal loop still runs this timer's ticks. The timer polls every 200
            // ms and disposes itself at the first modal form, so it answers exactly one dialog.
            var timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null) return;
                timer.Dispose();
                if (path == null)
                {
                    dialog.CancelButton.PerformClick();
                    return;
                }
                var tree = dialog.Controls.OfType<TreeView>().Single();
                // Nodes[0] is the Desktop node. Under My Computer, the first child is the root of
                // the file system.
                TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "My Computer");
                node.Expand();
                node = node.Nodes[0];
                // RemoveEmptyEntries drops the empty parts around a leading or trailing separator,
                // so /tmp/x/ opens tmp and then x.
                foreach (string part in path.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
                {
                    node.Expand();
                    node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == part);
                }
                tree.SelectedNode = node;
                dialog.AcceptButton.PerformClick();
            };
            timer.Start();
        }

        // Answers the next message box and keeps its title.
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// Kept so that Dispose can stop a timer whose box never appeared. Each AnswerMessage call
        /// replaces it.
        /// </summary>
        private Timer answer;
        private void AnswerMessage()
        {
            // Like AnswerFolderDialog, this answers a single modal box, so every expected message
            // needs its own call made beforehand. It also records the box's title for the
            // assertions.
            var timer = answer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (box == null) return;
                timer.Dispose();
                messages.Add(box.Text);
                box.AcceptButton.PerformClick();
            };
            timer.Start();
        }

        [Fact]
        public void LoadedFramesShowTheirTitles()
        {
            var titles = new List<string>();
            // The event hands over each title as the slider builds it, and Refresh with the wait
            // gives it the chance to do so.
            Slider.CustomItemTitle += (s, arg) => titles.Add(arg.Value);
            Slider.Refresh();
            Wait(200);
            // Two files, because other.yuv's serial is not on the allowed list.
            Assert.Equal(2, List.FilesCount);
            // The title joins the header's PhotoIndex, its When value as day/month/year and time,
            // and DetectedSpeed in km/h.
            Assert.Contains("1: 05/03/2024 14:30:15 - 87 km/h  ", titles);
        }

        [Fact]
        public void DetailShowsTheFrameAndArrowsPushpinAndEscapeMoveThroughTheList()
        {
            OpenFirstFrame();
            Assert.True(Detail.Visible);
            Assert.Equal("Vizier SN1", Detail.Controls.Find("lbDevice", true).Single().Text);
            Assert.Equal("87 km/h", Detail.Controls.Find("lbRecSpeed", true).Single().Text);
            // This is the text expected for Direction=1 in the frame header.
            Assert.Equal("avvicinamento", Detail.Controls.Find("lbDir", true).Single().Text);

            // The next frame in list order is sub/2.yuv, whose extra header line gives the patrol
            // speed of 30. The list's selection follows the detail page.
            Xdotool("key Right");
            Assert.Equal("2.yuv", Detail.CurrentItem.Filename);
            Assert.Equal("2.yuv", Slider.SelectedItems.Single().Filename);
            Assert.Equal("30 km/h", Detail.Controls.Find("lbPatrolSpeed", true).Single().Text);

            var map = (DevExpress.XtraMap.MapControl)Detail.Controls.Find("mapControl1", true).Single();
            // The pushpin is expected 12 pixels above the map's centre, and clicking it brings
            // back 1.yuv.
            Point pin = ScreenOf(map, map.Width / 2, map.Height / 2 - 12);
            Xdotool(string.Format("mousemove {0} {1} click 1", pin.X, pin.Y));
            Assert.Equal("1.yuv", Detail.CurrentItem.Filename);

            // DoEvents, which pumps these tests, skips the loop's key preprocessing, so the
            // Escape key message is handed to it as Application.Run would.
            var viewer = Detail.Controls.Find("imageViewer", true).Single();
            // 0x100 is WM_KEYDOWN, with the key code as wParam.
            var escape = Message.Create(viewer.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
            viewer.PreProcessMessage(ref escape);
            Assert.True(List.Visible);
            Assert.False(Detail.Visible);
        }

        [Fact]
        public void SlidersChangeThePictureAndRightClickResets()
        {
            OpenFirstFrame();
            var viewer = (ImageViewer)Detail.Controls.Find("imageViewer", true).Single();
            var brightness = (TrackBar)Detail.Controls.Find("trackBrightness", true).Single();
            Func<Color> pixel = () => ((Bitmap)viewer.Image).GetPixel(10, 10);
            Color before = pixel();
            // 16 moves the brightness away from the default of 10 that the right-click restores.
            // Pixel 10, 10 must change and then come back to its first colour.
            brightness.Value = 16;
            Assert.NotEqual(before, pixel());
            Point p = ScreenOf(brightness, 20, 20);
            Xdotool(string.Format("mousemove {0} {1} click 3", p.X, p.Y));
            Assert.Equal(10, brightness.Value);
            Assert.Equal(before, pixel());
        }

        [Fact]
        public void ClickingALabelTogglesItsSettingAndTheBand()
        {
            OpenFirstFrame();
            var viewer = (ImageViewer)Detail.Controls.Find("imageViewer", true).Single();
            int height = viewer.Image.Height;
            var label = Detail.Controls.Find("labelRecorded", true).Single();
            Point p = ScreenOf(label, 5, 5);
            Xdotool(string.Format("mousemove {0} {1} click 1", p.X, p.Y));
            // Clicking the label turns its own setting off and strikes its text through, leaving
            // the allowed-speed setting on.
            Assert.False(Settings.Default.PrintRecordedSpeed);
            Assert.True(label.Font.Strikeout);
            Assert.True(Settings.Default.PrintAllowedSpeed);
            // With two more settings turned off and saved, the test expects the picture, band
            // included, to be shorter after the wait.
            Settings.Default.PrintAllowedSpeed = Settings.Default.PrintProgressivePhoto = false;
            Settings.Default.Save();
            Wait(200);
            Assert.True(viewer.Image.Height < height);
        }

        [Fact]
        public void PlateAndLocationFeedTheTitleAndTheLocationLabelAsksForTheAddress()
        {
            OpenFirstFrame();
            var plate = (TextBox)Detail.Controls.Find("txPlate", true).Single();
            plate.Text = "ab123cd";
            // The typed plate is kept on the item's YuvExtData.
            Assert.Equal("ab123cd", ((YuvExtData)Detail.CurrentItem.Tag).Plate);

            // A failed lookup is shown and puts back the location typed for the frames at this
            // spot; a frame loaded with no location of its own leaves theirs alone.
            int port = 18000 + Process.GetCurrentProcess().Id % 1000;
            var location = Detail.Controls.Find("txLoc", true).Single();
            var label = Detail.Controls.Find("labelLoc", true).Single();
            location.Text = "Via Roma";
            // All web requests now go to this local port. With nothing listening yet, the address
            // lookup fails and shows a box that AnswerMessage accepts.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            AnswerMessage();
            Point p = ScreenOf(label, 5, 5);
            Xdotool(string.Format("mousemove {0} {1} click 1", p.X, p.Y));
            Assert.Equal("Indirizzo", messages.Single());
            ((YuvExtData)Slider.ItemsAsArray()[1].Tag).Location = "";
            Detail.Controls.Find("imageViewer", true).Single().Focus();
            Xdotool("key Right");
            Assert.Equal("2.yuv", Detail.CurrentItem.Filename);
            Assert.Equal("Via Roma", ((YuvExtData)Slider.ItemsAsArray()[0].Tag).Location);
            // Back on 1.yuv, where the label is clicked a second time.
            Xdotool("key Left");

            // This is the stub server's build output, four directories above the folder of this
            // test assembly.
            string server = Path.Combine(Path.GetDirectoryName(typeof(VizierJobsTests).Assembly.Location), "..", "..", "..", "..", "stubs", "BingLocations", "bin", "Debug", "net48", "BingLocations.exe");
            using (var bing = Process.Start(new ProcessStartInfo("mono", "\"" + server + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // The stub writes one line once it is listening, and reading that line holds the
                // click until then.
                bing.StandardOutput.ReadLine();
                try
                {
                    Xdotool(string.Format("mousemove {0} {1} click 1", p.X, p.Y));
                }
                finally
                {
                    // Killed in finally, so a failing click never leaves the server running.
                    bing.Kill();
                }
            }
            // The address the stub answers with replaces the typed text, both in the box and on
            // the frame.
            Assert.Equal("Piazza del Duomo (Milano)", location.Text);
            Assert.Equal("Piazza del Duomo (Milano)", ((YuvExtData)Detail.CurrentItem.Tag).Location);
        }

        [Fact]
        public void DeleteInTheListAsksAndRemovesOnlyFromTheList()
        {
            // A single click selects the first tile without opening it.
            Point p = ScreenOf(Slider, 60, 40);
            Xdotool(string.Format("mousemove {0} {1} click 1", p.X, p.Y));
            // Delete opens a confirmation that blocks. A shell started beforehand presses Return
            // after 1.5 seconds, and the 2-second wait covers that delay.
            Process.Start(new ProcessStartInfo("sh", "-c \"sleep 1.5; xdotool key Return\"") { UseShellExecute = false });
            Xdotool("key Delete");
            Wait(2000);
            Assert.Equal(1, List.FilesCount);
            // Only the list entry goes; the file stays on disk.
            Assert.True(File.Exists(Path.Combine(folder, "1.yuv")));
        }

        [Fact]
        public void DeleteInTheDetailAsksAndShowsTheNextFrame()
        {
            OpenFirstFrame();
            var viewer = Detail.Controls.Find("imageViewer", true).Single();
            // Delete goes through the same preprocessing path as Escape in the detail test, and
            // the delayed Return confirms it.
            var delete = Message.Create(viewer.Handle, 0x100, (IntPtr)Keys.Delete, IntPtr.Zero);
            Process.Start(new ProcessStartInfo("sh", "-c \"sleep 1.5; xdotool key Return\"") { UseShellExecute = false });
            viewer.PreProcessMessage(ref delete);
            // Only 2.yuv remains in the slider, and the detail page moves to it.
            Assert.Equal(new[] { "2.yuv" }, Slider.ItemsAsArray().Select(i => i.Filename));
            Assert.Equal("2.yuv", Detail.CurrentItem.Filename);
        }

        [Fact]
        public void ExportToAFolderRepeatsTheTreeWithTheSettingsRules()
        {
            Settings.Default.ExportJPEG = true;
            Settings.Default.ExportGPS = true;
            string target = MapTests.NewFolder();
            // The export repeats the source's sub folder under the target. The test waits for both
            // JPEG files because the export finishes after this call returns.
            List.ExportAllItems(folder, target);
            string xml = Path.Combine(target, "sub", "2.xml");
            WaitFor(() => File.Exists(Path.Combine(target, "sub", "2.jpg")) && File.Exists(Path.Combine(target, "1.jpg")));
            XElement frame = XElement.Load(xml);
            Assert.Equal("45.4642", (string)frame.Element("Latitude"));
            // GPS export is on, so Latitude comes from the frame header. The agent setting keeps
            // its reset value, so no Agent element is written.
            Assert.Null(frame.Element("Agent"));
            Assert.Equal("2", (string)frame.Element("PhotoIndex"));
        }

        [Fact]
        public void ACancelledLoadKeepsTheFolderThatTheFolderExportRepeats()
        {
            // Cancelling the load dialog must leave ImportFolder as it was. The folder export then
            // asks only for a target and writes the tree from that kept folder.
            AnswerFolderDialog(null);
            ClickMenu("zuneMenuPanel1", 1);
            Assert.Equal(folder, main.ImportFolder);
            string target = MapTests.NewFolder();
            AnswerFolderDialog(target);
            ClickMenu("zuneMenuPanel2", 2);
            WaitFor(() => File.Exists(Path.Combine(target, "sub", "2.xml")) && File.Exists(Path.Combine(target, "1.xml")));
            Assert.True(File.Exists(Path.Combine(target, "sub", "2.xml")));
        }

        [Fact]
        public void TheCacheSetOnTheSettingsPageIsSavedAndFollowedByTheDetailMap()
        {
            Settings.Default.MapCacheFolder = MapTests.NewFolder();
            OpenFirstFrame();
            var link = Field<LinkLabel>(main, "linkSettings");
            Point p = ScreenOf(link, link.Width / 2, link.Height / 2);
            Xdotool(string.Format("mousemove {0} {1} click 1", p.X, p.Y));
            SettingsView page = Field<SettingsView>(main, "settingsView");
            var size = (DevExpress.XtraEditors.TextEdit)page.Controls.Find("txCache", true).Single();
            var useCache = (CheckBox)page.Controls.Find("chkUseCache", true).Single();
            var map = (DevExpress.XtraMap.MapControl)Detail.Controls.Find("mapControl1", true).Single();
            var cache = ((DevExpress.XtraMap.ImageTilesLayer)map.Layers.First()).DataProvider.CacheOptions;

            size.EditValue = "250";
            useCache.Checked = true;
            Assert.Equal(250, cache.DiskLimit);
            Assert.Equal(Settings.Default.MapCacheFolder, cache.DiskFolder);
            useCache.Checked = false;
            Assert.Equal(0, cache.DiskLimit);
            useCache.Checked = true;
            Assert.Equal(250, cache.DiskLimit);

            size.EditValue = "300";
            Settings.Default.Reload();
            Assert.Equal(300, Settings.Default.MapCache);
        }

        [Fact]
        public void ExportToOneZipPutsXmlAndJpegSideBySide()
        {
            Settings.Default.ExportJPEG = true;
            Settings.Default.ExportAgent = true;
            // The agent name is a static field, read when each frame's XML is written.
            ImagesDetailView.Agente = "Rossi";
            string zip = Path.Combine(MapTests.NewFolder(), "out.zip");
            List.ExportAllItemsSingleZIP(zip);
            // OpenRead throws while the archive is missing or unfinished, so the first successful
            // open means it can be read.
            WaitFor(() => { try { using (ZipFile.OpenRead(zip)) return true; } catch { return false; } });
            using (var archive = ZipFile.OpenRead(zip))
            {
                // Entries are flat: 2.xml from sub lands beside 1.xml, without its folder.
                Assert.Equal(new[] { "1.jpg", "1.xml", "2.jpg", "2.xml" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
                using (var s = archive.GetEntry("1.xml").Open())
                {
                    XElement frame = XElement.Load(s);
                    Assert.Equal("Rossi", (string)frame.Element("Agent"));
                    // GPS export stays off after the reset, so there is no Latitude.
                    Assert.Null(frame.Element("Latitude"));
                }
            }
        }

        [Fact]
        public void AnExportThatFailsIsShownAndClosesItsArchive()
        {
            // With sub/2.yuv gone, the archive is expected to hold only 1.xml and still open, so
            // it was closed after the failure.
            File.Delete(Path.Combine(folder, "sub", "2.yuv"));
            string zip = Path.Combine(MapTests.NewFolder(), "out.zip");
            AnswerMessage();
            List.ExportAllItemsSingleZIP(zip);
            WaitFor(() => messages.Count == 1);
            using (var archive = ZipFile.OpenRead(zip))
                Assert.Equal(new[] { "1.xml" }, archive.Entries.Select(e => e.FullName));

            // The second frame, whose file is gone, is selected so that the selected-items export
            // fails too. Every failing export reports through a box titled Esporta, each answered
            // by its own AnswerMessage call.
            Slider.SelectAndShowItem(Slider.ItemsAsArray()[1]);
            AnswerMessage();
            List.ExportSelectedItems(folder, MapTests.NewFolder());
            WaitFor(() => messages.Count == 2);
            AnswerMessage();
            List.PDFAllItems(Path.Combine(MapTests.NewFolder(), "out.pdf"));
            WaitFor(() => messages.Count == 3);
            Assert.Equal(new[] { "Esporta", "Esporta", "Esporta" }, messages);
        }

        [Fact]
        public void PdfExportWritesOnePagePerFrame()
        {
            string pdf = Path.Combine(MapTests.NewFolder(), "out.pdf");
            // With no viewer for the file, opening it is shown as an error.
            AnswerMessage();
            List.PDFAllItems(pdf);
            // Waits for a non-empty file and then half a second more, so the writing can end
            // before the bytes are read.
            WaitFor(() => File.Exists(pdf) && new FileInfo(pdf).Length > 0);
            Wait(500);
            string text = System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(pdf));
            Assert.StartsWith("%PDF", text);
            // \b stops /Type /Pages from matching, so two matches mean one page per frame.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(text, @"/Type\s*/Page\b").Count);
        }
    }
}
