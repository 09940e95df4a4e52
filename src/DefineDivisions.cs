/*
 * Lets a user edit the divisions table in a dialog. Rows are read into a list view as SDivision
 * items, and the text boxes, check boxes and combo boxes change only those in-memory items until
 * Save is pressed. The constructor fills the time zone combo from the system zones and the auth
 * combo from non-deprecated authtypes before it loads the divisions. Selecting an item copies its
 * values into the editors, and Add and Update copy the editors back. Save then walks the items,
 * sends a soft delete, insert or update as each item's flags call for, and closes with OK.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace HQ
{
	public class DefineDivisions : Form
	{
        /// <summary>
        /// Connection used by every query in this form; it must be set before any of the loads run.
        /// </summary>
        private ConnMgr mConnMgr;
		private ListView			lv_Divisions;
        private ColumnHeader ch_Divisions;
		private Label				label1;
		private TextBox				t_Name;
		private TextBox				t_Prefix;
		private Label				label2;
		private CheckBox			c_HQ;
		private Button				b_Add;
		private Button				b_Update;
		private Button				b_Save;
		private Button				b_Cancel;
		private Label label3;
		private ComboBox cb_Timezone;
    	private CheckBox			c_Active;
		private CheckBox			c_Sub;
        private CheckBox c_AuthReq;
        private ComboBox cb_AuthReq;
        private System.ComponentModel.Container components = null;


        /// <summary>
        /// List item for one division row, holding the columns this form edits; its Text is the
        /// name, and its Key, Changed, New and Deleted members are inherited from PKListItem.
        /// </summary>
        protected class SDivision : PKListItem
        {
            private string          mPrefix;
            private bool            mHQ;
            private bool            mActive;
            private bool            mSub;
            private string          mTimeZoneID;
            private PrimaryKey      mAuthTypeKey;

            /// <summary>
            /// Active is unboxed as a short and Subcontractor as a byte, so those columns must come
            /// back as exactly those types or the cast throws InvalidCastException. A null
            /// TimeZoneID or FK_AuthTypes leaves that field null, which the editors show as no zone
            /// and no required auth.
            /// </summary>
            public SDivision(System.Data.DataRow inRow)
                : base(inRow, inRow["Name"] as string)
            {
                mPrefix = inRow["Prefix"] as string;
                mHQ = Query.ExtractBool(inRow, "CorpHQ", false);
                mActive = (short)(inRow["Active"]) != 0;
                mSub = (byte)(inRow["Subcontractor"]) != 0;
                if (!inRow.IsNull("TimeZoneID"))
                {
                    mTimeZoneID = inRow["TimeZoneID"] as string;
                }

                if (!inRow.IsNull("FK_AuthTypes"))
                {
                    mAuthTypeKey = new PrimaryKey(inRow, "FK_AuthTypes", PrimaryKey.EOwner.eUnknown);
                }
            }

            /// <summary>
            /// Builds an item that is not yet stored from the editor values; Subcontractor always
            /// starts false here.
            /// </summary>
            public SDivision(string inName, string inPrefix, bool inHQ, bool inActive, string inTimeZoneID, PrimaryKey inAuthTypeKey)
                : base(inName)
            {
                mPrefix = inPrefix;
                mHQ = inHQ;
                mActive = inActive;
                mSub = false;
                mTimeZoneID = inTimeZoneID;
                mAuthTypeKey = inAuthTypeKey;
            }


            /// <summary>
            /// Each setter marks the item Changed so Save sends an UPDATE for it, even when the new
            /// value equals the old one.
            /// </summary>
            public string           Prefix      { get { return mPrefix; } set { mPrefix = value; Changed = true; } }
            public bool             HQ          { get { return mHQ; } set { mHQ = value; Changed = true; } }
            public bool             Active      { get { return mActive; } set { mActive = value; Changed = true; } }
            public bool             Sub         { get { return mSub; } set { mSub = value; Changed = true; } }
            public string           TimeZoneID  { get { return mTimeZoneID; } set { mTimeZoneID = value; Changed = true; } }
            public PrimaryKey       AuthTypeKey { get { return mAuthTypeKey; } set { mAuthTypeKey = value; Changed = true; } }
        }

        /// <summary>
        /// InitializeComponent must run first so the combos and the list exist. mConnMgr must be
        /// set before the three loads because each load queries through it.
        /// </summary>
        public DefineDivisions(ConnMgr inConnMgr)
		{
            InitializeComponent();
            mConnMgr = inConnMgr;
            LoadTimezones();
            LoadAuths();

            LoadData();
		}

        /// <summary>
        /// Adds the TimeZoneInfo objects themselves rather than their Ids, so handlers cast
        /// SelectedItem back to TimeZoneInfo and the selection handler matches items on Id.
        /// </summary>
        private void LoadTimezones()
        {
            System.Collections.ObjectModel.ReadOnlyCollection<TimeZoneInfo> tzArray = TimeZoneInfo.GetSystemTimeZones();
            foreach (TimeZoneInfo tz in tzArray)
            {
                cb_Timezone.Items.Add(tz);
            }
        }

        /// <summary>
        /// Appends one SDivision for every row in the table, inactive divisions included, without
        /// clearing the list first.
        /// </summary>
        protected void LoadData()
        {
            string query = "SELECT * FROM divisions";
            Query selectQuery = new Query(mConnMgr, query, "divisions", false);
            DataTable results = selectQuery.Run();
            selectQuery.Close();

            foreach (DataRow r in results.Rows)
            {
                SDivision newItem = new SDivision(r);
                _ = lv_Divisions.Items.Add(newItem);
            }

        }

        /// <summary>
        /// Binds the combo to the result table so that SelectedValue yields the chosen row's
        /// PK_Index, which Add and Update wrap in a PrimaryKey.
        /// </summary>
        private void LoadAuths()
        {
            string query = "SELECT PK_Index, Descr FROM authtypes WHERE Deprecated=@Deprecated ORDER BY Descr";
            Query selectQuery = new Query(mConnMgr, query, "authtypes", false);
            selectQuery.AddInputParameter("@Deprecated", false);
            DataTable results = selectQuery.Run();
            selectQuery.Close();

            cb_AuthReq.DataSource = results;
            cb_AuthReq.DisplayMember = "Descr";
            cb_AuthReq.ValueMember = "PK_Index";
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineDivisions));
            lv_Divisions = new ListView();
            ch_Divisions = new ColumnHeader();
            label1 = new Label();
            t_Name = new TextBox();
            b_Add = new Button();
            b_Update = new Button();
            t_Prefix = new TextBox();
            label2 = new Label();
            c_HQ = new CheckBox();
            b_Save = new Button();
            b_Cancel = new Button();
            label3 = new Label();
            cb_Timezone = new ComboBox();
            c_Active = new CheckBox();
            c_Sub = new CheckBox();
            c_AuthReq = new CheckBox();
            cb_AuthReq = new ComboBox();
            SuspendLayout();
            // 
            // lv_Divisions
            // 
            resources.ApplyResources(lv_Divisions, "lv_Divisions");
            lv_Divisions.Columns.AddRange(new ColumnHeader[]
            {
        this.ch_Divisions
            });
            lv_Divisions.FullRowSelect = true;
            lv_Divisions.Name = "lv_Divisions";
            lv_Divisions.UseCompatibleStateImageBehavior = false;
            lv_Divisions.View = View.Details;
            lv_Divisions.SelectedIndexChanged += new EventHandler(lv_Divisions_SelectedIndexChanged);
            // 
            // ch_Divisions
            // 
            resources.ApplyResources(ch_Divisions, "ch_Divisions");
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // t_Name
            // 
            resources.ApplyResources(t_Name, "t_Name");
            t_Name.Name = "t_Name";
            // 
            // b_Add
            // 
            resources.ApplyResources(b_Add, "b_Add");
            b_Add.Name = "b_Add";
            b_Add.Click += new EventHandler(b_Add_Click);
            // 
            // b_Update
            // 
            resources.ApplyResources(b_Update, "b_Update");
            b_Update.Name = "b_Update";
            b_Update.Click += new EventHandler(b_Update_Click);
            // 
            // t_Prefix
            // 
            resources.ApplyResources(t_Prefix, "t_Prefix");
            t_Prefix.Name = "t_Prefix";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // c_HQ
            // 
            resources.ApplyResources(c_HQ, "c_HQ");
            c_HQ.Name = "c_HQ";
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
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // cb_Timezone
            // 
            resources.ApplyResources(cb_Timezone, "cb_Timezone");
            cb_Timezone.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Timezone.DropDownWidth = 300;
            cb_Timezone.FormattingEnabled = true;
            cb_Timezone.Name = "cb_Timezone";
            // 
            // c_Active
            // 
            resources.ApplyResources(c_Active, "c_Active");
            c_Active.Name = "c_Active";
            // 
            // c_Sub
            // 
            resources.ApplyResources(c_Sub, "c_Sub");
            c_Sub.Name = "c_Sub";
            // 
            // c_AuthReq
            // 
            resources.ApplyResources(c_AuthReq, "c_AuthReq");
            c_AuthReq.Name = "c_AuthReq";
            c_AuthReq.UseVisualStyleBackColor = true;
            c_AuthReq.CheckedChanged += new EventHandler(c_AuthReq_CheckedChanged);
            // 
            // cb_AuthReq
            // 
            resources.ApplyResources(cb_AuthReq, "cb_AuthReq");
            cb_AuthReq.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_AuthReq.DropDownWidth = 300;
            cb_AuthReq.FormattingEnabled = true;
            cb_AuthReq.Name = "cb_AuthReq";
            // 
            // DefineDivisions
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(cb_AuthReq);
            Controls.Add(c_AuthReq);
            Controls.Add(c_Sub);
            Controls.Add(c_Active);
            Controls.Add(cb_Timezone);
            Controls.Add(label3);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(c_HQ);
            Controls.Add(t_Prefix);
            Controls.Add(t_Name);
            Controls.Add(label2);
            Controls.Add(b_Update);
            Controls.Add(b_Add);
            Controls.Add(label1);
            Controls.Add(lv_Divisions);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "DefineDivisions";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();

        }
		#endregion

		/// <summary>
		/// Any name is accepted, an empty one included. With no zone selected the Id is null, and
		/// the auth key stays null unless the required-auth box is checked.
		/// </summary>
		private void b_Add_Click(object sender, System.EventArgs e)
		{
			TimeZoneInfo tzi = (TimeZoneInfo) cb_Timezone.SelectedItem;
			PrimaryKey authKey = c_AuthReq.Checked ? new PrimaryKey(cb_AuthReq.SelectedValue, PrimaryKey.EOwner.eUnknown) : null;
			SDivision division = new SDivision(t_Name.Text, t_Prefix.Text, c_HQ.Checked, c_Active.Checked, tzi == null ? null : tzi.Id, authKey);
			lv_Divisions.Items.Add(division);
		}

		private void b_Update_Click(object sender, System.EventArgs e)
		{
			// With no selection there is no item to change.
			if (lv_Divisions.SelectedItems.Count == 0)
				return;
			// Every editor value is written back through the setters, so each click marks the item
			// Changed.
			SDivision lvi = (SDivision) lv_Divisions.SelectedItems[0];
			lvi.Text = t_Name.Text;
			lvi.Prefix = t_Prefix.Text;
			lvi.HQ = c_HQ.Checked;
			lvi.Active = c_Active.Checked;
			lvi.Sub = c_Sub.Checked;
			if (cb_Timezone.SelectedItem == null)
			{
				lvi.TimeZoneID = null;
			}
			else
			{
				TimeZoneInfo selTimeZone = (TimeZoneInfo)cb_Timezone.SelectedItem;
				lvi.TimeZoneID = selTimeZone.Id;
			}

			// An unchecked box clears any required auth type; otherwise the bound PK_Index becomes
			// the new key.
			if (c_AuthReq.Checked)
			{
				lvi.AuthTypeKey = new PrimaryKey(cb_AuthReq.SelectedValue, PrimaryKey.EOwner.eUnknown);
			}
			else
			{
				lvi.AuthTypeKey = null;
			}
		}

        /// <summary>
        /// Each item gets at most one statement, chosen in this order: deleted beats new, new beats
        /// changed, and untouched items are skipped. A deleted item that was never stored needs no
        /// statement. Exceptions are not caught here, so a failure part way through leaves the
        /// earlier statements applied and the dialog open.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            foreach (SDivision lvi in lv_Divisions.Items)
            {
                if (lvi.Deleted)
                {
                    if (!lvi.New)
                    {
                        // Deletion is soft: the row is kept and only Active is set to false.
                        string deleteQuery = "UPDATE divisions SET Active=@Active WHERE " + PrimaryKey.WhereClause;
                        NonQuery deleteNQ = new NonQuery(mConnMgr, deleteQuery);
                        lvi.Key.AddWhereParms(deleteNQ);
                        deleteNQ.AddInputParameter("@Active", (bool)false);
                        deleteNQ.Run();
                        deleteNQ.Close();
                    }
                }
                else if (lvi.New)
                {
                    string insertQuery = "INSERT divisions SET Name=@Name,Prefix=@Prefix,CorpHQ=@CorpHQ,Active=@Active,Subcontractor=@Subcontractor,TimeZoneID=@TimeZoneID, FK_AuthTypes=@FK_AuthTypes";
                    NonQuery insertNQ = new NonQuery(mConnMgr, insertQuery);
                    insertNQ.AddInputParameter("@Name", lvi.Text);
                    insertNQ.AddInputParameter("@Prefix", lvi.Prefix);
                    insertNQ.AddInputParameter("@CorpHQ", (bool)lvi.HQ);
                    insertNQ.AddInputParameter("@Active", (bool)lvi.Active);
                    insertNQ.AddInputParameter("@Subcontractor", (bool)lvi.Sub);
                    // A null zone and a null auth key are passed through the QueryBase overload
                    // that takes a PrimaryKey, not the string or object overloads.
                    if (lvi.TimeZoneID == null)
                    {
                        ((QueryBase)insertNQ).AddInputParameter("@TimeZoneID", (PrimaryKey)null);
                    }
                    else
                    {
                        insertNQ.AddInputParameter("@TimeZoneID", lvi.TimeZoneID);
                    }

                    if (lvi.AuthTypeKey != null)
                    {
                        insertNQ.AddInputParameter("@FK_AuthTypes", (object)lvi.AuthTypeKey.Index);
                    }
                    else
                    {
                        ((QueryBase)insertNQ).AddInputParameter("@FK_AuthTypes", (PrimaryKey)null);
                    }
                    // Run returns the new row's key, which is stored on the item.
                    lvi.Key = insertNQ.Run("divisions");
                    insertNQ.Close();
                }
                else if (lvi.Changed)
                {
                    // Same columns as the insert, plus the key's WHERE parameters so only this
                    // division's row is changed.
                    string updateQuery = "UPDATE divisions SET Name=@Name,Prefix=@Prefix,CorpHQ=@CorpHQ,Active=@Active,Subcontractor=@Subcontractor,TimeZoneID=@TimeZoneID, FK_AuthTypes=@FK_AuthTypes WHERE " + PrimaryKey.WhereClause;
                    NonQuery updateNQ = new NonQuery(mConnMgr, updateQuery);
                    lvi.Key.AddWhereParms(updateNQ);
                    updateNQ.AddInputParameter("@Name", lvi.Text);
                    updateNQ.AddInputParameter("@Prefix", lvi.Prefix);
                    updateNQ.AddInputParameter("@CorpHQ", (bool)lvi.HQ);
                    updateNQ.AddInputParameter("@Active", (bool)lvi.Active);
                    updateNQ.AddInputParameter("@Subcontractor", (bool)lvi.Sub);
                    if (lvi.TimeZoneID == null)
                    {
                        ((QueryBase)updateNQ).AddInputParameter("@TimeZoneID", (PrimaryKey)null);
                    }
                    else
                    {
                        updateNQ.AddInputParameter("@TimeZoneID", lvi.TimeZoneID);
                    }
                    if (lvi.AuthTypeKey != null)
                    {
                        updateNQ.AddInputParameter("@FK_AuthTypes", (object)lvi.AuthTypeKey.Index);
                    }
                    else
                    {
                        ((QueryBase)updateNQ).AddInputParameter("@FK_AuthTypes", (PrimaryKey)null);
                    }
                    updateNQ.Run();
                    updateNQ.Close();
                }
            }

            // Reached only when every statement ran without throwing.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// With no selection the editors are reset and the auth combo is disabled.
        /// </summary>
        private void lv_Divisions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lv_Divisions.SelectedItems.Count == 0)
			{
				t_Name.Text = "";
				t_Prefix.Text = "";
				c_HQ.Checked = false;
				c_Active.Checked = false;
				c_Sub.Checked = false;
				cb_Timezone.SelectedItem = null;
				c_AuthReq.Checked = false;
				cb_AuthReq.Enabled = false;
				return;
			}
			SDivision item = (SDivision)lv_Divisions.SelectedItems[0];
			t_Name.Text = item.Text;
			t_Prefix.Text = item.Prefix;
			c_HQ.Checked = item.HQ;
			c_Active.Checked = item.Active;
			c_Sub.Checked = item.Sub;
			// Enabling the combo here as well keeps it in step when Checked keeps its value and
			// CheckedChanged therefore does not fire.
			c_AuthReq.Checked = (item.AuthTypeKey != null);
			cb_AuthReq.Enabled = c_AuthReq.Checked;
			if (c_AuthReq.Checked)
			{
				// Selects the bound row whose PK_Index equals the key's Index.
				cb_AuthReq.SelectedValue = item.AuthTypeKey.Index;
			}

			if (item.TimeZoneID == null)
			{
				cb_Timezone.SelectedItem = null;
			}
			else
			{
				// Finds the system zone object with the stored Id, because the combo holds
				// TimeZoneInfo objects and not strings.
				foreach (TimeZoneInfo tzi in cb_Timezone.Items)
				{
					if (string.Compare(tzi.Id, item.TimeZoneID) == 0)
					{
						cb_Timezone.SelectedItem = tzi;
						break;
					}
				}
			}
        }

        /// <summary>
        /// The auth type combo can be used only while the required-auth box is checked.
        /// </summary>
        private void c_AuthReq_CheckedChanged(object sender, EventArgs e)
        {
            cb_AuthReq.Enabled = c_AuthReq.Checked;
        }
	}
}
