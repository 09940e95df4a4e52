/*
 * Lists an employee's top-level test series (rows whose ParentTest is null), optionally limited to
 * one test type, newest first, keeping only rows the access control allows to be listed. The list
 * is rebuilt from the database after a new-test or edit dialog closes with anything but Cancel. In
 * picker mode the Select button is shown, and Select or a double-click closes the form with OK so
 * the caller can read Selection. Other buttons open the ACL editor or the background checks window
 * for the selected series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace HQ
{
	/// <summary>
	/// Lists the test series recorded for an employee.
	/// </summary>
	public class TestList : System.Windows.Forms.Form
	{
        private ConnMgr mConnMgr;
        private PrimaryKey mEmployeeKey;
        /// <summary>
        /// Null means no test type filter is applied in LoadData.
        /// </summary>
        private PrimaryKey mRequestedTestType;

		private System.Windows.Forms.ColumnHeader ch_Date;
		private System.Windows.Forms.ColumnHeader ch_TestType;
		private System.Windows.Forms.ColumnHeader ch_Failed;
		private System.Windows.Forms.Button b_NewTest;
		private System.Windows.Forms.Button b_EditTest;
		private System.Windows.Forms.Button b_Close;
		private System.Windows.Forms.ListView lv_Tests;
		private System.Windows.Forms.ColumnHeader ch_Comments;
		private System.Windows.Forms.Button b_Select;
		private System.Windows.Forms.Button b_ACL;
		private System.Windows.Forms.ColumnHeader ch_Users;
		private System.Windows.Forms.Button b_Backgrounds;
		private System.ComponentModel.Container components;

		public TestList(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
			{
			InitializeComponent();
            mConnMgr       = inConnMgr;
            mEmployeeKey   = inEmployeeKey;
            mRequestedTestType = null;
			LoadData();
			}

        /// <summary>
        /// With inUseSelectButton the form acts as a picker: Select is shown and Close becomes
        /// Cancel. LoadData is called last because it reads the fields set above.
        /// </summary>
        public TestList(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inTestType, bool inUseSelectButton)
            {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mEmployeeKey = inEmployeeKey;
            mRequestedTestType = inTestType;
            if (inUseSelectButton)
                {
                b_Select.Visible = true;
                b_Close.Text = "Cancel";
                }
            LoadData();
            }

        /// <summary>
        /// Returns the key of the selected item, or null when nothing is selected; MultiSelect is
        /// off, so there is at most one.
        /// </summary>
        public PrimaryKey Selection
            {
            get
                {
                if (lv_Tests.SelectedItems.Count == 0)
                    return null;
                return ((PKListItem)lv_Tests.SelectedItems[0]).Key;
                }
            }

        /// <summary>
        /// The inner join to testresults gives one row per result, and each row becomes its own
        /// list item, so a series with several results appears several times.
        /// </summary>
        protected void LoadData()
		    {
            lv_Tests.Items.Clear();
            string sql = "SELECT testseries.PK_Index, Locked, TestDate, testresults.Comments, Failed, testtypes.Name,users.FullName FROM testseries " + 
                         "INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index " +
                         "LEFT JOIN users ON testseries.PK_User=users.PK_Index " +
						 "WHERE testseries.FK_Employees=@FK_Employees AND ParentTest IS NULL";

            // The filter clause and its parameter are both added only when a test type was
            // requested, so the two checks must stay paired.
            if (mRequestedTestType != null)
                sql += " AND testresults.FK_TestTypes=@FK_TestTypes";

            // ORDER BY is appended after the optional filter because it must come last in the
            // statement.
            sql += " ORDER BY TestDate DESC";
            Query query = new Query(mConnMgr, sql, "testseries", false);
            mEmployeeKey.AddWhereParms(query, "@FK_Employees");
            if (mRequestedTestType != null)
                mRequestedTestType.AddWhereParms(query, "@FK_TestTypes");
            DataTable table = query.Run();
            query.Close();
            foreach (DataRow row in table.Rows)
                {
                string date     = row.IsNull("TestDate") ? "" : ((DateTime)row["TestDate"]).ToShortDateString();
                string testType = row.IsNull("Name"    ) ? "Unknown Test" : row["Name"] as string;
                string comments = row.IsNull("Comments") ? "" : row["Comments"] as string;
                string users    = row.IsNull("FullName") ? "" : row["FullName"] as string;
                string failed = "unknown";
                // The value is unboxed as long before the enum cast, since unboxing must match the
                // boxed type exactly. The lock state decides first: a cancelled or open series
                // shows "Cancelled" or "Open" even when Failed is set; only otherwise does Failed
                // give "Fail" or "Pass", and a null Failed leaves "unknown".
                Tests.ELockStatus locked = (Tests.ELockStatus)(long)row["Locked"];
                if (locked == Tests.ELockStatus.eCancelled)
                    failed = "Cancelled";
                else if (locked == Tests.ELockStatus.eOpen)
                    failed = "Open";
                else if (row.IsNull("Failed") == false)
                    failed = Query.ExtractBool(row, "Failed", false) ? "Fail" : "Pass";

                string[] text = new string[] { date, testType, comments, users, failed };
                PKListItem item = new PKListItem(row, text);
                // Rows without list permission are dropped, so the list can hold fewer items than
                // the query returned.
                if (AccessControl.Allow(item.Key, PrimaryKey.EOwner.eTestSeries, AccessControl.EACLPerms.eList))
                    lv_Tests.Items.Add(item);
                }
            query.Close();
		    }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
            
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TestList));
			lv_Tests = new ListView();
			ch_Date = new ColumnHeader();
			ch_TestType = new ColumnHeader();
			ch_Comments = new ColumnHeader();
			ch_Users = new ColumnHeader();
			ch_Failed = new ColumnHeader();
			b_NewTest = new Button();
			b_EditTest = new Button();
			b_Close = new Button();
			b_Select = new Button();
			b_ACL = new Button();
			b_Backgrounds = new Button();
			SuspendLayout();
			// 
			// lv_Tests
			// 
			resources.ApplyResources(lv_Tests, "lv_Tests");
			lv_Tests.Columns.AddRange(new ColumnHeader[] { ch_Date, ch_TestType, ch_Comments, ch_Users, ch_Failed });
			lv_Tests.FullRowSelect = true;
			lv_Tests.MultiSelect = false;
			lv_Tests.Name = "lv_Tests";
			lv_Tests.UseCompatibleStateImageBehavior = false;
			lv_Tests.View = View.Details;
			lv_Tests.DoubleClick += lv_Tests_DoubleClick;
			// 
			// ch_Date
			// 
			resources.ApplyResources(ch_Date, "ch_Date");
			// 
			// ch_TestType
			// 
			resources.ApplyResources(ch_TestType, "ch_TestType");
			// 
			// ch_Comments
			// 
			resources.ApplyResources(ch_Comments, "ch_Comments");
			// 
			// ch_Users
			// 
			resources.ApplyResources(ch_Users, "ch_Users");
			// 
			// ch_Failed
			// 
			resources.ApplyResources(ch_Failed, "ch_Failed");
			// 
			// b_NewTest
			// 
			resources.ApplyResources(b_NewTest, "b_NewTest");
			b_NewTest.Name = "b_NewTest";
			b_NewTest.Click += b_NewTest_Click;
			// 
			// b_EditTest
			// 
			resources.ApplyResources(b_EditTest, "b_EditTest");
			b_EditTest.Name = "b_EditTest";
			b_EditTest.Click += b_EditTest_Click;
			// 
			// b_Close
			// 
			resources.ApplyResources(b_Close, "b_Close");
			b_Close.DialogResult = DialogResult.Cancel;
			b_Close.Name = "b_Close";
			b_Close.Click += b_Close_Click;
			// 
			// b_Select
			// 
			resources.ApplyResources(b_Select, "b_Select");
			b_Select.Name = "b_Select";
			b_Select.Click += b_Select_Click;
			// 
			// b_ACL
			// 
			resources.ApplyResources(b_ACL, "b_ACL");
			b_ACL.Name = "b_ACL";
			b_ACL.Click += b_ACL_Click;
			// 
			// b_Backgrounds
			// 
			resources.ApplyResources(b_Backgrounds, "b_Backgrounds");
			b_Backgrounds.Name = "b_Backgrounds";
			b_Backgrounds.Click += b_Backgrounds_Click;
			// 
			// TestList
			// 
			AcceptButton = b_Close;
			resources.ApplyResources(this, "$this");
			CancelButton = b_Close;
			ControlBox = false;
			Controls.Add(b_Backgrounds);
			Controls.Add(b_ACL);
			Controls.Add(b_Select);
			Controls.Add(b_Close);
			Controls.Add(b_EditTest);
			Controls.Add(b_NewTest);
			Controls.Add(lv_Tests);
			Name = "TestList";
			ShowInTaskbar = false;
			ResumeLayout(false);
		}

		private void b_Close_Click(object sender, System.EventArgs e)
			{
			DialogResult = DialogResult.Cancel;
			Close();
			}

		private void b_NewTest_Click(object sender, System.EventArgs e)
			{
 			// A null dialog means there is nothing to show, so the list is left as it is.
 			EditTest dlg = EditTest.GetTestWindowForNewTest(mConnMgr, mEmployeeKey);
            if (dlg == null)
                return;
            DialogResult result = dlg.ShowDialog(this);
			if (result == DialogResult.Cancel)
				return;

            LoadData();
			}

        /// <summary>
        /// Shared by the Edit button and by double-click outside picker mode; it needs view
        /// permission on the series and reloads only when the dialog was not cancelled.
        /// </summary>
        protected void DoEdit()
            {
            if (lv_Tests.SelectedItems.Count == 0)
                return;
            PKListItem item = (PKListItem)lv_Tests.SelectedItems[0];
            if (item == null)
                return;
            if (AccessControl.Deny(item.Key, PrimaryKey.EOwner.eTestSeries, AccessControl.EACLPerms.eView))
                return;
            EditTest dlg = EditTest.GetEditTestWindowForTestSeries(mConnMgr, item.Key);
            if (dlg == null)
                return;
            DialogResult result = dlg.ShowDialog(this);
            if (result == DialogResult.Cancel)
                return;

            LoadData();
            }

		private void b_EditTest_Click(object sender, System.EventArgs e)
			{
            DoEdit();
			}

		private void lv_Tests_DoubleClick(object sender, System.EventArgs e)
            {
            // In picker mode a double-click confirms the choice instead of opening the editor.
            if (b_Select.Visible)
                {
                DialogResult = DialogResult.OK;
                Close();
                return;
                }
            DoEdit();
			}

        private void b_Select_Click(object sender, EventArgs e)
            {
            if (lv_Tests.SelectedItems.Count == 0)
                return;
            DialogResult = DialogResult.OK;
            Close();
            }

        private void b_ACL_Click(object sender, EventArgs e)
            {
			if (lv_Tests.SelectedItems.Count == 0)
				return;
			PKListItem item = (PKListItem)lv_Tests.SelectedItems[0];
			if (item == null)
				return;
			// The map covers every permission bit under the "Test Series" label; the dialog's
			// result is not used and the list is not reloaded afterwards.
			List<AccessControl.ACLMap>			ownerMap = AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, "Test Series");
			HQ.ACL.EditACLs		dlg = new HQ.ACL.EditACLs(mConnMgr, item.Key, HQ.PrimaryKey.EOwner.eTestSeries, ownerMap);
			dlg.ShowDialog(this);
            }

        private void b_Backgrounds_Click(object sender, EventArgs e)
            {
			if (lv_Tests.SelectedItems.Count == 0)
				return;
			PKListItem item = (PKListItem)lv_Tests.SelectedItems[0];
			if (item == null)
				return;
			// The main form supplies the background checks window; it is brought to the front and
			// then asked to check the selected series.
			BackgroundChecks.DoBackgroundChecks dlg = MainForm.sMainForm.ShowBackgroundChecksWindow();
			if (dlg == null)
				return;
			dlg.BringToFront();
			dlg.Check(item.Key, HQ.PrimaryKey.EOwner.eTestSeries);
            }
        }
}
