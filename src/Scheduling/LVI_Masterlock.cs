/*
 * Shows one master-lock period as a read-only list row: user name, date range, status text and
 * percent complete, colored by status. Setting Status or PctComplete redraws the row at once
 * through UpdateItems; nothing here writes to the database.
 */
using System;
using System.Data;
using System.Drawing;

namespace HQ.Scheduling;

public class LVI_Masterlock : PKListItem
{
    private Payroll.EMasterLockStatus mStatus;
    private PrimaryKey               mUserKey;
    private string                   mUsername;
    private DateTime                 mStartDate;
    private DateTime                 mEndDate;

    private double mPctComplete;

    public LVI_Masterlock(DataRow inRow) : base(inRow)
    {
        mStatus   = (Payroll.EMasterLockStatus)(int)inRow["Status"];
        mUsername = inRow["FullName"] as string;
        mUserKey  = new PrimaryKey(inRow, "UserKey", PrimaryKey.EOwner.eUnknown);
        mStartDate = (DateTime)inRow["StartDate"];
        mEndDate   = (DateTime)inRow["EndDate"];
        UpdateItems();
    }

    public Payroll.EMasterLockStatus Status
    {
        get => mStatus;
        set
        {
            mStatus = value;
            UpdateItems();
        }
    }

    public double PctComplete
    {
        get => mPctComplete;
        set
        {
            mPctComplete = value;
            UpdateItems();
        }
    }

    public PrimaryKey UserKey => mUserKey;

    public DateTime StartDate => mStartDate;
    public DateTime EndDate   => mEndDate;

    public override void UpdateItems()
    {
        // The end date is treated as exclusive, so StartDate 03/01 with EndDate 03/15 shows as
        // 03/01-03/14.
        var from = string.Format("{0}-{1}",
            mStartDate.ToString("MM/dd"),
            mEndDate.AddDays(-1).ToString("MM/dd"));
        var status = Payroll.Status(mStatus);
        // F0 rounds to a whole number, so 42.6 shows as 43.
        var completed = mPctComplete.ToString("F0");

        var items = new[] { mUsername, from, status, completed };

        SetItems(items);

        // Statuses other than these three leave ForeColor as it already was.
        switch (mStatus)
        {
            case Payroll.EMasterLockStatus.eOpen:
                ForeColor = Color.DarkRed;
                break;
            case Payroll.EMasterLockStatus.eSchReady:
                ForeColor = Color.DarkGreen;
                break;
            case Payroll.EMasterLockStatus.eProcessed:
                ForeColor = Color.Black;
                break;
        }
    }
}
