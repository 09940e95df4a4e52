/*
 * Holds polygraph scheduling data: an examiner with language flags, slots and an exam duration
 * modifier; a time slot that sorts by start time and then examiner name; and examiner restrictions
 * kept in a shared static cache. Every restriction lookup first reloads the cache from the
 * database once its 15-minute expiry has passed. It then scans the cache under a lock, matching on
 * client key, optional contract, poly-auth, site, user and examiner keys, and a date window.
 * Callers get the first matching restriction, a yes/no answer, or a list of restricted examiner
 * keys with no repeats.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ExaminerLoc = HQ.ExaminerLocation;

namespace HQ
{
namespace Polygraphs
{

	public class SchExaminer
		:
		ExaminerLoc.Examiner
	{
		#region Accessors

		public bool English { get; set; }
		public bool Spanish { get; set; }

		public List<PolySlot> Slots { get; set; }

		public int AllocatedExams { get; set; }
	
		public double ExamDurModifier { get; set; }

		#endregion
	
		public SchExaminer()
			: base()
		{
		}
    
		public SchExaminer(DataRow row)
			: base(row)
		{
		}
    
    protected override void Setup(DataRow inRow)
    {
			// The cast unboxes the column value, so the column must hold a single-precision float.
			// A double or DBNull here throws InvalidCastException. The modifier is set before the
			// base setup runs.
			ExamDurModifier = (float)inRow["ExamDurModifier"];

			base.Setup(inRow);
    }
	}

	#region Polygraph Slot 
	public class PolySlot : IComparable
	{
    #region Accessors

		public DateTime Date { get; private set; }
		public TimeSpan StartTime { get; set; }
		public TimeSpan ExaminerStartTime { get; set; }
    public TimeSpan EndTime { get; set; }
		public TimeSpan ExaminerEndTime { get; set; }
		public HQ.ExaminerLocation.Examiner Examiner { get;  private set; }
		public bool Preferred { get; set; }
		public bool InUse { get; set; }
		public String Examinee { get { return String.Format("{0} {1}", ExamineeFN, ExamineeLN); } }
		public string ExamineeFN { get; set; }
    public string ExamineeLN { get; set; }
    public PrimaryKey ScheduledExamKey { get; set; }

    public ExaminerLocation.LocationInfo Location { get; set; }

		#endregion

		public PolySlot(DateTime inDate, TimeSpan inStartTime, TimeSpan inEndTime, HQ.ExaminerLocation.Examiner inExaminer)
		{
			Date = inDate;
      // The examiner's times start out equal to the exam times. The setters can change them
      // separately later.
      StartTime = ExaminerStartTime = inStartTime;
      EndTime = ExaminerEndTime = inEndTime;
			Examiner = inExaminer;
		}
		
		public override string ToString()
		{
			// The TimeSpan format "hhmm" writes hours and minutes without a separator and drops
			// any days, so 9:30 becomes "0930".
			if (Examiner == null)
			{
				return string.Format("{0} - {1} (@ {2})", 
					StartTime.ToString("hhmm"), EndTime.ToString("hhmm"), ExaminerStartTime.ToString("hhmm"));
			}
			
			// Example output with a location: "0930 - 1100  (name @ 0915 in site)".
			return (Location == null)
        ? string.Format("{0} - {1}  ({2} @ {3})", 
			      StartTime.ToString("hhmm"), EndTime.ToString("hhmm"), Examiner.FullName, ExaminerStartTime.ToString("hhmm"))
		    : string.Format("{0} - {1}  ({2} @ {3} in {4})", 
          StartTime.ToString("hhmm"), EndTime.ToString("hhmm"), Examiner.FullName, ExaminerStartTime.ToString("hhmm"), Location.Name);
		}

		#region IComparable Members

		/// <summary>
		/// Orders slots by StartTime. Equal start times are broken by examiner FullName only when
		/// both slots have an examiner; otherwise they compare as 0. An object that is not a
		/// PolySlot sorts after this one unless it reports itself equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			PolySlot slot = obj as PolySlot;

			if (slot == null)
				return !obj.Equals(this) ? 1 : 0;

			int result = StartTime.CompareTo(slot.StartTime);

			if (result == 0 && slot.Examiner != null && Examiner != null)
				result = Examiner.FullName.CompareTo(slot.Examiner.FullName);

			return result;
		}

		#endregion
	}
	#endregion

	public class Restriction
	{
		#region Statics

		/// <summary>
		/// Starting at MinValue means the first lookup always loads the cache.
		/// </summary>
		private static DateTime mRestrictionCacheExp = DateTime.MinValue;
		private static List<Restriction> mRestrictionCache = new List<Restriction>();
		#endregion

		#region Accessors
		public PrimaryKey UserKey { get; set; }
		public PrimaryKey ClientKey { get; set; }
		public PrimaryKey ContractKey { get; set; }
		public PrimaryKey PolyAuthKey { get; set; }
		public PrimaryKey SiteKey { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public PrimaryKey ExaminerKey { get; set; }
		public string ExaminerName { get; set; }	// cached for quick referencing and database-less use
		#endregion

		private static void CacheRestrictions(ConnMgr inConnMgr)
		{
			// While the cache is still fresh, this returns without taking the lock or querying.
			if (DateTime.Now < mRestrictionCacheExp)
				return;

			lock (mRestrictionCache)
			{
				// The expiry is pushed forward before the query runs. If the query fails, the
				// cache stays empty until the 15 minutes pass.
				mRestrictionCacheExp = DateTime.Now.AddMinutes(15);
				mRestrictionCache.Clear();

				try
				{
					// The join to poly_auths can yield one row per poly authorisation of the
					// contract. DISTINCT removes only rows that are identical in every selected
					// column.
					string sql = "SELECT DISTINCT sch_restrictions.FK_Users, sch_restrictions.StartDate, sch_restrictions.EndDate,"
						+ "sch_restrictions.FK_Clients, sch_restrictions.FK_Contracts, sch_restrictions.FK_Sites, "
						+ "poly_auths.PK_Index AS FK_PolyAuths,users.FullName, testexaminers.PK_Index AS FK_Examiner "
						+ "FROM sch_restrictions "
						+ "LEFT JOIN poly_auths ON poly_auths.FK_Contracts=sch_restrictions.FK_Contracts "
            + "LEFT JOIN testexaminers ON testexaminers.FK_Users=sch_restrictions.FK_Users "
            + "LEFT JOIN users ON sch_restrictions.FK_Users=users.PK_Index";

					Query query = new Query(inConnMgr, sql, "sch_restrictions", false);
					DataTable table = query.Run();
					query.Close();

					foreach (DataRow row in table.Rows)
					{
						// UserKey and ClientKey are always built. The other keys, EndDate and the
						// name are null when their column is null.
						Restriction inst = new Restriction()
						{
							UserKey = new PrimaryKey(row, "FK_Users"),
							ClientKey = new PrimaryKey(row, "FK_Clients"),
							ContractKey = row.IsNull("FK_Contracts") ? null : new PrimaryKey(row, "FK_Contracts"),
							PolyAuthKey = row.IsNull("FK_PolyAuths") ? null : new PrimaryKey(row, "FK_PolyAuths"),
							SiteKey = row.IsNull("FK_Sites") ? null : new PrimaryKey(row, "FK_Sites"),
							StartDate = (DateTime)row["StartDate"],
							EndDate = row.IsNull("EndDate") ? null : (DateTime?)row["EndDate"],
							ExaminerKey = row.IsNull("FK_Examiner") ? null : new PrimaryKey(row, "FK_Examiner"),
              ExaminerName = row.IsNull("FullName") ? null : row["FullName"] as string
						};

						mRestrictionCache.Add(inst);
					}
				}
				catch (Exception ex)
				{
					HQ.App.Logger.gLogger.Error(ex, "Error caching examiner restrictions");
				}
			}
		}

		public static bool IsRestricted(ConnMgr inConnMgr, DateTime inDate, PrimaryKey inUserKey, PrimaryKey inExaminerKey, PrimaryKey inClientKey, 
			PrimaryKey inContractKey, PrimaryKey inPolyAuthKey, PrimaryKey inSiteKey)
		{
			// True when GetRestriction finds any matching restriction for the given date and keys.
			return GetRestriction(inConnMgr, inDate, inUserKey, inExaminerKey, inClientKey, inContractKey, inPolyAuthKey, inSiteKey) != null;
		}

		public static Restriction GetRestriction(ConnMgr inConnMgr, DateTime inDate, PrimaryKey inUserKey, PrimaryKey inExaminerKey, PrimaryKey inClientKey,
			PrimaryKey inContractKey, PrimaryKey inPolyAuthKey, PrimaryKey inSiteKey)
		{
			// A null client key means no restriction. The cache is not touched in that case.
			if (inClientKey == null)
				return null;

			CacheRestrictions(inConnMgr);

			lock (mRestrictionCache)
			{
				foreach (Restriction rest in mRestrictionCache)
				{
					// User and examiner keys filter only when the caller supplies them. Contract
					// and poly-auth act as wildcards when either side is null. A site-specific
					// restriction matches only the same site, so a null caller site skips it.
					if (inUserKey != null && rest.UserKey != inUserKey) continue;
					if (inExaminerKey != null && rest.ExaminerKey != inExaminerKey) continue;
					if (rest.ClientKey != inClientKey) continue;
					if (inContractKey != null && rest.ContractKey != null && rest.ContractKey != inContractKey) continue;
					if (inPolyAuthKey != null && rest.PolyAuthKey != null && rest.PolyAuthKey != inPolyAuthKey) continue;
					if (rest.SiteKey != null && rest.SiteKey != inSiteKey) continue;

					// The window is inclusive on both ends and compares full DateTime values, time
					// of day included. A null EndDate means open-ended.
					if (rest.StartDate > inDate || (rest.EndDate != null && rest.EndDate < inDate)) 
						continue;

					// The first match in cache order is returned, which follows the query's row
					// order.
					return rest;
				}
			}

			return null;
		}

		/// <summary>
		/// Appends to the caller's list and never clears it. Unlike GetRestriction, the site is a
		/// wildcard when either side is null, and user keys are ignored.
		/// </summary>
		public static void FindRestrictedExaminers(ConnMgr inConnMgr, List<PrimaryKey> outRestrictedExaminers, DateTime inDate,
			PrimaryKey inClientKey, PrimaryKey inContractKey, PrimaryKey inSiteKey)
		{
			CacheRestrictions(inConnMgr);

			lock (mRestrictionCache)
			{
				foreach (Restriction rest in mRestrictionCache)
				{
					if (rest.ClientKey != inClientKey) continue;
					if (inContractKey != null && rest.ContractKey != null && rest.ContractKey != inContractKey) continue;
					if (inSiteKey != null && rest.SiteKey != null && rest.SiteKey != inSiteKey) continue;

					if (rest.StartDate > inDate || (rest.EndDate != null && rest.EndDate < inDate)) 
						continue;

					// Contains keeps each key once. A restriction with no examiner can add a null
					// key.
					if (!outRestrictedExaminers.Contains(rest.ExaminerKey))
						outRestrictedExaminers.Add(rest.ExaminerKey);
				}
			}
		}
	}
}
}
