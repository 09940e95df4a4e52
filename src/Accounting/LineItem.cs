using System;
using System.Data;
namespace HQ.Accounting
{
    /// <summary>
    /// Contains an invoice line item
    /// </summary>
    public class LineItem : PKListItem
    {
        /// <summary>
        /// Parent invoice
        /// </summary>
        public Invoice Invoice { get; set; }
        /// <summary>
        /// Charge associated with this item
        /// </summary>
        public Charge Charge { get; set; }

        /// <summary>
        /// Load ctor
        /// </summary>
        /// <param name="inConnMgr">Data connection</param>
        /// <param name="inRow">Data</param>
        /// <param name="inInvoice">Parent invoice</param>
        public LineItem(ConnMgr inConnMgr, DataRow inRow, Invoice inInvoice) : base(inRow)
        {
            // The charge is loaded separately from the FK_Charges column of the row, costing one
            // extra lookup per item.
            Invoice = inInvoice;
            PrimaryKey chargeKey = new PrimaryKey(inRow, "FK_Charges", PrimaryKey.EOwner.eUnknown);
            Charge = Charge.Load(inConnMgr, chargeKey);
        }
        /// <summary>
        /// Internal CTOR
        /// </summary>
        /// <param name="inKey">Primary key</param>
        /// <param name="inCharge">Charge</param>
        /// <param name="inInvoice">Parent invoice</param>
        private LineItem(PrimaryKey inKey, Charge inCharge, Invoice inInvoice) : base(inKey)
        {
            Invoice = inInvoice;
            Charge = inCharge;
        }
        /// <summary>
        /// CTOR for making a new entry
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inCharge"></param>
        /// <param name="inInvoice"></param>
        public LineItem(ConnMgr inConnMgr, Charge inCharge, Invoice inInvoice) : base((PrimaryKey)null)
        {
            // The charge is linked both ways before Save so it carries the invoice key and number.
            Invoice = inInvoice;
            Charge = inCharge;
            inCharge.Invoice = inInvoice;
            inCharge.InvoiceKey = inInvoice.Key;
            inCharge.InvoiceNum = inInvoice.Number;

            // Saving right away gives the item its key; Save throws if the invoice or charge has
            // not been saved.
            Save(inConnMgr);
        }
        /// <summary>
        /// Load from primary key
        /// </summary>
        /// <param name="inConnMgr">Data connection</param>
        /// <param name="inCharge">Parent charge</param>
        /// <param name="inInvoice">Parent invoice</param>
        public static LineItem Load(ConnMgr inConnMgr, Charge inCharge, Invoice inInvoice)
        {
            const string sql = "SELECT PK_Index FROM invoice_items WHERE FK_Invoices=@FK_Invoices AND FK_Charges=@FK_Charges";

            Query cmd = new Query(inConnMgr, sql, "invoice_items");

            cmd.AddInputParameter("@FK_Invoices", inInvoice.Key);
            cmd.AddInputParameter("@FK_Charges", inCharge.Key);

            DataTable? dt = cmd.Run();

            cmd.Close();

            // Returns null when there is no link, and also when there is more than one link for
            // the pair.
            if (dt.Rows.Count != 1)
                return null;

            return new LineItem(new PrimaryKey(dt.Rows[0]["PK_Index"], PrimaryKey.EOwner.eUnknown), inCharge, inInvoice);
        }
        /// <summary>
        /// Save the item
        /// </summary>
        /// <param name="inConnMgr">Data connection</param>
        public void Save(ConnMgr inConnMgr)
        {
            // Both keys are required because they are written as the link's foreign keys.
            if (Invoice.Key == null)
                throw new Exception("Cannot use unsaved invoice");
            if (Charge.Key == null)
                throw new Exception("Cannot use unsaved charge entry");

            // A missing key means the row is not yet stored, so it is inserted; otherwise the row
            // with this key is updated.
            string sql = Key == null ? "INSERT" : "UPDATE";
            sql += " invoice_items SET FK_Invoices=@FK_Invoices, FK_Charges=@FK_Charges, FK_Payments=@FK_Payments";

            if (Key != null)
                sql += " WHERE " + PrimaryKey.WhereClause;

            NonQuery cmd = new NonQuery(inConnMgr, sql);

            if (Key != null)
                Key.AddWhereParms(cmd);

            cmd.AddInputParameter("@FK_Invoices", Invoice.Key);
            cmd.AddInputParameter("@FK_Charges", Charge.Key);
            // The payment link is copied from the charge on each save, so it follows the charge's
            // current payment.
            cmd.AddInputParameter("@FK_Payments", Charge.PaymentKey);

            // For an insert this returns the new key; for an update it passes the existing key.
            Key = cmd.Run(Key);
            cmd.Close();
        }
        /// <summary>
        /// Delete this link
        /// </summary>
        /// <param name="inConnMgr">Data connection</param>
        public void Delete(ConnMgr inConnMgr)
        {
            // An unsaved link has no row to delete.
            if (Key == null)
                return;

            string sql = "DELETE FROM invoice_items WHERE " + PrimaryKey.WhereClause;

            NonQuery cmd = new NonQuery(inConnMgr, sql);
            Key.AddWhereParms(cmd);
            cmd.Run();
            cmd.Close();
            // Clearing the key means a later Save inserts a new row.
            Key = null;
            Invoice = null;
            if (Charge != null)
            {
                // Clears the charge's invoice fields in memory only; the charge itself is not
                // saved here.
                Charge.Invoice = null;
                Charge.InvoiceKey = null;
                Charge.InvoiceNum = null;
            }
        }
    }
}
