/*
 * Lists the class types that are not deprecated and lets the user add or edit them through
 * EditClassType, a modal dialog that edits one row of aca_classtypes and its offerings. Both forms
 * pass the same ConnMgr into every Query, NonQuery and child dialog. A dialog result of Cancel
 * leaves the list as it is, and any other result reloads it. EditClassType treats a null key as a
 * class type that has not been saved yet. DoSave inserts the row and stores the returned key, and
 * actions that need the class type to exist call DoSave first.
 */
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf;

namespace HQ.School
{
	public class DefineClasses : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		private System.ComponentModel.IContainer components;
        private ListView lv_ClassTypes;
        private ColumnHeader ch_ClassName;
        private Button b_Add;
        private Button b_Edit;

		public DefineClasses(ConnMgr inConnMgr)
		{
			InitializeComponent();
            mConnMgr = inConnMgr;

            LoadData();
		}
        /// <summary>
        /// Clears the list and refills it with the rows whose Deprecated is false, sorted by Name.
        /// Each PKListItem is built from its row, so its Key can be passed to EditClassType.
        /// </summary>
        private void LoadData()
        {
            lv_ClassTypes.Items.Clear();
            string sql = "SELECT PK_Index, Name FROM aca_classtypes WHERE Deprecated=@Deprecated " +
                "ORDER BY Name";
            Query qry = new Query(mConnMgr, sql, "aca_classtypes", false);
            qry.AddInputParameter("@Deprecated", false);
            DataTable dt = qry.Run();
            // The query is closed before the loop because the rows are read from the returned
            // DataTable, not from the open query.
            qry.Close();

            foreach (DataRow row in dt.Rows)
            {
                PKListItem item = new PKListItem(row, row["Name"] as string);
                lv_ClassTypes.Items.Add(item);
            }
        }

        private void lv_ClassTypes_DoubleClick(object sender, System.EventArgs e)
        {
            DoEdit();
        }

        private void b_Add_Click(object sender, System.EventArgs e)
        {
            // Add a new class type
            EditClassType dlg = new EditClassType(mConnMgr, null);
            // The list is reloaded only after a non-Cancel result, such as the OK that
            // EditClassType sets after a successful save.
            if ( dlg.ShowDialog(this) == DialogResult.Cancel )
                return;
            // Reload the list
            LoadData();
        
        }
        private void b_Edit_Click(object sender, System.EventArgs e)
        {
            DoEdit();
        }
        /// <summary>
        /// Shared by the Edit button and a double-click on the list. It does nothing when no row is
        /// selected, and if several rows are selected it edits only the first one.
        /// </summary>
        protected void DoEdit()
        {
            if (lv_ClassTypes.SelectedItems.Count == 0)
                return;
            PKListItem item = lv_ClassTypes.SelectedItems[0] as PKListItem;

            EditClassType dlg = new EditClassType(mConnMgr, item.Key);
            if ( dlg.ShowDialog(this) == DialogResult.Cancel )
                return;
            LoadData();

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineClasses));
            this.lv_ClassTypes = new System.Windows.Forms.ListView();
            this.ch_ClassName = new System.Windows.Forms.ColumnHeader();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_ClassTypes
            // 
            resources.ApplyResources(this.lv_ClassTypes, "lv_ClassTypes");
            this.lv_ClassTypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_ClassName});
            this.lv_ClassTypes.FullRowSelect = true;
            this.lv_ClassTypes.Name = "lv_ClassTypes";
            this.lv_ClassTypes.UseCompatibleStateImageBehavior = false;
            this.lv_ClassTypes.View = System.Windows.Forms.View.Details;
            this.lv_ClassTypes.DoubleClick += new System.EventHandler(this.lv_ClassTypes_DoubleClick);
            // 
            // ch_ClassName
            // 
            resources.ApplyResources(this.ch_ClassName, "ch_ClassName");
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // DefineClasses
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.lv_ClassTypes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefineClasses";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion
    }

    public class EditClassType : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr;
        /// <summary>
        /// Null means the class type is not in the table yet. The first successful DoSave sets this
        /// key, so later saves run UPDATE instead of INSERT.
        /// </summary>
        private PrimaryKey mClassTypeKey;
        private System.ComponentModel.IContainer components;
        private Button b_Save;
        private Button b_Cancel;
        private Label label1;
        private TextBox t_Name;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox t_Abbrev;
        private TextBox t_Hours;
        private TextBox t_Descr;
        private Label label5;
        private ListView lv_Offerings;
        private Button b_RemoveOff;
        private Button b_EditOff;
        private Button b_AddOff;
        private CheckBox c_Deprecated;
        private ColumnHeader columnHeader1;
        private PictureBox pb_Color;
        private ColorDialog colorDialog1;
        private Button b_Options;

        public EditClassType(ConnMgr inConnMgr, PrimaryKey inClassTypeKey)
        {
            InitializeComponent();
            // The DigitFilter is built with the hours box and is not kept in a field.
            new DigitFilter(t_Hours);
            mConnMgr = inConnMgr;
            mClassTypeKey = inClassTypeKey;

            // A new class type has no row to read, and LoadData would dereference the null key, so
            // the form keeps its designer defaults, such as the blue colour box.
            if (mClassTypeKey == null)
            {
                PrepareForNew();
                return;
            }
            LoadData();
        }
        private void PrepareForNew()
        {
        }

        private void LoadData()
        {
            string sql = "SELECT * FROM aca_classtypes WHERE " + PrimaryKey.WhereClause;
            Query qry = new Query(mConnMgr, sql, "aca_classtypes", false);
            mClassTypeKey.AddWhereParms(qry);

            DataTable dt = qry.Run();
            qry.Close();
        
            // If the key matches no row, the fields keep their defaults and the offerings are not
            // loaded.
            if (dt.Rows.Count == 0)
                return;

            // There should be only 1 row
            DataRow row = dt.Rows[0];

            t_Name.Text = row["Name"] as String;
            t_Abbrev.Text = row["Abbrev"] as String;
            t_Descr.Text = row["Descr"] as String;
            // An unboxing cast, so the Hours column must come back as a double.
            t_Hours.Text = ((double)row["Hours"]).ToString();
            c_Deprecated.Checked = Query.ExtractBool(row, "Deprecated", false);
            // The colour is stored as an ARGB int. DoSave writes it back with ToArgb, so saving
            // the same colour again stores the same number.
            pb_Color.BackColor = Color.FromArgb((int)row["UIBackColor"]);

            LoadOfferings();
        }
        private void LoadOfferings()
        {
            lv_Offerings.Items.Clear();
            string sql = "SELECT PK_Index, Name FROM aca_offerings WHERE FK_ClassTypes=@FK_ClassTypes " +
                    "ORDER BY Name";
            Query qry = new Query(mConnMgr, sql, "aca_offerings", false);
            // The class type key itself is passed as the foreign key value, so only offerings of
            // this class type are listed.
            qry.AddInputParameter("@FK_ClassTypes", mClassTypeKey);
            DataTable dt = qry.Run();
            qry.Close();

            foreach (DataRow row in dt.Rows)
            {
                PKListItem item = new PKListItem(row, row["Name"] as string);
                lv_Offerings.Items.Add(item);   
            }
        }

        /// <summary>
        /// An offering needs an existing class type key. If DoSave fails, for example because the
        /// hours are not a number, no offering dialog is opened.
        /// </summary>
        private void b_AddOff_Click(object sender, System.EventArgs e)
        {
            // Save the class first if it is a new class
            if (mClassTypeKey == null && !DoSave())
                return;

            EditOffering dlg = new EditOffering(mConnMgr, null, mClassTypeKey);
            if ( dlg.ShowDialog(this) == DialogResult.Cancel )
                return;
            LoadOfferings();

        }

        private void b_EditOff_Click(object sender, System.EventArgs e)
        {
            DoEdit();
        }
        /// <summary>
        /// For a new class type the save runs before the selection check, so a double-click on the
        /// empty list still writes the class type row.
        /// </summary>
        protected void DoEdit()
        {
            // Save the class first if it is a new class
            if (mClassTypeKey == null && !DoSave())
                return;

            if (lv_Offerings.SelectedItems.Count == 0)
                return;
            PKListItem item = lv_Offerings.SelectedItems[0] as PKListItem;

            EditOffering dlg = new EditOffering(mConnMgr, item.Key, mClassTypeKey);
            if ( dlg.ShowDialog(this) == DialogResult.Cancel )
                return;
            LoadOfferings();

        }
        private void b_RemoveOff_Click(object sender, System.EventArgs e)
        {
            // An unsaved class type has no offerings in the table, so there is nothing to delete.
            if (mClassTypeKey == null)
                return;

            if (lv_Offerings.SelectedItems.Count == 0)
                return;
            PKListItem item = lv_Offerings.SelectedItems[0] as PKListItem;

            if (MessageBox.Show(this, "Are you sure you want to remove this offering?  This cannot be undone.", "Remove Offering?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                == DialogResult.No)
                return;

            // Deletes the offering by its own key, then reuses the same NonQuery through Reset to
            // delete the instructor rows whose FK_Offerings matches that key.
            string sql = "DELETE FROM aca_offerings WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, sql);
            item.Key.AddWhereParms(nq);
            nq.Run();

            // Remove any instructors assigned to it
            sql = "DELETE FROM aca_instructors WHERE FK_Offerings=@FK_Offerings";
            nq.Reset(sql);
            item.Key.AddWhereParms(nq, "@FK_Offerings");
            nq.Run();
            nq.Close();

      
            // The item is removed from the list directly instead of reloading the offerings from
            // the table.
            lv_Offerings.Items.Remove(item);

        }


        /// <summary>
        /// OK is set only after a successful save, and DefineClasses relies on it to reload. A
        /// failed save leaves this dialog open.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            if (!DoSave())
                return;
            DialogResult = DialogResult.OK;
            Close();

        }
        /// <summary>
        /// Parses the hours with the current culture: "2.5" becomes 2.5, while an empty box or
        /// "two" throws, shows an error and returns false before any SQL runs. On success it writes
        /// the row and returns true.
        /// </summary>
        private bool DoSave()
        {
            double lHours=0.0;
            try
            {
                lHours = Double.Parse(t_Hours.Text);
            }
            catch
            {
                MessageBox.Show(this, "Please enter a valid number of hours.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }


            string sql;
            // Both statements use the same SET list. Only UPDATE adds the primary key WHERE clause
            // and its parameters.
            if (mClassTypeKey == null)
                sql = "INSERT ";
            else
                sql = "UPDATE ";
            sql += "aca_classtypes SET Name=@Name, Abbrev=@Abbrev, Descr=@Descr, Hours=@Hours, Deprecated=@Deprecated, UIBackColor=@UIBackColor";
            if (mClassTypeKey != null)
                sql += " WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, sql);
            if (mClassTypeKey != null)
                mClassTypeKey.AddWhereParms(nq);

            nq.AddInputParameter("@Name", t_Name.Text);     
            nq.AddInputParameter("@Abbrev", t_Abbrev.Text);
            nq.AddInputParameter("@Descr", t_Descr.Text);
            nq.AddInputParameter("@Hours", lHours);
            nq.AddInputParameter("@Deprecated", c_Deprecated.Checked);
            nq.AddInputParameter("@UIBackColor", pb_Color.BackColor.ToArgb());

            // If this is a new entry (Insert), the FK will be set to the newly added row
            mClassTypeKey = nq.Run(mClassTypeKey);
            return true;
        }

        private void lv_Offerings_DoubleClick(object sender, System.EventArgs e)
        {
            DoEdit();        }

        private void pb_Color_DoubleClick(object sender, System.EventArgs e)
        {
            // SolidColorOnly limits the dialog to solid colours, so the ARGB value stored by
            // DoSave is a plain colour.
            colorDialog1.AnyColor = true;
            colorDialog1.SolidColorOnly = true;
            if (colorDialog1.ShowDialog(this) == DialogResult.Cancel)
                return;
            pb_Color.BackColor = colorDialog1.Color;
        }

        private void b_Options_Click(object sender, System.EventArgs e)
        {
            // Save the class first if it is a new class
            if (mClassTypeKey == null && !DoSave())
                return;

            // Options belong to a saved class type key, tagged with the eClassType owner kind. The
            // result of the options dialog is not used, so this form reloads nothing afterwards.
            ClassOptions dlg = new ClassOptions(mConnMgr, mClassTypeKey,
                PrimaryKey.EOwner.eClassType);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Clean up any resources being used.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditClassType));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.t_Abbrev = new System.Windows.Forms.TextBox();
            this.t_Hours = new System.Windows.Forms.TextBox();
            this.t_Descr = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lv_Offerings = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.b_RemoveOff = new System.Windows.Forms.Button();
            this.b_EditOff = new System.Windows.Forms.Button();
            this.b_AddOff = new System.Windows.Forms.Button();
            this.c_Deprecated = new System.Windows.Forms.CheckBox();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.pb_Color = new System.Windows.Forms.PictureBox();
            this.b_Options = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Color)).BeginInit();
            this.SuspendLayout();
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // t_Abbrev
            // 
            resources.ApplyResources(this.t_Abbrev, "t_Abbrev");
            this.t_Abbrev.Name = "t_Abbrev";
            // 
            // t_Hours
            // 
            resources.ApplyResources(this.t_Hours, "t_Hours");
            this.t_Hours.Name = "t_Hours";
            // 
            // t_Descr
            // 
            resources.ApplyResources(this.t_Descr, "t_Descr");
            this.t_Descr.Name = "t_Descr";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // lv_Offerings
            // 
            resources.ApplyResources(this.lv_Offerings, "lv_Offerings");
            this.lv_Offerings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lv_Offerings.FullRowSelect = true;
            this.lv_Offerings.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lv_Offerings.Name = "lv_Offerings";
            this.lv_Offerings.UseCompatibleStateImageBehavior = false;
            this.lv_Offerings.View = System.Windows.Forms.View.Details;
            this.lv_Offerings.DoubleClick += new System.EventHandler(this.lv_Offerings_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // b_RemoveOff
            // 
            resources.ApplyResources(this.b_RemoveOff, "b_RemoveOff");
            this.b_RemoveOff.Name = "b_RemoveOff";
            this.b_RemoveOff.UseVisualStyleBackColor = true;
            this.b_RemoveOff.Click += new System.EventHandler(this.b_RemoveOff_Click);
            // 
            // b_EditOff
            // 
            resources.ApplyResources(this.b_EditOff, "b_EditOff");
            this.b_EditOff.Name = "b_EditOff";
            this.b_EditOff.UseVisualStyleBackColor = true;
            this.b_EditOff.Click += new System.EventHandler(this.b_EditOff_Click);
            // 
            // b_AddOff
            // 
            resources.ApplyResources(this.b_AddOff, "b_AddOff");
            this.b_AddOff.Name = "b_AddOff";
            this.b_AddOff.UseVisualStyleBackColor = true;
            this.b_AddOff.Click += new System.EventHandler(this.b_AddOff_Click);
            // 
            // c_Deprecated
            // 
            resources.ApplyResources(this.c_Deprecated, "c_Deprecated");
            this.c_Deprecated.Name = "c_Deprecated";
            this.c_Deprecated.UseVisualStyleBackColor = true;
            // 
            // pb_Color
            // 
            resources.ApplyResources(this.pb_Color, "pb_Color");
            this.pb_Color.BackColor = System.Drawing.Color.Blue;
            this.pb_Color.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pb_Color.Name = "pb_Color";
            this.pb_Color.TabStop = false;
            this.pb_Color.DoubleClick += new System.EventHandler(this.pb_Color_DoubleClick);
            // 
            // b_Options
            // 
            resources.ApplyResources(this.b_Options, "b_Options");
            this.b_Options.Name = "b_Options";
            this.b_Options.UseVisualStyleBackColor = true;
            this.b_Options.Click += new System.EventHandler(this.b_Options_Click);
            // 
            // EditClassType
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Options);
            this.Controls.Add(this.pb_Color);
            this.Controls.Add(this.c_Deprecated);
            this.Controls.Add(this.b_RemoveOff);
            this.Controls.Add(this.b_EditOff);
            this.Controls.Add(this.b_AddOff);
            this.Controls.Add(this.lv_Offerings);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.t_Descr);
            this.Controls.Add(this.t_Hours);
            this.Controls.Add(this.t_Abbrev);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "EditClassType";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pb_Color)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
