/*
 * Builds a Windows Forms dialog that creates or updates a row in the documents table. It previews
 * the file in an editable picture box and offers toolbar elements that stamp owner-related values
 * onto its pages. The constructors call InitializeComponent, then SetupPreview, which creates
 * pb_Preview and mFieldMgr. They then fill the user, division, doc-type and receivable lists, and
 * either read the stored row with LoadData or reset the form with PrepareForNew. SetupToolbar and
 * SetupFileWatcher come last. Files can come from the open dialog, drag and drop, the camera,
 * another stored document, a release form, or a watched scan folder, which is loaded on a worker
 * thread. DoActualSave can record a received item for an employee owner, then writes the document
 * row, history, events and the doc index before it closes the form.
 */
using HQ.ActionSys;
using HQ.App;
using HQ.Data_Access;
using HQ.DocumentSup;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Threading;
using System.Text;

using System.Windows.Forms;


namespace HQ
{
	/// <summary>
	/// One edit session for one document. When mDocKey is null the save inserts a new row;
	/// otherwise it updates that row. mBaseDocKey names the stored document whose contents were
	/// copied in as a starting point, and it is saved as BaseDocKey.
	/// </summary>
	public class EditDocument : Form
	{
		/// <summary>
		/// IDs given to each ToolElement and reported back through NotifyRemoveElement.
		/// eDocTextStart is a base that SetupToolbar adds to a 1-based counter, so the server value
		/// DocText1 gets ID 101. The negative IDs are shared by all contact and fringe tools,
		/// because those tools repeat once per row.
		/// </summary>
		protected enum EFieldIDs
		{
			eText = 0,
			eToday,
			eSignature,
			eUsername,
			eExaminerLic,
			eExamDate,
			eIssueDate,
			eExpiration,
			eExamineeFL = 10,
			eExamineeLF,
			eDOB = 15,
			eSSN,
			eClient = 20,
			eContract,
			eBadgeNum = 30,
			eAddress = 40,
			eStreet,
			eCity,
			eState,
			eZipcode,
			ePhoneNum = 45,

			eHighlight = 99,

			eDocTextStart = 100,

			eContact = -1,
			eFringe = -2,
		}

		/// <summary>
		/// Local-setting key that holds the folder the scan watcher observes; CheckInOptions
		/// receives the same key, so the options dialog and SetupFileWatcher read one setting.
		/// </summary>
		public static string kDocScanPathKey = "DocumentScanPath";

		/// <summary>
		/// Server-value key that names the default doc type for scans. Only the scan-type
		/// constructor sets it, and b_ScanOptions_Click passes it on to CheckInOptions.
		/// </summary>
		private string mDocTypeKey;
		private ConnMgr mConnMgr;
		private ReleaseFormPDF mReleaseForm;
		private PrimaryKey mDocKey;
		private PrimaryKey mBaseDocKey;
		private PrimaryKey.EOwner mOwner;
		private PrimaryKey mOwnerKey;
		private PrimaryKey.EOwner mOwner2;
		private PrimaryKey mOwner2Key;
		/// <summary>
		/// File time chosen by SetupFileInfo. DoActualSave writes it as FileDate when GetFileData
		/// reports that the data is not new.
		/// </summary>
		private DateTime mFileDate;
		/// <summary>
		/// Set once a stored document or a release form is in the preview. Save locally, Print and
		/// Analyze check it to decide whether mDocKey must be loaded first.
		/// </summary>
		private bool mLoaded;
		/// <summary>
		/// Path last handed to LoadFileIntoBrowser. LoadFile ignores a request for the same path,
		/// compared case-insensitively, so repeated watcher events for one file load it once.
		/// </summary>
		private string mIDFile;
		/// <summary>
		/// Gate checked first in LoadFile; SetupFileWatcher sets it to true.
		/// </summary>
		private bool mCanSetIDFile;
		/// <summary>
		/// True while DoLoadFile runs on the worker thread, so LoadFile rejects new files until
		/// that load finishes.
		/// </summary>
		private bool mSettingFile;
		/// <summary>
		/// Worker thread for a watcher or camera load. While it is non-null LoadFile returns early,
		/// and DoLoadFile clears it when it is done.
		/// </summary>
		private Thread mIDThread;
		/// <summary>
		/// Hands the path from LoadFile to DoLoadFile, because the thread start delegate takes no
		/// argument.
		/// </summary>
		private string mIDFileToBeLoaded;
		private EditablePictureBox pb_Preview;
		private ToolFieldControl mFieldMgr;
		internal DocMirror mMirror;
		private DocIndex mDocIndex;
		/// <summary>
		/// User who created the row (PK_User), or the current user for a new document. When
		/// Mandatory is checked, SetupMandatoryCheckbox lets only this user change it.
		/// </summary>
		private PrimaryKey mDocCreator;

		/// <summary>
		/// Opens the editor for a release form. The form's Preexisting flag decides whether the
		/// document is new or existing, and in both cases the release form is drawn into the
		/// preview.
		/// </summary>
		public EditDocument(
			ConnMgr inConnMgr,
			ReleaseFormPDF inReleaseForm,
			PrimaryKey.EOwner inOwner,
			PrimaryKey inOwnerKey,
			PrimaryKey.EOwner inOwner2,
			PrimaryKey inOwner2Key,
			bool inAllowScan = false)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;
			mOwner2 = inOwner2;
			mOwner2Key = inOwner2Key;
			mReleaseForm = inReleaseForm;

			PrimaryKey def = new PrimaryKey(26); // default to other/unknown document
			// A release form that is not preexisting leads to an insert on save.
			bool newDoc = !mReleaseForm.Preexisting;

			SetupPreview();
			LoadUsers();
			LoadDivisions();
			LoadDocTypes();
			LoadReceivables(true);

			// mDocKey stays null, so DoActualSave builds an INSERT. LoadReleaseForm then sets
			// mBaseDocKey to the release form's document, because that key differs from the null
			// mDocKey.
			if (newDoc) {
				mDocKey = null;
				PrepareForNew(def);
				LoadReleaseForm();
			}
			else {
				// LoadData replaces the owner fields passed to this constructor with the ones
				// stored in the row. Owner is always replaced; the other owner fields are replaced
				// only when the row's column is not null.
				mDocKey = mReleaseForm.DocKey;
				LoadData();
				b_Save.Text = DocumentLocalization.s_Update;
				LoadReleaseForm();
			}

			// LoadOwnerName changes the title only for employee owners.
			if (mOwnerKey != null) {
				LoadOwnerName();
			}

			SetupToolbar();
			SetupFileWatcher(inAllowScan);
		}

		// opens an existing document
		public EditDocument(
			ConnMgr inConnMgr,
			PrimaryKey inDocKey,
			bool inAllowScan = true)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mDocKey = inDocKey;

			SetupPreview();
			LoadUsers();
			LoadDivisions();
			LoadDocTypes();
			// LoadDocTypes and LoadReceivables run before LoadData reads the stored owner, so they
			// see mOwner's default value rather than the row's owner.
			LoadReceivables(false);

			LoadData();
			b_Save.Text = "Update";

			if (mOwnerKey != null) {
				LoadOwnerName();
			}

			SetupToolbar();
			SetupFileWatcher(inAllowScan);
		}

		// opens an existing document
		public EditDocument(
			ConnMgr inConnMgr,
			PrimaryKey inDocKey,
			PrimaryKey inOwner1,
			PrimaryKey inOwner2)
		{
			// Both owner keys are dereferenced here, so both must be non-null.
			InitializeComponent();
			mConnMgr = inConnMgr;
			mDocKey = inDocKey;
			mOwnerKey = inOwner1;
			mOwner = mOwnerKey.Owner;
			mOwner2Key = inOwner2;
			mOwner2 = mOwner2Key.Owner;

			SetupPreview();
			LoadUsers();
			LoadDivisions();
			LoadDocTypes();
			LoadReceivables(false);

			LoadData();
			// the assigned owners, not the unassigned row's that LoadData read
			mOwnerKey = inOwner1;
			mOwner = mOwnerKey.Owner;
			mOwner2Key = inOwner2;
			mOwner2 = mOwner2Key.Owner;
			// Save writes the row back with the owners given to this constructor.
			b_Save.Text = "Assign";

			if (mOwnerKey != null) {
				LoadOwnerName();
			}

			SetupToolbar();
			// Scan-folder watching is off for assignment.
			SetupFileWatcher(false);
		}

		/// <summary>
		/// inLoadAsNew selects the mode. When it is null, mDocKey opens as stored, or a new
		/// document starts when the key is null. When it is true, inDocKey's file is copied into a
		/// new document. When it is false, the document is edited and its file is loaded at once.
		/// inSetDefReceivable preselects the "not receivable" entry.
		/// </summary>
		public EditDocument(
			ConnMgr inConnMgr,
			PrimaryKey inDocKey,
			PrimaryKey inDefType,
			PrimaryKey.EOwner inOwner,
			PrimaryKey inOwnerKey,
			bool inSetDefReceivable,
			bool? inLoadAsNew = null,
			bool inAllowScan = true)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mDocKey = inDocKey;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;

			SetupPreview();
			LoadUsers();
			LoadDivisions();
			LoadDocTypes();
			LoadReceivables(inSetDefReceivable);

			// Both the flag and a key are needed for the copy or immediate-load paths; otherwise
			// the key alone decides between editing and creating.
			if (inLoadAsNew != null && inDocKey != null) {
				if (inLoadAsNew.Value) {
					// Trace for true: mDocKey becomes null, so LoadDocument sees inDocKey differ
					// from mDocKey, sets mBaseDocKey to inDocKey and picks the user's quick-list
					// receivable.
					mDocKey = null;
					PrepareForNew(inDefType);
					LoadDocument(inDocKey);
				}
				else {
					// Trace for false: mDocKey equals inDocKey, so LoadDocument returns before it
					// changes mBaseDocKey or the receivable read by LoadData.
					LoadData();
					b_Save.Text = DocumentLocalization.s_Update;
					LoadDocument(inDocKey);
				}
			}
			else if (mDocKey != null) {
				LoadData();
				b_Save.Text = DocumentLocalization.s_Update;
			}
			else {
				PrepareForNew(inDefType);
			}

			if (mOwnerKey != null) {
				LoadOwnerName();
			}

			SetupToolbar();
			SetupFileWatcher(inAllowScan);
		}

		/// <summary>
		/// Starts a new document for a scan. This path calls SetupToolbar before the list loaders;
		/// the owner fields are already set, so the fringe tools still match the owner.
		/// </summary>
		public EditDocument(
			ConnMgr inConnMgr,
			string inDocScanTypeKey,
			string inDefDescr,
			PrimaryKey.EOwner inOwner,
			PrimaryKey inOwnerKey)
		{
			InitializeComponent();
			t_Descr.Text = inDefDescr;
			mConnMgr = inConnMgr;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;

			SetupPreview();
			SetupToolbar();

			LoadUsers();
			LoadDivisions();
			LoadDocTypes();
			LoadReceivables(true);

			mDocTypeKey = inDocScanTypeKey;
			// The server value holds the doc-type key for this scan type. A missing value gives a
			// null default, and PrepareForNew then leaves the doc-type combo at its bound default.
			string servVal = mConnMgr.GetServerValue(mDocTypeKey);
			PrepareForNew(servVal == null ? null : new PrimaryKey(servVal));

			if (mOwnerKey != null) {
				LoadOwnerName();
			}

			// Watching is requested, but it starts only if a scan path is stored.
			SetupFileWatcher(true);
		}

		/// <summary>
		/// Resets both LoadFile gates and points the watcher at the stored scan folder. SetScanUI
		/// then enables events only when the watcher has a non-empty Path.
		/// </summary>
		protected void SetupFileWatcher(bool inAllowScan)
		{
			mCanSetIDFile = true;
			mSettingFile = false;
			string path = mConnMgr.ReadLocalSetting(kDocScanPathKey);
			// The single & evaluates both operands; the result matches && here because neither
			// operand has side effects.
			if (path != null & inAllowScan) {
				try {
					// Setting Path to a folder that does not exist throws. The exception is
					// ignored, so the watcher keeps its earlier Path and SetScanUI decides from
					// that.
					fs_IDWatcher.Path = path;
				}
				catch {
				}
			}

			SetScanUI();
		}

		/// <summary>
		/// After a first save this holds the key that the insert returned.
		/// </summary>
		public PrimaryKey DocKey => mDocKey;
		public string DocName => t_Filename.Text;

		/// <summary>
		/// Records a second owner, then recomputes whether Mandatory can be changed. Fringe tools
		/// are added for the new owner unless it matches the primary owner and key, which already
		/// have their tools.
		/// </summary>
		public void SetSecondaryOwner(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			mOwner2 = inOwner;
			mOwner2Key = inOwnerKey;
			SetupMandatoryCheckbox();

			if (mOwner != inOwner || mOwnerKey != inOwnerKey) {
				LoadFringeControls(inOwner, inOwnerKey);
			}
		}

		#region Loading
		/// <summary>
		/// Sets the title to "Edit Document for First Last" for employee owners. Other owner kinds,
		/// or a missing employee row, leave the designer title.
		/// </summary>
		private void LoadOwnerName()
		{
			string q;
			if (mOwner == PrimaryKey.EOwner.eEmployee) {
				// PrimaryKey.WhereClause is filled by mOwnerKey.AddWhereParms, so the clause and
				// its parameters come from the same key type.
				q = "SELECT LastName, FirstName FROM employees WHERE " + PrimaryKey.WhereClause;
			}
			else
				return;

			Query oq = new Query(mConnMgr, q, "employees");
			mOwnerKey.AddWhereParms(oq);
			DataTable ownerT = oq.Run();
			oq.Close();
			if (ownerT.Rows.Count == 0) {
				return;
			}

			DataRow dr = ownerT.Rows[0];
			string name = "";
			if (mOwner == PrimaryKey.EOwner.eEmployee) {
				name = (dr["FirstName"] as string) + " " + (dr["LastName"] as string);
			}
			else
				return;

			Text = "Edit Document for " + name;
		}

		/// <summary>
		/// Must run before any code that touches pb_Preview or mFieldMgr, since both are created
		/// here. The preview is sized to pb_Panel, and its load, new-image and remove events are
		/// wired. The ToolElement objects are not kept in fields; each one is handed p_Tools and
		/// pb_Preview, the panel and preview it works with. The image index selects the il_Toolbar
		/// entry keyed in InitializeComponent, so index 1 is date.png.
		/// </summary>
		private void SetupPreview()
		{
			pb_Preview = new EditablePictureBox(p_Tools, tb_Pages) {
				Location = new Point(0, 0),
				Name = "pb_Preview",
				Size = pb_Panel.Size,
				TabIndex = 26,
				TabStop = false
			};
			pb_Panel.Controls.Add(pb_Preview);
			// After each load the file name and date fields are refreshed through SetupFileInfo.
			pb_Preview.OnFileLoaded += Pb_Preview_OnFileLoaded;
			pb_Preview.NotifyNewImage += Pb_Preview_NotifyNewImage;
			pb_Preview.NotifyRemoveElement += Pb_Preview_NotifyRemoveElement;

			LoadQuicklist();
			// The field manager applies and clears saved templates. SetReceivable, LoadDocument,
			// LoadReleaseForm, SelectFile and Cancel all go through it.
			mFieldMgr = new ToolFieldControl(mConnMgr, p_Tools, il_Toolbar.Images[8], pb_Preview);
			new ToolElement<HighlightElement>(mConnMgr, DocumentLocalization.s_Highlight, (int)EFieldIDs.eHighlight, p_Tools, il_Toolbar.Images[0], pb_Preview, "");
			new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_AddText, (int)EFieldIDs.eText, p_Tools, il_Toolbar.Images[0], pb_Preview, "");
			new ToolElement<DateTimeElement>(mConnMgr, DocumentLocalization.s_Today, (int)EFieldIDs.eToday, p_Tools, il_Toolbar.Images[1], pb_Preview, null);
			new ToolElement<SigElement>(mConnMgr, DocumentLocalization.s_Signature, (int)EFieldIDs.eSignature, p_Tools, il_Toolbar.Images[2], pb_Preview, null);
			new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_Username, (int)EFieldIDs.eUsername, p_Tools, il_Toolbar.Images[3], pb_Preview, mConnMgr.UserName);
			// A fixed text tool whose label and stamped text are both constant strings, so it
			// appears for every document and owner.
			new ToolElement<TextElement>(mConnMgr, "NGC", (int)EFieldIDs.eText, p_Tools, il_Toolbar.Images[0], pb_Preview, "Northwind Guard Co.");
		}

		/// <summary>
		/// When an element is removed from a page, its field ID is passed to the release form's
		/// MarkFieldUsed. Without a release form nothing happens.
		/// </summary>
		private void Pb_Preview_NotifyRemoveElement(PageElement e)
		{
			if (mReleaseForm != null) {
				mReleaseForm.MarkFieldUsed(e.ID);
			}
		}

		private void Pb_Preview_NotifyNewImage(Image b)
		{
			// CurPage is zero-based, so the first page shows as "1".
			l_Pages.Text = $"{pb_Preview.CurPage + 1}";
		}

		/// <summary>
		/// b_Load only appears when a stored key exists to reload. Server values DocText1, DocText2
		/// and so on are read until the first one that is missing. Each value must hold
		/// "label|text". The first value becomes a text tool with ID 101 and later ones become its
		/// alternates, so they share that ID. Example: DocText1 and DocText2 are set and DocText3
		/// is null, which gives one tool with one alternate.
		/// </summary>
		private void SetupToolbar()
		{
			b_Load.Visible = mDocKey != null;
			b_Browse.Click += B_Browse_Click;

			int index = 1;
			ToolElement<TextElement> defTextElement = null;
			while (true) {
				string val = mConnMgr.GetServerValue($"DocText{index}");
				if (val == null) {
					break;
				}

				string[] bits = val.Split('|');
				if (defTextElement == null) {
					defTextElement = new ToolElement<TextElement>(
						mConnMgr,
						bits[0], (int)EFieldIDs.eDocTextStart + index, 
						p_Tools,
						il_Toolbar.Images[5], 
						pb_Preview, 
						bits[1]);
				}
				else {
					defTextElement.AddAlternateItem(bits[0], bits[1]);
				}
				index++;
			}

			// Examiner and owner tools follow the DocText tool on the tool panel.
			LoadExaminerInfo();
			LoadFringeControls();
		}
		/// <summary>
		/// Adds an examiner-license text tool when the current user has an active testexaminers row
		/// with a non-empty License. Only the first row is used.
		/// </summary>
		private void LoadExaminerInfo()
		{
			string q = "SELECT License FROM testexaminers WHERE FK_Users=@FK_Users AND Active=@Active";
			Query examT = new Query(mConnMgr, q, "testexaminers");
			examT.AddInputParameter("@Active", true);
			examT.AddInputParameter("@FK_Users", mConnMgr.UserKey);
			DataTable exam = examT.Run();
			examT.Close();
			if (exam.Rows.Count == 0) {
				return;
			}

			string examLic = exam.Rows[0]["License"] as string;
			if (!string.IsNullOrEmpty(examLic)) {
				new ToolElement<TextElement>(
					mConnMgr, 
					DocumentLocalization.s_ExaminerLic, 
					(int)EFieldIDs.eExaminerLic, 
					p_Tools, 
					il_Toolbar.Images[3], 
					pb_Preview, 
					examLic);
			}
		}
		
		/// <summary>
		/// Adds tools for the primary owner and then for the secondary owner; a null key in either
		/// slot adds nothing for that slot.
		/// </summary>
		private void LoadFringeControls()
		{
			LoadFringeControls(mOwner, mOwnerKey);
			LoadFringeControls(mOwner2, mOwner2Key);
		}

		/// <summary>
		/// Owner kinds without a case, such as eDocument, add no tools.
		/// </summary>
		private void LoadFringeControls(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			switch (inOwner) {
			case PrimaryKey.EOwner.eEmployee:
				LoadFringeForEmployee(inOwnerKey);
				break;

			case PrimaryKey.EOwner.eTestSeries:
				LoadFringeForTestSeries(inOwnerKey);
				break;

			case PrimaryKey.EOwner.eTestResult:
				LoadFringeForTestResult(inOwnerKey);
				break;

			case PrimaryKey.EOwner.eSchPolygraph:
				LoadFringeForSchPoly(inOwnerKey);
				break;

			case PrimaryKey.EOwner.eBadge:
				LoadFringeForBadge(inOwnerKey);
				break;
			}
		}

		/// <summary>
		/// Offers the employee's name as "First Last" and "Last, First". A missing row adds
		/// nothing.
		/// </summary>
		private void LoadFringeForEmployee(PrimaryKey inKey)
		{
			if (inKey == null) {
				return;
			}
			string q = "SELECT FirstName, LastName FROM employees WHERE " + PrimaryKey.WhereClause;
			Query resultsT = new Query(mConnMgr, q, "employees");
			inKey.AddWhereParms(resultsT);
			DataTable results = resultsT.Run();
			resultsT.Close();
			if (results.Rows.Count == 0) {
				return;
			}

			DataRow fr = results.Rows[0];
			new ToolElement<TextElement>(
				mConnMgr, 
				DocumentLocalization.s_NameFL, 
				(int)EFieldIDs.eExamineeFL, 
				p_Tools, 
				il_Toolbar.Images[4], 
				pb_Preview, 
				$"{fr["FirstName"]} {fr["LastName"]}");
			new ToolElement<TextElement>(
				mConnMgr, 
				DocumentLocalization.s_NameLF, 
				(int)EFieldIDs.eExamineeLF, 
				p_Tools, 
				il_Toolbar.Images[4], 
				pb_Preview, 
				$"{fr["LastName"]}, {fr["FirstName"]}");
		}
		
		/// <summary>
		/// Reads the test series through its poly authorization, contract and client, and uses the
		/// first row. From it come a company-name tool for the client's division, an optional
		/// client fee, the client, the contract number and the site addresses. A tool is then added
		/// per contact, and per text fringe value across all results in the series.
		/// </summary>
		private void LoadFringeForTestSeries(PrimaryKey inKey)
		{
			if (inKey == null) {
				return;
			}

			string q = "SELECT clients.Name AS ClientName, contracts.Number, Location, clients.FK_Divisions, Fee_ClientPay FROM testseries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE testseries.PK_Index=@FK_TestSeries";
			Query resultsT = new Query(mConnMgr, q, "testresults");
			resultsT.AddInputParameter("@FK_TestSeries", inKey);

			DataTable results = resultsT.Run();
			if (results.Rows.Count == 0) {
				resultsT.Close();
				return;
			}

			// as long? yields null when the column is DBNull, which skips the company tool.
			long? divKey = results.Rows[0]["FK_Divisions"] as long?;
			if (divKey != null) {
				var ci = ActionProcessor.GetCompanyInfo(mConnMgr, divKey.Value.ToString());
				new ToolElement<TextElement>(mConnMgr, ci.Name, 
					(int)EFieldIDs.eText, 
					p_Tools, 
					il_Toolbar.Images[0], 
					pb_Preview, 
					ci.Name);
			}

			if (results.Rows[0].IsNull("Fee_ClientPay") == false) {
				// The boxed value must be unboxed as float before it is converted; casting the
				// object straight to decimal would throw InvalidCastException. The text uses
				// two-decimal currency format.
				decimal fee = (decimal)(float)results.Rows[0]["Fee_ClientPay"];
				new ToolElement<TextElement>(mConnMgr, "Client Fee", 
					(int)EFieldIDs.eText, 
					p_Tools, 
					il_Toolbar.Images[0],
					pb_Preview,
					$"{fee:C2}");
			}

			new ToolElement<TextElement>(mConnMgr, "Client", 
				(int)EFieldIDs.eClient, 
				p_Tools, 
				il_Toolbar.Images[4], 
				pb_Preview, 
				results.Rows[0]["ClientName"] as string);

			string cnum = results.Rows[0]["Number"] as string;
			if (!string.IsNullOrEmpty(cnum)) {
				new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_ContractNum, 
					(int)EFieldIDs.eContract, 
					p_Tools, 
					il_Toolbar.Images[4], 
					pb_Preview, 
					cnum);
			}

			if (!results.Rows[0].IsNull("Location")) {
				// Location holds a sites key, which LoadFringeForSite expands into address tools.
				LoadFringeForSite(new PrimaryKey(results.Rows[0], "Location"));
			}

			q = "SELECT Title, FName, LName FROM testcontacts INNER JOIN contacts ON testcontacts.FK_Contacts=contacts.PK_Index WHERE testcontacts.Owner=@Owner AND testcontacts.OwnerKey=@OwnerKey";
			resultsT.Reset(q);
			resultsT.AddInputParameter("@OwnerKey", inKey);
			resultsT.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTestSeries);
			results = resultsT.Run();
			foreach (DataRow cr in results.Rows) {
				string title = cr["Title"] as string;
				// With both name parts null this gives ", ", length 2, so the title is used. The
				// button shows the title when there is one and otherwise the name, while the
				// stamped text is always the name.
				string name = $"{cr["LName"]}, {cr["FName"]}";
				if (name.Length <= 2) {
					name = title;
				}
				if (!string.IsNullOrEmpty(name)) {
					new ToolElement<TextElement>(mConnMgr,
						string.IsNullOrEmpty(title) ? name : title,
						(int)EFieldIDs.eContact,
						p_Tools,
						il_Toolbar.Images[5],
						pb_Preview,
						name);
				}
			}

			// One row per text fringe value on every result in the series. A row with a TestDate
			// adds its own Exam Date tool, so a series with several results offers several date
			// tools.
			q = "SELECT TextValue, Name, TestDate FROM testresults INNER JOIN testfringe ON testfringe.FK_TestResults=testresults.PK_Index INNER JOIN testfringetypes ON testfringe.FK_TestFringeTypes=testfringetypes.PK_Index WHERE testfringetypes.Type=@Type AND testresults.FK_TestSeries=@FK_TestSeries";
			resultsT.Reset(q);
			resultsT.AddInputParameter("@FK_TestSeries", inKey);
			resultsT.AddInputParameter("@Type", (int)Tests.EFringeTypes.eText);
			results = resultsT.Run();
			foreach (DataRow fr in results.Rows) {
				if (!fr.IsNull("Name")) {
					new ToolElement<TextElement>(mConnMgr,
						fr["Name"] as string,
						(int)EFieldIDs.eFringe,
						p_Tools,
						il_Toolbar.Images[4],
						pb_Preview,
						fr["TextValue"] as string);
				}

				if (!fr.IsNull("TestDate")) {
					new ToolElement<DateTimeElement>(mConnMgr, DocumentLocalization.s_ExamDate,
						(int)EFieldIDs.eExamDate,
						p_Tools,
						il_Toolbar.Images[1],
						pb_Preview,
						((DateTime)fr["TestDate"]).ToShortDateString());
				}
			}
			resultsT.Close();
		}

		/// <summary>
		/// Adds one tool, ID 200, whose first entry is the first address row and whose alternates
		/// are the rest, each labelled with the site name. Line breaks in Address become ", ", so
		/// "12 Main\r\nSuite 3" is stamped as "12 Main, Suite 3, City, State, Zip".
		/// </summary>
		private void LoadFringeForSite(PrimaryKey inKey)
		{
			if (inKey == null) {
				return;
			}

			string q = "SELECT sites.Name, addresses.* FROM sites INNER JOIN addresses ON sites.PK_Index=addresses.FK_Sites WHERE " + PrimaryKey.WhereClauseForTable("sites");
			Query resultsT = new Query(mConnMgr, q, "testresults");
			inKey.AddWhereParms(resultsT);
			DataTable results = resultsT.Run();
			resultsT.Close();

			ToolElement<TextElement> toolel = null;
			foreach (DataRow ar in results.Rows) {
				string name = ar["Name"] as string;
				string addr = ar["Address"] as string;
				addr = addr.Replace("\r\n", ", ");
				string ztcs = $"{addr}, {ar["City"]}, {ar["State"]}, {ar["Zip"]}";
				if (toolel == null) {
					toolel = new ToolElement<TextElement>(mConnMgr, name, 
						200, 
						p_Tools, 
						il_Toolbar.Images[5], 
						pb_Preview, 
						ztcs);
				}
				else {
					toolel.AddAlternateItem(name, ztcs);
				}
			}
		}

		/// <summary>
		/// Does the same work as the series loader, starting from a single test result. Its exam
		/// date comes from this result. Contacts are read from the result's series (oKey), and
		/// fringe values come only from this result.
		/// </summary>
		private void LoadFringeForTestResult(PrimaryKey inKey)
		{
			if (inKey == null) {
				return;
			}

			string q = "SELECT clients.Name AS ClientName, contracts.Number, TestDate, testresults.FK_TestSeries, Location, clients.FK_Divisions FROM testresults INNER JOIN testseries ON testseries.PK_Index=testresults.FK_TestSeries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE testresults.PK_Index=@FK_TestResults";
			Query resultsT = new Query(mConnMgr, q, "testresults");
			resultsT.AddInputParameter("@FK_TestResults", inKey);
			resultsT.AddInputParameter("@Type", (int)Tests.EFringeTypes.eText);
			DataTable results = resultsT.Run();
			if (results.Rows.Count == 0) {
				resultsT.Close();
				return;
			}

			long? divKey = results.Rows[0]["FK_Divisions"] as long?;
			if (divKey != null) {
				var ci = ActionProcessor.GetCompanyInfo(mConnMgr, divKey.Value.ToString());
				new ToolElement<TextElement>(mConnMgr, ci.Name, 
					(int)EFieldIDs.eText, 
					p_Tools, 
					il_Toolbar.Images[0], 
					pb_Preview, 
					ci.Name);
			}

			if (!results.Rows[0].IsNull("TestDate")) {
				new ToolElement<DateTimeElement>(mConnMgr, DocumentLocalization.s_ExamDate,
				(int)EFieldIDs.eExamDate,
				p_Tools,
				il_Toolbar.Images[1],
				pb_Preview,
				((DateTime)results.Rows[0]["TestDate"]).ToShortDateString());
			}

			new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_Client, 
				(int)EFieldIDs.eClient, 
				p_Tools, 
				il_Toolbar.Images[4], 
				pb_Preview, 
				results.Rows[0]["ClientName"] as string);

			string cnum = results.Rows[0]["Number"] as string;
			if (!string.IsNullOrEmpty(cnum)) {
				new ToolElement<TextElement>(mConnMgr, "Contract #", 
					(int)EFieldIDs.eContract, 
					p_Tools, 
					il_Toolbar.Images[4], 
					pb_Preview, 
					cnum);
			}

			if (!results.Rows[0].IsNull("Location")) {
				LoadFringeForSite(new PrimaryKey(results.Rows[0], "Location"));
			}
			// Contacts are stored against the series, so the series key is taken from the result
			// row.
			PrimaryKey oKey = new PrimaryKey(results.Rows[0], "FK_TestSeries");

			q = "SELECT Title, FName, LName FROM testcontacts INNER JOIN contacts ON testcontacts.FK_Contacts=contacts.PK_Index WHERE testcontacts.Owner=@Owner AND testcontacts.OwnerKey=@OwnerKey";
			resultsT.Reset(q);
			resultsT.AddInputParameter("@OwnerKey", oKey);
			resultsT.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTestSeries);
			results = resultsT.Run();
			foreach (DataRow cr in results.Rows) {
				string title = cr["Title"] as string;
				string name = $"{cr["LName"]}, {cr["FName"]}";
				if (name.Length <= 2) {
					name = title;
				}
				if (!string.IsNullOrEmpty(name)) {
					new ToolElement<TextElement>(mConnMgr,
						string.IsNullOrEmpty(title) ? name : title,
						(int)EFieldIDs.eContact,
						p_Tools,
						il_Toolbar.Images[5],
						pb_Preview,
						name);
				}
			}

			q = "SELECT TextValue, testfringetypes.Name FROM testresults LEFT JOIN testfringe ON testfringe.FK_TestResults=testresults.PK_Index INNER JOIN testfringetypes ON testfringe.FK_TestFringeTypes=testfringetypes.PK_Index WHERE testfringetypes.Type=@Type AND testresults.PK_Index=@FK_TestResults";
			resultsT.Reset(q);
			resultsT.AddInputParameter("@FK_TestResults", inKey);
			resultsT.AddInputParameter("@Type", (int)Tests.EFringeTypes.eText);
			results = resultsT.Run();
			foreach (DataRow fr in results.Rows) {
				if (!fr.IsNull("Name")) {
					new ToolElement<TextElement>(mConnMgr,
						fr["Name"] as string,
						(int)EFieldIDs.eFringe,
						p_Tools,
						il_Toolbar.Images[4],
						pb_Preview,
						fr["TextValue"] as string);
				}
			}
			resultsT.Close();
		}

		/// <summary>
		/// Reads a scheduled polygraph through its authorization, contract and client. It offers
		/// the company, the exam date, the client, the contract number, the site, the contacts
		/// stored with owner eSchPolygraph, and this schedule's text fringe values.
		/// </summary>
		private void LoadFringeForSchPoly(PrimaryKey inKey)
		{
			if (inKey == null) {
				return;
			}

			string q = "SELECT FK_Employees, FirstName, LastName, clients.Name AS ClientName, contracts.Number, DateTime, Location, clients.FK_Divisions FROM sch_polygraph INNER JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("sch_polygraph");
			Query resultsT = new Query(mConnMgr, q, "sch_polygraph");
			inKey.AddWhereParms(resultsT);
			DataTable results = resultsT.Run();
			if (results.Rows.Count == 0) {
				return;
			}

			long? divKey = results.Rows[0]["FK_Divisions"] as long?;
			if (divKey != null) {
				var ci = ActionProcessor.GetCompanyInfo(mConnMgr, divKey.Value.ToString());
				new ToolElement<TextElement>(mConnMgr, ci.Name, 
					(int)EFieldIDs.eText, 
					p_Tools, 
					il_Toolbar.Images[0], 
					pb_Preview, 
					ci.Name);
			}

			DataRow r = results.Rows[0];
			if (!r.IsNull("DateTime")) {
				new ToolElement<DateTimeElement>(mConnMgr, DocumentLocalization.s_ExamDate,
					(int)EFieldIDs.eExamDate,
					p_Tools,
					il_Toolbar.Images[1],
					pb_Preview,
					((DateTime)r["DateTime"]).ToShortDateString());
			}

			// The name columns are offered only when the row has no employee key.
			if (r.IsNull("FK_Employees")) {
				new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_NameFL, 
					(int)EFieldIDs.eExamineeFL, 
					p_Tools, 
					il_Toolbar.Images[4], 
					pb_Preview, 
					$"{r["FirstName"]} {r["LastName"]}");
				new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_NameLF, 
					(int)EFieldIDs.eExamineeLF, 
					p_Tools, 
					il_Toolbar.Images[4], 
					pb_Preview, 
					$"{r["LastName"]}, {r["FirstName"]}");
			}

			new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_Client, 
				(int)EFieldIDs.eClient, 
				p_Tools, 
				il_Toolbar.Images[4], 
				pb_Preview, 
				r["ClientName"] as string);

			string cnum = results.Rows[0]["Number"] as string;
			if (!string.IsNullOrEmpty(cnum)) {
				new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_ContractNum, 
					(int)EFieldIDs.eContract, 
					p_Tools, 
					il_Toolbar.Images[4], 
					pb_Preview, 
					cnum);
			}

			if (!results.Rows[0].IsNull("Location")) {
				LoadFringeForSite(new PrimaryKey(results.Rows[0], "Location"));
			}

			q = "SELECT Title, FName, LName FROM testcontacts INNER JOIN contacts ON testcontacts.FK_Contacts=contacts.PK_Index WHERE testcontacts.Owner=@Owner AND testcontacts.OwnerKey=@OwnerKey";
			resultsT.Reset(q);
			resultsT.AddInputParameter("@OwnerKey", inKey);
			resultsT.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eSchPolygraph);
			results = resultsT.Run();
			foreach (DataRow cr in results.Rows) {
				string title = cr["Title"] as string;
				string name = $"{cr["LName"]}, {cr["FName"]}";
				if (name.Length <= 2) {
					name = title;
				}
				if (!string.IsNullOrEmpty(name)) {
					new ToolElement<TextElement>(mConnMgr,
						string.IsNullOrEmpty(title) ? name : title,
						(int)EFieldIDs.eContact,
						p_Tools,
						il_Toolbar.Images[5],
						pb_Preview,
						name);
				}
			}

			q = "SELECT TextValue, Name FROM testfringe INNER JOIN testfringetypes ON testfringe.FK_TestFringeTypes=testfringetypes.PK_Index WHERE testfringetypes.Type=@Type AND testfringe.FK_SchPolygraph=@FK_SchPolygraph";
			resultsT.Reset(q);
			resultsT.AddInputParameter("@FK_SchPolygraph", inKey);
			resultsT.AddInputParameter("@Type", (int)Tests.EFringeTypes.eText);
			results = resultsT.Run();
			foreach (DataRow fr in results.Rows) {
				if (!fr.IsNull("Name")) {
					new ToolElement<TextElement>(mConnMgr,
						fr["Name"] as string,
						(int)EFieldIDs.eFringe,
						p_Tools,
						il_Toolbar.Images[4],
						pb_Preview,
						fr["TextValue"] as string);
				}
			}
			resultsT.Close();
		}

		/// <summary>
		/// Reads a badge with its type, client authorization, contract, client and employee. It
		/// offers SSN, DOB, badge number, issue and expiration dates, client and contract. Address
		/// and phone tools are then built from the badge's employee.
		/// </summary>
		private void LoadFringeForBadge(PrimaryKey inKey)
		{
			if (inKey == null) {
				return;
			}

			string q = "SELECT FK_Employees, SSN, DOB, BadgeNum, IssueDate, Expiration, clients.Name AS ClientName, contracts.Number FROM badges INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index INNER JOIN badge_clientauth ON badges.FK_ClientAuth=badge_clientauth.PK_Index INNER JOIN contracts ON badge_clientauth.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index INNER JOIN employees ON badges.FK_Employees=employees.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("badges");
			Query resultsT = new Query(mConnMgr, q, "badges");
			inKey.AddWhereParms(resultsT);
			DataTable results = resultsT.Run();
			if (results.Rows.Count == 0) {
				return;
			}

			DataRow r = results.Rows[0];

			new ToolElement<TextElement>(
				mConnMgr, 
				DocumentLocalization.s_SSN, 
				(int)EFieldIDs.eSSN, 
				p_Tools, 
				il_Toolbar.Images[4], 
				pb_Preview, 
				SSNFilter.Format(r["SSN"] as string));

			if (!r.IsNull("DOB")) {
				new ToolElement<DateTimeElement>(mConnMgr, DocumentLocalization.s_DOB,
					(int)EFieldIDs.eDOB,
					p_Tools,
					il_Toolbar.Images[1],
					pb_Preview,
					((DateTime)r["DOB"]).ToShortDateString());
			}

			new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_BadgeNum, 
				(int)EFieldIDs.eBadgeNum, 
				p_Tools, 
				il_Toolbar.Images[4], 
				pb_Preview, 
				r["BadgeNum"] as string);

			if (!r.IsNull("IssueDate")) {
				new ToolElement<DateTimeElement>(mConnMgr, DocumentLocalization.s_IssueDate,
					(int)EFieldIDs.eIssueDate,
					p_Tools,
					il_Toolbar.Images[1],
					pb_Preview,
					((DateTime)r["IssueDate"]).ToShortDateString());
			}

			if (!r.IsNull("Expiration")) {
				new ToolElement<DateTimeElement>(mConnMgr, DocumentLocalization.s_Expiration,
					(int)EFieldIDs.eExpiration,
					p_Tools,
					il_Toolbar.Images[1],
					pb_Preview,
					((DateTime)r["Expiration"]).ToShortDateString());
			}

			new ToolElement<TextElement>(mConnMgr, DocumentLocalization.s_Client, 
				(int)EFieldIDs.eClient, 
				p_Tools, 
				il_Toolbar.Images[4], 
				pb_Preview, 
				r["ClientName"] as string);

			string cnum = results.Rows[0]["Number"] as string;
			if (!string.IsNullOrEmpty(cnum)) {
				new ToolElement<TextElement>(mConnMgr, "Contract #",
					(int)EFieldIDs.eContract,
					p_Tools,
					il_Toolbar.Images[4],
					pb_Preview,
					cnum);
			}

			// FK_Employees comes from the inner join with employees, so it keys the address and
			// phone queries below.
			PrimaryKey emplKey = new PrimaryKey(r, "FK_Employees");

			q = "SELECT * FROM addresses WHERE FK_Employees=@FK_Employees";
			resultsT.Reset(q);
			resultsT.AddInputParameter("@FK_Employees", emplKey);
			results = resultsT.Run();
			// Each address with a non-empty street gets its own tool stamping the two-line
			// address. Its alternates are the one-line city line and the separate street, city,
			// state and zip parts.
			foreach (DataRow adr in results.Rows) {
				string streets = adr["Address"] as string;
				string city = adr["City"] as string;
				string state = adr["State"] as string;
				string zip = adr["Zip"] as string;
				if (!string.IsNullOrEmpty(streets)) {
					string addr = $"{streets}\r\n{city}, {state} {zip}";
					string short_addr = $"{city}, {state} {zip}";
					ToolElement<TextElement> te = new ToolElement<TextElement>(
						mConnMgr, 
						DocumentLocalization.s_Address, 
						(int)EFieldIDs.eAddress, 
						p_Tools, 
						il_Toolbar.Images[5],
						pb_Preview, 
						addr);
					te.AddAlternateItem(short_addr, short_addr);
					te.AddAlternateItem(streets, streets);
					te.AddAlternateItem(city, city);
					te.AddAlternateItem(state, state);
					te.AddAlternateItem(zip, zip);
				}
			}

			q = "SELECT * FROM phonenums WHERE FK_Employees=@FK_Employees";
			resultsT.Reset(q);
			resultsT.AddInputParameter("@FK_Employees", emplKey);
			results = resultsT.Run();
			ToolElement<TextElement> toolel = null;
			// Every non-empty number is formatted. The first one creates the tool, labelled with
			// the number itself, and later numbers become its alternates.
			foreach (DataRow pnr in results.Rows) {
				string npa = pnr["Number"] as string;
				if (!string.IsNullOrEmpty(npa)) {
					npa = PhoneNumFilter.Format(npa);
					if (toolel == null) {
						toolel = new ToolElement<TextElement>(mConnMgr, npa,
							(int)EFieldIDs.ePhoneNum,
							p_Tools,
							il_Toolbar.Images[5],
							pb_Preview,
							npa);
					}
					else {
						toolel.AddAlternateItem(npa, npa);
					}
				}
			}
			resultsT.Close();
		}

		private void Pb_Preview_OnFileLoaded(string inFilename)
		{
			SetupFileInfo(inFilename);
		}

		/// <summary>
		/// Fills the browse drop-down with the current user's quick-list documents, sorted by file
		/// name and tagged with their keys. The file, other-document and camera items follow. When
		/// the user has no quick-list rows the method returns before those three items are added.
		/// </summary>
		private void LoadQuicklist()
		{
			string q = "SELECT FK_Documents, Filename, Descr FROM docsql INNER JOIN documents ON docsql.FK_Documents=documents.PK_Index WHERE docsql.FK_Users=@FK_Users ORDER BY Filename";
			Query quickT = new Query(mConnMgr, q, "docsql");
			quickT.AddInputParameter("@FK_Users", mConnMgr.UserKey);
			DataTable quick = quickT.Run();
			quickT.Close();
			if (quick.Rows.Count == 0) {
				return;
			}

			foreach (DataRow r in quick.Rows) {
				Syncfusion.Windows.Forms.Tools.toolstripitem item = new() {
					Text = r["Filename"] as string,
					Tag = new PrimaryKey(r, "FK_Documents"),
					Image = il_Browse.Images[4]
				};
				b_Browse.DropDownItems.Add(item);
				// Each quick-list item's Tag is a PrimaryKey that QL_Click passes to LoadDocument.
				item.Click += QL_Click;
			}

			Syncfusion.Windows.Forms.Tools.toolstripitem item2 = new() {
				Text = DocumentLocalization.s_SelFile,
				Tag = "FILE",
				Image = il_Browse.Images[0]
			};
			b_Browse.DropDownItems.Add(item2);
			item2.Click += SelectFile_Click;

			Syncfusion.Windows.Forms.Tools.toolstripitem item3 = new() {
				Text = DocumentLocalization.s_OtherDoc,
				Tag = "DOC",
				Image = il_Browse.Images[1]
			};
			b_Browse.DropDownItems.Add(item3);
			item3.Click += LoadDoc_Click;

			Syncfusion.Windows.Forms.Tools.toolstripitem item4 = new() {
				Text = DocumentLocalization.s_Camera,
				Tag = "CAMERA",
				Image = il_Browse.Images[2]
			};
			b_Browse.DropDownItems.Add(item4);
			item4.Click += Camera_Click;
		}

		private void QL_Click(object sender, EventArgs e)
		{
			// A sender that is not a tool-strip item, or a Tag that is not a key, yields null, and
			// LoadDocument ignores null.
			LoadDocument(((sender as Syncfusion.Windows.Forms.Tools.toolstripitem)?.Tag) as PrimaryKey);
		}
		#endregion

		#region Event Handlers
		private void B_Browse_DropDowItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// The string tags come from LoadQuicklist; any other tag is treated as a document key,
			// and LoadDocument ignores a null key.
			switch (e.ClickedItem.Tag as string) {
			case "FILE": SelectFile(); break;
			case "DOC": SelectDoc(); break;
			case "CAMERA": UseCamera(); break;
			default: LoadDocument(e.ClickedItem.Tag as PrimaryKey); break;
			}
		}

		/// <summary>
		/// The factory may return null, for example when no camera form can be made; a cancelled
		/// capture loads nothing. The captured path goes through LoadFile's filters and its worker
		/// thread.
		/// </summary>
		private void UseCamera()
		{
			ICameraForm c = CameraForm.CreateCamera(mConnMgr, "Documents");
			if (c == null) {
				return;
			}
			if (c.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}
			LoadFile(c.FullPath);
		}

		private void Camera_Click(object sender, EventArgs e)
		{
			UseCamera();
		}

		private void LoadDoc_Click(object sender, EventArgs e)
		{
			SelectDoc();
		}

		private void SelectFile_Click(object sender, EventArgs e)
		{
			SelectFile();
		}

		private void B_Browse_Click(object sender, EventArgs e)
		{
			SelectFile();
		}

		/// <summary>
		/// The dialog opens on the current file name. A file of 16 MiB or more only raises a
		/// warning and still loads, unlike LoadFile, which asks first. The file loads on the UI
		/// thread with retries, any saved templates are reapplied with a null key, and a silent
		/// analysis starts.
		/// </summary>
		private void SelectFile()
		{
			try {
				openFileDialog1.FileName = t_Filename.Text;
				if (openFileDialog1.ShowDialog(this) == DialogResult.Cancel) {
					return;
				}

				FileInfo finfo = new FileInfo(openFileDialog1.FileName);
				if (finfo.Length >= kAsNewMaxSize) {
					MessageBox.Show(this, DocumentLocalization.s_LargeFileWarn,
						DocumentLocalization.s_LargeFileTitle,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				FileInfo file = new FileInfo(openFileDialog1.FileName);
				t_Filename.Text = file.Name;
				l_FileDate.Text = file.LastWriteTime.ToShortDateString();
				LoadFileIntoBrowser(file.FullName);
				// A null document key asks for the templates not tied to a stored document.
				mFieldMgr?.LoadSavedTemplates(null, PrimaryKey.EOwner.eDocument);
				// Not awaited, so the analysis runs up to its first await before SelectFile
				// continues.
				AnalyzeCurrentDocument(true);
			}
			catch (Exception ex) {
				// Any failure while choosing or loading the file is logged and shown, and the form
				// stays open.
				App.Logger.gLogger.Error(ex, "Failed browsing document");
				MessageBox.Show(this, ex.Message, "Error in Browse", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void SelectDoc()
		{
			Documents d = new Documents(mConnMgr) {
				AllowSelect = true
			};
			if (d.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}
			LoadDocument(d.SelectedDocumentKey);
		}

		private void B_Load_Click(object sender, EventArgs e)
		{
			LoadDocument(mDocKey);
		}

		#region Owner & Date
		/// <summary>
		/// Binds the active users and selects the current user. Selecting here can raise
		/// SelectedIndexChanged, whose handler checks rb_User. PrepareForNew or LoadData must
		/// therefore run afterwards to set the intended assignment radio.
		/// </summary>
		private void LoadUsers()
		{
			string q = "SELECT PK_Index, FullName FROM users WHERE Active=@Active ORDER BY FullName";
			Query usersT = new Query(mConnMgr, q, "users");
			usersT.AddInputParameter("@Active", true);
			DataTable users = usersT.Run();
			usersT.Close();

			cb_User.DisplayMember = "FullName";
			cb_User.ValueMember = "PK_Index";
			cb_User.DataSource = users;
			cb_User.SelectedValue = mConnMgr.UserKey.Index;
		}

		/// <summary>
		/// Binds the active divisions and selects the current user's division; like LoadUsers, this
		/// can check rb_Division through cb_Division_SelectedIndexChanged.
		/// </summary>
		private void LoadDivisions()
		{
			string q = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active ORDER BY Name";
			Query divsT = new Query(mConnMgr, q, "divisions");
			divsT.AddInputParameter("@Active", true);
			DataTable divs = divsT.Run();
			divsT.Close();

			cb_Division.DisplayMember = "Name";
			cb_Division.ValueMember = "PK_Index";
			cb_Division.DataSource = divs;
			cb_Division.SelectedValue = mConnMgr.GetDivision().Index;
		}

		public PrimaryKey Receivable {
			// Null when nothing is selected or when the "not receivable" entry, whose key is null,
			// is selected.
			get { return (cb_Receivable.SelectedItem as PKListItem<PrimaryKey>)?.Key; }
		}

		/// <summary>
		/// Selects the list item whose key equals inKey; no match leaves the selection as it was.
		/// With inLoadFields, a positive release-form step replaces all placed fields with the
		/// template named for that step, so step 2 applies "Step 2".
		/// </summary>
		public void SetReceivable(PrimaryKey inKey, bool inLoadFields)
		{
			foreach (PKListItem<PrimaryKey> i in cb_Receivable.Items) {
				if (i.Key == inKey) {
					cb_Receivable.SelectedItem = i;

					if (inLoadFields) {
						int index = ReleaseForm.RFStep(inKey);
						if (index > 0) {
							mFieldMgr.ClearAllFields();
							mFieldMgr.UseTemplate($"Step {index}");
						}
					}

					break;
				}
			}
		}

		/// <summary>
		/// The receivable controls are enabled only for employee or unknown owners; for any other
		/// owner the list stays empty. The first item is a null-key "not receivable" entry. It is
		/// selected only when inSetDefault is true, so otherwise SelectedIndex stays -1 until the
		/// user or LoadData picks one.
		/// </summary>
		private void LoadReceivables(bool inSetDefault)
		{
			bool enable = mOwner == PrimaryKey.EOwner.eEmployee || mOwner == PrimaryKey.EOwner.eUnknown;
			cb_Receivable.Enabled = enable;
			c_Acceptable.Enabled = enable;
			if (!enable) {
				return;
			}

			string q = "SELECT PK_Index, Descr, FK_LicenseTypes FROM receivables WHERE Deprecated=@Deprecated AND IsDocument=@IsDocument ORDER BY Descr";
			Query recvT = new Query(mConnMgr, q, "receivables");
			recvT.AddInputParameter("@Deprecated", false);
			recvT.AddInputParameter("@IsDocument", true);
			DataTable recv = recvT.Run();
			recvT.Close();

			cb_Receivable.Items.Add(new PKListItem<PrimaryKey>((PrimaryKey)null, DocumentLocalization.s_NotReceivable));
			if (inSetDefault) {
				cb_Receivable.SelectedIndex = 0;
			}

			foreach (DataRow r in recv.Rows) {
				PKListItem<PrimaryKey> i = new(r, r["Descr"] as string);
				// Data carries the license type. DoActualSave shows UpdateLicense when the chosen
				// receivable has one.
				if (!r.IsNull("FK_LicenseTypes")) {
					i.Data = new PrimaryKey(r, "FK_LicenseTypes");
				}
				cb_Receivable.Items.Add(i);
			}
		}

		private void LoadDocTypes()
		{
			string q = "SELECT * FROM doctypes WHERE Category=@Category AND Deprecated=@Deprecated ORDER BY Descr";
			Query dtypesT = new Query(mConnMgr, q, "doctypes");
			// The doc-type list is filtered by the owner kind, so it depends on mOwner at the
			// moment this runs.
			dtypesT.AddInputParameter("@Category", (int)mOwner);
			dtypesT.AddInputParameter("@Deprecated", false);
			DataTable dtypes = dtypesT.Run();
			dtypesT.Close();

			cb_DocType.DisplayMember = "Descr";
			cb_DocType.ValueMember = "PK_Index";
			cb_DocType.DataSource = dtypes;
		}

		/// <summary>
		/// Returns the key of whichever owner slot has the requested kind, checking the primary
		/// slot first; null when neither matches.
		/// </summary>
		private PrimaryKey GetOwnerKey(PrimaryKey.EOwner inOwner)
		{
			if (mOwner == inOwner) {
				return mOwnerKey;
			}
			if (mOwner2 == inOwner) {
				return mOwner2Key;
			}
			return null;
		}

		/// <summary>
		/// The box is enabled when it is already checked, or when the primary or secondary owner is
		/// a test series or scheduled polygraph, or the secondary owner is a test result. Once
		/// checked, only the creator may change it. Example: checked and created by another user
		/// gives a disabled box.
		/// </summary>
		private void SetupMandatoryCheckbox()
		{
			bool enable = c_Mandatory.Checked
				|| (mOwner == PrimaryKey.EOwner.eTestSeries)
				|| (mOwner2 == PrimaryKey.EOwner.eTestSeries)
				|| (mOwner2 == PrimaryKey.EOwner.eTestResult)
				|| (mOwner == PrimaryKey.EOwner.eSchPolygraph)
				|| (mOwner2 == PrimaryKey.EOwner.eSchPolygraph);
			if (enable) {
				enable = !c_Mandatory.Checked || (mDocCreator != null && mDocCreator == mConnMgr.UserKey);
			}

			c_Mandatory.Enabled = enable;
		}

		// returns false if the confirmation to update the document was
		// cancelled 
		private bool HandleMandatoryDoc(bool inCanCancel, bool inUpdateReview)
		{
			// Nothing to ask when the document is not mandatory or has never been saved.
			if (!c_Mandatory.Checked || mDocKey == null) {
				return true;
			}
			// From Cancel (inUpdateReview false), an already reviewed document is not asked about
			// again; after a save the question is always asked.
			if (!inUpdateReview && MandatoryDocuments.IsDocumentReviewed(mConnMgr, mDocKey)) {
				return true;
			}

			// The default button is No, so pressing Enter does not mark the document reviewed.
			DialogResult res = MessageBox.Show(
				this, 
				"This document is set for Mandatory Review. Do you want to mark it as Reviewed?",
				"Mandatory Document",
				inCanCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2);
			if (res == DialogResult.Cancel) {
				return false;
			}
			if (res == DialogResult.Yes) {
				// The review is recorded against the test-series owner when there is one, and
				// against a null key otherwise.
				PrimaryKey oKey = GetOwnerKey(PrimaryKey.EOwner.eTestSeries);
				MandatoryDocuments.MarkDocumentReviewed(mConnMgr, mDocKey, oKey);
			}

			return true;
		}

		/// <summary>
		/// Resets the form for a new row: the optional doc type, a general assignment, no
		/// expiration, and the current user as creator, which lets that user set Mandatory.
		/// </summary>
		private void PrepareForNew(PrimaryKey inDefType)
		{
			if (inDefType != null) {
				cb_DocType.SelectedValue = inDefType.Index;
			}
			rb_General.Checked = true;

			dt_Exp.Checked = false;
			mDocCreator = mConnMgr.UserKey;
			SetupMandatoryCheckbox();
		}

		/// <summary>
		/// Needs a non-null mDocKey. If the key matches anything other than exactly one row, the
		/// form is left unchanged. FileDate is converted to local time for display.
		/// </summary>
		private void LoadData()
		{
			string q = "SELECT FileName, FileDate, Descr, FK_Users, FK_Divisions, FK_DocTypes, Deprecated, Expiration, FK_Receivables,Owner, OwnerKey, Owner2, Owner2Key, BaseDocKey, DocOptions, PK_User FROM documents WHERE " + PrimaryKey.WhereClause;
			Query docT = new Query(mConnMgr, q, "documents");
			mDocKey.AddWhereParms(docT);
			DataTable doc = docT.Run();
			docT.Close();
			if (doc.Rows.Count != 1) {
				return;
			}

			DataRow r = doc.Rows[0];
			t_Filename.Text = r["FileName"] as string;
			l_FileDate.Text = ((DateTime)r["FileDate"]).ToLocalTime().ToShortDateString();
			t_Descr.Text = r["Descr"] as string;

			if (!r.IsNull("BaseDocKey")) {
				mBaseDocKey = new PrimaryKey(r, "BaseDocKey");
			}

			// Owner is always replaced from the row; Owner2, OwnerKey and Owner2Key only when
			// their columns are not null.
			mOwner = (PrimaryKey.EOwner)(int)r["Owner"];
			if (!r.IsNull("OwnerKey")) {
				mOwnerKey = new PrimaryKey(r, "OwnerKey");
			}
			if (!r.IsNull("Owner2")) {
				mOwner2 = (PrimaryKey.EOwner)(int)r["Owner2"];
			}
			if (!r.IsNull("Owner2Key")) {
				mOwner2Key = new PrimaryKey(r, "Owner2Key");
			}

			if (!r.IsNull("FK_DocTypes")) {
				cb_DocType.SelectedValue = (long)r["FK_DocTypes"];
			}
			c_Deprecated.Checked = Query.ExtractBool(r, "Deprecated", false);
			c_Mandatory.Checked = ((DocSupport.EDocOptions)(int)r["DocOptions"]).HasFlag(DocSupport.EDocOptions.Mandatory);

			if (r.IsNull("Expiration")) {
				dt_Exp.Checked = false;
			}
			else {
				dt_Exp.Checked = true;
				dt_Exp.Value = (DateTime)r["Expiration"];
			}

			PrimaryKey fkUser = r.IsNull("FK_Users") ? null : new PrimaryKey(r, "FK_Users");
			PrimaryKey fkDiv = r.IsNull("FK_Divisions") ? null : new PrimaryKey(r, "FK_Divisions");
			// A user assignment wins over a division assignment when both columns are set.
			if (fkUser == null && fkDiv == null) {
				rb_General.Checked = true;
			}
			else if (fkUser != null) {
				rb_User.Checked = true;
				cb_User.SelectedValue = fkUser.Index;
			}
			else if (fkDiv != null) {
				rb_Division.Checked = true;
				cb_Division.SelectedValue = fkDiv.Index;
			}

			mDocCreator = new PrimaryKey(r, "PK_User");
			SetupMandatoryCheckbox();

			if (!r.IsNull("FK_Receivables")) {
				PrimaryKey key = new PrimaryKey(r, "FK_Receivables");
				// The stored receivable is matched against the listed items; when LoadReceivables
				// left the list empty, nothing is selected.
				foreach (PKListItem<PrimaryKey> item in cb_Receivable.Items) {
					if (item.Key == key) {
						cb_Receivable.SelectedItem = item;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Stops the watcher first, so no Created event reaches a form being torn down. Clearing
		/// Path can throw, and that exception is ignored so disposal continues.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				if (fs_IDWatcher.EnableRaisingEvents) {
					fs_IDWatcher.EnableRaisingEvents = false;
					fs_IDWatcher.Path = null;
				}
			}
			catch {
			}

			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Form Designer Code

		/// <summary>
		/// Designer layout and event wiring. SynchronizingObject = this makes watcher events run on
		/// the UI thread. The watcher starts with events on and no Path, and SetScanUI later
		/// switches them off when the Path is empty. The key order of the two image lists defines
		/// the Images[n] indexes used in this class.
		/// </summary>
		private void InitializeComponent()
		{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDocument));
		Syncfusion.Windows.Forms.Tools.SplitButtonRenderer splitButtonRenderer1 = new Syncfusion.Windows.Forms.Tools.SplitButtonRenderer();
		this.b_Browse = new Syncfusion.Windows.Forms.Tools.SplitButton();
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.l_FileDate = new System.Windows.Forms.Label();
		this.t_Descr = new System.Windows.Forms.TextBox();
		this.label6 = new System.Windows.Forms.Label();
		this.rb_General = new System.Windows.Forms.RadioButton();
		this.rb_User = new System.Windows.Forms.RadioButton();
		this.rb_Division = new System.Windows.Forms.RadioButton();
		this.cb_User = new System.Windows.Forms.ComboBox();
		this.cb_Division = new System.Windows.Forms.ComboBox();
		this.label7 = new System.Windows.Forms.Label();
		this.cb_DocType = new System.Windows.Forms.ComboBox();
		this.b_Save = new System.Windows.Forms.Button();
		this.b_Cancel = new System.Windows.Forms.Button();
		this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
		this.c_Deprecated = new System.Windows.Forms.CheckBox();
		this.fs_IDWatcher = new System.IO.FileSystemWatcher();
		this.b_ScanOptions = new System.Windows.Forms.Button();
		this.label4 = new System.Windows.Forms.Label();
		this.dt_Exp = new System.Windows.Forms.DateTimePicker();
		this.b_Notifications = new System.Windows.Forms.Button();
		this.cb_Receivable = new System.Windows.Forms.ComboBox();
		this.l_Receivable = new System.Windows.Forms.Label();
		this.c_Acceptable = new System.Windows.Forms.CheckBox();
		this.pb_Panel = new System.Windows.Forms.Panel();
		this.p_Tools = new System.Windows.Forms.Panel();
		this.l_Pages = new System.Windows.Forms.Label();
		this.b_Font = new System.Windows.Forms.Button();
		this.tb_Pages = new Syncfusion.Windows.Forms.Tools.TrackBarEx(1, 2);
		this.p_Rotate = new System.Windows.Forms.Panel();
		this.b_RotateCW = new System.Windows.Forms.Button();
		this.b_RotateCenter = new System.Windows.Forms.Button();
		this.b_RotateCCW = new System.Windows.Forms.Button();
		this.il_Toolbar = new System.Windows.Forms.ImageList(this.components);
		this.t_Filename = new System.Windows.Forms.TextBox();
		this.il_Browse = new System.Windows.Forms.ImageList(this.components);
		this.b_Load = new System.Windows.Forms.Button();
		this.b_SaveLocal = new System.Windows.Forms.Button();
		this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
		this.fontDialog1 = new System.Windows.Forms.FontDialog();
		this.b_Print = new System.Windows.Forms.Button();
		this.b_Mirror = new System.Windows.Forms.Button();
		this.b_Analyze = new System.Windows.Forms.Button();
		this.c_Mandatory = new System.Windows.Forms.CheckBox();
		((System.ComponentModel.ISupportInitialize)(this.fs_IDWatcher)).BeginInit();
		this.p_Tools.SuspendLayout();
		this.p_Rotate.SuspendLayout();
		this.SuspendLayout();
		// 
		// b_Browse
		// 
		resources.ApplyResources(this.b_Browse, "b_Browse");
		this.b_Browse.BeforeTouchSize = new System.Drawing.Size(90, 29);
		this.b_Browse.DropDownPosition = Syncfusion.Windows.Forms.Tools.Position.Right;
		this.b_Browse.ForeColor = System.Drawing.Color.Black;
		this.b_Browse.Name = "b_Browse";
		this.b_Browse.Renderer = splitButtonRenderer1;
		this.b_Browse.ShowDropDownOnButtonClick = false;
		this.b_Browse.DropDowItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.B_Browse_DropDowItemClicked);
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
		// label3
		// 
		resources.ApplyResources(this.label3, "label3");
		this.label3.Name = "label3";
		// 
		// l_FileDate
		// 
		resources.ApplyResources(this.l_FileDate, "l_FileDate");
		this.l_FileDate.Name = "l_FileDate";
		// 
		// t_Descr
		// 
		resources.ApplyResources(this.t_Descr, "t_Descr");
		this.t_Descr.Name = "t_Descr";
		// 
		// label6
		// 
		resources.ApplyResources(this.label6, "label6");
		this.label6.Name = "label6";
		// 
		// rb_General
		// 
		resources.ApplyResources(this.rb_General, "rb_General");
		this.rb_General.Name = "rb_General";
		// 
		// rb_User
		// 
		resources.ApplyResources(this.rb_User, "rb_User");
		this.rb_User.Name = "rb_User";
		// 
		// rb_Division
		// 
		resources.ApplyResources(this.rb_Division, "rb_Division");
		this.rb_Division.Name = "rb_Division";
		// 
		// cb_User
		// 
		this.cb_User.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		resources.ApplyResources(this.cb_User, "cb_User");
		this.cb_User.Name = "cb_User";
		this.cb_User.SelectedIndexChanged += new System.EventHandler(this.cb_User_SelectedIndexChanged);
		// 
		// cb_Division
		// 
		this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		resources.ApplyResources(this.cb_Division, "cb_Division");
		this.cb_Division.Name = "cb_Division";
		this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
		// 
		// label7
		// 
		resources.ApplyResources(this.label7, "label7");
		this.label7.Name = "label7";
		// 
		// cb_DocType
		// 
		this.cb_DocType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		resources.ApplyResources(this.cb_DocType, "cb_DocType");
		this.cb_DocType.Name = "cb_DocType";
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
		// c_Deprecated
		// 
		resources.ApplyResources(this.c_Deprecated, "c_Deprecated");
		this.c_Deprecated.Name = "c_Deprecated";
		this.c_Deprecated.UseVisualStyleBackColor = true;
		// 
		// fs_IDWatcher
		// 
		this.fs_IDWatcher.EnableRaisingEvents = true;
		this.fs_IDWatcher.SynchronizingObject = this;
		this.fs_IDWatcher.Changed += new System.IO.FileSystemEventHandler(this.fs_IDWatcher_Changed);
		this.fs_IDWatcher.Created += new System.IO.FileSystemEventHandler(this.fs_IDWatcher_Created);
		// 
		// b_ScanOptions
		// 
		resources.ApplyResources(this.b_ScanOptions, "b_ScanOptions");
		this.b_ScanOptions.Name = "b_ScanOptions";
		this.b_ScanOptions.UseVisualStyleBackColor = true;
		this.b_ScanOptions.Click += new System.EventHandler(this.b_ScanOptions_Click);
		// 
		// label4
		// 
		resources.ApplyResources(this.label4, "label4");
		this.label4.Name = "label4";
		// 
		// dt_Exp
		// 
		resources.ApplyResources(this.dt_Exp, "dt_Exp");
		this.dt_Exp.Format = System.Windows.Forms.DateTimePickerFormat.Short;
		this.dt_Exp.Name = "dt_Exp";
		this.dt_Exp.ShowCheckBox = true;
		// 
		// b_Notifications
		// 
		resources.ApplyResources(this.b_Notifications, "b_Notifications");
		this.b_Notifications.Name = "b_Notifications";
		this.b_Notifications.Click += new System.EventHandler(this.b_Notifications_Click);
		// 
		// cb_Receivable
		// 
		this.cb_Receivable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		resources.ApplyResources(this.cb_Receivable, "cb_Receivable");
		this.cb_Receivable.Name = "cb_Receivable";
		// 
		// l_Receivable
		// 
		resources.ApplyResources(this.l_Receivable, "l_Receivable");
		this.l_Receivable.Name = "l_Receivable";
		// 
		// c_Acceptable
		// 
		resources.ApplyResources(this.c_Acceptable, "c_Acceptable");
		this.c_Acceptable.Checked = true;
		this.c_Acceptable.CheckState = System.Windows.Forms.CheckState.Checked;
		this.c_Acceptable.Name = "c_Acceptable";
		this.c_Acceptable.UseVisualStyleBackColor = true;
		// 
		// pb_Panel
		// 
		this.pb_Panel.AllowDrop = true;
		resources.ApplyResources(this.pb_Panel, "pb_Panel");
		this.pb_Panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.pb_Panel.Name = "pb_Panel";
		this.pb_Panel.DragDrop += new System.Windows.Forms.DragEventHandler(this.Pb_Panel_DragDrop);
		this.pb_Panel.DragEnter += new System.Windows.Forms.DragEventHandler(this.Pb_Panel_DragEnter);
		this.pb_Panel.DragOver += new System.Windows.Forms.DragEventHandler(this.Pb_Panel_DragOver);
		this.pb_Panel.DragLeave += new System.EventHandler(this.Pb_Panel_DragLeave);
		// 
		// p_Tools
		// 
		resources.ApplyResources(this.p_Tools, "p_Tools");
		this.p_Tools.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.p_Tools.Controls.Add(this.l_Pages);
		this.p_Tools.Controls.Add(this.b_Font);
		this.p_Tools.Controls.Add(this.tb_Pages);
		this.p_Tools.Controls.Add(this.p_Rotate);
		this.p_Tools.Name = "p_Tools";
		// 
		// l_Pages
		// 
		resources.ApplyResources(this.l_Pages, "l_Pages");
		this.l_Pages.ForeColor = System.Drawing.Color.FromArgb(0, 64, 64);
		this.l_Pages.Name = "l_Pages";
		// 
		// b_Font
		// 
		resources.ApplyResources(this.b_Font, "b_Font");
		this.b_Font.Name = "b_Font";
		this.b_Font.UseVisualStyleBackColor = true;
		this.b_Font.Click += new System.EventHandler(this.B_Font_Click);
		// 
		// tb_Pages
		// 
		this.tb_Pages.BackColor = System.Drawing.Color.Transparent;
		this.tb_Pages.BeforeTouchSize = new System.Drawing.Size(130, 20);
		this.tb_Pages.ButtonColor = System.Drawing.Color.FromArgb(128, 255, 255);
		resources.ApplyResources(this.tb_Pages, "tb_Pages");
		this.tb_Pages.ForeColor = System.Drawing.Color.FromArgb(192, 255, 255);
		this.tb_Pages.Name = "tb_Pages";
		this.tb_Pages.ThemeName = "Default";
		this.tb_Pages.TimerInterval = 100;
		this.tb_Pages.TrackBarGradientEnd = System.Drawing.Color.FromArgb(0, 192, 192);
		this.tb_Pages.TrackBarGradientStart = System.Drawing.Color.FromArgb(0, 64, 64);
		this.tb_Pages.Value = 1;
		// 
		// p_Rotate
		// 
		this.p_Rotate.Controls.Add(this.b_RotateCW);
		this.p_Rotate.Controls.Add(this.b_RotateCenter);
		this.p_Rotate.Controls.Add(this.b_RotateCCW);
		resources.ApplyResources(this.p_Rotate, "p_Rotate");
		this.p_Rotate.Name = "p_Rotate";
		// 
		// b_RotateCW
		// 
		resources.ApplyResources(this.b_RotateCW, "b_RotateCW");
		this.b_RotateCW.Name = "b_RotateCW";
		this.b_RotateCW.UseVisualStyleBackColor = true;
		this.b_RotateCW.Click += new System.EventHandler(this.B_RotateCW_Click);
		// 
		// b_RotateCenter
		// 
		resources.ApplyResources(this.b_RotateCenter, "b_RotateCenter");
		this.b_RotateCenter.Name = "b_RotateCenter";
		this.b_RotateCenter.UseVisualStyleBackColor = true;
		this.b_RotateCenter.Click += new System.EventHandler(this.B_RotateCenter_Click);
		// 
		// b_RotateCCW
		// 
		resources.ApplyResources(this.b_RotateCCW, "b_RotateCCW");
		this.b_RotateCCW.Name = "b_RotateCCW";
		this.b_RotateCCW.UseVisualStyleBackColor = true;
		this.b_RotateCCW.Click += new System.EventHandler(this.B_RotateCCW_Click);
		// 
		// il_Toolbar
		// 
		this.il_Toolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
		this.il_Toolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Toolbar.ImageStream")));
		this.il_Toolbar.TransparentColor = System.Drawing.Color.Transparent;
		this.il_Toolbar.Images.SetKeyName(0, "note.png");
		this.il_Toolbar.Images.SetKeyName(1, "date.png");
		this.il_Toolbar.Images.SetKeyName(2, "proposal.png");
		this.il_Toolbar.Images.SetKeyName(3, "client.png");
		this.il_Toolbar.Images.SetKeyName(4, "forward.png");
		this.il_Toolbar.Images.SetKeyName(5, "contact.png");
		this.il_Toolbar.Images.SetKeyName(6, "checklist.png");
		this.il_Toolbar.Images.SetKeyName(7, "edit.png");
		this.il_Toolbar.Images.SetKeyName(8, "folder.png");
		// 
		// t_Filename
		// 
		resources.ApplyResources(this.t_Filename, "t_Filename");
		this.t_Filename.Name = "t_Filename";
		// 
		// il_Browse
		// 
		this.il_Browse.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
		this.il_Browse.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Browse.ImageStream")));
		this.il_Browse.TransparentColor = System.Drawing.Color.Transparent;
		this.il_Browse.Images.SetKeyName(0, "openfolder.png");
		this.il_Browse.Images.SetKeyName(1, "folder.png");
		this.il_Browse.Images.SetKeyName(2, "photo.png");
		this.il_Browse.Images.SetKeyName(3, "report.png");
		this.il_Browse.Images.SetKeyName(4, "star.png");
		// 
		// b_Load
		// 
		resources.ApplyResources(this.b_Load, "b_Load");
		this.b_Load.Name = "b_Load";
		this.b_Load.UseVisualStyleBackColor = true;
		this.b_Load.Click += new System.EventHandler(this.B_Load_Click);
		// 
		// b_SaveLocal
		// 
		resources.ApplyResources(this.b_SaveLocal, "b_SaveLocal");
		this.b_SaveLocal.Name = "b_SaveLocal";
		this.b_SaveLocal.UseVisualStyleBackColor = true;
		this.b_SaveLocal.Click += new System.EventHandler(this.B_SaveLocal_Click);
		// 
		// b_Print
		// 
		resources.ApplyResources(this.b_Print, "b_Print");
		this.b_Print.Name = "b_Print";
		this.b_Print.UseVisualStyleBackColor = true;
		this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
		// 
		// b_Mirror
		// 
		resources.ApplyResources(this.b_Mirror, "b_Mirror");
		this.b_Mirror.Name = "b_Mirror";
		this.b_Mirror.UseVisualStyleBackColor = true;
		this.b_Mirror.Click += new System.EventHandler(this.b_Mirror_Click);
		// 
		// b_Analyze
		// 
		resources.ApplyResources(this.b_Analyze, "b_Analyze");
		this.b_Analyze.Name = "b_Analyze";
		this.b_Analyze.UseVisualStyleBackColor = true;
		this.b_Analyze.Click += new System.EventHandler(this.b_Analyze_Click);
		// 
		// c_Mandatory
		// 
		resources.ApplyResources(this.c_Mandatory, "c_Mandatory");
		this.c_Mandatory.Name = "c_Mandatory";
		this.c_Mandatory.UseVisualStyleBackColor = true;
		// 
		// EditDocument
		// 
		this.AcceptButton = this.b_Save;
		resources.ApplyResources(this, "$this");
		this.CancelButton = this.b_Cancel;
		this.Controls.Add(this.c_Mandatory);
		this.Controls.Add(this.b_Analyze);
		this.Controls.Add(this.b_Mirror);
		this.Controls.Add(this.b_Print);
		this.Controls.Add(this.b_SaveLocal);
		this.Controls.Add(this.b_Load);
		this.Controls.Add(this.t_Filename);
		this.Controls.Add(this.b_Browse);
		this.Controls.Add(this.p_Tools);
		this.Controls.Add(this.pb_Panel);
		this.Controls.Add(this.c_Acceptable);
		this.Controls.Add(this.cb_Receivable);
		this.Controls.Add(this.l_Receivable);
		this.Controls.Add(this.b_Notifications);
		this.Controls.Add(this.dt_Exp);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.b_ScanOptions);
		this.Controls.Add(this.c_Deprecated);
		this.Controls.Add(this.b_Cancel);
		this.Controls.Add(this.b_Save);
		this.Controls.Add(this.cb_DocType);
		this.Controls.Add(this.label7);
		this.Controls.Add(this.cb_Division);
		this.Controls.Add(this.cb_User);
		this.Controls.Add(this.rb_Division);
		this.Controls.Add(this.rb_User);
		this.Controls.Add(this.rb_General);
		this.Controls.Add(this.label6);
		this.Controls.Add(this.t_Descr);
		this.Controls.Add(this.l_FileDate);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.MinimizeBox = false;
		this.Name = "EditDocument";
		this.ShowInTaskbar = false;
		this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditDocument_FormClosed);
		this.Shown += new System.EventHandler(this.EditDocument_Shown);
		((System.ComponentModel.ISupportInitialize)(this.fs_IDWatcher)).EndInit();
		this.p_Tools.ResumeLayout(false);
		this.p_Tools.PerformLayout();
		this.p_Rotate.ResumeLayout(false);
		this.ResumeLayout(false);
		this.PerformLayout();
		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label l_FileDate;
		private System.Windows.Forms.TextBox t_Descr;
		private System.Windows.Forms.RadioButton rb_General;
		private System.Windows.Forms.RadioButton rb_User;
		private System.Windows.Forms.RadioButton rb_Division;
		private System.Windows.Forms.ComboBox cb_User;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.Windows.Forms.ComboBox cb_DocType;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.CheckBox c_Deprecated;
		private System.IO.FileSystemWatcher fs_IDWatcher;
		private System.Windows.Forms.Button b_ScanOptions;
		private System.Windows.Forms.DateTimePicker dt_Exp;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button b_Notifications;
		private System.Windows.Forms.ComboBox cb_Receivable;
		private System.Windows.Forms.Label l_Receivable;
		private System.Windows.Forms.CheckBox c_Acceptable;
		private System.Windows.Forms.Panel pb_Panel;
		private System.Windows.Forms.Panel p_Tools;
		private Syncfusion.Windows.Forms.Tools.TrackBarEx tb_Pages;
		private System.Windows.Forms.ImageList il_Toolbar;
		private System.Windows.Forms.TextBox t_Filename;
		/// <summary>
		/// Split button whose drop-down LoadQuicklist fills; a click on its main part opens the
		/// file dialog through B_Browse_Click.
		/// </summary>
		private Syncfusion.Windows.Forms.Tools.SplitButton b_Browse;
		private System.Windows.Forms.ImageList il_Browse;
		private System.Windows.Forms.Button b_Load;
		private System.Windows.Forms.Button b_SaveLocal;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Panel p_Rotate;
		private System.Windows.Forms.Button b_RotateCCW;
		private System.Windows.Forms.Button b_RotateCW;
		private System.Windows.Forms.Button b_RotateCenter;
		private System.Windows.Forms.Button b_Font;
		private System.Windows.Forms.FontDialog fontDialog1;
		private System.Windows.Forms.Button b_Print;
		private System.Windows.Forms.Button b_Mirror;
		private System.Windows.Forms.Button b_Analyze;
		private System.Windows.Forms.Label l_Pages;
		private System.Windows.Forms.CheckBox c_Mandatory;
		private System.ComponentModel.IContainer components;

		#endregion

		// Async since we may need to modify the number of assigned licenses
		private async void b_Save_Click(object sender, EventArgs e)
		{
			await DoActualSave();
		}

		/// <summary>
		/// Runs a chain of checks, and any of them can stop the save with nothing written: the
		/// assignment warnings, a missing receivable, a missing file and the PDF-conversion
		/// warning. It then writes an optional received item and the document row, logs history and
		/// events, saves the doc index, and closes with OK.
		/// </summary>
		protected async Task DoActualSave()
		{
			// assigning to a user but the user is not the logged in user.  Issue a warning
			if (rb_User.Checked && mConnMgr.UserKey != new PrimaryKey((long)cb_User.SelectedValue)) {
				if (MessageBox.Show(this, DocumentLocalization.s_AssignUserWarn,
					DocumentLocalization.s_AssignDocTitle,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2) == DialogResult.No) {
					return;
				}
			}

			// assigning to a division but not the logged in user's division, issue a warning
			if (rb_Division.Checked && mConnMgr.GetDivision() != new PrimaryKey((long)cb_Division.SelectedValue)) {
				if (MessageBox.Show(this, DocumentLocalization.s_AssignDivWarn,
					DocumentLocalization.s_AssignDocTitle,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2) == DialogResult.No) {
					return;
				}
			}

			// owned by an employee but no Receivable selected
			if (cb_Receivable.Enabled && cb_Receivable.SelectedIndex < 0 
				&& mOwner != PrimaryKey.EOwner.eUnknown) {
				// The label stays red, so the user can see which field blocked the save.
				l_Receivable.ForeColor = Color.Red;
				MessageBox.Show(
					this, 
					"You must select the receviable option that is appropriate for this file type.", 
					"Error Saving File");
				return;
			}

			if (mReleaseForm != null) {
				// Fields still unplaced on the release form are handed to it before the page data
				// is taken from the preview.
				pb_Preview.StoreUnusedFields(mReleaseForm);
			}

			// Null data means there is nothing new to store. That is allowed when updating, and
			// the stored file is then kept.
			byte[] fileBytes = pb_Preview.GetFileData(out bool isNew, out bool usedConversion);
			if (fileBytes == null && mDocKey == null) {
				MessageBox.Show(this, DocumentLocalization.s_MissingFile, DocumentLocalization.s_MissingFileTitle);
				return;
			}

			if (usedConversion) {
				if (MessageBox.Show(this, DocumentLocalization.s_ConvertToPDFWarn,
					DocumentLocalization.s_ConvertToPDFWarnTitle,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2) == DialogResult.No) {
					return;
				}

				// The bytes are now PDF, so the stored name gets a PDF extension: "scan.jpg"
				// becomes "scan.PDF".
				t_Filename.Text = System.IO.Path.ChangeExtension(t_Filename.Text, "PDF");
			}

			// For an employee owner with a real receivable, the license dialog may run first, and
			// cancelling it stops the save. A received row dated today is then inserted, and an
			// employee event and history entry describe it. All of this runs before the document
			// row is written.
			if (mOwnerKey != null && mOwner == PrimaryKey.EOwner.eEmployee && cb_Receivable.SelectedItem != null) {
				PKListItem<PrimaryKey> recv = cb_Receivable.SelectedItem as PKListItem<PrimaryKey>;
				if (recv.Key != null) {
					if (recv.Data != null) {
						if (new UpdateLicense(mConnMgr, mOwnerKey, recv.Data).ShowDialog(this) == DialogResult.Cancel) {
							return;
						}
					}

					string recq = "INSERT received SET FK_Receivables=@FK_Receivables,FK_Employees=@FK_Employees, `Date`=@Date, Acceptable=@Acceptable, Exp=@Exp, Comment=@Comment";
					NonQuery recQ = new NonQuery(mConnMgr, recq);
					recQ.AddInputParameter("@FK_Receivables", recv.Key);
					recQ.AddInputParameter("@FK_Employees", mOwnerKey);
					recQ.AddInputParameter("@Date", DateTime.Today);
					recQ.AddInputParameter("@Acceptable", c_Acceptable.Checked);
					if (dt_Exp.Checked) {
						recQ.AddInputParameter("@Exp", dt_Exp.Value);
					}
					else {
						recQ.AddInputParameter("@Exp", (PrimaryKey)null);
					}
					recQ.AddInputParameter("@Comment", "Auto-added with document");
					// The returned key links the employee event to the received row.
					PrimaryKey key = await recQ.RunAsync((PrimaryKey)null);
					recQ.Close();

					string txt = DocumentLocalization.s_Received + " " + recv.Text;
					if (dt_Exp.Checked) {
						txt += $" ({DocumentLocalization.s_Expires}: {dt_Exp.Value.ToShortDateString()})";
					}
					Employee.RecordEvent(mOwnerKey, mConnMgr, Employee.EEvents.eReceivedItem, txt, key, PrimaryKey.EOwner.eReceivedItem);
					Employee.AddHistoryEntry(mOwnerKey, mConnMgr, Employee.EEvents.eReceivedItem, txt);
				}
			}

			// save the copy of the file
			string q2 = mDocKey == null ? "INSERT INTO " : "UPDATE ";
			q2 += " documents SET Descr=@Descr, FK_DocTypes=@FK_DocTypes, FK_Users=@FK_Users, Expiration=@Expiration, FK_Divisions=@FK_Divisions, Deprecated=@Deprecated, FK_Receivables=@FK_Receivables, Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key, FileName=@FileName, BaseDocKey=@BaseDocKey, DocOptions=@DocOptions";
			// FileDate and FileData are written only with new bytes, so an update without a new
			// file keeps the stored file and its date.
			if (fileBytes != null) {
				q2 += ",FileDate=@FileDate, FileData=@FileData";
			}

			if (mDocKey != null) {
				q2 += " WHERE " + PrimaryKey.WhereClause;
			}

			DocSupport.EDocOptions options = DocSupport.EDocOptions.None;
			if (c_Mandatory.Checked) {
				options |= DocSupport.EDocOptions.Mandatory;
			}

			NonQuery q = new NonQuery(mConnMgr, q2);
			if (mDocKey != null) {
				mDocKey.AddWhereParms(q);
			}
			q.AddInputParameter("@Descr", t_Descr.Text);
			q.AddInputParameter("@FK_DocTypes", cb_DocType.SelectedValue);
			q.AddInputParameter("@Deprecated", c_Deprecated.Checked);
			q.AddInputParameter("@Owner", (int)mOwner);
			q.AddInputParameter("@OwnerKey", mOwnerKey);
			q.AddInputParameter("@Owner2", (int)mOwner2);
			q.AddInputParameter("@Owner2Key", mOwner2Key);
			q.AddInputParameter("@Filename", t_Filename.Text);
			q.AddInputParameter("@BaseDocKey", mBaseDocKey);
			q.AddInputParameter("@DocOptions", (int)options);

			if (dt_Exp.Checked) {
				q.AddInputParameter("@Expiration", dt_Exp.Value);
			}
			else {
				// A typed null lets AddInputParameter pick an overload that sends a null value for
				// the expiration.
				q.AddInputParameter("@Expiration", (PrimaryKey)null);
			}

			// Exactly one of the three radios is expected to be checked; the others are written as
			// null, so only one assignment column is set.
			if (rb_General.Checked) {
				q.AddInputParameter("@FK_Users", (PrimaryKey)null);
				q.AddInputParameter("@FK_Divisions", (PrimaryKey)null);
			}
			else if (rb_Division.Checked) {
				q.AddInputParameter("@FK_Users", (PrimaryKey)null);
				q.AddInputParameter("@FK_Divisions", cb_Division.SelectedValue);
			}
			else if (rb_User.Checked) {
				q.AddInputParameter("@FK_Users", cb_User.SelectedValue);
				q.AddInputParameter("@FK_Divisions", (PrimaryKey)null);
			}
			if (fileBytes != null) {
				q.AddInputParameter("@FileData", fileBytes);
				// New data is stamped with the current time; otherwise the time SetupFileInfo
				// chose is used.
				q.AddInputParameter("@FileDate", isNew ? System.DateTime.Now : mFileDate);
			}
			if (cb_Receivable.SelectedItem != null) {
				PKListItem<PrimaryKey> i = (PKListItem<PrimaryKey>)cb_Receivable.SelectedItem;
				q.AddInputParameter("@FK_Receivables", i.Key);
			}
			else {
				q.AddInputParameter("@FK_Receivables", (PrimaryKey)null);
			}
			bool newDoc = mDocKey == null;

			PrimaryKey key2;
			try {
				key2 = await q.RunAsync(mDocKey);
				// mDocKey now holds the saved row's key, so the events, the doc index and the
				// DocKey property all see it.
				mDocKey = key2;
			}
			catch (Exception ex) {
				MessageBox.Show(
					this, 
					DocumentLocalization.s_FileError + "\r\n\r\n" + ex.Message,
					DocumentLocalization.s_FileErrorTitle);
				// On failure the dialog stays open with its state intact, and finally still closes
				// the query.
				return;
			}
			finally {
				q?.Close();
			}

			// History uses the description, or the file name when the description is blank.
			if ((mOwnerKey != null) && (mOwner == PrimaryKey.EOwner.eEmployee)) {
				if (newDoc) {
					Employee.AddHistoryEntry(
						mOwnerKey,
						mConnMgr,
						Employee.EEvents.eDocumentAdded,
						DocumentLocalization.s_AddedDoc,
						string.IsNullOrWhiteSpace(t_Descr.Text) ? t_Filename.Text : t_Descr.Text);
				}
				else {
					Employee.AddHistoryEntry(
						mOwnerKey,
						mConnMgr,
						Employee.EEvents.eDocumentUpdated,
						DocumentLocalization.s_UpdatedDoc,
						string.IsNullOrWhiteSpace(t_Descr.Text) ? t_Filename.Text : t_Descr.Text);
				}
			}

			if (newDoc) {
				new ActionSys.Event(ActionSys.ActionSys.EDocumentEvents.eAdded, mDocKey).Save(mConnMgr);
			}
			else {
				new ActionSys.Event(ActionSys.ActionSys.EDocumentEvents.eUpdated, mDocKey).Save(mConnMgr);
			}

			if (mDocIndex != null) { 
				await mDocIndex.Save();
			}

			// The save forces the review question, offered without a cancel option.
			HandleMandatoryDoc(false, true);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cb_User_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Choosing a user switches the assignment to that user.
			rb_User.Checked = true;
		}

		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Choosing a division switches the assignment to that division.
			rb_Division.Checked = true;
		}

		/// <summary>
		/// Draws the release form into the preview when the form's document row exists.
		/// DateTimeElement.UseCheckboxes is static, so the setting applies to every
		/// DateTimeElement. Templates are loaded for the base document if one is known, otherwise
		/// for the release form's document.
		/// </summary>
		public void LoadReleaseForm()
		{
            if (mReleaseForm == null) {
                return;
            }

            DateTimeElement.UseCheckboxes = ReleaseForm.UseGenRFs(mConnMgr);
			PrimaryKey docKey = mReleaseForm.DocKey;
			string q = "SELECT FK_Receivables FROM documents WHERE " + PrimaryKey.WhereClause;
			Query docT = new Query(mConnMgr, q, "documents");
            docKey.AddWhereParms(docT);
			DataTable doc = docT.Run();
            docT.Close();

			if (doc.Rows.Count != 1) {
				return;
			}

			pb_Preview.Load(mConnMgr, mReleaseForm);
			if (!doc.Rows[0].IsNull("FK_Receivables")) {
				SetReceivable(new PrimaryKey(doc.Rows[0]["FK_Receivables"]), false);
			}

            mLoaded = true;
			if (Screen.AllScreens.Length > 1) {
                b_Mirror.Visible = true;
            }
            mFieldMgr.LoadSavedTemplates(mBaseDocKey ?? docKey, PrimaryKey.EOwner.eDocument);
			// When the release form's document is the one being edited, mBaseDocKey and the
			// receivable stay as LoadData set them.
			if (docKey == mDocKey) {
				return;
			}

			// Otherwise the release form's document becomes the base, and the current user's
			// quick-list receivable for it is applied along with its step template.
			mBaseDocKey = mReleaseForm.DocKey;
            SelectReceivable(docKey);
		}

		/// <summary>
		/// Loads a stored document's file into the preview. With a release form, that form's file
		/// name is used as the display name. A null key or a missing row does nothing. Loading a
		/// different document than the one edited makes it the base document and applies the user's
		/// quick-list receivable for it.
		/// </summary>
		public void LoadDocument(PrimaryKey inDocKey)
		{
			if (inDocKey == null) {
				return;
			}

			string q = "SELECT FileData, FileName, FK_Receivables FROM documents WHERE " + PrimaryKey.WhereClause;
			Query docT = new Query(mConnMgr, q, "documents");
			inDocKey.AddWhereParms(docT);
			DataTable doc = docT.Run();
			docT.Close();

			if (doc.Rows.Count != 1) {
				return;
			}

			string fname = mReleaseForm == null ?
				doc.Rows[0]["FileName"] as string : mReleaseForm.Filename;
			// The stored bytes are wrapped in a memory stream for the preview.
			MemoryStream mstr = new MemoryStream((byte[])doc.Rows[0]["FileData"]);
			pb_Preview.Load(mstr, fname);
			if (!doc.Rows[0].IsNull("FK_Receivables")) {
				SetReceivable(new PrimaryKey(doc.Rows[0]["FK_Receivables"]), false);
			}

			mLoaded = true;
			if (Screen.AllScreens.Length > 1) {
				b_Mirror.Visible = true;
			}
			mFieldMgr.LoadSavedTemplates(mBaseDocKey ?? inDocKey, PrimaryKey.EOwner.eDocument);
			if (inDocKey == mDocKey) {
				return;
			}

			mBaseDocKey = inDocKey;
			SelectReceivable(inDocKey);
		}
		
		/// <summary>
		/// Looks up the current user's quick-list row for the document. When it names a receivable,
		/// that receivable is selected and its step template replaces the placed fields.
		/// </summary>
		private void SelectReceivable(PrimaryKey inDocKey)
		{
			string q = "SELECT FK_Receivables FROM docsql WHERE FK_Documents=@FK_Documents AND FK_Users=@FK_Users";
			Query docsqlT = new Query(mConnMgr, q, "docsql");
			docsqlT.AddInputParameter("@FK_Documents", inDocKey);
			docsqlT.AddInputParameter("@FK_Users", mConnMgr.UserKey);
			DataTable docsql = docsqlT.Run();
			docsqlT.Close();
			if (docsql.Rows.Count == 0 || docsql.Rows[0].IsNull("FK_Receivables")) {
				return;
			}
			PrimaryKey key = new PrimaryKey(docsql.Rows[0], "FK_Receivables");
			SetReceivable(key, true);
		}

		/// <summary>
		/// Filters watcher and camera paths before loading them. A path is skipped while loading is
		/// disabled or busy, when it was just loaded, for .txt or .tmp files, for names containing
		/// '~' or '?' or no dot, and while a worker thread exists. A missing file shows an error. A
		/// file of 16 MiB or more asks for confirmation, defaulting to No. Otherwise the load runs
		/// on a new thread.
		/// </summary>
		private void LoadFile(string inFullPath)
		{
			if (!mCanSetIDFile) {
				return;
			}
			if (mSettingFile) {
				return;
			}
			if (string.Compare(inFullPath, mIDFile, true) == 0) {
				return;
			}
			if (inFullPath.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)) {
				return;
			}
			if (inFullPath.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase)) {
				return;
			}

			if (inFullPath.Contains("~")) {
				return;
			}

			if (inFullPath.Contains("?")) {
				return;
			}

			if (!inFullPath.Contains(".")) {
				return;
			}

			if (mIDThread != null) {
				return;
			}

			FileInfo finfo = new FileInfo(inFullPath);
			if (!finfo.Exists) {
				MessageBox.Show(this, DocumentLocalization.s_FileLocation + "\r\n\r\n" + inFullPath,
					DocumentLocalization.s_FileLocationTitle,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (finfo.Length >= kAsNewMaxSize)  {
				if (MessageBox.Show(this, DocumentLocalization.s_LargeFileConf,
					DocumentLocalization.s_Warning,
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning, 
					MessageBoxDefaultButton.Button2) == DialogResult.No) {
						return;
					}
			}

			mIDFileToBeLoaded = inFullPath;
			mIDThread = new Thread(DoLoadFile);
			mIDThread.Start();
		}

		/// <summary>
		/// Tries the preview load up to 20 times, one second apart, so a file still being written
		/// can be picked up once it is complete. After the last failure it gives up silently. From
		/// SelectFile or drag-and-drop this blocks the UI thread, for up to about 20 seconds.
		/// </summary>
		private void LoadFileIntoBrowser(string inFilename)
		{
			// Recorded before the attempts, so LoadFile treats this path as loaded even if every
			// attempt fails.
			mIDFile = inFilename;
			int attempt;
			const int kMaxAttempts = 20;
			for (attempt = 0; attempt < kMaxAttempts; attempt++) {
				try {
					pb_Preview.Load(inFilename);
					break;
				}
				catch (Exception ex) {
					MainForm.AppLogger.Error(ex, $"{DocumentLocalization.s_ErrorLoading} {inFilename}; {DocumentLocalization.s_WillRetryLoad}");
				}
				Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// Signature used to marshal SetupFileInfo back to the UI thread.
		/// </summary>
		private delegate void SetupFileInfoDelegate(string inFilename);

		/// <summary>
		/// Worker-thread body. mSettingFile blocks LoadFile while it runs, and clearing mIDThread
		/// at the end opens LoadFile to the next file.
		/// </summary>
		private void DoLoadFile()
		{
			mSettingFile = true;
			LoadFileIntoBrowser(mIDFileToBeLoaded);
			SetupFileInfo(mIDFileToBeLoaded);
			mSettingFile = false;
			mIDThread = null;
		}

		/// <summary>
		/// Sets the displayed name and mFileDate for a loaded file, marshalling to the UI thread
		/// first when called from the worker.
		/// </summary>
		private void SetupFileInfo(string inFilename)
		{
			if (l_FileDate.InvokeRequired) {
				SetupFileInfoDelegate d = new(SetupFileInfo);
				l_FileDate.Invoke(d, new object[] { inFilename });
				return;
			}

			inFilename = inFilename.Trim().Replace(':', ' ');
			FileInfo fi = new FileInfo(inFilename);
			mFileDate = fi.LastWriteTime;
			// The UTC write time is preferred; a year before 1900 falls back to the creation time,
			// and a result before 1970 falls back to now. Example: for a path that does not exist,
			// FileInfo reports 1601-01-01 for both times, so the date becomes now.
			if (fi.LastWriteTimeUtc.Year < 1900) {
				mFileDate = fi.CreationTimeUtc;
			}
			else {
				mFileDate = fi.LastWriteTimeUtc;
			}
			if (mFileDate.Year < 1970) {
				mFileDate = System.DateTime.Now;
			}
			t_Filename.Text = Path.GetFileName(inFilename);
			l_FileDate.Text = mFileDate.ToShortDateString();
		}

		private void fs_IDWatcher_Created(object sender, FileSystemEventArgs e)
		{
			// New files in the scan folder go through LoadFile's filters.
			LoadFile(e.FullPath);
		}

		private void fs_IDWatcher_Changed(object sender, FileSystemEventArgs e)
		{
		}

		private void ShowPrevPage()
		{
			// Stops at the track bar's ends instead of moving past them.
			if (tb_Pages.Value <= tb_Pages.Minimum) {
				return;
			}
			tb_Pages.SmallDecrease();
		}

		private void ShowNextPage()
		{
			if (tb_Pages.Value >= tb_Pages.Maximum) {
				return;
			}
			tb_Pages.SmallIncrease();
		}

		private void EditDocument_Shown(object sender, EventArgs e)
		{
			// Runs after construction, so the doc index sees the final owners and key.
			SetupDocIndex();
		}

		/// <summary>
		/// Builds the doc index for the secondary owner, or for the primary owner when there is no
		/// secondary key. The lambdas read the preview and fields when they are called, so they
		/// follow later page and key changes, and they return -1 when no pages are loaded. An old
		/// index is closed only when a new one replaces it.
		/// </summary>
		private void SetupDocIndex()
		{
			PrimaryKey.EOwner owner = mOwner2;
			PrimaryKey ownerKey = mOwner2Key;
			if (ownerKey == null) {
				owner = mOwner;
				ownerKey = mOwnerKey;
			}

			DocIndex.SDocInterface docInt = new DocIndex.SDocInterface {
				GetCurPage = () => { return pb_Preview.Pages == null ? -1 : pb_Preview.CurPage; },
				GetDocKey = () => mDocKey,
				GetDocName = () => { return t_Filename.Text; },
				GetPageCount = () => { return pb_Preview.Pages == null ? -1 : pb_Preview.Pages.Length; },
				NextPage = () => { ShowNextPage(); },
				PrevPage = () => { ShowPrevPage(); },
			};

			DocIndex? newDocIndex = DocIndex.CreateDocIndex(mConnMgr, owner, ownerKey, mDocKey, this, docInt);
			if (newDocIndex != null) {
				if (mDocIndex != null) {
					mDocIndex.Close();
				}
				mDocIndex = newDocIndex;
			}
		}

		private void EditDocument_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Events stop before the mirror and index windows close.
			fs_IDWatcher.EnableRaisingEvents = false;

			mMirror?.Close();
			mDocIndex?.Close();
		}

		private void c_AllowScans_CheckedChanged(object sender, EventArgs e)
		{
			SetScanUI();
		}

		protected void SetScanUI()
		{
			// Scanning is active only when the watcher has a non-empty Path.
			fs_IDWatcher.EnableRaisingEvents = (fs_IDWatcher.Path != null && fs_IDWatcher.Path.Length > 0);
		}

		/// <summary>
		/// After the options dialog saves a new scan path, events are switched off while the Path
		/// is replaced. An invalid path throws and is ignored, and the watcher then stays off.
		/// </summary>
		private void b_ScanOptions_Click(object sender, EventArgs e)
		{
			CheckInOptions opts = new(mConnMgr, DocumentLocalization.s_DocScannerOpt, mDocTypeKey, kDocScanPathKey);
			if (opts.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			try {
				fs_IDWatcher.EnableRaisingEvents = false;
				fs_IDWatcher.Path = mConnMgr.ReadLocalSetting(kDocScanPathKey);
				fs_IDWatcher.EnableRaisingEvents = (fs_IDWatcher.Path != null && fs_IDWatcher.Path.Length > 0);
			}
			catch {

			}
		}

		private void b_Notifications_Click(object sender, EventArgs e)
		{
			// Manages actions for the document; with a new unsaved document the key is null.
			ActionSys.ManageActions mng = new(mConnMgr, PrimaryKey.EOwner.eDocument, mDocKey);
			mng.ShowDialog(this);
		}

		/// <summary>
		/// 16 MiB, 16,777,216 bytes; at or above this size SelectFile warns and LoadFile asks
		/// before loading.
		/// </summary>
		const long kAsNewMaxSize = 16 * 1024 * 1024;

		/// <summary>
		/// DragEnter sets Link for any drag, so this test passes for any drop that keeps that
		/// effect. A file drop loads only the first file, on the UI thread, and starts a silent
		/// analysis. Any other drop is treated as a toolbar element and placed at the drop point.
		/// </summary>
		private void Pb_Panel_DragDrop(object sender, DragEventArgs e)
		{
			if (e.Effect != DragDropEffects.Link) {
				return;
			}

			object o = e.Data.GetData("FileDrop");
			if (o != null) {
				string fName = (o as Array).GetValue(0) as string;
				if (fName == null) {
					return;
				}

				LoadFileIntoBrowser(fName);
				AnalyzeCurrentDocument(true);
			}
			else {
				// The first offered format is taken as the dragged tool; anything that is not a
				// ToolElementBase is ignored.
				ToolElementBase tb = e.Data.GetData(e.Data.GetFormats()[0]) as ToolElementBase;
				if (tb == null) {
					return;
				}

				Point p = new Point(e.X, e.Y);
				// Drop coordinates are screen coordinates, so they are converted to the preview's
				// client space before the element is placed.
				p = pb_Preview.PointToClient(p);
				tb.CreateElement(pb_Preview, p);
			}
		}

		private void Pb_Panel_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Link;
		}

		private void Pb_Panel_DragLeave(object sender, EventArgs e)
		{
		}

		private void Pb_Panel_DragOver(object sender, DragEventArgs e)
		{
		}

		private void EditDocument_KeyDown(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// Loads the stored file first if the preview has not loaded one. It then writes the
		/// preview's current bytes, with fields included, to a chosen local file, using a PDF
		/// extension when the data was converted.
		/// </summary>
		private void B_SaveLocal_Click(object sender, EventArgs e)
		{
			if (!mLoaded) {
				LoadDocument(mDocKey);
			}

			if (!mLoaded) {
				return;
			}

			byte[] b = pb_Preview.GetFileData(out _, out bool usedConversion);
			if (b == null) {
				return;
			}

			saveFileDialog1.FileName = t_Filename.Text;
			if (usedConversion) {
				saveFileDialog1.FileName = Path.ChangeExtension(saveFileDialog1.FileName, "PDF");
			}
			if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			try {
				// FileMode.Create overwrites an existing file.
				FileStream f = new FileStream(saveFileDialog1.FileName, FileMode.Create);
				f.Write(b, 0, b.Length);
				f.Close();
			}
			catch (Exception ex) {
				MainForm.AppLogger.Error(ex, DocumentLocalization.s_SaveFileFailLog);
				MessageBox.Show(this, DocumentLocalization.s_SaveFileFail + "\r\n\r\n" + ex.Message,
					DocumentLocalization.s_FileErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void B_RotateCW_Click(object sender, EventArgs e)
		{
			pb_Preview.RotateCW();
		}

		private void B_RotateCCW_Click(object sender, EventArgs e)
		{
			pb_Preview.RotateCCW();
		}

		private void B_RotateCenter_Click(object sender, EventArgs e)
		{
			pb_Preview.RotateCenter();
		}

		private void B_Font_Click(object sender, EventArgs e)
		{
			// The dialog starts from the preview's current font; cancel keeps it.
			fontDialog1.Font = pb_Preview.Font;
			if (fontDialog1.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			pb_Preview.Font = fontDialog1.Font;
		}

		private void b_Print_Click(object sender, EventArgs e)
		{
			// A stored document is loaded on demand; with nothing loaded, nothing is printed.
			if (!mLoaded) {
				LoadDocument(mDocKey);
			}

			if (!mLoaded) {
				return;
			}

			pb_Preview.Print();
		}

		/// <summary>
		/// The first click creates and shows the mirror; later clicks toggle it. The button is red
		/// while the mirror is visible.
		/// </summary>
		private void b_Mirror_Click(object sender, EventArgs e)
		{
			if (mMirror == null) {
				mMirror = new DocMirror(Text, pb_Preview);
				mMirror.Show();
				b_Mirror.ForeColor = Color.Red;
			}
			else {
				if (mMirror.Visible) {
					mMirror.Hide();
					b_Mirror.ForeColor = Color.Black;
				}
				else {
					mMirror.Show();
					b_Mirror.ForeColor = Color.Red;
				}
			}
		}

		private void b_Cancel_Click(object sender, EventArgs e)
		{
			// The user may cancel the review question, which also cancels closing.
			if (!HandleMandatoryDoc(true, false)) {
				return;
			}

			mFieldMgr?.ClearAllFields();
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private async void b_Analyze_Click(object sender, EventArgs e)
		{
			await AnalyzeCurrentDocument(false);
		}

		/// <summary>
		/// Runs text analysis on the preview's pages and shows the detected document types. After
		/// the user confirms, it marks the matching page ranges and dates in the doc index.
		/// b_Analyze.Enabled acts as a busy flag: a second call returns while one runs, and every
		/// path re-enables it. With inSilent there is no progress window and no "nothing found"
		/// message.
		/// </summary>
		private async Task AnalyzeCurrentDocument(bool inSilent)
		{
			// A stored document that is not yet loaded is loaded first; an unsaved one analyzes
			// whatever the preview holds.
			if (mDocKey != null) {
				if (!mLoaded) {
					LoadDocument(mDocKey);
				}
				if (!mLoaded) {
					return;
				}
			}
			if (!b_Analyze.Enabled) {
				return;
			}

			b_Analyze.Enabled = false;
			FloatingMessageBox progress = inSilent ? null : new FloatingMessageBox("Analyzing Document", "Please wait while the document is analyzed.");
			progress?.Show(this);

			Image[] images;
			// Holding Shift limits the analysis to the current page.
			if (App.Utilities.IsShiftKeyDown()) {
				images = [pb_Preview.GetCurrentImage()];
			}
			else {
				images = pb_Preview.GetImages();
			}
			if (images == null) {
				progress?.Hide();
				b_Analyze.Enabled = true;
				return;
			}
			progress?.StartProgressBar(0, images.Length);

			string[] pages = await HQ.DocumentSup.DocAnalyzer.AnalyzeImages(images, (p) => { progress?.UpdateProgressBar(p); });

            // Owner keys go to the definitions; there is no second key without a secondary owner.
            PrimaryKey key = new((object)mOwnerKey, mOwner);
			PrimaryKey key2 = mOwner2Key == null ? null : new PrimaryKey((object)mOwner2Key, mOwner2);

			progress?.StopProgressBar();
            List<DocAnalyzer.DocDefResult> results = await DocAnalyzer.DocDefinition.Analyze(mConnMgr, pages, images.ToList(), key, key2, true);
            progress?.Hide();
			if (results == null || results.Count == 0) {
				b_Analyze.Enabled = true;
				if (!inSilent) {
					MessageBox.Show(this, "Analysis did not detect any defined document types.", "Analyze Dcoument", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				return;
			}

			HQ.DocumentSup.DocAnalysis dg = new(mConnMgr);
			StringBuilder txt = new StringBuilder();
			foreach (var r in results) {
				if (mDocIndex != null) {
					r.SetDocIndex = mDocIndex.ShouldSetDocument(r.DocDef.FringeKeys, mDocKey);
				}
				StringBuilder sb = new StringBuilder();
				bool first = true;
				// Page indexes are zero-based, so FirstPage 0 and LastPage 1 give the headers
				// "PAGE 1" and "PAGE 2"; null pages are skipped.
				for (int i = r.FirstPage; i <= r.LastPage; i++) {
					if (pages[i] != null) {
						if (first) {
							first = false;
						}
						else {
							txt.AppendLine();
						}
						sb.AppendLine($"--------------- PAGE {i + 1} ---------------\r\n");
						sb.Append(pages[i]);
					}
				}
				r.Text = sb.ToString();
                dg.Add(r);
			}
			DialogResult dgr = dg.ShowDialog(this);
			b_Analyze.Enabled = true;
			if (dgr == DialogResult.Cancel) {
				return;
			}

			foreach (var r in results) {
				if (r.SetDocIndex) {
					// The index takes 1-based page numbers, hence the +1 on both ends.
					mDocIndex.SetDocument(r.DocDef.FringeKeys, mDocKey, r.FirstPage + 1, r.LastPage + 1);
					foreach (var f in r.Results) {
						if (f.Node is DocAnalyzer.DocSearchDate dsd) {
							mDocIndex.SetDate(dsd.DateCode, f.DateValue);
						}
					}
				}
			}
		}
		#endregion
	}
}
