/*
 * Creates or edits one employee's counseling statement in a tabbed dialog, with tabs for general
 * details, narrative, employee response, administrative action and attached files. The constructor
 * builds the controls and loads the offense checklist. It then either prepares a blank form or
 * reads the stored row, the linked employee names and the file list, after which SetupUI locks
 * fields according to edit permission and the served and closed flags. Saving starts in
 * b_Save_Click, which asks a save-type dialog whether to serve, close or print, then writes the
 * statement row, the offense link changes and any new files, in that order, because the later
 * writes need the statement key the first one produces. It then records history events and may
 * start a termination or a suspension leave.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

namespace HQ
{
	/// <summary>
	/// Closes with DialogResult.OK only at the end of b_Save_Click; the Cancel button closes with
	/// Cancel. Callers read Key, Summary, IsServed and IsClosed afterwards to learn what was
	/// stored.
	/// </summary>
	public class EditCounselingStatement : System.Windows.Forms.Form
	{
		#region Fields
		/// <summary>
		/// Passed to every Query and NonQuery, and also used for permission checks and for the user
		/// name stamped on narrative comments.
		/// </summary>
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null until the statement exists in the database. SaveGeneral picks INSERT or UPDATE on
		/// this value and then replaces it with the key that Run returns, which SaveOffenses and
		/// SaveFiles depend on.
		/// </summary>
		private PrimaryKey mCounselStmtKey;
		/// <summary>
		/// Files chosen through b_Add during this session that are not yet stored. Stays null until
		/// the first file is added, and SaveFiles does nothing while it is null.
		/// </summary>
		private ArrayList mNewFiles;
		private PrimaryKey mEmployeeKey;
		/// <summary>
		/// Each of these person keys stays null until a row value or a picker choice sets it, and a
		/// null key is passed as-is to the save parameters.
		/// </summary>
		private PrimaryKey mSupervisorKey;
		private PrimaryKey mReferToKey;
		private PrimaryKey mAdminKey;
		/// <summary>
		/// Loaded from the row, or false for a new statement, and changed only in b_Save_Click.
		/// Closed locks the employee-response and admin-action fields in SetupUI.
		/// </summary>
		private bool mClosed;
		/// <summary>
		/// Served locks the general and narrative fields in SetupUI and enables the comment button
		/// instead.
		/// </summary>
		private bool mServed;
		/// <summary>
		/// Narrative exactly as loaded. b_Comment_Click rebuilds the text box from this value, so a
		/// second comment replaces the first rather than stacking on it.
		/// </summary>
		private string mOrigNarrative;
		/// <summary>
		/// Last comment typed in this session. It is passed back into the comment dialog so the
		/// user edits it rather than starting over.
		/// </summary>
		private string mNewComment;

        private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tp_Narrative;
        private System.Windows.Forms.TextBox t_Narrative;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TabPage tp_Files;
		private System.Windows.Forms.ColumnHeader ch_Descr;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_SaveFile;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.ListView lv_Files;
        private System.Windows.Forms.Button b_Comment;
        private System.Windows.Forms.TabPage tp_General;
        private System.Windows.Forms.DateTimePicker dt_Incident;
        private System.Windows.Forms.DateTimePicker dt_Report;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button b_SelSupervisor;
        private System.Windows.Forms.Label l_Supervisor;
        private System.Windows.Forms.TextBox t_Summary;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.OpenFileDialog selectFile;
        private System.Windows.Forms.SaveFileDialog saveFile;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TabPage tp_Admin;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckedListBox lv_Offenses;
		private System.Windows.Forms.TextBox t_OffenseOther;
		private System.Windows.Forms.DateTimePicker dt_AdminAction;
		private System.Windows.Forms.ComboBox cb_AdminAction;
		private System.Windows.Forms.Button b_SelAdmin;
		private System.Windows.Forms.Label l_Admin;
		private System.Windows.Forms.TextBox t_Remarks;
		private System.Windows.Forms.DateTimePicker dt_FieldAction;
		private System.Windows.Forms.ComboBox cb_FieldAction;
		private System.Windows.Forms.Button b_ReferTo;
		private System.Windows.Forms.TabPage tp_Employee;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.TextBox t_Statement;
		private System.Windows.Forms.RadioButton rb_EmpAgrees;
		private System.Windows.Forms.RadioButton rb_EmpNotAgree;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.DateTimePicker dt_Appointment;
		private System.Windows.Forms.Label l_ReferTo;
		private RadioButton rb_EmpAgreesNA;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        #endregion // Fields

        /// <summary>
        /// A null inIncidentKey means a new statement; otherwise the existing row is loaded for
        /// that key.
        /// </summary>
        public EditCounselingStatement(ConnMgr inConnMgr,
                                       PrimaryKey inIncidentKey,
                                       PrimaryKey inEmployeeKey)
        {
            InitializeComponent();

            // The keys must be assigned before LoadOffenses runs, because that method uses
            // mCounselStmtKey to decide which offenses start checked.
            mConnMgr = inConnMgr;
            mCounselStmtKey = inIncidentKey;
            mEmployeeKey = inEmployeeKey;

            LoadOffenses();

            // Load counseling statement data
            if (mCounselStmtKey == null)
                PrepareForNew();
            else
                LoadData();
        }

        #region Properties
        /// <summary>
        /// Null for a statement that was never saved; after a save it holds the key produced by
        /// SaveGeneral.
        /// </summary>
        public PrimaryKey Key
        {
            get { return mCounselStmtKey; }
        }

        public PrimaryKey Employee
        {
            get { return mEmployeeKey; }
        }

        /// <summary>
        /// Reads the live text box, so it reflects edits even if they were never saved.
        /// </summary>
        public string Summary
        {
            get { return t_Summary.Text; }
        }

		/// <summary>
		/// Reflects any change made by the last save, not only the loaded value.
		/// </summary>
		public bool IsServed
		{
			get { return mServed; }
		}

		public bool IsClosed
		{
			get { return mClosed; }
		}

        public DateTime IncidentDate
        {
            get { return dt_Incident.Value; }
        }
        #endregion // Properties

        #region Utility Members
        /// <summary>
        /// Lists every offense as a checkbox item and checks those already linked to this
        /// statement, remembering the starting state so SaveOffenses can write only the
        /// differences.
        /// </summary>
        protected void LoadOffenses()
        {
            string myQuery = "SELECT * FROM offenses";
            Query myDB = new Query(mConnMgr, myQuery, "offenses", false);
            DataTable offenses = myDB.Run();
            myDB.Close();

            // One link query is prepared once and reset for each offense, so a statement with N
            // offenses in the table costs N small lookups.
            myQuery = "SELECT PK_Index FROM counseloffenses WHERE FK_CounselStmts=@FK_CounselStmts AND FK_Offenses=@FK_Offenses";
            myDB = new Query(mConnMgr, myQuery, "counseloffenses", false);

            foreach (DataRow aRow in offenses.Rows)
            {
                PrimaryKey key = new PrimaryKey(aRow, PrimaryKey.EOwner.eUnknown);
                bool exist = false;

                // A new statement has no links, so every item starts unchecked without querying.
                if (mCounselStmtKey != null)
                {
                    myDB.Reset(myQuery);
                    mCounselStmtKey.AddWhereParms(myDB, "@FK_CounselStmts");
                    key.AddWhereParms(myDB, "@FK_Offenses");
                    exist = myDB.Run().Rows.Count > 0;
                }

                PKListItem item = new PKListItem(key, aRow["Descr"] as string);
                // InitialCheck is the baseline SaveOffenses compares against. For example, an item
                // loaded checked and later unchecked takes the delete branch, while an unchanged
                // item causes no database call.
                item.InitialCheck = exist;
                lv_Offenses.Items.Add(item, exist);
            }
            myDB.Close();
        }

        /// <summary>
        /// A new statement starts with the employee response set to not answered. Both status flags
        /// are still false, so SetupUI leaves every field editable when edit access is granted.
        /// </summary>
        protected void PrepareForNew()
        {
            rb_EmpAgreesNA.Checked = true;
            SetupUI();
        }

        /// <summary>
        /// Fills every tab from the stored row, resolves the person keys to names, and lists the
        /// stored files. No control state is set until SetupUI runs at the end.
        /// </summary>
        protected void LoadData()
        {
            String sql = "SELECT * FROM counselstmts WHERE " + PrimaryKey.WhereClause;
            Query myDB = new Query(mConnMgr, sql, "counselstmts", false);

            mCounselStmtKey.AddWhereParms(myDB);

            DataTable myTable = myDB.Run();
            myDB.Close();

            // When no row matches, the method returns before SetupUI, so the controls keep the
            // enabled states set by the designer.
            if (myTable.Rows.Count == 0)
                return;

            DataRow myRow = myTable.Rows[0];

            // Kept separately so comments added later append to the stored narrative rather than
            // to already edited text.
            mOrigNarrative = myRow["Narrative"] as string;

            // Grab the strings...
            t_Summary.Text = myRow["Summary"] as string;
            t_Narrative.Text = mOrigNarrative;
            t_Statement.Text = myRow["Statement"] as string;
            t_Remarks.Text = myRow["Remarks"] as string;
            t_OffenseOther.Text = myRow["OtherOffense"] as string;

            // And the date fields
            dt_Report.Value = (DateTime)myRow["ReportDate"];
            dt_Incident.Value = (DateTime)myRow["IncidentDate"];

			// The booleans...
			mClosed = Query.ExtractBool(myRow, "Closed", false);
			mServed = Query.ExtractBool(myRow, "Served", false);
            // A null EmpAgrees maps to the not-answered button; otherwise exactly one of agree or
            // disagree is checked.
            if (myRow.IsNull("EmpAgrees"))
            {
                rb_EmpAgreesNA.Checked = true;
            }
            else
            {
                rb_EmpAgrees.Checked = Query.ExtractBool(myRow, "EmpAgrees", false);
                rb_EmpNotAgree.Checked = !rb_EmpAgrees.Checked;
            }

			// Dates...
			if (!myRow.IsNull("Appointment"))
				dt_Appointment.Value = (DateTime)myRow["Appointment"];

			// Actions and dates...
			if (!myRow.IsNull("FieldAction"))
			{
				// Actions are stored as combo indexes, and the date is read only when an action is
				// present. An unselected combo is saved as -1, which reloads here as SelectedIndex
				// -1, meaning no selection.
				cb_FieldAction.SelectedIndex = (int)myRow["FieldAction"];
				dt_FieldAction.Value = (DateTime)myRow["FieldActionDate"];
			}
			if (!myRow.IsNull("AdminAction"))
			{
				cb_AdminAction.SelectedIndex = (int)myRow["AdminAction"];
				dt_AdminAction.Value = (DateTime)myRow["AdminActionDate"];
			}

            // PK fields...
			sql = "SELECT LastName,FirstName FROM employees WHERE " + PrimaryKey.WhereClause;
			// One name query is reused for all three people and reset before each lookup. A key
			// with no matching employee row leaves that label unchanged.
			myDB = new Query(mConnMgr, sql, "employees", false);

			if (!myRow.IsNull("Supervisor"))
			{
				mSupervisorKey = new PrimaryKey(myRow, "Supervisor", PrimaryKey.EOwner.eUnknown);
				myDB.Reset(sql);
				mSupervisorKey.AddWhereParms(myDB);
				myTable = myDB.Run();
				if(myTable.Rows.Count > 0)
				{
					// Names are shown as "Last, First"; a null column becomes an empty part, for
					// example ", Ann".
					l_Supervisor.Text = myTable.Rows[0]["LastName"]?.ToString() + ", " + myTable.Rows[0]["FirstName"]?.ToString();
				}
			}
			if (!myRow.IsNull("Administrator"))
			{
				mAdminKey = new PrimaryKey(myRow, "Administrator", PrimaryKey.EOwner.eUnknown);
				myDB.Reset(sql);
				mAdminKey.AddWhereParms(myDB);
				myTable = myDB.Run();
				if(myTable.Rows.Count > 0)
				{
					l_Admin.Text = myTable.Rows[0]["LastName"]?.ToString() + ", " + myTable.Rows[0]["FirstName"]?.ToString();
				}
			}
			if (!myRow.IsNull("ReferredTo"))
			{
				mReferToKey = new PrimaryKey(myRow, "ReferredTo", PrimaryKey.EOwner.eUnknown);
				myDB.Reset(sql);
				mReferToKey.AddWhereParms(myDB);
				myTable = myDB.Run();
				if(myTable.Rows.Count > 0)
				{
					l_ReferTo.Text = myTable.Rows[0]["LastName"]?.ToString() + ", " + myTable.Rows[0]["FirstName"]?.ToString();
				}
			}
            myDB.Close();

            // Only keys and descriptions are fetched here. The file bytes are read later, only
            // when a file is opened or saved to disk.
            sql = "SELECT " + PrimaryKey.KeyFields + ",Descr FROM counselfiles WHERE FK_CounselStmts=@FK_CounselStmts";
            myDB = new Query(mConnMgr, sql, "counselfiles", false);
            myDB.AddInputParameter("@FK_CounselStmts", mCounselStmtKey);

            myTable = myDB.Run();
            myDB.Close();

            foreach (DataRow aRow in myTable.Rows)
            {
                // Items built from a row have no FileInfo, so they must never reach SaveFiles,
                // which reads FileInfo.
                FileListItem item = new FileListItem(aRow, aRow["Descr"] as string);
                lv_Files.Items.Add(item);
            }

            SetupUI();
        }

        protected void SetupUI()
        {
            // Without edit permission every input is locked. With it, served freezes the incident
            // details and makes the narrative read-only with only the comment button enabled,
            // while closed freezes the employee response and the admin section. The Save and file
            // buttons are not affected here.
            if (AccessControl.Allow(mCounselStmtKey,
                                    PrimaryKey.EOwner.eCounselingStmt,
                                    AccessControl.EACLPerms.eEdit))
            {
                t_Summary.Enabled = !mServed;
				t_Narrative.ReadOnly = mServed;
				// The comment button is on only after serving, because before that the narrative
				// itself is freely editable.
				b_Comment.Enabled = mServed;
				b_SelSupervisor.Enabled = !mServed;
				dt_Incident.Enabled = !mServed;
				dt_Report.Enabled = !mServed;
				lv_Offenses.Enabled = !mServed;
				t_OffenseOther.Enabled = !mServed;
				dt_FieldAction.Enabled = !mServed;
				cb_FieldAction.Enabled = !mServed;
				b_ReferTo.Enabled = !mServed;
				dt_Appointment.Enabled = !mServed;
				t_Statement.ReadOnly = mClosed;
				rb_EmpAgreesNA.Enabled = !mClosed;
				rb_EmpAgrees.Enabled = !mClosed;
				rb_EmpNotAgree.Enabled = !mClosed;
				dt_AdminAction.Enabled = !mClosed;
				cb_AdminAction.Enabled = !mClosed;
				b_SelAdmin.Enabled = !mClosed;
				t_Remarks.ReadOnly = mClosed;
            }
            else
            {
                t_Summary.Enabled = false;
                t_Narrative.ReadOnly = true;
                b_Comment.Enabled = false;
                b_SelSupervisor.Enabled = false;
                dt_Incident.Enabled = false;
                dt_Report.Enabled = false;
                lv_Offenses.Enabled = false;
                t_OffenseOther.Enabled = false;
                dt_FieldAction.Enabled = false;
                cb_FieldAction.Enabled = false;
                b_ReferTo.Enabled = false;
                dt_Appointment.Enabled = false;
                t_Statement.ReadOnly = true;
                rb_EmpAgreesNA.Enabled = false;
                rb_EmpAgrees.Enabled = false;
                rb_EmpNotAgree.Enabled = false;
                dt_AdminAction.Enabled = false;
                cb_AdminAction.Enabled = false;
                b_SelAdmin.Enabled = false;
                t_Remarks.ReadOnly = true;
            }
        }
        #endregion // Utility Members

        #region Clean Up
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
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCounselingStatement));
            tabControl1 = new System.Windows.Forms.TabControl();
            tp_General = new System.Windows.Forms.TabPage();
			l_ReferTo = new System.Windows.Forms.Label();
			label7 = new System.Windows.Forms.Label();
			dt_Appointment = new System.Windows.Forms.DateTimePicker();
			b_ReferTo = new System.Windows.Forms.Button();
			label12 = new System.Windows.Forms.Label();
			dt_FieldAction = new System.Windows.Forms.DateTimePicker();
			label13 = new System.Windows.Forms.Label();
			cb_FieldAction = new System.Windows.Forms.ComboBox();
			t_OffenseOther = new System.Windows.Forms.TextBox();
			label6 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			lv_Offenses = new System.Windows.Forms.CheckedListBox();
			t_Summary = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			b_SelSupervisor = new System.Windows.Forms.Button();
			l_Supervisor = new System.Windows.Forms.Label();
			dt_Incident = new System.Windows.Forms.DateTimePicker();
			dt_Report = new System.Windows.Forms.DateTimePicker();
			label14 = new System.Windows.Forms.Label();
			label11 = new System.Windows.Forms.Label();
			tp_Narrative = new System.Windows.Forms.TabPage();
			b_Comment = new System.Windows.Forms.Button();
			t_Narrative = new System.Windows.Forms.TextBox();
			label3 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			tp_Employee = new System.Windows.Forms.TabPage();
			rb_EmpAgreesNA = new System.Windows.Forms.RadioButton();
			rb_EmpNotAgree = new System.Windows.Forms.RadioButton();
			rb_EmpAgrees = new System.Windows.Forms.RadioButton();
			t_Statement = new System.Windows.Forms.TextBox();
			label15 = new System.Windows.Forms.Label();
			tp_Admin = new System.Windows.Forms.TabPage();
			label10 = new System.Windows.Forms.Label();
			label9 = new System.Windows.Forms.Label();
			dt_AdminAction = new System.Windows.Forms.DateTimePicker();
			label8 = new System.Windows.Forms.Label();
			cb_AdminAction = new System.Windows.Forms.ComboBox();
			b_SelAdmin = new System.Windows.Forms.Button();
			l_Admin = new System.Windows.Forms.Label();
			t_Remarks = new System.Windows.Forms.TextBox();
			tp_Files = new System.Windows.Forms.TabPage();
			b_SaveFile = new System.Windows.Forms.Button();
			b_Add = new System.Windows.Forms.Button();
			lv_Files = new System.Windows.Forms.ListView();
			ch_Descr = new System.Windows.Forms.ColumnHeader();
			b_Save = new System.Windows.Forms.Button();
			b_Cancel = new System.Windows.Forms.Button();
			selectFile = new System.Windows.Forms.OpenFileDialog();
			saveFile = new System.Windows.Forms.SaveFileDialog();
			tabControl1.SuspendLayout();
			tp_General.SuspendLayout();
			tp_Narrative.SuspendLayout();
			tp_Employee.SuspendLayout();
			tp_Admin.SuspendLayout();
			tp_Files.SuspendLayout();
			SuspendLayout();
			// 
			// tabControl1
			// 
			tabControl1.Controls.Add(tp_General);
			tabControl1.Controls.Add(tp_Narrative);
			tabControl1.Controls.Add(tp_Employee);
			tabControl1.Controls.Add(tp_Admin);
			tabControl1.Controls.Add(tp_Files);
			resources.ApplyResources(tabControl1, "tabControl1");
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			// 
			// tp_General
			// 
			tp_General.Controls.Add(l_ReferTo);
			tp_General.Controls.Add(label7);
			tp_General.Controls.Add(dt_Appointment);
			tp_General.Controls.Add(b_ReferTo);
			tp_General.Controls.Add(label12);
			tp_General.Controls.Add(dt_FieldAction);
			tp_General.Controls.Add(label13);
			tp_General.Controls.Add(cb_FieldAction);
			tp_General.Controls.Add(t_OffenseOther);
			tp_General.Controls.Add(label6);
			tp_General.Controls.Add(label5);
			tp_General.Controls.Add(lv_Offenses);
			tp_General.Controls.Add(t_Summary);
			tp_General.Controls.Add(label2);
			tp_General.Controls.Add(label1);
			tp_General.Controls.Add(b_SelSupervisor);
			tp_General.Controls.Add(l_Supervisor);
			tp_General.Controls.Add(dt_Incident);
			tp_General.Controls.Add(dt_Report);
			tp_General.Controls.Add(label14);
			tp_General.Controls.Add(label11);
			resources.ApplyResources(tp_General, "tp_General");
			tp_General.Name = "tp_General";
			// 
			// l_ReferTo
			// 
			resources.ApplyResources(l_ReferTo, "l_ReferTo");
			l_ReferTo.Name = "l_ReferTo";
			// 
			// label7
			// 
			resources.ApplyResources(label7, "label7");
			label7.Name = "label7";
			// 
			// dt_Appointment
			// 
			dt_Appointment.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			resources.ApplyResources(dt_Appointment, "dt_Appointment");
			dt_Appointment.Name = "dt_Appointment";
			// 
			// b_ReferTo
			// 
			resources.ApplyResources(b_ReferTo, "b_ReferTo");
			b_ReferTo.Name = "b_ReferTo";
			b_ReferTo.Click += b_ReferTo_Click;
			// 
			// label12
			// 
			resources.ApplyResources(label12, "label12");
			label12.Name = "label12";
			// 
			// dt_FieldAction
			// 
			dt_FieldAction.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			resources.ApplyResources(dt_FieldAction, "dt_FieldAction");
			dt_FieldAction.Name = "dt_FieldAction";
			// 
			// label13
			// 
			resources.ApplyResources(label13, "label13");
			label13.Name = "label13";
			// 
			// cb_FieldAction
			// 
			cb_FieldAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cb_FieldAction.Items.AddRange(new object[] { resources.GetString("cb_FieldAction.Items"), resources.GetString("cb_FieldAction.Items1"), resources.GetString("cb_FieldAction.Items2") });
			resources.ApplyResources(cb_FieldAction, "cb_FieldAction");
			cb_FieldAction.Name = "cb_FieldAction";
			// 
			// t_OffenseOther
			// 
			resources.ApplyResources(t_OffenseOther, "t_OffenseOther");
			t_OffenseOther.Name = "t_OffenseOther";
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			// 
			// lv_Offenses
			// 
			resources.ApplyResources(lv_Offenses, "lv_Offenses");
			lv_Offenses.MultiColumn = true;
			lv_Offenses.Name = "lv_Offenses";
			// 
			// t_Summary
			// 
			t_Summary.AcceptsReturn = true;
			t_Summary.AcceptsTab = true;
			resources.ApplyResources(t_Summary, "t_Summary");
			t_Summary.Name = "t_Summary";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// b_SelSupervisor
			// 
			resources.ApplyResources(b_SelSupervisor, "b_SelSupervisor");
			b_SelSupervisor.Name = "b_SelSupervisor";
			b_SelSupervisor.Click += b_SelSupervisor_Click;
			// 
			// l_Supervisor
			// 
			resources.ApplyResources(l_Supervisor, "l_Supervisor");
			l_Supervisor.Name = "l_Supervisor";
			// 
			// dt_Incident
			// 
			resources.ApplyResources(dt_Incident, "dt_Incident");
			dt_Incident.Name = "dt_Incident";
			// 
			// dt_Report
			// 
			resources.ApplyResources(dt_Report, "dt_Report");
			dt_Report.Name = "dt_Report";
			// 
			// label14
			// 
			resources.ApplyResources(label14, "label14");
			label14.Name = "label14";
			// 
			// label11
			// 
			resources.ApplyResources(label11, "label11");
			label11.Name = "label11";
			// 
			// tp_Narrative
			// 
			tp_Narrative.Controls.Add(b_Comment);
			tp_Narrative.Controls.Add(t_Narrative);
			tp_Narrative.Controls.Add(label3);
			tp_Narrative.Controls.Add(label4);
			resources.ApplyResources(tp_Narrative, "tp_Narrative");
			tp_Narrative.Name = "tp_Narrative";
			// 
			// b_Comment
			// 
			resources.ApplyResources(b_Comment, "b_Comment");
			b_Comment.Name = "b_Comment";
			b_Comment.Click += b_Comment_Click;
			// 
			// t_Narrative
			// 
			t_Narrative.AcceptsReturn = true;
			t_Narrative.AcceptsTab = true;
			resources.ApplyResources(t_Narrative, "t_Narrative");
			t_Narrative.Name = "t_Narrative";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// tp_Employee
			// 
			tp_Employee.Controls.Add(rb_EmpAgreesNA);
			tp_Employee.Controls.Add(rb_EmpNotAgree);
			tp_Employee.Controls.Add(rb_EmpAgrees);
			tp_Employee.Controls.Add(t_Statement);
			tp_Employee.Controls.Add(label15);
			resources.ApplyResources(tp_Employee, "tp_Employee");
			tp_Employee.Name = "tp_Employee";
			// 
			// rb_EmpAgreesNA
			// 
			resources.ApplyResources(rb_EmpAgreesNA, "rb_EmpAgreesNA");
			rb_EmpAgreesNA.Name = "rb_EmpAgreesNA";
			// 
			// rb_EmpNotAgree
			// 
			resources.ApplyResources(rb_EmpNotAgree, "rb_EmpNotAgree");
			rb_EmpNotAgree.Name = "rb_EmpNotAgree";
			// 
			// rb_EmpAgrees
			// 
			resources.ApplyResources(rb_EmpAgrees, "rb_EmpAgrees");
			rb_EmpAgrees.Name = "rb_EmpAgrees";
			// 
			// t_Statement
			// 
			t_Statement.AcceptsReturn = true;
			t_Statement.AcceptsTab = true;
			resources.ApplyResources(t_Statement, "t_Statement");
			t_Statement.Name = "t_Statement";
			// 
			// label15
			// 
			resources.ApplyResources(label15, "label15");
			label15.Name = "label15";
			// 
			// tp_Admin
			// 
			tp_Admin.Controls.Add(label10);
			tp_Admin.Controls.Add(label9);
			tp_Admin.Controls.Add(dt_AdminAction);
			tp_Admin.Controls.Add(label8);
			tp_Admin.Controls.Add(cb_AdminAction);
			tp_Admin.Controls.Add(b_SelAdmin);
			tp_Admin.Controls.Add(l_Admin);
			tp_Admin.Controls.Add(t_Remarks);
			resources.ApplyResources(tp_Admin, "tp_Admin");
			tp_Admin.Name = "tp_Admin";
			// 
			// label10
			// 
			resources.ApplyResources(label10, "label10");
			label10.Name = "label10";
			// 
			// label9
			// 
			resources.ApplyResources(label9, "label9");
			label9.Name = "label9";
			// 
			// dt_AdminAction
			// 
			dt_AdminAction.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			resources.ApplyResources(dt_AdminAction, "dt_AdminAction");
			dt_AdminAction.Name = "dt_AdminAction";
			// 
			// label8
			// 
			resources.ApplyResources(label8, "label8");
			label8.Name = "label8";
			// 
			// cb_AdminAction
			// 
			cb_AdminAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cb_AdminAction.Items.AddRange(new object[] { resources.GetString("cb_AdminAction.Items"), resources.GetString("cb_AdminAction.Items1"), resources.GetString("cb_AdminAction.Items2"), resources.GetString("cb_AdminAction.Items3"), resources.GetString("cb_AdminAction.Items4"), resources.GetString("cb_AdminAction.Items5") });
			resources.ApplyResources(cb_AdminAction, "cb_AdminAction");
			cb_AdminAction.Name = "cb_AdminAction";
			// 
			// b_SelAdmin
			// 
			resources.ApplyResources(b_SelAdmin, "b_SelAdmin");
			b_SelAdmin.Name = "b_SelAdmin";
			b_SelAdmin.Click += b_SelAdmin_Click;
			// 
			// l_Admin
			// 
			resources.ApplyResources(l_Admin, "l_Admin");
			l_Admin.Name = "l_Admin";
			// 
			// t_Remarks
			// 
			t_Remarks.AcceptsReturn = true;
			t_Remarks.AcceptsTab = true;
			resources.ApplyResources(t_Remarks, "t_Remarks");
			t_Remarks.Name = "t_Remarks";
			// 
			// tp_Files
			// 
			tp_Files.Controls.Add(b_SaveFile);
			tp_Files.Controls.Add(b_Add);
			tp_Files.Controls.Add(lv_Files);
			resources.ApplyResources(tp_Files, "tp_Files");
			tp_Files.Name = "tp_Files";
			// 
			// b_SaveFile
			// 
			resources.ApplyResources(b_SaveFile, "b_SaveFile");
			b_SaveFile.Name = "b_SaveFile";
			b_SaveFile.Click += b_SaveFile_Click;
			// 
			// b_Add
			// 
			resources.ApplyResources(b_Add, "b_Add");
			b_Add.Name = "b_Add";
			b_Add.Click += b_Add_Click;
			// 
			// lv_Files
			// 
			lv_Files.Columns.AddRange(new ColumnHeader[] { ch_Descr });
			lv_Files.FullRowSelect = true;
			resources.ApplyResources(lv_Files, "lv_Files");
			lv_Files.Name = "lv_Files";
			lv_Files.UseCompatibleStateImageBehavior = false;
			lv_Files.View = System.Windows.Forms.View.Details;
			lv_Files.DoubleClick += lv_Files_DoubleClick;
			// 
			// ch_Descr
			// 
			resources.ApplyResources(ch_Descr, "ch_Descr");
			// 
			// b_Save
			// 
			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.Click += b_Save_Click;
			// 
			// b_Cancel
			// 
			b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.Name = "b_Cancel";
			// 
			// selectFile
			// 
			selectFile.Multiselect = true;
			// 
			// EditCounselingStatement
			// 
			AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			CancelButton = b_Cancel;
			ControlBox = false;
			Controls.Add(b_Cancel);
			Controls.Add(b_Save);
			Controls.Add(tabControl1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Name = "EditCounselingStatement";
			ShowInTaskbar = false;
			tabControl1.ResumeLayout(false);
			tp_General.ResumeLayout(false);
			tp_General.PerformLayout();
			tp_Narrative.ResumeLayout(false);
			tp_Narrative.PerformLayout();
			tp_Employee.ResumeLayout(false);
			tp_Employee.PerformLayout();
			tp_Admin.ResumeLayout(false);
			tp_Admin.PerformLayout();
			tp_Files.ResumeLayout(false);
			ResumeLayout(false);
		}
        #endregion

        #region Event Handlers
        /// <summary>
        /// Opens the employee picker preselected with the current supervisor; on Cancel the
        /// previous key and label stay as they are.
        /// </summary>
        private void b_SelSupervisor_Click(object sender, System.EventArgs e)
        {
            PickEmployee dialog = new PickEmployee(mConnMgr,
                                                   true,
                                                   mSupervisorKey);

            if (dialog.ShowDialog(this) == DialogResult.Cancel)
                return;

            mSupervisorKey = dialog.Selection;
            l_Supervisor.Text = dialog.SelectionName;
        }

        /// <summary>
        /// Same picker flow as the supervisor button, applied to the administrator key and label.
        /// </summary>
        private void b_SelAdmin_Click(object sender, System.EventArgs e)
        {
            PickEmployee dialog = new PickEmployee(mConnMgr,
                                                   true,
                                                   mAdminKey);

            if (dialog.ShowDialog(this) == DialogResult.Cancel)
                return;

            mAdminKey = dialog.Selection;
            l_Admin.Text = dialog.SelectionName;
        }

        /// <summary>
        /// Same picker flow, for the referral person. Whether this key is set later decides if
        /// serving books an appointment.
        /// </summary>
        private void b_ReferTo_Click(object sender, System.EventArgs e)
        {
            PickEmployee dialog = new PickEmployee(mConnMgr,
                                                   true,
                                                   mReferToKey);

            if (dialog.ShowDialog(this) == DialogResult.Cancel)
                return;

            mReferToKey = dialog.Selection;
            l_ReferTo.Text = dialog.SelectionName;
        }

        /// <summary>
        /// Writes the whole statement row. The INSERT ... SET form lets inserts and updates share
        /// one column list, and the WHERE clause and its parameters are added only when updating.
        /// </summary>
        protected void SaveGeneral()
        {
            string sql = mCounselStmtKey == null ? "INSERT" : "UPDATE";

            sql += " counselstmts SET FK_Employees=@FK_Employees,"
                + "Administrator=@Administrator,"
                + "ReferredTo=@ReferredTo,"
                + "Summary=@Summary,"
                + "Narrative=@Narrative,"
                + "ReportDate=@ReportDate,"
                + "IncidentDate=@IncidentDate,"
                + "Supervisor=@Supervisor,"
                + "OtherOffense=@OtherOffense,"
                + "Statement=@Statement,"
				+ "Remarks=@Remarks,"
				+ "EmpAgrees=@EmpAgrees,"
				+ "Served=@Served,"
				+ "Closed=@Closed,"
				+ "FieldAction=@FieldAction,"
				+ "FieldActionDate=@FieldActionDate,"
				+ "AdminAction=@AdminAction,"
				+ "AdminActionDate=@AdminActionDate,"
				+ "Appointment=@Appointment";

            if (mCounselStmtKey != null)
                sql += " WHERE " + PrimaryKey.WhereClause;

            NonQuery myDB = new NonQuery(mConnMgr, sql);

            if (mCounselStmtKey != null)
                mCounselStmtKey.AddWhereParms(myDB);

            myDB.AddInputParameter("@FK_Employees", mEmployeeKey);
            // Empty text boxes are stored as NULL, not as empty strings; the same rule applies to
            // the other text columns below.
            myDB.AddInputParameter("@Summary",      t_Summary.Text.Length == 0 ? null : t_Summary.Text);
            myDB.AddInputParameter("@Narrative",    t_Narrative.Text.Length == 0 ? null : t_Narrative.Text);
            myDB.AddInputParameter("@ReportDate",   dt_Report.Value);
            myDB.AddInputParameter("@IncidentDate", dt_Incident.Value);
            myDB.AddInputParameter("@Supervisor",   mSupervisorKey);
            myDB.AddInputParameter("@Administrator",mAdminKey);
            myDB.AddInputParameter("@ReferredTo",   mReferToKey);
			myDB.AddInputParameter("@Served", mServed);
			myDB.AddInputParameter("@Closed", mClosed);
            if (rb_EmpAgreesNA.Checked)
            {
                // The null is cast to PrimaryKey to pick an overload, which stores NULL for a
                // not-answered response.
                myDB.AddInputParameter("@EmpAgrees", (PrimaryKey)null);
            }
            else
            {
                myDB.AddInputParameter("@EmpAgrees", rb_EmpAgrees.Checked);
            }
            myDB.AddInputParameter(
                "@Statement", t_Statement.Text.Length == 0 ? null : t_Statement.Text);
            myDB.AddInputParameter(
                "@OtherOffense", t_OffenseOther.Text.Length == 0 ? null : t_OffenseOther.Text);
			// SelectedIndex is -1 when nothing is chosen, and that value is stored as-is.
			myDB.AddInputParameter("@FieldAction", cb_FieldAction.SelectedIndex);
			myDB.AddInputParameter("@AdminAction", cb_AdminAction.SelectedIndex);
			myDB.AddInputParameter("@FieldActionDate", dt_FieldAction.Value);
			myDB.AddInputParameter("@AdminActionDate", dt_AdminAction.Value);
			// The appointment and action dates are always written from the pickers, even when no
			// action or referral was chosen.
			myDB.AddInputParameter("@Appointment", dt_Appointment.Value);
			myDB.AddInputParameter("@Remarks", t_Remarks.Text.Length == 0 ? null : t_Remarks.Text);

            // For an insert, Run returns the new key and the form adopts it, so the steps that
            // follow can attach links and files to it.
            mCounselStmtKey = myDB.Run(mCounselStmtKey);
            myDB.Close();
        }

        /// <summary>
        /// Walks the checklist and touches the database only for items whose checked state differs
        /// from InitialCheck. Newly checked items are inserted as links and newly unchecked ones
        /// take the delete branch.
        /// </summary>
        protected void SaveOffenses()
        {
            string myQuery = "INSERT counseloffenses SET FK_Offenses=@FK_Offenses,"
                                                          + " FK_CounselStmts=@FK_CounselStmts";
            NonQuery myDB;

            foreach (PKListItem item in lv_Offenses.Items)
            {
                // Checked state is read from CheckedItems rather than from the item, because
                // CheckedListBox keeps it there.
                bool checkState = lv_Offenses.CheckedItems.Contains(item);

                if (checkState == true && item.InitialCheck == false)
                {
                    myDB = new NonQuery(mConnMgr, myQuery);
                    myDB.AddInputParameter("@FK_Offenses", item.Key);
                    myDB.AddInputParameter("@FK_CounselStmts", mCounselStmtKey);

                    // The item's key is replaced by the value Run returns for the inserted row.
                    item.Key = myDB.Run("counseloffenses");
                    myDB.Close();
                }
                else if (checkState == false && item.InitialCheck == true)
                {
                    string sql = "DELETE FROM counseloffenses WHERE " + PrimaryKey.WhereClause;
                    myDB = new NonQuery(mConnMgr, sql);
                    item.Key.AddWhereParms(myDB);

                    myDB.Run();
                    myDB.Close();
                }
            }
        }

        /// <summary>
        /// Stores each file picked in this session as a row holding its bytes. Nothing happens if
        /// there is no statement key yet or no files were added.
        /// </summary>
        protected void SaveFiles()
        {
            if (mCounselStmtKey == null)
                return;

            if (mNewFiles == null)
                return;

            string myQuery = "INSERT counselfiles SET"
                                                   + " FK_CounselStmts=@FK_CounselStmts,"
                                                   + "Data=@Data,"
                                                   + "Filename=@Filename,"
                                                   + "Descr=@Descr,"
												   + "FileDate=@FileDate";
            // One command object is reset and reused for every file.
            NonQuery myDB = new NonQuery(mConnMgr);
            byte[] myFileContents;
            FileListItem item;
            BinaryReader reader;

            foreach (object obj in mNewFiles)
            {
                item = obj as FileListItem;

                try
                {
                    FileStream myInput = item.FileInfo.Open(FileMode.Open, FileAccess.Read);
                    reader = new BinaryReader(myInput);
                    // The whole file is read into memory and sent as a single parameter.
                    myFileContents = reader.ReadBytes((int)item.FileInfo.Length);
                    reader.Close();

                    myDB.Reset(myQuery);
                    myDB.AddInputParameter("@FK_CounselStmts", mCounselStmtKey);
                    myDB.AddInputParameter("@Data", myFileContents);
                    myDB.AddInputParameter("@Filename", item.FileInfo.Name);
                    myDB.AddInputParameter("@Descr", item.Text);
					myDB.AddInputParameter("@FileDate", item.FileInfo.LastWriteTimeUtc);
					myDB.Run();

					// The event is recorded only after the insert succeeds; its text is the
					// summary, a line break, then the file description.
					HQ.Employee.RecordEvent(mEmployeeKey,
											mConnMgr,
											HQ.Employee.EEvents.eCSFileAdded,
											string.Format("{0}\r\n{1}", t_Summary.Text, item.Text),
											mCounselStmtKey,
											PrimaryKey.EOwner.eCounselingStmt);
                }
                catch
                {
                    // A failed file only shows this message, and the loop continues with the next
                    // file.
                    MessageBox.Show(this,
                        string.Format("An error occurred while adding the file {0}.  Make sure that you do "
                        + "not have the file open in another application and that the network is still "
                        + "connected.",
                        item.FileInfo.Name), "Error Adding File");
                }
            }

            myDB.Close();
        }

        /// <summary>
        /// The order matters: SaveGeneral must run first because it supplies the key the other two
        /// use for a new statement.
        /// </summary>
        protected void DoSave()
        {
            SaveGeneral();
            SaveOffenses();
            SaveFiles();
        }

        /// <summary>
        /// The local flags record what changed during this save, so the matching events can be
        /// written after DoSave, once the statement key exists.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            bool bCreated = false;
			bool bServed = false;
			bool bClosed = false;
			bool bPrint = false;

			bool bShowClosed = false;

			// When the statement is already both served and closed, the save-type dialog is
			// skipped entirely, so serving, closing and printing are not offered and the form
			// saves directly.
			if (!mServed || !mClosed)
			{
				bool canClose = mConnMgr.Allows(Permissions.kCloseCounselStmts);
				bool canServe = mConnMgr.Allows(Permissions.kServeCounselStmts);

				CounselingStatementSaveType dlgSave = new CounselingStatementSaveType(mServed,
                                                                                      canServe,
																					  mClosed,
                                                                                      canClose);

				// Cancelling here aborts the whole save and the form stays open.
				if (dlgSave.ShowDialog(this) == DialogResult.Cancel)
					return;

				bPrint = dlgSave.ShouldPrint;

				// The creation history entry is written before the row exists; the keyed creation
				// event is written after DoSave.
				if (mCounselStmtKey == null)
				{
					bCreated = true;
					HQ.Employee.AddHistoryEntry(mEmployeeKey,
											 mConnMgr,
											 HQ.Employee.EEvents.eCSCreated,
											 "Created Counseling Statement",
											 t_Summary.Text);
				}

				// Serving happens only once and only with permission; a statement that is already
				// served never reaches this branch again.
				if (mServed == false && canServe == true)
				{
					if (dlgSave.ShouldServe == true)
					{
						mServed = dlgSave.ShouldServe;

						bServed = true;
						HQ.Employee.AddHistoryEntry(mEmployeeKey,
												 mConnMgr,
												 HQ.Employee.EEvents.eCounselingStatement,
												 "Received counseling statement",
												 t_Summary.Text);

						// An appointment event and a receivable are created only when a referral
						// person is set, and both use the appointment picker's date.
						if (mReferToKey != null)
						{
							HQ.Employee.RecordEvent(mEmployeeKey,
												 mConnMgr,
												 HQ.Employee.EEvents.eCounselingAppointment,
												 dt_Appointment.Value,
												 dt_Appointment.Value);
							Define_Receivables.CreateReceivedForOption(
								mConnMgr,
								Define_Receivables.EOptions.eReportDiscipline,
								mEmployeeKey,
								DateTime.Today,
								dt_Appointment.Value,
								true,
								false,
								t_Summary.Text);
						}
					}
				}
				// Closing follows the same rule as serving: once only, and only with permission.
				if (mClosed == false && canClose == true)
				{
					if (dlgSave.ShouldClose == true)
					{
						bShowClosed = true;
						bClosed = dlgSave.ShouldClose;
						mClosed = bClosed;
					}
				}
			}

            DoSave();

            // Exactly one of created or updated is logged for each save, using the key DoSave just
            // produced.
            if (bCreated == true)
				HQ.Employee.RecordEvent(mEmployeeKey,
									 mConnMgr,
									 HQ.Employee.EEvents.eCSCreated,
									 t_Summary.Text,
									 mCounselStmtKey,
									 PrimaryKey.EOwner.eCounselingStmt);
			else
				HQ.Employee.RecordEvent(mEmployeeKey,
									 mConnMgr,
									 HQ.Employee.EEvents.eCSUpdated,
									 t_Summary.Text,
									 mCounselStmtKey,
									 PrimaryKey.EOwner.eCounselingStmt);

			if (bServed == true)
				HQ.Employee.RecordEvent(mEmployeeKey,
									 mConnMgr,
									 HQ.Employee.EEvents.eCSServed,
									 t_Summary.Text,
									 mCounselStmtKey,
									 PrimaryKey.EOwner.eCounselingStmt);

			if (bClosed == true)
				HQ.Employee.RecordEvent(mEmployeeKey,
									 mConnMgr,
									 HQ.Employee.EEvents.eCSClosed,
									 t_Summary.Text,
									 mCounselStmtKey,
									 PrimaryKey.EOwner.eCounselingStmt);

			if (bPrint == true)
				HQ.Employee.PrintCounselingStatement(mConnMgr, mCounselStmtKey, true);

			// bShowClosed is set only when this save performed the close, so the status follow-up
			// cannot repeat on later saves.
			if (bShowClosed && mClosed == true)
			{
				if (mConnMgr.Allows(Permissions.kEmployee_Status))
				{
					// The admin action is matched by its position from the end of the list. With
					// the six designer items, Count - 2 is index 4, which terminates the employee,
					// and Count - 3 is index 3, which opens a suspension leave dialog.
					if (cb_AdminAction.SelectedIndex == cb_AdminAction.Items.Count - 2)
					{
						Employee.EStatus oldStatus;
						DateTime termDate;
						bool bVacation;
						// The previous status, termination date and vacation values are returned
						// but not used here.
						HQ.Employee.Terminate(mConnMgr, mEmployeeKey, out oldStatus, out termDate, out bVacation);
					}
					else if (cb_AdminAction.SelectedIndex == cb_AdminAction.Items.Count - 3)
					{
						EditLeave dlgLeave = new EditLeave(mConnMgr, mEmployeeKey);
						dlgLeave.Comments = "Suspension resulting from counseling statement: " + t_Summary.Text;
						dlgLeave.LeaveType = HQ.Leave.EType.eSuspension;
						dlgLeave.ShowDialog(this);
					}
				}
			}

            // OK is set only after every step above has run, and the form then closes itself.
            DialogResult = DialogResult.OK;
            Close();
        }

		private void ShowGroupIntegrationDialog()
		{
			string sql = "SELECT PK_Index, Name FROM empgroups WHERE NOT((Options & @Options)=0)";

			Query myDB = new Query(mConnMgr, sql, "empgroups", false);

			myDB.AddInputParameter("@Options", (object)16);

			DataTable myTable = myDB.Run();
			myDB.Close();

			if (myTable.Rows.Count == 0)
				return;

			PKListDialog dlg = new PKListDialog("Group Integration", "Select the groups to add this employee to:", true);
			dlg.Checkboxes = true;
			dlg.AddColumn("Group");

			foreach (DataRow aRow in myTable.Rows)
			{
				dlg.AddRow(aRow, aRow["Name"] as string, false);
			}

			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			foreach (PKListItem item in dlg.GetSelection())
			{
				Groups.AddGroupMem(mConnMgr, item.Key, mEmployeeKey, null);
			}
		}

		/// <summary>
		/// Appends one stamped comment to the stored narrative. Because it rebuilds from
		/// mOrigNarrative, running it twice shows only the latest comment, not both.
		/// </summary>
		private void b_Comment_Click(object sender, System.EventArgs e)
		{
			GetComment myComment = new GetComment(GetComment.EButtonStyle.eOKCancel,
												  "Add a comment",
												  "Please enter your comment below:",
												  mNewComment);

			if (myComment.ShowDialog(this) == DialogResult.Cancel)
				return;

			mNewComment = myComment.Comment;
			// The stamp is a blank line, the current short date and time, the user name, then a
			// dashed line and the comment text.
			t_Narrative.Text = mOrigNarrative + "\r\n\r\n" + DateTime.Now.ToShortDateString() + " "
							   + DateTime.Now.ToShortTimeString() + " - " + mConnMgr.UserName + "\r\n"
							   + "--------------------\r\n" + mNewComment;
		}

        /// <summary>
        /// Each selected file gets its own description prompt. Cancelling a prompt skips only that
        /// file, and files are only queued here; they are stored when the statement is saved.
        /// </summary>
        private void b_Add_Click(object sender, System.EventArgs e)
        {
            if (selectFile.ShowDialog(this) == DialogResult.Cancel)
                return;

            foreach (string aFile in selectFile.FileNames)
            {
                GetComment myComment = new GetComment(GetComment.EButtonStyle.eOKCancel,
                                                      "File Description",
                                                      "Please provide a short description for the file '"
                                                      + aFile + "'");

                if (myComment.ShowDialog(this) == DialogResult.Cancel)
                    continue;

                if (mNewFiles == null)
                    mNewFiles = new ArrayList();

                string str = myComment.Comment;
                // An empty description falls back to the bare file name, for example
                // C:\docs\report.pdf becomes report.pdf.
                if (str.Length == 0)
                    str = new FileInfo(aFile).Name;
                FileListItem item = new FileListItem(str, new FileInfo(aFile));
                mNewFiles.Add(item);
                lv_Files.Items.Add(item);
            }
        }

        /// <summary>
        /// Saves the selected stored files to disk. Items without a key are skipped, and all the
        /// rows are fetched with one IN query.
        /// </summary>
        private void b_SaveFile_Click(object sender, System.EventArgs e)
        {
            if (lv_Files.SelectedItems.Count == 0)
                return;

			List<PrimaryKey> fileKeys = new List<PrimaryKey>(lv_Files.SelectedItems.Count);
			foreach(FileListItem fli in lv_Files.SelectedItems)
			{
				if (fli.Key != null)
				{
					fileKeys.Add(fli.Key);
				}
			}
			if (fileKeys.Count == 0)
				return;

			string sql = "SELECT Data,Filename FROM counselfiles WHERE PK_Index IN " + PrimaryKey.BuildList(fileKeys, false);

			Query myDB = new Query(mConnMgr, sql, "counselfiles", false);
            DataTable myTable = myDB.Run();
            myDB.Close();

            foreach (DataRow aRow in myTable.Rows)
            {
                if (!aRow.IsNull("Data"))
                {
                    byte[] data = (byte[])aRow["Data"];
                    bool done;

                    do
                    {
                        done = true;
                        // The save dialog is prefilled with the stored file name, and cancelling
                        // it skips that file.
                        saveFile.FileName = aRow["Filename"] as string;

                        if (saveFile.ShowDialog(this) != DialogResult.Cancel)
                        {
                            try
                            {
                                // CreateNew throws when the target already exists, which leads to
                                // the retry prompt below rather than an overwrite.
                                FileStream myFile = new FileStream(saveFile.FileName, FileMode.CreateNew);

                                // Write the data to the file.
                                myFile.Write(data, 0, data.Length);

                                // Set the stream position to the beginning of the file.
                                myFile.Seek(0, SeekOrigin.Begin);

                                // Close the file.
                                myFile.Close();
                            }
                            catch (Exception excep)
                            {
                                switch (MessageBox.Show(this,
                                    "Error saving file.  Do you want to try saving this file again?\r\n\r\n"
                                    + excep.Message,
                                    "Error", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error))
                                {
                                    // Abort stops all remaining files, Retry shows the save dialog
                                    // again for this file, and Ignore moves on to the next file.
                                    case DialogResult.Abort:
                                        return;
                                    case DialogResult.Retry:
                                        done = false;
                                        break;
                                    case DialogResult.Ignore:
                                        done = true;
                                        break;
                                }
                            }
                        }
                    }
                    while (!done);
                }
            }
        }

        /// <summary>
        /// Opens the first selected stored file by writing a read-only copy to the temp folder and
        /// handing it to the shell. Unsaved items and any exception end it quietly with no message.
        /// </summary>
        protected void DoOpen()
        {
            if (lv_Files.SelectedItems.Count == 0)
                return;

            FileListItem myFile = (FileListItem)lv_Files.SelectedItems[0];

            if (myFile.Key == null)
                return;

            try
            {
                string sql = "SELECT Data,Filename FROM counselfiles WHERE " + PrimaryKey.WhereClause;
                Query myDB = new Query(mConnMgr, sql, "counselfiles", false);
                myFile.Key.AddWhereParms(myDB);

                DataTable myTable = myDB.Run();
                myDB.Close();

                // Anything other than exactly one row is treated as nothing to open.
                if (myTable.Rows.Count != 1)
                    return;

                DataRow myRow = myTable.Rows[0];
                if (myRow.IsNull("Data"))
                    return;

                byte[] data = (byte[])myRow["Data"];
                string fileName = Path.GetTempPath() + (myRow["Filename"] as string);
                FileInfo newInfo = new FileInfo(fileName);

                // An earlier open leaves the copy read-only, so the attribute is cleared first to
                // let FileMode.Create overwrite it.
                if (newInfo.Exists)
                    newInfo.Attributes = FileAttributes.Normal;

                FileStream myStream = new FileStream(fileName, FileMode.Create);
                myStream.Write(data, 0, data.Length);
                myStream.Seek(0, SeekOrigin.Begin);
                myStream.Close();

                // The copy is marked read-only before launching, so edits made in the viewer are
                // not mistaken for changes to the stored file.
                newInfo.Attributes = FileAttributes.ReadOnly;
                Process.Start(new ProcessStartInfo(newInfo.FullName) { UseShellExecute = true });
            }
            catch
            { }
        }

        private void lv_Files_DoubleClick(object sender, System.EventArgs e)
        {
            DoOpen();
        }
        #endregion

        /// <summary>
        /// A list item that either wraps a local file chosen in this session, carrying FileInfo for
        /// SaveFiles, or a stored row, carrying the row's key for opening and saving to disk.
        /// </summary>
        private class FileListItem : PKListItem
        {
            #region Fields
            private FileInfo mInfo;
            #endregion // Fields

            #region Construction
            public FileListItem(string inDescr, FileInfo inInfo)
                : base(inDescr)
            {
                mInfo = inInfo;
            }

            /// <summary>
            /// Row-built items have a null FileInfo, so only items from mNewFiles may be passed to
            /// SaveFiles.
            /// </summary>
            public FileListItem(DataRow inRow, string inDescr)
                : base(inRow, inDescr)
            {
                mInfo = null;
            }
            #endregion // Construction

            #region Properties
            public FileInfo FileInfo
            {
                get { return mInfo; }
            }
            #endregion // Properties
        }
    }
}
