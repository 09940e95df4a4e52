/*
 * Edits one site record in a form that GetWindow opens as an MDI child. For an existing key it
 * fills the controls from the sites row and from that site's addresses, caller IDs, scheduling
 * requirements and posts. For a null key it copies the billing ID and start date from the contract
 * and proposes an unused three-digit PIN. Caller ID, post order and requirement changes stay in
 * in-memory lists until DoSave writes them, always after the sites row, so that a newly inserted
 * site key exists to serve as their foreign key. A static list of open forms lets GetWindow bring
 * forward the form that already edits a given key.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using HQ.Scheduling;


namespace HQ
{
	public class EditSite : Form
	{
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.TextBox t_BillingNum;
		private System.Windows.Forms.TextBox t_PIN;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel p_Addresses;
		private System.Windows.Forms.Button b_AddAddr;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_CallerID;
		private System.Windows.Forms.ComboBox cb_Status;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button b_Auths;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ListView lv_Posts;
		private System.Windows.Forms.Button b_AddPost;
		private System.Windows.Forms.Button b_EditPost;
		private System.Windows.Forms.Button b_PayRates;
		private System.Windows.Forms.Button b_DefShifts;
		private System.Windows.Forms.ColumnHeader ch_PostName;
		private System.Windows.Forms.CheckBox c_ShowAllPosts;
		private System.Windows.Forms.ColumnHeader ch_PostStart;
      private System.Windows.Forms.ColumnHeader ch_PostEnd;
      private System.Windows.Forms.ColumnHeader ch_PostLoc;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem siteToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem ms_CheckInEq;
		private System.Windows.Forms.ToolStripMenuItem ms_CheckOutEq;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem ms_DefShifts;
		private System.Windows.Forms.ToolStripMenuItem ms_PayRates;
		private System.Windows.Forms.ToolStripMenuItem ms_CallerID;
      private System.Windows.Forms.ToolStripMenuItem ms_Reqs;
      private System.Windows.Forms.Label label9;
      private System.Windows.Forms.ComboBox cb_Division;
		/// <summary>
		/// Searches the open forms registered in mWindows and returns the one whose site key equals
		/// inKey, or null when none matches.
		/// </summary>
		public static EditSite GetWindow(PrimaryKey inKey)
		{
			foreach (EditSite site in mWindows)
			{
				if (site.mSiteKey == inKey)
					return site;
			}
			return null;
		}

      /// <summary>
      /// Reuses an open form for the site if one exists, bringing it forward instead of loading the
      /// record a second time; otherwise it creates the form, makes it a child of the main form and
      /// shows it.
      /// </summary>
      public static EditSite GetWindow(PrimaryKey inSiteKey, PrimaryKey inContractKey, ConnMgr inConnMgr, MainForm inMainForm)
      {
         EditSite edit = EditSite.GetWindow(inSiteKey);
         if (edit != null)
         {
            edit.BringToFront();
            return edit;
         }
         edit = new EditSite(inConnMgr, inSiteKey, inContractKey);
         edit.MdiParent = inMainForm;
         edit.Show();
         return edit;
      }

      private ConnMgr mConnMgr;
      private PrimaryKey mSiteKey;
      private PrimaryKey mContractKey;
		/// <summary>
		/// Requirement list items loaded in LoadData, replaced by the SiteAuths dialog and written
		/// by SaveAuthorizations.
		/// </summary>
		private ArrayList mReqs = new ArrayList();
		private ArrayList mPOs = new ArrayList();
      /// <summary>
      /// Caller ID entries carrying Deleted, New and Changed flags; SaveCallerID picks the SQL
      /// statement for each entry from these flags.
      /// </summary>
      private ArrayList mCIDs = new ArrayList();
		/// <summary>
		/// Caller ID options read from and written to the sites row; the CallerID dialog edits them
		/// and nothing is stored until DoSave.
		/// </summary>
		private bool mCID_Required;
		private bool mCID_Learn;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem mi_Docs;
      private DateTimePicker dt_StartDate;
      private Label label4;
      private Label label10;
      private DateTimePicker dt_EndDate;
      private ToolStripMenuItem mi_MapSite;
      private Button b_NotePad;
      private System.Windows.Forms.CheckBox c_DivSupervisor;
      private System.Windows.Forms.CheckBox c_WaiveCopay;
      private Label label11;
      private TextBox t_Message;
      private System.Windows.Forms.ColumnHeader ch_PIN;
		/// <summary>
		/// Every EditSite constructed and not yet closed; the constructor adds the form and the
		/// Closed handler removes it.
		/// </summary>
		private static ArrayList mWindows = new ArrayList();
     
      public EditSite(ConnMgr inConnMgr, PrimaryKey inSiteKey, PrimaryKey inContractKey)
		{
			// The controls must exist before PrepareForNew or LoadData writes into them.
			InitializeComponent();

         mWindows.Add(this);
			mConnMgr			= inConnMgr;
         mSiteKey			= inSiteKey;
			mContractKey   = inContractKey;

			// A null site key means a new record; PrepareForNew then requires a contract key and
			// throws without one.
			if (mSiteKey == null)			// this site is new
				PrepareForNew();
         else
         {
				LoadData();
				Text = ("Edit Site: " + t_Name.Text);			// to update window name from MDI menu
			}
		}

		public PrimaryKey SiteKey
		{
			get { return mSiteKey; }
		}

		public string SiteName
		{
			get { return t_Name.Text; }
		}

		public string SitePIN
		{
			get { return t_PIN.Text; }
		}

		public string SiteBillingID
		{
			get { return t_BillingNum.Text; }
		}

		public Site.EStatus SiteStatus
		{
			// Casts the combo index straight to the enum, so the order of the combo items must
			// match the enum values.
			get { return (Site.EStatus)cb_Status.SelectedIndex; }
		}

      public DateTime? StartDate
      {
         get
         {
            // A picker whose check box is cleared means no date, and the property then returns
            // null.
            return dt_StartDate.Checked ? dt_StartDate.Value : (DateTime?)null;
         }
      }

      public DateTime? EndDate
      {
         get
         {
            return dt_EndDate.Checked ? dt_EndDate.Value : (DateTime?)null;
         }
      }

      public PrimaryKey DivisionKey
      {
         // Index 0 is the "<same as contract>" placeholder, whose key is null, so that choice
         // gives a null division key.
         get { return ((PKListItem)cb_Division.SelectedItem).Key; }
      }

      public string DivisionName
      {
         get { return (cb_Division.SelectedIndex == 0) ? "" 
                     : ((PKListItem)cb_Division.SelectedItem).Text; }
      }
      
      /// <summary>
      /// Returns "" when inPIN does not parse as an integer, which includes a null inPIN because
      /// the catch takes every exception. Otherwise it probes candidate PINs upward from 001, each
      /// formatted to three digits (7 becomes "007"), and returns the first one that no sites row
      /// uses. For example, if 001 and 002 are taken it returns "003". If nothing from 001 through
      /// 999 is free, the counter passes 999, is reset to 0, fails the loop test, and the method
      /// returns null.
      /// </summary>
      protected string FindNextPIN(string inPIN)
      {
         int firstpin = 0;
         try
         {
            int.Parse(inPIN);
         }
         catch
         {
            return "";
         }
         int testpin = firstpin + 1;
         string q2 = "SELECT PIN FROM sites WHERE PIN=@PIN";
         Query q = new Query(mConnMgr, q2, "sites", false);
         string nextpin = null;
         bool gotsecondchance = false;
         while (testpin > firstpin)
         {
            // D3 pads the number with zeros to three digits, which matches the PIN values this
            // code compares against.
            string strtestpin = string.Format("{0:D3}", testpin);
            // Reset clears the statement and parameters so that one Query object can be reused for
            // every probe; the query is closed once, after the loop.
            q.Reset(q2);
            q.AddInputParameter("@PIN", strtestpin);
            DataTable dt = q.Run();
            if (dt.Rows.Count == 0)
            {
               nextpin = strtestpin;
               break;
            }
            testpin++;
            if (testpin > 999)
            {
               if (gotsecondchance)
                  break;
               testpin = 0;
               gotsecondchance = true;
            }
         }
         q.Close();
         return nextpin;
      }

      /// <summary>
      /// Takes the highest PIN among the contract's sites, or the highest overall when the contract
      /// has no sites yet, with "000" when neither exists. It passes that value to FindNextPIN and
      /// puts the result in the PIN box, or leaves the box empty when no PIN was found.
      /// </summary>
      protected void AssignPIN()
      {
         string q = "SELECT PIN FROM sites WHERE FK_Contracts=@FK_Contracts " +
                    "ORDER BY PIN DESC LIMIT 1";
         Query query = new Query(mConnMgr, q, "sites", false);
         mContractKey.AddWhereParms(query, "@FK_Contracts");
         DataTable dt = query.Run();
         query.Close();
         string pin = "000";
         if (dt.Rows.Count == 0)
         {  // no sites for this contract, so find last site overall
            q = "SELECT PIN FROM sites ORDER BY PIN DESC";
            query = new Query(mConnMgr, q, "sites", false);
            dt = query.Run();
            query.Close();
            // Rows are sorted in descending order, so the first row holds the highest PIN; a null
            // PIN there leaves the "000" default in place.
            if (dt.Rows.Count > 0 && !dt.Rows[0].IsNull("PIN"))
               pin = dt.Rows[0]["PIN"] as string;
         }
         else
            pin = dt.Rows[0]["PIN"] as string;

         pin = FindNextPIN(pin);
         if (pin != null)
            t_PIN.Text = pin;
         else
            t_PIN.Text = "";
      }

      protected void PrepareForNew()
      {
         // A new site has no row to read FK_Contracts from, so the contract key has to come from
         // the caller.
         if (mContractKey == null)         // this site is new, so we need a contract key via constructor before proceeding
				throw new Exception("Contract Key must be specified for a new Site.");
			mCID_Required = false;
			mCID_Learn = false;
         cb_Status.SelectedIndex = (int)HQ.Site.EStatus.eActive;		// assume site is Active by default
         string q = "SELECT BillingID, StartDate FROM contracts WHERE " + PrimaryKey.WhereClause;
         Query query = new Query(mConnMgr, q, "contracts", false);
         mContractKey.AddWhereParms(query);
         DataTable dt = query.Run();
         query.Close();
         // Reads the first row without checking the count, so the contract row must exist.
         DataRow dr = dt.Rows[0];
			t_BillingNum.Text = dr["BillingID"] as string;	// but default to billing PIN of contract
         if (!dr.IsNull("StartDate"))
            dt_StartDate.Value = (DateTime)dr["StartDate"];
         AssignPIN();
         // A null key lists only the active divisions and selects the placeholder.
         LoadDivisions(null);
      }

      /// <summary>
      /// Fills every control and every in-memory list from the database for mSiteKey. One Query
      /// object is reset for each of the five lookups and closed before LoadPosts opens its own
      /// query.
      /// </summary>
      protected void LoadData()
      {  // load site data
         string q = "SELECT * FROM sites WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, q, "sites", false);
			mSiteKey.AddWhereParms(query);
			DataTable dt = query.Run();
			if (dt.Rows.Count == 0)
			{	// could not find this site
				query.Close();
				throw new Exception("Could not load site.");
			}
			DataRow dr = dt.Rows[0];
			t_BillingNum.Text = dr["BillingID"] as string;
         t_Name.Text = dr["Name"] as string;
			t_PIN.Text = dr["PIN"] as string;
			t_Comments.Text = dr["Comments"] as string;
			t_Message.Text = dr["NotificationMessage"] as string;
			// The stored status number is used directly as the combo index, which is the reverse
			// of what SiteStatus does.
			cb_Status.SelectedIndex = (int)dr["Status"];
         // The date columns are named StartDate_ and EndDate_; a non-null value sets the picker
         // and also checks it, so the StartDate and EndDate properties return the value.
         if (!dr.IsNull("StartDate_"))
         {
            dt_StartDate.Value = (DateTime)dr["StartDate_"];
            dt_StartDate.Checked = true;
         }
         if (!dr.IsNull("EndDate_"))
         {
            dt_EndDate.Value = (DateTime)dr["EndDate_"];
            dt_EndDate.Checked = true;
         }

			// The CID flags are read as single bytes, and any non-zero value counts as true.
			mCID_Required = ((byte)dr["CID_Required"] != 0);
			mCID_Learn = ((byte)dr["CID_Learn"] != 0);

			c_DivSupervisor.Checked = Query.ExtractBool(dr, "DivSupervisor", false);

         // A null options column is treated as 0, meaning no flags; of these flags only
         // eWaiveCopay is shown in the form.
         HQ.Polygraphs.PolyScheduler.EOptions options = 
                     (HQ.Polygraphs.PolyScheduler.EOptions)(dr.IsNull("SiteDefSchOptions") ? 0
                     : (int)dr["SiteDefSchOptions"]);
         c_WaiveCopay.Checked = options.HasFlag(HQ.Polygraphs.PolyScheduler.EOptions.eWaiveCopay);
         
         // When the form was opened without a contract key, the key is taken from the site's own
         // FK_Contracts column so that saving and child dialogs still have one.
         if (mContractKey == null)
				mContractKey = new PrimaryKey(dr, "FK_Contracts", PrimaryKey.EOwner.eUnknown);		// in case we opened this edit window directly

         // The site's current division is passed in so that it is listed and selected even if it
         // is no longer active.
         LoadDivisions(dr.IsNull("FK_Divisions") ? null
                       : new PrimaryKey(dr, "FK_Divisions", PrimaryKey.EOwner.eUnknown));

         // now load addresses
         q = "SELECT * FROM addresses WHERE FK_Sites=@FK_Sites";
			query.Reset(q);
			mSiteKey.AddWhereParms(query, "@FK_Sites");
			// Each address row becomes its own AddressListControl in the panel; DoSave later saves
			// every control in the panel.
			foreach (DataRow addrRow in query.Run().Rows)
				PanelHelper.InsertNewControl(new AddressListControl(addrRow, mConnMgr), p_Addresses, false, true);

         // load caller IDs
         q = "SELECT * FROM callerid WHERE FK_Sites=@FK_Sites";
         query.Reset(q);
         mSiteKey.AddWhereParms(query, "@FK_Sites");
         foreach (DataRow row in query.Run().Rows)
         {
            CallerID.CID cid = new CallerID.CID(new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["CID_Number"] as string, row["CID_Name"] as string);
            mCIDs.Add(cid);
         }

			// load existing site authorizations
			q = "SELECT sch_requirements.*, authtypes.Descr AS AuthName, " +
				 						"licensetypes.Descr AS LicenseName," +
         						"empgroups.Name AS GroupName, " +
										"skilltypes.Descr AS SkillName, " +
										"criteria.Name AS CriteriaName " +
				 "FROM sch_requirements " +
				 "LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index " +
				 "LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index " +
				 "LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index " +
				 "LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index " +
				 "LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index " +
				 "WHERE FK_Sites=@FK_Sites";
			query.Reset(q);
			mSiteKey.AddWhereParms(query, "@FK_Sites");
			foreach (DataRow authRow in query.Run().Rows)
			{
				// The query aliases the names from the joined tables (AuthName, LicenseName and so
				// on) for LVI_Requirement to read; the LEFT JOINs keep a requirement row even when
				// a foreign key is empty.
				LVI_Requirement req = new LVI_Requirement(authRow);
				mReqs.Add(req);
			}
			query.Close();
         LoadPosts();
      }

      /// <summary>
      /// Rebuilds the division list: the placeholder comes first, followed by the active divisions
      /// and inDivisionKey (even if inactive), sorted by name. The entry matching inDivisionKey is
      /// selected, or the placeholder when there is no match or no key.
      /// </summary>
      private void LoadDivisions(PrimaryKey inDivisionKey)
      {
         cb_Division.Items.Clear();
         string q = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active";
         if (inDivisionKey != null)
            q += " OR PK_Index=@DivKey";
         q += " ORDER BY Name";
         Query query = new Query(mConnMgr, q, "divisions", false);
         query.AddInputParameter("@Active", true);
         if (inDivisionKey != null)
            query.AddInputParameter("@DivKey", inDivisionKey);
         DataTable dt = query.Run();
         query.Close();
         PKListItem item = new PKListItem((PrimaryKey)null, "<same as contract>");
         cb_Division.Items.Add(item);
         foreach (DataRow dr in dt.Rows)
         {
            PKListItem li = new PKListItem(dr, dr["Name"] as string);
            cb_Division.Items.Add(li);
            if (inDivisionKey != null && li.Key == inDivisionKey)
               item = li;
         }
         cb_Division.SelectedItem = item;
      }

      /// <summary>
      /// Lists the site's posts sorted by name. Unless Show All is checked, it keeps only posts
      /// with no end date or an end date at or after the current time. A new site has no posts, so
      /// the list is left empty.
      /// </summary>
      protected void LoadPosts()
		{
			lv_Posts.Items.Clear();
			if (mSiteKey == null)
				return;

         string q = "SELECT * FROM posts WHERE FK_Sites=@FK_Sites";
         if (!c_ShowAllPosts.Checked)
            q += " AND (EndDate IS NULL OR EndDate>=@EndDate)";
         q += " ORDER BY Name";
			Query query = new Query(mConnMgr, q, "posts", false);
			mSiteKey.AddWhereParms(query, "@FK_Sites");
         if (!c_ShowAllPosts.Checked)
            query.AddInputParameter("@EndDate", System.DateTime.Now);
			DataTable dt = query.Run();
			query.Close();
			foreach (DataRow dr in dt.Rows)
			{
				LVI_Post item = new LVI_Post(dr);
				lv_Posts.Items.Add(item);
			}
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
      private void InitializeComponent()
      {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSite));
			this.t_Name = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_BillingNum = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.t_PIN = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.p_Addresses = new System.Windows.Forms.Panel();
			this.b_AddAddr = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_CallerID = new System.Windows.Forms.Button();
			this.cb_Status = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.b_Auths = new System.Windows.Forms.Button();
			this.b_EditPost = new System.Windows.Forms.Button();
			this.b_AddPost = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.lv_Posts = new System.Windows.Forms.ListView();
			this.ch_PostName = new System.Windows.Forms.ColumnHeader();
			this.ch_PIN = new System.Windows.Forms.ColumnHeader();
			this.ch_PostLoc = new System.Windows.Forms.ColumnHeader();
			this.ch_PostStart = new System.Windows.Forms.ColumnHeader();
			this.ch_PostEnd = new System.Windows.Forms.ColumnHeader();
			this.b_PayRates = new System.Windows.Forms.Button();
			this.b_DefShifts = new System.Windows.Forms.Button();
			this.c_ShowAllPosts = new System.Windows.Forms.CheckBox();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.siteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ms_CheckInEq = new System.Windows.Forms.ToolStripMenuItem();
			this.ms_CheckOutEq = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.ms_DefShifts = new System.Windows.Forms.ToolStripMenuItem();
			this.ms_PayRates = new System.Windows.Forms.ToolStripMenuItem();
			this.ms_CallerID = new System.Windows.Forms.ToolStripMenuItem();
			this.ms_Reqs = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_Docs = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_MapSite = new System.Windows.Forms.ToolStripMenuItem();
			this.label9 = new System.Windows.Forms.Label();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.dt_StartDate = new System.Windows.Forms.DateTimePicker();
			this.label4 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.dt_EndDate = new System.Windows.Forms.DateTimePicker();
			this.b_NotePad = new System.Windows.Forms.Button();
         this.c_DivSupervisor = new System.Windows.Forms.CheckBox();
         this.c_WaiveCopay = new System.Windows.Forms.CheckBox();
         this.label11 = new System.Windows.Forms.Label();
         this.t_Message = new System.Windows.Forms.TextBox();
         this.menuStrip1.SuspendLayout();
         this.SuspendLayout();
         // 
         // t_Name
         // 
         resources.ApplyResources(this.t_Name, "t_Name");
         this.t_Name.Name = "t_Name";
         // 
         // label3
         // 
         resources.ApplyResources(this.label3, "label3");
         this.label3.Name = "label3";
         // 
         // t_BillingNum
         // 
         resources.ApplyResources(this.t_BillingNum, "t_BillingNum");
         this.t_BillingNum.Name = "t_BillingNum";
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         // 
         // t_PIN
         // 
         resources.ApplyResources(this.t_PIN, "t_PIN");
         this.t_PIN.Name = "t_PIN";
         // 
         // label2
         // 
         resources.ApplyResources(this.label2, "label2");
         this.label2.Name = "label2";
         // 
         // label5
         // 
         resources.ApplyResources(this.label5, "label5");
         this.label5.Name = "label5";
         // 
         // p_Addresses
         // 
         resources.ApplyResources(this.p_Addresses, "p_Addresses");
         this.p_Addresses.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this.p_Addresses.Name = "p_Addresses";
         this.p_Addresses.Resize += new System.EventHandler(this.p_Addresses_Resize);
         // 
         // b_AddAddr
         // 
         resources.ApplyResources(this.b_AddAddr, "b_AddAddr");
         this.b_AddAddr.Name = "b_AddAddr";
         this.b_AddAddr.Click += new System.EventHandler(this.b_AddAddr_Click);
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
         this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
         // 
         // b_CallerID
         // 
         resources.ApplyResources(this.b_CallerID, "b_CallerID");
         this.b_CallerID.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.b_CallerID.Name = "b_CallerID";
         this.b_CallerID.Click += new System.EventHandler(this.b_CallerID_Click);
         // 
         // cb_Status
         // 
         this.cb_Status.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cb_Status.Items.AddRange(new object[] {
            resources.GetString("cb_Status.Items"),
            resources.GetString("cb_Status.Items1")});
         resources.ApplyResources(this.cb_Status, "cb_Status");
         this.cb_Status.Name = "cb_Status";
         // 
         // label6
         // 
         resources.ApplyResources(this.label6, "label6");
         this.label6.Name = "label6";
         // 
         // t_Comments
         // 
         this.t_Comments.AcceptsReturn = true;
         this.t_Comments.AcceptsTab = true;
         resources.ApplyResources(this.t_Comments, "t_Comments");
         this.t_Comments.Name = "t_Comments";
         // 
         // label7
         // 
         resources.ApplyResources(this.label7, "label7");
         this.label7.Name = "label7";
         // 
         // b_Auths
         // 
         resources.ApplyResources(this.b_Auths, "b_Auths");
         this.b_Auths.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.b_Auths.Name = "b_Auths";
         this.b_Auths.Click += new System.EventHandler(this.b_Auths_Click);
         // 
         // b_EditPost
         // 
         resources.ApplyResources(this.b_EditPost, "b_EditPost");
         this.b_EditPost.Name = "b_EditPost";
         this.b_EditPost.Click += new System.EventHandler(this.b_EditPost_Click);
         // 
         // b_AddPost
         // 
         resources.ApplyResources(this.b_AddPost, "b_AddPost");
         this.b_AddPost.Name = "b_AddPost";
         this.b_AddPost.Click += new System.EventHandler(this.b_AddPost_Click);
         // 
         // label8
         // 
         resources.ApplyResources(this.label8, "label8");
         this.label8.Name = "label8";
         // 
         // lv_Posts
         // 
         resources.ApplyResources(this.lv_Posts, "lv_Posts");
         this.lv_Posts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_PostName,
            this.ch_PIN,
            this.ch_PostLoc,
            this.ch_PostStart,
            this.ch_PostEnd});
         this.lv_Posts.FullRowSelect = true;
         this.lv_Posts.MultiSelect = false;
         this.lv_Posts.Name = "lv_Posts";
         this.lv_Posts.UseCompatibleStateImageBehavior = false;
         this.lv_Posts.View = System.Windows.Forms.View.Details;
         this.lv_Posts.DoubleClick += new System.EventHandler(this.lv_Posts_DoubleClick);
         // 
         // ch_PostName
         // 
         resources.ApplyResources(this.ch_PostName, "ch_PostName");
         // 
         // ch_PIN
         // 
         resources.ApplyResources(this.ch_PIN, "ch_PIN");
         // 
         // ch_PostLoc
         // 
         resources.ApplyResources(this.ch_PostLoc, "ch_PostLoc");
         // 
         // ch_PostStart
         // 
         resources.ApplyResources(this.ch_PostStart, "ch_PostStart");
         // 
         // ch_PostEnd
         // 
         resources.ApplyResources(this.ch_PostEnd, "ch_PostEnd");
         // 
         // b_PayRates
         // 
         resources.ApplyResources(this.b_PayRates, "b_PayRates");
         this.b_PayRates.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.b_PayRates.Name = "b_PayRates";
         this.b_PayRates.Click += new System.EventHandler(this.b_PayRates_Click);
         // 
         // b_DefShifts
         // 
         resources.ApplyResources(this.b_DefShifts, "b_DefShifts");
         this.b_DefShifts.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.b_DefShifts.Name = "b_DefShifts";
         this.b_DefShifts.Click += new System.EventHandler(this.b_DefShifts_Click);
         // 
         // c_ShowAllPosts
         // 
         resources.ApplyResources(this.c_ShowAllPosts, "c_ShowAllPosts");
         this.c_ShowAllPosts.Name = "c_ShowAllPosts";
         this.c_ShowAllPosts.CheckedChanged += new System.EventHandler(this.c_ShowAllPosts_CheckedChanged);
         // 
         // menuStrip1
         // 
         this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.siteToolStripMenuItem});
         resources.ApplyResources(this.menuStrip1, "menuStrip1");
         this.menuStrip1.Name = "menuStrip1";
         // 
         // siteToolStripMenuItem
         // 
         this.siteToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ms_CheckInEq,
            this.ms_CheckOutEq,
            this.toolStripSeparator1,
            this.ms_DefShifts,
            this.ms_PayRates,
            this.ms_CallerID,
            this.ms_Reqs,
            this.toolStripMenuItem1,
            this.mi_Docs,
            this.mi_MapSite});
         this.siteToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
         this.siteToolStripMenuItem.MergeIndex = 43;
         this.siteToolStripMenuItem.Name = "siteToolStripMenuItem";
         resources.ApplyResources(this.siteToolStripMenuItem, "siteToolStripMenuItem");
         // 
         // ms_CheckInEq
         // 
         this.ms_CheckInEq.Name = "ms_CheckInEq";
         resources.ApplyResources(this.ms_CheckInEq, "ms_CheckInEq");
         this.ms_CheckInEq.Click += new System.EventHandler(this.mi_EqCheckIn_Click);
         // 
         // ms_CheckOutEq
         // 
         this.ms_CheckOutEq.Name = "ms_CheckOutEq";
         resources.ApplyResources(this.ms_CheckOutEq, "ms_CheckOutEq");
         this.ms_CheckOutEq.Click += new System.EventHandler(this.mi_EqCheckOut_Click);
         // 
         // toolStripSeparator1
         // 
         this.toolStripSeparator1.Name = "toolStripSeparator1";
         resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
         // 
         // ms_DefShifts
         // 
         this.ms_DefShifts.Name = "ms_DefShifts";
         resources.ApplyResources(this.ms_DefShifts, "ms_DefShifts");
         this.ms_DefShifts.Click += new System.EventHandler(this.b_DefShifts_Click);
         // 
         // ms_PayRates
         // 
         this.ms_PayRates.Name = "ms_PayRates";
         resources.ApplyResources(this.ms_PayRates, "ms_PayRates");
         this.ms_PayRates.Click += new System.EventHandler(this.mi_PayRates_Click);
         // 
         // ms_CallerID
         // 
         this.ms_CallerID.Name = "ms_CallerID";
         resources.ApplyResources(this.ms_CallerID, "ms_CallerID");
         this.ms_CallerID.Click += new System.EventHandler(this.mi_CallerID_Click);
         // 
         // ms_Reqs
         // 
         this.ms_Reqs.Name = "ms_Reqs";
         resources.ApplyResources(this.ms_Reqs, "ms_Reqs");
         this.ms_Reqs.Click += new System.EventHandler(this.mi_Requirements_Click);
         // 
         // toolStripMenuItem1
         // 
         this.toolStripMenuItem1.Name = "toolStripMenuItem1";
         resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
         // 
         // mi_Docs
         // 
         this.mi_Docs.Name = "mi_Docs";
         resources.ApplyResources(this.mi_Docs, "mi_Docs");
         this.mi_Docs.Click += new System.EventHandler(this.mi_Docs_Click);
         // 
         // mi_MapSite
         // 
         this.mi_MapSite.Name = "mi_MapSite";
         resources.ApplyResources(this.mi_MapSite, "mi_MapSite");
         this.mi_MapSite.Click += new System.EventHandler(this.mi_MapSite_Click);
         // 
         // label9
         // 
         resources.ApplyResources(this.label9, "label9");
         this.label9.Name = "label9";
         // 
         // cb_Division
         // 
         this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         resources.ApplyResources(this.cb_Division, "cb_Division");
         this.cb_Division.Name = "cb_Division";
         // 
         // dt_StartDate
         // 
         this.dt_StartDate.Checked = false;
         this.dt_StartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
         resources.ApplyResources(this.dt_StartDate, "dt_StartDate");
         this.dt_StartDate.Name = "dt_StartDate";
         this.dt_StartDate.ShowCheckBox = true;
         // 
         // label4
         // 
         resources.ApplyResources(this.label4, "label4");
         this.label4.Name = "label4";
         // 
         // label10
         // 
         resources.ApplyResources(this.label10, "label10");
         this.label10.Name = "label10";
         // 
         // dt_EndDate
         // 
         this.dt_EndDate.Checked = false;
         this.dt_EndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
         resources.ApplyResources(this.dt_EndDate, "dt_EndDate");
         this.dt_EndDate.Name = "dt_EndDate";
         this.dt_EndDate.ShowCheckBox = true;
         // 
         // b_NotePad
         // 
         resources.ApplyResources(this.b_NotePad, "b_NotePad");
         this.b_NotePad.Name = "b_NotePad";
         this.b_NotePad.Click += new System.EventHandler(this.b_NotePad_Click);
         // 
         // c_DivSupervisor
         // 
         resources.ApplyResources(this.c_DivSupervisor, "c_DivSupervisor");
         this.c_DivSupervisor.Name = "c_DivSupervisor";
         this.c_DivSupervisor.UseVisualStyleBackColor = true;
         // 
         // c_WaiveCopay
         // 
         resources.ApplyResources(this.c_WaiveCopay, "c_WaiveCopay");
         this.c_WaiveCopay.Name = "c_WaiveCopay";
         this.c_WaiveCopay.UseVisualStyleBackColor = true;
         // 
         // label11
         // 
         resources.ApplyResources(this.label11, "label11");
         this.label11.Name = "label11";
         // 
         // t_Message
         // 
         this.t_Message.AcceptsReturn = true;
         this.t_Message.AcceptsTab = true;
         resources.ApplyResources(this.t_Message, "t_Message");
         this.t_Message.Name = "t_Message";
         // 
         // EditSite
         // 
         this.AcceptButton = this.b_Save;
         resources.ApplyResources(this, "$this");
         this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(230)))), ((int)(((byte)(224)))));
         this.CancelButton = this.b_Cancel;
         this.Controls.Add(this.t_Message);
         this.Controls.Add(this.label11);
         this.Controls.Add(this.c_WaiveCopay);
         this.Controls.Add(this.c_DivSupervisor);
         this.Controls.Add(this.b_NotePad);
         this.Controls.Add(this.label10);
         this.Controls.Add(this.dt_EndDate);
         this.Controls.Add(this.label4);
         this.Controls.Add(this.dt_StartDate);
         this.Controls.Add(this.cb_Division);
         this.Controls.Add(this.label9);
         this.Controls.Add(this.c_ShowAllPosts);
         this.Controls.Add(this.b_DefShifts);
         this.Controls.Add(this.b_PayRates);
         this.Controls.Add(this.b_EditPost);
         this.Controls.Add(this.b_AddPost);
         this.Controls.Add(this.label8);
         this.Controls.Add(this.lv_Posts);
         this.Controls.Add(this.b_Auths);
         this.Controls.Add(this.t_Comments);
         this.Controls.Add(this.t_PIN);
         this.Controls.Add(this.t_BillingNum);
         this.Controls.Add(this.t_Name);
         this.Controls.Add(this.label7);
         this.Controls.Add(this.label6);
         this.Controls.Add(this.cb_Status);
         this.Controls.Add(this.b_CallerID);
         this.Controls.Add(this.b_Cancel);
         this.Controls.Add(this.b_Save);
         this.Controls.Add(this.b_AddAddr);
         this.Controls.Add(this.p_Addresses);
         this.Controls.Add(this.label5);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.label3);
         this.Controls.Add(this.menuStrip1);
         this.MainMenuStrip = this.menuStrip1;
         this.Name = "EditSite";
         this.ShowInTaskbar = false;
         this.Closed += new System.EventHandler(this.EditSite_Closed);
         this.menuStrip1.ResumeLayout(false);
         this.menuStrip1.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();

      }
		#endregion

		/// <summary>
		/// The dialog works on the current list and flags; Cancel keeps them unchanged, and any
		/// other result replaces all three. Nothing reaches the database until SaveCallerID runs
		/// inside DoSave.
		/// </summary>
		protected void EditCallerID()
		{
			CallerID edit = new CallerID(mConnMgr, mCIDs, mCID_Required, mCID_Learn);
			if (edit.ShowDialog(this) == DialogResult.Cancel)
				return;
         mCID_Required = edit.CIDRequired;
			mCID_Learn 	  = edit.LearningMode;
         mCIDs 			  = edit.CIDList;
		}

		private void b_CallerID_Click(object sender, System.EventArgs e)
		{
			EditCallerID();
		}

		private void b_AddAddr_Click(object sender, System.EventArgs e)
		{	// add a new control for editing a new address block
			// The new control goes into the same panel as the loaded addresses, so DoSave stores
			// it together with them.
			PanelHelper.InsertNewControl(new AddressListControl(mConnMgr, POI.EStyle.eSiteAddr), p_Addresses, true, true);
		}

		/// <summary>
		/// Saves all data to the server.
		/// </summary>
		/// <returns>True on success, or false if the user chose to cancel through a dialog.</returns>
		protected bool DoSave()
		{
			// Builds one SET-style statement for both cases; the WHERE clause and key parameters
			// are added only for an existing site.
			string q;
			if (mSiteKey == null)
				q = "INSERT";
			else
				q = "UPDATE";
			q += " sites SET Name=@Name, BillingID=@BillingID, Status=@Status, PIN=@PIN, " +
             "CID_Required=@CID_Required, CID_Learn=@CID_Learn, FK_Contracts=@FK_Contracts, " +
             "Comments=@Comments, FK_Divisions=@FK_Divisions, StartDate_=@StartDate, EndDate_=@EndDate, " +
             "DivSupervisor=@DivSupervisor, SiteDefSchOptions=@SiteDefSchOptions, " + 
             "NotificationMessage=@NotificationMessage";
			if (mSiteKey != null)
				q += " WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, q);
			nq.AddInputParameter("@Name", t_Name.Text);
			nq.AddInputParameter("@BillingID", t_BillingNum.Text);
			nq.AddInputParameter("@Status", cb_Status.SelectedIndex);
			// Empty PIN, comment and message boxes are stored as NULL, not as empty strings.
			nq.AddInputParameter("@PIN", t_PIN.Text.Length == 0 ? null : t_PIN.Text);
			nq.AddInputParameter("@CID_Required", mCID_Required);
			nq.AddInputParameter("@CID_Learn", mCID_Learn);
			nq.AddInputParameter("@FK_Contracts", mContractKey);
         nq.AddInputParameter("@Comments", t_Comments.Text.Length == 0 ? null : t_Comments.Text);
			nq.AddInputParameter("@NotificationMessage", t_Message.Text.Length == 0 ? null : t_Message.Text);
         // The placeholder's null key stores a NULL division.
         nq.AddInputParameter("@FK_Divisions", ((PKListItem)cb_Division.SelectedItem).Key);
         nq.AddInputParameter("@DivSupervisor", c_DivSupervisor.Checked);
         if (dt_StartDate.Checked)
            nq.AddInputParameter("@StartDate", dt_StartDate.Value);
         else
            nq.AddInputParameter("@StartDate", null);
         if (dt_EndDate.Checked)
            nq.AddInputParameter("@EndDate", dt_EndDate.Value);
         else
            nq.AddInputParameter("@EndDate", null);
         // The options column receives either the eWaiveCopay value alone or NULL.
         if (c_WaiveCopay.Checked)
            nq.AddInputParameter("@SiteDefSchOptions", (int)HQ.Polygraphs.PolyScheduler.EOptions.eWaiveCopay);
         else
            nq.AddInputParameter("@SiteDefSchOptions", null);

         // For a new site, Run returns the inserted key, and every save step after this one uses
         // it as FK_Sites, so the sites row must be written first.
         if (mSiteKey == null)
				mSiteKey = nq.Run("sites");
			else
			{
				mSiteKey.AddWhereParms(nq);
				nq.Run();
			}
			nq.Close();

			// now save addresses
			foreach (ItemBaseForm form in p_Addresses.Controls)
				form.Save(mConnMgr, mSiteKey, ItemBaseForm.ELinkTable.eSites);

         SaveCallerID();
			SavePostOrders();
			SaveAuthorizations();

			// If the owning contract's form is open, it receives this form so that it can refresh
			// its view of the site.
			GeneralContract contract = GeneralContract.GetWindow(mContractKey);
			if (contract != null)
				contract.Update(this);
			return true;
		}

		protected void SaveCallerID()
		{
			// Checks the flags in order Deleted, then New, then Changed, so a deleted entry is
			// never inserted or updated. An inserted entry receives its new key, and an updated
			// one is marked as updated.
			foreach (CallerID.CID cid in mCIDs)
			{
				if (cid.Deleted)
				{
					string q = "DELETE FROM callerid WHERE " + PrimaryKey.WhereClause;
					NonQuery delete = new NonQuery(mConnMgr, q);
					cid.Key.AddWhereParms(delete);
					delete.Run();
				}
				else if (cid.New)
				{
					string q = "INSERT INTO callerid SET CID_Name=@CID_Name, CID_Number=@CID_Number, FK_Sites=@FK_Sites";
					NonQuery insert = new NonQuery(mConnMgr, q);
					mSiteKey.AddWhereParms(insert, "@FK_Sites");
					insert.AddInputParameter("@CID_Name", cid.Name);
					insert.AddInputParameter("@CID_Number", cid.Number);
					cid.Key = insert.Run("callerid");
				}
				else if (cid.Changed)
				{
					string q = "UPDATE callerid SET CID_Name=@CID_Name, CID_Number=@CID_Number " +
									"WHERE " + PrimaryKey.WhereClause;
					NonQuery update = new NonQuery(mConnMgr, q);
					cid.Key.AddWhereParms(update);
					update.AddInputParameter("@CID_Name", cid.Name);
					update.AddInputParameter("@CID_Number", cid.Number);
					update.Run();
					cid.Updated();
				}
			}
		}

		protected void SavePostOrders()
		{
			// Deleted orders are removed; new or changed orders are inserted or updated. The File,
			// FileName and HasFile columns are written only when an order has a new file, so
			// editing only the name or comments keeps the stored file.
			foreach (EditPostOrder.PO po in mPOs)
			{
				if (po.Deleted)
				{
					string q = "DELETE FROM post_orders WHERE " + PrimaryKey.WhereClause;
					NonQuery delete = new NonQuery(mConnMgr, q);
					po.Key.AddWhereParms(delete);
					delete.Run();
				}
				else if (po.New || po.Changed)
				{
					byte[] bytes = null;
					if (po.HasNewFile)
					{
						// Reads the whole file into memory using its length cast to int, then
						// closes the reader before the statement is built.
						System.IO.BinaryReader reader = new System.IO.BinaryReader(po.File.Open(System.IO.FileMode.Open));
						bytes = reader.ReadBytes((int)po.File.Length);
						reader.Close();
					}

					string q = po.New ? "INSERT" : "UPDATE";
					q += " post_orders SET Name=@Name, Comments=@Comments, FK_Sites=@FK_Sites";
					if (po.HasNewFile)
						q += ", HasFile=@HasFile, File=@File, FileName=@FileName";
					if (!po.New)
						q += " WHERE " + PrimaryKey.WhereClause;
					NonQuery nq = new NonQuery(mConnMgr, q);
					if (!po.New)
						po.Key.AddWhereParms(nq);
					mSiteKey.AddWhereParms(nq, "@FK_Sites");
					nq.AddInputParameter("@Name", po.Name);
					nq.AddInputParameter("@Comments", po.Comments.Length == 0 ? null : po.Comments);
					if (po.HasNewFile)
					{
						nq.AddInputParameter("@HasFile", bytes != null);
						nq.AddInputParameter("@File", bytes);
						nq.AddInputParameter("@FileName", bytes == null ? null : po.File.Name);
					}
					if (po.New)
						po.Key = nq.Run("post_orders");
					else
						nq.Run();
				}
			}
		}

		protected void SaveAuthorizations()
		{
			// Each requirement item writes itself, with this site as its owner.
			foreach (LVI_Requirement req in mReqs)
				req.Save(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// The form closes with OK after DoSave returns; closing raises Closed, which removes
			// the form from mWindows.
			DoSave();
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void EditSite_Closed(object sender, System.EventArgs e)
		{
			mWindows.Remove(this);
		}

		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void p_Addresses_Resize(object sender, System.EventArgs e)
		{
			PanelHelper.ResizeControls(p_Addresses);
		}

		protected void EditRequirements()
		{
			// A new site is saved first so that the dialog has a site key to work with; the same
			// check protects each dialog below that takes mSiteKey.
			if (mSiteKey == null && !DoSave())
				return;

			SiteAuths edit = new SiteAuths(mConnMgr, mReqs, mContractKey);
			if (edit.ShowDialog(this) == DialogResult.Cancel)
				return;
			// On OK, the dialog's list replaces mReqs, and the next DoSave writes it.
			mReqs = edit.Requirements;
		}

		private void b_Auths_Click(object sender, System.EventArgs e)
		{
			EditRequirements();
		}

		private void mi_EqCheckIn_Click(object sender, System.EventArgs e)
		{
			if (mSiteKey == null && !DoSave())
				return;

			CheckIn_Equipment form = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
			form.ShowDialog(this);
		}

		private void mi_EqCheckOut_Click(object sender, System.EventArgs e)
		{
			if (mSiteKey == null && !DoSave())
				return;

			CheckOut_Equipment form = new CheckOut_Equipment(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
			form.ShowDialog(this);
		}

		private void mi_DefShifts_Click(object sender, System.EventArgs e)
		{
			if (mSiteKey == null && !DoSave())
				return;

			EditShifts edit = new EditShifts(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
			edit.ShowDialog(this);
		}

		private void b_DefShifts_Click(object sender, System.EventArgs e)
		{
			if (mSiteKey == null && !DoSave())
				return;

			EditShifts edit = new EditShifts(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
			edit.ShowDialog(this);
		}

		private void mi_PayRates_Click(object sender, System.EventArgs e)
		{
			if (mSiteKey == null && !DoSave())
				return;
			
			PayRates rates = new PayRates(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
			rates.ShowDialog(this);
		}

		private void b_PayRates_Click(object sender, System.EventArgs e)
		{
			if (mSiteKey == null && !DoSave())
				return;

			PayRates rates = new PayRates(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
			rates.ShowDialog(this);
		}

		private void b_AddPost_Click(object sender, System.EventArgs e)
		{
			if (mSiteKey == null && !DoSave())
				return;

			// The post editor receives both keys and today's date; the list is reloaded unless the
			// dialog was cancelled.
			EditPost edit = new EditPost(mConnMgr, mSiteKey, mContractKey, System.DateTime.Today);
			if (edit.ShowDialog(this) != DialogResult.Cancel)
				LoadPosts();
		}

		protected void DoEditPost()
		{
			// The list allows only one selection, so the first selected item is the post to edit;
			// with nothing selected the method does nothing.
			if (lv_Posts.SelectedItems.Count == 0)
				return;

			LVI_Post selectedPost = (LVI_Post)lv_Posts.SelectedItems[0];

			EditPost edit = new EditPost(mConnMgr, mSiteKey, mContractKey, selectedPost, System.DateTime.Today);
			if (edit.ShowDialog(this) != DialogResult.Cancel)
				LoadPosts();
		}

		private void b_EditPost_Click(object sender, System.EventArgs e)
		{
			DoEditPost();
		}

		private void lv_Posts_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditPost();
		}

		private void c_ShowAllPosts_CheckedChanged(object sender, System.EventArgs e)
		{
			// Reloads because the check box changes the filter on end dates in LoadPosts.
			LoadPosts();
		}

		private void mi_CallerID_Click(object sender, System.EventArgs e)
		{
			EditCallerID();
		}

		private void mi_Requirements_Click(object sender, System.EventArgs e)
		{
			EditRequirements();
		}

		private void mi_Docs_Click(object sender, System.EventArgs e)
		{
			if (mSiteKey == null && !DoSave())
				return;

			// Shown without a modal loop, so the documents form stays open next to this one.
			Documents frm = new Documents(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
			frm.Show(this);
		}

      private void mi_MapSite_Click(object sender, EventArgs e)
      {
         MainForm.GetMap(mConnMgr).MapSite(mSiteKey);
      }

      private void b_NotePad_Click(object sender, EventArgs e)
      {
         // Opens the note pad for this site with full permissions.
         HQ.Sales.NotePad.GetNotePad(mConnMgr, 
                                     PrimaryKey.EOwner.eSite,
                                     mSiteKey,
                                     Sales.Notes.EPerms.eFullControl, true);
      }

	}
}
