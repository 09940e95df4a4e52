/*
 * Lets a user edit one alternative-authorization condition as a row of three dependent drop-downs
 * plus a delete button: the owner type, the specific item of that type, and the test to apply to
 * it. Choosing a type fills the item list from a database query or the fringe tree, and choosing
 * an item fills the test list, with each level preselecting the value stored in the held
 * SAltAuthComp object. Any selection sets Changed, and reading Comp copies the current selections
 * back into that object. The New, Changed and Deleted flags let the hosting form decide whether to
 * insert, update or remove the condition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ.HR
{
    public partial class AltAuthPanel : UserControl
    {
        /// <summary>
        /// Connection handed to every query and fringe load; the panel only passes it on.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// The condition being edited; null at construction for a new row and replaced with a fresh
        /// subclass instance whenever the type changes while New is true.
        /// </summary>
        private AppProgress.SAltAuthComp mComp;

        /// <summary>
        /// Passing null for inComp makes a blank row; passing an existing condition loads it and
        /// locks its type.
        /// </summary>
        public AltAuthPanel(ConnMgr inConnMgr, AppProgress.SAltAuthComp inComp)
        {
            // Must run first: the combo boxes are created here, and SetupTypes and LoadData fill
            // them.
            InitializeComponent();

            mConnMgr = inConnMgr;
            mComp = inComp;

            // Set before SetupTypes and LoadData because the type-change handler reads New to
            // decide whether to replace mComp.
            New = inComp == null;

            SetupTypes();
            // A new row stays blank until the user picks a type, so there is nothing to preselect.
            if (mComp != null)
            {
                LoadData();
            }
        }

        /// <summary>
        /// Hidden from designer serialization so the designer never writes these runtime-only
        /// values into InitializeComponent.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool New { get; set; }

        /// <summary>
        /// Set by every selection handler and by delete; LoadData clears it after its own
        /// preselection so loading alone does not count as a change.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Changed { get; set; }

        /// <summary>
        /// Set only by b_Delete_Click; once true, Comp returns the object without copying the
        /// selections into it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Deleted { get; set; }

        /// <summary>
        /// Reading this writes the on-screen choices into mComp before returning it, so callers see
        /// the edited values, not the ones loaded.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AppProgress.SAltAuthComp Comp
        {
            get
            {
                // Unchanged or deleted rows return mComp untouched, so a row that was never edited
                // keeps its original key and test code.
                if ((Changed) && (!Deleted))
                {
                    // The selected item's Key becomes the owner key for whichever type is chosen.
                    mComp.mOwnerKey = ((PKListItem)cb_Item.SelectedItem).Key;
                    // Each branch casts cb_Action's selection to the list item type for that
                    // subclass's ETest enum; the casts match because the Setup*Operations method
                    // for the same type filled cb_Action with exactly that item type.
                    if (mComp is AppProgress.SAltAuthComp_Fringe)
                    {
                        ((AppProgress.SAltAuthComp_Fringe)mComp).mTestCode = ((PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>)cb_Action.SelectedItem).Data;
                    }
                    else if (mComp is AppProgress.SAltAuthComp_License)
                    {
                        ((AppProgress.SAltAuthComp_License)mComp).mTestCode = ((PKListItem<AppProgress.SAltAuthComp_License.ETest>)cb_Action.SelectedItem).Data;
                    }
                    else if (mComp is AppProgress.SAltAuthComp_Skill)
                    {
                        ((AppProgress.SAltAuthComp_Skill)mComp).mTestCode = ((PKListItem<AppProgress.SAltAuthComp_Skill.ETest>)cb_Action.SelectedItem).Data;
                    }
                    else if (mComp is AppProgress.SAltAuthComp_Class)
                    {
                        ((AppProgress.SAltAuthComp_Class)mComp).mTestCode = ((PKListItem<AppProgress.SAltAuthComp_Class.ETest>)cb_Action.SelectedItem).Data;
                    }
                    else if (mComp is AppProgress.SAltAuthComp_Auth)
                    {
                        ((AppProgress.SAltAuthComp_Auth)mComp).mTestCode = ((PKListItem<AppProgress.SAltAuthComp_Auth.ETest>)cb_Action.SelectedItem).Data;
                    }
                }
                // For a new row on which no type was ever chosen, mComp is still null here.
                return mComp;
            }
            set
            {
                // Assigning replaces the held object but does not reload the drop-downs.
                mComp = value;
            }
        }

        /// <summary>
        /// Selects the type entry whose Data equals mComp.mOwner. Setting SelectedItem fires
        /// cb_Type_SelectedIndexChanged, which loads and preselects the item, and that in turn
        /// fires cb_Item_SelectedIndexChanged, which loads and preselects the test, so one
        /// assignment restores all three boxes.
        /// </summary>
        private void LoadData()
        {
            foreach (PKListItem<PrimaryKey.EOwner> flvi in cb_Type.Items)
            {
                if (flvi.Data == mComp.mOwner)
                {
                    cb_Type.SelectedItem = flvi;
                    break;
                }
            }
            // Locks the type of an existing condition; if mOwner matched no entry the box stays
            // enabled and empty.
            if (cb_Type.SelectedItem != null) { cb_Type.Enabled = false; }
            // Reset after the cascade above, since each handler it triggered set Changed to true.
            Changed = false;
            Deleted = false;
        }

        /// <summary>
        /// Fills cb_Type with the five owner kinds, each list item carrying its PrimaryKey.EOwner
        /// value in Data; the labels are what the user sees.
        /// </summary>
        private void SetupTypes()
        {
            PKListItem<PrimaryKey.EOwner> flvi = null;

            flvi = new PKListItem<PrimaryKey.EOwner>("Authorization");
            flvi.Data = PrimaryKey.EOwner.eAuthorization;
            cb_Type.Items.Add(flvi);
            flvi = new PKListItem<PrimaryKey.EOwner>("Class");
            flvi.Data = PrimaryKey.EOwner.eClassType;
            cb_Type.Items.Add(flvi);
            flvi = new PKListItem<PrimaryKey.EOwner>("Fringe");
            flvi.Data = PrimaryKey.EOwner.eFringe;
            cb_Type.Items.Add(flvi);
            flvi = new PKListItem<PrimaryKey.EOwner>("License");
            flvi.Data = PrimaryKey.EOwner.eLicenseType;
            cb_Type.Items.Add(flvi);
            flvi = new PKListItem<PrimaryKey.EOwner>("Skill");
            flvi.Data = PrimaryKey.EOwner.eSkillType;
            cb_Type.Items.Add(flvi);

            // With five entries just added this enables the box.
            cb_Type.Enabled = (cb_Type.Items.Count > 0);
        }

        /// <summary>
        /// Marks the row changed, then rebuilds the dependent lists for the chosen owner type.
        /// </summary>
        private void cb_Type_SelectedIndexChanged(object sender, EventArgs e)
        {
            Changed = true;

            // Nothing to load when the selection was cleared; Changed is still set above.
            if (cb_Type.SelectedItem == null) { return; }
            PKListItem<PrimaryKey.EOwner> flvi = (PKListItem<PrimaryKey.EOwner>)cb_Type.SelectedItem;

            // Both dependent lists are cleared so entries from the previous type cannot remain;
            // cb_Action is refilled only when an item is selected.
            cb_Item.Items.Clear();
            cb_Action.Items.Clear();

            switch (flvi.Data)
            {
                case PrimaryKey.EOwner.eAuthorization:
                    // Each branch creates a fresh condition with a null owner key and that type's
                    // default test only for a new row; an existing row keeps its loaded object,
                    // whose type is locked anyway.
                    if (New)
                        mComp = new AppProgress.SAltAuthComp_Auth(null, AppProgress.SAltAuthComp_Auth.ETest.eAllowIfGranted, null);
                    LoadAuthTypes();
                    break;
                case PrimaryKey.EOwner.eClassType:
                    if (New)
                        mComp = new AppProgress.SAltAuthComp_Class(null, AppProgress.SAltAuthComp_Class.ETest.eAllowIfPassed, null);
                    LoadClassTypes();
                    break;
                case PrimaryKey.EOwner.eFringe:
                    if (New)
                        mComp = new AppProgress.SAltAuthComp_Fringe(null, AppProgress.SAltAuthComp_Fringe.ETest.eBoolAllowIfFalse, null);
                    LoadFringe();
                    break;
                case PrimaryKey.EOwner.eLicenseType:
                    if (New)
                        mComp = new AppProgress.SAltAuthComp_License(null, AppProgress.SAltAuthComp_License.ETest.eAllowIfValid, null);
                    LoadLicenseTypes();
                    break;
                case PrimaryKey.EOwner.eSkillType:
                    if (New)
                        mComp = new AppProgress.SAltAuthComp_Skill(null, AppProgress.SAltAuthComp_Skill.ETest.eAllowIfValid, null);
                    LoadSkillTypes();
                    break;
            }

            // Stays disabled when a query returns no rows, which also keeps cb_Action empty.
            cb_Item.Enabled = (cb_Item.Items.Count > 0);
        }

        /// <summary>
        /// Lists authorization types and preselects the one mComp refers to, if mComp is an
        /// authorization condition.
        /// </summary>
        private void LoadAuthTypes()
        {
            DataTable dt = null;
            // Returns every non-deprecated row plus the row whose key is currently stored, so a
            // condition pointing at a since-deprecated type still shows its item. With @CurKey
            // null, PK_Index=NULL is never true in SQL, so only non-deprecated rows come back.
            String sqlStr = "SELECT PK_Index, Descr FROM authtypes WHERE Deprecated=@Deprecated OR PK_Index=@CurKey ORDER BY Descr";
            Query qAuthTypes = new Query(mConnMgr, sqlStr, "authtypes", false);
            qAuthTypes.AddInputParameter("@Deprecated", false);
            // The stored key is sent only when mComp belongs to this owner type; otherwise a key
            // from another table could pull in an unrelated row.
            qAuthTypes.AddInputParameter("@CurKey", (mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eAuthorization) ? mComp.mOwnerKey : (String)null);
            dt = qAuthTypes.Run();
            qAuthTypes.Close();

            PKListItem flviSel = null;

            // Each row becomes a list item labelled by Descr; the same owner and key test as the
            // query picks the entry to select.
            foreach (DataRow dr in dt.Rows)
            {
                PKListItem flvi = new PKListItem(dr, dr["Descr"] as String);
                cb_Item.Items.Add(flvi);
                if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eAuthorization) && (mComp.mOwnerKey == flvi.Key))
                {
                    flviSel = flvi;
                }
            }

            // Selecting after the loop fires cb_Item_SelectedIndexChanged once, with the full list
            // already in place.
            if (flviSel != null)
            {
                cb_Item.SelectedItem = flviSel;
            }
        }

        /// <summary>
        /// Same pattern as LoadAuthTypes against the class-type table, labelled by its Name column
        /// instead of Descr.
        /// </summary>
        private void LoadClassTypes()
        {
            DataTable dt = null;
            String sqlStr = "SELECT PK_Index, Name FROM aca_classtypes WHERE Deprecated=@Deprecated OR PK_Index=@CurKey ORDER BY Name";
            Query qClassTypes = new Query(mConnMgr, sqlStr, "aca_classtypes", false);
            qClassTypes.AddInputParameter("@Deprecated", false);
            qClassTypes.AddInputParameter("@CurKey", (mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eClassType) ? mComp.mOwnerKey : (String)null);
            dt = qClassTypes.Run();
            qClassTypes.Close();

            PKListItem flviSel = null;

            foreach (DataRow dr in dt.Rows)
            {
                PKListItem flvi = new PKListItem(dr, dr["Name"] as String);
                cb_Item.Items.Add(flvi);
                if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eClassType) && (mComp.mOwnerKey == flvi.Key))
                {
                    flviSel = flvi;
                }
            }

            if (flviSel != null)
            {
                cb_Item.SelectedItem = flviSel;
            }
        }

        /// <summary>
        /// Same pattern as LoadAuthTypes against the skill-type table.
        /// </summary>
        private void LoadSkillTypes()
        {
            DataTable dt = null;
            String sqlStr = "SELECT PK_Index, Descr FROM skilltypes WHERE Deprecated=@Deprecated OR PK_Index=@CurKey ORDER BY Descr";
            Query qSkillTypes = new Query(mConnMgr, sqlStr, "skilltypes", false);
            qSkillTypes.AddInputParameter("@Deprecated", false);
            qSkillTypes.AddInputParameter("@CurKey", (mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eSkillType) ? mComp.mOwnerKey : (String)null);
            dt = qSkillTypes.Run();
            qSkillTypes.Close();

            PKListItem flviSel = null;

            foreach (DataRow dr in dt.Rows)
            {
                PKListItem flvi = new PKListItem(dr, dr["Descr"] as String);
                cb_Item.Items.Add(flvi);
                if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eSkillType) && (mComp.mOwnerKey == flvi.Key))
                {
                    flviSel = flvi;
                }
            }

            if (flviSel != null)
            {
                cb_Item.SelectedItem = flviSel;
            }
        }

        /// <summary>
        /// Same pattern as LoadAuthTypes against the license-type table.
        /// </summary>
        private void LoadLicenseTypes()
        {
            DataTable dt = null;
            String sqlStr = "SELECT PK_Index, Descr FROM licensetypes WHERE Deprecated=@Deprecated OR PK_Index=@CurKey ORDER BY Descr";
            Query qLicenseTypes = new Query(mConnMgr, sqlStr, "licensetypes", false);
            qLicenseTypes.AddInputParameter("@Deprecated", false);
            qLicenseTypes.AddInputParameter("@CurKey", (mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eLicenseType) ? mComp.mOwnerKey : (String)null);
            dt = qLicenseTypes.Run();
            qLicenseTypes.Close();

            PKListItem flviSel = null;

            foreach (DataRow dr in dt.Rows)
            {
                PKListItem flvi = new PKListItem(dr, dr["Descr"] as String);
                cb_Item.Items.Add(flvi);
                if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eLicenseType) && (mComp.mOwnerKey == flvi.Key))
                {
                    flviSel = flvi;
                }
            }

            if (flviSel != null)
            {
                cb_Item.SelectedItem = flviSel;
            }
        }

        /// <summary>
        /// Loads fringe types for both employee and applicant systems (the flags are combined with
        /// |), arranges them into groups, then flattens the tree into cb_Item.
        /// </summary>
        private void LoadFringe()
        {
            List<EmpFringe> Items = EmpFringe.LoadFringeTypes(mConnMgr, EmpFringe.EFringeSystem.eEmployee | EmpFringe.EFringeSystem.eApplicant);
            Items = EmpFringe.CreateGroupDependencies(mConnMgr, Items);
            BuildFringeMenu(Items, "");
        }

        /// <summary>
        /// Walks the fringe list depth first, adding each entry and then, for groups, its Elements
        /// with two more spaces of indent. For example a group "G" holding "A" and "B" yields "G",
        /// "  A", "  B"; groups themselves stay selectable.
        /// </summary>
        private void BuildFringeMenu(List<EmpFringe> fringe, String inIndent)
        {
            foreach (EmpFringe ei in fringe)
            {
                // The item is keyed by the fringe type key and carries the whole EmpFringe in
                // Data, which SetupFringeOperations needs to pick tests by fringe data type.
                PKListItem<EmpFringe> flvi = new PKListItem<EmpFringe>(ei.FringeTypeKey, String.Format("{0}{1}", inIndent, ei.Name));
                flvi.Data = ei;
                cb_Item.Items.Add(flvi);
                if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eFringe) && (mComp.mOwnerKey == flvi.Key))
                {
                    // Unlike the query loaders this selects as soon as the match is added, so the
                    // item handler fires while the list is still being built.
                    cb_Item.SelectedItem = flvi;
                }
                if (ei.Type == EmpFringe.EFringeTypes.eFringeGroup)
                {
                    BuildFringeMenu(ei.Elements, inIndent + "  ");
                }
            }
        }

        /// <summary>
        /// Rebuilds cb_Action for the selected item and preselects the stored test.
        /// </summary>
        private void cb_Item_SelectedIndexChanged(object sender, EventArgs e)
        {
            Changed = true;

            // Cleared before the null checks so a cleared item selection leaves no stale tests.
            cb_Action.Items.Clear();

            if (cb_Type.SelectedItem == null) { return; }
            
            PKListItem<PrimaryKey.EOwner> flviType = (PKListItem<PrimaryKey.EOwner>)cb_Type.SelectedItem;
            
            if (cb_Item.SelectedItem == null) { return; }

            PKListItem flviItem = (PKListItem)cb_Item.SelectedItem;

            switch (flviType.Data)
            {
                case PrimaryKey.EOwner.eAuthorization:
                    SetupAuthOperations(flviItem);
                    break;
                case PrimaryKey.EOwner.eClassType:
                    SetupClassOperations(flviItem);
                    break;
                case PrimaryKey.EOwner.eFringe:
                    // Fringe items are the generic EmpFringe list item; the as-cast gives null for
                    // any other item type, and SetupFringeOperations returns on null.
                    SetupFringeOperations(flviItem as PKListItem<EmpFringe>);
                    break;
                case PrimaryKey.EOwner.eLicenseType:
                    SetupLicenseOperations(flviItem);
                    break;
                case PrimaryKey.EOwner.eSkillType:
                    SetupSkillOperations(flviItem);
                    break;
            }

            // Stays disabled when the chosen type offers no tests, as happens for fringe data
            // types not handled in SetupFringeOperations.
            cb_Action.Enabled = (cb_Action.Items.Count > 0);
        }

        /// <summary>
        /// Offers the five authorization tests; the offered tests do not depend on which
        /// authorization type was picked.
        /// </summary>
        private void SetupAuthOperations(PKListItem flvi)
        {
            if (flvi == null) { return; }

            PKListItem<AppProgress.SAltAuthComp_Auth.ETest> flviTest = null;

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Auth.ETest>("Allow if exists");
            flviTest.Data = AppProgress.SAltAuthComp_Auth.ETest.eAllowIfExists;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Auth.ETest>("Allow if granted");
            flviTest.Data = AppProgress.SAltAuthComp_Auth.ETest.eAllowIfGranted;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Auth.ETest>("Allow if expired");
            flviTest.Data = AppProgress.SAltAuthComp_Auth.ETest.eAllowIfExpired;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Auth.ETest>("Allow if denied");
            flviTest.Data = AppProgress.SAltAuthComp_Auth.ETest.eAllowIfDenied;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Auth.ETest>("Allow if suspended");
            flviTest.Data = AppProgress.SAltAuthComp_Auth.ETest.eAllowIfSuspended;
            cb_Action.Items.Add(flviTest);

            // Preselects the stored test only when mComp is an authorization condition, which
            // makes the cast below valid; if the stored code is not in the list nothing is
            // selected.
            if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eAuthorization))
            {
                foreach (PKListItem<AppProgress.SAltAuthComp_Auth.ETest> flvi2 in cb_Action.Items)
                {
                    if (flvi2.Data == ((AppProgress.SAltAuthComp_Auth)mComp).mTestCode)
                    {
                        cb_Action.SelectedItem = flvi2;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Offers the three class tests and preselects the stored one, as in SetupAuthOperations.
        /// </summary>
        private void SetupClassOperations(PKListItem flvi)
        {
            if (flvi == null) { return; }

            PKListItem<AppProgress.SAltAuthComp_Class.ETest> flviTest = null;

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Class.ETest>("Allow if passed");
            flviTest.Data = AppProgress.SAltAuthComp_Class.ETest.eAllowIfPassed;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Class.ETest>("Allow if dropped");
            flviTest.Data = AppProgress.SAltAuthComp_Class.ETest.eAllowIfDropped;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Class.ETest>("Allow if failed");
            flviTest.Data = AppProgress.SAltAuthComp_Class.ETest.eAllowIfFailed;
            cb_Action.Items.Add(flviTest);

            if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eClassType))
            {
                foreach (PKListItem<AppProgress.SAltAuthComp_Class.ETest> flvi2 in cb_Action.Items)
                {
                    if (flvi2.Data == ((AppProgress.SAltAuthComp_Class)mComp).mTestCode)
                    {
                        cb_Action.SelectedItem = flvi2;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Offers the three license tests and preselects the stored one, as in SetupAuthOperations.
        /// </summary>
        private void SetupLicenseOperations(PKListItem flvi)
        {
            if (flvi == null) { return; }

            PKListItem<AppProgress.SAltAuthComp_License.ETest> flviTest = null;

            flviTest = new PKListItem<AppProgress.SAltAuthComp_License.ETest>("Allow if exists");
            flviTest.Data = AppProgress.SAltAuthComp_License.ETest.eAllowIfExists;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_License.ETest>("Allow if expired");
            flviTest.Data = AppProgress.SAltAuthComp_License.ETest.eAllowIfExpired;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_License.ETest>("Allow if valid");
            flviTest.Data = AppProgress.SAltAuthComp_License.ETest.eAllowIfValid;
            cb_Action.Items.Add(flviTest);

            if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eLicenseType))
            {
                foreach (PKListItem<AppProgress.SAltAuthComp_License.ETest> flvi2 in cb_Action.Items)
                {
                    if (flvi2.Data == ((AppProgress.SAltAuthComp_License)mComp).mTestCode)
                    {
                        cb_Action.SelectedItem = flvi2;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Offers the three skill tests and preselects the stored one, as in SetupAuthOperations.
        /// </summary>
        private void SetupSkillOperations(PKListItem flvi)
        {
            if (flvi == null) { return; }

            PKListItem<AppProgress.SAltAuthComp_Skill.ETest> flviTest = null;

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Skill.ETest>("Allow if exists");
            flviTest.Data = AppProgress.SAltAuthComp_Skill.ETest.eAllowIfExists;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Skill.ETest>("Allow if expired");
            flviTest.Data = AppProgress.SAltAuthComp_Skill.ETest.eAllowIfExpired;
            cb_Action.Items.Add(flviTest);

            flviTest = new PKListItem<AppProgress.SAltAuthComp_Skill.ETest>("Allow if valid");
            flviTest.Data = AppProgress.SAltAuthComp_Skill.ETest.eAllowIfValid;
            cb_Action.Items.Add(flviTest);

            if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eSkillType))
            {
                foreach (PKListItem<AppProgress.SAltAuthComp_Skill.ETest> flvi2 in cb_Action.Items)
                {
                    if (flvi2.Data == ((AppProgress.SAltAuthComp_Skill)mComp).mTestCode)
                    {
                        cb_Action.SelectedItem = flvi2;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses tests by the fringe's data type: two for booleans, five for dates and
        /// date-times, one for documents, two for enumerations, three for groups, six for numbers
        /// and two for strings and URLs. Any other type adds none.
        /// </summary>
        private void SetupFringeOperations(PKListItem<EmpFringe> flvi)
        {
            if (flvi == null) { return; }

            PKListItem<AppProgress.SAltAuthComp_Fringe.ETest> flviTest = null;

            switch (flvi.Data.Type)
            {
                case EmpFringe.EFringeTypes.eBoolean:

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if false");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eBoolAllowIfFalse;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if true");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eBoolAllowIfTrue;
                    cb_Action.Items.Add(flviTest);

                    break;
                // Date and date-time fringes share the same comparison tests.
                case EmpFringe.EFringeTypes.eDate:
                case EmpFringe.EFringeTypes.eDateTime:

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if after");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eDateAllowIfAfter;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if after or equal");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eDateAllowIfAfterOrEqual;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if before");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eDateAllowIfBefore;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if before or equal");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eDateAllowIfBeforeOrEqual;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if equal");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eDateAllowIfEqual;
                    cb_Action.Items.Add(flviTest);

                    break;
                case EmpFringe.EFringeTypes.eDocument:
                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if Exists");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eDocAllowIfExists;
                    cb_Action.Items.Add(flviTest);
                    break;
                case EmpFringe.EFringeTypes.eEnumeration:

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if equal to");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eEnumAllowIfEqualTo;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if not equal to");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eEnumAllowIfNotEqualTo;
                    cb_Action.Items.Add(flviTest);

                    break;
                case EmpFringe.EFringeTypes.eFringeGroup:

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if some set");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eGrpAllowIfAllNotSet;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if all set");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eGrpAllowIfAllSet;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if none set");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eGrpAllowIfNoneSet;
                    cb_Action.Items.Add(flviTest);

                    break;
                case EmpFringe.EFringeTypes.eNumber:

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if equal");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eNumAllowIfEqual;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if not equal");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eNumAllowIfNotEqual;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if greater than");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eNumAllowIfGreaterThan;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if greater than or equal");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eNumAllowIfGreaterThanOrEqual;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if less than");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eNumAllowIfLessThan;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if less than or equal");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eNumAllowIfLessThanOrEqual;
                    cb_Action.Items.Add(flviTest);

                    break;
                // String and URL fringes share the length tests.
                case EmpFringe.EFringeTypes.eString:
                case EmpFringe.EFringeTypes.eURL:

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if max length");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eTextAllowIfMaxLength;
                    cb_Action.Items.Add(flviTest);

                    flviTest = new PKListItem<AppProgress.SAltAuthComp_Fringe.ETest>("Allow if min length");
                    flviTest.Data = AppProgress.SAltAuthComp_Fringe.ETest.eTextAllowIfMinLength;
                    cb_Action.Items.Add(flviTest);

                    break;
            }

            // After a fringe's data type changes, a stored test from another family will not be in
            // the list, so no test is preselected.
            if ((mComp != null) && (mComp.mOwner == PrimaryKey.EOwner.eFringe))
            {
                foreach (PKListItem<AppProgress.SAltAuthComp_Fringe.ETest> flvi2 in cb_Action.Items)
                {
                    if (flvi2.Data == ((AppProgress.SAltAuthComp_Fringe)mComp).mTestCode)
                    {
                        cb_Action.SelectedItem = flvi2;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Any test choice, including the preselection made while loading, marks the row changed;
        /// LoadData clears it afterwards.
        /// </summary>
        private void cb_Action_SelectedIndexChanged(object sender, EventArgs e)
        {
            Changed = true;
        }

        /// <summary>
        /// Deletion is deferred: the row is hidden and flagged, and the host reads Deleted to
        /// remove the condition later.
        /// </summary>
        private void b_Delete_Click(object sender, EventArgs e)
        {
            Deleted = true;
            // Changed is set as well so the host's check for edited rows also picks up deletions.
            Changed = true;
            this.Visible = false;
            // Lets the parent panel rearrange its visible rows after this one is hidden.
            PanelHelper.ReorderControls(this.Parent as Panel);
        }
    }
}
