namespace HQ {
	partial class ModifyQuestion {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyQuestion));
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_Lang = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_OrigText = new System.Windows.Forms.TextBox();
			this.t_ModText = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.b_Copy = new System.Windows.Forms.Button();
			this.b_Translate = new System.Windows.Forms.Button();
			this.SuspendLayout();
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
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_Lang
			// 
			this.cb_Lang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Lang.FormattingEnabled = true;
			this.cb_Lang.Items.AddRange(new object[] {
			resources.GetString("cb_Lang.Items"),
			resources.GetString("cb_Lang.Items1")});
			resources.ApplyResources(this.cb_Lang, "cb_Lang");
			this.cb_Lang.Name = "cb_Lang";
			this.cb_Lang.SelectedIndexChanged += new System.EventHandler(this.cb_Lang_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_OrigText
			// 
			resources.ApplyResources(this.t_OrigText, "t_OrigText");
			this.t_OrigText.BackColor = System.Drawing.Color.FromArgb(242, 255, 255);
			this.t_OrigText.Name = "t_OrigText";
			this.t_OrigText.ReadOnly = true;
			// 
			// t_ModText
			// 
			resources.ApplyResources(this.t_ModText, "t_ModText");
			this.t_ModText.Name = "t_ModText";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// b_Copy
			// 
			resources.ApplyResources(this.b_Copy, "b_Copy");
			this.b_Copy.Name = "b_Copy";
			this.b_Copy.UseVisualStyleBackColor = true;
			this.b_Copy.Click += new System.EventHandler(this.b_Copy_Click);
			// 
			// b_Translate
			// 
			resources.ApplyResources(this.b_Translate, "b_Translate");
			this.b_Translate.Name = "b_Translate";
			this.b_Translate.UseVisualStyleBackColor = true;
			this.b_Translate.Click += new System.EventHandler(this.b_Translate_Click);
			// 
			// ModifyQuestion
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Translate);
			this.Controls.Add(this.b_Copy);
			this.Controls.Add(this.t_ModText);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_OrigText);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cb_Lang);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Name = "ModifyQuestion";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_Lang;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_OrigText;
		private System.Windows.Forms.TextBox t_ModText;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button b_Copy;
		private System.Windows.Forms.Button b_Translate;
	}
}
