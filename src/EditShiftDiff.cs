/*
 * Shows a fixed dialog for editing one LVI_ShiftDiffs item: its start time, end time, rate and
 * rate type. The constructor fills the controls from the item through LoadData, creating a fresh
 * item when given null. Save checks that the rate parses as a float, writes all four values back,
 * calls UpdateItems and closes with OK. Cancel closes without changing the item. Callers read the
 * result through LVI.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using HQ;
using HQ.Scheduling;

namespace HQ
{
	public class EditShiftDiff : Form
	{
		#region Fields (2) 

		private LVI_ShiftDiffs mLVI;

		private ComboBox cb_RateType;
		private DateTimePicker dt_StartTime;
		private DateTimePicker dt_EndTime;
		private Button b_Cancel;
		private Button b_Save;
		private Label label6;
		private TextBox t_Rate;
		private Label label4;
		private Label label3;
		private Label label1;
		private Label label2;
		private Container components;

		#endregion Fields 

		#region Constructors (1) 

		public EditShiftDiff(LVI_ShiftDiffs inLVI)
		{
			InitializeComponent();
			mLVI = inLVI;
			// A null argument is replaced with a new item, so LVI never returns null and LoadData
			// can read fields without checks.
			if (mLVI == null)
			{
				mLVI = new LVI_ShiftDiffs();
			}

			LoadData();
		}

		#endregion Constructors 

		#region Properties (1) 

		public LVI_ShiftDiffs LVI
		{
			get { return mLVI; }
		}

		#endregion Properties 

		#region Methods (4) 

		// Protected Methods (2) 

		protected void LoadData()
		{
			dt_StartTime.Value = mLVI.StartTime;
			dt_EndTime.Value = mLVI.EndTime;

			t_Rate.Text = mLVI.Rate.ToString();

			// The enum value doubles as the list index, so it must fall within the three combo
			// entries. Any other value makes SelectedIndex throw.
			cb_RateType.SelectedIndex = (int)mLVI.RateType;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditShiftDiff));
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.t_Rate = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.dt_StartTime = new System.Windows.Forms.DateTimePicker();
            this.dt_EndTime = new System.Windows.Forms.DateTimePicker();
            this.cb_RateType = new System.Windows.Forms.ComboBox();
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
            // t_Rate
            // 
            resources.ApplyResources(this.t_Rate, "t_Rate");
            this.t_Rate.Name = "t_Rate";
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
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // dt_StartTime
            // 
            resources.ApplyResources(this.dt_StartTime, "dt_StartTime");
            this.dt_StartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_StartTime.Name = "dt_StartTime";
            this.dt_StartTime.ShowUpDown = true;
            // 
            // dt_EndTime
            // 
            resources.ApplyResources(this.dt_EndTime, "dt_EndTime");
            this.dt_EndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_EndTime.Name = "dt_EndTime";
            this.dt_EndTime.ShowUpDown = true;
            // 
            // cb_RateType
            // 
            resources.ApplyResources(this.cb_RateType, "cb_RateType");
            this.cb_RateType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_RateType.Items.AddRange(new object[] {
            resources.GetString("cb_RateType.Items"),
            resources.GetString("cb_RateType.Items1"),
            resources.GetString("cb_RateType.Items2")});
            this.cb_RateType.Name = "cb_RateType";
            // 
            // EditShiftDiff
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.cb_RateType);
            this.Controls.Add(this.dt_EndTime);
            this.Controls.Add(this.dt_StartTime);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.t_Rate);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditShiftDiff";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			string item = "unknown";

			try
			{
                // The field name is set before parsing, so the error message names the field that
                // failed.
                item = SchedulingLocalization.s_Rate;
                float.Parse(t_Rate.Text);
			}
			catch
			{
                MessageBox.Show(this, $"{SchedulingLocalization.s_InvalidItem}: {item}", SchedulingLocalization.s_CannotSave);

				return;
			}
			
			// Nothing is written until validation passes, so a rejected save leaves the item
			// unchanged.
			mLVI.StartTime = dt_StartTime.Value;
			mLVI.EndTime = dt_EndTime.Value;
			mLVI.Rate = float.Parse(t_Rate.Text);
			// The index is cast back to the enum, which mirrors the mapping used in LoadData.
			mLVI.RateType = (LVI_ShiftDiffs.EType)cb_RateType.SelectedIndex;

			mLVI.UpdateItems();

			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion Methods 
	}
}
