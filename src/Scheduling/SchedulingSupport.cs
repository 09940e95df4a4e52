/*
 * Turns a scheduling event value into a localized message for display, and falls back to a fixed
 * text for any value it does not list.
 */
namespace HQ.Scheduling
{
    public class SchedulingSupport
    {
        /// <summary>
        /// Looks up the SchedulingLocalization string for the event. The forced master-lock lock
        /// and unlock events get their own strings, separate from the plain ones.
        /// </summary>
        public static string EventMessage(ESchedulingEvents inEvent)
        {
            string ret;

            switch (inEvent)
            {
                case ESchedulingEvents.eNone:
                    ret = SchedulingLocalization.s_None;
                    break;
                case ESchedulingEvents.eMasterLockLocked:
                    ret = SchedulingLocalization.s_MLLocked;
                    break;
                case ESchedulingEvents.eMasterLockLockedF:
                    ret = SchedulingLocalization.s_MLForceLocked;
                    break;
                case ESchedulingEvents.eMasterLockUnlocked:
                    ret = SchedulingLocalization.s_MLUnlocked;
                    break;
                case ESchedulingEvents.eMasterLockUnlockedF:
                    ret = SchedulingLocalization.s_MLForceUnlocked;
                    break;
                case ESchedulingEvents.eMasterlockUnlockFailed:
                    ret = SchedulingLocalization.s_MLUnlockFailed;
                    break;
                case ESchedulingEvents.eVacancyAdded:
                    ret = SchedulingLocalization.s_VacancyAdded;
                    break;
                case ESchedulingEvents.eVacancyEdited:
                    ret = SchedulingLocalization.s_VacancyUpdated;
                    break;
                case ESchedulingEvents.eVacancyDeleted:
                    ret = SchedulingLocalization.s_VacancyDeleted;
                    break;
                case ESchedulingEvents.eActualShiftAdded:
                    ret = SchedulingLocalization.s_ASAdded;
                    break;
                case ESchedulingEvents.eActualShiftUpdated:
                    ret = SchedulingLocalization.s_ASUpdated;
                    break;
                // Any value not listed above, including one added to ESchedulingEvents later,
                // returns the literal "<Unknown>", which is not localized.
                default:
                    ret = "<Unknown>";
                    break;
            }

            return ret;
        }
    }
}
