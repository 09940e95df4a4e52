/*
 * Groups the flag and code enumerations for patrol routes and user permissions; the Options class
 * itself holds no state.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace HQ.Guardsman
{
    public class Options
    {
        #region Patrol Routes
        /// <summary>
        /// The values are bits meant to be combined with |; for example, eActive | eNotifyOnEnter
        /// gives 0x100001.
        /// </summary>
        [FlagsAttribute]
        public enum EPatrolRouteOptions : int
        {
            eNone = 0,
            eActive = 0x1,
            eRequired = 0x400,
            eAllTagsRequired = 0x800,
            eNotifyOnCompletion = 0x1000,
            eNotifyWhenMissed = 0x2000,
            eNotifyOnEnter = 0x100000,
            eNotifyOnLeave = 0x200000,
        };

        /// <summary>
        /// These are plain codes, not flags: route kinds use 0 and 1, and border shapes start at
        /// 10.
        /// </summary>
        public enum EPatrolRouteType : int
        {
            eTagRoute = 0,
            eLineRoute = 1,
            eCircleBorder = 10,
            eRectBorder = 11,
            ePolyBorder = 12,
        };
        #endregion

        #region Permissions
        /// <summary>
        /// Some names share a bit: eLogin and eAllowSettings are both 0x1, and eEmpDefault equals
        /// eAllowNewIR.
        /// </summary>
        [FlagsAttribute]
        public enum EPerms : int
        {
            eNone = 0,
            eLogin = 0x1,
            eAddItems = 0x20000000,
            eDelItems = 0x40000000, // (1U << 30)
            eAllowSettings = 0x00000001,
            eAllowNetStatus = 0x00000002,
            eAllowRecordWaypoint = 0x00000004,
            eAllowExitApp = 0x00000008,
            eAllowCreateWaypoint = 0x00000010,
            eAllowStatus = 0x00000020,
            eAllowTracking = 0x00000040,
            eAllowNewIR = 0x00000080,
            eAllowNewCS = 0x00000100,      
            eEmpDefault = 0x00000080,
            /// <summary>
            /// 0x80000000 is beyond int's range, so unchecked wraps it to int.MinValue, the sign
            /// bit.
            /// </summary>
            ePatrolReports = unchecked((int)0x80000000), // (1U << 31)
        };
        #endregion

        public Options()
        {
        }
    }
}
