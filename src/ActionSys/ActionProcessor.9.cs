using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Diagnostics;
using System.Threading;
using HQ;
using HQ.App;


namespace HQ.ActionSys
{
   /// <summary>
   /// This class contains the methods needed for automatic processing of events.
   /// </summary>
   public partial class ActionProcessor
      : IDisposable
   {
      /// <summary>
      /// Complete the action to event if necessary
      /// </summary>
      /// <param name="inEvent">the event to process</param>
      /// <param name="logger">an HQ.App.Logger in which to log the memo status to the action database log</param>
      protected void Complete (IUserInterface ui, Event inEvent, Logger logger)
      {
         ui.ShowMessage(ActionSysLocalization.s_CompletingEvent);
         // Without a key the WHERE clause cannot be built. The event is logged and is not marked
         // inactive.
         if (inEvent.Key == null)
         {
            logger.Error(ActionSysLocalization.s_EventNull, null);
            return;
         }

         bool tryAgain = true; // Varibale to track retries.
         int trycount = 0;
         while (tryAgain)
         {
            // The flag is reset on every pass. Only a caught database exception sets it again, so
            // a clean run leaves the loop after one pass.
            tryAgain = false;
            trycount++;
            NonQuery nq = null;
            if( inEvent.Update )
            {
               // UPDATE
               try
               {
                  string sql = "UPDATE actions_events " +
                               "SET FireTime=@FireTime, ExpTime=@ExpTime, Status=@Status, Options=@Options " +
                               "WHERE " + PrimaryKey.WhereClause;
                  nq = new NonQuery(mConnMgr, sql, false); // Pool shouldn't have anything yet since this is the first time this connection is used.
                  inEvent.Key.AddWhereParms(nq);
                  nq.AddInputParameter("@Status", (int)inEvent.Status);
                  nq.AddInputParameter("@Options", (int)inEvent.Options);
                  nq.AddInputParameter("@FireTime", inEvent.FireTime);
                  nq.AddInputParameter("@ExpTime", inEvent.ExpTime);
                  nq.Run();
                  nq.Close();
               }
               catch (Exception ex)
               {
                  logger.Error(ex, $"{ActionSysLocalization.s_EventUpdateFailed} {inEvent.Key.Index}", null);
                  try{ nq?.Close(); } catch { }
                  // Killing the pools makes the next attempt open a fresh connection rather than
                  // reuse one that may be broken.
                  mConnMgr.KillPools();
                  Thread.Sleep(1000);  // Give a chance for the pool to clear out.
                  tryAgain = true;
               }
            }
            else
            {
               // DELETE
               try
               {
                  string sql = "DELETE FROM actions_events WHERE " + PrimaryKey.WhereClause;
                  nq = new NonQuery(mConnMgr, sql);
                  inEvent.Key.AddWhereParms(nq);
                  nq.Run();
                  // The parameter rows are deleted on the same NonQuery after the event row, and
                  // the whole thing is retried together. A failure here also repeats the first
                  // delete, which then matches nothing.
                  if (inEvent.HasParms == true)
                  {
                     // If the event has parameters, delete them as well.
                     sql = "DELETE FROM actions_eventparms WHERE FK_Events=@FK_Events";
                     nq.Reset(sql);
                     nq.AddInputParameter("@FK_Events", inEvent.Key);
                     nq.Exec();
                  }
                  nq.Close();
               }
               catch (Exception ex)
               {
                  logger.Error(ex, $"{ActionSysLocalization.s_DeleteEventFailed} {inEvent.Key.Index}", null);
                  try{ nq?.Close(); } catch { }
                  mConnMgr.KillPools();
                  Thread.Sleep(1000);  // Give a chance for the pool to clear out.
                  tryAgain = true;
               }
            }
            // This check runs after each attempt, so there are at most 5 attempts. With the 1
            // second sleep after each failure, a failing event takes about 5 seconds before it is
            // given up.
            if(trycount >= 5)
            {
               logger.Error($"Trycount limit reached.  Event {inEvent.Key.Index} could not be updated/deleted.", null);
               break;
            }
         }

         // This runs whether the update or delete succeeded or the retry limit was hit, so the
         // event is always released.
         EventNoLongerActive(inEvent);
         ui.ClearMessage();
      }

      #region Worker
      /// <summary>
      /// RunWorker must be run in its own thread
      /// </summary>
      public void RunWorker()
      {
         Logger logger = mLogger.GetThreadLogger(Thread.CurrentThread.Name);
         logger.Log(ActionSysLocalization.s_WorkerEventStarting, null);
         IUserInterface ui = mMainUI.GetThreadUI(Thread.CurrentThread.Name);

         int actionsProc = 0;
         int indicatorPos = 0;

         // The loop checks mStop only between events. An event being processed always finishes
         // before the worker stops.
         while( mStop == false )
         {
            if (mPause == true) // In pause mode
            {
               try
               {
                  ui.ShowMessage(string.Format(ActionSysLocalization.s_WorkerPaused.Replace("\\r\\n", "\r\n"), logger.Errors, actionsProc));
                  // While paused, the loop checks mStop at most once a minute, so a stop can take
                  // up to 60 seconds to be noticed.
                  Thread.Sleep(60000); // Sleep for 60 seconds if paused
               }
               catch { }
            }
            else // not in pause mode
            {
               Event e = Dequeue();
               if( e == null )
               {
                  // Nothing to process...
                  // Sleep for 1/2 second...
                  try
                  {
                     ui.ShowMessage(string.Format(ActionSysLocalization.s_WorkerSleeping.Replace("\\r\\n", "\r\n"), logger.Errors, kIndicators[indicatorPos], actionsProc));
                     Thread.Sleep(500);
                     ui.ClearMessage();
                  }
                  catch { }
                  // indicatorPos cycles through kIndicators and wraps to 0 at the end, so it never
                  // indexes past the array.
                  indicatorPos++;
                  if (indicatorPos >= kIndicators.Length)
                     indicatorPos = 0;
               }
               else
               {
                  //Process the event...
                  ui.ShowMessage(ActionSysLocalization.s_ReceivedEvent);
                  logger.Debug(string.Format(ActionSysLocalization.s_ProcessingEventNote, e.EventCode, e.Owner));
                  logger.StartSection();
                  try
                  {
                     // Handle checklist events
                     ChecklistAutomation.Process(mConnMgr, ui, e, logger).GetAwaiter().GetResult();

                     // Ignored events are never passed to Complete. They are not updated, not
                     // deleted and not counted.
                     if (IgnoreEvent(e, logger) == false)
                     {
                        if (PreProcessEvent(ui, e, logger) == true)
                        {
                           ProcessEvent(ui, e, logger);
                        }
                        // The event counts as processed and is completed even when PreProcessEvent
                        // returned false and no triggers ran.
                        mEventsProcessed++;
                        actionsProc++;
                        Complete(ui, e, logger);
                     }
                     logger.StopSection();
                     logger.Debug(ActionSysLocalization.s_EventComplete);
                     ui.ClearMessage();
                  }
                  catch (Exception ex)
                  {
                     ui.ShowMessage(ActionSysLocalization.s_EventFatalError + ": " + ex.Message);
                     EventNoLongerActive(e);
                     logger.StopSection();
                     logger.Error(ex, ActionSysLocalization.s_EventProcFailed, null);
                     Exception tempEx = ex.InnerException;
                     // Each inner exception with a non-empty message is logged separately, so the
                     // whole chain appears in the log.
                     while (tempEx != null)
                     {
                        if (!string.IsNullOrEmpty(tempEx.Message))
                           logger.Error(tempEx, "Inner Exception", null);
                        tempEx = tempEx.InnerException;
                     }
                  }

                  // Clear out the logger's section for the next run
                  logger.ResetSection();
               }
            }
         }

         logger.Log(ActionSysLocalization.s_WorkerStopped, null);
         logger.Close();
         ui.ShowMessage(ActionSysLocalization.s_Stopped);
         ui.Close();
      }

      /// <summary>
      /// Check for events we should ignore rather than process.
      /// </summary>
      /// <param name="e">the event to process</param>
      /// <param name="logger">HQ.App.Logger to log status to</param>
      /// <returns>true if the event should be ignored, false if it should be processed</returns>
      private bool IgnoreEvent(Event e, Logger logger)
      {
         // Only the Debug flag causes an event to be ignored. The logger is currently unused here.
         if (e.Debug)
            return true;

         return false;
      }

      /// <summary>
      /// Check for events that don't have triggers and need to be handled directly.
      /// </summary>
      /// <param name="e">the event to process</param>
      /// <param name="logger">HQ.App.Logger to log status to</param>
      /// <returns>true if they have been processed by this method, false if they have not and should be processed by other methods</returns>
      private bool PreProcessEvent(IUserInterface ui, Event e, Logger logger)
      {
         ui.ShowMessage(ActionSysLocalization.s_PreprocessingEvent);
         logger.StartSection();
         // Owners with no case here keep true and go on to trigger processing. A pre-processor
         // returning false stops ProcessEvent for that event.
         bool retVal = true;

         switch (e.Owner)
         {
         case PrimaryKey.EOwner.eEmployee:
            retVal = PreProcessEmployeeEvents(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eTestSeries:
            retVal = PreProcessTestEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eSchPolygraph:
            retVal = PreProcessTestEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eVideoRequest:
            retVal = PreProcessTestEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eClient:
            retVal = PreProcessClientEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eContact:
            retVal = PreProcessClientEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eBugReport:
            retVal = PreProcessBugReportEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eInvoice:
            retVal = PreProcessInvoiceEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eClass:
            retVal = PreProcessClassEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eDoor:
            retVal = PreProcessDoorEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.ePayroll:
            retVal = PreProcessNewPayrollEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eDeposit:
            retVal = PreProcessDepositEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eUser:
            retVal = PreProcessUserEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.ePPTMessage:
            retVal = PreProcessGeneralEvent(ui, e, logger);
            break;
         case PrimaryKey.EOwner.eUnknown:
            retVal = PreProcessGeneralEvent(ui, e, logger);
            break;
         }

         logger.StopSection();
         ui.ClearMessage();
         return retVal;
      }


      /// <summary>
      /// Process an event
      /// </summary>
      /// <param name="e">the event to process</param>
      /// <param name="logger">HQ.App.Logger to log status to</param>
      private void ProcessEvent(IUserInterface ui, Event e, Logger logger)
      {
         ui.ShowMessage(ActionSysLocalization.s_ProcessingEvent);
         //This list will hold all triggers which must be processed by this event...
         List<TriggerData> triggerData = TriggerData.FindTriggers(mConnMgr, e);

         if ((triggerData == null) || (triggerData.Count == 0))
         {
            logger.Debug(ActionSysLocalization.s_NoTriggers);
            return;
         }

         logger.Debug($"Found {triggerData.Count} triggers");
         logger.StartSection();

         foreach (TriggerData trigger in triggerData)
         {
            logger.Debug(ActionSysLocalization.s_ProcessingTrigger + " " + trigger.TriggerName);
            TriggerResult res = null;
            TriggerResult[] resArr = null;

            //Figure out what servicing trigger we're dealing with. Retrieve an array of results depending on what trigger we're handling...
            //Trigger based events: 
            switch (e.Owner)
            {
            case PrimaryKey.EOwner.eEmployee:
               resArr = ProcessEmployeeEvents(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eClient:
               resArr = ProcessClientEvents(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eBugReport:
               res = ProcessBugReportEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eStudent:
               res = ProcessStudentEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eClass:
               res = ProcessClassEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eInvoice:
               resArr = ProcessInvoiceEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eTestSeries:
               res = ProcessTestEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eSchPolygraph:
               res = ProcessTestEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eBugProject:
               res = ProcessBugProjectEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eBugModule:
               res = ProcessBugModuleEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eUser:
               res = ProcessUserEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.ePayroll:
               resArr = ProcessNewPayrollEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eSchBadge:
               res = ProcessBadgeScheduleEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eGroupMember:
               res = ProcessGroupMemberEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.ePPTMessage:
               res = ProcessGeneralEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eUnknown:
               res = ProcessGeneralEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eDocument:
               res = ProcessDocumentEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eDeposit:
               resArr = ProcessDepositEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eDoor:
               res = ProcessDoorEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eSchVacancy:
               res = ProcessVacancyEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eActualShift:
               res = ProcessSchedulingEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eEventReport:
               resArr = ProcessInternalReport(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eBilling:
               res = ProcessBillingEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eMasterlock:
               res = ProcessMasterlockEvent(ui, e, trigger, logger);
               break;
            case PrimaryKey.EOwner.eVideoRequest:
               res = ProcessTestEvent(ui, e, trigger, logger);
               break;
            }

            //No match? Don't even bother...
            if ((res == null) && (resArr == null))
            {
               logger.Debug(ActionSysLocalization.s_NoResults);
               continue;
            }

            //In certain cases (all single-row triggers) the array will only contain one row...  Make sure it gets handled correctly...
            if (resArr != null)
               if (resArr.Length == 1)
               {
                  res = resArr[0];
                  resArr = null;
               }

            //Load data for the trigger if necessary
            logger.Debug(ActionSysLocalization.s_LoadingActions);
            trigger.LoadActions(mConnMgr);
            if (trigger.Actions == null)
            {
               logger.Debug(ActionSysLocalization.s_NoActions);
            }
            else
            {
               logger.Debug("Found " + trigger.Actions.Count + " actions");
               //Loop through the returned data...
               if (resArr == null)
               {
                  //Single-row triggers:

                  logger.Debug(ActionSysLocalization.s_ActionsSingleRow);

                  foreach (ActionDetail ad in trigger.Actions)
                  {
                     if (ad != null)
                        ProcessAction(e, res, trigger, ad, ui, logger);
                  }
               }
               else
               {
                  //Multi-row triggers:

                  logger.Debug(ActionSysLocalization.s_ActionsMultiRows);

                  foreach (TriggerResult res2 in resArr)
                  {
                     if (res2 != null)
                     {
                        //Make sure the rows have actions defined for them...
                        //For each row...
                        foreach (ActionDetail ad in trigger.Actions)
                        {
                           if (ad != null)
                              ProcessAction(e, res2, trigger, ad, ui, logger);
                        }
                     } // End of if row defined
                  } // End of loop for all returned rows... 
               }
            }
         } // End of loop for all triggers

         logger.StopSection();
         logger.Debug(ActionSysLocalization.s_ProcessComplete);
      }

      /// <summary>
      /// Process an action
      /// </summary>
      /// <param name="logger">HQ.App.Logger to log status to</param>
      /// <param name="trigger">the action trigger which found this row - used for error messages, logging and other details</param>
      /// <param name="res">the result returned from the trigger which identifies the event we are dealing with, etc.</param>
      private void ProcessAction(Event e, TriggerResult res, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
      {
         //Divisions:
         //If action applies to specific divisions, ensure the selected event affects those divisions...  Skip for actions that 
         //can't be assigned divisions...
         if ((a.Divisions == null) || (a.Divisions.Count == 0))
         {
            //No divisions assigned to the action...
            //If it's trying to assign some, abort...  Otherwise skip the check.
            if ((res.Division != null) || (res.Divisions != null))
            {
               logger.Error(ActionSysLocalization.s_ActionNoDivs, null);
               return;
            }
         }
         else if ((res.Division != null) || (res.Divisions != null))
         {
            bool passedDivCheck = false;

            //Step through each defined division...
            foreach (DivisionDetail d in a.Divisions)
            {
               //Is the specified division in there?
               if (d.Key == res.Division)
               {
                  passedDivCheck = true;
                  break;
               }
               //Did we have multiple divisions? Compare those as well...
               if (res.Divisions != null)
               {
                  foreach (PrimaryKey k in res.Divisions)
                  {
                     if (d.Key == k)
                     {
                        passedDivCheck = true;
                        break;
                     }
                  }
                  if (passedDivCheck)
                     break;
               }
            }

            //If we didn't find a match, stop...
            if (!passedDivCheck)
            {
               logger.Debug(ActionSysLocalization.s_DivMismatch);
               return;
            }
         }

         //No matter how we got here (single/multiple rows, single/multiple divisions), if we got through to making an action we need to take, we need to take one...
         logger.Debug(ActionSysLocalization.s_ProcessingActions);
         logger.StartSection();

         #region Pick Row/Rows/Section to Act on
         // Sections take precedence over Rows and Row. Each section's rows use that section's own
         // columns.
         if (res.Sections != null)
         {
            foreach (TriggerResultSection sect in res.Sections)
            {
               foreach (TriggerResultRow row in sect.Rows)
               {
                  ProcessAction(e, row, sect.Columns, trigger, a, ui, logger);
               }
            }
         }
         else if (res.Rows == null)
         {
            //A single-row trigger, simply execute what needs to be...
            ProcessAction(e, res.Row, res.Columns, trigger, a, ui, logger);
         }
         else
         {
            //A multi-row trigger (such as client events) which may have MANY employees in them, execute the action once for each employee...
            foreach (TriggerResultRow row in res.Rows)
            {
               ProcessAction(e, row, res.Columns, trigger, a, ui, logger);
            }
         }

         logger.StopSection();
         #endregion

         #region Handle Notifications
         logger.Debug(ActionSysLocalization.s_ProcessingNotifications);
         logger.StartSection();

         // Notifications run once per result, after the action has run on all of its rows.
         ProcessNotifications(e, res, trigger, a, ui, logger);

         logger.StopSection();
         #endregion
      }


      /// <summary>
      /// Process an action
      /// </summary>
      /// <param name="logger">HQ.App.Logger to log status to</param>
      /// <param name="trigger">the action trigger which found this row - used for error messages, logging and other details</param>
      /// <param name="row">the row returned from the database which identifies the event we are dealing with, etc.</param>
      private void ProcessAction(Event e, TriggerResultRow row, string[] inColumns, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
      {
         ui.ShowMessage(ActionSysLocalization.s_Action + ": " + ActionSys.Action(a.Action));

         // Every action except eNone needs the row to be an employee with a key. Otherwise it is
         // skipped, and only eAddToGroup logs why.
         bool empValid = (row.KeyOwner == PrimaryKey.EOwner.eEmployee && row.Key != null);

         switch (a.Action)
         {
         case ActionSys.eActions.eNone:
            return;
         case ActionSys.eActions.eAddToGroup:
            {
               if (!empValid)
               {
                  logger.Debug($"{ActionSysLocalization.s_NotAnEmployee}: {row.KeyOwner}");
                  return;
               }
               if (a.ItemType != PrimaryKey.EOwner.eGroup)
               {
                  logger.Debug($"{ActionSysLocalization.s_CannotAddToGroup}: {a.ItemType}");
                  return;
               }

               PrimaryKey inserted = ProcessAction_AddToGroup(e, row, trigger, a, ui, logger);
               if (inserted == null)
               {
                  logger.Debug(ActionSysLocalization.s_CouldNotAddToGroup);
               }
               // The group entry is updated only after a successful insert, and only when a field
               // to set was configured.
               if (inserted != null && a.FieldKey != null)
               {
                  ProcessAction_UpdateGroup(e, row, trigger, a, ui, logger, inserted, inColumns);
               }
            }
            break;
         case ActionSys.eActions.eUpdateGroup:
            {
               if (!empValid)
               {
                  return;
               }

               ProcessAction_UpdateGroup(e, row, trigger, a, ui, logger, null, inColumns);
            }
            break;
         case ActionSys.eActions.eRemoveFromGroup:
            {
               if (!empValid || a.ItemType != PrimaryKey.EOwner.eGroup)
               {
                  return;
               }
               // Unlike eAddToGroup, there is no check here that ItemKey is non-null.
               Groups.RemoveGroupMem(mConnMgr, a.ItemKey, row.Key);
               row.AddAction(ActionSysLocalization.s_RemovedFromGroup);
            }
            break;
         case ActionSys.eActions.eDenyApplication:
            {
               if (!empValid)
               {
                  return;
               }

               ProcessAction_DenyApplication(e, row, trigger, a, ui, logger);
            }
            break;
         case ActionSys.eActions.eOpenApplication:
            {
               if (!empValid)
               {
                  return;
               }

               ProcessAction_OpenApplication(e, row, trigger, a, ui, logger);
            }
            break;
         case ActionSys.eActions.eUpdateChecklist:
            {
               if (!empValid)
               {
                  return;
               }

               ProcessAction_UpdateChecklist(e, row, trigger, a, ui, logger);
            }
            break;
         case ActionSys.eActions.eSuspendAuthorization:
            {
               if (!empValid)
               {
                  return;
               }

               ProcessAction_SuspendAuth(e, row, trigger, a, ui, logger);
            }
            break;
         case ActionSys.eActions.eDenyAuthorization:
            {
               if (!empValid)
               {
                  return;
               }

               ProcessAction_DenyAuth(e, row, trigger, a, ui, logger);
            }
            break;
         case ActionSys.eActions.eGrantAuthorization:
            {
               if (!empValid)
               {
                  return;
               }

               ProcessAction_GrantAuth(e, row, trigger, a, ui, logger);
            }
            break;
         case ActionSys.eActions.eAddToLicenseManager:
            {
               if (!empValid)
               {
                  return;
               }

               ProcessAction_AddToLicenseManager(e, row, trigger, a, ui, logger);
            }
            break;
         case ActionSys.eActions.eCreateDeduction:
            if(empValid)
               ProcessAction_CreateDeduction(e, row, trigger, a, ui, logger);
            break;            
         default:
            break;
         }
      }

      private void ProcessAction_UpdateChecklist(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
      {
         if (a.ItemType != PrimaryKey.EOwner.eChecklistItem)
         {
            return;
         }

         // FieldKey is used below without a null check. Only ItemKey is validated here.
         if (a.ItemKey == null)
         {
            logger.Error(ActionSysLocalization.s_CannotUpdateChecklist, null);
            return;
         }

         string sql = "SELECT chk_values.PK_Index, Value, Optional, Title " +
                        "FROM chk_values " +
                        "INNER JOIN chk_items " +
                        "ON chk_values.FK_ChkItems=chk_items.PK_Index " +
                        "WHERE FK_Employees=@FK_Employees AND FK_ChkItems=@FK_ChkItems";
         Query q = new Query(mConnMgr, sql, "chk_values", false); // Pool shouldn't have anything yet since this is the first time this connection is used.
         q.AddInputParameter("@FK_Employees", row.Key);
         q.AddInputParameter("@FK_ChkItems", a.ItemKey);
         DataTable dt = q.Run();

         string logMsg = ActionSysLocalization.s_Unknown;
         bool anyChanges = false;

         // If no matching data exists in chk_values, create a field for this employee.
         if (dt.Rows.Count == 0)
         {
            sql = "SELECT Optional, Title FROM chk_items WHERE " + PrimaryKey.WhereClause;
            q.Reset(sql);
            a.ItemKey.AddWhereParms(q);
            dt = q.Run();

            if (dt.Rows.Count == 1)
            {
               logMsg = dt.Rows[0]["Title"] as string;
               if (Query.ExtractBool(dt.Rows[0], "Optional", false) == false)
               {
                  // A FieldKey index of 2 is refused only for items whose Optional flag is false.
                  // Optional items accept any value.
                  if (a.FieldKey.Index == 2) // Checklist items which are not optional and are still NA cannot be bypassed.
                  {
                     q.Close();
                     row.AddAction(ActionSysLocalization.s_ChecklistUpdateFailed);
                     return;
                  }
               }
            }

            // This insert runs even when the chk_items lookup above returned no row. In that case
            // logMsg keeps the s_Unknown text.
            sql = "INSERT chk_values SET FK_ChkItems=@FK_ChkItems, FK_Employees=@FK_Employees, Value=@Value";
            NonQuery nq = new NonQuery(mConnMgr, sql);
            nq.AddInputParameter("@FK_ChkItems", a.ItemKey);
            nq.AddInputParameter("@FK_Employees", row.Key);
            nq.AddInputParameter("@Value", a.FieldKey);
            nq.Run();
            nq.Close();
            anyChanges = true;
         }
         else
         {
            logMsg = dt.Rows[0]["Title"] as string;
            sql = "UPDATE chk_values SET Value=@Value WHERE PK_Index=@PK_Index";
            NonQuery nq = new NonQuery(mConnMgr, sql);

            foreach (DataRow dr in dt.Rows)
            {
               // This reads Optional from the first row on every pass, not from dr. The query
               // filters on one FK_ChkItems, so every joined row carries that item's Optional
               // flag.
               if (Query.ExtractBool(dt.Rows[0], "Optional", false) == false)
               {
                  if (a.FieldKey.Index == 2) // Checklist items which are not optional and are still NA cannot be bypassed.
                  {
                     q.Close();
                     row.AddAction(ActionSysLocalization.s_ChecklistUpdateFailed);
                     return;
                  }
               }
               // The (byte) cast assumes the Value column comes back as a byte; any other stored
               // type makes this cast throw.
               if ((byte)dr["Value"] == a.FieldKey.Index)
               {
                  row.AddAction(ActionSysLocalization.s_ChecklistUpdateDup);
                  continue;
               }

               nq.Reset(sql);
               nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
               nq.AddInputParameter("@Value", a.FieldKey);
               nq.Run();
               anyChanges = true;
            }

            nq.Close();
         }

         if (anyChanges == false)
         {
            return;
         }

         row.AddAction("Updated checklist item - " + logMsg);

         // All checklist values for the employee are re-read after a change. The completion flag
         // is then set only if none of them is null or 0.
         sql = "SELECT Value FROM chk_items LEFT JOIN chk_values ON chk_items.PK_Index=chk_values.FK_ChkItems WHERE chk_values.FK_Employees=@FK_Employees";
         q.Reset(sql);
         q.AddInputParameter("@FK_Employees", row.Key);
         dt = q.Run();
         q.Close();

         // Completion needs every returned row to be non-null and non-zero. An employee with no
         // rows at all counts as complete.
         bool complete = true;
         foreach (DataRow dr in dt.Rows)
         {
            if (dr.IsNull("Value"))
            {
               complete = false;
            }
            else if ((byte)dr["Value"] == 0)
            {
               complete = false;
            }

            if (complete == false)
            {
               break;
            }
         }

         // Chk_Complete is only ever set to true here and never cleared. A later value of 0 leaves
         // the flag as it was.
         if (complete == true)
         {
            sql = "UPDATE employees SET Chk_Complete=@Chk_Complete WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, sql);
            row.Key.AddWhereParms(nq);
            nq.AddInputParameter("@Chk_Complete", true);
            nq.Run();
            nq.Close();
            row.AddAction(ActionSysLocalization.s_ChecklistComp);
         }
      }

      /// <summary>
      /// Process an action
      /// </summary>
      /// <param name="logger">HQ.App.Logger to log status to</param>
      /// <param name="trigger">the action trigger which found this row - used for error messages, logging and other details</param>
      /// <param name="row">the row returned from the database which identifies the event we are dealing with, etc.</param>
      private void ProcessAction_DenyApplication(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
      {
         // Load the employee
         string sql = "SELECT Classification, Status FROM employees WHERE " + PrimaryKey.WhereClause;
         Query q = new Query(mConnMgr, sql, "employees", false); // Pool shouldn't have anything yet since this is the first time this connection is used.
         row.Key.AddWhereParms(q);
         DataTable dt = q.Run();
         q.Close();
         // A missing or duplicate employee row is skipped silently, with no action recorded.
         if (dt.Rows.Count != 1)
         { return; }

         // Determine their current application status
         Employee.EClassification classification = (Employee.EClassification)(int)(long)dt.Rows[0]["Classification"];
         Employee.EStatus iStatus = (Employee.EStatus)(int)(long)dt.Rows[0]["Status"];

         // Make sure we should actually allow this
         if (classification != Employee.EClassification.eApplicant)
         {
            row.AddAction(ActionSysLocalization.s_DenyAppFailedNotApp);
            return;
         }
         // An applicant who is already inactive is treated as already denied, so the action is not
         // repeated.
         if (iStatus == Employee.EStatus.eInactive)
         {
            row.AddAction(ActionSysLocalization.s_DenyAppFailedDenied);
            return;
         }

         sql = "UPDATE employees SET Status=@Status WHERE " + PrimaryKey.WhereClause;
         NonQuery nq = new NonQuery(mConnMgr, sql);
         row.Key.AddWhereParms(nq);
         nq.AddInputParameter("@Status", (int)Employee.EStatus.eInactive);
         nq.Run();
         nq.Close();
         row.AddAction(ActionSysLocalization.s_AppDenied);

         Employee.RecordEvent(row.Key, mConnMgr, Employee.EEvents.eAppDenied, ActionSysLocalization.s_AppAutoDenied);

         // Add a history entry
         Employee.AddHistoryEntry(row.Key, mConnMgr, Employee.EEvents.eAppDenied,
                                  ActionSysLocalization.s_AppAutoDenied,
                                  $"{trigger.TriggerName}: {a.Name}");
      }

      /// <summary>
      /// Process an action
      /// </summary>
      /// <param name="logger">HQ.App.Logger to log status to</param>
      /// <param name="trigger">the action trigger which found this row - used for error messages, logging and other details</param>
      /// <param name="row">the row returned from the database which identifies the event we are dealing with, etc.</param>
      private void ProcessAction_OpenApplication(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
      {
         // Load the employee
         string sql = "SELECT Classification, Status FROM employees WHERE " + PrimaryKey.WhereClause;
         Query q = new Query(mConnMgr, sql, "employees", false); // Pool shouldn't have anything yet since this is the first time this connection is used.
         row.Key.AddWhereParms(q);
         DataTable dt = q.Run();
         q.Close();
         if (dt.Rows.Count != 1)
         { return; }

         // Determine their current application status
         Employee.EClassification classification = (Employee.EClassification)(int)(long)dt.Rows[0]["Classification"];
         Employee.EStatus iStatus = (Employee.EStatus)(int)(long)dt.Rows[0]["Status"];

         // Make sure we should actually allow this
         if (classification != Employee.EClassification.eApplicant)
         {
            return;
         }
         // An active applicant is left as is. Non-applicants are also skipped, and neither case
         // records an action.
         if (iStatus == Employee.EStatus.eActive)
         {
            return;
         }

         sql = "UPDATE employees SET Status=@Status WHERE " + PrimaryKey.WhereClause;
         NonQuery nq = new NonQuery(mConnMgr, sql);
         row.Key.AddWhereParms(nq);
         nq.AddInputParameter("@Status", (int)Employee.EStatus.eActive);
         nq.Run();
         nq.Close();
         row.AddAction(ActionSysLocalization.s_AppOpened);

         // The open action records the same eAppDenied event type as a denial, with only the
         // message text differing.
         Employee.RecordEvent(row.Key, mConnMgr, Employee.EEvents.eAppDenied, ActionSysLocalization.s_AutoOpened);

         // Add a history entry
         Employee.AddHistoryEntry(row.Key, mConnMgr, Employee.EEvents.eAppDenied,
                                  ActionSysLocalization.s_AutoOpened,
                                  $"{trigger.TriggerName}: {a.Name}");
      }

      /// <summary>
      /// Process an action
      /// </summary>
      /// <param name="logger">HQ.App.Logger to log status to</param>
      /// <param name="trigger">the action trigger which found this row - used for error messages, logging and other details</param>
      /// <param name="row">the row returned from the database which identifies the event we are dealing with, etc.</param>
      private void ProcessAction_SuspendAuth(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
      {
         if (a.ItemType != PrimaryKey.EOwner.eAuthorization)
         {
            return;
         }

         // Setting a FieldKey on this type of action is an error.  
         // This type of action suspends them all rather than allowing one to be selected.
         if (a.FieldKey != null)
         {
            logger.Error(ActionSysLocalization.s_FailedSuspend, null);
            return;
         }

         ui.ShowMessage(ActionSysLocalization.s_SuspAuth);
         // Load the employee's authorizations
         string sql = "SELECT authorizations.PK_Index, Permission, Descr FROM authorizations INNER JOIN authtypes " +
                        "ON authorizations.FK_AuthTypes=authtypes.PK_Index WHERE FK_Employees=@FK_Employees AND FK_AuthTypes=@FK_AuthTypes";
         Query q = new Query(mConnMgr, sql, "authorizations", false); // Pool shouldn't have anything yet since this is the first time this connection is used.
         q.AddInputParameter("@FK_Employees", row.Key);
         q.AddInputParameter("@FK_AuthTypes", a.ItemKey);
         DataTable dt = q.Run();
         q.Close();

         // Suspend the employee's authorizations
         sql = "UPDATE authorizations SET Permission=@Permission WHERE PK_Index=@PK_Index";
         NonQuery nq = new NonQuery(mConnMgr, sql);
         foreach (DataRow dr in dt.Rows)
         {
            // Only granted authorizations are changed. Others are reported on the row and left
            // unchanged.
            if((byte)dr["Permission"] != (int)Authorizations.EPermission.eGranted)
            {
               row.AddAction($"{ActionSysLocalization.s_AuthNotGranted}: {dr["Descr"]}");
               continue;
            }

            // The key is built from the row before the update so that the follow-up event can
            // point at this authorization.
            PrimaryKey key = new PrimaryKey(dr);

            nq.Reset(sql);
            nq.AddInputParameter("@PK_Index", dr);
            nq.AddInputParameter("@Permission", (int)Authorizations.EPermission.eDenied);
            nq.Run();
            row.AddAction($"{ActionSysLocalization.s_AuthSusp} {dr["Descr"]}");
            Employee.AddHistoryEntry(row.Key, mConnMgr,
                                     Employee.EEvents.eAuthorizationSuspended,
                                     ActionSysLocalization.s_AuthSuspended,
                                     dr["Descr"] as string);

            // Each suspension queues a new event, which the worker will process later like any
            // other.
            Event e2 = new Event(Employee.EEvents.eAuthorizationSuspended, row.Key);
            e2.SetForeignKey(key, PrimaryKey.EOwner.eAuthorization);
            e2.Comments = ActionSysLocalization.s_AuthSuspended;
            e2.Save(mConnMgr);
         }
         nq.Close();
         ui.ClearMessage();
      }
      #endregion
   }
}
