/*
 * Copies an existing contract, and whichever related records the user ticks, into a new contract
 * row. The constructor loads the base contract, fills default values and disables checkboxes that
 * do not apply to its contract type. The Clone button records the dates, locks the dialog and
 * starts DoClone through a VALMEMEXThread. DoClone inserts the contract, then CloneParts runs each
 * ticked step in a fixed order. Steps that insert sites, posts, shifts, assignments, polyauths and
 * fringe types record old-to-new key pairs in SMap lists, and later steps use those lists to
 * repoint their foreign keys, so the order of steps matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using Syncfusion.Windows.Forms.Grid;
using HQ.App;

namespace HQ.Contracts
{
    public partial class CloneContract : Form
    {
        /// <summary>
        /// Connection handed to every Query and NonQuery the clone steps create.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// Wrapper used to read and update controls (text, progress, check and selection state)
        /// while the clone steps run.
        /// </summary>
        private SafeUI mSafeUI;

        /// <summary>
        /// Key of the contract being copied. Every SELECT filters on it or on maps built from its
        /// children.
        /// </summary>
        private PrimaryKey mBaseContractKey;
        
        /// <summary>
        /// Key of the inserted contract. It stays null until CreateContract runs, and every step
        /// after that writes it into FK_Contracts.
        /// </summary>
        private PrimaryKey mContractKey;
        
        /// <summary>
        /// Read from the base row in LoadData. It decides which checkboxes are disabled, and it is
        /// written unchanged into the new contract.
        /// </summary>
        private Contract.EContractType mContractType;
        /// <summary>
        /// Base contract name. It is used only to build the default text of t_Descr.
        /// </summary>
        private string mName;
        /// <summary>
        /// Base description, copied as-is into the new contract's Descr column.
        /// </summary>
        private string mDescr;
        /// <summary>
        /// Raw TimeZoneID column value, kept as object so a database null passes straight through
        /// to the insert.
        /// </summary>
        private object mTimeZone;
        /// <summary>
        /// Client of the base contract. The new contract gets the same client.
        /// </summary>
        private PrimaryKey mClientKey;

        /// <summary>
        /// Old/new key pairs for cloned polyauths. CreateFringe reads this list, so it stays null
        /// unless CreatePolyAuths ran first.
        /// </summary>
        private List<SMap> mPolyAuths;
        /// <summary>
        /// Old/new fringe type keys. CreateInvoicePlanCharges uses them to repoint charges; the
        /// list is null if CreateFringe did not run.
        /// </summary>
        private List<SMap> mFringes;
        /// <summary>
        /// Old/new site keys. It stays null when neither sites box is checked, and most later steps
        /// then skip their site clauses.
        /// </summary>
        private List<SMap> mSites;
        /// <summary>
        /// Old/new post keys. CreatePosts fills it, and it stays null when posts were not cloned.
        /// </summary>
        private List<SMap> mPosts;
        /// <summary>
        /// Old/new shift keys. CreateShifts replaces the list and CreateDefShifts appends to it, so
        /// it can hold both kinds of shift.
        /// </summary>
        private List<SMap> mShifts;
        /// <summary>
        /// Old/new assignment keys. CreateAssignments fills it only when at least one shift was
        /// cloned.
        /// </summary>
        private List<SMap> mAssignments;

        /// <summary>
        /// Start date chosen by the user, copied from the picker when Clone is pressed. The worker
        /// steps read this field, not the picker.
        /// </summary>
        private DateTime mStartDate;
        /// <summary>
        /// Null when the end-date picker is left unchecked, which makes the new contract
        /// open-ended.
        /// </summary>
        private DateTime? mEndDate;

        /// <summary>
        /// Builds the dialog for one base contract. Construction throws if that contract cannot be
        /// loaded.
        /// </summary>
        public CloneContract(ConnMgr inConnMgr, PrimaryKey inBaseContractKey)
        {
            // Must run before LoadData, because LoadData writes to the controls created here.
            InitializeComponent();

            // Created before LoadData so the wrapper exists before any clone step uses it.
            mSafeUI = new SafeUI(this);

            mConnMgr = inConnMgr;
            mBaseContractKey = inBaseContractKey;
            // Fills the defaults and applies the contract-type rules. An exception from this call
            // escapes the constructor.
            LoadData();
        }

        /// <summary>
        /// Key of the new contract after the dialog closes. It is null if the contract insert never
        /// ran.
        /// </summary>
        public PrimaryKey ContractKey
        {
            get { return mContractKey; }
        }

        /// <summary>
        /// Same value as mStartDate. Several clone steps read this property rather than the field.
        /// </summary>
        public DateTime StartDate
        {
            get { return mStartDate; }
        }

        /// <summary>
        /// Null means the new contract has no end date.
        /// </summary>
        public DateTime? EndDate
        {
            get { return mEndDate; }
        }

        #region Load
        /// <summary>
        /// Reports one clone step: it shows the message in l_Status and advances pb_Clone by one
        /// Step. Each step method calls it before its work.
        /// </summary>
        protected void LOG(string inMessage)
        {
            mSafeUI.Text(l_Status, inMessage); 
            mSafeUI.PerformStep(pb_Clone);
        }

        /// <summary>
        /// Reads the base contract and prepares the form. It sets the default name, billing ID,
        /// start date, status and division, then disables and unchecks the copy options that do not
        /// fit the contract type.
        /// </summary>
        protected void LoadData()
        {
            // base contract
            string sql = "SELECT * FROM contracts WHERE " + PrimaryKey.WhereClause;
            // The query is parameterised by the base key's own where-clause parameters, which are
            // added on the next line.
            Query q = new Query(mConnMgr, sql, "contracts");
            mBaseContractKey.AddWhereParms(q);
            DataTable dtbl = q.Run();
            q.Close();
            // Zero rows and duplicate rows are both treated as missing, so the constructor fails
            // in either case.
            if (dtbl.Rows.Count != 1)
            {
                throw new Exception("CloneContract - No contract found");
            }

            DataRow row = dtbl.Rows[0];
            // The 'as string' casts turn a database null into a null string instead of throwing.
            mName = row["Name"] as string;
            mDescr = row["Descr"] as string;
            // Suggested name for the copy: the base name followed by a space and today's date in
            // short format. The user can edit it, and CreateContract saves this text as the new
            // contract's Name.
            t_Descr.Text = mName + " " + DateTime.Today.ToShortDateString();
            
            // A null BillingID leaves the textbox at its designer default.
            if (!row.IsNull("BillingID"))
                t_BillingID.Text = row["BillingID"] as string;
            mTimeZone = row["TimeZoneID"];

            // Builds the client key from the FK_Clients column of the base row.
            mClientKey = new PrimaryKey(row, "FK_Clients");

            // Default start is the day after the base contract ends. For an open-ended base, the
            // start is yesterday plus one day, which is today.
            DateTime start;
            if (!row.IsNull("EndDate"))
            {
                start = (DateTime)row["EndDate"];
            }
            else
            {
                start = DateTime.Today.AddDays(-1);
            }
            // The new start is then pushed to tomorrow whenever it is not in the future. Example:
            // a base that ended ten days ago gives a start nine days ago, which becomes tomorrow.
            // A base ending in thirty days gives the day after that end. An open-ended base gives
            // today, which becomes tomorrow.
            dt_StartDate.Value = start.AddDays(1);
            if (dt_StartDate.Value <= DateTime.Today)
                dt_StartDate.Value = DateTime.Today.AddDays(1);
            
            // The end date starts unchecked, so the copy is open-ended unless the user ticks the
            // picker.
            dt_EndDate.Checked = false;
            // The first status entry is chosen. CreateContract stores the selected index minus
            // one, so this default is saved as -1.
            cb_Status.SelectedIndex = 0;

            // The division key is only built when the base row has one. Null tells LoadDivisions
            // to list only active divisions.
            PrimaryKey divKey = null;
            if (!row.IsNull("FK_Divisions"))
            {
                divKey = new PrimaryKey(row, "FK_Divisions");
            }
            LoadDivisions(divKey);

            // The column value is unboxed as a byte before the enum cast. Any other stored type
            // would throw here.
            mContractType = (Contract.EContractType)((byte)row["ContractType"]);
            // Each contract type unticks and disables the options that do not apply. Setting
            // Checked to false on the sites, posts or shifts boxes also fires their CheckedChanged
            // handlers, which disable the boxes that depend on them. c_ReuseEACs starts in the
            // Indeterminate state from the designer unless it is turned off here.
            switch (mContractType)
            {
                // Security contracts keep sites, posts, shifts and scheduling options, but lose
                // every polyauth-related option.
                case Contract.EContractType.eSecurity:
                    // no polyauths
                    c_PolyAuths.Enabled = c_PolyAuths.Checked = false;
                    c_ReuseEACs.Enabled = c_ReuseEACs.Checked = false;

                    // no polyauth locs
                    c_FutureLocs.Enabled = c_FutureLocs.Checked = false;
                    c_PrevLocs.Enabled = c_PrevLocs.Checked = false;
                    break;
                // Training contracts lose posts, shifts, permanent assignments, polyauths and
                // previous locations. The future-locations box stays enabled.
                case Contract.EContractType.eTraining:
                    // no posts
                    c_Posts.Enabled = c_Posts.Checked = false;
                    c_Shifts.Enabled = c_Shifts.Checked = false;
                    c_PAs.Enabled = c_PAs.Checked = false;

                    // no polyauths
                    c_PolyAuths.Enabled = c_PolyAuths.Checked = false;
                    c_ReuseEACs.Enabled = c_ReuseEACs.Checked = false;

                    // no polyauth locs
                    c_PrevLocs.Enabled = c_PrevLocs.Checked = false;
                    break;
                // Office contracts keep posts but lose shifts and permanent assignments, along
                // with polyauths and previous locations.
                case Contract.EContractType.eOffice:
                    // no shifts
                    c_Shifts.Enabled = c_Shifts.Checked = false;
                    c_PAs.Enabled = c_PAs.Checked = false;

                    // no polyauths
                    c_PolyAuths.Enabled = c_PolyAuths.Checked = false;
                    c_ReuseEACs.Enabled = c_ReuseEACs.Checked = false;

                    // no polyauth locs
                    c_PrevLocs.Enabled = c_PrevLocs.Checked = false;
                    break;
                // Polygraph contracts keep the polyauth and location options but lose every
                // scheduling option: posts, shifts, default shifts, pay rates, caller ID and
                // permanent assignments.
                case Contract.EContractType.ePolygraph:
                    // no scheduling
                    c_PAs.Enabled = c_PAs.Checked = false;
                    c_DefShifts.Enabled = c_DefShifts.Checked = false;
                    c_PayRates.Enabled = c_PayRates.Checked = false;
                    c_CID.Enabled = c_CID.Checked = false;

                    // no posts
                    c_Posts.Enabled = c_Posts.Checked = false;
                    c_Shifts.Enabled = c_Shifts.Checked = false;
                    c_PAs.Enabled = c_PAs.Checked = false;
                    break;
                // Any other contract type loses sites, posts, shifts, permanent assignments,
                // polyauths and previous locations.
                default:
                    // no posts
                    c_ActiveSites.Enabled = c_ActiveSites.Checked = false;
                    c_InactiveSites.Enabled = c_InactiveSites.Checked = false;
                    c_Posts.Enabled = c_Posts.Checked = false;
                    c_Shifts.Enabled = c_Shifts.Checked = false;
                    c_PAs.Enabled = c_PAs.Checked = false;

                    // no polyauths
                    c_PolyAuths.Enabled = c_PolyAuths.Checked = false;
                    c_ReuseEACs.Enabled = c_ReuseEACs.Checked = false;

                    // no polyauth locs
                    c_PrevLocs.Enabled = c_PrevLocs.Checked = false;
                    break;
            }
        }

        /// <summary>
        /// Fills cb_Division with a '&lt;same as client&gt;' entry followed by divisions sorted by
        /// name. It selects the base contract's division when found, otherwise the '&lt;same as
        /// client&gt;' entry.
        /// </summary>
        private void LoadDivisions(PrimaryKey inDivisionKey)
        {
            cb_Division.Items.Clear();
            // Only active divisions are listed, plus the base contract's own division through the
            // OR clause below, so an inactive current division can still be shown and kept.
            string sql = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active";

            if (inDivisionKey != null)
            {
                sql += " OR PK_Index=@DivKey";
            }

            sql += " ORDER BY Name";
            Query q = new Query(mConnMgr, sql, "divisions");
            q.AddInputParameter("@Active", true);

            if (inDivisionKey != null)
            {
                q.AddInputParameter("@DivKey", inDivisionKey);
            }
            DataTable dt = q.Run();
            q.Close();

            // This entry has a null key and is always at index 0. CreateContract treats index 0 as
            // 'no division' and writes null.
            PKListItem same_pkli = new PKListItem((PrimaryKey)null, "<same as client>");
            cb_Division.Items.Add(same_pkli);

            foreach (DataRow r in dt.Rows)
            {
                PKListItem li = new PKListItem(r, r["Name"] as string);
                cb_Division.Items.Add(li);
                // When a row matches the base division, it replaces the placeholder as the item to
                // select. With no match, the placeholder stays selected.
                if (inDivisionKey != null)
                {
                    if (li.Key == inDivisionKey)
                        same_pkli = li;
                }
            }
            cb_Division.SelectedItem = same_pkli;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Keeps the chain active sites, posts, shifts, permanent assignments consistent. Unticking
        /// a box disables and unticks every box below it. Re-ticking a box re-enables the next box
        /// but does not tick it again. The inactive-sites box is not part of this chain.
        /// </summary>
        private void c_ActiveSites_CheckedChanged(object sender, EventArgs e)
        {
            c_Posts.Enabled = c_ActiveSites.Checked;
            if(!c_ActiveSites.Checked && c_Posts.Checked)
            {
                // Unticking posts here raises c_Posts_CheckedChanged, which cascades down the
                // chain. The lines after this repeat the same rule for the case where posts were
                // already unticked.
                c_Posts.Checked = false;
            }
            c_Shifts.Enabled = c_Posts.Checked;
            if (!c_Posts.Checked && c_Shifts.Checked)
            {
                c_Shifts.Checked = false;
            }
            c_PAs.Enabled = c_Shifts.Checked;
            if (!c_Shifts.Checked && c_PAs.Checked)
            {
                c_PAs.Checked = false;
            }
        }

        /// <summary>
        /// Same cascade as above, starting at posts: shifts are enabled only while posts is ticked,
        /// and permanent assignments only while shifts is ticked.
        /// </summary>
        private void c_Posts_CheckedChanged(object sender, EventArgs e)
        {
            c_Shifts.Enabled = c_Posts.Checked;
            if (!c_Posts.Checked && c_Shifts.Checked)
            {
                c_Shifts.Checked = false;
            }
            c_PAs.Enabled = c_Shifts.Checked;
            if (!c_Shifts.Checked && c_PAs.Checked)
            {
                c_PAs.Checked = false;
            }
        }

        /// <summary>
        /// Permanent assignments can only be copied together with shifts.
        /// </summary>
        private void c_Shifts_CheckedChanged(object sender, EventArgs e)
        {
            c_PAs.Enabled = c_Shifts.Checked;
            if (!c_Shifts.Checked && c_PAs.Checked)
            {
                c_PAs.Checked = false;
            }
        }

        /// <summary>
        /// Starts the clone. The dates are captured first because the worker steps read mStartDate
        /// and mEndDate, not the pickers.
        /// </summary>
        private void b_Clone_Click(object sender, EventArgs e)
        {
            mStartDate = dt_StartDate.Value;
            // An unchecked end picker gives a null end date, so the new contract is open-ended.
            mEndDate = dt_EndDate.Checked ? dt_EndDate.Value : (DateTime?)null;

            // Both buttons are disabled, and the designer turns off the control box, so the dialog
            // cannot be closed or started again while the worker runs. Only CloneComplete or
            // CloneError close it.
            b_Cancel.Enabled = false;
            b_Clone.Enabled = false;

            // The bar counts from 0 to 23, and each LOG call adds one Step.
            pb_Clone.Step = 1;
            pb_Clone.Minimum = 0;
            pb_Clone.Value = 0;
            pb_Clone.Maximum = 23;
            pb_Clone.Visible = true;
            pb_Clone.Show();

            // DoClone runs through VALMEMEXThread. Its completion handlers check InvokeRequired
            // before they touch the form.
            VALMEMEXThread t = new VALMEMEXThread((ThreadStart)DoClone, "Clone Contract", mConnMgr, this);
            t.Start();
        }
        #endregion

        #region Clone
        /// <summary>
        /// One cloned row: the source key and the key returned by the insert. Lists of these pairs
        /// are how later steps turn an old foreign key into a new one.
        /// </summary>
        class SMap
        {
            public PrimaryKey mOrig; // key of item being copied
            public PrimaryKey mNew;  // key of copy
        }
        /// <summary>
        /// Linear search for the source key. It returns null when the key was not cloned, for
        /// example a site excluded by the status filter. Callers then write a null foreign key or
        /// skip the row.
        /// </summary>
        private PrimaryKey GetNewKey(List<SMap> inMap, PrimaryKey inKey)
        {
            foreach(SMap m in inMap)
            {
                if (m.mOrig == inKey)
                    return m.mNew;
            }
            return null;
        }

        /// <summary>
        /// Reverse of GetNewKey: it finds the source key for a new key, or returns null when there
        /// is no match.
        /// </summary>
        private PrimaryKey GetOrigKey(List<SMap> inMap, PrimaryKey inKey)
        {
            foreach (SMap m in inMap)
            {
                if (m.mNew == inKey)
                    return m.mOrig;
            }
            return null;
        }

        /// <summary>
        /// Builds a bracketed list of the source indexes, e.g. keys 4 and 9 give ' (4, 9)'. An
        /// empty map gives ' ()', so callers check the count first.
        /// </summary>
        private string CreateSQL(List<SMap> inMap)
        {
            string sql = " (";

            bool first = true;
            foreach (SMap m in inMap)
            {
                if (first)
                    first = false;
                else
                    sql += ", ";
                sql += m.mOrig.Index.ToString();
            }
            sql += ")";
            return sql;
        }

        /// <summary>
        /// Builds an optional IN clause over source keys, prefixed by inJoin. For example, a site
        /// map holding 4 and 9 with join ' OR ' gives ' OR FK_Sites IN (4, 9)'. A null or empty map
        /// gives an empty string, so an optional OR or AND clause simply drops out.
        /// </summary>
        private string CreateSQL(List<SMap> inMap, string inField, string inJoin)
        {
            // When inJoin is empty, the clause is the whole WHERE condition, and callers must make
            // sure the map is non-empty or the SQL ends at 'WHERE'.
            if (inMap == null || inMap.Count == 0)
            {
                return "";
            }

            string sql = inJoin;
            sql += inField + " IN (";

            bool first = true;
            foreach (SMap m in inMap)
            {
                if (first)
                    first = false;
                else
                    sql += ", ";
                // The indexes are integers written straight into the SQL text; they are not bound
                // as parameters.
                sql += m.mOrig.Index.ToString();
            }
            sql += ")";
            return sql;
        }

        /// <summary>
        /// Worker entry point. It inserts the contract, runs the ticked steps, then closes the
        /// dialog. Any exception stops the remaining steps and goes to CloneError, and rows already
        /// inserted are not removed by this method.
        /// </summary>
        protected void DoClone()
        {
            try
            {
                // CreateContract returns true in every case shown, so the early return is taken
                // only if it is changed to report failure.
                if (!CreateContract())
                {
                    return;
                }

                CloneParts();

                CloneComplete();
            }
            catch (Exception err)
            {
                CloneError(err);
            }
        }

        /// <summary>
        /// Runs each ticked step. The order is required: sites, then posts, shifts and default
        /// shifts, then assignments, because each step remaps keys through maps built by earlier
        /// steps. Polyauths come before fringe, and fringe before invoice plans, for the same
        /// reason.
        /// </summary>
        protected void CloneParts()
        {
            // Both site boxes feed a single call, so one query can include active sites, inactive
            // sites or both.
            if (mSafeUI.Checked(c_ActiveSites) || mSafeUI.Checked(c_InactiveSites))
             CreateSites(mSafeUI.Checked(c_ActiveSites), mSafeUI.Checked(c_InactiveSites));

            if (mSafeUI.Checked(c_Posts))
             CreatePosts();

            if (mSafeUI.Checked(c_Shifts))
             CreateShifts();

            if (mSafeUI.Checked(c_DefShifts))
             CreateDefShifts();

            // Assignments and non-working holidays have no checkbox. They run whenever any shift
            // was cloned, including default shifts, and the check keeps their WHERE clauses from
            // being empty.
            if (mShifts != null && mShifts.Count > 0)
            {
                CreateAssignments();
                CreateNonWorkingHolidays();
            }

            if (mSafeUI.Checked(c_PayRates))
             CreatePayRates();

            if (mSafeUI.Checked(c_Requirements))
             CreateRequirements();

            if (mSafeUI.Checked(c_CID))
             CreateCallerID();

            if (mSafeUI.Checked(c_PAs))
             CreatePAs();

            if (mSafeUI.Checked(c_PolyAuths))
             CreatePolyAuths();

            if (mSafeUI.Checked(c_PrevLocs))
             UpdatePreviousLocs();

            if (mSafeUI.Checked(c_FutureLocs))
             UpdateFutureLocs();
            
            if (mSafeUI.Checked(c_Contacts))
             CreateContacts();
            
            if (mSafeUI.Checked(c_Documents))
             CloneDocuments();

            if (mSafeUI.Checked(c_Equipment))
             TransferEquipment();

            if (mSafeUI.Checked(c_Fringe))
             CreateFringe();

            if (mSafeUI.Checked(c_InvoicePlans))
             CreateInvoicePlans();
        }

        /// <summary>
        /// Copies each invoice plan scoped to the base contract and re-scopes the copy to the new
        /// contract. For each plan it then copies the plan's destinations and charges. One Query
        /// and one NonQuery are reused for every statement through Reset, and both are closed at
        /// the end.
        /// </summary>
        private void CreateInvoicePlans()
        {
            LOG("Creating Invoice Plans");
            string sql = "SELECT * FROM invoice_plans WHERE ScopeOwner=@ScopeOwner AND ScopeOwnerKey=@ScopeOwnerKey";
            Query q = new Query(mConnMgr, sql, "invoice_plans");
            q.AddInputParameter("@ScopeOwner", (int)PrimaryKey.EOwner.eContract);
            q.AddInputParameter("@ScopeOwnerKey", mBaseContractKey);
            DataTable dtbl = q.Run();

            NonQuery nq = new NonQuery(mConnMgr);
            foreach(DataRow r in dtbl.Rows)
            {
                SMap map = new SMap();
                map.mOrig = new PrimaryKey(r);
                
                sql = "INSERT invoice_plans SET Active=@Active, Name=@Name, Options=@Options, ScopeOwner=@ScopeOwner, ScopeOwnerKey=@ScopeOwnerKey";
                nq.Reset(sql);
                nq.AddInputParameter("@Active", r["Active"]);
                nq.AddInputParameter("@Name", r["Name"]);
                nq.AddInputParameter("@Options", r["Options"]);
                nq.AddInputParameter("@ScopeOwner", r["ScopeOwner"]);
                // Only the scope key changes. ScopeOwner is copied from the row, and the SELECT
                // filter makes it the contract owner type.
                nq.AddInputParameter("@ScopeOwnerKey", mContractKey);
                map.mNew = nq.Run((PrimaryKey)null);

                // The map for this plan is passed down so the child rows are read by the old plan
                // key and written with the new one.
                CreateInvoicePlanDests(q, nq, map);
                CreateInvoicePlanCharges(q, nq, map);
            }
            q.Close();
            nq.Close();
        }

        /// <summary>
        /// Copies the destinations of one plan. Owner and OwnerKey are copied unchanged, so the
        /// copied destinations point at the same targets as the originals.
        /// </summary>
        private void CreateInvoicePlanDests(Query q, NonQuery nq, SMap plan)
        {
            string sql = "SELECT * FROM invoice_plandests WHERE FK_InvoicePlans=@FK_InvoicePlans";
            q.Reset(sql);
            q.AddInputParameter("@FK_InvoicePlans", plan.mOrig);
            foreach (DataRow r in q.Run().Rows)
            {
                sql = "INSERT invoice_plandests SET FK_InvoicePlans=@FK_InvoicePlans, Owner=@Owner, OwnerKey=@OwnerKey";
                nq.Reset(sql);
                nq.AddInputParameter("@FK_InvoicePlans", plan.mNew);
                nq.AddInputParameter("@Owner", r["Owner"]);
                nq.AddInputParameter("@OwnerKey", r["OwnerKey"]);
                nq.Run();
            }
        }

        /// <summary>
        /// Copies the charges of one plan, repointing each charge's fringe type to its clone when
        /// CreateFringe produced one.
        /// </summary>
        private void CreateInvoicePlanCharges(Query q, NonQuery nq, SMap plan)
        {
            string sql = "SELECT * FROM invoice_plancharges WHERE FK_InvoicePlans=@FK_InvoicePlans";
            q.Reset(sql);
            q.AddInputParameter("@FK_InvoicePlans", plan.mOrig);
            foreach (DataRow r in q.Run().Rows)
            {
                sql = "INSERT invoice_plancharges SET FK_InvoicePlans=@FK_InvoicePlans, Type=@Type, FK_TestFringeTypes=@FK_TestFringeTypes,Ordinal=@Ordinal, Options=@Options";

                // A null fringe type stays null. A set fringe type is swapped for its clone when
                // mFringes has it; otherwise the original key is kept. Example: a charge on fringe
                // type 12 that was cloned as 40 is written with 40, and an unmapped 12 stays 12.
                PrimaryKey fringeTypeKey = null;
                if (!r.IsNull("FK_TestFringeTypes"))
                {
                    fringeTypeKey = new PrimaryKey(r, "FK_TestFringeTypes");
                    if(mFringes != null)
                    {
                        foreach(SMap m in mFringes)
                        {
                            if(m.mOrig == fringeTypeKey)
                            {
                                fringeTypeKey = m.mNew;
                                break;
                            }
                        }
                    }
                }

                nq.Reset(sql);
                nq.AddInputParameter("@FK_InvoicePlans", plan.mNew);
                nq.AddInputParameter("@Type", r["Type"]);
                nq.AddInputParameter("@FK_TestFringeTypes", fringeTypeKey);
                nq.AddInputParameter("@Ordinal", r["Ordinal"]);
                nq.AddInputParameter("@Options", r["Options"]);
                nq.Run();
            }
        }

        /// <summary>
        /// Copies fringe types owned by the base contract, then those owned by each cloned
        /// polyauth, and collects every old/new pair in a fresh mFringes list.
        /// </summary>
        private void CreateFringe()
        {
            LOG("Updating Fringe");
            mFringes = new List<SMap>();

            Query q = new Query(mConnMgr);
            NonQuery nq = new NonQuery(mConnMgr);
            // The contract itself is passed as a one-entry map, so the same helper handles both
            // owner kinds.
            CreateFringe(q, nq, PrimaryKey.EOwner.eContract, new SMap { mOrig = mBaseContractKey, mNew = mContractKey });

            // Polyauth fringe is copied only when CreatePolyAuths ran earlier in CloneParts.
            if(mPolyAuths != null)
            {
                mPolyAuths.ForEach(m => CreateFringe(q, nq, PrimaryKey.EOwner.ePolyAuth, m));
            }

            q.Close();
            nq.Close();
        }

        /// <summary>
        /// Copies every fringe type of one owner. The owner column comes from a fixed switch, so
        /// only contract and polyauth owners are handled, and any other owner returns without doing
        /// anything.
        /// </summary>
        private void CreateFringe(Query q, NonQuery nq, PrimaryKey.EOwner inOwner, SMap map)
        {
            string colName = null;
            switch(inOwner)
            {
                case PrimaryKey.EOwner.eContract: colName = "FK_Contracts"; break;
                case PrimaryKey.EOwner.ePolyAuth: colName = "FK_PolyAuths"; break;
            }
            if (colName == null)
                return;

            string sql = "SELECT * FROM testfringetypes WHERE " + colName + "=@Key";
            q.Reset(sql);
            q.AddInputParameter("@Key", map.mOrig);
            DataTable tableFringe = q.Run();

            // Some columns are absent from this INSERT: Name, Options and the other data columns
            // are copied, and only the owner column named by colName receives the new key.
            sql = "INSERT testfringetypes SET FK_TestTypes=@FK_TestTypes, FK_Clients=@FK_Clients, FK_Contracts=@FK_Contracts, FK_PolyAuths=@FK_PolyAuths,Name=@Name, Options=@Options, Type=@Type, Descr=@Descr, DefTextValue=@DefTextValue, FK_Receivable=@FK_Receivable,DocLinkedDateUsageCode=@DocLinkedDateUsageCode, DocLinkedDateDescr=@DocLinkedDateDescr, DocLinkedDateName=@DocLinkedDateName";

            foreach(DataRow r in tableFringe.Rows)
            {
                SMap fm = new SMap();
                fm.mOrig = new PrimaryKey(r);
                
                nq.Reset(sql);
                nq.AddInputParameter("@FK_TestTypes", r["FK_TestTypes"]);
                nq.AddInputParameter("@FK_Clients", r["FK_Clients"]);

                nq.AddInputParameter("@Name", r["Name"]);
                nq.AddInputParameter("@Options", r["Options"]);
                nq.AddInputParameter("@Descr", r["Descr"]);
                nq.AddInputParameter("@Type", r["Type"]);
                nq.AddInputParameter("@DefTextValue", r["DefTextValue"]);
                nq.AddInputParameter("@FK_Receivable", r["FK_Receivable"]);
                
                nq.AddInputParameter("@DocLinkedDateUsageCode", r["DocLinkedDateUsageCode"]);
                nq.AddInputParameter("@DocLinkedDateDescr", r["DocLinkedDateDescr"]);
                nq.AddInputParameter("@DocLinkedDateName", r["DocLinkedDateName"]);


                // The column of the other owner is copied from the row unchanged. For example, a
                // contract-level fringe row that also names a polyauth keeps that polyauth's
                // original key.
                if(inOwner == PrimaryKey.EOwner.eContract)
                {
                    nq.AddInputParameter("@FK_Contracts", map.mNew);
                    nq.AddInputParameter("@FK_PolyAuths", r["FK_PolyAuths"]);
                }
                else if(inOwner == PrimaryKey.EOwner.ePolyAuth)
                {
                    nq.AddInputParameter("@FK_Contracts", r["FK_Contracts"]);
                    nq.AddInputParameter("@FK_PolyAuths", map.mNew);
                }
                fm.mNew = nq.Run((PrimaryKey)null);
                mFringes.Add(fm);
            }
        }

        /// <summary>
        /// Changes existing rows instead of inserting new ones. It selects site-owned loc_Scheduled
        /// rows that start on or after the clone start and whose location is a cloned site. Each
        /// row whose key is found in mSites has FK_Location set to the mapped new key. Rows with no
        /// mapping are only logged as a warning.
        /// </summary>
        private bool UpdateFutureLocs()
        {
            // Without cloned sites there is nothing to map, and the bracketed list would be empty.
            if (mSites == null || mSites.Count == 0)
            {
                return true;
            }
            LOG("Updating Future Locations");

            string sql = "SELECT PK_Index, FK_Location FROM loc_Scheduled WHERE Start>=@Start AND FO_Location=@Site AND FK_Location IN " + CreateSQL(mSites);
            Query q = new Query(mConnMgr, sql, "poly_auths");
            q.AddInputParameter("@Start", mStartDate);
            q.AddInputParameter("@Site", (int)PrimaryKey.EOwner.eSite);
            DataTable dt = q.Run();
            q.Close();

            NonQuery nq = new NonQuery(mConnMgr);
            sql = "UPDATE loc_Scheduled SET FK_Location=@FK_Location WHERE " + PrimaryKey.WhereClause;
            foreach (DataRow r in dt.Rows)
            {
                PrimaryKey oldLocKey = new PrimaryKey(r);
                PrimaryKey newLocKey = GetNewKey(mSites, oldLocKey);
                if (newLocKey == null)
                {
                    Logger.gLogger.Warning($"Could not update future location for {oldLocKey.Index}", null);
                }
                else
                {
                    nq.Reset(sql);
                    oldLocKey.AddWhereParms(nq);
                    nq.AddInputParameter("@FK_Location", newLocKey);
                    nq.Run();
                }
            }
            nq.Close();

            return true;
        }
        /// <summary>
        /// Same remapping as UpdateFutureLocs, for loc_previous and with no date filter. Every
        /// site-owned row located at a cloned site is a candidate.
        /// </summary>
        private bool UpdatePreviousLocs()
        {
            if (mSites == null || mSites.Count == 0)
            {
                return true;
            }
            LOG("Updating Previous Locations");

            string sql = "SELECT PK_Index, FK_Location FROM loc_previous WHERE FO_Location=@Site AND FK_Location IN " + CreateSQL(mSites);
            Query q = new Query(mConnMgr, sql, "poly_auths");
            q.AddInputParameter("@Site", (int)PrimaryKey.EOwner.eSite);
            DataTable dt = q.Run();
            q.Close();

            NonQuery nq = new NonQuery(mConnMgr);
            sql = "UPDATE loc_previous SET FK_Location=@FK_Location WHERE " + PrimaryKey.WhereClause;
            foreach(DataRow r in dt.Rows)
            {
                PrimaryKey oldLocKey = new PrimaryKey(r);
                PrimaryKey newLocKey = GetNewKey(mSites, oldLocKey);
                if (newLocKey == null)
                {
                    Logger.gLogger.Warning($"Could not update previous location for {oldLocKey.Index}", null);
                }
                else
                {
                    nq.Reset(sql);
                    oldLocKey.AddWhereParms(nq);
                    nq.AddInputParameter("@FK_Location", newLocKey);
                    nq.Run();
                }
            }
            nq.Close();

            return true;
        }

        /// <summary>
        /// Copies every active polyauth of the base contract to the new contract. Each copy gets
        /// either the original EAC or a new one from PolygraphContract.CreateEAC, and the result
        /// fills mPolyAuths for CreateFringe.
        /// </summary>
        private bool CreatePolyAuths()
        {
            LOG("Cloning Polyauths");
            mPolyAuths = new List<SMap>();

            // EACs are reused when the box is ticked, or when it is Indeterminate and the clone
            // starts today or earlier. Example: Indeterminate with a start of tomorrow creates new
            // EACs, while a start of today reuses them.
            bool reuse_eacs = mSafeUI.Checked(c_ReuseEACs) || (mSafeUI.Indeterminate(c_ReuseEACs) && mStartDate <= DateTime.Today);

            string sql = "SELECT poly_auths.* FROM poly_auths WHERE FK_Contracts=@FK_Contracts AND Status=@Status";
            Query q = new Query(mConnMgr, sql, "poly_auths");
            q.AddInputParameter("@FK_Contracts", mBaseContractKey);
            q.AddInputParameter("@Status", (int)Contract.EPolyExamStatus.eActive);
            DataTable dt = q.Run();
            q.Close();

            NonQuery nq = new NonQuery(mConnMgr);
            string reuse_sql = "UPDATE poly_auths SET EAC=@EAC WHERE " + PrimaryKey.WhereClause;
            sql = "INSERT INTO poly_auths SET FK_Contracts=@FK_Contracts,Options=@Options, Status=@Status, FK_TestTypes=@FK_TestTypes, EAC=@EAC,FEE_ClientPay=@Fee_ClientPay, FEE_Copay=@Fee_Copay, Fee_SelfPay=@Fee_SelfPay,Fee_ClientNoShow=@Fee_ClientNoShow, Fee_ClientCancel=@Fee_ClientCancel, Fee_LateClientCancel=@Fee_LateClientCancel, Fee_NoExam=@Fee_NoExam,AllowAnonymousUser=@AllowAnonymousUser, DefSchOptions=@DefSchOptions, PrefSite=@PrefSite,ReleaseForm=@ReleaseForm, RestrictExaminerLevel=@RestrictExaminerLevel";
            foreach(DataRow r in dt.Rows)
            {
                SMap auth_map = new SMap();
                auth_map.mOrig = new PrimaryKey(r);

                PrimaryKey prefSite = null;
                // A preferred site is looked up in mSites and replaced by its clone. When there is
                // no match, the original site key is kept.
                if(!r.IsNull("PrefSite"))
                {
                    prefSite = new PrimaryKey(r, "PrefSite");
                    prefSite = GetNewKey(mSites, prefSite) ?? prefSite;
                }

                // A new EAC is requested once per polyauth when codes are not reused.
                string eac = reuse_eacs ? (r["EAC"] as string) : PolygraphContract.CreateEAC(mConnMgr);
                nq.Reset(sql);
                nq.AddInputParameter("@FK_Contracts", mContractKey);
                nq.AddInputParameter("@Options", r["Options"]);
                nq.AddInputParameter("@Status", r["Status"]);
                nq.AddInputParameter("@FK_TestTypes", r["FK_TestTypes"]);
                nq.AddInputParameter("@EAC", eac);
                nq.AddInputParameter("@Fee_ClientPay", r["Fee_ClientPay"]);
                nq.AddInputParameter("@Fee_Copay", r["Fee_Copay"]);
                nq.AddInputParameter("@Fee_SelfPay", r["Fee_SelfPay"]);
                nq.AddInputParameter("@Fee_ClientNoShow", r["Fee_ClientNoShow"]);
                nq.AddInputParameter("@Fee_ClientCancel", r["Fee_ClientCancel"]);
                nq.AddInputParameter("@Fee_LateClientCancel", r["Fee_LateClientCancel"]);
                nq.AddInputParameter("@Fee_NoExam", r["Fee_NoExam"]);
                nq.AddInputParameter("@AllowAnonymousUser", r["AllowAnonymousUser"]);
                nq.AddInputParameter("@DefSchOptions", r["DefSchOptions"]);
                nq.AddInputParameter("@ReleaseForm", r["ReleaseForm"]);
                nq.AddInputParameter("@RestrictExaminerLevel", r["RestrictExaminerLevel"]);
                nq.AddInputParameter("@PrefSite", prefSite);
                auth_map.mNew = nq.Run((PrimaryKey)null);

                // After a reused EAC is copied, the original polyauth's EAC is set to null, so the
                // code is no longer stored on both rows.
                if(reuse_eacs)
                {
                    nq.Reset(reuse_sql);
                    nq.AddInputParameter("@EAC", null);
                    nq.AddInputParameter("@PK_Index", auth_map.mOrig);
                    nq.Run();
                }

                mPolyAuths.Add(auth_map);
            }
            nq.Close();
            return true;
        }

        /// <summary>
        /// Called from the worker. It re-enters itself on the UI thread through Invoke, then hides
        /// the bar and closes the dialog with DialogResult.OK.
        /// </summary>
        protected void CloneComplete()
        {
            if (InvokeRequired)
            {
                CloneCompleteDelegate d = new CloneCompleteDelegate(CloneComplete);
                Invoke(d);
                return;
            }
            pb_Clone.Visible = false;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Marshals to the UI thread, shows the exception message and stack trace, and closes with
        /// DialogResult.OK, like CloneComplete. ContractKey holds the new key if CreateContract
        /// finished before the error, and is null otherwise.
        /// </summary>
        protected void CloneError(Exception err)
        {
            if (InvokeRequired)
            {
                CloneErrorDelegate d = new CloneErrorDelegate(CloneError);
                object[] parms = new object[1];
                parms[0] = err;
            
                Invoke(d, parms);
                return;
            }
            MessageBox.Show(this, "Could not create contract" + "\n\n" + err.Message + "\n" + err.StackTrace, "Error");
            pb_Clone.Visible = false;
            DialogResult = DialogResult.OK;
            Close();
        }
        /// <summary>
        /// Delegate types used by the two methods above to call themselves through Invoke.
        /// </summary>
        delegate void CloneErrorDelegate(Exception err);
        delegate void CloneCompleteDelegate();


        /// <summary>
        /// Copies caller ID entries of the cloned sites, each pointed at its new site.
        /// </summary>
        private bool CreateCallerID()
        {
            // Required: with no sites, the WHERE clause built below would be empty.
            if (mSites == null || mSites.Count == 0)
            {
                return true;
            }

            LOG("Cloning Caller ID");

            string sql = "SELECT callerid.* FROM callerid WHERE ";
            sql += CreateSQL(mSites, "FK_Sites", "");
            Query q = new Query(mConnMgr, sql, "callerid");
            DataTable dtbl = q.Run();
            q.Close();

            NonQuery nq = new NonQuery(mConnMgr);
            sql = "INSERT INTO callerid SET FK_Sites=@FK_Sites, CID_Name=@CID_Name, CID_Number=@CID_Number";
            foreach (DataRow r in dtbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@FK_Sites", GetNewKey(mSites, new PrimaryKey(r, "FK_Sites")));
                nq.AddInputParameter("@CID_Name", r["CID_Name"]);
                nq.AddInputParameter("@CID_Number", r["CID_Number"]);
                nq.Run();
            }
            nq.Close();
            return true;
        }
        /// <summary>
        /// Copies shifts that belong to the base contract or to a cloned site, and whose EndDate is
        /// null or not after the clone start. Each copy starts on the clone start date at midnight
        /// and keeps the original end. The pairs are appended to mShifts, so entries already added
        /// by CreateShifts are kept.
        /// </summary>
        private bool CreateDefShifts()
        {
            LOG("Cloning default shifts");

            string sql = "SELECT sch_shifts.* FROM sch_shifts WHERE (EndDate IS NULL OR EndDate<=@StartDate) AND (FK_Contracts=@FK_Contracts";

            // Without cloned sites this adds nothing, and only contract-level shifts match.
            sql += CreateSQL(mSites, "sch_shifts.FK_Sites", " OR ");

            sql += ")";
            Query q = new Query(mConnMgr, sql, "sch_shifts");
            q.AddInputParameter("@StartDate", StartDate);
            q.AddInputParameter("@FK_Contracts", mBaseContractKey);
            DataTable dtbl = q.Run();
            q.Close();

            // This INSERT has no FK_Posts column, so the copies are never attached to a post.
            sql = "INSERT INTO sch_shifts SET FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites,StartDate=@StartDate, EndDate=@EndDate,StartTime=@StartTime, EndTime=@EndTime, Name=@Name, Uniform=@Uniform, Comment=@Comment,DOW=@DOW";
            NonQuery nq = new NonQuery(mConnMgr);
            if (mShifts == null)
                mShifts = new List<SMap>(dtbl.Rows.Count);
            
            foreach (DataRow r in dtbl.Rows)
            {
                PrimaryKey contractKey = null;
                PrimaryKey siteKey = null;
                // The contract key is set only when the source row had one, and a site is remapped
                // only when it had one. An unmapped site becomes null.
                if (!r.IsNull("FK_Contracts"))
                {
                    contractKey = mContractKey;
                }
                if (!r.IsNull("FK_Sites"))
                {
                    siteKey = GetNewKey(mSites, new PrimaryKey(r, "FK_Sites"));
                }

                nq.Reset(sql);
                nq.AddInputParameter("@FK_Contracts", contractKey);
                nq.AddInputParameter("@FK_Sites", siteKey);
                nq.AddInputParameter("@Name", r["Name"]);
                nq.AddInputParameter("@Uniform", r["Uniform"]);
                nq.AddInputParameter("@Comment", r["Comment"]);
                nq.AddInputParameter("@DOW", r["DOW"]);

                nq.AddInputParameter("@StartDate", StartDate);
                nq.AddInputParameter("@StartTime", TimeSpan.Zero);
                nq.AddInputParameter("@EndDate", r["EndDate"]);
                nq.AddInputParameter("@EndTime", r["EndTime"]);

                SMap m = new SMap();
                m.mOrig = new PrimaryKey(r);
                m.mNew = nq.Run((PrimaryKey)null);
                mShifts.Add(m);
            }
            nq.Close();
            return true;
        }
        /// <summary>
        /// Copies non-deprecated documents attached to the base contract or to any cloned site,
        /// post, shift or assignment, including the stored file data. Each foreign key is remapped
        /// to its clone.
        /// </summary>
        private bool CloneDocuments()
        {
            LOG("Cloning documents");

            string sql = "SELECT documents.* FROM documents WHERE Deprecated=@Deprecated AND (FK_Contracts=@FK_Contracts";

            // Each map adds an OR clause only when it holds keys, so documents of pieces that were
            // not cloned are not selected.
            sql += CreateSQL(mSites, "FK_Sites", " OR ");
            sql += CreateSQL(mPosts, "FK_Posts", " OR ");
            sql += CreateSQL(mShifts, "FK_Shifts", " OR ");
            sql += CreateSQL(mAssignments, "FK_Assignments", " OR ");

            sql += ")";
            Query q = new Query(mConnMgr, sql, "documents");
            q.AddInputParameter("@FK_Contracts", mBaseContractKey);
            q.AddInputParameter("@Deprecated", false);
            DataTable dtbl = q.Run();

            NonQuery nq = new NonQuery(mConnMgr);
            sql = "INSERT INTO documents SET FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites, FK_Posts=@FK_Posts,FK_Shifts=@FK_Shifts, FK_Assignments=@FK_Assignments, FileName=@FileName, Descr=@Descr,FileDate=@FileDate, FileData=@FileData, FK_DocTypes=@FK_DocTypes, FK_Clients=@FK_Clients,FK_Users=@FK_Users, FK_Divisions=@FK_Divisions, Owner=@Owner, OwnerKey=@OwnerKey";

            foreach (DataRow r in dtbl.Rows)
            {
                // Owner and OwnerKey take the most specific link present, in the order contract,
                // site, post, shift, assignment, because each later check overwrites the earlier
                // one. Example: a row with both FK_Sites and FK_Posts gets the post owner and the
                // new post key.
                PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
                PrimaryKey ownerKey = null;
                PrimaryKey contractKey = null;

                if (!r.IsNull("FK_Contracts"))
                {
                    contractKey = mContractKey;
                    ownerKey = contractKey;
                    owner = PrimaryKey.EOwner.eContract;
                }

                PrimaryKey sitekey = null;
                if (!r.IsNull("FK_Sites"))
                {
                    sitekey = GetNewKey(mSites, new PrimaryKey(r, "FK_Sites"));
                    ownerKey = sitekey;
                    owner = PrimaryKey.EOwner.eSite;
                }

                PrimaryKey postKey = null;
                if (!r.IsNull("FK_Posts"))
                {
                    postKey = GetNewKey(mPosts, new PrimaryKey(r, "FK_Posts"));
                    ownerKey = postKey;
                    owner = PrimaryKey.EOwner.ePost;
                }

                PrimaryKey shiftKey = null;
                if (!r.IsNull("FK_Shifts"))
                {
                    shiftKey = GetNewKey(mShifts, new PrimaryKey(r, "FK_Shifts"));
                    ownerKey = shiftKey;
                    owner = PrimaryKey.EOwner.eShift;
                }

                PrimaryKey assignKey = null;
                if (!r.IsNull("FK_Assignments"))
                {
                    assignKey = GetNewKey(mAssignments, new PrimaryKey(r, "FK_Assignments"));
                    ownerKey = assignKey;
                    owner = PrimaryKey.EOwner.eAssignment;
                }

                nq.Reset(sql);
                nq.AddInputParameter("@FK_Contracts", contractKey);
                nq.AddInputParameter("@FK_Sites", sitekey);
                nq.AddInputParameter("@FK_Posts", postKey);
                nq.AddInputParameter("@FK_Shifts", shiftKey);
                nq.AddInputParameter("@FK_Assignments", assignKey);
                nq.AddInputParameter("@FileName", r["FileName"]);
                nq.AddInputParameter("@Descr", r["Descr"]);
                nq.AddInputParameter("@FileDate", r["FileDate"]);
                nq.AddInputParameter("@FileData", r["FileData"]);
                nq.AddInputParameter("@FK_DocTypes", r["FK_DocTypes"]);
                nq.AddInputParameter("@FK_Clients", r["FK_Clients"]);
                nq.AddInputParameter("@FK_Users", r["FK_Users"]);
                nq.AddInputParameter("@FK_Divisions", r["FK_Divisions"]);
                nq.AddInputParameter("@Owner", (int)owner);
                nq.AddInputParameter("@OwnerKey", ownerKey);
                nq.Run();
            }
            nq.Close();
            return true;
        }
        /// <summary>
        /// Copies scheduling requirements of the base contract and of cloned sites, posts and
        /// shifts. Each location column is remapped on its own, and the authorization, license,
        /// skill and group references are copied unchanged.
        /// </summary>
        private bool CreateRequirements()
        {
            LOG("Cloning requirements");
            string sql = "SELECT sch_requirements.* FROM sch_requirements WHERE FK_Contracts=@FK_Contracts";

            sql += CreateSQL(mSites, "FK_Sites", " OR ");
            sql += CreateSQL(mPosts, "FK_Posts", " OR ");
            sql += CreateSQL(mShifts, "FK_Shifts", " OR ");

            Query q = new Query(mConnMgr, sql, "sch_requirements");
            q.AddInputParameter("@FK_Contracts", mBaseContractKey);
            DataTable dtbl = q.Run();

            NonQuery nq = new NonQuery(mConnMgr);
            sql = "INSERT INTO sch_requirements SET FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites,FK_Posts=@FK_Posts, FK_Shifts=@FK_Shifts, FK_Authorizations=@FK_Authorizations,FK_Licenses=@FK_Licenses, FK_Skills=@FK_Skills, FK_Groups=@FK_Groups";
            foreach (DataRow r in dtbl.Rows)
            {
                PrimaryKey contractKey = null;
                PrimaryKey siteKey = null;
                PrimaryKey postKey = null;
                PrimaryKey shiftKey = null;

                // A set contract column always becomes the new contract. Site, post and shift keys
                // become their clones, or null when they have no mapping.
                if (!r.IsNull("FK_Contracts"))
                {
                    contractKey = mContractKey;
                }

                if (!r.IsNull("FK_Sites"))
                {
                    siteKey = GetNewKey(mSites, new PrimaryKey(r, "FK_Sites"));
                }
                if (!r.IsNull("FK_Posts"))
                {
                    postKey = GetNewKey(mPosts, new PrimaryKey(r, "FK_Posts"));
                }

                if (!r.IsNull("FK_Shifts"))
                {
                    shiftKey = GetNewKey(mShifts, new PrimaryKey(r, "FK_Shifts"));
                }

                nq.Reset(sql);
                nq.AddInputParameter("@FK_Contracts", contractKey);
                nq.AddInputParameter("@FK_Sites", siteKey);
                nq.AddInputParameter("@FK_Posts", postKey);
                nq.AddInputParameter("@FK_Shifts", shiftKey);
                nq.AddInputParameter("@FK_Authorizations", r["FK_Authorizations"]);
                nq.AddInputParameter("@FK_Licenses", r["FK_Licenses"]);
                nq.AddInputParameter("@FK_Skills", r["FK_Skills"]);
                nq.AddInputParameter("@FK_Groups", r["FK_Groups"]);
                nq.Run();
            }
            nq.Close();
            return true;
        }

        /// <summary>
        /// Gives a link row to every contact of the base contract, or of a cloned site or post,
        /// that has none yet. The link points at the contact's own current location and is flagged
        /// Primary and Client. This runs before CreateNewContactLinks so that those contacts' links
        /// are copied too.
        /// </summary>
        private bool UpdateOldContacts()
        {
            LOG("Updating old contacts");
            // The LEFT JOIN gives one row per existing link, and a null LinkKey marks contacts
            // with no link at all. Only those rows are processed below.
            string sql = "SELECT contacts.PK_Index, FK_Contracts, FK_Sites, FK_Posts, contact_links.PK_Index AS LinkKey FROM contacts LEFT JOIN contact_links ON contact_links.FK_Contacts=contacts.PK_Index WHERE FK_Contracts=@FK_Contracts";
            sql += CreateSQL(mSites, "FK_Sites", " OR ");
            sql += CreateSQL(mPosts, "FK_Posts", " OR ");

            Query q = new Query(mConnMgr, sql, "contacts");
            q.AddInputParameter("@FK_Contracts", mBaseContractKey);
            DataTable dt = q.Run();
            q.Close();

            if (dt.Rows.Count == 0)
                return true;

            sql = "INSERT contact_links SET FK_Contacts=@FK_Contacts ,FK_LinkLoc=@FK_LinkLoc, FO_LinkLoc=@FO_LinkLoc, LinkOptions=@LinkOptions";
            NonQuery nq = new NonQuery(mConnMgr);
            foreach (DataRow r in dt.Rows)
            {
                if(r.IsNull("LinkKey"))
                {
                    PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
                    PrimaryKey linkLoc = null;

                    // The post is preferred over the site, but a contract key overrides both
                    // because its check is a separate if. Example: a contact with FK_Contracts and
                    // FK_Sites is linked to the contract.
                    if (!r.IsNull("FK_Posts"))
                    {
                        owner = PrimaryKey.EOwner.ePost;
                        linkLoc = new PrimaryKey(r, "FK_Posts");
                    }
                    else if (!r.IsNull("FK_Sites"))
                    {
                        owner = PrimaryKey.EOwner.eSite;
                        linkLoc = new PrimaryKey(r, "FK_Sites");
                    }
                    if (!r.IsNull("FK_Contracts"))
                    {
                        owner = PrimaryKey.EOwner.eContract;
                        linkLoc = new PrimaryKey(r, "FK_Contracts");
                    }

                    if (linkLoc != null)
                    {
                        // A failed insert is logged and skipped, so one bad contact does not abort
                        // the whole clone.
                        try
                        {
                            nq.Reset(sql);
                            nq.AddInputParameter("@FK_Contacts", r["PK_Index"]);
                            nq.AddInputParameter("@FK_LinkLoc", linkLoc);
                            nq.AddInputParameter("@FO_LinkLoc", (int)owner);
                            nq.AddInputParameter("@LinkOptions", (int)(ContactLink.EOptions.Primary | ContactLink.EOptions.Client ));
                            nq.Run();
                        }
                        catch(Exception excep)
                        {
                            Logger.gLogger.Error(excep, "Could not update old contact", null);
                        }
                    }
                }
            }
            nq.Close();

            return true;
        }

        /// <summary>
        /// Copies each contact link that points at the base contract or at a cloned site or post so
        /// it points at the matching new record. When a copied link was Primary, the original link
        /// is rewritten without that flag.
        /// </summary>
        private bool CreateNewContactLinks()
        {
            LOG("Creating new contact links");
            string sql = "SELECT PK_Index, FK_Contacts, FK_LinkLoc, FO_LinkLoc, LinkOptions FROM contact_links WHERE (FO_LinkLoc=@Contract AND FK_LinkLoc=@FK_Contracts)";

            // The site and post alternatives are added only when those maps have keys, so the
            // bracketed lists are never empty.
            if (mSites != null && mSites.Count > 0)
            {
                sql += " OR (FO_LinkLoc=@Site AND FK_LinkLoc IN " + CreateSQL(mSites) + ")";
            }

            if (mPosts != null && mPosts.Count > 0)
            {
                sql += " OR (FO_LinkLoc=@Post AND FK_LinkLoc IN " + CreateSQL(mPosts) + ")";
            }

            Query q = new Query(mConnMgr, sql, "contact_links");
            q.AddInputParameter("@FK_Contracts", mBaseContractKey);
            q.AddInputParameter("@Contract", (int)PrimaryKey.EOwner.eContract);
            if (mSites != null)
            {
                q.AddInputParameter("@Site", (int)PrimaryKey.EOwner.eSite);
            }
            if (mPosts != null)
            {
                q.AddInputParameter("@Post", (int)PrimaryKey.EOwner.ePost);
            }
            DataTable dt = q.Run();
            q.Close();

            if (dt.Rows.Count == 0)
                return true;

            string remove_sql = "UPDATE contact_links SET LinkOptions=@LinkOptions WHERE " + PrimaryKey.WhereClause;

            sql = "INSERT contact_links SET FK_Contacts=@FK_Contacts ,FK_LinkLoc=@FK_LinkLoc, FO_LinkLoc=@FO_LinkLoc, LinkOptions=@LinkOptions";
            NonQuery nq = new NonQuery(mConnMgr);
            foreach (DataRow r in dt.Rows)
            {
                ContactLink.EOptions opt = (ContactLink.EOptions)(int)r["LinkOptions"];

                PrimaryKey.EOwner owner = (PrimaryKey.EOwner)(int)r["FO_LinkLoc"];
                PrimaryKey loc = new PrimaryKey(r, "FK_LinkLoc");

                // The location is remapped by owner type. Links whose site or post has no clone,
                // and links of any other owner type, are skipped with continue.
                switch(owner)
                {
                    case PrimaryKey.EOwner.eContract:
                        if (loc != mBaseContractKey)
                            continue;
                        loc = mContractKey;
                        break;
                    case PrimaryKey.EOwner.eSite:
                        loc = GetNewKey(mSites, loc);
                        if (loc == null)
                            continue;
                        break;
                    case PrimaryKey.EOwner.ePost:
                        loc = GetNewKey(mPosts, loc);
                        if (loc == null)
                            continue;
                        break;
                    default:
                        continue;
                }

                try
                {
                    nq.Reset(sql);
                    nq.AddInputParameter("@FK_Contacts", r["FK_Contacts"]);
                    nq.AddInputParameter("@FK_LinkLoc", loc);
                    nq.AddInputParameter("@FO_LinkLoc", (int)owner);
                    nq.AddInputParameter("@LinkOptions", (int)opt);
                    nq.Run();

                    // The original keeps its other options and is stored as opt & ~1. The copy is
                    // written first, so if the insert throws, the original is left unchanged.
                    if ((opt & ContactLink.EOptions.Primary) != 0)
                    {
                        nq.Reset(remove_sql);
                        nq.AddInputParameter("@LinkOptions", (int)opt & ~1);
                        nq.AddInputParameter("@PK_Index", r["PK_Index"]);
                        nq.Run();
                    }
                }
                catch(Exception e)
                {
                    // Per-link failures are logged with the link's key, and the loop goes on with
                    // the next link.
                    Logger.gLogger.Error(e, $"Could not create\\modify links for {r["PK_Index"]}", null);
                }
            }
            nq.Close();
            return true;
        }

        /// <summary>
        /// Runs the two contact steps in the order they need: missing links are created first, then
        /// all links are copied to the new records.
        /// </summary>
        private bool CreateContacts()
        {
            LOG("Cloning contacts");

            if (!UpdateOldContacts())
                return false;

            if (!CreateNewContactLinks())
                return false;

            return true;
        }
        
        /// <summary>
        /// Moves equipment checkouts instead of copying them. Rows on the base contract or a cloned
        /// site are updated in place to point at the new contract and the mapped site.
        /// </summary>
        private bool TransferEquipment()
        {
            LOG("Transferring equipment");

            string sql = "SELECT eq_checkout.* FROM eq_checkout WHERE FK_Contracts=@FK_Contracts";
            sql += CreateSQL(mSites, "FK_Sites", " OR ");
            
            Query q = new Query(mConnMgr, sql, "eq_checkout");
            q.AddInputParameter("@FK_Contracts", mBaseContractKey);
            DataTable dt = q.Run();

            NonQuery nq = new NonQuery(mConnMgr);
            sql = "UPDATE eq_checkout SET FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites WHERE " + PrimaryKey.WhereClause;
            foreach(DataRow r in dt.Rows)
            {
                PrimaryKey contractKey = null;
                PrimaryKey siteKey = null;

                // A row without a contract key gets null, and a site with no clone in mSites gets
                // null.
                if (!r.IsNull("FK_Contracts"))
                {
                    contractKey = mContractKey;
                }

                if (!r.IsNull("FK_Sites"))
                {
                    siteKey = GetNewKey(mSites, new PrimaryKey(r, "FK_Sites"));
                }

                nq.Reset(sql);
                nq.AddInputParameter("@PK_Index", r["PK_Index"]);
                nq.AddInputParameter("@FK_Contracts", contractKey);
                nq.AddInputParameter("@FK_Sites", siteKey);
                nq.Run();
            }
            nq.Close();

            return true;
        }

        private bool CreatePAs()
        {
            LOG("Cloning permanent assignments");

            // Permanent assignments hang off shifts (and their assignments); with no shifts cloned
            // there are none to copy, and the WHERE clause below would be empty.
            if (mShifts == null || mShifts.Count == 0)
                return true;

            // Permanent assignments tied to any cloned shift, plus those tied to cloned
            // assignments when that map has keys.
            string sql = "SELECT sch_permassignments.* FROM sch_permassignments WHERE ";
            sql += CreateSQL(mShifts, "FK_Shifts", "");
            sql += CreateSQL(mAssignments, "FK_Assignments", " OR ");

            Query q = new Query(mConnMgr, sql, "sch_permassignments");
            DataTable dtbl = q.Run();

            NonQuery nq = new NonQuery(mConnMgr);
            sql = "INSERT INTO sch_permassignments SET FK_Shifts=@FK_Shifts, FK_Assignments=@FK_Assignments,FK_Employees=@FK_Employees, DOW=@DOW, StartDate=@StartDate, EndDate=@EndDate,StartTime=@StartTime, EndTime=@EndTime, Active=@Active";
            foreach (DataRow r in dtbl.Rows)
            {
                PrimaryKey shiftKey = null;
                PrimaryKey assignKey = null;

                if (!r.IsNull("FK_Shifts"))
                {
                    shiftKey = GetNewKey(mShifts, new PrimaryKey(r, "FK_Shifts"));
                }
                if (!r.IsNull("FK_Assignments"))
                {
                    assignKey = GetNewKey(mAssignments, new PrimaryKey(r, "FK_Assignments"));
                }

                // Assignments that ended on or before the clone start are skipped. Open-ended ones
                // and ones ending later are copied with their original dates and times.
                if (!r.IsNull("EndDate"))
                {
                    if ((DateTime)r["EndDate"] <= mStartDate)
                        continue;
                }

                nq.Reset(sql);
                nq.AddInputParameter("@FK_Shifts", shiftKey);
                nq.AddInputParameter("@FK_Assignments", assignKey);
                nq.AddInputParameter("@FK_Employees", r["FK_Employees"]);
                nq.AddInputParameter("@DOW", r["DOW"]);
                nq.AddInputParameter("@StartDate", r["StartDate"]);
                nq.AddInputParameter("@EndDate", r["EndDate"]);
                nq.AddInputParameter("@StartTime", r["StartTime"]);
                nq.AddInputParameter("@EndTime", r["EndTime"]);
                nq.AddInputParameter("@Active", r["Active"]);

                nq.Run();
            }
            nq.Close();


            return true;
        }
        /// <summary>
        /// Inserts a copy of one pay rate row and returns the new key, or returns null without
        /// inserting anything. Only the first non-null owner column is carried over, in the order
        /// contract, site, post, shift, assignment. If that owner has no clone, every key is null
        /// and the row is skipped.
        /// </summary>
        private PrimaryKey CreateOnePayRate(DataRow inRow, NonQuery nq)
        {
            string sql = "INSERT INTO sch_payrates SET FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites,FK_Posts=@FK_Posts, FK_Shifts=@FK_Shifts, FK_Assignments=@FK_Assignments,WUseOvertimeRate=@WUseOvertimeRate, WUseHolidayRate=@WUseHolidayRate, WBaseRate=@WBaseRate,WOTRate=@WOTRate, WHolRate=@WHolRate, BUseOvertimeRate=@BUseOvertimeRate, BUseHolidayRate=@BUseHolidayRate,BBaseRate=@BBaseRate, BOTRate=@BOTRate, BHolRate=@BHolRate, UseGeneralBreaks=@UseGeneralBreaks,GenBreaksQty=@GenBreaksQty, GenBreaksDur=@GenBreaksDur, GenBreaksPay=@GenBreaksPay,GenBreaksBill=@GenBreaksBill, UseMealBreaks=@UseMealBreaks, MealBreaksQty=@MealBreaksQty,MealBreaksDur=@MealBreaksDur, MealBreaksPay=@MealBreaksPay, MealBreaksBill=@MealBreaksBill,SickHours=@SickHours, SickPeriod=@SickPeriod, UseVacation=@UseVacation, HolWorkBefore=@HolWorkBefore,HolWorkAfter=@HolWorkAfter, UsePTO=@UsePTO, BillingOptions=@BillingOptions, EffDate=@EffDate";


            PrimaryKey contractKey = null;
            PrimaryKey siteKey = null;
            PrimaryKey postKey = null;
            PrimaryKey shiftKey = null;
            PrimaryKey assignKey = null;

            if (!inRow.IsNull("FK_Contracts"))
            {
                contractKey = mContractKey;
            }
            else if (!inRow.IsNull("FK_Sites"))
            {
                siteKey = GetNewKey(mSites, new PrimaryKey(inRow, "FK_Sites"));
            }
            else if (!inRow.IsNull("FK_Posts"))
            {
                postKey = GetNewKey(mPosts, new PrimaryKey(inRow, "FK_Posts"));
            }
            else if (!inRow.IsNull("FK_Shifts"))
            {
                shiftKey = GetNewKey(mShifts, new PrimaryKey(inRow, "FK_Shifts"));
            }
            else if (!inRow.IsNull("FK_Assignments"))
            {
                assignKey = GetNewKey(mAssignments, new PrimaryKey(inRow, "FK_Assignments"));
            }

            if (contractKey == null && siteKey == null && postKey == null && shiftKey == null && assignKey == null)
            {
                return null;
            }

            nq.Reset(sql);
            nq.AddInputParameter("@FK_Contracts", contractKey);
            nq.AddInputParameter("@FK_Sites", siteKey);
            nq.AddInputParameter("@FK_Posts", postKey);
            nq.AddInputParameter("@FK_Shifts", shiftKey);
            nq.AddInputParameter("@FK_Assignments", assignKey);

            nq.AddInputParameter("@WUseOvertimeRate", inRow["WUseOvertimeRate"]);
            nq.AddInputParameter("@WUseHolidayRate", inRow["WUseHolidayRate"]);
            nq.AddInputParameter("@WBaseRate", inRow["WBaseRate"]);
            nq.AddInputParameter("@WOTRate", inRow["WOTRate"]);
            nq.AddInputParameter("@WHolRate", inRow["WHolRate"]);

            nq.AddInputParameter("@BUseOvertimeRate", inRow["BUseOvertimeRate"]);
            nq.AddInputParameter("@BUseHolidayRate", inRow["BUseHolidayRate"]);
            nq.AddInputParameter("@BBaseRate", inRow["BBaseRate"]);
            nq.AddInputParameter("@BOTRate", inRow["BOTRate"]);
            nq.AddInputParameter("@BHolRate", inRow["BHolRate"]);

            nq.AddInputParameter("@UseGeneralBreaks", inRow["UseGeneralBreaks"]);
            nq.AddInputParameter("@GenBreaksQty", inRow["GenBreaksQty"]);
            nq.AddInputParameter("@GenBreaksDur", inRow["GenBreaksDur"]);
            nq.AddInputParameter("@GenBreaksPay", inRow["GenBreaksPay"]);
            nq.AddInputParameter("@GenBreaksBill", inRow["GenBreaksBill"]);

            nq.AddInputParameter("@UseMealBreaks", inRow["UseMealBreaks"]);
            nq.AddInputParameter("@MealBreaksQty", inRow["MealBreaksQty"]);
            nq.AddInputParameter("@MealBreaksDur", inRow["MealBreaksDur"]);
            nq.AddInputParameter("@MealBreaksPay", inRow["MealBreaksPay"]);
            nq.AddInputParameter("@MealBreaksBill", inRow["MealBreaksBill"]);

            nq.AddInputParameter("@SickHours", inRow["SickHours"]);
            nq.AddInputParameter("@SickPeriod", inRow["SickPeriod"]);

            nq.AddInputParameter("@UseVacation", inRow["UseVacation"]);
            nq.AddInputParameter("@HolWorkBefore", inRow["HolWorkBefore"]);
            nq.AddInputParameter("@HolWorkAfter", inRow["HolWorkAfter"]);

            nq.AddInputParameter("@UsePTO", inRow["UsePTO"]);

            nq.AddInputParameter("@BillingOptions", inRow["BillingOptions"]);

            // The effective date is raised to the clone start. Example: a rate effective before
            // the start becomes effective on the start date, and one dated after the start keeps
            // its date.
            DateTime eff = (DateTime)inRow["EffDate"];
            if (eff < mStartDate)
                eff = mStartDate;
            nq.AddInputParameter("@EffDate", eff);

            return nq.Run((PrimaryKey)null);
        }

        /// <summary>
        /// Copies pay rates of the base contract and of every cloned site, post, shift and
        /// assignment. It keeps a local old/new map so their benefits, vacations, holidays and
        /// shift differentials can be copied under the new rates.
        /// </summary>
        private bool CreatePayRates()
        {
            LOG("Cloning payrates");

            string sql = "SELECT sch_payrates.* FROM sch_payrates WHERE FK_Contracts=@FK_Contracts";

            sql += CreateSQL(mSites, "FK_Sites", " OR ");
            sql += CreateSQL(mPosts, "FK_Posts", " OR ");
            sql += CreateSQL(mShifts, "FK_Shifts", " OR ");
            sql += CreateSQL(mAssignments, "FK_Assignments", " OR ");

            Query q = new Query(mConnMgr, sql, "sch_payrates");
            q.AddInputParameter("@FK_Contracts", mBaseContractKey);
            DataTable dt = q.Run();

            // The map is local because no other step needs pay rate keys. Each entry's mNew is
            // whatever CreateOnePayRate returned.
            List<SMap> payrate_map = new List<SMap>(dt.Rows.Count);
            NonQuery nq = new NonQuery(mConnMgr);
            foreach(DataRow r in dt.Rows)
            {
                SMap m = new SMap();
                m.mOrig = new PrimaryKey(r);
                m.mNew = CreateOnePayRate(r, nq);
                payrate_map.Add(m);
            }

            // With no pay rates there is nothing under them to copy (and an empty key list would
            // leave the WHERE clauses below empty).
            if (payrate_map.Count == 0)
            {
                q.Close();
                nq.Close();
                return true;
            }

            LOG("Cloning payrate benefits");
            // Each child table is read in one query over all source pay rates, and each row's
            // FK_PayRates is swapped through payrate_map.
            sql = "SELECT sch_benefits.* FROM sch_benefits WHERE ";
            sql += CreateSQL(payrate_map, "FK_PayRates", "");
            q.Reset(sql);
            DataTable ben_tbl = q.Run();

            sql = "INSERT INTO sch_benefits SET FK_PayRates=@FK_PayRates, Name=@Name, Rate=@Rate,OnPaycheck=@OnPaycheck, MinHours=@MinHours, MaxHours=@MaxHours, EligHours=@EligHours,Reqs=@Reqs, Options=@Options";
            foreach (DataRow r in ben_tbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@FK_PayRates", GetNewKey(payrate_map, new PrimaryKey(r, "FK_PayRates")));
                nq.AddInputParameter("@Name", r["Name"]);
                nq.AddInputParameter("@Rate", r["Rate"]);
                nq.AddInputParameter("@OnPaycheck", r["OnPaycheck"]);
                nq.AddInputParameter("@MinHours", r["MinHours"]);
                nq.AddInputParameter("@MaxHours", r["MaxHours"]);
                nq.AddInputParameter("@EligHours", r["EligHours"]);
                nq.AddInputParameter("@Reqs", r["Reqs"]);
                nq.AddInputParameter("@Options", r["Options"]);
                nq.Run();
            }


            LOG("Cloning payrate vacations");
            sql = "SELECT sch_vacations.* FROM sch_vacations WHERE ";
            sql += CreateSQL(payrate_map, "FK_PayRates", "");
            q.Reset(sql);
            DataTable vac_tbl = q.Run();

            sql = "INSERT INTO sch_vacations SET FK_PayRates=@FK_PayRates, Years=@Years, Hours=@Hours";
            foreach (DataRow r in vac_tbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@FK_PayRates", GetNewKey(payrate_map, new PrimaryKey(r, "FK_PayRates")));
                nq.AddInputParameter("@Years", r["Years"]);
                nq.AddInputParameter("@Hours", r["Hours"]);
                nq.Run();
            }

            LOG("Cloning payrate holidays");
            sql = "SELECT sch_holidays.* FROM sch_holidays WHERE ";
            sql += CreateSQL(payrate_map, "FK_PayRates", "");
            q.Reset(sql);
            DataTable holiday_tbl = q.Run();

            sql = "INSERT INTO sch_holidays SET FK_PayRates=@FK_PayRates, FK_Holidays=@FK_Holidays";
            foreach (DataRow r in holiday_tbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@FK_PayRates", GetNewKey(payrate_map, new PrimaryKey(r, "FK_PayRates")));
                nq.AddInputParameter("@FK_Holidays", r["FK_Holidays"]);
                nq.Run();
            }

            LOG("Cloning payrate shift diffs");
            sql = "SELECT sch_shiftdiffs.* FROM sch_shiftdiffs WHERE ";
            sql += CreateSQL(payrate_map, "FK_PayRates", "");
            q.Reset(sql);
            DataTable diff_tbl = q.Run();

            sql = "INSERT INTO sch_shiftdiffs SET FK_PayRates=@FK_PayRates, StartTime=@StartTime,EndTime=@EndTime, Rate=@Rate, RateType=@RateType";
            foreach (DataRow r in diff_tbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@FK_PayRates", GetNewKey(payrate_map, new PrimaryKey(r, "FK_PayRates")));
                nq.AddInputParameter("@StartTime", r["StartTime"]);
                nq.AddInputParameter("@EndTime", r["EndTime"]);
                nq.AddInputParameter("@Rate", r["Rate"]);
                nq.AddInputParameter("@RateType", r["RateType"]);
                nq.Run();
            }

            q.Close();
            nq.Close();
            return true;
        }

        /// <summary>
        /// Copies holiday exceptions attached to cloned shifts onto the matching new shifts.
        /// CloneParts calls it only when mShifts holds keys, so the WHERE clause is never empty.
        /// </summary>
        private bool CreateNonWorkingHolidays()
        {
            LOG("Cloning non-working holidays");

            string sql = "SELECT sch_holidays.* FROM sch_holidays WHERE ";
            sql += CreateSQL(mShifts, "sch_holidays.FK_Shifts", "");

            Query q = new Query(mConnMgr, sql, "sch_holidays");
            DataTable dtbl = q.Run();
            q.Close();

            sql = "INSERT INTO sch_holidays SET FK_Shifts=@FK_Shifts, FK_Holidays=@FK_Holidays";
            NonQuery nq = new NonQuery(mConnMgr);
            foreach (DataRow r in dtbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@FK_Shifts", GetNewKey(mShifts, new PrimaryKey(r, "FK_Shifts")));
                nq.AddInputParameter("@FK_Holidays", r["FK_Holidays"]);
                nq.Run();
            }
            nq.Close();
            return true;
        }

        /// <summary>
        /// Copies every assignment of the cloned shifts onto the new shifts and builds
        /// mAssignments. It runs only when mShifts holds keys.
        /// </summary>
        private bool CreateAssignments()
        {
            LOG("Cloning assignments");
            string sql = "SELECT sch_assignments.* FROM sch_assignments LEFT JOIN sch_shifts ON sch_assignments.FK_Shifts=sch_shifts.PK_Index WHERE ";
            sql += CreateSQL(mShifts, "sch_assignments.FK_Shifts", "");

            Query q = new Query(mConnMgr, sql, "sch_assignments");
            DataTable dtbl = q.Run();
            q.Close();

            sql = "INSERT INTO sch_assignments SET FK_Shifts=@FK_Shifts, Name=@Name, Uniform=@Uniform,Comments=@Comments, Supervisor=@Supervisor, Gender=@Gender";
            NonQuery nq = new NonQuery(mConnMgr);
            // The map is replaced on each call and sized for the rows found.
            mAssignments = new List<SMap>(dtbl.Rows.Count);
            foreach (DataRow r in dtbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@FK_Shifts", GetNewKey(mShifts, new PrimaryKey(r, "FK_Shifts")));
                nq.AddInputParameter("@Name", r["Name"]);
                nq.AddInputParameter("@Uniform", r["Uniform"]);
                nq.AddInputParameter("@Comments", r["Comments"]);
                nq.AddInputParameter("@Supervisor", r["Supervisor"]);
                nq.AddInputParameter("@Gender", r["Gender"]);
                SMap m = new SMap();
                m.mOrig = new PrimaryKey(r);
                m.mNew = nq.Run((PrimaryKey)null);
                mAssignments.Add(m);
            }
            nq.Close();
            return true;
        }

        /// <summary>
        /// Copies shifts of the cloned posts that have not ended before the clone start. It creates
        /// a new mShifts list, which CreateDefShifts later extends.
        /// </summary>
        private bool CreateShifts()
        {
            // Shifts can only be attached to cloned posts. With none there is nothing to copy, and
            // mShifts stays as it was.
            if (mPosts == null || mPosts.Count == 0)
            {
                return true;
            }

            LOG("Cloning shifts");
            
            string sql = "SELECT sch_shifts.* FROM sch_shifts LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index WHERE (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>=@Start)";
            sql += CreateSQL(mPosts, "sch_shifts.FK_Posts", " AND ");

            Query q = new Query(mConnMgr, sql, "sch_shifts");
            q.AddInputParameter("@Start", StartDate);
            DataTable dtbl = q.Run();
            q.Close();

            sql = "INSERT INTO sch_shifts SET FK_Posts=@FK_Posts, StartDate=@StartDate, EndDate=@EndDate,StartTime=@StartTime, EndTime=@EndTime, Name=@Name, Uniform=@Uniform, Comment=@Comment,DOW=@DOW";
            NonQuery nq = new NonQuery(mConnMgr);
            mShifts = new List<SMap>(dtbl.Rows.Count);
            foreach (DataRow r in dtbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@FK_Posts", GetNewKey(mPosts, new PrimaryKey(r, "FK_Posts")));
                nq.AddInputParameter("@Name", r["Name"]);
                nq.AddInputParameter("@Uniform", r["Uniform"]);
                nq.AddInputParameter("@Comment", r["Comment"]);
                nq.AddInputParameter("@DOW", r["DOW"]);

                // A shift that started earlier is moved to the clone start date but keeps its
                // StartTime. Later shifts keep their original dates.
                if ((DateTime)r["StartDate"] < StartDate)
                {
                    nq.AddInputParameter("@StartDate", StartDate);
                }
                else
                {
                    nq.AddInputParameter("@StartDate", r["StartDate"]);
                }
                nq.AddInputParameter("@StartTime", r["StartTime"]);
                nq.AddInputParameter("@EndDate", r["EndDate"]);
                nq.AddInputParameter("@EndTime", r["EndTime"]);

                SMap m = new SMap();
                m.mOrig = new PrimaryKey(r);
                m.mNew = nq.Run((PrimaryKey)null);
                mShifts.Add(m);
            }
            nq.Close();
            return true;
        }

        /// <summary>
        /// Copies posts of the cloned sites that are open-ended or end on or after the clone start,
        /// and builds mPosts for the shift, document, requirement, pay rate and contact steps.
        /// </summary>
        private bool CreatePosts()
        {
            if (mSites == null || mSites.Count == 0)
            {
                return true;
            }

            LOG("Cloning posts");

            string sql = "SELECT posts.* FROM posts LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index WHERE (posts.EndDate IS NULL OR posts.EndDate>=@Start)";
            sql += CreateSQL(mSites, "posts.FK_Sites", " AND ");

            Query q = new Query(mConnMgr, sql, "posts");
            q.AddInputParameter("@Start", StartDate);
            DataTable dtbl = q.Run();
            q.Close();

            sql = "INSERT INTO posts SET FK_Sites=@FK_Sites, Name=@Name, Location=@Location, Comments=@Comments,StartDate=@StartDate, EndDate=@EndDate, StartTime=@StartTime, EndTime=@EndTime, PIN=@PIN,Options=@Options";
            NonQuery nq = new NonQuery(mConnMgr);
            mPosts = new List<SMap>(dtbl.Rows.Count);
            foreach (DataRow r in dtbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@FK_Sites", GetNewKey(mSites, new PrimaryKey(r, "FK_Sites")));
                nq.AddInputParameter("@Name", r["Name"]);
                nq.AddInputParameter("@Location", r["Location"]);
                nq.AddInputParameter("@Comments", r["Comments"]);
                nq.AddInputParameter("@PIN", r["PIN"]);
                nq.AddInputParameter("@Options", r["Options"]);

                // A post that started before the clone start is moved to the start date at
                // midnight. Example: a post starting ten days before the start, at 08:00, is
                // copied as starting on the start date at 00:00. Posts starting later keep their
                // date and time.
                if ((DateTime)r["StartDate"] < StartDate)
                {
                    nq.AddInputParameter("@StartDate", StartDate);
                    nq.AddInputParameter("@StartTime", TimeSpan.Zero);
                }
                else
                {
                    nq.AddInputParameter("@StartDate", r["StartDate"]);
                    nq.AddInputParameter("@StartTime", r["StartTime"]);
                }
                nq.AddInputParameter("@EndDate", r["EndDate"]);
                nq.AddInputParameter("@EndTime", r["EndTime"]);

                SMap m = new SMap();
                m.mOrig = new PrimaryKey(r);
                m.mNew = nq.Run((PrimaryKey)null);
                mPosts.Add(m);
            }
            nq.Close();
            return true;
        }
        /// <summary>
        /// Copies the base contract's sites, filtered by the two checkbox states, then copies each
        /// cloned site's addresses. The result fills mSites, which almost every later step depends
        /// on.
        /// </summary>
        private bool CreateSites(bool inActives, bool inInactives)
        {
            if (!inActives && !inInactives)
            {
                return true;
            }
            LOG("Cloning sites");

            string sql = "SELECT sites.* FROM sites WHERE FK_Contracts=@FK_Contracts";
            // With exactly one box ticked, sites are filtered by Status: 1 when only active sites
            // are wanted, 0 when only inactive ones. With both ticked, no status filter is added.
            if (inActives != inInactives)
            {
                sql += " AND sites.Status=@Status";
            }

            Query q = new Query(mConnMgr, sql, "sites");
            if (inActives != inInactives)
            {
                q.AddInputParameter("@Status", inActives ? 1 : 0);
            }
            q.AddInputParameter("@FK_Contracts", mBaseContractKey);
            DataTable dtbl = q.Run();

            sql = "INSERT INTO sites SET Name=@Name, Comments=@Comments, BillingID=@BillingID, FK_Contracts=@FK_Contracts,PIN=@PIN, CID_Required=@CID_Required, CID_Learn=@CID_Learn, Status=@Status, SiteDefSchOptions=@SiteDefSchOptions,TimeZoneID=@TimeZoneID, FK_Divisions=@FK_Divisions, StartDate_=@StartDate, EndDate_=@EndDate";
            NonQuery nq = new NonQuery(mConnMgr);
            mSites = new List<SMap>(dtbl.Rows.Count);
            foreach (DataRow r in dtbl.Rows)
            {
                nq.Reset(sql);
                nq.AddInputParameter("@Name", r["Name"]);
                nq.AddInputParameter("@Comments", r["Comments"]);
                nq.AddInputParameter("@BillingID", r["BillingID"]);
                nq.AddInputParameter("@FK_Contracts", mContractKey);
                nq.AddInputParameter("@PIN", r["PIN"]);
                nq.AddInputParameter("@CID_Required", r["CID_Required"]);
                nq.AddInputParameter("@CID_Learn", r["CID_Learn"]);
                nq.AddInputParameter("@TimeZoneID", r["TimeZoneID"]);
                nq.AddInputParameter("@FK_Divisions", r["FK_Divisions"]);
                nq.AddInputParameter("@SiteDefSchOptions", r["SiteDefSchOptions"]);

                Site.EStatus statusCode = (Site.EStatus)(int)r["Status"];
                // The site start becomes the later of its own start and the clone start, and a
                // null start becomes the clone start.
                DateTime startDate = r.IsNull("StartDate_") ? StartDate : (DateTime)r["StartDate_"];
                if (startDate < StartDate)
                    startDate = StartDate;


                if (r.IsNull("EndDate_"))
                {
                    nq.AddInputParameter("@EndDate", null);
                }
                else
                {
                    DateTime endDate = (DateTime)r["EndDate_"];
                    // A site that ended before the clone start is copied as eInactive and keeps
                    // its original start date. Example: a site that ended five days before the
                    // start is saved inactive with its old dates, while one ending later keeps its
                    // status and the adjusted start.
                    if (endDate < StartDate)
                    {
                        statusCode = (Site.EStatus)Enum.Parse(typeof(Site.EStatus), "eInactive");
                        startDate = (DateTime)r["StartDate_"];
                    }
                    nq.AddInputParameter("@EndDate", endDate);
                }
                nq.AddInputParameter("@StartDate", startDate);
                nq.AddInputParameter("@Status", (int)statusCode);
                
                SMap m = new SMap();
                m.mOrig = new PrimaryKey(r);
                m.mNew = nq.Run((PrimaryKey)null);
                mSites.Add(m);
            }

            // Addresses are read per cloned site by the old key and inserted under the new site
            // key. Sites without addresses are skipped.
            LOG("Cloning site addresses");
            sql = "SELECT * FROM addresses WHERE FK_Sites=@FK_Sites";
            foreach(SMap m in mSites)
            {
                q.Reset(sql);
                q.AddInputParameter("@FK_Sites", m.mOrig);
                dtbl = q.Run();
                if (dtbl.Rows.Count == 0)
                    continue;

                string ins_addr_sql = "INSERT INTO addresses SET Address=@Address, City=@City, State=@State, Zip=@Zip,Descr=@Descr, FK_Sites=@FK_Sites, HUBZone=@HUBZone, GPS_Lat=@GPS_Lat, GPS_Lon=@GPS_Lon,Options=@Options";
                foreach (DataRow r in dtbl.Rows)
                {
                    nq.Reset(ins_addr_sql);
                    nq.AddInputParameter("@Address", r["Address"]);
                    nq.AddInputParameter("@City", r["City"]);
                    nq.AddInputParameter("@State", r["State"]);
                    nq.AddInputParameter("@Zip", r["Zip"]);
                    nq.AddInputParameter("@Descr", r["Descr"]);
                    nq.AddInputParameter("@FK_Sites", m.mNew);
                    nq.AddInputParameter("@HUBZone", r["HUBZone"]);
                    nq.AddInputParameter("@GPS_Lat", r["GPS_Lat"]);
                    nq.AddInputParameter("@GPS_Lon", r["GPS_Lon"]);
                    nq.AddInputParameter("@Options", r["Options"]);
                    nq.Run();
                }
            }
            q.Close();
            nq.Close();
            return true;
        }

        /// <summary>
        /// Inserts the new contract from the dialog values and the stored base values, and saves
        /// the returned key in mContractKey for every later step. It returns true whenever the
        /// insert does not throw.
        /// </summary>
        private bool CreateContract()
        {
            LOG("Creating new contract");
            string sql = "INSERT INTO contracts SET Number=@Number, StartDate=@StartDate, EndDate=@EndDate,Descr=@Descr, Name=@Name, FK_Clients=@FK_Clients, BillingID=@BillingID, Status=@Status,TimeZoneID=@TimeZoneID, FK_Divisions=@FK_Divisions, ContractType=@ContractType";

            NonQuery nq = new NonQuery(mConnMgr, sql);
            nq.AddInputParameter("@Number", mSafeUI.Text(t_ContractNo));
            nq.AddInputParameter("@StartDate", StartDate);
            if (EndDate.HasValue)
            {
                nq.AddInputParameter("@EndDate", EndDate.Value);
            }
            else
            {
                nq.AddInputParameter("@EndDate", null);
            }
            nq.AddInputParameter("@Descr", mDescr);
            // Name is taken from t_Descr, which holds the editable 'name and date' suggestion,
            // while Descr is the base contract's description.
            nq.AddInputParameter("@Name", t_Descr.Text);
            nq.AddInputParameter("@FK_Clients", mClientKey);
            nq.AddInputParameter("@BillingID", mSafeUI.Text(t_BillingID));
            // The stored status is the selected index minus one. Example: index 0 is saved as -1
            // and index 2 as 1.
            nq.AddInputParameter("@Status", mSafeUI.SelectedIndex(cb_Status) - 1);
            nq.AddInputParameter("@TimeZoneID", mTimeZone);

            // Index 0 is the '<same as client>' entry, which stores a null division. Any other
            // entry stores the selected division's value.
            if (mSafeUI.SelectedIndex(cb_Division) == 0)
            {
                nq.AddInputParameter("@FK_Divisions", null);
            }
            else
            {
                nq.AddInputParameter("@FK_Divisions", mSafeUI.SelectedValue(cb_Division));
            }

            nq.AddInputParameter("@ContractType", (int)mContractType);
            // The new key comes back from the insert. From here on, every step writes FK_Contracts
            // with this key.
            mContractKey = nq.Run((PrimaryKey)null);
            return true;
        }
        #endregion
    }
}
