/*
 * A list item that shows an employee's name and schedule error count for one post over a date
 * range. It is coloured red when errors exist, burlywood when scheduled and actual hours differ,
 * and black otherwise. The constructor calls UpdateItems so the row is filled immediately.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	public class LVI_EmployeeStatus : PKListItem
	{
		private Employee mEmployee;

		private Post mPost;

		private DateTime mStartDate;

		private DateTime mEndDate;

		public LVI_EmployeeStatus(Employee inEmployee, Post inPost, DateTime inStartDate, DateTime inEndDate)
			: base(inEmployee.Key)
		{
			mEmployee = inEmployee;
			mPost = inPost;
			mStartDate = inStartDate;
			mEndDate = inEndDate;
			UpdateItems();
		}

		public Employee GetEmployee => mEmployee;

		public override void UpdateItems()
		{
			int num = mEmployee.ComputeScheduleErrors(mPost, mStartDate, mEndDate);
			// Zero errors show as a blank cell rather than 0.
			string text = ((num != 0) ? num.ToString() : "");
			decimal num2 = mEmployee.ComputeScheduledHours(mPost, mStartDate, mEndDate);
			decimal num3 = mEmployee.ComputeActualHours(mPost, mStartDate, mEndDate);
			string[] item = new string[1] { text };
			SetItems(mEmployee.NameLF, item);
			if (num != 0)
			{
				base.ForeColor = Color.Red;
			}
			else if (num2 != num3)
			{
				base.ForeColor = Color.BurlyWood;
			}
			else
			{
				base.ForeColor = Color.Black;
			}
		}
	}
}
