/*
 * Shows a dialog for filing a new bug report. The constructor hides the priority and severity
 * pickers unless the connection grants the bug tracker permission, then fills the project list and
 * the module list for the selected project. Changing the project reloads the modules, and the
 * severity radio buttons preset the priority and severity combo boxes, even when those boxes are
 * hidden. Saving checks the inputs, inserts a bugreports row, copies the new key's index into its
 * BugNum column, records an added-bug event and closes the dialog with an OK result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.ActionSys;

namespace HQ.DevSupport {
    public class NewBug : Form {
        /// <summary>
        /// Connection used for every query here, for the permission check and for the reporting
        /// user's key.
        /// </summary>
        ConnMgr mConnMgr;
        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label2;
        private TextBox t_Descr;
        private Label label3;
        private TextBox t_Details;
        private Label label4;
        private Label label5;
        private ComboBox cb_Module;
        private GroupBox groupBox1;
        private RadioButton rb_SevModerate;
        private RadioButton rb_SevCritical;
        private RadioButton rb_SevShowStopper;
        private RadioButton rb_SevWishList;
        private RadioButton rb_SevCosmetic;
        private Button b_Save;
        private Button b_Cancel;
        private ComboBox cb_Project;
        private Label label8;
        private Label l_Severity;
        private ComboBox cb_Severity;
        private ComboBox cb_Priority;
        private Label l_Priority;
        private PictureBox pictureBox1;

        /// <summary>
        /// InitializeComponent must run first, because it creates the controls used below and wires
        /// the project change handler that LoadModules relies on. inDefProjectKey may be null, and
        /// then the project whose DefSel flag is set gets preselected.
        /// </summary>
        public NewBug(ConnMgr inConnMgr, PrimaryKey inDefProjectKey) {
            InitializeComponent();
            MainForm.SetupEditMenu(this);
            mConnMgr = inConnMgr;
            // Without the permission, only the priority and severity labels and combo boxes are
            // hidden; the radio buttons stay visible and still set the hidden boxes.
            bool lAllowed = mConnMgr.Allows(Permissions.kBugTracker);
            l_Priority.Visible = lAllowed;
            l_Severity.Visible = lAllowed;
            cb_Priority.Visible = lAllowed;
            cb_Severity.Visible = lAllowed;
            PrepareForNew(inDefProjectKey);
        }

        private void PrepareForNew(PrimaryKey inDefProjectKey) {
            LoadProjects(inDefProjectKey);
            LoadModules();
        }

        /// <summary>
        /// Fills cb_Project with active projects sorted by name. It selects the first row whose key
        /// equals inDefSel or, when inDefSel is null, the first row whose DefSel flag is true. If
        /// neither matches, nothing is selected, so the module list stays empty and saving is
        /// refused.
        /// </summary>
        private void LoadProjects(PrimaryKey inDefSel) {
            string lSql = "SELECT PK_Index, Name, DefSel FROM bugprojects WHERE Active=@Active ORDER BY Name";
            Query lQuery = new Query(mConnMgr, lSql, "bugprojects");
            lQuery.AddInputParameter("@Active", true);
            DataTable lDataTable = lQuery.Run();
            lQuery.Close();
            PKListItem lDefSelItem = null;
            foreach (DataRow lRow in lDataTable.Rows) {
                PKListItem lItem = new PKListItem(lRow, lRow["Name"] as string);
                cb_Project.Items.Add(lItem);
                if (lDefSelItem == null) {
                    if (lItem.Key == inDefSel)
                        lDefSelItem = lItem;
                    else if (inDefSel == null && Query.ExtractBool(lRow, "DefSel", false))
                        lDefSelItem = lItem;
                }
            }
            // Setting SelectedItem raises SelectedIndexChanged, so LoadModules already runs for
            // this project here, before PrepareForNew calls it again.
            if (lDefSelItem != null)
                cb_Project.SelectedItem = lDefSelItem;
        }

        /// <summary>
        /// Rebuilds cb_Module from the selected project's active modules. Clear comes first because
        /// this runs on every project change; without it, the list would keep the previous
        /// project's modules.
        /// </summary>
        private void LoadModules() {
            cb_Module.Items.Clear();
            if (cb_Project.SelectedItem == null)
                return;
            PKListItem lProject = (PKListItem) cb_Project.SelectedItem;
            string lSql = "SELECT PK_Index, Name FROM bugmodules WHERE Active=@Active AND FK_BugProjects=@FK_BugProjects ORDER BY Name";
            Query lQuery = new Query(mConnMgr, lSql, "bugmodules");
            lQuery.AddInputParameter("@FK_BugProjects", lProject.Key);
            lQuery.AddInputParameter("@Active", true);
            DataTable lDataTable = lQuery.Run();
            lQuery.Close();
            PKListItem lDefSelItem = null;
            foreach (DataRow lRow in lDataTable.Rows) {
                lProject = new PKListItem(lRow, lRow["Name"] as string);
                cb_Module.Items.Add(lProject);
            }
            // A project with exactly one active module gets that module selected automatically.
            // With two or more modules the user must choose one, because saving requires a module.
            if (lDefSelItem != null)
                cb_Module.SelectedItem = lDefSelItem;
            else if (cb_Module.Items.Count == 1)
                cb_Module.SelectedIndex = 0;
        }

        /// <summary>
        /// Validation stops at the first failing check and shows a message without closing the
        /// dialog, so the user can fix the field and press Save again.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e) {
            // Each text needs at least five characters: "abc" (length 3) is rejected and "crash"
            // (length 5) passes.
            if (t_Descr.Text.Length < 5) {
                MessageBox.Show(this, "Please enter a description before saving.", "Save Report");
                return;
            }
            if (t_Details.Text.Length < 5) {
                MessageBox.Show(this, "Please enter the details of the report before saving.", "Save Report");
                return;
            }
            if (cb_Project.SelectedItem == null) {
                MessageBox.Show(this, "Please select a project before saving.", "Save Report");
                return;
            }
            if (cb_Module.SelectedItem == null) {
                MessageBox.Show(this, "Please select a module before saving.", "Save Report");
                return;
            }
            PrimaryKey lProject = ((PKListItem) cb_Project.SelectedItem).Key;
            PrimaryKey lModule = ((PKListItem) cb_Module.SelectedItem).Key;
            Bugs.EPriority lPriority = Bugs.EPriority.eUnknown;
            Bugs.ESeverity lSeverity = Bugs.ESeverity.eUnknown;
            // Positions map to enum values in the order the items are added in
            // InitializeComponent. An index of -1 means nothing is picked and keeps the unknown
            // value.
            switch (cb_Priority.SelectedIndex) {
                case (-1):
                    lPriority = Bugs.EPriority.eUnknown;
                    break;
                case 0:
                    lPriority = Bugs.EPriority.eImmediate;
                    break;
                case 1:
                    lPriority = Bugs.EPriority.eModerate;
                    break;
                case 2:
                    lPriority = Bugs.EPriority.eLongTerm;
                    break;
                case 3:
                    lPriority = Bugs.EPriority.eOnHold;
                    break;
            }
            switch (cb_Severity.SelectedIndex) {
                case (-1):
                    lSeverity = Bugs.ESeverity.eUnknown;
                    break;
                case 0:
                    lSeverity = Bugs.ESeverity.eShowStopper;
                    break;
                case 1:
                    lSeverity = Bugs.ESeverity.eCritical;
                    break;
                case 2:
                    lSeverity = Bugs.ESeverity.eModerate;
                    break;
                case 3:
                    lSeverity = Bugs.ESeverity.eMinor;
                    break;
                case 4:
                    lSeverity = Bugs.ESeverity.eCosmetic;
                    break;
                case 5:
                    lSeverity = Bugs.ESeverity.eMissingFeature;
                    break;
                case 6:
                    lSeverity = Bugs.ESeverity.eOpenWorkItem;
                    break;
                case 7:
                    lSeverity = Bugs.ESeverity.eWishList;
                    break;
            }
            // Both enum values are compared with zero. A save therefore needs a usable choice in
            // each combo box, made either directly or through a radio button.
            if (lPriority == 0 || lSeverity == 0) {
                MessageBox.Show(this, "Please select a severity before saving.", "Save Report");
                return;
            }
            // Status is always written as the fixed code 20. The reporter comes from the
            // connection, and the report date is this machine's local time.
            string lSql = "INSERT bugreports SET FK_Projects=@FK_Projects, FK_Modules=@FK_Modules, Priority=@Priority, Severity=@Severity, Status=@Status, ReportedBy=@ReportedBy, Descr=@Descr, Details=@Details, ReportDate=@ReportDate";
            NonQuery lQuery = new NonQuery(mConnMgr, lSql);
            lQuery.AddInputParameter("@FK_Projects", lProject);
            lQuery.AddInputParameter("@FK_Modules", lModule);
            lQuery.AddInputParameter("@Priority", (int) lPriority);
            lQuery.AddInputParameter("@Severity", (int) lSeverity);
            lQuery.AddInputParameter("@Status", 20);
            lQuery.AddInputParameter("@ReportedBy", mConnMgr.UserKey);
            lQuery.AddInputParameter("@Descr", t_Descr.Text);
            lQuery.AddInputParameter("@Details", t_Details.Text);
            lQuery.AddInputParameter("@ReportDate", DateTime.Now);

            // Run with a table name returns the inserted row's primary key, which both the
            // following update and the event need.
            PrimaryKey lNewkey = lQuery.Run("bugreports");
            lQuery.Close();
            // BugNum is set in a second statement because its value, the new key's Index, is only
            // known after the insert.
            lSql = "UPDATE bugreports SET BugNum=@BugNum WHERE " + PrimaryKey.WhereClause;
            lQuery = new NonQuery(mConnMgr, lSql);
            lNewkey.AddWhereParms(lQuery);
            lQuery.AddInputParameter("@BugNum", lNewkey.Index);
            lQuery.Run();
            lQuery.Close();
            // The added-bug event is recorded only after both statements have run.
            Event lEvent = new Event(Bugs.EBugReportEvents.eBugAdded, lNewkey);
            lEvent.Save(mConnMgr);

            // OK tells the caller that a report was stored. A Cancel result comes from b_Cancel's
            // DialogResult property instead.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cb_Project_SelectedIndexChanged(object sender, EventArgs e) {
            LoadModules();
        }

        /// <summary>
        /// Each severity radio button presets both combo boxes by position. ShowStopper selects
        /// priority 0 (eImmediate) and severity 0 (eShowStopper).
        /// </summary>
        private void rb_SevShowStopper_CheckedChanged(object sender, EventArgs e) {
            cb_Priority.SelectedIndex = 0;
            cb_Severity.SelectedIndex = 0;
        }

        private void rb_SevCritical_CheckedChanged(object sender, EventArgs e) {
            cb_Priority.SelectedIndex = 0;
            cb_Severity.SelectedIndex = 1;
        }

        /// <summary>
        /// The other radio handlers follow the same pattern with different positions. For example,
        /// Moderate picks priority 1 (eModerate) and severity 2 (eModerate).
        /// </summary>
        private void rb_SevModerate_CheckedChanged(object sender, EventArgs e) {
            cb_Priority.SelectedIndex = 1;
            cb_Severity.SelectedIndex = 2;
        }

        private void rb_SevCosmetic_CheckedChanged(object sender, EventArgs e) {
            cb_Priority.SelectedIndex = 1;
            cb_Severity.SelectedIndex = 3;
        }

        private void rb_SevWishList_CheckedChanged(object sender, EventArgs e) {
            cb_Priority.SelectedIndex = 2;
            cb_Severity.SelectedIndex = 6;
        }

        /// <summary>
        /// The designer container is disposed only on an explicit Dispose call, not during
        /// finalization.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The eight cb_Severity items and the four cb_Priority items must stay in the order the
        /// switches in b_Save_Click expect. Enter triggers Save through AcceptButton, except inside
        /// t_Details, which accepts Return and Tab. The form has no title-bar control box, and
        /// Escape triggers Cancel through CancelButton.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewBug));
            label1 = new Label();
            label2 = new Label();
            t_Descr = new TextBox();
            label3 = new Label();
            t_Details = new TextBox();
            label4 = new Label();
            label5 = new Label();
            cb_Module = new ComboBox();
            groupBox1 = new GroupBox();
            rb_SevWishList = new RadioButton();
            rb_SevCosmetic = new RadioButton();
            rb_SevModerate = new RadioButton();
            rb_SevCritical = new RadioButton();
            rb_SevShowStopper = new RadioButton();
            b_Save = new Button();
            b_Cancel = new Button();
            cb_Project = new ComboBox();
            label8 = new Label();
            l_Severity = new Label();
            cb_Severity = new ComboBox();
            cb_Priority = new ComboBox();
            l_Priority = new Label();
            pictureBox1 = new PictureBox();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (pictureBox1)).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // t_Descr
            // 
            resources.ApplyResources(t_Descr, "t_Descr");
            t_Descr.Name = "t_Descr";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // t_Details
            // 
            t_Details.AcceptsReturn = true;
            t_Details.AcceptsTab = true;
            resources.ApplyResources(t_Details, "t_Details");
            t_Details.HideSelection = false;
            t_Details.Name = "t_Details";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // cb_Module
            // 
            resources.ApplyResources(cb_Module, "cb_Module");
            cb_Module.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Module.FormattingEnabled = true;
            cb_Module.Name = "cb_Module";
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(rb_SevWishList);
            groupBox1.Controls.Add(rb_SevCosmetic);
            groupBox1.Controls.Add(rb_SevModerate);
            groupBox1.Controls.Add(rb_SevCritical);
            groupBox1.Controls.Add(rb_SevShowStopper);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // rb_SevWishList
            // 
            resources.ApplyResources(rb_SevWishList, "rb_SevWishList");
            rb_SevWishList.Name = "rb_SevWishList";
            rb_SevWishList.TabStop = true;
            rb_SevWishList.UseVisualStyleBackColor = true;
            rb_SevWishList.CheckedChanged += rb_SevWishList_CheckedChanged;
            // 
            // rb_SevCosmetic
            // 
            resources.ApplyResources(rb_SevCosmetic, "rb_SevCosmetic");
            rb_SevCosmetic.Name = "rb_SevCosmetic";
            rb_SevCosmetic.TabStop = true;
            rb_SevCosmetic.UseVisualStyleBackColor = true;
            rb_SevCosmetic.CheckedChanged += rb_SevCosmetic_CheckedChanged;
            // 
            // rb_SevModerate
            // 
            resources.ApplyResources(rb_SevModerate, "rb_SevModerate");
            rb_SevModerate.Name = "rb_SevModerate";
            rb_SevModerate.TabStop = true;
            rb_SevModerate.UseVisualStyleBackColor = true;
            rb_SevModerate.CheckedChanged += rb_SevModerate_CheckedChanged;
            // 
            // rb_SevCritical
            // 
            resources.ApplyResources(rb_SevCritical, "rb_SevCritical");
            rb_SevCritical.Name = "rb_SevCritical";
            rb_SevCritical.TabStop = true;
            rb_SevCritical.UseVisualStyleBackColor = true;
            rb_SevCritical.CheckedChanged += rb_SevCritical_CheckedChanged;
            // 
            // rb_SevShowStopper
            // 
            resources.ApplyResources(rb_SevShowStopper, "rb_SevShowStopper");
            rb_SevShowStopper.Name = "rb_SevShowStopper";
            rb_SevShowStopper.TabStop = true;
            rb_SevShowStopper.UseVisualStyleBackColor = true;
            rb_SevShowStopper.CheckedChanged += rb_SevShowStopper_CheckedChanged;
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.UseVisualStyleBackColor = true;
            b_Save.Click += b_Save_Click;
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.UseVisualStyleBackColor = true;
            // 
            // cb_Project
            // 
            resources.ApplyResources(cb_Project, "cb_Project");
            cb_Project.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Project.FormattingEnabled = true;
            cb_Project.Name = "cb_Project";
            cb_Project.SelectedIndexChanged += cb_Project_SelectedIndexChanged;
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // l_Severity
            // 
            resources.ApplyResources(l_Severity, "l_Severity");
            l_Severity.Name = "l_Severity";
            // 
            // cb_Severity
            // 
            resources.ApplyResources(cb_Severity, "cb_Severity");
            cb_Severity.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Severity.FormattingEnabled = true;
            cb_Severity.Items.AddRange(new object[] { resources.GetString("cb_Severity.Items"), resources.GetString("cb_Severity.Items1"), resources.GetString("cb_Severity.Items2"), resources.GetString("cb_Severity.Items3"), resources.GetString("cb_Severity.Items4"), resources.GetString("cb_Severity.Items5"), resources.GetString("cb_Severity.Items6"), resources.GetString("cb_Severity.Items7") });
            cb_Severity.Name = "cb_Severity";
            // 
            // cb_Priority
            // 
            resources.ApplyResources(cb_Priority, "cb_Priority");
            cb_Priority.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Priority.FormattingEnabled = true;
            cb_Priority.Items.AddRange(new object[] { resources.GetString("cb_Priority.Items"), resources.GetString("cb_Priority.Items1"), resources.GetString("cb_Priority.Items2"), resources.GetString("cb_Priority.Items3") });
            cb_Priority.Name = "cb_Priority";
            // 
            // l_Priority
            // 
            resources.ApplyResources(l_Priority, "l_Priority");
            l_Priority.Name = "l_Priority";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // NewBug
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(pictureBox1);
            Controls.Add(l_Severity);
            Controls.Add(cb_Severity);
            Controls.Add(cb_Priority);
            Controls.Add(l_Priority);
            Controls.Add(cb_Project);
            Controls.Add(label8);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(groupBox1);
            Controls.Add(cb_Module);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(t_Details);
            Controls.Add(label3);
            Controls.Add(t_Descr);
            Controls.Add(label2);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "NewBug";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (pictureBox1)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
