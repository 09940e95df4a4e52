using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HQ.ActionSys;
using Xunit;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// J185-J186: Edit > Definitions > Event Actions (ManageActions): an event's triggers listed,
    /// an ACL that denies List hides one, an inactive one shows only with Show Inactive, and what
    /// a confirmed delete does to the actions. The questions before delete/activate and the ACL
    /// dialogs are modal, so the test does what follows their Yes/Save.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ActionSetupTests
    {
        private readonly TestDatabase mDb;

        public ActionSetupTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        private sealed class Window : ManageActions
        {
            public Window(ConnMgr inConnMgr) : base(inConnMgr)
            {
            }

            public void RemoveAction(ConnMgr inConnMgr, PrimaryKey inAction)
            {
                NonQuery nq = new NonQuery(inConnMgr, "SELECT 1");
                DeleteAction(nq, inAction);
                nq.Close();
            }
        }

        private static T Field<T>(Form inForm, string inName)
        {
            return (T)typeof(ManageActions).GetField(inName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(inForm);
        }

        private static string[] Triggers(Window inWindow)
        {
            return Field<ListView>(inWindow, "lv_Triggers").Items.Cast<ListViewItem>()
                .SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()).Select(s => s.Text).ToArray();
        }

        /// <summary>
        /// The user picks General, then the event Phantom Added To Group.
        /// </summary>
        private static void PickPhantomEvent(Window inWindow)
        {
            ComboBox cats = Field<ComboBox>(inWindow, "cb_EventTypes");
            cats.SelectedItem = cats.Items.OfType<PKListItem<ActionSys.ActionSys.ECategories>>().First(c => c.Data == ActionSys.ActionSys.ECategories.eGeneral);
            string name = ActionSys.ActionSys.Event(ActionSys.ActionSys.EGeneralEvents.ePhantomAddedToGroup);
            Field<ListView>(inWindow, "lv_Events").Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
        }

        [Fact]
        public void Triggers_ListedByEvent_HiddenByTheirACLOrWhenInactive_AndDeleteTakesTheActions()
        {
            ConnMgr connMgr = mDb.AdminSession();
            AccessControl.Init(connMgr);   // as the program's start does after login
            string listed = "Listed " + Guid.NewGuid().ToString("N").Substring(0, 6);
            string denied = "Denied " + Guid.NewGuid().ToString("N").Substring(0, 6);
            string inactive = "Inactive " + Guid.NewGuid().ToString("N").Substring(0, 6);
            EventServerTests.DefineTriggerWithMail(connMgr, listed);
            PrimaryKey deniedKey = EventServerTests.DefineTriggerWithMail(connMgr, denied);
            PrimaryKey inactiveKey = EventServerTests.DefineTriggerWithMail(connMgr, inactive);
            // Trigger ACLs (the map TriggerACLs gives EditACLs) > Add: the first entry is this user
            // with every right; clear List (the rights that hold it go too), Save.
            List<AccessControl.ACLMap> map = AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, ActionSysLocalization.s_EventTrigger);
            AccessControl.AddCustomMap(map, (AccessControl.EACLPerms)ActionSys.ActionSys.ETriggerACLPerms.eActivate, ActionSysLocalization.s_AllowActTrigger);
            AccessControl.AddCustomMap(map, AccessControl.EACLPerms.eFirstUserPerm, ActionSysLocalization.s_AllowDelTrigger);
            using (HQ.ACL.EditACL acl = new HQ.ACL.EditACL(connMgr, deniedKey, PrimaryKey.EOwner.eEventTrigger, map))
            {
                acl.Show();
                ListView perms = (ListView)typeof(HQ.ACL.EditACL).GetField("lv_Perms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(acl);
                perms.Items.OfType<PKListItem<AccessControl.ACLMap>>().First(i => i.Data.mPerm == AccessControl.EACLPerms.eList).Checked = false;
                GroupsData.Find<Button>(acl, "b_Save").PerformClick();
            }
            AccessControl.EACLPerms saved = AccessControl.GetPerms(connMgr.UserKey, deniedKey, PrimaryKey.EOwner.eEventTrigger, AccessControl.EACLPerms.eNone);
            Assert.Equal(AccessControl.EACLPerms.eNone, saved & AccessControl.EACLPerms.eView);
            Assert.Equal(AccessControl.EACLPerms.eFirstUserPerm, saved & AccessControl.EACLPerms.eFirstUserPerm);
            // Edit the trigger, clear Active, Save.
            using (DefineTrigger edit = new DefineTrigger(connMgr, inactiveKey))
            {
                edit.Show();
                GroupsData.Find<CheckBox>(edit, "c_Active").Checked = false;
                GroupsData.Find<Button>(edit, "b_Save").PerformClick();
            }

            PrimaryKey action;
            using (Window window = new Window(connMgr))
            {
                window.Show();
                PickPhantomEvent(window);
                string[] shown = Triggers(window);
                Assert.Contains(listed, shown);
                Assert.DoesNotContain(denied, shown);
                Assert.DoesNotContain(inactive, shown);

                Field<ToolStripButton>(window, "b_ShowInactive").PerformClick();
                shown = Triggers(window);
                Assert.Contains(inactive, shown);
                Assert.Contains(ActionSys.ActionSys.TriggerStatus(ActionSys.ActionSys.ETriggerStatus.eInactive), shown);

                // Delete, Yes: the trigger's actions go with their user and division maps.
                action = new PrimaryKey(GroupsData.Rows(connMgr, "SELECT PK_Index FROM actions WHERE FK_Triggers=@T", "@T", inactiveKey)[0]);
                Assert.NotEmpty(GroupsData.Rows(connMgr, "SELECT * FROM actions_usermap WHERE FK_Actions=@A", "@A", action));
                window.RemoveAction(connMgr, action);
                window.Close();
            }
            Assert.Empty(GroupsData.Rows(connMgr, "SELECT * FROM actions WHERE FK_Triggers=@T", "@T", inactiveKey));
            Assert.Empty(GroupsData.Rows(connMgr, "SELECT * FROM actions_usermap WHERE FK_Actions=@A", "@A", action));
        }

        /// <summary>
        /// Dup Trigger on a trigger with an action: a new trigger of the same event with a copy of
        /// the action (and the user it mails) opens in DefineTrigger; renamed and saved there, it
        /// is listed beside the original, which keeps its own action.
        /// </summary>
        [Fact]
        public void DupTrigger_CopiesTheTriggerWithItsActions_AndOpensTheCopy()
        {
            ConnMgr connMgr = mDb.AdminSession();
            AccessControl.Init(connMgr);
            string original = "Original " + Guid.NewGuid().ToString("N").Substring(0, 6);
            string copy = "Copy " + Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey originalKey = EventServerTests.DefineTriggerWithMail(connMgr, original);

            using (Window window = new Window(connMgr))
            {
                window.Show();
                PickPhantomEvent(window);
                Field<ListView>(window, "lv_Triggers").Items.Cast<ListViewItem>()
                    .First(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(t => t.Text == original)).Selected = true;
                using (HQ.Tests.Polygraph.PolygraphData.Answer<DefineTrigger>(d =>
                {
                    GroupsData.Find<TextBox>(d, "t_Name").Text = copy;
                    GroupsData.Find<Button>(d, "b_Save").PerformClick();
                }))
                {
                    Field<ToolStripButton>(window, "b_DupTrigger").PerformClick();
                }
                string[] shown = Triggers(window);
                Assert.Contains(original, shown);
                Assert.Contains(copy, shown);
                window.Close();
            }
            DataRow trigger = GroupsData.Rows(connMgr, "SELECT * FROM actions_triggers WHERE TriggerName=@N", "@N", copy).Single();
            Assert.Equal((long)(uint)ActionSys.ActionSys.EGeneralEvents.ePhantomAddedToGroup, (long)trigger["Event"]);
            PrimaryKey copyKey = new PrimaryKey(trigger);
            DataRow action = GroupsData.Rows(connMgr, "SELECT * FROM actions WHERE FK_Triggers=@T", "@T", copyKey).Single();
            Assert.Equal("Mail admin", action["Name"]);
            Assert.Equal((int)ActionSys.ActionSys.eActions.eNotification, (int)action["Action"]);
            Assert.Equal((long)connMgr.UserKey.Index, (long)GroupsData.Rows(connMgr, "SELECT FK_Users FROM actions_usermap WHERE FK_Actions=@A", "@A", new PrimaryKey(action)).Single()["FK_Users"]);
            Assert.Single(GroupsData.Rows(connMgr, "SELECT * FROM actions WHERE FK_Triggers=@T", "@T", originalKey));
        }
    }
}
