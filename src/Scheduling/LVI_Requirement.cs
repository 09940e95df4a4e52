/*
 * Represents one requirement (a license, authorization, skill, group or criteria reference)
 * attached to an owner such as a contract, post, site, shift or test type, as a list item. The
 * requirement kind in mReqType decides both which foreign-key column Load reads and which one Save
 * fills. The caller passes the owner kind and key to Save, which picks the owner column from the
 * kind and chooses delete, insert or update from Deleted, New and Changed.
 */
using System.Data;

namespace HQ.Scheduling;

public class LVI_Requirement : PKListItem
{
    public enum EType
    {
        eLicense,
        eAuthorization,
        eSkill,
        eGroup,
        eCriteria
    }

    /// <summary>
    /// The name is for display only: Save does not write it, and Load takes it from the name column
    /// that matches the requirement kind.
    /// </summary>
    private string     mName;
    private PrimaryKey mReqKey;
    private EType      mReqType;

    /// <summary>
    /// The given name serves as both the base text and mName, and the key and kind stay as given
    /// until changed through the setters.
    /// </summary>
    public LVI_Requirement(string inName, PrimaryKey inReqKey, EType inReqType) : base(inName)
    {
        mName    = inName;
        mReqKey  = inReqKey;
        mReqType = inReqType;

        UpdateItems();
    }

    public LVI_Requirement(DataRow inRow) : base(inRow)
    {
        Load(inRow);
        UpdateItems();
    }

    public string Name => mName;

    public PrimaryKey ReqKey
    {
        get => mReqKey;
        set
        {
            mReqKey = value;
            Changed = true;
        }
    }

    public EType ReqType
    {
        get => mReqType;
        set
        {
            mReqType = value;
            Changed = true;
        }
    }

    public override void UpdateItems()
    {
        // Each listed kind maps to its localized label, shown as the single sub-item; a value
        // outside the enum keeps the text unknown.
        var req = "unknown";
        switch (mReqType)
        {
            case EType.eAuthorization:
                req = SchedulingLocalization.s_Authorization;
                break;
            case EType.eLicense:
                req = SchedulingLocalization.s_License;
                break;
            case EType.eSkill:
                req = SchedulingLocalization.s_Skill;
                break;
            case EType.eGroup:
                req = SchedulingLocalization.s_Group;
                break;
            case EType.eCriteria:
                req = SchedulingLocalization.s_Criteria;
                break;
        }

        string[] items = { req };

        SetItems(mName, items);
    }

    public void Load(DataRow inRow)
    {
        // The FK columns are checked in a fixed order (authorization, license, skill, group,
        // criteria), and only the first non-null one is used, so a row with both FK_Licenses and
        // FK_Skills set loads as a license. If all five are null, the fields keep their previous
        // values.
        if (!inRow.IsNull("FK_Authorizations"))
        {
            mReqKey  = new PrimaryKey(inRow, "FK_Authorizations", PrimaryKey.EOwner.eUnknown);
            mReqType = EType.eAuthorization;
            mName    = inRow["AuthName"] as string;
        }
        else if (!inRow.IsNull("FK_Licenses"))
        {
            mReqKey  = new PrimaryKey(inRow, "FK_Licenses", PrimaryKey.EOwner.eUnknown);
            mReqType = EType.eLicense;
            mName    = inRow["LicenseName"] as string;
        }
        else if (!inRow.IsNull("FK_Skills"))
        {
            mReqKey  = new PrimaryKey(inRow, "FK_Skills", PrimaryKey.EOwner.eUnknown);
            mReqType = EType.eSkill;
            mName    = inRow["SkillName"] as string;
        }
        else if (!inRow.IsNull("FK_Groups"))
        {
            mReqKey  = new PrimaryKey(inRow, "FK_Groups", PrimaryKey.EOwner.eUnknown);
            mReqType = EType.eGroup;
            mName    = inRow["GroupName"] as string;
        }
        else if (!inRow.IsNull("FK_Criteria"))
        {
            mReqKey  = new PrimaryKey(inRow, "FK_Criteria", PrimaryKey.EOwner.eUnknown);
            mReqType = EType.eCriteria;
            mName    = inRow["CriteriaName"] as string;
        }
    }

    public void Save(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
    {
        if (Deleted)
        {
            // An unsaved item is simply dropped.
            if (New) return;

            var sql = "DELETE FROM sch_requirements WHERE " + PrimaryKey.WhereClause;
            var query = new NonQuery(inConnMgr, sql);
            Key.AddWhereParms(query);
            query.Run();
            query.Close();
        }
        else if (New || Changed)
        {
            var sql = New ? "INSERT INTO " : "UPDATE ";
            // All five FK columns are in the statement, so changing ReqType on an update clears
            // the column of the old kind.
            sql += "sch_requirements SET FK_Authorizations=@FK_Authorizations, FK_Licenses=@FK_Licenses, FK_Skills=@FK_Skills, FK_Groups=@FK_Groups, FK_Criteria=@FK_Criteria";

            // The owner column is appended from inOwner; owner kinds other than these five add no
            // owner column to the statement.
            switch (inOwner)
            {
                case PrimaryKey.EOwner.eContract:
                    sql += ",FK_Contracts=@Owner";
                    break;
                case PrimaryKey.EOwner.ePost:
                    sql += ",FK_Posts=@Owner";
                    break;
                case PrimaryKey.EOwner.eSite:
                    sql += ",FK_Sites=@Owner";
                    break;
                case PrimaryKey.EOwner.eShift:
                    sql += ",FK_Shifts=@Owner";
                    break;
                case PrimaryKey.EOwner.eTestType:
                    sql += ",FK_TestTypes=@Owner";
                    break;
            }

            // The WHERE clause comes after the owner column so that the SET list is complete for
            // both INSERT and UPDATE.
            if (!New)
                sql += " WHERE " + PrimaryKey.WhereClause;

            var query = new NonQuery(inConnMgr, sql);
            if (!New)
                Key.AddWhereParms(query);

            query.AddInputParameter("@Owner", inOwnerKey);

            // Each kind binds mReqKey to its own column and null to the other four, so one FK
            // column is set and Load can recognize the kind again; for example, eGroup writes
            // FK_Groups only.
            switch (mReqType)
            {
                case EType.eAuthorization:
                    query.AddInputParameter("@FK_Authorizations", mReqKey);
                    query.AddInputParameter("@FK_Licenses", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Skills", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Groups", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Criteria", (PrimaryKey)null);
                    break;
                case EType.eLicense:
                    query.AddInputParameter("@FK_Authorizations", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Licenses", mReqKey);
                    query.AddInputParameter("@FK_Skills", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Groups", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Criteria", (PrimaryKey)null);
                    break;
                case EType.eSkill:
                    query.AddInputParameter("@FK_Authorizations", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Licenses", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Skills", mReqKey);
                    query.AddInputParameter("@FK_Groups", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Criteria", (PrimaryKey)null);
                    break;
                case EType.eGroup:
                    query.AddInputParameter("@FK_Authorizations", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Licenses", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Skills", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Groups", mReqKey);
                    query.AddInputParameter("@FK_Criteria", (PrimaryKey)null);
                    break;
                case EType.eCriteria:
                    query.AddInputParameter("@FK_Authorizations", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Licenses", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Skills", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Groups", (PrimaryKey)null);
                    query.AddInputParameter("@FK_Criteria", mReqKey);
                    break;
            }

            query.Run();
            query.Close();
        }
    }
}
