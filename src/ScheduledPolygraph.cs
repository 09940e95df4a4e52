/*
 * Holds one scheduled polygraph appointment and shows it as a list row in either a schedule window
 * or a polygraph window. Data arrives in one of two ways: the employee constructor reads the
 * examinee's name, phone and email itself, and the row constructor copies a query row through
 * Update and DoUpdate. Both then rebuild the visible cells in UpdateItems. Property setters raise
 * Changed, and for scheduling-relevant fields also Rescheduled, so callers know to save. The
 * static checker adds prior-examiner and client restrictions that UpdateItems turns into row
 * colors and a "Restricted" note.
 */
using HQ.Accounting;
using HQ.Data_Access;
using HQ.Polygraphs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace HQ
{
	public class ScheduledPolygraph: PKListItem
	{

		public const string	kDate_Approval = "APPROVAL_EXP";
		
		/// <summary>
		/// Foreign key of the examinee; when null, the prior-examiner check returns false without
		/// querying.
		/// </summary>
		PrimaryKey			mEmployeeKey;
		DateTime			mDateTime;
		string				mFirstName;
		string				mLastName;
		string				mPhoneNum;
		PrimaryKey			mCountryCodeKey;
		CountryCode			mCountryCode;
		string				mEmailAddr;
		string				mComments;
		string				mPTSC;
		string				mContractor;
		CLang					mLang;
		string				mTestTypeName;
		Tests.ETestTypes	mTestType;
		PrimaryKey			mTestTypeKey;
		PrimaryKey			mTestSeriesKey;
		string				mClientName;
		PrimaryKey			mClientKey;
		PrimaryKey			mPolyAuthKey;
		PrimaryKey			mLocationKey;
		PrimaryKey			mDivision;
		string				mLocationName;
		string				mEAC;
		List<TestContacts.SContact>	mTestContacts;
		/// <summary>
		/// Alert flag bits copied from the ALFlags column; ComputeFlagText turns them into text and
		/// colors.
		/// </summary>
		uint				mFlags;
		string				mExaminerName;
		PrimaryKey			mExaminerKey;
		string				mScheduledBy;

		string						mStation;
		/// <summary>
		/// Defaults to eOpen when the status column is null.
		/// </summary>
		Tests.ESchPolyStatus	mStatus;
		bool						mHasDocs;
		Contract.EPaymentBy		mPaymentBy;
		/// <summary>
		/// A non-null payment key means the fee is paid, so the polygraph window shows "Paid" and
		/// no unpaid-fee icon.
		/// </summary>
		PrimaryKey					mPaymentKey;
		/// <summary>
		/// Lazily loaded by GetPayment, or set directly by SetPayment.
		/// </summary>
		PaymentInfo					mPayment;
		PolyScheduler.EOptions	mSchOptions;
		string						mOverrideExternalTestID;
		/// <summary>
		/// The fee actually shown: an override if one was read, otherwise derived by ComputeFee
		/// from the copay or self-pay amount; null means no fee applies.
		/// </summary>
		decimal?						mFee;
		decimal?						mFee_Copay;
		decimal?						mFee_SelfPay;

		/// <summary>
		/// Selects which column layout UpdateItems fills; the two layouts have different column
		/// counts and order.
		/// </summary>
		EDisplayFormat mDisplayFormat;


		#region Approval Data

		public bool UseApprovalData { get; set; }
		public DateTime? ApprovalDate { get; set; }

		#endregion

		///<summary>
		///This constructor does not set the Key property.
		///</summary>
		public ScheduledPolygraph(): base((PrimaryKey)null)
		{
			// Leaves Key unset and every other field at its default, so UpdateItems must not be
			// called before mLang and the names are filled in.
			mDisplayFormat = EDisplayFormat.eScheduleWindow;
		}

		public PrimaryKey TestResultsKey { get; set; }

		public ScheduledPolygraph(ConnMgr inConnMgr, DateTime inDate, PrimaryKey inTestTypeKey, PrimaryKey inClientKey, PrimaryKey inPolyAuthKey, PrimaryKey inEmployeeKey)
						: base((PrimaryKey)null)
		{
			mEmployeeKey = inEmployeeKey;
			mDateTime = inDate;
			mTestTypeKey = inTestTypeKey;
			mClientKey = inClientKey;
			mPolyAuthKey = inPolyAuthKey;

			mDisplayFormat = EDisplayFormat.eScheduleWindow;
			mPaymentBy = Contract.EPaymentBy.eUnknown;

			mLang = CLang.Default;

			// One Query is reused for the employee lookup and closed before UpdateItems runs.
			Query q = new Query(inConnMgr, "", "schedule", false);

			if(mEmployeeKey != null)
			{

				// The LEFT JOINs can return several rows when an employee has more than one code,
				// phone or email; only the first row is used.
				string str = "SELECT FirstName, LastName, Code, Number, Address, FK_CountryCode"
							  + " FROM employees LEFT JOIN testcodes ON employees.PK_Index=testcodes.FK_Employees"
							  + " LEFT JOIN phonenums ON employees.PK_Index=phonenums.FK_Employees"
							  + " LEFT JOIN emails ON employees.PK_Index=emails.FK_Employees"
							  + " WHERE employees." + PrimaryKey.WhereClause;

				q.Reset(str);
				mEmployeeKey.AddWhereParms(q);
				DataTable dt = q.Run();
				
				if(dt.Rows.Count > 0)
				{
					DataRow row = dt.Rows[0];
					mFirstName = row["FirstName"] as string;
					mLastName = row["LastName"] as string;
					mPTSC = row["Code"] as string;

					if(!row.IsNull("FK_CountryCode"))
					{
						// The owner is marked eUnknown here, while DoUpdate builds the same key
						// without an owner argument.
						mCountryCodeKey = new PrimaryKey(row,	"FK_CountryCode", PrimaryKey.EOwner.eUnknown);
						mCountryCode = new CountryCode(inConnMgr, mCountryCodeKey);
					}

					mPhoneNum = PhoneNumFilter.Format(row["Number"] as string);
					// A missing email becomes an empty string, but a missing phone is passed to
					// PhoneNumFilter.Format as null.
					mEmailAddr = row.IsNull("Address") ? "" : row["Address"] as string;
				}
			}

			q.Close();
			// No flag list exists at this point, so null is passed for the flag definitions.
			UpdateItems(null, inConnMgr);
		}

		public ScheduledPolygraph(ConnMgr inConnMgr, DataRow inRow, DataTable inTestContactsDT,
											List<Badges.ALFlags> inFlags, EDisplayFormat inDisplayFormat)
									: base(inRow)
		{
			mDisplayFormat = inDisplayFormat;

			mLang = CLang.Default;

			// Only some queries include SchPolyKey; without it the key comes from the base
			// constructor's reading of the row.
			if(inRow.Table.Columns.Contains("SchPolyKey"))
			{
				Key = new PrimaryKey(inRow, "SchPolyKey");
			}

			Update(inConnMgr, inRow, inTestContactsDT, inFlags);
		}

		public void Update(ConnMgr inConnMgr, DataRow inRow, DataTable inTestContactsDT, List<Badges.ALFlags> inFlags)
		{
			// Rows that already belong to a list view may be refreshed from a worker thread, so
			// the update is marshalled onto the control's thread with Invoke; otherwise it runs
			// directly.
			if (ListView is not null and { InvokeRequired: true })
			{
				DoUpdateDelegate del = new DoUpdateDelegate(DoUpdate);
				object[] args = new object[] { inConnMgr, inRow, inTestContactsDT, inFlags };
				ListView.Invoke(del, args);
				return;
			}

			DoUpdate(inConnMgr, inRow, inTestContactsDT, inFlags);
		}

		delegate void DoUpdateDelegate(ConnMgr inConnMgr, DataRow inRow, DataTable inTestContactsDT,
													List<Badges.ALFlags> inFlags);

		/// <summary>
		/// Copies every column of one schedule row into the fields, resolves the scheduled-by name,
		/// works out restrictions and finally rebuilds the cells. Key columns that are null leave
		/// the previous key in place; text columns are overwritten.
		/// </summary>
		void DoUpdate(ConnMgr inConnMgr, DataRow inRow, DataTable inTestContactsDT, List<Badges.ALFlags> inFlags)
		{
			if(!inRow.IsNull("FK_Employees"))
			{
				mEmployeeKey = new PrimaryKey(inRow,	"FK_Employees");
			}

			if(!inRow.IsNull("DateTime"))
			{
				mDateTime = (DateTime) inRow ["DateTime"];
			}

			mTestTypeName = inRow ["TestName"] as string;
			if(!inRow.IsNull("TestVersion"))
			{
				// For example TestName "Standard" with TestVersion 2 becomes "Standard (v2)".
				mTestTypeName += $" (v{inRow ["TestVersion"]})";
			}
			
			if(!inRow.IsNull("FK_TestTypes"))
			{
				mTestTypeKey = new PrimaryKey(inRow, "FK_TestTypes");
			}
		  
			if(!inRow.IsNull("FK_TestSeries"))
			{
				mTestSeriesKey = new PrimaryKey(inRow,	"FK_TestSeries");
			}
			
			mClientName = inRow ["ClientName"] as string;
			if(!inRow.IsNull("FK_Clients"))
			{
				mClientKey = new PrimaryKey(inRow,	"FK_Clients");
			}

			mLocationName = inRow ["LocationName"] as string;
			if(!inRow.IsNull("Location"))
			{
				mLocationKey = new PrimaryKey(inRow,	"Location");
			}

			mFirstName = inRow ["FirstName"] as string;
			mLastName = inRow ["LastName"] as string;
			mPhoneNum = inRow ["PhoneNum"] as string;
			// Unlike the other keys, a null country code clears both the key and the loaded
			// CountryCode object.
			if(inRow.IsNull("FK_CountryCode"))
			{
				mCountryCodeKey = null;
				mCountryCode = null;
			}
			else
			{
				mCountryCodeKey = new PrimaryKey(inRow,	"FK_CountryCode");
				mCountryCode = new CountryCode(inConnMgr, mCountryCodeKey);
			}
			mEmailAddr = inRow ["EmailAddr"] as string;
			mDivision = new PrimaryKey(inRow, "FK_Divisions");

			// The contractor prefix is only set for subcontractor rows and is not cleared when the
			// flag is false.
			if(Query.ExtractBool(inRow, "Subcontractor", false))
			{
				mContractor = inRow ["Prefix"] as string;
			}

			// Joined queries expose the schedule's comments as SchPolyComments and plain ones as
			// Comments; the same pattern applies to SchPolyStatus and Status below.
			if(inRow.Table.Columns.Contains("SchPolyComments"))
			{
				mComments = inRow["SchPolyComments"] as string;
			}
			else
			{
				mComments = inRow["Comments"] as string;
			}
			if (mComments == null)
			{
				mComments = "";				// prevent null exceptions later
			}

			if(!inRow.IsNull("FK_PolyAuths"))
			{
				mPolyAuthKey = new PrimaryKey(inRow, "FK_PolyAuths");
			}

			mExaminerName = "";
			if(!inRow.IsNull("Examiner"))
			{
				mExaminerKey = new PrimaryKey(inRow, "Examiner");
			}
			else
			{
				mExaminerKey = null;
			}
			if (!inRow.IsNull("HQExaminerName"))
			{
				mExaminerName = inRow["HQExaminerName"] as string;
			}
			else if(!inRow.IsNull("EmpExaminerFName"))
			{
				// Used only when there is no HQ examiner name; the first and last names are joined
				// with a space.
				mExaminerName = $"{inRow["EmpExaminerFName"]} {inRow["EmpExaminerLName"]}";
			}

			if(inRow.Table.Columns.Contains("SchPolyStatus"))
			{
				mStatus = inRow.IsNull("SchPolyStatus") ? Tests.ESchPolyStatus.eOpen : (Tests.ESchPolyStatus) inRow["SchPolyStatus"];
			}
			else
			{
				mStatus = inRow.IsNull("Status") ? Tests.ESchPolyStatus.eOpen : (Tests.ESchPolyStatus) inRow["Status"];
			}

			if(!inRow.IsNull("Station"))
			{
				mStation = inRow ["Station"] as string;
			}
			else
			{
				mStation = null;
			}

			// A null PaymentBy column becomes the enum value -1, which matches neither branch in
			// ComputeFee, so no fee is derived.
			mPaymentBy = inRow.IsNull("PaymentBy") ? (Contract.EPaymentBy) (-1) : (Contract.EPaymentBy) (byte) inRow ["PaymentBy"];
			if(!inRow.IsNull("FK_Payments"))
			{
				mPaymentKey = new PrimaryKey(inRow, "FK_Payments");
			}
			mSchOptions = (PolyScheduler.EOptions) (int) inRow ["SchOptions"];
			mOverrideExternalTestID = inRow ["OverrideExternalTestID"] as string;

			// The fee columns are read as float and converted to decimal; null columns stay null.
			mFee = inRow.IsNull("Fee_Override") ? default(decimal?) : (decimal) (float) inRow ["Fee_Override"];
			mFee_Copay = inRow.IsNull("Fee_Copay") ? default(decimal?) : (decimal) (float) inRow ["Fee_Copay"];
			mFee_SelfPay = inRow.IsNull("Fee_SelfPay") ? default(decimal?) : (decimal) (float) inRow ["Fee_SelfPay"];
			// With an override present ComputeFee keeps it; otherwise it derives the fee from
			// PaymentBy and the copay or self-pay amounts.
			ComputeFee(mFee);

			if(!inRow.IsNull("PTSC"))
			{
				mPTSC = inRow ["PTSC"] as string;
			}
			if(!inRow.IsNull("EAC"))
			{
				mEAC = inRow ["EAC"] as string;
			}

			mLang = CLang.GetLanguage((CLang.ELang) (byte) inRow ["Lang"]);

			// DocCount and ALFlags arrive as 64-bit counts; a nonzero document count makes the
			// polygraph window prefix the comments with "# ".
			mHasDocs = ((long) inRow ["DocCount"]) != 0;
			mFlags = (uint) ((long) inRow ["ALFlags"]);

			if(inTestContactsDT != null)
			{
				// Contacts belong to the test series when one exists, otherwise they are matched
				// by owner type eEmployee and this item's own Key.
				PrimaryKey.EOwner tcOwner = TestSeriesKey == null ? PrimaryKey.EOwner.eEmployee : PrimaryKey.EOwner.eTestSeries;
				PrimaryKey tcOwnerKey = TestSeriesKey ?? Key;
				mTestContacts = new List<TestContacts.SContact>();
				foreach(DataRow row in inTestContactsDT.Rows)
				{
					// Keeps only rows whose OwnerKey equals the chosen key and whose Owner type
					// matches, so the shared contacts table can hold rows for many schedules.
					if(!(tcOwnerKey != (long) row ["OwnerKey"]) && (tcOwner == (PrimaryKey.EOwner) (int) row ["Owner"]))	
					{
						TestContacts.SContact contact = new TestContacts.SContact(row);
						mTestContacts.Add(contact);
					}
				}
			}

			// The scheduler name is resolved only once per item, first from the shared cache and
			// then from the table that matches the owner type.
			if(mScheduledBy == null && !inRow.IsNull("SchByOwnerKey"))
			{
				PrimaryKey.EOwner owner = (PrimaryKey.EOwner) (int) inRow ["SchByOwner"];
				PrimaryKey ownerKey = new PrimaryKey(inRow, "SchByOwnerKey");
				mScheduledBy = ScheduledByCache.Find(owner, ownerKey);
				if(mScheduledBy == null)
				{
					string sql = null;
					switch(owner)
					{
						case PrimaryKey.EOwner.eEmployee:
							sql = "SELECT FirstName, LastName FROM employees WHERE " + PrimaryKey.WhereClause;
							break;
						case PrimaryKey.EOwner.eUser:
							sql = "SELECT FullName FROM users WHERE " + PrimaryKey.WhereClause;
							break;
						case PrimaryKey.EOwner.eContact:
							sql = "SELECT FName, LName, Title FROM contacts WHERE " + PrimaryKey.WhereClause;
							break;
					}

					if(sql == null)
					{
						// Owner types without a lookup table show the enum name instead.
						mScheduledBy = owner.ToString();
					}
					else
					{
						Query q = new Query(inConnMgr, sql, "users", false);
						ownerKey.AddWhereParms(q);
						DataTable dt = q.Run();
						q.Close();

						// Any result other than exactly one row leaves the name null.
						if(dt.Rows.Count == 1)
						{
							DataRow dr = dt.Rows[0];
							switch(owner)
							{
								case PrimaryKey.EOwner.eEmployee:
									mScheduledBy = $"{dr["LastName"]}, {dr["FirstName"]}";
									break;
								case PrimaryKey.EOwner.eUser:
									mScheduledBy = dr["FullName"] as string;
									break;
								case PrimaryKey.EOwner.eContact:
									mScheduledBy = $"{dr["LName"]}, {dr["FName"]}";
									// With both names empty the text is just ", " (two
									// characters), so the contact's title is used instead.
									if(mScheduledBy.Length == 2)
									{
										mScheduledBy = dr["Title"] as string;
									}
									break;
							}
						}
					}

					// Whatever name was resolved, including null, is added to the cache under this
					// owner and key.
					ScheduledByCache.Add(owner, ownerKey, mScheduledBy);
				}
			}

			CheckForPriorExaminerRestrictions(inRow);
			UpdateItems(inFlags, inConnMgr);
		}

		/// <summary>
		/// Sets RestrictPriorExaminer from three sources in order: the scheduler's
		/// eRestrictPriorExaminer option, then the same SchOptions value read as exam options
		/// (eRestricted), then the contract's eRestrictPriorExaminer flag. A later source is
		/// consulted only while the flag is still false.
		/// </summary>
		public void CheckForPriorExaminerRestrictions(DataRow inRow)
		{
			PolyScheduler.EOptions opts	= (PolyScheduler.EOptions) (int) inRow ["SchOptions"];
			this.RestrictPriorExaminer	= (opts & PolyScheduler.EOptions.eRestrictPriorExaminer) != 0;

			if(!this.RestrictPriorExaminer && !inRow.IsNull("SchOptions"))
			{		
				Contract.EPolyExamOptions examOptions	= (Contract.EPolyExamOptions) (int) inRow ["SchOptions"];
				this.RestrictPriorExaminer				= (examOptions & Contract.EPolyExamOptions.eRestricted) != 0;

				if(!this.RestrictPriorExaminer && !inRow.IsNull("ContractOptions"))
				{
					Contract.EContractOptions contractOptions	= (Contract.EContractOptions) (int) (long) inRow ["ContractOptions"];
					this.RestrictPriorExaminer					= (contractOptions & Contract.EContractOptions.eRestrictPriorExaminer) != 0;
				}
			}
		}

		/// <summary>
		/// Runs the client-restriction and prior-examiner checks for every item and reports in
		/// outChanged the ones either check touched. Both results are stored before combining, so
		/// both checks always run even when the first one already found something.
		/// </summary>
		public static void CheckForPriorExaminerRestrictions(ConnMgr inConnMgr, List<ScheduledPolygraph> inSchPolys, List<ScheduledPolygraph> outChanged)
		{
			if(inSchPolys == null || inSchPolys.Count == 0)
			{
				return;
			}

			// The look-back period comes from the server setting TESTDATE_LIMIT_MONTHS, defaulting
			// to 6; with 6 months, tests dated before today minus six months are ignored.
			int months		= int.Parse(inConnMgr.GetServerValue("TESTDATE_LIMIT_MONTHS", "6", false));
			DateTime tBack	= System.DateTime.Today.AddMonths(-1 * months);

			// One Query is shared by all items and closed after the loop.
			Query q = new Query(inConnMgr, false);

			foreach(ScheduledPolygraph schPoly in inSchPolys)
			{
				bool changed1		= schPoly.FindClientRestrictions(inConnMgr);
				bool changed2		= schPoly.CheckForPriorExaminerRestrictions(tBack, q);
				bool anyChanges		= (changed1 || changed2);

				if(anyChanges && outChanged != null)
				{
					outChanged.Add(schPoly);
				}
			}

			q.Close();
		}

		/// <summary>
		/// Finds the examiners of this examinee's earlier, non-rescheduled test series under the
		/// same poly authorization within the date limit, excluding this item's own series. It adds
		/// each new examiner to the PriorExaminer lists and returns true when at least one prior
		/// examiner was found.
		/// </summary>
		public bool CheckForPriorExaminerRestrictions(DateTime testDateLim, Query q)
		{
			// A schedule without an examinee or without the restrict flag never gains prior
			// examiners from this check.
			if(this.mEmployeeKey == null)
			{
				return false;
			}

			if(!this.RestrictPriorExaminer)
			{
				return false;
			}

			string sql = "SELECT FK_Examiner, users.PK_Index AS UserKey, users.FullName AS ExaminerName "
							+ " FROM testseries"
							+ " INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index"
							+ " AND testresults.ParentTest IS NULL"
							+ " INNER JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index"
							+ " INNER JOIN users ON users.PK_Index=testexaminers.FK_Users"
							+ " LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index"
							+ " WHERE testseries.PK_Index<>@FK_TestSeries"
							+ " AND testseries.FK_Employees=@FK_Employees"
							+ " AND testseries.FK_PolyAuths=@FK_PolyAuths"
							+ " AND (testseries.Locked & @Locked)=0"
							+ " AND sch_polygraph.Status<>@SchStatus"
							+ " AND testresults.TestDate>=@TestDateLim ORDER BY TestDate DESC";

			q.Reset(sql);
			q.AddInputParameter("@FK_TestSeries",	this.mTestSeriesKey);
			q.AddInputParameter("@FK_Employees",	this.mEmployeeKey);
			q.AddInputParameter("@FK_PolyAuths",	this.mPolyAuthKey);
			// Series whose Locked bits overlap this mask are excluded by the bitwise test in the
			// WHERE clause.
			q.AddInputParameter("@Locked",			38);
			q.AddInputParameter("@SchStatus",		Tests.ESchPolyStatus.eRescheduled);
			q.AddInputParameter("@TestDateLim",		testDateLim);
			DataTable dt							= q.Run();

			// Rows are newest first, so only the most recent row's examiner is tested for null
			// before accepting the result.
			if(dt.Rows.Count == 0 || dt.Rows[0].IsNull("FK_Examiner"))
			{
				return false;
			}

			if(this.PriorExaminer == null)
			{
				// The three lists run in parallel: index i in each holds the same examiner's key,
				// name and user key, so they must always be created and extended together.
				this.PriorExaminer			= new List<PrimaryKey>();
				this.PriorExaminerName		= new List<string>();
				this.PriorExaminerUserKey	= new List<PrimaryKey>();
			}

			foreach(DataRow row in dt.Rows)
			{
				PrimaryKey key = new PrimaryKey(row, "FK_Examiner");

				// Duplicate examiners across several earlier tests are added once.
				if(!this.PriorExaminer.Contains(key))
				{
					this.PriorExaminer.Add(key);
					this.PriorExaminerName.Add(row["ExaminerName"] as string);
					this.PriorExaminerUserKey.Add(new PrimaryKey(row, "UserKey"));
				}
			}

			return true;
		}

		/// <summary>
		/// Looks up a restriction matching this item's date, client, poly authorization and
		/// location, and adds its examiner to the prior-examiner lists the same way. It returns
		/// true whenever a restriction exists, even if its examiner was already listed.
		/// </summary>
		private bool FindClientRestrictions(ConnMgr inConnMgr)
		{
			Restriction rest = Restriction.GetRestriction(inConnMgr, this.DateTime, null, null, this.ClientKey, null,this.PolyAuthKey, this.LocationKey);

			if(rest == null) return false;

			if(this.PriorExaminer == null)
			{
				this.PriorExaminer			= new List<PrimaryKey>();
				this.PriorExaminerName		= new List<string>();
				this.PriorExaminerUserKey	= new List<PrimaryKey>();
			}

			if(!this.PriorExaminer.Contains(rest.ExaminerKey))
			{
				this.PriorExaminer.Add(rest.ExaminerKey);
				this.PriorExaminerName.Add(rest.ExaminerName);
				this.PriorExaminerUserKey.Add(rest.UserKey);
			}

			return true;
		}

		/// <summary>
		/// A non-null override is stored, marks the item as using an override fee and sets Changed.
		/// Without an override the fee is cleared and derived from who pays.
		/// </summary>
		public void ComputeFee(decimal? inOverride)
		{
			if(inOverride != null)
			{
				// The update also runs when the override equals the current fee but the
				// eOverrideFee flag is already set, which sets Changed again.
				if((this.mFee != inOverride) || ((this.SchOptions & PolyScheduler.EOptions.eOverrideFee) != 0))
				{
					this.mFee					= inOverride;
					this.SchOptions				|= PolyScheduler.EOptions.eOverrideFee;
					this.Changed				= true;
				}

				return;
			}

			this.mFee = null;

			// Example: PaymentBy eClient with a copay of 25 and eWaiveCopay clear gives a fee of
			// 25; eExaminee uses the self-pay amount; any other payer leaves the fee null.
			switch(this.mPaymentBy)
			{
				case Contract.EPaymentBy.eClient:
					if((this.mSchOptions & PolyScheduler.EOptions.eWaiveCopay) == 0)
					{
						this.mFee		= this.mFee_Copay;
                    }

					break;

				case Contract.EPaymentBy.eExaminee:
					this.mFee							= this.mFee_SelfPay;
					break;
			}
		}

		/// <summary>
		/// Builds the cell texts for the current display format and sets row color and icon.
		/// inFlags may be null; inConnMgr must not be, because it supplies the current user and
		/// permissions.
		/// </summary>
		public void UpdateItems(List<Badges.ALFlags> inFlags, ConnMgr inConnMgr)
		{
			string[] items = null;

			switch(mDisplayFormat)
			{
				case EDisplayFormat.eScheduleWindow:
						items = new string[] {mLastName,
															mFirstName,
															mPhoneNum == null ? "" : PhoneNumFilter.Format(mPhoneNum),
															$"{mDateTime.ToShortDateString()} {mDateTime:HH:mm}",
															mExaminerName,
															mTestTypeName,
															mClientName,
															mLang.Name,
															mLocationName ?? ""};
						SetItems(items);

						// IndianRed means the logged-in user is one of the restricted prior
						// examiners; Orange means the assigned examiner is one. The user match
						// takes priority.
						if(this.RestrictPriorExaminer)
						{
							if(this.PriorExaminer != null)
							{
								if(this.PriorExaminerUserKey.Contains(inConnMgr.UserKey))
								{
									this.BackColor				= Color.IndianRed;
								}
								else if(this.PriorExaminer.Contains(this.mExaminerKey))
								{
									this.BackColor				= Color.Orange;
								}
							}
						}
					break;

				case EDisplayFormat.ePolygraphWindow:
						string sched;
						// Open appointments show their time, for example 14:30 becomes "14:30
						// Scheduled"; other statuses use Tests.Status text.
						if(mStatus == Tests.ESchPolyStatus.eOpen)
						{
							sched = $"{mDateTime:HH:mm} Scheduled";
						}
						else
						{
							sched = Tests.Status(mStatus);
						}

						// For cancelled appointments the comments follow the status text, joined
						// by " - ".
						if(mStatus == Tests.ESchPolyStatus.eCancelled)
						{
							sched += " - " + mComments;
						}

                        // The payment column starts with the station, is emptied for voided or
                        // cancelled entries, and is replaced by payment text when a fee is set.
                        string pay = mStation == null ? "" : "Station " + mStation;
						if(mStatus == Tests.ESchPolyStatus.eVoided || mStatus == Tests.ESchPolyStatus.eCancelled)
						{
							pay = "";
						}
						else if(mFee != null)
						{
							if(mPaymentKey == null)
							{
								// C0 formats the fee as currency with no decimals; a zero fee
								// shows just "Payment".
								pay = mFee == 0 ? "Payment" : $"Payment {mFee:C0}";
							}
							else
							{
								pay = "Paid";
							}
						}

						Color? backColor = null;
						Color? foreColor = null;
						if(this.RestrictPriorExaminer)
						{
							if(this.PriorExaminer != null)
							{
								string names		= "";

								int index			= 0;
								// Joins the prior examiner names with ", ", for example two names
								// become "first, second", and appends them after the localized
								// "Restricted" label.
								PriorExaminerName.ForEach((string n) =>
									{
										names			+= (index++ == 0 ? "" : ", ") + n;
									}
								);
								
								pay					= (pay.Length == 0 ? $"{PolygraphsLocalization.s_Restricted} ({names})" : $"{pay}, {PolygraphsLocalization.s_Restricted} ({names})"); ;

								if(this.PriorExaminerUserKey.Contains(inConnMgr.UserKey))
								{
									backColor				= Color.IndianRed;
								}
								else if(this.PriorExaminer.Contains(this.mExaminerKey))
								{
									backColor				= Color.Orange;
								}
							}
						}

						// For users holding the examiner permission, an appointment in English or
						// Spanish that the user lacks permission for turns the row IndianRed and
						// adds the language name to the payment column.
						if(inConnMgr.CheckPermission(Permissions.kPolygraphExaminer))
						{
							if(this.mLang.Lang == CLang.ELang.eEnglish)
							{
								if(!inConnMgr.CheckPermission(Permissions.kPolygraphEnglish, inConnMgr.UserKey))
								{
                                    backColor = Color.IndianRed;
                                    string lang = "English";
									pay		= pay.Length == 0 ? lang : pay + ", " + lang;
								}
							}
							else if(this.mLang.Lang == CLang.ELang.eSpanish)
							{
								if(!inConnMgr.CheckPermission(Permissions.kPolygraphSpanish, inConnMgr.UserKey))
								{
                                    backColor = Color.IndianRed;
                                    string lang = "Spanish";
									pay		= pay.Length == 0 ? lang : pay + ", " +  lang;
								}
							}
						}

						string client	= string.Format("{0}, {1} {2}", mLastName, mFirstName, mPTSC);
						string testType = mEAC == null ? mTestTypeName : string.Format("{0} {1}", mEAC, mTestTypeName);
						bool hasFlag	= false;
						items = new string[] {"",
											mDateTime.ToShortDateString(),
											client,
											testType,
											mClientName,
											sched,
											pay,
											mExaminerName ?? "",
											mLang.Name,
											this.mHasDocs ? "# " + mComments : mComments,
											mLocationName ?? "",
											ScheduleOnePolygraph.BuildContactList(mTestContacts),
											Badges.ALFlags.ComputeFlagText(mFlags, inFlags, ref hasFlag, ref backColor, ref foreColor),
											mScheduledBy,
											mContractor ?? ""};
						SetItems(items);

						if(backColor != null)
						{
							this.BackColor	= backColor.Value;
						}

						if(foreColor != null)
						{
							this.ForeColor	= foreColor.Value;
						}

						// Icon priority: any active flag, then an unpaid positive fee, then the
						// EyeDetect or VerifEye test type; otherwise no icon.
						if(hasFlag)
						{
							ImageIndex = 0;
						}
						else if(this.mFee != null && this.mFee > 0 && this.mPaymentKey == null)
						{
							ImageIndex = 4;
						}
						else if(this.mTestType == Tests.ETestTypes.eEyeDetect)
						{
							ImageIndex = 9;
						}
						else if(this.mTestType == Tests.ETestTypes.eVerifEye)
						{
							ImageIndex = 10;
						}
						else
						{
							ImageIndex = -1;
						}

					break;

				default:
						items = new string[] {"Unrecognized Format"};
					break;
			}
		}

		/// <summary>
		/// Write-only; the new layout takes effect only on the next UpdateItems call.
		/// </summary>
		public EDisplayFormat DisplayFormat
		{
			set {mDisplayFormat = value;}
		}

		public CLang	Language
		{
			get {return mLang;}
			set {mLang = value;}
		}

		public bool Rescheduled { get; set; }

		public bool RescheduledExaminer { get; set; }
		
		public PrimaryKey EmployeeKey
		{
			get {return mEmployeeKey;}
			set {mEmployeeKey = value;}
		}
		/// <summary>
		/// Moving the appointment marks it both changed and rescheduled; assigning the same value
		/// does nothing.
		/// </summary>
		public DateTime DateTime
		{
			get {return mDateTime;}
			set
			{
				if(mDateTime != value)
				{
					mDateTime = value;
					Changed = true;
					Rescheduled = true;
				}
			}
		}
		public DateTime Date
		{
			get { return mDateTime.Date; }
			set	{
						// Keeps the time of day: setting the date to the 5th on an item at 3rd
						// 09:00 gives 5th 09:00.
						DateTime newDT = value.Date + mDateTime.TimeOfDay;
						if (mDateTime != newDT)
						{
							mDateTime = newDT;
							Changed = true;
							Rescheduled = true;
						}
					}
		}
		public TimeSpan Time
		{
			get { return mDateTime.TimeOfDay; }
			set	{
						// Keeps the date: setting 14:00 on an item at 3rd 09:00 gives 3rd 14:00.
						DateTime newDT = mDateTime.Date + value;
						if (mDateTime != newDT)
						{
							mDateTime = newDT;
							Changed = true;
							Rescheduled = true;
						}
					}
		}
		public PrimaryKey TestTypeKey
		{
			get {return mTestTypeKey;}
			set
			{
				if(mTestTypeKey != value)
				{
					mTestTypeKey = value;
					Changed = true;
					Rescheduled = true;
				}
			}
		}
		public string TestTypeName
		{
			get {return mTestTypeName;}
			set {mTestTypeName = value;}
		}
		public Tests.ETestTypes TestType
		{
			get {return mTestType;}
			set {mTestType = value;}
		}
		/// <summary>
		/// Changing the test series marks the item changed but not rescheduled.
		/// </summary>
		public PrimaryKey TestSeriesKey
		{
			get {return mTestSeriesKey;}
			set
			{
				if(mTestSeriesKey != value)
				{
					mTestSeriesKey = value;
					Changed = true;
				}
			}
		}
		public PrimaryKey ClientKey
		{
			get {return mClientKey;}
			set
			{
				if(mClientKey != value)
				{
					mClientKey = value;
					Changed = true;
					Rescheduled = true;
				}
			}
		}
		public PrimaryKey Division
		{
			get { return mDivision; }
			set 
			{
				if (mDivision != value)
				{
					mDivision = value;
					Changed = true;
					Rescheduled = true;
				}
			}
		}
		public PrimaryKey PolyAuthKey
		{
			get {return mPolyAuthKey;}
			set
			{
				if(mPolyAuthKey != value)
				{
					mPolyAuthKey = value;
					Changed = true;
				}
			}
		}
		public PrimaryKey LocationKey
		{
			get {return mLocationKey;}
			set
			{
				if(mLocationKey != value)
				{
					mLocationKey = value;
					Changed = true;
					// The old location name no longer matches the new key, so it is cleared.
					mLocationName = null;
					Rescheduled = true;
				}
			}
		}
		public string LocationName
		{
			get {return mLocationName;}
			set {mLocationName = value;}
		}
		public string Contractor
		{
			get {return mContractor;}
			set {mContractor = value;}
		}
		public List<TestContacts.SContact> TestContacts
		{
			get {return mTestContacts;}
			set {mTestContacts = value;}
		}
		public uint Flags
		{
			get {return mFlags;}
			set {mFlags = value;}
		}
		public string ScheduledBy
		{
			get {return mScheduledBy;}
			set {mScheduledBy = value;}
		}
		public string ClientName
		{
			get {return mClientName;}
			set {mClientName = value;}
		}
		public PrimaryKey ExaminerKey
		{
			get {return mExaminerKey;}
			set
			{
				// A change sets RescheduledExaminer rather than Rescheduled, keeping examiner
				// reassignment distinct from a date or client move.
				if((this.mExaminerKey == null && value != null) || (this.mExaminerKey != null && value == null) || (this.mExaminerKey != value))
				{
					this.mExaminerKey	= value;
					Changed				= true;
					RescheduledExaminer	= true;
				}
			}
		}
		public string	ExaminerName
		{
			get {return mExaminerName;}
			set	{mExaminerName = value;	}
		}

		public string		FirstName
		{
			get {return mFirstName;}
			set
			{
				if(mFirstName == value)
				{
					return;
				}
				mFirstName = value;
				Changed = true;
			}
		}
		public string		LastName
		{
			get {return mLastName;}

			set
			{
				if(mLastName == value)
				{
					return;
				}
				mLastName = value;
				Changed = true;
			}
		}
		public string		PhoneNum
		{
			get {return mPhoneNum;}

			set
			{
				if(mPhoneNum == value)
				{
					return;
				}
				mPhoneNum = value;
				Changed = true;
			}
		}
		public PrimaryKey	CountryCodeKey
		{
			get {return mCountryCodeKey;}

			set
			{
				if(mCountryCodeKey == value)
				{
					return;
				}
				mCountryCodeKey = value;
				Changed = true;
			}
		}
		public CountryCode	CountryCode
		{
			get {return mCountryCode;}

			set
			{
				if(mCountryCode == value) return;
				mCountryCode = value;
				// Keeps the key in step with the object; assigning null clears both.
				mCountryCodeKey = value?.Key;
				Changed = true;
			}
		}
		public string		EmailAddr
		{
			get {return mEmailAddr;}

			set
			{
				if(mEmailAddr == value)
				{
					return;
				}

				mEmailAddr = value;
				Changed = true;
			}
		}
		public string		Comments
		{
			get
			{
				
				return mComments;
			}

			set
			{
				if(mComments == value)
				{
					return;
				}

				mComments = value;
				Changed = true;
			}
		}
		public PolyScheduler.EOptions SchOptions
		{
			get {return mSchOptions;}

			set {mSchOptions = value;}
		}
		public string	OverrideExternalTestID
		{
			get {return mOverrideExternalTestID;}

			set
			{
				// Sets Changed on every assignment, even when the value is unchanged.
				mOverrideExternalTestID	= value;
				Changed					= true;
			}
		}

		public string		PTSC
		{
			get {return mPTSC;}

			set {mPTSC = value;}
		}

		public string		EAC
		{
			get {return mEAC;}
			set {mEAC = value;}
		}

		public bool HasStation
		{
			get { return mStation != null; }
		}
		public string Station
		{
			get {return mStation;}

			set
			{
				if(mStation == value) return;
				mStation = value;
				Changed = true;
			}
		}
		public Tests.ESchPolyStatus CurStatus
		{
			get {return mStatus;}

			set {mStatus = value;}
		}
		public Contract.EPaymentBy PaymentBy
		{
			get {return mPaymentBy;}
			set {mPaymentBy = value;}
		}
		public PrimaryKey PaymentKey
		{
			get {return mPaymentKey;}

			set {mPaymentKey = value;}
		}

		public decimal? Fee
		{
			get {return mFee;}
		}

		public bool RestrictPriorExaminer { get; set; }

		public List<PrimaryKey> PriorExaminer { get; set; }
		public List<string> PriorExaminerName { get; set; }
		public List<PrimaryKey> PriorExaminerUserKey { get; set; }

		#region Cache
		/// <summary>
		/// A process-wide list of resolved scheduler names keyed by owner type and key, so rows
		/// from the same scheduler share one database lookup. Find is a linear search; both methods
		/// lock the list.
		/// </summary>
		class ScheduledByCache
		{
			static List<ScheduledByCache> mScheduledByCache = new List<ScheduledByCache>();

			public PrimaryKey.EOwner	Owner {get; set;}
			public PrimaryKey			OwnerKey {get; set;}
			public string				Name {get; set;}

			public static string Find(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
			{
				if(mScheduledByCache == null) return null;

				lock(mScheduledByCache)
				{
					foreach(ScheduledByCache by in mScheduledByCache)
					{
						if(by.Owner == inOwner && by.OwnerKey == inOwnerKey) return by.Name;
					}
				}

				return null;
			}

			public static void Add(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inName)
			{
				if(mScheduledByCache == null)
				{
					mScheduledByCache = new List<ScheduledByCache>();
				}

				ScheduledByCache by = new ScheduledByCache()
					{
						Owner = inOwner,
						OwnerKey = inOwnerKey,
						Name = inName
					};

				lock(mScheduledByCache)
				{
					mScheduledByCache.Add(by);
				}
			}
		}
		#endregion Cache

		/// <summary>
		/// Stores the payment, saves it first if it has no key yet and this schedule already has
		/// one, then copies its key and saves the schedule so the link is persisted.
		/// </summary>
		public void SetPayment(ConnMgr inConnMgr, PaymentInfo inPayment)
		{
			mPayment = inPayment;

			if(mPayment.PaymentKey == null && this.Key != null)
			{
				mPayment.Save(inConnMgr);
			}

			mPaymentKey = inPayment.PaymentKey;
			ScheduleOnePolygraph.DoSave(inConnMgr, this);
		}

		/// <summary>
		/// Returns null when no payment is linked; otherwise loads the payment once and reuses it
		/// on later calls.
		/// </summary>
		public PaymentInfo GetPayment(ConnMgr inConnMgr)
		{
			if(mPaymentKey == null)
			{
				return null;
			}

			if(mPayment != null)
			{
				return mPayment;
			}

			mPayment = new PaymentInfo(inConnMgr, mPaymentKey);
			return mPayment;
		}

		/// <summary>
		/// Matches the two layouts built in UpdateItems; any other value produces a single
		/// "Unrecognized Format" cell.
		/// </summary>
		public enum EDisplayFormat
		{
			eScheduleWindow,
			ePolygraphWindow
		}
	}
}
