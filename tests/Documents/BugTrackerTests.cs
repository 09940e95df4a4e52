/*
 * Files a bug report through the NewBug dialog, then checks the stored row and the Bug Tracker's
 * list. The dialog and tracker are driven through reflection on their private fields and click
 * handlers. A new project with a random tag and a single module is made first, so the project
 * holds exactly one report and the dialog has one module to choose.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HQ.DevSupport;
using Xunit;

namespace HQ.Tests.Documents
{
    /// <summary>
    /// J19: Help > Report Bug files a report (NewBug); the Bug Tracker lists it among the current
    /// reports of its project.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class BugTrackerTests
    {
        private readonly TestDatabase mDb;

        public BugTrackerTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        private static T Field<T>(object inForm, string inName)
        {
            return (T)inForm.GetType().GetField(inName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inForm);
        }

        private static void Click(object inForm, string inHandler)
        {
            inForm.GetType().GetMethod(inHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inForm, new object[] { null, EventArgs.Empty });
        }

        private static PrimaryKey Insert(ConnMgr inConnMgr, string inSql, string inTable, string inName, PrimaryKey inProject)
        {
            NonQuery nq = new NonQuery(inConnMgr, inSql);
            nq.AddInputParameter("@Name", inName);
            if (inProject != null)
            {
                nq.AddInputParameter("@FK_BugProjects", inProject);
            }
            PrimaryKey key = nq.Run(inTable);
            nq.Close();
            return key;
        }

        [Fact]
        public void ReportedBugIsListedUnderItsProject()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // The tag keeps the project name and the description unique in the shared database, so
            // the lookups by Descr below find one row.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey project = Insert(connMgr, "INSERT bugprojects SET Name=@Name, Active=1", "bugprojects", "HQ " + tag, null);
            Insert(connMgr, "INSERT bugmodules SET Name=@Name, Active=1, FK_BugProjects=@FK_BugProjects", "bugmodules", "Login", project);
            string descr = "Login hangs " + tag;

            using (NewBug dlg = new NewBug(connMgr, project))
            {
                Field<TextBox>(dlg, "t_Descr").Text = descr;
                Field<TextBox>(dlg, "t_Details").Text = "The login dialog hangs after the password.";
                // the project's only module is picked for the user; Moderate sets priority and severity
                Field<RadioButton>(dlg, "rb_SevModerate").Checked = true;
                // what the save checks, so that it never stops on a message box here
                Assert.NotNull(Field<ComboBox>(dlg, "cb_Module").SelectedItem);
                // Index 1 of the priority list and index 2 of the severity list are what Moderate
                // is expected to select.
                Assert.Equal(1, Field<ComboBox>(dlg, "cb_Priority").SelectedIndex);
                Assert.Equal(2, Field<ComboBox>(dlg, "cb_Severity").SelectedIndex);
                Click(dlg, "b_Save_Click");
                // OK shows the save went through and closed the dialog with success.
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }

            Query q = new Query(connMgr, "SELECT * FROM bugreports WHERE Descr=@Descr", "bugreports");
            q.AddInputParameter("@Descr", descr);
            DataRow row = Assert.Single(q.Run().Rows.Cast<DataRow>());
            q.Close();
            // The bug number is stored as the text of the row's own PK_Index.
            Assert.Equal(row["PK_Index"].ToString(), row["BugNum"]);
            Assert.Equal((int)Bugs.EPriority.eModerate, Convert.ToInt32(row["Priority"]));
            Assert.Equal((int)Bugs.ESeverity.eModerate, Convert.ToInt32(row["Severity"]));

            // The tracker is given this project as the last one used, so it opens on the project
            // whose only report is the new one.
            connMgr.SaveLocalSetting("BUGTRACKER_LastProject", project.Index.ToString());
            using (BugTracker tracker = new BugTracker(connMgr))
            {
                ListViewItem item = Assert.Single(Field<ListView>(tracker, "lv_Reports").Items.Cast<ListViewItem>());
                // Columns: 0 is the bug number, 3 the module, 4 the description.
                Assert.Equal(descr, item.SubItems[4].Text);
                Assert.Equal("Login", item.SubItems[3].Text);
                Assert.Equal(row["BugNum"], item.SubItems[0].Text);
            }
        }
    }
}
