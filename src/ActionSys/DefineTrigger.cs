/*
 * Dialog that creates or edits one row in actions_triggers. An event, an owner and a category
 * identify the trigger; two linked condition lists narrow it; an optional criteria key filters it;
 * child rows in actions and actions_trigopts hold its actions and option values. One constructor
 * starts a blank trigger and the other reads an existing one through LoadData, and both finish
 * with UpdateUI. mTriggerKey stays null until the first DoSave inserts the row, so the new-action,
 * timer and run-now paths save before they use it. Trigger options are read once into mOptions and
 * written by SaveOptions only after the trigger row, because each option row stores the trigger
 * key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using HQ;
using HQ.CriteriaSys;

namespace HQ.ActionSys
{
	/// <summary>
	/// Fields keep the trigger's identity and state between the load, the edit handlers and DoSave.
	/// Controls hold only the name, ordinal, active flag, conditions and criteria label.
	/// </summary>
	public class DefineTrigger : System.Windows.Forms.Form
	{
		protected ConnMgr mConnMgr;
		/// <summary>
		/// Null for a trigger not yet saved. DoSave sets it from the insert's returned key, and
		/// later saves then take the UPDATE branch.
		/// </summary>
		protected PrimaryKey mTriggerKey;
		/// <summary>
		/// Status read from the database, kept so that Cancel can write it back. It stays eUnknown
		/// for a new trigger, so Cancel then writes nothing.
		/// </summary>
		protected ActionSys.ETriggerStatus mPrevStatus = ActionSys.ETriggerStatus.eUnknown;
		/// <summary>
		/// Set once PauseTrigger has written eSuspended, so that a second call does not write it
		/// again.
		/// </summary>
		protected bool mPaused;
		protected ActionSys.ECategories mCategory;
		/// <summary>
		/// Raw event code. UpdateUI casts it to a different enum for each owner before asking
		/// whether the event is timer-driven.
		/// </summary>
		protected uint mEvent;
		protected PrimaryKey.EOwner mOwner;
		protected PrimaryKey mCriteria;
		/// <summary>
		/// Option list shared with EditTriggerOptions. Null means the event has no options; the
		/// Options button is then disabled and SaveOptions does nothing.
		/// </summary>
		protected List<TriggerConditions.CTriggerOptions> mOptions;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox c_Active;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.ComboBox cb_Cond2;
		private System.Windows.Forms.ComboBox cb_Cond1;
		private System.Windows.Forms.Button b_RunNow;
		private System.Windows.Forms.Button b_Timer;
		private System.Windows.Forms.ListView lv_Actions;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.Button b_DelAction;
		private System.Windows.Forms.Button b_EditAction;
		private System.Windows.Forms.ColumnHeader ch_Action;
		private System.Windows.Forms.Button b_NewAction;
		private System.Windows.Forms.Label l_Criteria;
		private System.Windows.Forms.Button b_Criteria;
		private System.Windows.Forms.Button b_ClearCriteria;
		private TextBox t_Ordinal;
		private Label label6;
		private TextBox t_Name;
		private Label label1;
		private Button b_Options;

		/// <summary>
		/// Blank-trigger constructor. The owner, event and category must be set before
		/// PrepareForNew, because the condition and option lookups read them.
		/// </summary>
		public DefineTrigger(ConnMgr inConnMgr, ActionSys.ECategories inCategory, uint inEvent, PrimaryKey.EOwner inOwner)
		{
			InitializeComponent();
			// Attaches a DigitFilter to the ordinal box; DoSave later runs int.Parse on its text.
			new DigitFilter(t_Ordinal);
			mConnMgr = inConnMgr;
			mCategory = inCategory;
			mEvent = inEvent;
			mOwner = inOwner;
			PrepareForNew();
			UpdateUI();
		}

		/// <summary>
		/// Edit constructor. LoadData fills the owner, event and category from the row, and
		/// UpdateUI only runs after that.
		/// </summary>
		public DefineTrigger(ConnMgr inConnMgr, PrimaryKey inTriggerKey)
		{
			InitializeComponent();
			new DigitFilter(t_Ordinal);
			mConnMgr = inConnMgr;
			mTriggerKey = inTriggerKey;
			LoadData();
			UpdateUI();
		}

		/// <summary>
		/// Rebuilds the first list with the given owner and key preselected, and leaves the second
		/// list with nothing preselected.
		/// </summary>
		public void SetupDefaultConditions(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			LoadConditions(inOwner, inOwnerKey, PrimaryKey.EOwner.eUnknown, null);
		}

		private void PrepareForNew()
		{
			LoadConditions(PrimaryKey.EOwner.eUnknown, null, PrimaryKey.EOwner.eUnknown, null);
			c_Active.Checked = true;
			t_Ordinal.Text = 0.ToString();
			// The last argument is false here and true in LoadData, which has an existing trigger
			// key.
			mOptions = TriggerConditions.GetTriggerOptions(mConnMgr, mOwner, mEvent, mCategory, mTriggerKey, false);
		}

		/// <summary>
		/// Timer-driven events are set up through the Timer and Run Now buttons, so the two
		/// condition lists are hidden for them, and the reverse for other events.
		/// </summary>
		private void SetupConditions(bool timer)
		{
			b_Timer.Visible = timer;
			b_RunNow.Visible = timer;
			cb_Cond1.Visible = !timer;
			cb_Cond2.Visible = !timer;
		}

		private void UpdateUI()
		{
			b_Options.Enabled = mOptions != null;
			// Each owner numbers its events in its own enum, so the same mEvent value is cast to
			// the enum that matches the owner. Any owner not listed is treated as not
			// timer-driven.
			switch (mOwner)
			{
				case PrimaryKey.EOwner.eEventReport:
					SetupConditions(ActionSys.UsesTimer((ActionSys.EInternalReports)mEvent));
					break;

				case PrimaryKey.EOwner.eInvoice:
					SetupConditions(ActionSys.UsesTimer((Accounting.EInvoiceEvents)mEvent));
					break;

				case PrimaryKey.EOwner.ePayroll:
					SetupConditions(ActionSys.UsesTimer((Accounting.NewPayroll.EPayrollEvents)mEvent));
					break;

				case PrimaryKey.EOwner.eUnknown:
					SetupConditions(ActionSys.UsesTimer((ActionSys.EGeneralEvents)mEvent));
					break;

				default:
					SetupConditions(false);
					break;
			}
		}

		/// <summary>
		/// Reads the trigger and the name of its criteria in one query. If the key matches anything
		/// other than exactly one row, the form keeps its designer defaults and no actions or
		/// options are loaded.
		/// </summary>
		private void LoadData()
		{
			string sqlText = "SELECT actions_triggers.*, criteria.Name AS CriteriaName FROM actions_triggers" +
				" LEFT JOIN criteria ON actions_triggers.FK_Criteria=criteria.PK_Index" +
				" WHERE actions_triggers." + PrimaryKey.WhereClause;
			Query qTrigger = new Query(mConnMgr, sqlText, "actions_triggers", false);
			mTriggerKey.AddWhereParms(qTrigger);
			DataTable dtTrigger = qTrigger.Run();
			qTrigger.Close();
			if (dtTrigger.Rows.Count != 1)
			{
				return;
			}
			foreach (DataRow row in dtTrigger.Rows)
			{
				t_Name.Text = row["TriggerName"] as string;
				mOwner = (PrimaryKey.EOwner)(int)row["Owner"];
				// The column arrives boxed as Int64, and unboxing needs that exact type, so it is
				// unboxed as Int64 first and then narrowed to uint.
				mEvent = (uint)(Int64)row["Event"];
				mCategory = (ActionSys.ECategories)(int)row["Category"];
				if (!row.IsNull("FK_Criteria"))
				{
					mCriteria = new PrimaryKey(row, "FK_Criteria");
				}
				mPrevStatus = (ActionSys.ETriggerStatus)(byte)row["Status"];
				t_Ordinal.Text = ((int)row["Ordinal"]).ToString();
				switch (mPrevStatus)
				{
					case ActionSys.ETriggerStatus.eUnknown:
						c_Active.Checked = false;
						break;
					case ActionSys.ETriggerStatus.eActive:
						c_Active.Checked = true;
						break;
					case ActionSys.ETriggerStatus.eInactive:
						c_Active.Checked = false;
						break;
					case ActionSys.ETriggerStatus.eSuspended:
						// A suspended trigger shows as Indeterminate. CheckBox.Checked reads true
						// in that state, so DoSave writes it back as eActive.
						c_Active.CheckState = CheckState.Indeterminate;
						break;
					default:
						break;
				}
				PrimaryKey.EOwner cond1Owner = PrimaryKey.EOwner.eUnknown;
				PrimaryKey cond1Key = null;
				PrimaryKey.EOwner cond2Owner = PrimaryKey.EOwner.eUnknown;
				PrimaryKey cond2Key = null;
				// A null owner column means the condition is unused. It becomes eUnknown with a
				// null key, which selects the "<No Condition>" entries.
				if (!row.IsNull("Cond1Owner"))
				{
					cond1Owner = (PrimaryKey.EOwner)(int)row["Cond1Owner"];
					cond1Key = new PrimaryKey(row, "Cond1Key");
				}
				if (!row.IsNull("Cond2Owner"))
				{
					cond2Owner = (PrimaryKey.EOwner)(int)row["Cond2Owner"];
					cond2Key = new PrimaryKey(row, "Cond2Key");
				}
				LoadConditions(cond1Owner, cond1Key, cond2Owner, cond2Key);
				if (!row.IsNull("FK_Criteria"))
				{
					mCriteria = new PrimaryKey(row, "FK_Criteria");
					l_Criteria.Text = row["CriteriaName"] as string;
				}
			}
			LoadActions();
			mOptions = TriggerConditions.GetTriggerOptions(mConnMgr, mOwner, mEvent, mCategory, mTriggerKey, true);
		}

		/// <summary>
		/// Rebuilds the action list for this trigger, sorted by Ordinal and then Name. Each item
		/// keeps its row key, which the edit and delete handlers read.
		/// </summary>
		private void LoadActions()
		{
			lv_Actions.Items.Clear();
			string sqlText = "SELECT PK_Index, Name, Action FROM actions WHERE FK_Triggers=@FK_Triggers ORDER BY Ordinal, Name";
			Query qActions = new Query(mConnMgr, sqlText, "actions", false);
			qActions.AddInputParameter("@FK_Triggers", mTriggerKey);
			DataTable dtActions = qActions.Run();
			qActions.Close();
			foreach (DataRow row in dtActions.Rows)
			{
				ActionSys.eActions action = (ActionSys.eActions)(int)row["Action"];
				string[] items = new string[] { row["Name"] as string, ActionSys.Action(action) };
				PKListItem item = new PKListItem(row, items);
				lv_Actions.Items.Add(item);
			}
		}

		/// <summary>
		/// Writes eSuspended to the row only when the trigger was loaded as active and exists.
		/// mPaused makes later calls do nothing, and b_Cancel_Click restores mPrevStatus.
		/// </summary>
		private void PauseTrigger()
		{
			if (mTriggerKey == null)
			{
				return;
			}
			if (mPaused)
			{
				return;
			}
			if (mPrevStatus == ActionSys.ETriggerStatus.eActive)
			{
				string sqlText = "UPDATE actions_triggers SET Status=@Status WHERE " + PrimaryKey.WhereClause;
				NonQuery nqPause = new NonQuery(mConnMgr, sqlText);
				mTriggerKey.AddWhereParms(nqPause);
				nqPause.AddInputParameter("@Status", (int)ActionSys.ETriggerStatus.eSuspended);
				nqPause.Run();
				nqPause.Close();

				mPaused = true;
			}
		}

		/// <summary>
		/// Fills the first list from TriggerConditions and preselects the entry whose owner and key
		/// match the arguments. If nothing matches, "&lt;No Condition&gt;" stays selected. If the
		/// lookup returns null, both lists stay empty and disabled.
		/// </summary>
		private void LoadConditions(PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond1OwnerKey,
									PrimaryKey.EOwner inCond2Owner, PrimaryKey inCond2OwnerKey)
		{
			cb_Cond1.Items.Clear();
			cb_Cond1.Enabled = false;
			cb_Cond2.Items.Clear();
			cb_Cond2.Enabled = false;
			List<TriggerConditions.TCMap> cond1Map = TriggerConditions.GetConditions(mConnMgr, mOwner, mEvent, mCategory, inCond1OwnerKey, inCond1Owner);
			if (cond1Map == null)
			{
				return;
			}
			// The placeholder has no Data. DoSave and the second-list overload both treat that as
			// "no condition".
			PKListItem<TriggerConditions.TCMap> item = new PKListItem<TriggerConditions.TCMap>((PrimaryKey)null, "<No Condition>");
			cb_Cond1.Items.Add(item);
			cb_Cond1.SelectedItem = item;
			foreach (TriggerConditions.TCMap map in cond1Map)
			{
				item = new PKListItem<TriggerConditions.TCMap>(map.Key, map.Name);
				item.Data = map;
				cb_Cond1.Items.Add(item);
				if (map.Owner == inCond1Owner && map.Key == inCond1OwnerKey)
				{
					cb_Cond1.SelectedItem = item;
				}
			}
			cb_Cond1.Enabled = true;
			// Adding items and setting SelectedItem fires cb_Cond1_SelectedIndexChanged, which
			// reloads the second list with nothing preselected. This last call runs after the
			// selection is settled, so the wanted second condition is chosen.
			LoadConditions(inCond2Owner, inCond2OwnerKey);
		}

		/// <summary>
		/// Builds the second list from whatever entry is selected in the first list. If that entry
		/// is the placeholder or the lookup returns null, the second list stays empty and disabled.
		/// </summary>
		private void LoadConditions(PrimaryKey.EOwner inCond2Owner, PrimaryKey inCond2OwnerKey)
		{
			cb_Cond2.Items.Clear();
			cb_Cond2.Enabled = false;
			PrimaryKey inCond1Key = null;
			PrimaryKey.EOwner inCond1Owner = PrimaryKey.EOwner.eUnknown;
			TriggerConditions.TCMap item1 = ((PKListItem<TriggerConditions.TCMap>)cb_Cond1.SelectedItem).Data;
			if (item1 == null)
			{
				return;
			}
			
			// The first condition is passed as item1. The key and owner arguments before it are
			// always null and eUnknown here.
			List<TriggerConditions.TCMap> cond2Map = TriggerConditions.GetConditions(mConnMgr, mOwner, mEvent, mCategory, inCond1Key, inCond1Owner, item1);
			if (cond2Map == null)
			{
				return;
			}
			PKListItem<TriggerConditions.TCMap> item = new PKListItem<TriggerConditions.TCMap>((PrimaryKey)null, "<No Secondary Condition>");
			cb_Cond2.Items.Add(item);
			cb_Cond2.SelectedItem = item;
			foreach (TriggerConditions.TCMap map in cond2Map)
			{
				item = new PKListItem<TriggerConditions.TCMap>(map.Key, map.Name);
				item.Data = map;
				cb_Cond2.Items.Add(item);
				if (map.Owner == inCond2Owner && map.Key == inCond2OwnerKey)
				{
					cb_Cond2.SelectedItem = item;
				}
			}
			cb_Cond2.Enabled = true;
		}

		/// <summary>
		/// Changing the first condition resets the second list to "&lt;No Secondary Condition&gt;",
		/// because the old choice may not be offered for the new first condition.
		/// </summary>
		private void cb_Cond1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadConditions(PrimaryKey.EOwner.eUnknown, null);
		}

		private void b_Criteria_Click(object sender, System.EventArgs e)
		{
			GlobalCriteria dlg = new GlobalCriteria(mConnMgr, "EVENTS", true);
			// On Cancel, mCriteria and its label keep their current values.
			if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
			{
				return;
			}
			mCriteria = dlg.Selection;
			l_Criteria.Text = dlg.SelectionName;
		}

		private void b_NewAction_Click(object sender, System.EventArgs e)
		{
			// A new trigger has no key yet, so it is saved first to give DefineAction a trigger to
			// attach the action to.
			if (mTriggerKey == null)
			{
				DoSave();
			}
			DefineAction dlg = new DefineAction(mConnMgr, mTriggerKey);
			if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
			{
				return;
			}
			LoadActions();
		}

		private void DoEditAction()
		{
			// MultiSelect is off, so at most one item is selected and item zero is the one to
			// edit.
			if (lv_Actions.SelectedItems.Count < 1)
			{
				return;
			}
			PKListItem item = (PKListItem)lv_Actions.SelectedItems[0];
			DefineAction dlg = new DefineAction(mConnMgr, mTriggerKey, item.Key);
			if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
			{
				return;
			}
			LoadActions();
		}

		private void b_EditAction_Click(object sender, System.EventArgs e)
		{
			DoEditAction();
		}

		private void lv_Actions_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditAction();
		}

		private void b_DelAction_Click(object sender, System.EventArgs e)
		{
			if (lv_Actions.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem item = (PKListItem)lv_Actions.SelectedItems[0];
			System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(this, "Are you sure you want to delete" +
				" this action?  This cannot be undone.", "Delete Action?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (res == System.Windows.Forms.DialogResult.No)
			{
				return;
			}
			string sqlText = "DELETE FROM actions WHERE " + PrimaryKey.WhereClause;
			NonQuery nqDeleteAction = new NonQuery(mConnMgr, sqlText);
			item.Key.AddWhereParms(nqDeleteAction);
			nqDeleteAction.Run();
			//should also clean up actions_divmap and actions_usermap
			sqlText = "DELETE FROM actions_divmap WHERE FK_Actions=@FK_Actions";
			// The same NonQuery is reused: Reset swaps in the next statement, and each statement
			// gets its own parameters. This removes the rows that map the action to divisions and
			// users.
			nqDeleteAction.Reset(sqlText);
			nqDeleteAction.AddInputParameter("@FK_Actions", item.Key);
			nqDeleteAction.Run();
			sqlText = "DELETE FROM actions_usermap WHERE FK_Actions=@FK_Actions";
			nqDeleteAction.Reset(sqlText);
			nqDeleteAction.AddInputParameter("@FK_Actions", item.Key);
			nqDeleteAction.Run();
			nqDeleteAction.Close();
			LoadActions();
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			DoSave();
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		/// <summary>
		/// The same SET list serves both INSERT and UPDATE, and only the update adds a WHERE on the
		/// trigger key. Status can only become active or inactive here, because the checkbox has no
		/// other value to give.
		/// </summary>
		private void DoSave()
		{
			PKListItem<TriggerConditions.TCMap> cond1 = (PKListItem<TriggerConditions.TCMap>)cb_Cond1.SelectedItem;
			PKListItem<TriggerConditions.TCMap> cond2 = (PKListItem<TriggerConditions.TCMap>)cb_Cond2.SelectedItem;
			ActionSys.ETriggerStatus status = c_Active.Checked ? ActionSys.ETriggerStatus.eActive : ActionSys.ETriggerStatus.eInactive;
			string sqlText = mTriggerKey != null ? "UPDATE " : "INSERT ";
			sqlText += " actions_triggers SET TriggerName=@TriggerName, Category=@Category, Event=@Event, Owner=@Owner, Ordinal=@Ordinal,FK_Criteria=@FK_Criteria, Status=@Status, " +
			"Cond1Owner=@Cond1Owner, Cond1Key=@Cond1Key, Cond2Owner=@Cond2Owner, Cond2Key=@Cond2Key";
			if (mTriggerKey != null)
			{
				sqlText += " WHERE " + PrimaryKey.WhereClause;
			}
			NonQuery nqSave = new NonQuery(mConnMgr, sqlText);
			if (mTriggerKey != null)
			{
				mTriggerKey.AddWhereParms(nqSave);
			}
			nqSave.AddInputParameter("@TriggerName", t_Name.Text);
			nqSave.AddInputParameter("@Category", (int)mCategory);
			nqSave.AddInputParameter("@Event", mEvent);
			nqSave.AddInputParameter("@Owner", (int)mOwner);
			nqSave.AddInputParameter("@FK_Criteria", mCriteria);
			nqSave.AddInputParameter("@Status", (int)status);
			// An empty ordinal box makes int.Parse throw, and then nothing is saved.
			nqSave.AddInputParameter("@Ordinal", int.Parse(t_Ordinal.Text));
			// No selection, or the placeholder entry, passes typed null keys for both the owner
			// and the key. The cast to QueryBase selects the overload that takes a PrimaryKey.
			if (cond1 != null && cond1.Data != null)
			{
				nqSave.AddInputParameter("@Cond1Owner", (int)cond1.Data.Owner);
				nqSave.AddInputParameter("@Cond1Key", cond1.Data.Key);
			}
			else
			{
				((QueryBase)nqSave).AddInputParameter("@Cond1Owner", (PrimaryKey)null);
				((QueryBase)nqSave).AddInputParameter("@Cond1Key", (PrimaryKey)null);
			}

			if (cond2 != null && cond2.Data != null)
			{
				nqSave.AddInputParameter("@Cond2Owner", (int)cond2.Data.Owner);
				nqSave.AddInputParameter("@Cond2Key", cond2.Data.Key);
			}
			else
			{
				((QueryBase)nqSave).AddInputParameter("@Cond2Owner", (PrimaryKey)null);
				((QueryBase)nqSave).AddInputParameter("@Cond2Key", (PrimaryKey)null);
			}
			// For an insert, Run returns the new key. It must be stored before SaveOptions, which
			// uses it as FK_Triggers.
			mTriggerKey = nqSave.Run(mTriggerKey);
			nqSave.Close();
			SaveOptions();
		}

		/// <summary>
		/// Writes only options that are changed and not deleted. The value goes to the column for
		/// its type: Date and DateTime share Value_Date, and Bool uses Value_Enum. The key returned
		/// by each Run is stored on the option.
		/// </summary>
		private void SaveOptions()
		{
			if (mOptions == null)
			{
				return;
			}
			NonQuery nqOpts = new NonQuery(mConnMgr);
			foreach (TriggerConditions.CTriggerOptions opt in mOptions)
			{
				if (opt.Deleted)
				{
					continue;
				}
				if (!opt.Changed)
				{
					continue;  //nothing to do.
				}
				string sqlText = opt.New ? "INSERT" : "UPDATE";
				sqlText += " actions_trigopts SET FK_Triggers=@FK_Triggers, OptionID=@OptionID, ";
				switch (opt.ValueType)
				{
					case TestValue.EValueTypes.eString:
						sqlText += "Value_String=@Value";
						break;

					case TestValue.EValueTypes.eNumeric:
						sqlText += "Value_Numeric=@Value";
						break;

					case TestValue.EValueTypes.eEnum:
						sqlText += "Value_Enum=@Value";
						break;

					case TestValue.EValueTypes.eDateTime:
						sqlText += "Value_Date=@Value";
						break;

					case TestValue.EValueTypes.eDate:
						sqlText += "Value_Date=@Value";
						break;

					case TestValue.EValueTypes.eBool:
						sqlText += "Value_Enum=@Value";    //in trigger opts only
						break;

					default:
						break;
				}
				if (!opt.New)
				{
					sqlText += " WHERE " + PrimaryKey.WhereClause;
				}
				nqOpts.Reset(sqlText);
				if (!opt.New)
				{
					opt.Key.AddWhereParms(nqOpts);
				}
				nqOpts.AddInputParameter("@FK_Triggers", mTriggerKey);
				nqOpts.AddInputParameter("@OptionID", opt.ID);
				nqOpts.AddInputParameter("@Value", opt.Value);
				opt.Key = nqOpts.Run(opt.Key);
			}
			nqOpts.Close();
		}

		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			// Writes back the status read at load. A suspended or unknown previous status is left
			// untouched, and a new trigger writes nothing.
			if (mTriggerKey != null && mPrevStatus != ActionSys.ETriggerStatus.eUnknown && mPrevStatus != ActionSys.ETriggerStatus.eSuspended)
			{
				//restore previous status
				string sqlText = "UPDATE actions_triggers SET Status=@Status WHERE " + PrimaryKey.WhereClause;
				NonQuery nqSaveStat = new NonQuery(mConnMgr, sqlText);
				mTriggerKey.AddWhereParms(nqSaveStat);
				nqSaveStat.AddInputParameter("@Status", (int)mPrevStatus);
				nqSaveStat.Run();
				nqSaveStat.Close();
			}
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		private void b_ClearCriteria_Click(object sender, System.EventArgs e)
		{
			mCriteria = null;
			l_Criteria.Text = "";
		}

		private void b_Timer_Click(object sender, System.EventArgs e)
		{
			// As with new actions, TimerSettings needs a saved trigger key.
			if (mTriggerKey == null)
			{
				DoSave();
			}
			TimerSettings ts = new TimerSettings(mConnMgr, mTriggerKey);
			ts.ShowDialog(this);
		}

		private void b_RunNow_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(this, "Are you sure that you want to run this report now?", "Run Now?",
								MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (res == System.Windows.Forms.DialogResult.No)
			{
				return;
			}
			// Saving first means the event carries a valid trigger key and the current settings.
			// The form stays open afterwards.
			DoSave();

			// Queues the run by saving an Event record for this event and owner, tagged with the
			// trigger key.
			Event ev = new Event(mEvent, mOwner, null);
			ev.TriggerKey = mTriggerKey;
			ev.Save(mConnMgr);
			System.Windows.Forms.MessageBox.Show(this, "The event has been sent.", "Run Now");
		}

		private void DefineTrigger_Load(object sender, System.EventArgs e)
		{
		}

		private void b_Options_Click(object sender, EventArgs e)
		{
			if (mOptions == null)
			{
				return;
			}
			// The dialog receives mOptions itself. This form writes options only in SaveOptions,
			// during the next DoSave.
			EditTriggerOptions eto = new EditTriggerOptions(mOptions);
			eto.ShowDialog(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls, applies their layout and text from the form's resources, and wires
		/// the handlers. The first condition list's handler is attached here, so it is already live
		/// when the constructors fill that list. Cancel is also the form's CancelButton, and there
		/// is no title-bar close box.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineTrigger));
			groupBox2 = new System.Windows.Forms.GroupBox();
			b_RunNow = new System.Windows.Forms.Button();
			b_Timer = new System.Windows.Forms.Button();
			cb_Cond2 = new System.Windows.Forms.ComboBox();
			cb_Cond1 = new System.Windows.Forms.ComboBox();
			c_Active = new System.Windows.Forms.CheckBox();
			groupBox3 = new System.Windows.Forms.GroupBox();
			b_ClearCriteria = new System.Windows.Forms.Button();
			b_Criteria = new System.Windows.Forms.Button();
			l_Criteria = new System.Windows.Forms.Label();
			groupBox4 = new System.Windows.Forms.GroupBox();
			lv_Actions = new System.Windows.Forms.ListView();
			ch_Name = new System.Windows.Forms.ColumnHeader();
			ch_Action = new System.Windows.Forms.ColumnHeader();
			b_DelAction = new System.Windows.Forms.Button();
			b_EditAction = new System.Windows.Forms.Button();
			b_NewAction = new System.Windows.Forms.Button();
			b_Save = new System.Windows.Forms.Button();
			b_Cancel = new System.Windows.Forms.Button();
			t_Ordinal = new System.Windows.Forms.TextBox();
			label6 = new System.Windows.Forms.Label();
			t_Name = new System.Windows.Forms.TextBox();
			label1 = new System.Windows.Forms.Label();
			b_Options = new System.Windows.Forms.Button();
			groupBox2.SuspendLayout();
			groupBox3.SuspendLayout();
			groupBox4.SuspendLayout();
			SuspendLayout();
			// 
			// groupBox2
			// 
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Controls.Add(b_RunNow);
			groupBox2.Controls.Add(b_Timer);
			groupBox2.Controls.Add(cb_Cond2);
			groupBox2.Controls.Add(cb_Cond1);
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// 
			// b_RunNow
			// 
			resources.ApplyResources(b_RunNow, "b_RunNow");
			b_RunNow.Name = "b_RunNow";
			b_RunNow.UseVisualStyleBackColor = true;
			b_RunNow.Click += new System.EventHandler(b_RunNow_Click);
			// 
			// b_Timer
			// 
			resources.ApplyResources(b_Timer, "b_Timer");
			b_Timer.Name = "b_Timer";
			b_Timer.UseVisualStyleBackColor = true;
			b_Timer.Click += new System.EventHandler(b_Timer_Click);
			// 
			// cb_Cond2
			// 
			resources.ApplyResources(cb_Cond2, "cb_Cond2");
			cb_Cond2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cb_Cond2.FormattingEnabled = true;
			cb_Cond2.Name = "cb_Cond2";
			// 
			// cb_Cond1
			// 
			resources.ApplyResources(cb_Cond1, "cb_Cond1");
			cb_Cond1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cb_Cond1.FormattingEnabled = true;
			cb_Cond1.Name = "cb_Cond1";
			cb_Cond1.SelectedIndexChanged += new System.EventHandler(cb_Cond1_SelectedIndexChanged);
			// 
			// c_Active
			// 
			resources.ApplyResources(c_Active, "c_Active");
			c_Active.Name = "c_Active";
			c_Active.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			resources.ApplyResources(groupBox3, "groupBox3");
			groupBox3.Controls.Add(b_ClearCriteria);
			groupBox3.Controls.Add(b_Criteria);
			groupBox3.Controls.Add(l_Criteria);
			groupBox3.Name = "groupBox3";
			groupBox3.TabStop = false;
			// 
			// b_ClearCriteria
			// 
			resources.ApplyResources(b_ClearCriteria, "b_ClearCriteria");
			b_ClearCriteria.Name = "b_ClearCriteria";
			b_ClearCriteria.UseVisualStyleBackColor = true;
			b_ClearCriteria.Click += new System.EventHandler(b_ClearCriteria_Click);
			// 
			// b_Criteria
			// 
			resources.ApplyResources(b_Criteria, "b_Criteria");
			b_Criteria.Name = "b_Criteria";
			b_Criteria.UseVisualStyleBackColor = true;
			b_Criteria.Click += new System.EventHandler(b_Criteria_Click);
			// 
			// l_Criteria
			// 
			resources.ApplyResources(l_Criteria, "l_Criteria");
			l_Criteria.Name = "l_Criteria";
			// 
			// groupBox4
			// 
			resources.ApplyResources(groupBox4, "groupBox4");
			groupBox4.Controls.Add(lv_Actions);
			groupBox4.Controls.Add(b_DelAction);
			groupBox4.Controls.Add(b_EditAction);
			groupBox4.Controls.Add(b_NewAction);
			groupBox4.Name = "groupBox4";
			groupBox4.TabStop = false;
			// 
			// lv_Actions
			// 
			resources.ApplyResources(lv_Actions, "lv_Actions");
			lv_Actions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Name, ch_Action });
			lv_Actions.FullRowSelect = true;
			lv_Actions.MultiSelect = false;
			lv_Actions.Name = "lv_Actions";
			lv_Actions.UseCompatibleStateImageBehavior = false;
			lv_Actions.View = System.Windows.Forms.View.Details;
			lv_Actions.DoubleClick += new System.EventHandler(lv_Actions_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(ch_Name, "ch_Name");
			// 
			// ch_Action
			// 
			resources.ApplyResources(ch_Action, "ch_Action");
			// 
			// b_DelAction
			// 
			resources.ApplyResources(b_DelAction, "b_DelAction");
			b_DelAction.Name = "b_DelAction";
			b_DelAction.UseVisualStyleBackColor = true;
			b_DelAction.Click += new System.EventHandler(b_DelAction_Click);
			// 
			// b_EditAction
			// 
			resources.ApplyResources(b_EditAction, "b_EditAction");
			b_EditAction.Name = "b_EditAction";
			b_EditAction.UseVisualStyleBackColor = true;
			b_EditAction.Click += new System.EventHandler(b_EditAction_Click);
			// 
			// b_NewAction
			// 
			resources.ApplyResources(b_NewAction, "b_NewAction");
			b_NewAction.Name = "b_NewAction";
			b_NewAction.UseVisualStyleBackColor = true;
			b_NewAction.Click += new System.EventHandler(b_NewAction_Click);
			// 
			// b_Save
			// 
			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.UseVisualStyleBackColor = true;
			b_Save.Click += new System.EventHandler(b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			b_Cancel.Name = "b_Cancel";
			b_Cancel.UseVisualStyleBackColor = true;
			b_Cancel.Click += new System.EventHandler(b_Cancel_Click);
			// 
			// t_Ordinal
			// 
			resources.ApplyResources(t_Ordinal, "t_Ordinal");
			t_Ordinal.Name = "t_Ordinal";
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			// 
			// t_Name
			// 
			resources.ApplyResources(t_Name, "t_Name");
			t_Name.Name = "t_Name";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// b_Options
			// 
			resources.ApplyResources(b_Options, "b_Options");
			b_Options.Name = "b_Options";
			b_Options.UseVisualStyleBackColor = true;
			b_Options.Click += new System.EventHandler(b_Options_Click);
			// 
			// DefineTrigger
			// 
			resources.ApplyResources(this, "$this");
			AcceptButton = b_Save;
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = b_Cancel;
			ControlBox = false;
			Controls.Add(b_Options);
			Controls.Add(t_Name);
			Controls.Add(label1);
			Controls.Add(t_Ordinal);
			Controls.Add(label6);
			Controls.Add(b_Cancel);
			Controls.Add(b_Save);
			Controls.Add(groupBox4);
			Controls.Add(groupBox3);
			Controls.Add(c_Active);
			Controls.Add(groupBox2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Name = "DefineTrigger";
			ShowInTaskbar = false;
			Load += new EventHandler(DefineTrigger_Load);
			groupBox2.ResumeLayout(false);
			groupBox3.ResumeLayout(false);
			groupBox4.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
