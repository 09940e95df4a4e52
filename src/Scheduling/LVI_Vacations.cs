/*
 * Represents one vacation step of a pay-rate record: a number of vacation hours granted after a
 * number of years. The row shows the years as the main text and the hours as the sub-item. Save
 * writes sch_vacations under the pay-rate key passed in, choosing delete, insert or update from
 * Deleted, New and Changed.
 */
using System.Data;

namespace HQ.Scheduling;

public class LVI_Vacations : PKListItem
{
    private int mHours;
    private int mYears;

    public LVI_Vacations() : base(SchedulingLocalization.s_NewVacation)
    {
        // A new step grants 40 hours after one year.
        mHours = 40;
        mYears = 1;

        UpdateItems();
    }

    public LVI_Vacations(DataRow inRow) : base(inRow)
    {
        Load(inRow);
        UpdateItems();
    }

    public int Hours
    {
        get => mHours;
        set
        {
            mHours = value;
            Changed = true;
        }
    }

    public int Years
    {
        get => mYears;
        set
        {
            mYears = value;
            Changed = true;
        }
    }

    public override void UpdateItems()
    {
        string[] items = { mHours.ToString() };

        SetItems(mYears.ToString(), items);
    }

    public void Load(DataRow inRow)
    {
        // Both columns are unboxed as int, so they must arrive as 32-bit integers.
        mHours = (int)inRow["Hours"];
        mYears = (int)inRow["Years"];
    }

    public void Save(ConnMgr inConnMgr, PrimaryKey inPayratesKey)
    {
        if (Deleted)
        {
            // A never-saved step needs no delete.
            if (New) return;

            var sql = "DELETE FROM sch_vacations WHERE " + PrimaryKey.WhereClause;
            var query = new NonQuery(inConnMgr, sql);
            Key.AddWhereParms(query);
            query.Run();
            query.Close();
        }
        else if (New || Changed)
        {
            var sql = New ? "INSERT INTO " : "UPDATE ";
            sql += "sch_vacations SET FK_PayRates=@FK_PayRates,Hours=@Hours, Years=@Years";
            if (!New)
                sql += " WHERE " + PrimaryKey.WhereClause;

            var query = new NonQuery(inConnMgr, sql);
            if (!New)
                Key.AddWhereParms(query);

            query.AddInputParameter("@FK_PayRates", inPayratesKey);
            query.AddInputParameter("@Hours",      mHours);
            query.AddInputParameter("@Years",      mYears);

            query.Run();
            query.Close();
        }
    }
}
