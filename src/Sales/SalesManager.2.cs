/*
 * Keeps the sales form's hot list, proposal list and client list in step with the database, and
 * handles the buttons and menu items that act on the selected row. Polling loops call
 * LoadProposals and LoadClients, which fetch only rows modified after a remembered timestamp and
 * merge them into the cached lists mProposalInfo and mClients. List view changes go through
 * UpdateProposal, LoadClients(DataTable) and ClearClientList, which re-post themselves with
 * BeginInvoke when called off the UI thread. A proposal shows in lv_Proposals and, when the
 * current user owns it, also in lv_HLProposals, with colors set from its status and dates. Closing
 * the form saves fringe data and cancels every worker thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System.Net.NetworkInformation;
using static HQ.Client;

namespace HQ.Sales
{
	public partial class SalesManager : Form
	{
		/// <summary>
		/// Renames the selected hot list item from a Yes/No prompt prefilled with its current
		/// title, then updates the cached title and the sales_hotlist row matched by the item's
		/// key.
		/// </summary>
		private void mi_EditHotListItem_Click(object sender, EventArgs e)
		{
			if (lv_HotList.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<HotListItem> pkli = (PKListItem<HotListItem>)lv_HotList.SelectedItems[0];

			GetString gs = new HQ.GetString(GetString.EButtonStyle.eYesNo, SalesLocalization.s_EditHLItemTitle, SalesLocalization.s_EditHLItem, pkli.Data.Title);
			if (gs.ShowDialog(this) == DialogResult.No)
			{
				return;
			}
			// An empty answer is treated like No, so a title can never be cleared to an empty
			// string.
			if (gs.String.Length == 0)
			{
				return;
			}
			pkli.Data.Title = gs.String;

			// PrimaryKey.WhereClause supplies the key condition and AddWhereParms binds its
			// parameters, so the SQL text and the bound key must both come from PrimaryKey.
			string sql = "UPDATE sales_hotlist SET Title=@Title WHERE " + PrimaryKey.WhereClause;
			NonQuery query = new NonQuery(mConnMgr, sql);
			pkli.Data.HotListItemKey.AddWhereParms(query);
			query.AddInputParameter("@Title", gs.String);
			query.Run();
			query.Close();
		}

		/// <summary>
		/// Deleting is a soft delete: the row stays in sales_hotlist with Active set to false. The
		/// item leaves the list view only after the update has run.
		/// </summary>
		private void mi_DelHotListItem_Click(object sender, EventArgs e)
		{
			if (lv_HotList.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<HotListItem> pkli = (PKListItem<HotListItem>)lv_HotList.SelectedItems[0];
			if (MessageBox.Show(this, SalesLocalization.s_DelHLItemConf, SalesLocalization.s_DelHLItemTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
			string sql = "UPDATE sales_hotlist SET Active=@Active WHERE " + PrimaryKey.WhereClause;
			NonQuery query = new NonQuery(mConnMgr, sql);
			pkli.Data.HotListItemKey.AddWhereParms(query);
			query.AddInputParameter("@Active", false);
			query.Run();
			query.Close();
			lv_HotList.Items.Remove(pkli);

		}

		/// <summary>
		/// Polls for changed proposals every 5 seconds until mPropThread is cancelled. The cancel
		/// flag is checked only between passes, so a pass already running finishes first.
		/// </summary>
		private void RunLoadProposals()
		{
			while (!mPropThread.Cancel)
			{
				LoadProposals();
				mPropThread.Wait(5000);
			}
		}

		/// <summary>
		/// Fetches proposals changed since mPropLastMod and merges them into mProposalInfo. It
		/// returns without querying while mSalesTeamMembers is null, because the SQL limits
		/// SalesRep to that list.
		/// </summary>
		private void LoadProposals()
		{
			if (mSalesTeamMembers == null)
			{
				return;
			}
			if (mProposalInfo == null)
			{
				mProposalInfo = new List<ProposalInfo>();
			}

			// Keeps proposals whose status is at or below submitted, plus expired ones whose
			// Expiration falls within the last 14 days. For example, if today is the 20th, @MaxExp
			// is the 6th, so a proposal that expired on the 10th is kept and one that expired on
			// the 5th is not. LastNote is the proposal's note with the highest PK_Index.
			string sql = "SELECT proposals.PK_Index, proposals.PK_Modified, Title, proposals.Status, StartDate, EndDate, proposals.FK_Proposals, proposals.DueDate, proposals.Expiration, SalesRep, users.FullName," +
				"clients.PK_Index AS ClientKey, clients.Name AS ClientName," +
				"(SELECT Note FROM notes WHERE Owner=@Owner AND OwnerKey=proposals.PK_Index ORDER BY PK_Index DESC LIMIT 1) AS LastNote " +
				"FROM proposals " +
				"INNER JOIN users ON proposals.SalesRep=users.PK_Index " +
				"INNER JOIN clients ON proposals.FK_Clients=clients.PK_Index " +
				"WHERE (proposals.Status<=@Status OR (proposals.Status=@Expired AND proposals.Expiration>@MaxExp)) " +
				"  AND proposals.SalesRep IN " + PrimaryKey.BuildList(mSalesTeamMembers, false) +
				"  AND proposals.PK_Modified>@LastMod ORDER BY proposals.Title";
			Query query = new Query(mConnMgr, sql, "proposals", false);
			query.AddInputParameter("@Status", Proposal.EStatus.eSubmitted);
			query.AddInputParameter("@Expired", Proposal.EStatus.eExpired);
			query.AddInputParameter("@MaxExp", DateTime.Today.AddDays(-14));
			query.AddInputParameter("@Owner", PrimaryKey.EOwner.eProposal);
			// Only rows with PK_Modified strictly after this high-water mark come back, which
			// makes each poll incremental.
			query.AddInputParameter("@LastMod", mPropLastMod);
			DataTable dt = query.Run();
			query.Close();
			if (dt.Rows.Count == 0)
			{
				return;
			}
			foreach (DataRow dr in dt.Rows)
			{
				// The mark moves up to the newest PK_Modified seen, so the next poll skips these
				// rows unless they change again.
				DateTime pkmod = (DateTime)dr["PK_Modified"];
				if (mPropLastMod < pkmod)
				{
					mPropLastMod = pkmod;
				}
				string lastnote = ConvertNote(dr["LastNote"] as string);
				ProposalInfo pi = null;
				// Finds the cached proposal by key. An unknown key creates a new cache entry and
				// list row; a known key is updated in place and its row refreshed.
				foreach (ProposalInfo temp in mProposalInfo)
				{
					if (temp.ProposalKey == (long)dr["PK_Index"])
					{
						pi = temp;
						break;
					}
				}
				if (pi == null)
				{
					pi = new ProposalInfo(dr, lastnote);
					mProposalInfo.Add(pi);
					UpdateProposal(pi, true, false);
				}
				else
				{
					pi.Update(dr, lastnote);
					UpdateProposal(pi, false, false);
				}
			}
		}

		/// <summary>
		/// Colors a proposal row. A proposal with a MasterKey gets dark blue text. A status below
		/// accepted sets the background by how near DueDate is: more than 14 days away is light
		/// pink, more than 7 is pink, more than 1 is salmon, and anything else, including past due,
		/// is orange red. For example, a proposal due in 10 days is pink.
		/// </summary>
		void Update(ProposalInfo pi, PKListItem lvi)
		{
			if (pi.MasterKey != null)
			{
				lvi.ForeColor = Color.DarkBlue;
			}
			if ((int)pi.Status < (int)Proposal.EStatus.eAccepted)
			{
				if (pi.DueDate > DateTime.Today.AddDays(14))
				{
					lvi.BackColor = Color.LightPink;
				}
				else if (pi.DueDate > DateTime.Today.AddDays(7))
				{
					lvi.BackColor = Color.Pink;
				}
				else if (pi.DueDate > DateTime.Today.AddDays(1))
				{
					lvi.BackColor = Color.Salmon;
				}
				else
				{
					lvi.BackColor = Color.OrangeRed;
				}
			}
			else if (pi.Status == Proposal.EStatus.eSubmitted)
			{
				// For a submitted proposal that reaches this branch, the text color follows
				// Expiration with the same 14, 7 and 1 day steps. When expiry is more than 14 days
				// away the color is left as it is.
				if (pi.ExpDate > DateTime.Today.AddDays(14))
				{
					;
				}
				else if (pi.ExpDate > DateTime.Today.AddDays(7))
				{
					lvi.ForeColor = Color.Orange;
				}
				else if (pi.ExpDate > DateTime.Today.AddDays(1))
				{
					lvi.ForeColor = Color.DarkOrange;
				}
				else
				{
					lvi.ForeColor = Color.OrangeRed;
				}
			}
		}


		/// <summary>
		/// Adds, refreshes or removes a proposal's rows. Called off the UI thread, it re-posts
		/// itself with the same arguments through BeginInvoke and returns at once, so the rest
		/// always runs on the UI thread, later. inRemoveItem is read only when inNewItem is false.
		/// </summary>
		void UpdateProposal(ProposalInfo pi, bool inNewItem, bool inRemoveItem)
		{
			if (lv_Proposals.InvokeRequired)
			{
				UpdateProposalDelegate upd = new UpdateProposalDelegate(UpdateProposal);
				object[] args = new object[] { pi, inNewItem, inRemoveItem };
				lv_Proposals.BeginInvoke(upd, args);
				return;
			}

			string duedatestr = "";

			// Before acceptance the date column shows the due date; from acceptance on it shows
			// the expiration date.
			duedatestr = ((int)pi.Status < (int)Proposal.EStatus.eAccepted) ? pi.DueDate.ToShortDateString() : pi.ExpDate.ToShortDateString();

			// Column order is a blank first column, then client, title, status text, date, last
			// note and owner name.
			string[] items = { "", pi.ClientName, pi.Title, Proposal.Status(pi.Status), duedatestr, pi.LastNote == null ? "" : pi.LastNote, pi.OwnerName };

			if (inNewItem)
			{
				PKListItem<ProposalInfo> lvi = new PKListItem<ProposalInfo>(pi.ProposalKey, items);
				lvi.Data = pi;
				// Image 0 marks a proposal without a master, image 1 one with a master.
				lvi.ImageIndex = (pi.MasterKey == null) ? 0 : 1;
				Update(pi, lvi);
				lv_Proposals.Items.Add(lvi);
			}
			else
			{
				// Each item is cast to PKListItem<ProposalInfo>, so lv_Proposals must hold only
				// that item type.
				foreach (PKListItem<ProposalInfo> lvi in lv_Proposals.Items)
				{
					if (lvi.Data.ProposalKey == pi.ProposalKey)
					{
						if (inRemoveItem)
						{
							lv_Proposals.Items.Remove(lvi);
							// Removal also drops the proposal from the cache, so a later poll that
							// returns it again will add it as new.
							mProposalInfo.Remove(pi);
						}
						else
						{
							lvi.SetItems(items);
							Update(pi, lvi);
						}
						break;
					}
				}
			}

			// Proposals owned by the logged-in user are mirrored into the hot list under the same
			// key. The mirrored rows have no owner column, and a null LastNote is passed as is
			// rather than as an empty string.
			if (pi.OwnerKey == mConnMgr.UserKey)
			{
				string[] hlitems = { "", pi.ClientName, pi.Title, Proposal.Status(pi.Status), duedatestr, pi.LastNote };
				if (inNewItem)
				{
					PKListItem<ProposalInfo> lvi = new PKListItem<ProposalInfo>(pi.ProposalKey, hlitems);
					lvi.Data = pi;
					lvi.ImageIndex = (pi.MasterKey == null) ? 0 : 1;
					Update(pi, lvi);
					lv_HLProposals.Items.Add(lvi);
				}
				else
				{
					foreach (PKListItem<ProposalInfo> lvi in lv_HLProposals.Items)
					{
						if (lvi.Data.ProposalKey == pi.ProposalKey)
						{
							if (inRemoveItem)
							{
								lv_HLProposals.Items.Remove(lvi);
								mProposalInfo.Remove(pi);
							}
							else
							{
								lvi.SetItems(hlitems);
								Update(pi, lvi);
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Selecting a hot list proposal loads its notes into mHLProposalNotesMgr; clearing the
		/// selection clears the notes.
		/// </summary>
		private void lv_HLProposals_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lv_HLProposals.SelectedItems.Count == 0)
			{
				mHLProposalNotesMgr.ClearData();
				return;
			}
			PKListItem pkli = (PKListItem)lv_HLProposals.SelectedItems[0];
			mHLProposalNotesMgr.LoadData(PrimaryKey.EOwner.eProposal, pkli.Key);
		}

		private void b_PropNotePad_Click(object sender, EventArgs e)
		{
			if (lv_HLProposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem pkli = (PKListItem)lv_HLProposals.SelectedItems[0];
			// Opens the notepad for the selected proposal's notes with full control.
			NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eProposal, pkli.Key, Notes.EPerms.eFullControl, true);
		}

		private void mi_HLPropEdit_Click(object sender, EventArgs e)
		{
			DoEditHLProposal();
		}

		/// <summary>
		/// Opens the selected hot list proposal for editing when the user has edit permission. If
		/// EditProposal.GetWindow finds a window already open for that key, it is brought to the
		/// front instead of opening a second one.
		/// </summary>
		void DoEditHLProposal()
		{
			if (lv_HLProposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<ProposalInfo> pkli = (PKListItem<ProposalInfo>)lv_HLProposals.SelectedItems[0];
			if (!mConnMgr.Allows(Permissions.kProposal_Edit))
			{
				return;
			}
			Form win = EditProposal.GetWindow(pkli.Data.ProposalKey);
			if (win != null)
			{
				win.BringToFront();
				return;
			}
			win = new EditProposal(mConnMgr, pkli.Data.ProposalKey);
			win.MdiParent = mMainForm;
			win.WindowState = FormWindowState.Maximized;
			win.Show();
		}

		/// <summary>
		/// Uses the same reuse-or-open pattern as DoEditHLProposal, applied to the proposal's
		/// client and gated on the client edit permission.
		/// </summary>
		private void mi_HLPropEditClient_Click(object sender, EventArgs e)
		{
			if (lv_HLProposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<ProposalInfo> pkli = (PKListItem<ProposalInfo>)lv_HLProposals.SelectedItems[0];
			if (!mConnMgr.Allows(Permissions.kClient_Edit))
			{
				return;
			}
			Form win = EditClient.GetWindow(pkli.Data.ClientKey);
			if (win != null)
			{
				win.BringToFront();
				return;
			}
			win = new EditClient(pkli.Data.ClientKey, mConnMgr, mMainForm);
			win.MdiParent = mMainForm;
			win.WindowState = FormWindowState.Maximized;
			win.Show();
		}

		private void mi_HLPropNotePad_Click(object sender, EventArgs e)
		{
			if (lv_HLProposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem pkli = (PKListItem)lv_HLProposals.SelectedItems[0];
			NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eProposal, pkli.Key, Notes.EPerms.eFullControl, true);
		}

		private void lv_HLProposals_DoubleClick(object sender, EventArgs e)
		{
			DoEditHLProposal();
		}

		private void MainForm_TerminationNotification()
		{
			HandleFormClose();
		}

		/// <summary>
		/// Both fringe sets are saved before the worker threads are cancelled.
		/// </summary>
		private void SalesManager_FormClosing(object sender, FormClosingEventArgs e)
		{
			EmpFringe.Save(mConnMgr, mClientFringe);
			EmpFringe.Save(mConnMgr, mContactFringe);
			HandleFormClose();
		}

		/// <summary>
		/// Cancels the hot list, task, clients, search aggregator and proposal threads, then each
		/// search criteria control's own thread. The foreach cast requires every control in
		/// p_SearchCriteria to be a SearchCriteria.
		/// </summary>
		void HandleFormClose()
		{
            VALMEMEXThread.SafeThreadCancel(mHLThread, mTaskThread, mClientsThread, mSearchAggregator, mPropThread);
			foreach (SearchCriteria sc in p_SearchCriteria.Controls)
			{
				VALMEMEXThread.SafeThreadCancel(sc.SearchThread);
			}
		}

		/// <summary>
		/// Needs the client create permission, then opens a new, non-modal MDI child for a record
		/// classified as a client.
		/// </summary>
		private void b_NewClient_Click(object sender, EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kClient_Create))
			{
				return;
			}
			EditClient client = new EditClient(mConnMgr, mMainForm, Client.EClassification.eClient);
			client.MdiParent = mMainForm;
			client.Show();
		}

		private void b_NewContact_Click(object sender, EventArgs e)
		{
			// GetCurrentClient depends on the active tab, so a selection on another tab does not
			// count.
			PrimaryKey pk = GetCurrentClient();
			if (pk == null)
			{
				MessageBox.Show(this, SalesLocalization.s_NoClientSel, SalesLocalization.s_NoClientSelTitle);
				return;
			}
			EditContact ec = new EditContact(mConnMgr, PrimaryKey.EOwner.eClient, pk);
			ec.ShowDialog(this);
		}

		private void b_NewProposal_Click(object sender, EventArgs e)
		{
			PrimaryKey pk = GetCurrentClient();
			if (pk == null)
			{
				MessageBox.Show(this, SalesLocalization.s_NoClientSel, SalesLocalization.s_NoClientSelTitle);
				return;
			}

			// Reads the client's Type and division to set up the NewProposal dialog. If the client
			// row is missing, the method returns without a message.
			string sql = "SELECT Type,FK_Divisions FROM clients WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, sql, "clients", false);
			pk.AddWhereParms(query);
			DataTable dt = query.Run();
			query.Close();
			if (dt.Rows.Count == 0)
			{
				return;
			}

			DataRow dr = dt.Rows[0];
			NewProposal np = new NewProposal(mConnMgr, (Client.EType)(int)dr["Type"], new PrimaryKey(dr, "Fk_Divisions"));
			if (np.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// The proposal editor opens on the client key with the type chosen in the dialog.
			EditProposal ep = new EditProposal(mConnMgr, pk, np.ProposalType);
			ep.MdiParent = mMainForm;
			ep.Show();
		}

		private void b_Dial_Click(object sender, EventArgs e)
		{
			MessageBox.Show("Coming Soon");
		}


		private void b_Documents_Click(object sender, EventArgs e)
		{
			PrimaryKey pk = GetCurrentClient();
			if (pk == null)
			{
				return;
			}
			// The documents window opens non-modal, owned by this form.
			Documents d = new Documents(mConnMgr, PrimaryKey.EOwner.eClient, pk);
			d.Show(this);
		}

		/// <summary>
		/// After the fringe definitions are edited, the types are reloaded first, because the
		/// client and contact fringe values are built from those types.
		/// </summary>
		private void b_EditFringe_Click(object sender, EventArgs e)
		{
			DefineFringe df = new DefineFringe(mConnMgr, null, EmpFringe.EFringeSystem.eClient | EmpFringe.EFringeSystem.eContact);
			if (df.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			LoadClientFringeTypes();
			LoadClientFringe();
			LoadContactFringe();
		}

		/// <summary>
		/// Returns the client of the selected item on the active tab. Hot list, proposal and search
		/// rows carry the client key in their data, while a client row's own key is the client. It
		/// returns null when nothing is selected or another tab is active.
		/// </summary>
		PrimaryKey GetCurrentClient()
		{
            if (tabControl1.SelectedTab == tab_HotList)
            {
                if (lv_HLProposals.SelectedItems.Count > 0)
                {
                    return ((PKListItem<ProposalInfo>)lv_HLProposals.SelectedItems[0]).Data.ClientKey;
                }
            }
            else if (tabControl1.SelectedTab == tab_Proposals)
            {
                if (lv_Proposals.SelectedItems.Count > 0)
                {
                    return ((PKListItem<ProposalInfo>)lv_Proposals.SelectedItems[0]).Data.ClientKey;
                }
            }
            else if (tabControl1.SelectedTab == tab_Clients)
            {
                if (lv_Clients.SelectedItems.Count > 0)
                {
                    return ((PKListItem)lv_Clients.SelectedItems[0]).Key;
                }
            }
            else if (tabControl1.SelectedTab == tab_Search)
            {
                if (lv_SearchResults.SelectedItems.Count > 0)
                {
                    return ((PKListItem<SearchResult>)lv_SearchResults.SelectedItems[0]).Data.ClientKey;
                }
            }
			else
			{
				return null;
			}
            return null;
		}

		private void lv_Proposals_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowProposalDetail();
		}

		/// <summary>
		/// Clears every detail label first, so nothing stale remains on an empty selection or a
		/// missing row. It then reads the proposal row from the database rather than from the
		/// cache.
		/// </summary>
		void ShowProposalDetail()
		{
			l_PropDueDate.Text = "";
			l_PropEndDate.Text = "";
			l_PropExp.Text = "";
			l_PropSol.Text = "";
			l_PropStartDate.Text = "";
			l_PropStatus.Text = "";
			l_PropTitle.Text = "";

			if (lv_Proposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem pkli = (PKListItem)lv_Proposals.SelectedItems[0];

			string sql = "SELECT Status, Title, Solicitation, StartDate, EndDate, DueDate, Expiration FROM proposals WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, sql, "proposals", false);
			pkli.Key.AddWhereParms(query);
			DataTable dt = query.Run();
			query.Close();

			if (dt.Rows.Count == 0)
			{
				return;
			}

			DataRow dr = dt.Rows[0];
			l_PropDueDate.Text = dr.IsNull("DueDate") ? "" : ((DateTime)dr["DueDate"]).ToShortDateString();
			l_PropEndDate.Text = dr.IsNull("EndDate") ? "" : ((DateTime)dr["EndDate"]).ToShortDateString();
			l_PropExp.Text = dr.IsNull("Expiration") ? "" : ((DateTime)dr["Expiration"]).ToShortDateString();
			l_PropSol.Text = dr["Solicitation"] as string;
			l_PropStartDate.Text = dr.IsNull("StartDate") ? "" : ((DateTime)dr["StartDate"]).ToShortDateString();
			// The Status column is unboxed as a byte, so the database must return it as that type.
			l_PropStatus.Text = Proposal.Status((Proposal.EStatus)(byte)dr["Status"]);
			l_PropTitle.Text = dr["Title"] as string;
		}

		private void lv_Proposals_DoubleClick(object sender, EventArgs e)
		{
			DoEditProposal();
		}

		void DoEditProposal()
		{
			if (lv_Proposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<ProposalInfo> pkli = (PKListItem<ProposalInfo>)lv_Proposals.SelectedItems[0];
			if (!mConnMgr.Allows(Permissions.kProposal_Edit))
			{
				return;
			}
			Form win = EditProposal.GetWindow(pkli.Data.ProposalKey);
			if (win != null)
			{
				win.BringToFront();
				return;
			}
			win = new EditProposal(mConnMgr, pkli.Data.ProposalKey);
			win.MdiParent = mMainForm;
			win.WindowState = FormWindowState.Maximized;
			win.Show();
		}

		private void b_EditProposal_Click(object sender, EventArgs e)
		{
			DoEditProposal();
		}

		private void b_ProposalStatus_Click(object sender, EventArgs e)
		{
			if (lv_Proposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<ProposalInfo> pkli = (PKListItem<ProposalInfo>)lv_Proposals.SelectedItems[0];
		}

		private void b_ProposalNotePad_Click(object sender, EventArgs e)
		{
			if (lv_Proposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<ProposalInfo> pkli = (PKListItem<ProposalInfo>)lv_Proposals.SelectedItems[0];
			NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eProposal, pkli.Data.ProposalKey, Notes.EPerms.eFullControl,true);
		}

		private void b_PropEditClient_Click(object sender, EventArgs e)
		{
			if (lv_Proposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<ProposalInfo> pkli = (PKListItem<ProposalInfo>)lv_Proposals.SelectedItems[0];
			if (!mConnMgr.Allows(Permissions.kClient_Edit))
			{
				return;
			}
			Form win = EditClient.GetWindow(pkli.Data.ClientKey);
			if (win != null)
			{
				win.BringToFront();
				return;
			}
			win = new EditClient(pkli.Data.ClientKey, mConnMgr, mMainForm);
			win.MdiParent = mMainForm;
			win.WindowState = FormWindowState.Maximized;
			win.Show();
		}

		/// <summary>
		/// Offers four required built-in dates taken from the cached proposal, plus two storable
		/// dates that start with no value. After OK, only the four built-in dates are written back
		/// to the proposals row.
		/// </summary>
		private void b_ProposalDates_Click(object sender, EventArgs e)
		{
			if (lv_Proposals.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<ProposalInfo> pkli = (PKListItem<ProposalInfo>)lv_Proposals.SelectedItems[0];

			List<DatesSupport.IDateInfo> dates = new List<DatesSupport.IDateInfo>();

			DatesSupport.CDateInfo start = new DatesSupport.CDateInfo("Start Date", pkli.Data.StartDate, "Expected start date of the contract", DatesSupport.EFlags.eBuiltIn | DatesSupport.EFlags.eRequired);
			dates.Add(start);
			DatesSupport.CDateInfo end = new DatesSupport.CDateInfo("End Date", pkli.Data.EndDate, "Expected end date of the contract", DatesSupport.EFlags.eBuiltIn | DatesSupport.EFlags.eRequired);
			dates.Add(end);
			DatesSupport.CDateInfo due = new DatesSupport.CDateInfo("Due Date", pkli.Data.DueDate, "Due date of the proposal", DatesSupport.EFlags.eBuiltIn | DatesSupport.EFlags.eRequired | DatesSupport.EFlags.eShowExp);
			dates.Add(due);
			DatesSupport.CDateInfo exp = new DatesSupport.CDateInfo("Expiration Date", pkli.Data.ExpDate, "Expiration date of the proposal", DatesSupport.EFlags.eBuiltIn | DatesSupport.EFlags.eRequired | DatesSupport.EFlags.eShowExp);
			dates.Add(exp);

			DatesSupport.CDateInfo prop = new DatesSupport.CDateInfo("Pre-proposal Conference", null, "Date of the pre-bid or pre-proposal conference (if any)", DatesSupport.EFlags.eBuiltIn | DatesSupport.EFlags.eStorable | DatesSupport.EFlags.eShowExp);
			dates.Add(prop);
			prop = new DatesSupport.CDateInfo("Question Due Date", null, "Last date that questions may be submitted", DatesSupport.EFlags.eBuiltIn | DatesSupport.EFlags.eStorable | DatesSupport.EFlags.eShowExp);
			dates.Add(prop);

			ContractDates cd = new ContractDates(mConnMgr, PrimaryKey.EOwner.eProposal, pkli.Data.ProposalKey, dates, "Proposal Dates", "Please enter all dates related to this proposal.");
			if (cd.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			string sql = "UPDATE proposals SET DueDate=@DueDate, Expiration=@Expiration, EndDate=@EndDate, StartDate=@StartDate WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, sql);
			pkli.Data.ProposalKey.AddWhereParms(nq);
			nq.AddInputParameter("@DueDate", due.CurrentDate);
			nq.AddInputParameter("@Expiration", exp.CurrentDate);
			nq.AddInputParameter("@EndDate", end.CurrentDate);
			nq.AddInputParameter("@StartDate", start.CurrentDate);
			nq.Run();
			nq.Close();
		}

		/// <summary>
		/// Rebuilds both type lists from scratch. A type flagged for both clients and contacts goes
		/// into both lists, and a null result leaves both lists empty.
		/// </summary>
		void LoadClientFringeTypes()
		{
			mClientFringeTypes = new List<EmpFringe>();
			mContactFringeTypes = new List<EmpFringe>();
			List<EmpFringe> fringe = EmpFringe.LoadFringeTypes(mConnMgr, EmpFringe.EFringeSystem.eClient | EmpFringe.EFringeSystem.eContact);
			if (fringe == null)
			{
				return;
			}
			foreach (EmpFringe ef in fringe)
			{
				if ((ef.FringeSystem & EmpFringe.EFringeSystem.eClient) != 0)
				{
					mClientFringeTypes.Add(ef);
				}
				if ((ef.FringeSystem & EmpFringe.EFringeSystem.eContact) != 0)
				{
					mContactFringeTypes.Add(ef);
				}
			}
		}

		/// <summary>
		/// Saves and discards the previous client's fringe before checking the selection, so with
		/// nothing selected SetupFringe is given null.
		/// </summary>
		void LoadClientFringe()
		{
			EmpFringe.Save(mConnMgr, mClientFringe);
			mClientFringe = null;
			EmpFringe.SetupFringe(mClientFringe, tc_ClientFringe);

			if (lv_Clients.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem pkli = (PKListItem)lv_Clients.SelectedItems[0];
			mClientFringe = EmpFringe.CreateFringes(mConnMgr, PrimaryKey.EOwner.eClient, pkli.Key, mClientFringeTypes, true);
			EmpFringe.SetupFringe(mClientFringe, tc_ClientFringe);
		}

		/// <summary>
		/// Between loads it waits in five one-second slices and stops early when a reload is
		/// requested or the thread is cancelled. A reload therefore starts within about a second
		/// instead of after the full five seconds.
		/// </summary>
		void RunLoadClients()
		{
			while (!mClientsThread.Cancel)
			{
				LoadClients();
				for (int i = 0; i < 5; ++i)
				{
					if (mClientsReload || mClientsThread.Cancel)
					{
						break;
					}
					mClientsThread.Wait(1000);
				}
			}
		}

		/// <summary>
		/// A pending reload clears the list views and the cache and resets mClientsLastMod to
		/// DateTime.MinValue, so the next query returns every client. A source other than assigned
		/// or all leaves dt null, and nothing is loaded.
		/// </summary>
		void LoadClients()
		{
			if (mClients == null)
			{
				mClients = new List<ClientData>();
			}
			if (mClientsReload)
			{
				ClearClientList();
				mClientsReload = false;
				mClientsLastMod = DateTime.MinValue;
				mClients.Clear();
			}

			DataTable dt = null;
			switch (mClientSource)
			{
				case EClientSource.eAssignedClients:
					dt = LoadClients_Assigned();
					break;
				case EClientSource.eAllClients:
					dt = LoadClients_All();
					break;
			}

			if (dt == null || dt.Rows.Count == 0)
			{
				return;
			}

			LoadClients(dt);
		}


		/// <summary>
		/// Runs on the UI thread, re-posting itself through BeginInvoke when needed. Rows whose key
		/// is already cached update that entry in place; the rest become new ClientData entries.
		/// mClientsLastMod moves up to the newest PK_Modified seen.
		/// </summary>
		void LoadClients(DataTable dt)
		{
			if (lv_Clients.InvokeRequired)
			{
				LoadClientListDelegate ll = new LoadClientListDelegate(LoadClients);
				object[] args = new object[] { dt };
				lv_Clients.BeginInvoke(ll, args);
				return;
			}

			List<ClientData> newClients = new List<ClientData>(dt.Rows.Count);
			foreach (DataRow dr in dt.Rows)
			{
				ClientData cd = null;
				if (mClients.Count > 0)
				{
					long key = (long)dr["PK_Index"];
					foreach (ClientData temp in mClients)
					{
						if (temp.Key == key)
						{
							cd = temp;
							cd.UpdateItems(dr);
							break;
						}
					}
				}
				if (cd == null)
				{
					cd = new ClientData(dr);
					newClients.Add(cd);
				}
				DateTime mod = (DateTime)dr["PK_Modified"];
				if (mod > mClientsLastMod)
				{
					mClientsLastMod = mod;
				}
			}
			if (newClients.Count > 0)
			{
				mClients.AddRange(newClients);
			}
			// Only the new clients go through the filter and are appended, so entries updated in
			// place are not added to the list a second time.
			FilterClients(t_ClientSearch.Text, newClients);
		}

		/// <summary>
		/// The search field argument is ignored; any search rebuilds the list from the full cache.
		/// </summary>
		void DoClientSearch(object inSearchField, string inText)
		{
			FilterClients(inText);
		}

		void FilterClients(string inText)
		{
			FilterClients(inText, null);
		}

		/// <summary>
		/// With no new-client list, the whole view is cleared and rebuilt from mClients; otherwise
		/// matching new clients are only appended. Matching lowercases the text and does a
		/// case-sensitive Contains on SearchName. For example, typing "Acme" looks for "acme".
		/// </summary>
		void FilterClients(string inText, List<ClientData> inNewClients)
		{
			if (inNewClients == null)
			{
				lv_Clients.Items.Clear();
				if (inText == null || inText.Length == 0)
				{
					AddAllClientsToList(mClients);
					return;
				}
				string s = inText.ToLower();
				List<ClientData> list = new List<ClientData>(mClients.Count);

				foreach (ClientData cd in mClients)
				{
					if (cd.SearchName.Contains(s))
					{
						list.Add(cd);
					}
				}
				AddAllClientsToList(list);
			}
			else
			{
				if (inNewClients.Count == 0)
				{
					return;
				}
				if (inText == null || inText.Length == 0)
				{
					AddAllClientsToList(inNewClients);
					return;
				}
				string s = inText.ToLower();
				List<ClientData> list = new List<ClientData>(mClients.Count);
				foreach (ClientData cd in inNewClients)
				{
					if (cd.SearchName.Contains(s))
					{
						list.Add(cd);
					}
				}
				AddAllClientsToList(list);
			}
		}


		/// <summary>
		/// Clears both the client and the contact lists on the UI thread, re-posting itself through
		/// BeginInvoke when called from a worker.
		/// </summary>
		void ClearClientList()
		{
			if (lv_Clients.InvokeRequired)
			{
				ClearClientListDelegate cc = new ClearClientListDelegate(ClearClientList);
				lv_Clients.BeginInvoke(cc);
				return;
			}
			lv_Clients.Items.Clear();
			lv_Contacts.Items.Clear();
		}
	}
}
