/*
 * Handles menu and button actions of the badging window. Two report handlers ask for a client
 * (and, for the second, a test type) and a date range, query badges joined to employees, clients,
 * badge types and test results, and write one CSV line per badge to a file the user picks. Fringe
 * values marked for reports are appended to each line. The export handler validates the employee
 * data behind the selected active-list badges, then either only checks it or writes it to a CSV
 * file, setting or clearing flags on the list items as it goes. Other handlers print, flag, hide
 * and annotate active-list items, keep a single external-data window in mExternalData, and release
 * shared resources when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace HQ
{
    public partial class BadgingWindow : Form
    {
        //================================================================
        private void mi_HistoryReport_Click(object sender, EventArgs e)
        {
            //Get the list of clients for the user to choose from
            string sql = "SELECT DISTINCT clients.PK_Index,Name FROM clients "
                + "INNER JOIN badge_clientauth ON badge_clientauth.FK_Clients=clients.PK_Index "
                + "WHERE clients.Status=@Status "
                + "ORDER BY Name";

            // Only active clients that have at least one badge_clientauth row are offered;
            // DISTINCT collapses clients with several authorization rows into one entry.
            Query qListClients = new Query(mConnMgr, sql, "clients", false);
            qListClients.AddInputParameter("@Status", (int)Client.EStatus.eActive);
            DataTable results = qListClients.Run();
            qListClients.Close();
            //--------------------
            //Get the client from which to get the count.
            PKListDialog mClientDlg = new PKListDialog(BadgingLocalization.s_SelClient, BadgingLocalization.s_SelClientMsg, false);
            // Each client row is added with its DataRow, so the dialog's Selection later yields
            // the client's primary key for the @Client parameter.
            mClientDlg.AddColumn("Client");

            foreach (DataRow row in results.Rows)
            {
                mClientDlg.AddRow(row, row["Name"] as string, false);
            }

            if (mClientDlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            //--------------------
            //Set the default date range to last month.
            DateTime dtStart = DateTime.Now.AddMonths(-1);
            while (dtStart.Day > 1)
                dtStart = dtStart.AddDays(-1);
            DateTime dtEnd = dtStart.AddMonths(1).AddDays(-1);

            GetTwoDates GetRange = new GetTwoDates(BadgingLocalization.s_RptStartEnd,
                                                    BadgingLocalization.s_StartDate,
                                                    dtStart,
                                                    BadgingLocalization.s_EndDate,
                                                    dtEnd,
                                                    null);

            if (GetRange.ShowDialog(this) == DialogResult.Cancel)
                return;

            // The dates the user confirmed replace the defaults and bound badges.PK_Modified in
            // the main query.
            dtStart = GetRange.Date1;
            dtEnd = GetRange.Date2;
            //--------------------
            //Get the data
            sql = "SELECT badges.BadgeNum, badges.IssueDate, badges.Expiration, badges.Status,"
                    + "clients.Name, employees.FirstName, employees.LastName, badgetypes.Descr,"
                    + "badgetypes.FK_TestTypes, testresults.PK_Index AS TestResult "
                + "FROM badges "
                    + "INNER JOIN employees ON badges.FK_Employees=employees.PK_Index "
                    + "INNER JOIN clients ON badges.FK_Clients=clients.PK_Index "
                    + "INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index "
                    + "INNER JOIN testresults ON testresults.FK_TestSeries=badges.FK_Tests " 
                + "WHERE (FK_Clients=@Client OR FK_AltClient=@Client) "
                    + "AND badges.PK_Modified>=@StartDate AND badges.PK_Modified<=@EndDate "
                    + "AND badges.Status<>@Status AND ParentTest IS NULL "
                + "ORDER BY badges.FK_Tests";

            // The query keeps badges whose main or alternate client is the selected one, skips
            // provisional badges, and keeps only rows where ParentTest is null. Ordering by
            // FK_Tests keeps rows of the same test series together.
            Query qClientCount = new Query(mConnMgr, sql, "badges", false);
            qClientCount.AddInputParameter("@Client", mClientDlg.Selection);
            qClientCount.AddInputParameter("@StartDate", dtStart);
            qClientCount.AddInputParameter("@EndDate", dtEnd);
            qClientCount.AddInputParameter("@Status", (int)Badges.EStatus.eProvisional);
            results = qClientCount.Run();
            // On an empty result the query is closed here, because the later Close calls are never
            // reached on this path.
            if(results.Rows.Count == 0)
            {
                qClientCount.Close();
                MessageBox.Show(this, BadgingLocalization.s_NoRecordsFound);
                return;
            }

            //Get the file to write to
            if(dtStart.Month == dtEnd.Month && dtStart.Year == dtEnd.Year)
                saveFileDialog1.FileName = String.Format(BadgingLocalization.s_FNBadgeRptMY, mClientDlg.LVI.Text, dtStart.Month, dtStart.Year);
            else
                saveFileDialog1.FileName = String.Format(BadgingLocalization.s_FNBadgeRptMYMY, mClientDlg.LVI.Text, dtStart.Month, dtStart.Year, dtEnd.Month, dtEnd.Year);
            if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel)
                return;

            // The file comes from the save dialog's OpenFile, so the writer goes to whatever file
            // the user chose or created there.
            StreamWriter stream = new StreamWriter(saveFileDialog1.OpenFile());
            stream.WriteLine(BadgingLocalization.s_CSVBadgeRptHeader);

            // mTestType remembers the test type of the previous row. The fringe check runs again
            // only when this value changes from one row to the next.
            PrimaryKey mTestType = null;
            bool includeTestResults = false;
            foreach (DataRow row in results.Rows)
            {
                bool bCheckFringes = false;
                if(mTestType == null || mTestType != (long)row["FK_TestTypes"])
                {
                    mTestType = new PrimaryKey(row, "FK_TestTypes");
                    bCheckFringes = true;
                }

                if(bCheckFringes)
                {
                    // The same Query object is Reset and reused for the fringe lookups, which is
                    // why it is closed only after the loop.
                    sql = "SELECT COUNT(*) FROM testfringetypes WHERE FK_TestTypes=@FK_TestTypes AND (Options & @Report)<>0";
                    qClientCount.Reset(sql);
                    qClientCount.AddInputParameter("@FK_TestTypes", mTestType);
                    qClientCount.AddInputParameter("@Report", (int)Tests.EFringeOptions.eShowInReport);
                    // includeTestResults is set from whether this query returns any rows, and it
                    // stays in force for the following rows until the test type changes again.
                    includeTestResults = qClientCount.Run().Rows.Count > 0;
                }

                // The numeric badge status stored in the row is turned into display text through
                // the Badges.EStatus enum.
                string status = Badges.Status((Badges.EStatus)(long)row["Status"]);
                string issueDate = "";
                // A null issue or expiration date is written as an empty field rather than a date.
                if (!row.IsNull("IssueDate"))
                    issueDate = ((DateTime)row["IssueDate"]).ToShortDateString();
                string expDate = "";
                if (!row.IsNull("Expiration"))
                    expDate = ((DateTime)row["Expiration"]).ToShortDateString();

                //Just encase there might be a ',' in the name
                string clientName = (row["Name"] as string);
                if(clientName.Contains(","))
                    clientName=clientName.Replace(",", "");

                // The fields are written as last name, first name, badge number, issue date,
                // expiration, client, status and badge type description, separated by ", ".
                string data = string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}", row["LastName"], row["FirstName"], row["BadgeNum"], issueDate, expDate, clientName, status, row["Descr"]);
                stream.Write(data);
                // Fringe values are fetched only when the badge has a linked test result, and only
                // the fringe types flagged eShowInReport are included.
                if(includeTestResults && !row.IsNull("TestResult"))
                {
                    sql = "SELECT Name, TextValue FROM testfringe " 
                        + "LEFT JOIN testfringetypes ON testfringe.FK_TestFringeTypes=testfringetypes.PK_Index "
                        + "WHERE FK_TestResults=@FK_TestResults AND (Options & @Report)<>0";
                    qClientCount.Reset(sql);
                    qClientCount.AddInputParameter("@FK_TestResults", row["TestResult"]);
                    qClientCount.AddInputParameter("@Report", (int)Tests.EFringeOptions.eShowInReport);
                    
                    DataTable fresults = qClientCount.Run();
                    foreach (DataRow frow in fresults.Rows)
                    {
                        // Each fringe value is appended as ",Name: Value" on the same CSV line
                        // before the line is ended.
                        stream.Write(",{0}: {1}", frow["Name"], frow["TextValue"]);
                    }
                }
                stream.WriteLine();
            }
            stream.Close();
            qClientCount.Close();

            // The record count shown to the user is the number of rows in the main query, which is
            // also the number of lines written after the header.
            MessageBox.Show(this, $"{BadgingLocalization.s_Saved} {results.Rows.Count} {BadgingLocalization.s_RecordsTo} {saveFileDialog1.FileName}.");
        }

        //================================================================
        private void mi_TestHistoryReport_Click(object sender, EventArgs e)
        {
            //Get the list of clients for the user to choose from
            string sql = "SELECT DISTINCT clients.PK_Index,Name FROM clients "
                + "INNER JOIN badge_clientauth ON badge_clientauth.FK_Clients=clients.PK_Index "
                + "WHERE clients.Status=@Status "
                + "ORDER BY Name";

            // qListClients is reused below for the test type list, so it is closed explicitly on
            // the cancel path and after the test type query.
            Query qListClients = new Query(mConnMgr, sql, "clients", false);
            qListClients.AddInputParameter("@Status", (int)Client.EStatus.eActive);
            DataTable results = qListClients.Run();
            //--------------------
            //Get the client from which to get the count.
            PKListDialog mClientDlg = new PKListDialog("Select Client", "Select the client for this history report:", false);
            mClientDlg.AddColumn("Client");

            foreach (DataRow row in results.Rows)
            {
                mClientDlg.AddRow(row, row["Name"] as string, false);
            }

            if (mClientDlg.ShowDialog(this) == DialogResult.Cancel)
            {
                qListClients.Close();
                return;
            }
            //--------------------
            //Get the test type.
            sql = "SELECT PK_Index, Name, Descr, Type FROM testtypes WHERE Deprecated=@Deprecated ORDER BY Name";
            qListClients.Reset(sql);
            qListClients.AddInputParameter("@Deprecated", false);
            results = qListClients.Run();
            qListClients.Close();

            PKListDialog mTestTypeDlg = new PKListDialog(BadgingLocalization.s_SelTestType, BadgingLocalization.s_SelTypeForHist, false);
            mTestTypeDlg.AddColumn("Name", 200);
            mTestTypeDlg.AddColumn("Description", 200);
            mTestTypeDlg.AddColumn("Type", 100);

            foreach (DataRow row in results.Rows)
            {
                // The third column shows a readable name for the numeric Type field, obtained
                // through Tests.TypeName.
                string[] s_Row = { (row["Name"] as string), (row["Descr"] as string), Tests.TypeName((Tests.ETestTypes)(long)row["Type"]) };
                PKListItem lvi = new PKListItem(row, s_Row);

                mTestTypeDlg.AddRow(lvi);
            }

            // From this point on, a cancel returns without any further cleanup, because
            // qListClients has already been closed.
            if (mTestTypeDlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            //--------------------
            //Set the default date range to last month.
            DateTime dtStart = DateTime.Now.AddMonths(-1);
            while (dtStart.Day > 1)
                dtStart = dtStart.AddDays(-1);
            DateTime dtEnd = dtStart.AddMonths(1).AddDays(-1);

            GetTwoDates GetRange = new GetTwoDates(BadgingLocalization.s_RptStartEnd,
                                                    BadgingLocalization.s_StartDate,
                                                    dtStart,
                                                    BadgingLocalization.s_EndDate,
                                                    dtEnd,
                                                    null);

            if (GetRange.ShowDialog(this) == DialogResult.Cancel)
                return;

            dtStart = GetRange.Date1;
            dtEnd = GetRange.Date2;
            //--------------------
            //Get the data
            sql = "SELECT badges.BadgeNum, badges.IssueDate, badges.Expiration, badges.Status,"
                + "clients.Name, employees.FirstName, employees.LastName, badgetypes.Descr,"
                + "badgetypes.FK_TestTypes, testresults.PK_Index AS TestResult, testresults.Failed "
                + "FROM badges "
                + "INNER JOIN employees ON badges.FK_Employees=employees.PK_Index "
                + "INNER JOIN clients ON badges.FK_Clients=clients.PK_Index "
                + "INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index "
                + "INNER JOIN testresults ON testresults.FK_TestSeries=badges.FK_Tests "
                + "WHERE (FK_Clients=@Client OR FK_AltClient=@Client) "
                + "AND badges.PK_Modified>=@StartDate AND badges.PK_Modified<=@EndDate "
                + "AND badges.Status<>@Status AND testresults.FK_TestTypes=@FK_TestTypes "
                + "ORDER BY badges.FK_Tests";

            Query qTestCount = new Query(mConnMgr, sql, "badges", false);
            qTestCount.AddInputParameter("@Client", mClientDlg.Selection);
            qTestCount.AddInputParameter("@StartDate", dtStart);
            qTestCount.AddInputParameter("@EndDate", dtEnd);
            qTestCount.AddInputParameter("@Status", (int)Badges.EStatus.eProvisional);
            // The test type dialog's Selection binds @FK_TestTypes, so only test results of that
            // type join to the badges.
            qTestCount.AddInputParameter("@FK_TestTypes", mTestTypeDlg.Selection);
            results = qTestCount.Run();
            if (results.Rows.Count == 0)
            {
                qTestCount.Close();
                MessageBox.Show(this, "No records found for the specified criteria.");
                return;
            }
            //--------------------
            //Get the file to write to
            if (dtStart.Month == dtEnd.Month && dtStart.Year == dtEnd.Year)
                saveFileDialog1.FileName = String.Format(BadgingLocalization.s_FNTestRptMY, mClientDlg.LVI.Text, dtStart.Month, dtStart.Year, mTestTypeDlg.LVI.Text);
            else
                saveFileDialog1.FileName = String.Format(BadgingLocalization.s_FNTestRptMYMY, mClientDlg.LVI.Text, dtStart.Month, dtStart.Year, dtEnd.Month, dtEnd.Year, mTestTypeDlg.LVI.Text);
            if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel)
                return;

            StreamWriter stream = new StreamWriter(saveFileDialog1.OpenFile());
            stream.WriteLine(BadgingLocalization.s_CSVTestRptHeader);

            // As in the history report, the fringe-type check runs again only when a row's test
            // type differs from the previous row's.
            PrimaryKey mTestType=null;
            bool includeTestResults=false;
            foreach (DataRow row in results.Rows)
            {
                bool bCheckFringes = false;
                if (mTestType == null || mTestType != (long)row["FK_TestTypes"])
                {
                    mTestType = new PrimaryKey(row, "FK_TestTypes");
                    bCheckFringes = true;
                }

                if (bCheckFringes)
                {
                    sql = "SELECT COUNT(*) FROM testfringetypes WHERE FK_TestTypes=@FK_TestTypes AND (Options & @Report)<>0";
                    qTestCount.Reset(sql);
                    qTestCount.AddInputParameter("@FK_TestTypes", mTestType);
                    qTestCount.AddInputParameter("@Report", (int)Tests.EFringeOptions.eShowInReport);
                    includeTestResults = qTestCount.Run().Rows.Count > 0;
                }

                string status = Badges.Status((Badges.EStatus)(long)row["Status"]);
                // A null or missing Failed value falls back to false, so such rows are written as
                // "No".
                bool failed = Query.ExtractBool(row, "Failed", false);
                string issueDate = "";
                if (!row.IsNull("IssueDate"))
                    issueDate = ((DateTime)row["IssueDate"]).ToShortDateString();
                string expDate = "";
                if (!row.IsNull("Expiration"))
                    expDate = ((DateTime)row["Expiration"]).ToShortDateString();

                //Just encase there might be a ',' in the name
                string clientName = (row["Name"] as string);
                if (clientName.Contains(","))
                    clientName = clientName.Replace(",", "");

                // The line has nine fields. The Yes/No "failed" column comes between the status
                // and the badge type description.
                string data = string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}", 
                    row["LastName"], row["FirstName"], row["BadgeNum"], issueDate, expDate, clientName, status, (failed) ? "Yes" : "No", row["Descr"]);
                stream.Write(data);
                // Fringe lines are appended exactly as in the history report: only when a test
                // result is linked, and only for types flagged eShowInReport.
                if (includeTestResults && !row.IsNull("TestResult"))
                {
                    sql = "SELECT Name, TextValue FROM testfringe "
                        + "LEFT JOIN testfringetypes ON testfringe.FK_TestFringeTypes=testfringetypes.PK_Index "
                        + "WHERE FK_TestResults=@FK_TestResults AND (Options & @Report)<>0";
                    qTestCount.Reset(sql);
                    qTestCount.AddInputParameter("@FK_TestResults", row["TestResult"]);
                    qTestCount.AddInputParameter("@Report", (int)Tests.EFringeOptions.eShowInReport);

                    DataTable fresults = qTestCount.Run();
                    foreach (DataRow frow in fresults.Rows)
                    {
                        stream.Write(",{0}: {1}", frow["Name"], frow["TextValue"]);
                    }
                }
                stream.WriteLine();
            }
            stream.Close();
            // The shared query object is closed only after the loop, because every fringe lookup
            // reused it through Reset.
            qTestCount.Close();

            MessageBox.Show(this, $"{BadgingLocalization.s_Saved} {results.Rows.Count} {BadgingLocalization.s_RecordsTo} {saveFileDialog1.FileName}.");
        }

        //================================================================
        private void mi_PrintActiveList_Click(object sender, EventArgs e)
        {
            // The list is sized to the selection count, and it gets one key per selected
            // active-list item, in selection order.
            List<PrimaryKey> mKeys = new List<PrimaryKey>(lv_ActiveList.SelectedItems.Count);
            foreach (ALListItem item in lv_ActiveList.SelectedItems)
            {
                mKeys.Add(item.Key);
            }

            // The current division and mALFlags are passed along with the keys, so printing takes
            // into account the window's active flag settings.
            Badges.PrintActiveList(mConnMgr, mDivision, mKeys, mALFlags);
        }

        private void mi_PrintLabels_Click(object sender, EventArgs e)
        {
            Badges.PrintActiveListLabels(mConnMgr, mDivision);
        }

        private void mi_RemoveFromActiveList_Click(object sender, EventArgs e)
        {
            DoRemoveFromActiveList(false);
        }

        private void mi_ClearActiveList_Click(object sender, EventArgs e)
        {
            DoClearActiveList();
        }

        //================================================================
        private void toolStripLabel1_Click(object sender, EventArgs e)
        {
            // Clicking the label clears the active-list search text box.
            t_ALSearch.Text = "";
        }

        private void b_ExternalData_Click(object sender, EventArgs e)
        {
            // Only one external-data window exists at a time. A new one is created when none is
            // recorded, and otherwise the existing one is shown and raised.
            if (mExternalData == null)
            {
                mExternalData = new Badging.ExternalData(mConnMgr, this);
                mExternalData.Show();
            }
            else
            {
                mExternalData.Show();
                mExternalData.BringToFront();
            }
        }

        internal void CloseExternalData(Badging.ExternalData externalData)
        {
            // Clearing the reference lets the next click on the button create a fresh window.
            mExternalData = null;
        }

        //================================================================
        private void BadgingWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            // mStop is set first, before the external window is closed and p_Schedule is shut
            // down.
            mStop = true;

            if (mExternalData != null)
            {
                mExternalData.Close();
                mExternalData = null;
            }

            // After the external window has been closed, the schedule panel is shut down, and then
            // the bold font is disposed if one was created.
            p_Schedule.Shutdown();
            
            if(mBoldFont != null)
                mBoldFont.Dispose();
        }

        private void mi_ExportLexis_Click(object sender, EventArgs e)
        {
            // Without a selection the export stops here, before any query is run.
            if (lv_ActiveList.SelectedItems.Count == 0)
            {
                MessageBox.Show(this, BadgingLocalization.s_SelBadgesFirst, BadgingLocalization.s_NoSelection);
                return;
            }

            // The server value named Lexis_FakeSSN, with the given default passed in, is later
            // used as the SSN for employees whose stored SSN is null or empty.
            string SSN = mConnMgr.GetServerValue("Lexis_FakeSSN", "111111111", false);

            // Builds the SQL IN list from the integer badge indexes of the selected items. For
            // example, keys 5 and 9 give "(5,9)". Items without a BadgeKey are skipped.
            StringBuilder inClause = new StringBuilder("(");
            bool bFirst = true;
            foreach (ALListItem lvi in lv_ActiveList.SelectedItems)
            {
                if (lvi.BadgeKey == null)
                    continue;

                if (bFirst)
                {
                    inClause.AppendFormat("{0}", lvi.BadgeKey.Index);
                    bFirst = false;
                }
                else
                {
                    inClause.AppendFormat(",{0}", lvi.BadgeKey.Index);
                }
            }

            // If bFirst is still true, no selected item had a badge key, so the IN list would be
            // empty and the export stops.
            if (bFirst)
            {
                MessageBox.Show(this, BadgingLocalization.s_InvalidSel, BadgingLocalization.s_NoSelection);
                return;
            }

            inClause.Append(')');

            // The LEFT JOINs keep badges even when the employee or address is missing. An employee
            // with several addresses or badges produces several rows, which the ordering places
            // next to each other.
            string sql = "SELECT badges.PK_Index, BadgeNum, employees.PK_Index AS EmpKey, FirstName, LastName, MiddleName, DOB, SSN,Address, City, State, Zip "
                + "FROM badges "
                + "LEFT JOIN employees ON badges.FK_Employees=employees.PK_Index "
                + "LEFT JOIN addresses ON addresses.FK_Employees=employees.PK_Index "
                + "WHERE badges.PK_Index IN " + inClause.ToString() + " ORDER BY LastName, FirstName, MiddleName, employees.PK_Index";

            Query qExport = new Query(mConnMgr, sql, "badges", false);
            DataTable results = qExport.Run();
            if (results.Rows.Count == 0)
            {
                qExport.Close();
                MessageBox.Show(this, BadgingLocalization.s_NoRecordsFound);
                return;
            }

            //Get the file to write to
            Badging.ExportOptions eOpts = new Badging.ExportOptions(mConnMgr, mALFlags);
            // The options dialog supplies the account fields, the flags to set, whether this is
            // only an error-checking run, and whether to append to an existing file.
            if (eOpts.ShowDialog(this) == DialogResult.Cancel)
                return;

            Stream pStream = null;
            StreamWriter pTextStream = null;
            // In an error-checking run no file is opened, and pTextStream stays null.
            if (!eOpts.ErrorRun)
            {
                saveFileDialog1.FileName = BadgingLocalization.s_BadgeExportFN;
                // When appending, the overwrite prompt is turned off, because the existing file is
                // extended rather than replaced.
                saveFileDialog1.OverwritePrompt = !eOpts.AppendToFile;
                if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel)
                    return;

                try
                {
                    // FileMode.Append places the stream at the end of an existing file.
                    // FileMode.Create truncates the file or creates a new one.
                    pStream = new FileStream(saveFileDialog1.FileName, eOpts.AppendToFile ? FileMode.Append : FileMode.Create);
                }
                catch
                {
                    MessageBox.Show(this, BadgingLocalization.s_FailedOpenFile + " " + saveFileDialog1.FileName, BadgingLocalization.s_Error);
                    return;
                }

                pTextStream = new StreamWriter(pStream);
                // The header line is written only when the stream is empty, which means a new file
                // or an empty file being appended to, so appended exports do not repeat the
                // header.
                if (pStream.Length == 0)
                    pTextStream.WriteLine("Account Number*,User Name,Password*,Special Billing Id,Last Name*,First Name*,Middle Name,Date Of Birth*,SSN*,Street #*,Street Name*,Apartment #,City*,State*,Zip5*,Zip4,Requestor Name*,Requestor Phone*");
            }

            string AcctNum = eOpts.AcctNum;
            string UserName = eOpts.UserName;
            string Password = eOpts.Password;
            string SpecID = eOpts.SpecID;
            string ReqName = eOpts.ReqName;
            string ReqPhone = eOpts.ReqPhone;
            Badges.ALFlags flag = eOpts.Flag;
            Badges.ALFlags ErrFlag = eOpts.FlagErr;

            NonQuery nqFlags = null;
            // The NonQuery used to save item flags is created only when at least one of the two
            // flags is configured.
            if (flag != null || ErrFlag != null)
                nqFlags = new NonQuery(mConnMgr);

            int iCount = 0;
            bool bHasErrors = false;
            StringBuilder sbErrors = new StringBuilder();
            // lastEmp holds the employee of the last row actually exported. It is set only after a
            // successful write.
            PrimaryKey lastEmp = null;
            foreach (DataRow row in results.Rows)
            {
                // Because rows are ordered by name and employee key, repeats for the same employee
                // come straight after one another, and every repeat after an exported row is
                // skipped.
                if (lastEmp != null && lastEmp == (long)row["EmpKey"])
                    continue;//Skip, only export an employee once.

                //Skip any flagged items
                ALListItem lvi = null;
                // The row's badge PK_Index is matched against each selected item's BadgeKey to
                // find the list item this row came from, if there is one.
                long EmpKey = (long)row["PK_Index"];
                foreach (ALListItem item in lv_ActiveList.SelectedItems)
                {
                    if (item.BadgeKey == EmpKey)
                    {
                        lvi = item;
                        break;
                    }
                }

                // With the matching skip options enabled, items that already carry the export flag
                // or the error flag are left out entirely, and they are not counted.
                if (flag != null && lvi != null && eOpts.SkipFlaggedItems && lvi.HasFlag(flag))
                    continue;

                if (ErrFlag != null && lvi != null && eOpts.SkipFlaggedErr && lvi.HasFlag(ErrFlag))
                    continue;

                //Verify all of DOB,Address,Zip
                bool bErr = false;
                // A row is marked as an error if it has no DOB, no address, an address without a
                // space, or a trimmed zip code that is neither 5 nor 9 characters long.
                if (row.IsNull("DOB"))
                {
                    sbErrors.AppendFormat("Invalid DOB: {0} {1}\r\n", row["FirstName"], row["LastName"]);
                    bErr = true;
                }
                if (row.IsNull("Address"))
                {
                    sbErrors.AppendFormat("Invalid Address: {0} {1}\r\n", row["FirstName"], row["LastName"]);
                    bErr = true;
                }
                else if ((row["Address"] as string).IndexOf(' ') == -1)
                {
                    sbErrors.AppendFormat("Invalid Address: {0} {1}\r\n", row["FirstName"], row["LastName"]);
                    bErr = true;
                }

                string Zip = row["Zip"] as string;
                if (Zip != null)
                    Zip = Zip.Trim();
                if (Zip == null || (Zip.Length != 5 && Zip.Length != 9))
                {
                    sbErrors.AppendFormat("Invalid Zipcode: {0} {1}\r\n", row["FirstName"], row["LastName"]);
                    bErr = true;
                }

                //Break out the address
                string sAddress = row["Address"] as string;
                if(sAddress == null)
                    sAddress="";
                sAddress = sAddress.Trim();
                sAddress = sAddress.Replace("\r\n", " ");

                int iAddrPos = sAddress.Length;
                // The street number is the text before the first space. A missing space, or one at
                // position 0, marks the row as an error.
                int iAddrNumPos = sAddress.IndexOf(' ');
                if (iAddrNumPos <= 0)
                {
                    sbErrors.AppendFormat("Invalid Address: {0} {1}\r\n", row["FirstName"], row["LastName"]);
                    bErr = true;
                }

                int iApartPos = -1;
                bool bFlag;
                // The apartment marker is searched for in this order, and the search is
                // case-sensitive: first '#', then "Apt. ", then "Apt ". iAddrPos ends the street
                // name, and iApartPos starts the apartment text. For '#', iApartPos points at the
                // '#' itself, so the '#' is kept in the apartment text.
                if (bFlag = sAddress.Contains("#"))
                {
                    iAddrPos = sAddress.IndexOf('#');
                    iApartPos = iAddrPos;
                }
                else if (bFlag = sAddress.Contains("Apt. "))
                {
                    iAddrPos = sAddress.IndexOf("Apt. ");
                    iApartPos = iAddrPos + 5;
                }
                else if (bFlag = sAddress.Contains("Apt "))
                {
                    iAddrPos = sAddress.IndexOf("Apt ");
                    iApartPos = iAddrPos + 4;
                }

                // For a row with errors, when both a list item and an error flag are available,
                // the item is flagged and saved, and a high-priority note is attached to the
                // badge. The note text is the whole error log built so far.
                if (bErr)
                {
                    if (lvi != null && ErrFlag != null)
                    {
                        if (lvi.SetFlag(ErrFlag, null))
                            lvi.SaveFlags(nqFlags);

                        HQ.Sales.Notes.CreateNote(mConnMgr, "Error during Export: " + sbErrors.ToString(), Sales.Notes.EPriority.eHigh, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eBadge, lvi.BadgeKey);
                    }

                    bHasErrors = true;
                }
                else
                {
                    //If just doing error checking, don't export just yet.
                    if (eOpts.ErrorRun)
                    {
                        if (ErrFlag != null && eOpts.ClearErrFlag)
                        {//No errors, so remove the error flag (if selected below.
                            if (lvi.ClearFlag(ErrFlag, null))
                                lvi.SaveFlags(nqFlags);
                        }

                        ++iCount;
                        continue;
                    }

                    // For example, with "123 Main St Apt 4B": the first space is at 3, so the
                    // street number is "123". "Apt " is at 12, so the street name is the 8
                    // characters from index 4, "Main St " including the space before Apt, and the
                    // apartment is "4B".
                    string streetNum = sAddress.Substring(0, iAddrNumPos);
                    string streetName = sAddress.Substring(iAddrNumPos + 1, iAddrPos - iAddrNumPos - 1);
                    string aptNum = bFlag ? sAddress.Substring(iApartPos) : "";

                    string city = row["City"] as string;
                    string state = row["State"] as string;
                    // The zip code has already passed the length check of 5 or 9 characters. With
                    // "123456789", zip5 is "12345" and zip4 is "6789".
                    string zip5 = Zip.Substring(0, 5);

                    string zip4 = "";
                    if (Zip.Length > 5)
                    {
                        // When the zip code contains a dash, the plus-four part is read from index
                        // 6, which skips the dash at position 5. Any result that is not exactly
                        // four characters is dropped.
                        if (Zip.Contains("-"))
                        {
                            zip4 = Zip.Substring(6);
                        }
                        else
                        {
                            zip4 = Zip.Substring(5);
                        }

                        if (zip4.Length != 4)
                        {
                            zip4 = "";
                        }
                    }

                    string ssn = row["SSN"] as string;
                    if (ssn == null || ssn.Length == 0)
                        ssn = SSN;

                    // The badge number replaces the special billing ID only when the option is
                    // chosen and the badge number is not null.
                    string acctID = (eOpts.UseBadgeNumAsID && !row.IsNull("BadgeNum")) ? (row["BadgeNum"] as string) : SpecID;

                    // The 18 values follow the column order of the header line written above, from
                    // the account number through the requestor phone.
                    string data = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17}",
                        AcctNum, UserName, Password, acctID, row["LastName"], row["FirstName"], row["MiddleName"], ((DateTime)row["DOB"]).ToShortDateString(),
                        ssn, streetNum, streetName, aptNum, city, state, zip5, zip4, ReqName, ReqPhone);

                    pTextStream.WriteLine(data);
                    ++iCount;
                    // Recording the exported employee makes any later rows for the same employee
                    // skip at the top of the loop.
                    lastEmp = new PrimaryKey(row, "EmpKey");

                    // After a successful export, the item gets the export flag, and the error flag
                    // is cleared if that option is set. Each change is saved only when the set or
                    // clear call returns true.
                    if (lvi != null && flag != null)
                    {
                        if (flag != null && lvi.SetFlag(flag, null))
                            lvi.SaveFlags(nqFlags);

                        if (ErrFlag != null && eOpts.ClearErrFlag && lvi.ClearFlag(ErrFlag, null))
                            lvi.SaveFlags(nqFlags);
                    }
                }
            }

            // pTextStream is null in an error-checking run, so it is closed only when a file was
            // actually opened.
            if (pTextStream != null)
                pTextStream.Close();

            if (qExport != null)
                qExport.Close();

            if (nqFlags != null)
                nqFlags.Close();

            string sMsgBoxText = null;

            // The message wording depends on the kind of run and on whether any row had errors.
            // When there were errors, the full error log is appended to the message.
            if (eOpts.ErrorRun)
            {
                if (!bHasErrors)
                    sMsgBoxText = $"No errors found in {iCount} records.";
                else
                    sMsgBoxText = $"The following errors were found in {iCount} checked records.  The following records had errors and were not exported:\r\n\r\n{sbErrors.ToString()}";
            }
            else
            {
                if (!bHasErrors)
                    sMsgBoxText = $"Exported {iCount} records to {saveFileDialog1.FileName}.";
                else
                    sMsgBoxText = $"Exported {iCount} records to {saveFileDialog1.FileName}.  The following records had errors and were not exported:\r\n\r\n{sbErrors.ToString()}";
            }

            MessageBox.Show(this, sMsgBoxText);
        }

        private void clearFlagsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each selected item clears all of its own flags through the connection manager.
            foreach (ALListItem lvi in lv_ActiveList.SelectedItems)
            {
                lvi.ClearAllFlags(mConnMgr);
            }
        }

        private void hideLocallyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool showHidden = showHiddenItemsToolStripMenuItem.Checked;
            foreach(ALListItem lvi in lv_ActiveList.SelectedItems)
            {
                // Each selected item's Visible state is toggled. An item that becomes hidden is
                // also removed from the list view when hidden items are not being shown.
                lvi.Visible = !lvi.Visible;
                if(!showHidden && !lvi.Visible)
                    lv_ActiveList.Items.Remove(lvi);
            }
        }

        private void mi_NotePad_Click(object sender, EventArgs e)
        {
            DoShowNotePad();
        }

        private void DoShowNotePad()
        {
            // Nothing happens when SelectedBadge returns null. Otherwise the note pad for that
            // badge's key is opened.
            ALListItem lvi = SelectedBadge;
            if (lvi == null)
                return;

            Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eBadge, lvi.BadgeKey, Sales.Notes.EPerms.eNone, true);
        }
    }
}
