using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
/// <summary>
/// Base for list-entry controls. Save turns the Delete, Dirty and confirm flags into DELETE,
/// INSERT, UPDATE or a bare timestamp UPDATE, and logs the change to employee history only for
/// employee links.
/// </summary>
public class
ItemBaseForm : System.Windows.Forms.UserControl
{
	protected PrimaryKey	mKey;
	protected bool		mDirty;
	/// <summary>
	/// Set only through HandleConfirm and cleared by Save.
	/// </summary>
	protected bool		mConfirm;	// Not saved to db; just for local mod
	protected bool		mDelete;
	protected Filter.ShouldValidateType
				shouldValidateDelegate;
	protected System.ComponentModel.Container components = null;

	public enum
	ELinkTable
	{
		eEmployees,
		eContacts,
		eClients,
		eSites
	};

	// Two constructors -- one for a new item, the other for an existing one.
	public
	ItemBaseForm()
	{
		// The constructor below calls children constructors which
		// could reset mKey, which would mark children an old, if you
		// call their ctors.
		mKey = null;
		mDirty = false;
		shouldValidateDelegate = new Filter.ShouldValidateType(ShouldValidate);
	}

	public
	ItemBaseForm(PrimaryKey inKey)
	{
		mKey = inKey;
		mDirty = false;
		shouldValidateDelegate = new Filter.ShouldValidateType(ShouldValidate);
	}

	public
	ItemBaseForm(DataRow inRow)
	{
		mKey = new PrimaryKey(inRow);
		mDirty = false;
		shouldValidateDelegate = new Filter.ShouldValidateType(ShouldValidate);
	}

	protected bool
	ShouldValidate(Filter inFilter)
	{
		// Filters skip validation once an entry is marked deleted, so a hidden bad value cannot
		// block the save.
		return !mDelete;
	}

	protected void
	SetDirtyFlag(object sender, EventArgs e)
	{
		mDirty = true;
	}

	// Properties
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool
	Dirty
	{
		get
		{
			return mDirty;
		}
		set
		{
			mDirty = value;
		}
	}

	public virtual bool
	Delete
	{
		get
		{
			return mDelete;
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool
	New
	{
		get
		{
			// A null key means the item is not in the database yet; Save sets it after an insert.
			return mKey == null;
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public PrimaryKey
	Key
	{
		get
		{
			return mKey;
		}
	}

	// Event Handlers
	protected void
	HandleDelete(object sender, EventArgs e)
	{
		// Ask if they're kidding!
		if (MessageBox.Show(null,
				"Are you sure that want to delete this item?",
				"Confirm Deletetion", MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) != DialogResult.Yes)
			return;

		// Deletion is only marked here; the row is removed when Save runs.
		mDelete = true;

		// Hide this control
		Hide();

		// And have the parent panel go through and make sure that everyone
		// else is still visible.
		PanelHelper.ReorderControls(Parent as Panel);
	}

	protected void
	HandleConfirm(object sender, EventArgs e)
	{
		if (MessageBox.Show(null,
				"Are you sure that want to confirm this item?  "
				+ "This will update the item's record so that it "
				+ "is no longer reported as being out of date.",
				"Confirm", MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) != DialogResult.Yes)
			return;

		mConfirm = true;
	}

	// Abstract methods
	public virtual string
	HistoryName()
	{
		return "Unknown";
	}

	// The table where data is to be stored
	protected virtual string
	Table()
	{
		return "";
	}

	// Build the SQL for either update or insert
	protected virtual string
	GetSQLForSave()
	{
		return "";
	}

	// Set up input parameters - this is the same for INSERT or UPDATE
	protected virtual void
	Setup(NonQuery inQuery)
	{
	}

	// Optional callbacks for child classes
	protected virtual void
	Deleted(PrimaryKey inLinkKey, ELinkTable inLinkTable)
	{
	}

	protected virtual void
	Updated(PrimaryKey inLinkKey, ELinkTable inLinkTable)
	{
	}

	protected virtual void
	Inserted(PrimaryKey inLinkKey, ELinkTable inLinkTable)
	{
	}

	// Public/virtual methods

	//! Public save method

	/*!
	 * Override to handle saving in a simple fashion; see EmailListControl
	 * for an example. */

	public void
	Save(ConnMgr inConnMgr, PrimaryKey inLinkKey, ELinkTable inLinkTable)
	{
		// Delete wins over Dirty and mConfirm: a deleted item is never inserted or updated.
		if (Delete)
		{
			// New entries aren't in database yet
			if (!New)
			{
				string		sql = "DELETE FROM " + Table() +
						" WHERE " + PrimaryKey.WhereClause;
				NonQuery	d = new NonQuery(inConnMgr, sql);
				Key.AddWhereParms(d);
				d.Run();
				d.Close();
				// Dirty is cleared before the history calls, so a retry after an exception there
				// will not delete again.
				Dirty = false;

				switch (inLinkTable)
				{
				case ELinkTable.eEmployees:
					RecordEmployeeHistoryEntry(inLinkKey, inConnMgr,
							"Deleted");
					RecordEvent(true, false, inConnMgr, inLinkKey,
							inLinkTable);
					break;
				case ELinkTable.eContacts:
					break;
				case ELinkTable.eClients:
					break;
				case ELinkTable.eSites:
					break;
				}

				Deleted(inLinkKey, inLinkTable);
			}

			Dirty = false;
			return;
		}

		if (Dirty)
		{
			bool		newItem = Key == null;
			string		sql = newItem ? "INSERT " : "UPDATE ";
			// SetMod comes first, and the subclass columns follow after a comma, so GetSQLForSave
			// must never return empty. Example: "UPDATE emails SET <mod>, Address=@Address, ...,
			// FK_Employees=@FK_Employees WHERE ...".
			sql += Table() + " SET " + PrimaryKey.SetMod + ", " +
					GetSQLForSave();

			// Since they handle the linkLey differently in INSERT
			// and UPDATE, we need to handle those here.  Unfortunately
			// the list there is fixed due to the linkning table having
			// a variable link name.  Fortunately, we can accomodate
			// all of the ones that we need for this app.
			switch (inLinkTable)
			{
			case ELinkTable.eEmployees:
				sql += ", FK_Employees=@FK_Employees";
				break;
			case ELinkTable.eContacts:
				sql += ", FK_Contacts=@FK_Contacts";
				break;
			case ELinkTable.eClients:
				sql += ", FK_Clients=@FK_Clients";
				break;
			case ELinkTable.eSites:
				sql += ", FK_Sites=@FK_Sites";
				break;
			}

			// For insertions we don't need a where clause, since there's
			// no existing item yet.
			if (!newItem)
				sql += " WHERE " + PrimaryKey.WhereClause;

			NonQuery	query = new NonQuery(inConnMgr, sql);
			// Subclass parameters are bound before the link and key parameters; their names must
			// not collide.
			Setup(query);

			// Add the link key
			switch (inLinkTable)
			{
			case ELinkTable.eEmployees:
				query.AddInputParameter("@FK_Employees", inLinkKey.Index);
				break;
			case ELinkTable.eContacts:
				query.AddInputParameter("@FK_Contacts", inLinkKey.Index);
				break;
			case ELinkTable.eClients:
				query.AddInputParameter("@FK_Clients", inLinkKey.Index);
				break;
			case ELinkTable.eSites:
				query.AddInputParameter("@FK_Sites", inLinkKey.Index);
				break;
			}

			// Add the where clause parameters for updates
			if (Key != null)
				Key.AddWhereParms(query);

			if (newItem)
			{
				// INSERTs return a primary key
				mKey = query.Run(Table());
				query.Close();

				// Record history
				switch (inLinkTable)
				{
				case ELinkTable.eEmployees:
					RecordEmployeeHistoryEntry(inLinkKey, inConnMgr, "Added");
					// newItem is true here, so this always logs "Added"; the update branch always
					// logs "Updated".
					RecordEvent(false, !newItem, inConnMgr, inLinkKey,
							inLinkTable);
					break;
				case ELinkTable.eContacts:
					break;
				case ELinkTable.eClients:
					break;
				case ELinkTable.eSites:
					break;
				}

				// Execute callback
				Inserted(inLinkKey, inLinkTable);
			}
			else
			{
				// UPDATEs don't return anything
				query.Run();
				query.Close();

				// Record history
				switch (inLinkTable)
				{
				case ELinkTable.eEmployees:
					RecordEmployeeHistoryEntry(inLinkKey, inConnMgr, "Updated");
					RecordEvent(false, !newItem, inConnMgr, inLinkKey,
							inLinkTable);
					break;
				case ELinkTable.eContacts:
					break;
				case ELinkTable.eClients:
					break;
				case ELinkTable.eSites:
					break;
				}

				// Execute callback
				Updated(inLinkKey, inLinkTable);
			}

			// Cleared only after the query and history calls succeed, so an exception leaves the
			// item dirty for a retry.
			Dirty = false;
		}
		else if (mConfirm)
		{
			// A confirm pending on a new item is dropped, because there is no row to stamp.
			mConfirm = false;

			if (mKey != null)
			{
				// UPDATEs don't return anything
				NonQuery	query = new NonQuery(inConnMgr, "UPDATE " +
						Table() + " SET " + PrimaryKey.SetMod +
						" WHERE " + PrimaryKey.WhereClause);
				mKey.AddWhereParms(query);
				query.Run();
				query.Close();

				// Record history
				switch (inLinkTable)
				{
				case ELinkTable.eEmployees:
					RecordEmployeeHistoryEntry(inLinkKey, inConnMgr, "Confirmed");
					break;
				case ELinkTable.eContacts:
					break;
				case ELinkTable.eClients:
					break;
				case ELinkTable.eSites:
					break;
				}
			}
		}
	}


	// History
	protected virtual void
	RecordEmployeeHistoryEntry(PrimaryKey inLinkKey, ConnMgr inConnMgr,
			string inAction, string inComment = null)
	{
		Employee.AddHistoryEntry(inLinkKey, inConnMgr, Employee.EEvents.eOther,
				inAction + " " + HistoryName(), inComment);
	}

	protected virtual void
	RecordEvent(bool inDeleted, bool inUpdated, ConnMgr inConnMgr,
			PrimaryKey inLinkKey, ELinkTable inLinkTable)
	{
		// If it's not for employees there's no place to record it.
		// We'd need another table to record histories for other items.
		if (inLinkTable != ELinkTable.eEmployees)
			return;

		// Setup parms from the event
		string		details = "";

		if (inDeleted)
			details = "Deleted ";
		else if (inUpdated)
			details = "Updated ";
		else
			details = "Added ";

		details += HistoryName();

		Employee.RecordEvent(inLinkKey, inConnMgr, Employee.EEvents.eItemChanged,
				details);
	}

	// Common utility
	protected void
	LoadTypes(ConnMgr inConnMgr, string inTable, ComboBox inTypesCB,
			bool inSetDefault)
	{
		Cache	cache = null;

		 /* Search the cache to see if we have this table's entries.  We
		  * don't expect the user to modify the types table (empoyeeTypes,
		  * emailtypes, etc.), so we'll assume that the cache is always
		  * provide a complete list. */

		foreach (Cache item in sCache)
		{
			// Lookup is by table name and shared across all instances through the static list.
			// Rows added to a types table later are not seen until the application restarts.
			if (item.table == inTable)
			{
				cache = item;
				break;
			}
		}

		if (cache == null)
		{
			// Get names of known types
			string	sql = "SELECT Descr FROM " + inTable +
					" ORDER BY Descr";
			Query	query = new Query(inConnMgr, sql, inTable);
			DataTable	table = query.Run();
			query.Close();

			cache = new Cache()
			{
				table = inTable,
				items = new List<object>(),
			};
			// Added to the cache before it is filled; a failed Run throws before this, so no empty
			// entry is cached.
			sCache.Add(cache);

			foreach (DataRow row in table.Rows)
				cache.items.Add(row["Descr"]);
		}

		// Load the control with the strings that we've cached.
		inTypesCB.BeginUpdate();

		foreach (object item in cache.items)
			inTypesCB.Items.Add(item);

		inTypesCB.EndUpdate();

		// Set to an existing type
		if (inSetDefault && inTypesCB.Items.Count > 0)
			inTypesCB.Text = inTypesCB.Items[0].ToString();

		// Setup autocomplete
		inTypesCB.TextChanged += new EventHandler(tb_Descr_TextChanged);
	}

	// Work around ComboBox as an autocomplete deficiency in the Framework
	private string	mLastTypeText;
	private bool	mTypeTextChanging = false;
	private static List<Cache>	sCache = new List<Cache>();

	// Keep a private list of "table" values.
	class
	Cache
	{
		public string		table { get; set; }
		public List<object>	items { get; set; }
	};

	private void
	tb_Descr_TextChanged(object sender, EventArgs e)
	{
		// Setting cb.Text below raises TextChanged again; this flag stops the loop.
		if (mTypeTextChanging) return;  // avoid reentrancy
		ComboBox cb = sender as ComboBox;
		string currenttext = cb.Text;
		if (currenttext.Length == 0) return;  // no text to match
		// Case-insensitive, so retyping the same prefix with different case does no new
		// completion.
		if (String.Compare(mLastTypeText, currenttext, true) == 0) return;  // same as last time so skip

		int index = cb.FindString(currenttext);
		if (index != -1) // if a match is found
		{
			mTypeTextChanging = true;
			mLastTypeText = currenttext;
			cb.Text = cb.Items[index] as string;
			cb.SelectionStart = currenttext.Length;  // deselect all and move cursor to end
			// Selects the completed tail so typing replaces it. Example: typed "wo" matching
			// "Work" gives SelectionStart 2 and SelectionLength 2.
			cb.SelectionLength = cb.Text.Length - currenttext.Length;
			mTypeTextChanging = false;
		}
	}

	protected override void Dispose( bool disposing )
	{
		if( disposing && (components != null) )
		{
			components.Dispose();
		}
		base.Dispose( disposing );
	}
}
}
