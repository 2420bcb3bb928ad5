// Stand-in for DevExpress.XtraSplashScreen.SplashScreenManager: ShowImage shows the picture in a
// borderless window in the middle of the screen, HideImage closes it.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    public static class SplashScreenManager
    {
        private static Form splash;

        public static void ShowImage(Image image, bool useFadeIn, bool useFadeOut)
        {
            HideImage();
            splash = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.CenterScreen,
                ShowInTaskbar = false,
                TopMost = true,
                ClientSize = image.Size,
                BackgroundImage = image,
            };
            splash.Show();
            splash.Update();
        }

        public static void HideImage()
        {
            if (splash != null)
            {
                splash.Close();
                splash.Dispose();
                splash = null;
            }
        }
    }
}
