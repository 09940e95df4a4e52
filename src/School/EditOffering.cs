/*
 * Dialog that creates or edits one row of aca_offerings and the instructor links for it in
 * aca_instructors. The constructor fills the division list first. It then either selects the first
 * division for a new offering or copies the stored row and its instructors into the controls.
 * Instructor adds and removals stay pending in the list view until DoSave runs. DoSave checks the
 * times and break length, writes the offering with INSERT or UPDATE, and then applies the pending
 * instructor changes. mOfferingKey is null for an unsaved offering and holds the saved key after
 * any successful save, which Options and later saves rely on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace HQ.School
{
	public class EditOffering : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null means the offering is not stored yet; DoSave replaces it with the key returned by
		/// the write.
		/// </summary>
		private PrimaryKey mOfferingKey = null;
		/// <summary>
		/// Written to FK_ClassTypes on every save and never read back from the row.
		/// </summary>
		private PrimaryKey mClassTypeKey;
		private System.Windows.Forms.Button b_RemoveInst;
		private System.Windows.Forms.Button b_AddInst;
		private System.Windows.Forms.ListView lv_Instructors;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.MaskedTextBox t_StartTime;
		private System.Windows.Forms.MaskedTextBox t_EndTime;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_MinEnroll;
		private System.Windows.Forms.TextBox t_MaxEnroll;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox c_AutoSchedule;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox c_Monday;
		private System.Windows.Forms.CheckBox c_Tuesday;
		private System.Windows.Forms.CheckBox c_Wednesday;
		private System.Windows.Forms.CheckBox c_Thursday;
		private System.Windows.Forms.CheckBox c_Friday;
		private System.Windows.Forms.CheckBox c_Saturday;
		private System.Windows.Forms.CheckBox c_Sunday;
		private ColumnHeader columnHeader1;
		private TextBox t_BreakDur;
		private Label label9;
		private Label label8;
		private TextBox t_Abbrev;
		private Button b_Options;
		private Label label10;
		private ComboBox cb_Divisions;

		private System.ComponentModel.IContainer components = null;

		public EditOffering(ConnMgr inConnMgr, PrimaryKey inOfferingKey, PrimaryKey inClassTypeKey)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mOfferingKey = inOfferingKey;
			mClassTypeKey = inClassTypeKey;

			// Load the divisions
			LoadDivisions();

			// LoadDivisions must run before either branch, because both select an item that is
			// already in cb_Divisions.
			if (mOfferingKey == null)
			{
				PrepareForNew();
			}
			else
			{
				LoadData();
			}
		}

		private void LoadDivisions() { HQ.App.Division.LoadDivisions(mConnMgr, cb_Divisions, true, out _); }

		private void PrepareForNew() 
		{
			// Assumes LoadDivisions added at least one item; on an empty list this index would be
			// out of range.
			cb_Divisions.SelectedIndex = 0;
		}

		private void LoadData()
		{
			string sql = string.Format("SELECT * FROM aca_offerings WHERE {0}", PrimaryKey.WhereClause);

			Query query = new Query(mConnMgr, sql, "aca_offerings", false);
			mOfferingKey.AddWhereParms(query);
			DataTable table = query.Run();
			query.Close();

			// With zero rows or more than one row, the controls keep their designer defaults and
			// no instructors are loaded.
			if (table.Rows.Count != 1)
				return;

			DataRow row = table.Rows[0];

			t_Name.Text = row["Name"] as string;
			t_Abbrev.Text = row["Abbrev"] as string;
			t_MinEnroll.Text = ((Int32) row["MinEnrollment"]).ToString();
			
			if (!row.IsNull("MaxEnrollment"))
				t_MaxEnroll.Text = ((Int32) row["MaxEnrollment"]).ToString();

			t_StartTime.Text = ((TimeSpan) row["StartTime"]).ToString();
			t_EndTime.Text = ((TimeSpan) row["EndTime"]).ToString();

			c_AutoSchedule.Checked = Query.ExtractBool(row, "AutoSchedule");
			// BreakDur is stored in hours but edited in minutes, e.g. 0.5 is shown as "30"; DoSave
			// divides by 60 to reverse this.
			double dur = (double) row["BreakDur"];
			dur *= 60;			// convert hour to minutes
			t_BreakDur.Text = dur.ToString();

			// DOW is a bit mask of Shift.EDOW flags; each set bit ticks its day box, so
			// Monday|Wednesday ticks exactly those two.
			int dow = (Int32) row["DOW"];

			if ((dow & (int) Shift.EDOW.eMonday) != 0)
				c_Monday.Checked = true;
			if ((dow & (int) Shift.EDOW.eTuesday) != 0)
				c_Tuesday.Checked = true;
			if ((dow & (int) Shift.EDOW.eWednesday) != 0)
				c_Wednesday.Checked = true;
			if ((dow & (int) Shift.EDOW.eThursday) != 0)
				c_Thursday.Checked = true;
			if ((dow & (int) Shift.EDOW.eFriday) != 0)
				c_Friday.Checked = true;
			if ((dow & (int) Shift.EDOW.eSaturday) != 0)
				c_Saturday.Checked = true;
			if ((dow & (int) Shift.EDOW.eSunday) != 0)
				c_Sunday.Checked = true;

			PrimaryKey divKey = null;

			// A null FK_Divisions leaves divKey null, and the loop below then selects whatever
			// item compares equal to null.
			if (!row.IsNull("FK_Divisions"))
				divKey = new PrimaryKey(row, "FK_Divisions");

			// Select it in the divisions combobox
			foreach (PKListItem item in cb_Divisions.Items)
			{
				if (item.Key == divKey)
				{
					cb_Divisions.SelectedItem = item;
					break;
				}
			}

			// Load the instructors
			LoadInstructors();
		}

		private void LoadInstructors()
		{
			// Cleared first so a reload after saving does not leave duplicate entries.
			lv_Instructors.Items.Clear();

			string sql = @"SELECT aca_instructors.PK_Index, LastName, FirstName, FK_Employees 
								FROM aca_instructors LEFT JOIN employees ON aca_instructors.FK_Employees=employees.PK_Index 
								WHERE FK_Offerings=@FK_Offerings";

			Query query = new Query(mConnMgr, sql, "aca_instructors", false);
			query.AddInputParameter("@FK_Offerings", mOfferingKey);
			DataTable table = query.Run();
			query.Close();

			foreach (DataRow row in table.Rows)
			{
				// Each item keeps the instructor row, shown as "Last, First", with the employee
				// key as its second key. DoSave deletes by item.Key and inserts by item.OtherKey.
				PKListItem2 newItem = new PKListItem2(row,
					string.Format("{0}, {1}", row["LastName"], row["FirstName"]),
					new PrimaryKey(row["FK_Employees"]));
				lv_Instructors.Items.Add(newItem);
			}
		}

		private void b_AddInst_Click(object sender, System.EventArgs e)
		{
			PickEmployee pe = new PickEmployee(mConnMgr, true, (PrimaryKey)null);

			if (pe.ShowDialog(this) == DialogResult.Cancel)
				return;

			// Only added to the list; nothing is written until Save, and a cancelled dialog adds
			// nothing.
			var newItem = new PKListItem2(pe.SelectionName, pe.Selection);
			lv_Instructors.Items.Add(newItem);
		}

		private void b_RemoveInst_Click(object sender, System.EventArgs e)
		{
			if (lv_Instructors.SelectedItems.Count == 0)
				return;

			PKListItem2 item = (PKListItem2) lv_Instructors.SelectedItems[0];

			// Toggles, so a second click restores the item; red marks a deletion that only happens
			// in DoSave.
			item.Deleted = !item.Deleted;
			item.ForeColor = item.Deleted ? Color.Red : Color.Black;
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// On failure the form stays open with its edits intact.
			if (!DoSave())
				return;

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		protected bool DoSave()
		{
			DateTime startTime, endTime;

			try
			{
				// Both times are parsed before any database work; if either fails, the save stops
				// with nothing written.
				startTime = DateTime.Parse(t_StartTime.Text);
				endTime = DateTime.Parse(t_EndTime.Text);
			}
			catch
			{
				MessageBox.Show(this, "Start or End time is invalid.  Please correct before saving.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				return false;
			}

			double breakDur = 0;

			try { breakDur = double.Parse(t_BreakDur.Text);  breakDur /= 60.0; }
			catch
			{
				MessageBox.Show(this,"Break duration is invalid.  Please correct before saving.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				return false;
			}

			Shift.EDOW dow = Shift.EDOW.eNone;

			if (c_Monday.Checked)
				dow |= Shift.EDOW.eMonday;
			if (c_Tuesday.Checked)
				dow |= Shift.EDOW.eTuesday;
			if (c_Wednesday.Checked)
				dow |= Shift.EDOW.eWednesday;
			if (c_Thursday.Checked)
				dow |= Shift.EDOW.eThursday;
			if (c_Friday.Checked)
				dow |= Shift.EDOW.eFriday;
			if (c_Saturday.Checked)
				dow |= Shift.EDOW.eSaturday;
			if (c_Sunday.Checked)
				dow |= Shift.EDOW.eSunday;

			// INSERT and UPDATE share the same SET list; only an UPDATE gets the primary-key WHERE
			// clause and its parameters.
			string sql = mOfferingKey == null ? "INSERT " : "UPDATE ";
			sql += "aca_offerings SET FK_ClassTypes=@FK_ClassTypes, Name=@Name, Abbrev=@Abbrev, DOW=@DOW, MinEnrollment=@MinEnrollment, MaxEnrollment=@MaxEnrollment, "
				+ "BreakDur=@BReakDur, StartTime=@StartTime, EndTime=@EndTime, AutoSchedule=@AutoSchedule, FK_Divisions=@FK_Divisions";

			if (mOfferingKey != null)
				sql += " WHERE " + PrimaryKey.WhereClause;

			NonQuery nonQuery = new NonQuery(mConnMgr, sql);

			if (mOfferingKey != null)
				mOfferingKey.AddWhereParms(nonQuery);

			// Setup the parameters
			nonQuery.AddInputParameter("@FK_ClassTypes", mClassTypeKey);
			nonQuery.AddInputParameter("@Name", t_Name.Text);
			// An empty abbreviation is stored as null rather than as an empty string.
			nonQuery.AddInputParameter("@Abbrev", t_Abbrev.Text.Length == 0 ? null : t_Abbrev.Text);
			nonQuery.AddInputParameter("@DOW", (int) dow);
			nonQuery.AddInputParameter("@MinEnrollment", int.Parse(t_MinEnroll.Text));

			// An empty max box stores null, matching LoadData, which leaves the box empty when
			// MaxEnrollment is null.
			if (t_MaxEnroll.Text.Length == 0)
				nonQuery.AddInputParameter("@MaxEnrollment", (PrimaryKey) null);
			else
				nonQuery.AddInputParameter("@MaxEnrollment", int.Parse(t_MaxEnroll.Text));
			
			nonQuery.AddInputParameter("@StartTime", startTime);
			nonQuery.AddInputParameter("@EndTime", endTime);
			nonQuery.AddInputParameter("@BreakDur", breakDur);
			nonQuery.AddInputParameter("@AutoSchedule", c_AutoSchedule.Checked);

			PrimaryKey divKey = null;
			PKListItem pi = cb_Divisions.SelectedItem as PKListItem;

			if (pi != null)
				divKey = pi.Key;

			nonQuery.AddInputParameter("@FK_Divisions", divKey);

			// Must come before the instructor loop, because new instructor rows use mOfferingKey
			// as FK_Offerings.
			mOfferingKey = nonQuery.Run(mOfferingKey);

			// Now save the instructors
			foreach (PKListItem2 item in lv_Instructors.Items)
			{
				if (item.Deleted)
				{
					if (!item.New)
					{
						// Delete it if it's not new
						sql = string.Format("DELETE FROM aca_instructors WHERE {0}", PrimaryKey.WhereClause);
						// Reset reuses the same command object for each instructor statement
						// before the single Close at the end.
						nonQuery.Reset(sql);
						item.Key.AddWhereParms(nonQuery);
						nonQuery.Run();
					}
				}
				else if (item.New)
				{
					sql = "INSERT aca_instructors SET FK_Employees=@FK_Employees, FK_Offerings=@FK_Offerings";
					nonQuery.Reset(sql);
					nonQuery.AddInputParameter("@FK_Employees", item.OtherKey);
					nonQuery.AddInputParameter("@FK_Offerings", mOfferingKey);
					nonQuery.Run();
				}
			}

			nonQuery.Close();

			// Reloaded so the rows just written are no longer New (Options saves before Save does)
			LoadInstructors();

			return true;
		}

		private void b_Options_Click(object sender, EventArgs e)
		{
			// Save this record if it's new
			if (mOfferingKey == null)
			{
				// A new offering is saved first so ClassOptions receives a real key; if the save
				// fails, the options dialog is not opened.
				if (!DoSave())
					return;
			}

			ClassOptions co = new ClassOptions(mConnMgr, mOfferingKey, PrimaryKey.EOwner.eClassOffering);
			co.ShowDialog(this);
		}

		/// <summary>
		/// Disposes the designer component container along with the form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout: resources supply text and placement; Save is the Enter button and
		/// Cancel closes with DialogResult.Cancel without saving. AutoSchedule starts checked for
		/// new offerings.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditOffering));
			this.b_RemoveInst = new System.Windows.Forms.Button();
			this.b_AddInst = new System.Windows.Forms.Button();
			this.lv_Instructors = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.label6 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.t_StartTime = new System.Windows.Forms.MaskedTextBox();
			this.t_EndTime = new System.Windows.Forms.MaskedTextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_MinEnroll = new System.Windows.Forms.TextBox();
			this.t_MaxEnroll = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.c_AutoSchedule = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.c_Monday = new System.Windows.Forms.CheckBox();
			this.c_Tuesday = new System.Windows.Forms.CheckBox();
			this.c_Wednesday = new System.Windows.Forms.CheckBox();
			this.c_Thursday = new System.Windows.Forms.CheckBox();
			this.c_Friday = new System.Windows.Forms.CheckBox();
			this.c_Saturday = new System.Windows.Forms.CheckBox();
			this.c_Sunday = new System.Windows.Forms.CheckBox();
			this.t_BreakDur = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.t_Abbrev = new System.Windows.Forms.TextBox();
			this.b_Options = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.cb_Divisions = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// b_RemoveInst
			// 
			resources.ApplyResources(this.b_RemoveInst, "b_RemoveInst");
			this.b_RemoveInst.Name = "b_RemoveInst";
			this.b_RemoveInst.UseVisualStyleBackColor = true;
			this.b_RemoveInst.Click += new System.EventHandler(this.b_RemoveInst_Click);
			// 
			// b_AddInst
			// 
			resources.ApplyResources(this.b_AddInst, "b_AddInst");
			this.b_AddInst.Name = "b_AddInst";
			this.b_AddInst.UseVisualStyleBackColor = true;
			this.b_AddInst.Click += new System.EventHandler(this.b_AddInst_Click);
			// 
			// lv_Instructors
			// 
			resources.ApplyResources(this.lv_Instructors, "lv_Instructors");
			this.lv_Instructors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lv_Instructors.FullRowSelect = true;
			this.lv_Instructors.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lv_Instructors.Name = "lv_Instructors";
			this.lv_Instructors.UseCompatibleStateImageBehavior = false;
			this.lv_Instructors.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// t_StartTime
			// 
			resources.ApplyResources(this.t_StartTime, "t_StartTime");
			this.t_StartTime.Name = "t_StartTime";
			this.t_StartTime.ValidatingType = typeof(System.DateTime);
			// 
			// t_EndTime
			// 
			resources.ApplyResources(this.t_EndTime, "t_EndTime");
			this.t_EndTime.Name = "t_EndTime";
			this.t_EndTime.ValidatingType = typeof(System.DateTime);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_MinEnroll
			// 
			resources.ApplyResources(this.t_MinEnroll, "t_MinEnroll");
			this.t_MinEnroll.Name = "t_MinEnroll";
			// 
			// t_MaxEnroll
			// 
			resources.ApplyResources(this.t_MaxEnroll, "t_MaxEnroll");
			this.t_MaxEnroll.Name = "t_MaxEnroll";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// c_AutoSchedule
			// 
			resources.ApplyResources(this.c_AutoSchedule, "c_AutoSchedule");
			this.c_AutoSchedule.Checked = true;
			this.c_AutoSchedule.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_AutoSchedule.Name = "c_AutoSchedule";
			this.c_AutoSchedule.UseVisualStyleBackColor = true;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// c_Monday
			// 
			resources.ApplyResources(this.c_Monday, "c_Monday");
			this.c_Monday.Name = "c_Monday";
			this.c_Monday.UseVisualStyleBackColor = true;
			// 
			// c_Tuesday
			// 
			resources.ApplyResources(this.c_Tuesday, "c_Tuesday");
			this.c_Tuesday.Name = "c_Tuesday";
			this.c_Tuesday.UseVisualStyleBackColor = true;
			// 
			// c_Wednesday
			// 
			resources.ApplyResources(this.c_Wednesday, "c_Wednesday");
			this.c_Wednesday.Name = "c_Wednesday";
			this.c_Wednesday.UseVisualStyleBackColor = true;
			// 
			// c_Thursday
			// 
			resources.ApplyResources(this.c_Thursday, "c_Thursday");
			this.c_Thursday.Name = "c_Thursday";
			this.c_Thursday.UseVisualStyleBackColor = true;
			// 
			// c_Friday
			// 
			resources.ApplyResources(this.c_Friday, "c_Friday");
			this.c_Friday.Name = "c_Friday";
			this.c_Friday.UseVisualStyleBackColor = true;
			// 
			// c_Saturday
			// 
			resources.ApplyResources(this.c_Saturday, "c_Saturday");
			this.c_Saturday.Name = "c_Saturday";
			this.c_Saturday.UseVisualStyleBackColor = true;
			// 
			// c_Sunday
			// 
			resources.ApplyResources(this.c_Sunday, "c_Sunday");
			this.c_Sunday.Name = "c_Sunday";
			this.c_Sunday.UseVisualStyleBackColor = true;
			// 
			// t_BreakDur
			// 
			resources.ApplyResources(this.t_BreakDur, "t_BreakDur");
			this.t_BreakDur.Name = "t_BreakDur";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// t_Abbrev
			// 
			resources.ApplyResources(this.t_Abbrev, "t_Abbrev");
			this.t_Abbrev.Name = "t_Abbrev";
			// 
			// b_Options
			// 
			resources.ApplyResources(this.b_Options, "b_Options");
			this.b_Options.Name = "b_Options";
			this.b_Options.UseVisualStyleBackColor = true;
			this.b_Options.Click += new System.EventHandler(this.b_Options_Click);
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// cb_Divisions
			// 
			resources.ApplyResources(this.cb_Divisions, "cb_Divisions");
			this.cb_Divisions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Divisions.FormattingEnabled = true;
			this.cb_Divisions.Name = "cb_Divisions";
			// 
			// EditOffering
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.cb_Divisions);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.b_Options);
			this.Controls.Add(this.t_Abbrev);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.t_BreakDur);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.c_Sunday);
			this.Controls.Add(this.c_Saturday);
			this.Controls.Add(this.c_Friday);
			this.Controls.Add(this.c_Thursday);
			this.Controls.Add(this.c_Wednesday);
			this.Controls.Add(this.c_Tuesday);
			this.Controls.Add(this.c_Monday);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.c_AutoSchedule);
			this.Controls.Add(this.t_MaxEnroll);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.t_MinEnroll);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.t_EndTime);
			this.Controls.Add(this.t_StartTime);
			this.Controls.Add(this.b_RemoveInst);
			this.Controls.Add(this.b_AddInst);
			this.Controls.Add(this.lv_Instructors);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_Name);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditOffering";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
