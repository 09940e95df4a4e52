/*
 * Provides a Windows form for creating or editing one site record, including its PIN, status,
 * division, optional start and end dates, and a panel of address controls. The constructor picks a
 * mode from the site key: a null key prepares a blank site under a required contract and proposes
 * a free PIN, while a non-null key loads the stored row and its addresses. DoSave writes the site
 * with INSERT or UPDATE, keeps any new key, and then saves each address against that key. A static
 * list of open windows, filled in the constructor and emptied on close, lets GetWindow find an
 * editor already open for a site.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
  public class EditTrainingSite: Form
  {
    /// <summary>
    /// Scans the open editors for one whose site key compares equal to inKey, and returns null when
    /// none matches. Editors for unsaved sites hold a null key.
    /// </summary>
    public static EditTrainingSite GetWindow(PrimaryKey inKey)
    {
      foreach( EditTrainingSite site in EditTrainingSite.mWindows )
      {
        if( site.mSiteKey == inKey )
        {
          return site;
        }
      }
      return null;
    }

    /// <summary>
    /// Adds the window to the static list before loading, so GetWindow can find it while it is
    /// open. A null inSiteKey means a new site, and PrepareForNew then needs a non-null
    /// inContractKey.
    /// </summary>
    public EditTrainingSite(ConnMgr inConnMgr, PrimaryKey inSiteKey, PrimaryKey inContractKey)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      EditTrainingSite.mWindows.Add(this);

      mConnMgr = inConnMgr;
      mSiteKey = inSiteKey;
      mContractKey = inContractKey;
      if( mSiteKey == null )
      {
        PrepareForNew();
      }
      else
      {
        LoadData();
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
      // Casts the combo position straight to the enum, so the order of the designer's items must
      // match the enum values.
      get { return (Site.EStatus)cb_Status.SelectedIndex; }
    }

    public DateTime? StartDate
    {
      // An unchecked picker stands for no date, so the property returns null instead of the
      // picker's current value.
      get
      {
        if( !dt_StartDate.Checked ) return null;
        return dt_StartDate.Value;
      }
    }

    public DateTime? EndDate
    {
      get
      {
        if( !dt_EndDate.Checked ) return null;
        return dt_EndDate.Value;
      }
    }

    public PrimaryKey DivisionKey
    {
      // Item 0, "<same as contract>", carries a null key, so this returns null when that entry is
      // selected.
      get { return ((PKListItem)cb_Division.SelectedItem).Key; }
    }

    public string DivisionName
    {
      get { return (cb_Division.SelectedIndex==0 ? "" : ((PKListItem)cb_Division.SelectedItem).Text); }
    }

    /// <summary>
    /// Searches upward from the PIN after inPIN for one no site uses, wrapping from 999 to 0 and
    /// stopping before it reaches inPIN again. For example, with inPIN "998": 999 is tried, then 0,
    /// 1 and so on up to 997. It returns null when every number is taken. inPIN must parse as an
    /// integer.
    /// </summary>
    protected string FindNextPIN(string inPIN)
    {
      int start = int.Parse(inPIN);
      int pin = start+1;
      bool wrapped = false;
      while( !wrapped || pin < start )
      {
        // Find out if this PIN has been used.
        string sqlString = "SELECT PIN FROM sites WHERE PIN=@PIN";
        Query qry = new Query(mConnMgr, sqlString, "sites");
        // PINs are stored as three-digit zero-padded text, so 7 is looked up and returned as
        // "007".
        qry.AddInputParameter("@PIN", string.Format("{0:D3}", pin));
        DataTable table = qry.Run();
        qry.Close();
        
        if( table.Rows.Count == 0 )
        {
          return string.Format("{0:D3}", pin);
        }
        pin += 1;
        if( pin > 999 )  // Wrap around to start over again.
        {
          if( wrapped ) break;
          pin = 0;
          wrapped = true;
        }
      }
      return null;
    }

    /// <summary>
    /// Proposes a PIN in t_PIN. It searches upward from the contract's highest PIN, or from the
    /// highest PIN in the whole table if the contract has no sites yet. If no PIN exists anywhere,
    /// it uses "100". If no free number is found, the box is left empty, and DoSave then stores
    /// NULL.
    /// </summary>
    protected void AssignPIN()
    {
      // Find the largest PIN for this contract, then look for an unused number from that point.
      string sqlString = "SELECT PIN FROM sites WHERE FK_Contracts=@FK_Contracts ORDER BY PIN DESC LIMIT 1";
      Query qry = new Query(mConnMgr, sqlString, "sites");
      mContractKey.AddWhereParms(qry, "@FK_Contracts");
      DataTable table = qry.Run();
      qry.Close();

      // Start from the number immediately above this number.
      string lastPIN = null;
      if( table.Rows.Count > 0 )
      {
        lastPIN = FindNextPIN(table.Rows[0]["PIN"] as string);
      }
      else
      {
        // Try the entire DB.
        sqlString = "SELECT PIN FROM sites ORDER BY PIN DESC LIMIT 1";
        qry = new Query(mConnMgr, sqlString, "sites");
        table = qry.Run();
        qry.Close();
        if( table.Rows.Count > 0 && !table.Rows[0].IsNull("PIN") )
        {
          lastPIN = FindNextPIN(table.Rows[0]["PIN"] as string);
        }
        else
        {
          lastPIN = "100";  // Nothing in the DB, so we can use any number.
        }
      }
      
      if( lastPIN != null )
      {
        t_PIN.Text = lastPIN;
      }
      else
      {
         t_PIN.Text = "";
      }
    }

    /// <summary>
    /// Runs for a new site. It copies the contract's BillingID and StartDate into the form. The
    /// start picker stays unchecked from the designer, so StartDate still returns null until the
    /// user ticks it. The code expects the contract row to exist, because it reads Rows[0] without
    /// a check.
    /// </summary>
    protected void PrepareForNew()
    {
      if( mContractKey == null ) throw new Exception("Contract Key must be specified for a new Site.");
      cb_Status.SelectedIndex = 1;  // Default status to Active.

      // One thing we need to do here is find out the starting date for the contract, and
      // default our filter date to that.
      string sqlString = "SELECT BillingID, StartDate FROM contracts WHERE "+PrimaryKey.WhereClause;
      Query qry = new Query(mConnMgr, sqlString, "contracts");
      mContractKey.AddWhereParms(qry);
      DataTable table = qry.Run();
      qry.Close();

      DataRow row = table.Rows[0];
      t_BillingNum.Text = row["BillingID"] as string;
      dt_StartDate.Value = (DateTime)row["StartDate"];

      AssignPIN();
      LoadDivisions(null);
    }

    /// <summary>
    /// Fills the controls from the site row. Each date picker is ticked only when its column is
    /// non-null. A contract key is taken from the row when the caller passed none, so a later
    /// DoSave has one to write.
    /// </summary>
    protected void LoadData()
    {
      // Load up the data for this site.
      string sqlString = "SELECT * FROM sites WHERE "+PrimaryKey.WhereClause;
      Query qry = new Query(mConnMgr, sqlString, "sites");
      mSiteKey.AddWhereParms(qry);
      DataTable table = qry.Run();
      qry.Close();

      DataRow row = table.Rows[0];
      t_BillingNum.Text = row["BillingID"] as string;
      t_Name.Text = row["Name"] as string;
      t_PIN.Text = row["PIN"] as string;
      t_Comments.Text = row["Comments"] as string;
      cb_Status.SelectedIndex = (int)row["Status"];
      if( !row.IsNull("StartDate_") )
      {
        dt_StartDate.Value = (DateTime)row["StartDate_"];
        dt_StartDate.Checked = true;
      }
      if( !row.IsNull("EndDate_") )
      {
        dt_EndDate.Value = (DateTime)row["EndDate_"];
        dt_EndDate.Checked = true;
      }

      if( mContractKey == null ) mContractKey = new PrimaryKey(row, "FK_Contracts", PrimaryKey.EOwner.eUnknown);

      // Passes the site's own division so that LoadDivisions lists and selects it, even if that
      // division is no longer active.
      LoadDivisions((row.IsNull("FK_Divisions") ? null : new PrimaryKey(row, "FK_Divisions", PrimaryKey.EOwner.eUnknown)));

      // Load up the addresses.
      sqlString = "SELECT * FROM addresses WHERE FK_Sites=@FK_Sites";
      qry = new Query(mConnMgr, sqlString, "addresses");
      mSiteKey.AddWhereParms(qry, "@FK_Sites");
      table = qry.Run();
      qry.Close();

      foreach( DataRow row2 in table.Rows )
      {
        // Adds one address control per stored row. DoSave later walks these same panel controls to
        // save them.
        PanelHelper.InsertNewControl(new AddressListControl(row2, mConnMgr), p_Addresses, false, true);
      }
    }

    /// <summary>
    /// Rebuilds the division list as "&lt;same as contract&gt;" followed by the active divisions by
    /// name. If inDivisionKey is given, that division is included and selected. Otherwise, or if it
    /// matches no row, the first entry stays selected.
    /// </summary>
    private void LoadDivisions(PrimaryKey inDivisionKey)
    {
      // Populate the divisons list.  If the contract has a division specified, then that
      // division gets selected and added to the list if it isn't active.
      cb_Division.Items.Clear();

      string sqlString = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active";
      if( inDivisionKey != null ) sqlString += " OR PK_Index=@DivKey";
      sqlString += " ORDER BY Name"; 
      Query qry = new Query(mConnMgr, sqlString, "divisions");
      qry.AddInputParameter("@Active", true);
      if( inDivisionKey != null ) qry.AddInputParameter("@DivKey", inDivisionKey);
      DataTable table = qry.Run();
      qry.Close();

      // Add the list of divisions.
      PKListItem selectDiv = new PKListItem((PrimaryKey)null, "<same as contract>");
      cb_Division.Items.Add(selectDiv);
      foreach( DataRow row in table.Rows )
      {
        PKListItem item = new PKListItem(row, row["Name"] as string);
        cb_Division.Items.Add(item);
        if( inDivisionKey != null && item.Key == inDivisionKey ) selectDiv = item;
      }

      cb_Division.SelectedItem = selectDiv;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTrainingSite));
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
      this.cb_Status = new System.Windows.Forms.ComboBox();
      this.label6 = new System.Windows.Forms.Label();
      this.t_Comments = new System.Windows.Forms.TextBox();
      this.label7 = new System.Windows.Forms.Label();
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.siteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ms_CheckInEq = new System.Windows.Forms.ToolStripMenuItem();
      this.ms_CheckOutEq = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.mi_Docs = new System.Windows.Forms.ToolStripMenuItem();
      this.mi_MapSite = new System.Windows.Forms.ToolStripMenuItem();
      this.label9 = new System.Windows.Forms.Label();
      this.cb_Division = new System.Windows.Forms.ComboBox();
      this.dt_StartDate = new System.Windows.Forms.DateTimePicker();
      this.label4 = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.dt_EndDate = new System.Windows.Forms.DateTimePicker();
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
      // cb_Status
      // 
      resources.ApplyResources(this.cb_Status, "cb_Status");
      this.cb_Status.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Status.Items.AddRange(new object[] {
            resources.GetString("cb_Status.Items"),
            resources.GetString("cb_Status.Items1")});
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
      // menuStrip1
      // 
      resources.ApplyResources(this.menuStrip1, "menuStrip1");
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.siteToolStripMenuItem});
      this.menuStrip1.Name = "menuStrip1";
      // 
      // siteToolStripMenuItem
      // 
      this.siteToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ms_CheckInEq,
            this.ms_CheckOutEq,
            this.toolStripSeparator1,
            this.mi_Docs,
            this.mi_MapSite});
      this.siteToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
      this.siteToolStripMenuItem.MergeIndex = 43;
      resources.ApplyResources(this.siteToolStripMenuItem, "siteToolStripMenuItem");
      this.siteToolStripMenuItem.Name = "siteToolStripMenuItem";
      // 
      // ms_CheckInEq
      // 
      resources.ApplyResources(this.ms_CheckInEq, "ms_CheckInEq");
      this.ms_CheckInEq.Name = "ms_CheckInEq";
      this.ms_CheckInEq.Click += new System.EventHandler(this.mi_EqCheckIn_Click);
      // 
      // ms_CheckOutEq
      // 
      resources.ApplyResources(this.ms_CheckOutEq, "ms_CheckOutEq");
      this.ms_CheckOutEq.Name = "ms_CheckOutEq";
      this.ms_CheckOutEq.Click += new System.EventHandler(this.mi_EqCheckOut_Click);
      // 
      // toolStripSeparator1
      // 
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      // 
      // mi_Docs
      // 
      resources.ApplyResources(this.mi_Docs, "mi_Docs");
      this.mi_Docs.Name = "mi_Docs";
      this.mi_Docs.Click += new System.EventHandler(this.mi_Docs_Click);
      // 
      // mi_MapSite
      // 
      resources.ApplyResources(this.mi_MapSite, "mi_MapSite");
      this.mi_MapSite.Name = "mi_MapSite";
      this.mi_MapSite.Click += new System.EventHandler(this.mi_MapSite_Click);
      // 
      // label9
      // 
      resources.ApplyResources(this.label9, "label9");
      this.label9.Name = "label9";
      // 
      // cb_Division
      // 
      resources.ApplyResources(this.cb_Division, "cb_Division");
      this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Division.Name = "cb_Division";
      // 
      // dt_StartDate
      // 
      resources.ApplyResources(this.dt_StartDate, "dt_StartDate");
      this.dt_StartDate.Checked = false;
      this.dt_StartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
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
      resources.ApplyResources(this.dt_EndDate, "dt_EndDate");
      this.dt_EndDate.Checked = false;
      this.dt_EndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      this.dt_EndDate.Name = "dt_EndDate";
      this.dt_EndDate.ShowCheckBox = true;
      // 
      // EditTrainingSite
      // 
      this.AcceptButton = this.b_Save;
      resources.ApplyResources(this, "$this");
      this.CancelButton = this.b_Cancel;
      this.Controls.Add(this.label10);
      this.Controls.Add(this.dt_EndDate);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.dt_StartDate);
      this.Controls.Add(this.cb_Division);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.t_Comments);
      this.Controls.Add(this.t_PIN);
      this.Controls.Add(this.t_BillingNum);
      this.Controls.Add(this.t_Name);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.cb_Status);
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
      this.Name = "EditTrainingSite";
      this.ShowInTaskbar = false;
      this.Closed += new System.EventHandler(this.EditTrainingSite_Closed);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private void b_AddAddr_Click(object sender, EventArgs e)
    {
      // Adds a blank site-address control to the panel. Like the loaded ones, it is saved only
      // when DoSave runs.
      PanelHelper.InsertNewControl(new AddressListControl(mConnMgr, POI.EStyle.eSiteAddr), p_Addresses, true, true);
    }

    /// <summary>
    /// Uses the same SET list for INSERT and UPDATE, and adds the key WHERE clause only for an
    /// existing site. The site is written before the addresses because each address is saved
    /// against mSiteKey, which an insert only gets from Run. Callers test the result, but the code
    /// shown always returns true.
    /// </summary>
    protected bool DoSave()
    {
      string sqlString = (mSiteKey == null ? "INSERT" : "UPDATE");
      sqlString += " sites SET Name=@Name, BillingID=@BillingID, Status=@Status, " +
                              "PIN=@PIN, FK_Contracts=@FK_Contracts, Comments=@Comments, "+
                              "FK_Divisions=@FK_Divisions, StartDate_=@StartDate, EndDate_=@EndDate";
      if( mSiteKey != null )
      {
        sqlString += " WHERE "+PrimaryKey.WhereClause;
      }

      NonQuery qry = new NonQuery(mConnMgr, sqlString);
      qry.AddInputParameter("@Name", t_Name.Text);
      qry.AddInputParameter("@BillingID", t_BillingNum.Text);
      qry.AddInputParameter("@Status", cb_Status.SelectedIndex);
      // An empty PIN or comment box is stored as NULL rather than as an empty string.
      qry.AddInputParameter("@PIN", (t_PIN.Text.Length==0 ? null : t_PIN.Text));
      qry.AddInputParameter("@FK_Contracts", mContractKey);
      qry.AddInputParameter("@Comments", (t_Comments.Text.Length==0 ? null : t_Comments.Text));
      // The "<same as contract>" entry yields a null division key.
      qry.AddInputParameter("@FK_Divisions", ((PKListItem)cb_Division.SelectedItem).Key);
      if( dt_StartDate.Checked == true )
      {
        qry.AddInputParameter("@StartDate", dt_StartDate.Value);
      }
      else
      {
        qry.AddInputParameter("@StartDate", (PrimaryKey)null);
      }
      if( dt_EndDate.Checked == true )
      {
        qry.AddInputParameter("@EndDate", dt_EndDate.Value);
      }
      else
      {
        qry.AddInputParameter("@EndDate", (PrimaryKey)null);
      }

      if( mSiteKey == null )
      {
        // Keeping the returned key switches later saves from this window, such as one made from a
        // menu and then a Save click, to UPDATE.
        mSiteKey = qry.Run("sites");
      }
      else
      {
        mSiteKey.AddWhereParms(qry);
        qry.Run();
      }
      qry.Close();

      foreach( ItemBaseForm inForm in p_Addresses.Controls )
      {
        inForm.Save(mConnMgr, mSiteKey, ItemBaseForm.ELinkTable.eSites);
      }

      return true;
    }

    /// <summary>
    /// Closes with OK after saving. The closing then removes the window from the static list.
    /// </summary>
    private void b_Save_Click(object sender, EventArgs e)
    {
      DoSave();
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void EditTrainingSite_Closed(object sender, EventArgs e)
    {
      // Keeps GetWindow from returning a window that has been closed.
      EditTrainingSite.mWindows.Remove(this);
    }

    private void b_Cancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    private void p_Addresses_Resize(object sender, EventArgs e)
    {
      PanelHelper.ResizeControls(p_Addresses);
    }

    private void mi_EqCheckIn_Click(object sender, EventArgs e)
    {
      // A new site is saved first so that the equipment dialog receives a real site key. The same
      // pattern is used for check-out and documents.
      if( mSiteKey == null && !DoSave() ) return;
      CheckIn_Equipment form = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
      form.ShowDialog(this);
    }

    private void mi_EqCheckOut_Click(object sender, EventArgs e)
    {
      if( mSiteKey == null && !DoSave() ) return;
      CheckOut_Equipment form = new CheckOut_Equipment(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
      form.ShowDialog(this);
    }

    private void mi_Docs_Click(object sender, EventArgs e)
    {
      if( mSiteKey == null && !DoSave() ) return;
      Documents form = new Documents(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
      form.ShowDialog(this);
    }

    private void mi_MapSite_Click(object sender, EventArgs e)
    {
      // Passes the current site key to the shared map without saving first, so an unsaved site
      // passes null.
      MainForm.GetMap(mConnMgr).MapSite(mSiteKey);
    }
    
    private ConnMgr mConnMgr;

    /// <summary>
    /// A null value marks a site not yet stored. The constructor, DoSave and the menu handlers
    /// branch on it.
    /// </summary>
    private PrimaryKey mSiteKey;
    /// <summary>
    /// Needed to create a site and written on every save. When the caller omits it, LoadData fills
    /// it from the row.
    /// </summary>
    private PrimaryKey mContractKey;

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
    private System.Windows.Forms.ComboBox cb_Status;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.TextBox t_Comments;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem siteToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem ms_CheckInEq;
    private System.Windows.Forms.ToolStripMenuItem ms_CheckOutEq;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.ComboBox cb_Division;
    private System.Windows.Forms.ToolStripMenuItem mi_Docs;
    private System.Windows.Forms.DateTimePicker dt_StartDate;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.DateTimePicker dt_EndDate;
    private System.Windows.Forms.ToolStripMenuItem mi_MapSite;

    /// <summary>
    /// Holds every open editor, added in the constructor and removed in the Closed handler, and
    /// searched by GetWindow.
    /// </summary>
    private static ArrayList mWindows = new ArrayList();
  }
}
