/*
 * A list item that summarises one post over a date range: lock status, the count of incomplete
 * shifts or an hours flag, scheduled hours, actual hours and overtime. UpdateItems recomputes
 * everything from the post's shifts and the employee list. It runs again whenever MasterLock is
 * set, because the lock column compares against that key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace HQ
{
	internal class LVI_SchPostStatus : PKListItem
	{
		private Post mPost;

		private PrimaryKey mMasterLock;

		private DateTime mStartDate;

		private DateTime mEndDate;

		private List<Employee> mEmployees;

		public LVI_SchPostStatus(Post inPost, DateTime inStartDate, DateTime inEndDate, List<Employee> inEmployees)
			: base(inPost.Key)
		{
			mPost = inPost;
			mStartDate = inStartDate;
			mEndDate = inEndDate;
			mEmployees = inEmployees;
			UpdateItems();
		}

		public Post GetPost => mPost;

		public PrimaryKey MasterLock
		{
			get
			{
				return mMasterLock;
			}
			set
			{
				mMasterLock = value;
				UpdateItems();
			}
		}

		public override void UpdateItems()
		{
			decimal d = 0m;
			decimal d2 = 0m;
			decimal d3 = 0m;
			int num = 0;
			if (mPost != null && mPost.Elements != null)
			{
				foreach (Shift element in mPost.Elements)
				{
					if (element.ActualShifts == null)
					{
						continue;
					}
					foreach (ActualShift actualShift in element.ActualShifts)
					{
						// Skips cancelled shifts and shifts whose scheduled end falls at or before
						// the range start.
						if (!actualShift.Cancelled && !(actualShift.ScheduledEnd <= mStartDate))
						{
							d += actualShift.ScheduledHours(mStartDate, mEndDate);
							decimal d4 = actualShift.ActualHours(mStartDate, mEndDate);
							d2 += d4;
							if (!actualShift.HasActualStart || !actualShift.HasActualEnd)
							{
								num++;
							}
						}
					}
				}
			}
			foreach (Employee mEmployee in mEmployees)
			{
				decimal d5 = mEmployee.ComputeActualHours(mPost, mStartDate, mEndDate);
				// Overtime counts only hours above 40 per employee, so 46 actual hours adds 6.
				if (d5 > 40m)
				{
					d3 += d5 - 40m;
				}
			}
			string text = "";
			string text2 = ((num != 0) ? num.ToString() : "");
			if (num == 0)
			{
				// With no open shifts, flags extra hours when scheduled is under 95% of actual
				// (for example 90 scheduled against 100 actual). Otherwise it flags missing hours
				// when actual is under 95% of scheduled. The guards keep both divisors non-zero.
				if (d2 > d && d / d2 < 95m / 100m)
				{
					text2 += Scheduling.SchedulingLocalization.s_Extra;
				}
				else if (d != 0m && d2 / d < 95m / 100m)
				{
					text2 += Scheduling.SchedulingLocalization.s_Hours;
				}
			}
			string text3 = $"{d:F2}";
			string text4 = $"{d2:F2}";
			string text5 = $"{d3:F2}";
			if (mPost.Status(mStartDate) == Post.EStatus.eLocked)
			{
				if (mPost.MasterLock(mStartDate) == mMasterLock)
				{
					text = Scheduling.SchedulingLocalization.s_Locked;
				}
				else
				{
					text = Scheduling.SchedulingLocalization.s_LockedBy + " " + mPost.LockingUser(mStartDate);
				}
			}
			string[] item = new string[5] { text, text2, text3, text4, text5 };
			SetItems(mPost.Owner.Name + "/" + mPost.Name, item);
			if (text2.Length != 0)
			{
				base.ForeColor = Color.Red;
			}
			else
			{
				base.ForeColor = Color.Black;
			}
		}
	}
}
