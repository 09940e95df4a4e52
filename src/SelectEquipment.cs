using System.Data;

namespace HQ
{
	/// <summary>
	/// Picks the equipment items (one or several) an equipment report is run for.
	/// </summary>
	public class SelectEquipment : PKListDialog
	{
		public SelectEquipment(ConnMgr inConnMgr)
			: base("Select Equipment", "Select the equipment to report on", true, true)
		{
			AddColumn("Equipment", 250);
			AddColumn("On hand", 70);
			Query query = new Query(inConnMgr, "SELECT PK_Index, Descr, Quantity FROM equipment WHERE Deprecated=@Deprecated ORDER BY Descr", "equipment", false);
			query.AddInputParameter("@Deprecated", false);
			DataTable table = query.Run();
			query.Close();
			foreach (DataRow row in table.Rows)
				AddRow(row, new string[] { row["Descr"] as string, System.Convert.ToString(row["Quantity"]) });
		}

		/// <summary>
		/// The keys of the picked items.
		/// </summary>
		public new PrimaryKey[] Selection
		{
			get { return GetSelectionKeys().ToArray(); }
		}
	}
}
