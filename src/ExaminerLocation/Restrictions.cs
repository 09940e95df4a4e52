
/*
 * Lists, adds, edits and deletes one user's rows in sch_restrictions. Each row ties a client, an
 * optional contract and an optional site to a start date, an optional end date and a comment.
 * LoadData fills the list view once at construction. DoAdd, DoEdit and DoDelete each write to the
 * database first and then patch the list view in place instead of reloading it. Every list item
 * carries its row key plus a tuple of client key, contract key, site key, start date and end date
 * in Data, which DoEdit uses to prefill its dialogs. Add and edit go through PickContractSite and
 * then GetTwoDates, and cancelling either dialog writes nothing.
 */
namespace HQ.ExaminerLocation
{
    public class Restrictions : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private ConnMgr mConnMgr;
        private PrimaryKey mUserKey;
        private System.Windows.Forms.ListView lv_Restrictions;
        private System.Windows.Forms.ColumnHeader ch_Date;
        private System.Windows.Forms.ColumnHeader ch_Client;
        private System.Windows.Forms.ColumnHeader ch_Contract;
        private System.Windows.Forms.ColumnHeader ch_Site;
        private System.Windows.Forms.Button b_Close;
        private System.Windows.Forms.Button b_Add;
        private System.Windows.Forms.Button b_Edit;
        private System.Windows.Forms.Button b_Delete;
        private System.Windows.Forms.ColumnHeader ch_Comments;

        public Restrictions(ConnMgr inConnMgr, PrimaryKey inUserKey)
        {
            InitializeComponent();

            // Wires sorting onto the list view, with column 0 sorted as dates and column 1 as
            // strings.
            new MultiSorter(lv_Restrictions, 0, new DateSorter(new int[1]), 1, new StringSorter(true));

            mConnMgr = inConnMgr;
            mUserKey = inUserKey;

            LoadData();
        }

        private void LoadData()
        {
            // LEFT JOINs keep restrictions whose contract, site or client has no matching row.
            // Those name columns then come back as DBNull, which ToString turns into an empty
            // cell. Rows are ordered by start date and then by the three names.
            string kQuery = "SELECT sch_restrictions.PK_Index, sch_restrictions.StartDate, sch_restrictions.EndDate, sch_restrictions.Comment," +
                "sch_restrictions.FK_Clients, sch_restrictions.FK_Contracts, sch_restrictions.FK_Sites," +
                "clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName " +
                    "FROM sch_restrictions " +
                        "LEFT JOIN clients ON sch_restrictions.FK_Clients=clients.PK_Index " +
                        "LEFT JOIN contracts ON sch_restrictions.FK_Contracts=contracts.PK_Index " +
                        "LEFT JOIN sites ON sch_restrictions.FK_Sites=sites.PK_Index " +
                            "WHERE FK_Users=@FK_Users ORDER BY StartDate, ClientName, ContractName, SiteName";

            Query restrictionsQuery = new Query(mConnMgr, kQuery, "sch_restrictions", false);
            restrictionsQuery.AddInputParameter("@FK_Users", mUserKey);
            System.Data.DataTable table = restrictionsQuery.Run();
            // The query is closed before the loop because the returned table already holds every
            // row in memory.
            restrictionsQuery.Close();

            foreach (System.Data.DataRow dr in table.Rows)
            {
                System.DateTime startDate = (System.DateTime)dr["StartDate"];
                // A null EndDate marks an open-ended restriction.
                System.DateTime? endDate = dr.IsNull("EndDate") == false ? (System.DateTime?)dr["EndDate"] : null;

                // The cell shows "start-end" in short date form joined by a hyphen, or the start
                // date alone when there is no end date.
                string date = "";
                if (endDate != null)
                {
                    date = startDate.ToShortDateString() + "-" + ((System.DateTime)endDate).ToShortDateString();
                }
                else
                {
                    date = startDate.ToShortDateString();
                }

                // The five cells follow the column order of date, client, contract, site and
                // comment. DoEdit reads the comment back from index 4.
                string[] items = { date, dr["ClientName"].ToString(),
                    dr["ContractName"].ToString(), dr["SiteName"].ToString(), dr["Comment"].ToString() };
                // Contract and site keys become null when their columns are null, and the end date
                // stays null for open-ended rows. This is the same tuple shape DoAdd and DoEdit
                // build.
                PKListItem<(PrimaryKey, PrimaryKey, PrimaryKey, System.DateTime, System.DateTime?)> item = new(dr, items)
                {
                    Data = (new PrimaryKey(dr["FK_Clients"], PrimaryKey.EOwner.eUnknown),
                        dr.IsNull("FK_Contracts") ? null : new PrimaryKey(dr["FK_Contracts"], PrimaryKey.EOwner.eUnknown),
                        dr.IsNull("FK_Sites") ? null : new PrimaryKey(dr["FK_Sites"], PrimaryKey.EOwner.eUnknown), startDate, endDate)
                };

                lv_Restrictions.Items.Add(item);
            }
        }

        private void lv_Restrictions_DoubleClick(object sender, System.EventArgs e)
        {
            // A double-click does the same thing as the Edit button.
            DoEdit();
        }

        private void b_Edit_Click(object sender, System.EventArgs e)
        {
            DoEdit();
        }

        private void b_Add_Click(object sender, System.EventArgs e)
        {
            DoAdd();
        }

        private void b_Delete_Click(object sender, System.EventArgs e)
        {
            DoDelete();
        }

        private void DoAdd()
        {
            // The client, contract and site are picked first. Cancelling here returns before the
            // date dialog opens or anything is written.
            PickContractSite pcs = new PickContractSite(mConnMgr, Contract.EContractType.ePolygraph, PrimaryKey.EOwner.eSite, false);
            if (pcs.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            // A new restriction starts with today as its start date, no end date and an empty
            // comment.
            GetTwoDates gtd = new GetTwoDates("Select the start and end dates for this restriction:", "Start Date", System.DateTime.Now,
                "End Date", null, "");
            if (gtd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            string kQuery = "INSERT INTO sch_restrictions SET FK_Users=@FK_Users, Comment=@Comment,StartDate=@StartDate, EndDate=@EndDate, " +
                    "FK_Clients=@FK_Clients, FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites";
            NonQuery insertQuery = new NonQuery(mConnMgr, kQuery);
            insertQuery.AddInputParameter("@FK_Users", mUserKey);
            insertQuery.AddInputParameter("@Comment", gtd.Comments);
            insertQuery.AddInputParameter("@StartDate", gtd.Date1);

            // When the end date is switched off, NULL is stored, which LoadData later reads back
            // as an open-ended restriction.
            if (gtd.NoDate2)
            {
                insertQuery.AddInputParameter("@EndDate", System.DBNull.Value);
            }
            else
            {
                insertQuery.AddInputParameter("@EndDate", gtd.Date2);
            }

            insertQuery.AddInputParameter("@FK_Clients", pcs.ClientKey);
            insertQuery.AddInputParameter("@FK_Contracts", pcs.ContractKey);
            insertQuery.AddInputParameter("@FK_Sites", pcs.SiteKey);
            // The key returned by Run becomes the key of the new list item, so later edits and
            // deletes can find the row.
            PrimaryKey newKey = insertQuery.Run((PrimaryKey)null);
            insertQuery.Close();

            // The new item is built from the dialog values instead of reloading the list, and it
            // is added at the end of the list.
            string[] items = { gtd.Date1.ToShortDateString() + (gtd.NoDate2 ? "" : "-" + gtd.Date2.ToShortDateString()), pcs.ClientName, pcs.ContractName,
                pcs.SiteName, gtd.Comments };
            PKListItem<(PrimaryKey, PrimaryKey, PrimaryKey, System.DateTime, System.DateTime?)> addItem = new(newKey, items)
            {
                Data = (pcs.ClientKey, pcs.ContractKey, pcs.SiteKey, gtd.Date1, gtd.NoDate2 ? null : gtd.Date2)
            };
            lv_Restrictions.Items.Add(addItem);
        }

        private void DoEdit()
        {
            // If nothing is selected, the method returns silently, unlike DoDelete, which shows a
            // warning.
            if (lv_Restrictions.SelectedItems.Count == 0 ||
                lv_Restrictions.SelectedItems[0] is not PKListItem<(PrimaryKey, PrimaryKey, PrimaryKey, System.DateTime, System.DateTime?)> item) return;

            // The picker is prefilled with the client, contract and site keys stored in the item's
            // Data.
            PickContractSite pcs = new PickContractSite(mConnMgr, item.Data.Item1, item.Data.Item2,
                item.Data.Item3, null, Contract.EContractType.ePolygraph, PrimaryKey.EOwner.eSite, false);
            if (pcs.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            // Dates come from Data, and the comment comes from the item's fifth cell.
            GetTwoDates gtd = new GetTwoDates("Select the start and end dates for this restriction:", "Start Date", item.Data.Item4,
                "End Date", item.Data.Item5, item.SubItems[4].Text);
            if (gtd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            // Every column is rewritten, including FK_Users, with values from the two dialogs.
            string kQuery = "UPDATE sch_restrictions SET FK_Users=@FK_Users, Comment=@Comment,StartDate=@StartDate, EndDate=@EndDate, " +
                    "FK_Clients=@FK_Clients, FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites WHERE PK_Index=@PK_Index";
            NonQuery updateQuery = new NonQuery(mConnMgr, kQuery);
            updateQuery.AddInputParameter("@PK_Index", item.Key);
            updateQuery.AddInputParameter("@Comment", gtd.Comments);
            updateQuery.AddInputParameter("@FK_Users", mUserKey);
            updateQuery.AddInputParameter("@StartDate", gtd.Date1);

            if (gtd.NoDate2)
            {
                updateQuery.AddInputParameter("@EndDate", System.DBNull.Value);
            }
            else
            {
                updateQuery.AddInputParameter("@EndDate", gtd.Date2);
            }

            updateQuery.AddInputParameter("@FK_Clients", pcs.ClientKey);
            updateQuery.AddInputParameter("@FK_Contracts", pcs.ContractKey);
            updateQuery.AddInputParameter("@FK_Sites", pcs.SiteKey);
            // The key returned here is used for the replacement list item.
            PrimaryKey dataKey = updateQuery.Run(item.Key);
            updateQuery.Close();

            // The item is replaced rather than changed in place. The old one is removed, and a new
            // one with fresh cells and Data is added and selected.
            lv_Restrictions.Items.Remove(item);
            string[] items = { gtd.Date1.ToShortDateString() + (gtd.NoDate2 ? "" : "-" + gtd.Date2.ToShortDateString()), pcs.ClientName, pcs.ContractName,
                pcs.SiteName, gtd.Comments };
            item = new PKListItem<(PrimaryKey, PrimaryKey, PrimaryKey, System.DateTime, System.DateTime?)>(dataKey, items)
            {
                Data = (pcs.ClientKey, pcs.ContractKey, pcs.SiteKey, gtd.Date1, gtd.NoDate2 ? null : gtd.Date2)
            };
            item.Selected = true;
            lv_Restrictions.Items.Add(item);
        }

        private void DoDelete()
        {
            if (lv_Restrictions.SelectedItems.Count == 0 ||
                lv_Restrictions.SelectedItems[0] is not PKListItem<(PrimaryKey, PrimaryKey, PrimaryKey, System.DateTime, System.DateTime?)> item)
            {
                System.Windows.Forms.MessageBox.Show("Please select a restriction to delete.", "No Selection",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            // The second button, No, is the default, so pressing Enter on this prompt does not
            // delete anything.
            if (System.Windows.Forms.MessageBox.Show("Are you sure that you want to delete this restriction?", "Delete Restriction?",
                    System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question,
                    System.Windows.Forms.MessageBoxDefaultButton.Button2) ==
                System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            string kQuery = "DELETE FROM sch_restrictions WHERE PK_Index=@PK_Index";
            NonQuery deleteQuery = new NonQuery(mConnMgr, kQuery);
            deleteQuery.AddInputParameter("@PK_Index", item.Key);
            // The database row is deleted before the list item is removed, so a failure here
            // leaves the item still listed.
            deleteQuery.Run();
            deleteQuery.Close();

            lv_Restrictions.Items.Remove(item);
        }

        private void b_Close_Click(object sender, System.EventArgs e)
        {
            // The result is always OK because every change has already been written when it was
            // made.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column order here (date, client, contract, site, comments) must match the order of
        /// the cell arrays built in LoadData, DoAdd and DoEdit.
        /// </summary>
        private void InitializeComponent()
        {
            this.lv_Restrictions = new System.Windows.Forms.ListView();
            this.ch_Date = new System.Windows.Forms.ColumnHeader();
            this.ch_Client = new System.Windows.Forms.ColumnHeader();
            this.ch_Contract = new System.Windows.Forms.ColumnHeader();
            this.ch_Site = new System.Windows.Forms.ColumnHeader();
            this.ch_Comments = new System.Windows.Forms.ColumnHeader();
            this.b_Close = new System.Windows.Forms.Button();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Delete = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_Restrictions
            // 
            this.lv_Restrictions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_Restrictions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Date,
            this.ch_Client,
            this.ch_Contract,
            this.ch_Site,
            this.ch_Comments});
            this.lv_Restrictions.FullRowSelect = true;
            this.lv_Restrictions.Location = new System.Drawing.Point(-1, 0);
            this.lv_Restrictions.Name = "lv_Restrictions";
            this.lv_Restrictions.Size = new System.Drawing.Size(764, 208);
            this.lv_Restrictions.TabIndex = 0;
            this.lv_Restrictions.UseCompatibleStateImageBehavior = false;
            this.lv_Restrictions.View = System.Windows.Forms.View.Details;
            this.lv_Restrictions.DoubleClick += new System.EventHandler(this.lv_Restrictions_DoubleClick);
            // 
            // ch_Date
            // 
            this.ch_Date.Text = "Effective Date";
            this.ch_Date.Width = 100;
            // 
            // ch_Client
            // 
            this.ch_Client.Text = "Client";
            this.ch_Client.Width = 150;
            // 
            // ch_Contract
            // 
            this.ch_Contract.Text = "Contract";
            this.ch_Contract.Width = 150;
            // 
            // ch_Site
            // 
            this.ch_Site.Text = "Site";
            this.ch_Site.Width = 150;
            // 
            // ch_Comments
            // 
            this.ch_Comments.Text = "Comments";
            this.ch_Comments.Width = 200;
            // 
            // b_Close
            // 
            this.b_Close.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.b_Close.Location = new System.Drawing.Point(676, 228);
            this.b_Close.Name = "b_Close";
            this.b_Close.Size = new System.Drawing.Size(75, 23);
            this.b_Close.TabIndex = 1;
            this.b_Close.Text = "Close";
            this.b_Close.UseVisualStyleBackColor = true;
            this.b_Close.Click += new System.EventHandler(this.b_Close_Click);
            // 
            // b_Add
            // 
            this.b_Add.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.b_Add.Location = new System.Drawing.Point(12, 228);
            this.b_Add.Name = "b_Add";
            this.b_Add.Size = new System.Drawing.Size(75, 23);
            this.b_Add.TabIndex = 2;
            this.b_Add.Text = "Add...";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Edit
            // 
            this.b_Edit.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.b_Edit.Location = new System.Drawing.Point(93, 228);
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.Size = new System.Drawing.Size(75, 23);
            this.b_Edit.TabIndex = 3;
            this.b_Edit.Text = "Edit...";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // b_Delete
            // 
            this.b_Delete.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.b_Delete.Location = new System.Drawing.Point(174, 228);
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.Size = new System.Drawing.Size(75, 23);
            this.b_Delete.TabIndex = 4;
            this.b_Delete.Text = "Delete...";
            this.b_Delete.UseVisualStyleBackColor = true;
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // Restrictions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(763, 263);
            this.ControlBox = false;
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.b_Close);
            this.Controls.Add(this.lv_Restrictions);
            this.Name = "Restrictions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Restrictions";
            this.ResumeLayout(false);
        }
    }
}
