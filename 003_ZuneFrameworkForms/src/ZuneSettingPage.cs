/*
 * Represents one settings page: a UserControl whose content lives in a panel filling it, exposed
 * as WorkingArea so the designer saves the panel's child controls. A dark gray line marks its left
 * edge. The list that shows page names reads Caption and Transparency, and a changed Caption
 * raises OnCaptionChange.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZuneFramework.Forms {
    [Designer("ZuneFramework.Forms.ZuneSettingPageDesigner", typeof(System.ComponentModel.Design.IDesigner))]
    public class ZuneSettingPage : UserControl {
        private int transparency = 0;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pagePanel;

        [Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
        public Panel WorkingArea {
            get { return this.pagePanel; }
        }

        /// <summary>
        /// No range check here; the list treats 0 to 255 as caption alpha and raises it during its
        /// fade-in.
        /// </summary>
        public int Transparency {
            get { return this.transparency; }
            set { this.transparency = value; }
        }

        public ZuneSettingPage() {
            InitializeComponent();
            this.DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e) {
            e.Graphics.DrawLine(Pens.DarkGray, 0, 0, 0, this.Height);
            base.OnPaint(e);
        }

        private string caption;

        public delegate void CaptionChange(object sender, string text);
        public event CaptionChange OnCaptionChange;
        [Category("Data"), Description("Caption of tab page")]
        public string Caption {
            get { return caption; }
            set {
                // The event fires only when the text actually changes, after the new caption is
                // stored.
                if (caption != value) {
                    caption = value;
                    if (OnCaptionChange != null)
                        OnCaptionChange(this, caption);
                    Invalidate();
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.pagePanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pagePanel
            // 
            this.pagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pagePanel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pagePanel.Location = new System.Drawing.Point(0, 0);
            this.pagePanel.Name = "pagePanel";
            this.pagePanel.Size = new System.Drawing.Size(606, 367);
            this.pagePanel.TabIndex = 1;
            // 
            // ZuneSettingPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pagePanel);
            this.Name = "ZuneSettingPage";
            this.Size = new System.Drawing.Size(606, 367);
            this.ResumeLayout(false);
        }
    }
}
