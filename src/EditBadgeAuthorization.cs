/*
 * Edits one badge authorization for a client and contract in a dialog, either a new one (null
 * authorization key) or an existing one loaded from badge_clientauth. The constructor fills the
 * controls from the database, and the badge-type, color and subcontractor handlers adjust them
 * while the user edits. Saving writes the main row first; the email and fax report-via links and
 * the EAC test code are then written against the resulting authorization key. mColor and
 * mSettingColor tie the color combo, the swatch and the color dialog together so that changing one
 * from code does not start the others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Summary description for EditBadgeAuthorization.
	/// </summary>
	public class EditBadgeAuthorization : System.Windows.Forms.Form
	{
		private ComboBox cb_BadgeType;
		private Label label1;
		private Label label2;
		private Button b_Save;
		private Button b_Cancel;
		private DateTimePicker dt_EffDate;
		private CheckBox cb_Suspended;
		private TextBox t_Comments;		
		private Label label3;
		private Label label4;
		private ColumnHeader ch_EName;
		private ColumnHeader ch_EAddr;
		private ColumnHeader ch_FName;
		private ColumnHeader ch_FAddr;
		private ListView lv_ReportViaEmail;
		private ListView lv_ReportViaFax;
		private CheckBox cb_Prepay;		
		private CheckBox c_SendFiles;
		private CheckBox c_BillSub;
		private CheckBox c_Explain;
		private Label label5;
		private ComboBox cb_Color;
		private ColorDialog colorDialog1;
		private PictureBox pb_Color;
		private Label label6;
		private TextBox t_Exp;
		private ComboBox cb_ExpUnits;
		private Button b_Subcontractor;
		private Label l_Subcontractor;
		private CheckBox c_AltText;
		private TextBox t_AltText;
		private CheckBox c_AltTextOverride;
		private CheckBox c_AssignEAC;
		private CheckBox c_IncludeSub;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private ConnMgr mConnMgr;
		private PrimaryKey mClientKey;
		private PrimaryKey mContractKey;
		private PrimaryKey mAuthKey;

		/// <summary>
		/// Default alternate client; null means none, and it is saved as DefAltClient.
		/// </summary>
		private PrimaryKey mSubcontractor;
        /// <summary>
        /// Code read from testcodes; non-null means this authorization already has one, which
        /// HandleEAC compares against the checkbox.
        /// </summary>
        private string mEAC;
        /// <summary>
        /// Chosen badge color; null means no color, shown as combo index 0.
        /// </summary>
        private Color? mColor;
		/// <summary>
		/// Guard raised while code changes the color combo or swatch, so
		/// cb_Color_SelectedIndexChanged and pb_Color_Click return at once instead of reacting to
		/// those changes.
		/// </summary>
		private bool mSettingColor;

		/// <summary>
		/// A null inAuthKey selects new-record mode (PrepareForNew); otherwise the stored record is
		/// loaded. The list views get checkboxes before loading because the loaders set Checked on
		/// their items.
		/// </summary>
		public EditBadgeAuthorization( ConnMgr inConnMgr, PrimaryKey inClientKey, PrimaryKey inAuthKey, PrimaryKey inContractKey )
		{
			InitializeComponent();
			
			new DigitFilter( t_Exp );
			
			lv_ReportViaEmail.CheckBoxes = true;
			lv_ReportViaFax.CheckBoxes = true;

			mConnMgr = inConnMgr;
			mClientKey = inClientKey;
			mContractKey = inContractKey;
			mAuthKey = inAuthKey;

			if( mAuthKey == null )
			{
				PrepareForNew();
			}
			else
			{
				LoadData();
			}
		}

		public PrimaryKey AuthKey
		{
			get
			{
				return mAuthKey;
			}
		}

		public string BadgeTypeName
		{
			get
			{
				return cb_BadgeType.Text;
			}
		}

		public PrimaryKey BadgeType
		{
			get
			{
				// Needs a selected badge type: the unboxing cast fails when SelectedValue is null.
				return new PrimaryKey( (long)cb_BadgeType.SelectedValue, PrimaryKey.EOwner.eUnknown );
			}
		}

		public bool Suspended
		{
			get
			{
				return cb_Suspended.Checked;
			}
		}

		public string Comments
		{
			get
			{
				return t_Comments.Text;
			}
		}

		public DateTime EffectiveDate
		{
			get
			{
				return dt_EffDate.Value;
			}
		}

		/// <summary>
		/// Falls back to 1 when the text or the unit is missing. Otherwise int.Parse runs on the
		/// raw text and throws if that text is not a number.
		/// </summary>
		public int ExpDur
		{
			get
			{
				if( t_Exp.Text.Length == 0 || cb_ExpUnits.SelectedIndex < 0 )
				{
					return 1;
				}

				return int.Parse( t_Exp.Text );
			}
		}

		public Badges.EExpUnits ExpUnits
		{
			get
			{
				if( t_Exp.Text.Length == 0 || cb_ExpUnits.SelectedIndex < 0 )
				{
					return Badges.EExpUnits.eYears;
				}
				else
				{
					// The unit combo's index maps straight onto the enum, so the combo items must
					// stay in the enum's order.
					return (Badges.EExpUnits)cb_ExpUnits.SelectedIndex;
				}
			}
		}

		/// <summary>
		/// Fills the email list from every email of a contact tied to the client or the contract.
		/// The left join gives one row per report-via link, for any authorization, so the same
		/// email can come back several times; the loop keeps one item per email and checks it only
		/// when a link belongs to this authorization.
		/// </summary>
		protected void LoadEmailContacts()
		{
			string query = "SELECT emails.PK_Index,emails.Descr,contacts.FName,contacts.LName,contacts.Title,contacts.Active, emails.Address, badge_reportvia.PK_Index AS ReportVia, badge_reportvia.FK_ClientAuth AS ClientAuth " +
				" FROM contacts INNER JOIN emails ON emails.FK_Contacts=contacts.PK_Index LEFT JOIN badge_reportvia ON badge_reportvia.FK_Emails=emails.PK_Index" +
				" WHERE contacts.FK_Clients=@FK_Clients OR contacts.FK_Contracts=@FK_Contracts ORDER BY ReportVia DESC";
			
			Query q = new Query( mConnMgr, query, "contacts", false );
			mClientKey.AddWhereParms( q, "@FK_Clients" );
			q.AddInputParameter( "@FK_Contracts", mContractKey );
			DataTable t = q.Run();
			q.Close();

			foreach( DataRow r in t.Rows )
			{
				PrimaryKey authKey = null;

				if( !r.IsNull( "ClientAuth" ) )
				{
					authKey = new PrimaryKey( r, "ClientAuth", PrimaryKey.EOwner.eUnknown );
				}

				string name = ( r[ "LName" ] as string ) + ", " + ( r[ "FName" ] as string );

				if( name.Length == 2 )	// Only ", "
				{
					name = r[ "Title" ] as string;
				}

				string detail = null;

				if( !r.IsNull( "Address" ) )
				{
					detail = ( r[ "Descr" ] as string ) + ": " + ( r[ "Address" ] as string );
				}

				if( detail != null && detail.Length > 0 )
				{
					bool checkIt = false;
					PrimaryKey reportViaKey = null;

					// With no authorization key nothing is checked, so a new authorization starts
					// with an empty selection.
					if( !r.IsNull( "ReportVia" ) && mAuthKey != null && authKey == mAuthKey )
					{
						reportViaKey = new PrimaryKey( r, "ReportVia", PrimaryKey.EOwner.eUnknown );
						checkIt = true;
					}

					bool active = Query.ExtractBool( r, "Active", false );
					PrimaryKey contactKey = new PrimaryKey( r, PrimaryKey.EOwner.eUnknown );

					// A repeat of an email already listed is never added again; it only marks the
					// existing item checked and records the link key when this row's link belongs
					// to this authorization.
					foreach( PKListItem< PrimaryKey > item in lv_ReportViaEmail.Items )
					{
						if( item.Key == contactKey )
						{
							if( checkIt )
							{
								item.Checked = true;
								item.Data = reportViaKey;

								if( !active )
								{
									item.ForeColor = Color.Gray;
								}
							}

							// We don't need to add this, because it is a duplicate.

							active = false;

							break;
						}
					}

					// Inactive contacts are added only through this path, so an email whose first
					// row is inactive never appears.
					if( active )
					{
						PKListItem< PrimaryKey > toAdd = new PKListItem< PrimaryKey >( r, new string[] { name, detail } );
						toAdd.Data = reportViaKey;
						toAdd.Checked = checkIt;

						lv_ReportViaEmail.Items.Add( toAdd );
					}
				}
			}
		}

		/// <summary>
		/// Fills the fax list from phone numbers of contacts tied to the client or contract. Unlike
		/// the email loader, there is no duplicate check and the link's authorization is not
		/// selected or compared.
		/// </summary>
		protected void LoadFaxContacts()
		{
			string query = "SELECT phonenums.PK_Index,phonenums.Descr,contacts.FName,contacts.LName,contacts.Title,phonenums.Number,badge_reportvia.PK_Index AS ReportVia,contacts.Active" +
				" FROM contacts INNER JOIN phonenums ON phonenums.FK_Contacts=contacts.PK_Index LEFT JOIN badge_reportvia ON badge_reportvia.FK_PhoneNums=phonenums.PK_Index" +
				" WHERE contacts.FK_Clients=@FK_Clients OR contacts.FK_Contracts=@FK_Contracts";
			
			Query q = new Query( mConnMgr, query, "contacts", false );
			mClientKey.AddWhereParms( q, "@FK_Clients" );
			q.AddInputParameter( "@FK_Contracts", mContractKey );
			DataTable t = q.Run();
			q.Close();

			foreach( DataRow r in t.Rows )
			{
				string name = ( r[ "LName" ] as string ) + ", " + ( r[ "FName" ] as string );

				if( name.Length == 2 )	// Only ", "
				{
					name = r[ "Title" ] as string;
				}

				string detail = null;

				if( !r.IsNull( "Number" ) )
				{
					detail = ( r[ "Descr" ] as string ) + ": " + ( r[ "Number" ] as string );
				}

				if( detail != null && detail.Length > 0 )
				{
					bool active = Query.ExtractBool( r, "Active", false );

					PKListItem< PrimaryKey > toAdd =  new PKListItem< PrimaryKey >( r, new string[] { name, detail } );

					// A row with a link is shown checked and kept even for an inactive contact,
					// which is drawn in gray; Data keeps the link key so SaveFaxContacts can
					// delete it.
					if( !r.IsNull( "ReportVia" ) )
					{
						if( !active )
						{
							toAdd.ForeColor = Color.Gray;
							active = true;
						}

						toAdd.Data = new PrimaryKey( r, "ReportVia", PrimaryKey.EOwner.eUnknown );
						toAdd.Checked = true;
					}

					if( active )
					{
						lv_ReportViaFax.Items.Add( toAdd );
					}
				}
			}
		}

		/// <summary>
		/// Offers only active badge types and resets the other controls to their new-record values
		/// before loading the contact lists.
		/// </summary>
		protected void PrepareForNew()
		{
			string query = "SELECT badgetypes.Descr,badgetypes.PK_Index FROM badgetypes WHERE Active=@Active ORDER BY Descr";

			Query q = new Query( mConnMgr, query, "badgetypes", false );
			q.AddInputParameter( "@Active", true );
			DataTable t = q.Run();
			q.Close();

			cb_BadgeType.DisplayMember = "Descr";
			cb_BadgeType.ValueMember = "PK_Index";
			// Assigning the data source can select the first badge type and run
			// cb_BadgeType_SelectedIndexChanged; the resets that follow come after it, so they
			// replace any color, expiry and bill-to-sub defaults it filled in.
			cb_BadgeType.DataSource = t;

			dt_EffDate.Value = DateTime.Today;
			dt_EffDate.Checked = true;
			cb_Suspended.Checked = false;
			cb_Prepay.Checked = false;

			c_BillSub.Checked = false;
			c_SendFiles.Checked = false;
			c_Explain.Checked = false;
			cb_Color.SelectedIndex = 0;
			t_Exp.Text = "1";
			// Index 3 is the Years entry, so a new authorization defaults to one year.
			cb_ExpUnits.SelectedIndex = 3;

			LoadEmailContacts();
			LoadFaxContacts();
		}

		/// <summary>
		/// Loads the stored authorization into the controls. When no row matches the key it returns
		/// early, leaving the controls as built and the contact lists empty.
		/// </summary>
		protected void LoadData()
		{
			string query = "SELECT badge_clientauth.EffectiveDate, badge_clientauth.Suspended, badge_clientauth.Prepay, badge_clientauth.SendFiles, badge_clientauth.BillToSub, badge_clientauth.UseExplanation,badge_clientauth.Comments,badge_clientauth.FK_BadgeTypes AS BadgeType, badge_clientauth.Color, badgetypes.Descr,badge_clientauth.ExpDur, badge_clientauth.ExpUnits, badge_clientauth.DefAltClient, clients.Name AS AltClientName,badge_clientauth.AltText, badge_clientauth.AllowAltTextOverride, badge_clientauth.IncludeSub,testcodes.Code AS EAC" +
				" FROM badge_clientauth INNER JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index LEFT JOIN testcodes ON testcodes.FK_BadgeClientAuth=badge_clientauth.PK_Index" +
				" LEFT JOIN clients ON badge_clientauth.DefAltClient=clients.PK_Index WHERE badge_clientauth." + PrimaryKey.WhereClause;

			Query q = new Query( mConnMgr, query, "badge_clientauth", false );
			mAuthKey.AddWhereParms( q );
			DataTable t = q.Run();
			q.Close();

			if( t.Rows.Count == 0 )
			{
				return;
			}

			DataRow r = t.Rows[ 0 ];

			cb_BadgeType.DisplayMember = "Descr";
			cb_BadgeType.ValueMember = "BadgeType";
			// The combo is bound to the one-row result itself, so it can show only the stored
			// badge type, and it is disabled so the type cannot change. The stored fields copied
			// below are set after the binding, so they win over any defaults the badge-type
			// handler applied.
			cb_BadgeType.DataSource = t;
			cb_BadgeType.Enabled = false;

			if( r.IsNull( "EffectiveDate" ) )
			{
				dt_EffDate.Checked = false;
			}
			else
			{
				dt_EffDate.Checked = true;
				dt_EffDate.Value = (DateTime)( r[ "EffectiveDate" ] );
			}

			cb_Suspended.Checked = Query.ExtractBool( r, "Suspended", false );
			cb_Prepay.Checked = Query.ExtractBool( r, "Prepay", false );
			c_SendFiles.Checked = Query.ExtractBool( r, "SendFiles", false );
			c_BillSub.Checked = Query.ExtractBool( r, "BillToSub", false );
			// A null AltText means no alternate text; a non-null value, even empty, checks the
			// box.
			c_AltText.Checked = !r.IsNull( "AltText" );
			t_AltText.Text = r[ "AltText" ] as string;
			c_AltTextOverride.Checked = Query.ExtractBool( r, "AllowAltTextOverride", false );
			c_Explain.Checked = Query.ExtractBool( r, "UseExplanation", false );
			c_IncludeSub.Checked = Query.ExtractBool( r, "IncludeSub", false );

			mEAC = r[ "EAC" ] as string;
			// The left join on testcodes gives a null EAC when no code is stored.
			c_AssignEAC.Checked = mEAC != null;

			if( !r.IsNull( "DefAltClient" ) )
			{
				mSubcontractor = new PrimaryKey( r, "DefAltClient", PrimaryKey.EOwner.eUnknown );
				l_Subcontractor.Text = r[ "AltClientName" ] as string;
			}

			// ExpDur is read only when ExpUnits is present; units are stored as a byte and must be
			// unboxed as byte before widening.
			if( !r.IsNull( "ExpUnits" ) )
			{
				t_Exp.Text = ( ( int )r[ "ExpDur" ] ).ToString();
				cb_ExpUnits.SelectedIndex = ( int )( byte )r[ "ExpUnits" ];
			}

			if( !r.IsNull( "Comments" ) )
			{
				t_Comments.Text = r[ "Comments" ] as string;
			}

			if( !r.IsNull( "Color" ) )
			{
				// The stored value is the signed ARGB integer written by b_Save_Click.
				SetupColor( ( int )r[ "Color" ] );
			}

			LoadEmailContacts();
			LoadFaxContacts();
		}

		/// <summary>
		/// Shows a color in both the combo and the swatch, raising mSettingColor so the combo's
		/// change handler does not treat this as a user pick.
		/// </summary>
		protected void SetupColor( int? inColor )
		{
			mSettingColor = true;

			if( inColor == null )
			{
				cb_Color.SelectedIndex = 0;
				pb_Color.BackColor = Color.FromArgb( 0 );
			}
			else
			{
				// We need a match to the type.

				int inColorVal = ( int )inColor;

				mColor = Color.FromArgb( inColorVal );

				// Colors are compared by ARGB value, so a stored opaque Salmon selects index 1
				// even though the Color was built from a number and not from the named color.
				if( mColor.Value.ToArgb() == Color.Salmon.ToArgb() )
				{
					cb_Color.SelectedIndex = 1;
				}
				else if( mColor.Value.ToArgb() == Color.LightGreen.ToArgb() )
				{
					cb_Color.SelectedIndex = 2;
				}
				else if( mColor.Value.ToArgb() == Color.LightBlue.ToArgb() )
				{
					cb_Color.SelectedIndex = 3;
				}
				else if( mColor.Value.ToArgb() == Color.Yellow.ToArgb() )
				{
					cb_Color.SelectedIndex = 4;
				}
				else if( mColor.Value.ToArgb() == Color.Orange.ToArgb() )
				{
					cb_Color.SelectedIndex = 5;
				}
				else if( mColor.Value.ToArgb() == Color.LightGray.ToArgb() )
				{
					cb_Color.SelectedIndex = 6;
				}
				else
				{
					// Any other color is shown as the custom entry, index 7.
					cb_Color.SelectedIndex = 7;
				}

				pb_Color.BackColor = ( Color )mColor;
			}

			mSettingColor = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the controls from resources and wires the event handlers: badge type change,
		/// Save, explanation and alt-text toggles, color combo change, swatch double-click and
		/// subcontractor button. Cancel closes through its DialogResult.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EditBadgeAuthorization));
			this.cb_BadgeType = new ComboBox();
			this.dt_EffDate = new DateTimePicker();
			this.cb_Suspended = new CheckBox();
			this.t_Comments = new TextBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.b_Save = new Button();
			this.b_Cancel = new Button();
			this.label3 = new Label();
			this.lv_ReportViaEmail = new ListView();
			this.ch_EName = new ColumnHeader();
			this.ch_EAddr = new ColumnHeader();
			this.label4 = new Label();
			this.lv_ReportViaFax = new ListView();
			this.ch_FName = new ColumnHeader();
			this.ch_FAddr = new ColumnHeader();
			this.cb_Prepay = new CheckBox();
			this.c_SendFiles = new CheckBox();
			this.c_BillSub = new CheckBox();
			this.c_Explain = new CheckBox();
			this.label5 = new Label();
			this.cb_Color = new ComboBox();
			this.colorDialog1 = new ColorDialog();
			this.pb_Color = new PictureBox();
			this.label6 = new Label();
			this.t_Exp = new TextBox();
			this.cb_ExpUnits = new ComboBox();
			this.b_Subcontractor = new Button();
			this.l_Subcontractor = new Label();
			this.c_AltText = new CheckBox();
			this.t_AltText = new TextBox();
			this.c_AltTextOverride = new CheckBox();
			this.c_AssignEAC = new CheckBox();
			this.c_IncludeSub = new CheckBox();
			((ISupportInitialize)(this.pb_Color)).BeginInit();
			this.SuspendLayout();
			// 
			// cb_BadgeType
			// 
			resources.ApplyResources(this.cb_BadgeType, "cb_BadgeType");
			this.cb_BadgeType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_BadgeType.Name = "cb_BadgeType";
			this.cb_BadgeType.SelectedIndexChanged += new EventHandler(this.cb_BadgeType_SelectedIndexChanged);
			// 
			// dt_EffDate
			// 
			resources.ApplyResources(this.dt_EffDate, "dt_EffDate");
			this.dt_EffDate.Format = DateTimePickerFormat.Short;
			this.dt_EffDate.Name = "dt_EffDate";
			// 
			// cb_Suspended
			// 
			resources.ApplyResources(this.cb_Suspended, "cb_Suspended");
			this.cb_Suspended.Name = "cb_Suspended";
			// 
			// t_Comments
			// 
			this.t_Comments.AcceptsReturn = true;
			this.t_Comments.AcceptsTab = true;
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// lv_ReportViaEmail
			// 
			resources.ApplyResources(this.lv_ReportViaEmail, "lv_ReportViaEmail");
			this.lv_ReportViaEmail.Columns.AddRange(new ColumnHeader[] {
            this.ch_EName,
            this.ch_EAddr});
			this.lv_ReportViaEmail.FullRowSelect = true;
			this.lv_ReportViaEmail.Name = "lv_ReportViaEmail";
			this.lv_ReportViaEmail.UseCompatibleStateImageBehavior = false;
			this.lv_ReportViaEmail.View = View.Details;
			// 
			// ch_EName
			// 
			resources.ApplyResources(this.ch_EName, "ch_EName");
			// 
			// ch_EAddr
			// 
			resources.ApplyResources(this.ch_EAddr, "ch_EAddr");
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// lv_ReportViaFax
			// 
			resources.ApplyResources(this.lv_ReportViaFax, "lv_ReportViaFax");
			this.lv_ReportViaFax.Columns.AddRange(new ColumnHeader[] {
            this.ch_FName,
            this.ch_FAddr});
			this.lv_ReportViaFax.FullRowSelect = true;
			this.lv_ReportViaFax.Name = "lv_ReportViaFax";
			this.lv_ReportViaFax.UseCompatibleStateImageBehavior = false;
			this.lv_ReportViaFax.View = View.Details;
			// 
			// ch_FName
			// 
			resources.ApplyResources(this.ch_FName, "ch_FName");
			// 
			// ch_FAddr
			// 
			resources.ApplyResources(this.ch_FAddr, "ch_FAddr");
			// 
			// cb_Prepay
			// 
			resources.ApplyResources(this.cb_Prepay, "cb_Prepay");
			this.cb_Prepay.Name = "cb_Prepay";
			// 
			// c_SendFiles
			// 
			resources.ApplyResources(this.c_SendFiles, "c_SendFiles");
			this.c_SendFiles.Name = "c_SendFiles";
			// 
			// c_BillSub
			// 
			resources.ApplyResources(this.c_BillSub, "c_BillSub");
			this.c_BillSub.Name = "c_BillSub";
			// 
			// c_Explain
			// 
			resources.ApplyResources(this.c_Explain, "c_Explain");
			this.c_Explain.Name = "c_Explain";
			this.c_Explain.CheckedChanged += new EventHandler(this.c_Explain_CheckedChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// cb_Color
			// 
			resources.ApplyResources(this.cb_Color, "cb_Color");
			this.cb_Color.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_Color.FormattingEnabled = true;
			this.cb_Color.Items.AddRange(new object[] {
            resources.GetString("cb_Color.Items"),
            resources.GetString("cb_Color.Items1"),
            resources.GetString("cb_Color.Items2"),
            resources.GetString("cb_Color.Items3"),
            resources.GetString("cb_Color.Items4"),
            resources.GetString("cb_Color.Items5"),
            resources.GetString("cb_Color.Items6"),
            resources.GetString("cb_Color.Items7")});
			this.cb_Color.Name = "cb_Color";
			this.cb_Color.SelectedIndexChanged += new EventHandler(this.cb_Color_SelectedIndexChanged);
			// 
			// pb_Color
			// 
			resources.ApplyResources(this.pb_Color, "pb_Color");
			this.pb_Color.BackColor = Color.Blue;
			this.pb_Color.BorderStyle = BorderStyle.Fixed3D;
			this.pb_Color.Name = "pb_Color";
			this.pb_Color.TabStop = false;
			this.pb_Color.DoubleClick += new EventHandler(this.pb_Color_Click);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// t_Exp
			// 
			resources.ApplyResources(this.t_Exp, "t_Exp");
			this.t_Exp.Name = "t_Exp";
			// 
			// cb_ExpUnits
			// 
			resources.ApplyResources(this.cb_ExpUnits, "cb_ExpUnits");
			this.cb_ExpUnits.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_ExpUnits.FormattingEnabled = true;
			this.cb_ExpUnits.Items.AddRange(new object[] {
            resources.GetString("cb_ExpUnits.Items"),
            resources.GetString("cb_ExpUnits.Items1"),
            resources.GetString("cb_ExpUnits.Items2"),
            resources.GetString("cb_ExpUnits.Items3")});
			this.cb_ExpUnits.Name = "cb_ExpUnits";
			// 
			// b_Subcontractor
			// 
			resources.ApplyResources(this.b_Subcontractor, "b_Subcontractor");
			this.b_Subcontractor.Name = "b_Subcontractor";
			this.b_Subcontractor.Click += new EventHandler(this.b_Subcontractor_Click);
			// 
			// l_Subcontractor
			// 
			resources.ApplyResources(this.l_Subcontractor, "l_Subcontractor");
			this.l_Subcontractor.Name = "l_Subcontractor";
			// 
			// c_AltText
			// 
			resources.ApplyResources(this.c_AltText, "c_AltText");
			this.c_AltText.Name = "c_AltText";
			this.c_AltText.CheckedChanged += new EventHandler(this.c_AltText_CheckedChanged);
			// 
			// t_AltText
			// 
			resources.ApplyResources(this.t_AltText, "t_AltText");
			this.t_AltText.Name = "t_AltText";
			// 
			// c_AltTextOverride
			// 
			resources.ApplyResources(this.c_AltTextOverride, "c_AltTextOverride");
			this.c_AltTextOverride.Name = "c_AltTextOverride";
			// 
			// c_AssignEAC
			// 
			resources.ApplyResources(this.c_AssignEAC, "c_AssignEAC");
			this.c_AssignEAC.Name = "c_AssignEAC";
			// 
			// c_IncludeSub
			// 
			resources.ApplyResources(this.c_IncludeSub, "c_IncludeSub");
			this.c_IncludeSub.Name = "c_IncludeSub";
			// 
			// EditBadgeAuthorization
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_IncludeSub);
			this.Controls.Add(this.c_AssignEAC);
			this.Controls.Add(this.c_AltTextOverride);
			this.Controls.Add(this.t_AltText);
			this.Controls.Add(this.c_AltText);
			this.Controls.Add(this.l_Subcontractor);
			this.Controls.Add(this.b_Subcontractor);
			this.Controls.Add(this.cb_ExpUnits);
			this.Controls.Add(this.t_Exp);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.pb_Color);
			this.Controls.Add(this.cb_Color);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.c_Explain);
			this.Controls.Add(this.c_BillSub);
			this.Controls.Add(this.c_SendFiles);
			this.Controls.Add(this.cb_Prepay);
			this.Controls.Add(this.lv_ReportViaFax);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.lv_ReportViaEmail);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.t_Comments);
			this.Controls.Add(this.cb_Suspended);
			this.Controls.Add(this.dt_EffDate);
			this.Controls.Add(this.cb_BadgeType);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "EditBadgeAuthorization";
			this.ShowInTaskbar = false;
			((ISupportInitialize)(this.pb_Color)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Syncs email links with the checkboxes: a checked item with no link key gets a new row,
		/// an unchecked item with one has its row deleted, and unchanged items cost no query. It
		/// must run after the main row is saved, since it writes mAuthKey as FK_ClientAuth.
		/// </summary>
		protected void SaveEmailContacts()
		{
			string deleteQuery = "DELETE FROM badge_reportvia WHERE " + PrimaryKey.WhereClause;
			string addQuery = "INSERT INTO badge_reportvia SET FK_ClientAuth=@FK_ClientAuth,FK_EMails=@FK_Emails";
			NonQuery nq = new NonQuery( mConnMgr );

			foreach( PKListItem< PrimaryKey > item in lv_ReportViaEmail.Items )
			{
				if( item.Checked )
				{
					// Add it if we don't have it already.

					if( item.Data == null )
					{
						nq.Reset( addQuery );
						nq.AddInputParameter( "@FK_ClientAuth", mAuthKey );
						nq.AddInputParameter( "@FK_EMails", item.Key );
						nq.Run();
					}
				}
				else 
				{
					// Delete it if we have it already.

					if( item.Data != null )
					{
						nq.Reset( deleteQuery );
						item.Data.AddWhereParms( nq );
						nq.Run();
					}
				}

			}

			nq.Close();
		}

		/// <summary>
		/// Same add-or-delete sync as SaveEmailContacts, for phone numbers.
		/// </summary>
		protected void SaveFaxContacts()
		{
			string deleteQuery = "DELETE FROM badge_reportvia WHERE " + PrimaryKey.WhereClause;
			string addQuery = "INSERT INTO badge_reportvia SET FK_ClientAuth=@FK_ClientAuth,FK_PhoneNums=@FK_PhoneNums";
			NonQuery nq = new NonQuery( mConnMgr );

			foreach( PKListItem< PrimaryKey > item in lv_ReportViaFax.Items )
			{
				if( item.Checked )
				{
					// Add it if we don't have it already.

					if( item.Data == null )
					{
						nq.Reset( addQuery );
						nq.AddInputParameter( "@FK_ClientAuth", mAuthKey );
						nq.AddInputParameter( "@FK_PhoneNums", item.Key );
						nq.Run();
					}
				}
				else 
				{
					// Delete it if we have it already.

					if( item.Data != null )
					{
						nq.Reset( deleteQuery );
						item.Data.AddWhereParms( nq );
						nq.Run();
					}
				}

			}

			nq.Close();
		}

		/// <summary>
		/// Reconciles the EAC test code with its checkbox: keep the code when both agree, create
		/// one when newly checked, delete this authorization's codes when unchecked after having
		/// one. Needs mAuthKey, so it runs after the main save.
		/// </summary>
		protected void HandleEAC()
		{
			if( mEAC == null && !c_AssignEAC.Checked )
			{
				return;
			}

			if( mEAC != null && c_AssignEAC.Checked )
			{
				return;
			}
			else if( c_AssignEAC.Checked )
			{
				// We need to create a random number that doesn't already exist.

				bool found = false;
				mEAC = null;

				string query = "SELECT COUNT(*) FROM poly_auths WHERE EAC=@EAC";
				Query q = new Query( mConnMgr, query, "poly_auths", false );

				while( !found )
				{
					// GetInt32's upper bound is exclusive, so codes run from 100 to 998.
					mEAC = RandomNumberGenerator.GetInt32( 100, 999 ).ToString();
					
					q.Reset( query );
					q.AddInputParameter( "@EAC", mEAC );

					// Candidates are checked against poly_auths; the loop repeats until one is not
					// used there.
					found = ( q.ExecScalar() == 0 );
				}

				q.Close();

				if( found )
				{
					query = "INSERT testcodes SET FK_BadgeClientAuth=@FK_BadgeClientAuth, Code=@EAC";
					NonQuery nq = new NonQuery( mConnMgr, query );
					nq.AddInputParameter( "@FK_BadgeClientAuth", mAuthKey );
					nq.AddInputParameter( "@EAC", mEAC );
					nq.Run();
					nq.Close();
				}
			}
			else
			{
				string query = "DELETE FROM testcodes WHERE FK_BadgeClientAuth=@FK_BadgeClientAuth";
				NonQuery nq = new NonQuery( mConnMgr, query );
				nq.AddInputParameter( "@FK_BadgeClientAuth", mAuthKey );
				nq.Run();
				nq.Close();
			}
		}

		#region Event Handlers

		/// <summary>
		/// Checks the expiry entry, writes the badge_clientauth row, then the contact links and the
		/// EAC code, and closes with OK.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			int expDur = 1;
			int expUnits = cb_ExpUnits.SelectedIndex;

			try
			{
				// Non-numeric or empty text ends the save silently, leaving the dialog open.
				expDur = int.Parse( t_Exp.Text );
			}
			catch
			{
				return;
			}

			// Sanity checking.

			switch( expUnits )
			{
				case 0:	// Days
					break;
				case 1:	// Weeks
					break;
				case 2:	// Months
					break;
				case 3:	// Years
					break;
			}

			// A duration over 1825 asks for confirmation, and No keeps the dialog open unsaved.
			if( expDur > 1825 && MessageBox.Show( this, "The expiration period is greater than 5 years.  Do you want to continue with the selected value?", "Expiration?", MessageBoxButtons.YesNo ) == DialogResult.No )
			{
				return;
			}
			
			// The same SET list serves insert and update; only an update gets the key WHERE
			// clause.
			string query = ( mAuthKey == null ? "INSERT INTO" : "UPDATE" ) +
				" badge_clientauth SET FK_Clients=@FK_Clients, FK_Contracts=@FK_Contracts, FK_BadgeTypes=@FK_BadgeTypes, Suspended=@Suspended, Prepay=@Prepay," +
				"SendFiles=@SendFiles, BillToSub=@BilLToSub, UseExplanation=@UseExplanation, DefAltClient=@DefAltClient," +
                "EffectiveDate=@EffectiveDate, Comments=@Comments, Color=@Color, ExpDur=@ExpDur, ExpUnits=@ExpUnits," +
				"AltText=@AltText, AllowAltTextOverride=@AllowAltTextOverride, IncludeSub=@IncludeSub";

			if( mAuthKey != null )
			{
				query += " WHERE " + PrimaryKey.WhereClause;
			}

			NonQuery nq = new NonQuery( mConnMgr, query );

			if( mAuthKey != null )
			{
				mAuthKey.AddWhereParms( nq );
			}

			nq.AddInputParameter( "@FK_Clients", mClientKey );
			nq.AddInputParameter( "@FK_Contracts", mContractKey );
			nq.AddInputParameter( "@DefAltClient", mSubcontractor );
			nq.AddInputParameter( "@FK_BadgeTypes", cb_BadgeType.SelectedValue );
			nq.AddInputParameter( "@Suspended", cb_Suspended.Checked );
			nq.AddInputParameter( "@Prepay", cb_Prepay.Checked );
			nq.AddInputParameter( "@UseExplanation", c_Explain.Checked );
			nq.AddInputParameter( "@IncludeSub", c_IncludeSub.Checked );
			nq.AddInputParameter( "@SendFiles", c_SendFiles.Checked );
			nq.AddInputParameter( "@BillToSub", c_BillSub.Checked );
			nq.AddInputParameter( "@EffectiveDate", dt_EffDate.Value );
			// Unchecked alternate text stores null, which LoadData reads back as unchecked.
			nq.AddInputParameter( "@AltText", c_AltText.Checked ? t_AltText.Text : null );
			nq.AddInputParameter( "@AllowAltTextOverride", c_AltTextOverride.Checked );

			if( t_Comments.Text.Length == 0 )
			{
				nq.AddInputParameter( "@Comments", null );
			}
			else
			{
				nq.AddInputParameter( "@Comments", t_Comments.Text );
			}

			if( mColor == null )
			{
				nq.AddInputParameter( "@Color", null );
			}
			else
			{
				// We need an integer, but our color is 4 byte.

				int color = mColor.Value.ToArgb();
				// ToArgb packs alpha, red, green and blue into a signed int, so an opaque color is
				// negative: opaque white is -1, and widening to long keeps that value.
				nq.AddInputParameter( "@Color", (long)color );
			}

			// With no unit selected both expiry columns are stored as null.
			if( t_Exp.Text.Length == 0 || cb_ExpUnits.SelectedIndex < 0 )
			{
				nq.AddInputParameter( "@ExpDur", null );
				nq.AddInputParameter( "@ExpUnits", null );
			}
			else
			{
				nq.AddInputParameter( "@ExpDur", expDur );
				nq.AddInputParameter( "@ExpUnits", expUnits );
			}

			// The returned key replaces mAuthKey, and the link and EAC saves that follow use it as
			// their foreign key, so they must come after this call.
			mAuthKey = nq.Run( mAuthKey );
			nq.Close();

			SaveEmailContacts();
			SaveFaxContacts();

			HandleEAC();

			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion

		#region Standard form event handlers

		/// <summary>
		/// Turns a user pick into mColor: index 0 clears the color, 1 to 6 are fixed named colors,
		/// 7 opens the color dialog. The guard keeps code-driven selection changes from reaching
		/// here.
		/// </summary>
		private void cb_Color_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( mSettingColor )
			{
				return;
			}

			mSettingColor = true;

			switch( cb_Color.SelectedIndex )
			{
				case 0:
					mColor = null;
					break;
				case 1:
					mColor = Color.Salmon;
					break;
				case 2:
					mColor = Color.LightGreen;
					break;
				case 3:
					mColor = Color.LightBlue;
					break;
				case 4:
					mColor = Color.Yellow;
					break;
				case 5:
					mColor = Color.Orange;
					break;
				case 6:
					mColor = Color.LightGray;
					break;
				case 7:
					// The dialog starts at the current color when there is one.
					if( mColor != null )
					{
						colorDialog1.Color = ( Color )mColor;
					}
			
					// On cancel the combo stays on the custom entry while mColor and the swatch
					// keep their earlier values.
					if( colorDialog1.ShowDialog( this ) == DialogResult.Cancel )
					{
						mSettingColor = false;
						return;
					}

					mColor = colorDialog1.Color;
					break;
			}

			if( mColor == null )
			{
				pb_Color.BackColor = Color.FromArgb( 0 );
			}
			else
			{
				pb_Color.BackColor = ( Color )mColor;
			}

			mSettingColor = false;
		}

		/// <summary>
		/// Runs on a double-click of the swatch and lets the user pick any color through the
		/// dialog.
		/// </summary>
		private void pb_Color_Click(object sender, System.EventArgs e)
		{
			if( mSettingColor )
			{
				return;
			}

			mSettingColor = true;

			if( mColor != null )
			{
				colorDialog1.Color = ( Color )mColor;
			}
			
			if( colorDialog1.ShowDialog( this ) == DialogResult.Cancel )
			{
				mSettingColor = false;
				return;
			}

			mColor = colorDialog1.Color;
			pb_Color.BackColor = colorDialog1.Color;

			// Selecting the custom entry under the guard updates the combo without reopening the
			// dialog.
			cb_Color.SelectedIndex = 7;

			mSettingColor = false;
		}

		/// <summary>
		/// Lets the user choose the default alternate client from clients with status 200 and a
		/// non-empty prefix; cancelling keeps the current choice.
		/// </summary>
		private void b_Subcontractor_Click(object sender, System.EventArgs e)
		{
			string query = "SELECT PK_Index, Name FROM clients WHERE Status=@Status AND Prefix IS NOT NULL AND LENGTH(Prefix)>0 ORDER BY Name";
			Query q = new Query( mConnMgr, query, "clients", false );
			q.AddInputParameter( "@Status", 200 );
			DataTable t = q.Run();
			q.Close();

			PickSimple p = new PickSimple( mConnMgr, "Select Subcontractor", "Select the subcontractor for this badge:", "clients", new string[] { "Name" }, "{0}", "Subcontractor", false, t );

			if( p.ShowDialog( this ) == DialogResult.Cancel )
			{
				return;
			}

			mSubcontractor = p.Selection;
			l_Subcontractor.Text = p.SelectionName;
		}

		/// <summary>
		/// Applies the chosen badge type's defaults for subcontractor, color, expiry and
		/// bill-to-sub, and resets each to its plain value when the type gives none.
		/// </summary>
		private void cb_BadgeType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( cb_BadgeType.SelectedIndex < 0 )
			{
				return;
			}

			// The inner join to clients returns no row when the type has no default alternate
			// client, and then every default below falls back to its reset value.
			string query = "SELECT clients.Name, badgetypes.DefAltClient, badgetypes.DefColor, badgetypes.DefExpDur, badgetypes.DefExpUnits,badgetypes.DefBillToSub FROM badgetypes INNER JOIN clients ON badgetypes.DefAltClient=clients.PK_Index WHERE badgetypes.PK_Index=@PK_Index";
			Query q = new Query( mConnMgr, query, "clients", false );
			q.AddInputParameter( "@PK_Index", cb_BadgeType.SelectedValue );
			DataTable t = q.Run();
			q.Close();

			if( t.Rows.Count == 1 && !t.Rows[ 0 ].IsNull( "DefAltClient" ) )
			{
				l_Subcontractor.Text = t.Rows[ 0 ][ "Name" ] as string;
				mSubcontractor = new PrimaryKey( t.Rows[ 0 ][ "DefAltClient" ], PrimaryKey.EOwner.eUnknown );

				// A default alternate client equal to this authorization's own client is cleared.
				if( mSubcontractor == mClientKey )
				{
					l_Subcontractor.Text = "";
					mSubcontractor = null;
				}
			}
			else
			{
				l_Subcontractor.Text = "";
				mSubcontractor = null;
			}

			if( t.Rows.Count == 1 && !t.Rows[ 0 ].IsNull( "DefColor" ) )
			{
				SetupColor( ( int )( t.Rows[ 0 ][ "DefColor" ] ) );
			}
			else
			{
				SetupColor( null );
			}

			// Both duration and unit must be present; otherwise the expiry falls back to 1 on
			// index 3.
			if( t.Rows.Count == 1 && !t.Rows[ 0 ].IsNull( "DefExpDur" ) && !t.Rows[ 0 ].IsNull( "DefExpUnits" ) )
			{
				t_Exp.Text = ( ( int )( t.Rows[ 0 ][ "DefExpDur" ] ) ).ToString();
				cb_ExpUnits.SelectedIndex = ( int )( byte )t.Rows[ 0 ][ "DefExpUnits" ];
			}
			else
			{
				t_Exp.Text = "1";
				cb_ExpUnits.SelectedIndex = 3;
			}

			if( t.Rows.Count == 1 && !t.Rows[ 0 ].IsNull( "DefBillToSub" ) )
			{
				c_BillSub.Checked = Query.ExtractBool( t.Rows[ 0 ], "DefBillToSub", false );
			}
			else
			{
				c_BillSub.Checked = false;
			}
		}
		#endregion

		/// <summary>
		/// Turning on the explanation disables the alternate text controls; the text box is enabled
		/// only when alternate text is both enabled and checked.
		/// </summary>
		private void c_Explain_CheckedChanged(object sender, System.EventArgs e)
		{
			c_AltText.Enabled = !c_Explain.Checked;
			t_AltText.Enabled = c_AltText.Enabled && c_AltText.Checked;
			c_AltTextOverride.Enabled = c_AltText.Enabled;
		}

		/// <summary>
		/// Both the text box and the override box need alternate text enabled and checked.
		/// </summary>
		private void c_AltText_CheckedChanged(object sender, EventArgs e)
		{
			t_AltText.Enabled = c_AltText.Enabled && c_AltText.Checked;
			c_AltTextOverride.Enabled = c_AltText.Enabled && c_AltText.Checked;
		}
	}
}
