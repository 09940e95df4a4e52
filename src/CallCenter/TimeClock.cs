/*
 * Records time clock events as rows in the timeclock table and shows a detail report of those
 * rows. RecordEvent binds the employee, site, post, action code, time and caller ID fields into an
 * INSERT, either on a NonQuery the caller supplies or on one it opens and closes itself. The
 * report path goes from a date prompt and a site prompt into a SELECT that turns stored action
 * numbers back into labels. It then hands the rows to a report viewer and logs the use.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace HQ.CallCenter
{
    public class TimeClock
    {
        /// <summary>
        /// These numbers are stored in timeclock.Action, and the report SQL maps them back to text
        /// by value (10 by IF, 0 to 2 by ELT position), so renumbering a member changes what
        /// existing rows show in the report.
        /// </summary>
        public enum EAction
        {
            eNoAction = 0,
            eClockIn = 1,
            eClockOut = 2,
            eCheckIn = 10,
            eInvalidCID = 100
        };

        /// <summary>
        /// An enum variable can hold any integer, so a value outside the five members falls to the
        /// default label.
        /// </summary>
        public static String Action(EAction inAction)
        {
            switch (inAction)
            {
                case EAction.eCheckIn:
                    return "Check-In";
                case EAction.eClockIn:
                    return "Clock-In";
                case EAction.eClockOut:
                    return "Clock-Out";
                case EAction.eInvalidCID:
                    return "Invalid CallerID";
                case EAction.eNoAction:
                    return "No Action";
                default:
                    return "<unknown action>";
            }
        }

        /// <summary>
        /// Opens its own NonQuery for a single insert and closes it once the shared overload
        /// returns.
        /// </summary>
        public static PrimaryKey RecordEvent(ConnMgr inConnMgr, PrimaryKey inEmployee, EAction inAction, System.DateTime inDateTime, PrimaryKey inSite, PrimaryKey inPost, String inCIDNumber, String inCIDName)
        {
            NonQuery q = new NonQuery(inConnMgr);
            PrimaryKey result = RecordEvent(q, inEmployee, inAction, inDateTime, inSite, inPost, inCIDNumber, inCIDName);
            q.Close();
            return result;
        }

        /// <summary>
        /// Reset swaps the command text on the caller's NonQuery, so one object can write several
        /// events; the caller keeps ownership and must close it. The action goes in as its integer,
        /// so eCheckIn is stored as 10, and the result is the key that Run returns for the
        /// timeclock insert.
        /// </summary>
        public static PrimaryKey RecordEvent(NonQuery q, PrimaryKey inEmployee, EAction inAction, System.DateTime inDateTime, PrimaryKey inSite, PrimaryKey inPost, String inCIDNumber, String inCIDName)
        {
            String Query = "INSERT INTO timeclock SET FK_Employees=@FK_Employees, FK_Sites=@FK_Sites, FK_Posts=@FK_Posts,Action=@Action, `DateTime`=@DateTime, CID_Number=@CID_Number, CID_Name=@CID_Name";
            q.Reset(Query);
            q.AddInputParameter("@FK_Employees", inEmployee);
            q.AddInputParameter("@FK_Sites", inSite);
            q.AddInputParameter("@FK_Posts", inPost);
            q.AddInputParameter("@Action", (int)inAction);
            q.AddInputParameter("@DateTime", inDateTime);
            q.AddInputParameter("@CID_Number", inCIDNumber);
            q.AddInputParameter("@CID_Name", inCIDName);
            return q.Run("timeclock");
        }

		public static void PrintTimeClockDetailReport(ConnMgr inConnMgr, System.DateTime inStartDate, System.DateTime inEndDate, PrimaryKey inSiteKey)
		{
			// Adjust users dates to system dates
			TimeSpan diff = System.DateTime.Now.Subtract(System.DateTime.UtcNow);
			// diff is local time minus UTC, so in a zone at UTC-5 it is -5 hours and a chosen
			// start of 08:00 becomes 03:00 before it is compared with the stored DateTime values.
			System.DateTime sd = inStartDate.Add(diff);
			System.DateTime ed = inEndDate.Add(diff);

			// Only diff.Hours is spliced into the SQL, which shifts each returned DateTime by
			// whole hours. Action 10 is tested first because ELT picks by position Action+1, so 0
			// gives 'No Action', 1 'Clock-In' and 2 'Clock-Out'.
			String cmd = "SELECT CID_Number, CID_Name,DATE_ADD(DateTime, interval " + diff.Hours.ToString()
				+ " HOUR) AS DateTime, employees.LastName as LastName, employees.FirstName as FirstName, employees.EmployeeID as EmployeeID, " +
				"sites.Name as Site, sites.BillingID as SiteID, " +
				"IF(timeclock.Action=10, 'Check-In', ELT(timeclock.Action+1, 'No Action', " +
				"'Clock-In', 'Clock-Out', 'Check-In', 'Invalid CID')) as Action " +

						"FROM timeclock " +
						"LEFT JOIN employees ON employees.PK_Index=timeclock.FK_Employees " +
						"LEFT JOIN sites ON sites.PK_Index=timeclock.FK_Sites " +
						"WHERE DateTime<=@EndDate AND DateTime>=@StartDate AND timeclock.FK_Sites=@SiteKey";

			Query q = new Query(inConnMgr, cmd, "timeclock", false);
			q.AddInputParameter("@StartDate", sd);
			q.AddInputParameter("@EndDate", ed);
			inSiteKey.AddWhereParms(q, "@SiteKey");
			DataTable dt = q.Run();
			q.Close();

			HQ.Reports.ReportProxy rp = new HQ.Reports.ReportProxy("HQ.CallCenter.TCDetailReport", dt, inConnMgr);
			rp.DisplayReport("Time Clock Detail Report");
			HQ.UsageLog.RecordAction(inConnMgr, HQ.UsageLog.EAction.eCCDetailRpt, null);
		}

		public static void PrintTimeClockDetailReport(ConnMgr inConnMgr)
		{
			// The defaults run from a week ago through tomorrow, and cancelling either dialog ends
			// without a report.
			System.DateTime sd = System.DateTime.Today.AddDays(-7);
			System.DateTime ed = System.DateTime.Today.AddDays(1);
			GetTwoDates gtd = new GetTwoDates(Properties.Resources.s_SelReportDates, Properties.Resources.s_StartDate, sd, Properties.Resources.s_EndDate, ed);
			if ((gtd.ShowDialog() == DialogResult.Cancel))
			{
				return;
			}
			// Get site to filter on
			PickSite ps = new PickSite(inConnMgr, true, (PrimaryKey)null);
			if ((ps.ShowDialog() == DialogResult.Cancel))
			{
				return;
			}

			// The end date moves one day later, so for a date at midnight the whole chosen end day
			// stays under the DateTime<=@EndDate test.
			TimeClock.PrintTimeClockDetailReport(inConnMgr, gtd.Date1, gtd.Date2.AddDays(1), ps.Selection);
		}

    }
}
