using System.Data;

namespace HQ.Polygraphs
{
    /// <summary>
    /// Picks a client from the active clients of the user's divisions, by name or billing ID.
    /// </summary>
    public class LookupClient : PKListDialog
    {
        public LookupClient(ConnMgr inConnMgr)
            : base("Lookup Client", "Select the client:", false, true)
        {
            AddColumn("Client", 250);
            AddColumn("Billing ID", 100);

            string sql = "SELECT PK_Index, Name, BillingID FROM clients WHERE Active=@Active AND FK_Divisions IN "
                       + PrimaryKey.BuildList(inConnMgr.GetAllDivisionsForCurrentUser()) + " ORDER BY Name";
            Query q = new Query(inConnMgr, sql, "clients");
            q.AddInputParameter("@Active", true);
            DataTable dt = q.Run();
            q.Close();
            foreach (DataRow row in dt.Rows)
            {
                AddRow(row, new string[] { row["Name"] as string, row["BillingID"] as string ?? "" });
            }
        }

        public PrimaryKey SelectedClient
        {
            get { return Selection; }
        }
    }
}
