// Stand-in for SharpDX.Windows.RenderControl (SharpDX.Desktop, not served): a UserControl that
// paints itself only, as a Direct2D render surface does. It draws nothing of its own.
using System.Windows.Forms;

namespace SharpDX.Windows
{
    public class RenderControl : UserControl
    {
        public RenderControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            UpdateStyles();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
