/*
 * Lists charges whose order date falls in a chosen range, optionally narrowed to one division and
 * with voided charges hidden or shown, and lets the user add, edit, void, print and export them.
 * The constructor sets the range to the current month and picks the starting division. LoadData
 * rebuilds the list from the database and is rerun after every change to the range, the division,
 * the void toggle or a successful add or edit. mStartDate, mEndDate and mDivision are the shared
 * filter state that LoadData, the report and the date dialog all read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using HQ.App;

namespace HQ
{
    public class EditCharges : Form
    {
        private ConnMgr mConnMgr;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tb_Delete;
        private System.Windows.Forms.ListView lv_Charges;
        private System.Windows.Forms.ColumnHeader ch_Client;
        private System.Windows.Forms.ColumnHeader ch_Reason;
        private System.Windows.Forms.ColumnHeader ch_Paid;
        private System.Windows.Forms.ColumnHeader ch_ChargeType;
        private System.Windows.Forms.ToolStripButton tb_EditCharge;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tb_SetDate;
        private System.Windows.Forms.ToolStripLabel l_CurDate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripComboBox cb_Division;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tb_PrintReport;
        private System.Windows.Forms.ColumnHeader ch_Date;
        private System.Windows.Forms.ColumnHeader ch_Comments;
        private ToolStripButton b_AddCharge;
        private ToolStripButton b_ShowVoids;
        /// <summary>
        /// Inclusive range compared against OrderDate in LoadData, also passed to the charge report
        /// and shown in l_CurDate.
        /// </summary>
        private DateTime mStartDate;
        private DateTime mEndDate;
        /// <summary>
        /// Null means no division filter; otherwise LoadData keeps only charges whose client or
        /// employee belongs to this division.
        /// </summary>
        private PrimaryKey mDivision;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem mi_ExportAll;
        private ToolStripMenuItem mi_ExportSelected;
        private SaveFileDialog dlg_Export;
        public EditCharges(ConnMgr inConnMgr)
        {
            InitializeComponent();

            // Column 3 (date) gets a DateSorter and column 0 (client) a StringSorter; the indexes
            // follow the sub-item order built in LoadData.
            MultiSorter ms = new MultiSorter(lv_Charges,
                3, new DateSorter(new[] { 3 }),
                0, new StringSorter(true));
            mConnMgr = inConnMgr;
            DateTime today = DateTime.Today;
            // Starts on the current month: on 15 March this gives 1 March, and adding a month then
            // subtracting a day gives 31 March as the end.
            mStartDate = new DateTime(today.Year, today.Month, 1);
            mEndDate = mStartDate.AddMonths(1).AddDays(-1);
            UpdateDate();
            App.Division.LoadDivisions(mConnMgr, cb_Division, true, out mDivision);
            // cb_Division's SelectedIndexChanged is wired to cb_Division_Click, so a change of
            // index here sets mDivision and runs the first LoadData.
            if (mDivision == null)
            {
                cb_Division.SelectedIndex = 0;
            }
            else
            {
                int index = 0;
                // Walks the items to find the one whose key equals mDivision, then stops the
                // constructor once it is selected.
                foreach (PKListItem item in cb_Division.Items)
                {
                    if (item.Key == mDivision)
                    {
                        cb_Division.SelectedIndex = index;
                        return;
                    }
                    ++index;
                }
            }
        }

        private void cb_Division_Click(object sender, EventArgs e)
        {
            // A null selection clears the division filter.
            mDivision = (cb_Division.SelectedItem == null) ? null : ((PKListItem)cb_Division.SelectedItem).Key;
            LoadData();
        }

        protected void UpdateDate()
            => l_CurDate.Text = $"{mStartDate:d}-{mEndDate:d}";

        protected void LoadData()
        {
            // The list is rebuilt from scratch, so any earlier selection is lost on each reload.
            lv_Charges.Items.Clear();
            string sql = "SELECT " +
                "charges.Pk_Index," +
                "charges.Comments," +
                "charges.Comments2," +
                "charges.ChargeType," +
                "charges.OrderDate," +
                "charges.Paid," +
                "clients.PK_Index AS ClientKey," +
                "clients.Name," +
                "clients.BillingID," +
                "charges.Voided," +
                "employees.FirstName," +
                "employees.LastName, " +
                "payments.IsCopay " +
                "FROM charges " +
                "LEFT JOIN clients ON charges.FK_Clients=clients.PK_Index " +
                "LEFT JOIN employees ON charges.FK_Employees=employees.PK_Index " +
                "LEFT JOIN payments ON payments.FK_Charges=charges.PK_Index " +
                "WHERE OrderDate>=@StartDate AND OrderDate<=@EndDate";

            // The Voided condition and its parameter are added under the same test so the SQL and
            // parameters stay in step; the same holds for @Division.
            if (!b_ShowVoids.Checked)
                sql += " AND Voided=@Voided";
            if (mDivision != null)
                sql += " AND (clients.FK_Divisions=@Division OR employees.FK_Divisions=@Division)";
            Query q = new Query(mConnMgr, sql, "charges");
            if (mDivision != null)
                q.AddInputParameter("@Division", mDivision);
            q.AddInputParameter("@StartDate", mStartDate);
            q.AddInputParameter("@EndDate", mEndDate);
            if (!b_ShowVoids.Checked)
                q.AddInputParameter("@Voided", false);
            DataTable dt = q.Run();
            q.Close();
            foreach (DataRow dr in dt.Rows)
            {
                string sClient = "<unknown>";
                string sType = "<unknown>";
                string sComments = dr["Comments"] as string;
                string sComments2 = dr["Comments2"] as string;
                bool isPaid = Query.ExtractBool(dr, "Paid");
                var isCoPay = Query.ExtractBool(dr, "IsCopay");
                // Paid and IsCopay both true gives "Copay", Paid alone gives "Yes", anything else
                // gives "No".
                string sPaid = isPaid ? isCoPay ? "Copay" : "Yes" : "No";
                DateTime dateOrdered = (DateTime)dr["OrderDate"];

                if (!dr.IsNull("ChargeType"))
                    sType = Badges.Charge((Badges.EChargeType)(long)dr["ChargeType"]);
                // The client name is preferred; failing that the employee is shown as "LastName,
                // FirstName", for example "Smith, Jo"; with neither it stays "<unknown>".
                if (!dr.IsNull("Name"))
                    sClient = dr["Name"] as string;
                else if (!dr.IsNull("LastName"))
                    sClient = dr["LastName"] as string + ", " + (dr["FirstName"] as string);
                // This order sets the columns: client, type, reason, date, paid, comments; the
                // sorter, export and report all rely on it.
                string[] sItems = { sClient, sType, sComments, dateOrdered.ToShortDateString(), sPaid, sComments2 };
                PKListItem<PrimaryKey> item = new PKListItem<PrimaryKey>(dr, sItems);
                // Data holds the client key only for client charges; employee-only rows leave it
                // null, which the report uses to collect distinct clients.
                if (!dr.IsNull("ClientKey"))
                    item.Data = new PrimaryKey(dr, "ClientKey");
                lv_Charges.Items.Add(item);
                // Voided rows are drawn red; they only appear when b_ShowVoids is checked, since
                // otherwise the query filters them out.
                if (Query.ExtractBool(dr, "Voided"))
                    item.ForeColor = System.Drawing.Color.Red;
            }
        }

        /// <summary>
        /// Voids rather than deletes: each selected charge has Voided set true and is removed from
        /// the list without a reload.
        /// </summary>
        private void tb_Delete_Click(object sender, System.EventArgs e)
        {
            if (lv_Charges.SelectedItems.Count == 0)
                return;
            if (lv_Charges.SelectedItems.Count == 1)
            {
                // Button2 makes "No" the default, so pressing Enter cancels the void.
                if (MessageBox.Show(this, "Are you sure you want to void this charge?", "Void Charge?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
                    return;
                }
            } else
            {
                if (MessageBox.Show(this, "Are you sure you want to void these charges?", "Void Charges?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
                    return;
                }
            }
            string sql = "UPDATE charges SET Voided=@Voided WHERE " + PrimaryKey.WhereClause;
            NonQuery q = new NonQuery(mConnMgr);
            foreach (PKListItem item in lv_Charges.SelectedItems)
            {
                // One NonQuery is reused; Reset clears the previous charge's parameters before the
                // next key is bound.
                q.Reset(sql);
                item.Key.AddWhereParms(q);
                q.AddInputParameter("@Voided", true);
                q.Run();
                lv_Charges.Items.Remove(item);
            }
            q.Close();
        }

        private void tb_PrintReport_Click(object sender, EventArgs e)
        {
            Badges.SChargeReportOptions options =
                new Badges.SChargeReportOptions()
                {
                    mStartDate = mStartDate,
                    mEndDate = mEndDate
                };
            // With no selection the report covers the whole date range; with a selection it is
            // limited to those charges and their distinct clients.
            if (lv_Charges.SelectedItems.Count > 0)
            {
                options.mChargeEntries = new List<PrimaryKey>();
                options.mEntities = new List<PrimaryKey>();
                options.mEntityType = PrimaryKey.EOwner.eClient;
                foreach (PKListItem<PrimaryKey> item in lv_Charges.SelectedItems)
                {
                    options.mChargeEntries.Add(item.Key);
                    // Contains keeps each client once even when several selected charges share it.
                    if (item.Data != null && !options.mEntities.Contains(item.Data))
                        options.mEntities.Add(item.Data);
                }
            }
            Badges.PrintChargeReport(mConnMgr, options, null, null);
        }

        private void tb_SetDate_Click(object sender, EventArgs e)
        {
            GetTwoDates gtd = new GetTwoDates("Select the start and end dates you wish to view:",
                "Start Date", mStartDate, "End Date", mEndDate);
            // Cancel leaves the range, label and list unchanged.
            if (gtd.ShowDialog(this) == DialogResult.Cancel)
                return;
            mStartDate = gtd.Date1;
            mEndDate = gtd.Date2;
            UpdateDate();
            LoadData();
        }

        private void tb_EditCharge_Click(object sender, EventArgs e)
        {
            if (lv_Charges.SelectedItems.Count == 0)
                return;
            // Only the first selected charge is edited even when several are selected.
            PKListItem<PrimaryKey> sel = (PKListItem<PrimaryKey>) lv_Charges.SelectedItems[0];
            EditCharge ec = new EditCharge(mConnMgr, sel.Key, null);
            if (ec.ShowDialog(this) == DialogResult.OK)
                LoadData();
        }

        private void b_AddCharge_Click(object sender, EventArgs e)
        {
            Accounting.NewCharge nc = new Accounting.NewCharge(mConnMgr);
            if (nc.ShowDialog(this) == DialogResult.OK)
                LoadData();
        }

        private void lv_Charges_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Charges.SelectedItems.Count == 0)
                return;
            PKListItem<PrimaryKey> sel = (PKListItem<PrimaryKey>)lv_Charges.SelectedItems[0];
            EditCharge ec = new EditCharge(mConnMgr, sel.Key, null);
            if (ec.ShowDialog(this) == DialogResult.OK)
                LoadData();
        }

        /// <summary>
        /// CheckOnClick flips Checked before Click fires, so LoadData already sees the new toggle
        /// state.
        /// </summary>
        private void b_ShowVoids_Click(object sender, EventArgs e)
            => LoadData();

        private void mi_ExportAll_Click(object sender, EventArgs e)
        {
            List<PKListItem> items = new List<PKListItem>(lv_Charges.Items.Count);
            foreach (PKListItem item in lv_Charges.Items)
            {
                items.Add(item);
            }
            DoExport(items);
        }

        private void mi_ExportSelected_Click(object sender, EventArgs e)
        {
            List<PKListItem> items = new List<PKListItem>(lv_Charges.SelectedItems.Count);
            foreach (PKListItem item in lv_Charges.SelectedItems)
            {
                items.Add(item);
            }
            DoExport(items);
        }

        /// <summary>
        /// Writes a header row and then the six displayed column texts of each item as CSV, so the
        /// file matches what the list shows, including "&lt;unknown&gt;" and red voided rows.
        /// </summary>
        private void DoExport(List<PKListItem> inItems)
        {
            // An empty list gets a message and no file dialog.
            if (inItems.Count == 0) {
                MessageBox.Show(this, "No records available to export", "Error");
                return;
            }
            if (dlg_Export.ShowDialog(this) == DialogResult.Cancel)
                return;
            StreamWriter writer = new StreamWriter(dlg_Export.OpenFile());
            Utilities.WriteCSVField(writer, "Client/Employee", false);
            Utilities.WriteCSVField(writer, "Charge Type", false);
            Utilities.WriteCSVField(writer, "Reason", false);
            Utilities.WriteCSVField(writer, "Date", false);
            Utilities.WriteCSVField(writer, "Paid", false);
            // The last argument is true only for the final column of each row.
            Utilities.WriteCSVField(writer, "Comments", true);
            foreach (PKListItem item in inItems)
            {
                Utilities.WriteCSVField(writer, item.SubItems[0].Text, false);
                Utilities.WriteCSVField(writer, item.SubItems[1].Text, false);
                Utilities.WriteCSVField(writer, item.SubItems[2].Text, false);
                Utilities.WriteCSVField(writer, item.SubItems[3].Text, false);
                Utilities.WriteCSVField(writer, item.SubItems[4].Text, false);
                Utilities.WriteCSVField(writer, item.SubItems[5].Text, true);
            }
            // Closing the writer flushes it and closes the stream from OpenFile.
            writer.Close();
            MessageBox.Show(this, "Exported " + inItems.Count.ToString() + " records.", "Charges Exported");
        }

        #region Designer

        /// <summary>
        /// Releases the designer components container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires the handlers: SelectedIndexChanged on cb_Division, Click on
        /// the buttons and menu items, DoubleClick on the list, and CheckOnClick on b_ShowVoids.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCharges));
            toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            lv_Charges = new System.Windows.Forms.ListView();
            ch_Client = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            ch_ChargeType = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            ch_Reason = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            ch_Date = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            ch_Paid = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            ch_Comments = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            b_AddCharge = new System.Windows.Forms.ToolStripButton();
            tb_EditCharge = new System.Windows.Forms.ToolStripButton();
            tb_Delete = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            tb_SetDate = new System.Windows.Forms.ToolStripButton();
            l_CurDate = new System.Windows.Forms.ToolStripLabel();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            cb_Division = new System.Windows.Forms.ToolStripComboBox();
            b_ShowVoids = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            tb_PrintReport = new System.Windows.Forms.ToolStripButton();
            toolStripDropDownButton1 = new ToolStripDropDownButton();
            mi_ExportAll = new ToolStripMenuItem();
            mi_ExportSelected = new ToolStripMenuItem();
            dlg_Export = new SaveFileDialog();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            toolStripContainer1.ContentPanel.Controls.Add(lv_Charges);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
            // 
            // lv_Charges
            // 
            resources.ApplyResources(lv_Charges, "lv_Charges");
            lv_Charges.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            ch_Client,
            ch_ChargeType,
            ch_Reason,
            ch_Date,
            ch_Paid,
            ch_Comments});
            lv_Charges.FullRowSelect = true;
            lv_Charges.GridLines = true;
            lv_Charges.Name = "lv_Charges";
            lv_Charges.UseCompatibleStateImageBehavior = false;
            lv_Charges.View = System.Windows.Forms.View.Details;
            lv_Charges.DoubleClick += new System.EventHandler(lv_Charges_DoubleClick);
            // 
            // ch_Client
            // 
            resources.ApplyResources(ch_Client, "ch_Client");
            // 
            // ch_ChargeType
            // 
            resources.ApplyResources(ch_ChargeType, "ch_ChargeType");
            // 
            // ch_Reason
            // 
            resources.ApplyResources(ch_Reason, "ch_Reason");
            // 
            // ch_Date
            // 
            resources.ApplyResources(ch_Date, "ch_Date");
            // 
            // ch_Paid
            // 
            resources.ApplyResources(ch_Paid, "ch_Paid");
            // 
            // ch_Comments
            // 
            resources.ApplyResources(ch_Comments, "ch_Comments");
            // 
            // toolStrip1
            // 
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            b_AddCharge,
            tb_EditCharge,
            tb_Delete,
            toolStripSeparator1,
            tb_SetDate,
            l_CurDate,
            toolStripSeparator2,
            cb_Division,
            b_ShowVoids,
            toolStripSeparator3,
            tb_PrintReport,
            toolStripDropDownButton1});
            toolStrip1.Name = "toolStrip1";
            // 
            // b_AddCharge
            // 
            resources.ApplyResources(b_AddCharge, "b_AddCharge");
            b_AddCharge.Name = "b_AddCharge";
            b_AddCharge.Click += new System.EventHandler(b_AddCharge_Click);
            // 
            // tb_EditCharge
            // 
            resources.ApplyResources(tb_EditCharge, "tb_EditCharge");
            tb_EditCharge.Name = "tb_EditCharge";
            tb_EditCharge.Click += new System.EventHandler(tb_EditCharge_Click);
            // 
            // tb_Delete
            // 
            resources.ApplyResources(tb_Delete, "tb_Delete");
            tb_Delete.Name = "tb_Delete";
            tb_Delete.Click += new System.EventHandler(tb_Delete_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // tb_SetDate
            // 
            resources.ApplyResources(tb_SetDate, "tb_SetDate");
            tb_SetDate.Name = "tb_SetDate";
            tb_SetDate.Click += new System.EventHandler(tb_SetDate_Click);
            // 
            // l_CurDate
            // 
            resources.ApplyResources(l_CurDate, "l_CurDate");
            l_CurDate.Name = "l_CurDate";
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // cb_Division
            // 
            resources.ApplyResources(cb_Division, "cb_Division");
            cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Division.Name = "cb_Division";
            cb_Division.SelectedIndexChanged += new System.EventHandler(cb_Division_Click);
            // 
            // b_ShowVoids
            // 
            resources.ApplyResources(b_ShowVoids, "b_ShowVoids");
            b_ShowVoids.CheckOnClick = true;
            b_ShowVoids.Name = "b_ShowVoids";
            b_ShowVoids.Click += new System.EventHandler(b_ShowVoids_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // tb_PrintReport
            // 
            resources.ApplyResources(tb_PrintReport, "tb_PrintReport");
            tb_PrintReport.Name = "tb_PrintReport";
            tb_PrintReport.Click += new System.EventHandler(tb_PrintReport_Click);
            // 
            // toolStripDropDownButton1
            // 
            resources.ApplyResources(toolStripDropDownButton1, "toolStripDropDownButton1");
            toolStripDropDownButton1.DropDownItems.AddRange(new ToolStripItem[] {
            mi_ExportAll,
            mi_ExportSelected});
            toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // mi_ExportAll
            // 
            resources.ApplyResources(mi_ExportAll, "mi_ExportAll");
            mi_ExportAll.Name = "mi_ExportAll";
            mi_ExportAll.Click += new System.EventHandler(mi_ExportAll_Click);
            // 
            // mi_ExportSelected
            // 
            resources.ApplyResources(mi_ExportSelected, "mi_ExportSelected");
            mi_ExportSelected.Name = "mi_ExportSelected";
            mi_ExportSelected.Click += new System.EventHandler(mi_ExportSelected_Click);
            // 
            // dlg_Export
            // 
            dlg_Export.DefaultExt = "csv";
            dlg_Export.FileName = "Charges.csv";
            resources.ApplyResources(dlg_Export, "dlg_Export");
            // 
            // EditCharges
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(toolStripContainer1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EditCharges";
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);

        }

        #endregion
    }
}
