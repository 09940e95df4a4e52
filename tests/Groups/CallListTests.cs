using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// J73: Utilities > Call List shows the user's groups as tabs, each person of a group with the
    /// numbers that can be called; a number on a phone whose equipment was disposed is left out.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class CallListTests
    {
        private readonly TestDatabase mDb;

        public CallListTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void CallList_ShowsEachPersonWithTheCallableNumbers()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey emp = GroupsData.NewEmployee(connMgr, "Cara", "Lane", Employee.EStatus.eActive);
            GroupsData.Insert(connMgr, "phonenums", "FK_Employees", emp, "Descr", "Home", "Number", "5550101", "Options", 0);
            GroupsData.Insert(connMgr, "phonenums", "FK_Employees", emp, "Descr", "Cell", "Number", "5550202", "Options", 0);
            // the cell is a company phone that was disposed of
            PrimaryKey phone = GroupsData.Insert(connMgr, "equipment", "Descr", "Cell phone", "Callable", 1);
            PrimaryKey serial = GroupsData.Insert(connMgr, "serialnumbers", "FK_Equipment", phone, "SerialNumber", "SN-1", "Disposed", 1);
            GroupsData.Insert(connMgr, "eq_phones", "FK_SerialNumbers", serial, "PhoneNumber", "5550202");
            // the rows Create Group and Add to Call List write
            PrimaryKey group = GroupsData.Insert(connMgr, "phonelistcats", "Name", "Night desk", "FK_User", connMgr.UserKey);
            GroupsData.Insert(connMgr, "phonelist", "FK_User", connMgr.UserKey, "Owner", (int)PrimaryKey.EOwner.eEmployee,
                "OwnerKey", emp, "FK_PhoneListCat", group);

            using (SpecialDialogs.CallList list = new SpecialDialogs.CallList(connMgr))
            {
                list.Show();
                Control tab = list.Controls.Find("Night desk", true).Single();
                Panels.PhoneNumDialer person = tab.Controls.OfType<Panels.PhoneNumDialer>().Single();
                Assert.Equal("Lane, Cara", GroupsData.Find<Label>(person, "l_Name").Text);
                Assert.Equal(new[] { "Home: 5550101" }, person.Controls.OfType<LinkLabel>().Select(l => l.Text).ToArray());
            }
        }
    }
}
