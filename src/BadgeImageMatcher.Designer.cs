using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using HQ.DevSupport;

namespace HQ
{
    partial class BadgeImageMatcher
    {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BadgeImageMatcher));
            this.lv_Images = new System.Windows.Forms.ListView();
            this.ms_Images = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.il_Images = new System.Windows.Forms.ImageList(this.components);
            this.lv_Badges = new System.Windows.Forms.ListView();
            this.ms_Badges = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_AssignImage = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ClearImage = new System.Windows.Forms.ToolStripMenuItem();
            this.il_BadgeIcons = new System.Windows.Forms.ImageList(this.components);
            this.il_SmallBadgeIcons = new System.Windows.Forms.ImageList(this.components);
            this.pb_Image = new System.Windows.Forms.PictureBox();
            this.l_FileData = new System.Windows.Forms.Label();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.rb_Today = new System.Windows.Forms.RadioButton();
            this.rb_Yesterday = new System.Windows.Forms.RadioButton();
            this.rb_CustomDates = new System.Windows.Forms.RadioButton();
            this.cb_Category = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.t_PrefHeight = new System.Windows.Forms.TextBox();
            this.t_PrefWidth = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.c_DeleteFiles = new System.Windows.Forms.CheckBox();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.fb_Images = new System.Windows.Forms.FolderBrowserDialog();
            this.b_SelFolder = new System.Windows.Forms.Button();
            this.pb_FromImages = new System.Windows.Forms.PictureBox();
            this.pb_FromBadges = new System.Windows.Forms.PictureBox();
            this.t_Search = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.b_AddBadge = new System.Windows.Forms.Button();
            this.ms_Images.SuspendLayout();
            this.ms_Badges.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Image)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_FromImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_FromBadges)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lv_Images
            // 
            resources.ApplyResources(this.lv_Images, "lv_Images");
            this.lv_Images.ContextMenuStrip = this.ms_Images;
            this.lv_Images.FullRowSelect = true;
            this.lv_Images.LargeImageList = this.il_Images;
            this.lv_Images.MultiSelect = false;
            this.lv_Images.Name = "lv_Images";
            this.lv_Images.UseCompatibleStateImageBehavior = false;
            this.lv_Images.Click += new System.EventHandler(this.lv_Images_Click);
            this.lv_Images.DoubleClick += new System.EventHandler(this.lv_Images_DoubleClick);
            // 
            // ms_Images
            // 
            resources.ApplyResources(this.ms_Images, "ms_Images");
            this.ms_Images.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteFileToolStripMenuItem});
            this.ms_Images.Name = "ms_Images";
            // 
            // deleteFileToolStripMenuItem
            // 
            resources.ApplyResources(this.deleteFileToolStripMenuItem, "deleteFileToolStripMenuItem");
            this.deleteFileToolStripMenuItem.Name = "deleteFileToolStripMenuItem";
            this.deleteFileToolStripMenuItem.Click += new System.EventHandler(this.deleteFileToolStripMenuItem_Click);
            // 
            // il_Images
            // 
            this.il_Images.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Images.ImageStream")));
            this.il_Images.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Images.Images.SetKeyName(0, "BadgeWithoutImage.png");
            this.il_Images.Images.SetKeyName(1, "BadgeWithImage.png");
            // 
            // lv_Badges
            // 
            resources.ApplyResources(this.lv_Badges, "lv_Badges");
            this.lv_Badges.ContextMenuStrip = this.ms_Badges;
            this.lv_Badges.FullRowSelect = true;
            this.lv_Badges.LargeImageList = this.il_BadgeIcons;
            this.lv_Badges.MultiSelect = false;
            this.lv_Badges.Name = "lv_Badges";
            this.lv_Badges.SmallImageList = this.il_SmallBadgeIcons;
            this.lv_Badges.UseCompatibleStateImageBehavior = false;
            this.lv_Badges.Click += new System.EventHandler(this.lv_Badges_Click);
            this.lv_Badges.DoubleClick += new System.EventHandler(this.lv_Badges_DoubleClick);
            // 
            // ms_Badges
            // 
            resources.ApplyResources(this.ms_Badges, "ms_Badges");
            this.ms_Badges.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_AssignImage,
            this.mi_ClearImage});
            this.ms_Badges.Name = "ms_Badges";
            this.ms_Badges.Opening += new System.ComponentModel.CancelEventHandler(this.ms_Badges_Opening);
            // 
            // mi_AssignImage
            // 
            resources.ApplyResources(this.mi_AssignImage, "mi_AssignImage");
            this.mi_AssignImage.Name = "mi_AssignImage";
            this.mi_AssignImage.Click += new System.EventHandler(this.mi_AssignImage_Click);
            // 
            // mi_ClearImage
            // 
            resources.ApplyResources(this.mi_ClearImage, "mi_ClearImage");
            this.mi_ClearImage.Name = "mi_ClearImage";
            this.mi_ClearImage.Click += new System.EventHandler(this.mi_ClearImage_Click);
            // 
            // il_BadgeIcons
            // 
            this.il_BadgeIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_BadgeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_BadgeIcons.ImageStream")));
            this.il_BadgeIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.il_BadgeIcons.Images.SetKeyName(0, "BadgeWithoutImage.png");
            this.il_BadgeIcons.Images.SetKeyName(1, "BadgeWithImage.png");
            // 
            // il_SmallBadgeIcons
            // 
            this.il_SmallBadgeIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_SmallBadgeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_SmallBadgeIcons.ImageStream")));
            this.il_SmallBadgeIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.il_SmallBadgeIcons.Images.SetKeyName(0, "BadgeWithoutImage.png");
            this.il_SmallBadgeIcons.Images.SetKeyName(1, "BadgeWithImage.png");
            // 
            // pb_Image
            // 
            resources.ApplyResources(this.pb_Image, "pb_Image");
            this.pb_Image.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pb_Image.Name = "pb_Image";
            this.pb_Image.TabStop = false;
            // 
            // l_FileData
            // 
            resources.ApplyResources(this.l_FileData, "l_FileData");
            this.l_FileData.Name = "l_FileData";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
            // 
            // rb_Today
            // 
            resources.ApplyResources(this.rb_Today, "rb_Today");
            this.rb_Today.Checked = true;
            this.rb_Today.Name = "rb_Today";
            this.rb_Today.TabStop = true;
            this.rb_Today.UseVisualStyleBackColor = true;
            this.rb_Today.CheckedChanged += new System.EventHandler(this.rb_Today_CheckedChanged);
            // 
            // rb_Yesterday
            // 
            resources.ApplyResources(this.rb_Yesterday, "rb_Yesterday");
            this.rb_Yesterday.Name = "rb_Yesterday";
            this.rb_Yesterday.UseVisualStyleBackColor = true;
            this.rb_Yesterday.CheckedChanged += new System.EventHandler(this.rb_Yesterday_CheckedChanged);
            // 
            // rb_CustomDates
            // 
            resources.ApplyResources(this.rb_CustomDates, "rb_CustomDates");
            this.rb_CustomDates.Name = "rb_CustomDates";
            this.rb_CustomDates.UseVisualStyleBackColor = true;
            this.rb_CustomDates.CheckedChanged += new System.EventHandler(this.rb_CustomDates_CheckedChanged);
            // 
            // cb_Category
            // 
            resources.ApplyResources(this.cb_Category, "cb_Category");
            this.cb_Category.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Category.FormattingEnabled = true;
            this.cb_Category.Name = "cb_Category";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.t_PrefHeight);
            this.groupBox1.Controls.Add(this.t_PrefWidth);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.c_DeleteFiles);
            this.groupBox1.Controls.Add(this.t_Name);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.rb_Today);
            this.groupBox1.Controls.Add(this.cb_Category);
            this.groupBox1.Controls.Add(this.rb_Yesterday);
            this.groupBox1.Controls.Add(this.rb_CustomDates);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // t_PrefHeight
            // 
            resources.ApplyResources(this.t_PrefHeight, "t_PrefHeight");
            this.t_PrefHeight.Name = "t_PrefHeight";
            // 
            // t_PrefWidth
            // 
            resources.ApplyResources(this.t_PrefWidth, "t_PrefWidth");
            this.t_PrefWidth.Name = "t_PrefWidth";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // c_DeleteFiles
            // 
            resources.ApplyResources(this.c_DeleteFiles, "c_DeleteFiles");
            this.c_DeleteFiles.Checked = true;
            this.c_DeleteFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_DeleteFiles.Name = "c_DeleteFiles";
            this.c_DeleteFiles.UseVisualStyleBackColor = true;
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // fb_Images
            // 
            resources.ApplyResources(this.fb_Images, "fb_Images");
            // 
            // b_SelFolder
            // 
            resources.ApplyResources(this.b_SelFolder, "b_SelFolder");
            this.b_SelFolder.Name = "b_SelFolder";
            this.b_SelFolder.UseVisualStyleBackColor = true;
            this.b_SelFolder.Click += new System.EventHandler(this.b_SelFolder_Click);
            // 
            // pb_FromImages
            // 
            resources.ApplyResources(this.pb_FromImages, "pb_FromImages");
            this.pb_FromImages.Name = "pb_FromImages";
            this.pb_FromImages.TabStop = false;
            // 
            // pb_FromBadges
            // 
            resources.ApplyResources(this.pb_FromBadges, "pb_FromBadges");
            this.pb_FromBadges.Name = "pb_FromBadges";
            this.pb_FromBadges.TabStop = false;
            // 
            // t_Search
            // 
            resources.ApplyResources(this.t_Search, "t_Search");
            this.t_Search.Name = "t_Search";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // b_AddBadge
            // 
            resources.ApplyResources(this.b_AddBadge, "b_AddBadge");
            this.b_AddBadge.Name = "b_AddBadge";
            this.b_AddBadge.UseVisualStyleBackColor = true;
            this.b_AddBadge.Click += new System.EventHandler(this.b_AddBadge_Click);
            // 
            // BadgeImageMatcher
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.Controls.Add(this.b_AddBadge);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.t_Search);
            this.Controls.Add(this.pb_FromBadges);
            this.Controls.Add(this.pb_FromImages);
            this.Controls.Add(this.b_SelFolder);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.l_FileData);
            this.Controls.Add(this.pb_Image);
            this.Controls.Add(this.lv_Badges);
            this.Controls.Add(this.lv_Images);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "BadgeImageMatcher";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BadgeImageMatcher_FormClosing);
            this.ms_Images.ResumeLayout(false);
            this.ms_Badges.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_Image)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_FromImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_FromBadges)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
