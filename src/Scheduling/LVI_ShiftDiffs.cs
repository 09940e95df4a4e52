/*
 * Represents one shift differential of a pay-rate record: a time window, a rate, and how that rate
 * applies (a new rate, an added amount or a percentage). Times are kept as today's date plus the
 * stored time of day, so only hours and minutes matter. UpdateItems shows start, end and the
 * formatted rate, and Save writes sch_shiftdiffs under the pay-rate key passed in.
 */
using System;
using System.Data;

namespace HQ.Scheduling;

public class LVI_ShiftDiffs : PKListItem
{
    public enum EType
    {
        eNewRate,
        eAdditional,
        ePercentage
    }

    private DateTime mStartTime;
    private DateTime mEndTime;
    private float    mRate;
    private EType    mRateType;

    public LVI_ShiftDiffs() : base(SchedulingLocalization.s_NewShiftDiff)
    {
        // The default window runs from 00:00 to 08:00 at 0 percent.
        mStartTime = DateTime.Today;
        mEndTime   = mStartTime.AddHours(8);
        mRate      = 0;
        mRateType  = EType.ePercentage;

        UpdateItems();
    }

    public LVI_ShiftDiffs(DataRow inRow) : base(inRow)
    {
        Load(inRow);
        UpdateItems();
    }

    public DateTime StartTime
    {
        get => mStartTime;
        set
        {
            mStartTime = value;
            Changed = true;
        }
    }

    public DateTime EndTime
    {
        get => mEndTime;
        set
        {
            mEndTime = value;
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

    public EType RateType
    {
        get => mRateType;
        set
        {
            mRateType = value;
            Changed = true;
        }
    }

    public override void UpdateItems()
    {
        // The rate text depends on the type: a percentage of 12.5 shows as 12.50%, a new rate
        // shows as currency such as 12.50 in the current culture's format, and an additional
        // amount gets a leading plus sign. A value outside the enum leaves the column empty.
        var rate = "";
        switch (mRateType)
        {
            case EType.ePercentage:
                rate = string.Format("{0:F2}%", mRate);
                break;
            case EType.eNewRate:
                rate = string.Format("{0:C2}", mRate);
                break;
            case EType.eAdditional:
                rate = string.Format("+{0:C2}", mRate);
                break;
        }

        // The start time is the main text and the end time the first sub-item, both in 24-hour
        // HH:mm.
        string[] items = { mEndTime.ToString("HH:mm"), rate };

        SetItems(mStartTime.ToString("HH:mm"), items);
    }

    public void Load(DataRow inRow)
    {
        var target = (TimeSpan)inRow["StartTime"];
        // The TimeSpan columns are anchored to today, so a stored 22:00 becomes today at 22:00; an
        // end earlier than the start stays on the same date.
        mStartTime = DateTime.Today.Add(target);

        target   = (TimeSpan)inRow["EndTime"];
        mEndTime = DateTime.Today.Add(target);

        mRate     = (float)inRow["Rate"];
        mRateType = (EType)(int)inRow["RateType"];
    }

    public void Save(ConnMgr inConnMgr, PrimaryKey inPayratesKey)
    {
        if (Deleted)
        {
            if (New) return;

            var sql = "DELETE FROM sch_shiftdiffs WHERE " + PrimaryKey.WhereClause;
            var query = new NonQuery(inConnMgr, sql);
            Key.AddWhereParms(query);
            query.Run();
            query.Close();
        }
        else if (New || Changed)
        {
            var sql = New ? "INSERT INTO " : "UPDATE ";
            sql += "sch_shiftdiffs SET FK_PayRates=@FK_PayRates,StartTime=@StartTime, EndTime=@EndTime, Rate=@Rate, RateType=@RateType";
            if (!New)
                sql += " WHERE " + PrimaryKey.WhereClause;

            var query = new NonQuery(inConnMgr, sql);
            if (!New)
                Key.AddWhereParms(query);

            query.AddInputParameter("@FK_PayRates", inPayratesKey);
            query.AddInputParameter("@StartTime",  mStartTime);
            query.AddInputParameter("@EndTime",    mEndTime);
            query.AddInputParameter("@Rate",       mRate);
            query.AddInputParameter("@RateType",   (int)mRateType);

            query.Run();
            query.Close();
        }
    }
}
