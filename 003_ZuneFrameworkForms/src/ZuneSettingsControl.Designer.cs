using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZuneFramework.Forms
{
    partial class ZuneSettingsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

       

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer1 = new SplitContainer();
            this.zuneSettingListBox1 = new ZuneFramework.Forms.ZuneSettingListBox();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Location = new Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Panel1.Controls.Add(zuneSettingListBox1);
            splitContainer1.Size = new Size(626, 392);
            splitContainer1.SplitterDistance = 260;
            splitContainer1.TabIndex = 0;


            zuneSettingListBox1.BackColor = Color.White;
            zuneSettingListBox1.Dock = DockStyle.Fill;
            zuneSettingListBox1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            zuneSettingListBox1.ItemHeight = 18;
            zuneSettingListBox1.Location = new Point(0, 0);
            zuneSettingListBox1.Name = "zuneSettingListBox1";
            zuneSettingListBox1.Padding = new Padding(0, 20, 0, 0);
            zuneSettingListBox1.SelectedPage = null;
            zuneSettingListBox1.SelectedPageIndex = -1;
            zuneSettingListBox1.Size = new Size(260, 392);
            zuneSettingListBox1.TabIndex = 0;
            zuneSettingListBox1.Text = "zuneSettingListBox1";
            zuneSettingListBox1.ToolTip = null;
            // 
            // ZuneSettingsControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.None;
            BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(splitContainer1);
            Name = "ZuneSettingsControl";
            this.Size = new Size(626, 392);
            splitContainer1.Panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private SplitContainer splitContainer1;
        private ZuneSettingListBox zuneSettingListBox1;
    }
}
