/*
 * Declares the billing enumerations and two static helpers that turn event and status values into
 * display text. The enumerations cover batch dependency roles, batch and billing statuses, account
 * entry kinds, week codes, events and bit flag options. Both helpers are fixed switches from an
 * enum value to a string, and neither reads any state.
 */
using System;

namespace HQ;

public class Billing
{
    public enum EARBatchDepType
    {
        eSupervisor = -1,
        eSubordinate = 0,
        eCoupledPeer = 1
    }
    public enum EARBatchStatus
    {
        eOpen = 0,
        eReady = 1,
        eStarted = 2,
        eComplete = 3,
    }
    public enum EAcctEntryType
    {
        eRegular = 0,
        eOvertime = 1,
        eEquipment = 2
    }
    public enum EBillingDataWeekCode
    {
        eNormal = 0,
        eBiWeekly = 1000,
        /// <summary>
        /// With no explicit value, eMonthly takes the previous member plus one, so it equals 1001.
        /// </summary>
        eMonthly
    }
    public enum EBillingEvents
    {
        eNone = 0,
        eReady = 1,
        eNotReady = 2,
        eBatchReady = 10,
        eBatchNotReady = 11,
        eProcess = 20
    }
    /// <summary>
    /// Each single option is a distinct power of two, so options combine with bitwise OR and are
    /// tested by mask; the last two members each set several bits at once.
    /// </summary>
    [Flags]
    public enum EBillingOptions
    {
        eNone = 0,
        eProcessEachSite = 1,
        eProcessEachPost = 2,
        eAlwaysEmail = 4,
        eAverageRates = 8,
        eBillOvertime = 16,
        eInvoiceDetailSites = 1024,
        eInvoiceDetailPosts = 2048,
        eInvoiceMonthly = 4096,
        eInvoiceBiweekly = 16384,
        eNoInvoice = 8192,
        eAllowAutoHoldOvers = 32768,
        eDontBillStandIns = 65536,
        eAllowEarlyStarts = 131072,
        eShowEmployeeNames = 1048576,
        eShowActualShifts = 4194304,
        eSeperateSupervisors = 8388608,
        eShowAssignments = 16777216,

        eAllOptions = 30408704,
        eSeperateInvoices = 30429184
    }
    public enum EBillingStatus
    {
        eOpen = 0,
        eReady = 1,
        eStarted = 2,
        eComplete = 3,
        eCancelled = 4
    }
    /// <summary>
    /// Values outside the six named events, such as an integer cast into the enum, reach the
    /// default branch and return "&lt;Unknown&gt;".
    /// </summary>
    public static string EventMessage(EBillingEvents inEvent)
    {
        switch (inEvent)
        {
            case EBillingEvents.eNone: return "None";
            case EBillingEvents.eNotReady: return "Billing Not Ready";
            case EBillingEvents.eReady: return "Billing Ready";
            case EBillingEvents.eBatchNotReady: return "Billing Batch Not Ready";
            case EBillingEvents.eBatchReady: return "Billing Batch Ready";
            case EBillingEvents.eProcess: return "Process Billing";
            default: return "<Unknown>";
        }
    }
    /// <summary>
    /// Undefined values leave the switch unmatched and return "Unknown", without the angle brackets
    /// that EventMessage uses.
    /// </summary>
    public static string Status(EBillingStatus inStatus)
    {
        switch (inStatus)
        {
            case EBillingStatus.eOpen: return "Open";
            case EBillingStatus.eReady: return "Ready";
            case EBillingStatus.eStarted: return "Started";
            case EBillingStatus.eComplete: return "Complete";
            case EBillingStatus.eCancelled: return "Cancelled";
        }
        return "Unknown";
    }

}
