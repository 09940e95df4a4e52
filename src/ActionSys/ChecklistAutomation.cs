/*
 * Runs checklist automation for one event. Employee news or action events whose foreign record
 * links through "received" to a receivable also automate that receivable's checklist. Then the
 * checklist of the event's own foreign owner and key is automated. An exception from either step
 * is logged, not passed on.
 */
using System.Data.SqlClient;
using HQ.App;

namespace HQ.ActionSys;

internal class ChecklistAutomation
{
    /// <summary>
    /// Entry point that wraps ProcessEvent. An exception from the query or from either checklist
    /// call is logged with the localized error text and is not rethrown to the caller.
    /// </summary>
    public static async Task Process(ConnMgr inConnMgr, IUserInterface ui, Event e, Logger logger)
    {
        try
        {
            await ProcessEvent(inConnMgr, ui, e, logger);
        }
        catch (Exception inE)
        {
            logger.Error(inE, ActionSysLocalization.s_ChecklistAutoErr, null);
        }
    }

    private static async Task ProcessEvent(ConnMgr inConnMgr, IUserInterface ui, Event e, Logger logger)
    {
        //special case, employee event is also affecting the Tracked Object (Receivable didn't receive the bill)
        //& (so update both Employee and Receivable checklists)
        PrimaryKey.EOwner detType = e.ForeignOwner;
        PrimaryKey detKey = e.ForeignKey;

        if (e.Owner == PrimaryKey.EOwner.eEmployee)
        {
            Employee.EEvents empEvent = (Employee.EEvents)e.EventCode;
            if (empEvent is Employee.EEvents.eNews or Employee.EEvents.eAction)
            {
                // Looks up the FK_Receivables value reached through "received" from the event's
                // foreign key. A null result skips the receivable step, leaving only the main
                // automation below.
                PrimaryKey invoiceReceivableKey = Query.QuickQuery(inConnMgr, detKey, "received",
                    "FK_Receivables", (PrimaryKey)null);
                if (invoiceReceivableKey != null)
                {
                    logger.Log(ActionSysLocalization.s_ChecklistAutoEmp, null);

                    await DynamicChecklist.AutomateChecklist(inConnMgr, e.Owner, e.EventCode,
                        PrimaryKey.EOwner.eReceivable, invoiceReceivableKey,
                        ActionSysLocalization.s_ChecklistAutoSet);
                }
            }
        }

        logger.Log($"{ActionSysLocalization.s_AutomatingChecklist} {e.Owner} event {e.EventCode}", null);

        // Runs for every event that gets this far, including employee events that already updated
        // a receivable above. It uses the foreign owner and key read at the start.
        await DynamicChecklist.AutomateChecklist(inConnMgr, e.Owner, e.EventCode, detType, detKey,
            ActionSysLocalization.s_ChecklistAutoSet);
    }
}
