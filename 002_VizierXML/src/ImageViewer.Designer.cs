namespace Vizier_XML
{
    partial class ImageViewer
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ImageViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ImageViewer";
            this.Size = new System.Drawing.Size(408, 335);
            this.ResumeLayout(false);
        }
    }
}
