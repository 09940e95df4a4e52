/*
 * Edits a default proposal set: a prop_types row with its title, report title, client type and
 * division, plus the personnel, equipment and variables linked to it through prop_defsets rows.
 * Loading reads the type row, then personnel, then equipment, then variables, and hangs each
 * equipment or variable row under the personnel or equipment whose key it carries. Edits stay in
 * memory on the Proposal model objects, and LVIStatus marks each one as new, changed, deleted or
 * normal. Saving writes the type row first, then personnel, equipment and variables in that order,
 * because each later row needs keys that the earlier writes assign.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.Proposals;

namespace HQ
{
	public class EditDefPropSet : Form
	{
		/// <summary>
		/// List row that wraps one CPersonnel. The row's own key is passed as null; the database
		/// key lives on the wrapped model object instead.
		/// </summary>
		private class LVI_Personnel : PKListItem
		{
			public Proposal.CPersonnel Personnel
			{
				get;
				private set;
			}

			public LVI_Personnel(Proposal.CPersonnel inPersonnel) : base((PrimaryKey)null)
			{
				Personnel = inPersonnel;
				UpdateItems();
			}

			/// <summary>
			/// Rebuilds the five cells in the same order as lv_Personnel's columns. PartTime uses
			/// percent format, so a stored fraction of 0.5 shows as fifty percent with two
			/// decimals.
			/// </summary>
			public override void UpdateItems()
			{
				string[] items = new string[5]
				{
					Personnel.Type,
					Personnel.MinBillRate.ToString("C2"),
					Personnel.PayRate.ToString("C2"),
					Personnel.Hours.ToString("N2"),
					Personnel.PartTime.ToString("P2")
				};
				SetItems(items);
			}
		}

		/// <summary>
		/// List row that wraps one CEquipment. Its six cells follow lv_Equipment's columns, with
		/// the Usage and CostBasis enums turned into text through CEquipment.AsString and Quantity
		/// shown as a whole number.
		/// </summary>
		private class LVI_Equipment : PKListItem
		{
			public Proposal.CEquipment Equipment
			{
				get;
				set;
			}

			public LVI_Equipment(Proposal.CEquipment inEquipment)
				: base((PrimaryKey)null)
			{
				Equipment = inEquipment;
				UpdateItems();
			}

			public override void UpdateItems()
			{
				string[] items = new string[6]
				{
					Equipment.Type,
					Equipment.MinBillRate.ToString("C2"),
					Proposal.CEquipment.AsString(Equipment.Usage),
					Equipment.Quantity.ToString("N0"),
					Equipment.Cost.ToString("C2"),
					Proposal.CEquipment.AsString(Equipment.CostBasis)
				};
				SetItems(items);
			}
		}

		private ConnMgr mConnMgr;

		/// <summary>
		/// Key of the prop_types row being edited. When it is null the set has not been stored yet,
		/// so DoSave builds an INSERT instead of an UPDATE.
		/// </summary>
		private PrimaryKey mPropTypesKey;

		/// <summary>
		/// Variables that belong to the set itself, carrying neither a personnel key nor an
		/// equipment key.
		/// </summary>
		private List<Proposal.CVariable> mVariables;

		/// <summary>
		/// Every personnel item loaded or added, including ones flagged deleted. Removing an item
		/// only takes it off the list view, so the save can still issue its DELETE.
		/// </summary>
		private List<LVI_Personnel> mPersonnel;

		/// <summary>
		/// Equipment that is not attached to any personnel. Equipment owned by a personnel lives in
		/// that personnel's mEquipment list instead.
		/// </summary>
		private List<LVI_Equipment> mEquipment;

		private IContainer components;

		private Button b_EVars;

		private Button b_PVars;

		private Label label3;

		private Label label11;

		private ComboBox cb_Divisions;

		private Label label8;

		private ComboBox cb_ClientType;

		private Button b_Variables;

		private Button b_RemovePersonnel;

		private Button b_EditPersonnel;

		private Button b_AddPersonnel;

		private Button b_RemoveEquipment;

		private Button b_EditEquipment;

		private Button b_AddEquipment;

		private Button b_Cancel;

		private Button b_Save;

		private ListView lv_Personnel;

		private ColumnHeader ch_Type;

		private ColumnHeader ch_BillRate;

		private Label label4;

		private ListView lv_Equipment;

		private ColumnHeader ch_EqType;

		private ColumnHeader ch_EBillRate;

		private TextBox t_Title;

		private Label label1;

		private ColumnHeader ch_PayRate;

		private ColumnHeader ch_Hours;

		private ColumnHeader ch_PartTime;

		private ColumnHeader ch_Usage;

		private ColumnHeader ch_Quantity;

		private ColumnHeader ch_Cost;

		private ColumnHeader ch_CostBasis;

		private Label label2;

		private TextBox t_ReportTitle;

		/// <summary>
		/// Constructor for a brand-new set. mPropTypesKey stays null, so the first save inserts a
		/// new row.
		/// </summary>
		public EditDefPropSet(ConnMgr inConnMgr)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mVariables = new List<Proposal.CVariable>();
			mPersonnel = new List<LVI_Personnel>();
			mEquipment = new List<LVI_Equipment>();
			LoadDivisions();
			PrepareForNew();
		}

		public EditDefPropSet(ConnMgr inConnMgr, PrimaryKey inPropTypesKey, bool inDuplicate)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mPropTypesKey = inPropTypesKey;
			mVariables = new List<Proposal.CVariable>();
			mPersonnel = new List<LVI_Personnel>();
			mEquipment = new List<LVI_Equipment>();
			// Divisions must already be in the combo before LoadData runs, because LoadData
			// selects the stored division by matching keys against the combo's items.
			LoadDivisions();
			LoadData();
			// A duplicate first loads the source set's contents and then drops its key, so the
			// save takes the INSERT path for the prop_types row.
			if (inDuplicate)
			{
				SetupDuplicate();
			}
		}

		/// <summary>
		/// Fills the division combo with active divisions sorted by name. A leading all-divisions
		/// entry comes first and stays selected unless LoadData finds a stored division.
		/// </summary>
		private void LoadDivisions()
		{
			cb_Divisions.Items.Clear();
			string sQuery = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active ORDER BY Name";
			Query titlesQ = new Query(mConnMgr, sQuery, "divisions", inRequiresWriteAccess: false);
			titlesQ.AddInputParameter("@Active", inValue: true);
			DataTable titlesT = titlesQ.Run();
			titlesQ.Close();
			PKListItem item = new PKListItem(Properties.Resources.s_AllDivisions);
			cb_Divisions.Items.Add(item);
			cb_Divisions.SelectedItem = item;
			foreach (DataRow r in titlesT.Rows)
			{
				item = new PKListItem(r, r["Name"] as string);
				cb_Divisions.Items.Add(item);
			}
		}

		private void PrepareForNew()
		{
			cb_ClientType.SelectedIndex = 0;
		}

		private void SetupDuplicate()
		{
			mPropTypesKey = null;
		}

		/// <summary>
		/// Reads the single prop_types row for mPropTypesKey and leaves the form empty if there is
		/// none. Personnel load before equipment, and equipment before variables, because each
		/// child row is attached to a parent that is already loaded. ShowPersonnel then fills both
		/// list views.
		/// </summary>
		private void LoadData()
		{
			string sQuery = "SELECT prop_types.Name, prop_types.ReportTitle, prop_types.ClientType, prop_types.FK_Divisions FROM prop_types WHERE prop_types.PK_Index=@FK_PropTypes";
			Query propQ = new Query(mConnMgr, sQuery, "prop_types", inRequiresWriteAccess: false);
			propQ.AddInputParameter("@FK_PropTypes", mPropTypesKey);
			DataTable propT = propQ.Run();
			propQ.Close();
			if (propT.Rows.Count != 0)
			{
				DataRow row = propT.Rows[0];
				t_Title.Text = (row["Name"] as string);
				t_ReportTitle.Text = (row["ReportTitle"] as string);
				// ClientType is stored as a byte and used directly as an index into the five items
				// of cb_ClientType.
				cb_ClientType.SelectedIndex = (byte)row["ClientType"];
				// If the stored division is missing or inactive, no combo item matches it, and the
				// all-divisions entry stays selected.
				if (!row.IsNull("FK_Divisions"))
				{
					PrimaryKey pk = new PrimaryKey(row, "FK_Divisions");
					foreach (PKListItem item in cb_Divisions.Items)
					{
						if (pk == item.Key)
						{
							cb_Divisions.SelectedItem = item;
							break;
						}
					}
				}
				LoadPersonnel();
				LoadEquipment();
				LoadVariables();
				ShowPersonnel();
			}
		}

		/// <summary>
		/// Loads personnel rows linked to this type through prop_defsets. The PropDefSetKey alias
		/// is the link row's key; keeping it as DefSetKey lets a later save update that link
		/// instead of adding a second one.
		/// </summary>
		private void LoadPersonnel()
		{
			string sQuery = "SELECT prop_personnel.*,prop_defsets.MinBillRate, prop_defsets.MinWageRate,prop_defsets.PK_Index AS PropDefSetKey FROM prop_personnel LEFT JOIN prop_defsets ON prop_defsets.FK_PropPersonnel=prop_personnel.PK_Index WHERE prop_defsets.FK_PropTypes=@FK_PropTypes";
			Query q = new Query(mConnMgr, sQuery, "prop_personnel", inRequiresWriteAccess: false);
			q.AddInputParameter("@FK_PropTypes", mPropTypesKey);
			DataTable t = q.Run();
			q.Close();
			if (t.Rows.Count == 0)
			{
				return;
			}
			foreach (DataRow row in t.Rows)
			{
				Proposal.CPersonnel personnel = new Proposal.CPersonnel(row);
				LVI_Personnel item = new LVI_Personnel(personnel);
				personnel.DefSetKey = new PrimaryKey(row, "PropDefSetKey");
				mPersonnel.Add(item);
				lv_Personnel.Items.Add(item);
			}
		}

		/// <summary>
		/// Rows that carry FK_PropPersonnel go under the matching loaded personnel, and a row whose
		/// personnel matches none is not kept. All other rows become standalone items in
		/// mEquipment. They are not added to lv_Equipment here; ShowEquipment shows them later.
		/// </summary>
		private void LoadEquipment()
		{
			string sQuery = "SELECT prop_equipment.*,prop_defsets.MinBillRate, prop_defsets.MinWageRate,prop_defsets.PK_Index AS PropDefSetKey FROM prop_equipment LEFT JOIN prop_defsets ON prop_defsets.FK_PropEquipment=prop_equipment.PK_Index WHERE prop_defsets.FK_PropTypes=@FK_PropTypes";
			Query q = new Query(mConnMgr, sQuery, "prop_equipment", inRequiresWriteAccess: false);
			q.AddInputParameter("@FK_PropTypes", mPropTypesKey);
			DataTable t = q.Run();
			q.Close();
			if (t.Rows.Count == 0)
			{
				return;
			}
			foreach (DataRow r in t.Rows)
			{
				if (!r.IsNull("FK_PropPersonnel"))
				{
					PrimaryKey fkP = new PrimaryKey(r, "FK_PropPersonnel");
					foreach (LVI_Personnel p in mPersonnel)
					{
						if (p.Personnel.Key == fkP)
						{
							Proposal.CEquipment equipment2 = new Proposal.CEquipment(r);
							p.Personnel.Add(equipment2);
							equipment2.DefSetKey = new PrimaryKey(r, "PropDefSetKey");
						}
					}
					continue;
				}
				Proposal.CEquipment equipment = new Proposal.CEquipment(r);
				LVI_Equipment item = new LVI_Equipment(equipment);
				equipment.DefSetKey = new PrimaryKey(r, "PropDefSetKey");
				mEquipment.Add(item);
			}
		}

		/// <summary>
		/// Sorts each variable row into one of three places by its foreign keys. This only works
		/// after LoadPersonnel and LoadEquipment have built the parents.
		/// </summary>
		private void LoadVariables()
		{
			string sQuery = "SELECT prop_vars.*,prop_defsets.MinBillRate, prop_defsets.MinWageRate,prop_defsets.PK_Index AS PropDefSetKey FROM prop_vars LEFT JOIN prop_defsets ON prop_defsets.FK_PropVars=prop_vars.PK_Index WHERE prop_defsets.FK_PropTypes=@FK_PropTypes";
			Query q = new Query(mConnMgr, sQuery, "prop_vars", inRequiresWriteAccess: false);
			q.AddInputParameter("@FK_PropTypes", mPropTypesKey);
			DataTable t = q.Run();
			q.Close();
			if (t.Rows.Count == 0)
			{
				return;
			}
			foreach (DataRow r in t.Rows)
			{
				// A personnel key with no equipment key makes a personnel-level variable.
				if (!r.IsNull("FK_PropPersonnel") && r.IsNull("FK_PropEquipment"))
				{
					PrimaryKey fkP = new PrimaryKey(r, "FK_PropPersonnel");
					foreach (LVI_Personnel p2 in mPersonnel)
					{
						if (p2.Personnel.Key == fkP)
						{
							Proposal.CVariable var3 = new Proposal.CVariable(r);
							p2.Personnel.Add(var3);
							var3.DefSetKey = new PrimaryKey(r, "PropDefSetKey");
						}
					}
					continue;
				}
				// A row with an equipment key, whether or not it also has a personnel key, is
				// matched against standalone equipment first. Equipment under personnel is
				// searched only when no standalone item matched, and a row that matches nothing is
				// dropped.
				if (!r.IsNull("FK_PropEquipment"))
				{
					bool found = false;
					PrimaryKey fkEq = new PrimaryKey(r, "FK_PropEquipment");
					foreach (LVI_Equipment e in mEquipment)
					{
						if (e.Equipment.Key == fkEq)
						{
							Proposal.CVariable var = new Proposal.CVariable(r);
							e.Equipment.Add(var);
							var.DefSetKey = new PrimaryKey(r, "PropDefSetKey");
							found = true;
						}
					}
					if (!found)
					{
						foreach (LVI_Personnel p in mPersonnel)
						{
							if (p.Personnel.mEquipment == null)
							{
								continue;
							}
							foreach (Proposal.CEquipment eq in p.Personnel.mEquipment)
							{
								if (eq.Key == fkEq)
								{
									Proposal.CVariable var2 = new Proposal.CVariable(r);
									eq.Add(var2);
									var2.DefSetKey = new PrimaryKey(r, "PropDefSetKey");
								}
							}
						}
					}
					continue;
				}
				// A row with neither key becomes a set-level variable.
				Proposal.CVariable v = new Proposal.CVariable(r);
				mVariables.Add(v);
				v.DefSetKey = new PrimaryKey(r, "PropDefSetKey");
			}
		}

		/// <summary>
		/// The dialog receives the same list object that SaveVariables later walks for set-level
		/// variables.
		/// </summary>
		private void b_Variables_Click(object sender, EventArgs e)
		{
			EditVarList e2 = new EditVarList(mVariables);
			e2.ShowDialog(this);
		}

		private void lv_Personnel_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowEquipment();
		}

		/// <summary>
		/// With no personnel selected, the view shows the standalone LVI_Equipment items
		/// themselves. With a selection, it builds fresh wrappers around the first selected
		/// personnel's CEquipment objects. Edits made through a wrapper change the shared model
		/// object, so nothing is lost when these wrappers are rebuilt.
		/// </summary>
		private void ShowEquipment()
		{
			lv_Equipment.Items.Clear();
			if (lv_Personnel.SelectedItems.Count == 0)
			{
				foreach (LVI_Equipment e2 in mEquipment)
				{
					lv_Equipment.Items.Add(e2);
				}
				return;
			}
			LVI_Personnel item = (LVI_Personnel)lv_Personnel.SelectedItems[0];
			if (item.Personnel.mEquipment == null)
			{
				return;
			}
			foreach (Proposal.CEquipment e in item.Personnel.mEquipment)
			{
				LVI_Equipment i = new LVI_Equipment(e);
				lv_Equipment.Items.Add(i);
			}
		}

		/// <summary>
		/// Rebuilds the personnel view from mPersonnel and then refreshes the equipment view. With
		/// nothing selected at that point, the standalone equipment is shown.
		/// </summary>
		private void ShowPersonnel()
		{
			lv_Personnel.Items.Clear();
			foreach (LVI_Personnel p in mPersonnel)
			{
				lv_Personnel.Items.Add(p);
			}
			ShowEquipment();
		}

		/// <summary>
		/// Creates the list if it is missing, so the dialog edits a list that SaveVariables will
		/// later find on this personnel.
		/// </summary>
		private void b_PVars_Click(object sender, EventArgs e)
		{
			if (lv_Personnel.SelectedItems.Count != 0)
			{
				LVI_Personnel p = (LVI_Personnel)lv_Personnel.SelectedItems[0];
				if (p.Personnel.mVariables == null)
				{
					p.Personnel.mVariables = new List<Proposal.CVariable>();
				}
				EditVarList e2 = new EditVarList(p.Personnel.mVariables);
				e2.ShowDialog(this);
			}
		}

		/// <summary>
		/// Same as b_PVars_Click, but for the variables of the selected equipment, whether it is
		/// standalone or belongs to a personnel.
		/// </summary>
		private void b_EVars_Click(object sender, EventArgs e)
		{
			if (lv_Equipment.SelectedItems.Count != 0)
			{
				LVI_Equipment item = (LVI_Equipment)lv_Equipment.SelectedItems[0];
				if (item.Equipment.mVariables == null)
				{
					item.Equipment.mVariables = new List<Proposal.CVariable>();
				}
				EditVarList e2 = new EditVarList(item.Equipment.mVariables);
				e2.ShowDialog(this);
			}
		}

		/// <summary>
		/// Offers personnel rows that have neither FK_Proposals nor TypeKey set. Each chosen entry
		/// is flagged eNew, so SavePersonnel takes the INSERT path for it.
		/// </summary>
		private void b_AddPersonnel_Click(object sender, EventArgs e)
		{
			string sQuery = "SELECT PK_Index, Type FROM prop_personnel WHERE FK_Proposals IS NULL AND TypeKey IS NULL";
			Query q = new Query(mConnMgr, sQuery, "prop_personnel", inRequiresWriteAccess: false);
			DataTable t = q.Run();
			q.Close();
			PKListDialog list2 = new PKListDialog(ProposalsLocalization.s_AddPersonnelTitle, ProposalsLocalization.s_AddPersonnel, inMultiSelect: true);
			list2.AddColumn(ProposalsLocalization.s_Name);
			foreach (DataRow r in t.Rows)
			{
				list2.AddRow(r, r["Type"] as string);
			}
			if (list2.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			foreach (PKListItem item2 in list2.GetSelection())
			{
				Proposal.CPersonnel person = new Proposal.CPersonnel(mConnMgr, item2.Key, true);
				person.LVIStatus = Proposal.ELVIStatus.eNew;
				LVI_Personnel item = new LVI_Personnel(person);
				mPersonnel.Add(item);
				lv_Personnel.Items.Add(item);
			}
		}

		private void b_EditPersonnel_Click(object sender, EventArgs e)
		{
			DoEditPersonnel();
		}

		/// <summary>
		/// Shared by the Edit button and the double-click handler. The row text is refreshed unless
		/// the dialog was cancelled.
		/// </summary>
		private void DoEditPersonnel()
		{
			if (lv_Personnel.SelectedItems.Count != 0)
			{
				LVI_Personnel item = (LVI_Personnel)lv_Personnel.SelectedItems[0];
				EditPersonnel e = new EditPersonnel(mConnMgr, item.Personnel);
				if (e.ShowDialog(this) != DialogResult.Cancel)
				{
					item.UpdateItems();
				}
			}
		}

		/// <summary>
		/// Flags the model as deleted and removes the item from the view only. It stays in
		/// mPersonnel, so SavePersonnel deletes its stored row and, through inShouldDelete, deletes
		/// its equipment too.
		/// </summary>
		private void b_RemovePersonnel_Click(object sender, EventArgs e)
		{
			if (lv_Personnel.SelectedItems.Count != 0)
			{
				LVI_Personnel item = (LVI_Personnel)lv_Personnel.SelectedItems[0];
				item.Personnel.LVIStatus = Proposal.ELVIStatus.eDeleted;
				item.Deleted = true;
				lv_Personnel.Items.Remove(item);
			}
		}

		/// <summary>
		/// A new item starts as weekly cost, 40 hours, quantity 1 and shared usage. The dialog is
		/// told whether a personnel is currently selected.
		/// </summary>
		private void b_AddEquipment_Click(object sender, EventArgs e)
		{
			Proposal.CEquipment eq = new Proposal.CEquipment
			{
				CostBasis = Proposal.CEquipment.ECostBasis.eWeekly,
				Hours = 40m,
				Quantity = decimal.One,
				Usage = Proposal.CEquipment.UsageStyle.eShared,
				UsePartTime = false,
				LVIStatus = Proposal.ELVIStatus.eNew
			};
			EditEquipment e2 = new EditEquipment(mConnMgr, eq, lv_Personnel.SelectedItems.Count != 0);
			if (e2.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			LVI_Equipment item = new LVI_Equipment(eq);
			lv_Equipment.Items.Add(item);
			item.UpdateItems();
			// Where the equipment goes is decided by the personnel selection at the moment it is
			// added: under that personnel, or into the standalone list.
			if (lv_Personnel.SelectedItems.Count != 0)
			{
				((LVI_Personnel)lv_Personnel.SelectedItems[0]).Personnel.Add(eq);
			}
			else
			{
				mEquipment.Add(item);
			}
		}

		private void b_EditEquipment_Click(object sender, EventArgs e)
		{
			DoEditEquipment();
		}

		/// <summary>
		/// Shared by the Edit button and the double-click handler. As when adding, the dialog is
		/// told whether a personnel is selected.
		/// </summary>
		private void DoEditEquipment()
		{
			if (lv_Equipment.SelectedItems.Count != 0)
			{
				LVI_Equipment item = (LVI_Equipment)lv_Equipment.SelectedItems[0];
				EditEquipment e = new EditEquipment(mConnMgr, item.Equipment, lv_Personnel.SelectedItems.Count != 0);
				if (e.ShowDialog(this) != DialogResult.Cancel)
				{
					item.UpdateItems();
				}
			}
		}

		/// <summary>
		/// The deleted status is set on the shared CEquipment. So even for equipment under a
		/// personnel, whose wrapper is thrown away on the next refresh, the save still finds the
		/// flag and deletes the stored row.
		/// </summary>
		private void b_RemoveEquipment_Click(object sender, EventArgs e)
		{
			if (lv_Equipment.SelectedItems.Count != 0)
			{
				LVI_Equipment item = (LVI_Equipment)lv_Equipment.SelectedItems[0];
				item.Equipment.LVIStatus = Proposal.ELVIStatus.eDeleted;
				item.Deleted = true;
				lv_Equipment.Items.Remove(item);
			}
		}

		private void lv_Personnel_DoubleClick(object sender, EventArgs e)
		{
			DoEditPersonnel();
		}

		private void lv_Equipment_DoubleClick(object sender, EventArgs e)
		{
			DoEditEquipment();
		}

		/// <summary>
		/// Close runs only after DoSave returns. If DoSave throws, the dialog stays open without an
		/// OK result.
		/// </summary>
		private void b_Save_Click(object sender, EventArgs e)
		{
			DoSave();
			base.DialogResult = DialogResult.OK;
			Close();
		}

		private void DoSave()
		{
			// Uses the INSERT ... SET form for a new set and UPDATE ... SET with a WHERE on
			// PK_Index for an existing one.
			string sSql = ((mPropTypesKey == null) ? "INSERT " : "UPDATE ") + "prop_types SET Name=@Name, ReportTitle=@ReportTitle, ClientType=@ClientType,FK_Divisions=@FK_Divisions";
			if (mPropTypesKey != null)
			{
				sSql += " WHERE PK_Index=@PK_Index";
			}
			NonQuery q = new NonQuery(mConnMgr, sSql);
			if (mPropTypesKey != null)
			{
				q.AddInputParameter("@PK_Index", mPropTypesKey);
			}
			q.AddInputParameter("@Name", t_Title.Text);
			q.AddInputParameter("@ReportTitle", t_ReportTitle.Text);
			// Client type is saved as the combo index, the reverse of LoadData's byte read.
			q.AddInputParameter("@ClientType", cb_ClientType.SelectedIndex);
			PKListItem divItem = (PKListItem)cb_Divisions.SelectedItem;
			if (divItem == null)
			{
				q.AddInputParameter("@FK_Divisions", null);
			}
			else
			{
				q.AddInputParameter("@FK_Divisions", divItem.Key);
			}
			// The key returned by Run replaces the held key. Later prop_defsets rows then point at
			// this type, and any further save of this form updates the row instead of inserting it
			// again.
			mPropTypesKey = q.Run(mPropTypesKey);
			q.Close();
			// Personnel go first because their equipment needs their keys. Variables go last
			// because they need the personnel and equipment keys.
			SavePersonnel();
			SaveEquipment();
			SaveVariables();
		}

		/// <summary>
		/// One NonQuery is reused for every statement through Reset. Items with eNormal status are
		/// skipped entirely.
		/// </summary>
		private void SavePersonnel()
		{
			NonQuery q = new NonQuery(mConnMgr);
			foreach (LVI_Personnel item in mPersonnel)
			{
				if (item.Personnel.LVIStatus == Proposal.ELVIStatus.eNormal)
				{
					continue;
				}
				if (item.Personnel.LVIStatus == Proposal.ELVIStatus.eDeleted)
				{
					// A deleted item that was never stored has a null key and is simply dropped.
					if (!(item.Personnel.Key == null))
					{
						string sql2 = "DELETE FROM prop_personnel WHERE PK_Index=@PK_Index";
						q.Reset(sql2);
						q.AddInputParameter("@PK_Index", item.Personnel.Key);
						q.Run();
					}
					continue;
				}
				// An eChanged item is updated; any other remaining status is inserted.
				// FK_Proposals is always written as NULL.
				string sql = ((item.Personnel.LVIStatus == Proposal.ELVIStatus.eChanged) ? "UPDATE " : "INSERT ") + "prop_personnel SET Type=@Type, TypeKey=@TypeKey, PayRate=@PayRate, Comments=@Comments, Hours=@Hours, IsService=@IsService,Parttime=@Parttime, BillRate=@BillRate, MinBillRate=@MinBillRate, Count=@Count, FK_Proposals=@FK_Proposals";
				if (item.Personnel.LVIStatus == Proposal.ELVIStatus.eChanged)
				{
					sql += " WHERE PK_Index=@PK_Index";
				}
				q.Reset(sql);
				if (item.Personnel.LVIStatus == Proposal.ELVIStatus.eChanged)
				{
					q.AddInputParameter("@PK_Index", item.Personnel.Key);
				}
				q.AddInputParameter("@Type", item.Personnel.Type);
				q.AddInputParameter("@TypeKey", item.Personnel.TypeKey);
				q.AddInputParameter("@PayRate", item.Personnel.PayRate);
				q.AddInputParameter("@Comments", item.Personnel.Comments);
				q.AddInputParameter("@Hours", item.Personnel.Hours);
				q.AddInputParameter("@Parttime", item.Personnel.PartTime);
				q.AddInputParameter("@BillRate", item.Personnel.BillRate);
				q.AddInputParameter("@MinBillRate", item.Personnel.MinBillRate);
				q.AddInputParameter("@Count", item.Personnel.Personnel);
				q.AddInputParameter("@FK_Proposals", null);
				q.AddInputParameter("@IsService", item.Personnel.IsService);
				item.Personnel.Key = q.Run(item.Personnel.Key);
				// Writes or updates the prop_defsets link that ties this personnel to the type.
				// MinWageRate on the link is written as NULL.
				string sDef = (item.Personnel.DefSetKey == null) ? "INSERT" : "UPDATE";
				sDef += " prop_defsets SET MinWageRate=@MinWageRate,FK_PropTypes=@FK_PropTypes, FK_PropPersonnel=@FK_PropPersonnel";
				if (item.Personnel.DefSetKey != null)
				{
					sDef += " WHERE PK_Index=@PK_Index";
				}
				q.Reset(sDef);
				if (item.Personnel.DefSetKey != null)
				{
					q.AddInputParameter("@PK_Index", item.Personnel.DefSetKey);
				}
				q.AddInputParameter("@FK_PropTypes", mPropTypesKey);
				q.AddInputParameter("@FK_PropPersonnel", item.Personnel.Key);
				q.AddInputParameter("@MinWageRate", null);
				item.Personnel.DefSetKey = q.Run(item.Personnel.DefSetKey);
			}
			// Equipment is saved in a second pass, after every personnel key has been assigned.
			// Equipment under a deleted personnel is forced to be deleted as well.
			foreach (LVI_Personnel l in mPersonnel)
			{
				if (l.Personnel.mEquipment == null)
				{
					continue;
				}
				foreach (Proposal.CEquipment e in l.Personnel.mEquipment)
				{
					SaveEquipment(e, q, l.Personnel.Key, l.Personnel.LVIStatus == Proposal.ELVIStatus.eDeleted);
				}
			}
			q.Close();
		}

		/// <summary>
		/// Standalone equipment is saved with a null personnel key and is never force-deleted.
		/// </summary>
		private void SaveEquipment()
		{
			NonQuery q = new NonQuery(mConnMgr);
			foreach (LVI_Equipment e in mEquipment)
			{
				SaveEquipment(e.Equipment, q, null, inShouldDelete: false);
			}
			q.Close();
		}

		/// <summary>
		/// Saves one equipment row and its prop_defsets link, following the same status rules as
		/// SavePersonnel. inPersonnelKey becomes the row's FK_PropPersonnel.
		/// </summary>
		private void SaveEquipment(Proposal.CEquipment e, NonQuery q, PrimaryKey inPersonnelKey, bool inShouldDelete)
		{
			// The forced deletion is stored on the object itself, so its status stays eDeleted
			// after the save.
			if (inShouldDelete)
			{
				e.LVIStatus = Proposal.ELVIStatus.eDeleted;
			}
			if (e.LVIStatus != Proposal.ELVIStatus.eNormal)
			{
				if (e.LVIStatus == Proposal.ELVIStatus.eDeleted)
				{
					if (!(e.Key == null))
					{
						string sql3 = "DELETE FROM prop_equipment WHERE PK_Index=@PK_Index";
						q.Reset(sql3);
						q.AddInputParameter("@PK_Index", e.Key);
						q.Run();
					}
					return;
				}
				string sql = ((e.LVIStatus == Proposal.ELVIStatus.eChanged) ? "UPDATE " : "INSERT ") + "prop_equipment SET `Type`=@Type, TypeKey=@TypeKey, Comments=@Comments, Hours=@Hours, Cost=@Cost, CostBasis=@CostBasis,`Usage`=@Usage, Parttime=@Parttime, BillRate=@BillRate, MinBillRate=@MinBillRate, Quantity=@Quantity, FK_Proposals=@FK_Proposals,FK_PropPersonnel=@FK_PropPersonnel, CostAddWages=@CostAddWages, WageHours=@WageHours";
				if (e.LVIStatus == Proposal.ELVIStatus.eChanged)
				{
					sql += " WHERE PK_Index=@PK_Index";
				}
				q.Reset(sql);
				if (e.LVIStatus == Proposal.ELVIStatus.eChanged)
				{
					q.AddInputParameter("@PK_Index", e.Key);
				}
				q.AddInputParameter("@Type", e.Type);
				q.AddInputParameter("@TypeKey", e.TypeKey);
				q.AddInputParameter("@Comments", e.Comments);
				q.AddInputParameter("@Hours", e.Hours);
				q.AddInputParameter("@Cost", e.Cost);
				// Enums are stored as their integer values.
				q.AddInputParameter("@CostBasis", (int)e.CostBasis);
				q.AddInputParameter("@Usage", (int)e.Usage);
				q.AddInputParameter("@Parttime", e.UsePartTime);
				q.AddInputParameter("@BillRate", e.BillRate);
				q.AddInputParameter("@MinBillRate", e.MinBillRate);
				q.AddInputParameter("@Quantity", e.Quantity);
				q.AddInputParameter("@FK_Proposals", null);
				q.AddInputParameter("@FK_PropPersonnel", inPersonnelKey);
				q.AddInputParameter("@CostAddWages", e.CostAddWages);
				q.AddInputParameter("@WageHours", e.WageHours);
				e.Key = q.Run(e.Key);
				// Writes the link row for this equipment. The link's MinBillRate is written as
				// NULL; the equipment's own MinBillRate is already on its prop_equipment row.
				sql = ((e.DefSetKey == null) ? "INSERT" : "UPDATE");
				sql += " prop_defsets SET MinBillRate=@MinBillRate,FK_PropTypes=@FK_PropTypes, FK_PropEquipment=@FK_PropEquipment";
				if (e.DefSetKey != null)
				{
					sql += " WHERE PK_Index=@PK_Index";
				}
				q.Reset(sql);
				if (e.DefSetKey != null)
				{
					q.AddInputParameter("@PK_Index", e.DefSetKey);
				}
				q.AddInputParameter("@FK_PropTypes", mPropTypesKey);
				q.AddInputParameter("@FK_PropEquipment", e.Key);
				q.AddInputParameter("@MinBillRate", null);
				e.DefSetKey = q.Run(e.DefSetKey);
			}
		}

		/// <summary>
		/// Saves one variable and its prop_defsets link. The two keys record whether the variable
		/// belongs to the set (both null), a personnel, an equipment, or an equipment under a
		/// personnel (both set).
		/// </summary>
		private void SaveVariable(Proposal.CVariable v, NonQuery q, PrimaryKey inPersonnelKey, PrimaryKey inEquipmentKey)
		{
			if (v.LVIStatus == Proposal.ELVIStatus.eNormal)
			{
				return;
			}
			if (v.LVIStatus == Proposal.ELVIStatus.eDeleted)
			{
				if (!(v.Key == null))
				{
					string sql3 = "DELETE FROM prop_vars WHERE PK_Index=@PK_Index";
					q.Reset(sql3);
					q.AddInputParameter("@PK_Index", v.Key);
					q.Run();
				}
				return;
			}
			// A CProxyVariable also carries a master variable and a UseMaster flag.
			Proposal.CProxyVariable set = v as Proposal.CProxyVariable;
			string sql = ((v.LVIStatus == Proposal.ELVIStatus.eChanged) ? "UPDATE " : "INSERT ") + "prop_vars SET Name=@Name, Value=@Value, Application=@Application,VarType=@VarType, VarComp=@VarComp, CompRate=@CompRate, Master=@Master, UseMaster=@UseMaster,GlobalVar=@GlobalVar, FK_Proposals=@FK_Proposals, FK_PropPersonnel=@FK_PropPersonnel,FK_PropEquipment=@FK_PropEquipment, Comments=@Comments";
			if (v.LVIStatus == Proposal.ELVIStatus.eChanged)
			{
				sql += " WHERE PK_Index=@PK_Index";
			}
			q.Reset(sql);
			if (v.LVIStatus == Proposal.ELVIStatus.eChanged)
			{
				q.AddInputParameter("@PK_Index", v.Key);
			}
			q.AddInputParameter("@Name", v.Name);
			q.AddInputParameter("@Value", v.Value);
			q.AddInputParameter("@Application", (int)v.Application);
			q.AddInputParameter("@VarType", (int)v.VarType);
			q.AddInputParameter("@VarComp", (int)v.VarComp);
			q.AddInputParameter("@CompRate", v.CompRate);
			q.AddInputParameter("@FK_Proposals", null);
			q.AddInputParameter("@FK_PropPersonnel", inPersonnelKey);
			q.AddInputParameter("@FK_PropEquipment", inEquipmentKey);
			q.AddInputParameter("@Comments", v.Comments);
			q.AddInputParameter("@GlobalVar", v.GlobalVarKey);
			// A plain variable gets a NULL master and UseMaster set to false.
			if (set == null)
			{
				q.AddInputParameter("@Master", null);
				q.AddInputParameter("@UseMaster", inValue: false);
			}
			else
			{
				q.AddInputParameter("@Master", set.Master.Key);
				q.AddInputParameter("@UseMaster", set.UseMaster);
			}
			v.Key = q.Run(v.Key);
			sql = ((v.DefSetKey == null) ? "INSERT" : "UPDATE");
			sql += " prop_defsets SET MinBillRate=@MinBillRate,FK_PropTypes=@FK_PropTypes, FK_PropVars=@FK_PropVars";
			if (v.DefSetKey != null)
			{
				sql += " WHERE PK_Index=@PK_Index";
			}
			q.Reset(sql);
			if (v.DefSetKey != null)
			{
				q.AddInputParameter("@PK_Index", v.DefSetKey);
			}
			q.AddInputParameter("@FK_PropTypes", mPropTypesKey);
			q.AddInputParameter("@FK_PropVars", v.Key);
			q.AddInputParameter("@MinBillRate", null);
			v.DefSetKey = q.Run(v.DefSetKey);
		}

		/// <summary>
		/// Runs after equipment is saved, so newly inserted equipment already has the key written
		/// into FK_PropEquipment. The key pairs used here match the cases that LoadVariables sorts
		/// on.
		/// </summary>
		private void SaveVariables()
		{
			NonQuery q = new NonQuery(mConnMgr);
			foreach (Proposal.CVariable v in mVariables)
			{
				SaveVariable(v, q, null, null);
			}
			foreach (LVI_Personnel p in mPersonnel)
			{
				if (p.Personnel.mVariables != null)
				{
					foreach (Proposal.CVariable v2 in p.Personnel.mVariables)
					{
						SaveVariable(v2, q, p.Personnel.Key, null);
					}
				}
				if (p.Personnel.mEquipment == null)
				{
					continue;
				}
				foreach (Proposal.CEquipment e in p.Personnel.mEquipment)
				{
					if (e.mVariables == null)
					{
						continue;
					}
					foreach (Proposal.CVariable v3 in e.mVariables)
					{
						SaveVariable(v3, q, p.Personnel.Key, e.Key);
					}
				}
			}
			foreach (LVI_Equipment e2 in mEquipment)
			{
				if (e2.Equipment.mVariables == null)
				{
					continue;
				}
				foreach (Proposal.CVariable v4 in e2.Equipment.mVariables)
				{
					SaveVariable(v4, q, null, e2.Equipment.Key);
				}
			}
			q.Close();
		}

		/// <summary>
		/// Releases the designer's component container and then the form itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and lays out the controls. Save is the AcceptButton, Cancel closes with
		/// DialogResult.Cancel without saving, and there is no title-bar control box. cb_ClientType
		/// gets five items, and the selected index is what gets stored as ClientType.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EditDefPropSet));
			b_EVars = new Button();
			b_PVars = new Button();
			label3 = new Label();
			label11 = new Label();
			cb_Divisions = new ComboBox();
			label8 = new Label();
			cb_ClientType = new ComboBox();
			b_Variables = new Button();
			b_RemovePersonnel = new Button();
			b_EditPersonnel = new Button();
			b_AddPersonnel = new Button();
			b_RemoveEquipment = new Button();
			b_EditEquipment = new Button();
			b_AddEquipment = new Button();
			b_Cancel = new Button();
			b_Save = new Button();
			lv_Personnel = new ListView();
			ch_Type = new ColumnHeader();
			ch_BillRate = new ColumnHeader();
			ch_PayRate = new ColumnHeader();
			ch_Hours = new ColumnHeader();
			ch_PartTime = new ColumnHeader();
			label4 = new Label();
			lv_Equipment = new ListView();
			ch_EqType = new ColumnHeader();
			ch_EBillRate = new ColumnHeader();
			ch_Usage = new ColumnHeader();
			ch_Quantity = new ColumnHeader();
			ch_Cost = new ColumnHeader();
			ch_CostBasis = new ColumnHeader();
			t_Title = new TextBox();
			label1 = new Label();
			label2 = new Label();
			t_ReportTitle = new TextBox();
			SuspendLayout();
			resources.ApplyResources(b_EVars, "b_EVars");
			b_EVars.Name = "b_EVars";
			b_EVars.UseVisualStyleBackColor = true;
			b_EVars.Click += b_EVars_Click;
			resources.ApplyResources(b_PVars, "b_PVars");
			b_PVars.Name = "b_PVars";
			b_PVars.UseVisualStyleBackColor = true;
			b_PVars.Click += b_PVars_Click;
			resources.ApplyResources(label3, "label3");
			label3.BackColor = Color.FromArgb(0, 64, 0);
			label3.ForeColor = Color.White;
			label3.Name = "label3";
			label3.UseMnemonic = false;
			resources.ApplyResources(label11, "label11");
			label11.Name = "label11";
			resources.ApplyResources(cb_Divisions, "cb_Divisions");
			cb_Divisions.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Divisions.FormattingEnabled = true;
			cb_Divisions.Name = "cb_Divisions";
			resources.ApplyResources(label8, "label8");
			label8.Name = "label8";
			resources.ApplyResources(cb_ClientType, "cb_ClientType");
			cb_ClientType.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_ClientType.FormattingEnabled = true;
			cb_ClientType.Items.AddRange(new object[5]
			{
				resources.GetString("cb_ClientType.Items"),
				resources.GetString("cb_ClientType.Items1"),
				resources.GetString("cb_ClientType.Items2"),
				resources.GetString("cb_ClientType.Items3"),
				resources.GetString("cb_ClientType.Items4")
			});
			cb_ClientType.Name = "cb_ClientType";
			resources.ApplyResources(b_Variables, "b_Variables");
			b_Variables.Name = "b_Variables";
			b_Variables.UseVisualStyleBackColor = true;
			b_Variables.Click += b_Variables_Click;
			resources.ApplyResources(b_RemovePersonnel, "b_RemovePersonnel");
			b_RemovePersonnel.Name = "b_RemovePersonnel";
			b_RemovePersonnel.UseVisualStyleBackColor = true;
			b_RemovePersonnel.Click += b_RemovePersonnel_Click;
			resources.ApplyResources(b_EditPersonnel, "b_EditPersonnel");
			b_EditPersonnel.Name = "b_EditPersonnel";
			b_EditPersonnel.UseVisualStyleBackColor = true;
			b_EditPersonnel.Click += b_EditPersonnel_Click;
			resources.ApplyResources(b_AddPersonnel, "b_AddPersonnel");
			b_AddPersonnel.Name = "b_AddPersonnel";
			b_AddPersonnel.UseVisualStyleBackColor = true;
			b_AddPersonnel.Click += b_AddPersonnel_Click;
			resources.ApplyResources(b_RemoveEquipment, "b_RemoveEquipment");
			b_RemoveEquipment.Name = "b_RemoveEquipment";
			b_RemoveEquipment.UseVisualStyleBackColor = true;
			b_RemoveEquipment.Click += b_RemoveEquipment_Click;
			resources.ApplyResources(b_EditEquipment, "b_EditEquipment");
			b_EditEquipment.Name = "b_EditEquipment";
			b_EditEquipment.UseVisualStyleBackColor = true;
			b_EditEquipment.Click += b_EditEquipment_Click;
			resources.ApplyResources(b_AddEquipment, "b_AddEquipment");
			b_AddEquipment.Name = "b_AddEquipment";
			b_AddEquipment.UseVisualStyleBackColor = true;
			b_AddEquipment.Click += b_AddEquipment_Click;
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.DialogResult = DialogResult.Cancel;
			b_Cancel.Name = "b_Cancel";
			b_Cancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.UseVisualStyleBackColor = true;
			b_Save.Click += b_Save_Click;
			resources.ApplyResources(lv_Personnel, "lv_Personnel");
			lv_Personnel.Columns.AddRange(new ColumnHeader[5] { ch_Type, ch_BillRate, ch_PayRate, ch_Hours, ch_PartTime });
			lv_Personnel.FullRowSelect = true;
			lv_Personnel.Name = "lv_Personnel";
			lv_Personnel.UseCompatibleStateImageBehavior = false;
			lv_Personnel.View = View.Details;
			lv_Personnel.SelectedIndexChanged += lv_Personnel_SelectedIndexChanged;
			lv_Personnel.DoubleClick += lv_Personnel_DoubleClick;
			resources.ApplyResources(ch_Type, "ch_Type");
			resources.ApplyResources(ch_BillRate, "ch_BillRate");
			resources.ApplyResources(ch_PayRate, "ch_PayRate");
			resources.ApplyResources(ch_Hours, "ch_Hours");
			resources.ApplyResources(ch_PartTime, "ch_PartTime");
			resources.ApplyResources(label4, "label4");
			label4.BackColor = Color.Blue;
			label4.ForeColor = Color.White;
			label4.Name = "label4";
			resources.ApplyResources(lv_Equipment, "lv_Equipment");
			lv_Equipment.Columns.AddRange(new ColumnHeader[6] { ch_EqType, ch_EBillRate, ch_Usage, ch_Quantity, ch_Cost, ch_CostBasis });
			lv_Equipment.FullRowSelect = true;
			lv_Equipment.Name = "lv_Equipment";
			lv_Equipment.UseCompatibleStateImageBehavior = false;
			lv_Equipment.View = View.Details;
			lv_Equipment.DoubleClick += lv_Equipment_DoubleClick;
			resources.ApplyResources(ch_EqType, "ch_EqType");
			resources.ApplyResources(ch_EBillRate, "ch_EBillRate");
			resources.ApplyResources(ch_Usage, "ch_Usage");
			resources.ApplyResources(ch_Quantity, "ch_Quantity");
			resources.ApplyResources(ch_Cost, "ch_Cost");
			resources.ApplyResources(ch_CostBasis, "ch_CostBasis");
			resources.ApplyResources(t_Title, "t_Title");
			t_Title.Name = "t_Title";
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			resources.ApplyResources(t_ReportTitle, "t_ReportTitle");
			t_ReportTitle.Name = "t_ReportTitle";
			base.AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = b_Cancel;
			base.ControlBox = false;
			base.Controls.Add(t_ReportTitle);
			base.Controls.Add(label2);
			base.Controls.Add(b_EVars);
			base.Controls.Add(b_Variables);
			base.Controls.Add(b_PVars);
			base.Controls.Add(label3);
			base.Controls.Add(label11);
			base.Controls.Add(cb_Divisions);
			base.Controls.Add(label8);
			base.Controls.Add(cb_ClientType);
			base.Controls.Add(b_RemovePersonnel);
			base.Controls.Add(b_EditPersonnel);
			base.Controls.Add(b_AddPersonnel);
			base.Controls.Add(b_RemoveEquipment);
			base.Controls.Add(b_EditEquipment);
			base.Controls.Add(b_AddEquipment);
			base.Controls.Add(b_Cancel);
			base.Controls.Add(b_Save);
			base.Controls.Add(lv_Personnel);
			base.Controls.Add(label4);
			base.Controls.Add(lv_Equipment);
			base.Controls.Add(t_Title);
			base.Controls.Add(label1);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.Name = "EditDefPropSet";
			base.ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
