/*
 * Nested enumerations of integer codes on the partial UsageLog class, covering access types,
 * date-of-birth and name search methods, evaluations and logged actions.
 */
namespace HQ.App
{
    partial class UsageLog:PrimaryKeyTable
    {
        /// <summary>
        /// eTestView, eTestUnlock and eArchives take the values 1, 2 and 3 implicitly.
        /// </summary>
        public enum EAccessType
        {
            eSearchLog = 0,
            eTestView,
            eTestUnlock,
            eArchives,
        }

         public enum EDobSearch
        {
            eUnknown = 0,
            eNone = 1,
            eExact = 2,
            eMonthDay = 3,
        }

        public enum EDrawEvaluation
        {
            eNone = 0,
            eSatisfactory = 1,
            eUnsatisfactory = 2,
        }

        public enum ENameSearch
        {
            eUnknown = 0,
            eNone = 1,
            eHidden = 2,
            eExact = 3,
            eMetaphone = 4,
            eSoundex = 5,
            eExactCaseLess = 6,
            eStartsWith = 7,
        }

        public enum EAlertEvaluation
        {
            eUnexamined = 0,
            eViewed = 1,
            eAlertOnly = 2,
            eMiscellaneous = 3,
            eNoMapMatch = 4,
            eFalsePositive = 5,
            eTruePositive = 6,
            eStopAndSecure = 7,
        }

        /// <summary>
        /// Actions are grouped by tens, and a member without a value follows the one before it, so
        /// eLicenseReleased is 4, eTestClose 11, eRecordsExport 22 and eUnderUtilization 31.
        /// Declaring eLogout before eLogIn has no effect on their values.
        /// </summary>
        public enum EAction
        {
            eLogout = 2,
            eLogIn = 1,
            eLicenseAcquired = 3,
            eLicenseReleased,
            eTestOpen = 10,
            eTestClose,
            eTestExport,
            eRecordsOpen = 20,
            eRecordsClose,
            eRecordsExport,
            eVerifyEmployee = 30,
            eUnderUtilization,
            eEPCEntry = 40,
            eEPCTemp = 49,
        }
    }
}
