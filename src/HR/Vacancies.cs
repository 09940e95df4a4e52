/*
 * Creates a vacancy row for an assignment, then records a vacancy-added event that points at both
 * the new vacancy and its assignment.
 */
using System;
using System.Windows.Forms;

using HQ;
using HQ.Scheduling;
using HQ.School;

namespace HQ.HR
{
    internal class Vacancies
    {
        /// <summary>
        /// Returns the key of the new sch_vacancies row. The creating user comes from the
        /// connection, and a null end date is sent as a null value so the vacancy stays open-ended.
        /// </summary>
        public static PrimaryKey AddVacancy(ConnMgr inConnMgr, PrimaryKey inAssignmentKey, DateTime inStartDate, DateTime? inEndDate, Shift.EDOW inDOW, string inComments)
        {
            string sql = "INSERT INTO sch_vacancies SET FK_Assignments=@FK_Assignments, FK_User=@FK_User, StartDate=@StartDate, EndDate=@EndDate,DOW=@DOW, Comments=@Comments";
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@FK_Assignments",  inAssignmentKey);
            q.AddInputParameter("@FK_User",         inConnMgr.UserKey);
            q.AddInputParameter("@StartDate",       inStartDate);
            if (!inEndDate.HasValue)
            {
                q.AddInputParameter("@EndDate", (PrimaryKey)null);
            }
            else
            {
                q.AddInputParameter("@EndDate", inEndDate.Value);
            }
            q.AddInputParameter("@DOW",             (int)inDOW);
            q.AddInputParameter("@Comments",        inComments);
            PrimaryKey key = q.Run("sch_vacancies");
            q.Close();
            // The event is built only after the insert, because it needs the new vacancy's key;
            // the assignment is attached as its foreign key.
            HQ.ActionSys.Event ev = new HQ.ActionSys.Event(ESchedulingEvents.eVacancyAdded, key, PrimaryKey.EOwner.eSchVacancy);
            ev.SetForeignKey(inAssignmentKey, PrimaryKey.EOwner.eAssignment);
            ev.Save(inConnMgr);
            return key;
        }

    }
}
