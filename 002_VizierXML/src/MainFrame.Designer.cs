namespace Vizier_XML
{
    partial class MainFrame
    {
        private System.ComponentModel.IContainer components;
        private ZuneFramework.Forms.ZuneMenuPanel zuneMenuPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panelPages;
        private ZuneFramework.Forms.ZuneMenuPanel zuneMenuPanel2;
        private System.Windows.Forms.LinkLabel linkSettings;
        private System.Windows.Forms.PictureBox picBack;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrame));
            ZuneFramework.Forms.ZuneMenuPanel.LabelInfo labelInfo1 = new ZuneFramework.Forms.ZuneMenuPanel.LabelInfo();
            ZuneFramework.Forms.ZuneMenuPanel.LabelInfo labelInfo2 = new ZuneFramework.Forms.ZuneMenuPanel.LabelInfo();
            ZuneFramework.Forms.ZuneMenuPanel.LabelInfo labelInfo3 = new ZuneFramework.Forms.ZuneMenuPanel.LabelInfo();
            ZuneFramework.Forms.ZuneMenuPanel.LabelInfo labelInfo4 = new ZuneFramework.Forms.ZuneMenuPanel.LabelInfo();
            ZuneFramework.Forms.ZuneMenuPanel.LabelInfo labelInfo5 = new ZuneFramework.Forms.ZuneMenuPanel.LabelInfo();
            this.zuneMenuPanel1 = new ZuneFramework.Forms.ZuneMenuPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.zuneMenuPanel2 = new ZuneFramework.Forms.ZuneMenuPanel();
            this.picBack = new System.Windows.Forms.PictureBox();
            this.panelPages = new System.Windows.Forms.Panel();
            this.linkSettings = new System.Windows.Forms.LinkLabel();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBack)).BeginInit();
            this.SuspendLayout();
            // 
            // zuneMenuPanel1
            // 
            this.zuneMenuPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.zuneMenuPanel1, "zuneMenuPanel1");
            this.zuneMenuPanel1.ItemColor = System.Drawing.Color.DarkGray;
            this.zuneMenuPanel1.ItemDarkColor = System.Drawing.Color.FromArgb(55, 58, 61);
            this.zuneMenuPanel1.ItemLightColor = System.Drawing.Color.Black;
            labelInfo1.Caption = "carica fotogrammi";
            labelInfo1.ForceHilight = false;
            labelInfo1.Id = 1;
            this.zuneMenuPanel1.Items.Add(labelInfo1);
            this.zuneMenuPanel1.ItemsAlignment = ZuneFramework.Forms.ZuneMenuPanel.Alignment.Left;
            this.zuneMenuPanel1.Name = "zuneMenuPanel1";
            this.zuneMenuPanel1.SelectedItem = null;
            this.zuneMenuPanel1.SelectedItemIndex = -1;
            this.zuneMenuPanel1.SelectionMode = ZuneFramework.Forms.ZuneMenuPanel.SelectMode.ClickItem;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.zuneMenuPanel1);
            this.panel1.Controls.Add(this.zuneMenuPanel2);
            this.panel1.Controls.Add(this.picBack);
            this.panel1.Name = "panel1";
            // 
            // zuneMenuPanel2
            // 
            this.zuneMenuPanel2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.zuneMenuPanel2, "zuneMenuPanel2");
            this.zuneMenuPanel2.ItemColor = System.Drawing.Color.DarkGray;
            this.zuneMenuPanel2.ItemDarkColor = System.Drawing.Color.FromArgb(55, 58, 61);
            this.zuneMenuPanel2.ItemLightColor = System.Drawing.Color.Black;
            labelInfo2.Caption = "esporta xml";
            labelInfo2.ForceHilight = false;
            labelInfo2.Id = 1;
            labelInfo3.Caption = "esporta xml completo";
            labelInfo3.ForceHilight = false;
            labelInfo3.Id = 2;
            labelInfo4.Caption = "esporta pdf";
            labelInfo4.ForceHilight = false;
            labelInfo4.Id = 3;
            labelInfo5.Caption = "esporta pdf completo";
            labelInfo5.ForceHilight = false;
            labelInfo5.Id = 4;
            this.zuneMenuPanel2.Items.Add(labelInfo2);
            this.zuneMenuPanel2.Items.Add(labelInfo3);
            this.zuneMenuPanel2.Items.Add(labelInfo4);
            this.zuneMenuPanel2.Items.Add(labelInfo5);
            this.zuneMenuPanel2.ItemsAlignment = ZuneFramework.Forms.ZuneMenuPanel.Alignment.Right;
            this.zuneMenuPanel2.Name = "zuneMenuPanel2";
            this.zuneMenuPanel2.SelectedItem = null;
            this.zuneMenuPanel2.SelectedItemIndex = -1;
            this.zuneMenuPanel2.SelectionMode = ZuneFramework.Forms.ZuneMenuPanel.SelectMode.ClickItem;
            // 
            // picBack
            // 
            resources.ApplyResources(this.picBack, "picBack");
            this.picBack.Image = global::Vizier_XML.Properties.Resources.back_small_disabled;
            this.picBack.Name = "picBack";
            this.picBack.TabStop = false;
            // 
            // panelPages
            // 
            resources.ApplyResources(this.panelPages, "panelPages");
            this.panelPages.Name = "panelPages";
            // 
            // linkSettings
            // 
            this.linkSettings.ActiveLinkColor = System.Drawing.Color.DarkGray;
            resources.ApplyResources(this.linkSettings, "linkSettings");
            this.linkSettings.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkSettings.LinkColor = System.Drawing.SystemColors.ControlText;
            this.linkSettings.Name = "linkSettings";
            this.linkSettings.TabStop = true;
            this.linkSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSettings_LinkClicked);
            // 
            // MainFrame
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.linkSettings);
            this.Controls.Add(this.panelPages);
            this.Controls.Add(this.panel1);
            this.MarkerKind = ZuneFramework.Forms.ZuneForm.MarkerKinds.SideBlock;
            this.Name = "MainFrame";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBack)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
