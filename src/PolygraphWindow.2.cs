/*
 * Keeps the polygraph window's test list in step with the database from a background loop, and
 * clears flags chosen from a menu. RunUpdateThread calls GetTestList, which builds search terms,
 * queries scheduled polygraphs and tests, and runs prior-examiner restriction checks on newly
 * found scheduled polygraphs. UpdateList then redraws rows, and the schedule summary and stats are
 * refreshed on alternating passes. Methods that touch controls re-enter themselves through Invoke
 * when called off the UI thread, mKnownScheduledPolys is locked wherever it is read or changed
 * here, and mLastSchModTime makes each scheduled-polygraph query fetch only rows modified since
 * the newest one seen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;

using static HQ.Badges;
using HQ.Polygraphs;
using HQ.Sales;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using static HQ.PolygraphDetail;
using static HQ.PrimaryKey;

namespace HQ;

public partial class PolygraphWindow : Form
{
    #region Update functions
    //**************************************************
    #region FlagClearEventHandler
    /// <summary>
    /// Called when user tries to clear any flag
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void FlagClearEventHandler(object sender, EventArgs e)
    {
        // Only this menu item type carries a flag key; any other sender is ignored.
        if (sender is not NORDADEXMenuItem mi)
        {
            return;
        }

        // Looks up the flag definition by the menu item's key; an unknown key leaves everything
        // unchanged.
        Badges.ALFlags f = GetFlag(mi.Key);

        if (f == null)
        {
            return;
        }

        string reason = null;

        // Error flags need a typed reason before they can be cleared; cancelling the dialog ends
        // the handler before anything is changed or saved.
        if (f.IsError)
        {
            GetComment gc = new(GetComment.EButtonStyle.eOKCancel, f.Name, PolygraphsLocalization.s_FlagClearedReason);
            if (gc.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            // This text is used twice below: as the note body and as the suffix of the employee
            // history entry.
            reason = $"Flag {f.Name} set: {gc.Comment}";
        }

        // A selected test item takes priority; the selected scheduled polygraph is only looked at
        // when no test item is selected.
        TestItem ti = SelectedTestItem;

        if (ti != null)                
        {        
            // The flag bits are cleared in memory and saved, and then the row is refreshed with
            // the flag definitions and connection.
            ti.Flags = UnSetFlag(ti.Flags, f);
            SaveFlags(ti);
            ti.UpdateItems(mALFlags, mConnMgr);
            
            // Only error flags produce a reason, so only they leave a note; here the note is
            // attached to the test record.
            if (reason != null) 
            {
                Notes.CreateNote(mConnMgr, reason, Notes.EPriority.eNormal,
                                 Notes.EFlags.eNone, null, EOwner.ePolygraph, ti.Key);
            }

            // History is written only when the test is linked to an employee; the entry holds the
            // flag name, plus " - " and the reason when there is one.
            if (ti.EmployeeKey != null) 
            {
                Employee.AddHistoryEntry(ti.EmployeeKey, mConnMgr, Employee.EEvents.eComment,
                                         PolygraphsLocalization.s_FlagCleared,
                                         reason==null ? f.Name : f.Name + " - " + reason);
            }
        }
        else {
            // Same steps as for a test item, but for the selected scheduled polygraph.
            ScheduledPolygraph sp = SelectedScheduledPoly;

            if (sp != null) 
            { 
                sp.Flags = UnSetFlag(sp.Flags, f);
                SaveFlags(sp);
                sp.UpdateItems(mALFlags, mConnMgr);

                // Same note rule, but the note is owned by the scheduled polygraph rather than by
                // a test.
                if (reason != null) 
                {
                    Notes.CreateNote(mConnMgr, reason, Notes.EPriority.eNormal,
                                     Notes.EFlags.eNone, null, EOwner.eSchPolygraph, sp.Key);
                }

                if (sp.EmployeeKey != null) 
                {
                    Employee.AddHistoryEntry(sp.EmployeeKey, mConnMgr, Employee.EEvents.eComment,
                                             PolygraphsLocalization.s_FlagCleared,
                                             reason==null ? f.Name : f.Name + " - " + reason);
                }
            }
        }            
    }
    #endregion FlagClearEventHandler

    #region UpdateList
    /// <summary>
    /// Redraws the rows of tests that are checked in but not in progress, complete or cancelled,
    /// and refreshes the assistant when it shows one of the known tests. Returns at once when the
    /// update thread is cancelling.
    /// </summary>
    void UpdateList()
    {
        if (mUpdateThread.Cancel)
        {
            return;
        }

        // Invoke blocks the calling thread until the UI thread has run this method again, so the
        // caller continues only after the redraw.
        if(InvokeRequired)
        {
            UpdateListCallback ulc = new(UpdateList);

            Invoke(ulc);

            return;
        }

        // BeginUpdate is called once, on the first row that needs redrawing, so a pass with
        // nothing to redraw never suspends drawing.
        bool isEditing = false;

        try
        {
            // Held against other code that locks the same collection.
            lock (mKnownTestItems)
            {
                foreach (object o in mKnownTestItems)
                {
                // Cancellation is checked before each item so a closing window stops the pass
                // early.
                if (mUpdateThread.Cancel)
                {
                    lv_Tests.EndUpdate();
                    return;
                }
                if (o is TestItem ti)
                {
                    // Example: a checked-in test with eInProgress set is skipped; one with
                    // CheckInTime set and none of the three bits is redrawn.
                    if (ti.CheckInTime != null
                    && (ti.Status & Tests.ELockStatus.eInProgress) == 0
                    && (ti.Status & Tests.ELockStatus.eComplete) == 0
                    && (ti.Status & Tests.ELockStatus.eCancelled) == 0
                    )
                    {
                        if (!isEditing)
                        {
                            lv_Tests.BeginUpdate();
                            isEditing = true;
                        }

                        ti.UpdateItems();

                    }

                    // Checked for every test item, whether or not its row was redrawn, so the
                    // assistant follows its test even after it is in progress.
                    if (ti == mAssistant?.TestItem)
                    {
                        UpdateAssistant(false);
                    }
                }
                }
            }
        }
        catch (Exception e)
        {
            // Errors are logged and not rethrown, so the update thread keeps running, and drawing
            // is still resumed below.
            MainForm.AppLogger.Error(e, "Error updating tests");
        }

        if (isEditing)
        {
            lv_Tests.EndUpdate();
        }
    }

    /// <summary>
    /// Body of the background refresh loop. It runs until mUpdateThread.Cancel is set, doing a full
    /// refresh whenever mForceStatsUpdate is raised and otherwise a lighter periodic refresh after
    /// each randomized wait.
    /// </summary>
    protected void RunUpdateThread()
    {
        // Used only to randomize the wait between passes.
        Random r = new();

        // Forces a full refresh on the first pass so the window fills straight away.
        mForceStatsUpdate = true;

        // Counts periodic passes: pass 1 adds the schedule summary, pass 2 the stats, and pass 3
        // resets the counter, so each extra refresh runs once every three passes.
        int iitem = 0;

        // Blocks this thread until the action processor setup has finished, before any refresh is
        // attempted.
        HQ.ActionSys.ActionProcessor.SetupOpenAI(mConnMgr).Wait();

        while (true)
        {
            // A forced pass runs all four refreshes inside one try, so an exception in one skips
            // the ones after it.
            if (mForceStatsUpdate)
            {
                mForceStatsUpdate = false;

                try
                {
                    GetTestList();
                    UpdateList();
                    UpdateStats();
                    UpdateScheduleSummary();
                }
                catch (Exception e)
                {
                    MainForm.AppLogger.Error(e, "Error in update thread");
                }
            }

            if (mUpdateThread.Cancel)
            {
                break;
            }
            // wait up to 64 seconds 
            mUpdateThread.Wait((20 + r.Next(45)) * 1000);

            if (mUpdateThread.Cancel)
            {
                break;
            }
            
            // While paused the loop just waits again; a forced refresh still runs, since it is
            // handled at the top of the loop before the pause check.
            if (mPauseUpdate)
            {
                continue;
            }

            // If a force was requested during the wait, the periodic work is skipped and the full
            // refresh runs at the top of the next iteration instead.
            if (!mForceStatsUpdate)
            {
                iitem++;

                // Each periodic step has its own try, so a failure in one still lets the later
                // steps run.
                try
                {
                    GetTestList();
                }
                catch (Exception e)
                {
                    MainForm.AppLogger.Error(e, "Error in update thread: GetTestList");
                }
                if (mUpdateThread.Cancel)
                {
                    break;
                }
                try
                {
                    UpdateList();
                }
                catch (Exception e)
                {
                    MainForm.AppLogger.Error(e, "Error in update thread: UpdateList");
                }
                if (mUpdateThread.Cancel)
                {
                    break;
                }
                if (iitem == 1)
                {
                    try
                    {
                        UpdateScheduleSummary();
                    }
                    catch (Exception e)
                    {
                        MainForm.AppLogger.Error(e, "Error in update thread: UpdateScheduleSummary");
                    }

                    // Returns rather than breaks; nothing follows the loop, so both end the
                    // thread.
                    if (mUpdateThread.Cancel)
                    {
                        return;
                    }
                }
                else if (iitem == 2)
                {
                    try
                    {
                        UpdateStats();
                    }
                    catch (Exception e)
                    {
                        MainForm.AppLogger.Error(e, "Error in update thread: UpdateStats");
                    }

                    if (mUpdateThread.Cancel)
                    {
                        return;
                    }
                }
                else
                {
                    iitem = 0;
                }

                // When the view follows today and the date has rolled over, it switches to the new
                // day.
                if (mUsingToday && mCurDate != DateTime.Today)
                {
                    ShowTests(DateTime.Today, true);
                }

            }
        }
    }
    #endregion UpdateList

    #region Rebuild Lists
    /// <summary>
    /// Fills the filter combo with a "no filter" entry, one entry per location in lv_Locations and
    /// one per test type seen among known tests and scheduled polygraphs. Existing entries are kept
    /// and only missing ones added, unless a full rebuild is asked for or the combo is empty.
    /// </summary>
    protected void BuildFilterList(bool inRebuildAll = false)
    {
        // Marshals to the UI thread, passing the rebuild flag through as the single argument.
        if (lv_Locations.InvokeRequired)
        {
            BuildFilterListDelegate bfl = new(BuildFilterList);

            object[] args = { inRebuildAll };

            Invoke(bfl, args);

            return;
        }

        // An empty combo forces a full rebuild, so the "no filter" entry is always present at
        // index 0.
        bool fullRebuild = inRebuildAll || cb_Filter.Items.Count==0;
        // Saved before the clear below so the same filter can be selected again afterwards.
        PKListItem<EOwner> lastSelection = cb_Filter.SelectedItem as PKListItem<EOwner>;

        if (fullRebuild)
        {
            cb_Filter.Items.Clear();
            // Index 0 is the "no filter" entry; DoRebuildList treats SelectedIndex > 0 as an
            // active filter.
            cb_Filter.Items.Add(new PKListItem<EOwner>((PrimaryKey)null, PolygraphsLocalization.s_NoFilter));
        }

        foreach (LocStats lstats in lv_Locations.Items)
        {
            bool bFound = false;

            // Linear search matching both kind and key, so a site and a test type with the same
            // key stay separate entries.
            foreach (PKListItem<EOwner> item in cb_Filter.Items)
            {
                if (item.Data == EOwner.eSite
                 && lstats.Key == item.Key)
                {
                    bFound = true;

                    break;
                }
            }

            if (!bFound)
            {
                // Site entries are prefixed with ">> " to set them apart from test types in the
                // same list.
                PKListItem<EOwner> new_item = new PKListItem<EOwner>(lstats.Key, ">> " +  lstats.Text);

                new_item.Data = EOwner.eSite;

                cb_Filter.Items.Add(new_item);
            }
        }

        // Each test type gets one entry even when many tests share it.
        foreach (TestItem mi in mKnownTestItems)
        {
            bool bFound = false;

            foreach (PKListItem<EOwner> item in cb_Filter.Items)
            {
                if (item.Data == EOwner.eTestType
                 && mi.TestTypeKey == item.Key)
                {
                    bFound = true;

                    break;
                }
            }

            if (!bFound)
            {
                PKListItem<EOwner> new_item = new PKListItem<EOwner>(mi.TestTypeKey, mi.TestName);

                new_item.Data = EOwner.eTestType;

                cb_Filter.Items.Add(new_item);
            }
        }

        // Locked because the scheduled list is changed under this same lock in
        // SearchForScheduledPolys.
        lock (mKnownScheduledPolys)
        {
            foreach (ScheduledPolygraph sp in mKnownScheduledPolys)
            {
                bool bFound = false;

                foreach (PKListItem<EOwner> item in cb_Filter.Items)
                {
                    if (item.Data == EOwner.eTestType
                        && sp.TestTypeKey == item.Key)
                    {
                        bFound = true;

                        break;
                    }
                }

                if (!bFound)
                {
                    PKListItem<EOwner> new_item = new PKListItem<EOwner>(sp.TestTypeKey, sp.TestTypeName);

                    new_item.Data = EOwner.eTestType;

                    cb_Filter.Items.Add(new_item);
                }
            }
        }

        // Reselection happens only after a full rebuild; an incremental pass removes nothing, so
        // the current selection stays.
        if (fullRebuild)
        {
            if (lastSelection == null)
            {
                cb_Filter.SelectedIndex = 0;
            }
            else {
                // Matched by kind and key, not by object, because the clear above replaced every
                // item object; if no entry matches, the loop ends without setting a selection.
                for (int i=0;i<cb_Filter.Items.Count;i++)
                {
                    PKListItem<EOwner> pk_Item = (PKListItem<EOwner>)cb_Filter.Items[i];

                    if (pk_Item.Data == lastSelection.Data
                    && pk_Item.Key == lastSelection.Key)
                    {
                        cb_Filter.SelectedIndex = i;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the test list on the UI thread: off that thread it invokes DoRebuildList directly,
    /// on it the call is wrapped so exceptions do not propagate.
    /// </summary>
    private void RebuildList()
    {
        if (InvokeRequired)
        {
            RebuildListCallback rbc = new(DoRebuildList);

            Invoke(rbc);

            return;
        }

        try
        {
            DoRebuildList();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Refreshes the filter choices, clears lv_Tests, then re-adds the scheduled polygraphs and
    /// then the tests that pass the status, filter-combo and "my exams" checks.
    /// </summary>
    protected void DoRebuildList()
    {
        // Guards against re-entry while a rebuild is already running.
        if (mBuildingList)
        {
            return;
        }

        mBuildingList = true;

        BuildFilterList();

        lv_Tests.Items.Clear();

        bool bShowingMyExams = tb_MyExams.Checked;

        lock (mKnownScheduledPolys)
        {
            foreach (ScheduledPolygraph sp in mKnownScheduledPolys)
            {
                // Scheduled polygraphs that are in use are never listed here.
                if (sp.CurStatus == Tests.ESchPolyStatus.eInUse)
                {
                    continue;
                }

                bool bAdd = false;

                // Open items always show; other statuses only when inactive items are shown, with
                // cancels and voids further gated by their menu options.
                if (sp.CurStatus == Tests.ESchPolyStatus.eOpen)
                {
                    bAdd = true;
                }
                else if(c_Inactive.Checked)
                {
                    if (sp.CurStatus == Tests.ESchPolyStatus.eCancelled)
                    {
                        bAdd = mi_ShowCancels.Checked;
                    }
                    else if (sp.CurStatus == Tests.ESchPolyStatus.eVoided)
                    {
                        bAdd = mi_ShowVoids.Checked;
                    }
                    else
                    {
                        bAdd = true;
                    }
                }

                // Example: with a site selected, a row is kept only if its location key matches;
                // with invert checked, matching rows are hidden and all others shown.
                if (bAdd && cb_Filter.SelectedIndex>0)
                {
                    PKListItem<EOwner> selected =(PKListItem<EOwner>)cb_Filter.SelectedItem;

                    switch (selected.Data)
                    {
                        case EOwner.eSite:
                            bAdd = sp.LocationKey == selected.Key;
                            break;
                        case EOwner.eTestType:
                            bAdd = sp.TestTypeKey == selected.Key;
                            break;
                    }

                    if (c_InvertFilter.Checked)
                    {
                        bAdd = !bAdd;
                    }
                }

                // The "my exams" check keeps unassigned items as well as those of the current
                // examiner.
                if (bAdd & bShowingMyExams)
                {
                    bAdd = sp.ExaminerKey == null || sp.ExaminerKey == ExaminerKey;
                }

                if (bAdd)
                {
                    lv_Tests.Items.Add(sp);
                }
            }
        }

        // Tests still under review always show; reviewed ones only when inactive items are shown,
        // with voids checked before cancels.
        foreach (TestItem ti in mKnownTestItems)
        {
            bool bAdd = false;

            if (!ti.ReviewComplete)
            {
                bAdd = true;
            }
            else if (c_Inactive.Checked)
            {
                    if ((ti.Status & Tests.ELockStatus.eVoided) != 0)
                    {
                    bAdd = mi_ShowVoids.Checked;
                    }
                    else if ((ti.Status & Tests.ELockStatus.eCancelled) != 0)
                    {
                    bAdd = mi_ShowCancels.Checked;
                    }
                    else
                    {
                        bAdd = true;
                    }
            }

            if (bAdd && cb_Filter.SelectedIndex > 0)
            {
                PKListItem<EOwner> selected =(PKListItem<EOwner>) cb_Filter.SelectedItem;

                switch(selected.Data)
                {
                    case EOwner.eSite:
                        bAdd = ti.LocationKey == selected.Key;
                        break;
                    case EOwner.eTestType:
                        bAdd = ti.TestTypeKey == selected.Key;
                        break;
                }

                if (c_InvertFilter.Checked)
                {
                    bAdd = !bAdd;
                }
            }

            if (bAdd & bShowingMyExams)
            {
                bAdd = ti.ExaminerKey == null || ti.ExaminerKey == ExaminerKey;
            }

            if (bAdd )
            {
                lv_Tests.Items.Add(ti);
            }
        }

        mBuildingList = false;
    }
    #endregion Rebuild Lists

    #region GetTestList
    /// <summary>
    /// Refreshes both collections from the database: builds search terms, queries scheduled
    /// polygraphs unless searching by examiner, queries tests, then runs restriction checks on
    /// newly found scheduled polygraphs. The wait cursor appears only during a text search and is
    /// restored in the finally block.
    /// </summary>
    protected void GetTestList()
    {
        try
        {
            SetWaitCursor();

            List<ScheduledPolygraph> newSchPoly = new();

            var st_Task = GetSearchTerms();

            // Blocks the caller until the terms, their alternate names and the forced-employee
            // list are ready.
            st_Task.Wait();

            var (searchTerms, forceExams) = st_Task.Result;

            if (mi_SearchExaminer.Checked == false)
            {
                // Scheduled polygraphs are skipped when searching by examiner; the test search
                // still runs.
                SearchForScheduledPolys(newSchPoly, searchTerms, forceExams);
            }

            SearchForTests(newSchPoly, searchTerms, forceExams);

            // newSchPoly collects only the scheduled polygraphs added in this pass, so restriction
            // checks run on those alone.
            AdditionalUpdates(newSchPoly);
        }
        catch (InvalidOperationException)
        {
            // must just be a form close, that's all i can think of
            return;
        }
        finally
        {
            SetNormalCursor();
        }
    }

    /// <summary>
    /// The wait cursor is shown only while a search text is set; plain refreshes leave the cursor
    /// alone.
    /// </summary>
    void SetWaitCursor()
    {
        if (string.IsNullOrEmpty(mSearchText)) 
        { 
            return;
        }

        if (InvokeRequired)
        {
            SetCursorCallback update = new(SetWaitCursor);
            Invoke(update);
            return;
        }

        Cursor = Cursors.WaitCursor;
    }

    /// <summary>
    /// Reads Cursor before marshalling; when it is already the default, no UI call is made at all.
    /// </summary>
    void SetNormalCursor()
    {
        if (Cursor == Cursors.Default)
        {
            return;
        }

        if (InvokeRequired)
        {
            SetCursorCallback update = new(SetNormalCursor);
            Invoke(update);
            return;
        }

        Cursor = Cursors.Default;
    }

    /// <summary>
    /// Asks ScheduledPolygraph to check prior-examiner restrictions for the new scheduled
    /// polygraphs; only those it reports as changed are redrawn, together with any known tests
    /// linked to them.
    /// </summary>
    protected void AdditionalUpdates(List<ScheduledPolygraph> newSchPoly)
    {
        if (newSchPoly.Count == 0)
        {
            return;
        }

        List<ScheduledPolygraph> changed = new();

        ScheduledPolygraph.CheckForPriorExaminerRestrictions(mConnMgr, newSchPoly, changed);

        if (changed.Count > 0)
        {
            DoAdditionalUpdates(changed);
        }

        return;
    }

    void DoAdditionalUpdates(List<ScheduledPolygraph> changed)
    {
        // Marshals to the UI thread, passing the changed list through Invoke as the only argument.
        if (InvokeRequired)
        {
            AdditionalUpdatesDelegate aud = new(DoAdditionalUpdates);

            object[] args = { changed };
         
            Invoke(aud, args);

            return;
        }

        foreach (ScheduledPolygraph sp in changed)
        {
            sp.UpdateItems(mALFlags, mConnMgr);

            foreach (TestItem ti in mKnownTestItems)
            {

                // Tests are matched by reference to the scheduled polygraph object, not by key.
                if (ti.ScheduledPolygraph == sp)
                {
                    ti.UpdateItems(mALFlags, mConnMgr);
                }
            }
        }
    }

    /// <summary>
    /// Splits mSearchText on spaces into terms and returns two nulls when there is no search text,
    /// which callers read as "no search". Unless searching by examiner, it also finds employees
    /// with a scheduled polygraph whose license Num1 equals any term, returning their keys as a
    /// list for forced inclusion. With alternate names on, each term gets its aliases.
    /// </summary>
    async Task<(List<SearchTerm> searchTerms, string forceExams)> GetSearchTerms()
    {
        if(string.IsNullOrEmpty(mSearchText))
        {
            return (searchTerms: null, forceExams: null);
        }

        string forceExams = null;
        // Example: "smith  123" splits into "smith", "" and "123"; the empty term stays in the
        // list but is skipped below when building parameters and SQL.
        string[] terms = mSearchText?.Split(' ');

        List<SearchTerm> searchTerms = new();

        foreach (string s in terms)
        {    
            searchTerms.Add(new SearchTerm(s));
        }

        if (mSearchText != null && mi_SearchExaminer.Checked == false)
        {
            bool bFirst = true;
            // Each non-empty term becomes a numbered parameter: "smith" and "123" give
            // "(@Num0,@Num1)", with values bound in the same order by the loop below.
            List<string> searchNumValues = new();

            string searchNums = "(";

            foreach (SearchTerm s in searchTerms)
            {
                if (s.Text.Length == 0)
                {
                    continue;
                }

                if (bFirst)
                {
                    bFirst = false;
                }
                else
                {
                    searchNums += ",";
                }

                searchNums += "@Num" + searchNumValues.Count;
                searchNumValues.Add(s.Text);
            }

            searchNums += ")";

            // bFirst still true means every term was empty, so no query runs and forceExams stays
            // null.
            if (!bFirst)
            {
                string forcequery = $"SELECT DISTINCT licenses.FK_Employees " +
                                    $"FROM licenses " +
                                    $"INNER JOIN sch_polygraph ON sch_polygraph.FK_Employees=licenses.FK_Employees " +
                                    $"WHERE Num1 IN {searchNums}";

                Query q = new(mConnMgr, forcequery, "licenses", false);

                for (int i = 0; i < searchNumValues.Count; i++)
                {
                    q.AddInputParameter("@Num" + i, searchNumValues[i]);
                }

                DataTable dt = q.Run();

                q.Close();

                // Set only when rows came back, so a null forceExams means no employees are forced
                // in.
                if (dt.Rows.Count>0)
                {
                    forceExams = PrimaryKey.BuildList("FK_Employees", dt);
                }
            }
        }

        // Alternate names are fetched for every term in order, each awaited before the next.
        if (mi_UseAlternateNames.Checked)
        {
            foreach (SearchTerm s in searchTerms)
            {
                s.Aliases = await EditPerson.GetAltNames(mConnMgr, s.Text);
            }
        }

        return (searchTerms, forceExams);
    }

    /// <summary>
    /// Appends the text-search condition to sql: every non-empty term must match (AND), and a term
    /// matches when any name or SSN column, or any of its aliases' matches, contains it.
    /// inSearchSch chooses the scheduled-polygraph and attached-employee columns instead of the
    /// employees columns. With forceExams, the whole term block is ORed with "employee key in
    /// forceExams", which is why an extra opening parenthesis is written first.
    /// </summary>
    private string SetupSearchSQL(bool inSearchSch,string sql, List<SearchTerm> inSearchTerms, string forceExams)
    {
        sql += forceExams == null ? "AND (" : " AND ((";

        bool bFirst = true;

        foreach (SearchTerm s in inSearchTerms)
        {                
            if (s.Text.Length == 0)
            {
                continue;
            }

            // Backslashes and single quotes are doubled before the term goes into the quoted LIKE
            // pattern; for example O'Neil becomes O''Neil.
            string fixedup = s.Text.Replace("\\", "\\\\").Replace("'", "''");
            string like = " LIKE '%" + fixedup + "%' ";
            if (bFirst)
            {
                bFirst = false;
            }
            else
            {
                sql += " AND ";
            }

            if (inSearchSch)
            {
                sql += "(";
                sql += $"(sch_polygraph.LastName{like}) OR " +
                        $"(sch_polygraph.FirstName{like}) OR " +
                        $"(AttachedEmp.SSN{like}) OR " +
                        $"(AttachedEmp.FirstName{like}) OR " +
                        $"(AttachedEmp.LastName{like}) or " +
                        $"(AttachedEmp.MiddleName{like})";
                // Each alias adds the same set of column tests with OR inside this term's
                // parentheses, so a term matches on the alias alone.
                if (s.Aliases != null && s.Aliases.Count > 0)
                {
                    foreach (string alt in s.Aliases)
                    {
                        string altFix = alt.Replace("\\", "\\\\").Replace("'", "''");

                        like = " LIKE '%" + altFix + "%' ";

                        sql += $" OR " +
                                $"(sch_polygraph.LastName{like}) OR " +
                                $"(sch_polygraph.FirstName{like}) OR " +
                                $"(AttachedEmp.SSN{like}) OR " +
                                $"(AttachedEmp.FirstName{like}) OR " +
                                $"(AttachedEmp.LastName{like}) or " +
                                $"(AttachedEmp.MiddleName{like})";
                    }
                }
                sql += ")";
            }
            else
            {
                sql += "(";
                sql += $"(employees.LastName{like}) OR " +
                        $"(employees.FirstName{like}) OR " +
                        $"(employees.SSN{like}) OR " +
                        $"(employees.MiddleName{like})";
                if (s.Aliases != null && s.Aliases.Count > 0)
                {
                    foreach (string alt in s.Aliases)
                    {
                        string altFix = alt.Replace("\\", "\\\\").Replace("'", "''");

                        like = " LIKE '%" + altFix + "%' ";

                        sql += $" OR " +
                            $"(employees.LastName{like}) OR " +
                            $"(employees.FirstName{like}) OR " +
                            $"(employees.SSN{like}) OR " +
                            $"(employees.MiddleName{like})";
                    }
                }
                sql += ")";
            }
        }
        
        // Closes the term block; with forceExams one parenthesis is still open. Example for tests
        // with one term and forceExams "(5)": " AND ((( ...term columns... )) OR
        // testseries.FK_Employees IN (5))".
        sql += ")";

        if (forceExams != null)
        {
            if (inSearchSch)
            {
                sql += " OR sch_polygraph.FK_Employees IN " + forceExams + ")";
            }
            else
            {
                sql += " OR testseries.FK_Employees IN " + forceExams + ")";
            }
        }

        return sql;
    }


    /// <summary>
    /// Loads scheduled polygraphs changed since mLastSchModTime that belong to allowed divisions
    /// and are either outside any test series with a status the options allow, or already known.
    /// Rows are then merged into mKnownScheduledPolys: on the first load all are added directly;
    /// afterwards they are sorted into update, remove and add lists for UpdateItems.
    /// </summary>
    protected void SearchForScheduledPolys(List<ScheduledPolygraph> newSchPoly,
                                           List<SearchTerm> inSearchTerms,
                                           string forceExams)
    {
        // Known keys are refetched whenever modified, even if their status is now outside the
        // status filter, so their rows can be updated or removed; with none known, "(0)" keeps the
        // IN clause well formed.
        string existing_list = (mKnownScheduledPolys.Count == 0) ?
                                "(0)" : 
                                BuildList(mKnownScheduledPolys, delegate (object schPoly) 
                                                                { 
                                                                    return ((ScheduledPolygraph)schPoly).Key; 
                                                                }
                                         );

        string allowed_divs = BuildList(mAllowedDivs, false);

        string statusTest = null;

        // Status codes per option: showing voids admits 0, 2, 3, 4 and 5; inactive with cancels 0,
        // 2, 4 and 5; inactive without cancels 0, 4 and 5; otherwise 0 only.
        if (mi_ShowVoids.Checked)
        {
            statusTest = "sch_polygraph.Status IN (0, 2, 3, 4, 5)";
        }
        else if (c_Inactive.Checked)
        {
            statusTest = mi_ShowCancels.Checked ? "sch_polygraph.Status IN (0, 2, 4, 5)" : "sch_polygraph.Status IN (0, 4, 5)";
        }
        else
        {
            statusTest = "sch_polygraph.Status IN (0)";
        }

        string sql = $"SELECT sch_polygraph.*, " +
                     $"testtypes.Name AS TestName, " +
                     $"testtypes.Version AS TestVersion, " +
                     $"sch_polygraph.ALFlags," +
                     $"HQExaminer.FullName AS HQExaminerName, " +
                     $"EmpExaminer.FirstName AS EmpExaminerFName, " +
                     $"EmpExaminer.LastName AS EmpExaminerLName," +
                     $"clients.Name AS ClientName, " +
                     $"clients.FK_Divisions, " +
                     $"testexaminers.License AS PELicense, " +
                     $"testtypes.ExternalTestID, sch_polygraph.OverrideExternalTestID," +
                     $"poly_auths.EAC, " +
                     $"testcodes.Code AS PTSC, " +
                     $"sites.Name AS LocationName," +

                     $"poly_auths.Fee_ClientPay, " +
                     $"poly_auths.Fee_Copay, " +
                     $"poly_auths.Fee_SelfPay," +
                     $"poly_auths.Options, " +
                     $"contracts.ContractOptions, " +
                     $"divisions.Subcontractor, " +
                     $"divisions.Prefix," +
                     $"0 AS DocCount " +
                     $"FROM sch_polygraph " +
                     $"LEFT JOIN testexaminers ON sch_polygraph.Examiner=testexaminers.PK_Index " +
                     $"LEFT JOIN users AS HQExaminer ON testexaminers.FK_Users=HQExaminer.PK_Index " +
                     $"LEFT JOIN employees AS EmpExaminer ON EmpExaminer.PK_Index=testexaminers.FK_Employees " +
                     $"LEFT JOIN employees AS AttachedEmp ON AttachedEmp.PK_Index=sch_polygraph.FK_Employees " +
                     $"LEFT JOIN testtypes ON sch_polygraph.FK_TestTypes=testtypes.PK_Index " +
                     $"LEFT JOIN clients ON sch_polygraph.FK_Clients=clients.PK_Index " +
                     $"LEFT JOIN divisions ON clients.FK_Divisions=divisions.PK_Index " +
                     $"LEFT JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index " +
                     $"LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
                     $"LEFT JOIN testcodes ON sch_polygraph.FK_Employees=testcodes.FK_Employees " +
                     $"LEFT JOIN sites ON sch_polygraph.Location=sites.PK_Index " +
                     $"WHERE sch_polygraph.PK_Modified>@LastModTime" +

                     $"    AND ((contracts.FK_Divisions IN {allowed_divs}) " +
                     $"OR (contracts.FK_Divisions IS NULL AND clients.FK_Divisions IN {allowed_divs}))" +
                     
                     $"    AND ((sch_polygraph.FK_TestSeries IS NULL AND {statusTest})" +
                     $"    OR (sch_polygraph.PK_Index IN {existing_list}))";

        bool bOnlyMine = tb_MyExams.Checked;

        // Assignment restrictions are ORed together and ANDed into the query; with divisions and
        // sites set, the clause is " AND ((division test) OR sites.PK_Index IN ...)".
        if (mAssignments_Divisions != null || mAssignments_Clients != null || mAssignments_Contracts != null || mAssignments_Sites!=null)
        {
            string separator = " OR ";
            int items = 0;

            sql += " AND (";

            if (mAssignments_Divisions != null)
            {
                items++;
                sql += $"(clients.FK_Divisions IN {mAssignments_Divisions} OR contracts.FK_Divisions IN {mAssignments_Divisions} OR sites.FK_Divisions IN {mAssignments_Divisions})";
            }

            if (mAssignments_Clients != null)
            {
                // items++ > 0 tests the count before incrementing, so the separator goes before
                // every condition except the first.
                if (items++ > 0)
                {
                    sql += separator;
                }

                sql += $"clients.PK_Index IN {mAssignments_Clients}";
            }
            
            if (mAssignments_Contracts != null)
            {
                if (items++ > 0)
                {
                    sql += separator;
                }

                sql += $"contracts.PK_Index IN {mAssignments_Contracts}";
            }

            if (mAssignments_Sites != null)
            {
                if (items++ > 0)
                {
                    sql += separator;
                }

                sql += $"sites.PK_Index IN {mAssignments_Sites}";
            }

            sql += ")";
        }

        // Without a search, rows are limited by date: the current date only when that option or
        // inactive display is on, otherwise anything before the end of the current date. With a
        // search, the term conditions take the place of the date limit.
        if (inSearchTerms == null)
        {
            if (cb_SelDateOnly.Checked || c_Inactive.Checked)
            {
                sql += " AND (sch_polygraph.DateTime>=@CurDate AND sch_polygraph.DateTime<DATE_ADD(@CurDate, INTERVAL 1 DAY))";
            }
            else 
            { 
                sql += " AND sch_polygraph.DateTime<DATE_ADD(@CurDate, INTERVAL 1 DAY)";
            }
        }
        else
        {
            sql = SetupSearchSQL(true, sql, inSearchTerms, forceExams);
        }
            
        sql += " ORDER BY sch_polygraph.DateTime";

        // The row limit applies only to searches.
        if (inSearchTerms != null && mSearchLimit != null )
        {
            sql += " LIMIT " + mSearchLimit.Value.ToString();
        }

        Query tiQuery = new(mConnMgr, sql, "sch_polygraph", false);

        tiQuery.AddInputParameter("@DocOwner", (int)EOwner.eSchPolygraph);
        tiQuery.AddInputParameter("@DocType", (int)EOwner.eTestSeries);
        tiQuery.AddInputParameter("@DocType2", (int)EOwner.eTestSeries);

        if (inSearchTerms == null)
        {
            // @CurDate is bound only when the date clause above was added.
            tiQuery.AddInputParameter("@CurDate", mCurDate);
        }

        tiQuery.AddInputParameter("@LastModTime", mLastSchModTime);

        DataTable schPolyDT = null;
        DataTable contactsDT = null;

        try
        {
            tiQuery.ReportAllErrors = true;
            schPolyDT = tiQuery.Run();
        }
        catch (Exception e)
        {
            // On failure the query is closed and nothing changes; mLastSchModTime keeps its value,
            // so the next pass asks for the same rows again.
            tiQuery.Close();

            MainForm.AppLogger.Error(e, "SearchForScheduledPolys failed");

            return;
        }

        // No rows means nothing changed since the last pass.
        if (schPolyDT.Rows.Count == 0
         || mUpdateThread != null && mUpdateThread.Cancel)
        {
            tiQuery.Close();
            return;
        }

        string pks;
        string examSeriesKeys;

        try
        {
            // Contacts for all returned rows are loaded in one query: those owned by the scheduled
            // polygraphs themselves and, when series keys exist, those owned by their test series
            // under the polygraph owner type.
            pks = PrimaryKey.BuildList("PK_Index", schPolyDT);
            examSeriesKeys = PrimaryKey.BuildList("FK_TestSeries", schPolyDT);

            sql = $"SELECT testcontacts.PK_Index AS TCKey, " +
                  $"testcontacts.Comments AS TCComments, " +
                  $"testcontacts.Options AS TCOptions," +
                  $"testcontacts.OwnerKey, " +
                  $"testcontacts.Owner, " +
                  $"contacts.FK_Clients, contacts.FK_Contracts, contacts.FK_Sites," +
                  $"contacts.PK_Index, contacts.FName, contacts.LName, contacts.Title, contacts.Comments," +
                  $"sites.Name AS SiteName " +
                  $"FROM testcontacts " +
                  $"INNER JOIN contacts ON contacts.PK_Index=testcontacts.FK_Contacts " +
                  $"LEFT JOIN sites ON contacts.FK_Sites=sites.PK_Index " +
                  $"WHERE (Owner=@Owner AND OwnerKey IN {pks})";

            if (examSeriesKeys.Length > 2)
            {
                sql += $"   OR (Owner=@Owner2 AND OwnerKey IN {examSeriesKeys})";
            }

            tiQuery.Reset(sql);
            tiQuery.AddInputParameter("@Owner", (int)EOwner.eSchPolygraph);
            tiQuery.AddInputParameter("@Owner2", (int)EOwner.ePolygraph);
            contactsDT = tiQuery.Run();
            tiQuery.Close();
        } catch (Exception e)
        {
            // A contact failure is logged and the merge goes on with contactsDT still null.
            MainForm.AppLogger.Error(e, "Could not load test contacts");
            tiQuery.Close();
        }

        bool showAutomated = mi_ShowAutomatedTests.Checked;

        // First load: every row becomes a new item directly, without the update and remove
        // bookkeeping.
        if (mKnownScheduledPolys.Count == 0)
        {
            lock (mKnownScheduledPolys)
            {
                foreach (DataRow dr in schPolyDT.Rows)
                {
                    if (mUpdateThread != null && mUpdateThread.Cancel)
                    {
                        return;
                    }

                    ScheduledPolygraph lvi = new(mConnMgr, dr, contactsDT, mALFlags, ScheduledPolygraph.EDisplayFormat.ePolygraphWindow);

                    // With "my exams" on, items assigned to another examiner are dropped;
                    // unassigned ones are kept.
                    if (bOnlyMine && lvi.ExaminerKey != null)
                    {
                        if (lvi.ExaminerKey != ExaminerKey)
                        {
                            continue;
                        }
                    }

                    // A null Options column counts as no options, so the row is not treated as
                    // automated.
                    Contract.EPolyExamOptions Options = dr.IsNull("Options") ? 0 : (Contract.EPolyExamOptions)dr["Options"];

                    if (!showAutomated && Options.HasFlag(Contract.EPolyExamOptions.eUseAutomation))
                    {
                        continue;
                    }

                    MarkFromSearch(inSearchTerms, lvi);

                    mKnownScheduledPolys.Add(lvi);
                    newSchPoly.Add(lvi);

                    // In this branch mLastSchModTime advances only for rows actually added;
                    // skipped rows do not move it.
                    DateTime mtime = (DateTime)dr["PK_Modified"];

                    if (mLastSchModTime < mtime)
                    {
                        mLastSchModTime = mtime;
                    }
                }
            }

            return;
        }

        // These start null and are passed by ref to the helpers below and then to UpdateItems.
        List<PKListItem> removeList = null;
        List<(DataRow, bool)> addList = null;
        List<(PKListItem item, DataRow dr)> updateList = null;

        foreach (DataRow dr in schPolyDT.Rows)
        {
            if (mUpdateThread != null && mUpdateThread.Cancel)
            {
                return;
            }

            Contract.EPolyExamOptions Options = dr.IsNull("Options") ? 0 : (Contract.EPolyExamOptions)dr["Options"];
            bool bUsesAutomation = (Options & Contract.EPolyExamOptions.eUseAutomation) != 0;

            if (!showAutomated && bUsesAutomation)
            {
                continue;
            }

            // The row is matched to a known item by primary key while the list is locked.
            PrimaryKey pk = new(dr);

            ScheduledPolygraph lvi = null;

            lock (mKnownScheduledPolys)
            {
                foreach (ScheduledPolygraph tli in mKnownScheduledPolys)
                {
                    if (tli.Key == pk)
                    {
                        lvi = tli;

                        // If the database now links the item to a test series, the key is copied
                        // over, which sends the item to the remove list below.
                        if (lvi.TestSeriesKey == null && !dr.IsNull("FK_TestSeries"))
                        {
                            lvi.TestSeriesKey = new PrimaryKey(dr, "FK_TestSeries");
                            break;
                        }

                        break;
                    }
                }
            }

            // Known items still outside a series are updated in place; those now in a series are
            // taken out of this list.
            if (lvi != null)
            {
                if (lvi.TestSeriesKey == null)
                {
                    UpdateItem(lvi, dr, ref updateList);
                }
                else {
                    RemoveItem(lvi, ref removeList);
                }
            }
            else
            {
                // Rows not yet known are queued with their DataRow for UpdateItems to build.
                AddItem((dr, false), ref addList); // do not verify
            }

            DateTime mtime = (DateTime)dr["PK_Modified"];

            if (mLastSchModTime < mtime)
            {
                mLastSchModTime = mtime;
            }
        }

        // Applies the three queued lists in one call, passing the contacts, "my exams" setting and
        // search terms gathered above.
        UpdateItems(removeList, addList, updateList, contactsDT, bOnlyMine, newSchPoly, inSearchTerms);
    }

    /// <summary>
    /// Passes the test's first and last names to the shared marker.
    /// </summary>
    private void MarkFromSearch(List<SearchTerm> inSearchTerms, TestItem lvi)
    {
        MarkFromSearch(inSearchTerms,lvi.FirstName, lvi.LastName, lvi);
    }
    /// <summary>
    /// Same as the test overload, for a scheduled polygraph.
    /// </summary>
    private void MarkFromSearch(List<SearchTerm> inSearchTerms, ScheduledPolygraph lvi)
    {
        MarkFromSearch(inSearchTerms, lvi.FirstName, lvi.LastName, lvi);
    }
    #endregion GetTestList

    #endregion Update functions
}
