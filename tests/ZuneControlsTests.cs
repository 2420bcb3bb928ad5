/*
 * Drives the ZuneFramework Windows Forms controls with real pointer and key input and checks the
 * events, state and pixels that result. Host shows controls on a borderless form at the screen
 * origin. Click turns client points into screen points for xdotool and spaces clicks past the
 * double-click time. Xdotool, Wait and ClickWith come from ZuneImagesGroupSliderTests. Each test
 * builds a control, records its events into a list, sends input in a fixed order and compares the
 * recorded sequence. Picture and Near make solid JPEG files and compare colours with a tolerance
 * for the image-slider tests, which also read from disk and from a local HTTP server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZuneFramework.Forms;
using static Tests.ZuneImagesGroupSliderTests;

namespace Tests
{
    public class ZuneControlsTests
    {
        /// <summary>
        /// Puts a borderless form at screen (0, 0), so client points map to screen points
        /// predictably. It then waits 300 ms so the window is up before any input is sent. The
        /// caller disposes the returned form, which also closes it.
        /// </summary>
        private static Form Host(params Control[] controls)
        {
            var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(900, 400), FormBorderStyle = FormBorderStyle.None };
            form.Controls.AddRange(controls);
            form.Show();
            Wait(300);
            return form;
        }

        private static void Click(Control c, int x, int y, int button = 1)
        {
            // xdotool moves the real pointer, so the point is converted to screen coordinates.
            // Button 1 is the left button, and 4 and 5 are the wheel.
            Point p = c.PointToScreen(new Point(x, y));
            Xdotool(string.Format("mousemove {0} {1} click {2}", p.X, p.Y, button));
            // Apart by more than the double-click time, so each click counts alone.
            Wait(600);
        }

        /// <summary>
        /// Each row pairs a button set with the captions expected on the dialog from left to right.
        /// </summary>
        [Theory]
        [InlineData(MessageBoxButtons.OK, "OK")]
        [InlineData(MessageBoxButtons.OKCancel, "OK|Annulla")]
        [InlineData(MessageBoxButtons.YesNo, "Sì|No")]
        [InlineData(MessageBoxButtons.YesNoCancel, "Sì|No|Annulla")]
        [InlineData(MessageBoxButtons.RetryCancel, "Riprova|Annulla")]
        [InlineData(MessageBoxButtons.AbortRetryIgnore, "Interrompi|Riprova|Ignora")]
        public void MessageBoxShowsTheButtonsOfItsSetAndReturnsThePressedOne(MessageBoxButtons buttons, string captions)
        {
            string seen = null;
            // ZuneMessageBox.Show blocks in a modal loop, so a timer started beforehand does the
            // clicking from inside that loop. It polls every 300 ms until a modal ZuneForm is
            // open.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<ZuneForm>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                // Stopping the timer first keeps a later tick from clicking again while the dialog
                // closes.
                timer.Stop();
                var row = dialog.Controls.OfType<ZuneButton>().OrderBy(b => b.Left).ToArray();
                seen = string.Join("|", row.Select(b => b.Caption));
                // The rightmost button is pressed, so the result must match the last caption: for
                // AbortRetryIgnore, 'Ignora' must give DialogResult.Ignore.
                row.Last().PerformClick();
            };
            timer.Start();
            DialogResult result = ZuneMessageBox.Show("Messaggio", "Titolo", buttons);
            timer.Dispose();
            Assert.Equal(captions, seen);
            // Only captions that can come last need a key here; 'Sì' and 'Riprova' never do.
            var expected = new Dictionary<string, DialogResult> { { "OK", DialogResult.OK }, { "Annulla", DialogResult.Cancel }, { "No", DialogResult.No }, { "Ignora", DialogResult.Ignore } };
            Assert.Equal(expected[captions.Split('|').Last()], result);
        }

        [Fact]
        public void HoverButtonClicksAndChecks()
        {
            var plain = new ZuneHoverButton { Size = new Size(40, 40), Location = new Point(10, 10) };
            var check = new ZuneHoverButton { Size = new Size(40, 40), Location = new Point(60, 10), IsCheckedButton = true };
            var clicks = new List<ZuneHoverButton>();
            // ItemClick hands over the clicked button, so the list records which button fired.
            plain.ItemClick += clicks.Add;
            check.ItemClick += clicks.Add;
            using (Host(plain, check))
            {
                Click(plain, 20, 20);
                Click(check, 20, 20);
                Assert.True(check.IsChecked);
                Click(check, 20, 20);
                Assert.False(check.IsChecked);
                // The final assertion still holds three clicks, so SetCheckUnnoticed changes the
                // state without raising ItemClick.
                check.SetCheckUnnoticed(true);
                Assert.Equal(new[] { plain, check, check }, clicks);
            }
        }

        [Fact]
        public void MenuPanelClickRaisesItsItemAndSelectsInSelectMode()
        {
            var menu = new ZuneMenuPanel { Location = new Point(0, 0), Size = new Size(600, 40), SelectionMode = ZuneMenuPanel.SelectMode.SelectItem };
            menu.AddItem("primo", 1, 1);
            menu.AddItem("secondo", 2, 2);
            var clicked = new List<int>();
            menu.OnItemClick += (s, item) => clicked.Add(item.Id);
            using (Host(menu))
            {
                var second = menu.ItemFromId(2);
                // Item positions are relative to the panel's Offset, so Offset is added to reach
                // the middle of the second item; y 20 is half the panel's 40 px height.
                Click(menu, menu.Offset + second.Left + second.Width / 2, 20);
                Assert.Equal(new[] { 2 }, clicked);
                // SelectedItemIndex is zero-based, so the second item is index 1.
                Assert.Equal(1, menu.SelectedItemIndex);
                menu.SelectItemByTag(1);
                // SelectItemByTag(1) moves Current to the first item and clears it on the second.
                Assert.Equal(new[] { true, false }, menu.Items.Select(i => i.Current));
                menu.SelectionMode = ZuneMenuPanel.SelectMode.ClickItem;
                // Leaving select mode drops the selection to -1.
                Assert.Equal(-1, menu.SelectedItemIndex);
                // Right-aligned, the last item ends at the edge of the new width.
                menu.ItemsAlignment = ZuneMenuPanel.Alignment.Right;
                menu.Width = 700;
                // The new width minus half the item width is the middle of the last item, and the
                // same id 2 must be reported again.
                Click(menu, menu.Width - second.Width / 2, 20);
                Assert.Equal(new[] { 2, 2 }, clicked);
                menu.Items[0].Dispose();
                // Disposing one item must not dispose the panel that holds it.
                Assert.False(menu.IsDisposed);
            }
        }

        [Fact]
        public void ScrollBarClampsItsValueAndReportsScrolls()
        {
            // With MaxValue 100 and PageSize 20, the highest value the bar keeps is 81 (100 - 20 +
            // 1), as the recorded scrolls show.
            var bar = new ZuneScrollBar { Orientation = ZuneScrollBar.BarOrientation.Vertical, Size = new Size(10, 200), MaxValue = 100, PageSize = 20 };
            var scrolls = new List<int>();
            bar.OnScroll += (s, v) => scrolls.Add(v);
            // Each assignment that changes the value raises OnScroll: 50 first, then 500 clamped
            // to 81, then -5 clamped to 0. Page Down then adds one page (20), and Page Up takes it
            // back to 0.
            bar.Value = 50;
            bar.Value = 500;
            bar.Value = -5;
            using (Host(bar))
            {
                bar.Focus();
                Xdotool("key Next");
                Xdotool("key Prior");
                Assert.Equal(new[] { 50, 81, 0, 20, 0 }, scrolls);
                // The thumb follows the pointer: 50 of 200 px over a range of 100.
                Point p = bar.PointToScreen(new Point(5, 10));
                // The pointer presses at the top of the track and drags 25 px, then 50 px, down;
                // only the final position is checked.
                Xdotool(string.Format("mousemove {0} {1} mousedown 1 mousemove {0} {2} mousemove {0} {3} mouseup 1", p.X, p.Y, p.Y + 25, p.Y + 50));
                Assert.Equal(25, bar.Value);
                // A minimum below the maximum moves the range and the thumb's track with it.
                bar.MinValue = 50;
                // Setting 100, equal to the maximum, is refused, and the minimum stays at 50 as
                // the assertion below shows.
                bar.MinValue = 100;
                bar.Value = 70;
                Assert.Equal(new[] { 50, 70 }, new[] { bar.MinValue, bar.Value });
                bar.Value = 50;
                // With the range now 50 to 100 over the 200 px bar, a 20 px drag adds 20 × 50 /
                // 200 = 5, so 50 becomes 55.
                Xdotool(string.Format("mousemove {0} {1} mousedown 1 mousemove {0} {2} mousemove {0} {3} mouseup 1", p.X, p.Y, p.Y + 10, p.Y + 20));
                Assert.Equal(55, bar.Value);
            }
        }

        [Fact]
        public void ToolBarClicksItsItemsAndSkipsHiddenOnes()
        {
            // There are two blank 32 px images, and ItemIndex picks which one each item draws.
            var images = new ImageList { ImageSize = new Size(32, 32) };
            images.Images.Add(new Bitmap(32, 32));
            images.Images.Add(new Bitmap(32, 32));
            var bar = new ZuneToolBar { Images = images, Size = new Size(200, 50) };
            bar.Items.Add(new ZuneToolBar.ZuneToolBarItem { Id = 1, ItemIndex = 0 });
            bar.Items.Add(new ZuneToolBar.ZuneToolBarItem { Id = 2, ItemIndex = 1 });
            var clicked = new List<int>();
            bar.OnItemClick += (s, item) => clicked.Add(item.Id);
            using (Host(bar))
            {
                // x 50 falls on the second item, id 2.
                Click(bar, 50, 10);
                // Hiding id 1 moves id 2 into the first slot, so x 10 now reports 2. After
                // ShowItem the same point reports 1 again.
                bar.HideItem(1);
                Click(bar, 10, 10);
                bar.ShowItem(1);
                Click(bar, 10, 10);
                Assert.Equal(new[] { 2, 2, 1 }, clicked);
                // x 150 is past both items, so nothing is under the pointer and HoverIndex is -1.
                Click(bar, 150, 10);
                Assert.Equal(-1, bar.HoverIndex);
                // Replacing an entry through the indexer must take effect for hit testing, so the
                // next click reports the new id 3.
                bar.Items[0] = new ZuneToolBar.ZuneToolBarItem { Id = 3, ItemIndex = 0 };
                Click(bar, 10, 10);
                Assert.Equal(new[] { 2, 2, 1, 3 }, clicked);
            }
        }

        [Fact]
        public void ProgressBarFillsItsShareAndClampsTheValue()
        {
            var bar = new ZuneProgressBar { Size = new Size(102, 12), BarColor = Color.Red, BackBarColor = Color.Blue };
            // With MaximumValue left unset, the value is clamped to 100.
            bar.Value = 500;
            Assert.Equal(100, bar.Value);
            bar.Value = 40;
            using (var shot = new Bitmap(102, 12))
            {
                bar.DrawToBitmap(shot, new Rectangle(0, 0, 102, 12));
                // At 40 the fill covers about the first 40 % of the 102 px bar, so x 30 is inside
                // the red fill and x 60 is on the blue background.
                Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(30, 6).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(60, 6).ToArgb());
                // The share is counted from the minimum: 70 of 20 to 120 is half.
                bar.MinimumValue = 20;
                bar.MaximumValue = 120;
                bar.Value = 70;
                bar.DrawToBitmap(shot, new Rectangle(0, 0, 102, 12));
                // Half of 102 px is 51, so x 48 lies just inside the fill and x 56 just past it.
                Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(48, 6).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(56, 6).ToArgb());
            }
        }

        [Fact]
        public void WorkingBarRepaintsOnlyWhileWorking()
        {
            // Both colours are red, so every pixel of the bar is red whatever frame the animation
            // is on.
            var bar = new ZuneWorkingBar { BarBackColor = Color.Red, BarForeColor = Color.Red, Size = new Size(200, 5) };
            int repaints = 0;
            // Invalidated counts repaint requests; Working is never set before this point, yet
            // repaints must happen, so the animation runs from the start.
            bar.Invalidated += (s, e) => repaints++;
            using (Host(bar))
            {
                Wait(300);
                Assert.True(repaints > 2);
                using (var shot = new Bitmap(200, 5))
                {
                    bar.DrawToBitmap(shot, new Rectangle(0, 0, 200, 5));
                    Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(100, 2).ToArgb());
                }
                // The 100 ms pause lets any tick already pending run before the count is taken;
                // after that the count must not change.
                bar.Working = false;
                Wait(100);
                int stopped = repaints;
                Wait(300);
                Assert.Equal(stopped, repaints);
            }
        }

        [Fact]
        public void FadingEffectFadesToNothing()
        {
            var panel = new Panel { Size = new Size(100, 100), BackColor = Color.White };
            using (Host(panel))
            using (var fading = new ZuneFadingInEffect(panel, 255))
            {
                // The value starts at the amount given to the constructor and must reach 0 within
                // 800 ms.
                Assert.Equal(255, fading.FadingFormAnimation);
                Wait(800);
                Assert.Equal(0, fading.FadingFormAnimation);
            }
        }

        [Fact]
        public void TabControlHeaderClickShowsItsPage()
        {
            var tabs = new ZuneTabControl { Dock = DockStyle.Fill };
            var first = new ZuneTabPage { Caption = "uno" };
            var second = new ZuneTabPage { Caption = "due" };
            tabs.Items.Add(first);
            tabs.Items.Add(second);
            var events = new List<string>();
            tabs.OnTabPageChanging += (s, i, page) => events.Add("-" + page.Caption);
            tabs.OnTabPageChanged += (s, i, page) => events.Add("+" + page.Caption);
            using (Host(tabs))
            {
                // Find with true also searches nested controls, so the header panel is located by
                // its name wherever it sits.
                var header = (ZuneMenuPanel)tabs.Controls.Find("tabPagesHeader", true).Single();
                // Id 1 is the label of the second page, as the selection below confirms.
                var label = header.ItemFromId(1);
                Click(header, header.Offset + label.Left + label.Width / 2, 15);
                Assert.Same(second, tabs.SelectedPage);
                Assert.True(second.Visible);
                Assert.False(first.Visible);
                // OnTabPageChanging reports the page being left, and OnTabPageChanged reports the
                // page now shown.
                Assert.Equal(new[] { "-uno", "+due" }, events);
                // DrawToBitmap raises Paint, which shows the control still paints after the
                // switch.
                tabs.Paint += (s, e) => events.Add("paint");
                using (var shot = new Bitmap(tabs.Width, tabs.Height))
                    tabs.DrawToBitmap(shot, new Rectangle(Point.Empty, tabs.Size));
                Assert.Contains("paint", events);
            }
        }

        [Fact]
        public void SettingsControlListClickShowsItsPage()
        {
            var settings = new ZuneSettingsControl { Dock = DockStyle.Fill };
            var first = new ZuneSettingPage { Caption = "Generale" };
            var second = new ZuneSettingPage { Caption = "Licenza" };
            settings.Items.Add(first);
            settings.Items.Add(second);
            var events = new List<string>();
            settings.OnSettingPageChanging += (s, i, page) => events.Add("-" + page.Caption);
            settings.OnSettingPageChanged += (s, i, page) => events.Add("+" + page.Caption);
            using (Host(settings))
            {
                // The inner list box is located by its control name.
                var list = settings.Controls.Find("zuneSettingListBox1", true).Single();
                // y 27 lands on the second row of the list; y 9 later lands on the first.
                Click(list, 40, 27);
                Assert.Same(second, settings.SelectedPage);
                Assert.True(second.Visible);
                Assert.Equal(new[] { "-Generale", "+Licenza" }, events);
                // Pages replaced or removed through Items change the list and the panel too.
                var third = new ZuneSettingPage { Caption = "Nuova" };
                settings.Items[0] = third;
                settings.Items.Remove(second);
                // After the replace and the remove, the list holds only third, now on the first
                // row.
                Assert.Equal(new[] { third }, ((ZuneSettingListBox)list).Items);
                Assert.Null(second.Parent);
                Click(list, 40, 9);
                Assert.Same(third, settings.SelectedPage);
                Assert.True(third.Visible);
            }
        }

        [Fact]
        public void FormOptionsButtonAndSearchPromptRaiseTheirEvents()
        {
            using (var form = new ZuneForm { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(400, 300), OptionsButton = true, EnableSearchBox = true })
            {
                int options = 0;
                string search = null;
                form.OptionsClick += () => options++;
                form.SearchText += (s, text) => search = text;
                form.Show();
                Wait(300);
                // This clicks the options button by its place in the title area, 88 px in from the
                // form's right edge.
                Point p = form.PointToScreen(new Point(form.Width - 88, 14));
                Xdotool(string.Format("mousemove {0} {1} click 1", p.X, p.Y));
                Assert.Equal(1, options);

                // The shell waits 1.5 s before typing 'bc' and Return, which is longer than the
                // 500 ms wait below. So 'abc' can only be seen if the prompt opened by 'a' holds
                // the test thread until that background input arrives.
                Process.Start(new ProcessStartInfo("sh", "-c \"sleep 1.5; xdotool type bc; xdotool key Return\"") { UseShellExecute = false });
                Xdotool("type a");
                Wait(500);
                // The search text is the first key followed by the keys typed into the prompt.
                Assert.Equal("abc", search);

                // With the search box off, KeyPreview left on by another control opens no prompt.
                form.EnableSearchBox = false;
                form.KeyPreview = true;
                var box = new TextBox { Location = new Point(20, 100) };
                form.Controls.Add(box);
                int prompts = 0;
                var timer = new Timer { Interval = 200 };
                // ToList copies OpenForms before any prompt is closed, since closing a form
                // changes that collection while it is being enumerated.
                timer.Tick += delegate { foreach (var prompt in Application.OpenForms.OfType<ZuneOSDSearch>().ToList()) { prompts++; prompt.Close(); } };
                timer.Start();
                box.Focus();
                Xdotool("type x");
                timer.Dispose();
                Assert.Equal(0, prompts);
                // The key must reach the text box rather than be taken by the form.
                Assert.Equal("x", box.Text);
            }
        }

        [Fact]
        public void LoginBoxFlipsToTheNewPicture()
        {
            // Makes a 36 px bitmap filled with a single colour.
            Func<Color, Bitmap> card = color => { var b = new Bitmap(36, 36); using (var g = Graphics.FromImage(b)) g.Clear(color); return b; };
            var box = new ZuneLoginBox { Size = new Size(36, 36), CurrentImage = card(Color.Red) };
            using (Host(box))
            {
                // The 1.5 s wait lets the first picture finish appearing before it is changed.
                Wait(1500);
                box.CurrentImage = card(Color.Blue);
                // 150 ms in, the flip is under way: the middle row must still hold some red from
                // the old picture and also some other colour.
                Wait(150);
                Func<Bitmap> shot = () => { var b = new Bitmap(36, 36); box.DrawToBitmap(b, new Rectangle(0, 0, 36, 36)); return b; };
                using (Bitmap middle = shot())
                {
                    var colours = Enumerable.Range(0, 36).Select(x => middle.GetPixel(x, 18).ToArgb()).ToList();
                    Assert.Contains(Color.Red.ToArgb(), colours);
                    Assert.Contains(colours, c => c != Color.Red.ToArgb());
                }
                // After another 1.5 s the flip is over and the centre shows only the new picture.
                Wait(1500);
                using (Bitmap end = shot())
                    Assert.Equal(Color.Blue.ToArgb(), end.GetPixel(18, 18).ToArgb());
            }
        }

        [Fact]
        public void ListBoxShowsASortedViewAndReportsClicksAndCopies()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("name");
            // Rows go in unsorted, and SortField orders the view as Anna, Bruno, Carla.
            foreach (var name in new[] { "Carla", "Anna", "Bruno" }) table.Rows.Add(name);
            // The 100 ms DelayClickInterval is longer than the 80 ms gap between the two clicks of
            // the double-click below.
            var list = new ZuneListBox { Size = new Size(300, 300), ItemHeight = 40, DelayClickInterval = 100, AllowMultiSelection = true, SortField = "name" };
            var events = new List<string>();
            list.ItemClick += (s, i) => events.Add("click " + i);
            list.ItemDoubleClick += (s, i) => events.Add("double " + i);
            list.ClipboardCopyTo += (s, i) => events.Add("copy " + i);
            using (Host(list))
            {
                list.DataSource = table.DefaultView;
                // With 40 px rows, y 60 is row 1, which is Bruno.
                Click(list, 50, 60);
                Assert.Equal("Bruno", ((System.Data.DataRowView)list.SelectedItem)["name"]);
                // Holding Ctrl while clicking at y 100 adds row 2 to the selection.
                ClickWith("ctrl", string.Format("mousemove {0} {1}", list.PointToScreen(Point.Empty).X + 50, list.PointToScreen(Point.Empty).Y + 100));
                Assert.Equal(new[] { 1, 2 }, list.SelectedItems.OrderBy(i => i));
                Xdotool("keydown ctrl");
                // Ctrl+C raises ClipboardCopyTo for row 2, the last row clicked.
                Xdotool("key c");
                Xdotool("keyup ctrl");
                Point p = list.PointToScreen(new Point(50, 20));
                // Two clicks 80 ms apart at y 20 make a double-click on row 0.
                Xdotool(string.Format("mousemove {0} {1} click --repeat 2 --delay 80 1", p.X, p.Y));
                // The view's current row (0) is selected when the source is set.
                Assert.Equal(new[] { "click 0", "click 1", "click 2", "copy 2" }, events.Take(4));
                // The double-click on row 0 only has to appear somewhere after the first four
                // events.
                Assert.Contains("double 0", events);
                // Page Down goes to the last row that the new row height leaves in view.
                list.ItemHeight = 150;
                list.SelectedIndex = 0;
                Xdotool("key Next");
                Assert.Equal(1, list.SelectedIndex);
            }
        }

        [Fact]
        public void ArrowsListBoxSelectsByClickAndKeys()
        {
            var list = new ZuneArrowsListBox { Size = new Size(200, 200) };
            foreach (var caption in new[] { "uno", "due", "tre" }) list.Items.Add(new ZuneArrowsListBox.Item(caption));
            var events = new List<string>();
            list.SelectedItemChanged += (s, item) => events.Add(item.Caption);
            list.SelectedItemIndexChanged += (s, i) => events.Add(i.ToString());
            using (Host(list))
            {
                // y 27 hits the second item. Each change raises the caption event first and then
                // the index event.
                Click(list, 50, 27);
                Xdotool("key Down");
                // The second Down, pressed on the last item, raises nothing, so the six entries
                // hold only three changes.
                Xdotool("key Down");
                Xdotool("key Home");
                Assert.Equal(new[] { "due", "1", "tre", "2", "uno", "0" }, events);
                // Clear takes the bar and the selection away, and the next first item slides in again.
                var bar = list.Controls.OfType<ZuneScrollBar>().Single();
                // Fifteen items make the scroll bar appear.
                for (int i = 0; i < 12; i++) list.Items.Add(new ZuneArrowsListBox.Item("altro"));
                Assert.True(bar.Visible);
                list.Items.Clear();
                Assert.Equal(new[] { false.ToString(), "-1" }, new[] { bar.Visible.ToString(), list.SelectedItemIndex.ToString() });
                // Offset is set to 0 first, so the assertion can show that the add moves it to
                // MaxOffset.
                list.Offset = 0;
                list.Items.Add(new ZuneArrowsListBox.Item("quattro"));
                Assert.Equal(list.MaxOffset, list.Offset);
            }
        }

        [Fact]
        public void FolderBrowserListsSubfoldersAndReportsTheChosenOne()
        {
            string folder = MapTests.NewFolder();
            // alfa gets a subfolder and beta gets none, so only selecting alfa adds a second path.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "alfa", "interna"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "beta"));
            var browser = new ZuneFolderBrowser { Size = new Size(300, 300) };
            var chosen = new List<string>();
            string[] withSubfolders = null;
            browser.FolderSelectionChanged += (s, f) => chosen.Add(f);
            browser.FoldersSelectionChanged += (s, f) => withSubfolders = f;
            using (Host(browser))
            {
                // Adding the root raises FolderSelectionChanged with its path, which becomes the
                // first entry in chosen.
                browser.AddFolder(folder, true);
                browser.AddHtmlFolder("http://127.0.0.1/foto/2024/");
                var root = browser.SelectedFolder;
                // Only direct subfolders are listed; interna stays under alfa.
                Assert.Equal(new[] { "alfa", "beta" }, root.Items.Select(i => i.Display).OrderBy(n => n));
                var alfa = root.Items.Single(i => i.Display == "alfa");
                Wait(300);
                Click(browser, alfa.Rect.X + 40, alfa.Rect.Y + 10);
                Assert.Same(alfa, browser.SelectedFolder);
                Assert.Equal(new[] { folder, alfa.Folder }, chosen);
                // FoldersSelectionChanged hands over the chosen folder followed by its subfolders.
                Assert.Equal(new[] { alfa.Folder, System.IO.Path.Combine(alfa.Folder, "interna") }, withSubfolders);
                // Four rows where three fit: the wheel scrolls one row, bringing the web folder under the pointer.
                browser.Height = 20 + 3 * 20 + 10;
                Point beta = browser.PointToScreen(new Point(60, 70));
                // This turns the wheel down (button 5) at y 70 and then left-clicks at the same
                // point, which the one-row scroll has moved onto the web folder.
                Xdotool(string.Format("mousemove {0} {1} click 5", beta.X, beta.Y));
                Click(browser, 60, 70);
                Assert.True(browser.SelectedFolder.HtmlFolder);
            }
        }

        [Fact]
        public void TabbedListBoxFormatsAndCustomisesCellsAndReportsClicks()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("name");
            table.Columns.Add("price", typeof(double));
            table.Columns.Add("web");
            table.Rows.Add("Anna", 1234.5, "http://127.0.0.1/anna");
            table.Rows.Add("Bruno", 0.0, "");
            var list = new ZuneTabbedListBox { Size = new Size(400, 200) };
            // With fixed widths of 100 and 100, the first two column separators fall near x 100
            // and x 200, where the double-clicks below aim.
            list.Columns.Add(new ZuneTabbedListBox.Column(list, "N") { FieldName = "name", FixedWidth = 100 });
            list.Columns.Add(new ZuneTabbedListBox.Column(list, "P") { FieldName = "price", FixedWidth = 100, DisplayFormat = "{0:0.00}" });
            list.Columns.Add(new ZuneTabbedListBox.Column(list, "W") { FieldName = "web", FixedWidth = 150, CellKind = ZuneTabbedListBox.Column.CellKindEnum.WebLink });
            var events = new List<string>();
            list.ItemClick += (s, i) => events.Add("click " + i);
            list.ItemCellDoubleClick += (s, i, c, column) => events.Add(string.Format("cell {0} {1} {2}", i, c, column.Caption));
            // Only Bruno's row gets red text.
            list.CustomizeRowAppearance += (s, arg) => { if ((string)arg.Row["name"] == "Bruno") arg.TextColor = Color.Red; };
            using (Host(list))
            {
                list.DataSource = table;
                Wait(300);
                // Takes a fresh snapshot and looks for a strong red in the name column (x 5 to 99)
                // over a 21 px band starting at top. Row 0 is probed from y 21 and row 1 from y
                // 42.
                Func<int, bool> redInRow = top => { using (var b = new Bitmap(400, 200)) { list.DrawToBitmap(b, new Rectangle(0, 0, 400, 200)); return Enumerable.Range(5, 95).Any(x => Enumerable.Range(top, 21).Any(y => { Color c = b.GetPixel(x, y); return c.R > 180 && c.G < 90 && c.B < 90; })); } };
                Assert.False(redInRow(21));
                Assert.True(redInRow(42));
                // Marking row 1's cells as handled stops their default drawing, so Bruno's red
                // text disappears.
                list.OwnerDrawItemCell += (s, arg) => arg.Handled = arg.Index == 1;
                list.Invalidate();
                Assert.False(redInRow(42));
                // y 50 is on row 1, which gives 'click 1'.
                Click(list, 50, 50);
                Point cell = list.PointToScreen(new Point(150, 30));
                // A double-click at x 150 on row 0 hits the price column. It gives a click for row
                // 0 and then a cell event for row 0, column 1, caption P.
                Xdotool(string.Format("mousemove {0} {1} click --repeat 2 --delay 80 1", cell.X, cell.Y));
                Wait(600);
                Assert.Equal(new[] { "click 1", "click 0", "cell 0 1 P" }, events);
                // x 250 is in the web column: Anna's link shows the hand cursor, and Bruno's empty
                // link leaves the default cursor.
                Click(list, 250, 30);
                Assert.Same(Cursors.Hand, list.Cursor);
                Click(list, 250, 50);
                Assert.Same(Cursors.Default, list.Cursor);
                // A double-click on the price column's separator fits it to the widest formatted value.
                Point separator = list.PointToScreen(new Point(202, 10));
                Xdotool(string.Format("mousemove {0} {1} click --repeat 2 --delay 80 1", separator.X, separator.Y));
                Wait(600);
                using (Graphics g = list.CreateGraphics())
                {
                    // The expected width is the measured width of '1234.50' in the list's font,
                    // plus 4.
                    Assert.Equal((int)g.MeasureString(string.Format("{0:0.00}", 1234.5), list.ListBoxFont).Width + 4, list.Columns[1].FixedWidth);
                    // Returning null keeps the normal text in every column but N.
                    list.CustomCellText += (s, arg) => arg.Text = arg.Column.Caption == "N" ? "una cella molto lunga" : null;
                    list.Invalidate();
                    Wait(300);
                    separator = list.PointToScreen(new Point(102, 10));
                    Xdotool(string.Format("mousemove {0} {1} click --repeat 2 --delay 80 1", separator.X, separator.Y));
                    Wait(600);
                    // The first column is fitted to the replaced text, and its expected width is
                    // 10 px more than the price column's formula would give.
                    Assert.Equal((int)g.MeasureString("una cella molto lunga", list.ListBoxFont).Width + 4 + 10, list.Columns[0].FixedWidth);
                }
                // Page Up and Page Down stop at the first and the last row.
                Xdotool("key Prior");
                Assert.Equal(0, list.SelectedIndex);
                Xdotool("key Next");
                Assert.Equal(1, list.SelectedIndex);
            }
        }

        /// <summary>
        /// Builds the control shared by both group tests. It has a link group made from a list of
        /// strings and a check-box group made from a table keyed by id that shows the name column.
        /// </summary>
        private static ZuneGroupListControl GroupList()
        {
            var options = new System.Data.DataTable();
            options.Columns.Add("id", typeof(int));
            options.Columns.Add("name");
            options.Rows.Add(7, "alfa");
            options.Rows.Add(9, "beta");
            var list = new ZuneGroupListControl { Size = new Size(300, 300) };
            // Rows: 0 header, 1 spacer, 2-3 links, 4 spacer, 5 header, 6 spacer, 7-8 check boxes, 9 spacer.
            list.AddGroup("Collegamenti", new List<string> { "uno", "due" }, null, ZuneGroupListControl.GroupItemKinds.PlainLink);
            list.AddGroup("Opzioni", options, "id", ZuneGroupListControl.GroupItemKinds.CheckBox, 1, "name");
            return list;
        }

        [Fact]
        public void GroupListReportsLinksGroupNamesAndCheckBoxes()
        {
            var list = GroupList();
            var events = new List<string>();
            list.ItemClick += (s, arg) => events.Add(string.Format("click {0} {1} {2} {3}", arg.Group.GroupName, arg.Index, arg.Item is System.Data.DataRow ? ((System.Data.DataRow)arg.Item)["name"] : arg.Item, arg.PrimaryKey));
            list.ItemCheckbox += (s, arg) => events.Add(string.Format("check {0} {1} {2}", ((System.Data.DataRow)arg.Item)["name"], arg.Checked, arg.PrimaryKey));
            using (Host(list))
            {
                // Rows are 18 px high, so n × 18 + 9 is the middle of row n. Row 3 is the link
                // 'due' at index 1, and a list of strings has no key, which is reported as 0.
                Click(list, 10, 3 * 18 + 9);
                // Row 5 is the Opzioni header: it gives index -1 and no item, which formats as an
                // empty field.
                Click(list, 40, 5 * 18 + 9);
                // x 5 hits alfa's box, giving state 1 and key 7 from the id column.
                Click(list, 5, 7 * 18 + 9);
                // x 40 is past the box, so beta's row is reported as a click, not a check.
                Click(list, 40, 8 * 18 + 9);
                // The box cycles from the row's own state, which a resize keeps.
                Click(list, 5, 7 * 18 + 9);
                list.Height += 18;
                Wait(300);
                // After the resize the same point is still on alfa's box, and its states run 1,
                // then 2, then back to 0.
                Click(list, 5, 7 * 18 + 9);
                Assert.Equal(new[] { "click Collegamenti 1 due 0", "click Opzioni -1  0", "check alfa 1 7", "click Opzioni 1 beta 9", "check alfa 2 7", "check alfa 0 7" }, events);
            }
        }

        [Fact]
        public void GroupListReportsTheLastCheckBoxStatesOnceAfterTheDelay()
        {
            var list = GroupList();
            var events = new List<string>();
            // Each entry holds the row's index in its group, then its key and its state.
            list.ItemDelayedCheckbox += (s, arg) => events.Add(string.Format("{0} {1} {2}", arg.Index, arg.PrimaryKey, arg.Checked));
            using (Host(list))
            {
                Click(list, 5, 7 * 18 + 9);
                Click(list, 5, 7 * 18 + 9);
                Click(list, 5, 8 * 18 + 9);
                // Nothing is reported right away.
                Assert.Empty(events);
                Wait(3000);
                // There is one event per changed row, with its final state: alfa, clicked twice,
                // ends at 2 and beta at 1.
                Assert.Equal(new[] { "0 7 2", "1 9 1" }, events);
            }
        }

        /// <summary>
        /// Writes a solid-colour JPEG of the given size, creating the folder first, and returns its
        /// path.
        /// </summary>
        private static string Picture(string file, Color color, int width, int height)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var b = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(b)) g.Clear(color);
                b.Save(file, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            return file;
        }

        /// <summary>
        /// JPEG compression shifts colours slightly, so the three channel differences may add up to
        /// at most 59.
        /// </summary>
        private static bool Near(Color seen, Color expected)
        {
            return Math.Abs(seen.R - expected.R) + Math.Abs(seen.G - expected.G) + Math.Abs(seen.B - expected.B) < 60;
        }

        [Fact]
        public void ImageSliderLoadsAFolderThroughItsThumbnailCacheAndActsOnTheSelectedPicture()
        {
            string folder = Path.Combine(MapTests.NewFolder(), "foto");
            string fresh = Picture(Path.Combine(folder, "a.jpg"), Color.Red, 400, 300);
            string cached = Picture(Path.Combine(folder, "b.jpg"), Color.Red, 400, 300);
            // The cache folder is named as the control names it, after the thumbnail size.
            Func<string, string> cacheOf = file => Path.GetDirectoryName(file) + "\\180x180\\" + Path.GetFileName(file);
            // b's thumbnail is made in advance as a lime 100 × 50 image, unlike the red original,
            // so its use can be told apart.
            Picture(cacheOf(cached), Color.Lime, 100, 50);
            var slider = new ZuneImageSlider { Size = new Size(500, 300), CreateThumbnails = true };
            var events = new List<string>();
            slider.DoubleClickImage += (s, item) => events.Add("double " + item.Description);
            slider.RemoveImageRequest += (s, item) => { events.Add("remove " + item.Description); slider.RemoveImage(item); };
            using (Host(slider))
            {
                // Loading runs in the background, and WaitFor polls until both items are present
                // with Status 1.
                slider.LoadFromFolderAsynch(folder);
                VizierJobsTests.WaitFor(() => slider.Items.Count == 2 && slider.Items.All(i => i.Status == 1));
                var a = slider.Items.Single(i => i.Description == "a.jpg");
                var b = slider.Items.Single(i => i.Description == "b.jpg");
                // a had no cached thumbnail, so 400 × 300 is scaled to fit 180 as 180 × 135 (300 ×
                // 180 / 400), and the new thumbnail is written to the cache.
                Assert.Equal(new Size(180, 135), a.ImageSize);
                Assert.True(File.Exists(cacheOf(fresh)));
                // b's size and colour both come from the cached thumbnail.
                Assert.Equal(new Size(100, 50), b.ImageSize);
                Assert.True(Near(b.Image.GetPixel(50, 25), Color.Lime));
                // Items are 210 px apart, and +90 aims inside the item.
                int ax = slider.Items.IndexOf(a) * 210 + 90;
                Point p = slider.PointToScreen(new Point(ax, 90));
                Xdotool(string.Format("mousemove {0} {1} click --repeat 2 --delay 80 1", p.X, p.Y));
                Wait(600);
                // Mono's clipboard tells an image from text, but gives no image back.
                Clipboard.SetText("testo");
                Xdotool("keydown ctrl");
                Xdotool("key c");
                Xdotool("keyup ctrl");
                Assert.True(Clipboard.ContainsImage());
                // Delete raises RemoveImageRequest for the selected item, and the handler removes
                // it, which leaves only b.
                Xdotool("key Delete");
                Assert.Equal(new[] { "double a.jpg", "remove a.jpg" }, events);
                Assert.Equal(new[] { b }, slider.Items);
            }
        }

        [Fact]
        public void ImageSliderWrapsRowsAtTheColumnsItsClicksCountAndScrollsToTheLastRow()
        {
            var slider = new ZuneImageSlider { Size = new Size(600, 500) };
            var doubled = new List<string>();
            slider.DoubleClickImage += (s, item) => doubled.Add(item.Tooltip);
            for (int i = 0; i < 20; i++)
            {
                var picture = new Bitmap(180, 135);
                using (var g = Graphics.FromImage(picture)) g.Clear(Color.Lime);
                // Each picture has an empty description and its index as tooltip, so the
                // double-clicked item is named by its number.
                slider.Items.Add(picture, "", i.ToString());
            }
            using (Host(slider))
            {
                slider.Height = 501;
                Wait(300);
                using (var shown = new Bitmap(600, 501))
                {
                    slider.DrawToBitmap(shown, new Rectangle(0, 0, 600, 501));
                    // Two columns fit beside the bar, so the third picture starts the second row;
                    // pictures without a file time show no date.
                    Assert.False(Near(shown.GetPixel(510, slider.Padding.Top + 90), Color.Lime));
                    // The first picture of the second row starts 245 px below the first row.
                    Assert.True(Near(shown.GetPixel(slider.Padding.Left + 90, slider.Padding.Top + 245 + 90), Color.Lime));
                    // Every pixel of the 180 × 30 band below the first picture must have red above
                    // 200.
                    Assert.True(Enumerable.Range(slider.Padding.Left, 180).All(x => Enumerable.Range(slider.Padding.Top + 190, 30).All(y => shown.GetPixel(x, y).R > 200)));
                }
                // Both the wheel and Page Down on the bar scroll far enough to show the last picture there.
                Point last = slider.PointToScreen(new Point(slider.Padding.Left + 300, 300));
                // Gives 25 wheel-down steps at x Left + 300, in the second column, where picture
                // 19, the last of 20 laid out in two columns, must end up.
                Xdotool(string.Format("mousemove {0} {1} click --repeat 25 --delay 30 5", last.X, last.Y));
                Xdotool("click --repeat 2 --delay 80 1");
                Wait(600);
                // After the wheel goes back up, eight Page Downs on the visible bar must reach the
                // same place.
                Xdotool("click --repeat 25 --delay 30 4");
                slider.Controls.OfType<ZuneScrollBar>().Single(b => b.Visible).Focus();
                Xdotool("key --repeat 8 --delay 50 Next");
                Xdotool("click --repeat 2 --delay 80 1");
                Wait(600);
                Assert.Equal(new[] { "19", "19" }, doubled);
            }
        }

        [Fact]
        public void ImageSliderLoadsAListOfFilesAndAWebListing()
        {
            string folder = MapTests.NewFolder();
            string file = Picture(Path.Combine(folder, "c.jpg"), Color.Blue, 400, 300);
            var listed = new ZuneImageSlider { Size = new Size(500, 300) };
            using (Host(listed))
            {
                // Entries are path, tooltip, description and tag separated by tabs. A missing file
                // that has text still becomes an item; one given only as a path is left out.
                listed.LoadFromFolderAsynch(new List<string> { file + "\tsuggerimento\tdescrizione\tetichetta", Path.Combine(folder, "mancante.jpg") + "\tsolo testo", Path.Combine(folder, "assente.jpg") });
                VizierJobsTests.WaitFor(() => listed.Items.Count == 2 && listed.Items.All(i => i.Status == 1));
                Assert.Equal(new[] { "descrizione|suggerimento|etichetta", "|solo testo|" }, listed.Items.Select(i => i.Description + "|" + i.Tooltip + "|" + i.Tag));
                // Without the cache the picture is scaled to fit the item; a missing file shows its tooltip.
                Assert.Equal(new[] { new Size(180, 135), new Size(80, 80) }, listed.Items.Select(i => i.ImageSize));
            }

            // Binding to port 0 gets a free port from the system, and the listener is stopped so
            // HttpListener can take that port.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The listing links two pictures and a text file, and only a.jpg has a thumbnail under
            // 180x180.
            var pages = new Dictionary<string, byte[]>
            {
                { "/foto/", System.Text.Encoding.UTF8.GetBytes("<html>\n<a href=\"a.jpg\">a.jpg</a>\n<a href=\"b.jpg\">b.jpg</a>\n<a href=\"note.txt\">note.txt</a>\n</html>") },
                { "/foto/180x180/a.jpg", File.ReadAllBytes(Picture(Path.Combine(folder, "small.jpg"), Color.Lime, 90, 60)) },
                { "/foto/b.jpg", File.ReadAllBytes(Picture(Path.Combine(folder, "big.jpg"), Color.Red, 400, 300)) },
            };
            var http = new System.Net.HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            new System.Threading.Thread(() =>
            {
                while (http.IsListening)
                {
                    // Exceptions are swallowed because GetContext throws once Stop is called; the
                    // loop then ends because IsListening is false.
                    try
                    {
                        var context = http.GetContext();
                        byte[] body;
                        // Known paths answer 200 with their bytes; anything else answers 404 with
                        // an empty body.
                        context.Response.StatusCode = pages.TryGetValue(context.Request.Url.AbsolutePath, out body) ? 200 : 404;
                        if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            var proxy = System.Net.WebRequest.DefaultWebProxy;
            System.Net.WebRequest.DefaultWebProxy = null;
            var web = new ZuneImageSlider { Size = new Size(500, 300) };
            try
            {
                using (Host(web))
                {
                    web.LoadFromFolderAsynch("http://127.0.0.1:" + port + "/foto/");
                    VizierJobsTests.WaitFor(() => web.Items.Count == 2 && web.Items.All(i => i.Status == 1));
                    // note.txt is not a picture and gives no item.
                    Assert.Equal(new[] { "a.jpg", "b.jpg" }, web.Items.Select(i => i.Description));
                    // a.jpg comes from the thumbnail folder on the server, b.jpg (none there) in full.
                    Assert.Equal(new[] { new Size(90, 60), new Size(400, 300) }, web.Items.Select(i => i.ImageSize));
                }
            }
            finally
            {
                System.Net.WebRequest.DefaultWebProxy = proxy;
                http.Stop();
            }
        }
    }
}
