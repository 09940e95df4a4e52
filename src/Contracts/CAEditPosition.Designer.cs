namespace HQ.Contracts
{
    partial class CAEditPosition
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( CAEditPosition ) );
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.t_Position = new System.Windows.Forms.TextBox();
            this.t_Descr = new System.Windows.Forms.TextBox();
            this.b_Editor = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.dt_Open = new System.Windows.Forms.DateTimePicker();
            this.ud_Openings = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.dt_Close = new System.Windows.Forms.DateTimePicker();
            this.c_Openings = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.b_EditPreReqs = new System.Windows.Forms.Button();
            this.lv_AvailReqs = new System.Windows.Forms.ListView();
            this.ch_Item = new System.Windows.Forms.ColumnHeader();
            this.ch_Type = new System.Windows.Forms.ColumnHeader();
            this.ch_Level = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList( this.components );
            this.label4 = new System.Windows.Forms.Label();
            ( (System.ComponentModel.ISupportInitialize)( this.ud_Openings ) ).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // t_Position
            // 
            resources.ApplyResources( this.t_Position, "t_Position" );
            this.t_Position.Name = "t_Position";
            // 
            // t_Descr
            // 
            resources.ApplyResources( this.t_Descr, "t_Descr" );
            this.t_Descr.Name = "t_Descr";
            // 
            // b_Editor
            // 
            resources.ApplyResources( this.b_Editor, "b_Editor" );
            this.b_Editor.Name = "b_Editor";
            this.b_Editor.UseVisualStyleBackColor = true;
            this.b_Editor.Click += new System.EventHandler( this.b_Editor_Click );
            // 
            // b_Save
            // 
            resources.ApplyResources( this.b_Save, "b_Save" );
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler( this.b_Save_Click );
            // 
            // b_Cancel
            // 
            resources.ApplyResources( this.b_Cancel, "b_Cancel" );
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources( this.label3, "label3" );
            this.label3.Name = "label3";
            // 
            // dt_Open
            // 
            resources.ApplyResources( this.dt_Open, "dt_Open" );
            this.dt_Open.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_Open.Name = "dt_Open";
            // 
            // ud_Openings
            // 
            resources.ApplyResources( this.ud_Openings, "ud_Openings" );
            this.ud_Openings.Name = "ud_Openings";
            // 
            // label5
            // 
            resources.ApplyResources( this.label5, "label5" );
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources( this.label6, "label6" );
            this.label6.Name = "label6";
            // 
            // dt_Close
            // 
            resources.ApplyResources( this.dt_Close, "dt_Close" );
            this.dt_Close.Checked = false;
            this.dt_Close.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_Close.Name = "dt_Close";
            this.dt_Close.ShowCheckBox = true;
            // 
            // c_Openings
            // 
            resources.ApplyResources( this.c_Openings, "c_Openings" );
            this.c_Openings.Name = "c_Openings";
            this.c_Openings.UseVisualStyleBackColor = true;
            this.c_Openings.CheckedChanged += new System.EventHandler( this.c_Openings_CheckedChanged );
            // 
            // groupBox1
            // 
            resources.ApplyResources( this.groupBox1, "groupBox1" );
            this.groupBox1.Controls.Add( this.b_EditPreReqs );
            this.groupBox1.Controls.Add( this.lv_AvailReqs );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // b_EditPreReqs
            // 
            resources.ApplyResources( this.b_EditPreReqs, "b_EditPreReqs" );
            this.b_EditPreReqs.Name = "b_EditPreReqs";
            this.b_EditPreReqs.UseVisualStyleBackColor = true;
            this.b_EditPreReqs.Click += new System.EventHandler( this.b_EditPreReqs_Click );
            // 
            // lv_AvailReqs
            // 
            resources.ApplyResources( this.lv_AvailReqs, "lv_AvailReqs" );
            this.lv_AvailReqs.CheckBoxes = true;
            this.lv_AvailReqs.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.ch_Item,
            this.ch_Type,
            this.ch_Level} );
            this.lv_AvailReqs.FullRowSelect = true;
            this.lv_AvailReqs.MultiSelect = false;
            this.lv_AvailReqs.Name = "lv_AvailReqs";
            this.lv_AvailReqs.SmallImageList = this.imageList1;
            this.lv_AvailReqs.UseCompatibleStateImageBehavior = false;
            this.lv_AvailReqs.View = System.Windows.Forms.View.Details;
            this.lv_AvailReqs.DoubleClick += new System.EventHandler( this.lv_AvailReqs_DoubleClick );
            // 
            // ch_Item
            // 
            resources.ApplyResources( this.ch_Item, "ch_Item" );
            // 
            // ch_Type
            // 
            resources.ApplyResources( this.ch_Type, "ch_Type" );
            // 
            // ch_Level
            // 
            resources.ApplyResources( this.ch_Level, "ch_Level" );
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageList1.ImageStream" ) ) );
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName( 0, "Up.png" );
            // 
            // label4
            // 
            resources.ApplyResources( this.label4, "label4" );
            this.label4.Name = "label4";
            // 
            // CAEditPosition
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add( this.label4 );
            this.Controls.Add( this.groupBox1 );
            this.Controls.Add( this.c_Openings );
            this.Controls.Add( this.label6 );
            this.Controls.Add( this.dt_Close );
            this.Controls.Add( this.label5 );
            this.Controls.Add( this.ud_Openings );
            this.Controls.Add( this.dt_Open );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.b_Cancel );
            this.Controls.Add( this.b_Save );
            this.Controls.Add( this.b_Editor );
            this.Controls.Add( this.t_Descr );
            this.Controls.Add( this.t_Position );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.label1 );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "CAEditPosition";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.CAEditPosition_FormClosed );
            this.Load += new System.EventHandler( this.CAEditPosition_Load );
            ( (System.ComponentModel.ISupportInitialize)( this.ud_Openings ) ).EndInit();
            this.groupBox1.ResumeLayout( false );
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_Position;
        private System.Windows.Forms.TextBox t_Descr;
        private System.Windows.Forms.Button b_Editor;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DateTimePicker dt_Open;
        private System.Windows.Forms.NumericUpDown ud_Openings;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.DateTimePicker dt_Close;
        private System.Windows.Forms.CheckBox c_Openings;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListView lv_AvailReqs;
        private System.Windows.Forms.ColumnHeader ch_Item;
        private System.Windows.Forms.ColumnHeader ch_Type;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button b_EditPreReqs;
        private System.Windows.Forms.ColumnHeader ch_Level;
        private System.Windows.Forms.ImageList imageList1;
    }
}
