/*
 * Holds one-off maintenance jobs run against the database through ConnMgr. Some read a list of
 * SSNs or question pairs from disk, query related records and write a CSV or saved PDFs. Others
 * rewrite rows in badge, contract, translation, charge and serial-number tables. The jobs share a
 * pattern: one Query or NonQuery object is built once, switched to each new statement with Reset,
 * filled with parameters, then run. Most jobs add to the caller's processed counter as they go,
 * and they close their Query or NonQuery objects when they finish.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace HQ.App
{
	internal partial class Importers
	{
		/// <summary>
		/// Builds a CSV of document and test dates for the employees whose SSNs are listed one per
		/// line in the upload file. It does one joined query for all SSNs, then one small query per
		/// document row.
		/// </summary>
		private static void PullCBSVAuditTrail(ConnMgr inConnMgr, ref int processed)
		{
			List<SSNData> list = new List<SSNData>();
			StreamReader reader = new StreamReader(@"O:\Uploads\CBSV\SSNs.csv");
			StringBuilder ssns = new StringBuilder("(");
			bool first = true;
			int paramCount = 0;
			string sql;
			DateTime start, end;
			Query query;
			DataTable rdt;
			StreamWriter writer;

			// Each input line becomes an SSNData and a numbered placeholder, so three lines give
			// the IN list "(@SSN0,@SSN1,@SSN2)". The placeholder index matches the list index,
			// which the binding loop after the SQL relies on.
			while (!reader.EndOfStream)
			{
				SSNData data = new SSNData(SSNFilter.Format(reader.ReadLine()));

				list.Add(data);
				if (first)
				{
					ssns.AppendFormat("@SSN{0}", paramCount);
					first = false;
				}
				else
					ssns.AppendFormat(",@SSN{0}", paramCount);
				++paramCount;
			}
			ssns.Append(")");

			string ssnStr = ssns.ToString();

			start = new DateTime(2012, 10, 1);
			end = new DateTime(2013, 9, 30);
			// Picks type-4 documents owned by the employee whose file date lies within one month
			// either side of a top-level test (ParentTest IS NULL) dated inside the fixed window.
			// Because of the joins, one document can appear once for each matching badge and test.
			sql = "SELECT documents.FileName, employees.SSN,documents.FileDate, " +
				"testseries.PK_Index AS FK_TestSeries, testseries.PK_Modified FROM " +
				"documents INNER JOIN employees ON documents.Owner=@Owner AND documents.OwnerKey=employees.PK_Index INNER JOIN badges ON badges.FK_Employees=employees.PK_Index " +
				"INNER JOIN testseries ON badges.FK_Tests=testseries.PK_Index " +
				"INNER JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries AND testresults.ParentTest IS NULL WHERE" +
				" documents.FK_DocTypes=4 AND employees.SSN IN " + ssnStr + " " +
				" AND testresults.TestDate>=@Start AND testresults.TestDate<@End " +
				" AND documents.FileDate>=DATE_SUB(testresults.TestDate, INTERVAL 1 MONTH) && documents.FileDate<=DATE_ADD(testresults.TestDate, INTERVAL 1 MONTH) " +
				"ORDER BY SSN";
			query = new Query(inConnMgr, sql, "documents", false);
			// Binds each @SSNn to the RawSSN at the same list position, so the value count must
			// equal the placeholder count built above.
			for (int n = 0; n < list.Count; ++n)
				query.AddInputParameter("@SSN" + n, list[n].RawSSN);
			query.AddInputParameter("@Start", start);
			query.AddInputParameter("@End", end);
			query.AddInputParameter("@Owner", 1);

			rdt = query.Run();

			writer = new StreamWriter(@"O:\Uploads\CBSV\AuditTrail.csv");

			writer.WriteLine("SSN,SSA-89 Received,CBSV Request,CBSV Result,Notification");

			// Second statement, run once per kept row, that fetches the dates of type-58 results
			// in that row's test series.
			sql = "SELECT TestDate FROM testresults WHERE FK_TestSeries=@FK_TestSeries AND FK_TestTypes=58";

			foreach (DataRow row in rdt.Rows)
			{
				string file = row["FileName"] as string;

				// Files whose names contain "Lexis" or "Quest" are dropped. So are names not
				// ending in the exact, case-sensitive ".pdf".
				if (file.Contains("Lexis") || file.Contains("Quest"))
					continue;

				if (!file.EndsWith(".pdf"))
					continue;

				query.Reset(sql);
				query.AddInputParameter("@FK_TestSeries", row["FK_TestSeries"]);
				DataTable testResults = query.Run();

				// Rows whose series has no type-58 result are left out of the CSV entirely. When
				// there are several, only the first returned row is used.
				if (testResults.Rows.Count == 0)
					continue;

				DataRow testResult = testResults.Rows[0];

				// The SSN goes through WriteCSVFieldRaw and the rest through WriteCSVField. The
				// same TestDate fills two columns, and the file name is written last with true,
				// which ends the CSV line.
				Utilities.WriteCSVFieldRaw(writer, SSNFilter.Format(row["SSN"] as string), false);
				Utilities.WriteCSVField(writer, ((DateTime)row["FileDate"]).ToString(), false);
				Utilities.WriteCSVField(writer, ((DateTime)testResult["TestDate"]).ToString(), false);
				Utilities.WriteCSVField(writer, ((DateTime)testResult["TestDate"]).ToString(), false);
				Utilities.WriteCSVField(writer, ((DateTime)row["PK_Modified"]).ToString(), false);
				Utilities.WriteCSVField(writer, file, true);
			}
			writer.Close();

			query.Close();
		}
		/// <summary>
		/// Uses the same SSN input and the same joined query as the audit-trail export, but over an
		/// earlier one-year window. It saves each kept document's stored bytes as a file in the
		/// upload folder and counts saved documents per SSN.
		/// </summary>
		private static void PullCBSVAuditDocuments(ConnMgr inConnMgr, ref int processed)
		{
			List<SSNData> list = new List<SSNData>();
			StreamReader reader = new StreamReader(@"O:\Uploads\CBSV\SSNs.csv");
			StringBuilder ssns = new StringBuilder("(");
			bool first = true;
			int paramCount = 0;
			string sql;
			DateTime start, end;
			Query query;
			DataTable rdt;

			while (!reader.EndOfStream)
			{
				SSNData data = new SSNData(SSNFilter.Format(reader.ReadLine()));

				list.Add(data);
				if (first)
				{
					ssns.AppendFormat("@SSN{0}", paramCount);
					first = false;
				}
				else
					ssns.AppendFormat(",@SSN{0}", paramCount);
				++paramCount;
			}
			ssns.Append(")");

			string ssnStr = ssns.ToString();

			start = new DateTime(2011, 10, 1);
			end = new DateTime(2012, 9, 30);
			sql = "SELECT documents.PK_Index, documents.FileName, employees.SSN FROM " +
				"documents INNER JOIN employees ON documents.Owner=@Owner AND documents.OwnerKey=employees.PK_Index INNER JOIN badges ON badges.FK_Employees=employees.PK_Index " +
				"INNER JOIN testseries ON badges.FK_Tests=testseries.PK_Index " +
				"INNER JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries AND testresults.ParentTest IS NULL WHERE" +
				" documents.FK_DocTypes=4 AND employees.SSN IN " + ssnStr + " " +
				" AND testresults.TestDate>=@Start AND testresults.TestDate<@End " +
				" AND documents.FileDate>=DATE_SUB(testresults.TestDate, INTERVAL 1 MONTH) && documents.FileDate<=DATE_ADD(testresults.TestDate, INTERVAL 1 MONTH)" +
				"";
			query = new Query(inConnMgr, sql, "documents", false);
			for (int n = 0; n < list.Count; ++n)
				query.AddInputParameter("@SSN" + n, list[n].RawSSN);
			query.AddInputParameter("@Start", start);
			query.AddInputParameter("@End", end);
			query.AddInputParameter("@Owner", 1);

			rdt = query.Run();

			sql = "SELECT FileData FROM documents WHERE PK_Index=@PK_Index";

			foreach (DataRow row in rdt.Rows)
			{
				string file = row["FileName"] as string;

				if (file.Contains("Lexis") || file.Contains("Quest"))
					continue;

				if (!file.EndsWith(".pdf"))
					continue;

				query.Reset(sql);
				query.AddInputParameter("@PK_Index", row["PK_Index"]);
				DataTable documents = query.Run();

				if (documents.Rows.Count == 0)
					continue;

				byte[] doc = (byte[])documents.Rows[0]["FileData"];
				string ssn = row["SSN"] as string;
				int count = 0;
				// The file is named "<ssn> - <filename>". If that exists, a counter is inserted,
				// so "123 - a.pdf" becomes "123 - 1 a.pdf", then "123 - 2 a.pdf", until an unused
				// name is found. Existing files are never overwritten.
				FileInfo file2 = new FileInfo(string.Format("O:\\Uploads\\CBSV\\{0} - {1}", ssn, file));

				while (file2.Exists)
				{
					file2 = new FileInfo(string.Format("O:\\Uploads\\CBSV\\{0} - {2} {1}", ssn, file, ++count));
				}

				FileStream stream = file2.OpenWrite();

				stream.Write(doc, 0, doc.Length);
				stream.Close();

				// Adds one to DocCount on the first SSNData whose RawSSN equals the SSN from the
				// row exactly. The SSN from the row is not formatted here, so it only matches if
				// the stored form equals RawSSN.
				foreach (SSNData data in list)
				{
					if (data.RawSSN.CompareTo(ssn) == 0)
					{
						data.DocCount++;
						break;
					}
				}
			}

			query.Close();
		}

		/// <summary>
		/// Computes the average minutes of logged activity per test series for one client over a
		/// fixed two-month window. It sums login, pre-test and post-test spans from each series'
		/// log and shows the result in a message box.
		/// </summary>
		private static void CreateZALROVIATestStats(ConnMgr inConnMgr, ref int processed)
		{
			DateTime start, end;
			string sql;
			Query query;
			DataTable testResults, logs;
			TimeSpan total = new TimeSpan();
			int samples = 0;

			start = new DateTime(2013, 4, 1);
			end = new DateTime(2013, 6, 1);

			sql = "SELECT testresults.FK_TestSeries, testseries.Locked, testresults.TestDate, employees.FirstName, employees.LastName, users.FullName FROM testseries " +
				"INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
				"INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index " +
				"INNER JOIN testexaminers ON testexaminers.PK_Index=testseries.FK_Examiner " +
				"INNER JOIN users ON testexaminers.FK_Users=users.PK_Index " +
				"WHERE testresults.ParentTest IS NULL AND testseries.FK_Clients IN (2709) " +
				"  AND TestDate>=@Start AND TestDate<@End";
			query = new Query(inConnMgr, sql, "testseries", false);
			query.AddInputParameter("@Start", start);
			query.AddInputParameter("@End", end);

			testResults = query.Run();

			sql = "SELECT `Type`, LogDate FROM testlog WHERE FK_TestSeries=@FK_TestSeries " +
				"ORDER BY LogDate";
			foreach (DataRow testResult in testResults.Rows)
			{
				{
					// Locked is read as a bit-flag set, so a series with either the voided or the
					// cancelled flag set is skipped, whatever other flags it has.
					Tests.ELockStatus locked = (Tests.ELockStatus)((Int64)testResult["Locked"]);

					if ((locked & Tests.ELockStatus.eVoided) != 0 || (locked & Tests.ELockStatus.eCancelled) != 0)
						continue;
				}

				query.Reset(sql);
				query.AddInputParameter("@FK_TestSeries", testResult["FK_TestSeries"]);

				logs = query.Run();
				TimeSpan elapsed = new TimeSpan();
				DateTime? very = null;
				// prev holds the type of the last start event and very holds its time. Both change
				// only on start events, so an end event measures from the most recent start.
				Tests.ETestLogging prev = Tests.ETestLogging.eVoided;

				foreach (DataRow log in logs.Rows)
				{
					bool isEnd = false;
					bool isStart = false;
					Tests.ETestLogging type = (Tests.ETestLogging)((int)log["Type"]);

					// Logout and check-in close a span opened by a login. End-exam closes one
					// opened by start-pretest, and end-posttest closes one opened by
					// start-posttest. Any other log type is ignored by the continue.
					switch (type)
					{
					case Tests.ETestLogging.eLogin:
						isStart = true;
						break;
					case Tests.ETestLogging.eLogout:
						isEnd = prev == Tests.ETestLogging.eLogin;
						break;
					case Tests.ETestLogging.eCheckIn:
						isEnd = prev == Tests.ETestLogging.eLogin;
						break;
					case Tests.ETestLogging.eStartPreTest:
						isStart = true;
						break;
					case Tests.ETestLogging.eEndExam:
						isEnd = prev == Tests.ETestLogging.eStartPreTest;
						break;
					case Tests.ETestLogging.eStartPosttest:
						isStart = true;
						break;
					case Tests.ETestLogging.eEndPostTest:
						isEnd = prev == Tests.ETestLogging.eStartPosttest;
						break;
					default:
						continue;
					}
					// A start event also closes an open login span. So login at 9:00 followed by
					// start-pretest at 9:20 adds 20 minutes before the pre-test span begins.
					if (isStart)
						isEnd = prev == Tests.ETestLogging.eLogin;

					if (isEnd)
					{
						// very always has a value here, because isEnd needs prev to be a start
						// type, and prev is only set to one together with very.
						TimeSpan ts = ((DateTime)log["LogDate"]).Subtract(very.Value);

						// just in case a data entry/logging error occurs to make the timeline screwy
						if (ts.TotalHours < 12.0)
							elapsed += ts;
					}

					if (isStart)
					{
						prev = type;
						very = (DateTime)log["LogDate"];
					}
				}

				// Every non-voided, non-cancelled series is counted in processed. Only series with
				// a nonzero elapsed total count as samples for the average.
				++processed;

				if (elapsed.TotalMinutes != 0.0)
				{
					total += elapsed;
					++samples;
				}
			}
			query.Close();

			// Mean of the per-series totals in minutes. For example, totals of 40 and 60 minutes
			// over 2 samples give 50.
			double average = total.TotalMinutes / samples;

			MessageBox.Show("Average test duration: " + average);
		}
		/// <summary>
		/// For each client that has badge authorizations with no contract, inserts one "Badging"
		/// contract with today as start date and no end date. It then points that client's
		/// authorizations at the new contract.
		/// </summary>
		private static void CreateContractsForBadgeAuths(ConnMgr inConnMgr, ref int processed)
		{
			string sql;
			string insertSql;
			Query query;
			DataTable clien;
			NonQuery update;
			PrimaryKey fkContract;

			sql = "SELECT DISTINCT FK_Clients FROM badge_clientauth WHERE FK_Contracts IS NULL";
			query = new Query(inConnMgr, sql, "badge_clientauth", false);

			clien = query.Run();

			// The update filters only on FK_Clients, so it sets FK_Contracts on every
			// authorization row of that client, including rows that already had a contract.
			sql = "UPDATE badge_clientauth SET FK_Contracts=@FK_Contracts WHERE " + "FK_Clients=@FK_Clients";
			insertSql = "INSERT INTO contracts SET StartDate=@StartDate, EndDate=@EndDate," +
				 "Descr=@Descr, Name=@Name, FK_Clients=@FK_Clients, Status=@Status,ContractType=@ContractType";
			update = new NonQuery(inConnMgr);
			foreach (DataRow row in clien.Rows)
			{
				update.Reset(insertSql);

				update.AddInputParameter("@StartDate", DateTime.Now);
				update.AddInputParameter("@EndDate", (PrimaryKey)null);
				update.AddInputParameter("@Descr", "Contract created from client authorizations");
				update.AddInputParameter("@Name", "Badging");
				update.AddInputParameter("@FK_Clients", row["FK_Clients"]);
				update.AddInputParameter("@Status", 1);
				update.AddInputParameter("@ContractType", 2);

				// Run with a table name is used for the insert, and the PrimaryKey it returns is
				// bound as the new FK_Contracts in the next statement.
				fkContract = update.Run("contracts");

				update.Reset(sql);
				update.AddInputParameter("@FK_Contracts", fkContract);
				update.AddInputParameter("@FK_Clients", row["FK_Clients"]);

				update.Run();

				++processed;
			}

			query.Close();
			update.Close();
		}
		/// <summary>
		/// Copies each non-empty EAC from poly_auths into a new testcodes row that points back to
		/// its poly_auths row.
		/// </summary>
		private static void MovePolyAuthEACsToTestCodes(ConnMgr inConnMgr, ref int processed)
		{
			string sql;
			Query query;
			NonQuery insert;
			DataTable polies;

			sql = "SELECT PK_Index, EAC FROM poly_auths WHERE EAC IS NOT NULL";
			query = new Query(inConnMgr, sql, "poly_auths", false);
			polies = query.Run();
			// The query is closed before any insert, since the result rows are already held in the
			// DataTable.
			query.Close();

			sql = "INSERT INTO testcodes SET Code=@EAC, FK_PolyAuth=@FK_PolyAuth";
			insert = new NonQuery(inConnMgr);

			foreach (DataRow row in polies.Rows)
			{
				// processed counts every selected row, including rows skipped below for an empty
				// EAC.
				++processed;

				string eac = row["EAC"] as string;

				if (eac == null || eac.Length == 0)
					continue;

				insert.Reset(sql);
				insert.AddInputParameter("@EAC", eac);
				insert.AddInputParameter("@FK_PolyAuth", row["PK_Index"]);
				insert.Run();
			}

			insert.Close();
		}
		/// <summary>
		/// Gives undisposed serial numbers of the listed equipment types that have a phone record
		/// and no GM_DeviceID a sequential device ID.
		/// </summary>
		private static void AssignGMIDs(ConnMgr inConnMgr, ref int processed)
		{
			// The counter is local, so each run numbers from 10001. Three rows get 10001, 10002
			// and 10003, in the order the SELECT returns them.
			int gmid = 10001;
			string sql;
			const string UPDATE = "UPDATE serialnumbers SET GM_DeviceID=@GM_DeviceID WHERE PK_Index=@PK_Index";
			Query query;
			NonQuery update;
			DataTable specials;

			sql = "SELECT serialnumbers.PK_Index FROM serialnumbers INNER JOIN eq_phones ON serialnumbers.PK_Index=eq_phones.FK_SerialNumbers WHERE GM_DeviceID IS NULL AND Disposed=@Disposed AND FK_Equipment IN (711, 712, 706, 710, 716)";
			query = new Query(inConnMgr, sql, "serialnumbers", false);
			query.AddInputParameter("@Disposed", false);
			specials = query.Run();
			query.Close();

			sql = UPDATE;

			update = new NonQuery(inConnMgr, sql);
			foreach (DataRow row in specials.Rows)
			{
				update.Reset(sql);
				update.AddInputParameter("@GM_DeviceID", gmid++);
				update.AddInputParameter("@PK_Index", row["PK_Index"]);
				update.Run();

				++processed;
			}
			update.Close();
		}
	
		/// <summary>
		/// Appends one name per requirement row to reqs, separated by ", ". The shared first flag
		/// lets the caller see whether anything was appended: it stays true only when the table has
		/// no rows.
		/// </summary>
		private static void ExtractReqs(DataTable rdt, StringBuilder reqs, ref bool first)
		{
			foreach (DataRow rrow in rdt.Rows)
			{
				if (first)
					first = false;
				else
					reqs.Append(", ");
				// Only the first non-null column is used, in the order Auth, License, Skill,
				// EmpGroup, Criteria. Rows "A" (Auth) and "B" (License) give "A, B". A row with
				// all five null still adds its separator.
				if (!rrow.IsNull("Auth"))
					reqs.Append(rrow["Auth"] as string);
				else if (!rrow.IsNull("License"))
					reqs.Append(rrow["License"] as string);
				else if (!rrow.IsNull("Skill"))
					reqs.Append(rrow["Skill"] as string);
				else if (!rrow.IsNull("EmpGroup"))
					reqs.Append(rrow["EmpGroup"] as string);
				else if (!rrow.IsNull("Criteria"))
					reqs.Append(rrow["Criteria"] as string);
			}
		}
		/// <summary>
		/// Writes "Contract List.csv" to the working directory. It has one line per selected
		/// contract with client, contract fields, the first site address and contract-level
		/// requirements. Extra lines follow for site-, post- and shift-level requirements, each
		/// placed under the Requirements column.
		/// </summary>
		private static void ExportContractList(ConnMgr inConnMgr, ref int processed)
		{
			string sql;
			Query query;
			const string REQS = "SELECT authtypes.Descr AS Auth, licensetypes.Descr AS License,skilltypes.Descr AS Skill, empgroups.Name AS EmpGroup, criteria.Name AS Criteria FROM sch_requirements " +
				"LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index " +
				"LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index " +
				"LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index " +
				"LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index " +
				"LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index";

			DataTable contracts;
			DataTable sitests;

			sql = "SELECT contracts.PK_Index, contracts.Name, contracts.Number, contracts.StartDate, contracts.EndDate," +
				"clients.Name AS ClientName FROM contracts LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
				"WHERE ContractType=@ContractType AND " +
				"EndDate IS NULL " +
				"OR EndDate>@StartDate " +
				"ORDER BY clients.Name";
			query = new Query(inConnMgr, sql, "contracts", false);
			query.AddInputParameter("@StartDate", new DateTime(2009, 6, 28));

			contracts = query.Run();

			// PrimaryKey.BuildList turns the PK_Index values of the fetched contracts into the IN
			// list. One query then gets all site addresses instead of one query per contract.
			sql = "SELECT FK_Contracts, Address, City, State, Zip FROM sites " +
				"INNER JOIN addresses ON addresses.FK_Sites=sites.PK_Index " +
				"WHERE sites.FK_Contracts IN " + PrimaryKey.BuildList(@"PK_Index", contracts);

			query.Reset(sql);
			sitests = query.Run();

			StreamWriter stream = new StreamWriter("Contract List.csv");

			// The header has ten columns. Requirements is last and written with true so the line
			// ends.
			Utilities.WriteCSVField(stream, "Client", false);
			Utilities.WriteCSVField(stream, "Contract", false);
			Utilities.WriteCSVField(stream, "Number", false);
			Utilities.WriteCSVField(stream, "Start Date", false);
			Utilities.WriteCSVField(stream, "End Date", false);

			Utilities.WriteCSVField(stream, "Address", false);
			Utilities.WriteCSVField(stream, "City", false);
			Utilities.WriteCSVField(stream, "State", false);
			Utilities.WriteCSVField(stream, "Zip", false);

			Utilities.WriteCSVField(stream, "Requirements", true);
			foreach (DataRow row in contracts.Rows)
			{
				DataRow srow = null;
				long fkk;
				bool first;
				StringBuilder reqs;

				Utilities.WriteCSVField(stream, row["ClientName"] as string, false);
				Utilities.WriteCSVField(stream, row["Name"] as string, false);
				Utilities.WriteCSVField(stream, row["Number"] as string, false);
				Utilities.WriteCSVField(stream, ((DateTime)row["StartDate"]).ToShortDateString(), false);
				Utilities.WriteCSVField(stream, row.IsNull("EndDate") ? "" : ((DateTime)row["EndDate"]).ToShortDateString(), false);

				// Linear scan for the first address row with this contract's key. When a contract
				// has several sites, only the first found is shown, and four empty fields are
				// written when none exists.
				srow = null;
				fkk = (Int64)row["PK_Index"];
				foreach (DataRow srrow in sitests.Rows)
				{
					if (fkk == (Int64)srrow["FK_Contracts"])
					{
						srow = srrow;
						break;
					}
				}
				if (srow == null)
				{
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
				}
				else
				{
					Utilities.WriteCSVField(stream, srow["Address"] as string, false);
					Utilities.WriteCSVField(stream, srow["City"] as string, false);
					Utilities.WriteCSVField(stream, srow["State"] as string, false);
					Utilities.WriteCSVField(stream, srow["Zip"] as string, false);
				}

				first = true;
				reqs = new StringBuilder();
				sql = REQS + " WHERE sch_requirements.FK_Contracts=@FK_Contracts";
				query.Reset(sql);
				query.AddInputParameter("@FK_Contracts", row["PK_Index"]);

				ExtractReqs(query.Run(), reqs, ref first);
				// When no contract-level requirement rows exist, first stays true and the fixed
				// text "Security Officer (TX)" is written in their place.
				if (first)
					Utilities.WriteCSVField(stream, "Security Officer (TX)", true);
				else
					Utilities.WriteCSVField(stream, reqs.ToString(), true);

				first = true;
				// The builder starts with the "Site: " label, but first starts true, so a line is
				// only written when ExtractReqs found at least one row.
				reqs = new StringBuilder("Site: ");
				sql = REQS + " LEFT JOIN sites ON sch_requirements.FK_Sites=sites.PK_Index WHERE sites.FK_Contracts=@FK_Contracts";
				query.Reset(sql);
				query.AddInputParameter("@FK_Contracts", row["PK_Index"]);
				ExtractReqs(query.Run(), reqs, ref first);
				// Nine empty fields shift the requirements text into the tenth column, under the
				// Requirements header.
				if (!first)
				{
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, reqs.ToString(), true);
				}

				first = true;
				reqs = new StringBuilder("Post: ");
				sql = REQS + " LEFT JOIN posts ON sch_requirements.FK_Posts=posts.PK_Index LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index WHERE sites.FK_Contracts=@FK_Contracts";
				query.Reset(sql);
				query.AddInputParameter("@FK_Contracts", row["PK_Index"]);
				ExtractReqs(query.Run(), reqs, ref first);
				if (!first)
				{
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, reqs.ToString(), true);
				}

				first = true;
				reqs = new StringBuilder("Shift: ");
				sql = REQS + " LEFT JOIN sch_shifts ON sch_requirements.FK_Shifts=sch_shifts.PK_Index LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index WHERE sites.FK_Contracts=@FK_Contracts";
				query.Reset(sql);
				query.AddInputParameter("@FK_Contracts", row["PK_Index"]);
				ExtractReqs(query.Run(), reqs, ref first);
				if (!first)
				{
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, "", false);
					Utilities.WriteCSVField(stream, reqs.ToString(), true);
				}

				++processed;
			}
			query.Close();
			stream.Close();
		}

		/// <summary>
		/// Sets ExpDur and ExpUnits to 3 on every badge authorization with DefAltClient 218 and one
		/// of the listed badge types, one row update at a time.
		/// </summary>
		private static void CorrectDORLEVIADefaultExpirations(ConnMgr inConnMgr, ref int processed)
		{
			string sql;
			Query query;
			NonQuery nonq;
			DataTable authorizations;

			sql = "SELECT PK_Index, ExpDur, ExpUnits FROM badge_clientauth WHERE DefAltClient=218 " +
							"  AND FK_BadgeTypes IN (38, 42, 39, 43, 37, 44, 40, 34, 36, 35)";
			query = new Query(inConnMgr, sql, "badge_clientauth", false);
			authorizations = query.Run();
			query.Close();

			sql = "UPDATE badge_clientauth SET ExpDur=@ExpDur, ExpUnits=@ExpUnits WHERE " + PrimaryKey.WhereClause;
			nonq = new NonQuery(inConnMgr);

			foreach (DataRow row in authorizations.Rows)
			{
				nonq.Reset(sql);
				nonq.AddInputParameter("@PK_Index", row["PK_Index"]);
				nonq.AddInputParameter("@ExpDur", (int)3);
				nonq.AddInputParameter("@ExpUnits", (int)3);

				nonq.Run();

				++processed;
			}
			nonq.Close();
		}
		/// <summary>
		/// Pushes expirations two years forward for badges of client 218, as main or alternate
		/// client, in the listed types whose expiration falls in the fixed range. It also records a
		/// history comment on each affected employee.
		/// </summary>
		private static void CorrectDORLEVIAExpirationDates(ConnMgr inConnMgr, ref int processed)
		{
			string sql;
			Query badges;
			NonQuery nonq;
			DataTable tickets;

			sql = "SELECT PK_Index, IssueDate, Expiration, Status, FK_Employees, BadgeNum FROM badges WHERE (FK_Clients=218 OR FK_AltClient=218) " +
				"AND FK_BadgeTypes IN (38, 42, 39, 43, 37, 44, 40, 34, 36, 35) " +
				"  AND expiration >= '2014-9-22' AND expiration < '2014-12-21'";
			badges = new Query(inConnMgr, sql, "badges", false);
			tickets = badges.Run();
			badges.Close();

			sql = "UPDATE badges SET Expiration=@Exp, Status=@Status WHERE " + PrimaryKey.WhereClause;
			nonq = new NonQuery(inConnMgr);

			foreach (DataRow row in tickets.Rows)
			{
				Badges.EStatus status = (Badges.EStatus)((Int64)row["Status"]);
				int code = (int)status;

				// Only status codes 5–6, 10–11 and 15–16 are changed. Every other status is left
				// as it is and not counted.
				if ((code >= 5 && code <= 6) || (code >= 10 && code <= 11) || (code >= 15 && code <= 16))
				{
					if (!row.IsNull("IssueDate") && !row.IsNull("Expiration"))
					{
						{
							// The new date is built from the Expiration column plus two years.
							// IssueDate is only checked for null, not read.
							DateTime issue = (DateTime)row["Expiration"];
							PrimaryKey employee = new PrimaryKey(row, "FK_Employees", PrimaryKey.EOwner.eUnknown);

							issue = issue.AddYears(2);

							nonq.Reset(sql);
							nonq.AddInputParameter("@PK_Index", row["PK_Index"]);
							nonq.AddInputParameter("@Exp", issue);
							// A badge in eExpired status is written back as eIssued. Every other
							// status is written unchanged.
							nonq.AddInputParameter("@Status", (int)((status == Badges.EStatus.eExpired) ? Badges.EStatus.eIssued : status));

							nonq.Run();
							// The history detail is "<BadgeNum>; <new expiration short date>". It
							// is added after each badge update, one entry per badge.
							Employee.AddHistoryEntry(employee, inConnMgr, Employee.EEvents.eComment, "Extended expiration date", string.Format("{0}; {1}", row["BadgeNum"], issue.ToShortDateString()));

							++processed;
						}
					}
				}
			}
			nonq.Close();
		}

		/// <summary>
		/// Scans distinct translated texts containing '?' and counts those with a '?' before their
		/// last character after trimming. Each match is formatted as a two-element entry in a
		/// string.
		/// </summary>
		private static void FindIncorrectTranslations(ConnMgr inConnMgr, ref int processed)
		{
			string sql;
			Query query;
			DataTable backwardsQuestions;

			sql = "SELECT DISTINCT TranslatedText FROM translations WHERE TranslatedText LIKE '%?%'";
			query = new Query(inConnMgr, sql, "translations", false);

			backwardsQuestions = query.Run();
			query.Close();

			StringBuilder builder = new StringBuilder();
			foreach (DataRow row in backwardsQuestions.Rows)
			{
				string message = row["TranslatedText"] as string;

				// remove leading and trailing whitespace
				message = message.Trim();

				// find in-message '?'
				int i = message.IndexOf('?');
				// After Trim, "hola? mundo" matches because its '?' is not last, while "hola?"
				// does not.
				if (i >= 0 && i < message.Length - 1)
				{
					builder.AppendFormat("[\"{0}\",\"{0}\"],\r\n", message);
					++processed;
				}
			}

			// Each entry is built as ["x","x"], and the brackets are then turned into braces. Any
			// '[' or ']' inside a message is changed too.
			string messages = builder.ToString().Replace('[', '{').Replace(']', '}');
		}
		/// <summary>
		/// Replaces each listed word that holds a literal '?' with the spelling in the second
		/// column. It works on every translation row whose text contains the first form.
		/// </summary>
		private static void CorrectTranslations(ConnMgr inConnMgr, ref int processed)
		{
			const string DEAD = "DEADWORD";
			const int num = 2;
			string[,] deadWords = new string[,]{
				{ @"desempe?ado", @"desempeñado" },
				{ @"exhibi?", @"exhibió" },
				{ @"descubri?", @"descubrió" },
				{ @"c?mo", @"cómo" },
				{ @"manipulaci?n", @"manipulación" },
				{ @"ten?a", @"tenía" },
				{ @"telef?nicas", @"telefónicas" },
				{ @"electr?nicos", @"electrónicos" },
				{ @"Cu?les", @"Cuíles" },
			};
			string sql;
			string update;
			Query query;
			DataTable backwardsQuestions = null;
			NonQuery nonq;

			sql = @"SELECT PK_Index, TranslatedText FROM translations WHERE TranslatedText LIKE '%" + DEAD + @"%'";
			update = @"UPDATE translations SET TranslatedText=@TranslatedText WHERE PK_Index=@PK_Index";

			query = new Query(inConnMgr, sql, "translations", false);
			nonq = new NonQuery(inConnMgr);

			// Length on a two-dimensional array counts all cells, so 18 cells divided by num (2)
			// gives the 9 word pairs.
			for (int i = 0; i < deadWords.Length / num; ++i)
			{
				// The word is put in place of DEADWORD in the LIKE pattern. '?' is not a LIKE
				// wildcard, so it matches a literal question mark.
				string search = sql.Replace(DEAD, deadWords[i, 0]);
				query.Reset(search);
				backwardsQuestions = query.Run();

				if (backwardsQuestions.Rows.Count == 0)
					continue;

				foreach (DataRow row in backwardsQuestions.Rows)
				{
					string message = row["TranslatedText"] as string;
					// Replace changes every occurrence of the word in the message before the row
					// is written back by its PK_Index.
					message = message.Replace(deadWords[i, 0], deadWords[i, 1]);

					nonq.Reset(update);
					nonq.AddInputParameter("@TranslatedText", message);
					nonq.AddInputParameter("@PK_Index", row["PK_Index"]);

					nonq.Run();
				}
			}
			nonq.Close();
			query.Close();
		}

		/// <summary>
		/// Reads question and translation text from a file and adds a Spanish translation to each
		/// matching question with no test series. Questions that already have one keep it.
		/// </summary>
		private static void ImportPolyQuestions(string inFilename, ConnMgr inConnMgr, ref int processed)
		{
			CLang lang = CLang.Spanish;
			PrimaryKey.EOwner owner = PrimaryKey.EOwner.eTestQuestion;
			StreamReader reader = new StreamReader(inFilename);
			const string BASE = "SELECT PK_Index FROM testquestions WHERE Question=@Question AND FK_Testseries IS NULL";
			string sql = BASE;
			Query query = new Query(inConnMgr, sql, "testquestions", false);

			// Input is read in groups of three lines: question text, translated text, then a
			// separator line that is read and discarded.
			while (!reader.EndOfStream)
			{
				string original = reader.ReadLine();
				string translation = reader.ReadLine();

				// An empty question or translation line means the three-line grouping has shifted,
				// so the import stops with an exception.
				if (original.Length == 0 || translation.Length == 0)
					throw new Exception("Error while reading input.  May have CR in data lines.");

				query.Reset(sql);
				query.AddInputParameter("@Question", original);

				DataTable questions = query.Run();
				// Every question row whose text equals the input line gets the translation, so
				// duplicate question rows each get their own.
				foreach (DataRow row in questions.Rows)
				{
					PrimaryKey question = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
					CTranslation trans = CTranslator.Translate(inConnMgr, owner, question, lang);

					// A translation is created only when CTranslator finds none, or finds one
					// without a TranslationKey.
					if (trans == null || trans.TranslationKey == null)
					{
						trans = new CNewTranslation(lang, translation, owner, question);
						trans.Save(inConnMgr);
					}
				}
				++processed;

				// Reads past the separator line. Any exception there ends the loop instead of
				// failing the import.
				try
				{
					reader.ReadLine();
				}
				catch
				{
					break;
				}
			}
			query.Close();

			reader.Close();
		}
		/// <summary>
		/// Sets RefOwner on charges that have a Reference but RefOwner 0, mapping ChargeType ranges
		/// to badge or test-series owners. It works in batches of up to 1000 rows.
		/// </summary>
		private static void UpdateCharges(ConnMgr inConnMgr, ref int processed)
		{
			const string CHARGES = "SELECT PK_Index, Reference, ChargeType FROM charges WHERE Reference IS NOT NULL AND RefOwner=@RefOwner LIMIT 1000";
			string UPDATE = "UPDATE charges SET RefOwner=@RefOwner WHERE " + PrimaryKey.WhereClause;

			Query query = new Query(inConnMgr, CHARGES, "charges", false);
			NonQuery update = new NonQuery(inConnMgr, UPDATE);

			// Each pass re-selects rows still at RefOwner 0. Updated rows leave that set, and the
			// loop ends only when the SELECT returns no rows.
			while (true)
			{
				query.Reset(CHARGES);
				query.AddInputParameter("@RefOwner", 0);
				DataTable charges = query.Run();

				if (charges.Rows.Count == 0)
					break;

				foreach (DataRow row in charges.Rows)
				{
					++processed;

					// update the refowner of the charge

					int type = (int)((Int64)row["ChargeType"]);
					PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;

					// Types 100–199 map to eBadge and 200–299 to eTestSeries. So 150 becomes
					// eBadge, 250 becomes eTestSeries, and 350 stays eUnknown and is skipped
					// without an update.
					if (type >= 100 && type <= 199)
						owner = PrimaryKey.EOwner.eBadge;
					else if (type >= 200 && type <= 299)
						owner = PrimaryKey.EOwner.eTestSeries;

					if (owner == PrimaryKey.EOwner.eUnknown)
						continue;

					update.Reset(UPDATE);
					update.AddInputParameter("@PK_Index", row["PK_Index"]);
					update.AddInputParameter("@RefOwner", (int)owner);
					update.Run();
				}
			}

			query.Close();
			update.Close();
		}
	}
}
