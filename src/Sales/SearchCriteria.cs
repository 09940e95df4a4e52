/*
 * A WinForms control that holds one sales search condition (a field type, a comparison and a
 * value) and runs that search on its own background thread. Picking a type in cb_Type calls
 * SetupOperations, which fills cb_Operation and shows the matching value editor. Each later edit
 * calls CheckReadyState, which moves MainState from eWaiting to eReady once the inputs are
 * complete. The worker loop in Run polls that flag about once a second, sets it back to eWaiting
 * and calls RunSearch. RunSearch reads the inputs on the UI thread, runs one or two SQL queries,
 * merges the rows into mResults through BuildResults and reports them to
 * SalesManager.SearchComplete. The mMainState field is the only handoff between the two threads,
 * and the status label is updated through SetResults, which marshals the call to the UI thread.
 */
using System;
using System.Text;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;

namespace HQ.Sales
{
	/// <summary>
	/// Each instance is one criterion row owned by a SalesManager; the Add and Delete buttons ask
	/// that manager to add or remove rows, and finished results are pushed back to it rather than
	/// pulled.
	/// </summary>
	public class SearchCriteria : UserControl
	{
		/// <summary>
		/// The field being searched; SetuptypeMenu never lists eNone, which serves only as the
		/// default that GetSearchDefinition returns before it reads the controls.
		/// </summary>
		private enum EType
		{
			eNone,
			eFringe,
			eProposal,
			eContract,
			eComment,
			eName,
			eCommonFields,
			eZipCode,
			eCity,
			eState,
		}

		/// <summary>
		/// The comparison to apply; SetupOperations offers only one subset at a time (text,
		/// numeric, equality or existence/activity), chosen by the type and, for fringe fields, by
		/// the fringe's own type.
		/// </summary>
		private enum EOperation
		{
			eNone,
			eEqual,
			eNotEqual,
			eLessThan,
			eGreaterThan,
			eLessThanOrEqual,
			eGreaterThanOrEqual,
			eContains,
			eStartsWith,
			eEndsWith,
			eEmpty,
			eNotEmpty,
			eExists,
			eNotExists,
			eActive,
			eInactive,
		}

		/// <summary>
		/// Phases of the worker thread; every assignment through the ThreadState setter rewrites
		/// the status label to match.
		/// </summary>
		public enum EThreadState
		{
			eSetup,
			eWaiting,
			eSearching,
			eSearchComplete,
			eShutdown,
		}

		/// <summary>
		/// Handoff flag between the UI and the worker: the UI only raises eWaiting to eReady, and
		/// Run only lowers eReady back to eWaiting before it searches.
		/// </summary>
		private enum EMainState
		{
			eSetup,
			eWaiting,
			eReady,
			eShutdown,
		}

		private ConnMgr mConnMgr;
		private SalesManager mSalesManager;

		/// <summary>
		/// Set once the fringe context menu has been built, so choosing the Fringe type again
		/// reuses the existing menu.
		/// </summary>
		private bool mFringeLoaded;
		/// <summary>
		/// One delegate shared by every leaf fringe menu item; CreateFringeMenu creates it before
		/// building any items that reference it.
		/// </summary>
		private EventHandler mFringeEventHandler;
		/// <summary>
		/// The fringe definition picked from the context menu; it stays null until the user picks
		/// one, and SetupOperations, CheckReadyState and DoSearch_Fringe all branch on its Type.
		/// </summary>
		private EmpFringe mEmpFringe;

		private EMainState mMainState;
		private EThreadState mThreadState;
		private VALMEMEXThread mThread;
		/// <summary>
		/// Replaced with a new list at the start of each RunSearch and filled on the worker thread
		/// by BuildResults; Results exposes this same list.
		/// </summary>
		private List<SalesManager.SearchResult> mResults;

		private IContainer components = null;
		private ComboBox cb_Type;
		private ComboBox cb_Operation;
		private System.Windows.Forms.ComboBox cb_Value;
		private System.Windows.Forms.ContextMenuStrip cm_Fringe;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Del;
		private System.Windows.Forms.TextBox t_Value;
		private System.Windows.Forms.TextBox l_Fringe;
		private System.Windows.Forms.DateTimePicker dt_Value;
		private System.Windows.Forms.Label l_Results;

		public SearchCriteria(ConnMgr inConnMgr, SalesManager inSalesManager)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mSalesManager = inSalesManager;

			// Typing in t_Value reaches CheckReadyState through this SearchManager's DoSearch
			// event; the designer code wires no TextChanged handler for the box.
			new HQ.DevSupport.SearchManager(t_Value, 1).DoSearch += HandleSearchTimer;

			// When the main form signals termination, the worker's Cancel flag is set so the Run
			// loop ends on its next pass.
			MainForm.TerminationNotification += MainForm_TerminationNotification;

			// The Delete button is shown only when the manager already reports at least one
			// criterion.
			b_Del.Visible = mSalesManager.SearchCriteriaCount >= 1;

			// All three value editors sit at cb_Value's position; SetupOperations toggles their
			// Visible flags so that only the relevant editor shows.
			t_Value.Location = cb_Value.Location;
			dt_Value.Location = cb_Value.Location;

			SetuptypeMenu();

			// The thread starts before MainState becomes eWaiting; until then the field holds its
			// default eSetup, and CheckReadyState ignores input.
			mThread = new VALMEMEXThread(Run, "Sales Manager Search", mConnMgr, null);
			mThread.Start();

			MainState = EMainState.eWaiting;
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public bool Submitted { get; set; }

		private delegate void SetResultsDelegate(string inMsg);
		/// <summary>
		/// Called from the worker thread through the ThreadState setter; Invoke blocks the worker
		/// until the label text has been set on the UI thread.
		/// </summary>
		private void SetResults(string inMsg)
		{
			if (l_Results.InvokeRequired == true)
			{
				SetResultsDelegate csd = new SetResultsDelegate(SetResults);
				object[] o = { inMsg };
				l_Results.Invoke(csd, o);
				return;
			}

			l_Results.Text = inMsg;
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public EThreadState ThreadState
		{
			get => mThreadState;
			// In this file only Run and RunSearch assign ThreadState, so the setter runs on the
			// worker thread and relies on SetResults to marshal the label update.
			private set
			{
				mThreadState = value;

				switch (mThreadState)
				{
					case EThreadState.eWaiting:
						SetResults("Please select the search criteria");
						break;

					case EThreadState.eSetup:
						SetResults("");
						break;

					case EThreadState.eSearching:
						SetResults("Searching...");
						break;

					case EThreadState.eSearchComplete:
						// RunSearch assigns mResults before it sets eSearching, so the list exists
						// when this count is read.
						SetResults($"Found {mResults.Count} matches");
						break;

					case EThreadState.eShutdown:
						break;
				}
			}
		}

		public List<SalesManager.SearchResult> Results => mResults;

		/// <summary>
		/// A plain wrapper with no side effects; Run bypasses it and reads and writes mMainState
		/// directly.
		/// </summary>
		private EMainState MainState
		{
			get => mMainState;
			set
			{
				mMainState = value;
			}
		}

		/// <summary>
		/// The search field and text arguments are ignored; any pause in typing simply re-checks
		/// whether the row is complete.
		/// </summary>
		private void HandleSearchTimer(object inSearchField, string inText)
		{
			CheckReadyState();
		}

		/// <summary>
		/// Replaces the designer's resource-string items with typed PKListItem&lt;EType&gt; entries
		/// in alphabetical order; SetupOperations, CheckReadyState and GetSearchDefinition cast
		/// SelectedItem to that type, so any item added here must use it too.
		/// </summary>
		private void SetuptypeMenu()
		{
			cb_Type.Items.Clear();

			PKListItem<EType> lItem = null;

			lItem = new PKListItem<EType>("City");
			lItem.Data = EType.eCity;
			cb_Type.Items.Add(lItem);

			lItem = new PKListItem<EType>("Comment");
			lItem.Data = EType.eComment;
			cb_Type.Items.Add(lItem);

			lItem = new PKListItem<EType>("Common Fields");
			lItem.Data = EType.eCommonFields;
			cb_Type.Items.Add(lItem);

			lItem = new PKListItem<EType>("Contract");
			lItem.Data = EType.eContract;
			cb_Type.Items.Add(lItem);

			lItem = new PKListItem<EType>("Fringe");
			lItem.Data = EType.eFringe;
			cb_Type.Items.Add(lItem);

			lItem = new PKListItem<EType>("Name");
			lItem.Data = EType.eName;
			cb_Type.Items.Add(lItem);

			lItem = new PKListItem<EType>("Proposal");
			lItem.Data = EType.eProposal;
			cb_Type.Items.Add(lItem);

			lItem = new PKListItem<EType>("State");
			lItem.Data = EType.eState;
			cb_Type.Items.Add(lItem);

			lItem = new PKListItem<EType>("Zipcode");
			lItem.Data = EType.eZipCode;
			cb_Type.Items.Add(lItem);
		}

		private void b_Add_Click(object sender, EventArgs e)
		{
			mSalesManager.AddSearchCriteria(this);
		}

		/// <summary>
		/// Cancelling first lets the worker loop exit on its own within a wait cycle once the
		/// manager removes this row.
		/// </summary>
		private void b_Del_Click(object sender, EventArgs e)
		{
			if (mThread != null)
			{
				mThread.Cancel = true;
			}

			mSalesManager.DeleteSearchCriteria(this);
		}

		/// <summary>
		/// Offers equality only. Items.Clear resets the selection to -1, and the loop then selects
		/// inDefault if it is listed; that selection raises SelectedIndexChanged, which runs
		/// CheckReadyState. If inDefault is not listed, nothing is selected and the row stays not
		/// ready.
		/// </summary>
		private void SetupBoolOperations(EOperation inDefault)
		{
			cb_Operation.Items.Clear();

			PKListItem<EOperation> lItem = null;

			lItem = new PKListItem<EOperation>("Equal To");
			lItem.Data = EOperation.eEqual;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Not Equal To");
			lItem.Data = EOperation.eNotEqual;
			cb_Operation.Items.Add(lItem);

			foreach (PKListItem<EOperation> lIt in cb_Operation.Items)
			{
				if (lIt.Data == inDefault)
				{
					cb_Operation.SelectedItem = lIt;
					break;
				}
			}

			cb_Operation.Enabled = true;
		}

		/// <summary>
		/// Used for Contract and Proposal types; the four values are those that DoSearch_Contracts
		/// and DoSearch_Proposal switch on.
		/// </summary>
		private void SetupActiveOperations(EOperation inDefault)
		{
			cb_Operation.Items.Clear();

			PKListItem<EOperation> lItem = null;

			lItem = new PKListItem<EOperation>("Exists");
			lItem.Data = EOperation.eExists;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Does Not Exist");
			lItem.Data = EOperation.eNotExists;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Active");
			lItem.Data = EOperation.eActive;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Inactve");
			lItem.Data = EOperation.eInactive;
			cb_Operation.Items.Add(lItem);

			foreach (PKListItem<EOperation> lIt in cb_Operation.Items)
			{
				if (lIt.Data == inDefault)
				{
					cb_Operation.SelectedItem = lIt;
					break;
				}
			}

			cb_Operation.Enabled = true;
		}

		/// <summary>
		/// Empty and Not Empty need no value: CheckReadyState accepts them with an empty text box,
		/// and GetTextValue binds no parameter for them.
		/// </summary>
		private void SetupTextOperations(EOperation inDefault)
		{
			cb_Operation.Items.Clear();

			PKListItem<EOperation> lItem = null;

			lItem = new PKListItem<EOperation>("Equal To");
			lItem.Data = EOperation.eEqual;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Not Equal To");
			lItem.Data = EOperation.eNotEqual;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Empty");
			lItem.Data = EOperation.eEmpty;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Not Empty");
			lItem.Data = EOperation.eNotEmpty;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Contains");
			lItem.Data = EOperation.eContains;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Starts With");
			lItem.Data = EOperation.eStartsWith;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Ends With");
			lItem.Data = EOperation.eEndsWith;
			cb_Operation.Items.Add(lItem);

			foreach (PKListItem<EOperation> lIt in cb_Operation.Items)
			{
				if (lIt.Data == inDefault)
				{
					cb_Operation.SelectedItem = lIt;
					break;
				}
			}

			cb_Operation.Enabled = true;
		}

		/// <summary>
		/// Used for fringe numbers and dates; GetNumericSql has a clause for each of the six
		/// operations listed here.
		/// </summary>
		private void SetupNumericOperations(EOperation inDefault)
		{
			cb_Operation.Items.Clear();

			PKListItem<EOperation> lItem = null;

			lItem = new PKListItem<EOperation>("Equal To");
			lItem.Data = EOperation.eEqual;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Not Equal To");
			lItem.Data = EOperation.eNotEqual;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Less Than");
			lItem.Data = EOperation.eLessThan;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Less Than or Equal");
			lItem.Data = EOperation.eLessThanOrEqual;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Greater Than");
			lItem.Data = EOperation.eGreaterThan;
			cb_Operation.Items.Add(lItem);

			lItem = new PKListItem<EOperation>("Greater Than or Equal");
			lItem.Data = EOperation.eGreaterThanOrEqual;
			cb_Operation.Items.Add(lItem);

			foreach (PKListItem<EOperation> lIt in cb_Operation.Items)
			{
				if (lIt.Data == inDefault)
				{
					cb_Operation.SelectedItem = lIt;
					break;
				}
			}

			cb_Operation.Enabled = true;
		}

		private void cb_Type_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetupOperations();
		}

		/// <summary>
		/// Runs when the type changes and again after a fringe is picked, so it must rebuild every
		/// editor's visibility from scratch rather than rely on the previous layout.
		/// </summary>
		private void SetupOperations()
		{
			b_Add.Enabled = (cb_Type.SelectedIndex >= 0);

			// With no type selected, only the disabled value combo is shown, and the method
			// returns before CheckReadyState.
			if (cb_Type.SelectedIndex == -1)
			{
				cb_Operation.Enabled = false;
				cb_Value.Enabled = false;

				t_Value.Visible = false;
				dt_Value.Visible = false;
				cb_Value.Visible = true;

				l_Fringe.Enabled = false;
				l_Fringe.Visible = false;
				return;
			}

			switch (((PKListItem<EType>)cb_Type.SelectedItem).Data)
			{
				case EType.eNone:
					return;

				case EType.eCity:
				case EType.eState:
				case EType.eZipCode:
				case EType.eComment:
				case EType.eName:
				case EType.eCommonFields:
					l_Fringe.Visible = false;
					cb_Value.Visible = false;

					t_Value.Visible = true;
					dt_Value.Visible = false;

					SetupTextOperations(EOperation.eContains);
					break;

				// The fringe field is chosen through cm_Fringe, the context menu attached to the
				// read-only l_Fringe box. Until a fringe is picked, this branch returns before
				// CheckReadyState, so the row cannot become ready.
				case EType.eFringe:
					l_Fringe.Visible = true;
					cb_Value.Visible = false;

					t_Value.Visible = false;
					dt_Value.Visible = false;
					CreateFringeMenu();

					if (mEmpFringe == null)
					{
						return;
					}

					switch (mEmpFringe.Type)
					{
						case EmpFringe.EFringeTypes.eBoolean:
						case EmpFringe.EFringeTypes.eDocument:
						{
							// The value combo holds False with key index 0 and True with key index
							// 1, and True is preselected. For booleans, DoSearch_Fringe builds its
							// condition solely from whether that key index is 0.
							SetupBoolOperations(EOperation.eEqual);

							cb_Value.Visible = true;
							cb_Value.Enabled = true;

							cb_Value.Items.Clear();

							PKListItem lItem = new PKListItem(new PrimaryKey(0, PrimaryKey.EOwner.eUnknown), "False");
							cb_Value.Items.Add(lItem);

							lItem = new PKListItem(new PrimaryKey(1, PrimaryKey.EOwner.eUnknown), "True");
							cb_Value.Items.Add(lItem);

							cb_Value.SelectedIndex = 1;
						}
						break;

						// The items carry each enumeration entry's own key, which DoSearch_Fringe
						// binds as @Value_Ref. No item is preselected, so the user must pick one
						// before the row becomes ready.
						case EmpFringe.EFringeTypes.eEnumeration:
						{
							SetupBoolOperations(EOperation.eEqual);

							cb_Value.Visible = true;
							cb_Value.Items.Clear();
							cb_Value.Enabled = true;

							if (mEmpFringe.Enums != null)
							{
								foreach (PKValue<string> lEnum in mEmpFringe.Enums)
								{
									PKListItem lItem = new PKListItem(lEnum.Key, lEnum.Value);
									cb_Value.Items.Add(lItem);
								}
							}
						}
						break;

						// dt_Value shows a check box, and CheckReadyState treats the date as set
						// only while that box is checked.
						case EmpFringe.EFringeTypes.eDate:
						case EmpFringe.EFringeTypes.eDateTime:
						{
							SetupNumericOperations(EOperation.eEqual);
							dt_Value.Visible = true;
						}
						break;

						// The number is typed as text and later converted with int.Parse in
						// DoSearch_Fringe.
						case EmpFringe.EFringeTypes.eNumber:
						{
							SetupNumericOperations(EOperation.eEqual);
							t_Value.Visible = true;
						}
						break;

						case EmpFringe.EFringeTypes.eString:
						case EmpFringe.EFringeTypes.eURL:
						{
							SetupTextOperations(EOperation.eContains);
							t_Value.Visible = true;
						}
						break;
					}
					break;

				// These types take no value. Preselecting Active makes the row ready as soon as
				// the type is chosen.
				case EType.eContract:
				case EType.eProposal:
					l_Fringe.Visible = false;
					cb_Value.Visible = false;
					t_Value.Visible = false;
					dt_Value.Visible = false;

					SetupActiveOperations(EOperation.eActive);
					break;
			}

			CheckReadyState();
		}

		/// <summary>
		/// Walks the fringe tree recursively: group entries become submenus with no click handler,
		/// and leaf entries get their FringeKey and the shared handler. Every item keeps its
		/// EmpFringe in Data, which FringeEventHandler reads back.
		/// </summary>
		private void CreateFringeMenu(List<EmpFringe> inFringe, NORDADEXMenuItem<EmpFringe> inMenu)
		{
			if (inFringe == null || inFringe.Count == 0)
			{
				return;
			}

			foreach (EmpFringe lFringe in inFringe)
			{
				NORDADEXMenuItem<EmpFringe> lMenuItem = null;

				if (lFringe.Type == EmpFringe.EFringeTypes.eFringeGroup)
				{
					lMenuItem = new NORDADEXMenuItem<EmpFringe>(lFringe.Name);
					CreateFringeMenu(lFringe.Elements, lMenuItem);
				}
				else
				{
					lMenuItem = new NORDADEXMenuItem<EmpFringe>(lFringe.FringeKey, lFringe.Name, mFringeEventHandler);
				}

				if (lMenuItem != null)
				{
					lMenuItem.Data = lFringe;
					inMenu.DropDownItems.Add(lMenuItem);
				}
			}
		}

		/// <summary>
		/// The same recursive build as the overload above, but for PKMenuItem parents and children;
		/// FringeEventHandler accepts clicks from either item type.
		/// </summary>
		private void CreateFringeMenu(List<EmpFringe> inFringe, PKMenuItem<EmpFringe> inMenu)
		{
			if (inFringe == null || inFringe.Count == 0)
			{
				return;
			}

			foreach (EmpFringe lFringe in inFringe)
			{
				PKMenuItem<EmpFringe> lMenuItem = null;

				if (lFringe.Type == EmpFringe.EFringeTypes.eFringeGroup)
				{
					lMenuItem = new PKMenuItem<EmpFringe>(lFringe.Name);
					CreateFringeMenu(lFringe.Elements, lMenuItem);
				}
				else
				{
					lMenuItem = new PKMenuItem<EmpFringe>(lFringe.FringeKey, lFringe.Name, mFringeEventHandler);
				}

				if (lMenuItem != null)
				{
					lMenuItem.Data = lFringe;
					inMenu.DropDownItems.Add(lMenuItem);
				}
			}
		}

		/// <summary>
		/// The menu is built once, with a Clients submenu and then a Contacts submenu. A system
		/// whose GetFringe returns null adds no submenu, and the code works on EmpFringe.Clone
		/// results rather than on the lists GetFringe returns.
		/// </summary>
		private void CreateFringeMenu()
		{
			if (mFringeLoaded == true)
			{
				return;
			}

			mFringeEventHandler = new EventHandler(FringeEventHandler);

			cm_Fringe.Items.Clear();

			List<EmpFringe> lFringes = mSalesManager.GetFringe(EmpFringe.EFringeSystem.eClient);

			if (lFringes != null)
			{
				lFringes = EmpFringe.Clone(lFringes);
				lFringes = EmpFringe.CreateGroupDependencies(mConnMgr, lFringes);

				NORDADEXMenuItem<EmpFringe> lClientMenu = new NORDADEXMenuItem<EmpFringe>("Clients");
				cm_Fringe.Items.Add(lClientMenu);

				CreateFringeMenu(lFringes, lClientMenu);
			}

			lFringes = mSalesManager.GetFringe(EmpFringe.EFringeSystem.eContact);

			if (lFringes != null)
			{
				lFringes = EmpFringe.Clone(lFringes);
				lFringes = EmpFringe.CreateGroupDependencies(mConnMgr, lFringes);

				NORDADEXMenuItem<EmpFringe> lContactMenu = new NORDADEXMenuItem<EmpFringe>("Contacts");
				cm_Fringe.Items.Add(lContactMenu);

				CreateFringeMenu(lFringes, lContactMenu);
			}

			mFringeLoaded = true;
		}

		/// <summary>
		/// Stores the clicked leaf's fringe and caption, then reruns SetupOperations so the
		/// operation list and value editor match that fringe's Type.
		/// </summary>
		private void FringeEventHandler(object sender, EventArgs e)
		{
			if (sender is NORDADEXMenuItem<EmpFringe> lMI1)
			{
				mEmpFringe = lMI1.Data;
				l_Fringe.Text = lMI1.Text;

				SetupOperations();
				return;
			}

			if (sender is PKMenuItem<EmpFringe> lMI2)
			{
				mEmpFringe = lMI2.Data;
				l_Fringe.Text = lMI2.Text;

				SetupOperations();
				return;
			}
		}

		private void cb_Operation_SelectedIndexChanged(object sender, EventArgs e)
		{
			CheckReadyState();
		}

		private void cb_Value_SelectedIndexChanged(object sender, EventArgs e)
		{
			CheckReadyState();
		}

		private void dt_Value_ValueChanged(object sender, EventArgs e)
		{
			CheckReadyState();
		}

		private void MainForm_TerminationNotification()
		{
			if (mThread != null)
			{
				mThread.Cancel = true;
			}
		}

		/// <summary>
		/// Only ever raises the state to eReady; if any check fails it leaves the state unchanged.
		/// Edits made after eReady but before the worker picks it up are still seen, because
		/// GetSearchDefinition reads the controls only when the search starts.
		/// </summary>
		private void CheckReadyState()
		{
			if (MainState != EMainState.eWaiting)
			{
				return;
			}

			bool lReady = true;

			// Do we have a valid type?
			if (lReady == true)
			{
				lReady = (cb_Type.SelectedIndex >= 0);
			}

			// Do we have a valid operation
			if (lReady == true)
			{
				lReady = (cb_Operation.SelectedIndex >= 0);
			}

			// Check the value
			if (lReady == true)
			{
				// Both casts are reached only after the index checks above confirm a selection, so
				// SelectedItem is not null here.
				EOperation lOp = ((PKListItem<EOperation>)cb_Operation.SelectedItem).Data;

				switch (((PKListItem<EType>)cb_Type.SelectedItem).Data)
				{
					case EType.eNone:
						lReady = false;
						break;

					case EType.eCity:
					case EType.eState:
					case EType.eZipCode:
					case EType.eComment:
					case EType.eName:
					case EType.eCommonFields:
					{
						if (lOp == EOperation.eEmpty || lOp == EOperation.eNotEmpty)
						{
							lReady = true;
							break;
						}

						lReady = (t_Value.Text.Length > 0);
					}
					break;

					case EType.eFringe:
					{
						// A fringe row needs a chosen fringe and then a value that suits the
						// fringe's type. For example, a date fringe with its check box cleared
						// stays not ready.
						lReady = (mEmpFringe != null);

						if (lReady == true)
						{
							switch (mEmpFringe.Type)
							{
								case EmpFringe.EFringeTypes.eBoolean:
								case EmpFringe.EFringeTypes.eEnumeration:
								case EmpFringe.EFringeTypes.eDocument:
									lReady = (cb_Value.SelectedIndex >= 0);
									break;

								case EmpFringe.EFringeTypes.eDate:
								case EmpFringe.EFringeTypes.eDateTime:
									lReady = (dt_Value.Checked == true);
									break;

								case EmpFringe.EFringeTypes.eString:
								// Numbers share the text rule here, so Empty or Not Empty would
								// pass without a value, although SetupNumericOperations never
								// lists those two operations.
								case EmpFringe.EFringeTypes.eNumber:
								case EmpFringe.EFringeTypes.eURL:
									if (lOp == EOperation.eEmpty || lOp == EOperation.eNotEmpty)
									{
										lReady = true;
									}
									else
									{
										lReady = (t_Value.Text.Length > 0);
									}
									break;
							}
						}
					}
					break;
				}
			}

			// Set it
			if (lReady == true)
			{
				MainState = EMainState.eReady;
			}
		}

		/// <summary>
		/// Lets the manager reach the worker thread, for example to inspect or cancel it.
		/// </summary>
		internal VALMEMEXThread SearchThread => mThread;

		/// <summary>
		/// Clearing eReady before RunSearch means that a change made during a search re-arms the
		/// flag, and another search follows on a later pass. Cancel is checked once per loop,
		/// around each Wait(1000).
		/// </summary>
		private void Run()
		{
			ThreadState = EThreadState.eWaiting;

			while (mThread.Cancel == false)
			{
				if (mMainState == EMainState.eReady)
				{
					mMainState = EMainState.eWaiting;
					RunSearch();
				}

				mThread.Wait(1000);
			}

			ThreadState = EThreadState.eShutdown;
		}

		private void RunSearch()
		{
			ThreadState = EThreadState.eSearching;
			// A new list for each search; BuildResults fills it directly from the first query and
			// merges later queries into it.
			mResults = new List<SalesManager.SearchResult>();

			// The controls are read through Invoke on the UI thread, because this method runs on
			// the worker thread.
			GetSearchDefinition(out EType lType, out EOperation lOp, out PrimaryKey lKey, out string lText, out DateTime lDateTime);

			switch (lType)
			{
				case EType.eCity:
					DoSearch_City(lOp, lText);
					break;

				case EType.eComment:
					DoSearch_Comments(lOp, lText);
					break;

				case EType.eCommonFields:
					DoSearch_Common(lOp, lText);
					break;

				case EType.eContract:
					DoSearch_Contracts(lOp);
					break;

				case EType.eFringe:
					DoSearch_Fringe(lOp, lKey, lText, lDateTime);
					break;

				case EType.eName:
					DoSearch_Name(lOp, lText);
					break;

				case EType.eProposal:
					DoSearch_Proposal(lOp);
					break;

				case EType.eState:
					DoSearch_State(lOp, lText);
					break;

				case EType.eZipCode:
					DoSearch_Zip(lOp, lText);
					break;
			}

			ThreadState = EThreadState.eSearchComplete;
			// The manager is notified after the label shows the count, and it receives the same
			// list that Results returns.
			mSalesManager.SearchComplete(this, mResults);
		}

		/// <summary>
		/// Turns query rows into SearchResult entries and drops any row whose ClientKey is null.
		/// The first non-empty table goes straight into mResults with no de-duplication. Later
		/// tables go into a temporary list, and each entry is added only if no existing result
		/// matches it. A match means the same ContactKey, or the same ClientKey where the existing
		/// result has no contact. So a client-only row is not dropped just because a contact row
		/// for that client is already present.
		/// </summary>
		private void BuildResults(DataTable dt)
		{
			// An empty table changes nothing, so a query with no hits leaves earlier results
			// untouched.
			if (dt.Rows.Count == 0)
			{
				return;
			}

			List<SalesManager.SearchResult> lOldResults = mResults;

			// If we already have some results then we need to create a temporary list so we do not clobber existing results
			if (mResults.Count > 0)
			{
				// Any existing results mean the rows must be merged, so they are collected
				// separately first.
				lOldResults = new List<SalesManager.SearchResult>(dt.Rows.Count);
			}

			foreach (DataRow lRow in dt.Rows)
			{
				SalesManager.SearchResult lResult = new SalesManager.SearchResult();

				if (lRow.IsNull("ClientKey") == false)
				{
					lResult.ClientKey = new PrimaryKey(lRow, "ClientKey", PrimaryKey.EOwner.eUnknown);
				}

				if (lRow.IsNull("ContactKey") == false)
				{
					lResult.ContactKey = new PrimaryKey(lRow, "ContactKey", PrimaryKey.EOwner.eUnknown);
				}

				if (lResult.ClientKey != null)
				{
					lOldResults.Add(lResult);
				}
			}

			// Did we place them in the temporary list?
			if (mResults == lOldResults)
			{
				return;
			}

			// Remove the duplicates
			foreach (SalesManager.SearchResult lA in lOldResults)
			{
				bool lExists = false;

				foreach (SalesManager.SearchResult lR in mResults)
				{
					if (lA.ContactKey != null && lA.ContactKey == lR.ContactKey)
					{
						lExists = true;
						break;
					}

					if (lA.ClientKey != null && lA.ClientKey == lR.ClientKey && lR.ContactKey == null)
					{
						lExists = true;
						break;
					}
				}

				// Entries added here join mResults immediately, so later entries from the same
				// batch are also checked against them.
				if (lExists == false)
				{
					mResults.Add(lA);
				}
			}
		}

		private string GetTextSql(EOperation inOp, string inField, string inText)
		{
			string sSQL = null;

			switch (inOp)
			{
				case EOperation.eContains:
					sSQL = inField + " LIKE " + inText;
					break;

				case EOperation.eEmpty:
					sSQL = inField + "=''";
					break;

				case EOperation.eEndsWith:
					sSQL = inField + " LIKE " + inText;
					break;

				case EOperation.eEqual:
					sSQL = inField + "=" + inText;
					break;

				case EOperation.eNotEmpty:
					sSQL = inField + "<>''";
					break;

				case EOperation.eNotEqual:
					sSQL = "NOT(" + inField + "=" + inText + ")";
					break;

				case EOperation.eStartsWith:
					sSQL = inField + " LIKE " + inText;
					break;
			}

			return sSQL;
		}

		/// <summary>
		/// Returns the value to bind for the fragment from GetTextSql. For Empty and Not Empty it
		/// returns null, because their fragments contain no placeholder.
		/// </summary>
		private string GetTextValue(EOperation inOp, string inText)
		{
			switch (inOp)
			{
				case EOperation.eContains:
					return "%" + inText + "%";

				case EOperation.eEndsWith:
					return "%" + inText;

				case EOperation.eStartsWith:
					return inText + "%";

				case EOperation.eEqual:
				case EOperation.eNotEqual:
					return inText ?? "";
			}

			return null;
		}

		private void AddTextParameter(Query inQuery, EOperation inOp, string inName, string inText)
		{
			string lValue = GetTextValue(inOp, inText);
			if (lValue != null)
			{
				inQuery.AddInputParameter(inName, lValue);
			}
		}

		/// <summary>
		/// Numeric and date comparisons; operations outside this switch, such as Contains, return
		/// null and cancel the search in the caller.
		/// </summary>
		private string GetNumericSql(EOperation inOp, string inField, string inText)
		{
			string sSQL = null;

			switch (inOp)
			{
				case EOperation.eEqual:
					sSQL = inField + "=" + inText;
					break;

				case EOperation.eGreaterThan:
					sSQL = inField + ">" + inText;
					break;

				case EOperation.eGreaterThanOrEqual:
					sSQL = inField + ">=" + inText;
					break;

				case EOperation.eLessThan:
					sSQL = inField + "<" + inText;
					break;

				case EOperation.eLessThanOrEqual:
					sSQL = inField + "<=" + inText;
					break;

				case EOperation.eNotEqual:
					sSQL = inField + "<>" + inText;
					break;
			}

			return sSQL;
		}

		/// <summary>
		/// Returns one row per matching address, keyed by the address's contact and that contact's
		/// client; the inner join to clients drops contacts that have no client.
		/// </summary>
		private void DoSearch_City(EOperation inOp, string inText)
		{
			string lWhere = GetTextSql(inOp, "City", "@Text");
			if (lWhere == null)
			{
				return;
			}

			string lSQL = "SELECT contacts.PK_Index AS ContactKey, contacts.FK_Clients AS ClientKey FROM addresses INNER JOIN contacts ON addresses.FK_Contacts=contacts.PK_Index INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index WHERE " + lWhere;

			Query lQuery = new Query(mConnMgr, lSQL, "addresses");
			AddTextParameter(lQuery, inOp, "@Text", inText);
			DataTable lDT = lQuery.Run();

			BuildResults(lDT);
		}

		/// <summary>
		/// The same address query as City, but matched on the State column.
		/// </summary>
		private void DoSearch_State(EOperation inOp, string inText)
		{
			string lWhere = GetTextSql(inOp, "State", "@Text");
			if (lWhere == null)
			{
				return;
			}

			string lSQL = "SELECT contacts.PK_Index AS ContactKey, contacts.FK_Clients AS ClientKey FROM addresses INNER JOIN contacts ON addresses.FK_Contacts=contacts.PK_Index INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index WHERE " + lWhere;

			Query lQuery = new Query(mConnMgr, lSQL, "addresses");
			AddTextParameter(lQuery, inOp, "@Text", inText);
			DataTable lDT = lQuery.Run();

			BuildResults(lDT);
		}

		/// <summary>
		/// The same address query as City, but matched on the Zip column.
		/// </summary>
		private void DoSearch_Zip(EOperation inOp, string inText)
		{
			string lWhere = GetTextSql(inOp, "Zip", "@Text");
			if (lWhere == null)
			{
				return;
			}

			string lSQL = "SELECT contacts.PK_Index AS ContactKey, contacts.FK_Clients AS ClientKey FROM addresses INNER JOIN contacts ON addresses.FK_Contacts=contacts.PK_Index INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index WHERE " + lWhere;

			Query lQuery = new Query(mConnMgr, lSQL, "addresses");
			AddTextParameter(lQuery, inOp, "@Text", inText);
			DataTable lDT = lQuery.Run();

			BuildResults(lDT);
		}

		/// <summary>
		/// Runs two passes: contacts whose own comments match, then clients whose comments match.
		/// The second pass produces client-only results, and BuildResults merges them.
		/// </summary>
		private void DoSearch_Comments(EOperation inOp, string inText)
		{
			string lWhere = GetTextSql(inOp, "Comments", "@Text");
			if (lWhere == null)
			{
				return;
			}

			// Comments is qualified as contacts.Comments because clients is also in the join. For
			// example, "Comments LIKE @Text" becomes "contacts.Comments LIKE @Text".
			string lSQL = "SELECT contacts.PK_Index AS ContactKey, FK_Clients AS ClientKey FROM contacts INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index WHERE FK_Clients IS NOT NULL AND " + lWhere.Replace("Comments", "contacts.Comments");

			Query lQuery = new Query(mConnMgr, lSQL, "contacts");
			AddTextParameter(lQuery, inOp, "@Text", inText);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			BuildResults(lDT);

			lSQL = "SELECT NULL AS ContactKey, PK_Index AS ClientKey FROM clients WHERE " + lWhere;
			lQuery = new Query(mConnMgr, lSQL, "contacts");
			AddTextParameter(lQuery, inOp, "@Text", inText);

			lDT = lQuery.Run();
			lQuery.Close();

			BuildResults(lDT);
		}

		/// <summary>
		/// All three fragments use the same operation, so they are all null or all non-null, and
		/// checking only the name fragment is enough.
		/// </summary>
		private void DoSearch_Common(EOperation inOp, string inText)
		{
			string lWhereName = GetTextSql(inOp, "Name", "@Text");
			string lWhereComment = GetTextSql(inOp, "Comments", "@Text");
			string lWhereTitle = GetTextSql(inOp, "Title", "@Text");

			if (lWhereName == null)
			{
				return;
			}

			// Replace turns every "Name" in the fragment into a last-name or first-name column.
			// For example, "NOT(Name=@Text)" becomes "NOT(LName=@Text)" and "NOT(FName=@Text)".
			// One @Text parameter serves all four conditions.
			string lSQL = "SELECT contacts.PK_Index AS ContactKey, FK_Clients AS ClientKey FROM contacts INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index WHERE FK_Clients IS NOT NULL AND (" + lWhereName.Replace("Name", "LName") + " OR " + lWhereName.Replace("Name", "FName") + " OR " + lWhereComment.Replace("Comments", "contacts.Comments") + " OR " + lWhereTitle + ")";

			Query lQuery = new Query(mConnMgr, lSQL, "contacts");
			AddTextParameter(lQuery, inOp, "@Text", inText);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			BuildResults(lDT);

			// The client pass matches the clients table's Name and Comments columns; Title is used
			// only in the contact pass.
			lSQL = "SELECT NULL AS ContactKey, PK_Index AS ClientKey FROM clients WHERE " + lWhereName + " OR " + lWhereComment;
			lQuery = new Query(mConnMgr, lSQL, "contacts");
			AddTextParameter(lQuery, inOp, "@Text", inText);

			lDT = lQuery.Run();
			lQuery.Close();

			BuildResults(lDT);
		}

		/// <summary>
		/// Contacts match on last or first name; clients then match on their own Name column in a
		/// second pass.
		/// </summary>
		private void DoSearch_Name(EOperation inOp, string inText)
		{
			string lWhere = GetTextSql(inOp, "Name", "@Text");
			if (lWhere == null)
			{
				return;
			}

			string lSQL = "SELECT contacts.PK_Index AS ContactKey, FK_Clients AS ClientKey FROM contacts INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index WHERE FK_Clients IS NOT NULL AND (" + lWhere.Replace("Name", "LName") + " OR " + lWhere.Replace("Name", "FName") + ")";

			Query lQuery = new Query(mConnMgr, lSQL, "contacts");
			AddTextParameter(lQuery, inOp, "@Text", inText);
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			BuildResults(lDT);

			lSQL = "SELECT NULL AS ContactKey, PK_Index AS ClientKey FROM clients WHERE " + lWhere;
			lQuery = new Query(mConnMgr, lSQL, "contacts");
			AddTextParameter(lQuery, inOp, "@Text", inText);

			lDT = lQuery.Run();
			lQuery.Close();

			BuildResults(lDT);
		}

		/// <summary>
		/// Active keeps contracts whose Status is greater than -1 and less than 2; Inactive keeps
		/// Status equal to -1 or 2 and above. Both return DISTINCT client keys with no contact.
		/// </summary>
		private void DoSearch_Contracts(EOperation inOp)
		{
			string lWhere = null;

			switch (inOp)
			{
				case EOperation.eActive:
					lWhere = "contracts.Status>" + (-1).ToString() + " AND contracts.Status<" + 2.ToString();
					break;

				case EOperation.eInactive:
					lWhere = "contracts.Status=" + (-1).ToString() + " OR contracts.Status>=" + 2.ToString();
					break;

				case EOperation.eExists:
					lWhere = "contracts.PK_Index IS NOT NULL";
					break;

				case EOperation.eNotExists:
				{
					// Clients with no contract at all are found by a LEFT JOIN where no contract
					// row matched, which the contracts-only query below cannot express.
					const string lSQL1 = "SELECT clients.PK_Index AS ClientKey, NULL AS ContactKey FROM clients LEFT JOIN contracts ON clients.PK_Index=contracts.FK_Clients WHERE contracts.PK_Index IS NULL";

					Query lQuery1 = new Query(mConnMgr, lSQL1, "clients");
					DataTable ldt1 = lQuery1.Run();
					lQuery1.Close();

					BuildResults(ldt1);
					return;
				}
			}

			if (lWhere == null)
			{
				return;
			}

			string lSQL = "SELECT DISTINCT contracts.FK_Clients AS ClientKey, NULL AS ContactKey FROM contracts WHERE " + lWhere;

			Query lQuery = new Query(mConnMgr, lSQL, "contracts");
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			BuildResults(lDT);
		}

		/// <summary>
		/// Uses the same scheme as contracts, with bounds 0 and 39. The proposal query also returns
		/// the proposal's contact key, so results can point at a contact.
		/// </summary>
		private void DoSearch_Proposal(EOperation inOp)
		{
			string lWhere = null;

			switch (inOp)
			{
				case EOperation.eActive:
					lWhere = "proposals.Status>" + 0.ToString() + " AND proposals.Status<" + 39.ToString();
					break;

				case EOperation.eInactive:
					lWhere = "proposals.Status=" + 0.ToString() + " OR proposals.Status>=" + 39.ToString();
					break;

				case EOperation.eExists:
					lWhere = "proposals.PK_Index IS NOT NULL";
					break;

				case EOperation.eNotExists:
				{
					// Clients with no proposal are found with the same LEFT JOIN pattern as the
					// contracts search.
					const string lSQL1 = "SELECT clients.PK_Index AS ClientKey, NULL AS ContactKey FROM clients LEFT JOIN proposals ON clients.PK_Index=proposals.FK_Clients WHERE proposals.PK_Index IS NULL";

					Query lQuery1 = new Query(mConnMgr, lSQL1, "clients");
					DataTable ldt1 = lQuery1.Run();
					lQuery1.Close();

					BuildResults(ldt1);
					return;
				}
			}

			if (lWhere == null)
			{
				return;
			}

			string lSQL = "SELECT DISTINCT proposals.FK_Clients AS ClientKey, proposals.FK_Contacts AS ContactKey FROM proposals WHERE " + lWhere;

			Query lQuery = new Query(mConnMgr, lSQL, "proposals");
			DataTable lDT = lQuery.Run();
			lQuery.Close();

			BuildResults(lDT);
		}

		/// <summary>
		/// Each lX2S flag records which placeholder the chosen clause contains, so that only that
		/// parameter is bound below.
		/// </summary>
		private void DoSearch_Fringe(EOperation inOp, PrimaryKey inKey, string inText, DateTime inDate)
		{
			string lWhere = null;

			bool lD2S = false;
			bool lP2S = false;
			bool lN2S = false;
			bool lS2S = false;

			switch (mEmpFringe.Type)
			{
				case EmpFringe.EFringeTypes.eBoolean:
					if (inKey.Index == 0)
					{
						lWhere = "Value_Bool=0";
					}
					else
					{
						lWhere = "Value_Bool<>0";
					}
					break;

				case EmpFringe.EFringeTypes.eDate:
				case EmpFringe.EFringeTypes.eDateTime:
					lWhere = GetNumericSql(inOp, "Value_DateTime", "@Value_DateTime");
					lD2S = true;
					break;

				case EmpFringe.EFringeTypes.eDocument:
				case EmpFringe.EFringeTypes.eEnumeration:
					switch (inOp)
					{
						case EOperation.eEqual:
							lWhere = "Value_Ref=@Value_Ref";
							break;

						case EOperation.eNotEqual:
							lWhere = "Value_Ref<>@Value_Ref";
							break;
					}
					lP2S = true;
					break;

				case EmpFringe.EFringeTypes.eNumber:
					lWhere = GetNumericSql(inOp, "Value_Number", "@Value_Number");
					lN2S = true;
					break;

				case EmpFringe.EFringeTypes.eString:
				case EmpFringe.EFringeTypes.eURL:
					lWhere = GetTextSql(inOp, "Value_String", "@Value_String");
					lS2S = true;
					break;
			}

			if (lWhere == null)
			{
				return;
			}

			string lSQL = null;
			bool lBoth = false;
			// The fringe's system flags are masked to the client and contact bits: client only
			// reads FK_Employees as a client key, contact only reads it as a contact key, and both
			// bits read the raw Owner column so each row can be split below. Neither bit set means
			// no query runs.
			EmpFringe.EFringeSystem lSystems = EmpFringe.EFringeSystem.eClient | EmpFringe.EFringeSystem.eContact;

			if ((mEmpFringe.FringeSystem & lSystems) == EmpFringe.EFringeSystem.eClient)
			{
				lSQL = "SELECT FK_Employees AS ClientKey, NULL AS ContactKey FROM empfringes WHERE FK_EmpFringeTypes=@FringeType AND " + lWhere;
			}
			else if ((mEmpFringe.FringeSystem & lSystems) == EmpFringe.EFringeSystem.eContact)
			{
				lSQL = "SELECT NULL AS ClientKey, FK_Employees AS ContactKey FROM empfringes WHERE FK_EmpFringeTypes=@FringeType AND " + lWhere;
			}
			else if ((mEmpFringe.FringeSystem & lSystems) != 0)
			{
				lBoth = true;
				lSQL = "SELECT FK_Employees, Owner FROM empfringes WHERE FK_EmpFringeTypes=@FringeType AND " + lWhere;
			}

			if (lSQL == null)
			{
				return;
			}

			Query lQuery = new Query(mConnMgr, lSQL, "empfringes");
			lQuery.AddInputParameter("@FringeType", mEmpFringe.FringeTypeKey);

			if (lD2S == true)
			{
				lQuery.AddInputParameter("@Value_DateTime", inDate);
			}

			if (lP2S == true)
			{
				lQuery.AddInputParameter("@Value_Ref", inKey);
			}

			if (lN2S == true)
			{
				// int.Parse throws FormatException for text that is not a whole number, such as
				// "2.5".
				lQuery.AddInputParameter("@Value_Number", int.Parse(inText));
			}

			if (lS2S == true)
			{
				AddTextParameter(lQuery, inOp, "@Value_String", inText);
			}

			DataTable lDT = lQuery.Run();
			lQuery.Close();

			// For fringes that belong to both systems, the key columns are added here and each
			// row's FK_Employees is copied into ClientKey or ContactKey according to its Owner
			// value; other Owner values leave both columns empty.
			if (lBoth == true)
			{
				lDT.Columns.Add("Clientkey");
				lDT.Columns.Add("ContactKey");

				foreach (DataRow lRow in lDT.Rows)
				{
					switch ((PrimaryKey.EOwner)(int)lRow["Owner"])
					{
						case PrimaryKey.EOwner.eClient:
							lRow["ClientKey"] = lRow["FK_Employees"];
							break;

						case PrimaryKey.EOwner.eContact:
							lRow["ContactKey"] = lRow["FK_Employees"];
							break;
					}
				}
			}

			BuildResults(lDT);
		}

		private delegate void GetSearchDefinitionDelegate(out EType outType, out EOperation outOp, out PrimaryKey outKey, out string outText, out DateTime outDateTime);
		/// <summary>
		/// The out parameters start with defaults: eNone, eNone, null, null and DateTime.MaxValue.
		/// From the worker thread the method re-invokes itself on the UI thread, and the out values
		/// come back through the same object array that is read after Invoke.
		/// </summary>
		private void GetSearchDefinition(out EType outType, out EOperation outOp, out PrimaryKey outKey, out string outText, out DateTime outDateTime)
		{
			outType = EType.eNone;
			outOp = EOperation.eNone;
			outKey = null;
			outText = null;
			outDateTime = DateTime.MaxValue;

			if (cb_Type.InvokeRequired == true)
			{
				GetSearchDefinitionDelegate csd = new GetSearchDefinitionDelegate(GetSearchDefinition);
				object[] o = { outType, outOp, outKey, outText, outDateTime };
				cb_Type.Invoke(csd, o);
				outType = (EType)o[0];
				outOp = (EOperation)o[1];
				outKey = (PrimaryKey)o[2];
				outText = (string)o[3];
				outDateTime = (DateTime)o[4];
				return;
			}

			outType = ((PKListItem<EType>)cb_Type.SelectedItem).Data;
			outOp = ((PKListItem<EOperation>)cb_Operation.SelectedItem).Data;

			// The key is read whenever the value combo has a selection, whether or not the combo
			// is visible.
			if (cb_Value.SelectedIndex >= 0)
			{
				outKey = ((PKListItem)cb_Value.SelectedItem).Key;
			}

			outText = t_Value.Text;
			// The date and text are read for every type; only the DoSearch method chosen by type
			// uses them.
			outDateTime = dt_Value.Value;
		}

		/// <summary>
		/// Only the designer container is disposed here; the worker thread is stopped through its
		/// Cancel flag elsewhere.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing == true && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The cb_Type items added here are replaced by SetuptypeMenu, l_Fringe is
		/// a read-only box whose context menu is cm_Fringe, and dt_Value shows the check box that
		/// CheckReadyState tests.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchCriteria));
			this.cb_Type = new System.Windows.Forms.ComboBox();
			this.cb_Operation = new System.Windows.Forms.ComboBox();
			this.cm_Fringe = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cb_Value = new System.Windows.Forms.ComboBox();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Del = new System.Windows.Forms.Button();
			this.t_Value = new System.Windows.Forms.TextBox();
			this.l_Fringe = new System.Windows.Forms.TextBox();
			this.dt_Value = new System.Windows.Forms.DateTimePicker();
			this.l_Results = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cb_Type
			// 
			resources.ApplyResources(this.cb_Type, "cb_Type");
			this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Type.FormattingEnabled = true;
			this.cb_Type.Items.AddRange(new object[] {
            resources.GetString("cb_Type.Items"),
            resources.GetString("cb_Type.Items1"),
            resources.GetString("cb_Type.Items2"),
            resources.GetString("cb_Type.Items3"),
            resources.GetString("cb_Type.Items4"),
            resources.GetString("cb_Type.Items5"),
            resources.GetString("cb_Type.Items6")});
			this.cb_Type.Name = "cb_Type";
			this.cb_Type.SelectedIndexChanged += new System.EventHandler(this.cb_Type_SelectedIndexChanged);
			// 
			// cb_Operation
			// 
			resources.ApplyResources(this.cb_Operation, "cb_Operation");
			this.cb_Operation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Operation.FormattingEnabled = true;
			this.cb_Operation.Name = "cb_Operation";
			this.cb_Operation.SelectedIndexChanged += new System.EventHandler(this.cb_Operation_SelectedIndexChanged);
			// 
			// cm_Fringe
			// 
			resources.ApplyResources(this.cm_Fringe, "cm_Fringe");
			this.cm_Fringe.Name = "cm_Fringe";
			// 
			// cb_Value
			// 
			resources.ApplyResources(this.cb_Value, "cb_Value");
			this.cb_Value.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Value.FormattingEnabled = true;
			this.cb_Value.Name = "cb_Value";
			this.cb_Value.SelectedIndexChanged += new System.EventHandler(this.cb_Value_SelectedIndexChanged);
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.UseVisualStyleBackColor = true;
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Del
			// 
			resources.ApplyResources(this.b_Del, "b_Del");
			this.b_Del.Name = "b_Del";
			this.b_Del.UseVisualStyleBackColor = true;
			this.b_Del.Click += new System.EventHandler(this.b_Del_Click);
			// 
			// t_Value
			// 
			resources.ApplyResources(this.t_Value, "t_Value");
			this.t_Value.Name = "t_Value";
			// 
			// l_Fringe
			// 
			resources.ApplyResources(this.l_Fringe, "l_Fringe");
			this.l_Fringe.ContextMenuStrip = this.cm_Fringe;
			this.l_Fringe.Name = "l_Fringe";
			this.l_Fringe.ReadOnly = true;
			// 
			// dt_Value
			// 
			resources.ApplyResources(this.dt_Value, "dt_Value");
			this.dt_Value.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_Value.Name = "dt_Value";
			this.dt_Value.ShowCheckBox = true;
			this.dt_Value.ValueChanged += new System.EventHandler(this.dt_Value_ValueChanged);
			// 
			// l_Results
			// 
			resources.ApplyResources(this.l_Results, "l_Results");
			this.l_Results.Name = "l_Results";
			// 
			// SearchCriteria
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.l_Results);
			this.Controls.Add(this.dt_Value);
			this.Controls.Add(this.l_Fringe);
			this.Controls.Add(this.t_Value);
			this.Controls.Add(this.b_Del);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.cb_Value);
			this.Controls.Add(this.cb_Operation);
			this.Controls.Add(this.cb_Type);
			this.Name = "SearchCriteria";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
