/*
 * Main builds each demo control in code and wires every event to a status label that reports what
 * happened. It places the controls on the form, the tab pages and the settings panel. It then runs
 * the form's message loop on the single-threaded apartment thread that Windows Forms requires.
 */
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
            // The two flags set here go with the OptionsClick and SearchText handlers wired just
            // below.
            var form = new ZuneForm { Text = "ZuneFramework", Size = new Size(1200, 800), StartPosition = FormStartPosition.CenterScreen, OptionsButton = true, EnableSearchBox = true };
            // Every handler writes to this one label, so each message replaces the previous one.
            var status = new Label { Location = new Point(40, 760), Size = new Size(1100, 20) };
            form.OptionsClick += () => status.Text = "opzioni";
            form.SearchText += (s, text) => status.Text = "cerca: " + text;

            var menu = new ZuneMenuPanel { Location = new Point(40, 90), Size = new Size(600, 40), SelectionMode = ZuneMenuPanel.SelectMode.SelectItem };
            menu.AddItem("prima", null, 1);
            menu.AddItem("seconda", null, 2);
            menu.AddItem("terza", null, 3);
            // Clicks report the caption of the item clicked, whichever of the three it is.
            menu.OnItemClick += (s, item) => status.Text = "menu: " + item.Caption;

            var button = new ZuneButton { Caption = "MESSAGGIO", Location = new Point(40, 140), Size = new Size(100, 23) };
            // The value returned by ZuneMessageBox.Show is turned into text by the string
            // concatenation.
            button.Click += (s, e) => status.Text = "risposta: " + ZuneMessageBox.Show(form, "Un messaggio di prova.", "ZuneMessageBox", MessageBoxButtons.YesNoCancel);

            var hover = new ZuneHoverButton { Location = new Point(160, 135), Size = new Size(32, 32), IsCheckedButton = true, ToolTip = "alterna" };
            hover.ItemClick += s => status.Text = "hover button: " + hover.IsChecked;

            var images = new ImageList { ImageSize = new Size(32, 32) };
            foreach (var color in new[] { Color.SteelBlue, Color.Orange })
            {
                // Each colour becomes a solid 32 by 32 bitmap, matching ImageSize. The toolbar
                // items refer to them by ItemIndex 0 and 1, in this order.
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
            // One scroll value drives both the standalone progress bar and the form's own progress
            // value.
            scroll.OnScroll += (s, value) => { progress.Value = value; form.ProgressBarValue = value; };
            var working = new ZuneWorkingBar { Location = new Point(580, 140), Size = new Size(200, 5) };

            var tabs = new ZuneTabControl { Location = new Point(40, 200), Size = new Size(760, 540) };
            tabs.CommandPanel.Width = 60;
            var lists = new ZuneTabPage { Caption = "liste" };
            var folders = new ZuneTabPage { Caption = "cartelle" };
            var login = new ZuneTabPage { Caption = "accesso" };
            tabs.Items.Add(lists);
            tabs.Items.Add(folders);
            tabs.Items.Add(login);

            // One table feeds three controls: the plain list through its DefaultView, the tabbed
            // list directly, and the Persone group keyed by id.
            var table = new System.Data.DataTable();
            table.Columns.Add("nome");
            table.Columns.Add("importo", typeof(double));
            table.Columns.Add("sito");
            table.Columns.Add("id", typeof(int));
            // Rows are added out of name order. SortField nome on the list box orders them there,
            // while the tabbed list shows them as added.
            table.Rows.Add("Carla", 1250.5, "http://example.org/carla", 3);
            table.Rows.Add("Anna", 0.0, "", 1);
            table.Rows.Add("Bruno", 80.0, "http://example.org/bruno", 2);
            var listBox = new ZuneListBox { Location = new Point(10, 10), Size = new Size(150, 200), ItemHeight = 20, AllowMultiSelection = true, SortField = "nome" };
            // The handler reads each row back by index as a DataRowView, which relies on
            // DataSource being the view assigned near the end.
            listBox.OwnerDrawItem += (s, g, rect, selected, hover, index) => g.DrawString((string)((System.Data.DataRowView)listBox.GetItem(index))["nome"], listBox.Font, Brushes.Black, rect);
            listBox.ItemClick += (s, index) => status.Text = "lista: " + index;
            listBox.ClipboardCopyTo += (s, index) => status.Text = "lista: copia " + index;

            var tabbed = new ZuneTabbedListBox { Location = new Point(170, 10), Size = new Size(400, 200), DataSource = table };
            tabbed.Columns.Add(new ZuneTabbedListBox.Column(tabbed, "Nome") { FieldName = "nome", FixedWidth = 100 });
            // Importo uses two decimals and Far alignment, so 1250.5 shows as 1250.50.
            tabbed.Columns.Add(new ZuneTabbedListBox.Column(tabbed, "Importo") { FieldName = "importo", FixedWidth = 100, DisplayFormat = "{0:0.00}", DisplayAlignment = ZuneTabbedListBox.Column.displayAlignmentEnum.Far });
            tabbed.Columns.Add(new ZuneTabbedListBox.Column(tabbed, "Sito") { FieldName = "sito", PercentualWidth = 1, CellKind = ZuneTabbedListBox.Column.CellKindEnum.WebLink });
            // The handler runs for each row and sets HasArrow only where the row index equals the
            // selected index.
            tabbed.CustomizeRowAppearance += (s, arg) => arg.HasArrow = arg.Index == tabbed.SelectedIndex;
            tabbed.ItemCellDoubleClick += (s, index, cell, column) => status.Text = "tabella: " + column.Caption + " della riga " + index;

            var arrows = new ZuneArrowsListBox { Location = new Point(580, 10), Size = new Size(110, 200) };
            foreach (var caption in new[] { "uno", "due", "tre" }) arrows.Items.Add(new ZuneArrowsListBox.Item(caption));
            arrows.SelectedItemChanged += (s, item) => status.Text = "frecce: " + item.Caption;

            var groups = new ZuneGroupListControl { Location = new Point(10, 220), Size = new Size(300, 240) };
            groups.AddGroup("Collegamenti", new System.Collections.Generic.List<string> { "primo", "secondo" }, null, ZuneGroupListControl.GroupItemKinds.PlainLink);
            // The second group binds to the same table, with id as the key column and nome as the
            // text. Its delayed checkbox events report that key.
            groups.AddGroup("Persone", table, "id", ZuneGroupListControl.GroupItemKinds.CheckBox, 1, "nome");
            groups.ItemClick += (s, arg) => status.Text = "gruppi: " + arg.Group.GroupName + " " + arg.Index;
            groups.ItemDelayedCheckbox += (s, arg) => status.Text = "gruppi: casella " + arg.PrimaryKey + " = " + arg.Checked;
            lists.WorkingArea.Controls.AddRange(new Control[] { listBox, tabbed, arrows, groups });

            // The folder browser starts at the home folder; the slider shows the pictures of the chosen folder.
            var browser = new ZuneFolderBrowser { Location = new Point(10, 10), Size = new Size(220, 450) };
            var slider = new ZuneImageSlider { Location = new Point(240, 10), Size = new Size(450, 450), CreateThumbnails = true };
            // A new folder choice first clears the slider, then starts loading the folder
            // asynchronously.
            browser.FolderSelectionChanged += (s, folder) => { slider.Clear(); slider.LoadFromFolderAsynch(folder); };
            slider.DoubleClickImage += (s, item) => status.Text = "immagine: " + item.Filename;
            // The slider asks before a picture is removed, and this handler agrees by removing it
            // at once.
            slider.RemoveImageRequest += (s, item) => slider.RemoveImage(item);
            browser.AddFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), true);
            folders.WorkingArea.Controls.AddRange(new Control[] { browser, slider });

            // card makes a new solid 120 by 120 bitmap on every call.
            Func<Color, Bitmap> card = color => { var b = new Bitmap(120, 120); using (var g = Graphics.FromImage(b)) g.Clear(color); return b; };
            var loginBox = new ZuneLoginBox { Location = new Point(10, 10), Size = new Size(120, 120), CurrentImage = card(Color.SteelBlue) };
            var flip = new ZuneButton { Caption = "GIRA", Location = new Point(10, 140), Size = new Size(100, 23) };
            bool orange = false;
            // orange is captured by the lambda, so its value lasts between clicks and the colour
            // alternates.
            flip.Click += (s, e) => { orange = !orange; loginBox.CurrentImage = card(orange ? Color.Orange : Color.SteelBlue); };
            login.WorkingArea.Controls.AddRange(new Control[] { loginBox, flip });

            var settings = new ZuneSettingsControl { Location = new Point(820, 200), Size = new Size(340, 540) };
            // Three pages each get one label with their caption, so a page change can be seen.
            foreach (var caption in new[] { "Generale", "Licenza", "Informazioni" })
            {
                var page = new ZuneSettingPage { Caption = caption };
                page.WorkingArea.Controls.Add(new Label { Text = caption, Location = new Point(10, 10), AutoSize = true });
                settings.Items.Add(page);
            }
            // A page change reports the new page's caption.
            settings.OnSettingPageChanged += (s, index, page) => status.Text = "impostazioni: " + page.Caption;

            // The tab pages and settings pages already hold their own controls, so only top-level
            // controls are added here.
            form.Controls.AddRange(new Control[] { menu, button, hover, toolbar, progress, scroll, working, tabs, settings, status });
            // A view gets its binding manager from the form, so the list takes it once it is placed.
            listBox.DataSource = table.DefaultView;
            // Application.Run shows the form and blocks until the form closes.
            Application.Run(form);
        }
    }
}
