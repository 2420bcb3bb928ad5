namespace Vizier_XML
{
    partial class ImagesFolderView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.zuneImagesGroupSlider1 = new ZuneFramework.Forms.ZuneImagesGroupSlider();
            this.SuspendLayout();
            // 
            // zuneImagesGroupSlider1
            // 
            this.zuneImagesGroupSlider1.BackColor = System.Drawing.Color.White;
            this.zuneImagesGroupSlider1.ConcurrentLoads = 3;
            this.zuneImagesGroupSlider1.CreateThumbnails = false;
            this.zuneImagesGroupSlider1.DataSource = null;
            this.zuneImagesGroupSlider1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zuneImagesGroupSlider1.FieldDescription = null;
            this.zuneImagesGroupSlider1.FieldGroup = null;
            this.zuneImagesGroupSlider1.FieldImage = "filename";
            this.zuneImagesGroupSlider1.FieldTitle = "filetitle";
            this.zuneImagesGroupSlider1.FieldToolTip = "filename";
            this.zuneImagesGroupSlider1.FixExifOrientation = false;
            this.zuneImagesGroupSlider1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.zuneImagesGroupSlider1.ImageAcceptableFixer = 0.1D;
            this.zuneImagesGroupSlider1.ImageKind = ZuneFramework.Forms.ZuneImagesGroupSlider.StoredImageKind.Thumbnail;
            this.zuneImagesGroupSlider1.ItemPaddingBottom = 40;
            this.zuneImagesGroupSlider1.ItemPaddingRight = 20;
            this.zuneImagesGroupSlider1.ItemSize = new System.Drawing.Size(320, 180);
            this.zuneImagesGroupSlider1.LoadImagesDelay = 100;
            this.zuneImagesGroupSlider1.Location = new System.Drawing.Point(0, 0);
            this.zuneImagesGroupSlider1.MultiSelect = true;
            this.zuneImagesGroupSlider1.Name = "zuneImagesGroupSlider1";
            this.zuneImagesGroupSlider1.Padding = new System.Windows.Forms.Padding(0, 20, 0, 0);
            this.zuneImagesGroupSlider1.Size = new System.Drawing.Size(890, 515);
            this.zuneImagesGroupSlider1.SortedColumn = null;
            this.zuneImagesGroupSlider1.TabIndex = 0;
            this.zuneImagesGroupSlider1.Text = "zuneImagesGroupSlider1";
            this.zuneImagesGroupSlider1.ToolTip = null;
            // 
            // ImagesFolderView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.zuneImagesGroupSlider1);
            this.Name = "ImagesFolderView";
            this.Size = new System.Drawing.Size(890, 515);
            this.ResumeLayout(false);
        }

        private ZuneFramework.Forms.ZuneImagesGroupSlider zuneImagesGroupSlider1;
    }
}
