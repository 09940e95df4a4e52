/*
 * Creates or edits one actions_doors record. The constructor fills the division combo with the
 * active divisions the current user may see. When a key is given, LoadData then copies the record
 * into the controls and selects its division. mLoading keeps cb_Division_SelectedIndexChanged from
 * treating selections made by code as user choices, and mSetDivision holds the division written on
 * save. b_Save_Click builds an UPDATE when a key exists or an INSERT otherwise, runs it, keeps the
 * key Run returns and closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace HQ.EntryControl
{
    /// <summary>
    /// Summary description for EditEntryControlPoint.
    /// </summary>
    public class EditEntryControlPoint : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr = null;
        /// <summary>
        /// A null key means a new record, which makes Save build an INSERT.
        /// </summary>
        private PrimaryKey mKey = null;
        /// <summary>
        /// This is true while code sets combo selections, so the change handler ignores them.
        /// </summary>
        private bool mLoading = false;
        /// <summary>
        /// This is the division written as FK_Divisions on save. It comes from the loaded record or
        /// from the user's later combo choice.
        /// </summary>
        private PrimaryKey mSetDivision = null;

		private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_Descr;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_BaseCode;
        private System.Windows.Forms.TextBox t_SiteCode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox t_DoorCode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox t_Relock;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox t_Controller;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox t_ControllerPort;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cb_DoorType;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox cb_Division;
        private System.Windows.Forms.CheckBox c_Active;

		public EditEntryControlPoint(ConnMgr inConnMgr,PrimaryKey inKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            //
            // Set filters
            //
            DigitFilter tDigitFilter = new DigitFilter(t_ControllerPort);
            tDigitFilter = new DigitFilter(t_Relock);

            mConnMgr = inConnMgr;
            mKey = inKey;

            //
            // Load the divisions
            //
            LoadDivisions();

            //
            // Load the entry control point
            //
            if(mKey != null)
            {
                // Divisions are loaded first so that LoadData can look for the record's division
                // among the combo items.
                LoadData();
            }
        }

		//
		// Load divisions - these are the ones this use has access to
		//
		private void LoadDivisions()
		{
			cb_Division.Items.Clear();

			// A null or empty list leaves the combo empty and skips the query.
			System.Collections.Generic.List<PrimaryKey> tDivisions = this.mConnMgr.GetAllDivisionsForCurrentUser();

			// Make sure there is at least one division to show
			if(tDivisions == null || tDivisions.Count == 0)
				return;

			// Rows are limited to the user's division keys, drop inactive divisions and are sorted
			// by name.
			string tSelect = "SELECT PK_Index, Name FROM divisions WHERE " + PrimaryKey.BuildList("PK_Index",tDivisions)
				+ "   AND Active=@Active ORDER BY Name";
			Query tQuery = new Query(this.mConnMgr,tSelect,"divisions",false);
			tQuery.AddInputParameter("@Active",true);
			DataTable tTable = tQuery.Run();
			tQuery.Close();

			// If the user's default division is not among the rows, tIndex stays 0 and the first
			// entry is selected.
			int tIndex = 0;
			PrimaryKey tDefDivision = mConnMgr.GetDivision();
			foreach(DataRow tRow in tTable.Rows)
			{
				PKListItem tLVI = new PKListItem(tRow,tRow["Name"] as string);
				this.cb_Division.Items.Add(tLVI);
				if(tLVI.Key == tDefDivision)
					tIndex = this.cb_Division.Items.Count - 1;
			}

			// The guard keeps this default selection from reaching mSetDivision.
			this.mLoading = true;
			this.cb_Division.SelectedIndex = tIndex;
			this.mLoading = false;

		}

		//
		// Load data for editing
		//
		private void LoadData()
		{
			// The flag stays set for the whole load, so selecting the record's division below does
			// not go through the handler.
			mLoading = true;

			string tSelect = "SELECT * FROM actions_doors WHERE " + PrimaryKey.WhereClause;
			Query tQuery = new Query(mConnMgr,tSelect,"action_doors",false);
			mKey.AddWhereParms(tQuery);
			DataTable tTable = tQuery.Run();
			tQuery.Close();

			// Anything other than exactly one row leaves the controls as they were.
			if(tTable.Rows.Count != 1)
				return;

			DataRow tRow = tTable.Rows[0];

			this.t_Descr.Text = tRow["Descr"] as string;
			this.t_Controller.Text = tRow["DoorControllerAddress"] as string;
			this.t_ControllerPort.Text = tRow["DoorControllerPort"] as string;
			this.t_DoorCode.Text = tRow["DoorCode"] as string;
			this.t_SiteCode.Text = tRow["SiteCode"] as string;
			this.t_BaseCode.Text = tRow["BaseCode"] as string;
			// FailType is used directly as the combo index, so stored values must follow the order
			// of cb_DoorType's items.
			this.t_Relock.Text = ((int)tRow["RelockDelay"]).ToString();
			this.cb_DoorType.SelectedIndex = (byte)tRow["FailType"];
			this.c_Active.Checked = Query.ExtractBool(tRow,"Active",false);

			// mSetDivision keeps the record's division even if the user's list lacks it. In that
			// case the combo keeps the default selection from LoadDivisions.
			this.mSetDivision = new PrimaryKey(tRow,"FK_Divisions",PrimaryKey.EOwner.eUnknown);
			foreach(PKListItem tLVI in this.cb_Division.Items)
			{
				if(mSetDivision == tLVI.Key)
				{
					this.cb_Division.SelectedItem = tLVI;
					break;
				}
			}


            mLoading = false;
        }

        //
        // Save what we have
        //
        private void b_Save_Click(object sender,EventArgs e)
        {
            // Both statements share the SET list. With no key there is an INSERT and no WHERE
            // clause.
            string tUpdate = mKey != null ? "UPDATE " : "INSERT ";
            tUpdate += " actions_doors SET Descr=@Descr, FK_Divisions=@FK_Divisions, Active=@Active, DoorCode=@DoorCode, BaseCode=@BaseCode, SiteCode=@SiteCode, "
                + "RelockDelay=@RelockDelay, FailType=@FailType, "
                + "DoorControllerAddress=@DoorControllerAddress, DoorControllerPort=@DoorControllerPort";
            if(mKey != null)
                tUpdate += " WHERE "+PrimaryKey.WhereClause;
            NonQuery tNonQuery = new NonQuery(mConnMgr,tUpdate);
            // Key parameters are bound only for an UPDATE, matching the WHERE clause added above.
            if(mKey != null)
                mKey.AddWhereParms(tNonQuery);
            tNonQuery.AddInputParameter("@Descr",this.t_Descr.Text);
            tNonQuery.AddInputParameter("@FK_Divisions",mSetDivision);
            tNonQuery.AddInputParameter("@Active",this.c_Active.Checked);
            tNonQuery.AddInputParameter("@DoorCode",this.t_DoorCode.Text);
            tNonQuery.AddInputParameter("@BaseCode",this.t_BaseCode.Text);
            tNonQuery.AddInputParameter("@SiteCode",this.t_SiteCode.Text);
            // int.Parse throws on an empty relock box, and in that case nothing is run.
            tNonQuery.AddInputParameter("@RelockDelay",int.Parse(this.t_Relock.Text));
            // The selected index is stored as FailType, mirroring how LoadData reads it back.
            tNonQuery.AddInputParameter("@FailType",this.cb_DoorType.SelectedIndex);
            tNonQuery.AddInputParameter("@DoorControllerAddress",this.t_Controller.Text);
            // An empty port box is written as null rather than as empty text.
            if(this.t_ControllerPort.Text.Length == 0)
                tNonQuery.AddInputParameter("@DoorControllerPort",(PrimaryKey)null);
            else
            tNonQuery.AddInputParameter("@DoorControllerPort",this.t_ControllerPort.Text);
            // Run is given the current key, and its result replaces mKey.
            this.mKey = tNonQuery.Run(mKey);
            tNonQuery.Close();

            // Setting OK before Close lets a ShowDialog caller tell a save from the Cancel button,
            // which returns Cancel.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

		private void cb_Division_SelectedIndexChanged(object sender,EventArgs e)
		{
			// Selections made while loading are ignored.
			if(this.mLoading)
				return;

			if(cb_Division.SelectedItem == null)
				return;

			//
			// Retrieve the division assignment
			//
			PKListItem tLVI = (PKListItem)cb_Division.SelectedItem;
			// The selected item's key becomes the division written on the next save.
			mSetDivision = tLVI.Key;
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on explicit disposal.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditEntryControlPoint));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.t_Descr = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.t_BaseCode = new System.Windows.Forms.TextBox();
            this.t_SiteCode = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.t_DoorCode = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.t_Relock = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.t_Controller = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.t_ControllerPort = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.cb_DoorType = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cb_Division = new System.Windows.Forms.ComboBox();
            this.c_Active = new System.Windows.Forms.CheckBox();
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
            // t_Descr
            // 
            resources.ApplyResources(this.t_Descr, "t_Descr");
            this.t_Descr.Name = "t_Descr";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // t_BaseCode
            // 
            resources.ApplyResources(this.t_BaseCode, "t_BaseCode");
            this.t_BaseCode.Name = "t_BaseCode";
            // 
            // t_SiteCode
            // 
            resources.ApplyResources(this.t_SiteCode, "t_SiteCode");
            this.t_SiteCode.Name = "t_SiteCode";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // t_DoorCode
            // 
            resources.ApplyResources(this.t_DoorCode, "t_DoorCode");
            this.t_DoorCode.Name = "t_DoorCode";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // t_Relock
            // 
            resources.ApplyResources(this.t_Relock, "t_Relock");
            this.t_Relock.Name = "t_Relock";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // t_Controller
            // 
            resources.ApplyResources(this.t_Controller, "t_Controller");
            this.t_Controller.Name = "t_Controller";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // t_ControllerPort
            // 
            resources.ApplyResources(this.t_ControllerPort, "t_ControllerPort");
            this.t_ControllerPort.Name = "t_ControllerPort";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // cb_DoorType
            // 
            resources.ApplyResources(this.cb_DoorType, "cb_DoorType");
            this.cb_DoorType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_DoorType.FormattingEnabled = true;
            this.cb_DoorType.Items.AddRange(new object[] {
            resources.GetString("cb_DoorType.Items"),
            resources.GetString("cb_DoorType.Items1")});
            this.cb_DoorType.Name = "cb_DoorType";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // cb_Division
            // 
            resources.ApplyResources(this.cb_Division, "cb_Division");
            this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Division.FormattingEnabled = true;
            this.cb_Division.Items.AddRange(new object[] {
            resources.GetString("cb_Division.Items"),
            resources.GetString("cb_Division.Items1")});
            this.cb_Division.Name = "cb_Division";
            this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
            // 
            // c_Active
            // 
            resources.ApplyResources(this.c_Active, "c_Active");
            this.c_Active.Name = "c_Active";
            this.c_Active.UseVisualStyleBackColor = true;
            // 
            // EditEntryControlPoint
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.c_Active);
            this.Controls.Add(this.cb_Division);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.cb_DoorType);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.t_ControllerPort);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.t_Controller);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.t_Relock);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.t_DoorCode);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.t_SiteCode);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.t_BaseCode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.t_Descr);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditEntryControlPoint";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
