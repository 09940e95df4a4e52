/*
 * Edits the addresstypes table through a list view of AddressesListViewItem entries whose colour
 * shows what will happen to them on Save. Rows are loaded once in the constructor. Add, Delete and
 * in-place label edits change only the in-memory items, and Save turns each item's flags into a
 * DELETE, INSERT or UPDATE. If any statement throws, an error box is shown and the dialog stays
 * open, with the earlier statements already applied.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;

namespace HQ
{
	public class Define_Addresses : System.Windows.Forms.Form
	{
        /// <summary>
        /// List item carrying a row key and pending-change flags; a null key marks a row that is
        /// not yet stored.
        /// </summary>
        protected class AddressesListViewItem : ListViewItem
        {
            private PrimaryKey      mKey;
            private bool            mDelete;
            private bool            mUpdate;

            public AddressesListViewItem(System.Data.DataRow inRow) : base(inRow["Descr"] as string)
            {
                mKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
                // Black marks a stored row. New items are blue, renamed items dark blue, and items
                // marked for delete red.
                this.ForeColor = Color.Black;
            }

            public AddressesListViewItem(string inDescr) : base(inDescr)
            {
                mKey = null;
                this.ForeColor = Color.Blue;
            }

            public PrimaryKey Key { get { return mKey; } }
            /// <summary>
            /// Renaming sets the update flag so that Save issues an UPDATE for a stored row.
            /// </summary>
            public string Descr { get { return this.Text; } set { this.Text = value; mUpdate = true; this.ForeColor = Color.DarkBlue; } }
            public bool New { get { return mKey == null; } }
            public bool Update { get { return mUpdate; } set { mUpdate = value; } }
            /// <summary>
            /// Toggling repaints the owning list so the colour change shows at once. Clearing the
            /// flag always sets black, whatever colour the item had before.
            /// </summary>
            public bool Delete { get { return mDelete; } 
                set 
                { 
                    mDelete = value; 
                    if (mDelete) 
                    { 
                        this.ForeColor = Color.Red; 
                    } 
                    else 
                    { 
                        this.ForeColor = Color.Black; 
                    } 
                    base.ListView.Invalidate(); 
                } 
            }
        }

        private ConnMgr             mConnMgr;
		private ListView			lv_Items;
        private ColumnHeader columnHeader1;
		private Button				b_Save;
		private Button				b_Cancel;
		private TextBox				tb_Descr;
		private Button				b_Add;
		private Button				b_Delete;
        private System.ComponentModel.Container components = null;

		public Define_Addresses(ConnMgr inConnMgr)
		{
            InitializeComponent();
            mConnMgr = inConnMgr;
            LoadTypes();
		}

        /// <summary>
        /// Adds every addresstypes row without clearing the list; because the list sorts ascending,
        /// items appear ordered by description.
        /// </summary>
        protected void LoadTypes()
        {
            string query = "SELECT * from addresstypes";
            Query selectQuery = new Query(mConnMgr, query, "addresstypes", false);
            DataTable results = selectQuery.Run();
            selectQuery.Close();

            foreach (DataRow r in results.Rows)
            {
                ListViewItem newItem = new AddressesListViewItem(r);
                lv_Items.Items.Add(newItem);
            }
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if( components != null )
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_Addresses));
            lv_Items = new ListView();
            columnHeader1 = new ColumnHeader();
            b_Save = new Button();
            b_Cancel = new Button();
            tb_Descr = new TextBox();
            b_Add = new Button();
            b_Delete = new Button();
            SuspendLayout();
            // 
            // lv_Items
            // 
            resources.ApplyResources(lv_Items, "lv_Items");
            lv_Items.Columns.AddRange(new ColumnHeader[]
            {
        this.columnHeader1
            });
            lv_Items.FullRowSelect = true;
            lv_Items.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lv_Items.LabelEdit = true;
            lv_Items.MultiSelect = false;
            lv_Items.Name = "lv_Items";
            lv_Items.Sorting = SortOrder.Ascending;
            lv_Items.UseCompatibleStateImageBehavior = false;
            lv_Items.View = View.Details;
            lv_Items.AfterLabelEdit += new LabelEditEventHandler(lv_Items_AfterLabelEdit);
            lv_Items.SelectedIndexChanged += new EventHandler(lv_Items_SelectedIndexChanged);
            lv_Items.DoubleClick += new EventHandler(lv_Items_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += new EventHandler(b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            // 
            // tb_Descr
            // 
            resources.ApplyResources(tb_Descr, "tb_Descr");
            tb_Descr.Name = "tb_Descr";
            // 
            // b_Add
            // 
            resources.ApplyResources(b_Add, "b_Add");
            b_Add.Name = "b_Add";
            b_Add.Click += new EventHandler(b_Add_Click);
            // 
            // b_Delete
            // 
            resources.ApplyResources(b_Delete, "b_Delete");
            b_Delete.Name = "b_Delete";
            b_Delete.Click += new EventHandler(b_Delete_Click);
            // 
            // Define_Addresses
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(b_Delete);
            Controls.Add(b_Add);
            Controls.Add(tb_Descr);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(lv_Items);
            Name = "Define_Addresses";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();

        }
		#endregion

		private void b_Delete_Click(object sender, System.EventArgs e)
		{
            // Needs a selection and a non-empty text box. Pressing again on the same item clears
            // its delete mark.
            if ((tb_Descr.Text.Length == 0) || (lv_Items.SelectedItems.Count == 0))
                return;

            AddressesListViewItem lvi = (AddressesListViewItem) lv_Items.SelectedItems[0];
            lvi.Delete = !lvi.Delete;
		}

        private void b_Update_Click(object sender, System.EventArgs e)
        {
            if ((tb_Descr.Text.Length == 0) || (lv_Items.SelectedItems.Count == 0))
                return;

            AddressesListViewItem lvi = (AddressesListViewItem)lv_Items.SelectedItems[0];
            lvi.Descr = tb_Descr.Text;
        }

        private void b_Add_Click(object sender, System.EventArgs e)
		{
            // An empty description is ignored, and duplicates are accepted.
            if (tb_Descr.Text.Length == 0)
                return;
            ListViewItem lvi = new AddressesListViewItem(tb_Descr.Text);
            lv_Items.Items.Add(lvi);
        }

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Deleted beats new, and new beats updated; a deleted item that was never stored
				// needs no statement.
				foreach (AddressesListViewItem lvi in lv_Items.Items)
				{
					if (lvi.Delete)
					{
                        if (!lvi.New)
						{
                            string deleteQuery = "DELETE FROM addresstypes WHERE " + PrimaryKey.WhereClause;
                            NonQuery deleteNQ = new NonQuery(mConnMgr, deleteQuery);
                            lvi.Key.AddWhereParms(deleteNQ);
							deleteNQ.Run();
						}
					}
                    else if (lvi.New)
                    {
                        string insertQuery = "INSERT addresstypes SET Descr=@Descr, " + PrimaryKey.SetMod;
                        NonQuery insertNQ = new NonQuery(mConnMgr, insertQuery);
                        insertNQ.AddInputParameter("@Descr", lvi.Descr);
                        insertNQ.Run();
                    }
					else if (lvi.Update)
					{
                        string updateQuery = "UPDATE addresstypes SET Descr=@Descr, " + PrimaryKey.SetMod + " WHERE " + PrimaryKey.WhereClause;
                        NonQuery updateNQ = new NonQuery(mConnMgr, updateQuery);
                        updateNQ.AddInputParameter("@Descr", lvi.Descr);
                        lvi.Key.AddWhereParms(updateNQ);
						updateNQ.Run();
					}
				}
				
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception exc)
			{
				MessageBox.Show(this, "An error occurred while saving the address types.  Some changes may not have been saved.\n\n" + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Mirrors the selected item's text into the box that Add and Delete check.
		/// </summary>
		private void lv_Items_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lv_Items.SelectedItems.Count > 0)
				tb_Descr.Text = lv_Items.SelectedItems[0].Text;
			else
				tb_Descr.Text = "";
		}

		private void lv_Items_DoubleClick(object sender, System.EventArgs e)
		{
            // Starts in-place editing of the selected item; AfterLabelEdit applies the result.
            lv_Items.SelectedItems[0].BeginEdit();
		}

        /// <summary>
        /// e.Label is null when the edit is cancelled, so only a completed edit marks the item for
        /// update.
        /// </summary>
        private void lv_Items_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
             // If label text changed, update value on AddressesListViewItem
             // but ignore if user just double clicked on list item.
             if (e.Label != null) 
             {
                  (lv_Items.Items[e.Item] as AddressesListViewItem).Descr = e.Label;
             }
        }
    }
}
