/*
 * Keeps payroll periods and exam pay entries in step with the lifecycle of test series.
 * CreatePayroll, ClosePayroll, OpenPayroll and GetCurrentPayrollKey manage payroll periods and
 * their enrolled users. The server value CURRENT_PAYROLL_KEY records the default period.
 * ExamReviewed and ExamVoided find a series' examiner and its newest uncorrected line item. They
 * then add a new item or correct the old one through AddPayrollEntryForTestSeries, which reverses
 * entries held in payrolls that are no longer open.
 */
using System;
using System.Data;

namespace HQ.Accounting
{
    internal class PRSupport
    {
        /// <summary>
        /// Returns null unless exactly one payroll_users row matches this user within this payroll.
        /// </summary>
        protected static PREmployee GetEmployee(ConnMgr inConnMgr, PrimaryKey inUserKey, PrimaryKey inPayrollKey)
        {
            string getEmployee = "SELECT payroll_users.PK_Index AS PRUserKey, users.PK_Index, FullName,FK_Employees, FirstName, LastName, Salary, SalaryRate, SalaryType," +
                "ExamReserve, ExamRate, ExamFloor, ExamHold, TotalPay, payroll_users.Status " +
                "FROM payroll_users LEFT JOIN users ON payroll_users.FK_Users=users.PK_Index " +
                "LEFT JOIN employees ON employees.PK_Index=users.FK_Employees " +
                "WHERE users.PK_Index=@PK_Index AND FK_Payrolls=@FK_Payrolls";
            Query query = new Query(inConnMgr, getEmployee, "users");
            query.AddInputParameter("@PK_Index", inUserKey);
            query.AddInputParameter("@FK_Payrolls", inPayrollKey);
            DataTable t = query.Run();
            query.Close();
            if (t.Rows.Count != 1)
            {
                return null;
            }
            return new PREmployee(t.Rows[0]);
        }

        /// <summary>
        /// Ordering by PK_Index descending makes row 0 the newest item, and the Status mask skips
        /// items already flagged Corrected. The employee is loaded from the row's own user and
        /// payroll, so it can belong to an older period. Record types other than Hours, Manual and
        /// Polygraph return null.
        /// </summary>
        protected static PRLineItem GetPayrollEntryForTestSeries(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
        {
            string getLines =
                "SELECT payroll_lineitems.*, payments.DepositStatus " +
                "FROM payroll_lineitems LEFT JOIN payments ON payments.PK_Index=payroll_lineitems.FK_Payments " +
                "WHERE RefOwner=@RefOwner AND RefKey=@RefKey " +
                "AND (Status & @Status)=0 " +
                "ORDER BY PK_Index DESC";
            Query getQuery = new Query(inConnMgr, getLines, "payroll_lineitems");
            getQuery.AddInputParameter("@RefOwner", PrimaryKey.EOwner.eTestSeries);
            getQuery.AddInputParameter("@RefKey", inTestSeriesKey);
            getQuery.AddInputParameter("@Status", PRLineItem.EStatus.Corrected);

            DataTable t = getQuery.Run();
            getQuery.Close();
            if (t.Rows.Count == 0)
            {
                return null;
            }

            DataRow r = t.Rows[0];
            PrimaryKey paymentUserKey = new PrimaryKey(r, "FK_Users");
            PrimaryKey paymentPayrollKey = new PrimaryKey(r, "FK_Payrolls");
            PREmployee e = GetEmployee(inConnMgr, paymentUserKey, paymentPayrollKey);
            PRLineItem l = null;

            switch ((PRLineItem.ERecordType)(int)r["RecordType"])
            {
                case PRLineItem.ERecordType.Hours:
                    l = new PRLineItem_Hours(new PrimaryKey(r, "FK_Payrolls"), e, r);
                    break;
                case PRLineItem.ERecordType.Manual:
                    l = new PRLineItem_Manual(e, r);
                    break;
                case PRLineItem.ERecordType.Polygraph:
                    l = new PRLineItem_Polygraph(e, r);
                    break;
            }

            return l;
        }

        /// <summary>
        /// Inserts the payroll and then enrolls every active user whose employment overlaps the
        /// period. Overlap means the hire date is null or on or before PeriodEnd, and the term date
        /// is null or on or after PeriodStart. A single NonQuery is reused for all inserts.
        /// </summary>
        public static NewPayroll CreatePayroll(ConnMgr inConnMgr, DateTime inStartDate, bool inMakeCurrent)
        {
            NewPayroll payroll = new NewPayroll(inStartDate);
            string insert = "INSERT payrolls SET " +
                " PeriodStart=@PeriodStart, PeriodEnd=@PeriodEnd, Status=@Status";
            NonQuery n = new NonQuery(inConnMgr, insert);
            n.AddInputParameter("@PeriodStart", payroll.PeriodStart);
            n.AddInputParameter("@PeriodEnd", payroll.PeriodEnd);
            n.AddInputParameter("@Status", payroll.Status);
            // Run returns the key generated by the insert, which the user rows below need.
            payroll.Key = n.Run(payroll.Key);

            string getUsers = "SELECT users.PK_Index FROM " +
                "users LEFT JOIN employees ON employees.PK_Index=users.FK_Employees " +
                "WHERE users.Active=@Active "+
                "  AND (employees.HireDate IS NULL OR employees.HireDate<=@EndDate) "+
                "AND (TermDate IS NULL OR TermDate>=@StartDate)";
            Query userQuery = new Query(inConnMgr, getUsers, "users");
            userQuery.AddInputParameter("@Active", true);
            userQuery.AddInputParameter("@StartDate", payroll.PeriodStart);
            userQuery.AddInputParameter("@EndDate", payroll.PeriodEnd);
            DataTable t = userQuery.Run();
            userQuery.Close();
            insert = "INSERT payroll_users SET FK_Payrolls=@FK_Payrolls, FK_Users=@FK_Users";
            foreach (DataRow r in t.Rows)
            {
                // Reset switches the shared command from the payrolls insert to the payroll_users
                // insert before each pass adds its parameters.
                n.Reset(insert);
                n.AddInputParameter("@FK_Payrolls", payroll.Key);
                n.AddInputParameter("@FK_Users", r["PK_Index"]);
                n.Run();
            }
            n.Close();

            // Only when asked does this become the default period that GetCurrentPayrollKey reads
            // back.
            if (inMakeCurrent)
            {
                inConnMgr.SetServerValue("CURRENT_PAYROLL_KEY", payroll.Key.Index.ToString());
            }
            return payroll;
        }

        /// <summary>
        /// Returns false without changing anything when the payroll is missing or is not Open.
        /// </summary>
        public static bool ClosePayroll(ConnMgr inConnMgr, PrimaryKey inPayrollKey)
        {
            NewPayroll payroll = NewPayroll.LoadPayroll(inConnMgr, inPayrollKey);
            if (payroll == null)
            {
                return false;
            }
            if (payroll.Status != NewPayroll.EStatus.Open)
            {
                return false;
            }

            return PRSupport.ClosePayroll(inConnMgr, payroll);
        }

        
        /// <summary>
        /// Every employee is checked first, so one employee who cannot accept stops the close
        /// before any status changes. The employee list is then loaded again to mark each one
        /// Closed before the payroll is accepted.
        /// </summary>
        public static bool ClosePayroll(ConnMgr inConnMgr, NewPayroll payroll)
        {
            foreach (PREmployee e in payroll.Employees(inConnMgr, false))
            {
                if (!e.CanAccept())
                {
                    return false;
                }
            }
            foreach (PREmployee e in payroll.Employees(inConnMgr, false))
            {
                e.Status = PREmployee.EStatus.Closed;
                e.Save(inConnMgr);
            }

            payroll.Accept(inConnMgr);
            return true;
        }

        /// <summary>
        /// With inOpenAll, each employee not already Open is reopened and saved; the payroll itself
        /// is always reopened, and the result is always true.
        /// </summary>
        public static bool OpenPayroll(ConnMgr inConnMgr, NewPayroll payroll, bool inOpenAll)
        {
            if (inOpenAll)
            {
                foreach (PREmployee e in payroll.Employees(inConnMgr, false))
                {
                    if (e.Status != PREmployee.EStatus.Open)
                    {
                        e.Status = PREmployee.EStatus.Open;
                        e.Save(inConnMgr);
                    }
                }
            }
            payroll.Open(inConnMgr);
            return true;
        }

        /// <summary>
        /// The key starts from CURRENT_PAYROLL_KEY. An open payroll whose period contains
        /// inIncludeDate, endpoints included, replaces it. With no server value and no match, the
        /// open payroll with the latest PeriodStart is used. When no payroll is open at all, a new
        /// current one is created starting on the most recent Sunday.
        /// </summary>
        public static PrimaryKey GetCurrentPayrollKey(ConnMgr inConnMgr, DateTime? inIncludeDate=null)
        {
            string pkey = inConnMgr.GetServerValue("CURRENT_PAYROLL_KEY");
            PrimaryKey key = pkey == null ? null : new PrimaryKey((object)pkey);
            string getOpenKeys = "SELECT PK_Index, PeriodStart, PeriodEnd FROM payrolls WHERE Status=@Status ORDER BY PeriodStart DESC";
            Query keyQuery = new Query(inConnMgr, getOpenKeys, "payrolls");
            keyQuery.AddInputParameter("@Status", NewPayroll.EStatus.Open);
            DataTable t = keyQuery.Run();
            keyQuery.Close();
            if (t.Rows.Count == 0)
            {
                DateTime dt = DateTime.Today;
                // DayOfWeek counts Sunday as 0, so a Wednesday (3) steps back 3 days and a Sunday
                // stays put.
                DateTime sunday = dt.AddDays(-1 * (int)DateTime.Today.DayOfWeek);
                key = CreatePayroll(inConnMgr, sunday, true).Key;
                return key;
            }
            foreach (DataRow r in t.Rows)
            {
                DateTime ps = (DateTime)r["PeriodStart"];
                DateTime pe = (DateTime)r["PeriodEnd"];
                if (inIncludeDate!=null)
                {
                    if ((inIncludeDate.Value >= ps) && (inIncludeDate.Value <= pe))
                    {
                        key = new PrimaryKey(r);
                        return key;
                    }
                }
                // Rows arrive newest first, so this keeps the first open payroll only when no
                // server value was set.
                if (key == null)
                {
                    key = new PrimaryKey(r);
                }
            }
            if (key == null)
            {
                throw (new Exception("Could not determine current payroll key"));
            }
            return key;
        }

        /// <summary>
        /// The inner join to testresults means a series without results counts as not found and
        /// throws.
        /// </summary>
        protected static DateTime GetExamDateForTestSeries(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
        {
            string getSeries =
                "SELECT TestDate FROM testseries INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index WHERE " +
                PrimaryKey.WhereClauseForTable("testseries");
            Query seriesQuery = new Query(inConnMgr, getSeries, "testseries");
            inTestSeriesKey.AddWhereParms(seriesQuery);
            DataTable t = seriesQuery.Run();
            seriesQuery.Close();
            if (t.Rows.Count == 0)
            {
                throw (new Exception("Cannot find test series"));
            }

            return (DateTime)t.Rows[0]["TestDate"];
        }

        /// <summary>
        /// The target payroll is the one GetCurrentPayrollKey picks for the exam date. If the
        /// earlier item sits in a different payroll that is still open, that payroll is reused. If
        /// that payroll is not open, a reversing line is saved there instead, and the earlier item
        /// is dropped so the new item does not link to it.
        /// </summary>
        protected static PRLineItem AddPayrollEntryForTestSeries(ConnMgr inConnMgr, PREmployee inEmployee, PrimaryKey inTestSeriesKey, PRLineItem inBaseLineItem, HQ.App.Logger logger)
        {
            int Correct = -1;
            PrimaryKey payrollKey = GetCurrentPayrollKey(inConnMgr, GetExamDateForTestSeries(inConnMgr, inTestSeriesKey));
            if ((inBaseLineItem!=null)&&(inBaseLineItem.PayrollKey != payrollKey))
            {
                NewPayroll origPayroll = NewPayroll.LoadPayroll(inConnMgr, inBaseLineItem.PayrollKey);
                if (origPayroll.Status == NewPayroll.EStatus.Open)
                {
                    payrollKey = origPayroll.Key;
                }
                else
                {
                    PRLineItem newLine1 = inBaseLineItem.Employee.CreateExamLineItem(inConnMgr, inBaseLineItem.PayrollKey, inTestSeriesKey, logger);
                    // Correct is -1, so a Value of 100 and a Pay of 40 become -100 and -40,
                    // cancelling the original in its own payroll.
                    newLine1.Value = Correct * inBaseLineItem.Value;
                    newLine1.Pay = -1.00M * inBaseLineItem.Pay;
                    newLine1.OriginalLineItem = inBaseLineItem;
                    newLine1.OriginalLineItemKey = inBaseLineItem.Key;
                    newLine1.Notes = $"Originally paid in payroll {inBaseLineItem.PayrollKey.Index}";
                    newLine1.Save(inConnMgr);
                    inBaseLineItem = null;
                }
            }

            PRLineItem l = inEmployee.CreateExamLineItem(inConnMgr, payrollKey, inTestSeriesKey, logger);
            // The earlier item is marked Corrected only when a different item was created. This
            // hides it from GetPayrollEntryForTestSeries, and the new item records it as its
            // original.
            if ((inBaseLineItem!=null)&&(inBaseLineItem.Key!=l.Key))
            {
                inBaseLineItem.Status = inBaseLineItem.Status | PRLineItem.EStatus.Corrected;
                inBaseLineItem.Save(inConnMgr);
                l.OriginalLineItem = inBaseLineItem;
                l.OriginalLineItemKey = inBaseLineItem.Key;
                l.Save(inConnMgr);
            }
            return l;
        }

        /// <summary>
        /// A series that cannot be found reports eOpen.
        /// </summary>
        public static Tests.ELockStatus StatusOfTestSeries(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
        {
            string seriesQueryText = "SELECT Locked FROM testseries WHERE " +
                PrimaryKey.WhereClauseForTable("testseries");
            Query seriesQuery = new Query(inConnMgr, seriesQueryText, "testseries");
            inTestSeriesKey.AddWhereParms(seriesQuery);

            DataTable t = seriesQuery.Run();
            seriesQuery.Close();
            if (t.Rows.Count == 0)
            {
                return Tests.ELockStatus.eOpen;
            }
            return (Tests.ELockStatus)(long)t.Rows[0]["Locked"];
        }

        /// <summary>
        /// Returns null when the series, its examiner or the examiner's user is missing. If the
        /// newest line item already belongs to this user, its employee is reused. Otherwise the
        /// employee is loaded for the payroll that covers the test date.
        /// </summary>
        public static PREmployee ExaminerForTestSeries(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
        {
            string getExaminer =
                "SELECT TestDate, testexaminers.FK_Users, users.FK_Employees FROM testseries " +
                "INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
                "INNER JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
                "INNER JOIN users ON testexaminers.FK_Users=users.PK_Index " +
                "WHERE " + PrimaryKey.WhereClauseForTable("testseries");
            Query examinerQuery = new Query(inConnMgr, getExaminer, "testseries");
            inTestSeriesKey.AddWhereParms(examinerQuery);
            DataTable t = examinerQuery.Run();
            examinerQuery.Close();
            if (t.Rows.Count == 0)
            {
                return null;
            }
            DataRow r = t.Rows[0];
            if (r.IsNull("FK_Users"))
            {
                return null;
            }
            PrimaryKey userKey = new PrimaryKey(r["FK_Users"]);
            PRLineItem l = GetPayrollEntryForTestSeries(inConnMgr, inTestSeriesKey);
            // The null-conditional operators make a missing item or employee count as a mismatch
            // rather than throw.
            if (l?.Employee?.UserKey==userKey)
            {
                return l.Employee;
            }

            PrimaryKey payrollKey = GetCurrentPayrollKey(inConnMgr, (DateTime)r["TestDate"]);
            return PREmployee.LoadEmployee(inConnMgr, userKey, payrollKey);
        }

        /// <summary>
        /// No-show, voided and cancelled series are left without pay. Otherwise the examiner gets a
        /// new entry that links to, or reverses, any earlier one.
        /// </summary>
        public static void ExamReviewed(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, HQ.App.Logger logger)
        {
            Tests.ELockStatus lockStatus = StatusOfTestSeries(inConnMgr, inTestSeriesKey);
            if ((lockStatus&Tests.ELockStatus.eNoShow)!=0)
            {
                return;
            }
            if ((lockStatus&Tests.ELockStatus.eVoided)!=0)
            {
                return;
            }
            if ((lockStatus & Tests.ELockStatus.eCancelled) != 0)
            {
                return;
            }

            PREmployee e = ExaminerForTestSeries(inConnMgr, inTestSeriesKey);
            if (e == null)
            {
                return;
            }

            PRLineItem l = GetPayrollEntryForTestSeries(inConnMgr, inTestSeriesKey);
            AddPayrollEntryForTestSeries(inConnMgr, e, inTestSeriesKey, l, logger);
        }

        public static void ExamOpened(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, HQ.App.Logger logger)
        {
        }
        
        /// <summary>
        /// Nothing happens if the series was never entered. In an open payroll the item is simply
        /// marked Voided, and this assignment replaces any other status bits. In any other case a
        /// new entry is created and given the original's Value and Pay, with a note naming the
        /// payroll that paid it.
        /// </summary>
        public static void ExamVoided(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, HQ.App.Logger logger)
        {
            /*
             *  if the transaction is already processed, we need to add a correction item
             */
            PRLineItem p = GetPayrollEntryForTestSeries(inConnMgr, inTestSeriesKey);
            if (p==null)
            {
                return;
            }
            NewPayroll payroll = NewPayroll.LoadPayroll(inConnMgr, p.PayrollKey);
            if (payroll.Status == NewPayroll.EStatus.Open)
            {
                p.Status = PRLineItem.EStatus.Voided;
                p.Save(inConnMgr);
                return;
            }

            PRLineItem l = AddPayrollEntryForTestSeries(inConnMgr, p.Employee, inTestSeriesKey, p, logger);
            l.Value = p.Value;
            l.Pay = p.Pay;
            l.Notes = $"{AccountingLocalization.s_ExamVoidedPaid} {p.PayrollKey.Index}";
            l.Save(inConnMgr);
        }

        public static void ExamPaymentChanged(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, HQ.App.Logger logger)
        {
        }
    }
}
