/*
 * Shows a topmost tool window listing file-type fringe items for a test series, test result or
 * scheduled polygraph, so a document being viewed can be assigned to them. CreateDocIndex fetches
 * rows through GetFringeDetailsForDocument, which maps the owner to a table and link key, then to
 * test type, client, contract and poly auth keys via GetKeysForFringe. The window then builds one
 * DocIndexEntry per row. GetFringeDetails runs a similar lookup keyed on a top-level test result
 * and also accepts a charge. Document, page and date assignments pass down the entry list until
 * one entry accepts them, and Save writes the entries in turn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
    /// <summary>
    /// Floating window whose entries each stand for one fringe type row; the public Set and Save
    /// methods just forward to those entries.
    /// </summary>
    public class DocIndex : Form
    {
        /// <summary>
        /// Shared with every entry and reused by Save, so entries and the window talk to the same
        /// connection manager.
        /// </summary>
        private ConnMgr mConnMgr;
        private SDocInterface mFuncs;

        /// <summary>
        /// Kept in the same order as the query rows, which decides which entry wins in the
        /// first-match forwarding methods.
        /// </summary>
        private List<DocIndexEntry> mEntries;

        private System.ComponentModel.IContainer components;
        private Panel p_Entries;

        /// <summary>
        /// Callbacks into the hosting document viewer, handed unchanged to every entry so they can
        /// read the current page, page count and document and move between pages.
        /// </summary>
        public struct SDocInterface
        {
            public Func<int> GetCurPage;
            public Func<int> GetPageCount;
            public Func<PrimaryKey> GetDocKey;
            public Func<string> GetDocName;

            public Action NextPage;
            public Action PrevPage;
        }

        /// <summary>
        /// Returns null and shows nothing when the owner type is unsupported or no fringe rows
        /// match, so callers must check the result before using the window.
        /// </summary>
        public static DocIndex CreateDocIndex(
            ConnMgr inConnMgr,
            PrimaryKey.EOwner inOwner,
            PrimaryKey inOwnerKey,
            PrimaryKey inDocKey,
            Form inBaseForm,
            SDocInterface funcs)
        {
            //get fringe info
            DataTable dt = GetFringeDetailsForDocument(
                inConnMgr,
                inOwner,
                inOwnerKey,
                inDocKey);

            if (dt == null)
            {
                return null;
            }

            DocIndex di = new DocIndex(inConnMgr, dt, funcs, inOwner, inOwnerKey);
            // Places the window against the right edge of the base form, level with its top, so it
            // sits beside the viewer instead of over it.
            di.Location = new Point(inBaseForm.DesktopBounds.Right, inBaseForm.DesktopBounds.Top);
            di.Show();

            return di;
        }

        /// <summary>
        /// Returns null for unsupported owners or when no rows match, never an empty table. Each
        /// row is one file-type fringe type, with the linked fringe and document columns left null
        /// when nothing is attached yet.
        /// </summary>
        public static DataTable GetFringeDetailsForDocument(
            ConnMgr inConnMgr,
            PrimaryKey.EOwner inOwner,
            PrimaryKey inOwnerKey,
            PrimaryKey inDocKey)
        {
            PrimaryKey fringeKey = null;

            string criterion = null;
            string table = null;
            switch (inOwner)
            {
                case PrimaryKey.EOwner.eTestSeries:
                    table = "testseries";
                    // The extra condition is appended to the LEFT JOIN, not the WHERE clause, so
                    // fringe types with no fringe for this key still come back with null fringe
                    // columns.
                    criterion = " AND FK_TestResults=@FringeLinkKey";

                    // The key QuickQuery returns here is bound as @FringeLinkKey and compared with
                    // testfringe.FK_TestResults; fringeKey is still null when passed as the last
                    // argument.
                    fringeKey = Query.QuickQuery(inConnMgr, "FK_TestSeries", inOwnerKey, "testresults", "PK_Index", fringeKey);
                    break;

                case PrimaryKey.EOwner.eSchPolygraph:
                    table = "sch_polygraph";
                    criterion = " AND FK_SchPolygraph=@FringeLinkKey";

                    // Scheduled polygraph fringes link straight to the owner key, so no lookup is
                    // needed.
                    fringeKey = inOwnerKey;
                    break;

                // A test result is first mapped to its test series, and the lookup is redone as a
                // series lookup; the original result key does not reach the final query.
                case PrimaryKey.EOwner.eTestResult:
                    {
                        string lSQL = "SELECT FK_TestSeries FROM testresults WHERE PK_Index=@PK_Index";
                        Query lQuery = new Query(inConnMgr, lSQL, "testresults", false);
                        lQuery.AddInputParameter("@PK_Index", inOwnerKey);
                        DataTable lT = lQuery.Run();
                        lQuery.Close();

                        if (lT.Rows.Count == 0)
                        {
                            return null;
                        }

                        // Recursion ends after one step, because the series case never recurses.
                        return GetFringeDetailsForDocument(inConnMgr, PrimaryKey.EOwner.eTestSeries,
                            new PrimaryKey(lT.Rows[0], "FK_TestSeries"),
                            inDocKey);
                    }

                default:
                    return null;
            }

            (PrimaryKey polyAuthKey, PrimaryKey contractKey, PrimaryKey clientKey, PrimaryKey testTypeKey) = GetKeysForFringe(inConnMgr, inOwnerKey, table);

            // Selects fringe types matching any one of the four keys, so types defined at test
            // type, client, contract or poly auth level all appear together. The date usage
            // columns are only fetched here, not in GetFringeDetails.
            string lSQL2 = "SELECT testfringetypes.PK_Index, testfringetypes.Name, testfringetypes.Options," +
                "testfringe.PK_Index AS FringeKey, documents.PK_Index AS DocKey, documents.FileName," +
                "DocLinkedDateUsageCode, DocLinkedDateName, DocLinkedDateDescr,DocFirstPage, DocLastPage FROM testfringetypes " +
                "LEFT JOIN testfringe ON testfringetypes.PK_Index=testfringe.FK_TestFringeTypes" + criterion + " " +
                "LEFT JOIN documents ON testfringe.FK_Documents=documents.PK_Index " +
                "WHERE Type=@Type AND " +
                "   (testfringetypes.FK_TestTypes=@FK_TestTypes OR " +
                "testfringetypes.FK_Clients=@FK_Clients OR " +
                "testfringetypes.FK_Contracts=@FK_Contracts OR " +
                "testfringetypes.FK_PolyAuths=@FK_PolyAuths)";
            Query lQuery2 = new Query(inConnMgr, lSQL2, "testfringetypes", false);
            lQuery2.AddInputParameter("@FringeLinkKey", fringeKey);
            lQuery2.AddInputParameter("@Type", Tests.EFringeTypes.eFile);
            lQuery2.AddInputParameter("@FK_TestTypes", testTypeKey);
            lQuery2.AddInputParameter("@FK_Clients", clientKey);
            lQuery2.AddInputParameter("@FK_Contracts", contractKey);
            lQuery2.AddInputParameter("@FK_PolyAuths", polyAuthKey);
            DataTable lReturn = lQuery2.Run();
            lQuery2.Close();

            if (lReturn.Rows.Count == 0)
            {
                return null;
            }

            return lReturn;
        }

        /// <summary>
        /// Normalises each accepted owner to a test series plus one result key, then lists fringe
        /// types with any fringe attached to that result. Returns null on an unsupported owner, a
        /// missing result or no matching rows.
        /// </summary>
        public static DataTable GetFringeDetails(
            ConnMgr inConnMgr,
            PrimaryKey.EOwner inOwner,
            PrimaryKey inOwnerKey)
        {
            PrimaryKey resultKey = null;

            string table = null;
            switch (inOwner)
            {
                case PrimaryKey.EOwner.eTestResult:
                    resultKey = inOwnerKey;
                    // The result key is kept for the fringe join, and the owner key is swapped for
                    // the result's test series so the contract lookup below runs against
                    // testseries.
                    inOwnerKey = Query.QuickQuery(inConnMgr, inOwnerKey, "testresults", "FK_TestSeries", (PrimaryKey)null);
                    inOwner = PrimaryKey.EOwner.eTestSeries;
                    table = "testseries";
                    break;

                case PrimaryKey.EOwner.eTestSeries:
                    {
                        table = "testseries";

                        // Only top-level results count; with several, the first returned row is
                        // used, so which one wins depends on the database's row order.
                        string lSQL = "SELECT PK_Index FROM testresults WHERE FK_TestSeries=@FK_TestSeries AND ParentTest IS NULL";
                        Query lQuery = new Query(inConnMgr, lSQL, "testresults", false);
                        lQuery.AddInputParameter("@FK_TestSeries", inOwnerKey);
                        DataTable lT = lQuery.Run();
                        lQuery.Close();

                        if (lT.Rows.Count == 0)
                        {
                            return null;
                        }

                        resultKey = new PrimaryKey(lT.Rows[0]);
                    }
                    break;

                // A charge is tied to a series only when its RefOwner is eTestSeries; its
                // Reference is matched to the series key of top-level results.
                case PrimaryKey.EOwner.eCharge:
                    table = "testseries";
                    {
                        string lSQL = "SELECT testresults.FK_TestSeries, testresults.PK_Index FROM charges " +
                            "LEFT JOIN testresults ON FK_TestSeries=charges.Reference AND charges.RefOwner=@RefOwner AND ParentTest IS NULL " +
                            "WHERE " + PrimaryKey.WhereClauseForTable("charges");
                        Query lQuery = new Query(inConnMgr, lSQL, "testresults", false);
                        inOwnerKey.AddWhereParms(lQuery);
                        lQuery.AddInputParameter("@RefOwner", PrimaryKey.EOwner.eTestSeries);
                        DataTable lT = lQuery.Run();
                        lQuery.Close();

                        if (lT.Rows.Count == 0)
                        {
                            return null;
                        }

                        // Both keys come from the first row: the result key for the fringe join
                        // and the series key for the contract lookup.
                        resultKey = new PrimaryKey(lT.Rows[0]);
                        inOwnerKey = new PrimaryKey(lT.Rows[0], "FK_TestSeries");
                        inOwner = PrimaryKey.EOwner.eTestSeries;
                    }
                    break;

                default:
                    return null;
            }

            (PrimaryKey polyAuthKey, PrimaryKey contractKey, PrimaryKey clientKey, PrimaryKey testTypeKey) = GetKeysForFringe(inConnMgr, inOwnerKey, table);
            
            // Same shape as the query in GetFringeDetailsForDocument, but the LEFT JOIN to
            // testfringe is always limited to the resolved result key.
            string lSQL2 = "SELECT testfringetypes.PK_Index, testfringetypes.Name, testfringetypes.Options," +
                "testfringe.PK_Index AS FringeKey, documents.PK_Index AS DocKey, documents.FileName," +
                "DocFirstPage, DocLastPage FROM testfringetypes LEFT JOIN testfringe ON testfringetypes.PK_Index=testfringe.FK_TestFringeTypes " +
                "AND FK_TestResults=@FK_TestResults " +
                "LEFT JOIN documents ON testfringe.FK_Documents=documents.PK_Index " +
                "WHERE Type=@Type AND " +
                "   (testfringetypes.FK_TestTypes=@FK_TestTypes OR " +
                "testfringetypes.FK_Clients=@FK_Clients OR " +
                "testfringetypes.FK_Contracts=@FK_Contracts OR " +
                "testfringetypes.FK_PolyAuths=@FK_PolyAuths)";
            Query lQuery2 = new Query(inConnMgr, lSQL2, "testfringetypes", false);
            lQuery2.AddInputParameter("@FK_TestResults", resultKey);
            lQuery2.AddInputParameter("@Type", Tests.EFringeTypes.eFile);
            lQuery2.AddInputParameter("@FK_TestTypes", testTypeKey);
            lQuery2.AddInputParameter("@FK_Clients", clientKey);
            lQuery2.AddInputParameter("@FK_Contracts", contractKey);
            lQuery2.AddInputParameter("@FK_PolyAuths", polyAuthKey);
            DataTable lReturn = lQuery2.Run();
            lQuery2.Close();

            if (lReturn.Rows.Count == 0)
            {
                return null;
            }

            return lReturn;
        }

        /// <summary>
        /// Walks from the given table through poly_auths to contracts to collect the keys that
        /// fringe types can be defined against. The table name is pasted into the SQL, and the
        /// shown callers pass only testseries or sch_polygraph.
        /// </summary>
        private static (PrimaryKey polyAuthKey, PrimaryKey contractKey, PrimaryKey clientKey, PrimaryKey testTypeKey) GetKeysForFringe(
            ConnMgr inConnMgr,
            PrimaryKey inKey,
            string inTable)
        {
            PrimaryKey testTypeKey = null;
            PrimaryKey polyAuthKey = null;
            PrimaryKey contractKey = null;
            PrimaryKey clientKey = null;
            {
                string lSQL = "SELECT poly_auths.FK_TestTypes, FK_PolyAuths, contracts.FK_Clients, poly_auths.FK_Contracts FROM " + inTable + " " +
                    "INNER JOIN poly_auths ON " + inTable + ".FK_PolyAuths=poly_auths.PK_Index " +
                    "INNER JOIN contracts ON contracts.PK_Index=poly_auths.FK_Contracts " +
                    "WHERE " + PrimaryKey.WhereClauseForTable(inTable);
                Query lQuery = new Query(inConnMgr, lSQL, inTable, false);
                inKey.AddWhereParms(lQuery);
                DataTable lT = lQuery.Run();
                lQuery.Close();

                // Keys are filled only when exactly one row comes back; zero or several rows leave
                // all four null.
                if (lT.Rows.Count == 1)
                {
                    DataRow lR = lT.Rows[0];

                    // Each column is checked on its own, so a null foreign key leaves just that
                    // key null while the others are still set.
                    if (!lR.IsNull("FK_TestTypes"))
                    {
                        testTypeKey = new PrimaryKey(lR, "FK_TestTypes");
                    }

                    if (!lR.IsNull("FK_PolyAuths"))
                    {
                        polyAuthKey = new PrimaryKey(lR, "FK_PolyAuths");
                    }

                    if (!lR.IsNull("FK_Clients"))
                    {
                        clientKey = new PrimaryKey(lR, "FK_Clients");
                    }

                    if (!lR.IsNull("FK_Contracts"))
                    {
                        contractKey = new PrimaryKey(lR, "FK_Contracts");
                    }
                }
            }

            // Callers deconstruct by position, so this order must match their tuple declarations.
            return (polyAuthKey, contractKey, clientKey, testTypeKey);
        }

        protected DocIndex(ConnMgr inConnMgr, DataTable dt, SDocInterface funcs, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            // Must run first so p_Entries exists before CreateEntries inserts controls into it.
            InitializeComponent();

            mConnMgr = inConnMgr;
            mFuncs = funcs;

            mEntries = new List<DocIndexEntry>();

            CreateEntries(dt, funcs, inOwner, inOwnerKey);
        }

        /// <summary>
        /// Adds each entry to both the list and the panel, keeping the two in step; a null table
        /// leaves the window empty.
        /// </summary>
        private void CreateEntries(DataTable dt, SDocInterface funcs, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            if (dt == null)
            {
                return;
            }

            foreach (DataRow lR in dt.Rows)
            {
                DocIndexEntry lItem = new DocIndexEntry(mConnMgr, lR, funcs, inOwner, inOwnerKey);
                mEntries.Add(lItem);

                PanelHelper.InsertNewControl(lItem, p_Entries, false, true);
            }
        }

        /// <summary>
        /// Stops at the first entry that answers true, so later entries are not asked.
        /// </summary>
        public bool ShouldSetDocument(List<PrimaryKey> inFringeTypeKeys, PrimaryKey inDocumentKey)
        {
            foreach (DocIndexEntry lEntry in mEntries)
            {
                if (lEntry.ShouldSetDocument(inFringeTypeKeys, inDocumentKey))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hands the document and page range to entries in row order; only the first entry that
        /// accepts it is changed. For example, if entries two and three would both accept it, only
        /// entry two is updated.
        /// </summary>
        public bool SetDocument(List<PrimaryKey> inFringeTypeKeys, PrimaryKey inDocumentKey, int inFirstPage, int? inLastPage)
        {
            foreach (DocIndexEntry lEntry in mEntries)
            {
                if (lEntry.SetDocument(inFringeTypeKeys, inDocumentKey, inFirstPage, inLastPage))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same first-match rule as SetDocument, keyed on a date code; a null date is passed
        /// through to the entry unchanged.
        /// </summary>
        public bool SetDate(string inDateCode, DateTime? inDate)
        {
            foreach (DocIndexEntry lEntry in mEntries)
            {
                if (lEntry.SetDate(inDateCode, inDate))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Entries are saved one after another, each awaited before the next; an exception from one
        /// entry stops the rest from saving.
        /// </summary>
        public async Task Save()
        {
            foreach (DocIndexEntry lEntry in mEntries)
            {
                await lEntry.Save(mConnMgr);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up a fixed tool window that stays on top and is hidden from the taskbar; layout and
        /// text come from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocIndex));
            this.p_Entries = new Panel();
            this.SuspendLayout();
            // 
            // p_Entries
            // 
            resources.ApplyResources(this.p_Entries, "p_Entries");
            this.p_Entries.Name = "p_Entries";
            // 
            // DocIndex
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.p_Entries);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DocIndex";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
