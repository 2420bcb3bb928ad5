using System.Drawing;
using System.Windows.Forms;
using Xunit;
using ZuneFramework.Forms;

namespace Tests
{
    public class ZuneFormTests
    {
        internal class TestForm : ZuneForm
        {
            public void ClickAt(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
        }

        [Fact]
        public void FormOpensWithItsCaptionButtonsAndCloseButtonCloses()
        {
            using (var form = new TestForm { Text = "Prova", Size = new Size(400, 300) })
            {
                bool closed = false;
                form.FormClosed += (s, e) => closed = true;
                form.Show();
                Application.DoEvents();
                using (var shot = new Bitmap(form.Width, form.Height))
                    form.DrawToBitmap(shot, new Rectangle(Point.Empty, form.Size));

                form.ClickAt(new Point(form.Width - 60, 13));
                Assert.False(closed);
                form.ClickAt(new Point(form.Width - 22, 13));
                Application.DoEvents();
                Assert.True(closed);
            }
        }
    }
}
