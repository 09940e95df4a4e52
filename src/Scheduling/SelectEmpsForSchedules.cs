/*
 * Shows a dialog that lets the user choose which employees to schedule, either everyone the user's
 * edit permissions reach or everyone tied to one chosen division, client, contract, site or post.
 * On load it reads the user's permissions, which decide whether the "all" and "permissions"
 * options are enabled and which divisions are listed. Five combo boxes form a cascade: a change in
 * one reloads the next, down to posts, and each level is filtered by the chosen division and by
 * the date window. Pressing Select runs the matching DoSelectBy method(s), which add employee keys
 * from actual shifts and permanent assignments to a shared list and then drop repeats. Callers
 * read the result through Employees after the dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace HQ.Scheduling
{
	/// <summary>
	/// Modal dialog. Employees stays null unless Select finishes with one of the options checked.
	/// </summary>
	public class SelectEmpsForSchedules : System.Windows.Forms.Form
	{
		/// <summary>
		/// Connection used for every query and for loading permissions.
		/// </summary>
		private ConnMgr				mConnMgr;
		/// <summary>
		/// Permission objects for the current user, loaded once by LoadPerms and read again by
		/// LoadDivisions, DoSelectAll and DoSelectByPerms, so LoadPerms must run first.
		/// </summary>
		private ArrayList			mPerms;
		/// <summary>
		/// Start of the date window, used to filter the combo lists and as the lower bound for
		/// shifts and assignments.
		/// </summary>
		private DateTime			mStartDate;
		/// <summary>
		/// End of the date window. Only the combo list queries use it; the employee queries look
		/// only at mStartDate.
		/// </summary>
		private DateTime			mEndDate;
		/// <summary>
		/// Collected employee keys, rebuilt on each Select click and filled by the DoSelectBy
		/// methods.
		/// </summary>
		private List<PrimaryKey>	mEmployees;
		
		private System.Windows.Forms.Label			label1;
		private System.Windows.Forms.Label			label3;
		private System.Windows.Forms.RadioButton	rb_Perms;
		private System.Windows.Forms.Label			label4;
		private System.Windows.Forms.RadioButton	rb_Division;
		private System.Windows.Forms.Label			label5;
		private System.Windows.Forms.RadioButton	rb_Client;
		private System.Windows.Forms.Label			label6;
		private System.Windows.Forms.RadioButton	rb_Contract;
		private System.Windows.Forms.Label			label7;
		private System.Windows.Forms.RadioButton	rb_Site;
		private System.Windows.Forms.Label			label8;
		private System.Windows.Forms.RadioButton	rb_Post;
		private System.Windows.Forms.ComboBox		cb_Division;
		private System.Windows.Forms.ComboBox		cb_Client;
		private System.Windows.Forms.ComboBox		cb_Contract;
		private System.Windows.Forms.ComboBox		cb_Site;
		private System.Windows.Forms.ComboBox		cb_Post;
		private System.Windows.Forms.Button			b_Select;
		private System.Windows.Forms.Button			b_Cancel;
		private System.Windows.Forms.Label label2;
		private RadioButton rb_All;
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		private PictureBox pictureBox3;
		private PictureBox pictureBox4;
		private PictureBox pictureBox5;
		private RadioButton rb_Security;
		private RadioButton rb_Office;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Uses a default window that starts on the most recent Sunday and runs one calendar month.
		/// </summary>
		public SelectEmpsForSchedules(ConnMgr inConnMgr)
		{
			InitializeComponent();

			mConnMgr	= inConnMgr;
			mStartDate	= System.DateTime.Today;
			// Walks back one day at a time to Sunday. From a Wednesday it steps back 3 days, and
			// on a Sunday it does not move.
			while (mStartDate.DayOfWeek != DayOfWeek.Sunday)
				mStartDate = mStartDate.AddDays(-1.0);
			mEndDate	= mStartDate.AddMonths(1);

			// Permissions must load before divisions, because the division filter is built from
			// mPerms.
			LoadPerms();
			LoadDivisions();
			// Without edit permission the permissions option stays disabled, so the division
			// option is checked as the default choice.
			if (!rb_Perms.Enabled)
				rb_Division.Checked = true;
		}

		/// <summary>
		/// Same setup as the other constructor, but the caller supplies the date window.
		/// </summary>
		public SelectEmpsForSchedules(ConnMgr inConnMgr,DateTime inStartDate,DateTime inEndDate)
		{
			InitializeComponent();

			mConnMgr	= inConnMgr;
			mStartDate	= inStartDate;
			mEndDate	= inEndDate;

			LoadPerms();
			LoadDivisions();
			if (!rb_Perms.Enabled)
				rb_Division.Checked = true;
		}

		/// <summary>
		/// Null until Select succeeds, so a cancelled dialog leaves it null.
		/// </summary>
		public List<PrimaryKey> Employees
		{
			get { return mEmployees; }
		}

		/// <summary>
		/// Enables the "all" and "permissions" options as soon as one permission carries the edit
		/// flag. If none does, their enabled state stays as the form's resources set it.
		/// </summary>
		private void LoadPerms()
		{
			mPerms = Permission.LoadPermsForCurrentUser(mConnMgr);
			foreach (Permission lPerm in mPerms)
			{
				if ((lPerm.Perms & Permission.EPermissions.eEdit) != 0)
				{
					rb_All.Enabled	= true;
					rb_Perms.Enabled = true;
					break;
				}
			}
		}

		/// <summary>
		/// Fills the division box with active divisions, sorted by name, limited to those the
		/// user's edit permissions cover.
		/// </summary>
		private void LoadDivisions()
		{
			cb_Division.Items.Clear();

			//	Build query filter
			string lFilter	= " AND (";
			bool lFirst		= true;
			// Any edit permission with AllDivisions clears the filter and stops the loop, so every
			// active division is listed. Otherwise each edit permission adds its division index to
			// an OR list.
			foreach (Permission lPerm in mPerms)
			{
				if ((lPerm.Perms & Permission.EPermissions.eEdit) != 0)
				{
					if (lPerm.AllDivisions)
					{
						lFilter = "";
						break;
					}
					else
					{
						if (lFirst)
							lFilter += "PK_Index=" + lPerm.Division.Index;
						else
							lFilter += " OR PK_Index=" + lPerm.Division.Index;

						lFirst = false;
					}
				}
			}
			// Division keys from GetAllDivisionsForCurrentUser are added to the same OR list. For
			// example, permissions on divisions 3 and 8 plus user division 8 give " AND
			// (PK_Index=3 OR PK_Index=8 OR PK_Index=8)"; the repeat does no harm in SQL.
			if (lFilter.Length > 0)
			{
				foreach (PrimaryKey lKey in mConnMgr.GetAllDivisionsForCurrentUser())
				{
					if (lFirst)
						lFilter += "PK_Index=" + lKey.Index;
					else
						lFilter += " OR PK_Index=" + lKey.Index;

					lFirst = false;
				}

				lFilter += ")";
			}

			string lQuery	=	"SELECT PK_Index, Name FROM divisions WHERE Active=@Active" +
								lFilter +
								" ORDER BY Name";


			// Only the Active flag is a parameter; the index filter is built as text from the
			// keys.
			Query lQuery2	= new Query(mConnMgr,lQuery, "divisions");
			lQuery2.AddInputParameter("@Active", true);
			DataTable lTable = lQuery2.Run();
			lQuery2.Close();

			//		Put the divisions into the box
			foreach (DataRow lRow in lTable.Rows)
			{
				// Each item keeps its row so the key can be read back later through
				// PKListItem.Key.
				PKListItem lItem = new PKListItem(lRow, lRow["Name"] as string);
				cb_Division.Items.Add(lItem);
			}
			// Setting SelectedIndex to 0 raises cb_Division_SelectedIndexChanged, which starts the
			// cascade that loads clients, contracts, sites and posts.
			if (cb_Division.Items.Count > 0)
			{
				cb_Division.Enabled		= true;
				cb_Division.SelectedIndex	= 0;
				rb_Division.Enabled			= true;
			}
			else
			{
				cb_Division.Enabled		= false;
				rb_Division.Enabled			= false;
				rb_Division.Enabled		= true;
			}
		}

		/// <summary>
		/// Lists clients linked to the chosen division through the client itself, any of its
		/// contracts or any of those contracts' sites, which gives the widest match of the cascade.
		/// </summary>
		private void LoadClients()
		{
			RadioButton		lRb = rb_Client;
			ComboBox		lCb = cb_Client;


			lCb.Items.Clear();

			// With no division selected, the client box is emptied and disabled, and the client
			// option is left as it is.
			PKListItem lDivisionItem = (PKListItem)cb_Division.SelectedItem;
			if (lDivisionItem	== null)
			{
				lCb.Enabled	= false;
				return;
			}

			//	Query the database
			string lQuery	= "SELECT DISTINCT clients.PK_Index, clients.Name FROM clients" +
			
							" INNER JOIN contracts ON contracts.FK_Clients=clients.PK_Index" +
							" INNER JOIN sites ON sites.FK_Contracts=contracts.PK_Index" +
							
							" WHERE clients.Status=@Status AND clients.Classification=@Classification" +
							"   AND (contracts.ContractType=@ContractType1 OR contracts.ContractType=@ContractType2)" +
							"   AND contracts.Status>@Pending AND contracts.Status<@ConStatus" +
							"   AND (clients.FK_Divisions=@FK_Divisions OR contracts.FK_Divisions=@FK_Divisions OR sites.FK_Divisions=@FK_Divisions)" +
							
							" ORDER BY Name";
			
            
            //	Query the database
			Query lQuery2	= new Query(mConnMgr,lQuery, "clients");
			// These status, classification and contract type numbers are fixed filter values. Both
			// contract types are accepted here; the security/office choice only narrows the list
			// at the contract level.
			lQuery2.AddInputParameter("@Status", 200);
			lQuery2.AddInputParameter("@Pending", -1);
			lQuery2.AddInputParameter("@ConStatus", 2);
			lQuery2.AddInputParameter("@Classification", 0);
			// AddWhereParms binds the division key to the named parameter, which the query uses
			// three times.
			lDivisionItem.Key.AddWhereParms(lQuery2,"@FK_Divisions");
			lQuery2.AddInputParameter("@ContractType1", 0);
			lQuery2.AddInputParameter("@ContractType2", 254);
			DataTable lTable = lQuery2.Run();
			lQuery2.Close();

			//		Put the clients into the box
			foreach (DataRow lRow in lTable.Rows)
			{
				PKListItem lItem = new PKListItem(lRow, lRow["Name"] as string);
				lCb.Items.Add(lItem);
			}
			// Selecting the first client raises cb_Client_SelectedIndexChanged, which reloads
			// contracts. The client option is enabled only when the list has entries.
			if (lCb.Items.Count > 0)
			{
				lCb.Enabled		= true;
				lCb.SelectedIndex	= 0;
				lCb.Enabled		= true;
				lRb.Enabled			= true;
			}
			else
			{
				lCb.Enabled		= false;
				lCb.Enabled		= false;
				lRb.Enabled		= false;
			}
		}

		/// <summary>
		/// Lists contracts of the chosen client that fall within the date window and have the
		/// contract type picked by the security/office buttons.
		/// </summary>
		private void LoadContracts()
		{
			RadioButton		lRb = rb_Contract;
			ComboBox		lCb = cb_Contract;


			lCb.Items.Clear();

			PKListItem lDivisionItem = (PKListItem)cb_Division.SelectedItem;
			PKListItem lClientItem = (PKListItem)cb_Client.SelectedItem;

			// Both a division and a client must be selected, otherwise the box is emptied and
			// disabled.
			if (lDivisionItem == null || lClientItem == null)
			{
				lCb.Enabled	= false;
				return;
			}

			//	Query the database
			string lQuery	= "SELECT DISTINCT contracts.PK_Index, contracts.Name FROM contracts" +

							" INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
							" INNER JOIN sites ON sites.FK_Contracts=contracts.PK_Index" +

							" WHERE contracts.FK_Clients=@FK_Clients" +
							" AND contracts.Status>@Pending AND contracts.Status<@Status" +
							"   AND contracts.ContractType=@ContractType" +
							"   AND ((clients.FK_Divisions=@FK_Divisions AND contracts.FK_Divisions IS NULL) OR contracts.FK_Divisions=@FK_Divisions OR sites.FK_Divisions=@FK_Divisions)" +
							"   AND contracts.StartDate<=@End AND (contracts.EndDate IS NULL OR contracts.EndDate>=@Start)" +

							" ORDER BY Name";


			//	Query the database
			Query lQuery2	= new Query(mConnMgr,lQuery, "contracts");
			lQuery2.AddInputParameter("@FK_Clients", lClientItem.Key);
			lQuery2.AddInputParameter("@Pending", -1);
			lQuery2.AddInputParameter("@Status", 2);
			lDivisionItem.Key.AddWhereParms(lQuery2, "@FK_Divisions");

			// Contract type 0 is used when rb_Security is checked and 254 otherwise.
			if (rb_Security.Checked)
				lQuery2.AddInputParameter("@ContractType", 0);
			else
				lQuery2.AddInputParameter("@ContractType", 254);

			lQuery2.AddInputParameter("@Start", mStartDate);
			lQuery2.AddInputParameter("@End", mEndDate);

			DataTable lTable = lQuery2.Run();
			lQuery2.Close();

			//		Put the contracts into the box
			foreach (DataRow lRow in lTable.Rows)
			{
				PKListItem lItem = new PKListItem(lRow, lRow["Name"] as string);
				lCb.Items.Add(lItem);
			}
			// Selecting the first contract raises cb_Contract_SelectedIndexChanged, which reloads
			// sites.
			if (lCb.Items.Count > 0)
			{
				lCb.Enabled		= true;
				lCb.SelectedIndex	= 0;
				lCb.Enabled		= true;
				lRb.Enabled			= true;
			}
			else
			{
				lCb.Enabled		= false;
				lCb.Enabled		= false;
				lRb.Enabled		= false;
			}
		}

		/// <summary>
		/// Lists active sites of the chosen contract where both the site and its contract overlap
		/// the date window.
		/// </summary>
		private void LoadSites()
		{
			RadioButton		lRb = rb_Site;
			ComboBox		lCb = cb_Site;


			lCb.Items.Clear();

			PKListItem lDivisionItem = (PKListItem)cb_Division.SelectedItem;
			PKListItem lContractItem = (PKListItem)cb_Contract.SelectedItem;

			// A division and a contract must both be selected.
			if (lDivisionItem == null || lContractItem == null)
			{
				lCb.Enabled	= false;
				return;
			}

			//	Query the database
			string lQuery	= "SELECT DISTINCT sites.PK_Index, sites.Name FROM sites" +
			
							" INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
							" INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
							
							" WHERE sites.FK_Contracts=@FK_Contracts AND sites.Status=@Status" +
			
						    "   AND sites.StartDate_<=@End AND (sites.EndDate_ IS NULL OR sites.EndDate_>=@Start)" +
							"   AND contracts.StartDate<=@End AND (contracts.EndDate IS NULL OR contracts.EndDate>=@Start)" +
			
							"   AND ((contracts.FK_Divisions=@FK_Divisions AND sites.FK_Divisions IS NULL)" +	// contract has division, site has no division
							"        OR (clients.FK_Divisions=@FK_Divisions AND contracts.FK_Divisions IS NULL AND sites.FK_Divisions IS NULL)" + // client has divison, contract & site have no division
							"        OR sites.FK_Divisions=@FK_Divisions)" +
							
							" ORDER BY Name";
			
			
			//	Query the database
			Query lQuery2	= new Query(mConnMgr,lQuery, "sites");
			lQuery2.AddInputParameter("@FK_Contracts", lContractItem.Key);
			lQuery2.AddInputParameter("@Status", true);
			lDivisionItem.Key.AddWhereParms(lQuery2, "@FK_Divisions");
			lQuery2.AddInputParameter("@Start", mStartDate);
			lQuery2.AddInputParameter("@End", mEndDate);
			DataTable lTable = lQuery2.Run();
			lQuery2.Close();

			//		Put the sites into the box
			foreach (DataRow lRow in lTable.Rows)
			{
				PKListItem lItem = new PKListItem(lRow, lRow["Name"] as string);
				lCb.Items.Add(lItem);
			}
			// Selecting the first site raises cb_Site_SelectedIndexChanged, which reloads posts.
			if (lCb.Items.Count > 0)
			{
				lCb.Enabled		= true;
				lCb.SelectedIndex	= 0;
				lCb.Enabled		= true;
				lRb.Enabled			= true;
			}
			else
			{
				lCb.Enabled		= false;
				lCb.Enabled		= false;
				lRb.Enabled		= false;
			}
		}

		/// <summary>
		/// Lists posts of the chosen site that overlap the date window. No division test is
		/// applied, though a division must still be selected.
		/// </summary>
		private void LoadPosts()
		{
			RadioButton		lRb = rb_Post;
			ComboBox		lCb = cb_Post;

			lCb.Items.Clear();

			PKListItem lDivisionItem = (PKListItem)cb_Division.SelectedItem;
			PKListItem lSiteItem = (PKListItem)cb_Site.SelectedItem;

			if (lDivisionItem == null || lSiteItem == null)
			{
				lCb.Enabled	= false;
				return;
			}

			//	Query the database
			string lQuery	=
							"SELECT DISTINCT posts.PK_Index, posts.Name FROM posts" +

							" WHERE posts.FK_Sites=@FK_Sites AND posts.StartDate<=@End" +
							"    AND (posts.EndDate IS NULL OR posts.EndDate>=@Start)" +

							" ORDER BY Name";

			//	Query the database
			Query lQuery2	= new Query(mConnMgr,lQuery, "sites");
			lQuery2.AddInputParameter("@FK_Sites", lSiteItem.Key);
			lQuery2.AddInputParameter("@Start", mStartDate);
			lQuery2.AddInputParameter("@End", mEndDate);
			DataTable lTable = lQuery2.Run();
			lQuery2.Close();

			//		Put the posts into the box
			foreach (DataRow lRow in lTable.Rows)
			{
				PKListItem lItem = new PKListItem(lRow, lRow["Name"] as string);
				lCb.Items.Add(lItem);
			}
			// The post level ends the cascade; its change handler only checks rb_Post.
			if (lCb.Items.Count > 0)
			{
				lCb.Enabled		= true;
				lCb.SelectedIndex	= 0;
				lCb.Enabled		= true;
				lRb.Enabled			= true;
			}
			else
			{
				lCb.Enabled		= false;
				lCb.Enabled		= false;
				lRb.Enabled		= false;
			}
		}

		/// <summary>
		/// LoadClients runs first and its cascade checks the deeper radio buttons on the way down,
		/// so the level the user changed is checked last and stays checked.
		/// </summary>
		private void cb_Division_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadClients();
			this.rb_Division.Checked = true;
		}

		private void cb_Client_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadContracts();
			this.rb_Client.Checked = true;
		}

		private void cb_Contract_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadSites();
			this.rb_Contract.Checked = true;
		}

		private void cb_Site_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadPosts();
			this.rb_Site.Checked = true;
		}

		private void cb_Post_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.rb_Post.Checked = true;
		}

		/// <summary>
		/// Dispatches on the checked option. Each combo-based branch casts SelectedItem, and those
		/// options are enabled only while their box has entries.
		/// </summary>
		private void b_Select_Click(object sender, System.EventArgs e)
		{
			// A new list on each click, so a second click never adds to the previous result.
			mEmployees = new List <PrimaryKey>();
			if (rb_All.Checked)
			{
				DoSelectAll();
			}
			else if (rb_Perms.Checked)
			{
				DoSelectByPerms();
			}
			else if (rb_Division.Checked)
			{
				PKListItem lItem = (PKListItem)cb_Division.SelectedItem;
				DoSelectByDivision(lItem.Key);
			}
			else if (rb_Client.Checked)
			{
				PKListItem lItem = (PKListItem)cb_Client.SelectedItem;
				DoSelectByClient(lItem.Key);
			}
			else if (rb_Contract.Checked)
			{
				PKListItem lItem = (PKListItem)cb_Contract.SelectedItem;
				DoSelectByContract(lItem.Key);
			}
			else if (rb_Site.Checked)
			{
				PKListItem lItem = (PKListItem)cb_Site.SelectedItem;
				DoSelectBySite(lItem.Key);
			}
			else if (rb_Post.Checked)
			{
				PKListItem lItem = (PKListItem)cb_Post.SelectedItem;
				DoSelectByPost(lItem.Key);
			}
			else
				return;

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Collects employees assigned to one post from actual shifts on or after mStartDate and
		/// from permanent assignments starting on or after mStartDate, then merges the two results.
		/// </summary>
		private void DoSelectByPost(PrimaryKey inKey)
		{
			//	Query the database
			string lQuery	= 	"SELECT DISTINCT sch_actualshifts.FK_Employees FROM sch_actualshifts" +
								" LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index" +
							" WHERE sch_shifts.FK_Posts=@PrimaryKey" +
								" AND sch_actualshifts.FK_Employees IS NOT NULL" +
								"   AND sch_actualshifts.ScheduledStart>=@Start";
			
			// The query object is reused: Reset swaps in the second statement, whose parameters
			// are bound again, and Close runs only after the second Run.
			Query lQuery2 = new Query(mConnMgr, lQuery, "sch_actualshifts");
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			DataTable lTable = lQuery2.Run();
			
			foreach (DataRow lRow in lTable.Rows)
			{
				// The list is appended to rather than replaced, so DoSelectAll and DoSelectByPerms
				// can call this several times and build one combined list.
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}

			lQuery = "SELECT DISTINCT sch_permassignments.FK_Employees FROM sch_permassignments" +
					" LEFT JOIN sch_shifts ON sch_permassignments.FK_Shifts=sch_shifts.PK_Index" +
					" WHERE sch_shifts.FK_Posts=@PrimaryKey" +
					" AND sch_permassignments.FK_Employees IS NOT NULL" +
					"   AND sch_permassignments.StartDate>=@Start";

			lQuery2.Reset(lQuery);
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			lTable = lQuery2.Run();
			lQuery2.Close();

			foreach (DataRow lRow in lTable.Rows)
			{
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}
			// The two sources often name the same employee, so repeats are removed once both are
			// merged.
			RemoveDuplicates();
		}

		/// <summary>
		/// Same two-query approach as DoSelectByPost, reaching the site through post.
		/// </summary>
		private void DoSelectBySite(PrimaryKey inKey)
		{
			//	Query the database
			string lQuery	= 	"SELECT DISTINCT sch_actualshifts.FK_Employees FROM sch_actualshifts" +
								" LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index" +
								" LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
							" WHERE posts.FK_Sites=@PrimaryKey" +
								" AND sch_actualshifts.FK_Employees IS NOT NULL" +
								"   AND sch_actualshifts.ScheduledStart>=@Start";
			
			Query lQuery2 = new Query(mConnMgr, lQuery, "sch_actualshifts");
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			DataTable lTable = lQuery2.Run();
			
			foreach (DataRow lRow in lTable.Rows)
			{
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}

			lQuery = "SELECT DISTINCT sch_permassignments.FK_Employees FROM sch_permassignments" +
						" LEFT JOIN sch_shifts ON sch_permassignments.FK_Shifts=sch_shifts.PK_Index" +
						" LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
					" WHERE posts.FK_Sites=@PrimaryKey" +
						" AND sch_permassignments.FK_Employees IS NOT NULL" +
						"   AND sch_permassignments.StartDate>=@Start";

			lQuery2.Reset(lQuery);
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			lTable = lQuery2.Run();
			lQuery2.Close();

			foreach (DataRow lRow in lTable.Rows)
			{
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}

			RemoveDuplicates();
		}

		/// <summary>
		/// Same two-query approach, reaching the contract through post and site.
		/// </summary>
		private void DoSelectByContract(PrimaryKey inKey)
		{
			//	Query the database
			string lQuery	= 	"SELECT DISTINCT sch_actualshifts.FK_Employees FROM sch_actualshifts" +
								" LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index" +
								" LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
								" LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index" +
							" WHERE sites.FK_Contracts=@PrimaryKey" +
								" AND sch_actualshifts.FK_Employees IS NOT NULL" +
								"   AND sch_actualshifts.ScheduledStart>=@Start";
			
			Query lQuery2 = new Query(mConnMgr, lQuery, "sch_actualshifts");
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			DataTable lTable = lQuery2.Run();
			
			foreach (DataRow lRow in lTable.Rows)
			{
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}

			lQuery = "SELECT DISTINCT sch_permassignments.FK_Employees FROM sch_permassignments" +
						" LEFT JOIN sch_shifts ON sch_permassignments.FK_Shifts=sch_shifts.PK_Index" +
						" LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
						" LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index" +
					" WHERE sites.FK_Contracts=@PrimaryKey" +
						" AND sch_permassignments.FK_Employees IS NOT NULL" +
						"   AND sch_permassignments.StartDate>=@Start";

			lQuery2.Reset(lQuery);
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			lTable = lQuery2.Run();
			lQuery2.Close();

			foreach (DataRow lRow in lTable.Rows)
			{
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}

			RemoveDuplicates();
		}

		/// <summary>
		/// Same two-query approach, reaching the client through post, site and contract.
		/// </summary>
		private void DoSelectByClient(PrimaryKey inKey)
		{
			//	Query the database
			string lQuery	= 	"SELECT DISTINCT sch_actualshifts.FK_Employees FROM sch_actualshifts" +
								" LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index" +
								" LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
								" LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index" +
								" LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
							" WHERE contracts.FK_Clients=@PrimaryKey" +
								" AND sch_actualshifts.FK_Employees IS NOT NULL" +
								"   AND sch_actualshifts.ScheduledStart>=@Start";
			
			Query lQuery2 = new Query(mConnMgr, lQuery, "sch_actualshifts");
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			DataTable lTable = lQuery2.Run();
			
			foreach (DataRow lRow in lTable.Rows)
			{
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}

			lQuery = "SELECT DISTINCT sch_permassignments.FK_Employees FROM sch_permassignments" +
						" LEFT JOIN sch_shifts ON sch_permassignments.FK_Shifts=sch_shifts.PK_Index" +
						" LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
						" LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index" +
						" LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
					" WHERE contracts.FK_Clients=@PrimaryKey" +
						" AND sch_permassignments.FK_Employees IS NOT NULL" +
						"   AND sch_permassignments.StartDate>=@Start";

			lQuery2.Reset(lQuery);
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			lTable = lQuery2.Run();
			lQuery2.Close();

			foreach (DataRow lRow in lTable.Rows)
			{
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}

			RemoveDuplicates();
		}

		/// <summary>
		/// A shift or assignment counts for the division when its client, contract or site carries
		/// that division, so a site in division 5 under a client in division 2 matches both 2 and
		/// 5.
		/// </summary>
		private void DoSelectByDivision(PrimaryKey inKey)
		{
			//	Query the database
			string lQuery	= 	"SELECT DISTINCT sch_actualshifts.FK_Employees FROM sch_actualshifts" +
								" LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index" +
								" LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
								" LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index" +
								" LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
								" LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
							" WHERE sch_actualshifts.FK_Employees IS NOT NULL" +
							"    AND (clients.FK_Divisions=@PrimaryKey OR contracts.FK_Divisions=@PrimaryKey OR sites.FK_Divisions=@PrimaryKey)" +
								"   AND sch_actualshifts.ScheduledStart>=@Start";
			
			Query lQuery2 = new Query(mConnMgr, lQuery, "sch_actualshifts");
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			DataTable lTable = lQuery2.Run();
			
			foreach (DataRow lRow in lTable.Rows)
			{
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}

			lQuery = "SELECT DISTINCT sch_permassignments.FK_Employees FROM sch_permassignments" +
						" LEFT JOIN sch_shifts ON sch_permassignments.FK_Shifts=sch_shifts.PK_Index" +
						" LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
						" LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index" +
						" LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
						" LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
					" WHERE sch_permassignments.FK_Employees IS NOT NULL" +
					"    AND (clients.FK_Divisions=@PrimaryKey OR contracts.FK_Divisions=@PrimaryKey OR sites.FK_Divisions=@PrimaryKey)" +
					"   AND sch_permassignments.StartDate>=@Start";

			lQuery2.Reset(lQuery);
			lQuery2.AddInputParameter("@PrimaryKey", inKey);
			lQuery2.AddInputParameter("@Start", mStartDate);
			lTable = lQuery2.Run();
			lQuery2.Close();

			foreach (DataRow lRow in lTable.Rows)
			{
				PrimaryKey lEmpKey = new PrimaryKey(lRow, "FK_Employees");
				mEmployees.Add(lEmpKey);
			}

			RemoveDuplicates();
		}

		/// <summary>
		/// With an all-divisions edit permission, every division listed in the combo is gathered
		/// and the method returns early. Otherwise each edit permission that names a division adds
		/// that division, and finer levels of the permission are not looked at.
		/// </summary>
		private void DoSelectAll()
		{
			//	Get the list of users divisions
			foreach (Permission lPerm in mPerms)
			{
				if ((lPerm.Perms & Permission.EPermissions.eEdit) != 0 && lPerm.AllDivisions)
				{
					foreach (PKListItem lItem in cb_Division.Items)
						DoSelectByDivision(lItem.Key);

					RemoveDuplicates();
					return;
				}
			}

			foreach (Permission lPerm in mPerms)
			{
				if ((lPerm.Perms & Permission.EPermissions.eEdit) != 0 && lPerm.Division != null)
					DoSelectByDivision(lPerm.Division);
			}

			RemoveDuplicates();
		}

		/// <summary>
		/// Like DoSelectAll, except that each edit permission without AllDivisions is applied at
		/// its most specific level: post, then site, contract, client and finally division.
		/// </summary>
		private void DoSelectByPerms()
		{
			//	Get the list of users divisions
			foreach (Permission lPerm in mPerms)
			{
				if ((lPerm.Perms & Permission.EPermissions.eEdit) != 0 && lPerm.AllDivisions)
				{
					foreach (PKListItem lItem in cb_Division.Items)
						DoSelectByDivision(lItem.Key);

					RemoveDuplicates();
					return;
				}
			}

			foreach (Permission lPerm in mPerms)
			{
				if ((lPerm.Perms & Permission.EPermissions.eEdit) != 0)
				{
					// Only the first non-null level is used, so a permission naming both a site
					// and a post selects by the post alone.
					if (lPerm.Post != null)
						DoSelectByPost(lPerm.Post);
					else if (lPerm.Site != null)
						DoSelectBySite(lPerm.Site);
					else if (lPerm.Contract != null)
						DoSelectByContract(lPerm.Contract);
					else if (lPerm.Client != null)
						DoSelectByClient(lPerm.Client);
					else if (lPerm.Division != null)
						DoSelectByDivision(lPerm.Division);
				}
			}

			RemoveDuplicates();
		}

		/// <summary>
		/// Keeps the first occurrence of each key and preserves order, comparing with PrimaryKey's
		/// == operator. [5, 7, 5] becomes [5, 7]. The nested scan takes time quadratic in the list
		/// length.
		/// </summary>
		private void RemoveDuplicates()
		{
			List <PrimaryKey> lNewList=new List<PrimaryKey>(mEmployees.Count);
			foreach(PrimaryKey lKey in mEmployees)
			{
				bool lMatch=false;
				foreach(PrimaryKey lNewKey in lNewList)
				{
					if(lKey==lNewKey)
					{
						lMatch=true;
						break;
					}
				}
				if(!lMatch)
				{
					lNewList.Add(lKey);
				}
			}
			// mEmployees is rewritten in place only when something was removed, so the list object
			// keeps the same identity.
			if(lNewList.Count!=mEmployees.Count)
			{
				mEmployees.Clear();
				mEmployees.AddRange(lNewList);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEmpsForSchedules));
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.rb_Perms = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.rb_Division = new System.Windows.Forms.RadioButton();
			this.label5 = new System.Windows.Forms.Label();
			this.rb_Client = new System.Windows.Forms.RadioButton();
			this.label6 = new System.Windows.Forms.Label();
			this.rb_Contract = new System.Windows.Forms.RadioButton();
			this.label7 = new System.Windows.Forms.Label();
			this.rb_Site = new System.Windows.Forms.RadioButton();
			this.label8 = new System.Windows.Forms.Label();
			this.rb_Post = new System.Windows.Forms.RadioButton();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.cb_Client = new System.Windows.Forms.ComboBox();
			this.cb_Contract = new System.Windows.Forms.ComboBox();
			this.cb_Site = new System.Windows.Forms.ComboBox();
			this.cb_Post = new System.Windows.Forms.ComboBox();
			this.b_Select = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.rb_All = new System.Windows.Forms.RadioButton();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.rb_Security = new System.Windows.Forms.RadioButton();
			this.rb_Office = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// rb_Perms
			// 
			resources.ApplyResources(this.rb_Perms, "rb_Perms");
			this.rb_Perms.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Perms.Name = "rb_Perms";
			this.rb_Perms.UseVisualStyleBackColor = false;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// rb_Division
			// 
			resources.ApplyResources(this.rb_Division, "rb_Division");
			this.rb_Division.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Division.Name = "rb_Division";
			this.rb_Division.UseVisualStyleBackColor = false;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// rb_Client
			// 
			resources.ApplyResources(this.rb_Client, "rb_Client");
			this.rb_Client.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Client.Name = "rb_Client";
			this.rb_Client.UseVisualStyleBackColor = false;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// rb_Contract
			// 
			resources.ApplyResources(this.rb_Contract, "rb_Contract");
			this.rb_Contract.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Contract.Name = "rb_Contract";
			this.rb_Contract.UseVisualStyleBackColor = false;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// rb_Site
			// 
			resources.ApplyResources(this.rb_Site, "rb_Site");
			this.rb_Site.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Site.Name = "rb_Site";
			this.rb_Site.UseVisualStyleBackColor = false;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// rb_Post
			// 
			resources.ApplyResources(this.rb_Post, "rb_Post");
			this.rb_Post.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Post.Name = "rb_Post";
			this.rb_Post.UseVisualStyleBackColor = false;
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.FormattingEnabled = true;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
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
			// b_Select
			// 
			resources.ApplyResources(this.b_Select, "b_Select");
			this.b_Select.Name = "b_Select";
			this.b_Select.UseVisualStyleBackColor = true;
			this.b_Select.Click += new System.EventHandler(this.b_Select_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// rb_All
			// 
			resources.ApplyResources(this.rb_All, "rb_All");
			this.rb_All.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_All.Name = "rb_All";
			this.rb_All.UseVisualStyleBackColor = false;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox3
			// 
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// pictureBox4
			// 
			resources.ApplyResources(this.pictureBox4, "pictureBox4");
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.TabStop = false;
			// 
			// pictureBox5
			// 
			resources.ApplyResources(this.pictureBox5, "pictureBox5");
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.TabStop = false;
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
			this.rb_Office.TabStop = true;
			this.rb_Office.UseVisualStyleBackColor = true;
			this.rb_Office.CheckedChanged += new System.EventHandler(this.rb_Office_CheckedChanged);
			// 
			// SelectEmpsForSchedules
			// 
			this.AcceptButton = this.b_Select;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.rb_Office);
			this.Controls.Add(this.rb_Security);
			this.Controls.Add(this.pictureBox5);
			this.Controls.Add(this.pictureBox4);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.rb_All);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Select);
			this.Controls.Add(this.cb_Post);
			this.Controls.Add(this.cb_Site);
			this.Controls.Add(this.cb_Contract);
			this.Controls.Add(this.cb_Client);
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.rb_Post);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.rb_Site);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.rb_Contract);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.rb_Client);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.rb_Division);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.rb_Perms);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SelectEmpsForSchedules";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
#endregion

		/// <summary>
		/// Reloading clients empties the client box and selects its first entry, which reloads
		/// contracts with the newly chosen contract type.
		/// </summary>
		private void rb_Security_CheckedChanged(object sender, EventArgs e)
		{
			LoadClients();
		}

		/// <summary>
		/// Same reload as rb_Security_CheckedChanged. Switching between the two buttons raises both
		/// handlers.
		/// </summary>
		private void rb_Office_CheckedChanged(object sender, EventArgs e)
		{
			LoadClients();
		}
	}
}
