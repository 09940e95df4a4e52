/*
 * Lists one employee's counseling statements that are not hidden and lets the user add, edit,
 * print, hide, re-open them and edit their access lists. LoadData fills the list once from the
 * counselstmts table and keeps only rows the access check allows to be listed. Each list item is a
 * PKListItem carrying the row key, and every action works on the first selected item. Add and edit
 * open EditCounselingStatement and rebuild the item from the dialog's values. Hide and re-open
 * update the table directly, then write a history entry and an event for the employee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace HQ
{
	public class CounselingStatements : System.Windows.Forms.Form
	{
		private ConnMgr			mConnMgr;
		private PrimaryKey		mEmployeeKey;
		private System.Windows.Forms.ListView lv_Reports;
		private System.Windows.Forms.ColumnHeader ch_Title;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.ColumnHeader ch_Date;
		private System.Windows.Forms.Button b_Print;
		private System.Windows.Forms.ColumnHeader ch_Status;
		private System.Windows.Forms.Button b_Hide;
		private System.Windows.Forms.Button b_Reopen;
		private System.Windows.Forms.Button b_ACL;
		private System.ComponentModel.Container components;

		/// <summary>
		/// A non-null employee name is appended to the resource title, so "Title" becomes "Title -
		/// Name".
		/// </summary>
		public CounselingStatements(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, string inEmployeeName)
		{
			InitializeComponent();
			
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			if (inEmployeeName != null)
			{
				this.Text = string.Format("{0} - {1}", this.Text, inEmployeeName);
			}

			new StringSorter ( lv_Reports, -1, true );
			// Column 2 is the date column, because the columns are added as title, status, date.
			new DateSorter ( lv_Reports, -1, new int[] { 2 } );
			// Hide also rechecks this permission when clicked; disabling the button just makes the
			// refusal visible.
			this.b_Hide.Enabled = mConnMgr.Allows ( Permissions.kHideCounselStmts );
			LoadData ();
		}

		/// <summary>
		/// Builds the item text in column order: summary, status, then the date in short form.
		/// </summary>
		protected PKListItem CreateLVI ( PrimaryKey inKey, string inStatus, string inSummary, PrimaryKey inEmployeeKey,
											System.DateTime inDate )
		{
			string[] theText = new string[] { inSummary, inStatus,
												inDate.ToShortDateString () };
			return new PKListItem ( inKey, theText );
		}

		/// <summary>
		/// Closed outranks Served: a row with both flags true shows "Closed". A null FK_Employees
		/// gives a null employee key instead of a failure.
		/// </summary>
		protected PKListItem CreateLVI ( DataRow inRow )
		{
			PrimaryKey theEmployeeKey = null;
			if ( !inRow.IsNull ( "FK_Employees" ) )
			{
				theEmployeeKey = new PrimaryKey ( inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown );
			}
			string theStatus = "Open";
			if ( Query.ExtractBool ( inRow, "Served", false ) )
			{
				theStatus = "Served";
			}
			if ( Query.ExtractBool ( inRow, "Closed", false ) )
			{
				theStatus = "Closed";
			}
			return CreateLVI ( new PrimaryKey ( inRow, PrimaryKey.EOwner.eUnknown ), theStatus, inRow["Summary"] as string, theEmployeeKey,
								(System.DateTime)inRow["IncidentDate"] );
		}

		/// <summary>
		/// Closed and served rows sort after open ones, with the newest incident first within each
		/// group. Items are added without clearing the list first, so this runs once, from the
		/// constructor.
		/// </summary>
		protected void LoadData ()
		{
			string theSQL = "SELECT " + PrimaryKey.KeyFields + ",Summary,IncidentDate,Served,Closed,FK_Employees FROM counselstmts"
							+ " WHERE FK_Employees=@FK_Employees AND Hidden=@Hidden"
							+ " ORDER BY Closed, Served, IncidentDate DESC";
			Query theQuery = new Query ( mConnMgr, theSQL, "counselstmts", false);
			mEmployeeKey.AddWhereParms ( theQuery, "@FK_Employees" );
			theQuery.AddInputParameter ( "@Hidden", false );
			System.Data.DataTable theTable = theQuery.Run ();
			// The table is already filled by Run, so the query can be closed before the loop.
			theQuery.Close ();

			foreach ( System.Data.DataRow theRow in theTable.Rows )
			{
				PKListItem theLVI = CreateLVI ( theRow );
				// Rows that fail the list permission are skipped without notice.
				if ( AccessControl.Allow ( theLVI.Key, PrimaryKey.EOwner.eCounselingStmt,
											 AccessControl.EACLPerms.eList ) )
				{
					this.lv_Reports.Items.Add ( theLVI );
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CounselingStatements));
			this.lv_Reports = new System.Windows.Forms.ListView();
			this.ch_Title = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.ch_Date = new System.Windows.Forms.ColumnHeader();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Print = new System.Windows.Forms.Button();
			this.b_Hide = new System.Windows.Forms.Button();
			this.b_Reopen = new System.Windows.Forms.Button();
			this.b_ACL = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lv_Reports
			//
			resources.ApplyResources(this.lv_Reports, "lv_Reports");
			this.lv_Reports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Title,
            this.ch_Status,
            this.ch_Date});
			this.lv_Reports.FullRowSelect = true;
			this.lv_Reports.Name = "lv_Reports";
			this.lv_Reports.UseCompatibleStateImageBehavior = false;
			this.lv_Reports.View = System.Windows.Forms.View.Details;
			this.lv_Reports.DoubleClick += new System.EventHandler(this.lv_Reports_DoubleClick);
			//
			// ch_Title
			//
			resources.ApplyResources(this.ch_Title, "ch_Title");
			//
			// ch_Status
			//
			resources.ApplyResources(this.ch_Status, "ch_Status");
			//
			// ch_Date
			//
			resources.ApplyResources(this.ch_Date, "ch_Date");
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
			// b_Print
			//
			resources.ApplyResources(this.b_Print, "b_Print");
			this.b_Print.Name = "b_Print";
			this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
			//
			// b_Hide
			//
			resources.ApplyResources(this.b_Hide, "b_Hide");
			this.b_Hide.Name = "b_Hide";
			this.b_Hide.Click += new System.EventHandler(this.b_Hide_Click);
			//
			// b_Reopen
			//
			resources.ApplyResources(this.b_Reopen, "b_Reopen");
			this.b_Reopen.Name = "b_Reopen";
			this.b_Reopen.Click += new System.EventHandler(this.b_Reopen_Click);
			//
			// b_ACL
			//
			resources.ApplyResources(this.b_ACL, "b_ACL");
			this.b_ACL.Name = "b_ACL";
			this.b_ACL.Click += new System.EventHandler(this.b_ACL_Click);
			//
			// CounselingStatements
			//
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.b_ACL);
			this.Controls.Add(this.b_Reopen);
			this.Controls.Add(this.b_Hide);
			this.Controls.Add(this.b_Print);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Reports);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CounselingStatements";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Requires a selection and view permission. On any result other than Cancel, the old item
		/// is removed and a new one, built from the dialog's values with the same status precedence
		/// as CreateLVI, is added at the end.
		/// </summary>
		protected void DoEdit ()
		{
			if ( this.lv_Reports.SelectedItems.Count == 0 )
			{
				return;
			}
			PKListItem theLVI = (PKListItem)this.lv_Reports.SelectedItems[0];
			if ( AccessControl.Deny ( theLVI.Key, PrimaryKey.EOwner.eCounselingStmt,
										AccessControl.EACLPerms.eView ) )
			{
				return;
			}

			EditCounselingStatement theDlg = new EditCounselingStatement ( mConnMgr, theLVI.Key, mEmployeeKey );
			if ( theDlg.ShowDialog ( this ) == System.Windows.Forms.DialogResult.Cancel )
			{
				return;
			}
			this.lv_Reports.Items.Remove ( theLVI );
			string theStatus = "Open";
			if ( theDlg.IsServed )
			{
				theStatus = "Served";
			}
			if ( theDlg.IsClosed )
			{
				theStatus = "Closed";
			}
			theLVI = CreateLVI ( theDlg.Key, theStatus, theDlg.Summary, theDlg.Employee, theDlg.IncidentDate );
			this.lv_Reports.Items.Add ( theLVI );
		}

		private void lv_Reports_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit ();
		}

		/// <summary>
		/// A null key tells the editor to create a new statement for this employee. The new item is
		/// appended, not placed in sorted order.
		/// </summary>
		private void b_Add_Click(object sender, System.EventArgs e)
		{
			if ( !mConnMgr.Allows ( Permissions.kCreateCounselStmts ) )
			{
				return;
			}

			EditCounselingStatement theDlg = new EditCounselingStatement ( mConnMgr, null, mEmployeeKey );
			if ( theDlg.ShowDialog ( this ) == System.Windows.Forms.DialogResult.Cancel )
			{
				return;
			}
			string theStatus = "Open";
			if ( theDlg.IsServed )
			{
				theStatus = "Served";
			}
			if ( theDlg.IsClosed )
			{
				theStatus = "Closed";
			}
			PKListItem theLVI = CreateLVI ( theDlg.Key, theStatus, theDlg.Summary, theDlg.Employee, theDlg.IncidentDate );
			this.lv_Reports.Items.Add ( theLVI );
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit ();
		}

		/// <summary>
		/// Prints the first selected statement. No access check is made here, unlike edit, hide and
		/// re-open.
		/// </summary>
		private void b_Print_Click(object sender, System.EventArgs e)
		{
			if ( this.lv_Reports.SelectedItems.Count == 0 )
			{
				return;
			}
			PKListItem theLVI = (PKListItem)this.lv_Reports.SelectedItems[0];
			Employee.PrintCounselingStatement ( mConnMgr, theLVI.Key, false );
		}

		/// <summary>
		/// Needs the global hide permission, edit access to the item, a Yes answer and a non-empty
		/// reason. A No or a blank reason returns before anything is written.
		/// </summary>
		private void b_Hide_Click(object sender, System.EventArgs e)
		{
			if ( !mConnMgr.Allows ( Permissions.kHideCounselStmts ) )
			{
				return;
			}
			if ( this.lv_Reports.SelectedItems.Count == 0 )
			{
				return;
			}
			PKListItem theLVI = (PKListItem)this.lv_Reports.SelectedItems[0];
			if ( AccessControl.Deny ( theLVI.Key, PrimaryKey.EOwner.eCounselingStmt,
										AccessControl.EACLPerms.eEdit ) )
			{
				return;
			}
			GetComment theDlg = new GetComment ( GetComment.EButtonStyle.eYesNo, "Hide Counseling Statement",
													"Are you sure you want to hide this counseling statement?  If so, you must provide a reason for hiding it.",
													null, null );
			if ( theDlg.ShowDialog ( this ) == System.Windows.Forms.DialogResult.No )
			{
				return;
			}
			if ( theDlg.Comment.Length == 0 )
			{
				return;
			}
			string theSQL = "UPDATE counselstmts SET Hidden=@Hidden"
							+ " WHERE " + PrimaryKey.WhereClause;
			NonQuery theQuery = new NonQuery ( mConnMgr, theSQL );
			theQuery.AddInputParameter ( "@Hidden", true );
			theLVI.Key.AddWhereParms ( theQuery );
			theQuery.Run ();
			theQuery.Close ();
			// The item's Text is its first column, the summary, so the details are the summary, a
			// newline, then the reason.
			string theDetails = theLVI.Text + "\n" + theDlg.Comment;
			Employee.AddHistoryEntry ( mEmployeeKey, mConnMgr, Employee.EEvents.eCSHidden, "Counseling Statement Hidden",
										theDetails );
			Employee.RecordEvent ( mEmployeeKey, mConnMgr, Employee.EEvents.eCSHidden, theDetails );
			// The row is now Hidden, so removing it keeps the list matching what LoadData would
			// show.
			this.lv_Reports.Items.Remove ( theLVI );
		}

		/// <summary>
		/// Needs the same checks as hide. Only Closed is cleared; Served keeps its value.
		/// </summary>
		private void b_Reopen_Click(object sender, System.EventArgs e)
		{
			if ( !mConnMgr.Allows ( Permissions.kReopenCounselStmts ) )
			{
				return;
			}
			if ( this.lv_Reports.SelectedItems.Count == 0 )
			{
				return;
			}
			PKListItem theLVI = (PKListItem)this.lv_Reports.SelectedItems[0];
			if ( AccessControl.Deny ( theLVI.Key, PrimaryKey.EOwner.eCounselingStmt,
										AccessControl.EACLPerms.eEdit ) )
			{
				return;
			}
			GetComment theDlg = new GetComment ( GetComment.EButtonStyle.eYesNo, "Re-open Counseling Statement",
													"Are you sure you want to re-open this counseling statement?  If so, you must provide a reason for opening it.",
													null, null );
			if ( theDlg.ShowDialog ( this ) == System.Windows.Forms.DialogResult.No )
			{
				return;
			}
			if ( theDlg.Comment.Length == 0 )
			{
				return;
			}
			string theSQL = "UPDATE counselstmts SET Closed=@Closed"
							+ " WHERE " + PrimaryKey.WhereClause;
			NonQuery theQuery = new NonQuery ( mConnMgr, theSQL );
			theQuery.AddInputParameter ( "@Closed", false );
			theLVI.Key.AddWhereParms ( theQuery );
			theQuery.Run ();
			theQuery.Close ();
			string theDetails = theLVI.Text + "\n" + theDlg.Comment;
			Employee.AddHistoryEntry ( mEmployeeKey, mConnMgr, Employee.EEvents.eCSReopened, "Counseling Statement Re-opened",
										theDetails );
			Employee.RecordEvent ( mEmployeeKey, mConnMgr, Employee.EEvents.eCSReopened, theDetails,
									theLVI.Key, PrimaryKey.EOwner.eCounselingStmt );
			// The edit dialog then opens on the still-selected item. The list shows the new status
			// only if that dialog is not cancelled.
			DoEdit ();
		}

		/// <summary>
		/// Offers every permission bit for the selected statement. The dialog's result is ignored
		/// and the list is not reloaded.
		/// </summary>
		private void b_ACL_Click(object sender, System.EventArgs e)
		{
			if ( this.lv_Reports.SelectedItems.Count == 0 )
			{
				return;
			}
			PKListItem theLVI = (PKListItem)this.lv_Reports.SelectedItems[0];
			List<AccessControl.ACLMap> theMap = AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask,
																		"Counseling Statement");
			HQ.ACL.EditACLs theDlg = new HQ.ACL.EditACLs ( mConnMgr, theLVI.Key, PrimaryKey.EOwner.eCounselingStmt,
															theMap );
			theDlg.ShowDialog ( this );
		}
	}
}
