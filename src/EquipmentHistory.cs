/*
 * Shows the history of one equipment record in a read-only list, with an optional text filter. The
 * constructor stores the connection manager and key and then calls LoadData. The Search and Clear
 * buttons call LoadData again to rebuild the list. LoadData runs two queries. The first gets the
 * eq_history rows for the key, joined to user, employee, client, contract and site names and
 * ordered by Date. The second gets the equipment description for the window title. Each history
 * row that passes the filter becomes one ListViewItem, with subitems in the same order as the
 * columns added in InitializeComponent.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Devart.Data.MySql;


namespace HQ
{
	public class EquipmentHistory : System.Windows.Forms.Form
    {
        #region Variables
        private System.Windows.Forms.ListView lv_Items;
        private System.Windows.Forms.ColumnHeader ch_Action;
        private System.Windows.Forms.ColumnHeader ch_User;
        private System.Windows.Forms.ColumnHeader ch_Date;
        private System.Windows.Forms.ColumnHeader ch_Quantity;
        private System.Windows.Forms.ColumnHeader ch_Comments;
        private System.Windows.Forms.ColumnHeader ch_Owner;

        private PrimaryKey mKey;
        private ConnMgr mConnMgr;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_Search;
        private System.Windows.Forms.Button b_Search;
        private System.Windows.Forms.Button b_Clear;
        private System.ComponentModel.Container components = null;
        #endregion

        public EquipmentHistory(ConnMgr inConnMgr, PrimaryKey inKey)
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            // load member key
            //
            mKey = inKey;
            mConnMgr = inConnMgr;

            //
            // load the history
            //
            LoadData();
		}

        #region Load
        protected void LoadData()
        {
            // LoadData runs again on every search and clear, so the old rows must go first or they
            // would be listed twice.
            lv_Items.Items.Clear();

            // LEFT JOINs keep history rows whose foreign keys are null; the joined name columns
            // are then DBNull for those rows.
            string sql = "SELECT eq_history.*, users.FullName,employees.FirstName, employees.LastName, clients.Name AS Client,contracts.Name AS Contract, sites.Name AS Site FROM eq_history LEFT JOIN users ON eq_history.FK_Users=users.PK_Index LEFT JOIN employees ON eq_history.FK_Employees=employees.PK_Index LEFT JOIN clients ON eq_history.FK_Clients=clients.PK_Index LEFT JOIN contracts ON eq_history.FK_Contracts=contracts.PK_Index LEFT JOIN sites ON eq_history.FK_Sites=sites.PK_Index WHERE FK_Equipment=@FK_Equipment ORDER BY Date";
		    Query query = new Query(mConnMgr, sql, "eq_history", false);

		    query.AddInputParameter(
                "@FK_Equipment",
                mKey.Index);

		    DataTable dataTable = query.Run();
		    query.Close();

            //
            // get the equipment
            //
            sql = "SELECT Descr FROM Equipment WHERE " + PrimaryKey.WhereClause;
            query = new Query(mConnMgr, sql, "equipment", false);
            mKey.AddWhereParms(query);
            DataTable dt = query.Run();
            query.Close();
            // The key is expected to match one equipment row; if the result is empty, Rows[0]
            // throws.
            DataRow dr = dt.Rows[0];

            //
            // show the title
            //
            this.Text = "History - " + dr["Descr"]?.ToString();

            //
            // if we're searchin...
            //
            bool listAll = (t_Search.Text.Length > 0);
            // Filtering is on only when the search box holds text. The text is lowercased once
            // here so that each comparison below ignores case.
            string search = listAll ? t_Search.Text.ToLower() : null;
            
            //
            // load the history
            //
            foreach (DataRow row in dataTable.Rows)
		    {
                //
                // get the owner
                //
                string owner = "";
                // The owner comes from the first foreign key that is set, checked in the order
                // employee, client, contract, site. For example, a row with both FK_Employees and
                // FK_Sites set shows "LastName, FirstName". With none set, the owner stays empty.
                if (!row.IsNull("FK_Employees"))
                    owner = String.Format("{0}, {1}", row["LastName"], row["FirstName"]);
                else if (!row.IsNull("FK_Clients"))
                    owner = row["Client"] as string;
                else if (!row.IsNull("FK_Contracts"))
                    owner = row["Contract"] as string;
                else if (!row.IsNull("FK_Sites"))
                    owner = row["Site"] as string;

                //
                // get the comment
                //
                string comment = (row.IsNull("Comments")) ? "" : row["Comments"] as string;

                //
                // get the name
                //
                string name = row["FullName"] as string;

                //
                // skip this one if we're searching...
                //
                if (listAll)
                {
                    // A row matches if the search text appears in its comment, owner or user name,
                    // checked in that order and stopping at the first hit. For example, "rad"
                    // matches the comment "Radio swapped".
                    bool found = comment.ToLower().Contains(search);
                    if (!found )
                        found = owner.ToLower().Contains(search);
                    if (!found)
                        found = name.ToLower().Contains(search);

                    // Rows that fail all three checks are left out; with an empty search box,
                    // every row is listed.
                    if (!found)
                        continue;
                }

                //
                // create the list item
                //
                ListViewItem item = new ListViewItem(new string[] 
                {
				    ((DateTime)row["Date"]).ToShortDateString(),
                    Equipment.Event((Equipment.EEvents)(int)row["Event"]),
				    ((int)row["Quantity"]).ToString(),
                    owner,
                    name,
                    comment
			    });

                //
                // add the row to the list
                //
                lv_Items.Items.Add(item);
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer components container before the base form cleans up.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EquipmentHistory));
			this.lv_Items = new System.Windows.Forms.ListView();
			this.ch_Date = new System.Windows.Forms.ColumnHeader();
			this.ch_Action = new System.Windows.Forms.ColumnHeader();
			this.ch_Quantity = new System.Windows.Forms.ColumnHeader();
			this.ch_Owner = new System.Windows.Forms.ColumnHeader();
			this.ch_User = new System.Windows.Forms.ColumnHeader();
			this.ch_Comments = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.t_Search = new System.Windows.Forms.TextBox();
			this.b_Search = new System.Windows.Forms.Button();
			this.b_Clear = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items, "lv_Items");
			this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Date,
            this.ch_Action,
            this.ch_Quantity,
            this.ch_Owner,
            this.ch_User,
            this.ch_Comments});
			this.lv_Items.FullRowSelect = true;
			this.lv_Items.Name = "lv_Items";
			this.lv_Items.UseCompatibleStateImageBehavior = false;
			this.lv_Items.View = System.Windows.Forms.View.Details;
			// 
			// ch_Date
			// 
			resources.ApplyResources(this.ch_Date, "ch_Date");
			// 
			// ch_Action
			// 
			resources.ApplyResources(this.ch_Action, "ch_Action");
			// 
			// ch_Quantity
			// 
			resources.ApplyResources(this.ch_Quantity, "ch_Quantity");
			// 
			// ch_Owner
			// 
			resources.ApplyResources(this.ch_Owner, "ch_Owner");
			// 
			// ch_User
			// 
			resources.ApplyResources(this.ch_User, "ch_User");
			// 
			// ch_Comments
			// 
			resources.ApplyResources(this.ch_Comments, "ch_Comments");
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_Search
			// 
			resources.ApplyResources(this.t_Search, "t_Search");
			this.t_Search.Name = "t_Search";
			// 
			// b_Search
			// 
			resources.ApplyResources(this.b_Search, "b_Search");
			this.b_Search.Name = "b_Search";
			this.b_Search.UseVisualStyleBackColor = true;
			this.b_Search.Click += new System.EventHandler(this.b_Search_Click);
			// 
			// b_Clear
			// 
			resources.ApplyResources(this.b_Clear, "b_Clear");
			this.b_Clear.Name = "b_Clear";
			this.b_Clear.UseVisualStyleBackColor = true;
			this.b_Clear.Click += new System.EventHandler(this.b_Clear_Click);
			// 
			// EquipmentHistory
			// 
			this.AcceptButton = this.b_Search;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.b_Clear);
			this.Controls.Add(this.b_Search);
			this.Controls.Add(this.t_Search);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lv_Items);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EquipmentHistory";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// b_Search is the form's AcceptButton, so pressing Enter in the search box also reloads
        /// with the current text.
        /// </summary>
        private void b_Search_Click(object sender, EventArgs e)
        {
            LoadData();
        }

        private void b_Clear_Click(object sender, EventArgs e)
        {
            // Emptying the box before reloading turns filtering off, so every history row comes
            // back.
            t_Search.Text = "";
            LoadData();
        }
    }
}
