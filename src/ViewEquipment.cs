/*
 * Lists the equipment types of one division and lets the user define, edit, deprecate, dispose,
 * receive, transfer and view the history of them. The constructor fills the division combo, then
 * LoadData reads the selected division's rows into mItems, the full cached list. FilterItems
 * copies the entries that match the search box into the list view. Define, edit, deprecate and
 * restore write through NonQuery and add an Equipment history entry. After an action the code
 * either patches the selected item and calls its Update, or reloads everything through LoadData.
 * EquipmentListViewItem carries a row's values and renders them as sub-item columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.DevSupport;




namespace HQ
{
	public class ViewEquipment : Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Set while LoadDivisions selects the default division, so
		/// cb_Division_SelectedIndexChanged skips its reload; the constructor calls LoadData itself
		/// right after.
		/// </summary>
		private bool mLoading;
		/// <summary>
		/// Every item loaded for the division, whatever the search text; lv_Items shows only the
		/// filtered subset, and FilterItems rebuilds it from here.
		/// </summary>
		private List<EquipmentListViewItem> mItems;
		private ColumnHeader ch_Descr;
		private ColumnHeader ch_BaseType;
		private ColumnHeader ch_QtyTotal;
		private ColumnHeader ch_QtyInStock;
		private Button b_AddType;
		private ListView lv_Items;
		private Button b_Receive;
		private Button b_Dispose;
		private Button b_History;
		private ColumnHeader ch_ROLevel;
		private ColumnHeader ch_ROQty;
		private CheckBox c_ShowAll;
		private ComboBox cb_Division;
		private Button b_Transfer;
		private Label label1;
		private TextBox t_Search;
		private ColumnHeader ch_Cost;
		private System.ComponentModel.Container components;

		public ViewEquipment(ConnMgr inConnMgr)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mItems = new List<EquipmentListViewItem>();
			SearchManager lSearchManager = new SearchManager(t_Search, 1);
			// Typing in t_Search ends in FilterItems through the SearchManager's DoSearch event.
			lSearchManager.DoSearch += FilterItems;
			// Divisions must load first: LoadData returns without loading anything while no
			// division is selected.
			LoadDivisions();
			LoadData();
		}

		private void LoadDivisions()
		{
			List<PrimaryKey> lDivisions = mConnMgr.GetAllDivisionsForCurrentUser();
			// With no divisions the combo stays empty, so LoadData loads nothing and the actions
			// that need a division return early.
			if ((lDivisions == null) || (lDivisions.Count == 0))
				return;
			string lSQLDiv = "SELECT PK_Index, Name FROM divisions WHERE " + PrimaryKey.BuildList("PK_Index", lDivisions) + "   AND Active=@Active ORDER BY Name";
			Query lQryDiv = new Query(mConnMgr, lSQLDiv, "divisions");
			lQryDiv.AddInputParameter("@Active", true);
			DataTable lTblDiv = lQryDiv.Run();
			lQryDiv.Close();
			// Falls back to the first row, the first active division by name, when the user's
			// current division is not among them.
			int lSelectIndex = 0;
			PrimaryKey lPrimary = mConnMgr.GetDivision();
			foreach (DataRow lRow in lTblDiv.Rows)
			{
				PKListItem lItem = new PKListItem(lRow, lRow["Name"] as string);
				cb_Division.Items.Add(lItem);
				if (lItem.Key == lPrimary)
				{
					lSelectIndex = cb_Division.Items.Count - 1;
				}
			}
			mLoading = true;
			cb_Division.SelectedIndex = lSelectIndex;
			mLoading = false;
		}

		private void FilterItems(object o, string inText)
		{
			// Rebuilds the view from mItems each time, so items removed only from lv_Items come
			// back on the next filter.
			lv_Items.Items.Clear();
			if (inText == null || inText.Length == 0)
			{
				lv_Items.Items.AddRange(mItems.ToArray());
			}
			else
			{
				// The match is a case-insensitive substring test on the item text, the Descr
				// column only; for example "rad" matches "Portable Radio".
				string pLower = inText.ToLower();
				lv_Items.BeginUpdate();
				foreach (EquipmentListViewItem lItem in mItems)
				{
					bool lFound = false;
					if (!lFound)
						lFound = lItem.Text.ToLower().Contains(pLower);
					if (lFound)
						lv_Items.Items.Add(lItem);
				}
				lv_Items.EndUpdate();
			}
		}

		protected void LoadData()
		{
			// lv_Items is not cleared here; the FilterItems call at the end clears it and refills
			// it from mItems.
			mItems.Clear();
			if (cb_Division.SelectedIndex < 0)
				return;
			PrimaryKey pDiv = (cb_Division.SelectedItem as PKListItem).Key;
			string lSQL = "SELECT * FROM equipment WHERE FK_Divisions=@FK_Divisions";
			// Deprecated types are hidden unless Show All is checked.
			if (!c_ShowAll.Checked)
			{
				lSQL += " AND Deprecated=0";
			}
			lSQL += " ORDER BY Descr";
			Query lQry = new Query(mConnMgr, lSQL, "equipment");
			lQry.AddInputParameter("@FK_Divisions", pDiv);
			DataTable lTbl = lQry.Run();
			lQry.Close();
			foreach (DataRow lRow in lTbl.Rows)
			{
				EquipmentListViewItem lItem = new EquipmentListViewItem(lRow);
				lv_Items.Items.Add(lItem);
				mItems.Add(lItem);
			}
			// Reapplies the current search text so a reload keeps the user's filter.
			FilterItems(t_Search, t_Search.Text);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewEquipment));
			lv_Items = new System.Windows.Forms.ListView();
			ch_Descr = new System.Windows.Forms.ColumnHeader();
			ch_BaseType = new System.Windows.Forms.ColumnHeader();
			ch_QtyTotal = new System.Windows.Forms.ColumnHeader();
			ch_QtyInStock = new System.Windows.Forms.ColumnHeader();
			ch_ROLevel = new System.Windows.Forms.ColumnHeader();
			ch_ROQty = new System.Windows.Forms.ColumnHeader();
			ch_Cost = new System.Windows.Forms.ColumnHeader();
			b_AddType = new System.Windows.Forms.Button();
			b_Receive = new System.Windows.Forms.Button();
			b_Dispose = new System.Windows.Forms.Button();
			b_History = new System.Windows.Forms.Button();
			c_ShowAll = new System.Windows.Forms.CheckBox();
			cb_Division = new System.Windows.Forms.ComboBox();
			b_Transfer = new System.Windows.Forms.Button();
			label1 = new System.Windows.Forms.Label();
			t_Search = new System.Windows.Forms.TextBox();
			SuspendLayout();
			// 
			// lv_Items
			// 
			resources.ApplyResources(lv_Items, "lv_Items");
			lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Descr, ch_BaseType, ch_QtyTotal, ch_QtyInStock, ch_ROLevel, ch_ROQty, ch_Cost });
			lv_Items.FullRowSelect = true;
			lv_Items.Name = "lv_Items";
			lv_Items.UseCompatibleStateImageBehavior = false;
			lv_Items.View = System.Windows.Forms.View.Details;
			lv_Items.DoubleClick += new System.EventHandler(this.lv_Items_DoubleClick);
			// 
			// ch_Descr
			// 
			resources.ApplyResources(ch_Descr, "ch_Descr");
			// 
			// ch_BaseType
			// 
			resources.ApplyResources(ch_BaseType, "ch_BaseType");
			// 
			// ch_QtyTotal
			// 
			resources.ApplyResources(ch_QtyTotal, "ch_QtyTotal");
			// 
			// ch_QtyInStock
			// 
			resources.ApplyResources(ch_QtyInStock, "ch_QtyInStock");
			// 
			// ch_ROLevel
			// 
			resources.ApplyResources(ch_ROLevel, "ch_ROLevel");
			// 
			// ch_ROQty
			// 
			resources.ApplyResources(ch_ROQty, "ch_ROQty");
			// 
			// ch_Cost
			// 
			resources.ApplyResources(ch_Cost, "ch_Cost");
			// 
			// b_AddType
			// 
			resources.ApplyResources(b_AddType, "b_AddType");
			b_AddType.Name = "b_AddType";
			b_AddType.Click += new System.EventHandler(this.b_AddType_Click);
			// 
			// b_Receive
			// 
			resources.ApplyResources(b_Receive, "b_Receive");
			b_Receive.Name = "b_Receive";
			b_Receive.Click += new System.EventHandler(this.b_Receive_Click);
			// 
			// b_Dispose
			// 
			resources.ApplyResources(b_Dispose, "b_Dispose");
			b_Dispose.Name = "b_Dispose";
			b_Dispose.Click += new System.EventHandler(this.b_Dispose_Click);
			// 
			// b_History
			// 
			resources.ApplyResources(b_History, "b_History");
			b_History.Name = "b_History";
			b_History.Click += new System.EventHandler(this.b_History_Click);
			// 
			// c_ShowAll
			// 
			resources.ApplyResources(c_ShowAll, "c_ShowAll");
			c_ShowAll.Name = "c_ShowAll";
			c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// cb_Division
			// 
			resources.ApplyResources(cb_Division, "cb_Division");
			cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cb_Division.FormattingEnabled = true;
			cb_Division.Name = "cb_Division";
			cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// b_Transfer
			// 
			resources.ApplyResources(b_Transfer, "b_Transfer");
			b_Transfer.Name = "b_Transfer";
			b_Transfer.Click += new System.EventHandler(this.b_Transfer_Click);
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// t_Search
			// 
			resources.ApplyResources(t_Search, "t_Search");
			t_Search.Name = "t_Search";
			// 
			// ViewEquipment
			// 
			resources.ApplyResources(this, "$this");
			Controls.Add(t_Search);
			Controls.Add(label1);
			Controls.Add(b_Transfer);
			Controls.Add(cb_Division);
			Controls.Add(c_ShowAll);
			Controls.Add(b_History);
			Controls.Add(b_Dispose);
			Controls.Add(b_Receive);
			Controls.Add(b_AddType);
			Controls.Add(lv_Items);
			Name = "ViewEquipment";
			ShowInTaskbar = false;
			WindowState = System.Windows.Forms.FormWindowState.Maximized;
			ResumeLayout(false);
			PerformLayout();

		}

		private void b_AddType_Click(object sender, EventArgs e)
		{
			// A division is needed because the new type is stored under it.
			if (cb_Division.SelectedIndex < 0)
				return;
			PrimaryKey pDiv = (cb_Division.SelectedItem as PKListItem).Key;
			Define_Equipment lDef = new Define_Equipment();
			if (lDef.ShowDialog(this) == DialogResult.Cancel)
				return;
			string lSQL = "INSERT equipment SET Descr=@Descr, BaseType=@BaseType, RequiresSN=@RequiresSN, ReorderLevel=@ROLevel, ReorderQty=@ROQty, Deprecated=@Deprecated, Disposable=@Disposable, FK_Divisions=@FK_Divisions, Cost=@Cost";
			NonQuery lNonQry = new NonQuery(mConnMgr, lSQL);
			lNonQry.AddInputParameter("@Descr", lDef.Descr);
			lNonQry.AddInputParameter("@BaseType", lDef.BaseType);
			lNonQry.AddInputParameter("@RequiresSN", lDef.RequireSN);
			lNonQry.AddInputParameter("@ROLevel", lDef.ROLevel);
			lNonQry.AddInputParameter("@ROQty", lDef.ROQty);
			lNonQry.AddInputParameter("@Deprecated", lDef.Deprecated);
			lNonQry.AddInputParameter("@Disposable", lDef.Disposable);
			lNonQry.AddInputParameter("@FK_Divisions", pDiv);
			lNonQry.AddInputParameter("@Cost", lDef.Cost);
			// Run with the table name returns a key, which the history entry and the new list item
			// then use.
			PrimaryKey pKey = lNonQry.Run("equipment");
			lNonQry.Close();
			Equipment.AddHistoryEntry(pKey, mConnMgr, Equipment.EEvents.eDefined, 0, null);
			// The new item starts with quantity and available 0. It is appended to both lists
			// whatever the search text or sort order, and stays there until the next LoadData.
			EquipmentListViewItem lItem = new EquipmentListViewItem(lDef.Descr, pKey, (Equipment.EBaseTypes)lDef.BaseType, lDef.ROLevel, lDef.ROQty, lDef.RequireSN, lDef.Deprecated, lDef.Disposable, lDef.Cost);
			lv_Items.Items.Add(lItem);
			mItems.Add(lItem);
		}

		private void lv_Items_DoubleClick(object sender, EventArgs e)
		{
			if (lv_Items.SelectedItems.Count < 1)
				return;
			EquipmentListViewItem lItem = lv_Items.SelectedItems[0] as EquipmentListViewItem;
			Define_Equipment lDef = new Define_Equipment(lItem.Text, (int)lItem.BaseType, lItem.SNRequired, lItem.ROLevel, lItem.ROQty, lItem.Deprecated, lItem.Disposable, lItem.Cost);
			if (lDef.ShowDialog(this) == DialogResult.Cancel)
				return;
			// Updates every editable column of the selected type, matched by its key through
			// PrimaryKey.WhereClause and AddWhereParms; the division is not changed.
			string lSQL = "UPDATE equipment SET Descr=@Descr, BaseType=@BaseType, RequiresSN=@RequiresSN, ReorderLevel=@ROLevel, ReorderQty=@ROQty, Deprecated=@Deprecated, Disposable=@Disposable, Cost=@Cost WHERE " + PrimaryKey.WhereClause;
			NonQuery lNonQry = new NonQuery(mConnMgr, lSQL);
			lItem.Key.AddWhereParms(lNonQry);
			lNonQry.AddInputParameter("@Descr", lDef.Descr);
			lNonQry.AddInputParameter("@BaseType", lDef.BaseType);
			lNonQry.AddInputParameter("@RequiresSN", lDef.RequireSN);
			lNonQry.AddInputParameter("@ROLevel", lDef.ROLevel);
			lNonQry.AddInputParameter("@ROQty", lDef.ROQty);
			lNonQry.AddInputParameter("@Deprecated", lDef.Deprecated);
			lNonQry.AddInputParameter("@Disposable", lDef.Disposable);
			lNonQry.AddInputParameter("@Cost", lDef.Cost);
			lNonQry.Run();
			lNonQry.Close();
			Equipment.AddHistoryEntry(lItem.Key, mConnMgr, Equipment.EEvents.eUpdated, 0, null);
			// The item is patched in place rather than reloaded, so an item edited to deprecated
			// stays in view until the next reload; Update redraws its sub-items and color.
			lItem.Text = lDef.Descr;
			lItem.BaseType = (Equipment.EBaseTypes)lDef.BaseType;
			lItem.SNRequired = lDef.RequireSN;
			lItem.ROLevel = lDef.ROLevel;
			lItem.ROQty = lDef.ROQty;
			lItem.Deprecated = lDef.Deprecated;
			lItem.Disposable = lDef.Disposable;
			lItem.Cost = lDef.Cost;
			lItem.Update();
		}

		private void b_Dispose_Click(object sender, EventArgs e)
		{
			if (lv_Items.SelectedItems.Count < 1)
				return;
			EquipmentListViewItem lItem = lv_Items.SelectedItems[0] as EquipmentListViewItem;
			// Key is null when PrimaryKey construction failed in the row constructor, whose
			// exceptions are swallowed.
			if (lItem.Key == null)
				return;
			if (lItem.Deprecated)
			{
				MessageBox.Show(this, "This item is already deprecated.");
				return;
			}
			// A type with no stock is offered for deprecation instead of disposal; any stock goes
			// through Dispose_EquipmentX, which reports the new counts.
			if (lItem.Qty == 0)
			{
				if (MessageBox.Show(this, "The quantity of " + lItem.Text + " is 0.  Do you want to deprecate this equipment type?", "Dispose Equipment", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
					return;
				string lSQL = "UPDATE equipment SET Deprecated=@Deprecated WHERE " + PrimaryKey.WhereClause;
				NonQuery lNonQry = new NonQuery(mConnMgr, lSQL);
				lNonQry.AddInputParameter("@Deprecated", true);
				lItem.Key.AddWhereParms(lNonQry);
				lNonQry.Run();
				Equipment.AddHistoryEntry(lItem.Key, mConnMgr, Equipment.EEvents.eDeprecated, 0, null);
				lItem.Deprecated = true;
				// Removed from lv_Items only, not from mItems, so it reappears on the next filter
				// until LoadData runs.
				if (!c_ShowAll.Checked)
				{
					lv_Items.Items.Remove(lItem);
				}
			}
			else
			{
				Dispose_EquipmentX lDisp = new Dispose_EquipmentX(mConnMgr, lItem.Key);
				if (lDisp.ShowDialog(this) == DialogResult.OK)
				{
					// Quantity and Available come back from the dialog, and the row is redrawn
					// without a database reload.
					lItem.Qty = lDisp.Quantity;
					lItem.Available = lDisp.Available;
					lItem.Update();
				}
			}
		}

		private void b_Receive_Click(object sender, EventArgs e)
		{
			if (lv_Items.SelectedItems.Count < 1)
				return;
			EquipmentListViewItem lItem = lv_Items.SelectedItems[0] as EquipmentListViewItem;
			// Receiving into a deprecated type first restores it, with its own history entry;
			// answering No cancels the whole receive.
			if (lItem.Deprecated)
			{
				if (MessageBox.Show(this, "This item has been deprecated and must be restored before new items can be received.  Would you like to restore it now?", "Deprecated Item", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
					return;
				string lSQL = "UPDATE equipment SET Deprecated=@Deprecated WHERE " + PrimaryKey.WhereClause;
				NonQuery lNonQry = new NonQuery(mConnMgr, lSQL);
				lNonQry.AddInputParameter("@Deprecated", false);
				lItem.Key.AddWhereParms(lNonQry);
				lNonQry.Run();
				Equipment.AddHistoryEntry(lItem.Key, mConnMgr, Equipment.EEvents.eRestored, 0, null);
				lItem.Deprecated = false;
			}
			PrimaryKey pKey = lItem.Key;
			// Types that require serial numbers use a dialog chosen by base type, with
			// Receive_EquipmentX for general and any unlisted type, and reload fully on OK. Other
			// types use Receive_Equipment and patch only this row.
			if (lItem.SNRequired)
			{
				Receive_EquipmentX lRec = null;
				switch (lItem.BaseType)
				{
				case Equipment.EBaseTypes.eCellPhone:
					lRec = new Receive_Phones(mConnMgr, pKey, lItem.Text);
					break;
				case Equipment.EBaseTypes.eVehicle:
					lRec = new Receive_Vehicles(mConnMgr, pKey, lItem.Text);
					break;
				case Equipment.EBaseTypes.eBadgeMedia:
					lRec = new Receive_Creds(mConnMgr, pKey, lItem.Text);
					break;
				case Equipment.EBaseTypes.eGeneral:
				default:
					lRec = new Receive_EquipmentX(mConnMgr, pKey, lItem.Text);
					break;
				}

				if (lRec.ShowDialog(this) == DialogResult.OK)
				{
					LoadData();
				}
			}
			else
			{
				Receive_Equipment lRec = new Receive_Equipment(mConnMgr, pKey, lItem.Text);
				if (lRec.ShowDialog(this) == DialogResult.OK)
				{
					lItem.Qty = lRec.Quantity;
					lItem.Available = lRec.Available;
					lItem.Update();

				}
			}
		}

		private void b_History_Click(object sender, EventArgs e)
		{
			if (lv_Items.SelectedItems.Count < 1)
				return;
			PrimaryKey pKey = (lv_Items.SelectedItems[0] as EquipmentListViewItem).Key;
			EquipmentHistory lForm = new EquipmentHistory(mConnMgr, pKey);
			// Shown modal with no owner, unlike the other dialogs here.
			lForm.ShowDialog();
		}

		private void c_ShowAll_CheckedChanged(object sender, EventArgs e)
		{
			LoadData();
		}

		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips the reload caused by LoadDivisions setting the initial selection.
			if (mLoading)
				return;
			LoadData();
		}

		private void b_Transfer_Click(object sender, EventArgs e)
		{
			if (cb_Division.SelectedIndex < 0)
				return;
			PrimaryKey pDiv = (cb_Division.SelectedItem as PKListItem).Key;

			PrimaryKey pItemKey = null;
			// With nothing selected, a null item key is passed to EqTransfer.
			if (lv_Items.SelectedItems.Count > 0)
				pItemKey = (lv_Items.SelectedItems[0] as EquipmentListViewItem).Key;

			EqTransfer lTransfer = new EqTransfer(mConnMgr, pDiv, pItemKey);
			if (lTransfer.ShowDialog(this) == DialogResult.OK)
			{
				LoadData();
			}
		}

		/// <summary>
		/// List row for one equipment type. Sub-items 1 to 6 hold base type, quantity, available,
		/// reorder level, reorder quantity and cost, in the order of the list view columns after
		/// Descr.
		/// </summary>
		protected class EquipmentListViewItem : ListViewItem
		{
			private PrimaryKey mKey;
			private bool mSNRequired;
			private Equipment.EBaseTypes mBaseType;
			private int mQty;
			private int mAvailable;
			private int mROLevel;
			private int mROQty;
			private decimal? mCost;
			private bool mDeprecated;
			private bool mDisposable;

			public EquipmentListViewItem(DataRow inRow)
				: base(inRow["Descr"] as string)
			{
				// Fields are read in order and any failure is swallowed, so every field from the
				// failing one onward keeps its default. For example, a Quantity that is not an int
				// leaves Qty and Available at 0, Deprecated and Disposable false, and Cost empty.
				try
				{
					mKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
					// Row items start black even when deprecated; only Update grays them.
					ForeColor = Color.Black;
					// Columns are cast to exact types: BaseType as long, the reorder values as
					// int, RequiresSN as short; Cost is read as float and widened to decimal.
					mBaseType = (Equipment.EBaseTypes)((long)(inRow["BaseType"]));
					mROLevel = (int)inRow["ReorderLevel"];
					mROQty = (int)inRow["ReorderQty"];
					mSNRequired = ((short)inRow["RequiresSN"]) != 0;
					mQty = (int)inRow["Quantity"];
					mAvailable = (int)inRow["Available"];
					mDeprecated = Query.ExtractBool(inRow, "Deprecated", false);
					mDisposable = Query.ExtractBool(inRow, "Disposable", false);
					if (!inRow.IsNull("Cost"))
					{
						mCost = (decimal)((float)inRow["Cost"]);
					}
				}
				catch
				{
					//never mind a problem here
				}
				SetSubItems();
			}

			/// <summary>
			/// Overwrites sub-items 1 to 6 in place, so SetSubItems must have run once before.
			/// </summary>
			public void Update()
			{
				SubItems[1].Text = Equipment.BaseType(mBaseType);
				SubItems[2].Text = mQty.ToString();
				SubItems[3].Text = mAvailable.ToString();
				// Both reorder cells follow ROQty: with ROQty 0 and ROLevel 5 both show blank,
				// while with ROQty 10 they show 5 and 10.
				SubItems[4].Text = mROQty == 0 ? "" : mROLevel.ToString();
				SubItems[5].Text = (mROQty == 0) ? "" : mROQty.ToString();
				// Cost uses the current culture's currency format; a null cost shows blank.
				SubItems[6].Text = mCost.HasValue ? mCost.Value.ToString("C") : "";
				if (Deprecated)
					ForeColor = Color.DarkGray;
				else
					ForeColor = Color.Black;
			}

			public EquipmentListViewItem(string inDescr, PrimaryKey inKey, Equipment.EBaseTypes inBaseType, int inROLevel, int inROQty, bool inSNRequired, bool inDeprecated, bool inDisposable, decimal? inCost)
				: base(inDescr)
			{
				mKey = inKey;
				mBaseType = inBaseType;
				mROLevel = inROLevel;
				mROQty = inROQty;
				mSNRequired = inSNRequired;
				// A newly defined type has no stock yet.
				mQty = 0;
				mAvailable = 0;
				mDeprecated = inDeprecated;
				mDisposable = inDisposable;
				mCost = inCost;
				SetSubItems();
			}

			/// <summary>
			/// Appends six sub-items. Each constructor calls it once; a second call would add more
			/// columns rather than replace them.
			/// </summary>
			protected void SetSubItems()
			{
				SubItems.Add(Equipment.BaseType(mBaseType));
				SubItems.Add(mQty.ToString());
				SubItems.Add(mAvailable.ToString());
				SubItems.Add((mROQty == 0) ? "" : mROLevel.ToString());
				SubItems.Add((mROQty == 0) ? "" : mROQty.ToString());
				SubItems.Add(mCost.HasValue ? mCost.Value.ToString("C") : "");
			}

			public PrimaryKey Key
			{
				get
				{
					return mKey;
				}
			}

			public bool SNRequired
			{
				get
				{
					return mSNRequired;
				}
				set
				{
					mSNRequired = value;
				}
			}

			public Equipment.EBaseTypes BaseType
			{
				get
				{
					return mBaseType;
				}
				set
				{
					mBaseType = value;
				}
			}

			public int Qty
			{
				get
				{
					return mQty;
				}
				set
				{
					mQty = value;
				}
			}

			public int Available
			{
				get
				{
					return mAvailable;
				}
				set
				{
					mAvailable = value;
				}
			}

			public bool Deprecated
			{
				get
				{
					return mDeprecated;
				}
				set
				{
					mDeprecated = value;
				}
			}

			public bool Disposable
			{
				get
				{
					return mDisposable;
				}
				set
				{
					mDisposable = value;
				}
			}

			public int ROLevel
			{
				get
				{
					return mROLevel;
				}
				set
				{
					mROLevel = value;
				}
			}

			public int ROQty
			{
				get
				{
					return mROQty;
				}
				set
				{
					mROQty = value;
				}
			}

			public decimal? Cost
			{
				get
				{
					return mCost;
				}
				set
				{
					mCost = value;
				}
			}
		}
	}
}
