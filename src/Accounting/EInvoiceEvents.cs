/*
 * Invoice event codes backed by int, with explicit gapped values so each code keeps its number
 * when members are added.
 */
namespace HQ.Accounting
{
    public enum EInvoiceEvents : int
    {
        eInvoiceCreated = 0,
        eInvoiceOpened = 1,
        eInvoiceReady = 10,
        eInvoicePrepared = 15,
        eInvoiceSent = 20,
        eInvoicePartialPayment = 40,
        eInvoicePaid = 50,
        eInvoiceVoided = 99,
        eProcessDelayedInvoices = 100
    }
}
