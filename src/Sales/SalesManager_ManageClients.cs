/*
 * Drives the client side of the sales form: it loads client lists, edits which users and teams are
 * linked to a client, shows contacts, notes and fringe values for the selected client or contact,
 * lists recent contact reports of team members, and manages search criteria. Data is read through
 * Query and NonQuery objects that are built, given parameters, run and closed. It also writes back
 * through them. Selection handlers chain the loads: picking a client reloads its notes, contacts
 * and client fringe, and picking a contact switches notes and fringe to that contact. The fields
 * mClientNoteSource and mClientFringeSource record whether notes and fringe follow the client or
 * the contact. Search criteria live in lists that are locked on themselves, and an aggregator
 * thread is started when the search is set up.
 */
namespace HQ.Sales
{
	using System;
	using System.Data;
    using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Threading;



	public partial class SalesManager : System.Windows.Forms.Form
	{
		/// <summary>
		/// Adds a batch of clients to lv_Clients. Off the UI thread it re-posts itself through
		/// BeginInvoke and returns at once, so the items appear later and the same list object is
		/// the one queued. On the UI thread it refreshes each item with UpdateItems and then adds
		/// the whole batch in a single AddRange call.
		/// </summary>
		private void AddAllClientsToList(List<ClientData> inClients)
		{
			if (lv_Clients.InvokeRequired)
			{
				AddAllClientsToListDelegate crossThreadDelegate = new AddAllClientsToListDelegate(AddAllClientsToList);
				Object[] args;

				args = new Object[] { inClients };
				lv_Clients.BeginInvoke(crossThreadDelegate, args);
			}
			else
			{
				foreach (ClientData u in inClients)
				{
					u.UpdateItems();
				}
				lv_Clients.Items.AddRange(inClients.ToArray());
			}
		}


		/// <summary>
		/// Returns clients linked through sales_clients to the current user or to any team in
		/// mSalesTeams, but only those whose link row changed after mClientsLastMod. With no teams
		/// it returns null, so callers must check for null. DISTINCT is needed because a client
		/// reached through both a user link and a team link would otherwise appear twice.
		/// </summary>
		private DataTable LoadClients_Assigned()
		{
			if (mSalesTeams == null || mSalesTeams.Count == 0) return null;

			string			sql;

			// PK_Modified comes from sales_clients here, not from clients. PropCount counts this
			// user's proposals as SalesRep, and TotalPropCount counts proposals of all reps. Both
			// counts only include proposals whose status is below the @PropStatus value. The team
			// list is written into the SQL text by BuildList, not passed as a parameter.
			sql = "SELECT DISTINCT "
				+ "clients.PK_Index, "
				+ "sales_clients.PK_Modified, "
				+ "clients.Name, "
				+ "clients.Status, "
				+ "divisions.Name AS DivName,"
				+ "(SELECT COUNT(*) FROM proposals WHERE proposals.FK_Clients=clients.PK_Index AND SalesRep=@FK_Users AND proposals.Status<@PropStatus) AS PropCount,"
				+ "(SELECT COUNT(*) FROM proposals WHERE proposals.FK_Clients=clients.PK_Index AND proposals.Status<@PropStatus) AS TotalPropCount "
				+ "FROM sales_clients INNER JOIN clients ON sales_clients.FK_Clients=clients.PK_Index "
				+ "INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index "
				+ "WHERE sales_clients.PK_Modified>@LastMod "
				+ "   AND (sales_clients.FK_Users=@FK_Users OR sales_clients.FK_SalesTeam IN " + PrimaryKey.BuildList(mSalesTeams, false) + ") "
				+ "ORDER BY Name";

			Query query = new Query(mConnMgr, sql, "clients", false);
			query.AddInputParameter("@LastMod", mClientsLastMod);
			query.AddInputParameter("@FK_Users", mConnMgr.UserKey);
			query.AddInputParameter("@PropStatus", 39);

			DataTable data = query.Run();

			// The DataTable returned by Run is kept and returned after the query is closed.
			query.Close();

			return data;
		}


		/// <summary>
		/// Returns every client with Classification 0 in the divisions the current user may see,
		/// modified after mClientsLastMod. Here PK_Modified is the client's own timestamp, and each
		/// client appears once because no link table is joined.
		/// </summary>
		private DataTable LoadClients_All()
		{
			List<PrimaryKey>	divisions = mConnMgr.GetAllDivisionsForCurrentUser();
			string				sql;

			sql	= "SELECT "
				+ "clients.PK_Index, "
				+ "clients.PK_Modified, "
				+ "clients.Name, "
				+ "clients.Status, "
				+ "divisions.Name AS DivName,"
				+ "(SELECT COUNT(*) FROM proposals WHERE proposals.FK_Clients=clients.PK_Index AND SalesRep=@FK_Users AND proposals.Status<@PropStatus) AS PropCount,"
				+ "(SELECT COUNT(*) FROM proposals WHERE proposals.FK_Clients=clients.PK_Index AND proposals.Status<@PropStatus) AS TotalPropCount "
				+ "FROM clients INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index "
				+ "WHERE clients.PK_Modified>@LastMod AND clients.Classification=@Classification "
				+ "   AND clients.FK_Divisions IN " + PrimaryKey.BuildList(divisions, false)
				+ " ORDER BY Name";

			Query query = new Query(mConnMgr, sql, "clients", false);
			query.AddInputParameter("@LastMod", mClientsLastMod);
			query.AddInputParameter("@Classification", 0);
			query.AddInputParameter("@PropStatus", 39);
			query.AddInputParameter("@FK_Users", mConnMgr.UserKey);

			DataTable data = query.Run();
			query.Close();
			return data;
		}


		/// <summary>
		/// Opens the editor for the double-clicked client. Without the edit permission nothing
		/// happens. If an editor for that key is already open, it is brought to the front rather
		/// than opened a second time.
		/// </summary>
		private void lv_Clients_DoubleClick(object sender, EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0) return;
			PKListItem listItem = lv_Clients.SelectedItems[0] as PKListItem;
			if (!mConnMgr.Allows(Permissions.kClient_Edit)) return;

			// EditClient.GetWindow looks up an open editor by client key and returns null when
			// none exists.
			Form window = EditClient.GetWindow(listItem.Key);
			if (window != null)
			{
				window.BringToFront();
				return;
			}

			window = new EditClient(listItem.Key, mConnMgr, mMainForm);
			window.MdiParent = mMainForm;
			window.WindowState = FormWindowState.Maximized;
			window.Show();
		}


		/// <summary>
		/// Flips between assigned and all clients and sets the button image to 6 or 5 to match. The
		/// list is not reloaded here: only mClientsReload is set, and it is set even when the
		/// source matched neither case.
		/// </summary>
		private void b_ClientListSource_Click(object sender, System.EventArgs e)
		{
			switch (mClientSource)
			{
				case EClientSource.eAssignedClients:
					mClientSource = EClientSource.eAllClients;
					b_ClientListSource.ImageIndex = 6;
					break;

				case EClientSource.eAllClients:
					mClientSource = EClientSource.eAssignedClients;
					b_ClientListSource.ImageIndex = 5;
					break;
			}
			mClientsReload = true;
		}


		/// <summary>
		/// Lets the user choose which active members of the current teams are linked to the
		/// selected client. The first query lists the candidates. The second query finds the
		/// existing user links for this client, so their rows start checked. When the dialog closes
		/// with OK, only changed rows are written. For example, a user who was checked and is now
		/// unchecked gets a DELETE, and a user who was unchecked and is now checked gets an INSERT.
		/// </summary>
		private void mi_AssignClientToUser_Click(object sender, System.EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0) return;
			PKListItem	client = lv_Clients.SelectedItems[0] as PKListItem;
			string		sql;

			sql = "SELECT DISTINCT users.PK_Index, FullName "
				+ "FROM sales_teammems INNER JOIN users ON sales_teammems.FK_Users=users.PK_Index "
				+ "WHERE users.Active=@Active AND sales_teammems.FK_SalesTeam IN " + PrimaryKey.BuildList(mSalesTeams, false)
				+ " ORDER BY FullName";
			Query query = new Query(mConnMgr, sql, "sales_teammems", false);
			query.AddInputParameter("@Active", true);
			DataTable data = query.Run();

			sql = "SELECT PK_Index, FK_Users FROM sales_clients WHERE FK_Clients=@FK_Clients AND FK_Users IS NOT NULL";
			// The same Query object is reused for the second statement; Reset swaps in the new SQL
			// before the parameters are added.
			query.Reset(sql);
			query.AddInputParameter("@FK_Clients", client.Key);
			DataTable	usersMatching = query.Run();
			query.Close();

			PKListDialog	dlg = new PKListDialog("User Assignments for " + client.Text, "Select the user(s) that should have access to this client.", true);
			dlg.Checkboxes = true;
			dlg.AddColumn("User");

			List<PKListItem<PrimaryKey>> listItems = new List<PKListItem<PrimaryKey>>(data.Rows.Count);
			foreach (DataRow row in data.Rows)
			{
				PKListItem<PrimaryKey>	item = new PKListItem<PrimaryKey>(row, row["FullName"] as string);

				foreach (DataRow rowMatching in usersMatching.Rows)
				{
					if (item.Key == (long)rowMatching["FK_Users"])
					{
						// Data holds the key of the first matching sales_clients row, and only
						// prechecked items get it. The delete branch below relies on this: an item
						// reaches that branch only when InitialCheck is true, so Data is set.
						item.Data = new PrimaryKey(rowMatching, PrimaryKey.EOwner.eUnknown);
						item.Checked = true;
						item.InitialCheck = true;
						break;
					}
				}

				dlg.AddRow(item);
				listItems.Add(item);
			}

			// Cancel leaves the database untouched; any other result goes on to write the changes.
			if (dlg.ShowDialog(this) == DialogResult.Cancel) return;

			NonQuery	nonquery = new NonQuery(mConnMgr);

			foreach (PKListItem<PrimaryKey> user in listItems)
			{
				// do nothing if the item hasn't changed
				if (user.InitialCheck && user.Checked) continue;
				if (!user.InitialCheck && !user.Checked) continue;

				if (user.Checked)
				{
					sql = "INSERT sales_clients SET FK_Users=@FK_Users, FK_Clients=@FK_Clients";
					nonquery.Reset(sql);
					nonquery.AddInputParameter("@FK_Users", user.Key);
					nonquery.AddInputParameter("@FK_Clients", client.Key);
					nonquery.Run();
				}
				else
				{
					// Deletes the specific link row that was loaded earlier, using the key stored
					// in Data, rather than matching on user and client.
					sql = "DELETE FROM sales_clients WHERE " + PrimaryKey.WhereClause;
					nonquery.Reset(sql);
					user.Data.AddWhereParms(nonquery);
					nonquery.Run();

				}
			}

			nonquery.Close();
		}


		/// <summary>
		/// Works like the user assignment above, but offers only the teams in mSalesTeams and
		/// inserts or deletes links that carry FK_SalesTeam instead of FK_Users.
		/// </summary>
		private void m_AssignClientToTeam_Click(object sender, System.EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0) return;
			PKListItem	client = lv_Clients.SelectedItems[0] as PKListItem;
			string		sql;

			sql = "SELECT DISTINCT PK_Index, TeamName FROM sales_team WHERE PK_Index IN " + PrimaryKey.BuildList(mSalesTeams, false)
				+ " ORDER BY TeamName";
			Query query = new Query(mConnMgr, sql, "sales_team", false);

			DataTable data = query.Run();

			sql = "SELECT PK_Index, FK_SalesTeam FROM sales_clients WHERE FK_Clients=@FK_Clients AND FK_SalesTeam IS NOT NULL";
			query.Reset(sql);
			query.AddInputParameter("@FK_Clients", client.Key);
			DataTable	teamsMatching = query.Run();
			query.Close();

			PKListDialog dlg = new PKListDialog("Team Assignments for " + client.Text, "Select the team(s) that should have access to this client.", true);
			dlg.Checkboxes = true;
			dlg.AddColumn("Team");

			List<PKListItem<PrimaryKey>> listItems = new List<PKListItem<PrimaryKey>>(data.Rows.Count);
			foreach (DataRow row in data.Rows)
			{
				PKListItem<PrimaryKey>	item = new PKListItem<PrimaryKey>(row, row["TeamName"] as string);

				foreach (DataRow rowMatching in teamsMatching.Rows)
				{
					if (item.Key == (long)rowMatching["FK_SalesTeam"])
					{
						item.Data = new PrimaryKey(rowMatching, PrimaryKey.EOwner.eUnknown);
						item.Checked = true;
						item.InitialCheck = true;
						break;
					}
				}

				dlg.AddRow(item);
				listItems.Add(item);
			}

			if (dlg.ShowDialog(this) == DialogResult.Cancel) return;

			NonQuery	nonquery = new NonQuery(mConnMgr);

			foreach (PKListItem<PrimaryKey> team in listItems)
			{
				// do nothing if the item hasn't changed
				if (team.InitialCheck && team.Checked) continue;
				if (!team.InitialCheck && !team.Checked) continue;

				if (team.Checked)
				{
					sql = "INSERT sales_clients SET FK_SalesTeam=@FK_SalesTeam, FK_Clients=@FK_Clients";
					nonquery.Reset(sql);
					nonquery.AddInputParameter("@FK_SalesTeam", team.Key);
					nonquery.AddInputParameter("@FK_Clients", client.Key);
					nonquery.Run();
				}
				else
				{
					sql = "DELETE FROM sales_clients WHERE " + PrimaryKey.WhereClause;
					nonquery.Reset(sql);
					team.Data.AddWhereParms(nonquery);
					nonquery.Run();
				}
			}

			nonquery.Close();
		}


		/// <summary>
		/// The contact list is cleared, and note and fringe sources are reset to the client (image
		/// 7), before the empty-selection check. Deselecting therefore still leaves the toggles
		/// showing the client. With a selection, it loads that client's notes, contacts and client
		/// fringe in that order.
		/// </summary>
		private void lv_Clients_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			lv_Contacts.Items.Clear();
			mClientFringeSource = mClientNoteSource = EClientNoteSource.eClient;
			b_ClientNoteSource.ImageIndex = b_ClientFringeSource.ImageIndex = 7;
			if (lv_Clients.SelectedItems.Count == 0) return;
			PKListItem item = lv_Clients.SelectedItems[0] as PKListItem;

			mClientNotesMgr.LoadData(PrimaryKey.EOwner.eClient, item.Key);

			LoadContacts();
			LoadClientFringe();
		}

		/// <summary>
		/// Saves the current contact fringe before dropping it, so edits are not lost when the
		/// selection changes. SetupFringe is first called with null, which leaves tc_ClientFringe
		/// holding no contact fringe when no contact is selected. Otherwise the fringe is built for
		/// the selected contact from mContactFringeTypes.
		/// </summary>
		private void LoadContactFringe()
		{
			EmpFringe.Save(mConnMgr, mContactFringe);
			mContactFringe = null;
			EmpFringe.SetupFringe(mContactFringe, tc_ClientFringe);

			if (lv_Contacts.SelectedItems.Count == 0) return;

			PKListItem	contactItem = lv_Contacts.SelectedItems[0] as PKListItem;

			mContactFringe = EmpFringe.CreateFringes(mConnMgr, PrimaryKey.EOwner.eContact, contactItem.Key, mContactFringeTypes, true);
			EmpFringe.SetupFringe(mContactFringe, tc_ClientFringe);
		}


		/// <summary>
		/// Lists active contacts that belong to the selected client directly or through one of its
		/// contracts whose status is below 2. The LEFT JOIN keeps contacts that have no contract,
		/// and a null contract name is shown as "". The column order is last name, first name,
		/// title, contract, comments, and the hot list handler depends on it.
		/// </summary>
		private void LoadContacts()
		{
			lv_Contacts.Items.Clear();
			if (lv_Clients.SelectedItems.Count == 0) return;

			PKListItem	client = lv_Clients.SelectedItems[0] as PKListItem;
			string		sql;

			sql = "SELECT contacts.PK_Index, contacts.FName, contacts.LName, contacts.Title, contacts.Comments, contracts.Name AS ContractName "
				+ "FROM contacts LEFT JOIN contracts ON contacts.FK_Contracts=contracts.PK_Index "
				+ "WHERE contacts.Active=@Active AND (contacts.FK_Clients=@FK_Clients OR (contracts.FK_Clients=@FK_Clients AND contracts.Status<@Status)) "
				+ "ORDER BY LName, FName, Title";
			Query query = new Query(mConnMgr, sql, "contacts", false);
			query.AddInputParameter("@FK_Clients", client.Key);
			query.AddInputParameter("@Status", 2);
			query.AddInputParameter("@Active", true);
			DataTable data = query.Run();
			query.Close();

			foreach (DataRow row in data.Rows)
			{
				string[]	sa = { row["LName"] as string, row["FName"] as string, row["Title"] as string, (row.IsNull("ContractName") ? "" : row["ContractName"] as string), row["Comments"] as string };
				PKListItem	item = new PKListItem(row, sa);

				lv_Contacts.Items.Add(item);
			}
		}

		private void lv_Contacts_DoubleClick(object sender, EventArgs e)
		{
			if (lv_Contacts.SelectedItems.Count == 0) return;
			PKListItem	contact = lv_Contacts.SelectedItems[0] as PKListItem;
			EditContact	dlg = new EditContact(mConnMgr, contact.Key, null);

			// The list is reloaded only after OK. Reloading clears the items, so the contact
			// selection is lost.
			if (dlg.ShowDialog(this) == DialogResult.Cancel) return;
			LoadContacts();
		}

		/// <summary>
		/// The sources switch to the contact (image 8) even when the selection just became empty.
		/// In that case no notes or fringe are loaded.
		/// </summary>
		private void lv_Contacts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			mClientFringeSource = mClientNoteSource = EClientNoteSource.eContact;
			b_ClientNoteSource.ImageIndex = b_ClientFringeSource.ImageIndex = 8;
			if (lv_Contacts.SelectedItems.Count == 0) return;

			PKListItem item = lv_Contacts.SelectedItems[0] as PKListItem;

			mClientNotesMgr.LoadData(PrimaryKey.EOwner.eContact, item.Key);
			LoadContactFringe();
		}


		/// <summary>
		/// Toggles the note list between the normal and simple formats, with button images 9 and
		/// 10.
		/// </summary>
		private void b_ClientNoteListFormat_Click(object sender, System.EventArgs e)
		{
			switch (mClientNotesMgr.NoteFormat)
			{
				case NotesManager.ENoteFormat.eNormal:
					mClientNotesMgr.NoteFormat = NotesManager.ENoteFormat.eSimple;
					b_ClientNoteListFormat.ImageIndex = 9;
					break;

				case NotesManager.ENoteFormat.eSimple:
					mClientNotesMgr.NoteFormat = NotesManager.ENoteFormat.eNormal;
					b_ClientNoteListFormat.ImageIndex = 10;
					break;
			}
		}


		/// <summary>
		/// The source and icon change before the selection check. With nothing selected on the new
		/// side, the toggle still flips, but the notes shown are not reloaded.
		/// </summary>
		private void b_ClientNoteSource_Click(object sender, System.EventArgs e)
		{
			switch (mClientNoteSource)
			{
				case EClientNoteSource.eClient:
					mClientNoteSource = EClientNoteSource.eContact;
					b_ClientNoteSource.ImageIndex = 8;

					if (lv_Contacts.SelectedItems.Count == 0) return;
					PKListItem	contact = lv_Contacts.SelectedItems[0] as PKListItem;
					mClientNotesMgr.LoadData(PrimaryKey.EOwner.eContact, contact.Key);
					break;

				case EClientNoteSource.eContact:
					mClientNoteSource = EClientNoteSource.eClient;
					b_ClientNoteSource.ImageIndex = 7;

					if (lv_Clients.SelectedItems.Count == 0) return;
					PKListItem	client = lv_Clients.SelectedItems[0] as PKListItem;
					mClientNotesMgr.LoadData(PrimaryKey.EOwner.eClient, client.Key);
					break;
			}
		}

		/// <summary>
		/// Saves the fringe being left before switching, then loads the fringe for the other side
		/// if something is selected there.
		/// </summary>
		private void b_ClientFringeSource_Click(object sender, System.EventArgs e)
		{
			switch (mClientFringeSource)
			{
				case EClientNoteSource.eClient:
					EmpFringe.Save(mConnMgr, mClientFringe);
					mClientFringeSource = EClientNoteSource.eContact;
					b_ClientFringeSource.ImageIndex = 8;

					if (lv_Contacts.SelectedItems.Count == 0) return;
					PKListItem	contact = lv_Contacts.SelectedItems[0] as PKListItem;
					LoadContactFringe();
					break;

				case EClientNoteSource.eContact:
					EmpFringe.Save(mConnMgr, mContactFringe);
					mClientFringeSource = EClientNoteSource.eClient;
					b_ClientFringeSource.ImageIndex = 7;

					if (lv_Clients.SelectedItems.Count == 0) return;
					PKListItem	client = lv_Clients.SelectedItems[0] as PKListItem;
					LoadClientFringe();
					break;
			}
		}

		/// <summary>
		/// Combo indexes 0, 1 and 2 map to low, normal and high priority; any other index,
		/// including -1, keeps normal. A selected contact takes precedence over the client. If
		/// neither is selected, no note is created and the text stays in the box.
		/// </summary>
		private void b_AddContactReport_Click(object sender, System.EventArgs e)
		{
			PrimaryKey		key = null;
			Notes.EPriority	priority = Notes.EPriority.eNormal;

			switch (cb_ContactReportPri.SelectedIndex)
			{
				case 0:
					priority = Notes.EPriority.eLow;
					break;
				case 1:
					priority = Notes.EPriority.eNormal;
					break;
				case 2:
					priority = Notes.EPriority.eHigh;
					break;
			}

			if (lv_Contacts.SelectedItems.Count != 0)
			{
				PKListItem contact = lv_Contacts.SelectedItems[0] as PKListItem;

				key = Notes.CreateNote(mConnMgr, t_ClientNotes.Text, priority, Notes.EFlags.eContact, null, PrimaryKey.EOwner.eContact, contact.Key);
			}
			else if (lv_Clients.SelectedItems.Count != 0)
			{
				PKListItem client = lv_Clients.SelectedItems[0] as PKListItem;

				key = Notes.CreateNote(mConnMgr, t_ClientNotes.Text, priority, Notes.EFlags.eContact, null, PrimaryKey.EOwner.eClient, client.Key);
			}
			if (key == null) return;

			mClientNotesMgr.NoteAdded(key);
			t_ClientNotes.Clear();
		}


		private void mi_AddContactToHotList_Click(object sender, System.EventArgs e)
		{
			if (lv_Contacts.SelectedItems.Count == 0) return;
			PKListItem	item = lv_Contacts.SelectedItems[0] as PKListItem;
			// Builds "first last" from subitems 1 and 0, because LoadContacts puts the last name
			// first.
			DoNewHotListItem(item.SubItems[1].Text + " " + item.SubItems[0].Text, PrimaryKey.EOwner.eContact, item.Key);
		}

		private void mi_ClientAddToHotList_Click(object sender, System.EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0) return;
			PKListItem	item = lv_Clients.SelectedItems[0] as PKListItem;
			DoNewHotListItem(item.Text, PrimaryKey.EOwner.eClient, item.Key);
		}


		/// <summary>
		/// Turns date and date-time fringe items into date entries, marked built-in and storable,
		/// with a time flag added for date-time items. ObjectTag links each entry back to its
		/// fringe item so edits can be written back. Recursion goes into Elements only for date
		/// items and stops on a null list.
		/// </summary>
		private void AddFringeDates(List<EmpFringe> fringe, List<DatesSupport.IDateInfo> dates)
		{
			if (fringe == null) return;

			foreach (EmpFringe item in fringe)
			{
				if (item.Type == EmpFringe.EFringeTypes.eDate || item.Type == EmpFringe.EFringeTypes.eDateTime)
				{
					DatesSupport.EFlags	flags = DatesSupport.EFlags.eBuiltIn | DatesSupport.EFlags.eStorable;
					if (item.Type == EmpFringe.EFringeTypes.eDateTime) flags |= DatesSupport.EFlags.eHasTime;

					DatesSupport.CDateInfo date = new DatesSupport.CDateInfo(item.Name, item.HasValue ? item.Value_DateTime : null, item.HelpText, flags, null);
					date.ObjectTag = item;
					dates.Add(date);

					AddFringeDates(item.Elements, dates);
				}
			}
		}

		/// <summary>
		/// Picks the client or the contact by mClientNoteSource, not by mClientFringeSource. If the
		/// matching list has no selection, it returns before opening the dialog.
		/// </summary>
		private void b_ClientDates_Click(object sender, System.EventArgs e)
		{
			PKListItem item = null;
			PrimaryKey.EOwner	owner = PrimaryKey.EOwner.eUnknown;
			string	title = "Dates";
			string	prompt = "";
			List<EmpFringe> fringe = null;

			switch (mClientNoteSource)
			{
				case EClientNoteSource.eClient:
					if (lv_Clients.SelectedItems.Count == 0) return;
					item = lv_Clients.SelectedItems[0] as PKListItem;
					owner = PrimaryKey.EOwner.eClient;
					title = "Client Dates - " + item.Text;
					prompt = "You can add or modify the dates for this client.";
					fringe = mClientFringe;
					break;

				case EClientNoteSource.eContact:
					if (lv_Contacts.SelectedItems.Count == 0) return;
					item = lv_Contacts.SelectedItems[0] as PKListItem;
					owner = PrimaryKey.EOwner.eContact;
					title = "Contact Dates";
					prompt = "You can add or modify the dates for this contact.";
					fringe = mContactFringe;
					break;
			}

			if (item == null) return;

			List<DatesSupport.IDateInfo> dates = null;

			// When no fringe is loaded, dates stays null and the dialog receives null.
			if (fringe != null)
			{
				dates = new List<DatesSupport.IDateInfo>();
				AddFringeDates(fringe, dates);
			}

			ContractDates cdates = new ContractDates(mConnMgr, owner, item.Key, dates, title, prompt);

			if (cdates.ShowDialog(this) == DialogResult.Cancel) return;

			// After OK, each edited date is copied back to its fringe item. A cleared date resets
			// HasValue only if a value was set. A new or changed date is assigned, while an equal
			// existing value is skipped. UpdateFringe then refreshes the tab control for each
			// changed item.
			if (dates != null)
			{
				foreach (DatesSupport.IDateInfo date in dates)
				{
					if (date is DatesSupport.CDateInfo)
					{
						DatesSupport.CDateInfo cd = (DatesSupport.CDateInfo)date;
						EmpFringe fringeItem = cd.ObjectTag as EmpFringe;

						if (fringeItem != null)
						{
							if (cd.CurrentDate == null)
							{
								if (fringeItem.HasValue)
								{
								    fringeItem.HasValue = false;
									EmpFringe.UpdateFringe(fringeItem, tc_ClientFringe);
								}
							}
							else
							{
								if (fringeItem.HasValue && fringeItem.Value_DateTime == cd.CurrentDate.Value) continue;

								fringeItem.Value_DateTime = cd.CurrentDate.Value;
								EmpFringe.UpdateFringe(fringeItem, tc_ClientFringe);
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Lists the members of the current teams with their team names. Both lists are cleared
		/// first, and the method stops if there are no teams. The query returns one row per team
		/// membership.
		/// </summary>
		private void LoadUsers()
		{
			lv_Users.Items.Clear();
			lv_ContactReports.Items.Clear();
			if (mSalesTeams == null || mSalesTeams.Count == 0) return;

			// First, load the users
			string userQuerySql = "SELECT users.PK_Index, users.FullName, sales_team.TeamName " +
						 "FROM users INNER JOIN sales_teammems ON sales_teammems.FK_Users=users.PK_Index " +
						 "INNER JOIN sales_team ON sales_teammems.FK_SalesTeam=sales_team.PK_Index " +
						 "WHERE sales_team.PK_Index IN " + PrimaryKey.BuildList(mSalesTeams, false) +
						 " ORDER BY TeamName DESC, FullName";

			Query userQuery = new (mConnMgr, userQuerySql, "users", false);
			DataTable userData = userQuery.Run();
			userQuery.Close();

			// Process users and merge the team names of users with multiple teams
			foreach (DataRow row in userData.Rows)
			{
				bool found = false;
				long userKey = (long)row["PK_Index"];

				// Check if this user is already added (case when user has multiple teams)
				foreach (PKListItem item in lv_Users.Items)
				{
					if (item.Key == userKey)
					{
						string[] sa = { row["FullName"] as string, $"{(row["TeamName"] as string)}, {item.SubItems[1].Text}" };
						item.SetItems(sa);
						found = true;
						break;
					}
				}

				// If user not found, add to the list
				if (!found)
				{
					string[] sa = { row["FullName"] as string, row["TeamName"] as string };
					PKListItem item = new (row, sa);
					lv_Users.Items.Add(item);
				}
			}
		}

		private void lv_Users_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadContactReports();
		}


		/// <summary>
		/// Converts RTF to plain text using mConverter's Rtf and Text properties. Null or empty
		/// input, and any exception while parsing, give "". Off the UI thread it uses the blocking
		/// Invoke, not BeginInvoke, because the caller needs the result.
		/// </summary>
		private string ConvertNote(string inRTF)
		{
			if (String.IsNullOrEmpty(inRTF)) return "";

			if (mConverter.InvokeRequired)
			{
				ConvertNoteDelegate	crossThreadDelegate = new ConvertNoteDelegate(ConvertNote);
				Object[]			args;

				args = new Object[] { inRTF };
				return mConverter.Invoke(crossThreadDelegate, args).ToString();
			}

			try
			{
				mConverter.Rtf = inRTF;
				return mConverter.Text;
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Shows notes written by the selected user that have flag bit 4 set. The range runs from
		/// midnight one month before today up to and including midnight tomorrow, newest first.
		/// OwnerKey is joined to both clients and contacts, and the Owner value decides which join
		/// supplies the name.
		/// </summary>
		private void LoadContactReports()
		{
			lv_ContactReports.Items.Clear();
			if (lv_Users.SelectedItems.Count == 0) return;

			PKListItem userTeam = lv_Users.SelectedItems[0] as PKListItem;
			string	sql;

			sql = "SELECT notes.PK_Index, notes.Note, notes.Priority, notes.DateAdded, notes.Owner, notes.OwnerKey," +
				  "clients.Name, ContactClient.Name AS CCName, contacts.FName, contacts.LName, contacts.Title "+
				  "FROM notes LEFT JOIN clients ON notes.OwnerKey=clients.PK_Index " +
				  "LEFT JOIN contacts ON notes.OwnerKey=contacts.PK_Index " +
				  "LEFT JOIN clients AS ContactClient ON contacts.FK_Clients=ContactClient.PK_Index "+
				  "WHERE DateAdded>=@MinDate AND DateAdded<=@MaxDate AND FK_Users=@FK_Users AND (Flags & @Flags)<>0 " +
				  "ORDER BY DateAdded DESC";

			Query query = new Query(mConnMgr, sql, "notes", false);

			query.AddInputParameter("@MinDate", DateTime.Today.AddMonths(-1));
			query.AddInputParameter("@MaxDate", DateTime.Today.AddDays(1));
			query.AddInputParameter("@FK_Users", userTeam.Key);
			query.AddInputParameter("@Flags", 4);
			DataTable data = query.Run();
			query.Close();

			foreach (DataRow row in data.Rows)
			{
				int					owner = (int)row["Owner"];
				string				sourceName = "";
				// Owner 2 shows the client name. Owner 58 shows the contact's client name, then
				// the contact's first and last name, or the title when there is no last name, or
				// the client name alone.
				if (owner == 2 && !row.IsNull("Name"))
				{
					sourceName = row["Name"] as string;
				}
				if (owner == 58 && !row.IsNull("CCName"))
				{
					if (!row.IsNull("LName"))
					{
						sourceName = String.Format("{0} ({1} {2})", row["CCName"], row["FName"], row["LName"]);
					}
					else if (!row.IsNull("Title"))
					{
						sourceName = String.Format("{0} ({1})", row["CCName"], row["Title"]);
					}
					else
					{
						sourceName = String.Format("{0}", row["CCName"]);
					}
				}

				string				note = ConvertNote(row["Note"] as string);
				Notes.EPriority		priority = (Notes.EPriority)(byte)row["Priority"];

				// Low, normal and high map to icons 6, 5 and 4. Any other priority keeps icon 0.
				// The first column stays empty and shows only the icon.
				int	iconIndex = 0;
				switch (priority)
				{
					case Notes.EPriority.eLow:
						iconIndex = 6;
						break;
					case Notes.EPriority.eNormal:
						iconIndex = 5;
						break;
					case Notes.EPriority.eHigh:
						iconIndex = 4;
						break;
				}

				string[] sa = {
								 "",
								 ((DateTime)row["DateAdded"]).ToShortDateString(),
								 sourceName,
								 note
							  };
				PKListItem item = new PKListItem(row, sa);
				item.ImageIndex = iconIndex;
				lv_ContactReports.Items.Add(item);
			}
		}


		private void lv_ContactReports_DoubleClick(object sender, EventArgs e)
		{
			if (lv_ContactReports.SelectedItems.Count == 0) return;
			PKListItem	row = lv_ContactReports.SelectedItems[0] as PKListItem;
			// Subitems 2 and 3 are the source name and the plain-text note set by
			// LoadContactReports.
			string		message = String.Format("Client: {0}\r\n\r\n{1}", row.SubItems[2].Text, row.SubItems[3].Text);

			MessageBox.Show(this, message, "Contact Report");
		}


		/// <summary>
		/// Resets the search panel and creates new criteria and set lists, plus a semaphore with
		/// one slot. It starts the aggregator thread running SearchAggregator, then adds one empty
		/// criteria row. The lists must exist before AddSearchCriteria runs, because it locks
		/// mSearchCriteria.
		/// </summary>
		private void SetupSearch()
		{
			lv_SearchResults.Items.Clear();
			p_SearchCriteria.Controls.Clear();
			cb_SearchOp.SelectedIndex = 0;

			mSearchCriteria = new System.Collections.Generic.List<SearchCriteria>();
			mCompleteSearchSets = new System.Collections.Generic.List<SearchSet>();
			mSearchResultsSem = new Semaphore(1, 1);

			mSearchAggregator = new VALMEMEXThread(new ThreadStart(SearchAggregator), "Search Aggregator", mConnMgr);
			mSearchAggregator.Start();

			AddSearchCriteria(null);
		}

		/// <summary>
		/// Returns the client or contact fringe type list; any other system gives null.
		/// </summary>
		public System.Collections.Generic.List<EmpFringe> GetFringe(EmpFringe.EFringeSystem inSystem)
		{
			if (inSystem == EmpFringe.EFringeSystem.eClient)
			{
				return mClientFringeTypes;
			}
			if (inSystem == EmpFringe.EFringeSystem.eContact)
			{
				return mContactFringeTypes;
			}
			return null;
		}

		/// <summary>
		/// The list is locked on itself before adding. The new control is placed after
		/// inPreviousCriteria, and SetupSearch passes null for the first row.
		/// </summary>
		public void AddSearchCriteria(SearchCriteria inPreviousCriteria)
		{
			SearchCriteria	criteria = new SearchCriteria(mConnMgr, this);

			lock (mSearchCriteria)
			{
				mSearchCriteria.Add(criteria);
			}
			PanelHelper.InsertNewControlAfter(criteria, p_SearchCriteria, inPreviousCriteria, true, false);
		}

		/// <summary>
		/// Removes the criteria's completed set, the criteria itself and its control, then calls
		/// Reaggregate and reorders the panel. The break right after Remove is required, because
		/// continuing the foreach over a changed list would throw.
		/// </summary>
		public void DeleteSearchCriteria(SearchCriteria inSearchCriteria)
		{
			lock (mCompleteSearchSets)
			{
				foreach (SearchSet set in mCompleteSearchSets)
				{
					if (set.Criteria == inSearchCriteria)
					{
						mCompleteSearchSets.Remove(set);
						break;
					}
				}
			}

			lock (mSearchCriteria)
			{
				mSearchCriteria.Remove(inSearchCriteria);
			}
			Reaggregate();
			p_SearchCriteria.Controls.Remove(inSearchCriteria);
			PanelHelper.ReorderControls(p_SearchCriteria);
		}

		/// <summary>
		/// Counts every control in p_SearchCriteria, not the entries in mSearchCriteria.
		/// </summary>
		public int SearchCriteriaCount
		{
			get
			{
				return p_SearchCriteria.Controls.Count;
			}
		}
	}
}
