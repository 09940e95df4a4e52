/*
 * One-off data import and repair routines that run SQL through Query and NonQuery, plus a matcher
 * that pairs credits with debits read from a transaction CSV. The contact copy runs top-down: the
 * entry method selects the source contract's sites, the missing sites are created and their new
 * keys written back into the shared DataTable, and then each unmatched contact is copied with its
 * addresses, emails, phones and links. The helpers share one Query and one NonQuery, each Reset
 * before every statement, so a result must be read before the next Reset. The CSV matcher fills
 * in-memory credit and debit lists over several passes and hands them to two CSV writers.
 */
using System.Collections.Generic;
using System;
using System.Data;


namespace HQ.App
{
	partial class Importers
	{
		/// <summary>
		/// Copies sites and contacts from the inVALMEMEXContractKey contract into the
		/// inHPContractKey contract, creating only what the joins find no namesake for, so a rerun
		/// adds only what is still unmatched.
		/// </summary>
		private static void PrepareContactsForHomeland(ConnMgr inConnMgr, PrimaryKey inVALMEMEXContractKey, PrimaryKey inHPContractKey)
		{
			// Pairs each source-contract site with the target-contract site of the same name;
			// HPSiteKey is NULL when there is none, and a name held by two target sites returns
			// the source site twice.
			string selStr = "SELECT sites.PK_Index, sites.Name, sites.Status, HPSites.PK_Index AS HPSiteKey "
				+ "FROM sites "
				+ "LEFT JOIN sites as HPSites ON sites.Name=HPSites.Name "
				+ "AND HPSites.FK_Contracts=@HPContractKey "
				+ "WHERE sites.FK_Contracts=@VALMEMEXContractKey";

			Query selQuery = new Query(inConnMgr, selStr, "sites", false);
			selQuery.AddInputParameter("@VALMEMEXContractKey", inVALMEMEXContractKey);
			selQuery.AddInputParameter("@HPContractKey", inHPContractKey);
			DataTable selResult = selQuery.Run();

			NonQuery nonQuery = new NonQuery(inConnMgr);
			// Must run before the loop: it inserts the missing sites and writes their new keys
			// into the HPSiteKey column of selResult, so the loop below finds a target key in
			// every row.
			CreateMissingHomelandSites(selQuery, nonQuery, selResult, inHPContractKey);

			foreach (DataRow siteRow in selResult.Rows)
			{
				PrimaryKey valmemexSiteKey = new PrimaryKey(siteRow["PK_Index"], PrimaryKey.EOwner.eUnknown);
				PrimaryKey hpSiteKey = new PrimaryKey(siteRow["HPSiteKey"], PrimaryKey.EOwner.eUnknown);

				// A source contact counts as present in the target site when FName, MName, LName
				// and Title are all equal; SQL equality is never true for NULL, so a contact with
				// any of these NULL finds no match and is copied again.
				selStr = "SELECT contacts.PK_Index, contacts.FName, contacts.MName, contacts.LName, contacts.Title,contacts.Comments, contacts.Active, HPContacts.PK_Index AS HPContactKey "
					+ "FROM contacts "
					+ "LEFT JOIN contacts AS HPContacts ON HPContacts.FK_Sites=@HPSiteKey "
					+ "AND HPContacts.FName=contacts.FName " //FName, MName, LName, Title are meant to uniquely identify the contact
					+ "  AND HPContacts.MName=contacts.MName "
					+ "AND HPContacts.LName=contacts.LName "
					+ "AND HPContacts.Title=contacts.Title "
					+ "WHERE contacts.FK_Sites=@VALMEMEXSiteKey";
				// The same Query is reused for a new statement; selResult is already an in-memory
				// DataTable, so the outer loop is not disturbed.
				selQuery.Reset(selStr);
				selQuery.AddInputParameter("@VALMEMEXSiteKey", valmemexSiteKey);
				selQuery.AddInputParameter("@HPSiteKey", hpSiteKey);
				DataTable contactsResult = selQuery.Run();

				foreach (DataRow contactRow in contactsResult.Rows)
				{
					// if there is no match in the target contract, then we have to create it
					if (contactRow.IsNull("HPContactKey"))
					{
						CreateHomelandContact(selQuery, nonQuery, contactRow, hpSiteKey, inHPContractKey);
					}
				}
			}

			// Both helpers stay open through all nested calls and are closed once at the end.
			selQuery.Close();
			nonQuery.Close();
		}

		/// <summary>
		/// Creates the target-site copy of one contact, then copies the source contact's addresses,
		/// emails and phone numbers onto the new key; rpscontactkey is built from the source row
		/// and used only to read those child rows.
		/// </summary>
		private static PrimaryKey CreateHomelandContact(Query q, NonQuery nq, DataRow contactrow, PrimaryKey hpsitekey, PrimaryKey inHPContractKey)
		{
			PrimaryKey rpscontactkey = new PrimaryKey(contactrow, PrimaryKey.EOwner.eUnknown);
			PrimaryKey hpcontactkey = CreateContact(nq, contactrow, hpsitekey, inHPContractKey);

			// Each child query is run and fully enumerated before the next Reset, since q is
			// shared with the caller.
			string selStr = "SELECT * FROM addresses WHERE FK_Contacts=@FK_Contacts";
			q.Reset(selStr);
			q.AddInputParameter("@FK_Contacts", rpscontactkey);
			foreach (DataRow row in q.Run().Rows)
			{
				CreateContactAddress(nq, row, hpcontactkey);
			}

			selStr = "SELECT * FROM emails WHERE FK_Contacts=@FK_Contacts";
			q.Reset(selStr);
			q.AddInputParameter("@FK_Contacts", rpscontactkey);
			foreach (DataRow row in q.Run().Rows)
			{
				CreateContactEmails(nq, row, hpcontactkey);
			}

			selStr = "SELECT * FROM phonenums WHERE FK_Contacts=@FK_Contacts";
			q.Reset(selStr);
			q.AddInputParameter("@FK_Contacts", rpscontactkey);
			foreach (DataRow row in q.Run().Rows)
			{
				CreateContactPhones(nq, row, hpcontactkey);
			}
			// The new key is returned, though the caller shown here does not use it.
			return hpcontactkey;
		}

		/// <summary>
		/// Inserts the contact under the target site and then links it twice; the insert must come
		/// first because both links need the key returned by Run.
		/// </summary>
		private static PrimaryKey CreateContact(NonQuery nq, DataRow contactrow, PrimaryKey hpsitekey, PrimaryKey inHPContractKey)
		{
			string updStr = "INSERT contacts SET FK_Sites=@HPSiteKey, FName=@FName, MName=@MName, LName=@LName, Title=@Title, Comments=@Comments, Active=@Active";
			nq.Reset(updStr);
			nq.AddInputParameter("@HPSiteKey", hpsitekey);
			nq.AddInputParameter("@FName", contactrow["FName"]);
			nq.AddInputParameter("@MName", contactrow["MName"]);
			nq.AddInputParameter("@LName", contactrow["LName"]);
			nq.AddInputParameter("@Title", contactrow["Title"]);
			nq.AddInputParameter("@Comments", contactrow["Comments"]);
			nq.AddInputParameter("@Active", contactrow["Active"]);
			PrimaryKey newkey = nq.Run((PrimaryKey)null);

			// The site link is flagged Primary and Unrestricted, the contract link only
			// Unrestricted.
			CreateContactLink(nq, newkey, hpsitekey, PrimaryKey.EOwner.eSite, ContactLink.EOptions.Primary | ContactLink.EOptions.Unrestricted);
			CreateContactLink(nq, newkey, inHPContractKey, PrimaryKey.EOwner.eContract, ContactLink.EOptions.Unrestricted);
			return newkey;
		}

		/// <summary>
		/// Copies one phonenums row field for field; only FK_Contacts changes, to the new contact's
		/// key.
		/// </summary>
		private static void CreateContactPhones(NonQuery nq, DataRow addrrow, PrimaryKey contactkey)
		{
			string updStr = "INSERT phonenums SET FK_Contacts=@FK_Contacts, Descr=@Descr, Number=@Number, Ext=@Ext, Valid=@Valid, Options=@Options";
			nq.Reset(updStr);
			nq.AddInputParameter("@FK_Contacts", contactkey);
			nq.AddInputParameter("@Descr", addrrow["Descr"]);
			nq.AddInputParameter("@Number", addrrow["Number"]);
			nq.AddInputParameter("@Ext", addrrow["Ext"]);
			nq.AddInputParameter("@Valid", addrrow["Valid"]);
			nq.AddInputParameter("@Options", addrrow["Options"]);
			nq.Run();
		}

		/// <summary>
		/// Copies one emails row field for field; only FK_Contacts changes, to the new contact's
		/// key.
		/// </summary>
		private static void CreateContactEmails(NonQuery nq, DataRow addrrow, PrimaryKey contactkey)
		{
			string updStr = "INSERT emails SET FK_Contacts=@FK_Contacts, Descr=@Descr, Address=@Address, Options=@Options";
			nq.Reset(updStr);
			nq.AddInputParameter("@FK_Contacts", contactkey);
			nq.AddInputParameter("@Descr", addrrow["Descr"]);
			nq.AddInputParameter("@Address", addrrow["Address"]);
			nq.AddInputParameter("@Options", addrrow["Options"]);
			nq.Run();
		}

		/// <summary>
		/// Copies one addresses row field for field, GPS columns included; only FK_Contacts
		/// changes.
		/// </summary>
		private static void CreateContactAddress(NonQuery nq, DataRow addrrow, PrimaryKey contactkey)
		{
			string updStr = "INSERT addresses SET FK_Contacts=@FK_Contacts, Descr=@Descr, Address=@Address, City=@City, State=@State, Zip=@Zip, Options=@Options, GPS_Lat=@GPS_Lat, GPS_Lon=@GPS_Lon";
			nq.Reset(updStr);
			nq.AddInputParameter("@FK_Contacts", contactkey);
			nq.AddInputParameter("@Descr", addrrow["Descr"]);
			nq.AddInputParameter("@Address", addrrow["Address"]);
			nq.AddInputParameter("@City", addrrow["City"]);
			nq.AddInputParameter("@State", addrrow["State"]);
			nq.AddInputParameter("@Zip", addrrow["Zip"]);
			nq.AddInputParameter("@Options", addrrow["Options"]);
			nq.AddInputParameter("@GPS_Lat", addrrow["GPS_Lat"]);
			nq.AddInputParameter("@GPS_Lon", addrrow["GPS_Lon"]);
			nq.Run();
		}

		/// <summary>
		/// Writes one contact_links row tying contactkey to lockey, with locowner recording what
		/// kind of record lockey points at and options stored as LinkOptions.
		/// </summary>
		private static void CreateContactLink(NonQuery nq, PrimaryKey contactkey, PrimaryKey lockey, PrimaryKey.EOwner locowner, ContactLink.EOptions options)
		{
			string updStr = "INSERT contact_links SET FK_Contacts=@FK_Contacts, FK_LinkLoc=@FK_LinkLoc, FO_LInkLoc=@FO_LinkLoc, LinkOptions=@LinkOptions";
			nq.Reset(updStr);
			nq.AddInputParameter("@FK_Contacts", contactkey);
			nq.AddInputParameter("@FK_LinkLoc", lockey);
			nq.AddInputParameter("@FO_LinkLoc", locowner);
			nq.AddInputParameter("@LinkOptions", options);
			nq.Run();
		}

		// sites of the source contract that have no namesake under the target contract are created there,
		// together with a copy of their addresses
		private static void CreateMissingHomelandSites(Query q, NonQuery nq, DataTable sitesdt, PrimaryKey inHPContractKey)
		{
			// Walks the same table the caller loops over afterwards; rows whose HPSiteKey is
			// already set are left as they are.
			foreach (DataRow siterow in sitesdt.Rows)
			{
				if(siterow.IsNull("HPSiteKey"))
				{
					// The new site takes the source name and status, but today's date as its start
					// date.
					string updStr = "INSERT sites SET FK_Contracts=@HPContractKey, Name=@Name, Status=@Status, StartDate_=@StartDate";
					nq.Reset(updStr);
					nq.AddInputParameter("@HPContractKey", inHPContractKey);
					nq.AddInputParameter("@Name", siterow["Name"]);
					nq.AddInputParameter("@Status", siterow["Status"]);
					nq.AddInputParameter("@StartDate", DateTime.Today);
					PrimaryKey newsitekey = nq.Run((PrimaryKey)null);
					// Writing the key into the row lets the caller's contact pass find the new
					// site without another query.
					siterow["HPSiteKey"] = newsitekey.Index;

					// copy site's location info from the VALMEMEX site into the new HP
					string selStr = "SELECT * FROM addresses WHERE FK_Sites=@VALMEMEXSite";
					q.Reset(selStr);
					q.AddInputParameter("@VALMEMEXSite", siterow["PK_Index"]);
					DataTable siteAddresses = q.Run();
					// Site addresses carry the same columns as contact addresses, keyed by
					// FK_Sites instead of FK_Contacts.
					updStr = "INSERT addresses SET FK_Sites=@FK_Sites, Address=@Address, City=@City, State=@State, Zip=@Zip, Descr=@Descr, Options=@Options, GPS_Lat=@GPS_Lat, GPS_Lon=@GPS_Lon";
					foreach(DataRow addr in siteAddresses.Rows)
					{
						nq.Reset(updStr);
						nq.AddInputParameter("@FK_Sites", newsitekey);
						nq.AddInputParameter("@Address", addr["Address"]);
						nq.AddInputParameter("@City", addr["City"]);
						nq.AddInputParameter("@State", addr["State"]);
						nq.AddInputParameter("@Zip", addr["Zip"]);
						nq.AddInputParameter("@Descr", addr["Descr"]);
						nq.AddInputParameter("@Options", addr["Options"]);
						nq.AddInputParameter("@GPS_Lat", addr["GPS_Lat"]);
						nq.AddInputParameter("@GPS_Lon", addr["GPS_Lon"]);
						nq.Run();
					}
				}
			}
		}


		/// <summary>
		/// Reads the file in groups of three lines: an English line, a Spanish line and one skipped
		/// line, with inSpanishFirst swapping the first two. Each group adds a ppt_violations row
		/// limited to the given owner and, when the Spanish text is non-empty, a Spanish
		/// translations row pointing at it. processed rises once per group and, being ref, keeps
		/// counting across calls.
		/// </summary>
		private static void ImportPPTViolations(ConnMgr inConnMgr, ref int processed, string inPath, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, bool inSpanishFirst)
		{
			System.IO.StreamReader reader = new System.IO.StreamReader(inPath);
			NonQuery nonQuery = new NonQuery(inConnMgr);

			while (!reader.EndOfStream)
			{
				++processed;

				string english = reader.ReadLine().Trim();
				string span = reader.ReadLine().Trim();
				if (inSpanishFirst)
				{
					string temp = english;
					english = span;
					span = temp;
				}

				// The third line of each group is read and discarded.
				reader.ReadLine();
				string updStr = "INSERT ppt_violations SET Descr=@Descr, FO_Limiter=@FO_Limiter, FK_LImiter=@FK_Limiter";
				nonQuery.Reset(updStr);
				nonQuery.AddInputParameter("@Descr", english);
				nonQuery.AddInputParameter("@FO_Limiter", inOwner);
				nonQuery.AddInputParameter("@FK_Limiter", inOwnerKey);
				// The key returned by this insert is what ties the translation to this violation.
				PrimaryKey newkey = nonQuery.Run((PrimaryKey)null);

				if (!string.IsNullOrEmpty(span))
				{
					updStr = "INSERT translations SET TranslatedText=@TranslatedText, Lang=@Lang, Owner=@Owner, OwnerKey=@OwnerKey";
					nonQuery.Reset(updStr);
					nonQuery.AddInputParameter("@TranslatedText", span);
					nonQuery.AddInputParameter("@Lang", CLang.Spanish.Lang);
					nonQuery.AddInputParameter("@Owner", PrimaryKey.EOwner.ePPTViolation);
					nonQuery.AddInputParameter("@OwnerKey", newkey);
					nonQuery.Run();
				}
			}
			nonQuery.Close();
			reader.Close();
		}

		/// <summary>
		/// Sets Locked=1 on every test series that is unlocked but review-complete, has a top-level
		/// result (ParentTest IS NULL) and has the fixed test date given below.
		/// </summary>
		private static void CorrectLockedStatus(ConnMgr inConnMgr)
		{
			string selStr = "SELECT testseries.PK_Index, Locked, testseries.Comments, FirstName, LastName "
				+ "FROM testseries "
				+ "INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND ParentTest IS NULL "
				+ "INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index "
				+ "WHERE Locked=0 AND ReviewComplete=1 "
				+ "AND TestDate=@TestDate";
			// The select is closed before updating; a series with several top-level results
			// appears several times and is simply set to locked again.
			Query selQuery = new Query(inConnMgr, selStr, "testseries", false);
			selQuery.AddInputParameter("@TestDate", new DateTime(2021, 8, 23));
			DataTable selResult = selQuery.Run();
			selQuery.Close();

			string updStr = "UPDATE testseries SET Locked=@Locked WHERE PK_Index=@PK_Index";
			NonQuery updQuery = new NonQuery(inConnMgr);
			foreach (DataRow row in selResult.Rows)
			{
				long testseriesIndex = (long)row["PK_Index"];
				int locked = (int)(long)row["Locked"];
				updQuery.Reset(updStr);
				updQuery.AddInputParameter("@PK_Index", testseriesIndex);
				updQuery.AddInputParameter("@Locked", 1);
				updQuery.Run();
			}
			updQuery.Close();
		}

		/// <summary>
		/// Fills a missing ChargeAmount on charges ordered in the last six months by copying a fee
		/// from the charge's poly_auths row, chosen by charge type.
		/// </summary>
		private static void UpdateChargeAmounts(ConnMgr inConnMgr)
		{
			string selStr = "SELECT charges.PK_Index, charges.ChargeType,Fee_ClientPay, Fee_ClientNoShow, Fee_ClientCancel, Fee_NoExam "
				+ "FROM charges "
				+ "INNER JOIN testseries ON testseries.PK_Index=charges.Reference AND charges.RefOwner=@RefOwner "
				+ "INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index "
				+ "WHERE OrderDate>=@OrderDate AND ChargeAmount IS NULL";

			Query selQuery = new Query(inConnMgr, selStr, "employees", false);
			selQuery.AddInputParameter("@OrderDate", DateTime.Now.AddMonths(-6));
			selQuery.AddInputParameter("@RefOwner", 8);
			DataTable selResult = selQuery.Run();
			selQuery.Close();

			string updStr = "UPDATE charges SET ChargeAmount=@ChargeAmount WHERE " + PrimaryKey.WhereClause;
			NonQuery updQuery = new NonQuery(inConnMgr);
			foreach (DataRow row in selResult.Rows)
			{
				// ChargeType comes back as a long and is narrowed to int before the enum cast.
				Badges.EChargeType chargeType = (Badges.EChargeType)(int)(long)row["ChargeType"];
				float? amt = null;

				string colName = null;
				// Several types share a fee column: not-tested, refused and no-exam all read
				// Fee_NoExam, while minimum and supplemental tests read Fee_ClientPay. Any other
				// type leaves colName null and the charge is skipped.
				switch (chargeType)
				{
				case Badges.EChargeType.eTest_Cancelled: colName = "Fee_ClientCancel"; break;
				case Badges.EChargeType.eTest_Min: colName = "Fee_ClientPay"; break;
				case Badges.EChargeType.eTest_NoExam: colName = "Fee_NoExam"; break;
				case Badges.EChargeType.eTest_NoShow: colName = "Fee_ClientNoShow"; break;
				case Badges.EChargeType.eTest_NotTested: colName = "Fee_NoExam"; break;
				case Badges.EChargeType.eTest_Refused: colName = "Fee_NoExam"; break;
				case Badges.EChargeType.eTest_SupplementalTest: colName = "Fee_ClientPay"; break;
				}

				// A NULL fee also skips the charge, so ChargeAmount stays NULL and it is selected
				// again on a later run while still within six months. For example, a no-show
				// charge whose Fee_ClientNoShow is 75 gets ChargeAmount 75.
				if (colName != null && !row.IsNull(colName))
				{
					amt = (float)row[colName];
				}

				if (amt != null)
				{
					updQuery.Reset(updStr);
					updQuery.AddInputParameter("@PK_Index", row["PK_Index"]);
					updQuery.AddInputParameter("@ChargeAmount", amt.Value);
					updQuery.Run();
				}
			}
			updQuery.Close();
		}

		/// <summary>
		/// Reads one first-and-last name per line from files.txt in the working directory and
		/// writes to missing.txt each line for which no employee with exactly that first and last
		/// name has a test series.
		/// </summary>
		private static void CompareRicardosExams(ConnMgr inConnMgr)
		{
			string selStr = "SELECT * FROM employees INNER JOIN testseries ON testseries.FK_Employees=employees.PK_Index WHERE FirstName=@FirstName AND LastName=@LastName";
			Query selQuery = new Query(inConnMgr, selStr, "employees", false);
			System.IO.StreamReader files = new System.IO.StreamReader("files.txt");
			System.IO.StreamWriter missing = new System.IO.StreamWriter("missing.txt");
			while (!files.EndOfStream)
			{
				string line = files.ReadLine();
				// The first empty line ends the scan, even if more names follow it.
				if (line is null || line.Length == 0)
				{
					break;
				}
				// Only the first two space-separated words are used; anything after them is
				// ignored.
				string[] parts = line.Split(' ');
				string first = parts[0];
				string last = parts[1];

				selQuery.Reset(selStr);
				selQuery.AddInputParameter("@FirstName", first);
				selQuery.AddInputParameter("@LastName", last);
				DataTable dt = selQuery.Run();
				if (dt.Rows.Count == 0)
				{
					missing.WriteLine(line);
				}
			}
			missing.Close();
			files.Close();
			selQuery.Close();
		}

		/// <summary>
		/// Re-points documents with Owner 1 in two passes, first those whose secondary owner is a
		/// test result and then those whose secondary owner is a sch_polygraph row, so that Owner2
		/// becomes 8 and Owner2Key the related FK_TestSeries.
		/// </summary>
		private static void CorrectTestDocs(ConnMgr inConnMgr)
		{
			string selStr = "SELECT documents.PK_Index, documents.PK_Modified, Owner2Key, testresults.FK_TestSeries FROM documents INNER JOIN testresults ON testresults.PK_Index = documents.Owner2Key WHERE Owner=@Owner AND Owner2=@Owner2";
			Query q = new Query(inConnMgr, selStr, "documents", false);
			q.AddInputParameter("@Owner", 1);
			q.AddInputParameter("@Owner2", 43);
			DataTable dt = q.Run();

			string updStr = "UPDATE documents SET Owner2=@Owner2, Owner2Key=@Owner2Key WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(inConnMgr, false);
			nq.SetUser = false;
			foreach (DataRow row in dt.Rows)
			{
				nq.Reset(updStr);
				nq.AddInputParameter("@PK_Index", row["PK_Index"]);
				nq.AddInputParameter("@Owner2", 8);
				nq.AddInputParameter("@Owner2Key", row["FK_TestSeries"]);
				nq.Run();
			}

			// FK_TestSeries IS NOT NULL keeps rows without a series out, so their documents stay
			// as they are.
			selStr = "SELECT documents.PK_Index, documents.PK_Modified, Owner2Key, sch_polygraph.FK_TestSeries FROM documents INNER JOIN sch_polygraph ON sch_polygraph.PK_Index = documents.Owner2Key WHERE Owner=@Owner AND Owner2=@Owner2 AND sch_polygraph.FK_TestSeries IS NOT NULL";
			q.Reset(selStr);
			q.AddInputParameter("@Owner", 1);
			q.AddInputParameter("@Owner2", 24);
			dt = q.Run();

			updStr = "UPDATE documents SET Owner2=@Owner2, Owner2Key=@Owner2Key WHERE " + PrimaryKey.WhereClause;
			foreach (DataRow row in dt.Rows)
			{
				nq.Reset(updStr);
				nq.AddInputParameter("@PK_Index", row["PK_Index"]);
				nq.AddInputParameter("@Owner2", 8);
				nq.AddInputParameter("@Owner2Key", row["FK_TestSeries"]);
				nq.Run();
			}
			q.Close();
			nq.Close();
		}

		/// <summary>
		/// Reads a transaction CSV, splitting rows into credits (amount zero or above) and debits
		/// (negative amount, stored as positive), then pairs debits with credits in four passes:
		/// exact single amounts, runs of debits with or without a given one, consecutive blocks,
		/// and a greedy fill. All, closed and open credits and the leftover debits are then written
		/// to four CSV files.
		/// </summary>
		private static void ParseChaseCSV()
		{
			System.IO.FileStream fs = new System.IO.FileStream("C:\\temp\\Chase.csv", System.IO.FileMode.Open, System.IO.FileAccess.Read);
			if(fs is null || !fs.CanRead)
			{
				return;
			}
			System.IO.StreamReader reader = new System.IO.StreamReader(fs);
			// The header line is skipped; column positions are fixed in file order, 0 to 5.
			string discard = reader.ReadLine();
			int colIdx = 0;
			int TransactionDateIdx = colIdx++;
			int PostDateIdx = colIdx++;
			int DescriptionIdx = colIdx++;
			int CategoryIdx = colIdx++;
			int TypeIdx = colIdx++;
			int AmountIdx = colIdx++;
			List<credit> credits = new List<credit>();
			List<debit> debits = new List<debit>();
			while (!reader.EndOfStream)
			{
				string[] line = Utilities.ParseCSVLine(reader.ReadLine());
				decimal amt = decimal.Parse(line[AmountIdx]);
				if(amt < 0)
				{
					// Debits keep a positive amount so it can be compared with and subtracted from
					// a credit's balance directly.
					debit d = new debit()
					{
						transDate = DateTime.Parse(line[TransactionDateIdx]),
						postDate = DateTime.Parse(line[PostDateIdx]),
						descr = line[DescriptionIdx],
						category = line[CategoryIdx],
						type = line[TypeIdx],
						amount = decimal.MinusOne * amt,
						transactions = new List<credit>()
					};
					debits.Add(d);
				}
				else
				{
					// balance starts at the full amount and drops as debits are assigned; zero
					// means the credit is fully covered.
					credit c = new credit()
					{
						transDate = DateTime.Parse(line[TransactionDateIdx]),
						postDate = DateTime.Parse(line[PostDateIdx]),
						descr = line[DescriptionIdx],
						category = line[CategoryIdx],
						type = line[TypeIdx],
						amount = amt,
						balance = amt,
						payments = new List<debit>()
					};
					credits.Add(c);
				}
			}
			reader.Close();
			// Order comes from the credit and debit types; the date checks below stop at the first
			// debit dated after the credit's post date, so they treat this order as date order.
			credits.Sort();
			debits.Sort();

			// first, see if there are any direct, 1:1 matches between credit and debit
			foreach(credit c in credits)
			{
				// Each credit takes the first remaining debit of exactly equal amount; the debit
				// is removed at once, and the break ends the enumeration before the changed list
				// is read again.
				foreach(debit d in debits)
				{
					if(c.amount == d.amount)
					{
						c.payments.Add(d);
						c.balance -= d.amount;
						d.transactions.Add(c);
						debits.Remove(d);
						break;
					}
				}
			}

			// now see if a debit-array match exists
			foreach(credit c in credits)
			{
				if(c.balance == decimal.Zero)
				{
					continue;
				}

				decimal transsum = 0.00M;
				List<debit> available = new List<debit>();
				// available gathers, in list order, the remaining debits up to the first one dated
				// after the credit's post date, and transsum their total.
				foreach(debit d in debits)
				{
					if (c.postDate < d.transDate)
					{
						break;
					}
					available.Add(d);
					transsum += d.amount;
				}

				// if there's not enough charges to cover the cost, then just add the payments, subtract the difference, and move on
				if (transsum < c.balance)
				{
					// When those debits total less than the balance they are all assigned; for
					// example, balance 100 with debits 30 and 40 leaves balance 30.
					available.ForEach(dd => debits.Remove(dd));
					c.payments.AddRange(available);
					c.balance -= transsum;
					continue;
				}

				// now loop thru debits until we get a sum that meets the cost - starting with oldest
				foreach(debit d in available)
				{
					if(c.balance == decimal.Zero)
					{
						break;
					}

					// For each debit d, a running sum adds the other available debits in order,
					// with transcalc counting d and transcalc2 leaving it out; whichever first
					// equals the balance settles the credit, and the run stops once transcalc
					// exceeds it. With balance 25 and debits 10, 5, 15, d=15 and then d2=10 give
					// transcalc 25, so 15 and 10 are assigned.
					decimal transcalc = d.amount;
					decimal transcalc2 = 0.00M;
					List<debit> trans = new List<debit>();
					foreach(debit d2 in available)
					{
						if(d2 == d)
						{
							continue;
						}

						trans.Add(d2);
						transcalc += d2.amount;
						transcalc2 += d2.amount;
						if(transcalc > c.balance)
						{
							break;
						}
						if(transcalc == c.balance)
						{
							debits.Remove(d);
							c.payments.Add(d);
							trans.ForEach(dd => debits.Remove(dd));
							c.payments.AddRange(trans);
							c.balance = decimal.Zero;
							break;
						}
						if(transcalc2 == c.balance)
						{
							trans.ForEach(dd => debits.Remove(dd));
							c.payments.AddRange(trans);
							c.balance = decimal.Zero;
							break;
						}
					}
				}

				// if still not covered, try consecutive blocks of the available debits, growing the block size in turn
				{
					// Tries each run of incr consecutive available debits starting at position
					// skip, for incr from 1 up to the count; near the end a run is shorter because
					// the list runs out. With balance 30 and debits 10, 20, 5, all single debits
					// fail, then skip 0 with incr 2 gives 10+20=30.
					if (c.balance > decimal.Zero)
					{
						{
							{
								{
									int numTransactions = available.Count;
									int max = available.Count;
									int incr = 1;
									int skip = 0;
									while (incr <= max)
									{
										List<debit> trans = new List<debit>();
										int i = 0;
										decimal sum = 0.00M;
										foreach (debit d in available)
										{
											if (i++ < skip) { continue; }
											trans.Add(d);
											sum += d.amount;
											if(trans.Count == incr) { break; }
										}

										if(sum == c.balance)
										{
											trans.ForEach(dd => debits.Remove(dd));
											c.payments.AddRange(trans);
											c.balance = decimal.Zero;
											break;
										}

										// no matter what, the search skips to the next transaction - so go until skip == numTrans
										skip++;
										// it is only when we have skipped the entire transaction list for the given incr that we increment incr
										if(skip >= numTransactions)
										{
											skip = 0;
											incr++;
										}
									}
								}
							}
						}
					}
				}
			}

			// any still unpaired debits up to the credit's post date are applied to the credit while they fit its balance
			foreach (credit c in credits)
			{
				if (c.balance == decimal.Zero)
				{
					// all covered again
					continue;
				}

				// Greedy fill over the debits still unassigned: in list order, each debit up to
				// the post date is taken if it does not exceed what is left. Balance 50 with
				// debits 30, 40, 15 takes 30, skips 40, takes 15 and leaves 5.
				List<debit> dts = new List<debit>();
				foreach (debit d in debits)
				{
					// this assumes the debits are sorted by date
					if (c.postDate < d.transDate)
					{
						break;
					}
					if (d.amount <= c.balance)
					{
						dts.Add(d);
						c.payments.Add(d);
						c.balance -= d.amount;
					}
				}

				// Removal waits until after the loop because debits is being enumerated inside it.
				dts.ForEach(dd => debits.Remove(dd));
			}

			// Closed and open split the credits by whether balance has reached zero; the last file
			// lists the debits that no pass assigned.
			writeChaseData("C:\\temp\\Chase_all.csv", credits, (c => true));
			writeChaseData("C:\\temp\\Chase_closed.csv", credits, (c => c.balance == decimal.Zero));
			writeChaseData("C:\\temp\\Chase_open.csv", credits, (c => c.balance > 0));
			writeChaseData("C:\\temp\\Chase_debits.csv", debits, (d => true) );
		}

		/// <summary>
		/// Writes a header, then each credit passing filter as one row followed by one row per
		/// assigned debit; those rows leave the two date columns empty and put the description and
		/// the negated amount in the next two columns.
		/// </summary>
		private static void writeChaseData(string filename, List<credit> credits, Func<credit,bool> filter)
		{
			System.IO.StreamWriter csv = new System.IO.StreamWriter(new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite));
			Utilities.WriteCSVField(csv, "Transaction Date", false);
			Utilities.WriteCSVField(csv, "Post Date", false);
			Utilities.WriteCSVField(csv, "Description", false);
			Utilities.WriteCSVField(csv, "Category", false);
			Utilities.WriteCSVField(csv, "Type", false);
			Utilities.WriteCSVField(csv, "Amount", false);
			Utilities.WriteCSVField(csv, "Balance", false);
			Utilities.EndCSVRecord(csv);

			foreach (credit c in credits)
			{
				if (!filter(c))
				{
					continue;
				}
				Utilities.WriteCSVField(csv, c.transDate, false);
				Utilities.WriteCSVField(csv, c.postDate, false);
				Utilities.WriteCSVField(csv, c.descr, false);
				Utilities.WriteCSVField(csv, c.category, false);
				Utilities.WriteCSVField(csv, c.type, false);
				Utilities.WriteCSVField(csv, c.amount, false);
				Utilities.WriteCSVField(csv, c.balance, false);
				Utilities.EndCSVRecord(csv);

				foreach (debit d in c.payments)
				{
					Utilities.WriteCSVField(csv, "", false);
					Utilities.WriteCSVField(csv, "", false);
					Utilities.WriteCSVField(csv, d.descr, false);
					Utilities.WriteCSVField(csv, decimal.MinusOne * d.amount, false);
					Utilities.EndCSVRecord(csv);
				}
			}
			csv.Close();
		}

		/// <summary>
		/// Writes one row per debit passing filter, turning the stored positive amount back into a
		/// negative one.
		/// </summary>
		private static void writeChaseData(string filename, List<debit> debits, Func<debit, bool> filter)
		{
			System.IO.StreamWriter csv = new System.IO.StreamWriter(new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite));
			Utilities.WriteCSVField(csv, "Transaction Date", false);
			Utilities.WriteCSVField(csv, "Post Date", false);
			Utilities.WriteCSVField(csv, "Description", false);
			Utilities.WriteCSVField(csv, "Category", false);
			Utilities.WriteCSVField(csv, "Type", false);
			Utilities.WriteCSVField(csv, "Amount", false);
			Utilities.EndCSVRecord(csv);

			foreach (debit d in debits)
			{
				if (!filter(d))
				{
					continue;
				}
				Utilities.WriteCSVField(csv, d.transDate, false);
				Utilities.WriteCSVField(csv, d.postDate, false);
				Utilities.WriteCSVField(csv, d.descr, false);
				Utilities.WriteCSVField(csv, d.category, false);
				Utilities.WriteCSVField(csv, d.type, false);
				Utilities.WriteCSVField(csv, decimal.MinusOne * d.amount, false);
				Utilities.EndCSVRecord(csv);
			}
			csv.Close();
		}

		/// <summary>
		/// Normalises Num1 of licenses with type 88 to exactly eight characters: zeros are trimmed
		/// from the ends while it is too long, and short values are left-padded with zeros.
		/// </summary>
		private static void UpdateTDCJIDs(ConnMgr inConnMgr)
		{
			string selStr = "SELECT * FROM licenses WHERE FK_LicenseTypes IN (88) AND LENGTH(Num1)<>8";

			Query selQuery = new Query(inConnMgr, selStr, "licenses", false);
			DataTable selResult = selQuery.Run();
			selQuery.Close();

			string updStr = "UPDATE licenses SET Num1=@Num1 WHERE " + PrimaryKey.WhereClause;
			NonQuery updQuery = new NonQuery(inConnMgr);

			foreach (DataRow row in selResult.Rows)
			{
				string ID = row["Num1"] as string;
				if(ID.Length == 0)
				{
					continue;
				}

				// Trimming comes after the empty check, so a value of only spaces becomes empty
				// here and is padded to eight zeros.
				ID = ID.Trim();
				bool updateMade = true;
				// strip zeros from either end while the ID is longer than 8 characters
				while (updateMade && ID.Length > 8)
				{
					// leading zeros go first, then trailing ones
					if (ID[0] == '0')
					{
						ID = ID.Substring(1);
					}
					else if (ID[ID.Length - 1] == '0')
					{
						ID = ID.Substring(0, ID.Length - 1);
					}
					else
					{
						updateMade = false;
					}
				}
				
				// An over-long ID with no zero at either end leaves updateMade false and the row
				// unchanged. For example, 0012345678 loses two leading zeros to become 12345678,
				// 123456780 loses its trailing zero, and 123456789 is skipped.
				if (updateMade == false)
				{
					// we couldn't make a reasonable replacement, leave it for the admin to deal with
					continue;
				}
				// add the leading zeros
				while (ID.Length < 8)
				{
					// For example, 1234567 becomes 01234567.
					ID = "0" + ID;
				}

				if (updateMade == true)
				{
					updQuery.Reset(updStr);
					updQuery.AddInputParameter("@PK_Index", (long)row["PK_Index"]);
					updQuery.AddInputParameter("@Num1", ID);
					updQuery.Run();
				}
			}
			updQuery.Close();
		}

		/// <summary>
		/// Deletes repeated testfringe rows: of each pair sharing FK_TestFringeTypes and
		/// FK_TestResults, the row with the higher PK_Index is removed when both TextValues are
		/// equal.
		/// </summary>
		private static void RemoveDuplicateFringe(ConnMgr inConnMgr)
		{
			// The self-join returns one row per ordered pair, so three equal copies A, B, C give
			// A-B, A-C and B-C, and the second delete of C finds nothing left to remove.
			string selStr = "SELECT testfringe.PK_Index, testfringe.TextValue, tf.PK_Index AS DupIndex, tf.TextValue AS DupTextValue " +
				"FROM testfringe " +
				"INNER JOIN testfringe tf ON " +
				"  tf.PK_Index > testfringe.PK_Index " +
				"  AND tf.FK_TestFringeTypes=testfringe.FK_TestFringeTypes " +
				"  AND tf.FK_TestResults=testfringe.FK_TestResults";

			Query selQuery = new Query(inConnMgr, selStr, "testfringe", false);
			selQuery.SetTimeout(600);
			DataTable selResult = selQuery.Run();
			selQuery.Close();

			string updStr = "DELETE FROM testfringe WHERE PK_Index=@DupIndex";
			NonQuery updQuery = new NonQuery(inConnMgr);
			int mismatches = 0;

			foreach (DataRow row in selResult.Rows) 
			{
				// A NULL TextValue reads as null through 'as string', so two NULLs count as equal
				// and the duplicate is deleted.
				string firstText = row["TextValue"] as string;
				string dupText = row["DupTextValue"] as string;
				// if the fringe names match, but the values do not, then we need a human to intervene
				if (firstText != dupText)
				{
					++mismatches; 
					continue; 
				}
				updQuery.Reset(updStr);
				updQuery.AddInputParameter("@DupIndex", row["DupIndex"]);
				updQuery.Run();
			}
			updQuery.Close();
		}


	}
}
