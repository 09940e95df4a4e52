/*
 * Turns one polygraph test row into a payroll line item and works out what the examiner earns for
 * it. The main constructor reads the test date, examinee, test type and payment columns from the
 * row. It settles a billable Value from either the charge or the amount paid, then sets Pay as
 * Value times the employee's exam rate. The second constructor rebuilds an item that was already
 * saved. The extra flag bits let LIType report the test kind.
 */
using System;
using System.Data;

namespace HQ.Accounting
{
    public class PRLineItem_Polygraph : PRLineItem
    {
        /// <summary>
        /// Bits 8 and 9 are set through the base class's SetFlag and read back through HasFlag.
        /// </summary>
        [Flags]
        protected enum EPolyFlags
        {
            IsEyeDetect = (1 << 8),
            IsVerifEye = (1 << 9),
        }
        
        
        /// <summary>
        /// ccrate is used only for payment type 3 when no FeePaid is recorded. The row must contain
        /// TestDate, TestTypeName, LastName, FirstName and TestType.
        /// </summary>
        public PRLineItem_Polygraph(PrimaryKey inPayrollKey, PREmployee inEmployee, DataRow inRow, decimal ccrate, HQ.App.Logger logger)
            : base(inPayrollKey, inEmployee, ERecordType.Polygraph)
        {
            Date = (DateTime)inRow["TestDate"];
            RefOwner = PrimaryKey.EOwner.eTestSeries;
            RefKey = new PrimaryKey(inRow);
            string testType = $"{inRow["TestTypeName"]}";
            string examinee = $"{inRow["LastName"]}, {inRow["FirstName"]}";
            Detail = examinee + " - " + testType;
            Tests.ETestTypes type = (Tests.ETestTypes)(long)inRow["TestType"];
            // EyeDetect is checked first, so a type carrying both bits gets only IsEyeDetect.
            if ((type & Tests.ETestTypes.eEyeDetect) != 0)
            {
                this.SetFlag(EPolyFlags.IsEyeDetect);
            }
            else if ((type & Tests.ETestTypes.eVerifEye) != 0)
            {
                this.SetFlag(EPolyFlags.IsVerifEye);
            }
            int paymentType = inRow.IsNull("PaymentType") ? 0 : (int)(long)inRow["PaymentType"];
            bool isCopay = Query.ExtractBool(inRow, "IsCopay", false);
            decimal chamt = inRow.IsNull("ChargeAmount") ? 0.00M : (decimal)inRow["ChargeAmount"];
            decimal paidAmt = inRow.IsNull("PaymentAmount") ? 0.00M : (decimal)inRow["PaymentAmount"];
            decimal? feePaid = inRow.IsNull("FeePaid") ? null : (decimal?)inRow["FeePaid"];
            if (feePaid != null)
            {
                paidAmt -= feePaid.Value;
            }
            // When PaymentBy is null it falls back to 0 if the test is a copay or has a positive
            // charge, and to 1 otherwise.
            Contract.EPaymentBy paymentBy = (Contract.EPaymentBy)(inRow.IsNull("PaymentBy") ? ((isCopay||(chamt>0.00M))?0:1) : (byte)inRow["PaymentBy"]);
            if (!inRow.IsNull("FK_Payments"))
            {
                PaymentKey = new PrimaryKey(inRow, "FK_Payments");
            }

            // Dividing by 1 + ccrate removes a rate applied on top: 103.00 paid with ccrate 0.03
            // gives 100.00.
            if ((paymentType == 3)&&(feePaid==null))
            {
                paidAmt /= 1 + ccrate;
            }
            
            // A client-paid copay adds the examinee's payment to the charge, e.g. charge 80 plus
            // paid 20 gives a Value of 100. Other payment-by values leave Value as it was.
            switch (paymentBy)
            {
                case Contract.EPaymentBy.eClient:
                    Value = chamt;
                    if (isCopay)
                    {
                        Value += paidAmt;
                    }
                    break;
                case Contract.EPaymentBy.eExaminee:
                    Value = paidAmt;
                    break;
            }

            SetFlag(EFlags.eValueIsCurrency);
            // For example, a Value of 150 with an ExamRate of 0.4 gives a Pay of 60.
            Pay = Value.Value * Employee.ExamRate;
            
            logger.Debug($"Created polygraph payroll item: {Detail} | charge amount {chamt:C2} | payment amount {paidAmt:C2} | Value {Value:C2} | Pay {Pay:C2}");
            
            UpdateItems();
        }

        /// <summary>
        /// Rebuilds a stored item from a payroll_lineitems row; GetPayrollEntryForTestSeries uses
        /// it for polygraph records.
        /// </summary>
        public PRLineItem_Polygraph(PREmployee inEmployee, DataRow inRow) : base(inEmployee, inRow)
        {
        }

        public override string LIType
        {
            get
            {
                // VerifEye is tested before EyeDetect, and an item with neither flag reports
                // "Polygraph".
                if (HasFlag(EPolyFlags.IsVerifEye))
                    return "VerifEye";
                if (HasFlag(EPolyFlags.IsEyeDetect))
                    return "EyeDetect";
                return "Polygraph";
            }
        }
    }
}
