/*
 * Dialog that creates a new contact or edits an existing one, together with its addresses, phone
 * numbers, emails and the contact link that ties it to a client, contract, site or bid. One
 * constructor seeds blank child controls for a new record. The other reads the contacts row, its
 * child rows and a contact_links row. Both then build the location list for the owner. The fields
 * mOwner, mOwnerKey and mLinkOptions are shared state: loading, the location combo and the link
 * editor update them, and saving writes them back. Saving inserts or updates the contacts row
 * first, because the child controls and the contact_links row are saved against the resulting
 * contact key.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using HQ.SpecialDialogs;

//
// Edit and Add new contacts
//

namespace HQ
{
	public class EditContact : Form
	{
		private readonly ConnMgr mConnMgr;

		/// <summary>
		/// Both keys stay null for a new contact until SaveNewContact and SaveContactLink store the
		/// keys their inserts return; a non-null link key makes SaveContactLink update instead of
		/// insert.
		/// </summary>
		private PrimaryKey mContactKey;
		private PrimaryKey mContactLinkKey;
		/// <summary>
		/// The Primary flag in these options decides whether UpdateContact also rewrites the owner
		/// columns of the contacts row.
		/// </summary>
		private ContactLink.EOptions mLinkOptions;

		/// <summary>
		/// Set by every field edit, by a location change and by PrepareNewContact; b_Save_Click
		/// writes nothing while it is false.
		/// </summary>
		private bool mDirty;
		private PrimaryKey.EOwner mOwner;
		/// <summary>
		/// Owner type read from the contacts row, or the owner passed in for a new contact;
		/// GetOwnerSQL compares mOwner with it to know which old foreign-key column to clear.
		/// </summary>
		private PrimaryKey.EOwner mOrigOwner;
		private PrimaryKey mOwnerKey;
		private Panel panel1;
		private Button b_Save;
		private Button b_Cancel;
		private Label label2;
		private TextBox tb_LName;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label label6;
		private TextBox tb_FName;
		private TextBox tb_MName;
		private TextBox tb_Title;
		private TextBox tb_Comments;
		private Button b_GMOptions;
		private Button b_AddPhone;
		private Button b_AddAddr;
		private Button b_AddEmail;
		private Label label7;
		private ComboBox cb_Location;
		private CheckBox c_Active;
		private Button b_AddToCallList;
		private Button b_EditContactLinks;
		private IContainer components;

		/// <summary>
		/// Prepare to add a new contact
		/// </summary>
		/// <param name="inConnMgr"></param>
		public EditContact( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey )
		{
			InitializeComponent();
			MainForm.SetupEditMenu( this );

			mConnMgr = inConnMgr;
			mContactKey = null;
			mContactLinkKey = null;

			mOwner = inOwner;
			mOrigOwner = mOwner;
			mOwnerKey = inOwnerKey;

			PrepareNewContact();
			LoadLocations();
		}

		/// <summary>
		/// Prepare to edit an existing contact
		/// </summary>
		/// <param name="inConnMgr"></param>
		/// <param name="inContactKey"></param>
		public EditContact( ConnMgr inConnMgr, PrimaryKey inContactKey, PrimaryKey inContactLinkKey = null )
		{
			InitializeComponent();
			MainForm.SetupEditMenu( this );

			mConnMgr = inConnMgr;

			mContactKey = inContactKey;
			mContactLinkKey = inContactLinkKey;

			LoadContact();
			LoadLocations();
		}

		/// <summary>
		/// The Key for this contact.  Only valid upon the successful completion of this dialog.
		/// </summary>
		public PrimaryKey ContactKey
		{
			get { return mContactKey; }
		}

		/// <summary>
		/// Key of the contact_links row for this contact at its current location; null until one is
		/// found, passed in or saved.
		/// </summary>
		public PrimaryKey ContactLinkKey
		{
			get { return mContactLinkKey; }
		}

		/// <summary>
		/// The contact's first name
		/// </summary>
		public string FirstName
		{
			get { return tb_FName.Text; }
		}

		/// <summary>
		/// The contact's last name
		/// </summary>
		public string LastName
		{
			get { return tb_LName.Text; }
		}

		/// <summary>
		/// Fills cb_Location with the client that owns the current location, its contracts whose
		/// status is at most eIndefinite indented under it, and their sites indented under those,
		/// then selects the item matching mOwner and mOwnerKey. For example rows (C, K1, S1), (C,
		/// K1, S2), (C, K2, null) give "C", "  K1", "    S1", "    S2", "  K2".
		/// </summary>
		private void LoadLocations()
		{
			// The combo stays disabled while items are added and selected, so
			// cb_Location_SelectedIndexChanged ignores these programmatic selections; it is
			// re-enabled only when a client key was found.
			cb_Location.Enabled = false;
			cb_Location.Items.Clear();
			// Bids and any other owner type have no client hierarchy, so the list is left empty
			// and disabled.
			if( mOwner != PrimaryKey.EOwner.eClient
				&& mOwner != PrimaryKey.EOwner.eContract
				&& mOwner != PrimaryKey.EOwner.eSite )
			{
				return;
			}

			// Lookup this location's client key
			PrimaryKey clientKey = null;
			switch( mOwner )
			{
			case PrimaryKey.EOwner.eClient:
				clientKey = mOwnerKey;
				break;
			case PrimaryKey.EOwner.eContract:
				clientKey = Query.QuickQuery( mConnMgr, mOwnerKey, "contracts", "FK_Clients", (PrimaryKey)null );
				break;
			case PrimaryKey.EOwner.eSite:
				string siteSql = "SELECT contracts.FK_Clients " +
					"FROM sites LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
					"WHERE sites.PK_Index=@SiteKey";
				Query siteQ = new Query( mConnMgr, siteSql, "sites", false );
				siteQ.AddInputParameter( "@SiteKey", mOwnerKey );
				System.Data.DataTable siteResults = siteQ.Run();
				siteQ.Close();
				// A missing site row leaves clientKey null, which ends the method below.
				if( siteResults.Rows.Count == 1 )
				{
					clientKey = new PrimaryKey( siteResults.Rows[0], "FK_Clients" );
				}
				break;
			}
			if( clientKey == null )
				return;

			// Find all contracts associated with the client.
			string sql = "SELECT clients.Name AS ClientName, clients.PK_Index AS ClientKey, contracts.Name AS ContractName, " +
				"contracts.PK_Index AS ContractKey, sites.Name AS SiteName, sites.PK_Index AS SiteKey " +
				"FROM clients " +
				"LEFT JOIN contracts ON contracts.FK_Clients=clients.PK_Index " +
				"LEFT JOIN sites ON sites.FK_Contracts=contracts.PK_Index " +
				"WHERE clients.PK_Index=@FK_Clients AND contracts.Status<=@ContractStatus " +
				"ORDER BY ClientName, ContractName, SiteName";
			Query q = new Query( mConnMgr, sql, "clients", false );
			q.AddInputParameter( "@FK_Clients", clientKey );
			q.AddInputParameter( "@ContractStatus", Contract.EStatus.eIndefinite );
			System.Data.DataTable results = q.Run();
			q.Close();

			// Rows arrive sorted by client, contract and site, so each client and contract is
			// added once: only a key change from the previous row adds a new header item.
			PrimaryKey lastClientKey = null;
			PrimaryKey lastContractKey = null;
			foreach( System.Data.DataRow row in results.Rows )
			{
				PKListItem item;
				if( lastClientKey == null || lastClientKey != (long)row["ClientKey"] )
				{
					lastClientKey = new PrimaryKey( row, "ClientKey" );
					item = new PKListItem<Client>( lastClientKey, row["ClientName"] as string );
					cb_Location.Items.Add( item );
					if( mOwner == PrimaryKey.EOwner.eClient && item.Key == mOwnerKey )
						cb_Location.SelectedItem = item;

					// A client or contract with no child row stops here, so no blank entry is
					// added beneath it.
					if( row.IsNull( "ContractKey" ) )
						continue;
				}

				if( lastContractKey == null || lastContractKey != (long)row["ContractKey"] )
				{
					lastContractKey = new PrimaryKey( row, "ContractKey" );
					item = new PKListItem<Contract>( lastContractKey, "  " + row["ContractName"] );
					cb_Location.Items.Add( item );
					if( mOwner == PrimaryKey.EOwner.eContract && item.Key == mOwnerKey )
						cb_Location.SelectedItem = item;

					if( row.IsNull( "SiteKey" ) )
						continue;
				}

				string displaySiteName = "    " + ( row["SiteName"] as string );
				item = new PKListItem<Site>( new PrimaryKey( row, "SiteKey" ), displaySiteName );
				cb_Location.Items.Add( item );
				if( mOwner == PrimaryKey.EOwner.eSite && item.Key == mOwnerKey )
					cb_Location.SelectedItem = item;
			}
			cb_Location.Enabled = true;
		}

		/// <summary>
		/// Load the contact from the database and display it
		/// </summary>
		protected void LoadContact()
		{
			// Update the basic info
			string sql = "SELECT * FROM contacts WHERE " + PrimaryKey.WhereClause;
			Query q = new Query( mConnMgr, sql, "contacts", false );
			mContactKey.AddWhereParms( q );
			System.Data.DataTable dt = q.Run();
			q.Close();
			// A missing row leaves the fields empty, skips loading child rows and the link, and
			// leaves mOwner at its default.
			if( dt.Rows.Count == 0 )
				return;

			System.Data.DataRow dr = dt.Rows[0];
			tb_Title.Text = dr["Title"] as string;
			tb_FName.Text = dr["FName"] as string;
			tb_MName.Text = dr["MName"] as string;
			tb_LName.Text = dr["LName"] as string;
			tb_Comments.Text = dr["Comments"] as string;
			c_Active.Checked = Query.ExtractBool( dr, "Active" );

			// The owner is the first non-null foreign key in the order sites, clients, contracts,
			// bids; mOrigOwner records it so a later change of location can null that column.
			if( !dr.IsNull( "FK_Sites" ) )
			{
				mOwner = PrimaryKey.EOwner.eSite;
				mOwnerKey = new PrimaryKey( dr, "FK_Sites" );
			}
			else if( !dr.IsNull( "FK_Clients" ) )
			{
				mOwner = PrimaryKey.EOwner.eClient;
				mOwnerKey = new PrimaryKey( dr, "FK_Clients" );
			}
			else if( !dr.IsNull( "FK_Contracts" ) )
			{
				mOwner = PrimaryKey.EOwner.eContract;
				mOwnerKey = new PrimaryKey( dr, "FK_Contracts" );
			}
			else if( !dr.IsNull( "FK_Bids" ) )
			{
				mOwner = PrimaryKey.EOwner.eBid;
				mOwnerKey = new PrimaryKey( dr, "FK_Bids" );
			}
			mOrigOwner = mOwner;

			// Load addresses
			sql = "SELECT * FROM addresses WHERE FK_Contacts=@FK_Contacts";
			q = new Query( mConnMgr, sql, "addresses", false );
			q.AddInputParameter( "@FK_Contacts", mContactKey.Index );
			dt = q.Run();
			q.Close();

			foreach( System.Data.DataRow row in dt.Rows )
			{
				PanelHelper.InsertNewControl( new AddressListControl( row, mConnMgr ), panel1, false );
			}

			// Load phone numbers
			sql = "SELECT * FROM phonenums WHERE FK_Contacts=@FK_Contacts";
			q = new Query( mConnMgr, sql, "phonenums", false );
			q.AddInputParameter( "@FK_Contacts", mContactKey );
			dt = q.Run();
			q.Close();

			foreach( System.Data.DataRow row in dt.Rows )
			{
				PanelHelper.InsertNewControl( new PhoneNumListControl( row, mConnMgr ), panel1, false );
			}

			// Load emails
			sql = "SELECT * FROM emails WHERE FK_Contacts=@FK_Contacts";
			q = new Query( mConnMgr, sql, "emails", false );
			q.AddInputParameter( "@FK_Contacts", mContactKey );
			dt = q.Run();
			q.Close();

			foreach( System.Data.DataRow row in dt.Rows )
			{
				PanelHelper.InsertNewControl( new EmailListControl( row, mConnMgr ), panel1, false );
			}

			// Runs last because it matches links against the owner just derived from the contacts
			// row.
			LoadContactLink();
		}

		protected void LoadContactLink()
		{
			// Without a given link key, the contact's links are searched for one at the current
			// owner location.
			if( mContactLinkKey == null )
			{
				string sql = "SELECT * FROM contact_links WHERE FK_Contacts=@FK_Contacts";
				Query q = new Query( mConnMgr, sql, "contact_links", false );
				q.AddInputParameter( "@FK_Contacts", mContactKey );
				DataTable dt = q.Run();
				q.Close();

				// Default for a contact with no links yet: this link becomes primary.
				mLinkOptions = ContactLink.EOptions.Primary | ContactLink.EOptions.Unrestricted;
				foreach( DataRow row in dt.Rows )
				{
					PrimaryKey.EOwner rowOwner = (PrimaryKey.EOwner)row["FO_LinkLoc"];
					PrimaryKey rowOwnerKey = new PrimaryKey( row, "FK_LinkLoc" );
					ContactLink.EOptions rowOptions = (ContactLink.EOptions)row["LinkOptions"];

					// A link already at this location is adopted with its own options, ending the
					// search.
					if( rowOwner == mOwner && rowOwnerKey == mOwnerKey )
					{
						mContactLinkKey = new PrimaryKey( row );
						mOwner = rowOwner;
						mOwnerKey = rowOwnerKey;
						mLinkOptions = rowOptions;
						return;
					}

					// If we've got a primary link, that'll be our maximum link options.
					if( ( rowOptions & ContactLink.EOptions.Primary ) != 0 )
						mLinkOptions = ContactLink.EOptions.Unrestricted;
				}
			}
			else
			{
				string sql = "SELECT * FROM contact_links WHERE " + PrimaryKey.WhereClause;
				Query q = new Query( mConnMgr, sql, "contact_links", false );
				mContactLinkKey.AddWhereParms( q );
				DataTable dt = q.Run();
				q.Close();

				// Anything other than exactly one row leaves the state set by LoadContact
				// unchanged.
				if( dt.Rows.Count != 1 )
					return;
				System.Data.DataRow row = dt.Rows[0];

				// The link row now decides owner, key and options, overriding the location read
				// from the contacts row, while mOrigOwner keeps that row's owner.
				mOwner = (PrimaryKey.EOwner)row["FO_LinkLoc"];
				mOwnerKey = new PrimaryKey( row, "FK_LinkLoc" );
				mLinkOptions = (ContactLink.EOptions)row["LinkOptions"];
			}
		}

		/// <summary>
		/// Set up the form for a new contact
		/// </summary>
		protected void PrepareNewContact()
		{
			// A new contact counts as changed from the start, so Save always inserts it, even with
			// every field empty.
			mDirty = true;
			mLinkOptions = ContactLink.EOptions.Primary | ContactLink.EOptions.Unrestricted;

			// Each call adds one empty control to panel1; every panel1 control is later saved as
			// an ItemBaseForm.
			AddAddress( true );
			AddPhoneNum( true );
			AddEmail( true );
		}

		/// <summary>
		/// inInitial is passed inverted as the third InsertNewControl argument: the constructor's
		/// blank controls pass false, button clicks pass true.
		/// </summary>
		protected void AddAddress( bool inInitial )
		{
			PanelHelper.InsertNewControl(
				new AddressListControl( mConnMgr, POI.EStyle.eContactAddr ),
				panel1, !inInitial );
		}
		protected void AddPhoneNum( bool inInitial )
		{
			PanelHelper.InsertNewControl(
				new PhoneNumListControl( mConnMgr ),
				panel1, !inInitial );
		}
		protected void AddEmail( bool inInitial )
		{
			PanelHelper.InsertNewControl(
				new EmailListControl( mConnMgr ),
				panel1, !inInitial );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer-built layout. Enter triggers b_Save through AcceptButton, and Esc closes with
		/// Cancel through CancelButton without writing. The TextChanged and CheckedChanged handlers
		/// are attached here, before the constructors load data, so they also run for the values
		/// LoadContact assigns.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditContact));
            panel1 = new Panel();
            b_Save = new Button();
            b_Cancel = new Button();
            label2 = new Label();
            tb_LName = new TextBox();
            tb_FName = new TextBox();
            label3 = new Label();
            tb_MName = new TextBox();
            label4 = new Label();
            tb_Title = new TextBox();
            label5 = new Label();
            tb_Comments = new TextBox();
            label6 = new Label();
            b_GMOptions = new Button();
            b_AddPhone = new Button();
            b_AddAddr = new Button();
            b_AddEmail = new Button();
            label7 = new Label();
            cb_Location = new ComboBox();
            c_Active = new CheckBox();
            b_AddToCallList = new Button();
            b_EditContactLinks = new Button();
            SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.BorderStyle = BorderStyle.Fixed3D;
            panel1.Name = "panel1";
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += b_Save_Click;
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // tb_LName
            // 
            resources.ApplyResources(tb_LName, "tb_LName");
            tb_LName.Name = "tb_LName";
            tb_LName.TextChanged += tb_LName_TextChanged;
            // 
            // tb_FName
            // 
            resources.ApplyResources(tb_FName, "tb_FName");
            tb_FName.Name = "tb_FName";
            tb_FName.TextChanged += tb_FName_TextChanged;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // tb_MName
            // 
            resources.ApplyResources(tb_MName, "tb_MName");
            tb_MName.Name = "tb_MName";
            tb_MName.TextChanged += tb_MName_TextChanged;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // tb_Title
            // 
            resources.ApplyResources(tb_Title, "tb_Title");
            tb_Title.Name = "tb_Title";
            tb_Title.TextChanged += tb_Title_TextChanged;
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // tb_Comments
            // 
            tb_Comments.AcceptsReturn = true;
            tb_Comments.AcceptsTab = true;
            resources.ApplyResources(tb_Comments, "tb_Comments");
            tb_Comments.Name = "tb_Comments";
            tb_Comments.TextChanged += tb_Comments_TextChanged;
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // b_GMOptions
            // 
            resources.ApplyResources(b_GMOptions, "b_GMOptions");
            b_GMOptions.Name = "b_GMOptions";
            b_GMOptions.Click += b_GMOptions_Click;
            // 
            // b_AddPhone
            // 
            resources.ApplyResources(b_AddPhone, "b_AddPhone");
            b_AddPhone.Name = "b_AddPhone";
            b_AddPhone.UseVisualStyleBackColor = true;
            b_AddPhone.Click += b_AddPhone_Click;
            // 
            // b_AddAddr
            // 
            resources.ApplyResources(b_AddAddr, "b_AddAddr");
            b_AddAddr.Name = "b_AddAddr";
            b_AddAddr.UseVisualStyleBackColor = true;
            b_AddAddr.Click += b_AddAddr_Click;
            // 
            // b_AddEmail
            // 
            resources.ApplyResources(b_AddEmail, "b_AddEmail");
            b_AddEmail.Name = "b_AddEmail";
            b_AddEmail.UseVisualStyleBackColor = true;
            b_AddEmail.Click += b_AddEmail_Click;
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // cb_Location
            // 
            cb_Location.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Location.FormattingEnabled = true;
            resources.ApplyResources(cb_Location, "cb_Location");
            cb_Location.Name = "cb_Location";
            cb_Location.SelectedIndexChanged += cb_Location_SelectedIndexChanged;
            // 
            // c_Active
            // 
            resources.ApplyResources(c_Active, "c_Active");
            c_Active.Checked = true;
            c_Active.CheckState = CheckState.Checked;
            c_Active.Name = "c_Active";
            c_Active.UseVisualStyleBackColor = true;
            c_Active.CheckedChanged += c_Active_CheckedChanged;
            // 
            // b_AddToCallList
            // 
            resources.ApplyResources(b_AddToCallList, "b_AddToCallList");
            b_AddToCallList.Name = "b_AddToCallList";
            b_AddToCallList.Click += b_AddToCallList_Click;
            // 
            // b_EditContactLinks
            // 
            resources.ApplyResources(b_EditContactLinks, "b_EditContactLinks");
            b_EditContactLinks.Name = "b_EditContactLinks";
            b_EditContactLinks.Click += b_EditContactLinks_Click;
            // 
            // EditContact
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(b_EditContactLinks);
            Controls.Add(b_AddToCallList);
            Controls.Add(c_Active);
            Controls.Add(cb_Location);
            Controls.Add(label7);
            Controls.Add(b_AddEmail);
            Controls.Add(b_AddAddr);
            Controls.Add(b_AddPhone);
            Controls.Add(b_GMOptions);
            Controls.Add(tb_Comments);
            Controls.Add(tb_Title);
            Controls.Add(tb_MName);
            Controls.Add(tb_FName);
            Controls.Add(tb_LName);
            Controls.Add(label6);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(panel1);
            Name = "EditContact";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
		}
		#endregion

		private string GetOwnerSQL
		{
			get
			{
				string ownerSql = "";
				switch( mOwner )
				{
				case PrimaryKey.EOwner.eClient:
					ownerSql = "FK_Clients=@Owner";
					break;
				case PrimaryKey.EOwner.eContract:
					ownerSql = "FK_Contracts=@Owner";
					break;
				case PrimaryKey.EOwner.eSite:
					ownerSql = "FK_Sites=@Owner";
					break;
				case PrimaryKey.EOwner.eBid:
					ownerSql = "FK_Bids=@Owner";
					break;
				default:
					throw new Exception( "Unsupported contact owner: " + mOwner.ToString() );
				}

				if( mOrigOwner != mOwner )
				{
					switch( mOrigOwner )
					{
					case PrimaryKey.EOwner.eClient:
						ownerSql += ",FK_Clients=NULL";
						break;
					case PrimaryKey.EOwner.eContract:
						ownerSql += ",FK_Contracts=NULL";
						break;
					case PrimaryKey.EOwner.eSite:
						ownerSql += ",FK_Sites=NULL";
						break;
					case PrimaryKey.EOwner.eBid:
						ownerSql += ",FK_Bids=NULL";
						break;
					}
				}
				return ownerSql;
			}
		}

		/// <summary>
		/// Update an existing contact in the database
		/// </summary>
		private void UpdateContact()
		{
			// Only a primary link moves the contacts row's own owner columns; a non-primary link
			// changes just the contact_links row.
			bool updateOwner = ( mLinkOptions & ContactLink.EOptions.Primary ) != 0;

			string updateOwnerSql = updateOwner ? GetOwnerSQL + "," : "";

			string sql = "UPDATE contacts " +
						 "SET " + updateOwnerSql + "FName=@FName, LName=@LName, MName=@MName, Title=@Title, Comments=@Comments, Active=@Active " +
						 "WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery( mConnMgr, sql );
			if( updateOwner )
				mOwnerKey.AddWhereParms( nq, "@Owner" );
			nq.AddInputParameter( "@FName", tb_FName.Text );
			nq.AddInputParameter( "@LName", tb_LName.Text );
			nq.AddInputParameter( "@MName", tb_MName.Text );
			nq.AddInputParameter( "@Title", tb_Title.Text );
			nq.AddInputParameter( "@Comments", tb_Comments.Text );
			nq.AddInputParameter( "@Active", c_Active.Checked );
			mContactKey.AddWhereParms( nq );
			nq.Run();
			nq.Close();

			// The foreach casts each panel1 child to ItemBaseForm, so every control placed there
			// must derive from it.
			foreach( ItemBaseForm control in panel1.Controls )
			{
				control.Save( mConnMgr, mContactKey, ItemBaseForm.ELinkTable.eContacts );
			}

			// Saved after the contacts row so the link refers to the current key and owner.
			SaveContactLink();

			mDirty = false;
		}

		/// <summary>
		/// Create a new contact in the database
		/// </summary>
		private void SaveNewContact()
		{
			// Unlike UpdateContact, an insert writes the owner columns whatever the link options
			// are.
			string sql = "INSERT contacts " +
				"SET " + GetOwnerSQL + ",FName=@FName, LName=@LName, MName=@MName, Title=@Title, Comments=@Comments, Active=@Active";
			NonQuery nq = new NonQuery( mConnMgr, sql );
			nq.AddInputParameter( "@Owner", mOwnerKey );
			nq.AddInputParameter( "@FName", tb_FName.Text );
			nq.AddInputParameter( "@LName", tb_LName.Text );
			nq.AddInputParameter( "@MName", tb_MName.Text );
			nq.AddInputParameter( "@Title", tb_Title.Text );
			nq.AddInputParameter( "@Comments", tb_Comments.Text );
			nq.AddInputParameter( "@Active", c_Active.Checked );
			// The returned key must be stored before the child controls and link are saved, since
			// both use it as their foreign key.
			mContactKey = nq.Run( "contacts" );
			nq.Close();

			foreach( ItemBaseForm control in panel1.Controls )
			{
				control.Save( mConnMgr, mContactKey, ItemBaseForm.ELinkTable.eContacts );
			}

			SaveContactLink();

			mDirty = false;
		}

		private void SaveContactLink()
		{
			// INSERT and UPDATE share one SET column list; only the update gets a WHERE on the
			// link key.
			string sql = ( mContactLinkKey == null ? "INSERT" : "UPDATE" ) + " contact_links SET " +
				"FK_Contacts=@FK_Contacts, FK_LinkLoc=@FK_LinkLoc, FO_LinkLoc=@FO_LinkLoc, LinkOptions=@LinkOptions";
			if( mContactLinkKey != null )
				sql += " WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery( mConnMgr, sql );
			if( mContactLinkKey != null )
				mContactLinkKey.AddWhereParms( nq );
			nq.AddInputParameter( "@FK_Contacts", mContactKey );
			nq.AddInputParameter( "@FK_LinkLoc", mOwnerKey );
			nq.AddInputParameter( "@FO_LinkLoc", (object)mOwner );
			nq.AddInputParameter( "@LinkOptions", (int)mLinkOptions );
			// The key returned by Run replaces mContactLinkKey; once it is non-null, later calls
			// take the UPDATE branch.
			mContactLinkKey = nq.Run( mContactLinkKey );
			nq.Close();
		}

		private void b_Save_Click( object sender, EventArgs e )
		{
			// When nothing is dirty the dialog still closes with OK, without writing.
			if( mDirty )
			{
				if( mContactKey == null )
				{
					// Insert a new contact record into the database
					SaveNewContact();
				}
				else if( mDirty )
				{
					// Update to make any changes
					UpdateContact();
				}
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void tb_Title_TextChanged( object sender, EventArgs e )
		{
			mDirty = true;
		}

		private void tb_LName_TextChanged( object sender, EventArgs e )
		{
			mDirty = true;
		}

		private void tb_FName_TextChanged( object sender, EventArgs e )
		{
			mDirty = true;
		}

		private void tb_MName_TextChanged( object sender, EventArgs e )
		{
			mDirty = true;
		}

		private void tb_Comments_TextChanged( object sender, EventArgs e )
		{
			mDirty = true;
		}

		private void c_Active_CheckedChanged( object sender, EventArgs e )
		{
			mDirty = true;
		}

		private void b_GMOptions_Click( object sender, EventArgs e )
		{
			// The options dialog needs a stored contact key, so a new contact is inserted first;
			// that clears mDirty, so Save only writes again after a later change.
			if( mContactKey == null )
			{
				// Insert a new contact record into the database
				SaveNewContact();
			}

			GM_ContactOptions options = new GM_ContactOptions( mConnMgr, mContactKey );
			options.ShowDialog( this );
		}

		private void b_AddPhone_Click( object sender, EventArgs e )
		{
			AddPhoneNum( false );
		}

		private void b_AddAddr_Click( object sender, EventArgs e )
		{
			AddAddress( false );
		}

		private void b_AddEmail_Click( object sender, EventArgs e )
		{
			AddEmail( false );
		}

		private void cb_Location_SelectedIndexChanged( object sender, EventArgs e )
		{
			// Skips selections made by LoadLocations, which runs with the combo disabled.
			if( !cb_Location.Enabled )
				return;

			mDirty = true;
			PKListItem selItem = (PKListItem)cb_Location.SelectedItem;
			mOwnerKey = selItem.Key;
			// The item's generic type gives the owner type for the selected key.
			if( selItem is PKListItem<Client> )
				mOwner = PrimaryKey.EOwner.eClient;
			else if( selItem is PKListItem<Contract> )
				mOwner = PrimaryKey.EOwner.eContract;
			else if( selItem is PKListItem<Site> )
				mOwner = PrimaryKey.EOwner.eSite;
		}

		private void b_AddToCallList_Click( object sender, EventArgs e )
		{
			// Passes mContactKey as it stands, which is null until the contact has been saved.
			HQ.SpecialDialogs.CallList.DoAddToCallList( mConnMgr, PrimaryKey.EOwner.eContact, mContactKey );
		}

		private void b_EditContactLinks_Click(object sender, EventArgs e)
		{
			// The link editor takes both keys, so the contact and its link are stored first when
			// missing; SaveNewContact also saves the link.
			if(mContactKey == null)
			{
				SaveNewContact();
			}
			else if(mContactLinkKey == null)
			{
				SaveContactLink();
			}

			EditContactLinks selector = new EditContactLinks( mConnMgr, mContactKey, mContactLinkKey );
			// Cancel, or no modified link, leaves options and location unchanged.
			if(selector.ShowDialog(this) == DialogResult.Cancel)
				return;

			var selectedLink = selector.ModifiedLink;
			if(selectedLink == null)
				return;

			mLinkOptions = selectedLink.Data.Options;

			// Set Location
			Func<PrimaryKey, PrimaryKey.EOwner, bool> setLoc = (key, ow) =>
			{
				if(key != null)
				{
					mOwner = ow;
					mOwnerKey = key;
				}

				return key != null;
			};

			// The most specific non-null key wins: site, then contract, then client; the && stops
			// after the first match.
			if(!setLoc(selectedLink.Data.SiteKey, PrimaryKey.EOwner.eSite) &&
				!setLoc(selectedLink.Data.ContractKey, PrimaryKey.EOwner.eContract))
			{
				setLoc(selectedLink.Data.ClientKey, PrimaryKey.EOwner.eClient);
			}

			// Rebuilds the combo for the new owner and selects it there; because the combo is
			// disabled during that, the selection does not pass through
			// cb_Location_SelectedIndexChanged.
			LoadLocations();
		}
	}
}
