/*
 * Shows a modal dialog in which the user picks a place in a hierarchy of division, client,
 * contract, site, address and post, with one list per level. Each list is filled by a SQL query
 * filtered on the key chosen one level up. Each Load method clears its list and its key field,
 * returns early when the parent key is null, and reselects the key it was given if that key comes
 * back in the results; the Load methods for division, client, contract and site also clear the
 * lists below when they leave nothing selected. Selection handlers reload the next level down
 * unless mLowestLevel stops the cascade there. After the dialog closes with OK, callers read the
 * chosen keys, the names or the Selection tuple.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using HQ.Scheduling;

namespace HQ
{
	public class PickContractSite : System.Windows.Forms.Form
	{
      private ConnMgr            mConnMgr;
      private PrimaryKey         mClientKey;
      private PrimaryKey         mContractKey;
      private PrimaryKey         mSiteKey;
      private PrimaryKey         mAddressKey;
      private PrimaryKey         mPostKey;
		/// <summary>
		/// When false, the client, contract and site loaders add status filters to their queries;
		/// the checkbox writes this flag, but no list is reloaded until the next Load call.
		/// </summary>
		private bool               mAllowInactive;
		private Contract.EContractType mContractType;
      /// <summary>
      /// Deepest level the selection handlers will load; for example, eContract stops a contract
      /// click from loading sites, while the default eUnknown lets the cascade run down to posts.
      /// </summary>
      private PrimaryKey.EOwner  mLowestLevel;

      /// <summary>
      /// Cumulative bit masks in which each level includes the bits of the levels above it, so
      /// SetItems enables a list only when every bit of its level is present.
      /// </summary>
      public enum EItems
      {
			eClient   = 0x01,
			eContract = 0x03,
			eSite     = 0x07,
			ePost     = 0x0F,
			eAddress  = 0x1F,

			/// <summary>
			/// Minus one has every bit set, so it enables all five lists.
			/// </summary>
			eAllItems = -1,
      }

		// Keep track of the last division that was chosen on a per-session basis
		private static PrimaryKey   sLastDiv;

		private System.Windows.Forms.ListView lv_Contracts;
		private System.Windows.Forms.ColumnHeader ch_Contract;
		private System.Windows.Forms.ListView lv_Sites;
		private System.Windows.Forms.ColumnHeader ch_Site;
		private System.Windows.Forms.ListView lv_Locations;
		private System.Windows.Forms.ColumnHeader ch_Address;
      private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.ListView lv_Clients;
		private System.Windows.Forms.ColumnHeader ch_Client;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_Division;
      private System.Windows.Forms.ListView lv_Posts;
      private System.Windows.Forms.ColumnHeader ch_Post;
      private System.Windows.Forms.ColumnHeader ch_SitePIN;
      private System.Windows.Forms.ColumnHeader ch_PostPIN;
		private System.Windows.Forms.CheckBox c_ShowInactives;
      /// <summary>
      /// Required designer variable.
      /// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Opens with nothing preselected: it loads the divisions and then the clients of whichever
		/// division LoadDivisions selected.
		/// </summary>
		public PickContractSite(ConnMgr inConnMgr, Contract.EContractType inContractType = Contract.EContractType.eSecurity, PrimaryKey.EOwner inLowestLevel = PrimaryKey.EOwner.eUnknown, bool inAllowInactive = false)
		{
			InitializeComponent();

			mConnMgr         = inConnMgr;
			mContractType    = inContractType;
			mLowestLevel     = inLowestLevel;
			mClientKey       = null;
			mContractKey     = null;
         mAddressKey      = null;
         mSiteKey         = null;
         mPostKey         = null;
			mAllowInactive   = inAllowInactive;
			// The CheckedChanged handler is already wired by InitializeComponent, so if it fires
			// here it only writes the same value back into mAllowInactive.
			c_ShowInactives.Checked = mAllowInactive;

			LoadDivisions(mClientKey, mContractKey, mSiteKey);
			LoadClients(mClientKey);
		}

		/// <summary>
		/// Preselects a whole chain, so the order of calls matters: each loader reads the key field
		/// that the previous one set (LoadContracts needs mClientKey, LoadSites needs mContractKey,
		/// and so on). If a passed key is not in its list, that level's field stays null and every
		/// deeper loader returns an empty list.
		/// </summary>
		public PickContractSite(ConnMgr inConnMgr, PrimaryKey inClientKey, PrimaryKey inContractKey, PrimaryKey inSiteKey, PrimaryKey inAddressKey, Contract.EContractType inContractType = Contract.EContractType.eSecurity, PrimaryKey.EOwner inLowestLevel = PrimaryKey.EOwner.eUnknown, bool inAllowInactive = false)
		{
			InitializeComponent();

			mConnMgr             = inConnMgr;
			mContractType        = inContractType;
         mLowestLevel         = inLowestLevel;
			mAllowInactive       = inAllowInactive;
			c_ShowInactives.Checked = mAllowInactive;

			// The division is chosen from these keys only when sLastDiv is still null; the
			// explicit LoadClients call that follows reloads the clients with inClientKey
			// preselected, whatever the division combo's change handler loaded before it.
			LoadDivisions(inClientKey, inContractKey, inSiteKey);
			LoadClients(inClientKey);       // load the clients
			LoadContracts(inContractKey);
			LoadSites(inSiteKey);
         LoadAddresses(inAddressKey);
      }

		/// <summary>
		/// Same chain as the constructor above, followed by a post load that reselects inPostKey
		/// under the chosen site.
		/// </summary>
		public PickContractSite(ConnMgr inConnMgr, PrimaryKey inClientKey, PrimaryKey inContractKey, PrimaryKey inSiteKey, PrimaryKey inAddressKey, PrimaryKey inPostKey, Contract.EContractType inContractType = Contract.EContractType.eSecurity, PrimaryKey.EOwner inLowestLevel = PrimaryKey.EOwner.eUnknown, bool inAllowInactive = false)
		{
			InitializeComponent();

			mConnMgr             = inConnMgr;
			mContractType        = inContractType;
         mLowestLevel         = inLowestLevel;
			mAllowInactive       = inAllowInactive;
         c_ShowInactives.Checked = mAllowInactive;

			LoadDivisions(inClientKey, inContractKey, inSiteKey);
			LoadClients(inClientKey);       // load the clients
			LoadContracts(inContractKey);
			LoadSites(inSiteKey);
			LoadAddresses(inAddressKey);
			LoadPosts(inPostKey);
      }

		/// <summary>
		/// Runs from the Load event, after the constructors' loaders have set item.Selected, so
		/// selections made during construction do not fire these cascades.
		/// </summary>
		void SetupHandlers()
		{
         lv_Clients.SelectedIndexChanged   += new System.EventHandler(lv_Clients_SelectedIndexChanged);
         lv_Contracts.SelectedIndexChanged += new System.EventHandler(lv_Contracts_SelectedIndexChanged);
         lv_Sites.SelectedIndexChanged     += new System.EventHandler(this.lv_Sites_SelectedIndexChanged);
         lv_Posts.SelectedIndexChanged     += new System.EventHandler(this.lv_Posts_SelectedIndexChanged);
         lv_Locations.SelectedIndexChanged += new System.EventHandler(this.lv_Locations_SelectedIndexChanged);
		}

		private void PickContractSite_Load(object sender, System.EventArgs e)
		{
			SetupHandlers();
		}

		/// <summary>
		/// For example, passing eSite (0x07) enables clients (0x01) and contracts (0x03) as well as
		/// sites, but posts stay disabled because 0x07 &amp; 0x0F is 0x07 and not 0x0F.
		/// </summary>
		public void SetItems(EItems inItems)
		{
			lv_Clients.Enabled   = ((inItems & EItems.eClient)   == EItems.eClient);
			lv_Contracts.Enabled = ((inItems & EItems.eContract) == EItems.eContract);
			lv_Sites.Enabled     = ((inItems & EItems.eSite)     == EItems.eSite);
			lv_Posts.Enabled     = ((inItems & EItems.ePost)     == EItems.ePost);
			lv_Locations.Enabled = ((inItems & EItems.eAddress)  == EItems.eAddress);
		}

		// PROPERTIES ===========================================================

		// Division stuff ====================================

		public PrimaryKey DivisionKey
		{
			get
			{
				// Read live from the combo box, unlike the other key properties, which return the
				// fields kept by the loaders and handlers.
				return (cb_Division.SelectedItem != null) ? ((PKListItem)cb_Division.SelectedItem).Key : null;
			}
		}

		public string DivisionName
		{
			get
			{
				return (cb_Division.SelectedItem != null) ? ((PKListItem)cb_Division.SelectedItem).Text : "";
			}
		}

		// Client stuff ======================================

		public PrimaryKey ClientKey
		{
			get
			{
				return mClientKey;
			}
		}

		public string ClientName
		{
			get
			{
				return (lv_Clients.SelectedItems.Count != 0) ? ((PKListItem)lv_Clients.SelectedItems[0]).Text : "";
			}
		}

		// Contract stuff ====================================

		public PrimaryKey ContractKey
		{
			get
			{
				return mContractKey;
			}
		}

		public string ContractName
		{
			get
			{
				return (lv_Contracts.SelectedItems.Count != 0) ? ((PKListItem)lv_Contracts.SelectedItems[0]).Text : "";
			}
		}

		// Site stuff ========================================

		public PrimaryKey SiteKey
		{
			get
			{
				return mSiteKey;
			}
		}

		public string SiteName
		{
			get
			{
				return (lv_Sites.SelectedItems.Count != 0) ? ((PKListItem)lv_Sites.SelectedItems[0]).Text : "";
			}
		}

		public string SitePIN
		{
			get
			{
				return (lv_Sites.SelectedItems.Count != 0) ? ((PKListItem)lv_Sites.SelectedItems[0]).SubItems[0].Text : "";
			}
		}

		public PrimaryKey AddressKey
		{
			get
			{
				return mAddressKey;
			}
		}

		public string AddressName
		{
			get
			{
				return (lv_Locations.SelectedItems.Count != 0) ? ((PKListItem)lv_Locations.SelectedItems[0]).Text : "";
			}
		}

		// Post stuff ========================================

		public PrimaryKey PostKey
		{
			get
			{
				return mPostKey;
			}
		}

		public string PostName
		{
			get
			{
				return (lv_Posts.SelectedItems.Count != 0) ? ((PKListItem)lv_Posts.SelectedItems[0]).Text : "";
			}
		}

		public string PostPIN
		{
			get
			{
				return (lv_Posts.SelectedItems.Count != 0) ? ((PKListItem)lv_Posts.SelectedItems[0]).SubItems[0].Text : "";
			}
		}

		/// <summary>
		/// Returns the most specific key that is set, checked in the order post, site, contract,
		/// client, division. If none is set, the owner is eUnknown and the key and name are null;
		/// the address key is returned as the fourth element in every case, whatever level won.
		/// </summary>
		public (PrimaryKey.EOwner, PrimaryKey, string, PrimaryKey) Selection
		{
			get
			{
				PrimaryKey.EOwner owner     = PrimaryKey.EOwner.eUnknown;
				PrimaryKey        key       = null;
				string            name      = null;

				// Will go in order of most specific to least specific, since selections
				// are ordered.
				if ((key = PostKey) != null)
				{
					owner = PrimaryKey.EOwner.ePost;
					name  = PostName;
				}
				else if ((key = SiteKey) != null)
				{
					owner = PrimaryKey.EOwner.eSite;
					name  = SiteName;
				}
				else if ((key = ContractKey) != null)
				{
					owner = PrimaryKey.EOwner.eContract;
					name  = ContractName;
				}
				else if ((key = ClientKey) != null)
				{
					owner = PrimaryKey.EOwner.eClient;
					name  = ClientName;
				}
				else if ((key = DivisionKey) != null)
				{
					owner = PrimaryKey.EOwner.eDivision;
					name  = DivisionName;
				}

				return (owner, key, name, AddressKey);
			}
		}

		// Data loading methods =================================================

		protected void LoadDivisions(PrimaryKey inClientKey, PrimaryKey inContractKey, PrimaryKey inSiteKey)
		{
			// Picks the division to preselect. The first available source wins: the division
			// remembered for this session, then the division column of the given site, contract or
			// client, and finally the connection's own division.
			List<PrimaryKey>          userDivKeys = mConnMgr.GetAllDivisionsForCurrentUser();
			PrimaryKey                divKey      = sLastDiv;

			if (divKey == null && inSiteKey != null)
			{
				divKey = Query.QuickQuery(mConnMgr, inSiteKey, HQ.Site.TableName, HQ.Site.cFK_Divisions, divKey);
			}
			if (divKey == null && inContractKey != null)
			{
				divKey = Query.QuickQuery(mConnMgr, inContractKey, Contract.TableName, Contract.cFK_Divisions, divKey);
			}
			if (divKey == null && inClientKey != null)
			{
				divKey = Query.QuickQuery(mConnMgr, inClientKey, Client.TableName, Client.cFK_Divisions, divKey);
			}
			if (divKey == null)
			{
				divKey = mConnMgr.GetDivision();
			}

			// Lists only active divisions that the current user may use; the IN list holds those
			// divisions' indexes.
			string selStmt = "SELECT " + Division.cPK_Index + ", " + Division.cName +
							" FROM " + Division.TableName +
							" WHERE " + Division.cActive + "=@" + Division.cActive +
							" AND " + PrimaryKey.IndexField + " IN (";

			// The first index gets no leading separator, so indexes 4 and 9 produce "IN (4, 9)".
			bool first = true;
			foreach (PrimaryKey inKey in userDivKeys)
			{
				if (first == false)
				{
					selStmt += ", ";
				}
				else
				{
					first = false;
				}
				selStmt += inKey.Index;
			}

			selStmt += ") ORDER BY " + Division.cName;

			Query query     = new Query(mConnMgr, selStmt, Division.TableName, false);
			query.AddInputParameter("@" + Division.cActive, true);
			DataTable dataTable = query.Run();
			query.Close();

         foreach (DataRow row in dataTable.Rows)
			{
            string name = row[Division.cName] as string;
            PKListItem item = new PKListItem(row, name);
            cb_Division.Items.Add(item);

            // If no loaded division matches divKey, the combo is left without a selection, and
            // LoadClients then returns with an empty client list.
            if (item.Key == divKey)
				{
					cb_Division.SelectedItem = item;
				}
			}
		}

		/// <summary>
		/// Fills the client list for the selected division, listing only clients that have
		/// contracts of mContractType. When no client ends up selected, it also empties the
		/// contract, site, address and post lists and clears their keys.
		/// </summary>
		protected void LoadClients(PrimaryKey inClientKey)
		{
			lv_Clients.Items.Clear();
			mClientKey = null;

			if (cb_Division.SelectedItem == null)
			{
				return;
			}

			// Static, so it is shared across every instance of the dialog; the next dialog opened
			// in this session starts on this division.
			sLastDiv = ((PKListItem)cb_Division.SelectedItem).Key;

			string anyInactives = mAllowInactive ? "" : " AND " + Contract.TableName + "." + Contract.cStatus + "<@ContractStatus";
			// When inactives are hidden, clients are limited to a status range bound by two
			// parameters, and counted contracts must be below the completed status.
			string inactives    = mAllowInactive ? "" : " AND " + Client.cStatus + "<@" + Client.cStatus + " AND " + Client.cStatus + ">@" + Client.cStatus + "2";

			string selStmt = "SELECT " + PrimaryKey.KeyFields +
						", " + Client.cName +
						", (SELECT COUNT(*) FROM " + Contract.TableName +
						" WHERE " + Contract.TableName + "." + Contract.cFK_Clients + "=" + Client.TableName + "." + Client.cPK_Index +
						" AND " + Contract.TableName + "." + Contract.cContractType + "=@" + Contract.cContractType + anyInactives + ") AS HasContract" +
						" FROM " + Client.TableName +
						" WHERE " + Client.TableName + "." + Client.cClassification + "=@" + Client.cClassification + inactives +
						"	AND " + Client.cFK_Divisions + "=@" + Client.cFK_Divisions +
						" ORDER BY " + Client.cName;

			Query query     = new Query(mConnMgr, selStmt, Client.TableName, false);
			query.AddInputParameter("@" + Client.cFK_Divisions, sLastDiv);
			query.AddInputParameter("@" + Client.cClassification, (int)Client.EClassification.eClient);
			query.AddInputParameter("@" + Contract.cContractType, (int)mContractType);
			if (mAllowInactive == false)
			{
				// These three bindings match the @Status, @Status2 and @ContractStatus
				// placeholders, which exist only when inactives are hidden, so the two must stay
				// gated by the same flag.
				query.AddInputParameter("@" + Client.cStatus + "", 300);
				query.AddInputParameter("@" + Client.cStatus + "2", 100);
				query.AddInputParameter("@ContractStatus", (int)Contract.EStatus.eCompleted);
			}
			DataTable dataTable = query.Run();
			query.Close();

			lv_Clients.BeginUpdate();

			foreach (DataRow row in dataTable.Rows)
			{
				// HasContract is the subquery count; rows for which Query.ExtractBool yields false
				// are skipped.
				bool hasContract = Query.ExtractBool(row, "HasContract", false);
				if (hasContract == true)
				{
					string name = row[Client.cName] as string;
					PKListItem item = new PKListItem(row, name);
					lv_Clients.Items.Add(item);

					if (inClientKey != null && item.Key == inClientKey)
					{
						item.Selected = true;
						mClientKey = item.Key;
					}
				}
			}

			lv_Clients.EndUpdate();

			if (mClientKey == null)
			{
            lv_Posts.Items.Clear();
            mPostKey = null;
            lv_Locations.Items.Clear();
				mAddressKey = null;

				lv_Sites.Items.Clear();
				mSiteKey = null;

				lv_Contracts.Items.Clear();
				mContractKey = null;
			}
		}

		protected void LoadContracts(PrimaryKey inContractKey)
		{
			lv_Contracts.Items.Clear();
			mContractKey = null;

			if (mClientKey == null)
			{
				return;
			}

			// Limits contracts to statuses below completed unless inactives are allowed; the
			// matching parameter is bound further down under the same condition.
			string anyInactives = mAllowInactive ? "" : " AND " + Contract.TableName + "." + Contract.cStatus + "<@" + Contract.cStatus;

			string selStmt = "SELECT " + PrimaryKey.KeyFields +
						", " + Contract.cName +
						" FROM " + Contract.TableName +
						" WHERE " + Contract.TableName + "." + Contract.cStatus + ">@" + Contract.cPending + anyInactives +
						"	AND " + Contract.cFK_Clients + "=@" + Contract.cFK_Clients;

			// The type filter and its parameter are both gated on eUnknown, so eUnknown lists
			// contracts of every type.
			if (mContractType != Contract.EContractType.eUnknown)
			{
				selStmt += "	AND " + Contract.TableName + "." + Contract.cContractType + "=@" + Contract.cContractType;
			}
			selStmt += " ORDER BY " + Contract.cName;

			Query query     = new Query(mConnMgr, selStmt, Contract.TableName, false);
			query.AddInputParameter("@" + Contract.cFK_Clients, mClientKey);
			if (mContractType != Contract.EContractType.eUnknown)
			{
				query.AddInputParameter("@" + Contract.cContractType, (int)mContractType);
			}
			// Binds minus one to the pending placeholder, so the query keeps only contracts whose
			// status is greater than minus one.
			query.AddInputParameter("@" + Contract.cPending, -1);
			if (mAllowInactive == false)
			{
				query.AddInputParameter("@" + Contract.cStatus, (int)Contract.EStatus.eCompleted);
			}
			DataTable dataTable = query.Run();
			query.Close();

			lv_Contracts.BeginUpdate();

			foreach (DataRow row in dataTable.Rows)
			{
				string name = row[Contract.cName] as string;
				PKListItem item = new PKListItem(row, name);
				lv_Contracts.Items.Add(item);

				if (inContractKey != null && item.Key == inContractKey)
				{
					item.Selected = true;
					mContractKey = item.Key;
				}
			}

			lv_Contracts.EndUpdate();

			// With no contract reselected, nothing below contracts can be valid, so the site,
			// address and post lists are emptied.
			if (mContractKey == null)
			{
				lv_Posts.Items.Clear();
				mPostKey = null;
				lv_Locations.Items.Clear();
				mAddressKey = null;

				lv_Sites.Items.Clear();
				mSiteKey = null;
			}
		}

		protected void LoadSites(PrimaryKey inSiteKey)
		{
			lv_Sites.Items.Clear();
			mSiteKey = null;

			if (mContractKey == null)
			{
				return;
			}

			// Hidden inactives means only sites whose status equals eActive are listed.
			string anyInactives = mAllowInactive ? "" : " AND " + HQ.Site.cStatus + "=@" + HQ.Site.cStatus;

			string selStmt = "SELECT " + PrimaryKey.KeyFields +
						", " + HQ.Site.cName + ", " + HQ.Site.cPIN +
						" FROM " + HQ.Site.TableName +
						" WHERE " + HQ.Site.cFK_Contracts + "=@" + HQ.Site.cFK_Contracts + anyInactives +
						" ORDER BY " + HQ.Site.cName;

			Query query     = new Query(mConnMgr, selStmt, HQ.Site.TableName, false);
			// The contract key adds its own parameter for the FK placeholder, rather than binding
			// a single value through AddInputParameter.
			mContractKey.AddWhereParms(query, "@" + HQ.Site.cFK_Contracts);
			if (mAllowInactive == false)
			{
				query.AddInputParameter("@" + HQ.Site.cStatus, (int)HQ.Site.EStatus.eActive);
			}
			DataTable dataTable = query.Run();
			query.Close();

			lv_Sites.BeginUpdate();

			foreach (DataRow row in dataTable.Rows)
			{
				string[]  lvText  = { row[HQ.Site.cName] as string, row[HQ.Site.cPIN] as string };
				PKListItem  item  = new PKListItem(row, lvText);
				lv_Sites.Items.Add(item);

				if (inSiteKey != null && item.Key == inSiteKey)
				{
					item.Selected = true;
					mSiteKey = item.Key;
				}
			}

			lv_Sites.EndUpdate();

			if (mSiteKey == null)
			{
				lv_Locations.Items.Clear();
				mAddressKey = null;
			}
		}

		/// <summary>
		/// Lists the addresses of the selected site with no status filter, so inactive addresses
		/// appear whatever the checkbox says.
		/// </summary>
		protected void LoadAddresses(PrimaryKey inAddressKey)
		{
			lv_Locations.Items.Clear();
			mAddressKey = null;

			if (mSiteKey == null)
			{
				return;
			}

			string selStmt = "SELECT " + PrimaryKey.KeyFields +
						", " + Addresses.cDescr +
						" FROM " + Addresses.TableName +
						" WHERE " + Addresses.cFK_Sites + "=@" + Addresses.cFK_Sites +
						" ORDER BY " + Addresses.cDescr;

			Query query     = new Query(mConnMgr, selStmt, Addresses.TableName, false);
			mSiteKey.AddWhereParms(query, "@" + Addresses.cFK_Sites);
			DataTable dataTable = query.Run();
			query.Close();

			lv_Locations.BeginUpdate();

			foreach (DataRow row in dataTable.Rows)
			{
				string descr = row[Addresses.cDescr] as string;
				PKListItem item = new PKListItem(row, descr);
				lv_Locations.Items.Add(item);

				if (inAddressKey != null && item.Key == inAddressKey)
				{
					item.Selected = true;
					mAddressKey = item.Key;
				}
			}

			lv_Locations.EndUpdate();
		}

		/// <summary>
		/// Posts hang off the site, as addresses do, and are loaded independently of the address
		/// list.
		/// </summary>
		protected void LoadPosts(PrimaryKey inPostKey)
		{
         lv_Posts.Items.Clear();
			mPostKey = null;

			if (mSiteKey == null)
			{
				return;
			}

         string selStmt = "SELECT " + PrimaryKey.KeyFields +
							", " + Post.cName + ", " + Post.cPIN +
                     " FROM " + Post.TableName +
							" WHERE " + Post.cFK_Sites + "=@" + Post.cFK_Sites +
							" ORDER BY " + Post.cName;

			Query query     = new Query(mConnMgr, selStmt, Post.TableName, false);
			mSiteKey.AddWhereParms(query, "@" + Post.cFK_Sites);
			DataTable dataTable = query.Run();
			query.Close();

         lv_Posts.BeginUpdate();

			foreach (DataRow row in dataTable.Rows)
			{
				string[]  lvText  = { row[Post.cName] as string, row[Post.cPIN] as string };
				PKListItem  item  = new PKListItem(row, lvText);
				lv_Posts.Items.Add(item);

				if (inPostKey != null && item.Key == inPostKey)
				{
					item.Selected = true;
					mPostKey = item.Key;
				}
			}

         lv_Posts.EndUpdate();
      }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickContractSite));
				this.lv_Contracts = new System.Windows.Forms.ListView();
				this.ch_Contract = new System.Windows.Forms.ColumnHeader();
				this.lv_Sites = new System.Windows.Forms.ListView();
				this.ch_Site = new System.Windows.Forms.ColumnHeader();
				this.ch_SitePIN = new System.Windows.Forms.ColumnHeader();
				this.lv_Locations = new System.Windows.Forms.ListView();
				this.ch_Address = new System.Windows.Forms.ColumnHeader();
				this.b_Save = new System.Windows.Forms.Button();
				this.b_Cancel = new System.Windows.Forms.Button();
				this.lv_Clients = new System.Windows.Forms.ListView();
				this.ch_Client = new System.Windows.Forms.ColumnHeader();
				this.label1 = new System.Windows.Forms.Label();
				this.cb_Division = new System.Windows.Forms.ComboBox();
				this.lv_Posts = new System.Windows.Forms.ListView();
				this.ch_Post = new System.Windows.Forms.ColumnHeader();
				this.ch_PostPIN = new System.Windows.Forms.ColumnHeader();
				this.c_ShowInactives = new System.Windows.Forms.CheckBox();
				this.SuspendLayout();
				// 
				// lv_Contracts
				// 
				resources.ApplyResources(this.lv_Contracts, "lv_Contracts");
				this.lv_Contracts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Contract});
				this.lv_Contracts.FullRowSelect = true;
				this.lv_Contracts.MultiSelect = false;
				this.lv_Contracts.Name = "lv_Contracts";
				this.lv_Contracts.UseCompatibleStateImageBehavior = false;
				this.lv_Contracts.View = System.Windows.Forms.View.Details;
				// 
				// ch_Contract
				// 
				resources.ApplyResources(this.ch_Contract, "ch_Contract");
				// 
				// lv_Sites
				// 
				resources.ApplyResources(this.lv_Sites, "lv_Sites");
				this.lv_Sites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Site,
            this.ch_SitePIN});
				this.lv_Sites.FullRowSelect = true;
				this.lv_Sites.MultiSelect = false;
				this.lv_Sites.Name = "lv_Sites";
				this.lv_Sites.UseCompatibleStateImageBehavior = false;
				this.lv_Sites.View = System.Windows.Forms.View.Details;
				// 
				// ch_Site
				// 
				resources.ApplyResources(this.ch_Site, "ch_Site");
				// 
				// ch_SitePIN
				// 
				resources.ApplyResources(this.ch_SitePIN, "ch_SitePIN");
				// 
				// lv_Locations
				// 
				resources.ApplyResources(this.lv_Locations, "lv_Locations");
				this.lv_Locations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Address});
				this.lv_Locations.FullRowSelect = true;
				this.lv_Locations.MultiSelect = false;
				this.lv_Locations.Name = "lv_Locations";
				this.lv_Locations.UseCompatibleStateImageBehavior = false;
				this.lv_Locations.View = System.Windows.Forms.View.Details;
				// 
				// ch_Address
				// 
				resources.ApplyResources(this.ch_Address, "ch_Address");
				// 
				// b_Save
				// 
				resources.ApplyResources(this.b_Save, "b_Save");
				this.b_Save.Name = "b_Save";
				this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
				// 
				// b_Cancel
				// 
				resources.ApplyResources(this.b_Cancel, "b_Cancel");
				this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.b_Cancel.Name = "b_Cancel";
				// 
				// lv_Clients
				// 
				resources.ApplyResources(this.lv_Clients, "lv_Clients");
				this.lv_Clients.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Client});
				this.lv_Clients.FullRowSelect = true;
				this.lv_Clients.MultiSelect = false;
				this.lv_Clients.Name = "lv_Clients";
				this.lv_Clients.UseCompatibleStateImageBehavior = false;
				this.lv_Clients.View = System.Windows.Forms.View.Details;
				// 
				// ch_Client
				// 
				resources.ApplyResources(this.ch_Client, "ch_Client");
				// 
				// label1
				// 
				resources.ApplyResources(this.label1, "label1");
				this.label1.Name = "label1";
				// 
				// cb_Division
				// 
				resources.ApplyResources(this.cb_Division, "cb_Division");
				this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.cb_Division.FormattingEnabled = true;
				this.cb_Division.Name = "cb_Division";
				this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
				// 
				// lv_Posts
				// 
				resources.ApplyResources(this.lv_Posts, "lv_Posts");
				this.lv_Posts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Post,
            this.ch_PostPIN});
				this.lv_Posts.FullRowSelect = true;
				this.lv_Posts.MultiSelect = false;
				this.lv_Posts.Name = "lv_Posts";
				this.lv_Posts.UseCompatibleStateImageBehavior = false;
				this.lv_Posts.View = System.Windows.Forms.View.Details;
				// 
				// ch_Post
				// 
				resources.ApplyResources(this.ch_Post, "ch_Post");
				// 
				// ch_PostPIN
				// 
				resources.ApplyResources(this.ch_PostPIN, "ch_PostPIN");
				// 
				// c_ShowInactives
				// 
				resources.ApplyResources(this.c_ShowInactives, "c_ShowInactives");
				this.c_ShowInactives.Name = "c_ShowInactives";
				this.c_ShowInactives.UseVisualStyleBackColor = true;
				this.c_ShowInactives.CheckedChanged += new System.EventHandler(this.c_ShowInactives_CheckedChanged);
				// 
				// PickContractSite
				// 
				this.AcceptButton = this.b_Save;
				resources.ApplyResources(this, "$this");
				this.CancelButton = this.b_Cancel;
				this.ControlBox = false;
				this.Controls.Add(this.c_ShowInactives);
				this.Controls.Add(this.lv_Posts);
				this.Controls.Add(this.cb_Division);
				this.Controls.Add(this.label1);
				this.Controls.Add(this.lv_Clients);
				this.Controls.Add(this.b_Cancel);
				this.Controls.Add(this.b_Save);
				this.Controls.Add(this.lv_Locations);
				this.Controls.Add(this.lv_Sites);
				this.Controls.Add(this.lv_Contracts);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				this.Name = "PickContractSite";
				this.ShowInTaskbar = false;
				this.Load += new System.EventHandler(this.PickContractSite_Load);
				this.ResumeLayout(false);
				this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// An empty selection clears the site and address lists. Otherwise the handler records the
		/// contract and reloads its sites.
		/// </summary>
		private void lv_Contracts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lv_Contracts.SelectedItems.Count == 0)
			{
				lv_Locations.Items.Clear();
				mAddressKey = null;

				lv_Sites.Items.Clear();
				mSiteKey = null;

				mContractKey = null;
				return;
			}
			PKListItem item = (PKListItem)lv_Contracts.SelectedItems[0];
			mContractKey = item.Key;

			if (mLowestLevel != PrimaryKey.EOwner.eContract)
			{
				// mSiteKey is evaluated before LoadSites clears it, so the previously chosen site
				// is reselected if the new contract still lists it.
				LoadSites(mSiteKey);
			}
		}

		/// <summary>
		/// Selecting a site always reloads its addresses; posts are loaded unless the cascade stops
		/// at the site level.
		/// </summary>
		private void lv_Sites_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lv_Sites.SelectedItems.Count == 0)
			{
				lv_Locations.Items.Clear();
				mAddressKey = null;
				mSiteKey = null;
				return;
			}
			PKListItem item = (PKListItem)lv_Sites.SelectedItems[0];
			mSiteKey = item.Key;
			// Passing the current address key reselects the previous address if it exists under
			// the new site.
			LoadAddresses(mAddressKey);

         if (mLowestLevel != PrimaryKey.EOwner.eSite)
         {
            LoadPosts(mPostKey);
			}
		}

		/// <summary>
		/// Only records the key, because no level lies below addresses.
		/// </summary>
		private void lv_Locations_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lv_Locations.SelectedItems.Count == 0)
			{
				mAddressKey = null;
				return;
			}
			PKListItem item = (PKListItem)lv_Locations.SelectedItems[0];
			mAddressKey = item.Key;
		}

      /// <summary>
      /// Only records the key, because posts are a leaf level, like addresses.
      /// </summary>
      private void lv_Posts_SelectedIndexChanged(object sender, EventArgs e)
      {
         if (lv_Posts.SelectedItems.Count == 0)
         {
            mPostKey = null;
            return;
         }
         PKListItem item = (PKListItem)lv_Posts.SelectedItems[0];
         mPostKey = item.Key;
      }

		/// <summary>
		/// Cancel needs no handler because b_Cancel carries DialogResult.Cancel and is the form's
		/// CancelButton.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Clears every dependent list first, then reads the new client. Because mContractKey has
		/// just been set to null, LoadContracts reselects nothing.
		/// </summary>
		private void lv_Clients_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clear out anything protentially below the level
			lv_Contracts.Items.Clear();
			mContractKey = null;

			lv_Sites.Items.Clear();
			mSiteKey = null;

			lv_Locations.Items.Clear();
			mAddressKey = null;

			// Set the new client - load on the next level
			if (lv_Clients.SelectedItems.Count == 0)
			{
				mClientKey = null;
				return;
			}
			mClientKey = ((PKListItem)lv_Clients.SelectedItems[0]).Key;

			if (mLowestLevel != PrimaryKey.EOwner.eClient)
			{
				LoadContracts(mContractKey);
			}
		}

		/// <summary>
		/// Empties every level below the division and then reloads its clients, passing the
		/// just-cleared key so that no client is preselected.
		/// </summary>
		private void cb_Division_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clear out the potentially affected dependent fields
			lv_Clients.Items.Clear();
			mClientKey = null;

			lv_Contracts.Items.Clear();
			mContractKey = null;

			lv_Sites.Items.Clear();
			mSiteKey = null;

			lv_Locations.Items.Clear();
			mAddressKey = null;

			if (mLowestLevel != PrimaryKey.EOwner.eDivision)
			{
				LoadClients(mClientKey);
			}
		}

		/// <summary>
		/// Only changes the flag: lists already shown keep their rows until the next load reapplies
		/// the filters.
		/// </summary>
		private void c_ShowInactives_CheckedChanged(object sender, EventArgs e)
		{
			mAllowInactive = c_ShowInactives.Checked;
		}
    }

    /// <summary>
    /// Names in the addresses table, in the pattern of Contract, Site and Post.
    /// </summary>
    public static class Addresses
    {
        /// <summary>
        /// Table and column names used by LoadAddresses to build its query and to read each row's
        /// description.
        /// </summary>
        public const string TableName = "addresses";
        public const string cDescr = "Descr";
        public const string cFK_Sites = "FK_Sites";
    }
}
