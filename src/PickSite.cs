using System.Collections;
using System.Data;

namespace HQ
{
	/// <summary>
	/// Picks one site, or several, from every site with its client and contract.
	/// </summary>
	public class PickSite : PKListDialog
	{
		public PickSite(ConnMgr inConnMgr, bool inSingleSelection, PrimaryKey inSelection)
			: this(inConnMgr, inSingleSelection, inSelection == null ? new ArrayList() : new ArrayList { inSelection })
		{
		}

		public PickSite(ConnMgr inConnMgr, bool inSingleSelection, ArrayList inSelections)
			: base("Select Site", inSingleSelection ? "Select the site" : "Select the sites", !inSingleSelection, true)
		{
			AddColumn("Site", 200);
			AddColumn("Contract", 150);
			AddColumn("Client", 150);

			string sql = "SELECT sites.PK_Index, sites.Name, contracts.Name AS Contract, clients.Name AS Client FROM sites"
				+ " LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index"
				+ " LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index"
				+ " ORDER BY sites.Name";
			Query query = new Query(inConnMgr, sql, "sites", false);
			DataTable table = query.Run();
			query.Close();
			foreach (DataRow row in table.Rows)
			{
				bool selected = false;
				if (inSelections != null)
					foreach (PrimaryKey key in inSelections)
						if (key != null && key.Index == (long)row["PK_Index"])
							selected = true;
				AddRow(row, new string[] { row["Name"] as string, row["Contract"] as string, row["Client"] as string }, selected);
			}
		}

		public ArrayList Selections
		{
			get { return new ArrayList(GetSelectionKeys()); }
		}

		public string SelectionName
		{
			get { return LVI?.Text; }
		}
	}
}
