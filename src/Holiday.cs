/*
 * Builds a holiday from a data row and works out its next occurrence on or after a start date. The
 * date is either a fixed month and day, or the nth or last given weekday of a month. The
 * constructor reads the row and calls CalculateNext, which picks a helper by type. Employee-record
 * holidays get no computed date and always pass CheckRange.
 */
using System;
using System.Data;

namespace HQ
{

	public class Holiday
	{
		#region Field Data
		public enum EFields { eEmpBDay, eEmpHireDate, eEmpAnniversaryDate };
		public enum EType { eMonthDay, eOrdinal, eEmployeeRecord };
		public PrimaryKey mKey;
		public string mName;
		public DateTime mNextDate;
		public EType mType;
		public EFields mField;
		#endregion
		#region Constructor
		public Holiday(DataRow inRow, DateTime inStartDate)
		{
			mKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
			mName = inRow["Name"] as string;
			mType = (EType)(int)inRow["Type"];
			// When Field is null, mField keeps its default, eEmpBDay.
			if (!inRow.IsNull("Field"))
				mField = (EFields)(int)inRow["Field"];
			mNextDate = CalculateNext(inRow, inStartDate);
		}
		#endregion
		#region Public Properties
		public string Name { get { return mName; } }
		public DateTime NextDate { get { return mNextDate; } }
		#endregion
		#region Public Methods
		/// <summary>
		/// Both bounds are inclusive.
		/// </summary>
		public bool CheckRange(DateTime inStart, DateTime inEnd)
		{
			if (mType == EType.eEmployeeRecord)
				return true;
			if (mNextDate < inStart)
				return false;
			if (mNextDate > inEnd)
				return false;
			return true;
		}
		#endregion
		#region Protected Methods
		protected static DateTime CalculateNext_MonthDay(DateTime inBaseDate, int inMonth, int inDay)
		{
			DateTime baseDate = inBaseDate;
			// For example, base 2024-03-10 with month 1, day 5 gives 2024-01-05, which is already
			// past, so the result is 2025-01-05.
			DateTime result = new DateTime(baseDate.Year, inMonth, inDay);
			if (result >= baseDate)
				return result;
			return result.AddYears(1);
		}
		protected static DateTime CalculateNext_Ordinal(DateTime inBaseDate, int inOrdinal, DayOfWeek inDOW, int inMonth)
		{
			DateTime baseDate = inBaseDate;
			DateTime result = new DateTime(baseDate.Year, inMonth, 1);
			// 0 == last one of the month
			// 1..4 == nth one of the month
			if (inOrdinal == 0)
			{
				// Last occurrence: find the first matching weekday, then step a week at a time
				// until the next step would leave the month.
				while (result.DayOfWeek != inDOW)
					result = result.AddDays(1);
				DateTime nextMonth = result;
				while (nextMonth.Month == result.Month)
				{
					result = nextMonth;
					nextMonth = nextMonth.AddDays(7);
				}
			}
			else
			{
				while (result.DayOfWeek != inDOW)
					result = result.AddDays(1);
				// For example, ordinal 3 for Mondays in September 2024 goes from the first Monday,
				// the 2nd, plus 14 days to the 16th.
				result = result.AddDays((inOrdinal - 1) * 7);
			}
			if (result >= baseDate)
				return result;
			if (baseDate.Year >= DateTime.MaxValue.Year)
				return result.AddYears(1);
			// The date is recomputed from January 1 of next year, since a weekday's position
			// shifts from year to year.
			return CalculateNext_Ordinal(new DateTime(baseDate.Year + 1, 1, 1), inOrdinal, inDOW, inMonth);
		}
		#endregion
		#region Public Static Methods
		public static DateTime CalculateNext(DataRow inRow, DateTime inBaseDate)
		{
			EType type = (EType)(int)inRow["Type"];
			int month = (int)inRow["Month"];
			int day = (int)inRow["Day"];
			int ordinal = (int)inRow["Ordinal"];
			// The column counts from 1, so 1 becomes DayOfWeek.Sunday.
			DayOfWeek dow = ((DayOfWeek)((int)inRow["DOW"] - 1));
			// eEmployeeRecord leaves this as DateTime.MinValue.
			DateTime result = DateTime.MinValue;
			switch (type)
			{
				case EType.eMonthDay:
					result = CalculateNext_MonthDay(inBaseDate, month, day);
					break;
				case EType.eOrdinal:
					result = CalculateNext_Ordinal(inBaseDate, ordinal, dow, month);
					break;
				case EType.eEmployeeRecord:
					break;
			}
			return result;
		}
		#endregion
	}
}
