using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Sales;
using Xunit;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// The sales jobs: J90 the Sales Manager of a sales team member (a new task shows on its hot
    /// list); J93 a proposal set (Edit › Define › Proposals › Edit Proposal Sets › Add,
    /// EditDefPropSet) and J91 a new proposal of that set for a client (NewProposal, then
    /// EditProposal as the Sales Manager opens it). The dialogs the windows open modal are opened
    /// here modeless, with what the window hands them.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class SalesJobTests : IDisposable
    {
        private readonly TestDatabase mDb;
        private readonly ClientsData.UnexpectedBoxes mBoxes = new ClientsData.UnexpectedBoxes();

        public SalesJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        public void Dispose()
        {
            mBoxes.Dispose();
        }

        [Fact]
        public void J90_SalesManager_OfATeamMember_ListsTheTaskMadeWithNewTask()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string title = "Call the harbour " + ClientsData.Tag();
            PrimaryKey team = ClientsData.Insert(connMgr, "sales_team", "TeamName", "East " + ClientsData.Tag());
            ClientsData.Insert(connMgr, "sales_teammems", "FK_SalesTeam", team, "FK_Users", connMgr.UserKey);

            using (SalesManager sales = new SalesManager(connMgr, null))
            {
                sales.Show();

                // New Task opens EditTask for today with an empty title
                using (EditTask task = new EditTask(connMgr, "", DateTime.Today, false))
                {
                    task.Show();
                    ClientsData.Find<TextBox>(task, "t_Name").Text = title;
                    ClientsData.Click(task, "b_Save");
                }

                DataRow row = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM sales_tasks WHERE Title=@T", "@T", title));
                Assert.Equal(connMgr.UserKey.Index, Convert.ToInt64(row["FK_Users"]));
                Assert.Equal(DateTime.Today, ((DateTime)row["DueDate"]).Date);

                // the hot list's task loader picks it up on its next pass
                ListView tasks = ClientsData.Find<ListView>(sales, "lv_HLTasks");
                ClientsData.WaitUntil(() => tasks.Items.Cast<ListViewItem>().Any(i => i.Text == title), 30);
                sales.Close();
            }
        }

        [Fact]
        public void J93_J91_ProposalSet_ThenANewProposalOfIt_IsSavedForTheClient()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = ClientsData.Tag();
            PrimaryKey client = ClientsData.NewClient(connMgr, "Proposal Client " + tag);

            // Edit Proposal Sets › Add: EditDefPropSet for a new set
            using (EditDefPropSet set = new EditDefPropSet(connMgr))
            {
                set.Show();
                ClientsData.Find<ComboBox>(set, "cb_ClientType").SelectedIndex = 0;   // Commercial
                ClientsData.Find<TextBox>(set, "t_Title").Text = "Guards " + tag;
                ClientsData.Find<TextBox>(set, "t_ReportTitle").Text = "Guard Services " + tag;
                ClientsData.Click(set, "b_Save");
            }
            DataRow type = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM prop_types WHERE Name=@N", "@N", "Guards " + tag));
            Assert.Equal("Guard Services " + tag, type["ReportTitle"]);
            Assert.Equal(0L /* Client.EType.eCommercial */, Convert.ToInt64(type["ClientType"]));
            PrimaryKey typeKey = new PrimaryKey(type, PrimaryKey.EOwner.eUnknown);

            // New Proposal (Sales Manager, client selected): NewProposal offers the client's
            // type's sets of its division; the picked one opens EditProposal
            PrimaryKey picked;
            AccessControl.Init(connMgr);   // as the program's start (StartApp) does after login
            using (NewProposal np = new NewProposal(connMgr, Client.EType.eCommercial, connMgr.GetDivision()))
            {
                np.Show();
                ListView types = ClientsData.Find<ListView>(np, "lv_Types");
                ListViewItem item = Assert.Single(types.Items.Cast<ListViewItem>(), i => i.Text == "Guards " + tag);
                item.Selected = true;
                picked = np.ProposalType;
                ClientsData.Click(np, "b_Save");
            }
            Assert.Equal(typeKey.Index, picked.Index);

            using (EditProposal ep = new EditProposal(connMgr, client, picked))
            {
                ep.Show();
                ClientsData.Find<TextBox>(ep, "t_Title").Text = "Harbour patrol " + tag;
                ClientsData.Click(ep, "b_Save");
            }
            // the proposal takes the set's report title
            DataRow proposal = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM proposals WHERE FK_Clients=@C", "@C", client));
            Assert.Equal("Harbour patrol " + tag, proposal["Title"]);
            Assert.Equal("Guard Services " + tag, proposal["ReportTitle"]);
        }
    }
}
