/*
 * Turns the test, scheduling, lock-status and result enums into translated display text, and keeps
 * a timed cache of result wording per test type and language. It also runs configurable CSV
 * exports of badge, polygraph and random-pool test data. An export reads its definition rows into
 * a ReportVars and fetches subject rows for the chosen basis. It then gathers results, fringe
 * values, class data and addresses before CreateHeader and ExportReport write matching columns
 * through AddField. TestExportIO carries the export key and date range in and per-test tallies
 * out, and nested classes manage five-digit test codes and score EyeDetect exams.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ;
using HQ.App;

namespace HQ
{
	#region Tests

	/// <summary>
	/// Holds only static members and nested types. The one piece of state shared between calls is
	/// the result-wording cache below, which every call to InstCodeForTestType reads and changes.
	/// </summary>
	public class Tests
	{
		public const int TRUE = 1;
		public const int FALSE = 0;

		/// <summary>
		/// One entry per test type and language pair, each holding all three translated result
		/// strings. Entries live until InstCodeForTestType finds one past its expiry time. Nothing
		/// else in this class clears the list.
		/// </summary>
		private static List<SInstCodeCache> sInstCodeCache = new List<SInstCodeCache>();

		/// <summary>
		/// Returns a fixed English label for an event and does not go through the translator,
		/// unlike the other label methods here. Aliases such as eSendReport or eBadgeScheduleAdded
		/// share the value, and so the label, of the member they alias. ePolygraphVideoFileNotify,
		/// ePolygraphVideoCopyNotify and any value outside the enum give "&lt;Unknown&gt;".
		/// </summary>
		public static string EventMessage(ETestEvents inEvent)
		{
			switch (inEvent)
			{
			case ETestEvents.eNone:
				return "None";
			case ETestEvents.ePolygraphCancelled:
				return "Polygraph Cancelled";
			case ETestEvents.ePolygraphNoShow:
				return "Polygraph No Show";
			case ETestEvents.ePolygraphCheckedIn:
				return "Polygraph CheckedIn";
			case ETestEvents.ePolygraphCompleted:
				return "Polygraph Completed";
			case ETestEvents.ePolygraphOpenedTest:
				return "Polygraph Opened";
			case ETestEvents.ePolygraphReviewed:
				return "Polygraph Reviewed";
			case ETestEvents.ePolygraphScheduled:
				return "Polygraph Scheduled";
			case ETestEvents.ePolygraphReScheduled:
				return "Polygraph Schedule Change";
			case ETestEvents.ePolygraphReScheduledInt:
				return "Polygraph Schedule Change (internal)";
			case ETestEvents.ePolygraphVoided:
				return "Polygraph Voided";
			case ETestEvents.ePolygraphSendReport:
				return "Send Polygraph Report";
			case ETestEvents.ePolygraphCreated:
				return "Polygraph Created";
			case ETestEvents.ePolygraphPaid:
				return "Polygraph Paid";
			case ETestEvents.eMyTestCreated:
				return "MyTest Created";
			case ETestEvents.eMyTestPaid:
				return "MyTest Paid";
			case ETestEvents.eMyTestScheduled:
				return "MyTest Scheduled";
			case ETestEvents.eMyTestReady:
				return "MyTest Ready";
			case ETestEvents.eMyTestHolding:
				return "MyTest Holding";
			case ETestEvents.eMyTestCompleted:
				return "MyTest Completed";
			case ETestEvents.eMyTestCancelled:
				return "MyTest Cancelled";
			case ETestEvents.eMyTestReminder:
				return "MyTest Reminder";
			case ETestEvents.ePolygraphScheduledContact:
				return "Polygraph Scheduled - Contact";
			case ETestEvents.ePolygraphVideoRequest:
				return "Polygraph Video Requested";
			case ETestEvents.ePolygraphVideoCopyRequest:
				return "Polygraph Video Copy Request";
			case ETestEvents.ePolygraphISOFileRequest:
				return "Polygraph ISO File Request";
			case ETestEvents.ePolygraphVideoProcess:
				return "Polygraph Video Process Tracker";
			case ETestEvents.eBadgeScheduled:
				return "Badge Scheduled";
			case ETestEvents.eBadgeScheduleUpdated:
				return "Badge Schedule Updated";
			case ETestEvents.ePretestComplete:
				return "Pretest Complete";
			case ETestEvents.eScoreComplete:
				return "Scoring Complete";
			case ETestEvents.ePosttestComplete:
				return "Posttest Complete";
			case ETestEvents.eAutoPretestComplete:
				return "Auto Pretest Complete";
			case ETestEvents.eAutoScoreComplete:
				return "Auto Scoring Complete";
			case ETestEvents.eAutoFinalized:
				return "Auto Finalized";
			case ETestEvents.eQuestionnaireSubmitted:
				return "Questionnaire Submitted";
			default:
				return "<Unknown>";
			}
		}

		/// <summary>
		/// Each known value is looked up through TranslateInternal, with the enum value as key and
		/// the English text as default. eReportSent and eReportRequest return fixed English text
		/// without translation. Any other value gives "Unknown", untranslated.
		/// </summary>
		public static string TestLogging(ETestLogging inValue)
		{
			switch (inValue)
			{
			case ETestLogging.eOpen:
				return CTranslator.TranslateInternal(ETestLogging.eOpen, "Open");
			case ETestLogging.eReOpen:
				return CTranslator.TranslateInternal(ETestLogging.eReOpen, "Re-Open");
			case ETestLogging.eLogin:
				return CTranslator.TranslateInternal(ETestLogging.eLogin, "Login");
			case ETestLogging.eLogout:
				return CTranslator.TranslateInternal(ETestLogging.eLogout, "Logout");
			case ETestLogging.eSubmit:
				return CTranslator.TranslateInternal(ETestLogging.eSubmit, "Submit Questionnaire");
			case ETestLogging.eCheckIn:
				return CTranslator.TranslateInternal(ETestLogging.eCheckIn, "Check-in");
			case ETestLogging.eStartVideoRec:
				return CTranslator.TranslateInternal(ETestLogging.eStartVideoRec, "Recording Started");
			case ETestLogging.eStopVideoRec:
				return CTranslator.TranslateInternal(ETestLogging.eStopVideoRec, "Recording Stopped");
			case ETestLogging.eStartManageExam:
				return CTranslator.TranslateInternal(ETestLogging.eStartManageExam, "Start ManageExam");
			case ETestLogging.eStopManageExam:
				return CTranslator.TranslateInternal(ETestLogging.eStopManageExam, "Stop ManageExam");
			case ETestLogging.eStartPreTest:
				return CTranslator.TranslateInternal(ETestLogging.eStartPreTest, "Start Pretest");
			case ETestLogging.eEndPretest:
				return CTranslator.TranslateInternal(ETestLogging.eEndPretest, "End Pretest");
			case ETestLogging.eAutoPretest:
				return CTranslator.TranslateInternal(ETestLogging.eAutoPretest, "Auto-Pretest");
			case ETestLogging.ePrepared:
				return CTranslator.TranslateInternal(ETestLogging.ePrepared, "Exam Prepared");
			case ETestLogging.eStartExam:
				return CTranslator.TranslateInternal(ETestLogging.eStartExam, "Start Exam");
			case ETestLogging.eEndExam:
				return CTranslator.TranslateInternal(ETestLogging.eEndExam, "End Exam");
			case ETestLogging.eAutoScoredExam:
				return CTranslator.TranslateInternal(ETestLogging.eAutoScoredExam, "Auto-Scored Exam");
			case ETestLogging.eStartPosttest:
				return CTranslator.TranslateInternal(ETestLogging.eStartPosttest, "Start Posttest");
			case ETestLogging.eEndPostTest:
				return CTranslator.TranslateInternal(ETestLogging.eEndPostTest, "End Posttest");
			case ETestLogging.eMoviePlay:
				return CTranslator.TranslateInternal(ETestLogging.eMoviePlay, "Movie Started");
			case ETestLogging.eMovieStop:
				return CTranslator.TranslateInternal(ETestLogging.eMovieStop, "Movie Stopped");
			case ETestLogging.eDetailReport:
				return CTranslator.TranslateInternal(ETestLogging.eDetailReport, "Detail Report");
			case ETestLogging.eDVDRequest:
				return CTranslator.TranslateInternal(ETestLogging.eDVDRequest, "DVD Request");
			case ETestLogging.ePayment:
				return CTranslator.TranslateInternal(ETestLogging.ePayment, "Payment");
			case ETestLogging.eReportSent:
				return "Report Sent";
			case ETestLogging.eReportRequest:
				return "Report Requested";
			case ETestLogging.eExported:
				return CTranslator.TranslateInternal(ETestLogging.eExported, "Exported");
			case ETestLogging.eCanceledExport:
				return CTranslator.TranslateInternal(ETestLogging.eCanceledExport, "Cancelled Export");
			case ETestLogging.eImported:
				return CTranslator.TranslateInternal(ETestLogging.eImported, "Imported");
			case ETestLogging.eNoShow:
				return CTranslator.TranslateInternal(ETestLogging.eNoShow, "No Show");
			case ETestLogging.eComplete:
				return CTranslator.TranslateInternal(ETestLogging.eComplete, "Complete");
			case ETestLogging.eCancelled:
				return CTranslator.TranslateInternal(ETestLogging.eCancelled, "Cancelled");
			case ETestLogging.eVoided:
				return CTranslator.TranslateInternal(ETestLogging.eVoided, "Voided");
			case ETestLogging.eAutoComplete:
				return CTranslator.TranslateInternal(ETestLogging.eAutoComplete, "Auto-Complete");
			case ETestLogging.eReviewed:
				return CTranslator.TranslateInternal(ETestLogging.eReviewed, "Reviewed");
			case ETestLogging.eDocReviewed:
				return CTranslator.TranslateInternal(ETestLogging.eDocReviewed, "Document Reviewed");
			case ETestLogging.eAutoReviewed:
				return CTranslator.TranslateInternal(ETestLogging.eAutoReviewed, "Auto Reviewed");
			default:
				return "Unknown";
			}
		}

		/// <summary>
		/// Labels for the scheduling log codes. Both Log overloads write these and the ETestLogging
		/// codes into the same testlog Type column, so this overload and the one above read the
		/// same column through different enums.
		/// </summary>
		public static string TestLogging(ESchLogging inValue)
		{
			switch (inValue)
			{
			case ESchLogging.eScheduled:
				return CTranslator.TranslateInternal(ESchLogging.eScheduled, "Scheduled");
			case ESchLogging.ePayment:
				return CTranslator.TranslateInternal(ESchLogging.ePayment, "Payment Entered");
			case ESchLogging.eNoShow:
				return CTranslator.TranslateInternal(ESchLogging.eNoShow, "No Show");
			case ESchLogging.eComplete:
				return CTranslator.TranslateInternal(ESchLogging.eComplete, "Complete");
			case ESchLogging.eCancelled:
				return CTranslator.TranslateInternal(ESchLogging.eCancelled, "Cancelled");
			case ESchLogging.eVoided:
				return CTranslator.TranslateInternal(ESchLogging.eVoided, "Voided");
			default:
				return "Unknown";
			}
		}

		/// <summary>
		/// Removes the eTopLevel bit before matching, unless the value is exactly eTopLevel, which
		/// keeps the bit so it can match "Generic Test". Example: eTopLevel | eQuestionnaire is
		/// 0x5, becomes 0x4 and gives "Questionnaire". eTTPolygraph | eTopLevel becomes 0x12 and
		/// gives "TeleTester Polygraph". eSubTest is zero, so a bare zero gives "Sub-test". A value
		/// with any other mix of bits, such as eEyeDetect | eVerifEye, matches no case and gives
		/// "Unknown Type".
		/// </summary>
		public static string TypeName(ETestTypes inType)
		{
			if (inType != ETestTypes.eTopLevel)
			{
				inType &= ~ ETestTypes.eTopLevel;
			}
			switch (inType)
			{
			case ETestTypes.eSubTest:
				return CTranslator.TranslateInternal(ETestTypes.eSubTest, "Sub-test");
			case ETestTypes.eTopLevel:
				return CTranslator.TranslateInternal(ETestTypes.eTopLevel, "Generic Test");
			case ETestTypes.ePolygraphQs:
				return CTranslator.TranslateInternal(ETestTypes.ePolygraphQs, "Polygraph Exam");
			case ETestTypes.eQuestionnaire:
				return CTranslator.TranslateInternal(ETestTypes.eQuestionnaire, "Questionnaire");
			case ETestTypes.eContEd:
				return CTranslator.TranslateInternal(ETestTypes.eContEd, "Educational");
			case ETestTypes.eTeleTester:
				return CTranslator.TranslateInternal(ETestTypes.eTeleTester, "TeleTester Exam");
			case ETestTypes.eTTPolygraph:
				return CTranslator.TranslateInternal(ETestTypes.eTTPolygraph, "TeleTester Polygraph");
			case ETestTypes.eEyeDetect:
				return CTranslator.TranslateInternal(ETestTypes.eEyeDetect, "EyeDetect");
			case ETestTypes.eVerifEye:
				return CTranslator.TranslateInternal(ETestTypes.eVerifEye, "VerifEye");
			default:
				return "Unknown Type";
			}
		}

		/// <summary>
		/// Formats a quantity with unit names and rescales day and month counts to larger units.
		/// Days under 31 stay days, days under 365 become whole months (value / 30), and larger
		/// counts become whole years, with "½" when at least 182 days remain. Months under 12 stay
		/// months; otherwise they become years with "½" when at least 6 months remain. eCustom
		/// keeps the caller's unit names, and eUndefined returns the bare number.
		/// </summary>
		public static string Display(EQuestionUnitType inUnits, int inValue, string inSingularUnit, string inPluralUnit)
		{
			string text = "";
			if (inUnits == EQuestionUnitType.eUndefined)
			{
				return inValue.ToString();
			}
			if (inUnits == EQuestionUnitType.eDays)
			{
				// Zero and negative day counts also land here and come out plural, for example "0
				// Days", because only a value of exactly 1 takes the singular name.
				if (inValue < 31)
				{
					inSingularUnit = CTranslator.TranslateInternal("s_UnitDay", "Day");
					inPluralUnit = CTranslator.TranslateInternal("s_UnitDays", "Days");
				}
				else if (inValue < 365)
				{
					// Integer division lets a value pass through two branches. Example: 45 days
					// gives 1, shown as "1 Month". 364 days gives 12, which the month branch below
					// turns into 1 year with no half mark.
					inValue /= 30;
					inUnits = EQuestionUnitType.eMonths;
				}
				else
				{
					// Example: 550 days gives 1 with remainder 185, so the half mark is added and
					// the text is "1½ Year". The singular name is chosen from the whole part
					// alone.
					inValue = Math.DivRem(inValue, 365, out var remainder);
					if (remainder >= 182)
					{
						text = "½";
					}
					inUnits = EQuestionUnitType.eYears;
				}
			}
			if (inUnits == EQuestionUnitType.eMonths)
			{
				if (inValue < 12)
				{
					inSingularUnit = CTranslator.TranslateInternal("s_UnitMonth", "Month");
					inPluralUnit = CTranslator.TranslateInternal("s_UnitMonths", "Months");
				}
				else
				{
					// Example: 18 months gives 1 with remainder 6, so the text is "1½ Year". 30
					// months gives 2 with remainder 6, so the text is "2½ Years".
					inValue = Math.DivRem(inValue, 12, out var remainder2);
					if (remainder2 >= 6)
					{
						text = "½";
					}
					inUnits = EQuestionUnitType.eYears;
				}
			}
			if (inUnits == EQuestionUnitType.eYears)
			{
				inSingularUnit = CTranslator.TranslateInternal("s_Year", "Year");
				inPluralUnit = CTranslator.TranslateInternal("s_Years", "Years");
			}
			if (inValue == 1)
			{
				return $"{inValue}{text} {inSingularUnit}";
			}
			return $"{inValue}{text} {inPluralUnit}";
		}

		/// <summary>
		/// Label for a failure code, translated with the enum value as key. Values outside the four
		/// members give "Unknown Code", untranslated.
		/// </summary>
		public static string FailureCode(EFailureCode inCode)
		{
			switch (inCode)
			{
			case EFailureCode.eFail:
				return CTranslator.TranslateInternal(EFailureCode.eFail, "Fail");
			case EFailureCode.ePass:
				return CTranslator.TranslateInternal(EFailureCode.ePass, "Pass");
			case EFailureCode.eNotApplicable:
				return CTranslator.TranslateInternal(EFailureCode.eNotApplicable, "Not Applicable");
			case EFailureCode.eCanProcess:
				return CTranslator.TranslateInternal(EFailureCode.eCanProcess, "Can Process");
			default:
				return "Unknown Code";
			}
		}

		/// <summary>
		/// Wording for a test series result. Truthful, deceptive and inconclusive read the matching
		/// text column from the test type definition of the series' top-level result, taking the
		/// first row if several come back. Any other code, a series with no such row, or a null
		/// column falls back to the untranslated default from DefInstCode. Unlike
		/// InstCodeForTestType, this path neither translates nor caches.
		/// </summary>
		public static string InstCodeForTestSeries(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, EInstCode inCode)
		{
			if (inCode == EInstCode.eTruthful || inCode == EInstCode.eDeceptive || inCode == EInstCode.eInconclusive)
			{
				string sql = "SELECT Text_DI, Text_NDI, Text_Inc FROM testresults INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index INNER JOIN testtypesdef ON testtypes.FK_TestTypeDef=testtypesdef.PK_Index WHERE FK_TestSeries=@FK_TestSeries AND ParentTest IS NULL";
				Query query = new Query(inConnMgr, sql, "testresults");
                query.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
				DataTable dataTable = query.Run();
				query.Close();
				if (dataTable.Rows.Count > 0)
				{
					string text = null;
					if (inCode == EInstCode.eTruthful)
					{
						text = dataTable.Rows[0]["Text_NDI"] as string;
					}
					else if (inCode == EInstCode.eDeceptive)
					{
						text = dataTable.Rows[0]["Text_DI"] as string;
					}
					else if (inCode == EInstCode.eInconclusive)
					{
						text = dataTable.Rows[0]["Text_Inc"] as string;
					}
					if (text != null)
					{
						return text;
					}
				}
			}
			return DefInstCode(inCode);
		}

		/// <summary>
		/// Returns the wording for a truthful, deceptive or inconclusive result on one test type in
		/// one language, caching all three translated strings together. A null language means
		/// CLang.Default. Any other code, and any test type with no testtypes row, falls back to
		/// DefInstCode in the requested language.
		/// </summary>
		public static string InstCodeForTestType(ConnMgr inConnMgr, PrimaryKey inTestTypeKey, EInstCode inCode, CLang inLang = null)
		{
			if (inLang == null)
			{
				inLang = CLang.Default;
			}
			// Entries match on both test type key and language. An expired entry is removed and
			// the loop is left at once, because changing a List while foreach is still walking it
			// throws on the next step. Leaving sends the call on to a fresh database read, which
			// rebuilds the entry.
			foreach (SInstCodeCache item in sInstCodeCache)
			{
				if (item.TestTypeKey == inTestTypeKey && item.Lang == inLang)
				{
					if (item.Expiration < DateTime.Now)
					{
						sInstCodeCache.Remove(item);
						break;
					}
					// Each hit moves the expiry another 120 minutes out, so the text is reloaded
					// only after two hours without a read of that test type and language.
					item.Expiration = DateTime.Now.AddMinutes(120.0);
					if (inCode == EInstCode.eTruthful)
					{
						return item.Text_NDI;
					}
					if (inCode == EInstCode.eDeceptive)
					{
						return item.Text_DI;
					}
					if (inCode == EInstCode.eInconclusive)
					{
						return item.Text_Inc;
					}
				}
			}
			// Reached on a cache miss or after an expired entry was dropped. A code other than the
			// three cached ones also reaches this point, even on a cache hit, and skips the query
			// to go straight to DefInstCode.
			if (inCode == EInstCode.eTruthful || inCode == EInstCode.eDeceptive || inCode == EInstCode.eInconclusive)
			{
				string sql = "SELECT Text_DI, Text_NDI, Text_Inc FROM testtypes INNER JOIN testtypesdef ON testtypes.FK_TestTypeDef=testtypesdef.PK_Index WHERE testtypes.PK_Index=@TestType";
				Query query = new Query(inConnMgr, sql, "testtypes");
                query.AddInputParameter("@TestType", inTestTypeKey);
				DataTable dataTable = query.Run();
				query.Close();
				if (dataTable.Rows.Count > 0)
				{
					SInstCodeCache item2 = new SInstCodeCache
					{
						TestTypeKey = inTestTypeKey,
						Lang = inLang,
						Expiration = DateTime.Now.AddMinutes(120.0),
						Text_DI = dataTable.Rows[0]["Text_DI"] as string,
						Text_NDI = dataTable.Rows[0]["Text_NDI"] as string,
						Text_Inc = dataTable.Rows[0]["Text_Inc"] as string
					};
					// Each of the three strings is translated in up to three steps. First its own
					// text goes through a translator instance. Then the enum code goes through the
					// static Translate, with the database text as default. If both give null, the
					// built-in wording for that code in the requested language replaces it. The
					// cache therefore stores finished display text, never the raw column value.
					CTranslator cTranslator = new CTranslator(inConnMgr, PrimaryKey.EOwner.eUnknown, null);
					CTranslation cTranslation = cTranslator.Translate(inLang, item2.Text_DI);
					if (cTranslation == null)
					{
						cTranslation = CTranslator.Translate(inConnMgr, EInstCode.eDeceptive, inLang, item2.Text_DI);
					}
					if (cTranslation == null)
					{
						item2.Text_DI = DefInstCode(inConnMgr, EInstCode.eDeceptive, inLang);
					}
					else
					{
						item2.Text_DI = cTranslation.Translation;
					}
					cTranslation = cTranslator.Translate(inLang, item2.Text_NDI);
					if (cTranslation == null)
					{
						cTranslation = CTranslator.Translate(inConnMgr, EInstCode.eTruthful, inLang, item2.Text_NDI);
					}
					if (cTranslation == null)
					{
						item2.Text_NDI = DefInstCode(inConnMgr, EInstCode.eTruthful, inLang);
					}
					else
					{
						item2.Text_NDI = cTranslation.Translation;
					}
					cTranslation = cTranslator.Translate(inLang, item2.Text_Inc);
					if (cTranslation == null)
					{
						cTranslation = CTranslator.Translate(inConnMgr, EInstCode.eInconclusive, inLang, item2.Text_Inc);
					}
					if (cTranslation == null)
					{
						item2.Text_Inc = DefInstCode(inConnMgr, EInstCode.eInconclusive, inLang);
					}
					else
					{
						item2.Text_Inc = cTranslation.Translation;
					}
					// The entry is added only after all three strings are translated. The switch
					// below always returns, because the outer test already limited inCode to these
					// three values.
					sInstCodeCache.Add(item2);
					switch (inCode)
					{
					case EInstCode.eTruthful:
						return item2.Text_NDI;
					case EInstCode.eDeceptive:
						return item2.Text_DI;
					case EInstCode.eInconclusive:
						return item2.Text_Inc;
					}
				}
			}
			return DefInstCode(inConnMgr, inCode, inLang);
		}

		/// <summary>
		/// Built-in wording for each code, looked up through TranslateInternal with the enum value
		/// as key and English text as default. eError, eNotCompleted, eNoisy and values outside the
		/// enum keep the untranslated "Unknown Code".
		/// </summary>
		public static string DefInstCode(EInstCode inCode)
		{
			string result = "Unknown Code";
			switch (inCode)
			{
			case EInstCode.eNoInstCode:
				result = CTranslator.TranslateInternal(EInstCode.eNoInstCode, "InstCode not used");
				break;
			case EInstCode.eNoResponse:
				result = CTranslator.TranslateInternal(EInstCode.eNoResponse, "No Response");
				break;
			case EInstCode.eTruthful:
				result = CTranslator.TranslateInternal(EInstCode.eTruthful, "No Deception Indicated");
				break;
			case EInstCode.eInconclusive:
				result = CTranslator.TranslateInternal(EInstCode.eInconclusive, "Inconclusive");
				break;
			case EInstCode.eDeceptive:
				result = CTranslator.TranslateInternal(EInstCode.eDeceptive, "Deception Indicated");
				break;
			case EInstCode.eNotApplicable:
				result = CTranslator.TranslateInternal(EInstCode.eNotApplicable, "Not Applicable");
				break;
			case EInstCode.eNotTested:
				result = CTranslator.TranslateInternal(EInstCode.eNotTested, "Not Tested");
				break;
			case EInstCode.eNoShow:
				result = CTranslator.TranslateInternal(EInstCode.eNoShow, "No Show");
				break;
			}
			return result;
		}

		/// <summary>
		/// Gives the same wordings as the overload above, fetched through the database translator
		/// for a non-default language. A null or default language is handed to the untranslated
		/// overload. Codes without a case return "Unknown Code", untranslated.
		/// </summary>
		public static string DefInstCode(ConnMgr inConnMgr, EInstCode inCode, CLang inLang)
		{
			if (inLang == null || inLang == CLang.Default)
			{
				return DefInstCode(inCode);
			}
			string result = "Unknown Code";
			switch (inCode)
			{
			case EInstCode.eNoInstCode:
				result = CTranslator.Translate(inConnMgr, EInstCode.eNoInstCode, inLang, "InstCode not used").Translation;
				break;
			case EInstCode.eNoResponse:
				result = CTranslator.Translate(inConnMgr, EInstCode.eNoResponse, inLang, "No Response").Translation;
				break;
			case EInstCode.eTruthful:
				result = CTranslator.Translate(inConnMgr, EInstCode.eTruthful, inLang, "No Deception Indicated").Translation;
				break;
			case EInstCode.eInconclusive:
				result = CTranslator.Translate(inConnMgr, EInstCode.eInconclusive, inLang, "Inconclusive").Translation;
				break;
			case EInstCode.eDeceptive:
				result = CTranslator.Translate(inConnMgr, EInstCode.eDeceptive, inLang, "Deception Indicated").Translation;
				break;
			case EInstCode.eNotApplicable:
				result = CTranslator.Translate(inConnMgr, EInstCode.eNotApplicable, inLang, "Not Applicable").Translation;
				break;
			case EInstCode.eNotTested:
				result = CTranslator.Translate(inConnMgr, EInstCode.eNotTested, inLang, "Not Tested").Translation;
				break;
			case EInstCode.eNoShow:
				result = CTranslator.Translate(inConnMgr, EInstCode.eNoShow, inLang, "No Show").Translation;
				break;
			}
			return result;
		}

		/// <summary>
		/// Picks one label for a set of lock bits by testing them in a fixed order. Only a value of
		/// exactly zero is Open. Voided, Cancelled, Complete and Offline win over the progress
		/// stages, which are then checked from Posttest Complete back to In-Progress, followed by
		/// WebApp, Checked-In, Movie and Logged-In. Example: Complete plus Logged-In gives
		/// "Complete". Bits with no test of their own, such as eVideoRecording or eNoShow alone,
		/// give "Unknown".
		/// </summary>
		public static string Status(ELockStatus inStatus)
		{
			if (inStatus == ELockStatus.eOpen)
			{
				return CTranslator.TranslateInternal(ELockStatus.eOpen, "Open");
			}
			if ((inStatus & ELockStatus.eVoided) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eVoided, "Voided");
			}
			if ((inStatus & ELockStatus.eCancelled) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eCancelled, "Cancelled");
			}
			if ((inStatus & ELockStatus.eComplete) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eComplete, "Complete");
			}
			if ((inStatus & ELockStatus.eOffline) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eOffline, "Offline");
			}
			if ((inStatus & ELockStatus.ePostTestComplete) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.ePostTestComplete, "Posttest Complete");
			}
			if ((inStatus & ELockStatus.eExamComplete) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eExamComplete, "Exam Complete");
			}
			// A checked-in subject whose pretest is done but who is not in progress reads as
			// Checked-In. With eInProgress also set, this test fails and the next one gives
			// "Pre-test Complete".
			if ((inStatus & ELockStatus.ePretestComplete) != 0 && (inStatus & ELockStatus.eCheckedIn) != 0 && (inStatus & ELockStatus.eInProgress) == 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eCheckedIn, "Checked-In");
			}
			if ((inStatus & ELockStatus.ePretestComplete) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.ePretestComplete, "Pre-test Complete");
			}
			if ((inStatus & ELockStatus.eInProgress) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eInProgress, "In-Progress");
			}
			if ((inStatus & ELockStatus.eExaminerWeb) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eExaminerWeb, "WebApp");
			}
			if ((inStatus & ELockStatus.eCheckedIn) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eCheckedIn, "Checked-In");
			}
			if ((inStatus & ELockStatus.eMovie) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eMovie, "Movie");
			}
			if ((inStatus & ELockStatus.eLoggedIn) != 0)
			{
				return CTranslator.TranslateInternal(ELockStatus.eLoggedIn, "Logged-In");
			}
			return "Unknown";
		}

		/// <summary>
		/// Follows the same order of tests as Status(ELockStatus), fetching each label from the
		/// database translator for inLang. It has no combined Checked-In test, so that case reads
		/// as Pre-test Complete here. A null or default language goes to the untranslated overload.
		/// </summary>
		public static string Status(ConnMgr inConnMgr, ELockStatus inStatus, CLang inLang)
		{
			if (inLang == null || inLang == CLang.Default)
			{
				return Status(inStatus);
			}
			if (inStatus == ELockStatus.eOpen)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eOpen, inLang, "Open").Translation;
			}
			if ((inStatus & ELockStatus.eVoided) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eVoided, inLang, "Voided").Translation;
			}
			if ((inStatus & ELockStatus.eCancelled) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eCancelled, inLang, "Cancelled").Translation;
			}
			if ((inStatus & ELockStatus.eComplete) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eComplete, inLang, "Complete").Translation;
			}
			if ((inStatus & ELockStatus.eOffline) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eOffline, inLang, "Offline").Translation;
			}
			if ((inStatus & ELockStatus.ePostTestComplete) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.ePostTestComplete, inLang, "Posttest Complete").Translation;
			}
			if ((inStatus & ELockStatus.eExamComplete) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eExamComplete, inLang, "Exam Complete").Translation;
			}
			if ((inStatus & ELockStatus.ePretestComplete) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.ePretestComplete, inLang, "Pre-test Complete").Translation;
			}
			if ((inStatus & ELockStatus.eInProgress) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eInProgress, inLang, "In-Progress").Translation;
			}
			if ((inStatus & ELockStatus.eExaminerWeb) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eExaminerWeb, inLang, "WebApp").Translation;
			}
			if ((inStatus & ELockStatus.eCheckedIn) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eCheckedIn, inLang, "Checked-In").Translation;
			}
			if ((inStatus & ELockStatus.eMovie) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eMovie, inLang, "Movie").Translation;
			}
			if ((inStatus & ELockStatus.eLoggedIn) != 0)
			{
				return CTranslator.Translate(inConnMgr, ELockStatus.eLoggedIn, inLang, "Logged-In").Translation;
			}
			return "Unknown";
		}

		/// <summary>
		/// Label for a question type, translated with the enum value as key. Aliases such as
		/// eRelevant share their member's label. eMaxPretest, eRRT, the Poly-prefixed types, the
		/// eSaveQuestionInBarks types and eVariableQuestion have no case and give "Unknown Type".
		/// </summary>
		public static string QuestionTypeName(EQuestionTypes inType)
		{
			switch (inType)
			{
			case EQuestionTypes.eNormal:
				return CTranslator.TranslateInternal(EQuestionTypes.eNormal, "Normal");
			case EQuestionTypes.eAudio:
				return CTranslator.TranslateInternal(EQuestionTypes.eAudio, "Audio");
			case EQuestionTypes.eDate:
				return CTranslator.TranslateInternal(EQuestionTypes.eDate, "Date");
			case EQuestionTypes.eDateTime:
				return CTranslator.TranslateInternal(EQuestionTypes.eDateTime, "Date/Time");
			case EQuestionTypes.eImage:
				return CTranslator.TranslateInternal(EQuestionTypes.eImage, "Image");
			case EQuestionTypes.eNumeric:
				return CTranslator.TranslateInternal(EQuestionTypes.eNumeric, "Numeric");
			case EQuestionTypes.eText:
				return CTranslator.TranslateInternal(EQuestionTypes.eText, "Text");
			case EQuestionTypes.eDeprecated:
				return CTranslator.TranslateInternal(EQuestionTypes.eDeprecated, "Normal (Dep)");
			case EQuestionTypes.eFringeVar:
				return CTranslator.TranslateInternal(EQuestionTypes.eFringeVar, "Variable (fringe)");
			case EQuestionTypes.eDisqualifier:
				return CTranslator.TranslateInternal(EQuestionTypes.eDisqualifier, "Disqualifier");
			case EQuestionTypes.eExamControl:
				return CTranslator.TranslateInternal(EQuestionTypes.eExamControl, "Exam Control");
			case EQuestionTypes.eExamSDampening:
				return CTranslator.TranslateInternal(EQuestionTypes.eExamSDampening, "Super Dampening");
			case EQuestionTypes.eExamRelevant:
				return CTranslator.TranslateInternal(EQuestionTypes.eExamRelevant, "Exam Relevant");
			case EQuestionTypes.eExamSRelevant:
				return CTranslator.TranslateInternal(EQuestionTypes.eExamSRelevant, "Sacrifice Relevant");
			case EQuestionTypes.eInformational:
				return CTranslator.TranslateInternal(EQuestionTypes.eInformational, "Informational");
			case EQuestionTypes.eIrrelevant:
				return CTranslator.TranslateInternal(EQuestionTypes.eIrrelevant, "Irrelevant");
			default:
				return "Unknown Type";
			}
		}

		/// <summary>
		/// True for the six exam-phase question types. eExamComparison and eExamIrrelevant alias
		/// eExamControl and eIrrelevant, so they also count. Pretest types and the Poly-prefixed
		/// types from 41 up return false.
		/// </summary>
		public static bool IsPolygraphQuestion(EQuestionTypes inType)
		{
			if (inType == EQuestionTypes.eExamControl || inType == EQuestionTypes.eExamRelevant || inType == EQuestionTypes.eExamSRelevant || inType == EQuestionTypes.eExamSDampening || inType == EQuestionTypes.eInformational || inType == EQuestionTypes.eIrrelevant)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Label for a schedule status, translated with the enum value as key. Values outside the
		/// six members give "&lt;unknown&gt;", untranslated.
		/// </summary>
		public static string Status(ESchPolyStatus inStatus)
		{
			switch (inStatus)
			{
			case ESchPolyStatus.eOpen:
				return CTranslator.TranslateInternal(ESchPolyStatus.eOpen, "Open");
			case ESchPolyStatus.eInUse:
				return CTranslator.TranslateInternal(ESchPolyStatus.eInUse, "In Use");
			case ESchPolyStatus.eCancelled:
				return CTranslator.TranslateInternal(ESchPolyStatus.eCancelled, "Cancelled");
			case ESchPolyStatus.eVoided:
				return CTranslator.TranslateInternal(ESchPolyStatus.eVoided, "Voided");
			case ESchPolyStatus.eNoShow:
				return CTranslator.TranslateInternal(ESchPolyStatus.eNoShow, "No Show");
			case ESchPolyStatus.eRescheduled:
				return CTranslator.TranslateInternal(ESchPolyStatus.eRescheduled, "Rescheduled");
			default:
				return "<unknown>";
			}
		}

		/// <summary>
		/// Label for a student status. The label "Active" is for eNormal, whose value is 0.
		/// ExportReport uses this overload for the class status column.
		/// </summary>
		public static string Status(EExtStudentStatus inStatus)
		{
			switch (inStatus)
			{
			case EExtStudentStatus.eNormal:
				return CTranslator.TranslateInternal(EExtStudentStatus.eNormal, "Active");
			case EExtStudentStatus.eDropped:
				return CTranslator.TranslateInternal(EExtStudentStatus.eDropped, "Dropped");
			case EExtStudentStatus.ePassed:
				return CTranslator.TranslateInternal(EExtStudentStatus.ePassed, "Passed");
			case EExtStudentStatus.eFailed:
				return CTranslator.TranslateInternal(EExtStudentStatus.eFailed, "Failed");
			default:
				return "Unknown";
			}
		}

		public static string Status(EExtClassStatus inStatus)
		{
			switch (inStatus)
			{
			case EExtClassStatus.eOpen:
				return CTranslator.TranslateInternal(EExtClassStatus.eOpen, "Open");
			case EExtClassStatus.eInProgress:
				return CTranslator.TranslateInternal(EExtClassStatus.eInProgress, "In Progess");
			case EExtClassStatus.eClosed:
				return CTranslator.TranslateInternal(EExtClassStatus.eClosed, "Closed");
			case EExtClassStatus.eCancelled:
				return CTranslator.TranslateInternal(EExtClassStatus.eCancelled, "Cancelled");
			default:
				return "Unknown";
			}
		}

		/// <summary>
		/// Label for a fringe type, used as the second column of TestFringe list items. Values
		/// outside the enum give "&lt;unknown&gt;".
		/// </summary>
		public static string FringeType(EFringeTypes inType)
		{
			switch (inType)
			{
			case EFringeTypes.eText:
				return CTranslator.TranslateInternal(EFringeTypes.eText, "Text");
			case EFringeTypes.eFile:
				return CTranslator.TranslateInternal(EFringeTypes.eFile, "File");
			case EFringeTypes.eVariable:
				return CTranslator.TranslateInternal(EFringeTypes.eVariable, "Variable");
			case EFringeTypes.eKey:
				return CTranslator.TranslateInternal(EFringeTypes.eKey, "Key");
			case EFringeTypes.eContact:
				return CTranslator.TranslateInternal(EFringeTypes.eContact, "Contact");
			default:
				return "<unknown>";
			}
		}

		/// <summary>
		/// Lists the labels of the set flags in a fixed order, each followed by a space. The result
		/// therefore keeps a trailing space, and is empty when no listed flag is set;
		/// eAllowCustomValue has no label. Example: eWeb | eMandatory gives "Mandatory Web ".
		/// </summary>
		public static string FringeOptions(EFringeOptions inOptions)
		{
			string text = "";
			if ((inOptions & EFringeOptions.eMandatory) != 0)
			{
				text = text + CTranslator.TranslateInternal(EFringeOptions.eMandatory, "Mandatory") + " ";
			}
			if ((inOptions & EFringeOptions.eWeb) != 0)
			{
				text = text + CTranslator.TranslateInternal(EFringeOptions.eWeb, "Web") + " ";
			}
			if ((inOptions & EFringeOptions.eReport) != 0)
			{
				text = text + CTranslator.TranslateInternal(EFringeOptions.eReport, "Report") + " ";
			}
			if ((inOptions & EFringeOptions.eRecordDefs) != 0)
			{
				text = text + CTranslator.TranslateInternal(EFringeOptions.eRecordDefs, "Record Defaults") + " ";
			}
			if ((inOptions & EFringeOptions.eUppercase) != 0)
			{
				text = text + CTranslator.TranslateInternal(EFringeOptions.eUppercase, "Uppercase") + " ";
			}
			if ((inOptions & EFringeOptions.eDeprecated) != 0)
			{
				text = text + CTranslator.TranslateInternal(EFringeOptions.eDeprecated, "Deprecated") + " ";
			}
			return text;
		}

		/// <summary>
		/// Label for a dependency check. eNotApplicable and ePassOrFail have no case and give
		/// "Unknown".
		/// </summary>
		public static string CheckIf(ETestDepCheckIf inCheckIf)
		{
			switch (inCheckIf)
			{
			case ETestDepCheckIf.eAnswered:
				return CTranslator.TranslateInternal(ETestDepCheckIf.eAnswered, "Answered");
			case ETestDepCheckIf.eNotAnswered:
				return CTranslator.TranslateInternal(ETestDepCheckIf.eNotAnswered, "Not Answered");
			case ETestDepCheckIf.ePassed:
				return CTranslator.TranslateInternal(ETestDepCheckIf.ePassed, "Passed");
			case ETestDepCheckIf.eFailed:
				return CTranslator.TranslateInternal(ETestDepCheckIf.eFailed, "Failed");
			default:
				return "Unknown";
			}
		}

		/// <summary>
		/// Label for a badge schedule status, translated with the enum value as key. Values outside
		/// the enum give "&lt;unknown&gt;".
		/// </summary>
		public static string BadgeScheduleStatus(EBadgeScheduleStatus inStatus)
		{
			switch (inStatus)
			{
			case EBadgeScheduleStatus.eCancelled:
				return CTranslator.TranslateInternal(EBadgeScheduleStatus.eCancelled, "Cancelled");
			case EBadgeScheduleStatus.eComplete:
				return CTranslator.TranslateInternal(EBadgeScheduleStatus.eComplete, "Complete");
			case EBadgeScheduleStatus.eNormal:
				return CTranslator.TranslateInternal(EBadgeScheduleStatus.eNormal, "Normal");
			case EBadgeScheduleStatus.eNoShow:
				return CTranslator.TranslateInternal(EBadgeScheduleStatus.eNoShow, "No Show");
			case EBadgeScheduleStatus.ePartialNoShow:
				return CTranslator.TranslateInternal(EBadgeScheduleStatus.ePartialNoShow, "No Show (Partial)");
			case EBadgeScheduleStatus.eTentative:
				return CTranslator.TranslateInternal(EBadgeScheduleStatus.eTentative, "Tentative");
			default:
				return "<unknown>";
			}
		}

		/// <summary>
		/// Writes one testlog row of the given type against a test series, stamped with the current
		/// UTC time. Any exception while building or running the insert is caught and dropped, so
		/// the returned task always completes normally and callers get no sign that nothing was
		/// written.
		/// </summary>
		public static async Task Log(ConnMgr inConnMgr, ETestLogging inLogType, PrimaryKey inTestSeriesKey)
		{
			try
			{
				string sql = "INSERT testlog SET Type=@Type, LogDate=@LogDate, FK_TestSeries=@FK_TestSeries";
                NonQuery q = new NonQuery(inConnMgr, sql);
                q.AddInputParameter("@Type", (int)inLogType);
                q.AddInputParameter("@LogDate", DateTime.UtcNow);
                q.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
				await q.RunAsync();
				q.Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Same as the series overload, but keys the row by schedule. The ESchLogging values start
		/// at 1000, above every ETestLogging value, so codes from the two enums stay apart in the
		/// shared Type column.
		/// </summary>
		public static async Task Log(ConnMgr inConnMgr, ESchLogging inLogType, PrimaryKey inScheduleKey)
		{
			try
			{
				string sql = "INSERT testlog SET Type=@Type, LogDate=@LogDate, FK_Schedule=@FK_Schedule";
                NonQuery q = new NonQuery(inConnMgr, sql);
                q.AddInputParameter("@Type", (int)inLogType);
                q.AddInputParameter("@LogDate", DateTime.UtcNow);
                q.AddInputParameter("@FK_Schedule", inScheduleKey);
				await q.RunAsync();
				q.Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Lists active examiners whose user account is also active and whose ExamType equals the
		/// test type's integer value exactly, sorted by name with one display column each. Returns
		/// null rather than an empty array when none match, so callers must check for null.
		/// </summary>
		public static PKListItem[] GetExaminerList(ConnMgr inConnMgr, ETestTypes inTestType)
		{
			string sql = "SELECT users.FullName, testexaminers.PK_Index FROM testexaminers INNER JOIN users ON testexaminers.FK_Users=users.PK_Index WHERE testexaminers.Active=@Active AND users.Active=@Active AND ExamType=@ExamType ORDER BY FullName";
			Query query = new Query(inConnMgr, sql, "users");
            query.AddInputParameter("@Active", true);
            query.AddInputParameter("@ExamType", (int)inTestType);
			DataTable dataTable = query.Run();
			query.Close();
			if (dataTable.Rows.Count == 0)
			{
				return null;
			}
			PKListItem[] array = new PKListItem[dataTable.Rows.Count];
			int num = 0;
			foreach (DataRow row in dataTable.Rows)
			{
				string[] items = new string[1] { row["FullName"] as string };
				PKListItem item = new PKListItem(row, items);
				array[num++] = item;
			}
			return array;
		}

		/// <summary>
		/// Finds the contract behind a test series through its polygraph authorization and prints
		/// the card for that contract. Returns false unless exactly one row comes back. True means
		/// only that a contract was found, since PrintTeleTesterCard returns nothing and may stop
		/// early when no printer is chosen.
		/// </summary>
		public static bool PrintTeleTesterCardWithTestSeries(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inTestSeriesKey)
		{
			string sql = "SELECT FK_Contracts FROM testseries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index WHERE testseries." + PrimaryKey.WhereClause;
			Query query = new Query(inConnMgr, sql, "testseries");
            inTestSeriesKey.AddWhereParms(query);
			DataTable dataTable = query.Run();
			query.Close();
			if (dataTable.Rows.Count != 1)
			{
				return false;
			}
			PrintTeleTesterCard(inConnMgr, inEmployeeKey, new PrimaryKey(dataTable.Rows[0], "FK_Contracts"));
			return true;
		}

		/// <summary>
		/// Needs a printer chosen for TELETESTERCARD; with none it returns before any query. The
		/// query joins the employee's test code with the contract's authorizations, limited to two
		/// fixed testtypes.Type values. An employee without a test code, or a contract without such
		/// an authorization, yields an empty table for the report. The user can still back out at
		/// PrepareToPrint, which leaves nothing printed.
		/// </summary>
		public static void PrintTeleTesterCard(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inContractKey)
		{
			Printer printer = Printer.GetPrinter("TELETESTERCARD", "You have not selected a printer for printing TeleTester cards.");
			if (printer == null)
			{
				return;
			}
			string sql = "SELECT employees.FirstName, employees.LastName, testcodes.Code AS PTSC,poly_auths.EAC, testtypes.Name AS TestType, clients.Name AS ClientName FROM employees INNER JOIN testcodes ON testcodes.FK_Employees=employees.PK_Index INNER JOIN poly_auths ON poly_auths.FK_Contracts=@ContractKey INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index WHERE (testtypes.Type=@Type1 OR testtypes.Type=@Type2) AND employees." + PrimaryKey.WhereClause;
			Query query = new Query(inConnMgr, sql, "employees");
            inEmployeeKey.AddWhereParms(query);
			query.AddInputParameter("@ContractKey", inContractKey);
			query.AddInputParameter("@Type1", 16);
			query.AddInputParameter("@Type2", 18);
			DataTable dataTable = query.Run();
			query.Close();
			HQ.Reports.ReportProxy reportProxy = new HQ.Reports.ReportProxy("HQ.Polygraphs.TeleTesterCard", dataTable, inConnMgr, inCanRename: true, null, null);
			printer = printer.PrepareToPrint("TELETESTERCARD", "TeleTester Card", "Print TeleTester Card");
			if (printer != null && printer.SetupReport(reportProxy))
			{
				reportProxy.PrintToPrinter(1, collated: true, 1, 1);
				reportProxy.Close();
				reportProxy.Dispose();
			}
		}

		/// <summary>
		/// Changes the rows in place. Each question text gets its translation appended after a
		/// blank line, and each answer, when the row has one, gets its translation in parentheses.
		/// A missing translation leaves that text as it was. Rows with a null AnswerKey come from
		/// questions that have no answers in the LEFT JOIN.
		/// </summary>
		private static void TranslateQuestionsInTable(ConnMgr inConnMgr, DataTable dt, CLang inTranslationLang)
		{
			foreach (DataRow row in dt.Rows)
			{
				CTranslation cTranslation = CTranslator.Translate(inConnMgr, PrimaryKey.EOwner.eTestQuestion, new PrimaryKey(row, "QuestionKey"), inTranslationLang);
				if (cTranslation != null)
				{
					row["Question"] = $"{row["Question"]}\r\n\r\n{cTranslation.Translation}";
				}
				if (!row.IsNull("AnswerKey"))
				{
					cTranslation = CTranslator.Translate(inConnMgr, PrimaryKey.EOwner.eTestAnswers, new PrimaryKey(row, "AnswerKey"), inTranslationLang);
					if (cTranslation != null)
					{
						row["Answer"] = $"{row["Answer"]} ({cTranslation.Translation})";
					}
				}
			}
		}

		/// <summary>
		/// Builds one row per question and answer of a test type, ordered by question ordinal and
		/// then answer key, and shows it in the TestQuestions report. The option bits only add
		/// filters. Without eDeprecatedQuestions or eDeprecatedAnswers those rows are removed.
		/// Without eExamQuestions only types up to eMaxPretest remain. eTranslations adds
		/// inTranslationLang text to each row.
		/// </summary>
		public static void PrintQuestionList(ConnMgr inConnMgr, PrimaryKey inTestTypeKey, EQuestionListOptions inOptions, CLang inTranslationLang, CLang inLang, PrimaryKey inDivision)
		{
			string text = "SELECT testanswers.PK_Index AS AnswerKey, testanswers.Descr AS Answer, testanswers.Failure, testanswers.Default, testanswers.Deprecated AS AnsDeprecated,testquestions.Question, testquestions.ID, testquestions.Deprecated, testquestions.PK_Index AS QuestionKey, testquestions.Ordinal,testtypes.Name AS TestName, testtypes.Descr AS TestDescr, testtypes.Type AS TestType, testtypes.UseCBSV FROM testtypes INNER JOIN testquestions ON testquestions.FK_TestTypes=testtypes.PK_Index AND testquestions.FK_TestSeries IS NULL LEFT JOIN testanswers ON testanswers.FK_TestQuestions=testquestions.PK_Index WHERE testtypes.PK_Index=@TestTypes";
			if ((inOptions & EQuestionListOptions.eDeprecatedQuestions) == 0)
			{
				text += " AND testquestions.Deprecated=0";
			}
			if ((inOptions & EQuestionListOptions.eDeprecatedAnswers) == 0)
			{
				// The IS NULL test keeps questions that have no answers at all. The LEFT JOIN
				// gives those rows null answer columns, and a plain Deprecated=0 test would drop
				// them.
				text += " AND (testanswers.Deprecated IS NULL OR testanswers.Deprecated=0)";
			}
			if ((inOptions & EQuestionListOptions.eExamQuestions) == 0)
			{
				text += " AND testquestions.Type<=@PreTest";
			}
			text += " ORDER BY testquestions.Ordinal, testanswers.PK_Index";
			Query query = new Query(inConnMgr, text, "testanswers");
            query.AddInputParameter("@TestTypes", inTestTypeKey);
			// The @PreTest parameter is added under the same condition that added its placeholder
			// to the SQL, so the two tests must change together.
			if ((inOptions & EQuestionListOptions.eExamQuestions) == 0)
			{
                query.AddInputParameter("@PreTest", (int)EQuestionTypes.eMaxPretest);
			}
			DataTable dataTable = query.Run();
			query.Close();
			if ((inOptions & EQuestionListOptions.eTranslations) != 0)
			{
				TranslateQuestionsInTable(inConnMgr, dataTable, inTranslationLang);
			}
			HQ.Reports.ReportProxy proxy = new HQ.Reports.ReportProxy("Reports.TestQuestions", dataTable, inConnMgr, inCanRename: true, inLang, inDivision);
			proxy.SetDataSource(dataTable);
			proxy.UseHeader = true;
			proxy.DisplayReport(CTranslator.TranslateInternal("s_RptTestQuestionList", "Test Question List"));
		}

		/// <summary>
		/// Lets the user pick one active export of the given basis and runs it. Each row also shows
		/// the export's client name, which is blank when the LEFT JOIN finds no client. Exports
		/// that the access control denies list permission for are left out of the dialog. Any
		/// result other than Cancel runs the selected export.
		/// </summary>
		public static void RunTestExport(ConnMgr inConnMgr, PrimaryKey.EOwner inTestBasis)
		{
			PKListDialog pKListDialog = new PKListDialog(CTranslator.TranslateInternal("s_SelectExportTitle", "Select Export"), CTranslator.TranslateInternal("s_SelectExport", "Select the export to run:"));
			pKListDialog.AddColumn(CTranslator.TranslateInternal("s_ColExportName", "Export Name"), 200);
			pKListDialog.AddColumn(CTranslator.TranslateInternal("s_ColClientName", "Client Name"), 200);
			string sql = "SELECT testexports.PK_Index, testexports.Name, testexports.TestBasis, clients.Name AS ClientName FROM testexports LEFT JOIN clients ON testexports.FK_Clients=clients.PK_Index WHERE testexports.Active=@Active AND testexports.TestBasis=@TestBasis ORDER BY Name";
			Query query = new Query(inConnMgr, sql, "testexports");
            query.AddInputParameter("@Active", true);
			query.AddInputParameter("@TestBasis", (int)inTestBasis);
			DataTable dataTable = query.Run();
			query.Close();
			foreach (DataRow row in dataTable.Rows)
			{
				string[] items = new string[2]
				{
					row["Name"] as string,
					row["ClientName"] as string
				};
				PKListItem<PrimaryKey.EOwner> pKListItem = new PKListItem<PrimaryKey.EOwner>(row, items)
				{
					Data = (PrimaryKey.EOwner)(int)row["TestBasis"]
				};
				if (!AccessControl.Deny(pKListItem.Key, PrimaryKey.EOwner.eTestExport, AccessControl.EACLPerms.eList))
				{
					pKListDialog.AddRow(pKListItem);
				}
			}
			if (pKListDialog.ShowDialog() != DialogResult.Cancel)
			{
				RunTestExport(inConnMgr, pKListDialog.Selection);
			}
		}

		/// <summary>
		/// Passes a null stream, so the next overload asks for a file, writes to it and closes it
		/// itself.
		/// </summary>
		public static void RunTestExport(ConnMgr inConnMgr, PrimaryKey inExportKey)
		{
			RunTestExport(inConnMgr, inExportKey, null);
		}

		/// <summary>
		/// Run an export with a preselected Export Key
		/// </summary>
		/// <param name="inConnMgr">Connection Manager (Database connection)</param>
		/// <param name="inExportKey">Primary Key of Export being run</param>
		/// <param name="inExportStream">Output stream to write the file to</param>
		public static void RunTestExport(ConnMgr inConnMgr, PrimaryKey inExportKey, TextWriter inExportStream)
		{
			// Reads the export's name and basis. A key that does not match exactly one export ends
			// the call silently, before any dialog is shown.
			string sql = "SELECT testexports.Name, TestBasis FROM testexports WHERE testexports." + PrimaryKey.WhereClause;
			Query query = new Query(inConnMgr, sql, "testexports");
            inExportKey.AddWhereParms(query);
			DataTable dataTable = query.Run();
			query.Close();
			if (dataTable.Rows.Count != 1)
			{
				return;
			}
			string name = dataTable.Rows[0]["Name"] as string;
			PrimaryKey.EOwner eOwner = (PrimaryKey.EOwner)(int)dataTable.Rows[0]["TestBasis"];
			// Proposes the previous calendar month. The current time moves back one month and then
			// day by day to the first of that month, and the end is one day before the first of
			// the month after. From any day, the start is therefore the first of the previous
			// month and the end that month's last day.
			DateTime dateTime = DateTime.Now.AddMonths(-1);
			while (dateTime.Day > 1)
			{
				dateTime = dateTime.AddDays(-1.0);
			}
			DateTime dateTime2 = dateTime.AddMonths(1).AddDays(-1.0);
			if (!GetExportRange(ref dateTime, ref dateTime2))
			{
				return;
			}
			ReportVars reportVars = new ReportVars();
			// The method closes only a writer it opened itself. A stream passed in by the caller
			// is written to but left open.
			bool ownsStream = inExportStream == null;
			if (ownsStream)
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Filter = CTranslator.TranslateInternal("s_CSVFilesFilter", "CSV Files|*.csv|All Files|*.*");
				// The suggested name holds the export name and the month and year of the range. A
				// range inside one month gives "<name> <M>-<YYYY>.csv"; any other range gives
				// "<name> <M>-<YYYY> to <M>-<YYYY>.csv".
				if (dateTime.Month == dateTime2.Month && dateTime.Year == dateTime2.Year)
				{
					saveFileDialog.FileName = $"{name} {dateTime.Month}-{dateTime.Year}.csv";
				}
				else
				{
					saveFileDialog.FileName = $"{name} {dateTime.Month}-{dateTime.Year} to {dateTime2.Month}-{dateTime2.Year}.csv";
				}
				if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
				{
					return;
				}
				// A path that cannot be opened shows the exception message and ends the export
				// before any data query runs.
				try
				{
					inExportStream = new StreamWriter(saveFileDialog.FileName);
				}
				catch (Exception ex)
				{
					MessageBox.Show(CTranslator.TranslateInternal("s_FailedOpenFile", "The file could not be opened") + ": " + ex.Message);
					return;
				}
			}
			// The IO object carries the dates the user confirmed. Its tallies are filled during
			// the run but not shown here. The closing message appears whenever the inner run
			// returns, including when it wrote nothing.
			TestExportIO inIO = new TestExportIO(inExportKey, dateTime, dateTime2);
			inIO.TestBasis = eOwner;
			RunTestExport(inConnMgr, reportVars, inIO, inExportStream);
			if (ownsStream)
			{
				inExportStream.Close();
			}
			MessageBox.Show(CTranslator.TranslateInternal("_ReportExported", "The report has been exported."));
		}

		/// <summary>
		/// Run an export without user interaction, using the export key and date range held by the IO object
		/// </summary>
		/// <param name="inConnMgr">Connection Manager (Database connection)</param>
		/// <param name="io">Export key, date range and collected results of the export</param>
		/// <param name="inExportStream">Output stream to write the file to</param>
		/// <returns>False if the export could not be found</returns>
		public static bool AutoRunTestExport(ConnMgr inConnMgr, TestExportIO io, TextWriter inExportStream)
		{
			// A null IO, or an export key without exactly one matching row, returns false before
			// anything is written. The date range and stream come from the caller. The suggested
			// file name is only stored in io.Filename and never used to open a file. If the export
			// record names no client, the inner run still opens the client selection dialog.
			if (io == null) return false;

			string sql = "SELECT testexports.Name, TestBasis FROM testexports WHERE testexports." + PrimaryKey.WhereClause;
			Query query = new Query(inConnMgr, sql, "testexports");
            io.ExportKey.AddWhereParms(query);
			DataTable dataTable = query.Run();
			query.Close();
			if (dataTable.Rows.Count != 1)
			{
				return false;
			}
			io.TestBasis = (PrimaryKey.EOwner)(int)dataTable.Rows[0]["TestBasis"];
			io.TestName = dataTable.Rows[0]["Name"] as string;
			if (io.StartDate.Month == io.EndDate.Month && io.StartDate.Year == io.EndDate.Year)
				io.Filename = $"{io.TestName} {io.StartDate.Month}-{io.StartDate.Year}.csv";
			else
				io.Filename = $"{io.TestName} {io.StartDate.Month}-{io.StartDate.Year} to {io.EndDate.Month}-{io.EndDate.Year}.csv";

			ReportVars reportVars = new ReportVars();
			RunTestExport(inConnMgr, reportVars, io, inExportStream);
			return true;
		}

		/// <summary>
		/// Runs the export steps in a fixed order that later steps depend on. GetReportVars loads
		/// the definition into vars.dt and the test lists, and a client is chosen when the
		/// definition has none. The basis query then replaces vars.dt with subject rows, and
		/// GatherTestInformation adds tests found in those rows. Results, fringe, class data and
		/// addresses are loaded before CreateHeader and ExportReport, which both read the fringe
		/// lists that GatherFringe fills.
		/// </summary>
		private static void RunTestExport(ConnMgr inConnMgr, ReportVars vars, TestExportIO io, TextWriter inExportStream)
		{
			GetReportVars(inConnMgr, vars, io.ExportKey);
			if (vars.clientkey.Count == 0)
			{
				// For random-pool exports the keys chosen here are pool keys, not client keys.
				// GetReportRandTest matches them against testseries.FK_TestRandTypes.
				vars.clientkey = SelectClient(inConnMgr, out var _, io.TestBasis);
			}
			if (vars.clientkey == null || vars.clientkey.Count == 0)
			{
				return;
			}
			PrimaryKey.EOwner eOwner = io.TestBasis;
			bool gotData;
			// Only the polygraph, random-pool and badge bases have a subject query. Any other
			// basis returns here with nothing written.
			switch (eOwner)
			{
			case PrimaryKey.EOwner.ePolygraph:
				gotData = GetReportPolys(inConnMgr, vars, io);
				break;
			case PrimaryKey.EOwner.eRandomTestType:
				gotData = GetReportRandTest(inConnMgr, vars, io);
				break;
			default:
				if (eOwner == PrimaryKey.EOwner.eBadge)
				{
					gotData = GetReportBadges(inConnMgr, vars, io);
					break;
				}
				return;
			}
			// The Get methods always return true, so the run stops here only when the basis query
			// found no rows. Random thinning keeps at least one row, so it cannot empty the table.
			if (!gotData || vars.dt == null || vars.dt.Rows.Count == 0)
			{
				return;
			}
			List<PrimaryKey> list = new List<PrimaryKey>();
			List<PrimaryKey> list2 = new List<PrimaryKey>();
			GatherTestInformation(vars, io, list, list2);
			io.TotalSeries = list2.Count;
			io.TestTypes = list.Count;
			// Empty lists become empty strings. The Gather methods test for that and skip their
			// queries instead of building an IN clause with nothing in it.
			string testtypesstr = ((list.Count != 0) ? PrimaryKey.BuildList(list, inIncludeOwner: false) : "");
			string testseriesstr = ((list2.Count != 0) ? PrimaryKey.BuildList(list2, inIncludeOwner: false) : "");
			GatherTestResults(inConnMgr, vars, testtypesstr, testseriesstr);
			GatherFringe(inConnMgr, vars, testtypesstr, testseriesstr);
			GatherTestAccessData(inConnMgr, io, vars, testtypesstr, testseriesstr);
			// Addresses are loaded only when the address option is on. ExportReport reads
			// vars.addrdt under the same test, so the two checks must stay in step.
			if ((vars.pi & EPIOptions.eAddr) != 0)
			{
				LoadAddresses(inConnMgr, vars);
			}
			StringBuilder line = new StringBuilder();
			CreateHeader(vars, io, line, inExportStream);
			ExportReport(inConnMgr, vars, io, line, inExportStream);
		}

		/// <summary>
		/// Loads every stored address for the employees in the subject rows, ordered by employee
		/// and then by PK_Modified ascending. ExportReport takes the first row for each employee,
		/// so the address with the smallest PK_Modified is the one exported.
		/// </summary>
		private static void LoadAddresses(ConnMgr inConnMgr, ReportVars vars)
		{
			string sql = "SELECT FK_Employees, Address, City, State, Zip FROM addresses WHERE FK_Employees IN " + PrimaryKey.BuildList("EmpKey", vars.dt) + " ORDER BY FK_Employees, PK_Modified";
			Query query = new Query(inConnMgr, sql, "addresses");
			vars.addrdt = query.Run();
			query.Close();
		}

		/// <summary>
		/// Writes one CSV line per subject row in vars.dt, in the column order CreateHeader uses:
		/// basis fields, personal fields, then each individual test's columns and each aggregate's
		/// columns. While writing, it tallies for each io.TestMap slot how many results were seen
		/// and how many passed or failed. A final empty line ends the output.
		/// </summary>
		private static void ExportReport(ConnMgr inConnMgr, ReportVars vars, TestExportIO io, StringBuilder line, TextWriter inExportStream)
		{
			List<long> list = null;
			List<string> list2 = null;
			// For random-pool exports, two parallel lists cache pool keys and their computed
			// names, so ComputePoolName runs once per pool across all rows instead of once per
			// row.
			if (io.TestBasis == PrimaryKey.EOwner.eRandomTestType)
			{
				list = new List<long>();
				list2 = new List<string>();
			}
			foreach (DataRow row in vars.dt.Rows)
			{
				line.Length = 0;
				// The series key links this subject row to its result rows in vars.resdt and, for
				// aggregates, to its fringe rows in vars.fringedt.
				long num = (long)row["FK_TestSeries"];
				if (io.TestBasis == PrimaryKey.EOwner.eBadge)
				{
					if ((vars.bi & EBIOptions.eNumber) != 0)
					{
						AddField(line, row["BadgeNum"] as string);
					}
					if ((vars.bi & EBIOptions.eType) != 0)
					{
						AddField(line, row["Descr"] as string);
					}
					if ((vars.bi & EBIOptions.eStatus) != 0)
					{
						AddField(line, Badges.Status((Badges.EStatus)(long)row["Status"]));
					}
					if ((vars.bi & EBIOptions.eCreatedDate) != 0)
					{
						AddDateField(line, row, "CreatedDate");
					}
					if ((vars.bi & EBIOptions.eIssueDate) != 0)
					{
						AddDateField(line, row, "IssueDate");
					}
					if ((vars.bi & EBIOptions.ePickUpDate) != 0)
					{
						AddDateField(line, row, "PickUpDate");
					}
					if ((vars.bi & EBIOptions.eNotificationDate) != 0)
					{
						AddDateField(line, row, "LastPickupNotice");
					}
					if ((vars.bi & EBIOptions.eExpDate) != 0)
					{
						AddDateField(line, row, "Expiration");
					}
					if ((vars.bi & EBIOptions.eReturnedDate) != 0)
					{
						AddDateField(line, row, "ReturnedDate");
					}
					if ((vars.bi & EBIOptions.eSuspensionDate) != 0)
					{
						AddDateField(line, row, "SuspensionDate");
					}
					if ((vars.bi & EBIOptions.eDestructionDate) != 0)
					{
						AddDateField(line, row, "DestructionDate");
					}
					if ((vars.bi & EBIOptions.eClientName) != 0)
					{
						AddField(line, row["ClientName"] as string);
					}
					if ((vars.bi & EBIOptions.eComments) != 0)
					{
						AddField(line, row["Comments"] as string);
					}
				}
				if (io.TestBasis == PrimaryKey.EOwner.ePolygraph)
				{
					if ((vars.polyi & EPolyIOptions.eTestDate) != 0)
					{
						AddDateField(line, row, "TestDate", inIsUTC: true);
					}
					if ((vars.polyi & EPolyIOptions.eType) != 0)
					{
						AddField(line, row["TestTypes"] as string);
					}
					if ((vars.polyi & EPolyIOptions.eExaminer) != 0)
					{
						AddField(line, row["Examiner"] as string);
					}
					if ((vars.polyi & EPolyIOptions.eClientName) != 0)
					{
						AddField(line, row["ClientName"] as string);
					}
					if ((vars.polyi & EPolyIOptions.eComments) != 0)
					{
						AddField(line, row["Comments"] as string);
					}
					if ((vars.polyi & EPolyIOptions.eStatus) != 0)
					{
						AddField(line, Status((ELockStatus)(long)row["Locked"]));
					}
					if ((vars.polyi & EPolyIOptions.eReason) != 0)
					{
						// Each row with the reason column on runs its own query through
						// InstCodeForTestSeries. A null InstCode passes eNoInstCode, which that
						// method answers with its default wording.
						AddField(line, InstCodeForTestSeries(inConnMgr, new PrimaryKey(num, PrimaryKey.EOwner.eUnknown), (!row.IsNull("InstCode")) ? ((EInstCode)(int)row["InstCode"]) : EInstCode.eNoInstCode));
					}
				}
				RandomTests.EReasons eReasons = RandomTests.EReasons.eUnknown;
				if (io.TestBasis == PrimaryKey.EOwner.eRandomTestType)
				{
					if ((vars.randi & ERandIOptions.eTestDate) != 0)
					{
						AddDateField(line, row, "TestDate", inIsUTC: true);
					}
					if ((vars.randi & ERandIOptions.ePool) != 0)
					{
						long num2 = (long)row["FK_TestRandTypes"];
						string text = null;
						for (int i = 0; i < list.Count; i++)
						{
							if (list[i] == num2)
							{
								text = list2[i];
								break;
							}
						}
						if (text == null)
						{
							text = RandomTests.ComputePoolName(inConnMgr, new PrimaryKey(num2));
							if (text == null)
							{
								text = "Unknown Pool";
							}
							list2.Add(text);
							list.Add(num2);
						}
						AddField(line, text);
					}
					// The reason is read for every random-pool row, even when its column is off,
					// because the tally below matches slots by reason. For other bases it stays
					// eUnknown.
					eReasons = (RandomTests.EReasons)(byte)row["Reason"];
					if ((vars.randi & ERandIOptions.eReason) != 0)
					{
						AddField(line, RandomTests.Reason(eReasons));
					}
					if ((vars.randi & ERandIOptions.eType) != 0)
					{
						AddField(line, row["TestName"] as string);
					}
					if ((vars.randi & ERandIOptions.eStatus) != 0)
					{
						AddField(line, Status((ELockStatus)(long)row["Locked"]));
					}
					if ((vars.randi & ERandIOptions.eComments) != 0)
					{
						AddField(line, row["Comments"] as string);
					}
				}
				if ((vars.pi & EPIOptions.eSSN) != 0)
				{
					AddSSNField(line, row["SSN"] as string);
				}
				if ((vars.pi & EPIOptions.eLName) != 0)
				{
					AddField(line, row["LastName"] as string);
				}
				if ((vars.pi & EPIOptions.eFName) != 0)
				{
					AddField(line, row["FirstName"] as string);
				}
				if ((vars.pi & EPIOptions.eMName) != 0)
				{
					AddField(line, row["MiddleName"] as string);
				}
				if ((vars.pi & EPIOptions.eDOB) != 0)
				{
					AddDateField(line, row, "DOB");
				}
				if ((vars.pi & EPIOptions.eAddr) != 0)
				{
					long num3 = (long)row["EmpKey"];
					bool flag = false;
					foreach (DataRow row2 in vars.addrdt.Rows)
					{
						if ((long)row2["FK_Employees"] == num3)
						{
							// Line breaks inside the street address become spaces, so the value
							// stays on one CSV line. An employee without an address row gets four
							// empty fields, which keeps the columns aligned with the header.
							AddField(line, (row2["Address"] as string).Replace('\r', ' ').Replace('\n', ' '));
							AddField(line, row2["City"] as string);
							AddField(line, row2["State"] as string);
							AddField(line, row2["Zip"] as string);
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						AddField(line, "");
						AddField(line, "");
						AddField(line, "");
						AddField(line, "");
					}
				}
				// For each individual test, only the first result row with the same series and
				// test type is used. Later rows for the same pair are ignored.
				foreach (SIndTest ind in vars.inds)
				{
					bool flag2 = false;
					foreach (DataRow row3 in vars.resdt.Rows)
					{
						if (num == (long)row3["FK_TestSeries"] && !(ind.TestTypeKey != (long)row3["FK_TestTypes"]))
						{
							// Tallies the result into the TestMap slot for this test. That is the
							// slot holding the test itself or, with reasons split, the slot whose
							// base test is this one and whose reason matches the row. A null
							// Failed counts toward the total but neither as passed nor as failed.
							for (int j = 0; j < io.TestCount; j++)
							{
								if (io.TestMap[j] == ind || io.TestMap[j].BaseTest == ind)
								{
									if ((vars.randi & ERandIOptions.eReason) == 0 || io.TestMap[j].Reason == eReasons)
									{
										io.TestsCount[j]++;
										if (row3.IsNull("Failed"))
										{
											break;
										}
										if (Query.ExtractBool(row3, "Failed"))
										{
											io.TestsFailed[j]++;
											break;
										}
										io.TestsPassed[j]++;
										break;
									}
								}
							}
							string text2 = "";
							// With eUsePF the result prints as Pass or Fail from the Failed
							// column. Otherwise it is the answer description, or empty when the
							// result has no answer.
							if ((ind.Options & ETestOptions.eResult) != 0)
							{
								if ((ind.Options & ETestOptions.eUsePF) != 0)
								{
									text2 = (Query.ExtractBool(row3, "Failed") ? "Fail" : "Pass");
								}
								else if (!row3.IsNull("Descr"))
								{
									text2 = row3["Descr"] as string;
								}
							}
							if ((ind.Options & ETestOptions.eType) != 0)
							{
								AddField(line, ind.Name);
							}
							if ((ind.Options & ETestOptions.eExists) != 0)
							{
								AddField(line, ((ind.Options & ETestOptions.eUseYN) != 0) ? "Y" : "Yes");
							}
							if ((ind.Options & ETestOptions.eResult) != 0)
							{
								AddField(line, text2);
							}
							if ((ind.Options & ETestOptions.eDate) != 0)
							{
								AddDateField(line, row3, "TestDate", inIsUTC: true);
							}
							// eTAFields is 0x3C00, the four class bits together, so this block
							// runs whenever any of them is set. The class row is the first
							// membership row for this test type and the subject's badge, and
							// vars.tadt lists the newest start date first. Without a badge key or
							// class data, blanks fill the chosen columns.
							if ((ind.Options & ETestOptions.eTAFields) != 0)
							{
								DataRow dataRow = null;
								if (vars.tadt != null && !row.IsNull("BadgeKey"))
								{
									long num4 = (long)row["BadgeKey"];
									foreach (DataRow row4 in vars.tadt.Rows)
									{
										if (ind.TestTypeKey == (long)row4["FK_TestTypes"] && num4 == (long)row4["FK_Badges"])
										{
											dataRow = row4;
											break;
										}
									}
								}
								if (dataRow == null)
								{
									if ((ind.Options & ETestOptions.eTAClassType) != 0)
									{
										AddField(line, "");
									}
									if ((ind.Options & ETestOptions.eTAStart) != 0)
									{
										AddField(line, "");
									}
									if ((ind.Options & ETestOptions.eTAEnd) != 0)
									{
										AddField(line, "");
									}
									if ((ind.Options & ETestOptions.eTAStatus) != 0)
									{
										AddField(line, "");
									}
								}
								else
								{
									if ((ind.Options & ETestOptions.eTAClassType) != 0)
									{
										AddField(line, dataRow["ClassType"] as string);
									}
									if ((ind.Options & ETestOptions.eTAStart) != 0)
									{
										AddDateField(line, dataRow, "StartDate");
									}
									if ((ind.Options & ETestOptions.eTAEnd) != 0)
									{
										AddDateField(line, dataRow, "EndDate");
									}
									if ((ind.Options & ETestOptions.eTAStatus) != 0)
									{
										AddField(line, Status((EExtStudentStatus)(int)(byte)dataRow["Status"]));
									}
								}
							}
							if ((ind.Options & ETestOptions.eComments) != 0)
							{
								AddField(line, row3.IsNull("Comments") ? "" : (row3["Comments"] as string));
							}
							// Fringe values are matched by this result's own key and by fringe
							// type. A text value is written as it is, and any other fringe type
							// writes "Error".
							if ((ind.Options & ETestOptions.eFringe) != 0 && ind.Fringe != null && ind.Fringe.Count > 0)
							{
								PrimaryKey testResultKey = new PrimaryKey(row3);
								foreach (SFringe item in ind.Fringe)
								{
									foreach (DataRow row5 in vars.fringedt.Rows)
									{
										if (!(testResultKey != (long)row5["FK_TestResults"]) && !(item.FringeKey != (long)row5["FK_TestFringeTypes"]))
										{
											if (item.Type == EFringeTypes.eText)
											{
												AddField(line, row5["TextValue"] as string);
												break;
											}
											AddField(line, "Error");
											break;
										}
									}
								}
							}
							flag2 = true;
							break;
						}
					}
					// The series has no result for this test. Every enabled column still gets a
					// field, "N" or "No" for the exists column and blanks elsewhere, so the line
					// keeps the header's width.
					if (!flag2)
					{
						if ((ind.Options & ETestOptions.eType) != 0)
						{
							AddField(line, "");
						}
						if ((ind.Options & ETestOptions.eExists) != 0)
						{
							AddField(line, ((ind.Options & ETestOptions.eUseYN) != 0) ? "N" : "No");
						}
						if ((ind.Options & ETestOptions.eResult) != 0)
						{
							AddField(line, "");
						}
						if ((ind.Options & ETestOptions.eDate) != 0)
						{
							AddField(line, "");
						}
						if ((ind.Options & ETestOptions.eTAClassType) != 0)
						{
							AddField(line, "");
						}
						if ((ind.Options & ETestOptions.eTAStart) != 0)
						{
							AddField(line, "");
						}
						if ((ind.Options & ETestOptions.eTAEnd) != 0)
						{
							AddField(line, "");
						}
						if ((ind.Options & ETestOptions.eTAStatus) != 0)
						{
							AddField(line, "");
						}
						if ((ind.Options & ETestOptions.eComments) != 0)
						{
							AddField(line, "");
						}
						if ((ind.Options & ETestOptions.eFringe) != 0 && ind.Fringe != null)
						{
							foreach (SFringe fringe in ind.Fringe)
							{
								AddField(line, "");
							}
						}
					}
				}
				// An aggregate folds all its member test types together for the series. Any failed
				// result makes it Fail, otherwise any passed result makes it Pass, otherwise it is
				// blank. Comments from every matching row are joined with ", ", and the earliest
				// test date is kept. Example: member results passed, failed and null give Fail.
				foreach (SAggTest agg in vars.aggs)
				{
					bool flag3 = false;
					bool flag4 = false;
					string text3 = "";
					DateTime? dateTime = null;
					foreach (PrimaryKey testType in agg.TestTypes)
					{
						foreach (DataRow row6 in vars.resdt.Rows)
						{
							if (num == (long)row6["FK_TestSeries"] && !(testType != (long)row6["FK_TestTypes"]))
							{
								if (!row6.IsNull("Comments"))
								{
									if (text3.Length == 0)
									{
										text3 = row6["Comments"] as string;
									}
									else
									{
										text3 = $"{text3}, {row6["Comments"]}";
									}
								}
								if (!row6.IsNull("Failed"))
								{
									if (Query.ExtractBool(row6, "Failed"))
									{
										flag3 = true;
									}
									else
									{
										flag4 = true;
									}
								}
								if (!row6.IsNull("TestDate"))
								{
									DateTime dateTime2 = (DateTime)row6["TestDate"];
									if (!dateTime.HasValue || dateTime.Value > dateTime2)
									{
										dateTime = dateTime2;
									}
								}
							}
						}
					}
					// An aggregate has exactly one TestMap slot. It counts once per subject row
					// whether or not any member had a result, and a row with neither flag set adds
					// only to the total.
					for (int k = 0; k < io.TestCount; k++)
					{
						if (io.TestMap[k] == agg)
						{
							io.TestsCount[k]++;
							if (flag3)
							{
								io.TestsFailed[k]++;
							}
							else if (flag4)
							{
								io.TestsPassed[k]++;
							}
							break;
						}
					}
					{
						// flag5 mirrors the header. There, an aggregate without eType whose
						// options hold more than the fringe bits gets its name as a column title.
						// Writing a result, date or comment fills that column. If none was
						// written, a blank is added before the fringe values to fill it.
						bool flag5 = false;
						if ((agg.Options & ETestOptions.eType) != 0)
						{
							AddField(line, agg.Name);
						}
						else
						{
							flag5 = (agg.Options & (ETestOptions.eFringe | ETestOptions.eFoldFringe)) != agg.Options;
						}
						if ((agg.Options & ETestOptions.eResult) != 0)
						{
							string text4 = (flag3 ? "Fail" : (flag4 ? "Pass" : ""));
							AddField(line, text4);
							flag5 = false;
						}
						if ((agg.Options & ETestOptions.eDate) != 0)
						{
							flag5 = false;
							AddDateField(line, dateTime, inIsUTC: true);
						}
						if ((agg.Options & ETestOptions.eComments) != 0)
						{
							flag5 = false;
							AddField(line, text3);
						}
						if ((agg.Options & ETestOptions.eFringe) == 0 || agg.Fringe == null || agg.Fringe.Count <= 0)
						{
							continue;
						}
						if (flag5)
						{
							AddField(line, "");
						}
						// Aggregate fringe is matched by series rather than by result. It also
						// accepts any alternate fringe key that GatherFringe folded into this
						// entry. The first matching row wins, and a missing value writes a blank.
						foreach (SFringe item2 in agg.Fringe)
						{
							bool flag6 = false;
							foreach (DataRow row7 in vars.fringedt.Rows)
							{
								if (num != (long)row7["FK_TestSeries"])
								{
									continue;
								}
								if (item2.FringeKey != (long)row7["FK_TestFringeTypes"])
								{
									if (item2.AltFringeKeys == null)
									{
										continue;
									}
									bool flag7 = false;
									foreach (PrimaryKey altFringeKey in item2.AltFringeKeys)
									{
										if (altFringeKey == (long)row7["FK_TestFringeTypes"])
										{
											flag7 = true;
											break;
										}
									}
									if (!flag7)
									{
										continue;
									}
								}
								if (item2.Type == EFringeTypes.eText)
								{
									AddField(line, row7["TextValue"] as string);
								}
								else
								{
									AddField(line, "Error");
								}
								flag6 = true;
								break;
							}
							if (!flag6)
							{
								AddField(line, "");
							}
						}
					}
				}
				inExportStream.WriteLine(line.ToString());
			}
			inExportStream.WriteLine();
		}

		/// <summary>
		/// Writes the title line only when the export has eHeader, in the column order ExportReport
		/// follows, so a column change in one method must be made in the other. It must run after
		/// GatherFringe, because the fringe titles come from the lists that method fills.
		/// </summary>
		private static void CreateHeader(ReportVars vars, TestExportIO io, StringBuilder line, TextWriter inExportStream)
		{
			if ((vars.opt & EExportOptions.eHeader) == 0)
			{
				return;
			}
			DataRow dataRow = vars.dt.Rows[0];
			if (io.TestBasis == PrimaryKey.EOwner.eBadge)
			{
				if ((vars.bi & EBIOptions.eNumber) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eNumber, "Badge Number"));
				}
				if ((vars.bi & EBIOptions.eType) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eType, "Badge Type"));
				}
				if ((vars.bi & EBIOptions.eStatus) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eStatus, "Status"));
				}
				if ((vars.bi & EBIOptions.eCreatedDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eCreatedDate, "Created Date"));
				}
				if ((vars.bi & EBIOptions.eIssueDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eIssueDate, "Issue Date"));
				}
				if ((vars.bi & EBIOptions.ePickUpDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.ePickUpDate, "Pick-Up Date"));
				}
				if ((vars.bi & EBIOptions.eNotificationDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eNotificationDate, "Notification Date"));
				}
				if ((vars.bi & EBIOptions.eExpDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eExpDate, "Exp Date"));
				}
				if ((vars.bi & EBIOptions.eReturnedDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eReturnedDate, "Returned Date"));
				}
				if ((vars.bi & EBIOptions.eSuspensionDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eSuspensionDate, "Suspension Date"));
				}
				if ((vars.bi & EBIOptions.eDestructionDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eDestructionDate, "Destruction Date"));
				}
				if ((vars.bi & EBIOptions.eClientName) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eClientName, "Client"));
				}
				if ((vars.bi & EBIOptions.eComments) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EBIOptions.eComments, "Badge Comments"));
				}
			}
			if (io.TestBasis == PrimaryKey.EOwner.ePolygraph)
			{
				if ((vars.polyi & EPolyIOptions.eTestDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EPolyIOptions.eTestDate, "Test Date"));
				}
				if ((vars.polyi & EPolyIOptions.eType) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EPolyIOptions.eType, "Test Type"));
				}
				if ((vars.polyi & EPolyIOptions.eExaminer) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EPolyIOptions.eExaminer, "Examiner"));
				}
				if ((vars.polyi & EPolyIOptions.eClientName) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EPolyIOptions.eClientName, "Client"));
				}
				if ((vars.polyi & EPolyIOptions.eComments) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EPolyIOptions.eComments, "Comments"));
				}
				if ((vars.polyi & EPolyIOptions.eStatus) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EPolyIOptions.eStatus, "Status"));
				}
				if ((vars.polyi & EPolyIOptions.eReason) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(EPolyIOptions.eReason, "Reason"));
				}
			}
			if (io.TestBasis == PrimaryKey.EOwner.eRandomTestType)
			{
				if ((vars.randi & ERandIOptions.eTestDate) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(ERandIOptions.eTestDate, "Test Date"));
				}
				if ((vars.randi & ERandIOptions.ePool) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(ERandIOptions.ePool, "Test Pool"));
				}
				if ((vars.randi & ERandIOptions.eReason) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(ERandIOptions.eReason, "Reason"));
				}
				if ((vars.randi & ERandIOptions.eType) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(ERandIOptions.eType, "Test Type"));
				}
				if ((vars.randi & ERandIOptions.eStatus) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(ERandIOptions.eStatus, "Status"));
				}
				if ((vars.randi & ERandIOptions.eComments) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(ERandIOptions.eComments, "Comments"));
				}
			}
			if ((vars.pi & EPIOptions.eSSN) != 0)
			{
				AddField(line, CTranslator.TranslateInternal(EPIOptions.eSSN, "SSN"));
			}
			if ((vars.pi & EPIOptions.eLName) != 0)
			{
				AddField(line, CTranslator.TranslateInternal(EPIOptions.eLName, "Last Name"));
			}
			if ((vars.pi & EPIOptions.eFName) != 0)
			{
				AddField(line, CTranslator.TranslateInternal(EPIOptions.eFName, "First Name"));
			}
			if ((vars.pi & EPIOptions.eMName) != 0)
			{
				AddField(line, CTranslator.TranslateInternal(EPIOptions.eMName, "Middle Name"));
			}
			if ((vars.pi & EPIOptions.eDOB) != 0)
			{
				AddField(line, CTranslator.TranslateInternal(EPIOptions.eDOB, "DOB"));
			}
			if ((vars.pi & EPIOptions.eAddr) != 0)
			{
				// The address option expands to four titles, matching the four address fields
				// written for each row.
				AddField(line, CTranslator.TranslateInternal("EPIOptions.eAddrAddress", "Address"));
				AddField(line, CTranslator.TranslateInternal("EPIOptions.eAddrCity", "City"));
				AddField(line, CTranslator.TranslateInternal("EPIOptions.eAddrState", "State"));
				AddField(line, CTranslator.TranslateInternal("EPIOptions.eAddrZip", "Zip"));
			}
			// When eType is off, the test name replaces the title of the first column that
			// follows, which is written as "Name" rather than "Result (Name)". Example: eResult
			// plus eDate gives the titles "Name" and "Date (Name)". With eType also on they are
			// "Test Type", "Result (Name)" and "Date (Name)".
			foreach (SIndTest ind in vars.inds)
			{
				bool flag = false;
				if ((ind.Options & ETestOptions.eType) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(ETestOptions.eType, "Test Type"));
				}
				else
				{
					AddField(line, ind.Name);
					flag = true;
				}
				if ((ind.Options & ETestOptions.eExists) != 0)
				{
					if (flag)
					{
						flag = false;
					}
					else
					{
						AddField(line, CTranslator.TranslateInternal(ETestOptions.eExists, "Exists") + " (" + ind.Name + ")");
					}
				}
				if ((ind.Options & ETestOptions.eResult) != 0)
				{
					if (flag)
					{
						flag = false;
					}
					else
					{
						AddField(line, CTranslator.TranslateInternal(ETestOptions.eResult, "Result") + " (" + ind.Name + ")");
					}
				}
				if ((ind.Options & ETestOptions.eDate) != 0)
				{
					if (flag)
					{
						flag = false;
					}
					else
					{
						AddField(line, CTranslator.TranslateInternal(ETestOptions.eDate, "Date") + " (" + ind.Name + ")");
					}
				}
				if ((ind.Options & ETestOptions.eTAFields) != 0)
				{
					if ((ind.Options & ETestOptions.eTAClassType) != 0)
					{
						if (flag)
						{
							flag = false;
						}
						else
						{
							AddField(line, CTranslator.TranslateInternal(ETestOptions.eTAClassType, "Class Type") + " (" + ind.Name + ")");
						}
					}
					if ((ind.Options & ETestOptions.eTAStart) != 0)
					{
						if (flag)
						{
							flag = false;
						}
						else
						{
							AddField(line, CTranslator.TranslateInternal(ETestOptions.eTAStart, "Class Start") + " (" + ind.Name + ")");
						}
					}
					if ((ind.Options & ETestOptions.eTAEnd) != 0)
					{
						if (flag)
						{
							flag = false;
						}
						else
						{
							AddField(line, CTranslator.TranslateInternal(ETestOptions.eTAEnd, "Class End") + " (" + ind.Name + ")");
						}
					}
					if ((ind.Options & ETestOptions.eTAStatus) != 0)
					{
						if (flag)
						{
							flag = false;
						}
						else
						{
							AddField(line, CTranslator.TranslateInternal(ETestOptions.eTAStatus, "Class Status") + " (" + ind.Name + ")");
						}
					}
				}
				if ((ind.Options & ETestOptions.eComments) != 0)
				{
					if (flag)
					{
						flag = false;
					}
					else
					{
						AddField(line, CTranslator.TranslateInternal(ETestOptions.eComments, "Comments") + " (" + ind.Name + ")");
					}
				}
				if ((ind.Options & ETestOptions.eFringe) == 0 || ind.Fringe == null || ind.Fringe.Count <= 0)
				{
					continue;
				}
				foreach (SFringe item in ind.Fringe)
				{
					AddField(line, item.Name);
				}
			}
			// flag2 starts true when the options hold nothing but the fringe bits, and then no
			// name title is written. Otherwise, without eType, the aggregate name titles the first
			// of the result, date and comment columns, as for individual tests. Fringe titles
			// carry the aggregate name in parentheses.
			foreach (SAggTest agg in vars.aggs)
			{
				bool flag2 = (agg.Options & (ETestOptions.eFringe | ETestOptions.eFoldFringe)) == agg.Options;
				if ((agg.Options & ETestOptions.eType) != 0)
				{
					AddField(line, CTranslator.TranslateInternal(ETestOptions.eType, "Test Type"));
				}
				else if (flag2)
				{
					flag2 = false;
				}
				else
				{
					AddField(line, agg.Name);
					flag2 = true;
				}
				if ((agg.Options & ETestOptions.eResult) != 0)
				{
					if (flag2)
					{
						flag2 = false;
					}
					else
					{
						AddField(line, CTranslator.TranslateInternal(ETestOptions.eResult, "Result") + " (" + agg.Name + ")");
					}
				}
				if ((agg.Options & ETestOptions.eDate) != 0)
				{
					if (flag2)
					{
						flag2 = false;
					}
					else
					{
						AddField(line, CTranslator.TranslateInternal(ETestOptions.eDate, "Date") + " (" + agg.Name + ")");
					}
				}
				if ((agg.Options & ETestOptions.eComments) != 0)
				{
					if (flag2)
					{
						flag2 = false;
					}
					else
					{
						AddField(line, CTranslator.TranslateInternal(ETestOptions.eComments, "Comments") + " (" + agg.Name + ")");
					}
				}
				if ((agg.Options & ETestOptions.eFringe) == 0 || agg.Fringe == null || agg.Fringe.Count <= 0)
				{
					continue;
				}
				foreach (SFringe item2 in agg.Fringe)
				{
					AddField(line, $"{item2.Name} ({agg.Name})");
				}
			}
			inExportStream.WriteLine(line.ToString());
		}

		/// <summary>
		/// Runs only for badge exports with at least one test type. It loads class memberships for
		/// the badges in the subject rows, limited to classes whose Status is below a fixed value
		/// and ordered newest start date first. For other bases vars.tadt is left as it was, and
		/// ExportReport writes blanks for the class columns when it is null.
		/// </summary>
		private static void GatherTestAccessData(ConnMgr inConnMgr, TestExportIO io, ReportVars vars, string testtypesstr, string testseriesstr)
		{
			if (testtypesstr.Length != 0 && io.TestBasis == PrimaryKey.EOwner.eBadge)
			{
				string testRecordList = PrimaryKey.BuildList("BadgeKey", vars.dt);
				string sql = "SELECT FK_TestTypes, FK_Badges, ext_classmems.Status, StartDate, EndDate, ext_classtypes.Name AS ClassType FROM ext_classmems INNER JOIN ext_classes ON ext_classmems.FK_ExtClasses=ext_classes.PK_Index INNER JOIN ext_classtypes ON ext_classes.FK_ExtClassTypes=ext_classtypes.PK_Index WHERE ext_classes.Status<@ClassStatus AND FK_Badges IN " + testRecordList + " ORDER BY StartDate DESC";
				Query query = new Query(inConnMgr, sql, "ext_classmems");
                query.AddInputParameter("@ClassStatus", 30);
				vars.tadt = query.Run();
			}
		}

		/// <summary>
		/// Works in two passes that share one query object and both write vars.fringedt. The first
		/// pass reads the fringe types of the listed test types and attaches each to its owner. The
		/// second replaces that table with the stored fringe values for the listed series, so
		/// callers see only the second table afterwards.
		/// </summary>
		private static void GatherFringe(ConnMgr inConnMgr, ReportVars vars, string testtypesstr, string testseriesstr)
		{
			if (testtypesstr.Length == 0)
			{
				return;
			}
			string sql = "SELECT PK_Index, Name, Options, Type, FK_TestTypes FROM testfringetypes WHERE FK_TestTypes IN " + testtypesstr;
			Query query = new Query(inConnMgr, sql, "testfringetypes");
			vars.fringedt = query.Run();
			foreach (DataRow row in vars.fringedt.Rows)
			{
				long num = (long)row["FK_TestTypes"];
				bool flag = false;
				// A fringe type goes to the first individual test that has eFringe and the same
				// test type. Only when none takes it is it offered to the aggregates, where the
				// first aggregate with eFringe that includes the test type takes it.
				foreach (SIndTest ind in vars.inds)
				{
					if ((ind.Options & ETestOptions.eFringe) != 0 && ind.TestTypeKey == num)
					{
						SFringe item = new SFringe(row);
						if (ind.Fringe == null)
						{
							ind.Fringe = new List<SFringe>();
						}
						ind.Fringe.Add(item);
						flag = true;
						break;
					}
				}
				if (flag)
				{
					continue;
				}
				foreach (SAggTest agg in vars.aggs)
				{
					if ((agg.Options & ETestOptions.eFringe) == 0)
					{
						continue;
					}
					foreach (PrimaryKey testType in agg.TestTypes)
					{
						if (testType == num)
						{
							bool flag2 = true;
							SFringe sFringe = new SFringe(row);
							if (agg.Fringe == null)
							{
								agg.Fringe = new List<SFringe>();
							}
							else if ((agg.Options & ETestOptions.eFoldFringe) != 0)
							{
								foreach (SFringe item2 in agg.Fringe)
								{
									if (item2.Name.CompareTo(sFringe.Name) == 0 && item2.Type == sFringe.Type)
									{
										item2.Add(sFringe);
										flag2 = false;
										break;
									}
								}
							}
							if (flag2)
							{
								agg.Fringe.Add(sFringe);
							}
							flag = true;
							break;
						}
					}
					if (flag)
					{
						break;
					}
				}
			}
			// The value query reuses the Query object through Reset and closes it afterwards.
			// ExportReport matches these rows by result key for individual tests and by series key
			// for aggregates.
			sql = "SELECT FK_TestResults, FK_TestFringeTypes, FK_TestSeries, TextValue FROM testfringe INNER JOIN testresults ON testfringe.FK_TestResults=testresults.PK_Index WHERE testresults.FK_TestSeries IN " + testseriesstr;
			query.Reset(sql);
			vars.fringedt = query.Run();
			query.Close();
		}

		/// <summary>
		/// Loads all result rows, with their answer descriptions, for the listed series and test
		/// types into vars.resdt. With either list empty, vars.resdt is left as it was.
		/// </summary>
		private static void GatherTestResults(ConnMgr inConnMgr, ReportVars vars, string testtypesstr, string testseriesstr)
		{
			if (testtypesstr.Length != 0 && testseriesstr.Length != 0)
			{
				string sql = "SELECT testresults.*, testanswers.Descr FROM testresults LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index WHERE testresults.FK_TestSeries IN " + testseriesstr + "   AND testresults.FK_TestTypes IN " + testtypesstr;
				Query query = new Query(inConnMgr, sql, "testresults");
				vars.resdt = query.Run();
				query.Close();
			}
		}

		/// <summary>
		/// Keeps a random subset of the rows in place. A null fraction, or one of at least 1,
		/// changes nothing. Otherwise the target is the row count times the fraction, truncated and
		/// raised to at least 1, and rows at random positions are removed until that many remain.
		/// Example: 10 rows at 0.25 gives 2.5, truncated to 2, so eight rows are removed. A
		/// fraction of 0 still keeps one row.
		/// </summary>
		private static void CreateRandomSelection(float? randompct, DataTable dt)
		{
			if (!randompct.HasValue || randompct >= 1f)
			{
				return;
			}
			int num = (int)((float)dt.Rows.Count * randompct.Value);
			if (num < 1)
			{
				num = 1;
			}
			if (num >= dt.Rows.Count)
			{
				return;
			}
			Random random = new Random();
			while (dt.Rows.Count > num)
			{
				int index = random.Next(dt.Rows.Count);
				dt.Rows.RemoveAt(index);
			}
		}

		/// <summary>
		/// Collects every series key from the subject rows and adds tests found in the data,
		/// according to the export's test-level options. With eTLAggregate, one aggregate named
		/// tlname gathers every distinct test type seen. Otherwise each test type not yet
		/// configured becomes an individual test with the test-level options. It then sizes the io
		/// arrays and fills io.TestMap, io.Tests and the test type list used for later IN clauses.
		/// </summary>
		private static void GatherTestInformation(ReportVars vars, TestExportIO io, List<PrimaryKey> testtypes, List<PrimaryKey> testseries)
		{
			// Test-level options of none, or of only eUsePF, add no tests from the data, so only
			// the tests configured in the export definition are reported.
			bool flag = vars.tl == ETestOptions.eNone || vars.tl == ETestOptions.eUsePF;
			SAggTest sAggTest = null;
			if (!flag && (vars.tl & ETestOptions.eTLAggregate) != 0)
			{
				sAggTest = new SAggTest();
				vars.aggs.Add(sAggTest);
				sAggTest.Name = vars.tlname;
				sAggTest.Options = vars.tl & ~ ETestOptions.eTLAggregate;
				sAggTest.TestTypes = new List<PrimaryKey>();
			}
			foreach (DataRow row in vars.dt.Rows)
			{
				PrimaryKey item = new PrimaryKey(row, "FK_TestSeries");
				testseries.Add(item);
				if (flag || row.IsNull("FK_TestTypes"))
				{
					continue;
				}
				bool flag2 = false;
				long num = (long)row["FK_TestTypes"];
				if (sAggTest != null)
				{
					foreach (PrimaryKey testType in sAggTest.TestTypes)
					{
						if (testType == num)
						{
							flag2 = true;
							break;
						}
					}
					if (!flag2)
					{
						sAggTest.TestTypes.Add(new PrimaryKey(num));
					}
					continue;
				}
				foreach (SIndTest ind in vars.inds)
				{
					if (ind.TestTypeKey == num)
					{
						flag2 = true;
						break;
					}
				}
				if (!flag2)
				{
					SIndTest sIndTest = new SIndTest();
					// New tests go to the front of the list, so tests found in the data come
					// before the configured ones, in reverse order of first appearance.
					vars.inds.Insert(0, sIndTest);
					sIndTest.Name = row["TestName"] as string;
					sIndTest.Options = vars.tl;
					sIndTest.TestTypeKey = new PrimaryKey(num);
				}
			}
			// With the reason option on, TestCount is five times the number of tests. Each
			// individual test takes five consecutive slots, one for each reason value 0 to 4,
			// named "Test: Reason", and each aggregate takes one slot after them. Example: 2
			// individual tests and 1 aggregate give 15 slots; the tests fill slots 0 to 9 and the
			// aggregate slot 10.
			io.TestCount = vars.inds.Count + vars.aggs.Count;
			if ((vars.randi & ERandIOptions.eReason) != 0)
			{
				io.TestCount *= 5;
			}
			io.TestMap = new STestInfo[io.TestCount];
			io.Tests = new string[io.TestCount];
			io.TestsCount = new int[io.TestCount];
			io.TestsPassed = new int[io.TestCount];
			io.TestsFailed = new int[io.TestCount];
			int num2 = 0;
			foreach (SIndTest ind2 in vars.inds)
			{
				if ((vars.randi & ERandIOptions.eReason) != 0)
				{
					testtypes.Add(ind2.TestTypeKey);
					for (int i = 0; i < 5; i++)
					{
						STestInfo sTestInfo = new STestInfo();
						sTestInfo.Reason = (RandomTests.EReasons)i;
						sTestInfo.BaseTest = ind2;
						sTestInfo.Name = $"{ind2.Name}: {RandomTests.Reason(sTestInfo.Reason)}";
						io.TestMap[num2] = sTestInfo;
						io.Tests[num2++] = sTestInfo.Name;
					}
					continue;
				}
				testtypes.Add(ind2.TestTypeKey);
				io.TestMap[num2] = ind2;
				io.Tests[num2++] = ind2.Name;
			}
			foreach (SAggTest agg in vars.aggs)
			{
				// All aggregate member types are added, so the test type list can hold repeats. It
				// is only used to build IN lists.
				testtypes.AddRange(agg.TestTypes);
				io.TestMap[num2] = agg;
				io.Tests[num2++] = agg.Name;
			}
		}

		/// <summary>
		/// Reads the whole export definition in one query. The LEFT JOINs give one row per
		/// combination of individual test and aggregate member, so the same test or aggregate
		/// repeats across rows. The first row supplies the export-level options, and
		/// GatherReportValues removes the repeats. Returns null and leaves vars unchanged when the
		/// key matches no export.
		/// </summary>
		private static ReportVars GetReportVars(ConnMgr inConnMgr, ReportVars vars, PrimaryKey inExportKey)
		{
			string sql = "SELECT testexports.Name, testexports.TLName, testexports.FK_Clients, testexports.PIOptions, testexports.RandIOptions,testexports.BIOptions, testexports.PolyIOptions, testexports.TLOptions, testexports.Options, testexports.RandomPct,testexports_ind.FK_TestTypes AS IndType, testexports_ind.Options AS IndOptions, testexports_ind.AltName, testtypes.Name AS IndName,testexports_agg.PK_Index AS AggKey, testexports_agg.Name AS AggName,testexports_agg.Pass, testexports_agg.Fail, testexports_agg.Options AS AggOptions,testexports_aggmem.FK_TestTypes AS AggType FROM testexports LEFT JOIN testexports_ind ON testexports_ind.FK_TestExports=testexports.PK_Index LEFT JOIN testtypes ON testexports_ind.FK_TestTypes=testtypes.PK_Index LEFT JOIN testexports_agg ON testexports_agg.FK_TestExports=testexports.PK_Index LEFT JOIN testexports_aggmem ON testexports_aggmem.FK_TestExportsAgg=testexports_agg.PK_Index WHERE testexports." + PrimaryKey.WhereClause + " ORDER BY testtypes.Name";
			Query query = new Query(inConnMgr, sql, "testexports");
            inExportKey.AddWhereParms(query);
			DataTable dataTable = query.Run();
			query.Close();
			if (dataTable.Rows.Count == 0)
			{
				return null;
			}
			// Update stores this definition table in vars.dt, which GatherReportValues reads next.
			// The basis query run afterwards overwrites vars.dt with the subject rows.
			vars.Update(dataTable);
			GatherReportValues(vars);
			return vars;
		}

		/// <summary>
		/// Turns the definition rows into distinct individual tests, keyed by test type, and
		/// distinct aggregates, keyed by aggregate key, each with its member types listed once. An
		/// individual test uses its alternate name when one is set and is dropped when its options
		/// are zero. An aggregate with no options defaults to showing only its result.
		/// </summary>
		private static void GatherReportValues(ReportVars vars)
		{
			foreach (DataRow row in vars.dt.Rows)
			{
				if (!row.IsNull("IndType"))
				{
					long num = (long)row["IndType"];
					bool flag = false;
					foreach (SIndTest ind in vars.inds)
					{
						if (ind.TestTypeKey == num)
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						SIndTest sIndTest = new SIndTest();
						if (!row.IsNull("AltName"))
						{
							sIndTest.Name = row["AltName"] as string;
						}
						else
						{
							sIndTest.Name = row["IndName"] as string;
						}
						sIndTest.Options = (ETestOptions)(int)row["IndOptions"];
						sIndTest.TestTypeKey = new PrimaryKey(row, "IndType");
						if (sIndTest.Options != 0)
						{
							vars.inds.Add(sIndTest);
						}
					}
				}
				if (row.IsNull("AggType"))
				{
					continue;
				}
				SAggTest sAggTest = null;
				long num2 = (long)row["AggKey"];
				foreach (SAggTest agg in vars.aggs)
				{
					if (agg.AggKey == num2)
					{
						sAggTest = agg;
						break;
					}
				}
				if (sAggTest == null)
				{
					sAggTest = new SAggTest();
					vars.aggs.Add(sAggTest);
					sAggTest.AggKey = new PrimaryKey(num2);
					sAggTest.Name = row["AggName"] as string;
					sAggTest.Pass = row["Pass"] as string;
					sAggTest.Fail = row["Fail"] as string;
					sAggTest.TestTypes = new List<PrimaryKey>();
					sAggTest.Options = (ETestOptions)(int)row["AggOptions"];
					if (sAggTest.Options == ETestOptions.eNone)
					{
						sAggTest.Options = ETestOptions.eResult;
					}
				}
				bool flag2 = false;
				long testtypeid = (long)row["AggType"];
				foreach (PrimaryKey testType in sAggTest.TestTypes)
				{
					if (testType == testtypeid)
					{
						flag2 = true;
						break;
					}
				}
				if (!flag2)
				{
					sAggTest.TestTypes.Add(new PrimaryKey(testtypeid));
				}
			}
		}

		/// <summary>
		/// Selects badges of the chosen clients, as main or alternate client, with their employee,
		/// badge type and top-level test result. The date range applies to the test date, the issue
		/// date or the badge's last change, in that order of precedence. When enabled, a limits
		/// list keeps only the listed badge types. The four extra date columns are the latest
		/// matching dates entries for fixed event codes.
		/// </summary>
		private static bool GetReportBadges(ConnMgr inConnMgr, ReportVars vars, TestExportIO io)
		{
			vars.dt = null;
			string limitstr = null;
			// The limit rows hold badge type keys in OwnerKey. They become an IN list added to the
			// filter below.
			if ((vars.opt & EExportOptions.eHasLimits) != 0)
			{
				string sql = "SELECT OwnerKey FROM testexports_limits WHERE FK_TestExports=@FK_TestExports";
				Query query = new Query(inConnMgr, sql, "testexports_limits");
                query.AddInputParameter("@FK_TestExports", io.ExportKey);
				DataTable dataTable = query.Run();
				query.Close();
				limitstr = PrimaryKey.BuildList("OwnerKey", dataTable);
			}
			string clientRecordList = PrimaryKey.BuildList(vars.clientkey, inIncludeOwner: false);
			string text = "SELECT badges.BadgeNum, badges.IssueDate, badges.PickUpDate, badges.LastPickupNotice,badges.Expiration, badges.Status, badges.Comments, badges.PK_Index AS BadgeKey,clients.Name AS ClientName, employees.FirstName, employees.LastName, employees.MiddleName,employees.SSN, employees.DOB, employees.PK_Index AS EmpKey, badgetypes.Descr, testtypes.Name AS TestName,badgetypes.FK_TestTypes, testresults.PK_Index AS TestResult, testresults.FK_TestSeries,testresults.TestDate,(SELECT MAX(CurrentDate) FROM dates WHERE Owner=@Owner AND OwnerKey=badges.PK_Index AND EventCode=@CreatedCode) AS CreatedDate,(SELECT MAX(CurrentDate) FROM dates WHERE Owner=@Owner AND OwnerKey=badges.PK_Index AND EventCode=@DestructionCode) AS DestructionDate,(SELECT MAX(CurrentDate) FROM dates WHERE Owner=@Owner AND OwnerKey=badges.PK_Index AND EventCode=@ReturnCode) AS ReturnedDate,(SELECT MAX(CurrentDate) FROM dates WHERE Owner=@Owner AND OwnerKey=badges.PK_Index AND EventCode=@SuspensionCode) AS SuspensionDate FROM badges INNER JOIN employees ON badges.FK_Employees=employees.PK_Index INNER JOIN clients ON badges.FK_Clients=clients.PK_Index INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index INNER JOIN testresults ON testresults.FK_TestSeries=badges.FK_Tests INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index WHERE (FK_Clients IN " + clientRecordList + " OR FK_AltClient IN " + clientRecordList + " )   AND badges.Status<@Status AND ParentTest IS NULL";
			if ((vars.bi & EBIOptions.eSearchOnTestDate) != 0)
			{
				text += "  AND testresults.TestDate>=@StartDate AND testresults.TestDate<=@EndDate";
			}
			else if ((vars.bi & EBIOptions.eSearchOnIssueDate) != 0)
			{
				text += "  AND badges.IssueDate>=@StartDate AND badges.IssueDate<=@EndDate";
			}
			else
			{
				text += "  AND badges.PK_Modified>=@StartDate AND badges.PK_Modified<=@EndDate";
			}
			if (limitstr != null)
			{
				text = text + " AND badges.FK_BadgeTypes IN " + limitstr;
			}
			// The sort follows the first enabled column in this order: number, issue date, client,
			// type, status, expiration, pick-up. With none of them on, rows are sorted by badge
			// number.
			if ((vars.bi & EBIOptions.eNumber) != 0)
			{
				text += " ORDER BY badges.BadgeNum";
			}
			else if ((vars.bi & EBIOptions.eIssueDate) != 0)
			{
				text += " ORDER BY badges.IssueDate";
			}
			else if ((vars.bi & EBIOptions.eClientName) != 0)
			{
				text += " ORDER BY ClientName";
			}
			else if ((vars.bi & EBIOptions.eType) != 0)
			{
				text += " ORDER BY badges.FK_TestTypes";
			}
			else if ((vars.bi & EBIOptions.eStatus) != 0)
			{
				text += " ORDER BY badges.Status";
			}
			else if ((vars.bi & EBIOptions.eExpDate) != 0)
			{
				text += " ORDER BY badges.Expiration";
			}
			else if ((vars.bi & EBIOptions.ePickUpDate) != 0)
			{
				text += " ORDER BY badges.PickUpDate";
			}
			else
			{
				text += " ORDER BY badges.BadgeNum";
			}
			Query query2 = new Query(inConnMgr, text, "badges");
            query2.AddInputParameter("@Client", vars.clientkey);
			query2.AddInputParameter("@StartDate", io.StartDate);
			query2.AddInputParameter("@EndDate", io.EndDate);
			query2.AddInputParameter("@Owner", 78);
			query2.AddInputParameter("@CreatedCode", 2018);
			query2.AddInputParameter("@DestructionCode", 2015);
			query2.AddInputParameter("@ReturnCode", 2017);
			query2.AddInputParameter("@SuspensionCode", 2011);
			// The status limit is exclusive. eFilterActive replaces the larger fixed bound with a
			// smaller one, so fewer badge statuses pass.
			if ((vars.bi & EBIOptions.eFilterActive) == 0)
			{
				query2.AddInputParameter("@Status", 99);
			}
			else
			{
				query2.AddInputParameter("@Status", 15);
			}
			vars.dt = query2.Run();
			query2.Close();
			// Thinning removes rows from the already sorted table, so the rows that remain keep
			// the SQL order.
			if ((vars.opt & EExportOptions.eRandomSelection) != 0)
			{
				CreateRandomSelection(vars.randompct, vars.dt);
			}
			return true;
		}

		private static bool GetReportPolys(ConnMgr inConnMgr, ReportVars vars, TestExportIO io)
		{
			vars.dt = null;
			string clientRecordList = PrimaryKey.BuildList(vars.clientkey, inIncludeOwner: false);
			string text = "SELECT testseries.Comments, testseries.Locked, testanswers.InstCode,testresults.TestDate, users.FullName AS Examiner,clients.Name AS ClientName, employees.FirstName, employees.LastName, employees.MiddleName,employees.SSN, employees.DOB, employees.PK_Index AS EmpKey, testtypes.Descr, testtypes.Name AS TestName,testtypes.PK_Index AS FK_TestTypes, testtypes.Name AS TestTypes, testresults.PK_Index AS TestResult, testresults.FK_TestSeries,testresults.TestDate FROM testseries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index INNER JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index WHERE (contracts.FK_Clients IN " + clientRecordList + " OR testseries.FK_Clients IN " + clientRecordList + " )   AND testresults.TestDate>=@StartDate AND testresults.TestDate<=@EndDate   AND (testseries.Locked & @Status)=0 AND testresults.ParentTest IS NULL";
			if ((vars.polyi & EPolyIOptions.eTestDate) != 0)
			{
				text += " ORDER BY testresults.TestDate";
			}
			else if ((vars.polyi & EPolyIOptions.eClientName) != 0)
			{
				text += " ORDER BY ClientName";
			}
			else if ((vars.polyi & EPolyIOptions.eType) != 0)
			{
				text += " ORDER BY testresults.FK_TestTypes";
			}
			else if ((vars.polyi & EPolyIOptions.eStatus) != 0)
			{
				text += " ORDER BY testseries.Locked";
			}
			else if ((vars.polyi & EPolyIOptions.eReason) != 0)
			{
				text += " ORDER BY testseries.Reason";
			}
			else
			{
				text += " ORDER BY testresults.TestDate";
			}
			Query query = new Query(inConnMgr, text, "testseries");
            query.AddInputParameter("@StartDate", io.StartDate);
			query.AddInputParameter("@EndDate", io.EndDate);
			query.AddInputParameter("@Status", 4);
			vars.dt = query.Run();
			query.Close();
			if ((vars.opt & EExportOptions.eRandomSelection) != 0)
			{
				CreateRandomSelection(vars.randompct, vars.dt);
			}
			return true;
		}

		/// <summary>
		/// Has the same shape as the polygraph query but filters by random pool, since
		/// vars.clientkey holds the pool keys chosen in SelectClient_Rand. Reason and
		/// FK_TestRandTypes are selected because ExportReport reads them for the pool and reason
		/// columns and for the tallies by reason.
		/// </summary>
		private static bool GetReportRandTest(ConnMgr inConnMgr, ReportVars vars, TestExportIO io)
		{
			vars.dt = null;
			string testPoolList = PrimaryKey.BuildList(vars.clientkey, inIncludeOwner: false);
			string text = "SELECT testseries.Comments, testseries.Locked, testanswers.InstCode, testseries.Reason,testseries.FK_TestRandTypes, testresults.TestDate,employees.FirstName, employees.LastName, employees.MiddleName,employees.SSN, employees.DOB, employees.PK_Index AS EmpKey, testtypes.Descr, testtypes.Name AS TestName,testtypes.PK_Index AS FK_TestTypes, testtypes.Name AS TestTypes, testresults.PK_Index AS TestResult, testresults.FK_TestSeries FROM testseries INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index INNER JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index WHERE testseries.FK_TestRandTypes IN " + testPoolList + "   AND testresults.TestDate>=@StartDate AND testresults.TestDate<=@EndDate   AND (testseries.Locked & @Status)=0 AND testresults.ParentTest IS NULL";
			if ((vars.randi & ERandIOptions.eTestDate) != 0)
			{
				text += " ORDER BY testresults.TestDate";
			}
			else if ((vars.randi & ERandIOptions.eType) != 0)
			{
				text += " ORDER BY testresults.FK_TestTypes";
			}
			else if ((vars.randi & ERandIOptions.ePool) != 0)
			{
				text += " ORDER BY testresults.FK_TestRandTypes";
			}
			else if ((vars.randi & ERandIOptions.eStatus) != 0)
			{
				text += " ORDER BY testseries.Locked";
			}
			else if ((vars.randi & ERandIOptions.eReason) != 0)
			{
				text += " ORDER BY testseries.Reason";
			}
			else
			{
				text += " ORDER BY testresults.TestDate";
			}
			Query query = new Query(inConnMgr, text, "testseries");
            query.AddInputParameter("@StartDate", io.StartDate);
			query.AddInputParameter("@EndDate", io.EndDate);
			query.AddInputParameter("@Status", 4);
			vars.dt = query.Run();
			query.Close();
			if ((vars.opt & EExportOptions.eRandomSelection) != 0)
			{
				CreateRandomSelection(vars.randompct, vars.dt);
			}
			return true;
		}

		/// <summary>
		/// Writes a date column in the current culture's short date format, or an empty field when
		/// the column is null. Stored UTC values, used for test dates, are first converted to local
		/// time, which can move the shown day for times near midnight.
		/// </summary>
		private static void AddDateField(StringBuilder inLine, DataRow inRow, string inField, bool inIsUTC = false)
		{
			string text = "";
			if (!inRow.IsNull(inField))
			{
				DateTime dateTime = (DateTime)inRow[inField];
				if (inIsUTC)
				{
					dateTime = dateTime.ToLocalTime();
				}
				text = dateTime.ToShortDateString();
			}
			AddField(inLine, text);
		}

		/// <summary>
		/// The nullable variant, used for aggregate dates. A missing date gives an empty field, and
		/// the UTC rule is the same as in the row overload.
		/// </summary>
		private static void AddDateField(StringBuilder inLine, DateTime? inDate, bool inIsUTC = false)
		{
			string text = "";
			if (inDate.HasValue)
			{
				DateTime value = inDate.Value;
				if (inIsUTC)
				{
					value = value.ToLocalTime();
				}
				text = value.ToShortDateString();
			}
			AddField(inLine, text);
		}

		/// <summary>
		/// Adds a separator the same way AddField does, then the SSN as formatted by SSNFilter. The
		/// formatted value is never quoted, and a null or empty SSN leaves the field empty.
		/// </summary>
		private static void AddSSNField(StringBuilder inLine, string inData)
		{
			if (inLine.Length > 0)
			{
				inLine.Append(",");
			}
			if (inData != null && inData.Length != 0)
			{
				inLine.Append(SSNFilter.Format(inData));
			}
		}

		/// <summary>
		/// Appends one CSV field. A comma comes first whenever the line already holds text, then
		/// the value, wrapped in double quotes when it contains a comma. A null or empty value adds
		/// only the separator. Example: adding "A" and then "B, C" to an empty line gives A,"B, C".
		/// </summary>
		private static void AddField(StringBuilder inLine, string inData)
		{
			if (inLine.Length > 0)
			{
				inLine.Append(",");
			}
			if (inData != null && inData.Length != 0)
			{
				if (inData.Contains(","))
				{
					inLine.AppendFormat("\"{0}\"", inData);
				}
				else
				{
					inLine.Append(inData);
				}
			}
		}

		/// <summary>
		/// Shows the picker that suits the basis and returns the selected keys, with the selected
		/// row's first-column text as the name. Any other basis returns null and sets the name to
		/// null.
		/// </summary>
		public static List<PrimaryKey> SelectClient(ConnMgr inConnMgr, out string outClientName, PrimaryKey.EOwner inTestBasis)
		{
			switch (inTestBasis)
			{
			case PrimaryKey.EOwner.ePolygraph:
				return SelectClient_Poly(inConnMgr, out outClientName);
			case PrimaryKey.EOwner.eBadge:
				return SelectClient_Badges(inConnMgr, out outClientName);
			case PrimaryKey.EOwner.eRandomTestType:
				return SelectClient_Rand(inConnMgr, out outClientName);
			default:
				outClientName = null;
				return null;
			}
		}

		/// <summary>
		/// Lists active random pools with their test type and computed pool name. Each row runs a
		/// separate ComputePoolName call. The returned keys are testrandtypes keys, and the name is
		/// the test type column of the selected row.
		/// </summary>
		private static List<PrimaryKey> SelectClient_Rand(ConnMgr inConnMgr, out string outClientName)
		{
			outClientName = null;
			string sql = "SELECT DISTINCT testrandtypes.PK_Index, testtypes.Name FROM testrandtypes INNER JOIN testtypes ON testrandtypes.FK_TestTypes=testtypes.PK_Index WHERE Active=@Active ORDER BY Name";
			Query query = new Query(inConnMgr, sql, "clients");
            query.AddInputParameter("@Active", true);
			DataTable dataTable = query.Run();
			query.Close();
			PKListDialog pKListDialog = new PKListDialog("Export Report", "Select the random pool for this export report", mSortable: true);
			pKListDialog.AddColumn("Test Type", 200);
			pKListDialog.AddColumn("Pool Name", 200);
			foreach (DataRow row in dataTable.Rows)
			{
                string[] items = [row["Name"] as string, RandomTests.ComputePoolName(inConnMgr, new PrimaryKey(row))];
				pKListDialog.AddRow(row, items, newColor: false);
			}
			if (pKListDialog.ShowDialog() == DialogResult.Cancel)
			{
				return null;
			}
			outClientName = pKListDialog.LVI.Text;
			return pKListDialog.GetSelectionKeys();
		}

		/// <summary>
		/// Lists clients that have at least one polygraph authorization on a contract and whose
		/// Status equals a fixed value, sorted by name. DISTINCT removes the repeats that the joins
		/// produce. Cancel returns null, which ends the export.
		/// </summary>
		private static List<PrimaryKey> SelectClient_Poly(ConnMgr inConnMgr, out string outClientName)
		{
			outClientName = null;
			string sql = "SELECT DISTINCT clients.PK_Index, clients.Name FROM clients INNER JOIN contracts ON contracts.FK_Clients=clients.PK_Index INNER JOIN poly_auths ON poly_auths.FK_Contracts=contracts.PK_Index WHERE clients.Status=@Status ORDER BY Name";
			Query query = new Query(inConnMgr, sql, "clients");
            query.AddInputParameter("@Status", 200);
			DataTable dataTable = query.Run();
			query.Close();
			PKListDialog pKListDialog = new PKListDialog("Export Report", "Select the client for this export report", mSortable: true);
			pKListDialog.AddColumn("Client Name");
			foreach (DataRow row in dataTable.Rows)
			{
				pKListDialog.AddRow(row, row["Name"] as string, newColor: false);
			}
			if (pKListDialog.ShowDialog() == DialogResult.Cancel)
			{
				return null;
			}
			outClientName = pKListDialog.LVI.Text;
			return pKListDialog.GetSelectionKeys();
		}

		/// <summary>
		/// Works like SelectClient_Poly, but clients qualify through badge_clientauth instead of
		/// contracts, and the dialog texts go through the translator.
		/// </summary>
		private static List<PrimaryKey> SelectClient_Badges(ConnMgr inConnMgr, out string outClientName)
		{
			outClientName = null;
			string sql = "SELECT DISTINCT clients.PK_Index,Name FROM clients INNER JOIN badge_clientauth ON badge_clientauth.FK_Clients=clients.PK_Index WHERE clients.Status=@Status ORDER BY Name";
			Query query = new Query(inConnMgr, sql, "clients");
            query.AddInputParameter("@Status", 200);
			DataTable dataTable = query.Run();
			query.Close();
			PKListDialog pKListDialog = new PKListDialog(CTranslator.TranslateInternal("s_ExportTitle", "Export Report"), CTranslator.TranslateInternal("s_ExportSelectClient", "Select the client for this export report"), mSortable: true);
			pKListDialog.AddColumn("Client Name");
			foreach (DataRow row in dataTable.Rows)
			{
				pKListDialog.AddRow(row, row["Name"] as string, newColor: false);
			}
			if (pKListDialog.ShowDialog() == DialogResult.Cancel)
			{
				return null;
			}
			outClientName = pKListDialog.LVI.Text;
			return pKListDialog.GetSelectionKeys();
		}

		/// <summary>
		/// Shows both dates filled in with the caller's values. On OK both are replaced; on Cancel
		/// they are left as they were and false is returned.
		/// </summary>
		private static bool GetExportRange(ref DateTime outStart, ref DateTime outEnd)
		{
			GetTwoDates getTwoDates = new GetTwoDates(CTranslator.TranslateInternal("s_ExportDates", "Select the start and end dates:"), CTranslator.TranslateInternal("s_ExportStartDate", "Start Date"), outStart, CTranslator.TranslateInternal("s_ExportEndDate", "End Date"), outEnd, null);
			if (getTwoDates.ShowDialog() == DialogResult.Cancel)
			{
				return false;
			}
			outStart = getTwoDates.Date1;
			outEnd = getTwoDates.Date2;
			return true;
		}

		/// <summary>
		/// Label for a tracked test status, translated with the enum value as key. Values outside
		/// the enum give "Unknown".
		/// </summary>
		public static string Status(ETrackedTestStatus inStatus)
		{
			switch (inStatus)
			{
			case ETrackedTestStatus.eOpen:
				return CTranslator.TranslateInternal(ETrackedTestStatus.eOpen, "Open");
			case ETrackedTestStatus.eReopened:
				return CTranslator.TranslateInternal(ETrackedTestStatus.eReopened, "Re-opened");
			case ETrackedTestStatus.eComplete:
				return CTranslator.TranslateInternal(ETrackedTestStatus.eComplete, "Complete");
			case ETrackedTestStatus.eFailed:
				return CTranslator.TranslateInternal(ETrackedTestStatus.eFailed, "Failed");
			case ETrackedTestStatus.eOnHold:
				return CTranslator.TranslateInternal(ETrackedTestStatus.eOnHold, "On Hold");
			case ETrackedTestStatus.eCancelled:
				return CTranslator.TranslateInternal(ETrackedTestStatus.eCancelled, "Cancelled");
			case ETrackedTestStatus.eVoided:
				return CTranslator.TranslateInternal(ETrackedTestStatus.eVoided, "Voided");
			default:
				return "Unknown";
			}
		}

		/// <summary>
		/// Scores one EyeDetect test result from its stored scores. It makes sure every active
		/// relevant question has a response row, gives each response a code from its R1 to R4 score
		/// and combines them into an overall code. It then writes the matching answer and Failed
		/// flag to the result and sets eExamComplete on the series. Each step that finds nothing
		/// logs and returns, and exceptions are logged.
		/// </summary>
		internal static void UpdateTestFromEyeDetect(ConnMgr inConnMgr, PrimaryKey inTestResultKey, Logger inLogger)
		{
			Query query = null;
			NonQuery nonQuery = new NonQuery(inConnMgr);
			if (inLogger == null)
			{
				inLogger = new NullLogger();
			}
			try
			{
				inLogger.Log($"Attempting to record EyeDetect score for test result {inTestResultKey.Index}");
				string sql = "SELECT ED_ScoreR1, ED_ScoreR2, ED_ScoreR3, ED_ScoreR4, ED_Status, ED_ScoreReason, ED_Finished, ED_Started FROM testeyedetect WHERE FK_TestResults=@FK_TestResults";
				query = new Query(inConnMgr, sql, "testeyedetect");
				query.AddInputParameter("@FK_TestResults", inTestResultKey);
				DataTable dataTable = query.Run();
				if (dataTable.Rows.Count != 1)
				{
					inLogger.Debug("No EyeDetect Data found");
					return;
				}
				if (dataTable.Rows[0].IsNull("ED_Finished"))
				{
					inLogger.Log("Exam has not been completed");
					return;
				}
				// ED_Started is the fallback test date, and a TestDate already on the result
				// replaces it below. R1 and R2 are cast without null checks, while a null R3 or R4
				// becomes -1 and a null score reason becomes -1.
				DateTime testDate = (DateTime)dataTable.Rows[0]["ED_Started"];
				float scoreR1 = (float)dataTable.Rows[0]["ED_ScoreR1"];
				float scoreR2 = (float)dataTable.Rows[0]["ED_ScoreR2"];
				float scoreR3 = dataTable.Rows[0].IsNull("ED_ScoreR3") ? -1f : (float)dataTable.Rows[0]["ED_ScoreR3"];
				float scoreR4 = dataTable.Rows[0].IsNull("ED_ScoreR4") ? -1f : (float)dataTable.Rows[0]["ED_ScoreR4"];
				int scoreReason = dataTable.Rows[0].IsNull("ED_ScoreReason") ? -1 : (short)dataTable.Rows[0]["ED_ScoreReason"];
				EInstCode overallCode = EInstCode.eNoInstCode;
				sql = "SELECT Locked, FK_TestSeries FROM testresults INNER JOIN testseries ON testresults.FK_TestSeries=testseries.PK_Index WHERE testresults.PK_Index=@PK_Index";
				query.Reset(sql);
				query.AddInputParameter("@PK_Index", inTestResultKey);
				dataTable = query.Run();
				if (dataTable.Rows.Count != 1)
				{
					inLogger.Error("Could not retrieve test series record");
					return;
				}
				PrimaryKey testSeriesKey = new PrimaryKey(dataTable.Rows[0]["FK_TestSeries"], PrimaryKey.EOwner.eUnknown);
				ELockStatus lockStatus = (ELockStatus)(long)dataTable.Rows[0]["Locked"];
				sql = "SELECT TestDate, FK_TestTypes FROM testresults WHERE " + PrimaryKey.WhereClause;
				query.Reset(sql);
				inTestResultKey.AddWhereParms(query);
				dataTable = query.Run();
				if (dataTable.Rows.Count != 1)
				{
					inLogger.Error("testresults record could not be found");
					return;
				}
				PrimaryKey testTypeKey = new PrimaryKey(dataTable.Rows[0], "FK_TestTypes");
				if (!dataTable.Rows[0].IsNull("TestDate"))
				{
					testDate = (DateTime)dataTable.Rows[0]["TestDate"];
				}
				sql = "SELECT testquestions.PK_Index AS Question, testresponses.PK_Index AS TestResponse FROM testquestions LEFT JOIN testresponses ON testresponses.FK_TestQuestions=testquestions.PK_Index AND testresponses.FK_TestResults=@FK_TestResults WHERE testquestions.FK_TestTypes=@FK_TestTypes AND Deprecated=@Deprecated AND testquestions.Type=@Relevant     AND (testquestions.FK_TestResults IS NULL OR testquestions.FK_TestResults=@FK_TestResults)";
				query.Reset(sql);
				query.AddInputParameter("@FK_TestTypes", testTypeKey);
				query.AddInputParameter("@Deprecated", false);
				query.AddInputParameter("@Relevant", (int)EQuestionTypes.eExamRelevant);
				query.AddInputParameter("@FK_TestResults", inTestResultKey);
				dataTable = query.Run();
				// Inserts a response for each non-deprecated relevant question of this test type,
				// shared or specific to this result, that has none yet, so the next query sees
				// every relevant question.
				foreach (DataRow row in dataTable.Rows)
				{
					if (row.IsNull("TestResponse"))
					{
						sql = "INSERT testresponses SET FK_TestQuestions=@FK_TestQuestions, FK_TestSeries=@FK_TestSeries,FK_TestResults=@FK_TestResults";
						nonQuery.Reset(sql);
						nonQuery.AddInputParameter("@FK_TestQuestions", row["Question"]);
						nonQuery.AddInputParameter("@FK_TestSeries", testSeriesKey);
						nonQuery.AddInputParameter("@FK_TestResults", inTestResultKey);
						nonQuery.Run();
						inLogger.Debug($"Created response entry for question {row["Question"]}");
					}
				}
				sql = "SELECT testresponses.PK_Index, FK_TestQuestions, FK_Replaces, testquestions.ID, testquestions.Ordinal FROM testresponses INNER JOIN testquestions ON testresponses.FK_TestQuestions=testquestions.PK_Index WHERE testresponses.FK_TestResults=@FK_TestResults AND testquestions.Type=@Relevant AND InactiveQuestion=@InactiveQuestion";
				query.Reset(sql);
				query.AddInputParameter("@FK_TestResults", inTestResultKey);
				query.AddInputParameter("@Relevant", (int)EQuestionTypes.eExamRelevant);
				query.AddInputParameter("@InactiveQuestion", false);
				dataTable = query.Run();
				if (dataTable.Rows.Count == 0)
				{
					inLogger.Warning("No responses found for relevant questions");
					return;
				}
				foreach (DataRow row in dataTable.Rows)
				{
					string id = row["ID"] as string;
					int ordinal = (int)row["Ordinal"];
					// A question is matched to a score by its ID, R1 to R4 in any letter case, or
					// by ordinal 1 to 4 when the ID is null. Any other question is skipped with a
					// warning.
					bool isR1 = id == null ? ordinal == 1 : string.Compare(id, "R1", true) == 0;
					bool isR2 = id == null ? ordinal == 2 : string.Compare(id, "R2", true) == 0;
					bool isR3 = id == null ? ordinal == 3 : string.Compare(id, "R3", true) == 0;
					bool isR4 = id == null ? ordinal == 4 : string.Compare(id, "R4", true) == 0;
					if (!isR1 && !isR2 && !isR3 && !isR4)
					{
						inLogger.Warning("Question " + id + " does not contain a designator as R[1-4]");
						continue;
					}
					float score = scoreR1;
					if (isR2)
					{
						score = scoreR2;
					}
					else if (isR3)
					{
						score = scoreR3;
					}
					else if (isR4)
					{
						score = scoreR4;
					}
					// A score reason above 1 marks every question inconclusive, not failed,
					// whatever its score. Otherwise a score up to 0.4 is deceptive, a score from
					// 0.6 is truthful, and anything in between is inconclusive; deceptive and
					// inconclusive both set failed. Example: 0.5 gives inconclusive and failed.
					EInstCode instCode = scoreReason > 1 ? EInstCode.eInconclusive : EInstCode.eNoInstCode;
					bool failed = false;
					if (instCode == EInstCode.eNoInstCode)
					{
						// A score outside 0 to 1 leaves the code unset. This includes the -1 used
						// for a missing R3 or R4.
						if (score < 0f || score > 1f)
						{
							inLogger.Warning($"EyeDetect score is out of bounds (score {score} for {id})");
						}
						else if (score <= 0.4f)
						{
							instCode = EInstCode.eDeceptive;
							failed = true;
						}
						else if (score >= 0.6f)
						{
							instCode = EInstCode.eTruthful;
							failed = false;
						}
						else
						{
							instCode = EInstCode.eInconclusive;
							failed = true;
						}
					}
					// The overall code starts as the first question's code and is replaced by any
					// later failing code, unless it is already inconclusive. Example: R1 truthful,
					// R2 deceptive, R3 inconclusive goes truthful, then deceptive, then
					// inconclusive. R1 inconclusive and R2 deceptive stays inconclusive.
					if (overallCode == EInstCode.eNoInstCode)
					{
						overallCode = instCode;
					}
					else if (failed && overallCode != EInstCode.eInconclusive)
					{
						overallCode = instCode;
					}
					// An unset code ends the whole method here, before the overall answer, the
					// result and the series are written. Responses already updated for earlier
					// questions keep their codes.
					if (instCode == EInstCode.eNoInstCode)
					{
						return;
					}
					sql = "UPDATE testresponses SET FK_TestAnswers=@FK_TestAnswers, InstResponseCode=@InstResponseCode WHERE PK_Index=@PK_Index";
					nonQuery.Reset(sql);
					nonQuery.AddInputParameter("@PK_Index", row["PK_Index"]);
					nonQuery.AddInputParameter("@InstResponseCode", (long)instCode);
					nonQuery.Run();
				}
				// The overall code must map to exactly one answer of this test type. That answer's
				// Failure value and key are then written to the result.
				sql = "SELECT PK_Index, Failure FROM testanswers WHERE FK_TestTypes=@FK_TestTypes AND InstCode=@InstCode";
				query.Reset(sql);
				query.AddInputParameter("@FK_TestTypes", testTypeKey);
				query.AddInputParameter("@InstCode", (int)overallCode);
				dataTable = query.Run();
				if (dataTable.Rows.Count != 1)
				{
					inLogger.Warning("No overall result found for computed instcode");
					return;
				}
				sql = "UPDATE testresults SET Failed=@Failed, FK_TestAnswers=@FK_TestAnswers, TestDate=@TestDate WHERE " + PrimaryKey.WhereClause;
				nonQuery.Reset(sql);
				inTestResultKey.AddWhereParms(nonQuery);
				nonQuery.AddInputParameter("@Failed", dataTable.Rows[0]["Failure"]);
				nonQuery.AddInputParameter("@FK_TestAnswers", dataTable.Rows[0]["PK_Index"]);
				nonQuery.AddInputParameter("@TestDate", testDate);
				nonQuery.Run();
				// The exam-complete bit is added to the lock value read earlier, and every other
				// bit is kept.
				lockStatus |= ELockStatus.eExamComplete;
				sql = "UPDATE testseries SET Locked=@Locked WHERE PK_Index=@PK_Index";
				nonQuery.Reset(sql);
				nonQuery.AddInputParameter("@PK_Index", testSeriesKey);
				nonQuery.AddInputParameter("@Locked", (int)lockStatus);
				nonQuery.Run();
				inLogger.Log("Exam scored successfully");
			}
			catch (Exception ex)
			{
				inLogger.Error(ex, "Error while scoring EyeDetect exam");
			}
			finally
			{
				query?.Close();
				nonQuery?.Close();
			}
		}

		#region Nested Classes

		/// <summary>
		/// Bit flags. The values are not in member order; for example eRotateNeus, 0x4000, sits
		/// between eRotateCtls and eRevRotateRels.
		/// </summary>
		[Serializable]
		[Flags]
		public enum ETestDefOptions
		{
			eNone = 0x0,
			eDontReport = 0x1,
			eDontScore = 0x2,
			eDontPreTest = 0x4,
			eDontPostTest = 0x8,
			eDontExport = 0x10,
			eRandRels = 0x400,
			eRandCntls = 0x800,
			eRotateRels = 0x1000,
			eRotateCtls = 0x2000,
			eRevRotateRels = 0x8000,
			eRevRotateCtls = 0x10000,
			eRandNues = 0x40000,
			eRotateNeus = 0x4000,
			eRevRotateNeus = 0x20000
		}

		/// <summary>
		/// Bit flags where eSubTest is zero and ePolygraph and ePoly alias ePolygraphQs.
		/// eTTPolygraph is 0x12 and eAllowPolyContractTypes is 0xB2. TypeName removes eTopLevel
		/// before matching, so a combined value keeps its label once that bit is gone.
		/// </summary>
		[Serializable]
		[Flags]
		public enum ETestTypes
		{
			eSubTest = 0x0,
			eTopLevel = 0x1,
			ePolygraphQs = 0x2,
			ePolygraph = 0x2,
			eQuestionnaire = 0x4,
			eContEd = 0x8,
			eTeleTester = 0x10,
			eEyeDetect = 0x20,
			eMasterExam = 0x40,
			eVerifEye = 0x80,
			eTTPolygraph = ePolygraphQs | eTeleTester,
			eAllowPolyContractTypes = eVerifEye | eEyeDetect | eTTPolygraph,
			ePoly = ePolygraph,
			eUnknown = -1
		}

		/// <summary>
		/// One cache entry: the three result strings of a test type, already translated into Lang,
		/// and the time after which InstCodeForTestType drops the entry. Because this is a class,
		/// the expiry can be moved out in place while the entry stays in the list.
		/// </summary>
		private class SInstCodeCache
		{
			public PrimaryKey TestTypeKey;

			public CLang Lang;

			public string Text_DI;

			public string Text_NDI;

			public string Text_Inc;

			public DateTime Expiration;
		}

		/// <summary>
		/// A list item for a fringe type definition, showing three columns: name, type label and
		/// option labels. Every constructor ends by calling UpdateItems, so the columns match the
		/// properties at creation. Property changes made later need another UpdateItems call.
		/// </summary>
		public class TestFringe : PKListItem
		{
			public string FringeName { get; set; }

			public string Descr { get; set; }

			public string DefaultTextValue { get; set; }

			public EFringeTypes Type { get; set; }

			public EFringeOptions Options { get; set; }

			public TestFringe() : base((PrimaryKey)null)
			{
			}

			public TestFringe(DataRow inRow)
				: base(inRow)
			{
				FringeName = (inRow["Name"] as string);
				Descr = (inRow["Descr"] as string);
				DefaultTextValue = (inRow["DefTextValue"] as string);
				Type = (EFringeTypes)(long)inRow["Type"];
				Options = (EFringeOptions)(long)inRow["Options"];
				UpdateItems();
			}

			public TestFringe(PrimaryKey inKey, string inName, EFringeTypes inType, EFringeOptions inOptions)
				: base(inKey)
			{
				FringeName = inName;
				Type = inType;
				Options = inOptions;
				UpdateItems();
			}

			public TestFringe(string inName, EFringeTypes inType, EFringeOptions inOptions)
				: base((PrimaryKey)null)
			{
				FringeName = inName;
				Type = inType;
				Options = inOptions;
				UpdateItems();
			}

			/// <summary>
			/// Rebuilds the three display columns from the current properties. Deprecated fringe
			/// types are drawn in gray.
			/// </summary>
			public override void UpdateItems()
			{
				string[] items = new string[3]
				{
					FringeName,
					FringeType(Type),
					FringeOptions(Options)
				};
				SetItems(items);
				if ((Options & EFringeOptions.eDeprecated) != 0)
				{
					base.ForeColor = System.Drawing.Color.Gray;
				}
			}
		}

		/// <summary>
		/// One fringe value of a test. New is true while no stored key exists, which is always the
		/// case for an object built by the second constructor.
		/// </summary>
		public class TestFringeValue
		{
			public PrimaryKey Key { get; set; }

			public string Name { get; private set; }

			public string TextValue { get; set; }

			public string DefTextValue { get; set; }

			public PrimaryKey DefFringeKey { get; set; }

			public PrimaryKey FringeTypeKey { get; set; }

			public EFringeTypes Type { get; private set; }

			public EFringeOptions Options { get; private set; }

			public bool Changed { get; set; }

			public bool New => Key == null;

			public TestFringeValue(DataRow inRow)
			{
				FringeTypeKey = new PrimaryKey(inRow, "FK_TestFringeTypes");
				Name = (inRow["Name"] as string);
				Type = (EFringeTypes)(long)inRow["Type"];
				Options = (EFringeOptions)(long)inRow["Options"];
				Key = new PrimaryKey(inRow);
				TextValue = (inRow["TextValue"] as string);
				// A client-specific default wins over the fringe type's own default. Only a client
				// default also records DefFringeKey.
				if (!inRow.IsNull("DefTextValue_Client"))
				{
					DefTextValue = (inRow["DefTextValue_Client"] as string);
					DefFringeKey = new PrimaryKey(inRow, "DefFringeKey");
				}
				else if (!inRow.IsNull("DefTextValue"))
				{
					DefTextValue = (inRow["DefTextValue"] as string);
				}
				// A value that was never stored takes the default and is marked Changed, so
				// Changed is true even though no one edited it.
				if (TextValue == null)
				{
					TextValue = DefTextValue;
					Changed = true;
				}
			}

			/// <summary>
			/// Builds a value for a fringe type that has no stored row yet. Key stays null,
			/// TextValue is the default, and Changed stays false.
			/// </summary>
			public TestFringeValue(DataRow inRow, PrimaryKey inFringeTypeKey)
			{
				FringeTypeKey = inFringeTypeKey;
				Name = (inRow["Name"] as string);
				Type = (EFringeTypes)(long)inRow["Type"];
				Options = (EFringeOptions)(long)inRow["Options"];
				if (!inRow.IsNull("DefTextValue_Client"))
				{
					DefTextValue = (inRow["DefTextValue_Client"] as string);
					DefFringeKey = new PrimaryKey(inRow, "DefFringeKey");
				}
				else if (!inRow.IsNull("DefTextValue"))
				{
					DefTextValue = (inRow["DefTextValue"] as string);
				}
				TextValue = DefTextValue;
			}
		}

		/// <summary>
		/// A test code stored in testcodes that may be tied to an employee. A placeholder code has
		/// no employee until AssignToEmployee sets one. Generated codes expire one year after they
		/// are created or renewed.
		/// </summary>
		public class PTSC
		{
			/// <summary>
			/// Generated codes come from GetInt32(10000, 99999), whose upper bound is exclusive, so
			/// every generated code has five digits, from 10000 to 99998.
			/// </summary>
			public bool Valid => Code.Length == 5;

			public bool Placeholder => EmployeeKey == null;

			public string Code { get; private set; }

			public DateTime? Exp { get; private set; }

			public PrimaryKey Key { get; private set; }

			public PrimaryKey EmployeeKey { get; private set; }

			/// <summary>
			/// Used by Lookup for an employee with no code. Only EmployeeKey is set, and Code, Key
			/// and Exp stay null.
			/// </summary>
			private PTSC(PrimaryKey inEmployeeKey)
			{
				EmployeeKey = inEmployeeKey;
			}

			public PTSC(PrimaryKey inEmployeeKey, PrimaryKey inKey, string inCode, DateTime inExp)
			{
				EmployeeKey = inEmployeeKey;
				Key = inKey;
				Code = inCode;
				Exp = inExp;
			}

			public PTSC(PrimaryKey inEmployeeKey, PrimaryKey inKey, string inCode, DateTime? inExp)
			{
				EmployeeKey = inEmployeeKey;
				Key = inKey;
				Code = inCode;
				Exp = inExp;
			}

			/// <summary>
			/// Draws random codes until one is not yet in testcodes, then inserts it with no
			/// employee and an expiry one year from today. The new row's key comes back from the
			/// insert and is kept in Key for later updates.
			/// </summary>
			public static PTSC CreatePlaceholder(ConnMgr inConnMgr)
			{
				string str;
				string code = null;
				bool flag = false;
				if (!flag)
				{
					str = "SELECT COUNT(*) FROM testcodes WHERE Code=@Code";
					Query query = new Query(inConnMgr, str, "testcodes");
					// Each try resets the same query object, so one query serves the whole loop
					// and is closed once at the end.
					while (!flag)
					{
						code = RandomNumberGenerator.GetInt32(10000, 99999).ToString();
						query.Reset(str);
                        query.AddInputParameter("@Code", code);
						flag = query.ExecScalar() == 0;
					}
					query.Close();
				}
				DateTime exp = DateTime.Today.AddYears(1);
				str = "INSERT testcodes SET FK_Employees=@FK_Employees, Code=@Code, Exp=@Exp";
				NonQuery nonQuery = new NonQuery(inConnMgr, str);
                nonQuery.AddInputParameter("@FK_Employees", (PrimaryKey)null);
                nonQuery.AddInputParameter("@Code", code);
                nonQuery.AddInputParameter("@Exp", exp);
				PrimaryKey inKey = nonQuery.Run("testcodes");
				nonQuery.Close();
				return new PTSC(null, inKey, code, exp);
			}

			/// <summary>
			/// Returns null for a null key, and a PTSC without a code when the employee has no row.
			/// Otherwise it returns the key, code and optional expiry of the first testcodes row
			/// found.
			/// </summary>
			public static PTSC Lookup(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
			{
				if (inEmployeeKey == null)
				{
					return null;
				}
				string sql = "SELECT * FROM testcodes WHERE FK_Employees=@FK_Employees";
				Query query = new Query(inConnMgr, sql, "testcodes");
                query.AddInputParameter("@FK_Employees", inEmployeeKey);
				DataTable dataTable = query.Run();
				query.Close();
				if (dataTable.Rows.Count == 0)
				{
					return new PTSC(inEmployeeKey);
				}
				DataRow row = dataTable.Rows[0];
				DateTime? exp = null;
				if (!row.IsNull("Exp"))
				{
					exp = (DateTime)row["Exp"];
				}
				return new PTSC(inEmployeeKey, new PrimaryKey(row), row["Code"] as string, exp);
			}

			/// <summary>
			/// Only a placeholder can be assigned, and only to a non-null employee. The object is
			/// updated before the database row. Any other call returns false and changes nothing.
			/// </summary>
			public bool AssignToEmployee(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
			{
				if (Placeholder && !(inEmployeeKey == null))
				{
					EmployeeKey = inEmployeeKey;
					string sql = "UPDATE testcodes SET FK_Employees=@FK_Employees WHERE " + PrimaryKey.WhereClause;
					NonQuery nonQuery = new NonQuery(inConnMgr, sql);
                    Key.AddWhereParms(nonQuery);
					nonQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
					nonQuery.Run();
					nonQuery.Close();
					return true;
				}
				return false;
			}

			/// <summary>
			/// Deletes the stored code row. An object with no Key returns false without a query.
			/// </summary>
			public bool Cancel(ConnMgr inConnMgr)
			{
				if (Key == null)
				{
					return false;
				}
				string sql = "DELETE FROM testcodes WHERE " + PrimaryKey.WhereClause;
				NonQuery nonQuery = new NonQuery(inConnMgr, sql);
                Key.AddWhereParms(nonQuery);
				nonQuery.Run();
				nonQuery.Close();
				return true;
			}

			/// <summary>
			/// Returns the employee's existing code when there is one. Otherwise it creates a new
			/// unused code tied to the employee, the same way CreatePlaceholder does without an
			/// employee.
			/// </summary>
			public static PTSC Assign(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
			{
				string str;
				string code = null;
				bool flag = false;
				if (inEmployeeKey == null)
				{
					return null;
				}
				PTSC pTSC = Lookup(inConnMgr, inEmployeeKey);
				// A PTSC without a code from Lookup falls through to create a new one. The result
				// cannot be null here, because the null key was already rejected.
				if (pTSC?.Code != null)
				{
					return pTSC;
				}
				if (!flag)
				{
					str = "SELECT COUNT(*) FROM testcodes WHERE Code=@Code";
					Query query = new Query(inConnMgr, str, "testcodes");
					while (!flag)
					{
						code = RandomNumberGenerator.GetInt32(10000, 99999).ToString();
						query.Reset(str);
						query.AddInputParameter("@Code", code);
						flag = query.ExecScalar() == 0;
					}
					query.Close();
				}
				DateTime exp = DateTime.Today.AddYears(1);
				str = "INSERT testcodes SET FK_Employees=@FK_Employees, Code=@Code, Exp=@Exp";
				NonQuery nonQuery = new NonQuery(inConnMgr, str);
                nonQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
                nonQuery.AddInputParameter("@Code", code);
                nonQuery.AddInputParameter("@Exp", exp);
				PrimaryKey inKey = nonQuery.Run("testcodes");
				nonQuery.Close();
				return new PTSC(inEmployeeKey, inKey, code, exp);
			}

			/// <summary>
			/// A code without an expiry counts as renewed, with no update. Otherwise the expiry
			/// moves to one year from today, first in the database and then on the object. Any
			/// exception returns false and leaves Exp as it was.
			/// </summary>
			public bool Renew(ConnMgr inConnMgr)
			{
				if (!Exp.HasValue)
				{
					return true;
				}
				try
				{
					DateTime dateTime = DateTime.Today.AddYears(1);
					string sql = "UPDATE testcodes SET Exp=@Exp WHERE " + PrimaryKey.WhereClause;
					NonQuery nonQuery = new NonQuery(inConnMgr, sql);
                    Key.AddWhereParms(nonQuery);
					nonQuery.AddInputParameter("@Exp", dateTime);
					nonQuery.Run();
					nonQuery.Close();
					Exp = dateTime;
					return true;
				}
				catch
				{
					return false;
				}
			}

			/// <summary>
			/// Returns null only when Lookup does, that is for a null employee key. An employee
			/// without a code gets a PTSC whose Exp is null, so renewing it changes nothing.
			/// </summary>
			public static PTSC Renew(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
			{
				PTSC pTSC = Lookup(inConnMgr, inEmployeeKey);
				if (pTSC == null)
				{
					return null;
				}
				pTSC.Renew(inConnMgr);
				return pTSC;
			}
		}

		/// <summary>
		/// Carries one export run. The key and date range are fixed at construction, and the export
		/// fills in the name, basis and file name. GatherTestInformation and ExportReport fill the
		/// per-test arrays, which all use the same index as TestMap.
		/// </summary>
		public class TestExportIO
		{
			public PrimaryKey ExportKey { get; private set; }

			public DateTime StartDate { get; private set; }

			public DateTime EndDate { get; private set; }

			public TestExportIO(PrimaryKey inExportKey, DateTime inStartDate, DateTime inEndDate)
			{
				ExportKey = inExportKey;
				StartDate = inStartDate;
				EndDate = inEndDate;
			}

			public string TestName { get; set; }

			public string Filename { get; set; }

			public PrimaryKey.EOwner TestBasis { get; set; }

			public int TestTypes { get; set; }

			public int TotalSeries { get; set; }

			/// <summary>
			/// Holds the tests themselves, compared by reference in ExportReport, so each slot's
			/// counters belong to one test, one aggregate or one test-and-reason pair.
			/// </summary>
			internal STestInfo[] TestMap { get; set; }

			public int TestCount { get; set; }

			public string[] Tests { get; set; }

			public int[] TestsCount { get; set; }

			public int[] TestsPassed { get; set; }

			public int[] TestsFailed { get; set; }
		}

		/// <summary>
		/// Base of the entries placed in TestMap. Entries for a test split by reason are plain
		/// STestInfo objects whose BaseTest points at the individual test they count for.
		/// </summary>
		internal class STestInfo
		{
			public string Name { get; set; }

			public ETestOptions Options { get; set; }

			public RandomTests.EReasons Reason { get; set; }

			public STestInfo BaseTest { get; set; }
		}

		/// <summary>
		/// An individual test's column group, keyed by its test type. Fringe stays null until
		/// GatherFringe attaches fringe types to it.
		/// </summary>
		private class SIndTest : STestInfo
		{
			public bool IsTopLevel { get; set; }

			public PrimaryKey TestTypeKey { get; set; }

			public List<SFringe> Fringe { get; set; }
		}

		/// <summary>
		/// An aggregate over several test types. It is keyed by its export aggregate key, except
		/// for the one built from test-level options, which has no key. Pass and Fail are read from
		/// the definition but not used by the export methods here.
		/// </summary>
		private class SAggTest : STestInfo
		{
			public PrimaryKey AggKey { get; set; }

			public List<PrimaryKey> TestTypes { get; set; }

			public string Pass { get; set; }

			public string Fail { get; set; }

			public List<SFringe> Fringe { get; set; }
		}

		/// <summary>
		/// One fringe column. FringeKey is its own fringe type, and AltFringeKeys lists other
		/// fringe types folded into the same column.
		/// </summary>
		private class SFringe
		{
			public string Name { get; set; }

			public PrimaryKey FringeKey { get; set; }

			public List<PrimaryKey> AltFringeKeys { get; set; }

			public EFringeOptions Options { get; set; }

			public EFringeTypes Type { get; set; }

			public SFringe(DataRow row)
			{
				Name = row["Name"] as string;
				FringeKey = new PrimaryKey(row);
				Options = (EFringeOptions)(long)row["Options"];
				Type = (EFringeTypes)(long)row["Type"];
			}

			/// <summary>
			/// Keeps only the other entry's key. Matching name and type are checked by GatherFringe
			/// before it calls this.
			/// </summary>
			public void Add(SFringe inFringe)
			{
				if (AltFringeKeys == null)
				{
					AltFringeKeys = new List<PrimaryKey>();
				}
				AltFringeKeys.Add(inFringe.FringeKey);
			}
		}

		/// <summary>
		/// Working state of one export run, filled in steps by the export methods. dt first holds
		/// the definition rows and later the subject rows. fringedt first holds fringe types and
		/// later fringe values.
		/// </summary>
		private class ReportVars
		{
			public List<PrimaryKey> clientkey = new List<PrimaryKey>();

			public List<SIndTest> inds = new List<SIndTest>();

			public List<SAggTest> aggs = new List<SAggTest>();

			public EExportOptions opt;

			public EBIOptions bi;

			public EPolyIOptions polyi;

			public ERandIOptions randi;

			public EPIOptions pi;

			public ETestOptions tl;

			public DataTable dt;

			public DataTable addrdt;

			public DataTable resdt;

			public DataTable fringedt;

			public DataTable tadt;

			public string tlname;

			public float? randompct;

			/// <summary>
			/// Reads the export-level settings from the first definition row. A client set on the
			/// export becomes the only entry of clientkey, which makes the run skip the client
			/// dialog. A null TLName becomes "Overall".
			/// </summary>
			public void Update(DataTable inDT)
			{
				dt = inDT;
				DataRow dataRow = dt.Rows[0];
				if (!dataRow.IsNull("FK_Clients"))
				{
					clientkey.Add(new PrimaryKey(dataRow, "FK_Clients"));
				}
				opt = (EExportOptions)(int)dataRow["Options"];
				bi = (EBIOptions)(int)dataRow["BIOptions"];
				polyi = (EPolyIOptions)(int)dataRow["PolyIOptions"];
				randi = (ERandIOptions)(int)dataRow["RandIOptions"];
				pi = (EPIOptions)(int)dataRow["PIOptions"];
				tl = (ETestOptions)(int)dataRow["TLOptions"];
				tlname = (dataRow["TLName"] as string);
				if (tlname == null)
				{
					tlname = "Overall";
				}
				// A null RandomPct stays null, which makes CreateRandomSelection keep every row.
				randompct = (dataRow.IsNull("RandomPct") ? new float?() : ((float)dataRow["RandomPct"]));
			}
		}

		/// <summary>
		/// eHeader turns on the title line, eHasLimits turns on the badge type limits list, and
		/// eRandomSelection turns on thinning by RandomPct.
		/// </summary>
		[Serializable]
		[Flags]
		public enum EExportOptions
		{
			eNone = 0x0,
			eHeader = 0x1,
			eHasLimits = 0x2,
			eRandomSelection = 0x4
		}

		/// <summary>
		/// The low bits choose badge columns and the sort. The three high bits change filtering:
		/// eFilterActive lowers the status bound, and the search bits choose which date the range
		/// applies to.
		/// </summary>
		[Serializable]
		[Flags]
		public enum EBIOptions
		{
			eNone = 0x0,
			eNumber = 0x1,
			eIssueDate = 0x2,
			eExpDate = 0x4,
			eType = 0x8,
			eComments = 0x10,
			eStatus = 0x20,
			eClientName = 0x40,
			ePickUpDate = 0x80,
			eNotificationDate = 0x100,
			eDestructionDate = 0x200,
			eSuspensionDate = 0x400,
			eReturnedDate = 0x800,
			eCreatedDate = 0x1000,
			eFilterActive = 0x10000000,
			eSearchOnTestDate = 0x20000000,
			eSearchOnIssueDate = 0x40000000
		}

		public enum EBadgeScheduleStatus
		{
			eNormal,
			eTentative,
			eComplete,
			eCancelled,
			eNoShow,
			ePartialNoShow
		}

		/// <summary>
		/// Log writes these values as integers into testlog.Type. TestLogging gives them their
		/// labels.
		/// </summary>
		public enum ETestLogging
		{
			eOpen = 0x0,
			eReOpen = 0x1,
			eLogin = 0x2,
			eLogout = 0x3,
			eSubmit = 0x4,
			eCheckIn = 0x5,
			eStartVideoRec = 0x6,
			eStopVideoRec = 0x7,
			eStartManageExam = 0x8,
			eStopManageExam = 0x9,
			eStartPreTest = 0xA,
			eEndPretest = 0xB,
			eAutoPretest = 0xC,
			ePrepared = 0xF,
			eStartExam = 0x14,
			eEndExam = 0x15,
			eAutoScoredExam = 0x16,
			eStartPosttest = 0x1E,
			eEndPostTest = 0x1F,
			eMoviePlay = 0x28,
			eMovieStop = 0x29,
			eExported = 0x32,
			eCanceledExport = 0x37,
			eImported = 0x3C,
			eDetailReport = 0x5A,
			eDVDRequest = 0x5B,
			ePayment = 0x5C,
			eReportRequest = 0x5D,
			eReportSent = 0x5E,
			eNoShow = 0x63,
			eComplete = 0x64,
			eCancelled = 0x65,
			eVoided = 0x66,
			eAutoComplete = 0x67,
			eReviewed = 0x96,
			eDocReviewed = 0x97,
			eAutoReviewed = 0x98
		}

		public enum ESchLogging
		{
			eScheduled = 1000,
			ePayment = 1092,
			eNoShow = 1099,
			eComplete = 1100,
			eCancelled = 1101,
			eVoided = 1102
		}

		/// <summary>
		/// eNoLogin is the int sign bit, 0x80000000, which is why its literal is negative.
		/// </summary>
		[Serializable]
		[Flags]
		public enum ETestUserPerms
		{
			eNone = 0x0,
			eView = 0x1,
			eSearch = 0x2,
			eCheckInKiosk = 0x4,
			eViewDraftReport = 0x10,
			eViewFinalReport = 0x20,
			eAllowInterviews = 0x40,
			eNoReports = 0x100000,
			eNoNotifications = 0x200000,
			eNoDVDRequests = 0x400000,
			eNoLogin = -2147483648
		}

		[Serializable]
		[Flags]
		public enum ETestAcessPerms
		{
			eNone = 0x0,
			eInstructor = 0x1
		}

		public enum ETrackedTestStatus
		{
			eOpen = 0,
			eReopened = 10,
			eComplete = 0x14,
			eFailed = 0x1E,
			eOnHold = 0x28,
			eCancelled = 0x32,
			eVoided = 0x63
		}

		/// <summary>
		/// eNoInstCode is -1 and eIncomplete aliases eNotCompleted. DefInstCode has wording only
		/// for values up to eNoShow.
		/// </summary>
		public enum EInstCode
		{
			eNoInstCode = -1,
			eNoResponse = 0,
			eTruthful = 1,
			eInconclusive = 2,
			eDeceptive = 3,
			eNotApplicable = 4,
			eNotTested = 5,
			eNoShow = 6,
			eError = 7,
			eNotCompleted = 8,
			eNoisy = 9,
			eIncomplete = eNotCompleted
		}

		public enum EFailureCode
		{
			ePass,
			eFail,
			eNotApplicable,
			eCanProcess
		}

		public enum EQuestionUnitType
		{
			eUndefined = 0,
			eCustom = 1,
			eDays = 10,
			eMonths = 20,
			eYears = 30
		}

		/// <summary>
		/// eOpen, eNoStatus, eNotLocked and eUnlocked are all zero, and Status treats only the
		/// exact zero value as Open. eMovie and eExaminerWeb use high bits far above the others.
		/// </summary>
		[Serializable]
		[Flags]
		public enum ELockStatus
		{
			eOpen = 0x0,
			eComplete = 0x1,
			eCancelled = 0x2,
			eVoided = 0x4,
			eOffline = 0x8,
			eVideoRecording = 0x10,
			eNoShow = 0x20,
			eLoggedIn = 0x40,
			eInProgress = 0x80,
			eCheckedIn = 0x100,
			ePretestComplete = 0x200,
			eExamComplete = 0x400,
			ePostTestComplete = 0x800,
			/// <summary>
			/// The union of five bits, 0xE81; masking with it finds any of them.
			/// </summary>
			eExamStarted = eComplete | eInProgress | ePretestComplete | eExamComplete | ePostTestComplete,
			eRTI = 0x1000,
			eScoring = 0x2000,
			eScoreComplete = 0x4000,
			eCompleteINC = 0x8000,
			eCompleteNS = 0x10000,
			eLockedNoPolyContactField = 0x20000,
			eNoStatus = eOpen,
			eNotLocked = eOpen,
			eUnlocked = eOpen,
			/// <summary>
			/// The closing bits: while none of them is set, the exam is still open.
			/// </summary>
			kOpenMask = eComplete | eCompleteINC | eCompleteNS | eCancelled | eVoided | eNoShow,
			eMovie = 0x20000000,
			eExaminerWeb = 0x40000000
		}

		/// <summary>
		/// The implicit values run from 0 to 12, followed by explicit ones. The last four members
		/// alias earlier ones and share their EventMessage text.
		/// </summary>
		public enum ETestEvents
		{
			eNone,
			ePolygraphOpenedTest,
			ePolygraphCheckedIn,
			ePolygraphCompleted,
			ePolygraphCancelled,
			ePolygraphVoided,
			ePolygraphReviewed,
			ePolygraphScheduled,
			ePolygraphReScheduled,
			ePolygraphNoShow,
			ePolygraphSendReport,
			ePolygraphCreated,
			ePolygraphPaid,
			ePolygraphReScheduledInt = 19,
			ePolygraphScheduledContact = 20,
			ePolygraphVideoRequest = 21,
			ePolygraphVideoCopyRequest = 22,
			ePolygraphISOFileRequest = 23,
			ePolygraphVideoFileNotify = 24,
			ePolygraphVideoProcess = 25,
			ePolygraphVideoCopyNotify = 26,
			eMyTestCreated = 30,
			eMyTestPaid = 31,
			eMyTestScheduled = 32,
			eMyTestReady = 33,
			eMyTestHolding = 34,
			eMyTestCompleted = 36,
			eMyTestCancelled = 38,
			eMyTestReminder = 39,
			eBadgeScheduled = 50,
			eBadgeScheduleUpdated = 51,
			ePretestComplete = 60,
			eScoreComplete = 61,
			ePosttestComplete = 62,
			eAutoPretestComplete = 63,
			eAutoScoreComplete = 64,
			eAutoFinalized = 65,
			eQuestionnaireSubmitted = 70,
			eSendReport = ePolygraphSendReport,
			eESFinalizedComplete = ePolygraphCompleted,
			eESReviewComplete = ePolygraphReviewed,
			eBadgeScheduleAdded = eBadgeScheduled
		}

		[Serializable]
		[Flags]
		public enum EFringeOptions
		{
			eNone = 0x0,
			eMandatory = 0x1,
			eDeprecated = 0x2,
			eWeb = 0x4,
			eReport = 0x8,
			eUppercase = 0x10,
			eRecordDefs = 0x20,
			eAllowCustomValue = 0x40,
			eShowInReport = eReport
		}

		public enum EFringeTypes
		{
			eText = 0,
			eFile = 1,
			eVariable = 10,
			eKey = 100,
			eContact = 101
		}

		/// <summary>
		/// Combined by bit tests in PrintQuestionList. eDeprecated, 3, is both deprecated bits
		/// together.
		/// </summary>
		public enum EQuestionListOptions
		{
			eNone = 0,
			eDeprecatedQuestions = 1,
			eDeprecatedAnswers = 2,
			eDeprecated = 3,
			eExamQuestions = 4,
			eTranslations = 8
		}

		[Serializable]
		[Flags]
		public enum EPIOptions
		{
			eNone = 0x0,
			eFName = 0x1,
			eMName = 0x2,
			eLName = 0x4,
			eSSN = 0x8,
			eDOB = 0x10,
			eAddr = 0x20
		}

		[Serializable]
		[Flags]
		public enum EPolyIOptions
		{
			eNone = 0x0,
			eTestDate = 0x1,
			eReason = 0x2,
			eExaminer = 0x4,
			eType = 0x8,
			eComments = 0x10,
			eStatus = 0x20,
			eClientName = 0x40
		}

		/// <summary>
		/// Used as bits throughout the export code even without the Flags attribute. eReason also
		/// multiplies the test slots by five in GatherTestInformation.
		/// </summary>
		[Serializable]
		public enum ERandIOptions
		{
			eNone = 0x0,
			eTestDate = 0x1,
			eReason = 0x2,
			ePool = 0x4,
			eType = 0x8,
			eComments = 0x10,
			eStatus = 0x20
		}

		/// <summary>
		/// eTAFields, 0x3C00, is the union of the four class bits. eTLAggregate is read only from
		/// the test-level options and is removed before those options reach the aggregate.
		/// </summary>
		[Serializable]
		[Flags]
		public enum ETestOptions
		{
			eNone = 0x0,
			eType = 0x1,
			eDate = 0x2,
			eFringe = 0x4,
			eComments = 0x8,
			eResult = 0x10,
			eUsePF = 0x20,
			eFoldFringe = 0x40,
			eExists = 0x80,
			eUseYN = 0x100,
			eTAStart = 0x400,
			eTAEnd = 0x800,
			eTAStatus = 0x1000,
			eTAClassType = 0x2000,
			eTAFields = 0x3C00,
			eTLAggregate = 0x100000
		}

		/// <summary>
		/// eMaxPretest, 19, divides pretest types at or below it from exam types at 20 and above.
		/// PrintQuestionList relies on that split, and several members alias others.
		/// </summary>
		public enum EQuestionTypes
		{
			eNormal = 0,
			eNumeric = 1,
			eText = 2,
			eDate = 3,
			eDateTime = 4,
			eAudio = 5,
			eImage = 6,
			eDeprecated = 10,
			eDisqualifier = 11,
			eFringeVar = 12,
			eMaxPretest = 19,
			eExamControl = 20,
			eExamRelevant = 21,
			eExamSRelevant = 22,
			eExamSDampening = 23,
			eInformational = 30,
			eIrrelevant = 31,
			eRelevant = eExamRelevant,
			eExamComparison = eExamControl,
			eExamIrrelevant = eIrrelevant,
			eRRT = 40,
			ePolyNormal = 41,
			ePolyRelevant = 42,
			ePolyControl = 43,
			ePolyIncident = 44,
			ePolyRecord = 45,
			ePolyBehaviorAnalysis = 46,
			ePolySingleControl = 47,
			ePolyMultiControl = 48,
			eSaveQuestionInBarks = 50,
			eSaveQuestionInBarksOnDrug = 51,
			eSaveQuestionInBarksOnChart = 52,
			eVariableQuestion = 53
		}

		public enum ESchPolyStatus
		{
			eOpen,
			eInUse,
			eCancelled,
			eVoided,
			eNoShow,
			eRescheduled
		}

		public enum EExtStudentStatus
		{
			eNormal,
			ePassed = 10,
			eFailed = 20,
			eDropped = 30
		}

		[Serializable]
		[Flags]
		public enum EExtClassOptions
		{
			eNone = 0x0,
			ePartial = 0x1
		}

		public enum EExtClassStatus
		{
			eOpen,
			eInProgress = 10,
			eClosed = 20,
			eCancelled = 30
		}

		public enum ETestDepCheckIf
		{
			eAnswered,
			eNotAnswered,
			ePassed,
			eFailed,
			eNotApplicable,
			ePassOrFail
		}

		public enum ETestDepTypes
		{
			eAny,
			eAll,
			eNone
		}
		#endregion
	}
	#endregion


}
