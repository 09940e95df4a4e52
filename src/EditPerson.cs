/*
 * Presents a tabbed dialog for creating or editing one person record, backed by SQL through
 * ConnMgr, Query and NonQuery. A constructor runs SetupUI and then, on a worker task, either
 * LoadData or PrepareForNew. LoadData starts parallel Load* queries whose Set* counterparts are
 * marshalled onto the UI thread through the Complete overloads. Edits raise a shared dirty flag.
 * DoSave validates, may check for duplicates with Verify, which widens names through a cached
 * OpenAI chat lookup, then writes the general row first so the new key exists for every later
 * save. On a new record, keystrokes starting with '%' are captured as card-scanner input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Forge.OpenAI;
using Forge.OpenAI.Models.ChatCompletions;
using HQ.School;
using static HQ.Tests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace HQ
{
	/// <summary>
	/// The EditPerson form is used to create or edit an employee record.
	/// It has seven tabs: General, Badges, Licenses, Addresses, Phones,
	/// Emails, and History.
	/// </summary>
	/// 
	public class EditPerson : Form
	{

		/// <summary>
		/// Connection used by every query, save and child dialog; set in SetupUI before any load
		/// task starts.
		/// </summary>
		private ConnMgr mConnMgr;
		/// <summary>
		/// Key of the record being edited; null while the person is new. SaveGeneral sets it on
		/// insert, and choosing a match in Verify also sets it. Its null state decides insert
		/// versus update, enables scanner capture, and makes the panel saves skip.
		/// </summary>
		private PrimaryKey mEmployeeKey;
		/// <summary>
		/// License type joined in Verify to show each match's license number; only the constructor
		/// that takes a license key sets it.
		/// </summary>
		private PrimaryKey mLicenseTypeKey;
		/// <summary>
		/// Compared as an integer in DoSave: values below 600 get the duplicate, gender and race
		/// checks, and values of 300 or below also need an SSN and place of birth.
		/// </summary>
		private Employee.EClassification mClassification;
		private Employee.EStatus mStatus;
		/// <summary>
		/// Stored PIN and its hashed flag, kept only when SetGeneral finds a protected PIN, so
		/// PasswordForDB can write the stored value back unchanged.
		/// </summary>
		private string mDBPassword;
		private bool mDBHashed;
		/// <summary>
		/// True when the text in t_Password must be hashed on save. It is set for a loaded badging
		/// person with an unprotected PIN, and after the user unlocks a protected one.
		/// </summary>
		private bool mResetPassword;
		/// <summary>
		/// Current PTSC: a placeholder for a new badging person, the record's own after SetGeneral,
		/// or one assigned or renewed by DoAssignPTSC.
		/// </summary>
		private PTSC mPTSC;
		/// <summary>
		/// Classes picked in the enroll dialog; DoSave applies them and then clears the list so a
		/// second save does not enroll again.
		/// </summary>
		private List<PKListItem> mClasses;
		private string mClassComments;
		/// <summary>
		/// Set by any edit handler or photo change. SaveGeneral writes nothing while it is false,
		/// and LoadData clears it after populating the controls.
		/// </summary>
		private bool mDirty;
		/// <summary>
		/// Photo object for an existing key, from PhotoCache. It is null for a new person, in which
		/// case camera bytes wait in mPhotoData until SavePhoto.
		/// </summary>
		private Photo mPhoto;
		private byte[] mPhotoData;
		/// <summary>
		/// True between a '%' key and the scan timer tick; while set, keystrokes go into mScanData
		/// instead of reaching the controls.
		/// </summary>
		private bool mScanning;
		/// <summary>
		/// Scanner buffer; null outside a scan and after ProcessScanData consumes it.
		/// </summary>
		private System.Text.StringBuilder mScanData;
		private Button b_Save;
		private Button b_Cancel;
		private TabControl tabControl1;
		private TabPage tp_General;
		private TabPage tp_History;
		private TabPage tp_Badges;
		private Button b_BadgeEdit;
		private ListView lv_Badges;
		private ColumnHeader ch_BadgeNum;
		private ColumnHeader ch_Client;
		private ColumnHeader ch_BadgeExp;
		private ColumnHeader ch_Status;
		private Button b_AllTests;
		private Button b_SetPhoto;
		private PictureBox pb_Photo;
		private DateTimePicker dt_DOB;
		private Label label5;
		private TextBox t_SSN;
		private Label label4;
		private TextBox t_MName;
		private TextBox t_FName;
		private TextBox t_LName;
		private Label label3;
		private Label label2;
		private Label label1;
		private Button b_AddComment;
		private ListView lv_History;
		private ColumnHeader ch_Event;
		private ColumnHeader ch_Comment;
		private ColumnHeader ch_HistoryDate;
		private ColumnHeader ch_User;
		private Label label7;
		private ComboBox cb_Division;
		private Label label8;
		private ComboBox cb_Race;
		private OpenFileDialog choosePicture;
		private Label label9;
		private ComboBox cb_Gender;
		private TabPage tp_Licenses;
		private Button b_AddLicense;
		private Panel p_Licenses;
		private Label label6;
		private TextBox t_Comments;
		private Button b_Verify;
		private Label label10;
		private TextBox t_Password;
		private Button b_Camera;
		private TextBox t_Suffix;
		private Label label11;
		private TabPage tp_Address;
		private Panel p_Addresses;
		private Button b_AddAddress;
		private TabPage tp_PhoneNum;
		private Panel p_PhoneNums;
		private Button b_AddPhone;
		private Button b_ScanID;
		private Button b_Enroll;
		private Button b_AssignPTSC;
		private TextBox t_PTSC;
		private Label label12;
		private Label l_PTSCExp;
		private TextBox t_POB;
		private Label label13;
		private Button b_Aliases;
		private Label l_Age;
		private ColumnHeader ch_BadgeType;
		private TabPage tp_Emails;
		private Button b_AddEmail;
		private Panel p_Emails;
		private Button b_UnlockPwd;
		private CheckBox c_UseAltNames;
		private System.ComponentModel.Container components;

		/// <summary>
		/// One cached alternate-spelling lookup: the name as asked and the list GetAltNames
		/// produced for it.
		/// </summary>
		private class NameCacheEntry
		{
			public string Name{ get; set; }
			public List<string> AltNames{ get; set; }
		}

		/// <summary>
		/// Shared by every form instance for the life of the process. Entries are only appended,
		/// and lookups compare names ignoring case.
		/// </summary>
		private static List<NameCacheEntry> sNameCache = new List<NameCacheEntry>();

		/// <summary>
		/// The constructor synchronously calls SetupUI and then asynchronously
		/// either loads existing data for editing (if an employee key is given),
		/// or prepares for a new person.
		/// </summary>
		/// 
		public EditPerson( ConnMgr inConnMgr, PrimaryKey inEmployeeKey )
		{
			// SetupUI must run first so the controls exist and the change handlers are wired
			// before any load writes to them.
			SetupUI( inConnMgr );

			mEmployeeKey = inEmployeeKey;
			// Loading runs on a pool thread, and each Set* step is marshalled back through
			// Complete, so the constructor returns before any data arrives.
			if (mEmployeeKey != null)
				Task.Run( async () => 
				{ 
					await LoadData( );
				} );
			else
				Task.Run( async () => 
				{ 
					await PrepareForNew( Employee.EClassification.eBadgingPerson, Employee.EStatus.eActive );
				} );
		}

		/// <summary>
		/// This constructor is used when adding a new person and a license
		/// is being entered.  It is expected that this person is not already
		/// in the database.
		/// </summary>
		/// 
		public EditPerson( ConnMgr inConnMgr, string inFirstName, string inLastName, PrimaryKey inLicenseKey )
		{
			SetupUI( inConnMgr );
			// Remembered so that Verify can show this license type's number for each possible
			// match.
			mLicenseTypeKey = inLicenseKey;
			t_FName.Text = inFirstName;
			// Prefilled names are tinted; LoadData resets both boxes to white if an existing
			// person is loaded later.
			t_FName.BackColor = Color.LightYellow;
			t_LName.Text = inLastName;
			t_LName.BackColor = Color.LightYellow;

			if (mEmployeeKey != null)
				Task.Run( async () => 
				{ 
					await LoadData( );
				} );
			else
				Task.Run( async () => 
				{ 
					await PrepareForNew( Employee.EClassification.eBadgingPerson, Employee.EStatus.eActive );
				} );
		}

		/// <summary>
		/// This constructor is used to enter the basic information for a new
		/// person of the given classification and status.
		/// </summary>
		/// 
		public EditPerson( ConnMgr inConnMgr, Employee.EClassification inClassification, Employee.EStatus inStatus )
		{
			SetupUI( inConnMgr );
			// Preparation runs in the background, while the applicant title below is set at once
			// on the constructor's thread.
			Task.Run( async () => 
			{ 
				await PrepareForNew( inClassification, inStatus );
			} );
			if (inClassification == Employee.EClassification.eApplicant)
			{
				Text = "Quick Add Applicant";
			}
		}

		/// <summary>
		/// Computes whole years from dt_DOB to today: the year difference, minus one if this year's
		/// birthday has not arrived. For a person born on the 15th of a month, checked on the 14th
		/// of that month with a year difference of 24, the months tie and the day is earlier,
		/// giving 23. Ages under 18 are shown in red.
		/// </summary>
		private void CalcAge()
		{
			int age = DateTime.Now.Year - dt_DOB.Value.Year;
			if (DateTime.Now.Month < dt_DOB.Value.Month || 
				(DateTime.Now.Month == dt_DOB.Value.Month && DateTime.Now.Day < dt_DOB.Value.Day))
				age--;
			l_Age.Text = string.Format( "{0}", age );
			l_Age.ForeColor = age < 18 ? Color.Red : Color.Black;
		}

		/// <summary>
		/// Initial setup is common across the three constructors, thus pulled
		/// into this separate method.
		/// </summary>
		/// 
		protected void SetupUI( ConnMgr inConnMgr )
		{
			// Creates the designer controls; every step below attaches to them.
			InitializeComponent( );

			// The history list sorts column 0 by date, with the reversed sorter putting the newest
			// first, and column 1 as text. The badge list sorts column 0 as text and column 3 by
			// date.
			DateSorter dateSorter = new DateSorter( 0 );
			dateSorter.Reverse = true;
			new MultiSorter( lv_History, (int)0, dateSorter, (int)1, new StringSorter( true ) );
			new MultiSorter( lv_Badges, (int)0, new StringSorter( true ), (int)3, new DateSorter(3) );

			mConnMgr = inConnMgr;

			// Input filters attach to the SSN and name boxes and shape entry as it is typed.
			new SSNFilter( t_SSN );
			new NameFilter( t_FName );
			new NameFilter( t_MName );
			new NameFilter( t_LName );
			new NameFilter( t_Suffix, true, false );

			// Every editable general field marks the form dirty, and only a dirty form lets
			// SaveGeneral write.
			t_Comments.TextChanged += SetDirtyFlag;
			t_SSN.TextChanged += SetDirtyFlag;
			t_MName.TextChanged += SetDirtyFlag;
			t_FName.TextChanged += SetDirtyFlag;
			t_LName.TextChanged += SetDirtyFlag;
			t_Suffix.TextChanged += SetDirtyFlag;
			t_Password.TextChanged += SetDirtyFlag;
			t_POB.TextChanged += SetDirtyFlag;
			cb_Gender.SelectedIndexChanged += SetDirtyFlag;
			cb_Division.SelectedIndexChanged += SetDirtyFlag;
			cb_Race.SelectedIndexChanged += SetDirtyFlag;
			dt_DOB.ValueChanged += SetDirtyFlag;

			// Watch for scan data
			KeyPress += InterceptKeyPress;
			// The same handler is added to the form and to each focusable control, so scanner
			// keystrokes are caught whichever control has focus.
			t_SSN.KeyPress += InterceptKeyPress;
			t_MName.KeyPress += InterceptKeyPress;
			t_FName.KeyPress += InterceptKeyPress;
			t_LName.KeyPress += InterceptKeyPress;
			t_Suffix.KeyPress += InterceptKeyPress;
			t_Password.KeyPress += InterceptKeyPress;
			cb_Gender.KeyPress += InterceptKeyPress;
			cb_Division.KeyPress += InterceptKeyPress;
			cb_Race.KeyPress += InterceptKeyPress;
			dt_DOB.KeyPress += InterceptKeyPress;
			b_Save.KeyPress += InterceptKeyPress;
			b_Verify.KeyPress += InterceptKeyPress;

		}

		/// <summary>
		/// Captures card-scanner input typed as keystrokes, but only for a new, unsaved person. A
		/// '%' starts capture and a single 500 ms timer. Until that timer fires, each character
		/// except a carriage return is appended and every key is swallowed. The timer is not
		/// restarted on each key, so a whole swipe must arrive within that half second.
		/// </summary>
		private void InterceptKeyPress( object sender, KeyPressEventArgs e )
		{
			if (mEmployeeKey != null)
				return;

			if (mScanning)
			{
				// Carriage returns are left out of the buffer but are still swallowed.
				if (e.KeyChar != '\r')
					mScanData.Append( e.KeyChar );
				e.Handled = true;
			}
			else if (e.KeyChar != '\r')
			{
				// Outside a scan, ordinary keys pass through untouched; only '%' begins a capture.
				if (e.KeyChar == '%')
				{
					mScanTimer = new System.Windows.Forms.Timer( );
					mScanTimer.Tick += MScanTimer_Tick;
					mScanTimer.Interval = 500;
					mScanTimer.Start( );
					mScanData = new System.Text.StringBuilder( );
					mScanData.Append( e.KeyChar );
					mScanning = true;
					e.Handled = true;
				}
			}
		}

		private System.Windows.Forms.Timer mScanTimer;

		/// <summary>
		/// Ends the capture window, discards the timer and hands the buffer to ProcessScanData.
		/// </summary>
		private void MScanTimer_Tick( object sender, EventArgs e )
		{
			mScanTimer.Stop( );
			mScanTimer = null;
			mScanning = false;
			if (mScanData != null)
			{
				ProcessScanData( );
			}
		}

		/// <summary>
		/// Consumes the buffer. It calls ProcessTXDL only when the first field begins with '%' and
		/// the second field reads TX; any other data is dropped without a message.
		/// </summary>
		private void ProcessScanData( )
		{
			string scanData = mScanData.ToString( );
			// Cleared before parsing so a later tick cannot process the same data twice.
			mScanData = null;

			int pos = 0;
			string topLine = VerifyDL.ExtractField( scanData, ref pos, 1 );

			if ((topLine[0] == '%') && (string.Compare( VerifyDL.ExtractField( scanData, ref pos, 2 ), "TX" ) == 0))
			{
				ProcessTXDL( scanData );
			}
		}

		/// <summary>
		/// Fills the names, gender, DOB, a home address and one license from the array returned by
		/// VerifyDL.ParseScanData. Fixed indexes are used: 0 last, 1 first and 2 middle name; 3 to
		/// 6 street, city, state and zip; 7 license number; 8 expiration; 10 birth date; 11 sex.
		/// Any parse or date error is caught and shown in a message box, and fields already set
		/// stay as they are.
		/// </summary>
		private void ProcessTXDL( string inScanData )
		{
			try
			{
				// A null result means the scan was not understood, and nothing is changed.
				string[] street1Term = VerifyDL.ParseScanData( inScanData );

				if (street1Term == null)
				{
					return;
				}

				t_FName.Text = NameFilter.Format( street1Term[1], false );
				t_MName.Text = NameFilter.Format( street1Term[2], false );
				t_LName.Text = NameFilter.Format( street1Term[0], false );

				if (street1Term[11] != null)
				{
					// Only the first character counts: F or 2 selects index 1, and anything else
					// selects index 0.
					switch (street1Term[11][0])
					{
						case 'F':
						case '2':
						{
							cb_Gender.SelectedIndex = 1;
							break;
						}
						case 'M':
						case '1':
						default:
						{
							cb_Gender.SelectedIndex = 0;
							break;
						}
					}
				}

				string issueDOB = street1Term[10];
				if (issueDOB != null)
				{
					// The birth date is read as eight digits: a four-digit year, then a two-digit
					// month and a two-digit day.
					int year = int.Parse( issueDOB.Substring( 0, 4 ) );
					int month = int.Parse( issueDOB.Substring( 4, 2 ) );
					int day = int.Parse( issueDOB.Substring( 6, 2 ) );
					DateTime dt = new DateTime( year, month, day );
					dt_DOB.Value = dt;
				}

				// The scanned home address replaces any existing addresses instead of being added
				// to them.
				p_Addresses.Controls.Clear( );
				if (street1Term[3] != null)
				{
					AddressListControl listItem = new AddressListControl( mConnMgr, POI.EStyle.eEmployeeAddr );
					PanelHelper.InsertNewControl( listItem, p_Addresses, true, false );
					listItem.Descr = "Home";
					listItem.Address = street1Term[3];
					listItem.City = street1Term[4];
					listItem.State = street1Term[5];
					listItem.Zip = street1Term[6];
				}

				// Add the license
				PrimaryKey licenseType = new PrimaryKey( 1, PrimaryKey.EOwner.eUnknown );// Driver's license
				issueDOB = street1Term[7];
				if (issueDOB != null)
				{
					if ((issueDOB.Length == 0) || (issueDOB.CompareTo( "I" ) == 0))
					{
						licenseType = new PrimaryKey( 46, PrimaryKey.EOwner.eUnknown );
					}
					// Previous license rows are replaced as well.
					p_Licenses.Controls.Clear( );
					LicenseListControl listItem = new LicenseListControl( mConnMgr, true );
					PanelHelper.InsertNewControl( listItem, p_Licenses, true, true );
					listItem.LicenseType = licenseType;
					listItem.Num1 = street1Term[7];
					issueDOB = street1Term[8];
					// Expiration is a two-digit year, offset by 2000, followed by a two-digit
					// month. The day comes from the birth date set above, so a day that the month
					// lacks throws and reaches the catch.
					int year = int.Parse( issueDOB.Substring( 0, 2 ) );
					year += 2000;
					int month = int.Parse( issueDOB.Substring( 2, 2 ) );
					listItem.Exp = new DateTime( year, month, dt_DOB.Value.Day );
				}
			}
			catch (Exception error)
			{
				MessageBox.Show( this, "An error occurred while scanning the ID.\n\n" + error.Message, "Error" );
			}
		}

		///////////////////////////////////////////////////////////////////////
		//
		// Public Interface
		//
		///////////////////////////////////////////////////////////////////////

		/// <summary>
		/// The EmployeeKey is used to determine if a new employee was entered
		/// once the form closes with an OK result.  It will be null if no
		/// new enty is done.
		/// </summary>
		/// 
		public PrimaryKey EmployeeKey
		{
			get
			{
				return mEmployeeKey;
			}
		}

		/// <summary>
		/// The LastName/FirstName properties are used to return the name
		/// being added if a new entry is done, for example when the person
		/// was added based on a license.
		/// </summary>
		/// 
		public string LastName
		{
			get
			{
				return t_LName.Text;
			}
		}

		public string FirstName
		{
			get
			{
				return t_FName.Text;
			}
		}

		/// <summary>
		/// Current PTSC, exposed so the caller can read it after the dialog closes.
		/// </summary>
		public PTSC PTSC
		{
			get
			{
				return mPTSC;
			}
		}

		///////////////////////////////////////////////////////////////////////
		//
		// Private Methods
		//
		///////////////////////////////////////////////////////////////////////

		protected bool Dirty
		{
			get
			{	
				return mDirty;
			}
			set{
				mDirty = value;
			}
		}

		protected void SetDirtyFlag( object sender, EventArgs e )
		{
			mDirty = true;
		}

		/// <summary>
		/// Returns the number of the inIndex-th phone control, counting only PhoneNumListControl
		/// children, so index 1 returns the second such control. Returns an empty string when the
		/// panel is empty or the index runs past the end.
		/// </summary>
		public string PhoneNumber( int inIndex )
		{
			if (p_PhoneNums.Controls.Count == 0)
				return "";
			foreach (var arg in p_PhoneNums.Controls)
			{
				var item = arg as PhoneNumListControl;
				if (item != null)
				{
					if (inIndex == 0)
						return (item).Number;
					inIndex--;
				}
			}
			return "";
		}

		/// <summary>
		/// Walks the email panel in the same way as PhoneNumber and returns the Address of the
		/// inIndex-th EmailListControl, or an empty string.
		/// </summary>
		public string EmailAddr( int inIndex )
		{
			if (p_Emails.Controls.Count == 0)
				return "";
			foreach (var arg in p_Emails.Controls)
			{
				var item = arg as EmailListControl;
				if (item != null)
				{
					if (inIndex == 0)
						return (item).Address;
					inIndex--;
				}
			}
			return "";
		}

		/// <summary>
		/// This does all the simple preparation for a new person.  It is called
		/// as a result of one of the constructors.  The general form is to load
		/// static menus of items (like race and division) and then to clear all
		/// fields and lists.  The actual loading of any data is done using
		/// separate methods in the LoadData routine.
		/// </summary>
		/// 
		protected async Task PrepareForNew( Employee.EClassification inClassification, Employee.EStatus inStatus )
		{
			// Classification and status are only stored here; SaveGeneral writes them on insert.
			mClassification = inClassification;
			mStatus = inStatus;
			// Both menu queries start now and are awaited at the end, so the control setup below
			// overlaps them.
			Task divTask = LoadDivisionMenu( );
			Task raceTask = LoadRaceMenu( true );

			//
			// Disable all editing features
			//
			lv_History.Enabled = false;
			// History, badges and tests need a saved key, so their controls stay disabled for a
			// new person.
			lv_Badges.Enabled = false;
			b_BadgeEdit.Enabled = false;
			b_AddComment.Enabled = false;
			b_AllTests.Enabled = false;
			// Alternate-name matching is offered unless the server value UseAltNames_Verify says
			// otherwise; it defaults to True.
			c_UseAltNames.Enabled = bool.Parse( mConnMgr.GetServerValue( "UseAltNames_Verify", true.ToString( ) ) );

			//
			// Initialize simple fields
			//
			cb_Gender.SelectedIndex = 0;
			if (inClassification == Employee.EClassification.eBadgingPerson)
			{
				// A badging person gets a placeholder PTSC up front. DoSave attaches it to the new
				// key, and Cancel releases it.
				mPTSC = PTSC.CreatePlaceholder( mConnMgr );
				ShowPTSC( );
			}

			await divTask;
			await raceTask;
		}

		/// <summary>
		/// Leaves the picker unchecked unless the row has a DOB that casts to DateTime; a failed
		/// cast is swallowed.
		/// </summary>
		protected void SetDOB( DataRow row )
		{
			dt_DOB.Checked = false;
			if (row.IsNull("DOB") == false)
			{
				try
				{
					dt_DOB.Value = (DateTime) row[ "DOB" ];
					dt_DOB.Checked = true;
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Selects the first menu item whose text starts with Male for M or with Female for F. Any
		/// other stored character leaves the current selection alone.
		/// </summary>
		protected void SetGender( DataRow row )
		{
			char gender = Query.ExtractChar( row, "Gender" );
			foreach (string item in cb_Gender.Items)
			{
				bool found = false;
				if (found == false)
					found = (gender == 'M') && item.StartsWith( "Male" );
				if (found == false)
					found = (gender == 'F') && item.StartsWith( "Female" );
				if (found)
				{
					cb_Gender.SelectedItem = item;
					break;
				}
			}
		}

		/// <summary>
		/// Runs a row setter on the UI thread. Load methods finish on pool threads, so when
		/// InvokeRequired is true the action is wrapped in a delegate and run synchronously through
		/// Invoke.
		/// </summary>
		protected void Complete( Action<DataRow> inAction, DataRow row )
		{
			//
			// We run async, so this might not be done on the forms thread of execution.
			// If not, use invoke which is thread safe.
			//
			if (InvokeRequired)
			{
				SetWithRowDelegate d = new SetWithRowDelegate( inAction );
				object[] args = { row };
				Invoke( d, args );
			}
			else
			{
				inAction.Invoke( row );
			}
		}

		/// <summary>
		/// Marshals table setters in the same way, except that an empty table skips the setter
		/// entirely. A setter's side effects, such as enabling an Add button, therefore happen only
		/// when at least one row came back.
		/// </summary>
		protected void Complete( Action<DataTable> inAction, DataTable dt )
		{
			//
			// We run async, so this might not be done on the forms thread of execution.
			// If not, use invoke which is thread safe.
			//
			if (dt.Rows.Count == 0)
				return;
			if (InvokeRequired)
			{
				SetWithDTDelegate d = new SetWithDTDelegate( inAction );
				object[] args = { dt };
				Invoke( d, args );
			}
			else
			{
				inAction.Invoke( dt );
			}
		}

		/// <summary>
		/// Marshals setters that take any enumerable, without an emptiness check.
		/// </summary>
		protected void Complete( Action<IEnumerable> inAction, IEnumerable items )
		{
			//
			// We run async, so this might not be done on the forms thread of execution.
			// If not, use invoke which is thread safe.
			//
			if (InvokeRequired)
			{
				SetWithListDelegate d = new SetWithListDelegate( inAction );
				object[] args = { items };
				Invoke( d, args );
			}
			else
			{
				inAction.Invoke( items );
			}
		}

		/// <summary>
		/// Load the basic employee information.
		/// </summary>
		/// 
		protected async Task LoadGeneral( )
		{
			// The menus load in parallel with the employee query. They are awaited before
			// SetGeneral so that the division and race selections can find their items.
			Task divTask = LoadDivisionMenu( );
			Task raceTask = LoadRaceMenu( false );

			// The LEFT JOIN keeps the employee even without a PTSC row, leaving the PTSC columns
			// null.
			String queryString =
				 "SELECT employees.*, testcodes.Code AS PTSC, testcodes.Exp AS PTSCExp, testcodes.PK_Index AS PTSCKey "
				+ "FROM employees "
				+ "LEFT JOIN testcodes ON testcodes.FK_Employees=employees.PK_Index "
				+ "WHERE employees."
				+ PrimaryKey.WhereClause;
			Query query = new Query( mConnMgr, queryString, "race", false );

			// Binds the parameters that PrimaryKey.WhereClause expects from the current key.
			mEmployeeKey.AddWhereParms( query );
			DataTable dt = await query.RunAsync( );
			query.Close( );

			// With no matching row there is nothing to show, and this method returns without
			// awaiting the menu tasks.
			if (dt.Rows.Count == 0)
				return;

			await divTask;
			await raceTask;

			DataRow row = dt.Rows[0];
			Complete( SetGeneral, row );
		}

		/// <summary>
		/// Copies one employee row into the controls on the UI thread. Null columns become empty
		/// text, so values from a previously shown person do not linger after Verify switches
		/// records.
		/// </summary>
		protected void SetGeneral( DataRow row )
		{
			SetDOB( row );
			SetGender( row );
			mClassification = (Employee.EClassification)(int)Query.ExtractForEnum( row, "Classification" );
			mStatus = (Employee.EStatus)(int)Query.ExtractForEnum( row, "Status" );

			if (row.IsNull("Comments") == false)
				t_Comments.Text = row[ "Comments" ] as string;
			else
				t_Comments.Text = "";

			if (row.IsNull("SSN") == false)
				t_SSN.Text = SSNFilter.Format( row[ "SSN" ] as string );
			else
				t_SSN.Text = "";

			if (row.IsNull("MiddleName") == false)
				t_MName.Text = row[ "MiddleName" ] as string;
			else
				t_MName.Text = "";

			if (row.IsNull("FirstName") == false)
				t_FName.Text = row[ "FirstName" ] as string;
			else
				t_FName.Text = "";

			if (row.IsNull("LastName") == false)
				t_LName.Text = row[ "LastName" ] as string;
			else
				t_LName.Text = "";

			if (row.IsNull("Suffix") == false)
				t_Suffix.Text = row[ "Suffix" ] as string;
			else
				t_Suffix.Text = "";

			if (row.IsNull("POB") == false)
				t_POB.Text = row[ "POB" ] as string;
			else
				t_POB.Text = "";

			// An empty or unhashed PIN is shown as text, and for a badging person mResetPassword
			// makes the next save hash it. A protected PIN is kept aside, the box is locked and
			// shows <locked>, and the unlock button appears.
			if (row.IsNull("PIN") == false)
			{
				string pwd = row["PIN"] as string;
				bool hashed = Query.ExtractBool( row, "Hashed", false );

				if (!IsPasswordProtected( pwd, hashed ))
				{
					t_Password.Text = pwd;
					Employee.EClassification classification = (Employee.EClassification) (int)(long)row["Classification"];
					mResetPassword = (classification == Employee.EClassification.eBadgingPerson);
				}
				else
				{
					mResetPassword = false;
					mDBPassword = pwd;
					mDBHashed = hashed;
					t_Password.Enabled = false;
					t_Password.Text = "<locked>";
					b_UnlockPwd.Visible = true;
				}
			}

			// A placeholder made by PrepareForNew is cancelled before the record's own PTSC
			// replaces it.
			if (row.IsNull("PTSC") == false)
			{
				if ((mPTSC != null) && mPTSC.Placeholder)
				{
					mPTSC.Cancel( mConnMgr );
				}
				mPTSC = null;
				DateTime? exp = row.IsNull("PTSCExp") ? (DateTime?)null : (DateTime)row["PTSCExp"];
				mPTSC = new PTSC( mEmployeeKey, new PrimaryKey( row, "PTSCKey" ), row[ "PTSC" ] as string, exp );
			}
			ShowPTSC( );

			// Selects the division whose key matches; if none matches, the current selection is
			// left as it was.
			if (row.IsNull("FK_Divisions") == false)
			{
				long key = Query.ExtractForEnum( row, "FK_Divisions" );
				foreach (PKListItem item in cb_Division.Items)
				{
					if (item.Key == key)
					{
						cb_Division.SelectedItem = item;
						break;
					}
				}
			}

			if (row.IsNull("Race") == false)
			{
				// Race is matched the same way; a deprecated race is only in the menu if
				// LoadRaceMenu included it.
				long raceKey = Convert.ToInt64(row[ "Race" ]);
				foreach (PKListItem item in cb_Race.Items)
				{
					if (item.Key == raceKey)
					{
						cb_Race.SelectedItem = item;
						break;
					}
				}
			}
		}

		protected async Task LoadPhoto( )
		{
			// PhotoCache returns the photo object, and the callback refreshes the picture box
			// whenever an image arrives, tolerating a null photo.
			mPhoto = await PhotoCache.Photo( mEmployeeKey, ( newPhoto ) =>
												{
													newPhoto?.Update( pb_Photo );
												} );
		}

		protected async Task LoadHistory( )
		{
			// Newest entries come first, and the LEFT JOIN keeps entries with no user, which are
			// shown with an empty name.
			string queryString = "SELECT history.PK_Index, history.Date, history.Descr, history.Comment, users.FullName FROM history "
				+ "LEFT JOIN users ON history.FK_Users=users.PK_Index WHERE history.FK_Employees=@FK_Employees ORDER BY Date DESC";
			Query query = new Query( mConnMgr, queryString, "history", false );
			query.AddInputParameter( "@FK_Employees", mEmployeeKey );
			DataTable dt = await query.RunAsync( );
			query.Close( );
			Complete( SetHistory, dt );
		}

		protected void SetHistory( DataTable dt )
		{
			// Rebuilds the list inside BeginUpdate/EndUpdate to avoid a redraw per row, then
			// enables it, since PrepareForNew may have disabled it.
			lv_History.BeginUpdate( );
			lv_History.Items.Clear( );
			foreach (DataRow row in dt.Rows)
			{
				string user = row["FullName"] as string;
				if ( user == null )
					user = "";
				DateTime date = (DateTime) row[ "Date" ];
				string[] terms = { date.ToShortDateString( ), row[ "Descr" ] as string, row[ "Comment" ] as string, user };
				PKListItem item = new PKListItem( row, terms );
				lv_History.Items.Add( item );
			}
			lv_History.EndUpdate( );
			lv_History.Enabled = true;
		}

		protected async Task LoadBadges( )
		{
			string queryString = "SELECT badges.PK_Index, BadgeNum, Expiration, badges.Status, clients.Name as Client, badgetypes.Descr "
				+ "FROM badges LEFT JOIN clients ON badges.FK_Clients=clients.PK_Index "
				+ "LEFT JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index "
				+ "WHERE FK_Employees=@FK_Employees";
			Query query = new Query( mConnMgr, queryString, "race", false );
			mEmployeeKey.AddWhereParms( query, "@FK_Employees" );
			DataTable dt = await query.RunAsync( );
			query.Close( );
			Complete( SetBadges, dt );
		}

		/// <summary>
		/// Appends rows without clearing the list first. Null columns become empty text, and a null
		/// status becomes 0 before Badges.Status turns it into text.
		/// </summary>
		protected void SetBadges( DataTable dt )
		{
			foreach (DataRow row in dt.Rows)
			{
				string badgeNum = row.IsNull("BadgeNum") ? "" : row[ "BadgeNum" ] as string;
				string badgeType = row.IsNull("Descr") ? "" : row[ "Descr" ] as string;
				string client = row.IsNull("Client") ? "" : row[ "Client" ] as string;
				string exp = row.IsNull("Expiration") ? "" : ((DateTime) row[ "Expiration" ]).ToShortDateString( );
				string badgeStatus = Badges.Status( (Badges.EStatus) (row.IsNull("Status") ? 0 : (int)(long) row[ "Status" ] ) );
				string[] terms = { badgeNum, client, badgeType, exp, badgeStatus };
				PKListItem item = new PKListItem( row, terms );
				lv_Badges.Items.Add( item );
			}
		}

		/// <summary>
		/// Starts all eight loads at once and awaits each of them. Setting Dirty to false at the
		/// end matters, because filling the controls fires their change handlers, which would
		/// otherwise mark an untouched record as edited.
		/// </summary>
		protected async Task LoadData( )
		{
			// Verify is only for unsaved people, and name boxes tinted by the license constructor
			// return to white.
			b_Verify.Enabled = false;
			c_UseAltNames.Enabled = false;
			t_FName.BackColor = Color.White;
			t_LName.BackColor = Color.White;
			// Only the license panel is cleared before reloading; the address, phone and email
			// setters append to whatever their panels already hold.
			p_Licenses.Controls.Clear( );

			Task generalTask = LoadGeneral( );
			Task phototask = LoadPhoto( );
			Task addrtask = LoadAddresses( );
			Task phtask = LoadPhoneNumbers( );
			Task emailtask = LoadEmails( );
			Task lictask = LoadLicenses( );
			Task badgetask = LoadBadges( );
			Task histtask = LoadHistory( );

			await generalTask;
			await addrtask;
			await phtask;
			await emailtask;
			await lictask;
			await badgetask;
			await histtask;
			await phototask;
			Dirty = false;
		}

		/// <summary>
		/// Shows the code and expiration and labels the button Renew when a PTSC exists; otherwise
		/// it blanks both and labels the button Assign. It re-invokes itself on the UI thread when
		/// called from a load task.
		/// </summary>
		private void ShowPTSC( )
		{
			if (InvokeRequired)
			{
				ShowPTSCDelegate d = new ShowPTSCDelegate( ShowPTSC );
				Invoke( d, null );
			}
			else
			{
				if (mPTSC != null)
				{
					t_PTSC.Text = mPTSC.Code;
					l_PTSCExp.Text = mPTSC.Exp.HasValue ? mPTSC.Exp.Value.ToShortDateString( ) : "";
					b_AssignPTSC.Text = "Renew";
				}
				else
				{
					t_PTSC.Text = "";
					l_PTSCExp.Text = "";
					b_AssignPTSC.Text = "Assign";
				}
			}
		}

		private async Task LoadPhoneNumbers( )
		{
			// Callable comes from equipment reached through the number's serial number. The filter
			// keeps numbers with no linked serial number as well as those whose serial number is
			// not disposed.
			string query = "SELECT phonenums.*, Callable "
			               + "FROM phonenums LEFT JOIN eq_phones ON phonenums.Number=eq_phones.PhoneNumber "
			               + " LEFT JOIN serialnumbers ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index "
			               + " LEFT JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index "
			               + "WHERE FK_Employees=@FK_Employees AND (serialnumbers.Disposed IS NULL OR serialnumbers.Disposed=0)";
			Query queryObj = new Query( mConnMgr, query, "phonenums", false );
			queryObj.AddInputParameter( "@FK_Employees", mEmployeeKey );
			DataTable dt = await queryObj.RunAsync( );
			queryObj.Close( );
			Complete( SetPhoneNumbers, dt );
		}

		/// <summary>
		/// Builds every control first, then inserts them into the panel, and enables adding once
		/// numbers have loaded.
		/// </summary>
		private void SetPhoneNumbers( DataTable dt )
		{
			List<PhoneNumListControl> list = new List<PhoneNumListControl>();
			foreach (var row in dt.Rows)
			{
				PhoneNumListControl item = new PhoneNumListControl( (DataRow) row, mConnMgr );
				list.Add( item );
			}
			foreach (PhoneNumListControl item in list)
			{
				PanelHelper.InsertNewControl( item, p_PhoneNums, false, true );
			}
			b_AddPhone.Enabled = true;
		}

		private async Task LoadEmails( )
		{
			string queryString = "SELECT * FROM emails WHERE FK_Employees=@FK_Employees";
			Query queryObj = new Query( mConnMgr, queryString, "emails", false );
			queryObj.AddInputParameter( "@FK_Employees", mEmployeeKey );
			DataTable dt = await queryObj.RunAsync( );
			queryObj.Close( );
			Complete( SetEmails, dt );
		}

		/// <summary>
		/// Builds the email controls and then inserts them, in the same order as SetPhoneNumbers.
		/// </summary>
		private void SetEmails( DataTable dt )
		{
			List<EmailListControl> list = new List<EmailListControl>();
			foreach (var row in dt.Rows)
			{
				EmailListControl item = new EmailListControl( (DataRow) row, mConnMgr );
				list.Add( item );
			}
			foreach (EmailListControl item in list)
			{
				PanelHelper.InsertNewControl( item, p_Emails, false, true );
			}
			b_AddEmail.Enabled = true;
		}

		private async Task LoadAddresses( )
		{
			string queryString = "SELECT * FROM addresses WHERE FK_Employees=@FK_Employees";
			Query queryObj = new Query( mConnMgr, queryString, "addresses", false );
			queryObj.AddInputParameter( "@FK_Employees", mEmployeeKey );
			DataTable dt = await queryObj.RunAsync( );
			queryObj.Close( );
			Complete( SetAddresses, dt );
		}

		/// <summary>
		/// Builds the address controls and then inserts them, in the same order as SetPhoneNumbers.
		/// </summary>
		private void SetAddresses( DataTable dt )
		{
			List<AddressListControl> list = new List<AddressListControl>();
			foreach (var row in dt.Rows)
			{
				AddressListControl item = new AddressListControl( (DataRow) row, mConnMgr );
				list.Add( item );
			}
			foreach (AddressListControl item in list)
			{
				PanelHelper.InsertNewControl( item, p_Addresses, false, true );
			}
			b_AddAddress.Enabled = true;
		}

		/// <summary>
		/// Selected race key, read through GetRaceKey so that callers on pool threads read it on
		/// the UI thread.
		/// </summary>
		private PrimaryKey RaceKey
		{
			get
			{
				return GetRaceKey();
			}
		}

		private delegate PrimaryKey RaceKeyDelegate();
		private delegate void SetWithDTDelegate( DataTable dt );
		private delegate void SetWithListDelegate( IEnumerable items );
		private delegate void SetWithRowDelegate( DataRow row );
		private delegate void ShowPTSCDelegate();

		/// <summary>
		/// Invokes itself on the UI thread when needed, and returns null when nothing is selected.
		/// </summary>
		private PrimaryKey GetRaceKey( )
		{
			if (InvokeRequired)
			{
				RaceKeyDelegate d = new RaceKeyDelegate( GetRaceKey );
				PrimaryKey key = (PrimaryKey) Invoke( d, null );
				return key;
			}
			return cb_Race.SelectedItem == null ? null : (cb_Race.SelectedItem as PKListItem).Key;
		}

		/// <summary>
		/// The race menu is loaded with all not deprecated items, plus the
		/// deprecated item from the record we're viewing (if any).
		/// </summary>
		/// 
		protected async Task LoadRaceMenu( bool hasDefault = true )
		{
			// Lists non-deprecated races and, when hasDefault is true, also the currently selected
			// race even if it is deprecated. Passing false binds null to @PK_Index, and in SQL
			// null equals no key, so only non-deprecated rows return.
			String queryString = "SELECT PK_Index, Descr FROM race WHERE Deprecated=@Deprecated OR PK_Index=@PK_Index ORDER BY Descr";
			Query query = new Query( mConnMgr, queryString, "race", false );
			query.AddInputParameter( "@Deprecated", false );
			query.AddInputParameter( "@PK_Index", hasDefault ? RaceKey : null );
			DataTable dt = await query.RunAsync( );
			query.Close( );
			Complete( SetRaceMenu, dt );
		}

		protected void SetRaceMenu( DataTable dt )
		{
			// Replacing the items drops any current selection.
			cb_Race.Items.Clear( );
			foreach (DataRow row in dt.Rows)
			{
				PKListItem item = new PKListItem( row, row[ "Descr" ] as string );
				cb_Race.Items.Add( item );
			}
		}

		protected async Task LoadDivisionMenu( )
		{
			String queryString = "SELECT * FROM divisions WHERE Active=@Active ORDER BY Name";
			Query query = new Query( mConnMgr, queryString, "divisions", false );
			query.AddInputParameter( "@Active", true );
			DataTable dt = await query.RunAsync( );
			query.Close( );
			Complete( SetDivisions, dt );
		}

		protected void SetDivisions( DataTable dt )
		{
			// The connection's division becomes the selection when it appears in the list;
			// SetGeneral may override it afterwards.
			PrimaryKey defaultDivision = mConnMgr.GetDivision( );

			foreach (DataRow row in dt.Rows)
			{
				PKListItem item = new PKListItem( row, row[ "Name" ] as string );
				cb_Division.Items.Add( item );
				if (item.Key == defaultDivision)
					cb_Division.SelectedItem = item;
			}
		}

		protected async Task LoadLicenses( )
		{
			String queryString = "SELECT * FROM licenses WHERE FK_Employees=@FK_Employees";
			Query query = new Query( mConnMgr, queryString, "licenses", false );
			mEmployeeKey.AddWhereParms( query, "@FK_Employees" );
			DataTable dt = await query.RunAsync( );
			query.Close( );
			Complete( SetLicenses, dt );
		}

		protected void SetLicenses( DataTable dt )
		{
			List<LicenseListControl> list = new List<LicenseListControl>();
			foreach (var row in dt.Rows)
			{
				// Each row becomes a license control in the same mode that the add button and the
				// scanner use.
				LicenseListControl item = new LicenseListControl( (DataRow) row, mConnMgr, true );
				list.Add( item );
			}
			foreach (LicenseListControl item in list)
			{
				PanelHelper.InsertNewControl( item, p_Licenses, false, true );
			}
		}

		///////////////////////////////////////////////////////////////////////
		//
		// Static
		//
		///////////////////////////////////////////////////////////////////////
		public static string kPersonIDDocTypeKey = "BadgingIDDocTypeKey";
		/// <summary>
		/// Names of document-type settings; the person-ID one is passed to EditDocument by the
		/// scan-ID button.
		/// </summary>
		public static string kTestResultsDocTypeKey = "TestResultsDocTypeKey";

		///////////////////////////////////////////////////////////////////////
		//
		// Photo
		//
		///////////////////////////////////////////////////////////////////////
		private async void b_SetPhoto_Click( object sender, EventArgs e )
		{
			SelectNewPhoto( );
		}

		/// <summary>
		/// Allow the user to pick a new picture for this person and assign
		/// it to the photo.  The photo won't be saved unless SavePhoto is
		/// called.
		/// </summary>
		/// 
		private void SelectNewPhoto( )
		{
			if (choosePicture.ShowDialog() == DialogResult.Cancel)
				return;

			try
			{
				Stream st = choosePicture.OpenFile( );
				// SetImage is completed by blocking on its result. Errors from opening or decoding
				// the file land in the catch, and the image is only stored when SavePhoto runs.
				mPhoto.SetImage( st, false ).GetAwaiter( ).GetResult( );
				st.Close( );
				// Marking dirty also makes SaveGeneral rewrite the general row on save.
				Dirty = true;
			}
			catch (Exception e)
			{
				MessageBox.Show( this, "The selected file could not be loaded.  It may not be a valid image file or you may not have permission to access the file.\n\n" + e.Message, "Error Selecting Photo", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose( );
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( )
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( EditPerson ) );
			this.b_Save = new System.Windows.Forms.Button( );
			this.b_Cancel = new System.Windows.Forms.Button( );
			this.tabControl1 = new System.Windows.Forms.TabControl( );
			this.tp_General = new System.Windows.Forms.TabPage( );
			this.b_UnlockPwd = new System.Windows.Forms.Button( );
			this.l_Age = new System.Windows.Forms.Label( );
			this.t_POB = new System.Windows.Forms.TextBox( );
			this.label13 = new System.Windows.Forms.Label( );
			this.l_PTSCExp = new System.Windows.Forms.Label( );
			this.b_AssignPTSC = new System.Windows.Forms.Button( );
			this.t_PTSC = new System.Windows.Forms.TextBox( );
			this.label12 = new System.Windows.Forms.Label( );
			this.t_Suffix = new System.Windows.Forms.TextBox( );
			this.label11 = new System.Windows.Forms.Label( );
			this.b_Camera = new System.Windows.Forms.Button( );
			this.t_Password = new System.Windows.Forms.TextBox( );
			this.label10 = new System.Windows.Forms.Label( );
			this.t_Comments = new System.Windows.Forms.TextBox( );
			this.label6 = new System.Windows.Forms.Label( );
			this.label9 = new System.Windows.Forms.Label( );
			this.cb_Gender = new System.Windows.Forms.ComboBox( );
			this.label8 = new System.Windows.Forms.Label( );
			this.cb_Race = new System.Windows.Forms.ComboBox( );
			this.label7 = new System.Windows.Forms.Label( );
			this.cb_Division = new System.Windows.Forms.ComboBox( );
			this.b_SetPhoto = new System.Windows.Forms.Button( );
			this.pb_Photo = new System.Windows.Forms.PictureBox( );
			this.dt_DOB = new System.Windows.Forms.DateTimePicker( );
			this.label5 = new System.Windows.Forms.Label( );
			this.t_SSN = new System.Windows.Forms.TextBox( );
			this.label4 = new System.Windows.Forms.Label( );
			this.t_MName = new System.Windows.Forms.TextBox( );
			this.t_FName = new System.Windows.Forms.TextBox( );
			this.t_LName = new System.Windows.Forms.TextBox( );
			this.label3 = new System.Windows.Forms.Label( );
			this.label2 = new System.Windows.Forms.Label( );
			this.label1 = new System.Windows.Forms.Label( );
			this.tp_Badges = new System.Windows.Forms.TabPage( );
			this.b_BadgeEdit = new System.Windows.Forms.Button( );
			this.lv_Badges = new System.Windows.Forms.ListView( );
			this.ch_BadgeNum = ((System.Windows.Forms.ColumnHeader) (new System.Windows.Forms.ColumnHeader( )));
			this.ch_Client = ((System.Windows.Forms.ColumnHeader) (new System.Windows.Forms.ColumnHeader( )));
			this.ch_BadgeType = ((System.Windows.Forms.ColumnHeader) (new System.Windows.Forms.ColumnHeader( )));
			this.ch_BadgeExp = ((System.Windows.Forms.ColumnHeader) (new System.Windows.Forms.ColumnHeader( )));
			this.ch_Status = ((System.Windows.Forms.ColumnHeader) (new System.Windows.Forms.ColumnHeader( )));
			this.b_AllTests = new System.Windows.Forms.Button( );
			this.tp_Licenses = new System.Windows.Forms.TabPage( );
			this.b_Aliases = new System.Windows.Forms.Button( );
			this.b_ScanID = new System.Windows.Forms.Button( );
			this.b_AddLicense = new System.Windows.Forms.Button( );
			this.p_Licenses = new System.Windows.Forms.Panel( );
			this.tp_Address = new System.Windows.Forms.TabPage( );
			this.p_Addresses = new System.Windows.Forms.Panel( );
			this.b_AddAddress = new System.Windows.Forms.Button( );
			this.tp_PhoneNum = new System.Windows.Forms.TabPage( );
			this.p_PhoneNums = new System.Windows.Forms.Panel( );
			this.b_AddPhone = new System.Windows.Forms.Button( );
			this.tp_Emails = new System.Windows.Forms.TabPage( );
			this.b_AddEmail = new System.Windows.Forms.Button( );
			this.p_Emails = new System.Windows.Forms.Panel( );
			this.tp_History = new System.Windows.Forms.TabPage( );
			this.b_AddComment = new System.Windows.Forms.Button( );
			this.lv_History = new System.Windows.Forms.ListView( );
			this.ch_HistoryDate = ((System.Windows.Forms.ColumnHeader) (new System.Windows.Forms.ColumnHeader( )));
			this.ch_Event = ((System.Windows.Forms.ColumnHeader) (new System.Windows.Forms.ColumnHeader( )));
			this.ch_Comment = ((System.Windows.Forms.ColumnHeader) (new System.Windows.Forms.ColumnHeader( )));
			this.ch_User = ((System.Windows.Forms.ColumnHeader) (new System.Windows.Forms.ColumnHeader( )));
			this.choosePicture = new System.Windows.Forms.OpenFileDialog( );
			this.b_Verify = new System.Windows.Forms.Button( );
			this.b_Enroll = new System.Windows.Forms.Button( );
			this.c_UseAltNames = new System.Windows.Forms.CheckBox( );
			this.tabControl1.SuspendLayout( );
			this.tp_General.SuspendLayout( );
			((System.ComponentModel.ISupportInitialize) (this.pb_Photo)).BeginInit( );
			this.tp_Badges.SuspendLayout( );
			this.tp_Licenses.SuspendLayout( );
			this.tp_Address.SuspendLayout( );
			this.tp_PhoneNum.SuspendLayout( );
			this.tp_Emails.SuspendLayout( );
			this.tp_History.SuspendLayout( );
			this.SuspendLayout( );
			// 
			// b_Save
			// 
			resources.ApplyResources( this.b_Save, "b_Save" );
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler( this.b_Save_Click );
			// 
			// b_Cancel
			// 
			resources.ApplyResources( this.b_Cancel, "b_Cancel" );
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Click += new System.EventHandler( this.b_Cancel_Click );
			// 
			// tabControl1
			// 
			resources.ApplyResources( this.tabControl1, "tabControl1" );
			this.tabControl1.Controls.Add( this.tp_General );
			this.tabControl1.Controls.Add( this.tp_Badges );
			this.tabControl1.Controls.Add( this.tp_Licenses );
			this.tabControl1.Controls.Add( this.tp_Address );
			this.tabControl1.Controls.Add( this.tp_PhoneNum );
			this.tabControl1.Controls.Add( this.tp_Emails );
			this.tabControl1.Controls.Add( this.tp_History );
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tp_General
			// 
			this.tp_General.Controls.Add( this.b_UnlockPwd );
			this.tp_General.Controls.Add( this.l_Age );
			this.tp_General.Controls.Add( this.t_POB );
			this.tp_General.Controls.Add( this.label13 );
			this.tp_General.Controls.Add( this.l_PTSCExp );
			this.tp_General.Controls.Add( this.b_AssignPTSC );
			this.tp_General.Controls.Add( this.t_PTSC );
			this.tp_General.Controls.Add( this.label12 );
			this.tp_General.Controls.Add( this.t_Suffix );
			this.tp_General.Controls.Add( this.label11 );
			this.tp_General.Controls.Add( this.b_Camera );
			this.tp_General.Controls.Add( this.t_Password );
			this.tp_General.Controls.Add( this.label10 );
			this.tp_General.Controls.Add( this.t_Comments );
			this.tp_General.Controls.Add( this.label6 );
			this.tp_General.Controls.Add( this.label9 );
			this.tp_General.Controls.Add( this.cb_Gender );
			this.tp_General.Controls.Add( this.label8 );
			this.tp_General.Controls.Add( this.cb_Race );
			this.tp_General.Controls.Add( this.label7 );
			this.tp_General.Controls.Add( this.cb_Division );
			this.tp_General.Controls.Add( this.b_SetPhoto );
			this.tp_General.Controls.Add( this.pb_Photo );
			this.tp_General.Controls.Add( this.dt_DOB );
			this.tp_General.Controls.Add( this.label5 );
			this.tp_General.Controls.Add( this.t_SSN );
			this.tp_General.Controls.Add( this.label4 );
			this.tp_General.Controls.Add( this.t_MName );
			this.tp_General.Controls.Add( this.t_FName );
			this.tp_General.Controls.Add( this.t_LName );
			this.tp_General.Controls.Add( this.label3 );
			this.tp_General.Controls.Add( this.label2 );
			this.tp_General.Controls.Add( this.label1 );
			resources.ApplyResources( this.tp_General, "tp_General" );
			this.tp_General.Name = "tp_General";
			this.tp_General.UseVisualStyleBackColor = true;
			// 
			// b_UnlockPwd
			// 
			resources.ApplyResources( this.b_UnlockPwd, "b_UnlockPwd" );
			this.b_UnlockPwd.Image = global::HQ.Properties.Resources.unlock;
			this.b_UnlockPwd.Name = "b_UnlockPwd";
			this.b_UnlockPwd.UseVisualStyleBackColor = true;
			this.b_UnlockPwd.Click += new System.EventHandler( this.b_UnlockPwd_Click );
			// 
			// l_Age
			// 
			resources.ApplyResources( this.l_Age, "l_Age" );
			this.l_Age.Name = "l_Age";
			// 
			// t_POB
			// 
			resources.ApplyResources( this.t_POB, "t_POB" );
			this.t_POB.Name = "t_POB";
			// 
			// label13
			// 
			resources.ApplyResources( this.label13, "label13" );
			this.label13.Name = "label13";
			// 
			// l_PTSCExp
			// 
			resources.ApplyResources( this.l_PTSCExp, "l_PTSCExp" );
			this.l_PTSCExp.Name = "l_PTSCExp";
			// 
			// b_AssignPTSC
			// 
			resources.ApplyResources( this.b_AssignPTSC, "b_AssignPTSC" );
			this.b_AssignPTSC.Name = "b_AssignPTSC";
			this.b_AssignPTSC.Click += new System.EventHandler( this.b_AssignPTSC_Click );
			// 
			// t_PTSC
			// 
			resources.ApplyResources( this.t_PTSC, "t_PTSC" );
			this.t_PTSC.Name = "t_PTSC";
			this.t_PTSC.ReadOnly = true;
			// 
			// label12
			// 
			resources.ApplyResources( this.label12, "label12" );
			this.label12.Name = "label12";
			// 
			// t_Suffix
			// 
			resources.ApplyResources( this.t_Suffix, "t_Suffix" );
			this.t_Suffix.Name = "t_Suffix";
			// 
			// label11
			// 
			resources.ApplyResources( this.label11, "label11" );
			this.label11.Name = "label11";
			// 
			// b_Camera
			// 
			resources.ApplyResources( this.b_Camera, "b_Camera" );
			this.b_Camera.Name = "b_Camera";
			this.b_Camera.Click += new System.EventHandler( this.b_Camera_Click );
			// 
			// t_Password
			// 
			resources.ApplyResources( this.t_Password, "t_Password" );
			this.t_Password.Name = "t_Password";
			// 
			// label10
			// 
			resources.ApplyResources( this.label10, "label10" );
			this.label10.Name = "label10";
			// 
			// t_Comments
			// 
			resources.ApplyResources( this.t_Comments, "t_Comments" );
			this.t_Comments.Name = "t_Comments";
			// 
			// label6
			// 
			resources.ApplyResources( this.label6, "label6" );
			this.label6.Name = "label6";
			// 
			// label9
			// 
			resources.ApplyResources( this.label9, "label9" );
			this.label9.Name = "label9";
			// 
			// cb_Gender
			// 
			this.cb_Gender.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Gender.Items.AddRange( new object[] {
            resources.GetString("cb_Gender.Items"),
            resources.GetString("cb_Gender.Items1")} );
			resources.ApplyResources( this.cb_Gender, "cb_Gender" );
			this.cb_Gender.Name = "cb_Gender";
			// 
			// label8
			// 
			resources.ApplyResources( this.label8, "label8" );
			this.label8.Name = "label8";
			// 
			// cb_Race
			// 
			this.cb_Race.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources( this.cb_Race, "cb_Race" );
			this.cb_Race.Name = "cb_Race";
			// 
			// label7
			// 
			resources.ApplyResources( this.label7, "label7" );
			this.label7.Name = "label7";
			// 
			// cb_Division
			// 
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources( this.cb_Division, "cb_Division" );
			this.cb_Division.Name = "cb_Division";
			// 
			// b_SetPhoto
			// 
			resources.ApplyResources( this.b_SetPhoto, "b_SetPhoto" );
			this.b_SetPhoto.Name = "b_SetPhoto";
			this.b_SetPhoto.Click += new System.EventHandler( this.b_SetPhoto_Click );
			// 
			// pb_Photo
			// 
			resources.ApplyResources( this.pb_Photo, "pb_Photo" );
			this.pb_Photo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pb_Photo.Name = "pb_Photo";
			this.pb_Photo.TabStop = false;
			// 
			// dt_DOB
			// 
			this.dt_DOB.Checked = false;
			this.dt_DOB.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			resources.ApplyResources( this.dt_DOB, "dt_DOB" );
			this.dt_DOB.Name = "dt_DOB";
			this.dt_DOB.ShowCheckBox = true;
			this.dt_DOB.ValueChanged += new System.EventHandler( this.dt_DOB_ValueChanged );
			// 
			// label5
			// 
			resources.ApplyResources( this.label5, "label5" );
			this.label5.Name = "label5";
			// 
			// t_SSN
			// 
			resources.ApplyResources( this.t_SSN, "t_SSN" );
			this.t_SSN.Name = "t_SSN";
			// 
			// label4
			// 
			resources.ApplyResources( this.label4, "label4" );
			this.label4.Name = "label4";
			// 
			// t_MName
			// 
			resources.ApplyResources( this.t_MName, "t_MName" );
			this.t_MName.Name = "t_MName";
			// 
			// t_FName
			// 
			resources.ApplyResources( this.t_FName, "t_FName" );
			this.t_FName.Name = "t_FName";
			// 
			// t_LName
			// 
			resources.ApplyResources( this.t_LName, "t_LName" );
			this.t_LName.Name = "t_LName";
			// 
			// label3
			// 
			resources.ApplyResources( this.label3, "label3" );
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources( this.label2, "label2" );
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources( this.label1, "label1" );
			this.label1.Name = "label1";
			// 
			// tp_Badges
			// 
			this.tp_Badges.Controls.Add( this.b_BadgeEdit );
			this.tp_Badges.Controls.Add( this.lv_Badges );
			this.tp_Badges.Controls.Add( this.b_AllTests );
			resources.ApplyResources( this.tp_Badges, "tp_Badges" );
			this.tp_Badges.Name = "tp_Badges";
			this.tp_Badges.UseVisualStyleBackColor = true;
			// 
			// b_BadgeEdit
			// 
			resources.ApplyResources( this.b_BadgeEdit, "b_BadgeEdit" );
			this.b_BadgeEdit.Name = "b_BadgeEdit";
			this.b_BadgeEdit.Click += new System.EventHandler( this.b_BadgeEdit_Click );
			// 
			// lv_Badges
			// 
			resources.ApplyResources( this.lv_Badges, "lv_Badges" );
			this.lv_Badges.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.ch_BadgeNum,
            this.ch_Client,
            this.ch_BadgeType,
            this.ch_BadgeExp,
            this.ch_Status} );
			this.lv_Badges.FullRowSelect = true;
			this.lv_Badges.Name = "lv_Badges";
			this.lv_Badges.UseCompatibleStateImageBehavior = false;
			this.lv_Badges.View = System.Windows.Forms.View.Details;
			this.lv_Badges.DoubleClick += new System.EventHandler( this.lv_Badges_DoubleClick );
			// 
			// ch_BadgeNum
			// 
			resources.ApplyResources( this.ch_BadgeNum, "ch_BadgeNum" );
			// 
			// ch_Client
			// 
			resources.ApplyResources( this.ch_Client, "ch_Client" );
			// 
			// ch_BadgeType
			// 
			resources.ApplyResources( this.ch_BadgeType, "ch_BadgeType" );
			// 
			// ch_BadgeExp
			// 
			resources.ApplyResources( this.ch_BadgeExp, "ch_BadgeExp" );
			// 
			// ch_Status
			// 
			resources.ApplyResources( this.ch_Status, "ch_Status" );
			// 
			// b_AllTests
			// 
			resources.ApplyResources( this.b_AllTests, "b_AllTests" );
			this.b_AllTests.Name = "b_AllTests";
			this.b_AllTests.Click += new System.EventHandler( this.b_AllTests_Click );
			// 
			// tp_Licenses
			// 
			this.tp_Licenses.Controls.Add( this.b_Aliases );
			this.tp_Licenses.Controls.Add( this.b_ScanID );
			this.tp_Licenses.Controls.Add( this.b_AddLicense );
			this.tp_Licenses.Controls.Add( this.p_Licenses );
			resources.ApplyResources( this.tp_Licenses, "tp_Licenses" );
			this.tp_Licenses.Name = "tp_Licenses";
			this.tp_Licenses.UseVisualStyleBackColor = true;
			// 
			// b_Aliases
			// 
			resources.ApplyResources( this.b_Aliases, "b_Aliases" );
			this.b_Aliases.Name = "b_Aliases";
			this.b_Aliases.Click += new System.EventHandler( this.b_Aliases_Click );
			// 
			// b_ScanID
			// 
			resources.ApplyResources( this.b_ScanID, "b_ScanID" );
			this.b_ScanID.Name = "b_ScanID";
			this.b_ScanID.Click += new System.EventHandler( this.b_ScanID_Click );
			// 
			// b_AddLicense
			// 
			resources.ApplyResources( this.b_AddLicense, "b_AddLicense" );
			this.b_AddLicense.Name = "b_AddLicense";
			this.b_AddLicense.Click += new System.EventHandler( this.b_AddLicense_Click );
			// 
			// p_Licenses
			// 
			resources.ApplyResources( this.p_Licenses, "p_Licenses" );
			this.p_Licenses.Name = "p_Licenses";
			// 
			// tp_Address
			// 
			this.tp_Address.Controls.Add( this.p_Addresses );
			this.tp_Address.Controls.Add( this.b_AddAddress );
			resources.ApplyResources( this.tp_Address, "tp_Address" );
			this.tp_Address.Name = "tp_Address";
			this.tp_Address.UseVisualStyleBackColor = true;
			// 
			// p_Addresses
			// 
			resources.ApplyResources( this.p_Addresses, "p_Addresses" );
			this.p_Addresses.Name = "p_Addresses";
			// 
			// b_AddAddress
			// 
			resources.ApplyResources( this.b_AddAddress, "b_AddAddress" );
			this.b_AddAddress.Name = "b_AddAddress";
			this.b_AddAddress.Click += new System.EventHandler( this.b_AddAddress_Click );
			// 
			// tp_PhoneNum
			// 
			this.tp_PhoneNum.Controls.Add( this.p_PhoneNums );
			this.tp_PhoneNum.Controls.Add( this.b_AddPhone );
			resources.ApplyResources( this.tp_PhoneNum, "tp_PhoneNum" );
			this.tp_PhoneNum.Name = "tp_PhoneNum";
			this.tp_PhoneNum.UseVisualStyleBackColor = true;
			// 
			// p_PhoneNums
			// 
			resources.ApplyResources( this.p_PhoneNums, "p_PhoneNums" );
			this.p_PhoneNums.Name = "p_PhoneNums";
			// 
			// b_AddPhone
			// 
			resources.ApplyResources( this.b_AddPhone, "b_AddPhone" );
			this.b_AddPhone.Name = "b_AddPhone";
			this.b_AddPhone.Click += new System.EventHandler( this.b_AddPhone_Click );
			// 
			// tp_Emails
			// 
			this.tp_Emails.Controls.Add( this.b_AddEmail );
			this.tp_Emails.Controls.Add( this.p_Emails );
			resources.ApplyResources( this.tp_Emails, "tp_Emails" );
			this.tp_Emails.Name = "tp_Emails";
			this.tp_Emails.UseVisualStyleBackColor = true;
			// 
			// b_AddEmail
			// 
			resources.ApplyResources( this.b_AddEmail, "b_AddEmail" );
			this.b_AddEmail.Name = "b_AddEmail";
			this.b_AddEmail.Click += new System.EventHandler( this.b_AddEmail_Click );
			// 
			// p_Emails
			// 
			resources.ApplyResources( this.p_Emails, "p_Emails" );
			this.p_Emails.Name = "p_Emails";
			// 
			// tp_History
			// 
			this.tp_History.Controls.Add( this.b_AddComment );
			this.tp_History.Controls.Add( this.lv_History );
			resources.ApplyResources( this.tp_History, "tp_History" );
			this.tp_History.Name = "tp_History";
			this.tp_History.UseVisualStyleBackColor = true;
			// 
			// b_AddComment
			// 
			resources.ApplyResources( this.b_AddComment, "b_AddComment" );
			this.b_AddComment.Name = "b_AddComment";
			this.b_AddComment.Click += new System.EventHandler( this.b_AddComment_Click );
			// 
			// lv_History
			// 
			resources.ApplyResources( this.lv_History, "lv_History" );
			this.lv_History.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.ch_HistoryDate,
            this.ch_Event,
            this.ch_Comment,
            this.ch_User} );
			this.lv_History.FullRowSelect = true;
			this.lv_History.Name = "lv_History";
			this.lv_History.UseCompatibleStateImageBehavior = false;
			this.lv_History.View = System.Windows.Forms.View.Details;
			this.lv_History.DoubleClick += new System.EventHandler( this.lv_History_DoubleClick );
			// 
			// ch_HistoryDate
			// 
			resources.ApplyResources( this.ch_HistoryDate, "ch_HistoryDate" );
			// 
			// ch_Event
			// 
			resources.ApplyResources( this.ch_Event, "ch_Event" );
			// 
			// ch_Comment
			// 
			resources.ApplyResources( this.ch_Comment, "ch_Comment" );
			// 
			// ch_User
			// 
			resources.ApplyResources( this.ch_User, "ch_User" );
			// 
			// choosePicture
			// 
			resources.ApplyResources( this.choosePicture, "choosePicture" );
			// 
			// b_Verify
			// 
			resources.ApplyResources( this.b_Verify, "b_Verify" );
			this.b_Verify.Name = "b_Verify";
			this.b_Verify.Click += new System.EventHandler( this.b_Verify_Click );
			// 
			// b_Enroll
			// 
			resources.ApplyResources( this.b_Enroll, "b_Enroll" );
			this.b_Enroll.Name = "b_Enroll";
			this.b_Enroll.Click += new System.EventHandler( this.b_Enroll_Click );
			// 
			// c_UseAltNames
			// 
			resources.ApplyResources( this.c_UseAltNames, "c_UseAltNames" );
			this.c_UseAltNames.Checked = true;
			this.c_UseAltNames.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_UseAltNames.Name = "c_UseAltNames";
			this.c_UseAltNames.UseVisualStyleBackColor = true;
			// 
			// EditPerson
			// 
			resources.ApplyResources( this, "$this" );
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add( this.c_UseAltNames );
			this.Controls.Add( this.b_Enroll );
			this.Controls.Add( this.b_Verify );
			this.Controls.Add( this.tabControl1 );
			this.Controls.Add( this.b_Cancel );
			this.Controls.Add( this.b_Save );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditPerson";
			this.ShowInTaskbar = false;
			this.Activated += new System.EventHandler( this.EditPerson_Activated );
			this.tabControl1.ResumeLayout( false );
			this.tp_General.ResumeLayout( false );
			this.tp_General.PerformLayout( );
			((System.ComponentModel.ISupportInitialize) (this.pb_Photo)).EndInit( );
			this.tp_Badges.ResumeLayout( false );
			this.tp_Licenses.ResumeLayout( false );
			this.tp_Address.ResumeLayout( false );
			this.tp_PhoneNum.ResumeLayout( false );
			this.tp_Emails.ResumeLayout( false );
			this.tp_History.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout( );

		}
		#endregion

		/// <summary>
		/// Opens the badge editor for the first selected badge and does nothing when no badge is
		/// selected.
		/// </summary>
		protected void DoEditBadge( )
		{
			if (lv_Badges.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem item = (PKListItem) lv_Badges.SelectedItems[0];
			EditBadge eb = new EditBadge( mConnMgr, item.Key );
			eb.ShowDialog( this );
		}

		private void b_BadgeEdit_Click( object sender, EventArgs e )
		{
			DoEditBadge( );
		}

		private void b_AllTests_Click( object sender, EventArgs e )
		{
			// Lists tests for the current key; PrepareForNew disables this button for a new
			// person.
			TestList tl = new TestList( mConnMgr, mEmployeeKey );
			tl.ShowDialog( this );
		}

		private void lv_Badges_DoubleClick( object sender, EventArgs e )
		{
			DoEditBadge( );
		}

		/// <summary>
		/// Records the comment both as an event and as a history entry, then reloads the history
		/// tab to show it.
		/// </summary>
		private async void b_AddComment_Click( object sender, EventArgs e )
		{
			if (mEmployeeKey == null)
				return;
			GetComment dlg = new GetComment( GetComment.EButtonStyle.eOKCancel, "Add Comment", null, null, null );
			if (dlg.ShowDialog( this ) == DialogResult.Cancel)
				return;
			Employee.RecordEvent( mEmployeeKey, mConnMgr, Employee.EEvents.eComment, dlg.Comment );
			Employee.AddHistoryEntry( mEmployeeKey, mConnMgr, Employee.EEvents.eComment, "Comment", dlg.Comment );
			await LoadHistory( );
		}

		private void lv_History_DoubleClick( object sender, EventArgs e )
		{
			// Opens the history entry behind the first selected row.
			PKListItem item = (PKListItem) lv_History.SelectedItems[0];
			HistoryEntry hist = new HistoryEntry( mConnMgr, item.Key );
			hist.ShowDialog( this );
		}

		/// <summary>
		/// Chooses the PIN value and hashed flag to store. Text that is not blank is BCrypt-hashed
		/// when a reset is pending, or for a badging person without a protected PIN. Otherwise a
		/// protected stored PIN is written back unchanged, and otherwise the box text is stored as
		/// plain text with false. For example, a badging person loaded with an unhashed PIN gets
		/// mResetPassword set, so saving with that text still in the box stores its hash and true.
		/// </summary>
		protected ( string, bool ) PasswordForDB( )
		{
			bool hashEntered = mResetPassword
				|| (mClassification == Employee.EClassification.eBadgingPerson && !IsPasswordProtected( mDBPassword, mDBHashed ));
			if (hashEntered && !string.IsNullOrWhiteSpace( t_Password.Text ) )
			{
				return ( BCrypt.Net.BCrypt.HashPassword( t_Password.Text ), true );
			}
			else if (IsPasswordProtected( mDBPassword, mDBHashed ))
			{
				return ( mDBPassword, mDBHashed );
			}
			else
			{
				return ( t_Password.Text, false );
			}
		}

		/// <summary>
		/// A PIN counts as protected only when it is not blank and is flagged as hashed; a hashed
		/// flag on a blank value does not count.
		/// </summary>
		protected bool IsPasswordProtected( string inPassword, bool inHashed )
		{
			return !string.IsNullOrWhiteSpace( inPassword ) && inHashed;
		}

		/// <summary>
		/// Writes the employees row with INSERT ... SET for a new person or UPDATE ... SET with the
		/// key's where clause, trimming the name fields. Nothing is written while the form is
		/// clean; for a new person the key then stays null, and the later panel saves skip.
		/// </summary>
		protected void SaveGeneral( )
		{
			if (mDirty == false)
				return;

			bool isNew = mEmployeeKey == null;
			string verb = isNew ? "INSERT" : "UPDATE";
			verb += " employees SET " + PrimaryKey.SetMod + ", LastName=@LastName, FirstName=@FirstName, MiddleName=@MiddleName, Suffix=@Suffix,"
				+ "Comments=@Comments, SSN=@SSN, DOB=@DOB, Race=@Race, Gender=@Gender, PIN=@PIN, Hashed=@Hashed, POB=@POB,FK_Divisions=@FK_Divisions";
			// Classification, status, a null EmployeeID and, for applicants, today's application
			// date are written only on insert.
			if (mEmployeeKey == null)
			{
				verb += ",Classification=@Classification, Status=@Status, EmployeeID=@EmployeeID";
				if (mClassification == Employee.EClassification.eApplicant)
					verb += ",AppDate=@AppDate";
			}
			if (isNew == false)
				verb += " WHERE " + PrimaryKey.WhereClause;

			NonQuery nonquery = new NonQuery( mConnMgr, verb );

			nonquery.AddInputParameter( "@FirstName", t_FName.Text.Trim( ) );
			nonquery.AddInputParameter( "@MiddleName", t_MName.Text.Trim( ) );
			nonquery.AddInputParameter( "@LastName", t_LName.Text.Trim( ) );
			nonquery.AddInputParameter( "@Suffix", t_Suffix.Text.Trim( ) );
			nonquery.AddInputParameter( "@POB", t_POB.Text.Trim( ) );

			// Empty comments and an empty SSN are stored as null; a typed SSN is stored without
			// its display formatting.
			if (t_Comments.Text.Length == 0)
				nonquery.AddInputParameter( "@Comments", null );
			else
				nonquery.AddInputParameter( "@Comments", t_Comments.Text );

			if (t_SSN.Text.Length == 0)
				nonquery.AddInputParameter( "@SSN", null );
			else
				nonquery.AddInputParameter( "@SSN", SSNFilter.Strip( t_SSN.Text ) );

			if (dt_DOB.Checked)
				nonquery.AddInputParameter( "@DOB", dt_DOB.Value );
			else
				nonquery.AddInputParameter( "@DOB", null );

			nonquery.AddInputParameter( "@Race", RaceKey );
			nonquery.AddInputParameter( "@FK_Divisions", (cb_Division.SelectedItem as PKListItem)?.Key );

			// Gender is stored as M or F, or as ? when nothing is selected or the item is not
			// recognised.
			string selected = cb_Gender.SelectedIndex >= 0 ? cb_Gender.SelectedItem as string : null;
			if (selected == null)
				nonquery.AddInputParameter( "@Gender", '?' );
			else if (selected.StartsWith( "Male" ))
				nonquery.AddInputParameter( "@Gender", 'M' );
			else if (selected.StartsWith( "Female" ))
				nonquery.AddInputParameter( "@Gender", 'F' );
			else
				nonquery.AddInputParameter( "@Gender", '?' );

			if (mEmployeeKey == null)
			{
				nonquery.AddInputParameter( "@EmployeeID", null );
				nonquery.AddInputParameter( "@Status", (int)mStatus );
				nonquery.AddInputParameter( "@Classification", (int)mClassification );
				if (mClassification == Employee.EClassification.eApplicant)
					nonquery.AddInputParameter( "@AppDate", DateTime.Today );
			}
			(string password, bool hashed) = PasswordForDB();
			nonquery.AddInputParameter( "@PIN", password);
			nonquery.AddInputParameter( "@Hashed", hashed);

			if (isNew == false)
				mEmployeeKey.AddWhereParms( nonquery );
			// Run with a table name returns the new row's key, which every later step of DoSave
			// depends on.
			if (isNew == false)
				nonquery.Run( );
			else
				mEmployeeKey = nonquery.Run( "employees" );
			nonquery.Close( );

			// Both branches write a history entry naming the kind of change.
			if (isNew)
			{
				Employee.AddHistoryEntry( mEmployeeKey, mConnMgr, Employee.EEvents.eOther, "New " + Employee.Classification(mClassification), null );
			}
			else
			{
				Employee.AddHistoryEntry( mEmployeeKey, mConnMgr, Employee.EEvents.eOther, "General Information Updated", null );
			}
		}

		/// <summary>
		/// For a new person with camera data, loads the photo object for the key just created and
		/// gives it the bytes. When a photo object exists, it saves that object instead. As an
		/// async void, it hands control back to DoSave at its first await, so DoSave does not wait
		/// for it to finish.
		/// </summary>
		protected async void SavePhoto( )
		{
			if (mPhoto == null)
			{
				if (mPhotoData == null)
					return;
				await LoadPhoto( );
				mPhoto?.SetImage( mPhotoData, true );
			}
			else
				await mPhoto.Save( );
		}

		/// <summary>
		/// Needs a key. Each control in the panel is cast to ItemBaseForm and saves itself, linked
		/// to the employees table.
		/// </summary>
		protected void SaveLicenses( )
		{
			if (mEmployeeKey == null)
			{
				return;
			}
			foreach (var arg in p_Licenses.Controls)
			{
				(arg as ItemBaseForm).Save( mConnMgr, mEmployeeKey, ItemBaseForm.ELinkTable.eEmployees );
			}
		}

		/// <summary>
		/// Shared by the address, phone and email saves; it works like SaveLicenses for any panel
		/// passed in.
		/// </summary>
		protected void SavePanels( Panel inPanel )
		{
			if (mEmployeeKey == null)
			{
				return;
			}
			foreach (var arg in inPanel.Controls)
			{
				(arg as ItemBaseForm).Save( mConnMgr, mEmployeeKey, ItemBaseForm.ELinkTable.eEmployees );
			}
		}

		protected void SaveAddresses( )
		{
			SavePanels( p_Addresses );
		}

		protected void SavePhoneNumbers( )
		{
			SavePanels( p_PhoneNums );
		}

		protected void SaveEmails( )
		{
			SavePanels( p_Emails );
		}

		/// <summary>
		/// Closes with OK only when DoSave succeeds, so a failed check leaves the dialog open.
		/// </summary>
		private async void b_Save_Click( object sender, EventArgs e )
		{
			if (!await DoSave( ))
				return;
			DialogResult = DialogResult.OK;
			Close( );
		}

		/// <summary>
		/// Save all data.  The Verify routine is called if this will be a
		/// new person to see if the person already exists in the database.
		/// Verify finds close matches but doesn't assure a perfect match
		/// was found.  The user is asked if they want to continue saving
		/// anyway to assure a real person is entered.
		/// </summary>
		/// 
		protected async Task<bool> DoSave( )
		{
			// The duplicate check runs only for a new person whose classification is below 600.
			// When Verify reports a possible match, the user can still save by answering Yes.
			if ((int)mClassification < 600 && mEmployeeKey == null)
			{
				(bool vOverride, PrimaryKey key) = await Verify( false, false, c_UseAltNames.Enabled && c_UseAltNames.Checked );
				if (vOverride == false)
				{
					DialogResult res = MessageBox.Show( this, "This person may have already been entered.  Would you like to save this person anyway?  If not, click NO and then use the Verify button to select the correct person.", "Verification Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2 );
					if (res == DialogResult.No)
						return false;
				}
			}
			// Below 600, both gender and race are required.
			if ((int)mClassification < 600 && cb_Gender.SelectedIndex == -1)
			{
				DialogResult res = MessageBox.Show( this, "The Gender field has not been set.  Please select the appropriate option before continuing.", "Verification Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}
			if ((int)mClassification < 600 && RaceKey == null)
			{
				DialogResult res = MessageBox.Show( this, "The Race field has not been set.  Please select the appropriate option before continuing.", "Verification Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}
			// At 300 or below, a new person needs a nine-digit SSN once formatting is stripped,
			// and a place of birth.
			if (mEmployeeKey == null && (int)mClassification <= 300 && SSNFilter.Strip( t_SSN.Text ).Length != 9)
			{
				DialogResult res = MessageBox.Show( this, "The SSN field has not been set.  Please enter the SSN before continuing.", "Verification Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}
			if (mEmployeeKey == null && (int)mClassification <= 300 && t_POB.Text.Length == 0)
			{
				DialogResult res = MessageBox.Show( this, "The POB field has not been set.  Please enter the POB before continuing.", "Verification Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}
			// A checked DOB must fall between 100 years and 10 years before today, both ends
			// included.
			if (dt_DOB.Checked)
			{
				DateTime now = dt_DOB.Value;
				if ((now < DateTime.Today.AddYears( -100 )) || (now > DateTime.Today.AddYears( -10 )))
				{
					DialogResult res = MessageBox.Show( this, "The DOB field is invalid.  Please enter the correct DOB before continuing.", "Verification Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return false;
				}
			}
			// A badging person without addresses triggers a warning that defaults to No.
			if (mClassification == Employee.EClassification.eBadgingPerson && p_Addresses.Controls.Count == 0)
			{
				DialogResult res = MessageBox.Show( this, "No addresses have been entered.  Do you want to continue without entering an address?", "Verification Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
				if (res == DialogResult.No)
				{
					return false;
				}
			}
			// SaveGeneral must run first, because it creates the key that the address, phone,
			// email, license, photo, enrollment and PTSC steps all need.
			SaveGeneral( );
			SaveAddresses( );
			SavePhoneNumbers( );
			SaveEmails( );
			SaveLicenses();
			SavePhoto();
			if (mClasses != null)
			{
				EnrollStudent.Enroll( mConnMgr, mEmployeeKey, mClassComments, mClasses );
				mClasses = null;
			}
			// A placeholder PTSC is now bound to the saved key.
			if ((mPTSC != null) && mPTSC.Placeholder)
			{
				mPTSC.AssignToEmployee( mConnMgr, mEmployeeKey );
			}
			return true;
		}

		private void b_AddLicense_Click( object sender, EventArgs e )
		{
			// A new, empty license control is placed in the panel; SaveLicenses stores it.
			LicenseListControl item = new LicenseListControl( mConnMgr, true );
			PanelHelper.InsertNewControl( item, p_Licenses, true, true );
		}

		/// <summary>
		/// Someone has clicked on the Verify button.  Check to see if this
		/// person is in the database already.  Use name(s), DOB, and SSN.
		/// </summary>
		/// 
		private async Task<(bool, PrimaryKey)> Verify( bool inShowSuccess, bool inShowPersonList, bool inExactOnly )
		{
			PrimaryKey outPerson = null;

			// First and last name are both required. Otherwise a message is shown and (false,
			// null) is returned, which DoSave treats as a possible match.
			if ((t_FName.Text.Length == 0) || (t_LName.Text.Length == 0))
			{
				DialogResult res = MessageBox.Show( this, "Before verifying, the person's SSN or the first and last name must be entered.  The SSN, middle name, and DOB will also be used if specified.", "Verification Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return ( false, null );
			}

			// Prepares the OpenAI client that GetAltNames reads.
			await HQ.ActionSys.ActionProcessor.SetupOpenAI( mConnMgr );

			List<string> altFn = null;
			List<string> altLn = null;
			List<string> altMn = null;

			if (inExactOnly)
			{
				altFn = new List<string>();
				altLn = new List<string>();
				altMn = new List<string>();
			}
			else
			{
				altFn = await GetAltNames(mConnMgr, t_FName.Text);
				altLn = await GetAltNames( mConnMgr, t_LName.Text );
				altMn = await GetAltNames(mConnMgr, t_MName.Text);
			}

			// We need original unchanged in there to catch exact matches
			altFn.Insert(0, t_FName.Text);
			altLn.Insert(0, t_LName.Text );
			
			// A blank middle name is not inserted, so in exact-only mode the middle list stays
			// empty and the clauses below leave the middle name out.
			if (t_MName.Text.Length > 0)
			{
				altMn.Insert(0, t_MName.Text);
			}

			string queryString = "SELECT employees.PK_Index,LastName,FirstName,MiddleName,Suffix,EmployeeID,SSN,DOB,licenses.Num1"
			                     + " FROM employees LEFT JOIN licenses ON licenses.FK_LicenseTypes=@FK_LicenseTypes AND licenses.FK_Employees=employees.PK_Index"
			                     + " WHERE (";
			bool first = true;

			// Every first, last and middle combination becomes one LIKE clause joined by OR, using
			// indexed parameters shared across clauses. For example, 3 first, 2 last and 2 middle
			// spellings produce 12 clauses but only 7 name parameters.
			for (int fi = 0; fi < altFn.Count; fi++)
			{
				for (int li = 0; li < altLn.Count; li++)
				{
					if (altMn.Count > 0 )
					{
						for (int mi = 0; mi < altMn.Count; mi++)
						{
							if (first)
								first = false;
							else
								queryString += " OR ";
							queryString +=
								$"((FirstName LIKE @FName{fi}) AND (LastName LIKE @LName{li}) AND (MiddleName LIKE @MName{mi}))";
						}
					}
					else
					{
						if (first)
							first = false;
						else
							queryString += " OR ";
						queryString += $"((FirstName LIKE @FName{fi}) AND (LastName LIKE @LName{li}))";
					}
				}
			}

			if (dt_DOB.Checked)
				queryString += " AND DOB=@DOB";
			if (mEmployeeKey != null)
				queryString += " AND employees.PK_Index != @FK_Employee";
			// A typed SSN adds a separate alternative that matches the stripped SSN exactly.
			if (t_SSN.Text.Length > 0)
				queryString += ") OR (SSN=@SSN";
			queryString += ") ORDER BY LastName, FirstName, MiddleName, DOB";

			Query query = new Query( mConnMgr, queryString, "employees", false );
			query.AddInputParameter( "@FK_LicenseTypes", mLicenseTypeKey );
			// Each spelling is wrapped in % so that it matches anywhere inside the stored name.
			for (int fi = 0; fi < altFn.Count; fi++)
				query.AddInputParameter( $"@FName{fi}", "%" + altFn[fi] + "%" );
			for (int li = 0; li < altLn.Count; li++)
				query.AddInputParameter( $"@LName{li}", "%" + altLn[li] + "%" );
			for (int mi = 0; mi < altMn.Count; mi++)
				query.AddInputParameter( $"@MName{mi}", "%" + altMn[mi] + "%" );
			if (dt_DOB.Checked)
				query.AddInputParameter( "@DOB", dt_DOB.Value.Date );
			if (t_SSN.Text.Length > 0)
				query.AddInputParameter( "@SSN", SSNFilter.Strip( t_SSN.Text ) );
			if (mEmployeeKey != null)
				mEmployeeKey.AddWhereParms( query, "@FK_Employee" );
			// Runs synchronously on the calling thread.
			DataTable dt = query.Run( );
			query.Close( );

			// No rows returns true, meaning no possible duplicate, with a null person.
			if (dt.Rows.Count == 0)
			{
				if (inShowSuccess)
				{
					MessageBox.Show( this, "No matches for this person.", "Verification Complete", MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
				return ( true, outPerson );
			}

			// In the list, alternate-name searches are coloured. A row is dark green when its
			// first or last name equals the typed one ignoring case, and dark cyan when one of
			// them contains it.
			if (inShowPersonList)
			{
				PKListDialog pkl = new PKListDialog( "Verification Match", "This person may already be in the database.  Select one of the people listed below or click Cancel to use the new entry.", false );
				pkl.Width = 700;

				pkl.AddColumn( "Last Name", (int) 100 );
				pkl.AddColumn( "First Name", (int) 100 );
				pkl.AddColumn( "Middle Name", (int) 100 );
				pkl.AddColumn( "Suffix", (int) 50 );
				pkl.AddColumn( "SSN", (int) 100 );
				pkl.AddColumn( "DOB", (int) 75 );
				pkl.AddColumn( "License", (int) 75 );
				foreach (DataRow row in dt.Rows)
				{
					string[] terms = {
						row.IsNull("LastName") ? "" : (row[ "LastName" ] as string),
						row.IsNull("FirstName") ? "" : (row[ "FirstName" ] as string),
						row.IsNull("MiddleName") ? "" : (row[ "MiddleName" ] as string),
						row.IsNull("Suffix") ? "" : (row[ "Suffix" ] as string),
						row.IsNull("SSN") ? "" : SSNFilter.Format( row[ "SSN" ] as string ),
						row.IsNull("DOB") ? "" : ((DateTime) row[ "DOB" ]).ToShortDateString( ),
						row.IsNull("Num1") ? "" : (row[ "Num1" ] as string) };
					var item = pkl.AddRow( row, terms );

					if (inExactOnly == false)
					{
						string fname = row["FirstName"] as string;
						string lname = row["LastName"] as string;
						if ((string.Compare(fname, t_FName.Text, StringComparison.OrdinalIgnoreCase) == 0) ||
							(string.Compare(lname, t_LName.Text, StringComparison.OrdinalIgnoreCase) == 0))
						{
							item.ForeColor = Color.DarkGreen;
						}
						else if (fname.Contains(t_FName.Text, StringComparison.OrdinalIgnoreCase) ||
						         lname.Contains(t_LName.Text, StringComparison.OrdinalIgnoreCase))
						{
							item.ForeColor = Color.DarkCyan;
						}
					}
				}
				if (pkl.ShowDialog( this ) != DialogResult.Cancel)
					outPerson = pkl.Selection;
			}
			// Any match returns false. The person is the row chosen from the list, or null when
			// the list was cancelled or not shown.
			return ( ex: (bool) false, person: (PrimaryKey) outPerson );
		}

		/// <summary>
		/// Adds the name without its leading characters that are not letters, so "1. Jon" becomes
		/// "Jon"; trailing characters are kept. Null, empty or letterless input adds nothing.
		/// </summary>
		private static void TrimName(string inName, List<string> aliases)
		{
			if (string.IsNullOrEmpty(inName))
			{
				return;
			}
		
		int i;
        for (i = 0; i < inName.Length; i++)
        {
            if (Char.IsLetter(inName[i]))
            {
                break;
            }
        }
        if (i >= inName.Length)
        {
            return;
        }
        aliases.Add(inName.Substring(i, inName.Length - i));
    }

		/// <summary>
		/// Asks the configured chat model for alternate spellings of a name, expecting a JSON
		/// object with a names array, and caches the result per name. An empty name returns a new
		/// empty list without caching, as do a missing client and an unsuccessful response. An
		/// exception during the request is logged, and the list gathered so far is cached, so that
		/// name is not asked about again in this process.
		/// </summary>
		public static async Task<List<string>> GetAltNames( ConnMgr inConnMgr, string inName )
		{
			if (string.IsNullOrEmpty(inName))
			{
				return new List<string>();
			}

			// A cached list is returned as the same instance, not a copy.
			foreach (var element in sNameCache)
			{
				if (element.Name.Equals(inName, StringComparison.OrdinalIgnoreCase))
					return element.AltNames;
			}

			bool valid = true;
			List<string> aliases = new List<string>();

			try
			{
				var client = HQ.ActionSys.ActionProcessor.OpenAI?.ChatCompletionService;
				if ( client == null )
				{
					return aliases;
				}

				// The model name comes from the server value CHATGPT_MODEL_ALTNAMES, and the
				// response format is set to a JSON object.
				ChatCompletionRequest request = new ChatCompletionRequest
				{
					Messages =
					[
						ChatMessage.CreateFromUser( "Generate a list of alternate spellings for the name '" + inName + "'. Return results in JSON format like this: { names: [\"string\"] }" ),
					],
					SetResponseFormatWithEnum = Forge.OpenAI.Models.Shared.ResponseFormats.JsonObject,
					Model = inConnMgr.GetServerValue( "CHATGPT_MODEL_ALTNAMES", "gpt-4o" )
				};

				var response = await client.GetAsync(request, default );

				if ( response == null || !response.IsSuccess)
				{
					return aliases;
				}

				// Only the first choice of the response is used.
				var all = response.Result.Choices[ 0 ].Message.Content.ToString( );

				if (all.Length == 0 )
				{
					return aliases;
				}

				// Text around the JSON is cut away: everything before the first { and after the
				// last }.
				if ( !all.StartsWith( "{" ) )
					all = all.Substring( all.IndexOf( '{' ) );

				if (!all.EndsWith("}"))
					all = all.Substring( 0, all.LastIndexOf('}') + 1 );


				// The names array is parsed first; if that fails, each line of the text is treated
				// as a name instead.
				try
				{
					var x1 = JsonConvert.DeserializeObject<JObject>(all);

					var x2 = x1["names"] as JArray;
					foreach ( var name in x2 )
					{
						TrimName( name.ToString(), aliases );
					}
				}
				catch (Exception)
				{
					if (!string.IsNullOrEmpty(all))
					{
						var x2 = all.Split('\n');
						foreach (string name in x2)
						{
							TrimName(name, aliases);
						}
					}
					else if ( response.Result.Choices[ 0 ].Message.ContentAsList != null )
					{
						foreach ( var name in response.Result.Choices[ 0 ].Message.ContentAsList )
						{
							TrimName( name.Text, aliases );
						}
					}
					else
					{
						valid = false;
						HQ.App.Logger.gLogger.Error( "OpenAI response is empty" );
					}
				}
			}
			catch (Exception ex)
			{
				HQ.App.Logger.gLogger.Error( ex, "OpenAI request failed" );
			}

			// valid turns false only when no usable content was found, and in that case nothing is
			// cached.
			if (valid)
			{
				NameCacheEntry cacheEntry = new NameCacheEntry();
				cacheEntry.Name = inName;
				cacheEntry.AltNames = aliases;
				sNameCache.Add(cacheEntry);
			}

			return aliases;
		}

		/// <summary>
		/// A true result means no match was found. Otherwise, if the user picked someone, the form
		/// switches to editing that record and reloads every tab.
		/// </summary>
		private async void b_Verify_Click( object sender, EventArgs e )
		{
			(bool vOverride, PrimaryKey key) = await Verify( true, true, false );
			if (vOverride)
				return;
			if (key == null)
				return;

			mEmployeeKey = key;
			await LoadData( );
		}

		private async void b_Camera_Click( object sender, EventArgs e )
		{
			// CreateCamera can return null, and then nothing happens.
			ICameraForm dlg = CameraForm.CreateCamera( mConnMgr,  "EditPerson" );
			if (dlg == null)
			{
				return;
			}
			if (dlg.ShowDialog( this ) == DialogResult.Cancel)
				return;

			// Without a photo object, as for a new person, the bytes wait in mPhotoData for
			// SavePhoto; otherwise the image is set on the photo now.
			if (mPhoto == null)
				mPhotoData = dlg.Photo;
			else
				await mPhoto.SetImage( dlg.Photo, false );
		}

		private void b_AddAddress_Click( object sender, EventArgs e )
		{
			// New, empty controls go into their panels for the user to fill, and SavePanels stores
			// them on save.
			AddressListControl item = new AddressListControl( mConnMgr, POI.EStyle.eEmployeeAddr );
			PanelHelper.InsertNewControl( item, p_Addresses, true, false );
		}

		private void b_AddPhone_Click( object sender, EventArgs e )
		{
			PhoneNumListControl item = new PhoneNumListControl( mConnMgr );
			PanelHelper.InsertNewControl( item, p_PhoneNums, true, false );
		}

		private void b_AddEmail_Click( object sender, EventArgs e )
		{
			EmailListControl item = new EmailListControl( mConnMgr );
			PanelHelper.InsertNewControl( item, p_Emails, true, false );
		}

		/// <summary>
		/// Each activation puts focus on the last-name box.
		/// </summary>
		private void EditPerson_Activated( object sender, EventArgs e )
		{
			t_LName.Focus( );
		}

		/// <summary>
		/// Scanning a document needs a saved person. Answering Yes runs the full save first, and a
		/// failed save stops the scan.
		/// </summary>
		private async void b_ScanID_Click( object sender, EventArgs e )
		{
			if (mEmployeeKey == null)
			{
				if (MessageBox.Show( this,
										"You must save this person before you can scan a document.",
										"Cannot Scan",
										MessageBoxButtons.YesNo,
										MessageBoxIcon.Question ) == DialogResult.No)
				{
					return;
				}
				if (!await DoSave())
				{
					return;
				}
			}
			// The document opens under the person-ID document type, with a caption naming today's
			// date.
			EditDocument dlg = new EditDocument( mConnMgr,
														kPersonIDDocTypeKey,
														"ID presented on " + DateTime.Today.ToShortDateString( ),
														PrimaryKey.EOwner.eEmployee,
														mEmployeeKey );
			dlg.ShowDialog( this );
		}

		/// <summary>
		/// Only stores the chosen classes and comments; DoSave performs the enrollment.
		/// </summary>
		private void b_Enroll_Click( object sender, EventArgs e )
		{
			EnrollStudent dlg = new EnrollStudent( mConnMgr, mEmployeeKey, false );
			if (dlg.ShowDialog( this ) == DialogResult.Cancel)
				return;

			mClasses = dlg.SelectedClasses;
			mClassComments = dlg.Comments;
		}

		private async void b_AssignPTSC_Click( object sender, EventArgs e )
		{
			await DoAssignPTSC( );
		}

		/// <summary>
		/// Saves a new person first, then assigns a PTSC when none exists or renews the current
		/// one, and refreshes the display.
		/// </summary>
		private async Task DoAssignPTSC( )
		{
			if (mEmployeeKey == null)
			{
				if (!await DoSave( ))
				{
					return;
				}
			}
			if ( mPTSC == null )
			{
				mPTSC = PTSC.Assign( mConnMgr, mEmployeeKey );
			}
			else
			{
				mPTSC.Renew( mConnMgr );
			}
			ShowPTSC( );
		}

		/// <summary>
		/// Resets pending photo changes and cancels a placeholder PTSC so nothing stays reserved,
		/// then closes with Cancel.
		/// </summary>
		private void b_Cancel_Click( object sender, EventArgs e )
		{
			mPhoto?.Reset( );
			if ((mPTSC != null) && mPTSC.Placeholder)
			{
				mPTSC.Cancel( mConnMgr );
			}
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Aliases need a saved key, so a new person is saved first, and a failed save stops here.
		/// </summary>
		private async void b_Aliases_Click( object sender, EventArgs e )
		{
			if (mEmployeeKey == null)
			{
				if (!await DoSave( ))
				{
					return;
				}
			}
			EmpAliases dlg = new EmpAliases( mConnMgr, mEmployeeKey );
			dlg.ShowDialog( this );
		}

		private void dt_DOB_ValueChanged( object sender, EventArgs e )
		{
			CalcAge();
		}

		/// <summary>
		/// The button has two modes. While the box is locked, a click clears and enables the box,
		/// relabels the button Gen and sets mResetPassword so that the next save hashes what is
		/// typed. Once the box is enabled, each click draws two random values from 0 to 4094 and
		/// joins them as lowercase hex, so 2748 and 255 give abc-ff. The text is then selected for
		/// copying.
		/// </summary>
		private void b_UnlockPwd_Click( object sender, EventArgs e )
		{
			if (t_Password.Enabled)
			{
				int c1 = System.Security.Cryptography.RandomNumberGenerator.GetInt32(4095);
				int c2 = System.Security.Cryptography.RandomNumberGenerator.GetInt32(4095);
				string pwd = $"{c1:X}-{c2:X}".ToLower();

				t_Password.Text = pwd;
				t_Password.Focus( );
				t_Password.SelectAll( );
			}
			else
			{
				b_UnlockPwd.Image = null;
				b_UnlockPwd.Text = "Gen";
				t_Password.Text = "";
				t_Password.Enabled = true;
				mResetPassword = true;
			}
		}

	}
}
