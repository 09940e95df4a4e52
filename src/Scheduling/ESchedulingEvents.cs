/*
 * Scheduling event codes backed by int, grouped in blocks of ten per area: master lock, vacancies,
 * actual shifts and appointments.
 */
namespace HQ.Scheduling
{
    public enum ESchedulingEvents : int
    {
        eNone = 0,

        /// <summary>
        /// Values within a block run consecutively from its base, leaving room for new codes before
        /// the next block.
        /// </summary>
        eMasterLockLocked = 10,
        eMasterLockLockedF = 11,
        eMasterLockUnlocked = 12,
        eMasterLockUnlockedF = 13,
        eMasterlockUnlockFailed = 14,

        eVacancyAdded = 20,
        eVacancyEdited = 21,
        eVacancyDeleted = 22,

        eActualShiftAdded = 30,
        eActualShiftUpdated = 31,

        eAppointmentRequested = 40,
        eAppointmentBooked = 41,
        eAppointmentReschedule = 42,
        eAppointmentCancelled = 43,
        eAppointmentReminder = 44
    }
}
