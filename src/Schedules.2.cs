/*
 * Loads the whole scheduling tree for the selected week window on a worker thread, stage by stage:
 * permissions, divisions and employees first, then clients, contracts, sites, posts, shifts and
 * actual shifts. A polling loop then keeps actual shifts current by fetching rows newer than a
 * stored modification timestamp. Shared flags steer both paths: mStopThread aborts, a set
 * mLoadPosts ends the load early with success, and mLoadingPosts pauses the poller. The class also
 * aligns the week window to Sunday. Its filter predicates walk an element's Owner chain to decide
 * whether requirements, restrictions, division or classification exclude an employee.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Threading;
using HQ.CriteriaSys;
using HQ.Scheduling;
using Syncfusion.Pdf.Parsing;

namespace HQ
{
    public partial class Schedules : Form
    {
        /// <summary>
        /// Entry point for a post load. It snapshots the current site, employee and the division,
        /// client and contract keys before anything is reloaded, so selections and menus can be
        /// restored by key once the lists are rebuilt. Setting mLoadingPosts first makes
        /// RunBackgroundThread idle for the whole load. On either early return below, mLoadingPosts
        /// stays set and the status entry is not cleared, so the poller keeps idling until a later
        /// load completes.
        /// </summary>
        void DoPostThread()
        {
            // The status entry shows one localized message per load stage through lStatus.Update
            // and is cleared only after LoadPostData returns true.
            StatusEntry lStatus = new StatusEntry(this, l_Status, pb_Status, mStatusQueue, SchedulingLocalization.s_Loading);
            mLoadingPosts = true;
            SiteListItem initialSite = null;
            // Both lookups fill their argument by reference. At the end of LoadPostData the site
            // snapshot is passed to SetCurrentSite even when null, while the employee is restored
            // only when one was found here.
            GetCurrentSite(ref initialSite);
            EmployeeListItem initialEmployee = null;
            GetCurrentEmployee(ref initialEmployee);
            // Each key falls back to null when nothing is selected at that level; the menu
            // builders in LoadPostData receive these keys to reselect entries.
            PrimaryKey divKey = mSelDivision == null ? null : mSelDivision.Key;
            PrimaryKey clKey = mSelClient == null ? null : mSelClient.Key;
            PrimaryKey conKey = mSelContract == null ? null : mSelContract.Key;
            PrepareToRunPostLoader();
            //Check cancel
            if (mStopThread)
            {
                // Cancelled before any data was touched, so nothing is loaded and mLoadingPosts is
                // left set.
                return;
            }

            // LoadPostData returns false only on cancellation through mStopThread; an early stop
            // through mLoadPosts still returns true and falls through to the UI refresh below.
            if (!LoadPostData(lStatus, divKey, clKey, conKey, initialSite, initialEmployee))
            {
                return;
            }

            // Clearing the flag lets the poller resume, and its next query uses the actual-shift
            // timestamp the load just recorded.
            mLoadingPosts = false;

            lStatus.Clear();
            // Runs after the flag is cleared so the site list and main status reflect the finished
            // load.
            UpdateSiteList();
            UpdateMainStatus();
        }

        /// <summary>
        /// Performs the load as a chain of stages, each nested inside the previous one, so a later
        /// stage runs only when every earlier one did. The order carries data dependencies:
        /// employees come before every restriction load because restrictions are handed mEmployees,
        /// clients feed Contract.LoadAll, contracts feed Site.LoadAll, the post table feeds shift
        /// loading, and the shift table feeds actual shifts, permanent shifts and assignments.
        /// After each stage a set mStopThread yields false and a set mLoadPosts yields true,
        /// leaving later stages unloaded.
        /// </summary>
        bool LoadPostData(StatusEntry lStatus, PrimaryKey divKey, PrimaryKey clKey, PrimaryKey conKey, SiteListItem initialSite, EmployeeListItem initialEmployee)
        {
            // siteTable is reused for six different tables in turn. Between Post.LoadAllPosts and
            // the per-site st.LoadPosts calls it must hold the post table, so no reassignment may
            // be placed in that span.
            DataTable siteTable = null;
            DataTable reqTable = null;

            // If mLoadPosts is already set on entry, nothing at all is loaded and the method
            // returns true.
            if (!mLoadPosts)
            {
                lStatus.Update(SchedulingLocalization.s_LoadPerms);
                // Permission records come first because the division, client, contract, site and
                // post loaders, and the per-post and per-shift loads, all take them as an
                // argument.
                mPermRecords = Permission.LoadPermsForCurrentUser(mConnMgr);

                //Check cancel
                if (mStopThread)
                {
                    return false;
                }

                //Division
                if (!mLoadPosts)
                {
                    lStatus.Update(SchedulingLocalization.s_LoadDivs);
                    // mDivisions is the root of the in-memory tree that every later traversal
                    // walks: the post collection here, GetAllShifts, FindActualShift and
                    // LoadActualShift.
                    mDivisions = Division.Load(mConnMgr, mPermRecords);

                    // With more than one division, the one whose Key matches
                    // mConnMgr.GetDivision() is moved to the front; for example [A, B, C] with C
                    // matching becomes [C, A, B]. The loop breaks right after Remove and Insert,
                    // so the changed list is never enumerated further. With no match the order is
                    // unchanged.
                    if (mDivisions.Count > 1)
                    {
                        PrimaryKey divisionInd = mConnMgr.GetDivision();
                        foreach (Division div in mDivisions)
                        {
                            if (div.Key == divisionInd)
                            {
                                mDivisions.Remove(div);
                                mDivisions.Insert(0, div);
                                break;
                            }
                        }
                    }

                    //Build div menu
                    BuildDivisionsMenu(divKey);
                    // Employees are loaded across all loaded divisions for the window's start and
                    // end dates; the next six stages attach authorizations, licenses, skills,
                    // groups, availability and leave to this same list.
                    lStatus.Update(SchedulingLocalization.s_LoadEmps);

                    //Employee
                    mEmployees = Employee.Load(mConnMgr, mDivisions, mStartDate, mEndDate);

                    //Check cancel
                    if (mStopThread)
                    {
                        return false;
                    }

                    if (!mLoadPosts)
                    {
                        lStatus.Update(SchedulingLocalization.s_LoadAuths);
                        // These authorizations are what FilterAuth, FilterSuspendedAuth and
                        // FilterExpiredAuth read through GetAuthorizations.
                        Employee.LoadAuthorizations(mConnMgr, mEmployees);

                        //Check cancel
                        if (mStopThread)
                        {
                            return false;
                        }

                        if (!mLoadPosts)
                        {
                            lStatus.Update(SchedulingLocalization.s_LoadLics);
                            // Licenses read later by FilterLicense through GetLicenses.
                            Employee.LoadLicenses(mConnMgr, mEmployees);

                            //Check cancel
                            if (mStopThread)
                            {
                                return false;
                            }

                            if (!mLoadPosts)
                            {
                                lStatus.Update(SchedulingLocalization.s_LoadSkills);
                                // Skills read later by FilterSkill through GetSkills.
                                Employee.LoadSkills(mConnMgr, mEmployees);

                                //Check cancel
                                if (mStopThread)
                                {
                                    return false;
                                }

                                if (!mLoadPosts)
                                {
                                    lStatus.Update(SchedulingLocalization.s_LoadGroups);
                                    // Groups read later by FilterGroup through GetGroups.
                                    Employee.LoadGroups(mConnMgr, mEmployees);

                                    //Check cancel
                                    if (mStopThread)
                                    {
                                        return false;
                                    }

                                    if (!mLoadPosts)
                                    {
                                        lStatus.Update(SchedulingLocalization.s_LoadAvailability);
                                        Employee.LoadAvailability(mConnMgr, mEmployees);

                                        //Check cancel
                                        if (mStopThread)
                                        {
                                            return false;
                                        }

                                        if (!mLoadPosts)
                                        {
                                            lStatus.Update(SchedulingLocalization.s_LoadLeave);
                                            Employee.LoadLeave(mConnMgr, mEmployees);

                                            //Check cancel
                                            if (mStopThread)
                                            {
                                                return false;
                                            }

                                            if (!mLoadPosts)
                                            {
                                                // Employees are shown as soon as their data is
                                                // complete, before clients load; DisplayEmployees
                                                // marshals to the UI thread and holds this worker
                                                // until the display has run.
                                                DisplayEmployees();
                                                lStatus.Update(SchedulingLocalization.s_LoadClients);
                                                // Clients are loaded for the same permissions,
                                                // divisions and window; their restrictions are
                                                // attached below from a single restriction table.
                                                ArrayList clients = Client.LoadAll(mConnMgr, mPermRecords, mDivisions, mStartDate, mEndDate);

                                                //Check cancel
                                                if (mStopThread)
                                                {
                                                    return false;
                                                }

                                                if (!mLoadPosts)
                                                {
                                                    //Build cl menu
                                                    BuildClientsMenu(clKey);

                                                    // One query returns restrictions for all clients,
                                                    // and each client is handed that whole table
                                                    // together with mEmployees.
                                                    lStatus.Update(SchedulingLocalization.s_LoadClientRes);
                                                    siteTable = Client.LoadAllRestrictions(mConnMgr);
                                                    foreach (Client cl in clients)
                                                    {
                                                        cl.LoadRestrictions(siteTable, mEmployees);

                                                        //Check cancel
                                                        if (mStopThread)
                                                        {
                                                            return false;
                                                        }
                                                        // A set mLoadPosts inside this loop returns true
                                                        // with some clients still lacking restrictions and
                                                        // every later stage skipped.
                                                        if (mLoadPosts)
                                                        {
                                                            return true;
                                                        }
                                                    }

                                                    lStatus.Update(SchedulingLocalization.s_LoadContracts);
                                                    // Contracts are loaded from the client list just
                                                    // built, with the same permissions and window.
                                                    ArrayList contracts = Contract.LoadAll(mConnMgr, mPermRecords, clients, mStartDate, mEndDate);

                                                    //Check cancel
                                                    if (mStopThread)
                                                    {
                                                        return false;
                                                    }

                                                    if (!mLoadPosts)
                                                    {
                                                        BuildContractsMenu(conKey);
                                                        lStatus.Update(SchedulingLocalization.s_LoadContractRes);
                                                        // Restrictions and requirements for all contracts
                                                        // come from two queries; each contract then receives
                                                        // both tables.
                                                        siteTable = Contract.LoadAllRestrictions(mConnMgr);
                                                        reqTable = Contract.LoadAllRequirements(mConnMgr);

                                                        foreach (Contract con in contracts)
                                                        {
                                                            con.LoadRestrictions(siteTable, mEmployees);
                                                            // Cancellation and early stop are checked once per
                                                            // contract, after both tables are applied.
                                                            con.LoadRequirements(reqTable);

                                                            //Check cancel
                                                            if (mStopThread)
                                                            {
                                                                return false;
                                                            }
                                                            if (mLoadPosts)
                                                            {
                                                                return true;
                                                            }
                                                        }

                                                        lStatus.Update(SchedulingLocalization.s_LoadSites);
                                                        // Sites are loaded from the contract list just
                                                        // built.
                                                        ArrayList sites = HQ.Site.LoadAll(mConnMgr, mPermRecords, contracts, mStartDate, mEndDate);

                                                        //Check cancel
                                                        if (mStopThread)
                                                        {
                                                            return false;
                                                        }

                                                        if (!mLoadPosts)
                                                        {
                                                            // All three menus are rebuilt and the site list
                                                            // built now that sites exist; the division menu was
                                                            // already built once after divisions loaded, so a
                                                            // full load builds it twice.
                                                            BuildDivisionsMenu(divKey);
                                                            BuildClientsMenu(clKey);
                                                            BuildContractsMenu(conKey);
                                                            BuildSitesList();

                                                            lStatus.Update(SchedulingLocalization.s_LoadSiteRes);
                                                            // Site restrictions and requirements follow the same
                                                            // two-query pattern as contracts.
                                                            siteTable = HQ.Site.LoadAllRestrictions(mConnMgr);
                                                            reqTable = HQ.Site.LoadAllRequirements(mConnMgr);
                                                            foreach (Site s in sites)
                                                            {
                                                                s.LoadRestrictions(siteTable, mEmployees);
                                                                s.LoadRequirements(reqTable);

                                                                //Check cancel
                                                                if (mStopThread)
                                                                {
                                                                    return false;
                                                                }
                                                                if (mLoadPosts)
                                                                {
                                                                    return true;
                                                                }
                                                            }

                                                            lStatus.Update(SchedulingLocalization.s_LoadPosts);
                                                            // From here until the per-site st.LoadPosts calls,
                                                            // siteTable holds the post table; it is also the
                                                            // input to Shift.LoadAllShifts.
                                                            siteTable = Post.LoadAllPosts(mConnMgr, mPermRecords, mStartDate, mEndDate);

                                                            //Check cancel
                                                            if (mStopThread)
                                                            {
                                                                return false;
                                                            }

                                                            // A null post table skips every remaining stage yet
                                                            // still returns true, leaving mPosts_StartDate and
                                                            // mPosts_EndDate at their previous values.
                                                            if (siteTable != null && !mLoadPosts)
                                                            {
                                                                lStatus.Update(SchedulingLocalization.s_LoadPostLocks);
                                                                // Locks are loaded for the window and attached to
                                                                // each post in the post-shift pass below.
                                                                DataTable lockTable = Post.LoadAllLocks(mConnMgr, mStartDate, mEndDate);

                                                                //Check cancel
                                                                if (mStopThread)
                                                                {
                                                                    return false;
                                                                }

                                                                if (!mLoadPosts)
                                                                {
                                                                    lStatus.Update(SchedulingLocalization.s_LoadShifts);
                                                                    // Shifts are loaded for the posts in siteTable, and
                                                                    // the resulting table in turn narrows actual shifts,
                                                                    // permanent shifts and assignments.
                                                                    DataTable shiftTable = Shift.LoadAllShifts(mConnMgr, siteTable, mStartDate, mEndDate);

                                                                    //Check cancel
                                                                    if (mStopThread)
                                                                    {
                                                                        return false;
                                                                    }

                                                                    if (!mLoadPosts)
                                                                    {
                                                                        lStatus.Update(SchedulingLocalization.s_LoadActualShifts);
                                                                        DataTable actualTable = ActualShift.LoadAllShifts(mConnMgr, shiftTable, mStartDate, mEndDate);
                                                                        // Starting from DateTime.MinValue, this baseline
                                                                        // becomes one second past the newest PK_Modified
                                                                        // among the loaded actual shifts; UpdateActualShifts
                                                                        // passes it back when polling.
                                                                        mMod_ActualShifts = GetLatestModDate(actualTable, DateTime.MinValue);

                                                                        //Check cancel
                                                                        if (mStopThread)
                                                                        {
                                                                            return false;
                                                                        }

                                                                        if (!mLoadPosts)
                                                                        {
                                                                            lStatus.Update(SchedulingLocalization.s_LoadShiftReqs);
                                                                            // Shift requirements are loaded without a date
                                                                            // window.
                                                                            DataTable reqShiftTable = Shift.LoadAllRequirements(mConnMgr);

                                                                            //Check cancel
                                                                            if (mStopThread)
                                                                            {
                                                                                return false;
                                                                            }

                                                                            if (!mLoadPosts)
                                                                            {
                                                                                lStatus.Update(SchedulingLocalization.s_LoadPermShifts);
                                                                                DataTable permTable = Shift.LoadAllPermanentShifts(mConnMgr, mStartDate, mEndDate, shiftTable);
                                                                                // Same baseline rule as for actual shifts, kept in
                                                                                // mMod_PermAssignments for permanent shifts.
                                                                                mMod_PermAssignments = GetLatestModDate(permTable, DateTime.MinValue);

                                                                                //Check cancel
                                                                                if (mStopThread)
                                                                                {
                                                                                    return false;
                                                                                }

                                                                                if (!mLoadPosts)
                                                                                {
                                                                                    lStatus.Update(SchedulingLocalization.s_LoadAssignments);
                                                                                    // Assignments are narrowed by the shift table rather
                                                                                    // than by date.
                                                                                    DataTable assignmentTable = Assignment.LoadAll(mConnMgr, shiftTable);

                                                                                    //Check cancel
                                                                                    if (mStopThread)
                                                                                    {
                                                                                        return false;
                                                                                    }

                                                                                    if (!mLoadPosts)
                                                                                    {
                                                                                        lStatus.Update(SchedulingLocalization.s_LoadHolidays);
                                                                                        // Holidays are loaded without any filter and passed
                                                                                        // to every LoadActualShifts call below.
                                                                                        DataTable holidayTable = Shift.LoadAllHolidays(mConnMgr);

                                                                                        //Check cancel
                                                                                        if (mStopThread)
                                                                                        {
                                                                                            return false;
                                                                                        }

                                                                                        if (!mLoadPosts)
                                                                                        {
                                                                                            lStatus.Update(SchedulingLocalization.s_LoadSitePosts);
                                                                                            // posts gathers each Post once even if the traversal
                                                                                            // reaches it more than once; ArrayList.Contains is a
                                                                                            // linear scan, so this step grows with the square of
                                                                                            // the post count.
                                                                                            ArrayList posts = new ArrayList();
                                                                                            // The traversal walks the tree rooted at mDivisions
                                                                                            // rather than the sites list returned earlier,
                                                                                            // reaching each site through its Division, Client
                                                                                            // and Contract chain.
                                                                                            foreach (Division div in mDivisions)
                                                                                            {
                                                                                                foreach (Client c in div.Elements)
                                                                                                {
                                                                                                    foreach (Contract con in c.Elements)
                                                                                                    {
                                                                                                        foreach (Site st in con.Elements)
                                                                                                        {
                                                                                                            // Uses siteTable while it still holds the post table
                                                                                                            // from Post.LoadAllPosts.
                                                                                                            st.LoadPosts(siteTable, mPermRecords);

                                                                                                            foreach (Post p in st.Elements)
                                                                                                            {
                                                                                                                if (!posts.Contains(p))
                                                                                                                {
                                                                                                                    posts.Add(p);
                                                                                                                }
                                                                                                            }

                                                                                                            //Check cancel
                                                                                                            if (mStopThread)
                                                                                                            {
                                                                                                                // Cancellation and early stop are checked after each
                                                                                                                // site and again at each enclosing contract, client
                                                                                                                // and division level.
                                                                                                                return false;
                                                                                                            }
                                                                                                            if (mLoadPosts)
                                                                                                            {
                                                                                                                return true;
                                                                                                            }
                                                                                                        }

                                                                                                        //Check cancel
                                                                                                        if (mStopThread)
                                                                                                        {
                                                                                                            return false;
                                                                                                        }
                                                                                                        if (mLoadPosts)
                                                                                                        {
                                                                                                            return true;
                                                                                                        }
                                                                                                    }

                                                                                                    //Check cancel
                                                                                                    if (mStopThread)
                                                                                                    {
                                                                                                        return false;
                                                                                                    }
                                                                                                    if (mLoadPosts)
                                                                                                    {
                                                                                                        return true;
                                                                                                    }
                                                                                                }

                                                                                                //Check cancel
                                                                                                if (mStopThread)
                                                                                                {
                                                                                                    return false;
                                                                                                }
                                                                                                if (mLoadPosts)
                                                                                                {
                                                                                                    return true;
                                                                                                }
                                                                                            }

                                                                                            // The site list is refreshed once every site has its
                                                                                            // posts, before shifts are attached.
                                                                                            UpdateSiteList();

                                                                                            lStatus.Update(SchedulingLocalization.s_LoadPostShifts);
                                                                                            // Records whether any loaded post belongs to the
                                                                                            // site GetSite returns, which decides below whether
                                                                                            // the post list is rebuilt.
                                                                                            bool foundSite = false;
                                                                                            foreach (Post p in posts)
                                                                                            {
                                                                                                // Per post, locks and shifts are attached first.
                                                                                                // Each shift then receives its actual shifts, built
                                                                                                // from the actual-shift, shift-requirement,
                                                                                                // permanent-shift, assignment and holiday tables
                                                                                                // loaded above.
                                                                                                p.LoadLocks(lockTable);
                                                                                                p.LoadShifts(shiftTable, mPermRecords);
                                                                                                foreach (Shift s in p.Elements)
                                                                                                {
                                                                                                    s.LoadActualShifts(actualTable, mConnMgr, mStartDate, mEndDate, mEmployees, reqShiftTable, permTable, assignmentTable, holidayTable, mPermRecords);
                                                                                                    //Check cancel
                                                                                                    if (mStopThread)
                                                                                                    {
                                                                                                        return false;
                                                                                                    }
                                                                                                    if (mLoadPosts)
                                                                                                    {
                                                                                                        return true;
                                                                                                    }
                                                                                                }

                                                                                                //Check cancel
                                                                                                if (mStopThread)
                                                                                                {
                                                                                                    return false;
                                                                                                }
                                                                                                if (mLoadPosts)
                                                                                                {
                                                                                                    return true;
                                                                                                }

                                                                                                // Compares the post's Owner with GetSite using ==,
                                                                                                // after the post's shifts are loaded.
                                                                                                if (p.Owner == GetSite)
                                                                                                {
                                                                                                    foundSite = true;
                                                                                                }
                                                                                            }

                                                                                            // BuildPostsList is skipped when no loaded post
                                                                                            // belongs to the current site.
                                                                                            if (foundSite)
                                                                                            {
                                                                                                BuildPostsList();
                                                                                            }

                                                                                            lStatus.Update(SchedulingLocalization.s_LoadPostRes);
                                                                                            // siteTable can be reused now that every site has
                                                                                            // loaded its posts; it holds post restrictions for
                                                                                            // this pass and post requirements for the next.
                                                                                            siteTable = Post.LoadAllRestrictions(mConnMgr);
                                                                                            foreach (Post p in posts)
                                                                                            {
                                                                                                p.LoadRestrictions(siteTable, mEmployees);

                                                                                                //Check cancel
                                                                                                if (mStopThread)
                                                                                                {
                                                                                                    return false;
                                                                                                }

                                                                                                if (mLoadPosts)
                                                                                                {
                                                                                                    return true;
                                                                                                }
                                                                                            }

                                                                                            lStatus.Update(SchedulingLocalization.s_LoadPostReqs);
                                                                                            siteTable = Post.LoadAllRequirements(mConnMgr);
                                                                                            // A second pass over the same distinct posts
                                                                                            // attaches requirements, with the same per-post
                                                                                            // cancel and early-stop checks.
                                                                                            foreach (Post p in posts)
                                                                                            {
                                                                                                p.LoadRequirements(siteTable);

                                                                                                //Check cancel
                                                                                                if (mStopThread)
                                                                                                {
                                                                                                    return false;
                                                                                                }

                                                                                                if (mLoadPosts)
                                                                                                {
                                                                                                    return true;
                                                                                                }
                                                                                            }

                                                                                            // The window is recorded only after a complete load,
                                                                                            // so these fields describe the dates the in-memory
                                                                                            // tree covers.
                                                                                            mPosts_StartDate = mStartDate;
                                                                                            mPosts_EndDate = mEndDate;

                                                                                            // SetCurrentSite receives the snapshot even when it
                                                                                            // is null; the employee is restored only when one
                                                                                            // was selected before the load.
                                                                                            SetCurrentSite(initialSite);
                                                                                            if (initialEmployee != null)
                                                                                            {
                                                                                                SelectedEmployee = initialEmployee.Employee;
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached after a full load, after a null post table, or directly when mLoadPosts was
            // set on entry.
            return true;
        }

        /// <summary>
        /// Returns one second past the newest PK_Modified value in the table, or inLastMod when no
        /// row is newer. Example: starting from MinValue with rows at 10:00:00 and 10:05:00, the
        /// result is 10:00:01 after the first row and 10:05:01 after the second. Later rows are
        /// compared with the already advanced value, so a row less than one second newer than the
        /// current maximum leaves the result unchanged. A null or empty table returns inLastMod.
        /// </summary>
        DateTime GetLatestModDate(DataTable inDT, DateTime inLastMod)
        {
            DateTime last = inLastMod;
            if (inDT == null)
            {
                return inLastMod;
            }
            foreach (DataRow dr in inDT.Rows)
            {
                // The cast requires every row to carry a PK_Modified column holding a DateTime; a
                // DBNull value makes it throw.
                DateTime cur = (DateTime)dr["PK_Modified"];
                if (cur > last)
                {
                    last = cur.AddSeconds(1.0);
                }
            }
            return last;
        }

        /// <summary>
        /// Background polling loop that ends only when mStopThread is set. While a load runs, or
        /// before any divisions exist, it checks again every second. Otherwise it polls actual and
        /// then permanent shifts and waits five seconds. A continue taken because a load started
        /// skips both the status refresh and the wait, returning to the one-second idle. An
        /// exception from either update is swallowed; unless a load began, the round still reaches
        /// the status check and the wait.
        /// </summary>
        void RunBackgroundThread()
        {
            while (!mStopThread)
            {
                if (mLoadingPosts || mDivisions == null || mDivisions.Count == 0)
                {
                    // One-second idle while a load runs or before the first load has produced
                    // divisions.
                    Thread.Sleep(1000);
                }
                else
                {
                    // Tracks whether either update reported a change; UpdatePermanentShifts always
                    // returns false, so only UpdateActualShifts can set it.
                    bool changesMade = false;
                    try
                    {
                        if (UpdateActualShifts())
                        {
                            changesMade = true;
                        }
                        // If a load started during the update, the rest of this round is dropped
                        // and the loop returns to idling.
                        if (mLoadingPosts)
                        {
                            continue;
                        }
                        if (UpdatePermanentShifts())
                        {
                            changesMade = true;
                        }
                        if (mLoadingPosts)
                        {
                            continue;
                        }
                    }
                    catch
                    {
                        // After an exception, a running load sends the loop straight back to
                        // idling; otherwise the round continues with whatever changesMade already
                        // holds.
                        if (mLoadingPosts)
                        {
                            continue;
                        }
                    }
                    if (changesMade)
                    {
                        // Called from this background thread, and only when an update reported a
                        // change.
                        UpdateMainStatus();
                    }
                    // Five-second interval between polls.
                    Thread.Sleep(5000);
                }
            }
        }

        /// <summary>
        /// Always reports no change.
        /// </summary>
        bool UpdatePermanentShifts()
        {
            return false;
        }

        /// <summary>
        /// Queries actual shifts for every shift in the tree, filtered by mMod_ActualShifts, and
        /// merges them into the tree. A row whose key is already present updates that ActualShift
        /// and raises ElementChanged. Any other row is offered to each shift until one creates an
        /// ActualShift. Returns true whenever the query returned rows, even if none matched a
        /// shift, and false for no rows or when a load begins mid-merge.
        /// </summary>
        bool UpdateActualShifts()
        {
            List<Shift> allShifts = GetAllShifts();
            DataTable actualTable = ActualShift.LoadAllShifts(mConnMgr, allShifts, mStartDate, mEndDate, mMod_ActualShifts);
            // A null or empty result means nothing to merge, and the timestamp stays as it was.
            if (actualTable == null || actualTable.Rows.Count == 0)
            {
                return false;
            }
            // The timestamp advances before the rows are merged, so rows skipped by the
            // mLoadingPosts return below are not requested again with this value; the next load
            // resets it.
            mMod_ActualShifts = GetLatestModDate(actualTable, mMod_ActualShifts);
            foreach (DataRow dr in actualTable.Rows)
            {
                // Checked per row because a load reassigns mDivisions and mEmployees, which this
                // merge walks.
                if (mLoadingPosts)
                {
                    return false;
                }
                PrimaryKey key = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                // A linear search of the entire tree for every row, so a poll costs roughly rows
                // times total actual shifts.
                ActualShift actualShift = FindActualShift(key);
                if (actualShift == null)
                {
                    // A null result means no shift accepted the row, and the row is dropped.
                    actualShift = LoadActualShift(dr);
                    if (actualShift != null)
                    {
                        ActualShift existing = null;
                        // For a newly created ActualShift, the first entry in its shift's
                        // ActualShifts with the same non-null Assignment and an equal StartDate is
                        // removed.
                        foreach (ActualShift a in actualShift.Shift.ActualShifts)
                        {
                            if (a.Assignment != null && actualShift.Assignment != null &&
                                a.Assignment == actualShift.Assignment &&
                                a.StartDate == actualShift.StartDate)
                            {
                                existing = a;
                                break;
                            }
                        }
                        if (existing != null)
                        {
                            actualShift.Shift.ActualShifts.Remove(existing);
                        }
                        // The post list is rebuilt only when the new actual shift lies under the
                        // selected site.
                        Site site = actualShift.GetAncestor<Site>();
                        if (mSelSite != null && site == mSelSite)
                        {
                            BuildPostsList();
                        }
                    }
                }
                else
                {
                    // Existing entries are updated in place from the row and mEmployees, then
                    // ElementChanged is raised for them.
                    actualShift.Update(dr, mEmployees);
                    ElementChanged(actualShift);
                }
            }
            return true;
        }

        /// <summary>
        /// Flattens the tree into one list of shifts in division, client, contract, site, post
        /// order; unlike the post collection in LoadPostData, it does not remove duplicates.
        /// </summary>
        List<Shift> GetAllShifts()
        {
            List<Shift> ret = new List<Shift>();
            foreach (Division div in mDivisions)
            {
                foreach (Client c in div.Elements)
                {
                    foreach (Contract co in c.Elements)
                    {
                        foreach (Site s in co.Elements)
                        {
                            foreach (Post p in s.Elements)
                            {
                                foreach (Shift sh in p.Elements)
                                {
                                    ret.Add(sh);
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Searches every actual shift in the tree and returns the first whose Key equals inKey via
        /// ==, or null when none does.
        /// </summary>
        ActualShift FindActualShift(PrimaryKey inKey)
        {
            foreach (Division div in mDivisions)
            {
                foreach (Client c in div.Elements)
                {
                    foreach (Contract con in c.Elements)
                    {
                        foreach (Site s in con.Elements)
                        {
                            foreach (Post p in s.Elements)
                            {
                                foreach (Shift sh in p.Elements)
                                {
                                    foreach (ActualShift a in sh.ActualShifts)
                                    {
                                        if (a.Key == inKey)
                                        {
                                            return a;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Offers the row to each shift in tree order and returns the first non-null ActualShift
        /// that Shift.LoadActualShift produces, or null if every shift declines it.
        /// </summary>
        ActualShift LoadActualShift(DataRow inRow)
        {
            foreach (Division div in mDivisions)
            {
                foreach (Client c in div.Elements)
                {
                    foreach (Contract co in c.Elements)
                    {
                        foreach (Site s in co.Elements)
                        {
                            foreach (Post p in s.Elements)
                            {
                                foreach (Shift sh in p.Elements)
                                {
                                    ActualShift ret = sh.LoadActualShift(mConnMgr, inRow, mEmployees, mStartDate, mEndDate);
                                    if (ret != null)
                                    {
                                        return ret;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when either two-week view menu item is checked; SetStartDate reads it to choose a 7
        /// or 14 day window.
        /// </summary>
        protected bool Use2Weeks
        {
            get
            {
                return mi_View2Weeks.Checked || mi_View2WeeksDown.Checked;
            }
        }

        /// <summary>
        /// Aligns the window to the Sunday on or before inStartDate, so a Wednesday steps back
        /// three days. The end date is 7 days later, or 14 with Use2Weeks, and is exclusive: the
        /// label shows the day before it. A requested reload runs after mStartDate and mEndDate are
        /// set but before the label is updated.
        /// </summary>
        protected void SetStartDate(DateTime inStartDate, bool inReload)
        {
            DateTime startDate = inStartDate;
            // Only the date steps back; any time of day in inStartDate is kept in mStartDate.
            while (startDate.DayOfWeek != DayOfWeek.Sunday)
            {
                startDate = startDate.AddDays(-1.0);
            }
            mStartDate = startDate;
            mEndDate = startDate.AddDays((double)(Use2Weeks ? 2 * 7 : 7));

            if (inReload)
            {
                ReloadPosts(false);
            }
            // The Sunday of the current week, found the same way from today's date, anchors the
            // relative label.
            DateTime checkDate = DateTime.Today;
            while (checkDate.DayOfWeek != DayOfWeek.Sunday)
            {
                checkDate = checkDate.AddDays(-1.0);
            }
            // Whole weeks between the two Sundays, truncated toward zero. A start two Sundays back
            // gives -14 / 7 = -2, shown as 2 followed by s_WeeksAgo. A time of day carried in
            // inStartDate adds a fraction that the cast drops.
            int weekDif = (int)(mStartDate.Subtract(checkDate).TotalDays / 7.0);
            string relDate;
            if (weekDif == 0)
            {
                relDate = "Current";
            }
            else if (weekDif < 0)
            {
                // Past weeks show the positive count with the localized suffix; future weeks use
                // the literal text below.
                relDate = -1 * weekDif + " " + SchedulingLocalization.s_WeeksAgo;
            }
            else
            {
                relDate = weekDif + " weeks ahead";
            }
            // Shows the start and the last included day as MM/dd, then the relative text on a
            // second line.
            l_SelDate.Text = string.Format("{0}-{1}\n{2}", mStartDate.ToString("MM/dd"), mEndDate.AddDays(-1.0).ToString("MM/dd"), relDate);

            // The button is enabled only when a week other than the current one is shown.
            b_SelDate.Enabled = weekDif != 0;
        }

        /// <summary>
        /// The filter predicates return true to exclude the employee. When the authorization filter
        /// bit is off and inIgnoreFilters is false, nothing is excluded. Otherwise an employee with
        /// no authorization list is excluded. One holding any authorization whose AuthTypeKey
        /// equals the requirement's ReqTypeKey passes, whatever that authorization's permission
        /// state; the next two methods judge suspended and expired states.
        /// </summary>
        protected bool FilterAuth(Employee inEmployee, Requirement inReq, bool inIgnoreFilters)
        {
            if (!inIgnoreFilters && (mFilter & EFilters.eAuthorizations) == 0)
            {
                return false;
            }
            if (inEmployee.GetAuthorizations == null)
            {
                return true;
            }
            foreach (Employee.EmpAuth ea in inEmployee.GetAuthorizations)
            {
                if (ea.AuthTypeKey == inReq.ReqTypeKey)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when a matching authorization has the eSuspended permission, and also when
        /// the employee has no authorization list at all; an employee holding no authorization of
        /// this type gets false.
        /// </summary>
        protected bool FilterSuspendedAuth(Employee inEmployee, Requirement inReq, bool inIgnoreFilters)
        {
            if (!inIgnoreFilters && (mFilter & EFilters.eAuthorizations) == 0)
            {
                return false;
            }
            if (inEmployee.GetAuthorizations == null)
            {
                return true;
            }
            foreach (Employee.EmpAuth ea in inEmployee.GetAuthorizations)
            {
                if (ea.AuthTypeKey == inReq.ReqTypeKey && ea.Perm == Authorizations.EPermission.eSuspended)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as FilterSuspendedAuth, testing for eExpired instead.
        /// </summary>
        protected bool FilterExpiredAuth(Employee inEmployee, Requirement inReq, bool inIgnoreFilters)
        {
            if (!inIgnoreFilters && (mFilter & EFilters.eAuthorizations) == 0)
            {
                return false;
            }
            if (inEmployee.GetAuthorizations == null)
            {
                return true;
            }
            foreach (Employee.EmpAuth ea in inEmployee.GetAuthorizations)
            {
                if (ea.AuthTypeKey == inReq.ReqTypeKey && ea.Perm == Authorizations.EPermission.eExpired)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Excludes unless some license of the required type is Valid and either has no expiry or
        /// an expiry of today or later. For example, a valid license that expired yesterday is
        /// passed over, and with no other match the employee is excluded. A null license list also
        /// excludes.
        /// </summary>
        protected bool FilterLicense(Employee inEmployee, Requirement inReq, bool inIgnoreFilters)
        {
            if (!inIgnoreFilters && (mFilter & EFilters.eLicenses) == 0)
            {
                return false;
            }
            if (inEmployee.GetLicenses == null)
            {
                return true;
            }
            foreach (Employee.EmpLicense el in inEmployee.GetLicenses)
            {
                if (el.LicenseTypeKey == inReq.ReqTypeKey)
                {
                    if (el.Valid && (!el.HasExp || el.Exp >= DateTime.Today))
                    {
                        return false; //We are not filtering them
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same rule as FilterLicense, applied to skills and gated by the skills filter bit.
        /// </summary>
        protected bool FilterSkill(Employee inEmployee, Requirement inReq, bool inIgnoreFilters)
        {
            if (!inIgnoreFilters && (mFilter & EFilters.eSkills) == 0)
            {
                return false;
            }
            if (inEmployee.GetSkills == null)
            {
                return true;
            }
            foreach (Employee.EmpSkill es in inEmployee.GetSkills)
            {
                if (es.SkillTypeKey == inReq.ReqTypeKey)
                {
                    if (es.Valid && (!es.HasExp || es.Exp >= DateTime.Today))
                    {
                        return false; //Not filtering
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Passes when the employee has a group whose GroupKey equals the requirement's ReqTypeKey;
        /// group entries carry no validity or expiry check.
        /// </summary>
        protected bool FilterGroup(Employee inEmployee, Requirement inReq, bool inIgnoreFilters)
        {
            if (!inIgnoreFilters && (mFilter & EFilters.eGroups) == 0)
            {
                return false;
            }
            if (inEmployee.GetGroups == null)
            {
                return true;
            }
            foreach (Employee.EmpGroup eg in inEmployee.GetGroups)
            {
                if (eg.GroupKey == inReq.ReqTypeKey)
                {
                    return false; //Not filtering
                }
            }
            return true;
        }

        /// <summary>
        /// Looks up a cached criteria result for this requirement on the employee, matched with ==;
        /// null means there is no cache list or no entry, which tells FilterCriteria to evaluate.
        /// </summary>
        protected bool? CheckReqsPassed(Employee inEmployee, Requirement inReq)
        {
            if (inEmployee.GetReqsTested == null)
            {
                return null;
            }
            foreach (Employee.ReqTested rt in inEmployee.GetReqsTested)
            {
                if (rt.mReq == inReq)
                {
                    return rt.mPassed;
                }
            }
            return null;
        }

        /// <summary>
        /// With the criteria filter active, a cached result is used inverted, so a passed criteria
        /// does not exclude. Otherwise the criteria is loaded by ReqKey and evaluated; a load that
        /// returns null does not exclude. The result is stored through AddReqTested so later calls
        /// for the same pair can use it. When the filter bit is off, the cache is neither read nor
        /// filled.
        /// </summary>
        protected bool FilterCriteria(Employee inEmployee, Requirement inReq, bool inIgnoreFilters)
        {
            if (!inIgnoreFilters && (mFilter & EFilters.eCriteria) == 0)
            {
                return false;
            }

            bool? ret = CheckReqsPassed(inEmployee, inReq);
            if (ret != null)
            {
                return !ret.Value;
            }

            CriteriaSys.Criteria crit = CriteriaSys.Criteria.Load(mConnMgr, inReq.ReqKey);
            if (crit == null)
            {
                return false; //Error loading criteria - don't block
            }
            // One log object is created lazily with log type eNone, shared by all calls and reset
            // before each evaluation.
            if (mCriteriaLog == null)
            {
                mCriteriaLog = new CriteriaSys.EvalLog(EvalLog.ELogType.eNone);
            }
            mCriteriaLog.Reset();
            // A true result means the employee met the criteria, so the method returns its
            // negation.
            bool result = crit.Evaluate(mConnMgr, inEmployee, mCriteriaLog, null);
            inEmployee.AddReqTested(inReq, result);
            return !result;
        }

        /// <summary>
        /// Walks from inElement up through Owner until null, checking each element's requirements
        /// by type. With outFailures null it returns true at the first failing requirement. With
        /// outFailures supplied it never returns true: each failing requirement is added to the
        /// list once and the walk ends with false, so callers must inspect the list. Requirement
        /// types outside the five cases never fail.
        /// </summary>
        protected bool FilterRequirements(Employee inEmployee, SchedulingElement inElement, bool inIgnoreFilters, ArrayList outFailures)
        {
            if (inElement == null)
            {
                return false;
            }
            foreach (Requirement r in inElement.Requirements)
            {
                bool failure = false;
                switch (r.ReqType)
                {
                    case Requirement.EType.eAuthorization:
                        failure = FilterAuth(inEmployee, r, inIgnoreFilters);
                        break;
                    case Requirement.EType.eLicense:
                        failure = FilterLicense(inEmployee, r, inIgnoreFilters);
                        break;
                    case Requirement.EType.eSkill:
                        failure = FilterSkill(inEmployee, r, inIgnoreFilters);
                        break;
                    case Requirement.EType.eGroup:
                        failure = FilterGroup(inEmployee, r, inIgnoreFilters);
                        break;
                    case Requirement.EType.eCriteria:
                        failure = FilterCriteria(inEmployee, r, inIgnoreFilters);
                        break;
                }
                if (outFailures != null && failure)//Cheesy short-circuit
                {
                    if (!outFailures.Contains(r))
                    {
                        outFailures.Add(r);
                    }
                }
                else if (failure)
                {
                    return true;
                }
            }
            // The recursion ends when an element's Owner is null, which returns false.
            return FilterRequirements(inEmployee, inElement.Owner, inIgnoreFilters, outFailures);
        }

        /// <summary>
        /// Same walk and outFailures rules as FilterRequirements, but only authorization
        /// requirements are checked, against suspended authorizations.
        /// </summary>
        protected bool FilterSuspendedRequirements(Employee inEmployee, SchedulingElement inElement, bool inIgnoreFilters, ArrayList outFailures)
        {
            if (inElement == null)
            {
                return false;
            }
            foreach (Requirement r in inElement.Requirements)
            {
                bool failure = false;
                switch (r.ReqType)
                {
                    case Requirement.EType.eAuthorization:
                        failure = FilterSuspendedAuth(inEmployee, r, inIgnoreFilters);
                        break;
                }
                if (outFailures != null && failure)//Cheesy short-circuit
                {
                    if (!outFailures.Contains(r))
                    {
                        outFailures.Add(r);
                    }
                }
                else if (failure)
                {
                    return true;
                }
            }
            return FilterSuspendedRequirements(inEmployee, inElement.Owner, inIgnoreFilters, outFailures);
        }

        /// <summary>
        /// Same walk and outFailures rules as FilterRequirements, but only authorization
        /// requirements are checked, against expired authorizations.
        /// </summary>
        protected bool FilterExpiredRequirements(Employee inEmployee, SchedulingElement inElement, bool inIgnoreFilters, ArrayList outFailures)
        {
            if (inElement == null)
            {
                return false;
            }
            foreach (Requirement r in inElement.Requirements)
            {
                bool failure = false;
                switch (r.ReqType)
                {
                    case Requirement.EType.eAuthorization:
                        failure = FilterExpiredAuth(inEmployee, r, inIgnoreFilters);
                        break;
                }
                if (outFailures != null && failure)//Cheesy short-circuit
                {
                    if (!outFailures.Contains(r))
                    {
                        outFailures.Add(r);
                    }
                }
                else if (failure)
                {
                    return true;
                }
            }
            return FilterExpiredRequirements(inEmployee, inElement.Owner, inIgnoreFilters, outFailures);
        }

        /// <summary>
        /// Walks the Owner chain like FilterRequirements but examines only restrictions whose
        /// Employee is inEmployee; an element whose Restrictions list is null is skipped. The
        /// return value and outFailures rules match FilterRequirements, except that the list then
        /// holds Restriction objects.
        /// </summary>
        protected bool FilterRestrictions(Employee inEmployee, SchedulingElement inElement, bool inIgnoreFilters, ArrayList outFailures)
        {
            if (inElement == null)
            {
                return false;
            }
            if (inElement.Restrictions != null)
            {
                bool failure = false;
                foreach (Restriction r in inElement.Restrictions)
                {
                    if (r.Employee == inEmployee)
                    {
                        if (inIgnoreFilters)
                        {
                            // Ignoring filters treats every restriction type other than
                            // eNoRestriction as a failure, whatever mFilter holds.
                            failure = r.Type != Restriction.EType.eNoRestriction;
                        }
                        else
                        {
                            // Each restriction type maps to a filter bit: employee preference to
                            // eEmployeePref, the three company types to eCompany and the three
                            // client types to eClient.
                            switch (r.Type)
                            {
                                case Restriction.EType.eNoRestriction:
                                    failure = false;
                                    break;
                                case Restriction.EType.eEmployeePreference:
                                    failure = (mFilter & EFilters.eEmployeePref) != 0;
                                    break;
                                case Restriction.EType.eCompanyPreference:
                                    failure = (mFilter & EFilters.eCompany) != 0;
                                    break;
                                case Restriction.EType.eCompanyNoNights:
                                    failure = (mFilter & EFilters.eCompany) != 0;
                                    break;
                                case Restriction.EType.eCompanyBarred:
                                    failure = (mFilter & EFilters.eCompany) != 0;
                                    break;
                                case Restriction.EType.eClientPreference:
                                    failure = (mFilter & EFilters.eClient) != 0;
                                    break;
                                case Restriction.EType.eClientNoNights:
                                    failure = (mFilter & EFilters.eClient) != 0;
                                    break;
                                case Restriction.EType.eClientBarred:
                                    failure = (mFilter & EFilters.eClient) != 0;
                                    break;
                            }
                        }
                        if (outFailures != null && failure)//Cheesy short-circuit
                        {
                            if (!outFailures.Contains(r))
                            {
                                outFailures.Add(r);
                            }
                        }
                        else if (failure)
                        {
                            return true;
                        }
                    }
                }
            }
            return FilterRestrictions(inEmployee, inElement.Owner, inIgnoreFilters, outFailures);
        }

        /// <summary>
        /// Returns true when the employee fails CheckDivision for inDivision. The s_IncorrectDiv
        /// error is added to the employee before the filter bit is consulted, so it is recorded
        /// even when the division filter is off and the method returns false.
        /// </summary>
        bool FilterDivision(Employee inEmployee, PrimaryKey inDivision, bool inIgnoreFilters)
        {
            bool ret = !inEmployee.CheckDivision(inDivision, true, true);
            if (ret)
            {
                inEmployee.AddError(SchedulingLocalization.s_IncorrectDiv, true, true);
            }
            if (!inIgnoreFilters && (mFilter & EFilters.eDivisions) == 0)
            {
                return false;
            }
            return ret;
        }

        bool FilterStandIns(Employee e, PrimaryKey primaryKey)
        {
            if (!mi_ShowStandIns.Checked && e.GetClassification == Employee.EClassification.eSchedulingStandIn)
            {
                return true;
            }
            return false;
        }

        bool FilterOthers(Employee e, PrimaryKey primaryKey)
        {
            if (!mi_ShowOthers.Checked && !e.IsStandIn && !e.CanSchedule)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the larger of the two levels: SetLevel(2, 5) gives 5, and SetLevel(5, 2) also
        /// gives 5.
        /// </summary>
        int SetLevel(int inCurLevel, int inNewLevel)
        {
            if (inCurLevel < inNewLevel)
            {
                inCurLevel = inNewLevel;
            }
            return inCurLevel;
        }

        /// <summary>
        /// Callable from the loader thread. Off the UI thread it re-enters itself through Invoke,
        /// which blocks the caller until the UI thread has run DoDisplayEmployees. Any exception,
        /// whether from Invoke or from DoDisplayEmployees, is swallowed.
        /// </summary>
        protected void DisplayEmployees()
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new GeneralCallback(DisplayEmployees));
                }
                else
                {
                    DoDisplayEmployees();
                }
            }
            catch { }
        }
    }
}
