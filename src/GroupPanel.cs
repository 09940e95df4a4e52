#region Header
/**************************************************************************************
 GroupPanel - the member list of one group

 The list of a group's members (employees, applicants and phantom members) with the
 group's columns and custom fields, and the member operations the group windows call
 (ManageGroup, QuickGroup, the applicant pipeline).
***************************************************************************************/
#endregion

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ.Reports;

namespace HQ
{
	/// <summary>
	/// Shows the members of one group. UIRef tells apart the windows that show the same group, so
	/// each keeps its own columns, sort and window place in the user's group preferences.
	/// </summary>
	public class GroupPanel : UserControl
	{
		//---------------------------------------------------------------------------
		// Local variables
		//---------------------------------------------------------------------------
		private ConnMgr mConnMgr;
		private PrimaryKey mGroupKey;
		private MainForm mMainForm;
		/// <summary>
		/// Status-bar label that UpdateCount writes "N entries" to. It may be null, and then the
		/// count is not shown anywhere.
		/// </summary>
		private ToolStripLabel mEntryCount;
		private long mUIRef;
		/// <summary>
		/// When false, setting WindowSize or WindowLocation only records the value. It still
		/// reaches the database the next time SavePrefs runs for a sort or column change.
		/// </summary>
		private bool mSavePlace;
		/// <summary>
		/// Built by LoadGroup and replaced on every Activate. It is null only before SetupPanel
		/// runs, which GroupName, Activate and SavePrefs check for.
		/// </summary>
		private Group mGroup;
		/// <summary>
		/// Read once in SetupPanel. Activate does not read it again, so a change in the user's
		/// rights is seen only when SetupPanel runs again.
		/// </summary>
		private Groups.EPermFlags mPerms;
		/// <summary>
		/// Seeded in SetupPanel from the group's stored values. SavePrefs writes them back as "w,h"
		/// and "x,y" text.
		/// </summary>
		private Size mWindowSize;
		private Point mWindowLocation;

		private ListView lv_Members;
		private System.ComponentModel.IContainer components = null;

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		public GroupPanel()
		{
			// Leaves the panel without a group. SetupPanel must run before the member operations,
			// which use mGroup, mConnMgr and mPerms.
			InitializeComponent();
		}

		public GroupPanel(ConnMgr inConnMgr, PrimaryKey inGroupKey, MainForm inMainForm, ToolStripLabel inEntryCount, long inUIRef)
			: this()
		{
			// A panel built through this constructor passes false for inSavePlace, so setting its
			// window size or place saves nothing by itself.
			SetupPanel(inConnMgr, inGroupKey, inMainForm, inEntryCount, inUIRef, false);
		}

		/// <summary>
		/// inSavePlace: the panel fills a window of its own, whose size and place are kept in the
		/// user's preferences for this group.
		/// </summary>
		public void SetupPanel(ConnMgr inConnMgr, PrimaryKey inGroupKey, MainForm inMainForm, ToolStripLabel inEntryCount, long inUIRef, bool inSavePlace)
		{
			mConnMgr = inConnMgr;
			mGroupKey = inGroupKey;
			mMainForm = inMainForm;
			mEntryCount = inEntryCount;
			mUIRef = inUIRef;
			mPerms = Groups.GetPerms(mConnMgr, mGroupKey);

			// LoadGroup is what creates mGroup, so it must run before the stored window size and
			// place are read from it.
			LoadGroup();
			mWindowSize = mGroup.WindowSize;
			mWindowLocation = mGroup.WindowLocation;
			mSavePlace = inSavePlace;
		}

		//---------------------------------------------------------------------------
		// Properties
		//---------------------------------------------------------------------------
		public PrimaryKey GroupKey
		{
			get { return mGroupKey; }
		}

		public string GroupName
		{
			// Empty until a group is loaded, so messages and titles built from it still work
			// before SetupPanel.
			get { return mGroup == null ? "" : mGroup.mGroupName; }
		}

		public Size WindowSize
		{
			get { return mWindowSize; }
			set
			{
				mWindowSize = value;
				// Each set writes the whole preference row (columns, sort and both window values),
				// not only the size.
				if (mSavePlace)
				{
					SavePrefs();
				}
			}
		}

		public Point WindowLocation
		{
			get { return mWindowLocation; }
			set
			{
				mWindowLocation = value;
				if (mSavePlace)
				{
					SavePrefs();
				}
			}
		}

		/// <summary>
		/// The first selected row when several are selected, or null when none is.
		/// </summary>
		private Groups.GroupMem SelectedMember
		{
			get
			{
				if (lv_Members.SelectedItems.Count == 0)
				{
					return null;
				}
				return (Groups.GroupMem)lv_Members.SelectedItems[0];
			}
		}

		/// <summary>
		/// The selection is copied into a new list, so RemoveMembers can take rows out of the
		/// ListView while walking it.
		/// </summary>
		private List<Groups.GroupMem> SelectedMembers
		{
			get
			{
				List<Groups.GroupMem> list = new List<Groups.GroupMem>(lv_Members.SelectedItems.Count);
				foreach (Groups.GroupMem mem in lv_Members.SelectedItems)
				{
					list.Add(mem);
				}
				return list;
			}
		}

		/// <summary>
		/// A copy of every row in the list's current order, handed to ExportGroup.
		/// </summary>
		private List<Groups.GroupMem> AllMembers
		{
			get
			{
				List<Groups.GroupMem> list = new List<Groups.GroupMem>(lv_Members.Items.Count);
				foreach (Groups.GroupMem mem in lv_Members.Items)
				{
					list.Add(mem);
				}
				return list;
			}
		}

		//---------------------------------------------------------------------------
		// Loading
		//---------------------------------------------------------------------------
		/// <summary>
		/// Builds the columns from the group's display fields and custom fields (Group calls back
		/// for each), then loads the members.
		/// </summary>
		private void LoadGroup()
		{
			// Updates are suspended and the sorter is dropped while rows and columns are rebuilt,
			// so the list neither repaints nor re-sorts as each row is added.
			lv_Members.BeginUpdate();
			lv_Members.ListViewItemSorter = null;
			lv_Members.Items.Clear();
			lv_Members.Columns.Clear();

			// Group's constructor calls AddDBColumn and AddFieldColumn for each column it loads.
			// Those calls run before this assignment completes, so the tags they create hold the
			// previous mGroup, or null on the first load.
			mGroup = new Group(mConnMgr, mGroupKey, mUIRef, AddDBColumn, AddFieldColumn);

			// The column tags were made while Group was still loading.
			foreach (ColumnHeader col in lv_Members.Columns)
			{
				// Only built-in columns carry a GroupColumnHeaderData. Custom field columns hold
				// the Field itself and need no fix-up.
				if (col.Tag is Groups.GroupColumnHeaderData data)
				{
					data.mGroup = mGroup;
				}
			}

			LoadMembers();
			// SortColumn holds a stored column value; 0 leaves the rows in load order.
			if (mGroup.SortColumn != 0)
			{
				lv_Members.ListViewItemSorter = new EntryComparer(lv_Members, mGroup.SortColumn);
			}
			lv_Members.EndUpdate();
		}

		private void AddDBColumn(Groups.EDBFields inField, int inWidth)
		{
			ColumnHeader col = new ColumnHeader();
			col.Text = DBFieldName(inField);
			// A stored width of 0 or less falls back to 100 pixels, so a column never loads
			// invisibly narrow.
			col.Width = inWidth > 0 ? inWidth : 100;
			// The tag ties the column to its built-in field so ColumnKey can turn it back into a
			// stored value.
			col.Tag = new Groups.GroupColumnHeaderData(mGroup, inField);
			lv_Members.Columns.Add(col);
		}

		private void AddFieldColumn(Groups.Field inField)
		{
			ColumnHeader col = new ColumnHeader();
			col.Text = inField.Name;
			col.Width = inField.Width > 0 ? inField.Width : 100;
			col.TextAlign = inField.Alignment;
			// A custom column's tag is the Field itself, which ColumnKey reads for the field's
			// key.
			col.Tag = inField;
			lv_Members.Columns.Add(col);
		}

		/// <summary>
		/// Returns the translated caption of a built-in field. A value with no case here falls back
		/// to the enum's ToString text.
		/// </summary>
		public static string DBFieldName(Groups.EDBFields inField)
		{
			switch (inField)
			{
				case Groups.EDBFields.eNameLF: return CTranslator.TranslateInternal(inField, "Name (Last, First)", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eNameFL: return CTranslator.TranslateInternal(inField, "Name (First Last)", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eLastName: return CTranslator.TranslateInternal(inField, "Last Name", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eFirstName: return CTranslator.TranslateInternal(inField, "First Name", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eMiddleName: return CTranslator.TranslateInternal(inField, "Middle Name", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eEmployeeID: return CTranslator.TranslateInternal(inField, "Employee ID", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eDOB: return CTranslator.TranslateInternal(inField, "DOB", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eSSN: return CTranslator.TranslateInternal(inField, "SSN", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eHireDate: return CTranslator.TranslateInternal(inField, "Hire Date", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eTermDate: return CTranslator.TranslateInternal(inField, "Term Date", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eComments: return CTranslator.TranslateInternal(inField, "Comments", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eGender: return CTranslator.TranslateInternal(inField, "Gender", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eUser: return CTranslator.TranslateInternal(inField, "User", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eAge: return CTranslator.TranslateInternal(inField, "Age", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eAppDate: return CTranslator.TranslateInternal(inField, "App Date", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eStatus: return CTranslator.TranslateInternal(inField, "Status", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eClassification: return CTranslator.TranslateInternal(inField, "Classification", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eType: return CTranslator.TranslateInternal(inField, "Type", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eSalary: return CTranslator.TranslateInternal(inField, "Pay Type", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eMaxHours: return CTranslator.TranslateInternal(inField, "Max Hours", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eEligibleRehire: return CTranslator.TranslateInternal(inField, "Rehire", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eAccomodations: return CTranslator.TranslateInternal(inField, "Accomodations", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eRating: return CTranslator.TranslateInternal(inField, "Rating", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eDivision: return CTranslator.TranslateInternal(inField, "Division", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eEmailAddress: return CTranslator.TranslateInternal(inField, "Email", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eLMStatus: return CTranslator.TranslateInternal(inField, "LM Status", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eLMDate: return CTranslator.TranslateInternal(inField, "LM Date", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eLMPSB50: return CTranslator.TranslateInternal(inField, "PSB50", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eLMCheckNum: return CTranslator.TranslateInternal(inField, "Check #", GroupsLocalization.ResourceManager);
				case Groups.EDBFields.eLMCheckDate: return CTranslator.TranslateInternal(inField, "Check Date", GroupsLocalization.ResourceManager);
			}
			return inField.ToString();
		}

		/// <summary>
		/// One row per member: the employee's columns (null for a phantom member), the user linked
		/// to the employee, and the employee's latest licence manager entry. Then the custom field
		/// values of all members.
		/// </summary>
		private void LoadMembers()
		{
			// The LEFT JOINs keep phantom members, whose FK_Employees is null, with their
			// employee, division and licence columns null. The lm_emps join takes only the row
			// with the highest PK_Index for the employee, and the users subquery uses LIMIT 1, so
			// each member gives at most one row.
			string sql = "SELECT empgroupmems.PK_Index, empgroupmems.FK_Employees AS EmployeeKey, empgroupmems.Color,"
				+ " employees.EmployeeID, employees.FirstName, employees.LastName, employees.MiddleName, employees.Gender,"
				+ " employees.SSN, employees.Comments, employees.HireDate, employees.TermDate, employees.AppDate, employees.DOB,"
				+ " employees.Status, employees.Classification, employees.EmployeeType, employees.Salary, employees.MaxHours,"
				+ " employees.Accomodations, employees.Rating, employees.EligibleForRehire, divisions.Prefix AS DivPrefix,"
				+ " (SELECT FullName FROM users WHERE users.FK_Employees=empgroupmems.FK_Employees LIMIT 1) AS `User`,"
				+ " lm_emps.PK_Index AS LMKey, lm_emps.Status AS LMStatus, lm_emps.DateAdded, lm_emps.PSB50, lm_emps.CheckNumber, lm_emps.CheckReceived"
				+ " FROM empgroupmems"
				+ " LEFT JOIN employees ON empgroupmems.FK_Employees=employees.PK_Index"
				+ " LEFT JOIN divisions ON employees.FK_Divisions=divisions.PK_Index"
				+ " LEFT JOIN lm_emps ON lm_emps.PK_Index=(SELECT MAX(PK_Index) FROM lm_emps WHERE lm_emps.FK_Employees=empgroupmems.FK_Employees)"
				+ " WHERE empgroupmems.FK_Groups=@FK_Groups";
			Query q = new Query(mConnMgr, sql, "empgroupmems", false);
			q.AddInputParameter("@FK_Groups", mGroupKey);
			DataTable members = q.Run();

			// All custom values of the group's members come in one query and are matched to rows
			// below, instead of one query per member.
			sql = "SELECT empgroupmemfields.* FROM empgroupmemfields"
				+ " INNER JOIN empgroupmems ON empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index"
				+ " WHERE empgroupmems.FK_Groups=@FK_Groups";
			q.Reset(sql);
			q.AddInputParameter("@FK_Groups", mGroupKey);
			DataTable values = q.Run();
			q.Close();

			// Indexed by member key, so each custom value finds its row with one lookup.
			Dictionary<long, Groups.GroupMem> byKey = new Dictionary<long, Groups.GroupMem>(members.Rows.Count);
			foreach (DataRow row in members.Rows)
			{
				Groups.GroupMem mem = new Groups.GroupMem(mConnMgr, row, lv_Members, mGroup.mCustomFieldDefs);
				byKey[mem.Key.Index] = mem;
				lv_Members.Items.Add(mem);
			}

			foreach (DataRow row in values.Rows)
			{
				Groups.GroupMem mem;
				// A value whose member is not among the loaded rows is skipped.
				if (!byKey.TryGetValue((long)row["FK_EmpGroupMems"], out mem))
				{
					continue;
				}
				// Values of fields that are no longer in the group stay out.
				long fieldKey = (long)row["FK_EmpGroupFields"];
				if (mGroup.mCustomFieldDefs.Find(f => f.Key == fieldKey) == null)
				{
					continue;
				}
				mem.Add(new Groups.GroupMemCustomField(mGroup.mCustomFieldDefs, row), true);
			}

			// The count is refreshed once, after all rows are in.
			UpdateCount();
		}

		private void UpdateCount()
		{
			if (mEntryCount != null)
			{
				mEntryCount.Text = string.Format("{0} entries", lv_Members.Items.Count);
			}
		}

		/// <summary>
		/// Reloads the members, keeping the selection.
		/// </summary>
		public void Activate()
		{
			// Nothing can be reloaded before SetupPanel has built a group.
			if (mGroup == null)
			{
				return;
			}
			// The selection is kept by member key because LoadGroup replaces every row object.
			List<long> selected = new List<long>();
			foreach (Groups.GroupMem mem in lv_Members.SelectedItems)
			{
				selected.Add(mem.Key.Index);
			}
			LoadGroup();
			foreach (Groups.GroupMem mem in lv_Members.Items)
			{
				// A member that is no longer in the group simply drops out of the selection.
				mem.Selected = selected.Contains(mem.Key.Index);
			}
		}

		//---------------------------------------------------------------------------
		// Preferences: columns, sort and window place for this user and UIRef
		//---------------------------------------------------------------------------
		private void SavePrefs()
		{
			// Returns quietly when no group is loaded, such as when HandleDestroyed fires on a
			// panel that SetupPanel never ran on.
			if (mGroup == null || mConnMgr == null)
			{
				return;
			}

			StringBuilder order = new StringBuilder();
			StringBuilder sizes = new StringBuilder();
			// Columns are placed by DisplayIndex, so the stored order is the order on screen, not
			// the order they were added. For example, if columns A, B and C with widths 100, 80
			// and 120 are dragged to C, A, B, ColumnOrder starts with C's key and ColumnSizes
			// reads "120,100,80".
			ColumnHeader[] cols = new ColumnHeader[lv_Members.Columns.Count];
			foreach (ColumnHeader col in lv_Members.Columns)
			{
				cols[col.DisplayIndex] = col;
			}
			foreach (ColumnHeader col in cols)
			{
				if (order.Length > 0)
				{
					order.Append(',');
					sizes.Append(',');
				}
				order.Append(ColumnKey(col));
				sizes.Append(col.Width);
			}

			// With no preference row yet, the row is inserted with its owner fields (group, user
			// and UIRef). After that, the same columns are updated through the stored key.
			string sql = mGroup.mPrefsKey == null
				? "INSERT empgroupprefs SET FK_Groups=@FK_Groups, FK_User=@FK_User, UIRef=@UIRef, "
				: "UPDATE empgroupprefs SET ";
			sql += "DisplayFields=@DisplayFields, SortColumn=@SortColumn, ColumnOrder=@ColumnOrder, ColumnSizes=@ColumnSizes, WindowSize=@WindowSize, WindowLoc=@WindowLoc";
			if (mGroup.mPrefsKey != null)
			{
				sql += " WHERE " + PrimaryKey.WhereClause;
			}
			NonQuery q = new NonQuery(mConnMgr, sql);
			if (mGroup.mPrefsKey == null)
			{
				q.AddInputParameter("@FK_Groups", mGroupKey);
				q.AddInputParameter("@FK_User", mConnMgr.UserKey);
				q.AddInputParameter("@UIRef", mUIRef);
			}
			else
			{
				mGroup.mPrefsKey.AddWhereParms(q);
			}
			q.AddInputParameter("@DisplayFields", (int)mGroup.mDBFields);
			q.AddInputParameter("@SortColumn", mGroup.SortColumn);
			q.AddInputParameter("@ColumnOrder", order.ToString());
			q.AddInputParameter("@ColumnSizes", sizes.ToString());
			// Stored as text; a 640 by 480 window gives "640,480".
			q.AddInputParameter("@WindowSize", string.Format("{0},{1}", mWindowSize.Width, mWindowSize.Height));
			q.AddInputParameter("@WindowLoc", string.Format("{0},{1}", mWindowLocation.X, mWindowLocation.Y));
			// The key Run hands back replaces mPrefsKey. Once it is non-null, later saves take the
			// UPDATE branch.
			mGroup.mPrefsKey = q.Run(mGroup.mPrefsKey);
			q.Close();
		}

		/// <summary>
		/// A built-in column is stored as its negated field flag, a custom field column as the
		/// field's key (Group.LoadData and EntryComparer read them so).
		/// </summary>
		private static long ColumnKey(ColumnHeader inCol)
		{
			// Negating keeps the two kinds apart in one number: a built-in field whose flag is 4
			// is stored as -4, while a custom field with key 17 is stored as 17.
			if (inCol.Tag is Groups.GroupColumnHeaderData data)
			{
				return -(long)data.mColumnField;
			}
			// Any column that is not built-in is read as a Groups.Field tag, which AddFieldColumn
			// sets on each custom column.
			return ((Groups.Field)inCol.Tag).Key.Index;
		}

		//---------------------------------------------------------------------------
		// Member operations
		//---------------------------------------------------------------------------
		private bool HasPerm(Groups.EPermFlags inPerm)
		{
			// Every bit of inPerm must be present, so a partial match fails. A refusal is reported
			// to the user here, so callers only need to return.
			if ((mPerms & inPerm) == inPerm)
			{
				return true;
			}
			MessageBox.Show(this, "You do not have permission to do this in group " + GroupName + ".", GroupName);
			return false;
		}

		public void AddOneEmployee()
		{
			if (!HasPerm(Groups.EPermFlags.eAddToGroup))
			{
				return;
			}
			PickEmployee dlg = new PickEmployee(mConnMgr, false, (PrimaryKey)null);
			if (dlg.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			// Employees already in the group are collected first, so picking someone who is
			// already a member adds no second row. Phantom members have no employee key and are
			// left out.
			List<PrimaryKey> current = new List<PrimaryKey>();
			foreach (Groups.GroupMem mem in lv_Members.Items)
			{
				if (mem.EmployeeKey != null)
				{
					current.Add(mem.EmployeeKey);
				}
			}
			foreach (PrimaryKey empKey in dlg.SelectionList)
			{
				if (!current.Contains(empKey))
				{
					Groups.AddGroupMem(mConnMgr, mGroupKey, empKey);
				}
			}
			// Activate reloads from the database so the new rows appear with their columns filled.
			Activate();
		}

		public async Task AddPhantom()
		{
			if (!HasPerm(Groups.EPermFlags.eAddToGroup))
			{
				return;
			}
			// A null employee key creates a phantom member. Activate must reload first, because
			// EditEntry looks for the new key among the list's rows.
			PrimaryKey memKey = Groups.AddGroupMem(mConnMgr, mGroupKey, (PrimaryKey)null);
			Activate();
			await EditEntry(memKey);
		}

		public async Task AddPerson()
		{
			if (!HasPerm(Groups.EPermFlags.eAddToGroup))
			{
				return;
			}
			// The new person is created as an active contact. Nothing is added if the dialog is
			// cancelled or no employee was saved.
			EditPerson dlg = new EditPerson(mConnMgr, Employee.EClassification.eContact, Employee.EStatus.eActive);
			if (dlg.ShowDialog(this) != DialogResult.OK || dlg.EmployeeKey == null)
			{
				return;
			}
			PrimaryKey memKey = Groups.AddGroupMem(mConnMgr, mGroupKey, dlg.EmployeeKey);
			Activate();
			await EditEntry(memKey);
		}

		public void RemoveEmployees()
		{
			List<Groups.GroupMem> members = SelectedMembers;
			if (members.Count == 0 || !HasPerm(Groups.EPermFlags.eRemoveFromGroup))
			{
				return;
			}
			if (MessageBox.Show(this, string.Format("Remove {0} entries from {1}?", members.Count, GroupName), GroupName, MessageBoxButtons.YesNo) != DialogResult.Yes)
			{
				return;
			}
			// Whether a plain remove also archives depends on the group option; DoArchive always
			// archives.
			bool archive = (mGroup.mOptions & Groups.EOptions.eArchiveOnRemove) != 0;
			RemoveMembers(members, archive);
		}

		/// <summary>
		/// Removes the selected members after writing their custom field values to each employee's
		/// history.
		/// </summary>
		public void DoArchive()
		{
			List<Groups.GroupMem> members = SelectedMembers;
			if (members.Count == 0 || !HasPerm(Groups.EPermFlags.eRemoveFromGroup))
			{
				return;
			}
			if (MessageBox.Show(this, string.Format("Archive {0} entries of {1} to history and remove them?", members.Count, GroupName), GroupName, MessageBoxButtons.YesNo) != DialogResult.Yes)
			{
				return;
			}
			RemoveMembers(members, true);
		}

		private void RemoveMembers(List<Groups.GroupMem> inMembers, bool inArchive)
		{
			foreach (Groups.GroupMem mem in inMembers)
			{
				// Phantom members are removed without a history entry, since they have no employee
				// record to hold it.
				if (inArchive && mem.EmployeeKey != null)
				{
					StringBuilder sb = new StringBuilder();
					foreach (Groups.Field field in mGroup.mCustomFieldDefs)
					{
						Groups.GroupMemCustomField value = mem.GetCustomField(field);
						if (value == null || value.Deleted)
						{
							continue;
						}
						// One line per custom value that is set; a field Shirt with the value L
						// gives "Shirt: L". Missing or deleted values are left out.
						sb.AppendFormat("{0}: {1}\r\n", field.Name, value.ToString(field));
					}
					Employee.AddHistoryEntry(mem.EmployeeKey, mConnMgr, Employee.EEvents.eGroupRemovedFrom, GroupName, sb.ToString());
				}
				// Each member is removed from the database and then from the list, one at a time.
				Groups.RemoveGroupMem(mConnMgr, mem.Key);
				lv_Members.Items.Remove(mem);
			}
			UpdateCount();
		}

		/// <summary>
		/// Links the selected phantom member to an employee.
		/// </summary>
		public void LinkPhantom()
		{
			Groups.GroupMem mem = SelectedMember;
			if (mem == null || !HasPerm(Groups.EPermFlags.eAddToGroup))
			{
				return;
			}
			// Only a phantom row can be linked; a row that already has an employee is refused.
			if (mem.EmployeeKey != null)
			{
				MessageBox.Show(this, "This entry is already linked to a person.", GroupName);
				return;
			}
			PickEmployee dlg = new PickEmployee(mConnMgr, true, (PrimaryKey)null);
			if (dlg.ShowDialog(this) != DialogResult.OK || dlg.Selection == null)
			{
				return;
			}
			// The member row keeps its key and custom values; only its employee link changes. The
			// employee's history then records being added to the group.
			NonQuery q = new NonQuery(mConnMgr, "UPDATE empgroupmems SET FK_Employees=@FK_Employees WHERE " + PrimaryKey.WhereClause);
			q.AddInputParameter("@FK_Employees", dlg.Selection);
			mem.Key.AddWhereParms(q);
			q.Run();
			q.Close();
			Employee.RecordEvent(dlg.Selection, mConnMgr, Employee.EEvents.eGroupAddedTo, GroupName, mGroupKey, PrimaryKey.EOwner.eGroup);
			Activate();
		}

		public async Task DoEditEntry(Groups.GroupMem inMember)
		{
			Groups.GroupMem mem = inMember ?? SelectedMember;
			if (mem == null)
			{
				return;
			}
			// One editor window per member: if one is already open, it is brought forward instead
			// of opening a second.
			if (mem.EditGroupEntry != null)
			{
				mem.EditGroupEntry.Activate();
				return;
			}
			// The editor stays stored on the member until GroupMemEditComplete clears it, and that
			// stored reference is what the check above finds.
			mem.EditGroupEntry = await HQ.EditGroupEntry.CreateEditGroupEntry(mConnMgr, mem, mGroup.mCustomFieldDefs, this);
			mem.EditGroupEntry.Show(this);
		}

		/// <summary>
		/// Selects and scrolls to the row with this member key, then opens its editor. A key that
		/// is not in the list does nothing, so callers reload with Activate first.
		/// </summary>
		public async Task EditEntry(PrimaryKey inGroupMemKey)
		{
			if (inGroupMemKey == null)
			{
				return;
			}
			foreach (Groups.GroupMem mem in lv_Members.Items)
			{
				if (mem.Key == inGroupMemKey)
				{
					lv_Members.SelectedItems.Clear();
					mem.Selected = true;
					mem.EnsureVisible();
					await DoEditEntry(mem);
					return;
				}
			}
		}

		/// <summary>
		/// EditGroupEntry reports here when it closes; with inSave the member's colour and changed
		/// custom field values are written.
		/// </summary>
		public void GroupMemEditComplete(bool inSave, Groups.GroupMem inMember)
		{
			// The editor reference is cleared whether or not the changes are saved, so the next
			// edit opens a new window.
			inMember.EditGroupEntry = null;
			if (!inSave)
			{
				return;
			}

			NonQuery q = new NonQuery(mConnMgr, "UPDATE empgroupmems SET Color=@Color WHERE " + PrimaryKey.WhereClause);
			// A null colour is stored as NULL; otherwise the colour is stored as its ARGB int, so
			// opaque red gives -65536 (0xFFFF0000).
			q.AddInputParameter("@Color", inMember.Color == null ? null : (object)((Color)inMember.Color).ToArgb());
			inMember.Key.AddWhereParms(q);
			q.Run();

			// A copy is walked because deleted values are removed from CustomFields inside the
			// loop.
			foreach (Groups.GroupMemCustomField value in new List<Groups.GroupMemCustomField>(inMember.CustomFields))
			{
				if (value.Deleted)
				{
					// A deleted value that was never saved has no key, so it is only dropped from
					// memory.
					if (value.Key != null)
					{
						q.Reset("DELETE FROM empgroupmemfields WHERE " + PrimaryKey.WhereClause);
						value.Key.AddWhereParms(q);
						q.Exec();
					}
					inMember.CustomFields.Remove(value);
					continue;
				}
				// Values that are neither new nor changed issue no query.
				if (!value.New && !value.Changed)
				{
					continue;
				}
				string sql = value.New
					? "INSERT empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields, "
					: "UPDATE empgroupmemfields SET ";
				sql += "TextValue=@TextValue, DateTimeValue=@DateTimeValue, BoolValue=@BoolValue, KeyValue=@KeyValue";
				if (!value.New)
				{
					sql += " WHERE " + PrimaryKey.WhereClause;
				}
				q.Reset(sql);
				if (value.New)
				{
					q.AddInputParameter("@FK_EmpGroupMems", inMember.Key);
					q.AddInputParameter("@FK_EmpGroupFields", value.FieldDefKey);
				}
				else
				{
					value.Key.AddWhereParms(q);
				}
				// A value with no field definition is treated as text, so no date is written for
				// it.
				Groups.EFieldType type = value.FieldDef == null ? Groups.EFieldType.eText : value.FieldDef.Type;
				bool isDate = type == Groups.EFieldType.eDate || type == Groups.EFieldType.eDateTime;
				q.AddInputParameter("@TextValue", value.TextValue);
				// DateTimeValue is written only for date and date-time fields and is NULL for
				// every other type. The text, bool and key values are written as they are.
				q.AddInputParameter("@DateTimeValue", isDate ? (object)value.DateTimeValue : null);
				q.AddInputParameter("@BoolValue", value.BoolValue);
				q.AddInputParameter("@KeyValue", value.KeyValue);
				// The key returned by Run replaces value.Key, so a newly inserted value has a key
				// for later updates or deletes.
				value.Key = q.Run(value.Key);
			}
			q.Close();
			inMember.UpdateItems();
		}

		public void EditPerson()
		{
			Groups.GroupMem mem = SelectedMember;
			if (mem == null)
			{
				return;
			}
			if (mem.EmployeeKey == null)
			{
				MessageBox.Show(this, "This entry is not linked to a person.", GroupName);
				return;
			}
			EditEmployee.GetWindow(mem.EmployeeKey, mConnMgr, mMainForm);
		}

		public async Task Checklist(Groups.GroupMem inMember)
		{
			Groups.GroupMem mem = inMember ?? SelectedMember;
			if (mem == null)
			{
				return;
			}
			await ChecklistForm.GetChecklist(mConnMgr, FindForm(), PrimaryKey.EOwner.eGroupMember, mem.Key);
		}

		public void DoDocuments()
		{
			Groups.GroupMem mem = SelectedMember;
			if (mem == null)
			{
				return;
			}
			Documents dlg = new Documents(mConnMgr, PrimaryKey.EOwner.eGroupMember, mem.Key);
			dlg.Show(this);
		}

		public void EditCustomFields()
		{
			DefineGroupFields dlg = new DefineGroupFields(mConnMgr, mGroupKey);
			// Any result other than Cancel reloads, since changed field definitions change the
			// columns.
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			Activate();
		}

		public void EditGroupOptions()
		{
			HQ.EditGroupOptions dlg = new HQ.EditGroupOptions(mConnMgr, mGroupKey, mUIRef);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			Activate();
		}

		//---------------------------------------------------------------------------
		// Output
		//---------------------------------------------------------------------------
		/// <summary>
		/// The list as shown (columns and rows) goes to the report server.
		/// </summary>
		public void PrintGroup()
		{
			// Each column becomes a string column named "C" plus its index and captioned with the
			// header text. Columns follow creation order, not on-screen order.
			DataTable dt = new DataTable(GroupName);
			foreach (ColumnHeader col in lv_Members.Columns)
			{
				dt.Columns.Add("C" + col.Index, typeof(string)).Caption = col.Text;
			}
			foreach (ListViewItem item in lv_Members.Items)
			{
				DataRow row = dt.NewRow();
				// A row with fewer subitems than columns leaves the rest empty, and extra subitems
				// are ignored.
				for (int i = 0; i < item.SubItems.Count && i < dt.Columns.Count; i++)
				{
					row[i] = item.SubItems[i].Text;
				}
				dt.Rows.Add(row);
			}
			ReportProxy r = new ReportProxy("HQ.Reports.GroupList", dt, mConnMgr);
			r.DisplayReport(GroupName);
		}

		public void DoLabels()
		{
			// Only the selected members are passed.
			Groups.PrintAddressLabels(mConnMgr, mGroupKey, SelectedMembers);
		}

		public void ExportGroup()
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
			dlg.FileName = GroupName + ".csv";
			if (dlg.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			// Every row goes out in the list's current sorted order.
			Groups.ExportGroup(mGroup, AllMembers, dlg.FileName, true);
		}

		/// <summary>
		/// A new group with this group's fields and options, without members.
		/// </summary>
		public void DupGroup()
		{
			CopyGroup(false);
		}

		/// <summary>
		/// A new group with this group's fields, options and members.
		/// </summary>
		public void SaveAs()
		{
			CopyGroup(true);
		}

		private void CopyGroup(bool inCopyMembers)
		{
			GetString dlg = new GetString(GetString.EButtonStyle.eOKCancel, GroupsLocalization.s_GroupNameTitle, GroupsLocalization.s_GroupNameMsg, GroupName);
			// Cancel or an empty name stops before any group is created.
			if (dlg.ShowDialog(this) == DialogResult.Cancel || dlg.String.Length == 0)
			{
				return;
			}
			PrimaryKey newKey = Groups.DuplicateGroup(mConnMgr, mGroupKey, dlg.String, inCopyMembers);
			// Nothing more happens if no new key came back or there is no main form to show the
			// copy in.
			if (newKey == null || mMainForm == null)
			{
				return;
			}
			// The menu refresh is started without being awaited, and ShowGroup opens the copy at
			// once.
			_ = mMainForm.UpdateGroupsMenu();
			mMainForm.ShowGroup(newKey);
		}

		//---------------------------------------------------------------------------
		// List events
		//---------------------------------------------------------------------------
		private void lv_Members_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Clicking a header sorts by that column and saves the choice at once, not at close.
			lv_Members.ListViewItemSorter = new EntryComparer(lv_Members, e.Column);
			mGroup.SortColumn = ColumnKey(lv_Members.Columns[e.Column]);
			SavePrefs();
		}

		private async void lv_Members_DoubleClick(object sender, EventArgs e)
		{
			await DoEditEntry(null);
		}

		private void lv_Members_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			// Width and order changes only set a flag. They are saved together when the handle is
			// destroyed, not on every drag step.
			mColumnsChanged = true;
		}

		private void lv_Members_ColumnReordered(object sender, ColumnReorderedEventArgs e)
		{
			mColumnsChanged = true;
		}

		/// <summary>
		/// Set by the width and reorder handlers, and cleared by HandleDestroyed when it saves.
		/// </summary>
		private bool mColumnsChanged;

		private void GroupPanel_HandleDestroyed(object sender, EventArgs e)
		{
			// Column widths and order are kept once, when the panel goes away.
			if (mColumnsChanged)
			{
				// The flag is cleared before saving, so if the handle is recreated and destroyed
				// again, nothing is written unless the columns change again.
				mColumnsChanged = false;
				SavePrefs();
			}
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// AllowColumnReorder lets users drag columns, which is why SavePrefs reads DisplayIndex
		/// rather than Index.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupPanel));
			this.lv_Members = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// lv_Members
			// 
			resources.ApplyResources(this.lv_Members, "lv_Members");
			this.lv_Members.AllowColumnReorder = true;
			this.lv_Members.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lv_Members.FullRowSelect = true;
			this.lv_Members.HideSelection = false;
			this.lv_Members.Name = "lv_Members";
			this.lv_Members.UseCompatibleStateImageBehavior = false;
			this.lv_Members.View = System.Windows.Forms.View.Details;
			this.lv_Members.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_Members_ColumnClick);
			this.lv_Members.ColumnReordered += new System.Windows.Forms.ColumnReorderedEventHandler(this.lv_Members_ColumnReordered);
			this.lv_Members.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lv_Members_ColumnWidthChanged);
			this.lv_Members.DoubleClick += new System.EventHandler(this.lv_Members_DoubleClick);
			// 
			// GroupPanel
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lv_Members);
			this.Name = "GroupPanel";
			this.HandleDestroyed += new System.EventHandler(this.GroupPanel_HandleDestroyed);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
