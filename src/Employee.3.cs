/*
 * Manages a person's move between applicant, employee and contractor records in the employees
 * table, and gathers the supervisors and contacts that apply to an employee, device or shift.
 * GetStatus reads the stored classification, status, division and checklist flag. Hire and
 * ContractWith build on it: they check permissions, show a comment dialog and an effective-date
 * dialog, then write every change in one UPDATE and record an event and a history entry. Hire also
 * draws on GetSSN, AssignPIN, GetNextEmployeeID and the authorization checks, which may insert
 * authorization rows. The supervisor lookups pass one shared Query object through helper methods
 * that append to a list, and dedupe that list at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Security.Cryptography;

namespace HQ
{
	public partial class Employee : System.IDisposable
	{
		/// <summary>
		/// Attempts to read the Status, Classification and Division of a person based on the its primary key.
		/// </summary>
		/// <param name="inConnMgr"></param>
		/// <param name="inKey"></param>
		/// <param name="outClass"></param>
		/// <param name="outStatus"></param>
		/// <param name="outDivision"></param>
		/// <returns>Returns true if records found (even if some values are null); otherwise false.</returns>

		public static bool GetStatus( ConnMgr inConnMgr, PrimaryKey inKey, out EClassification outClass, out EStatus outStatus, out PrimaryKey outDivision, out bool outChecklistComplete)
			{
			// The out values are set before any query runs, so a caller that gets false still sees
			// the unknown or empty defaults rather than unassigned values.
			outClass = EClassification.eUnknown;
			outStatus = EStatus.eUnknown;
			outDivision = null;
			outChecklistComplete = false;

			// PrimaryKey.WhereClause supplies the key condition, and inKey.AddWhereParms binds its
			// parameters to the same Query, so the two calls must always be used together.
			String szSQL = "Select Classification,Status,FK_Divisions,Chk_Complete " +
				"FROM employees WHERE " + PrimaryKey.WhereClause;
			Query sc = new Query( inConnMgr, szSQL, "employees", false );
			inKey.AddWhereParms( sc );

			DataTable dt = sc.Run();
			sc.Close();

			// Anything other than exactly one row, whether none or duplicates, counts as not found
			// and returns false.
			if( dt.Rows.Count != 1 )
				return false;

			DataRow dr = dt.Rows[0];

			// The columns are unboxed as Int64 before the enum cast, so a stored value of any
			// other CLR type would throw here rather than return false.
			outClass = (EClassification)(Int64)dr["Classification"];
			outStatus = (EStatus)(Int64)dr["Status"];
			// A null division leaves outDivision null, which later lets Hire and ContractWith tell
			// whether the dialog changed the division.
			if( !dr.IsNull( "FK_Divisions" ) )
				outDivision = new PrimaryKey( dr, "FK_Divisions", PrimaryKey.EOwner.eUnknown);

			// The checklist flag is read through Query.ExtractBool with false as the fallback, so
			// a missing value reads as an incomplete checklist.
			outChecklistComplete = Query.ExtractBool( dr, "Chk_Complete", false );

			return true;
			}

		/// <summary>
		/// Reads the SSN column for one person, using the same exactly-one-row rule as GetStatus
		/// and leaving outSSN empty when that rule fails.
		/// </summary>
		public static bool GetSSN( ConnMgr inConnMgr, PrimaryKey inKey, out String outSSN)
		{
			outSSN = "";

			String szSQL = "Select SSN FROM employees WHERE " + PrimaryKey.WhereClause;
			Query sc = new Query( inConnMgr, szSQL, "employees", false );
			inKey.AddWhereParms( sc );

			DataTable dt = sc.Run();
			sc.Close();

			if( dt.Rows.Count != 1 )
				return false;

			DataRow dr = dt.Rows[0];

			// The `as` cast yields null for a database null, so a true return can still hand back
			// a null SSN.
			outSSN = dr["SSN"] as String;

			return true;
		}

		/// <summary>
		/// Turns an applicant, employee or contractor into an active or pending employee. It
		/// returns false on a failed lookup, a missing permission, a disallowed status or a
		/// cancelled dialog, and writes to the database only after both dialogs are accepted.
		/// </summary>
		public static bool Hire( ConnMgr inConnMgr, PrimaryKey inKey, out EStatus outStatus, out EClassification outClassification, out DateTime outHireDate )
		{
			outStatus = EStatus.eUnknown;
			outClassification = EClassification.eUnknown;
			outHireDate = DateTime.MinValue;

			EClassification classification;
			EStatus status;
			PrimaryKey division;
			bool checklistComplete;

			// The division and checklist flag read here are reused below: the division is passed
			// to the comment dialog, and the checklist flag feeds the requirements check.
			if( !GetStatus( inConnMgr, inKey, out classification, out status, out division, out checklistComplete ) )
				return false;

			// Each classification needs its own status permission, and any other classification is
			// refused outright.
			switch (classification)
			{
				case EClassification.eEmployee:
					if( !inConnMgr.Allows( Permissions.kEmployee_Status ) )
						return false;
					break;

				case EClassification.eApplicant:
					if( !inConnMgr.Allows( Permissions.kApplicants_Status ) )
						return false;
					break;

				case EClassification.eContractor:
					if( !inConnMgr.Allows( Permissions.kContractors_Status ) )
						return false;
					break;

				default:
					return false;
			}

			String message = "";
			Boolean reactivate = false;
			bool bAssignEmployeeID = false;
			bool bAssignPIN = false;
			// A default title is assigned on every hire, while the employee ID and PIN are
			// assigned only in the cases set below.
			bool bAssignTitle = true;

			if( classification == EClassification.eApplicant )
				{
				bAssignEmployeeID = true;
				bAssignPIN = true;

				// An applicant who already has a non-empty EmployeeID keeps it, and only one with
				// a null or empty ID gets a new one.
				String employeeID = Query.QuickQuery( inConnMgr,inKey, "employees", "EmployeeID", (string)null );

				if( (employeeID != null) && (employeeID.Length > 0) )
					bAssignEmployeeID = false;

				// An applicant status outside these five cases leaves the message empty, so the
				// dialog then shows only the requirement text.
				switch( status )
					{
					case EStatus.eSetup:
						message = EmployeeLocalization.s_HireSetup;
						break;

					case EStatus.ePending:
						message = EmployeeLocalization.s_HirePending;
						break;

					case EStatus.eActive:
						message = EmployeeLocalization.s_HireActive;
						break;

					case EStatus.eHolding:
						message = EmployeeLocalization.s_HireHold;
						break;

					case EStatus.eInactive:
						message = EmployeeLocalization.s_HireInactive;
						break;
					}
				}
			else	//	Must be an inActive Employee
			{
				// The employee and contractor classifications that passed the permission switch
				// both reach this branch.
				String szSQL = "SELECT EligibleForRehire,PIN FROM employees WHERE " + PrimaryKey.WhereClause;
				Query sc = new Query( inConnMgr, szSQL, "employees", false );
				inKey.AddWhereParms( sc );
				DataTable dt = sc.Run();
				sc.Close();

				if( dt.Rows.Count == 0 )
					return false;

				// A new PIN is needed when the stored one is null or not four characters long. For
				// example, a stored "12345" has length 5 and so is replaced.
				bAssignPIN = ( dt.Rows[0].IsNull( "PIN" ) || ((dt.Rows[0]["PIN"] as String).Length != 4 ) );
				// A null EligibleForRehire counts as eligible. Only an explicit false leads to the
				// override path below.
				if( dt.Rows[0].IsNull("EligibleForRehire") || Query.ExtractBool( dt.Rows[0], "EligibleForRehire", false ) )
					{
					//	OK, they're eligible.
					switch( status )
					{
						case EStatus.eSetup:
							message = EmployeeLocalization.s_HireEmpSetup;
							break;

						case EStatus.ePending:
							message = EmployeeLocalization.s_HireEmpPending;
							break;

						// Someone already active or on hold cannot be hired again, so Hire returns
						// false without showing a message.
						case EStatus.eActive:
						case EStatus.eHolding:
							return false;

						case EStatus.eInactive:
							message = EmployeeLocalization.s_HireEmpOther;
							break;
					}
				}
				else
				{
					// An ineligible person can still be hired only with the force-rehire
					// permission. That path marks the hire as a reactivation, which is flagged in
					// the history note.
					if( inConnMgr.Allows( Permissions.kEmployee_ForceRehire ) )
					{
						message = EmployeeLocalization.s_HireIneligOver;
						reactivate = true;
					}
					else
					{
						MessageBox.Show( EmployeeLocalization.s_HireIneligRehire, EmployeeLocalization.s_HireIneligTitle );
						return false;
					}
				}
			}

			String reasons = "";
			// The last argument is true, so missing authorizations may be granted automatically
			// where the person is eligible. Failure reasons are appended to `reasons`.
			bool bReqsComplete = VerifyEmploymentAuthorizations( inConnMgr, inKey, ref reasons, true );
			// An incomplete checklist counts as unmet requirements even when every authorization
			// passed, and it adds its own line to the reasons.
			if( !checklistComplete )
			{
				bReqsComplete = false;
				reasons += "\r\n\t\t" + EmployeeLocalization.s_HireCLIncp;
			}
			message += reasons;

			// The fifth argument is true when either an override or unmet requirements apply.
			// Answering No in this dialog aborts the hire before anything is written.
			GetHireComment gc = new GetHireComment( inConnMgr, message, true, division, reactivate || !bReqsComplete, inKey );
			if( gc.ShowDialog() == DialogResult.No )
				return false;

			// The new employee ID uses the prefix of the division chosen in the dialog, not the
			// stored division.
			String empID = bAssignEmployeeID ? Employee.GetNextEmployeeID( inConnMgr, gc.DivisionPrefix ) : null;
			String pin = null;

			PrimaryKey title = null;

			String szSSN;
			// A PIN is generated only when an SSN row is found. AssignPIN is always called with
			// the employee class, so it uses the SSN-digit scheme rather than the random code.
			if( bAssignPIN && Employee.GetSSN( inConnMgr, inKey , out szSSN )  )
				pin = Employee.AssignPIN( inConnMgr, Employee.EClassification.eEmployee, szSSN );

			if( bAssignTitle )
				{
				// The first title row flagged EmpDefault becomes the title. If none exists, the
				// title stays null and FK_Titles is left out of the update.
				Query qTitle = new Query( inConnMgr, "SELECT Descr,"+PrimaryKey.KeyFields+" FROM titles WHERE EmpDefault=1 LIMIT 1", "titles", false );
				DataTable dtDefault = qTitle.Run();
				qTitle.Close();

				if( dtDefault.Rows.Count > 0 )
					title = new PrimaryKey( dtDefault.Rows[0], PrimaryKey.EOwner.eUnknown );
				}

			// Cancelling the date dialog aborts here, which is still before any database write.
			GetOneDate dateDlg = new GetOneDate( EmployeeLocalization.s_HireEffDate, DateTime.Today );
			if( dateDlg.ShowDialog() == DialogResult.Cancel )
				return false;

			DateTime effDate = dateDlg.Date;

			// A date after today makes the hire pending, while today or an earlier date makes it
			// active. For example, tomorrow gives ePending.
			status = (effDate > DateTime.Today) ? EStatus.ePending : EStatus.eActive;


			// Optional columns are added to the SET list under the same conditions that add their
			// parameters below, so the two sets of checks must stay in step.
			String szUpdate = "UPDATE employees SET Status=@Status,Classification=@Class,HireDate=@HireDate, EmployeeType=@EmployeeType, Salary=@Salary";
			if( empID != null )
				szUpdate += ",EmployeeID=@EmployeeID";
			if( pin != null )
				szUpdate += ",PIN=@PIN";
			if( title != null )
				szUpdate += ",FK_Titles=@FK_Titles";
			// FK_Divisions is written only when the dialog's division differs from the stored one,
			// as compared by `!=`.
			if( division != gc.Division )
				szUpdate += ",FK_Divisions=@FK_Divisions";

			szUpdate += " WHERE " + PrimaryKey.WhereClause;

			// The key's WHERE parameters are bound before the SET parameters, on the same NonQuery
			// that holds the assembled SQL.
			NonQuery nq = new NonQuery( inConnMgr, szUpdate );
			inKey.AddWhereParms( nq );
			nq.AddInputParameter( "@Status", (Int32)status );
			nq.AddInputParameter( "@Class", (Int32)EClassification.eEmployee );
			if( empID != null )
				nq.AddInputParameter( "@EmployeeID", empID );
			if( pin != null )
				nq.AddInputParameter( "@PIN", pin );
			if( title != null )
				nq.AddInputParameter( "@FK_Titles", title );
			if( division != gc.Division )
				nq.AddInputParameter( "@FK_Divisions", gc.Division );
			nq.AddInputParameter( "@HireDate", effDate );
			nq.AddInputParameter( "@EmployeeType", (Int32)gc.EmpType );
			nq.AddInputParameter( "@Salary", (Int32)gc.PayrollType );
			nq.Run();
			nq.Close();

			// The note holds the effective date and the dialog comment, plus a flag for a forced
			// rehire and the list of unmet requirements when any were overridden.
			String szHistoryNote = "Effective "  + effDate.ToShortDateString() + "\n" + gc.Comment +
				(reactivate ? "\n" + EmployeeLocalization.s_HireOverrideFlag : "") +
				(!bReqsComplete ? "\n" + EmployeeLocalization.s_HireOverrideReqs + ":  " + reasons : "");

			// A pending hire is recorded as ePendingHired and an immediate one as eHired. Both
			// pass the effective date as the two date arguments.
			if( status == EStatus.ePending )
				RecordEvent( inKey, inConnMgr, HQ.Employee.EEvents.ePendingHired, szHistoryNote, effDate, effDate );
			else
				RecordEvent( inKey, inConnMgr, HQ.Employee.EEvents.eHired, szHistoryNote, effDate, effDate );

			// The history entry always uses eHired, even for a pending hire.
			AddHistoryEntry( inKey, inConnMgr, HQ.Employee.EEvents.eHired, EmployeeLocalization.s_HireHist, szHistoryNote );

			outStatus = status;
			outClassification = EClassification.eEmployee;
			outHireDate = effDate;

			return true;
		}

		/// <summary>
		/// If the employment requirements aren't met for any reason, return false.  The reasons are concatenated in an user message
		/// string that can be reported.
		/// </summary>
		/// <param name="inConnMgr"></param>
		/// <param name="inKey"></param>
		/// <param name="msg"></param>
		/// <param name="inAutoAdd"></param>
		/// <returns></returns>
		static bool VerifyEmploymentAuthorizations( ConnMgr inConnMgr, PrimaryKey inKey, ref String msg, Boolean inAutoAdd, PrimaryKey inDivision )
		{
			// Both checks always run, so msg collects the reasons from each, and the result is
			// false if either check fails.
			bool retVal = true;

			if( !Employee.VerifyEmploymentAuthorizations( inConnMgr, inKey, ref msg, inAutoAdd ) )
				retVal = false;

			if( !Employee.VerifyDivisionalAuthorizations( inConnMgr, inKey, ref msg, inDivision ) )
				retVal = false;

			return retVal;
		}

		/// <summary>
		/// If the employment requirements aren't met for any reason, return false.  The reasons are concatenated in an user message
		/// string that can be reported.
		/// </summary>
		/// <param name="inConnMgr"></param>
		/// <param name="inKey"></param>
		/// <param name="msg"></param>
		///	<param name="inAutoAdd"></param>
		/// <returns></returns>
		static bool VerifyEmploymentAuthorizations( ConnMgr inConnMgr, PrimaryKey inKey, ref String msg, Boolean inAutoAdd )
		{
			bool retVal = true;
			// The heading is added to msg only if some requirement fails, so a full pass leaves
			// msg unchanged.
			String reqs = "\r\n" + EmployeeLocalization.s_HireMinReqs + ": ";

			// A person with no stored picture fails the minimum requirements.
			if( GetLastPictureKey( inConnMgr, inKey ) == null )
			{
				retVal = false;
				reqs += "\r\n\tNo photo on file";
			}

			// Only authorization types that are marked as required for employment and are not
			// deprecated are checked.
			String szSQL = "SELECT PK_Index,Descr FROM authtypes WHERE ReqEmployment=@ReqEmployement AND Deprecated=@Deprecated";
			Query qCharges = new Query( inConnMgr, szSQL, "authtypes", false );
			qCharges.AddInputParameter( "@ReqEmployement", true );
			qCharges.AddInputParameter( "@Deprecated", (Boolean)false );
			DataTable dtCharges = qCharges.Run();
			qCharges.Close();

			foreach( DataRow dr in dtCharges.Rows )
			{
				String local = "";
				PrimaryKey authType = new PrimaryKey( dr, PrimaryKey.EOwner.eUnknown );
				// With inAutoAdd set, a failed authorization is not final: eligibility is tested
				// next, and if it passes a granted authorization is inserted.
				if( !Employee.VerifyAuthorization( inConnMgr, inKey, authType, !inAutoAdd, ref local, false ) )
					{
					if( inAutoAdd )
						{
						String extra = "";
						// retVal is assigned from each eligibility result here, and the insert
						// below runs only when this authorization type is eligible.
						retVal = HQ.Employee.VerifyEligibility( inConnMgr, inKey, authType, true, ref extra );
						local += "\r\n\t\t" + extra.Replace( "\n", "\n\t\t" );

						// The inserted row is dated today, credited to the current user, and
						// marked granted with the auto-added comment.
						if( retVal )
							{
							String szInsert = "INSERT INTO authorizations SET `Date`=@Date, FK_Users=@FK_Users, "+
								"FK_Employees=@FK_Employees, Permission=@Permission, FK_AuthTypes=@FK_AuthTypes, Comment=@Comment";
							NonQuery nq = new NonQuery( inConnMgr, szInsert );
							nq.AddInputParameter( "@Date", DateTime.Today );
							nq.AddInputParameter( "@FK_Users", inConnMgr.UserKey );
							nq.AddInputParameter( "@FK_Employees", inKey );
							nq.AddInputParameter( "@Permission", (Int32)Authorizations.EPermission.eGranted );
							nq.AddInputParameter( "@FK_AuthTypes", authType );
							nq.AddInputParameter( "@Comment", HQ.EmployeeLocalization.s_HireAuthAuto );
							nq.Run();
							nq.Close();
							}
						}

					// Each failing type adds a line with its description and the reasons from
					// VerifyAuthorization and eligibility.
					if( !retVal )
						reqs += "\r\n\t" + (dr["Descr"] as String) + ": " + local;
					}
				}

			// If the check failed, the heading and its collected lines are appended to the
			// caller's message.
			if( !retVal )
				msg += reqs;

			return retVal;
		}


				/// <summary>
		/// If the employment requirements aren't met for any reason, return false.  The reasons are concatenated in an user message
		/// string that can be reported.
		/// </summary>
		/// <param name="inConnMgr"></param>
		/// <param name="inKey"></param>
		/// <param name="msg"></param>
		///	<param name="inDivision"></param>
		/// <returns></returns>
		public static bool VerifyDivisionalAuthorizations( ConnMgr inConnMgr, PrimaryKey inKey, ref String msg, PrimaryKey inDivision )
		{
			// With no division there are no divisional requirements, so the check passes.
			if( inDivision == null )
				return true;

			bool retVal = true;
			String reqs = EmployeeLocalization.s_MinDivReq + ": ";

			// Selects the authorization types linked to the given division through
			// divisions.FK_AuthTypes, skipping deprecated ones.
			String szSQL = "SELECT authtypes.PK_Index, authtypes.Descr " +
				"FROM authtypes LEFT JOIN divisions ON divisions.FK_AuthTypes=authtypes.PK_Index " +
				"WHERE divisions.PK_Index=@Div AND Deprecated=@Deprecated";
			Query qCharges = new Query( inConnMgr, szSQL, "authtypes", false );

			qCharges.AddInputParameter( "@Div", inDivision );
			qCharges.AddInputParameter( "@Deprecated", (Boolean)false );
			DataTable dtCharges = qCharges.Run();
			qCharges.Close();

			// A division with no linked authorization type passes.
			if( dtCharges.Rows.Count == 0 )
				return true;

			foreach( DataRow dr in dtCharges.Rows )
			{
				String local = "";
				PrimaryKey authType = new PrimaryKey( dr, PrimaryKey.EOwner.eUnknown );
				// Each failing type adds its description and reason to reqs, and one failure is
				// enough to make the whole check fail.
				if( !Employee.VerifyAuthorization( inConnMgr, inKey, authType, true, ref local, false ) )
					{
					reqs += "\n\t" + (dr["Descr"] as String) + ": " + local;

					retVal = false;
					}
				}

			if( !retVal )
				msg += reqs + "\n" + msg;

			return retVal;
		}

		/// <summary>
		/// Delete the applicant specified, after confirming it's Classification and Status.
		/// </summary>
		/// <param name="inConnMgr"></param>
		/// <param name="inKey"></param>
		/// <returns></returns>
		public static bool DeleteApplicant( ConnMgr inConnMgr, PrimaryKey inKey )
		{
			EClassification classification;
			EStatus status;
			PrimaryKey division;

			// Only applicants can be deleted, and only by a user with the applicants status
			// permission. Every other classification returns false.
			if( !Employee.GetStatus( inConnMgr, inKey, out classification, out status, out division ) )
				return false;

			if( classification == EClassification.eApplicant )
			{
				if( !inConnMgr.Allows( Permissions.kApplicants_Status ) )
					return false;
			}
			else
				return false;

			String message = "";
			// The confirmation text depends on status: a setup-stage applicant gets one message,
			// and an applicant at any later stage gets another.
			if( classification == EClassification.eApplicant )
			{
				if( status == EStatus.eSetup )
					message = HQ.EmployeeLocalization.s_AppDel;
				else
					message = HQ.EmployeeLocalization.s_AppProcDel;
			}

			// Answering No leaves the record untouched and returns false.
			if( MessageBox.Show( message, HQ.EmployeeLocalization.s_AppDelTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.No )
				return false;

			String szSQL = "DELETE FROM employees WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery( inConnMgr, szSQL );
			inKey.AddWhereParms( nq );
			nq.Run();
			nq.Close();

			// The event is recorded after the row has been deleted.
			RecordEvent( inKey, inConnMgr, Employee.EEvents.eAppDeleted );

			return true;
		}

		/// <summary>
		/// Converts an applicant or employee into a contractor, with the same dialog, date and
		/// single UPDATE flow as Hire but without requirement checks.
		/// </summary>
		public static bool ContractWith( ConnMgr inConnMgr, PrimaryKey inKey, out EStatus outStatus, out DateTime outHireDate )
		{
			outStatus = EStatus.eUnknown;
			outHireDate = DateTime.MinValue;

			// The contractor permission is required before any lookup, and the permission for the
			// current classification is checked after it.
			if( !inConnMgr.Allows( Permissions.kContractors_Status ) )
				return false;

			EClassification classification;
			EStatus status;
			PrimaryKey division;

			if( !GetStatus( inConnMgr, inKey, out classification, out status, out division ) )
				return false;

			switch (classification)
			{
				case EClassification.eEmployee:
					if( !inConnMgr.Allows( Permissions.kEmployee_Status ) )
						return false;
					break;

				case EClassification.eApplicant:
					if( !inConnMgr.Allows( Permissions.kApplicants_Status ) )
						return false;
					break;

				default:
					return false;
			}

			String message = "";
			// All three assignment flags stay false here, so no employee ID, PIN or title is
			// written for a contractor.
			bool bAssignEmployeeID = false;
			bool bAssignPIN = false;
			bool bAssignTitle = false;

			if( classification == EClassification.eApplicant )
				message = HQ.EmployeeLocalization.s_ContractApp;
			else if( classification == EClassification.eEmployee )
				message = HQ.EmployeeLocalization.s_ContractEmp;
			else
				message = HQ.EmployeeLocalization.s_Contract;


			// The fifth argument is false, which is the flag Hire sets when an override or unmet
			// requirements apply.
			GetHireComment gc = new GetHireComment(inConnMgr, message, true, division, false, inKey );
			if( gc.ShowDialog() == DialogResult.No )
				return false;

			String empID = bAssignEmployeeID ? Employee.GetNextEmployeeID( inConnMgr, gc.DivisionPrefix ) : null;
			String pin = null;

			PrimaryKey title = null;

			String szSSN;
			if( bAssignPIN && Employee.GetSSN( inConnMgr, inKey , out szSSN )  )
				pin = Employee.AssignPIN( inConnMgr, classification, szSSN );

			if( bAssignTitle )
				{
				Query qTitle = new Query( inConnMgr, "SELECT Descr,"+PrimaryKey.KeyFields+" FROM titles WHERE EmpDefault=1 LIMIT 1", "titles", false );
				DataTable dtDefault = qTitle.Run();
				qTitle.Close();

				if( dtDefault.Rows.Count > 0 )
					title = new PrimaryKey( dtDefault.Rows[0], PrimaryKey.EOwner.eUnknown );
				}

			GetOneDate dateDlg = new GetOneDate( EmployeeLocalization.s_ContractEffDate, DateTime.Today );
			if( dateDlg.ShowDialog() == DialogResult.Cancel )
				return false;

			DateTime effDate = dateDlg.Date;

			// As in Hire, an effective date after today makes the contract pending, and any other
			// date makes it active.
			status = (effDate > DateTime.Today) ? EStatus.ePending : EStatus.eActive;

			String szUpdate = "UPDATE employees SET Status=@Status,Classification=@Class,HireDate=@HireDate, EmployeeType=@EmployeeType, Salary=@Salary";
			if( empID != null )
				szUpdate += ",EmployeeID=@EmployeeID";
			if( pin != null )
				szUpdate += ",PIN=@PIN";
			if( title != null )
				szUpdate += ",FK_Titles=@FK_Titles";
			if( division != gc.Division )
				szUpdate += ",FK_Divisions=@FK_Divisions";

			szUpdate += " WHERE " + PrimaryKey.WhereClause;

			NonQuery nq = new NonQuery( inConnMgr, szUpdate );
			inKey.AddWhereParms( nq );
			nq.AddInputParameter( "@Status", (Int32)status );
			// The classification is always written as contractor, whatever the person was before.
			nq.AddInputParameter( "@Class", (Int32)EClassification.eContractor );
			if( empID != null )
				nq.AddInputParameter( "@EmployeeID", empID );
			if( pin != null )
				nq.AddInputParameter( "@PIN", pin );
			if( title != null )
				nq.AddInputParameter( "@FK_Titles", title );
			if( division != gc.Division )
				nq.AddInputParameter( "@FK_Divisions", gc.Division );
			nq.AddInputParameter( "@HireDate", effDate );
			nq.AddInputParameter( "@EmployeeType", (Int32)gc.EmpType );
			nq.AddInputParameter( "@Salary", (Int32)gc.PayrollType );
			nq.Run();
			nq.Close();

			if( status == EStatus.ePending )
				RecordEvent( inKey, inConnMgr, HQ.Employee.EEvents.ePendingContractor );
			else
				RecordEvent( inKey, inConnMgr, HQ.Employee.EEvents.eChangedToContractor );

			// The history note holds only the effective date and the dialog comment, with no
			// override flags.
			AddHistoryEntry( inKey, inConnMgr, HQ.Employee.EEvents.eChangedToContractor, EmployeeLocalization.s_ContractHist, "Effective " + effDate.ToShortDateString() + "\n" + gc.Comment );

			outStatus = status;
			outHireDate = effDate;

			return true;
		}

		/// <summary>
		/// Returns a PIN that no employees row holds yet. Any exception, such as an SSN whose last
		/// four characters are not digits, is caught, and the method then returns an empty string.
		/// </summary>
		public static String AssignPIN( ConnMgr inConnMgr, EClassification inClass, String inSSN )
		{
			try
			{
				// An applicant gets eight random characters. Each character has a 3-in-10 chance
				// of being a digit and is otherwise an uppercase letter.
				if( inClass == EClassification.eApplicant )
				{
					String r;
					do
					{
						r = "";
						{
						for( int i = 0; i < 8; i++ )
							{
							int rnum;
							// RandomNumberGenerator.GetInt32 takes an exclusive upper bound, which
							// is why the code passes '9' + 1 and 'Z' + 1 to include '9' and 'Z'.
							if( RandomNumberGenerator.GetInt32( 0, 10 ) < 3 )
								rnum = RandomNumberGenerator.GetInt32( '0', '9' + 1 );
							else
								rnum = RandomNumberGenerator.GetInt32( 'A', 'Z' + 1 );

							r += Convert.ToChar( rnum );
							}
						}

						String szQuery = "SELECT PK_Index FROM employees WHERE PIN=@PIN";
						Query q = new Query( inConnMgr, szQuery, "employees", false );
						q.AddInputParameter( "@PIN", r );
						DataTable dt = q.Run();
						q.Close();

						// The loop generates new codes until one is not found in any row's PIN.
						if( dt.Rows.Count == 0 )
							break;
					} while( true );

					return r;
				}

				// Employees.
				if( inSSN.Length > 0 )
				{
					int failsafe = 0;
					// For employees, the PIN starts from the last four SSN characters, parsed as a
					// number and printed back with four digits. For example, SSN digits ending
					// 0042 give "0042".
					UInt32 lastDigits = UInt32.Parse( inSSN.Substring(inSSN.Length-4,4) );

					do
					{
						String szDigits = String.Format("{0:D4}",lastDigits);
						String szQuery = "SELECT PK_Index FROM employees WHERE PIN=@PIN";
						Query q = new Query( inConnMgr, szQuery, "employees", false );
						q.AddInputParameter( "@PIN", szDigits );
						DataTable dt = q.Run();
						q.Close();

						if( dt.Rows.Count == 0 )
							return String.Format( "{0:D4}", lastDigits );

						//	SSN last four are not unique; so step up till we find an unused number

						lastDigits++;
						failsafe++;
						// After 9999 the value wraps to 1, not 0. The failsafe ends the search
						// after 10000 tries, after which an empty string is returned.
						if( lastDigits > 9999 )
							lastDigits = 1;
					} while( failsafe <= 9999 );
				}
			}
			catch { }

			return "";
		}

		/// <summary>
		/// The first two overloads only resolve a division prefix, either the default one or the
		/// one for the given division, and then delegate to the string overload.
		/// </summary>
		public static String GetNextEmployeeID(ConnMgr inConnMgr)
		{
			String prefix = inConnMgr.GetDivisionPrefix();
			return GetNextEmployeeID( inConnMgr, prefix );
		}
		public static String GetNextEmployeeID( ConnMgr inConnMgr, PrimaryKey inDivisionKey )
		{
			String prefix = inConnMgr.GetDivisionPrefix( inDivisionKey );
			return GetNextEmployeeID( inConnMgr, prefix );
		}

		public static String GetNextEmployeeID( ConnMgr inConnMgr, string prefix )
		{
			//
			// generate unique ID.
			//
			int year = DateTime.Today.Year % 100;
			// IDs take the form prefix, two-digit year, four-digit counter. The LIKE pattern
			// matches every ID for this prefix and year, sorted so that the last row holds the
			// highest value.
			string szSql = "SELECT EmployeeID FROM employees WHERE EmployeeID LIKE @Pattern ORDER BY EmployeeID";
			Query qSC = new Query( inConnMgr, szSql, "employees", false );
			qSC.AddInputParameter( "@Pattern", prefix + string.Format( "{0:D2}%", year ) );
			DataTable dt = qSC.Run();
			qSC.Close();

			String newID = "";
			// The first ID of the year ends in 0001. For example, prefix "N" and year 31 give
			// "N310001".
			if( dt.Rows.Count == 0 )
				newID = string.Format( "{0}{1:D2}0001", prefix, year );
			else
			{
				// The next ID adds one to the last four characters of the highest existing ID. For
				// example, "N310041" gives "N310042".
				String last = dt.Rows[dt.Rows.Count-1]["EmployeeID"] as string;
				int count = Int32.Parse( last.Substring( last.Length - 4, 4 ) );
				++count;
				// A counter past 9999 leaves newID empty instead of producing a five-digit
				// counter.
				if( count <= 9999 )
					newID = string.Format( "{0}{1:D2}{2:D4}", prefix, year, count );
			}

			return newID;
		}

		/// <summary>
		/// Collects the supervisors for an employee right now. An employee on shift is handled
		/// through that shift, and an employee off shift is handled through the home division and
		/// alternate divisions.
		/// </summary>
		public static List<Supervisor> GetSupervisors( ConnMgr inConnMgr, PrimaryKey inEmployeeKey )
			{
			List<Supervisor> sups = new List<Supervisor>();

			if( inEmployeeKey == null )
				return sups;

			// The query is created with placeholder text and then re-pointed with Reset, so that
			// the one Query can be reused by every helper call below.
			String szSQL = "SELECT";
			Query qSC = new Query( inConnMgr, szSQL, "employees", false );

			DateTime now = DateTime.Now;

			// A shift counts as current when its scheduled start is at or before now and its
			// scheduled end is at or after now.
			szSQL = "SELECT PK_Index FROM sch_actualshifts " +
				"WHERE FK_Employees=@FK_Employees AND ScheduledStart<=@Now AND ScheduledEnd>=@Now";
			qSC.Reset( szSQL );
			qSC.AddInputParameter( "@FK_Employees", inEmployeeKey );
			qSC.AddInputParameter( "@Now", now );


			DataTable dt = qSC.Run();
			// An employee with several overlapping current shifts gets the supervisors of all of
			// them.
			if( dt.Rows.Count > 0 )
			{
				// The employee is actually on duty, using his actual shift settings.
				foreach( DataRow dr in dt.Rows )
				{
					PrimaryKey actualShiftKey = new PrimaryKey( dr, PrimaryKey.EOwner.eUnknown );
					Employee.GetSupervisorsForActualShift( inConnMgr, actualShiftKey, now, sups,qSC );
				}
			}
			else
			{
				//	employee is not currently on duty; so use his HomeDivision(s)
				szSQL = "SELECT employees.FK_Divisions AS HomeDivision, altdivisions.FK_Divisions "+
					"FROM employees LEFT JOIN altdivisions ON employees.PK_Index=altdivisions.FK_Employees "+
					"WHERE employees.PK_Index=@PK_Index";
				// Because of the LEFT JOIN there is one row per alternate division, or a single
				// row with a null alternate division when there is none.
				qSC.Reset( szSQL );
				qSC.AddInputParameter( "@PK_Index", inEmployeeKey );
				dt = qSC.Run();

				PrimaryKey key=null;
				foreach( DataRow dr in dt.Rows )
				{
					// A row with no alternate division falls back to the home division. This also
					// means the home division is queried only when no alternate division exists.
					if(dr.IsNull("FK_Divisions"))
						key = new PrimaryKey( dr, "HomeDivision", PrimaryKey.EOwner.eUnknown );
					else
						key = new PrimaryKey( dr, "FK_Divisions", PrimaryKey.EOwner.eUnknown );

					Employee.GetDivisionalSupervisors( inConnMgr, key, now, sups, qSC );
					Employee.GetSupervisorsByPerms( inConnMgr, null, null, null, null, key, sups, qSC );
				}

				Employee.LookupPhoneNumbers( inConnMgr, sups, qSC );
			}

			qSC.Close();

			// Duplicates are removed, and the employee's own key is passed in.
			return Supervisor.RemoveDuplicates( sups, inEmployeeKey );
		}

		/// <summary>
		/// Collects supervisors and client contacts for the checkout records of a device. It works
		/// through the checkout's site, contract or client, and the most specific one present sets
		/// the others.
		/// </summary>
		public static List<Supervisor> GetSupervisorsForDevice( ConnMgr inConnMgr, PrimaryKey inSerialNumberKey )
		{
			List<Supervisor> sups = new List<Supervisor>();

			if( inSerialNumberKey == null )
				return sups;

			// The aliased joins resolve a site's contract and client, and separately a directly
			// recorded contract's client, so that whichever link a checkout row has can be
			// expanded upward.
			String szSQL = "SELECT eq_checkout.FK_Sites, eq_checkout.FK_Contracts, eq_checkout.FK_Clients," +
				"SiteContract.PK_Index AS SiteContractKey, SiteClient.PK_Index AS SiteClientKey,ContractClient.PK_Index AS ContractClientKey " +
				"FROM eq_checkout " +
				"LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index "+
				"LEFT JOIN contracts SiteContract ON sites.FK_Contracts=SiteContract.PK_Index "+
				"LEFT JOIN clients SiteClient ON SiteContract.FK_Clients=SiteClient.PK_Index "+
				"LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index "+
				"LEFT JOIN clients ContractClient ON contracts.FK_Clients=ContractClient.PK_Index "+
				"WHERE FK_SerialNumbers=@FK_SerialNumbers";
			Query qSC = new Query( inConnMgr, szSQL, "employees", false );
			qSC.AddInputParameter( "@FK_SerialNumbers", inSerialNumberKey );
			DataTable dt = qSC.Run();

			DateTime now = DateTime.Now;
			foreach( DataRow dr in dt.Rows )
			{
				PrimaryKey postKey = null;
				PrimaryKey siteKey = null;
				PrimaryKey contractKey = null;
				PrimaryKey clientKey = null;
				// A site wins over a contract, and a contract wins over a client. A site's
				// contract and client come from the joins rather than from the checkout row's own
				// columns.
				if( !dr.IsNull( "FK_Sites" ) ){
					siteKey = new PrimaryKey( dr, "FK_Sites", PrimaryKey.EOwner.eUnknown);
					contractKey = new PrimaryKey( dr, "SiteContractKey", PrimaryKey.EOwner.eUnknown );
					clientKey = new PrimaryKey( dr, "SiteClientKey", PrimaryKey.EOwner.eUnknown );
				}
				else if (!dr.IsNull("FK_Contracts"))
				{
					contractKey = new PrimaryKey(dr, "FK_Contracts", PrimaryKey.EOwner.eUnknown);
					clientKey = new PrimaryKey(dr, "ContractClientKey", PrimaryKey.EOwner.eUnknown);
				}
				else if( !dr.IsNull( "FK_Clients" ) )
					clientKey = new PrimaryKey( dr, "FK_Clients", PrimaryKey.EOwner.eUnknown );

				if( siteKey != null )
					Employee.GetSupervisorsForSite( inConnMgr, siteKey, now, sups, qSC, true );
				if( contractKey != null )
					Employee.GetSupervisorsForContract( inConnMgr, contractKey, now, sups, qSC );

				Employee.GetClientContacts( inConnMgr, siteKey, contractKey, clientKey, sups, qSC );

				// The divisional lookup uses the most specific key available: the site, then the
				// contract, then the client.
				if( siteKey != null )
					Employee.GetDivisionalSupervisorsBySite( inConnMgr, siteKey, now, sups, qSC );
				else if( contractKey != null )
					Employee.GetDivisionalSupervisorsByContract( inConnMgr, contractKey, now, sups, qSC );
				else if( clientKey != null)
					Employee.GetDivisionalSupervisorsByClient( inConnMgr, clientKey, now, sups, qSC );

				// postKey is always null here, since a checkout row holds no post.
				Employee.GetSupervisorsByPerms( inConnMgr, postKey, siteKey, contractKey, clientKey, null, sups, qSC );

				Employee.LookupPhoneNumbers( inConnMgr, sups, qSC );
			}

			qSC.Close();

			// Duplicates are removed with no employee key to pass in.
			return Supervisor.RemoveDuplicates( sups, null );
		}

		/// <summary>
		/// Reads an actual shift's scheduled start and gathers its supervisors as of that time.
		/// </summary>
		public static List<Supervisor> GetSupervisorsForActualShift( ConnMgr inConnMgr, PrimaryKey inASKey )
		{
			List<Supervisor> sups = new List<Supervisor>();

			if( inASKey == null )
				return sups;

			String szSQL = "SELECT ScheduledStart FROM sch_actualshifts WHERE " + PrimaryKey.WhereClause;
			Query qSC = new Query( inConnMgr,szSQL, "sch_actualshifts", false );
			inASKey.AddWhereParms( qSC );

			DataTable dt = qSC.Run();
			// A missing row yields an empty list, and the query is closed before returning.
			if( dt.Rows.Count == 0 )	// if it was reassigned, we might not have an actual shift ID
				{
				qSC.Close();
				return sups;
				}

			// The stored ScheduledStart is used as the reference time rather than the current
			// time.
			Employee.GetSupervisorsForActualShift( inConnMgr, inASKey, (DateTime)dt.Rows[0]["ScheduledStart"], sups, qSC );
			qSC.Close();

			return Supervisor.RemoveDuplicates( sups, null );
		}


		/// <summary>
		/// Collects supervisors for a scheduled shift at the given start time by walking up its
		/// post, site, contract and client.
		/// </summary>
		public static List<Supervisor> GetSupervisorsForShift( ConnMgr inConnMgr, PrimaryKey inShiftKey, DateTime inStartTime )
		{
			List<Supervisor> sups = new List<Supervisor>();

			if( inShiftKey == null )
				return sups;

			// Inner joins mean a shift that lacks a post, site or contract returns no rows, so
			// only the phone lookup runs and the list stays empty.
			String szSQL = "SELECT posts.PK_Index AS PostKey, sites.PK_Index AS SiteKey, contracts.PK_Index AS ContractKey, contracts.FK_Clients AS ClientKey " +
				"FROM sch_shifts " +
				"INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index "+
				"INNER JOIN sites ON posts.FK_Sites=sites.PK_Index "+
				"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "+
				"WHERE sch_shifts.PK_Index=@ShiftKey";
			Query qSC = new Query( inConnMgr, szSQL, "sch_shifts", false );
			qSC.AddInputParameter( "@ShiftKey", inShiftKey );
			DataTable dtPosts = qSC.Run();

			// Lookups go from the most specific level to the broadest: shift, post, site,
			// contract, then client contacts, divisional and permission-based supervisors.
			foreach( DataRow drPost in dtPosts.Rows )
			{
				PrimaryKey postKey = new PrimaryKey( drPost, "PostKey", PrimaryKey.EOwner.eUnknown );
				PrimaryKey siteKey = new PrimaryKey( drPost, "SiteKey", PrimaryKey.EOwner.eUnknown );
				PrimaryKey contractKey = new PrimaryKey( drPost, "ContractKey", PrimaryKey.EOwner.eUnknown );
				PrimaryKey clientKey = new PrimaryKey( drPost, "ClientKey", PrimaryKey.EOwner.eUnknown );

				Employee.GetSupervisorsForShift( inConnMgr, inShiftKey, inStartTime, sups, qSC, true );
				Employee.GetSupervisorsForPost( inConnMgr, postKey, inStartTime, sups, qSC, true );
				Employee.GetSupervisorsForSite( inConnMgr, siteKey, inStartTime, sups, qSC, true );
				Employee.GetSupervisorsForContract( inConnMgr, contractKey, inStartTime, sups, qSC );

				Employee.GetClientContacts( inConnMgr, siteKey, contractKey, clientKey, sups, qSC );

				Employee.GetDivisionalSupervisorsBySite( inConnMgr, siteKey, inStartTime, sups, qSC );

				Employee.GetSupervisorsByPerms( inConnMgr, postKey, siteKey, contractKey, clientKey, null, sups, qSC );
			}

			// Phone numbers are looked up once, after supervisors from every row have been
			// gathered.
			Employee.LookupPhoneNumbers( inConnMgr, sups, qSC );

			qSC.Close();

			return Supervisor.RemoveDuplicates( sups, null );
		}
	}
}
