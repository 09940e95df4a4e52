namespace HQ.Polygraphs
{
	partial class ExamVars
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.p_Vars = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// b_Save
			// 
			this.b_Save.Anchor = System.Windows.Forms.AnchorStyles.Bottom
						| System.Windows.Forms.AnchorStyles.Right;
			this.b_Save.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.b_Save.Location = new System.Drawing.Point(666, 507);
			this.b_Save.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.b_Save.Name = "b_Save";
			this.b_Save.Size = new System.Drawing.Size(121, 28);
			this.b_Save.TabIndex = 13;
			this.b_Save.Text = "Modify Questions";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			this.b_Cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom
						| System.Windows.Forms.AnchorStyles.Right;
			this.b_Cancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.b_Cancel.Location = new System.Drawing.Point(570, 507);
			this.b_Cancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Size = new System.Drawing.Size(88, 28);
			this.b_Cancel.TabIndex = 12;
			this.b_Cancel.Text = "Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// p_Vars
			// 
			this.p_Vars.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.p_Vars.AutoScroll = true;
			this.p_Vars.Location = new System.Drawing.Point(0, 0);
			this.p_Vars.Name = "p_Vars";
			this.p_Vars.Size = new System.Drawing.Size(805, 501);
			this.p_Vars.TabIndex = 14;
			// 
			// ExamVars
			// 
			this.AcceptButton = this.b_Save;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ClientSize = new System.Drawing.Size(800, 547);
			this.ControlBox = false;
			this.Controls.Add(this.p_Vars);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Cancel);
			this.MinimizeBox = false;
			this.Name = "ExamVars";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Variables";
			this.Shown += new System.EventHandler(this.ExamVars_Shown);
			this.ResumeLayout(false);
		}


		#endregion
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Panel p_Vars;
	}
}
