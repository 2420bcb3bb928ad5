using System.Drawing;
using System.Windows.Forms;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// The search prompt that a ZuneForm opens when the user types: one text box seeded with
    /// Search. Enter closes it with OK and the typed text in Search; Escape closes it with
    /// Cancel.
    /// </summary>
    public class ZuneOSDSearch : ZuneForm
    {
        private readonly TextBox searchBox = new TextBox
        {
            Location = new Point(30, 60),
            Size = new Size(340, 30),
            BorderStyle = BorderStyle.None,
            Font = new Font("Segoe UI Light", 16F),
        };

        public ZuneOSDSearch()
        {
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(400, 110);
            MarkerKind = MarkerKinds.TopBar;
            TitleKind = TitleKinds.None;
            ControlBox = false;
            ShowInTaskbar = false;
            Controls.Add(searchBox);
        }

        public string Search
        {
            get { return searchBox.Text; }
            set { searchBox.Text = value; searchBox.SelectionStart = searchBox.TextLength; }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter || keyData == Keys.Escape)
            {
                DialogResult = keyData == Keys.Enter ? DialogResult.OK : DialogResult.Cancel;
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
    }
}
