#region Using directives

using System.Drawing;

#endregion

namespace ZuneFramework.Forms
{
    partial class ZuneImageSlider
    {
        #region Private components

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZuneImageSlider
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ResumeLayout(false);

        }


        #endregion
    }
}
