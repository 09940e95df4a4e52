/*
 * Keeps the polygraph exam list and its statistics panels in step with the database.
 * SearchForTests runs on the background update thread and queries top-level test results together
 * with their series, schedules and contacts. When nothing is known yet, it builds the list from
 * scratch. Otherwise it sorts each returned row into remove, update and add lists, and UpdateItems
 * applies those lists on the UI thread. mLastModTime moves forward to the newest modification
 * seen, so later passes fetch only changed rows; LoadTests resets it and the known-item
 * collections to force a full reload. The stats methods tally counts per examiner and per
 * location, and use Invoke to reach the UI thread where needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using static HQ.Tests;
namespace HQ
{
    /// <summary>
    /// This window is used to manage scheduled polygraph exams and normal polygraph exams.  Our system makes scheduled exams from
    /// outside clients use the same workflow as the normal polygraph exams, and we wanted to make it possible to partially automate 
    /// these exams in the future.
    /// </summary>
    public partial class PolygraphWindow : Form
    {
        /// <summary>
        /// Colours and bolds a list item according to how its first or last name matches the search
        /// terms. A case-insensitive equality with either name is a primary match, and containment
        /// without equality is a secondary match. For example, the term "ann" is a primary match
        /// for first name "Ann" and a secondary match for "Joanne".
        /// </summary>
        private void MarkFromSearch(List<SearchTerm>? inSearchTerms, string inFirstName, string inLastName, PKListItem lvi)
        {
            // With no search terms the item's appearance is left exactly as it was, including any
            // earlier highlight.
            if (inSearchTerms == null)
            {
                return;
            }

            // Prepare mSearchFonts the first time is it used.
            if (mSearchFont == null)
            {
                // The first item's font becomes the reset font that unmatched items return to, and
                // the bold font is built from it. Both fields are shared by every later call.
                mSearchFontReset = lvi.Font;
                mSearchFont = new Font(lvi.Font, FontStyle.Bold);
            }

            // True if we find a term we need to highlight.
            bool primarymatch = false;
            bool secondarymatch = false;

            // Every term is checked, so one item can collect both kinds of match from different
            // terms.
            foreach (SearchTerm term in inSearchTerms)
            {
                if (inLastName.Equals(term.Text, StringComparison.OrdinalIgnoreCase) || inFirstName.Equals(term.Text, StringComparison.OrdinalIgnoreCase))
                {
                    primarymatch = true;
                }
                else if (inLastName.Contains(term.Text, StringComparison.OrdinalIgnoreCase) || inFirstName.Contains(term.Text, StringComparison.OrdinalIgnoreCase))
                {
                    secondarymatch = true;
                }
            }

            bool rescheduled = false;
            // The rescheduled check only matters when a highlight colour will be chosen, and it
            // selects the lighter shade.
            if (primarymatch || secondarymatch)
            {
                ScheduledPolygraph? lvitem = lvi as ScheduledPolygraph;
                if (lvitem != null && lvitem.CurStatus == ESchPolyStatus.eRescheduled)
                {
                    rescheduled = true;
                }
            }

            // A secondary match from any term outranks a primary one. With terms "Ann" and "Smi",
            // Ann Smith gets dark cyan, not dark green.
            if (primarymatch && !secondarymatch)
            {
                lvi.ForeColor = rescheduled ? Color.LightGreen : Color.DarkGreen;
                lvi.Font = mSearchFont;
            }
            else if (secondarymatch)
            {
                lvi.ForeColor = rescheduled ? Color.LightBlue : Color.DarkCyan;
                lvi.Font = mSearchFont;
            }
            else
            {
                // Only the font is reset here; a ForeColor set by an earlier highlight stays in
                // place.
                lvi.Font = mSearchFontReset;
            }
        }

        /// <summary>
        /// Creates the list on first use, so callers can start with null until something is queued;
        /// UpdateItems treats a null list and an empty list the same way.
        /// </summary>
        private void RemoveItem(PKListItem inItem, ref List<PKListItem>? deadItems)
        {
            if (deadItems == null)
            {
                deadItems = new List<PKListItem>();
            }

            deadItems.Add(inItem);
        }

        /// <summary>
        /// Each queued tuple pairs a row with a flag that UpdateItems reads to decide which kind of
        /// item to build.
        /// </summary>
        private void AddItem((DataRow, bool) inItem, ref List<(DataRow, bool)>? newItems)
        {
            if (newItems == null)
            {
                newItems = new List<(DataRow, bool)>();
            }

            newItems.Add(inItem);
        }

        /// <summary>
        /// Queues an existing list item together with the fresh row it should be refreshed from.
        /// </summary>
        private void UpdateItem(PKListItem inItem, DataRow row, ref List<(PKListItem, DataRow)>? updateItems)
        {
            if (updateItems == null)
            {
                updateItems = new List<(PKListItem, DataRow)>();
            }

            updateItems.Add((inItem, row));
        }

        /// <summary>
        /// Applies the queued changes to lv_Tests in a fixed order: removals first, then updates,
        /// then additions. It returns before any thread marshalling when all three lists are null
        /// or empty.
        /// </summary>
        private void UpdateItems(List<PKListItem>? inDeadList, List<(DataRow, bool)>? inNewList, List<(PKListItem, DataRow)>? inUpdateList, DataTable testcontactsdt, bool restrictToAssignedExams, List<ScheduledPolygraph> newSchPoly, List<SearchTerm>? inSearchTerms)
        {
            if (inDeadList == null || inDeadList.Count == 0)
            {
                if (inNewList == null || inNewList.Count == 0)
                {
                    if (inUpdateList == null || inUpdateList.Count == 0)
                    {
                        return;
                    }
                }
            }

            // When called from the background thread, re-enters itself on the UI thread through
            // Invoke with the same arguments and waits for it to finish.
            if (InvokeRequired)
            {
                UpdateItemsCallback d = new UpdateItemsCallback(UpdateItems);
                Invoke(d, inDeadList, inNewList, inUpdateList, testcontactsdt, restrictToAssignedExams, newSchPoly, inSearchTerms);
                return;
            }

            // All changes are bracketed by BeginUpdate and EndUpdate so the list redraws only
            // once.
            lv_Tests.BeginUpdate();

            if (inDeadList != null && inDeadList.Count > 0)
            {
                inDeadList.ForEach((item) =>
                {
                    lv_Tests.Items.Remove(item);
                });
            }

            // Read once here and used only when newly added test items are filtered below.
            bool showvoids = mi_ShowVoids.Checked;
            if (inUpdateList != null && inUpdateList.Count > 0)
            {
                foreach ((PKListItem, DataRow) tuple in inUpdateList)
                {
                    // An update entry can hold either a scheduled polygraph or a test item. Each
                    // is refreshed from its row and re-highlighted, then removed from the view if
                    // it no longer qualifies.
                    ScheduledPolygraph? schitem = tuple.Item1 as ScheduledPolygraph;
                    if (schitem != null)
                    {
                        schitem.Update(mConnMgr, tuple.Item2, testcontactsdt, mALFlags);
                        MarkFromSearch(inSearchTerms, schitem);

                        // A scheduled exam leaves the view in three cases: it belongs to another
                        // examiner while only assigned exams are shown, it is in use, or it is no
                        // longer open while inactive items are hidden. A null ExaminerKey never
                        // triggers the examiner rule.
                        if ((restrictToAssignedExams && (schitem.ExaminerKey != null && schitem.ExaminerKey != ExaminerKey)) ||
                            schitem.CurStatus == ESchPolyStatus.eInUse || (schitem.CurStatus != ESchPolyStatus.eOpen && !c_Inactive.Checked))
                        {
                            // The item is removed from the view only; it stays in
                            // mKnownScheduledPolys.
                            lv_Tests.Items.Remove(schitem);
                        }
                    }
                    else
                    {
                        PolygraphDetail.TestItem? tsitem = tuple.Item1 as PolygraphDetail.TestItem;
                        if (tsitem != null)
                        {
                            tsitem.Update(mConnMgr, tuple.Item2, testcontactsdt, mALFlags);
                            MarkFromSearch(inSearchTerms, tsitem);

                            // A test item is removed when the examiner restriction excludes it, or
                            // when its review is complete and inactive items are hidden.
                            if ((restrictToAssignedExams && (tsitem.ExaminerKey != null && tsitem.ExaminerKey != ExaminerKey)) || (!c_Inactive.Checked && tsitem.ReviewComplete))
                            {
                                lv_Tests.Items.Remove(tsitem);
                            }
                        }
                    }
                }
            }

            if (inNewList != null && inNewList.Count > 0)
            {
                foreach ((DataRow, bool) tuple in inNewList)
                {
                    DataRow row = tuple.Item1;

                    // The flag selects the kind of item: true builds a test item and false builds
                    // a scheduled polygraph. SearchForTests only ever queues true.
                    if (tuple.Item2)
                    {
                        PolygraphDetail.TestItem item = new PolygraphDetail.TestItem(mConnMgr, row, testcontactsdt, mALFlags);
                        // Items for other examiners are dropped before they are recorded as known,
                        // so the next update pass will treat them as new again.
                        if (restrictToAssignedExams && ((item.ExaminerKey != null && item.ExaminerKey != ExaminerKey)))
                        {
                            continue;
                        }

                        // The item counts as known even if the filters below keep it out of the
                        // view, so the stats still include it.
                        lock (mKnownTestItems) { mKnownTestItems.Add(item); }

                        bool passfilter = true;
                        // Voided items stay hidden unless the show-voids menu item is checked.
                        if ((item.Status & ELockStatus.eVoided) != 0 && !showvoids)
                        {
                            passfilter = false;
                        }

                        // Index 0 of cb_Filter means no filter; every other entry carries an owner
                        // kind and a key. A site entry compares the location key, a test type
                        // entry compares the test type key, and any other kind leaves passfilter
                        // true. Invert flips the result, so a site filter for X with invert on
                        // shows every item not at X.
                        if (passfilter && cb_Filter.SelectedIndex > 0)
                        {
                            PKListItem<PrimaryKey.EOwner>? filter = (PKListItem<PrimaryKey.EOwner>)cb_Filter.SelectedItem;
                            switch (filter.Data)
                            {
                                case PrimaryKey.EOwner.eSite:
                                    passfilter = item.LocationKey == filter.Key;
                                    break;
                                case PrimaryKey.EOwner.eTestType:
                                    passfilter = item.TestTypeKey == filter.Key;
                                    break;
                            }

                            if (c_InvertFilter.Checked)
                            {
                                passfilter = !passfilter;
                            }
                        }

                        if (passfilter)
                        {
                            lv_Tests.Items.Add(item);
                            MarkFromSearch(inSearchTerms, item);
                        }

                        if (item.ScheduledPolygraph != null)
                        {
                            // Move the scheduled polygraph to a scheduled tests item.  This is necessary because the initial search results included the scheduled polygraph,
                            // whereas the update search doesn't if the test is completed.

                            foreach (ScheduledPolygraph sch in mKnownScheduledPolys)
                            {
                                // Matched by key, the old entry is swapped for the test item's own
                                // scheduled polygraph and its row is taken out of the view. The
                                // break is required because the collection was just modified
                                // inside its own enumeration.
                                if (sch.Key == item.ScheduledPolygraph.Key)
                                {
                                    mKnownScheduledPolys.Remove(sch);
                                    mKnownScheduledPolys.Add(item.ScheduledPolygraph);

                                    lv_Tests.Items.Remove(sch);
                                    break;
                                }
                            }

                            // The scheduled polygraph is added to newSchPoly whether or not an
                            // older entry was found.
                            newSchPoly.Add(item.ScheduledPolygraph);
                        }
                    }
                    else
                    {
                        // A new scheduled polygraph is always recorded as known. It is shown if it
                        // is open, or at any status when inactive items are shown.
                        ScheduledPolygraph item = new ScheduledPolygraph(mConnMgr, row, testcontactsdt, mALFlags, ScheduledPolygraph.EDisplayFormat.ePolygraphWindow);
                        if (restrictToAssignedExams && ((item.ExaminerKey != null && item.ExaminerKey != ExaminerKey)))
                        {
                            continue;
                        }

                        lock (mKnownScheduledPolys) { mKnownScheduledPolys.Add(item); }

                        // Only schedules that pass the status check reach newSchPoly, and they are
                        // added before the filter combo is applied. So an item hidden by cb_Filter
                        // is still reported there.
                        bool passfilter = false;
                        // Add scheduled tests to list
                        if (item.CurStatus == ESchPolyStatus.eOpen)
                        {
                            passfilter = true;
                            newSchPoly.Add(item);
                        }
                        else if (c_Inactive.Checked)
                        {
                            passfilter = true;
                            newSchPoly.Add(item);
                        }

                        // Uses the same owner-kind filter and invert logic as the test items
                        // above.
                        if (passfilter && cb_Filter.SelectedIndex > 0)
                        {
                            PKListItem<PrimaryKey.EOwner>? filter = (PKListItem<PrimaryKey.EOwner>)cb_Filter.SelectedItem;
                            switch (filter.Data)
                            {
                                case PrimaryKey.EOwner.eSite:
                                    passfilter = item.LocationKey == filter.Key;
                                    break;
                                case PrimaryKey.EOwner.eTestType:
                                    passfilter = item.TestTypeKey == filter.Key;
                                    break;
                            }

                            if (c_InvertFilter.Checked)
                            {
                                passfilter = !passfilter;
                            }
                        }

                        if (passfilter)
                        {
                            lv_Tests.Items.Add(item);
                            MarkFromSearch(inSearchTerms, item);
                        }
                    }
                }
            }
            // Ends the single redraw batch begun above.
            lv_Tests.EndUpdate();
        }

        /// <summary>
        /// This is what polygraph examiners used to see.  Remember it runs in a background thread
        /// </summary>
        protected void SearchForTests(List<ScheduledPolygraph> newSchPoly, List<SearchTerm>? inSearchTerms, string forceExams)
        {
            // Build test query
            string divlist =  PrimaryKey.BuildList(mAllowedDivs, false);
            // Returns one row per top-level test result whose test type shares a bit with @Type,
            // limited to the allowed divisions through the contract's division or, when there is
            // no contract, the client's division. A row qualifies if its series or schedule
            // changed after @LastModTime, or if it is checked in without any @InProgress bit set
            // in Locked. HasPhoto counts employee photos dated within a day of the test or the
            // scheduled time.
            string sql = "SELECT testseries.PK_Index, testseries.PK_Modified, sch_polygraph.PK_Modified AS SchMod,testseries.Locked, testseries.Lang, testseries.ALFlags, testseries.OverrideExternalTestID," +
                    "testseries.FK_Examiner, testseries.ReviewComplete, testseries.CheckInTime, testseries.Comments, employees.PK_Index AS EmployeeKey, employees.FirstName, employees.LastName, employees.DOB," +
                    "testtypes.Name AS TestName, testtypes.Version AS TestVersion, testtypes.PK_Index AS TestTypeKey, testtypes.Hint, testtypes.Type AS TestTypeFlags,testeyedetect.PK_Index AS FK_EyeDetect, testtypes.ExternalTestID," +
                    "testtypesdef.Charts, testtypesdef.Options AS TestDefOptions,  (SELECT COUNT(*) FROM testdeps WHERE testdeps.MainTest=testtypes.PK_Index) AS SubTestCount,  clients.Name AS ClientName," +
                    " clients.PK_Index AS ClientKey, clients.FK_Divisions,HQExaminer.FullName AS HQExaminerName, EmpExaminer.FirstName AS EmpExaminerFName, EmpExaminer.LastName AS EmpExaminerLName,testexaminers.License AS PELicense,testresults.PK_Index AS TestResultKey, testresults.TestDate, NOW() AS CurTime," +
                    "testseries.PaymentBy, testseries.FK_Payments, testseries.OfficeComments, testseries.Location, sites.Name AS LocationName,sch_polygraph.PK_Index AS SchPolyKey, sch_polygraph.DateTime, sch_polygraph.PhoneNum, sch_polygraph.FK_CountryCode, sch_polygraph.Station,sch_polygraph.Examiner,sch_polygraph.Status AS SchPolyStatus, sch_polygraph.FK_TestSeries, sch_polygraph.FK_TestTypes, sch_polygraph.FK_Clients, " +
                    "sch_polygraph.Comments AS SchPolyComments,sch_polygraph.FK_PolyAuths, sch_polygraph.FK_Employees, sch_polygraph.SchOptions, sch_polygraph.SchByOwner, sch_polygraph.SchByOwnerKey,sch_polygraph.Fee_Override, sch_polygraph.EmailAddr,poly_auths.EAC, testcodes.Code AS PTSC, poly_auths.Fee_ClientPay, poly_auths.Fee_Copay, poly_auths.Fee_SelfPay, " +
                    "poly_auths.Options, contracts.ContractOptions, divisions.Subcontractor, divisions.Prefix,  (SELECT COUNT(*) FROM empphotos " +       
                        "WHERE empphotos.FK_Employees=testseries.FK_Employees " +
                        "AND ((empphotos.`Date`>=DATE_SUB(testresults.TestDate, INTERVAL 1 DAY) AND empphotos.`Date`<=DATE_ADD(testresults.TestDate, INTERVAL 1 DAY)) " +
                        "OR (empphotos.`Date`>=DATE_SUB(sch_polygraph.DateTime, INTERVAL 1 DAY) AND empphotos.`Date`<=DATE_ADD(sch_polygraph.DateTime, INTERVAL 1 DAY)))  ) AS HasPhoto,0 AS DocCount " +
                "FROM testresults " +
                    "LEFT JOIN testeyedetect ON testeyedetect.FK_TestResults=testresults.PK_Index " +
                    "INNER JOIN testseries ON testresults.FK_TestSeries=testseries.PK_Index " +
                    "INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index " +
                    "LEFT JOIN testtypesdef ON testtypes.FK_TestTypeDef=testtypesdef.PK_Index " +
                    "LEFT JOIN sch_polygraph ON testseries.PK_Index=sch_polygraph.FK_TestSeries " +
                    "LEFT JOIN testcodes ON sch_polygraph.FK_Employees=testcodes.FK_Employees " +
                    "INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index " +
                    "INNER JOIN clients ON testseries.FK_Clients=clients.PK_Index " +
                    "INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index " +
                    "LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
                    "LEFT JOIN users AS HQExaminer ON testexaminers.FK_Users=HQExaminer.PK_Index " +
                    "LEFT JOIN employees AS EmpExaminer ON EmpExaminer.PK_Index=testexaminers.FK_Employees " +
                    "LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
                    "LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index "+
                    "LEFT JOIN sites on testseries.Location=sites.PK_Index " +
                "WHERE testresults.ParentTest IS NULL " +
                    "AND (testtypes.Type & @Type <> 0) " +
                    "AND ((contracts.FK_Divisions IN " + divlist + ") OR (contracts.FK_Divisions IS NULL AND clients.FK_Divisions IN " + divlist + ")) " +
                    "AND (testseries.PK_Modified>@LastModTime OR sch_polygraph.PK_Modified>@LastModTime OR (CheckInTime IS NOT NULL AND (testseries.Locked & @InProgress)=0))";

            // Snapshot of the toolbar toggle. It is used to skip other examiners' exams during the
            // first load and is passed to UpdateItems as its restriction flag.
            bool onlymyexams = tb_MyExams.Checked;
            bool searchexaminer = false;

            // The configured assignment filters are ORed together inside one AND group, so a row
            // passes if it matches any one of them. The counter a makes sure the separator only
            // goes between clauses. For example, with clients and sites set the result is " AND
            // (clients.PK_Index IN … OR sites.PK_Index IN …)". The assignment fields are inserted
            // as raw text.
            if (mAssignments_Divisions != null || mAssignments_Clients != null || mAssignments_Contracts != null || mAssignments_Sites != null)
            {
                string lAndOr = " OR ";
                int a = 0;
                sql += " AND (";

                if (mAssignments_Divisions != null)
                {
                    a++;
                    sql += string.Format("(clients.FK_Divisions IN {0} OR contracts.FK_Divisions IN {0} OR site.FK_Divisions IN {0})", mAssignments_Divisions);
                }
                if (mAssignments_Clients != null)
                {
                    if (a++ > 0)
                    {
                        sql += lAndOr;
                    }
                    sql += "clients.PK_Index IN " + mAssignments_Clients;
                }
                if (mAssignments_Contracts != null)
                {
                    if (a++ > 0)
                    {
                        sql += lAndOr;
                    }
                    sql += "contracts.PK_Index IN " + mAssignments_Contracts;
                }
                if (mAssignments_Sites != null)
                {
                    if (a++ > 0)
                    {
                        sql += lAndOr;
                    }
                    sql += "sites.PK_Index IN " + mAssignments_Sites;
                }

                sql += ")";
            }

            // Without search terms, rows are limited by date around mCurDate. With cb_SelDateOnly
            // checked, a row qualifies if it was tested that day, or if it was tested within the
            // last six months and is scheduled for that day. Otherwise it qualifies if it was
            // tested that day, or tested in the prior six months up to that day and not yet
            // reviewed.
            if (inSearchTerms == null)
            {
                if (cb_SelDateOnly.Checked)
                {
                    sql += " AND ((testresults.TestDate>=@TestDate AND testresults.TestDate<DATE_ADD(@TestDate, INTERVAL 1 DAY)) OR (testresults.TestDate>=DATE_SUB(@TestDate, INTERVAL 6 MONTH) AND sch_polygraph.DateTime>=@TestDate AND sch_polygraph.DateTime<DATE_ADD(@TestDate, INTERVAL 1 DAY)))";
                }
                else
                {
                    sql += " AND ((testresults.TestDate>=@TestDate AND testresults.TestDate<DATE_ADD(@TestDate, INTERVAL 1 DAY)) OR (testresults.TestDate>DATE_SUB(@TestDate, INTERVAL 6 MONTH) AND testresults.TestDate<DATE_ADD(@TestDate, INTERVAL 1 DAY) AND testseries.ReviewComplete=@ReviewComplete))";
                }
            }
            else if (!mi_SearchExaminer.Checked)
            {
                // A plain name search has its clauses added by SetupSearchSQL.
                sql = SetupSearchSQL(false, sql, inSearchTerms, forceExams);
            }
            else if (mi_SearchExaminer.Checked)
            {
                // An examiner search matches the HQ examiner's full name with LIKE, using
                // mSearchText wrapped in % wildcards below.
                searchexaminer = true;
                string lLikeSearchTerm = " LIKE @ExaminerSearch) ";
                sql = sql + " AND ((HQExaminer.FullName" + lLikeSearchTerm + ")";
            }

            sql += " ORDER BY testresults.TestDate";

            // Only searches get a LIMIT, which defaults to 100 when mSearchLimit is null.
            if (inSearchTerms != null)
            {
                sql += " LIMIT " + (mSearchLimit == null ? "100" : mSearchLimit.ToString());
            }

            Query q = new Query(mConnMgr, sql, "testresults", false);
            q.AddInputParameter("@InProgress", 129);
            q.AddInputParameter("@Type", 178);
            q.AddInputParameter("@LastModTime", mLastModTime);
            q.AddInputParameter("@DocOwner", 1);
            q.AddInputParameter("@DocType", 26);

            if (searchexaminer)
            {
                q.AddInputParameter("@ExaminerSearch", "%" + mSearchText + "%");
            }

            // These date parameters are needed only in the non-search case, because only that
            // branch added @TestDate and @ReviewComplete to the SQL.
            if (inSearchTerms == null)
            {
                q.AddInputParameter("@TestDate", mCurDate);
                q.AddInputParameter("@ReviewComplete", false);
            }

            // NOTE: Data is grouped by inner join on test results and inner joins on other tables
            DataTable dt = null;
            DataTable testcontactsdt = null;
            try
            {
                // If the main query fails, the connection is closed, the error is logged and the
                // method returns without touching the list.
                dt = q.Run();
            }
            catch (Exception x)
            {
                q.Close();
                MainForm.AppLogger.Error(x,"SearchForTests failed");
                return;
            }

            // A cancel request after the main query stops the pass before any items are built.
            if (mUpdateThread != null && mUpdateThread.Cancel == true)
            {
                q.Close();
                return;
            }

            try
            {
                // Contacts are fetched only when rows came back, keyed by the PK_Index values of
                // those rows. Otherwise testcontactsdt stays null and is passed on as null. A
                // failure here is logged, and processing continues without contacts.
                if (dt.Rows.Count > 0)
                {
                    string lList = PrimaryKey.BuildList("PK_Index", dt);
                    sql = "SELECT testcontacts.PK_Index AS TCKey, testcontacts.Comments AS TCComments, testcontacts.Options AS TCOptions," +
                        "testcontacts.OwnerKey, testcontacts.Owner, contacts.FK_Clients, contacts.FK_Contracts, contacts.FK_Sites," +
                        "contacts.PK_Index, contacts.FName, contacts.LName, contacts.Title, contacts.Comments,sites.Name AS SiteName " +
                        "FROM testcontacts INNER JOIN contacts ON contacts.PK_Index=testcontacts.FK_Contacts LEFT JOIN sites ON contacts.FK_Sites=sites.PK_Index " +
                        "WHERE (Owner=@Owner AND OwnerKey IN " + lList + ")";
                    q.Reset(sql);
                    q.AddInputParameter("@Owner", 8);
                    testcontactsdt = q.Run();
                }

                q.Close();
            }
            catch (Exception x)
            {
                q.Close();
                MainForm.AppLogger.Error(x,"SearchForTests could not get test contacts");
            }

            bool showautomatedtests = mi_ShowAutomatedTests.Checked;

            // If no data is loaded create new controls
            if (mKnownTestItems.Count == 0)
            {
                // First-load branch: builds items straight into mKnownTestItems, then RebuildList
                // fills the view from them.
                foreach (DataRow row in dt.Rows)
                {
                    if (mUpdateThread != null && mUpdateThread.Cancel == true)
                    {
                        return;
                    }

                    // Without search terms, scheduled exams dated after mCurDate whose
                    // ReviewComplete byte is 0 are skipped in this first load.
                    if (inSearchTerms == null)
                    {
                        if (!row.IsNull("DateTime"))
                        {
                            var dt2 = (DateTime)row["DateTime"];
                            if (dt2.Date > mCurDate && (byte)row["ReviewComplete"] == 0)
                            {
                                continue;
                            }
                        }
                    }

                    PolygraphDetail.TestItem  item = new PolygraphDetail.TestItem(mConnMgr, row, testcontactsdt, mALFlags);
                    // A null ExaminerKey is never treated as belonging to another examiner, so
                    // unassigned exams are always kept.
                    if (onlymyexams && item != null && item.ExaminerKey != null && item.ExaminerKey != ExaminerKey)
                    {
                        // Skip exams for other examiners that we are not actually running.
                        continue;
                    }

                    // Options comes from the poly authorisation, and a null value counts as no
                    // flags. Rows flagged for automation are kept only when the show-automated
                    // menu item is checked. Rows that are skipped do not advance mLastModTime.
                    Contract.EPolyExamOptions lOptions = (Contract.EPolyExamOptions)(row.IsNull("Options") ? 0 : (int)row["Options"]);
                    if (showautomatedtests || !lOptions.HasFlag(Contract.EPolyExamOptions.eUseAutomation))
                    {
                        this.MarkFromSearch(inSearchTerms, item);
                        mKnownTestItems.Add(item);

                        // Update scheduled polygraph list
                        if (item.ScheduledPolygraph != null)
                        {
                            newSchPoly.Add(item.ScheduledPolygraph);
                        }

                        // Update mod time
                        DateTime modtime = (DateTime)row["PK_Modified"];
                        if (mLastModTime < modtime)
                        {
                            mLastModTime = modtime;
                        }
                        else if (!row.IsNull("SchMod"))
                        {
                            modtime = (DateTime)row["SchMod"];
                            if (mLastModTime < modtime)
                            {
                                mLastModTime = modtime;
                            }
                        }
                    }
                }
                // The view is filled from the newly known items in one pass.
                this.RebuildList();
            }
            else // Data is updated/added
            {
                // Update branch: each list stays null until a row queues something into it.
                List<(DataRow, bool)>? newList = null;
                List<(PKListItem, DataRow)>? upList = null;
                List<PKListItem>? deadList = null;

                foreach (DataRow row in dt.Rows)
                {
                    if (mUpdateThread != null && mUpdateThread.Cancel == true)
                    {
                        return;
                    }

                    Contract.EPolyExamOptions lOptions = (Contract.EPolyExamOptions)(int)row["Options"];
                    if (showautomatedtests || !lOptions.HasFlag(Contract.EPolyExamOptions.eUseAutomation))
                    {
                        // The row's key is matched against known test items by a linear search.
                        PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                        PolygraphDetail.TestItem? item = null;

                        // Find and update existing test item if available
                        foreach (PolygraphDetail.TestItem x in mKnownTestItems)
                        {
                            if (x.Key == key)
                            {
                                item = x;
                                break;
                            }
                        }

                        // Without search terms, a row scheduled after mCurDate is queued for
                        // removal if it is already known and is otherwise ignored. In either case
                        // it does not advance mLastModTime.
                        if (inSearchTerms == null)
                        {
                            if (!row.IsNull("DateTime"))
                            {
                                var dt2 = (DateTime)row["DateTime"];
                                if (dt2.Date > mCurDate)
                                {
                                    if (item != null)
                                    {
                                        RemoveItem(item, ref deadList);
                                    }

                                    continue;
                                }
                            }
                        }

                        if (item != null)
                        {
                            UpdateItem(item, row, ref upList);
                        }
                        else
                        {
                            // An unknown row is added only when its review state agrees with the
                            // inactive toggle. With inactive shown, only reviewed rows are added;
                            // with it hidden, only unreviewed rows are added.
                            if (Query.ExtractBool(row, "ReviewComplete", false) != !c_Inactive.Checked)
                            {
                                AddItem((row, true), ref newList);
                            }
                        }

                        DateTime modtime = (DateTime)row["PK_Modified"];
                        if (mLastModTime < modtime)
                        {
                            mLastModTime = modtime;
                        }
                        else if (!row.IsNull("SchMod"))
                        {
                            modtime = (DateTime)row["SchMod"];
                            if (mLastModTime < modtime)
                            {
                                mLastModTime = modtime;
                            }
                        }
                    }
                }

                // UpdateItems switches to the UI thread itself, so calling it from this background
                // thread is expected.
                UpdateItems(deadList, newList, upList, testcontactsdt, onlymyexams, newSchPoly, inSearchTerms);
            }
        }

        /// <summary>
        /// Resets all loaded state so that the next search pass sees every row as changed and takes
        /// the first-load branch.
        /// </summary>
        protected void LoadTests()
        {
            if (this.InvokeRequired)
            {
                LoadTestsDelegate d = LoadTests;
                Invoke(d);
                return;
            }

            // mPauseUpdate is held true while the collections and views are cleared, and released
            // before the update thread is waited on.
            mPauseUpdate = true;
            // MinValue makes every row's modification time newer than the watermark, so every row
            // is fetched again.
            mLastModTime = DateTime.MinValue;
            mLastSchModTime = DateTime.MinValue;

            mKnownTestItems.Clear();
            mKnownScheduledPolys.Clear();

            // ClearTestItems
            this.lv_Tests.Items.Clear();
            this.lv_ExaminerStats.Items.Clear();
            this.lv_Locations.Items.Clear();

            // Forces the stats panels to recompute now that their list views are empty.
            mForceStatsUpdate = true;
            mPauseUpdate = false;

            mUpdateThread.CancelWait();
            this.UpdateToolbar();
        }

        /// <summary>
        /// Appends the test taker's name to the examiner's status as a comma-separated list. An
        /// empty status "" becomes "Ann Lee", and a second call then gives "Ann Lee, Bo Ray".
        /// </summary>
        private void SetStatus(Examiner inExaminer, PolygraphDetail.TestItem inTestItem)
        {
            if (inExaminer.mStatus.Length > 0)
            {
                inExaminer.mStatus += ", ";
            }
            inExaminer.mStatus += inTestItem.FirstName + " " + inTestItem.LastName;
        }

        // This is the LEFT LOWER panel with Locations and Examiners
        protected void UpdateStats()
        {
            // Any exception from the stats pass is logged here and not rethrown, so a failure
            // cannot end the caller's loop.
            try
            {
                DoUpdateStats();
            }
            catch (Exception x)
            {
                MainForm.AppLogger.Error(x, "Error updating stats");
            }
        }

        /// <summary>
        /// Adds a location row on the UI thread, invoking itself there when called from another
        /// thread.
        /// </summary>
        private void AddLocStat(LocStats loc)
        {
            if (InvokeRequired)
            {
                AddLocStatDelegate d = AddLocStat;
                Invoke(d, loc);
                return;
            }
            
            this.lv_Locations.Items.Add(loc);
        }

        /// <summary>
        /// The examiner refreshes its subitems before it is added, so the row shows current values
        /// on its first display.
        /// </summary>
        private void AddExaminerStat(Examiner examiner)
        {
            if (InvokeRequired)
            {
                AddExaminerStatDelegate d = AddExaminerStat;
                Invoke(d, examiner);
                return;
            }

            examiner.UpdateItems();
            this.lv_ExaminerStats.Items.Add(examiner);
        }

        private void ResetExaminers()
        {
            if (InvokeRequired)
            {
                ResetExaminersDelegate d = ResetExaminers;
                Invoke(d);
                return;
            }

            // Each row is cast to Examiner, so lv_ExaminerStats must hold only Examiner items.
            foreach (var exam in lv_ExaminerStats.Items)
            {
                ((PolygraphWindow.Examiner)exam).Reset();
            }
        }

        /// <summary>
        /// Counts today's open scheduled exams per location. A schedule with no location is counted
        /// against noloc, which is never added to lv_Locations here. A schedule with an unlisted
        /// location gets a new row.
        /// </summary>
        private void DoUpdateScheduledPolyStats(LocStats noloc)
        {
            if (InvokeRequired)
            {
                DoUpdateScheduledPolyStatsDelegate d = DoUpdateScheduledPolyStats;
                Invoke(d, noloc);
                return;
            }

            // Loop through schedules and determine status
            foreach (object item in mKnownScheduledPolys)
            {
                if (item is ScheduledPolygraph schpoly)
                {
                    LocStats loc = FindListItem(lv_Locations, schpoly.LocationKey) as LocStats;
                    if (loc == null)
                    {
                        if (schpoly.LocationKey == null)
                        {
                            loc = noloc;
                        }
                        else
                        {
                            loc = new LocStats(schpoly.LocationKey, schpoly.LocationName, schpoly.Contractor);
                            AddLocStat(loc);
                        }
                    }

                    // Only open schedules whose Date equals mCurDate add to mScheduled, and that
                    // location row is refreshed each time.
                    if (schpoly.CurStatus == ESchPolyStatus.eOpen)
                    {
                        if (schpoly.Date == this.mCurDate)
                        {
                            loc.mScheduled++;
                            loc.UpdateItems();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks every known test item and adds it to its examiner's row, its location's row and
        /// the overall counters by status. The examiner argument works as a cache across
        /// consecutive items that share the same examiner key.
        /// </summary>
        private void DoUpdateExaminerStats(LocStats noloc, Examiner noone, Examiner examiner, bool restrictToAssignedExams, ref int login, ref int checkin, ref int open, ref int inprogress)
        {
            if (InvokeRequired)
            {
                DoUpdateExaminerStatsDelegate d = DoUpdateExaminerStats;
                Invoke(d, noloc, noone, examiner, restrictToAssignedExams, login, checkin, open, inprogress);
                return;
            }

            // Update item contents
            foreach (object listItem in mKnownTestItems)
            {
                // The pass stops part-way if the update thread is cancelled, which leaves the
                // counts incomplete.
                if (mUpdateThread.Cancel == true)
                {
                    return;
                }

                if (listItem is PolygraphDetail.TestItem item)
                {
                    // The examiner is looked up only when the key changes. Items with no matching
                    // row fall to noone, and a found row with empty text gets its name filled in
                    // from the item.
                    if (examiner.Key != item.ExaminerKey)
                    {
                        examiner = FindListItem(lv_ExaminerStats, item.ExaminerKey) as Examiner;
                        if (examiner == null)
                        {
                            examiner = noone;
                        }
                        else if (String.IsNullOrEmpty(examiner.Text))
                        {
                            examiner.mName = item.ExaminerName;
                            examiner.UpdateItems();
                        }

                        // If no examiner was found and a key is assigned, create one.
                        // This happens if one was removed off the display filters, or if 
                        // the exam was transferred to a different examiner.
                        if (examiner == noone && item.ExaminerKey != null)
                        {
                            examiner = new Examiner(item.ExaminerKey, item.ExaminerName);
                            if (!restrictToAssignedExams || examiner.Key == ExaminerKey) // Prevent showing all examiners if one is filtered
                            {
                                AddExaminerStat(examiner);
                            }
                        }
                    }

                    // The location is resolved the same way as the examiner: null goes to noloc,
                    // and an unlisted key gets a new row.
                    LocStats loc = FindListItem(lv_Locations, item.LocationKey) as LocStats;
                    if (loc == null)
                    {
                        if (item.LocationKey == null)
                        {
                            loc = noloc;
                        }
                        else
                        {
                            loc = new LocStats(item.LocationKey, item.LocationName, item.Contractor);
                            AddLocStat(loc);
                        }
                    }

                    // The status checks run in order and the first match wins. Cancelled or voided
                    // items count nowhere. Complete items count as completed only until review is
                    // done, so eComplete together with eCheckedIn lands in the completed branch.
                    if ((item.Status & ELockStatus.eCancelled) != 0 || (item.Status & ELockStatus.eVoided) != 0)
                    {
                    }
                    else if ((item.Status & ELockStatus.eComplete) != 0)
                    {
                        if (!item.ReviewComplete)
                        {
                            examiner.mCompleted++;
                            loc.mCompleted++;
                        }
                    }
                    else if ((item.Status & ELockStatus.eExamComplete) != 0 && (item.Status & ELockStatus.eCheckedIn) != 0)    // Checked in whilst polygraph is still running
                    {
                        this.SetStatus(examiner, item);
                        examiner.mInProgress++;
                        loc.mInProgress++;
                        inprogress++;
                    }
                    else if ((item.Status & ELockStatus.ePostTestComplete) != 0 && (item.Status & ELockStatus.eCheckedIn) != 0)  // Checked in after postest was done, not before
                    {
                        this.SetStatus(examiner, item);
                        examiner.mInProgress++;
                        loc.mInProgress++;
                        inprogress++;
                    }
                    else if ((item.Status & ELockStatus.eInProgress) != 0)
                    {
                        this.SetStatus(examiner, item);
                        examiner.mInProgress++;
                        loc.mInProgress++;
                        inprogress++;
                    }
                    else if ((item.Status & ELockStatus.eLoggedIn) != 0)
                    {
                        login++;
                        if (item.ScheduledPolygraph != null)
                        {
                            loc.mScheduled++;
                        }
                    }
                    else if ((item.Status & ELockStatus.eCheckedIn) != 0)
                    {
                        examiner.mWaiting++;
                        loc.mWaiting++;
                        checkin++;
                        if (item.ScheduledPolygraph != null)
                        {
                            loc.mScheduled++;
                        }
                    }
                    else if (item.Status == ELockStatus.eNoStatus || item.Status == ELockStatus.eMovie || item.Status == ELockStatus.ePretestComplete)
                    {
                        examiner.mWaiting++;
                        loc.mWaiting++;
                        open++;
                        if (item.ScheduledPolygraph != null)
                        {
                            loc.mScheduled++;
                        }
                    }
                    // The location row is refreshed after every item; the examiner rows are not
                    // refreshed here.
                    loc.UpdateItems();
                }
            }
        }
    }

}
