using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace HQ.App
{
    /// <summary>
    /// The codes the CMS (Denali) payroll export writes (ExportEmployeesToCSV), the sync
    /// divisions it sorts employees into, and the pieces the importers name without defining.
    /// </summary>
    internal partial class Importers
    {
        /// <summary>
        /// The licence type that makes a shift commissioned (licensetypes key).
        /// </summary>
        private const long kCommLicense = (long)LicenseManagerSys.ELicenseTypeKeys.eCommLicense;

        // CMS race codes, in the EEO-1 order of categories.
        private enum ECMS_Race { eHispanic = 1, eWhite = 2, eBlack = 3, ePacIslander = 4, eAsian = 5, eNativeAmerican = 6, eTwoorMore = 7 }

        // CMS marital status codes, as the federal withholding form numbers them.
        private enum ECMS_MaritalStatus { eSingle = 1, eMarried = 2 }

        // aaptypes keys less one (the export subtracts one before it compares).
        private enum ECMS_AAPType { eDisabledA = 0, eDisabledB = 1, eRecent = 2, eVet = 3 }

        private enum ECMS_Division { e1_DFW = 1, eKC = 2, eSTL = 3, eTeamDenali = 4 }

        private enum ECMS_State { eTexas = 1, eMissouri = 2, eKansas = 3 }

        /// <summary>
        /// Keys of the divisions that are synchronised with CMS.
        /// </summary>
        private static class DBMgr
        {
            public const long kSyncDivisionDFW = 1;
            public const long kSyncDivisionHouston = 2;
            public const long kSyncDivisionStLouis = 3;
            public const long kSyncDivisionKC = 4;
        }

        /// <summary>
        /// Collects the model's pretest answers: every object that carries a 'Question ID' or a
        /// 'Reason' becomes one PTResponse; arrays and nested objects are walked through, so a
        /// single object, a list, or a list under some key all give their entries.
        /// </summary>
        private static void ProcessOnePretestResponse(List<PTResponse> ioResponses, ref PTResponse? ioResponse, JToken inToken)
        {
            if (inToken is JArray larray)
            {
                foreach (JToken litem in larray)
                {
                    PTResponse? lone = null;
                    ProcessOnePretestResponse(ioResponses, ref lone, litem);
                }
                return;
            }
            if (inToken is not JObject lobj)
                return;

            foreach (JProperty lprop in lobj.Properties())
            {
                if (lprop.Name == "Question ID" || lprop.Name == "Reason")
                {
                    if (ioResponse == null)
                    {
                        ioResponse = new PTResponse();
                        ioResponses.Add(ioResponse);
                    }
                    if (lprop.Name == "Reason")
                        ioResponse.Reason = lprop.Value.ToString();
                    else
                        ioResponse.QuestionID = lprop.Value.ToString();
                }
                else
                {
                    PTResponse? lnested = null;
                    ProcessOnePretestResponse(ioResponses, ref lnested, lprop.Value);
                }
            }
        }
    }
}

namespace HQ
{
    public partial class Employee
    {
        /// <summary>
        /// The race recorded for a person (employees.Race), as the CMS export maps it.
        /// </summary>
        public enum ERace { eWhite, eAfricanAmerican, eAsian, eHawaiian, eMixed, eAlaskan, ePacIslander, eHispanic }
    }
}
