/*
 * Implements application status changes, cancellation of a pending termination, authorization
 * eligibility checks and employee photo lookups as static helpers on Employee. The status helpers
 * all follow the same sequence: read the current classification and status, pick a confirmation
 * prompt, stop on No, update the employees row, then record an event and a history entry.
 * VerifyEligibility walks the authdeps rows of an authorization type. It checks each license,
 * skill, test, equipment, receivable, criteria or nested authorization dependency and appends
 * reasons to a shared string. VerifyAuthorization combines the stored permission, that eligibility
 * walk and the shared sPermCache, which CheckCache reads and prunes under a lock.
 */
using System;
using System.Collections;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ.ActionSys;
namespace HQ
{
	public partial class Employee
	{
        /// <summary>
        /// Returns false when the user lacks the status permission, when no pending-termination
        /// event exists, or when the user answers No. Otherwise it deletes the earliest pending
        /// event, writes a termination-cancelled history entry and event carrying the user's
        /// comment, and returns true.
        /// </summary>
        public static bool CancelPendingTermination(ConnMgr inConnMgr, PrimaryKey inKey)
        {
            // The permission check comes before any query, so an unpermitted caller gets no
            // message, just false.
            if (!inConnMgr.Allows(Permissions.kEmployee_Status)) { return false; }

            // Get pending actions
            String sSQL = "SELECT actions_events.PK_Index, actions_events.Comments," +
                         " actions_events.StartDate,employees.FirstName, employees.LastName" +
                         " FROM actions_events" +
                         " INNER JOIN employees ON employees.PK_Index=@OwnerKey" +
                         " WHERE actions_events.Event=@Event AND actions_events.Owner=@Owner AND actions_events.OwnerKey=@OwnerKey" +
                         " ORDER BY actions_events.StartDate";
            // The employees join is matched against @OwnerKey, the same value the WHERE clause
            // requires of actions_events.OwnerKey, so every returned row carries this employee's
            // names.
            Query sQuery = new Query(inConnMgr, sSQL, "actions_events", false);
            sQuery.AddInputParameter("@Event", (int)EEvents.ePendingTermination);
            sQuery.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
            sQuery.AddInputParameter("@OwnerKey", inKey);
            // Run fills a DataTable, so the query is closed at once and every later step reads
            // only the table.
            DataTable sEvents = sQuery.Run();
            sQuery.Close();

            // An empty result tells the user no termination is pending and leaves the database
            // untouched.
            if (sEvents.Rows.Count == 0)
            {
                MessageBox.Show(EmployeeLocalization.s_TermNotPending);
                return false;
            }

            // Make sure they really want to cancel, verify it's the right one, get comment
            DataRow sRow = sEvents.Rows[0];
            // Because of the ORDER BY, Rows[0] is the pending termination with the earliest
            // StartDate. When several are pending, only that one is shown and removed on this
            // call. The format gets the first name, last name and short date in that order.
            string sMessage = string.Format(EmployeeLocalization.s_TermCancelConf, sRow["FirstName"], sRow["LastName"], ((DateTime)sRow["StartDate"]).ToShortDateString());
            GetComment sGetComment = new GetComment(GetComment.EButtonStyle.eYesNo, EmployeeLocalization.s_TermCancelConf, sMessage);
            // Only a No result aborts. Any other DialogResult goes on to delete the event.
            if (sGetComment.ShowDialog() == DialogResult.No) { return false; }

            // Remove pending action
            ActionSys.Event.DeleteEvent(inConnMgr, new PrimaryKey(sRow));

            // Add history entry
            AddHistoryEntry(inKey, inConnMgr, EEvents.eTerminationCancelled, EmployeeLocalization.s_TermCancelHist, sGetComment.Comment);
            // The history entry is written before the event record. Both use the comment typed
            // into the same dialog.
            RecordEvent(inKey, inConnMgr, EEvents.eTerminationCancelled, sGetComment.Comment);

            return true;
        }

        /// <summary>
        /// Denies an applicant's application by setting Status to inactive. outStatus stays
        /// eUnknown on every path that returns false and becomes eInactive only after the update
        /// and both records are written.
        /// </summary>
        public static bool DenyApplication(ConnMgr inConnMgr, PrimaryKey inKey, out EStatus outStatus)
        {
            outStatus = EStatus.eUnknown;

            EClassification sClassification;
            EStatus sStatus;
            // A failed status read or a classification other than applicant ends the call before
            // any prompt appears.
            if (!GetStatus(inConnMgr, inKey, out sClassification, out sStatus)) { return false; }
            if (sClassification != EClassification.eApplicant) { return false; }

            string sMessage = "";
            // Setup and pending applications share one prompt, and active and holding share
            // another. An already inactive applicant returns false without asking.
            switch (sStatus)
            {
                case EStatus.eSetup:
                case EStatus.ePending:
                    sMessage = EmployeeLocalization.s_AppDenySetup;
                    break;
                case EStatus.eActive:
                case EStatus.eHolding:
                    sMessage = EmployeeLocalization.s_AppDenyActive;
                    break;
                case EStatus.eInactive:
                    return false;
            }

            GetComment sGetComment = new GetComment(GetComment.EButtonStyle.eYesNo, EmployeeLocalization.s_Comment, sMessage);
            if (sGetComment.ShowDialog() == DialogResult.No) { return false; }

            // Only Status changes. The row is matched through PrimaryKey.WhereClause, whose
            // parameters are supplied by inKey.AddWhereParms on the next line, so both must be
            // applied to the same command.
            string sSQL = "UPDATE employees SET Status=@Status WHERE " + PrimaryKey.WhereClause;
            NonQuery sNonQuery = new NonQuery(inConnMgr, sSQL);
            inKey.AddWhereParms(sNonQuery);
            sNonQuery.AddInputParameter("@Status", EStatus.eInactive);
            sNonQuery.Run();
            sNonQuery.Close();

            // The event is recorded first, then the history entry with the comment from the
            // dialog.
            RecordEvent(inKey, inConnMgr, EEvents.eAppDenied);
            AddHistoryEntry(inKey, inConnMgr, EEvents.eAppDenied, EmployeeLocalization.s_AppDenyHist, sGetComment.Comment);

            outStatus = EStatus.eInactive;
            return true;
        }

        /// <summary>
        /// Turns any record back into an applicant in setup status with today's AppDate. It chooses
        /// a prompt from the current classification and status, and both out values stay eUnknown
        /// unless the update runs.
        /// </summary>
        public static bool ReOpenApplication(ConnMgr inConnMgr, PrimaryKey inKey, out EStatus outStatus, out EClassification outClassification)
        {
            outStatus = EStatus.eUnknown;
            outClassification = EClassification.eUnknown;

            EClassification sClassification;
            EStatus sStatus;
            if (!GetStatus(inConnMgr, inKey, out sClassification, out sStatus)) { return false; }

            string sMessage = "";
            // For applicants, every status has its own prompt, including setup, so even an
            // application already in setup can be reopened.
            if (sClassification == EClassification.eApplicant)
            {
                switch (sStatus)
                {
                    case EStatus.eSetup:
                        sMessage = EmployeeLocalization.s_ReopenAppSetup;
                        break;
                    case EStatus.ePending:
                        sMessage = EmployeeLocalization.s_ReopenAppPending;
                        break;
                    case EStatus.eActive:
                        sMessage = EmployeeLocalization.s_ReopenAppActive;
                        break;
                    case EStatus.eHolding:
                        sMessage = EmployeeLocalization.s_ReopenAppHold;
                        break;
                    case EStatus.eInactive:
                        sMessage = EmployeeLocalization.s_ReopenInactive;
                        break;
                }
            }
            else if (sClassification == EClassification.eEmployee)
            {
                // Employees in setup, pending or inactive status get their own prompts. Active or
                // holding employees return false, so a working employee cannot be pushed back to
                // applicant here.
                switch (sStatus)
                {
                    case EStatus.eSetup:
                        sMessage = EmployeeLocalization.s_ReopenAppCancel;
                        break;
                    case EStatus.ePending:
                        sMessage = EmployeeLocalization.s_ReopenAppHiring;
                        break;
                    case EStatus.eActive:
                    case EStatus.eHolding:
                        return false;
                    case EStatus.eInactive:
                        sMessage = EmployeeLocalization.s_ReopenAppInactive;
                        break;
                }
            }
            else
            {
                // Any classification other than applicant or employee gets the generic reopen
                // prompt, whatever its status.
                sMessage = EmployeeLocalization.s_ReopenApp;
            }

            GetComment sGetComment = new GetComment(GetComment.EButtonStyle.eYesNo, "Comment", sMessage);
            if (sGetComment.ShowDialog() == DialogResult.No) { return false; }

            // Classification, Status and AppDate are written together, so a reopened record always
            // starts again as an applicant in setup dated today.
            string sSQL = "UPDATE employees SET Status=@Status,Classification=@Classification,AppDate=@AppDate WHERE " + PrimaryKey.WhereClause;
            NonQuery sNonQuery = new NonQuery(inConnMgr, sSQL);
            inKey.AddWhereParms(sNonQuery);
            sNonQuery.AddInputParameter("@Status", EStatus.eSetup);
            sNonQuery.AddInputParameter("@Classification", EClassification.eApplicant);
            sNonQuery.AddInputParameter("@AppDate", DateTime.Today);
            sNonQuery.Run();
            sNonQuery.Close();

            RecordEvent(inKey, inConnMgr, EEvents.eAppReopened);
            AddHistoryEntry(inKey, inConnMgr, EEvents.eAppReopened, EmployeeLocalization.s_ReopenAppHist, sGetComment.Comment);

            // The out values mirror exactly what was just written, so the caller can refresh its
            // view without another read.
            outStatus = EStatus.eSetup;
            outClassification = EClassification.eApplicant;
            return true;
        }

        /// <summary>
        /// Puts an applicant's application on hold by setting Status to eHolding. Non-applicants
        /// and applications already on hold return false with outStatus eUnknown.
        /// </summary>
        public static bool HoldApplication(ConnMgr inConnMgr, PrimaryKey inKey, out EStatus outStatus)
		{
			outStatus = EStatus.eUnknown;

			EClassification sClassification;
			EStatus sStatus;
			if(!GetStatus(inConnMgr, inKey, out sClassification, out sStatus)) { return false; }
			if(sClassification != EClassification.eApplicant) { return false; }

			string sMessage = "";
			// Setup and pending share one prompt. Active and inactive applications each get their
			// own, so an inactive application can also be moved to holding.
			switch(sStatus)
			{
				case EStatus.eSetup:
				case EStatus.ePending:
					sMessage = EmployeeLocalization.s_HoldAppPending;
					break;
				case EStatus.eActive:
					sMessage = EmployeeLocalization.s_HoldAppActive;
					break;
				case EStatus.eHolding:
					return false;
				case EStatus.eInactive:
					sMessage = EmployeeLocalization.s_HoldAppInactive;
					break;
			}

			GetComment sGetComment = new GetComment(GetComment.EButtonStyle.eYesNo, "Comment", sMessage);
			if(sGetComment.ShowDialog() == DialogResult.No) { return false; }

			// Only Status is written, and AppDate is left as it was.
			string sSQL = "UPDATE employees SET Status=@Status WHERE " + PrimaryKey.WhereClause;
			NonQuery sNonQuery = new NonQuery(inConnMgr, sSQL);
			inKey.AddWhereParms(sNonQuery);
			sNonQuery.AddInputParameter("@Status", EStatus.eHolding);
			sNonQuery.Run();
			sNonQuery.Close();

			// outStatus is set to eHolding only after the update, the event and the history entry.
			RecordEvent(inKey, inConnMgr, EEvents.eAppHeld);
			AddHistoryEntry(inKey, inConnMgr, EEvents.eAppHeld, EmployeeLocalization.s_HoldAppHist, sGetComment.Comment);

			outStatus = EStatus.eHolding;
			return true;
		}

		/// <summary>
		/// Works in two directions. An application in setup is marked complete and becomes pending.
		/// Any other status is reopened back to setup. Both paths share one final update that also
		/// stamps AppDate with today.
		/// </summary>
		public static bool ApplicationComplete(ConnMgr inConnMgr, PrimaryKey inKey, out EStatus outStatus)
		{
			outStatus = EStatus.eUnknown;

			EClassification sClassification;
			EStatus sStatus;
			if(!GetStatus(inConnMgr, inKey, out sClassification, out sStatus)) { return false; }
			if(sClassification != EClassification.eApplicant) { return false; }

			// From setup, the user confirms in a plain message box with no comment. The code then
			// records eAppReady and a history entry with fixed English text and a null comment
			// before the database update.
			if(sStatus == EStatus.eSetup)
			{
                if (MessageBox.Show(EmployeeLocalization.s_AppComplete, EmployeeLocalization.s_AppCompleteTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) { return false; }
				RecordEvent(inKey, inConnMgr, EEvents.eAppReady);
				AddHistoryEntry(inKey, inConnMgr, EEvents.eAppReady, "Application Completed", null);
				outStatus = EStatus.ePending;
			}
			else
			{
				string sMessage = "";
				// The prompt depends on the current status. Every applicant status other than
				// setup has a prompt here, and each of them leads back to setup.
				switch(sStatus)
				{
					case EStatus.ePending:
						sMessage = EmployeeLocalization.s_AppCompPending;
						break;
					case EStatus.eActive:
						sMessage = EmployeeLocalization.s_AppCompActive;
						break;
					case EStatus.eHolding:
						sMessage = EmployeeLocalization.s_AppCompHolding;
						break;
					case EStatus.eInactive:
						sMessage = EmployeeLocalization.s_AppCompInactive;
						break;
				}
                if (MessageBox.Show(sMessage, EmployeeLocalization.s_AppCompReOpen, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) { return false; }
				outStatus = EStatus.eSetup;
				// When reopening from pending, no eAppReopened event is recorded, but the history
				// entry is still added. Coming from active, holding or inactive writes both.
				if(sStatus != EStatus.ePending) { RecordEvent(inKey, inConnMgr, EEvents.eAppReopened); }
				AddHistoryEntry(inKey, inConnMgr, EEvents.eAppReopened, EmployeeLocalization.s_AppCompReopenHist, null);
			}

			// The update is reached only after the user confirms. It writes whichever status the
			// chosen branch put in outStatus, so event and history are written before the row
			// changes.
			string sSQL = "UPDATE employees SET Status=@Status, AppDate=@AppDate WHERE " + PrimaryKey.WhereClause;
			NonQuery sNonQuery = new NonQuery(inConnMgr, sSQL);
			inKey.AddWhereParms(sNonQuery);
			// The status is passed as an int here, while the other methods pass the enum value
			// directly.
			sNonQuery.AddInputParameter("@Status", (int)outStatus);
			sNonQuery.AddInputParameter("@AppDate", DateTime.Today);
			sNonQuery.Run();
			sNonQuery.Close();

			return true;
		}

		/// <summary>
		/// Opens the review window for this employee, passing the main form along.
		/// </summary>
		public static void ReviewApplication(ConnMgr inConnMgr, PrimaryKey inKey, MainForm inMainForm)
		{
			ReviewApp.ShowReviewAppWindow(inConnMgr, inKey, inMainForm);
		}

		/// <summary>
		/// Returns the key of the employee's first license of the given type that is marked Valid
		/// and whose Exp is today or later. If none qualifies, it follows the licensetypes
		/// SupercededBy chain and checks each successor type in turn. For example, if type A is
		/// superseded by B and B by nothing, it checks A's licenses, then B's, then returns null.
		/// </summary>
		public static PrimaryKey FindValidLicenseInHierarchy(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inBaseLicenseKey)
		{
			string sSQL = "SELECT licenses.PK_Index, Valid, Exp " +
						 "FROM licenses " +
						 "INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index " +
						 "WHERE FK_LicenseTypes=@FK_LicenseTypes AND FK_Employees=@FK_Employees";
			Query sQuery = new Query(inConnMgr, sSQL, "licenses", false);
			// The explicit parameter names bind the license-type key to @FK_LicenseTypes and the
			// employee key to @FK_Employees in the same command.
			inBaseLicenseKey.AddWhereParms(sQuery, "@FK_LicenseTypes");
			inEmployeeKey.AddWhereParms(sQuery, "@FK_Employees");
			DataTable sListTable = sQuery.Run();
			sQuery.Close();

			// Rows are taken in whatever order the query returns them, and the first one passing
			// both tests wins. The sValid out value is not used.
			foreach(DataRow sRow in sListTable.Rows)
			{
				bool sValid;
				// DateTime.MinValue is passed as the fallback for Exp, and the result must be on
				// or after today.
				if(Query.ExtractBool(sRow, "Valid", false) &&
					Query.ExtractDateTime(sRow, "Exp", DateTime.MinValue, out sValid) >= DateTime.Today)
				{
					return new PrimaryKey(sRow);
				}
			}

			// No qualifying license of this type, so read which type, if any, supersedes it.
			sSQL = "SELECT SupercededBy FROM licensetypes WHERE " + PrimaryKey.WhereClause;
			sQuery = new Query(inConnMgr, sSQL, "licensetypes");
			inBaseLicenseKey.AddWhereParms(sQuery);
			sListTable = sQuery.Run();
			sQuery.Close();

			// A missing type row or a null SupercededBy ends the chain with null. Otherwise the
			// method recurses with the successor type as the new base.
			if(sListTable.Rows.Count == 0) { return null; }
			if(sListTable.Rows[0].IsNull("SupercededBy")) { return null; }
			else { return FindValidLicenseInHierarchy(inConnMgr, inEmployeeKey, new PrimaryKey(sListTable.Rows[0], "SupercededBy")); }
		}

        /// <summary>
        /// Verify if an employee is eligible for authorization based on gross criteria (maintains a list of visited AuthTypes)
        /// </summary>
        /// <param name="inConnMgr">Connection manager</param>
        /// <param name="inEmployeeKey">Employee key</param>
        /// <param name="inAuthTypeKey">Authorization type key</param>
        /// <param name="outReason">string to receive reason for denial (null if approved)</param>
        /// <param name="ioTestedAuths">array list of previously evaluated authorization type keys</param>
        /// <returns></returns>
        protected static bool VerifyEligibility(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inAuthTypeKey, bool inConfirmAll, ref string outReason, ArrayList ioTestedAuths)
        {
            // make sure we never go recursive
            foreach (PrimaryKey sKey in ioTestedAuths)
            {
                // If this authorization type is already on the current recursion path, it counts
                // as satisfied. This makes a dependency cycle end instead of recursing forever.
                if (sKey == inAuthTypeKey) { return true; }
            }
            // The key is added before any dependency is checked, so nested calls made below see it
            // on the path.
            ioTestedAuths.Add(inAuthTypeKey);

            // sEligible is the overall result. sMetCriteria is reset for each dependency. sName
            // holds the display name appended to a failing dependency's reason, and it keeps its
            // last value if a later description lookup finds nothing.
            bool sEligible = true;
            bool sMetCriteria = true;
            string sName = "";

            // Verify dependencies
            string sSQL = "SELECT * FROM authdeps WHERE FK_AuthType_Base=@FK_AuthType_Base";
            // Each authdeps row whose base is this authorization type is one dependency.
            // DepListItem turns the row into a Type plus the key for that kind of requirement.
            Query sQuery = new Query(inConnMgr, sSQL, "authdeps");
            sQuery.AddInputParameter("@FK_AuthType_Base", inAuthTypeKey);
            DataTable sGrossTable = sQuery.Run();
            sQuery.Close();

            foreach (DataRow sGrossRow in sGrossTable.Rows)
            {
                Authorizations.DepListItem sListItem = new Authorizations.DepListItem(inConnMgr, sGrossRow);

                if (sListItem.Type == Authorizations.EType.eLicense)
                {
                    sSQL = "SELECT Valid, Exp, licensetypes.Descr " +
                           "FROM licenses INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index " +
                           "WHERE FK_LicenseTypes=@FK_LicenseTypes AND FK_Employees=@FK_Employees";
                    Query sListQuery = new Query(inConnMgr, sSQL, "licenses");
                    sListItem.LicenseKey.AddWhereParms(sListQuery, "@FK_LicenseTypes");
                    inEmployeeKey.AddWhereParms(sListQuery, "@FK_Employees");
                    DataTable sListTable = sListQuery.Run();
                    sListQuery.Close();

                    // The license reason is kept in a local first, because it is added to
                    // outReason only if no superseding license rescues the dependency.
                    sMetCriteria = false;
                    string sReason = "";
                    // With no license of this type, the type's description is looked up by TypeKey
                    // just to name it in the reason.
                    if (sListTable.Rows.Count == 0)
                    {
                        sSQL = "SELECT Descr FROM licensetypes WHERE " + PrimaryKey.WhereClause;
                        sListQuery = new Query(inConnMgr, sSQL, "licensetypes");
                        sListItem.TypeKey.AddWhereParms(sListQuery);
                        sListTable = sListQuery.Run();
                        sListQuery.Close();
                        if (sListTable.Rows.Count > 0) { sName = sListTable.Rows[0]["Descr"] as string; }

                        sReason = EmployeeLocalization.s_MissingLic;
                    }
                    else
                    {
                        // Every license row is examined. The first that is Valid and has either no
                        // Exp or an Exp of today or later satisfies the dependency. Otherwise
                        // sReason ends up holding the reason from the last row checked. For
                        // example, an invalid row followed by an expired row leaves s_ExpiredLic.
                        foreach (DataRow sListRow in sListTable.Rows)
                        {
                            sName = sListRow["Descr"] as string;
                            if (!Query.ExtractBool(sListRow, "Valid", false))
                            {
                                sReason = EmployeeLocalization.s_InvalidLic;
                            }
                            else if (sListRow.IsNull("Exp"))
                            {
                                sMetCriteria = true;
                                break;
                            }
                            else
                            {
                                bool sValid;
                                DateTime sExpire = Query.ExtractDateTime(sListRow, "Exp", DateTime.MinValue, out sValid);
                                // The test is strict, so a license whose Exp is today still
                                // passes.
                                if (sExpire < DateTime.Today)
                                {
                                    sReason = EmployeeLocalization.s_ExpiredLic;
                                }
                                else
                                {
                                    sMetCriteria = true;
                                    break;
                                }
                            }
                        }
                    }

                    // The hierarchy search starts from the same license type, so it re-checks the
                    // base type's rows before moving to successor types.
                    if (!sMetCriteria)
                    {
                        // If we didn't find one, look for a license which supercedes this one
                        sMetCriteria = (FindValidLicenseInHierarchy(inConnMgr, inEmployeeKey, sListItem.LicenseKey) != null);
                        if (!sMetCriteria)
                        { outReason += sReason; }
                    }
                }
                else if (sListItem.Type == Authorizations.EType.eSkill)
                {
                    // Without an ORDER BY, only the first skill row returned is judged, even when
                    // the employee has several.
                    sSQL = "SELECT Valid,Exp,skilltypes.Descr " +
                        "FROM skills INNER JOIN skilltypes ON skills.FK_SkillTypes=skilltypes.PK_Index " +
                        "WHERE FK_SkillTypes=@FK_SkillTypes AND FK_Employees=@FK_Employees";
                    Query sListQuery = new Query(inConnMgr, sSQL, "skills");
                    sListItem.SkillKey.AddWhereParms(sListQuery, "@FK_SkillTypes");
                    inEmployeeKey.AddWhereParms(sListQuery, "@FK_Employees");
                    DataTable sListTable = sListQuery.Run();
                    sListQuery.Close();

                    sMetCriteria = false;
                    if (sListTable.Rows.Count == 0)
                    {
                        sSQL = "SELECT Descr FROM skilltypes WHERE " + PrimaryKey.WhereClause;
                        sListQuery = new Query(inConnMgr, sSQL, "skilltypes");
                        sListItem.TypeKey.AddWhereParms(sListQuery);
                        sListTable = sListQuery.Run();
                        sListQuery.Close();
                        if (sListTable.Rows.Count > 0) { sName = sListTable.Rows[0]["Descr"] as string; }

                        // Skill, test, equipment, receivable and authorization failures add their
                        // reason directly. The " (name)" suffix is appended after the branch.
                        outReason += EmployeeLocalization.s_MissingSkill;
                    }
                    else
                    {
                        sName = sListTable.Rows[0]["Descr"] as string;
                        if (!Query.ExtractBool(sListTable.Rows[0], "Valid", false))
                        { outReason += EmployeeLocalization.s_InvalidSkill; }
                        else if (!sListTable.Rows[0].IsNull("Exp"))
                        {
                            // As with licenses, an Exp equal to today still passes.
                            DateTime sExpire = Query.ExtractDateTime(sListTable.Rows[0], "Exp", DateTime.MinValue, out bool sValid);
                            if (sExpire < DateTime.Today)
                            { outReason += EmployeeLocalization.s_ExpiredSkill; }
                            else { sMetCriteria = true; }
                        }
                        else { sMetCriteria = true; }
                    }
                }
                else if (sListItem.Type == Authorizations.EType.eTest)
                {
                    // Only top-level results count (ParentTest IS NULL), newest TestDate first.
                    // Only the most recent result is judged, so an older pass does not cover a
                    // newer failure.
                    sSQL = "SELECT testresults.Failed, testtypes.Name" +
                       " FROM testseries" +
                       " INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index" +
                       " INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index" +
                       " WHERE testresults.FK_TestTypes=@FK_TestTypes AND testseries.FK_Employees=@FK_Employees" +
                       "    AND testresults.ParentTest IS NULL ORDER BY testresults.TestDate DESC";
                    Query sListQuery = new Query(inConnMgr, sSQL, "testseries");
                    sListItem.TestKey.AddWhereParms(sListQuery, "@FK_TestTypes");
                    inEmployeeKey.AddWhereParms(sListQuery, "@FK_Employees");
                    DataTable sListTable = sListQuery.Run();
                    sListQuery.Close();

                    sMetCriteria = false;
                    if (sListTable.Rows.Count == 0)
                    {
                        sSQL = "SELECT Name FROM testtypes WHERE " + PrimaryKey.WhereClause;
                        sListQuery = new Query(inConnMgr, sSQL, "testtypes");
                        sListItem.TypeKey.AddWhereParms(sListQuery);
                        sListTable = sListQuery.Run();
                        sListQuery.Close();
                        if (sListTable.Rows.Count > 0) { sName = sListTable.Rows[0]["Name"] as string; }

                        outReason += EmployeeLocalization.s_MissingTest;
                    }
                    else
                    {
                        sName = sListTable.Rows[0]["Name"] as string;
                        // A null Failed means the test is incomplete, true means failed, and false
                        // means passed.
                        if (sListTable.Rows[0].IsNull("Failed"))
                        { outReason += EmployeeLocalization.s_IncompleteTest; }
                        else if (Query.ExtractBool(sListTable.Rows[0], "Failed", false))
                        { outReason += EmployeeLocalization.s_FailedTest; }
                        else { sMetCriteria = true; }
                    }
                }
                else if (sListItem.Type == Authorizations.EType.eEquipment)
                {
                    // Any checkout row for the item itself, or for an item whose FK_EquipmentBase
                    // is that item, satisfies the dependency. No date or condition is checked.
                    sSQL = "SELECT eq_checkout.PK_Index, equipment.Descr " +
                           "FROM eq_checkout INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index " +
                           "WHERE (FK_Equipment=@FK_Equipment OR FK_EquipmentBase=@FK_Equipment)" +
                           " AND FK_Employees=@FK_Employees";
                    Query sListQuery = new Query(inConnMgr, sSQL, "eq_checkout");
                    sListItem.EquipmentKey.AddWhereParms(sListQuery, "@FK_Equipment");
                    inEmployeeKey.AddWhereParms(sListQuery, "@FK_Employees");
                    DataTable sListTable = sListQuery.Run();
                    sListQuery.Close();

                    sMetCriteria = false;
                    if (sListTable.Rows.Count == 0)
                    {
                        sSQL = "SELECT Descr FROM equipment WHERE " + PrimaryKey.WhereClause;
                        sListQuery = new Query(inConnMgr, sSQL, "equipment");
                        sListItem.TypeKey.AddWhereParms(sListQuery);
                        sListTable = sListQuery.Run();
                        sListQuery.Close();
                        if (sListTable.Rows.Count > 0) { sName = sListTable.Rows[0]["Descr"] as string; }

                        outReason += EmployeeLocalization.s_MissingEquipment;
                    }
                    else
                    {
                        sName = sListTable.Rows[0]["Descr"] as string;
                        sMetCriteria = true;
                    }
                }
                else if (sListItem.Type == Authorizations.EType.eReceivable)
                {
                    // Receipts are ordered newest Date first, and only the newest one is judged.
                    sSQL = "SELECT Acceptable,Exp,receivables.Descr,`Date` FROM received" +
                        " INNER JOIN receivables ON received.FK_Receivables=receivables.PK_Index" +
                        " WHERE FK_Receivables=@FK_Receivables AND FK_Employees=@FK_Employees ORDER BY `Date` DESC";
                    Query sListQuery = new Query(inConnMgr, sSQL, "received");
                    sListItem.ReceivableKey.AddWhereParms(sListQuery, "@FK_Receivables");
                    inEmployeeKey.AddWhereParms(sListQuery, "@FK_Employees");
                    DataTable sListTable = sListQuery.Run();
                    sListQuery.Close();

                    sMetCriteria = false;
                    if (sListTable.Rows.Count == 0)
                    {
                        sSQL = "SELECT Descr FROM receivables WHERE " + PrimaryKey.WhereClause;
                        sListQuery = new Query(inConnMgr, sSQL, "receivables");
                        sListItem.TypeKey.AddWhereParms(sListQuery);
                        sListTable = sListQuery.Run();
                        sListQuery.Close();
                        if (sListTable.Rows.Count > 0) { sName = sListTable.Rows[0]["Descr"] as string; }

                        outReason += EmployeeLocalization.s_MissingReceivable;
                    }
                    else
                    {
                        sName = sListTable.Rows[0]["Descr"] as string;
                        if (!Query.ExtractBool(sListTable.Rows[0], "Acceptable", false))
                        { outReason += EmployeeLocalization.s_InvalidReceivable; }
                        else if (!sListTable.Rows[0].IsNull("Exp"))
                        {
                            // The direct cast needs Exp to be a DateTime value, which the IsNull
                            // check before it makes possible.
                            DateTime sExpire = (DateTime)sListTable.Rows[0]["Exp"];
                            // Here an Exp equal to today already counts as expired, unlike
                            // licenses and skills where today still passes.
                            if (sExpire <= DateTime.Today)
                            { outReason += EmployeeLocalization.s_ExpiredReceiveable; }
                            else { sMetCriteria = true; }
                        }
                        else { sMetCriteria = true; }
                    }
                }
                else if (sListItem.Type == Authorizations.EType.eCriteria)
                {
                    // Criteria failures set sEligible directly and append the criteria name and
                    // the evaluation log. sMetCriteria stays true so no name suffix is added
                    // afterwards.
                    sMetCriteria = true;
                    CriteriaSys.Criteria sCriteria = CriteriaSys.Criteria.Load(inConnMgr, sListItem.CriteriaKey);
                    CriteriaSys.EvalLog sLog = new CriteriaSys.EvalLog(CriteriaSys.EvalLog.ELogType.eNormal);
                    if (!sCriteria.Evaluate(inConnMgr, inEmployeeKey, sLog))
                    {
                        outReason += EmployeeLocalization.s_FailedCriteria + ": " + sCriteria.Name + "\r\n";
                        outReason += sLog.ToString();
                        sEligible = false;
                    }
                }
                else if (sListItem.Type == Authorizations.EType.eAuthorization)
                {
                    // The query only returns rows whose Permission equals true, so a missing row
                    // covers both no authorization and one that is not granted.
                    sSQL = "SELECT Permission, authtypes.Descr FROM authorizations" +
                        " INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index" +
                        " WHERE FK_AuthTypes=@FK_AuthTypes AND Permission=@Permission AND FK_Employees=@FK_Employees";
                    Query sListQuery = new Query(inConnMgr, sSQL, "authorizations");
                    sListItem.AuthorizationKey.AddWhereParms(sListQuery, "@FK_AuthTypes");
                    inEmployeeKey.AddWhereParms(sListQuery, "@FK_Employees");
                    sListQuery.AddInputParameter("@Permission", true);
                    DataTable sListTable = sListQuery.Run();
                    sListQuery.Close();

                    sMetCriteria = false;
                    if (sListTable.Rows.Count == 0)
                    {
                        sSQL = "SELECT Descr FROM authtypes WHERE " + PrimaryKey.WhereClause;
                        sListQuery = new Query(inConnMgr, sSQL, "authtypes");
                        sListItem.TypeKey.AddWhereParms(sListQuery);
                        sListTable = sListQuery.Run();
                        sListQuery.Close();
                        if (sListTable.Rows.Count > 0) { sName = sListTable.Rows[0]["Descr"] as string; }

                        outReason += EmployeeLocalization.s_MissingAuth;
                    }
                    else
                    {
                        sName = sListTable.Rows[0]["Descr"] as string;
                        if (!Query.ExtractBool(sListTable.Rows[0], "Permission", false))
                        { outReason += EmployeeLocalization.s_DeniedAuth; }
                        else { sMetCriteria = true; }
                    }

                    // if we get past an authorization check, then we need to verify ITS dependencies
                    if (sMetCriteria && inConfirmAll)
                    {
                        if (!VerifyEligibility(inConnMgr, inEmployeeKey, sListItem.AuthorizationKey,
                            true, ref outReason, ioTestedAuths))
                        {
                            outReason = EmployeeLocalization.s_Ineligible;
                            return false;
                        }
                    }
                }

                // Each unmet dependency ends with its name on its own line. For example, a missing
                // skill whose Descr is Forklift adds s_MissingSkill followed by " (Forklift)" and
                // a line break.
                if (!sMetCriteria)
                {
                    outReason += " (" + sName + ")\r\n";
                    sEligible = false;
                }
            }
            // Removing the key on exit makes ioTestedAuths a path rather than a visited set. An
            // authorization type reached through two separate branches is checked each time, and
            // only an ancestor on the current chain short-circuits.
            ioTestedAuths.Remove(inAuthTypeKey);
            return sEligible;

        }
        /// <summary>
        /// Verify if an employee is eligible for authorization based on gross criteria
        /// </summary>
        /// <param name="inConnMgr">Connection manager</param>
        /// <param name="inEmployeeKey">Employee key</param>
        /// <param name="inAuthTypeKey">Authorization type key</param>
        /// <param name="inConfirmAll">flag to verify the dependencies of dependent authorizations</param>
        /// <param name="outReason">string to receive reason for denial (null if approved)</param>
        /// <returns></returns>
		public static bool VerifyEligibility(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inAuthTypeKey, 
                                            bool inConfirmAll, ref string outReason)
        {
            // Each public call starts with an empty path, so no state carries over between
            // top-level checks.
            ArrayList sVisitedAuthTypes = new ArrayList();
            return VerifyEligibility(inConnMgr, inEmployeeKey, inAuthTypeKey, inConfirmAll, ref outReason, sVisitedAuthTypes);
        }

        /// <summary>
        /// Check for permission in cache
        /// </summary>
        /// <param name="inUserKey"></param>
        /// <param name="inName"></param>
        /// <returns></returns>
        private static Permissions.SPerm<Authorizations.EPermission, PrimaryKey> CheckCache(PrimaryKey inUserKey, PrimaryKey inName)
        {
            // sPermCache is shared between calls. Both this lookup and the Add in
            // VerifyAuthorization lock on it, so iteration never overlaps a change.
            lock (sPermCache)
            {
                Permissions.SPerm<Authorizations.EPermission, PrimaryKey> sFound = null;
                foreach (Permissions.SPerm<Authorizations.EPermission, PrimaryKey> sTest in sPermCache)
                {
                    // Only the first entry matching both user and name decides the result. A fresh
                    // one is returned; an expired one is marked for removal and the lookup reports
                    // a miss.
                    if (sTest.UserKey == inUserKey && sTest.Name == inName)
                    {
                        // get rid of stale
                        if (sTest.Expired)
                        {
                            sFound = sTest;
                            break;
                        }
                        return sTest;
                    }
                }
                // The stale entry is removed after the loop, because a collection cannot be
                // changed while a foreach is running over it.
                if (sFound != null) { sPermCache.Remove(sFound); }
            }
            return null;
        }

        /// <summary>
        /// Returns whether the employee holds a granted authorization of this type and, when
        /// verifyEligibility is set, still meets all its dependencies. Every computed result is
        /// cached per employee and authorization type.
        /// </summary>
        public static bool VerifyAuthorization(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inAuthTypeKey, bool verifyEligibility, ref string outReason, bool inIgnoreCache=false)
        {
            // CheckCache runs even when inIgnoreCache is true, so expired entries are pruned
            // either way. A fresh hit answers only when the cache is not ignored, and in that case
            // outReason is left unchanged.
            Permissions.SPerm<Authorizations.EPermission, PrimaryKey> sEntry = CheckCache(inEmployeeKey, inAuthTypeKey);
            if ((sEntry != null) && !inIgnoreCache) { return (sEntry.Type == Authorizations.EPermission.eGranted); }

			string sSQL = "SELECT Permission FROM authorizations WHERE FK_AuthTypes=@FK_AuthTypes AND FK_Employees=@FK_Employees";
			Query sQuery = new Query(inConnMgr, sSQL, "authorizations", false);
			inAuthTypeKey.AddWhereParms(sQuery, "@FK_AuthTypes");
			inEmployeeKey.AddWhereParms(sQuery, "@FK_Employees");
			DataTable sTable = sQuery.Run();
			sQuery.Close();

			// With no authorizations row, the result is a denied cache entry and a fixed English
			// reason.
			bool sPermitted = (sTable.Rows.Count > 0);
			if(!sPermitted)
			{
				outReason = "Authorization not granted";
                sEntry = new Permissions.SPerm<Authorizations.EPermission, PrimaryKey>(inAuthTypeKey,
                    Authorizations.EPermission.eDenied, inEmployeeKey);
			}
			else
            {
                // The unboxing cast needs the Permission column to hold a byte. Only eGranted
                // permits; denied and suspended set their own reasons, and any other value leaves
                // outReason as it was.
                Authorizations.EPermission sPerm = (Authorizations.EPermission)(byte)sTable.Rows[0]["Permission"];
                sEntry = new Permissions.SPerm<Authorizations.EPermission, PrimaryKey>(inAuthTypeKey, sPerm, inEmployeeKey);
                sPermitted = (sPerm == Authorizations.EPermission.eGranted);
			    if (sPerm == Authorizations.EPermission.eDenied) { outReason = EmployeeLocalization.s_AuthDenied; }
			    else if (sPerm == Authorizations.EPermission.eSuspended) { outReason = EmployeeLocalization.s_AuthSuspended; }
			}

            // Check eligibility and criteria
			if(sPermitted && verifyEligibility)
			{
				// Eligibility is always checked with inConfirmAll true, so nested authorizations
				// are verified down the chain. A failure swaps the cache entry to eDenied, so
				// later cache hits also return false.
				sPermitted = VerifyEligibility(inConnMgr, inEmployeeKey, inAuthTypeKey, true, ref outReason);
				if(!sPermitted)
				{
                    sEntry = new Permissions.SPerm<Authorizations.EPermission, PrimaryKey>(inAuthTypeKey,
                        Authorizations.EPermission.eDenied, inEmployeeKey);
                }
             }
            // cache it even if we failed this specific check so we don't keep recomputing it
            lock (sPermCache)
            {
                // Failures are cached as well, so until the entry expires the same answer comes
                // back without the database being queried.
                sPermCache.Add(sEntry);
            }
            return sPermitted;
        }

        /// <summary>
        /// Shows the authorization management form modally for this employee and returns when it
        /// closes.
        /// </summary>
        public static void ManageAuthorizations(ConnMgr inConnMgr, PrimaryKey inKey)
		{
			EmpAuthorizations sForm = new EmpAuthorizations(inConnMgr, inKey);
			sForm.ShowDialog();
		}

        /// <summary>
        /// Returns the newest photo key for the employee dated no later than one day after
        /// inMaxDate, or null if there is none. With inMaxDate at midnight of day D, photos stamped
        /// up to midnight of D+1 inclusive qualify. Ties on Date go to the highest PK_Index.
        /// </summary>
        public static async Task<PrimaryKey> GetPictureKeyAsync(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, DateTime inMaxDate)
        {
            string sSQL = "SELECT PK_Index FROM empphotos WHERE FK_Employees=@FK_Employees AND `Date`<=DATE_ADD(@MaxDate, INTERVAL 1 DAY) ORDER BY Date DESC,PK_Index DESC";
            Query sQuery = new Query(inConnMgr, sSQL, "empphotos");
            sQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
            sQuery.AddInputParameter("@MaxDate", inMaxDate);
            // The query is closed only after the awaited run completes.
            DataTable sListTable = await sQuery.RunAsync();
            sQuery.Close();

            if (sListTable.Rows.Count == 0) { return null; }
            return new PrimaryKey(sListTable.Rows[0]);
        }
        /// <summary>
        /// Synchronous version of GetPictureKeyAsync with the same SQL, ordering and null-on-empty
        /// result.
        /// </summary>
        public static PrimaryKey GetPictureKey(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, DateTime inMaxDate)
        {
            string sSQL = "SELECT PK_Index FROM empphotos WHERE FK_Employees=@FK_Employees AND `Date`<=DATE_ADD(@MaxDate, INTERVAL 1 DAY) ORDER BY Date DESC,PK_Index DESC";
            Query sQuery = new Query(inConnMgr, sSQL, "empphotos");
            sQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
            sQuery.AddInputParameter("@MaxDate", inMaxDate);
            DataTable sListTable = sQuery.Run();
            sQuery.Close();

            if (sListTable.Rows.Count == 0) { return null; }
            return new PrimaryKey(sListTable.Rows[0]);
        }

        /// <summary>
        /// Returns the employee's newest photo key regardless of date, with ties on Date going to
        /// the highest PK_Index, or null when the employee has no photos.
        /// </summary>
        public static async Task<PrimaryKey> GetLastPictureKeyAsync(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            string sSQL = "SELECT PK_Index FROM empphotos WHERE FK_Employees=@FK_Employees ORDER BY Date DESC,PK_Index DESC";
            Query sQuery = new Query(inConnMgr, sSQL, "empphotos");
            sQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
            DataTable sListTable = await sQuery.RunAsync();
            sQuery.Close();

            if (sListTable.Rows.Count == 0) { return null; }
            return new PrimaryKey(sListTable.Rows[0]);
        }

        /// <summary>
        /// Synchronous version of GetLastPictureKeyAsync with the same SQL and result.
        /// </summary>
        public static PrimaryKey GetLastPictureKey(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            string sSQL = "SELECT PK_Index FROM empphotos WHERE FK_Employees=@FK_Employees ORDER BY Date DESC,PK_Index DESC";
            Query sQuery = new Query(inConnMgr, sSQL, "empphotos");
            sQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
            DataTable sListTable = sQuery.Run();
            sQuery.Close();

            if (sListTable.Rows.Count == 0) { return null; }
            return new PrimaryKey(sListTable.Rows[0]);
        }
    }
}
