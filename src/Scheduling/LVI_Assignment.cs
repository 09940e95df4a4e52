/*
 * Wraps one shift assignment row as a list item. It loads fields from a DataRow, shows the name
 * with a supervisor yes/no column, and writes itself back to sch_assignments. Property setters
 * raise Changed, and Save reads Deleted, New and Changed to choose between doing nothing, a
 * delete, an insert or an update. The caller passes the owning shift's key on every save.
 */
using System.Data;

namespace HQ.Scheduling;

public class LVI_Assignment : PKListItem
{
    public enum EType
    {
        eLicense,
        eAuthorization,
        eSkill
    }

    private string mName;
    /// <summary>
    /// Holds 'M', 'F' or the default '\0' when no gender is set; Male and Female read it, and Save
    /// writes any other value as a null Gender column.
    /// </summary>
    private char   mGender;
    private string mUniform;
    private string mComments;
    private bool   mSupervisor;

    public LVI_Assignment(): base(SchedulingLocalization.s_NewAsignment)
    {
        // A new assignment gets the general name while the base text carries the new-assignment
        // label; UpdateItems then passes mName to SetItems.
        mName   = SchedulingLocalization.s_GeneralAssignment;
        UpdateItems();
    }

    public LVI_Assignment(DataRow inRow): base(inRow)
    {
        Load(inRow);
        UpdateItems();
    }

    public string Name
    {
        get => mName;
        set
        {
            mName   = value;
            Changed = true;
        }
    }

    public bool Male
    {
        get => mGender == 'M';
        set
        {
            mGender = 'M';
            Changed = true;
        }
    }

    public bool Female
    {
        get => mGender == 'F';
        set
        {
            mGender = 'F';
            Changed = true;
        }
    }

    public string Uniform
    {
        get => mUniform;
        set
        {
            mUniform = value;
            Changed  = true;
        }
    }

    public string Comments
    {
        get => mComments;
        set
        {
            mComments = value;
            Changed = true;
        }
    }

    public bool Supervisor
    {
        get => mSupervisor;
        set
        {
            mSupervisor = value;
            Changed     = true;
        }
    }

    public override void UpdateItems()
    {
        // The single sub-item is the localized yes or no for mSupervisor, shown beside the name.
        string[] items = { mSupervisor ? SchedulingLocalization.s_Yes : SchedulingLocalization.s_No };

        SetItems(mName, items);
    }

    public void Load(DataRow inRow)
    {
        mName       = inRow["Name"] as string;
        mUniform    = inRow["Uniform"] as string;
        mComments   = inRow["Comments"] as string;
        mSupervisor = Query.ExtractBool(inRow, "Supervisor", false);

        // Only the first character of the Gender text is kept; a null column leaves mGender at its
        // previous value.
        if (!inRow.IsNull("Gender"))
            mGender     = (inRow["Gender"] as string)[0];
    }

    public void Save(ConnMgr inConnMgr, PrimaryKey inShiftKey)
    {
        // A deleted item that was never stored needs no SQL. Otherwise the assignment row is
        // removed first, then its sch_permassignments rows, which refer to it through
        // FK_Assignments, using the same query object reset to the new text.
        if (Deleted)
        {
            if (New) return;

            var sql = "DELETE FROM sch_assignments WHERE " + PrimaryKey.WhereClause;
            var q = new NonQuery(inConnMgr, sql);
            Key.AddWhereParms(q);
            q.Run();

            sql = "DELETE FROM sch_permassignments WHERE FK_Assignments=@FK_Assignments";
            q.Reset(sql);
            q.AddInputParameter("@FK_Assignments", Key);
            q.Exec();

            q.Close();
        }
        else if (New || Changed)
        {
            // One column list serves both statements: INSERT uses the INSERT ... SET form, and
            // UPDATE adds a WHERE on the item's own key, whose parameters are bound only in that
            // case.
            var sql = New ? "INSERT INTO " : "UPDATE ";
            sql += "sch_assignments SET FK_Shifts=@FK_Shifts, Gender=@Gender,Name=@Name, Uniform=@Uniform, Comments=@Comments, Supervisor=@Supervisor";
            if (!New)
                sql += " WHERE " + PrimaryKey.WhereClause;

            var q = new NonQuery(inConnMgr, sql);
            if (!New)
                Key.AddWhereParms(q);

            q.AddInputParameter("@FK_Shifts",    inShiftKey);
            q.AddInputParameter("@Name",         mName);
            q.AddInputParameter("@Uniform",      mUniform);
            q.AddInputParameter("@Comments",     mComments);
            q.AddInputParameter("@Supervisor",   mSupervisor);

            if(Male)
                q.AddInputParameter("@Gender",     (object)'M');
            else if(Female)
                q.AddInputParameter("@Gender",     (object)'F');
            else
                q.AddInputParameter("@Gender",     (PrimaryKey)null);

            // The key returned by Run replaces Key, so after an insert the item holds whatever key
            // Run hands back.
            Key = q.Run(Key);

            q.Close();
        }
    }
}
