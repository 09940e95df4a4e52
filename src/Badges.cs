/*
 * Groups the badging operations as static members of one class: status and charge labels,
 * active-list flags, charge recording, active-list upkeep, badge printing, charge reports and the
 * badge status changes. Most status changes run VerifyBadgeChangeEligibility, ask for confirmation
 * through a GetComment dialog, and write the badges row. They then record a charge through
 * RecordCharge_Badge and write employee history and events. Charges flow from RecordCharge_Client
 * or RecordCharge_Employee into RecordCharge, which calls CheckForDupCharge to reuse, update or
 * insert a charges row. Charge reports load charges, then fill each row from details that
 * GetChargeData fetches in bulk per owner type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using HQ.ActionSys;
using HQ.Accounting;
using HQ.Reports;
using HQ.Polygraphs;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	///  Badging Support Class
	/// </summary>
	public class Badges
	{
		/// <summary>
		/// Badge Charge Type
		/// </summary>
		public enum EChargeType
		{
			/// <summary>
			/// Values are stored as integers in charges.ChargeType and grouped by range: 100 to 199
			/// are badge charges and 200 to 299 are test charges. The _Min and _Max members mark
			/// the range ends, and each _Min shares its number with the first real member, so
			/// eBadge_Min and eBadgeIssue are both 100 and either name reads back the same stored
			/// value.
			/// </summary>
			eMisc			= 0,
			eBadge_Min		= 100,

			eBadgeIssue   	= 100,
			eBadgeReissue	= 101,
			eBadgeRenewal	= 110,
			eBadgeDenial	= 120,
			eBadgeSuspension= 150,
			eBadgeReactivated= 155,
			eBadgeReprint	= 190,
			eBadge_Max		= 199,

			/// <summary>
			/// eTest_Min and eTest_Completed are both 200, so a switch may list only one of them;
			/// Charge and the report CASE label 200 through the eTest_Min name.
			/// </summary>
			eTest_Min		= 200,
			eTest_Completed = 200,
			eTest_Cancelled = 201,
			eTest_NoShow	= 202,
			eTest_NoExam	= 203,
			eTest_Refused	= 209,
			eTest_SupplementalTest = 210,
			eTest_NotTested = 211,
			// Exams closed by the automated actions once their authorization expired
			eExamendedDueToExpirationNotLocked = 212,
			/// <summary>
			/// Neither Charge nor the CASE built in CreateChargeReport has a label for 212 or 213,
			/// so charges of these two types show as 'Unknown' in labels and reports.
			/// </summary>
			eExamControlled = 213,
			eTest_Max		= 299,
		};


		/// <summary>
		/// Translate a Badge Status into a printable string
		/// </summary>
		/// <param name="inStatus"> the Status value</param>
		/// <returns>the printable string</returns>
		 public static string Status(EStatus inStatus)
		{
			// Each listed status is passed to CTranslator with its enum value as the key and an
			// English fallback text. Statuses with no case here (eRequested, eProvisional,
			// eIssuing, ePrinted, eTested, eTestError, eMIA) fall through to the literal
			// '<Unknown>', which is not translated.
			switch (inStatus)
			{
				case EStatus.eUnknown:
					return CTranslator.TranslateInternal(EStatus.eUnknown, "Unknown", BadgingLocalization.ResourceManager);
				case EStatus.eOpen:
					return CTranslator.TranslateInternal(EStatus.eOpen, "Open", BadgingLocalization.ResourceManager);
				case EStatus.eRenew:
					return CTranslator.TranslateInternal(EStatus.eRenew, "Renewal", BadgingLocalization.ResourceManager);
				case EStatus.ePreIssued:
					return CTranslator.TranslateInternal(EStatus.ePreIssued, "Pre-Issued", BadgingLocalization.ResourceManager);
				case EStatus.ePreIssuedWithOverride:
					return CTranslator.TranslateInternal(EStatus.ePreIssuedWithOverride, "Pre-Issued (Override)", BadgingLocalization.ResourceManager);
				case EStatus.eIssued:
					return CTranslator.TranslateInternal(EStatus.eIssued, "Issued", BadgingLocalization.ResourceManager);
				case EStatus.eIssuedWithOverride:
					return CTranslator.TranslateInternal(EStatus.eIssuedWithOverride, "Issued (Override)", BadgingLocalization.ResourceManager);
				case EStatus.ePostTesting:
					return CTranslator.TranslateInternal(EStatus.ePostTesting, "Post Testing", BadgingLocalization.ResourceManager);
				case EStatus.eExamOverride:
					return CTranslator.TranslateInternal(EStatus.eExamOverride, "Exam Override", BadgingLocalization.ResourceManager);
				case EStatus.eSuspended:
					return CTranslator.TranslateInternal(EStatus.eSuspended, "Suspended", BadgingLocalization.ResourceManager);
				case EStatus.eExpired:
					return CTranslator.TranslateInternal(EStatus.eExpired, "Expired", BadgingLocalization.ResourceManager);
				case EStatus.eDenied:
					return CTranslator.TranslateInternal(EStatus.eDenied, "Denied", BadgingLocalization.ResourceManager);
				case EStatus.eCancelled:
					return CTranslator.TranslateInternal(EStatus.eCancelled, "Cancelled", BadgingLocalization.ResourceManager);
				case EStatus.eDestroyed:
					return CTranslator.TranslateInternal(EStatus.eDestroyed, "Destroyed", BadgingLocalization.ResourceManager);
				case EStatus.eVoided:
					return CTranslator.TranslateInternal(EStatus.eVoided, "Voided", BadgingLocalization.ResourceManager);
			}

			return "<Unknown>";
		}

		/// <summary>
		/// convert badge expiration units to a string
		/// </summary>
		/// <param name="inUnits">the type of units to represent</param>
		/// <returns>the string description</returns>
		public static string ExpUnits(EExpUnits inUnits)
		{
			// Any number outside 0 to 3, such as a bad value cast from the database, reaches the
			// default and returns the untranslated 'Unknown', without the angle brackets that
			// Status uses.
			switch (inUnits)
			{
				case EExpUnits.eDays:
					return CTranslator.TranslateInternal(EExpUnits.eDays, "Days", BadgingLocalization.ResourceManager);

				case EExpUnits.eWeeks:
					return CTranslator.TranslateInternal(EExpUnits.eWeeks, "Weeks", BadgingLocalization.ResourceManager);

				case EExpUnits.eMonths:
					return CTranslator.TranslateInternal(EExpUnits.eMonths, "Months", BadgingLocalization.ResourceManager);

				case EExpUnits.eYears:
					return CTranslator.TranslateInternal(EExpUnits.eYears, "Years", BadgingLocalization.ResourceManager);

                default:
                    return "Unknown";
            }
        }

	    /// <summary>
	    /// Numbered 0 to 3 in declaration order. Issue casts the stored badge_clientauth.ExpUnits
	    /// byte straight to this type, so stored numbers must follow this order and new units
	    /// belong at the end.
	    /// </summary>
	    public enum EExpUnits { eDays,eWeeks,eMonths,eYears };

        /// <summary>
        /// Badge status
        /// </summary>
        public enum EStatus
        {
            /// <summary>
            /// These numbers are stored in badges.Status and some code compares them by size.
            /// ClearActiveList removes entries whose badge status is 10 (eIssued) or higher, so the
            /// position of a new member decides whether clearing removes it.
            /// </summary>
            eUnknown                = -1,
            eOpen                   = 0,
            eRenew                  = 1,
            eRequested              = 2,
            eProvisional            = 3,
            ePreIssued              = 5,
            ePreIssuedWithOverride  = 6,
            eIssuing                = 8,
            eIssued                 = 10,
            eIssuedWithOverride     = 11,
            ePrinted                = 12,
            ePostTesting            = 13,
            eExamOverride           = 14,
            eSuspended              = 15,
            eExpired                = 16,
            eTested                 = 17,
            eTestError              = 18,
            eDenied                 = 20,
            eCancelled              = 30,
            eDestroyed              = 90,
            eMIA                    = 91,
            eVoided                 = 99,
        };

        /// <summary>
        /// Badge statuses as the automated actions name them; the same stored numbers as EStatus
        /// (an active badge is one issued with an override).
        /// </summary>
        public enum EBadgeStatus
        {
            /// <summary>
            /// eActive is 11 and eIssued is 10, the same numbers as eIssuedWithOverride and
            /// eIssued, so a value of either enum can be cast to the other without changing what is
            /// stored.
            /// </summary>
            eActive     = EStatus.eIssuedWithOverride,
            eIssued     = EStatus.eIssued,
            eExpired    = EStatus.eExpired,
        };

		/// <summary>
        /// A class that represents ative list flags
        /// </summary>
        public class ALFlags : PKItem
        {
            /// <summary>
            /// Construct the ALFlags object based on the key
            /// <param name="inConnMgr">A ConnMgr for database access</param>
            /// <param name="inKey">The PrimaryKey of the record to load</param>
            /// </summary>
            public ALFlags(ConnMgr inConnMgr, PrimaryKey inKey)
                : base(inKey)
            {

                // Loads one badge_alflags row by key. The where clause text comes from PrimaryKey
                // and its parameters are added by inKey, so the two must describe the same key
                // layout.
                string sqlstr = "SELECT * FROM badge_alflags WHERE " + PrimaryKey.WhereClause;
                Query query = new Query(inConnMgr, sqlstr, "badge_alflags");
                inKey.AddWhereParms(query);
                DataTable dt = query.Run();
                query.Close();

                // Rows[0] is read without a count check, so a key that matches no row throws
                // instead of building an empty flag.
                Setup(dt.Rows[0]);
            }

            /// <summary>
            /// Construct the ALFlags object based on a data row which is a union of the query rows
            /// <param name="row">the data table row union</param>
            /// </summary>
            public ALFlags(DataRow row)
                : base(row)
            {
                // The row must carry every column that Setup reads: Index, Name, Descr, DefHide,
                // IsError, ClientVis, ForeColor and BackColor.
                Setup(row);
            }

            private void Setup(DataRow row)
            {
                // The unboxing cast to byte requires the Index column to arrive as an unsigned
                // byte; any other column type throws InvalidCastException. The value is the bit
                // position used by ComputeFlagText and PrintActiveList, so Index 3 stands for mask
                // 8.
                Index = (byte)row["Index"];
                Name = row["Name"] as string;
                Descr = row["Descr"] as string;
                DefHide = Query.ExtractBool(row, "DefHide", false);
                IsError = Query.ExtractBool(row, "IsError", false);
                ClientVisible = Query.ExtractBool(row, "ClientVis", false);
                // Visible starts as the inverse of DefHide, so a flag hidden by default begins
                // invisible. Callers may change Visible afterwards without changing DefHide.
                Visible = !DefHide;

                // convert the int colors to Color structures
                if (!row.IsNull("ForeColor"))
                {
                    // Color.FromArgb(int) takes the top byte as alpha, so a stored value whose
                    // high byte is 0 gives a fully transparent color. A null column leaves the
                    // property null, which ComputeFlagText reads as 'no color'.
                    int clr = (int)row["ForeColor"];
                    ForeColor = Color.FromArgb(clr);
                }

                if (!row.IsNull("BackColor"))
                {
                    int clr = (int)row["BackColor"];
                    BackColor = Color.FromArgb(clr);
                }
            }

            /// <summary>
            /// A helper function to compute a string from badge_alflags.flags
            /// </summary>
            /// <param name="inFlags">A list of flags</param>
            /// <returns>a string of flags</returns>
            public static string ComputeFlagText(List<ALFlags> inFlags, ref bool isFlagError)
            {
                // The ref flag is cleared first, so the caller's earlier value never survives. It
                // ends true only if at least one listed flag has IsError.
                isFlagError = false;

                // A null list returns an empty string; an empty list reaches the same result
                // through the count check below.
                if (inFlags == null) return "";

                string result = "";

                if (inFlags != null && inFlags.Count > 0)
                {
                    string sep = "";

                    // Joins the Name of every flag in list order with ', ', without looking at any
                    // set bits. Example: flags A and B give 'A, B', and a single flag gives just
                    // its name.
                    foreach (ALFlags flag in inFlags)
                    {
                        result += sep;
                        result += flag.Name;
                        sep = ", ";
                        if (flag.IsError) isFlagError = true;
                    }
                }

                return result;
            }

            /// <summary>
            /// Works like the overload above, but a flag is included only when the bit at its Index
            /// is set in inSetFlags. Example: flags A (Index 0), B (Index 1) and C (Index 2) with
            /// inSetFlags 5 (binary 101) give 'A, C'. IsError counts only for included flags.
            /// </summary>
            public static string ComputeFlagText(uint inSetFlags, List<ALFlags> inFlags, ref bool isFlagError)
            {
                isFlagError = false;

                if (inFlags == null) return "";

                string result = "";

                if (inFlags != null && inFlags.Count > 0)
                {
                    string sep = "";

                    foreach(ALFlags flag in inFlags)
                    {
                        // 1 << Index is an int shift, and C# uses only the low five bits of the
                        // shift count, so an Index of 32 or more tests the same bit as Index minus
                        // 32.
                        if ((inSetFlags & (1 << flag.Index)) != 0)
                        {
                            result += sep;
                            result += flag.Name;
                            sep = ", ";

                            if (flag.IsError)
                                isFlagError = true;
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Adds a color choice to the flag text. An error flag always replaces colors chosen
            /// earlier, so the last included error flag that has a color wins. A non-error flag
            /// only fills a color that is still empty, and only while no error flag has been seen.
            /// </summary>
            public static string ComputeFlagText(uint inSetFlags, List<ALFlags> inFlags, ref bool isFlagError, ref Color? backColor, ref Color? foreColor)
            {
                // backColor and foreColor are not cleared here. Colors the caller passes in
                // therefore count as already chosen: they block non-error flags, but error flags
                // still replace them.
                isFlagError = false;

                if (inFlags == null) return "";

                string result = "";

                if (inFlags != null && inFlags.Count > 0)
                {
                    string sep = "";

                    foreach(ALFlags flag in inFlags)
                    {
                        if ((inSetFlags & (1 << flag.Index)) != 0)
                        {
                            result += sep;
                            result += flag.Name;
                            sep = ", ";

                            if (flag.IsError)
                            {
                                isFlagError = true;
                                // Only a color the flag actually has replaces the current one; an
                                // error flag without a back color keeps whatever back color was
                                // chosen before it.
                                if (flag.BackColor.HasValue) backColor = flag.BackColor;
                                if (flag.ForeColor.HasValue) foreColor = flag.ForeColor;
                            }
                            else if (!isFlagError)
                            {
                                // Example: included non-error flags X with a blue back color and
                                // then Y with a red one give blue, because Y finds backColor
                                // already filled.
                                if (!backColor.HasValue)
                                {
                                    if (flag.BackColor.HasValue)
                                        backColor = flag.BackColor;
                                }
                                
                                if (!foreColor.HasValue)
                                {
                                    if (flag.ForeColor.HasValue)
                                        foreColor = flag.ForeColor;
                                }
                            }
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// The flag index
            /// </summary>
            public int Index { get; set; }

            /// <summary>
            /// The flag name
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// The flag description
            /// </summary>
            public string Descr { get; set; }

            /// <summary>
            /// A background color associated with the flag
            /// (may be null)
            /// </summary>
            public Color? BackColor { get; set; }

            /// <summary>
            /// A foreground color associated with the flag
            /// (may be null)
            /// </summary>
            public Color? ForeColor { get; set; }

            /// <summary>
            /// A default hide flag
            /// </summary>
            public bool DefHide { get; set; }

            /// <summary>
            /// True if the flag is an error flag
            /// </summary>
            public bool IsError { get; set; }

            /// <summary>
            /// True if the client can view this flag
            /// </summary>
            public bool ClientVisible { get; set; }

            /// <summary>
            /// True if the flag is visible
            /// </summary>
            public bool Visible { get; set; }
		}

        /// <summary>
        /// Get an enumerated string describing badging charge
        /// </summary>
        /// <param name="inType"></param>
        /// <returns></returns>
        public static string Charge(EChargeType inType)
        {
			// eBadge_Min and eTest_Min stand for eBadgeIssue and eTest_Completed, since they share
			// the numbers 100 and 200. Types with no case, namely eBadge_Max, eTest_Max, 212 and
			// 213, return the untranslated 'Unknown'.
			switch (inType)
			{
				case EChargeType.eMisc:
					return CTranslator.TranslateInternal(EChargeType.eMisc, "Miscellaneous", BadgingLocalization.ResourceManager);
				case EChargeType.eBadge_Min:
					return CTranslator.TranslateInternal(EChargeType.eBadge_Min, "Badge Issued", BadgingLocalization.ResourceManager);
				case EChargeType.eBadgeReissue:
					return CTranslator.TranslateInternal(EChargeType.eBadgeReissue, "Badge Re-issued", BadgingLocalization.ResourceManager);
				case EChargeType.eBadgeDenial:
					return CTranslator.TranslateInternal(EChargeType.eBadgeDenial, "Badge Denied", BadgingLocalization.ResourceManager);
				case EChargeType.eBadgeRenewal:
					return CTranslator.TranslateInternal(EChargeType.eBadgeRenewal, "Badge Renewed", BadgingLocalization.ResourceManager);
				case EChargeType.eBadgeSuspension:
					return CTranslator.TranslateInternal(EChargeType.eBadgeSuspension, "Badge Suspended", BadgingLocalization.ResourceManager);
				case EChargeType.eBadgeReactivated:
					return CTranslator.TranslateInternal(EChargeType.eBadgeReactivated, "Badge Reactivated", BadgingLocalization.ResourceManager);
				case EChargeType.eBadgeReprint:
					return CTranslator.TranslateInternal(EChargeType.eBadgeReprint, "Badge Reprinted", BadgingLocalization.ResourceManager);
				case EChargeType.eTest_Min:
					return CTranslator.TranslateInternal(EChargeType.eTest_Min, "Test Completed", BadgingLocalization.ResourceManager);
				case EChargeType.eTest_Cancelled:
					return CTranslator.TranslateInternal(EChargeType.eTest_Cancelled, "Test Cancelled", BadgingLocalization.ResourceManager);
				case EChargeType.eTest_NoShow:
					return CTranslator.TranslateInternal(EChargeType.eTest_NoShow, "No Show", BadgingLocalization.ResourceManager);
				case EChargeType.eTest_NoExam:
					return CTranslator.TranslateInternal(EChargeType.eTest_NoExam, "Questionnaire Only", BadgingLocalization.ResourceManager);
				case EChargeType.eTest_Refused:
					return CTranslator.TranslateInternal(EChargeType.eTest_Refused, "Test Refused", BadgingLocalization.ResourceManager);
				case EChargeType.eTest_SupplementalTest:
					return CTranslator.TranslateInternal(EChargeType.eTest_SupplementalTest, "Supplemental Test", BadgingLocalization.ResourceManager);
				case EChargeType.eTest_NotTested:
					return CTranslator.TranslateInternal(EChargeType.eTest_NotTested, "Not Tested", BadgingLocalization.ResourceManager);
			}

			return "Unknown";
        }

        /// <summary>
        /// Void existing (unbilled) charges for the specified entity
        /// </summary>
        /// <param name="inClientKey">The client to void charges for</param>
        /// <param name="inEmployeeKey">The employee to void charges for (may be null)</param>
        /// <param name="inReference">The reference that identifies the entity type</param>
        /// <param name="inRefOwner">The type of entity</param>
        public static void VoidCharges(ConnMgr inConnMgr, PrimaryKey inClientKey, PrimaryKey inEmployeeKey, PrimaryKey inReference, PrimaryKey.EOwner inRefOwner)
        {
            // Marks as voided every charge row that matches all four of client, employee,
            // reference and owner type. CheckForDupCharge and CreateChargeReport read only rows
            // with Voided false, so voided charges drop out of both.
            string sqlstr = "UPDATE charges SET Voided=@Voided WHERE FK_Clients=@FK_Clients" +
                " AND FK_Employees=@FK_Employees AND Reference=@Reference AND RefOwner=@RefOwner";
            
            NonQuery query = new NonQuery(inConnMgr, sqlstr);

            query.AddInputParameter("@FK_Clients", inClientKey);
            query.AddInputParameter("@FK_Employees", inEmployeeKey);
            query.AddInputParameter("@Reference", inReference);
            // RefOwner is stored as the integer value of PrimaryKey.EOwner, the same form
            // RecordCharge writes, so both statements match the same rows.
            query.AddInputParameter("@RefOwner", (int)inRefOwner);
            query.AddInputParameter("@Voided", true);
            
            query.Exec();
            query.Close();
        }

        /// <summary>
        /// Prepares a charge record for an invoice
        /// </summary>
        /// <param name="inType">The type of the charge</param>
        /// <param name="inEmployeeKey">The employee primary key</param>
        /// <param name="inClientKey">The client primary key</param>
        /// <param name="inPayment">The payment made for the charge (may be null)</param>
        /// <returns>The primary key of the charge</returns>
        internal static PrimaryKey RecordCharge(ConnMgr inConnMgr, EChargeType inType, PrimaryKey inClientKey, PrimaryKey inEmployeeKey,
			PrimaryKey inDivKey,
            PrimaryKey inReference, PrimaryKey.EOwner inRefOwner, string inComments, string inComments2,
            PaymentInfo inPayment, DateTime? inOrderDate = null)
        {
            // The amount stays null whenever nothing below sets it, for example for badge-owned
            // charges or when the fee lookup finds no usable value. That null is written as
            // ChargeAmount and is also the value that duplicate detection compares.
            decimal? chargeAmount = null;

            // A real payment (not a copay) fixes the charge amount to what was paid, and the fee
            // schedule lookup is skipped entirely.
            if (inPayment != null && !inPayment.IsCopay)
            {
                chargeAmount = inPayment.Amount;
            }
            else
            {
                // Without a full payment the fee comes from the polygraph authorization tied to
                // the referenced test series or schedule; badge references and any other owner
                // type leave the amount null.
                switch (inRefOwner)
                {
                    case PrimaryKey.EOwner.eTestSeries:
                    case PrimaryKey.EOwner.ePolygraph:
                        {
                            // Fee_ClientPay is the default column. The charge types below pick
                            // their own fee column, and only types left on the default path may
                            // use the override fee.
                            string colname = "Fee_ClientPay";

                            bool isGeneric = false;

                            switch (inType)
                            {
                                case EChargeType.eTest_NoShow:
                                    colname = "Fee_ClientNoShow";
                                    break;

                                case EChargeType.eTest_Cancelled:
                                    colname = "Fee_ClientCancel";
                                    break;

                                // No exam, not tested and refused all bill the same Fee_NoExam
                                // column.
                                case EChargeType.eTest_NoExam:
                                    colname = "Fee_NoExam";
                                    break;

                                case EChargeType.eTest_NotTested:
                                    colname = "Fee_NoExam";
                                    break;

                                case EChargeType.eTest_Refused:
                                    colname = "Fee_NoExam";
                                    break;

                                // Every other type, including test completed and supplemental
                                // test, is treated as generic: it reads Fee_ClientPay and may be
                                // replaced by Fee_Override.
                                default:
                                    isGeneric = true;
                                    break;
                            }

                            // Get amounts from the schedule so that we account
                            // for any amount overrides
                            string sqlstr = "SELECT SchOptions, Fee_Override, " + colname + ", Fee_LateClientCancel, sch_polygraph.DateTime FROM testseries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index LEFT JOIN sch_polygraph ON testseries.PK_Index=sch_polygraph.FK_TestSeries WHERE " + PrimaryKey.WhereClauseForTable("testseries");

                            // The LEFT JOIN to sch_polygraph yields one row per schedule entry of
                            // the series. With more than one entry the Count == 1 test below fails
                            // and no amount is set; with none, DateTime comes back null.
                            Query tsQuery = new Query(inConnMgr, sqlstr, "testseries");
                            inReference.AddWhereParms(tsQuery);

                            DataTable dt = tsQuery.Run();
                            tsQuery.Close();

                            // The chosen fee column must be non-null even for the override and
                            // late-cancel paths, so a missing regular fee also blocks those.
                            if (dt.Rows.Count == 1 && !dt.Rows[0].IsNull(colname))
                            {
                                DataRow row = dt.Rows[0];
                                // A null SchOptions counts as no options, which leaves the
                                // eOverrideFee bit off.
                                PolyScheduler.EOptions options = (PolyScheduler.EOptions)(row.IsNull("SchOptions") ? 0 : (int)row["SchOptions"]);

                                // The override applies only to generic types, and only when
                                // Fee_Override has a value and the eOverrideFee bit is set in
                                // SchOptions.
                                if (isGeneric && !row.IsNull("Fee_Override") && (options & PolyScheduler.EOptions.eOverrideFee) != 0)
                                {
                                    // Fees are unboxed as float before the conversion to decimal,
                                    // so the fee columns must arrive as single-precision values; a
                                    // double or decimal column throws InvalidCastException.
                                    chargeAmount = (decimal)(float)row["Fee_Override"];
                                }
                                else if (inType == EChargeType.eTest_Cancelled)
                                {
                                    // With no scheduled time, the time is taken as now, which
                                    // makes the gap zero hours and so counts as a late cancel
                                    // whenever a late fee exists.
                                    DateTime time = row.IsNull("DateTime") ? DateTime.Now : (DateTime)row["DateTime"];

                                    if (!row.IsNull("Fee_LateClientCancel"))
                                    {
                                        // The span is the time left until the exam and becomes
                                        // negative once that time has passed. Example: an exam 10
                                        // hours ahead gives 10, under 24, so the late fee applies;
                                        // 30 hours ahead falls through to Fee_ClientCancel.
                                        TimeSpan ts = time.Subtract(DateTime.Now);

                                        if (ts.TotalHours < 24)
                                        {
                                            chargeAmount = (decimal)(float)row["Fee_LateClientCancel"];
                                            // This break leaves the outer switch on the owner
                                            // type, so the regular cancel fee below is not
                                            // assigned over the late fee.
                                            break;
                                        }
                                    }

                                    if (!row.IsNull(colname))
                                        chargeAmount = (decimal)(float)row[colname];
                                }
                                else if (!row.IsNull(colname))
                                {
                                    chargeAmount = (decimal)(float)row[colname];
                                }
                            }
                        }
                        break;

                    // Uses the same fee rules as the test series case, but reads the schedule row
                    // directly, so there is no series-to-schedule join and one row per key is
                    // expected.
                    case PrimaryKey.EOwner.eSchPolygraph:
                        {
                            string colname = "Fee_ClientPay";

                            bool isGeneric = false;

                            switch (inType)
                            {
                                case EChargeType.eTest_NoShow:
                                    colname = "Fee_ClientNoShow";
                                    break;

                                case EChargeType.eTest_Cancelled:
                                    colname = "Fee_ClientCancel";
                                    break;

                                case EChargeType.eTest_NoExam:
                                    colname = "Fee_NoExam";
                                    break;

                                case EChargeType.eTest_NotTested:
                                    colname = "Fee_NoExam";
                                    break;

                                case EChargeType.eTest_Refused:
                                    colname = "Fee_NoExam";
                                    break;

                                default:
                                    isGeneric = true;
                                    break;
                            }

                            // Get amounts from the schedule so that we account
                            // for any amount overrides
                            string sqlstr = "SELECT SchOptions, Fee_Override, " + colname + ", Fee_LateClientCancel, sch_polygraph.DateTime FROM sch_polygraph INNER JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("sch_polygraph");

                            Query schQuery = new Query(inConnMgr, sqlstr, "sch_polygraph");
                            inReference.AddWhereParms(schQuery);

                            DataTable dt = schQuery.Run();
                            schQuery.Close();

                            if (dt.Rows.Count == 1 && !dt.Rows[0].IsNull(colname))
                            {
                                DataRow row = dt.Rows[0];
                                PolyScheduler.EOptions options = (PolyScheduler.EOptions)(row.IsNull("SchOptions") ? 0 : (int)row["SchOptions"]);

                                if (isGeneric && !row.IsNull("Fee_Override") && (options & PolyScheduler.EOptions.eOverrideFee) != 0)
                                {
                                    chargeAmount = (decimal)(float)row["Fee_Override"];
                                }
                                else if (inType == EChargeType.eTest_Cancelled)
                                {
                                    DateTime time = row.IsNull("DateTime") ? DateTime.Now : (DateTime)row["DateTime"];

                                    if (!row.IsNull("Fee_LateClientCancel"))
                                    {
                                        TimeSpan ts = time.Subtract(DateTime.Now);

                                        if (ts.TotalHours < 24)
                                        {
                                            chargeAmount = (decimal)(float)row["Fee_LateClientCancel"];
                                            break;
                                        }
                                    }

                                    if (!row.IsNull(colname))
                                        chargeAmount = (decimal)(float)row[colname];
                                }
                                else if (!row.IsNull(colname))
                                {
                                    chargeAmount = (decimal)(float)row[colname];
                                }
                            }
                        }
                        break;

                    // Badge charges have no fee lookup; their amount stays null unless a full
                    // payment was given.
                    case PrimaryKey.EOwner.eBadge:
                        break;
                }
            }

            // Defaults to today with no time part. This matters because CheckForDupCharge compares
            // OrderDate for exact equality, so a time of day would never match a date-only row.
            DateTime orderDate = inOrderDate.HasValue ? inOrderDate.Value : DateTime.Today;
            // Paid is true only for a real payment; copays are recorded as unpaid.
            bool isPayment = inPayment != null && !inPayment.IsCopay;

            // check for pre-existing identical service charge

            var (checkResult, isUpdate, theKey) = CheckForDupCharge
            (
				inConnMgr,
                inType,
                inClientKey,
                inEmployeeKey,
                inReference,
                inRefOwner,
                inComments,
				ref inComments2,
                orderDate,
                isPayment,
                chargeAmount,
				inDivKey
            );

            // An identical non-voided charge already exists, so its key is returned and nothing is
            // written. The payment is not linked or saved on this path.
            if (checkResult)
            {
                // An identical 'service' charge record was found - don't duplicate
                return theKey;
            }

            // The statement uses the INSERT ... SET form that MySQL accepts, so one column list
            // serves both insert and update; only the update adds a where clause on the existing
            // charge key.
            string sql = (isUpdate ? "UPDATE" : "INSERT");
            sql += " charges SET OrderDate=@OrderDate, ChargeType=@ChargeType, Paid=@Paid, Options=@Options,Comments=@Comments, Comments2=@Comments2, FK_Clients=@FK_Clients, FK_Employees=@FK_Employees,Reference=@Reference, RefOwner=@RefOwner, ChargeAmount=@ChargeAmount, FK_Divisions=@FK_Divisions";

            if (isUpdate)
                sql += " WHERE " + PrimaryKey.WhereClause;

            NonQuery query = new NonQuery(inConnMgr, sql);

            // theKey is the existing charge chosen by CheckForDupCharge; on the insert path it is
            // null.
            if (isUpdate) theKey.AddWhereParms(query);

            query.AddInputParameter("@ChargeType", (int)inType);
            query.AddInputParameter("@FK_Clients", inClientKey);
            query.AddInputParameter("@FK_Employees", inEmployeeKey);
            query.AddInputParameter("@Reference", inReference);
            query.AddInputParameter("@RefOwner", (int)inRefOwner);
            query.AddInputParameter("@Comments", inComments);
            query.AddInputParameter("@Comments2", inComments2);
            query.AddInputParameter("@OrderDate", orderDate);
            query.AddInputParameter("@Paid", isPayment);
            // Options is always written as 0, so updating a reused charge clears flags such as
            // eUnbillable. CheckForDupCharge prepends a note to Comments2 in that case before this
            // write.
            query.AddInputParameter("@Options", 0);
            query.AddInputParameter("@ChargeAmount", chargeAmount);
            query.AddInputParameter("@FK_Divisions", inDivKey);

            // Run receives theKey, and the key it returns is used for the payment link and the
            // invoice notice on both the insert and the update path.
            PrimaryKey theChargeKey = query.Run(theKey);
            query.Close();

            // Any payment, a copay included, is linked to this charge and saved after the charge
            // row exists.
            if (inPayment != null)
            {
                inPayment.ChargeKey = theChargeKey;
                inPayment.Save(inConnMgr, false);
            }

            // Only newly inserted charges notify InvoiceMgr. The call blocks on the returned task
            // with Wait, so RecordCharge does not return until that work has finished.
            if (!isUpdate)
                InvoiceMgr.ChargeCreated(inConnMgr, theChargeKey).Wait();

            return theChargeKey;
        }

		/// <summary>
		/// Returns a tuple (identical, update, key). It is (true, false, existing charge) when a
		/// non-voided charge for the same reference matches date, amount, comments, type, paid flag
		/// and division. It is (false, true, charge) when the last charge found may be overwritten,
		/// and (false, false, null) when a new row must be inserted.
		/// </summary>
		private static (bool, bool, PrimaryKey) CheckForDupCharge(ConnMgr inConnMgr, EChargeType inChargeType, PrimaryKey inClientKey, PrimaryKey inEmployeeKey,
            PrimaryKey inRefKey, PrimaryKey.EOwner inRefOwner, string inComments, ref string inComments2, DateTime inOrderDate, bool inPaid, decimal? inChargeAmount, PrimaryKey inDivKey)
		{
			try
			{
				// Joins invoice items and invoices so each charge row shows whether it is already
				// on an invoice (IIKey) and under which invoice number.
				string sql = "SELECT charges.*, invoice_items.PK_Index AS IIKey, invoices.Number FROM charges LEFT JOIN" +
					" invoice_items ON invoice_items.FK_Charges=charges.PK_Index LEFT JOIN invoices ON invoice_items.FK_Invoices=invoices.PK_Index WHERE" +
					" Voided=@Voided " +
					" AND charges.Reference=@Reference AND charges.RefOwner=@RefOwner";
					
				// A null employee or client key leaves that filter out, widening the search to
				// charges of any employee or client with the same reference.
				if (inEmployeeKey != null)
					sql += " AND charges.FK_Employees=@FK_Employees";

                if (inClientKey != null)
                    sql += " AND charges.FK_Clients=@FK_Clients";

				Query query = new Query(inConnMgr, sql, "charges");
                query.AddInputParameter("@Voided", false);
				query.AddInputParameter("@FK_Clients", inClientKey);
				query.AddInputParameter("@FK_Employees", inEmployeeKey);
				query.AddInputParameter("@Reference", inRefKey);
				query.AddInputParameter("@RefOwner", (int)inRefOwner);

				DataTable dt = query.Run();
				query.Close();

				// No earlier charge exists for this reference, so the caller inserts a new one.
				if (dt.Rows.Count == 0)
					return (false, false, null);

				PrimaryKey theChargeKey = null;
				PrimaryKey theKey = null;
				string Number = null;
				Accounting.Charge.EOptions options = Accounting.Charge.EOptions.eNone;

				// The variables declared before the loop keep the values of the last row examined.
				// The decisions after the loop are therefore based on the last returned row,
				// whatever order the query gave.
				foreach (DataRow row in dt.Rows)
				{
					theChargeKey = new PrimaryKey(row);
					theKey = row.IsNull("IIKey") ? null : new PrimaryKey(row, "IIKey");
					Number = (theKey == null) ? null : (row["Number"] as string);
					options = (Accounting.Charge.EOptions)(int)row["Options"];

					bool result;

					// Every field must match exactly. OrderDate includes its time part, amounts
					// compare as nullable decimals, Comments compare without case, ChargeType is
					// read as a long, and FK_Divisions is compared with the division key's Index.
					result = ((DateTime)row["OrderDate"] == inOrderDate);

					if (result)
					{
						result = ((decimal?)row["ChargeAmount"] == inChargeAmount);
						if (result)
						{
							result = (string.Compare((string)row["Comments"], inComments, true) == 0);
							if (result)
							{
								result = ((int)(long)row["ChargeType"] == (int)inChargeType);
								if (result)
								{
									result = (Query.ExtractBool(row, "Paid", false) == inPaid);
									if (result)
									{
										result = ((long)row["FK_Divisions"] == inDivKey.Index);
										if (result)
										{
											// Returns at the first identical charge; the caller
											// then hands back its key without writing anything.
											return (result, false, theChargeKey);
										}
									}
								}
							}
						}
					}
				}

				// The last charge is already invoiced, so it is left alone. A warning with its
				// invoice number is prepended to Comments2 and a new charge is inserted. Example:
				// invoice 1234 gives '*** Possible Duplicate Charge found on Invoice #1234 ***; '
				// followed by the earlier Comments2 text.
				if (theKey != null)
				{
					inComments2 = "*** Possible Duplicate Charge found on Invoice #" + Number + " ***; " + inComments2;
					return (false, false, null);
				}

				// The last charge is not invoiced and will be updated in place. If it was marked
				// unbillable, a note is prepended, because RecordCharge writes Options back to 0
				// and the flag disappears.
				if (options != 0 && options.HasFlag(Accounting.Charge.EOptions.eUnbillable))
				{
					inComments2 = "*** Unbillable Reset ***; " + inComments2;
				}

				return (false, true, theChargeKey);
			}
			catch (Exception ex)
			{
				// Any failure, such as a column of an unexpected type, is logged and treated as
				// 'no duplicate', so RecordCharge inserts a new charge.
				App.Logger.gLogger.Error(ex, "Failed to detect duplicate charge");
				return (false, false, null);
			}
		}

		/// <summary>
        /// Prepares a charge record for an invoice against a Client entity
        /// </summary>
        /// <param name="inType">The type of the charge</param>
        /// <param name="inClientKey">The client primary key</param>
        /// <param name="inPayment">The payment made for the charge (may be null)</param>
        /// <returns>The primary key of the charge</returns>
        public static PrimaryKey RecordCharge_Client(ConnMgr inConnMgr, EChargeType inType, PrimaryKey inClientKey, PrimaryKey inReference, PrimaryKey.EOwner inRefOwner, string inComments, string inComments2, PaymentInfo inPayment, DateTime? inOrderDate = null)
        {
            // The charge's division is the client's FK_Divisions; a null column gives a null
            // division key, which is passed on to RecordCharge as is.
            PrimaryKey divKey = Query.QuickQuery(inConnMgr, inClientKey, "clients", "FK_Divisions", (PrimaryKey)null);
            return RecordCharge(inConnMgr, inType, inClientKey, null, divKey, inReference, inRefOwner, inComments, inComments2, inPayment, inOrderDate);
        }

        /// <summary>
        /// Prepares a charge record for an invoice against an Employee entity
        /// </summary>
        /// <param name="inType">The type of the charge</param>
        /// <param name="inEmployeeKey">The employee primary key</param>
        /// <param name="inPayment">The payment made for the charge (may be null)</param>
        /// <returns>The primary key of the charge</returns>
        public static PrimaryKey RecordCharge_Employee(ConnMgr inConnMgr, EChargeType inType, PrimaryKey inEmployeeKey, PrimaryKey inReference, PrimaryKey.EOwner inRefOwner, string inComments, string inComments2, PaymentInfo inPayment)
        {
            // Employee charges pass a null client and a null division, and no order date, so
            // RecordCharge uses today.
            return RecordCharge(inConnMgr, inType, null, inEmployeeKey, null, inReference, inRefOwner, inComments, inComments2, inPayment);
        }

        /// <summary>
        /// Prepares a charge record for an invoice for a badge
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inType"></param>
        /// <param name="inBadgeKey"></param>
        /// <param name="inPayment"></param>
        /// <param name="inComments"></param>
        /// <returns></returns>
        public static PrimaryKey RecordCharge_Badge(ConnMgr inConnMgr, EChargeType inType, PrimaryKey inBadgeKey, PaymentInfo inPayment, string inComments)
        {
            {
                // Get the employee and client checked out for sanity
                string sqlstr = "SELECT FK_Clients, FK_AltClient, BadgeNum, FirstName, LastName FROM badges INNER JOIN employees ON badges.FK_Employees=employees.PK_Index WHERE badges." + PrimaryKey.WhereClause;
                // The first query reads the badge's client, optional alternate client and the
                // employee's name; an unknown badge returns null and records nothing.
                Query query = new Query(inConnMgr, sqlstr, "badges");
                inBadgeKey.AddWhereParms(query);

                DataTable dt = query.Run();
                query.Close();

                if (dt.Rows.Count == 0)
                    return null;

                // clientKey is the badge's main client; subKey is the alternate client and is null
                // when FK_AltClient is null.
                PrimaryKey clientKey = new PrimaryKey(dt.Rows[0], "FK_Clients");
                PrimaryKey subKey = dt.Rows[0].IsNull("FK_AltClient") ? null : new PrimaryKey(dt.Rows[0]["FK_AltClient"]);

                string fName = dt.Rows[0]["FirstName"] as string;
                string lName = dt.Rows[0]["LastName"] as string;
                string badgeNum = dt.Rows[0]["BadgeNum"] as string;

                // Comments becomes 'Last, First [Num]', e.g. 'L, F [N1]'. This text goes into
                // charges.Comments, which duplicate detection compares, while the caller's
                // comments go into Comments2.
                string comments = lName + ", " + fName + " [" + badgeNum + "]";

                // Get the type of badge being issued
                sqlstr = "SELECT badgetypes.Descr, badgetypes.PK_Index, testtypes.Name AS TestName FROM badges INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index LEFT JOIN testtypes ON badgetypes.FK_TestTypes=testtypes.PK_Index WHERE badges.PK_Index=@PK_Index";

                // The second query reads the badge type, whose key the billing rule below needs.
                query = new Query(inConnMgr, sqlstr, "badges");
                query.AddInputParameter("@PK_Index", inBadgeKey);
                
                dt = query.Run();
                query.Close();

                string descr = ((dt.Rows.Count != 0) && !dt.Rows[0].IsNull("Descr")) ? dt.Rows[0]["Descr"] as string : null;
                string testType = ((dt.Rows.Count != 0) && !dt.Rows[0].IsNull("TestName")) ? dt.Rows[0]["TestName"] as string : null;

                // if we have a different 'bil to' client, check if we should override the charge destination
                bool subBillable = false;

                // Only a badge with an alternate client can be billed elsewhere: the main client's
                // authorization for this badge type decides through its BillToSub column. No
                // authorization row leaves subBillable false.
                if (subKey != null)
                {
                    // The badge type key is read from the PK_Index column of the type query's
                    // first row.
                    PrimaryKey badgeTypeKey = new PrimaryKey(dt.Rows[0]);

                    sqlstr = "SELECT BillToSub FROM badge_clientauth WHERE FK_Clients=@FK_Clients AND FK_BadgeTypes=@FK_BadgeTypes";
                    query = new Query(inConnMgr, sqlstr, "badge_clientauth");
                    query.AddInputParameter("@FK_Clients", clientKey);
                    query.AddInputParameter("@FK_BadgeTypes", badgeTypeKey);

                    dt = query.Run();
                    query.Close();

                    if (dt.Rows.Count > 0)
                    {
                        subBillable = Query.ExtractBool(dt.Rows[0], "BillToSub", false);
                    }
                }

                string theComments = inComments;

                    if (subBillable)
                    {
                        // With BillToSub set, the alternate client is charged, with the badge as
                        // reference, so RecordCharge_Client takes that client's division.
                        return RecordCharge_Client(inConnMgr, inType, subKey, inBadgeKey, PrimaryKey.EOwner.eBadge, comments, theComments, inPayment);
                    }

                    // Otherwise the badge's main client is charged, with the same comments and
                    // payment.
                    return RecordCharge_Client(inConnMgr, inType, clientKey, inBadgeKey, PrimaryKey.EOwner.eBadge, comments, theComments, inPayment);
                }
        }

        /// <summary>
        /// Touch the item's activety (update the modified time stamp to now)
        /// </summary>
        /// <param name="inConnMgr">A connection manager for database access</param>
        /// <param name="inALKey">And active list item or null for none</param>
        public static void TouchActiveItem(ConnMgr inConnMgr, PrimaryKey inALKey)
        {
            // A null key is a no-op, so callers can pass an optional active-list item.
            if (inALKey == null) return;

            // PrimaryKey.SetMod supplies the SET part of the statement; the key's where clause
            // limits it to one active-list row.
            string sqlstr = "UPDATE badge_activelist SET " + PrimaryKey.SetMod + " WHERE " + PrimaryKey.WhereClause;
            NonQuery query = new NonQuery(inConnMgr, sqlstr);
            inALKey.AddWhereParms(query);
            query.Run();
            query.Close();
        }

        /// <summary>
        /// Touch the badge activety (update the modified time stamp to now)
        /// </summary>
        /// <param name="inConnMgr">A connection manager for database access</param>
        /// <param name="inBadgeKey">And badge or null for none</param>
        public static void TouchActiveItemByBadge(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            if (inBadgeKey == null) return;

            // Touches every active-list row that refers to the badge, which may be several rows if
            // the badge appears in more than one entry.
            string sqlstr = "UPDATE badge_activelist SET " + PrimaryKey.SetMod + " WHERE FK_Badges=@FK_Badges";
            NonQuery query = new NonQuery(inConnMgr, sqlstr);
            query.AddInputParameter("@FK_Badges", inBadgeKey);
            query.Run();
            query.Close();
        }

        /// <summary>
        /// Adds an employee and/or badge to the active list of the current division
        /// </summary>
        /// <param name="inConnMgr">A connection manager for database access</param>
        /// <param name="inEmployeeKey">The employee (may be null if a badge is given)</param>
        /// <param name="inBadgeKey">The badge (may be null if an employee is given)</param>
        public static void AddToActiveList(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inBadgeKey)
        {
            // The division comes from the connection manager's current division.
            AddToActiveList(inConnMgr, inEmployeeKey, inBadgeKey, inConnMgr.GetDivision());
        }

        /// <summary>
        /// Adds an employee and/or badge to the active list
        /// </summary>
        /// <param name="inConnMgr">A connection manager for database access</param>
        /// <param name="inEmployeeKey">The employee (may be null if a badge is given)</param>
        /// <param name="inBadgeKey">The badge (may be null if an employee is given)</param>
        /// <param name="inDivision">The division of the active list entry</param>
        public static void AddToActiveList(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inBadgeKey, PrimaryKey inDivision)
        {
            // At least one key is required; with only a badge key, the employee is looked up from
            // the badge through GetEmployee.
            if (inEmployeeKey == null && inBadgeKey == null)
                throw new Exception("AddToActiveList - inEmployeeKey and inBadgeKey cannot be null");

            if (inEmployeeKey == null)
                inEmployeeKey = GetEmployee(inConnMgr, inBadgeKey);

            NonQuery nonQuery = null;

            // Loads every active-list row of the employee, across all divisions, to decide between
            // touching an existing row, reusing an empty row and inserting a new one.
            string sqlstr = "SELECT * FROM badge_activelist WHERE FK_Employees=@FK_Employees";
            Query query = new Query(inConnMgr, sqlstr, "employees");
            inEmployeeKey.AddWhereParms(query, "@FK_Employees");

            DataTable dt = query.Run();
            query.Close();

            if (dt.Rows.Count > 0)
            {
                // There already exists badges on this employee's AL.

                // If inBadgeKey is null (an AL item with no badge), skip it;  AL items with no badges
                // are created when a client exits a test without a badge being generated; this happens
                // when the client accesses the badge activelist page and then navigates elsewhere.

                if (inBadgeKey == null)
                    return;

                // The first row with no badge, if any, is kept so it can receive the badge instead
                // of adding a second row for the employee.
                DataRow rowToReUse = null;

                // check if this employee+badge is already on the AL
                foreach (DataRow row in dt.Rows)
                {
                    if (row.IsNull("FK_Badges"))
                    {
                        if (rowToReUse == null)
                            rowToReUse = row;
                    }
                    else
                    {
                        PrimaryKey badgeKey = new PrimaryKey(row, "FK_Badges");

                        // Uses PrimaryKey's == comparison. A match means the badge is already
                        // listed, so only the modified stamp of that row changes and its division
                        // stays as it was.
                        if (badgeKey == inBadgeKey)
                        {
                            // The badge is already on the AL - touch its activety
                            TouchActiveItem(inConnMgr, new PrimaryKey(row));

                            // we are done
                            return;
                        }
                    }
                }

                // Reached only when the badge was not found in any row: the empty row takes the
                // badge and the requested division.
                if (rowToReUse != null)
                {
                    // Instead of creating a new AL record, change this record
                    // since $employee already has an AL record with no badge


                    sqlstr = "UPDATE badge_activelist SET FK_Badges=@FK_Badges,FK_Divisions=@FK_Divisions WHERE PK_Index=@PK_Index";
                    nonQuery = new NonQuery(inConnMgr, sqlstr);

                    nonQuery.AddInputParameter("@PK_Index", rowToReUse["PK_Index"]);
                    // AddWhereParms with a parameter name binds the badge key as @FK_Badges, here
                    // used in the SET part rather than a where clause.
                    inBadgeKey.AddWhereParms(nonQuery, "@FK_Badges");

                    nonQuery.AddInputParameter("@FK_Divisions", inDivision);

                    nonQuery.Run();
                    nonQuery.Close();

                    return;
                }
            }

            // Reached when the employee has no rows yet, or has rows none of which is empty or
            // holds this badge. With no rows and no badge, this inserts an employee entry whose
            // badge is null.
            sqlstr = "INSERT INTO badge_activelist SET FK_Employees=@FK_Employees, FK_Badges=@FK_Badges, FK_Divisions=@FK_Divisions";
            nonQuery = new NonQuery(inConnMgr, sqlstr);

            nonQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
            nonQuery.AddInputParameter("@FK_Badges", inBadgeKey);
            nonQuery.AddInputParameter("@FK_Divisions", inDivision);

            nonQuery.Run();
            nonQuery.Close();
        }

        /// <summary>
        /// Clear active list
        /// </summary>
        /// <param name="inConnMgr">the ConnMgr for db access</param>
        /// <param name="inDivision">A division or null</param>
        static public void ClearActiveList(ConnMgr inConnMgr, PrimaryKey inDivision)
        {
            // Button2 (No) is the default button, so pressing Enter cancels the clear.
            DialogResult result = MessageBox.Show(null, BadgingLocalization.s_ClearALConf, BadgingLocalization.s_ClearALTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.No)
                return;       // canceled

            // Issued statuses
            string sqlstr = "SELECT badge_activelist.PK_Index FROM badge_activelist INNER JOIN badges ON badge_activelist.FK_Badges=badges.PK_Index WHERE badges.Status>=@Status";
			// Only entries whose badge status is at least eIssued (10) are removed: issued,
			// override, printed, post testing, exam override, suspended, expired, tested, test
			// error, denied, cancelled, destroyed, MIA and voided. Open, renew, requested,
			// provisional, pre-issued and issuing entries stay, as do rows with no badge, which
			// the inner join leaves out.
			if (inDivision != null)
			{
				// With a division given, only that division's entries are cleared; rows whose
				// division is null are left.
				sqlstr += " AND badge_activelist.FK_Divisions=@FK_Divisions";
            }
            
            Query query = new Query(inConnMgr, sqlstr, "badge_activelist");
            query.AddInputParameter("@Status", (int)EStatus.eIssued);
            if (inDivision != null)
            {
                query.AddInputParameter("@FK_Divisions", inDivision);
            }
            DataTable dt = query.Run();
            query.Close();

            // remove the found entries
            sqlstr = "DELETE FROM badge_activelist WHERE " + PrimaryKey.WhereClause;

            NonQuery nonQuery = new NonQuery(inConnMgr, sqlstr);

            // Deletes one row per statement, reusing one NonQuery and resetting its text and
            // parameters before each row.
            foreach (DataRow row in dt.Rows)
            {
                nonQuery.Reset(sqlstr);
                nonQuery.AddInputParameter("@PK_Index", row["PK_Index"]);
                nonQuery.Exec();
            }

            nonQuery.Close();
        }

        /// <summary>
        /// Appends a condition, joining with ' AND ' after the first one. Example: starting from ''
        /// and adding 'A' gives ' A', then adding 'B' gives ' A AND B'; the leading space is
        /// harmless after ' WHERE '.
        /// </summary>
        private static void AddWhereClause(ref string inWhere, string inClause)
        {
            inWhere = $"{inWhere}{(inWhere.Length > 0 ? " AND " : " ")}{inClause}";
        }

        /// <summary>
        /// Lets the user choose status, selection and flag filters in a checklist dialog, builds a
        /// single query from those choices, then shows the active-list report on screen or sends it
        /// to the active-list printer.
        /// </summary>
        static public void PrintActiveList(ConnMgr inConnMgr, PrimaryKey inDivision, List<PrimaryKey> inALItems, List<ALFlags> inFlags)
        {
            PKListDialog plDlg = new PKListDialog(BadgingLocalization.s_SelALForPrintTitle, BadgingLocalization.s_SelALForPrint, false);
            plDlg.Checkboxes = true;
            plDlg.AddColumn(BadgingLocalization.s_Option);

            PKListItem item_selected = null;
            PKListItem item_flagged = null;
            PKListItem item_notflagged = null;

            // Option rows are created from text only, while the flag rows added further down carry
            // a flag key; the selection loop uses that key to tell the two kinds apart.
            PKListItem item_epToScreen = new PKListItem(BadgingLocalization.s_PrintToScreen); 
            item_epToScreen.Checked = false; 
            plDlg.AddRow(item_epToScreen);

            PKListItem item_epIssued = new PKListItem(BadgingLocalization.s_PrintIssuedItems); 
            item_epIssued.Checked = false; 
            plDlg.AddRow(item_epIssued);

            PKListItem item_epDenied = new PKListItem(BadgingLocalization.s_PrintDeniedItems); 
            item_epDenied.Checked = false; 
            plDlg.AddRow(item_epDenied);

            PKListItem item_epOpen = new PKListItem(BadgingLocalization.s_PrintOpenItems); 
            item_epOpen.Checked = true; 
            plDlg.AddRow(item_epOpen);

            PKListItem item_epClosed = new PKListItem(BadgingLocalization.s_PrintClosedItems); 
            item_epClosed.Checked = false; 
            plDlg.AddRow(item_epClosed);

            PKListItem item_epOrderByBadgeNum = new PKListItem(BadgingLocalization.s_PrintOrderByBadgeNum); 
            item_epOrderByBadgeNum.Checked = true; 
            plDlg.AddRow(item_epOrderByBadgeNum);

            // The 'selected items' row appears, already checked, only when the caller passed
            // active-list keys.
            if (inALItems != null && inALItems.Count > 0)
            {
                item_selected = new PKListItem(BadgingLocalization.s_PrintSelItems);
                item_selected.Checked = true;
                plDlg.AddRow(item_selected);
            }

            // Flag rows appear only when flags were passed: two mode rows ('all flags' and 'none
            // of the flags') followed by one row per flag.
            if (inFlags != null && inFlags.Count > 0)
            {
                item_flagged = new PKListItem(BadgingLocalization.s_PrintAllFlags);
                plDlg.AddRow(item_flagged);

                item_notflagged = new PKListItem(BadgingLocalization.s_PrintSomeFlags);
                plDlg.AddRow(item_notflagged);

                foreach (ALFlags flags in inFlags)
                {
                    PKListItem item = new PKListItem(flags.Key, BadgingLocalization.s_FlaggedAs + " " + flags.Name);
                    plDlg.AddRow(item);
                }
            }

            if (plDlg.ShowDialog() == DialogResult.Cancel)
                return;

            // At least one status box must be checked; otherwise a message is shown and nothing is
            // queried or printed.
            if (item_epIssued.Checked == false && item_epDenied.Checked == false && item_epOpen.Checked == false && item_epClosed.Checked == false)
            {
                MessageBox.Show(BadgingLocalization.s_SelOneStatus, BadgingLocalization.s_PrintALErr);
                return;
            }

            string sqlstr = "SELECT employees.FirstName,employees.LastName,badges.BadgeNum,clients.Name as Client FROM badge_activelist INNER JOIN badges ON badge_activelist.FK_Badges=badges.PK_Index INNER JOIN clients ON badges.FK_Clients=clients.PK_Index INNER JOIN employees ON badge_activelist.FK_Employees=employees.PK_Index";

            string whereClause = "";

            // Open and Closed both checked means no status filter. Closed without Open keeps any
            // status except open. Otherwise the list comes from the Issued, Denied and Open boxes;
            // e.g. Issued and Open checked give 'badges.Status IN (10,0)'.
            if (item_epClosed.Checked == false || item_epOpen.Checked == false)
            {
                if (item_epClosed.Checked)
                {
                    AddWhereClause(ref whereClause, string.Format("badges.Status <> {0}", (int)EStatus.eOpen));
                }
                else 
                {
                    // Issued adds only eIssued (10), not the override or other issued-like
                    // statuses. This branch always has Closed unchecked, so the earlier check
                    // guarantees at least one of Issued, Denied or Open is checked and the list is
                    // never empty.
                    System.Text.StringBuilder clause = new System.Text.StringBuilder("badges.Status IN (");
                    bool first = true;
                    if (item_epIssued.Checked)
                    {
                        clause.AppendFormat("{0}{1}", first ? "" : ",", (int)EStatus.eIssued);
                        first = false;
                    }
                    if (item_epDenied.Checked)
                    {
                        clause.AppendFormat("{0}{1}", first ? "" : ",", (int)EStatus.eDenied);
                        first = false;
                    }
                    if (item_epOpen.Checked)
                    {
                        clause.AppendFormat("{0}{1}", first ? "" : ",", (int)EStatus.eOpen);
                        first = false;
                    }
                    clause.Append(")");

                    AddWhereClause(ref whereClause, clause.ToString());
                }
            }

            // The division filter also keeps entries that have no division.
            if (inDivision != null)
            {
                AddWhereClause(ref whereClause, "(badge_activelist.FK_Divisions IS NULL OR badge_activelist.FK_Divisions=@FK_Divisions)");
            }

            bool filteredByFlag = false;
            // withall and withnone stay false when no flags were offered, since their rows then do
            // not exist.
            bool withall = item_flagged != null && item_flagged.Checked;
            bool withnone = item_notflagged != null && item_notflagged.Checked;

            uint filter = 0;

            // Limits the report to the caller's selected entries by embedding their keys in the
            // SQL text through PrimaryKey.BuildList.
            if (item_selected?.Checked == true)
            {
                AddWhereClause(ref whereClause, "badge_activelist.PK_Index IN " + PrimaryKey.BuildList(inALItems));
            }

            // Build flag list
            foreach (PKListItem chk in plDlg.GetSelection())
            {
                // Rows without a key are the option rows; only keyed rows can stand for flags.
                if (chk.Key == null) continue;

                ALFlags flagModel = null;

                // Finds the flag whose key equals the checked row's key; a keyed row that matches
                // no flag is ignored.
                foreach (ALFlags i in inFlags)
                {
                    if (i.Key == chk.Key)
                    {
                        flagModel = i;
                        break;
                    }
                }

                if (flagModel != null)
                {
                    filteredByFlag = true;
                    // Sets the flag's bit in the filter mask. Example: flags with Index 1 and 3
                    // checked give 2 | 8 = 10.
                    filter |= (uint)(1 << flagModel.Index);
                }
            }

            // Both mode rows checked keeps entries whose flags differ from the mask in any bit.
            // With mask 10, Flags 10 is excluded while Flags 2 or 14 is kept.
            if (withall && withnone)
            {
                AddWhereClause(ref whereClause, "((badge_activelist.Flags ^ " + filter.ToString() + ") <> " + 0.ToString() + ")");
            }
            else if (withall)
            {
                // 'All flags' requires every bit of the mask to be set: with mask 10, Flags 14
                // passes and Flags 2 does not. An empty mask matches every entry.
                AddWhereClause(ref whereClause, "((badge_activelist.Flags & " + filter.ToString() + ") = " + filter.ToString() + ")");
            }
            else if (withnone)
            {
                // 'None of the flags' requires that no bit of the mask be set: with mask 10, Flags
                // 5 passes and Flags 2 does not.
                AddWhereClause(ref whereClause, "((badge_activelist.Flags & " + filter.ToString() + ") = 0)");
            }
            else if (filteredByFlag)
            {
                // With only flag rows checked, an entry passes when any chosen bit is set; with
                // mask 10, Flags 2 passes and Flags 5 does not.
                AddWhereClause(ref whereClause, "((badge_activelist.Flags & " + filter.ToString() + ") <> 0)");
            }

            if (whereClause.Length > 0)
            {
                sqlstr += " WHERE " + whereClause;
            }

            // The sort order follows the order-by-badge-number row, which is checked by default;
            // unchecked, rows sort by employee name.
            if (item_epOrderByBadgeNum.Checked)
            {
                sqlstr += " ORDER BY BadgeNum";
            }
            else
            {
                sqlstr += " ORDER BY LastName, FirstName, MiddleName";
            }
            
            Query query = new Query(inConnMgr, sqlstr, "badge_activelist");

            if (inDivision != null)
                query.AddInputParameter("@FK_Divisions", inDivision);

            DataTable dt = query.Run();
            query.Close();

            
            ReportProxy proxy = new ReportProxy("HQ.Badging.ActiveList", dt, inConnMgr, true);

            // Screen output needs no printer. Otherwise a configured 'BadgeActiveList' printer is
            // required, and PrepareToPrint may still return null, which stops without printing.
            if (item_epToScreen.Checked)
            {
                proxy.DisplayReport(BadgingLocalization.s_RptBadgeAL);
            }
            else
            {
                Printer printer = Printer.GetPrinter("BadgeActiveList", BadgingLocalization.s_NoPrinterAL);
                if (printer == null)
                    return;     // don't have a selected printer

                printer = printer.PrepareToPrint("BadgeActiveList", BadgingLocalization.s_BadgeAL, BadgingLocalization.s_BadgeAL);
                if (printer == null)
                    return;     // setting printer failed

                printer.SetupReport(proxy);
                proxy.PrintToPrinter(1, true, 1, 100);
            }

            proxy.Close();
            proxy.Dispose();
        }

        /// <summary>
        /// Prepares a report for printing
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <returns></returns>
        static public void PrintActiveList(ConnMgr inConnMgr, PrimaryKey inDivision)
        {
            // Prints without any dialog; the printer is checked first, so nothing is queried when
            // none is configured.
            Printer printer = Printer.GetPrinter("BadgeActiveList", BadgingLocalization.s_NoPrinterAL);
            if (printer == null)
                return;     // don't have a selected printer

            // Lists only entries whose badge is open, sorted by badge number; the division filter
            // also keeps entries with no division.
            string sqlstr = "SELECT employees.FirstName,employees.LastName,badges.BadgeNum,clients.Name as Client FROM badge_activelist INNER JOIN badges ON badge_activelist.FK_Badges=badges.PK_Index INNER JOIN clients ON badges.FK_Clients=clients.PK_Index INNER JOIN employees ON badge_activelist.FK_Employees=employees.PK_Index WHERE badges.Status=@Status";
            if (inDivision != null)
            {
                sqlstr += " AND (badge_activelist.FK_Divisions IS NULL OR badge_activelist.FK_Divisions=@FK_Divisions)";
            }
            sqlstr += " ORDER BY BadgeNum";

            Query query = new Query(inConnMgr, sqlstr, "badge_activelist");
            query.AddInputParameter("@Status", (int)EStatus.eOpen);
            if (inDivision != null)
            {
                query.AddInputParameter("@FK_Divisions", inDivision);
            }

            DataTable dt = query.Run();
            query.Close();


            ReportProxy proxy = new ReportProxy("HQ.Badging.ActiveList", dt, inConnMgr, true);

            printer = printer.PrepareToPrint("BadgeActiveList", BadgingLocalization.s_BadgeAL, BadgingLocalization.s_BadgeAL);
            if (printer == null)
                return;     // setting printer failed

            printer.SetupReport(proxy);

            proxy.PrintToPrinter(1, true, 1, 100);

            proxy.Close();
            proxy.Dispose();
        }

        /// <summary>
        /// Prepares a report for printing a list of badge lables
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <returns></returns>
        static public void PrintActiveListLabels(ConnMgr inConnMgr, PrimaryKey inDivision)
        {
            // Asks first how many labels on the sheet to skip; cancelling ends before a printer is
            // chosen.
            LabelSkipCount skipDlg = new LabelSkipCount(false);

            if (skipDlg.ShowDialog() == DialogResult.Cancel)
                return;

            Printer printer = Printer.GetPrinter("BadgeLabels", BadgingLocalization.s_NoPrinterLabels);
            if (printer == null)
                return;     // don't have a selected printer

            // Joins employees through the badge's employee, whereas the list reports join through
            // the active-list entry's employee.
            string sqlstr =
                "SELECT employees.FirstName,employees.LastName,badges.BadgeNum,clients.Name as Client " +
                "FROM badge_activelist INNER JOIN badges ON badge_activelist.FK_Badges=badges.PK_Index " +
                "INNER JOIN clients ON badges.FK_Clients=clients.PK_Index INNER JOIN employees ON badges.FK_Employees=employees.PK_Index";

            if (inDivision != null)
            {
                // The condition has no parentheses, but it is the only WHERE term, so it keeps
                // entries with no division or with the given division.
                sqlstr += " WHERE badge_activelist.FK_Divisions IS NULL OR badge_activelist.FK_Divisions=@FK_Divisions";
            }

            sqlstr += " ORDER BY BadgeNum";

            Query query = new Query(inConnMgr, sqlstr, "badge_activelist");

            if (inDivision != null)
                query.AddInputParameter("@FK_Divisions", inDivision);

            DataTable dt = query.Run();
            query.Close();

            // Inserts the chosen number of empty rows at the front so printing starts on a later
            // label; a count of 3 leaves the first three labels blank.
            for (int i = 0; i < skipDlg.Count; ++i)
            {
                DataRow row = dt.NewRow();
                dt.Rows.InsertAt(row, 0);
            }

            ReportProxy proxy;

            proxy = new ReportProxy("HQ.Badging.ActiveListLabels", dt, inConnMgr, true);

            printer = printer.PrepareToPrint("BadgeLabels", BadgingLocalization.s_BadgeLabels, BadgingLocalization.s_BadgeLabels);
            if (printer == null)
                return;     // setting printer failed

            printer.SetupReport(proxy);

            proxy.PrintToPrinter(1, true, 1, 100);

            proxy.Close();
            proxy.Dispose();
        }

        /// <summary>
        /// Remove the specified badge from the active list
        /// </summary>
        /// <param name="inConnMgr">the ConnMgr for db access</param>
        /// <param name="inBadgeKey">A badge key in <see cref="badge_activelist"/></param>
        /// <param name="inSilent"><see langword="true"/> if confirmation should be skipped</param>
        static public void RemoveBadgeFromActiveList(ConnMgr inConnMgr, PrimaryKey inBadgeKey, bool inSilent)
        {
            // Silent mode skips the Yes/No prompt, as Renew does when it swaps the old badge for
            // the new one.
            if (!inSilent)
            {
                DialogResult result = MessageBox.Show(null, BadgingLocalization.s_ALRemOneBadge, BadgingLocalization.s_ALRemTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No)
                    return;       // canceled
            }

            // Removes every active-list row holding the badge, not only one.
            string sqlstr = "DELETE FROM badge_activelist WHERE FK_Badges=@FK_Badges";
            NonQuery query = new NonQuery(inConnMgr, sqlstr);

            inBadgeKey.AddWhereParms(query, "@FK_Badges");

            query.Exec();
            query.Close();
        }

        /// <summary>
        /// Remove a list of badges from the active list
        /// </summary>
        /// <param name="inConnMgr">the ConnMgr for db access</param>
        /// <param name="inBadgeKeys">Badge key in <see cref="badge_activelist"/></param>
        static public void RemoveBadgeFromActiveList(ConnMgr inConnMgr, List<PrimaryKey> inBadgeKeys)
        {
            // Always asks first. BuildList embeds the keys directly in the statement, so no
            // parameters are added.
            DialogResult result = MessageBox.Show(null, BadgingLocalization.s_ALRemSelBadges, BadgingLocalization.s_ALRemTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.No)
                return;       // canceled

            string sqlstr = "DELETE FROM badge_activelist WHERE FK_Badges IN " + PrimaryKey.BuildList(inBadgeKeys);
            NonQuery query = new NonQuery(inConnMgr, sqlstr);

            query.Exec();
            query.Close();
        }

        /// <summary>
        /// Remove the specified active list entry
        /// </summary>
        /// <param name="inConnMgr">the ConnMgr for db access</param>
        /// <param name="inBadgeListKey">The badge_activelist entry to remove</param>
        /// <param name="inSilent"><see langword="true"/> if confirmation should be skipped</param>
        static public void RemoveFromActiveList(ConnMgr inConnMgr, PrimaryKey inBadgeListKey, bool inSilent)
        {
            if (!inSilent)
            {
                DialogResult result = MessageBox.Show(null, BadgingLocalization.s_ALRemOneEntry, BadgingLocalization.s_ALRemTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No)
                    return;       // canceled
            }

            string sqlstr = "DELETE FROM badge_activelist WHERE " + PrimaryKey.WhereClause;
            NonQuery query = new NonQuery(inConnMgr, sqlstr);

            inBadgeListKey.AddWhereParms(query);

            query.Exec();
            query.Close();
        }

        /// <summary>
        /// Remove the specified list of active list entries
        /// </summary>
        /// <param name="inConnMgr">the ConnMgr for db access</param>
        /// <param name="inBadgeListKeys">The badge_activelist entries to remove</param>
        /// <param name="inSilent"><see langword="true"/> if confirmation should be skipped</param>
        static public void RemoveFromActiveList(ConnMgr inConnMgr, List<PrimaryKey> inBadgeListKeys, bool inSilent)
        {
            // An empty or null list returns before any prompt.
            if (inBadgeListKeys == null || inBadgeListKeys.Count == 0)
                return;

            if (!inSilent)
            {
                DialogResult result = MessageBox.Show(null, BadgingLocalization.s_ALRemSelItems, BadgingLocalization.s_ALRemTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No)
                    return;       // canceled
            }

            string sqlstr = "DELETE FROM badge_activelist WHERE PK_Index IN " + PrimaryKey.BuildList(inBadgeListKeys, false);
            NonQuery query = new NonQuery(inConnMgr, sqlstr);

            query.Exec();
            query.Close();
        }

        /// <summary>
        /// Check that a document with the specified name exists be ensuring it is
        /// also in the specified directory. If it is not - copy or update the file 
        /// using the version from the database.
        /// </summary>
        /// <param name="inConnMgr">the connection manager</param>
        /// <param name="basedir">the directory</param>
        /// <param name="template">the document name with no extension</param>
        /// <returns></returns>
        static private bool VerifyBadgeTemplate(ConnMgr inConnMgr, string basedir, string template)
        {
            // A null template name counts as failure, which stops PrintBadge.
            if (template == null)
                return false;

            // Templates are cached as '<name>.rpt' in basedir. An existing file is used as is,
            // with no comparison against the database copy's date.
            System.IO.FileInfo fi = new System.IO.FileInfo(System.IO.Path.Combine(basedir, template + ".rpt"));

            if (fi.Exists)
                return true;

            // The lookup expects exactly one document with the fixed document type and this file
            // name; zero or several rows show an error and fail.
            string sql = "SELECT FileDate, FileData FROM documents WHERE FK_DocTypes=@FK_DocTypes AND FileName=@FileName";

            Query query = new Query(inConnMgr, sql, "documents");
            query.AddInputParameter("@FK_DocTypes", 38);
            query.AddInputParameter("@FileName", template + ".rpt");

            DataTable dt = query.Run();
            query.Close();

            if (dt.Rows.Count != 1)
            {
                MessageBox.Show(BadgingLocalization.s_PrintNoTemplate, BadgingLocalization.s_Error);
                return false;
            }

            // create a new file                        
            System.IO.FileStream fs = fi.Open(System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);

            // FileMode.Create replaces any earlier file; the bytes are written in one call, then
            // the file's write time is set to the stored FileDate.
            byte[] file_data = (byte[])dt.Rows[0]["FileData"];
            fs.Write(file_data, 0, file_data.Length);

            fs.Close();

            fi.LastWriteTime = (DateTime)dt.Rows[0]["FileDate"];

            return true;
        }

        /// <summary>
        /// Print the specified badge
        /// </summary>
        /// <param name="inConnMgr">the ConnMgr for db access</param>
        /// <param name="inBadgeKey">The badge to print</param>
        /// <param name="inReportAllErrors"><see langword="true"/> if all errors should be reported - 
        /// else the routine will terminate as soon as an error is found. In the later
        /// case, no error will be reported at all.</param>
        /// <param name="isReprint"><see langword="true"/> if a reprint reason should be asked for</param>
        /// <param name="inSilent"><see langword="true"/> to not consult the user</param>
        /// <returns><see langword="true"/> if the badge is printed.</returns>
        static public bool PrintBadge(ConnMgr inConnMgr, PrimaryKey inBadgeKey, bool inReportAllErrors, bool isReprint, bool inSilent = false)
        {
            // Get the badge template
            string sqlstr = "SELECT badgetypes.* FROM badgetypes INNER JOIN badges ON badges.FK_BadgeTypes=badgetypes.PK_Index WHERE badges.PK_Index=@PK_Index";

            // Reads the badge type's template settings. No row, or a missing template for a side
            // the type says it has, stops with a message unless silent.
            Query query = new Query(inConnMgr, sqlstr, "badge_clientauth");
            inBadgeKey.AddWhereParms(query);

            DataTable dt = query.Run();
            query.Close();

            if (dt.Rows.Count == 0 || ((int)dt.Rows[0]["Sides"] > 0 && dt.Rows[0].IsNull("Template1")) || ((int)dt.Rows[0]["Sides"] > 1 && dt.Rows[0].IsNull("Template2")))
            {
                // The templates are not set
                if (!inSilent) MessageBox.Show(BadgingLocalization.s_PrintBadTemplate, BadgingLocalization.s_Error);
                return false;
            }

            int sides = (int)dt.Rows[0]["Sides"];

            // Zero or negative sides stops; the message shows only when inReportAllErrors is set
            // and the call is not silent.
            if (sides < 1)
            {
                if (inReportAllErrors && !inSilent) MessageBox.Show(BadgingLocalization.s_PrintZeroSides, BadgingLocalization.s_Error);
                return false; // no sides to print
            }

            // Get directory to use as templates basedir

            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(System.IO.Path.Combine(Application.UserAppDataPath, "Templates"));
            // Templates live in a 'Templates' folder under the user's application data path,
            // created on first use.
            if (!dir.Exists) dir.Create();

            string basedir = dir.FullName;

            string t1 = dt.Rows[0]["Template1"] as string;
            string t2 = dt.Rows[0]["Template2"] as string;
            // An empty second template name counts as none, which switches to single-template
            // printing below.
            if (t2 != null && t2.Length == 0) t2 = null;

            bool orient_1 = Query.ExtractBool(dt.Rows[0], "Orient_1", false);
            bool orient_2 = Query.ExtractBool(dt.Rows[0], "Orient_2", false);

            // Both templates must be present locally or fetched from the database before any
            // printing starts.
            if (!VerifyBadgeTemplate(inConnMgr, basedir, t1) || (t2 != null && !VerifyBadgeTemplate(inConnMgr, basedir, t2)))
                return false;

            // Checks for a configured badge printer before the employee and photo lookups.
            Printer printer = Printer.GetPrinter("Badge", BadgingLocalization.s_NoPrinterBadge);
            if (printer == null)
                return false;     // don't have a selected printer
                                  // Get the employee and check for a picture
            sqlstr = "SELECT FK_Employees FROM badges WHERE " + PrimaryKey.WhereClause;
            Query empQuery = new Query(inConnMgr, sqlstr, "badges");
            inBadgeKey.AddWhereParms(empQuery);

            DataTable empTab = empQuery.Run();
            // empQuery stays open until it is reused for the badge query below, so each early
            // return closes it first.
            if (empTab.Rows.Count == 0)
            {
                empQuery.Close();
                if (inReportAllErrors && !inSilent)
                    MessageBox.Show(BadgingLocalization.s_PrintNoEmp, BadgingLocalization.s_Error);
                return false;
            }

            PrimaryKey employeeKey = new PrimaryKey(empTab.Rows[0], "FK_Employees");
            // The employee's latest photo is used; no photo stops printing with a message unless
            // silent.
            PrimaryKey empPhotoKey = Employee.GetLastPictureKey(inConnMgr, employeeKey);

            if (empPhotoKey == null)
            {
                empQuery.Close();
                if (!inSilent)
                    MessageBox.Show(BadgingLocalization.s_PrintNoPhoto, BadgingLocalization.s_Error);
                return false;
            }

            // obtain the client authorization

            sqlstr =
                "SELECT badge_clientauth.PK_Index, badge_clientauth.Suspended, badge_clientauth.UseExplanation, " +
                "badge_clientauth.IncludeSub, badge_clientauth.Color,badge_clientauth.AltText, badge_clientauth.AllowAltTextOverride " +
                "FROM badge_clientauth INNER JOIN badges ON (badges.FK_ClientAuth=badge_clientauth.PK_Index || " +
                "(badges.FK_ClientAuth IS NULL AND badges.FK_Clients=badge_clientauth.FK_Clients))" +
                "    AND badges.FK_BadgeTypes=badge_clientauth.FK_BadgeTypes WHERE badges.PK_Index=@PK_Index";

            // The authorization is the badge's own FK_ClientAuth row or, when that is null, the
            // row for the badge's client; in both cases the badge type must match.
            query = new Query(inConnMgr, sqlstr, "badge_clientauth");
            inBadgeKey.AddWhereParms(query);

            DataTable authTab = query.Run();
            query.Close();

            // A missing or suspended authorization stops printing.
            if (authTab.Rows.Count == 0 || Query.ExtractBool(authTab.Rows[0], "Suspended", false))
            {
                empQuery.Close();

                if (!inSilent) MessageBox.Show(BadgingLocalization.s_PrintClientNotAuth, BadgingLocalization.s_Error);
                return false;
            }

            // UseExplanation can come from the authorization or, further down, from the badge
            // type; either one turns on the explanation text.
            bool use_expl = Query.ExtractBool(authTab.Rows[0], "UseExplanation", false);
            bool includeSubClient = Query.ExtractBool(authTab.Rows[0], "IncludeSub", false);
            string altText = authTab.Rows[0]["AltText"] as string;
            bool allowAltTextOverride = Query.ExtractBool(authTab.Rows[0], "AllowAltTextOverride", false);

            PrimaryKey clientAuthKey = new PrimaryKey(authTab.Rows[0]);

            // Convert from RGB to BGR
            int clr = 0xffffff;
            // With no stored color the report gets white (0xffffff) and UseColor false.
            bool useColor = false;

            if (!authTab.Rows[0].IsNull("Color"))
            {
                // it's in "RGB" - convert to "BGR"
                int badgeClr = (int)authTab.Rows[0]["Color"];
                // Keeps the low 24 bits, then swaps the red and blue bytes. Example: stored
                // 0x112233 becomes 0x332211.
                badgeClr &= 16777215;
                badgeClr = (((badgeClr & 0xff0000) >> 16) | (badgeClr & 0x00ff00) | ((badgeClr & 0x0000ff) << 16));
                clr = badgeClr; // override default color
                useColor = true;
            }

            // Build the badge query from the data collected
            sqlstr =
                "SELECT employees.FirstName,employees.LastName,empphotos.Photo,badges.Expiration,badges.IssueDate,badges.BadgeNum," +
                "clients.Name as Client,badgetypes.UseExplanation,testtypes.Explanation,badges.AltTextBadge, badges.Status, " +
                "badgetypes.IncludeSub, AltClient.Name AS SubName " +
                "FROM badges INNER JOIN clients ON badges.FK_Clients=clients.PK_Index INNER JOIN employees ON badges.FK_Employees=employees.PK_Index INNER JOIN empphotos ON empphotos.FK_Employees=employees.PK_Index " +
                "INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index INNER JOIN testtypes ON badgetypes.FK_TestTypes=testtypes.PK_Index LEFT JOIN clients AS AltClient ON badges.FK_AltClient=AltClient.PK_Index WHERE empphotos.PK_Index=@EmpPhoto AND badges.PK_Index=@PK_Index";

            // Reuses the open empQuery with new text. The inner joins require the chosen photo,
            // badge type, test type and client, so a broken link returns no row.
            empQuery.Reset(sqlstr);
            inBadgeKey.AddWhereParms(empQuery);
            empPhotoKey.AddWhereParms(empQuery, "@EmpPhoto");

            DataTable tab = empQuery.Run();
            empQuery.Close();

            // check if we should warn the user that the badge is expired
            // or some other non-standard status that may be unexpected
            var myStatus = (EStatus)(long)tab.Rows[0]["Status"];
            string errMsg = null;
            bool confirmPrintAnyway = false;

            // Rows[0] is read without a count check, and Status is unboxed as a 64-bit value
            // before the cast. Statuses with no case, issued among them, print without any
            // message.
            switch (myStatus)
            {
                case EStatus.eUnknown:
                    errMsg = CTranslator.TranslateInternal("EStatus.eUnknown_err", "Unknown badge status.", BadgingLocalization.ResourceManager);
                    break;

                case EStatus.eOpen:
                    errMsg = CTranslator.TranslateInternal("EStatus.eOpen_err", "Badge is currently open.", BadgingLocalization.ResourceManager);
                    break;

                // Renew prints without a message, like every status with no case.
                case EStatus.eRenew:
                    break;

                // Expired is the only status the user may override by confirming; every other
                // listed status stops printing.
                case EStatus.eExpired:
                    errMsg = CTranslator.TranslateInternal("EStatus.eExpired_err", "Badge is expired and must be renewed before it can be printed.", BadgingLocalization.ResourceManager);
                    confirmPrintAnyway = true;
                    break;
                case EStatus.eCancelled:
                    errMsg = CTranslator.TranslateInternal("EStatus.eCancelled_err", "Badge has been cancelled.", BadgingLocalization.ResourceManager);
                    break;

                case EStatus.eVoided:
                    errMsg = CTranslator.TranslateInternal("EStatus.eVoided_err", "Badge has been voided.", BadgingLocalization.ResourceManager);
                    break;

                case EStatus.eDenied:
                    errMsg = CTranslator.TranslateInternal("EStatus.eDenied_err", "Badge has been denied.", BadgingLocalization.ResourceManager);
                    break;

                case EStatus.eSuspended:
                    errMsg = CTranslator.TranslateInternal("EStatus.eSuspended_err", "Badge has been suspended", BadgingLocalization.ResourceManager);
                    break;

                case EStatus.eDestroyed:
                    errMsg = CTranslator.TranslateInternal("EStatus.eDestroyed_err", "Badge has been destroyed and must be reactivated before it can be printed.", BadgingLocalization.ResourceManager);
                    break;
            }

            // Silent mode never prints a badge whose status produced a message, expired ones
            // included.
            if (errMsg != null)
            {
                if (inSilent)
                    return false;

                if (confirmPrintAnyway)
                {
                    if (MessageBox.Show(BadgingLocalization.s_PrintBadgeConf + " " + errMsg, BadgingLocalization.s_PrintBadgeTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                        return false;
                }
                else
                {
                    MessageBox.Show(BadgingLocalization.s_PrintBadgeErr + " " + errMsg, BadgingLocalization.s_Error);
                    return false;
                }
            }

            // Adds Color and UseColor columns to the single row so the template can tint the
            // badge.
            tab.Columns.Add("Color", typeof(int));
            tab.Columns.Add("UseColor", typeof(bool));

            tab.Rows[0]["Color"] = clr;
            tab.Rows[0]["UseColor"] = useColor;

            // ensure that we should substitute the explanation
            // text with the client name. The client can be a second
            // client or the main client
            if (!use_expl)
                use_expl = Query.ExtractBool(tab.Rows[0], "UseExplanation", false);

            // Alternate text applies only when no explanation is requested. Only the badge's
            // AltTextBadge: it is used. Only the authorization's AltText: it is used. Both: the
            // authorization text, or, when override is allowed, the badge text as a format string
            // with the authorization text as {0}; 'Dept {0}' and 'Sales' give 'Dept Sales'.
            if (!use_expl && (altText != null || !tab.Rows[0].IsNull("AltTextBadge")))
            {
                var row = tab.Rows[0];
                string alt = null;

                if (altText == null)
                    alt = row["AltTextBadge"] as string;
                else if (row.IsNull("AltTextBadge"))
                    alt = altText;
                else
                {
                    if (!allowAltTextOverride)
                        alt = altText;
                    else
                        alt = string.Format(row["AltTextBadge"] as string, altText);
                }

                // An empty result leaves the explanation off.
                if (alt != null && alt.Length > 0)
                {
                    use_expl = true;
                    row["Explanation"] = alt;
                }
            }

            // is the client authorization set to include a sub-client
            // name on the badge? The client can be a second
            // client or the main client
            if (!use_expl && !includeSubClient && Query.ExtractBool(tab.Rows[0], "IncludeSub", false))
            {
                // Used only when no explanation is set, the authorization does not include the
                // sub-client and the badge type does. The alternate client's name then becomes the
                // explanation; an empty name leaves it off.
                string subName = tab.Rows[0]["SubName"] as string;

                includeSubClient = !string.IsNullOrEmpty(subName);
                use_expl = includeSubClient;
                tab.Rows[0]["Explanation"] = subName;
            }

            // The template reads UseExplanation as 1 or 0.
            tab.Rows[0]["UseExplanation"] = (use_expl ? 1 : 0);

            string comments = null;
            bool recordCharge = false;
            PaymentInfo pi = null;

            // For reprints the user picks a reason first; cancelling there stops before anything
            // prints.
            if (isReprint && !GetReprintReason(inConnMgr, employeeKey, ref comments, ref pi, ref recordCharge))
                return false;

            // In silent mode PrepareToPrint is skipped and the printer from GetPrinter is used as
            // is.
            if (!inSilent)
            {
                // Two-template badges announce side 1 first.
                if (sides > 1 && t2 != null)
                {
                    printer = printer.PrepareToPrint("Badge", BadgingLocalization.s_BadgeSide1, BadgingLocalization.s_BadgeSide1);
                }
                else
                {
                    printer = printer.PrepareToPrint("Badge", BadgingLocalization.s_Badge, BadgingLocalization.s_Badge);
                }
            }

            if (printer == null)
                return false;     // don't have a selected printer, or setting the printer failed

            ReportProxy proxy = new ReportProxy(System.IO.Path.Combine(basedir, t1 + ".rpt"), tab, inConnMgr, false);
            printer.SetupReport(proxy);

            // With a single template the report is set to duplex and the last PrintToPrinter
            // argument is the side count; with two templates each pass passes 1.
            if (orient_1) proxy.LandScape = true;
            if (t2 == null) proxy.Duplex = true;

            try
            {
                proxy.PrintToPrinter(1, true, 1, t2 == null ? sides : 1);
            }
            catch (Exception ex)
            {
                if (!inSilent)
                    MessageBox.Show(BadgingLocalization.s_PrintBadgeFailMsg + "\n\n" +
                        ex.Message, BadgingLocalization.s_PrintBadgeFailTitle);

                proxy.Close();
                proxy.Dispose();
                return false;
            }

            proxy.Close();
            proxy.Dispose();

            // History and an event are written only after side 1 printed; the reprint reason, if
            // any, becomes the history comment.
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgePrinted, BadgingLocalization.s_BadgePrinted, comments);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgePrinted, tab.Rows[0]["BadgeNum"] as string);

            // A reprint charge is recorded only when the chosen reason needs prepayment or
            // billing; pi carries the payment when prepaid.
            if (recordCharge)
            {
                RecordCharge_Badge(inConnMgr, EChargeType.eBadgeReprint, inBadgeKey, pi, comments);
            }

            // Single-sided badges, and those with one template, are done here.
            if (sides < 2 || t2 == null)
                return true;

            // prompt the user to insert the card for the second side

            if (MessageBox.Show(BadgingLocalization.s_PrintPrepSide2, BadgingLocalization.s_BadgeSide2, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                return false;

            // Side 2 prints only after the user confirms the card is ready; a cancel there returns
            // false with side 1, its history and any charge already written.
            proxy = new ReportProxy(System.IO.Path.Combine(basedir, t2 + ".rpt"), tab, inConnMgr, false);
            printer.SetupReport(proxy);

            if (orient_2) proxy.LandScape = true;

            try
            {
                proxy.PrintToPrinter(1, true, 1, 1);
            }
            catch (Exception ex)
            {
                if (!inSilent)
                    MessageBox.Show(BadgingLocalization.s_PrintBadgeFailMsg + "\n\n" +
                        ex.Message, BadgingLocalization.s_PrintBadgeFailTitle2);

                proxy.Close();
                proxy.Dispose();
                return false;
            }

            proxy.Close();
            proxy.Dispose();
            return true;
        }

        /// <summary>
        /// Lets the user pick a reprint reason from badge_reprintopts and decides whether a charge
        /// is recorded and a payment taken; false means the user cancelled.
        /// </summary>
        static bool GetReprintReason(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, ref string reason, ref PaymentInfo pi, ref bool recordCharge)
        {
            string sqlstr = "SELECT * FROM badge_reprintopts ORDER BY Reason";
            Query query = new Query(inConnMgr, sqlstr, "badge_reprintopts");

            DataTable dt = query.Run();
            query.Close();

            // With no reasons configured, the reprint goes ahead with no reason and no charge.
            if (dt.Rows.Count == 0)
                return true;

            PKListDialog dlg = new PKListDialog(BadgingLocalization.s_BadgeReprintTitle, BadgingLocalization.s_BadgeReprintMsg, false);
            dlg.AddColumn(BadgingLocalization.s_Reason, 300);
            dlg.AddColumn(BadgingLocalization.s_Notes, 200);

            foreach (DataRow row in dt.Rows)
            {
                string notes = BadgingLocalization.s_NoPayReq;

                // Each row's note shows its payment rule: prepay or bill, prepay only, bill only,
                // or no payment.
                if (Query.ExtractBool(row, "Prepay", false) && Query.ExtractBool(row, "BillClient", false))
                {
                    notes = BadgingLocalization.s_PrePayOrBill;
                }
                else if (Query.ExtractBool(row, "Prepay", false))
                {
                    notes = BadgingLocalization.s_PrePayReq;
                }
                else if (Query.ExtractBool(row, "BillClient", false))
                {
                    notes = BadgingLocalization.s_Bill;
                }

                string[] columns = new string[] { row["Reason"] as string, notes };
                PKListItem<DataRow> lvi = new PKListItem<DataRow>(row, columns);

                lvi.Data = row;

                dlg.AddRow(lvi);
            }

            if (dlg.ShowDialog() == DialogResult.Cancel)
                return false;

            // The chosen row's DataRow is read back from the item's Data; reason is the item text,
            // the Reason column.
            var lvi2 = (PKListItem<DataRow>)dlg.LVI;
            reason = lvi2.Text;
            bool prepay = Query.ExtractBool(lvi2.Data, "Prepay", false);
            bool bill = Query.ExtractBool(lvi2.Data, "BillClient", false);

            pi = null;
            recordCharge = false;

            // A reason with neither flag needs no charge.
            if (!prepay && !bill) return true;

            // When both are allowed, the user chooses: Yes keeps prepay only, No keeps billing
            // only, Cancel aborts the reprint.
            if (prepay && bill)
            {
                DialogResult result = MessageBox.Show(BadgingLocalization.s_AskPrePay, BadgingLocalization.s_AskPrePayTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (result == DialogResult.Cancel)
                    return false;

                if (result == DialogResult.Yes)
                {
                    bill = false;
                }
                else if (result == DialogResult.No)
                {
                    prepay = false;
                }
            }

            if (prepay)
            {
                // Prepay takes a payment for the employee; cancelling the payment dialog aborts
                // the reprint.
                PaymentDetails paymentDlg = new PaymentDetails(inConnMgr, (PrimaryKey.EOwner.eEmployee, inEmployeeKey),
                    BadgingLocalization.s_PrePayReason, null, null, false);
                if (paymentDlg.ShowDialog() == DialogResult.Cancel)
                    return false;

                pi = paymentDlg.Payment;
                recordCharge = true;
            }

            // Billing records a charge with no payment attached; for a badge reference
            // RecordCharge then leaves its amount null.
            if (bill)
            {
                recordCharge = true;
            }

            return true;
        }
        /// <summary>
        /// Returns the next badge number based on the client string
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inClientKey"></param>
        /// <returns>A string representing the next badge number or null if the client prefix isn't set</returns>
        static public string GetNextBadgeNum(ConnMgr inConnMgr, PrimaryKey inClientKey)
        {
            // Get the prefix string
            string sqlstr = "SELECT Prefix FROM clients WHERE " + PrimaryKey.WhereClause;

            // Numbers take the form prefix + two-digit year + four-digit sequence; a client with
            // no row or no prefix gets null.
            Query query = new Query(inConnMgr, sqlstr, "clients");
            inClientKey.AddWhereParms(query);

            DataTable tab = query.Run();
            query.Close();

            if (tab.Rows.Count == 0)
                return null;

            if (tab.Rows[0].IsNull("Prefix"))
            {
                // no prefix has been assigned
                return null;
            }

            string prefix = tab.Rows[0]["Prefix"] as string;

            // ge the current year as a string
            string year = DateTime.Today.Year.ToString().Substring(2, 2);

            // get the current highest badge number
            sqlstr = "SELECT BadgeNum FROM badges WHERE BadgeNum LIKE @BadgeNum ORDER BY BadgeNum DESC LIMIT 1";

            // Finds the highest existing number for this prefix and year by text order, which
            // matches numeric order because the sequence is always zero-padded to four digits.
            query = new Query(inConnMgr, sqlstr, "badges");
            query.AddInputParameter("@BadgeNum", prefix + year + "%");

            tab = query.Run();
            query.Close();

            int next = 1;

            if (tab.Rows.Count != 0)
            {
                // Takes the four digits after prefix and year. Example: prefix 'AB', year digits
                // 'YY' and highest 'ABYY0042' give '0042', so next is 43 and the result is
                // 'ABYY0043'.
                string numStr = (tab.Rows[0]["BadgeNum"] as string).Substring(prefix.Length + year.Length, 4);

                next = int.Parse(numStr);
                ++next;
            }

            // Past 9999 the sequence for the year is used up and null is returned.
            if (next > 9999)
                return null;

            return string.Format("{0}{1}{2:D4}", prefix, year, next);
        }

        /// <summary>
        /// Returns the badge number of the badge
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <returns>the badge number string or null</returns>
        static public string GetBadgeNum(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            // Returns null when the badge does not exist.
            string sqlstr = "SELECT BadgeNum FROM badges WHERE " + PrimaryKey.WhereClause;
            Query query = new Query(inConnMgr, sqlstr, "badges");
            inBadgeKey.AddWhereParms(query);

            DataTable tab = query.Run();
            query.Close();

            return tab.Rows.Count == 0 ? null : tab.Rows[0]["BadgeNum"] as string;
        }

        /// <summary>
        /// Returns the primary key of the employee associated with the badge
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <returns>the employee PrimaryKey or null</returns>
        static public PrimaryKey GetEmployee(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            // Returns null for an unknown badge or a badge whose FK_Employees is null.
            string sqlstr = "SELECT FK_Employees FROM badges WHERE " + PrimaryKey.WhereClause;
            Query query = new Query(inConnMgr, sqlstr, "badges");
            inBadgeKey.AddWhereParms(query);

            DataTable tab = query.Run();
            query.Close();

            if (tab.Rows.Count == 0)
                return null;

			DataRow row = tab.Rows[0];
			return row.IsNull("FK_Employees") ? null : new PrimaryKey(row, "FK_Employees");
        }

        /// <summary>
        /// Show an error message and cancel issuing the badge
        /// </summary>
        /// <param name="inMessage">The message to show</param>
        /// <param name="inError">the error</param>
        /// <param name="inSilent">if user cannot be consulted</param>
        /// <returns>always <see langword="false"/></returns>
        internal static bool ShowErrorMessage(string inMessage, string inError, bool inSilent)
        {
            // Shows the operation and the reason on separate lines unless silent; the constant
            // false lets callers write 'return ShowErrorMessage(...)'.
            if (!inSilent)
                MessageBox.Show(inMessage + "\n\n\t" + inError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Returns true if the badge has the specified change applied to it
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <param name="inNewStatus">The status to change to</param>
        /// <param name="inFailureMessage">The operation that is failing</param>
        /// <param name="outCurStatus">out - the current statys</param>
        /// <param name="outPrepayRequired">out - true if user must confirm that the client has prepaid</param>
        /// <param name="outNotes">out - notes from the </param>
        /// <param name="inSilent"><see langword="true"/> to not consult the user (will be <see langword="true"/> on errors)</param>
        /// <returns><see langword="true"/> if the badge has the change succesfully applied to it</returns>
        static public bool VerifyBadgeChangeEligibility
        (
            ConnMgr inConnMgr,
            PrimaryKey inBadgeKey,
            EStatus inNewStatus,
            string inFailureMessage,
            out EStatus outCurStatus,
            out bool outPrepayRequired,
            out string outNotes,
            out PrimaryKey outClientAuth,
            bool inSilent = false
        )
        {
            // Outputs are set first so every early return leaves defined values: unknown status,
            // no prepay, empty notes and no authorization key.
            outPrepayRequired = false;          // initialize output values
            outCurStatus = EStatus.eUnknown;
            outNotes = "";
            outClientAuth = null;

            bool eligible = false;
            string reason = null;

            // Reads the badge's status, clients, type, employee and comments; the comments become
            // the notes shown in confirmation dialogs.
            string sqlstr = "SELECT Status,FK_Clients,FK_AltClient,FK_BadgeTypes,FK_Employees,Comments FROM badges WHERE " + PrimaryKey.WhereClause;
            Query query = new Query(inConnMgr, sqlstr, "badges");

            inBadgeKey.AddWhereParms(query);

            DataTable tab = query.Run();
            query.Close();

            if (tab.Rows.Count == 0)
                return ShowErrorMessage(inFailureMessage, "Badge not found", inSilent);

            DataRow row = tab.Rows[0];
            // Status is unboxed as a 64-bit value and cast to EStatus.
            var curStatus = (EStatus)(long)tab.Rows[0]["Status"];
            outCurStatus = curStatus;
            PrimaryKey employeeKey = new PrimaryKey(row, "FK_Employees");
            PrimaryKey clientKey = new PrimaryKey(row, "FK_Clients");
            PrimaryKey altclientKey = row.IsNull("FK_AltClient") ? null : new PrimaryKey(row, "FK_AltClient");
            PrimaryKey badgeTypeKey = new PrimaryKey(row, "FK_BadgeTypes");
            outNotes = row["Comments"] as string;

            // verify that an employee photo exists
            sqlstr = "SELECT PK_Index FROM empphotos WHERE Photo IS NOT NULL AND FK_Employees=@FK_Employees";
            // Any stored photo counts; one is required for every change except cancel and void.
            query = new Query(inConnMgr, sqlstr, "empphotos");
            employeeKey.AddWhereParms(query, "@FK_Employees");

            tab = query.Run();
            query.Close();

            if (tab.Rows.Count == 0 && inNewStatus != EStatus.eCancelled && inNewStatus != EStatus.eVoided)
            {
                // Denial without a photo goes on only after the user answers Yes to a prompt; any
                // other change without a photo fails.
                if (inNewStatus == EStatus.eDenied)
                {
                    // if badge is denied without photo, this is automatic reissue flow, so prompt staff                     
                    if (MessageBox.Show(BadgingLocalization.s_DenyWOPhoto, "Error", MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                        return false;
                }
                else
                {
                    return ShowErrorMessage(inFailureMessage, BadgingLocalization.s_NoPhoto, inSilent);
                }
            }

            // This switch is the transition table: eligible is set only for allowed moves from the
            // current status, and every other move fills reason with its message.
            switch (curStatus)
            {
                // From open: issue or pre-issue (with or without override), expire, deny, cancel
                // or void.
                case EStatus.eOpen:
                    switch (inNewStatus)
                    {
                        case EStatus.eIssued:
                        case EStatus.eIssuedWithOverride:
                        case EStatus.ePreIssued:
                        case EStatus.ePreIssuedWithOverride:
                        case EStatus.eExpired:
                        case EStatus.eDenied:
                        case EStatus.eCancelled:
                        case EStatus.eVoided:
                            eligible = true;
                            break;

                        default:
                            reason = $"{BadgingLocalization.s_ChangeTo} {Badges.Status(inNewStatus)} {BadgingLocalization.s_IsNotPermitted}.";
                            break;
                    }
                    break;

                // From renew: the same moves as from open except expire.
                case EStatus.eRenew:
                    switch (inNewStatus)
                    {
                        case EStatus.eIssued:
                        case EStatus.eIssuedWithOverride:
                        case EStatus.ePreIssued:
                        case EStatus.ePreIssuedWithOverride:
                        case EStatus.eDenied:
                        case EStatus.eCancelled:
                        case EStatus.eVoided:
                            eligible = true;
                            break;

                        default:
                            reason = $"{BadgingLocalization.s_ChangeTo} {Badges.Status(inNewStatus)} {BadgingLocalization.s_IsNotPermitted}.";
                            break;
                    }
                    break;

                // From issued or issued with override: suspend, post testing, renew, reopen,
                // cancel, destroy or void; asking for the same status gives the 'already issued'
                // message.
                case EStatus.eIssued:
                case EStatus.eIssuedWithOverride:
                    switch (inNewStatus)
                    {
                        case EStatus.eSuspended:
                        case EStatus.ePostTesting:
                        case EStatus.eRenew:
                        case EStatus.eOpen:
                        case EStatus.eCancelled:
                        case EStatus.eDestroyed:
                        case EStatus.eVoided:
                            eligible = true;
                            break;

                        default:
                            if (inNewStatus == curStatus)
                                reason = BadgingLocalization.s_BadgeAlreadyIssued;
                            else
                                reason = $"{BadgingLocalization.s_ChangeTo} {Badges.Status(inNewStatus)} {BadgingLocalization.s_IsNotPermitted}.";
                            break;
                    }
                    break;

                // From post testing: only issue (with or without override) or deny; asking for
                // post testing again has its own message.
                case EStatus.ePostTesting:
                    switch (inNewStatus)
                    {
                        case EStatus.eIssued:
                        case EStatus.eIssuedWithOverride:
                        case EStatus.eDenied:
                            eligible = true;
                            break;

                        case EStatus.ePostTesting:
                            reason = BadgingLocalization.s_BadgeAlreadyInPT;
                            break;

                        default:
                            reason = $"{BadgingLocalization.s_ChangeTo} {Badges.Status(inNewStatus)} {BadgingLocalization.s_IsNotPermitted}.";
                            break;
                    }
                    break;

                // From pre-issued: suspend, plain issue, reopen, deny, cancel, destroy or void;
                // renew is refused with its own message.
                case EStatus.ePreIssued:
                case EStatus.ePreIssuedWithOverride:
                    switch (inNewStatus)
                    {
                        case EStatus.eSuspended:
                        case EStatus.eIssued:
                        case EStatus.eOpen:
                        case EStatus.eDenied:
                        case EStatus.eCancelled:
                        case EStatus.eDestroyed:
                        case EStatus.eVoided:
                            eligible = true;
                            break;

                        case EStatus.eRenew:
                            reason = BadgingLocalization.s_BadgeHasBeenPI;
                            break;

                        default:
                            if (inNewStatus == curStatus)
                                reason = BadgingLocalization.s_BadgeAlreadyPI;
                            else
                                reason = $"{BadgingLocalization.s_ChangeTo} {Badges.Status(inNewStatus)} {BadgingLocalization.s_IsNotPermitted}.";
                            break;
                    }
                    break;

                // From denied: only reopen or void.
                case EStatus.eDenied:
                    switch (inNewStatus)
                    {
                        case EStatus.eOpen:
                        case EStatus.eVoided:
                            eligible = true;
                            break;

                        case EStatus.eDenied:
                            reason = BadgingLocalization.s_BadgeAlreadyDenied;
                            break;

                        default:
                            reason = BadgingLocalization.s_ErrPrevDenied;
                            break;
                    }
                    break;

                // From suspended: issue or pre-issue with or without override, reopen, void or
                // destroy.
                case EStatus.eSuspended:
                    switch (inNewStatus)
                    {
                        case EStatus.eIssued:
                        case EStatus.eIssuedWithOverride:
                        case EStatus.ePreIssued:
                        case EStatus.ePreIssuedWithOverride:
                        case EStatus.eOpen:
                        case EStatus.eVoided:
                        case EStatus.eDestroyed:
                            eligible = true;
                            break;

                        case EStatus.eSuspended:
                            reason = BadgingLocalization.s_BadgeAlreadySusp;
                            break;

                        default:
                            reason = $"{BadgingLocalization.s_ChangeTo} {Badges.Status(inNewStatus)} {BadgingLocalization.s_IsNotPermitted}.";
                            break;
                    }
                    break;

                // From expired: only renew or reopen.
                case EStatus.eExpired:
                    switch (inNewStatus)
                    {
                        case EStatus.eRenew:
                        case EStatus.eOpen:
                            eligible = true;
                            break;

                        case EStatus.eExpired:
                            reason = BadgingLocalization.s_BadgeAlreadyExp;
                            break;

                        default:
                            reason = $"{BadgingLocalization.s_ChangeTo} {Badges.Status(inNewStatus)} {BadgingLocalization.s_IsNotPermitted}.";
                            break;
                    }
                    break;

                // From cancelled: only reopen or void.
                case EStatus.eCancelled:
                    if (inNewStatus == curStatus)
                    {
                        reason = BadgingLocalization.s_BadgeAlreadyCanc;
                    }
                    else if (inNewStatus == EStatus.eOpen)
                    {
                        eligible = true;
                    }
                    else if (inNewStatus == EStatus.eVoided)
                    {
                        eligible = true;
                    }
                    else
                    {
                        reason = BadgingLocalization.s_ErrPrevCanc;
                    }
                    break;

                // From voided: only reopen.
                case EStatus.eVoided:

                    if (inNewStatus == curStatus)
                    {
                        reason = BadgingLocalization.s_BadgeAlreadyVoided;
                    }
                    else if (inNewStatus == EStatus.eOpen)
                    {
                        eligible = true;
                    }
                    else
                    {
                        reason = BadgingLocalization.s_ErrPrevVoid;
                    }
                    break;

                // From destroyed: reopen, issue with or without override, renew or deny.
                case EStatus.eDestroyed:
                    switch (inNewStatus)
                    {
                        case EStatus.eOpen:
                        case EStatus.eIssued:
                        case EStatus.eIssuedWithOverride:
                        case EStatus.eRenew:
                        case EStatus.eDenied:
                            eligible = true;
                            break;

                        case EStatus.eDestroyed:
                            reason = BadgingLocalization.s_BadgeAlreadyDestroyed;
                            break;

                        default:
                            reason = $"{BadgingLocalization.s_ChangeTo} {Badges.Status(inNewStatus)} {BadgingLocalization.s_IsNotPermitted}.";
                            break;
                    }

                    break;

                // Every other status, such as printed or tested, and unknown, refuses all moves.
                case EStatus.eUnknown:
                default:
                    reason = "Current status is unknown.";
                    break;
            }

            // A refused move shows its reason unless silent and returns false.
            if (!eligible)
                return ShowErrorMessage(inFailureMessage, reason, inSilent);

            // verify the the client is authorized
            sqlstr = "SELECT badge_clientauth.PK_Index, Suspended, Prepay, BillToSub, CanPreIssue " +
                "FROM badge_clientauth INNER JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index " +
                "WHERE badge_clientauth.FK_Clients=@FK_Clients AND badge_clientauth.FK_BadgeTypes=@FK_BadgeTypes";
            // The authorization is the client's row for the badge type; the badge's own
            // FK_ClientAuth is not used here.
            query = new Query(inConnMgr, sqlstr, "badge_clientauth");
            query.AddInputParameter("@FK_Clients", clientKey);
            query.AddInputParameter("@FK_BadgeTypes", badgeTypeKey);

            tab = query.Run();
            query.Close();

            // Without an authorization, destroy, void and suspend are still allowed and return
            // true with outClientAuth left null.
            if (tab.Rows.Count == 0)
            {
                // there is no authorization

                // we can destroy, void or suspend an unauthorized badge
                if (inNewStatus == EStatus.eDestroyed || inNewStatus == EStatus.eVoided || inNewStatus == EStatus.eSuspended)
                    return true;

                return ShowErrorMessage(inFailureMessage, BadgingLocalization.s_ClientNotAuth, inSilent);
            }

            // need the primary key for the badges client auth record
            outClientAuth = new PrimaryKey(tab.Rows[0]);

            bool suspended = Query.ExtractBool(tab.Rows[0], "Suspended", false);

            // A suspended authorization blocks every change except destroy, void and suspend.
            if (suspended && inNewStatus != EStatus.eDestroyed && inNewStatus != EStatus.eVoided && inNewStatus != EStatus.eSuspended)
            {
                return ShowErrorMessage(inFailureMessage, BadgingLocalization.s_ClientSusp, inSilent);
            }

            // Pre-issuing also requires CanPreIssue on the authorization.
            if (inNewStatus == EStatus.ePreIssued || inNewStatus == EStatus.ePreIssuedWithOverride)
            {
                if (!Query.ExtractBool(tab.Rows[0], "CanPreIssue", false))
                {
                    return ShowErrorMessage(inFailureMessage, BadgingLocalization.s_ErrPreIssue, inSilent);
                }
            }

            // if the client has the billtosub, get prepay from the parent authorization
            bool billParent = Query.ExtractBool(tab.Rows[0], "BillToSub", false);

            // With BillToSub set, the prepay rule comes from the alternate client's authorization
            // for the same type, reusing the same statement; without exactly one such row prepay
            // stays false. Otherwise it comes from this authorization.
            if (!billParent)
            {
                // get the prepay flag from the client authorization
                outPrepayRequired = Query.ExtractBool(tab.Rows[0], "Prepay", false);
            }
            else
            {
                // get the prepay flag from the parent client's authorization
                query = new Query(inConnMgr, sqlstr, "badge_clientauth");
                query.AddInputParameter("@FK_Clients", altclientKey);
                query.AddInputParameter("@FK_BadgeTypes", badgeTypeKey);

                tab = query.Run();
                query.Close();

                if (tab.Rows.Count == 1)
                {
                    outPrepayRequired = Query.ExtractBool(tab.Rows[0], "Prepay", false);
                }
            }

            return true;
        }

        /// <summary>
        /// Records a 'badge completed' event for the badge's client
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <param name="inComments">Event comments (may be null)</param>
        static public void ProcessAutoBadgeReport(ConnMgr inConnMgr, PrimaryKey inBadgeKey, string inComments)
        {
            // The event belongs to the badge's client, with the badge as its foreign key.
            PrimaryKey clientKey = Query.QuickQuery(inConnMgr, inBadgeKey, "badges", "FK_Clients", (PrimaryKey)null);

            Event evt = new Event(Client.EEvents.eBadgeCompleted, clientKey);
            evt.SetForeignKey(inBadgeKey, PrimaryKey.EOwner.eBadge);  // needed to connect back to invoice
            if (inComments != null) evt.Comments = inComments;
            evt.Save(inConnMgr);
        }

        /// <summary>
        /// Checkbox callback for GetComment. Checking the box opens a payment dialog seeded from
        /// the dialog's Storage; OK stores the new payment back, Cancel unchecks the box so no
        /// prepayment counts. Unchecking does nothing.
        /// </summary>
        protected static void PaymentHandler(GetComment inDialog, ref bool ioChecked)
        {
            if (!ioChecked)
                return;

            PaymentInfo info = (PaymentInfo)inDialog.Storage;
            PaymentDetails dlg = new PaymentDetails(null, info);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                inDialog.Storage = dlg.Payment;
            }
            else
            {
                ioChecked = false;
            }
        }

        /// <summary>
        /// Applies an issue change to the badge
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <returns></returns>
        static public bool Issue(ConnMgr inConnMgr, PrimaryKey inBadgeKey, bool inSilent = false)
        {
            // Runs eligibility, confirmation with an optional prepayment, a test-result check, the
            // status and date update, the charge, history and events, then printing.
            bool prepayReq, prepaid = false;
            string notes;
            PrimaryKey clientAuthKey;
            PaymentInfo pi = null;

            // Eligibility is checked against plain eIssued, even when an override issue results
            // below.
            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.eIssued, BadgingLocalization.s_BadgeNotEligIssue, out var curStatus, out prepayReq, out notes, out clientAuthKey, inSilent))
                return false;

            string reason = null;

            if (!inSilent)
            {
                // The confirmation shows the badge comments as notes; its checkbox runs
                // PaymentHandler to capture a payment.
                GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_IssueConfTitle, BadgingLocalization.s_IssueConf, notes, null);
                dlg.SetupCheckbox1(BadgingLocalization.s_Prepaid, false, PaymentHandler);

                if (dlg.ShowDialog() == DialogResult.No)
                    return false; // operation canceled

                reason = dlg.Comment;

                prepaid = dlg.CheckBox1;
                pi = (PaymentInfo)dlg.Storage;
            }

            // A required prepayment must be confirmed in the dialog; in silent mode prepaid stays
            // false, so a client that requires prepay never gets a silent issue.
            if (!prepaid && prepayReq)
            {
                if (!inSilent)
                    MessageBox.Show(BadgingLocalization.s_PrepayReqBeforeIssue, BadgingLocalization.s_PrepayReqTitle);
                return false;
            }

            // Get test status
            {
                // Requires the badge's test series with a result row, a non-null overall Failed
                // and Locked equal to 1; only the first result row is examined.
                string sqlstr = "SELECT testseries.Locked, testresults.Failed, testresults.TestDate FROM badges INNER JOIN testseries ON badges.FK_Tests=testseries.PK_Index INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index WHERE badges.PK_Index=@PK_Index";
                Query query = new Query(inConnMgr, sqlstr, "badges");
                inBadgeKey.AddWhereParms(query);

                DataTable dt = query.Run();

                // For an issue to occur, the overall result must exist AND
                // the testseries must be locked
                if (dt.Rows.Count == 0 || dt.Rows[0].IsNull("Failed") || (int)(long)dt.Rows[0]["Locked"] != (int)1)
                {
                    query.Close();

                    if (!inSilent)
                        MessageBox.Show(BadgingLocalization.s_BadgeNoResErr, BadgingLocalization.s_Error);
                    return false;
                }

                // Do we issue with a failed result. In theory this should never happen since
                // TestMgr::EndTest will refuse to end a test with a failing score

                EStatus status = EStatus.eIssued;

                // A failed result can still be issued as eIssuedWithOverride after the user
                // confirms; in silent mode the override is applied without asking.
                if (Query.ExtractBool(dt.Rows[0], "Failed", false))
                {
                    if (!inSilent && MessageBox.Show(BadgingLocalization.s_IssueOverrideConf, BadgingLocalization.s_IssueConfTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                        return false;

                    status = EStatus.eIssuedWithOverride;
                }

                // Expiration counts from the test date, not from today.
                DateTime expDate = (DateTime)dt.Rows[0]["TestDate"];

                // Get client specific expiration
                int expDur = 1;
                // The default term is one year; the authorization's ExpDur and ExpUnits replace it
                // only when both are set.
                var expUnit = EExpUnits.eYears;

                if (clientAuthKey != null)
                {
                    sqlstr = "SELECT ExpDur, ExpUnits FROM badge_clientauth WHERE " + PrimaryKey.WhereClause;
                    query.Reset(sqlstr);
                    clientAuthKey.AddWhereParms(query);

                    var tab = query.Run();

                    if (tab.Rows.Count != 0 && !tab.Rows[0].IsNull("ExpDur") && !tab.Rows[0].IsNull("ExpUnits"))
                    {
                        expDur = (int)tab.Rows[0]["ExpDur"];
                        // ExpUnits is stored as a byte holding the EExpUnits number, and ExpDur as
                        // an int.
                        expUnit = (EExpUnits)(byte)tab.Rows[0]["ExpUnits"];
                    }
                }

                // Example: a test date plus ExpDur 6 in eMonths gives the same day six months
                // later; eWeeks multiplies by 7, so 2 weeks add 14 days.
                switch (expUnit)
                {
                    case EExpUnits.eDays:
                        expDate = expDate.AddDays(expDur);
                        break;

                    case EExpUnits.eWeeks:
                        expDate = expDate.AddDays(expDur * 7);
                        break;

                    case EExpUnits.eMonths:
                        expDate = expDate.AddMonths(expDur);
                        break;

                    case EExpUnits.eYears:
                        expDate = expDate.AddYears(expDur);
                        break;
                }

                query.Close();


                // Status has passed eligibility checks: Update it now

                bool recordCharge = true;
                // Issuing from post testing changes only the status: issue and expiration dates
                // stay, and no charge is recorded here.
                if (curStatus == EStatus.ePostTesting)
                {
                    recordCharge = false;   // charge is recorded when post testing step is initiated

                    sqlstr = "UPDATE badges SET Status=@Status WHERE " + PrimaryKey.WhereClause;
                    NonQuery nquery = new NonQuery(inConnMgr, sqlstr);
                    inBadgeKey.AddWhereParms(nquery);
                    nquery.AddInputParameter("@Status", (int)status);

                    nquery.Run();
                    nquery.Close();
                }
                else
                {
                    // Otherwise IssueDate becomes today and Expiration the computed date.
                    sqlstr = "UPDATE badges SET Status=@Status,IssueDate=@IssueDate,Expiration=@Expiration WHERE " + PrimaryKey.WhereClause;
                    NonQuery nquery = new NonQuery(inConnMgr, sqlstr);
                    inBadgeKey.AddWhereParms(nquery);
                    nquery.AddInputParameter("@Status", (int)status);
                    nquery.AddInputParameter("@IssueDate", DateTime.Today);
                    nquery.AddInputParameter("@Expiration", expDate);

                    nquery.Run();
                    nquery.Close();
                }

                if (recordCharge)
                {
                    // A renewal badge records a renewal charge; every other start records an issue
                    // charge (eBadge_Min, number 100), with the dialog comment as Comments2.
                    if (curStatus == EStatus.eRenew)
                        RecordCharge_Badge(inConnMgr, EChargeType.eBadgeRenewal, inBadgeKey, pi, reason);
                    else
                        RecordCharge_Badge(inConnMgr, EChargeType.eBadge_Min, inBadgeKey, pi, reason);
                }

                string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
                // The history text marks override issues, and post-testing completions use their
                // own text; the employee event is skipped for post testing.
                string msg = ((status == EStatus.eIssuedWithOverride) ? BadgingLocalization.s_BadgeIssued + " (" + BadgingLocalization.s_Override + ") - " : BadgingLocalization.s_BadgeIssued + " - ");
                if (curStatus == EStatus.ePostTesting)
                    msg = ((status == EStatus.eIssuedWithOverride) ? BadgingLocalization.s_PostTestComplete + " (" + BadgingLocalization.s_Override + ") - " : BadgingLocalization.s_PostTestComplete + " - ");
                PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
                Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeIssued, msg + BadgeNum, reason);
                if (curStatus != EStatus.ePostTesting) Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeIssued, BadgeNum);

                // Also records a badge-completed event for the client.
                ProcessAutoBadgeReport(inConnMgr, inBadgeKey, null);
            }

            // Fresh issues print automatically; from pre-issued or post testing the user is asked,
            // and in silent mode those do not print. PrintBadge is called non-silent.
            bool print = (curStatus != EStatus.ePreIssued && curStatus != EStatus.ePreIssuedWithOverride && curStatus != EStatus.ePostTesting);

            if (!inSilent && !print)
            {
                print = MessageBox.Show(BadgingLocalization.s_PrintBadgeConf,
                                        BadgingLocalization.s_IssueBadgeTitle,
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                        MessageBoxDefaultButton.Button2) == DialogResult.Yes;
            }

            if (print)
                PrintBadge(inConnMgr, inBadgeKey, false, false, false);

            return true;
        }

        /// <summary>
        /// Applies a preissue change to the badge
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <returns></returns>
        static public bool PreIssue(ConnMgr inConnMgr, PrimaryKey inBadgeKey, bool inSilent)
        {
            bool prepayReq, prepaid = false;
            string notes;
            PrimaryKey clientAuthKey;

            // Checked against plain ePreIssued; only the prepaid checkbox state is read from the
            // dialog, not a payment.
            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.ePreIssued, BadgingLocalization.s_CannotPreIssue, out var curStatus, out prepayReq, out notes, out clientAuthKey, inSilent))
                return false;

            string reason = null;

            if (!inSilent)
            {
                GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_PreIssueTitle, BadgingLocalization.s_PreIssueConf, notes, null);
                dlg.SetupCheckbox1("Pre-paid", false, PaymentHandler);

                if (dlg.ShowDialog() == DialogResult.No)
                    return false; // operation canceled

                reason = dlg.Comment;

                prepaid = dlg.CheckBox1;
            }

            if (!prepaid && prepayReq)
            {
                if (!inSilent)
                    MessageBox.Show(BadgingLocalization.s_PrepayReqBeforeIssue, BadgingLocalization.s_PrepayReqTitle);
                return false;
            }

            // Get test status
            string sqlstr = "SELECT testseries.Locked, testresults.Failed, testresults.TestDate FROM badges INNER JOIN testseries ON badges.FK_Tests=testseries.PK_Index INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index WHERE badges.PK_Index=@PK_Index";
            Query query = new Query(inConnMgr, sqlstr, "badges");
            inBadgeKey.AddWhereParms(query);

            DataTable dt = query.Run();

            // Pre-issue needs a test series with a result row.
            if (dt.Rows.Count == 0)
            {
                query.Close();
                if (!inSilent)
                    MessageBox.Show(BadgingLocalization.s_PreIssueMissingTS, BadgingLocalization.s_Error);
                return false;
            }

            // Pre-issue is only for tests without an overall result: a non-null Failed, pass or
            // fail, stops with a message.
            if (!dt.Rows[0].IsNull("Failed"))
            {
                query.Close();

                if (!inSilent)
                    MessageBox.Show(BadgingLocalization.s_PreIssueMissingOR, BadgingLocalization.s_Error);
                return false;
            }


            EStatus status = EStatus.ePreIssued;

            // Do we issue with a failed result. In theory this should only happen
            // if the testseries is in the preissue state at the time, then it changes
            // to the failed state prior to this call occuring.
            if (Query.ExtractBool(dt.Rows[0], "Failed", false))
            {
                if (inSilent)
                    return false; // silent exit

                if (MessageBox.Show(BadgingLocalization.s_PreIssueOverrideConf, BadgingLocalization.s_PreIssueTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return false;

                status = EStatus.ePreIssuedWithOverride;
            }

            // Pre-issued badges expire one month after the test date; unit and duration are fixed
            // here and not read from the authorization.
            DateTime expDate = (DateTime)dt.Rows[0]["TestDate"];

            int expDur = 1;
            var expUnit = EExpUnits.eMonths;

            switch (expUnit)
            {
                case EExpUnits.eDays:
                    expDate = expDate.AddDays(expDur);
                    break;

                case EExpUnits.eWeeks:
                    expDate = expDate.AddDays(expDur * 7);
                    break;

                case EExpUnits.eMonths:
                    expDate = expDate.AddMonths(expDur);
                    break;

                case EExpUnits.eYears:
                    expDate = expDate.AddYears(expDur);
                    break;
            }

            query.Close();


            // Status has passed eligibility checks: Update it now
            sqlstr = "UPDATE badges SET Status=@Status,IssueDate=@IssueDate,Expiration=@Expiration WHERE " + PrimaryKey.WhereClause;
            NonQuery query2 = new NonQuery(inConnMgr, sqlstr);
            inBadgeKey.AddWhereParms(query2);
            query2.AddInputParameter("@Status", (int)status);
            query2.AddInputParameter("@IssueDate", DateTime.Today);
            query2.AddInputParameter("@Expiration", expDate);

            query2.Run();
            query2.Close();

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            string msg = (status == EStatus.ePreIssuedWithOverride) ? BadgingLocalization.s_BadgePreIssued + " (" + BadgingLocalization.s_Override + ") - " : BadgingLocalization.s_BadgePreIssued + " - ";

            // A dated pre-issue entry is stored on the badge besides history and events; no charge
            // is recorded for pre-issue.
            DatesSupport.AddDate(inConnMgr, DateTime.Now, PrimaryKey.EOwner.eBadge, inBadgeKey, Employee.EEvents.eBadgePreIssued, BadgingLocalization.s_PreIssueDate);

            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgePreIssued, msg + BadgeNum, reason);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgePreIssued, BadgeNum);

            ProcessAutoBadgeReport(inConnMgr, inBadgeKey, null);

            // Printing follows, silent when the caller is silent.
            PrintBadge(inConnMgr, inBadgeKey, false, false, inSilent);
            return true;
        }

        /// <summary>
        /// Applies a deny change to the badge
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <returns></returns>
        static public bool Deny(ConnMgr inConnMgr, PrimaryKey inBadgeKey, bool inSilent = false, string inMessage = null)
        {
            bool prepayReq, prepaid = false;
            string notes;
            PrimaryKey clientAuthKey;

            // The eligibility check for eDenied also covers the photo prompt.
            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.eDenied, BadgingLocalization.s_DenyInelig, out var curStatus, out prepayReq, out notes, out clientAuthKey, inSilent))
                return false;

            string reason = null;
            PaymentInfo pi = null;

            if (!inSilent)
            {
                // A caller message replaces the default confirmation text; ViewTest passes its
                // 'deny now' text this way.
                GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_DenyTitle, inMessage == null ? BadgingLocalization.s_DenyConf : inMessage, notes, null);
                dlg.SetupCheckbox1(BadgingLocalization.s_Prepaid, false, PaymentHandler);

                if (dlg.ShowDialog() == DialogResult.No)
                    return false; // operation canceled

                reason = dlg.Comment;

                prepaid = dlg.CheckBox1;
                pi = (PaymentInfo)dlg.Storage;
            }

            // Denial also honours the prepay rule; in silent mode a prepay-required client cannot
            // be denied.
            if (!prepaid && prepayReq)
            {
                if (!inSilent)
                    MessageBox.Show(BadgingLocalization.s_PrepayReqBeforeDeny, BadgingLocalization.s_PrePayReq);
                return false;
            }

            // Status has passed eligibility checks: Update it now
            string sqlstr = "UPDATE badges SET Status=@Status,IssueDate=@IssueDate,Expiration=@Expiration WHERE " + PrimaryKey.WhereClause;
            // Denial stamps today as IssueDate and clears Expiration.
            NonQuery query = new NonQuery(inConnMgr, sqlstr);

            inBadgeKey.AddWhereParms(query);
            query.AddInputParameter("@Status", (int)EStatus.eDenied);
            query.AddInputParameter("@IssueDate", DateTime.Today);
            query.AddInputParameter("@Expiration", null);

            query.Run();
            query.Close();

            // A denial charge is recorded with any payment from the dialog.
            RecordCharge_Badge(inConnMgr, EChargeType.eBadgeDenial, inBadgeKey, pi, reason);

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeDenied, BadgingLocalization.s_BadgeDenied + " - " + BadgeNum, reason);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeDenied, BadgeNum);

            // An extra event marks denial after pre-issue.
            if (curStatus == EStatus.ePreIssued || curStatus == EStatus.ePreIssuedWithOverride)
                Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeDeniedAfterPreIssue, BadgeNum);


            ProcessAutoBadgeReport(inConnMgr, inBadgeKey, null);

            return true;
        }

        /// <summary>
        /// Reopens a badge after eligibility and confirmation; only Status changes, and no charge
        /// or dated entry is recorded.
        /// </summary>
        static public bool Open(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            bool prepayReq;
            string notes;
            PrimaryKey clientAuthKey;

            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.eOpen, BadgingLocalization.s_ErrReopenInelig, out var curStatus, out prepayReq, out notes, out clientAuthKey))
                return false;

            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_ReopenBadgeTitle, BadgingLocalization.s_ReopenBadgeMsg, notes, null);

            if (dlg.ShowDialog() == DialogResult.No)
                return false; // operation canceled

            string sqlstr = "UPDATE badges SET Status=@Status WHERE " + PrimaryKey.WhereClause;
            NonQuery query = new NonQuery(inConnMgr, sqlstr);

            inBadgeKey.AddWhereParms(query);
            query.AddInputParameter("@Status", (int)EStatus.eOpen);

            query.Run();
            query.Close();

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeOpened, BadgingLocalization.s_Reopened + " - " + BadgeNum, dlg.Comment);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeOpened, BadgeNum);

            return true;
        }

        /// <summary>
        /// Applies a cancel change to the badge
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <returns></returns>
        static public bool Cancel(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            bool prepayReq;
            string notes;
            PrimaryKey clientAuthKey;

            // Sets only Status, then stores a dated entry with a fixed English description, plus
            // history and an event.
            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.eCancelled, BadgingLocalization.s_ErrBadgeCancInelig, out var curStatus, out prepayReq, out notes, out clientAuthKey))
                return false;

            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_CancBadgeTitle, BadgingLocalization.s_CanBadgeConf, notes, null);

            if (dlg.ShowDialog() == DialogResult.No)
                return false; // operation canceled

            // Status has passed eligibility checks: Update it now
            string sqlstr = "UPDATE badges SET Status=@Status WHERE " + PrimaryKey.WhereClause;
            NonQuery query = new NonQuery(inConnMgr, sqlstr);

            inBadgeKey.AddWhereParms(query);
            query.AddInputParameter("@Status", (int)EStatus.eCancelled);

            query.Run();
            query.Close();

            DatesSupport.AddDate(inConnMgr, DateTime.Now, PrimaryKey.EOwner.eBadge, inBadgeKey, Employee.EEvents.eBadgeCancelled, "Date badge was cancelled");

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeCancelled, BadgingLocalization.s_Cancelled + " - " + BadgeNum, dlg.Comment);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeCancelled, BadgeNum);

            return true;
        }

        /// <summary>
        /// Applies a void change to the badge
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <returns></returns>
        static public bool Void(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            bool prepayReq;
            string notes;
            PrimaryKey clientAuthKey;

            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.eVoided, BadgingLocalization.s_ErrBadgeVoidInelig, out var curStatus, out prepayReq, out notes, out clientAuthKey))
                return false;

            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_VoidBadgeTitle, BadgingLocalization.s_VoidBadgeConf, notes, null);

            if (dlg.ShowDialog() == DialogResult.No)
                return false; // operation canceled

            // Status has passed eligibility checks: Update it now
            {
                string sqlstr = "UPDATE badges SET Status=@Status WHERE " + PrimaryKey.WhereClause;
                NonQuery query = new NonQuery(inConnMgr, sqlstr);

                inBadgeKey.AddWhereParms(query);
                query.AddInputParameter("@Status", (int)EStatus.eVoided);

                query.Run();
                query.Close();
            }

            DatesSupport.AddDate(inConnMgr, DateTime.Now, PrimaryKey.EOwner.eBadge, inBadgeKey, Employee.EEvents.eBadgeVoided, BadgingLocalization.s_VoidDate);

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            // History and event use the cancelled event kind with the literal text 'Badge Voided';
            // the dated entry uses eBadgeVoided.
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeCancelled, "Badge Voided" + " - " + BadgeNum, dlg.Comment);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeCancelled, BadgeNum);

            return true;
        }

        /// <summary>
        /// Follows the same steps as Cancel with the destroyed status, date text and events.
        /// </summary>
        static public bool Destroy(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            bool prepayReq;
            string notes;
            PrimaryKey clientAuthKey;

            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.eDestroyed, BadgingLocalization.s_ErrDestroyBadgeInelig, out var curStatus, out prepayReq, out notes, out clientAuthKey))
                return false;

            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_DestroyBadgeTitle, BadgingLocalization.s_DestroyBadgeConf, notes, null);
            if (dlg.ShowDialog() == DialogResult.No)
                return false; // operation canceled

            // Status has passed eligibility checks: Update it now
            {
                string sqlstr = "UPDATE badges SET Status=@Status WHERE " + PrimaryKey.WhereClause;
                NonQuery query = new NonQuery(inConnMgr, sqlstr);

                inBadgeKey.AddWhereParms(query);
                query.AddInputParameter("@Status", (int)EStatus.eDestroyed);

                query.Run();
                query.Close();
            }

            DatesSupport.AddDate(inConnMgr, DateTime.Now, PrimaryKey.EOwner.eBadge, inBadgeKey, Employee.EEvents.eBadgeDestroyed, BadgingLocalization.s_DestroyedDate);

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeDestroyed, BadgingLocalization.s_Destroyed + " - " + BadgeNum, dlg.Comment);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeDestroyed, BadgeNum);

            return true;
        }

        /// <summary>
        /// Marks a returned badge as suspended without an eligibility check; the confirmation
        /// dialog is the only guard.
        /// </summary>
        public static bool Return(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_RetBadgeTitle, BadgingLocalization.s_RetBadgeConf, null, null);

            if (dlg.ShowDialog() == DialogResult.No)
                return false; // operation canceled


            {
                string sqlstr = "UPDATE badges SET Status=@Status WHERE " + PrimaryKey.WhereClause;
                NonQuery query = new NonQuery(inConnMgr, sqlstr);

                inBadgeKey.AddWhereParms(query);
                query.AddInputParameter("@Status", (int)EStatus.eSuspended);

                query.Run();
                query.Close();
            }


            // An empty comment falls back to the localized return-date text for the dated entry;
            // history still gets the raw comment.
            string miscComment = String.IsNullOrEmpty(dlg.Comment) ? BadgingLocalization.s_RetDate : dlg.Comment;

            DatesSupport.AddDate(inConnMgr, DateTime.Now, PrimaryKey.EOwner.eBadge, inBadgeKey, Employee.EEvents.eBadgeReturned,
                miscComment);

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeReturned, BadgingLocalization.s_Returned + " - " + BadgeNum, dlg.Comment);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeReturned, BadgeNum);

            return true;
        }

        /// <summary>
        /// Checked as a move to eIssued, so it is allowed from suspended, destroyed and the other
        /// states that may issue.
        /// </summary>
        static public bool Reactivate(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            bool prepayReq;
            string notes;
            PrimaryKey clientAuthKey;

            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.eIssued, BadgingLocalization.s_ErrReactiveInelig, out var curStatus, out prepayReq, out notes, out clientAuthKey))
                return false;

            PaymentInfo pi = null;
            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_ReactivateTitle, BadgingLocalization.s_ReactivateConf, null, null);
            dlg.SetupCheckbox1(BadgingLocalization.s_Prepaid, false, PaymentHandler);

            if (dlg.ShowDialog() == DialogResult.No)
                return false; // operation canceled


            // Status has passed eligibility checks: Update it now
            {
                // Only Status is set; issue and expiration dates stay as they were.
                string sqlstr = "UPDATE badges SET Status=@Status WHERE " + PrimaryKey.WhereClause;
                NonQuery query = new NonQuery(inConnMgr, sqlstr);

                inBadgeKey.AddWhereParms(query);
                query.AddInputParameter("@Status", (int)EStatus.eIssued);

                query.Run();
                query.Close();
            }

            DatesSupport.AddDate(inConnMgr, DateTime.Now, PrimaryKey.EOwner.eBadge, inBadgeKey, Employee.EEvents.eBadgeReactivated, BadgingLocalization.s_ReactivateDate);

            // The payment is read after the update, from the dialog's Storage filled by
            // PaymentHandler.
            pi = (PaymentInfo)dlg.Storage;

            RecordCharge_Badge(inConnMgr, EChargeType.eBadgeReactivated, inBadgeKey, pi, dlg.Comment);

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeReactivated, BadgingLocalization.s_Reactivated + " - " + BadgeNum, dlg.Comment);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeReactivated, BadgeNum);

            return true;
        }

        /// <summary>
        /// Changes no status and runs no eligibility check: stores a dated entry, records a reissue
        /// charge, writes history and reprints the badge.
        /// </summary>
        static public bool Reissue(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            PaymentInfo pi = null;
            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_ReIssueTitle, BadgingLocalization.s_ReIssueConf, null, null);
            dlg.SetupCheckbox1(BadgingLocalization.s_Prepaid, false, PaymentHandler);

            if (dlg.ShowDialog() == DialogResult.No)
                return false; // operation canceled

            DatesSupport.AddDate(inConnMgr, DateTime.Now, PrimaryKey.EOwner.eBadge, inBadgeKey, Employee.EEvents.eBadgeReissued, BadgingLocalization.s_ReissueDate);

            pi = (PaymentInfo)dlg.Storage;

            RecordCharge_Badge(inConnMgr, EChargeType.eBadgeReissue, inBadgeKey, pi, dlg.Comment);

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeReissued, BadgingLocalization.s_Reissued + " - " + BadgeNum, dlg.Comment);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeReissued, BadgeNum);

            PrintBadge(inConnMgr, inBadgeKey, false, false, false);
            return true;
        }

        /// <summary>
        /// Creates a new badge instead of changing this one: a new test series and result, then a
        /// badge with the same number in renew status, which replaces the old badge on the active
        /// list. Returns the new badge key or null.
        /// </summary>
        static public PrimaryKey Renew(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            bool prepayReq;
            string notes;
            PrimaryKey clientAuthKey;

            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.eRenew, BadgingLocalization.s_ErrRenewInelig, out var curStatus, out prepayReq, out notes, out clientAuthKey))
                return null;

            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_RenewTitle, BadgingLocalization.s_RenewConf, null, null);
            dlg.SetupCheckbox1(BadgingLocalization.s_Prepaid, false);

            if (dlg.ShowDialog() == DialogResult.No)
                return null; // operation canceled

            // Build structures for next badge

            string sqlstr = "SELECT FK_Employees,FK_Clients,FK_AltClient,FK_BadgeTypes,badgetypes.FK_TestTypes FROM badges INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index WHERE badges." + PrimaryKey.WhereClause;
            // Copies employee, clients and badge type; the test type comes from the badge type.
            Query equery = new Query(inConnMgr, sqlstr, "badges");
            inBadgeKey.AddWhereParms(equery);
            DataTable dt = equery.Run();
            equery.Close();

            if (dt.Rows.Count == 0) return null;
            DataRow row = dt.Rows[0];

            // Build a new test structure
            sqlstr = "INSERT INTO testseries SET FK_Employees=@FK_Employees";
            NonQuery nquery = new NonQuery(inConnMgr, sqlstr);
            nquery.AddInputParameter("@FK_Employees", row["FK_Employees"]);

            // there is no ref integrity check
            PrimaryKey testSeriesKey = nquery.Run("testseries");
            nquery.Close();

            // The new result is a top-level test dated today with no outcome yet.
            sqlstr = "INSERT INTO testresults SET TestDate=@TestDate,FK_TestTypes=@FK_TestTypes,FK_TestSeries=@FK_TestSeries, SubTest=@SubTest, ParentTest=@ParentTest";
            nquery = new NonQuery(inConnMgr, sqlstr);
            testSeriesKey.AddWhereParms(nquery, "@FK_TestSeries");

            nquery.AddInputParameter("@FK_TestTypes", row["FK_TestTypes"]);
            nquery.AddInputParameter("@SubTest", false);
            nquery.AddInputParameter("@ParentTest", null);
            nquery.AddInputParameter("@TestDate", DateTime.Today);

            nquery.Run();  // result not needed
            nquery.Close();

            // Build new badge
            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);

            // The new badge keeps the old badge number and has no issue or expiration date until
            // it is issued.
            sqlstr = "INSERT INTO badges SET BadgeNum=@BadgeNum,FK_Employees=@FK_Employees,FK_Clients=@FK_Clients,FK_AltClient=@FK_AltClient,FK_BadgeTypes=@FK_BadgeTypes,Status=@Status,IssueDate=@IssueDate,Expiration=@Expiration, FK_Tests=@FK_Tests";
            nquery = new NonQuery(inConnMgr, sqlstr);

            nquery.AddInputParameter("@BadgeNum", BadgeNum);
            nquery.AddInputParameter("@Status", (int)EStatus.eRenew);
            nquery.AddInputParameter("@IssueDate", null);
            nquery.AddInputParameter("@Expiration", null);
            nquery.AddInputParameter("@FK_Employees", row["FK_Employees"]);
            nquery.AddInputParameter("@FK_Clients", row["FK_Clients"]);
            nquery.AddInputParameter("@FK_AltClient", row["FK_AltClient"]);
            nquery.AddInputParameter("@FK_BadgeTypes", row["FK_BadgeTypes"]);
            testSeriesKey.AddWhereParms(nquery, "@FK_Tests");
            inBadgeKey.AddWhereParms(nquery, "FK_RenewedFrom");

            PrimaryKey badgeKey = nquery.Run("badges");
            nquery.Close();


            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeRenewed, BadgingLocalization.s_Renewed + " - " + BadgeNum, dlg.Comment);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeRenewed, BadgeNum);

            // update AL if needed
            RemoveBadgeFromActiveList(inConnMgr, inBadgeKey, true);
            // The old badge's entries are removed silently first; AddToActiveList finds the
            // employee from the new badge and uses the current division.
            AddToActiveList(inConnMgr, null, badgeKey);

            return badgeKey;
        }

        /// <summary>
        /// Sets only Status, stores the dated entry and records a suspension charge with any
        /// payment from the dialog.
        /// </summary>
        static public bool Suspend(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            bool prepayReq;
            string notes;
            PrimaryKey clientAuthKey;

            if (!VerifyBadgeChangeEligibility(inConnMgr, inBadgeKey, EStatus.eSuspended, BadgingLocalization.s_ErrSuspInelig, out var curStatus, out prepayReq, out notes, out clientAuthKey))
                return false;

            PaymentInfo pi = null;
            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_SuspTitle, BadgingLocalization.s_SuspConf, null, null);
            dlg.SetupCheckbox1(BadgingLocalization.s_Prepaid, false, PaymentHandler);

            if (dlg.ShowDialog() == DialogResult.No)
                return false; // operation canceled

            // Status has passed eligibility checks: Update it now
            {
                string sqlstr = "UPDATE badges SET Status=@Status WHERE " + PrimaryKey.WhereClause;
                NonQuery query = new NonQuery(inConnMgr, sqlstr);

                inBadgeKey.AddWhereParms(query);
                query.AddInputParameter("@Status", (int)EStatus.eSuspended);

                query.Run();
                query.Close();
            }

            DatesSupport.AddDate(inConnMgr, DateTime.Now, PrimaryKey.EOwner.eBadge, inBadgeKey, Employee.EEvents.eBadgeSuspended, BadgingLocalization.s_SuspDate);

            pi = (PaymentInfo)dlg.Storage;

            RecordCharge_Badge(inConnMgr, EChargeType.eBadgeSuspension, inBadgeKey, pi, dlg.Comment);

            string BadgeNum = GetBadgeNum(inConnMgr, inBadgeKey);
            PrimaryKey employeeKey = GetEmployee(inConnMgr, inBadgeKey);
            Employee.AddHistoryEntry(employeeKey, inConnMgr, Employee.EEvents.eBadgeSuspended, BadgingLocalization.s_Suspended + " - " + BadgeNum, dlg.Comment);
            Employee.RecordEvent(employeeKey, inConnMgr, Employee.EEvents.eBadgeSuspended, BadgeNum);

            return true;
        }

        /// <summary>
        /// Edit the test associated with the specified badge
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <returns>the Primary key of the test or null if none</returns>
        static public PrimaryKey ViewTest(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            if (inBadgeKey == null)
                return null;

            // Reads the badge's test series, the badge type's test type and the status; an unknown
            // badge returns null.
            string sqlstr = "SELECT badges.FK_Employees,FK_Tests,badgetypes.FK_TestTypes,Status FROM badges INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index WHERE badges.PK_Index=@PK_Index";
            Query query = new Query(inConnMgr, sqlstr, "badges");

            inBadgeKey.AddWhereParms(query);

            DataTable tab = query.Run();
            query.Close();

            if (tab.Rows.Count == 0)
                return null;

            DataRow row = tab.Rows[0];

            PrimaryKey employeeKey = new PrimaryKey(row, "FK_Employees");

            PrimaryKey testSeriesKey = null;
            if (!row.IsNull("FK_Tests"))
                testSeriesKey = new PrimaryKey(row, "FK_Tests");

            PrimaryKey testTypeKey = null;
            if (!row.IsNull("FK_TestTypes"))
                testTypeKey = new PrimaryKey(row, "FK_TestTypes");

            // With neither a series nor a test type there is nothing to edit.
            if (testSeriesKey == null && testTypeKey == null)
            {
                MessageBox.Show(BadgingLocalization.s_MissingTT, BadgingLocalization.s_Error);
                return null;
            }

            EditTest link = EditTest.GetEditTestWindowForBadge(inConnMgr, inBadgeKey);

            if (link == null)
                return null;

            if (link.ShowDialog() == DialogResult.Cancel)
                return null; // operation canceled

            // Any completed edit counts as activity on the badge's active-list entries.
            TouchActiveItemByBadge(inConnMgr, inBadgeKey);

            // When the editor ends on a different series, the badge is pointed at it.
            if (testSeriesKey != link.TestSeriesKey)
            {
                // No test was active save the new test series
                testSeriesKey = link.TestSeriesKey;
                sqlstr = "UPDATE badges SET FK_Tests=@FK_Tests WHERE " + PrimaryKey.WhereClause;
                NonQuery nquery = new NonQuery(inConnMgr, sqlstr);

                inBadgeKey.AddWhereParms(nquery);
                nquery.AddInputParameter("@FK_Tests", testSeriesKey);

                nquery.Run();
                nquery.Close();
            }

            // If this badge is in a "not locked" state then auto-deny the badge if the test is failed
            var status = (EStatus)(long)row["Status"];

            // Uses the status read before the edit: for open, renew or pre-issued badges, a locked
            // and failed test opens a deny dialog with the 'deny now' message, which the user may
            // still decline.
            if (status == EStatus.eOpen || status == EStatus.eRenew || status == EStatus.ePreIssued || status == EStatus.ePreIssuedWithOverride)
            {
                // Auto issue and auto deny are mutually exclusive
                if (link.Locked && link.Failed)
                    Badges.Deny(inConnMgr, inBadgeKey, false, BadgingLocalization.s_DenyNow);
            }

            return testSeriesKey;
        }

        /// <summary>
        /// Get a 'badge report' as a <see cref="ReportProxy"/>
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        /// <returns>a <see cref="ReportProxy"/> or <see langword="null"/> if the badge has no report</returns>
        static public ReportProxy GetBadgeReport(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            // Get employee key
            string sqlstr = "SELECT badges.FK_Employees, TestDate FROM badges INNER JOIN testseries ON badges.FK_Tests=testseries.PK_Index INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index WHERE testresults.ParentTest IS NULL AND badges." + PrimaryKey.WhereClause;
            // Finds the employee and the top-level test date of the badge's series; no series or
            // no top-level result returns null.
            Query query = new Query(inConnMgr, sqlstr, "badges");
            inBadgeKey.AddWhereParms(query);

            DataTable tab = query.Run();
            query.Close();

            if (tab.Rows.Count == 0)
                return null;

            PrimaryKey employeeKey = new PrimaryKey(tab.Rows[0], "FK_Employees");
            PrimaryKey empPhotoKey = null;

            // Prefers the photo taken at the test date, otherwise the latest photo.
            if (!tab.Rows[0].IsNull("TestDate"))
            {
                DateTime testDate = (DateTime)tab.Rows[0]["TestDate"];
                empPhotoKey = Employee.GetPictureKey(inConnMgr, employeeKey, testDate);
            }

            if (empPhotoKey == null)
            {
                // use latest picture if none is taken at exam time
                empPhotoKey = Employee.GetLastPictureKey(inConnMgr, employeeKey);
            }

            sqlstr = "SELECT badges.BadgeNum, badges.IssueDate, badges.Expiration, badges.FK_Tests, badges.Comments,employees.FirstName, employees.LastName, employees.MiddleName, employees.PK_Index AS EmpKey,empphotos.Photo, testtypes.Name as TestName, testresults.PK_Index AS TestResult,clients.Name as Client, clients.BillingID as ClientNum,AltClientTable.Name as AltClient, AltClientTable.BillingID as AltClientNum,IF(testresults.Failed=0,'Passed','Failed') AS Result, testresults.Failed FROM badges INNER JOIN employees ON badges.FK_Employees=employees.PK_Index " +
                "INNER JOIN clients ON badges.FK_Clients=clients.PK_Index LEFT JOIN clients AS AltClientTable ON badges.FK_AltClient=AltClientTable.PK_Index INNER JOIN empphotos ON employees.PK_Index=empphotos.FK_Employees " +
                "INNER JOIN testresults ON testresults.FK_TestSeries=badges.FK_Tests INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index WHERE badges.PK_Index=@PK_Index AND testresults.ParentTest IS NULL";
            // With no photo at all the photo filter is left out, so the join may return one row
            // per photo; only the first row is used.
            if (empPhotoKey != null)
                sqlstr += " AND empphotos.PK_Index=@EmpPhoto";

            query = new Query(inConnMgr, sqlstr, "badges");
            inBadgeKey.AddWhereParms(query);
            if (empPhotoKey != null)
                empPhotoKey.AddWhereParms(query, "@EmpPhoto");

            tab = query.Run();
            query.Close();

            if (tab.Rows.Count == 0)
                return null;

            // if the test was not finished then null / null
            // come back as DBNull.Value  which is wrong since
            // we are constructing the report string ourselves below.
            // null and DBNull.Value are both valid errors for the report -
            // so mark the Result as 'null'
            if (tab.Rows[0].IsNull("Failed"))
            {
                // An unfinished test has a null Failed; the report then shows the localized
                // 'Incomplete' text and treats it as failed.
                tab.Rows[0]["Result"] = BadgingLocalization.s_Incomplete;
                tab.Rows[0]["Failed"] = 1;
            }

            PrimaryKey tsKey = new PrimaryKey(tab.Rows[0], "FK_Tests");
            PrimaryKey trKey = new PrimaryKey(tab.Rows[0], "TestResult");
            PrimaryKey empKey = new PrimaryKey(tab.Rows[0], "EmpKey");

            // employee aliases
            sqlstr = "SELECT Name FROM empaliases WHERE FK_Employees=@FK_Employees";
            query = new Query(inConnMgr, sqlstr, "empaliases");
            query.AddInputParameter("@FK_Employees", empKey);
            DataTable tab2 = query.Run();
            query.Close();

            bool first = true;
            string str = "";

            // Aliases are joined with '; ', e.g. 'A; B'; none gives an empty string.
            foreach (DataRow row in tab2.Rows)
            {
                if (first)
                    first = false;
                else
                    str += "; ";

                str += row["Name"] as string;
            }

            tab.Columns.Add("Aliases");
            tab.Rows[0]["Aliases"] = str;

            
            // Direct sub-tests of the top-level result become the subreport rows.
            sqlstr = "SELECT testresults.Comments, testresults.TestDate, testresults.Failed, testresults.PK_Index,testanswers.Descr as Answer, testtypes.Name as Name, users.FullName as User FROM testresults INNER JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index LEFT JOIN users ON testresults.PK_User=users.PK_Index WHERE testresults.FK_TestSeries=@FK_TestSeries AND ParentTest=@ParentTest ORDER BY ParentTest, Name, TestDate";
            query = new Query(inConnMgr, sqlstr, "testresults");
            tsKey.AddWhereParms(query, "@FK_TestSeries");
            trKey.AddWhereParms(query, "@ParentTest");
            DataTable tot_tab = query.Run();
            query.Close();

            tot_tab.Columns.Add("AddTests");

            // Deeper results, whose parent is not the top-level result, are added as text to their
            // parent's AddTests column.
            sqlstr = "SELECT testresults.Comments, testresults.TestDate, testresults.Failed, ParentTest,testanswers.Descr as Answer, testtypes.Name as Name, users.FullName as User FROM testresults INNER JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index LEFT JOIN users ON testresults.PK_User=users.PK_Index WHERE testresults.FK_TestSeries=@FK_TestSeries AND ParentTest IS NOT NULL AND ParentTest<>@ParentTest ORDER BY ParentTest, Name, TestDate";
            query = new Query(inConnMgr, sqlstr, "testresults");
            tsKey.AddWhereParms(query, "@FK_TestSeries");
            trKey.AddWhereParms(query, "@ParentTest");
            DataTable add_tab = query.Run();
            query.Close();

            foreach (DataRow add_row in add_tab.Rows)
            {
                PrimaryKey ptKey = new PrimaryKey(add_row, "ParentTest");

                foreach (DataRow row in tot_tab.Rows)
                {
                    // Each match appends 'Name: Answer (Pass)   Comments' ending in CRLF, so
                    // several nested results accumulate in query order.
                    if (ptKey == (long)row["PK_Index"])
                    {
                        string comment = $"{row["AddTests"]}{add_row["Name"]}: {add_row["Answer"]} ({ (Query.ExtractBool(add_row, "Failed", false) ? "Fail" : "Pass")})   " +
                            $"{add_row["Comments"]}\r\n";

                        row["AddTests"] = comment;
                    }
                }
            }

            // The 'TestResults' subreport receives the sub-test table.
            ReportProxy proxy = new ReportProxy("HQReports.Badging.BadgeReport", tab, inConnMgr, true);
            proxy.OpenSubreport("TestResults", tot_tab);

            return proxy;
        }

        /// <summary>
        /// Prepares a report for printing
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inBadgeKey">The PrimaryKey of the badge</param>
        static public void PrintBadgeReport(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            ReportProxy proxy = GetBadgeReport(inConnMgr, inBadgeKey);
            if (proxy == null) return;

            proxy.DisplayReport(BadgingLocalization.s_BadgeReport);
        }

        /// <summary>
        /// Options shared with the charge report dialog. Non-empty mChargeEntries replaces the date
        /// range and fixes row order; mEntities limits to clients and requires mEntityType eClient;
        /// mIncudePaidEntries keeps paid charges; mIncludeBillingRates lets fee schedules fill
        /// amounts.
        /// </summary>
        public struct SChargeReportOptions
        {
            public DateTime mStartDate;
            public DateTime mEndDate;

            public enum EPrintOption { All, Charges, Entities };
            public EPrintOption mPrintOption;

            public bool mIncludeBillingRates;
            public bool mIncudePaidEntries;

            public List<PrimaryKey> mChargeEntries;

            public PrimaryKey.EOwner mEntityType;
            public List<PrimaryKey> mEntities;
        }

        /// <summary>
        /// Prepares a charge report for last month
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inDivKey">The division or null</param>
        static public void PrintChargeReport(ConnMgr inConnMgr, PrimaryKey inDivKey = null)
        {
            // Covers all of last month: from any day, the range runs from the 1st of the previous
            // month to the day before the 1st of this month.
            DateTime firstOfLastMonth = DateTime.Today.AddMonths(-1);
            DateTime firstDayLastMonth = new DateTime(firstOfLastMonth.Year, firstOfLastMonth.Month, 1);
            DateTime lastDayLastMonth = firstDayLastMonth.AddMonths(1).AddDays(-1);

            SChargeReportOptions options = new SChargeReportOptions();

            options.mStartDate = firstDayLastMonth;
            options.mEndDate = lastDayLastMonth;

            // No parent window is passed, so the dialog opens over the main form.
            Badges.PrintChargeReport(inConnMgr, options, null, inDivKey);
        }

        /// <summary>
        /// Prepares a charge report for display
        /// </summary>
        /// <param name="inConnMgr">A ConnMgr for database access</param>
        /// <param name="inOptions">The initial report options</param>
        /// <param name="inParent">The parent window or null</param>
        /// <param name="inDivKey">The division or null</param>
        static public void PrintChargeReport(ConnMgr inConnMgr, SChargeReportOptions inOptions, Form inParent = null, PrimaryKey inDivKey = null)
        {
			Accounting.ChargeReportOptions dlg = new Accounting.ChargeReportOptions(inConnMgr, inOptions);

			// The user edits the options; the dialog's edited copy is used.
			if (dlg.ShowDialog(inParent ?? MainForm.sMainForm) == DialogResult.Cancel)
                return;

            inOptions = dlg.Options;

			ReportProxy proxy = CreateChargeReport(inConnMgr, inOptions, inDivKey);
            proxy.DisplayReport(BadgingLocalization.s_ChargeReport);
        }

        /// <summary>
        /// Builds the same report without a dialog and returns it as PDF; the proxy is closed once
        /// exported.
        /// </summary>
        static public System.IO.Stream SaveChargeReport(ConnMgr inConnMgr, SChargeReportOptions inOptions, PrimaryKey inDivKey = null)
        {
			ReportProxy proxy = CreateChargeReport(inConnMgr, inOptions, inDivKey);

            System.IO.Stream stream = proxy.ExportToStream(ReportProxy.EFormat.ePDF);
            proxy.Close();
            proxy.Dispose();

            return stream;
        }

        static public ReportProxy CreateChargeReport(ConnMgr inConnMgr, SChargeReportOptions inOptions, PrimaryKey inDivKey)
        {
			// Builds a SQL CASE mapping stored ChargeType numbers to translated labels from
			// Charge, embedded as string literals; numbers not listed, misc and reprint included,
			// show as 'Unknown'.
			string typestr = "(CASE ChargeType" +
                                " WHEN " + (int)EChargeType.eBadge_Min + " THEN '" + Charge(EChargeType.eBadge_Min) + "'" +
                                " WHEN " + (int)EChargeType.eBadgeReissue + " THEN '" + Charge(EChargeType.eBadgeReissue) + "'" +
                                " WHEN " + (int)EChargeType.eBadgeRenewal + " THEN '" + Charge(EChargeType.eBadgeRenewal) + "'" +
                                " WHEN " + (int)EChargeType.eBadgeDenial + " THEN '" + Charge(EChargeType.eBadgeDenial) + "'" +
                                " WHEN " + (int)EChargeType.eBadgeSuspension + " THEN '" + Charge(EChargeType.eBadgeSuspension) + "'" +
                                " WHEN " + (int)EChargeType.eBadgeReactivated + " THEN '" + Charge(EChargeType.eBadgeReactivated) + "'" +
                                " WHEN " + (int)EChargeType.eTest_Min + " THEN '" + Charge(EChargeType.eTest_Min) + "'" +
                                " WHEN " + (int)EChargeType.eTest_Cancelled + " THEN '" + Charge(EChargeType.eTest_Cancelled) + "'" +
                                " WHEN " + (int)EChargeType.eTest_NoShow + " THEN '" + Charge(EChargeType.eTest_NoShow) + "'" +
                                " WHEN " + (int)EChargeType.eTest_NoExam + " THEN '" + Charge(EChargeType.eTest_NoExam) + "'" +
                                " WHEN " + (int)EChargeType.eTest_Refused + " THEN '" + Charge(EChargeType.eTest_Refused) + "'" +
                                " WHEN " + (int)EChargeType.eTest_SupplementalTest + " THEN '" + Charge(EChargeType.eTest_SupplementalTest) + "'" +
                                " WHEN " + (int)EChargeType.eTest_NotTested + " THEN '" + Charge(EChargeType.eTest_NotTested) + "'" +
                                " ELSE 'Unknown' END)";

            // Loads non-voided charges with client, employee and any payment; ContractName starts
            // null and is filled from the detail tables.
            string sqlstr =
                "SELECT OrderDate, charges.Comments, charges.Comments2, Paid, IsCopay," +
                "FK_Clients AS FK_Customer, clients.Name AS Customer, clients.BillingID," +
                "FK_Employees, employees.LastName, employees.FirstName, employees.EmployeeID," +

                // payments info - may not have 1
                "payments.Amount, " +

                // charges.reference info
                "Reference, RefOwner, ChargeType, ChargeAmount," +

                // create a string from the charge type
                "" + typestr + " AS Item," +

                "NULL AS ContractName, charges.PK_Index AS ChargeKey " +
                "FROM charges " +
				"LEFT JOIN clients ON charges.FK_Clients=clients.PK_Index " +
				"LEFT JOIN employees ON charges.FK_Employees=employees.PK_Index " +
                "LEFT JOIN payments ON payments.FK_Charges=charges.PK_Index WHERE Voided=@Voided";

            bool useDates = true;
            bool reorder = false;

            // Chosen charge keys replace the date filter and turn on reordering.
            if (inOptions.mChargeEntries != null && inOptions.mChargeEntries.Count > 0)
            {
                useDates = false;
                reorder = true;
                string list = PrimaryKey.BuildList(inOptions.mChargeEntries, false);
                sqlstr += " AND charges.PK_Index IN " + list;
            }

            if (inOptions.mEntities != null && inOptions.mEntities.Count > 0)
            {
                // Only client entities are supported; any other type throws before querying.
                if (inOptions.mEntityType != PrimaryKey.EOwner.eClient)
                {
                    throw new Exception($"Charge Report - entity type {inOptions.mEntityType} not supported");
                }

                string list = PrimaryKey.BuildList(inOptions.mEntities, false);
                
                sqlstr += " AND charges.FK_Clients IN " + list;
            }

            // Unless paid entries are wanted, keeps unpaid charges and copays.
            if (!inOptions.mIncudePaidEntries)
            {
                sqlstr += " AND (Paid IS NULL OR Paid=0 OR IsCopay<>0)";
            }

            if (useDates)
            {
                // Both date bounds are inclusive.
                sqlstr += " AND OrderDate>=@StartDate AND OrderDate<=@EndDate";
            }

            sqlstr += " ORDER BY OrderDate";

            Query query = new Query(inConnMgr, sqlstr, "charges");
            query.AddInputParameter("@Voided", false);

            if (useDates)
            {
                query.AddInputParameter("@StartDate", inOptions.mStartDate);
                query.AddInputParameter("@EndDate", inOptions.mEndDate);
            }

            DataTable dt = query.Run();

            // A floating progress box tracks the per-row adjustments.
            FloatingMessageBox box = new FloatingMessageBox(BadgingLocalization.s_ChargeReport, BadgingLocalization.s_PrepReport);
            box.Show();
            box.StartProgressBar(0, dt.Rows.Count);

            int i = 0;

            if (reorder)
            {
                // ... reorder by selected items
                try
                {
                    // Copies rows into a clone in the order of mChargeEntries; errors are logged
                    // and the query order is kept.
                    var fixedchages = dt.Clone();

                    for (int o = 0; o < inOptions.mChargeEntries.Count; ++o)
                    {
                        PrimaryKey ch = inOptions.mChargeEntries[o];

                        for (int j = 0; j < dt.Rows.Count; ++j)
                        {
                            DataRow row = dt.Rows[j];

                            long ch2 = (long)row["ChargeKey"];
                            if (ch == ch2)
                            {
                                fixedchages.ImportRow(row);
                                dt.Rows.Remove(row);
                            }
                        }
                    }

                    dt = fixedchages;
                }
                catch (Exception ex)
                {
                    App.Logger.gLogger.Error(ex, "Could not re-order charges for Charge Report");
                }
            }

            // Details are fetched once per owner type for all charges: test series details first,
            // badge details second, scheduled polygraph details third.
            var (badgeTable, polyTab, schPolyTab) = GetChargeData(inConnMgr, dt);

            foreach (DataRow row in dt.Rows)
            {
                box.UpdateProgressBar(i++);
                // fixup anonymous charges
                if (row.IsNull("Customer"))
                {
                    // Charges with no client show the employee as 'Last, First (EmployeeID)'.
                    row["Customer"] = string.Format("{0}, {1} ({2})", row["LastName"] as string, row["FirstName"] as string, row["EmployeeID"] as string);
                }

                if (!row.IsNull("Reference"))
                {
                    PrimaryKey reference = new PrimaryKey(row, "Reference");
                    PrimaryKey.EOwner refowner = (PrimaryKey.EOwner)(int)row["RefOwner"];

                    // The first detail row with the same key rewrites Comments with a test summary
                    // and may set Amount; each break ends the search.
                    if (refowner == PrimaryKey.EOwner.eTestSeries)
                    {
                        foreach (DataRow row2 in badgeTable.Rows)
                        {
                            if (reference == (long)row2["OwnerKey"])
                            {
                                row["ContractName"] = row2["ContractName"];

                                if (!row2.IsNull("BillingID"))
                                {
                                    row["BillingID"] = row2["BillingID"];
                                }

                                string examinerName = "";
                                if (!row2.IsNull("HQExaminerName"))
                                {
                                    examinerName = row2["HQExaminerName"] as string;
                                }
                                else if (!row2.IsNull("EmpExaminerLName"))
                                {
                                    // Argument 1 comes first, giving 'First Last' for an employee
                                    // examiner when no staff examiner is set.
                                    examinerName = string.Format("{1} {0}", row2["EmpExaminerLName"], row2["EmpExaminerFName"]);
                                }

                                string userRef = row2.IsNull("userRef") ? null : row2["userRef"] as string;
                                string locationStr = row2.IsNull("LocName") ? null : row2["LocName"] as string;

                                if (locationStr != null && !row2.IsNull("Address"))
                                {
                                    // The template skips argument 0, so the site name is replaced
                                    // by 'Address, City, State Zip'; with no address the site name
                                    // stays.
                                    const string template = "{1}, {2}, {3} {4}";

                                    locationStr = string.Format(template, locationStr, row2["Address"], row2["City"], row2["State"], row2["Zip"]);
                                }

                                string licenseTypeAndNumber = "";

                                if (!row2.IsNull("ReportLicenseType"))
                                {
                                    // A 'Type:\tNumber' license line appears only when the
                                    // contract names a license type to report.
                                    licenseTypeAndNumber = string.Format("{0}:\t{1}\r\n", row2["LicenseType"], row2["LicenseNum1"]);
                                }

                                // Argument 7, the license line, sits before the examiner line;
                                // location and reference lines follow when present.
                                string template2 = "{0}\r\nTest Date:\t{1}\r\nExaminee:\t{2}, {3} {4}\r\n{7}Examiner:\t{5}\r\nContract:\t{6}";

                                string test = string.Format(template2, row2["TestType"], ((DateTime)row2["TestDate"]).ToShortDateString(), row2["LastName"], row2["FirstName"], row2["MiddleName"], examinerName, row2["ContractName"], licenseTypeAndNumber);
                                if (locationStr != null)
                                    test += "\r\nLocation:\t" + locationStr;

                                if (userRef != null)
                                    test += "\r\nReference:\t" + userRef;
                                
                                // A paid copay shows as unpaid with zero amount.
                                if (Query.ExtractBool(row, "Paid", false) && Query.ExtractBool(row, "IsCopay", false))
                                {
                                    row["Paid"] = false;
                                    row["Amount"] = decimal.Zero;
                                }

                                // Without billing rates the search stops after the text, so Amount
                                // stays as loaded, or zero for a paid copay.
                                row["Comments"] = test;

                                // fixup rates - only if we want rates -
                                // you don't want rates when this is a client invoice
                                if (!inOptions.mIncludeBillingRates)
                                    break;

                                // The 'service' stuff should use the saved charges
                                if (!row.IsNull("ChargeAmount"))
                                {
                                    // A saved ChargeAmount wins over schedule fees.
                                    row["Amount"] = row["ChargeAmount"];
                                    break;
                                }

                                // fixup paid "service" charges for client
                                if (Query.ExtractBool(row, "Paid", false))
                                {
                                    if (row2.IsNull("Fee_SelfPay"))
                                        break;

                                    try
                                    {
                                        // A paid charge changes only on overpayment: payment 40
                                        // and self-pay fee 50 give -10, payment 60 stays 60. A
                                        // failed cast, such as a null payment amount, sets 0.
                                        decimal amt = (decimal)row["Amount"];
                                        decimal feePaid = (decimal)(float)row2["Fee_SelfPay"];
                                        decimal remain = amt - feePaid;

                                        if (remain < decimal.Zero)
                                        {
                                            // the employee paid more than the client's cost
                                            row["Amount"] = remain;
                                        }
                                    }
                                    catch
                                    {
                                        row["Amount"] = decimal.Zero;
                                    }
                                    break;
                                }

                                // Without a client fee nothing more is set.
                                if (row2.IsNull("Fee_ClientPay"))
                                    break;

								Badges.EChargeType ChargeType = (Badges.EChargeType)(long)row["ChargeType"];

                                // Unpaid charges take the fee for their type; types without a
                                // case, refused and not tested included, take Fee_ClientPay.
                                switch (ChargeType)
                                {
                                    case EChargeType.eTest_NoShow:
                                        row["Amount"] = row2["Fee_ClientNoShow"];
                                        break;

                                    case EChargeType.eTest_Cancelled:
                                        row["Amount"] = row2["Fee_ClientCancel"];
                                        break;

                                    case EChargeType.eTest_NoExam:
                                        row["Amount"] = row2["Fee_NoExam"];
                                        break;

                                    default:
                                        row["Amount"] = row2["Fee_ClientPay"];
                                        break;
                                }

                                break;
                            }
                        }

                    }

                    // Same steps, except the billing-rate option is checked only before schedule
                    // fees, so ChargeAmount and overpayment adjustments apply even without rates.
                    if (refowner == PrimaryKey.EOwner.eSchPolygraph)
                    {
                        foreach (DataRow row2 in schPolyTab.Rows)
                        {
                            if (reference == (long)row2["OwnerKey"])
                            {
                                row["ContractName"] = row2["ContractName"];

                                if (!row2.IsNull("BillingID"))
                                {
                                    row["BillingID"] = row2["BillingID"];
                                }

                                string examinerName = "";
                                if (!row2.IsNull("HQExaminerName"))
                                {
                                    examinerName = row2["HQExaminerName"] as string;
                                }
                                else if (!row2.IsNull("EmpExaminerLName"))
                                {
                                    examinerName = string.Format("{1} {0}", row2["EmpExaminerLName"], row2["EmpExaminerFName"]);
                                }

                                string userRef = row2.IsNull("userRef") ? null : row2["userRef"] as string;

                                string locationStr = row2.IsNull("LocName") ? null : row2["LocName"] as string;

                                if (locationStr != null && !row2.IsNull("Address"))
                                {
                                    const string kTemplate = "{1}, {2}, {3} {4}";

                                    locationStr = string.Format(kTemplate, locationStr, row2["Address"], row2["City"], row2["State"], row2["Zip"]);
                                }

                                string licenseTypeAndNumber = "";

                                if (!row2.IsNull("ReportLicenseType"))
                                {
                                    licenseTypeAndNumber = string.Format("{0}:\t{1}\r\n", row2["LicenseType"], row2["LicenseNum1"]);
                                }

								// A schedule with no employee uses the names typed on the
								// schedule; otherwise the employee's full name.
								string employeeName = row2.IsNull("FK_Employees") ? $"{row2["LastName"]}, {row2["FirstName"]}" :
								$"{row2["EmpLastName"]}, {row2["EmpFirstName"]} {row2["EmpMiddleName"]}";


								string template2 = "{0}\r\nTest Date:\t{1}\r\nExaminee:\t{2}\r\n{7}Examiner:\t{5}\r\nContract:\t{6}";

                                // Arguments 3 and 4 are null because this template has no slots
                                // for them.
                                string test = string.Format(template2, row2["TestType"], ((DateTime)row2["TestDate"]).ToShortDateString(), employeeName, null, null, examinerName, row2["ContractName"], licenseTypeAndNumber);
                                if (locationStr != null)
                                    test += "\r\nLocation:\t" + locationStr;

                                if (userRef != null)
                                    test += "\r\nReference:\t" + userRef;

                                // Invoice history charge always has amount 0
                                if (Query.ExtractBool(row, "Paid", false) && Query.ExtractBool(row, "IsCopay", false))
                                {
                                    row["Paid"] = false;
                                    row["Amount"] = decimal.Zero;
                                }
                                row["Comments"] = test;

                                if (!row.IsNull("ChargeAmount"))
                                {
                                    row["Amount"] = row["ChargeAmount"];
                                    break;
                                }

                                // fixup paid "service" charges for client
                                if (Query.ExtractBool(row, "Paid", false))
                                {
                                    if (row2.IsNull("Fee_SelfPay"))
                                        break;

                                    try
                                    {
                                        decimal amt = (decimal)row["Amount"];
                                        decimal feePaid = (decimal)(float)row2["Fee_SelfPay"];
                                        decimal remain = amt - feePaid;

                                        if (remain < decimal.Zero)
                                        {
                                            // the employee paid more than the client's cost
                                            row["Amount"] = remain;
                                        }
                                    }
                                    catch
                                    {
                                        row["Amount"] = decimal.Zero;
                                    }
                                    break;
                                }

                                if (row2.IsNull("Fee_ClientPay") || !inOptions.mIncludeBillingRates)
                                    break;

                                switch ((EChargeType)(long)row["ChargeType"])
                                {
                                    case EChargeType.eTest_NoShow:
                                        row["Amount"] = row2["Fee_ClientNoShow"];
                                        break;

                                    case EChargeType.eTest_Cancelled:
                                        row["Amount"] = row2["Fee_ClientCancel"];
                                        break;

                                    case EChargeType.eTest_NoExam:
                                        row["Amount"] = row2["Fee_NoExam"];
                                        break;

                                    default:
                                        row["Amount"] = row2["Fee_ClientPay"];
                                        break;
                                }

                                break;
                            }
                        }
                    }

                    // Badge charges only get summary text; amounts are not changed.
                    if (refowner == PrimaryKey.EOwner.eBadge)
                    {
                        foreach (DataRow row2 in polyTab.Rows)
                        {
                            if (reference == (long)row2["OwnerKey"])
                            {
                                row["ContractName"] = row2["ContractName"];

                                if (!row2.IsNull("BillingID"))
                                {
                                    row["BillingID"] = row2["BillingID"];
                                }

                                string template = "{0}\r\nTest Date:\t{1}\r\nExaminee:\t{2}, {3} {4}\r\nBadge:\t\t{5}\r\nContract:\t{6}";

                                string test = string.Format(template, row2["BadgeType"], ((DateTime)row2["TestDate"]).ToShortDateString(), row2["LastName"], row2["FirstName"], row2["MiddleName"], row2["BadgeNum"], row2["ContractName"]);

                                string department = null;
                                // The 'Sub' line names the contract's client when BillToSub is
                                // set, otherwise the alternate client; none omits the line.
                                if (Query.ExtractBool(row2, "BillToSub", false))
                                {
                                    department = row2["ClientName"] as string;
                                }
                                else
                                {
                                    department = row2["AltClient"] as string;
                                }

                                if (department != null)
                                    test += "\r\nSub:\t\t" + department;

                                row["Comments"] = test;
                                break;
                            }
                        }
                    }
                }
            }

            // query is closed only after all rows are processed.
            query.Close();
            box.Close();

            ReportProxy proxy = new ReportProxy("HQ.Badging.Charges", dt, inConnMgr, true, null, inDivKey);
            proxy.SetDataSource(dt);

            proxy.UseHeader = true;
            return proxy;
        }

        /// <summary>
        /// Collects charge reference keys by owner type and runs at most one bulk query per type; a
        /// type with no keys returns null.
        /// </summary>
        private static (DataTable, DataTable, DataTable) GetChargeData(ConnMgr inConnMgr, DataTable dt)
		{
			DataTable badgeTable = null;
			DataTable polyTab = null;
            DataTable schPolyTab = null;

            var tsKeys = new List<PrimaryKey>();
            var badgeKeys = new List<PrimaryKey>();
            var schpolyKeys = new List<PrimaryKey>();

            // For this set of charges get their associated details
            foreach (DataRow row in dt.Rows)
            {
                if (!row.IsNull("Reference"))
                {
                    var reference = new PrimaryKey(row, "Reference");
                    PrimaryKey.EOwner refowner = (PrimaryKey.EOwner)(int)row["RefOwner"];

                    // Other owner types are ignored.
                    switch (refowner)
                    {
                        case PrimaryKey.EOwner.eTestSeries:
                            tsKeys.Add(reference);
                            break;

                        case PrimaryKey.EOwner.eBadge:
                            badgeKeys.Add(reference);
                            break;
                        case PrimaryKey.EOwner.eSchPolygraph:
                            schpolyKeys.Add(reference);
                            break;
                    }
                }
            }

            // One Query is reused via Reset; the long timeout is set first, then each statement
            // sets 120 seconds.
            var query = new Query(inConnMgr, false);
            query.SetTimeout(1800);

            if (tsKeys.Count > 0)
            {
                // Test series details: contract, fees, examinee, top-level result, examiner,
                // location and the schedule's user reference for polygraph tests. Several
                // addresses or licenses can still give several rows per series; the report uses
                // the first.
                string sqlstr = 
                    "SELECT DISTINCT testseries.PK_Index AS OwnerKey, contracts.Name AS ContractName, contracts.BillingID, sites.Name AS LocName," +
                    "poly_auths.Fee_ClientPay, poly_auths.Fee_ClientNoShow, poly_auths.Fee_ClientCancel, poly_auths.Fee_SelfPay, poly_auths.Fee_NoExam," +
                    "employees.FirstName, employees.LastName, employees.MiddleName,HQExaminer.FullName AS HQExaminerName,EmpExaminer.FirstName AS EmpExaminerFName, EmpExaminer.LastName AS EmpExaminerLName,"+
                    "testresults.TestDate, testtypes.Name AS TestType,tracker_tests.UserRef,addresses.Address, addresses.City, addresses.State, addresses.Zip,contracts.ReportLicenseType, licensetypes.Descr AS LicenseType, licenses.Num1 AS LicenseNum1 FROM testseries " +
                    "LEFT JOIN employees ON testseries.FK_Employees=employees.PK_Index LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index LEFT JOIN sites ON testseries.Location=sites.PK_Index LEFT JOIN addresses ON addresses.FK_Sites=sites.PK_Index LEFT JOIN licensetypes ON contracts.ReportLicenseType=licensetypes.PK_Index LEFT JOIN licenses ON licensetypes.PK_Index=licenses.FK_LicenseTypes AND licenses.FK_Employees=employees.PK_Index LEFT JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries AND testresults.ParentTest IS NULL LEFT JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index AND testtypes.`Type`=@PolygraphType LEFT JOIN tracker_tests ON tracker_tests.FK_Schedule=sch_polygraph.PK_INdex LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index LEFT JOIN users AS HQExaminer ON testexaminers.FK_Users=HQExaminer.PK_Index LEFT JOIN employees AS EmpExaminer ON EmpExaminer.PK_Index=testexaminers.FK_Employees WHERE testseries.PK_Index IN " + PrimaryKey.BuildList(tsKeys, false);

                query.Reset(sqlstr);
                query.SetTimeout(120);
                query.AddInputParameter("@PolygraphType", (int)Tests.ETestTypes.ePolygraph);
                badgeTable = query.Run();
            }


            if (schpolyKeys.Count > 0)
            {
                // Scheduled polygraph details use the schedule's own names and date, adding the
                // employee's names when linked.
                string sqlstr = 
                    "SELECT DISTINCT sch_polygraph.PK_Index AS OwnerKey, contracts.Name AS ContractName, contracts.BillingID, sites.Name AS LocName," +
                    "poly_auths.Fee_ClientPay, poly_auths.Fee_ClientNoShow, poly_auths.Fee_ClientCancel, poly_auths.Fee_SelfPay, poly_auths.Fee_NoExam," +
                    "sch_polygraph.FirstName, sch_polygraph.LastName, '' AS MiddleName,employees.FirstName AS EmpFirstName, employees.LastName AS EmpLastName, employees.MiddleName AS EmpMiddleName,HQExaminer.FullName AS HQExaminerName,sch_polygraph.FK_Employees, EmpExaminer.FirstName AS EmpExaminerFName, EmpExaminer.LastName AS EmpExaminerLName,"+
                    "sch_polygraph.DateTime AS TestDate, testtypes.Name AS TestType,tracker_tests.UserRef,addresses.Address, addresses.City, addresses.State, addresses.Zip,contracts.ReportLicenseType, licensetypes.Descr AS LicenseType, licenses.Num1 AS LicenseNum1 FROM sch_polygraph " +
                    "LEFT JOIN employees ON sch_polygraph.FK_Employees=employees.PK_Index LEFT JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index LEFT JOIN sites ON sch_polygraph.Location=sites.PK_Index LEFT JOIN addresses ON addresses.FK_Sites=sites.PK_Index LEFT JOIN licensetypes ON contracts.ReportLicenseType=licensetypes.PK_Index LEFT JOIN licenses ON licensetypes.PK_Index=licenses.FK_LicenseTypes AND licenses.FK_Employees=employees.PK_Index LEFT JOIN testtypes ON sch_polygraph.FK_TestTypes=testtypes.PK_Index LEFT JOIN tracker_tests ON tracker_tests.FK_Schedule=sch_polygraph.PK_INdex LEFT JOIN testexaminers ON sch_polygraph.Examiner=testexaminers.PK_Index LEFT JOIN users AS HQExaminer ON testexaminers.FK_Users=HQExaminer.PK_Index LEFT JOIN employees AS EmpExaminer ON EmpExaminer.PK_Index=testexaminers.FK_Employees WHERE sch_polygraph.PK_Index IN " + PrimaryKey.BuildList(schpolyKeys, false);

                query.Reset(sqlstr);
                query.SetTimeout(120);
                schPolyTab = query.Run();
            }

            if (badgeKeys.Count > 0)
            {
                // Badge details: number, type, top-level test date, examinee, and contract and
                // clients from the badge's client authorization.
                string sqlstr = "SELECT badges.PK_Index AS OwnerKey, badges.BadgeNum, badgetypes.Descr AS BadgeType, testresults.TestDate,employees.FirstName, employees.LastName, employees.MiddleName,badges.FK_AltClient, badge_clientauth.BillToSub,contracts.Name AS ContractName, contracts.BillingID, clients.Name AS ClientName, AltClient.Name AS AltClient FROM badges " +
                    "LEFT JOIN employees ON badges.FK_Employees=employees.PK_index LEFT JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index LEFT JOIN testseries ON badges.FK_Tests=testseries.PK_Index LEFT JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries AND testresults.ParentTest IS NULL LEFT JOIN badge_clientauth ON badges.FK_ClientAuth=badge_clientauth.PK_Index LEFT JOIN contracts ON badge_clientauth.FK_Contracts=contracts.PK_Index LEFT JOIN clients ON clients.PK_Index=contracts.FK_Clients LEFT JOIN clients AS AltClient ON AltClient.PK_Index=badges.FK_AltClient WHERE badges.PK_Index IN " + PrimaryKey.BuildList(badgeKeys, false);
                query.Reset(sqlstr);
                query.SetTimeout(120);
                polyTab = query.Run();
            }

            query.Close();
            return (badgeTable, polyTab, schPolyTab);
        }

        /// <summary>
        /// Usefull to import payment data from Access to MySql
        /// </summary>
        /// <param name="inConnMgr"></param>
        static private void ImportPaymentData(ConnMgr inConnMgr)
        {
            // Reads 'expdata.txt' from the working directory and updates existing payments from
            // it; no file means nothing happens.
            System.IO.FileInfo fi = new System.IO.FileInfo("expdata.txt");
            if (!fi.Exists)
                return;

            string sqlstr = "UPDATE payments SET PK_Modified=@PK_Modified, PK_User=@PK_User, Type=@Type,Amount=@Amount, FK_Charges=@FK_Charges, CheckNo=@CheckNo, Comments=@Comments, DatePaid=@DatePaid WHERE PK_Index=@PK_Index";

            NonQuery nonQuery = new NonQuery(inConnMgr, false);

            System.IO.StreamReader sr = fi.OpenText();
            // The first line is read and discarded as a header.
            string L = sr.ReadLine();
            while (!sr.EndOfStream)
            {
                L = sr.ReadLine();

                // Tab-separated fields: key, modified time, user, type, amount, charge key, check
                // number, comments, paid date; times are parsed with the current culture.
                string[] rec = L.Split(new char[] { '\t' });

                DateTime modTime = DateTime.Parse(rec[1]);
                DateTime paidTime = DateTime.Parse(rec[8]);

                // One NonQuery is reset for each line.
                nonQuery.Reset(sqlstr);
                nonQuery.AddInputParameter("@PK_Index", rec[0]);
                nonQuery.AddInputParameter("@PK_Modified", modTime);
                nonQuery.AddInputParameter("@PK_User", rec[2]);
                nonQuery.AddInputParameter("@Type", rec[3]);
                nonQuery.AddInputParameter("@Amount", rec[4]);
                nonQuery.AddInputParameter("@FK_Charges", rec[5]);
                nonQuery.AddInputParameter("@CheckNo", rec[6]);
                nonQuery.AddInputParameter("@Comments", rec[7]);
                nonQuery.AddInputParameter("@DatePaid", paidTime);

                nonQuery.Run();
            }

            nonQuery.Close();

            sr.Close();
        }

        /// <summary>
        /// Moves rows from testfiles into documents one at a time, highest key first: each pass
        /// copies one row, owned by the employee and test series, then deletes it, until none
        /// remain.
        /// </summary>
        static public void ChangeTestFilesToDocuments(ConnMgr inConnMgr)
        {
            int count = 0;

            // Any exception silently ends the move; rows already moved stay moved and count is not
            // reported.
            try
            {
                // LIMIT 1 with a descending key makes each pass handle exactly one row.
                string nextstr = "SELECT testfiles.*, testseries.FK_Employees FROM testfiles LEFT JOIN testseries ON testfiles.FK_TestSeries=testseries.PK_Index ORDER BY testfiles.PK_Index DESC LIMIT 1";

                Query nextdoc = new Query(inConnMgr, nextstr, "testfiles");
                NonQuery nq = new NonQuery(inConnMgr);

                while (true)
                {
                    // The query is reset with the connection manager each pass and gets a
                    // 240-second connection timeout.
                    nextdoc.Reset(nextstr, inConnMgr);
                    nextdoc.GetConnection().SetConnectionTimeout(240);
                    DataTable dt = nextdoc.Run();

                    if (dt.Rows.Count == 0)
                        break;

                    string delstr = "DELETE FROM testfiles WHERE " + PrimaryKey.WhereClause;

                    string insstr = "INSERT INTO documents SET FileName=@FileName, Descr=@Descr, Deprecated=@Deprecated,FileDate=@FileDate, FileData=@FileData, FK_Employees=@FK_Employees, FK_TestSeries=@FK_TestSeries,FK_DocTypes=@FK_DocTypes, Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key";

                    foreach (DataRow row in dt.Rows)
                    {
                        count++;

                        nq.Reset(insstr);
                        nq.GetConnection().SetConnectionTimeout(120);

                        nq.AddInputParameter("@FileName", row["Filename"]);
                        nq.AddInputParameter("@Descr", row["Descr"]);
                        nq.AddInputParameter("@Deprecated", false);
                        nq.AddInputParameter("@FileDate", row["FileDate"]);
                        nq.AddInputParameter("@FileData", row["Data"]);
                        nq.AddInputParameter("@FK_Employees", row["FK_Employees"]);
                        nq.AddInputParameter("@FK_TestSeries", row["FK_TestSeries"]);
                        // The document type number is fixed; Owner is the employee and Owner2 the
                        // test series.
                        nq.AddInputParameter("@FK_DocTypes", (int)26);
                        nq.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
                        nq.AddInputParameter("@OwnerKey", row["FK_Employees"]);
                        nq.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eTestSeries);
                        nq.AddInputParameter("@Owner2Key", row["FK_TestSeries"]);
                        nq.Run();

                        // The testfiles row is deleted right after its copy is inserted, so the
                        // next pass finds the next highest key.
                        nq.Reset(delstr);
                        nq.AddInputParameter("@PK_Index", row["PK_Index"]);
                        nq.Run();
                    }
                }

                nextdoc.Close();
                nq.Close();
            }
            catch
            {
            }
        }
    }
}
