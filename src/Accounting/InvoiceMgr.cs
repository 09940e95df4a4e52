/*
 * Runs a single-instance accounting window that lists clients, their contracts and their charges
 * within a date range, and links those charges to invoices. ShowWindow builds the form and then
 * awaits Prepare, which loads clients, invoices, contracts, charges and two checklist controls in
 * a set order before starting a background thread that runs UpdateInvoices. Four NotesManagers and
 * the contact-group code get the charge, contact, contract or invoice to act on from key callbacks
 * that read the current selection. The static ChargeCreated and DocumentIndexChanged helpers
 * create or complete charge checklist items from document fringe data, and they refresh the open
 * window through sManager when one exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Data;
using Ionic.Zip;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Syncfusion.HtmlConverter;
using HQ.App;
using HQ.DevSupport;
using HQ.DocumentSup;
using HQ.Sales;

namespace HQ.Accounting
{
    public partial class InvoiceMgr : Form
    {
		/// <summary>
		/// The one open window. ShowWindow sets it, the FormClosed handler clears it, and the
		/// static checklist helpers use it to refresh the open form's checklist.
		/// </summary>
		private static InvoiceMgr sManager;

        private ConnMgr mConnMgr;
        /// <summary>
        /// Charges held by the form, appended through AddCharge; GetCharge, ChecklistUpdated and
        /// DoSearch each scan this list in order.
        /// </summary>
        private List<Charge> mCharges;                                            // List of charges
        /// <summary>
        /// Rebuilt by LoadClients. Each item's Tag holds that client's open charge count as a boxed
        /// long, which BuildClientList reads back.
        /// </summary>
        private List<PKListItem> mAllClients;                                     // List of all clients, pulled anytime
        NotesManager mNotes;                                                     // This manages the notes
        NotesManager mContactNotes;                                              // This manages the contact note
        NotesManager mContractNotes;
        ChecklistUserControl mChecklist;
        Charge mSelectedCharge;                                                   // Currently selected Charge
        List<Invoice> mInvoices;
        Invoice mCurrentInvoice;
        NotesManager mInvoiceNotes;
        ChecklistUserControl mInvoiceChecklist;
        PrimaryKey mContactGroupKey;
        Invoice mFilterInvoice;                                                    // If not null, the invoice that we are filtering charges by
        /// <summary>
        /// Prepare sets this range to the two months up to today. LoadClients counts charges inside
        /// it, and LoadContracts may widen a copy of it to cover the current invoice.
        /// </summary>
        DateTime mFilterDateStart;
        DateTime mFilterDateEnd;

        // Constantly update invoices...
        DateTime mInvoiceModDate;
        /// <summary>
        /// Started as the last step of Prepare, running UpdateInvoices; both the termination
        /// handler and FormClosing set Cancel and wait for it to stop.
        /// </summary>
        VALMEMEXThread mInvoiceThread;

        List<ContactInfo> mContacts;
        Font mContactNameFont;
        ContactInfo mSelectedContact;
        int mPrint_CurPage;
        int mPrint_LastPage;
        PdfLoadedDocument mPrint_PDF;
        PKListDialog mPreflightResDialog;

        private ToolStripContainer toolStripContainer1;
        private ToolStrip ts_Charges;
        private ToolStripComboBox cb_Clients;
        private ToolStripComboBox cb_Contracts;
        private ListView lv_Charges;
        private ColumnHeader ch_Charge;
        private ToolStripSeparator toolStripSeparator1;
        private Panel p_Charge;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton b_AddCharge;
        private TabControl tabControl1;
        private TabPage tp_Charge;
        private Label l_Checklist;
        private Button b_ClearNoteText;
        private Panel p_Notes;
        private Button b_NotePad;
        private Button b_AddNote;
        private RichTextBox t_Note;
        private Label label7;
        private TabPage tp_Invoice;
        private Label l_InvChecklist;
        private Button b_ClearInvoiceNoteText;
        private Panel p_InvoiceNotes;
        private Button b_InvoiceNotePad;
        private Button b_AddInvoiceNote;
        private RichTextBox t_InvoiceNote;
        private Label label8;
        private ImageList il_Tabs;
        private ColumnHeader ch_Icon;
        private ColumnHeader ch_Invoice;
        private ColumnHeader ch_Status;
        private ImageList il_Charges;
        private ToolStrip ts_Invoices;
        private ToolStripButton b_CreateInvoice;
        private ToolStripButton b_MarkInvoicePaid;
        private Label l_Detail;
        private Label l_Comments;
        private Label l_InvoiceNum;
        private Label l_ChargeDate;
        private Label label10;
        private Button b_EmailContacts;
        private Button b_EmailExaminer;
        private Button b_EditPayment;
        private Label label4;
        private Label label3;
        private Label label2;
        private Label label1;
        private Button b_EditCharge;
        private Button b_InvRemoveCharge;
        private ListView lv_InvoiceCharges;
        private ColumnHeader ch_InvCharge;
        private ColumnHeader ch_InvAmount;
        private ColumnHeader ch_InvPaid;
        private Label label9;
        private Label l_InvTotal;
        private Button b_InvEditCharge;
        private Button b_PrintDocuments;
        private Button b_Documents;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton b_Search;
        private ToolStripTextBox t_Search;
        private ToolStripButton b_ShowVoids;
        private Label l_Title;
        private ToolStripButton b_ShowPaid;
        private ColumnHeader ch_ChargeDate;
        private ToolStripButton b_ShowInvoiceItems;
        private ToolStripButton b_AddCharges;
        private ToolStripButton b_Clients;
        private ToolStripButton b_ChargeReport;
        private Label l_ChargeType;
        private ColumnHeader ch_ChargeType;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton b_CheckAll;
        private ToolStripButton b_EditInvoice;
        private ToolStripButton b_InvChargeReport;
        private ColumnHeader ch_InvDate;
        private ColumnHeader ch_InvChargeType;
        private ToolStripButton b_MarkInvoiceSent;
        private ToolStripButton b_VoidInvoice;
        private ToolStripButton b_MarkReady;
        private ListView lv_Docs;
        private ColumnHeader ch_DocIcon;
        private ColumnHeader ch_DocFringe;
        private ColumnHeader ch_DocName;
        private ImageList il_Docs;
        private ToolStripButton tb_InvDocs;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator6;
        private Button b_InvSelectCharge;
        private Label l_ChargeAmt;
        private Label label5;
        private ColumnHeader ch_Location;
        private ContextMenuStrip cm_ChargeDocs;
        private ToolStripMenuItem mi_CreateCheclistForChargeDoc;
        private ToolStripSeparator toolStripSeparator7;
        private ColumnHeader ch_Comments;
        private TabPage tp_Contacts;
        private Panel p_ContactNotes;
        private Label label6;
        private Button b_ContactsNotesClear;
        private Button b_ContactsNotePad;
        private Button b_ContactsAddNotes;
        private RichTextBox t_ContactNotes;
        private Label label11;
        private TabPage tabPage1;
        private Panel p_Contacts;
        private Panel p_ContractNotes;
        private Button b_ContractClearNote;
        private Button b_ContractNotePad;
        private Button b_ContractAddNote;
        private RichTextBox t_ContractNotes;
        private Label label12;
        private Button b_SelectContact;
        private Button b_NewContact;
        private ImageList il_ContactButtons;
        private Button b_EmailContactGroup;
        private ToolStripButton b_MarkOpen;
        private ToolStripButton b_SelectInvoice;
        private ToolStripDropDownButton tb_DateRange;
        private ToolStripMenuItem mi_CustomRange;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem mi_CurrentRange;
        private ToolStripMenuItem mi_PriorMonth;
        private ToolStripMenuItem mi_TwoMonthsAgoRange;
        private ToolStripMenuItem mi_ThreeMonthsAgoRange;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem mi_InvoiceRange;
        private ContextMenuStrip cm_Charges;
        private ToolStripMenuItem mi_EditCharge;
        private ToolStripMenuItem mi_Unbillable;
        private ToolStripMenuItem mi_EditPayment;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripButton b_ShowUnbillable;
        private ToolStripButton b_Log;
        private ToolStripButton b_ExportInvoice;
        private SaveFileDialog saveFileDialog1;


        #region Init And Display		


		/// <summary>
		/// Shows the window before awaiting Prepare, so the form is visible while data loads. Any
		/// later call finds sManager set and only brings the window forward, so it can return the
		/// instance while the first Prepare is still running.
		/// </summary>
		public static async Task<InvoiceMgr> ShowWindow(ConnMgr inConnMgr)
		{
			if (sManager == null)
			{
				sManager = new InvoiceMgr(inConnMgr);
				sManager.FormClosed += SManager_FormClosed;
				sManager.Show();
				await sManager.Prepare();
			}
			sManager.BringToFront();
			return sManager;
		}


		/// <summary>
		/// Clearing the static reference lets the next ShowWindow build a fresh form instead of
		/// reusing a closed one.
		/// </summary>
		private static void SManager_FormClosed(object sender, FormClosedEventArgs e)
		{
			sManager = null;
		}


		/// <summary>
		/// Reads the fringe rows of the new charge and creates one custom checklist item on the
		/// charge for each qualifying row, referencing that fringe type row. Null arguments or a
		/// null table end the call silently, and any exception is logged and not rethrown.
		/// </summary>
		public static async Task ChargeCreated(ConnMgr inConnMgr, PrimaryKey inChargeKey)
		{
			if (inConnMgr == null || inChargeKey == null) return;
			try
			{
				DataTable fringes = DocIndex.GetFringeDetails(inConnMgr, PrimaryKey.EOwner.eCharge, inChargeKey);
				if (fringes == null) return;
				foreach (DataRow row in fringes.Rows)
				{
					// Options is unboxed as long and narrowed to int, and only its lowest bit is
					// tested. Rows that already have a DocKey get no checklist item.
					if (((int)(long)row["Options"] & 1) != 0 && row.IsNull("DocKey"))
					{
						await DynamicChecklist.CreateCustomChecklistItem(inConnMgr, PrimaryKey.EOwner.eCharge, inChargeKey,
							row["Name"] as string, null, null, PrimaryKey.EOwner.eFringeType, new PrimaryKey(row));
					}
				}
			}
			catch (Exception ex)
			{
				Logger.gLogger.Error(ex, "Could not create checklists for new charge");
			}
		}


		/// <summary>
		/// Finds the non-voided charge linked to the given document and marks Complete every
		/// checklist on that charge that references the given fringe type, noting the user who set
		/// the index. Failures are logged and swallowed.
		/// </summary>
		public static async Task DocumentIndexChanged(ConnMgr inConnMgr, PrimaryKey inTestFringeTypeKey, PrimaryKey inDocKey)
		{
			if (inConnMgr == null || inTestFringeTypeKey == null || inDocKey == null) return;
			try
			{
				// The condition on the documents row comes from PrimaryKey.WhereClauseForTable,
				// and AddWhereParms on the document key fills its parameters; the charge join and
				// the Voided flag use the separate named parameters that follow.
				string lSQL = "SELECT charges.PK_Index FROM documents " +
					"INNER JOIN charges ON charges.RefOwner=@RefOwner AND charges.Reference=documents.Owner2Key AND documents.Owner2=@RefOwner " +
					"WHERE charges.Voided=@Voided AND " + PrimaryKey.WhereClauseForTable("documents");
				Query lQuery = new Query(inConnMgr, lSQL, "testfringe");
				inDocKey.AddWhereParms(lQuery);
				lQuery.AddInputParameter("@FK_Documents", inDocKey);
				lQuery.AddInputParameter("@Voided", false);
				lQuery.AddInputParameter("@RefOwner", 8);
				DataTable table = lQuery.Run();
				lQuery.Close();
				// Only one matching charge is acted on. With none, or with two charges that both
				// match the document, the method returns and completes nothing.
				if (table.Rows.Count != 1) return;
				DataRow row = table.Rows[0];
				var checklists = await DynamicChecklist.GetDynamicChecklistByReference(inConnMgr, PrimaryKey.EOwner.eCharge,
					new PrimaryKey(row), PrimaryKey.EOwner.eFringeType, inTestFringeTypeKey);
				foreach (DynamicChecklist checklist in checklists)
				{
					await checklist.SetStatus(inConnMgr, DynamicChecklist.EStatus.eComplete,
						"Auto-completed when document index set by " + inConnMgr.UserName);
				}
				// The database change happens whether or not a window is open; only the on-screen
				// checklist refresh depends on sManager.
				if (sManager != null) sManager.UpdateChecklist();
			}
			catch (Exception ex)
			{
				Logger.gLogger.Error(ex, "Could not update checklists for doc index change");
			}
		}


        /// <summary>
        /// Stays true until Prepare has loaded everything, and is cleared just before the update
        /// thread starts.
        /// </summary>
        bool mLoading = true;
        /// <summary>
        /// Sets up the controls and wiring only, with no data loading, which Prepare does. Each
        /// NotesManager gets a callback that supplies the key of the charge, contact, contract or
        /// invoice that a new note should attach to.
        /// </summary>
        public InvoiceMgr(ConnMgr inConnMgr)
        {
            InitializeComponent();
            lv_Charges.Columns.Add("Examiner", 150);
            MainForm.TerminationNotification += MainForm_TerminationNotification;

            mConnMgr = inConnMgr;


            // Moves each tool strip back to the container position saved under the named setting,
            // so the layout carries over between sessions.
            RestoreToolStripParent(ts_Charges, "TS_CHARGES_PARENT");
            RestoreToolStripParent(ts_Invoices, "TS_INVOICES_PARENT");

            new MultiSorter(lv_Charges, 1, new DateSorter(1), 2, new StringSorter());
            new MultiSorter(lv_InvoiceCharges, 1, new DateSorter(0), 1, new StringSorter());

            // Text typed in the search box is passed to DoSearch.
            new SearchManager(t_Search, 1).DoSearch = DoSearch;

            mCharges = new List<Charge>();

            mNotes = new NotesManager(mConnMgr, PrimaryKey.EOwner.eCharge,
                GetKeyForNewNote, Notes.EPerms.eFullControl,
                this, t_Note, p_Notes,
                b_AddNote, b_ClearNoteText, true);
            mNotes.NoteFormat = NotesManager.ENoteFormat.eSimple;

            mContactNotes = new NotesManager(mConnMgr, PrimaryKey.EOwner.eContact,
                GetKeyForNewContactNote, Notes.EPerms.eFullControl,
                this, t_ContactNotes, p_ContactNotes,
                b_ContactsAddNotes, b_ContactsNotesClear, true);
            mContactNotes.NoteFormat = NotesManager.ENoteFormat.eSimple;

            mContractNotes = new NotesManager(mConnMgr, PrimaryKey.EOwner.eContract,
                GetKeyForNewContractNote, Notes.EPerms.eFullControl,
                this, t_ContractNotes, p_ContractNotes,
                b_ContractAddNote, b_ContractClearNote, true);
            mContractNotes.NoteFormat = NotesManager.ENoteFormat.eSimple;


            mInvoiceNotes = new NotesManager(mConnMgr, PrimaryKey.EOwner.eInvoice,
                GetKeyForNewInvoiceNote, Notes.EPerms.eFullControl,
                this, t_InvoiceNote, p_InvoiceNotes,
                b_AddInvoiceNote, b_ClearInvoiceNoteText, true);
            mInvoiceNotes.NoteFormat = NotesManager.ENoteFormat.eSimple;



            // Places the checklist 5 pixels below its label and lets it fill the rest of the tab.
            // For example, a label at Y=100 with height 20 puts the control at Y=125, with a
            // height of the tab height minus 125.
            mChecklist = new ChecklistUserControl(mConnMgr, PrimaryKey.EOwner.eCharge, null);
            mChecklist.Location = new Point(3, l_Checklist.Location.Y + l_Checklist.Size.Height + 5);
            mChecklist.Size = new Size(tp_Charge.Width - 6, tp_Charge.Height - mChecklist.Location.Y);
            mChecklist.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            tp_Charge.Controls.Add(mChecklist);

            // The same layout as the charge checklist, applied to the invoice tab under its own
            // label.
            mInvoiceChecklist = new ChecklistUserControl(mConnMgr, PrimaryKey.EOwner.eInvoice, null);
            mInvoiceChecklist.Location = new Point(3, l_InvChecklist.Location.Y + l_InvChecklist.Size.Height + 5);
            mInvoiceChecklist.Size = new Size(tp_Invoice.Width - 6, tp_Invoice.Height - mInvoiceChecklist.Location.Y);
            mInvoiceChecklist.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            tp_Invoice.Controls.Add(mInvoiceChecklist);
		}


		/// <summary>
		/// When the application terminates, the update thread is asked to cancel and the call waits
		/// for it to stop.
		/// </summary>
		private void MainForm_TerminationNotification()
        {
            if (mInvoiceThread != null)
            {
                mInvoiceThread.Cancel = true;
                mInvoiceThread.CancelWait();
            }
        }
		

		private void InvoiceMgr_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Takes a local copy of the field so the null check and the calls below act on the
			// same thread object. Exceptions are swallowed so the form still closes if
			// cancellation fails.
			VALMEMEXThread lThread = mInvoiceThread;
			if (lThread != null)
			{
				try
				{
					lThread.Cancel = true;
					lThread.CancelWait();
				}
				catch { }
			}
		}


		/// <summary>
		/// A linear scan that compares keys with ==. It returns null when no loaded charge has the
		/// key.
		/// </summary>
		protected Charge GetCharge(PrimaryKey inChargeKey)
        {
            foreach (var charge in mCharges)
            {
                if (charge.Key == inChargeKey) return charge;
            }
            return null;
        }

		protected void AddCharge(Charge inCharge)
        {
			mCharges.Add(inCharge);
		}



		/// <summary>
		/// Forces the charge checklist control to reload its items. DocumentIndexChanged calls this
		/// after completing items in the database.
		/// </summary>
		protected void UpdateChecklist()
        {
            mChecklist.ChecklistMgr.ForceUpdateCL();
        }


        /// <summary>
        /// Handles only charge-owned checklists. It reloads the matching loaded charge so the
        /// charge reflects the checklist change, and ignores keys that are not in mCharges.
        /// </summary>
        private void ChecklistUpdated(DynamicChecklistMgr inManager, DynamicChecklistItem inItem)
        {
            if (inManager.Owner != PrimaryKey.EOwner.eCharge) return;
            Charge charge = mCharges.FirstOrDefault(c => c.Key == inManager.OwnerKey);
            if (charge == null) return;
            charge.Reload();
        }


        /// <summary>
        /// Empty text restores the full list through UpdateChargeList. Otherwise the match is a
        /// case-insensitive substring test against Comments, Comments2 or the invoice number. For
        /// example, "inv-12" matches a charge on invoice "INV-1203". Charge objects are added
        /// directly as list items, which is what lets SelectedCharges cast them back.
        /// </summary>
        private void DoSearch(object inSearchField, string inText)
        {
            lv_Charges.Items.Clear();
            if (string.IsNullOrEmpty(inText))
            {
                UpdateChargeList();
                return;
            }
            inText = inText.ToLower();
            foreach (Charge charge in mCharges)
            {
                bool found = false;
                if (charge.Comments.ToLower().Contains(inText)) found = true;
                if (charge.Comments2 != null && charge.Comments2.ToLower().Contains(inText))
                {
                    found = true;
                }
                else if (charge.Invoice != null && charge.Invoice.Number.ToLower().Contains(inText))
                {
                    found = true;
                }
                if (found) lv_Charges.Items.Add(charge);
            }
        }


        /// <summary>
        /// The default range runs two months back from today, so on 15 May it covers 15 Mar to 15
        /// May. Clients load first. Invoices and both checklists then start together, and
        /// BuildClientList waits for the invoices because a client with invoices counts as open.
        /// </summary>
        protected async Task Prepare()
        {
            mFilterDateStart = DateTime.Today.AddMonths(-2);
            mFilterDateEnd = DateTime.Today;
            tb_DateRange.Text = mFilterDateStart.ToShortDateString() + "-" + mFilterDateEnd.ToShortDateString();
            await LoadClients();

            var invoices = LoadInvoices();

            var prep3 = mChecklist.Prepare(this, mNotes);
            var prep4 = mInvoiceChecklist.Prepare(this, mInvoiceNotes);

            await invoices;

            BuildClientList();

            // Uses the client that BuildClientList selected.
            await LoadContracts(((PKListItem)cb_Clients.SelectedItem).Key);

            // Charges start loading while the checklists finish preparing.
            var getCharges = LoadCharges(true);

            await prep3;
            // The handler is attached only after the charge checklist is prepared, so it does not
            // fire during setup.
            mChecklist.ChecklistMgr.ChecklistUpdatedNotification += ChecklistUpdated;

            await prep4;

            
            // The invoices task has already finished, so awaiting it again returns at once. Both
            // loads must finish before MapChargesToInvoices pairs charges with invoices.
            await invoices;
            await getCharges;

            MapChargesToInvoices();

            mLoading = false;
            // The update thread starts only once loading is done, so UpdateInvoices runs against
            // fully populated lists.
            mInvoiceThread = new VALMEMEXThread(UpdateInvoices, "Update Invoices", mConnMgr);
            mInvoiceThread.Start();
        }

        /// <summary>
        /// Keeps the client that is currently selected. Only when nothing is selected does it fall
        /// back to the key saved under INVMGR_LASTCLIENT. A client is listed only if it is open,
        /// meaning it has a positive open charge count or at least one loaded invoice.
        /// </summary>
        private void BuildClientList()
        {
            PrimaryKey lastKey = cb_Clients.SelectedIndex >= 0 ? ((PKListItem)cb_Clients.SelectedItem).Key : null;
            cb_Clients.Items.Clear();
            PKListItem selectedItem = null;
            string lastSelected = mConnMgr.ReadLocalSetting("INVMGR_LASTCLIENT");
            if (lastKey == null)
            {
                lastKey = lastSelected != null ? new PrimaryKey(lastSelected) : null;
            }
            foreach (PKListItem ci in mAllClients)
            {
                // Tag was stored by LoadClients as a boxed long, so it must be unboxed as long.
                bool isOpen = (long)ci.Tag > 0;
                if (!isOpen && mInvoices != null)
                {
                    foreach (Invoice invoice in mInvoices)
                    {
                        if (invoice.Client == ci.Key)
                        {
                            isOpen = true;
                            break;
                        }
                    }
                }
                if (isOpen)
                {
                    cb_Clients.Items.Add(ci);
                    if (selectedItem == null && lastKey != null && lastKey == ci.Key)
                    {
                        selectedItem = ci;
                    }
                }
            }
            // If the remembered client is not among the open clients, the first listed client is
            // selected.
            if (selectedItem == null)
            {
                cb_Clients.SelectedIndex = 0;
            }
            else
            {
                cb_Clients.SelectedItem = selectedItem;
            }
        }

        
        /// <summary>
        /// Loads clients whose status is at or above Pending and below Inactive. For each one the
        /// query counts its contracts below Completed and its unpaid charges ordered within the
        /// filter range. The query starts before mAllClients is reset and is awaited afterwards.
        /// </summary>
        private async Task LoadClients()
        {
            string lSQL = "SELECT clients.PK_Index, clients.Name, divisions.Prefix, divisions.Subcontractor," +
                "(SELECT COUNT(*) FROM contracts WHERE FK_Clients=clients.PK_Index AND contracts.Status<@ContractStatus) AS ContractCount," +
                "(SELECT COUNT(*)\t\t" +
                "FROM charges\t\t" +
"WHERE charges.OrderDate>=@OpenChargesStart AND charges.OrderDate<=@OpenChargesEnd\t\t" +
"  AND charges.FK_Clients=clients.PK_Index AND charges.Paid=@Paid " +
" " +
                ") AS OpenChargeCount " +
"FROM clients INNER JOIN divisions ON divisions.PK_Index=clients.FK_Divisions " +
"WHERE clients.Status<@Status AND clients.Status>=@Active " +
"ORDER BY Name";

            Query lQuery = new Query(mConnMgr, lSQL, "clients");
            lQuery.AddInputParameter("@Paid", false);
            lQuery.AddInputParameter("@OpenChargesStart", mFilterDateStart);
            lQuery.AddInputParameter("@OpenChargesEnd", mFilterDateEnd);
            lQuery.AddInputParameter("@InvoiceStatus", (int)Invoice.EStatus.Voided);

            lQuery.AddInputParameter("@ContractStatus", Contract.EStatus.eCompleted);
            lQuery.AddInputParameter("@Status", Client.EStatus.eInactive);
            lQuery.AddInputParameter("@Active", Client.EStatus.ePending);
            Task<DataTable> run = lQuery.RunAsync();
            mAllClients = new List<PKListItem>();
            DataTable table = await run;
            lQuery.Close();
            foreach (DataRow row in table.Rows)
            {

                // Clients with no contracts below Completed are left out entirely.
                if ((long)row["ContractCount"] == 0) continue;

                string lName = row["Name"] as string;
                if (Query.ExtractBool(row, "Subcontractor", false))
                {
                    // Subcontractor clients show their division prefix, giving "Name (Prefix)", so
                    // same-named clients can be told apart.
                    lName = $"{lName} ({row["Prefix"]})";
                }
                PKListItem ci = new PKListItem(row, lName);
                ci.Tag = (long)row["OpenChargeCount"];
                mAllClients.Add(ci);
            }
        }


        /// <summary>
        /// Widens the filter range to cover the current invoice. For example, a filter of 15 Mar to
        /// 15 May with an invoice running 1 Feb to 28 Feb queries 1 Feb to 15 May. The list
        /// includes contracts below Completed, plus any contract whose end date falls in that
        /// range.
        /// </summary>
        private async Task LoadContracts(PrimaryKey inClientKey)
        {

            DateTime startDate = mFilterDateStart;
            DateTime endDate = mFilterDateEnd;

            if (mCurrentInvoice != null)
            {
                if (mCurrentInvoice.StartDate < startDate)
                {
                    startDate = mCurrentInvoice.StartDate;
                }
                if (mCurrentInvoice.EndDate > endDate)
                {
                    endDate = mCurrentInvoice.EndDate;
                }
            }


            string lSQL =  "SELECT PK_Index, Name, Status FROM contracts " +
                "WHERE FK_Clients=@FK_Clients " +
                "AND (Status<@Status " +
                "   OR (EndDate>=@StartDate AND EndDate<=@EndDate)) " +
                "ORDER BY Name";
            Query lQuery = new Query(mConnMgr, lSQL, "clients");
            lQuery.AddInputParameter("@Status", Contract.EStatus.eCompleted);
            lQuery.AddInputParameter("@FK_Clients", inClientKey);
            lQuery.AddInputParameter("@StartDate", startDate);
            lQuery.AddInputParameter("@EndDate", endDate);
            Task<DataTable> run = lQuery.RunAsync();
            cb_Contracts.Items.Clear();
            PKListItem sel = null;
            // The selection prefers the current invoice's contract, then the contract saved under
            // INVMGR_LASTCONTRACT, then the first item. The list is left with no selection when it
            // is empty.
            PrimaryKey lastKey = mCurrentInvoice?.Contract;
            if (lastKey == null)
            {
                string lastContract = mConnMgr.ReadLocalSetting("INVMGR_LASTCONTRACT");
                if (lastContract != null) lastKey = new PrimaryKey(lastContract);
            }
            DataTable table = await run;
            lQuery.Close();
            foreach (DataRow row in table.Rows)
            {
                Contract.EStatus lStatus = (Contract.EStatus)(int)row["Status"];
                string lName = row["Name"] as string;

                // Pending and indefinite contracts are marked with > and < so they stand out
                // in the list.
                if (lStatus == Contract.EStatus.ePending || lStatus == Contract.EStatus.eIndefinite)
                {
                    lName = ">" + lName + "<";
                }
                PKListItem ci = new PKListItem(row, lName);
                cb_Contracts.Items.Add(ci);
                if (sel == null && lastKey != null && lastKey == ci.Key)
                {
                    sel = ci;                   
                }
            }
            if (sel == null)
            {
                cb_Contracts.SelectedIndex = cb_Contracts.Items.Count > 0 ? 0 : -1;
            }
            else
            {
                cb_Contracts.SelectedItem = sel;
            }
        }




        #endregion
        #region Notes

        /// <summary>
        /// A filter invoice, when one is set, takes priority over the invoice being edited. Invoice
        /// notes attach to whichever of the two this returns.
        /// </summary>
        Invoice SelectedInvoice
        {
            get
            {
                if (mFilterInvoice != null) return mFilterInvoice;
                return mCurrentInvoice;
            }
        }

        Charge SelectedCharge
        {
            get
            {
                return mSelectedCharge;
            }
        }

        /// <summary>
        /// Copies the selection into a new list, so callers can change the list view while they
        /// iterate. The cast works only because every item in lv_Charges is a Charge.
        /// </summary>
        List<Charge> SelectedCharges
        {
            get
            {
                List<Charge> lCharges = new List<Charge>(lv_Charges.SelectedItems.Count);
                lCharges.AddRange(lv_Charges.SelectedItems.Cast<Charge>());
                return lCharges;
            }
        }

        /// <summary>
        /// Returns null when no charge is selected.
        /// </summary>
        PrimaryKey GetKeyForNewNote(NotesManager inNoteManager)
        {
            
            return SelectedCharge?.Key; 
            
        }


        PrimaryKey GetKeyForNewInvoiceNote(NotesManager inNoteManager)
        {
            return SelectedInvoice?.Key;
        }

        /// <summary>
        /// Returns null when no contact is selected.
        /// </summary>
        PrimaryKey GetKeyForNewContactNote(NotesManager inNoteManager)
        {
            if (mSelectedContact == null) return null;
            return mSelectedContact.Key;
        }


        /// <summary>
        /// New contract notes attach to the contract chosen in the contract combo, or get null when
        /// none is chosen.
        /// </summary>
        PrimaryKey GetKeyForNewContractNote(NotesManager inNoteManager)
        {

            PKListItem key = cb_Contracts.SelectedItem as PKListItem;
            if (key?.Key == null) return null;
            return key.Key;
        }

        #endregion
        #region Controls

        /// <summary>
        /// Needs a selected contract. It opens the contact editor owned by that contract, and on
        /// any result except Cancel it adds the new contact to the billing group.
        /// </summary>
        private async void b_NewContact_Click(object sender, EventArgs e)
        {
            PKListItem ci = cb_Contracts.SelectedItem as PKListItem;
            if (ci?.Key == null) return;
            EditContact ec = new EditContact(mConnMgr, PrimaryKey.EOwner.eContract, ci.Key);
            if (ec.ShowDialog(this) == DialogResult.Cancel) return;
            await AddContactToGroup(ec.ContactKey);
            
        }

        /// <summary>
        /// Each chosen contact is added and awaited in turn, so the first call creates the group
        /// and stores its key before later calls use it.
        /// </summary>
        private async void b_SelectContact_Click(object sender, EventArgs e)
        {
            PKListItem ci = cb_Contracts.SelectedItem as PKListItem;
            if (ci?.Key == null) return;
            var selectCI = new TestContacts(mConnMgr, PrimaryKey.EOwner.eContract, ci.Key, null, AccountingLocalization.s_BillingContacts);
            if (selectCI.ShowDialog(this) == DialogResult.Cancel) return;
            foreach (var item in selectCI.SelectedContacts)
            {
                await AddContactToGroup(item.Key);
            }
        }

        /// <summary>
        /// Creates the billing contact group the first time it is needed, owned by the selected
        /// contract. If no group exists and no contract is selected, it returns without adding
        /// anything.
        /// </summary>
        async Task AddContactToGroup(PrimaryKey inContactKey)
        {
            // If there is no Group, create it first...
            if (mContactGroupKey == null)
            {
                PKListItem item = cb_Contracts.SelectedItem as PKListItem;
                if (item?.Key == null) return;
                mContactGroupKey = await CreateContactGroup(AccountingLocalization.s_BillingContacts, PrimaryKey.EOwner.eContract, item.Key);
            }
               

            string lSQL = "INSERT contactgroup_mems SET FK_ContactGroups=@FK_ContactGroups, FK_Contacts=@FK_Contacts";
            NonQuery lNonQuery = new NonQuery(mConnMgr, lSQL);
            lNonQuery.AddInputParameter("@FK_ContactGroups", mContactGroupKey);
            lNonQuery.AddInputParameter("@FK_Contacts", inContactKey);
            // RunAsync returns the key of the inserted membership row, which LoadContact receives
            // together with the contact key.
            PrimaryKey key = await lNonQuery.RunAsync("contactgroup_mems");
            lNonQuery.Close();
            await LoadContact(inContactKey, key);
        }


        /// <summary>
        /// Inserts a new group row and returns its key. The method does not look for an existing
        /// group; callers use mContactGroupKey for that.
        /// </summary>
        async Task<PrimaryKey> CreateContactGroup(string inName, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            string lSQL = "INSERT contactgroups SET Name=@Name, Owner=@Owner, OwnerKey=@OwnerKey";
            NonQuery lNonQuery = new NonQuery(mConnMgr, lSQL);
            lNonQuery.AddInputParameter("@Name", inName);
            lNonQuery.AddInputParameter("@Owner", inOwner);
            lNonQuery.AddInputParameter("@OwnerKey", inOwnerKey);
            var key = await lNonQuery.RunAsync("contactgroups");
            lNonQuery.Close();
            return key;
        }
        #endregion
    }
}
