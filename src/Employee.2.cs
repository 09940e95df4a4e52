/*
 * Extends Employee with its error list, lazily cached photo and thumbnail, loaders for
 * authorizations, skills, groups, licenses, availability and leave, shift tracking with hour
 * totals, and history and event records. Each bulk static loader runs one query over all
 * qualifying employees and hands the same DataTable to every Employee, which keeps only the rows
 * whose FK_Employees equals its own key. IsAvailable and HasScheduleRestrictions only see
 * restrictions after availability and leave have been loaded. Shifts added through Add or
 * RecordOtherShifts are the only input to the Compute methods, and ClearShifts empties them.
 */
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.Collections;

using HQ.ActionSys;
using HQ.Scheduling;

namespace HQ
{
	public partial class Employee : IDisposable
	{
		/// <summary>
		/// The first mPermCount entries are permanent; with inTempsOnly only the entries after them
		/// are cut. Otherwise the list, the permanent count and the notification flag are all
		/// reset.
		/// </summary>
		public void ClearErrorList(bool inTempsOnly)
		{
			if (mErrorList == null)
				return;
			if (inTempsOnly)
			{
				if (mPermCount < mErrorList.Count)
					mErrorList.RemoveRange(mPermCount, mErrorList.Count - mPermCount);
			}
			else
			{
				mErrorNotification = false;
				mPermCount = 0;
				mErrorList.Clear();
			}
		}

		/// <summary>
		/// A permanent add sets mPermCount to the new count, so every entry already in the list
		/// becomes permanent too. For example, adding temporary A and then permanent B gives
		/// mPermCount 2, and ClearErrorList(true) keeps both.
		/// </summary>
		public void AddError(string inError, bool inRequiresNotification,
			bool inPerm)
		{
			if (mErrorList == null)
				mErrorList = new ArrayList();
			mErrorList.Add(inError);
			if (inPerm)
				mPermCount = mErrorList.Count;
			if (inRequiresNotification)
				mErrorNotification = true;
		}

		/// <summary>
		/// True only when a notification was requested, at least one error remains, and IsStandIn
		/// is false.
		/// </summary>
		public bool RequiresNotification
		{
			get { return mErrorNotification &&
						mErrorList != null && 
						mErrorList.Count > 0 &&
						!IsStandIn; }
		}

		/// <summary>
		/// Returns the live list, not a copy, and null until the first AddError.
		/// </summary>
		public ArrayList GetErrorList()
		{
			return mErrorList;
		}

		/// <summary>
		/// The result is cached in mPhoto, so the query runs at most once per success. A missing
		/// key, a missing row or a null blob returns null without caching, so the next call queries
		/// again. Any exception is swallowed and the current mPhoto is returned, which is null if
		/// nothing loaded.
		/// </summary>
		public Bitmap GetPhoto(ConnMgr inConnMgr)
		{
			if (mPhoto != null)
				return mPhoto;

			try
			{
				// Only the photo key returned by GetLastPictureKey for this employee is fetched.
				PrimaryKey lPhotoKey = GetLastPictureKey(inConnMgr, mKey);
				if (lPhotoKey == null)
					return null;
				string s = "SELECT Photo,`Date` FROM empphotos WHERE PK_Index=@EmpPhoto";
				Query lQuery = new Query(inConnMgr, s, "empphotos");
				lPhotoKey.AddWhereParms(lQuery, "@EmpPhoto");
				DataTable lDT = lQuery.Run();
				lQuery.Close();
				if (lDT.Rows.Count == 0)
					return null;
				DataRow lDR = lDT.Rows[0];
				if (lDR.IsNull("Photo"))
					return null;
				// The stream is left open because a Bitmap built from a stream needs that stream
				// for the image's lifetime.
				MemoryStream lStream = new MemoryStream((byte[]) lDR["Photo"]);
				mPhoto = new Bitmap(lStream);
				// The date is stored only when a photo decodes, so GetPhotoDate relies on this
				// load.
				mPhotoDate = (DateTime)lDR["Date"];
			}
			catch
			{
				;
			}
			return mPhoto;
		}

		/// <summary>
		/// Triggers GetPhoto when nothing is cached. If no photo exists, mPhotoDate keeps whatever
		/// value it already held.
		/// </summary>
		public DateTime GetPhotoDate(ConnMgr inConnMgr)
		{
			if (mPhoto == null)
				GetPhoto(inConnMgr);

			return mPhotoDate;
		}

		public bool HasThumbnail
		{
			get { return mThumbnail != null; }
		}

		/// <summary>
		/// Works like GetPhoto, but matches empphotothumbs.FK_EmpPhotos against the same
		/// last-picture key and records no date.
		/// </summary>
		public Bitmap GetThumbnail(ConnMgr inConnMgr)
		{
			if (mThumbnail != null)
				return mThumbnail;

			try
			{
				PrimaryKey lPhotoKey = GetLastPictureKey(inConnMgr, mKey);
				if (lPhotoKey == null)
					return null;
				string s = "SELECT Photo FROM empphotothumbs WHERE FK_EmpPhotos=@EmpPhoto";
				Query lQuery = new Query(inConnMgr, s, "empphotothumbs");
				lPhotoKey.AddWhereParms(lQuery, "@EmpPhoto");
				DataTable lDT = lQuery.Run();
				lQuery.Close();
				if (lDT.Rows.Count == 0)
					return null;
				DataRow lDR = lDT.Rows[0];
				if (lDR.IsNull("Photo"))
					return null;
				MemoryStream lStream = new MemoryStream((byte[]) lDR["Photo"]);
				mThumbnail = new Bitmap(lStream);
			}
			catch
			{
				;
			}
			return mThumbnail;
		}

		/// <summary>
		/// When the photo is already cached, the callback runs synchronously with false. Otherwise
		/// a PhotoLoader created with false performs the load.
		/// </summary>
		public void GetPhotoAsync(ConnMgr inConnMgr, PhotoLoadedCallback inCallback)
		{
			if (mPhoto != null)
			{
				inCallback(false, this);
				return;
			}

			PhotoLoader lLoader = new PhotoLoader(false, inConnMgr, this, inCallback);
			lLoader.Run();
		}

		/// <summary>
		/// Passes true to the callback and the loader. The short-circuit tests mPhoto, not
		/// mThumbnail.
		/// </summary>
		public void GetThumbnailAsync(ConnMgr inConnMgr, PhotoLoadedCallback inCallback)
		{
			if (mPhoto != null)
			{
				inCallback(true, this);
				return;
			}

			PhotoLoader lLoader = new PhotoLoader(true, inConnMgr, this, inCallback);
			lLoader.Run();
		}

		/// <summary>
		/// Returns employees whose home division or any alternate division is in inDivisions, who
		/// were hired before inEndDate, and who were not terminated before inStartDate.
		/// </summary>
		public static ArrayList Load(ConnMgr inConnMgr, ArrayList inDivisions,
			DateTime inStartDate, DateTime inEndDate)
		{
			ArrayList lResults = new ArrayList();
			// Returning early avoids building a query that ends with an empty "AND ()" condition.
			if (inDivisions.Count == 0)
				return lResults;

			// Status<@Status keeps anyone whose status value is below eTerminated. Otherwise the
			// term date must be null or on or after the start. DISTINCT folds the repeated rows
			// that the altdivisions join produces for an employee with several alternate
			// divisions.
			string s = "SELECT DISTINCT employees.PK_Index,FirstName,LastName,MiddleName,PIN,DOB,Gender,Rating,CanSchedule,HireDate,TermDate,MaxHours,employees.FK_Divisions, (altdivisions.FK_Divisions IS NOT NULL) AS HasAltDivision,Classification, Status, EmployeeType, SchOptions FROM employees LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index LEFT JOIN altdivisions ON altdivisions.FK_Employees=employees.PK_Index " +
				" WHERE HireDate<@End AND (Status<@Status OR TermDate IS NULL OR TermDate>=@Start) "+
				"   AND (Classification=@Classification OR Classification=@StandIn)" +
				"   AND (";
			int i = 0;
			// Two divisions produce "(employees.FK_Divisions=@FK_Divisions0 OR
			// altdivisions.FK_Divisions=@FK_Divisions0) OR (...@FK_Divisions1...)". The parameters
			// bound below must follow the same order.
			for (i = 0; i < inDivisions.Count; i++)
			{
				if (i != 0)
					s += " OR ";
				s += "(employees.FK_Divisions=@FK_Divisions"+i.ToString();
				s += " OR altdivisions.FK_Divisions=@FK_Divisions"+i.ToString()+")";
			}
			s += ") ORDER BY LastName,FirstName,MiddleName";
			Query lQuery = new Query(inConnMgr, s, "employees");
			lQuery.AddInputParameter("@Status", (int)EStatus.eTerminated);
			lQuery.AddInputParameter("@Start", inStartDate);
			lQuery.AddInputParameter("@End", inEndDate);
			lQuery.AddInputParameter("@Classification", (int)(EClassification.eEmployee));
			lQuery.AddInputParameter("@StandIn", (int)(EClassification.eStandIn));
			i = 0;
			foreach (Division lDivision in inDivisions)
				lQuery.AddInputParameter("@FK_Divisions"+(i++).ToString(), lDivision.Key);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			// One Query object is reused through Reset for every employee's alternate-division
			// lookup and is closed after the loop.
			s = "SELECT FK_Divisions FROM altdivisions WHERE FK_Employees=@FK_Employees";
			lQuery = new Query(inConnMgr, s, "altdivisions");

			foreach (DataRow lDR in lDT.Rows)
			{
				bool lFound = false;
				long lDivKey = (long) lDR["FK_Divisions"];
				Employee lNew = null;
				// The home division is attached only if it is among inDivisions. An employee
				// selected through an alternate division gets null here.
				foreach (Division lDivision in inDivisions)
				{
					if (lDivision.Key.Index == lDivKey)
					{
						lNew = new Employee(lDR, inConnMgr, lDivision);
						lFound = true;
						break;
					}
				}
				if (!lFound)
					lNew = new Employee(lDR, inConnMgr, null);

				// Only employees flagged by the join get the extra query. Alternate divisions not
				// in inDivisions are ignored.
				if (Convert.ToInt64(lDR["HasAltDivision"]) != 0)
				{
					lQuery.Reset(s);
					lQuery.AddInputParameter("@FK_Employees", lNew.Key);
					foreach (DataRow lDR2 in lQuery.Run().Rows)
					{
						lDivKey = (long)lDR2["FK_Divisions"];
						foreach (Division lDivision in inDivisions)
							if (lDivision.Key.Index == lDivKey)
							{
								lNew.Add(lDivision);
								break;
							}
					}
				}
				lResults.Add(lNew);
			}
			lQuery.Close();
			return lResults;
		}

		/// <summary>
		/// Loads one employee by key, returning null unless exactly one row matches or if the
		/// constructor throws. Alternate divisions are not loaded here.
		/// </summary>
		public static Employee Load(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			String lSQL = "SELECT employees.PK_Index,FirstName,LastName,MiddleName,PIN,FK_Divisions,DOB,Gender,Rating,HireDate,TermDate, Status, Classification, EmployeeType, titles.CanSchedule, MaxHours, SchOptions FROM employees LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index WHERE employees."+PrimaryKey.WhereClause;

			Query lQuery = new Query(inConnMgr, lSQL, "employees");
			inEmployeeKey.AddWhereParms(lQuery);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count != 1)
				return null;

			try
			{
				return new Employee(lDT.Rows[0], inConnMgr, null);
			}
			catch
			{
				return null;
			}
		}

		public static void LoadAuthorizations(ConnMgr inConnMgr, ArrayList inEmployees)
		{
			string s = "SELECT FK_Employees,FK_AuthTypes,Permission,Exp,Comment,`Date`,authtypes.BadgeCode FROM authorizations INNER JOIN employees ON authorizations.FK_Employees=employees.PK_Index INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index WHERE Status<=@Status AND Permission>=@Permission    AND (Classification=@Classification OR Classification=@StandIn)";
			Query lQuery = new Query(inConnMgr, s, "authorizations");
			lQuery.AddInputParameter("@Status", (int)EStatus.eActive);
			lQuery.AddInputParameter("@Classification", (int)EClassification.eEmployee);
			lQuery.AddInputParameter("@StandIn", (int)EClassification.eStandIn);
			lQuery.AddInputParameter("@Permission", (int)Authorizations.EPermission.eGranted);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			foreach (Employee lEmp in inEmployees)
				lEmp.LoadAuthorizations(lDT);
		}
		protected void LoadAuthorizations(ConnMgr inConnMgr)
		{
			string s = "SELECT FK_Employees,FK_AuthTypes,Permission,Exp,Comment,`Date`, authtypes.BadgeCode FROM authorizations INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index WHERE FK_Employees=@FK_Employees AND Permission>=@Permission";
			Query lQuery = new Query(inConnMgr, s, "authorizations");
			lQuery.AddInputParameter("@FK_Employees", mKey);
			lQuery.AddInputParameter("@Permission", (int)Authorizations.EPermission.eGranted);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			LoadAuthorizations(lDT);
		}
		/// <summary>
		/// Always replaces mAuthorizations with a new list, so an employee with no matching row
		/// ends up with an empty list rather than null.
		/// </summary>
		protected void LoadAuthorizations(DataTable inDT)
		{
			mAuthorizations = new ArrayList();
			foreach (DataRow lDR in inDT.Rows)
				if ((long)lDR["FK_Employees"] == mKey.Index)
				{
					EmpAuth lNew = new EmpAuth(lDR);
					mAuthorizations.Add(lNew);
				}
		}

		/// <summary>
		/// Same pattern as LoadAuthorizations, with no permission filter.
		/// </summary>
		public static void LoadSkills(ConnMgr inConnMgr, ArrayList inEmployees)
		{
			string s = "SELECT FK_Employees,FK_SkillTypes,Exp,Valid,skills.Comments,skilltypes.BadgeCode FROM skills INNER JOIN employees ON skills.FK_Employees=employees.PK_Index INNER JOIN skilltypes ON skills.FK_SkillTypes=skilltypes.PK_Index WHERE Status<=@Status    AND (Classification=@Classification OR Classification=@StandIn)";
			Query lQuery = new Query(inConnMgr, s, "skills");
			lQuery.AddInputParameter("@Status", (int)EStatus.eActive);
			lQuery.AddInputParameter("@Classification", (int)EClassification.eEmployee);
			lQuery.AddInputParameter("@StandIn", (int)EClassification.eStandIn);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			foreach (Employee lEmp in inEmployees)
				lEmp.LoadSkills(lDT);
		}
		protected void LoadSkills(ConnMgr inConnMgr)
		{
			string s = "SELECT FK_Employees,FK_SkillTypes,Exp,Valid,skills.Comments, skilltypes.BadgeCode FROM skills INNER JOIN skilltypes ON skills.FK_SkillTypes=skilltypes.PK_Index WHERE FK_Employees=@FK_Employees";
			Query lQuery = new Query(inConnMgr, s, "skills");
			lQuery.AddInputParameter("@FK_Employees", mKey);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			LoadSkills(lDT);
		}
		/// <summary>
		/// Replaces mSkills even when no row matches.
		/// </summary>
		protected void LoadSkills(DataTable inDT)
		{
			mSkills = new ArrayList();
			foreach (DataRow lDR in inDT.Rows)
				if ((long)lDR["FK_Employees"] == mKey.Index)
				{
					EmpSkill lNew = new EmpSkill(lDR);
					mSkills.Add(lNew);
				}
		}

		/// <summary>
		/// Loads group memberships for every qualifying employee in one query.
		/// </summary>
		public static void LoadGroups(ConnMgr inConnMgr, ArrayList inEmployees)
		{
			string s = "SELECT FK_Employees,FK_Groups FROM empgroupmems INNER JOIN employees ON empgroupmems.FK_Employees=employees.PK_Index WHERE Status<=@Status    AND (Classification=@Classification OR Classification=@StandIn)";
			Query lQuery = new Query(inConnMgr, s, "empgroupmems");
			lQuery.AddInputParameter("@Status", (int)EStatus.eActive);
			lQuery.AddInputParameter("@Classification", (int)EClassification.eEmployee);
			lQuery.AddInputParameter("@StandIn", (int)EClassification.eStandIn);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			foreach (Employee lEmp in inEmployees)
				lEmp.LoadGroups(lDT);
		}
		protected void LoadGroups(ConnMgr inConnMgr)
		{
			string s = "SELECT FK_Employees,FK_Groups FROM empgroupmems WHERE FK_Employees=@FK_Employees";
			Query lQuery = new Query(inConnMgr, s, "empgroupmems");
			lQuery.AddInputParameter("@FK_Employees", mKey);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			LoadGroups(lDT);
		}
		/// <summary>
		/// Replaces mGroups even when no row matches.
		/// </summary>
		protected void LoadGroups(DataTable inDT)
		{
			mGroups = new ArrayList();
			foreach (DataRow lDR in inDT.Rows)
				if ((long)lDR["FK_Employees"] == mKey.Index)
				{
					EmpGroup lNew = new EmpGroup(lDR);
					mGroups.Add(lNew);
				}
		}

		
		/// <summary>
		/// Same pattern for licenses, including both number columns and the badge code.
		/// </summary>
		public static void LoadLicenses(ConnMgr inConnMgr, ArrayList inEmployees)
		{
			string s = "SELECT FK_Employees,FK_LicenseTypes,Exp,Valid,Num1,Num2,licensetypes.BadgeCode FROM licenses INNER JOIN employees ON licenses.FK_Employees=employees.PK_Index INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index WHERE Status<=@Status AND (Classification=@Classification OR Classification=@StandIn)";
			Query lQuery = new Query(inConnMgr, s, "licenses");
			lQuery.AddInputParameter("@Status", (int)EStatus.eActive);
			lQuery.AddInputParameter("@Classification", (int)EClassification.eEmployee);
			lQuery.AddInputParameter("@StandIn", (int)EClassification.eStandIn);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			foreach (Employee lEmp in inEmployees)
				lEmp.LoadLicenses(lDT);
		}
		protected void LoadLicenses(ConnMgr inConnMgr)
		{
			string s = "SELECT FK_Employees,FK_LicenseTypes,Exp,Valid,Num1,Num2, licensetypes.BadgeCode FROM licenses INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index WHERE FK_Employees=@FK_Employees";
			Query lQuery = new Query(inConnMgr, s, "licenses");
			lQuery.AddInputParameter("@FK_Employees", mKey);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			LoadLicenses(lDT);
		}
		/// <summary>
		/// Replaces mLicenses even when no row matches.
		/// </summary>
		protected void LoadLicenses(DataTable inDT)
		{
			mLicenses = new ArrayList();
			foreach (DataRow lDR in inDT.Rows)
				if ((long)lDR["FK_Employees"] == mKey.Index)
				{
					EmpLicense lNew = new EmpLicense(lDR);
					mLicenses.Add(lNew);
				}
		}


		/// <summary>
		/// Unlike the other bulk loaders, the status must equal eActive. The newest-first ordering
		/// is what lets the per-employee pass keep the latest row for each weekday.
		/// </summary>
		public static void LoadAvailability(ConnMgr inConnMgr, ArrayList inEmployees)
		{
			string s = "SELECT FK_Employees,Date,Start1,End1,Start2,End2 FROM sch_availability INNER JOIN employees ON sch_availability.FK_Employees=employees.PK_Index WHERE Status=@Status AND (Classification=@Classification OR Classification=@StandIn) ORDER BY Date DESC, sch_availability.PK_Modified DESC";
			Query lQuery = new Query(inConnMgr, s, "sch_availability");
			lQuery.AddInputParameter("@Status", (int)EStatus.eActive);
			lQuery.AddInputParameter("@Classification", (int)EClassification.eEmployee);
			lQuery.AddInputParameter("@StandIn", (int)EClassification.eStandIn);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			foreach (Employee lEmp in inEmployees)
				lEmp.LoadAvailability(lDT);
		}
		protected void LoadAvailability(ConnMgr inConnMgr)
		{
			string s = "SELECT FK_Employees,Date,Start1,End1,Start2,End2 FROM sch_availability WHERE FK_Employees=@FK_Employees ORDER BY Date DESC, sch_availability.PK_Modified DESC";
			Query lQuery = new Query(inConnMgr, s, "sch_availability");
			lQuery.AddInputParameter("@FK_Employees", mKey);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			LoadAvailability(lDT);
		}
		/// <summary>
		/// Keeps only the first row seen for each DayOfWeek. Because rows arrive by Date and then
		/// PK_Modified descending, that is the most recent entry. lFound stays true only when no
		/// entry for that weekday exists yet. The list is not cleared, so entries from an earlier
		/// call still block their weekday.
		/// </summary>
		protected void LoadAvailability(DataTable inDT)
		{
			foreach (DataRow lDR in inDT.Rows)
			{
				if ((long)lDR["FK_Employees"] != mKey.Index)
					continue;
				if (mAvailability == null)
					mAvailability = new ArrayList();
				EmpAvail lNew = new EmpAvail(lDR);

				bool lFound = true;

				DayOfWeek lDOW = lNew.DOW;

				foreach (EmpAvail lAvail in mAvailability)
				{
					if (lAvail.DOW == lDOW)
					{
						lFound = false;
						break;
					}
				}

				if (lFound)
					mAvailability.Add(lNew);
			}
		}


		public static void LoadLeave(ConnMgr inConnMgr, ArrayList inEmployees)
		{
			String lSQL = "SELECT FK_Employees,StartDate,EndDate FROM leaves INNER JOIN employees ON leaves.FK_Employees=employees.PK_Index WHERE employees.Status!=@Status AND Classification=@Classification "+
				" AND PayOnly=@PayOnly AND leaves.Status!=@LeaveStatus ORDER BY StartDate DESC";
			Query lQuery = new Query(inConnMgr, lSQL, "sch_availability");
			lQuery.AddInputParameter("@Status", (int)EStatus.eTerminated);
			lQuery.AddInputParameter("@Classification", (int)EClassification.eEmployee);
			lQuery.AddInputParameter("@PayOnly", false);
			lQuery.AddInputParameter("@LeaveStatus", 10);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			foreach (Employee lEmp in inEmployees)
				lEmp.LoadLeave(lDT);
		}
		protected void LoadLeave(ConnMgr inConnMgr)
		{
			String lSQL = "SELECT FK_Employees,StartDate,EndDate FROM leaves WHERE FK_Employees=@FK_Employees AND PayOnly=@PayOnly "+
				" AND Status!=@Status";
			Query lQuery = new Query(inConnMgr, lSQL, "leaves");
			lQuery.AddInputParameter("@FK_Employees", mKey);
			lQuery.AddInputParameter("@PayOnly", false);
			lQuery.AddInputParameter("@Status", 10);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			if (lDT.Rows.Count == 0)
				return;

			LoadLeave(lDT);
		}
		/// <summary>
		/// mLeaves stays null until a matching row arrives. HasScheduleRestrictions depends on that
		/// null, and rows are appended rather than replaced.
		/// </summary>
		protected void LoadLeave(DataTable inDT)
		{
			foreach (DataRow lDR in inDT.Rows)
			{
				if ((long)lDR["FK_Employees"] != mKey.Index)
					continue;
				if (mLeaves == null)
					mLeaves = new ArrayList();
				EmpLeave lNew = new EmpLeave(lDR);
				mLeaves.Add(lNew);
			}
		}

		public bool HasScheduleRestrictions()
		{
			return mAvailability != null || mLeaves != null;
		}

		/// <summary>
		/// Returns true when neither availability nor leave blocks the period. An inEndTime at or
		/// before inStartTime means the shift crosses midnight, so equal times count as a full 24
		/// hours.
		/// </summary>
		public bool IsAvailable(DateTime inDate, TimeSpan inStartTime, TimeSpan inEndTime)
		{
			bool lRetVal = true;

			if (mAvailability != null)
			{
				// Across midnight, the first availability entry covering either day decides. If it
				// covers inDate, only start-to-24:00 is checked; if it covers the next day, only
				// 00:00-to-end is checked. For 22:00–06:00, an entry for inDate checks
				// 22:00–24:00.
				if (inEndTime <= inStartTime)
				{
					DateTime lDate1 = inDate;
					DateTime lDate2 = lDate1.AddDays(1);
					TimeSpan lMid1 = inStartTime;
					TimeSpan lEnd1 = new TimeSpan(24, 0, 0);
					TimeSpan lStart2 = new TimeSpan();
					TimeSpan lMid2 = inEndTime;

					foreach (EmpAvail lAvail in mAvailability)
					{
						if (lAvail.CoversDate(lDate1))
						{
							lRetVal = lAvail.IsAvailable(lMid1, lEnd1);
							break;
						}
						else if (lAvail.CoversDate(lDate2))
						{
							lRetVal = lAvail.IsAvailable(lStart2, lMid2);
							break;
						}
					}
				}
				else
				{
					// If no entry covers the date, lRetVal stays true and availability does not
					// restrict.
					foreach (EmpAvail lAvail in mAvailability)
					{
						if (lAvail.CoversDate(inDate))
						{
							lRetVal = lAvail.IsAvailable(inStartTime, inEndTime);
							break;
						}
					}
				}
			}

			if (!lRetVal)
				return false;

			// Every leave must allow inDate, and also the following day when the shift crosses
			// midnight.
			if (mLeaves != null)
			{
				DateTime lDate1 = inDate;
				DateTime lDate2 = inDate.AddDays(1);
				bool lSpansMidnight = (inEndTime <= inStartTime);

				foreach(EmpLeave lLeave in mLeaves)
				{
					if (!lLeave.IsAvailable(lDate1))
						return false;
					if (lSpansMidnight)
					{
						if (!lLeave.IsAvailable(lDate2))
							return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Shifts are deduplicated by Key only when the list already exists and the key is
		/// non-null. Shifts with a null key are always appended.
		/// </summary>
		public void Add(ActualShift inShift)
		{
			bool lFound = false;
			if (mActualShifts == null)
				mActualShifts = new ArrayList();
			else if (inShift.Key != null)
				foreach (ActualShift lShift in mActualShifts)
					if (lShift.Key == inShift.Key)
					{
						lFound = true;
						break;
					}

			if (!lFound)
				mActualShifts.Add(inShift);
		}

		public void Remove(ActualShift inShift)
		{
			if (mActualShifts == null)
				return;
			mActualShifts.Remove(inShift);
		}

		/// <summary>
		/// Counts assigned, uncancelled shifts with a known Shift that overlap the range by date
		/// and lack an actual start or end. A null inPost counts every post, and the comparison
		/// uses dates only, so the time of day is ignored.
		/// </summary>
		public int ComputeScheduleErrors(Post inPost, DateTime inStartDate, DateTime inEndDate)
		{
			int lResults = 0;
			if (mActualShifts == null)
				return 0;
			foreach (ActualShift lShift in mActualShifts)
				if (lShift.Shift != null && !lShift.Cancelled)
					if (lShift.ScheduledStart.Date < inEndDate && lShift.ScheduledEnd.Date >= 
						inStartDate)
						if (inPost == null || inPost.Key == lShift.Shift.Owner.Key)
							if (lShift.Assigned)
								if (!lShift.HasActualEnd || !lShift.HasActualStart)
									lResults++;
			return lResults;
		}
		/// <summary>
		/// Sums over every shift, including cancelled ones. Clipping to the range happens inside
		/// ActualHours.
		/// </summary>
		public decimal ComputeActualHours(DateTime inStartDate, DateTime inEndDate)
		{
			if (mActualShifts == null)
				return decimal.Zero;
			decimal lResults = new decimal();
			foreach (ActualShift lShift in mActualShifts)
				lResults += lShift.ActualHours(inStartDate, inEndDate);
			return lResults;
		}
		/// <summary>
		/// inPost must be non-null, and shifts without a Shift are skipped.
		/// </summary>
		public decimal ComputeActualHours(Post inPost, DateTime inStartDate, DateTime inEndDate)
		{
			if (mActualShifts == null)
				return decimal.Zero;
			decimal lResults = new decimal();
			foreach (ActualShift lShift in mActualShifts)
				if (lShift.Shift != null && lShift.Shift.Owner.Key == inPost.Key)
					lResults += lShift.ActualHours(inStartDate, inEndDate);
			return lResults;
		}
		/// <summary>
		/// Counts only assigned, uncancelled shifts, including those whose Shift is null.
		/// </summary>
		public decimal ComputeScheduledHours(DateTime inStartDate, DateTime inEndDate)
		{
			if (mActualShifts == null)
				return decimal.Zero;
			decimal lResults = new decimal();
			foreach (ActualShift lShift in mActualShifts)
				if (lShift != null)
					if (lShift.Assigned && !lShift.Cancelled)
						lResults += lShift.ScheduledHours(inStartDate, inEndDate);
			return lResults;

		}
		/// <summary>
		/// Falls back to the plain overload when either division argument is null.
		/// </summary>
		public decimal ComputeScheduledHours(DateTime inStartDate, DateTime inEndDate,
			ArrayList inDivisions, Division inDivision,
			bool inThisDivisionOnly, bool inIgnoreSubcontractors)
		{
			if (inDivision == null || inDivisions == null)
				return ComputeScheduledHours(inStartDate, inEndDate);
			
			if (mActualShifts == null)
				return decimal.Zero;
			decimal lResults = new decimal();
			foreach (ActualShift lShift in mActualShifts)
				if (lShift != null)
					if (lShift.Shift != null)
						if (lShift.Assigned && !lShift.Cancelled)
						{
							// Shifts with no Site ancestor, or a Site without a division key, are
							// left out of the total.
							PrimaryKey lDivKey = lShift.GetAncestor<Site>()?.DivisionKey;
							if (lDivKey == null)
								continue;

							if (inThisDivisionOnly && lDivKey != inDivision.Key)
								continue;
							
							// Drops shifts of other divisions found in inDivisions and marked
							// IsSubcontractor. Divisions missing from the list still count.
							if (inIgnoreSubcontractors)
								if (lDivKey != inDivision.Key)
								{
									Division lDivision = null;
									foreach (Division lDiv in inDivisions)
										if (lDiv.Key == lDivKey)
										{
											lDivision = lDiv;
											break;
										}
									if (lDivision != null && lDivision.IsSubcontractor)
										continue;
								}

							lResults += lShift.ScheduledHours(inStartDate, inEndDate);
						}
			return lResults;
		}

		/// <summary>
		/// With inOnlyKnownShifts, shifts whose Shift is null are excluded.
		/// </summary>
		public decimal ComputeScheduledHours(DateTime inStartDate, DateTime inEndDate, bool inOnlyKnownShifts)
		{
			if (mActualShifts == null)
				return decimal.Zero;
			decimal lResults = new decimal();
			foreach (ActualShift lShift in mActualShifts)
				if (lShift.Assigned && !lShift.Cancelled)
					if (!inOnlyKnownShifts || lShift.Shift != null)
						lResults += lShift.ScheduledHours(inStartDate, inEndDate);
			return lResults;

		}
		/// <summary>
		/// Unlike the other overloads, this sums every shift on the post regardless of assignment
		/// or cancellation. inPost must be non-null.
		/// </summary>
		public decimal ComputeScheduledHours(Post inPost, DateTime inStartDate, DateTime inEndDate)
		{
			if (mActualShifts == null)
				return decimal.Zero;
			decimal lResults = new decimal();
			foreach (ActualShift lShift in mActualShifts)
				if (lShift.Shift != null && lShift.Shift.Owner.Key == inPost.Key)
					lResults += lShift.ScheduledHours(inStartDate, inEndDate);
			return lResults;
		}

		public void ClearShifts()
		{
			if (mActualShifts == null)
				return;
			mActualShifts.Clear();
		}

		/// <summary>
		/// Adds shifts from rows belonging to this employee, skipping rows with a null
		/// FK_Employees. A shift is skipped when its PK_Index matches an existing shift's key, and
		/// newly built shifts that are cancelled are discarded.
		/// </summary>
		public void RecordOtherShifts(DataTable inDT)
		{
			foreach (DataRow lDR in inDT.Rows)
				if (!lDR.IsNull("FK_Employees") && (long)lDR["FK_Employees"] == Key.Index)
				{
					//If its in the list already, don't add it
					bool lRecorded = false;
					if (mActualShifts != null)
					{
						long lKey = (long)lDR["PK_Index"];
						foreach (ActualShift lShift in mActualShifts)
							if (lShift.Key != null && (lRecorded = (lKey == lShift.Key.Index)))
								break;
					}
					if (!lRecorded)
					{
						ActualShift lShift = new ActualShift(lDR, this);
						if (!lShift.Cancelled)
							Add(lShift);
					}
				}
		}

		/// <summary>
		/// async void, so callers cannot await it or observe failures. Every exception is swallowed
		/// and the row may be written after the call returns. The timestamp uses the local clock.
		/// </summary>
		public static async void AddHistoryEntry(PrimaryKey inKey, ConnMgr inConnMgr,
			EEvents inEvent, string inDescr, string inComment = null)
		{
			if (inKey == null)
				return;	//Key not yet saved
			try
			{
				string ls = "INSERT history SET FK_Users=@FK_Users, FK_Employees=@FK_Employees, Event=@Event, Descr=@Descr, Date=@Date, Comment=@Comment";
				NonQuery lQuery = new NonQuery(inConnMgr, ls);
				// A null user key is written as a null FK_Users.
				if (inConnMgr.UserKey == null)
					lQuery.AddInputParameter("@FK_Users", null);
				else
					lQuery.AddInputParameter("@FK_Users", inConnMgr.UserKey.Index);
				lQuery.AddInputParameter("@FK_Employees", inKey.Index);
				lQuery.AddInputParameter("@Event", (int) inEvent);
				lQuery.AddInputParameter("@Descr", inDescr);
				lQuery.AddInputParameter("@Date", DateTime.Now);
				lQuery.AddInputParameter("@Comment", inComment);
				
				await lQuery.RunAsync();
				lQuery.Close();
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// Each RecordEvent overload builds an Event for inKey, sets only the fields it receives,
		/// and saves it immediately.
		/// </summary>
		public static void RecordEvent(PrimaryKey inKey, ConnMgr inConnMgr,
			EEvents inEvent, DateTime inStartDate, DateTime inEndDate)
		{
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event(inEvent, inKey);
			lEvent.StartDate = inStartDate;
			lEvent.EndDate = inEndDate;
			lEvent.Save(inConnMgr);
		}

		public static void RecordEvent(PrimaryKey inKey, ConnMgr inConnMgr,
			EEvents inEvent, string inComment, DateTime inStartDate, DateTime inEndDate)
		{
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event(inEvent, inKey);
			lEvent.Comments = inComment;
			lEvent.StartDate = inStartDate;
			lEvent.EndDate = inEndDate;
			lEvent.Save(inConnMgr);
		}

		public static void RecordEvent(PrimaryKey inKey, ConnMgr inConnMgr,
			EEvents inEvent)
		{
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event(inEvent, inKey);
			lEvent.Save(inConnMgr);
		}
		public static void RecordEvent(PrimaryKey inKey, ConnMgr inConnMgr,
			EEvents inEvent, PrimaryKey inForeignItem, PrimaryKey.EOwner inForeignOwner)
		{
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event(inEvent, inKey);
			lEvent.SetForeignKey(inForeignItem, inForeignOwner);
			lEvent.Save(inConnMgr);
		}

		public static void RecordEvent(PrimaryKey inKey, ConnMgr inConnMgr,
			EEvents inEvent, string inComment)
		{
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event(inEvent, inKey);
			lEvent.Comments = inComment;
			lEvent.Save(inConnMgr);
		}
		public static void RecordEvent(PrimaryKey inKey, ConnMgr inConnMgr,
			EEvents inEvent, string inComment, PrimaryKey inForeignItem, PrimaryKey.EOwner inForeignOwner)
		{
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event(inEvent, inKey);
			lEvent.Comments = inComment;
			lEvent.SetForeignKey(inForeignItem, inForeignOwner);
			lEvent.Save(inConnMgr);
		}

		/// <summary>
		/// The outputs are set to eUnknown first, so they hold defined values when the method
		/// returns false. It returns false unless exactly one row matches.
		/// </summary>
		public static bool GetStatus(ConnMgr inConnMgr, PrimaryKey inKey,
			out EClassification outClass, out EStatus outStatus)
		{
			outClass = EClassification.eUnknown;
			outStatus = EStatus.eUnknown;
			string s = "Select Classification,Status,LastName,FirstName FROM employees WHERE "+
				PrimaryKey.WhereClause;
			Query lQuery = new Query(inConnMgr, s, "employees");
			inKey.AddWhereParms(lQuery);
			DataTable lDT = lQuery.Run();
			lQuery.Close();
			if (lDT.Rows.Count != 1)
				return false;
			DataRow lDR = lDT.Rows[0];
			// The columns are read as long before conversion to the enums.
			outClass = (EClassification)(long) lDR["Classification"];
			outStatus = (EStatus)(long) lDR["Status"];
			return true;
		}
		/// <summary>
		/// Delegates to the six-argument overload and discards its termRestrictions output.
		/// </summary>
		public static bool GetStatus(ConnMgr inConnMgr, PrimaryKey inKey,
			out EClassification outClass, out EStatus outStatus, out PrimaryKey outDivision)
		{
			bool termRestrictions;
			return GetStatus(inConnMgr, inKey, out outClass, out outStatus, out outDivision, out termRestrictions);
		}
	}
}
