/*
 * Handlers and helpers behind the polygraph window's menus and buttons. Most of them start from
 * the current selection (SelectedTestItem or SelectedScheduledPoly), look up related keys through
 * parameterized Query objects on mConnMgr, and write results back with NonQuery or a save helper.
 * Several context-menu handlers delegate to the same Do* method as their main-menu twin, so
 * changing one Do* method changes both. Which selection wins differs by handler: some check the
 * test item first, others the scheduled polygraph, and location-setting can update both at once.
 * Two handlers file DVD-request and subpoena entries into employee groups, creating the group
 * member first and then inserting its field rows one by one.
 */
#pragma warning disable CS8618, CS8625, CS8600, CS8622, CS8605, CS8619, CS0169, CS8602, CS8073, CS8321, CS8602
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.DocumentSup;
using HQ.Data_Access;
using HQ.ActionSys;
using HQ.Polygraphs;

namespace HQ;

public partial class PolygraphWindow : Form
{
    /// <summary>
    /// Adds to the dialog every active site that has a home-flagged location schedule covering
    /// inDate, wrapping each name in angle brackets so these rows read differently from the plain
    /// contract sites the caller adds after them.
    /// </summary>
    private void LoadHomeLocations(PKListDialog d, DateTime inDate)
    {
        // DISTINCT collapses a site that has several matching schedule rows into one entry; a NULL
        // End means the schedule is open-ended; the bitwise AND keeps rows whose Options include
        // the home flag whatever other bits are set.
        const string _q1 =
            "SELECT DISTINCT sites.Name, sites.PK_Index"
            + " FROM loc_scheduled"
            + " INNER JOIN sites ON sites.PK_Index=loc_scheduled.FK_Location"
            + " AND loc_scheduled.FO_Location=@LocOwner"
            + " WHERE DATE(Start)<=@SelDate AND (End IS NULL OR End>=@SelDate)"
            + " AND sites.Status=@Status"
            + " AND (loc_scheduled.Options & @Home)<>0"
            + " ORDER BY sites.Name";

        Query q = new Query(mConnMgr, _q1, "sites", false);
        // Only the date part is passed, matching DATE(Start) on the left; End is compared as
        // stored, so an End with a time later on the same day still counts as covering that date.
        q.AddInputParameter("@SelDate", inDate.Date);
        q.AddInputParameter("@Home", (int)ExaminerLocation.LocationInfo.EOptions.eHome);
        q.AddInputParameter("@LocOwner", (int)PrimaryKey.EOwner.eSite);
        q.AddInputParameter("@Status", (int)HQ.Site.EStatus.eActive);
        // The DataTable is read after Close, so the rows must already be fully loaded by Run.
        DataTable dt = q.Run();
        q.Close();

        foreach (DataRow dr in dt.Rows)
        {
            string row = dr["Name"] as string;
            // Name comes through "as string", so a DBNull name becomes null and is skipped
            // together with empty names.
            if (string.IsNullOrEmpty(row))
            {
                continue;
            }
            row = "<" + row + ">";

            // The whole row is handed to the list item along with the bracketed display text, e.g.
            // a site named North becomes "<North>".
            PKListItem lvi = new PKListItem(dr, row);
            d.AddRow(lvi);
        }
    }
    /// <summary>
    /// Chains test series or schedule to poly auth to contract, offers home locations plus the
    /// contract's active sites, and stores the pick; any missing link in the chain ends the method
    /// silently without a message.
    /// </summary>
    private void mi_SetLocation_Click(object sender, EventArgs e)
    {
        //Contract is from contract associated with POLY_AUTH
        PrimaryKey contractKey = null; //Use this as a filter for selecting site
        PrimaryKey polyAuthKey = null;
        string q = null;
        DataTable dt = null;
        Query query = null;
        PolygraphDetail.TestItem selTest = SelectedTestItem;
        // When the selected test has its own schedule, both selTest and selSched are set, and both
        // get the new location further down.
        ScheduledPolygraph selSched = selTest?.ScheduledPolygraph ?? SelectedScheduledPoly;
        polyAuthKey = selSched?.PolyAuthKey;
        //If we don't have a polyauth, try to find it from testseries
        if (polyAuthKey == null)
        {
            // Without a poly auth on the schedule, the test item's own key is used, else the
            // schedule's test series key.
            PrimaryKey testseriesKey = selTest?.Key ?? selSched?.TestSeriesKey;
            if (testseriesKey == null)
            {
                return;
            }
            q = "SELECT FK_PolyAuths FROM testseries WHERE " + PrimaryKey.WhereClause;
            query = new Query(mConnMgr, q, "testseries", false);
            testseriesKey.AddWhereParms(query);
            dt = query.Run();
            query.Close();
            if (dt.Rows.Count > 0)
            {
                // Only the first row is read; a test series key normally matches a single row.
                polyAuthKey = new PrimaryKey(dt.Rows[0], "FK_PolyAuths", PrimaryKey.EOwner.eUnknown);
            }
        }

        if (polyAuthKey == null)
        {
            return;
        }

        q = "SELECT FK_Contracts FROM poly_auths WHERE " + PrimaryKey.WhereClause;
        query = new Query(mConnMgr, q, "poly_auths", false);
        polyAuthKey.AddWhereParms(query);
        dt = query.Run();
        query.Close();
        if (dt.Rows.Count > 0)
        {
            contractKey = new PrimaryKey(dt.Rows[0], "FK_Contracts", PrimaryKey.EOwner.eUnknown);
        }

        if (contractKey == null)
        {
            return;
        }

        // The dialog is filled in two passes, home locations first and contract sites second, so
        // bracketed home entries appear above the contract list.
        PKListDialog d = new PKListDialog(PolygraphsLocalization.s_SelectLocationTitle
            , PolygraphsLocalization.s_SelectLocation, false);
        d.AddColumn("Location");

        // Home locations depend on a date; when neither the test nor the schedule has one, only
        // contract sites are listed.
        var schedDate = selTest?.TestDate ?? selSched?.Date;
        if (schedDate is DateTime row1)
        {
            LoadHomeLocations(d, row1);
        }

        // The join through clients drops sites whose contract has no matching client row, even
        // though no client column is selected.
        q = "SELECT sites.Name, sites.PK_Index FROM sites"
            + " INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index"
            + " INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index"
            + " WHERE sites.Status=@Status AND contracts.PK_Index=@ContractKey"
            + " ORDER BY sites.Name";
        query = new Query(mConnMgr, q, "sites", false);
        // contractKey is bound as a plain parameter here rather than through AddWhereParms, so
        // only its value is matched against PK_Index.
        query.AddInputParameter("@ContractKey", contractKey);
        query.AddInputParameter("@Status", (int)HQ.Site.EStatus.eActive);
        dt = query.Run();
        query.Close();

        foreach (DataRow dr in dt.Rows)
        {
            string[] row = new[] { dr["Name"] as string };
            if (string.IsNullOrEmpty(row[0]))
            {
                continue;
            }
            PKListItem lvi = new PKListItem(dr, row);
            d.AddRow(lvi);
        }

        // Cancel leaves everything unchanged; LVI is checked separately because OK may be returned
        // with nothing chosen.
        if (d.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        if (d.LVI == null)
        {
            return;
        }

        if (selTest != null)
        {
            selTest.LocationKey = d.LVI.Key;
            // A chosen item without a key clears the stored name, so the key and the name stay
            // consistent.
            selTest.LocationName = d.LVI.Key == null ? "" : d.LVI.Text;
            // The test series row is written directly here, while the schedule below is persisted
            // through DoSave after its items are updated.
            q = "UPDATE testseries SET Location=@Location WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, q);
            nq.AddInputParameter("@Location", selTest.LocationKey);
            selTest.Key.AddWhereParms(nq);
            nq.Run();
            nq.Close();
        }

        if (selSched != null)
        {
            selSched.LocationKey = d.LVI.Key;
            selSched.LocationName = d.LVI.Key == null ? "" : d.LVI.Text;
            // Items are updated from the new location before saving, so the saved schedule carries
            // the refreshed values.
            selSched.UpdateItems(mALFlags, mConnMgr);
            ScheduleOnePolygraph.DoSave(mConnMgr, selSched);
        }
        // Runs after both writes, so the assistant reflects whichever records changed.
        UpdateAssistant(false);
    }

    /// <summary>
    /// The scheduled polygraph takes priority: it yields a contract key, while a test item yields a
    /// test series key, and each key leads to a different print routine.
    /// </summary>
    private void mi_PrintTTCard_Click(object sender, EventArgs e)
    {
        PrimaryKey employee = null;
        PrimaryKey contractKey = null;
        PrimaryKey tsKey = null;

        if (SelectedScheduledPoly != null)
        {
            ScheduledPolygraph sched = SelectedScheduledPoly;
            employee = sched.EmployeeKey;
            // The contract is read from the FK_Contracts column of the poly_auths row for the
            // schedule's PolyAuthKey; contractKey is still null when passed in.
            contractKey = Query.QuickQuery(mConnMgr, sched.PolyAuthKey, "poly_auths", "FK_Contracts", contractKey);
        }
        else if (SelectedTestItem != null)
        {
            PolygraphDetail.TestItem test = SelectedTestItem;
            employee = test.EmployeeKey;
            tsKey = test.Key;
        }

        if (employee == null)
        {
            MessageBox.Show(this, "No person record available.  Cannot print TeleTester Card.", "Error");
            return;
        }

        // A schedule whose poly auth yields no contract lands here, because the schedule path
        // never sets tsKey.
        if (contractKey == null && tsKey == null)
        {
            MessageBox.Show(this, "No contract or testseries record available.  Cannot print TeleTester Card.", "Error");
            return;
        }

        if (contractKey != null)
        {
            Tests.PrintTeleTesterCard(mConnMgr, employee, contractKey);
        }
        else if (tsKey != null)
        {
            Tests.PrintTeleTesterCardWithTestSeries(mConnMgr, employee, tsKey);
        }
    }
    private void mi_TestContacts_Click(object sender, EventArgs e)
    {
        DoTestContacts();
    }
    /// <summary>
    /// The test item is checked first and the method returns after its dialog, so at most one
    /// contacts dialog opens per call.
    /// </summary>
    private void DoTestContacts()
    {
        PolygraphDetail.TestItem selTest = SelectedTestItem;
        if (selTest != null)
        {
            TestContacts tc = new TestContacts(mConnMgr, PrimaryKey.EOwner.eTestSeries, selTest.Key, selTest.LocationKey, null);
            if (tc.ShowDialog(this) == DialogResult.OK)
            {
                // Only an OK result updates the owning row with the PrimaryKey.SetMod clause; a
                // cancelled dialog writes nothing.
                string q = "UPDATE testseries SET " + PrimaryKey.SetMod + " WHERE " + PrimaryKey.WhereClause;
                NonQuery nq = new NonQuery(mConnMgr, q);
                selTest.Key.AddWhereParms(nq);
                nq.Run();
                nq.Close();
            }
            return;
        }

        ScheduledPolygraph selSched = SelectedScheduledPoly;
        if (selSched != null)
        {
            TestContacts tc = new TestContacts(mConnMgr, PrimaryKey.EOwner.eSchPolygraph, selSched.Key, selSched.LocationKey, null);
            if (tc.ShowDialog(this) == DialogResult.OK)
            {
                string q = "UPDATE sch_polygraph SET " + PrimaryKey.SetMod + " WHERE " + PrimaryKey.WhereClause;
                NonQuery nq = new NonQuery(mConnMgr, q);
                selSched.Key.AddWhereParms(nq);
                nq.Run();
                nq.Close();
            }
        }
    }
    /// <summary>
    /// async void is needed for an event handler; awaiting lets DoCheckIn finish on the UI context
    /// after the handler returns.
    /// </summary>
    private async void mi_CCheckIn_Click(object sender, EventArgs e)
    {
        await DoCheckIn();
    }
    private void mi_CManageExam_Click(object sender, EventArgs e)
    {
        ManageExam();
    }

    private void mi_CWatchVerifEye_Click(object sender, EventArgs e)
    {
        DoWatchVerifEye();
    }

    /// <summary>
    /// Shares DoTestContacts with mi_TestContacts_Click, so both menu entries behave the same.
    /// </summary>
    private void mi_CContacts_Click(object sender, EventArgs e)
    {
        DoTestContacts();
    }

    private void mi_CDocuments_Click(object sender, EventArgs e)
    {
        DoDocuments();
    }

    private void mi_CNotePad_Click(object sender, EventArgs e)
    {
        DoNotePad();
    }

    private void mi_CEditPerson_Click(object sender, EventArgs e)
    {
        DoEditPerson();
    }

    private void mi_CEditSchedule_Click(object sender, EventArgs e)
    {
        DoEditSchedule();
    }

    private async void mi_CCancelTest_Click(object sender, EventArgs e)
    {
        await DoCancelTest();
    }

    private async void mi_CVoidTest_Click(object sender, EventArgs e)
    {
        await DoVoidTest();
    }

    private void mi_COpenTest_Click(object sender, EventArgs e)
    {
        DoOpenTest();
    }

    /// <summary>
    /// Each click opens a new non-modal status window; it does not reuse an open one.
    /// </summary>
    private void l_Status_Click(object sender, EventArgs e)
    {
        PolyStatus ps = new PolyStatus();
        ps.Show();
    }

    private void b_PolyStatus_Click(object sender, EventArgs e)
    {
        PolyStatus ps = new PolyStatus();
        ps.Show();
    }

    private void mi_CreateTest_Click(object sender, EventArgs e)
    {
        ScheduledPolygraph sched = SelectedScheduledPoly;
        CreateTest(sched);
    }
    /// <summary>
    /// Builds a test series from a schedule and returns the matching reloaded TestItem, or null
    /// when the schedule is null, already has a series, has no person, is declined, or creation
    /// fails.
    /// </summary>
    private PolygraphDetail.TestItem CreateTest(ScheduledPolygraph t, bool inSilent = false)
    {
        if (t == null)
        {
            return null;
        }
        // An existing series returns null with no message, so callers cannot tell this case from a
        // refusal by the return value alone.
        if (t.TestSeriesKey != null)
        {
            return null; //Already done.
        }

        if (t.EmployeeKey == null)
        {
            MessageBox.Show(this, PolygraphsLocalization.s_PersonRequired, PolygraphsLocalization.s_PersonRequiredTitle);
            return null;
        }

        string comment = null;
        // With inSilent the confirmation is skipped and comment stays null, which is passed on to
        // the creation call.
        if (!inSilent)
        {
            GetComment gc = new GetComment(GetComment.EButtonStyle.eNoYes, PolygraphsLocalization.s_CreateTestTitle
                    , PolygraphsLocalization.s_CreateTest, null, null);
            // Only No cancels; any other dialog result goes ahead and uses the entered comment.
            if (gc.ShowDialog(this) == DialogResult.No)
            {
                return null;
            }
            comment = gc.Comment;
        }

        PrimaryKey testSeriesKey = PolygraphDetail.CreateTestSeriesFromSchedule(mConnMgr, t.Key, comment);

        if (testSeriesKey == null)
        {
            return null;
        }

        // Sets the key on the in-memory schedule so later checks see it as already done.
        t.TestSeriesKey = testSeriesKey;

        // The list is reloaded so the new series appears in mKnownTestItems before it is searched.
        LoadTests();
        foreach (PolygraphDetail.TestItem test in mKnownTestItems)
        {
            if (test.Key == testSeriesKey)
            {
                // Returning here skips UpdateAssistant and the created event below, so those run
                // only when the new series is not found after the reload.
                return test;
            }
        }

        UpdateAssistant(false);

        Event ev = new Event(Tests.ETestEvents.ePolygraphCreated, t.TestSeriesKey);
        ev.Save(mConnMgr);
        return null;
    }
    /// <summary>
    /// Prints one detail report per selected test, showing a progress window that advances once per
    /// attempted item.
    /// </summary>
    private async void mi_PrintDetailReports_Click(object sender, EventArgs e)
    {
        if (lv_Tests.SelectedItems.Count == 0)
        {
            return;
        }

        // The selection is copied into an array first, so later changes to the list view do not
        // affect the loop.
        PolygraphDetail.TestItem[] items = new PolygraphDetail.TestItem[lv_Tests.SelectedItems.Count];
        int j = 0;
        foreach (object lvi in lv_Tests.SelectedItems)
        {
            // A selected entry that is not a TestItem becomes null here and is skipped in the
            // print loop.
            items[j++] = lvi as PolygraphDetail.TestItem;
        }

        Printer printer = Printer.GetPrinter("PrintPolyDetailReports", PolygraphsLocalization.s_PrinterDetailRpts);

        if (printer == null)
        {
            return;
        }

        // PrepareToPrint can return null, for example when the user declines, so its result
        // replaces printer and is checked again.
        printer = printer.PrepareToPrint("PrintPolyDetailReports", PolygraphsLocalization.s_DetailReport
            , PolygraphsLocalization.s_DetailReportTitle);

        if (printer == null)
        {
            return;
        }

        FloatingMessageBox fmb = new FloatingMessageBox(PolygraphsLocalization.s_PrintingDetailReprotsTitle
            , PolygraphsLocalization.s_PrintingDetailReports);
        fmb.StartProgressBar(0, items.Length);
        fmb.Show(this);
        foreach (PolygraphDetail.TestItem lvi in items)
        {
            if (lvi == null)
            {
                continue;
            }

            try
            {
                // A false result stops all remaining items; an exception is shown for that item
                // only and the loop goes on.
                bool val = await PolygraphDetail.PrintDetailReport(mConnMgr, lvi, lvi.Language, printer);
                if (!val)
                {
                    break;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, string.Format(lvi.TestName + ": " + exc.Message), "Printing Error");
            }

            // Reached after a caught exception too, but not after a break, so the bar may stop
            // short of items.Length.
            fmb.IncProgressBar();
        }

        fmb.Close();
    }

    private void c_InvertFilter_CheckedChanged(object sender, EventArgs e)
    {
        LoadTests();
    }

    /// <summary>
    /// A non-numeric limit throws in int.Parse and is swallowed, leaving mSearchLimit as it was;
    /// the search reruns only in limit mode with at least 3 search characters.
    /// </summary>
    private void t_SearchLimit_TextChanged(object sender, EventArgs e)
    {
        try
        {
            mSearchLimit = int.Parse(t_SearchLimit.Text);
            if (mi_LimitSearch.Checked && t_Search.Text.Length >= 3)
            {
                DoSearch(t_Search, t_Search.Text);
            }
        }
        catch { }
    }

    private void mi_NoSearchLimit_Click(object sender, EventArgs e)
    {
        // null means searches run without a row limit.
        mSearchLimit = null;
        mi_NoSearchLimit.Checked = true;
        mi_LimitSearch.Checked = false;
        if (t_Search.Text.Length >= 3)
        {
            DoSearch(t_Search, t_Search.Text);
        }
    }

    private void mi_LimitSearch_Click(object sender, EventArgs e)
    {
        try
        {
            // If parsing fails, the checks below are never changed, so the menu state stays
            // consistent with mSearchLimit.
            mSearchLimit = int.Parse(t_SearchLimit.Text);
            mi_NoSearchLimit.Checked = false;
            mi_LimitSearch.Checked = true;
            if (t_Search.Text.Length >= 3)
            {
                DoSearch(t_Search, t_Search.Text);
            }
        }
        catch { }
    }
    private void mi_GetSignatures_Click(object sender, EventArgs e)
    {
        GetSignatures();
    }
    private void mi_CSignatures_Click(object sender, EventArgs e)
    {
        GetSignatures();
    }
    /// <summary>
    /// Passes the client and employee of the selection to signature document processing; the test
    /// item wins over the schedule, and no employee means nothing happens.
    /// </summary>
    private void GetSignatures()
    {
        PrimaryKey.EOwner ownerType = PrimaryKey.EOwner.eClient;
        PrimaryKey clientKey = null;
        PrimaryKey.EOwner empOwner = PrimaryKey.EOwner.eEmployee;
        PrimaryKey empKey = null;

        if (SelectedTestItem != null)
        {
            clientKey = SelectedTestItem.ClientKey;
            empKey = SelectedTestItem.EmployeeKey;
        }
        else if (SelectedScheduledPoly != null)
        {
            clientKey = SelectedScheduledPoly.ClientKey;
            empKey = SelectedScheduledPoly.EmployeeKey;
        }

        if (empKey == null)
        {
            return;
        }

        // clientKey may still be null here when the selection has no client.
        SigDocuments.ProcessDocuments(mConnMgr, PrimaryKey.EOwner.ePolygraph, clientKey, ownerType, empKey, empOwner);
    }
    private void b_ExamMapper_Click(object sender, EventArgs e)
    {
        ExternalExamMapper eem = new ExternalExamMapper(mConnMgr);
        eem.ShowDialog(this);
    }
    private void mi_ExaminerLocation_Click(object sender, EventArgs e)
    {
        ExaminerLocation.ManageLocations.ShowWindow(mConnMgr);
    }
    /// <summary>
    /// Unlike GetSignatures, the scheduled polygraph is checked before the test item here.
    /// </summary>
    private async void b_Checklist_Click(object sender, EventArgs e)
    {
        if (SelectedScheduledPoly != null)
        {
            ScheduledPolygraph sched = SelectedScheduledPoly;
            await ChecklistForm.GetChecklist(mConnMgr, this, PrimaryKey.EOwner.eSchPolygraph, sched.Key);
        }
        else if (SelectedTestItem != null)
        {
            PolygraphDetail.TestItem test = SelectedTestItem;
            await ChecklistForm.GetChecklist(mConnMgr, this, PrimaryKey.EOwner.eTestSeries, test.Key);
        }
    }
    private void tb_MyExams_Click(object sender, EventArgs e)
    {
        RebuildList();
    }
    private void mi_EnterPermission_Click(object sender, EventArgs e)
    {
        PolygraphDetail.TestItem test = SelectedTestItem;
        if (test == null)
        {
            return;
        }

        ReschedulePerm rp = new ReschedulePerm(mConnMgr, test);
        rp.ShowDialog(this);
    }

    /// <summary>
    /// Files a video request for the selected test: confirms, requires exactly one contact, creates
    /// the group member, collects that contact's phone and address, and inserts the request's field
    /// rows.
    /// </summary>
    private void mi_DVDRequest_Click(object sender, EventArgs e)
    {
        PolygraphDetail.TestItem test = SelectedTestItem;
        if (test == null)
        {
            return;
        }

        PrimaryKey groupKey = new PrimaryKey(477, PrimaryKey.EOwner.eUnknown); //Video request
        string q = "SELECT COUNT(*) FROM empgroupmems WHERE FK_Groups=@FK_Groups"
            + " AND FK_Employees=@FK_Employees AND Ref=@Ref AND RefOwner=@RefOwner";
        Query query = new Query(mConnMgr, q, "empgroupmems", false);
        query.AddInputParameter("@FK_Groups", groupKey);
        query.AddInputParameter("@FK_Employees", test.EmployeeKey);
        query.AddInputParameter("@Ref", test.Key);
        query.AddInputParameter("@RefOwner", (int)PrimaryKey.EOwner.eTestSeries);
        DataTable dt = query.Run();
        query.Close();

        // COUNT(*) comes back as a 64-bit integer, so the cast must be Int64; a count above zero
        // means this employee and test already have a request.
        if ((Int64)dt.Rows[0][0] > 0)
        {
            if (MessageBox.Show(this, PolygraphsLocalization.s_AddDupVideoRequest, PolygraphsLocalization.s_AddDupVideoRequestTitle
                , MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
            {
                return;
            }
        }
        else
        {
            // For a first request the default button is the second one, No, so pressing Enter does
            // not add it.
            if (MessageBox.Show(this, PolygraphsLocalization.s_AddVideoRequest, PolygraphsLocalization.s_AddVideoRequestTitle
                        , MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
        }


        TestContacts tc = new TestContacts(mConnMgr, PrimaryKey.EOwner.eTestSeries, test.Key, test.LocationKey
            , PolygraphsLocalization.s_VideoContactMessage);
        if (tc.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        // Zero or several contacts are refused, because the request text and phone come from a
        // single contact.
        if (tc.SelectedContacts.Count != 1)
        {
            MessageBox.Show(this, PolygraphsLocalization.s_VideoContactError, PolygraphsLocalization.s_VideoContactErrorTitle
                , MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        TestContacts.SContact contact = tc.SelectedContacts[0];

        // The member is created before any field row; if a later insert fails, the member remains
        // without those fields.
        PrimaryKey groupMemKey = Groups.AddGroupMem(mConnMgr, groupKey
            , test.EmployeeKey, test.Key, PrimaryKey.EOwner.eTestSeries, Color.LightGreen);

        if (groupMemKey == null)
        {
            MainForm.AppLogger.Error("Could not add group member", null);
            return;
        }
        string phone = "";
        string adType = null;
        string adAddress = "";
        string adCity = "";
        string adState = "";
        string adZip = "";

        // Only the first phone row is used; phone stays empty when the contact has none.
        q = "SELECT Number FROM phonenums WHERE FK_Contacts=@FK_Contacts";
        query = new Query(mConnMgr, q, "phonenums", false);
        query.AddInputParameter("@FK_Contacts", contact.Key);
        dt = query.Run();
        if (dt.Rows.Count >= 1)
        {
            phone = PhoneNumFilter.Format(dt.Rows[0]["Number"] as string, null, false);
        }

        q = "SELECT Descr, Address, City, State, Zip FROM addresses WHERE FK_Contacts=@FK_Contacts";
        // The same Query object is reused through Reset and is closed only after all address
        // lookups.
        query.Reset(q);
        query.AddInputParameter("@FK_Contacts", contact.Key);
        dt = query.Run();
        if (dt.Rows.Count >= 1)
        {
            DataRow dr = dt.Rows[0];
            // Empty, Home and Work descriptions leave adType null so the site-name fallback below
            // applies; a null Descr falls to default and also leaves adType null.
            switch (dr["Descr"] as string)
            {
                case "":
                case "Home":
                case "Work":
                    break;
                default:
                    adType = dr["Descr"] as string;
                    break;
            }
            adAddress = dr["Address"] as string;
            adCity = dr["City"] as string;
            adState = dr["State"] as string;
            adZip = dr["Zip"] as string;
        }
        else if (contact.SiteKey != null)
        {
            q = "SELECT Descr, Address, City, State, Zip FROM addresses WHERE FK_Sites=@FK_Sites";
            query.Reset(q);
            query.AddInputParameter("@FK_Sites", contact.SiteKey);
            dt = query.Run();
            if (dt.Rows.Count >= 1)
            {
                DataRow dr = dt.Rows[0];
                switch (dr["Descr"] as string)
                {
                    case "":
                    case "Home":
                    case "Work":
                        break;
                    default:
                        adType = dr["Descr"] as string;
                        break;
                }
                adAddress = dr["Address"] as string;
                adCity = dr["City"] as string;
                adState = dr["State"] as string;
                adZip = dr["Zip"] as string;
            }
        }

        // Example: a contact at site Downtown with a Home address gets adType "Downtown", while
        // the Client-level and Contract-level pseudo-sites give an empty type.
        if (adType == null)
        {
            string siteName = contact.SiteName;
            if (siteName == "Client-level" || siteName == "Contract-level")
            {
                adType = "";
            }
            else
            {
                adType = contact.SiteName;
            }
        }

        query.Close();

        q = "INSERT empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, DateTimeValue=@ExamDate,FK_EmpGroupFields=@FK_EmpGroupFields";
        NonQuery nq = new NonQuery(mConnMgr, q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3781); //Test Date
        nq.AddInputParameter("@ExamDate", test.TestDate);
        nq.Run();

        q = "INSERT empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, TextValue=@Examiner,FK_EmpGroupFields=@FK_EmpGroupFields";
        nq.Reset(q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3780); //Examiner
        nq.AddInputParameter("@Examiner", test.ExaminerName);
        nq.Run();

        q = "INSERT INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields, TextValue=@TextValue";
        nq.Reset(q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3785); //Requested By
        // Null parts become empty in interpolation, so a contact with no address still yields its
        // name followed by five comma-separated gaps.
        nq.AddInputParameter("@TextValue", $"{contact.FirstName} {contact.LastName}, {adType}, {adAddress}, {adCity}, {adState}, {adZip}");
        nq.Run();

        q = "INSERT INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields, TextValue=@TextValue";
        nq.Reset(q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3782); //# of DVDs
        nq.AddInputParameter("@TextValue", "1");
        nq.Run();

        q = "INSERT INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields, KeyValue=@KeyValue";
        nq.Reset(q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3783); //Cause #
        nq.AddInputParameter("@KeyValue", 3886); //Pre-Employment
        nq.Run();

        q = "INSERT INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields, TextValue=@TextValue";
        nq.Reset(q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3841); //Requested by Tel #
        nq.AddInputParameter("@TextValue", phone);
        nq.Run();

        q = "INSERT INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields, DateTimeValue=@DateTimeValue";
        nq.Reset(q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3787); //Due Date
        // The due date is fixed at seven days after today, not after the exam date.
        nq.AddInputParameter("@DateTimeValue", DateTime.Today.AddDays(7));
        nq.Run();

        q = "INSERT INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields, KeyValue=@KeyValue";
        nq.Reset(q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3830); //Request Type
        nq.AddInputParameter("@KeyValue", 3908); //Examinee's Copy
        nq.Run();
        nq.Close();

        // ShowGroup may return null, in which case the entry is not opened for editing but the log
        // and event below are still written.
        ManageGroup mg = MainForm.sMainForm.ShowGroup(groupKey);
        mg?.EditEntry(groupMemKey);

        Tests.Log(mConnMgr, Tests.ETestLogging.eDVDRequest, test.Key);
        Event ev = new Event(Tests.ETestEvents.ePolygraphVideoRequest, test.Key, PrimaryKey.EOwner.eTestSeries);
        ev.SetForeignKey(contact.Key, PrimaryKey.EOwner.eContact);
        // Parameter 1 carries the new group member's index so the event can be traced to this
        // request.
        ev.AddParm(1, groupMemKey.Index.ToString());
        ev.AddParm(2, 0.ToString());
        ev.Save(mConnMgr);
    }
    /// <summary>
    /// Files a subpoena entry for the selected test with its exam date, today's received date and
    /// the examiner; unlike the video request there is no duplicate check or contact step.
    /// </summary>
    private void mi_AddSubpoena_Click(object sender, EventArgs e)
    {
        PolygraphDetail.TestItem test = SelectedTestItem;
        if (test == null)
        {
            return;
        }

        if (MessageBox.Show(this, PolygraphsLocalization.s_AddHearing, PolygraphsLocalization.s_AddHearingTitle
            , MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        {
            return;
        }

        PrimaryKey groupKey = new PrimaryKey(391, PrimaryKey.EOwner.eUnknown); //Subpoena

        PrimaryKey groupMemKey = Groups.AddGroupMem(mConnMgr, groupKey
            , test.EmployeeKey, test.Key, PrimaryKey.EOwner.eTestSeries, Color.LightGreen);

        if (groupMemKey == null)
        {
            MainForm.AppLogger.Error("Could not add group member", null);
            return;
        }

        string q = "INSERT empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, DateTimeValue=@ExamDate,FK_EmpGroupFields=@FK_EmpGroupFields";
        NonQuery nq = new NonQuery(mConnMgr, q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3843); //Exam Date
        nq.AddInputParameter("@ExamDate", test.TestDate);
        nq.Run();

        q = "INSERT empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, DateTimeValue=@SubpoenaDate,FK_EmpGroupFields=@FK_EmpGroupFields";
        nq.Reset(q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 2955); //Received Date
        nq.AddInputParameter("@SubpoenaDate", DateTime.Today);
        nq.Run();

        q = "INSERT empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, TextValue=@Examiner,FK_EmpGroupFields=@FK_EmpGroupFields";
        nq.Reset(q);
        nq.AddInputParameter("@FK_EmpGroupMems", groupMemKey);
        nq.AddInputParameter("@FK_EmpGroupFields", 3842); //Examiner
        nq.AddInputParameter("@Examiner", test.ExaminerName);
        nq.Run();
        nq.Close();

        // The new entry is opened for editing only when the group window is available.
        ManageGroup mg = MainForm.sMainForm.ShowGroup(groupKey);
        if (mg != null)
        {
            mg.EditEntry(groupMemKey);
        }
    }
    private void mi_TestAnalyzer_Click(object sender, EventArgs e)
    {
        MessageBox.Show(this, "Under Construction");
    }

}
#pragma warning restore CS8618, CS8625, CS8600, CS8622, CS8605, CS8619, CS0169, CS8602, CS8073, CS8321, CS8602
