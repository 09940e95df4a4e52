/*
 * Holds one effective-dated set of billing and wage rates, break rules, sick and PTO settings and
 * holiday-work flags for an owner, plus lists of benefits, vacations, shift differentials and
 * holidays. Each setting is nullable, and null means "not set here": the public getter then asks
 * mHigher, which may ask its own mHigher, so a rate only needs to store the values it overrides.
 * The row constructor converts one DataRow through the Extract helpers, then runs one query per
 * child list keyed on mPayRatesKey, and finally clears the dirty flag. The underscore setters,
 * BillingOptions and Add/Remove raise Changed, while the underscore-prefixed properties pair each
 * local value with the inherited one in a ValueTag.
 */
using System;
using System.Collections;
using System.Data;

namespace HQ
{
	public class PayRate
	{
		#region Variables

		/// <summary>
		/// Dirty flag: raised by every underscore setter, the BillingOptions setter and each
		/// Add/Remove, and cleared as the row constructor's last step; the EffDate setter leaves it
		/// alone.
		/// </summary>
		public bool mChanged;

		public PrimaryKey mPayRatesKey;
		public DateTime mEffDate;

		public string mName;

		/// <summary>
		/// Consulted by every inheriting getter when the local field is null; both constructors
		/// start it null, so until other code links a higher rate, the getters return only local
		/// values.
		/// </summary>
		public PayRate mHigher;
		public PayRate mLower;

		/// <summary>
		/// Taken from the caller in both constructors, never read from the row.
		/// </summary>
		public PrimaryKey.EOwner mOwner;
		public PrimaryKey mOwnerKey;
		

		/// <summary>
		/// In this group and the W group below, null means "inherit from mHigher"; mBillingOptions
		/// alone is non-nullable and has no inheriting getter.
		/// </summary>
		public decimal? mBBaseRate; 
		public bool? mBUseOTRate;
		public decimal? mBOTRate;
		public bool? mBUseHolRate;
		public decimal? mBHolRate;
		public Billing.EBillingOptions mBillingOptions;
		
		public decimal? mWBaseRate;
		public bool?   mWUseOTRate;
		public decimal? mWOTRate;
		public bool? mWUseHolRate;
		public decimal? mWHolRate;

		public bool? mUseGenBreaks;
		public int? mGenBreaksQty;
		public int? mGenBreaksDur;
		public bool? mGenBreaksPay;
		public bool? mGenBreaksBill;
		
		public bool? mUseMealBreaks;
    	public int? mMealBreaksQty;
		public int? mMealBreaksDur;
		public bool? mMealBreaksPay;
		public bool? mMealBreaksBill;
        

        public bool? mUsePTO;
		/// <summary>
		/// Kept as float rather than decimal, matching ExtractFloat, which unboxes the column as a
		/// float.
		/// </summary>
		public float? mSickHours;
		public int? mSickPeriod;
		
		public bool? mHolWorkBefore;
		public bool? mHolWorkAfter;

		/// <summary>
		/// Each list holds HQ.Scheduling LVI_ items of one kind; the Load methods replace the list
		/// object wholesale rather than appending to it.
		/// </summary>
		public ArrayList mBenefits;
		public ArrayList mVacations;
		public ArrayList mShiftDiffs;
		public ArrayList mHolidays;

		#endregion
		#region Construction

		/// <summary>
		/// Builds an unsaved rate: no key and no child queries, with empty lists and every setting
		/// null, so once mHigher is linked, every value comes from it; mChanged keeps its default
		/// false.
		/// </summary>
		public PayRate(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inName, DateTime inEffDate)
		{
			mPayRatesKey = null;
			mEffDate = inEffDate;
			
			mHigher = null;
			mLower = null;

			mOwner = inOwner;   
			mOwnerKey = inOwnerKey;
			mName = inName;

			mBenefits = new ArrayList();
			mVacations = new ArrayList();
			mShiftDiffs = new ArrayList();
			mHolidays = new ArrayList();
		}
		/// <summary>
		/// The row must carry EffDate, OwnerName, BillingOptions and every setting column read
		/// below, and inConnMgr is used right away for the four child queries.
		/// </summary>
		public PayRate(ConnMgr inConnMgr, DataRow inRow, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			mPayRatesKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
			// A direct cast, so a null EffDate throws instead of yielding a default date.
			mEffDate = (DateTime) inRow["EffDate"];
			
			mHigher = null;
			mLower = null;

			mOwner = inOwner;
			mOwnerKey = inOwnerKey;
            // "as string" gives null for a DBNull name instead of throwing.
            mName = inRow["OwnerName"] as string;

			mBBaseRate = ExtractDecimal(inRow, "BBaseRate");
			mBUseOTRate = ExtractBool(inRow, "BUseOvertimeRate");
			mBOTRate = ExtractDecimal(inRow, "BOTRate");
			mBUseHolRate = ExtractBool(inRow, "BUseHolidayRate");
			mBHolRate = ExtractDecimal(inRow, "BHolRate");
			// The boxed column must hold a long to unbox, and there is no IsNull check, so a null
			// BillingOptions throws.
			mBillingOptions = (Billing.EBillingOptions)(long) inRow["BillingOptions"];

			mWBaseRate = ExtractDecimal(inRow, "WBaseRate");
			mWUseOTRate = ExtractBool(inRow, "WUseOvertimeRate");
			mWOTRate = ExtractDecimal(inRow, "WOTRate");
			mWUseHolRate = ExtractBool(inRow, "WUseHolidayRate");
			mWHolRate = ExtractDecimal(inRow, "WHolRate");

			mUseGenBreaks  = ExtractBool(inRow, "UseGeneralBreaks");
	 		mGenBreaksQty = ExtractInt(inRow, "GenBreaksQty");
	 		mGenBreaksDur = ExtractInt(inRow, "GenBreaksDur");
	 		mGenBreaksPay = ExtractBool(inRow, "GenBreaksPay");
			mGenBreaksBill = ExtractBool(inRow, "GenBreaksBill");
			
	 		mUseMealBreaks = ExtractBool(inRow, "UseMealBreaks");
	 		mMealBreaksQty = ExtractInt(inRow, "MealBreaksQty");
	 		mMealBreaksDur = ExtractInt(inRow, "MealBreaksDur");
	 		mMealBreaksPay = ExtractBool(inRow, "MealBreaksPay");
			mMealBreaksBill = ExtractBool(inRow, "MealBreaksBill");
			
			mUsePTO = ExtractBool(inRow, "UsePTO");
			mSickHours = ExtractFloat(inRow, "SickHours");
			mSickPeriod = ExtractInt(inRow, "SickPeriod");

			mHolWorkBefore = ExtractBool(inRow, "HolWorkBefore");
			mHolWorkAfter = ExtractBool(inRow, "HolWorkAfter");

			// These run after mPayRatesKey is assigned, because each load filters on it; each one
			// swaps out the empty list that field initialisation would otherwise leave null.
			LoadBenefits(inConnMgr);
			LoadHolidays(inConnMgr);
			LoadVacations(inConnMgr);
			LoadShiftDiffs(inConnMgr);
			

			// Cleared last, so the values just loaded do not count as an edit.
			mChanged = false;
		}

		#endregion
		#region Properties

		public bool Changed
		{ 
			get{ return mChanged;  } 
			set{ mChanged = value; }
		}
		
		#endregion
		#region DatabaseSpecific

		/// <summary>
		/// Unboxes the column as a float, then widens it to decimal; a column stored as a different
		/// boxed type throws. Example: a stored 12.5f becomes 12.5m, and conversion from float
		/// keeps at most about seven significant digits.
		/// </summary>
		protected static decimal? ExtractDecimal(DataRow inRow, string inField)
		{
			if (inRow.IsNull(inField))
				return null;
			else
				return (decimal) (float) inRow[inField];
		}
		protected static float? ExtractFloat(DataRow inRow, string inField)
		{
			if (inRow.IsNull(inField))
				return null;
			else
				return (float) inRow[inField];
		}
		/// <summary>
		/// The boxed value must be exactly an int; null becomes a null int? rather than zero.
		/// </summary>
		protected static int? ExtractInt(DataRow inRow, string inField)
		{
			if (inRow.IsNull(inField))
				return null;
			else
				return (int) inRow[inField];
		}
		/// <summary>
		/// Flags are stored as bytes: 0 gives false, and any other value, such as 1 or 2, gives
		/// true; DBNull gives null, which means "inherit".
		/// </summary>
		protected static bool? ExtractBool(DataRow inRow, string inField)
		{
			if (inRow.IsNull(inField))
				return null;
			else
				return ((byte) inRow[inField] != 0);
		}

		#endregion

		#region Building

		public DateTime EffDate
		{ 
			get { return mEffDate; } 
			set { mEffDate = value; } 
		}
		
		/// <summary>
		/// Each setting is written through a method like this one and read through a get-only
		/// property; passing null removes the local override, so the property falls back to mHigher
		/// again.
		/// </summary>
		public void BBaseRate_(decimal? inValue)
		{
			mBBaseRate = inValue;
			Changed = true;
		}
		/// <summary>
		/// Pairs the raw local value (null when not overridden) with what mHigher resolves through
		/// its whole chain, or null when there is no higher rate, so a caller can show both the
		/// override and the inherited value.
		/// </summary>
		public ValueTag _BBaseRate
		{
			get { return new ValueTag<decimal?>(mBBaseRate, (mHigher == null ? null : mHigher.BBaseRate)); }
		}		
		/// <summary>
		/// Walks up the chain until a non-null value or the top rate. Example: this rate null,
		/// mHigher null, its higher 15.00 gives 15.00; if every level is null, the top returns
		/// null. The getters below all follow this pattern.
		/// </summary>
		public decimal? BBaseRate
		{
			get
			{
				if (mBBaseRate != null || mHigher == null)
					return mBBaseRate;
				else
					return mHigher.BBaseRate;				
			}
		}

		public void BUseOTRate_(bool? inValue)
		{
			mBUseOTRate = inValue;
			Changed = true;
		}
		public ValueTag _BUseOTRate
		{
			get{ return new ValueTag<bool?>(mBUseOTRate, (mHigher == null ? null : mHigher.BUseOTRate));}
		}			
		public bool? BUseOTRate
		{
			get
			{
				if (mBUseOTRate != null || mHigher == null)
					return mBUseOTRate;
				else
					return mHigher.BUseOTRate;				
			}
		}

		public void BOTRate_(decimal? inValue)
		{
			mBOTRate = inValue;
			Changed = true;
		}
		public ValueTag _BOTRate
		{
			get { return new ValueTag<decimal?>(mBOTRate, (mHigher == null ? null : mHigher.BOTRate)); }
		}		
		public decimal? BOTRate
		{
			get
			{
				if (mBOTRate != null || mHigher == null)
					return mBOTRate;
				else
					return mHigher.BOTRate;				
			}
		}

		public void BUseHolRate_(bool? inValue)
		{
			mBUseHolRate = inValue;
			Changed = true;
		}
		public ValueTag _BUseHolRate
		{
			get { return new ValueTag<bool?>(mBUseHolRate, (mHigher == null ? null : mHigher.BUseHolRate)); }
		}		
		public bool? BUseHolRate
		{
			get
			{
				if (mBUseHolRate != null || mHigher == null)
					return mBUseHolRate;
				else
					return mHigher.BUseHolRate;				
			}
		}
		
		public void BHolRate_(decimal? inValue)
		{
			mBHolRate = inValue;
			Changed = true;
		}
		public ValueTag _BHolRate
		{
			get{ return new ValueTag<decimal?>(mBHolRate, (mHigher == null ? null : mHigher.BHolRate)); }
		}		
		public decimal? BHolRate
		{
			get
			{
				if (mBHolRate != null || mHigher == null)
					return mBHolRate;
				else
					return mHigher.BHolRate;				
			}
		}

		/// <summary>
		/// Unlike the nullable settings, this is stored and returned locally only, with no fallback
		/// to mHigher.
		/// </summary>
		public Billing.EBillingOptions BillingOptions
		{
			get { return mBillingOptions; }
			set { mBillingOptions = value; Changed = true; }
		}


		
		public void WBaseRate_(decimal? inValue)
		{
			mWBaseRate = inValue;
			Changed = true;
		}
		public ValueTag _WBaseRate
		{
			get { return new ValueTag<decimal?>(mWBaseRate, (mHigher == null ? null : mHigher.WBaseRate)); }
		}		
		public decimal? WBaseRate
		{
			get
			{
				if (mWBaseRate != null || mHigher == null)
					return mWBaseRate;
				else
					return mHigher.WBaseRate;				
			}
		}

		public void WUseOTRate_(bool? inValue)
		{
			mWUseOTRate = inValue;
			Changed = true;
		}
		public ValueTag _WUseOTRate
		{
			get{ return new ValueTag<bool?>(mWUseOTRate, (mHigher == null ? null : mHigher.WUseOTRate));}
		}			
		public bool? WUseOTRate
		{
			get
			{
				if (mWUseOTRate != null || mHigher == null)
					return mWUseOTRate;
				else
					return mHigher.WUseOTRate;				
			}
		}

		public void WOTRate_(decimal? inValue)
		{
			mWOTRate = inValue;
			Changed = true;
		}
		public ValueTag _WOTRate
		{
			get { return new ValueTag<decimal?>(mWOTRate, (mHigher == null ? null : mHigher.WOTRate)); }
		}		
		public decimal? WOTRate
		{
			get
			{
				if (mWOTRate != null || mHigher == null)
					return mWOTRate;
				else
					return mHigher.WOTRate;				
			}
		}

		public void WUseHolRate_(bool? inValue)
		{
			mWUseHolRate = inValue;
			Changed = true;
		}
		public ValueTag _WUseHolRate
		{
			get { return new ValueTag<bool?>(mWUseHolRate, (mHigher == null ? null : mHigher.WUseHolRate)); }
		}		
		public bool? WUseHolRate
		{
			get
			{
				if (mWUseHolRate != null || mHigher == null)
					return mWUseHolRate;
				else
					return mHigher.WUseHolRate;				
			}
		}
		
		public void WHolRate_(decimal? inValue)
		{
			mWHolRate = inValue;
			Changed = true;
		}
		public ValueTag _WHolRate
		{
			get{ return new ValueTag<decimal?>(mWHolRate, (mHigher == null ? null : mHigher.WHolRate)); }
		}		
		public decimal? WHolRate
		{
			get
			{
				if (mWHolRate != null || mHigher == null)
					return mWHolRate;
				else
					return mHigher.WHolRate;				
			}
		}

		
		public void UseGenBreaks_(bool? inValue)
		{
			mUseGenBreaks = inValue;
			Changed = true;
		}
		public ValueTag _UseGenBreaks
		{
			get { return new ValueTag<bool?>(mUseGenBreaks, (mHigher == null ? null : mHigher.UseGenBreaks)); }
		}				
		public bool? UseGenBreaks
		{
			get
			{
				if (mUseGenBreaks != null || mHigher == null)
					return mUseGenBreaks;
				else
					return mHigher.UseGenBreaks;				
			}
		}

		public void GenBreaksQty_(int? inValue)
		{
			mGenBreaksQty = inValue;
			Changed = true;
		}
		public ValueTag _GenBreaksQty
		{
			get{ return new ValueTag<int?>(mGenBreaksQty, (mHigher == null ? null : mHigher.GenBreaksQty)); }
		}				
		public int? GenBreaksQty
		{
			get
			{
				if (mGenBreaksQty != null || mHigher == null)
					return mGenBreaksQty;
				else
					return mHigher.GenBreaksQty;				
			}
		}

		public void GenBreaksDur_(int? inValue)
		{
			mGenBreaksDur = inValue;
			Changed = true;
		}
		public ValueTag _GenBreaksDur
		{
			get { return new ValueTag<int?>(mGenBreaksDur, (mHigher == null ? null : mHigher.GenBreaksDur)); }
		}				
		public int? GenBreaksDur
		{
			get
			{
				if (mGenBreaksDur != null || mHigher == null)
					return mGenBreaksDur;
				else
					return mHigher.GenBreaksDur;				
			}
		}

		public void GenBreaksPay_(bool? inValue)
		{
			mGenBreaksPay = inValue;
			Changed = true;
		}
		public ValueTag _GenBreaksPay
		{
			get { return new ValueTag<bool?>(mGenBreaksPay, (mHigher == null ? null : mHigher.GenBreaksPay)); }
		}				
		public bool? GenBreaksPay
		{
			get
			{
				if (mGenBreaksPay != null || mHigher == null)
					return mGenBreaksPay;
				else
					return mHigher.GenBreaksPay;				
			}
		}

		public void GenBreaksBill_(bool? inValue)
		{
			mGenBreaksBill = inValue;
			Changed = true;
		}
		public ValueTag _GenBreaksBill
		{
			get { return new ValueTag<bool?>(mGenBreaksBill, (mHigher == null ? null : mHigher.GenBreaksBill)); }
		}				
		public bool? GenBreaksBill
		{
			get
			{
				if (mGenBreaksBill != null || mHigher == null)
					return mGenBreaksBill;
				else
					return mHigher.GenBreaksBill;				
			}
		}

		
		public void UseMealBreaks_(bool? inValue)
		{
			mUseMealBreaks = inValue;
			Changed = true;
		}
		public ValueTag _UseMealBreaks
		{
			get { return new ValueTag<bool?>(mUseMealBreaks, (mHigher == null ? null : mHigher.UseMealBreaks)); }
		}		
		public bool? UseMealBreaks
		{
			get
			{
				if (mUseMealBreaks != null || mHigher == null)
					return mUseMealBreaks;
				else
					return mHigher.UseMealBreaks;				
			}
		}

		public void MealBreaksQty_(int? inValue)
		{
			mMealBreaksQty = inValue;
			Changed = true;
		}
		public ValueTag _MealBreaksQty
		{
			get { return new ValueTag<int?>(mMealBreaksQty, (mHigher == null ? null : mHigher.MealBreaksQty)); }
		}		
		public int? MealBreaksQty
		{
			get
			{
				if (mMealBreaksQty != null || mHigher == null)
					return mMealBreaksQty;
				else
					return mHigher.MealBreaksQty;				
			}
		}

		public void MealBreaksDur_(int? inValue)
		{
			mMealBreaksDur = inValue;
			Changed = true;
		}
		public ValueTag _MealBreaksDur
		{
			get { return new ValueTag<int?>(mMealBreaksDur, (mHigher == null ? null : mHigher.MealBreaksDur)); }
		}		
		public int? MealBreaksDur
		{
			get
			{
				if (mMealBreaksDur != null || mHigher == null)
					return mMealBreaksDur;
				else
					return mHigher.MealBreaksDur;				
			}
		}

		public void MealBreaksPay_(bool? inValue)
		{
			mMealBreaksPay = inValue;
			Changed = true;
		}
		public ValueTag _MealBreaksPay
		{
			get { return new ValueTag<bool?>(mMealBreaksPay, (mHigher == null ? null : mHigher.MealBreaksPay)); }
		}		
		public bool? MealBreaksPay
		{
			get
			{
				if (mMealBreaksPay != null || mHigher == null)
					return mMealBreaksPay;
				else
					return mHigher.MealBreaksPay;				
			}
		}

		public void MealBreaksBill_(bool? inValue)
		{
			mMealBreaksBill = inValue;
			Changed = true;
		}
		public ValueTag _MealBreaksBill
		{
			get { return new ValueTag<bool?>(mMealBreaksBill, (mHigher == null ? null : mHigher.MealBreaksBill)); }
		}		
		public bool? MealBreaksBill
		{
			get
			{
				if (mMealBreaksBill != null || mHigher == null)
					return mMealBreaksBill;
				else
					return mHigher.MealBreaksBill;				
			}
		}
		
		
		public void SickHours_(float? inValue)
		{
			mSickHours = inValue;
			Changed = true;
		}
		public ValueTag _SickHours
		{
			get { return new ValueTag<float?>(mSickHours, (mHigher == null ? null : mHigher.SickHours)); }
		}		
		public float? SickHours
		{
			get
			{
				if (mSickHours != null || mHigher == null)
					return mSickHours;
				else
					return mHigher.SickHours;				
			}
		}

		public void SickPeriod_(int? inValue)
		{
			mSickPeriod = inValue;
			Changed = true;
		}
		public ValueTag _SickPeriod
		{
			get { return new ValueTag<int?>(mSickPeriod, (mHigher == null ? null : mHigher.SickPeriod)); }
		}		
		public int? SickPeriod
		{
			get
			{
				if (mSickPeriod != null || mHigher == null)
					return mSickPeriod;
				else
					return mHigher.SickPeriod;				
			}
		}

		public void UsePTO_(bool? inValue)
		{
			mUsePTO = inValue;
			Changed = true;
		}
		public ValueTag _UsePTO
		{
			get { return new ValueTag<bool?>(mUsePTO, (mHigher == null ? null : mHigher.UsePTO)); }
		}		
		public bool? UsePTO
		{
			get
			{
				if (mUsePTO != null || mHigher == null)
					return mUsePTO;
				else
					return mHigher.UsePTO;				
			}
		}

		
		public void HolWorkBefore_(bool? inValue)
		{
			mHolWorkBefore = inValue;
			Changed = true;
		}
		public ValueTag _HolWorkBefore
		{
			get{ return new ValueTag<bool?>(mHolWorkBefore, (mHigher == null ? null : mHigher.HolWorkBefore)); }
		}		
		public bool? HolWorkBefore
		{
			get
			{
				if (mHolWorkBefore != null || mHigher == null)
					return mHolWorkBefore;
				else
					return mHigher.HolWorkBefore;				
			}
		}

		public void HolWorkAfter_(bool? inValue)
		{
			mHolWorkAfter = inValue;
			Changed = true;
		}
		public ValueTag _HolWorkAfter
		{
			get{ return new ValueTag<bool?>(mHolWorkAfter, (mHigher == null ? null : mHigher.HolWorkAfter)); }
		}		
		public bool? HolWorkAfter
		{
			get
			{
				if (mHolWorkAfter != null || mHigher == null)
					return mHolWorkAfter;
				else
					return mHigher.HolWorkAfter;				
			}
		}


		/// <summary>
		/// Appends to the live list and marks the rate changed; duplicates are not checked.
		/// </summary>
		public void Add(HQ.Scheduling.LVI_Benefits inValue)
		{
			mBenefits.Add(inValue);
			Changed = true;
		}
		/// <summary>
		/// The item stays in the list and is only flagged Deleted, so readers of Benefits must skip
		/// flagged entries; an item that was never added is still flagged and still raises Changed.
		/// </summary>
		public void Remove(HQ.Scheduling.LVI_Benefits inValue)
		{
			inValue.Deleted = true;
			Changed = true;
		}
		/// <summary>
		/// Returns the list itself, so edits made through it do not raise Changed.
		/// </summary>
		public ArrayList Benefits
		{
			get{ return mBenefits; }
		}

		
		public void Add(HQ.Scheduling.LVI_Holidays inValue)
		{
			mHolidays.Add(inValue);
			Changed = true;
		}
		public void Remove(HQ.Scheduling.LVI_Holidays inValue)
		{
			inValue.Deleted = true;
			Changed = true;
		}
		public ArrayList Holidays
		{
			get{ return mHolidays; }
		}

		
		public void Add(HQ.Scheduling.LVI_ShiftDiffs inValue)
		{
			mShiftDiffs.Add(inValue);
			Changed = true;
		}
		public void Remove(HQ.Scheduling.LVI_ShiftDiffs inValue)
		{
			inValue.Deleted = true;
			Changed = true;
		}
		public ArrayList ShiftDiffs
		{
			get{ return mShiftDiffs; }
		}


		public void Add(HQ.Scheduling.LVI_Vacations inValue)
		{
			mVacations.Add(inValue);
			Changed = true;
		}
		public void Remove(HQ.Scheduling.LVI_Vacations inValue)
		{
			inValue.Deleted = true;
			Changed = true;
		}
		public ArrayList Vacations
		{
			get{ return mVacations; }
		}

		/// <summary>
		/// Loads this rate's benefit rows, sorted by Name, into a new list presized to the row
		/// count; one LVI item is built per row, and the rows are read from the returned DataTable
		/// after the query is closed.
		/// </summary>
		protected void LoadBenefits(ConnMgr inConnMgr)
		{	
			string sql = "SELECT * FROM sch_benefits WHERE FK_PayRates=@FK_PayRates ORDER BY Name";
			Query query = new Query(inConnMgr, sql, "sch_benefits", false);
			mPayRatesKey.AddWhereParms(query, "@FK_PayRates");
			DataTable dt = query.Run();
			query.Close();

			mBenefits = new ArrayList(dt.Rows.Count);

			foreach (DataRow row in dt.Rows)
			{
				HQ.Scheduling.LVI_Benefits lvi = new HQ.Scheduling.LVI_Benefits(row);
				mBenefits.Add(lvi);
			}
		}
		/// <summary>
		/// Same steps as LoadBenefits, but for vacation rows ordered by Years.
		/// </summary>
		protected void LoadVacations(ConnMgr inConnMgr)
		{	
			string sql = "SELECT * FROM sch_vacations WHERE FK_PayRates=@FK_PayRates ORDER BY Years";
			Query query = new Query(inConnMgr, sql, "sch_vacations", false);
			mPayRatesKey.AddWhereParms(query, "@FK_PayRates");
			DataTable dt = query.Run();
			query.Close();

			mVacations = new ArrayList(dt.Rows.Count);

			foreach (DataRow row in dt.Rows)
			{
				HQ.Scheduling.LVI_Vacations lvi = new HQ.Scheduling.LVI_Vacations(row);
				mVacations.Add(lvi);
			}
		}
		/// <summary>
		/// Same steps for shift differential rows, ordered by StartTime.
		/// </summary>
		protected void LoadShiftDiffs(ConnMgr inConnMgr)
		{	
			string sql = "SELECT * FROM sch_shiftdiffs WHERE FK_PayRates=@FK_PayRates ORDER BY StartTime";
			Query query = new Query(inConnMgr, sql, "sch_shiftdiffs", false);
			mPayRatesKey.AddWhereParms(query, "@FK_PayRates");
			DataTable dt = query.Run();
			query.Close();

			mShiftDiffs = new ArrayList(dt.Rows.Count);

			foreach (DataRow row in dt.Rows)
			{
				HQ.Scheduling.LVI_ShiftDiffs lvi = new HQ.Scheduling.LVI_ShiftDiffs(row);
				mShiftDiffs.Add(lvi);
			}
		}
		protected void LoadHolidays(ConnMgr inConnMgr)
		{	
			// Joins each sch_holidays row to its holidays row through FK_Holidays so the row
			// carries the holiday's Name, which is also the sort key.
			string sql = @"SELECT sch_holidays.*, holidays.Name 
				FROM sch_holidays INNER JOIN holidays 
				ON sch_holidays.FK_Holidays=holidays.PK_Index
				WHERE FK_PayRates=@FK_PayRates ORDER BY holidays.Name";

			Query query = new Query(inConnMgr, sql, "sch_holidays", false);
			mPayRatesKey.AddWhereParms(query, "@FK_PayRates");
			DataTable dt = query.Run();
			// Closed before the loop; the loop reads only the DataTable that Run returned.
			query.Close();

			mHolidays = new ArrayList(dt.Rows.Count);

			foreach (DataRow row in dt.Rows)
			{
				HQ.Scheduling.LVI_Holidays lvi = new HQ.Scheduling.LVI_Holidays(row);
				mHolidays.Add(lvi);
			}
		}
		#endregion


	}
}
