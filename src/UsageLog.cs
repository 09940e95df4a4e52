/*
 * Records user activity in a database through NonQuery inserts, parameterised with the user key
 * held by ConnMgr and a UTC timestamp. The EAction enum supplies the integer stored in usage_log,
 * and Action maps each value to a display label. RecordAction also saves login and logout events
 * through ActionSys.Event and compares the running assembly version with a local setting, raising
 * a version-change event when they differ. The search and test-access loggers write to a separate
 * searchlog table, each tagged with an EAccessType code.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Reflection;


namespace HQ
{
	public class UsageLog
    {
        #region Public Methods

        /// <summary>
        /// Returns a fixed label for each known action and "Unknown Action" for any other integer
        /// cast to EAction. Since eDoorStart and eDoorUnlocked share the value 40, both reach the
        /// eDoorStart case and return "Door Unlocked".
        /// </summary>
        public static string Action(EAction inAction)
        {
            switch ( inAction )
            {
                case EAction.eUnknown:
                    return ("Unknown");
                case EAction.eLogIn:
                    return ("Login");
                case EAction.eLogOut:
                    return ("Logout");
				case EAction.eAvailableUpdate:
					return ("Available Update");
				case EAction.eRequiredUpdate:
					return ("Required Update");
				case EAction.eCallCenter:
                    return ("CallCenter");
                case EAction.eCCDetailRpt:
                    return ("CC Detail Report");
                case EAction.eCCHistory:
                    return ("CC History");
                case EAction.eScheduling:
                    return ("Scheduling");
                case EAction.eSchedulingEnd:
                    return ("Scheduling End");
                case EAction.eSchedulingFilter:
                    return ("Filter List");
                case EAction.eVerifyEmployee:
                    return ("Verify Employee");
                case EAction.eUnderUtilization:
                    return ("Underutilization Search");
                case EAction.eDoorFailure:
                    return ("Door Failure");
                case EAction.eDoorLocked:
                    return ("Door Locked");
                case EAction.eDoorStart:
                    return ("Door Unlocked");
                case EAction.eUnauthorizedAccess:
                    return ("Unauthorized Access");
                default:
                    return ("Unknown Action");
            }
        }

        /// <summary>
        /// Record an action for a given employee
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inAction"></param>
        /// <param name="inEmpKey"></param>
        /// <param name="inComment"></param>
        public static void RecordEmployeeAction(ConnMgr inConnMgr, EAction inAction, PrimaryKey inEmpKey, string inComment)
        {
            // Any exception from building or running the insert is swallowed, so a logging failure
            // never reaches the caller and leaves no row.
            try
            {
                // Keys the row on the employee (FK_Employees) rather than on the logged-in user,
                // and stores an empty Version string.
                string tCommand = "INSERT INTO usage_log SET FK_Employees=@FK_Employees, Action=@Action, DateTime=@DateTime, Comment=@Comment, Version=@Version";
                NonQuery tQuery = new NonQuery(inConnMgr, tCommand);
                tQuery.AddInputParameter("@FK_Employees", inEmpKey);
                tQuery.AddInputParameter("@Action", (int)inAction);
                tQuery.AddInputParameter("@DateTime", DateTime.UtcNow);
                tQuery.AddInputParameter("@Version", "");
                // A null comment is bound through a null PrimaryKey cast; this casts a null
                // literal so the call resolves to the PrimaryKey overload of AddInputParameter
                // rather than the string one.
                if ( inComment == null )
                    tQuery.AddInputParameter("@Comment", (PrimaryKey)null);
                else
                {
                    string tComment = inComment;
                    tQuery.AddInputParameter("@Comment", tComment);
                }
                tQuery.Run();
                tQuery.Close();
            }
            catch
            {

            }
        }
        public static void RecordAction(ConnMgr inConnMgr, EAction inAction)
        {
            // Passes a null comment, which the three-argument overload binds as a null Comment
            // parameter.
            RecordAction(inConnMgr, inAction, null); 
        }
		public static void RecordAction(ConnMgr inConnMgr, EAction inAction, string inComment)
		{
			try
			{
				FileInfo tFileInfo = new FileInfo(Application.ExecutablePath);
				// The executing assembly's four-part version string is both stored in the row and
				// compared against the locally saved version below.
				string tVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                // Rows from this overload carry FK_User from the connection's current user, unlike
                // RecordEmployeeAction, which uses FK_Employees.
                string tCommand = "INSERT INTO usage_log SET FK_User=@FK_User, Action=@Action, DateTime=@DateTime, Comment=@Comment, Version=@Version";
				NonQuery tQuery = new NonQuery( inConnMgr, tCommand );
				tQuery.AddInputParameter( "@FK_User", inConnMgr.UserKey );
				tQuery.AddInputParameter( "@Action", (int)inAction );
				tQuery.AddInputParameter( "@DateTime", DateTime.UtcNow );
				tQuery.AddInputParameter( "@Version", tVersion );
				if ( inComment == null )
					tQuery.AddInputParameter( "@Comment", (PrimaryKey)null );
				else
				{
					string tComment = inComment;
					tQuery.AddInputParameter( "@Comment", tComment );
				}
				// The usage_log insert runs first; if it throws, the catch below also skips the
				// event saves and the version check.
				tQuery.Run();
				tQuery.Close();

                // Only eLogIn and eLogOut produce an ActionSys.Event; every other action leaves
                // tEvent null and writes only the usage_log row.
                HQ.ActionSys.Event tEvent = null;
                switch (inAction)
                {
                    case EAction.eLogIn:
                        tEvent = new ActionSys.Event(Users.User.EUserEvents.eLogin, inConnMgr.UserKey);
                        break;
                    case EAction.eLogOut:
                        tEvent = new ActionSys.Event(Users.User.EUserEvents.eLogout, inConnMgr.UserKey);
                        break;
                }
                if ( tEvent != null )
                {
                    // Event comments use local time (DateTime.Now), while the database rows above
                    // use UTC.
                    tEvent.Comments = string.Format("{0} {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
                    tEvent.Save(inConnMgr);
                }
                if ( inAction == EAction.eLogIn )
                {
                    string tLastVersion = inConnMgr.ReadLocalSetting("LASTUSEDHQVERSION", "");
                    if ( tLastVersion.CompareTo(tVersion) != 0 )
                    {
                        IPGlobalProperties tIPProps = IPGlobalProperties.GetIPGlobalProperties();
                        
                        // The new version is saved before the event is written, so if tEvent.Save
                        // throws, the next login sees matching versions and does not raise the
                        // event again.
                        inConnMgr.SaveLocalSetting("LASTUSEDHQVERSION", tVersion);

                        tEvent = new ActionSys.Event(Users.User.EUserEvents.eNewVersion, inConnMgr.UserKey);
                        // Builds a multi-line comment with the old and new versions, the local
                        // date and time, and the machine host name from IPGlobalProperties.
                        tEvent.Comments = string.Format("Old Version: {0}\r\nNew Version: {1}\r\nWhen: {2} {3}\r\nHost: {4}",
                                tLastVersion, tVersion, DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(),
                                tIPProps.HostName);
                        tEvent.Save(inConnMgr);
                    }
                }
			}
			catch
			{
			}
		}

        /// <summary>
        /// Unlike RecordAction, this method and the LogTest methods catch nothing, so a failed
        /// insert surfaces to the caller.
        /// </summary>
        public static void LogSearch(ConnMgr inConnMgr, string inReason, string inCriteria)
        {
            // DateTime is backquoted in this SQL, while the usage_log inserts use it unquoted.
            string tCommand = "INSERT INTO searchlog SET FK_User=@FK_User, `DateTime`=@DateTime, Reason=@Reason, Criteria=@Criteria, AccessType=@AccessType";
            NonQuery tQuery = new NonQuery(inConnMgr, tCommand);
            tQuery.AddInputParameter("@FK_User", inConnMgr.UserKey);
            tQuery.AddInputParameter("@DateTime", DateTime.UtcNow);
            tQuery.AddInputParameter("@Reason", inReason);
            tQuery.AddInputParameter("@Criteria", inCriteria);
            tQuery.AddInputParameter("@AccessType", (int)EAccessType.eSearchLog);
            tQuery.Run();
            tQuery.Close();
        }

        public static void LogTestAccess(ConnMgr inConnMgr, PrimaryKey inTestKey, string inReason)
        {
            // A null test key writes nothing, because FK_TestSeries is the only thing separating a
            // test-view row from a plain search row.
            if (inTestKey == null)
                return;
            // Shares the searchlog layout with the search logger but fills FK_TestSeries instead
            // of Criteria; the row is marked as a view through eTestView.
            string tCommand = "INSERT INTO searchlog SET FK_User=@FK_User, `DateTime`=@DateTime, Reason=@Reason, FK_TestSeries=@FK_TestSeries, AccessType=@AccessType";
            NonQuery tQuery = new NonQuery(inConnMgr, tCommand);
            tQuery.AddInputParameter("@FK_User", inConnMgr.UserKey);
            tQuery.AddInputParameter("@DateTime", DateTime.UtcNow);
            tQuery.AddInputParameter("@Reason", inReason);
            tQuery.AddInputParameter("@FK_TestSeries", inTestKey);
            tQuery.AddInputParameter("@AccessType", (int)EAccessType.eTestView);
            tQuery.Run();
            tQuery.Close();
        }

        public static void LogTestCancel(ConnMgr inConnMgr, PrimaryKey inTestKey, string inReason)
        {
            if (inTestKey == null)
                return;
            // Same insert as LogTestAccess, distinguished only by the eTestCancel access type (3).
            string tCommand = "INSERT INTO searchlog SET FK_User=@FK_User, `DateTime`=@DateTime, Reason=@Reason, FK_TestSeries=@FK_TestSeries, AccessType=@AccessType";
            NonQuery tQuery = new NonQuery(inConnMgr, tCommand);
            tQuery.AddInputParameter("@FK_User", inConnMgr.UserKey);
            tQuery.AddInputParameter("@DateTime", DateTime.UtcNow);
            tQuery.AddInputParameter("@Reason", inReason);
            tQuery.AddInputParameter("@FK_TestSeries", inTestKey);
            tQuery.AddInputParameter("@AccessType", (int)EAccessType.eTestCancel);
            tQuery.Run();
            tQuery.Close();
        }

        public static void LogTestUnlock(ConnMgr inConnMgr, PrimaryKey inTestKey, string inReason)
        {
            if (inTestKey == null)
                return;
            // Same insert as LogTestAccess, distinguished only by the eTestUnlock access type (2).
            string tCommand = "INSERT INTO searchlog SET FK_User=@FK_User, `DateTime`=@DateTime, Reason=@Reason, FK_TestSeries=@FK_TestSeries, AccessType=@AccessType";
            NonQuery tQuery = new NonQuery(inConnMgr, tCommand);
            tQuery.AddInputParameter("@FK_User", inConnMgr.UserKey);
            tQuery.AddInputParameter("@DateTime", DateTime.UtcNow);
            tQuery.AddInputParameter("@Reason", inReason);
            tQuery.AddInputParameter("@FK_TestSeries", inTestKey);
            tQuery.AddInputParameter("@AccessType", (int)EAccessType.eTestUnlock);
            tQuery.Run();
            tQuery.Close();
        }
        #endregion

        #region local types
        /// <summary>
        /// These integers are written to searchlog.AccessType, so changing a value changes how
        /// existing rows are read.
        /// </summary>
        public enum EAccessType
        {
            eSearchLog = 0,
            eTestView = 1,
            eTestUnlock=2,
            eTestCancel=3
        }
        /// <summary>
        /// These integers are persisted in usage_log.Action. Values are grouped in blocks of ten by
        /// area, such as 10–12, 20–22, 30–31 and 40–49.
        /// </summary>
        public enum EAction
		{
			eUnknown = 0,
			eLogIn = 1,
			eLogOut = 2,
			eAvailableUpdate = 4,
			eRequiredUpdate = 5,
			eCallCenter = 10,
			eCCHistory = 11,
			eCCDetailRpt = 12,
			eScheduling = 20,
			eSchedulingEnd = 21,
			eSchedulingFilter = 22,
            eVerifyEmployee = 30,
            eUnderUtilization = 31,
            /// <summary>
            /// eDoorStart and eDoorUnlocked are the same value (40), so a stored 40 cannot be told
            /// apart as one or the other.
            /// </summary>
            eDoorStart = 40,
            eDoorUnlocked = 40,
            eDoorLocked = 41,
            eUnauthorizedAccess = 42,
            eDoorFailure = 43,
            /// <summary>
            /// eDoorEnd (49) has no case in Action, so it is labelled "Unknown Action".
            /// </summary>
            eDoorEnd = 49, 
		}
        #endregion
    }
}
