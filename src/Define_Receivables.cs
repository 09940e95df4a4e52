/*
 * Lets the user maintain the receivables table in a dialog. Rows are read once into
 * ReceivablesListViewItem objects, and edits and delete marks are kept on those items. Nothing
 * reaches the database until Save walks every item and issues one DELETE, INSERT or UPDATE per
 * changed item. Each item carries its own key, flags, chosen file and colour, so the list view is
 * the only store of pending changes and Cancel writes nothing. A static helper, independent of the
 * form, adds received rows for an employee for each receivable whose option bits overlap a
 * requested option.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace HQ
{
    public class Define_Receivables : Form
	{
        /// <summary>
        /// Bit flags stored as an integer in receivables.Options. The values are powers of two so
        /// they combine: eReportInterview | eAppManager gives 5. CreateReceivedForOption tests them
        /// with a bitwise AND.
        /// </summary>
        [Flags]
        public enum EOptions
        {
            eNoOptions = 0,
            eReportInterview = 1,
            eReportDiscipline = 2,
            eAppManager = 4,
        };
        /// <summary>
        /// Connection used by every query the form runs; it is also handed to each EditReceivable
        /// dialog.
        /// </summary>
        private ConnMgr            mConnMgr;
        private System.Windows.Forms.ListView lv_Items;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Add;
        private System.Windows.Forms.Button b_Delete;
        private System.Windows.Forms.ColumnHeader ch_Receivable;
        private System.Windows.Forms.Button b_Edit;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public Define_Receivables(ConnMgr inConnMgr)
		{
			// The controls must exist before LoadTypes adds items to lv_Items, and mConnMgr must
			// be set before LoadTypes queries with it.
			InitializeComponent();
            mConnMgr = inConnMgr;
            LoadTypes();     // add data to controlls
        }

        /// <summary>
        /// Reads every receivables row once and wraps each in a ReceivablesListViewItem. CCMessage
        /// is not selected, so loaded items start with no file. Because of that, an UPDATE leaves
        /// the stored message alone unless a new file or a clear is chosen. The list's ascending
        /// Sorting orders rows by description as they are added.
        /// </summary>
        protected void LoadTypes()
        {
            string     sql = "SELECT " + PrimaryKey.KeyFields + ",Descr,EmployeePickUp,FK_LicenseTypes,Deprecated,Options,IsDocument from receivables";
            Query      qd = new Query(mConnMgr, sql, "receivables", false);    // don't automatically submit changes made to the dataset... we will do that when the user clicks save.
            DataTable  dt = qd.Run();
            qd.Close();

            foreach (DataRow dr in dt.Rows)
            {
                ReceivablesListViewItem     item = new ReceivablesListViewItem(dr);

                lv_Items.Items.Add(item);
            }
        }
        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_Receivables));
            this.lv_Items = new System.Windows.Forms.ListView();
            this.ch_Receivable = new System.Windows.Forms.ColumnHeader();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Delete = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_Items
            // 
            resources.ApplyResources(this.lv_Items, "lv_Items");
            this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Receivable});
            this.lv_Items.FullRowSelect = true;
            this.lv_Items.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lv_Items.LabelEdit = true;
            this.lv_Items.MultiSelect = false;
            this.lv_Items.Name = "lv_Items";
            this.lv_Items.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lv_Items.UseCompatibleStateImageBehavior = false;
            this.lv_Items.View = System.Windows.Forms.View.Details;
            this.lv_Items.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lv_Items_AfterLabelEdit);
            this.lv_Items.DoubleClick += new System.EventHandler(this.lv_Items_DoubleClick);
            // 
            // ch_Receivable
            // 
            resources.ApplyResources(this.ch_Receivable, "ch_Receivable");
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.Name = "b_Cancel";
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Delete
            // 
            resources.ApplyResources(this.b_Delete, "b_Delete");
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // Define_Receivables
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.lv_Items);
            this.Name = "Define_Receivables";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Toggles the mark rather than deleting, so a second click undoes it, and the row stays
        /// visible in red until Save. A new item that is marked is skipped by Save and never
        /// inserted.
        /// </summary>
        private void b_Delete_Click(object sender, System.EventArgs e)
        {
            if (lv_Items.SelectedItems.Count == 0)
                return;

            ReceivablesListViewItem     item = lv_Items.SelectedItems[0] as ReceivablesListViewItem;

            item.Delete = !item.Delete;
        }

        /// <summary>
        /// A fresh item has no key, so New is true. It is added to the list only when the dialog is
        /// not cancelled, so a cancelled add leaves nothing behind.
        /// </summary>
        private void b_Add_Click(object sender, System.EventArgs e)
        {
            ReceivablesListViewItem     item = new ReceivablesListViewItem("");
            EditReceivable              dlg = new EditReceivable(mConnMgr, item);

            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            lv_Items.Items.Add(item);
        }

        /// <summary>
        /// Hands the selected item object itself to EditReceivable and adds or removes no rows;
        /// with no selection it does nothing. Used by both the Edit button and double-click.
        /// </summary>
        protected void DoEdit()
        {
            if (lv_Items.SelectedItems.Count == 0)
                return;

            ReceivablesListViewItem     item = lv_Items.SelectedItems[0] as ReceivablesListViewItem;
            EditReceivable              dlg = new EditReceivable(mConnMgr, item);

            dlg.ShowDialog(this);
        }

        private void b_Edit_Click(object sender, System.EventArgs e)
        {
            DoEdit();
        }

        /// <summary>
        /// Applies pending changes item by item in list order. Delete is tested before New and
        /// Update, so a marked item is removed, or dropped if never saved, whatever else changed on
        /// it. The first exception stops the loop: statements already run stay in the database, the
        /// form stays open, and the message warns that later items were not saved.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            try
            {
                foreach (ReceivablesListViewItem item in lv_Items.Items)
                {
                    if (item.Delete)
                    {
                        if (!item.New)
                        {
                            string      sql = "DELETE FROM receivables WHERE " + PrimaryKey.WhereClause;
                            NonQuery    cmd = new NonQuery(mConnMgr, sql);

                            item.Key.AddWhereParms(cmd);
                            cmd.Run();
                            cmd.Close();
                        }
                    }
                    else if (item.New)
                    {
                        // A new row gets CCMessage as either the whole chosen file's bytes or
                        // null.
                        string      sql = "INSERT receivables SET Descr=@Descr,EmployeePickUp=@EmployeePickUp,CCMessage=@CCMessage,FK_LicenseTypes=@FK_LicenseTypes, Options=@Options,IsDocument=@IsDocument, Deprecated=@Deprecated, " + PrimaryKey.SetMod;
                        NonQuery    cmd = new NonQuery(mConnMgr, sql);

                        cmd.AddInputParameter("@Descr", item.Descr);
                        cmd.AddInputParameter("@Deprecated", item.Deprecated);
                        cmd.AddInputParameter("@EmployeePickUp", item.PickUp);
                        cmd.AddInputParameter("@FK_LicenseTypes", item.LicenseKey);
                        cmd.AddInputParameter("@Options", (int)(item.Options));
                        cmd.AddInputParameter("@IsDocument", item.IsDocument);
                        if (item.File == null)
                            cmd.AddInputParameter("@CCMessage", null);
                        else
                        {
                            FileInfo            f = item.File;
                            // The file is read from disk only now, at save time, so it must still
                            // exist when Save is clicked.
                            System.IO.BinaryReader  r = new System.IO.BinaryReader(f.Open(System.IO.FileMode.Open));
                            byte[]                  b = r.ReadBytes((int)(f.Length));

                            r.Close();
                            cmd.AddInputParameter("@CCMessage", b);
                        }
                        cmd.Run();
                        cmd.Close();
                    }
                    else if (item.Update)
                    {
                        string      sql = "UPDATE receivables SET Descr=@Descr,EmployeePickUp=@EmployeePickUp, IsDocument=@IsDocument,FK_LicenseTypes=@FK_LicenseTypes,Options=@Options,Deprecated=@Deprecated,";
                    
                        // CCMessage is in the SET list only when the user chose a file or cleared
                        // it; otherwise the stored message is left unchanged. The same test below
                        // decides whether the parameter is added, so the two conditions must stay
                        // in step.
                        if (item.ClearFile || (item.File != null))
                            sql += "CCMessage=@CCMessage,";
                        sql += PrimaryKey.SetMod + " WHERE " + PrimaryKey.WhereClause;

                        NonQuery    cmd = new NonQuery(mConnMgr, sql);

                        item.Key.AddWhereParms(cmd);
                        cmd.AddInputParameter("@Descr", item.Descr);
                        cmd.AddInputParameter("@Deprecated", item.Deprecated);
                        cmd.AddInputParameter("@EmployeePickUp", item.PickUp);
                        cmd.AddInputParameter("@FK_LicenseTypes", item.LicenseKey);
                        cmd.AddInputParameter("@Options", (int)(item.Options));
                        cmd.AddInputParameter("@IsDocument", item.IsDocument);
                        if (item.ClearFile || (item.File != null))
                        {
                            // ClearFile takes precedence over a file. ClearFile can be assigned
                            // true while File is non-null, and then the column is set to null.
                            if (item.ClearFile)
                                cmd.AddInputParameter("@CCMessage", null);
                            else
                            {
                                FileInfo            f = item.File;
                                System.IO.BinaryReader  r = new System.IO.BinaryReader(f.Open(System.IO.FileMode.Open));
                                byte[]                  b = r.ReadBytes((int)(f.Length));

                                r.Close();
                                cmd.AddInputParameter("@CCMessage", b);
                            }
                        }
                        cmd.Run();
                        cmd.Close();
                    }
                }
                // Reached only when every statement succeeded; closes the dialog with OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception x)
            {
                MessageBox.Show(this, "An error occurred while saving the receivables.  Some changes may not have been saved.\n\n" + x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void lv_Items_DoubleClick(object sender, System.EventArgs e)
        {
            DoEdit();
        }

        /// <summary>
        /// Label is null when the in-place edit is cancelled. Otherwise the new text goes through
        /// Descr, which marks the item for UPDATE.
        /// </summary>
        private void lv_Items_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
        {
            if (e.Label != null)
                (lv_Items.Items[e.Item] as ReceivablesListViewItem).Descr = e.Label;
        }
        /// <summary>
        /// Inserts one received row for the given employee per receivable whose Options share at
        /// least one bit with inOption. For example, with inOption eReportDiscipline (2), a
        /// receivable with Options 6 matches because 6 &amp; 2 = 2, while one with Options 5 does
        /// not because 5 &amp; 2 = 0. eNoOptions returns before any query, since 0 can match
        /// nothing.
        /// </summary>
        public static void CreateReceivedForOption(ConnMgr inConnMgr, EOptions inOption, PrimaryKey inEmployeeKey, DateTime inDate, DateTime? inExpiration, bool inAcceptable, bool inUseTime, string inComment)
        {
            if (inOption == EOptions.eNoOptions)
                return;

            // Every receivable with any option set is fetched and then filtered in code. The
            // Options column must hold a 64-bit integer for the unboxing cast below to succeed.
            string      sql = "SELECT PK_Index, Options FROM receivables WHERE Options IS NOT NULL AND Options<>0";
            Query       qr = new Query(inConnMgr, sql, "receivables", false);

            qr.AddInputParameter("@Options", (int)inOption);

            DataTable   dt = qr.Run();

            qr.Close();
            foreach (DataRow row in dt.Rows)
            {
                if ((((Int64)(row["Options"]) & (Int64)(inOption)) != 0))
                {
                    PrimaryKey  pk = new PrimaryKey(row);

                    sql = "INSERT received SET FK_Receivables=@FK_Receivables, FK_Employees=@FK_Employees,`Date`=@Date, Acceptable=@Acceptable, Exp=@Exp, ExpTime=@ExpTime, Comment=@Comment";
                    NonQuery    cmd = new NonQuery(inConnMgr, sql);

                    cmd.AddInputParameter("@FK_Receivables", pk);
                    cmd.AddInputParameter("@FK_Employees", inEmployeeKey);
                    cmd.AddInputParameter("@Date", inDate);
                    cmd.AddInputParameter("@Acceptable", inAcceptable);
                    cmd.AddInputParameter("@Comment", inComment);
                    // Exp holds the full date-time, or null when there is no expiration.
                    if (inExpiration == null)
                        cmd.AddInputParameter("@Exp", null);
                    else
                        cmd.AddInputParameter("@Exp", inExpiration.Value);
                    // ExpTime gets the expiration's time of day only when inUseTime is set and an
                    // expiration exists; otherwise it is null.
                    if (inUseTime && inExpiration != null)
                        cmd.AddInputParameter("@ExpTime", inExpiration.Value.TimeOfDay);
                    else
                        cmd.AddInputParameter("@ExpTime", null);
                    cmd.Run();
                    cmd.Close();
                }
            }
        }
    }

    /// <summary>
    /// List row for one receivable that also carries the pending edit state Save reads. Colour
    /// shows state: black saved, orange deprecated, blue new, dark blue renamed, red marked for
    /// delete.
    /// </summary>
    public class ReceivablesListViewItem : ListViewItem
    {
        private PrimaryKey      mKey;
        private PrimaryKey      mLicenseKey;
        private bool            mClearFile = false;
        private FileInfo        mFile = null;
        private bool            mPickUp;
        private bool            mIsDocument;
        private bool            mDeprecated = false;
        private Define_Receivables.EOptions    mOptions;
        private bool   mDelete = false;
        private bool   mUpdate = false;

        /// <summary>
        /// Row columns are unboxed directly, so EmployeePickUp must be a byte. A null
        /// FK_LicenseTypes leaves LicenseKey null, and a null Options leaves eNoOptions.
        /// </summary>
        public ReceivablesListViewItem(DataRow inRow) : base(inRow["Descr"] as string)
        {
            mKey = new PrimaryKey(inRow);
            if (!inRow.IsNull("FK_LicenseTypes"))
                mLicenseKey = new PrimaryKey(inRow, "FK_LicenseTypes");
            mPickUp = (byte)inRow["EmployeePickUp"] != 0;
            mIsDocument = Query.ExtractBool(inRow, "IsDocument",false);
            Deprecated = Query.ExtractBool(inRow, "Deprecated", false);
            if (!inRow.IsNull("Options"))
                mOptions = (Define_Receivables.EOptions)((Int64)(inRow["Options"]));
            if (Deprecated)
                ForeColor = Color.Orange;
            else
                ForeColor = Color.Black;
        }

        /// <summary>
        /// Unsaved item: the null key makes New true, and PickUp defaults to true.
        /// </summary>
        public ReceivablesListViewItem(string inDescr) : base(inDescr)
        {
            mKey = null;
            mPickUp = true;
            mDeprecated = false;
            ForeColor = Color.Blue;
        }

        public PrimaryKey Key
        {
            get { return mKey; }
        }

        public PrimaryKey LicenseKey
        {
            get { return mLicenseKey; }
            set { mLicenseKey = value; }
        }

        /// <summary>
        /// Setting the text marks the item for UPDATE. For a new item the mark has no effect
        /// because Save checks New first.
        /// </summary>
        public string Descr
        {
            get {return Text;}
            set {Text = value; mUpdate = true; ForeColor = Color.DarkBlue;}
        }

        public FileInfo File
        {
            get { return mFile; }
            // Setting a file clears ClearFile and setting null sets it, so the two stay exclusive
            // unless ClearFile is assigned directly.
            set { mFile = value; mClearFile = (mFile == null); }
        }
        public bool ClearFile
        {
            get { return mClearFile; }
            set { mClearFile = value; }
        }

        public bool PickUp
        {
            get { return mPickUp; }
            set { mPickUp = value; }
        }

        public bool IsDocument
        {
            get { return mIsDocument; }
            set { mIsDocument = value; }
        }

        public bool Deprecated
        {
            get { return mDeprecated; }
            set { mDeprecated = value; }
        }


        public Define_Receivables.EOptions Options
        {
            get { return mOptions; }
            set { mOptions = value; }
        }

        /// <summary>
        /// An item is new exactly when it has no key, which only the string constructor produces.
        /// </summary>
        public bool New
        {
            get { return mKey == null; }
        }

        public bool Update
        {
            get { return mUpdate; }
            set { mUpdate = value; }
        }

        public bool Delete
        {
            get { return mDelete; }
            // Unmarking always sets black, whatever colour the item had before. Invalidate
            // requires the item to belong to a ListView.
            set { mDelete = value; ForeColor = mDelete ? Color.Red : Color.Black; ListView.Invalidate(); }
        }
    };
}
