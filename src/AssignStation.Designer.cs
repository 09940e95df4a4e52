using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	partial class AssignStation
	{
		private IContainer? components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AssignStation));
			b_Station1 = new Button();
			b_Other = new Button();
			b_Close = new Button();
			b_Station2 = new Button();
			b_Station3 = new Button();
			b_Station4 = new Button();
			b_Station8 = new Button();
			b_Station7 = new Button();
			b_Station6 = new Button();
			b_Station5 = new Button();
			t_Other = new TextBox();
			b_None = new Button();
			c_Paid = new CheckBox();
			SuspendLayout();
			// 
			// b_Station1
			// 
			resources.ApplyResources(b_Station1, "b_Station1");
			b_Station1.Name = "b_Station1";
			b_Station1.UseVisualStyleBackColor = true;
			b_Station1.Click += b_Station1_Click;
			b_Station1.KeyPress += AssignStation_KeyPress;
			// 
			// b_Other
			// 
			resources.ApplyResources(b_Other, "b_Other");
			b_Other.Name = "b_Other";
			b_Other.UseVisualStyleBackColor = true;
			b_Other.Click += b_Other_Click;
			// 
			// b_Close
			// 
			resources.ApplyResources(b_Close, "b_Close");
			b_Close.DialogResult = DialogResult.Cancel;
			b_Close.Name = "b_Close";
			b_Close.UseVisualStyleBackColor = true;
			b_Close.KeyPress += AssignStation_KeyPress;
			// 
			// b_Station2
			// 
			resources.ApplyResources(b_Station2, "b_Station2");
			b_Station2.Name = "b_Station2";
			b_Station2.UseVisualStyleBackColor = true;
			b_Station2.Click += b_Station2_Click;
			b_Station2.KeyPress += AssignStation_KeyPress;
			// 
			// b_Station3
			// 
			resources.ApplyResources(b_Station3, "b_Station3");
			b_Station3.Name = "b_Station3";
			b_Station3.UseVisualStyleBackColor = true;
			b_Station3.Click += b_Station3_Click;
			b_Station3.KeyPress += AssignStation_KeyPress;
			// 
			// b_Station4
			// 
			resources.ApplyResources(b_Station4, "b_Station4");
			b_Station4.Name = "b_Station4";
			b_Station4.UseVisualStyleBackColor = true;
			b_Station4.Click += b_Station4_Click;
			b_Station4.KeyPress += AssignStation_KeyPress;
			// 
			// b_Station8
			// 
			resources.ApplyResources(b_Station8, "b_Station8");
			b_Station8.Name = "b_Station8";
			b_Station8.UseVisualStyleBackColor = true;
			b_Station8.Click += b_Station8_Click;
			b_Station8.KeyPress += AssignStation_KeyPress;
			// 
			// b_Station7
			// 
			resources.ApplyResources(b_Station7, "b_Station7");
			b_Station7.Name = "b_Station7";
			b_Station7.UseVisualStyleBackColor = true;
			b_Station7.Click += b_Station7_Click;
			b_Station7.KeyPress += AssignStation_KeyPress;
			// 
			// b_Station6
			// 
			resources.ApplyResources(b_Station6, "b_Station6");
			b_Station6.Name = "b_Station6";
			b_Station6.UseVisualStyleBackColor = true;
			b_Station6.Click += b_Station6_Click;
			b_Station6.KeyPress += AssignStation_KeyPress;
			// 
			// b_Station5
			// 
			resources.ApplyResources(b_Station5, "b_Station5");
			b_Station5.Name = "b_Station5";
			b_Station5.UseVisualStyleBackColor = true;
			b_Station5.Click += b_Station5_Click;
			b_Station5.KeyPress += AssignStation_KeyPress;
			// 
			// t_Other
			// 
			resources.ApplyResources(t_Other, "t_Other");
			t_Other.Name = "t_Other";
			// 
			// b_None
			// 
			resources.ApplyResources(b_None, "b_None");
			b_None.Name = "b_None";
			b_None.UseVisualStyleBackColor = true;
			b_None.Click += b_None_Click;
			// 
			// c_Paid
			// 
			resources.ApplyResources(c_Paid, "c_Paid");
			c_Paid.Name = "c_Paid";
			c_Paid.UseVisualStyleBackColor = true;
			c_Paid.CheckedChanged += c_Paid_CheckedChanged;
			// 
			// AssignStation
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = b_Close;
			ControlBox = false;
			Controls.Add(c_Paid);
			Controls.Add(b_None);
			Controls.Add(t_Other);
			Controls.Add(b_Station8);
			Controls.Add(b_Station7);
			Controls.Add(b_Station6);
			Controls.Add(b_Station5);
			Controls.Add(b_Station4);
			Controls.Add(b_Station3);
			Controls.Add(b_Station2);
			Controls.Add(b_Close);
			Controls.Add(b_Other);
			Controls.Add(b_Station1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "AssignStation";
			ShowInTaskbar = false;
			KeyPress += AssignStation_KeyPress;
			ResumeLayout(false);
			PerformLayout();
		}

		private Button b_Station1;
		private Button b_Other;
		private Button b_Close;
		private Button b_Station2;
		private Button b_Station3;
		private Button b_Station4;
		private Button b_Station8;
		private Button b_Station7;
		private Button b_Station6;
		private Button b_Station5;
		private TextBox t_Other;
		private Button b_None;
		private CheckBox c_Paid;
	}
}
