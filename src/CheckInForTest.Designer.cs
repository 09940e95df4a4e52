namespace HQ
{
    partial class CheckInForTest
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
            Syncfusion.Windows.Forms.PdfViewer.MessageBoxSettings messageBoxSettings1 = new Syncfusion.Windows.Forms.PdfViewer.MessageBoxSettings();
            Syncfusion.Windows.PdfViewer.PdfViewerPrinterSettings pdfViewerPrinterSettings1 = new Syncfusion.Windows.PdfViewer.PdfViewerPrinterSettings();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckInForTest));
            Syncfusion.Windows.Forms.PdfViewer.TextSearchSettings textSearchSettings1 = new Syncfusion.Windows.Forms.PdfViewer.TextSearchSettings();
            fs_IDWatcher = new System.IO.FileSystemWatcher();
            toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            b_Payment = new System.Windows.Forms.Button();
            l_QStatus = new System.Windows.Forms.Label();
            pb_Filename = new System.Windows.Forms.Label();
            pb_PDF = new Syncfusion.Windows.Forms.PdfViewer.PdfViewerControl();
            pb_Preview = new System.Windows.Forms.PictureBox();
            b_ClearFile = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            lv_Examiners = new System.Windows.Forms.ListView();
            ch_Examiner = new System.Windows.Forms.ColumnHeader();
            t_FileDescr = new System.Windows.Forms.TextBox();
            b_Cancel = new System.Windows.Forms.Button();
            b_Save = new System.Windows.Forms.Button();
            label2 = new System.Windows.Forms.Label();
            pb_Photo = new System.Windows.Forms.PictureBox();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            tb_Options = new System.Windows.Forms.ToolStripButton();
            tb_EditPerson = new System.Windows.Forms.ToolStripButton();
            b_ScanID = new System.Windows.Forms.ToolStripButton();
            tb_SelectImage = new System.Windows.Forms.ToolStripButton();
            b_Camera = new System.Windows.Forms.ToolStripButton();
            tb_AddDoc = new System.Windows.Forms.ToolStripButton();
            b_Other = new System.Windows.Forms.ToolStripButton();
            openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ofd_ScanID = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)fs_IDWatcher).BeginInit();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pb_Preview).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb_Photo).BeginInit();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // fs_IDWatcher
            // 
            fs_IDWatcher.EnableRaisingEvents = true;
            fs_IDWatcher.SynchronizingObject = this;
            fs_IDWatcher.Changed += fs_IDWatcher_Changed;
            fs_IDWatcher.Created += fs_IDWatcher_Created;
            // 
            // toolStripContainer1
            // 
            toolStripContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            // 
            // toolStripContainer1.ContentPanel
            // 
            toolStripContainer1.ContentPanel.Controls.Add(b_Payment);
            toolStripContainer1.ContentPanel.Controls.Add(l_QStatus);
            toolStripContainer1.ContentPanel.Controls.Add(pb_Filename);
            toolStripContainer1.ContentPanel.Controls.Add(pb_PDF);
            toolStripContainer1.ContentPanel.Controls.Add(pb_Preview);
            toolStripContainer1.ContentPanel.Controls.Add(b_ClearFile);
            toolStripContainer1.ContentPanel.Controls.Add(label1);
            toolStripContainer1.ContentPanel.Controls.Add(lv_Examiners);
            toolStripContainer1.ContentPanel.Controls.Add(t_FileDescr);
            toolStripContainer1.ContentPanel.Controls.Add(b_Cancel);
            toolStripContainer1.ContentPanel.Controls.Add(b_Save);
            toolStripContainer1.ContentPanel.Controls.Add(label2);
            toolStripContainer1.ContentPanel.Controls.Add(pb_Photo);
            toolStripContainer1.ContentPanel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(739, 425);
            toolStripContainer1.Location = new System.Drawing.Point(-2, -1);
            toolStripContainer1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            toolStripContainer1.Name = "toolStripContainer1";
            toolStripContainer1.Size = new System.Drawing.Size(739, 450);
            toolStripContainer1.TabIndex = 6;
            toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
            // 
            // b_Payment
            // 
            b_Payment.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            b_Payment.Location = new System.Drawing.Point(428, 387);
            b_Payment.Name = "b_Payment";
            b_Payment.Size = new System.Drawing.Size(75, 23);
            b_Payment.TabIndex = 18;
            b_Payment.Text = "Payment...";
            b_Payment.UseVisualStyleBackColor = true;
            b_Payment.Click += b_Payment_Click;
            // 
            // l_QStatus
            // 
            l_QStatus.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            l_QStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            l_QStatus.ForeColor = System.Drawing.Color.Red;
            l_QStatus.Location = new System.Drawing.Point(121, 250);
            l_QStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            l_QStatus.Name = "l_QStatus";
            l_QStatus.Size = new System.Drawing.Size(163, 13);
            l_QStatus.TabIndex = 17;
            l_QStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pb_Filename
            // 
            pb_Filename.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            pb_Filename.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            pb_Filename.Location = new System.Drawing.Point(419, 1);
            pb_Filename.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            pb_Filename.Name = "pb_Filename";
            pb_Filename.Size = new System.Drawing.Size(315, 288);
            pb_Filename.TabIndex = 16;
            pb_Filename.Text = "Filename";
            pb_Filename.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            pb_Filename.Visible = false;
            pb_Filename.DoubleClick += pb_Filename_DoubleClick;
            // 
            // pb_PDF
            // 
            pb_PDF.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            pb_PDF.CursorMode = Syncfusion.Windows.Forms.PdfViewer.PdfViewerCursorMode.SelectTool;
            pb_PDF.EnableContextMenu = true;
            pb_PDF.EnableNotificationBar = false;
            pb_PDF.HorizontalScrollOffset = 0;
            pb_PDF.IsBookmarkEnabled = false;
            pb_PDF.IsTextSearchEnabled = true;
            pb_PDF.IsTextSelectionEnabled = true;
            pb_PDF.Location = new System.Drawing.Point(419, 1);
            pb_PDF.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            messageBoxSettings1.EnableNotification = true;
            pb_PDF.MessageBoxSettings = messageBoxSettings1;
            pb_PDF.MinimumZoomPercentage = 50;
            pb_PDF.Name = "pb_PDF";
            pb_PDF.PageBorderThickness = 1;
            pdfViewerPrinterSettings1.Copies = 1;
            pdfViewerPrinterSettings1.PageOrientation = Syncfusion.Windows.PdfViewer.PdfViewerPrintOrientation.Auto;
            pdfViewerPrinterSettings1.PageSize = Syncfusion.Windows.PdfViewer.PdfViewerPrintSize.ActualSize;
            pdfViewerPrinterSettings1.PrintLocation = (System.Drawing.PointF)resources.GetObject("pdfViewerPrinterSettings1.PrintLocation");
            pdfViewerPrinterSettings1.ShowPrintStatusDialog = true;
            pb_PDF.PrinterSettings = pdfViewerPrinterSettings1;
            pb_PDF.ReferencePath = null;
            pb_PDF.ScrollDisplacementValue = 0;
            pb_PDF.ShowHorizontalScrollBar = true;
            pb_PDF.ShowToolBar = false;
            pb_PDF.ShowVerticalScrollBar = true;
            pb_PDF.Size = new System.Drawing.Size(315, 288);
            pb_PDF.SpaceBetweenPages = 8;
            pb_PDF.TabIndex = 15;
            pb_PDF.Text = "pdfViewerControl1";
            textSearchSettings1.CurrentInstanceColor = System.Drawing.Color.FromArgb(127, 255, 171, 64);
            textSearchSettings1.HighlightAllInstance = true;
            textSearchSettings1.OtherInstanceColor = System.Drawing.Color.FromArgb(127, 254, 255, 0);
            pb_PDF.TextSearchSettings = textSearchSettings1;
            pb_PDF.ThemeName = "Default";
            pb_PDF.VerticalScrollOffset = 0;
            pb_PDF.Visible = false;
            pb_PDF.VisualStyle = Syncfusion.Windows.Forms.PdfViewer.VisualStyle.Default;
            pb_PDF.ZoomMode = Syncfusion.Windows.Forms.PdfViewer.ZoomMode.FitPage;
            // 
            // pb_Preview
            // 
            pb_Preview.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            pb_Preview.Location = new System.Drawing.Point(419, 1);
            pb_Preview.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            pb_Preview.Name = "pb_Preview";
            pb_Preview.Size = new System.Drawing.Size(315, 288);
            pb_Preview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            pb_Preview.TabIndex = 14;
            pb_Preview.TabStop = false;
            pb_Preview.Visible = false;
            // 
            // b_ClearFile
            // 
            b_ClearFile.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            b_ClearFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F);
            b_ClearFile.Location = new System.Drawing.Point(659, 326);
            b_ClearFile.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            b_ClearFile.Name = "b_ClearFile";
            b_ClearFile.Size = new System.Drawing.Size(58, 23);
            b_ClearFile.TabIndex = 12;
            b_ClearFile.Text = "Clear";
            b_ClearFile.UseVisualStyleBackColor = true;
            b_ClearFile.Click += b_ClearFile_Click;
            // 
            // label1
            // 
            label1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            label1.Location = new System.Drawing.Point(424, 330);
            label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(88, 13);
            label1.TabIndex = 11;
            label1.Text = "ID Description";
            // 
            // lv_Examiners
            // 
            lv_Examiners.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            lv_Examiners.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Examiner });
            lv_Examiners.FullRowSelect = true;
            lv_Examiners.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            lv_Examiners.Location = new System.Drawing.Point(16, 268);
            lv_Examiners.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            lv_Examiners.Name = "lv_Examiners";
            lv_Examiners.Size = new System.Drawing.Size(395, 142);
            lv_Examiners.TabIndex = 10;
            lv_Examiners.UseCompatibleStateImageBehavior = false;
            lv_Examiners.View = System.Windows.Forms.View.Details;
            lv_Examiners.SelectedIndexChanged += lv_Examiners_SelectedIndexChanged;
            // 
            // ch_Examiner
            // 
            ch_Examiner.Text = "Examiner";
            ch_Examiner.Width = 203;
            // 
            // t_FileDescr
            // 
            t_FileDescr.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            t_FileDescr.Location = new System.Drawing.Point(428, 349);
            t_FileDescr.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            t_FileDescr.Name = "t_FileDescr";
            t_FileDescr.Size = new System.Drawing.Size(289, 23);
            t_FileDescr.TabIndex = 9;
            t_FileDescr.Text = "ID Presented ";
            // 
            // b_Cancel
            // 
            b_Cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            b_Cancel.Location = new System.Drawing.Point(535, 385);
            b_Cancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            b_Cancel.Name = "b_Cancel";
            b_Cancel.Size = new System.Drawing.Size(88, 27);
            b_Cancel.TabIndex = 8;
            b_Cancel.Text = "Cancel";
            b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_Save
            // 
            b_Save.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            b_Save.Location = new System.Drawing.Point(629, 385);
            b_Save.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            b_Save.Name = "b_Save";
            b_Save.Size = new System.Drawing.Size(88, 27);
            b_Save.TabIndex = 7;
            b_Save.Text = "Check-In";
            b_Save.UseVisualStyleBackColor = true;
            b_Save.Click += b_Save_Click;
            // 
            // label2
            // 
            label2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            label2.Location = new System.Drawing.Point(16, 250);
            label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(58, 13);
            label2.TabIndex = 5;
            label2.Text = "Examiner";
            // 
            // pb_Photo
            // 
            pb_Photo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            pb_Photo.Location = new System.Drawing.Point(16, 3);
            pb_Photo.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            pb_Photo.Name = "pb_Photo";
            pb_Photo.Size = new System.Drawing.Size(400, 225);
            pb_Photo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            pb_Photo.TabIndex = 3;
            pb_Photo.TabStop = false;
            // 
            // toolStrip1
            // 
            toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { tb_Options, tb_EditPerson, b_ScanID, tb_SelectImage, b_Camera, tb_AddDoc, b_Other });
            toolStrip1.Location = new System.Drawing.Point(3, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new System.Drawing.Size(542, 25);
            toolStrip1.TabIndex = 0;
            // 
            // tb_Options
            // 
            tb_Options.Image = (System.Drawing.Image)resources.GetObject("tb_Options.Image");
            tb_Options.ImageTransparentColor = System.Drawing.Color.Magenta;
            tb_Options.Name = "tb_Options";
            tb_Options.Size = new System.Drawing.Size(78, 22);
            tb_Options.Text = "Options...";
            tb_Options.Click += tb_Options_Click;
            // 
            // tb_EditPerson
            // 
            tb_EditPerson.Image = (System.Drawing.Image)resources.GetObject("tb_EditPerson.Image");
            tb_EditPerson.ImageTransparentColor = System.Drawing.Color.Magenta;
            tb_EditPerson.Name = "tb_EditPerson";
            tb_EditPerson.Size = new System.Drawing.Size(95, 22);
            tb_EditPerson.Text = "Edit Person...";
            tb_EditPerson.Click += tb_EditPerson_Click;
            // 
            // b_ScanID
            // 
            b_ScanID.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            b_ScanID.Image = (System.Drawing.Image)resources.GetObject("b_ScanID.Image");
            b_ScanID.ImageTransparentColor = System.Drawing.Color.Magenta;
            b_ScanID.Name = "b_ScanID";
            b_ScanID.Size = new System.Drawing.Size(23, 22);
            b_ScanID.Text = "Scan ID...";
            b_ScanID.Click += b_ScanID_Click;
            // 
            // tb_SelectImage
            // 
            tb_SelectImage.Image = (System.Drawing.Image)resources.GetObject("tb_SelectImage.Image");
            tb_SelectImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            tb_SelectImage.Name = "tb_SelectImage";
            tb_SelectImage.Size = new System.Drawing.Size(117, 22);
            tb_SelectImage.Text = "Select ID Image...";
            tb_SelectImage.Click += tb_SelectImage_Click;
            // 
            // b_Camera
            // 
            b_Camera.Image = (System.Drawing.Image)resources.GetObject("b_Camera.Image");
            b_Camera.ImageTransparentColor = System.Drawing.Color.Magenta;
            b_Camera.Name = "b_Camera";
            b_Camera.Size = new System.Drawing.Size(77, 22);
            b_Camera.Text = "Camera...";
            b_Camera.Click += b_Camera_Click;
            // 
            // tb_AddDoc
            // 
            tb_AddDoc.Image = (System.Drawing.Image)resources.GetObject("tb_AddDoc.Image");
            tb_AddDoc.ImageTransparentColor = System.Drawing.Color.Magenta;
            tb_AddDoc.Name = "tb_AddDoc";
            tb_AddDoc.Size = new System.Drawing.Size(74, 22);
            tb_AddDoc.Text = "Add RF...";
            tb_AddDoc.ToolTipText = "Add default release form";
            tb_AddDoc.Click += tb_AddDoc_Click;
            // 
            // b_Other
            // 
            b_Other.Image = (System.Drawing.Image)resources.GetObject("b_Other.Image");
            b_Other.ImageTransparentColor = System.Drawing.Color.Magenta;
            b_Other.Name = "b_Other";
            b_Other.Size = new System.Drawing.Size(66, 22);
            b_Other.Text = "Other...";
            b_Other.Click += b_Other_Click;
            // 
            // openFileDialog1
            // 
            openFileDialog1.FileName = "openFileDialog1";
            // 
            // ofd_ScanID
            // 
            ofd_ScanID.FileName = "openFileDialog2";
            ofd_ScanID.Title = "Select ID Scanner Application";
            // 
            // CheckInForTest
            // 
            AcceptButton = b_Save;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = b_Cancel;
            ClientSize = new System.Drawing.Size(737, 449);
            ControlBox = false;
            Controls.Add(toolStripContainer1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            Name = "CheckInForTest";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Check-In";
            FormClosed += CheckInForTest_FormClosed;
            Load += CheckInForTest_Load;
            KeyDown += CheckInForTest_KeyDown;
            ((System.ComponentModel.ISupportInitialize)fs_IDWatcher).EndInit();
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.ContentPanel.PerformLayout();
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pb_Preview).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb_Photo).EndInit();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
        }

        private System.IO.FileSystemWatcher fs_IDWatcher;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.TextBox t_FileDescr;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pb_Photo;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tb_Options;
        private System.Windows.Forms.ToolStripButton tb_EditPerson;
        private System.Windows.Forms.ToolStripButton tb_SelectImage;
        private System.Windows.Forms.ListView lv_Examiners;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ColumnHeader ch_Examiner;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button b_ClearFile;
        private System.Windows.Forms.ToolStripButton b_Camera;
        private System.Windows.Forms.ToolStripButton b_Other;
        private Syncfusion.Windows.Forms.PdfViewer.PdfViewerControl pb_PDF;
        private System.Windows.Forms.PictureBox pb_Preview;
        private System.Windows.Forms.Label pb_Filename;
        private System.Windows.Forms.ToolStripButton tb_AddDoc;
        private System.Windows.Forms.Label l_QStatus;
        private System.Windows.Forms.Button b_Payment;
        private System.Windows.Forms.ToolStripButton b_ScanID;
        private System.Windows.Forms.OpenFileDialog ofd_ScanID;
    }
}
