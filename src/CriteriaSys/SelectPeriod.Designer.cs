namespace HQ.CriteriaSys
{
	partial class SelectPeriod
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SelectPeriod ) );
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.t_From = new System.Windows.Forms.TextBox();
			this.cb_From = new System.Windows.Forms.ComboBox();
			this.cb_To = new System.Windows.Forms.ComboBox();
			this.t_To = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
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
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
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
			// t_From
			// 
			resources.ApplyResources( this.t_From, "t_From" );
			this.t_From.Name = "t_From";
			// 
			// cb_From
			// 
			resources.ApplyResources( this.cb_From, "cb_From" );
			this.cb_From.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_From.FormattingEnabled = true;
			this.cb_From.Items.AddRange( new object[] {
				resources.GetString( "cb_From.Items" ),
				resources.GetString( "cb_From.Items1" ),
				resources.GetString( "cb_From.Items2" ),
				resources.GetString( "cb_From.Items3" ),
				resources.GetString( "cb_From.Items4" ),
				resources.GetString( "cb_From.Items5" ),
				resources.GetString( "cb_From.Items6" ),
				resources.GetString( "cb_From.Items7" )} );
			this.cb_From.Name = "cb_From";
			// 
			// cb_To
			// 
			resources.ApplyResources( this.cb_To, "cb_To" );
			this.cb_To.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_To.FormattingEnabled = true;
			this.cb_To.Items.AddRange( new object[] {
				resources.GetString( "cb_To.Items" ),
				resources.GetString( "cb_To.Items1" ),
				resources.GetString( "cb_To.Items2" ),
				resources.GetString( "cb_To.Items3" ),
				resources.GetString( "cb_To.Items4" ),
				resources.GetString( "cb_To.Items5" ),
				resources.GetString( "cb_To.Items6" ),
				resources.GetString( "cb_To.Items7" )} );
			this.cb_To.Name = "cb_To";
			// 
			// t_To
			// 
			resources.ApplyResources( this.t_To, "t_To" );
			this.t_To.Name = "t_To";
			// 
			// label3
			// 
			resources.ApplyResources( this.label3, "label3" );
			this.label3.Name = "label3";
			// 
			// SelectPeriod
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add( this.cb_To );
			this.Controls.Add( this.t_To );
			this.Controls.Add( this.label3 );
			this.Controls.Add( this.cb_From );
			this.Controls.Add( this.t_From );
			this.Controls.Add( this.label2 );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.b_Cancel );
			this.Controls.Add( this.b_Save );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "SelectPeriod";
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_From;
		private System.Windows.Forms.ComboBox cb_From;
		private System.Windows.Forms.ComboBox cb_To;
		private System.Windows.Forms.TextBox t_To;
		private System.Windows.Forms.Label label3;
	}
}
