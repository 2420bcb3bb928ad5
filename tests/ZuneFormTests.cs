/*
 * Drives a ZuneForm subclass through showing, painting and synthetic clicks. It checks that a
 * caption button state set before the form is shown survives loading. It also checks that a press
 * near the right edge closes the form only after MarkerKind is switched to TopBar. TestForm
 * exposes the protected mouse handlers so no real pointer input is needed.
 */
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZuneFramework.Forms;

namespace Tests
{
    public class ZuneFormTests
    {
        internal class TestForm : ZuneForm
        {
            /// <summary>
            /// Sends a left press and release at the same client point with one click and no wheel
            /// delta; the base handlers decide which button, if any, was hit.
            /// </summary>
            public void ClickAt(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
        }

        [Fact]
        public void FormOpensWithItsCaptionButtonsAndCloseButtonCloses()
        {
            using (var form = new TestForm { Text = "Prova", Size = new Size(400, 300), BackArrowMode = ZuneForm.BackArrowModes.DisplaySmall, BackArrowEnabled = false })
            {
                bool closed = false;
                form.FormClosed += (s, e) => closed = true;
                bool painted = false;
                form.Paint += (s, e) => painted = true;
                form.Show();
                Application.DoEvents();
                // Rendering into an offscreen bitmap raises Paint even if the window has not yet
                // been drawn on screen.
                using (var shot = new Bitmap(form.Width, form.Height))
                    form.DrawToBitmap(shot, new Rectangle(Point.Empty, form.Size));
                Assert.True(painted);
                // The back button (id 4) keeps the state set before load.
                object back = ((IEnumerable)typeof(ZuneForm).GetField("FakeButtons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Cast<object>().Single(b => (int)b.GetType().GetField("Id").GetValue(b) == 4);
                Assert.False((bool)back.GetType().GetProperty("Enabled").GetValue(back));

                // With the default marker kind, a press 60 px in from the right edge at y 13 must
                // leave the form open.
                form.ClickAt(new Point(form.Width - 60, 13));
                Assert.False(closed);
                // Moving the buttons down to the top bar leaves them where they were across.
                form.MarkerKind = ZuneForm.MarkerKinds.TopBar;
                form.ClickAt(new Point(form.Width - 22, 20));
                Application.DoEvents();
                Assert.True(closed);
            }
        }
    }
}
