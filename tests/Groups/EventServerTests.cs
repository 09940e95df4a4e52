using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HQ.ActionSys;
using Xunit;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// J186, J188, J189, J194: a trigger and its e-mail action made in Define Trigger and Define
    /// Action, a phantom added to a group, and the event server (ActionProcessor, as the AES runs
    /// it) answering its command port, processing the event and mailing the user through an SMTP
    /// listener on this machine. Every host the server may call is pointed at this machine.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class EventServerTests
    {
        private readonly TestDatabase mDb;

        public EventServerTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        private static string Command(int inPort, string inCommand)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", inPort))
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 10000;
                byte[] bytes = Encoding.ASCII.GetBytes(inCommand + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
                return new StreamReader(stream, Encoding.ASCII).ReadLine();
            }
        }

        private static PrimaryKey DefineTriggerWithMail(ConnMgr inConnMgr, string inName)
        {
            using (DefineTrigger trigger = new DefineTrigger(inConnMgr, ActionSys.ActionSys.ECategories.eGeneral,
                (uint)ActionSys.ActionSys.EGeneralEvents.ePhantomAddedToGroup, PrimaryKey.EOwner.eGroupMember))
            {
                trigger.Show();
                GroupsData.Find<TextBox>(trigger, "t_Name").Text = inName;
                GroupsData.Find<Button>(trigger, "b_Save").PerformClick();
            }
            PrimaryKey key = new PrimaryKey(GroupsData.Rows(inConnMgr, "SELECT PK_Index FROM actions_triggers WHERE TriggerName=@N", "@N", inName)[0]);

            using (DefineAction action = new DefineAction(inConnMgr, key))
            {
                action.Show();
                GroupsData.Find<TextBox>(action, "t_Name").Text = "Mail admin";
                ComboBox actions = GroupsData.Find<ComboBox>(action, "cb_Action");
                actions.SelectedItem = actions.Items.Cast<PKListItem<ActionSys.ActionSys.eActions>>().First(i => i.Data == ActionSys.ActionSys.eActions.eNotification);
                CheckedListBox users = GroupsData.Find<CheckedListBox>(action, "clb_Users");
                for (int i = 0; i < users.Items.Count; i++)
                {
                    if (((PKListItem)users.Items[i]).Key == inConnMgr.UserKey)
                    {
                        users.SetItemChecked(i, true);
                    }
                }
                GroupsData.Find<Button>(action, "b_Save").PerformClick();
            }
            return key;
        }

        private static void StopAndWait(ActionProcessor inProcessor)
        {
            inProcessor.Stop();
            FieldInfo timers = typeof(ActionProcessor).GetField("mTimerProcessor", BindingFlags.NonPublic | BindingFlags.Instance);
            DateTime end = DateTime.Now.AddSeconds(30);
            while (timers.GetValue(inProcessor) != null && DateTime.Now < end)
            {
                Thread.Sleep(200);
            }
        }

        [Fact]
        public void PhantomAdded_TriggerMailsTheUser_AndTheCommandPortAnswers()
        {
            ConnMgr connMgr = mDb.AdminSession();
            using (SmtpListener smtp = new SmtpListener())
            {
                int cliPort = GroupsData.FreePort();
                const string nowhere = "http://127.0.0.1:9/";
                Action restore = GroupsData.SetServerValues(connMgr, new Dictionary<string, string>
                {
                    { "MAIL_SMTPServer", "127.0.0.1" }, { "MAIL_SMTPPort", smtp.Port.ToString() },
                    { "MAIL_Username", "aes@hq.test" }, { "MAIL_Password", "local" },
                    { "AES Server Port", cliPort.ToString() }, { "AES SMS Port", GroupsData.FreePort().ToString() },
                    { "MAIL_SMTPServer_HP", "127.0.0.1" }, { "EyeDetect_URL", nowhere + "eyedetect?{0}{1}" },
                    { "VerifEye_URL", nowhere }, { "SMS_URL", nowhere }, { "SMS_URL_DIDWW", nowhere },
                    { "SDN_SDNFile", "ftp://127.0.0.1:9/sdn.csv" }, { "SDN_AliasFile", "ftp://127.0.0.1:9/alt.csv" },
                    { "SDN_AddressFile", "ftp://127.0.0.1:9/add.csv" }, { "DenaliServer", "127.0.0.1" },
                });
                try
                {
                    NonQuery nq = new NonQuery(connMgr, "UPDATE users SET Email=@Email WHERE " + PrimaryKey.WhereClause);
                    nq.AddInputParameter("@Email", "admin@hq.test");
                    connMgr.UserKey.AddWhereParms(nq);
                    nq.Run();
                    nq.Close();
                    if (!connMgr.CheckPermission(Permissions.kReceiveEvents, connMgr.UserKey))
                    {
                        GroupsData.Insert(connMgr, "permissions", "FK_Users", connMgr.UserKey, "Name", Permissions.kReceiveEvents, "Type", 1);
                    }

                    DefineTriggerWithMail(connMgr, "Phantom notice " + Guid.NewGuid().ToString("N").Substring(0, 6));
                    PrimaryKey group = HQ.Groups.CreateGroup(connMgr, "Visitors " + Guid.NewGuid().ToString("N").Substring(0, 6), "", "");
                    HQ.Groups.AddGroupMem(connMgr, group, null);

                    ActionProcessor server = new ActionProcessor(mDb.AdminSession(), new App.TraceLogger(), new RalleVia.NullUserInterface());
                    server.PauseTimers();   // the timed reports and checks are other jobs
                    server.Start();
                    try
                    {
                        Thread.Sleep(1000);
                        Assert.Equal("Not Supported", Command(cliPort, "STATUS"));
                        Assert.Equal("Done", Command(cliPort, "WAKE"));
                        Assert.True(smtp.WaitFor(1, 60), "no mail arrived");
                    }
                    finally
                    {
                        StopAndWait(server);
                    }

                    lock (smtp.Messages)
                    {
                        Assert.Contains(smtp.Messages, m => m.Contains("Subject: AEMonitor - Phantom Added To Group"));
                        Assert.Contains("admin@hq.test", smtp.Recipients);
                    }
                }
                finally
                {
                    restore();
                }
            }
        }
    }
}
