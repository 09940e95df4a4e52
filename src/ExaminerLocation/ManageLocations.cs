/*
 * Provides a single-instance window that shows one examiner's schedule as eight stacked
 * LocationWeek views, starting on a Sunday. Examiners are loaded into a toolbar combo box, and the
 * chosen examiner and the current Sunday drive BuildWeeks, which stops and discards the old week
 * views and creates fresh ones. Toolbar actions open dialogs and, when accepted, either tell every
 * week to refresh one kind of data or hand each week a new entry. The Show menu checks are
 * combined into a flag mask that is pushed to every week. mLoading blocks rebuilding while the
 * constructor runs, so the first build happens in OnShown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using HQ.Properties;

namespace HQ.ExaminerLocation
{
	public class ManageLocations : Form
	{
		/// <summary>
		/// The one open instance. ShowWindow reuses it, and FormClosing clears it so that the next
		/// call creates a new window.
		/// </summary>
		private static ManageLocations sWindow;
		private ConnMgr mConnMgr;
		private Examiner mExaminer;
		private DateTime mCurrentDate;
		private List<LocationWeek> mWeeks;
		/// <summary>
		/// True only inside the constructor, so the SetDate and SelectExaminer calls made there set
		/// state without building weeks.
		/// </summary>
		private bool mLoading;

		private IContainer components;

		private ToolStripContainer toolStripContainer1;

		private ToolStrip toolStrip1;

		private ToolStripComboBox cb_Examiners;

		private ToolStripSeparator toolStripSeparator1;

		private ToolStripButton b_AddEntry;

		private ToolStripSeparator toolStripSeparator2;

		private ToolStripButton b_PolyWindow;

		private ToolStripDropDownButton b_ExaminerOptions;

		private ToolStripMenuItem b_EditExaminer;

		private ToolStripDropDownButton b_ExamOptions;

		private ToolStripMenuItem b_ScheduleExams;

		private ToolStripMenuItem b_ScheduleOne;

		private ToolStripMenuItem b_CallExaminer;

		private ToolStripMenuItem b_EmailExaminer;

		private ToolStripMenuItem b_EditLeaves;

		private ToolStripButton b_NotePad;

		private ImageList il_EntryTypes;

		private ImageList il_ExaminerTypes;

		private ToolStripSeparator toolStripSeparator3;

		private ToolStripMenuItem b_SetHome;

		private Panel p_Views;

		private ToolStripSeparator toolStripSeparator4;

		private ToolStripDropDownButton toolStripDropDownButton1;

		private ToolStripMenuItem mi_ShowAvailability;

		private ToolStripMenuItem mi_ShowLeaves;

		private ToolStripMenuItem mi_ShowExams;

		private ToolStripMenuItem mi_ShowEntries;

		private ToolStripButton b_DateBackWeek;

		private ToolStripButton b_SetDate;

		private ToolStripButton b_DateForwardWeek;

		private ToolStripLabel l_CurDate;

		private ToolStripMenuItem b_Availability;

		private ToolStripMenuItem mi_ShowPlaceholders;

		private ToolStripMenuItem mi_ShowOffsite;

		private ToolStripMenuItem mi_ShowHolidays;

		private ToolStripButton b_AddReservation;

		private ToolStripMenuItem mi_ShowReservations;

		private ToolStripMenuItem b_Restrictions;

		/// <summary>
		/// Creates and shows the form only when none is open. Otherwise the existing window is
		/// brought forward and the passed connection is not used.
		/// </summary>
		internal static void ShowWindow(ConnMgr inConnMgr)
		{
			if (sWindow == null) {
				sWindow = new ManageLocations(inConnMgr);
				sWindow.Show();
			}

			sWindow.BringToFront();
		}

		private ManageLocations(ConnMgr inConnMgr)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;

			// Clicking any of these items re-applies the combined mask to the existing weeks
			// without rebuilding them.
			mi_ShowAvailability.Click += SetVisibleTypes;
			mi_ShowEntries.Click += SetVisibleTypes;
			mi_ShowExams.Click += SetVisibleTypes;
			mi_ShowLeaves.Click += SetVisibleTypes;
			mi_ShowOffsite.Click += SetVisibleTypes;
			mi_ShowPlaceholders.Click += SetVisibleTypes;
			// The Restrictions item stays disabled unless the connection grants the restrictions
			// permission.
			b_Restrictions.Enabled = mConnMgr.Allows(Permissions.kEmployee_Restrictions);

			mWeeks = new List<LocationWeek>();

			mLoading = true;

			// The three test types are combined as flags, so examiners of any of them are loaded.
			LoadExaminers(Tests.ETestTypes.ePolygraphQs | Tests.ETestTypes.eEyeDetect | Tests.ETestTypes.eVerifEye);
			SetDate(DateTime.Now);

			mLoading = false;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			BuildWeeks();
		}

		/// <summary>
		/// ORs in one flag for each checked Show item, and gives eNone when nothing is checked. For
		/// example, with only Leaves and Exams checked the result is eLeave | eExam.
		/// </summary>
		private LocationWeek.EVisibleTypes VisibleTypes
		{
			get {
				LocationWeek.EVisibleTypes visibleTypes = LocationWeek.EVisibleTypes.eNone;
				if (this.mi_ShowAvailability.Checked) {
					visibleTypes |= LocationWeek.EVisibleTypes.eAvailability;
				}
				if (this.mi_ShowEntries.Checked) {
					visibleTypes |= LocationWeek.EVisibleTypes.eNormal;
				}
				if (this.mi_ShowExams.Checked) {
					visibleTypes |= LocationWeek.EVisibleTypes.eExam;
				}
				if (this.mi_ShowLeaves.Checked) {
					visibleTypes |= LocationWeek.EVisibleTypes.eLeave;
				}
				if (this.mi_ShowOffsite.Checked) {
					visibleTypes |= LocationWeek.EVisibleTypes.eOffsiteEntry;
				}
				if (this.mi_ShowPlaceholders.Checked) {
					visibleTypes |= LocationWeek.EVisibleTypes.eExamPlaceholder;
				}
				if (this.mi_ShowHolidays.Checked) {
					visibleTypes |= LocationWeek.EVisibleTypes.eHoliday;
				}
				if (this.mi_ShowReservations.Checked) {
					visibleTypes |= LocationWeek.EVisibleTypes.eReservation;
				}

				return visibleTypes;
			}
		}


		private void SetVisibleTypes()
		{
			LocationWeek.EVisibleTypes visibleTypes = this.VisibleTypes;

			// The mask is computed once and captured, so every week receives the same value.
			mWeeks.ForEach(delegate(LocationWeek w) { w.VisibleTypes = visibleTypes; });
		}

		private void SetVisibleTypes(object sender, EventArgs e)
		{
			SetVisibleTypes();
		}

		/// <summary>
		/// Steps back one day at a time until Sunday. A Wednesday moves back three days, and a
		/// Sunday is kept as is. The time of day is kept unchanged.
		/// </summary>
		private void SetDate(DateTime inDate)
		{
			while (inDate.DayOfWeek != DayOfWeek.Sunday) {
				inDate = inDate.AddDays(-1);
			}

			mCurrentDate = inDate;

			l_CurDate.Text = mCurrentDate.ToShortDateString();

			BuildWeeks();
		}

		/// <summary>
		/// Records that follow one another and share EmployeeKey or UserKey are folded into the
		/// first as secondary examiners, giving one combo item per person. Only neighbouring
		/// duplicates are merged, so the grouping depends on the order of the loaded list.
		/// </summary>
		private void LoadExaminers(Tests.ETestTypes inTestType)
		{
			List<Examiner> examiners = Examiner.LoadExaminers<Examiner>(mConnMgr, inTestType, null, null);

			Examiner lastExaminer = null;

			foreach (Examiner examiner in examiners) {
				if ((lastExaminer != null) && ((lastExaminer.EmployeeKey == examiner.EmployeeKey) || (lastExaminer.UserKey == examiner.UserKey))) {
					lastExaminer.AddSecondaryExaminer(examiner);
				} else {
					PKListItem<Examiner> newItem = new PKListItem<Examiner>(examiner.ExaminerKey, examiner.FullName);
					newItem.Data = examiner;

					cb_Examiners.Items.Add(newItem);

					lastExaminer = examiner;
				}
			}

			// Prefers the current user's examiner and otherwise takes the first combo item. With
			// no examiners, null is passed on.
			Examiner selectedExaminer = Examiner.CurrentUserExaminer<Examiner>(mConnMgr, examiners);

			if ((selectedExaminer == null) && (cb_Examiners.Items.Count > 0)) {
				selectedExaminer = ((PKListItem<Examiner>)cb_Examiners.Items[0]).Data;
			}
			SelectExaminer(selectedExaminer);
		}

		private void SelectExaminer(Examiner inExaminer)
		{
			// SelectedItem is set only when it differs. Setting it raises SelectedIndexChanged,
			// which calls back into this method, and that nested call finds a match and skips the
			// loop. Items are matched by reference, so a record folded in as a secondary has no
			// item of its own and leaves the selection unchanged.
			PKListItem<Examiner> selectedExaminer = (PKListItem<Examiner>)cb_Examiners.SelectedItem;

			if ((selectedExaminer == null) || (selectedExaminer.Data != inExaminer)) {
				foreach (PKListItem<Examiner> pkListItem in cb_Examiners.Items) {
					if (pkListItem.Data == inExaminer) {
						cb_Examiners.SelectedItem = pkListItem;
						break;
					}
				}
			}

			mExaminer = inExaminer;

			this.BuildWeeks();
		}

		private void ExaminerLocation_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Clears the static reference only when it points to this form.
			if (sWindow == this) {
				sWindow = null;
			}
		}

		private void b_ScheduleOne_Click(object sender, EventArgs e)
		{
			ScheduleOnePolygraph dialog = new ScheduleOnePolygraph(mConnMgr, null, null);

			if (dialog.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			// Scheduling can change exams in any week shown, so each week reloads its exams.
			mWeeks.ForEach(delegate(LocationWeek w) { w.UpdateExams(); });
		}

		private async void b_ScheduleExams_Click(object sender, EventArgs e)
		{
			// The dialog is built asynchronously. The handler returns to the message loop during
			// the await and shows the dialog when that work completes.
			SchedulePolygraph dialog = await SchedulePolygraph.CreateSchedulePolygraph(mConnMgr);

			if (dialog.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			mWeeks.ForEach(delegate(LocationWeek w) { w.UpdateExams(); });
		}

		private void b_EditExaminer_Click(object sender, EventArgs e)
		{
			if (mExaminer == null) {
				return;
			}

			// Employee editing needs an employee key, so an examiner without one does nothing
			// here.
			if (mExaminer.EmployeeKey != null) {
				EditEmployee.GetWindow(mExaminer.EmployeeKey, mConnMgr, MainForm.sMainForm);
			}
		}

		private void b_EmailExaminer_Click(object sender, EventArgs e)
		{
			string toEmails = null;
			// Looks up the examiner's user row by key and takes the first row's Email, trimmed. No
			// row, a non-string value or a blank address ends the method silently. Otherwise a
			// mailto URL is opened through the shell, and any failure is shown in a message box.
			string qs = "SELECT Email FROM users WHERE users.PK_Index=@UserKey";

			Query query = new Query(mConnMgr, qs, "users", false);
			query.AddInputParameter("@UserKey", mExaminer.UserKey);
			DataTable dataTable = query.Run();
			query.Close();
			if (dataTable.Rows.Count == 0)
				return;
			toEmails = dataTable.Rows[0]["Email"] as string;
			toEmails = toEmails?.Trim();
			if (string.IsNullOrEmpty(toEmails))
				return;
			try {
				ProcessStartInfo processStartInfo = new ProcessStartInfo("mailto:" + toEmails) { UseShellExecute = true };
				Process.Start(processStartInfo);
			} catch (Exception ex) {
				MessageBox.Show("An error occurred while trying to process the mailto: URL.\r\n\r\n" + ex.Message, "Error");
			}


		}

		private void b_CallExaminer_Click(object sender, EventArgs e)
		{
			if (mExaminer == null) {
				return;
			}

			// CallNotes is keyed by employee, so an examiner without an employee key does nothing.
			if (mExaminer.EmployeeKey == null) {
				return;
			}

			CallNotes dialog = new CallNotes(mConnMgr, mExaminer.EmployeeKey, null, mExaminer.FullName);
			dialog.ShowDialog(this);
		}

		private void b_EditLeaves_Click(object sender, EventArgs e)
		{
			if (mExaminer == null) {
				return;
			}

			if (mExaminer.EmployeeKey == null) {
				return;
			}

			Leaves dialog = new Leaves(mConnMgr, mExaminer.EmployeeKey);
			dialog.ShowDialog(this);

			// Runs even if the dialog was cancelled, so leaves are always reloaded afterwards.
			mWeeks.ForEach(delegate(LocationWeek w) { w.UpdateLeaves(); });
		}


		private void b_NotePad_Click(object sender, EventArgs e)
		{
			// Opens the note pad owned by the examiner's employee record.
			Sales.NotePad tp = Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eEmployee, mExaminer.EmployeeKey, Sales.Notes.EPerms.eNone, true);
			tp.Show();
		}

		private void b_AddEntry_Click(object sender, EventArgs e)
		{
			EditLocationEntry dialog = new EditLocationEntry(mConnMgr, mExaminer, false);

			if (dialog.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			// The new entry is handed to all eight weeks rather than triggering a rebuild.
			LocationWeek.Entry entry = dialog.Entry;

			mWeeks.ForEach(delegate(LocationWeek w) { w.Add(entry); });
		}

		private void BuildWeeks()
		{
			if (mLoading) {
				return;
			}

			// The old weeks are stopped before they are removed from the panel and the list.
			mWeeks.ForEach(delegate(LocationWeek ow) { ow.Stop(); });

			p_Views.Controls.Clear();
			mWeeks.Clear();

			LocationWeek.EVisibleTypes vt = VisibleTypes;

			// Week k starts at the current Sunday plus 7*k days, so the eight weeks cover 56 days.
			// Each is 100 pixels high and the form width minus 4 wide. Tops step by 105 pixels: 2,
			// 107, 212 and so on up to 737.
			DateTime thisDate = mCurrentDate;
			int xStart = 2;
			int yStart = 2;
			int h = 100;
			int w = this.Width - 4;

			for (int wk = 0; wk < 8; ++wk) {
				LocationWeek lw = new LocationWeek(mConnMgr, mExaminer, thisDate)
				{
					Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right),
					Size = new Size(w, h),
					Location = new Point(xStart, yStart),
					VisibleTypes = vt
				};

				mWeeks.Add(lw);

				yStart += lw.Height + 5;

				thisDate = thisDate.AddDays(7);
			}

			// The new weeks are started only after all of them have been added to the panel.
			p_Views.Controls.AddRange(mWeeks.ToArray());

			mWeeks.ForEach(delegate(LocationWeek wk) { wk.Start(); });
		}

		private void Cb_Examiners_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectExaminer takes the examiner held in the chosen item's Data.
			PKListItem<Examiner> pk = (PKListItem<Examiner>)cb_Examiners.SelectedItem;

			SelectExaminer(pk.Data);
		}

		private void B_Availability_Click(object sender, EventArgs e)
		{
			Availability dialog = new Availability(mConnMgr, mExaminer.EmployeeKey);

			if (dialog.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			mWeeks.ForEach(delegate(LocationWeek w) { w.UpdateAvailability(); });
		}

		private void B_PolyWindow_Click(object sender, EventArgs e)
		{
			MainForm.sMainForm.ShowPolygraphWindow();
		}

		private void B_SetDate_Click(object sender, EventArgs e)
		{
			GetOneDate dialog = new GetOneDate("Select the date to view:", mCurrentDate);

			if (dialog.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			SetDate(dialog.Date);
		}

		private void B_DateBackWeek_Click(object sender, EventArgs e)
		{
			SetDate(mCurrentDate.AddDays(-7));
		}

		private void B_DateForwardWeek_Click(object sender, EventArgs e)
		{
			SetDate(mCurrentDate.AddDays(7));
		}

		private void B_SetHome_Click(object sender, EventArgs e)
		{
			// The true flag opens the entry dialog in its home mode. Afterwards availability is
			// refreshed rather than an entry being added.
			EditLocationEntry dialog = new EditLocationEntry(mConnMgr, mExaminer, true);

			if (dialog.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			mWeeks.ForEach(delegate(LocationWeek w) { w.UpdateAvailability(); });
		}

		private void b_AddReservation_Click(object sender, EventArgs e)
		{
			// A reservation entry is created without an examiner and then handed to every week.
			EditLocationEntry dialog = new EditLocationEntry(mConnMgr, null);

			if (dialog.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			LocationWeek.Entry entry = dialog.Entry;

			mWeeks.ForEach(delegate(LocationWeek w) { w.Add(entry); });
		}

		private void b_Restrictions_Click(object sender, EventArgs e)
		{
			// Restrictions are edited by user key, not employee key.
			Restrictions restrictions = new Restrictions(mConnMgr, mExaminer.UserKey);

			restrictions.ShowDialog(this);
		}

		protected override void Dispose(bool disposing)
		{
			// Releases the designer's component container, which owns the two image lists.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the toolbar and the views panel, taking texts and images from the form's
		/// resources. All eight Show items start checked. Only Leaves, Availability, Entries, Exams
		/// and Placeholders toggle their check when clicked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ManageLocations));
			this.toolStripContainer1 = new ToolStripContainer();
			this.p_Views = new Panel();
			this.toolStrip1 = new ToolStrip();
			this.b_ExaminerOptions = new ToolStripDropDownButton();
			this.b_EditExaminer = new ToolStripMenuItem();
			this.b_CallExaminer = new ToolStripMenuItem();
			this.b_EmailExaminer = new ToolStripMenuItem();
			this.b_EditLeaves = new ToolStripMenuItem();
			this.b_Availability = new ToolStripMenuItem();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.b_SetHome = new ToolStripMenuItem();
			this.cb_Examiners = new ToolStripComboBox();
			this.b_NotePad = new ToolStripButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.b_AddEntry = new ToolStripButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.b_PolyWindow = new ToolStripButton();
			this.b_ExamOptions = new ToolStripDropDownButton();
			this.b_ScheduleExams = new ToolStripMenuItem();
			this.b_ScheduleOne = new ToolStripMenuItem();
			this.toolStripSeparator4 = new ToolStripSeparator();
			this.toolStripDropDownButton1 = new ToolStripDropDownButton();
			this.mi_ShowLeaves = new ToolStripMenuItem();
			this.mi_ShowAvailability = new ToolStripMenuItem();
			this.mi_ShowEntries = new ToolStripMenuItem();
			this.mi_ShowExams = new ToolStripMenuItem();
			this.mi_ShowPlaceholders = new ToolStripMenuItem();
			this.mi_ShowOffsite = new ToolStripMenuItem();
			this.mi_ShowHolidays = new ToolStripMenuItem();
			this.mi_ShowReservations = new ToolStripMenuItem();
			this.b_DateBackWeek = new ToolStripButton();
			this.b_SetDate = new ToolStripButton();
			this.b_DateForwardWeek = new ToolStripButton();
			this.l_CurDate = new ToolStripLabel();
			this.b_AddReservation = new ToolStripButton();
			this.il_EntryTypes = new ImageList(this.components);
			this.il_ExaminerTypes = new ImageList(this.components);
			this.b_Restrictions = new ToolStripMenuItem();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			// 
			// toolStripContainer1.ContentPanel
			// 
			this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Views);
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			this.toolStripContainer1.Name = "toolStripContainer1";
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			// 
			// p_Views
			// 
			resources.ApplyResources(this.p_Views, "p_Views");
			this.p_Views.Name = "p_Views";
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new ToolStripItem[] {
				this.b_ExaminerOptions,
				this.cb_Examiners,
				this.b_NotePad,
				this.toolStripSeparator1,
				this.b_AddEntry,
				this.toolStripSeparator2,
				this.b_PolyWindow,
				this.b_ExamOptions,
				this.toolStripSeparator4,
				this.toolStripDropDownButton1,
				this.b_DateBackWeek,
				this.b_SetDate,
				this.b_DateForwardWeek,
				this.l_CurDate,
				this.b_AddReservation});
			this.toolStrip1.Name = "toolStrip1";
			// 
			// b_ExaminerOptions
			// 
			this.b_ExaminerOptions.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.b_ExaminerOptions.DropDownItems.AddRange(new ToolStripItem[] {
				this.b_EditExaminer,
				this.b_CallExaminer,
				this.b_EmailExaminer,
				this.b_Restrictions,
				this.b_EditLeaves,
				this.b_Availability,
				this.toolStripSeparator3,
				this.b_SetHome});
			resources.ApplyResources(this.b_ExaminerOptions, "b_ExaminerOptions");
			this.b_ExaminerOptions.Name = "b_ExaminerOptions";
			// 
			// b_EditExaminer
			// 
			resources.ApplyResources(this.b_EditExaminer, "b_EditExaminer");
			this.b_EditExaminer.Name = "b_EditExaminer";
			this.b_EditExaminer.Click += new EventHandler(this.b_EditExaminer_Click);
			// 
			// b_CallExaminer
			// 
			resources.ApplyResources(this.b_CallExaminer, "b_CallExaminer");
			this.b_CallExaminer.Name = "b_CallExaminer";
			this.b_CallExaminer.Click += new EventHandler(this.b_CallExaminer_Click);
			// 
			// b_EmailExaminer
			// 
			resources.ApplyResources(this.b_EmailExaminer, "b_EmailExaminer");
			this.b_EmailExaminer.Name = "b_EmailExaminer";
			this.b_EmailExaminer.Click += new EventHandler(this.b_EmailExaminer_Click);
			// 
			// b_EditLeaves
			// 
			resources.ApplyResources(this.b_EditLeaves, "b_EditLeaves");
			this.b_EditLeaves.Name = "b_EditLeaves";
			this.b_EditLeaves.Click += new EventHandler(this.b_EditLeaves_Click);
			// 
			// b_Availability
			// 
			resources.ApplyResources(this.b_Availability, "b_Availability");
			this.b_Availability.Name = "b_Availability";
			this.b_Availability.Click += new EventHandler(this.B_Availability_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// b_SetHome
			// 
			this.b_SetHome.Image = Resources.home;
			this.b_SetHome.Name = "b_SetHome";
			resources.ApplyResources(this.b_SetHome, "b_SetHome");
			this.b_SetHome.Click += new EventHandler(this.B_SetHome_Click);
			// 
			// cb_Examiners
			// 
			this.cb_Examiners.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_Examiners.Name = "cb_Examiners";
			resources.ApplyResources(this.cb_Examiners, "cb_Examiners");
			this.cb_Examiners.SelectedIndexChanged += new EventHandler(this.Cb_Examiners_SelectedIndexChanged);
			// 
			// b_NotePad
			// 
			this.b_NotePad.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.b_NotePad, "b_NotePad");
			this.b_NotePad.Name = "b_NotePad";
			this.b_NotePad.Click += new EventHandler(this.b_NotePad_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// b_AddEntry
			// 
			resources.ApplyResources(this.b_AddEntry, "b_AddEntry");
			this.b_AddEntry.Name = "b_AddEntry";
			this.b_AddEntry.Click += new EventHandler(this.b_AddEntry_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// b_PolyWindow
			// 
			resources.ApplyResources(this.b_PolyWindow, "b_PolyWindow");
			this.b_PolyWindow.Name = "b_PolyWindow";
			this.b_PolyWindow.Click += new EventHandler(this.B_PolyWindow_Click);
			// 
			// b_ExamOptions
			// 
			this.b_ExamOptions.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.b_ExamOptions.DropDownItems.AddRange(new ToolStripItem[] {
				this.b_ScheduleExams,
				this.b_ScheduleOne});
			resources.ApplyResources(this.b_ExamOptions, "b_ExamOptions");
			this.b_ExamOptions.Name = "b_ExamOptions";
			// 
			// b_ScheduleExams
			// 
			resources.ApplyResources(this.b_ScheduleExams, "b_ScheduleExams");
			this.b_ScheduleExams.Name = "b_ScheduleExams";
			this.b_ScheduleExams.Click += new EventHandler(this.b_ScheduleExams_Click);
			// 
			// b_ScheduleOne
			// 
			resources.ApplyResources(this.b_ScheduleOne, "b_ScheduleOne");
			this.b_ScheduleOne.Name = "b_ScheduleOne";
			this.b_ScheduleOne.Click += new EventHandler(this.b_ScheduleOne_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// toolStripDropDownButton1
			// 
			this.toolStripDropDownButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripDropDownButton1.DropDownItems.AddRange(new ToolStripItem[] {
				this.mi_ShowLeaves,
				this.mi_ShowAvailability,
				this.mi_ShowEntries,
				this.mi_ShowExams,
				this.mi_ShowPlaceholders,
				this.mi_ShowOffsite,
				this.mi_ShowHolidays,
				this.mi_ShowReservations});
			this.toolStripDropDownButton1.Image = Resources.checklist;
			resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			// 
			// mi_ShowLeaves
			// 
			this.mi_ShowLeaves.Checked = true;
			this.mi_ShowLeaves.CheckOnClick = true;
			this.mi_ShowLeaves.CheckState = CheckState.Checked;
			this.mi_ShowLeaves.Name = "mi_ShowLeaves";
			resources.ApplyResources(this.mi_ShowLeaves, "mi_ShowLeaves");
			// 
			// mi_ShowAvailability
			// 
			this.mi_ShowAvailability.Checked = true;
			this.mi_ShowAvailability.CheckOnClick = true;
			this.mi_ShowAvailability.CheckState = CheckState.Checked;
			this.mi_ShowAvailability.Name = "mi_ShowAvailability";
			resources.ApplyResources(this.mi_ShowAvailability, "mi_ShowAvailability");
			// 
			// mi_ShowEntries
			// 
			this.mi_ShowEntries.Checked = true;
			this.mi_ShowEntries.CheckOnClick = true;
			this.mi_ShowEntries.CheckState = CheckState.Checked;
			this.mi_ShowEntries.Name = "mi_ShowEntries";
			resources.ApplyResources(this.mi_ShowEntries, "mi_ShowEntries");
			// 
			// mi_ShowExams
			// 
			this.mi_ShowExams.Checked = true;
			this.mi_ShowExams.CheckOnClick = true;
			this.mi_ShowExams.CheckState = CheckState.Checked;
			this.mi_ShowExams.Name = "mi_ShowExams";
			resources.ApplyResources(this.mi_ShowExams, "mi_ShowExams");
			// 
			// mi_ShowPlaceholders
			// 
			this.mi_ShowPlaceholders.Checked = true;
			this.mi_ShowPlaceholders.CheckOnClick = true;
			this.mi_ShowPlaceholders.CheckState = CheckState.Checked;
			this.mi_ShowPlaceholders.Name = "mi_ShowPlaceholders";
			resources.ApplyResources(this.mi_ShowPlaceholders, "mi_ShowPlaceholders");
			// 
			// mi_ShowOffsite
			// 
			this.mi_ShowOffsite.Checked = true;
			this.mi_ShowOffsite.CheckState = CheckState.Checked;
			this.mi_ShowOffsite.Name = "mi_ShowOffsite";
			resources.ApplyResources(this.mi_ShowOffsite, "mi_ShowOffsite");
			// 
			// mi_ShowHolidays
			// 
			this.mi_ShowHolidays.Checked = true;
			this.mi_ShowHolidays.CheckState = CheckState.Checked;
			this.mi_ShowHolidays.Name = "mi_ShowHolidays";
			resources.ApplyResources(this.mi_ShowHolidays, "mi_ShowHolidays");
			// 
			// mi_ShowReservations
			// 
			this.mi_ShowReservations.Checked = true;
			this.mi_ShowReservations.CheckState = CheckState.Checked;
			this.mi_ShowReservations.Name = "mi_ShowReservations";
			resources.ApplyResources(this.mi_ShowReservations, "mi_ShowReservations");
			// 
			// b_DateBackWeek
			// 
			this.b_DateBackWeek.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.b_DateBackWeek.Image = Resources.back;
			resources.ApplyResources(this.b_DateBackWeek, "b_DateBackWeek");
			this.b_DateBackWeek.Name = "b_DateBackWeek";
			this.b_DateBackWeek.Click += new EventHandler(this.B_DateBackWeek_Click);
			// 
			// b_SetDate
			// 
			this.b_SetDate.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.b_SetDate.Image = Resources.date;
			resources.ApplyResources(this.b_SetDate, "b_SetDate");
			this.b_SetDate.Name = "b_SetDate";
			this.b_SetDate.Click += new EventHandler(this.B_SetDate_Click);
			// 
			// b_DateForwardWeek
			// 
			this.b_DateForwardWeek.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.b_DateForwardWeek.Image = Resources.forward;
			resources.ApplyResources(this.b_DateForwardWeek, "b_DateForwardWeek");
			this.b_DateForwardWeek.Name = "b_DateForwardWeek";
			this.b_DateForwardWeek.Click += new EventHandler(this.B_DateForwardWeek_Click);
			// 
			// l_CurDate
			// 
			this.l_CurDate.Name = "l_CurDate";
			resources.ApplyResources(this.l_CurDate, "l_CurDate");
			// 
			// b_AddReservation
			// 
			this.b_AddReservation.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.b_AddReservation, "b_AddReservation");
			this.b_AddReservation.Name = "b_AddReservation";
			this.b_AddReservation.Click += new EventHandler(this.b_AddReservation_Click);
			// 
			// il_EntryTypes
			// 
			this.il_EntryTypes.ColorDepth = ColorDepth.Depth8Bit;
			this.il_EntryTypes.ImageStream = (ImageListStreamer)resources.GetObject("il_EntryTypes.ImageStream");
			this.il_EntryTypes.TransparentColor = Color.Transparent;
			this.il_EntryTypes.Images.SetKeyName(0, "alert.png");
			this.il_EntryTypes.Images.SetKeyName(1, "arrow.png");
			this.il_EntryTypes.Images.SetKeyName(2, "back.png");
			this.il_EntryTypes.Images.SetKeyName(3, "hotlist.png");
			// 
			// il_ExaminerTypes
			// 
			this.il_ExaminerTypes.ColorDepth = ColorDepth.Depth8Bit;
			this.il_ExaminerTypes.ImageStream = (ImageListStreamer)resources.GetObject("il_ExaminerTypes.ImageStream");
			this.il_ExaminerTypes.TransparentColor = Color.Transparent;
			this.il_ExaminerTypes.Images.SetKeyName(0, "user.png");
			this.il_ExaminerTypes.Images.SetKeyName(1, "client.png");
			// 
			// b_Restrictions
			// 
			resources.ApplyResources(this.b_Restrictions, "b_Restrictions");
			this.b_Restrictions.Name = "b_Restrictions";
			this.b_Restrictions.Click += new EventHandler(this.b_Restrictions_Click);
			// 
			// ManageLocations
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "ManageLocations";
			this.FormClosing += new FormClosingEventHandler(this.ExaminerLocation_FormClosing);
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
