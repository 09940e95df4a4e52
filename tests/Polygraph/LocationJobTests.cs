/*
 * Two tests that drive the examiner-location dialogs against the shared test database and then
 * check the rows they saved in loc_scheduled. The first opens EditLocationEntry directly with no
 * examiner. It picks a site from the Location button's previous-locations list, saves, and reads
 * the reservation back through LocationInfo.Reservations. The second builds an examiner whom
 * ManageLocations lists and selects that examiner in the window. It then answers the modal
 * EditLocationEntry opened by Add Entry through PolygraphData.Answer. Both tests reach private
 * controls and handlers by reflection.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ.ExaminerLocation;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// J137: examiner locations. Add Reservation (EditLocationEntry without an examiner) on a site
    /// picked from the previous locations saves a global reservation, which the planner reads back.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class LocationJobTests
    {
        private readonly TestDatabase mDb;

        public LocationJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void AGlobalReservationIsSavedAndReadBack()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Reserve");
            PrimaryKey site = PolygraphData.Insert(connMgr, "sites", "FK_Contracts", d.Contract, "Name", "Exam Room Reserve", "Status", 1);
            // This previous-location row has no examiner, and it is what puts the site on the
            // dialog's Location list; without it the Single lookup below throws.
            PolygraphData.Insert(connMgr, "loc_previous", "FK_Location", site, "FO_Location", (int)PrimaryKey.EOwner.eSite);

            // The cast picks the constructor taking a PrimaryKey, and a null examiner makes the
            // entry a reservation.
            EditLocationEntry dlg = new EditLocationEntry(connMgr, (PrimaryKey)null);
            // The dialog is shown modeless so this thread can go on driving it.
            dlg.Show();
            // pick the site from the Location button's list of previous locations
            IList previous = (IList)PolygraphData.Field(dlg, "b_Location").GetType().GetProperty("DropDownItems").GetValue(PolygraphData.Field(dlg, "b_Location"));
            ToolStripItem item = previous.Cast<ToolStripItem>().Single(i => i.Text.StartsWith("Exam Room Reserve"));
            // The dropdown's click handler is invoked directly with an event built for the chosen
            // item, as the button would raise it.
            PolygraphData.Call(dlg, "B_Location_DropDowItemClicked", dlg, new ToolStripItemClickedEventArgs(item));
            PolygraphData.Find<TextBox>(dlg, "t_Comments").Text = "Held for the client's hiring day";
            PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);

            DataRow row = PolygraphData.Rows(connMgr, "SELECT * FROM loc_scheduled WHERE FK_Location=@S", "@S", site).Single();
            Assert.True(row.IsNull("FK_Examiner"));
            // The test expects the dialog's default start, for example 08:00 on the day after
            // today.
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(8), (DateTime)row["Start"]);

            // The call runs on a pool thread, so any await inside it does not post back to this
            // thread while Result blocks it. The seven-day range covers tomorrow's start.
            LocationInfo reserved = Task.Run(() => LocationInfo.Reservations(connMgr, DateTime.Today, DateTime.Today.AddDays(7))).Result
                .Single(l => l.Name == "Exam Room Reserve");
            Assert.Equal(new PrimaryKey(row).Index, reserved.Key.Index);
            // The reservation's owner is the site, while its own key is the loc_scheduled row's
            // key.
            Assert.Equal(site.Index, reserved.OwnerKey.Index);
            Assert.Equal("Held for the client's hiring day", reserved.Comments);
        }
            /// <summary>
        /// J137: Examiner Location > Add Entry for the examiner picked in the window, a site picked
        /// and saved, stores the examiner's location entry.
        /// </summary>
        [Fact]
        public void AnExaminersLocationEntryIsSaved()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Entry");
            PrimaryKey site = PolygraphData.Insert(connMgr, "sites", "FK_Contracts", d.Contract, "Name", "Exam Room Entry", "Status", 1);

            // the window lists examiners who are users with an employee record and the examiner permission
            PrimaryKey person = PolygraphData.NewEmployee(connMgr, "Erin", "Roamer");
            PrimaryKey user = PolygraphData.Insert(connMgr, "users", "FullName", "Erin Roamer", "FK_Employees", person, "Active", 1);
            // The test type goes through TestsEnum because its enum cannot be named from this
            // namespace.
            PrimaryKey examiner = PolygraphData.Insert(connMgr, "testexaminers", "FK_Users", user, "FK_Employees", person, "Active", 1,
                "ExamType", PolygraphData.TestsEnum("ETestTypes", "ePolygraph"));
            PolygraphData.Insert(connMgr, "permissions", "FK_Users", user, "Name", Permissions.kPolygraphExaminer, "Type", (int)Permissions.EPermType.eAllow);
            // With FK_Examiner set, the site is a previous location of this examiner only.
            PolygraphData.Insert(connMgr, "loc_previous", "FK_Examiner", examiner, "FK_Location", site, "FO_Location", (int)PrimaryKey.EOwner.eSite);

            HQ.ExaminerLocation.ManageLocations.ShowWindow(connMgr);
            // ShowWindow returns no form, so the window is found among the open forms; Single
            // fails if another is still open.
            Form window = Application.OpenForms.OfType<HQ.ExaminerLocation.ManageLocations>().Single();
            try
            {
                ToolStripComboBox examiners = (ToolStripComboBox)PolygraphData.Field(window, "cb_Examiners");
                examiners.SelectedItem = examiners.Items.Cast<PKListItem>().Single(i => i.Key == examiner);
                // Answer is hooked before the click so the modal dialog is answered when its loop
                // goes idle. Leaving the using unhooks it and rethrows any failure of the answer.
                using (PolygraphData.Answer<EditLocationEntry>(dlg =>
                {
                    IList previous = (IList)PolygraphData.Field(dlg, "b_Location").GetType().GetProperty("DropDownItems").GetValue(PolygraphData.Field(dlg, "b_Location"));
                    ToolStripItem item = previous.Cast<ToolStripItem>().Single(i => i.Text.StartsWith("Exam Room Entry"));
                    PolygraphData.Call(dlg, "B_Location_DropDowItemClicked", dlg, new ToolStripItemClickedEventArgs(item));
                    PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                }))
                {
                    // This call stays in the dialog's modal loop until the answer has saved and
                    // closed it.
                    PolygraphData.Call(window, "b_AddEntry_Click", null, EventArgs.Empty);
                }
                Application.DoEvents();
            }
            finally
            {
                // The window is closed even when the test fails, so a later lookup among the open
                // forms does not find it.
                window.Close();
            }

            DataRow row = PolygraphData.Rows(connMgr, "SELECT * FROM loc_scheduled WHERE FK_Location=@S", "@S", site).Single();
            // Converting to long makes the comparison hold whatever integer type the column comes
            // back as.
            Assert.Equal(examiner.Index, Convert.ToInt64(row["FK_Examiner"]));
        }
    }
}
