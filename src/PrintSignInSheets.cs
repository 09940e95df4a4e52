/*
 * Lets a user choose sign-in sheets to print for the posts they supervise, then prints them as a
 * single report. The division, client, contract, site and post lists are filled in that order.
 * Each query is limited by the current user's permissions and the chosen week, and each level that
 * finds something to query calls the next, ending in BuildSheetList, which fills the panel with a
 * blank sheet plus one options control per post. Every list item keeps its own key and, in Data,
 * the key of its parent one level up; the limiter and lookup methods use those links to move
 * between levels. mLoading is raised while a list is refilled so the selection-changed handlers
 * don't start a second cascade.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.Reports;
using HQ.Scheduling;

namespace HQ
{
	public class PrintSignInSheets : Form
	{
		ConnMgr					mConnMgr;
		/// <summary>
		/// Permissions of the current user, loaded once in the constructor; every limiter method
		/// reads them to decide which keys may be listed.
		/// </summary>
		ArrayList				mPerms;
		/// <summary>
		/// First day (Sunday) and last day (Saturday) of the chosen week, set by
		/// cb_Week_SelectedIndexChanged and used both to filter contracts, sites and posts by date
		/// and to stamp printed weeks.
		/// </summary>
		DateTime				mStartDate;
		DateTime				mEndDate;
		/// <summary>
		/// True while a combo box is being refilled, so its SelectedIndexChanged handler returns at
		/// once instead of reloading the levels below.
		/// </summary>
		bool					mLoading;
		/// <summary>
		/// True when any permission covers all divisions; the division list is then not limited by
		/// key.
		/// </summary>
		bool					mAllowAll;
		/// <summary>
		/// Printer chosen for sign-in sheets, looked up once by GetPrinter and reused by printing
		/// and page setup.
		/// </summary>
		Printer					mPrinter;

		private System.Windows.Forms.Button b_Print;
		private System.Windows.Forms.Button b_PageSetup;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_Client;
		private System.Windows.Forms.ComboBox cb_Contract;
		private System.Windows.Forms.ComboBox cb_Site;
		private System.Windows.Forms.ComboBox cb_Post;
		private System.Windows.Forms.Panel p_Sheets;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown t_Qty;
		private System.Windows.Forms.Button b_CheckAll;
		private System.Windows.Forms.Button b_UncheckAll;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.Windows.Forms.ComboBox cb_Week;
		private System.Windows.Forms.CheckBox c_UseDates;
		private System.Windows.Forms.ComboBox cb_Header;
		private System.Windows.Forms.CheckBox c_Duplex;
		private System.Windows.Forms.ComboBox cb_Weeks;
		private System.Windows.Forms.RadioButton rb_Security;
		private System.Windows.Forms.RadioButton rb_Office;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The designer builds the controls first, then the week combos get their first index while
		/// mLoading is raised. That fires cb_Week_SelectedIndexChanged, which sets the dates but
		/// skips LoadDivisions. Permissions load next, and only if some exist does LoadDivisions
		/// start the cascade.
		/// </summary>
		public PrintSignInSheets(ConnMgr inConnMgr)
		{
			InitializeComponent();

			mConnMgr			= inConnMgr;
			// Raised so the week handler computes mStartDate and mEndDate without querying before
			// permissions are loaded.
			mLoading			= true;
			cb_Week.SelectedIndex = 0;
			cb_Weeks.SelectedIndex = 0;
			mLoading			= false;

			LoadPerms();

			// With no permissions the constructor stops before loading divisions, so every list
			// stays empty and printing is switched off.
			if (mPerms.Count == 0)
			{
				b_Print.Enabled	= false;
				MessageBox.Show(this, "You have not been assigned any supervisory priviledges and so you cannot print sign-in sheets for any sites.", "Permission Violation");
				return;
			}

			LoadDivisions();
		}

		/// <summary>
		/// Rebuilds the sheet panel from the post list: always the blank sheet first, then either
		/// the one selected post or every keyed post in cb_Post.
		/// </summary>
		private void BuildSheetList()
		{
			p_Sheets.Controls.Clear();

			AddBlankSheet();

			// A selected item whose key is null means every post, so control falls through to the
			// loop.
			PKListItem<PrimaryKey> pls = cb_Post.SelectedItem as PKListItem<PrimaryKey>;
			if(pls != null && pls.Key != null)
			{
				AddPostSheet(pls);
				return;
			}

			foreach(PKListItem<PrimaryKey> lvi in cb_Post.Items)
			{
				if (lvi.Key == null)
					continue;

				AddPostSheet(lvi);
			}
		}

		/// <summary>
		/// Adds a sheet with no post keys; it starts unchecked and AddRows gives it an empty name.
		/// </summary>
		private void AddBlankSheet()
		{
			SignInSheetOptions o = new SignInSheetOptions();
			o.Quantity				= t_Qty.Value;
			o.ShouldPrint			= false;
			PanelHelper.InsertNewControl(o, p_Sheets, false, true);
			o.Visible				= true;

			// Each sheet offers every entry of the division list as a header choice, including the
			// leading all-divisions entry.
			foreach(PKListItem lvi in cb_Division.Items)
				o.AddHeader(lvi.Key, lvi.Text);
		}

		/// <summary>
		/// Finds the names and ancestor keys for one post through the parent links in Data: the
		/// site whose key is the post's Data, then the contract whose key is that site's Data, then
		/// the client whose key is that contract's Data, whose own Data is the division. A level
		/// not found in its list leaves that key null and that name empty.
		/// </summary>
		private void AddPostSheet(PKListItem<PrimaryKey> lvi)
		{
			PrimaryKey				clientDivKey		= null;
			PrimaryKey				clientKey			= null;
			PrimaryKey				contractKey			= null;
			string					clientName			= "";
			string					contractName		= "";
			string					siteName			= "";

			foreach(PKListItem<PrimaryKey> lviS in cb_Site.Items)
			{
				if (lviS.Key != lvi.Data)
					continue;

				siteName			= lviS.Text;

				foreach(PKListItem<PrimaryKey> lviC in cb_Contract.Items)
				{
					if (lviC.Key != lviS.Data)
						continue;

					contractKey		= lviC.Key;
					contractName	= lviC.Text;
		
					foreach(PKListItem<PrimaryKey> lviCl in cb_Client.Items)
					{
						if (lviCl.Key != lviC.Data)
							continue;

						clientKey		= lviCl.Key;
						clientName		= lviCl.Text;
						clientDivKey	= lviCl.Data;
					}
				}
			}

			// Arguments are division, client, contract, site (the post's Data) and post key, then
			// the four display names.
			SignInSheetOptions o	= new SignInSheetOptions(clientDivKey, clientKey, contractKey, lvi.Data, lvi.Key,
				clientName, contractName, siteName, lvi.Text);
			// Each new sheet starts with the form-wide quantity; t_Qty_ValueChanged keeps all
			// sheets in step afterwards.
			o.Quantity				= t_Qty.Value;
			PanelHelper.InsertNewControl(o, p_Sheets, false, true);
			o.Visible				= true;

			foreach(PKListItem lvi2 in cb_Division.Items)
				o.AddHeader(lvi2.Key, lvi2.Text);
		}

		/// <summary>
		/// Loads the user's permissions and sets mAllowAll as soon as one of them spans all
		/// divisions.
		/// </summary>
		private void LoadPerms()
		{
			mAllowAll = false;
			mPerms = Permission.LoadPermsForCurrentUser(mConnMgr);

			foreach (Permission p in mPerms)
			{
				if (p.AllDivisions)
				{
					mAllowAll = true;
					break;
				}
			}
		}

		/// <summary>
		/// Refills both the division filter and the header list from active divisions. Unless
		/// mAllowAll is set, the query is limited to the divisions named in permissions. For
		/// example, permissions for divisions 4 and 9 give " AND (PK_Index=4 OR PK_Index=9)".
		/// </summary>
		private void LoadDivisions()
		{
			mLoading			= true;
			cb_Division.Items.Clear();
			cb_Header.Items.Clear();

			string				query	= "";

			if (!mAllowAll)
			{
				query = " AND (";
				bool first = true;
				foreach (Permission p in mPerms)
				{
					if (p.Division != null)
					{
						if (first)
							query += "PK_Index=" + p.Division.Index;
						else
							query += " OR PK_Index=" + p.Division.Index;

						first = false;
					}
				}
				query += ")";

				// first still true means no permission named a division, so nothing is queried and
				// the cascade stops with both lists empty.
				if (first)
				{
					mLoading = false;
					return;
				}
			}

			string				sql		= "SELECT PK_Index, Name " +
					"FROM divisions " +
					"WHERE Active=@Active" + query + " " +
					"ORDER BY Name";

			Query				qDivs	= new Query(mConnMgr, sql, "divisions", false);
			qDivs.AddInputParameter("@Active", true);
			DataTable			dtDivs	= qDivs.Run();
			qDivs.Close();

			// The leading entries stand for all divisions and for the default header;
			// b_Print_Click treats index 0 of cb_Header as the default.
			cb_Division.Items.Add(new PKListItem(Properties.Resources.s_AllDivisions));
			cb_Division.SelectedIndex	= 0;

			cb_Header.Items.Add(new PKListItem(Properties.Resources.s_Default));
			cb_Header.SelectedIndex		= 0;

			// Separate item objects are made for the two lists even though both hold the same row.
			foreach(DataRow r in dtDivs.Rows)
			{
				PKListItem				lvi		= new PKListItem(r, r["Name"] as string);
				cb_Division.Items.Add(lvi);

				lvi = new PKListItem(r, r["Name"] as string);
				cb_Header.Items.Add(lvi);
			}

			mLoading					= false;

			LoadClients();
		}

		/// <summary>
		/// Appends client conditions for one division to limiter, joined by OR, and clears first
		/// once anything is written, so callers can tell whether any condition exists. A null
		/// division key means every keyed entry in cb_Division, handled by recursing once per
		/// division.
		/// </summary>
		private void AddClientLimiter(ref string limiter, PrimaryKey inDivKey, ref bool first)
		{
			if(inDivKey == null)
			{
				foreach(PKListItem lvi in cb_Division.Items)
				{
					if(lvi.Key == null)
						continue;

					AddClientLimiter(ref limiter, lvi.Key, ref first);
				}

				return;
			}

			bool all	= false;

			// A permission without a division, or one for this division without a client, grants
			// the whole division.
			foreach (Permission p in mPerms)
			{
				if (p.Division == null)
				{
					all = true;
					break;
				}

				if (p.Division != inDivKey)
					continue;

				if (p.Client == null)
				{
					all = true;
					break;
				}
			}

			// Whole division: division 3 gives "clients.FK_Divisions=3".
			if (all)
			{
				if (first)
					limiter = limiter + "clients.FK_Divisions=" + inDivKey.Index;
				else
					limiter = limiter + " OR clients.FK_Divisions=" + inDivKey.Index;

				first = false;

				return;
			}

			// Otherwise only the clients named by this division's permissions are allowed; clients
			// 10 and 12 give "clients.PK_Index=10 OR clients.PK_Index=12".
			foreach (Permission p in mPerms)
			{
				if (p.Division == null || p.Division != inDivKey)
					continue;

				if (first)
					limiter = limiter + "clients.PK_Index=" + p.Client.Index;
				else
					limiter = limiter + " OR clients.PK_Index=" + p.Client.Index;

				first = false;
			}
		}

		/// <summary>
		/// Refills the client list for the selected division and contract type, then calls
		/// LoadContracts. If the limiter writes nothing, the query is skipped and only the sheet
		/// panel is rebuilt.
		/// </summary>
		private void LoadClients()
		{
			mLoading			= true;
			cb_Client.Items.Clear();

			PKListItem			lviDiv	= (PKListItem)cb_Division.SelectedItem;

			string				query	= " AND (";
			bool				first	= true;

			// query starts as " AND (" so that, once closed with ")", the OR-joined terms become
			// one extra condition in the WHERE clause.
			AddClientLimiter(ref query, lviDiv.Key, ref first);

			if (first)
			{
				mLoading = false;
				BuildSheetList();
				return;
			}

			if (query.Length > 0)
				query += ")";

			// We have to restrict by sites also in case things have changed and
			//   there are contracts with no sites.
			string				sql		= "SELECT DISTINCT clients.PK_Index, clients.Name, clients.FK_Divisions " +
					"FROM clients " +
					"INNER JOIN contracts ON contracts.FK_Clients=clients.PK_Index " +
					"INNER JOIN sites ON sites.FK_Contracts=contracts.PK_Index " +
					"WHERE clients.Status=@Status AND clients.Classification=@Classification " +
					"  AND contracts.ContractType=@ContractType AND contracts.Status>@Pending AND contracts.Status<@ConStatus" + query + " " +
					"ORDER BY Name";

			// A contract counts when its status lies strictly between -1 and the completed status
			// and its type matches the Security/Office radio buttons.
			Query				qClients	= new Query(mConnMgr, sql, "clients", false);
			qClients.AddInputParameter("@Status", (int)Client.EStatus.eActive);
			qClients.AddInputParameter("@Pending", -1);
			qClients.AddInputParameter("@ConStatus", (int)Contract.EStatus.eCompleted);
			qClients.AddInputParameter("@Classification", (int)Client.EClassification.eClient);
			if (rb_Security.Checked)
				qClients.AddInputParameter("@ContractType", (int)Contract.EContractType.eSecurity);
			else
				qClients.AddInputParameter("@ContractType", (int)Contract.EContractType.eOffice);
			DataTable			dtClients	= qClients.Run();
			qClients.Close();

			cb_Client.Items.Add(new PKListItem<PrimaryKey>("<All Clients>"));
			cb_Client.SelectedIndex		= 0;

			foreach(DataRow r in dtClients.Rows)
			{
				// Data holds the client's division key, the parent link used later to find a
				// client's division.
				PKListItem<PrimaryKey>	lvi		= new PKListItem<PrimaryKey>(r, r["Name"] as string);
				lvi.Data					= new PrimaryKey(r, "FK_Divisions");
				cb_Client.Items.Add(lvi);
			}

			mLoading					= false;

			LoadContracts();
		}

		/// <summary>
		/// Same pattern as AddClientLimiter one level down. A null client key recurses over every
		/// keyed client, passing that client's division from Data, and a missing division is read
		/// from the client's Data.
		/// </summary>
		private void AddContractLimiter(ref string limiter, PrimaryKey inDivKey, PrimaryKey inClientKey, ref bool first)
		{
			if(inClientKey == null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Client.Items)
				{
					if(lvi.Key == null)
						continue;

					AddContractLimiter(ref limiter, lvi.Data, lvi.Key, ref first);
				}

				return;
			}

			if(inDivKey == null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Client.Items)
				{
					if(lvi.Key == null)
						continue;
					if (lvi.Key != inClientKey)
						continue;

					inDivKey	= lvi.Data;
					break;
				}
			}

			bool all	= false;

			// Full access to the client comes from an all-divisions permission, a division
			// permission with no client, or a client permission with no contract. Every contract
			// of the client is then allowed through "contracts.FK_Clients=".
			foreach (Permission p in mPerms)
			{
				if (p.AllDivisions)
				{
					all = true;
					break;
				}

				if (p.Division != inDivKey)
					continue;

				if (p.Client == null)
				{
					all = true;
					break;
				}

				if (p.Client != inClientKey)
					continue;

				if (p.Contract == null)
				{
					all = true;
					break;
				}
			}

			if (all)
			{
				if (first)
					limiter = limiter + "contracts.FK_Clients=" + inClientKey.Index;
				else
					limiter = limiter + " OR contracts.FK_Clients=" + inClientKey.Index;

				first = false;

				return;
			}

			// Otherwise each permission naming this client adds its own contract as
			// "contracts.PK_Index=".
			foreach (Permission p in mPerms)
			{
				if (p.Client == null || p.Client != inClientKey)
					continue;

				if (first)
					limiter = limiter + "contracts.PK_Index=" + p.Contract.Index;
				else
					limiter = limiter + " OR contracts.PK_Index=" + p.Contract.Index;

				first = false;
			}
		}

		/// <summary>
		/// Refills the contract list for the selected division and client, keeping only contracts
		/// that overlap the chosen week and have a site, then calls LoadSites.
		/// </summary>
		private void LoadContracts()
		{
			mLoading			= true;
			cb_Contract.Items.Clear();

			PKListItem			lviDiv		= (PKListItem)cb_Division.SelectedItem;
			PKListItem			lviClient	= (PKListItem)cb_Client.SelectedItem;

			string				query	= " AND (";
			bool				first	= true;
			AddContractLimiter(ref query, lviDiv.Key, lviClient.Key, ref first);

			if (first)
			{
				mLoading = false;
				BuildSheetList();
				return;
			}

			if (query.Length > 0)
				query += ")";

			// We have to restrict by sites too since otherwise we may have contracts with no sites.
			string				sql		= "SELECT DISTINCT contracts.PK_Index, contracts.Name, contracts.FK_Clients " +
					"FROM contracts " +
					"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
					"INNER JOIN sites ON sites.FK_Contracts=contracts.PK_Index " +
					"WHERE contracts.Status>@Pending AND contracts.Status<@Status " +
					"AND contracts.ContractType=@ContractType " +
					"  AND contracts.StartDate<=@End AND (contracts.EndDate IS NULL OR contracts.EndDate>=@Start)" + query + " " +
					"ORDER BY Name";

			Query				qContracts	= new Query(mConnMgr, sql, "contracts", false);
			qContracts.AddInputParameter("@Pending", -1);
			qContracts.AddInputParameter("@Status", (int)Contract.EStatus.eCompleted);
			if (rb_Security.Checked)
				qContracts.AddInputParameter("@ContractType", (int)Contract.EContractType.eSecurity);
			else
				qContracts.AddInputParameter("@ContractType", (int)Contract.EContractType.eOffice);
			// Overlap test: a contract is kept if it starts on or before the week's last day and
			// either is open-ended or ends on or after the week's first day.
			qContracts.AddInputParameter("@Start", mStartDate);
			qContracts.AddInputParameter("@End", mEndDate);
			DataTable			dtContracts	= qContracts.Run();
			qContracts.Close();

			cb_Contract.Items.Add(new PKListItem<PrimaryKey>("<All Contracts>"));
			cb_Contract.SelectedIndex		= 0;

			foreach(DataRow r in dtContracts.Rows)
			{
				PKListItem<PrimaryKey>	lvi		= new PKListItem<PrimaryKey>(r, r["Name"] as string);
				// Data holds the contract's client key.
				lvi.Data					= new PrimaryKey(r, "FK_Clients");
				cb_Contract.Items.Add(lvi);
			}

			mLoading					= false;

			LoadSites();
		}

		/// <summary>
		/// Adds site conditions for one contract. When the contract key is null, it does so for
		/// every keyed contract, after finding each one's division through its client's Data.
		/// Missing client and division keys are filled from the parent links in the contract and
		/// client lists.
		/// </summary>
		private void AddSiteLimiter(ref string limiter, PrimaryKey inDivKey, PrimaryKey inClientKey, PrimaryKey inContractKey, ref bool first)
		{
			if(inContractKey == null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Contract.Items)
				{
					if(lvi.Key == null)
						continue;

					foreach(PKListItem<PrimaryKey> lviCl in cb_Client.Items)
					{
						if(lviCl.Key == null)
							continue;
						if (lviCl.Key != lvi.Data)
							continue;

						inDivKey	= lviCl.Data;
						break;
					}

					AddSiteLimiter(ref limiter, inDivKey, lvi.Data, lvi.Key, ref first);
				}

				return;
			}

			if(inClientKey == null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Contract.Items)
				{
					if(lvi.Key == null)
						continue;
					if (lvi.Key != inContractKey)
						continue;

					inClientKey	= lvi.Data;
					break;
				}
			}

			if(inDivKey == null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Client.Items)
				{
					if(lvi.Key == null)
						continue;
					if (lvi.Key != inClientKey)
						continue;

					inDivKey	= lvi.Data;
					break;
				}
			}

			bool all	= false;

			// The permission walk goes one level deeper than for contracts. Any unrestricted level
			// at or above the contract grants every site of the contract via
			// "sites.FK_Contracts="; otherwise each permission naming the contract adds its site.
			foreach (Permission p in mPerms)
			{
				if (p.AllDivisions)
				{
					all = true;
					break;
				}

				if (p.Division != inDivKey)
					continue;

				if (p.Client == null)
				{
					all = true;
					break;
				}

				if (p.Client != inClientKey)
					continue;

				if (p.Contract == null)
				{
					all = true;
					break;
				}

				if (p.Contract != inContractKey)
					continue;

				if (p.Site == null)
				{
					all = true;
					break;
				}
			}

			if (all)
			{
				if (first)
					limiter = limiter + "sites.FK_Contracts=" + inContractKey.Index;
				else
					limiter = limiter + " OR sites.FK_Contracts=" + inContractKey.Index;

				first = false;

				return;
			}

			foreach (Permission p in mPerms)
			{
				if (p.Contract == null || p.Contract != inContractKey)
					continue;

				if (first)
					limiter = limiter + "sites.PK_Index=" + p.Site.Index;
				else
					limiter = limiter + " OR sites.PK_Index=" + p.Site.Index;

				first = false;
			}
		}

		/// <summary>
		/// Refills the site list for the current selections, keeping active sites whose own dates
		/// and whose contract's dates overlap the week, then loads posts for all listed sites.
		/// </summary>
		private void LoadSites()
		{
			mLoading			= true;
			cb_Site.Items.Clear();

			PKListItem			lviDiv		= (PKListItem)cb_Division.SelectedItem;
			PKListItem			lviClient	= (PKListItem)cb_Client.SelectedItem;
			PKListItem			lviCon		= (PKListItem)cb_Contract.SelectedItem;

			string				query	= " AND (";
			bool				first	= true;
			AddSiteLimiter(ref query, lviDiv.Key, lviClient.Key, lviCon.Key, ref first);

			if (first)
			{
				mLoading = false;
				BuildSheetList();
				return;
			}

			if (query.Length > 0)
				query += ")";

			string				sql		= "SELECT DISTINCT sites.PK_Index, sites.Name, sites.FK_Contracts, sites.PIN " +
					"FROM sites " +
					"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
					"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
					"WHERE sites.Status=@Status " +
					"  AND sites.StartDate_<=@End AND (sites.EndDate_ IS NULL OR sites.EndDate_>=@Start) " +
					"  AND contracts.StartDate<=@End AND (contracts.EndDate IS NULL OR contracts.EndDate>=@Start)" + query + " " +
					"ORDER BY Name";

			Query				qSites	= new Query(mConnMgr, sql, "sites", false);
			qSites.AddInputParameter("@Status", true);
			qSites.AddInputParameter("@Start", mStartDate);
			qSites.AddInputParameter("@End", mEndDate);
			DataTable			dtSites	= qSites.Run();
			qSites.Close();

			cb_Site.Items.Add(new PKListItem<PrimaryKey>("<All Sites>"));
			cb_Site.SelectedIndex		= 0;

			foreach(DataRow r in dtSites.Rows)
			{
				// Sites show as name followed by PIN in parentheses; Data holds the contract key.
				PKListItem<PrimaryKey>		lvi		= new PKListItem<PrimaryKey>(r, $"{r["Name"]} ({r["PIN"]})");
				lvi.Data = new PrimaryKey(r, "FK_Contracts");
				cb_Site.Items.Add(lvi);
			}

			mLoading					= false;

			LoadPosts(null);
		}

		/// <summary>
		/// Adds post conditions for one site. When the site key is null, it does so for every keyed
		/// site, after finding each one's client through the contract list and its division through
		/// the client list.
		/// </summary>
		private void AddPostLimiter(ref string limiter, PrimaryKey inDivKey, PrimaryKey inClientKey, PrimaryKey inContractKey, PrimaryKey inSiteKey, ref bool first)
		{
			if(inSiteKey == null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Site.Items)
				{
					if(lvi.Key == null)
						continue;

					foreach(PKListItem<PrimaryKey> lviCon in cb_Contract.Items)
					{
						if(lviCon.Key == null)
							continue;
						if (lviCon.Key != lvi.Data)
							continue;

						inClientKey	= lviCon.Data;
						break;
					}

					foreach(PKListItem<PrimaryKey> lviCl in cb_Client.Items)
					{
						if(lviCl.Key == null)
							continue;
						if (lviCl.Key != inClientKey)
							continue;

						inDivKey	= lviCl.Data;
						break;
					}

					AddPostLimiter(ref limiter, inDivKey, inClientKey, lvi.Data, lvi.Key, ref first);
				}

				return;
			}

			if(inContractKey == null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Client.Items)
				{
					if(lvi.Key == null)
						continue;
					if (lvi.Key != inClientKey)
						continue;

					inContractKey	= lvi.Data;
					break;
				}
			}

			if(inClientKey == null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Contract.Items)
				{
					if(lvi.Key == null)
						continue;
					if (lvi.Key != inContractKey)
						continue;

					inClientKey	= lvi.Data;
					break;
				}
			}

			if(inDivKey == null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Client.Items)
				{
					if(lvi.Key == null)
						continue;
					if (lvi.Key != inClientKey)
						continue;

					inDivKey	= lvi.Data;
					break;
				}
			}

			bool all	= false;

			// Every post of the site is allowed through "posts.FK_Sites=" when any level from
			// division down to site is unrestricted in a matching permission; otherwise each
			// permission naming the site adds its post.
			foreach (Permission p in mPerms)
			{
				if (p.AllDivisions)
				{
					all = true;
					break;
				}

				if (p.Division != inDivKey)
					continue;

				if (p.Client == null)
				{
					all = true;
					break;
				}

				if (p.Client != inClientKey)
					continue;

				if (p.Contract == null)
				{
					all = true;
					break;
				}

				if (p.Contract != inContractKey)
					continue;

				if (p.Site == null)
				{
					all = true;
					break;
				}

				if (p.Site != inSiteKey)
					continue;

				if (p.Post == null)
				{
					all = true;
					break;
				}
			}

			if (all)
			{
				if (first)
					limiter = limiter + "posts.FK_Sites=" + inSiteKey.Index;
				else
					limiter = limiter + " OR posts.FK_Sites=" + inSiteKey.Index;

				first = false;

				return;
			}

			foreach(Permission p in mPerms)
			{
				if (p.Site == null || p.Site != inSiteKey)
					continue;

				if (first)
					limiter = limiter + "posts.PK_Index=" + p.Post.Index;
				else
					limiter = limiter + " OR posts.PK_Index=" + p.Post.Index;

				first = false;
			}
		}

		/// <summary>
		/// Walks up the parent links from post to site, site to contract, contract to client and
		/// client to division, taking each step only when the key below is known. Only the site,
		/// contract, client and division keys are written back.
		/// </summary>
		private void GetKeys(ref PrimaryKey ioDivKey, ref PrimaryKey ioClientKey, ref PrimaryKey ioContractKey, ref PrimaryKey ioSiteKey, PrimaryKey ioPostKey)
		{
			if(ioPostKey != null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Post.Items)
				{
					if(lvi.Key != ioPostKey)
						continue;

					ioSiteKey			= lvi.Data;
					break;
				}
			}

			if(ioSiteKey != null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Site.Items)
				{
					if(lvi.Key != ioSiteKey)
						continue;

					ioContractKey		= lvi.Data;
					break;
				}
			}

			if(ioContractKey != null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Contract.Items)
				{
					if(lvi.Key != ioContractKey)
						continue;

					ioClientKey		= lvi.Data;
					break;
				}
			}

			if(ioClientKey != null)
			{
				foreach(PKListItem<PrimaryKey> lvi in cb_Client.Items)
				{
					if(lvi.Key != ioClientKey)
						continue;

					ioDivKey		= lvi.Data;
					return;
				}
			}
		}

		/// <summary>
		/// Refills the post list. Given a site key, it finds the site's ancestors through GetKeys
		/// and limits posts to that site; given null, AddPostLimiter covers every listed site.
		/// Posts are kept when their dates overlap the week, and the sheet panel is rebuilt
		/// afterwards.
		/// </summary>
		private void LoadPosts(PrimaryKey inSiteKey)
		{
			mLoading					= true;
			cb_Post.Items.Clear();

			PrimaryKey					divKey		= null;
			PrimaryKey					clientKey	= null;
			PrimaryKey					contractKey	= null;
			PrimaryKey					siteKey		= null;

			if(inSiteKey != null)
			{
				siteKey					= inSiteKey;
				GetKeys(ref divKey, ref clientKey, ref contractKey, ref siteKey, null);
			}

			string				query	= " AND (";
			bool				first	= true;
			AddPostLimiter(ref query, divKey, clientKey, contractKey, siteKey, ref first);

			if (first)
			{
				mLoading = false;
				BuildSheetList();
				return;
			}

			if (query.Length > 0)
				query += ")";

			string				sql		= "SELECT DISTINCT posts.PK_Index, posts.Name, posts.FK_Sites, posts.PIN " +
					"FROM posts " +
					"WHERE posts.StartDate<=@End " +
					"   AND (posts.EndDate IS NULL OR posts.EndDate>=@Start)" + query + " " +
					"ORDER BY Name";
			Query				qPosts	= new Query(mConnMgr, sql, "posts", false);
			qPosts.AddInputParameter("@Start", mStartDate);
			qPosts.AddInputParameter("@End", mEndDate);
			DataTable			dtPosts	= qPosts.Run();
			qPosts.Close();

			cb_Post.Items.Add(new PKListItem<PrimaryKey>("<All Posts>"));
			cb_Post.SelectedIndex		= 0;

			foreach(DataRow r in dtPosts.Rows)
			{
				// A post without a PIN shows only its name; Data holds the site key that
				// AddPostSheet follows to find the site.
				PKListItem<PrimaryKey>		lvi		= new PKListItem<PrimaryKey>(r, r.IsNull("PIN") ? $"{r["Name"]}" : $"{r["Name"]} ({r["PIN"]})");
				lvi.Data					= new PrimaryKey(r, "FK_Sites");
				cb_Post.Items.Add(lvi);
			}

			mLoading					= false;

			BuildSheetList();
		}

		/// <summary>
		/// Each selection change reloads only the levels below it; the mLoading check ignores the
		/// changes caused when those reloads set index 0.
		/// </summary>
		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mLoading)
				return;

			LoadClients();
		}

		private void cb_Client_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mLoading)
				return;

			LoadContracts();
		}

		private void cb_Contract_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mLoading)
				return;

			LoadSites();
		}

		private void cb_Site_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(mLoading)
				return;

			// LoadPosts treats a null key here as every listed site.
			PKListItem<PrimaryKey>	lvi	= (PKListItem<PrimaryKey>)cb_Site.SelectedItem;

			LoadPosts(lvi.Key);
		}

		private void cb_Post_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(mLoading)
				return;

			BuildSheetList();
		}

		/// <summary>
		/// Copies the form-wide quantity onto every sheet, replacing any per-sheet quantity set
		/// earlier.
		/// </summary>
		private void t_Qty_ValueChanged(object sender, EventArgs e)
		{
			foreach(Control c in p_Sheets.Controls)
			{
				SignInSheetOptions	o	= c as SignInSheetOptions;
				if(o == null)
					continue;

				o.Quantity				=  t_Qty.Value;
			}
		}

		private void b_CheckAll_Click(object sender, EventArgs e)
		{
			foreach(Control c in p_Sheets.Controls)
			{
				SignInSheetOptions	o	= c as SignInSheetOptions;
				if(o == null)
					continue;
				// The blank sheet has no post key, so it is left as it is.
				if (o.PostKey == null)
					continue;

				o.ShouldPrint	=  true;
			}
		}

		/// <summary>
		/// Unlike Check All, this also unchecks the blank sheet.
		/// </summary>
		private void b_UncheckAll_Click(object sender, EventArgs e)
		{
			foreach(Control c in p_Sheets.Controls)
			{
				SignInSheetOptions	o	= c as SignInSheetOptions;
				if(o == null)
					continue;

				o.ShouldPrint	=  false;
			}
		}

		/// <summary>
		/// Builds one DataTable of sheet rows and prints it as a single report. Copies come either
		/// from the printer (each checked sheet once, printed qty times) or from repeated rows
		/// (separate true, one printer copy). For example, three checked sheets with quantity 2 and
		/// no duplex or week range give three rows printed twice, while with duplex each sheet gets
		/// 4 rows printed once.
		/// </summary>
		private void b_Print_Click(object sender, EventArgs e)
		{
			int						qty			= (int)t_Qty.Value;
			bool					separate	= false;

			// Duplex doubles the count and forces repeated rows.
			if (c_Duplex.Checked)
			{
				qty			*= 2;
				separate	= true;
			}

			// A multi-week choice also forces repeated rows, since each week needs its own dated
			// rows.
			if (c_UseDates.Checked && cb_Weeks.SelectedIndex > 0)
				separate	= true;

			foreach(Control c in p_Sheets.Controls)
			{
				SignInSheetOptions	o	= c as SignInSheetOptions;
				if(o == null)
					continue;
				if(!o.ShouldPrint)
					continue;
				// If any checked sheet's quantity differs from qty, printer copies can't be
				// shared, so rows are repeated per sheet instead.
				if ((int)o.Quantity != qty)
				{
					separate	= true;
					qty			= 1;
					break;
				}
			}

			// Report headers not tied to a user; each carries a logo and company name, and some
			// carry a division.
			string					query	=
				"SELECT Logo, LogoWidth, LogoHeight, FK_Divisions, CompanyName FROM reportheader WHERE FK_Users IS NULL";

			Query					qLogos		= new Query(mConnMgr, query, "reportheader", false);
			DataTable				dtLogos		= qLogos.Run();
			qLogos.Close();

			// With the default header, a sheet without its own header uses its division; otherwise
			// the chosen header's division is used.
			bool					def			= cb_Header.SelectedIndex == 0;
			PrimaryKey				defKey		= def ? null : ((PKListItem)cb_Header.SelectedItem).Key;

			DataRow					rLogo		= null;
			PrimaryKey				lastKey		= null;

			DataTable	dt		= new DataTable("posts");
			dt.Columns.Add("Name");
			dt.Columns.Add("WeekStart", typeof(DateTime));
			dt.Columns.Add("WeekEnd", typeof(DateTime));
			dt.Columns.Add("Logo", typeof(byte[]));
			dt.Columns.Add("CompanyName");
			foreach (Control c in p_Sheets.Controls)
			{
				SignInSheetOptions	o	= c as SignInSheetOptions;
				if (o == null)
					continue;
				if (!o.ShouldPrint)
					continue;

				int				q		= 1;
				if (separate)
				{
					q		= (int)o.Quantity;
					if (c_Duplex.Checked)
						q *= 2;
				}

				PrimaryKey		key		= o.Header;
				if (key == null)
					key = def ? o.DivisionKey : defKey;

				// The lookup is reused while consecutive sheets share the same key.
				if (lastKey == null || key != lastKey)
				{
					lastKey		= key;
					rLogo = null;

					// A row without a division is kept as the fallback and scanning goes on; the
					// first row whose division matches the key wins and ends the scan.
					foreach (DataRow r in dtLogos.Rows)
					{
						if (r.IsNull("FK_Divisions"))
						{
							rLogo	= r;
							continue;
						}

						long	divIndex	= (long)r["FK_Divisions"];

						if (key == divIndex)
						{
							rLogo	= r;
							break;
						}
					}
				}

				object			logo		= (rLogo != null) ? rLogo["Logo"] : null;
				// With no matching or fallback row, the sheet gets no logo and a fixed company
				// name.
				string			company		= (rLogo != null) ? rLogo["CompanyName"] as string : "Example Patrol Co.";

				// Without dates the week arguments are still passed, but AddRows leaves WeekStart
				// and WeekEnd empty.
				if (!c_UseDates.Checked)
					AddRows(dt, o, q, mStartDate, mEndDate, logo, company);
				else
				{
					// Choices 0 to 3 print one to four consecutive weeks, each shifted by 7 days,
					// with q rows per week; choice 4 is handled below, and any higher choice skips
					// the sheet.
					int		choice	= cb_Weeks.SelectedIndex;
					if (choice == 0)
						AddRows(dt, o, q, mStartDate, mEndDate, logo, company);
					else if (choice == 1)
					{
						AddRows(dt, o, q, mStartDate, mEndDate, logo, company);
						AddRows(dt, o, q, mStartDate.AddDays(7), mEndDate.AddDays(7), logo, company);
					}
					else if (choice == 2)
					{
						AddRows(dt, o, q, mStartDate, mEndDate, logo, company);
						AddRows(dt, o, q, mStartDate.AddDays(7), mEndDate.AddDays(7), logo, company);
						AddRows(dt, o, q, mStartDate.AddDays(14), mEndDate.AddDays(14), logo, company);
					}
					else if (choice == 3)
					{
						AddRows(dt, o, q, mStartDate, mEndDate, logo, company);
						AddRows(dt, o, q, mStartDate.AddDays(7), mEndDate.AddDays(7), logo, company);
						AddRows(dt, o, q, mStartDate.AddDays(14), mEndDate.AddDays(14), logo, company);
						AddRows(dt, o, q, mStartDate.AddDays(21), mEndDate.AddDays(21), logo, company);
					}
					else if (choice == 4)
					{
						// Choice 4 turns the quantity into a number of weeks, with one row per
						// week (two with duplex). Quantity 3 with duplex gives q=6 and weeks=3, so
						// two rows for each of three weeks.
						DateTime	startDate	= mStartDate;
						DateTime	endDate		= mEndDate;
						int		weeks		= q;

						if (c_Duplex.Checked)
							weeks /= 2;

						for (int i = 0; i < weeks; ++i)
						{
							AddRows(dt, o, 1, startDate, endDate, logo, company);
							if (c_Duplex.Checked)
								AddRows(dt, o, 1, startDate, endDate, logo, company);

							startDate = startDate.AddDays(7);
							endDate = endDate.AddDays(7);
						}
					}
					else
						continue;
				}
			}

			ReportProxy				report	= new ReportProxy("HQ.Reports.SignInSheet", dt, mConnMgr, true, null, null);

			// The printer must be found and then confirmed by PrepareToPrint; a null result at
			// either step stops printing.
			Printer					printer	= GetPrinter();
			if (printer == null)
				return;

			printer	= printer.PrepareToPrint("SignInSheetsPrinter", "Sign-in Sheets", "Print Sign-in Sheets");
			if (printer == null)
				return;

			report.Duplex = c_Duplex.Checked;
			printer.SetupReport(report);
			// One copy when rows were already repeated, otherwise qty copies of the whole set.
			report.PrintToPrinter(separate ? 1 : qty, false, 1, 9999);
			report.Close();
			report.Dispose();
		}
		
		/// <summary>
		/// Appends qty identical rows for one sheet. The name is the sheet's custom name when set,
		/// empty for a sheet without a post, and otherwise "Site - Post". Week dates are filled
		/// only when dates are in use.
		/// </summary>
		private void AddRows(DataTable dt, SignInSheetOptions s, int qty, DateTime startDate, 
			DateTime endDate, object logo, string company)
		{
			for (int i = 0; i < qty; ++i)
			{
				DataRow				r	= dt.NewRow();
				if (s.UseCustomName)
					r["Name"] = s.CustomName;
				else if (s.PostKey == null)
					r["Name"] = "";
				else
					r["Name"]			= $"{s.SiteName} - {s.PostName}";

				if (c_UseDates.Checked)
				{
					r["WeekStart"]		= startDate;
					r["WeekEnd"]		= endDate;
				}

				r["Logo"]				= logo;
				r["CompanyName"]		= company;

				dt.Rows.Add(r);
			}
		}

		/// <summary>
		/// Looks up the sign-in sheet printer once and caches it, switching collation off on that
		/// first lookup.
		/// </summary>
		private Printer GetPrinter()
		{
			if(mPrinter != null)
				return mPrinter;

			mPrinter = Printer.GetPrinter("SignInSheetsPrinter", "You have not selected a printer for printing sign-in sheets.");
			if(mPrinter == null)
				return null;

			mPrinter.PageSettings.PrinterSettings.Collate = false;

			return mPrinter;
		}

		/// <summary>
		/// Finds the Sunday on or before today, adds 0, 7 or 14 days for the three week choices,
		/// and ends the week six days later on Saturday. On a Wednesday, for instance, the loop
		/// steps back three days, and index 1 then moves both dates a week ahead.
		/// </summary>
		private void cb_Week_SelectedIndexChanged(object sender, EventArgs e)
		{
			mStartDate				= DateTime.Today;
			while(mStartDate.DayOfWeek != DayOfWeek.Sunday)
				mStartDate			= mStartDate.AddDays(-1);

			switch(cb_Week.SelectedIndex)
			{
				case 1:
					mStartDate		= mStartDate.AddDays(7);
					break;

				case 2:
					mStartDate		= mStartDate.AddDays(14);
					break;

				case 0:
				default:
					break;
			}

			mEndDate	= mStartDate.AddDays(6);

			// During construction only the dates are set; otherwise the whole cascade reloads so
			// the lists match the new week.
			if (!mLoading)
				LoadDivisions();
		}

		/// <summary>
		/// Shows the print dialog on the cached printer's settings and keeps the result unless the
		/// dialog is cancelled.
		/// </summary>
		private void b_PageSetup_Click(object sender, EventArgs e)
		{
			Printer					printer	= GetPrinter();
			if (printer == null)
				return;

			PrintDialog				dlg		= new PrintDialog();
			dlg.PrinterSettings		= printer.PageSettings.PrinterSettings;
			dlg.UseEXDialog			= true;
			if(dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			printer.PageSettings.PrinterSettings = dlg.PrinterSettings;
		}

		/// <summary>
		/// Both week choices apply only when dates are printed.
		/// </summary>
		private void c_UseDates_CheckedChanged(object sender, EventArgs e)
		{
			cb_Week.Enabled			= c_UseDates.Checked;
			cb_Weeks.Enabled		= cb_Week.Enabled;
		}

		/// <summary>
		/// Changing the contract type changes which clients have matching contracts, so the cascade
		/// restarts at clients; both radio handlers do this.
		/// </summary>
		private void rb_Security_CheckedChanged(object sender, EventArgs e)
		{
			LoadClients();
		}

		private void rb_Office_CheckedChanged(object sender, EventArgs e)
		{
			LoadClients();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintSignInSheets));
			this.b_Print = new System.Windows.Forms.Button();
			this.b_PageSetup = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_Client = new System.Windows.Forms.ComboBox();
			this.cb_Contract = new System.Windows.Forms.ComboBox();
			this.cb_Site = new System.Windows.Forms.ComboBox();
			this.cb_Post = new System.Windows.Forms.ComboBox();
			this.p_Sheets = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.t_Qty = new System.Windows.Forms.NumericUpDown();
			this.b_CheckAll = new System.Windows.Forms.Button();
			this.b_UncheckAll = new System.Windows.Forms.Button();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.cb_Week = new System.Windows.Forms.ComboBox();
			this.c_UseDates = new System.Windows.Forms.CheckBox();
			this.cb_Header = new System.Windows.Forms.ComboBox();
			this.c_Duplex = new System.Windows.Forms.CheckBox();
			this.cb_Weeks = new System.Windows.Forms.ComboBox();
			this.rb_Security = new System.Windows.Forms.RadioButton();
			this.rb_Office = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.t_Qty)).BeginInit();
			this.SuspendLayout();
			// 
			// b_Print
			// 
			resources.ApplyResources(this.b_Print, "b_Print");
			this.b_Print.Name = "b_Print";
			this.b_Print.UseVisualStyleBackColor = true;
			this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
			// 
			// b_PageSetup
			// 
			resources.ApplyResources(this.b_PageSetup, "b_PageSetup");
			this.b_PageSetup.Name = "b_PageSetup";
			this.b_PageSetup.UseVisualStyleBackColor = true;
			this.b_PageSetup.Click += new System.EventHandler(this.b_PageSetup_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_Client
			// 
			resources.ApplyResources(this.cb_Client, "cb_Client");
			this.cb_Client.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Client.FormattingEnabled = true;
			this.cb_Client.Name = "cb_Client";
			this.cb_Client.SelectedIndexChanged += new System.EventHandler(this.cb_Client_SelectedIndexChanged);
			// 
			// cb_Contract
			// 
			resources.ApplyResources(this.cb_Contract, "cb_Contract");
			this.cb_Contract.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Contract.FormattingEnabled = true;
			this.cb_Contract.Name = "cb_Contract";
			this.cb_Contract.SelectedIndexChanged += new System.EventHandler(this.cb_Contract_SelectedIndexChanged);
			// 
			// cb_Site
			// 
			resources.ApplyResources(this.cb_Site, "cb_Site");
			this.cb_Site.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Site.FormattingEnabled = true;
			this.cb_Site.Name = "cb_Site";
			this.cb_Site.SelectedIndexChanged += new System.EventHandler(this.cb_Site_SelectedIndexChanged);
			// 
			// cb_Post
			// 
			resources.ApplyResources(this.cb_Post, "cb_Post");
			this.cb_Post.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Post.FormattingEnabled = true;
			this.cb_Post.Name = "cb_Post";
			this.cb_Post.SelectedIndexChanged += new System.EventHandler(this.cb_Post_SelectedIndexChanged);
			// 
			// p_Sheets
			// 
			resources.ApplyResources(this.p_Sheets, "p_Sheets");
			this.p_Sheets.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.p_Sheets.Name = "p_Sheets";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// t_Qty
			// 
			resources.ApplyResources(this.t_Qty, "t_Qty");
			this.t_Qty.Name = "t_Qty";
			this.t_Qty.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.t_Qty.ValueChanged += new System.EventHandler(this.t_Qty_ValueChanged);
			// 
			// b_CheckAll
			// 
			resources.ApplyResources(this.b_CheckAll, "b_CheckAll");
			this.b_CheckAll.Name = "b_CheckAll";
			this.b_CheckAll.UseVisualStyleBackColor = true;
			this.b_CheckAll.Click += new System.EventHandler(this.b_CheckAll_Click);
			// 
			// b_UncheckAll
			// 
			resources.ApplyResources(this.b_UncheckAll, "b_UncheckAll");
			this.b_UncheckAll.Name = "b_UncheckAll";
			this.b_UncheckAll.UseVisualStyleBackColor = true;
			this.b_UncheckAll.Click += new System.EventHandler(this.b_UncheckAll_Click);
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.FormattingEnabled = true;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// cb_Week
			// 
			resources.ApplyResources(this.cb_Week, "cb_Week");
			this.cb_Week.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Week.FormattingEnabled = true;
			this.cb_Week.Items.AddRange(new object[] {
			resources.GetString("cb_Week.Items"),
			resources.GetString("cb_Week.Items1"),
			resources.GetString("cb_Week.Items2")});
			this.cb_Week.Name = "cb_Week";
			this.cb_Week.SelectedIndexChanged += new System.EventHandler(this.cb_Week_SelectedIndexChanged);
			// 
			// c_UseDates
			// 
			resources.ApplyResources(this.c_UseDates, "c_UseDates");
			this.c_UseDates.Name = "c_UseDates";
			this.c_UseDates.UseVisualStyleBackColor = true;
			this.c_UseDates.CheckedChanged += new System.EventHandler(this.c_UseDates_CheckedChanged);
			// 
			// cb_Header
			// 
			resources.ApplyResources(this.cb_Header, "cb_Header");
			this.cb_Header.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Header.FormattingEnabled = true;
			this.cb_Header.Name = "cb_Header";
			// 
			// c_Duplex
			// 
			resources.ApplyResources(this.c_Duplex, "c_Duplex");
			this.c_Duplex.Name = "c_Duplex";
			this.c_Duplex.UseVisualStyleBackColor = true;
			// 
			// cb_Weeks
			// 
			resources.ApplyResources(this.cb_Weeks, "cb_Weeks");
			this.cb_Weeks.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Weeks.FormattingEnabled = true;
			this.cb_Weeks.Items.AddRange(new object[] {
			resources.GetString("cb_Weeks.Items"),
			resources.GetString("cb_Weeks.Items1"),
			resources.GetString("cb_Weeks.Items2"),
			resources.GetString("cb_Weeks.Items3"),
			resources.GetString("cb_Weeks.Items4")});
			this.cb_Weeks.Name = "cb_Weeks";
			// 
			// rb_Security
			// 
			resources.ApplyResources(this.rb_Security, "rb_Security");
			this.rb_Security.Checked = true;
			this.rb_Security.Name = "rb_Security";
			this.rb_Security.TabStop = true;
			this.rb_Security.UseVisualStyleBackColor = true;
			this.rb_Security.CheckedChanged += new System.EventHandler(this.rb_Security_CheckedChanged);
			// 
			// rb_Office
			// 
			resources.ApplyResources(this.rb_Office, "rb_Office");
			this.rb_Office.Name = "rb_Office";
			this.rb_Office.UseVisualStyleBackColor = true;
			this.rb_Office.CheckedChanged += new System.EventHandler(this.rb_Office_CheckedChanged);
			// 
			// PrintSignInSheets
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.rb_Office);
			this.Controls.Add(this.rb_Security);
			this.Controls.Add(this.cb_Weeks);
			this.Controls.Add(this.c_Duplex);
			this.Controls.Add(this.cb_Header);
			this.Controls.Add(this.c_UseDates);
			this.Controls.Add(this.cb_Week);
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.b_UncheckAll);
			this.Controls.Add(this.b_CheckAll);
			this.Controls.Add(this.t_Qty);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.p_Sheets);
			this.Controls.Add(this.cb_Post);
			this.Controls.Add(this.cb_Site);
			this.Controls.Add(this.cb_Contract);
			this.Controls.Add(this.cb_Client);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Print);
			this.Controls.Add(this.b_PageSetup);
			this.Name = "PrintSignInSheets";
			((System.ComponentModel.ISupportInitialize)(this.t_Qty)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
