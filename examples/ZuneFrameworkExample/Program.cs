using System;
using System.Drawing;
using System.Windows.Forms;
using ZuneFramework.Forms;

namespace ZuneFrameworkExample
{
    // Opens a ZuneForm that hosts the library's controls with a few items each, so they can be
    // seen and used.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var form = new ZuneForm { Text = "ZuneFramework", Size = new Size(900, 640), StartPosition = FormStartPosition.CenterScreen, OptionsButton = true, EnableSearchBox = true };
            var status = new Label { Location = new Point(40, 600), Size = new Size(800, 20) };
            form.OptionsClick += () => status.Text = "opzioni";
            form.SearchText += (s, text) => status.Text = "cerca: " + text;

            var menu = new ZuneMenuPanel { Location = new Point(40, 90), Size = new Size(600, 40), SelectionMode = ZuneMenuPanel.SelectMode.SelectItem };
            menu.AddItem("prima", null, 1);
            menu.AddItem("seconda", null, 2);
            menu.AddItem("terza", null, 3);
            menu.OnItemClick += (s, item) => status.Text = "menu: " + item.Caption;

            var button = new ZuneButton { Caption = "MESSAGGIO", Location = new Point(40, 140), Size = new Size(100, 23) };
            button.Click += (s, e) => status.Text = "risposta: " + ZuneMessageBox.Show(form, "Un messaggio di prova.", "ZuneMessageBox", MessageBoxButtons.YesNoCancel);

            var hover = new ZuneHoverButton { Location = new Point(160, 135), Size = new Size(32, 32), IsCheckedButton = true, ToolTip = "alterna" };
            hover.ItemClick += s => status.Text = "hover button: " + hover.IsChecked;

            var images = new ImageList { ImageSize = new Size(32, 32) };
            foreach (var color in new[] { Color.SteelBlue, Color.Orange })
            {
                var bitmap = new Bitmap(32, 32);
                using (var g = Graphics.FromImage(bitmap)) g.Clear(color);
                images.Images.Add(bitmap);
            }
            var toolbar = new ZuneToolBar { Images = images, Location = new Point(220, 135), Size = new Size(120, 50) };
            toolbar.Items.Add(new ZuneToolBar.ZuneToolBarItem { Id = 1, ItemIndex = 0, Caption = "blu" });
            toolbar.Items.Add(new ZuneToolBar.ZuneToolBarItem { Id = 2, ItemIndex = 1, Caption = "arancio" });
            toolbar.OnItemClick += (s, item) => status.Text = "tool bar: " + item.Caption;

            var progress = new ZuneProgressBar { Location = new Point(360, 140), Size = new Size(200, 12), Value = 40 };
            var scroll = new ZuneScrollBar { Location = new Point(360, 160), Size = new Size(200, 10), MaxValue = 100, PageSize = 20 };
            scroll.OnScroll += (s, value) => { progress.Value = value; form.ProgressBarValue = value; };
            var working = new ZuneWorkingBar { Location = new Point(580, 140), Size = new Size(200, 5) };

            var tabs = new ZuneTabControl { Location = new Point(40, 200), Size = new Size(400, 380) };
            tabs.CommandPanel.Width = 60;
            foreach (var caption in new[] { "uno", "due" })
            {
                var page = new ZuneTabPage { Caption = caption };
                page.WorkingArea.Controls.Add(new Label { Text = "Pagina " + caption, Location = new Point(10, 10), AutoSize = true });
                tabs.Items.Add(page);
            }

            var settings = new ZuneSettingsControl { Location = new Point(460, 200), Size = new Size(400, 380) };
            foreach (var caption in new[] { "Generale", "Licenza", "Informazioni" })
            {
                var page = new ZuneSettingPage { Caption = caption };
                page.WorkingArea.Controls.Add(new Label { Text = caption, Location = new Point(10, 10), AutoSize = true });
                settings.Items.Add(page);
            }
            settings.OnSettingPageChanged += (s, index, page) => status.Text = "impostazioni: " + page.Caption;

            form.Controls.AddRange(new Control[] { menu, button, hover, toolbar, progress, scroll, working, tabs, settings, status });
            Application.Run(form);
        }
    }
}
