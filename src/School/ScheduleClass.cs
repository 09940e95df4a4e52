/*
 * A Windows Forms dialog that creates or edits one row of aca_classes. The existing-class
 * constructor runs LoadData, which reads the class joined with its class type, sets the type and
 * offering keys, fills the controls through SetupUI and then loads the instructor list. The
 * new-class constructor runs PrepareForNew instead, which fills the controls from an offering,
 * works out a date range with SetupDates and then loads instructors. Edits to the day boxes,
 * times, break or calendar all rerun SetupDates, which spends mTotalHours across the chosen
 * weekdays to place the end date. Save calls DoSave to write an INSERT or UPDATE and keeps the
 * resulting key in mClassKey, which ClassKey exposes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace HQ.School
{
	public class ScheduleClass : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox c_Sunday;
		private System.Windows.Forms.CheckBox c_Saturday;
		private System.Windows.Forms.CheckBox c_Friday;
		private System.Windows.Forms.CheckBox c_Thursday;
		private System.Windows.Forms.CheckBox c_Wednesday;
		private System.Windows.Forms.CheckBox c_Tuesday;
		private System.Windows.Forms.CheckBox c_Monday;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox t_MaxEnroll;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox t_MinEnroll;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.MaskedTextBox t_EndTime;
		private System.Windows.Forms.MaskedTextBox t_StartTime;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.ComboBox cb_Instructor;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.MonthCalendar dt_Dates;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox t_BreakDur;
		private System.Windows.Forms.PictureBox pb_Color;
		private System.Windows.Forms.ColorDialog colorDialog1;

		/// <summary>
		/// Passed to every Query and NonQuery the form builds.
		/// </summary>
		private ConnMgr mConnMgr;
		private PrimaryKey mClassKey;		// null when adding a new class
		private PrimaryKey mClassTypeKey;	// required when adding or editing
		private PrimaryKey mOfferingKey;	// provided when setting up dates for a new class
		/// <summary>
		/// The class type's Hours column; SetupDates uses it up one scheduled day at a time to find
		/// the end date.
		/// </summary>
		private double mTotalHours;
		/// <summary>
		/// Re-entry guard for SetupDates, so that a DateChanged raised while it moves the calendar
		/// selection does not start a second pass.
		/// </summary>
		private bool mChangingDates = false;

		private System.ComponentModel.IContainer components = null;

		// Constructor for existing classes
		public ScheduleClass(ConnMgr inConnMgr, PrimaryKey inClassKey)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mClassKey = inClassKey;
			LoadData();
		}
		// Constructor for new classes based on an offering
		public ScheduleClass(ConnMgr inConnMgr, PrimaryKey inClassTypeKey, PrimaryKey inOfferingKey)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mClassTypeKey = inClassTypeKey;
			mOfferingKey = inOfferingKey;
			PrepareForNew();
		}

		public PrimaryKey ClassKey
		{ get { return mClassKey; } }

		private void LoadData()
		{
			// The key columns come from PrimaryKey.WhereClause and their values are bound by
			// AddWhereParms below; the join pulls in the class type's Hours.
			string sql = @"
SELECT aca_classes.*, Hours, FK_Offerings FROM aca_classes INNER JOIN aca_classtypes
ON aca_classes.FK_ClassTypes=aca_classtypes.PK_Index
WHERE aca_classes." + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, sql, "aca_classes");
			mClassKey.AddWhereParms(q);
			DataTable dt = q.Run();
			q.Close();

			// Any result other than exactly one row leaves the form unfilled and the keys as they
			// were.
			if (dt.Rows.Count != 1)
				return;

			mClassTypeKey = new PrimaryKey(dt.Rows[0], "FK_ClassTypes");
			// mOfferingKey stays null when the column is null, which steers LoadInstructors to the
			// query keyed by the class.
			if (!dt.Rows[0].IsNull("FK_Offerings"))
				mOfferingKey = new PrimaryKey(dt.Rows[0], "FK_Offerings");
			SetupUI(dt.Rows[0], true);
			PrimaryKey currentInstructor = null;
			if (!dt.Rows[0].IsNull("FK_Instructors"))
				currentInstructor = new PrimaryKey(dt.Rows[0], "FK_Instructors");
			LoadInstructors(currentInstructor);
		}
	
		// Expects a datarow with fields from both table aca_classes and aca_classtypes for an offering class
		private void SetupUI(DataRow row, bool hasDates)
		{
			// Every column cast directly here must be non-null; only MaxEnrollment is checked, and
			// a null leaves its box empty.
			t_Name.Text = row["Name"] as string;
			t_MinEnroll.Text = ((int)row["MinEnrollment"]).ToString();
			if (!row.IsNull("MaxEnrollment"))
				t_MaxEnroll.Text = ((int)row["MaxEnrollment"]).ToString();
			t_StartTime.Text = ((TimeSpan)row["StartTime"]).ToString();
			t_EndTime.Text = ((TimeSpan)row["EndTime"]).ToString();
			// Stored as an ARGB integer; DoSave writes it back with ToArgb.
			pb_Color.BackColor = Color.FromArgb((int)row["UIBackColor"]);

			// DOW is a bit mask; with the Monday and Wednesday bits both set, both of those boxes
			// are checked. Checking a box raises CheckedChanged and so SetupDates, before the
			// hours, break and dates below are filled in.
			int dow = (int)row["DOW"];
			if ((dow & (int)Shift.EDOW.eMonday) != 0) c_Monday.Checked = true;
			if ((dow & (int)Shift.EDOW.eTuesday) != 0) c_Tuesday.Checked = true;
			if ((dow & (int)Shift.EDOW.eWednesday) != 0) c_Wednesday.Checked = true;
			if ((dow & (int)Shift.EDOW.eThursday) != 0) c_Thursday.Checked = true;
			if ((dow & (int)Shift.EDOW.eFriday) != 0) c_Friday.Checked = true;
			if ((dow & (int)Shift.EDOW.eSaturday) != 0) c_Saturday.Checked = true;
			if ((dow & (int)Shift.EDOW.eSunday) != 0) c_Sunday.Checked = true;
			mTotalHours = (double)row["Hours"];
			// BreakDur is stored in hours and shown in minutes: 0.25 becomes "15". DoSave divides
			// by 60 again.
			double breakDur = (double)row["BreakDur"];
			breakDur *= 60.0;
			t_BreakDur.Text = breakDur.ToString();

			if (hasDates)
			{
				// If StartDate or EndDate is null the cast fails, and the empty catch leaves the
				// calendar selection unchanged.
				try
				{
					DateTime start = (DateTime)row["StartDate"];
					DateTime end = (DateTime)row["EndDate"];
					dt_Dates.SelectionStart = start;
					dt_Dates.SelectionEnd = end;
				}
				catch {}
			}
		}

		private void PrepareForNew()
		{
			// With no offering key the form stays blank and the instructor list is never filled.
			if (mOfferingKey == null)
				return;

			string sql = @"
SELECT aca_offerings.*, Hours, aca_classtypes.Name AS ClassName, aca_classtypes.UIBackColor FROM aca_offerings INNER JOIN aca_classtypes
ON aca_offerings.FK_ClassTypes=aca_classtypes.PK_Index
WHERE aca_offerings." + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, sql, "aca_offerings");
			mOfferingKey.AddWhereParms(q);
			DataTable dt = q.Run();
			q.Close();

			if (dt.Rows.Count != 1)
				return;

			// An offering row has no dates, so hasDates is false; the name SetupUI set is then
			// replaced by the class type's name, aliased ClassName in the query.
			SetupUI(dt.Rows[0], false);
			t_Name.Text = string.Format("{0}", dt.Rows[0]["ClassName"]);
			// Starts from the calendar's current selection start and uses the days, times and
			// hours just filled in.
			SetupDates();
			LoadInstructors(null);
		}

		private void LoadInstructors(PrimaryKey inInstKey)
		{
			// The placeholder always sits at index 0; DoSave stores no instructor for any index
			// below 1.
			cb_Instructor.Items.Clear();
			PKListItem2 blank = new PKListItem2("No Instructor Assigned", null);
			cb_Instructor.Items.Add(blank);
			cb_Instructor.SelectedItem = blank;

			DataTable instTable = null;
			// A class with no offering lists the instructors of every offering sharing its class
			// type; DISTINCT drops repeats across those offerings.
			if (mOfferingKey == null && mClassKey != null)
			{
				string sql = @"
SELECT DISTINCT aca_instructors.PK_Index, LastName, FirstName, FK_Employees
FROM aca_instructors LEFT JOIN aca_offerings ON aca_instructors.FK_Offerings=aca_offerings.PK_Index
LEFT JOIN aca_classes ON aca_classes.FK_ClassTypes=aca_offerings.FK_ClassTypes
LEFT JOIN employees ON aca_instructors.FK_Employees=employees.PK_Index
WHERE aca_classes.PK_Index=@ClassKey
ORDER BY LastName, FirstName";

				Query getInsts = new Query(mConnMgr, sql, "aca_instructors");
				getInsts.AddInputParameter("@ClassKey", mClassKey);
				instTable = getInsts.Run();
				getInsts.Close();
			}
			else if (mOfferingKey != null)
			{
				string sql = "SELECT aca_instructors.PK_Index, LastName, FirstName, FK_Employees FROM aca_instructors LEFT JOIN employees ON aca_instructors.FK_Employees=employees.PK_Index WHERE FK_Offerings=@FK_Offerings ORDER BY LastName, FirstName";

				Query getInsts = new Query(mConnMgr, sql, "aca_instructors");
				getInsts.AddInputParameter("@FK_Offerings", mOfferingKey);
				instTable = getInsts.Run();
				getInsts.Close();
			}
			else
				return;

			PKListItem2 currentItem = null;
			foreach (DataRow row in instTable.Rows)
			{
				PKListItem2 i = new PKListItem2(row, string.Format("{0}, {1}", row["LastName"], row["FirstName"]),
					new PrimaryKey(row["FK_Employees"]));
				cb_Instructor.Items.Add(i);
				if (inInstKey != null && i.Key == inInstKey)
					currentItem = i;
			}

			// With no match and exactly one real instructor, the two items being placeholder plus
			// that one, that instructor is preselected.
			if (currentItem != null)
				cb_Instructor.SelectedItem = currentItem;
			else if (cb_Instructor.Items.Count == 2)
				cb_Instructor.SelectedIndex = 1;
		}

		/// <summary>
		/// Clean up any resources being used.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScheduleClass));
			this.c_Sunday = new System.Windows.Forms.CheckBox();
			this.c_Saturday = new System.Windows.Forms.CheckBox();
			this.c_Friday = new System.Windows.Forms.CheckBox();
			this.c_Thursday = new System.Windows.Forms.CheckBox();
			this.c_Wednesday = new System.Windows.Forms.CheckBox();
			this.c_Tuesday = new System.Windows.Forms.CheckBox();
			this.c_Monday = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.t_MaxEnroll = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.t_MinEnroll = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_EndTime = new System.Windows.Forms.MaskedTextBox();
			this.t_StartTime = new System.Windows.Forms.MaskedTextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.cb_Instructor = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.dt_Dates = new System.Windows.Forms.MonthCalendar();
			this.label9 = new System.Windows.Forms.Label();
			this.t_BreakDur = new System.Windows.Forms.TextBox();
			this.pb_Color = new System.Windows.Forms.PictureBox();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			((System.ComponentModel.ISupportInitialize)(this.pb_Color)).BeginInit();
			this.SuspendLayout();
			// 
			// c_Sunday
			// 
			resources.ApplyResources(this.c_Sunday, "c_Sunday");
			this.c_Sunday.Name = "c_Sunday";
			this.c_Sunday.UseVisualStyleBackColor = true;
			this.c_Sunday.CheckedChanged += new System.EventHandler(this.c_DOW_CheckedChanged);
			// 
			// c_Saturday
			// 
			resources.ApplyResources(this.c_Saturday, "c_Saturday");
			this.c_Saturday.Name = "c_Saturday";
			this.c_Saturday.UseVisualStyleBackColor = true;
			this.c_Saturday.CheckedChanged += new System.EventHandler(this.c_DOW_CheckedChanged);
			// 
			// c_Friday
			// 
			resources.ApplyResources(this.c_Friday, "c_Friday");
			this.c_Friday.Name = "c_Friday";
			this.c_Friday.UseVisualStyleBackColor = true;
			this.c_Friday.CheckedChanged += new System.EventHandler(this.c_DOW_CheckedChanged);
			// 
			// c_Thursday
			// 
			resources.ApplyResources(this.c_Thursday, "c_Thursday");
			this.c_Thursday.Name = "c_Thursday";
			this.c_Thursday.UseVisualStyleBackColor = true;
			this.c_Thursday.CheckedChanged += new System.EventHandler(this.c_DOW_CheckedChanged);
			// 
			// c_Wednesday
			// 
			resources.ApplyResources(this.c_Wednesday, "c_Wednesday");
			this.c_Wednesday.Name = "c_Wednesday";
			this.c_Wednesday.UseVisualStyleBackColor = true;
			this.c_Wednesday.CheckedChanged += new System.EventHandler(this.c_DOW_CheckedChanged);
			// 
			// c_Tuesday
			// 
			resources.ApplyResources(this.c_Tuesday, "c_Tuesday");
			this.c_Tuesday.Name = "c_Tuesday";
			this.c_Tuesday.UseVisualStyleBackColor = true;
			this.c_Tuesday.CheckedChanged += new System.EventHandler(this.c_DOW_CheckedChanged);
			// 
			// c_Monday
			// 
			resources.ApplyResources(this.c_Monday, "c_Monday");
			this.c_Monday.Name = "c_Monday";
			this.c_Monday.UseVisualStyleBackColor = true;
			this.c_Monday.CheckedChanged += new System.EventHandler(this.c_DOW_CheckedChanged);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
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
			// t_MinEnroll
			// 
			resources.ApplyResources(this.t_MinEnroll, "t_MinEnroll");
			this.t_MinEnroll.Name = "t_MinEnroll";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_EndTime
			// 
			resources.ApplyResources(this.t_EndTime, "t_EndTime");
			this.t_EndTime.Name = "t_EndTime";
			this.t_EndTime.ValidatingType = typeof(System.DateTime);
			this.t_EndTime.Leave += new System.EventHandler(this.t_EndTime_Leave);
			// 
			// t_StartTime
			// 
			resources.ApplyResources(this.t_StartTime, "t_StartTime");
			this.t_StartTime.Name = "t_StartTime";
			this.t_StartTime.ValidatingType = typeof(System.DateTime);
			this.t_StartTime.Leave += new System.EventHandler(this.t_StartTime_Leave);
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
			// cb_Instructor
			// 
			resources.ApplyResources(this.cb_Instructor, "cb_Instructor");
			this.cb_Instructor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Instructor.FormattingEnabled = true;
			this.cb_Instructor.Name = "cb_Instructor";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// dt_Dates
			// 
			resources.ApplyResources(this.dt_Dates, "dt_Dates");
			this.dt_Dates.Name = "dt_Dates";
			this.dt_Dates.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dt_Dates_DateChanged);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// t_BreakDur
			// 
			resources.ApplyResources(this.t_BreakDur, "t_BreakDur");
			this.t_BreakDur.Name = "t_BreakDur";
			this.t_BreakDur.Leave += new System.EventHandler(this.t_BreakDur_Leave);
			// 
			// pb_Color
			// 
			resources.ApplyResources(this.pb_Color, "pb_Color");
			this.pb_Color.BackColor = System.Drawing.Color.Blue;
			this.pb_Color.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pb_Color.Name = "pb_Color";
			this.pb_Color.TabStop = false;
			this.pb_Color.Click += new System.EventHandler(this.pb_Color_Click);
			// 
			// ScheduleClass
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pb_Color);
			this.Controls.Add(this.t_BreakDur);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.dt_Dates);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.cb_Instructor);
			this.Controls.Add(this.c_Sunday);
			this.Controls.Add(this.c_Saturday);
			this.Controls.Add(this.c_Friday);
			this.Controls.Add(this.c_Thursday);
			this.Controls.Add(this.c_Wednesday);
			this.Controls.Add(this.c_Tuesday);
			this.Controls.Add(this.c_Monday);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.t_MaxEnroll);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.t_MinEnroll);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.t_EndTime);
			this.Controls.Add(this.t_StartTime);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_Name);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ScheduleClass";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pb_Color)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Builds the bit mask back from the seven boxes; it is eNone when none are checked.
		/// </summary>
		protected Shift.EDOW DOW
		{
			get
			{
				Shift.EDOW dow = Shift.EDOW.eNone;
				if (this.c_Monday.Checked) dow |= Shift.EDOW.eMonday;
				if (this.c_Tuesday.Checked) dow |= Shift.EDOW.eTuesday;
				if (this.c_Wednesday.Checked) dow |= Shift.EDOW.eWednesday;
				if (this.c_Thursday.Checked) dow |= Shift.EDOW.eThursday;
				if (this.c_Friday.Checked) dow |= Shift.EDOW.eFriday;
				if (this.c_Saturday.Checked) dow |= Shift.EDOW.eSaturday;
				if (this.c_Sunday.Checked) dow |= Shift.EDOW.eSunday;
				return dow;
			}
		}
		#region database save code
		/// <summary>
		/// Returns false with a message box, keeping the dialog open, when a time or the break
		/// cannot be parsed; otherwise writes the row and returns true.
		/// </summary>
		protected bool DoSave()
		{
			DateTime start, end;
			try
			{
				// Parsing a time string into a DateTime gives that time on the current date.
				start = DateTime.Parse(t_StartTime.Text);
				end = DateTime.Parse(t_EndTime.Text);
			}
			catch
			{
				MessageBox.Show(this, "Start or End time is invalid.  Please correct before saving.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			double breakDur = 0.0;
			try
			{
				breakDur = double.Parse(t_BreakDur.Text);
				breakDur /= 60.0;
			}
			catch
			{
				MessageBox.Show(this, "Break duration is invalid.  Please correct before saving.", "Error",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			Shift.EDOW dow = DOW;

			// Both statements use the same SET list; the key condition is added only for an
			// update.
			string insert = mClassKey == null ? "INSERT " : "UPDATE ";
			insert += @"
aca_classes SET FK_ClassTypes=@FK_ClassTypes, Name=@Name, DOW=@DOW, MinEnrollment=@MinEnrollment,
MaxEnrollment=@MaxEnrollment, BreakDur=@BreakDur, StartTime=@StartTime, EndTime=@EndTime,
StartDate=@StartDate, EndDate=@EndDate, FK_Instructors=@FK_Instructors, UIBackColor=@UIBackColor,
FK_Offerings=@FK_Offerings";
			if (mClassKey != null)
				insert += " WHERE " + PrimaryKey.WhereClause;

			NonQuery q = new NonQuery(mConnMgr, insert);
			if (mClassKey != null)
				mClassKey.AddWhereParms(q);
			q.AddInputParameter("@FK_ClassTypes", mClassTypeKey);
			q.AddInputParameter("@FK_Offerings", mOfferingKey);
			q.AddInputParameter("@Name", t_Name.Text);
			q.AddInputParameter("@DOW", (int)dow);
			q.AddInputParameter("@MinEnrollment", int.Parse(t_MinEnroll.Text));
			// An empty box stores null for the maximum.
			if (t_MaxEnroll.Text.Length == 0)
				q.AddInputParameter("@MaxEnrollment", null);
			else
				q.AddInputParameter("@MaxEnrollment", int.Parse(t_MaxEnroll.Text));
			q.AddInputParameter("@StartTime", start);
			q.AddInputParameter("@EndTime", end);
			q.AddInputParameter("@BreakDur", breakDur);
			q.AddInputParameter("@StartDate", dt_Dates.SelectionStart);
			q.AddInputParameter("@EndDate", dt_Dates.SelectionEnd);
			q.AddInputParameter("@UIBackColor", pb_Color.BackColor.ToArgb());

			// Index 0, the placeholder, and -1, nothing selected, both store null.
			if (cb_Instructor.SelectedIndex < 1)
				q.AddInputParameter("@FK_Instructors", null);
			else
				q.AddInputParameter("@FK_Instructors", ((PKListItem)cb_Instructor.SelectedItem).Key);

			// Whatever Run returns becomes mClassKey, so ClassKey holds a key after a save.
			mClassKey = q.Run(mClassKey);
			q.Close();
			return true;
		}
		#endregion

		/// <summary>
		/// The dialog closes with OK only after DoSave succeeds; b_Cancel sets Cancel through its
		/// DialogResult property.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (!DoSave())
				return;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Example: 9:00 to 12:00 with a 30-minute break gives dayHours 2.5. With mTotalHours 10 on
		/// Monday and Wednesday and a Sunday start, the start moves to Monday. Then 10 becomes 7.5
		/// on Monday, 5 on Wednesday, 2.5 the next Monday and 0 the next Wednesday, which becomes
		/// the end date.
		/// </summary>
		protected void SetupDates()
		{
			if (mChangingDates)
				return;
			mChangingDates = true;

			Shift.EDOW dow = DOW;
			if (dow == Shift.EDOW.eNone)
			{
				mChangingDates = false;
				return;
			}

			try
			{
				double breakDuration = double.Parse(t_BreakDur.Text) / 60.0;
				TimeSpan start = TimeSpan.Parse(t_StartTime.Text);
				TimeSpan end = TimeSpan.Parse(t_EndTime.Text);
				double dayHours = (end - start).TotalHours - breakDuration;
				double hoursLeft = mTotalHours;
				// A day with no usable hours would never use up the total, so the method returns
				// first. When the total is already zero, the first scheduled day ends the range.
				if (dayHours <= 0.0 && hoursLeft > 0.0)
				{
					mChangingDates = false;
					return;
				}

				// Start the end date at the same date as the start date
				DateTime current = dt_Dates.SelectionStart;
				// Moves the selection start forward to the first day whose bit is in dow; dow is
				// non-empty here.
				while (true)
				{
					Shift.EDOW cdow = Shift.Convert(current.DayOfWeek);
					if ((dow & cdow) != 0)
						break;
					dt_Dates.SelectionStart = current = current.AddDays(1.0);
				}

				// Now move the end date forward until we've covered the requisite number of hours in a day that falls on a day
				// that the class is scheduled to be held
				while (true)
				{
					Shift.EDOW cdow = Shift.Convert(current.DayOfWeek);
					if ((dow & cdow) != 0)
					{
						hoursLeft -= dayHours;
						if (hoursLeft <= 0.0)
							break;
					}
					current = current.AddDays(1.0);
				}
				dt_Dates.SelectionEnd = current;
			}
			catch {}
			// The guard is cleared on every exit path, so later edits can recompute.
			mChangingDates = false;
		}

		/// <summary>
		/// Recalculates the end date from whatever start the user picked.
		/// </summary>
		private void dt_Dates_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			SetupDates();
		}

		/// <summary>
		/// Runs on leaving the box rather than on each keystroke, so partial text is not parsed.
		/// </summary>
		private void t_StartTime_Leave(object sender, System.EventArgs e)
		{
			SetupDates();
		}

		private void t_EndTime_Leave(object sender, System.EventArgs e)
		{
			SetupDates();
		}

		/// <summary>
		/// A changed break alters dayHours and so the end date.
		/// </summary>
		private void t_BreakDur_Leave(object sender, System.EventArgs e)
		{
			SetupDates();
		}

		private void pb_Color_Click(object sender, System.EventArgs e)
		{
			colorDialog1.AnyColor = true;
			colorDialog1.SolidColorOnly = true;
			// Anything but Cancel applies the chosen color; DoSave saves it as UIBackColor.
			if (colorDialog1.ShowDialog(this) == DialogResult.Cancel)
				return;
			this.pb_Color.BackColor = colorDialog1.Color;
		}

		/// <summary>
		/// Shared by all seven day boxes; any change of days recomputes the range.
		/// </summary>
		private void c_DOW_CheckedChanged(object sender, System.EventArgs e)
		{
			SetupDates();
		}
	}
}
