/*
 * Each test builds a fresh custom-field group with MakeGroup in the shared test database, using an
 * admin session. It then either opens a window on the group or calls a group operation, and checks
 * the results in the form's controls or in the group tables. The setup has one real employee and
 * one phantom member, and only the phantom holds a value, P-1. That split lets the assertions tell
 * the two members apart. Tests share no state beyond the database fixture.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// J66-J68: a group defined with a custom field, worked in its window (members, a phantom and
    /// its value, Save As, removal) and a quick group that shows it.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class GroupJobTests
    {
        private readonly TestDatabase mDb;

        public GroupJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Keys of the rows MakeGroup creates, so later calls and queries can find that group's
        /// field, employee, member and phantom.
        /// </summary>
        private class NightShift
        {
            public PrimaryKey Group;
            public PrimaryKey Badge;
            public PrimaryKey Employee;
            public PrimaryKey Member;
            public PrimaryKey Phantom;
        }

        /// <summary>
        /// A group with a text field, an employee and a phantom whose field holds P-1, made with the
        /// calls the Define Groups and group windows make.
        /// </summary>
        private static NightShift MakeGroup(ConnMgr inConnMgr)
        {
            NightShift ns = new NightShift();
            // A random six-character suffix gives each test's group its own name, since every test
            // adds rows to the same shared database.
            ns.Group = HQ.Groups.CreateGroup(inConnMgr, "Night Shift " + Guid.NewGuid().ToString("N").Substring(0, 6), "", "Ops");
            ns.Badge = HQ.Groups.CreateCustomField(inConnMgr, "Badge", HQ.Groups.EFieldType.eText, 0, 100, ns.Group, null);
            ns.Employee = GroupsData.NewEmployee(inConnMgr, "Alice", "Archer", Employee.EStatus.eActive);
            ns.Member = HQ.Groups.AddGroupMem(inConnMgr, ns.Group, ns.Employee);
            // A member added with no employee is the phantom, and it belongs to the same group as
            // the real member.
            ns.Phantom = HQ.Groups.AddGroupMem(inConnMgr, ns.Group, null);
            // Only the phantom gets a Badge value, so a P-1 cell in the window or the copy must
            // come from the phantom.
            HQ.Groups.SetCustomField(inConnMgr, ns.Badge, ns.Phantom, "P-1");
            return ns;
        }

        [Fact]
        public void GroupWindow_ListsTheMembersWithTheirFieldValues()
        {
            ConnMgr connMgr = mDb.AdminSession();
            NightShift ns = MakeGroup(connMgr);

            using (ManageGroup window = new ManageGroup(connMgr, ns.Group, null))
            {
                window.Show();
                ListView members = GroupsData.Find<ListView>(window, "lv_Members");
                ListViewItem[] items = members.Items.Cast<ListViewItem>().ToArray();
                // Two rows are expected, one for the employee and one for the phantom.
                Assert.Equal(2, items.Length);
                // The employee's row text starts with the last name, Archer.
                Assert.Contains(items, i => i.Text.StartsWith("Archer"));
                // The phantom's Badge value appears as one of a row's subitems, not as the row's
                // main text.
                Assert.Contains(items, i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text == "P-1"));
            }

            // The phantom's arrival is queued for the event server, with its group as the foreign key.
            DataRow[] events = GroupsData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@Event AND Owner=@Owner AND OwnerKey=@Key",
                "@Event", (int)ActionSys.ActionSys.EGeneralEvents.ePhantomAddedToGroup, "@Owner", (int)PrimaryKey.EOwner.eGroupMember, "@Key", ns.Phantom);
            // The phantom was added once, so exactly one queued event must exist for it.
            Assert.Single(events);
            Assert.Equal(ns.Group.Index, Convert.ToInt64(events[0]["ForeignKey"]));
        }

        [Fact]
        public void SaveAs_CopiesTheFieldsMembersAndValues()
        {
            ConnMgr connMgr = mDb.AdminSession();
            NightShift ns = MakeGroup(connMgr);

            // The checks below look only at rows that belong to the copy's key, so the original
            // group's rows cannot satisfy them.
            PrimaryKey copy = HQ.Groups.DuplicateGroup(connMgr, ns.Group, "Night Shift copy", true);

            DataRow[] fields = GroupsData.Rows(connMgr, "SELECT PK_Index, Name FROM empgroupfields WHERE FK_Groups=@G", "@G", copy);
            Assert.Equal(new[] { "Badge" }, fields.Select(r => (string)r["Name"]).ToArray());
            // Both the employee and the phantom are expected as members of the copy.
            Assert.Equal(2, GroupsData.Rows(connMgr, "SELECT PK_Index FROM empgroupmems WHERE FK_Groups=@G", "@G", copy).Length);
            DataRow[] values = GroupsData.Rows(connMgr, "SELECT TextValue, FK_EmpGroupFields FROM empgroupmemfields INNER JOIN empgroupmems " +
                "ON empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index WHERE empgroupmems.FK_Groups=@G", "@G", copy);
            // Only the phantom had a value, so the copy holds exactly one.
            Assert.Single(values);
            Assert.Equal("P-1", values[0]["TextValue"]);
            // The copied value must point at the copy's own Badge field row, read from `fields`
            // above, and not at the original group's field.
            Assert.Equal(Convert.ToInt64(fields[0]["PK_Index"]), Convert.ToInt64(values[0]["FK_EmpGroupFields"]));
        }

        [Fact]
        public void RemoveFromGroup_TakesTheMemberAndItsValues()
        {
            ConnMgr connMgr = mDb.AdminSession();
            NightShift ns = MakeGroup(connMgr);

            HQ.Groups.RemoveGroupMem(connMgr, ns.Phantom);

            // The phantom's member row is gone.
            Assert.Empty(GroupsData.Rows(connMgr, "SELECT PK_Index FROM empgroupmems WHERE PK_Index=@K", "@K", ns.Phantom));
            // The phantom's field values went with it, so no rows still refer to the removed
            // member.
            Assert.Empty(GroupsData.Rows(connMgr, "SELECT PK_Index FROM empgroupmemfields WHERE FK_EmpGroupMems=@K", "@K", ns.Phantom));
            // The employee stays, leaving one member in the group.
            Assert.Single(GroupsData.Rows(connMgr, "SELECT PK_Index FROM empgroupmems WHERE FK_Groups=@G", "@G", ns.Group));
        }

        [Fact]
        public void QuickGroup_IsTheUsersOwnAndShowsATabPerGroup()
        {
            ConnMgr connMgr = mDb.AdminSession();
            NightShift ns = MakeGroup(connMgr);

            PrimaryKey quick = QuickGroup.CreateNewQuickGroup(connMgr, "Team A");
            // The new quick group is stored under the session's own user.
            Assert.Equal(connMgr.UserKey.Index, Convert.ToInt64(GroupsData.Rows(connMgr, "SELECT FK_Users FROM empgroupsquick WHERE PK_Index=@K", "@K", quick)[0]["FK_Users"]));
            // The group is linked to the quick group by a direct insert into the link table, so
            // the window has one group to show.
            GroupsData.Insert(connMgr, "empgroupsquickmem", "FK_EmpGroupsQuick", quick, "FK_EmpGroups", ns.Group);

            using (QuickGroup window = new QuickGroup(connMgr, null, quick))
            {
                window.Show();
                Assert.Equal("Team A", window.Text);
                TabControl tabs = GroupsData.Find<TabControl>(window, "tb_Groups");
                // One linked group gives one tab, titled with that group's name.
                Assert.Single(tabs.TabPages);
                Assert.Equal(HQ.Groups.GetGroupName(connMgr, ns.Group), tabs.TabPages[0].Text);
            }
        }
    }
}
