/*
 * Computes the open exam slots for one day and test type. It loads the examiners who qualify for
 * an authorization, turns each examiner's availability blocks into back-to-back exam slots, then
 * takes away slots already claimed by exams booked that day. AvailableSlots drives the sequence,
 * and the order matters: Examiners fills the per-instance examiner list and the specialist flag,
 * and both slot creation and RemoveScheduledSlots read them. Slot times mark the examiner part of
 * the exam, after the computer portion, until FinalizeSlotList moves each start back to cover
 * both. Timing data and the per-examiner exam cap live in static fields shared by all instances
 * and are re-read hourly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using HQ;
using HQ.ExaminerLocation;

namespace HQ.Polygraphs
{
	public class PolyScheduler
	{
		/// <summary>
		/// Bit flags combined with OR. Booked exams carry them in SchOptions and authorizations
		/// carry them in DefSchOptions, and both are read back as these values. eIlliterate folds
		/// computer time into examiner time and eNoComputer drops computer time. eIncludeUsedSlots
		/// keeps booked slots, marked in use, instead of removing them, and eRestrictPriorExaminer
		/// turns on the prior-examiner restriction.
		/// </summary>
		public enum EOptions
		{
			eNone = 0,
			eIlliterate = 0x01,
			eNoComputer = 0x02,
			eIncludeUsedSlots = 0x04,
			eNotUserSchedulable = 0x10,
			eNoSelfScheduling = 0x20,
			eRestrictPriorExaminer = 0x40,
			eWaiveCopay = 0x80,
			eOverrideFee = 0x100,
		}

		#region Internal variables

		private readonly ConnMgr mConnMgr;
		/// <summary>
		/// Qualified examiners, filled once by Examiners and reused by every later call on this
		/// instance; their Slots lists are built and trimmed in place.
		/// </summary>
		private List<SchExaminer> mExaminers;
		/// <summary>
		/// Set by Examiners when a requirement row for the test type or contract flags a
		/// specialist; while it is set, RemoveScheduledSlots places no unassigned booked exam on
		/// any examiner.
		/// </summary>
		private bool mContractSpecialist;
		/// <summary>
		/// Preferred site read from the authorization; SortSlots moves this site's slots to the
		/// front.
		/// </summary>
		private PrimaryKey mPrefSite = null;

		#endregion

		#region Constructor

		public PolyScheduler(ConnMgr inConnMgr)
		{
			mConnMgr = inConnMgr;
		}

		#endregion

		#region Available Slots

		/// <summary>
		/// Returns an empty list when the contract's daily limit is already reached and null when
		/// the test type has no timing row. inConsolidateSlots merges identical times from
		/// different examiners into slots with no examiner. inCurrentExam names a test series whose
		/// booked exam is ignored, so its own time shows as free when rescheduling. Examiners
		/// caches its list per instance, so a second call here works on examiners whose Slots
		/// already hold the first call's results.
		/// </summary>
		public async Task< List<PolySlot> > AvailableSlots(DateTime inDate, PrimaryKey inTestType, PrimaryKey inPolyAuthKey, bool inConsolidateSlots, CLang inLang, EOptions inOptions, PrimaryKey inLocationKey = null, PrimaryKey inEmployeeKey = null, PrimaryKey inCurrentExam = null)
		{
			// Loads every exam booked for the day, whatever its test type; the same table feeds
			// the daily-limit count and the slot removal.
			var dt = await GetCurrentExams(inDate, inTestType);

			if (!await CanSchedule(dt, inPolyAuthKey))
				return new List<PolySlot>();

			var time = GetTimingInformation(inTestType, inOptions);
			if (!time.isValid)
				return null;

			var restrictedExaminers = new List<SchExaminer>();

			await Examiners(inDate,
				inTestType,
				inPolyAuthKey,
				inLocationKey,
				inEmployeeKey,
				restrictedExaminers,
				inOptions);

			// Shared across all examiners so the same-day cutoff comes from one clock reading.
			var ioSchWindow = (TimeSpan?)null;

			// Available slots as determined by examiners

			foreach (var e in mExaminers)
				CreateSlotsForExaminer(inDate, time, e, ref ioSchWindow);

			// Existing slots could use a examiner that would typically 
			// be restricted. We need to remove those times.

			foreach (var e in restrictedExaminers)
				CreateSlotsForExaminer(inDate, time, e, ref ioSchWindow);

			// Restricted examiners must still hold their slots here, because an unassigned booked
			// exam may be placed on one of them.
			RemoveScheduledSlots(dt, time, inOptions, inCurrentExam, restrictedExaminers);

			// When allowing a prior (restricted) examiner, we wait to remove 
			// the restricted examiners until after all others have had their 
			// locked slots removed.

			RemoveRestrictedExaminers(restrictedExaminers);

			return FinalizeSlotList(inConsolidateSlots, time, inLang, inOptions);
		}

		/// <summary>
		/// Clears the slot lists of examiners held back by restrictions, after they have served as
		/// candidates for unassigned booked exams.
		/// </summary>
		private void RemoveRestrictedExaminers(List<SchExaminer> restrictedExaminers)
		{
			if (restrictedExaminers == null || restrictedExaminers.Count == 0)
				return;
			foreach (var restrictedExaminer in restrictedExaminers)
				restrictedExaminer.Slots.Clear();
		}

		/// <summary>
		/// Counts the day's booked exams on the authorization's contract and refuses once the count
		/// reaches the contract's daily limit; a limit of 3 with three rows on that contract
		/// returns false. Without the eLimitDailyExams option or without a limit value, scheduling
		/// is allowed.
		/// </summary>
		private async Task<bool> CanSchedule(DataTable dt, PrimaryKey inPolyAuthKey)
		{
			// Retrieve contract limits asynchronously
			var (contractKey, contractOptions, limitDailyExams) = await GetContractLimits(inPolyAuthKey);

			// Check if the contract has a daily exam limit
			if ((contractOptions & Contract.EContractOptions.eLimitDailyExams) != 0 && limitDailyExams.HasValue)
			{
				int limitCount = 0;
				foreach (DataRow poldr in dt.Rows)
				{
					if (contractKey == (long)poldr["FK_Contracts"])
						limitCount++;
				}

				// Restrict if the daily exam limit is reached
				if (limitCount >= limitDailyExams.GetValueOrDefault())
					return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the contract key, options and daily limit for an authorization, or a null key
		/// with eNone and no limit when no row joins through.
		/// </summary>
		private async Task<(PrimaryKey ContractKey, Contract.EContractOptions ContractOptions, int? LimitDailyExams)> GetContractLimits(PrimaryKey inPolyAuthKey)
		{
			// The examiners' week view (ExaminerScheduler) asks for slots without an authorization:
			// no contract, so no limit, as when the authorization has no row.
			if (inPolyAuthKey == null)
				return (null, Contract.EContractOptions.eNone, null);
			string cmdText = "SELECT contracts.PK_Index, contracts.ContractOptions, LimitDailyExams FROM poly_auths INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("poly_auths");
			Query qry = new Query(mConnMgr, cmdText, "poly_auths", false);
			inPolyAuthKey.AddWhereParms(qry);

			var dt = await qry.RunAsync();
			qry.Close();

			if (dt.Rows.Count == 0)
				return (null, Contract.EContractOptions.eNone, null);

			var dr = dt.Rows[0];
			var contractKey = new PrimaryKey(dr);
			var contractOptions = (Contract.EContractOptions)(long)dr["ContractOptions"];
			// A null limit leaves CanSchedule with no cap even when the option bit is set.
			int? limitDailyExams = dr.IsNull("LimitDailyExams") ? (int?)null : (int)dr["LimitDailyExams"];

			return (contractKey, contractOptions, limitDailyExams);
		}

		/// <summary>
		/// Builds the examiner keys who must not take this examinee's exam. It first adds those the
		/// system restricts for the client, contract and location on the exam date, then, for
		/// non-eye tests with a known employee, the examinee's most recent examiners. Returns null
		/// when there is no authorization or it has no row, which Examiners treats as no
		/// restrictions.
		/// </summary>
		private async Task< List<PrimaryKey> > FindRestrictedExaminers(PrimaryKey inPolyAuthKey, PrimaryKey inEmployeeKey, PrimaryKey inLocationKey, DateTime inExamDate, EOptions inOptions)
		{
			if (inPolyAuthKey == null)
				return null;

			string cmdText =
				"SELECT contracts.ContractOptions, poly_auths.DefSchOptions, poly_auths.FK_Contracts," +
				"contracts.RestrictExaminerLevel AS ContractLevel, poly_auths.RestrictExaminerLevel AS PALevel," +
				"testtypes.Type, contracts.FK_Clients " +
				"FROM poly_auths " +
				"INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
				"INNER JOIN testtypes ON testtypes.PK_Index=poly_auths.FK_TestTypes " +
				"WHERE " + PrimaryKey.WhereClauseForTable("poly_auths");

			Query qry = new Query(mConnMgr, cmdText, "poly_auths", false);
			inPolyAuthKey.AddWhereParms(qry);

			var dt = await qry.RunAsync();
			if (dt.Rows.Count == 0)
			{
				qry.Close();
				return null;
			}

			var dr = dt.Rows[0];
			var res = new List<PrimaryKey>();

			// Find examiners restricted by the system.

			Restriction.FindRestrictedExaminers(mConnMgr, res, inExamDate, new PrimaryKey(dr, "FK_Clients"), new PrimaryKey(dr, "FK_Contracts"), inLocationKey);

			// If we weren't given an employee, return what we have.

			if (inEmployeeKey == null)
			{
				qry.Close();
				return res;
			}

			// No prior settings for eye exams.

			var uiEye = (Tests.ETestTypes)(long)dr["Type"];
			if (uiEye == Tests.ETestTypes.eEyeDetect || uiEye == Tests.ETestTypes.eVerifEye)
			{
				qry.Close();
				return res;
			}

			#region Find prior examiner

			// Prior tests count only back this many months from today (server setting, default 6);
			// int.Parse throws on a non-numeric value.
			int priorTestLimitMonths = int.Parse(mConnMgr.GetServerValue("TESTDATE_LIMIT_MONTHS", "6"));
			DateTime earliestTestDate = DateTime.Today.AddMonths(-1 * priorTestLimitMonths);

			int contractOpts = (int)(long)dr["ContractOptions"];
			// The authorization's default options are merged with the caller's, so either one can
			// turn on eRestrictPriorExaminer.
			var uiOptions = (EOptions)(int)dr["DefSchOptions"];
			uiOptions |= inOptions;
			int uiLevel;

			// Bit 0x80 of the contract's options takes precedence: the contract's level then
			// covers the examinee's tests under any authorization on that contract, and the
			// authorization's own level is not read.
			if ((contractOpts & 0x80) != 0)
			{
				uiLevel = (int)dr["ContractLevel"];
				if (uiLevel > 0)
				{
					cmdText = "SELECT FK_Examiner " +
						"FROM testseries " +
						"INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
						"INNER JOIN testtypes ON testtypes.PK_Index=poly_auths.FK_TestTypes " +
						"INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND testresults.ParentTest IS NULL " +
						"WHERE poly_auths.FK_Contracts=@FK_Contracts " +
						"AND testseries.FK_Employees=@FK_Employees " +
						"AND testseries.Locked <> 0 AND " +
						" (testseries.Locked & @Locked)=0 " +
						"AND testresults.TestDate>=@TestDateLim " +
						"AND testtypes.Type=@TestType " +
						"ORDER BY testresults.TestDate DESC";

					qry.Reset(cmdText);
					qry.AddInputParameter("@FK_Contracts", dr["FK_Contracts"]);
					qry.AddInputParameter("@FK_Employees", inEmployeeKey);
					// Only series that are locked, with none of this mask's bits set in Locked,
					// are counted.
					qry.AddInputParameter("@Locked", 70);
					qry.AddInputParameter("@TestDateLim", earliestTestDate);
					qry.AddInputParameter("@TestType", (int)uiEye);

					dt = await qry.RunAsync();
					foreach (DataRow dr2 in dt.Rows)
					{
						// The level caps the whole list, system-restricted keys included; with
						// level 2 and one system restriction, only the single most recent prior
						// examiner is added. Rows come newest first, so the most recent distinct
						// examiners are the ones taken.
						if (res.Count >= uiLevel)
							break;
						if (dr2.IsNull("FK_Examiner"))
							continue;

						var prkExaminer = new PrimaryKey(dr2["FK_Examiner"]);
						if (res.Contains(prkExaminer) == false)
							res.Add(prkExaminer);
					}
				}
			}
			else if ((uiOptions & EOptions.eRestrictPriorExaminer) != 0)
			{
				// Same search narrowed to this authorization, with the test type taken from each
				// result rather than from the authorization.
				uiLevel = (int)dr["PALevel"];
				if (uiLevel > 0)
				{
					cmdText = "SELECT FK_Examiner " +
						"FROM testseries " +
						"INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND testresults.ParentTest IS NULL " +
						"INNER JOIN testtypes ON testtypes.PK_Index=testresults.FK_TestTypes " +
						"WHERE testseries.FK_PolyAuths=@PolyAuth " +
						"AND testseries.FK_Employees=@FK_Employees " +
						"AND testseries.Locked <> 0 AND " +
						" (testseries.Locked & @Locked)=0 " +
						"AND testresults.TestDate>=@TestDateLim " +
						"AND testtypes.Type=@TestType " +
						"ORDER BY testresults.TestDate DESC";

					qry.Reset(cmdText);
					qry.AddInputParameter("@PolyAuth", inPolyAuthKey);
					qry.AddInputParameter("@FK_Employees", inEmployeeKey);
					qry.AddInputParameter("@Locked", 70);
					qry.AddInputParameter("@TestDateLim", earliestTestDate);
					qry.AddInputParameter("@TestType", (int)uiEye);

					dt = await qry.RunAsync();
					foreach (DataRow dr2 in dt.Rows)
					{
						if (res.Count >= uiLevel)
							break;
						if (dr2.IsNull("FK_Examiner"))
							continue;

						var prkExaminer = new PrimaryKey(dr2["FK_Examiner"]);
						if (res.Contains(prkExaminer) == false)
							res.Add(prkExaminer);
					}
				}
			}

			#endregion
			qry.Close();
			return res;
		}

		/// <summary>
		/// Returns cached durations and lunch times for a test type and option combination, and
		/// builds a fresh entry once the cached one is an hour old. The lock covers both the lookup
		/// and the database read, so concurrent callers wait on each other. STimingData is a
		/// struct, so callers get a copy.
		/// </summary>
		private STimingData GetTimingInformation(PrimaryKey inTestType, EOptions inOptions)
		{
			lock (sTimingData)
			{
				foreach (var t in sTimingData)
				{
					// An expired entry is removed and the loop left at once, so enumeration never
					// continues over the changed list; a fresh entry is then built below.
					if (t.TestType == inTestType && t.Options == inOptions)
					{
						if (t.CacheExp < DateTime.Now)
						{
							sTimingData.Remove(t);
							break;
						}
						return t;
					}
				}
				var cacheSet = new STimingData
				{
					TestType = inTestType,
					Options = inOptions,
					CacheExp = DateTime.Now.AddHours(1)
				};

				string cmdText = "SELECT Dur_Computer, Dur_Examiner FROM testtypes WHERE " + PrimaryKey.WhereClause;
				Query dataRows = new Query(mConnMgr, cmdText, "testtypes", false);
				inTestType.AddWhereParms(dataRows);

				var dtdurations = dataRows.Run();
				dataRows.Close();
				// With no test type row, the entry keeps isValid false and is not cached, which
				// makes AvailableSlots return null.
				if (dtdurations.Rows.Count == 0)
					return cacheSet;

				// Missing durations default to 45 computer minutes and 30 examiner minutes.
				int durComputer = dtdurations.Rows[0].IsNull("Dur_Computer") ? 45 : (int)(long)dtdurations.Rows[0]["Dur_Computer"];
				int durExaminer = dtdurations.Rows[0].IsNull("Dur_Examiner") ? 30 : (int)(long)dtdurations.Rows[0]["Dur_Examiner"];

				// Illiterate examinees spend the computer portion with the examiner: 45 and 30
				// become 0 and 75.
				if ((inOptions & EOptions.eIlliterate) != 0)
				{
					durExaminer += durComputer;
					durComputer = 0;
				}

				if ((inOptions & EOptions.eNoComputer) != 0)
					durComputer = 0;

				cacheSet.durComputer = new TimeSpan(0, durComputer, 0);
				cacheSet.durExaminer = new TimeSpan(0, durExaminer, 0);
				//duration used to be server setting, now sets 
				//and the start/end of the lunch time
				cacheSet.startOfLunch = TimeSpan.Parse(mConnMgr.GetServerValue("Poly_StartOfLunch", "12:00"));
				cacheSet.endOfLunch = TimeSpan.Parse(mConnMgr.GetServerValue("Poly_EndOfLunch", "13:00"));
				// Slot creation uses the lunch start and this length; with the defaults, one hour
				// from 12:00.
				cacheSet.lunchDur = cacheSet.endOfLunch - cacheSet.startOfLunch;
				cacheSet.isValid = true;

				sTimingData.Add(cacheSet);
				return cacheSet;
			}
		}

		/// <summary>
		/// Scales a duration by a factor, rounding to the nearest tick; 30 minutes times 1.5 gives
		/// 45 minutes.
		/// </summary>
		private TimeSpan Multiply(TimeSpan ts, double m)
		{
			return TimeSpan.FromTicks((long)Math.Round(ts.Ticks * m));
		}

		/// <summary>
		/// Appends one slot per examiner-time step in each availability block. Each block starts
		/// after the computer portion, since a slot start marks when the examiner begins. For
		/// today, no slot starts before the scheduling window, rounded up to a whole hour. At most
		/// one lunch gap per examiner per call is inserted once a slot ends at or after lunch
		/// start, unless the block rules lunch out.
		/// </summary>
		private void CreateSlotsForExaminer(DateTime inDate, STimingData time, SchExaminer e, ref TimeSpan? ioSchWindow)
		{
			if (e.Slots == null)
				e.Slots = new List<PolySlot>();

			// Blocks shorter than this many hours (server setting, default 7) get no lunch gap.
			int hoursNeededForLunch = int.Parse(mConnMgr.GetServerValue("MIN_HOURS_FOR_LUNCH_BREAK", "7"));
			bool unscheduledLunch = false;

			foreach (var aii in e.Availability)
			{
				TimeSpan start = aii.StartTime + time.durComputer;

				// Today only. With a 2-hour window at 10:20 the cutoff is 12:20, rounded up to
				// 13:00, so earlier starts move to 13:00. A non-numeric setting leaves the window
				// at zero hours.
				if (inDate.Date == DateTime.Today)
				{
					if (ioSchWindow == null)
					{
						int.TryParse(mConnMgr.GetServerValue("SchedulingWindow_Hours", "2"), out var inHours);
						var span = new TimeSpan(inHours, 0, 0);
						ioSchWindow = DateTime.Now.TimeOfDay.Add(span);
					}

					TimeSpan sch = ioSchWindow.Value;

					int hours = (int)Math.Ceiling(sch.TotalHours);
					var hourLimit = new TimeSpan(hours, 0, 0);

					if (hourLimit > start)
						start = hourLimit;
				}

				TimeSpan before = start;
				// Latest start allowed for the unscaled examiner time; slots are made while the
				// start stays at or before it.
				TimeSpan end = aii.EndTime - time.durExaminer;
				// True means no lunch gap: the block starts at or after lunch, is shorter than the
				// minimum, or, as set below, its location ignores lunch.
				bool isLunchTime = before >= time.startOfLunch || (aii.EndTime - aii.StartTime).TotalHours < hoursNeededForLunch;

				if (aii.Location != null && (aii.Location.Options & LocationInfo.EOptions.eIgnoreLunch) != 0)
					isLunchTime = true;
				while (start <= end)
				{
					// Slot length uses the examiner's duration modifier, while the loop bound
					// above uses the unscaled duration.
					TimeSpan stop = start + Multiply(time.durExaminer, e.ExamDurModifier);

					if (start >= before)
					{
						var slot = new PolySlot(inDate, start, stop, e)
						{
							Location = aii.Location
						};

						e.Slots.Add(slot);
					}

					start = stop;
					// Trace with 45 computer and 30 examiner minutes in an 8:00–17:00 block: slots
					// run 8:45–9:15 up to 11:45–12:15, then the next start jumps by the lunch
					// length to 13:15. The gap is a length added to the current time, not a move
					// to lunch end.
					if (!isLunchTime && !unscheduledLunch && start >= time.startOfLunch)
					{
						start += time.lunchDur;
						unscheduledLunch = true;
					}
				}
			}

			// Sorted by PolySlot's own comparison; FindMatchingSlots returns matches in this
			// order, so RemoveSlots sees them in it.
			e.Slots.Sort();
		}

		/// <summary>
		/// Loads the day's booked exams from midnight to the next midnight with Status below 2, for
		/// every test type, ordered by examiner descending and then by time. TravelStart and
		/// TravelEnd are constant zero columns.
		/// </summary>
		private async Task< DataTable > GetCurrentExams(DateTime inDate, PrimaryKey inTestType)
		{
			string cmdTxt =
				"SELECT sch_polygraph.PK_Index, Examiner, Location, DateTime, Lang," +
				"Dur_Computer, Dur_Examiner, SchOptions, FK_TestSeries," +
				"ExaminerTravelTime, 0 AS TravelStart, 0 AS TravelEnd," +
				"poly_auths.PK_Index AS FK_PolyAuths, poly_auths.FK_Contracts, contracts.FK_Clients," +
				"FirstName, LastName, sites.Name AS LocName " +
				"FROM sch_polygraph " +
				"INNER JOIN testtypes ON testtypes.PK_Index=sch_polygraph.FK_TestTypes " +
				"INNER JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index " +
				"INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
				"LEFT JOIN sites ON sch_polygraph.Location=sites.PK_Index " +
				"WHERE `DateTime`>=@Date " +
				"AND `DateTime`<@Date1 " +
				"AND sch_polygraph.Status<@Status " +
				"ORDER BY Examiner DESC, `DateTime`";

			var qryDt = new Query(mConnMgr, cmdTxt, "sch_polygraph", false);
			qryDt.AddInputParameter("@Date", inDate.Date);
			qryDt.AddInputParameter("@Date1", inDate.Date.AddDays(1));
			qryDt.AddInputParameter("@Status", 2);
			var dt = await qryDt.RunAsync();
			qryDt.Close();

			return dt;
		}

		/// <summary>
		/// Total length of the slots, used to prefer the candidate whose booking displaces less
		/// slot time.
		/// </summary>
		private TimeSpan SlotDuration(List<PolySlot> slots)
		{
			TimeSpan span = TimeSpan.Zero;
			foreach (var s in slots)
				span += s.EndTime - s.StartTime;
			return span;
		}

		/// <summary>
		/// Takes each booked exam off the examiners' slots. An exam with an examiner comes off that
		/// examiner, or off the first examiner listing it as a secondary. An exam without one goes
		/// to the best-fitting examiner, and restricted examiners are tried first so a prior
		/// examiner not restricted for this exam can absorb it. Each placement raises
		/// AllocatedExams, which FinalizeSlotList compares with the per-examiner cap.
		/// </summary>
		private void RemoveScheduledSlots(DataTable dt, STimingData time, EOptions inOptions, PrimaryKey inCurrentExam, List<SchExaminer> restrictedExaminers)
		{
			foreach (DataRow row in dt.Rows)
			{
				// The exam being rescheduled is skipped so its current time stays on offer.
				if (inCurrentExam != null && !row.IsNull("FK_TestSeries") && inCurrentExam.Index == (long)row["FK_TestSeries"])
					continue;

				var options = (EOptions)(int)row["SchOptions"];

				// Exams already tied to a test series are treated as having no computer portion.
				if (!row.IsNull("FK_TestSeries"))
					options |= EOptions.eNoComputer;

				var loc = row.IsNull("Location") ? null : new PrimaryKey(row, "Location");
				var lang = CLang.GetLanguage((CLang.ELang)(byte)row["Lang"]);
				if (lang.Lang == CLang.ELang.eUnknown)
					lang = CLang.Default;

				if ((options & EOptions.eNoComputer) == 0 && !row.IsNull("FK_TestSeries"))
					options |= EOptions.eNoComputer;

				int durComp = row.IsNull("Dur_Computer") ? 45 : (int)(long)row["Dur_Computer"];
				// Missing durations default to 45 minutes each here, unlike the 30 examiner
				// minutes used when building slots.
				int durExam = row.IsNull("Dur_Examiner") ? 45 : (int)(long)row["Dur_Examiner"];
				if ((options & EOptions.eNoComputer) != 0)
					durComp = 0;
				if ((options & EOptions.eIlliterate) != 0)
				{
					durExam += durComp;
					durComp = 0;
				}

				var durComputer = new TimeSpan(0, durComp, 0);
				var durExaminer = new TimeSpan(0, durExam, 0);

				var examTime = (DateTime)row["DateTime"];
				// Drops seconds so the start lines up with slot boundaries; the start then adds
				// computer time the same way slot creation does.
				examTime = examTime.AddSeconds(-examTime.Second);
				var start = examTime.TimeOfDay + durComputer;

				var examiner = row.IsNull("Examiner") ? null : new PrimaryKey(row, "Examiner");
				if (examiner == null && !mContractSpecialist)
				{
					// Allow certain (restricted) examiners to take this slot.

					bool foundIt = false;
					var bestExaminer = (SchExaminer)null;
					var bestDeadSlots = (List<PolySlot>)null;

					if (restrictedExaminers != null)
					{
						foreach (var e in restrictedExaminers)
						{
							// A restricted examiner is passed over while the system still
							// restricts them for this exam's client, contract, authorization or
							// location.
							if (Restriction.IsRestricted(
									mConnMgr,
									examTime,
									e.UserKey,
									e.ExaminerKey,
									new PrimaryKey(row, "FK_Clients"),
									new PrimaryKey(row, "FK_Contracts"),
									new PrimaryKey(row, "FK_PolyAuths"),
									new PrimaryKey(row, "Location")))
							{
								continue;
							}

							foundIt = CheckForBestExaminer(e, start, time, durExaminer, lang, loc, ref bestExaminer, ref bestDeadSlots);
							if (foundIt)
								break;
						}
					}

					if (!foundIt)
					{
						foreach (var e in mExaminers)
						{
							foundIt = CheckForBestExaminer(e, start, time, durExaminer, lang, loc, ref bestExaminer, ref bestDeadSlots);

							if (foundIt)
								break;
						}
					}

					// A candidate with overlapping slots loses them. Otherwise the exam is only
					// counted against the least-loaded unrestricted examiner with availability at
					// the exam's location, and no slots are removed.
					if (bestExaminer != null)
					{
						bestExaminer.AllocatedExams++;
						RemoveSlots(bestExaminer, bestDeadSlots, inOptions, row);
					}
					else
					{
						foreach (var e in mExaminers)
						{
							var info = e.Availability.Find(delegate (LocationInfo.AvailabilityInfo li)
							{
								return li.Location.OwnerKey == loc;
							});
							if (info != null)
							{
								if (restrictedExaminers != null && restrictedExaminers.Contains(e))
									continue;

								if (bestExaminer == null || e.AllocatedExams < bestExaminer.AllocatedExams)
									bestExaminer = e;
							}
						}

						if (bestExaminer != null)
							bestExaminer.AllocatedExams++;
					}
				}
				else if (examiner != null)
				{
					foreach (var e in mExaminers)
					{
						// Matches the booked examiner directly or through a secondary examiner
						// list; only the first match is charged.
						if (e.ExaminerKey != examiner)
						{
							if (e.SecondaryExaminers == null)
								continue;

							var secondary = e.SecondaryExaminers.Find(delegate (Examiner te)
							{
								return te.ExaminerKey == examiner;
							});
							if (secondary == null)
								continue;
						}

						e.AllocatedExams++;

						var end2 = start + Multiply(durExaminer, e.ExamDurModifier);
						bool isExactMatch = false;
						var foundSlots = FindMatchingSlots(e, start, end2, time.durComputer, out isExactMatch);

						RemoveSlots(e, foundSlots, inOptions, row);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Considers one examiner for an unassigned booked exam. It returns true only on an exact
		/// slot match, which ends the caller's search. The examiner is rejected on an English or
		/// Spanish mismatch, when no availability block at the exam location overlaps the exam
		/// time, or when no slots overlap. Otherwise the examiner replaces the current best when
		/// the first of these holds: no best yet, less overlapped slot time, smaller duration
		/// modifier, fewer allocated exams, or a language preference.
		/// </summary>
		private bool CheckForBestExaminer(SchExaminer e, TimeSpan start, STimingData time, TimeSpan durexam, CLang lang, PrimaryKey loc, ref SchExaminer bestExaminer, ref List<PolySlot> bestDeadSlots)
		{
			var end = start + Multiply(durexam, e.ExamDurModifier);

			switch (lang.Lang)
			{
				case CLang.ELang.eEnglish:
					if (e.English == false)
						return false;
					break;

				case CLang.ELang.eSpanish:
					if (e.Spanish == false)
						return false;
					break;
			}

			bool found = false;
			foreach (var aii in e.Availability)
			{
				// With no exam location a home block qualifies; a block whose owner key equals the
				// exam location also qualifies. The end comparison is inclusive.
				if (end >= aii.StartTime && start < aii.EndTime && (loc == null && aii.Location.IsHome || aii.Location.OwnerKey == loc))
				{
					found = true;
					break;
				}
			}

			if (!found)
				return false;

			bool exactMatch = false;
			var foundSlots = FindMatchingSlots(e, start, end, time.durComputer, out exactMatch);
			if (foundSlots.Count == 0)
				return false;

			// If this examiner can work - use him.

			if (exactMatch)
			{
				bestExaminer = e;
				bestDeadSlots = foundSlots;
				return true;
			}

			bool useExaminer = false;

			// Each test is tried on its own, so a candidate wins on any one point even if it is
			// worse on an earlier one; a later examiner with more overlap but a smaller modifier
			// still replaces the best.
			if (bestExaminer == null)
				useExaminer = true;
			else if (SlotDuration(foundSlots) < SlotDuration(bestDeadSlots))
				useExaminer = true;
			else if (e.ExamDurModifier < bestExaminer.ExamDurModifier)
				useExaminer = true;
			else if (e.AllocatedExams < bestExaminer.AllocatedExams)
				useExaminer = true;
			else if (bestExaminer.English && !e.English && lang.Lang == CLang.ELang.eSpanish)
				useExaminer = true;
			else if (bestExaminer.Spanish && !e.Spanish && lang.Lang == 0)
				useExaminer = true;
			if (useExaminer)
			{
				bestExaminer = e;
				bestDeadSlots = foundSlots;
			}

			return false;
		}

		/// <summary>
		/// Applies the per-examiner exam cap and gathers the slots from mExaminers, filtered by
		/// language or consolidated. It sorts them with the preferred site first, then moves each
		/// start back by the computer portion so the slot spans the whole exam.
		/// </summary>
		private List<PolySlot> FinalizeSlotList(bool inConsolidateSlots, STimingData time, CLang inLang, EOptions inOptions)
		{
			// Set the max exams per examinter setting.

			lock (lockableLimit)
			{
				// The cap is re-read from the server at most hourly and shared by all instances. A
				// missing setting keeps the last value (default 8), and a value TryParse rejects
				// sets it to 0.
				if (nextExaminerLimitCheck < DateTime.Now)
				{
					string val = mConnMgr.GetServerValue("MaxExamsPerExaminer", null);
					if (val != null)
						int.TryParse(val, out maxExamsPerExaminer);
					nextExaminerLimitCheck = DateTime.Now.AddHours(1);
				}
			}

			foreach (var e in mExaminers)
			{
				// An examiner at the cap offers nothing: with a cap of 8, the eighth allocated
				// exam empties that examiner's slots.
				if (e.AllocatedExams >= maxExamsPerExaminer)
					e.Slots.Clear();
			}

			var allSlots = (List<PolySlot>)null;

			if (inConsolidateSlots)
				allSlots = ConsolidateSlots(inLang);
			else
			{
				allSlots = new List<PolySlot>();
				foreach (var e in mExaminers)
				{
					switch (inLang.Lang)
					{
						case CLang.ELang.eEnglish:
							if (!e.English)
								continue;
							break;

						case CLang.ELang.eSpanish:
							if (!e.Spanish)
								continue;
							break;
					}

					allSlots.AddRange(e.Slots);
				}
			}

			SortSlots(allSlots);

			// Skipped under eNoComputer. In the non-consolidated path these are the examiners' own
			// slot objects, changed in place.
			if ((inOptions & EOptions.eNoComputer) == 0)
			{
				foreach (var s in allSlots)
					s.StartTime -= time.durComputer;
			}

			return allSlots;
		}

		/// <summary>
		/// Takes a booked exam's overlapping slots off an examiner. With eIncludeUsedSlots the
		/// slots stay. The first unused one becomes the booked exam, moved to its actual start with
		/// the same length and filled with examinee details. Each later unused one is pushed to
		/// start at the booked exam's end, keeping its length.
		/// </summary>
		private void RemoveSlots(SchExaminer e, List<PolySlot> slots, EOptions inOptions, DataRow row)
		{
			if (slots == null || e.Slots == null || e.Slots.Count == 0)
				return;

			if ((inOptions & EOptions.eIncludeUsedSlots) == 0)
			{
				foreach (var s in slots)
					e.Slots.Remove(s);
			}
			else
			{
				bool insertedIt = true;
				TimeSpan? insTimeEnd = null;

				foreach (var slot in slots)
				{
					// Slots already claimed by an earlier booking are left as they are.
					if (slot.InUse)
						continue;

					if (insertedIt)
					{
						insertedIt = false;

						slot.InUse = true;
						slot.ExamineeFN = row["FirstName"] as string;
						slot.ExamineeLN = row["LastName"] as string;
						slot.ScheduledExamKey = row.IsNull("PK_Index") ? null : new PrimaryKey(row);
						slot.Location = row.IsNull("Location") ? null : new LocationInfo(row);

						var duration = slot.EndTime - slot.StartTime;
						var start = ((DateTime)row["DateTime"]).TimeOfDay;
						insTimeEnd = start + duration;
						slot.StartTime = start;
						slot.EndTime = (TimeSpan)insTimeEnd;
					}
					else
					{
						// Shifts by the gap to the booked end: a booked exam ending at 10:10 moves
						// a 10:00–10:30 slot to 10:10–10:40.
						var ts = (TimeSpan)(insTimeEnd - slot.StartTime);
						slot.StartTime = (TimeSpan)insTimeEnd;
						slot.EndTime = slot.EndTime.Add(ts);
					}
				}
			}
		}

		/// <summary>
		/// Collects an examiner's slots that overlap start–end. An exact start and end match
		/// returns only that slot, with outExactMatch set. Otherwise a slot is included if it
		/// covers the window, ends inside it or starts inside it. For 10:00–10:30, 9:45–10:15 is
		/// included and 10:30–11:00, which only touches, is not.
		/// </summary>
		private List<PolySlot> FindMatchingSlots(SchExaminer e, TimeSpan start, TimeSpan end, TimeSpan durComputer, out bool outExactMatch)
		{
			outExactMatch = false;
			var res = new List<PolySlot>();

			if (e.Slots == null || e.Slots.Count == 0)
				return res;

			foreach (var s in e.Slots)
			{
				var ss = s.StartTime;
				var se = s.EndTime;

				if (ss == start && se == end)
				{
					res.Clear();
					res.Add(s);
					outExactMatch = true;
					return res;
				}

				if (ss <= start && se >= end)
					res.Add(s);

				else if (se > start && se <= end)
					res.Add(s);

				else if ((ss < end) && (ss >= start))
					res.Add(s);
			}

			return res;
		}

		/// <summary>
		/// Merges slots from language-eligible examiners into new slots with no examiner, one per
		/// distinct date, start, end and location. The first examiner's slot wins, found by a
		/// linear search over the merged list for each slot.
		/// </summary>
		private List<PolySlot> ConsolidateSlots(CLang inLang)
		{
			var allslots = new List<PolySlot>();
			foreach (var e in mExaminers)
			{
				switch (inLang.Lang)
				{
					case CLang.ELang.eEnglish:
						if (!e.English)
							continue;
						break;

					case CLang.ELang.eSpanish:
						if (!e.Spanish)
							continue;
						break;
				}

				foreach (var s in e.Slots)
				{
					bool found = false;

					foreach (var s2 in allslots)
					{
						if (s.Date == s2.Date && s.StartTime == s2.StartTime && s.EndTime == s2.EndTime && s.Location == s2.Location)
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						var slot = new PolySlot(s.Date, s.StartTime, s.EndTime, null)
						{
							Location = s.Location
						};

						allslots.Add(slot);
					}
				}
			}
			return allslots;
		}

		/// <summary>
		/// Sorts by PolySlot's comparison. When a preferred site is set and only some slots are at
		/// it, those move to the front in sorted order and are flagged Preferred. If all or none
		/// are at the site, nothing moves and nothing is flagged.
		/// </summary>
		private void SortSlots(List<PolySlot> slots)
		{
			slots.Sort();

			if (mPrefSite == null)
				return;

			var ps = slots.FindAll(delegate (PolySlot s)
			{
				return s.Location.OwnerKey == mPrefSite;
			});
			if (ps.Count != 0 && ps.Count != slots.Count)
			{
				ps.ForEach(delegate (PolySlot s)
				{
					slots.Remove(s);
					s.Preferred = true;
				});
				slots.InsertRange(0, ps);
			}
		}

		#endregion

		/// <summary>
		/// Looks the examiner up in the given list first. If it is absent and creation is allowed,
		/// loads it from the database and, when asked, inserts it at the front of the list. Returns
		/// null for a null key or when the examiner can't be loaded.
		/// </summary>
		public SchExaminer GetExaminer(PrimaryKey inExaminerKey, List<SchExaminer> examiners, bool inCanCreateExaminer, bool inAddNewExaminerToList = false)
		{
			if (inExaminerKey == null)
				return null;

			if (examiners != null)
			{
				var found = examiners.Find(delegate (SchExaminer e)
				{
					return e.ExaminerKey == inExaminerKey;
				});
				if (found != null)
					return found;
			}

			SchExaminer x;

			if (!inCanCreateExaminer)
				return null;

			x = GetExaminer(inExaminerKey);
			if (x == null)
				return null;

			if (inAddNewExaminerToList)
				examiners.Insert(0, x);

			return x;
		}

		/// <summary>
		/// Loads one examiner row by key. The inner join on licenses means an examiner whose user's
		/// employee has no license of the joined type returns null; with several such licenses the
		/// first row is used.
		/// </summary>
		public SchExaminer GetExaminer(PrimaryKey inExaminerKey)
		{
			if (inExaminerKey == null)
				return null;

			#region Query to get examiner

			// It would be ideal to use the userkey to set the availability. Unfortunately, users may not have a location.

			string qry =
				"SELECT testexaminers.PK_Index, users.PK_Index AS FK_Users, users.FullName, employees.PK_Index AS FK_Employees," +
				"testexaminers.ExamDurModifier," +
				"ContractExaminers.FirstName, ContractExaminers.LastName, ContractExaminers.PK_Index AS ConExEmpKey, licenses.Exp AS LicExp " +
				"FROM testexaminers " +
				"LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
				"LEFT JOIN employees ON users.FK_Employees=employees.PK_Index " +
				"LEFT JOIN employees AS ContractExaminers ON testexaminers.FK_Employees=ContractExaminers.PK_Index " +
				"INNER JOIN licenses ON licenses.FK_Employees = employees.PK_Index AND FK_LicenseTypes = 84 " +
				"WHERE testexaminers.PK_Index=@ExaminerKey";

			#endregion

			var qt = new Query(mConnMgr, qry, "testexaminers");
			qt.AddInputParameter("@ExaminerKey", inExaminerKey);
			DataTable dt = qt.Run();
			qt.Close();

			if (dt.Rows.Count == 0)
				return null;

			var e = new SchExaminer(dt.Rows[0]);

			return e;
		}

		/// <summary>
		/// Builds the day's examiner list once per instance; later calls return the cached list
		/// without filling outRestrictedExaminers again. Examiners for the test type's kind are
		/// loaded with their availability. One is dropped when it fails requirements, holds a
		/// specialist authorization the exam doesn't call for, has no availability, or has no block
		/// at an allowed site or at the requested location. Survivors on the restricted list go to
		/// outRestrictedExaminers instead of mExaminers.
		/// </summary>
		public async Task< List<SchExaminer> > Examiners(DateTime inDate, PrimaryKey inTestType, PrimaryKey inPolyAuthKey, PrimaryKey inLocationKey, PrimaryKey inEmployeeKey, List<SchExaminer> outRestrictedExaminers, EOptions inOptions = EOptions.eNone)
		{

			if (mExaminers != null)
				return mExaminers;

			string cmdTxt;

			mExaminers = new List<SchExaminer>();

			var restrictedExaminers = await FindRestrictedExaminers(inPolyAuthKey, inEmployeeKey, inLocationKey, inDate, inOptions);

			var testtypeRow = await Query.QuickQueryAsync(mConnMgr, inTestType, "testtypes", "Type");
			var eyeType = (Tests.ETestTypes)(long)testtypeRow["Type"];

			var examiners = SchExaminer.LoadExaminers<SchExaminer>(mConnMgr, eyeType, inDate, null);

			// Employee keys as a list for the IN clause; null when there are no examiners, which
			// skips the specialist query.
			string examinerlist = examiners.Count == 0 ? null : PrimaryKey.BuildList(examiners, examiner => ((SchExaminer)examiner).EmployeeKey);
			PrimaryKey contractKey = null;

			// Get the login and poly settings to test availability.

			cmdTxt = "";
			Query qry = new Query(mConnMgr, false);
			List<PrimaryKey> allowedSites = null;

			if (inPolyAuthKey != null)
			{
				cmdTxt = "SELECT FK_Contracts, FK_TestTypes, PrefSite FROM poly_auths WHERE " + PrimaryKey.WhereClause;
				qry.Reset(cmdTxt);
				inPolyAuthKey.AddWhereParms(qry);

				DataTable dt = await qry.RunAsync();
				if (dt.Rows.Count == 1)
				{
					// The authorization's test type replaces the caller's for the requirements
					// query below.
					inTestType = new PrimaryKey(dt.Rows[0]["FK_TestTypes"]);
					contractKey = new PrimaryKey(dt.Rows[0]["FK_Contracts"]);
					if (!dt.Rows[0].IsNull("PrefSite"))
						mPrefSite = new PrimaryKey(dt.Rows[0], "PrefSite");
				}

				// Test allowed sites.

				if (contractKey != null)
				{
					cmdTxt = "SELECT PK_Index FROM sites WHERE FK_Contracts=@FK_Contracts";
					qry.Reset(cmdTxt);
					qry.AddInputParameter("@FK_Contracts", contractKey);
					dt = await qry.RunAsync();
					allowedSites = PrimaryKey.BuildKeyList(dt);
				}

				// The preferred site is always allowed, even when the contract lists no sites.
				if (mPrefSite != null)
				{
					if (allowedSites == null)
						allowedSites = new List<PrimaryKey>();
					if (!allowedSites.Contains(mPrefSite))
						allowedSites.Add(mPrefSite);
				}
			}

			// Get the requirements for this exam.

			cmdTxt =
				"SELECT sch_requirements.*, IsSpecialist, authtypes.PK_Index AS AuthTypeKey " +
				"FROM sch_requirements " +
				"LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index " +
				"WHERE FK_TestTypes=@FK_TestTypes OR FK_Contracts=@FK_Contracts";

			qry.Reset(cmdTxt);
			qry.AddInputParameter("@FK_TestTypes", inTestType);
			qry.AddInputParameter("@FK_Contracts", contractKey);

			var reqdt = await qry.RunAsync();

			// Is there a specialist required?

			mContractSpecialist = false;
			foreach (DataRow dr in reqdt.Rows)
			{
				// Any single row flagging a specialist makes the whole exam a specialist exam.
				if (!dr.IsNull("IsSpecialist") && (byte)dr["IsSpecialist"] != 0)
					mContractSpecialist = true;
			}

			DataTable specList = null;

			// For ordinary exams, examiners holding a specialist authorization are gathered so
			// they can be excluded below.
			if (!mContractSpecialist && examinerlist != null)
			{
				// Does this exam require a specialist?

				cmdTxt = "SELECT FK_Employees FROM authorizations INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index WHERE IsSpecialist=@IsSpecialist AND FK_Employees IN " +
					examinerlist;

				qry.Reset(cmdTxt);
				qry.AddInputParameter("@IsSpecialist", true);

				specList = await qry.RunAsync();
				if (specList.Rows.Count == 0)
					specList = null;
			}
			qry.Close();

			await LocationInfo.GetAvailability(mConnMgr, examiners, inDate, inDate.Date.AddDays(1));
			foreach (var e in examiners)
			{
				// Language permissions are read only for examiners with a user login; the others
				// keep their prior values.
				if (e.UserKey != null)
				{
					e.English = mConnMgr.CheckPermission(Permissions.kPolygraphEnglish, e.UserKey);
					e.Spanish = mConnMgr.CheckPermission(Permissions.kPolygraphSpanish, e.UserKey);
				}

				if (MeetsRequirements(mConnMgr, e, reqdt) == false)
					continue;

				// Verify, again, that this examiner is available.

				if (specList != null)
				{
					bool found = false;
					foreach (DataRow dr in specList.Rows)
					{
						if (e.EmployeeKey == (long)dr["FK_Employees"])
						{
							found = true;
							break;
						}
					}
					// A specialist is withheld from an exam that doesn't require one.
					if (found)
						continue;
				}

				if (e.Availability == null || e.Availability.Count == 0)
					continue;

				if (allowedSites != null)
				{
					bool isSdNonSite = true;
					foreach (var ai in e.Availability)
					{
						// Home or office availability meets the site rule on its own.
						if (ai.Location.IsHome || ai.Location.IsOffice)
						{
							isSdNonSite = false;
							break;
						}

						foreach (var site in allowedSites)
						{
							if (ai.Location.Owner == PrimaryKey.EOwner.eSite && ai.Location.OwnerKey == site)
							{
								isSdNonSite = false;
								break;
							}

							if (ai.Location.Aliases != null)
							{
								foreach (var li in ai.Location.Aliases)
								{
									// Matched through an alias: the alias becomes the block's
									// location, and the original location moves into its alias
									// list with the other aliases, so later code sees the allowed
									// site directly.
									if (li.Owner == PrimaryKey.EOwner.eSite && li.OwnerKey == site)
									{
										isSdNonSite = false;
										var orgLoc = ai.Location;
										var orgAliases = orgLoc.Aliases;
										orgLoc.Aliases = null;
										
										ai.Location = li;
										li.Aliases = new List<LocationInfo> { orgLoc };

										foreach (var lii in orgAliases)
										{
											if (lii != li)
												li.Aliases.Add(lii);
										}
										break;
									}
								}
							}
						}
					}

					if (isSdNonSite)
						continue;
				}

				// With a requested location, at least one block must be at that site.
				if (inLocationKey != null)
				{
					bool isSdNonSite = true;
					foreach (var ai in e.Availability)
					{
						if (ai.Location.Owner == PrimaryKey.EOwner.eSite && ai.Location.OwnerKey == inLocationKey)
						{
							isSdNonSite = false;
							break;
						}
					}

					if (isSdNonSite)
						continue;
				}

				// Restricted examiners still had to pass every filter above.
				if (restrictedExaminers != null && restrictedExaminers.Contains(e.ExaminerKey))
				{
					if (outRestrictedExaminers != null)
						outRestrictedExaminers.Add(e);

					continue;
				}

				mExaminers.Add(e);
			} // foreach (SchExaminer e

			return mExaminers;
		}

		/// <summary>
		/// Checks an examiner against requirement rows; a null or empty table passes everyone. Each
		/// row is routed by its first non-null key among license, authorization, skill and
		/// criteria, and the first row that leaves good false ends with false. A null examiner, or
		/// one without an employee key, fails at the first row.
		/// </summary>
		public static bool MeetsRequirements(ConnMgr inConnMgr, Examiner e, DataTable dt)
		{
			if (dt == null || dt.Rows.Count == 0)
				return true;

			bool good = true;

			foreach (DataRow dr in dt.Rows)
			{
				if (e == null || e.EmployeeKey == null)
					good = false;
				else if (!dr.IsNull("FK_Licenses"))
					good = CheckReqs_Licenses(inConnMgr, e, dr);

				else if (!dr.IsNull("FK_Authorizations"))
					good = CheckReqs_Auths(inConnMgr, e, dr);

				else if (!dr.IsNull("FK_Skills"))
					CheckReqs_Skills(inConnMgr, e, dr);

				else if (!dr.IsNull("FK_Criteria"))
					CheckReqs_Criteria(inConnMgr, e, dr);

				if (!good)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks the requirement's authorization for the examiner's employee; the date string
		/// returned through newDate is discarded.
		/// </summary>
		public static bool CheckReqs_Auths(ConnMgr inConnMgr, Examiner e, DataRow row)
		{
			string newDate = null;
			return Employee.VerifyAuthorization(inConnMgr, e.EmployeeKey, new PrimaryKey(row, "FK_Authorizations"), true, ref newDate, false);
		}

		public static bool CheckReqs_Licenses(ConnMgr inConnMgr, Examiner e, DataRow row)
		{
			// Counts valid licenses of the required type that have no expiry or expire today or
			// later.
			string cmdTxt = "SELECT COUNT(*) FROM licenses WHERE FK_Employees=@EmpKey AND FK_LicenseTypes=@TypeKey AND Valid=@Valid AND (Exp IS NULL OR Exp>=@Today)";

			var q = new Query(inConnMgr, cmdTxt, "licenses");
			q.AddInputParameter("@EmpKey", e.EmployeeKey);
			q.AddInputParameter("@TypeKey", row["FK_Licenses"]);
			q.AddInputParameter("@Valid", true);
			q.AddInputParameter("@Today", DateTime.Today);
			var res = q.ExecScalar();
			q.Close();

			return res > 0;
		}

		public static bool CheckReqs_Skills(ConnMgr inConnMgr, Examiner e, DataRow row)
		{
			// Unlike licenses, a skill expiring today no longer counts, because the expiry must be
			// after today.
			string cmdTxt = "SELECT COUNT(*) FROM skills WHERE FK_Employees=@EmpKey AND FK_SkillTypes=@TypeKey AND Valid=@Valid AND (Exp IS NULL OR Exp>@Today)";
			var q = new Query(inConnMgr, cmdTxt, "licenses");
			q.AddInputParameter("@EmpKey", e.EmployeeKey);
			q.AddInputParameter("@TypeKey", row["FK_Skills"]);
			q.AddInputParameter("@Valid", true);
			q.AddInputParameter("@Today", DateTime.Today);
			int ret = (int)q.ExecScalar();
			q.Close();
			return ret > 0;
		}

		public static bool CheckReqs_Criteria(ConnMgr inConnMgr, Examiner e, DataRow row)
		{
			// Evaluates the requirement's criteria for the employee with logging off.
			var el = new CriteriaSys.EvalLog(CriteriaSys.EvalLog.ELogType.eNone);
			return CriteriaSys.Criteria.Evaluate(inConnMgr, new PrimaryKey(row, "FK_Criteria"), e.EmployeeKey, el);
		}

		#region Class variables

		/// <summary>
		/// Cache entry for GetTimingInformation, keyed by test type and options and valid until
		/// CacheExp. isValid stays false on an entry built for a test type with no row.
		/// </summary>
		private struct STimingData
		{
			public bool isValid;

			PrimaryKey crc;
			DateTime crd;
			EOptions cre;

			public TimeSpan durComputer, durExaminer;
			public TimeSpan startOfLunch, endOfLunch;
			public TimeSpan lunchDur;

			public PrimaryKey TestType
			{
				get { return crc; }
				set { crc = value; }
			}

			public DateTime CacheExp
			{
				get { return crd; }
				set { crd = value; }
			}

			public EOptions Options
			{
				get { return cre; }
				set { cre = value; }
			}

		};

		/// <summary>
		/// Shared by every instance and locked on itself whenever it is searched or changed.
		/// </summary>
		static List<PolyScheduler.STimingData> sTimingData = new List<PolyScheduler.STimingData>();
		/// <summary>
		/// Default cap until the server setting is read.
		/// </summary>
		private static int maxExamsPerExaminer = 8;
		private static readonly object lockableLimit = new object();
		/// <summary>
		/// Starts in the past so the first FinalizeSlotList call reads the server setting.
		/// </summary>
		private static DateTime nextExaminerLimitCheck = DateTime.Now.AddMinutes(-1);

		#endregion
	}
}
