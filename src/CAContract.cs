/*
 * Shows and edits what a contract is linked to, and the positions it tracks, inside a host
 * GeneralContract window. The host supplies the connection and the contract keys through the
 * protected properties. The constructors hook this control's save and update handlers onto the
 * host's events, so a host save also writes the NAICS code lists. Linked test types, contracts and
 * third-party services come from ca_items into lv_Items as CAItem rows. Adding a link inserts its
 * row at once and removing one sets its Status, while code changes stay in memory until DoSave.
 * Positions are read from ca_positions into lv_Positions and edited through CAEditPosition
 * dialogs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using HQ.Contracts;

namespace HQ
{
    public class CAContract : UserControl
    {
        /// <summary>
        /// One row of lv_Items for a ca_items link. mOwner says what kind of record the contract is
        /// linked to and mOwnerKey which one. The three visible columns are the name, a type label
        /// and the item's own NAICS code string, in the order of ch_Name, ch_ItemType and
        /// ch_Positions.
        /// </summary>
        private class CAItem : PKListItem
        {
            /// <summary>
            /// mOwnerKey is the linked record's key, not this item's. Key from the base is the
            /// ca_items row key, and that key is what NAICS codes are loaded and saved under.
            /// </summary>
            public PrimaryKey mOwnerKey;
            public PrimaryKey.EOwner mOwner;
            public string mName;
            public string mItemType;
            /// <summary>
            /// Codes held in memory; edits reach the database only when DoSave runs.
            /// </summary>
            public List<HQ.Contracts.NAICS> mNAICS;

            /// <summary>
            /// Builds an item for a link that was just inserted. It starts with an empty code list,
            /// so its third column is blank until codes are chosen.
            /// </summary>
            public CAItem(PrimaryKey inKey, string inName, string inItemType, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
                : base(inKey)
            {
                mName = inName;
                mItemType = inItemType;
                mOwnerKey = inOwnerKey;
                mOwner = inOwner;
                mNAICS = new List<NAICS>();
                UpdateItems();
            }

            /// <summary>
            /// Builds an item from one row of the LoadLinkedItems query, which carries the joined
            /// name and type columns for each owner kind.
            /// </summary>
            public CAItem(ConnMgr inConnMgr, DataRow row)
                : base(row)
            {
                LoadData(inConnMgr, row);
            }

            private void LoadData(ConnMgr inConnMgr, DataRow row)
            {
                // FK_Owner is read with an unknown owner kind; FO_Owner, read next, says which
                // table it points into.
                mOwnerKey   = new PrimaryKey(row, "FK_Owner", PrimaryKey.EOwner.eUnknown);
                mOwner      = (PrimaryKey.EOwner)((int)row["FO_Owner"]);
                // One query per item, keyed by this item's own ca_items key.
                mNAICS      = NAICS.Load(inConnMgr, PrimaryKey.EOwner.eCAItem, Key);

                // Only the joined columns for the matching owner kind are filled by the LEFT JOINs
                // and the rest are DBNull, so each case reads only its own columns.
                switch (mOwner)
                {
                case PrimaryKey.EOwner.eTestType:
                    mName = row["TestTypeName"] as string;
                    // The value is unboxed as long and then narrowed to int before becoming the
                    // flag enum; unboxing must match the boxed type exactly, or it throws.
                    Tests.ETestTypes tType = (Tests.ETestTypes)(int) (long) row["TestTypesType"];
                    // Flags are tested in a fixed order and the first set one wins. A value with
                    // both the questionnaire and polygraph bits is labelled Questionnaire, and a
                    // value with none of the four bits set is labelled Badging.
                    if((tType & Tests.ETestTypes.eQuestionnaire) != 0)
                    {
                        mItemType = "Questionnaire";
                    }
                    else if((tType & Tests.ETestTypes.eEyeDetect) != 0)
                    {
                        mItemType = "EyeDetect";
                    }
                    else if((tType & Tests.ETestTypes.eVerifEye) != 0)
                    {
                        mItemType = "VerifEye";
                    }
                    else if((tType & Tests.ETestTypes.ePolygraphQs) != 0)
                    {
                        mItemType = "Polygraph";
                    }
                    else
                    {
                        mItemType = "Badging";
                    }
                    break;
                case PrimaryKey.EOwner.eContract:
                    mName = row["ContractName"] as string;
                    // ContractType must arrive boxed as a byte for this unboxing to succeed.
                    Contract.EContractType ctType = (Contract.EContractType)((byte)row["ContractType"]);
                    // Only the two contract kinds that the link buttons pick get their own label;
                    // any other kind shows as plain Contract.
                    switch(ctType)
                    {
                        case Contract.EContractType.ePolygraph:
                            mItemType = "Polygraph Contract";
                            break;
                        case Contract.EContractType.eBadging:
                            mItemType = "Badging Contract";
                            break;
                        default:
                            mItemType = "Contract";
                            break;
                    }
                    break;
                case PrimaryKey.EOwner.eCAThirdParty:
                    mName = row["TPSName"] as string;
                    // Same first-match flag order as the test type case, but the code is unboxed
                    // straight from int. With none of the four bits set, the label is TPS - Drug
                    // Test/Background Check.
                    Tests.ETestTypes tpsType = (Tests.ETestTypes)((int) row["TPSTTCode"]);
                    if((tpsType & Tests.ETestTypes.eQuestionnaire) != 0)
                    {
                        mItemType = "TPS - Questionnaire";
                    }
                    else if((tpsType & Tests.ETestTypes.eEyeDetect) != 0)
                    {
                        mItemType = "TPS - EyeDetect";
                    }
                    else if((tpsType & Tests.ETestTypes.eVerifEye) != 0)
                    {
                        mItemType = "TPS - VerifEye";
                    }
                    else if ((tpsType & Tests.ETestTypes.ePolygraphQs) != 0)
                    {
                        mItemType = "TPS - Polygraph";
                    }
                    else
                    {
                        mItemType = "TPS - Drug Test/Background Check";
                    }
                    break;
                // A row whose FO_Owner matches none of the three kinds still gets a list row,
                // labelled Unknown.
                default:
                    mName = "Unknown";
                    mItemType = "Unknown";
                    break;
                }
                // Runs last, so the row text reflects the name, label and codes read above.
                UpdateItems();
            }

            /// <summary>
            /// Rebuilds the visible columns from the fields. Any caller that changes mName,
            /// mItemType or mNAICS must call this for the row to show the change.
            /// </summary>
            public override void UpdateItems()
            {
                String codes = NAICS.CodeString(mNAICS);
                String[] subitems =
                {
                    mName,
                    mItemType,
                    codes,
                };
                SetItems(subitems);
            }
        }

        /// <summary>
        /// A row of lv_Positions for one ca_positions record, and the object that CAEditPosition
        /// edits. It is built either empty from a contract key or from a database row. Its
        /// requirements are read only on demand, into mReqs.
        /// </summary>
        public class CAPosition : PKListItem
        {
            public PrimaryKey ContractKey { get; set; }
            public String PositionName { get; set; }
            public String Descr { get; set; }
            public int? Openings { get; set; }
            public int Applications { get; set; }
            public DateTime OpenDate { get; set; }
            public DateTime? CloseDate { get; set; }
            public List<NAICS> NAICS { get; set; }
            /// <summary>
            /// Null until LoadRequirements runs; AddReq and RemoveReq do nothing while it is null.
            /// </summary>
            public List<HQ.Contracts.CAEditPosition.CAReq> mReqs;

            /// <summary>
            /// Passes a null key to the base. OpenDate defaults to today, while Openings,
            /// CloseDate, NAICS and mReqs are left unset.
            /// </summary>
            public CAPosition(PrimaryKey inContractKey):
                base((PrimaryKey)null)
            {
                ContractKey = inContractKey;
                OpenDate = System.DateTime.Today;
            }

            public CAPosition(ConnMgr inConnMgr, DataRow row):
                base(row)
            {
                UpdateItems(inConnMgr, row);
            }

            /// <summary>
            /// Reads every column from the row, so it can also refresh an existing object. It then
            /// reloads the codes under this position's key and rebuilds the row text.
            /// </summary>
            public void UpdateItems(ConnMgr inConnMgr, DataRow row)
            {
                ContractKey = new PrimaryKey(row, "FK_Contracts", PrimaryKey.EOwner.eUnknown);
                PositionName = row["Name"] as String;
                Descr = row["Description"] as String;
                Applications = (int)row["Applications"];
                // Openings and CloseDate may be NULL in the table. They map to null here and to an
                // empty cell in the list.
                if(row.IsNull("Openings"))
                {
                    Openings = null;
                }
                else
                {
                    Openings = (int)row["Openings"];
                }
                OpenDate = (DateTime)row["OpenDate"];
                if (row.IsNull("CloseDate"))
                {
                    CloseDate = null;
                }
                else
                {
                    CloseDate = (DateTime)row["CloseDate"];
                }
                NAICS = HQ.Contracts.NAICS.Load(inConnMgr, PrimaryKey.EOwner.eCAPosition, Key);

                UpdateItems();
            }

            /// <summary>
            /// Columns follow lv_Positions: open date, close date, name, openings, applications,
            /// codes. Dates use the current culture's short date form.
            /// </summary>
            public override void UpdateItems()
            {
                String[] items =
                {
                    OpenDate.ToShortDateString(),
                    (CloseDate == null) ? "": CloseDate.Value.ToShortDateString(),
                    PositionName,
                    (Openings == null) ? "" : Openings.Value.ToString(),
                    Applications.ToString(),
                    HQ.Contracts.NAICS.CodeString(NAICS),
                };
                SetItems(items);
            }

            public void AddReq(HQ.Contracts.CAEditPosition.CAReq inReq)
            {
                if(mReqs == null)
                {
                    return;
                }
                mReqs.Add(inReq);
            }

            public void RemoveReq(HQ.Contracts.CAEditPosition.CAReq inReq)
            {
                if(mReqs == null)
                {
                    return;
                }
                mReqs.Remove(inReq);
            }

            /// <summary>
            /// Loads requirements only once. After the first call the null check turns later calls
            /// into no-ops, so in-memory changes are kept rather than read again. Requirements are
            /// read first, then SetupPreReqs resolves their prerequisite links against them using
            /// the same Query object, which is closed only after both steps.
            /// </summary>
            public void LoadRequirements(ConnMgr inConnMgr)
            {
                if(mReqs != null)
                {
                    return;
                }
                // The list is created before the loop because AddReq returns without storing
                // anything while mReqs is null.
                mReqs = new List<HQ.Contracts.CAEditPosition.CAReq>();
                String sql = "SELECT * FROM ca_posreqs WHERE FK_CAPositions=@FK_CAPositions";
                Query q = new Query(inConnMgr, sql, "ca_posreqs", false);
                q.AddInputParameter("@FK_CAPositions", Key);
                foreach(DataRow rowReq in q.Run().Rows)
                {
                    CAEditPosition.CAReq newReq = new CAEditPosition.CAReq(rowReq);
                    AddReq(newReq);
                }
                SetupPreReqs(q);
                q.Close();
            }

            /// <summary>
            /// Each prerequisite row names two requirement keys of this position. ReqKey is the
            /// requirement that has the prerequisite, and PrereqKey is the one it depends on. Both
            /// are found in mReqs by linear search, so the work grows with requirements times rows.
            /// A row with either key missing from mReqs adds nothing.
            /// </summary>
            private void SetupPreReqs(Query q)
            {
                String sqlPreReqs = "SELECT ca_posprereqs.* FROM ca_posprereqs INNER JOIN ca_posreqs ON ca_posprereqs.ReqKey=ca_posreqs.PK_Index WHERE FK_CAPositions=@FK_CAPositions";
                // The same position key filters the join, so only prerequisites of this position's
                // own requirements come back.
                q.Reset(sqlPreReqs);
                q.AddInputParameter("@FK_CAPositions", Key);
                foreach(DataRow rowPreReq in q.Run().Rows)
                {
                    PrimaryKey preReqKey = new PrimaryKey(rowPreReq, "ReqKey", PrimaryKey.EOwner.eUnknown);
                    PrimaryKey prereqReqKey = new PrimaryKey(rowPreReq, "PrereqKey", PrimaryKey.EOwner.eUnknown);
                    foreach(CAEditPosition.CAReq req in mReqs)
                    {
                        // Keys are compared with ==, and each loop stops at its first match.
                        if(req.Key == preReqKey)
                        {
                            foreach(CAEditPosition.CAReq pr in mReqs)
                            {
                                if(pr.Key == prereqReqKey)
                                {
                                    // The prerequisite takes the row's own key and refers to the
                                    // required CAReq found in mReqs.
                                    CAEditPosition.CAPreReq cPreReq = new CAEditPosition.CAPreReq(
                                        new PrimaryKey(rowPreReq, PrimaryKey.EOwner.eUnknown), pr);
                                    req.AddPreReq(cPreReq);
                                    break; // out of the foreach
                                }
                            }
                            break; // out of the foreach
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These read through to the host window on every access, so a key the host assigns during
        /// its save is seen here without copying.
        /// </summary>
        protected ConnMgr       mConnMgr                { get { return mWindow.mConnMgr;        } }
        protected PrimaryKey    mContractKey            { get { return mWindow.mContractKey;    } }
        protected PrimaryKey    mClientKey              { get { return mWindow.mClientKey;      } }
        protected Contract.EContractType mContractType  { get { return mWindow.mContractType;   } }

        private GeneralContract mWindow;

        #region Initialization

        /// <summary>
        /// Leaves mWindow unset and loads nothing.
        /// </summary>
        protected CAContract()
            : base()
        {
        }

        /// <summary>
        /// Contract-level codes. Null until loaded, and replaced as a whole when the selection
        /// dialog returns OK.
        /// </summary>
        protected List<NAICS> mNAICS;
        private List<CAPosition> mPositions;

        /// <summary>
        /// Constructor for a stored contract: subscribes to the host's save and update events, then
        /// loads the contract codes, linked items and positions in that order. inContractKey is not
        /// kept; the key is read from the host.
        /// </summary>
        public CAContract(GeneralContract inWindow, PrimaryKey inContractKey)
            : base()
        {
            InitializeComponent();
            mWindow = inWindow;
            mWindow.ClientAddForSave += new GeneralContract.ClientAddForSaveDelegate(AddForSave);
            mWindow.ClientSetupParmsForSave += new GeneralContract.SetupParmsForSaveDelegate(SetupParmsForSave);
            mWindow.ClientDoSave += new GeneralContract.DoSaveDelegate(DoSave);
            mWindow.ClientUpdate += new GeneralContract.UpdateDelegate(Update);
            mNAICS = NAICS.Load(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
            LoadLinkedItems();
            LoadPositons();

            // if this is the base contract, disable pos tracking
            SetupDefaultContract();
        }

        /// <summary>
        /// Reads the base contract key from the CA_BaseContractKey server value and compares it as
        /// a PrimaryKey with an unknown owner kind. When the value is missing or names another
        /// contract, the position controls stay enabled.
        /// </summary>
        private void SetupDefaultContract()
        {
            String baseContractKey = mConnMgr.GetServerValue("CA_BaseContractKey");
            if(baseContractKey == null || mContractKey != new PrimaryKey(baseContractKey, PrimaryKey.EOwner.eUnknown))
            {
                return;
            }
            b_AddPosition.Enabled = false;
            b_EditPosition.Enabled = false;
            c_ShowClosedPos.Enabled = false;
            lv_Positions.Enabled = false;
        }

        /// <summary>
        /// Constructor for a contract that has no key yet: subscribes to the host's events but
        /// loads nothing, since there is no key to query by. mNAICS stays null until
        /// SetContractNAICSCodes or b_AddPosition_Click loads it.
        /// </summary>
        public CAContract(GeneralContract inWindow, PrimaryKey inClientKey, Contract.EContractType inContractType)
            : base()
        {
            InitializeComponent();
            mWindow = inWindow;
            mWindow.ClientAddForSave += new GeneralContract.ClientAddForSaveDelegate(AddForSave);
            mWindow.ClientSetupParmsForSave += new GeneralContract.SetupParmsForSaveDelegate(SetupParmsForSave);
            mWindow.ClientDoSave += new GeneralContract.DoSaveDelegate(DoSave);
            mWindow.ClientUpdate += new GeneralContract.UpdateDelegate(Update);
        }

        #endregion

        /// <summary>
        /// Adds no columns to the host's save SQL; the text is returned unchanged.
        /// </summary>
        protected String AddForSave(String sql)
        {
            return sql;
        }

        /// <summary>
        /// Binds no parameters, in line with AddForSave adding no columns.
        /// </summary>
        protected void SetupParmsForSave(NonQuery q)
        {
        }

        /// <summary>
        /// Runs during the host's save. It writes the contract's codes, then each linked item's
        /// codes under its ca_items key. The link rows were written when they were added, so only
        /// codes are saved here. It always returns true.
        /// </summary>
        protected bool DoSave()
        {
            NAICS.Save(mConnMgr, mNAICS, PrimaryKey.EOwner.eContract, mContractKey);

            foreach(CAItem caItem in lv_Items.Items)
            {
                NAICS.Save(mConnMgr, caItem.mNAICS, PrimaryKey.EOwner.eCAItem, caItem.Key);
            }
            return true;
        }

        public void Update(EditSite inSiteWindow)
        {

        }


        /// <summary>
        /// Makes sure the contract has a key before anything is stored under it. An unsaved
        /// contract is saved through the host first, and if that save fails the result is false and
        /// the caller stops. A contract that already has a key passes straight through.
        /// </summary>
        private bool ConfirmSave()
        {
            if (mContractKey == null)
            {
                if (!mWindow.DoSave())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Links a polygraph contract chosen in a picker. A cancel, or a pick that returns no key,
        /// ends with no change.
        /// </summary>
        private void b_LinkPolyContract_Click(object sender, EventArgs e)
        {
            if (!ConfirmSave())
            {
                return;
            }

            PickContractSite pick = new PickContractSite(mConnMgr, Contract.EContractType.ePolygraph, PrimaryKey.EOwner.eContract, false);
            if (pick.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            if (pick.ContractKey == null)
            {
                return;
            }

            LinkToContract(PrimaryKey.EOwner.eContract, pick.ContractKey, pick.ContractName, "Polygraph Contract");
        }

        /// <summary>
        /// Same steps as the polygraph link, but the picker lists badging contracts. The label
        /// Badging Contract matches what CAItem shows when the row is reloaded.
        /// </summary>
        private void b_LinkBadgingContract_Click(object sender, EventArgs e)
        {
            if (!ConfirmSave())
            {
                return;
            }

            PickContractSite pick = new PickContractSite(mConnMgr, Contract.EContractType.eBadging, PrimaryKey.EOwner.eContract, false);
            if (pick.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            if (pick.ContractKey == null)
            {
                return;
            }

            LinkToContract(PrimaryKey.EOwner.eContract, pick.ContractKey, pick.ContractName, "Badging Contract");
        }
        /// <summary>
        /// Offers the non-deprecated questionnaire test types and links each one picked. Test types
        /// already linked are left out by comparing each row key with the mOwnerKey of every
        /// test-type item in lv_Items. Removed links are no longer in the list, so they can be
        /// offered again.
        /// </summary>
        private void b_AddQuestionnaire_Click(object sender, EventArgs e)
        {
            // Get the existing test types
            String sql = "SELECT PK_Index, Name, Version, Descr FROM testtypes WHERE Deprecated=@Deprecated AND Type=@Type";
            Query q = new Query(mConnMgr, sql, "testtypes", false);
            q.AddInputParameter("@Deprecated", false);
            // The parameter is the questionnaire flag alone, so only test types whose Type equals
            // that exact value match.
            q.AddInputParameter("@Type",       Tests.ETestTypes.eQuestionnaire);
            DataTable dt = q.Run();
            q.Close();

            PKListDialog list = new PKListDialog("Select Questionnaire", "Select questionnaire(s) to add to this contract:", true);
            list.AddColumn("Name", 150);
            list.AddColumn("Description", 250);
            foreach(DataRow row in dt.Rows)
            {
                PrimaryKey key      = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                bool found          = false;

                foreach(CAItem ttype in lv_Items.Items)
                {
                    if(ttype.mOwner == PrimaryKey.EOwner.eTestType && ttype.mOwnerKey == key)
                    {
                        found = true;
                        break;
                    }
                }

                if(found)
                {
                    continue;
                }
                // The name carries its version: a row with Name Intake and Version 3 shows as
                // Intake (v3).
                String[] subItems =
                {
                    $"{row["Name"]} (v{row["Version"]})",
                    $"{row["Descr"]}"
                };
                PKListItem item = new PKListItem(key, subItems);
                list.AddRow(item);
            }

            if(list.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            foreach(PKListItem item in list.GetSelection())
            {
                // The picked row's text becomes the item name, with the label Questionnaire.
                LinkToContract(PrimaryKey.EOwner.eTestType, item.Key, item.Text, "Questionnaire");
            }
        }

        /// <summary>
        /// The new test suite is tied to this contract's key, hence the save first. On OK it is
        /// linked under a name built the same way as in b_AddQuestionnaire_Click.
        /// </summary>
        private void b_NewQuestionnaire_Click(object sender, EventArgs e)
        {
            if(!ConfirmSave())
            {
                return;
            }

            EditTestSuite testSuite = new EditTestSuite(mConnMgr, Tests.ETestTypes.eQuestionnaire, mContractKey);
            if(testSuite.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            LinkToContract(PrimaryKey.EOwner.eTestType, testSuite.TestTypeKey, testSuite.TestTypeName + " (v" + testSuite.Version + ")", "Questionnaire");
        }

        /// <summary>
        /// Reads this contract's links that have Status 0. The owner kind is bound as a parameter
        /// inside each LEFT JOIN condition, so each row gets name and type columns only from the
        /// table its FO_Owner points into. Does nothing for a contract without a key.
        /// </summary>
        private void LoadLinkedItems()
        {
            if(mContractKey == null)
            {
                return;
            }

            String sql = "SELECT ca_items.PK_Index, ca_items.FO_Owner, ca_items.FK_Owner,"
                + "testtypes.Name AS TestTypeName, testtypes.Type AS TestTypesType,"
                + "contracts.Name AS ContractName, contracts.ContractType,"
                + "ca_thirdpartysvcs.Name AS TPSName, ca_thirdpartysvcs.TestTypeCode AS TPSTTCode "
                + "FROM ca_items "
                + "LEFT JOIN testtypes ON ca_items.FO_OWner=@TestType AND ca_items.FK_Owner=testtypes.PK_Index "
                + "LEFT JOIN contracts ON ca_items.FO_OWner=@Contract AND ca_items.FK_Owner=contracts.PK_Index "
                + "LEFT JOIN ca_thirdpartysvcs ON ca_items.FO_OWner=@TPS AND ca_items.FK_Owner=ca_thirdpartysvcs.PK_Index "
                + "WHERE ca_items.Status=0 AND ca_items.FK_Contracts=@FK_Contracts";
            Query q = new Query(mConnMgr, sql, "ca_items", false);
            q.AddInputParameter("@FK_Contracts", mContractKey);
            q.AddInputParameter("@TestType", PrimaryKey.EOwner.eTestType);
            q.AddInputParameter("@Contract", PrimaryKey.EOwner.eContract);
            q.AddInputParameter("@TPS", PrimaryKey.EOwner.eCAThirdParty);
            DataTable dt = q.Run();
            q.Close();

            foreach(DataRow row in dt.Rows)
            {
                CAItem item = new CAItem(mConnMgr, row);
                lv_Items.Items.Add(item);
            }
        }

        /// <summary>
        /// Inserts a ca_items row tying the linked record to this contract and adds a matching list
        /// row with no codes. Returns the new key. When the contract has no key it returns null and
        /// touches nothing. The caller supplies the name and label, since nothing is read back.
        /// </summary>
        private PrimaryKey LinkToContract(PrimaryKey.EOwner inItemOwner, PrimaryKey inItemKey, String inName, String inType)
        {
            if(mContractKey == null)
            {
                return null;
            }

            String sql = "INSERT ca_items SET FK_Owner=@FK_OWner, FO_Owner=@FO_Owner, FK_Contracts=@FK_Contracts";
            NonQuery nq = new NonQuery(mConnMgr, sql);
            nq.AddInputParameter("@FO_Owner", inItemOwner);
            nq.AddInputParameter("@FK_Owner", inItemKey);
            nq.AddInputParameter("@FK_Contracts", mContractKey);
            // The result of this Run becomes the new item's Key, the key that DoSave stores its
            // codes under.
            PrimaryKey newItemKey = nq.Run("ca_items");
            nq.Close();

            CAItem newItem = new CAItem(newItemKey, inName, inType, inItemOwner, inItemKey);
            lv_Items.Items.Add(newItem);

            return newItemKey;
        }

        private void RemoveLink(PrimaryKey.EOwner inItemOwner, PrimaryKey inItemKey)
        {
        }

        private void b_NAICS_Click(object sender, EventArgs e)
        {
            SetContractNAICSCodes();
        }

        /// <summary>
        /// Shows the contract's codes for editing and replaces mNAICS with the selection on OK.
        /// Returns false on cancel, which lets b_AddPosition_Click stop. Loads the codes first when
        /// the contract was opened without them.
        /// </summary>
        private bool SetContractNAICSCodes()
        {
            if(mNAICS == null)
            {
                mNAICS = NAICS.Load(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
            }
            SelectNAICSCodes selectNAICS = new SelectNAICSCodes(mConnMgr, mNAICS, null);
            if (selectNAICS.ShowDialog(this) == DialogResult.Cancel)
            {
                return false;
            }
            mNAICS = selectNAICS.Selected;
            return true;
        }

        private void b_NAICSCodes_Click(object sender, EventArgs e)
        {
            if (lv_Items.SelectedItems.Count == 0)
            {
                return;
            }

            // With one item selected, the dialog starts from that item's codes and is also given
            // the contract's codes. On OK the result replaces the item's list and its row text is
            // rebuilt; nothing is saved until DoSave.
            if (lv_Items.SelectedItems.Count == 1)
            {
                CAItem item = lv_Items.SelectedItems[0] as CAItem;
                SelectNAICSCodes selectNAICS = new SelectNAICSCodes(mConnMgr, item.mNAICS, mNAICS);
                if (selectNAICS.ShowDialog(this) == DialogResult.Cancel)
                {
                    return;
                }
                item.mNAICS = selectNAICS.Selected;
                item.UpdateItems();
            }
            else
            {
                SelectNAICSCodes selectNAICS = new SelectNAICSCodes(mConnMgr, null, mNAICS);
                if (selectNAICS.ShowDialog(this) == DialogResult.Cancel)
                {
                    return;
                }

                foreach (CAItem item in lv_Items.SelectedItems)
                {
                    if(NAICS.Merge(selectNAICS.Selected, item.mNAICS))
                    {
                        item.UpdateItems();
                    }
                }
            }
        }
        private void lv_Items_DoubleClick(object sender, EventArgs e)
        {
            DoEditItem();
        }

        private void b_EditExam_Click(object sender, EventArgs e)
        {
            DoEditItem();
        }

        /// <summary>
        /// Opens the editor that matches the owner kind of the single selected item. Test types and
        /// third-party services open in modal dialogs, and the row is refreshed on OK. A linked
        /// contract opens in its own contract form, and its row is left as it is.
        /// </summary>
        private void DoEditItem()
        {
            if (lv_Items.SelectedItems.Count != 1)
            {
                return;
            }

            CAItem item = lv_Items.SelectedItems[0] as CAItem;
            if (item == null)
            {
                return;
            }
            switch(item.mOwner)
            {
            case PrimaryKey.EOwner.eTestType:
                EditTestSuite editExam = new EditTestSuite(mConnMgr, item.mOwnerKey);
                if (editExam.ShowDialog(this) == DialogResult.OK)
                {
                    item.mName = editExam.TestTypeName;
                    item.UpdateItems();
                }
                break;
            case PrimaryKey.EOwner.eContract:
                GeneralContract.OpenContractForm(mConnMgr, item.mOwnerKey, MainForm.sMainForm);
                break;
            case PrimaryKey.EOwner.eCAThirdParty:
                HQ.Contracts.CAEditTPS editTPS = new HQ.Contracts.CAEditTPS(mConnMgr, item.mOwnerKey);
                if(editTPS.ShowDialog(this) == DialogResult.OK)
                {
                    item.mName = editTPS.Name;
                    Tests.ETestTypes tType = editTPS.TestType;
                    // The suffix is picked with the same first-match flag order as in CAItem, with
                    // Badging when none of the four flags is set.
                    String itemType = "Third Party Service";
                    if ((tType & Tests.ETestTypes.eQuestionnaire) != 0)
                    {
                        itemType += " - Questionnaire";
                    }
                    else if ((tType & Tests.ETestTypes.eEyeDetect) != 0)
                    {
                        itemType += " - EyeDetect";
                    }
                    else if ((tType & Tests.ETestTypes.eVerifEye) != 0)
                    {
                        itemType += " - VerifEye";
                    }
                    else if ((tType & Tests.ETestTypes.ePolygraphQs) != 0)
                    {
                        itemType += " - Polygraph";
                    }
                    else
                    {
                        itemType += " - Badging";
                    }
                    item.mItemType = itemType;
                    item.UpdateItems();
                }
                break;
            }
        }

        private void b_DefineNAICSGroups_Click(object sender, EventArgs e)
        {
            DefineNAICSGroups def = new DefineNAICSGroups(mConnMgr);
            def.ShowDialog(this);
        }

        /// <summary>
        /// Loads the contract's positions ordered by name, then open date. The query has no close
        /// date filter, so positions that have a close date are listed too.
        /// </summary>
        private void LoadPositons()
        {
            mPositions = new List<CAPosition>();
            String sql = "SELECT * FROM ca_positions WHERE FK_Contracts=@FK_Contracts ORDER BY Name, OpenDate";
            Query q = new Query(mConnMgr, sql, "ca_positions", false);

            q.AddInputParameter("@FK_Contracts", mContractKey);
            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow row in dt.Rows)
            {
                CAPosition position = new CAPosition(mConnMgr, row);
                lv_Positions.Items.Add(position);
            }
        }

        private void lv_Positions_DoubleClick(object sender, EventArgs e)
        {
            DoEditPosition();
        }

        private void b_EditPosition_Click(object sender, EventArgs e)
        {
            DoEditPosition();
        }

        /// <summary>
        /// Edits the selected position in place. The dialog gets the position object and the
        /// contract's codes, and on OK only the row text is rebuilt from the object.
        /// </summary>
        private void DoEditPosition()
        {
            if (lv_Positions.SelectedItems.Count != 1)
            {
                return;
            }

            CAPosition position = lv_Positions.SelectedItems[0] as CAPosition;
            if (position == null)
            {
                return;
            }
            HQ.Contracts.CAEditPosition editPosition = new CAEditPosition(mConnMgr, position, mNAICS);
            if(editPosition.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            position.UpdateItems();
        }

        private void b_AddPosition_Click(object sender, EventArgs e)
        {
            // A position is stored under the contract's key: a new contract is saved first, as
            // for the links, and its codes (none yet) are loaded as SetContractNAICSCodes does.
            if (!ConfirmSave())
            {
                return;
            }
            if (mNAICS == null)
            {
                mNAICS = NAICS.Load(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
            }
            // With no contract codes the user is asked first. Cancel stops, Yes opens the code
            // dialog and stops if that dialog is cancelled, and No carries on with no codes.
            if(mNAICS.Count == 0)
            {
                switch(MessageBox.Show(this,"This contract does not specify any NAICS codes. It is recomemnded that you set this before adding any positions. Would you like to do this now?", 
                            "Missing Contract NAICS Codes",
                            MessageBoxButtons.YesNoCancel,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1))
                {
                    case DialogResult.Cancel:
                        return;
                    case DialogResult.Yes:
                        if(!SetContractNAICSCodes())
                        {
                            return;
                        }
                        break;
                }
            }
            // The dialog gets the contract key and codes. Only on OK does its Position become a
            // new list row.
            CAEditPosition newPosition = new CAEditPosition(mConnMgr, mContractKey, mNAICS, true);
            if(newPosition.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            // The dialog fills the position object only; its row text is set here, as
            // DoEditPosition does after an edit.
            newPosition.Position.UpdateItems();
            lv_Positions.Items.Add(newPosition.Position);
        }

        private void b_RemoveExam_Click(object sender, EventArgs e)
        {
            DoRemoveItem();
        }
        
        /// <summary>
        /// Removes the one selected link after a confirmation that defaults to No. The ca_items row
        /// is kept but its Status is set to 1, which LoadLinkedItems filters out, and the row
        /// leaves the list. Its stored codes are left as they are.
        /// </summary>
        private void DoRemoveItem()
        {
            if (lv_Items.SelectedItems.Count != 1)
            {
                return;
            }

            CAItem mItem = lv_Items.SelectedItems[0] as CAItem;
            if (mItem == null)
            {
                return;
            }
            DialogResult result = MessageBox.Show(this, "Are you sure you want to remove " + mItem.mName + "?",
                "Remove Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.No)
            {
                return;
            }

            // WhereClause and AddWhereParms together select the row by the item's own ca_items
            // key.
            String sql = "UPDATE ca_items SET Status=@Status WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, sql);
            mItem.Key.AddWhereParms(nq);
            nq.AddInputParameter("@Status", 1);
            nq.Run();
            mItem.Deleted = true;
            lv_Items.Items.Remove(mItem);
        }

        /// <summary>
        /// Creates a third-party service in its dialog and links it to this contract at once. It
        /// uses the same insert as LinkToContract and builds the label with the same first-match
        /// flag order, falling back to Badging.
        /// </summary>
        private void b_AddTPS_Click(object sender, EventArgs e)
        {
            HQ.Contracts.CAEditTPS editTPS = new HQ.Contracts.CAEditTPS(mConnMgr, null);
            if(editTPS.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            Tests.ETestTypes tType = editTPS.TestType;
            String itemType = "TPS - ";
            if ((tType & Tests.ETestTypes.eQuestionnaire) != 0)
            {
                itemType += "Questionnaire";
            }
            else if ((tType & Tests.ETestTypes.eEyeDetect) != 0)
            {
                itemType += "EyeDetect";
            }
            else if ((tType & Tests.ETestTypes.eVerifEye) != 0)
            {
                itemType += "VerifEye";
            }
            else if ((tType & Tests.ETestTypes.ePolygraphQs) != 0)
            {
                itemType += "Polygraph";
            }
            else
            {
                itemType += "Badging";
            }

            String sql = "INSERT ca_items SET FK_Owner=@FK_OWner, FO_Owner=@FO_Owner, FK_Contracts=@FK_Contracts";
            NonQuery nq = new NonQuery(mConnMgr, sql);
            nq.AddInputParameter("@FO_Owner", PrimaryKey.EOwner.eCAThirdParty);
            nq.AddInputParameter("@FK_Owner", editTPS.Key);
            nq.AddInputParameter("@FK_Contracts", mContractKey);
            PrimaryKey newItemKey = nq.Run("ca_items");
            nq.Close();

            CAItem newItem = new CAItem(newItemKey, editTPS.Name, itemType, PrimaryKey.EOwner.eCAThirdParty, editTPS.Key);
            lv_Items.Items.Add(newItem);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private Panel p_Content;
        /// <summary>
        /// Holds only CAItem rows; the cast in DoEditItem and the typed loop in DoSave rely on
        /// every entry being a CAItem.
        /// </summary>
        private ListView lv_Items;
        private ColumnHeader ch_Name;
        private Button b_LinkPolyContract;
        private Button b_RemoveExam;
        private Button b_AddQuestionnaire;
        private Button b_EditExam;
        private ColumnHeader ch_ItemType;
        private ColumnHeader ch_Positions;
        /// <summary>
        /// Holds CAPosition rows added by LoadPositons and b_AddPosition_Click.
        /// </summary>
        private ListView lv_Positions;
        private ColumnHeader ch_OpenDate;
        private ColumnHeader ch_Position;
        private ColumnHeader ch_Openings;
        private ColumnHeader ch_Applicants;
        private ColumnHeader ch_PosCodes;
        private Button b_LinkBadgingContract;
        private Button b_NewQuestionnaire;
        private Button b_NAICS;
        private Button b_NAICSCodes;
        private Button b_EditPosition;
        private Button b_AddPosition;
        private CheckBox c_ShowClosedPos;
        private Button b_DefineNAICSGroups;
        private ColumnHeader ch_CloseDate;
        private Button b_AddTPS;

        /// <summary>
        /// Disposes the designer components only on an explicit Dispose, not on finalization, then
        /// lets the base release the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: texts, sizes and positions come from the resource file through
        /// ApplyResources. The wiring connects each button and both list double-clicks to the
        /// handlers above. Both lists use details view with full row select and single selection.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAContract));
            this.p_Content = new Panel();
            this.b_AddTPS = new Button();
            this.b_DefineNAICSGroups = new Button();
            this.c_ShowClosedPos = new CheckBox();
            this.b_EditPosition = new Button();
            this.b_AddPosition = new Button();
            this.b_NAICSCodes = new Button();
            this.b_NAICS = new Button();
            this.b_NewQuestionnaire = new Button();
            this.b_LinkBadgingContract = new Button();
            this.lv_Positions = new ListView();
            this.ch_OpenDate = new ColumnHeader();
            this.ch_CloseDate = new ColumnHeader();
            this.ch_Position = new ColumnHeader();
            this.ch_Openings = new ColumnHeader();
            this.ch_Applicants = new ColumnHeader();
            this.ch_PosCodes = new ColumnHeader();
            this.b_AddQuestionnaire = new Button();
            this.b_LinkPolyContract = new Button();
            this.b_RemoveExam = new Button();
            this.b_EditExam = new Button();
            this.lv_Items = new ListView();
            this.ch_Name = new ColumnHeader();
            this.ch_ItemType = new ColumnHeader();
            this.ch_Positions = new ColumnHeader();
            this.p_Content.SuspendLayout();
            this.SuspendLayout();
            // 
            // p_Content
            // 
            resources.ApplyResources(this.p_Content, "p_Content");
            this.p_Content.Controls.Add(this.b_AddTPS);
            this.p_Content.Controls.Add(this.b_DefineNAICSGroups);
            this.p_Content.Controls.Add(this.c_ShowClosedPos);
            this.p_Content.Controls.Add(this.b_EditPosition);
            this.p_Content.Controls.Add(this.b_AddPosition);
            this.p_Content.Controls.Add(this.b_NAICSCodes);
            this.p_Content.Controls.Add(this.b_NAICS);
            this.p_Content.Controls.Add(this.b_NewQuestionnaire);
            this.p_Content.Controls.Add(this.b_LinkBadgingContract);
            this.p_Content.Controls.Add(this.lv_Positions);
            this.p_Content.Controls.Add(this.b_AddQuestionnaire);
            this.p_Content.Controls.Add(this.b_LinkPolyContract);
            this.p_Content.Controls.Add(this.b_RemoveExam);
            this.p_Content.Controls.Add(this.b_EditExam);
            this.p_Content.Controls.Add(this.lv_Items);
            this.p_Content.Name = "p_Content";
            // 
            // b_AddTPS
            // 
            resources.ApplyResources(this.b_AddTPS, "b_AddTPS");
            this.b_AddTPS.Name = "b_AddTPS";
            this.b_AddTPS.Click += new EventHandler(this.b_AddTPS_Click);
            // 
            // b_DefineNAICSGroups
            // 
            resources.ApplyResources(this.b_DefineNAICSGroups, "b_DefineNAICSGroups");
            this.b_DefineNAICSGroups.Name = "b_DefineNAICSGroups";
            this.b_DefineNAICSGroups.Click += new EventHandler(this.b_DefineNAICSGroups_Click);
            // 
            // c_ShowClosedPos
            // 
            resources.ApplyResources(this.c_ShowClosedPos, "c_ShowClosedPos");
            this.c_ShowClosedPos.Name = "c_ShowClosedPos";
            this.c_ShowClosedPos.UseVisualStyleBackColor = true;
            // 
            // b_EditPosition
            // 
            resources.ApplyResources(this.b_EditPosition, "b_EditPosition");
            this.b_EditPosition.Name = "b_EditPosition";
            this.b_EditPosition.Click += new EventHandler(this.b_EditPosition_Click);
            // 
            // b_AddPosition
            // 
            resources.ApplyResources(this.b_AddPosition, "b_AddPosition");
            this.b_AddPosition.Name = "b_AddPosition";
            this.b_AddPosition.Click += new EventHandler(this.b_AddPosition_Click);
            // 
            // b_NAICSCodes
            // 
            resources.ApplyResources(this.b_NAICSCodes, "b_NAICSCodes");
            this.b_NAICSCodes.Name = "b_NAICSCodes";
            this.b_NAICSCodes.Click += new EventHandler(this.b_NAICSCodes_Click);
            // 
            // b_NAICS
            // 
            resources.ApplyResources(this.b_NAICS, "b_NAICS");
            this.b_NAICS.Name = "b_NAICS";
            this.b_NAICS.Click += new EventHandler(this.b_NAICS_Click);
            // 
            // b_NewQuestionnaire
            // 
            resources.ApplyResources(this.b_NewQuestionnaire, "b_NewQuestionnaire");
            this.b_NewQuestionnaire.Name = "b_NewQuestionnaire";
            this.b_NewQuestionnaire.Click += new EventHandler(this.b_NewQuestionnaire_Click);
            // 
            // b_LinkBadgingContract
            // 
            resources.ApplyResources(this.b_LinkBadgingContract, "b_LinkBadgingContract");
            this.b_LinkBadgingContract.Name = "b_LinkBadgingContract";
            this.b_LinkBadgingContract.Click += new EventHandler(this.b_LinkBadgingContract_Click);
            // 
            // lv_Positions
            // 
            resources.ApplyResources(this.lv_Positions, "lv_Positions");
            this.lv_Positions.Columns.AddRange(new ColumnHeader[] {
                this.ch_OpenDate,
                this.ch_CloseDate,
                this.ch_Position,
                this.ch_Openings,
                this.ch_Applicants,
                this.ch_PosCodes});
            this.lv_Positions.FullRowSelect = true;
            this.lv_Positions.MultiSelect = false;
            this.lv_Positions.Name = "lv_Positions";
            this.lv_Positions.UseCompatibleStateImageBehavior = false;
            this.lv_Positions.View = View.Details;
            this.lv_Positions.DoubleClick += new EventHandler(this.lv_Positions_DoubleClick);
            // 
            // ch_OpenDate
            // 
            resources.ApplyResources(this.ch_OpenDate, "ch_OpenDate");
            // 
            // ch_CloseDate
            // 
            resources.ApplyResources(this.ch_CloseDate, "ch_CloseDate");
            // 
            // ch_Position
            // 
            resources.ApplyResources(this.ch_Position, "ch_Position");
            // 
            // ch_Openings
            // 
            resources.ApplyResources(this.ch_Openings, "ch_Openings");
            // 
            // ch_Applicants
            // 
            resources.ApplyResources(this.ch_Applicants, "ch_Applicants");
            // 
            // ch_PosCodes
            // 
            resources.ApplyResources(this.ch_PosCodes, "ch_PosCodes");
            // 
            // b_AddQuestionnaire
            // 
            resources.ApplyResources(this.b_AddQuestionnaire, "b_AddQuestionnaire");
            this.b_AddQuestionnaire.Name = "b_AddQuestionnaire";
            this.b_AddQuestionnaire.Click += new EventHandler(this.b_AddQuestionnaire_Click);
            // 
            // b_LinkPolyContract
            // 
            resources.ApplyResources(this.b_LinkPolyContract, "b_LinkPolyContract");
            this.b_LinkPolyContract.Name = "b_LinkPolyContract";
            this.b_LinkPolyContract.Click += new EventHandler(this.b_LinkPolyContract_Click);
            // 
            // b_RemoveExam
            // 
            resources.ApplyResources(this.b_RemoveExam, "b_RemoveExam");
            this.b_RemoveExam.Name = "b_RemoveExam";
            this.b_RemoveExam.Click += new EventHandler(this.b_RemoveExam_Click);
            // 
            // b_EditExam
            // 
            resources.ApplyResources(this.b_EditExam, "b_EditExam");
            this.b_EditExam.Name = "b_EditExam";
            this.b_EditExam.Click += new EventHandler(this.b_EditExam_Click);
            // 
            // lv_Items
            // 
            resources.ApplyResources(this.lv_Items, "lv_Items");
            this.lv_Items.Columns.AddRange(new ColumnHeader[] {
                this.ch_Name,
                this.ch_ItemType,
                this.ch_Positions});
            this.lv_Items.FullRowSelect = true;
            this.lv_Items.MultiSelect = false;
            this.lv_Items.Name = "lv_Items";
            this.lv_Items.UseCompatibleStateImageBehavior = false;
            this.lv_Items.View = View.Details;
            this.lv_Items.DoubleClick += new EventHandler(this.lv_Items_DoubleClick);
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // ch_ItemType
            // 
            resources.ApplyResources(this.ch_ItemType, "ch_ItemType");
            // 
            // ch_Positions
            // 
            resources.ApplyResources(this.ch_Positions, "ch_Positions");
            // 
            // CAContract
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.p_Content);
            this.Name = "CAContract";
            this.p_Content.ResumeLayout(false);
            this.p_Content.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
