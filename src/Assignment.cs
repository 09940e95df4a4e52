/*
 * Loads the staffing assignments of scheduling shifts from the sch_assignments table and wraps
 * each row as an Assignment owned by its Shift. There are two load paths. LoadAll fetches the rows
 * for many shifts in one query, and Load(DataTable, ...) then picks out one shift's rows from that
 * table. Load(ConnMgr, Shift) queries a single shift directly. Each object keeps a supervisor flag
 * and an optional one-letter gender restriction, both read from the row.
 */
using HQ.Scheduling;
using System.Collections;
using System.Data;

namespace HQ
{
	public class Assignment : SchedulingElement
	{
		private bool mSupervisor;
		/// <summary>
		/// Holds the first character of the Gender column; it stays '\0' when the column is null,
		/// so neither MaleOnly nor FemaleOnly is true.
		/// </summary>
		private char mGender;

		protected Assignment(DataRow inRow, ConnMgr inConnMgr, Shift inOwner) :
			base(inRow, "Name", inOwner)
		{
			mSupervisor = Query.ExtractBool(inRow, "Supervisor", false);
			if (!inRow.IsNull("Gender"))
				mGender = ((string)(inRow["Gender"]))[0];
		}

		public static DataTable LoadAll(ConnMgr inConnMgr, DataTable inShiftsDT)
		{
			if (null == inShiftsDT || 0 == inShiftsDT.Rows.Count)
				return null;

			string sql;
			sql = "SELECT PK_Index,Name,Supervisor,Gender,FK_Shifts FROM sch_assignments WHERE (";
			int i = 0;
			for (i = 0; i < inShiftsDT.Rows.Count; i++)
			{
				if (i > 0) sql += " OR ";
				sql += "FK_Shifts=@FK_Shifts" + i.ToString();
			}
			sql += ") ORDER BY Supervisor,Name";
			Query query = new Query(inConnMgr, sql, "sch_assignments", false);
			// The counter restarts so each parameter name lines up with the term built for the
			// same row position in the loop above.
			i = 0;
			foreach (DataRow row in inShiftsDT.Rows)
			{
				query.AddInputParameter("@FK_Shifts" + i.ToString(), row["PK_Index"]);
				++i;
			}
			DataTable dt = query.Run();
			query.Close();
			return dt;
		}

		/// <summary>
		/// Keeps only the rows whose FK_Shifts equals the owner's key, so the table must carry that
		/// column, as the LoadAll result does.
		/// </summary>
		public static ArrayList Load(DataTable inDT, ConnMgr inConnMgr, Shift inOwner)
		{
			ArrayList list = new ArrayList();

			foreach (DataRow row in inDT.Rows)
			{
				long key = (long)row["FK_Shifts"];
				if (inOwner.Key.Index == key)
				{
					Assignment assignment = new Assignment(row, inConnMgr, inOwner);
					list.Add(assignment);
				}
			}
			return list;
		}

		/// <summary>
		/// Runs one query for this shift alone, with results ordered by the Supervisor column and
		/// then by Name.
		/// </summary>
		public static ArrayList Load(ConnMgr inConnMgr, Shift inOwner)
		{
			ArrayList list = new ArrayList();

			string sql;
			sql = "SELECT PK_Index,Name,Supervisor,Gender FROM sch_assignments WHERE FK_Shifts=@FK_Shifts";
			sql += " ORDER BY Supervisor,Name";
			Query query = new Query(inConnMgr, sql, "sch_assignments", false);
			query.AddInputParameter("@FK_Shifts", inOwner.Key);
			DataTable dt = query.Run();
			query.Close();
			foreach (DataRow row in dt.Rows)
			{
				Assignment assignment = new Assignment(row, inConnMgr, inOwner);
				list.Add(assignment);
			}
			return list;
		}

		public bool Supervisor
		{
			get { return mSupervisor; }
		}

		public bool MaleOnly
		{
			get { return 'M' == mGender; }
		}

		public bool FemaleOnly
		{
			get { return 'F' == mGender; }
		}
	}
}
