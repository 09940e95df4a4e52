/*
 * A single-instance Windows Forms window that lets the signed-in user punch in and out and shows
 * this week's punches. The static Show creates the window once and the FormClosed handler clears
 * the static reference, so later calls only bring the existing window forward. The constructor
 * reads this employee's timeclock rows newest first and derives today's clocked-in state, the key
 * of today's clock-in row and the week's total hours. Clicking the button writes the opposite
 * punch, links a clock-out to that clock-in row and prepends the new entry to the list.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms;


namespace HQ.Accounting {
	public class UserTimeClock : Form {

		/// <summary>
		/// The open window, or null when none is open; Show fills it and STimeClock_FormClosed
		/// resets it.
		/// </summary>
		private static UserTimeClock sTimeClock;

		private ConnMgr mConnMgr;
		/// <summary>
		/// Taken from the newest punch dated today; stays false when today has no punches, so the
		/// button then offers clock-in.
		/// </summary>
		private bool mClockedIn;
		/// <summary>
		/// Key of the current clock-in row, written as ClockInLink on the next clock-out and
		/// cleared after it.
		/// </summary>
		private PrimaryKey mClockInLink;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button b_ClockAction;
		private System.Windows.Forms.ListView lv_Entries;
		private System.Windows.Forms.ColumnHeader ch_Date;
		private System.Windows.Forms.ColumnHeader ch_Time;
		private System.Windows.Forms.ColumnHeader ch_InOut;
		private System.Windows.Forms.Label l_Name;
		private System.Windows.Forms.Label l_Status;
		private System.Windows.Forms.Label l_Hours;
		private System.Windows.Forms.ColumnHeader ch_Hours;

		public static UserTimeClock Show(ConnMgr inConnMgr) {
			if (sTimeClock == null) {
				sTimeClock = new UserTimeClock(inConnMgr);
				sTimeClock.FormClosed += STimeClock_FormClosed;
				sTimeClock.Show();
			}
			sTimeClock.BringToFront();
			return sTimeClock;
		}

		private static void STimeClock_FormClosed(object sender, FormClosedEventArgs e) {
			sTimeClock = null;
		}

		public UserTimeClock(ConnMgr inConnMgr) {
			InitializeComponent();
			mConnMgr = inConnMgr;
			l_Name.Text = mConnMgr.UserName;
			LoadEntries();
		}

		private void LoadEntries() {
			// Steps back to the most recent Sunday, since Sunday's DayOfWeek is 0: on a Wednesday
			// (3) the query starts three days back at midnight.
			DateTime dtStart = DateTime.Today.AddDays(-1 * (int)DateTime.Today.DayOfWeek);

			string sqlStmt1 = "SELECT * FROM timeclock WHERE FK_Employees=@FK_Employees AND DateTime>=@Start ORDER BY DateTime DESC";
			Query q = new Query(mConnMgr, sqlStmt1, "timeclock");
			q.AddInputParameter("@FK_Employees", mConnMgr.GetLinkedEmployeeKeyForUser());
			q.AddInputParameter("@Start", dtStart);
			System.Data.DataTable dataTable = q.Run();
			q.Close();

			bool bFoundToday = false;
			DateTime dtTmp = DateTime.MinValue;
			HQ.CallCenter.TimeClock.EAction eTmpAction = HQ.CallCenter.TimeClock.EAction.eNoAction;
			PKListItem itemTmp = null;
			double duration = 0.0;
			bool missingPunch = false;
			foreach (System.Data.DataRow row in dataTable.Rows) {
				HQ.CallCenter.TimeClock.EAction eAction = (HQ.CallCenter.TimeClock.EAction)(int)row["Action"];
				DateTime dt = (DateTime)row["DateTime"];
				double? dur = null;
				// Rows arrive newest first, so dtTmp is the punch just after this one in time; a
				// clock-in whose next punch is a clock-out on the same date forms a pair. Out
				// 17:00 and in 08:30 give 8.50 hours, added to the total and shown on the
				// clock-out row.
				if (eAction == HQ.CallCenter.TimeClock.EAction.eClockIn && dtTmp.Date == dt.Date && eTmpAction == HQ.CallCenter.TimeClock.EAction.eClockOut) {
					dur = (dtTmp - dt).TotalHours;
					duration += (double)dur;
					if (itemTmp != null) {
						itemTmp.SubItems[3].Text = String.Format("{0:F2}", dur);                  // must give 1st subitem at index 0
					}
				}

				string[] subItems = { dt.ToShortDateString(), dt.ToShortTimeString(), HQ.CallCenter.TimeClock.Action(eAction), "" };
				PKListItem item = new PKListItem(row, subItems);
				lv_Entries.Items.Add(item);
				// Because of the descending order, the first row dated today is today's latest
				// punch, which alone decides the current state.
				if (!bFoundToday && dt.Date == DateTime.Today) {
					bFoundToday = true;
					switch (eAction) {
						case HQ.CallCenter.TimeClock.EAction.eClockIn:
							mClockedIn = true;
							mClockInLink = new PrimaryKey(row);
							break;
						case HQ.CallCenter.TimeClock.EAction.eClockOut:
							mClockedIn = false;
							break;
					}
				}
				dtTmp = dt;
				eTmpAction = eAction;
				itemTmp = item;
			}
			l_Hours.Text = missingPunch ? String.Format("{0:F2}?", duration) : String.Format("{0:F2}", duration);
			SetupUI();
		}

		private void SetupUI() {
			l_Status.Text = mClockedIn ? AccountingLocalization.s_ClockedIn : AccountingLocalization.s_ClockedOut;
			b_ClockAction.Text = mClockedIn ? AccountingLocalization.s_ClockOut : AccountingLocalization.s_ClockIn;
		}

		private void b_ClockAction_Click(object sender, EventArgs e) {
			// The state is flipped before the insert, so SetupUI at the end shows the new state.
			HQ.CallCenter.TimeClock.EAction eAction = mClockedIn ? HQ.CallCenter.TimeClock.EAction.eClockOut : HQ.CallCenter.TimeClock.EAction.eClockIn;
			mClockedIn = !mClockedIn;
			DateTime dt = DateTime.Now;
			double? dur = null;
			if (eAction == HQ.CallCenter.TimeClock.EAction.eClockOut && mClockInLink != null) {               // Find clock-in record for duration
				string sqlStmt1 = "SELECT DateTime FROM timeclock WHERE " + PrimaryKey.WhereClause;
				Query q = new Query(mConnMgr, sqlStmt1, "timeclock");
				mClockInLink.AddWhereParms(q);
				System.Data.DataTable dataTable = q.Run();
				q.Close();

				if (dataTable.Rows.Count == 1) {
					DateTime dtClockIn = (DateTime)dataTable.Rows[0]["DateTime"];
					// A clock-in from an earlier calendar day leaves the duration blank.
					if (dtClockIn.Date == dt.Date) {
						dur = (dt - dtClockIn).TotalHours;
					}
				}
			}
			string sqlStmt = "INSERT timeclock SET FK_Employees=@FK_Employees, DateTime=@DateTime, Action=@Action, ClockInLink=@ClockInLink";
			NonQuery nq = new NonQuery(mConnMgr, sqlStmt);
			nq.AddInputParameter("@FK_Employees", mConnMgr.GetLinkedEmployeeKeyForUser());
			nq.AddInputParameter("@DateTime", dt);
			nq.AddInputParameter("@action", (int)eAction);
			nq.AddInputParameter("@ClockInLink", eAction == HQ.CallCenter.TimeClock.EAction.eClockOut ? mClockInLink : null);
			PrimaryKey pk = nq.Run((PrimaryKey)null);
			nq.Close();
			// A clock-out clears the link, so a later clock-out with no clock-in in between gets
			// no duration.
			mClockInLink = eAction == HQ.CallCenter.TimeClock.EAction.eClockIn ? pk : null;

			string[] subItems = { dt.ToShortDateString(), dt.ToShortTimeString(), HQ.CallCenter.TimeClock.Action(eAction), dur == null ? "" : String.Format("{0:F2}", dur) };
			PKListItem item = new PKListItem(pk, subItems);
			// Inserting at index 0 keeps the newest-first order used by LoadEntries.
			lv_Entries.Items.Insert(0, item);
			SetupUI();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserTimeClock));
			b_ClockAction = new System.Windows.Forms.Button();
			lv_Entries = new System.Windows.Forms.ListView();
			ch_Date = new System.Windows.Forms.ColumnHeader();
			ch_Time = new System.Windows.Forms.ColumnHeader();
			ch_InOut = new System.Windows.Forms.ColumnHeader();
			ch_Hours = new System.Windows.Forms.ColumnHeader();
			l_Name = new System.Windows.Forms.Label();
			l_Status = new System.Windows.Forms.Label();
			l_Hours = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// b_ClockAction
			// 
			resources.ApplyResources(b_ClockAction, "b_ClockAction");
			b_ClockAction.Name = "b_ClockAction";
			b_ClockAction.UseVisualStyleBackColor = true;
			b_ClockAction.Click += b_ClockAction_Click;
			// 
			// lv_Entries
			// 
			resources.ApplyResources(lv_Entries, "lv_Entries");
			lv_Entries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            ch_Date,
            ch_Time,
            ch_InOut,
            ch_Hours});
			lv_Entries.FullRowSelect = true;
			lv_Entries.Name = "lv_Entries";
			lv_Entries.UseCompatibleStateImageBehavior = false;
			lv_Entries.View = System.Windows.Forms.View.Details;
			// 
			// ch_Date
			// 
			resources.ApplyResources(ch_Date, "ch_Date");
			// 
			// ch_Time
			// 
			resources.ApplyResources(ch_Time, "ch_Time");
			// 
			// ch_InOut
			// 
			resources.ApplyResources(ch_InOut, "ch_InOut");
			// 
			// ch_Hours
			// 
			resources.ApplyResources(ch_Hours, "ch_Hours");
			// 
			// l_Name
			// 
			resources.ApplyResources(l_Name, "l_Name");
			l_Name.Name = "l_Name";
			// 
			// l_Status
			// 
			resources.ApplyResources(l_Status, "l_Status");
			l_Status.Name = "l_Status";
			// 
			// l_Hours
			// 
			resources.ApplyResources(l_Hours, "l_Hours");
			l_Hours.Name = "l_Hours";
			// 
			// UserTimeClock
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(l_Hours);
			Controls.Add(l_Status);
			Controls.Add(l_Name);
			Controls.Add(lv_Entries);
			Controls.Add(b_ClockAction);
			MaximizeBox = false;
			Name = "UserTimeClock";
			ResumeLayout(false);
			PerformLayout();

		}
		#endregion
	}
}
