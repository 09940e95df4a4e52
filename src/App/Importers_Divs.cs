/*
 * Splits chosen items from the division-7 equipment list into copies for division 9 and then
 * division 13, and moves the matching checkouts onto those copies. Each pass shows a checkbox
 * dialog over the same non-deprecated division-7 rows. An item starts checked either by a uniform
 * description rule or when some checkout reaches the target division through an employee, client,
 * contract or site. For each item left checked, the target division's checkouts are summed, a new
 * equipment row is inserted with that quantity and a link back to the source, the checkouts are
 * pointed at it, and the source quantity drops by the same sum.
 */
using System;
using System.Data;

namespace HQ.App
{
	/////////////////////////////////////////////////////////////
	internal partial class Importers		
	{
		/////////////////////////////////////////////////////////////
		private static void SplitInventory(ConnMgr inConnMgr)
		{
			// Only division-7 rows with Deprecated 0 are offered, sorted by description; this
			// table is read once and serves both passes.
			string sql = "SELECT equipment.* FROM equipment WHERE FK_Divisions=7 AND Deprecated=0 ORDER BY Descr";
			Query q = new Query(inConnMgr, sql, "equipment", false);
			DataTable dt = q.Run();

			// nq carries every write, while q is reset for each read.
			NonQuery nq = new NonQuery(inConnMgr);

			// Checkboxes lets the user tick several items; each row is added with the starting
			// check state worked out below.
			PKListDialog inventoryItemSelector = new PKListDialog("El Paso Inventory Split", "Select the items to create for El Paso", true);
			inventoryItemSelector.Checkboxes = true;
			inventoryItemSelector.AddColumn("Descr");
			foreach(DataRow dr in dt.Rows) {
				bool useIt = false;

				// A null BaseType counts as general. The column is unboxed as a long and narrowed
				// to int before the enum cast, so a value stored as another type makes the
				// unboxing throw.
				Equipment.EBaseTypes baseType = Equipment.EBaseTypes.eGeneral;
				if(!dr.IsNull("BaseType"))
					baseType = (Equipment.EBaseTypes)(int)((long) dr["BaseType"]);

				// If it is uniform, insist on the inclusion of all uniform items expect oxfords, suit coats, and specialized ties
				if(baseType == Equipment.EBaseTypes.eUniform) {
					// Uniform items start checked and are unchecked when the description contains
					// Oxford, Suit Coat or "Tie - "; for example, Shirt - Oxford White starts
					// unchecked.
					useIt = true;
					string desc = dr["Descr"] as string;
					if(desc.Contains("Oxford"))
						useIt = false;
					if(desc.Contains("Suit Coat"))
						useIt = false;
					if(desc.Contains("Tie - "))
						useIt = false;
				}
				
				// Each count query runs only while the item is still unchecked, so the first link
				// to division 9 that is found ends the checks. The four queries reach division 9
				// through the checkout's employee, its client, its contract or that contract's
				// client, and its site with the site's contract and client.
				if(!useIt) {
					sql = "SELECT COUNT(*) FROM eq_checkout INNER JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND employees.FK_Divisions=9";
					q.Reset(sql);
					q.AddInputParameter("@FK_Equipment", dr["PK_Index"]);
					useIt = q.ExecScalar() > 0;
				}

				if(!useIt) {
					sql = "SELECT COUNT(*) FROM eq_checkout INNER JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND clients.FK_Divisions=9";
					q.Reset(sql);
					q.AddInputParameter("@FK_Equipment", dr["PK_Index"]);
					useIt = q.ExecScalar() > 0;
				}

				if(!useIt) {
					sql = "SELECT COUNT(*) FROM eq_checkout INNER JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND (clients.FK_Divisions=9 OR contracts.FK_Divisions=9)";
					q.Reset(sql);
					q.AddInputParameter("@FK_Equipment", dr["PK_Index"]);
					useIt = q.ExecScalar() > 0;
				}

				if(!useIt) {
					sql = "SELECT COUNT(*) FROM eq_checkout INNER JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND (clients.FK_Divisions=9 OR contracts.FK_Divisions=9 OR sites.FK_Divisions=9)";
					q.Reset(sql);
					q.AddInputParameter("@FK_Equipment", dr["PK_Index"]);
					useIt = q.ExecScalar() > 0;
				}

				inventoryItemSelector.AddRow(dr, dr["Descr"] as string, useIt);
			}

			// Cancel leaves the method at once, so no copies are made and the division-13 dialog
			// never appears.
			if(inventoryItemSelector.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
				return;

			// Only items the user left checked are copied; the computed check state is just a
			// default.
			var newItems = inventoryItemSelector.GetSelection();
			foreach(PKListItem pkli in newItems) {
				sql = "SELECT * FROM equipment WHERE " + PrimaryKey.WhereClause;
				q.Reset(sql);
				pkli.Key.AddWhereParms(q);
				// The source row is read again by key so its current values are copied; Rows[0]
				// throws if the row no longer exists.
				DataRow drSrc = q.Run().Rows[0];

				// These four reads collect the checkouts to move, with their quantities, one read
				// for each path to division 9.
				sql = "SELECT eq_checkout.PK_Index, Quantity FROM eq_checkout INNER JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND employees.FK_Divisions=9";
				q.Reset(sql);
				q.AddInputParameter("@FK_Equipment", pkli.Key);
				DataTable dtValidCheckouts = q.Run();

				sql = "SELECT eq_checkout.PK_Index, Quantity FROM eq_checkout INNER JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND clients.FK_Divisions=9";
				q.Reset(sql);
				q.AddInputParameter("@FK_Equipment", pkli.Key);
				DataTable dtValidCheckouts2 = q.Run();

				sql = "SELECT eq_checkout.PK_Index, Quantity FROM eq_checkout INNER JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND (clients.FK_Divisions=9 OR contracts.FK_Divisions=9)";
				q.Reset(sql);
				q.AddInputParameter("@FK_Equipment", pkli.Key);
				DataTable dtValidCheckouts3 = q.Run();

				sql = "SELECT eq_checkout.PK_Index, Quantity FROM eq_checkout INNER JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND (clients.FK_Divisions=9 OR contracts.FK_Divisions=9)";
				q.Reset(sql);
				q.AddInputParameter("@FK_Equipment", pkli.Key);
				DataTable dtValidCheckouts4 = q.Run();

				// qty is the total of the collected checkout quantities; for example, checkouts of
				// 3 and 2 give 5. Quantity is unboxed as int, so a value stored as another type
				// throws.
				int qty = 0;
				foreach(DataRow dr in dtValidCheckouts.Rows)
					qty += (int) dr["Quantity"];
				foreach(DataRow dr in dtValidCheckouts2.Rows)
					qty += (int)dr["Quantity"];
				foreach(DataRow dr in dtValidCheckouts3.Rows)
					qty += (int)dr["Quantity"];
				foreach(DataRow dr in dtValidCheckouts4.Rows)
					qty += (int)dr["Quantity"];

				// The copy belongs to division 9 and points back to the source through
				// FK_EquipmentBase. It is written with Deprecated 2 and Available 0, takes qty as
				// its Quantity, and copies the remaining columns from the source row.
				sql = "INSERT INTO equipment SET FK_Divisions=@FK_Divisions, FK_EquipmentBase=@FK_EquipmentBase, Deprecated=@Deprecated,"
					+ "PrintTag=@PrintTag, Descr=@Descr, Quantity=@Quantity, Available=@Available, BaseType=@BaseType,"
					+ "RequiresSN=@RequiresSN, ReorderLevel=@ReorderLevel, ReorderQty=@ReorderQty, DefaultCheckout=@DefaultCheckout,"
					+ "AltDescr=@AltDescr, Emp_WeeklyRate=@Emp_WeeklyRate, Client_WeeklyRate=@Client_WeeklyRate, Disposable=@Disposable,"
					+ "Notify=@Notify";
				nq.Reset(sql);
				nq.AddInputParameter("@FK_Divisions", 9);
				nq.AddInputParameter("@FK_EquipmentBase", pkli.Key);
				nq.AddInputParameter("@Deprecated", 2);
				nq.AddInputParameter("@PrintTag", drSrc["PrintTag"]);
				nq.AddInputParameter("@Descr", drSrc["Descr"]);
				nq.AddInputParameter("@Quantity", qty);
				nq.AddInputParameter("@Available", 0);
				nq.AddInputParameter("@BaseType", drSrc["BaseType"]);
				nq.AddInputParameter("@RequiresSN", drSrc["RequiresSN"]);
				nq.AddInputParameter("@ReorderLevel", drSrc["ReorderLevel"]);
				nq.AddInputParameter("@ReorderQty", drSrc["ReorderQty"]);
				nq.AddInputParameter("@DefaultCheckout", drSrc["DefaultCheckout"]);
				nq.AddInputParameter("@AltDescr", drSrc["AltDescr"]);
				nq.AddInputParameter("@Emp_WeeklyRate", drSrc["Emp_WeeklyRate"]);
				nq.AddInputParameter("@Client_WeeklyRate", drSrc["Client_WeeklyRate"]);
				nq.AddInputParameter("@Disposable", drSrc["Disposable"]);
				nq.AddInputParameter("@Notify", drSrc["Notify"]);

				// The key returned here becomes FK_Equipment on every moved checkout, so this
				// insert has to come before the updates.
				PrimaryKey newForAll = nq.Run((PrimaryKey) null);

				// The key clause is bound through an explicit @PK_Index parameter taken from each
				// checkout row, not through AddWhereParms.
				sql = "UPDATE eq_checkout SET FK_Equipment=@FK_Equipment WHERE " + PrimaryKey.WhereClause;
				// Each collected checkout is pointed at the new item with one UPDATE per row.
				foreach(DataRow dr in dtValidCheckouts.Rows) {
					nq.Reset(sql);
					nq.AddInputParameter("@FK_Equipment", newForAll);
					nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nq.Run();
				}
				foreach(DataRow dr in dtValidCheckouts2.Rows) {
					nq.Reset(sql);
					nq.AddInputParameter("@FK_Equipment", newForAll);
					nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nq.Run();
				}
				foreach(DataRow dr in dtValidCheckouts3.Rows) {
					nq.Reset(sql);
					nq.AddInputParameter("@FK_Equipment", newForAll);
					nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nq.Run();
				}
				foreach(DataRow dr in dtValidCheckouts4.Rows) {
					nq.Reset(sql);
					nq.AddInputParameter("@FK_Equipment", newForAll);
					nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nq.Run();
				}

				// The source loses the moved quantity: a source Quantity of 20 with qty 5 becomes
				// 15. The subtraction runs in SQL, so it works on the stored value rather than the
				// one read earlier.
				sql = "UPDATE equipment SET Quantity=Quantity-@Qty WHERE " + PrimaryKey.WhereClause;
				nq.Reset(sql);
				pkli.Key.AddWhereParms(nq);
				nq.AddInputParameter("@Qty", qty);
				nq.Run();
			}

			// The second pass reuses the same list of rows, for division 13. Checkouts moved in
			// the first pass now reference the division-9 copy, so they are no longer found under
			// the source.
			inventoryItemSelector = new PKListDialog("BelleVel Inventory Split", "Select the items to create for BelleVel", true);
			inventoryItemSelector.Checkboxes = true;
			inventoryItemSelector.AddColumn("Descr");
			foreach(DataRow dr in dt.Rows) {
				bool useIt = false;

				Equipment.EBaseTypes baseType = Equipment.EBaseTypes.eGeneral;
				if(!dr.IsNull("BaseType"))
					baseType = (Equipment.EBaseTypes)(int)((long) dr["BaseType"]);

				// If it is uniform, insist on the inclusion of all uniform items expect light blue polos and navy blue pants
				if(baseType == Equipment.EBaseTypes.eUniform) {
					// A uniform item starts checked only when its description contains Light Blue,
					// or contains both Pants and Navy; every other uniform goes on to the checkout
					// queries.
					string desc = dr["Descr"] as string;
					if(desc.Contains("Light Blue"))
						useIt = true;
					else if(desc.Contains("Pants") && desc.Contains("Navy"))
						useIt = true;
				}

				// As in the first pass, each count query runs only while the item is unchecked,
				// this time against division 13.
				if(!useIt) {
					sql = "SELECT COUNT(*) FROM eq_checkout INNER JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND employees.FK_Divisions=13";
					q.Reset(sql);
					q.AddInputParameter("@FK_Equipment", dr["PK_Index"]);
					useIt = q.ExecScalar() > 0;
				}

				if(!useIt) {
					sql = "SELECT COUNT(*) FROM eq_checkout INNER JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND clients.FK_Divisions=13";
					q.Reset(sql);
					q.AddInputParameter("@FK_Equipment", dr["PK_Index"]);
					useIt = q.ExecScalar() > 0;
				}

				if(!useIt) {
					sql = "SELECT COUNT(*) FROM eq_checkout INNER JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND (clients.FK_Divisions=13 OR contracts.FK_Divisions=13)";
					q.Reset(sql);
					q.AddInputParameter("@FK_Equipment", dr["PK_Index"]);
					useIt = q.ExecScalar() > 0;
				}

				if(!useIt) {
					sql = "SELECT COUNT(*) FROM eq_checkout INNER JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND (clients.FK_Divisions=13 OR contracts.FK_Divisions=13 OR sites.FK_Divisions=13)";
					q.Reset(sql);
					q.AddInputParameter("@FK_Equipment", dr["PK_Index"]);
					useIt = q.ExecScalar() > 0;
				}

				inventoryItemSelector.AddRow(dr, dr["Descr"] as string, useIt);
			}

			// Cancel here skips only the division-13 copies; the division-9 copies already written
			// remain.
			if(inventoryItemSelector.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
				return;

			newItems = inventoryItemSelector.GetSelection();
			// Each checked item is copied the same way as in the first pass, with 13 as the
			// division.
			foreach(PKListItem pkli in newItems) {
				sql = "SELECT * FROM equipment WHERE " + PrimaryKey.WhereClause;
				q.Reset(sql);
				pkli.Key.AddWhereParms(q);
				DataRow drSrc = q.Run().Rows[0];

				sql = "SELECT eq_checkout.PK_Index, Quantity FROM eq_checkout INNER JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND employees.FK_Divisions=13";
				q.Reset(sql);
				q.AddInputParameter("@FK_Equipment", pkli.Key);
				DataTable dtValidCheckouts = q.Run();

				sql = "SELECT eq_checkout.PK_Index, Quantity FROM eq_checkout INNER JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND clients.FK_Divisions=13";
				q.Reset(sql);
				q.AddInputParameter("@FK_Equipment", pkli.Key);
				DataTable dtValidCheckouts2 = q.Run();

				sql = "SELECT eq_checkout.PK_Index, Quantity FROM eq_checkout INNER JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND (clients.FK_Divisions=13 OR contracts.FK_Divisions=13)";
				q.Reset(sql);
				q.AddInputParameter("@FK_Equipment", pkli.Key);
				DataTable dtValidCheckouts3 = q.Run();

				sql = "SELECT eq_checkout.PK_Index, Quantity FROM eq_checkout INNER JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE eq_checkout.FK_Equipment=@FK_Equipment AND (clients.FK_Divisions=13 OR contracts.FK_Divisions=13)";
				q.Reset(sql);
				q.AddInputParameter("@FK_Equipment", pkli.Key);
				DataTable dtValidCheckouts4 = q.Run();

				// For example, division-13 checkouts of 4 and 1 give the new row a Quantity of 5.
				int qty = 0;
				foreach(DataRow dr in dtValidCheckouts.Rows)
					qty += (int) dr["Quantity"];
				foreach(DataRow dr in dtValidCheckouts2.Rows)
					qty += (int)dr["Quantity"];
				foreach(DataRow dr in dtValidCheckouts3.Rows)
					qty += (int)dr["Quantity"];
				foreach(DataRow dr in dtValidCheckouts4.Rows)
					qty += (int)dr["Quantity"];

				sql = "INSERT INTO equipment SET FK_Divisions=@FK_Divisions, FK_EquipmentBase=@FK_EquipmentBase, Deprecated=@Deprecated,"
					+ "PrintTag=@PrintTag, Descr=@Descr, Quantity=@Quantity, Available=@Available, BaseType=@BaseType,"
					+ "RequiresSN=@RequiresSN, ReorderLevel=@ReorderLevel, ReorderQty=@ReorderQty, DefaultCheckout=@DefaultCheckout,"
					+ "AltDescr=@AltDescr, Emp_WeeklyRate=@Emp_WeeklyRate, Client_WeeklyRate=@Client_WeeklyRate, Disposable=@Disposable,"
					+ "Notify=@Notify";
				nq.Reset(sql);
				// The copy goes under division 13 with the same Deprecated 2 and Available 0 as
				// the division-9 copies.
				nq.AddInputParameter("@FK_Divisions", 13);
				nq.AddInputParameter("@FK_EquipmentBase", pkli.Key);
				nq.AddInputParameter("@Deprecated", 2);
				nq.AddInputParameter("@PrintTag", drSrc["PrintTag"]);
				nq.AddInputParameter("@Descr", drSrc["Descr"]);
				nq.AddInputParameter("@Quantity", qty);
				nq.AddInputParameter("@Available", 0);
				nq.AddInputParameter("@BaseType", drSrc["BaseType"]);
				nq.AddInputParameter("@RequiresSN", drSrc["RequiresSN"]);
				nq.AddInputParameter("@ReorderLevel", drSrc["ReorderLevel"]);
				nq.AddInputParameter("@ReorderQty", drSrc["ReorderQty"]);
				nq.AddInputParameter("@DefaultCheckout", drSrc["DefaultCheckout"]);
				nq.AddInputParameter("@AltDescr", drSrc["AltDescr"]);
				nq.AddInputParameter("@Emp_WeeklyRate", drSrc["Emp_WeeklyRate"]);
				nq.AddInputParameter("@Client_WeeklyRate", drSrc["Client_WeeklyRate"]);
				nq.AddInputParameter("@Disposable", drSrc["Disposable"]);
				nq.AddInputParameter("@Notify", drSrc["Notify"]);

				PrimaryKey newForAll = nq.Run((PrimaryKey) null);

				sql = "UPDATE eq_checkout SET FK_Equipment=@FK_Equipment WHERE " + PrimaryKey.WhereClause;
				foreach(DataRow dr in dtValidCheckouts.Rows) {
					nq.Reset(sql);
					nq.AddInputParameter("@FK_Equipment", newForAll);
					nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nq.Run();
				}
				foreach(DataRow dr in dtValidCheckouts2.Rows) {
					nq.Reset(sql);
					nq.AddInputParameter("@FK_Equipment", newForAll);
					nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nq.Run();
				}
				foreach(DataRow dr in dtValidCheckouts3.Rows) {
					nq.Reset(sql);
					nq.AddInputParameter("@FK_Equipment", newForAll);
					nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nq.Run();
				}
				foreach(DataRow dr in dtValidCheckouts4.Rows) {
					nq.Reset(sql);
					nq.AddInputParameter("@FK_Equipment", newForAll);
					nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nq.Run();
				}
				// The subtraction applies to the stored quantity, which already includes any
				// reduction made in the division-9 pass.
				sql = "UPDATE equipment SET Quantity=Quantity-@Qty WHERE " + PrimaryKey.WhereClause;
				nq.Reset(sql);
				pkli.Key.AddWhereParms(nq);
				nq.AddInputParameter("@Qty", qty);
				nq.Run();
			}

			q.Close();
			nq.Close();
		}
	}
}
