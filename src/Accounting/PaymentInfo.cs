/*
 * Models one payment row. It loads the row from the payments table by key, tracks edits through a
 * sticky Changed flag, and writes the row back with insert-or-update SQL. A payment can be linked
 * under a parent through payments_splits and marked as a prepayment through payments_credits. If
 * an existing, already-deposited payment's amount changes, Save copies the stored row into child
 * payments and turns the parent into a split. ChangeToPrepayment reverses this: it converts each
 * child to a prepayment and then deletes the split parent.
 */
using System;
using System.Data;
using System.Linq;
using static HQ.Accounting.PaymentInfo;

namespace HQ.Accounting
{
    public class PaymentInfo
    {
        /// <summary>
        /// Save writes these numbers to the payments Type column and the loading constructor casts
        /// them back, so changing a value would misread stored rows.
        /// </summary>
        public enum EPaymentType
        {
            eNone = 0,
            eCash = 1,
            eCheck = 2,
            eCreditCard = 3,
            eVoucher = 10,
            eInvoice = 20,
            eRefund = 90,
            eSplit = 98,
            eOther = 99
        }

        /// <summary>
        /// Maps each payment type to a label by passing the enum value and an English fallback to
        /// CTranslator.TranslateInternal. A value outside the enum, such as (EPaymentType)5, falls
        /// to default and returns the untranslated "Unknown".
        /// </summary>
        public static string PaymentType(EPaymentType inType)
        {
            switch (inType)
            {
                case EPaymentType.eNone:
                    return CTranslator.TranslateInternal(EPaymentType.eNone, "None");
                case EPaymentType.eCash:
                    return CTranslator.TranslateInternal(EPaymentType.eCash, "Cash");
                case EPaymentType.eCheck:
                    return CTranslator.TranslateInternal(EPaymentType.eCheck, "Check");
                case EPaymentType.eCreditCard:
                    return CTranslator.TranslateInternal(EPaymentType.eCreditCard, "Credit Card");
                case EPaymentType.eVoucher:
                    return CTranslator.TranslateInternal(EPaymentType.eVoucher, "Voucher");
                case EPaymentType.eInvoice:
                    return CTranslator.TranslateInternal(EPaymentType.eInvoice, "Invoice");
                case EPaymentType.eRefund:
                    return CTranslator.TranslateInternal(EPaymentType.eRefund, "Refund");
                case EPaymentType.eSplit:
                    return CTranslator.TranslateInternal(EPaymentType.eSplit, "Split");
                case EPaymentType.eOther:
                    return CTranslator.TranslateInternal(EPaymentType.eOther, "Other");


                default:
                    return "Unknown";
            }

        }

        protected PrimaryKey mUserKey;
        protected PrimaryKey mPaymentKey;
        protected PrimaryKey mChargeKey;
        protected PrimaryKey mDivision;
        protected EPaymentType mType;
        protected decimal mAmount;
        /// <summary>
        /// Amount as read from the database. Only the loading constructor sets it, so payments
        /// built in memory keep null and Save skips its amount-change handling for them.
        /// </summary>
        protected decimal? mOrigAmount;
        protected decimal? mFee;
        protected bool mIsCopay;
        protected string mCheckNo;
        protected string mComments;
        protected DateTime mDatePaid;
        protected string mPaymentFor;
        /// <summary>
        /// Who made the payment, as an owner kind plus its key; Save writes them to FO_PaymentBy
        /// and FK_PaymentBy.
        /// </summary>
        protected (PrimaryKey.EOwner Owner, PrimaryKey PrimaryKey) mPaymentBy;
        /// <summary>
        /// Stored as an int in the DepositStatus column. Ignored marks payments that need no
        /// deposit, as decided by BaseDepositStatus.
        /// </summary>
        public enum EDepositStatus
        {
            NotDeposited = 0,
            DepositCreated = 1,
            DepositComplete = 2,
            Ignored = 32
        }

        /// <summary>
        /// Starts a payment of type eNone dated now; amount, key and check details stay at their
        /// defaults until set.
        /// </summary>
        public PaymentInfo((PrimaryKey.EOwner Owner, PrimaryKey PrimaryKey) inPaymentBy,string inPaymentFor, bool inIsCopay, PrimaryKey inDivision)
        {
            mType = EPaymentType.eNone;
            mDatePaid = DateTime.Now;
            mPaymentBy =inPaymentBy;
            mPaymentFor = inPaymentFor;
            mIsCopay = inIsCopay;
            mDivision=inDivision;
            DepositStatus = EDepositStatus.NotDeposited;
        }

        /// <summary>
        /// Builds an unsaved payment from full values. No key is set, so the first Save inserts it.
        /// Deposit status comes from BaseDepositStatus, so a credit-card or zero-amount payment
        /// starts as Ignored.
        /// </summary>
        public PaymentInfo(
            (PrimaryKey.EOwner Owner, PrimaryKey PrimaryKey) inPaymentBy,
            string inPaymentFor,
            EPaymentType inType,
            decimal inAmount,
            string inCheckNo,
            string inComments,
            DateTime inDatePaid,
            bool inIsCopay)
        {
            mType = inType;
            mAmount = inAmount;
            mCheckNo = inCheckNo;
            mComments = inComments;
            mDatePaid = inDatePaid;
            mPaymentBy = inPaymentBy;
            mPaymentFor=inPaymentFor;
            mIsCopay =inIsCopay;
            DepositStatus = BaseDepositStatus;
        }
        /// <summary>
        /// Loads one payment by key; mOrigAmount is set here so later saves can detect an amount
        /// edit.
        /// </summary>
        public PaymentInfo(ConnMgr inConnMgr, PrimaryKey inKey)
        {
            if (inConnMgr == null)
            {
                throw new Exception("inConnMgr cannot be null");
            }

            string sql = @"SELECT * FROM payments WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(
                inConnMgr,
                sql,
                "payments", false);
            inKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();

            // Zero matching rows or duplicates both throw, so a stale key fails here instead of
            // yielding an empty payment.
            if (dt.Rows.Count != 1)
            {
                throw new Exception("Invalid payment key");
            }

            DataRow row = dt.Rows[0];

            mPaymentKey = inKey;

            if (!row.IsNull("FK_Divisions"))
            {
                mDivision = new PrimaryKey(row, "FK_Divisions");
            }

            mUserKey = new PrimaryKey(row, "PK_User");
            if (!row.IsNull("FK_Charges"))
            {
                mChargeKey = new PrimaryKey(row, "FK_Charges");
            }
            // Type and Comments are assigned through their properties, so a loaded type other than
            // eNone or a non-null comment raises Changed. Type is unboxed as long, while
            // DepositStatus and FO_PaymentBy are unboxed as int; each cast must match the column's
            // runtime type or it throws.
            Type = (EPaymentType)(long)row["Type"];
            mAmount = (decimal)row["Amount"];
            // Keeping the loaded amount lets Save compare it against later edits.
            mOrigAmount = mAmount;

            if (!row.IsNull("FeePaid"))
            {
                mFee = (decimal)row["FeePaid"];
            }

            mIsCopay = Query.ExtractBool(row, "IsCopay", false);
            mCheckNo = row["CheckNo"] as string;
            Comments = row["Comments"] as string;
            mDatePaid = (DateTime)row["DatePaid"];
            mPaymentFor = row["PaymentFor"] as string;
            DepositStatus = (EDepositStatus)(int)row["DepositStatus"];
            if (!row.IsNull("DepositBy"))
            {
                DepositBy = new PrimaryKey(row, "DepositBy");
            }

            // PaymentBy is filled only when FK_PaymentBy is present; otherwise the tuple stays
            // default with a null key.
            if (!row.IsNull("FK_PaymentBy"))
            {
                mPaymentBy = (
                    (PrimaryKey.EOwner)(int)row["FO_PaymentBy"],
                    new PrimaryKey(row, "FK_PaymentBy"));
            }

        }

        /// <summary>
        /// The key, status, division and PaymentBy properties do not touch Changed, so editing only
        /// them leaves an existing payment unwritten by Save.
        /// </summary>
        public PrimaryKey UserKey { get => mUserKey; set => mUserKey = value; }
        public PrimaryKey PaymentKey { get => mPaymentKey; set => mPaymentKey = value; }
        public EDepositStatus DepositStatus { get ; set ; }
        public PrimaryKey DepositBy { get; set; }
        public PrimaryKey ChargeKey { get => mChargeKey; set => mChargeKey = value; }
        public PrimaryKey Division { get =>mDivision; set => mDivision = value; }
        /// <summary>
        /// Tracked setters compare before storing, so assigning an equal value does not mark the
        /// payment changed.
        /// </summary>
        public EPaymentType Type { get => mType; set { Changed = value != mType; mType = value; } }
        public decimal Amount { get => mAmount; set { Changed = value != mAmount; mAmount = value; } }

        public decimal? Fee { get => mFee; set { Changed = value != mFee; mFee = value; } }
        public bool IsCopay { get => mIsCopay; set { Changed = value != mIsCopay; mIsCopay = value; } }
        public string CheckNo { get => mCheckNo; set { Changed = value != mCheckNo; mCheckNo = value; } }
        public string Comments { get => mComments; set { Changed = value != mComments; mComments = value; } }
        public DateTime DatePaid { get => mDatePaid; set { Changed = value != mDatePaid; mDatePaid = value; } }
        public string PaymentFor { get => mPaymentFor; set { Changed = value != mPaymentFor; mPaymentFor = value; } }
        
        public (PrimaryKey.EOwner Owner, PrimaryKey PrimaryKey) PaymentBy { get => mPaymentBy; set => mPaymentBy = value; }

        private bool mChanged = false;
        /// <summary>
        /// A latch: the setter can raise the flag but never clear it, so assigning false has no
        /// effect once any tracked property differed.
        /// </summary>
        public bool Changed { get => mChanged; set { if (!mChanged) { mChanged = value; } } }

        /// <summary>
        /// Saves this payment, then links it under inParentPaymentKey in payments_splits. The link
        /// row is written even when the inner Save returns early for an unchanged payment.
        /// </summary>
        public void Save(ConnMgr inConnMgr, PrimaryKey inParentPaymentKey, bool inIsPrepayment = false)
        {
            if (inConnMgr == null)
            {
                return;
            }

            PrimaryKey whereKey = null;

            // Captured before the inner Save, which assigns mPaymentKey on insert, so a new
            // payment always gets a new split row.
            bool isInsert = mPaymentKey == null;

            // First save us
            Save(inConnMgr, inIsPrepayment);

            // payments_splits
            if (!isInsert)
            {
                // An existing payment may have no split row yet; in that case the link is inserted
                // instead of updated.
                DataRow whereRow = Query.QuickQuery(inConnMgr, "ChildPayment", mPaymentKey, "payments_splits", "PK_Index");
                if (whereRow == null)
                {
                    isInsert = true;
                }
                else
                {
                    whereKey = new PrimaryKey(whereRow);
                }
            }

            var sql = isInsert ? "INSERT" : "UPDATE";
            sql += " payments_splits SET ParentPayment=@ParentPayment, ChildPayment=@ChildPayment";
            if (!isInsert)
            {
                sql += " WHERE " + PrimaryKey.WhereClause;
            }

            NonQuery nq = new NonQuery(inConnMgr, sql);

            if (!isInsert)
            {
                whereKey.AddWhereParms(nq);
            }

            nq.AddInputParameter("@ParentPayment", inParentPaymentKey);
            nq.AddInputParameter("@ChildPayment", mPaymentKey);

            nq.Run();
            nq.Close();

        }

        /// <summary>
        /// Credit-card and zero-amount payments need no deposit. For example, eCreditCard of 25 or
        /// eCash of 0 gives Ignored, while eCash of 25 gives NotDeposited.
        /// </summary>
        private EDepositStatus BaseDepositStatus => mType==EPaymentType.eCreditCard || mAmount==0 ? EDepositStatus.Ignored : EDepositStatus.NotDeposited;

        /// <summary>
        /// Inserts when there is no key, otherwise updates only if Changed. It then keeps the
        /// payments_credits row in step with inIsPrepayment.
        /// </summary>
        public void Save(ConnMgr inConnMgr, bool inIsPrepayment = false)
        {
            if (inConnMgr == null)
            {
                return;
            }

            bool isInsert = mPaymentKey == null;

            if (!isInsert && !Changed)
            {
                return;
            }

            // An unset depositor defaults to the connection's user, and that value is written with
            // the row.
            if (DepositBy == null)
            {
                DepositBy = inConnMgr.UserKey;
            }

            if (!isInsert)
            {
                // If this is an existing payment that changed in amount then we need to deal with it
                if (mOrigAmount!=null && mAmount != mOrigAmount)
                {
                    // Assigning through DatePaid rather than the field also raises Changed.
                    DatePaid = DateTime.Now;
                }

                // A previously ignored payment is re-evaluated, so a zero-amount payment edited to
                // 50 in cash becomes NotDeposited.
                if (DepositStatus == EDepositStatus.Ignored)
                {
                    DepositStatus = BaseDepositStatus;
                }
                else if (DepositStatus !=EDepositStatus.NotDeposited && mOrigAmount != null && mAmount != mOrigAmount.Value && Type!=EPaymentType.eSplit)  // We had a payment that we partially deposited.  Change it to a split, record what we've done and keep the balance of the payment as undeposited
                {
                    // Reloading gives a copy holding the stored amount, which is saved with no key
                    // as a new child linked under this payment. A second child carries the
                    // difference. For example, if 100 was deposited and the amount is edited to
                    // 60, children of 100 and -40 are inserted and this payment keeps 60 as
                    // eSplit.
                    PaymentInfo deposited = new PaymentInfo(inConnMgr,mPaymentKey);
                    deposited.PaymentKey = null;    // Make this a new payment so it can be saved as a child of this payment

                    deposited.Save(inConnMgr, mPaymentKey);
                    // Cleared again because the first Save assigned the new child's key; without
                    // this, the second Save would update that child instead of inserting another.
                    deposited.PaymentKey = null;
                    deposited.Amount = mAmount - mOrigAmount.Value;
                    deposited.DatePaid = DatePaid;
                    deposited.Type = Type;
                    deposited.Save(inConnMgr, mPaymentKey);
                    Type = EPaymentType.eSplit;

                }
            }

            // Both statements use SET-style column assignments; the WHERE clause is added only
            // when a key exists.
            var sql = isInsert ? "INSERT INTO " : "UPDATE ";
            sql+= " payments SET Type=@Type, Amount=@Amount, FeePaid=@FeePaid, "+
                "FK_Charges=@FK_Charges, CheckNo=@CheckNo, Comments=@Comments, "+
                "DatePaid=@DatePaid,PaymentFor=@PaymentFor, FK_PaymentBy=@FK_PaymentBy, FO_PaymentBy=@FO_PaymentBy, "+
                "IsCopay=@IsCopay, DepositStatus=@DepositStatus, DepositBy=@DepositBy,"+
                "FK_Divisions=@FK_Divisions";
            if (mPaymentKey!=null)
            {
                sql += " WHERE " + PrimaryKey.WhereClause;
            }

            NonQuery nq = new NonQuery(
                inConnMgr,
                sql);

            if(mPaymentKey != null)
            {
                mPaymentKey.AddWhereParms(nq);
            }

            nq.AddInputParameter("@Type", (int)Type);
            nq.AddInputParameter("@Amount", Amount);
            nq.AddInputParameter("@FeePaid", (decimal?)Fee);
            nq.AddInputParameter("@IsCopay", IsCopay);
            nq.AddInputParameter("@FK_Charges", ChargeKey);
            nq.AddInputParameter("@CheckNo", CheckNo);
            nq.AddInputParameter("@Comments", Comments);
            nq.AddInputParameter("@DatePaid", DatePaid);
            nq.AddInputParameter("@PaymentFor", PaymentFor);
            nq.AddInputParameter("@FK_PaymentBy", mPaymentBy.PrimaryKey);
            nq.AddInputParameter("@FO_PaymentBy", (int)mPaymentBy.Owner);
            nq.AddInputParameter("@DepositStatus", DepositStatus);
            nq.AddInputParameter("@DepositBy", DepositBy);
            nq.AddInputParameter("@FK_Divisions", mDivision);
            // Run receives the current key and its result replaces mPaymentKey; the credit-row
            // statements below use that key.
            mPaymentKey=nq.Run(mPaymentKey);


            // Payment credits?
            if (inIsPrepayment)
            {
                // Upserts this payment's payments_credits row: it looks up the row by FK_Payments
                // and inserts one if none is found.
                PrimaryKey whereKey = null;

                if (!isInsert)
                {
                    DataRow whereRow = Query.QuickQuery(inConnMgr, "FK_Payments", mPaymentKey, "payments_credits", "PK_Index");
                    if (whereRow == null)
                    {
                        isInsert = true;
                    }
                    else
                    {
                        whereKey = new PrimaryKey(whereRow);
                    }
                }

                    sql = isInsert ? "INSERT" : "UPDATE";
                sql += " payments_credits SET FK_Payments=@FK_Payments";
                if (!isInsert)
                {
                    sql += " WHERE " + PrimaryKey.WhereClause;
                }
                    // The same NonQuery is reset to the new statement before its parameters are
                    // added.
                    nq.Reset(sql);
                if (!isInsert)
                {
                    whereKey.AddWhereParms(nq);
                }
                nq.AddInputParameter("@FK_Payments", mPaymentKey);
                    nq.Run();

            }
            else if (!isInsert)
            {
                // Attempt a delete if this is not a prepayment

                try
                {
                    // A save that is not a prepayment removes any credit row. A failure here is
                    // logged and the save still completes.
                    sql = "DELETE FROM payments_credits WHERE FK_Payments=@FK_Payments";
                    nq.Reset(sql);
                    nq.AddInputParameter("@FK_Payments", mPaymentKey);
                    nq.Run();
                }
                catch (Exception ex)
                {
                    App.Logger.gLogger.Error(ex, "Could not delete pre-payment entry");
                }
            }


            nq.Close();

        }

        /// <summary>
        /// Loads the payment and converts it. A null key does nothing, and an unknown key throws
        /// from the loading constructor.
        /// </summary>
        public static void ChangeToPrepayment(ConnMgr inConnMgr, PrimaryKey inPaymentKey)
        {
            if(inPaymentKey == null)
            {
                return;
            }

            PaymentInfo pinfo = new PaymentInfo(inConnMgr, inPaymentKey);
            pinfo.ChangeToPrepayment(inConnMgr);

        }
        /// <summary>
        /// A plain payment gets a payments_credits row; a split has no credit of its own and is
        /// dissolved into its children instead.
        /// </summary>
        public void ChangeToPrepayment(ConnMgr inConnMgr)
        {

            if (Type == EPaymentType.eSplit)
            {
                FlattenSplitToPrepayment(inConnMgr);
                return;
            }

            var sql = "INSERT payments_credits SET FK_Payments=@FK_Payments";
            NonQuery nq = new NonQuery(
                inConnMgr,
                sql);

            nq.AddInputParameter("@FK_Payments", PaymentKey);
            nq.Run();
            nq.Close();

        }

        /// <summary>
        /// Works depth-first: each child is loaded and converted, and a child that is itself a
        /// split is flattened the same way. The split links and the parent row are deleted
        /// afterwards. Any exception is logged and swallowed, so children converted before a
        /// failure stay converted.
        /// </summary>
        protected void FlattenSplitToPrepayment(ConnMgr inConnMgr)
        {
            try
            {
                // First change all of the children
                string sql = "SELECT ChildPayment FROM payments_splits WHERE ParentPayment=@ParentPayment";
                Query q = new Query(inConnMgr,
                    sql, "payments_splits", false);
                q.AddInputParameter("@ParentPayment", this.PaymentKey);
                DataTable dt2 = q.Run();
                q.Close();
                foreach (DataRow prow in dt2.Rows)
                {
                    PrimaryKey ckey = new PrimaryKey(prow, "ChildPayment");
                    PaymentInfo cInfo = new PaymentInfo(inConnMgr, ckey);
                    cInfo.ChangeToPrepayment(inConnMgr);
                }

                // Now delete all the splits entries from the parent
                sql = "DELETE FROM payments_splits WHERE ParentPayment=@ParentPayment";
                // Deletion comes only after every child is converted, so a failure during child
                // conversion leaves the parent and its links in place.
                NonQuery nq = new NonQuery(inConnMgr, sql);
                nq.AddInputParameter("@ParentPayment", this.PaymentKey);
                nq.Run();

                // Now delete the parent side
                sql = "DELETE FROM payments WHERE " + PrimaryKey.WhereClause;
                // The command is reset to delete the parent row by its own key.
                nq.Reset(sql);
                PaymentKey.AddWhereParms(nq);
                nq.Run();
                nq.Close();
            }
            catch (Exception ex)
            {
                App.Logger.gLogger.Error(ex, "Could not flatten split to pre-payment");
            }

        }
    }
}
