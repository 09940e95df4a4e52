using System.Data;

namespace HQ
{
	/// <summary>
	/// Lists the scheduling stand-ins (people of classification eSchedulingStandIn) of the user's
	/// divisions. "Add Stand-In" enters a new one; OK or a double click opens the selected one in
	/// EditPerson, and the list comes back until the dialog is closed with Cancel or OK with
	/// nothing selected.
	/// </summary>
	public class ManageStandIns : PKListDialog
	{
		private ConnMgr mConnMgr;

		public ManageStandIns(ConnMgr inConnMgr)
			: base("Stand-Ins", "Scheduling stand-ins", false, true)
		{
			mConnMgr = inConnMgr;
			AddColumn("Name", 220);
			AddColumn("Status", 120);
			SetOtherButton("Add Stand-In", b_Add_Click);
			LoadStandIns();
		}

		private void LoadStandIns()
		{
			ClearRows();
			string sql = "SELECT PK_Index, LastName, FirstName, Status FROM employees" +
				" WHERE Classification=@Classification AND FK_Divisions IN " +
				PrimaryKey.BuildList(mConnMgr.GetAllDivisionsForCurrentUser(), false) +
				" ORDER BY LastName, FirstName";
			Query q = new Query(mConnMgr, sql, "employees", false);
			q.AddInputParameter("@Classification", (int)Employee.EClassification.eSchedulingStandIn);
			DataTable dt = q.Run();
			q.Close();
			foreach (DataRow row in dt.Rows)
			{
				string name = row["LastName"] + ", " + row["FirstName"];
				string status = Employee.Status(Employee.EClassification.eSchedulingStandIn, (Employee.EStatus)(long)row["Status"]);
				AddRow(row, new string[] { name, status });
			}
		}

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			new EditPerson(mConnMgr, Employee.EClassification.eSchedulingStandIn, Employee.EStatus.eActive).ShowDialog(this);
			LoadStandIns();
		}

		public new DialogResult ShowDialog(IWin32Window inOwner)
		{
			while (base.ShowDialog(inOwner) == DialogResult.OK && Selection != null)
			{
				new EditPerson(mConnMgr, Selection).ShowDialog(inOwner);
				LoadStandIns();
			}
			return DialogResult.Cancel;
		}
	}
}
