/*
 * Defines two bit-flag enums; values combine with bitwise OR, and eAll and eDefault equal -1,
 * setting every bit.
 */
namespace HQ.Scheduling;

public class Benefits
{
	public enum EOptions
	{
		eNone = 0,
		eOnPaycheck = 1,
		eOnOvertime = 2,
		eOnHolidays = 4,
		eOnVacation = 8,
		eOnSickLeave = 0x10,
		eOvertime = 0x20,
		eAll = -1,
		eDefault = -1
	}

	public enum ERequirements
	{
		eNone = 0,
		eNoCallOffs = 1,
		eNoLateCallOffs = 2,
		eAlwaysOnTime = 4,
		eNoDiscipline = 8,
		eCriteria = 0x10
	}
}
