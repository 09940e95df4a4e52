/*
 * Windows Forms dialog that loads one bug report by its key, shows it for editing and writes the
 * changes back. The constructor builds the controls and then calls LoadData. LoadData fills the
 * project list before matching the stored project, and matching a project loads that project's
 * modules before the stored module is matched. Saving checks that a project and a module are
 * chosen and maps the combo indexes back to enums. It then updates the row, records a note listing
 * the priority and severity changes, and closes with OK.
 */
using System;
using System.Text;
using System.Windows.Forms;



namespace HQ.DevSupport
{
   public class EditReport : Form
   {
      private ConnMgr mConnMgr;
      /// <summary>
      /// Report passed in by the caller. LoadData refreshes it from the database row, and
      /// b_Save_Click writes the chosen priority and severity into it.
      /// </summary>
      private BugReport mReport;

      private System.ComponentModel.IContainer components;
      private Button b_Cancel;
      private Button b_Save;
      private ComboBox cb_Module;
      private Label label5;
      private TextBox t_Details;
      private Label label3;
      private TextBox t_Descr;
      private Label label2;
      private Label label1;
      private ComboBox cb_Priority;
      private ComboBox cb_Severity;
      private Label label4;
      private Label label6;
      private TextBox t_Notes;
      private Label label7;
      private Label l_Status;
      private Button b_AddNote;
      private ComboBox cb_Project;
      private Label label8;
      private PictureBox pictureBox1;
      private Button b_Docs;

      public EditReport(ConnMgr inConnMgr, BugReport inReport)
      {
         // Must run before LoadData, which fills and selects items in the combo boxes created
         // here.
         InitializeComponent();
         MainForm.SetupEditMenu(this);

         mConnMgr = inConnMgr;
         mReport = inReport;
         LoadData();
      }



      private void LoadData()
      {
         LoadProjects();
         // The LEFT JOIN keeps the report even when ClosedBy matches no user, in which case
         // ClosedByName is null.
         string sql = "SELECT bugreports.*, ClosedByTable.FullName AS ClosedByName FROM bugreports "
            + "LEFT JOIN users AS ClosedByTable ON bugreports.ClosedBy=ClosedByTable.PK_Index "
            + "WHERE bugreports." + PrimaryKey.WhereClause;
         var qry = new Query(mConnMgr, sql, "bugreports", false);
         mReport.ReportKey.AddWhereParms(qry);
         var table = qry.Run();
         qry.Close();
         // Anything other than exactly one row leaves every field empty and loads no notes.
         if(table.Rows.Count != 1)
            return;
         var row = table.Rows[0];


         // Runs before the switches below because they read Priority, Severity, Status and
         // ClosedCode from mReport.
         mReport.Update(row);
         t_Descr.Text = row["Descr"] as string;
         t_Details.Text = row["Details"] as string;


         // Indexes follow the item order set in InitializeComponent, and b_Save_Click uses the
         // inverse mapping, so both must change together. eUnknown clears the selection.
         switch(mReport.Priority) {
            case Bugs.EPriority.eUnknown: cb_Priority.SelectedIndex = -1; break;
            case Bugs.EPriority.eImmediate: cb_Priority.SelectedIndex = 0; break;
            case Bugs.EPriority.eModerate: cb_Priority.SelectedIndex = 1; break;
            case Bugs.EPriority.eLongTerm: cb_Priority.SelectedIndex = 2; break;
            case Bugs.EPriority.eOnHold: cb_Priority.SelectedIndex = 3; break;
         }


         // Eight severities map to indexes 0–7 in the same order b_Save_Click reads them back.
         switch(mReport.Severity) {
            case Bugs.ESeverity.eUnknown: cb_Severity.SelectedIndex = -1; break;
            case Bugs.ESeverity.eShowStopper: cb_Severity.SelectedIndex = 0; break;
            case Bugs.ESeverity.eCritical: cb_Severity.SelectedIndex = 1; break;
            case Bugs.ESeverity.eModerate: cb_Severity.SelectedIndex = 2; break;
            case Bugs.ESeverity.eMinor: cb_Severity.SelectedIndex = 3; break;
            case Bugs.ESeverity.eCosmetic: cb_Severity.SelectedIndex = 4; break;
            case Bugs.ESeverity.eMissingFeature: cb_Severity.SelectedIndex = 5; break;
            case Bugs.ESeverity.eOpenWorkItem: cb_Severity.SelectedIndex = 6; break;
            case Bugs.ESeverity.eWishList: cb_Severity.SelectedIndex = 7; break;

         }



         // For BugNum 12 closed as fixed this becomes "12:  <status> as <code> by <name> in
         // Version <FixedVers>". Other closed codes omit the version part.
         l_Status.Text = $"{row["BugNum"]}:  {Bugs.Status(mReport.Status)}";
         if(mReport.Status == Bugs.EStatus.eClosed) {
            if(mReport.ClosedCode == Bugs.EClosedCode.eFixed)
               l_Status.Text = $"{l_Status.Text} as {Bugs.ClosedCode(mReport.ClosedCode)} by {row["ClosedByName"] as string} in Version {row["FixedVers"] as string}";
            else
               l_Status.Text = $"{l_Status.Text} as {Bugs.ClosedCode(mReport.ClosedCode)} by {row["ClosedByName"] as string}";
         }



         // Set Project
         if(!row.IsNull("FK_Projects")) {
            // Each list item's key is compared with this key using ==.
            var testProject = new PrimaryKey(row, "FK_Projects", PrimaryKey.EOwner.eUnknown);
            foreach(var entry in cb_Project.Items) {
               var ENTRY = (PKListItem)entry;
               if(ENTRY.Key == testProject) {
                  cb_Project.SelectedItem = entry;
                  // Fills cb_Module for the matched project so the module match below has items to
                  // search.
                  LoadModules();
                  break;
               }
            }
         }


         // Set Module
         if(!row.IsNull("FK_Modules")) {
            // If no project matched, cb_Module is empty and no module gets selected, so saving
            // will be refused until the user picks one.
            var testModule = new PrimaryKey(row, "FK_Modules", PrimaryKey.EOwner.eUnknown);
            foreach(var entry in cb_Module.Items) {
               var ENTRY = (PKListItem)entry;
               if(ENTRY.Key == testModule) {
                  cb_Module.SelectedItem = entry;
                  break;
               }
            }
         }





         LoadNotes();
      }



      private void LoadProjects()
      {
         // Only active projects are listed, so a report whose project is inactive shows no
         // project.
         var sql = "SELECT PK_Index, Name FROM bugprojects WHERE Active=@Active ORDER BY Name";
         var qry = new Query(mConnMgr, sql, "bugprojects", false);
         qry.AddInputParameter("@Active", true);
         var table = qry.Run();
         qry.Close();
         foreach(System.Data.DataRow row in table.Rows) {
            var entry = new PKListItem(row, row["Name"] as string);
            cb_Project.Items.Add(entry);
         }
      }



      private void LoadModules()
      {
         // Cleared first so that switching projects never mixes module lists. With no project
         // selected, the list stays empty.
         cb_Module.Items.Clear();
         if(cb_Project.SelectedItem == null)
            return;
         var project = (PKListItem)cb_Project.SelectedItem;
         var sql = "SELECT PK_Index, Name FROM bugmodules WHERE Active=@Active AND FK_BugProjects=@FK_BugProjects ORDER BY Name";
         var qry = new Query(mConnMgr, sql, "bugmodules", false);
         qry.AddInputParameter("@FK_BugProjects", project.Key);
         qry.AddInputParameter("@Active", true);
         var table = qry.Run();
         qry.Close();
         foreach(System.Data.DataRow row in table.Rows) {
            // The project variable is reused here to hold each module item.
            project = new PKListItem(row, row["Name"] as string);
            cb_Module.Items.Add(project);
         }
      }



      private void LoadNotes()
      {
         // Cleared first so that a report with no notes shows an empty box.
         t_Notes.Text = "";
         string sql = "SELECT Notes, bugnotes.PK_Modified, users.FullName FROM bugnotes "
            + "LEFT JOIN users ON bugnotes.PK_User=users.PK_Index "
            + "WHERE FK_BugReports=@FK_BugReports ORDER BY PK_Modified DESC";
         var qry = new Query(mConnMgr, sql, "bugnotes", false);
         qry.AddInputParameter("@FK_BugReports", mReport.ReportKey);
         var table = qry.Run();
         qry.Close();
         if(table.Rows.Count == 0)
            return;

         var buff = new StringBuilder();
         foreach(System.Data.DataRow row in table.Rows) {
            // Each entry is a header line "<FullName> @ <short date> <short time>", followed by
            // the note text, a separator line and a blank line. Newest entries come first.
            System.DateTime mod = (System.DateTime)row["PK_Modified"];
            buff.AppendFormat("{0} @ {1} {2}", row["FullName"] as string, mod.ToShortDateString(), mod.ToShortTimeString());
            buff.AppendLine();
            buff.AppendLine(row["Notes"] as string);
            buff.AppendLine("=====================================");
            buff.AppendLine();
         }
         t_Notes.Text = buff.ToString();
      }



      private void b_AddNote_Click(object sender, EventArgs e)
      {
         // Reloads the notes so the one just added appears at the top.
         Bugs.AddNote(mConnMgr, mReport);
         LoadNotes();
      }



      private void b_Save_Click(object sender, EventArgs e)
      {
         // Both keys are written by the UPDATE below, so neither may be left unset.
         if(cb_Project.SelectedIndex < 0) {
            MessageBox.Show(this, "Please set the project before saving.", "Error");
            return;
         }

         if(cb_Module.SelectedIndex < 0) {
            MessageBox.Show(this, "Please set the module before saving.", "Error");
            return;
         }

         // Gains one line for each changed field. For example, changing only the priority gives
         // "Report Updated\r\nPriority changed to <name>". Changes to the text, project or module
         // are saved but not listed.
         string notes = "Report Updated";
         // Starts from the current value, so an index outside the switch's cases keeps it
         // unchanged.
         var priority = mReport.Priority;
         switch(cb_Priority.SelectedIndex) {
            case -1: priority = Bugs.EPriority.eUnknown; break;
            case 0: priority = Bugs.EPriority.eImmediate; break;
            case 1: priority = Bugs.EPriority.eModerate; break;
            case 2: priority = Bugs.EPriority.eLongTerm; break;
            case 3: priority = Bugs.EPriority.eOnHold; break;
         }
         if(mReport.Priority != priority)
            notes += "\r\nPriority changed to " + Bugs.Priority(priority);
         mReport.Priority = priority;


         var severity = mReport.Severity;
         switch(cb_Severity.SelectedIndex) {
            case -1: severity = Bugs.ESeverity.eUnknown; break;
            case 0: severity = Bugs.ESeverity.eShowStopper; break;
            case 1: severity = Bugs.ESeverity.eCritical; break;
            case 2: severity = Bugs.ESeverity.eModerate; break;
            case 3: severity = Bugs.ESeverity.eMinor; break;
            case 4: severity = Bugs.ESeverity.eCosmetic; break;
            case 5: severity = Bugs.ESeverity.eMissingFeature; break;
            case 6: severity = Bugs.ESeverity.eOpenWorkItem; break;
            case 7: severity = Bugs.ESeverity.eWishList; break;
         }
         if(mReport.Severity != severity)
            notes += "\r\nSeverity changed to " + Bugs.Severity(severity);
         mReport.Severity = severity;




         // The WHERE clause uses the same key parameters that LoadData used to read the row.
         string sql = "UPDATE bugreports SET "
            + "Priority=@Priority, Severity=@Severity, Details=@Details, "
            + "Descr=@Descr, FK_Projects=@FK_Projects, FK_Modules=@FK_Modules WHERE "
            + PrimaryKey.WhereClause;
         var qry = new NonQuery(mConnMgr, sql);
         mReport.ReportKey.AddWhereParms(qry);
         qry.AddInputParameter("@FK_Projects", ((PKListItem)cb_Project.SelectedItem).Key);
         qry.AddInputParameter("@FK_Modules", ((PKListItem)cb_Module.SelectedItem).Key);

         qry.AddInputParameter("@Priority", (int)priority);
         qry.AddInputParameter("@Severity", (int)severity);
         qry.AddInputParameter("@Details", t_Details.Text);
         qry.AddInputParameter("@Descr", t_Descr.Text);
         qry.Run();
         qry.Close();


         // The note is added only after the update has run.
         Bugs.AddNote(mConnMgr, mReport, notes, true);
         // Lets the caller tell a save from Cancel, whose button returns DialogResult.Cancel.
         DialogResult = DialogResult.OK;
         Close();
      }



      private void cb_Project_SelectedIndexChanged(object sender, EventArgs e)
      {
         // Also fires when LoadData sets the project. Because it clears the list, a manual project
         // change drops the module selection.
         LoadModules();
      }



      private void b_Docs_Click(object sender, EventArgs e)
      {
         // Opens the documents attached to this bug report as a modal child of this form.
         var docs = new Documents(mConnMgr, PrimaryKey.EOwner.eBugReport, mReport.ReportKey);
         docs.ShowDialog(this);
      }



      protected override void Dispose(bool disposing)
      {
         if(disposing && components != null)
            components.Dispose();
         base.Dispose(disposing);
      }



      /// <summary>
      /// Enter triggers Save through AcceptButton, except in t_Details, which accepts Return and
      /// Tab. ControlBox is off, so the form closes only through Save or Cancel. Labels and text
      /// come from the form's resources.
      /// </summary>
      private void InitializeComponent()
      {
         var resources = new System.ComponentModel.ComponentResourceManager(typeof(EditReport));
         this.b_Cancel = new Button();
         this.b_Save = new Button();
         this.cb_Module = new ComboBox();
         this.label5 = new Label();
         this.t_Details = new TextBox();
         this.label3 = new Label();
         this.t_Descr = new TextBox();
         this.label2 = new Label();
         this.label1 = new Label();
         this.cb_Priority = new ComboBox();
         this.cb_Severity = new ComboBox();
         this.label4 = new Label();
         this.label6 = new Label();
         this.t_Notes = new TextBox();
         this.label7 = new Label();
         this.l_Status = new Label();
         this.b_AddNote = new Button();
         this.cb_Project = new ComboBox();
         this.label8 = new Label();
         this.pictureBox1 = new PictureBox();
         this.b_Docs = new Button();
         ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
         this.SuspendLayout();
         //
         // b_Cancel
         //
         resources.ApplyResources(this.b_Cancel, "b_Cancel");
         this.b_Cancel.DialogResult = DialogResult.Cancel;
         this.b_Cancel.Name = "b_Cancel";
         this.b_Cancel.UseVisualStyleBackColor = true;
         //
         // b_Save
         //
         resources.ApplyResources(this.b_Save, "b_Save");
         this.b_Save.Name = "b_Save";
         this.b_Save.UseVisualStyleBackColor = true;
         this.b_Save.Click += new EventHandler(this.b_Save_Click);
         //
         // cb_Module
         //
         resources.ApplyResources(this.cb_Module, "cb_Module");
         this.cb_Module.DropDownStyle = ComboBoxStyle.DropDownList;
         this.cb_Module.FormattingEnabled = true;
         this.cb_Module.Name = "cb_Module";
         //
         // label5
         //
         resources.ApplyResources(this.label5, "label5");
         this.label5.Name = "label5";
         //
         // t_Details
         //
         this.t_Details.AcceptsReturn = true;
         this.t_Details.AcceptsTab = true;
         resources.ApplyResources(this.t_Details, "t_Details");
         this.t_Details.HideSelection = false;
         this.t_Details.Name = "t_Details";
         //
         // label3
         //
         resources.ApplyResources(this.label3, "label3");
         this.label3.Name = "label3";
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
         // label1
         //
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         //
         // cb_Priority
         //
         resources.ApplyResources(this.cb_Priority, "cb_Priority");
         this.cb_Priority.DropDownStyle = ComboBoxStyle.DropDownList;
         this.cb_Priority.FormattingEnabled = true;
         this.cb_Priority.Items.AddRange(new object[] {
            resources.GetString("cb_Priority.Items"),
            resources.GetString("cb_Priority.Items1"),
            resources.GetString("cb_Priority.Items2"),
            resources.GetString("cb_Priority.Items3")});
         this.cb_Priority.Name = "cb_Priority";
         //
         // cb_Severity
         //
         resources.ApplyResources(this.cb_Severity, "cb_Severity");
         this.cb_Severity.DropDownStyle = ComboBoxStyle.DropDownList;
         this.cb_Severity.FormattingEnabled = true;
         this.cb_Severity.Items.AddRange(new object[] {
            resources.GetString("cb_Severity.Items"),
            resources.GetString("cb_Severity.Items1"),
            resources.GetString("cb_Severity.Items2"),
            resources.GetString("cb_Severity.Items3"),
            resources.GetString("cb_Severity.Items4"),
            resources.GetString("cb_Severity.Items5"),
            resources.GetString("cb_Severity.Items6"),
            resources.GetString("cb_Severity.Items7")});
         this.cb_Severity.Name = "cb_Severity";
         //
         // label4
         //
         resources.ApplyResources(this.label4, "label4");
         this.label4.Name = "label4";
         //
         // label6
         //
         resources.ApplyResources(this.label6, "label6");
         this.label6.Name = "label6";
         //
         // t_Notes
         //
         resources.ApplyResources(this.t_Notes, "t_Notes");
         this.t_Notes.HideSelection = false;
         this.t_Notes.Name = "t_Notes";
         this.t_Notes.ReadOnly = true;
         //
         // label7
         //
         resources.ApplyResources(this.label7, "label7");
         this.label7.Name = "label7";
         //
         // l_Status
         //
         resources.ApplyResources(this.l_Status, "l_Status");
         this.l_Status.Name = "l_Status";
         //
         // b_AddNote
         //
         resources.ApplyResources(this.b_AddNote, "b_AddNote");
         this.b_AddNote.Name = "b_AddNote";
         this.b_AddNote.UseVisualStyleBackColor = true;
         this.b_AddNote.Click += new EventHandler(this.b_AddNote_Click);
         //
         // cb_Project
         //
         resources.ApplyResources(this.cb_Project, "cb_Project");
         this.cb_Project.DropDownStyle = ComboBoxStyle.DropDownList;
         this.cb_Project.FormattingEnabled = true;
         this.cb_Project.Name = "cb_Project";
         this.cb_Project.SelectedIndexChanged += new EventHandler(this.cb_Project_SelectedIndexChanged);
         //
         // label8
         //
         resources.ApplyResources(this.label8, "label8");
         this.label8.Name = "label8";
         //
         // pictureBox1
         //
         resources.ApplyResources(this.pictureBox1, "pictureBox1");
         this.pictureBox1.Name = "pictureBox1";
         this.pictureBox1.TabStop = false;
         //
         // b_Docs
         //
         resources.ApplyResources(this.b_Docs, "b_Docs");
         this.b_Docs.Name = "b_Docs";
         this.b_Docs.UseVisualStyleBackColor = true;
         this.b_Docs.Click += new EventHandler(this.b_Docs_Click);
         //
         // EditReport
         //
         this.AcceptButton = this.b_Save;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = AutoScaleMode.Font;
         this.CancelButton = this.b_Cancel;
         this.ControlBox = false;
         this.Controls.Add(this.b_Docs);
         this.Controls.Add(this.pictureBox1);
         this.Controls.Add(this.cb_Project);
         this.Controls.Add(this.label8);
         this.Controls.Add(this.b_AddNote);
         this.Controls.Add(this.l_Status);
         this.Controls.Add(this.label7);
         this.Controls.Add(this.t_Notes);
         this.Controls.Add(this.label6);
         this.Controls.Add(this.label4);
         this.Controls.Add(this.cb_Severity);
         this.Controls.Add(this.cb_Priority);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.b_Cancel);
         this.Controls.Add(this.b_Save);
         this.Controls.Add(this.cb_Module);
         this.Controls.Add(this.label5);
         this.Controls.Add(this.t_Details);
         this.Controls.Add(this.label3);
         this.Controls.Add(this.t_Descr);
         this.Controls.Add(this.label2);
         this.Name = "EditReport";
         ((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

   }
}
