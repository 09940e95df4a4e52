using System;
using System.Collections.Concurrent;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// J70-J71: a checklist template designed in ChecklistEditor for a group's checklist field, and
    /// a member's checklist worked in ChecklistForm. The session's user is linked to no employee,
    /// as the first user make-db creates.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ChecklistJobTests
    {
        private readonly TestDatabase mDb;

        public ChecklistJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Runs inWork inside a message loop, as a click handler runs in the program, and gives
        /// back what it returned.
        /// </summary>
        private static T InUI<T>(Func<Task<T>> inWork)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
            // The awaits continue on this thread through the loop below. Not Mono's
            // WindowsFormsSynchronizationContext: it posts to one control made on the first thread
            // that touched it, in a full run another test's thread, which nobody pumps (a hang);
            // and a form made inside the work would put it back in place of ours (AutoInstall).
            WindowsFormsSynchronizationContext.AutoInstall = false;
            LoopContext context = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Task<T> work = inWork();
                while (!work.IsCompleted)
                {
                    context.RunPosted();
                    Application.DoEvents();
                    Thread.Sleep(1);
                }
                return work.GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
            }
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> mPosted = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                mPosted.Enqueue(() => d(state));
            }

            public void RunPosted()
            {
                while (mPosted.TryDequeue(out Action a))
                {
                    a();
                }
            }
        }

        /// <summary>
        /// Waits until the window's watcher has done its first read. That read goes over every row
        /// the window has just loaded and sets each item from it, so a click before it ends can be
        /// set back by a row read before the click (no user clicks that quickly). The watcher makes
        /// its wait handle when it first waits, after that read.
        /// </summary>
        private static async Task WatcherDone(ChecklistForm inForm)
        {
            object watcher = inForm.ChecklistMgr.GetType().GetField("mCLThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(inForm.ChecklistMgr);
            FieldInfo handle = watcher.GetType().GetField("mSemaphore", BindingFlags.NonPublic | BindingFlags.Instance);
            DateTime end = DateTime.Now.AddSeconds(30);
            while (handle.GetValue(watcher) == null && DateTime.Now < end)
            {
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// The Checklist Editor of a group field: Add Top, name the item, Save.
        /// </summary>
        private static void DefineItem(ConnMgr inConnMgr, PrimaryKey inField, string inName)
        {
            using (ChecklistEditor editor = new ChecklistEditor(inConnMgr, PrimaryKey.EOwner.eGroupField, inField))
            {
                GroupsData.Click(editor, "b_AddTop");
                GroupsData.Find<TextBox>(editor, "t_Name").Text = inName;
                GroupsData.Find<Button>(editor, "b_Save").PerformClick();
            }
        }

        private static PrimaryKey ChecklistField(ConnMgr inConnMgr, out PrimaryKey outGroup)
        {
            outGroup = HQ.Groups.CreateGroup(inConnMgr, "Onboarding " + Guid.NewGuid().ToString("N").Substring(0, 6), "", "Ops");
            return HQ.Groups.CreateCustomField(inConnMgr, "Onboard", HQ.Groups.EFieldType.eChecklist, 0, 100, outGroup, null);
        }

        [Fact]
        public void Editor_SavesTheFieldsTemplate()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey field = ChecklistField(connMgr, out PrimaryKey group);

            DefineItem(connMgr, field, "Collect ID");

            DataRow[] rows = GroupsData.Rows(connMgr, "SELECT * FROM checklist_templates WHERE FO_Owner=@O AND FK_Owner=@K",
                "@O", (int)PrimaryKey.EOwner.eGroupField, "@K", field);
            Assert.Single(rows);
            Assert.Equal("Collect ID", rows[0]["Name"]);
            // "Due immediately" has no period.
            Assert.True(rows[0].IsNull("DuePeriod"));
        }

        [Fact]
        public void MembersChecklist_ShowsTheTemplateAndCompletingItFillsTheField()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey field = ChecklistField(connMgr, out PrimaryKey group);
            DefineItem(connMgr, field, "Collect ID");
            PrimaryKey member = HQ.Groups.AddGroupMem(connMgr, group, GroupsData.NewEmployee(connMgr, "Bob", "Baker", Employee.EStatus.eActive));
            PrimaryKey memberField = HQ.Groups.SetCustomField(connMgr, field, member, "");

            string[] shown = InUI(async () =>
            {
                ChecklistForm form = await ChecklistForm.GetChecklist(connMgr, null, PrimaryKey.EOwner.eGroupMemField, memberField, true, new Point(0, 0));
                await WatcherDone(form);
                ListView list = GroupsData.Find<ListView>(form, "lv_Checklist");
                string[] texts = list.Items.Cast<ListViewItem>().SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()).Select(s => s.Text).ToArray();
                list.Items[0].Selected = true;
                await form.ChecklistMgr.MarkComplete();
                form.Close();
                return texts;
            });

            Assert.Contains("Collect ID", shown);
            DataRow[] items = GroupsData.Rows(connMgr, "SELECT * FROM checklist WHERE FO_Item=@O AND FK_Item=@K",
                "@O", (int)PrimaryKey.EOwner.eGroupMemField, "@K", memberField);
            Assert.Single(items);
            Assert.Equal((int)DynamicChecklist.EStatus.eComplete, Convert.ToInt32(items[0]["Status"]));
            Assert.False(items[0].IsNull("DateCompleted"));
            // With nothing left open the member's field reads Complete.
            Assert.Equal("Complete", HQ.Groups.GetFieldValue(connMgr, field, member, (string)null));
        }

        /// <summary>
        /// The member's checklist field tells the last step while items are open; once none is
        /// open it reads Failed if any item failed (the status MarkFailed sets after its reason).
        /// </summary>
        [Fact]
        public void MembersField_ShowsTheLastStepWhileOpen_ThenFailedIfAnyFailed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey field = ChecklistField(connMgr, out PrimaryKey group);
            foreach (string item in new[] { "Collect ID", "Badge photo", "Sign policy" })
            {
                DefineItem(connMgr, field, item);
            }
            PrimaryKey member = HQ.Groups.AddGroupMem(connMgr, group, GroupsData.NewEmployee(connMgr, "Fay", "Field", Employee.EStatus.eActive));
            PrimaryKey memberField = HQ.Groups.SetCustomField(connMgr, field, member, "");

            string whileOpen = InUI(async () =>
            {
                ChecklistForm form = await ChecklistForm.GetChecklist(connMgr, null, PrimaryKey.EOwner.eGroupMemField, memberField, true, new Point(0, 0));
                await WatcherDone(form);
                ListView list = GroupsData.Find<ListView>(form, "lv_Checklist");
                DynamicChecklistItem Item(string inName) => list.Items.OfType<DynamicChecklistItem>().Single(i => i.Checklist.Name == inName);

                await form.ChecklistMgr.MarkComplete(Item("Collect ID"));
                string value = HQ.Groups.GetFieldValue(connMgr, field, member, (string)null);
                await Item("Badge photo").Checklist.SetStatus(connMgr, DynamicChecklist.EStatus.eFailed, "no photo taken");
                await form.ChecklistMgr.MarkComplete(Item("Sign policy"));
                form.Close();
                return value;
            });

            Assert.Equal("Complete: Collect ID", whileOpen);
            Assert.Equal("Failed", HQ.Groups.GetFieldValue(connMgr, field, member, (string)null));
        }

        /// <summary>
        /// Hold, Assign and Change Due Date ask a dialog first; after OK they call these.
        /// Assigning names the user from the users table and queues the user's event for the
        /// event server, linked to the item.
        /// </summary>
        [Fact]
        public void HoldAssignAndDueDate_AreStoredOnTheMembersItems()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey field = ChecklistField(connMgr, out PrimaryKey group);
            DefineItem(connMgr, field, "Collect ID");
            DefineItem(connMgr, field, "Badge photo");
            PrimaryKey member = HQ.Groups.AddGroupMem(connMgr, group, GroupsData.NewEmployee(connMgr, "Hal", "Hold", Employee.EStatus.eActive));
            PrimaryKey memberField = HQ.Groups.SetCustomField(connMgr, field, member, "");
            DateTime due = DateTime.Today.AddDays(9);

            DynamicChecklist badge = InUI(async () =>
            {
                ChecklistForm form = await ChecklistForm.GetChecklist(connMgr, null, PrimaryKey.EOwner.eGroupMemField, memberField, true, new Point(0, 0));
                await WatcherDone(form);
                ListView list = GroupsData.Find<ListView>(form, "lv_Checklist");
                DynamicChecklist Item(string inName) => list.Items.OfType<DynamicChecklistItem>().Single(i => i.Checklist.Name == inName).Checklist;

                await Item("Collect ID").SetStatus(connMgr, DynamicChecklist.EStatus.eOnHold, "no ID card yet");
                await Item("Badge photo").AssignUser(connMgr, connMgr.UserKey, null, "take it Monday", "Hal Hold");
                await Item("Badge photo").SetDueDate(connMgr, due, "camera away");
                form.Close();
                return Item("Badge photo");
            });

            DataRow[] rows = GroupsData.Rows(connMgr, "SELECT * FROM checklist WHERE FO_Item=@O AND FK_Item=@K ORDER BY PK_Index",
                "@O", (int)PrimaryKey.EOwner.eGroupMemField, "@K", memberField);
            Assert.Equal((int)DynamicChecklist.EStatus.eOnHold, Convert.ToInt32(rows[0]["Status"]));
            Assert.Equal("no ID card yet", rows[0]["Comments"]);
            Assert.Equal(connMgr.UserKey, new PrimaryKey(rows[1], "FK_Assigned", PrimaryKey.EOwner.eUnknown));
            Assert.Equal(TestDatabase.kAdminName, badge.AssignedUserName);
            Assert.Equal(due, Convert.ToDateTime(rows[1]["DueDate"]));
            Assert.Equal("camera away", rows[1]["Comments"]);
            DataRow[] events = GroupsData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@E AND ForeignOwner=@O AND ForeignKey=@K",
                "@E", (long)HQ.Users.User.EUserEvents.eAssignedToChecklistItem, "@O", (int)PrimaryKey.EOwner.eChecklistItem, "@K", badge.ChecklistKey);
            Assert.Single(events);
            Assert.Equal("Hal Hold", events[0]["Comments"]);
            // On hold is still open: the member's field tells no completion yet.
            Assert.NotEqual("Complete", HQ.Groups.GetFieldValue(connMgr, field, member, (string)null));
        }
    }
}
