using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace HQ
{
    public class Proposal
    {
        /// <summary>Defines the status of a proposal.</summary>
        public enum EStatus
        {
            /// <summary>
            /// Values are spaced so a status can be inserted between existing ones without
            /// renumbering stored data.
            /// </summary>
            eOpen = 0,
            eReady = 10,
            ePrinted = 15,
            eSubmitted = 20,
            eAccepted = 30,
            /// <summary>
            /// eInProgress has no case in Status, so it shows as "Unknown".
            /// </summary>
            eInProgress = 39,
            eDeclined = 40,
            eExpired = 50,
            eContract = 60,
            eCancelled = 90,
            eComplete = 100,
        }

        /// <summary>Defines the use of equipment in a proposal.</summary>
        public class CEquipment
        {
            /// <summary>Defines the basic usage of an equipment item.</summary>
            public enum UsageStyle
            {
                /// <summary>Equipment is provided on a per personnel basis.</summary>
                ePerGuard = 0,

                /// <summary>Equipment is provided as a shared resource among a number of personnel.</summary>
                eShared
            }

            /// <summary>Defines the basic time for billing of an equipment item.</summary>
            public enum ECostBasis
            {
                /// <summary>One time bill</summary>
                eOneTime = 0,

                /// <summary>Bill hourly</summary>
                eHourly,

                /// <summary>Weekly rate basis</summary>
                eWeekly,

                /// <summary>BiWeekly rate basis</summary>
                eBiweekly,

                /// <summary>Monthly rate basis</summary>
                eMonthly,

                /// <summary>Annual rate basis</summary>
                eYearly
            }

            /// <summary>Represents a local variable used during compuatations related to personnel.</summary>
            public System.Collections.Generic.List<Proposal.CVariable> mVariables;

#pragma warning disable 1591
            public static string AsString(UsageStyle inType)
            {
                // Any value not listed falls through to the untranslated "Unknown".
                switch (inType)
                {
                case UsageStyle.ePerGuard:  return CTranslator.TranslateInternal(UsageStyle.ePerGuard, "per Guard", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case UsageStyle.eShared:    return CTranslator.TranslateInternal(UsageStyle.eShared, "Shared", HQ.Proposals.ProposalsLocalization.ResourceManager);
                default:                    break;
                }
                return "Unknown";
            }

            public static string AsString(ECostBasis inType)
            {
                switch (inType)
                {
                case ECostBasis.eOneTime:   return CTranslator.TranslateInternal(ECostBasis.eOneTime, "One time", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case ECostBasis.eHourly:    return CTranslator.TranslateInternal(ECostBasis.eHourly, "Hourly", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case ECostBasis.eWeekly:    return CTranslator.TranslateInternal(ECostBasis.eWeekly, "Weekly", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case ECostBasis.eBiweekly:  return CTranslator.TranslateInternal(ECostBasis.eBiweekly, "BiWeekly", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case ECostBasis.eMonthly:   return CTranslator.TranslateInternal(ECostBasis.eMonthly, "Monthly", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case ECostBasis.eYearly:    return CTranslator.TranslateInternal(ECostBasis.eYearly, "Yearly", HQ.Proposals.ProposalsLocalization.ResourceManager);
                default:                    break;
                }
                return "Unknown";
            }
#pragma warning restore 1591

            /// <summary>Status of equipment items in the collection.</summary>
            private ELVIStatus SetLVIStatus { get; set; }

            /// <summary>Specifies the status of this item.</summary>
            /// <remarks>Can be used to create a status bar or to set an icon in listview control.</remarks>
            public ELVIStatus LVIStatus
            {
                get
                {
                    // A missing Key means the item has never been saved, so it reports eNew
                    // whatever status was set, unless it is marked deleted, which must win so an
                    // unsaved item can still be dropped.
                    if ((Key == null) && (SetLVIStatus != ELVIStatus.eDeleted))
                        return ELVIStatus.eNew;

                    return SetLVIStatus;
                }
                set
                {
                    SetLVIStatus = value;
                    // Setting eNew clears Key so the next save inserts a fresh row rather than
                    // updating the old one; the constructors rely on this when copying.
                    if (value == ELVIStatus.eNew)
                        Key = null;
                }
            }

            /// <summary>This personnel object's database key.</summary>
            /// <remarks>When null, the object does not exist in the database yet.</remarks>
            public HQ.PrimaryKey Key { get; set; }

            /// <summary>This proposal's default set database key.</summary>
            /// <remarks>When null, the object does not exist in the database yet.</remarks>
            public HQ.PrimaryKey DefSetKey { get; set; }

            /// <summary>The equipment's equipment type database key.</summary>
            public HQ.PrimaryKey TypeKey { get; set; }

            /// <summary>Description of the type of equipment.</summary>
            public string Type { get; set; }

            /// <summary>Comments about this equipment item.</summary>
            public string Comments { get; set; }

            /// <summary>With minimum wage, this is the per hour rate.</summary>
            public decimal Quantity { get; set; }

            /// <summary>The minimum billing rate for this item.</summary>
            /// <remarks>Used in wage schedules.</remarks>
            public decimal MinBillRate { get; set; }

            /// <summary>The billing rate for this equipment.</summary>
            /// <remarks>Total for item (when calculating equipment costs).</remarks>
            public decimal BillRate { get; set; }

            /// <summary>Cost of the item per quantity for CostBasis days.</summary>
            /// <remarks>Used in equipment cost schedules.</remarks>
            public decimal Cost { get; set; }

            /// <summary>Incorporate documented wage differential in equipment cost computations.”</summary>
            public bool CostAddWages { get; set; }

            /// <summary>Hours this requirement consumes for wage differential purposes (employee hours).</summary>
            public decimal WageHours { get; set; }

            /// <summary>True to adjust hours to 35 when computing wagers.</summary>
            public bool UsePartTime { get; set; }

            /// <summary>Expected hours any personnel whill use this equipment in a year.</summary>
            public decimal Hours { get; set; }

            /// <summary>Defines the basic usage of an equipment item.</summary>
            public UsageStyle Usage { get; set; }

            /// <summary>Defines the basic time for billing of an equipment item.</summary>
            public ECostBasis CostBasis { get; set; }

            /// <summary>Create a new object of this calss with default values.</summary>
            public CEquipment()
            {
                // New equipment defaults to one shared item, 40 hours, billed monthly.
                LVIStatus = ELVIStatus.eNew;
                Quantity  = 1;
                Hours     = 40;
                Usage     = UsageStyle.eShared;

                CostBasis = ECostBasis.eMonthly;
            }


            /// <summary>Initialize from s <see cref="System.Data.DataRow"><c>DataRow</c></see>.</summary>
            /// <param name="inRow">The <see cref="System.Data.DataRow"><c>DataRow</c></see> to initialize with.</param>
            public CEquipment([NotNull] DataRow inRow)
            {
                LVIStatus = ELVIStatus.eNormal;
                if (!inRow.IsNull("PK_Index"))
                    Key     = new PrimaryKey(inRow, "PK_Index");

                if (!inRow.IsNull("TypeKey"))
                    TypeKey     = new PrimaryKey(inRow, "TypeKey");

                Type      = inRow["Type"] as string;
                Comments  = inRow["Comments"] as string;
                // Numeric columns are read as single-precision floats and widened to decimal, so a
                // null in any of them throws on the cast; only the key and MinBillRate columns are
                // checked for null.
                Quantity  = (decimal)((float)inRow["Quantity"]);
                Cost      = (decimal)((float)inRow["Cost"]);

                Hours     = (decimal)((float)inRow["Hours"]);

                UsePartTime = Query.ExtractBool(inRow, "Parttime", false);
                // Byte columns are cast straight to the enum with no range check, so an
                // out-of-range stored value becomes an unnamed enum value and AsString returns
                // "Unknown".
                Usage       = (UsageStyle)((byte)inRow["Usage"]);

                CostBasis   = (ECostBasis)((byte)inRow["CostBasis"]);

                BillRate    = (decimal)((float)inRow["BillRate"]);

                CostAddWages = Query.ExtractBool(inRow, "CostAddWages", false);
                WageHours    = (decimal)((float)inRow["WageHours"]);

                // MinBillRate stays zero when the column is null.
                if (!inRow.IsNull("MinBillRate"))
                    MinBillRate = (decimal)((float)inRow["MinBillRate"]);
            }


            /// <summary>Add a local variable to this personnel object.</summary>
            /// <param name="inVariable">The <see cref="Proposal.CVariable"><c>CVariable</c></see> to add.</param>
            public void Add([NotNull] CVariable inVariable)
            {
                // The list is created on first add, so mVariables stays null for an item with no
                // variables; readers must allow for that.
                if (mVariables == null)
                    mVariables = new System.Collections.Generic.List<CVariable>();
                mVariables.Add(inVariable);
            }
        }


        /// <summary>Represents rates to use for proposals (can be either globals or local to specific proposal).</summary>
        public class CVariable
        {
#pragma warning disable 1591

            /// <summary>Defines which cost basis variable applies to.</summary>
            /// <remarks>Values are set so that they can be used as row numbers.</remarks>
            public enum EApplication
            {
                /// <summary>
                /// Values double as row numbers and follow the order of the calculation from wage
                /// rate through to billing, so new entries should keep that ordering.
                /// </summary>
                eToWageRate = 10,
                eToHalfWageRate = 11,
                eToBaseWage = 20,
                eToExtWage = 30,
                eToFinalWage = 40,
                eToService = 90,
                eToEquipment = 100,
                eToBillingRate = 200
            }

            public static string AsString(EApplication inValue)
            {
                switch (inValue)
                {
                case EApplication.eToWageRate:
                    return CTranslator.TranslateInternal(EApplication.eToWageRate, "to Wage Rate", HQ.Proposals.ProposalsLocalization.ResourceManager);

                case EApplication.eToHalfWageRate:
                    return CTranslator.TranslateInternal(EApplication.eToHalfWageRate, "to OT Portion", HQ.Proposals.ProposalsLocalization.ResourceManager);

                case EApplication.eToBaseWage:
                    return CTranslator.TranslateInternal(EApplication.eToBaseWage, "to Base Wage", HQ.Proposals.ProposalsLocalization.ResourceManager);

                case EApplication.eToExtWage:
                    return CTranslator.TranslateInternal(EApplication.eToExtWage, "to Extended Wage", HQ.Proposals.ProposalsLocalization.ResourceManager);

                case EApplication.eToFinalWage:
                    return CTranslator.TranslateInternal(EApplication.eToFinalWage, "to Final Wage", HQ.Proposals.ProposalsLocalization.ResourceManager);

                case EApplication.eToService:
                    return CTranslator.TranslateInternal(EApplication.eToService, "to Services", HQ.Proposals.ProposalsLocalization.ResourceManager);

                case EApplication.eToEquipment:
                    return CTranslator.TranslateInternal(EApplication.eToEquipment, "to Equipment", HQ.Proposals.ProposalsLocalization.ResourceManager);

                case EApplication.eToBillingRate:
                    return CTranslator.TranslateInternal(EApplication.eToBillingRate, "to Final Rate", HQ.Proposals.ProposalsLocalization.ResourceManager);

                default:
                    break;
                }
                return "Unknown";
            }


            /// <summary>Determines how the amount should be applied.</summary>
            public enum EComp
            {
                /// <summary>Variable amount will be multiplied with the Application cost.</summary>
                eMultiplication = 0,

                /// <summary>Variable amount will be addeded to the Application cost.</summary>
                eAddition
            }

            public static string AsString(EComp inValue)
            {
                switch (inValue)
                {
                case EComp.eMultiplication: return CTranslator.TranslateInternal(EComp.eMultiplication, "Multiplication", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case EComp.eAddition:       return CTranslator.TranslateInternal(EComp.eAddition, "Addition", HQ.Proposals.ProposalsLocalization.ResourceManager);
                default:                    break;
                }
                return "Unknown";
            }


            /// <summary>Defines the classification of this variable.</summary>
            /// <remarks>
            ///     Accounts for how we account for the variable's amount as overhead, profit, etc so that
            ///     (in part) various restrictions (if any) can be enforced.
            /// </remarks>
            public enum EType
            {
                eUnknown = 0,
                eTax,
                eInsurance,
                eOverhead,
                eProfit,
                eIndirectCost
            }

            public static string AsString(EType inValue)
            {
                switch (inValue)
                {
                case EType.eUnknown:        return CTranslator.TranslateInternal(EType.eUnknown, "Unknown", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case EType.eTax:            return CTranslator.TranslateInternal(EType.eTax, "Tax", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case EType.eInsurance:      return CTranslator.TranslateInternal(EType.eInsurance, "Insurance", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case EType.eOverhead:       return CTranslator.TranslateInternal(EType.eOverhead, "Overhead", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case EType.eProfit:         return CTranslator.TranslateInternal(EType.eProfit, "Profit", HQ.Proposals.ProposalsLocalization.ResourceManager);
                case EType.eIndirectCost:   return CTranslator.TranslateInternal(EType.eIndirectCost, "Indirect Cost", HQ.Proposals.ProposalsLocalization.ResourceManager);
                default:                    break;
                }
                return "Unknown";
            }

#pragma warning restore 1591


            public CVariable()
            {
                LVIStatus   = ELVIStatus.eNew;
                Application = EApplication.eToBaseWage;
                VarType     = EType.eUnknown;
                VarComp     = EComp.eMultiplication;
            }


            public CVariable(CVariable inVar)
            {
                // Copies the definition fields but not Key or DefSetKey, so the copy is unsaved
                // and not yet in any set.
                LVIStatus   = ELVIStatus.eNew;
                Name        = inVar.Name;
                Comments    = inVar.Comments;
                Application = inVar.Application;
                VarType     = inVar.VarType;
                VarComp     = inVar.VarComp;
                Value       = inVar.Value;
                CompRate    = inVar.CompRate;
                GlobalVarKey= inVar.GlobalVarKey;
                DivKey      = inVar.DivKey;
                DivName     = inVar.DivName;
            }


            /// <summary>Initialize from a <see cref="System.Data.DataRow"><c>row</c></see>.</summary>
            /// <param name="inRow">The <see cref="System.Data.DataRow"><c>row</c></see> to use for initialization.</param>
            public CVariable([NotNull] DataRow inRow)
            {
                LVIStatus = ELVIStatus.eNormal;

                if (!inRow.IsNull("PK_Index"))
                    Key         = new HQ.PrimaryKey(inRow, "PK_Index");

                Name        = inRow["Name"] as string;
                Comments    = inRow["Comments"] as string;
                Value       = (decimal)((float)inRow["Value"]);
                Application = (EApplication)((byte)inRow["Application"]);
                VarType     = (EType)((byte)inRow["VarType"]);
                VarComp     = (EComp)((byte)inRow["VarComp"]);
                if (!inRow.IsNull("GlobalVar"))
                    GlobalVarKey= new HQ.PrimaryKey(inRow, "GlobalVar");
                CompRate    = (decimal)((float)inRow["CompRate"]);
            }


            /// <summary>Status of item.</summary>
            private ELVIStatus SetLVIStatus { get; set; }

            /// <summary>The personnel's list-view-ineterface status.</summary>
            public ELVIStatus LVIStatus
            {
                get
                {
                    // Same rule as the other items: no Key reads as eNew unless the item is marked
                    // deleted.
                    if ((Key == null) && (SetLVIStatus != ELVIStatus.eDeleted))
                        return ELVIStatus.eNew;

                    return SetLVIStatus;
                }
                set
                {
                    SetLVIStatus = value;
                    // Clearing Key here makes a copied variable save as a new row instead of
                    // overwriting its source.
                    if (value == ELVIStatus.eNew)
                        Key = null;
                }
            }

            /// <summary>The database adds this expression when this varable was initialized from the global variable table.</summary>
            public PrimaryKey GlobalVarKey { get; set; }

            /// <summary>Database key for this object.</summary>
            public PrimaryKey Key { get; set; }

            /// <summary>Defines the set this personnel object is part of, the set is a collection of a proposal's personnel base rates.</summary>
            public PrimaryKey DefSetKey { get; set; }

            /// <summary>The name of this variable.</summary>
            public virtual string Name { get; set; }

            /// <summary>Comments about this variable.</summary>
            public virtual string Comments { get; set; }

            /// <summary>Defines which cost basis variable applies to.</summary>
            public virtual EApplication Application { get; set; }

            /// <summary>Defines the classification of this variable.</summary>
            /// <remarks>
            ///     Accounts for how we account for the variable's amount as overhead, profit, etc so that
            ///     (in part) various restrictions (if any) can be enforced.
            /// </remarks>
            public virtual EType VarType { get; set; }

            /// <summary>Determines how the amount should be applied.</summary>
            public virtual EComp VarComp { get; set; }

            /// <summary>The actual amount to use for this variable.</summary>
            /// <remarks>Interpretation depends upon <see cref="VarComp"><c>VarComp</c></see>.</remarks>
            public virtual decimal Value { get; set; }

            /// <summary>Resulting dollar amount for this variable.</summary>
            /// <remarks>Used in reports.</remarks>
            public decimal CompRate { get; set; }

            /// <summary>The division's database key.</summary>
            public PrimaryKey DivKey { get; set; }

            /// <summary>The division's name.</summary>
            public virtual string DivName { get; set; }

            /// <summary>Loads and returns a collection of global variables.</summary>
            /// <param name="inConnMgr">The <see cref="HQ.ConnMgr"><c>Connection manager</c></see> to use.</param>
            /// <returns>The list of variables.</returns>
            [return: NotNull]
            public static System.Collections.Generic.List<CVariable> LoadGlobals([NotNull] ConnMgr inConnMgr)
            {
                // GlobalVar is forced to NULL so loaded globals get no GlobalVarKey; rows come
                // back ordered by Application so the wage steps come before services, equipment
                // and billing.
                string Selecxpr = "SELECT prop_vars.*, NULL AS GlobalVar,divisions.PK_Index AS DivKey, divisions.Name AS DivName FROM prop_varsglobal INNER JOIN prop_vars ON prop_varsglobal.FK_PropVars=prop_vars.PK_Index LEFT JOIN divisions ON prop_varsglobal.FK_Divisions=divisions.PK_Index ORDER BY Application";
                Query Qy = new Query(inConnMgr, Selecxpr, "prop_varsglobal");
                System.Data.DataTable Dt = Qy.Run();
                // The query is closed before the rows are used; the returned DataTable is read
                // after that.
                Qy.Close();

                List<CVariable> Vars = new List<CVariable>(Dt.Rows.Count);
                foreach (DataRow DR in Dt.Rows)
                {
                    CVariable Var= new CVariable(DR);
                    // A global with no division keeps null DivKey and DivName.
                    if (!DR.IsNull("DivKey"))
                    {
                        Var.DivKey = new HQ.PrimaryKey(DR, "DivKey");
                        Var.DivName= DR["DivName"] as string;
                    }
                    Vars.Add(Var);
                }
                return Vars;
            }
        }

        /// <summary>Represents and controls a local or global personnel (hourly) bill rate.</summary>
        public class CProxyVariable : CVariable
        {
            /// <summary>The master's keying data.</summary>
            protected PrimaryKey mMasterKey;

            /// <summary>Connection to the master variable.</summary>
            protected CVariable mMasterVar;

            /// <summary>True to use the master record's values.</summary>
            protected bool mUseMaster;

            /// <summary>When not using the master, cache the value here.</summary>
            protected decimal mNewValue;


            /// <summary>Create a new object from a master personnel object.</summary>
            /// <param name="inMasterVar">The <see cref="Proposal.CVariable"><c>personnel</c></see> to use for initialization.</param>
            public CProxyVariable(CVariable inMasterVar)
            {
                mMasterVar = inMasterVar;
                mUseMaster = true;
            }


            /// <summary>Create a new object from a master personnel object.</summary>
            /// <param name="inMasterVar">The <see cref="Proposal.CVariable"><c>personnel</c></see> to use for initialization.</param>
            /// <param name="inUseMaster">True to have text fields use the master's values.</param>
            public CProxyVariable(CVariable inMasterVar, bool inUseMaster)
            {
                mMasterVar = inMasterVar;
                mUseMaster = inUseMaster;
            }


            /// <summary>Initialize from a row</summary>
            /// <param name="inRow">The <see cref="System.Data.DataRow"><c>row</c></see> to initialize the object with.</param>
            public CProxyVariable([NotNull] DataRow inRow) : base(inRow)
            {
                // Uses the property so the flag goes through the same path as later changes.
                UseMaster   = Query.ExtractBool(inRow, "UseMaster", false);
                // Master is read without a null check, so this constructor expects a row with that
                // column; mMasterVar is left null until Master is set.
                mMasterKey  = new PrimaryKey(inRow, "Master");
            }


            /// <summary>Access this object's master keying data.</summary>
            public PrimaryKey MasterKey
            {
                get
                {
                    return mMasterKey;
                }
            }


            /// <summary>Access the master database object.</summary>
            public CVariable Master
            {
                get
                {
                    return mMasterVar;
                }
                set
                {
                    mMasterVar = value;
                }
            }


            /// <summary>True to use the master object for values, false to override.</summary>
            public bool UseMaster
            {
                get
                {
                    return mUseMaster;
                }
                set
                {
                    mUseMaster = value;
                }
            }


            /// <summary>Wrap. The name of this variable.</summary>
            public override string Name
            {
                get
                {
                    // Name, Application, VarType and VarComp always come from the master and have
                    // no setter here, so base-class assignments to them are ignored and reads
                    // throw while Master is null.
                    return mMasterVar.Name;
                }
            }

            /// <summary>Wrap. Defines which cost basis variable applies to.</summary>
            public override EApplication Application
            {
                get
                {
                    return mMasterVar.Application;
                }
            }

            /// <summary>Wrap. Defines the classification of this variable.</summary>
            /// <remarks>
            ///     Accounts for how we account for the variable's amount as overhead, profit, etc so that
            ///     (in part) various restrictions (if any) can be enforced.
            /// </remarks>
            public override EType VarType
            {
                get
                {
                    return mMasterVar.VarType;
                }
            }

            /// <summary>Wrap. Determines how the amount should be applied.</summary>
            public override EComp VarComp
            {
                get
                {
                    return mMasterVar.VarComp;
                }
            }

            /// <summary>The master's value.</summary>
            public decimal MasterValue
            {
                get
                {
                    return mMasterVar.Value;
                }
            }

            /// <summary>Wrap. The value of this variable.</summary>
            public override decimal Value
            {
                get
                {
                    // The proxy returns the master's value while UseMaster is true, otherwise its
                    // own cached override.
                    if (mUseMaster)
                    {
                        return mMasterVar.Value;
                    }
                    return mNewValue;
                }
                set
                {
                    mNewValue = value;
                    // Assigning a value equal to the master's switches back to following the
                    // master, so the override sticks only while it differs; with no master the
                    // flag is left as it was.
                    if (mMasterVar != null)
                        mUseMaster = (mNewValue == mMasterVar.Value);
                }
            }
        }


        /// <summary>Represents and controls a local or global personnel (hourly) bill rate.</summary>
        public class CPersonnel
        {
            /// <summary>Private list for equipment accosiated with this personnel item.</summary>
            public System.Collections.Generic.List<Proposal.CEquipment> mEquipment;

            /// <summary>Represents a local variable used during compuatations related to personnel.</summary>
            public System.Collections.Generic.List<Proposal.CVariable> mVariables;

            /// <summary>Status of personnel collection item.</summary>
            private ELVIStatus SetLVIStatus { get; set; }

            /// <summary>Specifies the status of this item.</summary>
            /// <remarks>Can be used to create a status bar or to set an icon in listview control.</remarks>
            public ELVIStatus LVIStatus
            {
                get
                {
                    // No Key reads as eNew unless deleted; setting eNew drops the Key so the item
                    // will be inserted.
                    if ((Key == null) && (SetLVIStatus != ELVIStatus.eDeleted))
                        return ELVIStatus.eNew;

                    return SetLVIStatus;
                }
                set
                {
                    SetLVIStatus = value;
                    if (value == ELVIStatus.eNew)
                        Key = null;
                }
            }

            /// <summary>This personnel object's database key.</summary>
            /// <remarks>When null, the object does not exist in the database yet.</remarks>
            public PrimaryKey Key { get; set; }

            /// <summary>The personnel's personnel type database key.</summary>
            public PrimaryKey TypeKey { get; set; }

            /// <summary>Defines the set this personnel object is part of, the set is a collection of a proposal's personnel base rates.</summary>
            public PrimaryKey DefSetKey { get; set; }

            /// <summary>Description of the type of personnel.</summary>
            public string Type { get; set; }

            /// <summary>Comments about this personnel item.</summary>
            public string Comments { get; set; }

            /// <summary>Thea hours personnel works over a year.</summary>
            public decimal Hours { get; set; }

            /// <summary>TThe base rate for this type of personnel.</summary>
            public decimal PayRate { get; set; }

            /// <summary>Percentage of hours part time (0-100).</summary>
            public decimal PartTime { get; set; }

            /// <summary>True to include this item as a service cost (WAGEROLLUP).</summary>
            public bool IsService { get; set; }

            /// <summary>The minimum billing rate for this item (calculated from the overall proposal).</summary>
            /// <remarks>Used in wage schedules.</remarks>
            public decimal MinBillRate { get; set; }

            /// <summary>The total amount calculated for this billing rate.</summary>
            /// <remarks>Total for item (when calculating equipment costs).</remarks>
            public decimal BillRate { get; set; }

            /// <summary>Number of personnel computed for this rate.</summary>
            public decimal Personnel { get; private set; }  


            /// <summary>Create a new object with default values.</summary>
            public CPersonnel()
            {
                // Defaults to round-the-clock coverage, 24 hours for 7 days, which is 168 hours.
                LVIStatus   = ELVIStatus.eNew;
                Hours       = 24 * 7;
                PayRate     = 7.55M;
            }


            /// <summary>Initialize from s <see cref="System.Data.DataRow"><c>DataRow</c></see>.</summary>
            /// <param name="inRow">The <see cref="System.Data.DataRow"><c>DataRow</c></see> to initialize with.</param>
            public CPersonnel(DataRow inRow)
            {
                LVIStatus = ELVIStatus.eNormal;
                Update(inRow);
            }


            private void Update([NotNull] DataRow inRow)
            {
                if (!inRow.IsNull("PK_Index"))
                    Key     = new HQ.PrimaryKey(inRow, "PK_Index");

                if (!inRow.IsNull("TypeKey"))
                    TypeKey     = new HQ.PrimaryKey(inRow, "TypeKey");

                Type        = inRow["Type"] as string;
                Comments    = inRow["Comments"] as string;
                Hours       = (decimal)((float)inRow["Hours"]);
                PartTime    = (decimal)((float)inRow["Parttime"]);
                // Count is read into Personnel directly; it changes only through this load or
                // ComputePersonnel.
                Personnel   = (decimal)((float)inRow["Count"]);

                IsService   = Query.ExtractBool(inRow, "IsService", false);
                if (!inRow.IsNull("MinBillRate"))
                    MinBillRate = (decimal)((float)inRow["MinBillRate"]);

                // MinWageRate, when the query supplies it, takes precedence over the row's
                // PayRate; the keyed constructor selects it as NULL so PayRate is used there.
                if (inRow.IsNull("MinWageRate"))
                    PayRate     = (decimal)((float)inRow["PayRate"]);
                else
                    PayRate     = (decimal)((float)inRow["MinWageRate"]);
            }


            /// <summary>Initialize from a given database table row.</summary>
            /// <param name="inConnMgr">The database <see cref="HQ.ConnMgr"><c>Connection manger</c></see>.</param>
            /// <param name="inKey">The <see cref="HQ.PrimaryKey"><c>key</c></see> to use for selecting the specific proposal personnel row.</param>
            /// <param name="inCreateFromType">True to create the object and use the incoming initializer key as the type that this personnel object is based upon.</param>
            public CPersonnel(ConnMgr inConnMgr, PrimaryKey inKey, bool inCreateFromType)
            {
                LVIStatus = ELVIStatus.eNormal;

                // MinWageRate is selected as NULL so Update falls back to the stored PayRate.
                string SelectExpr = "SELECT prop_personnel.*, NULL AS MinWageRate FROM prop_personnel WHERE " + PrimaryKey.WhereClause;
                Query Qy = new Query(inConnMgr, SelectExpr, "prop_personnel");
                inKey.AddWhereParms(Qy);

                System.Data.DataTable Dt = Qy.Run();
                Qy.Close();

                // Should only be one row
                Update(Dt.Rows[0]);

                // Loading from a type record: the loaded key becomes TypeKey and Key is cleared so
                // the new object is saved as its own row.
                if (inCreateFromType)
                {
                    TypeKey = Key;
                    Key = null;
                    // Set after Key is cleared; the getter would already report eNew, but this
                    // also records the status explicitly.
                    LVIStatus = ELVIStatus.eNew;
                }
            }


            /// <summary>Compute the number of personnel for the given personnel objects's hours and parttime settings.</summary>
            /// <returns>The number of personnel needed.</returns>
            public decimal ComputePersonnel()
            {
                // Stores the result in Personnel as well as returning it, so the value loaded from
                // the "Count" column is replaced by the computed one.
                Personnel = DoComputePeronnel(Hours, PartTime);
                return Personnel;
            }


            /// <summary>Compute the number of personnel for the given hours and percent parttime.</summary>
            /// <param name="inHours">The hours for this computation.</param>
            /// <param name="inParttime">The percentage (0-100) that is part time.</param>
            /// <returns>The  <see cref="decimal"><c>computation</c></see> results.</returns>
            public static decimal DoComputePeronnel(decimal inHours, decimal inParttime)
            {
                // Part-time hours are staffed at 4 hours a day for 5 days (20 per person) and
                // full-time hours at 8 for 5 (40 per person). Example: 168 hours with inParttime 0
                // gives 168 / 40 = 4.2, rounded up to 5 personnel.
                decimal PartPer     = inHours * inParttime;
                decimal FullHours   = inHours - PartPer;
                // PartPer is scaled by inParttime as given, so the 0-100 percentage on PartTime
                // yields hours times the percent; a value of 0.25 and a value of 25 give very
                // different counts.
                decimal PartTotal   = PartPer / (4*5);
                decimal FullTotal   = FullHours / (8*5);
                // Ceiling rounds any fractional staff up to a whole person, so the result is never
                // below the exact hours-based figure; zero hours gives zero.
                return decimal.Ceiling(PartTotal + FullTotal);
            }


            /// <summary>Add some equipment to this personnel object.</summary>
            /// <param name="inEquipment">The <see cref="Proposal.CEquipment"><c>item</c></see> to add.</param>
            public void Add(CEquipment inEquipment)
            {
                // Created lazily; mEquipment is null until the first equipment is added.
                if (mEquipment == null)
                    mEquipment = new System.Collections.Generic.List<CEquipment>();
                mEquipment.Add(inEquipment);
            }

            /// <summary>Add a local variable to this personnel object.</summary>
            /// <param name="inVariable">The <see cref="Proposal.CVariable"><c>CVariable</c></see> to add.</param>
            public void Add([NotNull] CVariable inVariable)
            {
                // Created lazily; mVariables is null until the first variable is added.
                if (mVariables == null)
                    mVariables = new System.Collections.Generic.List<CVariable>();
                mVariables.Add(inVariable);
            }
        }
#pragma warning restore 1591


        /// <summary>Defines the costing formulat to use for the current proposal.</summary>
        public enum ECostingFormat
        {
            /// <summary>Use the prop costting V2 formulat.</summary>
            eIDIQ = 0,

            /// <summary>Use the INS only prop costing formula.</summary>
            eFirmFixedPrice,

            /// <summary>Use the cost basis proposal costing formulat.</summary>
            eCostBasis
        }


        /// <summary>Status of item.</summary>
        public enum ELVIStatus
        {
            /// <summary>Item is in the db and does not have any pending changes to save.</summary>
            eNormal = 0,

            /// <summary>New object to save.</summary>
            eNew,

            /// <summary>Item is in the db and does have pending changes to save.</summary>
            eChanged,

            /// <summary>Item is in the db and will be removed when the changes are saved.</summary>
            eDeleted
        }


        /// <summary>Status of a proposal.</summary>
        [Flags]
        public enum EOptions
        {
            /// <summary>No specific options.</summary>
            eNone = 0,

            /// <summary>True to issue monthly bills.</summary>
            eMonthlyBilling = 0x0001,

            /// <summary>True to bill in prepayment.</summary>
            ePrepay = 0x0002,

            /// <summary>True to use unified billing.</summary>
            eUnifiedBilling = 0x0004
        }


        /// <summary>Returns the proposal status.</summary>
        /// <param name="inStatus">The status value to translate.</param>
        /// <returns>The string version of the status, "Unknown" when not know status.</returns>
        public static string Status(EStatus inStatus)
        {
            // eInProgress is not listed and returns "Unknown".
            switch (inStatus)
            {
            case HQ.Proposal.EStatus.eOpen:     return CTranslator.TranslateInternal(EStatus.eOpen, "Open", HQ.Proposals.ProposalsLocalization.ResourceManager);
            case HQ.Proposal.EStatus.eReady:    return CTranslator.TranslateInternal(EStatus.eReady, "Ready", HQ.Proposals.ProposalsLocalization.ResourceManager);
            case HQ.Proposal.EStatus.ePrinted:  return CTranslator.TranslateInternal(EStatus.ePrinted, "Printed", HQ.Proposals.ProposalsLocalization.ResourceManager);
            case HQ.Proposal.EStatus.eSubmitted:    return CTranslator.TranslateInternal(EStatus.eSubmitted, "Submitted", HQ.Proposals.ProposalsLocalization.ResourceManager);
            case HQ.Proposal.EStatus.eAccepted:     return CTranslator.TranslateInternal(EStatus.eAccepted, "Accepted", HQ.Proposals.ProposalsLocalization.ResourceManager);
            case HQ.Proposal.EStatus.eDeclined:     return CTranslator.TranslateInternal(EStatus.eDeclined, "Declined", HQ.Proposals.ProposalsLocalization.ResourceManager);
            case HQ.Proposal.EStatus.eExpired:      return CTranslator.TranslateInternal(EStatus.eExpired, "Expired", HQ.Proposals.ProposalsLocalization.ResourceManager);
            case HQ.Proposal.EStatus.eContract:     return CTranslator.TranslateInternal(EStatus.eContract, "Contract Sent", HQ.Proposals.ProposalsLocalization.ResourceManager);
            case HQ.Proposal.EStatus.eCancelled:    return CTranslator.TranslateInternal(EStatus.eCancelled, "Cancelled", HQ.Proposals.ProposalsLocalization.ResourceManager);
            case HQ.Proposal.EStatus.eComplete:     return CTranslator.TranslateInternal(EStatus.eComplete, "Complete", HQ.Proposals.ProposalsLocalization.ResourceManager);
            default:                                        break;
            }
            return "Unknown";
        }


        /// <summary>Prepare the report proxy for a proposal.</summary>
        /// <param name="inConnMgr">The <see cref="HQ.ConnMgr"><c>Connection manager</c></see> for database access.</param>
        /// <param name="inProposalKey">The <see cref="HQ.PrimaryKey"><c>key</c></see> for the proposal.</param>
        /// <returns>The  <see cref="HQ.Reports.ReportProxy"><c>report proxy</c></see> that's ready to run.</returns>
        public static HQ.Reports.ReportProxy PrepareProposal([NotNull] ConnMgr inConnMgr, [NotNull] PrimaryKey inProposalKey)
        {
            HQ.Reports.ReportHeaderInfo RHI = HQ.Reports.ReportHeaderInfo.GetReportHeaderInfo(inConnMgr);

            string SelectX = "SELECT proposals.*,users.FullName AS PreparedBy, clients.Name AS ClientName FROM proposals "
                + "LEFT JOIN clients ON proposals.FK_Clients=clients.PK_Index "
                + "LEFT JOIN users ON proposals.SalesRep=users.PK_Index "
                + "WHERE proposals.PK_Index=@PK_Index";

            Query Qy = new Query(inConnMgr, SelectX, "proposals");
            Qy.AddInputParameter("@PK_Index", inProposalKey);
            DataTable ProposalDt = Qy.Run();
            // A missing proposal returns null, so callers must check before running the report.
            if (ProposalDt.Rows.Count == 0)
                return null;

            // These columns are added to the proposal row for the report; contact columns stay
            // empty when no contact rows come back.
            ProposalDt.Columns.Add("ContactName");
            ProposalDt.Columns.Add("ContactAddress");
            ProposalDt.Columns.Add("ContactPhone");
            ProposalDt.Columns.Add("CompanyName");
            ProposalDt.Columns.Add("CompanyAddress");

            ProposalDt.Rows[0]["CompanyName"] = RHI.CompanyName;
            ProposalDt.Rows[0]["CompanyAddress"] = RHI.Address;

            // Options is read as a 64-bit value then narrowed to the flags enum; a null Options
            // throws here.
            Proposal.EOptions LclOptions = (Proposal.EOptions)((int)((long)ProposalDt.Rows[0]["Options"]));

            SelectX = "SELECT LName, FName, Title, Address, City, State, Zip,phonenums.Number, phonenums.Descr AS PhoneType FROM contacts "
                + "LEFT JOIN addresses ON addresses.FK_Contacts=contacts.PK_Index "
                + "LEFT JOIN phonenums ON phonenums.FK_Contacts=contacts.PK_Index "
                + "WHERE contacts.PK_Index=@PK_Index";

            // The same Query object is reused for each statement and closed only at the end, so an
            // exception before that leaves it open.
            Qy.Reset(SelectX);
            Qy.AddInputParameter("@PK_Index", ProposalDt.Rows[0]["FK_Contacts"]);

            DataTable ContactDt = Qy.Run();
            if (ContactDt.Rows.Count != 0)
            {
                string ContactAddress = "";
                string ContactPhone = "";

                // The joins give one row per address and phone combination; the first address and
                // the first non-fax phone win, and later rows are ignored.
                foreach (System.Data.DataRow Row in ContactDt.Rows)
                {
                    if ((ContactAddress.Length == 0) && (!Row.IsNull("Address")))
                        ContactAddress = string.Format("{0}\r\n{1}, {2} {3}", Row["Address"], Row["City"], Row["State"], Row["Zip"]);
                    // Phone types are compared case-insensitively, so "Fax" and "FAX" are skipped
                    // too.
                    if ((ContactPhone.Length == 0) && (!Row.IsNull("Number")) && (string.Compare("fax", Row["PhoneType"] as string, true) != 0))
                        ContactPhone = PhoneNumFilter.Format(Row["Number"] as string);
                }

                // The name is taken from the first row, since every joined row carries the same
                // contact.
                ProposalDt.Rows[0]["ContactName"] = string.Format("{0} {1}", ContactDt.Rows[0]["FName"], ContactDt.Rows[0]["LName"]);
                ProposalDt.Rows[0]["ContactAddress"] = ContactAddress;
                ProposalDt.Rows[0]["ContactPhone"] = ContactPhone;
            }

            SelectX = "SELECT prop_billing.*, proposals.BillingText FROM prop_billing "
                + "LEFT JOIN proposals ON prop_billing.FK_Proposals=proposals.PK_Index "
                + "WHERE prop_billing.FK_Proposals=@FK_Proposals AND prop_billing.Unified=@Unified";

            Qy.Reset(SelectX);
            Qy.AddInputParameter("@FK_Proposals", inProposalKey);
            // Only the billing rows whose Unified flag matches the proposal's option are used, so
            // the unified and separate pricing sets never mix.
            Qy.AddInputParameter("@Unified", ((LclOptions & HQ.Proposal.EOptions.eUnifiedBilling) != 0));
            DataTable BillingDt = Qy.Run();

            SelectX = "SELECT prop_sections.Title, prop_sections.Body, prop_sections.Image, PageBreakBefore, ShowImage FROM prop_usesection "
                + "LEFT JOIN prop_sections ON prop_usesection.FK_Sections=prop_sections.PK_Index "
                + "WHERE prop_usesection.FK_Proposals=@FK_Proposals "
                + "ORDER BY Ordinal";

            Qy.Reset(SelectX);
            Qy.AddInputParameter("@FK_Proposals", inProposalKey);
            DataTable PInfoDt = Qy.Run();
            PInfoDt.Columns.Add("UseImage", typeof(bool));
            PInfoDt.Columns.Add("NewPage", typeof(bool));
            foreach (System.Data.DataRow Row in PInfoDt.Rows)
            {
                bool UseImage = false;
                // An image is shown only when one exists and ShowImage is set; the report reads
                // UseImage rather than the raw columns.
                if (!Row.IsNull("Image") && Query.ExtractBool(Row, "ShowImage", false))
                    UseImage = true;
                Row["UseImage"] = UseImage;
                // The variable is reused for the page-break flag; a null PageBreakBefore counts as
                // false.
                UseImage = Query.ExtractBool(Row, "PageBreakBefore", false);
                Row["NewPage"] = UseImage;
            }

            HQ.Reports.ReportProxy Proxy = new HQ.Reports.ReportProxy("HQ.Proposals.Proposal", ProposalDt, inConnMgr);

            // The subreport names must match those in the report definition, or the indexer will
            // fail.
            Proxy.Subreports["Pricing"].SetDataSource(BillingDt);
            Proxy.Subreports["InfoSection"].SetDataSource(PInfoDt);

            Qy.Close();

            return Proxy;
        }
    }
}
