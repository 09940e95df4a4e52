/*
 * Represents one benefit of a pay-rate record as a list item, holding its name, rate, hour
 * thresholds, option and requirement flags and an optional criteria key. Rows load through Load
 * and the list columns come from UpdateItems. Save writes sch_benefits under the pay-rate key the
 * caller passes, choosing delete, insert or update from the Deleted, New and Changed flags that
 * the setters and the base class maintain.
 */
using System.Data;

namespace HQ.Scheduling;

public class LVI_Benefits : PKListItem
{
    private string           mName;
    private float            mRate;
    private float            mMinHours;
    private float            mEligHours;
    private float            mMaxHours;
    private Benefits.EOptions      mOptions;
    private Benefits.ERequirements mReqs;
    private PrimaryKey       mCriteria;

    /// <summary>
    /// A new benefit starts with a zero rate and zero thresholds, a 40-hour maximum, every option
    /// on (eAll), no requirements and no criteria.
    /// </summary>
    public LVI_Benefits() : base("New Benefit")
    {
        mName      = "New Benefit";
        mRate      = 0.0f;
        mMinHours   = 0.0f;
        mEligHours  = 0.0f;
        mMaxHours  = 40.0f;
        mOptions   = Benefits.EOptions.eAll;
        mReqs      = Benefits.ERequirements.eNone;
        mCriteria  = null;

        UpdateItems();
    }

    public LVI_Benefits(DataRow inRow) : base(inRow)
    {
        Load(inRow);
        UpdateItems();
    }

    public string Name
    {
        get => mName;
        set
        {
            mName = value;
            Changed = true;
        }
    }

    public float Rate
    {
        get => mRate;
        set
        {
            mRate = value;
            Changed = true;
        }
    }

    public float MinHours
    {
        get => mMinHours;
        set
        {
            mMinHours = value;
            Changed = true;
        }
    }

    public float EligHours
    {
        get => mEligHours;
        set
        {
            mEligHours = value;
            Changed = true;
        }
    }

    public float MaxHours
    {
        get => mMaxHours;
        set
        {
            mMaxHours = value;
            Changed = true;
        }
    }

    public Benefits.EOptions Options
    {
        get => mOptions;
        set
        {
            mOptions = value;
            Changed = true;
        }
    }

    public Benefits.ERequirements Reqs
    {
        get => mReqs;
        set
        {
            mReqs = value;
            Changed = true;
        }
    }

    /// <summary>
    /// Assigning Criteria does not set Changed, so Save writes a new criteria only when the item is
    /// new or another property has changed.
    /// </summary>
    public PrimaryKey Criteria
    {
        get => mCriteria;
        set => mCriteria = value;
    }

    public override void UpdateItems()
    {
        // The columns are the rate as two-decimal currency (2.5 shows as 2.50 in the current
        // culture's currency format), whether the eOnPaycheck bit is set as True or False, then
        // minimum, maximum and eligibility hours in that order.
        string[] items =
        [
            string.Format("{0:C2}", mRate),
            ((mOptions & Benefits.EOptions.eOnPaycheck) != 0).ToString(),
            mMinHours.ToString(),
            mMaxHours.ToString(),
            mEligHours.ToString()
        ];

        SetItems(mName, items);
    }

    public void Load(DataRow inRow)
    {
        mName      = inRow["Name"] as string;
        // The direct float casts need these columns to arrive as single-precision values; the enum
        // columns are unboxed as int first and then cast.
        mRate      = (float)inRow["Rate"];
        mMinHours   = (float)inRow["MinHours"];
        mEligHours = (float)inRow["EligHours"];
        mMaxHours  = (float)inRow["MaxHours"];
        mOptions   = (Benefits.EOptions)(int)inRow["Options"];
        mReqs      = (Benefits.ERequirements)(int)inRow["Reqs"];

        // A null Criteria column leaves mCriteria at null for an item built from a row.
        if (!inRow.IsNull("Criteria"))
            mCriteria = new PrimaryKey(inRow, "Criteria", PrimaryKey.EOwner.eUnknown);
    }

    public void Save(ConnMgr inConnMgr, PrimaryKey inPayratesKey)
    {
        if (Deleted)
        {
            // Nothing was stored for a new item, so deleting it needs no SQL.
            if (New) return;

            var sql = "DELETE FROM sch_benefits WHERE " + PrimaryKey.WhereClause;
            var query = new NonQuery(inConnMgr, sql);
            Key.AddWhereParms(query);
            query.Run();
            query.Close();
        }
        else if (New || Changed)
        {
            var sql = New ? "INSERT INTO " : "UPDATE ";
            sql += "sch_benefits SET FK_PayRates=@FK_PayRates, Name=@Name, Criteria=@Criteria, Rate=@Rate,MinHours=@MinHours, EligHours=@EligHours, MaxHours=@MaxHours, Options=@Options, Reqs=@Reqs";
            if (!New)
                sql += " WHERE " + PrimaryKey.WhereClause;

            var query = new NonQuery(inConnMgr, sql);
            if (!New)
                Key.AddWhereParms(query);

            query.AddInputParameter("@FK_PayRates", inPayratesKey);
            query.AddInputParameter("@Name",       mName);
            query.AddInputParameter("@Rate",       mRate);
            query.AddInputParameter("@MinHours",    mMinHours);
            query.AddInputParameter("@EligHours",  mEligHours);
            query.AddInputParameter("@MaxHours",   mMaxHours);
            // The flags are stored as their int values, matching how Load reads them back;
            // mCriteria may be null when no criteria is attached.
            query.AddInputParameter("@Options",    (int)mOptions);
            query.AddInputParameter("@Reqs",       (int)mReqs);
            query.AddInputParameter("@Criteria",   mCriteria);

            query.Run();
            query.Close();
        }
    }
}
