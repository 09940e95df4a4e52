using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Linq;

namespace HQ.Contracts
{
	///<summary>Represents a "North American Industry Classification System" data record</summary>
	public class NAICS: PKListItem
	{
		public PrimaryKey CANAICSKey { get; set; }
		public string Code { get; set; }
		public string Title { get; set; }

		///<summary>Create a NAICS object from a data row</summary>
		public NAICS(DataRow inRow): base(inRow)
		{
			// CANAICSKey is set only when the column exists and is non-empty. Rows from Load carry
			// the ca_naics link key, and rows read straight from naics don't. DBNull converts to
			// an empty string, so database nulls also leave it null. A null key marks a code that
			// Link will insert.
			if (inRow.Table.Columns.Contains("CANAICSKey") && inRow["CANAICSKey"] != null && inRow["CANAICSKey"].ToString().Length > 0)
				CANAICSKey = new PrimaryKey(inRow,"CANAICSKey",PrimaryKey.EOwner.eUnknown);
			this.Code = inRow["Code"] as string;
			// Title is read from the Name column.
			this.Title = inRow["Name"] as string;
			UpdateItems();
		}

		///<summary>Update list items with current values</summary>
		public override void UpdateItems() 
		{
			string[] items = {Code, Title};
			SetItems(items);
		}

		///<summary>Return a comma separated list of naics titles</summary>
		public static string CodeString(List<NAICS> inCodes)
		{
			// A null list gives an empty string, and deleted entries are skipped. Example: titles
			// A, B (deleted), C give "A, C".
			string codeStr = "";
			if(inCodes == null)
				return codeStr;
			bool first = true;
			foreach(NAICS naics in inCodes)
			{
				if(naics.Deleted)
					continue; 
				if(first)
					first = false;
				else
					codeStr += ", ";
				codeStr += naics.Title;
			}
			return codeStr;
		}

		///<summary>Load all NAICS codes for specified owner (record and type)</summary>
		public static List<NAICS> Load(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			List<NAICS> naics = new List<NAICS>();
			// Each result is a naics row plus the PK_Index of its ca_naics link, ordered by Code.
			string sqlStr = @"SELECT naics.*, ca_naics.PK_Index as CANAICSKey FROM ca_naics 
				INNER JOIN naics ON naics.PK_Index=ca_naics.FK_NAICS 
				WHERE FK_Owner=@FK_Owner AND FO_Owner=@FO_Owner ORDER BY Code";
			Query sqlQuery = new Query(inConnMgr, sqlStr, "naics", false);
			sqlQuery.AddInputParameter("@FO_Owner", inOwner);
			sqlQuery.AddInputParameter("@FK_Owner", inOwnerKey);
			DataTable sqlData = sqlQuery.Run();
			sqlQuery.Close();

			foreach(DataRow row in sqlData.Rows)
			{
				// Rows flagged IsGroup become NAICSGroup objects. A missing column counts as
				// false.
				if(Query.ExtractBool(row,"IsGroup",false))
					naics.Add(new NAICSGroup(row));
				else
					naics.Add(new NAICS(row));
			}
			return naics;
		}

		///<summary>Save list of NAICS objects to database</summary>
		///<param name="inConnMgr">Database connection manager</param>
		///<param name="inCodes">NAICS codes</param>
		///<param name="inOwner">Type of data owner (record) for list</param>
		///<param name="inOwnerKey">Key to data owner (record)</param>
		public static void Save(ConnMgr inConnMgr, List<NAICS> inCodes, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			if(inCodes ==  null)
				return;
			NonQuery sqlCmd = new NonQuery(inConnMgr);
			foreach(NAICS naics in inCodes)
			{
				// Deleted and New means the item was never stored, so there is nothing to delete.
				// A deleted stored item is removed by its link key. Stored items that are not
				// deleted are left as they are.
				if(naics.Deleted)
				{					
					if(naics.New)
						continue;
					string sqlStr2 = "DELETE FROM ca_naics WHERE "+PrimaryKey.WhereClause;
					sqlCmd.Reset(sqlStr2);
					naics.CANAICSKey.AddWhereParms(sqlCmd);
					sqlCmd.Run();
				}
				else if(naics.New)
				{
					string sqlStr3 = "INSERT ca_naics SET FK_NAICS=@FK_NAICS, FK_Owner=@FK_Owner, FO_Owner=@FO_OWner";
					sqlCmd.Reset(sqlStr3);
					sqlCmd.AddInputParameter("@FK_NAICS",naics.Key);
					sqlCmd.AddInputParameter("@FO_Owner",inOwner);
					sqlCmd.AddInputParameter("@FK_Owner",inOwnerKey);
					sqlCmd.Run();
				}
			}
			sqlCmd.Close();
		}

		///<summary>Link the specified NAICS objects (i.e. new NAICS objects not from ca_naics table)
		///to the specified owner (record). Will not link exisitng NAICS (CANAICS) objects!
		///</summary>
		///<param name="inConnMgr">Database connection manager</param>
		///<param name="inOwner">Type of data owner (record) for list</param>
		///<param name="inOwnerKey">Key to data owner (record)</param>
		///<param name="inNAICS">NAICS objects to link</param>
		public static void Link(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, List<NAICS> inNAICS)
		{
			string sqlStr = "INSERT ca_naics SET FK_NAICS=@FK_NAICS, FK_Owner=@FK_Owner, FO_Owner=@FO_Owner";
			NonQuery sqlCmd = new NonQuery(inConnMgr);
			foreach(NAICS naics in inNAICS)
			{
				// Items that already have a link key are skipped, so repeated calls don't insert
				// the same link twice.
				if(naics.CANAICSKey != null)
					continue;
				sqlCmd.Reset(sqlStr);
				sqlCmd.AddInputParameter("@FK_NAICS",naics.Key);
				sqlCmd.AddInputParameter("@FK_Owner",inOwnerKey);
				sqlCmd.AddInputParameter("@FO_Owner",inOwner);
				// Storing the returned key marks the item as linked for later calls.
				naics.CANAICSKey = sqlCmd.Run(naics.CANAICSKey);
			}
			sqlCmd.Close();
		}
		///<summary>Link a single NAICS object to the specified owner (new NAICS only)
		///</summary>
		///<param name="inConnMgr">Database connection manager</param>
		///<param name="inOwner">Type of data owner (record) for list</param>
		///<param name="inOwnerKey">Key to data owner (record)</param>
		public void Link(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			if(this.CANAICSKey != null)
				return;
			string sqlStr = "INSERT ca_naics SET FK_NAICS=@FK_NAICS, FK_Owner=@FK_Owner, FO_Owner=@FO_Owner";
			NonQuery sqlCmd = new NonQuery(inConnMgr, sqlStr);
			sqlCmd.AddInputParameter("@FK_NAICS",this.Key);
			sqlCmd.AddInputParameter("@FK_Owner",inOwnerKey);
			sqlCmd.AddInputParameter("@FO_Owner",inOwner);
			this.CANAICSKey = sqlCmd.Run(this.CANAICSKey);
			sqlCmd.Close();
		}
		///<summary>Combine previously selected NAICS with the current ones; previous items no longer selected are added as deleted.</summary>
		///<param name="ioCurrentItems">Currently selected items</param>
		///<param name="inPrevItems">Previously stored items to combine with</param> 
		public static bool Merge(List<NAICS> ioCurrentItems, List<NAICS> inPrevItems)
		{
			// Previous items whose Key is not among the current items are flagged Deleted and
			// appended, so Save removes their links. Example: current {A, C} and previous {A, B}
			// become {A, C, B deleted}, and the method returns true.
			if(inPrevItems == null || inPrevItems.Count == 0)
				return false; // nothing to do
			bool anyChanges = false;
			foreach(NAICS prevItem in inPrevItems)
			{
				bool alreadyAdded = false;
				foreach(NAICS defChk in ioCurrentItems)
				{
					if(defChk.Key == prevItem.Key)
					{
						alreadyAdded = true;
						break;
					}
				}
				if(alreadyAdded)
					continue; // we already have it...
				anyChanges = true;
				// The previous item object itself is changed, so it also shows as Deleted in
				// inPrevItems.
				prevItem.Deleted = true; // this one's not selected anymore...
				ioCurrentItems.Add(prevItem);
			}
			return anyChanges;
		}

	}
}
