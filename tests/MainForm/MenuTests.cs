using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Administration
{
    /// <summary>
    /// MainForm's empty top-level menus (Contract, Academy, ...) are slots: the active window's
    /// menu replaces the slot of the same caption, and only then does the menu offer anything.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class MenuTests
    {
        private readonly TestDatabase mDb;

        public MenuTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Merges the window's menu into MainForm's slot of that name, as an active MDI child's
        /// menu is merged; returns the items the one menu of that caption then offers.
        /// </summary>
        private static int ItemsInSlot(Form inWindow, string inSlot)
        {
            string caption = new ComponentResourceManager(typeof(MainForm)).GetString(inSlot + ".Text");
            MenuStrip main = new MenuStrip();
            main.Items.Add(new ToolStripMenuItem(caption));
            ToolStripManager.Merge(inWindow.MainMenuStrip, main);
            return main.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == caption).DropDownItems.Count;
        }

        [Fact]
        public void WindowMenusFillTheirMainFormSlots()
        {
            ConnMgr connMgr = mDb.AdminSession();
            NonQuery nq = new NonQuery(connMgr, "INSERT clients SET Name=@Name, Status=@Status, FK_Divisions=@FK_Divisions");
            nq.AddInputParameter("@Name", "Slot Client");
            nq.AddInputParameter("@Status", (int)Client.EStatus.eActive);
            nq.AddInputParameter("@FK_Divisions", connMgr.GetDivision());
            PrimaryKey client = nq.Run("clients");
            nq.Close();

            GeneralContract contract = GeneralContract.NewContractForm(connMgr, client, Contract.EContractType.eVendor, null);
            School.Academy academy = new School.Academy(connMgr, null);
            HR.AppProgress appManager = new HR.AppProgress(connMgr, null);
            try
            {
                Assert.True(ItemsInSlot(contract, "contractToolStripMenuItem") > 0);
                Assert.True(ItemsInSlot(academy, "academyToolStripMenuItem") > 0);
                Assert.True(ItemsInSlot(appManager, "hRToolStripMenuItem") > 0);
            }
            finally
            {
                contract.Close();
                academy.Dispose();
                appManager.Dispose();
            }
        }
    }
}
