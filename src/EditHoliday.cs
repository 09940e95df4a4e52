/*
 * A Windows Forms dialog that creates or edits one row of the holidays table. The constructor
 * treats a null key as create mode and fills in defaults; otherwise it reads the row and maps its
 * columns onto the controls. Three radio buttons pick how the holiday is defined: a month and day,
 * an ordinal weekday of a month, or a field index. Their change handlers enable only the inputs
 * for the chosen kind. Saving builds an INSERT or UPDATE from the same controls, turning
 * zero-based combo indexes back into the table's one-based values, then closes the dialog with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace HQ
{
	public class EditHoliday : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.RadioButton rb_ByMonthDay;
		private System.Windows.Forms.ComboBox cb_Month1;
		private System.Windows.Forms.TextBox t_Day;
		private System.Windows.Forms.RadioButton rb_ByOrdinal;
		private System.Windows.Forms.ComboBox cb_Ordinal;
		private System.Windows.Forms.ComboBox cb_DOW;
		private System.Windows.Forms.ComboBox cb_Month2;
		private System.Windows.Forms.CheckBox c_Federal;
		private System.Windows.Forms.RadioButton rb_ByField;
		private System.Windows.Forms.ComboBox cb_Table;

		private ConnMgr mConnMgr;
		/// <summary>
		/// Null means the dialog creates a row; otherwise it names the row that LoadData reads and
		/// b_Save_Click updates.
		/// </summary>
		private PrimaryKey mHolidayKey;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EditHoliday( ConnMgr inConnMgr, PrimaryKey inHolidayKey )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Keep track of the input parameters.
			mConnMgr = inConnMgr;
			mHolidayKey = inHolidayKey;

			// If a primary key wasn't specified, we're in "create" mode.
			if( mHolidayKey == null )
			{
				// Returning here skips LoadData, which would need a non-null key for its WHERE
				// parameters.
				PrepareForNew();
				return;
			}

			// Otherwise, load the data.
			LoadData();
		}

		/// <summary>
		/// Loads the form into the state it would need for
		/// entering a new holiday.
		/// </summary>
		protected void PrepareForNew()
		{
			cb_Month1.SelectedIndex = 0;
			t_Day.Text = "1";

			cb_Month2.SelectedIndex = 0;
			cb_DOW.SelectedIndex = 0;
			cb_Ordinal.SelectedIndex = 0;

			cb_Table.SelectedIndex = 0;

			// Checking the button raises CheckedChanged when its state changes, which runs
			// SetupByOptions to enable the month and day inputs.
			rb_ByMonthDay.Checked = true;
		}

		/// <summary>
		/// Loads the form with any existing data.
		/// </summary>
		protected void LoadData()
		{
			// Query for existing data.
			string sql = "SELECT * FROM holidays WHERE " + PrimaryKey.WhereClause;
			Query query = new Query( mConnMgr, sql, "holidays", false );
			mHolidayKey.AddWhereParms( query );
			// The query is closed straight away because the returned DataTable holds the rows on
			// its own.
			DataTable table = query.Run();
			query.Close();

			// If no rows were returned, nothing to do.
			if( table.Rows.Count != 1 )
				return;

			// Load the data.
			DataRow row = table.Rows[0];
			t_Name.Text = row["Name"] as string;
			c_Federal.Checked = Query.ExtractBool( row, "Federal", false );

			// Type is cast without a null check, unlike the columns below, so the row must hold an
			// integer there.
			Holiday.EType type = (Holiday.EType)( (int)row["Type"] );
			int field = 0;
			if( !row.IsNull( "Field" ) )
				field = (int)row["Field"];
			int month = 0;
			if( !row.IsNull( "Month" ) )
				month = (int)row["Month"] ;
			int day = 0;
			if( !row.IsNull( "Day" ) )
				day = (int)row["Day"] ;
			int DOW = 0;
			if( !row.IsNull( "DOW" ) )
				DOW = (int)row["DOW"] ;
			int ordinal = 0;
			if( !row.IsNull( "Ordinal" ) )
				ordinal = (int)row["Ordinal"] ;
			// A stored ordinal of 0 selects the last combo item; any other value moves from
			// one-based to zero-based. With six items, 0 gives index 5 and 2 gives index 1. Saving
			// reverses this.
			if( ordinal == 0 )
				ordinal = cb_Ordinal.Items.Count - 1;
			else
				ordinal--;	// database are 1 based

			switch( type )
			{
				case Holiday.EType.eMonthDay:
					// Fill in month and day values.
					cb_Month1.SelectedIndex = month - 1;	// -1 because databases are 1 based.
					t_Day.Text = day.ToString();

					// Clear out day of week values.
					cb_Month2.SelectedIndex = 0;
					cb_DOW.SelectedIndex = 0;
					cb_Ordinal.SelectedIndex = 0;

					// Clear out the table value
					cb_Table.SelectedIndex = 0;

					// Select the radio button.
					rb_ByMonthDay.Checked = true;
					break;
				case Holiday.EType.eOrdinal:
					// Clear out month and day values.
					cb_Month1.SelectedIndex = 0;
					t_Day.Text = "1";

					// Fill in day of week values.
					cb_Month2.SelectedIndex = month - 1;
					cb_DOW.SelectedIndex = DOW - 1;		// -1 because databases are 1 based
					cb_Ordinal.SelectedIndex = ordinal;

					// Clear out the table value
					cb_Table.SelectedIndex = 0;

					// Select the radio button.
					rb_ByOrdinal.Checked = true;
					break;
				case Holiday.EType.eEmployeeRecord:
					// Clear out month and day values.
					cb_Month1.SelectedIndex = 0;
					t_Day.Text = "1";

					// Clear out day of week values.
					cb_Month2.SelectedIndex = 0;
					cb_DOW.SelectedIndex = 0;
					cb_Ordinal.SelectedIndex = 0;

					// Select the field value
					cb_Table.SelectedIndex = field;

					// Select the radio button.
					rb_ByField.Checked = true;
					break;
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditHoliday));
			this.label7 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.rb_ByMonthDay = new System.Windows.Forms.RadioButton();
			this.cb_Month1 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.t_Day = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.rb_ByOrdinal = new System.Windows.Forms.RadioButton();
			this.cb_Ordinal = new System.Windows.Forms.ComboBox();
			this.cb_DOW = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cb_Month2 = new System.Windows.Forms.ComboBox();
			this.c_Federal = new System.Windows.Forms.CheckBox();
			this.rb_ByField = new System.Windows.Forms.RadioButton();
			this.cb_Table = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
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
			// rb_ByMonthDay
			// 
			resources.ApplyResources(this.rb_ByMonthDay, "rb_ByMonthDay");
			this.rb_ByMonthDay.Name = "rb_ByMonthDay";
			this.rb_ByMonthDay.CheckedChanged += new System.EventHandler(this.rb_ByMonthDay_CheckedChanged);
			// 
			// cb_Month1
			// 
			resources.ApplyResources(this.cb_Month1, "cb_Month1");
			this.cb_Month1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Month1.Items.AddRange(new object[] {
            resources.GetString("cb_Month1.Items"),
            resources.GetString("cb_Month1.Items1"),
            resources.GetString("cb_Month1.Items2"),
            resources.GetString("cb_Month1.Items3"),
            resources.GetString("cb_Month1.Items4"),
            resources.GetString("cb_Month1.Items5"),
            resources.GetString("cb_Month1.Items6"),
            resources.GetString("cb_Month1.Items7"),
            resources.GetString("cb_Month1.Items8"),
            resources.GetString("cb_Month1.Items9"),
            resources.GetString("cb_Month1.Items10"),
            resources.GetString("cb_Month1.Items11")});
			this.cb_Month1.Name = "cb_Month1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_Day
			// 
			resources.ApplyResources(this.t_Day, "t_Day");
			this.t_Day.Name = "t_Day";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// rb_ByOrdinal
			// 
			resources.ApplyResources(this.rb_ByOrdinal, "rb_ByOrdinal");
			this.rb_ByOrdinal.Name = "rb_ByOrdinal";
			this.rb_ByOrdinal.CheckedChanged += new System.EventHandler(this.rb_ByOrdinal_CheckedChanged);
			// 
			// cb_Ordinal
			// 
			resources.ApplyResources(this.cb_Ordinal, "cb_Ordinal");
			this.cb_Ordinal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Ordinal.Items.AddRange(new object[] {
            resources.GetString("cb_Ordinal.Items"),
            resources.GetString("cb_Ordinal.Items1"),
            resources.GetString("cb_Ordinal.Items2"),
            resources.GetString("cb_Ordinal.Items3"),
            resources.GetString("cb_Ordinal.Items4"),
            resources.GetString("cb_Ordinal.Items5")});
			this.cb_Ordinal.Name = "cb_Ordinal";
			// 
			// cb_DOW
			// 
			resources.ApplyResources(this.cb_DOW, "cb_DOW");
			this.cb_DOW.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DOW.Items.AddRange(new object[] {
            resources.GetString("cb_DOW.Items"),
            resources.GetString("cb_DOW.Items1"),
            resources.GetString("cb_DOW.Items2"),
            resources.GetString("cb_DOW.Items3"),
            resources.GetString("cb_DOW.Items4"),
            resources.GetString("cb_DOW.Items5"),
            resources.GetString("cb_DOW.Items6")});
			this.cb_DOW.Name = "cb_DOW";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// cb_Month2
			// 
			resources.ApplyResources(this.cb_Month2, "cb_Month2");
			this.cb_Month2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Month2.Items.AddRange(new object[] {
            resources.GetString("cb_Month2.Items"),
            resources.GetString("cb_Month2.Items1"),
            resources.GetString("cb_Month2.Items2"),
            resources.GetString("cb_Month2.Items3"),
            resources.GetString("cb_Month2.Items4"),
            resources.GetString("cb_Month2.Items5"),
            resources.GetString("cb_Month2.Items6"),
            resources.GetString("cb_Month2.Items7"),
            resources.GetString("cb_Month2.Items8"),
            resources.GetString("cb_Month2.Items9"),
            resources.GetString("cb_Month2.Items10"),
            resources.GetString("cb_Month2.Items11")});
			this.cb_Month2.Name = "cb_Month2";
			// 
			// c_Federal
			// 
			resources.ApplyResources(this.c_Federal, "c_Federal");
			this.c_Federal.Name = "c_Federal";
			// 
			// rb_ByField
			// 
			resources.ApplyResources(this.rb_ByField, "rb_ByField");
			this.rb_ByField.Name = "rb_ByField";
			this.rb_ByField.CheckedChanged += new System.EventHandler(this.rb_ByField_CheckedChanged);
			// 
			// cb_Table
			// 
			resources.ApplyResources(this.cb_Table, "cb_Table");
			this.cb_Table.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Table.Items.AddRange(new object[] {
            resources.GetString("cb_Table.Items"),
            resources.GetString("cb_Table.Items1"),
            resources.GetString("cb_Table.Items2")});
			this.cb_Table.Name = "cb_Table";
			// 
			// EditHoliday
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.cb_Table);
			this.Controls.Add(this.rb_ByField);
			this.Controls.Add(this.c_Federal);
			this.Controls.Add(this.cb_Month2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cb_DOW);
			this.Controls.Add(this.cb_Ordinal);
			this.Controls.Add(this.rb_ByOrdinal);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_Day);
			this.Controls.Add(this.t_Name);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cb_Month1);
			this.Controls.Add(this.rb_ByMonthDay);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label7);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditHoliday";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// If no radio button is checked, this falls back to eMonthDay.
		/// </summary>
		protected Holiday.EType HolidayType
		{
			get
			{
				if( rb_ByMonthDay.Checked )
					return Holiday.EType.eMonthDay;
				if( rb_ByOrdinal.Checked )
					return Holiday.EType.eOrdinal;
				if( rb_ByField.Checked )
					return Holiday.EType.eEmployeeRecord;
				return Holiday.EType.eMonthDay;
			}
		}

		/// <summary>
		/// Disabled controls keep their values, and b_Save_Click still writes them for every
		/// holiday type.
		/// </summary>
		private void SetupByOptions()
		{
			Holiday.EType type = HolidayType;
			cb_Month1.Enabled = ( type == Holiday.EType.eMonthDay );
			t_Day.Enabled = ( type == Holiday.EType.eMonthDay );
			cb_Ordinal.Enabled = ( type == Holiday.EType.eOrdinal );
			cb_DOW.Enabled = ( type == Holiday.EType.eOrdinal );
			cb_Month2.Enabled = ( type == Holiday.EType.eOrdinal );
			cb_Table.Enabled = ( type == Holiday.EType.eEmployeeRecord );
		}

		/// <summary>
		/// All three radio handlers call SetupByOptions, which reads only the current checked
		/// state, so calling it more than once during a switch gives the same result.
		/// </summary>
		private void rb_ByMonthDay_CheckedChanged(object sender, System.EventArgs e)
		{
			SetupByOptions();
		}

		private void rb_ByOrdinal_CheckedChanged(object sender, System.EventArgs e)
		{
			SetupByOptions();
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Keep track of whether we're inserting a new record or updating an
			// existing one.
			bool newRecord = ( mHolidayKey == null );

			// Create the SQL command.
			string sql = newRecord ? "INSERT INTO " : "UPDATE ";
			// Every column is written whatever the type, and Deprecated is always written as
			// false.
			sql += "holidays SET Name=@Name, Deprecated=@Deprecated, Federal=@Federal, Type=@Type, Month=@Month, Day=@Day, Ordinal=@Ordinal, DOW=@DOW, Field=@Field";

			if( !newRecord )
				sql += " WHERE " + PrimaryKey.WhereClause;

			// Reverses the mapping in LoadData: the last item becomes 0 and any other index gains
			// one, so index 2 is stored as 3.
			int ordinal = cb_Ordinal.SelectedIndex;	// 1-based in the database
			if( cb_Ordinal.SelectedIndex == ( cb_Ordinal.Items.Count - 1 ) )
				ordinal = 0;
			else
				ordinal++;

			// Execute the query.
			NonQuery nonQuery = new NonQuery( mConnMgr, sql );
			// WHERE parameters are added only for an update, because only that SQL has the WHERE
			// clause.
			if( !newRecord )
				mHolidayKey.AddWhereParms( nonQuery );
			nonQuery.AddInputParameter( "@Name", t_Name.Text );
			nonQuery.AddInputParameter( "@Deprecated", false );
			nonQuery.AddInputParameter( "@Federal", c_Federal.Checked );
			nonQuery.AddInputParameter( "@Type", (int)HolidayType );
			// The month comes from cb_Month1 in month-and-day mode and from cb_Month2 otherwise;
			// cb_Month2 index 10 is stored as 11.
			nonQuery.AddInputParameter( "@Month", ( rb_ByMonthDay.Checked ? cb_Month1.SelectedIndex : cb_Month2.SelectedIndex ) + 1 );
			// Text that is not an integer makes int.Parse throw before Run, so nothing is written
			// and the dialog stays open.
			nonQuery.AddInputParameter( "@Day", int.Parse( t_Day.Text ) );
			nonQuery.AddInputParameter( "@Ordinal", ordinal );
			nonQuery.AddInputParameter( "@DOW", cb_DOW.SelectedIndex + 1 );
			nonQuery.AddInputParameter( "@Field", cb_Table.SelectedIndex );
			nonQuery.Run();
			nonQuery.Close();

			// Setting DialogResult before Close lets the caller of ShowDialog see OK.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void rb_ByField_CheckedChanged(object sender, System.EventArgs e)
		{
			SetupByOptions();
		}
	}
}
