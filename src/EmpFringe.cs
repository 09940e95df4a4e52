/*
 * Keeps extra typed values ("fringes") for an owner record and builds the WinForms editors for
 * them. LoadFringeTypes reads definitions from empfringetypes, CreateFringes sets the owner and
 * overlays stored values from empfringes, and CreateGroupDependencies nests grouped fringes under
 * their group fringe. SetupFringe places controls whose Tag is the fringe they edit, and the event
 * handlers write through the value properties, which keep HasValue and Changed current. Save then
 * walks each tree, children first, and inserts, updates or deletes rows. For employee owners it
 * also writes a history entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Net.Mail;


namespace HQ
{
    /// <summary>
    /// One instance is a type definition (name, help text, value type, group) and, once an owner is
    /// set and a stored row applied, that owner's value. Group-type instances hold their child
    /// fringes in Elements.
    /// </summary>
    public class EmpFringe
    {
        /// <summary>
        /// Set by the row constructor and used by LoadEnums and the document dialogs.
        /// </summary>
        private ConnMgr      mConnMgr;

        /// <summary>
        /// Owner kind and key; both are set by SetOwner or read back from a stored row in Update.
        /// </summary>
        private PrimaryKey.EOwner   mOwner;
        private PrimaryKey          mOwnerKey;
        /// <summary>
        /// Set by the value setters and cleared by Save once the row is written or deleted.
        /// </summary>
        private bool                mChanged;
        /// <summary>
        /// Key of the stored empfringes row; null means no row exists yet, which is what New
        /// reports.
        /// </summary>
        private PrimaryKey          mFringeKey;
        private string              mName;
        private string              mHelpText;
        private EFringeTypes        mFringeType;
        private EFringeSystem       mFringeSystem;
        /// <summary>
        /// Key of the empfringes type row; stored rows and group membership are matched against it.
        /// </summary>
        private PrimaryKey          mFringeTypeKey;

        /// <summary>
        /// Tells Save whether a value exists; a stored fringe whose flag is false has its row
        /// deleted.
        /// </summary>
        private bool                mHasValue;
        /// <summary>
        /// Text form of the value; the typed setters and Update refresh it alongside the typed
        /// field.
        /// </summary>
        private string              mValue_String;
        private bool                mValue_Bool;
        private decimal             mValue_Number;
        private DateTime            mValue_DateTime;
        private PrimaryKey          mValue_Ref;

        /// <summary>
        /// Type key of the parent group fringe, read from FringeGroup; null keeps the fringe at
        /// root level.
        /// </summary>
        private PrimaryKey          mGroupKey;
        /// <summary>
        /// Child fringes of a group, created lazily by Add; stays null for fringes with no
        /// children.
        /// </summary>
        private List<EmpFringe>     mElements;
        /// <summary>
        /// Allowed options of an enumeration fringe, filled by LoadEnums; null for other types.
        /// </summary>
        private List<PKValue<string>> mEnums;

        /// <summary>
        /// Bit set of the record kinds a type applies to, tested with (flags &amp; system) != 0.
        /// For example, eEmployee|eClient is 0x05 and selects types flagged for either kind. A zero
        /// value shares no bit, so it passes none of these tests.
        /// </summary>
        [Flags]
        public enum EFringeSystem
        {
            eUniversal = 0,
            eEmployee  = 0x01,
            eApplicant = 0x02,
            eClient    = 0x04,
            eContact   = 0x08
        }

        /// <summary>
        /// Stored as an int in the FringeType column. Update, Save, the Value_String getter and the
        /// UI each switch on it to pick a column, parameter, text form or control.
        /// </summary>
        public enum EFringeTypes
        {
            eUnknown     = 0,
            eBoolean     = 1,

            eString      = 10,
            eNumber      = 11,
            eURL         = 12,

            eDate        = 20,
            eDateTime    = 21,

            eEnumeration = 50,
            eDocument    = 51,

            eFringeGroup = 90
        }

        /// <summary>
        /// Gives the localized display name of a type; any value outside the listed cases returns
        /// the literal "&lt;unknown&gt;".
        /// </summary>
        public static string FringeTypes(EFringeTypes inType)
        {
            switch (inType)
            {
                case EFringeTypes.eUnknown:     return EmployeeLocalization.s_FringeUnknown;
                case EFringeTypes.eBoolean:     return EmployeeLocalization.s_FringeBool;

                case EFringeTypes.eString:      return EmployeeLocalization.s_FringeString;
                case EFringeTypes.eURL:			return EmployeeLocalization.s_FringeURL;
                case EFringeTypes.eNumber:      return EmployeeLocalization.s_FringeNumber;

                case EFringeTypes.eDate:        return EmployeeLocalization.s_FringeDate;
                case EFringeTypes.eDateTime:    return EmployeeLocalization.s_FringeDateTime;

                case EFringeTypes.eEnumeration: return EmployeeLocalization.s_FringeEnum;
                case EFringeTypes.eDocument:    return EmployeeLocalization.s_FringeDoc;

                case EFringeTypes.eFringeGroup: return EmployeeLocalization.s_FringeGroup;
            }

            return "<unknown>";
        }

        /// <summary>
        /// Joins the names of the set bits with " &amp; " in a fixed order: applicants, employees,
        /// clients, contacts. The order does not follow bit value. For example, 0x07 gives
        /// "Applicants &amp; Employees &amp; Clients". Zero gives an empty string.
        /// </summary>
        public static string AppliesTo(EFringeSystem inSystem)
        {
            StringBuilder lRet = new StringBuilder();

            if ((inSystem & EFringeSystem.eApplicant) != 0)
            {
                if (lRet.Length > 0) lRet.Append(" & ");
                lRet.Append("Applicants");
            }

            if ((inSystem & EFringeSystem.eEmployee) != 0)
            {
                if (lRet.Length > 0) lRet.Append(" & ");
                lRet.Append("Employees");
            }

            if ((inSystem & EFringeSystem.eClient) != 0)
            {
                if (lRet.Length > 0) lRet.Append(" & ");
                lRet.Append("Clients");
            }

            if ((inSystem & EFringeSystem.eContact) != 0)
            {
                if (lRet.Length > 0) lRet.Append(" & ");
                lRet.Append("Contacts");
            }

            return lRet.ToString();
        }

        /// <summary>
        /// Deep-copies each fringe, keeping the owner, stored key and value it already has.
        /// </summary>
        public static List<EmpFringe> Clone(List<EmpFringe> inFringes)
        {
            List<EmpFringe> lRet = new List<EmpFringe>(inFringes.Count);

            foreach (EmpFringe lFringe in inFringes)
            {
                EmpFringe lClone = lFringe.Clone();

                lRet.Add(lClone);
            }

            return lRet;
        }

        /// <summary>
        /// Like the plain Clone, but stamps the new owner on each copy. Only the top-level copies
        /// get it; copies inside Elements keep the source's owner.
        /// </summary>
        public static List<EmpFringe> Clone(List<EmpFringe> inFringes, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            List<EmpFringe> lRet = new List<EmpFringe>(inFringes.Count);

            foreach (EmpFringe lFringe in inFringes)
            {
                EmpFringe lClone = lFringe.Clone();
                lClone.SetOwner(inOwner, inOwnerKey);

                lRet.Add(lClone);
            }

            return lRet;
        }

        /// <summary>
        /// Loads the non-deprecated types that share a bit with inSystem, sorted by Descr. Each one
        /// becomes an ownerless fringe with no value and no stored key.
        /// </summary>
        public static List<EmpFringe> LoadFringeTypes(ConnMgr inConnMgr, EFringeSystem inSystem)
        {
            const string kSQL = "SELECT PK_Index, FringeSystem,Descr, FringeGroup, FringeType, empfringetypes.PK_Index AS FringeTypeKey, HelpText FROM empfringetypes WHERE Deprecated=@Deprecated AND (FringeSystem & @FringeSystem)<>0 ORDER BY Descr";
            Query lQuery = new Query(inConnMgr, kSQL, "empfringetypes");
            lQuery.AddInputParameter("@Deprecated", false);
            lQuery.AddInputParameter("@FringeSystem", (int)inSystem);
            DataTable lTable = lQuery.Run(); lQuery.Close();

            // Runs CTranslator over the Descr and HelpText columns before any row is turned into a
            // fringe.
            CTranslator.TranslateTable(inConnMgr, lTable, new List<string>() { "Descr", "HelpText" }, PrimaryKey.EOwner.eEmpFringeType, CLang.Default);


            List<EmpFringe> lRet = new List<EmpFringe>(lTable.Rows.Count);

            foreach (DataRow lRow in lTable.Rows)
            {
                // Repeats the SQL bit test in memory on the byte column. For example, a row with
                // 0x03 against eClient (0x04) gives 0 and is skipped.
                if (((byte)lRow["FringeSystem"] & (int)inSystem) != 0)
                {
                    // The fringe can apply, lets add it ...

                    EmpFringe lFringe = new EmpFringe(inConnMgr, lRow);
                    lRet.Add(lFringe);
                }
            }

            return lRet;
        }

        /// <summary>
        /// Always starts from freshly loaded definitions, so they can be changed in place without
        /// cloning.
        /// </summary>
        public static List<EmpFringe> LoadFringes(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, EFringeSystem inSystem)
        {
            // First create a list of the fringe types

            List<EmpFringe> lFringes = LoadFringeTypes(inConnMgr, inSystem);

            // With no owner key there are no stored values to read, so only the grouping step
            // runs.
            if (inOwnerKey == null)
            {
                // Here we just need to group the fringes to create the group dependencies ...

                return CreateGroupDependencies(inConnMgr, lFringes);
            }

            return CreateFringes(inConnMgr, inOwner, inOwnerKey, lFringes, false);
        }

        /// <summary>
        /// Gives an owner its fringes. With inCloneFringes the caller's list is left untouched and
        /// clones are filled; without it, the passed objects are themselves given the owner and
        /// values. Only top-level entries are matched against rows, so values reach children only
        /// if the list passed in is still flat. Grouping runs last and may return a new root list.
        /// </summary>
        public static List<EmpFringe> CreateFringes(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, List<EmpFringe> inFringes, bool inCloneFringes)
        {
            List<EmpFringe> lFringes = inFringes;

            if (inCloneFringes)
            {
                lFringes = Clone(inFringes, inOwner, inOwnerKey);
            }
            else
            {
                foreach (EmpFringe lFringe in inFringes)
                {
                    lFringe.SetOwner(inOwner, inOwnerKey);
                }
            }

            // FK_Employees holds the owner key for every owner kind; the Owner column tells the
            // kinds apart.
            const string kSQL = "SELECT * FROM empfringes WHERE FK_Employees=@OwnerKey AND Owner=@Owner";
            Query lQuery = new Query(inConnMgr, kSQL, "empfringes");
            lQuery.AddInputParameter("@Owner", (int)inOwner);
            lQuery.AddInputParameter("@OwnerKey", inOwnerKey);
            DataTable lTable = lQuery.Run(); lQuery.Close();

            foreach (EmpFringe lFringe in lFringes)
            {
                foreach (DataRow lRow in lTable.Rows)
                {
                    // The break keeps only the first stored row found for each type.
                    if (lFringe.FringeTypeKey == (long)lRow["FK_EmpFringeTypes"])
                    {
                        lFringe.Update(inConnMgr, lRow);
                        break;
                    }
                }
            }

            // Now lets create the group dependencies ...

            lFringes = CreateGroupDependencies(inConnMgr, lFringes);

            return lFringes;
        }

        /// <summary>
        /// Pairs one owner key, held by the PKItem base as Key, with that owner's fringe tree.
        /// </summary>
        public class FringeRes : PKItem
        {
            public FringeRes(PrimaryKey inOwnerKey, List<EmpFringe> inFringes) : base(inOwnerKey)
            {
                Fringe = inFringes;
            }

            public List<EmpFringe> Fringe { get; set; }
        }

        /// <summary>
        /// Batch form of CreateFringes. One query reads the stored rows of every listed owner. Each
        /// owner then gets its own clones of inFringes, so the templates are never changed. The
        /// cost grows as owners × fringes × rows.
        /// </summary>
        public static List<FringeRes> CreateFringes(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, List<PrimaryKey> inOwnerKeys, List<EmpFringe> inFringes)
        {
            List<FringeRes> lRet = new List<FringeRes>();

            // A null or empty key list returns an empty result without querying.
            if (inOwnerKeys == null || inOwnerKeys.Count == 0) return lRet;

            // We need to load the full fringe information for all the compliance types and categories ...

            string lSQL = "SELECT * FROM empfringes WHERE Owner=@Owner AND FK_Employees IN " + PrimaryKey.BuildList(inOwnerKeys, false);
            Query lQuery = new Query(inConnMgr, lSQL, "empfringes");
            lQuery.AddInputParameter("@Owner", (int)inOwner);
            DataTable lTable = lQuery.Run(); lQuery.Close();

            foreach (PrimaryKey lKey in inOwnerKeys)
            {
                FringeRes lRes = new FringeRes(lKey, Clone(inFringes, inOwner, lKey));
                lRet.Add(lRes);

                foreach (EmpFringe lFringe in lRes.Fringe)
                {
                    foreach (DataRow lRow in lTable.Rows)
                    {
                        // Skips rows that belong to another owner in the shared result table.
                        if (lRes.Key != (long)lRow["FK_Employees"]) continue;

                        if (lFringe.FringeTypeKey == (long)lRow["FK_EmpFringeTypes"])
                        {
                            lFringe.Update(inConnMgr, lRow);
                            break;
                        }
                    }
                }

                // Grouping runs per owner on that owner's clones, so groups are never shared
                // between owners.
                lRes.Fringe = CreateGroupDependencies(inConnMgr, lRes.Fringe);
            }


            return lRet;
        }

        /// <summary>
        /// Nests fringes under the group fringe whose type key equals their GroupKey. Fringes
        /// without a GroupKey, usually the groups themselves, stay at root in input order. Children
        /// are appended to the group's Elements. A group missing from the list is read from
        /// empfringetypes and placed at root where its first child stood.
        /// </summary>
        public static List<EmpFringe> CreateGroupDependencies(ConnMgr inConnMgr, List<EmpFringe> inFringes)
        {
            List<EmpFringe> lGroups = new List<EmpFringe>();

            // First find the group objects ...

            foreach (EmpFringe lFringe in inFringes)
            {
                if (lFringe.Type == EFringeTypes.eFringeGroup)
                {
                    lGroups.Add(lFringe);
                }
            }

            // When the list holds no group fringe, it is returned as is, even if some entries
            // carry a GroupKey.
            if (lGroups.Count == 0)
            {
                // There are no groups for any of the fringes,
                // so we just need to return ...

                return inFringes;
            }

            // Now create a new root level collection and
            // start associating all items with a group to the group ...

            List<EmpFringe> lRoot = new List<EmpFringe>();

            foreach (EmpFringe lFringe in inFringes)
            {
                if (lFringe.GroupKey == null)
                {
                    lRoot.Add(lFringe);
                    continue;
                }

                // Here we need to find the group ...

                bool lFound = false;

                foreach (EmpFringe lGroup in lGroups)
                {
                    if (lGroup.mFringeTypeKey == lFringe.GroupKey)
                    {
                        // This is the group ...

                        lGroup.Add(lFringe);

                        lFound = true;
                        break;
                    }
                }

                // The group was not loaded with the list, for instance because its FringeSystem
                // shares no bit with the one requested.
                if (!lFound)
                {
                    // Here we need to add the group to the root level
                    // and all the other fringes in this group are added as well ...

                    const string kSQL = "SELECT Descr, FringeType, empfringetypes.PK_Index AS FringeTypeKey, FringeGroup, HelpText, FringeSystem FROM empfringetypes WHERE empfringetypes.PK_Index=@GroupKey";
                    Query lQuery = new Query(inConnMgr, kSQL, "empfringetypes");
                    lQuery.AddInputParameter("@GroupKey", lFringe.GroupKey);
                    DataTable lTable = lQuery.Run(); lQuery.Close();

                    // A fetched group gets no owner or value; Save never writes group fringes
                    // anyway.
                    if (lTable.Rows.Count == 1)
                    {
                        EmpFringe lGroup = new EmpFringe(inConnMgr, lTable.Rows[0]);
                        lGroup.Add(lFringe);

                        // Registering the fetched group lets later siblings with the same GroupKey
                        // find it instead of querying again.
                        lGroups.Add(lGroup);
                        lRoot.Add(lGroup);
                    }
                    else
                    {
                        // Without exactly one matching type row, the fringe stays at root level.
                        lRoot.Add(lFringe);
                    }
                }
            }

            return lRoot;
        }

        /// <summary>
        /// Depth-first search by type key. The first match in list order wins, a matching group is
        /// returned without searching its children, and null means no fringe in the tree has that
        /// key.
        /// </summary>
        public static EmpFringe FindFringe(List<EmpFringe> inFringes, PrimaryKey inFringeTypeKey)
        {
            foreach (EmpFringe lFringe in inFringes)
            {
                if (lFringe.FringeTypeKey == inFringeTypeKey)
                {
                    return lFringe;
                }
                else if (lFringe.Elements != null && lFringe.Elements.Count > 0)
                {
                    EmpFringe lRet = FindFringe(lFringe.Elements, inFringeTypeKey);
                    if (lRet != null)
                    {
                        return lRet;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a definition from an empfringetypes row, with no owner and no FringeKey, so New
        /// is true. FringeSystem must unbox as a byte and FringeType as an int; any other column
        /// type throws InvalidCastException.
        /// </summary>
        private EmpFringe(ConnMgr inConnMgr, DataRow inRow)
        {
            mConnMgr       = inConnMgr;
            mOwner         = PrimaryKey.EOwner.eUnknown;
            mOwnerKey      = null;

            mName          = inRow["Descr"] as string;
            mHelpText      = inRow["HelpText"] as string;
            mFringeSystem  = (EFringeSystem)(byte)       inRow["FringeSystem"];
            mFringeType    = (EFringeTypes)(int)         inRow["FringeType"];
            mFringeTypeKey = new PrimaryKey(inRow, "FringeTypeKey", PrimaryKey.EOwner.eUnknown);
            if (inRow.IsNull("FringeGroup") == false)
            {
                mGroupKey = new PrimaryKey(inRow, "FringeGroup", PrimaryKey.EOwner.eUnknown);
            }

            // Enumeration types load their options at once, which costs one query per enumeration
            // type.
            if (mFringeType == EFringeTypes.eEnumeration)
            {
                LoadEnums();
            }
        }

        /// <summary>
        /// Copy used by Clone. It copies definition, owner, stored key, value and the Changed flag.
        /// Elements and Enums are rebuilt item by item, so edits to the copy's lists do not reach
        /// the source.
        /// </summary>
        private EmpFringe(EmpFringe inFringe)
        {
            mChanged       = inFringe.mChanged;

            mFringeKey     = inFringe.mFringeKey;
            mOwner         = inFringe.mOwner;
            mOwnerKey      = inFringe.mOwnerKey;
            mName          = inFringe.mName;
            mFringeTypeKey = inFringe.mFringeTypeKey;
            mFringeType    = inFringe.mFringeType;
            mFringeSystem  = inFringe.mFringeSystem;

            mHasValue      = inFringe.mHasValue;
            mValue_String  = inFringe.mValue_String;
            mValue_Bool    = inFringe.mValue_Bool;
            mValue_Number  = inFringe.mValue_Number;
            mValue_DateTime = inFringe.mValue_DateTime;
            mValue_Ref     = inFringe.mValue_Ref;

            mGroupKey      = inFringe.mGroupKey;
            if (inFringe.mElements != null)
            {
                mElements = new List<EmpFringe>(inFringe.mElements.Count);
                foreach (EmpFringe lOld in inFringe.mElements)
                {
                    mElements.Add(lOld.Clone());
                }
            }

            if (inFringe.mEnums != null)
            {
                mEnums = new List<PKValue<string>>(inFringe.mEnums.Count);
                foreach (PKValue<string> lOld in inFringe.mEnums)
                {
                    mEnums.Add(new PKValue<string>(lOld));
                }
            }
        }

        /// <summary>
        /// Sets the owner of this object only, not of its Elements.
        /// </summary>
        public void SetOwner(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            mOwner = inOwner;
            mOwnerKey = inOwnerKey;
        }

        private EmpFringe Clone()
        {
            return new EmpFringe(this);
        }

        /// <summary>
        /// Applies a stored empfringes row: owner, row key, and the value column that matches the
        /// type. When that column is null, the method returns with HasValue false and leaves the
        /// old typed fields as they were. Group and unknown types read no value and keep their
        /// HasValue.
        /// </summary>
        private void Update(ConnMgr inConnMgr, DataRow inRow)
        {
            mOwner = (PrimaryKey.EOwner)(int)inRow["Owner"];
            mOwnerKey = new PrimaryKey(inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);

            // Group fringes never take a row key, so they stay New.
            if (mFringeType != EFringeTypes.eFringeGroup && inRow.IsNull("PK_Index") == false)
            {
                mFringeKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
            }

            switch (mFringeType)
            {
                case EFringeTypes.eString:
                case EFringeTypes.eURL:
                    mHasValue = inRow.IsNull("Value_String") == false;
                    if (mHasValue == false) return;
                    mValue_String = inRow["Value_String"] as string;
                    break;

                case EFringeTypes.eBoolean:
                    mHasValue = inRow.IsNull("Value_Bool") == false;
                    if (mHasValue == false) return;
                    mValue_Bool = Query.ExtractBool(inRow, "Value_Bool");
                    // Holds bool.ToString() text; the Value_String getter builds localized yes/no
                    // text for booleans instead.
                    mValue_String = mValue_Bool.ToString();
                    break;

                case EFringeTypes.eNumber:
                    mHasValue = inRow.IsNull("Value_Number") == false;
                    if (mHasValue == false) return;
                    mValue_Number = (decimal)inRow["Value_Number"];
                    mValue_String = mValue_Number.ToString();
                    break;

                case EFringeTypes.eDocument:
                    mValue_Ref = inRow.IsNull("Value_Ref") ? null : new PrimaryKey(inRow, "Value_Ref", PrimaryKey.EOwner.eUnknown);
                    mHasValue = mValue_Ref != null;
                    if (mHasValue == false) return;

                    // Looks up the referenced document's file name for display. If exactly one row
                    // is not found, the text keeps its previous content.
                    string kSQL = "SELECT FileName FROM documents WHERE " + PrimaryKey.WhereClause;
                    Query lQuery = new Query(inConnMgr, kSQL, "documents");
                    mValue_Ref.AddWhereParms(lQuery);
                    DataTable lTable = lQuery.Run(); lQuery.Close();
                    if (lTable.Rows.Count == 1)
                    {
                        mValue_String = lTable.Rows[0]["FileName"] as string;
                    }
                    break;

                case EFringeTypes.eEnumeration:
                    mValue_Ref = inRow.IsNull("Value_Ref") ? null : new PrimaryKey(inRow, "Value_Ref", PrimaryKey.EOwner.eUnknown);
                    mHasValue = mValue_Ref != null;
                    if (mHasValue == false) return;

                    // The stored key must match a loaded option, since Value_Enum returns null
                    // when none does.
                    mValue_String = Value_Enum.Value;
                    break;

                case EFringeTypes.eDate:
                case EFringeTypes.eDateTime:
                    mHasValue = inRow.IsNull("Value_DateTime") == false;
                    if (mHasValue)
                    {
                        mValue_DateTime = (DateTime)inRow["Value_DateTime"];
                        // Date types keep only the short date text; date-time keeps
                        // DateTime.ToString() in the current culture.
                        mValue_String = mFringeType == EFringeTypes.eDate ? mValue_DateTime.ToShortDateString() : mValue_DateTime.ToString();
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the options of this enumeration type through mConnMgr and FringeTypeKey, so it can
        /// only run after the constructor has set both. It is called last for that reason. Rows are
        /// sorted by Value in SQL before translation, so translated texts may not be in
        /// alphabetical order.
        /// </summary>
        private void LoadEnums()
        {
            const string kSQL = "SELECT * FROM empfringeenums WHERE FK_EmpFringeTypes=@FK_EmpFringeTypes ORDER BY Value";
            Query lQuery = new Query(mConnMgr, kSQL, "empfringeenums");
            lQuery.AddInputParameter("@FK_EmpFringeTypes", FringeTypeKey);
            DataTable lTable = lQuery.Run(); lQuery.Close();

            CTranslator.TranslateTable(mConnMgr, lTable, new List<string>() { "Value" }, PrimaryKey.EOwner.eFringeEnum, CLang.Default);


            mEnums = new List<PKValue<string>>(lTable.Rows.Count);
            foreach (DataRow lRow in lTable.Rows)
            {
                // Each option pairs the row's key with its translated Value text.
                mEnums.Add(new PKValue<string>(lRow, "Value"));
            }
        }

        /// <summary>
        /// A null list is ignored; each entry saves itself and then, recursively, its children.
        /// </summary>
        public static void Save(ConnMgr inConnMgr, List<EmpFringe> inFringe)
        {
            if (inFringe == null) return;
            foreach (EmpFringe lFringe in inFringe)
            {
                lFringe.Save(inConnMgr);
            }
        }

        /// <summary>
        /// Entry point with an empty history path. Any exception is caught and dropped, so a
        /// failure ends the save of this fringe's tree without reaching the caller.
        /// </summary>
        public void Save(ConnMgr inConnMgr)
        {
            try
            {
                Save(inConnMgr, "");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves children first, passing a path of group names joined with "/", for example
        /// "Group/Sub", which is used only in history text. Then it decides: a stored, unchanged
        /// fringe does nothing; a new fringe without a value does nothing; a stored fringe without
        /// a value is deleted; anything else is inserted or updated.
        /// </summary>
        private void Save(ConnMgr inConnMgr, string inPath)
        {
            if (mElements != null && mElements.Count > 0)
            {
                foreach (EmpFringe lFringe in mElements)
                {
                    lFringe.Save(inConnMgr, inPath.Length == 0 ? Name : inPath + "/" + Name);
                }
            }

            if (New == false && Changed == false) return;
            // A new fringe with a value is inserted even if Changed is false.
            if (New && HasValue == false) return;

            // Reached only for stored fringes, so mFringeKey is set for the WHERE clause.
            if (HasValue == false)
            {
                // We need to delete the fringe ..
                string kSQL = "DELETE FROM empfringes WHERE " + PrimaryKey.WhereClause;
                NonQuery lQuery = new NonQuery(inConnMgr, kSQL);
                mFringeKey.AddWhereParms(lQuery);
                lQuery.Run(); lQuery.Close();

                if (mOwner == PrimaryKey.EOwner.eEmployee)
                {
                    string lPath = "";
                    if (inPath != null && inPath.Length > 0)
                    {
                        lPath = inPath + "/";
                    }
                    lPath += Name;

                    Employee.AddHistoryEntry(mOwnerKey, inConnMgr, Employee.EEvents.eComment, "Removed Other Value", lPath);
                }

                // Dropping the key makes the fringe New again, so a later value leads to an
                // INSERT.
                mFringeKey = null;
                mChanged = false;
                return;
            }

            // One SET clause serves both statements; only the update adds the row key's WHERE
            // clause.
            string lSQL = New ? "INSERT " : "UPDATE ";
            lSQL += "empfringes SET Owner=@Owner, FK_Employees=@OwnerKey, FK_EmpFringeTypes=@FK_EmpFringeTypes, ";

            switch (Type)
            {
                case EFringeTypes.eBoolean:        lSQL += "Value_Bool=@Value";      break;
                case EFringeTypes.eNumber:         lSQL += "Value_Number=@Value";    break;
                case EFringeTypes.eString:         lSQL += "Value_String=@Value";    break;
                case EFringeTypes.eURL:            lSQL += "Value_String=@Value";    break;
                case EFringeTypes.eDate:           lSQL += "Value_DateTime=@Value";  break;
                case EFringeTypes.eDateTime:       lSQL += "Value_DateTime=@Value";  break;
                case EFringeTypes.eDocument:       lSQL += "Value_Ref=@Value";       break;
                case EFringeTypes.eEnumeration:    lSQL += "Value_Ref=@Value";       break;
                // Group and unknown types have no value column, so they return with Changed still
                // set.
                case EFringeTypes.eFringeGroup: return;
                case EFringeTypes.eUnknown:     return;
            }

            if (New == false) lSQL += " WHERE " + PrimaryKey.WhereClause;
            NonQuery lUpdate = new NonQuery(inConnMgr, lSQL);
            if (New == false) mFringeKey.AddWhereParms(lUpdate);

            lUpdate.AddInputParameter("@Owner",                  (int)mOwner);
            lUpdate.AddInputParameter("@OwnerKey",                    mOwnerKey);
            lUpdate.AddInputParameter("@FK_EmpFringeTypes",           mFringeTypeKey);

            switch (Type)
            {
                case EFringeTypes.eBoolean:        lUpdate.AddInputParameter("@Value",  Value_Bool);       break;
                case EFringeTypes.eNumber:         lUpdate.AddInputParameter("@Value",  Value_Number);     break;
                case EFringeTypes.eString:         lUpdate.AddInputParameter("@Value",  Value_String);     break;
                case EFringeTypes.eURL:            lUpdate.AddInputParameter("@Value",  Value_String);     break;
                case EFringeTypes.eDate:           lUpdate.AddInputParameter("@Value",  Value_DateTime);   break;
                case EFringeTypes.eDateTime:       lUpdate.AddInputParameter("@Value",  Value_DateTime);   break;
                case EFringeTypes.eDocument:       lUpdate.AddInputParameter("@Value",  Value_Ref);        break;
                case EFringeTypes.eEnumeration:    lUpdate.AddInputParameter("@Value",  Value_Ref);        break;
            }

            // The key Run returns becomes mFringeKey, which decides New on the next save.
            mFringeKey = lUpdate.Run(mFringeKey);
            lUpdate.Close();
            

            if (mOwner == PrimaryKey.EOwner.eEmployee)
            {
                string lPath = "";
                if (inPath != null && inPath.Length > 0)
                {
                    lPath = inPath + "/";
                }
                // The history text uses the Value_String getter, so booleans appear as localized
                // yes/no.
                lPath = lPath + Name + ": " + Value_String;

                Employee.AddHistoryEntry(mOwnerKey, inConnMgr, Employee.EEvents.eComment, New ? "Added Other Value" : "Udated Other Value", lPath);
            }

            mChanged = false;
        }

        /// <summary>
        /// The type's display name, used wherever the fringe is shown as text.
        /// </summary>
        public override string ToString()
        {
            return mName;
        }

        public bool Changed
        {
            get { return mChanged; }
            set { mChanged = value; }
        }

        /// <summary>
        /// True until a stored row key is applied by Update or returned by Save.
        /// </summary>
        public bool New
        {
            get { return mFringeKey == null; }
        }

        public string Name
        {
            get { return mName; }
        }
        public string HelpText
        {
            get { return mHelpText; }
        }

        public EFringeTypes Type
        {
            get { return mFringeType; }
        }

        public EFringeSystem FringeSystem
        {
            get { return mFringeSystem; }
        }

        public PrimaryKey FringeTypeKey
        {
            get { return mFringeTypeKey; }
        }

        public PrimaryKey FringeKey
        {
            get { return mFringeKey; }
        }

        public PrimaryKey GroupKey
        {
            get { return mGroupKey; }
        }

        /// <summary>
        /// The setter marks Changed only when the flag really flips; setting it false on a stored
        /// fringe makes the next Save delete its row.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return mHasValue;
            }
            set
            {
                if (mHasValue != value)
                {
                    Changed = true;
                    mHasValue = value;
                }
            }
        }

        /// <summary>
        /// The getter builds the display text from the typed field for each type. Booleans give
        /// localized yes/no, dates the short date, date-times the "g" pattern (short date plus
        /// short time), enumerations the matching option's text, and groups the literal "group".
        /// The setter always sets HasValue, even for "", and marks Changed only when the text
        /// differs. It does not touch any typed field, so it suits string and URL fringes.
        /// </summary>
        public string Value_String
        {
            get
            {
                switch (mFringeType)
                {
                    case EFringeTypes.eBoolean:
						return mValue_Bool ? EmployeeLocalization.s_Yes : EmployeeLocalization.s_No;

					case EFringeTypes.eDate:
                        // Return a date string ...
                        return mValue_DateTime.ToShortDateString();

					case EFringeTypes.eDateTime:
                        // Return a date time string ...
                        return mValue_DateTime.ToString("g");

					case EFringeTypes.eDocument:
                        return mValue_String;

					case EFringeTypes.eEnumeration:
                        // Return a enum string ...
                        return Value_Enum.Value;

					case EFringeTypes.eFringeGroup:
						return "group";

					case EFringeTypes.eNumber:
						return mValue_Number.ToString();

					case EFringeTypes.eString:
						return mValue_String;

					case EFringeTypes.eURL:
                        return mValue_String;
                }

                return mValue_String;
            }

            set
            {
                mHasValue = true;
                if (mValue_String != value)
                {
                    Changed = true;
                    mValue_String = value;
                }
            }
        }

        /// <summary>
        /// Changed is set only when the bool differs, even when HasValue goes from false to true;
        /// the text copy is refreshed with localized yes/no.
        /// </summary>
        public bool Value_Bool
        {
            get
            {
                return mValue_Bool;
            }

            set
            {
                mHasValue = true;
                if (mValue_Bool != value)
                {
                    Changed = true;
                    mValue_Bool = value;
                    mValue_String = mValue_Bool ? EmployeeLocalization.s_Yes : EmployeeLocalization.s_No;
                }
            }
        }

        /// <summary>
        /// As with Value_Bool, HasValue is always set and Changed only on a new number; the text
        /// uses the current culture.
        /// </summary>
        public decimal Value_Number
        {
            get
            {
                return mValue_Number;
            }
            set
            {
                mHasValue = true;
                if (mValue_Number != value)
                {
                    Changed = true;
                    mValue_Number = value;
                    mValue_String = mValue_Number.ToString();
                }
            }
        }

        /// <summary>
        /// Same pattern as Value_Number; the text uses DateTime.ToString() in the current culture.
        /// </summary>
        public DateTime Value_DateTime
        {
            get
            {
                return mValue_DateTime;
            }
            set
            {
                mHasValue = true;
                if (mValue_DateTime != value)
                {
                    Changed = true;
                    mValue_DateTime = value;
                    mValue_String = mValue_DateTime.ToString();
                }
            }
        }

        /// <summary>
        /// HasValue follows whether the key is null, and a new key blanks the text. SetValueRef
        /// keeps a description instead.
        /// </summary>
        public PrimaryKey Value_Ref
        {
            get
            {
                return mValue_Ref;
            }
            set
            {
                mHasValue = value != null;
                if (mValue_Ref != value)
                {
                    Changed = true;
                    mValue_Ref = value;
                    mValue_String = "";
                }
            }
        }

        /// <summary>
        /// Sets the key and its display text together without touching Changed.
        /// </summary>
        public void SetValueRef(PrimaryKey inValue, string inDescr)
        {
            mHasValue     = inValue != null;
            mValue_Ref    = inValue;
            mValue_String = inDescr;
        }

        public List<PKValue<string>> Enums
        {
            get
            {
                return mEnums;
            }
        }

        /// <summary>
        /// The getter searches Enums for the option whose key equals Value_Ref and returns null
        /// when there is no key or no match. The setter clears the value when given null, but only
        /// if one is set. Otherwise it stores the option's key and text when the key differs.
        /// Changed is set in both cases.
        /// </summary>
        public PKValue<string> Value_Enum
        {
            get
            {
                if (mValue_Ref == null) return null;
                foreach (PKValue<string> lEnum in mEnums)
                {
                    if (lEnum.Key == mValue_Ref)
                    {
                        return lEnum;
                    }
                }

                return null;
            }
            set
            {
                if (value == null)
                {
                    // We are setting this to zero ...
                    if (mValue_Ref != null)
                    {
                        Changed = true;
                        HasValue = false;
                        mValue_Ref = null;
                        mValue_String = "";
                    }
                }
                else if (mValue_Ref != value.Key)
                {
                    Changed = true;
                    HasValue = true;
                    mValue_Ref = value.Key;
                    mValue_String = value.Value;
                }
            }
        }

        /// <summary>
        /// Null for fringes without children.
        /// </summary>
        public List<EmpFringe> Elements
        {
            get { return mElements; }
        }

        /// <summary>
        /// Creates the list on first use; duplicates are not checked.
        /// </summary>
        public void Add(EmpFringe inFringe)
        {
            if (mElements == null) mElements = new List<EmpFringe>();
            mElements.Add(inFringe);
        }

        #region UI

        /// <summary>
        /// Refreshes every fringe in the list against every tab page.
        /// </summary>
        public static void UpdateFringe(List<EmpFringe> inFringe, TabControl inContainer)
        {
            // We need to go to all the tap pages and see if we can find the control we need to update ...
            foreach (TabPage lPage in inContainer.TabPages)
            {
                UpdateFringe(inFringe, lPage);
            }
        }

        /// <summary>
        /// Refreshes each fringe against one container's direct controls.
        /// </summary>
        public static void UpdateFringe(List<EmpFringe> inFringe, Control inContainer)
        {
            foreach (EmpFringe lFringe in inFringe)
            {
                UpdateFringe(lFringe, inContainer);
            }
        }

        /// <summary>
        /// Stops at the first page that reports a matching control.
        /// </summary>
        public static void UpdateFringe(EmpFringe inFringe, TabControl inContainer)
        {
            // We need to go to all the tap pages and see if we can find the control we need to update ...
            foreach (TabPage lPage in inContainer.TabPages)
            {
                if (UpdateFringe(inFringe, lPage)) return;
            }
        }

        /// <summary>
        /// Pushes a fringe's value into the direct child controls whose Tag fringe has the same
        /// FringeKey; nested containers are not searched. Each case casts to the control type it
        /// expects, so the Clear button sharing the Tag is skipped. Booleans update both radio
        /// buttons and keep looping; date, text and URL cases return at the first matching control.
        /// Enumeration, document and group cases return true without changing anything.
        /// </summary>
        public static bool UpdateFringe(EmpFringe inFringe, Control inContainer)
        {
            bool lRet = false;
            foreach (Control lControl in inContainer.Controls)
            {
                if (lControl.Tag == null) continue;

                EmpFringe lFringe = lControl.Tag as EmpFringe;
                if (lFringe == null) continue;

                if (inFringe.FringeKey != lFringe.FringeKey) continue;

                switch (lFringe.Type)
                {
                    case EFringeTypes.eBoolean:
                        RadioButton lRadioButton = lControl as RadioButton;
                        if (lRadioButton != null)
                        {
                            if (inFringe.HasValue == false)
                            {
                                lRadioButton.Checked = false;
                            }
                            else if (lControl.Text.CompareTo(EmployeeLocalization.s_Yes) == 0)
                            {
                                lRadioButton.Checked = inFringe.Value_Bool;
                            }
                            else
                            {
                                lRadioButton.Checked = !inFringe.Value_Bool;
                            }
                            lRet = true;
                        }
                        break;

                    case EFringeTypes.eDate:
                    case EFringeTypes.eDateTime:
                        DateTimePicker lDateTime = lControl as DateTimePicker;
                        if (lDateTime != null)
                        {
                            if (inFringe.HasValue == false)
                            {
                                lDateTime.Checked = false;
                            }
                            else
                            {
                                lDateTime.Value = inFringe.Value_DateTime;
                            }
                            return true;
                        }
                        break;

                    case EFringeTypes.eString:
                    case EFringeTypes.eNumber:
                        TextBox lText = lControl as TextBox;
                        if (lText != null)
                        {
                            if (inFringe.HasValue == false)
                            {
                                lText.Text = "";
                            }
                            else if (inFringe.Type == EFringeTypes.eString)
                            {
                                lText.Text = inFringe.Value_String;
                            }
                            else if (inFringe.Type == EFringeTypes.eNumber)
                            {
                                // Number boxes show Value_Number.ToString() rather than the cached
                                // text.
                                lText.Text = inFringe.Value_Number.ToString();
                            }
                            return true;
                        }
                        break;

                    case EFringeTypes.eURL:
                        RichTextBox lRich = lControl as RichTextBox;
                        if (lRich != null)
                        {
                            if (inFringe.HasValue == false)
                            {
                                lRich.Text = "";
                            }
                            else
                            {
                                lRich.Text = inFringe.Value_String;
                            }
                            return true;
                        }
                        break;

                    case EFringeTypes.eEnumeration:
                        return true;

                    case EFringeTypes.eDocument:
                        return true;

                    case EFringeTypes.eFringeGroup: return true;
                }
            }

            return lRet;
        }

        /// <summary>
        /// Rebuilds the tabs from scratch. Root fringes that are not groups go on an "Other" page,
        /// laid out from y=5. Each group gets its own page named after it, holding only its
        /// elements, laid out from y=0 and indented to x=10. A null list leaves no pages, and an
        /// empty "Other" page is removed at the end.
        /// </summary>
        public static void SetupFringe(List<EmpFringe> inFringe, TabControl inContainer)
        {
            inContainer.TabPages.Clear();

            if (inFringe == null) return;

            int lY = 5;

            TabPage lOtherPage = new TabPage("Other");
            inContainer.TabPages.Add(lOtherPage);

            foreach (EmpFringe lFringe in inFringe)
            {
                if (lFringe.Type == EFringeTypes.eFringeGroup)
                {
                    // Start a new page
                    TabPage lPage = new TabPage(lFringe.Name);

                    inContainer.TabPages.Add(lPage);
                    int lNewY = 0;
                    SetupFringe(lFringe.Elements, lPage, 10, ref lNewY);

                    continue;
                }

                SetupFringe(lFringe, lOtherPage, 10, ref lY);
            }

            if (lOtherPage.Controls.Count == 0)
            {
                inContainer.TabPages.Remove(lOtherPage);
            }
        }

        /// <summary>
        /// Flat layout on a single container, including group headers; existing controls are
        /// removed first.
        /// </summary>
        public static void SetupFringe(List<EmpFringe> inFringe, Control inContainer)
        {
            inContainer.Controls.Clear();

            int lY = 5;

            SetupFringe(inFringe, inContainer, 10, ref lY);
        }

        /// <summary>
        /// Lays out a list top to bottom through the shared y. A group's children have already
        /// advanced y, so 15 pixels of extra space follow each group.
        /// </summary>
        private static void SetupFringe(List<EmpFringe> inFringe, Control inContainer, int inX, ref int inY)
        {
            foreach (EmpFringe lFringe in inFringe)
            {
                SetupFringe(lFringe, inContainer, inX, ref inY);

                if (lFringe.Type == EFringeTypes.eFringeGroup)
                {
                    inY += 15;
                }
            }
        }

        /// <summary>
        /// Places one fringe at (inX, inY) and moves inY down past it. A group draws its name and
        /// then its children indented 20 pixels. Any other type draws its name, a right-aligned
        /// Clear button and the editor controls for its type to the right of the label. Every
        /// control except the name label gets the fringe as Tag; the handlers find their fringe and
        /// sibling controls through it.
        /// </summary>
        private static void SetupFringe(EmpFringe inFringe, Control inContainer, int inX, ref int inY)
        {
            Label lLabel = new Label();
            lLabel.Text = inFringe.Name;
            lLabel.Location = new Point(inX, inY);
            lLabel.AutoSize = true;
            inContainer.Controls.Add(lLabel);

            if (inFringe.Type == EFringeTypes.eFringeGroup)
            {
                inY += lLabel.Height;
                if (inFringe.Elements != null)
                {
                    SetupFringe(inFringe.Elements, inContainer, inX + 20, ref inY);
                }
            }
            else
            {
                // Editors start 10 pixels past the label; for example, a label 80 wide at x=10
                // puts them at x=100.
                inX += lLabel.Width + 10;

                // We need a clear button ...
                Button lClear = new Button();
                lClear.Tag = inFringe;
                lClear.Text = EmployeeLocalization.s_Clear;
                // Anchors Clear 5 pixels from the container's right edge; text editors stretch up
                // to 10 pixels before it.
                lClear.Location = new Point(inContainer.Width - lClear.Width - 5, inY);
                lClear.AutoSize = true;
                lClear.TabStop = false;
                lClear.Click += new EventHandler(Handle_Clear);
                inContainer.Controls.Add(lClear);

                switch (inFringe.Type)
                {
                    case EFringeTypes.eBoolean:
                        RadioButton lYes = new RadioButton();
                        lYes.Checked = inFringe.HasValue && inFringe.Value_Bool;
                        lYes.Tag = inFringe;
                        lYes.Text = EmployeeLocalization.s_Yes;
                        lYes.Location = new Point(inX, inY);
                        lYes.AutoSize = true;
                        // With AutoCheck off, only RadioButton_True and RadioButton_False change
                        // the check marks, so the Yes/No pair is kept in step by hand.
                        lYes.AutoCheck = false;
                        lYes.Click += new EventHandler(RadioButton_True);
                        inContainer.Controls.Add(lYes);

                        inX += lYes.Width + 10;

                        RadioButton lNo = new RadioButton();
                        lNo.Checked = inFringe.HasValue && inFringe.Value_Bool == false;
                        lNo.Tag = inFringe;
                        lNo.Text = EmployeeLocalization.s_No;
                        lNo.Location = new Point(inX, inY);
                        lNo.AutoSize = true;
                        lNo.AutoCheck = false;
                        lNo.Click += new EventHandler(RadioButton_False);
                        inContainer.Controls.Add(lNo);
                        break;


                    case EFringeTypes.eDate:
                    case EFringeTypes.eDateTime:
                        DateTimePicker lDate = new DateTimePicker();
                        lDate.Tag = inFringe;
                        lDate.Format = DateTimePickerFormat.Short;
                        // The picker's check box shows whether a value exists; it starts unchecked
                        // when there is none.
                        lDate.ShowCheckBox = true;
                        if (inFringe.HasValue)
                        {
                            lDate.Value = inFringe.Value_DateTime;
                        }
                        else
                        {
                            lDate.Checked = false;
                        }
                        lDate.Location = new Point(inX, inY);
                        // The value is set before ValueChanged is hooked, so filling the picker
                        // does not mark the fringe changed.
                        lDate.ValueChanged += DateTime_Changed;
                        inContainer.Controls.Add(lDate);

                        // Date-time fringes get a second time-only picker; DateTime_Changed joins
                        // the two pickers' parts.
                        if (inFringe.Type == EFringeTypes.eDateTime)
                        {
                            inX += lDate.Width + 10;

                            lDate = new DateTimePicker();
                            lDate.Tag = inFringe;
                            lDate.Format = DateTimePickerFormat.Time;
                            lDate.CustomFormat = "HH:mm";
                            lDate.ShowCheckBox = true;
                            if (inFringe.HasValue)
                            {
                                lDate.Value = inFringe.Value_DateTime;
                            }
                            else
                            {
                                lDate.Checked = false;
                            }
                            lDate.Location = new Point(inX, inY);
                            if (inFringe.Type == EFringeTypes.eDateTime)
                            {
                                lDate.ValueChanged += DateTime_Changed;
                            }
                            inContainer.Controls.Add(lDate);
                        }
                        break;


                    case EFringeTypes.eNumber:
                        TextBox lNumber = new TextBox();
                        lNumber.Tag = inFringe;
                        // A fringe with no stored row shows an empty box. Text is set before
                        // TextChanged is hooked, so filling it does not mark a change.
                        lNumber.Text = inFringe.FringeKey == null ? "" : inFringe.Value_String;
                        lNumber.Location = new Point(inX, inY);
                        lNumber.Width = lClear.Location.X - inX - 10;
                        lNumber.TextChanged += TextBox_Changed;
                        new DigitFilter((TextBoxBase)lNumber);
                        // The width is first fitted to the space before Clear and then capped at
                        // 50 pixels.
                        if (lNumber.Width > 50) lNumber.Width = 50;
                        inContainer.Controls.Add(lNumber);
                        break;

                    case EFringeTypes.eString:
                        TextBox lString = new TextBox();
                        lString.Tag = inFringe;
                        lString.Text = inFringe.FringeKey == null ? "" : inFringe.Value_String;
                        lString.Location = new Point(inX, inY);
                        lString.Width = lClear.Location.X - inX - 10;
                        lString.TextChanged += TextBox_Changed;
                        inContainer.Controls.Add(lString);
                        break;

                    case EFringeTypes.eURL:
                        RichTextBox lRich = new RichTextBox();

                        // A single-line rich box so URLs show as clickable links that
                        // rt_LinkClicked opens.
                        lRich.DetectUrls = true;
                        lRich.LinkClicked += rt_LinkClicked;
                        lRich.Multiline = false;
                        lRich.ShortcutsEnabled = true;
                        lRich.Tag = inFringe;
                        lRich.Text = inFringe.FringeKey == null ? "" : inFringe.Value_String;
                        lRich.Location = new Point(inX, inY);
                        lRich.Width = lClear.Location.X - inX - 10;
                        lRich.Height = 22;
                        lRich.TextChanged += TextBox_Changed;
                        inContainer.Controls.Add(lRich);
                        break;

                    case EFringeTypes.eDocument:
                        Button lButton = new Button();
                        lButton.Tag = inFringe;
                        lButton.Click += Button_SelectDocument;
                        lButton.Text = EmployeeLocalization.s_BtnSelect;
                        lButton.Location = new Point(inX, inY);
                        lButton.AutoSize = true;
                        inContainer.Controls.Add(lButton);

                        inX += lButton.Width + 10;

                        lButton = new Button();
                        // View is enabled only when a document is referenced;
                        // Button_SelectDocument enables it after a pick.
                        lButton.Enabled = inFringe.Value_Ref != null;
                        lButton.Tag = inFringe;
                        lButton.Click += Button_ViewDocument;
                        lButton.Text = EmployeeLocalization.s_BtnView;
                        lButton.Location = new Point(inX, inY);
                        lButton.AutoSize = true;
                        inContainer.Controls.Add(lButton);
                        
                        inX += lButton.Width + 10;


                        // Shows the document's file name; Handle_Clear and Button_SelectDocument
                        // find it by its Tag.
                        Label lLabel2 = new Label();
                        lLabel2.Tag = inFringe;
                        lLabel2.Text = inFringe.Value_String;
                        lLabel2.Location = new Point(inX, inY);
                        lLabel2.AutoSize = true;
                        inContainer.Controls.Add(lLabel2);
                        break;

                    case EFringeTypes.eEnumeration:
                        ComboBox lCombo = new ComboBox();
                        // The handler is attached before the stored option is selected, so that
                        // selection runs ComboBox_Enum, which marks a change only if the key
                        // differs.
                        lCombo.SelectedIndexChanged += ComboBox_Enum;
                        lCombo.Tag = inFringe;
                        // DropDownList allows only the listed options, never free text.
                        lCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                        lCombo.Location = new Point(inX, inY);
                        lCombo.AutoSize = true;
                        inContainer.Controls.Add(lCombo);

                        if (inFringe.Enums != null)
                        {
                            foreach (PKValue<string> lEnum in inFringe.Enums)
                            {
                                lCombo.Items.Add(lEnum);
                                if (inFringe.HasValue && lEnum.Key == inFringe.Value_Ref)
                                {
                                    lCombo.SelectedItem = lEnum;
                                }
                            }
                        }

                        // The drop-down shows at most 40 options at a time.
                        if (lCombo.Items.Count > 40)
                        {
                            lCombo.MaxDropDownItems = 40;
                        }
                        else
                        {
                            lCombo.MaxDropDownItems = lCombo.Items.Count;
                        }
                        break;
                }

                // Rows are spaced by the Clear button's height plus 5 pixels.
                inY += lClear.Height + 5;
            }
        }

        private static void rt_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Shell execute hands the link text to the system's default handler.
            Process.Start(new ProcessStartInfo(e.LinkText) { UseShellExecute = true });
        }

        /// <summary>
        /// Marks the fringe as having no value, then blanks the other controls in the same parent
        /// that share its Tag. The name label has no Tag, so only the document's file-name label is
        /// blanked.
        /// </summary>
        private static void Handle_Clear(object sender, EventArgs e)
        {
            EmpFringe lFringe = (EmpFringe)((Control)sender).Tag;
            lFringe.HasValue = false;

            foreach (Control lControl in ((Control)sender).Parent.Controls)
            {
                if (lControl.Tag == lFringe && lControl != sender)
                {
                    if (lControl is RadioButton)
                    {
                        ((RadioButton)lControl).Checked = false;
                    }
                    else if (lControl is TextBox)
                    {
                        ((TextBox)lControl).Text = "";
                    }
                    else if (lControl is Label)
                    {
                        ((Label)lControl).Text = "";
                    }
                    else if (lControl is ComboBox)
                    {
                        ((ComboBox)lControl).SelectedIndex = -1;
                    }
                    else if (lControl is DateTimePicker)
                    {
                        ((DateTimePicker)lControl).Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Stores true, checks this button by hand because AutoCheck is off, and unchecks the
        /// partner radio button.
        /// </summary>
        private static void RadioButton_True(object sender, EventArgs e)
        {
            EmpFringe lFringe = (EmpFringe)((Control)sender).Tag;

            lFringe.Value_Bool = true;
            ((RadioButton)sender).Checked = true;

            foreach (Control lControl in ((Control)sender).Parent.Controls)
            {
                if (lControl.Tag == lFringe && lControl != sender && lControl is RadioButton)
                {
                    ((RadioButton)lControl).Checked = false;
                }
            }
        }

        /// <summary>
        /// Mirror of RadioButton_True that stores false.
        /// </summary>
        private static void RadioButton_False(object sender, EventArgs e)
        {
            EmpFringe lFringe = (EmpFringe)((Control)sender).Tag;

            lFringe.Value_Bool = false;
            ((RadioButton)sender).Checked = true;

            foreach (Control lControl in ((Control)sender).Parent.Controls)
            {
                if (lControl.Tag == lFringe && lControl != sender && lControl is RadioButton)
                {
                    ((RadioButton)lControl).Checked = false;
                }
            }

        }

        /// <summary>
        /// For numbers, an empty box clears the value; otherwise decimal.Parse reads the text in
        /// the current culture and throws on text it cannot parse. String and URL boxes store their
        /// text as is, so an empty box still counts as a value.
        /// </summary>
        private static void TextBox_Changed(object sender, EventArgs e)
        {
            EmpFringe lFringe = (EmpFringe)((Control)sender).Tag;
            if (lFringe.Type == EFringeTypes.eNumber)
            {
                // Lets do this numeric ...
                Control lControl = (Control)sender;
                if (lControl.Text.Length == 0)
                {
                    lFringe.HasValue = false;
                }
                else
                {
                    lFringe.Value_Number = decimal.Parse(lControl.Text);
                }
            }
            else
            {
                lFringe.Value_String = ((Control)sender).Text;
            }
        }

        /// <summary>
        /// SelectedItem is null when nothing is selected, such as after Clear, and that clears the
        /// stored option.
        /// </summary>
        private static void ComboBox_Enum(object sender, EventArgs e)
        {
            EmpFringe lFringe = (EmpFringe)((Control)sender).Tag;

            lFringe.Value_Enum = (PKValue<string>)((ComboBox)sender).SelectedItem;
        }

        /// <summary>
        /// Rebuilds the value from every picker tagged with this fringe in the same parent. The
        /// date comes from the short picker and the time from the Time picker. For example, a
        /// chosen day plus a time picker at 14:30 gives that day at 14:30; a date-only fringe gets
        /// midnight. Checked is not read, so any change stores a value.
        /// </summary>
        public static void DateTime_Changed(object sender, EventArgs e)
        {
            EmpFringe lFringe = (EmpFringe)((Control)sender).Tag;

            DateTime lDate = DateTime.MinValue;
            TimeSpan lTime = TimeSpan.Zero;

            foreach (Control lControl in ((Control)sender).Parent.Controls)
            {
                if (lControl.Tag == lFringe && lControl is DateTimePicker)
                {
                    DateTimePicker lDT = (DateTimePicker)lControl;

                    if (lDT.Format == DateTimePickerFormat.Time)
                    {
                        lTime = lDT.Value.TimeOfDay;
                    }
                    else
                    {
                        lDate = lDT.Value;
                    }
                }
            }

            lFringe.Value_DateTime = lDate.Date.Add(lTime);
        }

        private static void Button_SelectDocument(object sender, EventArgs e)
        {
            EmpFringe lFringe = (EmpFringe)((Control)sender).Tag;

            // Opens the document dialog with the fringe's connection, name and owner.
            EditDocument lEdit = new EditDocument(lFringe.mConnMgr, EditDocument.kDocScanPathKey, lFringe.Name, lFringe.mOwner, lFringe.mOwnerKey);
            // Cancelling leaves the fringe and its controls untouched.
            if (lEdit.ShowDialog() == DialogResult.Cancel) return;
            lFringe.SetValueRef(lEdit.DocKey, lEdit.DocName);

            foreach (Control lControl in ((Control)sender).Parent.Controls)
            {
                if (lControl.Tag == lFringe && lControl != sender)
                {
                    if (lControl is Button)
                    {
                        // Enables the tagged buttons other than the sender, which includes View,
                        // and puts the chosen name in the tagged label.
                        lControl.Enabled = true;
                    }
                    else if (lControl is Label)
                    {
                        lControl.Text = lEdit.DocName;
                    }
                }
            }
        }

        private static void Button_ViewDocument(object sender, EventArgs e)
        {
            EmpFringe lFringe = (EmpFringe)((Control)sender).Tag;

            // Nothing to open when no document is referenced.
            if (lFringe.Value_Ref == null) return;
            Documents.ViewDocument(lFringe.mConnMgr, lFringe.Value_Ref);
        }

        #endregion
    }
}
