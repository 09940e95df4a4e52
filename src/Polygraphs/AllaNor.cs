/*
 * Lists test records from the database in a details list view and opens per-record dialogs. The
 * constructor stores the shared connection manager and calls LoadData, which runs one joined
 * query, builds a MyTestInfo per row and adds it with its display strings and status icon to
 * lv_Tests. Double-clicking a row or pressing the details button opens AllaNor_Detail for the
 * selected row and reloads the list unless that dialog is cancelled. The other button opens
 * AllaNor_DefTests and does not reload.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;


namespace HQ.Polygraphs
{
    public partial class AllaNor : Form
    {
        /// <summary>
        /// Connection manager used for the query here and handed on to both dialogs this form
        /// opens.
        /// </summary>
        protected ConnMgr mConnMgr;

        /// <summary>
        /// InitializeComponent must run before LoadData, because LoadData clears and fills
        /// lv_Tests, which the designer code creates.
        /// </summary>
        public AllaNor(ConnMgr inConnMgr)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;

            LoadData();
        }

        /// <summary>
        /// Per-row values attached to each list item through its Data property, so the list keeps
        /// the record values behind each row.
        /// </summary>
        class MyTestInfo
        {
            public SelfTests.ETestStatus Status { get; set; }
            public string Examinee { get; set; }
            public PrimaryKey ExamineeKey { get; set; }
            public string Requestor { get; set; }
            public PrimaryKey RequestorKey { get; set; }
            public string TestType { get; set; }
            public PrimaryKey TestTypeKey { get; set; }
            public string Client { get; set; }
            public PrimaryKey ClientKey { get; set; }
            public PrimaryKey PolyAuthKey { get; set; }
            public string AdditionalName { get; set; }
            public SelfTests.EScope Scope { get; set; }
            public string Relationship { get; set; }
            public string Reason { get; set; }
            public string TimeBar { get; set; }
            public PrimaryKey ScheduleKey { get; set; }
            public string ScheduleDate { get; set; }
            public string Detail { get; set; }
        }

        /// <summary>
        /// Clears the list first, so calling it again after a detail dialog replaces the rows
        /// instead of appending duplicates.
        /// </summary>
        void LoadData()
        {
            lv_Tests.Items.Clear();

			// The inner joins keep only tests that have a relationship, reason, time bar,
			// examinee, requestor, test type and a first authorization with contract and client;
			// the second authorization, schedule and payment are left joins and may come back
			// null.
			string sqlCmd =
				"SELECT employees.FirstName, employees.LastName, Examinee, FName, LName, Requestor," +
				"FK_Payment, Scope, Amount, DateTime, mytests.Status," +
				"Relationship.Name AS RelationshipName, Reason.Name AS ReasonName, TimeBar.Name AS TimeBarName, Detail," +
				"testtypes0.Name AS TestType0, testtypes0.PK_Index AS TestTypeKey0, poly_auths0.Fee_SelfPay AS Fee_SelfPay0, PolyAuthIndex," +
				"testtypes1.Name AS TestType1, testtypes1.PK_Index AS TestTypeKey1, poly_auths1.Fee_SelfPay AS Fee_SelfPay1," +
				"mytests.PK_Index, mytests.CreatedDate, Add_FName, Add_LName," +
				"clients.PK_Index AS ClientKey, clients.Name AS ClientName, FK_SchPolygraph " +
				"FROM mytests " +
				"INNER JOIN mytest_elements AS Relationship ON Relationship.PK_Index=mytests.Relationship " +
				"INNER JOIN mytest_elements AS Reason ON Reason.PK_Index=mytests.Reason " +
				"INNER JOIN mytest_elements AS TimeBar ON TimeBar.PK_Index=mytests.TimeBar " +
				"INNER JOIN employees ON mytests.Examinee=employees.PK_Index " +
				"INNER JOIN contacts ON mytests.Requestor=contacts.PK_Index " +
				"INNER JOIN mytest_types ON mytests.FK_MyTestTypes=mytest_types.PK_Index " +
                "INNER JOIN poly_auths AS poly_auths0 ON mytest_types.FK_PolyAuths0=poly_auths0.PK_Index " +
                "INNER JOIN testtypes AS testtypes0 ON poly_auths0.FK_TestTypes=testtypes0.PK_Index " +
                "INNER JOIN contracts ON poly_auths0.FK_Contracts=contracts.PK_Index " +
                "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                "LEFT JOIN poly_auths AS poly_auths1 ON mytest_types.FK_PolyAuths1=poly_auths1.PK_Index " +
                "LEFT JOIN testtypes AS testtypes1 ON poly_auths1.FK_TestTypes=testtypes1.PK_Index " +
				"LEFT JOIN sch_polygraph ON mytests.FK_SchPolygraph=sch_polygraph.PK_Index " +
				"LEFT JOIN payments ON mytests.FK_Payment=payments.PK_Index " +
				"WHERE mytests.CreatedDate>@MaxDate OR mytests.Status<@Status " +
				"ORDER BY employees.LastName, employees.FirstName, PolyAuthIndex";

            var qsel = new Query(mConnMgr, sqlCmd, "mytests", false);
			// Keeps tests created after the date two months before today, plus any older test
			// whose status value is below 90.
			qsel.AddInputParameter("@MaxDate", DateTime.Today.AddMonths(-2));
            qsel.AddInputParameter("@Status", 90);
            var table = qsel.Run();
            qsel.Close();

			// Populate the Tests list with the results received:

			foreach (DataRow row in table.Rows)
			{
				// Chooses which authorization's columns to read: 0 takes the TestType0 and
				// TestTypeKey0 columns, any other value the ones ending in 1, and the fee column
				// name is built from this number, so 1 reads Fee_SelfPay1.
				int paidxTT = (int)row["PolyAuthIndex"];

				var tInfo = new MyTestInfo();

                tInfo.Examinee = $"{row["LastName"]}, {row["FirstName"]}";
				tInfo.ExamineeKey = new PrimaryKey(row, "Examinee", PrimaryKey.EOwner.eUnknown);
                tInfo.Requestor = $"{row["LName"]}, {row["FName"]}";
                tInfo.RequestorKey = new PrimaryKey(row, "Requestor", PrimaryKey.EOwner.eUnknown);
                // Add_LName is only read when Add_FName is present, giving "First Last" or an
                // empty string.
                tInfo.AdditionalName = row.IsNull("Add_FName") ? "" : $"{row["Add_FName"]} {row["Add_LName"]}";
                tInfo.TestType = (paidxTT == 0) ? row["TestType0"] as string : row["TestType1"] as string;
				tInfo.TestTypeKey = (paidxTT == 0) ? new PrimaryKey(row, "TestTypeKey0", PrimaryKey.EOwner.eUnknown) : new PrimaryKey(row, "TestTypeKey1", PrimaryKey.EOwner.eUnknown);
                tInfo.Client = row["ClientName"] as string;
                tInfo.ClientKey = new PrimaryKey(row, "ClientKey", PrimaryKey.EOwner.eUnknown);
                tInfo.ScheduleKey = new PrimaryKey(row, "FK_SchPolygraph", PrimaryKey.EOwner.eUnknown);
                // A row with no schedule date shows an empty cell; otherwise the short date and
                // time are joined with " @ ".
                tInfo.ScheduleDate = row.IsNull("DateTime") ? "" : ((DateTime)row["DateTime"]).ToShortDateString() + " @ " + ((DateTime)row["DateTime"]).ToShortTimeString();
                // These unboxing casts need the Scope column to come back as int and Status as
                // byte; any other column type throws InvalidCastException.
                tInfo.Scope = (SelfTests.EScope)((int)row["Scope"]);
                tInfo.Status = (SelfTests.ETestStatus)((byte)row["Status"]);
                tInfo.Relationship = row["RelationshipName"] as string;
                tInfo.Reason = row["ReasonName"] as string;
                tInfo.TimeBar = row["TimeBarName"] as string;
                tInfo.Detail = row["Detail"] as string;

                // -1 leaves the row without an icon, which is what statuses outside the switch
                // get.
                int imageIndex = -1;
				switch (tInfo.Status)
				{
					case SelfTests.ETestStatus.Setup:
					case SelfTests.ETestStatus.Ready:
						imageIndex = (!row.IsNull("FK_SchPolygraph")) ? -1 : 2;	// Clock image if not scheduled
						break;
					case SelfTests.ETestStatus.Complete:
						imageIndex = 0;	// Checkmark
						break;
					case SelfTests.ETestStatus.Cancelled:
						imageIndex = 1;	// Red X
						break;
					default:
						break;
				}

                // With a fee of 150 and a paid Amount of 100 the cell reads "$100.00/$150.00" in
                // the current culture's currency format; with no payment it is just "$150.00", and
                // a missing fee shows "<undef>".
                var fmtPaid = (row.IsNull($"Fee_SelfPay{paidxTT}")) ? "<undef>" : $"{(float)row[$"Fee_SelfPay{paidxTT}"]:C}";

                if (row.IsNull("Amount"))
                {
                    // A missing payment replaces whatever status icon was chosen above with the
                    // cash image.
                    imageIndex = 3;	// Scheduled but not paid
                }
                else
                {
                    fmtPaid = $"{(decimal)row["Amount"]:C}/{fmtPaid}";
                }

                // Nine values in the same order as the nine list columns; the first is empty
                // because that column only shows the icon.
                string[] fields = { "", ((SelfTests.ETestStatus)((byte)row["Status"])).ToString(), tInfo.Examinee + " (" + tInfo.Relationship + ")", tInfo.Requestor, $"{tInfo.Scope} ({tInfo.Reason} - {tInfo.TimeBar})", tInfo.TestType, tInfo.ScheduleDate, ((DateTime)row["CreatedDate"]).ToShortDateString(), fmtPaid };

                var item = new PKListItem<MyTestInfo>(row, fields);
                item.Data = tInfo;
                item.ImageIndex = imageIndex;

                lv_Tests.Items.Add(item);
			}
		}

        private void b_ViewDetails_Click(object sender, EventArgs e)
        {
            ShowAdditionalInfo();
        }

        private void lv_Tests_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowAdditionalInfo();
        }

        /// <summary>
        /// MultiSelect is off, so at most one row is selected; with none selected nothing opens.
        /// </summary>
        private void ShowAdditionalInfo()
        {
            if (lv_Tests.SelectedItems.Count == 0)
                return;

            var item = lv_Tests.SelectedItems[0] as PKListItem<MyTestInfo>;

            var add = new AllaNor_Detail(mConnMgr, item.Key);

            // Only a result other than Cancel reloads the list.
            if (add.ShowDialog(this) == DialogResult.Cancel)
                return;

            LoadData();
        }

        private void b_DefExams_Click(object sender, EventArgs e)
        {
            var defEx = new AllaNor_DefTests(mConnMgr);

            defEx.ShowDialog(this);
        }
    }
}
