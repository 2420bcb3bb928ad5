namespace Vizier_XML
{
    partial class ImagesDetailView
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImagesDetailView));
            DevExpress.XtraMap.ImageTilesLayer imageTilesLayer1 = new DevExpress.XtraMap.ImageTilesLayer();
            DevExpress.XtraMap.BingMapDataProvider bingMapDataProvider1 = new DevExpress.XtraMap.BingMapDataProvider();
            DevExpress.XtraMap.VectorItemsLayer vectorItemsLayer1 = new DevExpress.XtraMap.VectorItemsLayer();
            this.label1 = new System.Windows.Forms.Label();
            this.lbDate = new System.Windows.Forms.Label();
            this.lbDevice = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lbFoto = new System.Windows.Forms.Label();
            this.labelPhoto = new System.Windows.Forms.Label();
            this.lbDir = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.lbRecSpeed = new System.Windows.Forms.Label();
            this.labelRecorded = new System.Windows.Forms.Label();
            this.lbAllowedSpeed = new System.Windows.Forms.Label();
            this.labelAllowed = new System.Windows.Forms.Label();
            this.lbPatrolSpeed = new System.Windows.Forms.Label();
            this.labelPatrol = new System.Windows.Forms.Label();
            this.lbCoord = new System.Windows.Forms.Label();
            this.labelCoordinates = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label26 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.trackGamma = new System.Windows.Forms.TrackBar();
            this.trackBrightness = new System.Windows.Forms.TrackBar();
            this.trackContrast = new System.Windows.Forms.TrackBar();
            this.panel3 = new System.Windows.Forms.Panel();
            this.txComment = new System.Windows.Forms.TextBox();
            this.labelComment = new System.Windows.Forms.Label();
            this.lbStradario = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txPlate = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txLoc = new System.Windows.Forms.TextBox();
            this.labelLoc = new System.Windows.Forms.Label();
            this.txAgent = new System.Windows.Forms.TextBox();
            this.labelAgent = new System.Windows.Forms.Label();
            this.panelSmall = new System.Windows.Forms.Panel();
            this.mapControl1 = new CustomMap();
            this.panelBig = new System.Windows.Forms.Panel();
            this.imageViewer = new ImageViewer();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackGamma)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).BeginInit();
            this.panel3.SuspendLayout();
            this.panelSmall.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mapControl1)).BeginInit();
            this.panelBig.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbDate
            // 
            resources.ApplyResources(this.lbDate, "lbDate");
            this.lbDate.Name = "lbDate";
            // 
            // lbDevice
            // 
            resources.ApplyResources(this.lbDevice, "lbDevice");
            this.lbDevice.Name = "lbDevice";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // lbFoto
            // 
            resources.ApplyResources(this.lbFoto, "lbFoto");
            this.lbFoto.Name = "lbFoto";
            // 
            // labelPhoto
            // 
            resources.ApplyResources(this.labelPhoto, "labelPhoto");
            this.labelPhoto.Name = "labelPhoto";
            // 
            // lbDir
            // 
            resources.ApplyResources(this.lbDir, "lbDir");
            this.lbDir.Name = "lbDir";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // lbRecSpeed
            // 
            resources.ApplyResources(this.lbRecSpeed, "lbRecSpeed");
            this.lbRecSpeed.Name = "lbRecSpeed";
            // 
            // labelRecorded
            // 
            resources.ApplyResources(this.labelRecorded, "labelRecorded");
            this.labelRecorded.Name = "labelRecorded";
            // 
            // lbAllowedSpeed
            // 
            resources.ApplyResources(this.lbAllowedSpeed, "lbAllowedSpeed");
            this.lbAllowedSpeed.Name = "lbAllowedSpeed";
            // 
            // labelAllowed
            // 
            resources.ApplyResources(this.labelAllowed, "labelAllowed");
            this.labelAllowed.Name = "labelAllowed";
            // 
            // lbPatrolSpeed
            // 
            resources.ApplyResources(this.lbPatrolSpeed, "lbPatrolSpeed");
            this.lbPatrolSpeed.Name = "lbPatrolSpeed";
            // 
            // labelPatrol
            // 
            resources.ApplyResources(this.labelPatrol, "labelPatrol");
            this.labelPatrol.Name = "labelPatrol";
            // 
            // lbCoord
            // 
            resources.ApplyResources(this.lbCoord, "lbCoord");
            this.lbCoord.Name = "lbCoord";
            // 
            // labelCoordinates
            // 
            resources.ApplyResources(this.labelCoordinates, "labelCoordinates");
            this.labelCoordinates.Name = "labelCoordinates";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.label26);
            this.panel1.Controls.Add(this.label25);
            this.panel1.Controls.Add(this.label24);
            this.panel1.Controls.Add(this.trackGamma);
            this.panel1.Controls.Add(this.trackBrightness);
            this.panel1.Controls.Add(this.trackContrast);
            this.panel1.Name = "panel1";
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // trackGamma
            // 
            resources.ApplyResources(this.trackGamma, "trackGamma");
            this.trackGamma.LargeChange = 2;
            this.trackGamma.Minimum = 1;
            this.trackGamma.Name = "trackGamma";
            this.trackGamma.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trackGamma.Value = 10;
            // 
            // trackBrightness
            // 
            resources.ApplyResources(this.trackBrightness, "trackBrightness");
            this.trackBrightness.LargeChange = 2;
            this.trackBrightness.Maximum = 20;
            this.trackBrightness.Name = "trackBrightness";
            this.trackBrightness.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trackBrightness.Value = 10;
            // 
            // trackContrast
            // 
            resources.ApplyResources(this.trackContrast, "trackContrast");
            this.trackContrast.LargeChange = 2;
            this.trackContrast.Maximum = 20;
            this.trackContrast.Name = "trackContrast";
            this.trackContrast.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trackContrast.Value = 10;
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.txComment);
            this.panel3.Controls.Add(this.labelComment);
            this.panel3.Controls.Add(this.lbStradario);
            this.panel3.Controls.Add(this.label4);
            this.panel3.Controls.Add(this.txPlate);
            this.panel3.Controls.Add(this.label2);
            this.panel3.Controls.Add(this.txLoc);
            this.panel3.Controls.Add(this.labelLoc);
            this.panel3.Controls.Add(this.txAgent);
            this.panel3.Controls.Add(this.labelAgent);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.lbDate);
            this.panel3.Controls.Add(this.label6);
            this.panel3.Controls.Add(this.lbDevice);
            this.panel3.Controls.Add(this.labelPhoto);
            this.panel3.Controls.Add(this.lbCoord);
            this.panel3.Controls.Add(this.lbFoto);
            this.panel3.Controls.Add(this.labelCoordinates);
            this.panel3.Controls.Add(this.label12);
            this.panel3.Controls.Add(this.lbPatrolSpeed);
            this.panel3.Controls.Add(this.lbDir);
            this.panel3.Controls.Add(this.labelPatrol);
            this.panel3.Controls.Add(this.labelRecorded);
            this.panel3.Controls.Add(this.lbAllowedSpeed);
            this.panel3.Controls.Add(this.lbRecSpeed);
            this.panel3.Controls.Add(this.labelAllowed);
            this.panel3.Name = "panel3";
            // 
            // txComment
            // 
            resources.ApplyResources(this.txComment, "txComment");
            this.txComment.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.txComment.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txComment.Name = "txComment";
            this.txComment.TextChanged += new System.EventHandler(this.txComment_TextChanged);
            // 
            // labelComment
            // 
            resources.ApplyResources(this.labelComment, "labelComment");
            this.labelComment.Name = "labelComment";
            // 
            // lbStradario
            // 
            resources.ApplyResources(this.lbStradario, "lbStradario");
            this.lbStradario.Name = "lbStradario";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txPlate
            // 
            resources.ApplyResources(this.txPlate, "txPlate");
            this.txPlate.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.txPlate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txPlate.Name = "txPlate";
            this.txPlate.TextChanged += new System.EventHandler(this.txPlate_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txLoc
            // 
            resources.ApplyResources(this.txLoc, "txLoc");
            this.txLoc.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.txLoc.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txLoc.Name = "txLoc";
            this.txLoc.TextChanged += new System.EventHandler(this.txLoc_TextChanged);
            // 
            // labelLoc
            // 
            resources.ApplyResources(this.labelLoc, "labelLoc");
            this.labelLoc.Name = "labelLoc";
            // 
            // txAgent
            // 
            resources.ApplyResources(this.txAgent, "txAgent");
            this.txAgent.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.txAgent.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txAgent.Name = "txAgent";
            this.txAgent.TextChanged += new System.EventHandler(this.txAgent_TextChanged);
            // 
            // labelAgent
            // 
            resources.ApplyResources(this.labelAgent, "labelAgent");
            this.labelAgent.Name = "labelAgent";
            // 
            // panelSmall
            // 
            resources.ApplyResources(this.panelSmall, "panelSmall");
            this.panelSmall.Controls.Add(this.mapControl1);
            this.panelSmall.Name = "panelSmall";
            // 
            // mapControl1
            // 
            resources.ApplyResources(this.mapControl1, "mapControl1");
            this.mapControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            bingMapDataProvider1.BingKey = "YOUR_BING_MAPS_KEY";
            bingMapDataProvider1.TileSource = null;
            imageTilesLayer1.DataProvider = bingMapDataProvider1;
            vectorItemsLayer1.ItemStyle.Font = new System.Drawing.Font("Tahoma", 8.25F);
            vectorItemsLayer1.SelectedItemStyle.TextGlowColor = System.Drawing.Color.Red;
            this.mapControl1.Layers.Add(imageTilesLayer1);
            this.mapControl1.Layers.Add(vectorItemsLayer1);
            this.mapControl1.Name = "mapControl1";
            this.mapControl1.NavigationPanelOptions.ShowCoordinates = false;
            this.mapControl1.NavigationPanelOptions.ShowMilesScale = false;
            this.mapControl1.NavigationPanelOptions.ShowScrollButtons = false;
            this.mapControl1.NavigationPanelOptions.ShowZoomTrackbar = false;
            this.mapControl1.NavigationPanelOptions.Visible = false;
            this.mapControl1.MapItemClick += new DevExpress.XtraMap.MapItemClickEventHandler(this.mapControl1_MapItemClick);
            // 
            // panelBig
            // 
            resources.ApplyResources(this.panelBig, "panelBig");
            this.panelBig.Controls.Add(this.imageViewer);
            this.panelBig.Name = "panelBig";
            // 
            // imageViewer
            // 
            resources.ApplyResources(this.imageViewer, "imageViewer");
            this.imageViewer.BackColor = System.Drawing.Color.White;
            this.imageViewer.Image = null;
            this.imageViewer.Name = "imageViewer";
            this.imageViewer.Zoom = 0.3244792F;
            // 
            // ImagesDetailView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelBig);
            this.Controls.Add(this.panelSmall);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Name = "ImagesDetailView";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackGamma)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panelSmall.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mapControl1)).EndInit();
            this.panelBig.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private ImageViewer imageViewer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbDate;
        private System.Windows.Forms.Label lbDevice;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lbFoto;
        private System.Windows.Forms.Label labelPhoto;
        private System.Windows.Forms.Label lbDir;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label lbRecSpeed;
        private System.Windows.Forms.Label labelRecorded;
        private System.Windows.Forms.Label lbAllowedSpeed;
        private System.Windows.Forms.Label labelAllowed;
        private System.Windows.Forms.Label lbPatrolSpeed;
        private System.Windows.Forms.Label labelPatrol;
        private System.Windows.Forms.Label lbCoord;
        private System.Windows.Forms.Label labelCoordinates;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private CustomMap mapControl1;
        private System.Windows.Forms.TextBox txAgent;
        private System.Windows.Forms.Label labelAgent;
        private System.Windows.Forms.Panel panelSmall;
        private System.Windows.Forms.Panel panelBig;
        private System.Windows.Forms.TrackBar trackBrightness;
        private System.Windows.Forms.TrackBar trackContrast;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TrackBar trackGamma;
        private System.Windows.Forms.TextBox txLoc;
        private System.Windows.Forms.Label labelLoc;
        private System.Windows.Forms.TextBox txPlate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbStradario;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txComment;
        private System.Windows.Forms.Label labelComment;
    }
}
