/*
 * Runs a modal dialog that creates or edits one row of tracker_tests, linking a person to a
 * division, client, test authorization, optional site, language and user reference. The choices
 * cascade: the division and the polygraph or badging radio buttons drive LoadClients, the chosen
 * client drives LoadTestTypes, and the chosen test drives LoadLocations. Each step clears and
 * refills the next combo box, and its selection event starts the step after it. The cur fields
 * carry the wanted selection through each refill; they come from the database when editing, or
 * from static values kept from the last new save. Saving writes the row with INSERT or UPDATE, and
 * a new row also gets notes and an initial checklist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.App;
using HQ.DevSupport;
using HQ.Sales;

namespace HQ;
/////////////////////////////////////////////////////////////////////////////
// EditTrackedTest
/////////////////////////////////////////////////////////////////////////////

/// <summary>
///    Provides the means for the specification of a tracked test and it's
///    related attributes.
/// </summary>
public class EditTrackedTest : Form
{
	// Variable(s) ---------------------------------------------------------

	private ConnMgr             mConnMgr;
	/// <summary>
	/// Null means the dialog is creating a test; after a save it holds the key returned by the
	/// write.
	/// </summary>
	private PrimaryKey          mTrackedTestKey;
	/// <summary>
	/// Stays null until LoadData finds the row or the person dialog returns one; ValidateUI keeps
	/// Save disabled while it is null.
	/// </summary>
	private PrimaryKey          mPersonKey;
	/// <summary>
	/// curDiv through curTestType hold the selection to restore whenever a combo is refilled;
	/// LoadData or PrepareForNew fills them before the combos load, and b_Save_Click reads them
	/// back from the combos.
	/// </summary>
	private PrimaryKey          curDiv;
	private PrimaryKey          curClient;
	private PrimaryKey          curLocation;
	private PrimaryKey          curTestType;
	private PrimaryKey.EOwner   curTestTypeOwner;
	/// <summary>
	/// The sLast statics are shared by every instance of the dialog; only a save of a new test
	/// writes them, and PrepareForNew seeds the next new test from them.
	/// </summary>
	private static PrimaryKey   sLastDiv            = null;
	private static PrimaryKey   sLastClient         = null;
	/// <summary>
	/// Besides seeding curTestTypeOwner, this value picks which radio button the constructor
	/// checks.
	/// </summary>
	private static PrimaryKey.EOwner sLastTestTypeOwner = PrimaryKey.EOwner.ePolyAuth;
	private static PrimaryKey   sLastTestType       = null;

	// Designer variable(s) ------------------------------------------------

	private IContainer          components;
	private Button              b_Person;
	private Label               l_Person;
	private ComboBox            cb_TestType;
	private Label               label3;
	private TextBox             t_Client;
	private Button              b_Save;
	private Button              b_Cancel;
	private CheckBox            c_AssignTest;
	private Label               label1;
	private ComboBox            cb_Client;
	private Label               label2;
	private RadioButton         rb_Polygraph;
	private RadioButton         rb_Badging;
	private PictureBox          pb_Polygraph;
	private PictureBox          pb_Badging;
	private Label               label4;
	private ComboBox            cb_Location;
	private Button              b_Map;
	private Label               label5;
	private ComboBox            cb_Divisions;
	private Label               label6;
	private ComboBox            cb_Lang;
	private Label               label7;
	private TextBox             t_UserRef;





	// Method(s) -----------------------------------------------------------


	/// <summary>Constructor.</summary>

	public EditTrackedTest(ConnMgr inConnMgr, PrimaryKey inTrackedTestKey, PrimaryKey inDivHint)
	{
		// InitializeComponent wires the event handlers, so every Checked or SelectedItem
		// assignment below already runs the cascade.
		InitializeComponent();

		// Defaults the language to the first entry; when editing, LoadData overrides it with the
		// stored Lang.
		cb_Lang.SelectedIndex = 0;
		mConnMgr = inConnMgr;
		mTrackedTestKey = inTrackedTestKey;
		// Text typed into t_Client reaches DoSearch through this SearchManager.
		new SearchManager(t_Client, 3).DoSearch += new SearchManager.SearchManagerDelegate(DoSearch);

		// The option to assign the test to the current user is offered only for a new test.
		c_AssignTest.Visible = inTrackedTestKey == null;

		// Each radio button is enabled only with its permission, and the checks below skip a
		// disabled button.
		rb_Badging.Enabled   = mConnMgr.Allows(Permissions.kBackgroundChecks);
		rb_Polygraph.Enabled = mConnMgr.Allows(Permissions.kPolygraphs);

		// The cur fields must be set before any radio button or division is selected, because
		// those selections run LoadClients, which restores curClient.
		if (mTrackedTestKey != null)
		{
			LoadData();
		}
		else
		{
			PrepareForNew(inDivHint);
		}

		// The radio choice comes from sLastTestTypeOwner in both modes; if that button is
		// disabled, neither is checked and LoadClients returns before querying, leaving the client
		// list empty.
		if (sLastTestTypeOwner == PrimaryKey.EOwner.ePolyAuth && rb_Polygraph.Enabled)
		{
			rb_Polygraph.Checked = true;
		}
		else if (sLastTestTypeOwner == PrimaryKey.EOwner.eBadgeAuth && rb_Badging.Enabled)
		{
			rb_Badging.Checked = true;
		}

		// Divisions load last. Checking a radio button above runs LoadClients with no division
		// selected, which returns early; selecting the division here then runs the real client
		// load.
		LoadDivisions();
	}


	/// <summary>
	///		Prepare for a new tracked test.
	/// </summary>

	private void PrepareForNew(PrimaryKey inDivHint)
	{
		// A division remembered from an earlier new save wins over the caller's hint; the other
		// picks come from the statics and no location is restored.
		curDiv           = sLastDiv == null ? inDivHint : sLastDiv;
		curClient        = sLastClient;
		curTestTypeOwner = sLastTestTypeOwner;
		curTestType      = sLastTestType;
		curLocation      = null;
	}


	/// <summary>
	///		Load the divisions table.
	/// </summary>

	private void LoadDivisions()
	{
		HQ.App.Division.LoadDivisions(mConnMgr, cb_Divisions, false, out PrimaryKey _);

		// A single division is shown but cannot be changed.
		cb_Divisions.Enabled = cb_Divisions.Items.Count > 1;

		if (cb_Divisions.Items.Count == 0)
		{
			return;
		}

		// Initialize

		if (curDiv == null)
		{
			// Without a wanted division, a lone entry is taken directly; with several entries the
			// connection's division is used instead.
			curDiv = cb_Divisions.Items.Count == 1 ? ((PKListItem)cb_Divisions.Items[0]).Key : mConnMgr.GetDivision();
		}

		if (curDiv != null)
		{
			// Selecting the matching item fires cb_Divisions_SelectedIndexChanged and so
			// LoadClients; if nothing matches, no division is selected and the client list stays
			// empty.
			foreach (PKListItem obj in cb_Divisions.Items)
			{
				if (obj.Key == curDiv)
				{
					cb_Divisions.SelectedItem = obj;
					break;
				}
			}
		}
	}


	/// <summary>
	///		Search the client list
	/// </summary>

	private void DoSearch(object inSearchField, string inText)
	{
		// Sanity check(s)

		if (inText == null || inText.Length == 0)
		{
			// Empty input leaves the current client selection unchanged.
			return;
		}

		// Search!

		string lSearchText = inText.ToUpper();

		// Matches only against the uppercased prefix kept in each item's Data, and only exactly:
		// typing "ab" selects the client with prefix AB, not ABC. Clients without a prefix carry
		// empty Data and can never match, since empty text returned above.
		foreach (PKListItem<string> li in cb_Client.Items)
		{
			if (lSearchText.CompareTo(li.Data) == 0)
			{
				cb_Client.SelectedItem = li;
				break;
			}
		}
	}


	/// <summary>
	///    Load all the clients associated with the specified division.
	/// </summary>

	private void LoadClients()
	{
		string lSQL;
		Query lQuery;
		DataTable lDT;
		PKListItem<string> lInitClient = null;

		// Initialize

		cb_Client.Items.Clear();

		// Disables the emptied combo so that an early return below leaves it locked.
		ValidateUI();

		// Sanity check(s)

		if (cb_Divisions.SelectedItem == null)
		{
			return;
		}

		// Lists each client that has a normal or indefinite contract of the chosen type within the
		// selected division; DISTINCT reduces a client with several such contracts to one row.
		lSQL = "SELECT DISTINCT clients.Name, clients.Prefix, clients.PK_Index "
				 + "FROM clients "
					 + "LEFT JOIN contracts "
						 + "ON contracts.FK_Clients=clients.PK_Index "
				 + "WHERE (contracts.Status=@Status1 OR contracts.Status=@Status2) "
					 + "AND contracts.ContractType=@Type "
					 // 2024.06.30 - Note: A client belongs to the division either
					 //                    through its own FK_Divisions (when the
					 //                    contract's FK_Divisions is null or the
					 //                    same) or through the contract's
					 //                    FK_Divisions. Some clients were added
					 //                    w/o a division; their contracts carry
					 //                    the FK_Divisions value.
					 + "  AND ((clients.FK_Divisions=@FK_Divisions AND (contracts.FK_Divisions IS NULL "
					 + "OR contracts.FK_Divisions=@FK_Divisions))"
					 + "     OR contracts.FK_Divisions=@FK_Divisions) "
				 + "ORDER BY clients.Name";

		lQuery       = new Query(mConnMgr, lSQL, "clients");
		lQuery.AddInputParameter("@Status1", (int)Contract.EStatus.eNormal);
		lQuery.AddInputParameter("@Status2", (int)Contract.EStatus.eIndefinite);
		lQuery.AddInputParameter("@FK_Divisions", ((PKListItem)cb_Divisions.SelectedItem).Key);

		// The contract type follows the checked radio button; with neither checked, the query
		// never runs.
		if (rb_Badging.Checked)
		{
			lQuery.AddInputParameter("@Type", (int)Contract.EContractType.eBadging);
		}
		else if (rb_Polygraph.Checked)
		{
			lQuery.AddInputParameter("@Type", (int)Contract.EContractType.ePolygraph);
		}
		else
		{
			return;
		}

		lDT = lQuery.Run();
		lQuery.Close();

		foreach (DataRow dr in lDT.Rows)
		{
			// Sanity check(s)

			{
				var prefix = dr["Prefix"] as string;
				var name   = dr["Name"] as string;

				// Allocate

				if (!string.IsNullOrEmpty(prefix))
				{
					// A client named X with prefix ab is shown as "X (ab)", while its Data becomes
					// AB for DoSearch.
					name = string.Format("{0} ({1})", name, prefix);
				}

				var li = new PKListItem<string>(dr, name);
				li.Data  = (prefix ?? string.Empty).ToUpper();	// For searching
				cb_Client.Items.Add(li);

				// Keeps the first item whose key equals curClient so the earlier client can be
				// reselected after the refill.
				if (lInitClient == null && li.Key == curClient)
				{
					lInitClient = li;
				}
			}
		}

		if (lInitClient != null)
		{
			// Selecting it fires cb_Client_SelectedIndexChanged, which loads the test types for
			// that client.
			cb_Client.SelectedItem = lInitClient;
		}

		// Runs again after filling so the combo is enabled when rows came back.
		ValidateUI();
	}


	/// <summary>
	///    Load page assets from the database.
	/// </summary>

	private void LoadData()
	{
		string lSQL;
		Query lQuery;
		DataTable lDT;
		DataRow lDR;

		// Sanity check(s)

		if (mTrackedTestKey == null)
		{
			return;
		}

		// Joins employees so the person's name is shown without a second query; PrimaryKey
		// supplies the WHERE text and AddWhereParms its values.
		lSQL  = "SELECT tracker_tests.*, employees.FirstName, employees.LastName FROM tracker_tests ";
		lSQL += "INNER JOIN employees ON tracker_tests.FK_Employees=employees.PK_Index ";
		lSQL += "WHERE tracker_tests." + PrimaryKey.WhereClause;

		lQuery = new Query(mConnMgr, lSQL, "tracker_tests");
		mTrackedTestKey.AddWhereParms(lQuery);
		lDT = lQuery.Run();
		lQuery.Close();

		// Any count other than exactly one row leaves the form unloaded, with no person and Save
		// disabled.
		if (lDT.Rows.Count != 1)
		{
			return;
		}

		lDR         = lDT.Rows[0];
		mPersonKey  = new PrimaryKey(lDR, "FK_Employees", PrimaryKey.EOwner.eUnknown);

		// Shows first then last name here, while b_Person_Click shows last name, a comma, then
		// first name.
		l_Person.Text      = String.Format("{0} {1}", lDR["FirstName"], lDR["LastName"]);
		l_Person.ForeColor = Color.Black;

		curDiv             = new PrimaryKey(lDR, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
		curClient          = new PrimaryKey(lDR, "FK_Clients", PrimaryKey.EOwner.eUnknown);
		// A null FK_Sites leaves curLocation null, so LoadLocations keeps the placeholder
		// selected.
		curLocation        = lDR.IsNull("FK_Sites") ? null : new PrimaryKey(lDR, "FK_Sites", PrimaryKey.EOwner.eUnknown);
		curTestTypeOwner   = (PrimaryKey.EOwner)(int)lDR["TestTypeOwner"];
		curTestType        = new PrimaryKey(lDR, "TestTypeOwnerKey", PrimaryKey.EOwner.eUnknown);
		// Lang is stored as the combo index; the list holds two entries, so any stored value other
		// than 0 or 1 makes this assignment throw.
		cb_Lang.SelectedIndex = (int)lDR["Lang"];
		t_UserRef.Text        = lDR["UserRef"] as string;
	}


	/// <summary>Validate UI state.</summary>

	private void ValidateUI()
	{
		cb_Client.Enabled    = cb_Client.Items.Count > 0;
		cb_TestType.Enabled  = cb_TestType.Items.Count > 0;
		cb_Location.Enabled  = cb_Location.Items.Count > 0;
		// Save needs only a person and a test type. A selected test implies a selected division
		// and client, because LoadTestTypes returns before filling without them, and LoadLocations
		// then always selects a location.
		b_Save.Enabled       = mPersonKey != null && cb_TestType.SelectedIndex >= 0;
	}


	/// <summary>
	///    Return the selected client primary key.
	/// </summary>

	private PrimaryKey GetClientKey()
	{
		PKListItem<string> item = (PKListItem<string>)cb_Client.SelectedItem;

		// A null result makes LoadTestTypes stop with an empty list.
		if (item == null)
		{
			return null;
		}

		return item.Key;
	}


	/// <summary>
	///    Person button
	/// </summary>

	private void b_Person_Click(Object sender, EventArgs e)
	{
		// Opens the person editor on the current person, or with a null key when none is set yet.
		var dialog = new EditPerson(mConnMgr, mPersonKey);
		// Cancelling leaves the person, the label and the Save state unchanged.
		if (dialog.ShowDialog(this) == DialogResult.Cancel)
		{
			return;
		}

		mPersonKey            = dialog.EmployeeKey;

		l_Person.Text      = string.Format("{0}, {1}", dialog.LastName, dialog.FirstName);
		// Black replaces the red that the designer gives the label while no person is set.
		l_Person.ForeColor = Color.Black;

		ValidateUI();
	}


	/// <summary>
	///    Load the test types.
	/// </summary>

	private void LoadTestTypes()
	{
		string			lSQL;
		Query			lQuery;
		DataTable		lDT;
		PKListItem<SOwnerInfo> lInitTest = null;
		PrimaryKey		lClientKey;

		// Clearing first drops authorizations left over from another client; the early returns
		// below leave the combo empty and disabled.
		cb_TestType.Items.Clear();
		ValidateUI();

		// Sanity check(s)

		if (cb_Divisions.SelectedItem == null)
		{
			return;
		}

		lClientKey = GetClientKey();
		if (lClientKey == null)
		{
			return;
		}

		// Load the test information

		if (rb_Badging.Checked)
		{
			// Badging lists the client's authorizations that are not suspended, under the same
			// division rule as LoadClients, and drops contracts whose status is eCompleted or
			// higher.
			lSQL = "SELECT badge_clientauth.PK_Index, badgetypes.Descr, contracts.Name, contracts.PK_Index AS ContractKey "
					   + "FROM badge_clientauth LEFT JOIN contracts ON badge_clientauth.FK_Contracts=contracts.PK_Index "
							+ "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index "
							+ "LEFT JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index "
					   + "WHERE badge_clientauth.FK_Clients=@FK_Clients AND Suspended=@Suspended "
						  // See comment above in LoadClients() for rationale around this division clauses.
						  + "  AND ((clients.FK_Divisions=@FK_Divisions AND (contracts.FK_Divisions IS NULL "
							+ "OR contracts.FK_Divisions=@FK_Divisions))"
							+ "     OR contracts.FK_Divisions=@FK_Divisions)"
						  + "   AND contracts.Status<@ContractStatus "
					   + "ORDER BY badgetypes.Descr";

			lQuery = new Query(mConnMgr, lSQL, "badge_clientauth");
			lQuery.AddInputParameter("@Suspended", false);
			lQuery.AddInputParameter("@FK_Clients", lClientKey);
			lQuery.AddInputParameter("@FK_Divisions", ((PKListItem)cb_Divisions.SelectedItem).Key);
			lQuery.AddInputParameter("@ContractStatus", (int)Contract.EStatus.eCompleted);

			lDT = lQuery.Run();
			lQuery.Close();

			foreach (DataRow dr in lDT.Rows)
			{
				// Allocate

				string descr = string.Format("{0} - {1}", dr["Descr"], dr["Name"]);
				var li  = new PKListItem<SOwnerInfo>(dr, descr);
				// The owner kind and contract key travel with the item: the owner is saved as
				// TestTypeOwner, and the contract key limits LoadLocations.
				li.Data = new SOwnerInfo(PrimaryKey.EOwner.eBadgeAuth, dr);
				cb_TestType.Items.Add(li);

				// Restores the saved test only when both the owner kind and the key match, so a
				// badge key cannot select a polygraph row that has the same number.
				if (lInitTest == null && curTestTypeOwner == PrimaryKey.EOwner.eBadgeAuth && curTestType == li.Key)
				{
					lInitTest = li;
				}
			}
		}
		else if (rb_Polygraph.Checked)
		{
			// Polygraph filters on the contract's client and on poly_auths.Status being true, with
			// the same division and contract-status limits.
			lSQL = "SELECT poly_auths.PK_Index, testtypes.Name AS Descr, contracts.Name, contracts.PK_Index AS ContractKey "
					   + "FROM poly_auths "
							+ "LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index "
							+ "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index "
							+ "LEFT JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index "
					   + "WHERE contracts.FK_Clients=@FK_Clients AND poly_auths.Status=@Status "
						  // See comment above in LoadClients() for rationale around this division clauses.
						  + "  AND ((clients.FK_Divisions=@FK_Divisions AND (contracts.FK_Divisions IS NULL "
							+ "OR contracts.FK_Divisions=@FK_Divisions))"
							+ "     OR contracts.FK_Divisions=@FK_Divisions)"
						  + "   AND contracts.Status<@ContractStatus "
					   + "ORDER BY testtypes.Name";

			lQuery = new Query(mConnMgr, lSQL, "poly_auths");
			lQuery.AddInputParameter("@Status", true);
			lQuery.AddInputParameter("@FK_Clients", lClientKey);
			lQuery.AddInputParameter("@FK_Divisions", ((PKListItem)cb_Divisions.SelectedItem).Key);
			lQuery.AddInputParameter("@ContractStatus", (int)Contract.EStatus.eCompleted);

			lDT = lQuery.Run();
			lQuery.Close();

			foreach (DataRow dr in lDT.Rows)
			{
				// Allocate

				string descr = string.Format("{0} - {1}", dr["Descr"], dr["Name"]);
				var li  = new PKListItem<SOwnerInfo>(dr, descr);
				li.Data = new SOwnerInfo(PrimaryKey.EOwner.ePolyAuth, dr);
				cb_TestType.Items.Add(li);

				if (lInitTest == null && curTestTypeOwner == PrimaryKey.EOwner.ePolyAuth && curTestType == li.Key)
				{
					lInitTest = li;
				}
			}
		}

		if (lInitTest != null)
		{
			// Selecting it fires cb_TestType_SelectedIndexChanged and so LoadLocations.
			cb_TestType.SelectedItem = lInitTest;
		}
		else if (cb_TestType.Items.Count == 1)
		{
			// With nothing to restore, a single entry is picked automatically; with two or more
			// the user must choose, and Save stays off until then.
			cb_TestType.SelectedIndex = 0;
		}

		ValidateUI();
	}


	/// <summary>
	///    Load the locations.
	/// </summary>

	private void LoadLocations()
	{
		string			lSQL;
		Query			lQuery;
		DataTable		lDT;
		PKListItem<SOwnerInfo> lTest;
		PKListItem lInitLocation = null;

		cb_Location.Items.Clear();
		ValidateUI();

		// Sanity check(s)

		if (cb_TestType.SelectedIndex < 0)
		{
			return;
		}

		if (cb_Divisions.SelectedItem == null)
		{
			return;
		}

		lTest = (PKListItem<SOwnerInfo>)cb_TestType.SelectedItem;
		if (lTest == null)
		{
			return;
		}

		// A placeholder made from a label alone always comes first and is selected, so the
		// location combo has a selection whenever a test does; b_Save_Click and b_Map_Click cast
		// SelectedItem on that basis.
		cb_Location.Items.Add(new PKListItem<SSiteInfo>("Default or Unknown"));
		cb_Location.SelectedIndex = 0;

		// Load the site information

		lSQL = "SELECT sites.PK_Index, Name, addresses.PK_Index AS AddrKey "
				  + "FROM sites LEFT JOIN addresses ON addresses.FK_Sites=sites.PK_Index "
				  + "WHERE FK_Contracts=@FK_Contracts AND Status=@Status "
				  + "AND (FK_Divisions=@FK_Divisions OR FK_Divisions IS NULL) "
				  + "ORDER BY Name";

		// Sites are limited to the selected test's contract, an active status, and the selected
		// division or none; the LEFT JOIN yields a null AddrKey for a site without an address.
		lQuery = new Query(mConnMgr, lSQL, "sites");
		lQuery.AddInputParameter("@FK_Contracts", lTest.Data.ContractKey);
		lQuery.AddInputParameter("@FK_Divisions", ((PKListItem)cb_Divisions.SelectedItem).Key);
		lQuery.AddInputParameter("@Status", true);

		lDT = lQuery.Run();
		lQuery.Close();

		foreach (DataRow dr in lDT.Rows)
		{
			// Allocate

			var li = new PKListItem<SSiteInfo>(dr, dr["Name"] as string);
			// A null AddrKey stores a null address key, which b_Map_Click skips.
			li.Data = new SSiteInfo(dr.IsNull("AddrKey") ? null : new PrimaryKey(dr, "AddrKey", PrimaryKey.EOwner.eUnknown));
			cb_Location.Items.Add(li);

			// Restores the stored site by key; if it is no longer listed, the placeholder stays
			// selected.
			if (lInitLocation == null && li.Key == curLocation)
			{
				lInitLocation = li;
			}
		}

		if (lInitLocation != null)
		{
			cb_Location.SelectedItem = lInitLocation;
		}

		ValidateUI();
	}


	/// <summary>
	///    User chose a different test type
	/// </summary>

	private void cb_TestType_SelectedIndexChanged(object sender, EventArgs e)
	{
		// ValidateUI runs first so Save reflects the new selection even when LoadLocations returns
		// early.
		ValidateUI();
		LoadLocations();
	}


	/// <summary>
	///		User pressed the save button
	/// </summary>

	private async void b_Save_Click(object sender, EventArgs e)
	{
		// Get state

		curDiv = ((PKListItem)cb_Divisions.SelectedItem).Key;
		// These casts expect a division, client and test to be selected; Save is enabled only with
		// a test selected, which requires the other two.
		curClient = ((PKListItem<string>)cb_Client.SelectedItem).Key;
		PKListItem<SOwnerInfo> lTest = (PKListItem<SOwnerInfo>)cb_TestType.SelectedItem;
		curTestTypeOwner = lTest.Data.Owner;
		curTestType      = lTest.Key;

		if (mTrackedTestKey == null)
		{
			// Only new saves update the statics, so the next new dialog opens on the same
			// division, client and test; edits never change them.
			sLastDiv           = curDiv;
			sLastClient        = curClient;
			sLastTestTypeOwner = curTestTypeOwner;
			sLastTestType      = curTestType;
		}

		// Save it!

		bool isNew = mTrackedTestKey == null;

		// The same SET column list serves both statements; only the leading keyword and the WHERE
		// clause differ.
		string lSQL = mTrackedTestKey == null ? "INSERT " : "UPDATE ";
		lSQL += "tracker_tests SET FK_Employees=@FK_Employees, FK_Divisions=@FK_Divisions, "
			  + "FK_Clients=@FK_Clients, FK_Sites=@FK_Sites,"
			  + "TestTypeOwner=@TestTypeOwner, TestTypeOwnerKey=@TestTypeOwnerKey, Lang=@Lang, UserRef=@UserRef";

             // The extra column and its parameter below are added only when the box is checked,
             // and they use the current user's key.
             if (c_AssignTest.Checked) lSQL += ",AssignedUser=@AssignedUser";
             if (mTrackedTestKey != null)	lSQL += " WHERE " + PrimaryKey.WhereClause;

		NonQuery lNonQuery = new NonQuery(mConnMgr, lSQL);

		lNonQuery.AddInputParameter("@FK_Employees", mPersonKey);
		lNonQuery.AddInputParameter("@FK_Divisions", curDiv);
		lNonQuery.AddInputParameter("@TestTypeOwner", (int)curTestTypeOwner);
		lNonQuery.AddInputParameter("@TestTypeOwnerKey", curTestType);
		lNonQuery.AddInputParameter("@FK_Clients", curClient);
		lNonQuery.AddInputParameter("@FK_Sites", ((PKListItem<SSiteInfo>)cb_Location.SelectedItem).Key);
		lNonQuery.AddInputParameter("@Lang", cb_Lang.SelectedIndex);
		lNonQuery.AddInputParameter("@UserRef", t_UserRef.Text);

		if (c_AssignTest.Checked)
		{
			lNonQuery.AddInputParameter("@AssignedUser", mConnMgr.UserKey);
		}

		if (mTrackedTestKey != null)
		{
			mTrackedTestKey.AddWhereParms(lNonQuery);
		}

		// isNew was captured earlier because the returned key replaces mTrackedTestKey; the notes
		// and checklist below attach to that returned key.
		mTrackedTestKey = await lNonQuery.RunAsync(mTrackedTestKey);
		lNonQuery.Close();

		if (isNew)
		{
			Notes.CreateNote(mConnMgr, "Began tracking test", Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.eTrackedTest, mTrackedTestKey);

			if (c_AssignTest.Checked)
			{
				// The assignment note passes the current time, where the first note passes null
				// for that argument.
				Notes.CreateNote(mConnMgr, "Assigned user " + mConnMgr.UserName, Notes.EPriority.eNormal, Notes.EFlags.eNone, DateTime.Now, PrimaryKey.EOwner.eTrackedTest, mTrackedTestKey);
			}

			// The checklist is created before the dialog closes with OK.
			await DynamicChecklist.CreateInitialChecklist(mConnMgr, PrimaryKey.EOwner.eTrackedTest, mTrackedTestKey);
		}

		DialogResult = DialogResult.OK;
		Close();
	}


	/// <summary>
	///    User chose a different client
	/// </summary>

	private void cb_Client_SelectedIndexChanged(object sender, EventArgs e)
	{
		LoadTestTypes();
	}


	/// <summary>
	///    User choose a different test type
	/// </summary>

	private void rb_Polygraph_CheckedChanged(object sender, EventArgs e)
	{
		// Cleanup

		cb_TestType.Items.Clear();
		// Switching between the two buttons fires CheckedChanged on both, one unchecking and one
		// checking, so this clearing runs on every switch and LoadClients runs twice.
		cb_Location.Items.Clear();

		// Load

		LoadClients();
	}


	/// <summary>
	///    User choose a different test type
	/// </summary>

	private void rb_Badging_CheckedChanged(object sender, EventArgs e)
	{
		// No clearing here: the polygraph handler also runs on any switch and does it, and
		// LoadClients clears the client list itself.
		LoadClients();
	}


	/// <summary>
	///    User choose a different test type
	/// </summary>

	private void pb_Polygraph_Click(object sender, EventArgs e)
	{
		// Checking the radio button fires its CheckedChanged handlers if it was not already
		// checked.
		rb_Polygraph.Checked = true;
	}


	/// <summary>
	///    User choose a different test type
	/// </summary>

	private void pb_Badging_Click(object sender, EventArgs e)
	{
		rb_Badging.Checked = true;
	}

	/// <summary>
	///    User pressed the map button
	/// </summary>

	private void b_Map_Click(object sender, EventArgs e)
    {
		// Initialize

		var lMap = MainForm.GetMap(mConnMgr);

		// Swish!  The user's home adddress (just cosmetics)

		if (mPersonKey != null)
		{
			// Query the user's address key

			{
				// Pins every address row linked to the person.
				var lSQL   = "SELECT PK_Index FROM addresses WHERE FK_Employees=@FK_Employees";
				var lQuery = new Query(mConnMgr, lSQL, "addresses");
				lQuery.AddInputParameter("@FK_Employees", mPersonKey);
				var dt = lQuery.Run();
				lQuery.Close();

				// Load the Pin(s)

				foreach (DataRow dr in dt.Rows)
				{
					// PK_Index is the only column selected and is read as the address key.
					lMap.AddAddress(new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown), false, POI.EStyle.eUnknown);
				}
			}
		}

		// THE location site that this tracked test will take

		var li = (PKListItem<SSiteInfo>)cb_Location.SelectedItem;

		// Loop and add each Pin

		foreach (PKListItem<SSiteInfo> li2 in cb_Location.Items)
		{
			// Entries with no address key, such as sites without a joined address, get no pin.
			if (li2.Data.AddressKey == null)
			{
				continue;
			}

			// The selected location is drawn as the site address, and each other location as a
			// contact address.
			lMap.AddAddress(li2.Data.AddressKey, false, li2 == li ? POI.EStyle.eSiteAddr : POI.EStyle.eContactAddr);
		}

		// Display

		lMap.LoadMap();
    }



	/// <summary>
	///    User chose a different division
	/// </summary>
	private void cb_Divisions_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Refills the clients for the new division; when the earlier client is found again, the
		// refill also reloads its test types and locations.
		LoadClients();
	}


	/// <summary>Clean up any resources being used.</summary>

	protected override void Dispose(bool disposing)
	{
		// components holds designer-created components; the child controls are disposed by
		// base.Dispose.
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}


	/// <summary>
	///    Required method for Designer support.
	/// </summary>

	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(EditTrackedTest));
		b_Person     = new Button();
		l_Person     = new Label();
		cb_TestType  = new ComboBox();
		label3       = new Label();
		t_Client     = new TextBox();
		b_Save       = new Button();
		b_Cancel     = new Button();
		c_AssignTest = new CheckBox();
		label1       = new Label();
		cb_Client    = new ComboBox();
		label2       = new Label();
		rb_Polygraph = new RadioButton();
		rb_Badging   = new RadioButton();
		pb_Badging   = new PictureBox();
		pb_Polygraph = new PictureBox();
		label4       = new Label();
		cb_Location  = new ComboBox();
		b_Map        = new Button();
		label5       = new Label();
		cb_Divisions = new ComboBox();
		label6       = new Label();
		cb_Lang      = new ComboBox();
		label7       = new Label();
		t_UserRef    = new TextBox();
		((ISupportInitialize)pb_Badging).BeginInit();
		((ISupportInitialize)pb_Polygraph).BeginInit();
		SuspendLayout();

		// b_Person

		resources.ApplyResources(b_Person, "b_Person");
		b_Person.Name = "b_Person";
		b_Person.UseVisualStyleBackColor = true;
		b_Person.Click += new EventHandler(b_Person_Click);

		// l_Person

		resources.ApplyResources(l_Person, "l_Person");
		l_Person.ForeColor = Color.Red;
		l_Person.Name = "l_Person";

		// cb_TestType

		resources.ApplyResources(cb_TestType, "cb_TestType");
		cb_TestType.DropDownStyle = ComboBoxStyle.DropDownList;
		cb_TestType.FormattingEnabled = true;
		cb_TestType.Name = "cb_TestType";
		cb_TestType.SelectedIndexChanged += new EventHandler(cb_TestType_SelectedIndexChanged);

		// label3

		resources.ApplyResources(label3, "label3");
		label3.Name = "label3";

		// t_Client

		resources.ApplyResources(t_Client, "t_Client");
		t_Client.Name = "t_Client";

		// b_Save

		resources.ApplyResources(b_Save, "b_Save");
		b_Save.Name = "b_Save";
		b_Save.UseVisualStyleBackColor = true;
		b_Save.Click += new EventHandler(b_Save_Click);

		// b_Cancel

		resources.ApplyResources(b_Cancel, "b_Cancel");
		b_Cancel.DialogResult = DialogResult.Cancel;
		b_Cancel.Name = "b_Cancel";
		b_Cancel.UseVisualStyleBackColor = true;

		// c_AssignTest

		resources.ApplyResources(c_AssignTest, "c_AssignTest");
		c_AssignTest.Checked = true;
		c_AssignTest.CheckState = CheckState.Checked;
		c_AssignTest.Name = "c_AssignTest";
		c_AssignTest.UseVisualStyleBackColor = true;

		// label1

		resources.ApplyResources(label1, "label1");
		label1.Name = "label1";

		// cb_Client

		resources.ApplyResources(cb_Client, "cb_Client");
		cb_Client.DropDownStyle = ComboBoxStyle.DropDownList;
		cb_Client.FormattingEnabled = true;
		cb_Client.Name = "cb_Client";
		cb_Client.SelectedIndexChanged += new EventHandler(cb_Client_SelectedIndexChanged);

		// label2

		resources.ApplyResources(label2, "label2");
		label2.Name = "label2";

		// rb_Polygraph

		resources.ApplyResources(rb_Polygraph, "rb_Polygraph");
		rb_Polygraph.Name = "rb_Polygraph";
		rb_Polygraph.UseVisualStyleBackColor = true;
		rb_Polygraph.CheckedChanged += new EventHandler(rb_Polygraph_CheckedChanged);

		// rb_Badging

		resources.ApplyResources(rb_Badging, "rb_Badging");
		rb_Badging.Name = "rb_Badging";
		rb_Badging.UseVisualStyleBackColor = true;
		rb_Badging.CheckedChanged += new EventHandler(rb_Badging_CheckedChanged);

		// pb_Badging

		resources.ApplyResources(pb_Badging, "pb_Badging");
		pb_Badging.Name = "pb_Badging";
		pb_Badging.TabStop = false;
		pb_Badging.Click += new EventHandler(pb_Badging_Click);

		// pb_Polygraph

		resources.ApplyResources(pb_Polygraph, "pb_Polygraph");
		pb_Polygraph.Name = "pb_Polygraph";
		pb_Polygraph.TabStop = false;
		pb_Polygraph.Click += new EventHandler(pb_Polygraph_Click);

		// label4

		resources.ApplyResources(label4, "label4");
		label4.Name = "label4";

		// cb_Location

		resources.ApplyResources(cb_Location, "cb_Location");
		cb_Location.DropDownStyle = ComboBoxStyle.DropDownList;
		cb_Location.FormattingEnabled = true;
		cb_Location.Name = "cb_Location";

		// b_Map

		resources.ApplyResources(b_Map, "b_Map");
		b_Map.Name = "b_Map";
		b_Map.UseVisualStyleBackColor = true;
		b_Map.Click += new EventHandler(b_Map_Click);

		// label5

		resources.ApplyResources(label5, "label5");
		label5.Name = "label5";

		// cb_Divisions

		resources.ApplyResources(cb_Divisions, "cb_Divisions");
		cb_Divisions.DropDownStyle = ComboBoxStyle.DropDownList;
		cb_Divisions.FormattingEnabled = true;
		cb_Divisions.Name = "cb_Divisions";
		cb_Divisions.SelectedIndexChanged += new EventHandler(cb_Divisions_SelectedIndexChanged);

		// label6

		resources.ApplyResources(label6, "label6");
		label6.Name = "label6";

		// cb_Lang

		resources.ApplyResources(cb_Lang, "cb_Lang");
		cb_Lang.DropDownStyle = ComboBoxStyle.DropDownList;
		cb_Lang.FormattingEnabled = true;
		cb_Lang.Items.AddRange(new object[] {
			resources.GetString("cb_Lang.Items"),
			resources.GetString("cb_Lang.Items1")});
		cb_Lang.Name = "cb_Lang";

		// label7

		resources.ApplyResources(label7, "label7");
		label7.Name = "label7";

		// t_UserRef

		resources.ApplyResources(t_UserRef, "t_UserRef");
		t_UserRef.Name = "t_UserRef";

		// EditTrackedTest

		AcceptButton = b_Save;
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = b_Cancel;
		ControlBox = false;
		Controls.Add(t_UserRef);
		Controls.Add(label7);
		Controls.Add(label6);
		Controls.Add(cb_Lang);
		Controls.Add(label5);
		Controls.Add(cb_Divisions);
		Controls.Add(b_Map);
		Controls.Add(label4);
		Controls.Add(cb_Location);
		Controls.Add(pb_Badging);
		Controls.Add(pb_Polygraph);
		Controls.Add(rb_Badging);
		Controls.Add(rb_Polygraph);
		Controls.Add(label2);
		Controls.Add(label1);
		Controls.Add(cb_Client);
		Controls.Add(c_AssignTest);
		Controls.Add(b_Cancel);
		Controls.Add(b_Save);
		Controls.Add(t_Client);
		Controls.Add(label3);
		Controls.Add(cb_TestType);
		Controls.Add(l_Person);
		Controls.Add(b_Person);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		Name = "EditTrackedTest";
		ShowInTaskbar = false;
		((ISupportInitialize)pb_Badging).EndInit();
		((ISupportInitialize)pb_Polygraph).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}



	// Inner Class(es) -----------------------------------------------------

	private struct SOwnerInfo
	{
		/// <summary>
		/// Reads the ContractKey alias that both test-type queries in LoadTestTypes select.
		/// </summary>
		public SOwnerInfo(PrimaryKey.EOwner inOwner, DataRow inRow)
		{
			Owner = inOwner;
			ContractKey = new PrimaryKey(inRow, "ContractKey", PrimaryKey.EOwner.eUnknown);
		}

		/// <summary>
		/// Badge or polygraph authorization kind, saved as TestTypeOwner.
		/// </summary>
		public PrimaryKey.EOwner      Owner;
		/// <summary>
		/// Contract of the authorization, used by LoadLocations to filter the sites.
		/// </summary>
		public PrimaryKey	ContractKey;
	}

	private struct SSiteInfo
	{
		public SSiteInfo(PrimaryKey inAddressKey)
		{
			AddressKey = inAddressKey;
		}

		/// <summary>
		/// Null when the site row had no joined address, in which case b_Map_Click draws no pin.
		/// </summary>
		public PrimaryKey	AddressKey;
	}
}
