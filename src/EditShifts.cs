/*
 * Lists the shifts in sch_shifts that belong to one contract, site or post, with a guard count for
 * each shift taken from sch_assignments. The owner kind picks the foreign-key column to filter on,
 * and mOwnerKey fills its parameter. Unless Show All is checked, shifts that ended before mEndDate
 * are hidden. Add, Edit and double-click open EditShift. Add, Edit, Remove and the Show All toggle
 * all rebuild the list through LoadData, so the list always matches the database after a change.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using HQ;
using HQ.Scheduling;

namespace HQ
{
	public class EditShifts : Form
	{
		#region Fields (7) 

		private ConnMgr mConnMgr;
		/// <summary>
		/// Chooses which of the three foreign-key columns LoadData filters on, as well as the
		/// heading text and colour.
		/// </summary>
		private PrimaryKey.EOwner mOwner;
		private PrimaryKey mOwnerKey;
		/// <summary>
		/// Cutoff date: shifts with an EndDate before this value are left out while Show All is
		/// unchecked.
		/// </summary>
		private DateTime mEndDate;

		private Label l_Descr;
		private Button b_Add;
		private Button b_Edit;
		private Button b_Close;
		private CheckBox c_ShowAll;

		private ColumnHeader ch_Name;
		private ColumnHeader ch_Start;
		private ColumnHeader ch_End;
		private ColumnHeader ch_Days;
		private ColumnHeader ch_Guards;
		private ColumnHeader ch_StartTime;
		private ColumnHeader ch_EndTime;
		private ListView lv_Shifts;
		private Label l_DateRange;
		private Container components;

		#endregion Fields 

		#region Constructors (2) 

		/// <summary>
		/// Uses today as the cutoff. The second constructor is the same except that the caller
		/// supplies the cutoff.
		/// </summary>
		public EditShifts(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;
			mEndDate = DateTime.Today;

			// Red marks contract- and site-level default shifts, and blue marks post shifts. Any
			// other owner keeps the label's resource text.
			switch (mOwner)
			{
				case PrimaryKey.EOwner.eContract:
                    l_Descr.Text = SchedulingLocalization.s_DefShiftsContractMsg;
					l_Descr.ForeColor = Color.Red;
					break;
				case PrimaryKey.EOwner.eSite:
                    l_Descr.Text = SchedulingLocalization.s_DefShiftsSiteMsg;
					l_Descr.ForeColor = Color.Red;
					break;
				case PrimaryKey.EOwner.ePost:
                    l_Descr.Text = SchedulingLocalization.s_PostShifts;
					l_Descr.ForeColor = Color.Blue;
					break;
			}

			LoadData();
		}

		public EditShifts(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey,
				DateTime inEndDate)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;
			mEndDate = inEndDate;

			switch (mOwner)
			{
				case PrimaryKey.EOwner.eContract:
                    l_Descr.Text = SchedulingLocalization.s_DefShiftsContractMsg;
					l_Descr.ForeColor = Color.Red;
					break;
				case PrimaryKey.EOwner.eSite:
                    l_Descr.Text = SchedulingLocalization.s_DefShiftsSiteMsg;
					l_Descr.ForeColor = Color.Red;
					break;
				case PrimaryKey.EOwner.ePost:
                    l_Descr.Text = SchedulingLocalization.s_PostShifts;
					l_Descr.ForeColor = Color.Blue;
					break;
			}

			LoadData();
		}

		#endregion Constructors 

		#region Methods (3) 

		// Protected Methods (3) 

		protected void LoadData()
		{

			// Rebuilds the list from scratch. The clear before loading keeps reloads from
			// duplicating rows.
			if (c_ShowAll.Checked)
			{
				l_DateRange.Text = "";
			}
			else
			{
				l_DateRange.Text = string.Format(SchedulingLocalization.s_ShiftsAfter, mEndDate.ToShortDateString());
			}

			lv_Shifts.Items.Clear();

			string sql = "SELECT * FROM sch_shifts WHERE ";

			if (!c_ShowAll.Checked)
			{
				// Keeps open-ended shifts as well as those ending on or after the cutoff. A shift
				// that ended the day before mEndDate is dropped.
				sql += "(EndDate IS NULL OR EndDate>=@EndDate) AND ";
			}

			switch (mOwner)
			{
				case PrimaryKey.EOwner.eContract:
					sql += "FK_Contracts=@Owner";
					break;
				case PrimaryKey.EOwner.eSite:
					sql += "FK_Sites=@Owner";
					break;
				case PrimaryKey.EOwner.ePost:
					sql += "FK_Posts=@Owner";
					break;
			}

			Query shifts = new Query(mConnMgr, sql, "sch_shifts", false);

			// @EndDate is bound only when the clause above refers to it, so the parameters always
			// match the SQL text.
			if (!c_ShowAll.Checked)
			{
				shifts.AddInputParameter("@EndDate", mEndDate);
			}

			shifts.AddInputParameter("@Owner", mOwnerKey);

			DataTable dataSet = shifts.Run();
			shifts.Close();

			sql = "SELECT COUNT(*) AS Guards FROM sch_assignments WHERE FK_Shifts=@FK_Shifts";
			// A single count query is built once and is reset and rebound for each shift row.
			Query guards = new Query(mConnMgr, sql, "sch_assignments", false);

			foreach (DataRow dataRow in dataSet.Rows)
			{
				// DOW is a bitmask from bit 0 for Sunday to bit 6 for Saturday. For example, 34 is
				// 2 + 32, which gives "M, F". The comma goes in only when text already exists, so
				// the string never starts with a separator.
				int days = (int)dataRow["DOW"];
				string strDays = "";
				if ((days & 1) != 0)
				{
					if (strDays.Length > 0) strDays += ", ";
                    strDays += "Su";
				}
				if ((days & 2) != 0)
				{
					if (strDays.Length > 0) strDays += ", ";
                    strDays += "M";
				}
				if ((days & 4) != 0)
				{
					if (strDays.Length > 0) strDays += ", ";
                    strDays += "T";
				}
				if ((days & 8) != 0)
				{
					if (strDays.Length > 0) strDays += ", ";
                    strDays += "W";
				}
				if ((days & 16) != 0)
				{
					if (strDays.Length > 0) strDays += ", ";
                    strDays += "Th";
				}
				if ((days & 32) != 0)
				{
					if (strDays.Length > 0) strDays += ", ";
                    strDays += "F";
				}
				if ((days & 64) != 0)
				{
					if (strDays.Length > 0) strDays += ", ";
                    strDays += "St";
				}

				string numGuards = "0";

				guards.Reset(sql);
				guards.AddInputParameter("@FK_Shifts", dataRow["PK_Index"]);

				// Reusing the variable does not disturb the loop, because the foreach already
				// holds the shift table's row enumerator.
				dataSet = guards.Run();

				if (dataSet.Rows.Count > 0)
				{
					// COUNT(*) is unboxed as long, so the provider must return a 64-bit integer
					// here. If no row comes back, the count stays at "0".
					numGuards = ((long)dataSet.Rows[0]["Guards"]).ToString();
				}

				// Times of day come back as TimeSpan and are shown as zero-padded hours and
				// minutes. For example, 7 hours and 5 minutes shows as "07:05".
				TimeSpan startTime = (TimeSpan)dataRow["StartTime"];
				TimeSpan endTime = (TimeSpan)dataRow["EndTime"];

				// Entries follow the column order from Name to Guards. A null EndDate is shown as
				// an empty cell.
				string[] items = { dataRow["Name"] as string,
									 ((DateTime)dataRow["StartDate"]).ToShortDateString(),
									 dataRow.IsNull("EndDate") ? "" : ((DateTime)dataRow["EndDate"]).ToShortDateString(),
									 $"{startTime.Hours:D2}:{startTime.Minutes:D2}",
									 $"{endTime.Hours:D2}:{endTime.Minutes:D2}",
									 strDays,
									 numGuards };

				// The item keeps its data row so that later edits and deletes can use its Key.
				PKListItem item = new PKListItem(dataRow, items);

				lv_Shifts.Items.Add(item);
			}

			guards.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose( disposing );
		}

		// Private Methods (6) 

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditShifts));
			this.lv_Shifts = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Start = new System.Windows.Forms.ColumnHeader();
			this.ch_End = new System.Windows.Forms.ColumnHeader();
			this.ch_StartTime = new System.Windows.Forms.ColumnHeader();
			this.ch_EndTime = new System.Windows.Forms.ColumnHeader();
			this.ch_Days = new System.Windows.Forms.ColumnHeader();
			this.ch_Guards = new System.Windows.Forms.ColumnHeader();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.l_Descr = new System.Windows.Forms.Label();
			this.b_Close = new System.Windows.Forms.Button();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.l_DateRange = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lv_Shifts
			// 
			resources.ApplyResources(this.lv_Shifts, "lv_Shifts");
			this.lv_Shifts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Start,
            this.ch_End,
            this.ch_StartTime,
            this.ch_EndTime,
            this.ch_Days,
            this.ch_Guards});
			this.lv_Shifts.FullRowSelect = true;
			this.lv_Shifts.MultiSelect = false;
			this.lv_Shifts.Name = "lv_Shifts";
			this.lv_Shifts.UseCompatibleStateImageBehavior = false;
			this.lv_Shifts.View = System.Windows.Forms.View.Details;
			this.lv_Shifts.SelectedIndexChanged += new System.EventHandler(this.lv_Shifts_SelectedIndexChanged);
			this.lv_Shifts.DoubleClick += new System.EventHandler(this.lv_Shifts_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_Start
			// 
			resources.ApplyResources(this.ch_Start, "ch_Start");
			// 
			// ch_End
			// 
			resources.ApplyResources(this.ch_End, "ch_End");
			// 
			// ch_StartTime
			// 
			resources.ApplyResources(this.ch_StartTime, "ch_StartTime");
			// 
			// ch_EndTime
			// 
			resources.ApplyResources(this.ch_EndTime, "ch_EndTime");
			// 
			// ch_Days
			// 
			resources.ApplyResources(this.ch_Days, "ch_Days");
			// 
			// ch_Guards
			// 
			resources.ApplyResources(this.ch_Guards, "ch_Guards");
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// l_Descr
			// 
			resources.ApplyResources(this.l_Descr, "l_Descr");
			this.l_Descr.Name = "l_Descr";
			// 
			// b_Close
			// 
			resources.ApplyResources(this.b_Close, "b_Close");
			this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Close.Name = "b_Close";
			this.b_Close.UseVisualStyleBackColor = true;
			// 
			// c_ShowAll
			// 
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// l_DateRange
			// 
			resources.ApplyResources(this.l_DateRange, "l_DateRange");
			this.l_DateRange.Name = "l_DateRange";
			// 
			// EditShifts
			// 
			this.AcceptButton = this.b_Edit;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Close;
			this.Controls.Add(this.l_DateRange);
			this.Controls.Add(this.c_ShowAll);
			this.Controls.Add(this.b_Close);
			this.Controls.Add(this.l_Descr);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Shifts);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditShifts";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void b_Add_Click(object sender, EventArgs e)
		{
			// Opens a blank shift for this owner. The list reloads only when the dialog was not
			// cancelled.
			EditShift frmEditShift = new EditShift(mConnMgr, mOwner, mOwnerKey);

			if (frmEditShift.ShowDialog(this) == DialogResult.Cancel) return;

			LoadData();
		}

		protected void DoEdit()
		{
			// MultiSelect is off, so index 0 is the only selection. With nothing selected, the
			// method does nothing.
			if (lv_Shifts.SelectedItems.Count == 0) return;

            PKListItem item = (PKListItem)lv_Shifts.SelectedItems[0];
			
			// Opens the existing shift by its key rather than by its owner.
			EditShift frmEditShift = new EditShift(mConnMgr, item.Key);

			if (frmEditShift.ShowDialog(this) == DialogResult.Cancel) return;

			LoadData();
		}

		private void b_Edit_Click(object sender, EventArgs e)
		{
			DoEdit();
		}

		private void lv_Shifts_DoubleClick(object sender, EventArgs e)
		{
			DoEdit();
		}

		private void b_Remove_Click(object sender, EventArgs e)
		{
			if (lv_Shifts.SelectedItems.Count == 0) return;

			PKListItem item = (PKListItem)lv_Shifts.SelectedItems[0];

			// The delete runs only after the user confirms.
			if (MessageBox.Show(this, SchedulingLocalization.s_RemoveShiftConf, SchedulingLocalization.s_RemoveShiftTitle,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				return;

			// Matches the row through the key's own WHERE clause and parameters, then reloads so
			// the list drops the row.
			string sql = "DELETE FROM sch_shifts WHERE " + PrimaryKey.WhereClause;

			NonQuery delete = new NonQuery(mConnMgr, sql);

			item.Key.AddWhereParms(delete);

			delete.Run();
			delete.Close();

			LoadData();
		}

		private void uc_DefShifts_SelectionChanged(PrimaryKey inKey)
		{
			// A null key clears the selection. Otherwise the method selects the first item whose
			// Key compares equal, repaints and stops.
			if (inKey == null)
			{
				lv_Shifts.SelectedItems.Clear();
				return;
			}

			foreach (PKListItem item in lv_Shifts.Items)
			{
				if (item.Key == inKey)
				{
					item.Selected = true;
					Refresh();
					return;
				}
			}
		}

		private void lv_Shifts_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lv_Shifts.SelectedItems.Count == 0) return;

            PKListItem item = (PKListItem)lv_Shifts.SelectedItems[0];
		}

		/// <summary>
		/// Toggling the box changes both the SQL filter and the date label, so the list is reloaded
		/// at once.
		/// </summary>
		private void c_ShowAll_CheckedChanged(object sender, EventArgs e)
		{
			LoadData();
		}

		#endregion Methods 
	}
}
