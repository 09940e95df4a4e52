/*
 * Runs named one-off maintenance jobs chosen by a per-machine setting. RunImporters reads
 * RUN_IMPORTERS, clears it, then looks up each comma-separated name in sImporters and calls the
 * matching ImporterBody with the shared connection and a fresh counter. Methods whose signature
 * already matches are stored directly; the rest are wrapped in lambdas that drop the counter. The
 * two file-based jobs call GetFile and skip their work when it returns null. Failures are logged
 * per job and never stop the remaining names.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace HQ.App
{
    internal partial class Importers
    {
        /// <summary>
        /// Common shape for every entry: the connection plus a count the body may raise. Wrapped
        /// entries leave the count untouched, so their log line reports 0.
        /// </summary>
        private delegate void ImporterBody(ConnMgr inConnMgr, ref int processed);

        /// <summary>
        /// The one-off importers and fixes, by the name the RUN_IMPORTERS setting lists them under.
        /// Those that count their work fill in processed; those that pick a file ask for it.
        /// </summary>
        private static readonly Dictionary<string, ImporterBody> sImporters = new Dictionary<string, ImporterBody>(StringComparer.OrdinalIgnoreCase)
        {
            { "ExportTimeRecords_DOL", (ConnMgr c, ref int p) => ExportTimeRecords_DOL(c) },
            { "ExportEmployeesToCSV_DOL", (ConnMgr c, ref int p) => ExportEmployeesToCSV_DOL(c) },
            { "ExportEmployeesToCSV", (ConnMgr c, ref int p) => ExportEmployeesToCSV(c) },
            { "ConvertCMSPayrollReportToCSV", (ConnMgr c, ref int p) => { string f = GetFile(); if (f != null) ConvertCMSPayrollReportToCSV(f); } },
            { "PullCBSVAuditTrail", PullCBSVAuditTrail },
            { "PullCBSVAuditDocuments", PullCBSVAuditDocuments },
            { "CreateZALROVIATestStats", CreateZALROVIATestStats },
            { "CreateContractsForBadgeAuths", CreateContractsForBadgeAuths },
            { "MovePolyAuthEACsToTestCodes", MovePolyAuthEACsToTestCodes },
            { "AssignGMIDs", AssignGMIDs },
            { "ExportContractList", ExportContractList },
            { "CorrectDORLEVIADefaultExpirations", CorrectDORLEVIADefaultExpirations },
            { "CorrectDORLEVIAExpirationDates", CorrectDORLEVIAExpirationDates },
            { "FindIncorrectTranslations", FindIncorrectTranslations },
            { "CorrectTranslations", CorrectTranslations },
            { "ImportPolyQuestions", (ConnMgr c, ref int p) => { string f = GetFile(); if (f != null) ImportPolyQuestions(f, c, ref p); } },
            { "UpdateCharges", UpdateCharges },
            { "ExportDORLEVIAClientList", ExportDORLEVIAClientList },
            { "FixModDates", FixModDates },
            { "CollectBadgePickUpDates", CollectBadgePickUpDates },
            { "CreateHireReport", CreateHireReport },
            { "CreatePETestHistory", CreatePETestHistory },
            { "CreatePayHistory", CreatePayHistory },
            { "CreateOFCCPReport", CreateOFCCPReport },
            { "UpdateDocumentOwners", UpdateDocumentOwners },
            { "CorrectPolygraphQuestionReferences", CorrectPolygraphQuestionReferences },
            { "CorrectDFWSSNs", CorrectDFWSSNs },
            { "ImportDORLEVIABadges", ImportDORLEVIABadges },
            { "RetrieveHireActStats", (ConnMgr c, ref int p) => RetrieveHireActStats(c) },
            { "AnalyzeRPSDLeonOverlap", (ConnMgr c, ref int p) => AnalyzeRPSDLeonOverlap(c) },
            { "ExportEmployeesToGroupByClassOffering", (ConnMgr c, ref int p) => ExportEmployeesToGroupByClassOffering(c) },
            { "ExportContractEmployeesToGroup", (ConnMgr c, ref int p) => ExportContractEmployeesToGroup(c) },
            { "NormalizeEmpHistory", (ConnMgr c, ref int p) => NormalizeEmpHistory(c) },
            { "Import_Sheriffs", Import_Sheriffs },
            { "Import_LEAs", Import_LEAs },
            { "CorrectLockedStatus", (ConnMgr c, ref int p) => CorrectLockedStatus(c) },
            { "UpdateChargeAmounts", (ConnMgr c, ref int p) => UpdateChargeAmounts(c) },
            { "CompareRicardosExams", (ConnMgr c, ref int p) => CompareRicardosExams(c) },
            { "CorrectTestDocs", (ConnMgr c, ref int p) => CorrectTestDocs(c) },
            { "ParseChaseCSV", (ConnMgr c, ref int p) => ParseChaseCSV() },
            { "UpdateTDCJIDs", (ConnMgr c, ref int p) => UpdateTDCJIDs(c) },
            { "RemoveDuplicateFringe", (ConnMgr c, ref int p) => RemoveDuplicateFringe(c) },
            { "ImportDFWADEBadges", ImportDFWADEBadges },
            { "VerifyEmployeeListFromCougar", (ConnMgr c, ref int p) => VerifyEmployeeListFromCougar(c) },
            { "ImportActData", ImportActData },
            { "SplitInventory", (ConnMgr c, ref int p) => SplitInventory(c) },
            { "FixPhoneNumbers", (ConnMgr c, ref int p) => FixPhoneNumbers(c) },
        };

        /// <summary>
        /// Called once after login. Runs, in the order given, the importers that this machine's local
        /// setting RUN_IMPORTERS names (comma separated), on the calling thread, since several ask
        /// for a file or show a message. The setting is cleared first, so each is a one-off run.
        /// Returns whether any ran, and no tasks left to wait for: each body has finished on return.
        /// </summary>
        public static (bool, List<Task>) RunImporters(ConnMgr inConnMgr)
        {
            // A missing setting reads as the empty default, so nothing runs and the list comes
            // back null rather than empty.
            string lnames = inConnMgr.ReadLocalSetting("RUN_IMPORTERS", "");
            if (string.IsNullOrWhiteSpace(lnames))
                return (false, null);

            // The setting is cleared before any body runs, so a job that throws or hangs is not
            // retried at the next login; to run it again, the setting must be written again.
            inConnMgr.SaveLocalSetting("RUN_IMPORTERS", "");
            bool lran = false;
            // Names run in the listed order, and duplicates run again: "AssignGMIDs, FixModDates"
            // runs two jobs, while "FixModDates,FixModDates" runs one job twice. An empty piece
            // from "A,,B" trims to "" and is logged as unknown.
            foreach (string lname in lnames.Split(','))
            {
                ImporterBody lbody;
                // The lookup ignores case, so "fixmoddates" finds FixModDates; an unknown name is
                // logged and leaves lran unchanged.
                if (!sImporters.TryGetValue(lname.Trim(), out lbody))
                {
                    Logger.gLogger.Error("RunImporters: no importer named " + lname.Trim());
                    continue;
                }
                // Reset for each job, so one job's count never carries into the next log line.
                int lprocessed = 0;
                try
                {
                    lbody(inConnMgr, ref lprocessed);
                    Logger.gLogger.Log(string.Format("RunImporters: {0} done, {1} processed", lname.Trim(), lprocessed));
                }
                catch (Exception ex)
                {
                    // The exception is only logged; the loop goes on with the next name.
                    Logger.gLogger.Error(ex, "RunImporters: " + lname.Trim());
                }
                // Reached after both a success and a caught exception, so true means some known
                // name was attempted, not that it succeeded.
                lran = true;
            }
            // An empty list, never null here, since every body finished synchronously above.
            return (lran, new List<Task>());
        }
    }
}
