/*
 * Searches employee, client-contact and scheduled-exam records for the phone numbers or e-mail
 * addresses typed into one box, and lists matches in four columns (last name, first name, type,
 * number or address). The Search button runs DoSearch, which clears the list and, for non-empty
 * input, runs the phone search and then the e-mail search. Both searches split the input on commas
 * and semicolons, and each one adds rows only for the record kinds that the connection's
 * permissions allow. Each row is a PKListItem tagged with an EmployeeKey or a ContactKey, and the
 * Dial and Edit buttons choose their action by that item type. The white-pages button opens an
 * external reverse-lookup web page for each entered number.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Concurrent;
using HQ.Data_Access;

namespace HQ
{
    /// <summary>
    /// Summary description for ReversePhoneLookup.
    /// </summary>
    public class ReversePhoneLookup : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds the search text, which may contain several numbers or addresses separated by ','
		/// or ';'.
		/// </summary>
		private System.Windows.Forms.TextBox t_Number;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ColumnHeader ch_LastName;
		private System.Windows.Forms.ColumnHeader ch_FirstName;
		private System.Windows.Forms.ColumnHeader ch_Type;
		private System.Windows.Forms.Button b_Search;
		private System.Windows.Forms.Button b_Close;
		private System.Windows.Forms.ColumnHeader ch_Number;
		/// <summary>
		/// Result rows are PKListItem&lt;EmployeeKey&gt; or PKListItem&lt;ContactKey&gt;, and
		/// SubItems[3] always holds the number or address column read by b_Dial_Click.
		/// </summary>
		private System.Windows.Forms.ListView lv_Results;
		private System.Windows.Forms.Button b_WhitePages;
		private System.Windows.Forms.Button b_Dial;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Used to build every Query, to check permissions before each lookup, and passed on to the
        /// dialogs opened from the results.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// Kept only to pass to EditEmployee.GetWindow.
        /// </summary>
        private MainForm mMainForm;

		public ReversePhoneLookup( ConnMgr inConnMgr, MainForm inMainForm )
		{
			InitializeComponent();

            mConnMgr = inConnMgr;
            mMainForm = inMainForm;
		}

        /// <summary>
        /// Clears old results before the empty-text check, so an empty search leaves the list empty
        /// rather than showing stale rows.
        /// </summary>
        protected void DoSearch()
        {
            // Selecting the text lets the user type the next number straight over the previous
            // one.
            t_Number.SelectAll();
            lv_Results.Items.Clear();

            if ( t_Number.Text.Length == 0 )
                return;

            SearchForPhoneNumbers();

            SearchForEmailAddresses();
        }

        /// <summary>
        /// Uses one Query object for everything: it is created by the first permitted lookup and
        /// then reused through Reset for each later statement and each later input segment, and it
        /// is closed once at the end.
        /// </summary>
        protected void SearchForPhoneNumbers()
        {
            Query query = null;

            char[] delims = new char[] { ',', ';' };
            foreach ( string num in t_Number.Text.Split( delims ) )
            {
                // should eliminate all non-numeric characters
                string number = PhoneNumFilter.Strip( num );
                // Segments that strip to nothing, such as the empty piece after a trailing comma,
                // are skipped.
                if ( number.Length == 0 )
                    continue;

                // Prefix match: "5551234" becomes "5551234%", so LIKE also matches stored numbers
                // that continue past those digits, such as "55512345678".
                string wildNumber = number + "%";

                if ( mConnMgr.Allows( Permissions.kEmployee_View ) )
                {
                    string q1 = "SELECT phonenums.Number, phonenums.PK_Index, employees.FirstName, employees.LastName, employees.PK_Index AS EmployeeKey, Status, Classification " +
                        "FROM phonenums INNER JOIN employees ON phonenums.FK_Employees=employees.PK_Index WHERE Number LIKE @Number";
                    query = new Query( mConnMgr, q1, "PhoneNums" );
                    query.AddInputParameter( "@Number", wildNumber );

                    foreach ( DataRow row in query.Run().Rows )
                    {
                        // Unboxing through long requires the Status and Classification columns to
                        // come back as 64-bit integers; any other boxed type throws
                        // InvalidCastException.
                        Employee.EStatus status = (Employee.EStatus)(long)row["Status"];
                        Employee.EClassification type = (Employee.EClassification)(long)row["Classification"];

                        string[] subItems = new string[] {
                            row["LastName"] as string,
                            row["FirstName"] as string,
                            String.Format( "{0} {1}", Employee.Status(type,status), Employee.Classification(type) ),
                            PhoneNumFilter.Format( row["Number"] as string )    // we didn't know anything about this number before, so just assume this is OK
                        };

                        // Typing the item as PKListItem<EmployeeKey> is what later routes Dial to
                        // CallNotes and Edit to EditEmployee.
                        PKListItem<EmployeeKey> newLI = new PKListItem<EmployeeKey>( row, subItems );
                        newLI.Data = new EmployeeKey( row, "EmployeeKey" );
                        lv_Results.Items.Add( newLI );
                    }
                }

                if ( mConnMgr.Allows( Permissions.kClient_View ) )
                {
                    string q2 = "SELECT phonenums.Number, phonenums.PK_Index, contacts.FName, contacts.LName, contacts.Title, clients.Name, clients.PK_Index AS ClientKey " +
                        "FROM phonenums INNER JOIN contacts ON phonenums.FK_Contacts=contacts.PK_Index INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index WHERE Number LIKE @Number";
                    // Query is still null here only if the employee lookup was not permitted;
                    // otherwise the existing object is reset to the new SQL and its parameter is
                    // added again below.
                    if ( query == null )
                        query = new Query( mConnMgr, q2, "PhoneNums" );
                    else
                        query.Reset( q2 );
                    query.AddInputParameter( "@Number", wildNumber );
                    foreach ( DataRow row in query.Run().Rows )
                    {
                        string lName = row["LName"] as string;
                        string fName = row["FName"] as string;
                        // A contact with no last name is shown by its title and client name
                        // instead of its person name.
                        if ( lName.Length == 0 )
                        {
                            lName = row["Title"] as string;
                            fName = row["Name"] as string;
                        }
                        string[] subItems = new string[] { lName, fName, "contact", PhoneNumFilter.Format( row["Number"] as string ) };    // we didn't know anything about this number before, so just assume this is OK
                        PKListItem<ContactKey> newLI = new PKListItem<ContactKey>( row, subItems );
                        newLI.Data = new ContactKey( row, "ClientKey" );
                        lv_Results.Items.Add( newLI );
                    }
                }

                if ( mConnMgr.Allows( Permissions.kPolygraphs ) )
                {
                    // The second condition matches rows whose PhoneNum equals the formatted form
                    // of the digits, which the digit-only prefix would miss if the stored value
                    // contains formatting characters; DISTINCT and the descending date order list
                    // the most recent exams first.
                    string q4 = "SELECT DISTINCT PhoneNum AS Number, sch_polygraph.PK_Index, FirstName AS FName, LastName AS LName,sch_polygraph.DateTime " +
                        "FROM sch_polygraph " +
                        "WHERE (PhoneNum LIKE @Number) OR (PhoneNum = @NumberFormat) " +
                        "ORDER BY DateTime DESC";
                    if ( query == null )
                        query = new Query( mConnMgr, q4, "sch_polygraph" );
                    else
                        query.Reset( q4 );
                    query.AddInputParameter( "@Number", wildNumber );
                    query.AddInputParameter( "@NumberFormat", PhoneNumFilter.Format( number ) );
                    DataTable ret = query.Run();
                    foreach ( DataRow row in ret.Rows )
                    {
                        string lName = row["LName"] as string;
                        string fName = row["FName"] as string;
                        DateTime polyDate = (DateTime)row["DateTime"];
                        string[] subItems = new string[] { lName, fName, "Scheduled Exam (" + polyDate.ToShortDateString() + ")", PhoneNumFilter.Format( row["Number"] as string ) };
                        // These exam rows are typed as contact items, so Dial handles them the way
                        // it handles contacts.
                        PKListItem<ContactKey> newLI = new PKListItem<ContactKey>( row, subItems );
                        lv_Results.Items.Add( newLI );
                    }
                }
            }

            // Query stays null when no permission was granted or every segment stripped to
            // nothing, hence the null-conditional close.
            query?.Close();
        }

        /// <summary>
        /// Unlike the phone search, the segments are not stripped here; each is used as typed plus
        /// a wildcard. Two Query objects are created up front, reset for each segment, and closed
        /// after the loop whether or not any lookup was permitted.
        /// </summary>
        protected void SearchForEmailAddresses()
        {
            string q1 = "SELECT emails.Address, emails.PK_Index, employees.FirstName, employees.LastName, employees.PK_Index AS EmployeeKey, Status, Classification " +
                "FROM emails INNER JOIN employees ON emails.FK_Employees=employees.PK_Index WHERE Address LIKE @Address";
            Query qEmployees = new Query( mConnMgr, q1, "emails" );

            string q2 = "SELECT emails.Address, emails.PK_Index, contacts.FName, contacts.LName, contacts.Title, clients.Name, contacts.PK_Index AS ContactKey " +
                "FROM emails INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index WHERE Address LIKE @Address";
            Query qContacts = new Query( mConnMgr, q2, "emails" );

            char[] delims = new char[] { ',', ';' };
            foreach ( string addr in t_Number.Text.Split( delims ) )
            {
                // For example, "jo" becomes "jo%", which matches any address that starts with
                // "jo".
                string wildAddr = addr + "%";

                if ( mConnMgr.Allows( Permissions.kEmployee_View ) )
                {
                    qEmployees.Reset( q1 );
                    qEmployees.AddInputParameter( "@Address", wildAddr );
                    foreach ( DataRow row in qEmployees.Run().Rows )
                    {
                        Employee.EStatus status = (Employee.EStatus)(long)row["Status"];
                        Employee.EClassification type = (Employee.EClassification)(long)row["Classification"];

                        string[] subItems = new string[] {
                            row["LastName"] as string,
                            row["FirstName"] as string,
                            String.Format( "{0} {1}", Employee.Status(type,status), Employee.Classification(type) ),
                            row["Address"] as string
                        };

                        PKListItem<EmployeeKey> newLI = new PKListItem<EmployeeKey>( row, subItems );
                        newLI.Data = new EmployeeKey( row, "EmployeeKey" );
                        lv_Results.Items.Add( newLI );
                    }
                }

                if ( mConnMgr.Allows( Permissions.kClient_View ) )
                {
                    qContacts.Reset( q2 );
                    qContacts.AddInputParameter( "@Address", wildAddr );
                    foreach ( DataRow row in qContacts.Run().Rows )
                    {
                        string lName = row["LName"] as string;
                        string fName = row["FName"] as string;
                        string cName = row["Name"] as string;
                        // Contacts show as "Last, First"; with no last name, the display becomes
                        // "client name, title" instead.
                        string name = String.Format( "{0}, {1}", lName, fName );
                        if ( lName.Length == 0 )
                        {
                            lName = row["Title"] as string;
                            fName = row["Name"] as string;
                            name = String.Format( "{0}, {1}", fName, lName );
                        }
                        // Column order differs from the phone search: the client name goes in the
                        // first column and the combined person name in the second.
                        string[] subItems = new string[] { cName, name, "contact", row["Address"] as string };
                        PKListItem<ContactKey> newLI = new PKListItem<ContactKey>( row, subItems );
                        newLI.Data = new ContactKey( row, "ContactKey" );
                        lv_Results.Items.Add( newLI );
                    }
                }
            }

            qEmployees.Close();
            qContacts.Close();
        }

        /// <summary>
        /// Empty subclasses exist only so that list items can be told apart by their generic type
        /// argument.
        /// </summary>
        protected class EmployeeKey : PrimaryKey
        {
            public EmployeeKey( DataRow inRow, string inField )
                : base( inRow, inField )
            { }
        }

        protected class ContactKey : PrimaryKey
        {
            public ContactKey( DataRow inRow, string inField )
                : base( inRow, inField )
            { }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(  disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReversePhoneLookup));
			this.t_Number = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lv_Results = new System.Windows.Forms.ListView();
			this.ch_LastName = new System.Windows.Forms.ColumnHeader();
			this.ch_FirstName = new System.Windows.Forms.ColumnHeader();
			this.ch_Type = new System.Windows.Forms.ColumnHeader();
			this.ch_Number = new System.Windows.Forms.ColumnHeader();
			this.b_Search = new System.Windows.Forms.Button();
			this.b_Close = new System.Windows.Forms.Button();
			this.b_WhitePages = new System.Windows.Forms.Button();
			this.b_Dial = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// t_Number
			// 
			resources.ApplyResources(this.t_Number, "t_Number");
			this.t_Number.Name = "t_Number";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lv_Results
			// 
			resources.ApplyResources(this.lv_Results, "lv_Results");
			this.lv_Results.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_LastName,
            this.ch_FirstName,
            this.ch_Type,
            this.ch_Number});
			this.lv_Results.FullRowSelect = true;
			this.lv_Results.Name = "lv_Results";
			this.lv_Results.UseCompatibleStateImageBehavior = false;
			this.lv_Results.View = System.Windows.Forms.View.Details;
			// 
			// ch_LastName
			// 
			resources.ApplyResources(this.ch_LastName, "ch_LastName");
			// 
			// ch_FirstName
			// 
			resources.ApplyResources(this.ch_FirstName, "ch_FirstName");
			// 
			// ch_Type
			// 
			resources.ApplyResources(this.ch_Type, "ch_Type");
			// 
			// ch_Number
			// 
			resources.ApplyResources(this.ch_Number, "ch_Number");
			// 
			// b_Search
			// 
			resources.ApplyResources(this.b_Search, "b_Search");
			this.b_Search.Name = "b_Search";
			this.b_Search.Click += new System.EventHandler(this.b_Search_Click);
			// 
			// b_Close
			// 
			resources.ApplyResources(this.b_Close, "b_Close");
			this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Close.Name = "b_Close";
			// 
			// b_WhitePages
			// 
			resources.ApplyResources(this.b_WhitePages, "b_WhitePages");
			this.b_WhitePages.Name = "b_WhitePages";
			this.b_WhitePages.Click += new System.EventHandler(this.b_WhitePages_Click);
			// 
			// b_Dial
			// 
			resources.ApplyResources(this.b_Dial, "b_Dial");
			this.b_Dial.Name = "b_Dial";
			this.b_Dial.Click += new System.EventHandler(this.b_Dial_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// ReversePhoneLookup
			// 
			this.AcceptButton = this.b_Search;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Close;
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Dial);
			this.Controls.Add(this.b_WhitePages);
			this.Controls.Add(this.b_Close);
			this.Controls.Add(this.b_Search);
			this.Controls.Add(this.lv_Results);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.t_Number);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ReversePhoneLookup";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        private void b_Search_Click( object sender, System.EventArgs e )
        {
            DoSearch();
        }

        /// <summary>
        /// Opens one browser page per comma- or semicolon-separated entry, passing only the
        /// stripped digits.
        /// </summary>
        private void b_WhitePages_Click( object sender, System.EventArgs e )
        {
            char[] delims = new char[] { ',', ';' };
            foreach ( string num in t_Number.Text.Split( delims ) )
            {
                // should eliminate all non-numeric characters
                string number = PhoneNumFilter.Strip( num );
                // UseShellExecute makes the operating system open the URL with the default browser
                // instead of trying to run it as a program.
                Process.Start( new ProcessStartInfo( "http://www.whitepages.com/10001/search/ReversePhone?phone=" + number ) { UseShellExecute = true } );
            }
        }

        /// <summary>
        /// Acts only when exactly one row is selected. Employee rows open CallNotes with the
        /// employee key and row key, while contact rows open VOIPDial with the displayed number.
        /// </summary>
        private void b_Dial_Click( object sender, System.EventArgs e )
        {
            if ( lv_Results.SelectedItems.Count != 1 )
                return;

            if ( lv_Results.SelectedItems[0] is PKListItem<EmployeeKey> )
            {
                PKListItem<EmployeeKey> pkli = (PKListItem<EmployeeKey>)lv_Results.SelectedItems[0];

                // Rows with an empty number or address column are ignored.
                if ( pkli.SubItems[3].Text.Length == 0 )
                    return;

                // Builds the "Last, First" label from the first two columns.
                string terseName = String.Format( "{0}, {1}", pkli.SubItems[0].Text, pkli.SubItems[1].Text );
                CallNotes dial = new CallNotes( mConnMgr, pkli.Data, pkli.Key, terseName );
                dial.ShowDialog( this );
            }
            else if ( lv_Results.SelectedItems[0] is PKListItem<ContactKey> )
            {
                PKListItem<ContactKey> pkli = (PKListItem<ContactKey>)lv_Results.SelectedItems[0];

                if ( pkli.SubItems[3].Text.Length == 0 )
                    return;

                VOIPDial dial = new VOIPDial( mConnMgr, pkli.SubItems[3].Text );
                dial.ShowDialog( this );
            }
        }

        /// <summary>
        /// Acts only when exactly one row is selected. Employee rows use EditEmployee.GetWindow,
        /// and contact rows open a modal EditContact.
        /// </summary>
        private void b_Edit_Click( object sender, System.EventArgs e )
        {
            if ( lv_Results.SelectedItems.Count != 1 )
                return;

            if ( lv_Results.SelectedItems[0] is PKListItem<EmployeeKey> )
            {
                PKListItem<EmployeeKey> pkli = (PKListItem<EmployeeKey>)lv_Results.SelectedItems[0];

                Form win = EditEmployee.GetWindow( pkli.Data, mConnMgr, mMainForm );
                // Brings the returned window forward; when GetWindow returns null, nothing further
                // happens here.
                if ( win != null )
                {
                    win.BringToFront();
                    return;
                }
            }
            else if ( lv_Results.SelectedItems[0] is PKListItem<ContactKey> )
            {
                PKListItem<ContactKey> pkli = (PKListItem<ContactKey>)lv_Results.SelectedItems[0];

                EditContact ec = new EditContact( mConnMgr, pkli.Data, null );
                ec.ShowDialog( this );
            }
        }
    }
}
