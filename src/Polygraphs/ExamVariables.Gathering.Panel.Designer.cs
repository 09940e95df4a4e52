namespace HQ.Polygraphs
{
	partial class ExamVarPanel
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.l_Title = new System.Windows.Forms.Label();
			this.lv_Values = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.t_Value = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// l_Title
			// 
			this.l_Title.AutoSize = true;
			this.l_Title.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.l_Title.Location = new System.Drawing.Point(12, 10);
			this.l_Title.Name = "l_Title";
			this.l_Title.Size = new System.Drawing.Size(84, 15);
			this.l_Title.TabIndex = 0;
			this.l_Title.Text = "Select a value";
			// 
			// lv_Values
			// 
			this.lv_Values.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lv_Values.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lv_Values.FullRowSelect = true;
			this.lv_Values.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lv_Values.Location = new System.Drawing.Point(12, 28);
			this.lv_Values.MultiSelect = false;
			this.lv_Values.Name = "lv_Values";
			this.lv_Values.Size = new System.Drawing.Size(785, 146);
			this.lv_Values.TabIndex = 1;
			this.lv_Values.UseCompatibleStateImageBehavior = false;
			this.lv_Values.View = System.Windows.Forms.View.Details;
			this.lv_Values.SelectedIndexChanged += new System.EventHandler(this.lv_Values_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 780;
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.label2.Location = new System.Drawing.Point(12, 187);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(82, 15);
			this.label2.TabIndex = 2;
			this.label2.Text = "Custom Value";
			// 
			// t_Value
			// 
			this.t_Value.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.t_Value.Enabled = false;
			this.t_Value.Location = new System.Drawing.Point(100, 184);
			this.t_Value.Name = "t_Value";
			this.t_Value.Size = new System.Drawing.Size(697, 23);
			this.t_Value.TabIndex = 3;
			// 
			// ExamVarPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.t_Value);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lv_Values);
			this.Controls.Add(this.l_Title);
			this.Name = "ExamVarPanel";
			this.Size = new System.Drawing.Size(800, 212);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

	}
}
