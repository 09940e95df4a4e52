/*
 * Hosts the contract editor form for both new and existing contracts. The static factory methods
 * build the form, pick a type-specific user control by contract type and put it in place of the
 * p_CustomContent placeholder, and keep every open form in a shared registry so a contract is
 * edited in only one window. Data flows from the contracts row into the controls through LoadData
 * and back through DoSave. The type-specific control joins in through the Client* delegate fields,
 * which the virtual load, save and update methods call when they are set. A contacts tab lists
 * contract-level and site-level contacts, merging directly owned contacts with linked ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using HQ.ActionSys;
using HQ.Contracts;
using HQ.Data_Access;

using static HQ.DatesSupport;

namespace HQ
{
    public partial class GeneralContract : Form
    {
        /// <summary>
        /// Registry of every open GeneralContract. The two data-loading constructors add to it and
        /// the Closed handler removes from it, and GetWindow searches it by contract key.
        /// </summary>
        private static ArrayList mWindows = new ArrayList();

        /// <summary>
        /// Shared connection used by every query, save and child dialog opened from this form.
        /// </summary>
        internal ConnMgr mConnMgr;
        /// <summary>
        /// Null while the contract is unsaved. DoSave's INSERT branch fills it, and later calls
        /// take the UPDATE branch.
        /// </summary>
        internal PrimaryKey mContractKey;
        /// <summary>
        /// For an existing contract this comes from the row's FK_Clients column in LoadData; for a
        /// new one it comes from the constructor argument.
        /// </summary>
        internal PrimaryKey mClientKey;
        internal Contract.EContractType mContractType;
        internal Contract.EContractOptions mContractOptions;
        /// <summary>
        /// Loaded from the nullable MinRescheduleDays column; null means the column was NULL.
        /// </summary>
        internal int? mReSelfScheduleDays;
        /// <summary>
        /// Loaded from the nullable TSExpirationPeriod column, which is stored as a byte.
        /// </summary>
        internal int? mTSExpirationPeriod;
        /// <summary>
        /// May stay null for a new contract; DoSave then writes CLang.Default's language.
        /// </summary>
        internal CLang mReportLang;

        /// <summary>
        /// Walks the registry in order and returns the first form whose key matches by ==, or null
        /// if there is none.
        /// </summary>
        static public GeneralContract GetWindow(PrimaryKey inKey)
        {
            foreach (GeneralContract window in mWindows)
            {
                if (window.mContractKey == inKey)
                    return window;
            }
            return null;
        }

        /// <summary>
        /// Creates a form for an unsaved contract of the given type, attaches the matching
        /// type-specific control and shows it as an MDI child. The form is shown even when no
        /// control is created.
        /// </summary>
        static public GeneralContract NewContractForm(ConnMgr inConnMgr, PrimaryKey inClientKey, Contract.EContractType inContractType, Form inMDIParent)
        {
            GeneralContract window = new GeneralContract(inConnMgr, inClientKey, inContractType);
            UserControl c = null;
            // Each type-specific control receives the form, the client key and the type. eVendor,
            // and any type not listed, creates no control and leaves the placeholder panel in
            // place.
            switch (inContractType)
            {
                case Contract.EContractType.eSecurity: 
                    c = new SecurityContract(window, inClientKey, inContractType);
                    break;
                case Contract.EContractType.ePolygraph: 
                    c = new PolygraphContract(window, inClientKey, inContractType);
                    break;
                case Contract.EContractType.eTraining: 
                    c = new TrainingContract(window, inClientKey, inContractType);
                    break;
                case Contract.EContractType.eOffice: 
                    c = new OfficeContract(window, inClientKey, inContractType);
                    break;
                case Contract.EContractType.eBadging:
                    c = new BadgingContract(window, inClientKey, inContractType);
                    break;
                case Contract.EContractType.eClearedApplicants:
                    c = new CAContract(window, inClientKey, inContractType);
                    break;
                case Contract.EContractType.eVendor: 
                    break;
            }
            // MoveCustomControls may run only once per form, because it clears p_CustomContent.
            if (c != null)
                window.MoveCustomControls(c, false);
            window.MdiParent = inMDIParent;
            window.Show();
            return window;
        }

        /// <summary>
        /// Opens the editor for a saved contract. It brings an already open form for the same key
        /// to the front instead of loading a second copy.
        /// </summary>
        static public GeneralContract OpenContractForm(ConnMgr inConnMgr, PrimaryKey inContractKey, Form inMDIParent)
        {
            GeneralContract window = GetWindow(inContractKey);
            if (window != null)
            {
                window.BringToFront();
                return window;
            }

            // The contract type is read by itself first, because it decides which custom control
            // to build before the form loads its data.
            Contract.EContractType type = (Contract.EContractType) Query.QuickQuery(inConnMgr, inContractKey, "contracts", "ContractType", (byte) 0xff);

            // This constructor runs LoadData, so the form's fields are filled before the custom
            // control is created.
            window = new GeneralContract(inConnMgr, inContractKey);
            UserControl c = null;
            switch (type)
            {
                case Contract.EContractType.eSecurity: 
                    c = new SecurityContract(window, inContractKey);
                    break;
                case Contract.EContractType.ePolygraph: 
                    c = new PolygraphContract(window, inContractKey);
                    break;
                case Contract.EContractType.eTraining: 
                    c = new TrainingContract(window, inContractKey);
                    break;
                case Contract.EContractType.eOffice: 
                    c = new OfficeContract(window, inContractKey);
                    break;
                case Contract.EContractType.eBadging:
                    c = new BadgingContract(window, inContractKey);
                    break;
                case Contract.EContractType.eClearedApplicants:
                    c = new CAContract(window, inContractKey);
                    break;
                case Contract.EContractType.eVendor:
                    break;
            }
            if (c != null)
                window.MoveCustomControls(c, false);
            window.MdiParent = inMDIParent;
            window.Show();
            return window;
        }

        /// <summary>
        /// Runs the clone dialog and, unless it is cancelled, opens the contract whose key the
        /// dialog reports as a normal edit form.
        /// </summary>
        static public GeneralContract CloneContract(ConnMgr inConnMgr, PrimaryKey inContractKey, Form inMDIParent)
        {
            HQ.Contracts.CloneContract dlg = new HQ.Contracts.CloneContract(inConnMgr, inContractKey);
            if (dlg.ShowDialog() == DialogResult.Cancel)
                return null;

            return OpenContractForm(inConnMgr, dlg.ContractKey, inMDIParent);
        }


        /// <summary>
        /// Parameterless constructor. It does not call InitializeComponent and does not add the
        /// form to the registry.
        /// </summary>
        protected GeneralContract()
        {
            // Our contact sorter
            StringSorter sorter = new StringSorter(lv_Contacts, 1);
        }

        /// <summary>
        /// Constructor for an existing contract. The key has to be set before LoadContactsOptions,
        /// which puts it on the contract root node and uses it to query the sites.
        /// </summary>
        protected GeneralContract(ConnMgr inConnMgr, PrimaryKey inContractKey)
        {
            InitializeComponent();
            mWindows.Add(this);

            // Our contact sorter
            StringSorter sorter = new StringSorter(lv_Contacts, 1);

            mConnMgr = inConnMgr;
            mContractKey = inContractKey;

            LoadContactsOptions();
            // LoadData sets its own "Edit Contract (type)" title. The line after it runs last, so
            // the title the user sees is "Edit Contract: " followed by the name.
            LoadData();
            Text = "Edit Contract: " + t_Name.Text;
        }

        /// <summary>
        /// Constructor for a new contract. Because the key is null, LoadContactsOptions adds only
        /// the contract root node, and PrepareForNew fills the defaults from the client.
        /// </summary>
        protected GeneralContract(ConnMgr inConnMgr, PrimaryKey inClientKey, Contract.EContractType inContractType)
        {
            InitializeComponent();
            mWindows.Add(this);

            // Our contact sorter
            StringSorter sorter = new StringSorter(lv_Contacts, 1);

            mConnMgr = inConnMgr;
            mContractKey = null;
            mClientKey = inClientKey;

            LoadContactsOptions();
            PrepareForNew(inContractType);
        }


        #region Properties
        public string ContractName
        {
            get { return t_Name.Text; }
        }

        public PrimaryKey ContractKey
        {
            get { return mContractKey; }
        }
        
        public string BillingNum
        {
            get { return t_BillingNum.Text; }
        }

        /// <summary>
        /// Returns null when the start-date picker's checkbox is cleared, so an unchecked start
        /// date is saved as NULL.
        /// </summary>
        public DateTime? ContractStart
        {
            get
            {
                // If we're not using a StartDate, return null.  This is an optional field...
                if (!dt_StartDate.Checked)
                    return null;
                return dt_StartDate.Value;
            }
        }
        /// <summary>
        /// Returns null only for an indefinite status. Otherwise it returns the end picker's value
        /// whether or not that picker is enabled.
        /// </summary>
        public DateTime? ContractEnd
        {
            get 
            {
                // We don't allow a EndDate if then contract is indefinite...
                if (ContractStatus == Contract.EStatus.eIndefinite)
                    return null;
                return dt_EndDate.Value; 
            }
        }

        /// <summary>
        /// The status list is offset by one against the enum: index 1 maps to value 0 and index 2
        /// to value 1. The index-0 entry maps to (EStatus)(-1). LoadData and DoSave use the same
        /// offset.
        /// </summary>
        public Contract.EStatus ContractStatus
        {
            get { return (Contract.EStatus) (cb_Status.SelectedIndex - 1); }
        }

        public Contract.EContractType ContractType
        {
            get { return mContractType; }
        }

        public Contract.EContractOptions ContractOptions
        {
            get { return mContractOptions; }
        }

        /// <summary>
        /// Casts the selected combo item to PKListItem. The "&lt;same as client&gt;" entry carries
        /// a null key, so this returns null for it.
        /// </summary>
        public PrimaryKey Division
        {
            get { return ((PKListItem) cb_Division.SelectedItem).Key; }
        }

        /// <summary>
        /// Returns an empty string for the "&lt;same as client&gt;" entry; otherwise it returns the
        /// selected item's text.
        /// </summary>
        public string DivisionName
        {
            get
            {
                if (Division == null)
                    return "";
                return ((PKListItem) cb_Division.SelectedItem).Text;
            }
        }

        #endregion

        #region Virtual Methods
        /// <summary>
        /// Sets the type and title, then reads the client's BillingID from its clients row to
        /// prefill the billing number. It expects that row to exist, because it indexes Rows[0]
        /// directly.
        /// </summary>
        protected virtual void PrepareForNew(Contract.EContractType inContractType)
        {
            mContractType = inContractType;
            Text = string.Format("New Contract ({0})", Contract.ContractType(mContractType));

            string sql = "SELECT BillingID FROM clients WHERE " + PrimaryKey.WhereClause;
            Query clientQ = new Query(mConnMgr, sql, "clients");
            mClientKey.AddWhereParms(clientQ);
            DataTable tbl = clientQ.Run();
            clientQ.Close();

            DataRow row = tbl.Rows[0];
            t_BillingNum.Text = row["BillingID"] as string;
            // Index 0 is the first status entry, which ContractStatus maps to (EStatus)(-1).
            cb_Status.SelectedIndex = 0;

            // A null key means the division list offers only active divisions and selects "<same
            // as client>".
            LoadDivisions(null);
        }

        /// <summary>
        /// Extension point: by default it passes the loaded contracts row to the ClientPerformLoad
        /// hook, if one is set.
        /// </summary>
        protected virtual void PerformLoad(DataRow inRow)
        {
            if (ClientPerformLoad != null)
                ClientPerformLoad(inRow);
        }

        /// <summary>
        /// Reads the contract row and copies its columns into the controls and fields, then lets
        /// the type-specific hook read the same row. It expects exactly the row for mContractKey to
        /// exist.
        /// </summary>
        protected virtual void LoadData()
        {
            string sql = "SELECT * FROM contracts WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, sql, "contracts");
            mContractKey.AddWhereParms(q);
            DataTable tbl =  q.Run();
            q.Close();

            DataRow row = tbl.Rows[0];
            t_Name.Text = row["Name"] as string;
            t_Descr.Text = row[ "Descr" ] as string;
            t_BillingNum.Text = row[ "BillingID" ] as string;
            t_ContractNum.Text = row["Number"] as string;

            mClientKey = new PrimaryKey(row, "FK_Clients", PrimaryKey.EOwner.eUnknown);

            mReportLang = CLang.GetLanguage((CLang.ELang) (int) row["ReportLang"]);

            // When a date column is NULL, the picker keeps its default value. For the start date,
            // the picker's checkbox state is not changed here.
            if (!row.IsNull("StartDate")) 
            {
                dt_StartDate.Value = (DateTime) row[ "StartDate" ];
            }
            if (!row.IsNull("EndDate")) 
            {
                dt_EndDate.Value = (DateTime) row[ "EndDate" ];
            }
            // Example: a stored Status of 0 selects list index 1. The end-date picker is disabled
            // only when the status is eIndefinite.
            Contract.EStatus status = (Contract.EStatus) (int) row[ "Status" ];
            cb_Status.SelectedIndex = (int) status + 1;

            dt_EndDate.Enabled = (status != Contract.EStatus.eIndefinite);

            // The column types differ from the enum casts: ContractType is unboxed as a byte, and
            // ContractOptions as a long, then narrowed to int.
            mContractType = (Contract.EContractType) (byte) row["ContractType"];
            mContractOptions = (Contract.EContractOptions) (int) (long) row[ "ContractOptions" ];
            mReSelfScheduleDays = row.IsNull("MinRescheduleDays") ? null : (int?) row["MinRescheduleDays"];
            mTSExpirationPeriod = row.IsNull("TSExpirationPeriod") ? null : (int?) (byte) row["TSExpirationPeriod"];

            Text = string.Format("Edit Contract ({0})", Contract.ContractType(mContractType));

            // Passing the current division key keeps that division in the list even if it has
            // since become inactive.
            LoadDivisions(row.IsNull("FK_Divisions") ? null : new PrimaryKey(row, "FK_Divisions", PrimaryKey.EOwner.eUnknown));

            // Runs last, so the type-specific hook sees a form that is already filled.
            PerformLoad(row);
        }

        /// <summary>
        /// Appends one row per site of this contract to the list view the caller supplies, without
        /// clearing it first. Inactive sites are grayed. It needs a saved contract, because it
        /// reads mContractKey.Index.
        /// </summary>
        internal virtual void LoadSites(ListView lv_Sites)
        {
            string sql = "SELECT sites.PK_Index, sites.Name, PIN, sites.Status, BillingID, divisions.Name AS Division,StartDate_, EndDate_ " + 
                            "FROM sites LEFT JOIN divisions ON sites.FK_Divisions=divisions.PK_Index " + 
                            "WHERE FK_Contracts=@FK_Contracts";
            Query q = new Query(mConnMgr, sql, "sites");
            q.AddInputParameter("@FK_Contracts", mContractKey.Index);
            DataTable tbl =  q.Run();
            q.Close();

            lv_Sites.BeginUpdate();
            foreach (DataRow row in tbl.Rows)
            {
                PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                Site.EStatus status = (Site.EStatus) (int) row[ "Status" ];
                string statusStr = HQ.Site.Status(status);

                // A NULL start or end date becomes an empty cell. Otherwise the date is shown in
                // the short date format.
                string s1 = row.IsNull("StartDate_") ? "" : ((DateTime) row["StartDate_"]).ToShortDateString();
                string s2 = row.IsNull("EndDate_") ? "" : ((DateTime) row["EndDate_"]).ToShortDateString();

                string[] colums = {
                    row[ "Name" ] as string, 
                    row[ "PIN" ] as string, 
                    row[ "BillingID" ] as string, 
                    statusStr, 
                    s1, 
                    s2, 
                    row.IsNull("Division") ? "" : row["Division"] as string};
                PKListItem item = new PKListItem(key, colums);
                if (status == HQ.Site.EStatus.eInactive)
                    item.ForeColor = Color.Gray;
                lv_Sites.Items.Add(item);
            }
            lv_Sites.EndUpdate();
        }

        /// <summary>
        /// Rebuilds the division combo. The first entry is "&lt;same as client&gt;" with a null
        /// key, followed by the active divisions sorted by name, plus the given division if it is
        /// inactive.
        /// </summary>
        private void LoadDivisions(PrimaryKey inDivisionKey)
        {
            cb_Division.Items.Clear();

            string sql = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active";
            // We need to handle an edge case: if the current division is now inactive, include it in the list, too, but still default to "same as client".
            if (inDivisionKey != null)
                sql += " OR PK_Index=@DivKey";
            sql += " ORDER BY Name";

            Query q = new Query(mConnMgr, sql, "divisions");
            q.AddInputParameter("@Active", true);
            if (inDivisionKey != null)
                q.AddInputParameter("@DivKey", inDivisionKey);

            DataTable tbl = q.Run();
            q.Close();

            // This entry stays selected unless a loaded row's key equals inDivisionKey. For
            // example, with key 7 and a matching row, the row with key 7 is selected instead.
            PKListItem pkListSelection = new PKListItem((PrimaryKey)null, "<same as client>");
            cb_Division.Items.Add(pkListSelection);

            foreach (DataRow row in tbl.Rows)
            {
                PKListItem pkListItem = new PKListItem(row, row["Name"] as string);
                cb_Division.Items.Add(pkListItem);
                if ((inDivisionKey != null) && (pkListItem.Key == inDivisionKey))
                    pkListSelection = pkListItem;
            }

            cb_Division.SelectedItem = pkListSelection;
        }

        /// <summary>
        /// Extension point called with an EditSite window. By default it forwards to the
        /// ClientUpdate hook, if one is set.
        /// </summary>
        internal virtual void Update(EditSite inSiteWindow)
        {
            if (ClientUpdate != null)
                ClientUpdate(inSiteWindow);
        }
        #endregion

        #region Client Delegates
        /// <summary>
        /// Hooks a type-specific control can set to join in loading, saving and site updates
        /// without subclassing the form. Any hook left null is skipped.
        /// </summary>
        internal delegate void PerformLoadDelegate(DataRow inRow);
        internal delegate string ClientAddForSaveDelegate(string sql);
        internal delegate void SetupParmsForSaveDelegate(NonQuery q);
        internal delegate bool DoSaveDelegate();
        internal delegate void UpdateDelegate(EditSite inSiteWindow);

        internal PerformLoadDelegate   ClientPerformLoad;
        internal UpdateDelegate        ClientUpdate;
        internal ClientAddForSaveDelegate ClientAddForSave;
        internal SetupParmsForSaveDelegate ClientSetupParmsForSave;
        internal DoSaveDelegate        ClientDoSave;
        #endregion


        /// <summary>
        /// Puts the given control where the placeholder panel was: same parent, size and location,
        /// anchored on all four sides so it resizes with the tab. The panel is then removed and the
        /// field cleared, so a second call would fail on the null panel.
        /// </summary>
        protected void MoveCustomControls(Control inContainer, bool inDeleteContainer)
        {
            if (inContainer.Parent != null)
                inContainer.Parent.Controls.Remove(inContainer);
            inContainer.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom);
            inContainer.Size = p_CustomContent.Size;
            inContainer.Location = p_CustomContent.Location;
            p_CustomContent.Parent.Controls.Add(inContainer);
            p_CustomContent.Parent.Controls.Remove(p_CustomContent);
            p_CustomContent = null;
        }

        /// <summary>
        /// Lets the hook append to the SQL while it still ends in the SET list. The WHERE clause is
        /// added afterwards, so the hook's text must continue the column assignments.
        /// </summary>
        virtual protected string AddForSave(string sql)
        {
            // This is a chance to handle any subclass-specific features.
            if (ClientAddForSave != null)
                sql = ClientAddForSave(sql);
            return sql;
        }

        /// <summary>
        /// Runs after the base parameters and before the date parameters, so the hook adds values
        /// for whatever columns AddForSave put in the SQL.
        /// </summary>
        virtual protected void SetupParmsForSave(NonQuery q)
        {
            if (ClientSetupParmsForSave != null)
                ClientSetupParmsForSave(q);
        }

        /// <summary>
        /// Writes the base contract columns with one SET-style statement, using INSERT when there
        /// is no key and UPDATE with a key WHERE clause otherwise. It then records an event and a
        /// client history entry, refreshes an open EditClient for the client, and finally runs
        /// ClientDoSave. It returns true when that hook is absent, otherwise the hook's result.
        /// </summary>
        internal virtual bool DoSave()
        {
            // INSERT or UPDATE?
            string sql = (mContractKey == null ? "INSERT" : "UPDATE");
            sql += " contracts SET Name=@Name, Number=@Number, BillingID=@BillingID, Descr=@Descr, StartDate=@StartDate, EndDate=@EndDate, FK_Clients=@FK_Clients, Status=@Status, FK_Divisions=@FK_Divisions, ContractType=@ContractType, ContractOptions=@ContractOptions, ReportLang=@ReportLang";
            sql = AddForSave(sql);
            if (mContractKey != null) 
                sql += " WHERE " + PrimaryKey.WhereClause;

            // Uses the same offset-by-one mapping as ContractStatus. The value decides below
            // whether EndDate is saved as NULL.
            Contract.EStatus realStatus = (Contract.EStatus) (cb_Status.SelectedIndex - 1);

            NonQuery q = new NonQuery(mConnMgr, sql);
            q.AddInputParameter("@Name", t_Name.Text);
            q.AddInputParameter("@ContractType", (int) mContractType);
            q.AddInputParameter("@ContractOptions", (int) mContractOptions);
            q.AddInputParameter("@ReportLang", mReportLang?.Lang ?? CLang.Default.Lang);
            q.AddInputParameter("@Number", t_ContractNum.Text);
            q.AddInputParameter("@BillingID", t_BillingNum.Text);
            q.AddInputParameter("@Descr", t_Descr.Text);
            q.AddInputParameter("@FK_Clients", mClientKey);
            q.AddInputParameter("@Status", (int) realStatus);
            // The "<same as client>" entry has a null key, so FK_Divisions is written as null for
            // it.
            q.AddInputParameter("@FK_Divisions", ((PKListItem) cb_Division.SelectedItem).Key);

            SetupParmsForSave(q);

            // The following are nullable...
            if (!dt_StartDate.Checked)
                q.AddInputParameter("@StartDate", (PrimaryKey) null);
            else
                q.AddInputParameter("@StartDate", dt_StartDate.Value);
            if (realStatus == Contract.EStatus.eIndefinite)
                q.AddInputParameter("@EndDate", (PrimaryKey) null);
            else
                q.AddInputParameter("@EndDate", dt_EndDate.Value);

            Event e = null;
            // On insert, the value Run returns becomes mContractKey, so the event below and any
            // later save use the new key.
            if (mContractKey == null)
            {
                mContractKey = q.Run(mContractKey);
                e = new Event(Client.EEvents.eContractCreated, mClientKey);
                Client.AddHistoryEntry(mClientKey, mConnMgr, Client.EEvents.eContractCreated, "Contract Created", t_Name.Text);
            }
            else 
            {
                mContractKey.AddWhereParms(q);
                q.Run();
                e = new Event(Client.EEvents.eContractUpdated, mClientKey);
                Client.AddHistoryEntry(mClientKey, mConnMgr, Client.EEvents.eContractUpdated, "Contract Updated", t_Name.Text);
            }
            q.Close();

            // The event is tied to the contract key after the save, so a newly created contract's
            // event already has its key.
            if (e != null)
            {
				e.SetForeignKey(mContractKey, PrimaryKey.EOwner.eContract);
				e.Comments = string.Format("Contract: '{0}'\r\nType: {1}\r\nBy {2}", t_Name.Text, Contract.ContractType(mContractType), mConnMgr.UserName);
				e.Save(mConnMgr);
            }

            EditClient editClient = (EditClient)EditClient.GetWindow(mClientKey);
            if (editClient != null)
                editClient.Update(this);

            // The base row has already been written before this hook runs. A false result here
            // only stops the caller from closing the form.
            return ClientDoSave == null || ClientDoSave();
        }

        /// <summary>
        /// Closes the form with OK only when DoSave succeeds. On failure the form stays open with
        /// the user's edits.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            if (!DoSave())
                return;

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Takes the form out of the registry so GetWindow stops returning it. A closed form is
        /// therefore never brought to the front.
        /// </summary>
        private void EditContract_Closed(object sender, EventArgs e)
        {
            mWindows.Remove(this);
        }

        private void b_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Keeps the end-date picker in step with the status. An indefinite status disables the
        /// picker, matching the NULL EndDate that DoSave writes for that status.
        /// </summary>
        private void cb_Status_SelectedIndexChanged(object sender, EventArgs e)
        {
            Contract.EStatus s = ContractStatus;
            dt_EndDate.Enabled = (s != Contract.EStatus.eIndefinite);
        }

        /// <summary>
        /// The equipment, document, checklist and incident dialogs all need a contract key. An
        /// unsaved contract is saved first, and DoSave's result is not checked before the dialog
        /// opens.
        /// </summary>
        private void mi_EqCheckIn_Click(object sender, EventArgs e)
        {
            if (mContractKey == null)
                DoSave();

            CheckIn_Equipment dlg = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
            dlg.ShowDialog(this);
        }

        private void mi_EqCheckOut_Click(object sender, EventArgs e)
        {
            if (mContractKey == null)
                DoSave();

            CheckOut_Equipment dlg = new CheckOut_Equipment(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
            dlg.ShowDialog(this);
        }

        private void mi_Documents_Click(object sender, EventArgs e)
        {
            if (mContractKey == null)
                DoSave();

            Documents dlg = new Documents(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
            // Unlike the other dialogs this one is modeless, shown with this form as its owner.
            dlg.Show(this);
        }

        private void mi_ChecklistEditor_Click(object sender, EventArgs e)
        {
            // If we don't have a contractKey, this is definitely the first time - save so we can send out sub-windows with a correct key.
            if (mContractKey == null)
                DoSave();

            ChecklistEditor dlg = new ChecklistEditor(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
            dlg.ShowDialog(this);
        }

        private void mi_IncidentReports_Click(object sender, EventArgs e)
        {
            if (mContractKey == null)
                DoSave();

            IncidentReports dlg = new IncidentReports(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Passes the built-in start, end and "Max End Date" entries to the contract dates dialog.
        /// If the dialog is not cancelled, only the start and end dates are copied back into the
        /// pickers.
        /// </summary>
        private void mi_Dates_Click(object sender, EventArgs e)
        {
            List<IDateInfo> dates = new List<IDateInfo>();

            CDateInfo dateStart = new CDateInfo("Start Date", dt_StartDate.Value, "Starting date for the contract", EFlags.eBuiltIn | EFlags.eRequired);
            dates.Add(dateStart);

            CDateInfo dateEnd = new CDateInfo("End Date", dt_EndDate.Value, "Current end date for the contract, not counting option periods", EFlags.eBuiltIn | EFlags.eShowExp);
            dates.Add(dateEnd);

            // This entry starts with no date and is the only one flagged storable.
            CDateInfo dateOptEnd = new CDateInfo("Max End Date", null, "End of option years", EFlags.eBuiltIn | EFlags.eStorable | EFlags.eShowExp);
            dates.Add(dateOptEnd);

			ContractDates dlg = new ContractDates(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey, dates, "Contract Dates", "You may add or modify dates related to this contract.");
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            // The start entry is flagged required, and its CurrentDate is read here without a null
            // check.
            dt_StartDate.Value = dateStart.CurrentDate.Value;
            if (dateEnd.CurrentDate != null)
            {
                dt_EndDate.Checked = true;
                dt_EndDate.Value = dateEnd.CurrentDate.Value;
            }
            else
                dt_EndDate.Checked = false;
        }

        /// <summary>
        /// Builds the location tree: one root node for the contract (its key is null for a new
        /// contract) with one child per site, sorted by site name. Selecting the root at the end
        /// fires AfterSelect, which loads the contacts list.
        /// </summary>
        private void LoadContactsOptions()
        {
            lv_Contacts_Locs.Nodes.Clear();

            PKTreeNode contractNode = new PKTreeNode<Contract>(mContractKey, "Contract-level Contacts");
            contractNode.Expand();
            lv_Contacts_Locs.Nodes.Add(contractNode);

            // If this is a new contract, we have no sites yet.
            if (mContractKey == null)
                return;

            // Get a list of sites associated with this contract...
            string sql = "SELECT sites.Name AS SiteName, sites.PK_Index AS SiteKey FROM sites WHERE sites.FK_Contracts=@FK_Contracts ORDER BY SiteName";
            Query q = new Query(mConnMgr, sql, "sites");
            q.AddInputParameter("@FK_Contracts", mContractKey);
            DataTable tbl = q.Run();
            q.Close();

            foreach (DataRow row in tbl.Rows)
            {
                PKTreeNode<Site> siteNode = new PKTreeNode<Site>(new PrimaryKey(row, "SiteKey", PrimaryKey.EOwner.eUnknown), row["SiteName"] as string);
                contractNode.Nodes.Add(siteNode);
            }

            lv_Contacts_Locs.SelectedNode = contractNode;
        }

        /// <summary>
        /// Maps a tree node's generic type to the owner kind used in contact queries. Any node that
        /// is neither a contract nor a site node maps to eClient.
        /// </summary>
        PrimaryKey.EOwner ContactType(TreeNode lvi)
        {
            if (lvi is PKTreeNode<Contract>)
                return PrimaryKey.EOwner.eContract;
            if (lvi is PKTreeNode<Site>)
                return PrimaryKey.EOwner.eSite;
            return PrimaryKey.EOwner.eClient;
        }

        private void lv_Contacts_Locs_AfterSelect(object sender, TreeViewEventArgs e)
        {
            LoadContacts();
        }

        /// <summary>
        /// Per-row data kept on each contact list item. LinkKey is null for contacts the location
        /// owns directly.
        /// </summary>
        private class ContactData
        {
            public PrimaryKey PhoneNumKey;
            public PrimaryKey LinkKey;
            public ContactLink.EOptions LinkOptions;
        }

        delegate void SetupContactsDelegate(DataTable dt);
        /// <summary>
        /// Adds contact rows to lv_Contacts and skips any contact key already listed. Calls from
        /// another thread are marshalled back to the UI thread first.
        /// </summary>
        private void SetupContacts(DataTable dt)
        {
            if (InvokeRequired)
            {
                SetupContactsDelegate del = new SetupContactsDelegate(SetupContacts);
                Invoke(del, [dt]);
                return;
            }

            b_AddContact.Enabled = true;

            // Append or replace depending on what we have...
            foreach (DataRow row in dt.Rows)
            {
                long contactKey = (long) row["PK_Index"];
                bool found = false;
                // Query rows repeat once per phone number because of the LEFT JOIN, and a contact
                // can come from both the link query and the owner query. Only the first row seen
                // for each contact key is kept, so a contact that is both linked and owned keeps
                // its link data.
                foreach (PKListItem<ContactData> x in lv_Contacts.Items)
                {
                    if (x.Key == contactKey)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    string ph1 = "";
                    if (!row.IsNull("PhoneNumKey"))
                    {
                        // Example: number 5551234, Ext "12" and Descr "Office" give "<formatted
                        // number> x12 (Office)". With no extension the result is "<formatted
                        // number> (Office)".
                        if (row.IsNull("Ext") || ((string)row["Ext"]).Length == 0)
                            ph1 = string.Format("{0} ({1})", PhoneNumFilter.Format(row["Number"] as string), row["Descr"]);
                        else
                            ph1 = string.Format("{0} x{2} ({1})", PhoneNumFilter.Format(row["Number"] as string), row["Descr"], row["Ext"]);
                    }
                    // The first column is left empty because the icon is shown there. The name is
                    // written as "LName, FName".
                    string[] cols2 = { "", string.Format("{0}, {1}", row["LName"], row["FName"]), row.IsNull("Title") ? "" : (string) row["Title"], ph1};
                    PKListItem<ContactData> lvi = new PKListItem<ContactData>(row, cols2);

                    lvi.Data = new ContactData
                    {
                        PhoneNumKey = row.IsNull("PhoneNumKey") ? null : new PrimaryKey(row, "PhoneNumKey"),
                        LinkKey = row.IsNull("LinkKey") ? null : new PrimaryKey(row, "LinkKey"),
                        LinkOptions = (ContactLink.EOptions) (row.IsNull("LinkOptions") ? 0 : (int) row["LinkOptions"])
                    };
                    // Only linked contacts get an icon. Index 5 is the "back.png" key, used for
                    // primary links; index 4 is "arrow.png", used for every other link.
                    if (lvi.Data.LinkKey != null)
                    {
                        if ((lvi.Data.LinkOptions & ContactLink.EOptions.Primary) != 0)
                            lvi.ImageIndex = 5;
                        else // CAUTION: "unrestricted" is deliberately shown the same as "restricted"
                        if ((lvi.Data.LinkOptions & ContactLink.EOptions.Unrestricted) != 0)
                            lvi.ImageIndex = 4;
                        else
                            lvi.ImageIndex = 4;
                    }
                    lv_Contacts.Items.Add(lvi);
                }
            }
        }

        /// <summary>
        /// Clears the contacts list and refills it for the selected location: linked contacts
        /// first, then contacts the location owns directly. This order lets SetupContacts keep link
        /// data for duplicates.
        /// </summary>
        private void LoadContacts()
        {
            lv_Contacts.Items.Clear();

            if (lv_Contacts_Locs.SelectedNode == null)
                return;
            TreeNode lvi = (TreeNode) lv_Contacts_Locs.SelectedNode;

            // Load our contacts from OTHER tables...
            LoadLinkContacts();

            // Depending on which location node is selected, load the correct list...
            PKTreeNode lvi2 = (PKTreeNode) lvi;
            string s = null;
            switch (ContactType(lvi2))
            {
                case PrimaryKey.EOwner.eContract: s = "contacts.FK_Contracts=@Owner"; break;
                case PrimaryKey.EOwner.eSite: s = "contacts.FK_Sites=@Owner"; break;
                case PrimaryKey.EOwner.eClient: s = "contacts.FK_Clients=@Owner"; break;
                default: return;
            }

            // LinkKey and LinkOptions are selected as NULL so that this query returns the same
            // columns as the link query and both can go through SetupContacts.
            string sql =
                "SELECT NULL AS LinkKey, contacts.PK_Index, contacts.LName, contacts.FName, contacts.Title," + 
                    "phonenums.PK_Index AS PhoneNumKey, phonenums.Number, phonenums.Ext, phonenums.Descr," + 
                    "(SELECT COUNT(*) FROM phonenums WHERE phonenums.FK_Contacts=contacts.PK_Index) AS PhoneCount, NULL AS LinkOptions " +
                "FROM contacts " +
                    "LEFT JOIN phonenums ON phonenums.FK_Contacts=contacts.PK_Index " +
                "WHERE contacts.Active=@Active AND " + s + " " +
                "ORDER BY LName, FName, Title";
            Query q = new Query(mConnMgr, sql, "contacts");
            q.AddInputParameter("@Owner", lvi2.Key);
            q.AddInputParameter("@Active", true);
            DataTable tbl =  q.Run();
                q.Close();

            SetupContacts(tbl);
        }

        /// <summary>
        /// Loads the active contacts linked to the selected location through contact_links, matched
        /// on the owner kind and the node's key. It assumes a node is selected; LoadContacts checks
        /// this before calling it.
        /// </summary>
        private void LoadLinkContacts()
        {
            // Depending on which location node is selected, load the correct list...
            PKTreeNode lvi = (PKTreeNode) lv_Contacts_Locs.SelectedNode;
            PrimaryKey.EOwner owner = ContactType(lvi);
            string sql =
                "SELECT contact_links.PK_Index AS LinkKey, contacts.PK_Index, contacts.LName, contacts.FName, contacts.Title," +
                "phonenums.PK_Index AS PhoneNumKey, phonenums.Number, phonenums.Ext, phonenums.Descr," +
                "(SELECT COUNT(*) FROM phonenums WHERE phonenums.FK_Contacts=contacts.PK_Index) AS PhoneCount, LinkOptions " +
                "FROM contact_links " +
                "INNER JOIN contacts ON contact_links.FK_Contacts=contacts.PK_Index " +
                "LEFT JOIN phonenums ON phonenums.FK_Contacts=contacts.PK_Index " +
                "WHERE contacts.Active=@Active AND FO_LinkLoc=@Owner AND FK_LinkLoc=@OwnerKey";
            sql += " ORDER BY LName, FName, Title";
            Query q = new Query(mConnMgr, sql, "contacts");
            q.AddInputParameter("@Owner", (int) owner);
            q.AddInputParameter("@OwnerKey", lvi.Key);
            q.AddInputParameter("@Active", true);
            DataTable tbl = q.Run();
            q.Close();

            SetupContacts(tbl);
        }

        /// <summary>
        /// Refills the phone, address and email lists for the first selected contact, or leaves
        /// them empty when nothing is selected. One Query object is reset for each of the three
        /// queries and closed once at the end.
        /// </summary>
        private void lv_Contacts_SelectedIndexChanged(object sender, EventArgs e)
        {
            lv_Contacts_Phones.Items.Clear();
            lv_Contacts_Emails.Items.Clear();
            lv_Contacts_Addrs.Items.Clear();
            if (lv_Contacts.SelectedItems.Count == 0)
                return;

            PKListItem lvi = (PKListItem) lv_Contacts.SelectedItems[0];

            string sql = "SELECT PK_Index, Descr, Number, Ext, Valid FROM phonenums WHERE FK_Contacts=@FK_Contacts ORDER BY Descr";
            Query q = new Query(mConnMgr, sql, "phonenums");
            q.AddInputParameter("@FK_Contacts", lvi.Key);
            DataTable tbl =  q.Run();

            foreach (DataRow row in tbl.Rows)
            {
                string[] cols =  { row["Descr"] as string, PhoneNumFilter.Format(row["Number"] as string), row["Ext"] as string};
                PKListItem lvi2 = new PKListItem(row, cols);
                // A missing Valid value counts as invalid here, so such phones are grayed as well.
                if (!Query.ExtractBool(row, "Valid", false))
                    lvi2.ForeColor = Color.Gray;
                lv_Contacts_Phones.Items.Add(lvi2);
            }


            sql = "SELECT PK_Index, Descr, Address, City, State, Zip FROM addresses WHERE FK_Contacts=@FK_Contacts ORDER BY Descr";
            q.Reset(sql);
            q.AddInputParameter("@FK_Contacts", lvi.Key);
            tbl =  q.Run();

            foreach (DataRow row in tbl.Rows)
            {
                string[] cols =  { row["Descr"] as string, row["Address"] as string, row["City"] as string, row["State"] as string, row["Zip"] as string};
                PKListItem lvi2 = new PKListItem(row, cols);
                lv_Contacts_Addrs.Items.Add(lvi2);
            }

            sql = "SELECT PK_Index, Descr, Address FROM emails WHERE FK_Contacts=@FK_Contacts ORDER BY Descr";
            q.Reset(sql);
            q.AddInputParameter("@FK_Contacts", lvi.Key);
            tbl =  q.Run();

            foreach (DataRow row in tbl.Rows)
            {
                string[] cols = { row[ "Descr" ] as string, row[ "Address" ] as string};
                PKListItem lvi2 = new PKListItem(row, cols);
                lv_Contacts_Emails.Items.Add(lvi2);
            }

            q.Close();
        }

        private void lv_Contacts_DoubleClick(object sender, EventArgs e)
        {
            DoEditContact();
        }

        /// <summary>
        /// Opens the contact editor with the selected contact's key and its link key (null for
        /// directly owned contacts). The whole list is reloaded unless the editor is cancelled.
        /// </summary>
        private void DoEditContact()
        {
            if (lv_Contacts.SelectedItems.Count == 0)
                return;

            PKListItem<ContactData> lvi = (PKListItem<ContactData>) lv_Contacts.SelectedItems[0];

            EditContact dlg = new EditContact(mConnMgr, lvi.Key, lvi.Data.LinkKey);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            LoadContacts();
        }

        /// <summary>
        /// Builds a mailing-label string from the selected address and, after confirmation, copies
        /// it to the clipboard. The state is cut to two characters, so "Texas" becomes "Te" and
        /// "TX" stays "TX".
        /// </summary>
        private void lv_Contacts_Addrs_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Contacts_Addrs.SelectedItems.Count == 0)
                return;

            PKListItem lvi = (PKListItem) lv_Contacts_Addrs.SelectedItems[0];

            string state = lvi.SubItems[3].Text;
            string formatted = string.Format("{0}\r\n{1}, {2} {3}", 
                lvi.SubItems[1].Text,
                lvi.SubItems[2].Text,
                state.Length > 2 ? state.Substring(0, 2) : state,
                lvi.SubItems[4].Text);

            string msg = "Would you like to place the following text on the clipboard for use in another application?\n\n" + formatted;

            if (MessageBox.Show(this, msg, "Copy to Clipboard", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            Clipboard.SetText(formatted);
        }

        /// <summary>
        /// Dials the formatted number text from column 1 without awaiting the returned task, so the
        /// UI is not blocked.
        /// </summary>
        private void lv_Contacts_Phones_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Contacts_Phones.SelectedItems.Count == 0)
                return;
            PKListItem lvi = (PKListItem) lv_Contacts_Phones.SelectedItems[0];
            _ = VOIPDial.DialAsync(mConnMgr, lvi.SubItems[1].Text, PrimaryKey.EOwner.eUnknown, null);
        }

        /// <summary>
        /// Opens a mailto link through the shell for the selected address. Any exception from
        /// launching is ignored.
        /// </summary>
        private void lv_Contacts_Emails_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Contacts_Emails.SelectedItems.Count == 0)
                return;

            PKListItem lvi = (PKListItem) lv_Contacts_Emails.SelectedItems[0];

            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mailto:" + lvi.SubItems[1].Text) { UseShellExecute = true });
            }
            catch {}
        }

        /// <summary>
        /// A new contract must be saved before a contact can be added. If that save fails, nothing
        /// is opened.
        /// </summary>
        private void b_AddContact_Click(object sender, EventArgs e)
        {
            if ((mContractKey == null) && !DoSave())
                return;

            PrimaryKey thisKey = mContractKey;
            PrimaryKey.EOwner ownerType = PrimaryKey.EOwner.eClient;

            // The selected tree node decides both the owner kind and the key. With no selection,
            // the contract key and eClient defaults are passed unchanged.
            if (lv_Contacts_Locs.SelectedNode != null) 
            {
                PKTreeNode lvi = (PKTreeNode) lv_Contacts_Locs.SelectedNode;
                ownerType = ContactType(lvi);
                thisKey = lvi.Key;
            }

            EditContact dlg = new EditContact(mConnMgr, ownerType, thisKey);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            LoadContacts();
        }

        private void ms_Main_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        /// <summary>
        /// Passes mContractKey as it is, so this can run with a null key for a contract that has
        /// not been saved.
        /// </summary>
        private void ms_PhoneList_Click(object sender, EventArgs e)
        {
            Equipment.MasterPhoneList(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
        }
    }
}
