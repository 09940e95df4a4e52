/*
 * Loads an invoice from a data row or builds a new one, saves it to the invoices table, and moves
 * it through an ordered status lifecycle. Line items are kept in memory and also written to
 * invoice_items, charges, payments and testseries. The static Mark* methods change only the Status
 * column by key, add an invoice_log row and save an ActionSys event, so they work without a loaded
 * invoice. The instance MarkOpen, MarkReady and MarkSent methods set Status in memory and then
 * call them. MarkPaid records payments and links them, and RemovePayments undoes those links and
 * deletes the payment rows.
 */
using HQ.ActionSys;
using System;
using System.Collections.Generic;
using System.Data;

namespace HQ.Accounting
{
    public class Invoice : PKListItem
    {
        #region Properties
       /// <summary>
       /// Connection used by Save, MarkPaid, RemovePayments, Remove and the instance status
       /// methods; it stays null when the text-only constructor is used, and Save then does
       /// nothing.
       /// </summary>
       private ConnMgr mConnMgr;
        public string Number { get; set; }
        public string ClientName { get; set; }
        public string ContractName { get; set; }
        public EStatus Status { get; set; }
        public DateTime InvoiceDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime  EndDate { get; set; }
        public PrimaryKey InvoicePlan { get; set; }
        public PrimaryKey Division { get; set; }
        public PrimaryKey Client { get; set; }
        public PrimaryKey Contract { get; set; }
        public List<LineItem> LineItems { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Status and the three dates are cast straight from the row, so those columns must be
        /// non-null and Status must hold an int. The foreign-key properties stay null when their
        /// column is DBNull.
        /// </summary>
        public Invoice(ConnMgr inConnMgr, DataRow inRow) : base(inRow)
        {
            mConnMgr = inConnMgr;
            Number = inRow["Number"] as string;
            ClientName = inRow["ClientName"] as string;
            ContractName = inRow["ContractName"] as string;
            Status = (EStatus)(int)inRow["Status"];
            InvoiceDate = (DateTime)inRow["InvoiceDate"];
            StartDate = (DateTime)inRow["StartDate"];
            EndDate = (DateTime)inRow["EndDate"];
            if (!inRow.IsNull("FK_InvoicePlan")) 
                InvoicePlan = new PrimaryKey(inRow, "FK_InvoicePlan");
            if (!inRow.IsNull("FK_Divisions"))
                Division = new PrimaryKey(inRow, "FK_Divisions");
            if (!inRow.IsNull("FK_Clients"))
                Client = new PrimaryKey(inRow, "FK_Clients");
            if (!inRow.IsNull("FK_Contracts"))
                Contract = new PrimaryKey(inRow, "FK_Contracts");
            LineItems = new List<LineItem>();
            // Text is built here, after ClientName, Number, Status and InvoiceDate are filled,
            // because SetText reads all four.
            SetText();
        }
        /// <summary>
        /// Starts an unsaved invoice with no Key, so the first Save inserts it.
        /// </summary>
        public Invoice(ConnMgr inConnMgr) : base("")
        {
            mConnMgr = inConnMgr;
            LineItems = new List<LineItem>();
        }
        /// <summary>
        /// Builds a display-only invoice with no connection, so Save on it returns without writing.
        /// </summary>
        public Invoice(string inText) : base(inText)
        {
            LineItems = new List<LineItem>();
        }
        /// <summary>
        /// Inserts when Key is null and updates otherwise, using one SET column list for both.
        /// ClientName and ContractName are not written; they come only from the row constructor.
        /// </summary>
        public void Save()
        {
            if (mConnMgr == null)
                return;
            bool New = (Key == null);
            string sqlStr = (New) ? "INSERT" : "UPDATE";
                sqlStr += " invoices SET Number=@Number, InvoiceDate=@InvoiceDate, Status=@Status,StartDate=@StartDate, EndDate=@EndDate, FK_InvoicePlan=@FK_InvoicePlan,FK_Clients=@FK_Clients, FK_Contracts=@FK_Contracts";
            // Only an update gets a WHERE clause bound to the current key; an insert has none.
            if (Key != null)
                sqlStr += $" WHERE {PrimaryKey.WhereClause}";
            NonQuery command = new NonQuery(mConnMgr, sqlStr);
            if (Key != null)
                Key.AddWhereParms(command);
            command.AddInputParameter("@Number", Number.Trim());
            command.AddInputParameter("@InvoiceDate", InvoiceDate);
            command.AddInputParameter("@Status", Status);
            command.AddInputParameter("@StartDate", StartDate);
            command.AddInputParameter("@EndDate", EndDate);
            command.AddInputParameter("@FK_InvoicePlan", InvoicePlan);
            command.AddInputParameter("@FK_Clients", Client);
            command.AddInputParameter("@FK_Contracts", Contract);
            // Run receives the current key (null for an insert) and its result becomes Key, so
            // after a first save the invoice has the key used by Log and by later updates.
            Key = command.Run(Key);
            command.Close();
            SetText();
            // A Created entry goes to invoice_log only on the first insert; updates are not logged
            // here.
            if (New)
                Log(mConnMgr, Key, EStatus.Created, mConnMgr.UserKey);
        }
        /// <summary>
        /// Builds the display text with a status prefix. For example, an Open invoice for client
        /// "Client A" numbered 1001 gets "*Client A: 1001  (date)", a Voided one gets the localized
        /// void label in brackets, and every other status gets no prefix.
        /// </summary>
        public void SetText()
        {
            string StatusStr = "";
            switch (Status)
            {
                case EStatus.Open:
                    StatusStr = "*";
                    break;
                case EStatus.Voided:
                    StatusStr = $"[{AccountingLocalization.s_Void}] ";
                    break;
                default:
                    break;
            }
            Text = (string)$"{StatusStr}{ClientName}: {Number}  ({InvoiceDate.ToShortDateString()})";
        }
        #endregion

        #region LineItems
        /// <summary>
        /// Only an Open invoice accepts new charges; any other status throws. A charge already
        /// present by key is skipped without saving, but it is still linked to this invoice first.
        /// </summary>
        public void Add(ConnMgr inConnMgr, Charge inCharge)
        {
            if (Status != EStatus.Open)
                throw new Exception($"Cannot add items to invoice: {Number} is {Status}");
            if (LineItems == null)
                LineItems = new List<LineItem>();
            inCharge.Invoice = this;
            if (LineItems.Find(c => c.Charge.Key == inCharge.Key) != null)
                return;
            // The item is built with this invoice's connection but saved through the caller's
            // inConnMgr.
            LineItem Item = new LineItem(mConnMgr, inCharge, this);
            Item.Save(inConnMgr);
            LineItems.Add(Item);
        }
        /// <summary>
        /// Adds an existing line item read through LineItem.Load, with no status check and no save,
        /// so it suits rebuilding the list from stored rows. Duplicates by charge key are ignored.
        /// </summary>
        public void Load(ConnMgr inConnMgr, Charge inCharge)
        {
            inCharge.Invoice = this;
            if (LineItems.Find(c => c.Charge.Key == inCharge.Key) != null)
                return;
            LineItem Item = LineItem.Load(inConnMgr, inCharge, this);
            LineItems.Add(Item);
        }
        public void RemoveAllCharges()
        {
            if (LineItems == null)
                return;
            // Iterates over a copy because Remove takes items out of LineItems, and changing a
            // List during foreach would throw.
            foreach (LineItem li in LineItems.ToArray())
            {
                Remove(li);
            }
        }
        public void Remove(LineItem inLineItem)
        {
            Remove(inLineItem.Charge);
        }
        /// <summary>
        /// Finds the line item by charge key, drops it from the list, deletes its stored row and
        /// unlinks the charge. A charge that is not on this invoice is ignored.
        /// </summary>
        public void Remove(Charge inCharge)
        {
            if (LineItems == null)
                return;
            LineItem Item = LineItems.Find(c => c.Charge.Key == inCharge.Key);
            if (Item == null)
                return;
            LineItems.Remove(Item);
            Item.Delete(mConnMgr);
            inCharge.Invoice = null;
        }
        /// <summary>
        /// For each given charge found on this invoice, unpaid and with an Amount, creates an
        /// invoice-type payment and stores its key on invoice_items and, for test-series charges,
        /// on testseries. It then sets Paid on all those charges in one update and recomputes the
        /// status.
        /// </summary>
        public void MarkPaid(List<Charge> inCharges)
        {
            List<PrimaryKey> ChangedCharges = new List<PrimaryKey>();
            string TestSql = $"UPDATE testseries SET FK_Payments=@FK_Payments WHERE {PrimaryKey.WhereClause}";
            string ItemSql = $"UPDATE invoice_items SET FK_Payments=@FK_Payments WHERE {PrimaryKey.WhereClause}";
            // One NonQuery is reused for every statement through Reset, so parameters from one
            // statement do not carry into the next.
            NonQuery UpdateTests = new NonQuery(mConnMgr);
            foreach (Charge c in inCharges)
            {
                Charge Match = null;
                LineItem Item = null;
                foreach (LineItem i in LineItems)
                {
                    if (i.Charge.Key == c.Key)
                    {
                        // Match is the charge passed in, not li.Charge, so Paid and PaymentKey are
                        // set on the caller's object.
                        Match = c;
                        Item = i;
                        break;
                    }
                }
                if (Match == null || Match.Paid)
                    continue;
                if (Match.Amount == null)
                    continue;
                // The payment carries the charge's comments and amount, this invoice's Number and
                // the current time.
                PaymentInfo Payment = new PaymentInfo((PrimaryKey.EOwner.eCharge, Match.Key), Match.Comments,PaymentInfo.EPaymentType.eInvoice, Match.Amount.Value, Number,
                                          "", DateTime.Now, false);
                Payment.ChargeKey = Match.Key;
                Payment.Save(mConnMgr, false);
                if (Match.ReferenceOwner == PrimaryKey.EOwner.eTestSeries)
                {
                    UpdateTests.Reset(TestSql);
                    Match.ReferenceKey.AddWhereParms(UpdateTests);
                    UpdateTests.AddInputParameter("@FK_Payments", Payment.PaymentKey);
                    UpdateTests.Run();
                }
                UpdateTests.Reset(ItemSql);
                Item.Key.AddWhereParms(UpdateTests);
                UpdateTests.AddInputParameter("@FK_Payments", Payment.PaymentKey);
                UpdateTests.Run();
                ChangedCharges.Add(Match.Key);
                Match.Paid = true;
                Match.PaymentKey = Payment.PaymentKey;
            }
            // Charges are marked paid in one IN-list update after the loop. The update is skipped
            // when nothing changed, so the list is never empty.
            if (ChangedCharges.Count > 0)
            {
                string Sql = $"UPDATE charges SET Paid=@Paid WHERE PK_Index IN {PrimaryKey.BuildList(ChangedCharges,false)}";
                UpdateTests.Reset(Sql);
                UpdateTests.AddInputParameter("@Paid", true);
                UpdateTests.Run();
                UpdateTests.Close();
            }
            // The status is read from every line item's li.Charge.Paid, not only from the charges
            // passed in. For example, if three items are on the invoice and two are paid, the
            // status becomes PartialPayment; if all three are paid, it becomes Paid.
            EStatus NewStatus = EStatus.Paid;
            foreach (LineItem li in LineItems)
            {
                if (!li.Charge.Paid)
                {
                    NewStatus = EStatus.PartialPayment;
                    break;
                }
            }
            // Save runs only when the status actually changes, which also refreshes Text.
            if (NewStatus != Status)
            {
                Status = NewStatus;
                Save();
            }
            // A paid or partial-payment event is saved on every call, even when nothing was paid
            // and the status did not change.
            HQ.ActionSys.Event PaidEvent = new HQ.ActionSys.Event((NewStatus == EStatus.Paid) ? EInvoiceEvents.eInvoicePaid : EInvoiceEvents.eInvoicePartialPayment, Key);
            PaidEvent.Save(mConnMgr);
        }
        /// <summary>
        /// Moves only forward: Open, Ready and Prepared become Sent, while Sent and every later
        /// value, including Created and Unknown, return unchanged.
        /// </summary>
        internal void MarkSent()
        {
            if (Status >= EStatus.Sent)
                return;
            Status = EStatus.Sent;
            MarkSent(mConnMgr, Key);
        }


        /// <summary>
        /// Turns charges into this invoice's line items by key, taking the first match for each,
        /// and skips charges that are not on the invoice.
        /// </summary>
        internal void RemovePayments(List<Charge> inCharges)
        {
            List<LineItem> Items = new List<LineItem>();
            foreach (Charge c in inCharges)
            {
                foreach (LineItem li in LineItems)
                {
                    if (li.Charge.Key == c.Key) 
                    { 
                        Items.Add(li);
                        break;
                    }
                }
            }
            RemovePayments(Items);
        }
        /// <summary>
        /// Undoes a payment only when the charge is Paid and its payments row has invoice type and
        /// a CheckNo equal to this invoice's Number. Payments recorded any other way are left
        /// alone.
        /// </summary>
        internal void RemovePayments(List<LineItem> inLineItems)
        {
            if (inLineItems == null || inLineItems.Count == 0)
                return;
            #region Prepare for transaction
            // The loop's statements are wrapped in an explicit BEGIN and COMMIT issued on the same
            // connection.
            string Sql = "BEGIN";
            Query Check = new Query(mConnMgr, false);
            NonQuery Fix = new NonQuery(mConnMgr, Sql);
            Fix.Exec();
            #endregion
            foreach(LineItem li in inLineItems)
            {
                if (li.Charge.Paid)
                {
                    Charge c = li.Charge;
                    Sql = $"SELECT Type, CheckNo FROM payments WHERE {PrimaryKey.WhereClause}";
                    Check.Reset(Sql);
                    c.PaymentKey.AddWhereParms(Check);
                    DataTable Data = Check.Run();
                    if (Data.Rows.Count == 1)
                    {
                        DataRow row = Data.Rows[0];
                        // Type is read as a boxed long and narrowed to int before it is compared
                        // with the enum value.
                        if ((int)(long)row["Type"] == (int)PaymentInfo.EPaymentType.eInvoice
                            && row["CheckNo"] as string == Number)
                        {

                            // The links to the payment are cleared in charges, invoice_items and,
                            // for test-series charges, testseries before the payments row is
                            // deleted.
                            Sql = $"UPDATE charges SET Paid=@Paid WHERE { PrimaryKey.WhereClause}";
                            Fix.Reset(Sql);
                            c.Key.AddWhereParms(Fix);
                            Fix.AddInputParameter("@Paid", false);
                            Fix.Run();
                            Sql = $"UPDATE invoice_items SET FK_Payments=@FK_Payments WHERE { PrimaryKey.WhereClause}";
                            Fix.Reset(Sql);
                            li.Key.AddWhereParms(Fix);
                            Fix.AddInputParameter("@FK_Payments", null);
                            Fix.Run();
                            if (c.ReferenceOwner == PrimaryKey.EOwner.eTestSeries)
                            {
                                Sql = $"UPDATE testseries SET FK_Payments=@FK_Payments WHERE { PrimaryKey.WhereClause}";
                                Fix.Reset(Sql);
                                c.ReferenceKey.AddWhereParms(Fix);
                                Fix.AddInputParameter("@FK_Payments", null);
                                Fix.Run();
                            }
                            Sql = $"DELETE FROM payments WHERE {PrimaryKey.WhereClause}";
                            Fix.Reset(Sql);
                            c.PaymentKey.AddWhereParms(Fix);
                            Fix.Run();
                            // The in-memory charge is reset to match the database, and UpdateItems
                            // is then called on it.
                            c.Paid = false;
                            c.PaymentKey = null;
                            c.UpdateItems();
                        }
                    }
                }
            }
            #region close transaction
            Sql = "COMMIT";
            Fix.Reset(Sql);
            Fix.Exec();
            Check.Close();
            Fix.Close();
            #endregion
            // Only a Paid invoice is moved back, and only to PartialPayment, once any line item is
            // unpaid. The status never drops lower here, even when every payment was removed.
            if (Status == EStatus.Paid)
            {
                foreach (LineItem li in LineItems)
                {
                    if (!li.Charge.Paid)
                    {
                        Status = EStatus.PartialPayment;
                        Save();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Voided and the higher Created and Unknown values return at once. PartialPayment and Paid
        /// first lose their invoice payments. Then every charge is detached and the invoice is
        /// saved as Voided with an event.
        /// </summary>
        internal void MarkVoid()
        {
            if (Status >= EStatus.Voided)
                return;
            if (Status >= EStatus.PartialPayment)
                RemovePayments(LineItems);
            RemoveAllCharges();
            Status = EStatus.Voided;
            Save();
            HQ.ActionSys.Event VoidEvent = new HQ.ActionSys.Event(EInvoiceEvents.eInvoiceVoided, Key);
            VoidEvent.Save(mConnMgr);
        }

        /// <summary>
        /// Without inForceOpen, only Open and Ready invoices are reopened. With it, any status,
        /// Voided included, is set back to Open.
        /// </summary>
        internal void MarkOpen(bool inForceOpen = false)
        {
            if (Status > EStatus.Ready && !inForceOpen)
            {
                return;
            }
            Status = EStatus.Open;
            MarkOpen(mConnMgr, Key);
        }

        /// <summary>
        /// Moves only Open invoices forward to Ready; every higher value returns unchanged.
        /// </summary>
        internal void MarkReady()
        {
            if (Status >= EStatus.Ready)
                return;
            Status = EStatus.Ready;
            MarkReady(mConnMgr, Key);
        }
        #endregion
        #region Shared
        /// <summary>
        /// Sets the stored status to Open, logs it and records an opened event. It works from a key
        /// alone and does not touch any loaded Invoice object.
        /// </summary>
        public static void MarkOpen(ConnMgr inConnMgr, PrimaryKey inInvoiceKey)
        {
            Mark(inConnMgr, inInvoiceKey, EStatus.Open);
            HQ.ActionSys.Event VoidEvent = new HQ.ActionSys.Event(EInvoiceEvents.eInvoiceOpened, inInvoiceKey);
            VoidEvent.Save(inConnMgr);
        }
        public static void MarkReady(ConnMgr inConnMgr, PrimaryKey inInvoiceKey)
        {
            Mark(inConnMgr, inInvoiceKey, EStatus.Ready);
            HQ.ActionSys.Event ReadyEvent = new HQ.ActionSys.Event(EInvoiceEvents.eInvoiceReady, inInvoiceKey);
            ReadyEvent.Save(inConnMgr);
        }
        /// <summary>
        /// A prepared event gets the document key as a foreign key only when one is given.
        /// </summary>
        public static void MarkPrepared(ConnMgr inConnMgr, PrimaryKey inInvoiceKey, PrimaryKey inDocKey)
        {
            Mark(inConnMgr, inInvoiceKey, EStatus.Prepared);
            HQ.ActionSys.Event PreparedEvent = new HQ.ActionSys.Event(EInvoiceEvents.eInvoicePrepared, inInvoiceKey);
            if (inDocKey != null)
                PreparedEvent.SetForeignKey(inDocKey, PrimaryKey.EOwner.eDocument);
            PreparedEvent.Save(inConnMgr);
        }
        public static void MarkSent(ConnMgr inConnMgr, PrimaryKey inInvoiceKey)
        {
            Mark(inConnMgr, inInvoiceKey, EStatus.Sent);
            HQ.ActionSys.Event SentEvent = new HQ.ActionSys.Event(EInvoiceEvents.eInvoiceSent, inInvoiceKey);
            SentEvent.Save(inConnMgr);
        }
        /// <summary>
        /// Writes the status as an int to the invoice row matching the key, then adds a log row for
        /// the connection's current user.
        /// </summary>
        private static void Mark(ConnMgr inConnMgr, PrimaryKey inInvoiceKey, EStatus inStatus)
        {
            string Sql = $"UPDATE invoices SET Status=@Status WHERE {PrimaryKey.WhereClause}";
            NonQuery Change = new NonQuery(inConnMgr, Sql);
            inInvoiceKey.AddWhereParms(Change);
            Change.AddInputParameter("@Status", (int)inStatus);
            Change.Run();
            Change.Close();
            Log(inConnMgr, inInvoiceKey, inStatus, inConnMgr.UserKey);
        }
        /// <summary>
        /// Reads the stored status directly; it returns Unknown when the key matches no row or more
        /// than one row.
        /// </summary>
        public static EStatus CurrentStatus(ConnMgr inConnMgr, PrimaryKey inInvoiceKey)
        {
            string Sql = $"SELECT Status FROM invoices WHERE {PrimaryKey.WhereClause}";
            Query q = new Query(inConnMgr, Sql,"invoices",false);
            inInvoiceKey.AddWhereParms(q);
            DataTable Data = q.Run();
            q.Close();
            if (Data.Rows.Count != 1)
                return EStatus.Unknown;
            return (EStatus)(int)Data.Rows[0]["Status"];
        }
        /// <summary>
        /// Returns a translated label for each event, falling back to the English text given here.
        /// Unlisted events get the literal "Unknown".
        /// </summary>
        public static string EventMessage(EInvoiceEvents inEvent)
        {
            switch (inEvent)
            {
                case EInvoiceEvents.eInvoiceCreated:
                    return CTranslator.TranslateInternal(EInvoiceEvents.eInvoiceCreated, "Invoice Created", AccountingLocalization.ResourceManager);
                case EInvoiceEvents.eInvoiceOpened:
                    return CTranslator.TranslateInternal(EInvoiceEvents.eInvoiceOpened, "Invoice Opened", AccountingLocalization.ResourceManager);
                case EInvoiceEvents.eInvoicePaid:
                    return CTranslator.TranslateInternal(EInvoiceEvents.eInvoicePaid, "Invoice Paid", AccountingLocalization.ResourceManager);
                case EInvoiceEvents.eInvoicePartialPayment:
                        return CTranslator.TranslateInternal(EInvoiceEvents.eInvoicePartialPayment, "Invoice Partial Payment", AccountingLocalization.ResourceManager);
                case EInvoiceEvents.eInvoiceReady:
                    return CTranslator.TranslateInternal(EInvoiceEvents.eInvoiceReady, "Invoice Ready", AccountingLocalization.ResourceManager);
                case EInvoiceEvents.eInvoicePrepared:
                    return CTranslator.TranslateInternal(EInvoiceEvents.eInvoicePrepared, "Invoice Prepared", AccountingLocalization.ResourceManager);
                case EInvoiceEvents.eInvoiceSent:
                    return CTranslator.TranslateInternal(EInvoiceEvents.eInvoiceSent, "Invoice Sent", AccountingLocalization.ResourceManager);
                case EInvoiceEvents.eInvoiceVoided:
                    return CTranslator.TranslateInternal(EInvoiceEvents.eInvoiceVoided, "Invoice Voided", AccountingLocalization.ResourceManager);
                case EInvoiceEvents.eProcessDelayedInvoices:
                    return CTranslator.TranslateInternal(EInvoiceEvents.eProcessDelayedInvoices, "Invoice (Process Ready)", AccountingLocalization.ResourceManager);
                default:
                    return "Unknown";
            }
        }
        /// <summary>
        /// Returns a translated status name; values outside the enum return the untranslated
        /// "&lt;Unknown&gt;".
        /// </summary>
        public static string StatusStr(EStatus inStatus)
        {
            switch (inStatus)
            {
                case EStatus.Created:
                    return CTranslator.TranslateInternal(EStatus.Created, "Created", AccountingLocalization.ResourceManager);
                case EStatus.Open:
                    return CTranslator.TranslateInternal(EStatus.Open, "Open", AccountingLocalization.ResourceManager);
                case EStatus.Ready:
                    return CTranslator.TranslateInternal(EStatus.Ready, "Ready", AccountingLocalization.ResourceManager);
                case EStatus.Prepared:
                    return CTranslator.TranslateInternal(EStatus.Prepared, "Prepared", AccountingLocalization.ResourceManager);
                case EStatus.Sent:
                    return CTranslator.TranslateInternal(EStatus.Sent, "Sent", AccountingLocalization.ResourceManager);
                case EStatus.PartialPayment:
                    return CTranslator.TranslateInternal(EStatus.PartialPayment, "Partial Payment", AccountingLocalization.ResourceManager);
                case EStatus.Paid:
                    return CTranslator.TranslateInternal(EStatus.Paid, "Paid", AccountingLocalization.ResourceManager);
                case EStatus.Voided:
                    return CTranslator.TranslateInternal(EStatus.Voided, "Voided", AccountingLocalization.ResourceManager);
                case EStatus.Unknown:
                    return CTranslator.TranslateInternal(EStatus.Unknown, "Unknown", AccountingLocalization.ResourceManager);
                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// Appends one invoice_log row with the invoice, the user, the status code and the current
        /// time. Nothing is updated or deduplicated.
        /// </summary>
        public static void Log(ConnMgr inConnMgr, PrimaryKey inInvoiceKey, EStatus inStatus, PrimaryKey inUserKey)
        {
            string Sql = $"INSERT invoice_log SET FK_Invoices=@FK_Invoices, FK_Users=@FK_Users, StatusCode=@StatusCode, LogDate=@LogDate";
            NonQuery Log = new NonQuery(inConnMgr, Sql);
            Log.AddInputParameter("@FK_Invoices", inInvoiceKey);
            Log.AddInputParameter("@FK_Users", inUserKey);
            Log.AddInputParameter("@StatusCode", inStatus);
            Log.AddInputParameter("@LogDate", DateTime.Now);
            Log.Run();
            Log.Close();
        }
        /// <summary>
        /// Returns every log row for the invoice in the order the query yields them, with dates as
        /// short date strings and statuses as localized names.
        /// </summary>
        public static List<CLogEntry> GetLog(ConnMgr inConnMgr, PrimaryKey inInvoiceKey)
        {
            // The LEFT JOIN keeps entries whose user row is missing, and their UserName is then
            // null.
            string Sql = $"SELECT FullName, LogDate, StatusCode FROM invoice_log LEFT JOIN users ON users.PK_Index=invoice_log.FK_Users WHERE FK_Invoices=@FK_Invoices";
            Query q = new Query(inConnMgr, Sql, "invoice_logs", false);
            q.AddInputParameter("@FK_Invoices", inInvoiceKey);
            DataTable Data = q.Run();
            q.Close();
            List<CLogEntry> Entries = new List<CLogEntry>();
            foreach (DataRow row in Data.Rows)
            {
                CLogEntry Entry = new CLogEntry()
                {
                    UserName = row["FullName"] as string,
                    LogDate = ((DateTime)row["LogDate"]).ToShortDateString(),
                    Status = StatusStr((EStatus)(int)row["StatusCode"])
                };
                Entries.Add(Entry);
            }
            return Entries;
        }
        /// <summary>
        /// Holds one log entry as ready-to-show strings rather than typed values.
        /// </summary>
        public class CLogEntry
        {
            public string UserName { get; set; }
            public string Status { get; set; }
            public string LogDate { get; set; }
            public CLogEntry() { }
        }
        #endregion
        /// <summary>
        /// The numeric order matters: MarkSent, MarkReady, MarkOpen, MarkVoid and the
        /// PartialPayment check compare statuses with &lt; and &gt;. Created and Unknown sit above
        /// Voided, so they count as later than every working status in those checks.
        /// </summary>
        public enum EStatus
        {
            Open = 0,
            Ready = 10,
            Prepared = 20,
            Sent = 30,
            PartialPayment = 40,
            Paid = 50,
            Voided = 99,
            Created = 998,
            Unknown = 999
        }
    }
}
