/*
 * Provides a modal dialog that creates or edits one scheduled polygraph record (a sch_polygraph
 * row) and, when it is rescheduled, replaces that row with a new one. The constructors fill the
 * combos in dependency order while mLoading is set: user assignments, clients, test types
 * (poly_auths rows), locations and examiners. After that, selection handlers cascade: client →
 * test types → payment defaults, locations and fringe fields → examiners and time slots from
 * PolyScheduler. Several mLast* fields cache the inputs of the last query so that repeated events
 * do not query again. On save, DoRecord copies the controls into mPoly and the static DoSave
 * writes the rows. SaveFringe and SaveDates then store the custom fields and the approval expiry
 * date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ;
using HQ.ExaminerLocation;
using HQ.Polygraphs;

namespace HQ {
	/// <summary>
	/// Edits a single ScheduledPolygraph; after the dialog closes with OK, the Poly property
	/// returns the object that was filled and, for a new exam, saved.
	/// </summary>
	public class ScheduleOnePolygraph : System.Windows.Forms.Form {
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null for a brand-new schedule until Save creates one; when set, it is the record being
		/// edited, and several branches test mPoly?.Key to tell a saved row from an unsaved one.
		/// </summary>
		private ScheduledPolygraph mPoly;
		/// <summary>
		/// Set from the loaded poly or from the EditPerson dialog; passed to PolyScheduler for
		/// slots and examiners, and written to FK_Employees through DoRecord.
		/// </summary>
		private PrimaryKey mEmployeeKey;
		private string mPTSC;
		/// <summary>
		/// Shared by the contact label, the fringe contact fields and DoRecord, which hands this
		/// same list to mPoly.TestContacts.
		/// </summary>
		private List<TestContacts.SContact> mTestContacts;
		/// <summary>
		/// While true, LoadExaminers and ComputeTimeSlots return at once, so the selection changes
		/// made during construction do not each start scheduler queries.
		/// </summary>
		private bool mLoading;
		/// <summary>
		/// When true, picking a client or a test type no longer replaces the language selection
		/// with that client's or test type's default.
		/// </summary>
		private bool mUserSetLang;
		private string mOverrideExternalTestId;
		/// <summary>
		/// The four assignment filters hold comma lists in parentheses such as "(3,7)", ready to
		/// paste after SQL IN; each stays null when the user has no assignment of that kind.
		/// </summary>
		private string mAssignments_Divisions;
		private string mAssignments_Clients;
		private string mAssignments_Contracts;
		private string mAssignments_Sites;
		/// <summary>
		/// Together with mLastLocDate, this records the poly auth and date used for the last
		/// location rebuild; LoadLocations only reselects when both still match.
		/// </summary>
		private PrimaryKey mLastPolyAuthKey;
		private DateTime mLastLocDate;
		/// <summary>
		/// Re-entrancy guard for LoadExaminers; the examiner selection handler also sets it, so a
		/// refresh triggered by picking an examiner does not rebuild that examiner list.
		/// </summary>
		private bool mLoadingExaminers;
		/// <summary>
		/// The last examiner list returned by PolyScheduler; LoadLocations reads each examiner's
		/// Availability to star the sites where someone is available.
		/// </summary>
		private List<SchExaminer> mExaminers;
		/// <summary>
		/// Payload of each client combo entry: the client name and the report language decoded from
		/// the row's ReportLang column.
		/// </summary>
		private class ClientData
		{
			public string Name { get; set; }
			public CLang Lang { get; set; }
			public ClientData(DataRow row)
			{
				Name = row["Name"] as string;
				// ReportLang is stored as an integer and cast straight to the language enum, so
				// the database values must match the enum values.
				var prefLang = (CLang.ELang)(int)row["ReportLang"];
				Lang = CLang.GetLanguage(prefLang);
			}
		}

		/// <summary>
		/// One entry per active poly_auths row for the selected client. Key is compared with test
		/// type keys elsewhere, and Data is overwritten with the poly auth key in the constructor.
		/// </summary>
		private class TestTypeListItem : PKListItem<PrimaryKey>
		{
			/// <summary>
			/// Contract option flags; the test type handler and SetupPoly use them to decide who
			/// pays and whether the payment combo is locked.
			/// </summary>
			public Contract.EContractOptions mContractOptions;
			public string mEAC;
			/// <summary>
			/// Both fees stay null when the column is NULL; the self-pay fee is shown beside the
			/// examinee payment choice.
			/// </summary>
			public decimal? mFee_ClientPay;
			public decimal? mFee_SelfPay;
			public string mTestTypeName;
			public Tests.ETestTypes mTestType;

			public CLang BaseLang { get; set; }

			public TestTypeListItem(DataRow inRow, string inText, string inTestTypeName) : base(inRow, inText)
			{
				mContractOptions = (Contract.EContractOptions)(int)(long)inRow["ContractOptions"];
				// Replacing Data makes Data and PolyAuthKey the same key, which SetupPoly relies
				// on when it matches item.Data against the poly's PolyAuthKey.
				base.Data = new PrimaryKey(inRow, "PolyAuthKey", PrimaryKey.EOwner.eUnknown);
				mTestTypeName = inTestTypeName;
				mTestType = (Tests.ETestTypes)(int)(long)inRow["Type"];
				if (!inRow.IsNull("EAC"))
					mEAC = inRow["EAC"] as string;
				if (!inRow.IsNull("Fee_ClientPay"))
					mFee_ClientPay = (decimal)(float)inRow["Fee_ClientPay"];
				if (!inRow.IsNull("Fee_SelfPay"))
					mFee_SelfPay = (decimal)(float)inRow["Fee_SelfPay"];

				// Scheduling options applied to the checkboxes whenever this test type is
				// selected.
				DefSchOptions = (PolyScheduler.EOptions) (int) inRow["DefSchOptions"];
				// BaseLang is stored as a byte; the test type handler uses it as the default
				// language unless the user has already chosen one.
				BaseLang = CLang.GetLanguage((CLang.ELang)(int)(byte)inRow["BaseLang"]);
			}

			public PrimaryKey PolyAuthKey {
				get {  return base.Data;  }
			}

			public PrimaryKey ContractKey { get; set; }
			public PolyScheduler.EOptions DefSchOptions { get; set; }
		}
		/// <summary>
		/// Designer container that Dispose releases.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.MonthCalendar dt_Date;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.ComboBox cb_TestType;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox t_LastName;
		private System.Windows.Forms.TextBox t_FirstName;
		private System.Windows.Forms.TextBox t_Phone;
		private System.Windows.Forms.DateTimePicker dt_Time;
		private System.Windows.Forms.ComboBox cb_Examiner;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cb_Client;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox cb_Payment;
		private System.Windows.Forms.Button b_EditPerson;
		private System.Windows.Forms.Label l_PTSC;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ComboBox cb_Language;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.ComboBox cb_Location;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ComboBox cb_Slot;
		private System.Windows.Forms.Button b_Contacts;
		private System.Windows.Forms.CheckBox c_Illiterate;
		private System.Windows.Forms.CheckBox c_NoQuestions;
		private System.Windows.Forms.TextBox t_EAC;
		private System.Windows.Forms.Label l_Contacts;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.CheckBox c_RestrictPriorExaminer;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.Panel p_Fringe;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.DateTimePicker dt_ApprovalExp;
		private System.Windows.Forms.Button b_ClearExaminer;
		private System.Windows.Forms.CheckBox c_WaiveCopay;
		private System.Windows.Forms.CheckBox c_FeeOverride;
		private System.Windows.Forms.TextBox t_FeeOverride;
		private System.Windows.Forms.TextBox t_Email;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label l_Prefix;
		private System.Windows.Forms.ComboBox cb_Country;
		private System.Windows.Forms.Button b_FindNext;
		private Button b_ClientLookup;
		private Button b_OverrideVE;

		/// <summary>
		/// Constructor for a new schedule; the other constructors chain to it so that every form
		/// starts with the same lists loaded.
		/// </summary>
		public ScheduleOnePolygraph(ConnMgr inConnMgr, DateTime? inDefDate = null, CLang inLang = null)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Filling the combos fires their SelectedIndexChanged handlers; with mLoading set,
			// those handlers skip the examiner and slot lookups until loading is finished.
			mLoading = true;
			new PhoneNumFilter(t_Phone);
			new EmailFilter(t_Email);
			new NameFilter(t_FirstName);
			new NameFilter(t_LastName);
			mConnMgr = inConnMgr;
			// Fills cb_Country and passes it the prefix label and phone box; each of the other
			// constructors repeats this call before SetupPoly selects a country.
			Data_Access.CountryCode.CountryCodes(mConnMgr, true, cb_Country, l_Prefix, t_Phone, null);
			LoadLanguages(inLang ?? CLang.Default);
			// Only an explicit language counts as a user choice; the default language can still be
			// replaced by the client or test type default.
			mUserSetLang = inLang != null;
			// A missing or past date defaults to the next whole hour: at 14:37 it becomes 15:37
			// and then 15:00, and at 23:20 AddHours rolls it to 00:00 the next day. A date earlier
			// today is not past, so it is used as given.
			if (inDefDate == null || inDefDate < DateTime.Today) {
				var d = DateTime.Now;
				d = d.AddHours(1);
				d = new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0);
				dt_Time.Value = d;
				dt_Date.SelectionStart = d;
			} else {
				dt_Time.Value = inDefDate.Value;
				dt_Date.SelectionStart = inDefDate.Value;
			}
			// Assignments must load before clients, because LoadClients builds its filter from
			// them. With no client selected yet, LoadTestTypes and LoadLocations return at once.
			LoadAssignments();
			LoadClients();
			LoadTestTypes();
			LoadLocations();
			mLoading = false;
			// Runs after mLoading is cleared; with no test type selected it only empties and
			// disables the examiner combo.
			LoadExaminers();
		}
		/// <summary>
		/// Initial values of the ComputeTimeSlots cache; together with the fields near
		/// cb_TestType_SelectedIndexChanged they store the inputs of the last slot query.
		/// </summary>
		private int 	mLastTSLang = -1;
		private PolyScheduler.EOptions mLastTSSchOptions = (PolyScheduler.EOptions)(-1);

		/// <summary>
		/// Opens a saved record by key. The chained constructor has already loaded the lists, so
		/// SetupPoly can select items by key, and slot computation runs only after mLoading is
		/// cleared.
		/// </summary>
		public ScheduleOnePolygraph(ConnMgr inConnMgr, PrimaryKey inPolyKey) : this(inConnMgr)
		{
			mLoading = true;
			LoadPoly(inPolyKey);
			Data_Access.CountryCode.CountryCodes(mConnMgr, true, cb_Country, l_Prefix, t_Phone, null);
			LoadLanguages(mPoly.Language);
			SetupPoly(mPoly);
			// Runs after SetupPoly and only does something for a saved record with an
			// approval-expiry date.
			LoadDates();
			mLoading = false;
			// Not awaited; the constructor finishes and the slot list fills when the scheduler
			// call completes.
			ComputeTimeSlots();
		}

		/// <summary>
		/// Edits a poly held in memory; its date and language go to the base constructor, and a
		/// non-null language marks the language as user-chosen.
		/// </summary>
		public ScheduleOnePolygraph(ConnMgr inConnMgr, ScheduledPolygraph inPoly)
			: this(inConnMgr, inPoly.Date, inPoly.Language)
		{
			mLoading = true;
			mPoly = inPoly;
			Data_Access.CountryCode.CountryCodes(mConnMgr, true, cb_Country, l_Prefix, t_Phone, null);
			LoadLanguages(mPoly.Language);
			SetupPoly(mPoly);
			LoadDates();
			mLoading = false;
			ComputeTimeSlots();
		}

		/// <summary>
		/// Starts a new exam from values chosen elsewhere (date, test type, client, poly auth,
		/// location and optionally an examiner and employee).
		/// </summary>
		public ScheduleOnePolygraph(ConnMgr inConnMgr, DateTime inDateTime, PrimaryKey inTestTypeKey, PrimaryKey inClientKey, PrimaryKey inPolyAuthKey, CLang inLang, PrimaryKey inLocation, PKListItem inExaminer, PrimaryKey inEmployeeKey = null)
			: this(inConnMgr, inDateTime, inLang)
		{
			mLoading = true;
			mPoly = new ScheduledPolygraph(inConnMgr, inDateTime, inTestTypeKey, inClientKey, inPolyAuthKey, inEmployeeKey);
			mPoly.Language = inLang;
			mPoly.LocationKey = inLocation;
			if (inExaminer != null) {
				mPoly.ExaminerName = inExaminer.Text;
				mPoly.ExaminerKey = inExaminer.Key;
				// Selects the examiner only if an item with the same key is already in
				// cb_Examiner.
				foreach (var item in cb_Examiner.Items) {
					var m = (PKListItem)item;
					if (m.Key == mPoly.ExaminerKey) {
						cb_Examiner.SelectedItem = m;
						break;
					}
				}
			}
			Data_Access.CountryCode.CountryCodes(mConnMgr, true, cb_Country, l_Prefix, t_Phone, null);
			LoadLanguages(mPoly.Language);
			// Set after the base constructor so the passed language is kept when SetupPoly selects
			// the client and test type.
			mUserSetLang = true;
			SetupPoly(mPoly);
			t_LastName.Focus();
			mLoading = false;
			ComputeTimeSlots();
		}

		public ScheduledPolygraph Poly {
			get	{  return mPoly;  }
		}

		/// <summary>
		/// Rebuilds the language list and then selects the requested language; when no languages
		/// are returned, the combo stays empty and nothing is selected.
		/// </summary>
		private void LoadLanguages(CLang inSelectedLang)
		{
			cb_Language.Items.Clear();
			var langs = LangItem.GetLanguages(mConnMgr);
			if (langs == null || langs.Count == 0)
				return;
			foreach (var lang in langs)
				cb_Language.Items.Add(lang);
			SelectedLanguage = inSelectedLang;
		}

		/// <summary>
		/// Only a saved record can have a stored date; when there is none, the picker keeps its
		/// designer default of unchecked.
		/// </summary>
		private void LoadDates()
		{
			if (mPoly?.Key == null)
				return;
			var d = DatesSupport.GetDate(mConnMgr, PrimaryKey.EOwner.eSchPolygraph, mPoly.Key, "APPROVAL_EXP");
			if (d == null)
				return;
			if (d.CurrentDate == null)
				return;
			dt_ApprovalExp.Value = d.CurrentDate.Value;
			dt_ApprovalExp.Checked = true;
		}

		/// <summary>
		/// Reads one sch_polygraph row joined to its related tables. DocCount counts the documents
		/// of the two types linked to it through Owner2, and the FK_TestResults subquery picks the
		/// series' top-level result (ParentTest IS NULL).
		/// </summary>
		private void LoadPoly(PrimaryKey inPolyKey)
		{
			const string SQL = "SELECT sch_polygraph.*" +
				", testtypes.Name AS TestName" +
				", sch_polygraph.ALFlags" +
				", divisions.Subcontractor" +
				", clients.FK_Divisions,contracts.ContractOptions" +
				", clients.Name AS ClientName" +
				", testexaminers.License AS PELicense" +
				", divisions.Prefix,poly_auths.EAC" +
				", testcodes.Code AS PTSC" +
				", sites.Name AS LocationName" +
				", testtypes.Version AS TestVersion" +
				", HQExaminer.FullName AS HQExaminerName, EmpExaminer.FirstName AS EmpExaminerFName,EmpExaminer.LastName AS EmpExaminerLName" +
				", poly_auths.Fee_ClientPay, poly_auths.Fee_ClientNoShow, poly_auths.Fee_ClientCancel, poly_auths.Fee_SelfPay, poly_auths.Fee_NoExam, poly_auths.Fee_Copay" +
				", (SELECT COUNT(*) FROM documents WHERE documents.Owner2=@DocOwner AND documents.Owner2Key=sch_polygraph.PK_Index AND (documents.FK_DocTypes=@DocType" +
				" OR documents.FK_DocTypes=@DocType2)) AS DocCount" +
				", (SELECT PK_Index FROM testresults WHERE testresults.FK_TestSeries=sch_polygraph.FK_TestSeries AND testresults.ParentTest IS NULL) AS FK_TestResults" +
				" FROM sch_polygraph" +
				" LEFT JOIN testexaminers ON sch_polygraph.Examiner=testexaminers.PK_Index" +
				" LEFT JOIN users AS HQExaminer ON testexaminers.FK_Users=HQExaminer.PK_Index" +
				" LEFT JOIN employees AS EmpExaminer ON EmpExaminer.PK_Index=testexaminers.FK_Employees" +
				" LEFT JOIN testtypes ON sch_polygraph.FK_TestTypes=testtypes.PK_Index" +
				" LEFT JOIN clients ON sch_polygraph.FK_Clients=clients.PK_Index" +
				" LEFT JOIN divisions ON clients.FK_Divisions=divisions.PK_Index" +
				" LEFT JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index" +
				" LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index" +
				" LEFT JOIN testcodes ON sch_polygraph.FK_Employees=testcodes.FK_Employees" +
				" LEFT JOIN sites ON sch_polygraph.Location=sites.PK_Index" +
				" WHERE sch_polygraph.PK_Index=@PK_Index";
			var q = new Query(mConnMgr, SQL, "sch_polygraph", false);
			inPolyKey.AddWhereParms(q);
			q.AddInputParameter("@DocOwner", (int)PrimaryKey.EOwner.eSchPolygraph);
			q.AddInputParameter("@DocType", (int)Documents.EDocType.eResForm);
			q.AddInputParameter("@DocType2", (int)Documents.EDocType.eResForSchEmail);

			var data = q.Run();
			q.Close();
			// When the key matches no row, mPoly is left as it was.
			if (data.Rows.Count == 0)
				return;

			mPoly = new ScheduledPolygraph(mConnMgr, data.Rows[0], null, null, ScheduledPolygraph.EDisplayFormat.eScheduleWindow);
			if (!data.Rows[0].IsNull("FK_TestResults"))
				mPoly.TestResultsKey = new PrimaryKey(data.Rows[0], "FK_TestResults");
		}

		/// <summary>
		/// Turns the current user's poly_assignments rows into the four IN lists. Example: rows
		/// (division 3), (division 7), (client 12) give "(3,7)" for divisions and "(12)" for
		/// clients, while contracts and sites stay null.
		/// </summary>
		private void LoadAssignments()
		{
			const string SQL = "SELECT Owner, OwnerKey" +
				" FROM poly_assignments" +
				" WHERE FK_User=@FK_User";
			var q = new Query(mConnMgr, SQL, "poly_assignments", false);
			q.AddInputParameter("@FK_User", mConnMgr.UserKey);
			var data = q.Run();
			q.Close();
			// With no rows, all four lists stay null and the client and test type loaders fall
			// back to all of the user's divisions.
			if (data.Rows.Count == 0)
				return;

			var sbDivisions = new StringBuilder();
			var sbClients = new StringBuilder();
			var sbContracts = new StringBuilder();
			var sbSites = new StringBuilder();
			foreach (DataRow row in data.Rows) {
				var owner = (PrimaryKey.EOwner)(int)row["Owner"];
				var key = new PrimaryKey(row, "OwnerKey");
				// Owner types other than division, client, contract and site are ignored.
				switch (owner) {
				case PrimaryKey.EOwner.eDivision:
					if (sbDivisions.Length > 0)
						sbDivisions.Append(',');
					sbDivisions.Append(key.Index);
					break;
				case PrimaryKey.EOwner.eClient:
					if (sbClients.Length > 0)
						sbClients.Append(',');
					sbClients.Append(key.Index);
					break;
				case PrimaryKey.EOwner.eContract:
					if (sbContracts.Length > 0)
						sbContracts.Append(',');
					sbContracts.Append(key.Index);
					break;
				case PrimaryKey.EOwner.eSite:
					if (sbSites.Length > 0)
						sbSites.Append(',');
					sbSites.Append(key.Index);
					break;
				}
			}
			if (sbDivisions.Length > 0)
				mAssignments_Divisions = "(" + sbDivisions + ")";
			if (sbClients.Length > 0)
				mAssignments_Clients = "(" + sbClients + ")";
			if (sbContracts.Length > 0)
				mAssignments_Contracts = "(" + sbContracts + ")";
			if (sbSites.Length > 0)
				mAssignments_Sites = "(" + sbSites + ")";
		}

		/// <summary>
		/// Lists active clients that have a polygraph contract with status at or below eIndefinite,
		/// filtered by the user's assignments or divisions. DISTINCT removes rows repeated by
		/// multiple contracts.
		/// </summary>
		private void LoadClients()
		{
			var SQL = "SELECT DISTINCT clients.Name, clients.PK_Index, ReportLang,divisions.Prefix, divisions.Name AS DivName, divisions.Subcontractor" +
				" FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index" +
				" WHERE contracts.Status<=@ConStatus AND clients.Status=@Status" +
				" AND contracts.ContractType=@ContractType";
			// The assignment filters are ORed, so any one match makes a client visible. Divisions
			// "(3)" plus contracts "(9)" give " AND ((clients.FK_Divisions IN (3) OR
			// contracts.FK_Divisions IN (3)) OR contracts.PK_Index IN (9))". Site assignments play
			// no part here.
			if (mAssignments_Divisions != null || mAssignments_Clients != null || mAssignments_Contracts != null) {
				var clause = " OR ";
				int count = 0;
				SQL += " AND (";
				if (mAssignments_Divisions != null) {
					count++;
					SQL += String.Format("(clients.FK_Divisions IN {0} OR contracts.FK_Divisions IN {0})", mAssignments_Divisions);
				}
				if (mAssignments_Clients != null) {
					// The post-increment adds " OR " only before the second and later terms.
					if (count++ > 0)
						SQL += clause;
					SQL += "clients.PK_Index IN " + mAssignments_Clients;
				}
				if (mAssignments_Contracts != null) {
					if (count++ > 0)
						SQL += clause;
					SQL += "contracts.PK_Index IN " + mAssignments_Contracts;
				}
				SQL += ")";
			} else {
				// Without assignments, the filter covers every division the user can access,
				// through either the client or the contract.
				var divclause = PrimaryKey.BuildList(mConnMgr.GetAllDivisionsForCurrentUser(), false);
				SQL += String.Format(" AND (clients.FK_Divisions IN {0} OR contracts.FK_Divisions IN {0})", divclause);
			}
			SQL += " ORDER BY Name";
			var q = new Query(mConnMgr, SQL, "clients", false);
			q.AddInputParameter("@ConStatus", (int)Contract.EStatus.eIndefinite);
			q.AddInputParameter("@Status", (int)Client.EStatus.eActive);
			q.AddInputParameter("@ContractType", (int)Contract.EContractType.ePolygraph);
			var clients = q.Run();
			q.Close();
			foreach (DataRow r in clients.Rows) {
				string name = r["Name"] as string;
				// For subcontractor divisions, the division name is appended in brackets to the
				// client's display text.
				if (Query.ExtractBool(r, "Subcontractor", false))
					name = String.Format("{0}    [{1}]", name, r["DivName"]);
				var entry = new PKListItem<ClientData>(r, name);
				entry.Data = new ClientData(r);
				cb_Client.Items.Add(entry);
			}
		}

		/// <summary>
		/// Adds the sites that are flagged as home locations and scheduled over the selected date,
		/// shown as "&lt;name&gt;". They get no Tag, so the star marking in LoadLocations leaves
		/// them alone.
		/// </summary>
		private void LoadHomeLocations(PrimaryKey inLocationKey)
		{
			const string SQL = "SELECT DISTINCT sites.Name, sites.PK_Index, SiteDefSchOptions" +
				" FROM loc_scheduled" +
				" INNER JOIN sites ON sites.PK_Index=loc_scheduled.FK_Location AND loc_scheduled.FO_Location=@LocOwner" +
				" WHERE DATE(Start)<=@SelDate AND (End IS NULL OR End>=@SelDate) AND sites.Status=@Status" +
				" AND (loc_scheduled.Options&@Home)<>0" +
				" ORDER BY sites.Name";
			var q = new Query(mConnMgr, SQL, "sites", false);
			// Only the date part is sent, to match the DATE(Start) comparison in the query.
			q.AddInputParameter("@SelDate", dt_Date.SelectionStart.Date);
			q.AddInputParameter("@Home", (int)HQ.ExaminerLocation.LocationInfo.EOptions.eHome);
			q.AddInputParameter("@LocOwner", (int)PrimaryKey.EOwner.eSite);
			q.AddInputParameter("@Status", (int)HQ.Site.EStatus.eActive);

			int selected = -1;
			var data = q.Run();
			q.Close();
			foreach (DataRow row in data.Rows) {
				string locName = row["Name"] as string;
				if (String.IsNullOrEmpty(locName))
					continue;
				locName = "<" + locName + ">";
				var entry = new PKListItem<PolyScheduler.EOptions>(row, locName);
				if (!row.IsNull("SiteDefSchOptions"))
					entry.Data = (PolyScheduler.EOptions)(int) row["SiteDefSchOptions"];
				cb_Location.Items.Add(entry);
				if (entry.Key == inLocationKey)
					selected = cb_Location.Items.Count - 1;
			}
			// Enabled only when there is something besides the first entry to choose.
			cb_Location.Enabled = cb_Location.Items.Count > 1;
			if (selected >= 0)
				cb_Location.SelectedIndex = selected;
		}

		/// <summary>
		/// Rebuilds the location list when the poly auth or the date changes; otherwise it only
		/// reselects. Without a client and a test type, it does nothing.
		/// </summary>
		private void LoadLocations(PrimaryKey inLocationKey = null)
		{
			if (cb_Client.SelectedItem == null)
				return;
			var lvi = (TestTypeListItem)cb_TestType.SelectedItem;
			if (lvi == null)
				return;
			var curLocKey = (PKListItem)cb_Location.SelectedItem;
			// With no key passed, the current selection is kept across the rebuild.
			if (inLocationKey == null && curLocKey != null)
				inLocationKey = curLocKey.Key;

			if (mLastPolyAuthKey != lvi.PolyAuthKey || mLastLocDate != dt_Date.SelectionStart) {
				mLastPolyAuthKey = lvi.PolyAuthKey;
				mLastLocDate = dt_Date.SelectionStart;
				cb_Location.Items.Clear();
				cb_Location.Enabled = false;
				// The first entry is added and selected before any sites, so the list always
				// begins with it and the home and contract sites follow.
				var all = new PKListItem<PolyScheduler.EOptions>(HQ.Polygraphs.PolygraphsLocalization.s_MITimesForAllLocs);
				cb_Location.Items.Add(all);
				cb_Location.SelectedIndex = 0;
				LoadHomeLocations(inLocationKey);
				int selected = -1;
				const string SQL = "SELECT sites.Name, sites.PK_Index, SiteDefSchOptions" +
					" FROM poly_auths" +
					" INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index" +
					" INNER JOIN sites ON sites.FK_Contracts=contracts.PK_Index" +
					" WHERE poly_auths.PK_Index=@PolyAuthKey" +
					" AND sites.Status=@Status" +
					" ORDER BY sites.Name";
				var q = new Query(mConnMgr, SQL, "sites", false);
				q.AddInputParameter("@PolyAuthKey", lvi.PolyAuthKey);
				q.AddInputParameter("@Status", (int)HQ.Site.EStatus.eActive);

				var data = q.Run();
				q.Close();
				foreach (DataRow row in data.Rows) {
					string locName = row["Name"] as string;
					if (String.IsNullOrEmpty(locName))
						continue;
					var entry = new PKListItem<PolyScheduler.EOptions>(row, locName);
					if (!row.IsNull("SiteDefSchOptions"))
						entry.Data = (PolyScheduler.EOptions)(int) row["SiteDefSchOptions"];
					// Contract sites keep their plain name in Tag so the star pass below can
					// restore it before marking again.
					entry.Tag = locName;
					cb_Location.Items.Add(entry);
					if (entry.Key == inLocationKey)
						selected = cb_Location.Items.Count - 1;
				}
				cb_Location.Enabled = cb_Location.Items.Count > 1;
				if (selected >= 0)
					cb_Location.SelectedIndex = selected;
			} else if (inLocationKey != null) {
				foreach (PKListItem loc in cb_Location.Items) {
					if (loc.Key == inLocationKey) {
						cb_Location.SelectedItem = loc;
						break;
					}
				}
			}
			// After a rebuild or reselect, a contract site is prefixed with "* " when any examiner
			// in mExaminers has availability at it. The items are copied out, renamed and added
			// back so the combo shows the new texts, and the old index is restored; the order does
			// not change.
			if (mExaminers != null) {
				int prevSel = cb_Location.SelectedIndex;
				var items = new object[cb_Location.Items.Count];
				cb_Location.Items.CopyTo(items, 0);
				cb_Location.Items.Clear();
				foreach (PKListItem locItem in items) {
					if (locItem.Tag != null) {
						locItem.Text = (string)locItem.Tag;
						bool found = false;
						foreach (var ex in mExaminers) {
							if (ex.Availability != null) {
								foreach (var availability in ex.Availability) {
									if (availability.Location.Owner == PrimaryKey.EOwner.eSite && availability.Location.OwnerKey == locItem.Key) {
										found = true;
										locItem.Text = "* " + (string) locItem.Tag;
										break;
									}
								}
								if (found)
									break;
							}
						}
					}
				}
				cb_Location.Items.AddRange(items);
				cb_Location.SelectedIndex = prevSel;
			}
		}

		private List<SFringe> 	mFringe;
		/// <summary>
		/// Refreshes the examiner list for the selected test type, date and location. It is skipped
		/// while loading or re-entered. When ComputeTimeSlots passes its scheduler and options they
		/// are reused; otherwise a new scheduler is made with only the restrict-prior-examiner
		/// option.
		/// </summary>
		private async Task LoadExaminers(PolyScheduler sch = null, PolyScheduler.EOptions schOptions = PolyScheduler.EOptions.eNone)
		{
			if (mLoadingExaminers || mLoading)
				return;
			mLoadingExaminers = true;
			// The current choice is remembered before the list is cleared so it can be selected
			// again.
			PrimaryKey curSel = cb_Examiner.SelectedItem == null ? null : ((PKListItem)cb_Examiner.SelectedItem).Key;
			cb_Examiner.Items.Clear();
			if (cb_TestType.SelectedItem == null) {
				cb_Examiner.Enabled = false;
				mLoadingExaminers = false;
				return;
			}
			var polyAuth = (TestTypeListItem)cb_TestType.SelectedItem;
			PrimaryKey testTypeKey = polyAuth.Key;
			var selLoc = (PKListItem)cb_Location.SelectedItem;
			if (sch == null) {
				sch = new PolyScheduler(mConnMgr);
				schOptions = c_RestrictPriorExaminer.Checked ? PolyScheduler.EOptions.eRestrictPriorExaminer : PolyScheduler.EOptions.eNone;
			}
			mExaminers = await sch.Examiners(dt_Date.SelectionStart, testTypeKey, polyAuth.PolyAuthKey, selLoc?.Key, mEmployeeKey, null, schOptions);
			// With nothing selected yet, the examiner saved on the record is used.
			if (curSel == null && mPoly != null)
				curSel = mPoly.ExaminerKey;
			// The last argument is true only when restoring the record's own examiner.
			var ePrev = curSel == null ? null : sch.GetExaminer(curSel, mExaminers, mPoly != null && curSel == mPoly.ExaminerKey);
			int selIndex = -1;
			foreach (SchExaminer ex in mExaminers) {
				var item = new PKListItem(ex.ExaminerKey, ex.FullName);
				cb_Examiner.Items.Add(item);
				if (ex == ePrev)
					selIndex = cb_Examiner.Items.Count - 1;
			}
			if (selIndex != -1)
				cb_Examiner.SelectedIndex = selIndex;
			else if (ePrev != null) {
				var item = new PKListItem(ePrev.ExaminerKey, ePrev.FullName);
				cb_Examiner.Items.Insert(0, item);
				cb_Examiner.SelectedIndex = 0;
			}
			cb_Examiner.Enabled = cb_Examiner.Items.Count > 0;
			mLoadingExaminers = false;
		}

		/// <summary>
		/// Rebuilds the panel of extra fields defined for the test type, client, contract or poly
		/// auth. The panel shrinks to height 1 first, so with no fields it stays nearly hidden.
		/// </summary>
		private void LoadFringe()
		{
			mFringe = new List<SFringe>();
			p_Fringe.Controls.Clear();
			p_Fringe.Height = 1;

			var item = cb_TestType.SelectedItem as TestTypeListItem;
			if (item == null)
				return;
			PrimaryKey curClient = SelectedClientKey;
			// Stored values are looked up by FK_TestResults once the exam has results, and by
			// FK_SchPolygraph before that.
			string linkField = mPoly?.TestResultsKey == null ? "FK_SchPolygraph" : "FK_TestResults";
			string SQL = "SELECT testfringetypes.*, testfringe.PK_Index AS FringeKey, TextValue, FK_KeyValue, FO_KeyValue" +
				" FROM testfringetypes" +
				" LEFT JOIN testfringe ON testfringetypes.PK_Index=testfringe.FK_TestFringeTypes AND " + linkField + "=@LinkKey" +
				" WHERE FK_TestTypes=@FK_TestTypes OR FK_Clients=@FK_Clients OR FK_Contracts=@FK_Contracts OR FK_PolyAuths=@FK_PolyAuths" +
				" ORDER BY testfringetypes.Name";
			var q = new Query(mConnMgr, SQL, "testfringetypes", false);
			// For an unsaved exam this key is null, so the LEFT JOIN finds no stored values and
			// every field starts empty.
			q.AddInputParameter("@LinkKey", (PrimaryKey)mPoly?.TestResultsKey ?? mPoly?.Key);
			q.AddInputParameter("@FK_TestTypes", item.Key);
			q.AddInputParameter("@FK_Clients", curClient);
			q.AddInputParameter("@FK_Contracts", item.ContractKey);
			q.AddInputParameter("@FK_PolyAuths", item.PolyAuthKey);
			var data = q.Run();
			q.Close();

			// Each row puts its caption at x 5 (width 100) and its value at x 110 (width 200), and
			// y grows by the control height plus 5. Two text rows 20 high give y = 1, 26, then 51.
			const int LBLX = 5;
			const int VALUEX = 5;
			int y = 1;
			const int WIDTH = 100;
			const int WIDTH2 = 200;
			const int YDELTA = 5;
			foreach (DataRow r in data.Rows) {
				var t = (Tests.EFringeTypes)(int)(long)r["Type"];
				var o = (Tests.EFringeOptions)(int)(long)r["Options"];
				var fInfo = new SFringe() { FringeKey = r.IsNull("FringeKey") ? null : new PrimaryKey(r, "FringeKey"), FringeTypeKey = new PrimaryKey(r), FringeName = r["Name"] as string, FringeType = t, Mandatory = (o & Tests.EFringeOptions.eMandatory) != 0 };
				if (t == Tests.EFringeTypes.eText) {
					// LABEL VALUE
					var l = new Label() { Width = WIDTH, Location = new System.Drawing.Point(LBLX, y), Text = fInfo.FringeName, Tag = fInfo };
					p_Fringe.Controls.Add(l);
					fInfo.Label = l;
					// TEXT BOX for VALUE
					var tb = new TextBox() { Width = WIDTH2, Location = new Point(LBLX + WIDTH + VALUEX, y), Text = r["TextValue"] as string, Tag = fInfo };
					fInfo.Value = tb;
					// An empty mandatory text field gets a red caption.
					if (fInfo.Mandatory && tb.Text.Length == 0)
						l.ForeColor = Color.Red;
					p_Fringe.Controls.Add(tb);
					y += tb.Height + YDELTA;
					mFringe.Add(fInfo);
				} else if (t == Tests.EFringeTypes.eContact) {
					var b = new Button() { Text = fInfo.FringeName + "...", Width = WIDTH, Location = new Point(LBLX, y), Tag = fInfo };
					b.Click += new EventHandler(FringeContact_Click);
					if (fInfo.Mandatory)
						b.ForeColor = Color.Red;
					p_Fringe.Controls.Add(b);
					fInfo.Label = b;

					TextBox tb = new TextBox() { Text = r["TextValue"] as string, Width = WIDTH2, Location = new Point(LBLX + WIDTH + VALUEX, y) };
					p_Fringe.Controls.Add(tb);
					fInfo.Value = tb;

					y += b.Height + YDELTA;

					if (mTestContacts != null && !r.IsNull("FO_KeyValue")) {
						var type = (PrimaryKey.EOwner)(int)r["FO_KeyValue"];
						// A stored key whose owner type is contact, or whose owner type is 0, is
						// looked up in mTestContacts and shown as "Last, First (Title)". When it
						// is found, a mandatory button turns black.
						if ((!r.IsNull("FK_KeyValue") && type == 0) || type == PrimaryKey.EOwner.eContact) {
							var contactKey = new PrimaryKey(r, "FK_KeyValue");
							var match = mTestContacts.Find(ct => ct.Key == contactKey);
							fInfo.Contact = match;
							if (match != null) {
								tb.Text = match.LastName + ", " + match.FirstName + " (" + match.Title + ")";
								if (fInfo.Mandatory)
									b.ForeColor = Color.Black;
							}
						}
					}
					mFringe.Add(fInfo);
				}
			}
			p_Fringe.Height = y;
			// Resizes the form so its client area ends at the bottom of the fringe panel.
			SetClientSizeCore(ClientSize.Width, p_Fringe.Bottom);
			// Contact fields still empty are then filled by matching titles.
			AssociateFringeWithContacts();
		}

		/// <summary>
		/// Opens the contact picker with this field's current contact. A null result means the
		/// picker was cancelled, and nothing changes.
		/// </summary>
		private void FringeContact_Click(object sender, System.EventArgs e)
		{
			var info = (sender as Button).Tag as SFringe;

			var list = new List<TestContacts.SContact>();
			if (info.Contact != null)
				list.Add(info.Contact);
			var ctList = GetTestContacts(list, info.FringeName);
			if (ctList == null)
				return;
			// An empty selection clears the field and its contact.
			if (ctList.Count == 0) {
				info.Contact = null;
				info.Value.Text = "";
				info.Label.ForeColor = info.Mandatory ? Color.Red : Color.Black;
			} else {
				// Only the first chosen contact is used. It is added to the exam's contact list
				// when its key is not already there, and the summary label is refreshed.
				var ct = ctList[0];
				info.Contact = ct;
				if (mTestContacts == null)
					mTestContacts = new List<TestContacts.SContact>();
				var match = mTestContacts.Find(tc => tc.Key == ct.Key);
				if (match == null) {
					mTestContacts.Add(ct);
					l_Contacts.Text = ScheduleOnePolygraph.BuildContactList(mTestContacts);
				}
				info.Value.Text = ct.FirstName + " " + ct.LastName;
				info.Label.ForeColor = info.Mandatory ? Color.Red : Color.Black;
			}
		}

		/// <summary>
		/// Gives each contact field that has no contact the first test contact whose Title contains
		/// the field name (a case-sensitive substring match). Purple or blue captions show that the
		/// match was automatic.
		/// </summary>
		private void AssociateFringeWithContacts()
		{
			if (mTestContacts == null)
				return;
			if (p_Fringe.Controls.Count == 0)
				return;
			foreach (var fi in mFringe) {
				if (fi.FringeType == Tests.EFringeTypes.eContact && fi.Contact == null) {
					var match = mTestContacts.Find(ct => ct.Title.Contains(fi.FringeName));
					if (match != null) {
						fi.Contact = match;
						fi.Value.Text = match.FirstName + " " + match.LastName;
						fi.Label.ForeColor = fi.Mandatory ? Color.Purple : Color.Blue;
					}
				}
			}
		}

		private PKListItem<ClientData> SelectedClient {
			get	{
				if (cb_Client.SelectedItem == null)
					return null;
				return (PKListItem<ClientData>)cb_Client.SelectedItem;
			}
			set {
				cb_Client.SelectedItem = value;
			}
		}
		/// <summary>
		/// The setter selects the first client with an equal key, which starts the client cascade;
		/// a key not in the list leaves the selection unchanged.
		/// </summary>
		private PrimaryKey SelectedClientKey {
			get	{
				if (cb_Client.SelectedItem == null) 
					return null;
				return ((PKListItem)cb_Client.SelectedItem).Key;
			}
			set {
				foreach (PKListItem item in cb_Client.Items) {
					if (item.Key == value) {
						cb_Client.SelectedItem = item;
						break;
					}
				}
			}
		}
		/// <summary>
		/// Loads the poly auth entries of the selected client. The mLastClientKey check stops
		/// repeated client events from clearing a test type that is already chosen.
		/// </summary>
		protected void LoadTestTypes()
		{
			PrimaryKey curClient = SelectedClientKey;
			if (curClient == null)
				return;
			if (mLastClientKey == curClient)
				return;
			mLastClientKey = curClient;
			cb_TestType.Items.Clear();
			if (curClient == null) {
				cb_TestType.Enabled = false;
				return;
			}
			cb_TestType.Enabled = true;
			// Assigned contracts take priority; otherwise contracts with no division, or one of
			// the assigned or accessible divisions, qualify.
			string divFilter = mAssignments_Divisions ?? PrimaryKey.BuildList(mConnMgr.GetAllDivisionsForCurrentUser(), false);
			string contractFilter = mAssignments_Contracts == null ? " AND (contracts.FK_Divisions IS NULL OR contracts.FK_Divisions IN " + divFilter + ")" : " AND contracts.PK_Index IN " + mAssignments_Contracts;
			const string SQL1 = "SELECT testtypes.Name, testtypes.Version, testtypes.PK_Index, poly_auths.PK_Index AS PolyAuthKey, poly_auths.EAC,contracts.ContractOptions, poly_auths.Fee_ClientPay, poly_auths.Fee_SelfPay" +
				", testtypes.Deprecated, testtypes.Type, contracts.Name AS ContractName, contracts.PK_Index AS ContractKey, poly_auths.DefSchOptions, testtypes.BaseLang" +
				" FROM poly_auths" +
				" LEFT JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index" +
				" INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index" +
				" INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
				" WHERE clients.PK_Index=@FK_Clients AND poly_auths.Status=@Status AND contracts.Status<=@ContractStatus";
			const string SQL2 = " ORDER BY Name";
			var q = new Query(mConnMgr, SQL1 + contractFilter + SQL2, "testtypes", false);
			q.AddInputParameter("@FK_Clients", mLastClientKey);
			// Only active poly auths, on contracts with status at or below eIndefinite.
			q.AddInputParameter("@Status", true);
			q.AddInputParameter("@ContractStatus", (int)Contract.EStatus.eIndefinite);
			var data = q.Run();
			q.Close();
			// With no rows, the combo stays empty, but the client is still recorded as loaded.
			if (data.Rows.Count == 0)
				return;
			// Contract names are added to the display only when the rows span more than one
			// contract. Rows all on contract 5 show none; rows on contracts 5 and 8 show the
			// contract name on every entry.
			bool showContractName = false;
			var prevContract = (long)data.Rows[0]["ContractKey"];
			foreach (DataRow row in data.Rows) {
				if ((long) row["ContractKey"] != prevContract) {
					showContractName = true;
					break;
				}
			}
			foreach (DataRow r in data.Rows) {
				string deprecated = Query.ExtractBool(r, "Deprecated", false) ? " (" + HQ.Polygraphs.PolygraphsLocalization.s_TestTypeDeprecated + ")" : "";
				var contractName = showContractName ? r["ContractName"] as string : "";
				var testTypeName = r["Name"] as string;
				var displayName = testTypeName;
				if (!r.IsNull("Version"))
					displayName += $" (v{r["Version"]})";

				var item = new TestTypeListItem(r,
					String.Format("{0} [{1}]  {2} {3}", displayName, r["EAC"], contractName, deprecated), testTypeName);
				item.ContractKey = new PrimaryKey(r, "ContractKey");
				cb_TestType.Items.Add(item);
			}
			// A lone entry is selected automatically, which runs the test type handler.
			if (cb_TestType.Items.Count == 1)
				cb_TestType.SelectedIndex = 0;
		}

		/// <summary>
		/// Copies a poly into the controls. The client is selected before the test type because
		/// selecting the client loads the test type list, and locations are loaded after the test
		/// type because LoadLocations needs it.
		/// </summary>
		public void SetupPoly(ScheduledPolygraph inPoly)
		{
			mEmployeeKey = inPoly.EmployeeKey;
			mPTSC = inPoly.PTSC;
			mTestContacts = inPoly.TestContacts;
			l_Contacts.Text = ScheduleOnePolygraph.BuildContactList(mTestContacts);
			AssociateFringeWithContacts();

			dt_Date.SelectionEnd = dt_Date.SelectionStart = inPoly.Date;
			dt_Time.Value = DateTime.Today + inPoly.Time;
			t_FirstName.Text = inPoly.FirstName;
			t_LastName.Text = inPoly.LastName;
			t_Phone.Text = inPoly.PhoneNum;
			if (inPoly.CountryCodeKey != null) {
				foreach (Data_Access.CountryCode item in cb_Country.Items) {
					if (item.Key == inPoly.CountryCodeKey) {
						cb_Country.SelectedItem = item;
						break;
					}
				}
			}
			t_Email.Text = inPoly.EmailAddr;
			t_Comments.Text = inPoly.Comments;
			SelectedLanguage = inPoly.Language;
			if (inPoly.ClientKey != null)
				SelectedClientKey = inPoly.ClientKey;
			mOverrideExternalTestId = inPoly.OverrideExternalTestID;
			b_OverrideVE.ForeColor = mOverrideExternalTestId == null ? Color.Black : Color.Red;
			if (inPoly.TestTypeKey != null) {
				// The exact poly auth is preferred; if it is not listed, any entry with the same
				// test type is used.
				foreach (TestTypeListItem item in cb_TestType.Items) {
					if (item.Key == inPoly.TestTypeKey && item.Data == inPoly.PolyAuthKey) {
						cb_TestType.SelectedItem = item;
						break;
					}
				}
				if (cb_TestType.SelectedItem == null) {
					foreach (TestTypeListItem item in cb_TestType.Items) {
						if (item.Key == inPoly.TestTypeKey) {
							cb_TestType.SelectedItem = item;
							break;
						}
					}
				}
			}
			// These only check the boxes; they do not clear options that the test type defaults
			// already set.
			if ((mPoly.SchOptions & PolyScheduler.EOptions.eIlliterate) != 0)
				c_Illiterate.Checked = true;
			if ((mPoly.SchOptions & PolyScheduler.EOptions.eNoComputer) != 0)
				c_NoQuestions.Checked = true;
			if ((mPoly.SchOptions & PolyScheduler.EOptions.eRestrictPriorExaminer) != 0)
				c_RestrictPriorExaminer.Checked = true;
			LoadLocations(inPoly.LocationKey);
			// Once a test series exists, the client and test type can no longer be changed here.
			if (inPoly.TestSeriesKey != null) {
				cb_Client.Enabled = false;
				b_ClientLookup.Enabled = false;
				cb_TestType.Enabled = false;
			}

			foreach (PolySlot slot in cb_Slot.Items) {
				if (dt_Time.Value.TimeOfDay == slot.StartTime) {
					cb_Slot.SelectedItem = slot;
					break;
				}
			}
			// The manual time box is checked only when no slot starts at the stored time.
			dt_Time.Checked = cb_Slot.SelectedItem == null;
			// An unknown payer is derived from the contract: must-prepay gives examinee, no prepay
			// option gives client, and prepay allowed but not required stays unknown.
			if (inPoly.PaymentBy == Contract.EPaymentBy.eUnknown && cb_TestType.SelectedItem != null) {
				var lvi = (TestTypeListItem)cb_TestType.SelectedItem;
				if ((lvi.mContractOptions & Contract.EContractOptions.eMustPrepay) != 0)
					inPoly.PaymentBy = Contract.EPaymentBy.eExaminee;
				else if ((lvi.mContractOptions & Contract.EContractOptions.ePrePay) == 0)
					inPoly.PaymentBy = Contract.EPaymentBy.eClient;
			}
			// The enum value is used directly as the combo index, so the payer enum must follow
			// the item order set in the test type handler (client, then examinee).
			cb_Payment.SelectedIndex = (int)inPoly.PaymentBy;
			c_WaiveCopay.Checked = (inPoly.SchOptions & PolyScheduler.EOptions.eWaiveCopay) != 0;
			c_FeeOverride.Checked = (inPoly.SchOptions & PolyScheduler.EOptions.eOverrideFee) != 0;
			c_FeeOverride.Enabled = inPoly.PaymentBy == Contract.EPaymentBy.eExaminee;
			t_FeeOverride.Text = inPoly.Fee == null ? "" : String.Format("{0:C2}", inPoly.Fee);

			if (inPoly.PTSC == null) {
				l_PTSC.Text = "";
			} else {
				l_PTSC.Text = String.Format("PTSC: {0}", inPoly.PTSC);
			}

			// Can't edit once rescheduled or reviewed
			if (mPoly.CurStatus == Tests.ESchPolyStatus.eRescheduled || IsReviewed()) {
				b_Save.Enabled = false;
				dt_Date.Enabled = false;
				t_Comments.Enabled = false;
				cb_Client.Enabled = false;
				b_ClientLookup.Enabled = false;
				cb_Examiner.Enabled = false;
				cb_Language.Enabled = false;
				cb_Location.Enabled = false;
				cb_Payment.Enabled = false;
				cb_Slot.Enabled = false;
				cb_TestType.Enabled = false;
				c_Illiterate.Enabled = false;
				c_NoQuestions.Enabled = false;
				c_RestrictPriorExaminer.Enabled = false;
				t_EAC.Enabled = false;
				t_FirstName.Enabled = false;
				t_LastName.Enabled = false;
				t_Phone.Enabled = false;
				t_Email.Enabled = false;
				b_Contacts.Enabled = false;
				dt_Time.Enabled = false;
				dt_ApprovalExp.Enabled = false;
				b_EditPerson.Enabled = false;
				c_WaiveCopay.Enabled = false;
				c_FeeOverride.Enabled = false;
			}
		}

		/// <summary>
		/// Reports the series' ReviewComplete flag, treating null as false; without a test series
		/// the exam counts as not reviewed.
		/// </summary>
		private bool IsReviewed()
		{
			if (mPoly?.TestSeriesKey == null) {
				return false;
			}
			string SQL = "SELECT ReviewComplete FROM testseries WHERE " + PrimaryKey.WhereClause;
			var q = new Query(mConnMgr, SQL, "testseries", false);
			mPoly.TestSeriesKey.AddWhereParms(q);
			var data = q.Run();
			q.Close();
			return Query.ExtractBool(data.Rows[0], "ReviewComplete", false);
		}

		/// <summary>
		/// Checks the inputs in order and stops at the first problem. A past date is refused only
		/// for a record not yet saved, so older exams can still be edited.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (mPoly != null && mPoly.CurStatus == Tests.ESchPolyStatus.eRescheduled) {
				MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_TryEditReschExam, HQ.Polygraphs.PolygraphsLocalization.s_ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			var dtxx = dt_Date.SelectionStart;
			dtxx = dtxx.Add(dt_Time.Value.TimeOfDay);
			if (dtxx.Date < DateTime.Today && mPoly?.Key == null) {
				MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_SchFutureDate);
				return;
			}
			var locItem = (PKListItem)cb_Location.SelectedItem;
			if (locItem?.Key == null) {
				MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_SchLocation);
				return;
			}
			if (cb_TestType.SelectedIndex < 0) {
				MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_SchTestType);
				return;
			}
			if (cb_Payment.SelectedIndex < 0) {
				MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_SchPayee);
				return;
			}
			// A time must come from either a slot or the checked manual time.
			if (cb_Slot.SelectedIndex < 0 && !dt_Time.Checked) {
				MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_SchTime);
				return;
			}
			// A new exam is created and written at once. For an existing one, this method only
			// updates the in-memory object and does not call DoSave.
			if (mPoly == null) {
				mPoly = new ScheduledPolygraph();
				DoRecord();
				DoSave(mConnMgr, mPoly);
			} else
				DoRecord();
			// Fringe values and the approval date are saved after the record so they can use its
			// key.
			SaveFringe();
			SaveDates();
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Before the record has a key, the approval date is stored on the object for
		/// SaveStoredDate. Afterwards, an existing date is updated or cleared, and a new one is
		/// added only when the box is checked.
		/// </summary>
		private void SaveDates()
		{
			if (mPoly.Key == null) {
				mPoly.UseApprovalData = true;
				mPoly.ApprovalDate = dt_ApprovalExp.Checked ? dt_ApprovalExp.Value : (DateTime?)null;
				return;
			}
			var d = DatesSupport.GetDate(mConnMgr, PrimaryKey.EOwner.eSchPolygraph, mPoly.Key, "APPROVAL_EXP");
			if (d != null) {
				d.CurrentDate = dt_ApprovalExp.Checked ? dt_ApprovalExp.Value : (DateTime?)null;
				DatesSupport.UpdateDate(mConnMgr, d);
			} else {
				if (dt_ApprovalExp.Checked)
					DatesSupport.AddDate(mConnMgr, dt_ApprovalExp.Value, PrimaryKey.EOwner.eSchPolygraph, mPoly.Key,
						HQ.Polygraphs.PolygraphsLocalization.s_ExamDateExpTitle,
						HQ.Polygraphs.PolygraphsLocalization.s_ExamDateApprovalExp, DatesSupport.EFlags.eBuiltIn, "APPROVAL_EXP");
			}
		}

		/// <summary>
		/// Writes the approval date held on the object once DoSave has given it a key; nothing
		/// happens unless SaveDates flagged it.
		/// </summary>
		private static void SaveStoredDate(ConnMgr inConnMgr, ScheduledPolygraph inPoly)
		{
			if (!inPoly.UseApprovalData)
				return;
			var d = DatesSupport.GetDate(inConnMgr, PrimaryKey.EOwner.eSchPolygraph, inPoly.Key, "APPROVAL_EXP");
			if (d != null) {
				d.CurrentDate = inPoly.ApprovalDate;
				DatesSupport.UpdateDate(inConnMgr, d);
			} else if (inPoly.ApprovalDate != null) {
				DatesSupport.AddDate(inConnMgr, inPoly.ApprovalDate, PrimaryKey.EOwner.eSchPolygraph, inPoly.Key,
					HQ.Polygraphs.PolygraphsLocalization.s_ExamDateExpTitle,
					HQ.Polygraphs.PolygraphsLocalization.s_ExamDateApprovalExp, DatesSupport.EFlags.eBuiltIn, "APPROVAL_EXP");
			}
		}

		/// <summary>
		/// Writes each fringe field, inserting when it has no row yet and updating otherwise.
		/// Values link to the test results when present and to the schedule row otherwise. The
		/// returned key is kept, so saving again updates the row.
		/// </summary>
		private void SaveFringe()
		{
			if (p_Fringe.Controls.Count == 0)
				return;
			var q = new NonQuery(mConnMgr);
			foreach (SFringe info in mFringe)
			{
				if (info.FringeType == Tests.EFringeTypes.eText || info.FringeType == Tests.EFringeTypes.eContact)
				{
					string SQL = (info.FringeKey == null ? "INSERT" : "UPDATE") +
						" testfringe SET FK_TestFringeTypes=@FK_TestFringeTypes, FK_SchPolygraph=@FK_SchPolygraph, FK_TestResults=@FK_TestResults" +
						",TextValue=@TextValue, FK_KeyValue=@FK_KeyValue, FO_KeyValue=@FO_KeyValue";
					if (info.FringeKey != null)
						SQL += " WHERE " + PrimaryKey.WhereClause;
					q.Reset(SQL);
					if (info.FringeKey != null)
						info.FringeKey.AddWhereParms(q);
					q.AddInputParameter("@FK_TestFringeTypes", info.FringeTypeKey);
					q.AddInputParameter("@FK_SchPolygraph", mPoly.TestResultsKey == null ? mPoly.Key : null);
					q.AddInputParameter("@FK_TestResults", mPoly.TestResultsKey);
					q.AddInputParameter("@TextValue", info.Value.Text);
					switch (info.FringeType)
					{
					case Tests.EFringeTypes.eText:
						q.AddInputParameter("@FK_KeyValue", (PrimaryKey)null);
						q.AddInputParameter("@FO_KeyValue", (int)PrimaryKey.EOwner.eUnknown);
						break;
					case Tests.EFringeTypes.eContact:
						// A contact field with empty text stores no contact key, even if a contact
						// object is still attached.
						q.AddInputParameter("@FK_KeyValue", info.Value.Text.Length == 0 ? null : info.Contact?.Key);
						q.AddInputParameter("@FO_KeyValue", (int)PrimaryKey.EOwner.eContact);
						break;
					default:
						continue;
					}
					info.FringeKey = q.Run(info.FringeKey);
				}
			}
			q.Close();
		}

		/// <summary>
		/// Static so a poly can be saved without opening the form. On reschedule the old row is
		/// marked eRescheduled, its series and payment links are removed, and a note is added. The
		/// poly is then inserted as a new row, with its key and contact-link keys cleared so the
		/// contacts are linked to the new row.
		/// </summary>
		public static void DoSave(ConnMgr inConnMgr, ScheduledPolygraph inPoly)
		{
			if (inPoly == null)
				return;
			bool bNew = inPoly.New;
			bool bResched = bNew == false && inPoly.Rescheduled;
			// Set when an existing exam was changed only by examiner; it decides which event is
			// raised at the end.
			bool bReschedEx = bNew == false && inPoly.RescheduledExaminer;

			PrimaryKey prevKey = null;

			if (bResched) {
				prevKey = inPoly.Key;
				string SQLX = "UPDATE sch_polygraph SET Status=@Status, FK_TestSeries=@FK_TestSeries, FK_Payments=@FK_Payments WHERE " + PrimaryKey.WhereClause;
				NonQuery q1 = new NonQuery(inConnMgr, SQLX);
				inPoly.Key.AddWhereParms(q1);
				q1.AddInputParameter("@Status", (int)Tests.ESchPolyStatus.eRescheduled);
				q1.AddInputParameter("@FK_TestSeries", (PrimaryKey)null);
				q1.AddInputParameter("@FK_Payments", (PrimaryKey)null);
				q1.Run();
				q1.Close();
				HQ.Sales.Notes.CreateNote(inConnMgr, $"{HQ.Polygraphs.PolygraphsLocalization.s_SchNote} {inPoly.TestTypeName} @ {inPoly.DateTime}"
					, HQ.Sales.Notes.EPriority.eNormal, HQ.Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eSchPolygraph, inPoly.Key);

				bNew = true;
				inPoly.Key = null;
				if (inPoly.TestContacts != null)
					foreach (var item in inPoly.TestContacts)
						item.TCKey = null;
			}

			// Uses MySQL-style "INSERT ... SET", so the same column list serves both insert and
			// update.
			string SQL = bNew ? "INSERT " : "UPDATE ";
			SQL += "sch_polygraph SET FK_TestTypes=@FK_TestTypes, FirstName=@FirstName, LastName=@LastName, Comments=@Comments" +
				",PhoneNum=@PhoneNum, EmailAddr=@EmailAddr, DateTime=@DateTime" +
				", Examiner=@Examiner, FK_Employees=@FK_Employees" +
				", FK_Clients=@FK_Clients, FK_PolyAuths=@FK_PolyAuths" +
				", PaymentBy=@PaymentBy, FK_Payments=@FK_Payments" +
				", Lang=@Lang, Location=@Location" +
				", Status=@Status, SchOptions=@SchOptions" +
				", Fee_Override=@Fee_Override" +
				", FK_CountryCode=@FK_CountryCode, OverrideExternalTestID=@OverrideExternalTestID, Station=@Station";
			if (inPoly.TestSeriesKey != null)
				SQL += ", FK_TestSeries=@FK_TestSeries";
			if (!inPoly.New)
				SQL += " WHERE " + PrimaryKey.WhereClause;
			else
				SQL += ", SchByOwner=@SchByOwner, SchByOwnerKey=@SchByOwnerKey";
			// Seconds are dropped before saving: 10:30:45 is stored as 10:30:00.
			if (inPoly.DateTime.Second > 0)
				inPoly.DateTime = inPoly.DateTime.AddSeconds(-inPoly.DateTime.Second);

			var q = new NonQuery(inConnMgr, SQL);
			if (!inPoly.New)
				inPoly.Key.AddWhereParms(q);
			else {
				q.AddInputParameter("@SchByOwner", 9);
				q.AddInputParameter("@SchByOwnerKey", inConnMgr.UserKey);
			}
			q.AddInputParameter("@FK_TestTypes", inPoly.TestTypeKey);
			q.AddInputParameter("@FirstName", inPoly.FirstName.Trim());
			q.AddInputParameter("@LastName", inPoly.LastName.Trim());
			q.AddInputParameter("@PhoneNum", inPoly.PhoneNum.Trim());
			q.AddInputParameter("@FK_CountryCode", inPoly.CountryCodeKey);
			q.AddInputParameter("@EmailAddr", inPoly.EmailAddr.Trim());
			q.AddInputParameter("@DateTime", inPoly.DateTime);
			q.AddInputParameter("@Examiner", inPoly.ExaminerKey);
			q.AddInputParameter("@FK_Clients", inPoly.ClientKey);
			q.AddInputParameter("@FK_PolyAuths", inPoly.PolyAuthKey);
			// An unknown payer is stored as NULL.
			if (inPoly.PaymentBy == Contract.EPaymentBy.eUnknown)
				q.AddInputParameter("@PaymentBy", (PrimaryKey)null);
			else
				q.AddInputParameter("@PaymentBy", (int)inPoly.PaymentBy);
			q.AddInputParameter("@FK_Payments", inPoly.PaymentKey);
			q.AddInputParameter("@FK_Employees", inPoly.EmployeeKey);
			q.AddInputParameter("@Comments", inPoly.Comments);
			q.AddInputParameter("@Lang", inPoly.Language.Lang);
			q.AddInputParameter("@Location", inPoly.LocationKey);
			if (inPoly.TestSeriesKey != null)
				q.AddInputParameter("@FK_TestSeries", inPoly.TestSeriesKey);
			q.AddInputParameter("@Status", (int)inPoly.CurStatus);
			q.AddInputParameter("@SchOptions", (int)inPoly.SchOptions);
			q.AddInputParameter("@OverrideExternalTestID", inPoly.OverrideExternalTestID);
			q.AddInputParameter("@Station", inPoly.Station);
			// The fee override is stored only when the override option is set and a fee exists;
			// otherwise the column is cleared.
			if (inPoly.Fee != null && (inPoly.SchOptions & PolyScheduler.EOptions.eOverrideFee) != 0)
				q.AddInputParameter("@Fee_Override", inPoly.Fee);
			else
				q.AddInputParameter("@Fee_Override", (PrimaryKey)null);
			// The key returned by Run becomes the poly key, and every statement below uses it.
			inPoly.Key = q.Run(inPoly.Key);

			if (inPoly.TestContacts != null) {
				SQL = "INSERT INTO testcontacts SET Owner=@Owner, OwnerKey=@OwnerKey, FK_Contacts=@FK_Contacts, Options=@Options, Comments=@Comments";
				var qc = new NonQuery(inConnMgr);
				// Only contacts without a link key are inserted, so saving again adds no
				// duplicates.
				foreach (var tc in inPoly.TestContacts) {
					if (tc.TCKey != null)
						continue;
					qc.Reset(SQL);
					qc.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eSchPolygraph);
					qc.AddInputParameter("@OwnerKey", inPoly.Key);
					qc.AddInputParameter("@FK_Contacts", tc.Key);
					qc.AddInputParameter("@Options", (int)tc.Options);
					qc.AddInputParameter("@Comments", tc.Notes);
					tc.TCKey = qc.Run(tc.TCKey);
				}
				qc.Close();
			}
			// The test series receives the same payer, location, examiner, language and external
			// test override as the schedule row.
			if (inPoly.TestSeriesKey != null) {
				SQL = "UPDATE testseries SET PaymentBy=@PaymentBy, Location=@Location, FK_Examiner=@FK_Examiner,OverrideExternalTestID=@OverrideExternalTestID, Lang=@Lang";
				SQL += " WHERE " + PrimaryKey.WhereClause;
				q.Reset(SQL);
				inPoly.TestSeriesKey.AddWhereParms(q);
				q.AddInputParameter("@Location", inPoly.LocationKey);
				q.AddInputParameter("@FK_Examiner", inPoly.ExaminerKey);
				q.AddInputParameter("@Lang", inPoly.Language.Lang);
				q.AddInputParameter("@OverrideExternalTestID", inPoly.OverrideExternalTestID);
				if (inPoly.PaymentBy == Contract.EPaymentBy.eUnknown)
					q.AddInputParameter("@PaymentBy", (PrimaryKey)null);
				else
					q.AddInputParameter("@PaymentBy", (int)inPoly.PaymentBy);
				q.Exec();
			}

			// For an existing record with an employee, documents of type eResForSchEmail linked to
			// this exam through Owner2 are changed to type eResForm and given the employee as
			// owner. Errors are ignored.
			if (inPoly.EmployeeKey != null && bNew == false) {
				try {
					SQL = "UPDATE documents SET OwnerKey=@OwnerKey, Owner=@Owner, FK_DocTypes=@FK_DocTypes WHERE Owner2=@Owner2 AND Owner2Key=@Owner2Key" +
						" AND FK_DocTypes=@FK_DocTypes2";
					q.Reset(SQL);
					q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
					q.AddInputParameter("@OwnerKey", inPoly.EmployeeKey);
					q.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eSchPolygraph);
					q.AddInputParameter("@Owner2Key", inPoly.Key);
					q.AddInputParameter("@FK_DocTypes", (int)Documents.EDocType.eResForm);
					q.AddInputParameter("@FK_DocTypes2", (int)Documents.EDocType.eResForSchEmail);
					q.Exec();
				} catch {
				}
			}
			// After a reschedule, documents and fringe values are moved from the old row's key to
			// the new one. Each step has its own try, so one failure does not stop the others.
			if (prevKey != null) {
				HQ.Sales.Notes.CreateNote(inConnMgr, "Exam rescheduled", HQ.Sales.Notes.EPriority.eNormal, HQ.Sales.Notes.EFlags.eNone, null,
					PrimaryKey.EOwner.eSchPolygraph,inPoly.Key);
				try {
					// Change Documents from Owner2 (pre-exam docs) to new record
					SQL = "UPDATE documents SET Owner2Key=@NewOwnerKey WHERE Owner2=@Owner2 AND Owner2Key=@Owner2Key";
					q.Reset(SQL);
					q.AddInputParameter("@NewOwnerKey", inPoly.Key);
					q.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eSchPolygraph);
					q.AddInputParameter("@Owner2Key", prevKey);
					q.Exec();
				} catch {
				}
				try {
					// Change Documents from Owner [pre-exam docs] to new record
					SQL = "UPDATE documents SET OwnerKey=@NewOwnerKey WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
					q.Reset(SQL);
					q.AddInputParameter("@NewOwnerKey", inPoly.Key);
					q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eSchPolygraph);
					q.AddInputParameter("@OwnerKey", prevKey);
					q.Exec();
				} catch {
				}
				try {
					// Change Fringe from old owner to new record
					SQL = "UPDATE testfringe SET FK_SchPolygraph=@NewOwnerKey WHERE FK_SchPolygraph=@OldOwnerKey";
					q.Reset(SQL);
					q.AddInputParameter("@NewOwnerKey", inPoly.Key);
					q.AddInputParameter("@OldOwnerKey", prevKey);
					q.Exec();
				} catch {
				}
			}
			q.Close();
			// The flags are cleared so a later save of the same object is treated as a plain
			// update.
			inPoly.New = false;
			inPoly.Changed = false;
			inPoly.Rescheduled = false;
			inPoly.RescheduledExaminer = false;
			// Exactly one event is raised: scheduled for a new exam, rescheduled for a replaced
			// row, or the internal reschedule event for an examiner-only change.
			if (bNew && !bResched) {
				HQ.ActionSys.Event evPolyScheduled = new HQ.ActionSys.Event(Tests.ETestEvents.ePolygraphScheduled, inPoly.Key);
				evPolyScheduled.Save(inConnMgr);
			}
			else if (bResched) {
				HQ.ActionSys.Event evPolyReScheduled = new HQ.ActionSys.Event(Tests.ETestEvents.ePolygraphReScheduled, inPoly.Key);
				evPolyReScheduled.Save(inConnMgr);
			} else if (bReschedEx) {
				HQ.ActionSys.Event evPolyReScheduledInt = new HQ.ActionSys.Event(Tests.ETestEvents.ePolygraphReScheduledInt, inPoly.Key);
				evPolyReScheduledInt.Save(inConnMgr);
			}
			Tests.Log(inConnMgr, Tests.ESchLogging.eScheduled, inPoly.Key);
			SaveStoredDate(inConnMgr, inPoly);
		}

		/// <summary>
		/// Joins contacts as "Last, First (Title)" separated by ", ". Example: {First F, Last L,
		/// Title HR} and {no names, Title Ops} give "L, F (HR), Ops". A null or empty list gives
		/// "".
		/// </summary>
		public static string BuildContactList(List<TestContacts.SContact> contacts)
		{
			if (contacts == null)
				return "";
			StringBuilder sb = null;
			foreach (var item in contacts) {
				string fn = item.FirstName;
				string ln = item.LastName;
				string ti = item.Title;
				string name = "";
				if (fn != null && ln != null)
					name = String.Format("{0}, {1}", ln, fn);
				else if (fn != null)
					name = fn;
				else
					name = ln;
				if (name == null)
					name = ti;
				else if (ti != null && ti.Length > 0)
					name = String.Format("{0} ({1})", name, ti);
				if (sb == null)
					sb = new StringBuilder();
				else
					sb.Append(", ");
				sb.Append(name);
			}
			if (sb != null)
				return sb.ToString();
			return "";
		}
		
		/// <summary>
		/// Copies the dialog state into mPoly. The manual time wins over a slot and is logged as a
		/// forced time, and with neither the time is zero. Changes to location or options mark the
		/// poly as Changed.
		/// </summary>
		protected void DoRecord()
		{
			mPoly.EmployeeKey = mEmployeeKey;
			mPoly.PTSC = mPTSC;
			mPoly.OverrideExternalTestID = mOverrideExternalTestId;
			TimeSpan time = TimeSpan.Zero;
			if (dt_Time.Checked) {
				time = dt_Time.Value.TimeOfDay;
				// Called before mPoly.Time is replaced, so the note can still show the prior time.
				ReportForcedTimeChange(time);
			} else if (cb_Slot.SelectedItem != null)
				time = ((PolySlot)cb_Slot.SelectedItem).StartTime;

			mPoly.Time = time;
			mPoly.Date = dt_Date.SelectionStart;
			mPoly.FirstName = t_FirstName.Text;
			mPoly.LastName = t_LastName.Text;
			mPoly.PhoneNum = t_Phone.Text;
			mPoly.CountryCode = cb_Country.SelectedItem as HQ.Data_Access.CountryCode;
			mPoly.EmailAddr = t_Email.Text;
			mPoly.Comments = t_Comments.Text;
			mPoly.Language = SelectedLanguage;
			var item = (TestTypeListItem)cb_TestType.SelectedItem;
			mPoly.TestTypeName = item.mTestTypeName;
			mPoly.TestTypeKey = item.Key;
			mPoly.PolyAuthKey = item.Data;
			mPoly.TestType = item.mTestType;
			var client = SelectedClient;
			mPoly.ClientKey = client.Key;
			mPoly.ClientName = client.Data.Name;
			mPoly.TestContacts = mTestContacts;
			var locItem = (PKListItem)cb_Location.SelectedItem;
			var locKey = locItem.Key;
			if (mPoly.LocationKey != locKey) {
				mPoly.LocationKey = locKey;
				mPoly.LocationName = mPoly.LocationKey == null ? "" : cb_Location.Text;
				mPoly.Changed = true;
			}
			mPoly.PaymentBy = (Contract.EPaymentBy)cb_Payment.SelectedIndex;
			var opts = PolyScheduler.EOptions.eNone;
			if (c_Illiterate.Checked)
				opts |= PolyScheduler.EOptions.eIlliterate;
			if (c_NoQuestions.Checked)
				opts |= PolyScheduler.EOptions.eNoComputer;
			if (c_RestrictPriorExaminer.Checked)
				opts |= PolyScheduler.EOptions.eRestrictPriorExaminer;
			if (c_WaiveCopay.Checked)
				opts |= PolyScheduler.EOptions.eWaiveCopay;
			if (mPoly.SchOptions != opts) {
				mPoly.SchOptions = opts;
				mPoly.Changed = true;
			}
			if (cb_Examiner.SelectedItem == null) {
				mPoly.ExaminerKey = null;
				mPoly.ExaminerName = "";
			} else {
				mPoly.ExaminerKey = ((PKListItem)cb_Examiner.SelectedItem).Key;
				mPoly.ExaminerName = ((PKListItem)cb_Examiner.SelectedItem).Text;
			}
			decimal? feeOverride = null;
			// Removes the default culture's currency symbol and spaces before parsing: "$1 250.00"
			// becomes "1250.00", which parses to 1250. When the box is unchecked or parsing fails,
			// no override is passed.
			var feeText = t_FeeOverride.Text.Replace(CLang.Default.Culture.NumberFormat.CurrencySymbol, "").Replace(" ", "");
			decimal fee;
			if (c_FeeOverride.Checked && Decimal.TryParse(feeText, out fee))
				feeOverride = fee;
			mPoly.ComputeFee(feeOverride);
			mPoly.UpdateItems(null, mConnMgr);
		}

		/// <summary>
		/// Adds a note whenever a manual time is used, except on a saved, not-rescheduled exam
		/// whose time did not change. The note lists the examinee, the date, the new (or
		/// prior-to-new) time as hhmm, for example "0905", and the slots that were available.
		/// </summary>
		private void ReportForcedTimeChange(TimeSpan newTime)
		{
			if (mPoly.Key != null && mPoly.Time == newTime && !mPoly.Rescheduled)
				return;
			DateTime date = dt_Date.SelectionStart;
			try
			{
				var note = $"{HQ.Polygraphs.PolygraphsLocalization.s_SchTimeforced}\r\n{HQ.Polygraphs.PolygraphsLocalization.s_SchExaminee}: {t_LastName.Text}, {t_FirstName.Text}\r\n" +
					$"{HQ.Polygraphs.PolygraphsLocalization.s_SchDate}: {date.ToShortDateString()}\r\n";

				if (mPoly.Key == null || mPoly.Rescheduled)
					note += $"{HQ.Polygraphs.PolygraphsLocalization.s_SchNewEntry} {newTime:hhmm}";
				else
					note += $"{HQ.Polygraphs.PolygraphsLocalization.s_SchPriorEntry} {mPoly.Time:hhmm} to {newTime:hhmm}";

				note += "\r\n\r\n" + HQ.Polygraphs.PolygraphsLocalization.s_SchAvailableTimes + ":\r\n";
				if (cb_Slot.Items.Count == 0)
					note += HQ.Polygraphs.PolygraphsLocalization.s_SchNone;
				else
					foreach (PolySlot item in cb_Slot.Items)
						note += $"\t{item}\r\n";
				HQ.Sales.Notes.CreateNote(mConnMgr, note, HQ.Sales.Notes.EPriority.eNormal, HQ.Sales.Notes.EFlags.eNone, null,
					PrimaryKey.EOwner.eSchPolygraph, mPoly.Key);
			} catch {
			}
		}

		/// <summary>
		/// For a new exam without a user-chosen language, selects the client's report language,
		/// whose enum value doubles as the combo index. It then reloads test types, waits for the
		/// examiners, and loads locations so the star marking uses the new examiner list.
		/// </summary>
		private async void cb_Client_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			var client = SelectedClient;
			if (client == null)
				return;
			int clientPrefIndex = (int)client.Data.Lang.Lang;
			if (!mUserSetLang) {
				if (mPoly?.Key == null) {
					if (cb_Language.SelectedIndex != clientPrefIndex)
						cb_Language.SelectedIndex = clientPrefIndex;
				}
			}
			LoadTestTypes();
			await LoadExaminers();
			LoadLocations();
		}

		/// <summary>
		/// Caches for LoadTestTypes (client) and ComputeTimeSlots (date, test type, poly auth,
		/// location, examiner).
		/// </summary>
		private PrimaryKey 				mLastClientKey;
		private DateTime 				mLastTSDate;
		private PrimaryKey 				mLastTSTestTypeKey;
		private PrimaryKey 				mLastTSPolyAuthKey;
		private PrimaryKey 				mLastTSLocKey;
		private PrimaryKey 				mLastExaminerKey;

		/// <summary>
		/// Rebuilds the payer choices: index 0 is the client, index 1 the examinee, with the
		/// self-pay fee when known, such as "Examinee ($150.00)". Must-prepay locks the examinee,
		/// can-prepay leaves no selection so Save asks for one, and any other contract locks the
		/// client.
		/// </summary>
		private async void cb_TestType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			var item = (TestTypeListItem)cb_TestType.SelectedItem;
			if (item == null)
				return;
			cb_Payment.Items.Clear();
			cb_Payment.Items.Add(HQ.Polygraphs.PolygraphsLocalization.s_SchClient);
			cb_Payment.Items.Add(item.mFee_SelfPay == null ? HQ.Polygraphs.PolygraphsLocalization.s_SchExaminee : $"{HQ.Polygraphs.PolygraphsLocalization.s_SchExaminee} ({item.mFee_SelfPay:C2})");
			if ((item.mContractOptions & Contract.EContractOptions.eMustPrepay) != 0) {
				cb_Payment.SelectedIndex = 1;
				cb_Payment.Enabled = false;
			} else if ((item.mContractOptions & Contract.EContractOptions.eCanPrepay) != 0) {
				cb_Payment.SelectedIndex = -1;
				cb_Payment.Enabled = true;
			} else {
				cb_Payment.SelectedIndex = 0;
				cb_Payment.Enabled = false;
			}
			c_Illiterate.Checked = (item.DefSchOptions & PolyScheduler.EOptions.eIlliterate) != 0;
			c_NoQuestions.Checked = (item.DefSchOptions & PolyScheduler.EOptions.eNoComputer) != 0;
			c_WaiveCopay.Checked = (item.DefSchOptions & PolyScheduler.EOptions.eWaiveCopay) != 0;
			// The external test override button is enabled only for the eVerifEye test type.
			b_OverrideVE.Enabled = item.mTestType == Tests.ETestTypes.eVerifEye;
			if (!mUserSetLang)
				cb_Language.SelectedIndex = (int)item.BaseLang.Lang;
			LoadLocations();
			LoadFringe();
			await ComputeTimeSlots();
		}

		/// <summary>
		/// Opens the person editor, either new with the typed names and the contract's report
		/// license type, or for the known employee. It then takes back the names, first phone,
		/// first email and test code.
		/// </summary>
		private async void b_EditPerson_Click(object sender, System.EventArgs e)
		{
			PrimaryKey licenseTyoe = null;
			if (cb_TestType.SelectedItem is TestTypeListItem sel)
				licenseTyoe = Query.QuickQuery(mConnMgr, sel.ContractKey, "contracts", "ReportLicenseType", (PrimaryKey)null);
			var frm = mEmployeeKey == null 
				? new EditPerson(mConnMgr, t_FirstName.Text, t_LastName.Text, licenseTyoe)
				: new EditPerson(mConnMgr, mEmployeeKey);
			if (frm.ShowDialog(this) == DialogResult.Cancel)
				return;
			mEmployeeKey = frm.EmployeeKey;
			t_FirstName.Text = frm.FirstName;
			t_LastName.Text = frm.LastName;
			t_Phone.Text = frm.PhoneNumber(0);
			t_Email.Text = frm.EmailAddr(0);

			if (frm.PTSC == null) {
				mPTSC = null;
				l_PTSC.Text = "";
			} else {
				mPTSC = frm.PTSC.Code;
				l_PTSC.Text = HQ.Polygraphs.PolygraphsLocalization.s_PTSC + ": " + frm.PTSC.Code;
			}
			if (mPoly != null)
				mPoly.PTSC = mPTSC;
			// Run after the employee key may have changed, because that key is passed to the
			// scheduler.
			await ComputeTimeSlots();
		}

		/// <summary>
		/// The getter returns null when nothing is selected; the setter selects the first item with
		/// an equal Lang and leaves the selection unchanged when none matches.
		/// </summary>
		CLang SelectedLanguage {
			get {
				var sel = cb_Language.SelectedItem as LangItem;
				return sel?.Lang;
			}
			set{
				foreach (LangItem item in cb_Language.Items) {
					if (item.Lang == value) {
						cb_Language.SelectedItem = item;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns early while loading, or when date, test type, poly auth, language index,
		/// options, location and examiner all match the last run. Otherwise it fetches the slots,
		/// refreshes the examiners with the same scheduler, and lists only the slots of the
		/// selected examiner (all of them when none is selected).
		/// </summary>
		private async Task	ComputeTimeSlots()
		{
			if (mLoading)
				return;
			TestTypeListItem testType = (TestTypeListItem)cb_TestType.SelectedItem;
			if (testType == null) {
				cb_Slot.Items.Clear();
				cb_Slot.Enabled = false;
				return;
			}
            // The waive-copay box is not part of these options, so changing it does not refresh
            // the slots.
            var opts = PolyScheduler.EOptions.eNone;
			if (c_Illiterate.Checked)
                opts |= PolyScheduler.EOptions.eIlliterate;
			if (c_NoQuestions.Checked)
                opts |= PolyScheduler.EOptions.eNoComputer;
			if (c_RestrictPriorExaminer.Checked)
    			opts |= PolyScheduler.EOptions.eRestrictPriorExaminer;

			var selLoc = (PKListItem)cb_Location.SelectedItem;
			var selExaminer = (PKListItem)cb_Examiner.SelectedItem;
			if (mLastTSDate == dt_Date.SelectionStart && mLastTSTestTypeKey == testType.Key && mLastTSPolyAuthKey == testType.PolyAuthKey && mLastTSLang == cb_Language.SelectedIndex
				&& mLastTSSchOptions == opts
				&& mLastTSLocKey == selLoc?.Key
				&& mLastExaminerKey == selExaminer?.Key)
				return;
			mLastTSDate = dt_Date.SelectionStart;
			mLastTSTestTypeKey = testType.Key;
			mLastTSPolyAuthKey = testType.PolyAuthKey;
			mLastTSLang = cb_Language.SelectedIndex;
			mLastTSSchOptions = opts;
			mLastTSLocKey = selLoc?.Key;
			mLastExaminerKey = selExaminer?.Key;

            var sch = new PolyScheduler(mConnMgr);

            List<PolySlot> slots = await sch.AvailableSlots(dt_Date.SelectionStart, testType.Key, testType.PolyAuthKey, false, SelectedLanguage, opts, selLoc?.Key, mEmployeeKey, mPoly?.TestSeriesKey);
            await LoadExaminers(sch, opts);
			selExaminer = (PKListItem)cb_Examiner.SelectedItem;
			var prevSlot = (PolySlot)cb_Slot.SelectedItem;
			cb_Slot.Items.Clear();
			foreach (PolySlot slot in slots) {
				if (selExaminer == null || selExaminer.Key == slot.Examiner.ExaminerKey) {
					cb_Slot.Items.Add(slot);
					// A slot with the same start time as the previous choice is selected again.
					if (prevSlot != null && prevSlot.StartTime == slot.StartTime)
						cb_Slot.SelectedItem = slot;
				}
			}
			cb_Slot.Enabled = cb_Slot.Items.Count > 0;
		}

		/// <summary>
		/// Slots are computed first, so the examiner list is current when LoadLocations stars the
		/// sites.
		/// </summary>
		private async void dt_Date_DateChanged(object sender, DateRangeEventArgs e)
		{
			await ComputeTimeSlots();
			LoadLocations();
		}

		/// <summary>
		/// The flag makes the LoadExaminers call inside ComputeTimeSlots return, so the list the
		/// user just picked from is not rebuilt.
		/// </summary>
		private async void cb_Examiner_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			mLoadingExaminers = true;
			await ComputeTimeSlots();
			mLoadingExaminers = false;
		}

		/// <summary>
		/// Clearing the examiner runs the examiner handler, and the slot list then shows every
		/// examiner's slots again.
		/// </summary>
		private void b_ClearExaminer_Click(object sender, System.EventArgs e)
		{
			cb_Examiner.SelectedIndex = -1;
		}

		/// <summary>
		/// Ignores a reselection of the location already handled. Otherwise it applies the site's
		/// default waive-copay flag and recomputes the slots.
		/// </summary>
		private async void cb_Location_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			var item = (PKListItem<PolyScheduler.EOptions>)cb_Location.SelectedItem;
			var locKey = item.Key;
			if (mLocationSet && mLocationKey == locKey)
				return;
			mLocationKey = locKey;
			mLocationSet = true;
			c_WaiveCopay.Checked = (item.Data & PolyScheduler.EOptions.eWaiveCopay) != 0;
			await ComputeTimeSlots();
		}


		private async void cb_Language_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			await ComputeTimeSlots();
		}

		/// <summary>
		/// A slot and a manual time exclude each other: picking a slot unchecks the time, and
		/// editing a checked time clears the slot.
		/// </summary>
		private void cb_Slot_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (dt_Time.Checked && cb_Slot.SelectedIndex >= 0)
				dt_Time.Checked = false;
		}

		private void dt_Time_ValueChanged(object sender, System.EventArgs e)
		{
			if (dt_Time.Checked && cb_Slot.SelectedIndex >= 0)
				cb_Slot.SelectedIndex = -1;
		}

		/// <summary>
		/// Replaces the exam's contact list when the dialog returns one; null means it was
		/// cancelled.
		/// </summary>
		private void b_Contacts_Click(object sender, System.EventArgs e)
		{
			List<TestContacts.SContact> newList = GetTestContacts(mTestContacts, null);
			if (newList == null)
				return;
			mTestContacts = newList;
			l_Contacts.Text = ScheduleOnePolygraph.BuildContactList(mTestContacts);
			AssociateFringeWithContacts();
		}

		/// <summary>
		/// Requires a client and a test type. Contacts belong to the test series when there is one,
		/// then to the saved exam, and otherwise to the poly auth. Returns null when the dialog is
		/// cancelled.
		/// </summary>
		private List<TestContacts.SContact> GetTestContacts(List<TestContacts.SContact> inContacts, string inMessage)
		{
			if (cb_Client.SelectedItem == null) {
				MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_SchClientForContacts);
				return null;
			}
			if (cb_TestType.SelectedItem == null) {
				MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_SchTestTypeForContacts);
				return null;
			}
			PrimaryKey.EOwner contactOwner = PrimaryKey.EOwner.ePolyAuth;
			PrimaryKey contactOwnerKey = ((TestTypeListItem)cb_TestType.SelectedItem).PolyAuthKey;
			PrimaryKey locKey = null;
			if (cb_Location.SelectedItem != null)
				locKey = ((PKListItem)cb_Location.SelectedItem).Key;
			if (mPoly != null) {
				if (mPoly.TestSeriesKey != null) {
					contactOwner = PrimaryKey.EOwner.eTestSeries;
					contactOwnerKey = mPoly.TestSeriesKey;
				} else if (mPoly.Key != null) {
					contactOwner = PrimaryKey.EOwner.eSchPolygraph;
					contactOwnerKey = mPoly.Key;
				}
			}
			TestContacts dlg = new TestContacts(mConnMgr, contactOwner, contactOwnerKey, locKey, inMessage);
			if (inContacts != null)
				dlg.UseContacts(inContacts);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return null;
			return dlg.SelectedContacts;
		}

		/// <summary>
		/// The illiterate and no-questions options disable each other, so at most one can be
		/// checked at a time.
		/// </summary>
		private async void c_Illiterate_CheckedChanged(object sender, EventArgs e)
		{
			c_NoQuestions.Enabled = !c_Illiterate.Checked;
			await ComputeTimeSlots();
		}

		private async void c_NoQuestions_CheckedChanged(object sender, System.EventArgs e)
		{
			c_Illiterate.Enabled = !c_NoQuestions.Checked;
			await ComputeTimeSlots();
		}

		private void label6_DoubleClick(object sender, EventArgs e)
		{
			cb_Examiner.SelectedItem = null;
		}

		/// <summary>
		/// The EAC box stays hidden until this label is clicked.
		/// </summary>
		private void label1_Click(object sender, EventArgs e)
		{
			t_EAC.Visible = true;
			t_EAC.Focus();
		}

		/// <summary>
		/// Searches once at least 3 characters are typed. Only a single matching poly auth is used;
		/// it selects the client, which loads the test types, and then the test type with the same
		/// key.
		/// </summary>
		private void t_EAC_TextChanged(object sender, System.EventArgs e)
		{
			if (t_EAC.Text.Length < 3)
				return;
			string eac = t_EAC.Text;
			string SQL = "SELECT contracts.FK_Clients, poly_auths.FK_TestTypes FROM poly_auths INNER JOIN contracts ON contracts.PK_Index=poly_auths.FK_Contracts WHERE EAC=@EAC";
			var q = new Query(mConnMgr, SQL, "poly__auths", false);
			q.AddInputParameter("@EAC", eac);
			DataTable dt = q.Run();
			q.Close();
			if (dt.Rows.Count != 1)
				return;
			DataRow r = dt.Rows[0];
			PrimaryKey clientKey = new PrimaryKey(r, "FK_Clients");
			PrimaryKey testTypeKey = new PrimaryKey(r, "FK_TestTypes");
			SelectedClientKey = clientKey;
			if (cb_Client.SelectedIndex < 0)
				return;
			foreach (TestTypeListItem item in cb_TestType.Items) {
				if (item.Key == testTypeKey) {
					cb_TestType.SelectedItem = item;
					break;
				}
			}
		}

		private async void c_RestrictPriorExaminer_CheckedChanged(object sender, EventArgs e)
		{
			await ComputeTimeSlots();
		}

		/// <summary>
		/// Waiving the copay applies only when the client pays, and a fee override only when the
		/// examinee pays.
		/// </summary>
		private void cb_Payment_SelectedIndexChanged(object sender, EventArgs e)
		{
			var payment = (Contract.EPaymentBy)cb_Payment.SelectedIndex;
			c_WaiveCopay.Enabled = payment == Contract.EPaymentBy.eClient;
			c_FeeOverride.Enabled = payment == Contract.EPaymentBy.eExaminee;
			t_FeeOverride.Enabled = c_FeeOverride.Enabled && c_FeeOverride.Checked;
		}

		private void c_FeeOverride_CheckedChanged(object sender, EventArgs e)
		{
			t_FeeOverride.Enabled = c_FeeOverride.Checked;
		}

		/// <summary>
		/// Searches day by day from the day after the selected date until a day has slots, then
		/// selects it, which runs the date handler. Example: from the 10th with the first slots on
		/// the 13th, it checks the 11th, 12th and 13th. After every 14 empty days it asks whether
		/// to keep looking.
		/// </summary>
		private async void b_FindNext_Click(object sender, EventArgs e)
		{
			var lvi = (TestTypeListItem)cb_TestType.SelectedItem;
			if (lvi == null) {
				MessageBox.Show(this, "Please select a test type", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			var lockey = ((PKListItem)(cb_Location.SelectedItem))?.Key;
			var tskey = mPoly?.TestSeriesKey;
            var opts = PolyScheduler.EOptions.eNone;
            if (c_Illiterate.Checked == true) {
                opts |= PolyScheduler.EOptions.eIlliterate;
            }
            if (c_NoQuestions.Checked == true) {
                opts |= PolyScheduler.EOptions.eNoComputer;
            }
			if (c_RestrictPriorExaminer.Checked == true) {
    			opts |= PolyScheduler.EOptions.eRestrictPriorExaminer;
            }
			var lang = SelectedLanguage;
			FloatingMessageBox progess = new FloatingMessageBox("Finding Next Available Date", "Please wait while checking for upcoming available options...");
			progess.StartProgressBar(1, 14);
			progess.Show();
			DateTime cur = dt_Date.SelectionStart.Date.AddDays(1.0);
			int count = 1;
			while (true) {
				var sch = new PolyScheduler(mConnMgr);
				var slots = await sch.AvailableSlots(cur, lvi.Key, lvi.PolyAuthKey, false, lang, opts, lockey, mEmployeeKey, tskey);
				if (slots != null && slots.Count > 0) {
				    dt_Date.SelectionStart = cur;
				    break;
				}
				if (count++ == 14) {
				    progess.Hide();
				    if (MessageBox.Show(this, "No available slots found in the next 14 days. Keep looking?", "No Slots Found", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
				        break;
				    progess.UpdateProgressBar( 0);
				    count = 1;
				    progess.Show();
				}
				cur = cur.AddDays(1.0);
				progess.IncProgressBar();
			}
			progess.Close();
		}

		/// <summary>
		/// Used by the location handler to skip a location it has already handled.
		/// </summary>
		private bool mLocationSet;
		private PrimaryKey mLocationKey;

		/// <summary>
		/// Does nothing while the client combo is disabled. A chosen client that is not in the
		/// filtered list leaves the selection unchanged.
		/// </summary>
		private void b_ClientLookup_Click(object sender, EventArgs e)
		{
			if (cb_Client.Enabled == false)
				return;
			var frm = new HQ.Polygraphs.LookupClient(mConnMgr);
			if (frm.ShowDialog(this) == DialogResult.Cancel)
				return;
			PrimaryKey key = frm.SelectedClient;
			if (key == null)
				return;
			foreach (PKListItem item in cb_Client.Items) {
				if (item.Key == key) {
					cb_Client.SelectedItem = item;
					return;
				}
			}
		}

		/// <summary>
		/// Lets the user pick an external test ID override; the button turns red while one is set.
		/// </summary>
		private async void b_OverrideVE_Click(object sender, EventArgs e)
		{
			var polyAuthInfo = cb_TestType.SelectedItem as TestTypeListItem;
			if (polyAuthInfo == null)
				return;
			var frm = new HQ.Polygraphs.SelectVETestID(mConnMgr, mPoly?.TestSeriesKey,
				mPoly?.Key, polyAuthInfo.Key, mOverrideExternalTestId);
			if (await frm.ShowIfValid(this, false) == false)
				return;
			mOverrideExternalTestId = frm.OverrideTemplateId;
			b_OverrideVE.ForeColor = mOverrideExternalTestId == null ? Color.Black : Color.Red;
		}

		#region Windows Form Designer generated code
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.ScheduleOnePolygraph));
            this.label1 = new System.Windows.Forms.Label();
            this.dt_Date = new System.Windows.Forms.MonthCalendar();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.cb_TestType = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.t_LastName = new System.Windows.Forms.TextBox();
            this.t_FirstName = new System.Windows.Forms.TextBox();
            this.t_Phone = new System.Windows.Forms.TextBox();
            this.dt_Time = new System.Windows.Forms.DateTimePicker();
            this.cb_Examiner = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cb_Client = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.cb_Payment = new System.Windows.Forms.ComboBox();
            this.b_EditPerson = new System.Windows.Forms.Button();
            this.l_PTSC = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.cb_Language = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cb_Location = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cb_Slot = new System.Windows.Forms.ComboBox();
            this.b_Contacts = new System.Windows.Forms.Button();
            this.c_Illiterate = new System.Windows.Forms.CheckBox();
            this.c_NoQuestions = new System.Windows.Forms.CheckBox();
            this.t_EAC = new System.Windows.Forms.TextBox();
            this.l_Contacts = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.b_ClearExaminer = new System.Windows.Forms.Button();
            this.c_RestrictPriorExaminer = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.p_Fringe = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.dt_ApprovalExp = new System.Windows.Forms.DateTimePicker();
            this.c_WaiveCopay = new System.Windows.Forms.CheckBox();
            this.c_FeeOverride = new System.Windows.Forms.CheckBox();
            this.t_FeeOverride = new System.Windows.Forms.TextBox();
            this.t_Email = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.l_Prefix = new System.Windows.Forms.Label();
            this.cb_Country = new System.Windows.Forms.ComboBox();
            this.b_FindNext = new System.Windows.Forms.Button();
            this.b_ClientLookup = new System.Windows.Forms.Button();
            this.b_OverrideVE = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // dt_Date
            // 
            resources.ApplyResources(this.dt_Date, "dt_Date");
            this.dt_Date.Name = "dt_Date";
            this.dt_Date.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dt_Date_DateChanged);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // cb_TestType
            // 
            resources.ApplyResources(this.cb_TestType, "cb_TestType");
            this.cb_TestType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_TestType.FormattingEnabled = true;
            this.cb_TestType.Name = "cb_TestType";
            this.cb_TestType.SelectedIndexChanged += new System.EventHandler(this.cb_TestType_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // t_LastName
            // 
            resources.ApplyResources(this.t_LastName, "t_LastName");
            this.t_LastName.Name = "t_LastName";
            // 
            // t_FirstName
            // 
            resources.ApplyResources(this.t_FirstName, "t_FirstName");
            this.t_FirstName.Name = "t_FirstName";
            // 
            // t_Phone
            // 
            resources.ApplyResources(this.t_Phone, "t_Phone");
            this.t_Phone.Name = "t_Phone";
            // 
            // dt_Time
            // 
            this.dt_Time.AllowDrop = true;
            this.dt_Time.Checked = false;
            resources.ApplyResources(this.dt_Time, "dt_Time");
            this.dt_Time.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_Time.Name = "dt_Time";
            this.dt_Time.ShowCheckBox = true;
            this.dt_Time.ValueChanged += new System.EventHandler(this.dt_Time_ValueChanged);
            // 
            // cb_Examiner
            // 
            this.cb_Examiner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_Examiner, "cb_Examiner");
            this.cb_Examiner.FormattingEnabled = true;
            this.cb_Examiner.Name = "cb_Examiner";
            this.cb_Examiner.SelectedIndexChanged += new System.EventHandler(this.cb_Examiner_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.label6.DoubleClick += new System.EventHandler(this.label6_DoubleClick);
            // 
            // cb_Client
            // 
            resources.ApplyResources(this.cb_Client, "cb_Client");
            this.cb_Client.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Client.FormattingEnabled = true;
            this.cb_Client.Name = "cb_Client";
            this.cb_Client.SelectedIndexChanged += new System.EventHandler(this.cb_Client_SelectedIndexChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // cb_Payment
            // 
            this.cb_Payment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Payment.FormattingEnabled = true;
            this.cb_Payment.Items.AddRange(new object[] {
            resources.GetString("cb_Payment.Items"),
            resources.GetString("cb_Payment.Items1")});
            resources.ApplyResources(this.cb_Payment, "cb_Payment");
            this.cb_Payment.Name = "cb_Payment";
            this.cb_Payment.SelectedIndexChanged += new System.EventHandler(this.cb_Payment_SelectedIndexChanged);
            // 
            // b_EditPerson
            // 
            resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
            this.b_EditPerson.Name = "b_EditPerson";
            this.b_EditPerson.UseVisualStyleBackColor = true;
            this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
            // 
            // l_PTSC
            // 
            resources.ApplyResources(this.l_PTSC, "l_PTSC");
            this.l_PTSC.Name = "l_PTSC";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // cb_Language
            // 
            this.cb_Language.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Language.FormattingEnabled = true;
            this.cb_Language.Items.AddRange(new object[] {
            resources.GetString("cb_Language.Items"),
            resources.GetString("cb_Language.Items1")});
            resources.ApplyResources(this.cb_Language, "cb_Language");
            this.cb_Language.Name = "cb_Language";
            this.cb_Language.SelectedIndexChanged += new System.EventHandler(this.cb_Language_SelectedIndexChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // cb_Location
            // 
            resources.ApplyResources(this.cb_Location, "cb_Location");
            this.cb_Location.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Location.FormattingEnabled = true;
            this.cb_Location.Items.AddRange(new object[] {
            resources.GetString("cb_Location.Items")});
            this.cb_Location.Name = "cb_Location";
            this.cb_Location.SelectedIndexChanged += new System.EventHandler(this.cb_Location_SelectedIndexChanged);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // cb_Slot
            // 
            resources.ApplyResources(this.cb_Slot, "cb_Slot");
            this.cb_Slot.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Slot.FormattingEnabled = true;
            this.cb_Slot.Name = "cb_Slot";
            this.cb_Slot.SelectedIndexChanged += new System.EventHandler(this.cb_Slot_SelectedIndexChanged);
            // 
            // b_Contacts
            // 
            resources.ApplyResources(this.b_Contacts, "b_Contacts");
            this.b_Contacts.Name = "b_Contacts";
            this.b_Contacts.UseVisualStyleBackColor = true;
            this.b_Contacts.Click += new System.EventHandler(this.b_Contacts_Click);
            // 
            // c_Illiterate
            // 
            resources.ApplyResources(this.c_Illiterate, "c_Illiterate");
            this.c_Illiterate.Name = "c_Illiterate";
            this.c_Illiterate.UseVisualStyleBackColor = true;
            this.c_Illiterate.CheckedChanged += new System.EventHandler(this.c_Illiterate_CheckedChanged);
            // 
            // c_NoQuestions
            // 
            resources.ApplyResources(this.c_NoQuestions, "c_NoQuestions");
            this.c_NoQuestions.Name = "c_NoQuestions";
            this.c_NoQuestions.UseVisualStyleBackColor = true;
            this.c_NoQuestions.CheckedChanged += new System.EventHandler(this.c_NoQuestions_CheckedChanged);
            // 
            // t_EAC
            // 
            resources.ApplyResources(this.t_EAC, "t_EAC");
            this.t_EAC.Name = "t_EAC";
            this.t_EAC.TextChanged += new System.EventHandler(this.t_EAC_TextChanged);
            // 
            // l_Contacts
            // 
            resources.ApplyResources(this.l_Contacts, "l_Contacts");
            this.l_Contacts.Name = "l_Contacts";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.b_ClearExaminer);
            this.groupBox1.Controls.Add(this.c_RestrictPriorExaminer);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.cb_Examiner);
            this.groupBox1.Controls.Add(this.dt_Time);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // b_ClearExaminer
            // 
            resources.ApplyResources(this.b_ClearExaminer, "b_ClearExaminer");
            this.b_ClearExaminer.Name = "b_ClearExaminer";
            this.b_ClearExaminer.UseVisualStyleBackColor = true;
            this.b_ClearExaminer.Click += new System.EventHandler(this.b_ClearExaminer_Click);
            // 
            // c_RestrictPriorExaminer
            // 
            resources.ApplyResources(this.c_RestrictPriorExaminer, "c_RestrictPriorExaminer");
            this.c_RestrictPriorExaminer.Name = "c_RestrictPriorExaminer";
            this.c_RestrictPriorExaminer.UseVisualStyleBackColor = true;
            this.c_RestrictPriorExaminer.CheckedChanged += new System.EventHandler(this.c_RestrictPriorExaminer_CheckedChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // t_Comments
            // 
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
            // 
            // p_Fringe
            // 
            resources.ApplyResources(this.p_Fringe, "p_Fringe");
            this.p_Fringe.Name = "p_Fringe";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // dt_ApprovalExp
            // 
            this.dt_ApprovalExp.Checked = false;
            this.dt_ApprovalExp.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.dt_ApprovalExp, "dt_ApprovalExp");
            this.dt_ApprovalExp.Name = "dt_ApprovalExp";
            this.dt_ApprovalExp.ShowCheckBox = true;
            // 
            // c_WaiveCopay
            // 
            resources.ApplyResources(this.c_WaiveCopay, "c_WaiveCopay");
            this.c_WaiveCopay.Name = "c_WaiveCopay";
            this.c_WaiveCopay.UseVisualStyleBackColor = true;
            // 
            // c_FeeOverride
            // 
            resources.ApplyResources(this.c_FeeOverride, "c_FeeOverride");
            this.c_FeeOverride.Name = "c_FeeOverride";
            this.c_FeeOverride.UseVisualStyleBackColor = true;
            this.c_FeeOverride.CheckedChanged += new System.EventHandler(this.c_FeeOverride_CheckedChanged);
            // 
            // t_FeeOverride
            // 
            resources.ApplyResources(this.t_FeeOverride, "t_FeeOverride");
            this.t_FeeOverride.Name = "t_FeeOverride";
            // 
            // t_Email
            // 
            resources.ApplyResources(this.t_Email, "t_Email");
            this.t_Email.Name = "t_Email";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // l_Prefix
            // 
            resources.ApplyResources(this.l_Prefix, "l_Prefix");
            this.l_Prefix.Name = "l_Prefix";
            // 
            // cb_Country
            // 
            this.cb_Country.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Country.FormattingEnabled = true;
            resources.ApplyResources(this.cb_Country, "cb_Country");
            this.cb_Country.Name = "cb_Country";
            // 
            // b_FindNext
            // 
            resources.ApplyResources(this.b_FindNext, "b_FindNext");
            this.b_FindNext.Name = "b_FindNext";
            this.b_FindNext.UseVisualStyleBackColor = true;
            this.b_FindNext.Click += new System.EventHandler(this.b_FindNext_Click);
            // 
            // b_ClientLookup
            // 
            resources.ApplyResources(this.b_ClientLookup, "b_ClientLookup");
            this.b_ClientLookup.Name = "b_ClientLookup";
            this.b_ClientLookup.UseVisualStyleBackColor = true;
            this.b_ClientLookup.Click += new System.EventHandler(this.b_ClientLookup_Click);
            // 
            // b_OverrideVE
            // 
            resources.ApplyResources(this.b_OverrideVE, "b_OverrideVE");
            this.b_OverrideVE.Name = "b_OverrideVE";
            this.b_OverrideVE.UseVisualStyleBackColor = true;
            this.b_OverrideVE.Click += new System.EventHandler(this.b_OverrideVE_Click);
            // 
            // ScheduleOnePolygraph
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_OverrideVE);
            this.Controls.Add(this.b_ClientLookup);
            this.Controls.Add(this.b_FindNext);
            this.Controls.Add(this.l_Prefix);
            this.Controls.Add(this.cb_Country);
            this.Controls.Add(this.t_Email);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.t_FeeOverride);
            this.Controls.Add(this.c_FeeOverride);
            this.Controls.Add(this.c_WaiveCopay);
            this.Controls.Add(this.dt_ApprovalExp);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.p_Fringe);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.l_Contacts);
            this.Controls.Add(this.t_EAC);
            this.Controls.Add(this.c_NoQuestions);
            this.Controls.Add(this.c_Illiterate);
            this.Controls.Add(this.b_Contacts);
            this.Controls.Add(this.cb_Slot);
            this.Controls.Add(this.cb_Location);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.cb_Language);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.l_PTSC);
            this.Controls.Add(this.b_EditPerson);
            this.Controls.Add(this.cb_Payment);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.cb_Client);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.t_Phone);
            this.Controls.Add(this.t_FirstName);
            this.Controls.Add(this.t_LastName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cb_TestType);
            this.Controls.Add(this.dt_Date);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ScheduleOnePolygraph";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Links one fringe field's type and stored row key to its caption or button, its value box
		/// and the chosen contact. FringeKey stays null until SaveFringe inserts the row.
		/// </summary>
		private class SFringe
		{
			public PrimaryKey FringeKey { get; set; }
			public PrimaryKey FringeTypeKey { get; set; }
			public string FringeName { get; set; }
			public Tests.EFringeTypes FringeType { get; set; }
			public Control Label { get; set; }
			public TextBox Value { get; set; }
			public TestContacts.SContact Contact { get; set; }
			public bool Mandatory { get; set; }
		}
	}
}
