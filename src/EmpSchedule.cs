/*
 * Shows one employee's shifts between two picked dates and prints the schedule. The constructor
 * puts the employee's last and first name in the title, sets the range to today through 13 days
 * ahead, and loads the list. Show reloads the list for the picked range. Print passes only the
 * start date to Employee.PrintSchedule.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// A person's shifts over a period (recorded shifts plus the permanent schedule still to
	/// come, as the printed schedule has them), with Print for the schedule report.
	/// </summary>
	public class EmpSchedule : Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;

		private DateTimePicker dt_Start;
		private DateTimePicker dt_End;
		private Button b_Show;
		private ListView lv_Shifts;
		private Button b_Print;
		private Button b_Close;

		public EmpSchedule(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			InitializeComponent();
			new DateSorter(lv_Shifts, 0, 0);
			Text = "Schedule - " + Query.QuickQuery(mConnMgr, mEmployeeKey, "employees", "LastName", "") + ", "
				+ Query.QuickQuery(mConnMgr, mEmployeeKey, "employees", "FirstName", "");
			dt_Start.Value = DateTime.Today;
			dt_End.Value = DateTime.Today.AddDays(13);
			LoadShifts();
		}

		private void LoadShifts()
		{
			lv_Shifts.Items.Clear();
			// The end passes as midnight after the picked end day. Picking the 1st to the 14th
			// therefore queries up to the start of the 15th, so the 14th's shifts are included.
			var shifts = Employee.GetPrintShiftData(mConnMgr, mEmployeeKey, dt_Start.Value.Date, dt_End.Value.Date.AddDays(1));
			// Rows are sorted by start time before they are added, so the list reads in time
			// order.
			shifts.Sort((a, b) => a.Start.CompareTo(b.Start));
			foreach (Employee.SPrintShiftData shift in shifts)
			{
				string[] items =
				{
					shift.Start.ToShortDateString(),
					shift.Start.ToShortTimeString() + " - " + shift.End.ToShortTimeString(),
					shift.ClientName,
					shift.SiteName,
					shift.PostName,
					shift.ShiftName,
					shift.LeaveStatus
				};
				lv_Shifts.Items.Add(new PKListItem(shift.AssignmentKey, items));
			}
		}

		private void b_Show_Click(object sender, EventArgs e)
		{
			LoadShifts();
		}

		private void b_Print_Click(object sender, EventArgs e)
		{
			Employee.PrintSchedule(mConnMgr, mEmployeeKey, dt_Start.Value.Date);
		}

		private void InitializeComponent()
		{
			Label label1 = new Label();
			dt_Start = new DateTimePicker();
			dt_End = new DateTimePicker();
			b_Show = new Button();
			lv_Shifts = new ListView();
			b_Print = new Button();
			b_Close = new Button();
			SuspendLayout();

			label1.Text = "From - to:";
			label1.AutoSize = true;
			label1.Location = new Point(12, 15);
			dt_Start.Format = DateTimePickerFormat.Short;
			dt_Start.Location = new Point(80, 12);
			dt_Start.Size = new Size(100, 20);
			dt_Start.Name = "dt_Start";
			dt_End.Format = DateTimePickerFormat.Short;
			dt_End.Location = new Point(190, 12);
			dt_End.Size = new Size(100, 20);
			dt_End.Name = "dt_End";
			b_Show.Text = "Show";
			b_Show.Location = new Point(300, 10);
			b_Show.Name = "b_Show";
			b_Show.Click += b_Show_Click;

			lv_Shifts.View = View.Details;
			lv_Shifts.FullRowSelect = true;
			lv_Shifts.Location = new Point(12, 42);
			lv_Shifts.Size = new Size(700, 300);
			lv_Shifts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lv_Shifts.Columns.Add("Date", 80);
			lv_Shifts.Columns.Add("Time", 120);
			lv_Shifts.Columns.Add("Client", 120);
			lv_Shifts.Columns.Add("Site", 120);
			lv_Shifts.Columns.Add("Post", 100);
			lv_Shifts.Columns.Add("Shift", 80);
			lv_Shifts.Columns.Add("Leave", 80);
			lv_Shifts.Name = "lv_Shifts";

			b_Print.Text = "Print";
			b_Print.Location = new Point(556, 350);
			b_Print.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			b_Print.Name = "b_Print";
			b_Print.Click += b_Print_Click;
			b_Close.Text = "Close";
			b_Close.DialogResult = DialogResult.Cancel;
			b_Close.Location = new Point(637, 350);
			b_Close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			b_Close.Name = "b_Close";

			CancelButton = b_Close;
			ClientSize = new Size(724, 385);
			Controls.Add(label1);
			Controls.Add(dt_Start);
			Controls.Add(dt_End);
			Controls.Add(b_Show);
			Controls.Add(lv_Shifts);
			Controls.Add(b_Print);
			Controls.Add(b_Close);
			Name = "EmpSchedule";
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
