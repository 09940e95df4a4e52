/*
 * Shows a fixed dialog for editing one LVI_Vacations item, which holds a number of hours and a
 * number of years. The constructor loads both values into text boxes, creating a new item when
 * given null. Save checks that both parse as integers, writes them back, calls UpdateItems and
 * closes with OK. Cancel leaves the item unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using HQ;
using HQ.Scheduling;

namespace HQ
{
	public class EditVacation : Form
	{
		#region Fields (3) 

		private LVI_Vacations mLVI;
		private Label label5;
		private Label label1;
		private TextBox t_Years;
		private TextBox t_Hours;
		private Button b_Cancel;
		private Button b_Save;
		private Label label4;
		private Label label3;
		private Label label6;
		private Container components;

		#endregion Fields 

		#region Constructors (1) 

		public EditVacation(LVI_Vacations inLVI)
		{
			InitializeComponent();
			mLVI = inLVI;
			// A null argument becomes a new item, so LVI is never null.
			if (mLVI == null)
			{
				mLVI = new LVI_Vacations();
			}

			LoadData();
		}

		#endregion Constructors 

		#region Properties (1) 

		public LVI_Vacations LVI
		{
			get { return mLVI; }
		}

		#endregion Properties 

		#region Methods (4) 

		// Protected Methods (2) 

		protected void LoadData()
		{
			t_Hours.Text = mLVI.Hours.ToString();
			t_Years.Text = mLVI.Years.ToString();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose( disposing );
		}
		// Private Methods (2) 

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditVacation));
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.t_Years = new System.Windows.Forms.TextBox();
			this.t_Hours = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// t_Years
			// 
			resources.ApplyResources(this.t_Years, "t_Years");
			this.t_Years.Name = "t_Years";
			// 
			// t_Hours
			// 
			resources.ApplyResources(this.t_Hours, "t_Hours");
			this.t_Hours.Name = "t_Hours";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// EditVacation
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.t_Years);
			this.Controls.Add(this.t_Hours);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditVacation";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private void b_Save_Click(object sender, EventArgs e)
		{
			string item = "unknown";

			try
			{
                // The label changes before each parse, so the message names the first field that
                // fails. Years is checked before Hours, so if both are invalid the message names
                // Years. A value such as "1.5" is rejected because int.Parse accepts only whole
                // numbers.
                item = SchedulingLocalization.s_Years;
                int.Parse(t_Years.Text);
                item = SchedulingLocalization.s_Hours;
                int.Parse(t_Hours.Text);
			}
			catch
			{
                MessageBox.Show(this, $"{SchedulingLocalization.s_InvalidItem}: {item}", SchedulingLocalization.s_CannotSave);

				return;
			}
			
			// The values are written only after both parses succeed, so a failed save changes
			// nothing.
			mLVI.Hours = int.Parse(t_Hours.Text);
			mLVI.Years = int.Parse(t_Years.Text);

			mLVI.UpdateItems();

			DialogResult = DialogResult.OK;
			Close();
		}
		#endregion Methods 
	}
}
