namespace HQ.EntryControl
{
    /// <summary>
    /// Summary description for EntryControlPoint.
    /// </summary>
    public class EntryControlPoint
    {
        /// <summary>
        /// Numbers are grouped: below 10 for code events, 10s for requests, 20s for notices from
        /// the controller.
        /// </summary>
        public enum EDoorEvents
        {
            eNone,                  // None
            eRawCodeEntry,          // Access code entered, no evaluation
            eEntryFailure,          // Access attempted, fail event logged
            eUnlockRequest = 10,    // Unlock primary lock
            eLockRequest,           // Lock primary lock
            eUnlockNotification=20, // Primary unlock notification from door controller
            eLockNotification,      // Primary lock notification from door controller
        }

        public enum EDoorEventParms
        {
            eRelockDelay,
        }

        /// <summary>
        /// Values are stored as ints in the access rows, so their order and numbers must not
        /// change.
        /// </summary>
        public enum EDoorAccessType
        {
            eNoAccess,      // No access to door
            eFullAccess,    // Permanent access to door
            eOnDutyOnly,    // On duty access at and out of duty
            eOnDutyStrict,  // On duty only access at duty
        }

        public EntryControlPoint()
        {
        }

        #region Helpers

        public static string EventMessage(EDoorEvents inEvent)
        {
            switch(inEvent)
            {
            case EDoorEvents.eNone:
                return "None";
            case EDoorEvents.eRawCodeEntry:
                return "Raw Code";
            case EDoorEvents.eEntryFailure:
                return "Entry Failure";
            case EDoorEvents.eUnlockRequest:
                return "Request Unlock Door";
            case EDoorEvents.eLockRequest:
                return "Request Lock Door";
            case EDoorEvents.eUnlockNotification:
                return "Notify Unlock Door";
            case EDoorEvents.eLockNotification:
                return "Notify Locked Door";
            default:
                return "<Unknown>";
            }
        }

        /// <summary>
        /// Display text for an access level; an unlisted value shows "&lt;Unknown&gt;".
        /// </summary>
        public static string DoorAccess(EDoorAccessType inAccess)
        {
            switch(inAccess)
            {
            case EDoorAccessType.eNoAccess:
                return "No Access";
            case EDoorAccessType.eFullAccess:
                return "Unrestricted Access";
            case EDoorAccessType.eOnDutyOnly:
                return "On Duty";
            case EDoorAccessType.eOnDutyStrict:
                return "On Duty (Strict)";
            default:
                return "<Unknown>";
            }
        }
        
        #endregion
    }
}
