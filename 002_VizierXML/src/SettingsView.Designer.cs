using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
namespace Vizier_XML
{ 
	partial class SettingsView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose ( bool disposing )
		{
			if ( disposing && ( components != null ) )
				components.Dispose ();
			base.Dispose ( disposing );
		}

		#region Component Designer generated code
		#pragma warning disable 1591
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof(SettingsView));
			this.panel1 = new System.Windows.Forms.Panel();
			this.zuneSettingsControl1 = new ZuneFramework.Forms.ZuneSettingsControl();
			this.zuneSettingPage1 = new ZuneFramework.Forms.ZuneSettingPage();
			this.chkExportSingleZip = new DevExpress.XtraEditors.CheckEdit();
			this.chkShowProgressiveNr = new DevExpress.XtraEditors.CheckEdit();
			this.labelControl11 = new DevExpress.XtraEditors.LabelControl();
			this.labelControl10 = new DevExpress.XtraEditors.LabelControl();
			this.chkAgente = new DevExpress.XtraEditors.CheckEdit();
			this.labelControl9 = new DevExpress.XtraEditors.LabelControl();
			this.txCache = new DevExpress.XtraEditors.TextEdit();
			this.labelControl7 = new DevExpress.XtraEditors.LabelControl();
			this.btFolder = new DevExpress.XtraEditors.ButtonEdit();
			this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
			this.chkUseCache = new DevExpress.XtraEditors.CheckEdit();
			this.chkViewRecordSpeed = new DevExpress.XtraEditors.CheckEdit();
			this.chkExportGPS = new DevExpress.XtraEditors.CheckEdit();
			this.cbMapKind = new DevExpress.XtraEditors.ComboBoxEdit();
			this.labelControl25 = new DevExpress.XtraEditors.LabelControl();
			this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
			this.chkExportJpeg = new DevExpress.XtraEditors.CheckEdit();
			this.chkViewPatrolSpeed = new DevExpress.XtraEditors.CheckEdit();
			this.chkViewAllowSpeed = new DevExpress.XtraEditors.CheckEdit();
			this.labelControl8 = new DevExpress.XtraEditors.LabelControl();
			this.zuneSettingPage2 = new ZuneFramework.Forms.ZuneSettingPage();
			this.btImportLic = new System.Windows.Forms.Button();
			this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
			this.zuneSettingPage3 = new ZuneFramework.Forms.ZuneSettingPage();
			this.hyperLinkEdit1 = new DevExpress.XtraEditors.HyperLinkEdit();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
			this.labelCaption = new DevExpress.XtraEditors.LabelControl();
			this.labelMessage = new DevExpress.XtraEditors.LabelControl();
			this.pictureEdit2 = new DevExpress.XtraEditors.PictureEdit();
			this.chkNoXMLExport = new DevExpress.XtraEditors.CheckEdit();
			this.chkNoCoordsOnPic = new DevExpress.XtraEditors.CheckEdit();
			this.chkShowNotesOnPic = new DevExpress.XtraEditors.CheckEdit();
			this.labelControl12 = new DevExpress.XtraEditors.LabelControl();
			this.zuneSettingsControl1.WorkingArea.SuspendLayout();
			this.zuneSettingPage1.WorkingArea.SuspendLayout();
			this.zuneSettingPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkExportSingleZip.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowProgressiveNr.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAgente.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txCache.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btFolder.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCache.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkViewRecordSpeed.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExportGPS.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMapKind.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExportJpeg.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkViewPatrolSpeed.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkViewAllowSpeed.Properties)).BeginInit();
			this.zuneSettingPage2.WorkingArea.SuspendLayout();
			this.zuneSettingPage2.SuspendLayout();
			this.zuneSettingPage3.WorkingArea.SuspendLayout();
			this.zuneSettingPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.hyperLinkEdit1.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNoXMLExport.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNoCoordsOnPic.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowNotesOnPic.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1027, 45);
			this.panel1.TabIndex = 1;
			// 
			// zuneSettingsControl1
			// 
			this.zuneSettingsControl1.BackColor = System.Drawing.Color.Transparent;
			this.zuneSettingsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zuneSettingsControl1.Items.Add(this.zuneSettingPage1);
			this.zuneSettingsControl1.Items.Add(this.zuneSettingPage2);
			this.zuneSettingsControl1.Items.Add(this.zuneSettingPage3);
			this.zuneSettingsControl1.Location = new System.Drawing.Point(0, 45);
			this.zuneSettingsControl1.Name = "zuneSettingsControl1";
			this.zuneSettingsControl1.SelectedPage = this.zuneSettingPage1;
			this.zuneSettingsControl1.SelectedPageIndex = 0;
			this.zuneSettingsControl1.Size = new System.Drawing.Size(1027, 623);
			this.zuneSettingsControl1.SplitterDistance = 260;
			this.zuneSettingsControl1.TabIndex = 0;
			// 
			// zuneSettingsControl1.WorkingArea
			// 
			this.zuneSettingsControl1.WorkingArea.Controls.Add(this.zuneSettingPage1);
			this.zuneSettingsControl1.WorkingArea.Controls.Add(this.zuneSettingPage2);
			this.zuneSettingsControl1.WorkingArea.Controls.Add(this.zuneSettingPage3);
			// 
			// zuneSettingPage1
			// 
			this.zuneSettingPage1.BackColor = System.Drawing.Color.Transparent;
			this.zuneSettingPage1.Caption = "Generale";
			this.zuneSettingPage1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zuneSettingPage1.Location = new System.Drawing.Point(0, 0);
			this.zuneSettingPage1.Name = "zuneSettingPage1";
			this.zuneSettingPage1.Size = new System.Drawing.Size(763, 623);
			this.zuneSettingPage1.TabIndex = 0;
			this.zuneSettingPage1.Transparency = 255;
			// 
			// zuneSettingPage1.WorkingArea
			// 
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.labelControl12);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkShowNotesOnPic);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkNoCoordsOnPic);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkNoXMLExport);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkExportSingleZip);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkShowProgressiveNr);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.labelControl11);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.labelControl10);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkAgente);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.labelControl9);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.txCache);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.labelControl7);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.btFolder);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.labelControl6);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkUseCache);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkViewRecordSpeed);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkExportGPS);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.cbMapKind);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.labelControl25);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.labelControl5);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkExportJpeg);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkViewPatrolSpeed);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.chkViewAllowSpeed);
			this.zuneSettingPage1.WorkingArea.Controls.Add(this.labelControl8);
			this.zuneSettingPage1.WorkingArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zuneSettingPage1.WorkingArea.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.zuneSettingPage1.WorkingArea.Location = new System.Drawing.Point(0, 0);
			this.zuneSettingPage1.WorkingArea.Name = "WorkingArea";
			this.zuneSettingPage1.WorkingArea.Size = new System.Drawing.Size(763, 623);
			this.zuneSettingPage1.WorkingArea.TabIndex = 1;
			this.zuneSettingPage1.WorkingArea.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.zuneSettingPage1_WorkingArea_HelpRequested);
			// 
			// chkExportSingleZip
			// 
			this.chkExportSingleZip.Location = new System.Drawing.Point(19, 311);
			this.chkExportSingleZip.Name = "chkExportSingleZip";
			this.chkExportSingleZip.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkExportSingleZip.Properties.Appearance.Options.UseFont = true;
			this.chkExportSingleZip.Properties.Caption = "esporta come singolo file zip";
			this.chkExportSingleZip.Size = new System.Drawing.Size(252, 21);
			this.chkExportSingleZip.TabIndex = 84;
			this.chkExportSingleZip.CheckedChanged += new System.EventHandler(this.chkExportSingleZip_CheckedChanged);
			// 
			// chkShowProgressiveNr
			// 
			this.chkShowProgressiveNr.Location = new System.Drawing.Point(19, 149);
			this.chkShowProgressiveNr.Name = "chkShowProgressiveNr";
			this.chkShowProgressiveNr.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkShowProgressiveNr.Properties.Appearance.Options.UseFont = true;
			this.chkShowProgressiveNr.Properties.Caption = "visualizza numero fotogramma progressivo";
			this.chkShowProgressiveNr.Size = new System.Drawing.Size(293, 21);
			this.chkShowProgressiveNr.TabIndex = 83;
			this.chkShowProgressiveNr.CheckedChanged += new System.EventHandler(this.chkShowProgressiveNr_CheckedChanged);
			// 
			// labelControl11
			// 
			this.labelControl11.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl11.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl11.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
			this.labelControl11.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl11.Location = new System.Drawing.Point(21, 131);
			this.labelControl11.Name = "labelControl11";
			this.labelControl11.Size = new System.Drawing.Size(739, 17);
			this.labelControl11.TabIndex = 82;
			this.labelControl11.Text = "La velocità pattuglia non verrà comunque visualizzata se il fotogramma è stato ril" +
    "evato in modalità stazionaria.";
			// 
			// labelControl10
			// 
			this.labelControl10.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl10.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl10.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
			this.labelControl10.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl10.Location = new System.Drawing.Point(21, 271);
			this.labelControl10.Name = "labelControl10";
			this.labelControl10.Size = new System.Drawing.Size(739, 34);
			this.labelControl10.TabIndex = 81;
			this.labelControl10.Text = resources.GetString("labelControl10.Text");
			// 
			// chkAgente
			// 
			this.chkAgente.Location = new System.Drawing.Point(19, 244);
			this.chkAgente.Name = "chkAgente";
			this.chkAgente.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkAgente.Properties.Appearance.Options.UseFont = true;
			this.chkAgente.Properties.Caption = "esporta nome responsabile";
			this.chkAgente.Size = new System.Drawing.Size(252, 21);
			this.chkAgente.TabIndex = 80;
			this.chkAgente.CheckedChanged += new System.EventHandler(this.chkAgente_CheckedChanged);
			// 
			// labelControl9
			// 
			this.labelControl9.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl9.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl9.Location = new System.Drawing.Point(293, 566);
			this.labelControl9.Name = "labelControl9";
			this.labelControl9.Size = new System.Drawing.Size(19, 17);
			this.labelControl9.TabIndex = 79;
			this.labelControl9.Text = "MB";
			// 
			// txCache
			// 
			this.txCache.Location = new System.Drawing.Point(187, 566);
			this.txCache.Name = "txCache";
			this.txCache.Properties.Mask.EditMask = "f0";
			this.txCache.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
			this.txCache.Size = new System.Drawing.Size(100, 20);
			this.txCache.TabIndex = 78;
			this.txCache.EditValueChanged += new System.EventHandler(this.txCache_EditValueChanged);
			// 
			// labelControl7
			// 
			this.labelControl7.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl7.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl7.Location = new System.Drawing.Point(21, 566);
			this.labelControl7.Name = "labelControl7";
			this.labelControl7.Size = new System.Drawing.Size(160, 17);
			this.labelControl7.TabIndex = 77;
			this.labelControl7.Text = "Dimensione massima cache";
			// 
			// btFolder
			// 
			this.btFolder.Location = new System.Drawing.Point(187, 531);
			this.btFolder.Name = "btFolder";
			this.btFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.btFolder.Properties.ReadOnly = true;
			this.btFolder.Size = new System.Drawing.Size(318, 20);
			this.btFolder.TabIndex = 76;
			this.btFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.btFolder_ButtonClick);
			// 
			// labelControl6
			// 
			this.labelControl6.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl6.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl6.Location = new System.Drawing.Point(21, 531);
			this.labelControl6.Name = "labelControl6";
			this.labelControl6.Size = new System.Drawing.Size(105, 17);
			this.labelControl6.TabIndex = 75;
			this.labelControl6.Text = "Cartella per cache";
			// 
			// chkUseCache
			// 
			this.chkUseCache.Location = new System.Drawing.Point(19, 504);
			this.chkUseCache.Name = "chkUseCache";
			this.chkUseCache.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkUseCache.Properties.Appearance.Options.UseFont = true;
			this.chkUseCache.Properties.Caption = "utilizza cache";
			this.chkUseCache.Size = new System.Drawing.Size(162, 21);
			this.chkUseCache.TabIndex = 74;
			this.chkUseCache.CheckedChanged += new System.EventHandler(this.chkUseCache_CheckedChanged);
			// 
			// chkViewRecordSpeed
			// 
			this.chkViewRecordSpeed.Location = new System.Drawing.Point(19, 77);
			this.chkViewRecordSpeed.Name = "chkViewRecordSpeed";
			this.chkViewRecordSpeed.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkViewRecordSpeed.Properties.Appearance.Options.UseFont = true;
			this.chkViewRecordSpeed.Properties.Caption = "visualizza velocità rilevata";
			this.chkViewRecordSpeed.Size = new System.Drawing.Size(252, 21);
			this.chkViewRecordSpeed.TabIndex = 73;
			this.chkViewRecordSpeed.CheckedChanged += new System.EventHandler(this.chkViewRecordSpeed_CheckedChanged);
			// 
			// chkExportGPS
			// 
			this.chkExportGPS.Location = new System.Drawing.Point(19, 217);
			this.chkExportGPS.Name = "chkExportGPS";
			this.chkExportGPS.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkExportGPS.Properties.Appearance.Options.UseFont = true;
			this.chkExportGPS.Properties.Caption = "esporta coordinate in XML";
			this.chkExportGPS.Size = new System.Drawing.Size(252, 21);
			this.chkExportGPS.TabIndex = 72;
			this.chkExportGPS.CheckedChanged += new System.EventHandler(this.chkExportGPS_CheckedChanged);
			// 
			// cbMapKind
			// 
			this.cbMapKind.EditValue = "";
			this.cbMapKind.Location = new System.Drawing.Point(187, 478);
			this.cbMapKind.Name = "cbMapKind";
			this.cbMapKind.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbMapKind.Properties.Items.AddRange(new object[] {
            "satellitare",
            "ibrida (satellitare con strade in sovraimpressione)",
            "mappe"});
			this.cbMapKind.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbMapKind.Size = new System.Drawing.Size(318, 20);
			this.cbMapKind.TabIndex = 71;
			this.cbMapKind.SelectedIndexChanged += new System.EventHandler(this.cbMapKind_SelectedIndexChanged);
			// 
			// labelControl25
			// 
			this.labelControl25.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl25.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl25.Location = new System.Drawing.Point(21, 478);
			this.labelControl25.Name = "labelControl25";
			this.labelControl25.Size = new System.Drawing.Size(94, 17);
			this.labelControl25.TabIndex = 70;
			this.labelControl25.Text = "Tipo cartografia";
			// 
			// labelControl5
			// 
			this.labelControl5.Appearance.Font = new System.Drawing.Font("Segoe UI Semibold", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl5.Location = new System.Drawing.Point(21, 434);
			this.labelControl5.Name = "labelControl5";
			this.labelControl5.Size = new System.Drawing.Size(97, 25);
			this.labelControl5.TabIndex = 68;
			this.labelControl5.Text = "Cartografia";
			// 
			// chkExportJpeg
			// 
			this.chkExportJpeg.Location = new System.Drawing.Point(19, 190);
			this.chkExportJpeg.Name = "chkExportJpeg";
			this.chkExportJpeg.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkExportJpeg.Properties.Appearance.Options.UseFont = true;
			this.chkExportJpeg.Properties.Caption = "esporta anche formato jpeg";
			this.chkExportJpeg.Size = new System.Drawing.Size(252, 21);
			this.chkExportJpeg.TabIndex = 67;
			this.chkExportJpeg.CheckedChanged += new System.EventHandler(this.chkExportJpeg_CheckedChanged);
			// 
			// chkViewPatrolSpeed
			// 
			this.chkViewPatrolSpeed.Location = new System.Drawing.Point(19, 104);
			this.chkViewPatrolSpeed.Name = "chkViewPatrolSpeed";
			this.chkViewPatrolSpeed.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkViewPatrolSpeed.Properties.Appearance.Options.UseFont = true;
			this.chkViewPatrolSpeed.Properties.Caption = "visualizza velocità pattuglia";
			this.chkViewPatrolSpeed.Size = new System.Drawing.Size(252, 21);
			this.chkViewPatrolSpeed.TabIndex = 66;
			this.chkViewPatrolSpeed.CheckedChanged += new System.EventHandler(this.chkViewPatrolSpeed_CheckedChanged);
			// 
			// chkViewAllowSpeed
			// 
			this.chkViewAllowSpeed.Location = new System.Drawing.Point(19, 50);
			this.chkViewAllowSpeed.Name = "chkViewAllowSpeed";
			this.chkViewAllowSpeed.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkViewAllowSpeed.Properties.Appearance.Options.UseFont = true;
			this.chkViewAllowSpeed.Properties.Caption = "visualizza velocità consentita";
			this.chkViewAllowSpeed.Size = new System.Drawing.Size(252, 21);
			this.chkViewAllowSpeed.TabIndex = 65;
			this.chkViewAllowSpeed.CheckedChanged += new System.EventHandler(this.chkViewAllowSpeed_CheckedChanged);
			// 
			// labelControl8
			// 
			this.labelControl8.Appearance.Font = new System.Drawing.Font("Segoe UI Semibold", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl8.Location = new System.Drawing.Point(21, 6);
			this.labelControl8.Name = "labelControl8";
			this.labelControl8.Size = new System.Drawing.Size(105, 25);
			this.labelControl8.TabIndex = 64;
			this.labelControl8.Text = "Esportazioni";
			// 
			// zuneSettingPage2
			// 
			this.zuneSettingPage2.BackColor = System.Drawing.Color.Transparent;
			this.zuneSettingPage2.Caption = "Licenza";
			this.zuneSettingPage2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zuneSettingPage2.Location = new System.Drawing.Point(0, 0);
			this.zuneSettingPage2.Name = "zuneSettingPage2";
			this.zuneSettingPage2.Size = new System.Drawing.Size(763, 551);
			this.zuneSettingPage2.TabIndex = 1;
			this.zuneSettingPage2.Transparency = 255;
			// 
			// zuneSettingPage2.WorkingArea
			// 
			this.zuneSettingPage2.WorkingArea.Controls.Add(this.btImportLic);
			this.zuneSettingPage2.WorkingArea.Controls.Add(this.labelControl3);
			this.zuneSettingPage2.WorkingArea.Controls.Add(this.listBox1);
			this.zuneSettingPage2.WorkingArea.Controls.Add(this.labelControl2);
			this.zuneSettingPage2.WorkingArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zuneSettingPage2.WorkingArea.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.zuneSettingPage2.WorkingArea.Location = new System.Drawing.Point(0, 0);
			this.zuneSettingPage2.WorkingArea.Name = "WorkingArea";
			this.zuneSettingPage2.WorkingArea.Size = new System.Drawing.Size(763, 551);
			this.zuneSettingPage2.WorkingArea.TabIndex = 1;
			// 
			// btImportLic
			// 
			this.btImportLic.Location = new System.Drawing.Point(19, 190);
			this.btImportLic.Name = "btImportLic";
			this.btImportLic.Size = new System.Drawing.Size(152, 28);
			this.btImportLic.TabIndex = 27;
			this.btImportLic.Text = "Importa file licenza ..";
			this.btImportLic.UseVisualStyleBackColor = true;
			this.btImportLic.Click += new System.EventHandler(this.btImportLic_Click);
			// 
			// labelControl3
			// 
			this.labelControl3.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl3.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl3.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.labelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl3.Location = new System.Drawing.Point(19, 150);
			this.labelControl3.Name = "labelControl3";
			this.labelControl3.Size = new System.Drawing.Size(725, 34);
			this.labelControl3.TabIndex = 26;
			this.labelControl3.Text = "Sarà possibile elaborare solamente le infrazioni rilevate da apparecchiature prese" +
    "nti in questa lista.\r\nPer modificare le apparecchiature autorizzate caricare un " +
    "file di licenza.\r\n";
			// 
			// listBox1
			// 
			this.listBox1.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.listBox1.FormattingEnabled = true;
			this.listBox1.ItemHeight = 17;
			this.listBox1.Location = new System.Drawing.Point(19, 38);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(725, 106);
			this.listBox1.TabIndex = 25;
			// 
			// labelControl2
			// 
			this.labelControl2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl2.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl2.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl2.Location = new System.Drawing.Point(19, 15);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(725, 17);
			this.labelControl2.TabIndex = 24;
			this.labelControl2.Text = "Lista apparecchiature autorizzate:\r\n";
			// 
			// zuneSettingPage3
			// 
			this.zuneSettingPage3.BackColor = System.Drawing.Color.Transparent;
			this.zuneSettingPage3.Caption = "Informazioni";
			this.zuneSettingPage3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zuneSettingPage3.Location = new System.Drawing.Point(0, 0);
			this.zuneSettingPage3.Name = "zuneSettingPage3";
			this.zuneSettingPage3.Size = new System.Drawing.Size(763, 551);
			this.zuneSettingPage3.TabIndex = 2;
			this.zuneSettingPage3.Transparency = 255;
			// 
			// zuneSettingPage3.WorkingArea
			// 
			this.zuneSettingPage3.WorkingArea.Controls.Add(this.hyperLinkEdit1);
			this.zuneSettingPage3.WorkingArea.Controls.Add(this.pictureBox1);
			this.zuneSettingPage3.WorkingArea.Controls.Add(this.labelControl1);
			this.zuneSettingPage3.WorkingArea.Controls.Add(this.labelControl4);
			this.zuneSettingPage3.WorkingArea.Controls.Add(this.labelCaption);
			this.zuneSettingPage3.WorkingArea.Controls.Add(this.labelMessage);
			this.zuneSettingPage3.WorkingArea.Controls.Add(this.pictureEdit2);
			this.zuneSettingPage3.WorkingArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zuneSettingPage3.WorkingArea.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.zuneSettingPage3.WorkingArea.Location = new System.Drawing.Point(0, 0);
			this.zuneSettingPage3.WorkingArea.Name = "WorkingArea";
			this.zuneSettingPage3.WorkingArea.Size = new System.Drawing.Size(763, 551);
			this.zuneSettingPage3.WorkingArea.TabIndex = 1;
			// 
			// hyperLinkEdit1
			// 
			this.hyperLinkEdit1.EditValue = "http://www.vendor.example";
			this.hyperLinkEdit1.Location = new System.Drawing.Point(22, 332);
			this.hyperLinkEdit1.Name = "hyperLinkEdit1";
			this.hyperLinkEdit1.Properties.AllowFocused = false;
			this.hyperLinkEdit1.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.hyperLinkEdit1.Properties.Appearance.ForeColor = System.Drawing.Color.FromArgb(241, 13, 161);
			this.hyperLinkEdit1.Properties.Appearance.Options.UseFont = true;
			this.hyperLinkEdit1.Properties.Appearance.Options.UseForeColor = true;
			this.hyperLinkEdit1.Properties.AppearanceFocused.BorderColor = System.Drawing.Color.Transparent;
			this.hyperLinkEdit1.Properties.AppearanceFocused.Options.UseBorderColor = true;
			this.hyperLinkEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.hyperLinkEdit1.Size = new System.Drawing.Size(126, 22);
			this.hyperLinkEdit1.TabIndex = 26;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Vizier_XML.Properties.Resources.XL_Tribal_2;
			this.pictureBox1.Location = new System.Drawing.Point(13, 18);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 25;
			this.pictureBox1.TabStop = false;
			// 
			// labelControl1
			// 
			this.labelControl1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl1.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl1.Location = new System.Drawing.Point(22, 258);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(725, 51);
			this.labelControl1.TabIndex = 23;
			this.labelControl1.Text = resources.GetString("labelControl1.Text");
			// 
			// labelControl4
			// 
			this.labelControl4.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(82)))), ((int)(((byte)(20)))));
			this.labelControl4.Appearance.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(13)))), ((int)(((byte)(161)))));
			this.labelControl4.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.labelControl4.Location = new System.Drawing.Point(13, 6);
			this.labelControl4.Name = "labelControl4";
			this.labelControl4.Size = new System.Drawing.Size(138, 6);
			this.labelControl4.TabIndex = 22;
			// 
			// labelCaption
			// 
			this.labelCaption.Appearance.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelCaption.Location = new System.Drawing.Point(51, 18);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(386, 32);
			this.labelCaption.TabIndex = 21;
			this.labelCaption.Text = "INFORMAZIONI SUL SOFTWARE {0}";
			// 
			// labelMessage
			// 
			this.labelMessage.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelMessage.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.labelMessage.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.labelMessage.Location = new System.Drawing.Point(267, 130);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(395, 92);
			this.labelMessage.TabIndex = 20;
			this.labelMessage.Text = "{0}\r\n{1}\r\nTutti i diritti riservati.\r\nVersione {2}";
			// 
			// pictureEdit2
			// 
			this.pictureEdit2.EditValue = global::Vizier_XML.Properties.Resources.test_logo_3;
			this.pictureEdit2.Location = new System.Drawing.Point(13, 78);
			this.pictureEdit2.Name = "pictureEdit2";
			this.pictureEdit2.Properties.AllowFocused = false;
			this.pictureEdit2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pictureEdit2.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
			this.pictureEdit2.Size = new System.Drawing.Size(206, 144);
			this.pictureEdit2.TabIndex = 24;
			// 
			// chkNoXMLExport
			// 
			this.chkNoXMLExport.Location = new System.Drawing.Point(293, 190);
			this.chkNoXMLExport.Name = "chkNoXMLExport";
			this.chkNoXMLExport.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkNoXMLExport.Properties.Appearance.Options.UseFont = true;
			this.chkNoXMLExport.Properties.Caption = "non esportare XML";
			this.chkNoXMLExport.Size = new System.Drawing.Size(252, 21);
			this.chkNoXMLExport.TabIndex = 85;
			this.chkNoXMLExport.CheckedChanged += new System.EventHandler(this.chkNoXMLExport_CheckedChanged);
			// 
			// chkNoCoordsOnPic
			// 
			this.chkNoCoordsOnPic.Location = new System.Drawing.Point(293, 217);
			this.chkNoCoordsOnPic.Name = "chkNoCoordsOnPic";
			this.chkNoCoordsOnPic.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkNoCoordsOnPic.Properties.Appearance.Options.UseFont = true;
			this.chkNoCoordsOnPic.Properties.Caption = "non visualizzare coordinate su foto";
			this.chkNoCoordsOnPic.Size = new System.Drawing.Size(252, 21);
			this.chkNoCoordsOnPic.TabIndex = 86;
			this.chkNoCoordsOnPic.CheckedChanged += new System.EventHandler(this.chkNoCoordsOnPic_CheckedChanged);
			// 
			// chkShowNotesOnPic
			// 
			this.chkShowNotesOnPic.Location = new System.Drawing.Point(19, 338);
			this.chkShowNotesOnPic.Name = "chkShowNotesOnPic";
			this.chkShowNotesOnPic.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.chkShowNotesOnPic.Properties.Appearance.Options.UseFont = true;
			this.chkShowNotesOnPic.Properties.Caption = "utilizza commento personalizzato su foto";
			this.chkShowNotesOnPic.Size = new System.Drawing.Size(277, 21);
			this.chkShowNotesOnPic.TabIndex = 87;
			this.chkShowNotesOnPic.CheckedChanged += new System.EventHandler(this.chkShowNotesOnPic_CheckedChanged);
			// 
			// labelControl12
			// 
			this.labelControl12.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelControl12.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelControl12.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
			this.labelControl12.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl12.Location = new System.Drawing.Point(19, 365);
			this.labelControl12.Name = "labelControl12";
			this.labelControl12.Size = new System.Drawing.Size(739, 51);
			this.labelControl12.TabIndex = 88;
			this.labelControl12.Text = resources.GetString("labelControl12.Text");
			// 
			// SettingsView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.zuneSettingsControl1);
			this.Controls.Add(this.panel1);
			this.Name = "SettingsView";
			this.Size = new System.Drawing.Size(1027, 668);
			this.zuneSettingsControl1.WorkingArea.ResumeLayout(false);
			this.zuneSettingPage1.WorkingArea.ResumeLayout(false);
			this.zuneSettingPage1.WorkingArea.PerformLayout();
			this.zuneSettingPage1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkExportSingleZip.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowProgressiveNr.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAgente.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txCache.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btFolder.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCache.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkViewRecordSpeed.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExportGPS.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMapKind.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExportJpeg.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkViewPatrolSpeed.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkViewAllowSpeed.Properties)).EndInit();
			this.zuneSettingPage2.WorkingArea.ResumeLayout(false);
			this.zuneSettingPage2.ResumeLayout(false);
			this.zuneSettingPage3.WorkingArea.ResumeLayout(false);
			this.zuneSettingPage3.WorkingArea.PerformLayout();
			this.zuneSettingPage3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.hyperLinkEdit1.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNoXMLExport.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNoCoordsOnPic.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowNotesOnPic.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#pragma warning restore 1591
		#endregion

		private Panel panel1;
		private ZuneFramework.Forms.ZuneSettingsControl zuneSettingsControl1;
		private ZuneFramework.Forms.ZuneSettingPage zuneSettingPage1;
		private ZuneFramework.Forms.ZuneSettingPage zuneSettingPage2;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private DevExpress.XtraEditors.LabelControl labelControl4;
		private DevExpress.XtraEditors.LabelControl labelCaption;
		private DevExpress.XtraEditors.LabelControl labelMessage;
		private DevExpress.XtraEditors.PictureEdit pictureEdit2;
		private PictureBox pictureBox1;
		private Button btImportLic;
		private DevExpress.XtraEditors.LabelControl labelControl3;
		private ListBox listBox1;
		private DevExpress.XtraEditors.LabelControl labelControl2;
		private DevExpress.XtraEditors.CheckEdit chkViewPatrolSpeed;
		private DevExpress.XtraEditors.CheckEdit chkViewAllowSpeed;
		private DevExpress.XtraEditors.LabelControl labelControl8;
		private DevExpress.XtraEditors.ComboBoxEdit cbMapKind;
		private DevExpress.XtraEditors.LabelControl labelControl25;
		private DevExpress.XtraEditors.LabelControl labelControl5;
		private DevExpress.XtraEditors.CheckEdit chkExportJpeg;
		private DevExpress.XtraEditors.CheckEdit chkExportGPS;
		private DevExpress.XtraEditors.CheckEdit chkViewRecordSpeed;
		private DevExpress.XtraEditors.ButtonEdit btFolder;
		private DevExpress.XtraEditors.LabelControl labelControl6;
		private DevExpress.XtraEditors.CheckEdit chkUseCache;
		private DevExpress.XtraEditors.TextEdit txCache;
		private DevExpress.XtraEditors.LabelControl labelControl7;
		private DevExpress.XtraEditors.LabelControl labelControl9;
		private DevExpress.XtraEditors.CheckEdit chkAgente;
		private DevExpress.XtraEditors.LabelControl labelControl10;
		private DevExpress.XtraEditors.CheckEdit chkShowProgressiveNr;
		private DevExpress.XtraEditors.LabelControl labelControl11;
		private DevExpress.XtraEditors.HyperLinkEdit hyperLinkEdit1;
		private DevExpress.XtraEditors.CheckEdit chkExportSingleZip;
		private DevExpress.XtraEditors.LabelControl labelControl12;
		private DevExpress.XtraEditors.CheckEdit chkShowNotesOnPic;
		private DevExpress.XtraEditors.CheckEdit chkNoCoordsOnPic;
		private DevExpress.XtraEditors.CheckEdit chkNoXMLExport;
		private ZuneFramework.Forms.ZuneSettingPage zuneSettingPage3;
	}
}
