/*
 * Builds, in the test database, a chain of rows from a new division down to a shift assignment,
 * keeping their keys so tests can check rows against them. LoadWeek then loads one week for that
 * division in dependency order: divisions, employees, clients, contracts and sites, then the
 * week's tables, then the post's locks, shifts and actual shifts. Only LoadWeek sets Divisions and
 * Employees, so Guard and any test using them need it to have run first. Each call replaces both.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using HQ.Tests.Clients;

namespace HQ.Tests.Scheduling
{
    /// <summary>
    /// A division of its own with a client, a security contract, a site and a post; a shift on the
    /// post with one assignment; guards of the division. LoadWeek loads the week as the Schedules
    /// window does (Schedules.LoadPostData), for this division only.
    /// </summary>
    internal class ScheduleData
    {
        public ConnMgr ConnMgr;
        /// <summary>
        /// Keys of the rows made by the constructor, one per table, in the order they were
        /// inserted.
        /// </summary>
        public PrimaryKey DivisionKey, ClientKey, ContractKey, SiteKey, PostKey, ShiftKey, AssignmentKey;
        /// <summary>
        /// Set by LoadWeek and replaced on each call; null before the first call.
        /// </summary>
        public ArrayList Divisions, Employees;
        /// <summary>The site's PIN: three digits, as EditSite/EditOfficeSite number sites, and free.</summary>
        public string SitePIN;

        public ScheduleData(ConnMgr inConnMgr, string inName, TimeSpan inStart, TimeSpan inEnd, HQ.Shift.EDOW inDOW, DateTime inFrom)
        {
            ConnMgr = inConnMgr;
            DivisionKey = ClientsData.Insert(inConnMgr, "divisions", "Name", inName, "Active", 1);
            ClientKey = ClientsData.Insert(inConnMgr, "clients", "Name", inName, "Status", 200L, "Classification", 0L,
                "FK_Divisions", DivisionKey, "Active", 1);
            ContractKey = ClientsData.Insert(inConnMgr, "contracts", "FK_Clients", ClientKey, "Name", inName + " Guards",
                "Status", 0, "ContractType", 0, "StartDate", inFrom);
            var used = ClientsData.Rows(inConnMgr, "SELECT PIN FROM sites WHERE PIN IS NOT NULL").Select(r => r["PIN"] as string);
            // Candidates run from 101 to 999 (899 values) as three-digit strings, and the first
            // one no site already uses is taken; First throws if every one is taken.
            SitePIN = Enumerable.Range(101, 899).Select(n => n.ToString("D3")).First(p => !used.Contains(p));
            SiteKey = ClientsData.Insert(inConnMgr, "sites", "FK_Contracts", ContractKey, "Name", inName + " HQ", "PIN", SitePIN,
                "Status", 1, "StartDate_", inFrom);
            PostKey = ClientsData.Insert(inConnMgr, "posts", "FK_Sites", SiteKey, "Name", "Front Gate", "PIN", "11", "StartDate", inFrom);
            // DOW is stored as the enum's int value, which decides the days of the week that get
            // actual shifts when a week is loaded.
            ShiftKey = ClientsData.Insert(inConnMgr, "sch_shifts", "FK_Posts", PostKey, "Name", "Day", "StartDate", inFrom,
                "StartTime", inStart, "EndTime", inEnd, "DOW", (int)inDOW);
            AssignmentKey = ClientsData.Insert(inConnMgr, "sch_assignments", "FK_Shifts", ShiftKey, "Name", "Officer 1");
        }

        /// <summary>
        /// Adds an employee in this division with the given name and PIN and returns its key; the
        /// guard is in Employees only after the next LoadWeek.
        /// </summary>
        public PrimaryKey NewGuard(string inFirst, string inLast, string inPIN)
        {
            return ClientsData.Insert(ConnMgr, "employees", "FirstName", inFirst, "LastName", inLast, "PIN", inPIN,
                "FK_Divisions", DivisionKey, "Classification", 200L, "Status", 200L, "Gender", "F", "Rating", 5f,
                "EmployeeType", 0, "SchOptions", 0, "HireDate", new DateTime(2015, 1, 1));
        }

        /// <summary>
        /// Drops the time, then steps back by the day-of-week number, Sunday being 0: a Wednesday
        /// (3) goes back 3 days, a Sunday stays as it is.
        /// </summary>
        public static DateTime Sunday(DateTime inDate)
        {
            return inDate.Date.AddDays(-(int)inDate.DayOfWeek);
        }

        /// <summary>
        /// Loads the week from inSunday up to seven days later and returns this data's post with
        /// its shifts loaded; Single throws if the post is not among the loaded sites.
        /// </summary>
        public HQ.Post LoadWeek(DateTime inSunday)
        {
            DateTime end = inSunday.AddDays(7);
            // Only this division is kept, and the client, contract and site loads below follow
            // from that list, so they stay within it.
            Divisions = new ArrayList(HQ.Scheduling.Division.Load(ConnMgr, null).Cast<HQ.Scheduling.Division>()
                .Where(d => d.Key == DivisionKey).ToList());
            Employees = Employee.Load(ConnMgr, Divisions, inSunday, end);
            ArrayList clients = Client.LoadAll(ConnMgr, null, Divisions, inSunday, end);
            ArrayList contracts = Contract.LoadAll(ConnMgr, null, clients, inSunday, end);
            ArrayList sites = HQ.Site.LoadAll(ConnMgr, null, contracts, inSunday, end);
            DataTable postTable = HQ.Post.LoadAllPosts(ConnMgr, null, inSunday, end);
            DataTable lockTable = HQ.Post.LoadAllLocks(ConnMgr, inSunday, end);
            DataTable shiftTable = HQ.Shift.LoadAllShifts(ConnMgr, postTable, inSunday, end);
            DataTable actualTable = ActualShift.LoadAllShifts(ConnMgr, shiftTable, inSunday, end);
            DataTable reqTable = HQ.Shift.LoadAllRequirements(ConnMgr);
            DataTable permTable = HQ.Shift.LoadAllPermanentShifts(ConnMgr, inSunday, end, shiftTable);
            DataTable assignmentTable = Assignment.LoadAll(ConnMgr, shiftTable);
            DataTable holidayTable = HQ.Shift.LoadAllHolidays(ConnMgr);
            DataTable restrictionTable = HQ.Site.LoadAllRestrictions(ConnMgr);
            // Restrictions and posts are loaded on every site before this data's post is picked
            // out of them.
            foreach (HQ.Site site in sites)
            {
                site.LoadRestrictions(restrictionTable, Employees);
                site.LoadPosts(postTable, null);
            }
            HQ.Post post = sites.Cast<HQ.Site>().SelectMany(s => s.Elements.Cast<HQ.Post>()).Single(p => p.Key == PostKey);
            post.LoadLocks(lockTable);
            post.LoadShifts(shiftTable, null);
            foreach (HQ.Shift shift in post.Elements)
            {
                // Each shift builds its actual shifts for the week from the tables loaded above.
                shift.LoadActualShifts(actualTable, ConnMgr, inSunday, end, Employees, reqTable, permTable, assignmentTable, holidayTable, null);
            }
            return post;
        }

        /// <summary>
        /// Takes the post's first shift and its actual shift whose original start falls on inDay;
        /// none or two on that day make Single throw.
        /// </summary>
        public ActualShift ShiftOn(HQ.Post inPost, DateTime inDay)
        {
            return ((HQ.Shift)inPost.Elements[0]).ActualShifts.Cast<ActualShift>().Single(a => a.OrigStart.Date == inDay);
        }

        /// <summary>
        /// Finds the employee among those the last LoadWeek loaded; Single throws if the guard is
        /// missing.
        /// </summary>
        public Employee Guard(PrimaryKey inKey)
        {
            return Employees.Cast<Employee>().Single(e => e.Key == inKey);
        }

        public DataRow[] Rows(string inSQL, params object[] inNamesAndValues)
        {
            return ClientsData.Rows(ConnMgr, inSQL, inNamesAndValues);
        }
    }
}
