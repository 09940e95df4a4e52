/*
 * Links one holiday to an owner, either a pay-rate record or a shift, as a list item that shows
 * only the holiday name. Load reads the holiday key and name from a row. Save writes FK_Holidays
 * and the owner key into sch_holidays, and the two-argument overload treats the owner as a
 * pay-rate record.
 */
using System;
using System.Data;

namespace HQ.Scheduling;

public class LVI_Holidays : PKListItem
{
    private string     mName;
    private PrimaryKey mHolidayKey;

    public LVI_Holidays(string inName, PrimaryKey inHolidayKey) : base(inName)
    {
        mName       = inName;
        mHolidayKey = inHolidayKey;

        UpdateItems();
    }

    public LVI_Holidays(DataRow inRow) : base(inRow)
    {
        Load(inRow);
        UpdateItems();
    }

    public LVI_Holidays(DataRow inRow, DateTime inBaseDate) : base(inRow)
    {
        Load(inRow);
        UpdateItems();
    }

    public PrimaryKey HolidayKey
    {
        get => mHolidayKey;
        set
        {
            mHolidayKey = value;
            Changed = true;
        }
    }

    /// <summary>
    /// Only the name is shown; no sub-items are passed.
    /// </summary>
    public override void UpdateItems() => SetItems(mName, null);

    public void Load(DataRow inRow)
    {
        mHolidayKey = new PrimaryKey(inRow, "FK_Holidays", PrimaryKey.EOwner.eUnknown);
        mName       = inRow["Name"] as string;
    }

    public void Save(ConnMgr inConnMgr, PrimaryKey inPayratesKey)
        => Save(inConnMgr, inPayratesKey, false);

    public void Save(ConnMgr inConnMgr, PrimaryKey inOwnerKey, bool inOwnerIsShift)
    {
        if (Deleted)
        {
            // A never-stored item needs no delete.
            if (New) return;

            var sql = "DELETE FROM sch_holidays WHERE " + PrimaryKey.WhereClause;
            var query = new NonQuery(inConnMgr, sql);
            Key.AddWhereParms(query);
            query.Run();
            query.Close();
        }
        else if (New || Changed)
        {
            var sql = New ? "INSERT INTO " : "UPDATE ";
            // @Owner is bound to FK_Shifts or FK_PayRates depending on inOwnerIsShift, so one
            // parameter name covers both owners.
            sql += "sch_holidays SET FK_Holidays=@FK_Holidays," + (inOwnerIsShift ? "FK_Shifts=@Owner" : " FK_PayRates=@Owner");
            if (!New)
                sql += " WHERE " + PrimaryKey.WhereClause;

            var query = new NonQuery(inConnMgr, sql);
            if (!New)
                Key.AddWhereParms(query);

            query.AddInputParameter("@Owner", inOwnerKey);
            query.AddInputParameter("@FK_Holidays", mHolidayKey);

            query.Run();
            query.Close();
        }
    }
}
