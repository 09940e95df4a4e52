/*
 * Three one-off routines read text files from the working directory and act on the database
 * through the shared Query and NonQuery helpers. ImportDFWADEBadges turns each comma-separated row
 * into a new employee with an email, a test series holding two test results and a fringe value,
 * and a badge with its active-list row, passing the key each insert returns on to the next insert.
 * VerifyEmployeeListFromCougar takes IDs from a text list and looks each one up through
 * TestEmployee, sometimes under several prefixes. ImportActData turns tab-separated rows into
 * pending clients with a contact, address, email and phone numbers. Both imports add to the
 * caller's processed counter for every data line they read.
 */
using System;
using System.IO;

using TextFieldParser = Microsoft.VisualBasic.FileIO.TextFieldParser;
using FieldType = Microsoft.VisualBasic.FileIO.FieldType;
using DelimitedFieldParser = Microsoft.VisualBasic.FileIO.TextFieldParser;


namespace HQ.App
{
	/////////////////////////////////////////////////////////////
	internal partial class Importers		
	{
		/////////////////////////////////////////////////////////////
		private static void ImportDFWADEBadges(ConnMgr inConnMgr, ref int processed)
		{
			// Opened by relative path, so the file is resolved against the process working
			// directory.
			StreamReader sr = new StreamReader("ADEBadges.csv");
			// One NonQuery serves every statement in the loop; each statement calls Reset with its
			// own SQL before adding its parameters.
			NonQuery cmd = new NonQuery(inConnMgr);

			sr.ReadLine();			// Throw away the header

			char[] delim = { ',' };
			string sql = null;

			// The division written on the employee and on the badge active-list row is this same
			// key, value 8.
			PrimaryKey clientGlobal = new PrimaryKey(8);
			PrimaryKey divDFW = clientGlobal;

			// Answer keys for the pass/fail result; which one is written depends on passed.
			PrimaryKey passTestAnswer = new PrimaryKey(18166);
			PrimaryKey failedTestAnswer = new PrimaryKey(18167);

			// Answer keys for the DOT sub-test, chosen by whether the date parsed.
			PrimaryKey passTestAnswerDOT = new PrimaryKey(17412);
			PrimaryKey failedTestAnswerDOT = new PrimaryKey(17413);
			// Every badge created here gets this same alternate client key.
			PrimaryKey badgeAltClient = new PrimaryKey(218);

			while(!sr.EndOfStream) {
				// processed counts every data line read, including rows later skipped for a bad
				// client or badge type key.
				processed++;
				// All double quotes are removed before splitting on commas, so a field may not
				// contain a comma. A row needs at least seven fields (indexes 0 to 6), or the
				// indexing throws. Column 0 is never read.
				string[] dataLine = sr.ReadLine().Replace("\"", "").Split(delim);

				bool passed = true;
				
				// Column 4 holds the date. If it does not parse, dateStr becomes null and passed
				// false, so both test results record a failure and the series is written with
				// Locked 0.
				string dateStr = dataLine[4];
				try {
					DateTime.Parse(dateStr);
				}
				catch {
					dateStr = null;
					passed = false;
				}

				string last = dataLine[1];
				// Names are trimmed and then passed to NameFilter.Format with false; the middle
				// name is null for every row.
				last = NameFilter.Format(last.Trim(), false);

				string first = dataLine[2];
				first = NameFilter.Format(first.Trim(), false);

				string middle = null;

				string email = dataLine[3];
				
				// Every row gets the same fringe text "DFW" and no last-service date.
				string mail = "DFW";
				DateTime? lastService = null;

				PrimaryKey client = null;
				// Column 5 becomes the client key; if building the key throws, the row is skipped
				// with no insert, though it was already counted.
				try { client = new PrimaryKey(dataLine[5]); }
				catch { }
				if(client != null) {
					PrimaryKey badgeType = null;
					// Column 6 becomes the badge type key, and the row is skipped in the same way
					// if building it throws.
					try { badgeType = new PrimaryKey(dataLine[6]); }
					catch { }
					if(badgeType != null) {
						// Expiration is the parsed date plus one year, or now plus one year when
						// dateStr is null and Parse throws; for example 3/15/2020 gives 3/15/2021.
						DateTime expires = DateTime.Now;
						try { expires = DateTime.Parse(dateStr); }
						catch { }
						expires = expires.AddYears(1);

						// The badge number is fetched for this client before any insert for the
						// row.
						string badgenum = Badges.GetNextBadgeNum(inConnMgr, client);
						string comment = "Data provided by Pat Morrow";

						// The employee is created first because its key is needed by the email,
						// test series, badge and active-list rows.
						PrimaryKey newEmpKey = AddEmployee(cmd, first, middle, last, null, comment, divDFW, lastService, null, Employee.EClassification.eBadgingPerson, Employee.EStatus.eActive, true);
						AddEmpEmail(cmd, "Work", email, newEmpKey);

						sql = "INSERT testseries SET FK_Employees=@FK_Employees, Locked=@Locked, Comments=@Comments, FK_Clients=@FK_Clients";
						cmd.Reset(sql);
						cmd.AddInputParameter("@FK_Employees", newEmpKey);
						cmd.AddInputParameter("@Locked", passed ? 1 : 0);
						cmd.AddInputParameter("@Comments", comment);
						cmd.AddInputParameter("@FK_Clients", client);
						// The key Run returns is used below as FK_TestSeries on both test results
						// and as FK_Tests on the badge.
						PrimaryKey testSeriesRef = cmd.Run("testseries");

						// Pass/Fail test
						sql = "INSERT testresults SET FK_TestTypes=@FK_TestTypes, FK_TestAnswers=@FK_TestAnswers, "
							+ "Comments=@Comments, TestDate=@TestDate, Failed=@Failed, "
							+ "FK_TestSeries=@FK_TestSeries, SubTest=@SubTest";
						cmd.Reset(sql);
						// Test type 102 holds the pass/fail result with SubTest false; its
						// returned key is kept so the fringe row can reference it.
						cmd.AddInputParameter("@FK_TestTypes", 102);
						cmd.AddInputParameter("@FK_TestAnswers", passed ? passTestAnswer : failedTestAnswer);
						cmd.AddInputParameter("@Comments", comment);
						// TestDate is the time of the import, not the date read from the file.
						cmd.AddInputParameter("@TestDate", DateTime.Now);
						cmd.AddInputParameter("@Failed", !passed);
						cmd.AddInputParameter("@FK_TestSeries", testSeriesRef);
						cmd.AddInputParameter("@SubTest", false);
						PrimaryKey testResultsKey = cmd.Run("testresults");

						// DOT Decline/Accept test
						sql = "INSERT testresults SET FK_TestTypes=@FK_TestTypes, FK_TestAnswers=@FK_TestAnswers, "
							+ "Comments=@Comments, TestDate=@TestDate, Failed=@Failed, "
							+ "FK_TestSeries=@FK_TestSeries, SubTest=@SubTest";
						cmd.Reset(sql);
						// In sub-test type 99, Comments holds the raw date string, which is null
						// when it did not parse. Its answer and Failed flag follow the same null
						// test, so they always agree with passed.
						cmd.AddInputParameter("@FK_TestTypes", 99);
						cmd.AddInputParameter("@FK_TestAnswers", dateStr == null ? failedTestAnswerDOT : passTestAnswerDOT);
						cmd.AddInputParameter("@Comments", dateStr);
						cmd.AddInputParameter("@TestDate", DateTime.Now);
						cmd.AddInputParameter("@Failed", dateStr == null);
						cmd.AddInputParameter("@FK_TestSeries", testSeriesRef);
						cmd.AddInputParameter("@SubTest", true);
						cmd.Run();

						sql = "INSERT testfringe SET FK_TestFringeTypes=@FK_TestFringeTypes, TextValue=@TextValue, FK_TestResults=@FK_TestResults";
						cmd.Reset(sql);
						// The fringe value hangs off the pass/fail result, not the sub-test, whose
						// key is not kept.
						cmd.AddInputParameter("@FK_TestFringeTypes", 12);
						cmd.AddInputParameter("@TextValue", mail);
						cmd.AddInputParameter("@FK_TestResults", testResultsKey);
						cmd.Run();

						sql = "INSERT badges SET FK_Employees=@FK_Employees, FK_Tests=@FK_Tests, FK_Clients=@FK_Clients, FK_BadgeTypes=@FK_BadgeTypes,"
							+ "Status=@Status, BadgeNum=@BadgeNum, Expiration=@Expiration, Comments=@Comments, FK_AltClient=@FK_AltClient";
						cmd.Reset(sql);
						cmd.AddInputParameter("@FK_Employees", newEmpKey);
						cmd.AddInputParameter("@FK_Tests", testSeriesRef);
						cmd.AddInputParameter("@FK_Clients", client);
						cmd.AddInputParameter("@FK_BadgeTypes", badgeType);
						// New badges get Status 0 and reference the whole test series rather than
						// a single result.
						cmd.AddInputParameter("@Status", 0);
						cmd.AddInputParameter("@BadgeNum", badgenum);
						cmd.AddInputParameter("@Expiration", expires);
						cmd.AddInputParameter("@Comments", comment);
						cmd.AddInputParameter("@FK_AltClient", badgeAltClient);
						PrimaryKey badgekey = cmd.Run("badges");

						sql = "INSERT badge_activelist SET FK_Badges=@FK_Badges, FK_Employees=@FK_Employees, FK_Divisions=@FK_Divisions";
						cmd.Reset(sql);
						// The active-list row ties the badge to the employee under the same
						// division key used for the employee.
						cmd.AddInputParameter("@FK_Badges", badgekey);
						cmd.AddInputParameter("@FK_Employees", newEmpKey);
						cmd.AddInputParameter("@FK_Divisions", divDFW);
						cmd.Run();

					}
				}
				
			}

			sr.Close();
			cmd.Close();
		}

		/////////////////////////////////////////////////////////////
		private static bool TestEmployee(Query q, string id, bool testprefixes)
		{
			// With testprefixes set, the ID is tried with four prefixes in turn. Each of these
			// calls passes false, so recursion stops after one level. For id 1234 the lookups are
			// VALMEMEX1234, DAL1234, ELP1234 and FTW1234, stopping at the first hit. The bare ID
			// is not looked up in this branch.
			if(testprefixes) {
				if(TestEmployee(q, "VALMEMEX" + id, false))
					return true;

				if(TestEmployee(q, "DAL" + id, false))
					return true;

				if(TestEmployee(q, "ELP" + id, false))
					return true;

				if(TestEmployee(q, "FTW" + id, false))
					return true;

				return false;
			}

			// A match needs exactly one employees row with that EmployeeID; no row, or several,
			// gives false.
			string sql = "SELECT PK_Index, SSN, FirstName, LastName FROM employees WHERE EmployeeID=@EmployeeID";
			q.Reset(sql);
			q.AddInputParameter("@EmployeeID", id);
			if(q.Run().Rows.Count == 1)
				return true;

			return false;
		}

		/////////////////////////////////////////////////////////////
		private static void VerifyEmployeeListFromCougar(ConnMgr inConnMgr)
		{
			// Read by relative path from the working directory.
			StreamReader sr = new StreamReader("Employees.txt");

			// Created with empty SQL; TestEmployee resets it with the real SQL on every lookup.
			Query q = new Query(inConnMgr, "", "employees", false);

			while(!sr.EndOfStream) {
				string line = sr.ReadLine();
				line = line.Trim();

				// Only trimmed lines of at least 80 characters are checked; shorter lines are
				// skipped.
				if(line.Length >= 80) {
					bool testprefixes = false;
					// The ID is the text before the first space. A long line with no space makes
					// IndexOf return -1, and Substring then throws. Because of the Trim the line
					// cannot start with a space, so the ID is never empty.
					var idx = line.IndexOf(' ');
					var id = line.Substring(0, idx);
					// IDs that start with a digit are looked up only under the four prefixes; all
					// other IDs are looked up as they stand.
					if(Char.IsDigit(id[0]))
						testprefixes = true;

					TestEmployee(q, id, testprefixes);
				}
			}

			sr.Close();
			q.Close();
		}

		/////////////////////////////////////////////////////////////
		private static void ImportActData(ConnMgr inConnMgr, ref int processed)
		{
			// Fields are split on tabs. Quotes are handled only by stripping them from the company
			// name.
			char[] delim = { '\t' };
			StreamReader sr = new StreamReader("act.csv");
			sr.ReadLine();			// Throw away the header

			NonQuery cmd = new NonQuery(inConnMgr);

			// Every imported client goes under this division key, value 7.
			PrimaryKey clientDivision = new PrimaryKey(7);

			while(!sr.EndOfStream) {
				// processed counts every line read, skipped lines included, and it also drives the
				// skip below.
				processed++;
				string readline = sr.ReadLine();

				// Lines are imported only once processed reaches 1482, so the first 1481 data
				// lines after the header are read and discarded.
				if(processed >= 1482) {

					// Each imported line needs at least 67 fields because index 66 is read; a
					// shorter line throws.
					string[] dataLine = readline.Split(delim);

					// ClientCompanyName
					string? name1 = dataLine[9];

					// StreetAddress
					string? street = dataLine[1];

					// StreetAddress
					string? street2 = dataLine[2];

					// StreetAddress
					string? street3 = dataLine[3];

					// City
					string? city = dataLine[8];

					// State
					string? state = dataLine[54];

					// Zip?
					string? zip = dataLine[66];

					string? country = dataLine[55];

					// Contact
					string? contact = dataLine[19];

					// Number
					string? phone = dataLine[34];

					// Ext
					string? extension = dataLine[39];

					// CompanyShortname
					string? shortName = dataLine[13];

					// Email
					string? email = dataLine[15];

					string? faxNum = dataLine[47];

					string? faxExt = dataLine[16];

					string? cellNum = dataLine[18];

					string? cellExt = dataLine[17];

					string? otherNum = dataLine[5];

					string? otherExt = dataLine[4];

					// Position??
					string? title = dataLine[29];

					// Comment
					string? comment = dataLine[64];

					// Rows with an empty company name are skipped before any insert. Split never
					// yields null, so only the empty case can occur.
					if(name1 == null || name1.Length == 0)
						continue;
					name1 = name1.Replace("\"", "");

					// Each row creates its client through AddClient as a pending commercial
					// client, and the returned key becomes the contact's parent.
					PrimaryKey clientKey = AddClient(cmd, name1, "Imported Contact", clientDivision, Client.EType.eCommercial, Client.EClassification.eClient, Client.EStatus.ePending);

					// The contact comment joins the comment, title and short-name columns with
					// CRLF, skipping any that are empty. For example, an empty comment, title
					// Manager and short name ABC give Manager, then a CRLF, then ABC.
					string commentText = "";
					if(comment != null && comment.Length > 0)
						commentText = comment;

					if(title != null && title.Length > 0) {
						if(commentText.Length > 0)
							commentText += "\r\n";
						commentText += title;
					}

					if(shortName != null && shortName.Length > 0) {
						if(commentText.Length > 0)
							commentText += "\r\n";
						commentText += shortName;
					}

					// An extension longer than 20 characters is replaced with an empty string
					// before the contact is written.
					if(extension != null && extension.Length > 20)
						extension = "";

					PrimaryKey contactKey = AddContact(cmd, contact, extension, phone, country, commentText, clientKey);

					// An address is written only when the first street field is non-empty; the
					// second and third street fields are added on new lines when present.
					if(street != null && street.Length > 0) {
						string addressStr = street;
						if(street2 != null && street2.Length > 0)
							addressStr += "\r\n" + street2;

						if(street3 != null && street3.Length > 0)
							addressStr += "\r\n" + street3;

						// A state longer than 2 characters, or a zip longer than 10, is blanked
						// rather than stored.
						if(state.Length > 2)
							state = "";

						if(zip.Length > 10)
							zip = "";

						AddAddress(cmd, "Work", addressStr, city, state, zip, contactKey);
					}

					if(email != null && email.Length > 0) {
						AddEmail(cmd, "Work", email, contactKey);
					}

					// Each phone field is written only when its number is non-empty, together with
					// the extension column read for it above.
					if(faxNum != null && faxNum.Length > 0) {
						AddPhoneNumber(cmd, "Work", faxNum, faxExt, contactKey);
					}

					if(cellNum != null && cellNum.Length > 0) {
						AddPhoneNumber(cmd, "Fax", cellNum, cellExt, contactKey);
					}

					if(otherNum != null && otherNum.Length > 0) {
						AddPhoneNumber(cmd, "Other", otherNum, otherExt, contactKey);
					}
				}
			}

			cmd.Close();
			sr.Close();
		}

	}
}
