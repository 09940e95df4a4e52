using System.Windows.Forms;

namespace HQ.Accounting
{
    public class InvoicePlanSup
    {
        /// <summary>
        /// Each value is a distinct bit, so options can be combined with |.
        /// </summary>
        public enum EOptions
        {
            None=0,
            PrintInvoice = 1,
            PrintChargeReport = 1 << 3,
            IgnoreErrors = 1 << 4,
            ProcessASAP = 1 << 5
        }

        /// <summary>
        /// The stored bit of an option, for SQL that tests invoice_plans.Options.
        /// </summary>
        public static int OptionValue(EOptions inOption)
        {
            return (int)inOption;
        }
    }
}
