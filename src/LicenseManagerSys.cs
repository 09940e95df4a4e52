/*
 * Keeps license-manager records for employees in the lm_emps table, with their fee lines in
 * lm_fees, and fills those records in automatically. A record starts in AddEmployee with Setup
 * status; AutoSetupFromClass or AutoSetupFromLicense then work out the license type, current
 * license, expiry category, transaction type, required checklist, class and citizenship, mark it
 * Pending, call Save and then call ComputeFees. ComputeFees deletes the stored fees, rebuilds the
 * Fees list and FeeTotal, and saves again so that Save inserts every fee that has no Key. GetInfo
 * reads a record back with its fees, while SetStatus, CompletePSB50 and OpenPSB50 change its
 * status, and adding, removing or completing a record saves an ActionSys event for the employee.
 */
using System;
using System.Collections.Generic;
using System.Data;

using HQ.ActionSys;

namespace HQ
{
	public static class LicenseManagerSys
	{
		/// <summary>
		/// Record status stored in lm_emps.Status; it is written as an int but GetInfo unboxes it
		/// as a byte, so every value must fit in a byte.
		/// </summary>
		public enum EEmpStatus
		{
			eSetup = 0,
			ePending = 1,
			eReady = 10,
			eComplete = 20
		}

		/// <summary>
		/// Maps a record status to its localized display text; a value outside the enum yields the
		/// literal "&lt;Unknown&gt;".
		/// </summary>
		public static string Status(EEmpStatus inStatus)
		{
			switch (inStatus)
			{
				case EEmpStatus.eSetup:
					return EmployeeLocalization.s_LMSetup;

				case EEmpStatus.ePending:
					return EmployeeLocalization.s_LMPending;

				case EEmpStatus.eReady:
					return EmployeeLocalization.s_LMReady;

				case EEmpStatus.eComplete:
					return EmployeeLocalization.s_LMComplete;

				default:
					return "<Unknown>";
			}
		}

		/// <summary>
		/// Writes only the Status column of the record chosen by inLMKey; it saves no event and
		/// leaves PSB50 and the other columns unchanged.
		/// </summary>
		public static void SetStatus(ConnMgr inConnMgr, PrimaryKey inLMKey, EEmpStatus inStatus)
		{
			string sWhere = $"UPDATE lm_emps SET Status=@Status WHERE {PrimaryKey.WhereClause}";

			NonQuery qUpdate;
			qUpdate = new NonQuery(inConnMgr, sWhere);
			inLMKey.AddWhereParms(qUpdate);
			qUpdate.AddInputParameter("@Status", (int)inStatus);

			qUpdate.Run();
			qUpdate.Close();
		}

		/// <summary>
		/// Marks the record Complete, stamps PSB50 with the current local time and, for non-comm
		/// and comm license types only, saves a PSB50-prepared event against the employee with the
		/// record as foreign key.
		/// </summary>
		public static void CompletePSB50(ConnMgr inConnMgr, PrimaryKey inLMKey)
		{
			// The row is read before the update so the employee and license type are at hand for
			// the event; if the key does not match exactly one row, nothing is written.
			var qStatus = new Query(inConnMgr, $"SELECT FK_Employees, Status, FK_LicenseTypes FROM lm_emps WHERE {PrimaryKey.WhereClause}", "lm_emps", false);
			inLMKey.AddWhereParms(qStatus);
			DataTable dtStatus = qStatus.Run();
			qStatus.Close();
			if (dtStatus.Rows.Count != 1)
				{ return; }

			string sWhere = $"UPDATE lm_emps SET Status=@Status, PSB50=@PSB50 WHERE {PrimaryKey.WhereClause}";

			NonQuery qUpdate = new NonQuery(inConnMgr, sWhere);
			inLMKey.AddWhereParms(qUpdate);
			qUpdate.AddInputParameter("@PSB50", DateTime.Now);
			qUpdate.AddInputParameter("@Status", (int)EEmpStatus.eComplete);

			qUpdate.Run();
			qUpdate.Close();

			// FK_LicenseTypes is unboxed as a long, so it must be non-null here; a sales license,
			// or any other type, leaves event_ as eUnknown and no event is saved.
			ELicenseTypeKeys eLicType = (ELicenseTypeKeys)(long)dtStatus.Rows[0]["FK_LicenseTypes"];
			var empKey = new PrimaryKey(dtStatus.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
			Employee.EEvents event_ = Employee.EEvents.eUnknown;
			switch (eLicType)
			{
				case ELicenseTypeKeys.eNonCommLicense:
					event_ = Employee.EEvents.ePSB50Prepared_NonComm;
					break;

				case ELicenseTypeKeys.eCommLicense:
					event_ = Employee.EEvents.ePSB50Prepared_Comm;
					break;
			}

			if (event_ != Employee.EEvents.eUnknown)
			{
				var hEvent = new HQ.ActionSys.Event(event_, empKey);
				hEvent.SetForeignKey(inLMKey, PrimaryKey.EOwner.eLMEmp);
				hEvent.Save(inConnMgr);
			}
		}

		/// <summary>
		/// Reopens a record: Status goes back to Pending and PSB50 is written with a null value,
		/// undoing what CompletePSB50 set; no event is saved.
		/// </summary>
		public static void OpenPSB50(ConnMgr inConnMgr, PrimaryKey inLMKey)
		{
			string sWhere = $"UPDATE lm_emps SET Status=@Status, PSB50=@PSB50 WHERE {PrimaryKey.WhereClause}";
			NonQuery qUpdate = new NonQuery(inConnMgr, sWhere);
			inLMKey.AddWhereParms(qUpdate);
			((QueryBase)qUpdate).AddInputParameter("@PSB50", (PrimaryKey)null);
			qUpdate.AddInputParameter("@Status", (int)EEmpStatus.ePending);
			qUpdate.Run();
			qUpdate.Close();
		}

		/// <summary>
		/// Kind of license transaction, stored as an int in lm_emps.Transaction; it selects both
		/// the application fee and the checklist rules.
		/// </summary>
		public enum ETransactionType
		{
			eUnknown = 0,
			eOriginal = 1,
			eRenewal = 2,
			eUpdate = 3,
			eDuplicate = 4,
			eOther = 10
		}

		/// <summary>
		/// Maps a transaction type to its localized display text, with "&lt;Unknown&gt;" for any
		/// value not listed.
		/// </summary>
		public static string Transaction(ETransactionType inType)
		{
			switch (inType)
			{
				case ETransactionType.eUnknown:
					return EmployeeLocalization.s_TTUnknown;

				case ETransactionType.eOriginal:
					return EmployeeLocalization.s_TTOriginal;

				case ETransactionType.eRenewal:
					return EmployeeLocalization.s_TTRenewal;

				case ETransactionType.eUpdate:
					return EmployeeLocalization.s_TTUpdate;

				case ETransactionType.eDuplicate:
					return EmployeeLocalization.s_TTDup;

				case ETransactionType.eOther:
					return EmployeeLocalization.s_TTOther;

				default:
					return "<Unknown>";
			}
		}

		/// <summary>
		/// Bit flags stored as an int in the Checklist and ReqChecklist columns, so items combine
		/// with | and are removed with &amp; ~.
		/// </summary>
		[Flags]
		public enum EPSB50Checklist
		{
			ePayment = 0x0001,
			eFingerprints = 0x0002,
			eCertificates = 0x0004,
			eDD214 = 0x0008,
			eWorkAuth = 0x0010,
			eAuthorizations = 0x0020,
			eSupportDocs = 0x0040,
			eTOPSEmpVerified = 0x0080,
			eActivationLink = 0x0100,
			eTOPSFailed = 0x0200,
			ePSBForm = 0x0400,
			eAltPayment = 0x0800,
			eEmployeeTOPS = 0x1000,
			ePSP16 = 0x2000,
			/// <summary>
			/// Starting required set for every auto-setup: 0x0001 | 0x0004 | 0x0010 | 0x0400 gives
			/// 0x0415.
			/// </summary>
			eDefRequired = ePayment | eCertificates | eWorkAuth | ePSBForm
		}

		public enum EFormType
		{
			ePSB50 = 0
		}

		/// <summary>
		/// In-memory copy of one lm_emps row plus POB, Classification and Status read from the
		/// joined employees row; Save writes most lm_emps fields but not those employee fields,
		/// DivisionKey, DateAdded, FingerprintsOnly or PSB50Prepared.
		/// </summary>
		public class EmpInfo
		{
			public PrimaryKey EmployeeKey { get; set; }
			public PrimaryKey DivisionKey { get; set; }
			public PrimaryKey LMKey { get; set; }
			public string POB { get; set; }
			public Employee.EClassification Classification { get; set; }
			public Employee.EStatus Status { get; set; }
			public DateTime DateAdded { get; set; }
			public PrimaryKey LicenseTypeKey { get; set; }
			public EEmpStatus EmpStatus { get; set; }
			public ETransactionType Transaction { get; set; }
			public bool FingerprintsOnly { get; set; }
			public PrimaryKey ClassKey { get; set; }
			public PrimaryKey LicenseKey { get; set; }
			public DateTime? LicExp { get; set; }
			public int LicExpCat { get; set; }
			public bool USCitizen { get; set; }
			public DateTime? CheckReceived { get; set; }
			public DateTime? CheckRequested { get; set; }
			public string CheckNum { get; set; }
			public EPSB50Checklist Checklist { get; set; }
			public EPSB50Checklist ReqChecklist { get; set; }
			public DateTime? PSB50Prepared { get; set; }

			public decimal FeeTotal { get; set; }
			/// <summary>
			/// May be null when GetInfo found no fee rows; ComputeFees always leaves it non-null.
			/// </summary>
			public List<CFee> Fees { get; set; }

			/// <summary>
			/// Same as calling LicenseManagerSys.Save on this object, so LMKey must already be set.
			/// </summary>
			public void Save(ConnMgr inConnMgr)
			{
				LicenseManagerSys.Save(inConnMgr, this);
			}
		}

		/// <summary>
		/// One fee line; a null Key means the line is not yet in lm_fees, and Save inserts only
		/// such lines.
		/// </summary>
		public class CFee
		{
			public PrimaryKey Key { get; set; }
			public string FeeName { get; set; }
			public decimal Amount { get; set; }
			public PrimaryKey DeductionCode { get; set; }

			public CFee(string inName, decimal inAmount, PrimaryKey inDedCode)
			{
				FeeName = inName;
				Amount = inAmount;
				DeductionCode = inDedCode;
			}
		}

		/// <summary>
		/// With inAllowDuplicates false, an existing record of this employee still in Setup status
		/// is returned, via GetInfo, instead of inserting a new one; records in any other status do
		/// not count as duplicates.
		/// </summary>
		public static EmpInfo AddEmployee(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inDivisionKey, bool inAllowDuplicates)
		{
			if (!inAllowDuplicates)
			{
				var qLMExist = new Query(inConnMgr, "SELECT PK_Index FROM lm_emps WHERE FK_Employees=@FK_Employees AND Status=@Status", "lm_emps", false);
				qLMExist.AddInputParameter("@FK_Employees", inEmployeeKey);
				qLMExist.AddInputParameter("@Status", (int)EEmpStatus.eSetup);
				DataTable dt = qLMExist.Run();
				qLMExist.Close();

				if (dt.Rows.Count > 0)
					{ return GetInfo(inConnMgr, new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown)); }
			}


			// The new record starts in Setup with USCitizen true; the same values go into the
			// insert below so the returned object matches the stored row.
			EmpInfo info = new EmpInfo();
			info.EmployeeKey = inEmployeeKey;
			info.DivisionKey = inDivisionKey;
            info.EmpStatus = EEmpStatus.eSetup;
			info.USCitizen = true;


			var sql = "INSERT lm_emps SET FK_Employees=@FK_Employees, Status=@Status, FK_Divisions=@FK_Divisions, DateAdded=@DateAdded, USCitizen=@USCitizen";
			var iQuery = new NonQuery(inConnMgr, sql);

			iQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
			iQuery.AddInputParameter("@FK_Divisions", inDivisionKey);
			iQuery.AddInputParameter("@Status", (int)info.EmpStatus);
			iQuery.AddInputParameter("@DateAdded", DateTime.Now);
			iQuery.AddInputParameter("@USCitizen", info.USCitizen);
			// The key of the inserted row becomes LMKey and is used as the foreign key of the
			// added event.
			info.LMKey = iQuery.Run((PrimaryKey)null);
			iQuery.Close();

			var hEvent = new ActionSys.Event(Employee.EEvents.eLMEmployeeAdded, inEmployeeKey);
			hEvent.SetForeignKey(info.LMKey, PrimaryKey.EOwner.eLMEmp);
			hEvent.Save(inConnMgr);

			return info;
		}

		/// <summary>
		/// Deletes every lm_emps row of the employee, whatever its status, then saves a removed
		/// event with no foreign key.
		/// </summary>
		public static void RemoveEmployee(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			var sql = "DELETE FROM lm_emps WHERE FK_Employees=@FK_Employees";
			var iQuery = new NonQuery(inConnMgr, sql);
			iQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
			iQuery.Exec();
			iQuery.Close();

			var hEvent = new ActionSys.Event(Employee.EEvents.eLMEmployeeRemoved, inEmployeeKey);
			hEvent.Save(inConnMgr);
		}

		/// <summary>
		/// Deletes the single record chosen by LMKey and then its fee rows in lm_fees, and saves a
		/// removed event against EmployeeKey.
		/// </summary>
		public static void RemoveEmployee(ConnMgr inConnMgr, EmpInfo inEmpInfo)
		{
			var sql = $"DELETE FROM lm_emps WHERE {PrimaryKey.WhereClause}";
			var iQuery = new NonQuery(inConnMgr, sql);
			inEmpInfo.LMKey.AddWhereParms(iQuery);
			iQuery.Exec();

			sql = "DELETE FROM lm_fees WHERE FK_LMEmps=@FK_LMEmps";
			// The same query object is reused for the second statement, reset with the lm_fees
			// delete before its parameter is added.
			iQuery.Reset(sql);
			iQuery.AddInputParameter("@FK_LMEmps", inEmpInfo.LMKey);
			iQuery.Run();
			iQuery.Close();

			var hEvent = new ActionSys.Event(Employee.EEvents.eLMEmployeeRemoved, inEmpInfo.EmployeeKey);
			hEvent.Save(inConnMgr);
		}

		/// <summary>
		/// Returns the record's license type key, or null when inLMKey does not match exactly one
		/// row.
		/// </summary>
		public static PrimaryKey GetLicenseType(ConnMgr inConnMgr, PrimaryKey inLMKey)
		{
			var sql = $"SELECT FK_LicenseTypes FROM lm_emps WHERE {PrimaryKey.WhereClause}";
			var qSelect = new Query(inConnMgr, sql, "lm_emps", false);
			inLMKey.AddWhereParms(qSelect);
			DataTable dt = qSelect.Run();
			qSelect.Close();

			if (dt.Rows.Count != 1)
				{ return null; }

			return new PrimaryKey(dt.Rows[0], "FK_LicenseTypes", PrimaryKey.EOwner.eUnknown);
		}

		/// <returns>EmpInfo or null if not found</returns>
		public static EmpInfo GetCurrentInfo(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, ELicenseTypeKeys inLicenseType)
		{
			// Picks the newest record by DateAdded for this employee and license type, in any
			// status, and loads it through GetInfo; returns null if none exists.
			var qSelect = new Query(inConnMgr, "SELECT PK_Index FROM lm_emps WHERE FK_Employees=@FK_Employees"
				+ " AND FK_LicenseTypes=@FK_LicenseTypes ORDER BY DateAdded DESC", "lm_emps", false);
			qSelect.AddInputParameter("@FK_Employees", inEmployeeKey);
			qSelect.AddInputParameter("@FK_LicenseTypes", (int)inLicenseType);
			DataTable dt = qSelect.Run();
			qSelect.Close();

			if (dt.Rows.Count == 0)
				{ return null; }

			return GetInfo(inConnMgr, new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown));
		}


		/// <summary>
		/// Loads one record joined with its employee row and then loads its fees; returns null
		/// unless the key matches exactly one row.
		/// </summary>
		public static EmpInfo GetInfo(ConnMgr inConnMgr, PrimaryKey inLMKey)
		{
			var sql = "SELECT lm_emps.*, employees.POB, employees.Classification, employees.Status AS EmpStatus FROM lm_emps LEFT JOIN employees ON lm_emps.FK_Employees=employees.PK_Index" +
				$" WHERE lm_emps.{PrimaryKey.WhereClause}";
			var qSelect = new Query(inConnMgr, sql, "lm_emps", false);
			inLMKey.AddWhereParms(qSelect);
			DataTable dt = qSelect.Run();
			qSelect.Close();

			if (dt.Rows.Count != 1)
				{ return null; }

			DataRow r = dt.Rows[0];
			EmpInfo info = new EmpInfo();
			info.EmployeeKey = new PrimaryKey(r, "FK_Employees", PrimaryKey.EOwner.eUnknown);
			info.DivisionKey = new PrimaryKey(r, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
			info.LMKey = inLMKey;
			info.POB = r["POB"] as string;
			// These casts unbox, so each column must come back with exactly the CLR type used here
			// (long, byte, int, DateTime, float), and a DBNull in any of them throws.
			info.Classification = (Employee.EClassification)(long)r["Classification"];

			info.Status = (Employee.EStatus)(long)r["EmpStatus"];
			info.DateAdded = (DateTime)r["DateAdded"];
			if (!r.IsNull("FK_LicenseTypes"))
				{ info.LicenseTypeKey = new PrimaryKey(r, "FK_LicenseTypes", PrimaryKey.EOwner.eUnknown); }
			info.EmpStatus = (EEmpStatus)((byte)r["Status"]);
			info.Transaction = (LicenseManagerSys.ETransactionType)((int)r["Transaction"]);
			if (!r.IsNull("FK_Class"))
				{ info.ClassKey = new PrimaryKey(r, "FK_Class", PrimaryKey.EOwner.eUnknown); }
			if (!r.IsNull("FK_License"))
				{ info.LicenseKey = new PrimaryKey(r, "FK_License", PrimaryKey.EOwner.eUnknown); }

			info.LicExpCat = (int)r["LicExpCat"];
			if (!r.IsNull("LicExp"))
				{ info.LicExp = (DateTime)r["LicExp"]; }

			info.FingerprintsOnly = Query.ExtractBool(r, "FingerprintsOnly", false);
			info.USCitizen = Query.ExtractBool(r, "USCitizen", false);
			info.CheckNum = r["CheckNumber"] as string;
			if (!r.IsNull("CheckReceived"))
				{ info.CheckReceived = (DateTime)r["CheckReceived"]; }
			if (!r.IsNull("CheckRequested"))
				{ info.CheckRequested = (DateTime)r["CheckRequested"]; }
			if (!r.IsNull("PSB50"))
				{ info.PSB50Prepared = (DateTime)r["PSB50"]; }
			info.Checklist = (EPSB50Checklist)((int)r["Checklist"]);
			info.ReqChecklist = (EPSB50Checklist)((int)r["ReqChecklist"]);
			// eAuthorizations is always dropped from the loaded required checklist, even if
			// stored; the stored value keeps the bit until the next Save.
			if ((info.ReqChecklist & EPSB50Checklist.eAuthorizations) != 0)
				{ info.ReqChecklist = info.ReqChecklist & (~EPSB50Checklist.eAuthorizations); }

			// FeeTotal is read as a float and widened to decimal, so stored totals carry float
			// precision.
			info.FeeTotal = (decimal)(float)r["FeeTotal"];
			LoadFees(inConnMgr, info);

			return info;
		}

		/// <summary>
		/// Replaces the Fees list with the rows in lm_fees for LMKey; when there are none, an
		/// existing list is left empty and a null list stays null.
		/// </summary>
		public static void LoadFees(ConnMgr inConnMgr, EmpInfo inEmpInfo)
		{
			if (inEmpInfo.Fees != null)
				{ inEmpInfo.Fees.Clear(); }

			var sql = "SELECT * FROM lm_fees WHERE FK_LMEmps=@FK_LMEmps";
			var qFees = new Query(inConnMgr, sql, "lm_fees", false);
			qFees.AddInputParameter("@FK_LMEmps", inEmpInfo.LMKey);
			DataTable dtFees = qFees.Run();
			qFees.Close();
			if (dtFees.Rows.Count == 0)
				{ return; }

			if (inEmpInfo.Fees == null)
				{ inEmpInfo.Fees = new List<CFee>(dtFees.Rows.Count); }

			foreach (DataRow r in dtFees.Rows)
			{
				var fee = new CFee(r["FeeName"] as string, (decimal)(float)r["Amount"], new PrimaryKey(r, "DedCode", PrimaryKey.EOwner.eUnknown));
				// Each loaded fee gets its row key, so a later Save will not insert it again.
				fee.Key = new PrimaryKey(r, PrimaryKey.EOwner.eUnknown);
				inEmpInfo.Fees.Add(fee);
			}
		}

		/// <summary>
		/// Rebuilds all fees for the record and saves them; does nothing when LMKey is null.
		/// Example: comm renewal with LicExpCat 4 and fingerprints required gives Fingerprints 25 +
		/// Comm Renewal 50 + Late Fee 50 + service 2 + pocket card 5 = 132.
		/// </summary>
		public static void ComputeFees(ConnMgr inConnMgr, EmpInfo inEmpInfo)
		{
			if (inEmpInfo.LMKey == null)
				{ return; }

			// first remove all the fees from the database
			string sql = "DELETE FROM lm_fees WHERE FK_LMEmps=@FK_LMEmps";
			// Deleting first and clearing the list means every fee built below has a null Key, so
			// the Save at the end inserts all of them and no old line is left behind.
			NonQuery iQuery = new NonQuery(inConnMgr, sql);
			iQuery.AddInputParameter("@FK_LMEmps", inEmpInfo.LMKey);
			iQuery.Exec();
			iQuery.Close();

			CFee fee;
			decimal total = 0;

			inEmpInfo.FeeTotal = 0;
			if (inEmpInfo.Fees != null)
				{ inEmpInfo.Fees.Clear(); }
			if (inEmpInfo.Fees == null)
				{ inEmpInfo.Fees = new List<CFee>(); }

			// If the checklist says they need fingerprints, charge the fingerprint fee
			if ((inEmpInfo.ReqChecklist & EPSB50Checklist.eFingerprints) != 0)
			{
				fee = new CFee("Fingerprints", 25, new PrimaryKey(8L, PrimaryKey.EOwner.eUnknown));
				inEmpInfo.Fees.Add(fee);
				total += fee.Amount;
			}

			// if the fingerprint only then we're done
			if (inEmpInfo.FingerprintsOnly)
			{
				// Fingerprint-only records carry at most the fingerprint fee: 25, or 0 when
				// fingerprints are not required, with no service or pocket card fee.
				inEmpInfo.FeeTotal = total;
				Save(inConnMgr, inEmpInfo);
				return;
			}

			// The service and pocket card fees are created up front so the transaction switch can
			// change or drop them before they are added at the end.
			var svcFee = new CFee("PSB Service Fee", 2, new PrimaryKey(11L, PrimaryKey.EOwner.eUnknown));
			CFee pocketCardFee = new CFee("PSB Pocket Card Fee", 5, new PrimaryKey(11L, PrimaryKey.EOwner.eUnknown));
			decimal dThisFee = 0;
			string sFeeName = "";

			ELicenseTypeKeys eType = 0;
			// Without a license type key, eType stays 0, so neither the application fee nor the
			// late fee applies, but the service and pocket card fees still do.
			if (inEmpInfo.LicenseTypeKey != null)
			{
				eType = (ELicenseTypeKeys)(long)inEmpInfo.LicenseTypeKey.Index;
				switch (inEmpInfo.Transaction)
				{
					case ETransactionType.eOriginal:
						switch (eType)
						{
							case ELicenseTypeKeys.eSalesLicense:
								dThisFee = 28;
								sFeeName = "Sales Application";
								break;

							case ELicenseTypeKeys.eNonCommLicense:
								dThisFee = 30;
								sFeeName = "Non-Comm Application";
								break;

							case ELicenseTypeKeys.eCommLicense:
								dThisFee = 50;
								sFeeName = "Comm Application";
								break;
						}
						break;

					case ETransactionType.eRenewal:
						switch (eType)
						{
							case ELicenseTypeKeys.eSalesLicense:
								dThisFee = 28;
								sFeeName = "Sales Renewal";
								break;

							case ELicenseTypeKeys.eNonCommLicense:
								dThisFee = 30;
								sFeeName = "Non-Comm Renewal";
								break;

							case ELicenseTypeKeys.eCommLicense:
								dThisFee = 50;
								sFeeName = "Comm Renewal";
								break;
						}
						break;

					case ETransactionType.eUpdate:
						// Update transactions drop the pocket card fee.
						pocketCardFee = null;
						switch (eType)
						{
							case ELicenseTypeKeys.eSalesLicense:
								dThisFee = 15;
								sFeeName = "Sales Update";
								svcFee.Amount = 2;
								break;

							case ELicenseTypeKeys.eNonCommLicense:
								dThisFee = 15;
								sFeeName = "Non-Comm Update";
								svcFee.Amount = 2;
								break;

							case ELicenseTypeKeys.eCommLicense:
								dThisFee = 15;
								sFeeName = "Comm Update";
								svcFee.Amount = 2;
								break;
						}
						break;

					case ETransactionType.eDuplicate:
						switch (eType)
						{
							case ELicenseTypeKeys.eSalesLicense:
								dThisFee = 10;
								sFeeName = "Sales Duplicate Card";
								break;

							case ELicenseTypeKeys.eNonCommLicense:
								dThisFee = 10;
								sFeeName = "Non-Comm Duplicate Card";
								break;

							case ELicenseTypeKeys.eCommLicense:
								dThisFee = 10;
								sFeeName = "Comm Duplicate Card";
								break;
						}
						break;
				}

				// A transaction or license type not listed leaves dThisFee at 0, so no application
				// fee line is added.
				if (dThisFee > 0)
				{
					fee = new CFee(sFeeName, dThisFee, new PrimaryKey(11L, PrimaryKey.EOwner.eUnknown));
					inEmpInfo.Fees.Add(fee);
					total += fee.Amount;
				}
			}

			dThisFee = 0;
			sFeeName = "";
			// The late fee uses the LicExpCat set by AutoSetupFromLicense: category 0 or 1 adds
			// nothing; sales and non-comm pay 15 for categories 2 to 3 and 30 for 4 to 6; comm
			// pays 25 and 50.
			if (inEmpInfo.Transaction == ETransactionType.eRenewal)
			{
				switch (eType)
				{
					case ELicenseTypeKeys.eSalesLicense:
						switch (inEmpInfo.LicExpCat)
						{
							case 1:// lic is not expired yet
								dThisFee = 0;
								break;

							case 2:	// expired less than 60 days ago
								dThisFee = 15;
								break;

							case 3:	// expired less than 90 days ago
								dThisFee = 15;
								break;

							case 4:	// expired less than 180 days ago
								dThisFee = 30;
								break;

							case 5:	// expired less than 365 days ago
								dThisFee = 30;
								break;

							case 6:	// expired 365 days ago or more
								dThisFee = 30;
								break;
						}
						break;

					case ELicenseTypeKeys.eNonCommLicense:
						switch (inEmpInfo.LicExpCat)
						{
							case 1:// lic is not expired yet
								dThisFee = 0;
								break;

							case 2:	// expired less than 60 days ago
								dThisFee = 15;
								break;

							case 3:	// expired less than 90 days ago
								dThisFee = 15;
								break;

							case 4:	// expired less than 180 days ago
								dThisFee = 30;
								break;

							case 5:	// expired less than 365 days ago
								dThisFee = 30;
								break;

							case 6:	// expired 365 days ago or more
								dThisFee = 30;
								break;
						}
						break;

					case ELicenseTypeKeys.eCommLicense:
						switch (inEmpInfo.LicExpCat)
						{
							case 1:// lic is not expired yet
								dThisFee = 0;
								break;

							case 2:	// expired less than 60 days ago
								dThisFee = 25;
								break;

							case 3:	// expired less than 90 days ago
								dThisFee = 25;
								break;

							case 4:	// expired less than 180 days ago
								dThisFee = 50;
								break;

							case 5:	// expired less than 365 days ago
								dThisFee = 50;
								break;

							case 6:	// expired 365 days ago or more
								dThisFee = 50;
								break;
						}
						break;

					default:
						break;
				}

				sFeeName = "Late Fee";
				if (dThisFee > 0)
				{
					fee = new CFee(sFeeName, dThisFee, new PrimaryKey(11L, PrimaryKey.EOwner.eUnknown));
					inEmpInfo.Fees.Add(fee);
					total += fee.Amount;
				}
			}

			if (svcFee != null)
			{
				inEmpInfo.Fees.Add(svcFee);
				total += svcFee.Amount;
			}

			if (pocketCardFee != null)
			{
				// The pocket card fee is charged only when the server value UsePSBPocketCardFee
				// compares equal to the exact string TRUE.
				if (inConnMgr.GetServerValue("UsePSBPocketCardFee", "TRUE", false).CompareTo("TRUE") == 0)
				{
					inEmpInfo.Fees.Add(pocketCardFee);
					total += pocketCardFee.Amount;
				}
			}

			inEmpInfo.FeeTotal = total;

			// This save writes FeeTotal and inserts every fee built above.
			Save(inConnMgr, inEmpInfo);
		}

		/// <summary>
		/// Sets ClassKey and then runs AutoSetupFromLicense with the license type of the class's
		/// class type; if the class does not match exactly one row, it returns after setting
		/// ClassKey in memory only.
		/// </summary>
		public static void AutoSetupFromClass(ConnMgr inConnMgr, EmpInfo inEmpInfo, PrimaryKey inClassKey)
		{
			inEmpInfo.ClassKey = inClassKey;

			// get the license type
			var sql = "SELECT FK_LicenseTypes FROM aca_classes INNER JOIN aca_classtypes ON aca_classes.FK_ClassTypes=aca_classtypes.PK_Index WHERE aca_classes." + PrimaryKey.WhereClause;
			var qSelect = new Query(inConnMgr, sql, "aca_classes", false);
			inClassKey.AddWhereParms(qSelect);
			DataTable dtClass = qSelect.Run();
			qSelect.Close();
			if (dtClass.Rows.Count != 1)
				{ return; }

			var licenseKey = new PrimaryKey(dtClass.Rows[0], "FK_LicenseTypes", PrimaryKey.EOwner.eUnknown);

			AutoSetupFromLicense(inConnMgr, inEmpInfo, licenseKey);
		}

		/// <summary>
		/// Rebuilds the record from scratch for the license type: ReqChecklist is reset to
		/// eDefRequired, the license, expiry category, transaction, checklist, class and
		/// citizenship are set, then the record is saved as Pending and ComputeFees runs.
		/// </summary>
		public static void AutoSetupFromLicense(ConnMgr inConnMgr, EmpInfo inEmpInfo, PrimaryKey inLicenseTypeKey)
		{
			inEmpInfo.LicenseTypeKey = inLicenseTypeKey;

			inEmpInfo.ReqChecklist = EPSB50Checklist.eDefRequired;

			string sql = null;
			var qSelect = new Query(inConnMgr, "", "lm_emps", false);
			DataTable dt = null;

			// When EmployeeKey is missing, LMKey must be set to look it up; if no row is found the
			// method returns with only LicenseTypeKey and ReqChecklist changed in memory.
			if (inEmpInfo.EmployeeKey == null)
			{
				sql = $"SELECT FK_Employees FROM lm_emps WHERE {PrimaryKey.WhereClause}";
				qSelect.Reset(sql);
				inEmpInfo.LMKey.AddWhereParms(qSelect);
				dt = qSelect.Run();

				if (dt.Rows.Count == 0)
					{ return; }

				inEmpInfo.EmployeeKey = new PrimaryKey(dt.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
			}

			// Check the license
			if (inEmpInfo.LicenseKey == null)
			{
				// get the most current license of the license type
				sql = "SELECT PK_Index, Exp, Valid FROM licenses WHERE FK_Employees=@FK_Employees AND FK_LicenseTypes=@FK_LicenseTypes ORDER BY Exp LIMIT 1";
				// Only runs when no license is already chosen; the first row in ascending Exp
				// order is taken, and LicExp is left as it was when that row's Exp is null.
				qSelect = new Query(inConnMgr, sql, "licenses", false);
				qSelect.AddInputParameter("@FK_Employees", inEmpInfo.EmployeeKey);
				qSelect.AddInputParameter("@FK_LicenseTypes", inEmpInfo.LicenseTypeKey);
				dt = qSelect.Run();
				if (dt.Rows.Count == 1)
				{
					inEmpInfo.LicenseKey = new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown);
					if (!dt.Rows[0].IsNull("Exp"))
						{ inEmpInfo.LicExp = (DateTime)dt.Rows[0]["Exp"]; }
				}
			}

			if (inEmpInfo.LicExp == null)
				{ inEmpInfo.LicExpCat = 0; }
			else
			{
				// Days until expiry, truncated toward zero. Example: a license that expired 45
				// days ago gives -45, which is not above 0 but is above -60, so the category is 2;
				// expiry today gives 0 and also category 2.
				int iDiff = (int)(inEmpInfo.LicExp.Value.Subtract(DateTime.Today).TotalDays);
				if (iDiff > 0)
					{ inEmpInfo.LicExpCat = 1; }
				else if (iDiff > -60)
					{ inEmpInfo.LicExpCat = 2; }
				else if (iDiff > -90)
					{ inEmpInfo.LicExpCat = 3; }
				else if (iDiff > -180)
					{ inEmpInfo.LicExpCat = 4; }
				else if (iDiff > -365)
					{ inEmpInfo.LicExpCat = 5; }
				else
					{ inEmpInfo.LicExpCat = 6; }
			}

			if (inEmpInfo.LicenseKey == null)
			{
				// transaction = original since there is no current license
				inEmpInfo.Transaction = ETransactionType.eOriginal;

				// original requires fingerprint submittion
				inEmpInfo.ReqChecklist |= EPSB50Checklist.eFingerprints;

				// no license, no expiration
				inEmpInfo.LicExp = null;

			}
			else
			{
				// With a license, the category picks the transaction: category 1 is an update when
				// more than 60 days remain (90 days left gives Update, 30 gives Renewal), category
				// 5 is an update, category 6 is an original, and categories 0, 2, 3 and 4 are
				// renewals.
				switch (inEmpInfo.LicExpCat)
				{
					case 1:
						{
							int iDiff = (int)(inEmpInfo.LicExp.Value.Subtract(DateTime.Today).TotalDays);
							inEmpInfo.Transaction = iDiff > 60 ? ETransactionType.eUpdate : ETransactionType.eRenewal;

							if (inEmpInfo.Transaction == ETransactionType.eUpdate)
								{ inEmpInfo.ReqChecklist = inEmpInfo.ReqChecklist & ~EPSB50Checklist.eWorkAuth; }
						}
						break;

					case 5:
						inEmpInfo.Transaction = ETransactionType.eUpdate;
						inEmpInfo.ReqChecklist = inEmpInfo.ReqChecklist & ~EPSB50Checklist.eWorkAuth;
						break;

					case 6:
						inEmpInfo.Transaction = ETransactionType.eOriginal;
						break;

					default:
						inEmpInfo.Transaction = ETransactionType.eRenewal;
						break;
				}
			}


			// set the checklist base on the transaction type
			AutoSetupForTransactionType(inConnMgr, inEmpInfo, false);

			// Check the class, if there is no class already selected
			if (inEmpInfo.ClassKey == null)
			{
				// Takes the single row with the latest class StartDate for this license type;
				// ClassKey is set only when that class has status 50 and the student status is
				// passed, otherwise ClassKey stays null.
				sql = "SELECT aca_classes.PK_Index, aca_students.Status AS StudentStatus, aca_classes.Status AS ClassStatus FROM aca_students"
					+ " INNER JOIN aca_classes ON aca_students.FK_Classes=aca_classes.PK_Index"
					+ " INNER JOIN aca_classtypes ON aca_classes.FK_ClassTypes=aca_classtypes.PK_Index"
					+ " WHERE aca_classtypes.FK_LicenseTypes=@FK_LicenseTypes ORDER BY aca_classes.StartDate DESC LIMIT 1";
				qSelect.Reset(sql);
				qSelect.AddInputParameter("@FK_LicenseTypes", inLicenseTypeKey);
				dt = qSelect.Run();

				// take the class if it is active and the student passed it
				foreach (DataRow r in dt.Rows)
				{
					var eStudentStatus = (School.School.EStudentStatus)(long)r["StudentStatus"];
					if ((int)(long)r["ClassStatus"] == 50 && eStudentStatus == School.School.EStudentStatus.ePassed)
						{ inEmpInfo.ClassKey = new PrimaryKey(r, PrimaryKey.EOwner.eUnknown); }
				}
			}

			// check for US Citizen, just check for the citizenship skill
			sql = "SELECT PK_Index, Exp, Valid FROM skills WHERE FK_SkillTypes=@FK_SkillTypes AND Valid=@Valid AND FK_Employees=@FK_Employees";
			// USCitizen becomes true when at least one valid skill row of type 9 exists for the
			// employee, and false otherwise, replacing the earlier value.
			qSelect.Reset(sql);
			qSelect.AddInputParameter("@Valid", true);
			qSelect.AddInputParameter("@FK_SkillTypes", 9);
			qSelect.AddInputParameter("@FK_Employees", inEmpInfo.EmployeeKey);
			dt = qSelect.Run();
			inEmpInfo.USCitizen = dt.Rows.Count != 0;

			qSelect.Close();

			// Save here writes the setup fields; ComputeFees then deletes and rebuilds the fees
			// and saves again with the new FeeTotal.
			inEmpInfo.EmpStatus = EEmpStatus.ePending;
			Save(inConnMgr, inEmpInfo);

			ComputeFees(inConnMgr, inEmpInfo);
		}

		/// <summary>
		/// Adjusts ReqChecklist for the current transaction type on top of whatever bits are
		/// already set, and saves through EmpInfo.Save when inSave is true; Duplicate, Other and
		/// Unknown leave the checklist as it is.
		/// </summary>
		public static void AutoSetupForTransactionType(ConnMgr inConnMgr, EmpInfo inEmpInfo, bool inSave)
		{
			switch (inEmpInfo.Transaction)
			{
				case ETransactionType.eOriginal:
					inEmpInfo.ReqChecklist |= EPSB50Checklist.eCertificates;

					// if original, or its been X days from expired, require a new fingerprint scan
					if (inEmpInfo.LicenseKey == null)
						{ inEmpInfo.ReqChecklist |= EPSB50Checklist.eFingerprints; }
					else if (inEmpInfo.LicExpCat == 4)
						{ inEmpInfo.ReqChecklist |= EPSB50Checklist.eFingerprints; }
					// Original requires certificates, and fingerprints when there is no license or
					// the expiry category is 4.
					break;

				case ETransactionType.eUpdate:
					inEmpInfo.ReqChecklist = inEmpInfo.ReqChecklist & ~EPSB50Checklist.eCertificates;

					inEmpInfo.ReqChecklist = inEmpInfo.ReqChecklist & ~EPSB50Checklist.eFingerprints;
					// Update never requires certificates or fingerprints.
					break;

				case ETransactionType.eRenewal:
					inEmpInfo.ReqChecklist = inEmpInfo.ReqChecklist & ~EPSB50Checklist.eFingerprints;

					// Renewal reads LicenseTypeKey.Index, so LicenseTypeKey must be set; sales and
					// non-comm drop certificates, comm requires them, and category 4 adds
					// fingerprints back after they were removed above.
					switch ((ELicenseTypeKeys)(long)inEmpInfo.LicenseTypeKey.Index)
					{
						case ELicenseTypeKeys.eSalesLicense:
							inEmpInfo.ReqChecklist = inEmpInfo.ReqChecklist & ~EPSB50Checklist.eCertificates;
							break;

						case ELicenseTypeKeys.eNonCommLicense:
							inEmpInfo.ReqChecklist = inEmpInfo.ReqChecklist & ~EPSB50Checklist.eCertificates;
							break;

						case ELicenseTypeKeys.eCommLicense:
							inEmpInfo.ReqChecklist |= EPSB50Checklist.eCertificates;
							break;
					}

					if (inEmpInfo.LicExpCat == 4)
						{ inEmpInfo.ReqChecklist |= EPSB50Checklist.eFingerprints; }
					break;
			}

			if (inSave)
				{ inEmpInfo.Save(inConnMgr); }
		}

		/// <summary>
		/// Updates every listed lm_emps column of the record chosen by LMKey, then inserts into
		/// lm_fees only the fees whose Key is null, storing each new key on its fee so a second
		/// Save does not insert it again.
		/// </summary>
		public static void Save(ConnMgr inConnMgr, EmpInfo inEmpInfo)
		{
			string sql = $"UPDATE lm_emps SET Status=@Status, FK_LicenseTypes=@FK_LicenseTypes, FK_License=@FK_License, LicExpCat=@LicExpCat,LicExp=@LicExp, Transaction=@Transaction,"
				+ $" FK_Class=@FK_Class, USCitizen=@USCitizen,FeeTotal=@FeeTotal, CheckRequested=@CheckRequested, CheckReceived=@CheckReceived, CheckNumber=@CheckNumber,Checklist=@Checklist, ReqChecklist=@ReqChecklist WHERE {PrimaryKey.WhereClause}";

			NonQuery qUpdate = new NonQuery(inConnMgr, sql);
			inEmpInfo.LMKey.AddWhereParms(qUpdate);
			qUpdate.AddInputParameter("@Status", (int)inEmpInfo.EmpStatus);
			qUpdate.AddInputParameter("@FK_LicenseTypes", inEmpInfo.LicenseTypeKey);
			qUpdate.AddInputParameter("@FK_License", inEmpInfo.LicenseKey);
			qUpdate.AddInputParameter("@LicExp", inEmpInfo.LicExp);
			qUpdate.AddInputParameter("@LicExpCat", inEmpInfo.LicExpCat);
			qUpdate.AddInputParameter("@Transaction", (int)inEmpInfo.Transaction);
			qUpdate.AddInputParameter("@FK_Class", inEmpInfo.ClassKey);
			qUpdate.AddInputParameter("@USCitizen", inEmpInfo.USCitizen);
			qUpdate.AddInputParameter("@FeeTotal", inEmpInfo.FeeTotal);
			qUpdate.AddInputParameter("@CheckRequested", inEmpInfo.CheckRequested);
			qUpdate.AddInputParameter("@CheckReceived", inEmpInfo.CheckReceived);
			qUpdate.AddInputParameter("@CheckNumber", inEmpInfo.CheckNum);
			qUpdate.AddInputParameter("@Checklist", (int)inEmpInfo.Checklist);
			qUpdate.AddInputParameter("@ReqChecklist", (int)inEmpInfo.ReqChecklist);
			// LMKey is replaced with the value returned by Run, and that value is used as
			// FK_LMEmps for the fee inserts below.
			inEmpInfo.LMKey = qUpdate.Run(inEmpInfo.LMKey);
			qUpdate.Close();

			if (inEmpInfo.Fees == null)
				{ return; }

			sql = "INSERT lm_fees SET FeeName=@FeeName, Amount=@Amount, FK_LMEmps=@FK_LMEmps, DedCode=@DedCode";
			NonQuery iQuery = new NonQuery(inConnMgr, sql);
			foreach (CFee x in inEmpInfo.Fees)
			{
				if (x.Key != null)
					{ continue; }

				// The insert is reset with the same SQL before each fee so its parameters are
				// added fresh for that fee.
				iQuery.Reset(sql);
				iQuery.AddInputParameter("@FeeName", x.FeeName);
				iQuery.AddInputParameter("@Amount", x.Amount);
				iQuery.AddInputParameter("@FK_LMEmps", inEmpInfo.LMKey);
				iQuery.AddInputParameter("@DedCode", x.DeductionCode);
				x.Key = iQuery.Run(x.Key);
			}
			iQuery.Close();
		}

		/// <summary>
		/// Values are compared with license type key indexes and FK_LicenseTypes column values, so
		/// they must match those stored keys.
		/// </summary>
		public enum ELicenseTypeKeys
		{
			eSalesLicense = 15,
			eNonCommLicense = 19,
			eCommLicense = 20
		}
	}
}
