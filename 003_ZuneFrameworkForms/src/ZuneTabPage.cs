/*
 * A user control used as one tab page. It carries a caption and a panel that fills the page and
 * holds the page's content, exposed as WorkingArea. Setting Caption to a new value raises
 * OnCaptionChange with the new text and repaints. ToString returns the caption.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace ZuneFramework.Forms
{
    [Designer("ZuneFramework.Forms.ZuneTabPageDesigner", typeof(IDesigner))]
    public class ZuneTabPage : UserControl
    {
        public delegate void CaptionChange(object sender, string text);
        public event CaptionChange OnCaptionChange;

        private string caption = null;

        [Category("Data"), Description("Caption of tab page")]
        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                // Equal values return early, so reassigning the same caption neither raises
                // OnCaptionChange nor repaints.
                if (this.caption != value)
                {
                    this.caption = value;
                    if (OnCaptionChange != null)
                        OnCaptionChange(this, this.caption);
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Content serialization makes the designer write out the panel's own properties and
        /// children, so controls placed in the working area are kept.
        /// </summary>
        [Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Panel WorkingArea
        {
            get
            {
                return this.pagePanel;
            }
        }

        public ZuneTabPage()
        {
            InitializeComponent();
            this.DoubleBuffered = true;
        }
        /// <summary>
        /// Returns null until a caption is first set, because the caption field starts as null.
        /// </summary>
        public override string ToString()
        {
            return this.Caption;
        }

        private System.ComponentModel.IContainer components = null;
        private Panel pagePanel;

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
            this.pagePanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // pagePanel
            this.pagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pagePanel.Location = new System.Drawing.Point(0, 0);
            this.pagePanel.Name = "pagePanel";
            this.pagePanel.Size = new System.Drawing.Size(456, 271);
            this.pagePanel.TabIndex = 0;
            // ZuneTabPage
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pagePanel);
            this.Name = "ZuneTabPage";
            this.Size = new System.Drawing.Size(456, 271);
            this.ResumeLayout(false);
        }
    }

}
