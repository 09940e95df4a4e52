/*
 * Runs a window that tracks employees through a license application checklist. The constructor
 * fills the division menu and the license and transaction combos, then lists lm_emps rows filtered
 * by division, date range, search text and status. Selecting a row loads a
 * LicenseManagerSys.EmpInfo into mEmpInfo, and SetupUI copies its ReqChecklist and Checklist bits
 * into the combos and checkboxes. Each change handler sets or clears one bit and then calls
 * ValidateChecklist, which recomputes the Ready or Setup status and saves. While mLoading is set,
 * handlers skip their writes, and a one-minute thread-pool timer polls TOPSSupport and passes row
 * refreshes to the UI thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using HQ.DevSupport;

namespace HQ
{
	public class LicenseManager : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.Panel p_Settings;
		private System.Windows.Forms.ListView lv_Employees;
		private System.Windows.Forms.ColumnHeader ch_Employee;
		private System.Windows.Forms.ColumnHeader ch_Status;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton b_Complete;
		private System.Windows.Forms.ComboBox cb_Transaction;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cb_License;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel p_PSB50Checklist;
		private System.Windows.Forms.Label l_FeeTotal;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ListView lv_Fees;
		private System.Windows.Forms.ColumnHeader ch_fee;
		private System.Windows.Forms.ColumnHeader ch_Amount;
		private System.Windows.Forms.ComboBox cb_Fingerprints;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_CheckNum;
		private System.Windows.Forms.ComboBox cb_HasLicense;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cb_USCitizen;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label l_PSB50;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox c_Certs;
		private System.Windows.Forms.CheckBox c_PSBForms;
		private System.Windows.Forms.CheckBox c_Fingerprints;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.CheckBox c_FingerprintsOnly;
		private System.Windows.Forms.ToolStripDropDownButton tb_Division;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton b_AddPerson;
		private System.Windows.Forms.ToolStripButton b_RemovePerson;
		private System.Windows.Forms.Button b_FeeDel;
		private System.Windows.Forms.Button b_FeeAdd;
		private System.Windows.Forms.ToolStripButton b_EditPerson;
		private System.Windows.Forms.ComboBox cb_ExpStatus;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox c_ProofOfRes;
		private System.Windows.Forms.CheckBox c_Check;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Panel p_Info;
		private System.Windows.Forms.ToolStripButton b_Documents;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label l_POB;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox c_ShowAll;
		private System.Windows.Forms.Label l_ProofOfRes;
		private System.Windows.Forms.Label l_DateAdded;
		private System.Windows.Forms.ToolStripButton b_NotePad;
		/// <summary>
		/// Shared connection passed to every Query, NonQuery and LicenseManagerSys call in this
		/// form.
		/// </summary>
		private ConnMgr mConnMgr;
		private MainForm mMainForm;
		/// <summary>
		/// Currently chosen division; null means the "all divisions" menu item, which makes
		/// LoadLMEmps use every division of the current user.
		/// </summary>
		private PrimaryKey mDivision;
		/// <summary>
		/// Set while controls are being filled from mEmpInfo so that change handlers do not save or
		/// recompute; SetupUI clears it at its end.
		/// </summary>
		private bool mLoading;
		/// <summary>
		/// Inclusive date range for DateAdded in LoadLMEmps; it defaults to the six months ending
		/// today.
		/// </summary>
		private DateTime mStartDate;
		private DateTime mEndDate;
		private System.Windows.Forms.Button b_Search;
		private System.Windows.Forms.Label l_Dates;
		private System.Windows.Forms.Button b_Dates;
		private System.Windows.Forms.TextBox t_Search;
		private System.Windows.Forms.CheckBox c_AltPayment;
		private System.Windows.Forms.ComboBox cb_DD214;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.CheckBox c_DD214;
		/// <summary>
		/// Record behind the selected row, or null when nothing is selected; most handlers read and
		/// change it in place before saving.
		/// </summary>
		private LicenseManagerSys.EmpInfo mEmpInfo;
		private System.Windows.Forms.ImageList il_CompleteBtn;
		private System.Windows.Forms.ListView lv_Receivables;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.CheckBox c_SupportDocs;
		private System.Windows.Forms.ColumnHeader ch_TOPS;
		private System.Windows.Forms.ToolStripButton b_TOPS;
		private System.Windows.Forms.CheckBox c_EmpVerified;
		private System.Windows.Forms.Label l_EmployeeStatus;
		private System.Windows.Forms.CheckBox c_ActivationLink;
		private System.Windows.Forms.CheckBox c_TOPSFailed;
		private System.Windows.Forms.CheckBox c_EmployeeTOPS;
		private System.Windows.Forms.CheckBox c_PSP16;
		/// <summary>
		/// Fires DoCheckTOPS on a thread-pool thread, which is why the TOPS callbacks marshal
		/// through Invoke.
		/// </summary>
		private System.Threading.Timer mTOPSTimer;
		/// <summary>
		/// Poll marker passed by reference to GetActionsSince so TOPSSupport can move it forward
		/// between polls; it starts as null.
		/// </summary>
		private DateTime? mTOPSMod;
		private TOPSSupport mTOPSSupport;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Order matters here: the fields and dates must be set before the loaders run, and
		/// LoadDivisions leaves mDivision null, so the first LoadLMEmps covers all of the user's
		/// divisions.
		/// </summary>
		public LicenseManager(ConnMgr inConnMgr, MainForm inMainForm)
		{
			this.InitializeComponent();

			// The sorter objects are not stored; they are created against the employee list and
			// the receivables list, with the receivables date sorter reversed and combined with a
			// string sorter.
			StringSorter sorter=new StringSorter(lv_Employees,0,true);
			DateSorter ds=new DateSorter(new int[]{1});
			ds.Reverse=true;
			MultiSorter ms=new MultiSorter(lv_Receivables,1,ds,0,new StringSorter(true));

			// Text typed into the search box reaches DoSearch, which reloads the employee list
			// with the new filter.
			new SearchManager(t_Search,1).DoSearch+=new SearchManager.SearchManagerDelegate(DoSearch);

			mConnMgr=inConnMgr;
			mMainForm=inMainForm;
			mEndDate=DateTime.Today;
			// Example: the range ends today and starts six calendar months earlier, and the label
			// shows both as short dates.
			mStartDate=mEndDate.AddMonths(-6);

			l_Dates.Text=String.Format("{0}-{1}",mStartDate.ToShortDateString(),mEndDate.ToShortDateString());

			mTOPSSupport=TOPSSupport.GetTOPSSupport(mConnMgr);

			LoadDivisions();
			LoadLicenses();
			LoadTransactions();
			LoadLMEmps();

			// First poll after 60000 ms, then every 60000 ms.
			mTOPSTimer=new System.Threading.Timer(new System.Threading.TimerCallback(DoCheckTOPS),null,60000,60000);
			// Changes that TOPSSupport reports for one employee refresh that employee's row
			// through TOPSActionChanged.
			mTOPSSupport.NotifyActionChanged+=new TOPSSupport.NotifyActionChangedDelegate(TOPSActionChanged);
		}

		private delegate void TOPSActionChangedDelegate(PrimaryKey inEmployeeKey);
		/// <summary>
		/// When called off the UI thread, it re-invokes itself synchronously through Invoke and
		/// returns. It refreshes every row whose EmployeeKey matches, not only the first, and
		/// re-runs ValidateChecklist when the open record belongs to that employee.
		/// </summary>
		private void TOPSActionChanged(PrimaryKey inEmployeeKey)
		{
			if (lv_Employees.InvokeRequired)
			{
				TOPSActionChangedDelegate d = new TOPSActionChangedDelegate(this.TOPSActionChanged);
				this.Invoke(d, new object[] { inEmployeeKey });
				return;
			}
			foreach (EmpListInfo lvi in lv_Employees.Items)
			{
				if (lvi.EmployeeKey == inEmployeeKey)
				{
					this.UpdateOneEmpRow(lvi);
					if (mEmpInfo != null && mEmpInfo.EmployeeKey == inEmployeeKey)
					{
						this.ValidateChecklist();
					}
				}
			}
		}

		private delegate void CheckForDeletedTOPSItemsDelegate();
		/// <summary>
		/// Rows whose third column (the TOPS actions text) is not empty are re-read even when no
		/// change is reported for them, so an action that was removed stops showing; it marshals to
		/// the UI thread the same way as TOPSActionChanged.
		/// </summary>
		private void CheckForDeletedTOPSItems()
		{
			if (lv_Employees.InvokeRequired)
			{
				CheckForDeletedTOPSItemsDelegate d = new CheckForDeletedTOPSItemsDelegate(this.CheckForDeletedTOPSItems);
				this.Invoke(d);
				return;
			}
			foreach (EmpListInfo lvi in lv_Employees.Items)
			{
				if (!String.IsNullOrEmpty(lvi.SubItems[2].Text))
				{
					this.TOPSActionChanged(lvi.EmployeeKey);
				}
			}
		}

		/// <summary>
		/// Timer callback: it first refreshes rows that already show actions, then asks for the
		/// employees changed since mTOPSMod, and returns early on a null or empty list.
		/// </summary>
		private void DoCheckTOPS(Object state)
		{
			this.CheckForDeletedTOPSItems();

			List<PrimaryKey> chgList = mTOPSSupport.GetActionsSince(ref mTOPSMod);
			if (chgList == null || chgList.Count == 0)
				return;
			foreach (PrimaryKey ek in chgList)
			{
				this.TOPSActionChanged(ek);
			}
		}


		// ***************************************************************** 
		// Load combo boxes
		// ***************************************************************** 
		private void LoadLicenses()
		{
			// Only license types that are not deprecated, are flagged AskOnApp and have a row in
			// lm_lictypes are offered, ordered by description.
			String s="SELECT licensetypes.PK_Index, licensetypes.Descr, FormType FROM licensetypes"
						+" INNER JOIN lm_lictypes ON lm_lictypes.FK_LicenseTypes=licensetypes.PK_Index"
						+" WHERE licensetypes.Deprecated=@Deprecated AND AskOnApp=@AskOnApp"
						+" ORDER BY Descr";
			Query q=new Query(mConnMgr,s,"licensetypes",false);

			q.AddInputParameter("@Deprecated",false);
			q.AddInputParameter("@AskOnApp",true);
			DataTable t=q.Run();
			q.Close();

			foreach( DataRow row in t.Rows)
			{
				PKListItem<LicenseManagerSys.EFormType> lmy=new PKListItem<LicenseManagerSys.EFormType>(row,row["Descr"] as String);
				// Each item carries the type's FormType; the (int) unboxing needs the column to
				// come back as a 32-bit integer.
				lmy.Data=(LicenseManagerSys.EFormType)(int)row["FormType"];
				cb_License.Items.Add(lmy);
			}
		}

		/// <summary>
		/// Builds the five fixed transaction entries. SetupUI finds the selection by the Data enum
		/// value, not by position, so the order only affects the display.
		/// </summary>
		private void LoadTransactions()
		{
			cb_Transaction.Items.Clear();
			PKListItem<LicenseManagerSys.ETransactionType> lmy=new PKListItem<LicenseManagerSys.ETransactionType>(LicenseManagerSys.Transaction(LicenseManagerSys.ETransactionType.eOriginal));
			lmy.Data=LicenseManagerSys.ETransactionType.eOriginal;
			cb_Transaction.Items.Add(lmy);

			lmy=new PKListItem<LicenseManagerSys.ETransactionType>(LicenseManagerSys.Transaction(LicenseManagerSys.ETransactionType.eRenewal));
			lmy.Data=LicenseManagerSys.ETransactionType.eRenewal;
			cb_Transaction.Items.Add(lmy);

			lmy=new PKListItem<LicenseManagerSys.ETransactionType>(LicenseManagerSys.Transaction(LicenseManagerSys.ETransactionType.eUpdate));
			lmy.Data=LicenseManagerSys.ETransactionType.eUpdate;
			cb_Transaction.Items.Add(lmy);

			lmy=new PKListItem<LicenseManagerSys.ETransactionType>(LicenseManagerSys.Transaction(LicenseManagerSys.ETransactionType.eDuplicate));
			lmy.Data=LicenseManagerSys.ETransactionType.eDuplicate;
			cb_Transaction.Items.Add(lmy);

			lmy=new PKListItem<LicenseManagerSys.ETransactionType>(LicenseManagerSys.Transaction(LicenseManagerSys.ETransactionType.eOther));
			lmy.Data=LicenseManagerSys.ETransactionType.eOther;
			cb_Transaction.Items.Add(lmy);
		}


		/// <summary>
		/// With no divisions for the user the menu stays empty. Otherwise an "all divisions" item
		/// with a null key is added checked first, followed by the user's active divisions sorted
		/// by name.
		/// </summary>
		private void LoadDivisions()
		{
			List<PrimaryKey> l=mConnMgr.GetAllDivisionsForCurrentUser();

			if (l==null || l.Count==0)
			{
				return;
			}

			NORDADEXMenuItem tsi=new NORDADEXMenuItem(null,Properties.Resources.s_AllDivisions,new EventHandler(this.DivisionHandler));
			tb_Division.DropDownItems.Add(tsi);
			tsi.Checked=true;
			// Select only highlights the item; it does not call DivisionHandler, so mDivision
			// stays null.
			tsi.Select();

			String s="SELECT PK_Index, Name FROM divisions WHERE "+PrimaryKey.BuildList("PK_Index",l)
				+"   AND Active=@Active ORDER BY Name";
			Query q=new Query(mConnMgr,s,"divisions",false);

			q.AddInputParameter("@Active",true);
			DataTable t=q.Run();
			q.Close();

			foreach (DataRow row in t.Rows)
			{
				tsi=new NORDADEXMenuItem(new PrimaryKey(row,PrimaryKey.EOwner.eUnknown),row["Name"] as String,new EventHandler(this.DivisionHandler));
				tb_Division.DropDownItems.Add(tsi);
			}
		}

		/// <summary>
		/// Unchecks every menu item, checks the one clicked, stores its key (null for the "all
		/// divisions" item) and reloads the list.
		/// </summary>
		private void DivisionHandler(Object o, EventArgs e)
		{
			if (o is NORDADEXMenuItem)
			{
				foreach (NORDADEXMenuItem tsi in tb_Division.DropDownItems)
				{
					tsi.Checked=false;
				}

				mDivision=((NORDADEXMenuItem)o).Key;
				((NORDADEXMenuItem)o).Checked=true;

				LoadLMEmps();
			}
		}

		// ***************************************************************** 
		// ***************************************************************** 
		private void b_Dates_Click(object sender, System.EventArgs e)
		{
			// Opens with the current range; any result other than Cancel is taken as the new
			// range, and the label and list are refreshed.
			GetTwoDates dlg=new GetTwoDates(EmployeeLocalization.s_DatesToSearch,EmployeeLocalization.s_StartDate,mStartDate,EmployeeLocalization.s_EndDate,mEndDate,null);
			DialogResult result=dlg.ShowDialog(this);
			if (result==DialogResult.Cancel)
			{
				return;
			}

			mStartDate=dlg.Date1;
			mEndDate=dlg.Date2;
			l_Dates.Text=String.Format("{0}-{1}",mStartDate.ToShortDateString(),mEndDate.ToShortDateString());

			LoadLMEmps();
		}

		private void DoSearch(Object inSearchField, String inText)
		{
			LoadLMEmps();
		}

		/// <summary>
		/// Acts as a reset: it empties the search text and reloads with no name filter.
		/// </summary>
		private void b_Search_Click(object sender, System.EventArgs e)
		{
			t_Search.Text="";
			LoadLMEmps();
		}


		// ***************************************************************** 
		//
		// ***************************************************************** 
		private void LoadLMEmps()
		{		
			// Rebuilds the employee list from scratch. sd is an SQL IN list, "(n)" for one chosen
			// division or a list built from all the user's divisions. When the user has no
			// divisions, the list is left empty.
			lv_Employees.Items.Clear();

			String sd=null;
			if (mDivision!=null)
			{
				// Example: a division whose Index is 7 gives "(7)".
				sd=String.Format("({0})",mDivision.Index);
			}
			else
			{
				List<PrimaryKey> aList=mConnMgr.GetAllDivisionsForCurrentUser();
				if (aList==null || aList.Count==0)
				{
					return;
				}
				sd=PrimaryKey.BuildList(aList,false);
			}

			String s="SELECT lm_emps.PK_Index, lm_emps.FK_Employees, lm_emps.Status AS LMStatus, lm_emps.FK_LicenseTypes,"
						+"employees.FirstName, employees.LastName, employees.Classification, employees.Status FROM lm_emps"
						+" INNER JOIN employees ON lm_emps.FK_Employees=employees.PK_Index"
						+" WHERE lm_emps.FK_Divisions IN "+sd
						+"   AND DateAdded>=@Start AND DateAdded<@End";

			if (!c_ShowAll.Checked)
			{
				// Without Show All, only rows whose lm_emps.Status is below 20 are listed.
				s+=" AND lm_emps.Status<@Status";
			}

			if (t_Search.Text.Length>0)
			{
				s+=" AND (employees.FirstName LIKE @Search"
					+"    OR employees.LastName LIKE @Search)";
			}

			Query q=new Query(mConnMgr,s,"lm_emps",false);
			if (!c_ShowAll.Checked)
			{
				q.AddInputParameter("@Status",20);
			}
			if (t_Search.Text.Length>0)
			{
				// Wrapping the text in % matches it anywhere in the first or last name, so "ann"
				// finds "Joann".
				q.AddInputParameter("@Search","%"+t_Search.Text+"%");
			}
			q.AddInputParameter("@Start",mStartDate);
			// One day is added so that records added at any time on the end date pass the strict
			// less-than test; an end date of the 31st becomes a bound of midnight on the 1st.
			q.AddInputParameter("@End",mEndDate.AddDays(1));
			DataTable t=q.Run();
			q.Close();

			foreach (DataRow row in t.Rows)
			{
				AddOneEmpRow(row);
			}
		}

		/// <summary>
		/// The item is added before UpdateOneEmpRow fills its columns, and it is returned so that
		/// b_AddPerson can select it.
		/// </summary>
		private EmpListInfo AddOneEmpRow(DataRow row)
		{
			EmpListInfo lvi=new EmpListInfo(row);
			lv_Employees.Items.Add(lvi);
			UpdateOneEmpRow(lvi);
			return lvi;
		}

		/// <summary>
		/// List row built from an lm_emps row joined with employees; the base class receives the
		/// whole row. The unboxing casts below need Classification and Status to be 64-bit integers
		/// and LMStatus a byte, or the constructor throws InvalidCastException.
		/// </summary>
		private class EmpListInfo : PKListItem
		{
			public Employee.EClassification mClassification;
			public Employee.EStatus mStatus;
			public PrimaryKey EmployeeKey;
			public PrimaryKey LicenseType;
			public String EmployeeName;
			public LicenseManagerSys.EEmpStatus LMStatus;

			public EmpListInfo(DataRow row) : base(row)
			{
				EmployeeKey=new PrimaryKey(row,"FK_Employees",PrimaryKey.EOwner.eUnknown);
				// A NULL FK_LicenseTypes leaves LicenseType null, which is then passed as is to
				// the TOPSSupport lookups.
				LicenseType=((row.IsNull("FK_LicenseTypes"))?null:new PrimaryKey(row,"FK_LicenseTypes",PrimaryKey.EOwner.eUnknown));
				EmployeeName=String.Format("{0}, {1}",row["LastName"],row["FirstName"]);
				mClassification=(Employee.EClassification)(long)row["Classification"];
				mStatus=(Employee.EStatus)(long)row["Status"];
				LMStatus=(LicenseManagerSys.EEmpStatus)(byte)row["LMStatus"];
			}
		}

		/// <summary>
		/// Redraws one row: name, the LM status text with "*" appended when TOPSSupport says the
		/// employee is not TOPS-ready, and the TOPS action names, each followed by a space (two
		/// actions give "A B ").
		/// </summary>
		private void UpdateOneEmpRow(EmpListInfo lvi)
		{
			List<TOPSSupport.TOPSAction> actions = mTOPSSupport.GetTOPSActions(lvi.EmployeeKey, lvi.LicenseType);
			StringBuilder sb = new StringBuilder();
			foreach (TOPSSupport.TOPSAction ptba in actions)
			{
				sb.Append(TOPSSupport.Action(ptba));
				sb.Append(" ");
			}

			String[] subItems=new String[]{lvi.EmployeeName
				, LicenseManagerSys.Status(lvi.LMStatus)+(mTOPSSupport.IsTOPSReady(lvi.EmployeeKey)?"":"*")
				, sb.ToString()
				};
			lvi.SetItems(subItems);

			// The text color follows the LM status; a status not listed here keeps the row's
			// current color.
			switch (lvi.LMStatus)
			{
				case LicenseManagerSys.EEmpStatus.eSetup:
					lvi.ForeColor=System.Drawing.Color.Red;
				break;
				case LicenseManagerSys.EEmpStatus.ePending:
					lvi.ForeColor=System.Drawing.Color.Black;
				break;
				case LicenseManagerSys.EEmpStatus.eReady:
					lvi.ForeColor=System.Drawing.Color.Green;
				break;
				case LicenseManagerSys.EEmpStatus.eComplete:
					lvi.ForeColor=System.Drawing.Color.Gray;
				break;
			}
			// Inactive employees get a salmon background on top of the status color.
			if (lvi.mStatus==Employee.EStatus.eInactive)
			{
				lvi.BackColor=System.Drawing.Color.LightSalmon;
			}
		}

		/// <summary>
		/// Wired to SelectedIndexChanged, which WinForms raises once when the old row is deselected
		/// and again when the new one is selected. The first call blanks the form and the second
		/// loads the new record. Completed records are not revalidated, so their status is not
		/// recomputed here.
		/// </summary>
		private void lv_Employees_Click(object sender, System.EventArgs e)
		{
			LoadEmpRecord();
			if (mEmpInfo!=null && mEmpInfo.EmpStatus!=LicenseManagerSys.EEmpStatus.eComplete)
			{
				ValidateChecklist();
			}
			UpdateButtons();
		}

		// ***************************************************************** 
		//
		// ***************************************************************** 
		private void UpdateButtons()
		{
			b_Complete.Enabled=false;
			if (mEmpInfo==null)
			{
				return;
			}

			switch (mEmpInfo.EmpStatus)
			{
				case LicenseManagerSys.EEmpStatus.eReady:
					b_Complete.Text="Complete";
					b_Complete.Image=il_CompleteBtn.Images[0];
					b_Complete.Enabled=true;
				break;
				case LicenseManagerSys.EEmpStatus.eComplete:
					b_Complete.Text="Open";
					b_Complete.Image=il_CompleteBtn.Images[1];
					b_Complete.Enabled=true;
				break;
			}
		}

		// ***************************************************************** 
		//
		// ***************************************************************** 
		private void LoadEmpRecord()
		{
			mLoading=true;
			mEmpInfo=null;

			l_DateAdded.Text="";
			cb_License.SelectedIndex=-1;
			cb_License.Enabled=false;
			cb_Transaction.SelectedIndex=-1;
			cb_Transaction.Enabled=false;
			cb_Fingerprints.SelectedIndex=-1;
			cb_Fingerprints.Enabled=false;
			cb_DD214.SelectedIndex=-1;
			cb_DD214.Enabled=false;
			cb_HasLicense.SelectedIndex=-1;
			cb_HasLicense.Enabled=false;
			l_ProofOfRes.Text="";
			cb_USCitizen.SelectedIndex=-1;
			cb_USCitizen.Enabled=false;
			cb_ExpStatus.SelectedIndex=-1;
			cb_ExpStatus.Enabled=false;
			l_POB.Text="";
			l_EmployeeStatus.Text="";

			c_FingerprintsOnly.Checked=false;
			c_FingerprintsOnly.Enabled=false;
			c_Fingerprints.Checked=false;
			c_Fingerprints.Enabled=false;
			c_EmpVerified.Checked = false;
			c_EmpVerified.Enabled = false;
			c_SupportDocs.Checked = false;
			c_SupportDocs.Enabled = false;
			c_DD214.Checked=false;
			c_DD214.Enabled=false;
			c_Certs.Checked=false;
			c_Certs.Enabled=false;
			c_PSBForms.Checked=false;
			c_PSBForms.Enabled=false;
			c_ProofOfRes.Checked=false;
			c_ProofOfRes.Enabled=false;
			c_EmployeeTOPS.Checked = false;
			c_EmployeeTOPS.Enabled = false;
			c_TOPSFailed.Checked = false;
			c_TOPSFailed.Enabled = false;
			c_PSP16.Checked = false;
			c_PSP16.Enabled = false;
			// Only the enabled state is reset here; the checked state of this box is set later by
			// SetupUI.
			c_ActivationLink.Enabled = false;
			c_Check.Checked=false;
			c_Check.Enabled=false;
			l_PSB50.Text="";
			
			lv_Receivables.Enabled=false;
			lv_Fees.Items.Clear();
			lv_Fees.Enabled=false;
			l_FeeTotal.Text="";
			l_FeeTotal.Enabled=false;
			c_AltPayment.Checked=false;
			c_AltPayment.Enabled=false;
			t_CheckNum.Text="";
			t_CheckNum.Enabled=false;

			// With no selection, mLoading is cleared here. Otherwise SetupUI clears it at its end,
			// except when GetInfo returns null, because SetupUI then returns at once without
			// clearing it.
			if (lv_Employees.SelectedItems.Count==0)
			{
				mLoading=false;
				return;
			}

			EmpListInfo lvi=(EmpListInfo)lv_Employees.SelectedItems[0];
			mEmpInfo=LicenseManagerSys.GetInfo(mConnMgr,lvi.Key);
			SetupUI();
		}
		
		/// <summary>
		/// Copies mEmpInfo into the controls; a Complete record is shown with its controls
		/// disabled. It does not set mLoading itself, so when it is called from the license or
		/// transaction handlers, each control it changes fires its handler normally before mLoading
		/// is set false at the end.
		/// </summary>
		private void SetupUI()
		{
			if (mEmpInfo==null)
			{
				return;
			}

			bool aComplete=(mEmpInfo.EmpStatus==LicenseManagerSys.EEmpStatus.eComplete);

			// If no combo item has a matching key, the selection stays as it was (-1 after
			// LoadEmpRecord).
			if (mEmpInfo.LicenseTypeKey!=null)
			{
				foreach (PKListItem plic in cb_License.Items)
				{
					if (mEmpInfo.LicenseTypeKey==plic.Key)
					{
						cb_License.SelectedItem=plic;
						break;
					}
				}
			}
			cb_License.Enabled=!aComplete;

			foreach (PKListItem<LicenseManagerSys.ETransactionType> lmyi in cb_Transaction.Items)
			{
				if (mEmpInfo.Transaction==lmyi.Data)
				{
					cb_Transaction.SelectedItem=lmyi;
					break;
				}
			}
			cb_Transaction.Enabled=!aComplete;

			l_DateAdded.Text=mEmpInfo.DateAdded.ToShortDateString();

			// For the yes/no combos, index 1 means the item's bit is set in ReqChecklist
			// (required) and index 0 means it is not.
			cb_Fingerprints.SelectedIndex=(((mEmpInfo.ReqChecklist & LicenseManagerSys.EPSB50Checklist.eFingerprints)!=0)?1:0);
			cb_Fingerprints.Enabled=!aComplete;

			cb_DD214.SelectedIndex=(((mEmpInfo.ReqChecklist & LicenseManagerSys.EPSB50Checklist.eDD214)!=0)?1:0);
			cb_DD214.Enabled=!aComplete;

			// Shows only whether a license key exists; this combo has no change handler.
			cb_HasLicense.SelectedIndex=(mEmpInfo.LicenseKey!=null)?1:0;
			cb_HasLicense.Enabled=!aComplete;

			cb_USCitizen.SelectedIndex=(mEmpInfo.USCitizen?1:0);
			cb_USCitizen.Enabled=!aComplete;

			c_FingerprintsOnly.Checked=mEmpInfo.FingerprintsOnly;
			c_FingerprintsOnly.Enabled=!aComplete;

			l_POB.Text=mEmpInfo.POB;
			l_EmployeeStatus.Text=Employee.Status(mEmpInfo.Classification,mEmpInfo.Status)+" "+Employee.Classification(mEmpInfo.Classification);

			// LicExpCat is used directly as the index, so it must be -1 or within the seven
			// designer items, or an ArgumentOutOfRangeException is thrown.
			cb_ExpStatus.SelectedIndex=mEmpInfo.LicExpCat;
			cb_ExpStatus.Enabled=!aComplete;

			// The checkboxes show the bits already done in Checklist, while the combos above show
			// the bits that are required.
			c_Fingerprints.Checked=(mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eFingerprints)!=0;
			c_Fingerprints.Enabled=!aComplete;

			c_EmpVerified.Checked = (mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eTOPSEmpVerified) != 0;
			c_EmpVerified.Enabled = !aComplete;

			c_SupportDocs.Checked = (mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eSupportDocs) != 0;
			c_SupportDocs.Enabled = !aComplete;

			c_DD214.Checked=(mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eDD214)!=0;
			c_DD214.Enabled=!aComplete;

			c_Certs.Checked=(mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eCertificates)!=0;
			c_Certs.Enabled=!aComplete;

			c_PSBForms.Checked=(mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.ePSBForm)!=0;
			c_PSBForms.Enabled=!aComplete;

			c_Check.Checked=(mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.ePayment)!=0;
			c_Check.Enabled=!aComplete;

			c_ProofOfRes.Checked=(mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eWorkAuth)!=0;
			c_ProofOfRes.Enabled=!aComplete;

			c_EmployeeTOPS.Checked = (mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eEmployeeTOPS) != 0;
			c_EmployeeTOPS.Enabled = !aComplete;

			c_TOPSFailed.Checked = (mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eTOPSFailed) != 0;
			c_TOPSFailed.Enabled = !aComplete;

			c_PSP16.Checked = (mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.ePSP16) != 0;
			c_PSP16.Enabled = !aComplete;

			c_ActivationLink.Checked = (mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eActivationLink) != 0;
			c_ActivationLink.Enabled = !aComplete;

			lv_Receivables.Enabled=true;

			if (mEmpInfo.PSB50Prepared!=null)
			{
				l_PSB50.Text=((DateTime)mEmpInfo.PSB50Prepared).ToShortDateString();
			}

			// Calls made during a load only recolor the boxes, because mLoading blocks the save;
			// the fingerprints call returns without doing anything.
			SetupChecklistOption(c_Fingerprints,LicenseManagerSys.EPSB50Checklist.eFingerprints,true);
			SetupChecklistOption(c_EmpVerified, LicenseManagerSys.EPSB50Checklist.eTOPSEmpVerified, true);
			SetupChecklistOption(c_SupportDocs, LicenseManagerSys.EPSB50Checklist.eSupportDocs, true);
			SetupChecklistOption(c_DD214,LicenseManagerSys.EPSB50Checklist.eDD214,true);
			SetupChecklistOption(c_Certs,LicenseManagerSys.EPSB50Checklist.eCertificates,true);
			SetupChecklistOption(c_PSBForms,LicenseManagerSys.EPSB50Checklist.ePSBForm,true);
			SetupChecklistOption(c_Check,LicenseManagerSys.EPSB50Checklist.ePayment,true);
			SetupChecklistOption(c_ProofOfRes,LicenseManagerSys.EPSB50Checklist.eWorkAuth,true);
			SetupChecklistOption(c_EmployeeTOPS, LicenseManagerSys.EPSB50Checklist.eEmployeeTOPS, true);
			SetupChecklistOption(c_TOPSFailed, LicenseManagerSys.EPSB50Checklist.eTOPSFailed, true);
			SetupChecklistOption(c_PSP16, LicenseManagerSys.EPSB50Checklist.ePSP16, true);
			SetupChecklistOption(c_ActivationLink, LicenseManagerSys.EPSB50Checklist.eActivationLink, true);
			// Fills the proof-of-residency text; its ValidateChecklist call returns at once while
			// mLoading is set.
			CheckCitizenshipRequirement();

			LoadReceivables();

			c_AltPayment.Checked=(mEmpInfo.Checklist & LicenseManagerSys.EPSB50Checklist.eAltPayment)!=0;
			c_AltPayment.Enabled=!aComplete;

			t_CheckNum.Text=mEmpInfo.CheckNum;
			// The check number stays enabled but becomes read-only for completed records, so it
			// can still be selected and copied.
			t_CheckNum.Enabled=true;
			t_CheckNum.ReadOnly=aComplete;

			l_FeeTotal.Text=mEmpInfo.FeeTotal.ToString("C2");
			lv_Fees.Enabled=true;
			l_FeeTotal.Enabled=true;
			LoadFees();

			UpdateButtons();
			mLoading=false;
		}

		/// <summary>
		/// Lists this employee's received items marked acceptable, newest date first and then by
		/// description.
		/// </summary>
		private void LoadReceivables()
		{
			lv_Receivables.Items.Clear();
			if (mEmpInfo==null)
			{
				return;
			}

			String s="SELECT Descr, `Date`, Acceptable FROM received"
						+" INNER JOIN receivables ON received.FK_Receivables=receivables.PK_Index"
						+" WHERE FK_Employees=@FK_Employees"
						+"  AND Acceptable=@Acceptable"
						+" ORDER BY `Date` DESC, Descr ASC";
			Query q=new Query(mConnMgr,s,"received",false);
			q.AddInputParameter("@FK_Employees",mEmpInfo.EmployeeKey);
			q.AddInputParameter("@Acceptable",true);
			DataTable t=q.Run();
			q.Close();
			foreach (DataRow row in t.Rows)
			{
				DateTime? aReceived=(DateTime?)row["Date"];
				String[] asItems=new String[]{
					row["Descr"] as String
					,(aReceived==null)?"":((DateTime)aReceived).ToShortDateString()
				};

				lv_Receivables.Items.Add(new PKListItem(asItems));
			}
		}

		// ***************************************************************** 
		//
		// ***************************************************************** 
		private void lv_Employees_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditPerson();
		}
		private void b_EditPerson_Click(object sender, System.EventArgs e)
		{
			DoEditPerson();
		}

		/// <summary>
		/// Returns silently without the employee-edit permission, but shows a message when the
		/// access list denies viewing this employee. GetWindow may return null, in which case
		/// nothing is brought forward.
		/// </summary>
		private void DoEditPerson()
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_Edit))
				return;
			if (lv_Employees.SelectedItems.Count==0)
			{
				return;
			}

			EmpListInfo lvi=(EmpListInfo)lv_Employees.SelectedItems[0];
			if (AccessControl.Deny(lvi.EmployeeKey,PrimaryKey.EOwner.eEmployee,AccessControl.EACLPerms.eView))
			{
				MessageBox.Show(this,EmployeeLocalization.s_PermErrorEmp,EmployeeLocalization.s_IllegalAccess);
				return;
			}

			// Bring up the dialog.
			Form f=EditEmployee.GetWindow(lvi.EmployeeKey,mConnMgr,mMainForm);
			if (f!=null)
			{
				f.BringToFront();
			}
		}

		/// <summary>
		/// The picker is limited to the current division. When "all divisions" is active, the
		/// division chosen in the dialog is used for the new entry.
		/// </summary>
		private void b_AddPerson_Click(object sender, System.EventArgs e)
		{
			PickEmployee dlg=new PickEmployee(mConnMgr,true,null,mDivision);
			DialogResult result=dlg.ShowDialog(this);
			if (result==DialogResult.Cancel)
			{
				return;
			}

			PrimaryKey aDivision=mDivision;
			if (aDivision==null)
			{
				aDivision=dlg.Division;
			}

			LicenseManagerSys.EmpInfo lmei=LicenseManagerSys.AddEmployee(mConnMgr,dlg.Selection,aDivision,true);
			// Re-reads the new lm_emps row by its key, with the same columns as LoadLMEmps, so
			// that EmpListInfo can be built from it; selecting it then loads the record through
			// SelectedIndexChanged.
			String s="SELECT lm_emps.PK_Index, lm_emps.FK_Employees, lm_emps.Status AS LMStatus, lm_emps.FK_LicenseTypes,"
						+"employees.FirstName, employees.LastName, employees.Classification, employees.Status FROM lm_emps"
						+" INNER JOIN employees ON lm_emps.FK_Employees=employees.PK_Index"
						+" WHERE lm_emps."+PrimaryKey.WhereClause;
			Query q=new Query(mConnMgr,s,"lm_emps",false);
			lmei.LMKey.AddWhereParms(q);
			DataTable t=q.Run();
			q.Close();

			foreach (DataRow row in t.Rows)
			{
				lv_Employees.SelectedItems.Clear();
				AddOneEmpRow(row).Selected=true;
			}

			// An end date in the past is moved to today so that the new entry falls within the
			// range on the next reload.
			if (mEndDate<=DateTime.Today)
			{
				mEndDate=DateTime.Today;
			}
		}
		/// <summary>
		/// The confirmation defaults to No. The lm_emps row is deleted by mEmpInfo.LMKey and its
		/// fees by the selected row's key, so both must refer to the same record. The NonQuery is
		/// reused through Reset for the second statement.
		/// </summary>
		private void b_RemovePerson_Click(object sender, System.EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count==0)
			{
				return;
			}

			PKListItem plmi=(PKListItem)lv_Employees.SelectedItems[0];

			DialogResult result=MessageBox.Show(this,"Are you sure that you want to remove this employee from the License Manager?","Remove Entry?"
				,MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
			if (result==DialogResult.No)
			{
				return;
			}

			String s="DELETE FROM lm_emps WHERE "+PrimaryKey.WhereClause;
			NonQuery nq=new NonQuery(mConnMgr,s);
			mEmpInfo.LMKey.AddWhereParms(nq);
			nq.Run();

			s="DELETE FROM lm_fees WHERE FK_LMEmps=@FK_LMEmps";
			nq.Reset(s);
			nq.AddInputParameter("@FK_LMEmps",plmi.Key);
			nq.Run();
			nq.Close();

			// Removing the selected item clears the selection, and LoadEmpRecord then leaves the
			// detail panes blank.
			lv_Employees.Items.Remove(plmi);

			mEmpInfo=null;
			this.LoadEmpRecord();
		}

		/// <summary>
		/// Ignored during loads, with no selected row, or with no license chosen.
		/// AutoSetupFromLicense applies the license's defaults to mEmpInfo, and SetupUI redraws
		/// every control from them.
		/// </summary>
		private void cb_License_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
			{
				return;
			}
			if (lv_Employees.SelectedItems.Count==0)
			{
				return;
			}

			EmpListInfo lvi=(EmpListInfo)lv_Employees.SelectedItems[0];
			if (cb_License.SelectedItem==null)
			{
				return;
			}

			PKListItem plic=(PKListItem)cb_License.SelectedItem;

			LicenseManagerSys.AutoSetupFromLicense(mConnMgr,mEmpInfo,plic.Key);

			this.SetupUI();
		}

		/// <summary>
		/// No null check on mEmpInfo is needed because LoadEmpRecord disables this combo when
		/// nothing is selected. The new transaction drives AutoSetupForTransactionType, then the
		/// controls are redrawn and the fees recomputed.
		/// </summary>
		private void cb_Transaction_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
			{
				return;
			}
			if (cb_Transaction.SelectedItem==null)
			{
				return;
			}

			PKListItem<LicenseManagerSys.ETransactionType> lmyi=(PKListItem<LicenseManagerSys.ETransactionType>)cb_Transaction.SelectedItem;
			mEmpInfo.Transaction=lmyi.Data;
			LicenseManagerSys.AutoSetupForTransactionType(mConnMgr,mEmpInfo,false);

			this.SetupUI();
			this.RecomputeFees();
		}

		/// <summary>
		/// Clears the fee view, lets ComputeFees update mEmpInfo, then redraws; if Fees comes back
		/// null, the list and the total stay blank.
		/// </summary>
		private void RecomputeFees()
		{
			lv_Fees.Items.Clear();
			l_FeeTotal.Text="";
			LicenseManagerSys.ComputeFees(mConnMgr,mEmpInfo);
			LoadFees();
		}
			
		/// <summary>
		/// Amounts and the total use the "C2" currency format of the current culture, so 25 shows
		/// as "$25.00" under en-US.
		/// </summary>
		private void LoadFees()
		{
			if (mEmpInfo==null || mEmpInfo.Fees==null)
			{
				return;
			}
			lv_Fees.Items.Clear();
			foreach (LicenseManagerSys.CFee cf in mEmpInfo.Fees)
			{
				String[] asItems=new String[]{cf.FeeName,cf.Amount.ToString("C2")};
				lv_Fees.Items.Add(new PKListItem(cf.Key,asItems));
			}
			l_FeeTotal.Text=mEmpInfo.FeeTotal.ToString("C2");
		}

		/// <summary>
		/// The selected index is stored as the category number, so the designer order of the seven
		/// items must match the category numbering.
		/// </summary>
		private void cb_ExpStatus_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
			{
				return;
			}

			mEmpInfo.LicExpCat=cb_ExpStatus.SelectedIndex;
			this.RecomputeFees();
		}

		/// <summary>
		/// Colors one checklist box: black when the item is not required, red when it is required
		/// but not done, dark red when it is required and done. It saves only when inSave is true
		/// and no load is running. The fingerprints item is skipped entirely.
		/// </summary>
		private void SetupChecklistOption(CheckBox inCB, LicenseManagerSys.EPSB50Checklist inChecklistItem,bool inSave)
		{
			if (mEmpInfo==null)
			{
				return;
			}

			if (inChecklistItem==LicenseManagerSys.EPSB50Checklist.eFingerprints)
			{
				return;
			}

			if ((mEmpInfo.ReqChecklist & inChecklistItem)==0)
			{
				inCB.ForeColor=System.Drawing.Color.Black;
			}
			else
			{
				inCB.ForeColor=((mEmpInfo.Checklist & inChecklistItem)==0)?System.Drawing.Color.Red:System.Drawing.Color.DarkRed;
			}

			if (inSave && !mLoading)
			{
				mEmpInfo.Save(mConnMgr);
			}
		}

		/// <summary>
		/// Has no mLoading check, so the index set by SetupUI also updates ReqChecklist and
		/// recomputes fees. The SetupChecklistOption call returns at once for fingerprints, so
		/// nothing is saved from here.
		/// </summary>
		private void cb_Fingerprints_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mEmpInfo==null)
			{
				return;
			}

			if (cb_Fingerprints.SelectedIndex==0)
			{
				mEmpInfo.ReqChecklist &= ~LicenseManagerSys.EPSB50Checklist.eFingerprints;
			}
			else
			{
				mEmpInfo.ReqChecklist |= LicenseManagerSys.EPSB50Checklist.eFingerprints;
			}

			SetupChecklistOption(c_Fingerprints,LicenseManagerSys.EPSB50Checklist.eFingerprints,!mLoading);
			this.RecomputeFees();
		}

		/// <summary>
		/// Index 0 removes DD214 from the required bits, and any other index adds it. Fees are
		/// recomputed only while mLoading is set, which here means when SetupUI sets the index; a
		/// change made by the user is saved through SetupChecklistOption instead.
		/// </summary>
		private void cb_DD214_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mEmpInfo==null)
			{
				return;
			}
			if (cb_DD214.SelectedIndex==0)
			{
				mEmpInfo.ReqChecklist &= ~LicenseManagerSys.EPSB50Checklist.eDD214;
			}
			else
			{
				mEmpInfo.ReqChecklist |= LicenseManagerSys.EPSB50Checklist.eDD214;
			}

			SetupChecklistOption(c_DD214,LicenseManagerSys.EPSB50Checklist.eDD214,!mLoading);
			if (mLoading)
			{
				this.RecomputeFees();
			}
		}

		/// <summary>
		/// During a load it only recolors the proof-of-residency box. Otherwise a citizen no longer
		/// requires work authorization and a non-citizen does; the record is saved, and the
		/// residency text and status are refreshed.
		/// </summary>
		private void cb_USCitizen_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
			{
				SetupChecklistOption(c_ProofOfRes,LicenseManagerSys.EPSB50Checklist.eWorkAuth,false);
				return;
			}
			mEmpInfo.USCitizen=(cb_USCitizen.SelectedIndex!=0);
			if (mEmpInfo.USCitizen)
			{
				mEmpInfo.ReqChecklist &= ~LicenseManagerSys.EPSB50Checklist.eWorkAuth;
			}
			else
			{
				mEmpInfo.ReqChecklist |= LicenseManagerSys.EPSB50Checklist.eWorkAuth;
			}

			SetupChecklistOption(c_ProofOfRes,LicenseManagerSys.EPSB50Checklist.eWorkAuth,true);
			CheckCitizenshipRequirement();
		}

		/// <summary>
		/// For a non-citizen, lists the employee's valid licenses of the listed types, one "-
		/// description" line each, or a "not on file" message when none exist. ValidateChecklist
		/// runs in every case. mEmpInfo must not be null here.
		/// </summary>
		private void CheckCitizenshipRequirement()
		{
			l_ProofOfRes.Text="";
			if (!mEmpInfo.USCitizen)
			{
				String sd="(82, 45, 65)";	// foreign nat, work auth, perm resid card

				String s="SELECT licenses.PK_Index, Exp, Valid, licensetypes.Descr FROM licenses"
							+" INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index"
							+" WHERE Valid=@Valid AND FK_Employees=@FK_Employees AND FK_LicenseTypes IN "+sd;
				Query q=new Query(mConnMgr,s,"licenses",false);
				q.AddInputParameter("@Valid",true);
				q.AddInputParameter("@FK_Employees",mEmpInfo.EmployeeKey);
				DataTable t=q.Run();
				q.Close();
				if (t.Rows.Count==0)
				{
					l_ProofOfRes.Text="Proof of Residency not on file";
				}
				else
				{
					foreach (DataRow row in t.Rows)
					{
						l_ProofOfRes.Text+=String.Format("- {0}\r\n",row["Descr"]);
					}
				}
			}
			ValidateChecklist();
		}

		/// <summary>
		/// Checking the box adds fingerprints to the required bits. Whenever fingerprints are
		/// required, the combo is forced to index 1, which still runs
		/// cb_Fingerprints_SelectedIndexChanged because that handler has no mLoading check.
		/// Unchecking leaves the requirement as it was.
		/// </summary>
		private void c_FingerprintsOnly_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
			{
				SetupChecklistOption(c_Fingerprints,LicenseManagerSys.EPSB50Checklist.eFingerprints,false);
				return;
			}
			mEmpInfo.FingerprintsOnly=c_FingerprintsOnly.Checked;

			if (mEmpInfo.FingerprintsOnly)
			{
				mEmpInfo.ReqChecklist |= LicenseManagerSys.EPSB50Checklist.eFingerprints;
			}
			if ((mEmpInfo.ReqChecklist & LicenseManagerSys.EPSB50Checklist.eFingerprints)!=0)
			{
				mLoading=true;
				cb_Fingerprints.SelectedIndex=1;
				mLoading=false;
			}
			SetupChecklistOption(c_Fingerprints,LicenseManagerSys.EPSB50Checklist.eFingerprints,true);
			this.RecomputeFees();
		}

		private void b_Documents_Click(object sender, System.EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count==0)
			{
				return;
			}
			EmpListInfo lvi=(EmpListInfo)lv_Employees.SelectedItems[0];

			// Documents are opened for the employee, while the notepad below is keyed on the
			// lm_emps row.
			Documents dlg=new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, lvi.EmployeeKey);
			dlg.ShowDialog(this);
		}

		private void b_NotePad_Click(object sender, System.EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count==0)
			{
				return;
			}
			EmpListInfo lvi=(EmpListInfo)lv_Employees.SelectedItems[0];

			HQ.Sales.NotePad.GetNotePad(mConnMgr,PrimaryKey.EOwner.eLMEmp,lvi.Key,HQ.Sales.Notes.EPerms.eFullControl,true);
		}

		/// <summary>
		/// Has no mLoading check, so SetupUI checking the box also runs it. ValidateChecklist then
		/// returns early, but the ReadyToPay action removal and the save still run. Unchecking does
		/// not restore the action.
		/// </summary>
		private void c_AltPayment_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mEmpInfo==null)
			{
				return;
			}

			if (c_AltPayment.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eAltPayment;
				mTOPSSupport.RemoveAction(mEmpInfo.EmployeeKey, mEmpInfo.LicenseTypeKey, TOPSSupport.TOPSAction.ReadyToPay);
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eAltPayment;
			}
			ValidateChecklist();

			LicenseManagerSys.Save(mConnMgr,mEmpInfo);

			// We need to update the ListView to match!
			if (lv_Employees.SelectedItems.Count>0)
			{
				EmpListInfo lvi=(EmpListInfo)lv_Employees.SelectedItems[0];
				lvi.LMStatus=mEmpInfo.EmpStatus;
				UpdateOneEmpRow(lvi);
			}
		}

		/// <summary>
		/// A null CheckNum counts as changed even when the box is empty. The receipt time is
		/// stamped only once, on the first change, under mLoading.
		/// </summary>
		private void t_CheckNum_Leave(object sender, System.EventArgs e)
		{
			if (mLoading)
			{
				return;
			}
			if (mEmpInfo==null)
			{
				return;
			}

			if (mEmpInfo.CheckNum!=null && mEmpInfo.CheckNum.CompareTo(t_CheckNum.Text)==0)
			{
				// No change.
				return;
			}

			mEmpInfo.CheckNum=t_CheckNum.Text;
			if (mEmpInfo.CheckReceived==null)
			{
				mLoading=true;
				mEmpInfo.CheckReceived=DateTime.Now;
				mLoading=false;
			}
			ValidateChecklist();
		}

		// ***************************************************************** 
		// Given the current state of the employee, make sure that the emp has 
		// the appropriate state.
		// ***************************************************************** 
		private void ValidateChecklist()
		{
			if (mLoading)
			{
				return;
			}
			if (lv_Employees.SelectedItems.Count==0)
			{
				return;
			}
			if (mEmpInfo==null)
			{
				return;
			}

			bool aReady=true;
			// Fingerprints are taken out of the required mask so they never block readiness.
			// Example: with DD214, Fingerprints and PSBForm required and DD214 and PSBForm done,
			// the mask becomes DD214 and PSBForm, which match.
			LicenseManagerSys.EPSB50Checklist lChecklist=mEmpInfo.ReqChecklist;
			if ((lChecklist & LicenseManagerSys.EPSB50Checklist.eFingerprints)!=0)
			{
				lChecklist^=LicenseManagerSys.EPSB50Checklist.eFingerprints;
			}
			if ((mEmpInfo.Checklist & lChecklist)!=lChecklist)
			{
				aReady=false;
			}

			// Readiness also reads the on-screen alternate payment box, not the Checklist bit.
			if (!c_AltPayment.Checked)
			{
				aReady=false;
			}

			// A record whose status is zero is kept out of Ready.
			if (mEmpInfo.EmpStatus==0)
			{
				aReady=false;
			}

			// check tops flags
			if (c_EmployeeTOPS.Checked)
			{
				// Once the employee-TOPS box is checked, the record becomes Ready whatever the
				// checks above decided.
				aReady = true;
			}

			LicenseManagerSys.EEmpStatus lStat=(aReady?LicenseManagerSys.EEmpStatus.eReady:LicenseManagerSys.EEmpStatus.eSetup);
			if (lStat!=mEmpInfo.EmpStatus)
			{
				mEmpInfo.EmpStatus=lStat;

				// The list row keeps its own copy of the status, so it is updated and redrawn to
				// match.
				EmpListInfo lvi=(EmpListInfo)lv_Employees.SelectedItems[0];
				lvi.LMStatus=mEmpInfo.EmpStatus;
				UpdateOneEmpRow(lvi);
			}
			mEmpInfo.Save(mConnMgr);

			UpdateButtons();
		}

		/// <summary>
		/// Checklist handlers like this one flip a single bit in mEmpInfo.Checklist and revalidate.
		/// The fingerprints bit does not affect readiness, but it is still saved.
		/// </summary>
		private void c_Fingerprints_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_Fingerprints.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eFingerprints;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eFingerprints;
			}
			ValidateChecklist();
		}

		private void c_EmpVerified_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_EmpVerified.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eTOPSEmpVerified;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eTOPSEmpVerified;
			}
			ValidateChecklist();
		}

		private void c_SupportDocs_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_SupportDocs.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eSupportDocs;
				// Checking the box also clears the MissingItems TOPS action; unchecking does not
				// restore it.
				mTOPSSupport.RemoveAction(mEmpInfo.EmployeeKey, mEmpInfo.LicenseTypeKey, TOPSSupport.TOPSAction.MissingItems);
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eSupportDocs;
			}
			ValidateChecklist();
		}

		private void c_ActivationLink_CheckedChanged(object sender, EventArgs e)
		{
			if (mLoading)
				return;
			if (c_ActivationLink.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eActivationLink;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eActivationLink;
			}
			ValidateChecklist();
		}

		private void c_DD214_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_DD214.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eDD214;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eDD214;
			}
			ValidateChecklist();
		}

		private void c_PSBForms_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_PSBForms.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.ePSBForm;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.ePSBForm;
			}
			ValidateChecklist();
		}

		private void c_Certs_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_Certs.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eCertificates;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eCertificates;
			}
			ValidateChecklist();
		}

		private void c_Check_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_Check.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.ePayment;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.ePayment;
			}
			ValidateChecklist();
		}

		private void c_ProofOfRes_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_ProofOfRes.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eWorkAuth;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eWorkAuth;
			}
			ValidateChecklist();
		}

		/// <summary>
		/// This bit also forces Ready in ValidateChecklist through the checkbox state.
		/// </summary>
		private void c_EmployeeTOPS_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_EmployeeTOPS.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eEmployeeTOPS;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eEmployeeTOPS;
			}
			ValidateChecklist();
		}

		private void c_TOPSFailed_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_TOPSFailed.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.eTOPSFailed;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.eTOPSFailed;
			}
			ValidateChecklist();
		}

		private void c_PSP16_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (c_PSP16.Checked)
			{
				mEmpInfo.Checklist |= LicenseManagerSys.EPSB50Checklist.ePSP16;
			}
			else
			{
				mEmpInfo.Checklist &= ~LicenseManagerSys.EPSB50Checklist.ePSP16;
			}
			ValidateChecklist();
		}

		private void c_ShowAll_CheckedChanged(object sender, System.EventArgs e)
		{
			this.LoadLMEmps();
		}

		/// <summary>
		/// Toggles the record between Complete and open. LoadLMEmps runs last and clears the list,
		/// which clears the selection, so the form ends up blank with no row selected.
		/// </summary>
		private void b_PSB50_Click(object sender, System.EventArgs e)
		{
			if (mEmpInfo==null)
			{
				MessageBox.Show(this,"Please select an employee","Complete Process");
				return;
			}

			if (mEmpInfo.EmpStatus==LicenseManagerSys.EEmpStatus.eComplete)
			{
				LicenseManagerSys.OpenPSB50(mConnMgr,mEmpInfo.LMKey);
			}
			else
			{
				LicenseManagerSys.CompletePSB50(mConnMgr,mEmpInfo.LMKey);
			}
			this.LoadEmpRecord();
			this.LoadLMEmps();
		}

		/// <summary>
		/// Does nothing when no record is loaded.
		/// </summary>
		private void b_TOPS_Click(object sender, EventArgs e)
		{
			if (mEmpInfo == null)
				return;
			Employee.ShowPSBWebsite(mConnMgr, mEmpInfo.EmployeeKey);
		}

		/// <summary>
		/// The poll timer is disposed whatever the disposing flag is, and the null-conditional call
		/// allows for a constructor that failed before the timer was created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			mTOPSTimer?.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls from resources. Note that lv_Employees_Click is attached to
		/// SelectedIndexChanged and b_Complete to b_PSB50_Click, and that image keys 0 and 1 are
		/// the lock and unlock images that UpdateButtons uses.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseManager));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.b_Search = new System.Windows.Forms.Button();
			this.l_Dates = new System.Windows.Forms.Label();
			this.b_Dates = new System.Windows.Forms.Button();
			this.t_Search = new System.Windows.Forms.TextBox();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.p_Info = new System.Windows.Forms.Panel();
			this.l_EmployeeStatus = new System.Windows.Forms.Label();
			this.cb_DD214 = new System.Windows.Forms.ComboBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.l_POB = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.cb_ExpStatus = new System.Windows.Forms.ComboBox();
			this.cb_USCitizen = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.cb_HasLicense = new System.Windows.Forms.ComboBox();
			this.cb_Fingerprints = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.b_FeeDel = new System.Windows.Forms.Button();
			this.c_AltPayment = new System.Windows.Forms.CheckBox();
			this.b_FeeAdd = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.l_FeeTotal = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lv_Fees = new System.Windows.Forms.ListView();
			this.ch_fee = new System.Windows.Forms.ColumnHeader();
			this.ch_Amount = new System.Windows.Forms.ColumnHeader();
			this.t_CheckNum = new System.Windows.Forms.TextBox();
			this.p_PSB50Checklist = new System.Windows.Forms.Panel();
			this.c_PSP16 = new System.Windows.Forms.CheckBox();
			this.c_TOPSFailed = new System.Windows.Forms.CheckBox();
			this.c_EmployeeTOPS = new System.Windows.Forms.CheckBox();
			this.c_ActivationLink = new System.Windows.Forms.CheckBox();
			this.c_EmpVerified = new System.Windows.Forms.CheckBox();
			this.c_SupportDocs = new System.Windows.Forms.CheckBox();
			this.lv_Receivables = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.c_DD214 = new System.Windows.Forms.CheckBox();
			this.l_ProofOfRes = new System.Windows.Forms.Label();
			this.c_Check = new System.Windows.Forms.CheckBox();
			this.c_ProofOfRes = new System.Windows.Forms.CheckBox();
			this.c_Certs = new System.Windows.Forms.CheckBox();
			this.c_PSBForms = new System.Windows.Forms.CheckBox();
			this.c_Fingerprints = new System.Windows.Forms.CheckBox();
			this.label14 = new System.Windows.Forms.Label();
			this.l_PSB50 = new System.Windows.Forms.Label();
			this.p_Settings = new System.Windows.Forms.Panel();
			this.l_DateAdded = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.c_FingerprintsOnly = new System.Windows.Forms.CheckBox();
			this.cb_Transaction = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_License = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lv_Employees = new System.Windows.Forms.ListView();
			this.ch_Employee = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.ch_TOPS = new System.Windows.Forms.ColumnHeader();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.b_Complete = new System.Windows.Forms.ToolStripButton();
			this.tb_Division = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.b_AddPerson = new System.Windows.Forms.ToolStripButton();
			this.b_RemovePerson = new System.Windows.Forms.ToolStripButton();
			this.b_EditPerson = new System.Windows.Forms.ToolStripButton();
			this.b_Documents = new System.Windows.Forms.ToolStripButton();
			this.b_NotePad = new System.Windows.Forms.ToolStripButton();
			this.b_TOPS = new System.Windows.Forms.ToolStripButton();
			this.il_CompleteBtn = new System.Windows.Forms.ImageList(this.components);
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.p_Info.SuspendLayout();
			this.panel1.SuspendLayout();
			this.p_PSB50Checklist.SuspendLayout();
			this.p_Settings.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			// 
			// toolStripContainer1.BottomToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
			// 
			// toolStripContainer1.ContentPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			this.toolStripContainer1.ContentPanel.Controls.Add(this.b_Search);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.l_Dates);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.b_Dates);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.t_Search);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.c_ShowAll);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Info);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.panel1);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.p_PSB50Checklist);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Settings);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Employees);
			// 
			// toolStripContainer1.LeftToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
			this.toolStripContainer1.Name = "toolStripContainer1";
			// 
			// toolStripContainer1.RightToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			// 
			// b_Search
			// 
			resources.ApplyResources(this.b_Search, "b_Search");
			this.b_Search.Name = "b_Search";
			this.b_Search.UseVisualStyleBackColor = true;
			this.b_Search.Click += new System.EventHandler(this.b_Search_Click);
			// 
			// l_Dates
			// 
			resources.ApplyResources(this.l_Dates, "l_Dates");
			this.l_Dates.Name = "l_Dates";
			// 
			// b_Dates
			// 
			resources.ApplyResources(this.b_Dates, "b_Dates");
			this.b_Dates.Name = "b_Dates";
			this.b_Dates.UseVisualStyleBackColor = true;
			this.b_Dates.Click += new System.EventHandler(this.b_Dates_Click);
			// 
			// t_Search
			// 
			resources.ApplyResources(this.t_Search, "t_Search");
			this.t_Search.Name = "t_Search";
			// 
			// c_ShowAll
			// 
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// p_Info
			// 
			resources.ApplyResources(this.p_Info, "p_Info");
			this.p_Info.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.p_Info.Controls.Add(this.l_EmployeeStatus);
			this.p_Info.Controls.Add(this.cb_DD214);
			this.p_Info.Controls.Add(this.label11);
			this.p_Info.Controls.Add(this.label9);
			this.p_Info.Controls.Add(this.l_POB);
			this.p_Info.Controls.Add(this.label10);
			this.p_Info.Controls.Add(this.cb_ExpStatus);
			this.p_Info.Controls.Add(this.cb_USCitizen);
			this.p_Info.Controls.Add(this.label5);
			this.p_Info.Controls.Add(this.label6);
			this.p_Info.Controls.Add(this.cb_HasLicense);
			this.p_Info.Controls.Add(this.cb_Fingerprints);
			this.p_Info.Controls.Add(this.label3);
			this.p_Info.Controls.Add(this.label12);
			this.p_Info.Name = "p_Info";
			// 
			// l_EmployeeStatus
			// 
			resources.ApplyResources(this.l_EmployeeStatus, "l_EmployeeStatus");
			this.l_EmployeeStatus.Name = "l_EmployeeStatus";
			// 
			// cb_DD214
			// 
			resources.ApplyResources(this.cb_DD214, "cb_DD214");
			this.cb_DD214.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DD214.FormattingEnabled = true;
			this.cb_DD214.Items.AddRange(new object[] {
			resources.GetString("cb_DD214.Items"),
			resources.GetString("cb_DD214.Items1")});
			this.cb_DD214.Name = "cb_DD214";
			this.cb_DD214.SelectedIndexChanged += new System.EventHandler(this.cb_DD214_SelectedIndexChanged);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// l_POB
			// 
			resources.ApplyResources(this.l_POB, "l_POB");
			this.l_POB.Name = "l_POB";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// cb_ExpStatus
			// 
			resources.ApplyResources(this.cb_ExpStatus, "cb_ExpStatus");
			this.cb_ExpStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_ExpStatus.FormattingEnabled = true;
			this.cb_ExpStatus.Items.AddRange(new object[] {
			resources.GetString("cb_ExpStatus.Items"),
			resources.GetString("cb_ExpStatus.Items1"),
			resources.GetString("cb_ExpStatus.Items2"),
			resources.GetString("cb_ExpStatus.Items3"),
			resources.GetString("cb_ExpStatus.Items4"),
			resources.GetString("cb_ExpStatus.Items5"),
			resources.GetString("cb_ExpStatus.Items6")});
			this.cb_ExpStatus.Name = "cb_ExpStatus";
			this.cb_ExpStatus.SelectedIndexChanged += new System.EventHandler(this.cb_ExpStatus_SelectedIndexChanged);
			// 
			// cb_USCitizen
			// 
			resources.ApplyResources(this.cb_USCitizen, "cb_USCitizen");
			this.cb_USCitizen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_USCitizen.FormattingEnabled = true;
			this.cb_USCitizen.Items.AddRange(new object[] {
			resources.GetString("cb_USCitizen.Items"),
			resources.GetString("cb_USCitizen.Items1")});
			this.cb_USCitizen.Name = "cb_USCitizen";
			this.cb_USCitizen.SelectedIndexChanged += new System.EventHandler(this.cb_USCitizen_SelectedIndexChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// cb_HasLicense
			// 
			resources.ApplyResources(this.cb_HasLicense, "cb_HasLicense");
			this.cb_HasLicense.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_HasLicense.FormattingEnabled = true;
			this.cb_HasLicense.Items.AddRange(new object[] {
			resources.GetString("cb_HasLicense.Items"),
			resources.GetString("cb_HasLicense.Items1")});
			this.cb_HasLicense.Name = "cb_HasLicense";
			// 
			// cb_Fingerprints
			// 
			resources.ApplyResources(this.cb_Fingerprints, "cb_Fingerprints");
			this.cb_Fingerprints.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Fingerprints.FormattingEnabled = true;
			this.cb_Fingerprints.Items.AddRange(new object[] {
			resources.GetString("cb_Fingerprints.Items"),
			resources.GetString("cb_Fingerprints.Items1")});
			this.cb_Fingerprints.Name = "cb_Fingerprints";
			this.cb_Fingerprints.SelectedIndexChanged += new System.EventHandler(this.cb_Fingerprints_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.b_FeeDel);
			this.panel1.Controls.Add(this.c_AltPayment);
			this.panel1.Controls.Add(this.b_FeeAdd);
			this.panel1.Controls.Add(this.label8);
			this.panel1.Controls.Add(this.l_FeeTotal);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.lv_Fees);
			this.panel1.Controls.Add(this.t_CheckNum);
			this.panel1.Name = "panel1";
			// 
			// b_FeeDel
			// 
			resources.ApplyResources(this.b_FeeDel, "b_FeeDel");
			this.b_FeeDel.Name = "b_FeeDel";
			this.b_FeeDel.UseVisualStyleBackColor = true;
			// 
			// c_AltPayment
			// 
			resources.ApplyResources(this.c_AltPayment, "c_AltPayment");
			this.c_AltPayment.Name = "c_AltPayment";
			this.c_AltPayment.UseVisualStyleBackColor = true;
			this.c_AltPayment.CheckedChanged += new System.EventHandler(this.c_AltPayment_CheckedChanged);
			// 
			// b_FeeAdd
			// 
			resources.ApplyResources(this.b_FeeAdd, "b_FeeAdd");
			this.b_FeeAdd.Name = "b_FeeAdd";
			this.b_FeeAdd.UseVisualStyleBackColor = true;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// l_FeeTotal
			// 
			resources.ApplyResources(this.l_FeeTotal, "l_FeeTotal");
			this.l_FeeTotal.Name = "l_FeeTotal";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// lv_Fees
			// 
			resources.ApplyResources(this.lv_Fees, "lv_Fees");
			this.lv_Fees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ch_fee,
			this.ch_Amount});
			this.lv_Fees.MultiSelect = false;
			this.lv_Fees.Name = "lv_Fees";
			this.lv_Fees.UseCompatibleStateImageBehavior = false;
			this.lv_Fees.View = System.Windows.Forms.View.Details;
			// 
			// ch_fee
			// 
			resources.ApplyResources(this.ch_fee, "ch_fee");
			// 
			// ch_Amount
			// 
			resources.ApplyResources(this.ch_Amount, "ch_Amount");
			// 
			// t_CheckNum
			// 
			resources.ApplyResources(this.t_CheckNum, "t_CheckNum");
			this.t_CheckNum.Name = "t_CheckNum";
			this.t_CheckNum.Leave += new System.EventHandler(this.t_CheckNum_Leave);
			// 
			// p_PSB50Checklist
			// 
			resources.ApplyResources(this.p_PSB50Checklist, "p_PSB50Checklist");
			this.p_PSB50Checklist.BackColor = System.Drawing.Color.FromArgb(204, 223, 223);
			this.p_PSB50Checklist.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.p_PSB50Checklist.Controls.Add(this.c_PSP16);
			this.p_PSB50Checklist.Controls.Add(this.c_TOPSFailed);
			this.p_PSB50Checklist.Controls.Add(this.c_EmployeeTOPS);
			this.p_PSB50Checklist.Controls.Add(this.c_ActivationLink);
			this.p_PSB50Checklist.Controls.Add(this.c_EmpVerified);
			this.p_PSB50Checklist.Controls.Add(this.c_SupportDocs);
			this.p_PSB50Checklist.Controls.Add(this.lv_Receivables);
			this.p_PSB50Checklist.Controls.Add(this.c_DD214);
			this.p_PSB50Checklist.Controls.Add(this.l_ProofOfRes);
			this.p_PSB50Checklist.Controls.Add(this.c_Check);
			this.p_PSB50Checklist.Controls.Add(this.c_ProofOfRes);
			this.p_PSB50Checklist.Controls.Add(this.c_Certs);
			this.p_PSB50Checklist.Controls.Add(this.c_PSBForms);
			this.p_PSB50Checklist.Controls.Add(this.c_Fingerprints);
			this.p_PSB50Checklist.Controls.Add(this.label14);
			this.p_PSB50Checklist.Controls.Add(this.l_PSB50);
			this.p_PSB50Checklist.Name = "p_PSB50Checklist";
			// 
			// c_PSP16
			// 
			resources.ApplyResources(this.c_PSP16, "c_PSP16");
			this.c_PSP16.Name = "c_PSP16";
			this.c_PSP16.UseVisualStyleBackColor = true;
			this.c_PSP16.CheckedChanged += new System.EventHandler(this.c_PSP16_CheckedChanged);
			// 
			// c_TOPSFailed
			// 
			resources.ApplyResources(this.c_TOPSFailed, "c_TOPSFailed");
			this.c_TOPSFailed.Name = "c_TOPSFailed";
			this.c_TOPSFailed.UseVisualStyleBackColor = true;
			this.c_TOPSFailed.CheckedChanged += new System.EventHandler(this.c_TOPSFailed_CheckedChanged);
			// 
			// c_EmployeeTOPS
			// 
			resources.ApplyResources(this.c_EmployeeTOPS, "c_EmployeeTOPS");
			this.c_EmployeeTOPS.Name = "c_EmployeeTOPS";
			this.c_EmployeeTOPS.UseVisualStyleBackColor = true;
			this.c_EmployeeTOPS.CheckedChanged += new System.EventHandler(this.c_EmployeeTOPS_CheckedChanged);
			// 
			// c_ActivationLink
			// 
			resources.ApplyResources(this.c_ActivationLink, "c_ActivationLink");
			this.c_ActivationLink.Name = "c_ActivationLink";
			this.c_ActivationLink.UseVisualStyleBackColor = true;
			this.c_ActivationLink.CheckedChanged += new System.EventHandler(this.c_ActivationLink_CheckedChanged);
			// 
			// c_EmpVerified
			// 
			resources.ApplyResources(this.c_EmpVerified, "c_EmpVerified");
			this.c_EmpVerified.Name = "c_EmpVerified";
			this.c_EmpVerified.UseVisualStyleBackColor = true;
			this.c_EmpVerified.CheckedChanged += new System.EventHandler(this.c_EmpVerified_CheckedChanged);
			// 
			// c_SupportDocs
			// 
			resources.ApplyResources(this.c_SupportDocs, "c_SupportDocs");
			this.c_SupportDocs.Name = "c_SupportDocs";
			this.c_SupportDocs.UseVisualStyleBackColor = true;
			this.c_SupportDocs.CheckedChanged += new System.EventHandler(this.c_SupportDocs_CheckedChanged);
			// 
			// lv_Receivables
			// 
			resources.ApplyResources(this.lv_Receivables, "lv_Receivables");
			this.lv_Receivables.BackColor = System.Drawing.SystemColors.Window;
			this.lv_Receivables.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2});
			this.lv_Receivables.FullRowSelect = true;
			this.lv_Receivables.Name = "lv_Receivables";
			this.lv_Receivables.UseCompatibleStateImageBehavior = false;
			this.lv_Receivables.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// c_DD214
			// 
			resources.ApplyResources(this.c_DD214, "c_DD214");
			this.c_DD214.Name = "c_DD214";
			this.c_DD214.UseVisualStyleBackColor = true;
			this.c_DD214.CheckedChanged += new System.EventHandler(this.c_DD214_CheckedChanged);
			// 
			// l_ProofOfRes
			// 
			resources.ApplyResources(this.l_ProofOfRes, "l_ProofOfRes");
			this.l_ProofOfRes.Name = "l_ProofOfRes";
			// 
			// c_Check
			// 
			resources.ApplyResources(this.c_Check, "c_Check");
			this.c_Check.Name = "c_Check";
			this.c_Check.UseVisualStyleBackColor = true;
			this.c_Check.CheckedChanged += new System.EventHandler(this.c_Check_CheckedChanged);
			// 
			// c_ProofOfRes
			// 
			resources.ApplyResources(this.c_ProofOfRes, "c_ProofOfRes");
			this.c_ProofOfRes.Name = "c_ProofOfRes";
			this.c_ProofOfRes.UseVisualStyleBackColor = true;
			this.c_ProofOfRes.CheckedChanged += new System.EventHandler(this.c_ProofOfRes_CheckedChanged);
			// 
			// c_Certs
			// 
			resources.ApplyResources(this.c_Certs, "c_Certs");
			this.c_Certs.Name = "c_Certs";
			this.c_Certs.UseVisualStyleBackColor = true;
			this.c_Certs.CheckedChanged += new System.EventHandler(this.c_Certs_CheckedChanged);
			// 
			// c_PSBForms
			// 
			resources.ApplyResources(this.c_PSBForms, "c_PSBForms");
			this.c_PSBForms.Name = "c_PSBForms";
			this.c_PSBForms.UseVisualStyleBackColor = true;
			this.c_PSBForms.CheckedChanged += new System.EventHandler(this.c_PSBForms_CheckedChanged);
			// 
			// c_Fingerprints
			// 
			resources.ApplyResources(this.c_Fingerprints, "c_Fingerprints");
			this.c_Fingerprints.Name = "c_Fingerprints";
			this.c_Fingerprints.UseVisualStyleBackColor = true;
			this.c_Fingerprints.CheckedChanged += new System.EventHandler(this.c_Fingerprints_CheckedChanged);
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// l_PSB50
			// 
			resources.ApplyResources(this.l_PSB50, "l_PSB50");
			this.l_PSB50.Name = "l_PSB50";
			// 
			// p_Settings
			// 
			resources.ApplyResources(this.p_Settings, "p_Settings");
			this.p_Settings.BackColor = System.Drawing.Color.FromArgb(215, 255, 244);
			this.p_Settings.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.p_Settings.Controls.Add(this.l_DateAdded);
			this.p_Settings.Controls.Add(this.label7);
			this.p_Settings.Controls.Add(this.c_FingerprintsOnly);
			this.p_Settings.Controls.Add(this.cb_Transaction);
			this.p_Settings.Controls.Add(this.label2);
			this.p_Settings.Controls.Add(this.cb_License);
			this.p_Settings.Controls.Add(this.label1);
			this.p_Settings.Name = "p_Settings";
			// 
			// l_DateAdded
			// 
			resources.ApplyResources(this.l_DateAdded, "l_DateAdded");
			this.l_DateAdded.Name = "l_DateAdded";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// c_FingerprintsOnly
			// 
			resources.ApplyResources(this.c_FingerprintsOnly, "c_FingerprintsOnly");
			this.c_FingerprintsOnly.Name = "c_FingerprintsOnly";
			this.c_FingerprintsOnly.UseVisualStyleBackColor = true;
			this.c_FingerprintsOnly.CheckedChanged += new System.EventHandler(this.c_FingerprintsOnly_CheckedChanged);
			// 
			// cb_Transaction
			// 
			resources.ApplyResources(this.cb_Transaction, "cb_Transaction");
			this.cb_Transaction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Transaction.FormattingEnabled = true;
			this.cb_Transaction.Name = "cb_Transaction";
			this.cb_Transaction.SelectedIndexChanged += new System.EventHandler(this.cb_Transaction_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_License
			// 
			resources.ApplyResources(this.cb_License, "cb_License");
			this.cb_License.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_License.FormattingEnabled = true;
			this.cb_License.Name = "cb_License";
			this.cb_License.SelectedIndexChanged += new System.EventHandler(this.cb_License_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lv_Employees
			// 
			resources.ApplyResources(this.lv_Employees, "lv_Employees");
			this.lv_Employees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ch_Employee,
			this.ch_Status,
			this.ch_TOPS});
			this.lv_Employees.FullRowSelect = true;
			this.lv_Employees.MultiSelect = false;
			this.lv_Employees.Name = "lv_Employees";
			this.lv_Employees.UseCompatibleStateImageBehavior = false;
			this.lv_Employees.View = System.Windows.Forms.View.Details;
			this.lv_Employees.SelectedIndexChanged += new System.EventHandler(this.lv_Employees_Click);
			this.lv_Employees.DoubleClick += new System.EventHandler(this.lv_Employees_DoubleClick);
			// 
			// ch_Employee
			// 
			resources.ApplyResources(this.ch_Employee, "ch_Employee");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// ch_TOPS
			// 
			resources.ApplyResources(this.ch_TOPS, "ch_TOPS");
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.b_Complete,
			this.tb_Division,
			this.toolStripSeparator1,
			this.b_AddPerson,
			this.b_RemovePerson,
			this.b_EditPerson,
			this.b_Documents,
			this.b_NotePad,
			this.b_TOPS});
			this.toolStrip1.Name = "toolStrip1";
			// 
			// b_Complete
			// 
			resources.ApplyResources(this.b_Complete, "b_Complete");
			this.b_Complete.Name = "b_Complete";
			this.b_Complete.Click += new System.EventHandler(this.b_PSB50_Click);
			// 
			// tb_Division
			// 
			resources.ApplyResources(this.tb_Division, "tb_Division");
			this.tb_Division.Name = "tb_Division";
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// b_AddPerson
			// 
			resources.ApplyResources(this.b_AddPerson, "b_AddPerson");
			this.b_AddPerson.Name = "b_AddPerson";
			this.b_AddPerson.Click += new System.EventHandler(this.b_AddPerson_Click);
			// 
			// b_RemovePerson
			// 
			resources.ApplyResources(this.b_RemovePerson, "b_RemovePerson");
			this.b_RemovePerson.Name = "b_RemovePerson";
			this.b_RemovePerson.Click += new System.EventHandler(this.b_RemovePerson_Click);
			// 
			// b_EditPerson
			// 
			resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
			this.b_EditPerson.Name = "b_EditPerson";
			this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
			// 
			// b_Documents
			// 
			resources.ApplyResources(this.b_Documents, "b_Documents");
			this.b_Documents.Name = "b_Documents";
			this.b_Documents.Click += new System.EventHandler(this.b_Documents_Click);
			// 
			// b_NotePad
			// 
			resources.ApplyResources(this.b_NotePad, "b_NotePad");
			this.b_NotePad.Name = "b_NotePad";
			this.b_NotePad.Click += new System.EventHandler(this.b_NotePad_Click);
			// 
			// b_TOPS
			// 
			resources.ApplyResources(this.b_TOPS, "b_TOPS");
			this.b_TOPS.Name = "b_TOPS";
			this.b_TOPS.Click += new System.EventHandler(this.b_TOPS_Click);
			// 
			// il_CompleteBtn
			// 
			this.il_CompleteBtn.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.il_CompleteBtn.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_CompleteBtn.ImageStream")));
			this.il_CompleteBtn.TransparentColor = System.Drawing.Color.Transparent;
			this.il_CompleteBtn.Images.SetKeyName(0, "lock.png");
			this.il_CompleteBtn.Images.SetKeyName(1, "unlock.png");
			// 
			// LicenseManager
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "LicenseManager";
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.ContentPanel.PerformLayout();
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.p_Info.ResumeLayout(false);
			this.p_Info.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.p_PSB50Checklist.ResumeLayout(false);
			this.p_PSB50Checklist.PerformLayout();
			this.p_Settings.ResumeLayout(false);
			this.p_Settings.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
