/*
 * Loads examiners' scheduled locations, unassigned reservations, leaves and holidays from the
 * database and turns them into per-day available time spans. LocationsFor and Reservations read
 * loc_scheduled rows that overlap a date range and build each entry through CreateLocation. For
 * rows with a nonzero alias count, they run a second query on the same Query object to fill
 * Aliases. GetAvailability starts the holiday, leave and location loads together and reads the
 * stored working hours. For each examiner with an employee key, it splits that examiner's
 * locations into home/office and other lists and walks the days, writing the spans to the
 * examiner's Availability. BuildAvailability and ComputeAvailabilityRanges turn the stored hour
 * values into one or two spans per day.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace HQ.ExaminerLocation
{
	/// <summary>
	/// One location assignment: the record it points at (OwnerKey plus the Owner kind), its own row
	/// Key, option flags, date span and optional subcontractor division. Equals and == compare only
	/// Owner and OwnerKey, so two assignments to the same site over different dates count as equal.
	/// </summary>
	public class LocationInfo
	{
		/// <summary>
		/// Filled by CreateLocation from the examiner objects the caller passed in, not from the
		/// row; the attribute keeps it out of Newtonsoft JSON output.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public Examiner Examiner { get; set; }
		/// <summary>
		/// Row key of the loc_scheduled record; the loops building Aliases set it back to null, and
		/// the owner-only constructor never sets it.
		/// </summary>
		public PrimaryKey Key { get; private set; }
		public PrimaryKey OwnerKey { get; private set; }
		public PrimaryKey.EOwner Owner { get; private set; }
		public string Name { get; private set; }

		/// <summary>
		/// Bit flags that combine, e.g. eHome|eIgnoreLunch is 0x05; the loc_scheduled constructors
		/// load the stored int straight into Options.
		/// </summary>
		[Flags]
		public enum EOptions
		{
			eNone			= 0x00,
			eHome			= 0x01,
			eOffice			= 0x02,
			eIgnoreLunch	= 0x04,
		}
		public EOptions Options { get; set; }
		/// <summary>
		/// Reads or changes only the eHome bit and leaves the other bits alone, e.g. Options 0x06
		/// with IsHome=true becomes 0x07 and back to 0x06 with false.
		/// </summary>
		public bool IsHome
		{
			get { return (Options&EOptions.eHome)!=0; }
			set { Options = value ? (Options |EOptions.eHome) : (Options & ~EOptions.eHome); }
		}
		public bool IsOffice
		{
			get { return (Options&EOptions.eOffice)!=0; }
			set { Options = value ? (Options |EOptions.eOffice) : (Options & ~EOptions.eOffice); }
		}

		public DateTime Start { get; set; }
		public DateTime? End { get; set; }
		public string Comments { get; set; }
		public string Subcontractor { get; set; }
		public PrimaryKey SubcontractorDiv { get; set; }
		public List<LocationInfo> Aliases { get; set; }

		/// <summary>
		/// Builds an entry from its owner identity only; Key, Start, End and Options keep their
		/// defaults.
		/// </summary>
		public LocationInfo(PrimaryKey inKey, PrimaryKey.EOwner inOwner, string inName)
		{
			OwnerKey = inKey;
			Owner = inOwner;
			Name = inName;
		}

		/// <summary>
		/// Chooses the row layout by column: a "Location" column means the short layout with
		/// LocName and DateTime, marked as a site, where Options, End and Comments stay unset;
		/// otherwise the loc_scheduled layout that LocationsFor and Reservations select.
		/// </summary>
		public LocationInfo(DataRow row)
		{
			Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
			if (row.Table.Columns.Contains($"Location"))
			{
				OwnerKey = new PrimaryKey(row, $"Location", PrimaryKey.EOwner.eUnknown);
				Owner = PrimaryKey.EOwner.eSite;
				// The string test turns a DBNull name into null instead of throwing on the cast.
				Name = row["LocName"] is string ? (string)row["LocName"] : null;
				Start = (DateTime)row["DateTime"];
			}
			else
			{
				OwnerKey = new PrimaryKey(row, "FK_Location", PrimaryKey.EOwner.eUnknown);
				// The stored int is cast straight to the owner kind, so the column must hold a
				// defined EOwner value for Owner to name one.
				Owner = (PrimaryKey.EOwner)(int)row["FO_Location"];
				Name = row["LocationName"] is string ? (string)row["LocationName"] : null;
				Options = (EOptions)(int)row["Options"];
				Start = (DateTime)row["Start"];
				// A NULL End means the assignment is open-ended, matching the End IS NULL case in
				// the date filters.
				End = row.IsNull("End") ? (DateTime?)null : (DateTime)row["End"];
				Comments = row["Comments"] is string ? (string)row["Comments"] : null;

				// Subcontractor and SubcontractorDiv stay null unless the division's SubContractor
				// flag reads true; a missing or unreadable value counts as false.
				if (Query.ExtractBool(row,"Subcontractor",false))
				{
					Subcontractor = row["SubcontractorName"] as string;
					SubcontractorDiv = new PrimaryKey(row,"FK_Divisions",PrimaryKey.EOwner.eUnknown);
				}
			}
		}

		/// <summary>
		/// Same as the loc_scheduled branch above, except that the owner is supplied by the caller
		/// instead of read from FK_Location and FO_Location.
		/// </summary>
		public LocationInfo(DataRow row,PrimaryKey inOwnerKey,PrimaryKey.EOwner inOwner)
		{
			Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
			OwnerKey = inOwnerKey;
			Owner = inOwner;
			Name = row["LocationName"] is string ? (string)row["LocationName"] : null;
			Options = (EOptions)(int)row["Options"];
			Start = (DateTime)row["Start"];
			End = row.IsNull("End") ? (DateTime?)null : (DateTime)row["End"];
			Comments = row["Comments"] is string ? (string)row["Comments"] : null;

			if (Query.ExtractBool(row,"Subcontractor",false))
			{
				Subcontractor = row["SubcontractorName"] as string;
				SubcontractorDiv = new PrimaryKey(row,"FK_Divisions",PrimaryKey.EOwner.eUnknown);
			}
		}

		public override string ToString()
		{
			return $"{Name} {Owner} {OwnerKey}";
		}

		/// <summary>
		/// Reference equality wins first; otherwise any LocationInfo with the same Owner and
		/// OwnerKey is equal, whatever its Key or dates.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool r = base.Equals(obj);

			if (r)
				return r;

			LocationInfo li = obj as LocationInfo;

			if (li!=null)
				r = Owner==li.Owner && OwnerKey==li.OwnerKey;

			return r;
		}

		/// <summary>
		/// The null-conditional reads let either side be null; with exactly one side null, Owner
		/// compares a value with null, which is false, so the result is false.
		/// </summary>
		public static bool operator ==(LocationInfo l1, LocationInfo l2)
		{
			return l1?.Owner==l2?.Owner && l1?.OwnerKey==l2?.OwnerKey;
		}

		public static bool operator !=(LocationInfo l1, LocationInfo l2)
		{
			return l1?.Owner!=l2?.Owner || l1?.OwnerKey!=l2?.OwnerKey;
		}



		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Wraps the single examiner in a list for the main overload.
		/// </summary>
		public static async Task<List<LocationInfo>> LocationsFor(ConnMgr inConnMgr,Examiner inExaminer,DateTime inStartDate,DateTime inEndDate,bool? inHomeLocations=null)
		{
			return await LocationsFor(inConnMgr,new List<Examiner> { inExaminer },inStartDate,inEndDate,inHomeLocations);
		}

		/// <summary>
		/// Collects keys depth-first, parent before its secondaries, with no duplicate removal. For
		/// example, A with secondaries B and C, where B has D, gives A, B, D, C.
		/// </summary>
		static List<PrimaryKey> ExaminerKeys(Examiner inExaminer)
		{
			List<PrimaryKey> r = new List<PrimaryKey>();

			r.Add(inExaminer.ExaminerKey);

			if (inExaminer.SecondaryExaminers!=null)
				foreach (Examiner e in inExaminer.SecondaryExaminers)
					r.AddRange(ExaminerKeys(e));

			return r;
		}

		/// <summary>
		/// An empty examiner list returns an empty list without querying. The four OR cases match
		/// rows by calendar date only. Contained in the range, covering its start, running past its
		/// end, or open-ended and starting by the end date. For a range of days 3 to 10, rows 1–5,
		/// 8–12 and 2–open all match.
		/// </summary>
		public static async Task<List<LocationInfo>> LocationsFor(ConnMgr inConnMgr,IEnumerable<Examiner> inExaminers,DateTime inStartDate,DateTime inEndDate,bool? inHomeLocations=null)
		{
			List<LocationInfo> res = new List<LocationInfo>();

			if (inExaminers.Count()==0)
				return res;

			string q =	$"SELECT FK_Examiner, loc_scheduled.PK_Index, loc_scheduled.PK_Modified, loc_scheduled.Options," +
						$"loc_scheduled.Start, loc_scheduled.End, loc_scheduled.Comments, FK_Location, " +
						$"FO_Location, sites.Name AS LocationName,clients.FK_Divisions, divisions.SubContractor, " +
						$"divisions.Name AS SubcontractorName," +
						$"(SELECT COUNT(*) FROM loc_alias WHERE loc_alias.FK_Location=loc_scheduled.PK_Index) AS Aliases " + 
						$"FROM loc_scheduled " +
						$"INNER JOIN sites ON sites.PK_Index=loc_scheduled.FK_Location " +
						$"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "+
						$"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index "+
						$"LEFT JOIN divisions ON clients.FK_Divisions=divisions.PK_Index "+
						$"WHERE FK_Examiner IN {PrimaryKey.BuildList(inExaminers, e=>ExaminerKeys((Examiner)e))}" +
						$"  AND (" + 
						$"     (DATE(loc_scheduled.Start)>=@StartDate AND DATE(loc_scheduled.End)<=@EndDate)" +
						$"  OR (DATE(loc_scheduled.Start)<=@StartDate AND DATE(loc_scheduled.End)>=@StartDate)" +
						$"  OR (DATE(loc_scheduled.Start)<@EndDate AND DATE(loc_scheduled.End)>@EndDate)" +
						$"  OR (DATE(loc_scheduled.Start)<=@EndDate AND loc_scheduled.End IS NULL)" +
						$"  )";
			
			// Null applies no flag filter. True keeps rows with the eHome bit and false keeps rows
			// without it, so office-only rows land in the false group.
			if (inHomeLocations!=null)
			{
				if (inHomeLocations.Value)
					q+=" AND (Options & @Options)<>0";
				else
					q+=" AND (Options & @Options)=0";
			}


			// This one Query object is reset and reused for every alias lookup below and closed
			// once after the loop.
			Query loc = new Query(inConnMgr,q,"loc_scheduled",false);
			
			if (inHomeLocations!=null)
				loc.AddInputParameter("@Options",(int)LocationInfo.EOptions.eHome);
			
			loc.AddInputParameter("@StartDate",inStartDate.Date);
			loc.AddInputParameter("@EndDate",inEndDate.Date);

			DataTable loc_dt=await loc.RunAsync();

			foreach (DataRow row in loc_dt.Rows)
			{
				LocationInfo li = CreateLocation(row,inExaminers);

				res.Add(li);

				// Aliases is the COUNT(*) subquery, read as long; only rows with a nonzero count
				// cost a second query.
				if ((long)row["Aliases"]>0)
				{
					// The alias site is selected AS FK_Location so the row constructor reads it as
					// OwnerKey, while the other columns still come from the parent loc_scheduled
					// row.
					q = "SELECT FK_Examiner, loc_scheduled.PK_Index, loc_scheduled.PK_Modified, loc_scheduled.Options," +
						"loc_scheduled.Start, loc_scheduled.End, loc_scheduled.Comments, loc_alias.FK_AliasLoc AS FK_Location, " +
						"FO_Location, sites.Name AS LocationName,clients.FK_Divisions, divisions.SubContractor, " +
						"divisions.Name AS SubcontractorName,loc_alias.FO_AliasLoc, loc_alias.FK_AliasLoc " +
						"FROM loc_scheduled INNER JOIN loc_alias ON loc_alias.FK_Location=loc_scheduled.PK_Index "+
						"INNER JOIN sites ON sites.PK_Index=loc_alias.FK_AliasLoc " +
						"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
						"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
						"LEFT JOIN divisions ON clients.FK_Divisions=divisions.PK_Index " +
						$"WHERE {PrimaryKey.WhereClauseForTable("loc_scheduled")}";

					loc.Reset(q);
					// Replaces the SQL and binds the parent's key to the WHERE clause built for
					// loc_scheduled; this inner query runs synchronously.
					li.Key.AddWhereParms(loc);

					DataTable a_dt=loc.Run();

					li.Aliases=new List<LocationInfo>();

					foreach (DataRow arow in a_dt.Rows)
					{
						LocationInfo ali = CreateLocation(arow,inExaminers);
						// The alias row's PK_Index is the parent loc_scheduled key, not a key of
						// its own, so it is cleared to keep aliases from looking like the parent
						// record.
						ali.Key=null;
						li.Aliases.Add(ali);
					}
				}
			}

			loc.Close();

			return res;

		}

		/// <summary>
		/// Same query and alias handling as LocationsFor, but only for rows with no examiner
		/// (FK_Examiner IS NULL) and with no options filter. CreateLocation gets null examiners, so
		/// Examiner stays null on every entry.
		/// </summary>
		public static async Task<List<LocationInfo>> Reservations(ConnMgr inConnMgr,DateTime inStartDate,DateTime inEndDate)
		{
			List<LocationInfo> res = new List<LocationInfo>();

			string q =	$"SELECT FK_Examiner, loc_scheduled.PK_Index, loc_scheduled.PK_Modified, loc_scheduled.Options," +
						$"loc_scheduled.Start, loc_scheduled.End, loc_scheduled.Comments, FK_Location, " +
						$"FO_Location, sites.Name AS LocationName,clients.FK_Divisions, divisions.SubContractor, " +
						$"divisions.Name AS SubcontractorName," +
						$"(SELECT COUNT(*) FROM loc_alias WHERE loc_alias.FK_Location=loc_scheduled.PK_Index) AS Aliases " +
						$"FROM loc_scheduled " +
						$"INNER JOIN sites ON sites.PK_Index=loc_scheduled.FK_Location " +
						$"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
						$"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index "+
						$"LEFT JOIN divisions ON clients.FK_Divisions=divisions.PK_Index "+
						$"WHERE FK_Examiner IS NULL" +
						$"  AND (" +
						$"     (DATE(loc_scheduled.Start)>=@StartDate AND DATE(loc_scheduled.End)<=@EndDate)" +
						$"  OR (DATE(loc_scheduled.Start)<=@StartDate AND DATE(loc_scheduled.End)>=@StartDate)" +
						$"  OR (DATE(loc_scheduled.Start)<@EndDate AND DATE(loc_scheduled.End)>@EndDate)" +
						$"  OR (DATE(loc_scheduled.Start)<=@EndDate AND loc_scheduled.End IS NULL)" +
						$"  )";
			
			Query loc = new Query(inConnMgr,q,"loc_scheduled",false);
			
			loc.AddInputParameter("@StartDate",inStartDate.Date);
			loc.AddInputParameter("@EndDate",inEndDate.Date);

			DataTable loc_dt=await loc.RunAsync();

			foreach (DataRow row in loc_dt.Rows)
			{
				LocationInfo li = CreateLocation(row,null);

				res.Add(li);

				if ((long)row["Aliases"]>0)
				{
					q = "SELECT FK_Examiner, loc_scheduled.PK_Index, loc_scheduled.PK_Modified, loc_scheduled.Options," +
						"loc_scheduled.Start, loc_scheduled.End, loc_scheduled.Comments, loc_alias.FK_AliasLoc AS FK_Location, " +
						"FO_Location, sites.Name AS LocationName,clients.FK_Divisions, divisions.SubContractor, " +
						"divisions.Name AS SubcontractorName,loc_alias.FO_AliasLoc, loc_alias.FK_AliasLoc " +
						"FROM loc_scheduled INNER JOIN loc_alias ON loc_alias.FK_Location=loc_scheduled.PK_Index "+
						"INNER JOIN sites ON sites.PK_Index=loc_alias.FK_AliasLoc " +
						"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
						"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
						"LEFT JOIN divisions ON clients.FK_Divisions=divisions.PK_Index " +
						$"WHERE {PrimaryKey.WhereClauseForTable("loc_scheduled")}";

					loc.Reset(q);
					li.Key.AddWhereParms(loc);

					DataTable a_dt=loc.Run();

					li.Aliases=new List<LocationInfo>();

					foreach (DataRow arow in a_dt.Rows)
					{
						LocationInfo ali = CreateLocation(arow,null);
						ali.Key=null;
						li.Aliases.Add(ali);
					}
				}
			}

			loc.Close();

			return res;
		}

		/// <summary>
		/// Without inLocKey the row constructor reads the owner from the row. A NULL FK_Examiner
		/// becomes 0. The examiner is looked up among the given examiners first, then one level
		/// into each one's SecondaryExaminers. When none match, or inExaminers is null, Examiner
		/// stays null.
		/// </summary>
		static LocationInfo CreateLocation(DataRow row,IEnumerable<Examiner> inExaminers,PrimaryKey inLocKey=null,PrimaryKey.EOwner inLocOwner=PrimaryKey.EOwner.eSite)
		{
			LocationInfo li = (inLocKey==null)? new LocationInfo(row) : new LocationInfo(row,inLocKey,inLocOwner);
			long ek = row.IsNull("FK_Examiner") ? 0 : (long)row["FK_Examiner"];

			li.Examiner = inExaminers?.FirstOrDefault(e=>e.ExaminerKey==ek);

			if (li.Examiner==null &&inExaminers!=null)
			{
				foreach (Examiner e in inExaminers)
				{
					if (e.SecondaryExaminers!=null)
					{
						li.Examiner=e.SecondaryExaminers.FirstOrDefault(e=>e.ExaminerKey==ek);
						
						if (li.Examiner!=null)
							break;
					}

					if (li.Examiner!=null)
						break;
				}
			}

			return li;
		}

		/// <summary>
		/// One available or occupied span on one day; Location is the home, office or other
		/// assignment it belongs to.
		/// </summary>
		public class AvailabilityInfo
		{
			public DateTime Date;
			public TimeSpan StartTime;
			public TimeSpan EndTime;
			public LocationInfo Location;
		}

		/// <summary>
		/// StartDate and EndDate are date-only and inclusive at both ends in GetAvailability.
		/// </summary>
		public class LeaveInfo
		{
			public Examiner Examiner;
			public PrimaryKey Key;
			public DateTime StartDate;
			public DateTime EndDate;
			public string Comments;
			public string Name;
		}

		/// <summary>
		/// Date is the observed day after any weekend shift in GetHolidays.
		/// </summary>
		public class HolidayInfo
		{
			public PrimaryKey GroupKey;
			public DateTime Date;
			public string Name;
		}

		public static async Task GetAvailability(ConnMgr inConnMgr,Examiner inExaminer,DateTime inStartDate,DateTime inEndDate,bool inHomeOnly=true)
		{
			await GetAvailability(inConnMgr,new List<Examiner>{inExaminer},inStartDate,inEndDate,inHomeOnly);
		}

		/// <summary>
		/// The holiday, leave and location loads start before the availability query and are
		/// awaited after it, so the four reads can overlap on the same ConnMgr.
		/// </summary>
		public static async Task GetAvailability(ConnMgr inConnMgr,IEnumerable<Examiner> inExaminers,DateTime inStartDate,DateTime inEndDate,bool inHomeOnly=true)
		{
			if (inExaminers.Count()==0)
				return;

			var holidaysTask = GetHolidays(inConnMgr,inStartDate,inEndDate);
			var leavesTask = GetLeaves(inConnMgr,inExaminers,inStartDate,inEndDate);
			var allLocsTask = LocationsFor(inConnMgr,inExaminers,inStartDate,inEndDate,null);

			// No date filter: all stored hour rows for these employees come back newest Date
			// first, and for equal dates higher PK_Index first. BuildAvailability takes the first
			// row that fits, so it depends on this order.
			string ava_sq =	$"SELECT Date, Start1, End1, Start2, End2, FK_Employees FROM sch_availability " +
						$"WHERE FK_Employees IN {PrimaryKey.BuildList(inExaminers, e=>((Examiner)e).EmployeeKey)} " +
						$"ORDER BY Date DESC, PK_Index DESC";

			Query ava_q = new Query(inConnMgr,ava_sq,"sch_availability",false);
			DataTable ava_dt = await ava_q.RunAsync();
			ava_q.Close();

			List<HolidayInfo> holidays = await holidaysTask;
			List<LeaveInfo> leaves = await leavesTask;

			List<LocationInfo> allLocs = await allLocsTask;

			foreach (Examiner e in inExaminers)
			{
				// Examiners without an employee key are skipped, and their Availability is left as
				// it was.
				if (e.EmployeeKey!=null)
				{
					DataRow[] avaArray=null;

					// The DataTable filter selects this employee's rows; if it throws, the catch
					// scans all rows by hand. In that scan dix counts matches, tmp is used as-is
					// when every row matches, and otherwise the matches are copied into an array
					// of length dix. With no matches avaArray stays null.
					try{avaArray= ava_dt.Select($"FK_Employees={e.EmployeeKey.Index}");}
					catch
					{
						DataRow[] tmp = new DataRow[ava_dt.Rows.Count];
						int dix = 0;
						foreach (DataRow row in ava_dt.Rows)
						{
							long emp=(long)row["FK_Employees"];
							if (e.EmployeeKey==emp)
								tmp[dix++]=row;
						}

						if (dix>0)
						{
							if (dix==ava_dt.Rows.Count)
								avaArray=tmp;
							else
							{
								avaArray = new DataRow[dix];
								tmp.CopyTo(avaArray,0);
							}
						}
					}

					List<LocationInfo> homeLocs = allLocs.Where(l=>(l.IsHome || l.IsOffice) && l.Examiner.UserKey==e.UserKey).ToList();
					// otherLocs is materialized before the flag change below, so entries whose
					// site also appears in homeLocs get IsHome set on the shared objects yet
					// remain in this list and still block their days.
					List<LocationInfo> otherLocs = allLocs.Where(l=>!l.IsHome && !l.IsOffice && l.Examiner.UserKey==e.UserKey).ToList();

					// find possible duplications of locations in the home lists
					otherLocs
						.Where(l => homeLocs.Where(hl=>hl.OwnerKey==l.OwnerKey).Count()>0)
						.ToList()
						.ForEach(l=>l.IsHome=true);

					// Each examiner is processed synchronously with the shared holiday, leave and
					// location lists.
					GetAvailability(inConnMgr,e,inStartDate,inEndDate,inHomeOnly,homeLocs,otherLocs,holidays,leaves,avaArray);
				}
			}
		}

		/// <summary>
		/// Builds one examiner's available spans for each day from inStartDate up to, but
		/// not including, inEndDate. The result replaces inExaminer.Availability.
		/// </summary>
		static void GetAvailability(ConnMgr inConnMgr,Examiner inExaminer,DateTime inStartDate,DateTime inEndDate,bool inHomeOnly,IEnumerable<LocationInfo> homeLocs,IEnumerable<LocationInfo> otherLocs,List<HolidayInfo> holidays,List<LeaveInfo> leaves,DataRow [] ava)
		{
			// The day loop excludes inEndDate's date: a start on day 3 and end on day 5 covers
			// days 3 and 4.
			List<AvailabilityInfo> res = new List<AvailabilityInfo>();

			for (DateTime curDate=inStartDate.Date; curDate<inEndDate.Date; curDate=curDate.AddDays(1))
			{
				LocationInfo dayHomeLoc=null;

				bool isAvailable=true;

				// The first home or office entry covering the day, in query order, becomes the
				// day's location; without one the day is unavailable.
				foreach (LocationInfo aLoc in homeLocs)
				{
					if (curDate>=aLoc.Start && (aLoc.End==null || curDate<=aLoc.End))
					{
						dayHomeLoc=aLoc;
						break;
					}
				}

				isAvailable = (dayHomeLoc!=null);

				// An office entry covering the day makes it unavailable even if it was picked as
				// the day's location above. With inHomeOnly false, the office span itself is
				// reported instead.
				foreach (LocationInfo aLoc in homeLocs)
				{
					if (!aLoc.IsOffice)
						continue;

					if (curDate>=aLoc.Start.Date && (aLoc.End==null || curDate<=aLoc.End.Value.Date))
					{
						isAvailable=false;

						// when inHomeOnly is true, we report availability only during the owned locations
						// and when this is the case, there is a chance that the examiner is in an office, which is still not available
						// so we keep them in the available location slot.
						if (!inHomeOnly)
						{
							AvailabilityInfo ai = new AvailabilityInfo();

							res.Add(ai);

							ai.Location=aLoc;
							ai.Date=curDate;
							ai.StartTime=aLoc.Start.TimeOfDay;
							ai.EndTime=aLoc.End.Value.TimeOfDay;
						}
					}
				}

				// Any other assignment covering the day also makes it unavailable; with inHomeOnly
				// false, that assignment's span is reported.
				foreach (LocationInfo aLoc in otherLocs)
				{
					if (curDate>=aLoc.Start.Date && (aLoc.End==null || curDate<=aLoc.End.Value.Date))
					{
						isAvailable=false;

						// when inHomeOnly is true, we report availability only during the owned locations
						// and when this is the case, there is a chance that the examiner goes directly to another gig, which is still not available
						// so we keep them in the available location slot.
						if (!inHomeOnly)
						{
							AvailabilityInfo ai = new AvailabilityInfo();

							res.Add(ai);

							ai.Location=aLoc;
							ai.Date=curDate;
							ai.StartTime=aLoc.Start.TimeOfDay;
							ai.EndTime=aLoc.End.Value.TimeOfDay;
						}
					}
				}

				// Holidays apply to every examiner. Leaves match by object reference, which works
				// because GetLeaves stores the same Examiner instances that were passed in.
				if (isAvailable)
				{
					foreach (HolidayInfo h in holidays)
					{
						if (h.Date==curDate)
						{
							isAvailable=false;
							break;
						}
					}

					foreach (LeaveInfo l in leaves)
					{
						if ((object)l.Examiner==(object)inExaminer && l.StartDate<=curDate && l.EndDate>=curDate)
						{
							isAvailable=false;
							break;
						}
					}
				}

				if (isAvailable)
				{
					// Only a day still available here gets working-hour spans, tagged with the
					// non-null day location found above.
					BuildAvailability(res,curDate,ava,dayHomeLoc);
				}
			}

			// Availability is replaced even when the list is empty.
			inExaminer.Availability=res;
		}

		public static async Task<List<LeaveInfo>> GetLeaves(ConnMgr inConnMgr,Examiner inExaminer,DateTime inStartDate,DateTime inEndDate)
		{
			return await GetLeaves(inConnMgr,new List<Examiner>{inExaminer},inStartDate,inEndDate);
		}

		public static async Task<List<LeaveInfo>> GetLeaves(ConnMgr inConnMgr,IEnumerable<Examiner> inExaminers,DateTime inStartDate,DateTime inEndDate)
		{
			List<LeaveInfo> res = new List<LeaveInfo>();

			if (inExaminers.Count()==0)
				return res;

			string qs =	$"SELECT PK_Index, FK_Employees, StartDate, EndDate, "+
						$"Comments, Type FROM leaves WHERE FK_Employees IN {PrimaryKey.BuildList(inExaminers, e=>((Examiner)e).EmployeeKey)} "+
						$"  AND Status<@Status AND PayOnly=@PayOnly "+
						$"  AND (StartDate<=@EndDate AND EndDate>=@StartDate)";

			Query q = new Query(inConnMgr,qs,"leaves",false);

			q.AddInputParameter("@Status",2);
			q.AddInputParameter("@PayOnly",false);
			q.AddInputParameter("@StartDate",inStartDate.Date);
			q.AddInputParameter("@EndDate",inEndDate.Date);

			DataTable leave_dt = await q.RunAsync();


			q.Close();

			foreach (DataRow row in leave_dt.Rows)
			{
				// Leaves whose employee key matches no given examiner keep a null Examiner and so
				// never block a day in GetAvailability.
				long ek = (long)row["FK_Employees"];
				Examiner ex = inExaminers.FirstOrDefault(e=>e.EmployeeKey==ek);

				LeaveInfo li = new LeaveInfo();

				li.Examiner=ex;
				li.Key=new PrimaryKey(row,PrimaryKey.EOwner.eUnknown);
				// Times are dropped so the inclusive checks against the midnight day values in
				// GetAvailability work on whole days.
				li.StartDate = ((DateTime)row["StartDate"]).Date;
				li.EndDate = ((DateTime)row["EndDate"]).Date;
				li.Comments = row["Comments"] as string;
				li.Name = Leave.TypeName((Leave.EType)(int)row["Type"]);

				res.Add(li);
			}

			return res;
		}

		/// <summary>
		/// The query has no date parameters: every holiday row is read and the range is checked
		/// after the weekend shift, since the shift can move a date into or out of the range.
		/// </summary>
		public static async Task<List<HolidayInfo>> GetHolidays(ConnMgr inConnMgr,DateTime inStartDate,DateTime inEndDate)
		{
			inStartDate = inStartDate.Date;
			inEndDate = inEndDate.Date;

			List<HolidayInfo> res = new List<HolidayInfo>();

			string hql =	$"SELECT empgroupmemfields.DateTimeValue, ObservanceTable.KeyValue, NameField.TextValue " +
							$"FROM empgroupmemfields " +
							$"INNER JOIN empgroupmemfields AS ObservanceTable ON ObservanceTable.FK_EmpGroupFields=1497 AND ObservanceTable.FK_EmpGroupMems=empgroupmemfields.FK_EmpGroupMems "+
							$"INNER JOIN empgroupmemfields AS NameField ON NameField.FK_EmpGroupFields=721 AND NameField.FK_EmpGroupMems=empgroupmemfields.FK_EmpGroupMems "+
							$"WHERE empgroupmemfields.FK_EmpGroupFields=723";

			Query hq = new Query(inConnMgr,hql,"empgroupmemfields",false);

			DataTable hol_dt = await hq.RunAsync();
			hq.Close();

			foreach (DataRow row in hol_dt.Rows)
			{
				DateTime dt = (DateTime)row["DateTimeValue"];
				dt=dt.Date;
				// Any observance value other than the two weekend rules falls to the default case
				// and keeps the actual date.
				long obs = row.IsNull("KeyValue") ? 953 : (long)row["KeyValue"];	// Default to Actual
				bool onWeekend = dt.DayOfWeek==DayOfWeek.Saturday || dt.DayOfWeek==DayOfWeek.Sunday;

				switch (obs)
				{
					default:
					case 953:	// Actual
						break;

					case 954:	// Monday if falls on weekend
						// onWeekend is fixed before the loop, so a Saturday moves forward two days
						// and a Sunday one, stopping at Monday; weekdays stay put.
						while (onWeekend && dt.DayOfWeek!=DayOfWeek.Monday)
							dt=dt.AddDays(1);
					
						break;
					
					case 955:	// Friday if falls on weekend
						// A Saturday moves back one day and a Sunday two, stopping at Friday.
						while (onWeekend && dt.DayOfWeek!=DayOfWeek.Friday)
							dt=dt.AddDays(-1);
					
						break;
				}

				// The end date is excluded here too, matching the day loop in GetAvailability.
				if (dt>=inStartDate && dt<inEndDate)
				{
					HolidayInfo hi = new HolidayInfo();

					// Every holiday gets the same fixed group key.
					hi.GroupKey=new PrimaryKey(127,PrimaryKey.EOwner.eUnknown);
					hi.Date=dt;
					hi.Name=row["TextValue"] as string;

					res.Add(hi);
				}
			}


			return res;
		}

		/// <summary>
		/// Adds the working hours of the matching weekday as available spans. It uses
		/// the first row in ava whose Date is on or before curdate and falls on the same weekday.
		/// ava comes sorted newest first, so that row is the latest one in force.
		/// </summary>
		static void BuildAvailability(List<AvailabilityInfo> res,DateTime curdate,DataRow [] ava,LocationInfo homeLoc)
		{
			// A null array, meaning no stored hours for this employee, adds nothing for the day.
			if (ava==null)
				return;

			foreach (DataRow row in ava)
			{
				DateTime d=(DateTime)row["Date"];

				// Rows dated after the day are not in force yet; rows on other weekdays do not
				// describe this day.
				if (d>curdate)
					continue;

				if (curdate.DayOfWeek!=d.DayOfWeek)
					continue;

				// The method returns after the first fitting row even when it holds no hours, so
				// older rows for the same weekday are never used.
				var (startOne, endOne, startTwo, endTwo) = ComputeAvailabilityRanges(row);

				// No availability
				if (startOne==null && startTwo==null)
					return;

				// There has to be 1 entry in the Start1/End1 so add that

				{
					AvailabilityInfo ai = new AvailabilityInfo();
					
					res.Add(ai);
					
					ai.Location=homeLoc;
					ai.Date=curdate;
					// startOne is non-null here because ComputeAvailabilityRanges moves the second
					// pair into the first when the first is empty; End1 is read whenever Start1
					// is.
					ai.StartTime=(TimeSpan)startOne;
					ai.EndTime=(TimeSpan)endOne;
				}

				// Check for only one pair of times
				if (startTwo==null)
					return;


				// There are two sets of times

				{
					AvailabilityInfo ai = new AvailabilityInfo();

					res.Add(ai);
					
					ai.Location=homeLoc;
					ai.Date=curdate;
					ai.StartTime=(TimeSpan)startTwo;
					ai.EndTime=(TimeSpan)endTwo;
				}

				return;
			}
		}

		/// <summary>
		/// Hours are stored as decimal hours: the whole part gives hours and the fraction times 60
		/// gives minutes, truncated, e.g. 13.5 gives 13:30 and 9.25 gives 9:15. A pair is read only
		/// when its start column is not NULL.
		/// </summary>
		private static (TimeSpan?, TimeSpan?, TimeSpan?, TimeSpan?) ComputeAvailabilityRanges(DataRow row)
		{
			TimeSpan? startOne=null;
			TimeSpan? endOne=null;
			TimeSpan? startTwo=null;
			TimeSpan? endTwo=null;

			if (!row.IsNull("Start1"))
			{
				float f=(float)row["Start1"];
				float hours = (float)Math.Truncate(f);
				startOne = new TimeSpan((int)hours,(int)(60*(f-hours)),0);

				f=(float)row["End1"];
				hours = (float)Math.Truncate(f);
				endOne = new TimeSpan((int)hours,(int)(60*(f-hours)),0);
			}

			if (!row.IsNull("Start2"))
			{
				float f=(float)row["Start2"];
				float hours = (float)Math.Truncate(f);
				startTwo = new TimeSpan((int)hours,(int)(60*(f-hours)),0);

				f=(float)row["End2"];
				hours = (float)Math.Truncate(f);
				endTwo = new TimeSpan((int)hours,(int)(60*(f-hours)),0);
			}

			// If start one is not set, use two in it place
			if (startOne==null)
			{
				startOne=startTwo;
				endOne=endTwo;
				startTwo=null;
				endTwo=null;
			}
			// Handles cases like: not entered, 10-2 
			else if  (startTwo!=null)
			{
				// Make sure one starts before two
				if (startOne>startTwo)
				{
					// Starts and ends swap as pairs so each span keeps its own end, e.g. 13–17 and
					// 8–12 become 8–12 and 13–17.
					TimeSpan? s=startOne;
					startOne=startTwo;
					startTwo=s;
					
					s=endOne;
					endOne=endTwo;
					endTwo=s;
				}
				
				// Cheek for a single range
				if (endOne>=startTwo)
				{
					// Combine ranges by dropping second set of times
					endOne=endTwo;
					// Touching or overlapping spans merge, e.g. 8–12 and 12–17 give endOne 12 >=
					// startTwo 12, so the result is a single 8–17 span.
					startTwo=null;
					endTwo=null;
				}
			}

			// Either all four values are null, only the first pair is set, or both pairs are set
			// with the first starting earlier.
			return (startOne, endOne, startTwo, endTwo);
		}
	}
}
