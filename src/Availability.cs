/*
 * A Windows Forms dialog for editing one employee's weekly availability, with one
 * AvailabilityRange control for each day from Sunday to Saturday. Setup loads the week that
 * contains a given date. It moves back to that week's Sunday, reads sch_availability rows dated on
 * or before the week's Saturday, and gives each day control the latest row that falls on its
 * weekday. Copy and clear buttons move or wipe ranges between the day controls. Save inserts a new
 * row for each changed day and then records a history entry and an event for the employee.
 * Changing the week from the toolbar offers to save first and then runs Setup again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Extensions.Localization;

namespace HQ
{
	public class Availability : System.Windows.Forms.Form
	{
		ConnMgr mConnMgr;
		PrimaryKey mEmployeeKey;
		/// <summary>
		/// Blocks re-entry into Setup while a week is loading; it is set at the start of Setup and
		/// cleared at the end.
		/// </summary>
		bool mInSetup = false;
		/// <summary>
		/// The Sunday of the week being edited; Save dates each day's row by adding an offset to
		/// it.
		/// </summary>
		DateTime mStartDate;

		private Label label1;
		private AvailabilityRange ar_Sunday;
		private AvailabilityRange ar_Monday;
		private AvailabilityRange ar_Tuesday;
		private AvailabilityRange ar_Friday;
		private AvailabilityRange ar_Thursday;
		private AvailabilityRange ar_Wednesday;
		private AvailabilityRange ar_Saturday;
		private Button b_Save;
		private Button b_Cancel;
		private Button b_CopySun;
		private Button b_CopyMon;
		private Button b_CopyTue;
		private Button b_CopyWed;
		private Button b_CopyThur;
		private Button b_CopyFri;
		private Button b_CopySat;
		private ToolStrip toolBar1;
		private ToolStripButton tb_SunToSat;
		private ToolStripButton tb_CopyToWeek;
		private ToolStripButton tb_ClearAll;
		private ToolStripButton tb_ChangeDate;
		private ToolStripButton toolBarButton1;
		private ImageList toolbarIcons;
		private IContainer components;
		private Button b_ClearSun;
		private Button b_ClearMon;
		private Button b_ClearTue;
		private Button b_ClearWed;
		private Button b_ClearThu;
		private Button b_ClearFri;
		private Button b_ClearSat;

		public Availability(  ConnMgr inConnMgr, PrimaryKey inEmployeeKey )
		{
			InitializeComponent();
			mEmployeeKey = inEmployeeKey;
			mConnMgr = inConnMgr;

			// Each control gets its weekday name before Setup fills it with the current week.
			ar_Sunday.SetDOW( "Sunday" );
			ar_Monday.SetDOW( "Monday" );
			ar_Tuesday.SetDOW( "Tuesday" );
			ar_Wednesday.SetDOW( "Wednesday" );
			ar_Thursday.SetDOW( "Thursday" );
			ar_Friday.SetDOW( "Friday" );
			ar_Saturday.SetDOW( "Saturday" );
			Setup( DateTime.Today );
		}

		protected void Setup( DateTime inDate )
		{
			if( mInSetup )
				return;
			mInSetup = true;

			ClearAll( true );

			// DayOfWeek counts Sunday as 0 through Saturday as 6. A Wednesday (3) therefore moves
			// back 3 days to the Sunday before it, and a Sunday stays where it is.
			mStartDate = inDate.AddDays( -1 * (int)(inDate.DayOfWeek) );
			DateTime EndDate = mStartDate.AddDays( 6 );
			Text = "Edit Availability - starting " + mStartDate.ToShortDateString();

			// Rows are not limited to this week, so any earlier record still counts. They are
			// sorted by newest date first, and by highest PK_Index within the same date, so the
			// first row seen for a weekday is the most recent one.
			string sql = "SELECT * FROM sch_availability WHERE FK_Employees=@FK_Employees AND Date<=@Date ORDER BY DATE DESC, PK_Index DESC";

			Query q = new Query( mConnMgr, sql, "sch_availability", false );

			mEmployeeKey.AddWhereParms( q, "@FK_Employees" );
			q.AddInputParameter("@Date",EndDate);

			System.Data.DataTable t = q.Run();

			q.Close();

			int count = 0;
            foreach (System.Data.DataRow row in t.Rows)
			{
				DateTime d = (DateTime)( row[ "Date" ] );
				AvailabilityRange ar = null;

				switch( d.DayOfWeek )
				{
					case System.DayOfWeek.Sunday: ar = ar_Sunday; break;
					case System.DayOfWeek.Monday: ar = ar_Monday; break;
					case System.DayOfWeek.Tuesday: ar = ar_Tuesday; break;
					case System.DayOfWeek.Wednesday: ar = ar_Wednesday; break;
					case System.DayOfWeek.Thursday: ar = ar_Thursday; break;
					case System.DayOfWeek.Friday: ar = ar_Friday; break;
					case System.DayOfWeek.Saturday: ar = ar_Saturday; break;
				}

				// A control that already took a row ignores the older rows that follow for the
				// same weekday.
				if( !( ar.HasKey ) )
				{
					ar.SetRecord( row );
					count ++;
				}

				// The count only rises when one of the seven controls takes a row, so at 7 every
				// day is filled and the remaining older rows are skipped.
				if( count == 7 )
					break;
			}

			mInSetup = false;
		}

		/// <summary>
		/// Always inserts and never updates, so earlier rows stay in the table; Setup's ordering
		/// makes the newest row win. The caller's NonQuery is reset and reused for each day.
		/// </summary>
		protected void Save( AvailabilityRange inAR, DateTime inDate, NonQuery q )
		{
			if( !( inAR.Changed ) )	// no changes in this record so return
				return;

			string sql =  "INSERT sch_availability " +
				"SET FK_Employees=@FK_Employees," +
				"Date=@Date, " +
				"Start1=@Start1, "+
				"End1=@End1, " +
				"Start2=@Start2, " +
				"End2=@End2";
			q.Reset( sql );

			mEmployeeKey.AddWhereParms( q, "@FK_Employees" );
			q.AddInputParameter("@Date",inDate);
			float S = 0;
			float E = 0;
			// Slots 0 and 1 are the day's two ranges. A slot that GetRange reports as empty stores
			// nulls for both its start and its end.
			if( inAR.GetRange( 0, ref S, ref E ) )
			{
				q.AddInputParameter("@Start1", S );
				q.AddInputParameter("@End1", E );
			}
			else
			{
				q.AddInputParameter("@Start1", (PrimaryKey)null );
				q.AddInputParameter("@End1", (PrimaryKey)null );
			}
			if( inAR.GetRange( 1, ref S, ref E ) )
			{
				q.AddInputParameter("@Start2", S );
				q.AddInputParameter("@End2", E );
			}
			else
			{
				q.AddInputParameter("@Start2", (PrimaryKey)null );
				q.AddInputParameter("@End2", (PrimaryKey)null );
			}

			q.Run();
		}

		/// <summary>
		/// One NonQuery serves all seven days. Each day's date is mStartDate plus 0 to 6, matching
		/// Sunday to Saturday. The history entry and the event are recorded even when no day
		/// changed.
		/// </summary>
		protected void Save()
		{
			NonQuery q = new NonQuery( mConnMgr );

			DateTime startdate = mStartDate;
			Save( ar_Sunday, startdate.AddDays( 0 ), q );
			Save( ar_Monday, startdate.AddDays( 1 ), q );
			Save( ar_Tuesday, startdate.AddDays( 2 ), q );
			Save( ar_Wednesday, startdate.AddDays( 3 ), q );
			Save( ar_Thursday, startdate.AddDays( 4 ), q );
			Save( ar_Friday, startdate.AddDays( 5 ), q );
			Save( ar_Saturday, startdate.AddDays( 6 ), q );

			q.Close();

			string str = "Availability Changed for " + startdate.ToShortDateString();
			string detailstr = null;
			Employee.AddHistoryEntry( mEmployeeKey, mConnMgr,
				Employee.EEvents.eAvailabilityChanged, str, detailstr);

			Employee.RecordEvent( mEmployeeKey, mConnMgr,
				Employee.EEvents.eAvailabilityChanged, str );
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Availability));
            label1 = new System.Windows.Forms.Label();
            ar_Sunday = new AvailabilityRange();
            ar_Monday = new AvailabilityRange();
            ar_Tuesday = new AvailabilityRange();
            ar_Friday = new AvailabilityRange();
            ar_Thursday = new AvailabilityRange();
            ar_Wednesday = new AvailabilityRange();
            ar_Saturday = new AvailabilityRange();
            b_Save = new System.Windows.Forms.Button();
            b_Cancel = new System.Windows.Forms.Button();
            b_CopySun = new System.Windows.Forms.Button();
            b_CopyMon = new System.Windows.Forms.Button();
            b_CopyTue = new System.Windows.Forms.Button();
            b_CopyWed = new System.Windows.Forms.Button();
            b_CopyThur = new System.Windows.Forms.Button();
            b_CopyFri = new System.Windows.Forms.Button();
            b_CopySat = new System.Windows.Forms.Button();
            toolBar1 = new System.Windows.Forms.ToolStrip();
            toolbarIcons = new System.Windows.Forms.ImageList(components);
            tb_SunToSat = new System.Windows.Forms.ToolStripButton();
            tb_CopyToWeek = new System.Windows.Forms.ToolStripButton();
            tb_ClearAll = new System.Windows.Forms.ToolStripButton();
            toolBarButton1 = new System.Windows.Forms.ToolStripButton();
            tb_ChangeDate = new System.Windows.Forms.ToolStripButton();
            b_ClearSun = new System.Windows.Forms.Button();
            b_ClearMon = new System.Windows.Forms.Button();
            b_ClearTue = new System.Windows.Forms.Button();
            b_ClearWed = new System.Windows.Forms.Button();
            b_ClearThu = new System.Windows.Forms.Button();
            b_ClearFri = new System.Windows.Forms.Button();
            b_ClearSat = new System.Windows.Forms.Button();
            toolBar1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // ar_Sunday
            // 
            ar_Sunday.Changed = false;
            resources.ApplyResources(ar_Sunday, "ar_Sunday");
            ar_Sunday.Name = "ar_Sunday";
            // 
            // ar_Monday
            // 
            ar_Monday.Changed = false;
            resources.ApplyResources(ar_Monday, "ar_Monday");
            ar_Monday.Name = "ar_Monday";
            // 
            // ar_Tuesday
            // 
            ar_Tuesday.Changed = false;
            resources.ApplyResources(ar_Tuesday, "ar_Tuesday");
            ar_Tuesday.Name = "ar_Tuesday";
            // 
            // ar_Friday
            // 
            ar_Friday.Changed = false;
            resources.ApplyResources(ar_Friday, "ar_Friday");
            ar_Friday.Name = "ar_Friday";
            // 
            // ar_Thursday
            // 
            ar_Thursday.Changed = false;
            resources.ApplyResources(ar_Thursday, "ar_Thursday");
            ar_Thursday.Name = "ar_Thursday";
            // 
            // ar_Wednesday
            // 
            ar_Wednesday.Changed = false;
            resources.ApplyResources(ar_Wednesday, "ar_Wednesday");
            ar_Wednesday.Name = "ar_Wednesday";
            // 
            // ar_Saturday
            // 
            ar_Saturday.Changed = false;
            resources.ApplyResources(ar_Saturday, "ar_Saturday");
            ar_Saturday.Name = "ar_Saturday";
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.Name = "b_Cancel";
            // 
            // b_CopySun
            // 
            resources.ApplyResources(b_CopySun, "b_CopySun");
            b_CopySun.Name = "b_CopySun";
            b_CopySun.Click += new System.EventHandler(this.b_CopySun_Click);
            // 
            // b_CopyMon
            // 
            resources.ApplyResources(b_CopyMon, "b_CopyMon");
            b_CopyMon.Name = "b_CopyMon";
            b_CopyMon.Click += new System.EventHandler(this.b_CopyMon_Click);
            // 
            // b_CopyTue
            // 
            resources.ApplyResources(b_CopyTue, "b_CopyTue");
            b_CopyTue.Name = "b_CopyTue";
            b_CopyTue.Click += new System.EventHandler(this.b_CopyTue_Click);
            // 
            // b_CopyWed
            // 
            resources.ApplyResources(b_CopyWed, "b_CopyWed");
            b_CopyWed.Name = "b_CopyWed";
            b_CopyWed.Click += new System.EventHandler(this.b_CopyWed_Click);
            // 
            // b_CopyThur
            // 
            resources.ApplyResources(b_CopyThur, "b_CopyThur");
            b_CopyThur.Name = "b_CopyThur";
            b_CopyThur.Click += new System.EventHandler(this.b_CopyThur_Click);
            // 
            // b_CopyFri
            // 
            resources.ApplyResources(b_CopyFri, "b_CopyFri");
            b_CopyFri.Name = "b_CopyFri";
            b_CopyFri.Click += new System.EventHandler(this.b_CopyFri_Click);
            // 
            // b_CopySat
            // 
            resources.ApplyResources(b_CopySat, "b_CopySat");
            b_CopySat.Name = "b_CopySat";
            b_CopySat.Click += new System.EventHandler(this.b_CopySat_Click);
            // 
            // toolBar1
            // 
            toolBar1.ImageList = this.toolbarIcons;
            toolBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tb_SunToSat,
            tb_CopyToWeek,
            tb_ClearAll,
            toolBarButton1,
            tb_ChangeDate});
            resources.ApplyResources(toolBar1, "toolBar1");
            toolBar1.Name = "toolBar1";
            toolBar1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolbarIcons
            // 
            toolbarIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            toolbarIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolbarIcons.ImageStream")));
            toolbarIcons.TransparentColor = System.Drawing.Color.Transparent;
            toolbarIcons.Images.SetKeyName(0, "");
            toolbarIcons.Images.SetKeyName(1, "");
            toolbarIcons.Images.SetKeyName(2, "");
            toolbarIcons.Images.SetKeyName(3, "");
            // 
            // tb_SunToSat
            // 
            resources.ApplyResources(tb_SunToSat, "tb_SunToSat");
            tb_SunToSat.Name = "tb_SunToSat";
            // 
            // tb_CopyToWeek
            // 
            resources.ApplyResources(tb_CopyToWeek, "tb_CopyToWeek");
            tb_CopyToWeek.Name = "tb_CopyToWeek";
            // 
            // tb_ClearAll
            // 
            resources.ApplyResources(tb_ClearAll, "tb_ClearAll");
            tb_ClearAll.Name = "tb_ClearAll";
            // 
            // toolBarButton1
            // 
            toolBarButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            toolBarButton1.Name = "toolBarButton1";
            resources.ApplyResources(toolBarButton1, "toolBarButton1");
            // 
            // tb_ChangeDate
            // 
            resources.ApplyResources(tb_ChangeDate, "tb_ChangeDate");
            tb_ChangeDate.Name = "tb_ChangeDate";
            // 
            // b_ClearSun
            // 
            resources.ApplyResources(b_ClearSun, "b_ClearSun");
            b_ClearSun.Name = "b_ClearSun";
            b_ClearSun.Click += new System.EventHandler(this.b_ClearSun_Click);
            // 
            // b_ClearMon
            // 
            resources.ApplyResources(b_ClearMon, "b_ClearMon");
            b_ClearMon.Name = "b_ClearMon";
            b_ClearMon.Click += new System.EventHandler(this.b_ClearMon_Click);
            // 
            // b_ClearTue
            // 
            resources.ApplyResources(b_ClearTue, "b_ClearTue");
            b_ClearTue.Name = "b_ClearTue";
            b_ClearTue.Click += new System.EventHandler(this.b_ClearTue_Click);
            // 
            // b_ClearWed
            // 
            resources.ApplyResources(b_ClearWed, "b_ClearWed");
            b_ClearWed.Name = "b_ClearWed";
            b_ClearWed.Click += new System.EventHandler(this.b_ClearWed_Click);
            // 
            // b_ClearThu
            // 
            resources.ApplyResources(b_ClearThu, "b_ClearThu");
            b_ClearThu.Name = "b_ClearThu";
            b_ClearThu.Click += new System.EventHandler(this.b_ClearThu_Click);
            // 
            // b_ClearFri
            // 
            resources.ApplyResources(b_ClearFri, "b_ClearFri");
            b_ClearFri.Name = "b_ClearFri";
            b_ClearFri.Click += new System.EventHandler(this.b_ClearFri_Click);
            // 
            // b_ClearSat
            // 
            resources.ApplyResources(b_ClearSat, "b_ClearSat");
            b_ClearSat.Name = "b_ClearSat";
            b_ClearSat.Click += new System.EventHandler(this.b_ClearSat_Click);
            // 
            // Availability
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_ClearSat);
            this.Controls.Add(this.b_ClearFri);
            this.Controls.Add(this.b_ClearThu);
            this.Controls.Add(this.b_ClearWed);
            this.Controls.Add(this.b_ClearTue);
            this.Controls.Add(this.b_ClearMon);
            this.Controls.Add(this.b_ClearSun);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.b_CopySat);
            this.Controls.Add(this.b_CopyFri);
            this.Controls.Add(this.b_CopyThur);
            this.Controls.Add(this.b_CopyWed);
            this.Controls.Add(this.b_CopyTue);
            this.Controls.Add(this.b_CopyMon);
            this.Controls.Add(this.b_CopySun);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.ar_Saturday);
            this.Controls.Add(this.ar_Friday);
            this.Controls.Add(this.ar_Thursday);
            this.Controls.Add(this.ar_Wednesday);
            this.Controls.Add(this.ar_Tuesday);
            this.Controls.Add(this.ar_Monday);
            this.Controls.Add(this.ar_Sunday);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Availability";
            this.ShowInTaskbar = false;
            toolBar1.ResumeLayout(false);
            toolBar1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Copies Sunday's ranges onto Saturday; the toolbar's tb_SunToSat item calls this.
		/// </summary>
		private void b_CopyWeekend_Click( object sender, EventArgs e )
		{
			ar_Saturday.Copy( ar_Sunday );
		}

		/// <summary>
		/// Copies Monday's ranges onto Tuesday through Friday; the toolbar's tb_CopyToWeek item
		/// calls this.
		/// </summary>
		private void b_CopyToWeekdays_Click( object sender, EventArgs e )
		{
			ar_Tuesday.Copy( ar_Monday );
			ar_Wednesday.Copy( ar_Monday );
			ar_Thursday.Copy( ar_Monday );
			ar_Friday.Copy( ar_Monday );
		}

		/// <summary>
		/// Each per-day copy button copies its day onto the next day. Saturday's button wraps
		/// around to Sunday.
		/// </summary>
		private void b_CopySun_Click(object sender, System.EventArgs e)
		{
			ar_Monday.Copy( ar_Sunday );
		}
		private void b_CopyMon_Click(object sender, System.EventArgs e)
		{
			ar_Tuesday.Copy( ar_Monday );
		}
		private void b_CopyTue_Click(object sender, System.EventArgs e)
		{
			ar_Wednesday.Copy( ar_Tuesday );
		}
		private void b_CopyWed_Click(object sender, System.EventArgs e)
		{
			ar_Thursday.Copy( ar_Wednesday );
		}
		private void b_CopyThur_Click(object sender, System.EventArgs e)
		{
			ar_Friday.Copy( ar_Thursday );
		}
		private void b_CopyFri_Click(object sender, System.EventArgs e)
		{
			ar_Saturday.Copy( ar_Friday );
		}
		private void b_CopySat_Click(object sender, System.EventArgs e)
		{
			ar_Sunday.Copy( ar_Saturday );
		}

		/// <summary>
		/// With true, Setup resets every control before loading a week. With false, the toolbar's
		/// clear item calls ClearAll on each control.
		/// </summary>
		private void ClearAll( bool inReset )
		{
			if( inReset )
			{
				ar_Sunday.Reset();
				ar_Monday.Reset();
				ar_Tuesday.Reset();
				ar_Wednesday.Reset();
				ar_Thursday.Reset();
				ar_Friday.Reset();
				ar_Saturday.Reset();
			}
			else
			{
				ar_Sunday.ClearAll();
				ar_Monday.ClearAll();
				ar_Tuesday.ClearAll();
				ar_Wednesday.ClearAll();
				ar_Thursday.ClearAll();
				ar_Friday.ClearAll();
				ar_Saturday.ClearAll();
			}
		}

		private void b_ClearAll_Click( object sender, System.EventArgs e )
		{
			ClearAll( false );
		}

		/// <summary>
		/// Saves and closes the dialog. The Cancel button closes it through its DialogResult
		/// without saving.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			Save();
			Close();
		}

		/// <summary>
		/// True as soon as any one day control reports a change. The toolbar checks it before
		/// switching to another week.
		/// </summary>
		public bool Changed
		{
			get
			{
				if( ar_Sunday.Changed )
					return true;

				if( ar_Monday.Changed )
					return true;

				if( ar_Tuesday.Changed )
					return true;

				if( ar_Wednesday.Changed )
					return true;

				if( ar_Thursday.Changed )
					return true;

				if( ar_Friday.Changed )
					return true;

				if( ar_Saturday.Changed )
					return true;

				return false;
			}
		}

		private void toolBar1_ButtonClick( object sender, ToolStripItemClickedEventArgs e )
		{
			if( e.ClickedItem == tb_SunToSat )
				b_CopyWeekend_Click(null,null);	// concocted sender & event for this implementation
			else if( e.ClickedItem == tb_CopyToWeek )
				b_CopyToWeekdays_Click(null,null);	// concocted sender & event for this implementation
			else if( e.ClickedItem == tb_ClearAll )
				b_ClearAll_Click(null,null);	// concocted sender & event for this implementation
			else if( e.ClickedItem == tb_ChangeDate )
			{
				// Yes saves the current week and No discards the edits. Cancel stops the date
				// change and leaves everything as it was.
				if( Changed )
				{
					DialogResult dr = MessageBox.Show( this, "Would you like to save changes for " + mStartDate.ToShortDateString() + " before changing the date?",
						"Save?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
					if( dr == DialogResult.Cancel )
						return;
					else if( dr == DialogResult.Yes )
						Save();
				}
				// If this picker is cancelled, the current week stays loaded, even if the user has
				// just saved it.
				GetOneDate god = new GetOneDate(   "Select a date in the week you want to edit:", mStartDate );
				if( god.ShowDialog( this ) == DialogResult.Cancel )
					return;
				// The chosen date can be any day; Setup moves it back to its own Sunday.
				Setup( god.Date );
			}
		}

		/// <summary>
		/// Each per-day clear button calls ClearAll on that day's control only.
		/// </summary>
		private void b_ClearSun_Click(object sender, EventArgs e)
		{
			ar_Sunday.ClearAll();
		}
		private void b_ClearMon_Click(object sender, EventArgs e)
		{
			ar_Monday.ClearAll();
		}
		private void b_ClearTue_Click(object sender, EventArgs e)
		{
			ar_Tuesday.ClearAll();
		}
		private void b_ClearWed_Click(object sender, EventArgs e)
		{
			ar_Wednesday.ClearAll();
		}
		private void b_ClearThu_Click(object sender, EventArgs e)
		{
			ar_Thursday.ClearAll();
		}
		private void b_ClearFri_Click(object sender, EventArgs e)
		{
			ar_Friday.ClearAll();
		}
		private void b_ClearSat_Click(object sender, EventArgs e)
		{
			ar_Saturday.ClearAll();
		}
	}
}
