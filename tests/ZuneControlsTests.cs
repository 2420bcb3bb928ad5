using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZuneFramework.Forms;
using static Tests.ZuneImagesGroupSliderTests;

namespace Tests
{
    public class ZuneControlsTests
    {
        private static Form Host(params Control[] controls)
        {
            var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(600, 400), FormBorderStyle = FormBorderStyle.None };
            form.Controls.AddRange(controls);
            form.Show();
            Wait(300);
            return form;
        }

        private static void Click(Control c, int x, int y, int button = 1)
        {
            Point p = c.PointToScreen(new Point(x, y));
            Xdotool(string.Format("mousemove {0} {1} click {2}", p.X, p.Y, button));
            // Apart by more than the double-click time, so each click counts alone.
            Wait(600);
        }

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
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<ZuneForm>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                timer.Stop();
                var row = dialog.Controls.OfType<ZuneButton>().OrderBy(b => b.Left).ToArray();
                seen = string.Join("|", row.Select(b => b.Caption));
                row.Last().PerformClick();
            };
            timer.Start();
            DialogResult result = ZuneMessageBox.Show("Messaggio", "Titolo", buttons);
            timer.Dispose();
            Assert.Equal(captions, seen);
            var expected = new Dictionary<string, DialogResult> { { "OK", DialogResult.OK }, { "Annulla", DialogResult.Cancel }, { "No", DialogResult.No }, { "Ignora", DialogResult.Ignore } };
            Assert.Equal(expected[captions.Split('|').Last()], result);
        }

        [Fact]
        public void HoverButtonClicksAndChecks()
        {
            var plain = new ZuneHoverButton { Size = new Size(40, 40), Location = new Point(10, 10) };
            var check = new ZuneHoverButton { Size = new Size(40, 40), Location = new Point(60, 10), IsCheckedButton = true };
            var clicks = new List<ZuneHoverButton>();
            plain.ItemClick += clicks.Add;
            check.ItemClick += clicks.Add;
            using (Host(plain, check))
            {
                Click(plain, 20, 20);
                Click(check, 20, 20);
                Assert.True(check.IsChecked);
                Click(check, 20, 20);
                Assert.False(check.IsChecked);
                check.SetCheckUnnoticed(true);
                Assert.Equal(new[] { plain, check, check }, clicks);
            }
        }

        [Fact]
        public void MenuPanelClickRaisesItsItemAndSelectsInSelectMode()
        {
            var menu = new ZuneMenuPanel { Location = new Point(0, 0), Size = new Size(600, 40), SelectionMode = ZuneMenuPanel.SelectMode.SelectItem };
            menu.AddItem("primo", null, 1);
            menu.AddItem("secondo", null, 2);
            var clicked = new List<int>();
            menu.OnItemClick += (s, item) => clicked.Add(item.Id);
            using (Host(menu))
            {
                var second = menu.ItemFromId(2);
                Click(menu, menu.Offset + second.Left + second.Width / 2, 20);
                Assert.Equal(new[] { 2 }, clicked);
                Assert.Equal(1, menu.SelectedItemIndex);
                menu.SelectionMode = ZuneMenuPanel.SelectMode.ClickItem;
                Assert.Equal(-1, menu.SelectedItemIndex);
            }
        }

        [Fact]
        public void ScrollBarClampsItsValueAndReportsScrolls()
        {
            var bar = new ZuneScrollBar { Orientation = ZuneScrollBar.BarOrientation.Vertical, Size = new Size(10, 200), MaxValue = 100, PageSize = 20 };
            var scrolls = new List<int>();
            bar.OnScroll += (s, v) => scrolls.Add(v);
            bar.Value = 50;
            bar.Value = 500;
            bar.Value = -5;
            Assert.Equal(new[] { 50, 81, 0 }, scrolls);
        }
    }
}
