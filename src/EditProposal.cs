/*
 * Windows form that edits a sales proposal: its header fields, personnel entries, equipment
 * entries (top-level or attached to a personnel entry), pricing variables and the billing rows
 * derived from them. LoadData or PrepareForNew reads the database into in-memory lists. Dialogs
 * change those lists and flag each item's LVIStatus, and ComputeAll turns pay rates, equipment
 * costs and variables into bill rates and billing totals. DoSave writes the proposal row first,
 * then personnel, equipment, variables and billing in that order, so each child can store keys
 * produced by an earlier step. Variations are copies saved under a shared master proposal key.
 */
namespace HQ
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using ActionSys;
    using static HQ.DatesSupport;
    using HQ.Data_Access;
    using HQ.Proposals;
    using HQ.Sales;


    /// <summary>
    /// Holds the editing state for one proposal. Editors opened on an existing proposal are tracked
    /// in mWindows so that GetWindow can find them by key.
    /// </summary>
    public class EditProposal : System.Windows.Forms.Form
    {
        #region Support Classes
        /// <summary>
        /// List row wrapping one personnel entry. It passes a null key to the base, because the
        /// entry's own key lives on Personnel. It also remembers the billing row computed for the
        /// entry.
        /// </summary>
        private class LVI_Personnel : PKListItem
        {
            public Proposal.CPersonnel Personnel { get; private set; }

            /// <summary>
            /// Set by LoadData when a stored billing row points at this personnel entry, and set
            /// again by DoComputeAll. b_RemovePersonnel_Click uses it to take the matching billing
            /// row out of the billing list.
            /// </summary>
            public LVI_Billing Billing { get; set; }

            public LVI_Personnel(Proposal.CPersonnel inPersonnel)
                : base((PrimaryKey)null)
            {
                this.Personnel = inPersonnel;
                this.UpdateItems();
            }

            /// <summary>
            /// Column text comes straight from the entry: hours with two decimals, pay rate as
            /// currency, part-time as a percentage, and the headcount last. The P2 format
            /// multiplies by 100, so 0.5 shows as 50.00 %. The row does not refresh by itself, so
            /// call this after the entry changes, as DoEditPersonnel does.
            /// </summary>
            public override void UpdateItems()
            {
                string[] items = new string[] {this.Personnel.Type,
                    this.Personnel.Comments == null ? "" : this.Personnel.Comments,
                    this.Personnel.Hours.ToString("N2"),
                    this.Personnel.PayRate.ToString("C2"),
                    this.Personnel.PartTime.ToString("P2"),
                    this.Personnel.Personnel.ToString()};
                SetItems(items);
            }
        }

        /// <summary>
        /// List row for one equipment entry. Top-level entries are kept in mEquipment. Entries
        /// attached to personnel get a fresh wrapper each time ShowEquipment runs.
        /// </summary>
        private class LVI_Equipment : PKListItem
        {
            public Proposal.CEquipment Equipment { get; set; }
            /// <summary>
            /// Linked to the billing row by LoadData and DoComputeAll for top-level equipment. When
            /// it is set, b_RemoveEquipment_Click removes that row from the billing list.
            /// </summary>
            public LVI_Billing Billing { get; set; }

            public LVI_Equipment(Proposal.CEquipment inEquipment)
                : base((PrimaryKey)null)
            {
                this.Equipment = inEquipment;
                this.UpdateItems();
            }

            /// <summary>
            /// Quantity is shown without decimals and cost as currency. Usage and cost basis are
            /// turned into text by CEquipment.AsString.
            /// </summary>
            public override void UpdateItems()
            {
                string[] items = new string[] {this.Equipment.Type,
                    this.Equipment.Comments == null ? "" : this.Equipment.Comments,
                    Proposal.CEquipment.AsString(this.Equipment.Usage),
                    this.Equipment.Quantity.ToString("N0"),
                    this.Equipment.Cost.ToString("C2"),
                    Proposal.CEquipment.AsString(this.Equipment.CostBasis)};
                SetItems(items);
            }
        }

        /// <summary>
        /// One row of the billing list: rate, hours, total, profit and risk for a personnel entry,
        /// a top-level equipment entry, or the unified summary. DoComputeAll compares mPersonnel
        /// and mEquipment by reference to find an existing row. SaveBilling writes their keys as
        /// foreign keys.
        /// </summary>
        public class LVI_Billing : PKListItem
        {
            public Proposal.CPersonnel mPersonnel { get; set; }
            public Proposal.CEquipment mEquipment { get; set; }

            /// <summary>
            /// True only for the summary row. UpdateItems colors that row pink, and SaveBilling
            /// stores the flag so that LoadData can find the row again.
            /// </summary>
            public bool mUnified { get; private set; }
            public string mTitle { get; set; }
            public string mComments { get; set; }
            public decimal Rate { get; set; }
            public decimal Hours { get; set; }
            public decimal Total { get; set; }
            public decimal Profit { get; set; }
            public decimal Risk { get; set; }

            /// <summary>
            /// Builds the unified summary row, whose title carries an asterisk prefix. Its figures
            /// stay zero until DoComputeAll fills them.
            /// </summary>
            public LVI_Billing()
                : base((PrimaryKey)null)
            {
                this.mUnified = true;
                this.mTitle = "* " + ProposalsLocalization.s_UnifiedBillingRate;
                this.UpdateItems();
            }

            /// <summary>
            /// Rebuilds a stored billing row. The numeric columns are unboxed as float before
            /// conversion to decimal, so they must arrive as single-precision values. Any other
            /// boxed type, or DBNull, throws InvalidCastException.
            /// </summary>
            public LVI_Billing(DataRow inRow)
                : base(inRow)
            {
                this.mTitle = inRow["Name"] as string;
                this.mComments = inRow["Comments"] as string;
                this.mUnified = Query.ExtractBool(inRow, "Unified", false);
                this.Rate = (decimal)(float)inRow["Rate"];
                this.Hours = (decimal)(float)inRow["Hours"];
                this.Total = (decimal)(float)inRow["Total"];
                this.Profit = (decimal)(float)inRow["Profit"];
                this.Risk = (decimal)(float)inRow["Risk"];
                this.UpdateItems();
            }

            /// <summary>
            /// Row for a personnel entry. The title is the type alone, or the type and comments
            /// joined by a dash: Type "Guard" with Comments "Night" gives "Guard - Night".
            /// </summary>
            public LVI_Billing(Proposal.CPersonnel inPersonnel)
                : base((PrimaryKey)null)
            {
                this.mPersonnel = inPersonnel;
                if (this.mPersonnel.Comments == null || this.mPersonnel.Comments.Length == 0)
                    this.mTitle = this.mPersonnel.Type;
                else
                    this.mTitle = string.Format("{0} - {1}", this.mPersonnel.Type, this.mPersonnel.Comments);
                this.UpdateItems();
            }

            /// <summary>
            /// Uses the same title rule as the personnel constructor, applied to the equipment type
            /// and comments.
            /// </summary>
            public LVI_Billing(Proposal.CEquipment inEquipment)
                : base((PrimaryKey)null)
            {
                this.mEquipment = inEquipment;
                if (this.mEquipment.Comments == null || this.mEquipment.Comments.Length == 0)
                    this.mTitle = this.mEquipment.Type;
                else
                    this.mTitle = string.Format("{0} - {1}", this.mEquipment.Type, this.mEquipment.Comments);
                this.UpdateItems();
            }


            /// <summary>
            /// Writes the seven columns in the billing list's column order; comments may be null.
            /// Unified rows get a pink background each time this runs.
            /// </summary>
            public override void UpdateItems()
            {
                string[] items = new string[] { mTitle,
                    this.Rate.ToString("C2"),
                    this.Hours.ToString("N2"),
                    this.Total.ToString("C2"),
                    this.Profit.ToString("C2"),
                    this.Risk.ToString("C2"),
                    this.mComments};
                SetItems(items);

                if (mUnified)
                    this.BackColor = Color.Pink;
            }
        }
        #endregion

        /// <summary>
        /// Registry of open editors, shared by all instances. The editing constructor adds to it
        /// and EditProposal_FormClosed removes from it.
        /// </summary>
        protected static List<EditProposal> mWindows = new List<EditProposal>();
        private ConnMgr mConnMgr;
        /// <summary>
        /// True while LoadData fills the lists and controls. Setting the date pickers raises
        /// ValueChanged, and ComputeAll returns at once while this is set, so nothing is computed
        /// against half-loaded data.
        /// </summary>
        private bool mLoading;
        private PrimaryKey mClientKey;
        private PrimaryKey mProposalKey;
        /// <summary>
        /// Key of the master proposal when this one is a variation; null for a master.
        /// LoadVariations uses it to list the whole family, and DoSave writes it as FK_Proposals.
        /// </summary>
        private PrimaryKey mMasterProposalKey;
        /// <summary>
        /// Read from the proposal row and written back unchanged by DoSave. For a new proposal it
        /// keeps DateTime's default value.
        /// </summary>
        private DateTime mDelivered;
        private PrimaryKey mContact;
        /// <summary>
        /// Raw number of the contact's first non-fax phone. ShowContact sets it and
        /// pictureBox1_Click dials it.
        /// </summary>
        private string mPhoneNumber;
        /// <summary>
        /// User the proposal is assigned to. New proposals and new variations default to the
        /// current user.
        /// </summary>
        private PrimaryKey mSalesRep;
        /// <summary>
        /// Proposal-wide variables, including the global ones for the division. Personnel and
        /// equipment entries hold CProxyVariable copies that point back at these.
        /// </summary>
        private List<Proposal.CVariable> mVariables;
        /// <summary>
        /// All personnel entries, including ones flagged deleted. Deleted entries stay here so that
        /// SavePersonnel can issue their DELETE.
        /// </summary>
        private List<LVI_Personnel> mPersonnel;
        /// <summary>
        /// Top-level equipment only. Equipment attached to personnel lives in each
        /// CPersonnel.mEquipment.
        /// </summary>
        private List<LVI_Equipment> mEquipment;
        /// <summary>
        /// Summary billing row that DoComputeAll resets and totals again on each pass, so it must
        /// exist before any computation runs.
        /// </summary>
        private LVI_Billing mUnifiedPrice;
        /// <summary>
        /// Every billing row, deleted ones included, in the order SaveBilling processes them.
        /// </summary>
        private List<LVI_Billing> mBilling;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private Button b_EVars;
        private Button b_PVars;
        private GroupBox groupBox1;
        private Label l_Contact;
        private Label label5;
        private Label l_EqHeading;
        private DateTimePicker dt_Exp;
        private Label label12;
        private Label label11;
        private ComboBox cb_Status;
        private DateTimePicker dt_End;
        private DateTimePicker dt_Start;
        private Label label10;
        private Label label9;
        private Label label8;
        private ComboBox cb_CostType;
        private ListView lv_Billing;
        private ColumnHeader ch_BillType;
        private ColumnHeader ch_BillRate;
        private GroupBox g_OtherOptions;
        private CheckBox c_Prepay;
        private CheckBox c_MonthlyBilling;
        private Button b_Variables;
        private Button b_RemovePersonnel;
        private Button b_EditPersonnel;
        private Button b_AddPersonnel;
        private Button b_RemoveEquipment;
        private Button b_EditEquipment;
        private Button b_AddEquipment;
        private Button b_Cancel;
        private Button b_Save;
        private ListView lv_Personnel;
        private ColumnHeader ch_Type;
        private ColumnHeader ch_WeeklyHours;
        private ColumnHeader ch_Payrate;
        private ColumnHeader ch_Comments;
        private ColumnHeader ch_Parttime;
        private ColumnHeader ch_Personnel;
        private Label label4;
        private ListView lv_Equipment;
        private ColumnHeader ch_EqType;
        private ColumnHeader ch_EComments;
        private ColumnHeader ch_Quantity;
        private ColumnHeader ch_TotalQty;
        private ColumnHeader ch_Cost;
        private TextBox t_Solicitation;
        private TextBox t_Title;
        private Label label2;
        private Label label1;
        private ToolStrip toolStrip1;
        private ToolStripButton b_PrintProposal;
        private ToolStripButton b_PropSections;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton b_SaveVariation;
        private ToolStripDropDownButton b_Variations;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton b_SelectContact;
        private ToolStripButton b_NewContact;
        private ColumnHeader ch_Total;
        private ColumnHeader ch_Profit;
        private ColumnHeader ch_Risk;
        private ColumnHeader ch_CostBasis;
        private ColumnHeader ch_Units;
        private ToolStripButton b_Recalc;
        private DateTimePicker dt_DueDate;
        private Label label6;
        private PictureBox pictureBox1;
        private CheckBox c_Unified;
        private ColumnHeader ch_BillComments;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton b_Documents;
        private TextBox t_ReportTitle;
        private Label label7;
        private Button b_EqTopLevel;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton b_CreateContract;
        private ToolStripButton b_NotePad;
        private ToolStripButton b_Dates;
        private ToolStripButton b_Assign;


        /// <summary>
        /// Finds an open editor for a proposal key by PrimaryKey equality, or returns null. Editors
        /// built by the new-proposal constructor are not registered, so they are not found here.
        /// </summary>
        public static EditProposal GetWindow(PrimaryKey inProposalKey)
        {
            foreach (EditProposal window in EditProposal.mWindows)
            {
                if (window.mProposalKey == inProposalKey)
                    return window;
            }
            return null;
        }

        /// <summary>
        /// This is the constructor that is called when editing a proposal
        /// </summary>
        public EditProposal(ConnMgr inConnMgr, PrimaryKey inProposalKey)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Registering lets GetWindow return this editor; the FormClosed handler removes it
            // again.
            EditProposal.mWindows.Add(this);

            //
            // Add any constructor code after InitializeComponent call
            //
            StringSorter ss1 = new StringSorter(this.lv_Personnel, 0, true);
            StringSorter ss2 = new StringSorter(this.lv_Equipment, 0, true);
            StringSorter ss3 = new StringSorter(this.lv_Billing, 0, true);
            this.mConnMgr = inConnMgr;
            this.mProposalKey = inProposalKey;
            this.mPersonnel = new List<LVI_Personnel>();
            this.mEquipment = new List<LVI_Equipment>();
            this.mBilling = new List<LVI_Billing>();
            this.mVariables = new List<Proposal.CVariable>();
            // The Save button is disabled without edit permission. DoSave repeats the check for
            // the other paths that save.
            if (!this.mConnMgr.Allows(Permissions.kProposal_Edit))
                this.b_Save.Enabled = false;

            // LoadVariations must follow LoadData because it needs the master key read from the
            // proposal row. The Show calls then rebuild the lists from the loaded data.
            this.LoadData();
            this.LoadVariations();
            this.ShowPersonnel();
            this.ShowBilling();
        }


        /// <summary>
        /// Rebuilds the Variations drop-down with the master and all its variations. The master's
        /// title gets a [Master] suffix, and the entry for the proposal being edited is checked. An
        /// unsaved proposal has no family, so the button is disabled.
        /// </summary>
        private void LoadVariations()
        {
            this.b_Variations.DropDownItems.Clear();

            if (this.mProposalKey == null)
            {
                this.b_Variations.Enabled = false;
                return;
            }

            string sql = "SELECT PK_Index, FK_Proposals, Title FROM proposals WHERE FK_Proposals=@MasterProp OR PK_Index=@MasterProp ORDER BY Title";
            Query q = new Query(this.mConnMgr, sql, "proposals", false);
            // A variation passes its master key and a master passes its own key. Either way the
            // WHERE clause matches the master row and every row pointing at it.
            q.AddInputParameter("@MasterProp", this.mMasterProposalKey == null ? this.mProposalKey : this.mMasterProposalKey);

            DataTable dt = q.Run();
            q.Close();
            foreach (DataRow r in dt.Rows)
            {
                string title = null;
                if (r.IsNull("FK_Proposals"))
                    title = string.Format("{0} [Master]", r["Title"]);
                else
                    title = r["Title"] as string;
                // Each menu item carries the row's primary key and calls LoadVariation when
                // clicked.
                NORDADEXMenuItem ti = new NORDADEXMenuItem(new PrimaryKey(r, PrimaryKey.EOwner.eUnknown), title, new EventHandler(LoadVariation));
                this.b_Variations.DropDownItems.Add(ti);

                if (this.mProposalKey == ti.Key)
                    ti.Checked = true;
            }

            this.b_Variations.Enabled = true;
        }

        /// <summary>
        /// Switches the editor to another proposal of the same family. The current proposal is
        /// saved first because LoadData discards all in-memory lists. Then the check mark moves to
        /// the clicked item and that proposal is loaded.
        /// </summary>
        private void LoadVariation(object o, EventArgs e)
        {
            this.DoSave(this.mProposalKey);  // save any changes to the current proposal before switching

            foreach (NORDADEXMenuItem i in this.b_Variations.DropDownItems)
                i.Checked = false;
            NORDADEXMenuItem p = (NORDADEXMenuItem)o;
            this.mProposalKey = p.Key;
            p.Checked = true;

            this.LoadData();
        }

        /// <summary>
        /// This is the constructor that is called when creating a new proposal
        /// </summary>
        public EditProposal(ConnMgr inConnMgr, PrimaryKey inClientKey, PrimaryKey inProposalTypeKey)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            // Add any constructor code after InitializeComponent call
            //
            StringSorter ss1 = new StringSorter(this.lv_Personnel, 0, true);
            StringSorter ss2 = new StringSorter(this.lv_Equipment, 0, true);
            StringSorter ss3 = new StringSorter(this.lv_Billing, 0, true);
            this.mConnMgr = inConnMgr;
            this.mClientKey = inClientKey;
            this.mPersonnel = new List<LVI_Personnel>();
            this.mEquipment = new List<LVI_Equipment>();
            this.mBilling = new List<LVI_Billing>();
            this.mVariables = new List<Proposal.CVariable>();

            // PrepareForNew seeds the form from the proposal type's defaults. mProposalKey stays
            // null, so the first DoSave inserts a new row.
            this.PrepareForNew(inProposalTypeKey);
            this.ShowPersonnel();
            this.ShowBilling();
        }

        private void EditProposal_FormClosed(object sender, FormClosedEventArgs e)
        {
            EditProposal.mWindows.Remove(this);
        }

        /// <summary>
        /// Sets defaults for a new proposal and copies the personnel, equipment and variables
        /// defined for its type. The unified row is created before the date pickers are set.
        /// Setting them raises ValueChanged, which runs ComputeAll, and that reads mUnifiedPrice.
        /// </summary>
        private void PrepareForNew(PrimaryKey inProposalTypeKey)
        {
            this.mSalesRep = this.mConnMgr.UserKey;
            this.UpdateSalesRepUI();
            this.mUnifiedPrice = new LVI_Billing();
            this.mUnifiedPrice.BackColor = Color.LightPink;
            this.mBilling.Add(this.mUnifiedPrice);

            this.cb_CostType.SelectedIndex = 0;
            this.cb_Status.SelectedIndex = 0;
            DateTime months_7 = DateTime.Today.AddDays(7);
            // The start date is the first day of the month after the date a week from today. Today
            // 28 March gives 4 April and so 1 May. Today 10 December gives 17 December, whose
            // month is 12, so the year rolls over to 1 January. The end date is one year later
            // minus a day, so 1 May gives 30 April of the next year.
            months_7 = months_7.Month == 12 ? new DateTime(months_7.Year + 1, 1, 1) : new DateTime(months_7.Year, months_7.Month + 1, 1);
            this.dt_Start.Value = months_7;
            this.dt_End.Value = months_7.AddYears(1).AddDays(-1);
            this.dt_Exp.Value = DateTime.Today.AddMonths(2);

            this.c_Unified.Checked = false;

            string sql = "SELECT prop_types.FK_Divisions, ReportTitle FROM prop_types WHERE prop_types.PK_Index=@FK_PropTypes";
            Query q = new Query(this.mConnMgr, sql, "prop_types", false);
            q.AddInputParameter("@FK_PropTypes", inProposalTypeKey);
            DataTable dt = q.Run();
            q.Close();

            // With no row for the type, the form keeps empty lists and the default dates.
            if (dt.Rows.Count == 0)
                return;

            this.t_ReportTitle.Text = dt.Rows[0]["ReportTitle"] as string;

            // Personnel must load first, because LoadEquipment and LoadVariables attach rows to
            // personnel by key. The type's division, when present, decides which global variables
            // LoadVariables adds.
            this.LoadPersonnel(inProposalTypeKey);
            this.LoadEquipment(inProposalTypeKey);
            this.LoadVariables(inProposalTypeKey, dt.Rows[0].IsNull("FK_Divisions") ? null : new PrimaryKey(dt.Rows[0]["FK_Divisions"], PrimaryKey.EOwner.eUnknown));

            // Flags the type's personnel as new so that SavePersonnel inserts them instead of
            // skipping them.
            foreach (LVI_Personnel i in this.mPersonnel)
                i.Personnel.LVIStatus = Proposal.ELVIStatus.eNew;
        }

        /// <summary>
        /// Loads the personnel template rows for a proposal type with their default minimum rates
        /// and wraps each one for the list. The WHERE clause filters on prop_defsets, so personnel
        /// without a matching default set are dropped despite the LEFT JOIN.
        /// </summary>
        private void LoadPersonnel(PrimaryKey inProposalTypeKey)
        {
            this.mPersonnel.Clear();

            string sql = "SELECT prop_personnel.*,prop_defsets.MinBillRate, prop_defsets.MinWageRate FROM prop_personnel LEFT JOIN prop_defsets ON prop_defsets.FK_PropPersonnel=prop_personnel.PK_Index WHERE prop_defsets.FK_PropTypes=@FK_PropTypes";
            Query q = new Query(this.mConnMgr, sql, "prop_personnel", false);
            q.AddInputParameter("@FK_PropTypes", inProposalTypeKey);
            DataTable dt = q.Run();
            if (dt.Rows.Count == 0)
            {
                q.Close();
                return;
            }

            foreach (DataRow r in dt.Rows)
            {
                Proposal.CPersonnel p = new Proposal.CPersonnel(r);
                p.ComputePersonnel();
                LVI_Personnel lvi = new LVI_Personnel(p);
                this.mPersonnel.Add(lvi);
            }
        }

        /// <summary>
        /// Type-level equipment rows that name a personnel row are attached to that personnel
        /// entry; the rest become top-level equipment. A row whose personnel key matches no loaded
        /// entry is dropped. Every copied entry is flagged new so that it is inserted on save.
        /// </summary>
        private void LoadEquipment(PrimaryKey inProposalTypeKey)
        {
            this.mEquipment.Clear();

            string sql = "SELECT prop_equipment.*,prop_defsets.MinBillRate, prop_defsets.MinWageRate FROM prop_equipment LEFT JOIN prop_defsets ON prop_defsets.FK_PropEquipment=prop_equipment.PK_Index WHERE prop_defsets.FK_PropTypes=@FK_PropTypes";
            Query q = new Query(this.mConnMgr, sql, "prop_defsets", false);
            q.AddInputParameter("@FK_PropTypes", inProposalTypeKey);
            DataTable dt = q.Run();
            q.Close();
            if (dt.Rows.Count == 0)
                return;

            foreach (DataRow r in dt.Rows)
            {
                if (!r.IsNull("FK_PropPersonnel"))
                {
                    PrimaryKey pk_Personnel = new PrimaryKey(r, "FK_PropPersonnel", PrimaryKey.EOwner.eUnknown);
                    foreach (LVI_Personnel p in this.mPersonnel)
                    {
                        if (p.Personnel.Key == pk_Personnel)
                        {
                            Proposal.CEquipment e = new Proposal.CEquipment(r);
                            p.Personnel.Add(e);
                            e.LVIStatus = Proposal.ELVIStatus.eNew;
                            break;
                        }
                    }
                }
                else
                {
                    LVI_Equipment ec = new LVI_Equipment(new Proposal.CEquipment(r){LVIStatus = Proposal.ELVIStatus.eNew});
                    this.mEquipment.Add(ec);
                }
            }
        }

        /// <summary>
        /// Hands the type's variables to personnel, equipment or the proposal-wide list. It then
        /// adds the global variables for the division and gives out proxies of all proposal-wide
        /// variables. It ends with ComputeAll, which is how a new proposal first gets its billing
        /// figures.
        /// </summary>
        private void LoadVariables(PrimaryKey inProposalTypeKey, PrimaryKey inDivKey)
        {
            this.mVariables.Clear();
            string sql = "SELECT prop_vars.*,prop_defsets.MinBillRate, prop_defsets.MinWageRate FROM prop_vars LEFT JOIN prop_defsets ON prop_defsets.FK_PropVars=prop_vars.PK_Index WHERE prop_defsets.FK_PropTypes=@FK_PropTypes";
            Query q = new Query(this.mConnMgr, sql, "prop_vars", false);
            q.AddInputParameter("@FK_PropTypes", inProposalTypeKey);
            DataTable dt = q.Run();
            foreach (DataRow r in dt.Rows)
            {
                if (!r.IsNull("FK_PropPersonnel"))
                {
                    PrimaryKey pk_Personnel = new PrimaryKey(r, "FK_PropPersonnel", PrimaryKey.EOwner.eUnknown);
                    foreach (LVI_Personnel p in this.mPersonnel)
                    {
                        if (p.Personnel.Key == pk_Personnel)
                        {
                            Proposal.CVariable v = new Proposal.CVariable(r);
                            v.LVIStatus = Proposal.ELVIStatus.eNew;
                            p.Personnel.Add(v);
                            break;
                        }
                    }
                }
                else if (!r.IsNull("FK_PropEquipment"))
                {
                    bool have_item = false;
                    PrimaryKey pk_Equipment = new PrimaryKey(r, "FK_PropEquipment", PrimaryKey.EOwner.eUnknown);
                    foreach (LVI_Equipment e in this.mEquipment)
                    {
                        if (e.Equipment.Key == pk_Equipment)
                        {
                            Proposal.CVariable v = new Proposal.CVariable(r);
                            v.LVIStatus = Proposal.ELVIStatus.eNew;
                            e.Equipment.Add(v);
                            have_item = true;
                            break;
                        }
                    }

                    if (!have_item)
                    {
                        foreach (LVI_Personnel p in this.mPersonnel)
                        {
                            if (p.Personnel.mEquipment == null)
                                continue;
                            foreach (Proposal.CEquipment e in p.Personnel.mEquipment)
                            {
                                if (e.Key == pk_Equipment)
                                {
                                    Proposal.CVariable v = new Proposal.CVariable(r);
                                    v.LVIStatus = Proposal.ELVIStatus.eNew;
                                    e.Add(v);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    Proposal.CVariable v = new Proposal.CVariable(r);
                    v.LVIStatus = Proposal.ELVIStatus.eNew;
                    this.mVariables.Add(v);
                }
            }

            // Without a division on the proposal type, the connection's division decides which
            // globals apply. Global rows with no division apply to every division.
            if (inDivKey == null)
                inDivKey = mConnMgr.GetDivision();

            // The query returns PK_Index as NULL and the global's own key as GlobalVar, so each
            // global becomes an unsaved row in this proposal. SaveVariable later writes it with
            // GlobalVarKey.
            sql = "SELECT prop_vars.Name, prop_vars.Value, prop_vars.Application, prop_vars.VarType, prop_vars.VarComp,prop_vars.CompRate, prop_vars.Comments, prop_vars.PK_Index AS GlobalVar, NULL AS PK_Index FROM prop_varsglobal INNER JOIN prop_vars ON prop_varsglobal.FK_PropVars=prop_vars.PK_Index WHERE FK_Divisions IS NULL OR FK_Divisions=@FK_Divisions";
            q.Reset(sql);
            q.AddInputParameter("@FK_Divisions", inDivKey);
            dt = q.Run();
            foreach (DataRow r in dt.Rows)
            {
                Proposal.CVariable v = new Proposal.CVariable(r);
                v.LVIStatus = Proposal.ELVIStatus.eNew;
                this.mVariables.Add(v);
            }
            q.Close();

            // Proxies are created only after both the type variables and the globals are in
            // mVariables. That way each personnel and equipment entry gets one proxy per
            // proposal-wide variable.
            this.ApplyGlobalVariables();
            this.ComputeAll();
        }

        /// <summary>
        /// Gives each personnel entry and each top-level equipment entry a proxy for every
        /// proposal-wide variable. Attached equipment is reached through the personnel overload.
        /// </summary>
        private void ApplyGlobalVariables()
        {
            foreach (LVI_Personnel lp in this.mPersonnel)
                this.ApplyGlobalVariables(lp.Personnel);

            foreach (LVI_Equipment le in this.mEquipment)
                this.ApplyGlobalVariables(le.Equipment);
        }

        /// <summary>
        /// Personnel receive proxies for every variable not aimed at equipment. Their attached
        /// equipment then receives the equipment ones.
        /// </summary>
        private void ApplyGlobalVariables(Proposal.CPersonnel p)
        {
            foreach (Proposal.CVariable v in this.mVariables)
            {
                if (v.Application == Proposal.CVariable.EApplication.eToEquipment)
                    continue;

                Proposal.CProxyVariable pv = new Proposal.CProxyVariable(v);
                p.Add(pv);
            }

            if (p.mEquipment != null)
            {
                foreach (Proposal.CEquipment e in p.mEquipment)
                    this.ApplyGlobalVariables(e);
            }
        }

        /// <summary>
        /// Equipment receives proxies only for variables whose Application is eToEquipment.
        /// </summary>
        private void ApplyGlobalVariables(Proposal.CEquipment e)
        {
            foreach (Proposal.CVariable v in this.mVariables)
            {
                if (v.Application != Proposal.CVariable.EApplication.eToEquipment)
                    continue;

                Proposal.CProxyVariable pv = new Proposal.CProxyVariable(v);
                e.Add(pv);
            }
        }

        /// <summary>
        /// Fills the contact label with name, address and phone. The joins return one row per
        /// address and phone combination. The loop keeps the first address and the first phone
        /// whose description is not "fax", compared case-insensitively. Without a contact, the
        /// label shows the select-contact prompt.
        /// </summary>
        private void ShowContact()
        {
            this.mPhoneNumber = "";
            if (this.mContact == null)
            {
                this.l_Contact.Text = ProposalsLocalization.s_SelContact;
                return;
            }

            string sql = "SELECT LName, FName, Title, Address, City, State, Zip,phonenums.Number, phonenums.Descr AS PhoneType FROM contacts LEFT JOIN addresses ON addresses.FK_Contacts=contacts.PK_Index LEFT JOIN phonenums ON phonenums.FK_Contacts=contacts.PK_Index WHERE contacts.PK_Index=@PK_Index";
            Query q = new Query(this.mConnMgr, sql, "contacts", false);
            q.AddInputParameter("@PK_Index", this.mContact);
            DataTable dt = q.Run();
            q.Close();
            if (dt.Rows.Count == 0)
                return;

            string name = string.Format("{0} {1}", dt.Rows[0]["FName"], dt.Rows[0]["LName"]);
            string addr = "";
            string phone = "";
            foreach (DataRow r in dt.Rows)
            {
                if (addr.Length == 0 && !r.IsNull("Address"))
                    addr = string.Format("{0}\r\n{1}, {2} {3}", r["Address"], r["City"], r["State"], r["Zip"]);

                if (phone.Length == 0 && !r.IsNull("Number") && string.Compare("fax", r["PhoneType"] as string, true) != 0)
                {
                    this.mPhoneNumber = r["Number"] as string;
                    phone = string.Format("{0}: {1}", r["PhoneType"], PhoneNumFilter.Format(this.mPhoneNumber));
                }

            }
            this.l_Contact.Text = string.Format("{0}\r\n{1}\r\n{2}", name, addr, phone);
        }

        /// <summary>
        /// Replaces every in-memory list with the stored proposal: header, personnel, equipment,
        /// variables, then billing. Each later step links to entries loaded earlier by key. It
        /// fills the list views directly, and sets mLoading so that control changes do not trigger
        /// ComputeAll meanwhile.
        /// </summary>
        private void LoadData()
        {
            this.mLoading = true;
            this.mBilling.Clear();
            this.mPersonnel.Clear();
            this.mEquipment.Clear();
            this.mVariables.Clear();
            this.lv_Billing.Items.Clear();
            this.lv_Equipment.Items.Clear();
            this.lv_Personnel.Items.Clear();

            string sql = "SELECT * FROM proposals WHERE PK_Index=@PK_Index";
            Query q = new Query(this.mConnMgr, sql, "proposals", false);
            q.AddInputParameter("@PK_Index", this.mProposalKey);
            DataTable dt = q.Run();
            if (dt.Rows.Count != 1)
                return;
            DataRow r = dt.Rows[0];

            this.mSalesRep = new PrimaryKey(r, "SalesRep", PrimaryKey.EOwner.eUnknown);
            this.UpdateSalesRepUI();
            this.mClientKey = new PrimaryKey(r, "FK_Clients", PrimaryKey.EOwner.eUnknown);
            this.t_Title.Text = r["Title"] as string;
            this.t_ReportTitle.Text = r["ReportTitle"] as string;
            this.t_Solicitation.Text = r["Solicitation"] as string;
            this.dt_Start.Value = (DateTime)r["StartDate"];
            this.dt_End.Value = (DateTime)r["EndDate"];
            this.dt_DueDate.Value = (DateTime)r["DueDate"];
            this.dt_Exp.Value = (DateTime)r["Expiration"];
            this.mDelivered = (DateTime)r["Delivered"];
            // CostingFormat is stored as a byte and doubles as the combo index. Unboxing requires
            // that exact type.
            this.cb_CostType.SelectedIndex = (int)(byte)r["CostingFormat"];
            if (!r.IsNull("FK_Contacts"))
                this.mContact = new PrimaryKey(r, "FK_Contacts", PrimaryKey.EOwner.eUnknown);

            this.ShowContact();

            // The stored status byte is cast to EStatus and mapped to a position in the status
            // combo.
            Proposal.EStatus eStatus = (Proposal.EStatus)(byte)r["Status"];
            switch (eStatus)
            {
                case Proposal.EStatus.eOpen: this.cb_Status.SelectedIndex = 0; break;
                case Proposal.EStatus.eReady: this.cb_Status.SelectedIndex = 1; break;
                case Proposal.EStatus.ePrinted: this.cb_Status.SelectedIndex = 2; break;
                case Proposal.EStatus.eSubmitted: this.cb_Status.SelectedIndex = 3; break;
                case Proposal.EStatus.eAccepted: this.cb_Status.SelectedIndex = 4; break;
                case Proposal.EStatus.eExpired: this.cb_Status.SelectedIndex = 5; break;
                case Proposal.EStatus.eDeclined: this.cb_Status.SelectedIndex = 6; break;
                case Proposal.EStatus.eContract: this.cb_Status.SelectedIndex = 7; break;
                case Proposal.EStatus.eCancelled: this.cb_Status.SelectedIndex = 8; break;
                case Proposal.EStatus.eComplete: this.cb_Status.SelectedIndex = 9; break;
            }

            // Options is a bit mask read as a 64-bit integer; each set flag ticks one checkbox.
            int options = (int)(Int64)r["Options"];
            if ((options & (int)Proposal.EOptions.eMonthlyBilling) != 0)
                this.c_MonthlyBilling.Checked = true;
            if ((options & (int)Proposal.EOptions.ePrepay) != 0)
                this.c_Prepay.Checked = true;
            if ((options & (int)Proposal.EOptions.eUnifiedBilling) != 0)
                this.c_Unified.Checked = true;
            if (!r.IsNull("FK_Proposals"))
                this.mMasterProposalKey = new PrimaryKey(r, "FK_Proposals", PrimaryKey.EOwner.eUnknown);
            else
                this.mMasterProposalKey = null;

            // Get the personnel
            sql = "SELECT *, NULL AS MinWageRate FROM prop_personnel WHERE FK_Proposals=@FK_Proposals";
            q.Reset(sql);
            q.AddInputParameter("@FK_Proposals", this.mProposalKey);
            dt = q.Run();

            foreach (DataRow r1 in dt.Rows)
            {
                Proposal.CPersonnel p = new Proposal.CPersonnel(r1);
                LVI_Personnel lvi = new LVI_Personnel(p);
                this.mPersonnel.Add(lvi);
                this.lv_Personnel.Items.Add(lvi);
            }

            // Get the equipment
            sql = "SELECT * FROM prop_equipment WHERE FK_Proposals=@FK_Proposals";
            q.Reset(sql);
            q.AddInputParameter("@FK_Proposals", this.mProposalKey);
            dt = q.Run();
            foreach (DataRow r1 in dt.Rows)
            {
                Proposal.CEquipment e = new Proposal.CEquipment(r1);
                // Equipment with a personnel key goes inside that personnel entry and does not
                // appear in mEquipment or the equipment list.
                if (!r1.IsNull("FK_PropPersonnel"))
                {
                    PrimaryKey pk_Personnel = new PrimaryKey(r1, "FK_PropPersonnel", PrimaryKey.EOwner.eUnknown);
                    foreach (LVI_Personnel lp in this.mPersonnel)
                    {
                        if (lp.Personnel.Key == pk_Personnel)
                        {
                            lp.Personnel.Add(e);
                            break;
                        }
                    }
                }
                else
                {
                    LVI_Equipment lvi = new LVI_Equipment(e);
                    this.mEquipment.Add(lvi);
                    this.lv_Equipment.Items.Add(lvi);
                }
            }

            // Get the variables
            sql = "SELECT * FROM prop_vars WHERE FK_Proposals=@FK_Proposals ORDER BY Master";
            q.Reset(sql);
            q.AddInputParameter("@FK_Proposals", this.mProposalKey);
            dt = q.Run();
            foreach (DataRow r1 in dt.Rows)
            {
                Proposal.CVariable v = null;

                // Rows without a Master are plain variables. Rows with one are proxies that must
                // find their master in mVariables. mVariables holds only plain proposal-wide
                // variables added earlier in this loop, so a proxy is kept only if its master row
                // was read before it.
                if (r1.IsNull("Master"))
                    v = new Proposal.CVariable(r1);
                else
                {
                    v = new Proposal.CProxyVariable(r1);
                    bool found = false;
                    foreach (Proposal.CVariable pv in this.mVariables)
                    {
                        if (((Proposal.CProxyVariable)v).MasterKey == pv.Key)
                        {
                            ((Proposal.CProxyVariable)v).Master = pv;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        continue;
                }

                // A variable with both keys belongs to equipment attached to that personnel entry.
                // With only the personnel key, it belongs to the personnel entry itself.
                if (!r1.IsNull("FK_PropPersonnel"))
                {
                    PrimaryKey pk_Personnel = new PrimaryKey(r1, "FK_PropPersonnel", PrimaryKey.EOwner.eUnknown);
                    foreach (LVI_Personnel lp in this.mPersonnel)
                    {
                        if (lp.Personnel.Key == pk_Personnel)
                        {
                            bool have_item = false;
                            if (r1.IsNull("FK_PropEquipment"))
                            {
                                lp.Personnel.Add(v);
                                have_item = true;
                            }
                            else
                            {
                                if (lp.Personnel.mEquipment != null)
                                {
                                    PrimaryKey pk_Equipment = new PrimaryKey(r1, "FK_PropEquipment", PrimaryKey.EOwner.eUnknown);
                                    foreach (Proposal.CEquipment pe in lp.Personnel.mEquipment)
                                    {
                                        if (pe.Key == pk_Equipment)
                                        {
                                            pe.Add(v);
                                            have_item = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (have_item)
                                break;
                        }
                    }
                }
                else if (!r1.IsNull("FK_PropEquipment"))
                {
                    PrimaryKey pk_Equipment = new PrimaryKey(r1, "FK_PropEquipment", PrimaryKey.EOwner.eUnknown);
                    foreach (LVI_Equipment e in this.mEquipment)
                    {
                        if (e.Equipment.Key == pk_Equipment)
                        {
                            e.Equipment.Add(v);
                            break;
                        }
                    }
                }
                else if (!(v is Proposal.CProxyVariable))
                    this.mVariables.Add(v);
            }

            // Get the billing
            sql = "SELECT PK_Index, Name, Comments, FK_PropPersonnel, FK_PropEquipment, Unified, Rate, Hours, Total, Profit, Risk FROM prop_billing WHERE FK_Proposals=@FK_Proposals";
            q.Reset(sql);
            q.AddInputParameter("@FK_Proposals", this.mProposalKey);
            dt = q.Run();
            // Each stored billing row is linked back to its personnel or equipment entry, so
            // DoComputeAll updates it instead of creating a second row. The unified row becomes
            // mUnifiedPrice.
            foreach (DataRow r1 in dt.Rows)
            {
                LVI_Billing lvi = new LVI_Billing(r1);
                this.mBilling.Add(lvi);
                this.lv_Billing.Items.Add(lvi);

                if (!r1.IsNull("FK_PropPersonnel"))
                {
                    PrimaryKey pk_Personnel = new PrimaryKey(r1, "FK_PropPersonnel", PrimaryKey.EOwner.eUnknown);
                    foreach (LVI_Personnel lp in this.mPersonnel)
                    {
                        if (lp.Personnel.Key == pk_Personnel)
                        {
                            lp.Billing = lvi;
                            lvi.mPersonnel = lp.Personnel;
                            break;
                        }
                    }
                }
                else if (!r1.IsNull("FK_PropEquipment"))
                {
                    PrimaryKey pk_Equipment = new PrimaryKey(r1, "FK_PropEquipment", PrimaryKey.EOwner.eUnknown);
                    foreach (LVI_Equipment le in this.mEquipment)
                    {
                        if (le.Equipment.Key == pk_Equipment)
                        {
                            le.Billing = lvi;
                            lvi.mEquipment = le.Equipment;
                            break;
                        }
                    }
                }
                else if (lvi.mUnified)
                    this.mUnifiedPrice = lvi;
            }
            q.Close();
            this.mLoading = false;
        }

        /// <summary>
        /// Guarded entry point for recalculation, used by the edit handlers. It does nothing while
        /// LoadData runs. Any exception from the computation is caught and discarded, so figures
        /// may be left partly updated without notice.
        /// </summary>
        private void ComputeAll()
        {
            try
            {
                if (this.mLoading)
                    return;

                this.DoComputeAll();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recomputes bill rates and billing rows for each non-deleted personnel entry and
        /// top-level equipment entry, creating a billing row where none exists. It then rebuilds
        /// the unified totals from them.
        /// </summary>
        private void DoComputeAll()
        {
            this.mUnifiedPrice.Hours = 0;
            this.mUnifiedPrice.Total = 0;
            this.mUnifiedPrice.Profit = 0;
            this.mUnifiedPrice.Risk = 0;
            this.mUnifiedPrice.Rate = 0;

            foreach (LVI_Personnel p in this.mPersonnel)
            {
                if (p.Personnel.LVIStatus == Proposal.ELVIStatus.eDeleted)
                    continue;

                this.ComputeOne(p.Personnel);
                LVI_Billing b = null;
                foreach (LVI_Billing bt in this.mBilling)
                {
                    if (bt.mPersonnel == p.Personnel)
                    {
                        b = bt;
                        p.Billing = bt;
                        break;
                    }
                }

                if (b == null)
                {
                    b = new LVI_Billing(p.Personnel);
                    p.Billing = b;
                    this.mBilling.Add(b);
                    this.lv_Billing.Items.Add(b);
                }

                b.Changed = true;
                // Personnel totals use the rate rounded to cents times the hours. BillRate 25.004
                // with 40 hours gives Rate 25.00 and Total 1000.00.
                b.Rate = decimal.Round(p.Personnel.BillRate, 2);
                b.Hours = p.Personnel.Hours;
                b.Total = b.Rate * b.Hours;
                b.Profit = 0;
                b.Risk = 0;
                // Profit and risk add each variable's CompRate times the hours; ApplyVariables set
                // CompRate during ComputeOne. A profit variable that added 2.00 to the rate, over
                // 40 hours, adds 80.00 to Profit. Other variable types leave these columns alone.
                if (p.Personnel.mVariables != null)
                {
                    foreach (Proposal.CVariable v in p.Personnel.mVariables)
                    {
                        switch (v.VarType)
                        {
                            case Proposal.CVariable.EType.eOverhead:
                                b.Risk += v.CompRate * p.Personnel.Hours;
                                break;
                            case Proposal.CVariable.EType.eProfit:
                                b.Profit += v.CompRate * p.Personnel.Hours;
                                break;
                        }
                    }
                }
                b.UpdateItems();

                // Only personnel hours count toward the unified hours. Equipment adds to the money
                // totals but not to the hours.
                this.mUnifiedPrice.Hours += p.Personnel.Hours;
                this.mUnifiedPrice.Total += b.Total;
                this.mUnifiedPrice.Profit += b.Profit;
                this.mUnifiedPrice.Risk += b.Risk;
            }

            foreach (LVI_Equipment e in this.mEquipment)
            {
                if (e.Equipment.LVIStatus == Proposal.ELVIStatus.eDeleted)
                    continue;

                this.ComputeOne(e.Equipment);
                LVI_Billing b = null;
                foreach (LVI_Billing bt in this.mBilling)
                {
                    if (bt.mEquipment == e.Equipment)
                    {
                        b = bt;
                        e.Billing = bt;
                        break;
                    }
                }

                if (b == null)
                {
                    b = new LVI_Billing(e.Equipment);
                    e.Billing = b;
                    this.mBilling.Add(b);
                    this.lv_Billing.Items.Add(b);
                }

                b.Changed = true;
                // Equipment rounds the total instead of the rate, so Rate 3.337 with 40 hours
                // gives Total 133.48.
                b.Rate = e.Equipment.BillRate;
                b.Hours = e.Equipment.Hours;
                b.Total = decimal.Round(b.Rate * b.Hours, 2);
                b.Profit = 0;
                b.Risk = 0;
                if (e.Equipment.mVariables != null)
                {
                    foreach (Proposal.CVariable v in e.Equipment.mVariables)
                    {
                        switch (v.VarType)
                        {
                            case Proposal.CVariable.EType.eOverhead:
                                b.Risk += v.CompRate * e.Equipment.Hours;
                                break;
                            case Proposal.CVariable.EType.eProfit:
                                b.Profit += v.CompRate * e.Equipment.Hours;
                                break;
                        }
                    }
                }
                b.UpdateItems();
                this.mUnifiedPrice.Total += b.Total;
                this.mUnifiedPrice.Profit += b.Profit;
                this.mUnifiedPrice.Risk += b.Risk;
            }

            // The unified rate is the total over the personnel hours, rounded to cents, and the
            // total is then recomputed from that rate. 1133.48 over 40 hours gives Rate 28.34 and
            // Total 1133.60. With no hours the rate stays zero.
            if (this.mUnifiedPrice.Hours > 0)
            {
                this.mUnifiedPrice.Changed = true;
                this.mUnifiedPrice.Rate = decimal.Round(this.mUnifiedPrice.Total / this.mUnifiedPrice.Hours, 2);
                this.mUnifiedPrice.Total = this.mUnifiedPrice.Rate * this.mUnifiedPrice.Hours;
            }
            this.mUnifiedPrice.UpdateItems();
        }

        /// <summary>
        /// Derives the personnel bill rate in stages: equipment costs, wage modifiers by
        /// Application in a fixed order, wage-based equipment costs, the minimum bill rate, then
        /// billing-rate modifiers, rounded up to the cent. Each stage feeds the next, so changing
        /// the order changes prices.
        /// </summary>
        private void ComputeOne(Proposal.CPersonnel inPersonnel)
        {
            if (inPersonnel.LVIStatus == Proposal.ELVIStatus.eDeleted)
                return;

            decimal equipmentCost = 0;

            if (inPersonnel.mEquipment != null)
            {
                foreach (Proposal.CEquipment e in inPersonnel.mEquipment)
                {
                    // Attached equipment is priced over the personnel entry's hours before its
                    // bill rate is used.
                    e.Hours = inPersonnel.Hours;
                    this.ComputeOne(e);

                    // Per-guard equipment counts once per head: bill rate 1.50 with a Personnel
                    // count of 3 adds 4.50. Shared equipment counts once; other usage styles add
                    // nothing here.
                    switch (e.Usage)
                    {
                        case Proposal.CEquipment.UsageStyle.ePerGuard: equipmentCost += e.BillRate * inPersonnel.Personnel; break;
                        case Proposal.CEquipment.UsageStyle.eShared: equipmentCost += e.BillRate; break;
                    }
                }
            }

            decimal wage = inPersonnel.PayRate;

            // Services are not hourly so don't apply the wage modifiers
            if (!inPersonnel.IsService)
            {
                // Modifiers for half-wage are applied to the wage, but not added to it
                decimal hwage = (inPersonnel.PayRate / 2);
                // With PayRate 20 the half is 10. A multiplicative half-wage variable of 0.5
                // returns 15 (10 plus 5), and adding the other half gives a wage of 25, so these
                // modifiers scale only half the pay rate.
                decimal w = this.ApplyVariables(hwage, inPersonnel.mVariables, Proposal.CVariable.EApplication.eToHalfWageRate);
                wage = w + hwage;
                wage = this.ApplyVariables(wage, inPersonnel.mVariables, Proposal.CVariable.EApplication.eToWageRate);

                // Modifications for base-wage are applied but not added
                wage = this.ApplyVariables(wage, inPersonnel.mVariables, Proposal.CVariable.EApplication.eToBaseWage);

                // Modifications for ext-wage are applied but not added
                wage = this.ApplyVariables(wage, inPersonnel.mVariables, Proposal.CVariable.EApplication.eToExtWage);

                // Add equipment costs to the wage
                wage += equipmentCost;

                // Modifications for final-wage are applied and added
                wage = this.ApplyVariables(wage, inPersonnel.mVariables, Proposal.CVariable.EApplication.eToFinalWage);
            }
            else
            {
                // Services skip the wage stages and take only eToService modifiers plus equipment.
                wage = this.ApplyVariables(wage, inPersonnel.mVariables, Proposal.CVariable.EApplication.eToService);
                wage += equipmentCost;
            }

            if (inPersonnel.mEquipment != null)
            {
                equipmentCost = 0;
                foreach (Proposal.CEquipment e in inPersonnel.mEquipment)
                {
                    if (e.LVIStatus == Proposal.ELVIStatus.eDeleted
                        || !e.CostAddWages
                        || e.WageHours <= 0)
                        continue;

                    // Equipment flagged CostAddWages adds a cost derived from the wage. baseWage
                    // is the wage times WageHours times the headcount, then spread per hour by the
                    // cost basis. Wage 25, WageHours 2 and one person give 50; on a weekly basis
                    // over 40 hours that adds 1.25.
                    decimal baseWage = wage * e.WageHours * inPersonnel.Personnel;
                    if (baseWage <= 0)
                        continue;

                    decimal hourlyCost = 0;
                    switch (e.CostBasis)
                    {
                        case Proposal.CEquipment.ECostBasis.eHourly:
                            hourlyCost = wage;
                            continue;

                        case Proposal.CEquipment.ECostBasis.eWeekly:
                            hourlyCost = baseWage / inPersonnel.Hours;
                            break;

                        case Proposal.CEquipment.ECostBasis.eBiweekly:
                            hourlyCost = baseWage / 2 / inPersonnel.Hours;
                            break;

                        case Proposal.CEquipment.ECostBasis.eMonthly:
                            hourlyCost = baseWage * 12 / 52 / inPersonnel.Hours;
                            break;

                        case Proposal.CEquipment.ECostBasis.eYearly:
                            hourlyCost = baseWage / 52 / inPersonnel.Hours;
                            break;

                        case Proposal.CEquipment.ECostBasis.eOneTime:
                            // One-time costs are spread over the contract length in weeks, taken
                            // from the start and end pickers.
                            decimal weeks = (decimal)(this.dt_End.Value - this.dt_Start.Value).TotalDays / 7;
                            hourlyCost = baseWage / weeks / inPersonnel.Hours;
                            break;
                    }

                    equipmentCost += hourlyCost;
                }

                wage += equipmentCost;
            }

            // The minimum bill rate is a floor applied before the billing-rate modifiers, so those
            // can still raise the rate above it.
            if (inPersonnel.MinBillRate > wage)
                wage = inPersonnel.MinBillRate;

            wage = this.ApplyVariables(wage, inPersonnel.mVariables, Proposal.CVariable.EApplication.eToBillingRate);

            // Rounds up to the next cent: 25.001 becomes 25.01, while 25.00 stays.
            inPersonnel.BillRate = decimal.Ceiling(wage * 100) / 100;
        }

        /// <summary>
        /// Adds to inRate the contribution of each listed variable whose Application matches, and
        /// records that contribution in CompRate for DoComputeAll. Multipliers all scale the rate
        /// passed in, not the running total: 20 with multipliers 0.1 and 0.05 gives 20 + 2 + 1 =
        /// 23. Deleted variables add nothing and get CompRate 0. A null list returns inRate.
        /// </summary>
        private decimal ApplyVariables(decimal inRate, List<Proposal.CVariable> inVariables, Proposal.CVariable.EApplication inApplication)
        {
            decimal rate = inRate;
            if (inVariables != null)
            {
                foreach (Proposal.CVariable v in inVariables)
                {
                    if (v.Application != inApplication)
                        continue;

                    if (v.LVIStatus == Proposal.ELVIStatus.eDeleted)
                        v.CompRate = 0;
                    else
                    {
                        decimal newRate = 0;
                        // Any other VarComp contributes 0 but still overwrites CompRate.
                        switch (v.VarComp)
                        {
                            case Proposal.CVariable.EComp.eMultiplication:
                                newRate = inRate * v.Value;
                                break;
                            case Proposal.CVariable.EComp.eAddition:
                                newRate = v.Value;
                                break;
                        }
                        v.CompRate = newRate;
                        rate += newRate;
                    }
                }
            }
            return rate;
        }

        /// <summary>
        /// Turns the equipment cost into an hourly rate by its cost basis and multiplies by
        /// quantity. It then applies equipment modifiers, the minimum bill rate and billing-rate
        /// modifiers, and rounds up to the cent.
        /// </summary>
        private void ComputeOne(Proposal.CEquipment inEquipment)
        {
            if (inEquipment.LVIStatus == Proposal.ELVIStatus.eDeleted)
                return;

            decimal hours = inEquipment.Hours;
            // Part-time equipment is priced as if used at least 40 hours, so a 20-hour entry with
            // UsePartTime spreads its cost over 40.
            if (hours < 40 && inEquipment.UsePartTime)
                hours = 40;
            decimal rate = 0;
            switch (inEquipment.CostBasis)
            {
                case Proposal.CEquipment.ECostBasis.eHourly:
                    rate = inEquipment.Cost;
                    break;

                case Proposal.CEquipment.ECostBasis.eWeekly:
                    rate = inEquipment.Cost / hours;
                    break;

                case Proposal.CEquipment.ECostBasis.eBiweekly:
                    rate = inEquipment.Cost / 2 / hours;
                    break;

                case Proposal.CEquipment.ECostBasis.eMonthly:
                    // Monthly cost becomes weekly through 12/52: 520 a month is 120 a week, which
                    // over 40 hours is 3.00 an hour.
                    rate = inEquipment.Cost * 12 / 52 / hours;
                    break;

                case Proposal.CEquipment.ECostBasis.eYearly:
                    // Yearly cost spreads over 52 weeks: 2080 over 40 hours times 52 weeks is 1.00
                    // an hour.
                    rate = inEquipment.Cost / (hours * 52);
                    break;

                case Proposal.CEquipment.ECostBasis.eOneTime:
                    // One-time cost spreads over the contract weeks: a 364-day range is 52 weeks,
                    // so 2080 at 40 hours is 1.00 an hour. Equal start and end dates give zero
                    // weeks and a DivideByZeroException, which ComputeAll swallows.
                    decimal weeks = (decimal)(this.dt_End.Value - this.dt_Start.Value).TotalDays / 7;
                    rate = inEquipment.Cost / (hours * weeks);
                    break;
            }
            rate *= inEquipment.Quantity;
            rate = this.ApplyVariables(rate, inEquipment.mVariables, Proposal.CVariable.EApplication.eToEquipment);

            if (inEquipment.MinBillRate > rate)
                rate = inEquipment.MinBillRate;

            rate = this.ApplyVariables(rate, inEquipment.mVariables, Proposal.CVariable.EApplication.eToBillingRate);

            inEquipment.BillRate = decimal.Ceiling(rate * 100) / 100;
        }

        /// <summary>
        /// After the dialog fills the new entry, it receives proxies of the proposal-wide variables
        /// before it joins the lists. Its first computation therefore already includes them.
        /// </summary>
        private void b_AddPersonnel_Click(object sender, EventArgs e)
        {
            Proposal.CPersonnel p = new Proposal.CPersonnel();
            EditPersonnel dlg = new EditPersonnel(this.mConnMgr, p);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            this.ApplyGlobalVariables(p);

            LVI_Personnel lvi = new LVI_Personnel(p);
            this.mPersonnel.Add(lvi);
            this.lv_Personnel.Items.Add(lvi);

            this.ComputeAll();
        }

        private void b_EditPersonnel_Click(object sender, EventArgs e)
        {
            this.DoEditPersonnel();
        }

        /// <summary>
        /// Edits the first selected personnel entry in place, then refreshes its row and
        /// recomputes.
        /// </summary>
        private void DoEditPersonnel()
        {
            if (this.lv_Personnel.SelectedItems.Count == 0)
                return;
            LVI_Personnel lvi = (LVI_Personnel)this.lv_Personnel.SelectedItems[0];
            EditPersonnel dlg = new EditPersonnel(this.mConnMgr, lvi.Personnel);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            lvi.UpdateItems();

            this.ComputeAll();
        }

        /// <summary>
        /// Removal only flags items. The personnel entry, its billing row, its variables, its
        /// attached equipment and their variables are marked deleted and hidden. They stay in the
        /// lists so that the save methods can delete their stored rows.
        /// </summary>
        private void b_RemovePersonnel_Click(object sender, EventArgs e)
        {
            if (this.lv_Personnel.SelectedItems.Count == 0)
                return;

            LVI_Personnel lvi = (LVI_Personnel)this.lv_Personnel.SelectedItems[0];
            lvi.Deleted = true;
            lvi.Personnel.LVIStatus = Proposal.ELVIStatus.eDeleted;
            this.lv_Personnel.Items.Remove(lvi);
            if (lvi.Billing != null)
            {
                lvi.Billing.Deleted = true;
                this.lv_Billing.Items.Remove(lvi.Billing);
            }

            if (lvi.Personnel.mVariables != null)
            {
                foreach (Proposal.CVariable v in lvi.Personnel.mVariables)
                    v.LVIStatus = Proposal.ELVIStatus.eDeleted;
            }

            if (lvi.Personnel.mEquipment != null)
            {
                foreach (Proposal.CEquipment ve in lvi.Personnel.mEquipment)
                {
                    ve.LVIStatus = Proposal.ELVIStatus.eDeleted;
                    if (ve.mVariables != null)
                    {
                        foreach (Proposal.CVariable v in ve.mVariables)
                            v.LVIStatus = Proposal.ELVIStatus.eDeleted;
                    }
                }
            }

            this.ComputeAll();
        }


        private void lv_Personnel_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ShowEquipment();
        }

        /// <summary>
        /// Shows top-level equipment when no personnel entry is selected, or the selected entry's
        /// attached equipment otherwise. The heading's color and text change to say which view is
        /// shown. Attached equipment is wrapped in new list items on each call.
        /// </summary>
        private void ShowEquipment()
        {
            this.lv_Equipment.Items.Clear();
            if (this.lv_Personnel.SelectedItems.Count == 0)
            {
                this.l_EqHeading.BackColor = Color.Goldenrod;
                this.l_EqHeading.Text = ProposalsLocalization.s_EquipmentPlusTop;
                this.b_EqTopLevel.Visible = false;
                foreach (LVI_Equipment e in this.mEquipment)
                    this.lv_Equipment.Items.Add(e);
            }
            else
            {
                LVI_Personnel p = (LVI_Personnel)this.lv_Personnel.SelectedItems[0];
                this.l_EqHeading.BackColor = Color.Green;
                this.l_EqHeading.Text = ProposalsLocalization.s_EquipmentPlus + " " + p.Personnel.Type;
                this.b_EqTopLevel.Visible = true;
                if (p.Personnel.mEquipment == null)
                    return;
                foreach (Proposal.CEquipment e in p.Personnel.mEquipment)
                {
                    LVI_Equipment lvi = new LVI_Equipment(e);
                    this.lv_Equipment.Items.Add(lvi);
                }
            }

        }

        /// <summary>
        /// Refills the personnel list from mPersonnel, then refreshes the equipment view for the
        /// now-empty selection.
        /// </summary>
        private void ShowPersonnel()
        {
            this.lv_Personnel.Items.Clear();
            foreach (LVI_Personnel p in this.mPersonnel)
                this.lv_Personnel.Items.Add(p);
            this.ShowEquipment();
        }


        /// <summary>
        /// Refills the billing list from mBilling in list order.
        /// </summary>
        private void ShowBilling()
        {
            this.lv_Billing.Items.Clear();
            foreach (LVI_Billing b in this.mBilling)
                this.lv_Billing.Items.Add(b);
        }

        /// <summary>
        /// Date changes matter for one-time costs, which spread over the contract length.
        /// </summary>
        private void dt_Start_ValueChanged(object sender, EventArgs e)
        {
            this.ComputeAll();
        }

        private void dt_End_ValueChanged(object sender, EventArgs e)
        {
            this.ComputeAll();
        }


        /// <summary>
        /// Creates the variable list when it is missing so that EditVarList edits the entry's own
        /// list in place, then recomputes with whatever the dialog left.
        /// </summary>
        private void b_PVars_Click(object sender, EventArgs e)
        {
            if (this.lv_Personnel.SelectedItems.Count == 0)
                return;
            LVI_Personnel lp = (LVI_Personnel)this.lv_Personnel.SelectedItems[0];
            if (lp.Personnel.mVariables == null)
                lp.Personnel.mVariables = new List<Proposal.CVariable>();

            EditVarList dlg = new EditVarList(lp.Personnel.mVariables);
            dlg.ShowDialog(this);

            this.ComputeAll();
        }

        /// <summary>
        /// Same as the personnel variables button, for the selected equipment entry.
        /// </summary>
        private void b_EVars_Click(object sender, EventArgs e)
        {
            if (this.lv_Equipment.SelectedItems.Count == 0)
                return;
            LVI_Equipment le = (LVI_Equipment)this.lv_Equipment.SelectedItems[0];
            if (le.Equipment.mVariables == null)
                le.Equipment.mVariables = new List<Proposal.CVariable>();

            EditVarList dlg = new EditVarList(le.Equipment.mVariables);
            dlg.ShowDialog(this);

            this.ComputeAll();
        }

        /// <summary>
        /// Ensures that each entry the variable applies to has a proxy for it, adding any that are
        /// missing. Equipment-level variables are checked on top-level and attached equipment by
        /// object identity. Other variables are checked on personnel by master key.
        /// </summary>
        private void CreateNewLocalVariablesForGlobalVariable(Proposal.CVariable v)
        {
            if (v.Application == Proposal.CVariable.EApplication.eToEquipment)
            {
                foreach (LVI_Equipment le in this.mEquipment)
                {
                    bool have_var = false;
                    if (le.Equipment.mVariables != null)
                    {
                        foreach (Proposal.CVariable lv in le.Equipment.mVariables)
                        {
                            if (lv is Proposal.CProxyVariable && ((Proposal.CProxyVariable)lv).Master == v)
                            {
                                have_var = true;
                                break;
                            }
                        }
                    }

                    // If we didn't find it, create it
                    if (!have_var)
                    {
                        Proposal.CProxyVariable newVar = new Proposal.CProxyVariable(v);
                        le.Equipment.Add(newVar);
                    }
                }

                foreach (LVI_Personnel lp in this.mPersonnel)
                {
                    if (lp.Personnel.mEquipment == null)
                        continue;
                    foreach (Proposal.CEquipment e in lp.Personnel.mEquipment)
                    {
                        bool have_var = false;
                        if (e.mVariables != null)
                        {
                            foreach (Proposal.CVariable lv in e.mVariables)
                            {
                                if (lv is Proposal.CProxyVariable && ((Proposal.CProxyVariable)lv).Master == v)
                                {
                                    have_var = true;
                                    break;
                                }
                            }
                        }

                        // If we didn't find it, create it
                        if (!have_var)
                        {
                            Proposal.CProxyVariable newVar = new Proposal.CProxyVariable(v);
                            e.Add(newVar);
                        }
                    }
                }
            }
            else
            {
                foreach (LVI_Personnel lp in this.mPersonnel)
                {
                    bool have_var = false;
                    if (lp.Personnel.mVariables != null)
                    {
                        foreach (Proposal.CVariable lv in lp.Personnel.mVariables)
                        {
                            if (lv is Proposal.CProxyVariable && ((Proposal.CProxyVariable)lv).Master.Key == v.Key)
                            {
                                have_var = true;
                                break;
                            }
                        }
                    }

                    // If we didn't find it, create it
                    if (!have_var)
                    {
                        Proposal.CProxyVariable newVar = new Proposal.CProxyVariable(v);
                        lp.Personnel.Add(newVar);
                    }
                }
            }
        }

        /// <summary>
        /// Marks a deleted proposal-wide variable's proxy as deleted on each entry, stopping at the
        /// first match per entry. It matches the same way as
        /// CreateNewLocalVariablesForGlobalVariable.
        /// </summary>
        private void RemoveLocalVariablesForGlobalVariable(Proposal.CVariable v)
        {
            if (v.Application == Proposal.CVariable.EApplication.eToEquipment)
            {
                foreach (LVI_Equipment le in this.mEquipment)
                {
                    if (le.Equipment.mVariables != null)
                    {
                        foreach (Proposal.CVariable lv in le.Equipment.mVariables)
                        {
                            if (!(lv is Proposal.CProxyVariable))
                                continue;

                            Proposal.CProxyVariable pv = (Proposal.CProxyVariable)lv;
                            if (pv.Master == v)
                            {
                                pv.LVIStatus = Proposal.ELVIStatus.eDeleted;
                                break;
                            }
                        }
                    }
                }

                foreach (LVI_Personnel lp in this.mPersonnel)
                {
                    if (lp.Personnel.mEquipment == null)
                        continue;
                    foreach (Proposal.CEquipment e in lp.Personnel.mEquipment)
                    {
                        if (e.mVariables != null)
                        {
                            foreach (Proposal.CVariable lv in e.mVariables)
                            {
                                if (!(lv is Proposal.CProxyVariable))
                                    continue;

                                Proposal.CProxyVariable pv = (Proposal.CProxyVariable)lv;
                                if (pv.Master == v)
                                {
                                    pv.LVIStatus = Proposal.ELVIStatus.eDeleted;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (LVI_Personnel lp in this.mPersonnel)
                {
                    if (lp.Personnel.mVariables != null)
                    {
                        foreach (Proposal.CVariable lv in lp.Personnel.mVariables)
                        {
                            if (!(lv is Proposal.CProxyVariable))
                                continue;

                            Proposal.CProxyVariable pv = (Proposal.CProxyVariable)lv;
                            if (pv.Master.Key == v.Key)
                            {
                                pv.LVIStatus = Proposal.ELVIStatus.eDeleted;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the proposal-wide list is edited, proxies are brought in line with it before
        /// recomputing. Deleted variables retire their proxies, and the rest get proxies where
        /// missing.
        /// </summary>
        private void b_Variables_Click(object sender, EventArgs e)
        {
            EditVarList dlg = new EditVarList(this.mVariables);
            dlg.ShowDialog(this);

            foreach (Proposal.CVariable v in this.mVariables)
            {
                if (v.LVIStatus == Proposal.ELVIStatus.eDeleted)
                    this.RemoveLocalVariablesForGlobalVariable(v);
                else
                    this.CreateNewLocalVariablesForGlobalVariable(v);
            }

            this.ComputeAll();
        }

        private void lv_Personnel_DoubleClick(object sender, EventArgs e)
        {
            this.DoEditPersonnel();
        }

        private void lv_Equipment_DoubleClick(object sender, EventArgs e)
        {
            this.DoEditEquipment();
        }

        /// <summary>
        /// A new equipment entry defaults to a weekly cost, 40 hours, quantity 1 and shared usage.
        /// The dialog is told whether a personnel entry is selected.
        /// </summary>
        private void b_AddEquipment_Click(object sender, EventArgs e)
        {
            Proposal.CEquipment newEquip = new Proposal.CEquipment();

            newEquip.CostBasis = Proposal.CEquipment.ECostBasis.eWeekly;
            newEquip.Hours = 40;
            newEquip.Quantity = 1;
            newEquip.Usage = Proposal.CEquipment.UsageStyle.eShared;
            newEquip.UsePartTime = false;

            EditEquipment dlg = new EditEquipment(this.mConnMgr, newEquip, (this.lv_Personnel.SelectedItems.Count != 0));
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            LVI_Equipment lvi = new LVI_Equipment(newEquip);
            this.lv_Equipment.Items.Add(lvi);
            lvi.UpdateItems();

            // With a personnel entry selected, the equipment joins that entry; otherwise it
            // becomes top-level and enters mEquipment.
            if (this.lv_Personnel.SelectedItems.Count != 0)
            {
                LVI_Personnel p = (LVI_Personnel)this.lv_Personnel.SelectedItems[0];
                p.Personnel.Add(newEquip);
            }
            else
                this.mEquipment.Add(lvi);

            // Proxies are added after the dialog closes, so the dialog edits the entry without
            // them.
            this.ApplyGlobalVariables(newEquip);

            this.ComputeAll();
        }

        private void b_EditEquipment_Click(object sender, EventArgs e)
        {
            this.DoEditEquipment();
        }

        /// <summary>
        /// Edits the first selected equipment entry in place. The dialog is told whether a
        /// personnel entry is selected.
        /// </summary>
        private void DoEditEquipment()
        {
            if (this.lv_Equipment.SelectedItems.Count == 0)
                return;
            LVI_Equipment lvi = (LVI_Equipment)this.lv_Equipment.SelectedItems[0];
            EditEquipment dlg = new EditEquipment(this.mConnMgr, lvi.Equipment, (this.lv_Personnel.SelectedItems.Count != 0));
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            lvi.UpdateItems();

            this.ComputeAll();
        }

        /// <summary>
        /// Flags the equipment and its variables as deleted instead of removing them, so that the
        /// next save deletes their stored rows.
        /// </summary>
        private void b_RemoveEquipment_Click(object sender, EventArgs e)
        {
            if (this.lv_Equipment.SelectedItems.Count == 0)
                return;
            LVI_Equipment lvi = (LVI_Equipment)this.lv_Equipment.SelectedItems[0];
            lvi.Equipment.LVIStatus = Proposal.ELVIStatus.eDeleted;
            this.lv_Equipment.Items.Remove(lvi);
            if (lvi.Billing != null)
            {
                lvi.Billing.Deleted = true;
                this.lv_Billing.Items.Remove(lvi.Billing);
            }

            if (lvi.Equipment.mVariables != null)
            {
                foreach (Proposal.CVariable v in lvi.Equipment.mVariables)
                    v.LVIStatus = Proposal.ELVIStatus.eDeleted;
            }

            this.ComputeAll();
        }

        private void b_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void b_Recalc_Click(object sender, EventArgs e)
        {
            this.ComputeAll();
        }

        /// <summary>
        /// Saves and closes with OK. The key returned by DoSave is kept, so a new proposal gets its
        /// inserted key.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            this.mProposalKey = this.DoSave(this.mProposalKey);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Writes the proposal row, then its children, and returns the key to use afterwards: the
        /// given key for an update, the new one for an insert. Without edit permission it writes
        /// nothing and returns the given key. Personnel, equipment, variables and billing are saved
        /// in that order because each step writes keys produced before it.
        /// </summary>
        private PrimaryKey DoSave(PrimaryKey inProposalKey)
        {
            if (!this.mConnMgr.Allows(Permissions.kProposal_Edit)) return inProposalKey;
            // Checkbox states become the Options bit mask that LoadData reads back.
            Proposal.EOptions options = Proposal.EOptions.eNone;
            if (this.c_Prepay.Checked)
                options |= Proposal.EOptions.ePrepay;
            if (this.c_MonthlyBilling.Checked)
                options |= Proposal.EOptions.eMonthlyBilling;
            if (this.c_Unified.Checked)
                options |= Proposal.EOptions.eUnifiedBilling;
            Proposal.EStatus eStatus = Proposal.EStatus.eOpen;
            switch (this.cb_Status.SelectedIndex)
            {
                case 0: eStatus = Proposal.EStatus.eOpen; break;
                case 1: eStatus = Proposal.EStatus.eReady; break;
                case 2: eStatus = Proposal.EStatus.ePrinted; break;
                case 3: eStatus = Proposal.EStatus.eSubmitted; break;
                case 4: eStatus = Proposal.EStatus.eAccepted; break;
                case 5: eStatus = Proposal.EStatus.eDeclined; break;
                case 6: eStatus = Proposal.EStatus.eExpired; break;
                case 7: eStatus = Proposal.EStatus.eContract; break;
                case 8: eStatus = Proposal.EStatus.eCancelled; break;
                case 9: eStatus = Proposal.EStatus.eComplete; break;
            }

            // is_update holds true when no key was given, which is the INSERT path. It selects the
            // creation events below.
            bool is_update = inProposalKey == null;
            // Both statements list the columns in SET form; only the UPDATE gets a WHERE clause
            // and the @PK_Index parameter.
            string sql = inProposalKey == null
                ? "INSERT "
                : "UPDATE ";
            sql += "proposals SET FK_Clients=@FK_Clients, Status=@Status, Title=@Title, Solicitation=@Solicitation,StartDate=@StartDate, EndDate=@EndDate, DueDate=@DueDate, Expiration=@Expiration,Delivered=@Delivered, CostingFormat=@CostingFormat, FK_Contacts=@FK_Contacts,Options=@Options, SalesRep=@SalesRep, FK_Proposals=@FK_Proposals, ReportTitle=@ReportTitle";
            if (inProposalKey != null)
                sql += " WHERE PK_Index=@PK_Index";
            NonQuery q = new NonQuery(this.mConnMgr, sql);
            if (inProposalKey != null)
                q.AddInputParameter("@PK_Index", inProposalKey);
            q.AddInputParameter("@FK_Clients", this.mClientKey);
            q.AddInputParameter("@Status", (int)eStatus);
            q.AddInputParameter("@Title", this.t_Title.Text);
            q.AddInputParameter("@ReportTitle", this.t_ReportTitle.Text);
            q.AddInputParameter("@Solicitation", this.t_Solicitation.Text);
            q.AddInputParameter("@StartDate", this.dt_Start.Value);
            q.AddInputParameter("@EndDate", this.dt_End.Value);
            q.AddInputParameter("@DueDate", this.dt_DueDate.Value);
            q.AddInputParameter("@Expiration", this.dt_Exp.Value);
            q.AddInputParameter("@Delivered", this.mDelivered);
            q.AddInputParameter("@CostingFormat", this.cb_CostType.SelectedIndex);
            q.AddInputParameter("@FK_Contacts", this.mContact);
            q.AddInputParameter("@Options", (int)options);
            q.AddInputParameter("@SalesRep", this.mSalesRep);
            q.AddInputParameter("@FK_Proposals", this.mMasterProposalKey);
            inProposalKey = q.Run(inProposalKey);
            q.Close();

            this.SavePersonnel(inProposalKey);
            this.SaveEquipment(inProposalKey);
            this.SaveVariables(inProposalKey);
            this.SaveBilling(inProposalKey);

            // An inserted master logs a proposal-created event, and an inserted variation logs a
            // variation-created event linked to its master. Saving an existing proposal logs a
            // change event.
            if (is_update && this.mMasterProposalKey == null)
            {
                Event evt = new Event(Client.EEvents.eProposalCreated, inProposalKey);
                evt.Save(this.mConnMgr);
            }
            else if (is_update && this.mMasterProposalKey != null)
            {
                Event evt = new Event(Client.EEvents.eProposalVariationCreated, inProposalKey);
                evt.SetForeignKey(this.mMasterProposalKey, PrimaryKey.EOwner.eProposal);
                evt.Save(this.mConnMgr);
            }
            else
            {
                Event evt = new Event(Client.EEvents.eProposalChanged, inProposalKey);
                evt.Save(this.mConnMgr);
            }

            // An open client editor for the same client is told that the proposal changed.
            EditClient edt = EditClient.GetWindow(this.mClientKey) as EditClient;
            edt?.ProposalChanged(this.mProposalKey);
            return inProposalKey;
        }

        /// <summary>
        /// Writes personnel by status. eNormal is skipped. eDeleted rows with a key are deleted
        /// together with their billing rows. eChanged updates, anything else inserts, and saved
        /// entries become eNormal. Attached equipment is saved in a second pass, once every new
        /// personnel entry has its key.
        /// </summary>
        private void SavePersonnel(PrimaryKey inProposalKey)
        {
            NonQuery q = new NonQuery(this.mConnMgr);

            foreach (LVI_Personnel lp in this.mPersonnel)
            {
                if (lp.Personnel.LVIStatus == Proposal.ELVIStatus.eNormal)
                    continue;
                if (lp.Personnel.LVIStatus == Proposal.ELVIStatus.eDeleted)
                {
                    if (lp.Personnel.Key == null)
                        continue;
                    string sql = "DELETE FROM prop_personnel WHERE PK_Index=@PK_Index";
                    q.Reset(sql);
                    q.AddInputParameter("@PK_Index", lp.Personnel.Key);
                    q.Run();

                    sql = "DELETE FROM prop_billing WHERE FK_PropPersonnel=@FK_PropPersonnel";
                    q.Reset(sql);
                    q.AddInputParameter("@FK_PropPersonnel", lp.Personnel.Key);
                    q.Run();

                    continue;
                }

                string sql1 = lp.Personnel.LVIStatus == Proposal.ELVIStatus.eChanged
                    ? "UPDATE "
                    : "INSERT ";
                sql1 += "prop_personnel SET Type=@Type, TypeKey=@TypeKey, PayRate=@PayRate, Comments=@Comments, Hours=@Hours, IsService=@IsService,Parttime=@Parttime, BillRate=@BillRate, MinBillRate=@MinBillRate, Count=@Count, FK_Proposals=@FK_Proposals";
                if (lp.Personnel.LVIStatus == Proposal.ELVIStatus.eChanged)
                    sql1 += " WHERE PK_Index=@PK_Index";
                q.Reset(sql1);
                if (lp.Personnel.LVIStatus == Proposal.ELVIStatus.eChanged)
                    q.AddInputParameter("@PK_Index", lp.Personnel.Key);
                q.AddInputParameter("@Type", lp.Personnel.Type);
                q.AddInputParameter("@TypeKey", lp.Personnel.TypeKey);
                q.AddInputParameter("@PayRate", lp.Personnel.PayRate);
                q.AddInputParameter("@Comments", lp.Personnel.Comments);
                q.AddInputParameter("@Hours", lp.Personnel.Hours);
                q.AddInputParameter("@Parttime", lp.Personnel.PartTime);
                q.AddInputParameter("@BillRate", lp.Personnel.BillRate);
                q.AddInputParameter("@MinBillRate", lp.Personnel.MinBillRate);
                q.AddInputParameter("@Count", lp.Personnel.Personnel);
                q.AddInputParameter("@FK_Proposals", inProposalKey);
                q.AddInputParameter("@IsService", lp.Personnel.IsService);
                // The key returned by Run replaces the entry's key. New rows thus get the key that
                // attached equipment, variables and billing rows write as their foreign key.
                lp.Personnel.Key = q.Run(lp.Personnel.Key);
                lp.Personnel.LVIStatus = Proposal.ELVIStatus.eNormal;
            }

            foreach (LVI_Personnel lp in this.mPersonnel)
            {
                if (lp.Personnel.mEquipment == null)
                    continue;
                foreach (Proposal.CEquipment e in lp.Personnel.mEquipment)
                    this.SaveEquipment(e, inProposalKey, q, lp.Personnel.Key, lp.Personnel.LVIStatus == Proposal.ELVIStatus.eDeleted);
            }

            q.Close();
        }

        /// <summary>
        /// Saves one equipment entry by the same status rules as personnel, with inShouldDelete
        /// forcing deletion. Deleted entries with no key were never stored and need no SQL.
        /// </summary>
        private void SaveEquipment(Proposal.CEquipment inEquipment, PrimaryKey inProposalKey, NonQuery q, PrimaryKey inPersonnelKey, bool inShouldDelete)
        {
            if (inShouldDelete)
                inEquipment.LVIStatus = Proposal.ELVIStatus.eDeleted;

            if (inEquipment.LVIStatus == Proposal.ELVIStatus.eNormal)
                return;

            if (inEquipment.LVIStatus == Proposal.ELVIStatus.eDeleted)
            {
                if (inEquipment.Key == null)
                    return;

                string sql = "DELETE FROM prop_equipment WHERE PK_Index=@PK_Index";
                q.Reset(sql);
                q.AddInputParameter("@PK_Index", inEquipment.Key);
                q.Run();

                sql = "DELETE FROM prop_billing WHERE FK_PropEquipment=@FK_PropEquipment";
                q.Reset(sql);
                q.AddInputParameter("@FK_PropEquipment", inEquipment.Key);
                q.Run();

                return;
            }

            string sql1 = inEquipment.LVIStatus == Proposal.ELVIStatus.eChanged
                ? "UPDATE "
                : "INSERT ";
            // FK_PropPersonnel is null for top-level equipment, which is how LoadData tells the
            // two kinds apart.
            sql1 += "prop_equipment SET `Type`=@Type, TypeKey=@TypeKey, Comments=@Comments, Hours=@Hours, Cost=@Cost, CostBasis=@CostBasis,`Usage`=@Usage, Parttime=@Parttime, BillRate=@BillRate, MinBillRate=@MinBillRate, Quantity=@Quantity, FK_Proposals=@FK_Proposals,FK_PropPersonnel=@FK_PropPersonnel, CostAddWages=@CostAddWages, WageHours=@WageHours";
            if (inEquipment.LVIStatus == Proposal.ELVIStatus.eChanged)
                sql1 += " WHERE PK_Index=@PK_Index";
            q.Reset(sql1);
            if (inEquipment.LVIStatus == Proposal.ELVIStatus.eChanged)
                q.AddInputParameter("@PK_Index", inEquipment.Key);
            q.AddInputParameter("@Type", inEquipment.Type);
            q.AddInputParameter("@TypeKey", inEquipment.TypeKey);
            q.AddInputParameter("@Comments", inEquipment.Comments);
            q.AddInputParameter("@Hours", inEquipment.Hours);
            q.AddInputParameter("@Cost", inEquipment.Cost);
            q.AddInputParameter("@CostBasis", (int)inEquipment.CostBasis);
            q.AddInputParameter("@Usage", (int)inEquipment.Usage);
            q.AddInputParameter("@Parttime", inEquipment.UsePartTime);
            q.AddInputParameter("@BillRate", inEquipment.BillRate);
            q.AddInputParameter("@MinBillRate", inEquipment.MinBillRate);
            q.AddInputParameter("@Quantity", inEquipment.Quantity);
            q.AddInputParameter("@FK_Proposals", inProposalKey);
            q.AddInputParameter("@FK_PropPersonnel", inPersonnelKey);
            q.AddInputParameter("@CostAddWages", inEquipment.CostAddWages);
            q.AddInputParameter("@WageHours", inEquipment.WageHours);
            inEquipment.Key = q.Run(inEquipment.Key);
            inEquipment.LVIStatus = Proposal.ELVIStatus.eNormal;
        }

        /// <summary>
        /// Saves top-level equipment with no personnel key; attached equipment is saved by
        /// SavePersonnel.
        /// </summary>
        private void SaveEquipment(PrimaryKey inProposalKey)
        {
            NonQuery q = new NonQuery(this.mConnMgr);

            foreach (LVI_Equipment e in this.mEquipment)
                this.SaveEquipment(e.Equipment, inProposalKey, q, null, false);

            q.Close();
        }

        /// <summary>
        /// Saves one variable by the same status rules. A proxy also stores its master's key and
        /// UseMaster, which LoadData uses to reconnect it; a plain variable stores a null master.
        /// </summary>
        private void SaveVariable(Proposal.CVariable v, PrimaryKey inProposalKey, NonQuery q, PrimaryKey inPersonnelKey, PrimaryKey inEquipmentKey)
        {
            if (v.LVIStatus == Proposal.ELVIStatus.eNormal)
                return;

            if (v.LVIStatus == Proposal.ELVIStatus.eDeleted)
            {
                if (v.Key == null)
                    return;

                string sql = "DELETE FROM prop_vars WHERE PK_Index=@PK_Index";
                q.Reset(sql);
                q.AddInputParameter("@PK_Index", v.Key);
                q.Run();

                return;
            }

            Proposal.CProxyVariable pv = v as Proposal.CProxyVariable;
            string sql1 = v.LVIStatus == Proposal.ELVIStatus.eChanged
                ? "UPDATE "
                : "INSERT ";
            sql1 += "prop_vars SET Name=@Name, Value=@Value, Application=@Application,VarType=@VarType, VarComp=@VarComp, CompRate=@CompRate, Master=@Master, UseMaster=@UseMaster,GlobalVar=@GlobalVar, FK_Proposals=@FK_Proposals, FK_PropPersonnel=@FK_PropPersonnel,FK_PropEquipment=@FK_PropEquipment, Comments=@Comments";
            if (v.LVIStatus == Proposal.ELVIStatus.eChanged)
                sql1 += " WHERE PK_Index=@PK_Index";
            q.Reset(sql1);
            if (v.LVIStatus == Proposal.ELVIStatus.eChanged)
                q.AddInputParameter("@PK_Index", v.Key);
            q.AddInputParameter("@Name", v.Name);
            q.AddInputParameter("@Value", v.Value);
            q.AddInputParameter("@Application", (int)v.Application);
            q.AddInputParameter("@VarType", (int)v.VarType);
            q.AddInputParameter("@VarComp", (int)v.VarComp);
            q.AddInputParameter("@CompRate", v.CompRate);
            q.AddInputParameter("@FK_Proposals", inProposalKey);
            q.AddInputParameter("@FK_PropPersonnel", inPersonnelKey);
            q.AddInputParameter("@FK_PropEquipment", inEquipmentKey);
            q.AddInputParameter("@Comments", v.Comments);
            q.AddInputParameter("@GlobalVar", v.GlobalVarKey);
            if (pv == null)
            {
                q.AddInputParameter("@Master", (PrimaryKey)null);
                q.AddInputParameter("@UseMaster", false);
            }
            else
            {
                // The master must already have a key, which is why SaveVariables writes
                // proposal-wide variables before the proxies held by entries.
                q.AddInputParameter("@Master", pv.Master.Key);
                q.AddInputParameter("@UseMaster", pv.UseMaster);
            }
            v.Key = q.Run(v.Key);
            v.LVIStatus = Proposal.ELVIStatus.eNormal;
        }

        /// <summary>
        /// Saves proposal-wide variables first, then each personnel entry's own variables and those
        /// of its attached equipment with both parent keys, then top-level equipment variables.
        /// </summary>
        private void SaveVariables(PrimaryKey inProposalKey)
        {
            NonQuery q = new NonQuery(this.mConnMgr);

            foreach (Proposal.CVariable v in this.mVariables)
                this.SaveVariable(v, inProposalKey, q, null, null);

            foreach (LVI_Personnel lp in this.mPersonnel)
            {
                if (lp.Personnel.mVariables != null)
                {
                    foreach (Proposal.CVariable v in lp.Personnel.mVariables)
                        this.SaveVariable(v, inProposalKey, q, lp.Personnel.Key, null);
                }

                if (lp.Personnel.mEquipment != null)
                {
                    foreach (Proposal.CEquipment e in lp.Personnel.mEquipment)
                    {
                        if (e.mVariables != null)
                        {
                            foreach (Proposal.CVariable v in e.mVariables)
                                this.SaveVariable(v, inProposalKey, q, lp.Personnel.Key, e.Key);
                        }
                    }
                }
            }

            foreach (LVI_Equipment le in this.mEquipment)
            {
                if (le.Equipment.mVariables != null)
                {
                    foreach (Proposal.CVariable v in le.Equipment.mVariables)
                        this.SaveVariable(v, inProposalKey, q, null, le.Equipment.Key);
                }
            }

            q.Close();
        }

        /// <summary>
        /// Deleted rows are removed unless they were never stored. New rows are inserted and
        /// changed rows updated, then both flags are cleared. The foreign keys come from the linked
        /// entries, which the earlier save steps have keyed by now.
        /// </summary>
        private void SaveBilling(PrimaryKey inProposalKey)
        {
            NonQuery q = new NonQuery(this.mConnMgr);

            foreach (LVI_Billing b in this.mBilling)
            {
                if (b.Deleted)
                {
                    if (!b.New)
                    {
                        string sql = "DELETE FROM prop_billing WHERE PK_Index=@PK_Index";
                        q.Reset(sql);
                        q.AddInputParameter("@PK_Index", b.Key);
                        q.Run();
                    }
                }
                else if (b.New || b.Changed)
                {
                    string sql = b.New
                        ? "INSERT "
                        : "UPDATE ";
                    sql += "prop_billing SET Name=@Name, FK_PropPersonnel=@FK_PropPersonnel, FK_PropEquipment=@FK_PropEquipment,Rate=@Rate, Hours=@Hours, Total=@Total, Profit=@Profit, Risk=@Risk, Unified=@Unified, Comments=@Comments,FK_Proposals=@FK_Proposals";
                    if (!b.New)
                        sql += " WHERE PK_Index=@PK_Index";
                    q.Reset(sql);
                    if (!b.New)
                        q.AddInputParameter("@PK_Index", b.Key);
                    q.AddInputParameter("@Name", b.mTitle);
                    q.AddInputParameter("@Comments", b.mComments);
                    q.AddInputParameter("@FK_PropPersonnel", b.mPersonnel != null ? b.mPersonnel.Key : null);
                    q.AddInputParameter("@FK_PropEquipment", b.mEquipment != null ? b.mEquipment.Key : null);
                    q.AddInputParameter("@Rate", b.Rate);
                    q.AddInputParameter("@Hours", b.Hours);
                    q.AddInputParameter("@Total", b.Total);
                    q.AddInputParameter("@Profit", b.Profit);
                    q.AddInputParameter("@Risk", b.Risk);
                    q.AddInputParameter("@Unified", b.mUnified);
                    q.AddInputParameter("@FK_Proposals", inProposalKey);
                    b.Key = q.Run(b.Key);
                    b.New = false;
                    b.Changed = false;
                }
            }

            q.Close();
        }

        private void b_SaveVariation_Click(object sender, EventArgs e)
        {
            this.DoSaveVariation();
        }

        /// <summary>
        /// Saves the current state as a new proposal in the same family. The proposal must be saved
        /// first, and the user names the copy. The master key becomes this proposal unless it is
        /// already a variation, so each variation points at one master.
        /// </summary>
        private void DoSaveVariation()
        {
            if (this.mProposalKey == null)
            {
                MessageBox.Show(this, ProposalsLocalization.s_SaveMaster, ProposalsLocalization.s_SaveMasterTitle);
                return;
            }

            GetString gs = new GetString(GetString.EButtonStyle.eOKCancel, ProposalsLocalization.s_VarNameTitle, ProposalsLocalization.s_VarName, this.t_Title.Text);
            if (gs.ShowDialog(this) == DialogResult.Cancel)
                return;
            this.t_Title.Text = gs.String;

            if (this.mMasterProposalKey == null)
                this.mMasterProposalKey = this.mProposalKey;

            // Reset all keys
            foreach (Proposal.CVariable v in this.mVariables)
            {
                v.Key = null;
                v.LVIStatus = Proposal.ELVIStatus.eNew;
            }

            // Marking everything new makes the save methods insert copies instead of updating the
            // original's rows.
            foreach (LVI_Personnel lp in this.mPersonnel)
            {
                lp.Personnel.LVIStatus = Proposal.ELVIStatus.eNew;
                if (lp.Personnel.mVariables != null)
                {
                    foreach (Proposal.CVariable v in lp.Personnel.mVariables)
                    {
                        v.Key = null;
                        v.LVIStatus = Proposal.ELVIStatus.eNew;
                    }
                }

                if (lp.Personnel.mEquipment != null)
                {
                    foreach (Proposal.CEquipment e in lp.Personnel.mEquipment)
                    {
                        e.LVIStatus = Proposal.ELVIStatus.eNew;
                        if (e.mVariables != null)
                        {
                            foreach (Proposal.CVariable v in e.mVariables)
                            {
                                v.Key = null;
                                v.LVIStatus = Proposal.ELVIStatus.eNew;
                            }
                        }
                    }
                }
            }

            foreach (LVI_Equipment le in this.mEquipment)
            {
                le.Equipment.LVIStatus = Proposal.ELVIStatus.eNew;
                if (le.Equipment.mVariables != null)
                {
                    foreach (Proposal.CVariable v in le.Equipment.mVariables)
                    {
                        v.Key = null;
                        v.LVIStatus = Proposal.ELVIStatus.eNew;
                    }
                }
            }

            // Billing rows lose their keys and are flagged new, so SaveBilling inserts them for
            // the copy.
            foreach (LVI_Billing b in this.mBilling)
            {
                b.Key = null;
                b.New = true;
            }

            // The copy is assigned to the user making it, and DoSave(null) takes the insert path.
            // The drop-down is then rebuilt to include the copy.
            this.mSalesRep = this.mConnMgr.UserKey;
            this.mProposalKey = this.DoSave(null);
            this.LoadVariations();
        }

        /// <summary>
        /// Saves first, so the print dialog works from stored data and a new proposal has a key. A
        /// submitted print moves the status combo to its third entry, which DoSave maps to
        /// ePrinted.
        /// </summary>
        private void b_PrintProposal_Click(object sender, EventArgs e)
        {
            this.mProposalKey = this.DoSave(this.mProposalKey);
            PrintPropOptions dlg = new PrintPropOptions(this.mConnMgr, this.mProposalKey);
            dlg.ShowDialog(this);
            if (dlg.WasSubmitted)
                this.cb_Status.SelectedIndex = 2;
        }

        /// <summary>
        /// Lists the client's contacts sorted by name and, on OK, makes the chosen one the proposal
        /// contact and redraws the contact box.
        /// </summary>
        private void b_SelectContact_Click(object sender, EventArgs e)
        {
            string sql = "SELECT PK_Index, FName, LName, Title FROM contacts WHERE FK_Clients=@FK_Clients ORDER BY LName, FName, Title";
            Query q = new Query(this.mConnMgr, sql, "contacts", false);
            q.AddInputParameter("@FK_Clients", this.mClientKey);
            DataTable dt = q.Run();
            q.Close();

            PKListDialog dlg = new PKListDialog(ProposalsLocalization.s_SelContactTitle, ProposalsLocalization.s_SelContactProp, false);
            dlg.AddColumn(ProposalsLocalization.s_Name, 150);
            dlg.AddColumn(ProposalsLocalization.s_Title, 150);
            foreach (DataRow r in dt.Rows)
            {
                string[] subItems = new string[] {
                    string.Format("{0}, {1}", r["LName"], r["FName"]),
                    r["Title"] as string,
                };
                dlg.AddRow(r, subItems);
            }

            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            this.mContact = dlg.Selection;
            this.ShowContact();
        }

        /// <summary>
        /// No number, or one shorter than 10 characters, does not open the dialer.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            if (this.mPhoneNumber == null || this.mPhoneNumber.Length < 10)
                return;

            VOIPDial dlg = new VOIPDial(this.mConnMgr, this.mPhoneNumber, false, PrimaryKey.EOwner.eUnknown, null);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Opens the settings for the double-clicked billing row and redraws its columns without
        /// recomputing.
        /// </summary>
        private void lv_Billing_DoubleClick(object sender, EventArgs e)
        {
            if (this.lv_Billing.SelectedItems.Count == 0)
                return;

            LVI_Billing lvi = (LVI_Billing)this.lv_Billing.SelectedItems[0];

            BillingSettings dlg = new BillingSettings(lvi);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            lvi.UpdateItems();
        }

        /// <summary>
        /// Saves first so the proposal has a key, then lets the user tick the sections to include.
        /// The stored choice is replaced outright: all links are deleted, then one row is inserted
        /// per ticked section. Each row copies that section's PreferNewPage as the page-break flag
        /// and whether it has an image as ShowImage.
        /// </summary>
        private void b_PropSections_Click(object sender, EventArgs e)
        {
            this.mProposalKey = this.DoSave(this.mProposalKey);

            string sql = "SELECT PK_Index, Title, (Image IS NOT NULL) AS HasImage, PreferNewPage, Deprecated FROM prop_sections";
            Query q = new Query(this.mConnMgr, sql, "prop_sections", false);
            DataTable ps = q.Run();

            sql = "SELECT FK_Sections FROM prop_usesection WHERE FK_Proposals=@FK_Proposals";
            q.Reset(sql);
            q.AddInputParameter("@FK_Proposals", this.mProposalKey);
            DataTable us = q.Run();
            q.Close();

            PKListDialog dlg = new PKListDialog(ProposalsLocalization.s_SelPropSectionsTitle, ProposalsLocalization.s_SelPropSections, true, true);
            dlg.Checkboxes = true;
            dlg.AddColumn(ProposalsLocalization.s_Section);
            foreach (DataRow r in ps.Rows)
            {
                bool selected = false;
                // Section keys are read as 64-bit integers. A section is pre-ticked when the
                // proposal already links to it.
                Int64 sKey = (Int64)r["PK_Index"];
                foreach (DataRow sub_r in us.Rows)
                {
                    if ((Int64)sub_r["FK_Sections"] == sKey)
                    {
                        selected = true;
                        break;
                    }
                }
                dlg.AddRow(r, r["Title"] as string, selected);
            }

            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            sql = "DELETE FROM prop_usesection WHERE FK_Proposals=@FK_Proposals";
            NonQuery nq = new NonQuery(this.mConnMgr, sql);
            nq.AddInputParameter("@FK_Proposals", this.mProposalKey);
            nq.Run();

            sql = "INSERT prop_usesection SET FK_Proposals=@FK_Proposals, FK_Sections=@FK_Sections,PageBreakBefore=@PageBreakBefore, ShowImage=@ShowImage";
            foreach (PKListItem lvi in dlg.GetSelection())
            {
                bool hasImage = false;
                bool preferNewPage = false;
                foreach (DataRow r in ps.Rows)
                {
                    Int64 sKey = (Int64)r["PK_Index"];
                    if (lvi.Key == sKey)
                    {
                        hasImage = Query.ExtractBool(r, "HasImage", false);
                        preferNewPage = Query.ExtractBool(r, "PreferNewPage", false);
                        break;
                    }
                }

                nq.Reset(sql);
                nq.AddInputParameter("@FK_Proposals", this.mProposalKey);
                nq.AddInputParameter("@FK_Sections", lvi.Key);
                nq.AddInputParameter("@PageBreakBefore", preferNewPage);
                nq.AddInputParameter("@ShowImage", hasImage);
                nq.Run();
            }
            nq.Close();
        }

        private void b_Documents_Click(object sender, EventArgs e)
        {
            Documents dlg = new Documents(this.mConnMgr, PrimaryKey.EOwner.eProposal, this.mProposalKey);
            dlg.Show(this);
        }

        #region Toplevel Equipment Management
        /// <summary>
        /// Clearing the selection switches the equipment list back to top-level items through the
        /// selection-changed handler.
        /// </summary>
        private void b_EqTopLevel_Click(object sender, EventArgs e)
        {
            this.lv_Personnel.SelectedItems.Clear();
        }
        #endregion
        /// <summary>
        /// Saves first, then opens contract creation. On submission the status combo moves to its
        /// eighth entry, which DoSave maps to eContract.
        /// </summary>
        private void b_CreateContract_Click(object sender, EventArgs e)
        {
            this.mProposalKey = this.DoSave(this.mProposalKey);
            CreateContract dlg = new CreateContract(this.mConnMgr, this.mProposalKey);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            if (dlg.WasSubmitted)
                this.cb_Status.SelectedIndex = 7;
        }

        /// <summary>
        /// The notepad needs a proposal key, so a new proposal is saved first; an existing one is
        /// not saved here.
        /// </summary>
        private void b_NotePad_Click(object sender, EventArgs e)
        {
            if (this.mProposalKey == null)
                this.mProposalKey = this.DoSave(this.mProposalKey);
            HQ.Sales.NotePad.GetNotePad(this.mConnMgr, PrimaryKey.EOwner.eProposal, this.mProposalKey, HQ.Sales.Notes.EPerms.eFullControl, true);
        }

        /// <summary>
        /// Passes the four picker dates as required built-in entries, plus two storable entries
        /// without a value, to the dates dialog, then copies the four back. Setting dt_End and
        /// dt_Start raises their ValueChanged handlers, so copying back triggers a recalculation.
        /// </summary>
        private void b_Dates_Click(object sender, EventArgs e)
        {
            List<IDateInfo> dates = new List<IDateInfo>();
            CDateInfo di1 = new CDateInfo(ProposalsLocalization.s_StartDate, this.dt_Start.Value, ProposalsLocalization.s_StartDateDescr, EFlags.eBuiltIn | EFlags.eRequired);
            dates.Add(di1);
            CDateInfo di2 = new CDateInfo(ProposalsLocalization.s_EndDate, this.dt_End.Value, ProposalsLocalization.s_EndDateDescr, EFlags.eBuiltIn | EFlags.eRequired);
            dates.Add(di2);
            CDateInfo di3 = new CDateInfo(ProposalsLocalization.s_DueDate, this.dt_DueDate.Value, ProposalsLocalization.s_DueDateDescr, EFlags.eBuiltIn | EFlags.eRequired | EFlags.eShowExp);
            dates.Add(di3);
            CDateInfo di4 = new CDateInfo(ProposalsLocalization.s_ExpDate, this.dt_Exp.Value, ProposalsLocalization.s_ExpDateDescr, EFlags.eBuiltIn | EFlags.eRequired | EFlags.eShowExp);
            dates.Add(di4);
            CDateInfo di5 = new CDateInfo(ProposalsLocalization.s_PrePropConf, null, ProposalsLocalization.s_PreProConfDescr, EFlags.eBuiltIn | EFlags.eStorable | EFlags.eShowExp);
            dates.Add(di5);
            CDateInfo di6 = new CDateInfo(ProposalsLocalization.s_QDueDate, null, ProposalsLocalization.s_QDueDateDescr, EFlags.eBuiltIn | EFlags.eStorable | EFlags.eShowExp);
            dates.Add(di6);
            ContractDates dlg = new ContractDates(this.mConnMgr, PrimaryKey.EOwner.eProposal, this.mProposalKey, dates, ProposalsLocalization.s_PropDatesTitle, ProposalsLocalization.s_PropDates);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            // CurrentDate is cast to a nullable DateTime and its Value read, which throws if the
            // dialog left that date empty.
            this.dt_DueDate.Value = ((DateTime?)di3.CurrentDate).Value;
            this.dt_End.Value = ((DateTime?)di2.CurrentDate).Value;
            this.dt_Exp.Value = ((DateTime?)di4.CurrentDate).Value;
            this.dt_Start.Value = ((DateTime?)di1.CurrentDate).Value;
        }

        /// <summary>
        /// Lets a sales-team member assign the proposal to an active user from any of their teams.
        /// A user in no team gets a message instead. The current rep is pre-ticked, and choosing
        /// the same rep changes nothing.
        /// </summary>
        private void b_Assign_Click(object sender, EventArgs e)
        {
            string sql = "SELECT FK_SalesTeam FROM sales_teammems WHERE FK_Users=@UserKey";
            Query q = new Query(this.mConnMgr, sql, "sales_teammems", false);
            q.AddInputParameter("@UserKey", this.mConnMgr.UserKey);
            DataTable sdt = q.Run();
            if (sdt.Rows.Count == 0)
            {
                MessageBox.Show(this, ProposalsLocalization.s_NoSalesTeam, ProposalsLocalization.s_NoSalesTeamTitle);
                return;
            }

            sql = "SELECT DISTINCT users.PK_Index, users.FullName FROM sales_team INNER JOIN sales_teammems ON sales_teammems.FK_SalesTeam=sales_team.PK_Index INNER JOIN users ON sales_teammems.FK_Users=users.PK_Index WHERE users.Active=@Active AND sales_team.PK_Index IN (SELECT tm.FK_SalesTeam FROM sales_teammems tm WHERE tm.FK_Users=@UserKey) ORDER BY FullName";
            q.Reset(sql);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@UserKey", this.mConnMgr.UserKey);
            DataTable dt = q.Run();
            q.Close();

            PKListDialog dlg = new PKListDialog(ProposalsLocalization.s_NoSalesTeamTitle, ProposalsLocalization.s_SelSalesRep, false);
            dlg.AddColumn("Sales Rep");

            // A row is ticked when its key matches the current rep's index.
            foreach (DataRow r in dt.Rows)
                dlg.AddRow(r, r["FullName"] as string, (long)r["PK_Index"] == this.mSalesRep.Index);

            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            if (dlg.Selection == this.mSalesRep)
                return;

            this.mSalesRep = dlg.Selection;
            this.UpdateSalesRepUI();
        }

        /// <summary>
        /// Shows the assign button in pink when the proposal belongs to someone other than the
        /// current user. The tooltip names the assignee, looked up by key with "&lt;unknown&gt;"
        /// passed as the fallback.
        /// </summary>
        private void UpdateSalesRepUI()
        {
            this.b_Assign.BackColor = this.mSalesRep == this.mConnMgr.UserKey ? Color.Transparent : Color.LightPink;

            string name = this.mConnMgr.UserName;
            if (this.mSalesRep != this.mConnMgr.UserKey)
                name = Query.QuickQuery(this.mConnMgr, this.mSalesRep, "users", "FullName", "<unknown>");
            this.b_Assign.ToolTipText = ProposalsLocalization.s_AssignedTo + " " + name;
        }

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the designer layout. Text and positions come from the form's resources, and the
        /// event wiring here connects the buttons, list views and the start and end pickers to
        /// their handlers. Save and Cancel become the form's Accept and Cancel buttons, and
        /// FormClosed removes the editor from mWindows.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditProposal));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.b_EqTopLevel = new System.Windows.Forms.Button();
            this.t_ReportTitle = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.dt_DueDate = new System.Windows.Forms.DateTimePicker();
            this.label6 = new System.Windows.Forms.Label();
            this.b_EVars = new System.Windows.Forms.Button();
            this.b_PVars = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.l_Contact = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.l_EqHeading = new System.Windows.Forms.Label();
            this.dt_Exp = new System.Windows.Forms.DateTimePicker();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.cb_Status = new System.Windows.Forms.ComboBox();
            this.dt_End = new System.Windows.Forms.DateTimePicker();
            this.dt_Start = new System.Windows.Forms.DateTimePicker();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.cb_CostType = new System.Windows.Forms.ComboBox();
            this.lv_Billing = new System.Windows.Forms.ListView();
            this.ch_BillType = new System.Windows.Forms.ColumnHeader();
            this.ch_BillRate = new System.Windows.Forms.ColumnHeader();
            this.ch_Units = new System.Windows.Forms.ColumnHeader();
            this.ch_Total = new System.Windows.Forms.ColumnHeader();
            this.ch_Profit = new System.Windows.Forms.ColumnHeader();
            this.ch_Risk = new System.Windows.Forms.ColumnHeader();
            this.ch_BillComments = new System.Windows.Forms.ColumnHeader();
            this.g_OtherOptions = new System.Windows.Forms.GroupBox();
            this.c_Unified = new System.Windows.Forms.CheckBox();
            this.c_Prepay = new System.Windows.Forms.CheckBox();
            this.c_MonthlyBilling = new System.Windows.Forms.CheckBox();
            this.b_Variables = new System.Windows.Forms.Button();
            this.b_RemovePersonnel = new System.Windows.Forms.Button();
            this.b_EditPersonnel = new System.Windows.Forms.Button();
            this.b_AddPersonnel = new System.Windows.Forms.Button();
            this.b_RemoveEquipment = new System.Windows.Forms.Button();
            this.b_EditEquipment = new System.Windows.Forms.Button();
            this.b_AddEquipment = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.lv_Personnel = new System.Windows.Forms.ListView();
            this.ch_Type = new System.Windows.Forms.ColumnHeader();
            this.ch_Comments = new System.Windows.Forms.ColumnHeader();
            this.ch_WeeklyHours = new System.Windows.Forms.ColumnHeader();
            this.ch_Payrate = new System.Windows.Forms.ColumnHeader();
            this.ch_Parttime = new System.Windows.Forms.ColumnHeader();
            this.ch_Personnel = new System.Windows.Forms.ColumnHeader();
            this.label4 = new System.Windows.Forms.Label();
            this.lv_Equipment = new System.Windows.Forms.ListView();
            this.ch_EqType = new System.Windows.Forms.ColumnHeader();
            this.ch_EComments = new System.Windows.Forms.ColumnHeader();
            this.ch_Quantity = new System.Windows.Forms.ColumnHeader();
            this.ch_TotalQty = new System.Windows.Forms.ColumnHeader();
            this.ch_Cost = new System.Windows.Forms.ColumnHeader();
            this.ch_CostBasis = new System.Windows.Forms.ColumnHeader();
            this.t_Solicitation = new System.Windows.Forms.TextBox();
            this.t_Title = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_Recalc = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.b_PrintProposal = new System.Windows.Forms.ToolStripButton();
            this.b_PropSections = new System.Windows.Forms.ToolStripButton();
            this.b_Documents = new System.Windows.Forms.ToolStripButton();
            this.b_NotePad = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_SaveVariation = new System.Windows.Forms.ToolStripButton();
            this.b_Variations = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_SelectContact = new System.Windows.Forms.ToolStripButton();
            this.b_NewContact = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.b_CreateContract = new System.Windows.Forms.ToolStripButton();
            this.b_Dates = new System.Windows.Forms.ToolStripButton();
            this.b_Assign = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.g_OtherOptions.SuspendLayout();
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
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_EqTopLevel);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.t_ReportTitle);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label7);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.dt_DueDate);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label6);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_EVars);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_PVars);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.groupBox1);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label5);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.l_EqHeading);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.dt_Exp);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label12);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label11);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.cb_Status);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.dt_End);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.dt_Start);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label10);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label9);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label8);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.cb_CostType);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Billing);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.g_OtherOptions);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_RemovePersonnel);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_EditPersonnel);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_AddPersonnel);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_RemoveEquipment);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_EditEquipment);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_AddEquipment);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_Cancel);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_Save);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Personnel);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label4);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Equipment);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.t_Solicitation);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.t_Title);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label2);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.label1);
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
            // b_EqTopLevel
            // 
            resources.ApplyResources(this.b_EqTopLevel, "b_EqTopLevel");
            this.b_EqTopLevel.Name = "b_EqTopLevel";
            this.b_EqTopLevel.UseVisualStyleBackColor = true;
            this.b_EqTopLevel.Click += new System.EventHandler(this.b_EqTopLevel_Click);
            // 
            // t_ReportTitle
            // 
            resources.ApplyResources(this.t_ReportTitle, "t_ReportTitle");
            this.t_ReportTitle.Name = "t_ReportTitle";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // dt_DueDate
            // 
            resources.ApplyResources(this.dt_DueDate, "dt_DueDate");
            this.dt_DueDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_DueDate.Name = "dt_DueDate";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // b_EVars
            // 
            resources.ApplyResources(this.b_EVars, "b_EVars");
            this.b_EVars.Name = "b_EVars";
            this.b_EVars.UseVisualStyleBackColor = true;
            this.b_EVars.Click += new System.EventHandler(this.b_EVars_Click);
            // 
            // b_PVars
            // 
            resources.ApplyResources(this.b_PVars, "b_PVars");
            this.b_PVars.Name = "b_PVars";
            this.b_PVars.UseVisualStyleBackColor = true;
            this.b_PVars.Click += new System.EventHandler(this.b_PVars_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.l_Contact);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // l_Contact
            // 
            resources.ApplyResources(this.l_Contact, "l_Contact");
            this.l_Contact.Name = "l_Contact";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.Color.Maroon;
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Name = "label5";
            // 
            // l_EqHeading
            // 
            resources.ApplyResources(this.l_EqHeading, "l_EqHeading");
            this.l_EqHeading.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.l_EqHeading.ForeColor = System.Drawing.Color.White;
            this.l_EqHeading.Name = "l_EqHeading";
            this.l_EqHeading.UseMnemonic = false;
            // 
            // dt_Exp
            // 
            resources.ApplyResources(this.dt_Exp, "dt_Exp");
            this.dt_Exp.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_Exp.Name = "dt_Exp";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // cb_Status
            // 
            resources.ApplyResources(this.cb_Status, "cb_Status");
            this.cb_Status.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Status.FormattingEnabled = true;
            this.cb_Status.Items.AddRange(new object[] {
            resources.GetString("cb_Status.Items"),
            resources.GetString("cb_Status.Items1"),
            resources.GetString("cb_Status.Items2"),
            resources.GetString("cb_Status.Items3"),
            resources.GetString("cb_Status.Items4"),
            resources.GetString("cb_Status.Items5"),
            resources.GetString("cb_Status.Items6"),
            resources.GetString("cb_Status.Items7"),
            resources.GetString("cb_Status.Items8"),
            resources.GetString("cb_Status.Items9")});
            this.cb_Status.Name = "cb_Status";
            // 
            // dt_End
            // 
            resources.ApplyResources(this.dt_End, "dt_End");
            this.dt_End.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_End.Name = "dt_End";
            this.dt_End.ValueChanged += new System.EventHandler(this.dt_End_ValueChanged);
            // 
            // dt_Start
            // 
            resources.ApplyResources(this.dt_Start, "dt_Start");
            this.dt_Start.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_Start.Name = "dt_Start";
            this.dt_Start.ValueChanged += new System.EventHandler(this.dt_Start_ValueChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // cb_CostType
            // 
            resources.ApplyResources(this.cb_CostType, "cb_CostType");
            this.cb_CostType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_CostType.FormattingEnabled = true;
            this.cb_CostType.Items.AddRange(new object[] {
            resources.GetString("cb_CostType.Items"),
            resources.GetString("cb_CostType.Items1"),
            resources.GetString("cb_CostType.Items2")});
            this.cb_CostType.Name = "cb_CostType";
            // 
            // lv_Billing
            // 
            resources.ApplyResources(this.lv_Billing, "lv_Billing");
            this.lv_Billing.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_BillType,
            this.ch_BillRate,
            this.ch_Units,
            this.ch_Total,
            this.ch_Profit,
            this.ch_Risk,
            this.ch_BillComments});
            this.lv_Billing.FullRowSelect = true;
            this.lv_Billing.Name = "lv_Billing";
            this.lv_Billing.UseCompatibleStateImageBehavior = false;
            this.lv_Billing.View = System.Windows.Forms.View.Details;
            this.lv_Billing.DoubleClick += new System.EventHandler(this.lv_Billing_DoubleClick);
            // 
            // ch_BillType
            // 
            resources.ApplyResources(this.ch_BillType, "ch_BillType");
            // 
            // ch_BillRate
            // 
            resources.ApplyResources(this.ch_BillRate, "ch_BillRate");
            // 
            // ch_Units
            // 
            resources.ApplyResources(this.ch_Units, "ch_Units");
            // 
            // ch_Total
            // 
            resources.ApplyResources(this.ch_Total, "ch_Total");
            // 
            // ch_Profit
            // 
            resources.ApplyResources(this.ch_Profit, "ch_Profit");
            // 
            // ch_Risk
            // 
            resources.ApplyResources(this.ch_Risk, "ch_Risk");
            // 
            // ch_BillComments
            // 
            resources.ApplyResources(this.ch_BillComments, "ch_BillComments");
            // 
            // g_OtherOptions
            // 
            resources.ApplyResources(this.g_OtherOptions, "g_OtherOptions");
            this.g_OtherOptions.Controls.Add(this.c_Unified);
            this.g_OtherOptions.Controls.Add(this.c_Prepay);
            this.g_OtherOptions.Controls.Add(this.c_MonthlyBilling);
            this.g_OtherOptions.Controls.Add(this.b_Variables);
            this.g_OtherOptions.Name = "g_OtherOptions";
            this.g_OtherOptions.TabStop = false;
            // 
            // c_Unified
            // 
            resources.ApplyResources(this.c_Unified, "c_Unified");
            this.c_Unified.Name = "c_Unified";
            this.c_Unified.UseVisualStyleBackColor = true;
            // 
            // c_Prepay
            // 
            resources.ApplyResources(this.c_Prepay, "c_Prepay");
            this.c_Prepay.Name = "c_Prepay";
            this.c_Prepay.UseVisualStyleBackColor = true;
            // 
            // c_MonthlyBilling
            // 
            resources.ApplyResources(this.c_MonthlyBilling, "c_MonthlyBilling");
            this.c_MonthlyBilling.Name = "c_MonthlyBilling";
            this.c_MonthlyBilling.UseVisualStyleBackColor = true;
            // 
            // b_Variables
            // 
            resources.ApplyResources(this.b_Variables, "b_Variables");
            this.b_Variables.Name = "b_Variables";
            this.b_Variables.UseVisualStyleBackColor = true;
            this.b_Variables.Click += new System.EventHandler(this.b_Variables_Click);
            // 
            // b_RemovePersonnel
            // 
            resources.ApplyResources(this.b_RemovePersonnel, "b_RemovePersonnel");
            this.b_RemovePersonnel.Name = "b_RemovePersonnel";
            this.b_RemovePersonnel.UseVisualStyleBackColor = true;
            this.b_RemovePersonnel.Click += new System.EventHandler(this.b_RemovePersonnel_Click);
            // 
            // b_EditPersonnel
            // 
            resources.ApplyResources(this.b_EditPersonnel, "b_EditPersonnel");
            this.b_EditPersonnel.Name = "b_EditPersonnel";
            this.b_EditPersonnel.UseVisualStyleBackColor = true;
            this.b_EditPersonnel.Click += new System.EventHandler(this.b_EditPersonnel_Click);
            // 
            // b_AddPersonnel
            // 
            resources.ApplyResources(this.b_AddPersonnel, "b_AddPersonnel");
            this.b_AddPersonnel.Name = "b_AddPersonnel";
            this.b_AddPersonnel.UseVisualStyleBackColor = true;
            this.b_AddPersonnel.Click += new System.EventHandler(this.b_AddPersonnel_Click);
            // 
            // b_RemoveEquipment
            // 
            resources.ApplyResources(this.b_RemoveEquipment, "b_RemoveEquipment");
            this.b_RemoveEquipment.Name = "b_RemoveEquipment";
            this.b_RemoveEquipment.UseVisualStyleBackColor = true;
            this.b_RemoveEquipment.Click += new System.EventHandler(this.b_RemoveEquipment_Click);
            // 
            // b_EditEquipment
            // 
            resources.ApplyResources(this.b_EditEquipment, "b_EditEquipment");
            this.b_EditEquipment.Name = "b_EditEquipment";
            this.b_EditEquipment.UseVisualStyleBackColor = true;
            this.b_EditEquipment.Click += new System.EventHandler(this.b_EditEquipment_Click);
            // 
            // b_AddEquipment
            // 
            resources.ApplyResources(this.b_AddEquipment, "b_AddEquipment");
            this.b_AddEquipment.Name = "b_AddEquipment";
            this.b_AddEquipment.UseVisualStyleBackColor = true;
            this.b_AddEquipment.Click += new System.EventHandler(this.b_AddEquipment_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // lv_Personnel
            // 
            resources.ApplyResources(this.lv_Personnel, "lv_Personnel");
            this.lv_Personnel.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Type,
            this.ch_Comments,
            this.ch_WeeklyHours,
            this.ch_Payrate,
            this.ch_Parttime,
            this.ch_Personnel});
            this.lv_Personnel.FullRowSelect = true;
            this.lv_Personnel.Name = "lv_Personnel";
            this.lv_Personnel.UseCompatibleStateImageBehavior = false;
            this.lv_Personnel.View = System.Windows.Forms.View.Details;
            this.lv_Personnel.SelectedIndexChanged += new System.EventHandler(this.lv_Personnel_SelectedIndexChanged);
            this.lv_Personnel.DoubleClick += new System.EventHandler(this.lv_Personnel_DoubleClick);
            // 
            // ch_Type
            // 
            resources.ApplyResources(this.ch_Type, "ch_Type");
            // 
            // ch_Comments
            // 
            resources.ApplyResources(this.ch_Comments, "ch_Comments");
            // 
            // ch_WeeklyHours
            // 
            resources.ApplyResources(this.ch_WeeklyHours, "ch_WeeklyHours");
            // 
            // ch_Payrate
            // 
            resources.ApplyResources(this.ch_Payrate, "ch_Payrate");
            // 
            // ch_Parttime
            // 
            resources.ApplyResources(this.ch_Parttime, "ch_Parttime");
            // 
            // ch_Personnel
            // 
            resources.ApplyResources(this.ch_Personnel, "ch_Personnel");
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Blue;
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Name = "label4";
            this.label4.UseMnemonic = false;
            // 
            // lv_Equipment
            // 
            resources.ApplyResources(this.lv_Equipment, "lv_Equipment");
            this.lv_Equipment.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_EqType,
            this.ch_EComments,
            this.ch_Quantity,
            this.ch_TotalQty,
            this.ch_Cost,
            this.ch_CostBasis});
            this.lv_Equipment.FullRowSelect = true;
            this.lv_Equipment.Name = "lv_Equipment";
            this.lv_Equipment.UseCompatibleStateImageBehavior = false;
            this.lv_Equipment.View = System.Windows.Forms.View.Details;
            this.lv_Equipment.DoubleClick += new System.EventHandler(this.lv_Equipment_DoubleClick);
            // 
            // ch_EqType
            // 
            resources.ApplyResources(this.ch_EqType, "ch_EqType");
            // 
            // ch_EComments
            // 
            resources.ApplyResources(this.ch_EComments, "ch_EComments");
            // 
            // ch_Quantity
            // 
            resources.ApplyResources(this.ch_Quantity, "ch_Quantity");
            // 
            // ch_TotalQty
            // 
            resources.ApplyResources(this.ch_TotalQty, "ch_TotalQty");
            // 
            // ch_Cost
            // 
            resources.ApplyResources(this.ch_Cost, "ch_Cost");
            // 
            // ch_CostBasis
            // 
            resources.ApplyResources(this.ch_CostBasis, "ch_CostBasis");
            // 
            // t_Solicitation
            // 
            resources.ApplyResources(this.t_Solicitation, "t_Solicitation");
            this.t_Solicitation.Name = "t_Solicitation";
            // 
            // t_Title
            // 
            resources.ApplyResources(this.t_Title, "t_Title");
            this.t_Title.Name = "t_Title";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Recalc,
            this.toolStripSeparator3,
            this.b_PrintProposal,
            this.b_PropSections,
            this.b_Documents,
            this.b_NotePad,
            this.toolStripSeparator1,
            this.b_SaveVariation,
            this.b_Variations,
            this.toolStripSeparator2,
            this.b_SelectContact,
            this.b_NewContact,
            this.toolStripSeparator4,
            this.b_CreateContract,
            this.b_Dates,
            this.b_Assign});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_Recalc
            // 
            resources.ApplyResources(this.b_Recalc, "b_Recalc");
            this.b_Recalc.Name = "b_Recalc";
            this.b_Recalc.Click += new System.EventHandler(this.b_Recalc_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // b_PrintProposal
            // 
            resources.ApplyResources(this.b_PrintProposal, "b_PrintProposal");
            this.b_PrintProposal.Name = "b_PrintProposal";
            this.b_PrintProposal.Click += new System.EventHandler(this.b_PrintProposal_Click);
            // 
            // b_PropSections
            // 
            resources.ApplyResources(this.b_PropSections, "b_PropSections");
            this.b_PropSections.Name = "b_PropSections";
            this.b_PropSections.Click += new System.EventHandler(this.b_PropSections_Click);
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
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // b_SaveVariation
            // 
            resources.ApplyResources(this.b_SaveVariation, "b_SaveVariation");
            this.b_SaveVariation.Name = "b_SaveVariation";
            this.b_SaveVariation.Click += new System.EventHandler(this.b_SaveVariation_Click);
            // 
            // b_Variations
            // 
            resources.ApplyResources(this.b_Variations, "b_Variations");
            this.b_Variations.Name = "b_Variations";
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // b_SelectContact
            // 
            resources.ApplyResources(this.b_SelectContact, "b_SelectContact");
            this.b_SelectContact.Name = "b_SelectContact";
            this.b_SelectContact.Click += new System.EventHandler(this.b_SelectContact_Click);
            // 
            // b_NewContact
            // 
            resources.ApplyResources(this.b_NewContact, "b_NewContact");
            this.b_NewContact.Name = "b_NewContact";
            // 
            // toolStripSeparator4
            // 
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // b_CreateContract
            // 
            resources.ApplyResources(this.b_CreateContract, "b_CreateContract");
            this.b_CreateContract.Name = "b_CreateContract";
            this.b_CreateContract.Click += new System.EventHandler(this.b_CreateContract_Click);
            // 
            // b_Dates
            // 
            resources.ApplyResources(this.b_Dates, "b_Dates");
            this.b_Dates.Name = "b_Dates";
            this.b_Dates.Click += new System.EventHandler(this.b_Dates_Click);
            // 
            // b_Assign
            // 
            resources.ApplyResources(this.b_Assign, "b_Assign");
            this.b_Assign.Name = "b_Assign";
            this.b_Assign.Click += new System.EventHandler(this.b_Assign_Click);
            // 
            // EditProposal
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.b_Cancel;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "EditProposal";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditProposal_FormClosed);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.PerformLayout();
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.g_OtherOptions.ResumeLayout(false);
            this.g_OtherOptions.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
