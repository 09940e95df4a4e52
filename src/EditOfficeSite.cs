/*
 * Shows a Windows Forms dialog that creates or edits one row of the sites table, along with its
 * division choice and its list of addresses, reading and writing through ConnMgr with Query and
 * NonQuery. The constructor calls PrepareForNew when no site key is given, which needs a contract
 * key, copies billing data from the contract and picks a free PIN. Otherwise it calls LoadData,
 * which fills the controls from the stored row and adds one address control per addresses row.
 * DoSave turns the controls into one INSERT or UPDATE, then has each address control save itself
 * against the site key. A static list of open editors is added to in the constructor and trimmed
 * on close, so GetWindow can find an editor that is already open for a site.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;

using HQ.Polygraphs;

namespace HQ
{
	public class EditOfficeSite : Form
	{
		private ConnMgr	mConnMgr;
		
		/// <summary>
		/// Null while the site is not yet stored; DoSave fills it from the insert, and later saves
		/// then take the UPDATE path.
		/// </summary>
		private PrimaryKey	mSiteKey;
		/// <summary>
		/// Required for a new site; when editing, LoadData fills it from FK_Contracts if the caller
		/// passed null.
		/// </summary>
		private PrimaryKey					mContractKey;

		private Label label3;
		private Label label1;
		private Label label2;
		private TextBox t_Name;
		private TextBox t_BillingNum;
		private TextBox t_PIN;
		private Label label5;
		private Panel p_Addresses;
		private Button b_AddAddr;
		private Button b_Save;
		private Button b_Cancel;
		private ComboBox cb_Status;
		private Label label6;
		private TextBox t_Comments;
		private Label label7;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem siteToolStripMenuItem;
		private ToolStripMenuItem ms_CheckInEq;
		private ToolStripMenuItem ms_CheckOutEq;
		private ToolStripSeparator toolStripSeparator1;
		private Label label9;
		private ComboBox cb_Division;
		private ToolStripMenuItem mi_Docs;
		private DateTimePicker dt_StartDate;
		private Label label4;
		private Label label10;
		private DateTimePicker dt_EndDate;
		private CheckBox c_WaiveCopay;
		private ToolStripMenuItem mi_MapSite;

		/// <summary>
		/// Holds every open editor from construction until its Closed event, so GetWindow can
		/// search it.
		/// </summary>
		private static ArrayList mWindows = new ArrayList();
		

		public static EditOfficeSite GetWindow(PrimaryKey inKey)
		{
			foreach (EditOfficeSite eoe in mWindows)
			{
				if (eoe.mSiteKey == inKey)
					return eoe;
			}

			return null;
		}

		public EditOfficeSite(ConnMgr inConnMgr, PrimaryKey inSiteKey, PrimaryKey inContractKey)
		{
			InitializeComponent();
			mWindows.Add(this);
			mConnMgr = inConnMgr;
			mSiteKey = inSiteKey;
			mContractKey = inContractKey;
			if (mSiteKey == null)
				PrepareForNew();
			else
				LoadData();
		}
		

		public PrimaryKey		SiteKey
		{
			get { return mSiteKey; }
		}

		public string			SiteName
		{
			get { return t_Name.Text; }
		}

		public string			SitePIN
		{
			get { return t_PIN.Text; }
		}

		public string			SiteBillingID
		{
			get { return t_BillingNum.Text; }
		}

		public Site.EStatus		SiteStatus
		{
			// The combo index is used directly as the enum value, matching how LoadData and DoSave
			// store Status.
			get { return (Site.EStatus)cb_Status.SelectedIndex; }
		}

		public DateTime?		StartDate
		{
			get { return dt_StartDate.Checked ? (DateTime?)dt_StartDate.Value : null; }
		}

		public DateTime?		EndDate
		{
			get { return dt_EndDate.Checked ? (DateTime?)dt_EndDate.Value : null; }
		}

		public PrimaryKey		DivisionKey
		{
			// Returns a null key when the "<same as contract>" placeholder is selected.
			get { return ((PKListItem)cb_Division.SelectedItem).Key; }
		}

		public string			DivisionName
		{
			get { return (cb_Division.SelectedIndex == 0) ? "" : ((PKListItem)cb_Division.SelectedItem).Text; }
		}


		/// <summary>
		/// Parses inPIN as an integer and probes upward from the next value, formatted to three
		/// digits, for a PIN no site uses. For example, "041" checks "042", then "043", and so on.
		/// It returns null if no free value is found. A non-numeric inPIN makes int.Parse throw.
		/// </summary>
		protected string FindNextPIN(string inPIN)
		{
			int val = int.Parse(inPIN);
			int counter = val + 1;	// start at the end and work around to the beginning...
			while (counter > val)
			{
				string SQL = "SELECT PIN FROM sites WHERE PIN=@PIN";
				Query sel = new Query(mConnMgr, SQL, "sites");
				// D3 pads the number so it matches stored PINs, e.g. 42 becomes "042".
				sel.AddInputParameter("@PIN", string.Format("{0:D3}", counter));
				DataTable tbl = sel.Run();
				sel.Close();
				if (tbl.Rows.Count == 0)
					return string.Format("{0:D3}", counter);

				++counter;
				if (counter > 999)
					counter = 0;
			}
			return null;
		}

		/// <summary>
		/// Prefers the number after this contract's highest PIN. If the contract has no PINs, it
		/// uses the number after the highest PIN of any site, and if there are none at all it
		/// starts at "100".
		/// </summary>
		protected void AssignPIN()
		{
			string SQL = "SELECT PIN FROM sites WHERE FK_Contracts=@FK_Contracts AND PIN IS NOT NULL ORDER BY PIN DESC LIMIT 1";
			Query sel = new Query(mConnMgr, SQL, "sites");
			mContractKey.AddWhereParms(sel, "@FK_Contracts");
			DataTable tbl = sel.Run();
			sel.Close();
			string newPIN = null;
			if (tbl.Rows.Count > 0)
			{
				newPIN = FindNextPIN(tbl.Rows[0]["PIN"] as string);
			}
			else
			{
				SQL = "SELECT PIN FROM sites ORDER BY PIN DESC LIMIT 1";
				sel = new Query(mConnMgr, SQL, "sites");
				tbl = sel.Run();
				sel.Close();
				// Guards against a top row whose PIN is NULL before parsing it.
				if (tbl.Rows.Count > 0 && !tbl.Rows[0].IsNull("PIN"))
					newPIN = FindNextPIN(tbl.Rows[0]["PIN"] as string);
				else
					newPIN = "100";
			}
				
			// A null result leaves the box empty, which DoSave stores as a NULL PIN.
			if (newPIN != null)
				t_PIN.Text = newPIN;
			else
				t_PIN.Text = "";
		}

		/// <summary>
		/// Assumes the contract row exists, because Rows[0] is read without a count check.
		/// </summary>
		protected void PrepareForNew()
		{
			if (mContractKey == null)
				throw new Exception("Contract Key must be specified for a new Site.");

			cb_Status.SelectedIndex = 1;	// default to ACTIVE
			string SQLx = "SELECT BillingID, StartDate FROM contracts WHERE " + PrimaryKey.WhereClause;
			Query sel = new Query(mConnMgr, SQLx, "contracts");
			mContractKey.AddWhereParms(sel);
			DataTable tbl = sel.Run();
			sel.Close();
			DataRow contractRow = tbl.Rows[0];
			t_BillingNum.Text = contractRow["BillingID"] as string;
			// The designer leaves dt_StartDate unchecked, so this value is only a suggestion;
			// StartDate stays null unless the user ticks the box.
			dt_StartDate.Value = (DateTime)contractRow["StartDate"];
			AssignPIN();
			LoadDivisions(null);
		}


		protected void LoadData()
		{
			string SQL = "SELECT * FROM sites WHERE " + PrimaryKey.WhereClause;
			Query sel = new Query(mConnMgr, SQL, "sites");
			mSiteKey.AddWhereParms(sel);
			DataTable tbl = sel.Run();
			sel.Close();

			DataRow theSite = tbl.Rows[0];
			t_BillingNum.Text = theSite["BillingID"] as string;
			t_Name.Text = theSite["Name"] as string;
			t_PIN.Text = theSite["PIN"] as string;
			t_Comments.Text = theSite["Comments"] as string;
			// Status is stored as the combo index, so the stored values must stay within the
			// combo's item count.
			cb_Status.SelectedIndex	= (int)theSite["Status"];
			if (!theSite.IsNull("StartDate_"))
			{
				dt_StartDate.Value = (DateTime)theSite["StartDate_"];
				dt_StartDate.Checked = true;
			}
			if (!theSite.IsNull("EndDate_"))
			{
				dt_EndDate.Value = (DateTime)theSite["EndDate_"];
				dt_EndDate.Checked = true;
			}

			// A NULL options column is read as no options, and only the waive-copay bit is shown
			// on the form.
			PolyScheduler.EOptions siteOptions = theSite.IsNull("SiteDefSchOptions") ? PolyScheduler.EOptions.eNone : (PolyScheduler.EOptions)theSite["SiteDefSchOptions"];
			c_WaiveCopay.Checked = (siteOptions & PolyScheduler.EOptions.eWaiveCopay) != 0;

			// Keeps the site's own contract so DoSave writes the same FK_Contracts back.
			if (mContractKey == null)
				mContractKey = new PrimaryKey(theSite, "FK_Contracts");

			// Passing the current division lets LoadDivisions list it even if it is no longer
			// active.
			LoadDivisions(theSite.IsNull("FK_Divisions") ? null : new PrimaryKey(theSite, "FK_Divisions"));

			SQL = "SELECT * FROM addresses WHERE FK_Sites=@FK_Sites";
			sel = new Query(mConnMgr, SQL, "addresses");
			mSiteKey.AddWhereParms(sel, "@FK_Sites");
			tbl = sel.Run();
			sel.Close();

			foreach (DataRow row in tbl.Rows)
			{
				AddressListControl alc = new AddressListControl(row, mConnMgr);
				PanelHelper.InsertNewControl(alc, p_Addresses, false, true);
			}
		}

		/// <summary>
		/// Rebuilds the combo with a null-key placeholder first, followed by the divisions sorted
		/// by name. The placeholder stays selected unless a row's key equals inDivisionKey.
		/// </summary>
		private void LoadDivisions(PrimaryKey inDivisionKey)
		{
			cb_Division.Items.Clear();
			// first query for all active divisions and add them to the combo
			string SQL = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active";
			if (inDivisionKey != null)
				SQL += " OR PK_Index=@DivKey";
			SQL += " ORDER BY Name";
			Query sel = new Query(mConnMgr, SQL, "divisions");
			sel.AddInputParameter("@Active", true);
			if (inDivisionKey != null)
				sel.AddInputParameter("@DivKey", inDivisionKey);
			DataTable tbl = sel.Run();
			sel.Close();
			PKListItem selItem = new PKListItem((PrimaryKey)null, "<same as contract>");
			cb_Division.Items.Add(selItem);
			foreach (DataRow row in tbl.Rows)
			{
				PKListItem pkItem = new PKListItem(row, row["Name"] as string);
				cb_Division.Items.Add(pkItem);

				if (inDivisionKey != null && pkItem.Key == inDivisionKey)
					selItem = pkItem;
			}
			cb_Division.SelectedItem = selItem;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditOfficeSite));
			t_Name = new TextBox();
			label3 = new Label();
			t_BillingNum = new TextBox();
			label1 = new Label();
			t_PIN = new TextBox();
			label2 = new Label();
			label5 = new Label();
			p_Addresses = new Panel();
			b_AddAddr = new Button();
			b_Save = new Button();
			b_Cancel = new Button();
			cb_Status = new ComboBox();
			label6 = new Label();
			t_Comments = new TextBox();
			label7 = new Label();
			menuStrip1 = new MenuStrip();
			siteToolStripMenuItem = new ToolStripMenuItem();
			ms_CheckInEq = new ToolStripMenuItem();
			ms_CheckOutEq = new ToolStripMenuItem();
			toolStripSeparator1 = new ToolStripSeparator();
			mi_Docs = new ToolStripMenuItem();
			mi_MapSite = new ToolStripMenuItem();
			label9 = new Label();
			cb_Division = new ComboBox();
			dt_StartDate = new DateTimePicker();
			label4 = new Label();
			label10 = new Label();
			dt_EndDate = new DateTimePicker();
			c_WaiveCopay = new CheckBox();
			menuStrip1.SuspendLayout();
			SuspendLayout();
			// 
			// t_Name
			// 
			resources.ApplyResources(t_Name, "t_Name");
			t_Name.Name = "t_Name";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// t_BillingNum
			// 
			resources.ApplyResources(t_BillingNum, "t_BillingNum");
			t_BillingNum.Name = "t_BillingNum";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// t_PIN
			// 
			resources.ApplyResources(t_PIN, "t_PIN");
			t_PIN.Name = "t_PIN";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			// 
			// p_Addresses
			// 
			resources.ApplyResources(p_Addresses, "p_Addresses");
			p_Addresses.BorderStyle = BorderStyle.FixedSingle;
			p_Addresses.Name = "p_Addresses";
			p_Addresses.Resize += p_Addresses_Resize;
			// 
			// b_AddAddr
			// 
			resources.ApplyResources(b_AddAddr, "b_AddAddr");
			b_AddAddr.Name = "b_AddAddr";
			b_AddAddr.Click += b_AddAddr_Click;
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
			b_Cancel.Click += b_Cancel_Click;
			// 
			// cb_Status
			// 
			resources.ApplyResources(cb_Status, "cb_Status");
			cb_Status.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Status.Items.AddRange(new object[] { resources.GetString("cb_Status.Items"), resources.GetString("cb_Status.Items1") });
			cb_Status.Name = "cb_Status";
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			// 
			// t_Comments
			// 
			t_Comments.AcceptsReturn = true;
			t_Comments.AcceptsTab = true;
			resources.ApplyResources(t_Comments, "t_Comments");
			t_Comments.Name = "t_Comments";
			// 
			// label7
			// 
			resources.ApplyResources(label7, "label7");
			label7.Name = "label7";
			// 
			// menuStrip1
			// 
			resources.ApplyResources(menuStrip1, "menuStrip1");
			menuStrip1.Items.AddRange(new ToolStripItem[] { siteToolStripMenuItem });
			menuStrip1.Name = "menuStrip1";
			// 
			// siteToolStripMenuItem
			// 
			resources.ApplyResources(siteToolStripMenuItem, "siteToolStripMenuItem");
			siteToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ms_CheckInEq, ms_CheckOutEq, toolStripSeparator1, mi_Docs, mi_MapSite });
			siteToolStripMenuItem.MergeAction = MergeAction.Append;
			siteToolStripMenuItem.MergeIndex = 43;
			siteToolStripMenuItem.Name = "siteToolStripMenuItem";
			// 
			// ms_CheckInEq
			// 
			resources.ApplyResources(ms_CheckInEq, "ms_CheckInEq");
			ms_CheckInEq.Name = "ms_CheckInEq";
			ms_CheckInEq.Click += mi_EqCheckIn_Click;
			// 
			// ms_CheckOutEq
			// 
			resources.ApplyResources(ms_CheckOutEq, "ms_CheckOutEq");
			ms_CheckOutEq.Name = "ms_CheckOutEq";
			ms_CheckOutEq.Click += mi_EqCheckOut_Click;
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
			toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// mi_Docs
			// 
			resources.ApplyResources(mi_Docs, "mi_Docs");
			mi_Docs.Name = "mi_Docs";
			mi_Docs.Click += mi_Docs_Click;
			// 
			// mi_MapSite
			// 
			resources.ApplyResources(mi_MapSite, "mi_MapSite");
			mi_MapSite.Name = "mi_MapSite";
			mi_MapSite.Click += mi_MapSite_Click;
			// 
			// label9
			// 
			resources.ApplyResources(label9, "label9");
			label9.Name = "label9";
			// 
			// cb_Division
			// 
			resources.ApplyResources(cb_Division, "cb_Division");
			cb_Division.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Division.Name = "cb_Division";
			// 
			// dt_StartDate
			// 
			resources.ApplyResources(dt_StartDate, "dt_StartDate");
			dt_StartDate.Checked = false;
			dt_StartDate.Format = DateTimePickerFormat.Short;
			dt_StartDate.Name = "dt_StartDate";
			dt_StartDate.ShowCheckBox = true;
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// label10
			// 
			resources.ApplyResources(label10, "label10");
			label10.Name = "label10";
			// 
			// dt_EndDate
			// 
			resources.ApplyResources(dt_EndDate, "dt_EndDate");
			dt_EndDate.Checked = false;
			dt_EndDate.Format = DateTimePickerFormat.Short;
			dt_EndDate.Name = "dt_EndDate";
			dt_EndDate.ShowCheckBox = true;
			// 
			// c_WaiveCopay
			// 
			resources.ApplyResources(c_WaiveCopay, "c_WaiveCopay");
			c_WaiveCopay.Name = "c_WaiveCopay";
			c_WaiveCopay.UseVisualStyleBackColor = true;
			// 
			// EditOfficeSite
			// 
			AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			CancelButton = b_Cancel;
			Controls.Add(c_WaiveCopay);
			Controls.Add(label10);
			Controls.Add(dt_EndDate);
			Controls.Add(label4);
			Controls.Add(dt_StartDate);
			Controls.Add(cb_Division);
			Controls.Add(label9);
			Controls.Add(t_Comments);
			Controls.Add(t_PIN);
			Controls.Add(t_BillingNum);
			Controls.Add(t_Name);
			Controls.Add(label7);
			Controls.Add(label6);
			Controls.Add(cb_Status);
			Controls.Add(b_Cancel);
			Controls.Add(b_Save);
			Controls.Add(b_AddAddr);
			Controls.Add(p_Addresses);
			Controls.Add(label5);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(label3);
			Controls.Add(menuStrip1);
			MainMenuStrip = menuStrip1;
			Name = "EditOfficeSite";
			ShowInTaskbar = false;
			Closed += EditOfficeSite_Closed;
			menuStrip1.ResumeLayout(false);
			menuStrip1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	private void b_AddAddr_Click(object sender, System.EventArgs e)
	{
		AddressListControl alc = new AddressListControl(mConnMgr, POI.EStyle.eSiteAddr);
		PanelHelper.InsertNewControl(alc, p_Addresses, true, true);
	}

	/// <summary>
	/// Both statements share one SET list, with only the WHERE clause added for an update. The
	/// method returns true in every path that finishes.
	/// </summary>
	protected bool DoSave()
	{
		string SQL ;

		if (mSiteKey == null) // new one!
			SQL = "INSERT";
		else
			SQL = "UPDATE";
		SQL +=
			" sites SET Name=@Name, BillingID=@BillingID, Status=@Status, PIN=@PIN" +
			",FK_Contracts=@FK_Contracts,Comments=@Comments, FK_Divisions=@FK_Divisions, StartDate_=@StartDate, EndDate_=@EndDate" +
			",SiteDefSchOptions=@SiteDefSchOptions";
		if (mSiteKey != null) // update
			SQL += " WHERE " + PrimaryKey.WhereClause;

		NonQuery nonQ = new NonQuery(mConnMgr, SQL);
		nonQ.AddInputParameter("@Name", t_Name.Text);
		nonQ.AddInputParameter("@BillingID", t_BillingNum.Text);
		nonQ.AddInputParameter("@Status", cb_Status.SelectedIndex);
		// An empty PIN or empty comments are written as NULL, not as an empty string.
		nonQ.AddInputParameter("@PIN", t_PIN.Text.Length == 0 ? null : t_PIN.Text);
		nonQ.AddInputParameter("@FK_Contracts", mContractKey);
		nonQ.AddInputParameter("@Comments", t_Comments.Text.Length == 0 ? null : t_Comments.Text);
		// The placeholder item's null key stores NULL, meaning the site follows the contract's
		// division.
		nonQ.AddInputParameter("@FK_Divisions", ((PKListItem)cb_Division.SelectedItem).Key);
		if (dt_StartDate.Checked)
			nonQ.AddInputParameter("@StartDate", dt_StartDate.Value);
		else
			nonQ.AddInputParameter("@StartDate", (PrimaryKey)null);
		if (dt_EndDate.Checked)
			nonQ.AddInputParameter("@EndDate", dt_EndDate.Value);
		else
			nonQ.AddInputParameter("@EndDate", (PrimaryKey)null);
		// The column ends up holding either this value or NULL; LoadData reads NULL as no options.
		const int cDefOptionsWaveCopay = 128;
		if (c_WaiveCopay.Checked)
			nonQ.AddInputParameter("@SiteDefSchOptions", cDefOptionsWaveCopay);
		else
			nonQ.AddInputParameter("@SiteDefSchOptions", (PrimaryKey)null);

		if (mSiteKey == null) // new one!
		{
			// Run("sites") returns the new row's key, which the address saves below and later menu
			// actions depend on.
			mSiteKey = nonQ.Run("sites");
		}
		else
		{
			mSiteKey.AddWhereParms(nonQ);
			nonQ.Run();
		}

		nonQ.Close();

		// Addresses are saved after the site row so that a new site already has a key to link them
		// to.
		foreach (ItemBaseForm form in p_Addresses.Controls)
			form.Save(mConnMgr, mSiteKey, ItemBaseForm.ELinkTable.eSites);
		return true;
	}

	private void b_Save_Click(object sender, System.EventArgs e)
	{
		DoSave();

		DialogResult = DialogResult.OK;
		Close();
	}

	private void EditOfficeSite_Closed(object sender, System.EventArgs e)
	{
		// After this, GetWindow no longer returns this closed form.
		mWindows.Remove(this);
	}

	private void b_Cancel_Click(object sender, EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
		Close();
	}

	private void p_Addresses_Resize(object sender, System.EventArgs e)
	{
		PanelHelper.ResizeControls(p_Addresses);
	}

	private void mi_EqCheckIn_Click(object sender, EventArgs e)
	{
		// Equipment and document dialogs need a stored site key, so a new site is saved first.
		if (mSiteKey == null)
		{	// user is trying to check-in equipment at this office, but the office has not yet been created
			if (!DoSave())
				return;
		}
		CheckIn_Equipment dlg = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
		dlg.ShowDialog(this);
	}

	private void mi_EqCheckOut_Click(object sender, EventArgs e)
	{
		if (mSiteKey == null)
		{	// user is trying to check-out equipment to this office, but the office has not yet been created
			if (!DoSave())
				return;
		}
		CheckOut_Equipment dlg = new CheckOut_Equipment(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
		dlg.ShowDialog(this);
	}

	private void mi_Docs_Click(object sender, System.EventArgs e)
	{
		if (mSiteKey == null)
		{	// user is trying to view documents for this site, but the site has not yet been created
			if (!DoSave())
				return;
		}
		Documents dlg = new Documents(mConnMgr, PrimaryKey.EOwner.eSite, mSiteKey);
		dlg.Show(this);
	}
	private void mi_MapSite_Click(object sender, System.EventArgs e)
	{
        Map mf = MainForm.GetMap(mConnMgr);
        mf.MapSite(mSiteKey);
	}
}
}
