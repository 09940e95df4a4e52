/*
 * Defines the bug-tracking codes (report events, status, closing reason, priority, severity) with
 * their display strings, and writes bug reports and notes to the bugreports and bugnotes tables.
 * Creating a report follows a fixed sequence: insert the row with a default project, priority,
 * severity and Open status, copy the new key's index into BugNum, attach any notes, then save an
 * eBugAdded Event. AddNote inserts one note and, when asked, saves an eBugUpdated Event carrying
 * the note text. BugReport holds the codes and foreign keys read from one bugreports DataRow, and
 * Update refreshes them from a newer row.
 */
namespace HQ.DevSupport
{
    using System;
    using System.Data;
    using HQ.ActionSys;
    using HQ.App;

    /// <summary>
    /// Holds no state: every member is an enum or a static method, and the methods that touch the
    /// database take the connection manager as an argument.
    /// </summary>
    public class Bugs
    {
        /// <summary>
        /// The trigger conditions (TriggerConditions) name assignment to a developer and closing as
        /// eAssignedDeveloperTo and eClosed: the same events as eBugAssigned and eBugClosed. The
        /// project, module, assigner and priority events have values of their own.
        /// </summary>
        public enum EBugReportEvents { eNone, eBugAdded, eBugAssigned, eBugClosed, eBugOpened , eBugUpdated , eBugHeld, eBugUnassigned,
            eAssignedProject, eAssignedModule, eAssignedDeveloperBy, eReprioritized, eAssignedDeveloperTo = eBugAssigned, eClosed = eBugClosed };
        public enum EBugProjectEvents { eNone, eCreated };
        public enum EBugModuleEvents { eNone, eCreated };

        /// <summary>
        /// These numeric values are what the Status, ClosedCode, Priority and Severity columns
        /// hold. CreateBugReport writes them as int, and BugReport.Update casts them back.
        /// </summary>
        public enum EStatus { eUnknown = 0, ePending = 10, eOpen = 20, eActive = 30, eHolding = 40, eClosed = 50 };
        public enum EClosedCode { eUnknown = 0, eFixed = 10, eByDesign = 20, eNoProblemFound = 30, eCancelled = 40, eDuplicate = 50 };
        public enum EPriority { eUnknown = 0, eImmediate = 10, eModerate = 20, eLongTerm = 30, eOnHold = 40 };
        /// <summary>
        /// Ascending values follow the display order used by Severity(), but the gaps are uneven
        /// (1, 10, 20, 25 ...), so the stored number is not the displayed rank.
        /// </summary>
        public enum ESeverity { eUnknown = 0, eShowStopper = 1, eCritical = 10, eModerate = 20, eMinor = 25, eCosmetic = 30, eMissingFeature = 40, eOpenWorkItem = 80, eWishList = 90 };

        /// <summary>
        /// Only the seven report events from eBugAdded to eBugUnassigned have text. eNone and the
        /// project, module, assigner and reprioritize events fall through to "&lt;Unknown&gt;". The
        /// aliases share their underlying values, so eAssignedDeveloperTo yields "Bug Report
        /// Assigned" and eClosed yields "Bug Report Closed".
        /// </summary>
        public static string EventMessage(EBugReportEvents inEvent)
        {
            switch (inEvent)
            {
                case EBugReportEvents.eBugAdded: return "Bug Report Added";
                case EBugReportEvents.eBugAssigned: return "Bug Report Assigned";
                case EBugReportEvents.eBugClosed: return "Bug Report Closed";
                case EBugReportEvents.eBugHeld: return "Bug Report Held";
                case EBugReportEvents.eBugOpened: return "Bug Report Opened";
                case EBugReportEvents.eBugUpdated: return "Bug Report Updated";
                case EBugReportEvents.eBugUnassigned: return "Bug Report Unassigned";
            }
            return "<Unknown>";
        }

        public static string EventMessage(EBugProjectEvents inEvent)
        {
            switch (inEvent)
            {
                case EBugProjectEvents.eCreated: return "Project Created";
            }
            return "<Unknown>";
        }

        public static string EventMessage(EBugModuleEvents inEvent)
        {
            switch (inEvent)
            {
                case EBugModuleEvents.eCreated: return "Module Created";
            }
            return "<Unknown>";
        }
        /// <summary>
        /// Any integer outside the six named values, which a cast from a database column can
        /// produce, gives "&lt;Unknown&gt;", while eUnknown itself gives "Unknown".
        /// </summary>
        public static string Status(EStatus inStatus)
        {
            switch (inStatus)
            {
                case EStatus.eUnknown: return "Unknown";
                case EStatus.ePending: return "Pending";
                case EStatus.eOpen: return "Open";
                case EStatus.eActive: return "Active";
                case EStatus.eHolding: return "Holding";
                case EStatus.eClosed: return "Closed";
            }
            return "<Unknown>";
        }

        public static string ClosedCode(EClosedCode inCode)
        {
            switch (inCode)
            {
                case EClosedCode.eUnknown: return "Unknown";
                case EClosedCode.eFixed: return "Fixed";
                case EClosedCode.eNoProblemFound: return "No Problem Found";
                case EClosedCode.eByDesign: return "By Design";
                case EClosedCode.eCancelled: return "Cancelled";
                case EClosedCode.eDuplicate: return "Duplicate";
            }
            return "<Unknown>";
        }
        /// <summary>
        /// The prefix is the rank, not the stored value: eLongTerm is 30 but shows as "3-Long
        /// Term". Sorting the strings therefore orders them by rank.
        /// </summary>
        public static string Priority(EPriority inCode)
        {
            switch (inCode)
            {
                case EPriority.eUnknown: return "0-Unknown";
                case EPriority.eImmediate: return "1-Immediate";
                case EPriority.eModerate: return "2-Moderate";
                case EPriority.eLongTerm: return "3-Long Term";
                case EPriority.eOnHold: return "4-On Hold";
            }
            return "<Unknown>";
        }

        /// <summary>
        /// Uses the same rank prefixing as Priority: eMinor (25) shows as "4-Minor" and eWishList
        /// (90) as "8-Wish List".
        /// </summary>
        public static string Severity(ESeverity inCode)
        {
            switch (inCode)
            {
                case ESeverity.eUnknown: return "0-Unknown";
                case ESeverity.eShowStopper: return "1-Show Stopper";
                case ESeverity.eCritical: return "2-Critical";
                case ESeverity.eModerate: return "3-Moderate";
                case ESeverity.eMinor: return "4-Minor";
                case ESeverity.eCosmetic: return "5-Cosmetic";
                case ESeverity.eMissingFeature: return "6-Missing Feature";
                case ESeverity.eOpenWorkItem: return "7-Open Work Item";
                case ESeverity.eWishList: return "8-Wish List";
            }
            return "<Unknown>";
        }

        /// <summary>
        /// Prompts for the note text in an OK/Cancel dialog. Cancel writes nothing; any other
        /// result stores the text and raises an update event.
        /// </summary>
        public static void AddNote(ConnMgr inConnMgr, BugReport inReport)
        {
            var dialog = new GetComment(GetComment.EButtonStyle.eOKCancel, "BugReport Notes", "Enter notes for the bug report");
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;
            AddNote(inConnMgr, inReport, dialog.Comment, true);
        }

        public static void AddNote(ConnMgr inConnMgr, BugReport inReport, string inNotes, bool inReportEvent)
        {
            AddNote(inConnMgr, inReport.ReportKey, inNotes, inReportEvent);
        }
        /// <summary>
        /// Every other AddNote overload ends here. The note row is inserted first, so the
        /// eBugUpdated Event is saved only after the insert has run. Passing false, as
        /// CreateBugReport does, stores the note without an event.
        /// </summary>
        public static void AddNote(ConnMgr inConnMgr, PrimaryKey inReportKey, string inNotes, bool inReportEvent)
        {
            var cmd = "INSERT bugnotes SET FK_BugReports=@FK_BugReports, Notes=@Notes";
            var query = new NonQuery(inConnMgr, cmd);
            query.AddInputParameter("@FK_BugReports", inReportKey);
            query.AddInputParameter("@Notes", inNotes);
            query.Run();
            query.Close();

            if (inReportEvent == true)
            {
                Event actionSysEvent = new Event(Bugs.EBugReportEvents.eBugUpdated, inReportKey);
                actionSysEvent.Comments = inNotes;
                actionSysEvent.Save(inConnMgr);
            }
        }

        /// <summary>
        /// Turns an exception into a new report and returns its key. If any step throws, the catch
        /// swallows it and the method returns null.
        /// </summary>
        public static PrimaryKey CreateBugReport(ConnMgr inConnMgr, System.Exception inException)
        {
            try
            {
                var cmd = "INSERT bugreports SET FK_Projects=@FK_Projects, FK_Modules=@FK_Modules, Priority=@Priority, Severity=@Severity, Status=@Status, ReportedBy=@ReportedBy, Descr=@Descr, Details=@Details, ReportDate=@ReportDate";
                var query = new NonQuery(inConnMgr, cmd);
                // Every report created here goes to project 1 with no module, moderate priority,
                // critical severity and Open status, filed under the connection's current user.
                query.AddInputParameter("@FK_Projects", 1);
                query.AddInputParameter("@FK_Modules", null);
                query.AddInputParameter("@Priority", (int)EPriority.eModerate);
                query.AddInputParameter("@Severity", (int)ESeverity.eCritical);
                query.AddInputParameter("@Status", (int)EStatus.eOpen);
                query.AddInputParameter("@ReportedBy", inConnMgr.UserKey);
                // If the current thread has no name, concatenation with null leaves the
                // description as just "Exception in ".
                query.AddInputParameter("@Descr", "Exception in " + System.Threading.Thread.CurrentThread.Name);
                query.AddInputParameter("@Details", inException.Message);
                query.AddInputParameter("@ReportDate", DateTime.Now);
                // Run with a table name returns the key of the inserted row, which the BugNum
                // update and the notes below need.
                var key = query.Run("bugreports");
                query.Close();

                // BugNum is set in a second statement because its value is the new row's own
                // index: a report whose key Index is 42 gets BugNum 42.
                cmd = "UPDATE bugreports SET BugNum=@BugNum WHERE " + PrimaryKey.WhereClause;
                query = new NonQuery(inConnMgr, cmd);
                key.AddWhereParms(query);
                query.AddInputParameter("@BugNum", key.Index);
                query.Run();
                query.Close();

                // Stack traces are added as notes with inReportEvent false, so the only event
                // raised is the single eBugAdded below. An inner exception adds a second note that
                // joins its message and trace with a blank line.
                AddNote(inConnMgr, key, inException.StackTrace, false);
                if (inException.InnerException != null)
                {
                    AddNote(inConnMgr, key, inException.InnerException.Message + "\r\n\r\n" + inException.InnerException.StackTrace, false);
                }

                // The Event is saved last, after all the rows exist, with the exception message as
                // its comment.
                Event actionSysEvent = new Event(Bugs.EBugReportEvents.eBugAdded, key);
                actionSysEvent.Comments = inException.Message;
                actionSysEvent.Save(inConnMgr);
                return key;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Follows the same insert-then-BugNum sequence as the exception overload, using the
        /// caller's text. It adds no notes and uses the description as the event comment.
        /// </summary>
        public static PrimaryKey CreateBugReport(ConnMgr inConnMgr, string inDescr, string inDetails)
        {
            try
            {
                var cmd = "INSERT bugreports SET FK_Projects=@FK_Projects, FK_Modules=@FK_Modules, Priority=@Priority, Severity=@Severity, Status=@Status, ReportedBy=@ReportedBy, Descr=@Descr, Details=@Details, ReportDate=@ReportDate";
                var query = new NonQuery(inConnMgr, cmd);
                query.AddInputParameter("@FK_Projects", 1);
                query.AddInputParameter("@FK_Modules", null);
                query.AddInputParameter("@Priority", (int)EPriority.eModerate);
                query.AddInputParameter("@Severity", (int)ESeverity.eCritical);
                query.AddInputParameter("@Status", (int)EStatus.eOpen);
                query.AddInputParameter("@ReportedBy", inConnMgr.UserKey);
                query.AddInputParameter("@Descr", inDescr);
                query.AddInputParameter("@Details", inDetails);
                query.AddInputParameter("@ReportDate", DateTime.Now);
                var key = query.Run("bugreports");
                query.Close();

                cmd = "UPDATE bugreports SET BugNum=@BugNum WHERE " + PrimaryKey.WhereClause;
                query = new NonQuery(inConnMgr, cmd);
                key.AddWhereParms(query);
                query.AddInputParameter("@BugNum", key.Index);
                query.Run();
                query.Close();

                Event actionSysEvent = new Event(Bugs.EBugReportEvents.eBugAdded, key);
                actionSysEvent.Comments = inDescr;
                actionSysEvent.Save(inConnMgr);
                return key;
            }
            catch { }
            return null;
        }
    }


    /// <summary>
    /// A snapshot of one report's codes and keys. Its properties have public setters, and this
    /// class has no method that writes them back to the database.
    /// </summary>
    public class BugReport
    {
        public PrimaryKey ReportKey { get; set; }
        public Bugs.EClosedCode ClosedCode { get; set; }
        public Bugs.EPriority Priority { get; set; }
        public Bugs.ESeverity Severity { get; set; }
        public Bugs.EStatus Status { get; set; }
        public PrimaryKey Project { get; set; }
        public PrimaryKey Module { get; set; }
        public PrimaryKey AssignedTo { get; set; }

        /// <summary>
        /// ReportKey is taken from the row's own key and is not touched by Update, so Update can
        /// refresh the object from a later read of the same report.
        /// </summary>
        public BugReport(DataRow row)
        {
            ReportKey= new PrimaryKey(row);
            this.Update(row);
        }

        public void Update(DataRow row)
        {
            // Each code column must hold a non-null int, because the unboxing cast throws on
            // DBNull or any other numeric type. An integer outside the enum still casts and
            // displays as "<Unknown>".
            this.Status = (Bugs.EStatus)(int)row["Status"];
            this.ClosedCode = (Bugs.EClosedCode)(int)row["ClosedCode"];
            this.Priority = (Bugs.EPriority)(int)row["Priority"];
            this.Severity = (Bugs.ESeverity)(int)row["Severity"];
            // The nullable foreign keys are assigned only when present. A null column leaves the
            // property as it was: null on a fresh object, or the earlier key after a repeated
            // Update.
            if (!row.IsNull("FK_Projects")) this.Project = new PrimaryKey(row, "FK_Projects");
            if (!row.IsNull("FK_Modules")) this.Module = new PrimaryKey(row, "FK_Modules");
            if (!row.IsNull("AssignedTo")) this.AssignedTo = new PrimaryKey(row, "AssignedTo");
        }
    }
}
