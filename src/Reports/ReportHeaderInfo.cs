using HQ.App;
using System.Data;

namespace HQ.Reports
{
	public class ReportHeaderInfo
	{
		public string Address { get; set; }
		public string CompanyName { get; set; }
		public byte[] Logo { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }

		/// <summary>
		/// Picks one header for the current user: a row for the user wins, then one for the
		/// division, then the row with neither set; returns an empty header when no row matches.
		/// </summary>
		public static ReportHeaderInfo GetReportHeaderInfo(ConnMgr inConnMgr)
		{
			ReportHeaderInfo rep = new ReportHeaderInfo();
			string qry = "SELECT * FROM reportheader WHERE FK_Users=@FK_Users OR FK_Divisions=@FK_Divisions   " +
				"OR (FK_Users IS NULL AND FK_Divisions IS NULL) ORDER BY FK_Users ASC, FK_Divisions ASC";
			Query q = new Query(inConnMgr, qry, "reportheader", false);
			q.AddInputParameter("@FK_Users", inConnMgr.UserKey);
			q.AddInputParameter("@FK_Divisions", inConnMgr.GetDivision());
			DataTable dt = q.Run();
			q.Close();
			if (dt.Rows.Count == 0) return rep;

			// Logic:
			// This score will pull the right header depending on what it can find.
			// If we find an entry for this user, then we pull that.
			// If there are multiple headers from the same user, we use the first one
			// Or, if not, we find the division with the division
			DataRow row = null;
			// The query lists rows for both keys, so the choice is made here; a later row takes
			// over only when it fills a key the current one leaves empty.
			foreach (DataRow r in dt.Rows)
			{
				if (row == null) row = r;
				else if (row.IsNull("FK_Users") && !r.IsNull("FK_Users"))
					row = r;
				else if (row.IsNull("FK_Divisions") && !r.IsNull("FK_Divisions"))
					row = r;
			}

			rep.Address = row["Address"] as string;
			rep.CompanyName = row["CompanyName"] as string;
			// These casts throw when the column is DBNull or not of that type.
			rep.Logo = (byte[])row["Logo"];
			rep.Width = (float)row["LogoWidth"];
			rep.Height = (float)row["LogoHeight"];
			return rep;
		}
	}
}
