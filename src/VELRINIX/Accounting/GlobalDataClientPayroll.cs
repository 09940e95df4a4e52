/*
 * Loads one employee's share of a payroll from the database, keeps that employee's payroll line
 * items in date order, and works out what they are owed across a two-week period.
 * PREmployee.LoadEmployee builds the employee from a joined payroll_users row, then loads examiner
 * keys and line items. LoadLineItems reads the stored items, links corrections to their originals,
 * tallies hours and exams, and ends in ComputeTotalPay. ComputeTotalPay splits pay into two weeks,
 * applies a per-week floor and a reserve deduction, and writes TotalPay back only when it changed.
 * PRLineItem and its subclasses read, write and display individual payroll_lineitems rows, and
 * CreateExamLineItem adds exam items subject to duplicate checks and weekly hold limits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ.Accounting
{
	//***************************************************************************
	// PREmployee
	//***************************************************************************
	public class PREmployee : PKListItem
	{
		//***************************************************************************
		public enum EStatus
		{
			/// <summary>
			/// Values are read from and written to payroll_users.Status as integers. The
			/// constructor casts the stored Int32 straight to this enum, so a stored number outside
			/// these three still loads but gets no background color from UpdateItems.
			/// </summary>
			Open = 0,
			Closed = 10,
			Hidden = 90,
		}

		//***************************************************************************
		public string Name {get;set;}
		public EStatus Status {get;set;}

		/// <summary>
		/// The PRUserKey identifies the payroll_users row that Save updates, while UserKey is what
		/// line items and examiner lookups are filtered by.
		/// </summary>
		public PrimaryKey PRUserKey {get;set;}          // Key to payroll_users record
		public PrimaryKey UserKey {get;set;}            // Key to user record
		public PrimaryKey EmployeeKey {get;set;}        // Key to employee record

		public Employee.ESalaryType SalaryType { get; set; }
		public Employee.EPayrollType PayrollType { get; set; }

		/// <summary>
		/// ComputeTotalPay compares its freshly computed figure against this value and calls Save
		/// only when the two differ.
		/// </summary>
		public decimal TotalPay {get;set;}				// This is always what is in the database

        /// <summary>
        /// These are tallied by LoadLineItems from Hours items that are not voided, corrected or
        /// withheld. HoursRate comes from employees.SalaryRate and is what new hourly items are
        /// priced at.
        /// </summary>
        public decimal Hours { get; set; }
		public decimal HoursPay { get; set; }
        public decimal HoursRate { get; set; }

		/// <summary>
		/// These exam settings come from the employees row and are zero when the column is null.
		/// ComputeTotalPay raises each week to at least ExamFloor and subtracts ExamReserve *
		/// ExamRate once from the two-week sum.
		/// </summary>
		public decimal ExamReserve { get; set; }
		public decimal ExamFloor { get; set; }
		public decimal ExamRate { get; set; }
		public int ExamHold { get; set; }

		/// <summary>
		/// These are accumulated by LoadLineItems over non-voided, non-corrected Polygraph items,
		/// starting from zero at construction. Exams counts withheld items too, ExamTotal sums only
		/// unwithheld Pay, and ExamGross sums Value wherever it is set.
		/// </summary>
		public int Exams { get; set; }
		public decimal ExamTotal { get; set; }
		public decimal ExamGross { get; set; }

		/// <summary>
		/// Index 0 is pay dated up to six days after the period start, and index 1 is the rest.
		/// Both are rebuilt from scratch by ComputeTotalPay.
		/// </summary>
		public decimal[] WeeklyPay = new decimal[2];

        /// <summary>
        /// This is null until LoadExistingLineItems runs. It is loaded in EntryDate order, and Add
        /// keeps that order when inserting.
        /// </summary>
        public List<PRLineItem> LineItems { get; set; }

        /// <summary>
        /// These are testexaminers primary keys linked to this user or employee. The list is null
        /// until LoadExaminerRecords runs, and CreateExamLineItem loads it on demand.
        /// </summary>
        public List<PrimaryKey> ExaminerKeys { get; set; }

        /// <summary>
        /// Both are set by LoadLineItems. mPeriodStart is the anchor ComputeTotalPay uses to split
        /// the two weeks.
        /// </summary>
        private DateTime mPeriodStart;
        private DateTime mPeriodEnd;

		//***************************************************************************
		public static PREmployee LoadEmployee( ConnMgr inConnMgr, PrimaryKey inUserKey, PrimaryKey inPayrollKey )
		{
			// The user and employee tables are left-joined, so a payroll user with no employee
			// record still returns a row. The inner join to payrolls supplies the PeriodStart and
			// PeriodEnd used to load line items.
			string sSQL = "SELECT payroll_users.PK_Index AS PRUserKey, users.PK_Index, FullName,FK_Employees, FirstName, LastName, Salary, SalaryRate, SalaryType," +
							"ExamReserve, ExamRate, ExamHold, TotalPay, payroll_users.Status," +
							"ExamFloor, PeriodStart, PeriodEnd " +
						"FROM payroll_users " +
							"LEFT JOIN users ON payroll_users.FK_Users=users.PK_Index " +
							"LEFT JOIN employees ON employees.PK_Index=users.FK_Employees " +
							"INNER JOIN payrolls ON payrolls.PK_Index=payroll_users.FK_Payrolls " +
						"WHERE payroll_users.FK_Payrolls=@FK_Payrolls AND payroll_users.FK_Users=@UserKey " ;

			Query query = new Query( inConnMgr, sSQL, "users" );
			query.AddInputParameter("@FK_Payrolls", inPayrollKey );
			query.AddInputParameter("@UserKey", inUserKey );
			DataTable table = query.Run();
			query.Close();

			// A missing payroll_users row for this user and payroll gives null. If several rows
			// match, only the first is used.
			if ( table.Rows.Count == 0 )
				return null;

			DataRow row = table.Rows[0];
            PREmployee emp = new PREmployee(row);

            // Examiner keys are loaded before line items. LoadLineItems finishes by calling
            // ComputeTotalPay, so loading an employee can write a corrected TotalPay back to the
            // database.
            emp.LoadExaminerRecords(inConnMgr);
            // The period dates are cast without a null check, so the payroll row must have both
            // set.
            emp.LoadLineItems(inConnMgr, inPayrollKey, (DateTime)row["PeriodStart"], (DateTime)row["PeriodEnd"]);
 
			return emp;
		}
		//***************************************************************************
        public PREmployee( DataRow row ) : base( null as PrimaryKey)
        {
			// PRUserKey is read from its alias so that it is not confused with users.PK_Index,
			// which the SELECT also returns.
			PRUserKey = new PrimaryKey( row, "PRUserKey", PrimaryKey.EOwner.eUnknown );
            UserKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
            TotalPay = (decimal)row["TotalPay"];
			Status = (EStatus)(Int32)row["Status"];

            // If there is not an employee record, use the info populated from the user record
            if (row.IsNull("FK_Employees"))
                Name = row["FullName"] as string;
            else
            {
                // If there is an employee record, ignore the user column for name. 
                // We use the user record to track login attempts, etc.
                EmployeeKey = new PrimaryKey(row, "FK_Employees", PrimaryKey.EOwner.eUnknown);
                // The object + string concatenation turns a DBNull first or last name into an
                // empty string rather than throwing.
                Name = (string)(row["FirstName"] + " " + row["LastName"]);
                // SalaryRate and the three exam columns are single-precision floats in the row, so
                // each is unboxed as float before converting to decimal. A null SalaryRate leaves
                // HoursRate at zero.
                if (!row.IsNull("SalaryRate"))
                    HoursRate = (decimal)(float)row["SalaryRate"];
                // Both columns are bytes. Note that PayrollType is taken from the Salary column.
                SalaryType = (Employee.ESalaryType)(byte)row["SalaryType"];
                PayrollType = (Employee.EPayrollType)(byte)row["Salary"];
				ExamReserve = row.IsNull("ExamReserve") ? 0.0m : (decimal)(float)row["ExamReserve"];
				ExamFloor = row.IsNull("ExamFloor") ? 0.0m : (decimal)(float)row["ExamFloor"];
				ExamRate = row.IsNull("ExamRate") ? 0.0m : (decimal)(float)row["ExamRate"];
                // ExamHold is unboxed as Int16 with no null check, so the column must hold a value
                // whenever there is an employee record.
                ExamHold = (Int16)row["ExamHold"];
            }
            // At this point Exams and Hours are still zero, so the pay columns stay blank until
            // line items are loaded and ComputeTotalPay refreshes the row.
            UpdateItems();
        }
        //***************************************************************************
        public override void UpdateItems()
        {
			// Pay columns are left blank, not shown as $0.00, when the employee has neither exams
			// nor hours, even if the floor makes TotalPay nonzero. For example, with a floor of
			// 100 and no items, TotalPay becomes 200 but the row shows blanks.
			string sHoursStr = (Exams == 0 && Hours == 0 ) ? "" : TotalPay.ToString("C2");
			string sWeek1Str = (Exams == 0 && Hours == 0 ) ? "" : WeeklyPay[0].ToString("C2");
			string sWeek2Str = (Exams == 0 && Hours == 0 ) ? "" : WeeklyPay[1].ToString("C2");

			// The columns are an empty first column, the name, the two-week total, week one and
			// week two. "C2" uses the current culture's currency format.
			string[] saSubItems = new string[]
						{ 
							"",
							Name,
							sHoursStr,
							sWeek1Str,
							sWeek2Str,
						};

			SetItems(saSubItems);

			// There is no default case, so an unrecognised status keeps whatever BackColor the
			// item already had.
			switch (Status)
			{
			case EStatus.Open:		BackColor = System.Drawing.Color.White; break;
			case EStatus.Closed:	BackColor = System.Drawing.Color.LightBlue; break;
			case EStatus.Hidden:	BackColor = System.Drawing.Color.LightGray; break;
			}
        }
        //***************************************************************************
        public void ComputeTotalPay( ConnMgr inConnMgr )
        {
			// Items dated on or before start + 6 days fall in week one. For example, if the period
			// starts Sunday the 1st, periodMid is Saturday the 7th at midnight, so an item dated
			// the 7th is week one and one dated the 8th is week two.
			DateTime periodMid = mPeriodStart.AddDays( 6 ); // add six because the database stores only the date portions of the dates, not the time

			// Tally the number of exams and compute the individual weekly total
			WeeklyPay[0] = 0.0m;
			WeeklyPay[1] = 0.0m;
            // Every record type counts here, including manual and hourly items alongside exams.
            // Voided, corrected and withheld items contribute nothing.
            foreach (PRLineItem lineItem in LineItems)
            {
				if( lineItem.Status.HasFlag( PRLineItem.EStatus.Voided ) ||
					lineItem.Status.HasFlag( PRLineItem.EStatus.Corrected ) ||
					lineItem.Status.HasFlag( PRLineItem.EStatus.Withheld ) )
					continue;

				if (lineItem.Date <= periodMid)
					WeeklyPay[0] += lineItem.Pay;
				else
					WeeklyPay[1] += lineItem.Pay;
            }

			// Factor in the minimum pay floor
			if( WeeklyPay[0] < ExamFloor )
				WeeklyPay[0] = ExamFloor;
			if (WeeklyPay[1] < ExamFloor)
				WeeklyPay[1] = ExamFloor;

			// Each week is raised to ExamFloor independently, then the reserve is taken off the
			// sum and clamped at zero. For example, weeks of 80 and 250 with floor 100, reserve 2
			// and rate 25 give 100 + 250 = 350, minus 50, for 300.
			decimal totalPay = WeeklyPay[0] + WeeklyPay[1];
            totalPay -= ExamReserve * ExamRate;
            if (totalPay < 0.0m)
                totalPay = 0.0m;

			// Writing only on a change means reloading an already consistent payroll issues no
			// UPDATE.
			if( totalPay != TotalPay )
			{
				TotalPay = totalPay;
				Save( inConnMgr );
			}

			// The list row is refreshed in every case, so new weekly figures show even when
			// TotalPay was unchanged.
			UpdateItems();
        }
		//***************************************************************************
        public void LoadExaminerRecords( ConnMgr inConnMgr )
        {
            // Any previously loaded list is replaced, not appended to.
            ExaminerKeys = new List<PrimaryKey>();

            // An examiner row linked to either the login user or the employee record counts as one
            // of this person's examiner identities.
            string sSQL = "SELECT PK_Index FROM testexaminers WHERE FK_Users=@FK_Users OR FK_Employees=@FK_Employees";

            Query query = new Query( inConnMgr, sSQL, "testexaminers" );
            query.AddInputParameter("@FK_Users", this.UserKey );
            query.AddInputParameter("@FK_Employees", this.EmployeeKey );
            DataTable table = query.Run();
            query.Close();

            foreach (DataRow row in table.Rows)
            {
                PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown); // owner is unimportant, as we are going to use it in an IN clause
                ExaminerKeys.Add(key);
            }
        }
		//***************************************************************************
        public void LoadLineItems( ConnMgr inConnMgr, PrimaryKey inPayrollKey, DateTime inPeriodStart, DateTime inPeriodEnd )
        {
            // The period bounds are stored first because ComputeTotalPay, called at the end,
            // splits the weeks from mPeriodStart.
            mPeriodStart = inPeriodStart;
            mPeriodEnd = inPeriodEnd;

            LoadExistingLineItems(inConnMgr, inPayrollKey);

			// Tally the number of exams and compute the individual weekly total
            foreach (PRLineItem lineItem in LineItems)
            {
                // Do not count voided, corrected items, as they are not valid line items
                if (!lineItem.Status.HasFlag(PRLineItem.EStatus.Voided) && !lineItem.Status.HasFlag(PRLineItem.EStatus.Corrected))
                {
                    switch (lineItem.RecordType)
                    {
                    case PRLineItem.ERecordType.Hours:
						if( lineItem.Status.HasFlag( PRLineItem.EStatus.Withheld ) )
							continue;; // hours are never withheld, so flag is either unset, or it is set because the record has been voided or corrected.
                        // An hourly item with a null Value adds zero hours but still adds its Pay.
                        Hours += lineItem.Value ?? 0.0m;
                        HoursPay += lineItem.Pay;
                        break;
					// A withheld exam still counts toward Exams but adds nothing to ExamTotal.
					// ExamGross ignores the withheld flag and adds Value whenever it is present.
					case PRLineItem.ERecordType.Polygraph:
						++Exams;
                        if (!lineItem.Status.HasFlag(PRLineItem.EStatus.Withheld))
                            ExamTotal += lineItem.Pay;
                        if( lineItem.Value != null )
							ExamGross += (Decimal)lineItem.Value;
						break;
					}
                }
            }
            ComputeTotalPay(inConnMgr); // sets the pay's for individual weeks, and verifies that the payroll record agrees with the line items
        }
		//***************************************************************************
        private void LoadExistingLineItems(ConnMgr inConnMgr, PrimaryKey inPayrollKey )
        {
            // Any earlier list is discarded, including items added through Add but not reloaded.
            LineItems = new List<PRLineItem>();

            // The payments join supplies the DepositStatus column that the PRLineItem row
            // constructor reads when FK_Payments is set. ORDER BY EntryDate gives the date order
            // that Add then preserves.
            String sSQL = "SELECT * FROM payroll_lineitems " +
                "LEFT JOIN payments ON payments.PK_Index=payroll_lineitems.FK_Payments " +
                "WHERE FK_Users=@FK_Users AND FK_Payrolls=@FK_Payrolls " +
                "ORDER BY EntryDate";

            Query query = new Query(inConnMgr, sSQL, "payroll_lineitems");
            query.AddInputParameter("@FK_Users", this.UserKey);
            query.AddInputParameter("@FK_Payrolls", inPayrollKey);
            DataTable table = query.Run();
            query.Close();

            foreach (DataRow row in table.Rows)
            {
                PRLineItem lineItem = PRLineItem.CreateFromRow(this, row);
                LineItems.Add(lineItem);
            }

            // Setup runs in a second pass so each item can find its original anywhere in the fully
            // loaded list, including items that come later.
            foreach (PRLineItem lineItem in LineItems)
                lineItem.Setup(inConnMgr, LineItems);
        }
        //***************************************************************************
        public PRLineItem CreateExamLineItem(ConnMgr inConnMgr, PrimaryKey inPayrollKey, PrimaryKey inTestSeriesKey, HQ.App.Logger logger )
        {
            // Line items are loaded on demand here because this method can run without a prior
            // LoadLineItems call.
            logger.Debug($"Creating new line item for payroll {inPayrollKey.Index} and test series {inTestSeriesKey.Index}" );

            // Load all of the line items for this payroll and eployee if they have not been loaded yet
            if (LineItems == null)
                LoadExistingLineItems(inConnMgr, inPayrollKey);

            // Do not recreate a line item for an existing test series (unless the line item was corrected)
            foreach (PRLineItem lineItem in LineItems)
            {
                // An existing item for the same test series blocks creation and is returned
                // instead, unless its Status is exactly Corrected. A Corrected item that also
                // carries other flags still counts as a duplicate.
                if (lineItem.Status != PRLineItem.EStatus.Corrected &&
                    lineItem.RefOwner == PrimaryKey.EOwner.eTestSeries && lineItem.RefKey == inTestSeriesKey)
                {
                    logger.Warning($"Duplicate line item found: {lineItem.Key}; Not creating new line item for test series {inTestSeriesKey}" );
                    return lineItem;
                }
            }   

            // Abort if we if there don't seem to be any examiners for this employee
            if (ExaminerKeys == null)
                LoadExaminerRecords(inConnMgr);
            // With no examiner records, nothing is created and null is returned, so callers must
            // handle a null result.
            if (ExaminerKeys == null || ExaminerKeys.Count == 0)
            {
                logger.Warning("No examiner keys found when creating payroll line item");
                return null;
            }
            PrimaryKey.BuildList(ExaminerKeys, false);

			// This gathers the columns passed to the PRLineItem_Polygraph constructor for one
			// series: the top-level result only (ParentTest IS NULL), test type, tested employee,
			// client via poly_auths and contracts, optional payment and charge, and the examiner's
			// own ExamHold.
			string sSQL = "SELECT testseries.PK_Index, testtypes.Name AS TestTypeName, testtypes.Type AS TestType, testresults.TestDate,employees.FirstName, employees.LastName, clients.Name AS Client, payments.Type AS PaymentType, testseries.FK_Payments," +
				"charges.ChargeAmount, payments.Amount AS PaymentAmount, payments.FeePaid, payments.IsCopay, testseries.PaymentBy, TestExaminer.ExamHold " +
				"FROM testseries " +
				"INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND testresults.ParentTest IS NULL " +
				"INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index " +
                "INNER JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
                "INNER JOIN employees AS TestExaminer ON testexaminers.FK_Employees=TestExaminer.PK_Index " +
                "INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index " +
                "INNER JOIN poly_auths ON poly_auths.PK_Index=testseries.FK_PolyAuths " +
                "INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
                "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                "LEFT JOIN payments ON testseries.FK_Payments=payments.PK_Index " +
                "LEFT JOIN charges ON charges.Reference=testseries.PK_Index AND charges.RefOwner=@RefOwner " +
				"WHERE testseries.PK_Index=@RefKey";

            Query query = new Query(inConnMgr, sSQL, "testseries");
            query.AddInputParameter("@RefKey", inTestSeriesKey);
            query.AddInputParameter("@RefOwner", PrimaryKey.EOwner.eTestSeries);
            DataTable dataTable = query.Run();
            query.Close();

			// The series key must match a row, because Rows[0] is read without a count check.
			DataRow row = dataTable.Rows[0];
			// The CreditCardFee server value, defaulting to ".03", is parsed as a decimal using
			// the current culture's number format.
			decimal creditCardFee = decimal.Parse( inConnMgr.GetServerValue( "CreditCardFee", ".03", false ) );
			PRLineItem_Polygraph li = new PRLineItem_Polygraph( inPayrollKey, this, row, creditCardFee, logger );

			//Holding an exam only works if the exam is from the first day or two of the week. 
			Int16 holdMax = (Int16)row["ExamHold"];

			// Count how many of this week's lineitems are already being held.
			// Count any item, regardless of whether the time is before or after our payment.
			// I.e., if we are processing payroll on Thursday, we want to hold the first two exams performed,
			// even if those two exams were conducted on Tuesday
			if( holdMax > 0 )
			{
				// This start is the Sunday of the new item's own week (DayOfWeek counts from
				// Sunday = 0), not the payroll period start. For example, a Wednesday the 10th
				// gives Sunday the 7th.
				DateTime periodStart = li.Date.AddDays( -(int)li.Date.DayOfWeek );
                foreach (PRLineItem lineItem in LineItems)
				{
					if( lineItem.Date < periodStart )
						continue;

					// Each item from that Sunday onward that carries Withheld and whose Status is
					// not exactly Voided uses up one hold slot. With ExamHold 2 and one already
					// withheld, one slot remains and the new item is withheld; with two already
					// withheld, it is not.
					if( lineItem.Status != PRLineItem.EStatus.Voided &&
						lineItem.Status.HasFlag( PRLineItem.EStatus.Withheld ) )
						--holdMax;
				}
				if( holdMax > 0 )
				{
					logger.Debug($"Holding line item" );
					li.Status |= PRLineItem.EStatus.Withheld;
				}
			}

			// The new item is written to the database first, then placed into the in-memory list
			// at its date position.
			li.Save( inConnMgr );
            Add(li);

			return li;
        }
		//***************************************************************************
        public void Add( PRLineItem li )
        {
			// The new item is inserted before the first item with a strictly later Date, so it
			// goes after existing items with the same date. On an empty list, or when every item
			// is earlier, it is appended. LineItems must already be loaded.
			bool added = false;

			for (int i=0; i<LineItems.Count; ++i)
				if (LineItems[i].Date > li.Date)
				{
					LineItems.Insert(i, li);
					added = true;
					break;
				}

			if (!added)
				LineItems.Add(li);
		}
        //***************************************************************************
        public void Remove( PRLineItem li )
        {
            // This is a no-op when line items were never loaded. Otherwise it removes the first
            // item that List.Remove considers equal.
            if (LineItems == null)
                return;
            LineItems.Remove(li);
        }
        //***************************************************************************
        private void CreateExamLineItems(ConnMgr inConnMgr, PrimaryKey inPayrollKey, DateTime inPeriodStart, DateTime inPeriodEnd, HQ.App.Logger logger )
        {
            // Without examiner keys there is nothing to match test series against.
            if (ExaminerKeys == null || ExaminerKeys.Count == 0)
                return;

            // The key list is spliced into the SQL text as an IN list rather than passed as a
            // parameter.
            string sExaminerKeys = PrimaryKey.BuildList(ExaminerKeys, false);

            // This finds reviewed, non-open test series run by any of this person's examiner
            // records whose top-level TestDate falls in the period. The LEFT JOIN combined with
            // PK_Index IS NULL keeps only series that have no payroll line item yet.
            string sSQL = "SELECT testseries.PK_Index, Locked FROM testseries " +
                        "LEFT JOIN payroll_lineitems ON payroll_lineitems.RefOwner=@RefOwner AND payroll_lineitems.RefKey=testseries.PK_Index " +
                        "INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND testresults.ParentTest IS NULL " +
                        "WHERE ReviewComplete=@ReviewComplete " +
						"AND Locked<>@Open AND (Locked & @Locked)=0 " +
                        "AND testseries.FK_Examiner IN " + sExaminerKeys + " " +
                        "AND TestDate>=@StartDate AND TestDate<=@EndDate " + 
						"AND payroll_lineitems.PK_Index IS NULL " +
                        "ORDER BY TestDate";

            Query query = new Query(inConnMgr, sSQL, "testseries");
            query.AddInputParameter("@RefOwner", PrimaryKey.EOwner.eTestSeries);
            query.AddInputParameter("@ReviewComplete", true);
            query.AddInputParameter("@Open", Tests.ELockStatus.eOpen);
			query.AddInputParameter("@Locked", (int)(Tests.ELockStatus.eNoShow|Tests.ELockStatus.eCancelled|Tests.ELockStatus.eVoided) );
            query.AddInputParameter("@StartDate", inPeriodStart);
            query.AddInputParameter("@EndDate", inPeriodEnd);
            DataTable dataTable = query.Run();
            query.Close();

            foreach (DataRow row in dataTable.Rows)
            {
                Tests.ELockStatus locked = (Tests.ELockStatus)(int)row["Locked"];
                // This repeats in code the lock-mask test the query already applied, so no-show,
                // voided and cancelled series are skipped either way.
                if ((locked & (Tests.ELockStatus.eNoShow | Tests.ELockStatus.eVoided | Tests.ELockStatus.eCancelled)) != 0)
                    continue;
                PrimaryKey seriesKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown); // owner doesn't matter when invoking a query
                // CreateExamLineItem re-checks for duplicates and applies hold limits, and its
                // returned item is not used here.
                CreateExamLineItem(inConnMgr, inPayrollKey, seriesKey, logger);
            }

        }
        //***************************************************************************
        private void CreateHourlyLineItems(ConnMgr inConnMgr, PrimaryKey inPayrollKey, DateTime inPeriodStart, DateTime inPeriodEnd )
        {
            // Hourly items need an employee record, because time clock rows are keyed by employee.
            if (this.EmployeeKey == null)
                return;

            // This selects clock-out events for this employee within the period, each with a
            // ClockIn value from the TCIN alias and the employee's SalaryRate.
            String sSQL = "SELECT timeclock.DateTime AS ClockOut, TCIN.DateTime AS ClockIn, employees.SalaryRate FROM timeclock " +
                            "INNER JOIN timeclock AS TCIN ON TCIN.PK_Index=timeclock.PK_Index " +                        
                            "INNER JOIN employees ON employees.PK_Index=timeclock.FK_Employees " +
                            "WHERE timeclock.FK_Employees=@FK_Employees " + 
                            "AND timeclock.Action=@Action" +
                            " AND timeclock.DateTime>=@StartDate AND timeclock.DateTime<=@EndDate";

            Query query = new Query(inConnMgr, sSQL, "timeclock");
            query.AddInputParameter("@FK_Employees", this.EmployeeKey);
            query.AddInputParameter("@Action", HQ.CallCenter.TimeClock.EAction.eClockOut);
            query.AddInputParameter("@StartDate", inPeriodStart);
            query.AddInputParameter("@EndDate", inPeriodEnd);
            DataTable dataTable = query.Run();
            query.Close();

            // Unlike Add, each item is appended to the end of LineItems and saved immediately.
            // LineItems must be non-null.
            foreach (DataRow row in dataTable.Rows)
            {
                PRLineItem_Hours lineItem = new PRLineItem_Hours(inPayrollKey, this, row);
                LineItems.Add(lineItem);
                lineItem.Save(inConnMgr);
            }
        }
		//***************************************************************************
		public void Save( ConnMgr inConnMgr )
		{
			// Only TotalPay and Status are written, on the payroll_users row identified by
			// PRUserKey.
			string sSQL =
				"UPDATE payroll_users SET TotalPay=@TotalPay, Status=@Status WHERE " + PrimaryKey.WhereClause;

			NonQuery query = new NonQuery( inConnMgr, sSQL );
			PRUserKey.AddWhereParms( query );
			query.AddInputParameter( "@Status", Status );
			query.AddInputParameter( "@TotalPay", TotalPay );
			query.Run();
			query.Close();
		}
        //***************************************************************************
        public bool CanAccept()
        {
            // These statuses are already final; the user cannot change these statuses
            if (Status == PREmployee.EStatus.Closed || Status == PREmployee.EStatus.Hidden)
                return true;

            // Any status other than Open, Closed or Hidden is refused.
            if (Status != PREmployee.EStatus.Open)
                return false;

            // An open employee is accepted only if no line item's Status equals exactly Disputed.
            // A Disputed item that also carries other flags does not block, and LineItems must be
            // loaded.
            foreach (PRLineItem lineItem in LineItems)
            {
                if (lineItem.Status == PRLineItem.EStatus.Disputed)
                    return false;
            }

            return true;
        }
    }

	//***************************************************************************
	// PRLineItem
	//***************************************************************************
    public abstract class PRLineItem : PKListItem
    {
		//***************************************************************************
		[FlagsAttribute]
        protected enum EFlags
        {
            None = 0,
            /// <summary>
            /// When eValueIsCurrency is set, SetItems formats Value as currency instead of a plain
            /// number. These bits share the Flags integer with any other enum passed to SetFlag.
            /// </summary>
            eValueIsCurrency = 1 << 0,
			eStartSubFlags = 1 << 8,
        }

		//***************************************************************************
		public enum ERecordType
		{
			/// <summary>
			/// The values are stored as integers in RecordType: Unknown 0, Manual 1, Hours 2,
			/// Polygraph 3. CreateFromRow returns null for Unknown or any unlisted value.
			/// </summary>
			Unknown = 0,
			Manual,
			Hours,
			Polygraph,
		};

		//***************************************************************************
		[FlagsAttribute]
        public enum EStatus
		{
			/// <summary>
			/// Status is stored as an int and can combine bits, for example Paid | Withheld.
			/// Several checks elsewhere compare with == against a single value rather than testing
			/// a bit.
			/// </summary>
			Open		= 0,
			Paid        = 1 << 0,
			Corrected	= 1 << 1,
			Withheld	= 1 << 2,
			Disputed	= 1 << 3,
			Needs_Correction = 1 << 4,

			DepositRequired = 1 << 10, // New entries are deposit required, not reconciled!
			Reconciled		= 1 << 11,

			Voided			= 1 << 20,

			/// <summary>
			/// This is the union of bits 20, 2 and 3. A Status equal to exactly this union prints
			/// as "UserOptions" in SetItems.
			/// </summary>
			UserOptions = Voided | Withheld | Disputed,
		}

        /// <summary>
        /// This supplies the text shown in the type column by SetItems.
        /// </summary>
        public abstract string LIType { get; }

		public int Flags {get;set;}
        /// <summary>
        /// The value is converted by unboxing to int, so passing an enum whose underlying type is
        /// not int throws InvalidCastException.
        /// </summary>
        protected void SetFlag<T>(T inFlag) where T : Enum
        {
            this.Flags |= (int)(object)inFlag;
        }
        protected void ClearFlag<T>(T inFlag) where T : Enum
        {   
            this.Flags &= ~ (int)(object)inFlag;
        }
        protected bool HasFlag<T>(T inFlag) where T : Enum
        {
            return (Flags & (int)(object)inFlag) != 0;
        }

        public PrimaryKey PayrollKey { get; set; }
        public PREmployee Employee { get; set; }
        public DateTime Date { get; set; } // new name for EntryDate
        /// <summary>
        /// For hourly items this holds the hours worked. A null value shows as a blank column.
        /// </summary>
        public decimal? Value { get; set; }
        public decimal Pay { get; set; }
		public PrimaryKey PaymentKey {get;set;}
		/// <summary>
		/// This is Ignored when the item has no payment, and SetItems then shows no deposit image.
		/// </summary>
		public PaymentInfo.EDepositStatus DepositStatus {get;set;}
		public string Detail {get;set;}
		public string Notes {get;set;}

        public PRLineItem.ERecordType RecordType {get;set;}
        public PRLineItem.EStatus Status {get;set;} // New name of StatusFlags
		public PrimaryKey.EOwner RefOwner {get;set;}
		public PrimaryKey RefKey {get;set;}

		/// <summary>
		/// The key is read from FK_OriginalLineItem, and Setup resolves it into OriginalLineItem.
		/// </summary>
		public PrimaryKey OriginalLineItemKey { get; set; }
		public PRLineItem OriginalLineItem { get; set; }

        //**************************************************************
        protected PRLineItem(PrimaryKey inPayrollKey, PREmployee inEmployee, ERecordType inRecordType ) : base( null as PrimaryKey)
        {
            // This builds a new in-memory item with Status Open that has not yet been saved.
            PayrollKey = inPayrollKey;
            Employee = inEmployee;
            RecordType = inRecordType;
            Status = EStatus.Open;
        }
        //**************************************************************
        protected PRLineItem(PREmployee inEmployee, DataRow inRow) : base(new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown))
        {
	        Employee = inEmployee;

			// RefOwner is read only when RefKey is present, and both stay at their defaults
			// otherwise.
			if (!inRow.IsNull("RefKey"))
			{
				RefOwner = (PrimaryKey.EOwner)(int)inRow["RefOwner"];
				RefKey = new PrimaryKey( inRow, "RefKey", PrimaryKey.EOwner.eUnknown );
			}
            PayrollKey = new PrimaryKey(inRow, "FK_Payrolls", PrimaryKey.EOwner.eUnknown);
            RecordType = (PRLineItem.ERecordType)(int)inRow["RecordType"];
            Status = (EStatus)(int)inRow["Status"];
            Flags = (int)inRow["Flags"];
            Notes = inRow["Notes"] as string;
            Detail = inRow["Detail"] as string;
            Date = (DateTime)inRow["EntryDate"];
            // Pay, Status, Flags, RecordType and EntryDate are unboxed without null checks, so
            // those columns must always hold values.
            Pay = (decimal)inRow["Pay"];
            if (!inRow.IsNull("Value"))
                Value = (decimal)inRow["Value"];
            if (!inRow.IsNull("FK_OriginalLineItem"))
                OriginalLineItemKey = new PrimaryKey(inRow, "FK_OriginalLineItem", PrimaryKey.EOwner.eUnknown);
            // Reading DepositStatus requires the payments join to be part of the row, which
            // LoadExistingLineItems and Create both supply.
            if (inRow.IsNull("FK_Payments"))
                DepositStatus = PaymentInfo.EDepositStatus.Ignored;
            else
            {
                PaymentKey = new PrimaryKey(inRow, "FK_Payments", PrimaryKey.EOwner.eUnknown);
                DepositStatus = (PaymentInfo.EDepositStatus)(int)inRow["DepositStatus"];
            }

            UpdateItems();
        }

		//***************************************************************************
        public void Setup(ConnMgr inConnMgr, List<PRLineItem> inLineItems)
        {
            // Items with no original need no linking.
            if (OriginalLineItemKey == null)
                return;

            foreach (PRLineItem lineItem in inLineItems)
            {
                // The loaded list is searched first, so an original in the same payroll and user
                // shares one object with the list.
                if (lineItem.Key == OriginalLineItemKey)
                {
                    OriginalLineItem = lineItem;
                    break;
                }
            }

            if (OriginalLineItem == null)
            {
                // If the original is not in the list, it is loaded from the database. Create
                // returns null unless exactly one row matches, and it builds the item with no
                // employee, so this item's employee is assigned to it.
                OriginalLineItem = Create(inConnMgr, OriginalLineItemKey);
                if( OriginalLineItem != null )
	                OriginalLineItem.Employee = Employee;
            }
        }
		//***************************************************************************
        public virtual bool Save(ConnMgr inConnMgr)
        {
            // A null Key makes this an insert. Otherwise the same SET list updates the row matched
            // by Key.
            String Sql = Key == null ? "INSERT " : "UPDATE ";

            Sql += "payroll_lineitems SET FK_Payrolls=@FK_Payrolls, FK_Users=@FK_Users,EntryDate=@EntryDate, " +
                "Value=@Value, Pay=@Pay, FK_Payments=@FK_Payments,Status=@Status, RecordType=@RecordType, Flags=@Flags, Notes=@Notes, Detail=@Detail," +
				"RefOwner=@RefOwner, RefKey=@RefKey, FK_OriginalLIneItem=@FK_OriginalLineItem";

            if (Key != null)
                Sql += " WHERE " + PrimaryKey.WhereClause;
                        
            NonQuery query = new NonQuery(inConnMgr, Sql);

            if (Key != null)
                Key.AddWhereParms(query);
            query.AddInputParameter("@FK_Payrolls", this.PayrollKey);
            // FK_Users comes from the owning employee, so Employee must be set before saving.
            query.AddInputParameter("@FK_Users", Employee.UserKey);
            query.AddInputParameter("@EntryDate", Date);
            query.AddInputParameter("@Value", Value);
            query.AddInputParameter("@Pay", Pay);
            query.AddInputParameter("@Flags", Flags);
            query.AddInputParameter("@Status", Status);
            query.AddInputParameter("@RecordType", RecordType);
            query.AddInputParameter("@Notes", Notes);
            query.AddInputParameter("@Detail", Detail);
			query.AddInputParameter( "@RefOwner", RefOwner );
			query.AddInputParameter( "@RefKey", RefKey );
			query.AddInputParameter( "@FK_OriginalLineItem", OriginalLineItemKey );
            query.AddInputParameter("@FK_Payments", PaymentKey);
			query.Run();
			query.Close();

            // The method returns true in every case.
            return true;
        }
		//***************************************************************************
        // Typically, this is the only function that the derived class will have to override
        public override void UpdateItems()
        {
	        // Subclasses that override this can still call SetItems to fill the standard columns.
	        SetItems();
		}
		//***************************************************************************
        protected void SetItems()
        {
			// A [Flags] enum prints combined bits as names separated by commas, so Paid | Withheld
			// shows "Paid, Withheld".
			string status = Status.ToString();
 
            // The columns are an empty first column, date, type, detail, value, pay, status and
            // notes.
            string[] saSubItems = new string[]
						{
							"",
							Date.ToShortDateString(),
							this.LIType,
							this.Detail,
							this.Value == null ? "" : this.HasFlag(EFlags.eValueIsCurrency) ? ((decimal)Value).ToString("C2") : Value.ToString(),
							Pay.ToString("C2"),
							status,
							Notes
						};

			SetItems(saSubItems);

			// The text color takes the first match in this order: Voided, Disputed, Withheld,
			// Paid, Corrected. Paid | Withheld therefore shows orange, and a status holding only
			// DepositRequired or Reconciled keeps its previous ForeColor.
			if( Status == EStatus.Open )
				ForeColor = System.Drawing.Color.Black;
			else if( (Status & EStatus.Voided) != 0 )
				ForeColor = System.Drawing.Color.DarkRed;
			else if( (Status & EStatus.Disputed) != 0 )
				ForeColor = System.Drawing.Color.Red;
			else if( (Status & EStatus.Withheld) != 0 )
				ForeColor = System.Drawing.Color.Orange;
			else if( (Status & EStatus.Paid) != 0 )
				ForeColor = System.Drawing.Color.DarkGreen;
			else if( (Status & EStatus.Corrected) != 0 )
				ForeColor = System.Drawing.Color.Gray;

			// Now set the image for the item. The Disputed status is
			// the highest priority: is the bank has denied a payment, you can't
			// pay the employee anyway, so taking that deposit status away gives the user
			// the correct idea about what needs to be done
			if( (Status & EStatus.Disputed ) != 0 )
				ImageIndex = 0;
			else if( (DepositStatus & PaymentInfo.EDepositStatus.Ignored) == 0 )
			{
				// When the deposit status is tracked, image 1 means the deposit is complete and
				// image 2 means it still needs depositing.
				if( (DepositStatus & PaymentInfo.EDepositStatus.DepositComplete ) != 0 )
					ImageIndex = 1;
				else // needs to be deposited
					ImageIndex = 2;
			}
			else
				ImageIndex = -1; // we don't care about DD for this line item. Either 5 star or paid in cash etc.
        }
		//***************************************************************************
        public static PRLineItem Create(ConnMgr inConnMgr, PrimaryKey inKey)
        {
            // The key condition is qualified with the table name because the joined payments table
            // has its own PK_Index.
            string sSQL = "SELECT * FROM payroll_lineitems " +
                "LEFT JOIN payments ON payments.PK_Index=payroll_lineitems.FK_Payments " +
                "WHERE " + PrimaryKey.WhereClauseForTable("payroll_lineitems");

            Query query = new Query(inConnMgr, sSQL, "payroll_lineitems");
            inKey.AddWhereParms(query);
            DataTable table = query.Run();
            query.Close();

            // Zero rows or more than one row both give null.
            if (table.Rows.Count != 1)
                return null;

            // The item is built with no employee, and callers such as Setup assign one afterwards.
            return CreateFromRow(null, table.Rows[0]);
        }
		//***************************************************************************
        public static PRLineItem CreateFromRow(PREmployee inEmployee, DataRow inRow)
        {
			PRLineItem lineItem = null;

            // The record type decides which subclass parses the row.
            PRLineItem.ERecordType rt = (PRLineItem.ERecordType)(int)inRow["RecordType"];
            switch (rt)
            {
			case ERecordType.Hours:
                lineItem = new PRLineItem_Hours(inEmployee, inRow);
                break;

			case ERecordType.Manual:
                lineItem = new PRLineItem_Manual(inEmployee, inRow);
                break;

			case ERecordType.Polygraph:
                lineItem = new PRLineItem_Polygraph(inEmployee, inRow);
				break;

			case ERecordType.Unknown:
			default:
                return null;
			}

			return lineItem;
		}
    }
	//***************************************************************************
	// PRLineItem_Manual
	//***************************************************************************
    public class PRLineItem_Manual : PRLineItem
    {
		//***************************************************************************
        public PRLineItem_Manual(PrimaryKey inPayrollKey, PREmployee inEmployee, DataRow inRow ) : base( inPayrollKey, inEmployee, ERecordType.Manual )
        {
            UpdateItems();
        }
		//***************************************************************************
        public PRLineItem_Manual(PREmployee inEmployee, DataRow inRow) : base(inEmployee, inRow)
        {
        }
        /// <summary>
        /// The type column shows "Manual" for these items.
        /// </summary>
        public override string LIType
        {
            get { return "Manual"; }
        }
    }
	//***************************************************************************
	// PRLineItem_Hours
	//***************************************************************************
    public class PRLineItem_Hours : PRLineItem
    {
		//***************************************************************************
        public PRLineItem_Hours(PrimaryKey inPayrollKey, PREmployee inEmployee, DataRow inRow ) : base( inPayrollKey, inEmployee, ERecordType.Hours )
        {
            // The clock-out time becomes the item's date, which decides which payroll week
            // ComputeTotalPay puts it in.
            Date = (DateTime)inRow["ClockOut"];

            // Only the time of day is used, so a shift that crosses midnight yields a negative
            // span.
            TimeSpan timeIn = ((DateTime)inRow["ClockIn"]).TimeOfDay;
            TimeSpan timeOut = ((DateTime)inRow["Clockout"]).TimeOfDay;

            // For example, in at 09:00 and out at 17:30 gives Detail "0900- 1730" and Value 8.5.
            Detail = (string)(timeIn.ToString("hhmm") + "- " + timeOut.ToString("hhmm"));
            Value = (decimal)(timeOut - timeIn).TotalHours;
            // Pay uses the employee's HoursRate rather than the row's SalaryRate. At a rate of 20,
            // the 8.5-hour example gives 170.
            Pay = Employee.HoursRate * (decimal)Value;
            UpdateItems();
        }
        //***************************************************************************
        public PRLineItem_Hours(PREmployee inEmployee, DataRow inRow) : base(inEmployee, inRow)
        {
        }
        /// <summary>
        /// The type column shows "Hours" for these items.
        /// </summary>
        public override string LIType
        {
            get { return "Hours"; }
        }
    }
}
