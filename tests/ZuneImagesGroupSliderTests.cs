/*
 * Tests ZuneImagesGroupSlider both by direct calls and by real desktop input sent through the
 * xdotool program, so the second test needs an X display with xdotool available. FolderOfFrames
 * builds a tree of frame files that both tests load with AddFolder. The static YUVAllowedCodes
 * list decides which files are accepted, so each test sets it before loading. Wait keeps the
 * message loop pumping between steps so that painting, delayed image loading and injected input
 * are processed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZuneFramework.Extensions;
using ZuneFramework.Forms;

namespace Tests
{
    public class ZuneImagesGroupSliderTests
    {
        /// <summary>
        /// Blocks the caller for at least the given time but pumps pending window messages every 10
        /// ms, so the form keeps handling input and timers meanwhile.
        /// </summary>
        internal static void Wait(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        // Real pointer and keyboard input through the X display, as a user gives it.
        internal static void Xdotool(string arguments)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
                p.WaitForExit();
            // Gives the window time to receive and handle the injected input before the caller
            // asserts.
            Wait(300);
        }

        // The window reads the modifier's state from its own key message, so that comes first.
        internal static void ClickWith(string modifier, string moveTo)
        {
            Xdotool(moveTo);
            Xdotool("keydown " + modifier);
            Xdotool("click 1");
            Xdotool("keyup " + modifier);
        }

        /// <summary>
        /// Three files carry code SN1 at depths 0, 1 and 2, and one carries SN9. broken.yuv holds
        /// only a width line, so with recursion on and only SN1 allowed, exactly three items are
        /// expected.
        /// </summary>
        internal static string FolderOfFrames()
        {
            string folder = MapTests.NewFolder();
            Frames.Write(Path.Combine(folder, "1.yuv"), "SN1", 1);
            Frames.Write(Path.Combine(folder, "sub", "2.yuv"), "SN1", 2);
            Frames.Write(Path.Combine(folder, "sub", "deeper", "3.yuv"), "SN1", 3);
            Frames.Write(Path.Combine(folder, "other.yuv"), "SN9", 4);
            File.WriteAllText(Path.Combine(folder, "broken.yuv"), "Width=8\n");
            return folder;
        }

        [Fact]
        public void AddFolderTakesOnlyTheLicensedDevicesFrames()
        {
            string folder = FolderOfFrames();
            using (var slider = new ZuneImagesGroupSlider())
            {
                // An empty allowed list admits no file, so the slider stays empty.
                ZuneImagesGroupSlider.YUVAllowedCodes = new List<string>();
                slider.AddFolder(folder, true, "*.yuv");
                Assert.Equal(0, slider.Items.Count);

                ZuneImagesGroupSlider.YUVAllowedCodes = new List<string> { "SN1" };
                slider.AddFolder(folder, true, "*.yuv");
                // Recursion reaches the files under sub and sub/deeper, while other.yuv and
                // broken.yuv are left out.
                Assert.Equal(new[] { "1.yuv", "2.yuv", "3.yuv" }, slider.Items.items.Select(i => i.Filename).OrderBy(n => n));
                var tag = (YuvExtData)slider.Items.items.Single(i => i.Filename == "3.yuv").Tag;
                Assert.Equal(3, tag.PhotoIndex);
                Assert.Equal(87, tag.Speed);
                Assert.Equal("", tag.Plate);
            }
        }

        [Fact]
        public void ClicksSelectDeleteRequestsAndTitlesComeFromTheEvent()
        {
            ZuneImagesGroupSlider.YUVAllowedCodes = new List<string> { "SN1" };
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(700, 400), FormBorderStyle = FormBorderStyle.None })
            {
                var slider = new ZuneImagesGroupSlider { Dock = DockStyle.Fill, ItemSize = new Size(100, 80), ItemPaddingRight = 20, ItemPaddingBottom = 40, LoadImagesDelay = 10 };
                var titles = new List<string>();
                slider.CustomItemTitle += (s, arg) => { titles.Add(arg.Value); arg.Value = "T" + arg.Item.Filename; };
                ZuneImagesGroupSlider.ImageItem[] removeRequest = null;
                slider.RemoveImageRequest += (s, items) => removeRequest = items;
                ZuneImagesGroupSlider.ImageItem doubleClicked = null;
                slider.DoubleClickImage += (s, item) => doubleClicked = item;
                form.Controls.Add(slider);
                slider.AddFolder(FolderOfFrames(), true, "*.yuv");
                form.Show();
                form.Activate();
                slider.Focus();
                Wait(500);
                Assert.Contains("1.yuv", titles);
                Assert.All(slider.Items.items, i => Assert.NotNull(i.Image));

                var point = form.PointToScreen(Point.Empty);
                // Maps a column to an item's screen point: 50 px in, plus 120 per column (100 item
                // width plus 20 right padding), and 40 px down. For example, column 2 lands at
                // point.X + 290.
                Func<int, string> at = column => string.Format("mousemove {0} {1}", point.X + 50 + column * 120, point.Y + 40);
                Xdotool(at(0) + " click 1");
                // Shift-clicking the third item extends the selection from the first, so all three
                // are selected.
                ClickWith("shift", at(2));
                Assert.Equal(3, slider.SelectedItems.Count);
                ClickWith("ctrl", at(1));
                Assert.Equal(new[] { "1.yuv", "3.yuv" }, slider.SelectedItems.Select(i => i.Filename).OrderBy(n => n));

                Xdotool("key Delete");
                // The Delete key raises RemoveImageRequest with the current selection; the test
                // then removes the items itself with DeleteSelectedItems.
                Assert.Equal(slider.SelectedItems, removeRequest);
                slider.DeleteSelectedItems();
                Assert.Equal(new[] { "2.yuv" }, slider.FilesAsArray().Select(Path.GetFileName));

                // Two clicks 80 ms apart on the first column form a double click; after the
                // deletion, that item is 2.yuv.
                Xdotool(at(0) + " click --repeat 2 --delay 80 1");
                Assert.Same(slider.Items.items[0], doubleClicked);
            }
        }
    }
}
