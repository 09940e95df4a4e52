/*
 * Main application window. It creates the connection manager, sets up the language, lays out the
 * MDI client area and prepares three update timers. It also adds a shared Edit context menu (Undo,
 * Cut, Copy, Paste, Clear, spell and grammar check) to text boxes on any form. Focus handlers
 * record the text box that has focus in the static sFocusedControl, and the menu click handlers
 * act on it. The menu items are bound to handlers on the static sMainForm, so SetupEditMenu only
 * works once a MainForm has been built.
 */
using System;

using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using HQ.App;
using HQ.Accounting;
using HQ.Scheduling;
using System.Diagnostics;
using HQ.BackgroundChecks;
using System.ComponentModel;
using System.Drawing;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.SpellChecker;
using NodaTime;
using Syncfusion.Windows.Forms.BarcodeDecoder;
using System.Runtime.InteropServices;
using System.Net;

namespace HQ
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Win32 import that changes a window's show state without waiting for that window to
		/// process the request; swCommand is passed straight through to User32.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern int ShowWindowAsync(IntPtr hWnd, int swCommand);
		/// <summary>
		/// Set in the constructor to the instance being built. CreateEditMenu binds every menu
		/// item's Click to handlers on this instance, so it must be non-null before SetupEditMenu
		/// is called.
		/// </summary>
		public static MainForm sMainForm = null;
		/// <summary>
		/// Static reference to the same ConnMgr as mConnMgr, assigned in the constructor, so static
		/// members can reach the form's connection.
		/// </summary>
		private static ConnMgr sGoodbyeConnMgr = null;
		/// <summary>
		/// Created once, on the first SetupEditMenu call, and shared by every control it is
		/// attached to.
		/// </summary>
		private static EventHandler mFocusHandler = null;
		private static EventHandler mLostFocusHandler = null;

		private ConnMgr mConnMgr = null;
		/// <summary>
		/// Assigned in the constructor to a handler for inForm_Closed.
		/// </summary>
		private static EventHandler mCloseHandler = null;
		/// <summary>
		/// Dialog field; the constructor calls ShowConnectDialog during start-up.
		/// </summary>
		private ConnectDialog mConnectDialog = null;
		/// <summary>
		/// Created in the constructor with a 300000 ms (5 minute) interval. The constructor does
		/// not start it.
		/// </summary>
		private Timer mGroupTimer;
		/// <summary>
		/// Ticks every 3600000 ms (60 minutes) once started; the constructor only configures it.
		/// </summary>
		private Timer mUpdateTimer;
		/// <summary>
		/// Interval 14400000 ms, which is 4 hours (4 × 60 × 60 × 1000); the constructor does not
		/// start it.
		/// </summary>
		private Timer mRSUpdateTimer;
		public static event TerminationNotificationType TerminationNotification;

		/// <summary>
		/// Walks the control tree depth first. It hooks focus tracking onto each control and gives
		/// each TextBoxBase the shared edit items. The recursion into child controls sits outside
		/// the try, so a failure on one control is logged and its children are still processed.
		/// Calling it twice on the same control subscribes the focus handlers twice. CreateEditMenu
		/// does not add the items a second time.
		/// </summary>
		public static void SetupEditMenu(Control inControl)
		{
			// The handler pair is built lazily from the two static methods. Each later call reuses
			// the same delegate instances.
			if (mFocusHandler == null)
			{
				mFocusHandler = new EventHandler(Control_GotFocus);
				mLostFocusHandler = new EventHandler(Control_LostFocus);
			}
			try
			{
				inControl.GotFocus += mFocusHandler;
				inControl.LostFocus += mLostFocusHandler;
				TextBoxBase ltb = inControl as TextBoxBase;
				if(ltb != null)
				{
					// A text box with no menu gets a new empty strip. A text box that already has
					// one, for example from the designer, keeps it, and the edit items are
					// appended to it.
					if(ltb.ContextMenuStrip == null)
					{
						ltb.ContextMenuStrip = new ContextMenuStrip();
						ltb.ContextMenuStrip.Name = "cm_EditMenu";
						ltb.ContextMenuStrip.Size = new System.Drawing.Size(146, 148);
						ltb.ContextMenuStrip.Text = "Edit";
					}
					// This can throw if sMainForm is still null, because the delegates bind to its
					// instance methods. The catch below logs that failure.
					CreateEditMenu(ltb.ContextMenuStrip);
				}
			}
			catch(Exception e1)
			{
				AppLogger.Error("SetupEditMenu: " + e1.Message);
			}
			foreach(Control lcontrol1 in inControl.Controls)
			{
				SetupEditMenu(lcontrol1);
			}
		}
		/// <summary>
		/// Appends Undo, separator, Cut, Copy, Paste, Clear, separator, Spell Checker and Grammar
		/// Checker to the given strip. Each click goes to sMainForm's handlers, which act on
		/// sFocusedControl rather than on the strip's owner.
		/// </summary>
		private static void CreateEditMenu(ContextMenuStrip inCurMenu)
		{
			// Guard against adding the items twice when the same menu is seen again. The "mi_Undo"
			// key is treated as the marker that the whole set is already present.
			if(inCurMenu.Items.ContainsKey("mi_Undo"))
			{
				return;
			}
			ToolStripMenuItem lmi_Undo = new ToolStripMenuItem();
			lmi_Undo.Name = "mi_Undo";
			lmi_Undo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
			lmi_Undo.Size = new System.Drawing.Size(145, 22);
			lmi_Undo.Text = "Undo";
			lmi_Undo.Click += new System.EventHandler(sMainForm.mi_Undo_Click);
			ToolStripSeparator ltoolStripMenuItem13 = new ToolStripSeparator();
			ltoolStripMenuItem13.Name = "toolStripMenuItem13";
			ltoolStripMenuItem13.Size = new System.Drawing.Size(142, 6);
			ToolStripMenuItem lmi_Cut = new ToolStripMenuItem();
			lmi_Cut.Name = "mi_Cut";
			lmi_Cut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			lmi_Cut.Size = new System.Drawing.Size(145, 22);
			lmi_Cut.Text = "Cut";
			lmi_Cut.Click += new System.EventHandler(sMainForm.mi_Cut_Click_1);
			ToolStripMenuItem lmi_Copy = new ToolStripMenuItem();
			lmi_Copy.Name = "mi_Copy";
			lmi_Copy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			lmi_Copy.Size = new System.Drawing.Size(145, 22);
			lmi_Copy.Text = "Copy";
			lmi_Copy.Click += new System.EventHandler(sMainForm.mi_Copy_Click);
			ToolStripMenuItem lmi_Paste = new ToolStripMenuItem();
			lmi_Paste.Name = "mi_Paste";
			lmi_Paste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
			lmi_Paste.Size = new System.Drawing.Size(145, 22);
			lmi_Paste.Text = "Paste";
			lmi_Paste.Click += new System.EventHandler(sMainForm.mi_Paste_Click);
			ToolStripMenuItem lmi_Clear = new ToolStripMenuItem();
			lmi_Clear.Name = "mi_Clear";
			lmi_Clear.Size = new System.Drawing.Size(145, 22);
			lmi_Clear.Text = "Clear";
			lmi_Clear.Click += new System.EventHandler(sMainForm.mi_Clear_Click);
			ToolStripSeparator ltoolStripMenuItem14 = new ToolStripSeparator();
			ltoolStripMenuItem14.Name = "toolStripMenuItem14";
			ltoolStripMenuItem14.Size = new System.Drawing.Size(142, 6);
			ToolStripMenuItem lmi_SpellChecker = new ToolStripMenuItem();
			lmi_SpellChecker.Name = "mi_SpellChecker";
			lmi_SpellChecker.Size = new System.Drawing.Size(145, 22);
			lmi_SpellChecker.Text = "Spell Checker";
			lmi_SpellChecker.Click += new System.EventHandler(sMainForm.mi_SpellChecker_Click);
			ToolStripMenuItem lmi_GrammarChecker = new ToolStripMenuItem();
			lmi_GrammarChecker.Name = "mi_GrammarChecker";
			lmi_GrammarChecker.Size = new System.Drawing.Size(145, 22);
			lmi_GrammarChecker.Text = "Grammar Checker";
			lmi_GrammarChecker.Click += new System.EventHandler(sMainForm.mi_GrammarChecker_Click);
			inCurMenu.Items.AddRange(new ToolStripItem[] {
				lmi_Undo,
				ltoolStripMenuItem13,
				lmi_Cut,
				lmi_Copy,
				lmi_Paste,
				lmi_Clear,
				ltoolStripMenuItem14,
				lmi_SpellChecker,
				lmi_GrammarChecker });
		}
		/// <summary>
		/// Entry point for a whole form. It passes each top-level control to the recursive Control
		/// overload; the form's own handlers are not touched.
		/// </summary>
		public static void SetupEditMenu(Form inForm)
		{
			foreach (Control lc in inForm.Controls)
			{
				SetupEditMenu(lc);
			}
		}
		/// <summary>
		/// Records the text box that last gained focus. A control that is not a TextBoxBase sets
		/// this to null, so edit commands then do nothing.
		/// </summary>
		private static void Control_GotFocus(object sender, System.EventArgs e)
		{
			sFocusedControl = sender as TextBoxBase;
		}
		private static void Control_LostFocus(object sender, System.EventArgs e)
		{
			TextBoxBase ltbBase = sender as TextBoxBase;
			// The field is cleared only when the control losing focus is the one recorded. If
			// another box's GotFocus has already replaced it, a late LostFocus from the old box
			// cannot wipe the new value. The object casts force a reference comparison.
			if ((ltbBase != null) && ((object)ltbBase == (object)sFocusedControl))
			{
				sFocusedControl = null;
			}
		}
		/// <summary>
		/// Each of these edit handlers silently does nothing when no text box is recorded as
		/// focused.
		/// </summary>
		private void mi_Undo_Click(object sender, System.EventArgs e)
		{
			if (sFocusedControl != null)
			{
				sFocusedControl.Undo();
			}
		}
		private void mi_Cut_Click_1(object sender, System.EventArgs e)
		{
			if (sFocusedControl != null)
			{
				sFocusedControl.Cut();
			}
		}
		private void mi_Copy_Click(object sender, System.EventArgs e)
		{
			if (sFocusedControl != null)
			{
				sFocusedControl.Copy();
			}
		}
		private void mi_Paste_Click(object sender, System.EventArgs e)
		{
			if (sFocusedControl != null)
			{
				sFocusedControl.Paste();
			}
		}
		private void mi_Clear_Click(object sender, System.EventArgs e)
		{
			if (sFocusedControl != null)
			{
				sFocusedControl.Clear();
			}
		}
		/// <summary>
		/// Chooses the target text box first from the focus tracker. If that is empty, it falls
		/// back to the control that opened the context menu, since opening the menu may have taken
		/// focus away. It returns quietly when neither source gives a TextBoxBase.
		/// </summary>
		private void mi_SpellChecker_Click(object sender, System.EventArgs e)
		{
			TextBoxBase ltbBase = sFocusedControl;
			if (ltbBase == null)
			{
				ToolStripMenuItem lmenuItem = sender as ToolStripMenuItem;
				if (lmenuItem != null)
				{
					ltbBase = (lmenuItem.GetCurrentParent() as ContextMenuStrip)?.SourceControl as TextBoxBase;
				}
				if (ltbBase == null)
				{
					return;
				}
			}
			// Culture and Dictionaries are set to null and both dictionary paths are fixed
			// strings; DictionaryPath is a bare file name.
			SpellCheckerAdv lspellChecker = new SpellCheckerAdv()
			{
				Culture = null,
				CustomDictionaryPath = "C:\\ProgramData\\Microsoft Corporation\\Microsoft® Visual Studio®\\16.3.29519.87\\Custom_Dictionay.dic",
				Dictionaries = null,
				DictionaryPath = "Syncfusion_en_us.dic"
			};
			// The check is run twice on the same text box. It runs once through SpellCheckEditor
			// and PerformSpellCheckForControl, and then again through SpellCheckerAdvEditorWrapper
			// and SpellCheck.
			SpellCheckEditor leditor = new SpellCheckEditor(ltbBase);
			lspellChecker.PerformSpellCheckForControl(leditor);
			lspellChecker.SpellCheck(new SpellCheckerAdvEditorWrapper(ltbBase));
		}
		/// <summary>
		/// Construction order matters. The ConnMgr must exist before the culture setup that
		/// receives it, and that setup runs before InitializeComponent builds the designer
		/// controls. Static references are set after the controls exist.
		/// </summary>
		public MainForm()
		{
			mConnMgr = new ConnMgr("HQ", Connection.EConnProtocol.eMySQL);
			CLang.SetupDefaultCulture(mConnMgr, HQ.Properties.Resources.ResourceManager, null);
			InitializeComponent();
			mCloseHandler = new EventHandler(inForm_Closed);
			// Publishes this form's connection and the form itself through the static fields used
			// by the static members above.
			sGoodbyeConnMgr = mConnMgr;
			sMainForm = this;
			UseDefaultLogger();
			// The PhotoCache is constructed with the connection manager and kept only in this
			// local variable.
			PhotoCache lphotoCache = new PhotoCache(mConnMgr);

            // Exposes the designer-built spell checker menu through a static field.
            sSpellCheckerMenu = cm_Spellchecker;

			// On an MDI container, the client area is an MdiClient child in Controls. It gets a
			// white background and the form's m_Paint handler.
			foreach(Control lc in this.Controls)
			{
				if(lc as MdiClient != null)
				{
					(lc as MdiClient).BackColor = Color.White;
					(lc as MdiClient).Paint += new System.Windows.Forms.PaintEventHandler(this.m_Paint);
				}
			}

			// Restores the saved window position and refreshes the toolbar before the connect
			// dialog is shown.
			RestoreWindowLocation();
			UpdateToolbar();

			ShowConnectDialog();
			mGroupTimer = new System.Windows.Forms.Timer();
			this.mGroupTimer.Tick += new System.EventHandler(this.mGroupTimer_Tick);
			// The interval is set here, but the timer stays stopped until something enables it.
			mGroupTimer.Interval = 300000;

			//and setup the version info
			this.l_HQUpdate.DoubleClick += new EventHandler(this.L_HQUpdate_DoubleClick);
			// The double-click handler on a ToolStripLabel fires only after DoubleClickEnabled is
			// set to true.
			this.l_HQUpdate.DoubleClickEnabled = true;

			mUpdateTimer = new System.Windows.Forms.Timer();
			this.mUpdateTimer.Tick += new System.EventHandler(this.UpdateTime_Tick);
			this.mUpdateTimer.Interval = 3600000; //60 Minutes
			
			// Same pattern as l_HQUpdate: a double-click handler, explicitly enabled, plus a timer
			// that is configured but not started.
			this.l_RSUpdate.DoubleClick += new EventHandler(this.L_RSUpdate_DoubleClick);
			this.l_RSUpdate.DoubleClickEnabled = true;
			mRSUpdateTimer = new System.Windows.Forms.Timer();
			this.mRSUpdateTimer.Tick += new System.EventHandler(this.UpdateRSTime_Tick);
			mRSUpdateTimer.Interval = 14400000;
		}
		/// <summary>
		/// Two counters that default to 0; the constructor never sets them.
		/// </summary>
		private int UpdateChecksPauseRequiredCount { get; set; }
		private int UpdateChecksPauseCount { get; set; }

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Designer-generated menu, toolbar and dialog fields, built by InitializeComponent.
		/// </summary>
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStrip tb_FullAccess;
		private System.Windows.Forms.ToolStripButton b_Employees;
		private System.Windows.Forms.ToolStripButton b_AddApplicant;
		private System.Windows.Forms.ToolStripButton b_ShowChecklists;
		private System.Windows.Forms.ToolStripSeparator sep_Equipment;
		private System.Windows.Forms.ToolStripButton b_Clients;
		private System.Windows.Forms.ToolStripButton b_SalesManager;
		private System.Windows.Forms.ImageList toolbarIcons;
		private System.Windows.Forms.ToolStripSeparator sep_Clients;
		private System.Windows.Forms.ToolStripButton b_Badging;
		private System.Windows.Forms.ToolStripButton b_Polygraphs;
		private System.Windows.Forms.ToolStripButton b_Guardsman;
		private System.Windows.Forms.ToolStripButton b_CallCenter;
		private System.Windows.Forms.ToolStripButton b_Scheduling;
		private System.Windows.Forms.ToolStripSeparator sep_Employees;
		private System.Windows.Forms.ToolStripButton b_Equipment;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mi_Edit;
		private System.Windows.Forms.ToolStripMenuItem employeesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem clientsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem equipmentToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem utilitiesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mi_Windows;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem schedulingToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mi_DocsForms;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem mi_Settings;
		private System.Windows.Forms.ToolStripMenuItem mi_Password;
		private System.Windows.Forms.ToolStripMenuItem mi_ConfigMFA;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripMenuItem mi_ServerSettings;
		private System.Windows.Forms.ToolStripMenuItem mi_ManageUsers;
		private System.Windows.Forms.ToolStripSeparator sep_unknown;
		private System.Windows.Forms.ToolStripMenuItem mi_Exit;
		private ToolStripMenuItem ms_Undo;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripMenuItem ms_Cut;
		private ToolStripMenuItem ms_Copy;
		private ToolStripMenuItem ms_Paste;
		private ToolStripMenuItem ms_Clear;
		private ToolStripSeparator toolStripSeparator9;
		private ToolStripMenuItem toolStripMenuItem1;
		private ToolStripMenuItem mi_DefHolidays;
		private ToolStripMenuItem mi_DefDocTypes;
		private ToolStripMenuItem mi_DefQCTypes;
		private ToolStripMenuItem mi_DefDivisions;
		private ToolStripMenuItem mi_DefTestSuites;
		private ToolStripMenuItem mi_EmployeeList;
		private ToolStripMenuItem mi_ViewChecklists;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem defineToolStripMenuItem;
		private ToolStripMenuItem reportsToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator10;
		private ToolStripMenuItem mi_AddApplicant;
		private ToolStripMenuItem mi_ChangeToApplicant;
		private ToolStripMenuItem mi_AddContractor;
		private ToolStripMenuItem mi_DefLicenses;
		private ToolStripMenuItem mi_DefSkills;
		private ToolStripSeparator toolStripSeparator11;
		private ToolStripMenuItem mi_DefPhones;
		private ToolStripMenuItem mi_DefAddrs;
		private ToolStripMenuItem mi_DefEmails;
		private ToolStripSeparator toolStripSeparator12;
		private ToolStripMenuItem mi_DefEmpReceivables;
		private ToolStripMenuItem mi_DefFirearms;
		private ToolStripSeparator toolStripSeparator13;
		private ToolStripMenuItem mi_DefCheckListItems;
		private ToolStripMenuItem mi_DefAuthorizations;
		private ToolStripMenuItem mi_DefOffenses;
		private ToolStripMenuItem mi_RptEmployeeList;
		private ToolStripMenuItem mi_RptAuthorizations;
		private ToolStripMenuItem mi_RptLicenses;
		private ToolStripSeparator toolStripSeparator14;
		private ToolStripMenuItem mi_RptEthnicDiversity;
		private ToolStripMenuItem mi_EmpTrends;
		private ToolStripMenuItem mi_RptRanks;
		private ToolStripSeparator toolStripSeparator15;
		private ToolStripMenuItem mi_RptCS;
		private ToolStripMenuItem polygraphsToolStripMenuItem;
		private ToolStripMenuItem mi_ViewClients;
		private ToolStripSeparator toolStripSeparator17;
		private ToolStripMenuItem reportsToolStripMenuItem1;
		private ToolStripSeparator toolStripSeparator18;
		private ToolStripMenuItem mi_AddClient;
		private ToolStripMenuItem mi_RptClientSiteSummary;
		private ToolStripMenuItem mi_EqView;
		private ToolStripSeparator toolStripSeparator19;
		private ToolStripMenuItem reportsToolStripMenuItem2;
		private ToolStripSeparator toolStripSeparator20;
		private ToolStripMenuItem mi_VehMaintEntry;
		private ToolStripMenuItem mi_VehFuelEntry;
		private ToolStripMenuItem callCenterToolStripMenuItem;
		private ToolStripMenuItem externalToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator21;
		private ToolStripMenuItem mi_Communications;
		private ToolStripMenuItem mi_ReversePhoneLookup;
		private ToolStripMenuItem mi_CCSiteStatus;
		private ToolStripSeparator toolStripSeparator23;
		private ToolStripMenuItem mi_CCHistory;
		private ToolStripMenuItem mi_CCDetailReport;
		private ToolStripSeparator toolStripSeparator24;
		private ToolStripMenuItem mi_CCSettings;
		private ToolStripMenuItem mi_Polygraphs;
		private ToolStripSeparator toolStripSeparator22;
		private ToolStripSeparator toolStripSeparator25;
		private ToolStripMenuItem mi_AboutHQ;
		private ToolStripMenuItem mi_Badging;
		private ToolStripMenuItem mi_CurCheckOuts;
		private ToolStripMenuItem mi_Reorder;
		private ToolStripMenuItem mi_Inventory;
		private ToolStripMenuItem mi_Tags;
		private ToolStripSeparator toolStripSeparator26;
		private ToolStripMenuItem mi_EqVehList;
		private ToolStripMenuItem mi_EqVehMaint;
		private ToolStripMenuItem mi_EqVehPM;
		private ToolStripMenuItem contractToolStripMenuItem;
		private ToolStripMenuItem siteToolStripMenuItem;
		private ToolStripMenuItem mi_VerifyDL;
		private ToolStripMenuItem mi_VerifyEmployee;
		private ToolStripMenuItem mi_ShowCountsByZip;
		private ToolStripMenuItem mi_CalcHUBZoneStats;
		private ToolStripButton b_VerifyEmployee;
		private ToolStripButton b_VerifyDL;
		private ToolStripMenuItem mi_SearchEmployees;
		private ToolStripMenuItem mi_DocQuickList;
		private ToolStripMenuItem mi_ManageInventory;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem mi_NACHAManager;
		private ToolStripMenuItem badgingToolStripMenuItem;
		private ToolStripMenuItem mi_VerifySSN;
		private ToolStripMenuItem mi_RptPickupItems;
		private ToolStripMenuItem mi_FuelUsageReport;
		private ToolStripMenuItem mi_Academy;
		private ToolStripMenuItem academyToolStripMenuItem;
		private ToolStripButton b_Academy;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem mi_ReportBug;
		private ToolStripMenuItem mi_BugTracker;
		private ToolStripButton b_BugTracker;
		private ToolStripMenuItem mi_Backups;
		private ToolStripMenuItem mi_QuickApplicant;
		private ToolStripButton b_QuickApplicant;
		private ToolStripMenuItem accountingToolStripMenuItem;
		private ToolStripMenuItem mi_EditCharges;
		private ToolStripMenuItem mi_ChargeReport;
		private ToolStripSeparator sep_Features;
		private ToolStripSeparator sep_Scheduling;
		private ToolStripSeparator sep_Verify;
		private ToolStripSeparator sep_Accounting;
		private ToolStripMenuItem mi_DefRandomTests;
		private ToolStripMenuItem mi_Guardsman;
		private ToolStripSeparator toolStripMenuItem5;
		private ToolStripMenuItem mi_PhoneList;
		private ToolStripMenuItem mi_MapWindow;
		private ToolStripMenuItem mi_AddVendor;
		private ToolStripMenuItem mi_QualityControl;
		private ToolStripMenuItem mi_ViewLogs;
		private ToolStripMenuItem mi_Underutilization;
		private ToolStripMenuItem mi_EmailsToVCard;
		private ToolStripSeparator toolStripMenuItem6;
		private ToolStripMenuItem mi_ProcTimeCards;
		private ToolStripButton b_AddClient;
		private ToolStripSeparator toolStripMenuItem7;
		private ToolStripButton b_AppManager;
		private ToolStripMenuItem hRToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem8;
		private ToolStripMenuItem mi_OTVerifier;
		private ToolStripMenuItem mi_EmpGroups;
		private ToolStripMenuItem mi_DefEmpGroups;
		private ToolStripMenuItem mi_NewQuickGroup;
		private ToolStripSeparator toolStripSeparator16;
		private ToolStripMenuItem mi_NoGroupsDef;
		private ToolStripMenuItem proposalsToolStripMenuItem;
		private ToolStripMenuItem mi_EditPropGlobals;
		private ToolStripMenuItem mi_EditPropSets;
		private ToolStripMenuItem mi_ProcessTWCFile;
		private ToolStripMenuItem mi_PasswordManager;
		private ToolStripMenuItem mi_PrintSignInSheets;
		private ToolStripMenuItem mi_RptReceivedItems;
		private ToolStripMenuItem mi_DefCriteria;
		private ToolStripMenuItem mi_EventActions;
		private ToolStripSeparator toolStripMenuItem10;
		private ToolStripSeparator toolStripMenuItem9;
		private ToolStripSeparator toolStripMenuItem11;
		private ToolStripMenuItem mi_LicenseManager;
		private ToolStripMenuItem mi_DefineECP;
		private ToolStripMenuItem mi_SDNSearch;
		private ToolStripSeparator toolStripMenuItem12;
		private ToolStripMenuItem mi_ServerManager;
		private ToolStripMenuItem salesToolStripMenuItem;
		private ToolStripMenuItem mi_AppDataAnalysis;
		private ToolStripMenuItem mi_CurEmpStats;
		private ToolStripMenuItem salesManagerToolStripMenuItem;
		private ToolStripMenuItem notePadToolStripMenuItem;
		private ToolStripMenuItem globalMessagesToolStripMenuItem;
		private ToolStripMenuItem payrollStatisticsReportToolStripMenuItem;
		private ToolStripMenuItem mi_VehicleMgr;
		private ToolStripButton b_VehicleMgr;
		private ToolStripMenuItem mi_DefineFringe;
		private ToolStripMenuItem mi_VideoRecorder;
		private ToolStripMenuItem mi_MailingLists;
		private ToolStripMenuItem mi_TurnoverAnalysis;
		private ToolStripMenuItem backgroundChecksToolStripMenuItem;
		private ToolStripMenuItem mi_BCDefineSites;
		private ToolStripMenuItem mi_BCDefineUsers;
		private ToolStripMenuItem mi_FastSupport;
		private ToolStripMenuItem mi_EmpDeductions;
		private ToolStripButton b_TestTracker;
		private ToolStripMenuItem mi_PolyTracker;
		private ToolStripMenuItem trackerToolStripMenuItem;
		private ToolStripMenuItem mi_InsuranceMgr;
		/// <summary>
		/// The designer-built spell checker strip; the constructor copies it into
		/// sSpellCheckerMenu.
		/// </summary>
		private ContextMenuStrip cm_Spellchecker;
		private ToolStripMenuItem mi_SpellChecker;
		/// <summary>
		/// These designer items share names with the items CreateEditMenu builds in code. The
		/// "mi_Undo" key check there looks only at the strip being filled, not at these fields.
		/// </summary>
		private ToolStripMenuItem mi_Undo;
		private ToolStripSeparator toolStripMenuItem13;
		private ToolStripMenuItem mi_Cut;
		private ToolStripMenuItem mi_Copy;
		private ToolStripMenuItem mi_Paste;
		private ToolStripMenuItem mi_Clear;
		private ToolStripSeparator toolStripMenuItem14;
		/// <summary>
		/// Double-clicking this label runs L_HQUpdate_DoubleClick, which the constructor hooks up.
		/// </summary>
		private ToolStripLabel l_HQUpdate;
		private ToolStripButton tb_Patron;
		private ToolStripMenuItem mi_Patron;
		private ToolStripMenuItem mi_InvoiceMgr;
		private ToolStripButton b_InvoiceMgr;
		private ToolStripButton b_TimeClock;
		/// <summary>
		/// Double-clicking this label runs L_RSUpdate_DoubleClick, which the constructor hooks up.
		/// </summary>
		private ToolStripLabel l_RSUpdate;
		private ToolStripMenuItem mi_CallList;
		private ToolStripMenuItem mi_DirectDepositConverter;
		private OpenFileDialog ofd_DirectDeposit;
		private SaveFileDialog sfd_DirectDeposit;
		private ToolStripMenuItem mi_GrammarChecker;
		private ToolStripMenuItem mi_PayrollMgr;
		private ToolStripButton b_PayrollMgr;
		private ToolStripMenuItem mi_CheckForUpdates;
		private ToolStripMenuItem mi_Speech;

		/// <summary>
		/// Download client used to get an update.
		/// </summary>
		private WebClient mDownloadClient;

		/// <summary>
		/// Holds the download progress display.
		/// </summary>
		private ToolStripLabel mDownloadMessageHolder = null;

		/// <summary>
		/// Holds updates from the download client.
		/// </summary>
		private string mDownloadMessageTag;

		/// <summary>
		/// Name of the downloaded file.
		/// </summary>
		private string mDownloadFilename;

		/// <summary>
		/// Flag that indicates that the file is ready for use.
		/// </summary>
		private bool mDownloadFileReady = false;

		/// <summary>
		/// Process used to start the installer.
		/// </summary>
		private Process mDownloadProcess = null;
		/// <summary>
		/// A static logger, shared by every MainForm instance.
		/// </summary>
		private static WindowLogger sWindowLogger;
		private bool mIsSettingSize;
	}
}
