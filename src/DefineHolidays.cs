/*
 * Shows the holidays that are not deprecated, sorted by name, each with the next date it falls on.
 * Add and Edit open EditHoliday and reload the list unless that dialog was cancelled. Remove marks
 * the selected holiday deprecated instead of deleting its row, and LoadData then drops it from the
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using HQ.Scheduling;

namespace HQ
{
	/// <summary>
	/// Summary description for DefineHolidays.
	/// </summary>
	public class DefineHolidays : System.Windows.Forms.Form
	{
		private ConnMgr            mConnMgr;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_Next;
		private System.Windows.Forms.ListView lv_Holidays;
		private System.Windows.Forms.Button b_Remove;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Add;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DefineHolidays(ConnMgr inConnMgr)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;

			LoadData();
		}

		protected void LoadData()
		{
			// Load up our holidays
			lv_Holidays.Items.Clear();

			// Deprecated rows are left out, so holidays removed through b_Remove_Click disappear
			// but stay in the table.
			String queryStr = "SELECT * FROM holidays WHERE Deprecated=@Deprecated ORDER BY Name";
			Query query = new Query(mConnMgr, queryStr, "holidays", false);
			query.AddInputParameter("@Deprecated", false);
			DataTable table = query.Run();
			query.Close();

			foreach (DataRow row in table.Rows)
			{
				// A result of DateTime.MinValue is shown as an empty cell in the Next column.
				DateTime dt = Holiday.CalculateNext(row, DateTime.Today);
				String[] fields = {row["Name"] as String, (dt == DateTime.MinValue) ? "" : dt.ToShortDateString()};
				// The item keeps its source row. Edit and Remove read item.Key from it to find the
				// database record.
				PKListItem item = new PKListItem(row, fields);
				lv_Holidays.Items.Add(item);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineHolidays));
			this.lv_Holidays = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Next = new System.Windows.Forms.ColumnHeader();
			this.b_Remove = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Add = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Holidays
			// 
			resources.ApplyResources(this.lv_Holidays, "lv_Holidays");
			this.lv_Holidays.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Next});
			this.lv_Holidays.FullRowSelect = true;
			this.lv_Holidays.MultiSelect = false;
			this.lv_Holidays.Name = "lv_Holidays";
			this.lv_Holidays.UseCompatibleStateImageBehavior = false;
			this.lv_Holidays.View = System.Windows.Forms.View.Details;
			this.lv_Holidays.DoubleClick += new System.EventHandler(this.lv_Holidays_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_Next
			// 
			resources.ApplyResources(this.ch_Next, "ch_Next");
			// 
			// b_Remove
			// 
			resources.ApplyResources(this.b_Remove, "b_Remove");
			this.b_Remove.Name = "b_Remove";
			this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// DefineHolidays
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.b_Remove);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Holidays);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DefineHolidays";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			EditHoliday editHoliday = new EditHoliday(mConnMgr, null);
			if (editHoliday.ShowDialog(this) == DialogResult.Cancel)
			{
				// User Cancelled. Do not refesh list, but leave this screen open.
				return;
			}

			// Something Changed. Refesh the list, but leave this screen open.
			LoadData();
		}

		/// <summary>
		/// Shared by the Edit button and a double-click on the list. With nothing selected it does
		/// nothing.
		/// </summary>
		private void DoEdit()
		{
			if (lv_Holidays.SelectedItems.Count == 0)
				return;

			PKListItem item = lv_Holidays.SelectedItems[0] as PKListItem;
			
			// The selected holiday's key opens it for editing. b_Add_Click passes null instead to
			// create a new one.
			EditHoliday editHoliday = new EditHoliday(mConnMgr, item.Key);
			if (editHoliday.ShowDialog(this) == DialogResult.Cancel)
			{
				// User Cancelled. Do not refesh list, but leave this screen open.
				return;
			}

			// Something Changed. Refesh the list, but leave this screen open.
			LoadData();
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void b_Remove_Click(object sender, System.EventArgs e)
		{
			if (lv_Holidays.SelectedItems.Count == 0)
				return;

			PKListItem item = lv_Holidays.SelectedItems[0] as PKListItem;

			// Answering No leaves the holiday untouched.
			if (MessageBox.Show(this, SchedulingLocalization.s_DepHoliday, SchedulingLocalization.s_DepHolidayTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				return;

			// Removal is a soft delete: the row's Deprecated flag is set, matched by the item's
			// primary key through AddWhereParms.
			String commandStr = "UPDATE holidays SET Deprecated=@Deprecated WHERE " + PrimaryKey.WhereClause;
			NonQuery command = new NonQuery(mConnMgr, commandStr);
			command.AddInputParameter("@Deprecated", true);
			item.Key.AddWhereParms(command);
			command.Run();
			command.Close();

			LoadData();
		}

		private void lv_Holidays_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}
	}
}
