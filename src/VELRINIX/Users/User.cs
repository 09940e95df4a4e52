using System;

namespace HQ.Users {

    public class User {
        public enum EUserEvents {
            eNone = 0,
            eLogin = 1,
            eLogout = 2,
            eNewVersion = 3,
            eLockedOut = 4,
            ePasswordExpired = 5,
            ePasswordNeedsReset = 6,
            eSuspended = 7,
            /// <summary>
            /// Value 10 leaves a gap after 7; stored codes depend on these numbers, so existing
            /// members must keep their values.
            /// </summary>
            eAssignedToChecklistItem = 10
        }

        /// <summary>
        /// Event Code To String
        /// </summary>
        /// <param name="inEvent">EUserEvents</param>
        /// <returns>string</returns>
        public static string EventMessage(User.EUserEvents inEvent) {
            switch (inEvent) {
                case EUserEvents.eNone:
                    return UsersLocalization.s_None;
                case EUserEvents.eLogin:
                    return UsersLocalization.s_Login;
                case EUserEvents.eLogout:
                    return UsersLocalization.s_Logout;
                case EUserEvents.eNewVersion:
                    return UsersLocalization.s_NewVersion;
                case EUserEvents.eAssignedToChecklistItem:
                    return UsersLocalization.s_AssignedToCL;
                default:
                    return "<Unknown>";
            }
        }
    }
}
