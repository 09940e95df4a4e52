/*
 * Carries out individual trigger actions for one result row or one trigger result: denying or
 * granting an employee authorization, adding to or updating a group membership, enrolling in the
 * license manager, creating a payroll deduction, and sending e-mail and SMS notifications. Each
 * handler receives the firing event, the row (whose Key is the affected employee), the trigger and
 * the action detail, and writes to the database through the shared mConnMgr. Handlers report what
 * they did by appending text to row.AddAction, which is how their outcomes reach the caller.
 * Database changes are paired with employee history entries and saved Event records, so each
 * change stays traceable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;

using Devart.Data.MySql;

using Syncfusion.HtmlConverter;
using Syncfusion.HtmlConverter.Properties;

using HQ.App;
using HQ.RalleVia;

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		/// <summary>
		/// Sets the employee's authorization of type a.ItemKey to Permission 0. If the employee has
		/// no row of that type, one is inserted. Otherwise every matching row that is not already 0
		/// is updated. Actions whose item is not an authorization are ignored silently, while a
		/// null item key or a non-null field key is logged as an error and skipped.
		/// </summary>
		private void ProcessAction_DenyAuth(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
		{
			if (a.ItemType != PrimaryKey.EOwner.eAuthorization)
			{
				return;
			}
			else if (a.ItemKey == null)
			{
				logger.Error(ActionSysLocalization.s_FailDenyAuthIK);
				return;
			}
			else if (a.FieldKey != null)
			{
				logger.Error(ActionSysLocalization.s_FailDenyAuthFK);
				return;
			}
			// The status message shown here is cleared only on the normal path at the end; the
			// early returns above happen before it is shown.
			ui.ShowMessage(ActionSysLocalization.s_DenyingAuths);
			string strDB = "SELECT authorizations.PK_Index, Permission, Descr FROM authorizations INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index WHERE FK_Employees=@FK_Employees AND FK_AuthTypes=@FK_AuthTypes";
			Query q;
			DataTable dtAuths;
			q = new Query(mConnMgr, strDB, "authorizations", false);
			q.AddInputParameter("@FK_Employees", row.Key);
			q.AddInputParameter("@FK_AuthTypes", a.ItemKey);
			// One query serves both cases: zero rows means the employee has never held this
			// authorization type, and any rows found are each updated in the else branch.
			dtAuths = q.Run();
			if (dtAuths.Rows.Count == 0)
			{  // need to create a new authorization
				strDB = "SELECT Descr FROM authtypes WHERE PK_Index=@PK_Index";
				q.Reset(strDB);
				q.AddInputParameter("@PK_Index", a.ItemKey);
				dtAuths = q.Run();
				// The type's description is read before the insert so it can label the action text
				// and the history entry. This assumes the authtypes row exists, because Rows[0] is
				// indexed without a count check.
				string desc = (dtAuths.Rows[0]["Descr"] as string);

				strDB = "INSERT authorizations SET Date=@Date, FK_Employees=@FK_Employees, Permission=@Permission, FK_AuthTypes=@FK_AuthTypes, Comment=@Comment";
				NonQuery cmdInsert = new NonQuery(mConnMgr, strDB);
				cmdInsert.AddInputParameter("@Date", DateTime.Now);
				cmdInsert.AddInputParameter("@FK_Employees", row.Key);
				cmdInsert.AddInputParameter("@Permission", 0);
				cmdInsert.AddInputParameter("@FK_AuthTypes", a.ItemKey);
                cmdInsert.AddInputParameter("@Comment", "Added by Action");
				// Run with a PrimaryKey argument returns the key of the newly inserted row, which
				// becomes the event's foreign key below so the event points at the new
				// authorization.
				PrimaryKey authkey = cmdInsert.Run((PrimaryKey)null);
				cmdInsert.Close();

				row.AddAction("Denied Authorization: " + desc);
				// The insert path records the history entry as eAuthorizationSuspended, but the
				// saved Event below uses eAuthorizationDenied.
				Employee.AddHistoryEntry(row.Key, mConnMgr, Employee.EEvents.eAuthorizationSuspended, "Authorization Denied by Action", desc);

				Event ev = new Event(Employee.EEvents.eAuthorizationDenied, row.Key);
				ev.SetForeignKey(authkey, PrimaryKey.EOwner.eAuthorization);
				ev.Comments = ActionSysLocalization.s_DenyByAction;
				ev.Save(mConnMgr);
			}
			else
			{  // need to update the existing authorization
               // One NonQuery is reused for every row, and Reset clears the previous row's
               // parameters before the new ones are added.
               strDB = "UPDATE authorizations SET Permission=@Permission WHERE PK_Index=@PK_Index";
				NonQuery cmdUpdate = new NonQuery(mConnMgr, strDB);
				foreach (DataRow dtRow in dtAuths.Rows)
				{
					// Rows already at 0 get only an informational action line, with no update,
					// history entry or event, so re-running the action on the same employee does
					// not duplicate history.
					if ((byte)dtRow["Permission"] == (byte)0)
					{
						row.AddAction(ActionSysLocalization.s_AuthPrevDenied + ": " + dtRow["Descr"]);
						continue;
					}
					// The key is built from the PK_Index column of the joined row; its owner is
					// left unknown here and set explicitly when the event's foreign key is
					// attached.
					PrimaryKey pk = new PrimaryKey(dtRow, PrimaryKey.EOwner.eUnknown);
					cmdUpdate.Reset(strDB);
					cmdUpdate.AddInputParameter("@PK_Index", pk);
					cmdUpdate.AddInputParameter("@Permission", 0);
					cmdUpdate.Run();

					string desc = dtRow["Descr"] as string;
					row.AddAction(ActionSysLocalization.s_AuthDenied + ": " + desc);
					Employee.AddHistoryEntry(row.Key, mConnMgr, Employee.EEvents.eAuthorizationDenied, ActionSysLocalization.s_DenyByAction, desc);

					Event ev = new Event(Employee.EEvents.eAuthorizationDenied, row.Key);
					ev.SetForeignKey(pk, PrimaryKey.EOwner.eAuthorization);
					ev.Comments = ActionSysLocalization.s_DenyByAction;
					ev.Save(mConnMgr);
				}
				cmdUpdate.Close();
			}
			// The query object was reused by the description lookup in the insert path, so it is
			// closed only after both branches finish.
			q.Close();
			ui.ClearMessage();

		}  // end of ProcessAction_DenyAuth

		/// <summary>
		/// Mirrors ProcessAction_DenyAuth with Permission 1. It inserts a granted authorization
		/// when none exists, or raises each existing non-granted row to 1, and records history and
		/// an eAuthorizationGranted event for each change. The same guards apply: a
		/// non-authorization item is ignored, and a null item key or a non-null field key is logged
		/// and skipped.
		/// </summary>
		private void ProcessAction_GrantAuth(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
		{
			if (a.ItemType != PrimaryKey.EOwner.eAuthorization)
			{
				return;
			}
			else if (a.ItemKey == null)
			{
				logger.Error("Cannot process grant authorization action.  Item key is null.");
				return;
			}
			else if (a.FieldKey != null)
			{
				logger.Error("Cannot process grant authorization action.  Field key is not null.");
				return;
			}
			ui.ShowMessage(ActionSysLocalization.s_GrantingAuths);
			string strDB = "SELECT authorizations.PK_Index, Permission, Descr FROM authorizations INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index WHERE FK_Employees=@FK_Employees AND FK_AuthTypes=@FK_AuthTypes";
			Query q;
			DataTable dtAuths;
			q = new Query(mConnMgr, strDB, "authorizations", false);
			q.AddInputParameter("@FK_Employees", row.Key);
			q.AddInputParameter("@FK_AuthTypes", a.ItemKey);
			dtAuths = q.Run();
			if (dtAuths.Rows.Count == 0)
			{  // need to create a new authorization
				strDB = "SELECT Descr FROM authtypes WHERE PK_Index=@PK_Index";
				q.Reset(strDB);
				q.AddInputParameter("@PK_Index", a.ItemKey);
				dtAuths = q.Run();
				// Assumes the authtypes row for a.ItemKey exists, because Rows[0] is read without
				// checking the count.
				string desc = (dtAuths.Rows[0]["Descr"] as string);

				strDB = "INSERT authorizations SET Date=@Date, FK_Employees=@FK_Employees, Permission=@Permission, FK_AuthTypes=@FK_AuthTypes, Comment=@Comment";
				NonQuery cmdInsert = new NonQuery(mConnMgr, strDB);
				cmdInsert.AddInputParameter("@Date", DateTime.Now);
				cmdInsert.AddInputParameter("@FK_Employees", row.Key);
				cmdInsert.AddInputParameter("@Permission", 1);
				cmdInsert.AddInputParameter("@FK_AuthTypes", a.ItemKey);
                cmdInsert.AddInputParameter("@Comment", "Added by Action");
				PrimaryKey authkey = cmdInsert.Run((PrimaryKey)null);
				cmdInsert.Close();

				row.AddAction(ActionSysLocalization.s_GrantedAuth + ": " + desc);
				Employee.AddHistoryEntry(row.Key, mConnMgr, Employee.EEvents.eAuthorizationGranted, "Authorization Granted by Action", desc);

				Event ev = new Event(Employee.EEvents.eAuthorizationGranted, row.Key);
				ev.SetForeignKey(authkey, PrimaryKey.EOwner.eAuthorization);
				ev.Comments = ActionSysLocalization.s_GrantedByAction;
				ev.Save(mConnMgr);
			}
			else
			{  // need to update the existing authorization
				strDB = "UPDATE authorizations SET Permission=@Permission WHERE PK_Index=@PK_Index";
				NonQuery cmdUpdate = new NonQuery(mConnMgr, strDB);
				foreach (DataRow dtRow in dtAuths.Rows)
				{
					// Rows already at 1 only add a note and are not touched, so granting twice
					// produces no second history entry or event.
					if ((byte)dtRow["Permission"] == 1)
					{
						row.AddAction(ActionSysLocalization.s_AuthPrevGranted + ": " + dtRow["Descr"]);
						continue;
					}
					PrimaryKey pk = new PrimaryKey(dtRow, PrimaryKey.EOwner.eUnknown);
					cmdUpdate.Reset(strDB);
					cmdUpdate.AddInputParameter("@PK_Index", pk);
					cmdUpdate.AddInputParameter("@Permission", 1);
					cmdUpdate.Run();

					string desc = dtRow["Descr"] as string;
					row.AddAction("Granted Authorization: " + desc);
					Employee.AddHistoryEntry(row.Key, mConnMgr, Employee.EEvents.eAuthorizationGranted, ActionSysLocalization.s_GrantedByAction, desc);

					Event ev = new Event(Employee.EEvents.eAuthorizationGranted, row.Key);
					ev.SetForeignKey(pk, PrimaryKey.EOwner.eAuthorization);
					ev.Comments = ActionSysLocalization.s_GrantedByAction;
					ev.Save(mConnMgr);
				}
				cmdUpdate.Close();
			}
			q.Close();
			ui.ClearMessage();

		}  // end of ProcessAction_GrantAuth

		/// <summary>
		/// Ensures the employee is a member of group a.ItemKey and returns the membership key,
		/// which callers can pass on to ProcessAction_UpdateGroup. Membership is tied to a source:
		/// the event's foreign record when it has one, or otherwise the trigger itself with owner
		/// eEventTrigger. Looking up with that same source first means a repeat firing finds the
		/// existing membership instead of adding a duplicate.
		/// </summary>
		private PrimaryKey ProcessAction_AddToGroup(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
		{
			PrimaryKey memkey = null;
			// see if this group member already exists for it and do not add it again
			if (e.ForeignKey != null)
				memkey = Groups.GetMemKey(mConnMgr, a.ItemKey, row.Key, e.ForeignKey, e.ForeignOwner);
			else
				memkey = Groups.GetMemKey(mConnMgr, a.ItemKey, row.Key, trigger.Key, PrimaryKey.EOwner.eEventTrigger);

			// if it didn't already exist add it
			if (memkey == null)
			{
				// The source chosen for the add must match the source used in the lookup above, or
				// the next firing would not find this membership and would add another.
				if (e.ForeignKey != null)
					memkey = Groups.AddGroupMem(mConnMgr, a.ItemKey, row.Key, e.ForeignKey, e.ForeignOwner);
				else
					memkey = Groups.AddGroupMem(mConnMgr, a.ItemKey, row.Key, trigger.Key, PrimaryKey.EOwner.eEventTrigger);
			}
			// The action text is added whether the membership was new or already existed.
			row.AddAction(ActionSysLocalization.s_AddedToGroup);
			return memkey;
		}  // end of ProcessAction_AddToGroup

		/// <summary>
		/// Writes one custom field (a.FieldKey) on the employee's membership in group a.ItemKey,
		/// converting the action's stored value according to the field's type. The memkey parameter
		/// is overwritten by a fresh lookup, so the caller's value is not used.
		/// </summary>
		private void ProcessAction_UpdateGroup(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger, PrimaryKey memkey, string[] inColumns)
		{
			if (a.FieldType != PrimaryKey.EOwner.eGroupField)
			{
				return;
			}
			else if (a.FieldKey == null)
			{
				return;
			}
			// Lookup order: first the membership tied to this event's source (or this trigger),
			// then, failing that, any membership of the employee in the group. If both fail,
			// nothing is written.
			if (e.ForeignKey != null)
				memkey = Groups.GetMemKey(mConnMgr, a.ItemKey, row.Key, e.ForeignKey, e.ForeignOwner);
			else
				memkey = Groups.GetMemKey(mConnMgr, a.ItemKey, row.Key, trigger.Key, PrimaryKey.EOwner.eEventTrigger);
			if (memkey == null)
				memkey = Groups.GetMemKey(mConnMgr, a.ItemKey, row.Key);
			if (memkey == null)
			{
				logger.Log(ActionSysLocalization.s_GroupMissing);
				return;
			}
			// The field's declared type decides which Value_* property of the action is written. A
			// type not listed in the switch writes nothing and reports s_ActionNone.
			Groups.EFieldType fieldtype = Groups.GetFieldType(mConnMgr, a.FieldKey);
			string atype = ActionSysLocalization.s_ActionNone;
			switch (fieldtype)
			{
				case HQ.Groups.EFieldType.eText:
					{
						string strValue = a.Value_Text;
						// fill in {FIELD:name} text
						if (strValue.Contains("{FIELD:"))
						{
							// Placeholders are matched by position: inColumns[i] names the column
							// whose value is row.Fields[i]. For example, with columns
							// {"Badge","Shift"}, the text "{FIELD:Shift}" becomes Fields[1].
							int i = 0;
							foreach (string inColumn in inColumns)
							{
								string strInColumn = String.Format("{{FIELD:{0}}}", inColumn);
								strValue = strValue.Replace(strInColumn, row.Fields[i]);
								i++;
							}
						}
						// FieldUsage is indexed in step with row.Fields, so the fifth usage entry
						// describes Fields[4]. Usages not listed in this switch still advance the
						// index.
						if (row.FieldUsage != null)
						{
							int i = 0;
							foreach (ActionProcessor.EFieldUsage field in row.FieldUsage)
							{
								switch (field)
								{
									case ActionProcessor.EFieldUsage.eActions:
										strValue = strValue.Replace("{ACTIONS}", row.Fields[i]);
										break;
									case ActionProcessor.EFieldUsage.eComments:
										strValue = strValue.Replace("{COMMENTS}", row.Fields[i]);
										break;
									case ActionProcessor.EFieldUsage.eEmployeeID:
										strValue = strValue.Replace("{EMPLOYEEID}", row.Fields[i]);
										break;
									case ActionProcessor.EFieldUsage.eName:
										strValue = strValue.Replace("{EMPNAME}", row.Fields[i]);
										break;
									case ActionProcessor.EFieldUsage.eDivision:
										strValue = strValue.Replace("{DIVISION}", row.Fields[i]);
										break;
								}  // end switch field type
								i++;
							}  // end foreach field
						}
						// HTML line breaks in the template become CRLF, because the value is
						// stored as plain text.
						strValue = strValue.Replace("<br />", "\r\n");
						Groups.SetCustomField(mConnMgr, a.FieldKey, memkey, strValue);
						atype = ActionSysLocalization.s_ActionTextField;
					}
					break;
				case HQ.Groups.EFieldType.eBoolean:
					Groups.SetCustomField(mConnMgr, a.FieldKey, memkey, a.Value_Bool);
					atype = ActionSysLocalization.s_ActionBoolField;
					break;
				case HQ.Groups.EFieldType.eEnum:
					Groups.SetCustomField(mConnMgr, a.FieldKey, memkey, a.Value_Enum);
					atype = ActionSysLocalization.s_ActionEnumField;
					break;
				case HQ.Groups.EFieldType.eDate:
				case HQ.Groups.EFieldType.eDateTime:
					{
						// The base date is either now or the field's current value. Any
						// unrecognized reference falls to the default case and uses now.
						DateTime val = DateTime.Now;
						switch (a.Value_DateRef)
						{
							default:
							case (int)ActionDetail.EDateRef.eNow:
								break;
							case (int)ActionDetail.EDateRef.eExisting:
								// The current time is passed as the fallback argument to the
								// lookup of the field's stored value.
								val = Groups.GetFieldValue(mConnMgr, a.FieldKey, memkey, val);
								break;
						}
						// The quantity is signed by the operation, and any unrecognized operation
						// counts as add. For example, quantity 2 with subtract and unit week gives
						// AddDays(-14).
						int qty = a.Value_DateQty;
						switch (a.Value_DateOp)
						{
							default:
							case (int)ActionDetail.EDateOp.eAdd:
								break;
							case (int)ActionDetail.EDateOp.eSubtract:
								qty *= -1;
								break;
						}
						// A unit not listed here leaves the base date unchanged, so the field is
						// set to now or to its existing value.
						switch (a.Value_DateUnit)
						{
							case (int)ActionDetail.EDateUnit.eHour:
								val = val.AddHours(qty);
								break;
							case (int)ActionDetail.EDateUnit.eDay:
								val = val.AddDays(qty);
								break;
							case (int)ActionDetail.EDateUnit.eWeek:
								val = val.AddDays(qty * 7);
								break;
							case (int)ActionDetail.EDateUnit.eMonth:
								val = val.AddMonths(qty);
								break;
							case (int)ActionDetail.EDateUnit.eYear:
								val = val.AddYears(qty);
								break;
						}
						HQ.Groups.SetCustomField(mConnMgr, a.FieldKey, memkey, val);
						atype = "date field";
					}
					break;
			}  // end switch field type
			row.AddAction(ActionSysLocalization.s_UpdatedGroup + ": " + atype);
		}  // end of ProcessAction_UpdateGroup

		/// <summary>
		/// Enrolls the affected employee in the license manager under their division, then
		/// auto-configures the enrollment from either a license type or a class offering derived
		/// from the event's foreign record. The employee is the event's owner when that owner is an
		/// employee, and otherwise the row's key.
		/// </summary>
		private void ProcessAction_AddToLicenseManager(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
		{
			PrimaryKey divkey = null, classOfferKey = null, classtypekey = null, licensetypekey = null;
			PrimaryKey empkey = e.Owner == PrimaryKey.EOwner.eEmployee ? e.OwnerKey : row.Key;
			string q = null;
			DataTable dt = null;
			// Each kind of foreign record is resolved to at most one setup source. A license, a
			// class type, a class offering and a license type all yield a license type key, while
			// a class yields a class offering key.
			switch (e.ForeignOwner)
			{
				case PrimaryKey.EOwner.eLicense:
					licensetypekey = Query.QuickQuery(mConnMgr, e.ForeignKey, "licenses", "FK_LicenseTypes", licensetypekey);
					break;
				case PrimaryKey.EOwner.eClass:
					classOfferKey = e.ForeignKey;
					break;
				case PrimaryKey.EOwner.eClassType:
					licensetypekey = Query.QuickQuery(mConnMgr, e.ForeignKey, "aca_classtypes", "FK_LicenseTypes", licensetypekey);
					break;
                case PrimaryKey.EOwner.eClassOffering:
                    q = @"SELECT FK_LicenseTypes FROM aca_offerings INNER JOIN aca_classtypes ON aca_offerings.FK_ClassTypes=aca_classtypes.PK_Index WHERE aca_offerings.PK_Index=@PK_Index";
					Query query = new Query(mConnMgr, q, "aca_offerings", false);
					query.AddInputParameter("@PK_Index", e.ForeignKey);
					dt = query.Run();
					query.Close();
					// A license type is used only when the offering resolves to exactly one row;
					// otherwise the event's class offering gives no setup source.
					if (dt.Rows.Count == 1)
						licensetypekey = new PrimaryKey(dt.Rows[0], "FK_LicenseTypes", PrimaryKey.EOwner.eUnknown);
					break;
				case PrimaryKey.EOwner.eLicenseType:
					licensetypekey = e.ForeignKey;
					break;
			}  // end switch foreign owner type
			// divkey is always null at this point, so the division always comes from the employee
			// record.
			if (divkey == null)
				divkey = Query.QuickQuery(mConnMgr, empkey, "employees", "FK_Divisions", divkey);
			if (divkey == null)
			{
				logger.Error("ProcessAction_AddToLicenseManager: Could not find division for employee " + empkey?.ToString() + " for event " + e.EventCode.ToString() + " for category " + trigger.Category.ToString());
				return;
			}
			logger.Debug(String.Format("Adding employee {0} for division {1}", empkey.Index, divkey.Index));
			// Add the employee if they are not already there and set to be part of the license manager
			LicenseManagerSys.EmpInfo empinfo = LicenseManagerSys.AddEmployee(mConnMgr, empkey, divkey, false);
			// The enrollment result may be null. It is logged, and processing continues either
			// way.
			if (empinfo != null)
				logger.Debug("Added LMKey " + empinfo.LMKey.Index);
			else
				logger.Error("Failed to add employee to license manager");
			// check if this is a licensetyle event
			if (licensetypekey != null)
			{
				logger.Debug($"{ActionSysLocalization.s_ConfigLicType} {licensetypekey.Index}");
				LicenseManagerSys.AutoSetupFromLicense(mConnMgr, empinfo, licensetypekey);
			}  // end if licensetypekey is not null
			// check if this is a class event
			else if (classOfferKey != null)
			{
				logger.Debug($"{ActionSysLocalization.s_ConfigClassType} {classOfferKey.Index}");
				LicenseManagerSys.AutoSetupFromClass(mConnMgr, empinfo, classOfferKey);
			}
			// The action text is added even when the enrollment returned null; only the log entry
			// is conditional.
			row.AddAction(ActionSysLocalization.s_AddedToLM);
			if (empinfo != null)
				logger.Log(ActionSysLocalization.s_AddedToLM);
		}  // end of ProcessAction_AddToLicenseManager

		/// <summary>
		/// Inserts one empdeductions record for the event's owner, charging a fixed amount taken
		/// from the action's text or, when FieldKey is 1, the employee's computed equipment cost.
		/// Amounts of zero or less create nothing.
		/// </summary>
		private void ProcessAction_CreateDeduction(Event e, TriggerResultRow row, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
		{
			// Assumes the employee has a division, because divkey.Index is read right away for the
			// debug message.
			PrimaryKey divkey = Query.QuickQuery(mConnMgr, e.OwnerKey, "employees", "FK_Divisions", (PrimaryKey)null);
			logger.Debug(String.Format(ActionSysLocalization.s_CreatingDed, e.OwnerKey.Index, divkey.Index));
			string name = ActionSysLocalization.s_AESDed;
			// Get the debt code
			string strDB = "SELECT Name FROM deductiontypes WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, strDB, "deductiontypes", false);
			DataTable dt = q.Run();
			q.Close();
			// The deduction type's name is prefixed only when exactly one row comes back;
			// otherwise the default name from s_AESDed is used alone.
			if (dt.Rows.Count == 1)
				name = (dt.Rows[0]["Name"] as string) + " - " + name;
			// figure out the amount to enter
			decimal amt = new decimal();
			// With no field key, the text value must parse as a decimal, and Decimal.Parse throws
			// otherwise. Any field key other than 1 leaves the amount at zero, and the method
			// returns below.
			if (a.FieldKey == null)
			{
				amt = Decimal.Parse(a.Value_Text);
			}
			else if (a.FieldKey == 1L)
			{
				amt = Equipment.ComputeEquipmentCosts(mConnMgr, e.OwnerKey);
			}
			if (amt <= 0M)
				return;
			// create the carge
			strDB = @"INSERT empdeductions SET FK_Employees=@FK_Employees, Balance=@Balance, PaymentRate=@PaymentRate, PaymentType=@PaymentType,Descr=@Descr, FK_DeductionTypes=@FK_DeductionTypes, StartDate=@StartDate, Status=@Status, OnHold=@OnHold,FK_Divisions=@FK_Divisions, Comments=@Comments";
			NonQuery cmd = new NonQuery(mConnMgr, strDB);
			cmd.AddInputParameter("@FK_Employees", e.OwnerKey);
			// Balance and PaymentRate are both set to the full amount, so the deduction's rate
			// equals its entire balance.
			cmd.AddInputParameter("@Balance", amt);
			cmd.AddInputParameter("@PaymentRate", amt);
			cmd.AddInputParameter("@PaymentType", 1);
			cmd.AddInputParameter("@Descr", name);
			cmd.AddInputParameter("@FK_DeductionTypes", a.ItemKey);
			cmd.AddInputParameter("@StartDate", DateTime.Today);
			cmd.AddInputParameter("@Status", 0);
			cmd.AddInputParameter("@OnHold", (bool)false);
			cmd.AddInputParameter("@FK_Divisions", (PrimaryKey)null);
			cmd.AddInputParameter("@Comments", "Auto-added by AES");
			cmd.Run();
			cmd.Close();
			row.AddAction(String.Format(ActionSysLocalization.s_AddedDed, amt));
			return;
		}  // end of ProcessAction_CreateDeduction

		/// <summary>
		/// Processes the notifications for a trigger result.
		/// </summary>
		/// <param name="e">The event that initiated the trigger</param>
		/// <param name="res">The result of running the query for the trigger</param>
		/// <param name="trigger">The trigger we are processing</param>
		/// <param name="a">The action detail describing the notification to send.</param>
		/// <param name="ui">The interface to the user to show status.</param>
		/// <param name="logger">The logger that we are using to log results.</param>
		private void ProcessNotifications(Event e, TriggerResult res, TriggerData trigger, ActionDetail a, IUserInterface ui, Logger logger)
		{
			// Collects the distinct e-mail addresses of active contacts linked to this action.
			// They are later added as recipients without any permission check, unlike the users in
			// a.Users.
			string strDB = @"SELECT DISTINCT Address FROM actions_contacts INNER JOIN contacts ON contacts.PK_Index=actions_contacts.FK_Contacts INNER JOIN emails ON emails.FK_Contacts=actions_contacts.FK_Contacts WHERE actions_contacts.FK_Actions=@FK_Actions AND contacts.Active=@Active";
			Query q = new Query(mConnMgr, strDB, "actions_contacts", false);
			q.AddInputParameter("@FK_Actions", a.Key);
            q.AddInputParameter("@Active", true);
            DataTable dtEm = q.Run();
            q.Close();
            // The method returns early only when there are neither users nor contact addresses.
            if (a.Users == null || a.Users.Count == 0)
            {
                if (dtEm.Rows.Count == 0)
                    return;
            }
            // Prepare the display of the HTML field if any
            string fmt = "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' 'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'>" +
    "<html xmlns='http://www.w3.org/1999/xhtml' ><head>" +
    "    <title>{EVENT_NAME}</title>" +
    "</head>" +
    "<body>" +
    "    <form id='headerimage' action=''>" +
    "        <table cellpadding='0' cellspacing='0' background='https://images.example/images/hback.gif' style='width: 100%; height: 100px'>" +
    "            <tr>" +
    "                <td width='100'> <img src='https://images.example/images/hleft.gif' width='411px' alt='' style='height:100px' />  </td>" +
    "                <td width='90%'> </td>" +
    "            </tr>" +
    "        </table>" +
    "    </form>" +
    "{EVENT_DETAILS}" +
    "    <br />{EVENT_BY}" +
    "    <br /><br />{TOC}{SECTIONS}</body></html>";
            // The template's placeholders are filled in a fixed order. {TOC} and {SECTIONS} are
            // replaced only after the sections are built below.
            fmt = fmt.Replace("{EVENT_NAME}", res.EventName);
            fmt = fmt.Replace("{EVENT_DETAILS}", res.EventDetails);
            if (e.User == null)
            {
                fmt = fmt.Replace("{EVENT_BY}", ActionSysLocalization.s_EventGenAuto);
            }
            else
            {
                fmt = fmt.Replace("{EVENT_BY}", ActionSysLocalization.s_EventGenBy + " " + e.UserName);
            }
            List<TriggerResultAttachment> atts = null;
            string ticpart = "";
            string txtpart = "";
            string sectiontoc = "";
            // A result carries either one Section or a Sections list; the single-section case has
            // no table of contents.
            if (res.Sections == null)
            {
                (ticpart, txtpart) = ProcessNotificationSection(res.Section, 0, ui, logger);
                if (res.Section.Attachments != null && res.Section.Attachments.Count > 0)
                {
                    if (atts == null)
                        atts = new List<TriggerResultAttachment>();
                    atts.AddRange(res.Section.Attachments);
                }
            }
            else
            {
                int iSection = 0;
                foreach (TriggerResultSection section in res.Sections)
                {
                    (string tic, string txt) = ProcessNotificationSection(section, iSection, ui, logger);
                    // Only sections that produced HTML advance iSection, so anchor numbers stay
                    // consecutive across the sections actually shown. Named sections also get a
                    // contents link and a matching anchor placed just before their HTML.
                    if (tic != null)
                    {
                        if (section.SectionName != null && section.SectionName.Length > 0)
                        {
                            sectiontoc += String.Format("<a href=\"#Section{0}\">{1}</a><br />", iSection, section.SectionName);
                            ticpart += String.Format("<a name=\"Section{0}\"></a>", iSection, section.SectionName);
                        }
                        iSection++;
                        ticpart += tic;
                    }
                    if (txt != null)
                        txtpart += txt;
                    if (section.Attachments != null && section.Attachments.Count > 0)
                    {
                        if (atts == null)
                            atts = new List<TriggerResultAttachment>();
                        atts.AddRange(section.Attachments);
                    }
                }
            }
            // No notification is sent when no section produced HTML, even if recipients exist.
            if (ticpart == null || ticpart.Length == 0) return;
            if (sectiontoc.Length > 0)
                sectiontoc = "<br /><b>Contents</b><br />" + sectiontoc + "<br /><br />";
            fmt = fmt.Replace("{TOC}", sectiontoc);
            fmt = fmt.Replace("{SECTIONS}", ticpart);
            logger.Debug($"{ActionSysLocalization.s_CheckingEmails}: {a.Users.Count} {ActionSysLocalization.s_CheckingEmailsPsostfix}");
            int index = 0;
            // Finds the first user with kReceiveEvents permission, who becomes the MailMessage's
            // initial To address. If no user qualifies, nothing is sent, contact addresses
            // included.
            for (; index < a.Users.Count; index++)
            {
                if (mConnMgr.CheckPermission(Permissions.kReceiveEvents, a.Users[index].Key))
                    break;
            }  // end for index
            if (index >= a.Users.Count)
            {
                logger.Warning("No valid users for notification.");
                return;
            }
            MailMessage m = new MailMessage(EmailManager.Sender(mConnMgr), a.Users[index].Email);
            m.Subject = "AEMonitor - " + res.EventName;
            m.Body = fmt;
            m.IsBodyHtml = true;
            logger.Debug(ActionSysLocalization.s_PrepingNoti + ": " + res.EventName);
            logger.StartSection();
            logger.Debug(a.Users[index].Name);
            // The remaining users are each checked for permission. Those without it are logged and
            // left out of the e-mail.
            for (int i = index + 1; i < a.Users.Count; i++)
            {
                if (!mConnMgr.CheckPermission(Permissions.kReceiveEvents, a.Users[i].Key))
                    logger.Debug(a.Users[i].Name + " " + ActionSysLocalization.s_NoPermRecEvt);
                else
                {
                    m.To.Add(a.Users[i].Email);
                    logger.Debug(a.Users[i].Name);
                }
            }
            logger.StopSection();
            foreach (DataRow dr in dtEm.Rows)
            {
                string em = dr["Address"] as string;
                if (em == null)
                    continue;
                em = em.Trim();
                // Addresses that are null, or shorter than two characters after trimming, are
                // skipped.
                if (em.Length > 1)
                    m.To.Add(em);
            }  // end foreach data row of email addresses
            if (atts != null)
            {
                foreach (TriggerResultAttachment att in atts)
                {
                    // Each attachment's byte array is wrapped in a MemoryStream, which the
                    // Attachment reads when the message is sent.
                    MemoryStream ms = new MemoryStream(att.Data);
                    Attachment attachment = new Attachment(ms, att.Name);
                    m.Attachments.Add(attachment);
                }
            }
            bool bDone = false;
            int failures = 0;
            // Sending is tried up to five times, one second apart. mNotificationsSent grows only
            // on success, and after the fifth failure the method moves on without throwing.
            while (!bDone)
            {
                try
                {
                    EmailManager.Send(mConnMgr, logger, m);
                    mNotificationsSent++;
                    ui.ClearMessage();
                    bDone = true;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, ActionSysLocalization.s_SendNotiFailed + ": " + res.EventName);
                    ui.ShowMessage(ActionSysLocalization.s_SendNotiFailed + ": " + res.EventName);
                    failures++;
                    bDone = (failures >= 5);
                    if (!bDone)
                        System.Threading.Thread.Sleep(1000);
                }
            }
            // SMS goes to every user in a.Users, with no kReceiveEvents check. It runs after the
            // e-mail attempts whether or not they succeeded, and the event name is prepended to
            // the text part.
            if (a.Action == ActionSys.eActions.eNotificationSMS && txtpart != null)
            {
                txtpart = res.EventName + txtpart;
                foreach (UserDetail ud in a.Users)
                {
                    try
                    {
                        // Each user's failure is logged separately, so one failed SMS does not
                        // stop the rest.
                        SMSManager.SendToEmployee(mConnMgr, logger, txtpart, ud.EmployeeKey);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, ActionSysLocalization.s_SendSMSFailed + ": " + res.EventName);
                        ui.ShowMessage(ActionSysLocalization.s_SendSMSFailed + ": " + res.EventName);
                    }
                }
            }
        }  // end of ProcessNotifications

    }  // end of ActionProcessor
}  // end of namespace
