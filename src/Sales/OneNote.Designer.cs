namespace HQ.Sales
{
  partial class OneNote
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OneNote));
      this.l_Title = new System.Windows.Forms.Label();
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mi_SetHighPriority = new System.Windows.Forms.ToolStripMenuItem();
      this.mi_SetNormalPriority = new System.Windows.Forms.ToolStripMenuItem();
      this.mi_SetLowPriority = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.mi_UseCallCenter = new System.Windows.Forms.ToolStripMenuItem();
      this.t_Note = new System.Windows.Forms.RichTextBox();
      this.b_Delete = new System.Windows.Forms.Button();
      this.b_Save = new System.Windows.Forms.Button();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.pb_CallCenter = new System.Windows.Forms.PictureBox();
      this.pb_CallCenterWaiting = new System.Windows.Forms.PictureBox();
      this.contextMenuStrip1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pb_CallCenter)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pb_CallCenterWaiting)).BeginInit();
      this.SuspendLayout();
      // 
      // l_Title
      // 
      this.l_Title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      this.l_Title.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
      this.l_Title.ContextMenuStrip = this.contextMenuStrip1;
      this.l_Title.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.l_Title.ForeColor = System.Drawing.Color.White;
      this.l_Title.Location = new System.Drawing.Point(3, 0);
      this.l_Title.Name = "l_Title";
      this.l_Title.Size = new System.Drawing.Size(380, 18);
      this.l_Title.TabIndex = 0;
      this.l_Title.Text = "label1";
      this.l_Title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.mi_SetHighPriority,
        this.mi_SetNormalPriority,
        this.mi_SetLowPriority,
        this.toolStripMenuItem1,
        this.mi_UseCallCenter});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      this.contextMenuStrip1.Size = new System.Drawing.Size(178, 98);
      // 
      // mi_SetHighPriority
      // 
      this.mi_SetHighPriority.Name = "mi_SetHighPriority";
      this.mi_SetHighPriority.Size = new System.Drawing.Size(177, 22);
      this.mi_SetHighPriority.Text = "High Priority";
      this.mi_SetHighPriority.Click += new System.EventHandler(this.mi_SetHighPriority_Click);
      // 
      // mi_SetNormalPriority
      // 
      this.mi_SetNormalPriority.Name = "mi_SetNormalPriority";
      this.mi_SetNormalPriority.Size = new System.Drawing.Size(177, 22);
      this.mi_SetNormalPriority.Text = "Normal Priority";
      this.mi_SetNormalPriority.Click += new System.EventHandler(this.mi_SetNormalPriority_Click);
      // 
      // mi_SetLowPriority
      // 
      this.mi_SetLowPriority.Name = "mi_SetLowPriority";
      this.mi_SetLowPriority.Size = new System.Drawing.Size(177, 22);
      this.mi_SetLowPriority.Text = "Low Priority";
      this.mi_SetLowPriority.Click += new System.EventHandler(this.mi_SetLowPriority_Click);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      this.toolStripMenuItem1.Size = new System.Drawing.Size(174, 6);
      // 
      // mi_UseCallCenter
      // 
      this.mi_UseCallCenter.Name = "mi_UseCallCenter";
      this.mi_UseCallCenter.Size = new System.Drawing.Size(177, 22);
      this.mi_UseCallCenter.Text = "Use with CallCenter";
      this.mi_UseCallCenter.Click += new System.EventHandler(this.mi_UseCallCenter_Click);
      // 
      // t_Note
      // 
      this.t_Note.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      this.t_Note.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.t_Note.Location = new System.Drawing.Point(0, 21);
      this.t_Note.MaxLength = 32000;
      this.t_Note.Name = "t_Note";
      this.t_Note.Size = new System.Drawing.Size(383, 27);
      this.t_Note.TabIndex = 1;
      this.t_Note.Text = "";
      this.t_Note.TextChanged += new System.EventHandler(this.t_Note_TextChanged);
      // 
      // b_Delete
      // 
      this.b_Delete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.b_Delete.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("b_Delete.BackgroundImage")));
      this.b_Delete.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.b_Delete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.b_Delete.Location = new System.Drawing.Point(360, 0);
      this.b_Delete.Name = "b_Delete";
      this.b_Delete.Size = new System.Drawing.Size(20, 20);
      this.b_Delete.TabIndex = 4;
      this.b_Delete.UseVisualStyleBackColor = true;
      this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
      // 
      // b_Save
      // 
      this.b_Save.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.b_Save.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.b_Save.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.b_Save.ImageIndex = 0;
      this.b_Save.ImageList = this.imageList1;
      this.b_Save.Location = new System.Drawing.Point(334, 0);
      this.b_Save.Name = "b_Save";
      this.b_Save.Size = new System.Drawing.Size(20, 20);
      this.b_Save.TabIndex = 5;
      this.b_Save.UseVisualStyleBackColor = true;
      this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "inconclusive.bmp");
      this.imageList1.Images.SetKeyName(1, "polycomplete.bmp");
      // 
      // pb_CallCenter
      // 
      this.pb_CallCenter.Image = ((System.Drawing.Image)(resources.GetObject("pb_CallCenter.Image")));
      this.pb_CallCenter.Location = new System.Drawing.Point(302, 0);
      this.pb_CallCenter.Name = "pb_CallCenter";
      this.pb_CallCenter.Size = new System.Drawing.Size(16, 16);
      this.pb_CallCenter.TabIndex = 7;
      this.pb_CallCenter.TabStop = false;
      // 
      // pb_CallCenterWaiting
      // 
      this.pb_CallCenterWaiting.Image = ((System.Drawing.Image)(resources.GetObject("pb_CallCenterWaiting.Image")));
      this.pb_CallCenterWaiting.Location = new System.Drawing.Point(287, 0);
      this.pb_CallCenterWaiting.Name = "pb_CallCenterWaiting";
      this.pb_CallCenterWaiting.Size = new System.Drawing.Size(16, 16);
      this.pb_CallCenterWaiting.TabIndex = 8;
      this.pb_CallCenterWaiting.TabStop = false;
      // 
      // OneNote
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.pb_CallCenterWaiting);
      this.Controls.Add(this.b_Save);
      this.Controls.Add(this.b_Delete);
      this.Controls.Add(this.pb_CallCenter);
      this.Controls.Add(this.t_Note);
      this.Controls.Add(this.l_Title);
      this.Name = "OneNote";
      this.Size = new System.Drawing.Size(383, 51);
      this.contextMenuStrip1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pb_CallCenter)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pb_CallCenterWaiting)).EndInit();
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.Label l_Title;
    private System.Windows.Forms.RichTextBox t_Note;
    private System.Windows.Forms.Button b_Delete;
    private System.Windows.Forms.Button b_Save;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem mi_SetHighPriority;
    private System.Windows.Forms.ToolStripMenuItem mi_SetNormalPriority;
    private System.Windows.Forms.ToolStripMenuItem mi_SetLowPriority;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem mi_UseCallCenter;
    private System.Windows.Forms.PictureBox pb_CallCenter;
    private System.Windows.Forms.PictureBox pb_CallCenterWaiting;
  }
}
