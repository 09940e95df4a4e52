/*
 * Represents one post of a site as a list item with name, PIN, options, location, comments, a
 * start date and time, and an optional end. It can be built empty, from a DataRow, or by querying
 * the posts table for a Post's key. Load fills the fields, and UpdateItems shows PIN, location,
 * start and end. Save writes to posts under the site key the caller passes, using Deleted, New and
 * Changed to choose the statement.
 */
using System;
using System.Data;

namespace HQ.Scheduling;

public class LVI_Post : PKListItem
{
    private string  mName;
    private string  mPIN;
    private Post.EOptions mOptions;
    private string  mLocation;
    private string  mComments;
    private bool     mHasEndDate;
    private DateTime mStartDate;
    private TimeSpan mStartTime;
    private DateTime mEndDate;
    private TimeSpan mEndTime;

    /// <summary>
    /// A blank post starts tomorrow at midnight, since mStartTime defaults to zero, and has no end
    /// date.
    /// </summary>
    public LVI_Post() : base("")
    {
        mName = "";
        mHasEndDate = false;
        mStartDate = DateTime.Today.AddDays(1);

        UpdateItems();
    }

    public LVI_Post(DataRow inRow) : base(inRow)
    {
        Load(inRow);
        UpdateItems();
    }

    public LVI_Post(ConnMgr inConnMgr, Post inPost) : base(inPost.Key)
    {
        var sql = "SELECT * FROM posts WHERE " + PrimaryKey.WhereClause;
        var q = new Query(inConnMgr, sql, "posts", false);
        inPost.Key.AddWhereParms(q);
        var table = q.Run();
        q.Close();

        // When no row matches the key, the item keeps default fields and UpdateItems is not
        // called.
        if (table.Rows.Count == 0) return;

        Load(table.Rows[0]);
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

    public string PIN
    {
        get => mPIN;
        set
        {
            mPIN    = value;
            Changed = true;
        }
    }

    /// <summary>
    /// Assigning Options does not set Changed, so a new options value is written only if the item
    /// is new or another property has changed.
    /// </summary>
    public Post.EOptions Options
    {
        get => mOptions;
        set => mOptions = value;
    }

    public string Location
    {
        get => mLocation;
        set
        {
            mLocation = value;
            Changed   = true;
        }
    }

    public string Comments
    {
        get => mComments;
        set
        {
            mComments = value;
            Changed   = true;
        }
    }

    public bool HasEndDate
    {
        get => mHasEndDate;
        set
        {
            mHasEndDate = value;
            Changed     = true;
        }
    }

    public DateTime StartDate
    {
        get => mStartDate;
        set
        {
            mStartDate = value;
            Changed    = true;
        }
    }

    public TimeSpan StartTime
    {
        get => mStartTime;
        set
        {
            mStartTime = value;
            Changed    = true;
        }
    }

    /// <summary>
    /// Setting an end date also turns HasEndDate on, so a later Save writes it.
    /// </summary>
    public DateTime EndDate
    {
        get => mEndDate;
        set
        {
            mEndDate    = value;
            mHasEndDate = true;
            Changed     = true;
        }
    }

    public TimeSpan EndTime
    {
        get => mEndTime;
        set
        {
            mEndTime = value;
            Changed  = true;
        }
    }

    public override void UpdateItems()
    {
        // Start and end show the short date plus the time as HH:mm; for example, 9 hours 5 minutes
        // gives 09:05. Without an end date the last column is empty, and a missing PIN shows as an
        // empty string.
        string[] items =
        {
            mPIN ?? "",
            mLocation,
            StartDate.ToShortDateString() + $" {StartTime.Hours:D2}:{StartTime.Minutes:D2}",
            HasEndDate ? EndDate.ToShortDateString() + $" {EndTime.Hours:D2}:{EndTime.Minutes:D2}" : ""
        };
        SetItems(mName, items);
    }

    public void Load(DataRow inRow)
    {
        mName       = inRow["Name"] as string;
        mPIN        = inRow["PIN"] as string;
        mOptions    = (Post.EOptions)(int)inRow["Options"];
        mLocation   = inRow["Location"] as string;
        mComments   = inRow["Comments"] as string;
        mStartDate  = (DateTime)inRow["StartDate"];

        // A null StartTime leaves mStartTime as it was. EndDate and EndTime are read only when
        // EndDate is present, and HasEndDate follows that column.
        if (!inRow.IsNull("StartTime")) mStartTime = (TimeSpan)inRow["StartTime"];

        mHasEndDate = !inRow.IsNull("EndDate");
        if (mHasEndDate)
        {
            mEndDate = (DateTime)inRow["EndDate"];
            if (!inRow.IsNull("EndTime")) mEndTime = (TimeSpan)inRow["EndTime"];
        }
    }

    public void Save(ConnMgr inConnMgr, PrimaryKey inSiteKey)
    {
        if (Deleted)
        {
            if (New) return;

            var sql = "DELETE FROM posts WHERE " + PrimaryKey.WhereClause;
            var query = new NonQuery(inConnMgr, sql);
            Key.AddWhereParms(query);
            query.Run();
            query.Close();
        }
        else if (New || Changed)
        {
            var sql = New ? "INSERT INTO " : "UPDATE ";
            sql += "posts SET FK_Sites=@FK_Sites, Options=@Options,Name=@Name, PIN=@PIN, Location=@Location, Comments=@Comments,StartDate=@StartDate, StartTime=@StartTime, EndDate=@EndDate, EndTime=@EndTime";
            if (!New)
                sql += " WHERE " + PrimaryKey.WhereClause;

            var q = new NonQuery(inConnMgr, sql);
            if (!New)
                Key.AddWhereParms(q);

            q.AddInputParameter("@FK_Sites",   inSiteKey);
            q.AddInputParameter("@Name",       mName);
            // An empty PIN is stored as null rather than as an empty string.
            q.AddInputParameter("@PIN",        string.IsNullOrEmpty(mPIN) ? null : mPIN);
            q.AddInputParameter("@Options",    (int)mOptions);
            q.AddInputParameter("@Location",   mLocation);
            q.AddInputParameter("@Comments",   mComments);
            q.AddInputParameter("@StartDate",  mStartDate);
            q.AddInputParameter("@StartTime",  mStartTime);

            // Without an end date both end columns are written as null, which clears any earlier
            // end on an update.
            if (mHasEndDate)
            {
                q.AddInputParameter("@EndDate",    mEndDate);
                q.AddInputParameter("@EndTime",    mEndTime);
            }
            else
            {
                q.AddInputParameter("@EndDate",    (PrimaryKey)null);
                q.AddInputParameter("@EndTime",    (PrimaryKey)null);
            }

            // The key returned by Run replaces Key.
            Key = q.Run(Key);
            q.Close();
        }
    }
}
