/*
 * Builds the list of people to contact when an actual shift has a problem, and runs the employee
 * workflows for school, interviews, leaves and terminations. GetSupervisorsForActualShift resolves
 * the shift, post, site, contract and client keys, then fans out to level-specific lookups. Each
 * lookup appends Supervisor objects to one shared list and reuses one shared Query object,
 * resetting it before every statement. Higher levels find people by walking down through sites,
 * posts and shifts, then retagging each entry with their own type and a fallback title.
 * LookupPhoneNumbers then fills in email and phone details, and the scheduling methods check
 * GetStatus and drive modal dialogs before they write anything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	public partial class Employee : IDisposable
	{
		// For a given ActualShift (specific time/employee) retrieve all the supervisors that may be appropriate to notify
		// in the event of an issue(no show, illness, etc.) used when an email or mesage popup is to be sent.
		private static void GetSupervisorsForActualShift(ConnMgr inConnMgr, PrimaryKey inASKey, DateTime now, List<Supervisor> sups, Query q)
		{
			// Joins from the actual shift up through its shift, post, site and contract, so one
			// row carries every ancestor key the lookups below need.
			string query = "SELECT sch_shifts.PK_Index AS ShiftKey, posts.PK_Index AS PostKey, sites.PK_Index AS SiteKey," +
							" contracts.PK_Index AS ContractKey, contracts.FK_Clients AS ClientKey" +
							" FROM sch_actualshifts" +
							" INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index" +
							" INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
							" INNER JOIN sites ON posts.FK_Sites=sites.PK_Index" +
							" INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
							" WHERE sch_actualshifts.PK_Index=@ASKey";
			q.Reset(query);
			q.AddInputParameter("@ASKey", inASKey);
			DataTable dt = q.Run();
			// Each key feeds a different level of lookup, and all results land in the same sups
			// list in call order.
			foreach (DataRow row in dt.Rows)
			{
				PrimaryKey shiftKey = new PrimaryKey(row, "ShiftKey", PrimaryKey.EOwner.eUnknown);
				PrimaryKey postKey = new PrimaryKey(row, "PostKey", PrimaryKey.EOwner.eUnknown);
				PrimaryKey siteKey = new PrimaryKey(row, "SiteKey", PrimaryKey.EOwner.eUnknown);
				PrimaryKey contractKey = new PrimaryKey(row, "ContractKey", PrimaryKey.EOwner.eUnknown);
				PrimaryKey clientKey = new PrimaryKey(row, "ClientKey", PrimaryKey.EOwner.eUnknown);
				// Every call below resets and reruns q. The outer rows were already read into dt,
				// so the loop keeps its data while the nested lookups reuse the object.
				GetSupervisorsForShift(inConnMgr, shiftKey, now, sups, q);
				GetSupervisorsForPost(inConnMgr, postKey, now, sups, q);
				GetSupervisorsForSite(inConnMgr, siteKey, now, sups, q);
				GetSupervisorsForContract(inConnMgr, contractKey, now, sups, q);
				GetClientContacts(inConnMgr, siteKey, contractKey, clientKey, sups, q);
				GetDivisionalSupervisorsBySite(inConnMgr, siteKey, now, sups, q);
				// Passing the post key makes the permission lookup take its division from the
				// post's site chain, and the null division key lets that lookup pick one.
				GetSupervisorsByPerms(inConnMgr, postKey, siteKey, contractKey, clientKey, null, sups, q);
			}
			// Runs after every lookup, so entries from all levels get contact details. None of
			// these methods removes duplicates, so one person can appear once per level that
			// reaches them.
			LookupPhoneNumbers(inConnMgr, sups, q);
		}
		private static void GetClientContacts(ConnMgr inConnMgr, PrimaryKey siteKey, PrimaryKey contractKey,
											PrimaryKey clientKey, List<Supervisor> sups, Query q)
		{
			// Matches contacts attached to the site, the contract or the client, and keeps only
			// numbers whose Options bitmask has the emergency-contact bit set.
			string query = "SELECT phonenums.Descr, phonenums.Number, FName, LName, Title FROM phonenums" +
							" INNER JOIN contacts ON phonenums.FK_Contacts=contacts.PK_Index" +
							" WHERE (contacts.FK_Sites=@SiteKey OR contacts.FK_Contracts=@ContractKey OR contacts.FK_Clients=@ClientKey) " +
							"  AND (phonenums.Options & @EmergencyContact) <> 0";
			q.Reset(query);
			q.AddInputParameter("@SiteKey", siteKey);
			q.AddInputParameter("@ContractKey", contractKey);
			q.AddInputParameter("@ClientKey", clientKey);
			q.AddInputParameter("@EmergencyContact", (Int32)Equipment.EPhoneNumOptions.eEmergencyContact);
			DataTable dt = q.Run();
			foreach (DataRow row in dt.Rows)
			{
				// No EmployeeKey is set here, so LookupPhoneNumbers never looks up an email for a
				// contact. It skips the phone lookup too whenever Number is filled.
				Supervisor sup = new Supervisor();
				sups.Add(sup);
				sup.Name = string.Format("{0} {1}", row["FName"], row["LName"]);
				// A contact with no title gets the fixed rank text instead of null.
				sup.Rank = row.IsNull("Title") ? "Site Contact" : row["Title"] as string;
				sup.Title = "Client: " + row["Descr"]?.ToString();
				sup.Type = Supervisor.EType.eContact;
				sup.PhoneNumber = row["Number"] as string;
			}
		}
		/// <summary>
		/// With inCheckForDefindedSup left true, only assignments flagged Supervisor are returned.
		/// GetSupervisorsForPost passes false to take every assignment on the shift.
		/// </summary>
		private static void GetSupervisorsForShift(ConnMgr inConnMgr, PrimaryKey inShiftKey, DateTime now,
													List<Supervisor> sups, Query q, bool inCheckForDefindedSup = true)
		{
			// The create query is a little complicated, we want all the personel in assignments
			// If the assgnment is assigned then span the actualshifts to get the employee.
			// We determine the status based on the assignments perspective.
			string query = "SELECT sch_assignments.Name, sch_assignments.PK_Index, Fk_Employees, FirstName, LastName," +
							"titles.Descr AS Title, titles.EmpDefault, ranks.Descr AS `Rank`, posts.FK_Sites AS SiteKey,"+
							"eeocategories.SortOrder AS EEOWeight"+
							" FROM sch_assignments" +
							" INNER JOIN sch_shifts ON sch_assignments.FK_Shifts=sch_shifts.PK_Index" +
							" INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
							" LEFT JOIN sch_actualshifts ON sch_actualshifts.FK_Assignments=sch_assignments.PK_Index" +
							" AND sch_actualshifts.ScheduledStart<=@Now AND sch_actualshifts.ScheduledEnd>=@Now" +
							" LEFT JOIN employees ON sch_actualshifts.FK_Employees=employees.PK_Index" +
							" LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index" +
  							" LEFT JOIN eeocategories ON titles.FK_EEOCategory=eeocategories.PK_Index" +
                            " LEFT JOIN ranks ON employees.FK_Ranks=ranks.PK_Index" +

                            " WHERE sch_assignments.FK_Shifts=@Key";
			if (inCheckForDefindedSup)
			{
				query += " AND sch_assignments.Supervisor=@Sup";
			}
			q.Reset(query);
			q.AddInputParameter("@Key", inShiftKey);
			if (inCheckForDefindedSup)
			{
				q.AddInputParameter("@Sup", true);
			}
			// @Now sits in the LEFT JOIN condition, so only an actual shift covering this moment
			// supplies an employee. An assignment with no such shift still returns a row, with
			// null employee columns.
			q.AddInputParameter("@Now", now);
			DataTable dt = q.Run();
			foreach (DataRow row in dt.Rows)
			{
				Supervisor sup = new Supervisor();
				sups.Add(sup);
				sup.SiteKey = new PrimaryKey(row, "SiteKey", PrimaryKey.EOwner.eUnknown);
				sup.Type = Supervisor.EType.eShift;
				// A null employee means nobody is working the assignment right now, so the
				// assignment's own name stands in for the person.
				if (!row.IsNull("FK_Employees"))
				{
					sup.EmployeeKey = new PrimaryKey(row, "FK_Employees", PrimaryKey.EOwner.eUnknown);
					sup.Name = string.Format("{0} {1}", row["FirstName"], row["LastName"]);
					// The title is dropped when the employee's title is marked as the default.
					// That leaves Title null, so callers can substitute a shift, post or site
					// name.
					sup.Title = (row.IsNull("Title") || Query.ExtractBool(row, "EmpDefault",false)) ? null : row["Title"] as string;
                    if (!row.IsNull("EEOWeight"))
                    {
                        sup.EEOWeight = (byte)row["EEOWeight"];
                    }
                    sup.Rank = row.IsNull("Rank") ? null : row["Rank"] as string;
				}
				else
				{
					// An unstaffed assignment gets the generic shift-supervisor title, so the
					// outer callers' null-title fallback never replaces it.
					sup.Name = row["Name"] as string;
					sup.Title = EmployeeLocalization.s_ShiftSup;
				}
			}
		}
		/// <summary>
		/// With inCheckName true, only shifts named like Supervisor or Manager are kept.
		/// GetSupervisorsForSite passes false to take every shift on the post.
		/// </summary>
		private static void GetSupervisorsForPost(ConnMgr inConnMgr, PrimaryKey inPostKey, DateTime now,
													List<Supervisor> sups, Query q, bool inCheckName = true)
		{
			string query = "SELECT PK_Index, Name, StartTime, EndTime FROM sch_shifts WHERE sch_shifts.FK_Posts=@Key" +
							"   AND StartDate<=@Now AND (EndDate IS NULL OR EndDate>=@Now)" +
							"   AND (DOW & @DOW) <> 0";
			if (inCheckName)
			{
				query += "   AND (Name LIKE '%Supervisor%' OR Name LIKE '%Manager%')";
			}
			q.Reset(query);
			q.AddInputParameter("@Key", inPostKey);
			q.AddInputParameter("@Now", now);
			// The weekday becomes a bit from Shift.Convert, and the shift's DOW mask must contain
			// that bit.
			q.AddInputParameter("@DOW", (int)Shift.Convert(now.DayOfWeek));
			DataTable dt = q.Run();
			List<Supervisor> subSups = new List<Supervisor>();
			foreach (DataRow row in dt.Rows)
			{
				// Times are anchored to now's date. For example, a 22:00–06:00 shift checked at
				// 23:00 gets an end of 06:00 the next day. Checked at 02:00, its start falls at
				// 22:00 the same day, which is after now, so it is skipped.
				DateTime startTime = now.Date.Add((TimeSpan)row["StartTime"]);
				DateTime endTime = now.Date.Add((TimeSpan)row["EndTime"]);
				// An end at or before the start means the shift runs past midnight, so a day is
				// added to the end.
				if (endTime <= startTime)
				{
					endTime = endTime.AddDays(1);
				}
				// The window is half-open: a shift starting exactly at now counts, one ending
				// exactly at now does not.
				if (startTime > now || endTime <=now)
				{
					continue;
				}
				// false returns every assignment on this currently running shift, not just ones
				// flagged as supervisor.
				GetSupervisorsForShift(inConnMgr, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), now, subSups, q, false);
				foreach (Supervisor sup in subSups)
				{
					sup.Type = Supervisor.EType.ePost;
					// The shift name is used as a title only when this post was searched by name,
					// that is, when it is called directly for the actual shift's post.
					if (sup.Title == null & inCheckName)
					{
						sup.Title = row["Name"] as string;
					}
					sups.Add(sup);
				}
				// Cleared so the next shift's entries are not added to sups a second time.
				subSups.Clear();
			}
		}
		/// <summary>
		/// Finds the site's currently active posts (all of them, or only those named like
		/// Supervisor or Manager), then collects staff on their running shifts, typed as site-level
		/// entries.
		/// </summary>
		private static void GetSupervisorsForSite(ConnMgr inConnMgr, PrimaryKey inSiteKey, DateTime now,
													List<Supervisor> sups, Query q, bool inCheckName = true)
		{
			string query = "SELECT PK_Index, Name FROM posts WHERE posts.FK_Sites=@Key" +
							"   AND StartDate<=@Now AND (EndDate IS NULL OR EndDate>=@Now)";
			if (inCheckName)
			{
				query += "   AND (Name LIKE '%Supervisor%' OR Name LIKE '%Manager%')";
			}
			q.Reset(query);
			q.AddInputParameter("@Key", inSiteKey);
			q.AddInputParameter("@Now", now);
			DataTable dt = q.Run();
			List<Supervisor> subSups = new List<Supervisor>();
			foreach (DataRow row in dt.Rows)
			{
				// false makes the post lookup take every running shift, since the post itself was
				// already chosen.
				GetSupervisorsForPost(inConnMgr, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), now, subSups, q, false);
				foreach (Supervisor sup in subSups)
				{
					sup.Type = Supervisor.EType.eSite;
					if (sup.Title == null & inCheckName)
					{
						sup.Title = row["Name"] as string;
					}
					sups.Add(sup);
				}
				subSups.Clear();
			}
		}
		/// <summary>
		/// Contract-level supervisors are the people working at this contract's active sites whose
		/// name contains Supervisor or Manager. This table's date columns carry a trailing
		/// underscore.
		/// </summary>
		private static void GetSupervisorsForContract(ConnMgr inConnMgr, PrimaryKey inContractKey, DateTime now,
													List<Supervisor> sups, Query q)
		{
			string query = "SELECT PK_Index, Name FROM sites WHERE sites.FK_Contracts=@Key" +
							"   AND (Name LIKE '%Supervisor%' OR Name LIKE '%Manager%')" +
							"   AND StartDate_<=@Now AND (EndDate_ IS NULL OR EndDate_>=@Now)";
			q.Reset(query);
			q.AddInputParameter("@Key", inContractKey);
			q.AddInputParameter("@Now", now);
			DataTable dt = q.Run();
			List<Supervisor> subSups = new List<Supervisor>();
			foreach (DataRow row in dt.Rows)
			{
				// false takes every active post at such a site, and in turn every running shift on
				// each.
				GetSupervisorsForSite(inConnMgr, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), now, subSups, q, false);
				foreach (Supervisor sup in subSups)
				{
					sup.Type = Supervisor.EType.eContract;
					// Unlike the post and site levels, the site name is always used as a fallback
					// title here.
					if (sup.Title == null)
					{
						sup.Title = row["Name"] as string;
					}
					sups.Add(sup);
				}
				subSups.Clear();
			}
		}
		/// <summary>
		/// Picks one division for the site: its own if set, otherwise its contract's, otherwise its
		/// client's. For example, a null site division with contract division 7 yields 7.
		/// </summary>
		private static void GetDivisionalSupervisorsBySite(ConnMgr inConnMgr, PrimaryKey inSiteKey, DateTime now,
													List<Supervisor> sups, Query q)
		{
			string query = "SELECT sites.FK_Divisions AS SiteDiv, contracts.FK_Divisions AS ContractDiv, clients.FK_Divisions AS ClientDiv" +
							" FROM sites INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
							" INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE sites.PK_Index=@SiteKey";
			q.Reset(query);
			q.AddInputParameter("@SiteKey", inSiteKey);
			DataTable dt = q.Run();
			// A site key with no matching row adds no one.
			if (dt.Rows.Count == 0)
			{
				return;
			}
			DataRow row = dt.Rows[0];
			PrimaryKey divKey = new PrimaryKey(row, "ClientDiv", PrimaryKey.EOwner.eUnknown);
			if (!row.IsNull("SiteDiv"))
			{
				divKey = new PrimaryKey(row, "SiteDiv", PrimaryKey.EOwner.eUnknown);
			}
			else if (!row.IsNull("ContractDiv"))
			{
				divKey = new PrimaryKey(row, "ContractDiv", PrimaryKey.EOwner.eUnknown);
			}
			GetDivisionalSupervisors(inConnMgr, divKey, now, sups, q);
		}
		/// <summary>
		/// Same precedence as the site version, starting at the contract: the contract's division,
		/// else the client's.
		/// </summary>
		private static void GetDivisionalSupervisorsByContract(ConnMgr inConnMgr, PrimaryKey inContractKey, DateTime now,
													List<Supervisor> sups, Query q)
		{
			string query = "SELECT contracts.FK_Divisions AS ContractDiv, clients.FK_Divisions AS ClientDiv" +
							" FROM contracts" +
							" INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
							" WHERE contracts.PK_Index=@ContractKey";
			q.Reset(query);
			q.AddInputParameter("@ContractKey", inContractKey);
			DataTable dt = q.Run();
			if (dt.Rows.Count == 0)
			{
				return;
			}
			DataRow row = dt.Rows[0];
			PrimaryKey divKey = new PrimaryKey(row, "ClientDiv", PrimaryKey.EOwner.eUnknown);
			if (!row.IsNull("ContractDiv"))
			{
				divKey = new PrimaryKey(row, "ContractDiv", PrimaryKey.EOwner.eUnknown);
			}
			GetDivisionalSupervisors(inConnMgr, divKey, now, sups, q);
		}
		/// <summary>
		/// Uses the client's division directly, since there is no lower level to prefer.
		/// </summary>
		private static void GetDivisionalSupervisorsByClient(ConnMgr inConnMgr, PrimaryKey inClientKey, DateTime now,
													List<Supervisor> sups, Query q)
		{
			string query = "SELECT clients.FK_Divisions AS ClientDiv" +
							" FROM clients" +
							" WHERE clients.PK_Index=@ClientKey";
			q.Reset(query);
			q.AddInputParameter("@ClientKey", inClientKey);
			DataTable dt = q.Run();
			if (dt.Rows.Count == 0)
			{
				return;
			}
			PrimaryKey divKey = new PrimaryKey(dt.Rows[0], "ClientDiv", PrimaryKey.EOwner.eUnknown);
			GetDivisionalSupervisors(inConnMgr, divKey, now, sups, q);
		}
		/// <summary>
		/// Divisional supervisors are people at active sites flagged DivSupervisor whose effective
		/// division equals divKey. The effective division is the site's own, or the contract's when
		/// the site has none, or the client's when both are null.
		/// </summary>
		private static void GetDivisionalSupervisors(ConnMgr inConnMgr, PrimaryKey divKey, DateTime now,
													List<Supervisor> sups, Query q)
		{
			string query = "SELECT sites.PK_Index, sites.Name FROM sites INNER JOIN contracts ON contracts.PK_Index=sites.FK_Contracts" +
							" INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
							" WHERE DivSupervisor=@DivSupervisor" +
							"   AND (sites.FK_Divisions=@DivKey OR (sites.FK_Divisions IS NULL AND contracts.FK_Divisions=@DivKey)" +
							" OR (sites.FK_Divisions IS NULL AND contracts.FK_Divisions IS NULL AND clients.FK_Divisions=@DivKey))" +
							"   AND sites.StartDate_<=@Now AND (sites.EndDate_ IS NULL OR sites.EndDate_>=@Now)" +
							"   AND contracts.StartDate<=@Now AND (contracts.EndDate IS NULL OR contracts.EndDate>=@Now)";
			q.Reset(query);
			q.AddInputParameter("@DivSupervisor", true);
			q.AddInputParameter("@DivKey", divKey);
			q.AddInputParameter("@Now", now);
			DataTable dt = q.Run();
			List<Supervisor> subSups = new List<Supervisor>();
			foreach (DataRow row in dt.Rows)
			{
				// The default inCheckName of true means only posts named like Supervisor or
				// Manager at each flagged site are searched.
				GetSupervisorsForSite(inConnMgr, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), now, subSups, q);
				foreach (Supervisor sup in subSups)
				{
					sup.Type = Supervisor.EType.eDivisonal;
					if (sup.Title == null)
					{
						sup.Title = row["Name"] as string;
					}
					sups.Add(sup);
				}
				subSups.Clear();
			}
		}
		/// <summary>
		/// Finds employees granted schedule-edit permission at any level above the given post,
		/// site, contract or client, or across all divisions, and adds them as management entries.
		/// </summary>
		private static void GetSupervisorsByPerms(ConnMgr inConnMgr, PrimaryKey inPostKey, PrimaryKey inSiteKey,
												PrimaryKey inContractKey, PrimaryKey inClientKey, PrimaryKey inDivKey,
												List<Supervisor> sups, Query q)
		{
			string query = "";
			PrimaryKey divKey = inDivKey;
			DataTable dtDivs = null;
			// Only the most specific non-null key is used to look up division columns, in the
			// order post, site, contract, client.
			if (inPostKey != null)
			{
				query = "SELECT sites.FK_Divisions AS SiteDiv, contracts.FK_Divisions AS ContractDiv, clients.FK_Divisions AS ClientDiv" +
							" FROM posts INNER JOIN sites ON posts.FK_Sites=sites.PK_Index" +
							" INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
							" INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
							" WHERE posts.PK_Index=@Key";
				q.Reset(query);
				q.AddInputParameter("@Key", inPostKey);
				dtDivs = q.Run();
			}
			else if (inSiteKey != null)
			{
				query = "SELECT sites.FK_Divisions AS SiteDiv, contracts.FK_Divisions AS ContractDiv, clients.FK_Divisions AS ClientDiv" +
							" FROM sites" +
							" INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
							" INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
							" WHERE sites.PK_Index=@Key";
				q.Reset(query);
				q.AddInputParameter("@Key", inSiteKey);
				dtDivs = q.Run();
			}
			else if (inContractKey != null)
			{
				query = "SELECT null AS SiteDiv, contracts.FK_Divisions AS ContractDiv, clients.FK_Divisions AS ClientDiv" +
							" FROM contracts" +
							" INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
							" WHERE contracts.PK_Index=@Key";
				q.Reset(query);
				q.AddInputParameter("@Key", inContractKey);
				dtDivs = q.Run();
			}
			else if (inClientKey != null)
			{
				query = "SELECT null AS SiteDiv, null AS ContractDiv, clients.FK_Divisions AS ClientDiv" +
							" FROM clients" +
							" WHERE clients.PK_Index=@Key";
				q.Reset(query);
				q.AddInputParameter("@Key", inClientKey);
				dtDivs = q.Run();
			}
			// A supplied inDivKey is used as given and the row just read is ignored. With no key
			// and no row, there is no division to match, so nothing is added.
			if (divKey == null)
			{
				if (dtDivs == null || dtDivs.Rows.Count == 0)
				{
					return;
				}
			}
			if (divKey == null)
			{
				// Same precedence as elsewhere: site division, then contract division, then client
				// division.
				DataRow row = dtDivs.Rows[0];
				divKey = new PrimaryKey(row, "ClientDiv", PrimaryKey.EOwner.eUnknown);
				if (!row.IsNull("SiteDiv"))
				{
					divKey = new PrimaryKey(row, "SiteDiv", PrimaryKey.EOwner.eUnknown);
				}
				else if (!row.IsNull("ContractDiv"))
				{
					divKey = new PrimaryKey(row, "ContractDiv", PrimaryKey.EOwner.eUnknown);
				}
			}
			query = "SELECT FK_Employees, FirstName, LastName, titles.Descr AS Title, eeocategories.SortOrder AS EEOWeight, Ranks.Descr as `Rank`" +
							" FROM supervisors LEFT JOIN employees ON supervisors.FK_Employees=employees.PK_Index" +
							" LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index" +
							" LEFT JOIN eeocategories ON titles.FK_EEOCategory=eeocategories.PK_Index" +
                            " LEFT JOIN ranks ON employees.FK_Ranks=ranks.PK_Index" +
                            " WHERE (AllDivisions=@AllDivs" +
							"   OR supervisors.FK_Divisions=@DivKey" +
							"   OR FK_Clients=@ClientKey" +
							"   OR FK_Contracts=@ContractKey" +
							"   OR FK_Sites=@SiteKey" +
							"   OR FK_Posts=@PostKey" +
							"   ) AND (Perm_Schedule & @Perms) <> 0" +
							"   AND employees.Status<@EmpStatus AND titles.CanSchedule=@CanSchedule";
			q.Reset(query);
			q.AddInputParameter("@AllDivs", true);
			// Null level keys are bound as well. Those OR branches then match nothing, and the
			// remaining conditions decide.
			q.AddInputParameter("@DivKey", divKey);
			q.AddInputParameter("@ClientKey", inClientKey);
			q.AddInputParameter("@ContractKey", inContractKey);
			q.AddInputParameter("@SiteKey", inSiteKey);
			q.AddInputParameter("@PostKey", inPostKey);
			// Perm_Schedule is a bitmask, and any overlap with the edit bit qualifies.
			q.AddInputParameter("@Perms", (int)HQ.Scheduling.Permission.EPermissions.eEdit);
			// Keeps employees whose numeric status is below eTerminated's value.
			q.AddInputParameter("@EmpStatus", (int)EStatus.eTerminated);
			q.AddInputParameter("@CanSchedule", false);
			dtDivs = q.Run();
			foreach (DataRow row in dtDivs.Rows)
			{
				Supervisor sup = new Supervisor();
				sups.Add(sup);
				sup.Type = Supervisor.EType.eManagement;
				sup.EmployeeKey = new PrimaryKey(row, "FK_Employees", PrimaryKey.EOwner.eUnknown);
				sup.Name = string.Format("{0} {1}", row["FirstName"], row["LastName"]);
				// Management entries get an empty title rather than null, so no caller replaces it
				// later.
				sup.Title = (row.IsNull("Title")) ? "" : row["Title"] as string;
                if (!row.IsNull("EEOWeight"))
                {
                    sup.EEOWeight = (byte)row["EEOWeight"];
                }
                sup.Rank = row.IsNull("Rank") ? null : row["Rank"] as string;
			}
		}
		/// <summary>
		/// Fills contact details for every collected entry in place, keeping only the first row of
		/// each lookup.
		/// </summary>
		private static void LookupPhoneNumbers(ConnMgr inConnMgr, List<Supervisor> sups, Query q)
		{
			string queryRadio = "SELECT PhoneNumber, PrivateID FROM eq_checkout" +
								" INNER JOIN eq_phones ON eq_checkout.FK_SerialNumbers=eq_phones.FK_SerialNumbers" +
								" INNER JOIN serialnumbers ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index" +
								" INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index" +
								" WHERE FK_Sites=@FK_Sites AND equipment.Callable=@Callable";
			string queryPhone = "SELECT PhoneNumber, PrivateID FROM eq_checkout" +
								" INNER JOIN eq_phones ON eq_checkout.FK_SerialNumbers=eq_phones.FK_SerialNumbers" +
								" INNER JOIN serialnumbers ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index" +
								" INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index" +
								" INNER JOIN phonenums ON eq_phones.PhoneNumber=phonenums.Number" +
								" WHERE eq_checkout.FK_Employees=@FK_Employees AND phonenums.Valid=@Valid" +
								" AND equipment.Callable=@Callable";
			string queryEmail = "SELECT Email FROM users WHERE FK_Employees=@FK_Employees AND Active=@Active";
			foreach (Supervisor sup in sups)
			{
				// Email is fetched only for entries tied to an employee that do not already have
				// an address.
				if (sup.EmployeeKey != null && sup.EmailAddr==null)
				{
					// Only the listed types get an email. Contract-level entries (eContract) and
					// client contacts are not listed, so they get none.
					switch (sup.Type)
					{
						case Supervisor.EType.eShift:
						case Supervisor.EType.ePost:
						case Supervisor.EType.eSite:
						case Supervisor.EType.eDivision:
						case Supervisor.EType.eDivisonal:
						case Supervisor.EType.eManagement:
							q.Reset(queryEmail);
							q.AddInputParameter("@FK_Employees", sup.EmployeeKey);
							q.AddInputParameter("@Active", true);
							DataTable dtEmail = q.Run();
							if (dtEmail.Rows.Count > 0)
							{
								sup.EmailAddr = dtEmail.Rows[0]["Email"] as string;
							}
							break;
					}
				}
				// The phone lookups run only when both the phone number and the private number are
				// still empty.
				if (sup.PhoneNumber == null & sup.PrivateNumber == null)
				{
					// A site key is set only by the shift lookup, so for those entries the site's
					// callable checked-out equipment is tried first.
					if (sup.SiteKey != null)
					{
						q.Reset(queryRadio);
						q.AddInputParameter("@FK_Sites", sup.SiteKey);
						q.AddInputParameter("@Callable", true);
						DataTable dt = q.Run();
						if (dt.Rows.Count > 0)
						{
							DataRow row = dt.Rows[0];
							if (!row.IsNull("PhoneNumber"))
							{
								sup.PhoneNumber = row["PhoneNumber"] as string;
							}
							if (!row.IsNull("PrivateID"))
							{
								sup.PrivateNumber = row["PrivateID"] as string;
							}
						}
					}
					// The employee's own checked-out, valid, callable phone fills whichever of the
					// two numbers the site lookup left empty.
					if (sup.EmployeeKey!=null && (sup.PhoneNumber==null || sup.PrivateNumber==null))
					{
						q.Reset(queryPhone);
						q.AddInputParameter("@FK_Employees", sup.EmployeeKey);
						q.AddInputParameter("@Valid", true);
						q.AddInputParameter("@Callable", true);
						DataTable dt = q.Run();
						if (dt.Rows.Count > 0)
						{
							DataRow row = dt.Rows[0];
							if (sup.PhoneNumber == null)
							{
								if (!row.IsNull("PhoneNumber"))
								{
									sup.PhoneNumber = row["PhoneNumber"] as string;
								}
							}
							if (sup.PrivateNumber == null)
							{
								if (!row.IsNull("PrivateID"))
								{
									sup.PrivateNumber = row["PrivateID"] as string;
								}
							}
						}
					}
				}
			}
		}
		// Any event based workflows we want to do when scheduling for something goes here.
		// Send this employee to school.
		public static bool ScheduleForSchool(ConnMgr inConnMgr, PrimaryKey inKey)
		{
			// Only the success of the status lookup matters here, so both outputs are discarded.
			if (!GetStatus(inConnMgr, inKey, out _, out _))
			{
				return (false);
			}
			School.EnrollStudent enroll = new School.EnrollStudent(inConnMgr, inKey, true);
			// Only Cancel counts as refusal. Any other dialog result reports success.
			if (enroll.ShowDialog() == DialogResult.Cancel)
			{
				return (false);
			}
			return (true);
		}
		// Schedule an Interview with this employee.
		public static bool ScheduleInterview(ConnMgr inConnMgr, PrimaryKey inKey)
		{
			EClassification _Classificaton;
			EStatus _Status;

			if (!GetStatus(inConnMgr, inKey, out _Classificaton, out _Status))
			{
				return (false);
			}
			// Query available interview types.
			PKListDialog interviewDlg = new PKListDialog("Reason for Interview", "Please select the reason(s) for this interview",true);
			string query = "SELECT Descr FROM empinterviewtypes ORDER BY Descr";
			// The reason list is read and the query closed before any dialog opens, so no
			// connection is held while the user is choosing.
			Query q = new Query(inConnMgr, query, "empinterviewtypes", false);
			DataTable dt = q.Run();
			q.Close();
			interviewDlg.AddColumn("Reason");
			foreach (DataRow row in dt.Rows)
			{
				interviewDlg.AddRow(row["Descr"] as string);
			}
			if (interviewDlg.ShowDialog() == DialogResult.Cancel)
			{
				return (false);
			}
			// Selected reasons are joined with "; ", and the comment is appended the same way. For
			// example, picking "Exit" and "Review" with comment "late" yields "Exit; Review;
			// late".
			string name = "";
			foreach (PKListItem item in interviewDlg.GetSelection())
			{
				if (name.Length > 0)
				{
					name += "; ";
				}
				name += item.Text;
			}
			// Ask for comments
			GetComment commentDlg = new GetComment(GetComment.EButtonStyle.eOKCancel, EmployeeLocalization.s_Interview,
												EmployeeLocalization.s_InterviewDet, null, null);
			if (commentDlg.ShowDialog() == DialogResult.Cancel)
			{
				return (false);
			}
			if (name.Length > 0)
			{
				name += "; ";
			}
			name += commentDlg.Comment;
			// Ask for when.
			GetOneDate dateDlg = new GetOneDate(EmployeeLocalization.s_InterviewDate, DateTime.Today,true);
			if (dateDlg.ShowDialog() == DialogResult.Cancel)
			{
				return (false);
			}
			if (dateDlg.GetDate == null)
			{
				return (false);
			}
			// Writes the event, a history entry and a receivable, all only after every dialog is
			// confirmed.
			RecordEvent(inKey, inConnMgr, EEvents.eInterview, name, dateDlg.Date, dateDlg.Date);
			AddHistoryEntry(inKey, inConnMgr, EEvents.eInterview, EmployeeLocalization.s_InterviewSch, 
							dateDlg.Date.ToShortDateString()+" " + dateDlg.Date.ToShortTimeString()+ "\r\n" + name);
			Define_Receivables.CreateReceivedForOption(inConnMgr, Define_Receivables.EOptions.eReportInterview, inKey,
															DateTime.Today, dateDlg.Date, true, true, name);
			return (true);
		}
		// Arrange for a leave with this person.
		public static bool ScheduleLeave(ConnMgr inConnMgr, PrimaryKey inKey)
		{
			EClassification _Classificaton;
			EStatus _Status;

			if (!GetStatus(inConnMgr, inKey, out _Classificaton, out _Status))
			{
				return (false);
			}
			// Applicants cannot be given a leave.
			if (_Classificaton==EClassification.eApplicant)
			{
				return (false);
			}
			Leaves leaveDlg = new Leaves(inConnMgr, inKey);
			// The dialog result is ignored, so once it has been shown the method reports success.
			leaveDlg.ShowDialog();
			return (true);
		}
		// Initiate a termination of an employee.
		public static bool Terminate(ConnMgr inConnMgr, PrimaryKey inKey, out EStatus outStatus,
									out DateTime outTermDate, out bool outEligibleForRehire)
		{
			// Out values are set first, so every early return leaves status unknown, date MinValue
			// and rehire eligible.
			outStatus = EStatus.eUnknown;
			outTermDate = DateTime.MinValue;
			outEligibleForRehire = true;
			EClassification _Classificaton;
			EStatus _Status;

			// Applicants are refused before any permission check.
			if (!GetStatus(inConnMgr, inKey, out _Classificaton, out _Status))
			{
				return (false);
			}
			if (_Classificaton == EClassification.eApplicant)
			{
				return (false);
			}
			// Determine permissions
			switch (_Classificaton)
			{
				// Each classification needs its own status permission. Any classification not
				// listed is refused.
				case EClassification.eEmployee:
					if (!inConnMgr.Allows(Permissions.kEmployee_Status))
					{
						return (false);
					}
					break;
				case EClassification.eApplicant:
					if (!inConnMgr.Allows(Permissions.kApplicants_Status))
					{
						return (false);
					}
					break;
				case EClassification.eContractor:
					if (!inConnMgr.Allows(Permissions.kContractors_Status))
					{
						return (false);
					}
					break;
				default:
					return (false);
			}
			string title = "";
			switch (_Status)
			{
				// Pending and active or holding staff get different dialog titles. Inactive staff
				// cannot be terminated again.
				case EStatus.ePending:
					title = EmployeeLocalization.s_TermSetup;
					break;
				case EStatus.eActive:
				case EStatus.eHolding:
					title = EmployeeLocalization.s_TermActive;
					break;
				case EStatus.eInactive:
					return (false);
			}
			// See if we want to terminate from history.
			GetTermComment commDlg = new GetTermComment(title);
			// Only a No answer aborts this step, and the rehire choice is read only after it.
			if (commDlg.ShowDialog() == DialogResult.No)
			{
				return (false);
			}
			outEligibleForRehire = commDlg.EligibleForRehire;
			GetOneDate termDate = new GetOneDate(EmployeeLocalization.s_TermDate, DateTime.Today);
			if (termDate.ShowDialog() == DialogResult.Cancel)
			{
				return (false);
			}
			string command = "";
			bool effective = true;
			DateTime effDate = termDate.Date;
			// A date of today or earlier takes effect now: status becomes inactive and the PIN is
			// cleared. A later date stores only the date and the rehire flag, leaving status
			// unchanged.
			if (effDate <= DateTime.Today)
			{
				_Status = EStatus.eInactive;
				effective = true;
				command = "UPDATE employees SET Status=@Status,PIN=@PIN,TermDate=@TermDate,EligibleForRehire=@EligibleForRehire WHERE "+PrimaryKey.WhereClause;
			}
			else
			{
				effective = false;
				command = "UPDATE employees SET TermDate=@TermDate,EligibleForRehire=@EligibleForRehire WHERE " + PrimaryKey.WhereClause;
			}
			NonQuery nonQuery = new NonQuery(inConnMgr, command);
			inKey.AddWhereParms(nonQuery);
			if (effective)
			{
				nonQuery.AddInputParameter("@Status", (Int32)_Status);
			}
			// The PIN parameter is bound only for the immediate case, because only that statement
			// contains @PIN.
			if (effective)
			{
				((QueryBase)nonQuery).AddInputParameter("@PIN", (PrimaryKey)null);
			}
			nonQuery.AddInputParameter("@TermDate", effDate);
			nonQuery.AddInputParameter("@EligibleForRehire", outEligibleForRehire);
			nonQuery.Run();
			nonQuery.Close();
			string msg = $"{EmployeeLocalization.s_Effective} {effDate.ToShortDateString()} - {commDlg.Comment}";
			// _Status is inactive only when the date has passed, so a date five days ahead records
			// a pending-termination event instead.
			if (_Status == EStatus.eInactive)
			{
				RecordEvent(inKey, inConnMgr, EEvents.eTerminated, msg, effDate, effDate);
			}
			else
			{
				RecordEvent(inKey, inConnMgr, EEvents.ePendingTermination, msg, effDate, effDate);
			}
			// The history entry always uses the terminated event, even for a future date.
			AddHistoryEntry(inKey, inConnMgr, EEvents.eTerminated, EmployeeLocalization.s_EmpTermHist, msg);
			// The caller gets the new status, or the unchanged one when the date lies in the
			// future.
			outStatus = _Status;
			outTermDate = effDate;
			return (true);
		}
	}
}
