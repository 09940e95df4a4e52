/*
 * Holds one-off import and data-maintenance routines and the small holder types they use. The
 * importers read tab-delimited text picked through a file dialog and split each record into
 * client, contact, phone, email and address rows. Those rows are inserted through one shared
 * NonQuery, with Reset called before each statement. Each Add helper returns the key from Run, and
 * later inserts use that key as their parent foreign key. Other routines query payroll, enrollment
 * or shift tables, then write a CSV, email a text summary, add employees to a group, or merge
 * duplicate employment-history rows. ContractLineItem forms a parent-linked tree whose getters
 * fall back to, or combine with, ancestor values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Metrics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Syncfusion.PdfViewer.Windows;

namespace HQ.App
{
	internal partial class Importers
	{
		/// <summary>
		/// Outcome counters for a set of exams. Each Exam constructor adds one to DI, NDI or INC
		/// according to its result code. Questions starts with four per-question tallies whose IDs
		/// are R1 to R4.
		/// </summary>
		private class BGRData
		{
			public int TotalTests {  get; set; }
			public int DI { get; set; }
			public int DI_Admissions { get; set; }
			public int NDI { get; set; }
			public int NDI_Admissions { get; set; }
			public int INC { get; set; }
			public int INC_Admissions { get; set; }
			public QuestionResults[] Questions { get; set; } =
			[
				new ("R1"),
				new("R2"),
				new("R3"),
				new("R4"),
			];

			/// <summary>
			/// Tally for one question. Its ID comes from the primary-constructor argument, and
			/// every count starts at zero.
			/// </summary>
			public class QuestionResults(string id)
			{
				public string ID { get; set; } = id;
				public int Total { get; set; }
				public int Truthful { get; set; }
				public int Truthful_Admissions { get; set; }
				public int Deceptive { get; set; }
				public int Deceptive_Admissions { get; set; }
				public int Inconclusive { get; set; }
				public int Inconclusive_Admissions { get; set; }
			}
		}

		/// <summary>
		/// AssocRelevant points to another Question, so questions can be linked in pairs or chains.
		/// </summary>
		private class Question(PrimaryKey key)
		{
			public PrimaryKey Key { get; set; } = key;
			public string? ID { get; set; }
			public string? Text { get; set; }
			public Question? AssocRelevant { get; set; }
		}


		private class QuestionResponse
		{
			public Question? Question { get; set; }
			public string? Answer { get; set; }
			public string? Response { get; set; }
			public string? PossibleAdmissions { get; set; }
		}


		private class RelevantResponse
		{
			public Question? Question { get; set; }
			public Tests.EInstCode InstCode { get; set; }
			public string? PossibleAdmissions { get; set; }
			public string? PreTest { get; set; }
			public string? PostTest { get; set; }
			public string? ModText { get; set; }
			/// <summary>
			/// Returns ModText when it is set and otherwise the question's own text. When ModText
			/// is null, Question must be set, or the null-forgiving access throws
			/// NullReferenceException.
			/// </summary>
			public string? QText { get => ModText ?? Question!.Text; }
		}


		private class Exam
		{
			/// <summary>
			/// Builds the exam from a result row and, as a side effect, updates the shared BGRData
			/// counters. Constructing an Exam twice from the same row counts it twice.
			/// </summary>
			public Exam(DataRow row, BGRData bgr)
			{
				Key = new(row, PrimaryKey.EOwner.eUnknown);
				// A null InstResponseCode becomes eNoInstCode. Any other value must be boxed as a
				// long for the cast to succeed.
				InstCode = row.IsNull("InstResponseCode") ? Tests.EInstCode.eNoInstCode : (Tests.EInstCode)(long)row["InstResponseCode"];

				// Only deceptive, truthful and inconclusive codes are counted. eNoInstCode and any
				// other code leave every counter unchanged.
				switch (InstCode)
				{
				case Tests.EInstCode.eDeceptive:
					bgr.DI++;
					break;

				case Tests.EInstCode.eTruthful:
					bgr.NDI++;
					break;

				case Tests.EInstCode.eInconclusive:
					bgr.INC++;
					break;
				}
			}

			public PrimaryKey Key { get; set; }
			public Tests.EInstCode InstCode { get; set; }
			public List<QuestionResponse> QResponses { get; set; } = [];
			public List<RelevantResponse> RResponses { get; set; } = [];
		}


		private class PTResponse
		{
			public string? QuestionID { get; set; }
			public string? Reason { get; set; }
		}


		/// <summary>
		/// Starting from a fixed date, steps through consecutive three-month periods up to today.
		/// For each period it counts the listed employees who have any payroll rows and totals
		/// their regular plus overtime wages, then emails a plain-text summary.
		/// </summary>
		private static void RetrieveHireActStats(ConnMgr inConnMgr)
		{
			int i = 0;
			DateTime pe1 = new(2010, 1, 1);
			DateTime pe2 = pe1.AddMonths(3);
			decimal[] amttotal = new decimal[5];
			int[] wrktotal = new int[5];

			// A period is processed only when its end is before today, so the current, unfinished
			// quarter is left out.
			while (pe2 < DateTime.Today)
			{
				// The ID list is reopened for every period and read from the start. It holds one
				// employee ID per line and is opened relative to the working directory.
				StreamReader sr = new("RPSPRMSD1.csv");
				decimal amt = 0;
				int wrk = 0;
				// The PayDay filter is half-open, start inclusive and end exclusive. A pay day
				// that falls exactly on a boundary therefore lands only in the later period.
				string qry = "SELECT RegularWages, OTWages FROM sch_payrolldata INNER JOIN employees ON sch_payrolldata.FK_Employees=employees.PK_Index INNER JOIN acct_prbatches ON sch_payrolldata.FK_Batch=acct_prbatches.PK_Index INNER JOIN acct_payroll ON acct_prbatches.FK_Payroll=acct_payroll.PK_Index WHERE employees.EmployeeID=@EmployeeID AND acct_payroll.PayDay<@PeriodEnd AND acct_payroll.PayDay>=@PeriodStart";
				Query q = new(inConnMgr, qry, "sch_payrolldata", false);
				while (!sr.EndOfStream)
				{
					string empid = sr.ReadLine()!;
					empid = empid.Trim();
					// The same Query object is reused for every ID, and Reset is called before the
					// three parameters are added again.
					q.Reset(qry);
					q.AddInputParameter("@EmployeeID", empid);
					q.AddInputParameter("@PeriodStart", pe1);
					q.AddInputParameter("@PeriodEnd", pe2);
					DataTable dt = q.Run();
					// An employee with no rows in the period is not counted as a worker. wrk
					// counts employees, not payroll rows.
					if (dt.Rows.Count == 0)
						continue;
					wrk++;
					foreach (DataRow row in dt.Rows)
					{
						// The wage columns are unboxed as float before conversion, so a column of
						// any other type, or DBNull, throws InvalidCastException.
						decimal reg = (decimal)(float)row["RegularWages"];
						decimal ot = (decimal)(float)row["OTWages"];
						amt += reg + ot;
					}
				}
				sr.Close();
				q.Close();
				amttotal[i] = amt;
				wrktotal[i] = wrk;
				i++;
				// The next period starts where this one ended, so periods neither overlap nor
				// leave gaps.
				pe1 = pe2;
				pe2 = pe1.AddMonths(3);
			}
			// Numbers the periods from 1 and formats the amount with the current culture's
			// currency format.
			StringBuilder sb = new();
			for (int j = 0; j < i; j++)
			{
				sb.AppendLine("Period " + (j + 1).ToString());
				sb.AppendLine("  Workers:  " + wrktotal[j].ToString());
				sb.AppendLine("  Amount:  " + amttotal[j].ToString("C2"));
				sb.AppendLine();
			}
			SmtpClient client = new("smtp.mailserver.example");
			client.Send("it@mailserver.example", "reports@mailserver.example", "Hire Act Data", sb.ToString());
		}


		/// <summary>
		/// Finds payrolls that have a batch in division 13 and also a batch in another division.
		/// For each pair it joins the same employee's payroll rows for the same week across both
		/// batches. The matches go to Comparison.csv, grouped under the other batch's transaction
		/// date.
		/// </summary>
		private static void AnalyzeRPSDLeonOverlap(ConnMgr inConnMgr)
		{
			// Find batches.
			string qry = "SELECT PK_Index, FK_Payroll FROM acct_prbatches WHERE FK_Divisions=13";
			Query q = new(inConnMgr, qry, "acct_prbatches", false);
			DataTable batches = q.Run();
			// Builds a comma-separated SQL IN list of the payroll keys. For example, payrolls 4, 9
			// and 12 give "(4, 9, 12)".
			string pays = "(";
			bool first = true;
			foreach (DataRow row in batches.Rows)
			{
				if (first)
					first = false;
				else
					pays += ", ";
				pays += $"{(long)row["FK_Payroll"]}";
			}
			pays += ")";

			// Find matchups.
			qry = "SELECT PK_Index, FK_Payroll, PRTransDate FROM acct_prbatches WHERE FK_Divisions<>13 AND FK_Payroll IN " + pays;
			q.Reset(qry);
			DataTable batches2 = q.Run();

			StreamWriter sw = new("Comparison.csv");
			sw.WriteLine("EmployeeID, SSN, Last Name, First Name, Regular Hours, Regular Rate, Regular Wages, OT Hours, OT Rate, OT Wages, Regular Hours, Regular Rate, Regular Wages, OT Hours, OT Rate, OT Wages");

			foreach (DataRow row in batches2.Rows)
			{
				PrimaryKey pay = new(row, "FK_Payroll", PrimaryKey.EOwner.eUnknown);
				PrimaryKey rpsbatch = new(row, PrimaryKey.EOwner.eUnknown);
				PrimaryKey? dleonbatch = null;

				// Linear search for the division-13 batch with the same payroll. If several share
				// it, the first one in the result wins.
				foreach (DataRow row2 in batches.Rows)
				{
					if (pay == (long)row2["FK_Payroll"])
					{
						dleonbatch = new(row2, PrimaryKey.EOwner.eUnknown);
						break;
					}
				}

				// Pairs with no matching division-13 batch are skipped.
				if (dleonbatch == null)
					continue;

				// Self-join of sch_payrolldata. Unprefixed columns come from the other-division
				// batch, and D-prefixed columns come from the division-13 batch of the same
				// employee and week.
				qry = "SELECT DISTINCT sch_payrolldata.RegularHours, sch_payrolldata.OTHours, sch_payrolldata.RegularRate,sch_payrolldata.OTRate, sch_payrolldata.RegularWages, sch_payrolldata.OTWages,"
					+ "daldevan.RegularHours AS DRegularHours, daldevan.OTHours AS DOTHours, daldevan.RegularRate AS DRegularRate,daldevan.OTRate AS DOTRate, daldevan.RegularWages AS DRegularWages, daldevan.OTWages AS DOTWages,"
					+ "employees.EmployeeID, employees.FirstName, employees.LastName, employees.SSN FROM sch_payrolldata INNER JOIN sch_payrolldata AS daldevan ON sch_payrolldata.FK_Employees=daldevan.FK_Employees"
					+ " INNER JOIN employees ON sch_payrolldata.FK_Employees=employees.PK_Index"
					+ " WHERE sch_payrolldata.FK_Batch=@VALMEMEXBatch AND daldevan.FK_Batch=@DaldeVanBatch AND sch_payrolldata.Week=daldevan.Week"
					+ " ORDER BY SSN, sch_payrolldata.Week";

				q.Reset(qry);
				q.AddInputParameter("@VALMEMEXBatch", rpsbatch);
				q.AddInputParameter("@DaldeVanBatch", dleonbatch);
				DataTable r = q.Run();
				if (r.Rows.Count == 0)
					continue;

				// The date header is written only when at least one joined row exists. Rows that
				// the hours filter drops still leave this header in place.
				sw.WriteLine(((DateTime)row["PRTransDate"]).ToShortDateString());

				foreach (DataRow r2 in r.Rows)
				{
					decimal hours = 0;
					hours += (decimal)(float)r2["RegularHours"];
					hours += (decimal)(float)r2["OTHours"];
					hours += (decimal)(float)r2["DRegularHours"];
					hours += (decimal)(float)r2["DOTHours"];
					// Only weeks whose combined hours across both batches reach 40 are written.
					// For example, 30 + 0 + 12 + 0 = 42 is written, while 20 + 0 + 15 + 0 = 35 is
					// skipped.
					if (hours < 40)
						continue;

					sw.WriteLine("{0}, '{1}', {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}",
						r2["EmployeeID"], r2["SSN"], r2["LastName"], r2["FirstName"], r2["RegularHours"], r2["RegularRate"], r2["RegularWages"],
						r2["OTHours"], r2["OTRate"], r2["OTWages"], r2["DRegularHours"], r2["DRegularRate"], r2["DRegularWages"],
						r2["DOTHours"], r2["DOTRate"], r2["DOTWages"]);
				}
			}
			sw.Close();
			q.Close();
		}


		/// <summary>
		/// Adds each distinct employee enrolled with status 10 in a class of offering 15 to group
		/// 170. Rows with a null employee key are skipped.
		/// </summary>
		private static void ExportEmployeesToGroupByClassOffering(ConnMgr inConnMgr)
		{
			string qry = "SELECT DISTINCT aca_students.FK_Employees FROM aca_students LEFT JOIN aca_classes ON aca_students.FK_Classes=aca_classes.PK_Index"
			             + " WHERE aca_students.Status=@Status AND FK_Offerings=15";
			Query q = new(inConnMgr, qry, "aca_students", false);
			q.AddInputParameter("@Status", 10);
			DataTable dt = q.Run();
			q.Close();
			
			PrimaryKey gkey = new(170);

			NonQuery r = new(inConnMgr);
			foreach (DataRow row in dt.Rows)
			{
				if (!row.IsNull("FK_Employees"))
					Groups.AddGroupMem(r, gkey, new(row, "FK_Employees", PrimaryKey.EOwner.eUnknown));
			}
		}


		/// <summary>
		/// Adds each distinct employee with an actual shift at a site under contract 435 to group
		/// 170. The WHERE on sites drops rows the LEFT JOINs leave unmatched, so the joins act as
		/// inner joins.
		/// </summary>
		private static void ExportContractEmployeesToGroup(ConnMgr inConnMgr)
		{
			string qry = "SELECT DISTINCT sch_actualshifts.FK_Employees FROM sch_actualshifts LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index"
			             + " LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index"
			             + " LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index WHERE sites.FK_Contracts=435";
			Query q = new(inConnMgr, qry, "sch_actualshifts", false);
			DataTable dt = q.Run();
			q.Close();
			
			PrimaryKey gkey = new(170);

			NonQuery r = new(inConnMgr);
			foreach (DataRow row in dt.Rows)
			{
				if (!row.IsNull("FK_Employees"))
					Groups.AddGroupMem(r, gkey, new(row, "FK_Employees", PrimaryKey.EOwner.eUnknown));
			}
		}


		/// <summary>
		/// Rows are sorted by employee and then assignment, so duplicates sit next to each other.
		/// Each run of rows with the same pair collapses into its first row, which takes the
		/// earliest FirstAssignment and latest LastAssignment. The other rows in the run are
		/// deleted. For example, day ranges 5–10, 3–8 and 7–12 become 3–12 on the first row.
		/// </summary>
		private static void NormalizeEmpHistory(ConnMgr inConnMgr)
		{
			string qry = "SELECT * FROM sch_emphistory ORDER BY FK_Employees, FK_Assignments";
			Query q = new(inConnMgr, qry, "sch_emphistory", false);
			DataTable dt = q.Run();
			q.Close();

			NonQuery n = new(inConnMgr);
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				DataRow row = dt.Rows[i];
				// A row with no assignment is never merged or deleted. Inside the inner loop, such
				// a row also ends the current run.
				if (row.IsNull("FK_Assignments"))
					continue;
				bool upd = false;
				// Remembers the run's first row, so the deletes can cover every row after it up to
				// the last matched index.
				int i1 = i;
				PrimaryKey pk = new(row, PrimaryKey.EOwner.eUnknown);
				PrimaryKey fke = new(row, "FK_Employees");
				PrimaryKey fka = new(row, "FK_Assignments");
				// FirstAssignment and LastAssignment must be non-null on merged rows, because
				// casting DBNull to DateTime throws.
				DateTime fa = (DateTime)row["FirstAssignment"];
				DateTime la = (DateTime)row["LastAssignment"];

				while (i + 1 < dt.Rows.Count)
				{
					row = dt.Rows[++i];
					if (row.IsNull("FK_Assignments") ||
						fka != (long)row["FK_Assignments"] ||
						fke != (long)row["FK_Employees"])
					{
						// Steps back so the outer loop's increment lands on the row that ended the
						// run, which then starts the next run.
						i--;
						break;
					}
					DateTime fa2 = (DateTime)row["FirstAssignment"];
					DateTime la2 = (DateTime)row["LastAssignment"];
					if (fa2 < fa)
					{
						fa = fa2;
						upd = true;
					}
					if (la2 > la)
					{
						la = la2;
						upd = true;
					}
				}
				// The update runs only when a later row widened the range, and it also resets
				// Hours_Week to 0. The deletes below run either way.
				if (upd)
				{
					qry = "UPDATE sch_emphistory SET FirstAssignment=@FirstAssignment, LastAssignment=@LastAssignment,Hours_Week=@Hours_Week WHERE PK_Index=@PK_Index";
					n.Reset(qry);
					n.AddInputParameter("@PK_Index", pk);
					n.AddInputParameter("@FirstAssignment", fa);
					n.AddInputParameter("@LastAssignment", la);
					n.AddInputParameter("@Hours_Week", 0m);
					n.Run();
				}
				qry = "DELETE FROM sch_emphistory WHERE PK_Index=@PK_Index";
				for (int j = i1 + 1; j <= i; j++)
				{
					n.Reset(qry);
					n.AddInputParameter("@PK_Index", dt.Rows[j]["PK_Index"]);
					n.Run();
				}
			}
			n.Close();
		}


		/// <summary>
		/// Shows a standard open-file dialog. It returns null on Cancel and otherwise the chosen
		/// path.
		/// </summary>
		private static string? GetFile()
		{
			OpenFileDialog openFileDialog = new();
			if (openFileDialog.ShowDialog() == DialogResult.Cancel)
				return null;
			return openFileDialog.FileName;
		}


		/// <summary>
		/// Reads a file of up to three tab-separated columns. Each column is a vertical stream of
		/// records: agency name, a title-and-name line, a street line, a "city, state zip" line,
		/// then any number of email, phone or fax lines. Each record becomes a pending client with
		/// one contact, a work address and that contact's emails and phones.
		/// </summary>
		private static void Import_Sheriffs(ConnMgr inConnMgr, ref int processed)
		{
			string? fname = GetFile();
			if (fname == null)
				return;

			char[] tsplit = {'\t'};
			char[] spsplit = {' '};

			StreamReader sr = new(fname);
			NonQuery n = new(inConnMgr);
			PrimaryKey key = new(7);	// Imported

			// Collects each column's non-blank cells into its own list. Blank cells therefore do
			// not split records, and records are read one column at a time.
			List<string>[] lines = new List<string>[3];
			for (int i = 0; i < 3; i++)
				lines[i] = [];

			while (!sr.EndOfStream)
			{
				string[] line = sr.ReadLine()!.Replace("\"", "").Split(tsplit);
				// Lines with more than three tab-separated fields are dropped entirely.
				if (line.Length < 1 || line.Length > 3)
					continue;
				if (line.Length >= 1 && line[0].Length > 0)
					lines[0].Add(line[0]);
				if (line.Length >= 2 && line[1].Length > 0)
					lines[1].Add(line[1]);
				if (line.Length >= 3 && line[2].Length > 0)
					lines[2].Add(line[2]);
			}
			sr.Close();

			for (int j = 0; j < 3; j++)
			{
				for (int i = 0; i < lines[j].Count; i++)
				{
					// The index advances inside the body as each fixed line is consumed. The
					// for-loop's own increment then moves past the last line read.
					string sherName = lines[j][i++].Trim();
					string[] wkname = lines[j][i++].Trim().Split(spsplit);
					string t;
					string m;
					string l;
					string w;
					// Words are split on single spaces, so consecutive spaces give empty words
					// that still count. One word is a title only. Two are title and last name,
					// three add a first name, and four or more give title, first, middle and last,
					// dropping any extra words.
					switch (wkname.Length)
					{
					case 0:
						continue;
					case 1:
						t = wkname[0];
						m = "";
						l = "";
						w = "";
						break;
					case 2:
						t = wkname[0];
						m = "";
						l = "";
						w = wkname[1];
						break;
					case 3:
						t = wkname[0];
						m = wkname[1];
						l = "";
						w = wkname[2];
						break;
					default:
						t = wkname[0];
						m = wkname[1];
						l = wkname[2];
						w = wkname[3];
						break;
					}
					// Postpone separating First and Last name strings.

					PrimaryKey cl = AddClient(n, sherName, "Imported Sheriff", key, Client.EType.eLocalGovernment, Client.EClassification.eClient, Client.EStatus.ePending);
					// The mapping is m to first name, l to middle name, w to last name and t to
					// title. For example, "Sheriff A B C" gives title Sheriff, first A, middle B,
					// last C.
					PrimaryKey ck = AddContact(n, m, l, w, t, null, cl);

					char[] addrsplit = {','};
					string aline = lines[j][i++];
					// The city is the text before the first comma, and the zip is the last
					// space-separated word after it. The state is always TX. For example, "Town,
					// TX 75001" gives city Town and zip 75001. The line must contain a comma, or
					// csz[1] throws.
					string[] csz = lines[j][i++].Split(addrsplit);
					string[] sz0 = csz[1].Split(spsplit);
					AddAddress(n, "Work", aline, csz[0].Trim(), "TX", sz0[^1].Trim(), ck);
					// Consumes contact lines until one matches no pattern. A line that starts with
					// "Email:" or contains '@' is an email. A line that starts with "(" or "Fax:"
					// is a phone.
					for (; i < lines[j].Count; i++)
					{
						string lstr = lines[j][i];
						if (lstr.StartsWith("Email:") || lstr.Contains('@'))
						{
							string? str;
							// An email line starting with E keeps the text after its first colon.
							// With no colon, IndexOf gives -1 and the +1 keeps the whole line.
							if (lstr.StartsWith("E"))
							{
								int i2 = lstr.IndexOf(':') + 1;
								// Nothing after the colon ends this record's contact lines without
								// stepping back, so the outer increment skips past this line.
								if (i2 >= lstr.Length)
									break;
								str = lstr.Substring(i2);
							}
							else
							{
								str = lstr;
							}
							AddEmail(n, "Work", str, ck);
						}
						else if (lstr.StartsWith("(") || lstr.StartsWith("Fax:"))
						{
							// The number is taken from the first '(' onward. A "Fax:" line without
							// one ends the record and is skipped.
							int i2 = lstr.IndexOf('(');
							if (i2 == -1)
								break;
							string num = lstr.Substring(i2);
							num = PhoneNumFilter.Strip(num);
							string descr = "Work";
							if (lstr.StartsWith("F"))
								descr = "Fax";
							AddPhoneNumber(n, descr, num, null, ck);
						}
						else
						{
							// Steps back so the outer loop's increment returns to this line, which
							// is then read as the next record's agency name.
							i--;
							break;
						}
					}
					// Counts records, not lines.
					processed++;
				}
			}
		}


		/// <summary>
		/// Reads one record per line after a header line. The columns are: 0 title, 1 full name, 2
		/// agency name, 3 and 4 street lines, 5 city with an optional state after a comma, 6 zip
		/// and 7 phone. Every line needs at least eight fields, or indexing throws.
		/// </summary>
		private static void Import_LEAs(ConnMgr inConnMgr, ref int processed)
		{
			string? fname = GetFile();
			if (fname == null)
				return;

			char[] tsplit = {'\t'};
			char[] spsplit = {' '};

			StreamReader sr = new(fname);
			_ = sr.ReadLine();	// Skip header.
			NonQuery n = new(inConnMgr);
			PrimaryKey key = new(7);	// Imported

			while (!sr.EndOfStream)
			{
				string[] line = sr.ReadLine()!.Replace("\"", "").Split(tsplit);
				PrimaryKey cl = AddClient(n, line[2].Trim(), "Imported LE Agency", key, Client.EType.eLocalGovernment, Client.EClassification.eClient, Client.EStatus.ePending);
				string[] name = line[1].Trim().Split(spsplit);
				// Takes the first word as first name and the last word as last name when there are
				// at least two words. A middle name is kept only when there are exactly three
				// words. For example, "A B C" gives A/B/C, "A C" gives A//C, and "A B C D" gives
				// A, an empty middle name, and D.
				string f = name.Length == 0 ? "" : name[0];
				f = NameFilter.Format(f, false);
				string m = name.Length == 3 ? name[1] : "";
				m = NameFilter.Format(m, false);
				string l = name.Length <= 1 ? "" : name[name.Length - 1];
				l = NameFilter.Format(l, false);
				PrimaryKey ck = AddContact(n, f, m, l, line[0].Trim(), null, cl);
				// Only a phone of exactly ten characters after trimming is stored.
				string ph = line[7].Trim();
				if (ph.Length == 10)
					AddPhoneNumber(n, "Work", ph, null, ck);

				char[] csplit = {','};
				// The second street line, when present, is appended after a newline.
				string aline = $"{line[3].Trim()}{(line[4].Length == 0 ? "" : "\n")}{line[4].Trim()}";
				string[] arr = line[5].Split(csplit);
				// The state defaults to TX when column 5 has no comma. Otherwise the text after
				// the first comma is trimmed and upper-cased.
				AddAddress(n, "Work", aline, arr[0].Trim(), arr.Length < 2 ? "TX" : arr[1].Trim().ToUpper(), line[6].Trim(), ck);
				processed++;
			}
			sr.Close();
		}


		/// <summary>
		/// Inserts an employee row using the INSERT ... SET form and returns the key from Run. The
		/// SSN is stripped by SSNFilter when non-null, enums are stored as their integer values,
		/// and gender is 'M' or 'F'.
		/// </summary>
		private static PrimaryKey AddEmployee(NonQuery q, string fname, string mname, string lname, string suffix, string? comments, PrimaryKey division, DateTime? dob, string ssn, Employee.EClassification cl, Employee.EStatus st, bool male)
		{
			if (ssn != null)
				ssn = SSNFilter.Strip(ssn);
			string qs = "INSERT INTO employees SET FirstName=@FirstName, MiddleName=@MiddleName, LastName=@LastName, Suffix=@Suffix,Comments=@Comments, DOB=@DOB, SSN=@SSN, Gender=@Gender,FK_Divisions=@FK_Divisions, Classification=@Classification, Status=@Status";
			q.Reset(qs);
			q.AddInputParameter("@FirstName", fname);
			q.AddInputParameter("@MiddleName", mname);
			q.AddInputParameter("@LastName", lname);
			q.AddInputParameter("@Suffix", suffix);
			q.AddInputParameter("@Comments", comments);
			q.AddInputParameter("@DOB", dob);
			q.AddInputParameter("@SSN", ssn);
			q.AddInputParameter("@FK_Divisions", division);
			q.AddInputParameter("@Classification", (int)cl);
			q.AddInputParameter("@Status", (int)st);
			q.AddInputParameter("@Gender", male ? 'M' : 'F');
			return q.Run("employees");
		}


		/// <summary>
		/// Inserts a client that is always marked Active and returns the key from Run, which the
		/// contact insert uses as its parent.
		/// </summary>
		private static PrimaryKey AddClient(NonQuery q, string name, string comments, PrimaryKey division, Client.EType inType, Client.EClassification inClass, Client.EStatus inStatus)
		{
			string qs = "INSERT INTO clients SET Name=@Name, Comments=@Comments, Active=@Active,FK_Divisions=@FK_Divisions, Type=@Type, Classification=@Classification, Status=@Status";
			q.Reset(qs);
			q.AddInputParameter("@Name", name);
			q.AddInputParameter("@Comments", comments);
			q.AddInputParameter("@Active", true);
			q.AddInputParameter("@FK_Divisions", division);
			q.AddInputParameter("@Type", (int)inType);
			q.AddInputParameter("@Classification", (int)inClass);
			q.AddInputParameter("@Status", (int)inStatus);
			return q.Run("clients");
		}


		/// <summary>
		/// An empty comment is passed as null rather than as an empty string.
		/// </summary>
		private static PrimaryKey AddContact(NonQuery q, string fname, string mname, string lname, string title, string? inComments, PrimaryKey client)
		{
			if (inComments != null && inComments.Length == 0)
				inComments = null;
			string qs = "INSERT INTO contacts SET FName=@FName, MName=@MName, LName=@LName, Title=@Title,Comments=@Comments, FK_Clients=@FK_Clients";
			q.Reset(qs);
			q.AddInputParameter("@FName", fname);
			q.AddInputParameter("@MName", mname);
			q.AddInputParameter("@LName", lname);
			q.AddInputParameter("@Title", title);
			q.AddInputParameter("@Comments", inComments);
			q.AddInputParameter("@FK_Clients", client);
			return q.Run("contacts");
		}


		/// <summary>
		/// Returns null without inserting when the number is empty, before or after
		/// PhoneNumFilter.Strip. An empty extension becomes null. Any exception from the insert is
		/// swallowed and also returns null, so callers cannot tell a skip from a failure.
		/// </summary>
		private static PrimaryKey? AddPhoneNumber(NonQuery q, string descr, string? number, string? ext, PrimaryKey contact)
		{
			if (number == null || number.Length == 0)
				return null;
			if (ext != null && ext.Length == 0)
				ext = null;
			number = PhoneNumFilter.Strip(number);
			if (number == null || number.Length == 0)
				return null;
			try
			{
				string qs = "INSERT INTO phonenums SET Descr=@Descr, Number=@Number, Ext=@Ext,FK_Contacts=@FK_Contacts";
				q.Reset(qs);
				q.AddInputParameter("@Descr", descr);
				q.AddInputParameter("@Number", number);
				q.AddInputParameter("@Ext", ext);
				q.AddInputParameter("@FK_Contacts", contact);
				return q.Run("phonenums");
			}
			catch
			{
				return null;
			}
		}


		/// <summary>
		/// Same as AddPhoneNumber, but the row is linked to an employee instead of a contact, and
		/// that employee key may be null.
		/// </summary>
		private static PrimaryKey? AddEmpPhoneNumber(NonQuery q, string descr, string? number, string? ext, PrimaryKey? empkey)
		{
			if (number == null || number.Length == 0)
				return null;
			if (ext != null && ext.Length == 0)
				ext = null;
			number = PhoneNumFilter.Strip(number);
			if (number == null || number.Length == 0)
				return null;
			try
			{
				string qs = "INSERT INTO phonenums SET Descr=@Descr, Number=@Number, Ext=@Ext,FK_Employees=@FK_Employees";
				q.Reset(qs);
				q.AddInputParameter("@Descr", descr);
				q.AddInputParameter("@Number", number);
				q.AddInputParameter("@Ext", ext);
				q.AddInputParameter("@FK_Employees", empkey);
				return q.Run("phonenums");
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Inserts the address text as given, without validating it. Any exception during the
		/// insert returns null.
		/// </summary>
		private static PrimaryKey? AddEmail(NonQuery q, string descr, string address, PrimaryKey contact)
		{
			string qs = "INSERT INTO emails SET Descr=@Descr, Address=@Address,FK_Contacts=@FK_Contacts";
			try
			{
				q.Reset(qs);
				q.AddInputParameter("@Descr", descr);
				q.AddInputParameter("@Address", address);
				q.AddInputParameter("@FK_Contacts", contact);
				return q.Run("emails");
			}
			catch
			{
				return null;
			}
		}


		/// <summary>
		/// Employee-linked form of AddEmail. Any exception during the insert returns null.
		/// </summary>
		private static PrimaryKey? AddEmpEmail(NonQuery q, string descr, string address, PrimaryKey? empkey)
		{
			string qs = "INSERT INTO emails SET Descr=@Descr, Address=@Address,FK_Employees=@FK_Employees";
			try
			{
				q.Reset(qs);
				q.AddInputParameter("@Descr", descr);
				q.AddInputParameter("@Address", address);
				q.AddInputParameter("@FK_Employees", empkey);
				return q.Run("emails");
			}
			catch
			{
				return null;
			}
		}


		/// <summary>
		/// Contact-linked address insert. Any exception returns null instead of propagating.
		/// </summary>
		private static PrimaryKey? AddAddress(NonQuery q, string descr, string addr, string city, string state, string zip, PrimaryKey contact)
		{
			string qs = "INSERT INTO addresses SET Descr=@Descr, Address=@Address, City=@City, State=@State,Zip=@Zip, FK_Contacts=@FK_Contacts";
			try
			{
				q.Reset(qs);
				q.AddInputParameter("@Descr", descr);
				q.AddInputParameter("@Address", addr);
				q.AddInputParameter("@City", city);
				q.AddInputParameter("@State", state);
				q.AddInputParameter("@Zip", zip);
				q.AddInputParameter("@FK_Contacts", contact);
				return q.Run("addresses");
			}
			catch
			{
				return null;
			}
		}


		/// <summary>
		/// Employee-linked address insert that returns null on any exception.
		/// </summary>
		private static PrimaryKey? AddEmpAddress(NonQuery q, string descr, string addr, string city, string state, string zip, PrimaryKey? empkey)
		{
			string qs = "INSERT INTO addresses SET Descr=@Descr, Address=@Address, City=@City, State=@State,Zip=@Zip, FK_Employees=@FK_Employees";
			try
			{
				q.Reset(qs);
				q.AddInputParameter("@Descr", descr);
				q.AddInputParameter("@Address", addr);
				q.AddInputParameter("@City", city);
				q.AddInputParameter("@State", state);
				q.AddInputParameter("@Zip", zip);
				q.AddInputParameter("@FK_Employees", empkey);
				return q.Run("addresses");
			}
			catch
			{
				return null;
			}
		}


		/// <summary>
		/// Orders transactions by transDate only, and postDate plays no part in the comparison.
		/// Comparing with anything other than a transaction throws InvalidCastException, and
		/// comparing with null throws NullReferenceException.
		/// </summary>
		private class transaction : IComparable
		{
			public DateTime transDate { get; set; }
			public DateTime postDate { get; set; }
			public string descr { get; set; }
			public string category { get; set; }
			public string type { get; set; }
			public decimal amount { get; set; }

			public int CompareTo(object? obj)
			{
				return transDate.CompareTo(((transaction)obj!).transDate);
			}
		}


		/// <summary>
		/// The payments list starts null until it is assigned.
		/// </summary>
		private class credit : transaction
		{
			public List<debit> payments { get; set; }
			public decimal balance { get; set; }
		}


		/// <summary>
		/// The transactions list starts null until it is assigned.
		/// </summary>
		private class debit : transaction
		{
			public List<credit> transactions { get; set; }
		}


		public partial class ContractLineItem
		{
			public List<ContractLineItem> Items;
			public ContractLineItem? Parent;

			public PrimaryKey.EOwner Level { get; set; }
			public string? Name { get; set; }
			public string? BillingID { get; set; }

			/// <summary>
			/// Walks up the parents until a non-empty BillingID is found. Some ancestor must have
			/// one, or reaching the root throws NullReferenceException.
			/// </summary>
			public string GetBillingID()
			{
				if (BillingID?.Length > 0)
					return BillingID;

				return Parent!.GetBillingID();
			}

			public PrimaryKey? Key { get; set; }
			public bool Active { get; set; }
			public string? Division { get; set; }

			/// <summary>
			/// Same upward fallback as GetBillingID, but returns null when no node up to the root
			/// has a division.
			/// </summary>
			public string? GetDivision()
			{
				if (Division?.Length > 0)
					return Division;

				return Parent?.GetDivision();
			}
			public DateTime? StartDate { get; set; }
			public DateTime? EndDate { get; set; }
			public string? OtherDates { get; set; }

			/// <summary>
			/// Joins this node's dates with its ancestors' dates, nearest first, separated by ", ".
			/// Non-empty own dates are prefixed with the Level name minus its first character. For
			/// example, eUnknown with "x" gives "Unknown:x".
			/// </summary>
			public string? GetOtherDates()
			{
				string? res = OtherDates;
				if (res?.Length > 0)
					res = Level.ToString().Substring(1) + ":" + res;

				string? getParent = Parent?.GetOtherDates();
				if (getParent != null)
				{
					if (res != null)
						res = res + ", " + getParent;
					else
						res = getParent;
				}

				return res;
			}

			public decimal? BasePayRate { get; set; }
			public decimal? MaxBenefits { get; set; }
			public decimal? BillRate { get; set; }
			public Billing.EBillingOptions BillOptions { get; set; }
			public decimal WeeklyHours { get; private set; }

			/// <summary>
			/// Adds the hours to this node and to every ancestor. For example, adding 40 to a leaf
			/// under a parent under a root raises all three totals by 40.
			/// </summary>
			public void AddWeeklyHours(decimal hours)
			{
				WeeklyHours += hours;
				Parent?.AddWeeklyHours(hours);
			}
			public string? Addr { get; set; }
			public string? City { get; set; }
			public string? State { get; set; }
			public string? Zip { get; set; }
			public string? Requirements { get; set; }

			/// <summary>
			/// Joins this node's requirements with all ancestors' requirements using commas, own
			/// first. For example, own "A", parent "B" and an empty grandparent give "A,B". The
			/// result is never null.
			/// </summary>
			public string? GetEffectiveRequirements()
			{
				string reqs = Requirements ?? "";
				string? parentReqs = this.Parent?.GetEffectiveRequirements();
				if (parentReqs?.Length > 0)
				{
					if (reqs.Length == 0)
						reqs = parentReqs;
					else
						reqs += "," + parentReqs;
				}
				return reqs;
			}
		}
	}
}
