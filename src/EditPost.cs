/*
 * Provides a modal dialog for creating or editing a post at a site, covering its name, two-digit
 * PIN, location, comments, option flags, start date and time, and optional end date and time. Each
 * constructor fills the post's fields and then calls LoadData to copy them and any stored
 * requirements into the controls. DoSave validates the controls, writes them back, saves the post
 * and its requirements, and sets mPostKey. The Pay Rates, Shifts, Documents and default-shift
 * actions need that key, so they save first when the post is new. CreateDefaultShifts copies
 * chosen site or contract shifts, with all their child records, onto this post.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;
using HQ;

namespace HQ
{
	public class EditPost : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.TextBox t_Location;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.Button b_PayRates;
		private System.Windows.Forms.Button b_Shifts;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.MonthCalendar mc_StartDate;
		private System.Windows.Forms.CheckBox c_UseEndDate;
		private System.Windows.Forms.MonthCalendar mc_EndDate;
		private System.Windows.Forms.DateTimePicker dt_StartTime;
		private System.Windows.Forms.DateTimePicker dt_EndTime;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button b_DefaultShifts;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox t_PIN;
		private System.Windows.Forms.Button b_Documents;
		private System.Windows.Forms.Button b_Auths;
		private System.Windows.Forms.CheckBox c_PrefTemp;
		private System.Windows.Forms.Button b_NotePad;
		private System.Windows.Forms.CheckBox c_NoTimeClock;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Shared database connection passed to every query, save call and child dialog this form
		/// opens.
		/// </summary>
		private ConnMgr			mConnMgr;
		/// <summary>
		/// Null until the post has been saved once; LoadData and DoSave both set it from mLVI.Key.
		/// </summary>
		private PrimaryKey		mPostKey;
		private PrimaryKey		mSiteKey;
		private PrimaryKey		mContractKey;
		/// <summary>
		/// Set by GetDefaultPIN when an active post at this site has a null PIN, so a later save
		/// can warn about it.
		/// </summary>
		private bool			mWarnEmptyPostPIN;
		private HQ.Scheduling.LVI_Post mLVI;
		/// <summary>
		/// Holds LVI_Requirement items loaded by LoadAuthorizations or replaced by the requirements
		/// dialog; they are written only by SaveAuthorizations during DoSave.
		/// </summary>
		private ArrayList			mReqs = new ArrayList();
		/// <summary>
		/// Passed unchanged to the EditShifts dialog.
		/// </summary>
		DateTime					mWorkingEndDate;
		/// <summary>
		/// Holds a value only when the loaded post already had an end date; DoSave uses it to
		/// accept an unchanged past end date.
		/// </summary>
		DateTime?					mOrigEndDate;

		/// <summary>
		/// Creates a new post: starts from an empty LVI_Post and lets GetDefaultPIN suggest a PIN
		/// before LoadData fills the controls.
		/// </summary>
		public EditPost(ConnMgr inConnMgr, PrimaryKey inSite, PrimaryKey inContractKey, DateTime inEndDate)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			new DigitFilter(t_PIN, 2);

			mConnMgr = inConnMgr;
			mSiteKey = inSite;
			mContractKey = inContractKey;
			mWorkingEndDate = inEndDate;

			mLVI = new HQ.Scheduling.LVI_Post();
			GetDefaultPIN();
			// Must run after mLVI and the keys are set, because LoadData reads mLVI and
			// LoadAuthorizations queries through mConnMgr.
			LoadData();
		}

		/// <summary>
		/// Edits an existing post item supplied by the caller; no default PIN is computed.
		/// </summary>
		public EditPost(ConnMgr inConnMgr, PrimaryKey inSite, PrimaryKey inContractKey, HQ.Scheduling.LVI_Post inLVI, DateTime inEndDate)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			new DigitFilter(t_PIN, 2);

			mLVI = inLVI;
			mConnMgr = inConnMgr;
			mSiteKey = inSite;
			mContractKey = inContractKey;
			mWorkingEndDate = inEndDate;
			LoadData();
		}

		/// <summary>
		/// Edits a post built from a database row.
		/// </summary>
		public EditPost(ConnMgr inConnMgr, PrimaryKey inSite, PrimaryKey inContractKey, DataRow inRow, DateTime inEndDate)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			new DigitFilter(t_PIN, 2);

			mConnMgr = inConnMgr;
			mSiteKey = inSite;
			mContractKey = inContractKey;
			mWorkingEndDate = inEndDate;

			mLVI = new HQ.Scheduling.LVI_Post(inRow);
			LoadData();
		}

		public PrimaryKey PostKey
		{
			get {return mPostKey;}
		}

		/// <summary>
		/// Reads the PINs of this site's posts that are active today (start date not in the future,
		/// end date missing or not passed), in PIN order.
		/// </summary>
		private void GetDefaultPIN()
		{
			string query = "SELECT PIN FROM posts WHERE FK_Sites=@FK_Sites"
		    + "   AND StartDate<=@Today AND (EndDate IS NULL OR EndDate>=@Today) ORDER BY PIN";
			Query q = new Query(mConnMgr, query, "posts");
			q.AddInputParameter("@FK_Sites", mSiteKey);
			q.AddInputParameter("@Today", DateTime.Today);

			DataTable t = q.Run();
			q.Close();

			// With no active posts the PIN is left as the new item has it.
			if (t.Rows.Count == 0)
				return;

			uint num = 1;
			bool success = true;
			foreach (DataRow r in t.Rows)
			{
				string curPIN = r["PIN"] as string;
				if (curPIN == null)
				{
					// A null PIN is skipped rather than parsed and is remembered for the warning
					// in b_Save_Click.
					mWarnEmptyPostPIN = true;
					continue;
				}
				success = false;

				if (uint.Parse(curPIN) == num)
					++num;

				if (num >= 100)
					break;
			}

			// Pads to two characters to match DoSave's length rule: a value of 7 becomes "07",
			// while 12 stays "12".
			if (success && num < 100)
				mLVI.PIN = (num < 10)? "0" + num.ToString() : num.ToString();
		}

		private void SetSame(DataRow inRow, string inField, NonQuery inQuery)
		{
			inQuery.AddInputParameter("@" + inField, inRow[inField]);
		}

		/// <summary>
		/// Copies chosen default shift definitions onto this post. The candidates are the shifts
		/// tied to this site or to the site's contract, which is read from the sites table rather
		/// than taken from mContractKey. The warning argument only controls whether an empty result
		/// is reported to the user.
		/// </summary>
		protected void CreateDefaultShifts(bool inShowWarning)
		{
			// find out what's already been created
			PrimaryKey contractKey = Query.QuickQuery(mConnMgr, mSiteKey, "sites", "FK_Contracts", (PrimaryKey)null);
			string query = "SELECT * FROM sch_shifts WHERE FK_Sites=@FK_Sites OR FK_Contracts=@FK_Contracts";
			Query q = new Query(mConnMgr, query, "sch_shifts");
			q.AddInputParameter("@FK_Sites", mSiteKey);
			q.AddInputParameter("@FK_Contracts", contractKey);

			DataTable t = q.Run();
			q.Close();

			if (t.Rows.Count == 0)
			{
				if (inShowWarning)
					MessageBox.Show(this, "No default shift definitions found.  Please edit either the Site or the Contract to create default shift definitions.", "Default Shifts", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			// build a selection dialog
			PKListDialog dlg = new PKListDialog("Select Default Shifts", "Select the default shifts to create for this post.", true);
			dlg.AddColumn("Shift Name");
			foreach (DataRow t2 in t.Rows)
				dlg.AddRow(t2, t2["Name"] as string);
			dlg.Checkboxes = true;
			// Every shift starts checked, so accepting the dialog unchanged copies them all.
			dlg.SelectAll();

			// Cancelling or unchecking everything returns before anything is saved or inserted.
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			System.Collections.Generic.List<PKListItem> list = dlg.GetSelection();
			if (list.Count == 0)
				return;

			// The post is saved first so that mPostKey can be used as FK_Posts for the copied
			// shifts.
			DoSave();

			// for each list item, clone its record into the current post
			//////////////////////////////////////////////////////////////////////////
			string query1 = "SELECT * FROM sch_shifts WHERE " + HQ.PrimaryKey.WhereClause;
			// Each SELECT and INSERT object below is created once, reset before each row it
			// handles, and closed at the end of the method.
			Query q1 = new Query(mConnMgr, query1, "sch_shifts");
			string assQuery = "SELECT * FROM sch_assignments WHERE FK_Shifts=@FK_Shifts";
			Query assQ = new Query(mConnMgr, assQuery, "sch_assignments");
			string reqQuery = "SELECT * FROM sch_requirements WHERE FK_Shifts=@FK_Shifts";
			Query reqQ = new Query(mConnMgr, reqQuery, "sch_requirements");
			string holQuery = "SELECT * FROM sch_holidays WHERE FK_Shifts=@FK_Shifts";
			Query holQ = new Query(mConnMgr, holQuery, "sch_holidays");
			string prQuery = "SELECT * FROM sch_payrates WHERE FK_Shifts=@FK_Shifts";
			Query prQ = new Query(mConnMgr, prQuery, "sch_payrates");
			string vacQuery = "SELECT * FROM sch_vacations WHERE FK_PayRates=@FK_PayRates";
			Query vacQ = new Query(mConnMgr, vacQuery, "sch_vacations");
			string benQuery = "SELECT * FROM sch_benefits WHERE FK_PayRates=@FK_PayRates";
			Query benQ = new Query(mConnMgr, benQuery, "sch_benefits");
			string sdQuery = "SELECT * FROM sch_shiftdiffs WHERE FK_PayRates=@FK_PayRates";
			Query sdQ = new Query(mConnMgr, sdQuery, "sch_shiftdiffs");
			string phQuery = "SELECT * FROM sch_holidays WHERE FK_PayRates=@FK_PayRates";
			Query phQ = new Query(mConnMgr, phQuery, "sch_holidays");

			string insSh = "INSERT INTO sch_shifts SET FK_Posts=@FK_Posts"
				+ ",StartDate=@StartDate, EndDate=@EndDate, StartTime=@StartTime, EndTime=@EndTime"
				+ ",Name=@Name, Uniform=@Uniform, Comment=@Comment, DOW=@DOW";
			NonQuery nqSh = new NonQuery(mConnMgr, insSh);

			string insAs = "INSERT INTO sch_assignments SET FK_Shifts=@FK_Shifts"
				+ ",Name=@Name, Uniform=@Uniform, Comments=@Comments, Supervisor=@Supervisor, Gender=@Gender";
			NonQuery nqAs = new NonQuery(mConnMgr, insAs);

			string insReq = "INSERT INTO sch_requirements SET FK_Shifts=@FK_Shifts"
						   + ",FK_Authorizations=@FK_Authorizations, FK_Licenses=@FK_Licenses, FK_Skills=@FK_Skills, FK_Groups=@FK_Groups";
			NonQuery nqReq = new NonQuery(mConnMgr, insReq);

			string insHol = "INSERT INTO sch_holidays SET FK_Shifts=@FK_Shifts, FK_Holidays=@FK_Holidays";
			NonQuery nqHol = new NonQuery(mConnMgr, insHol);

			string insPr = "INSERT INTO sch_payrates SET FK_Shifts=@FK_Shifts"
				+ ", WUseOvertimeRate=@WUseOvertimeRate,WUseHolidayRate=@WUseHolidayRate"
				+ ", WBaseRate=@WBaseRate, WOTRate=@WOTRate, WHolRate=@WHolRate"
				+ ",BUseOvertimeRate=@BUseOvertimeRate, BUseHolidayRate=@BUseHolidayRate"
				+ ", BBaseRate=@BBaseRate,BOTRate=@BOTRate, BHolRate=@BHolRate"
				+ ", UseGeneralBreaks=@UseGeneralBreaks, GenBreaksQty=@GenBreaksQty,GenBreaksDur=@GenBreaksDur"
				+ ", GenBreaksPay=@GenBreaksPay, GenBreaksBill=@GenBreaksBill,UseMealBreaks=@UseMealBreaks"
				+ ", MealBreaksQty=@MealBreaksQty, MealBreaksDur=@MealBreaksDur,MealBreaksPay=@MealBreaksPay"
				+ ", MealBreaksBill=@MealBreaksBill, SickHours=@SickHours,SickPeriod=@SickPeriod"
				+ ", UseVacation=@UseVacation, HolWorkBefore=@HolWorkBefore,HolWorkAfter=@HolWorkAfter, UsePTO=@UsePTO";
			NonQuery nqPr = new NonQuery(mConnMgr, insPr);

			string insVac = "INSERT INTO sch_vacations SET FK_PayRates=@FK_PayRates, Years=@Years, Hours=@Hours";
			NonQuery nqVac = new NonQuery(mConnMgr, insVac);

			string insBen = "INSERT INTO sch_benefits SET FK_PayRates=@FK_PayRates"
				+ ", Name=@Name, Rate=@Rate,OnPayCheck=@OnPayCheck"
				+ ", MinHours=@MinHours, MaxHours=@MaxHours, EligHours=@EligHours"
				+ ",Reqs=@Reqs, Options=@Options";
			NonQuery nqBen = new NonQuery(mConnMgr, insBen);

			string insSd = "INSERT INTO sch_shiftdiffs SET FK_PayRates=@FK_PayRates"
				+ ", StartTime=@StartTime,EndTime=@EndTime"
				+ ", Rate=@Rate, RateType=@RateType";
			NonQuery nqSd = new NonQuery(mConnMgr, insBen);

			string insPh = "INSERT INTO sch_holidays SET FK_PayRates=@FK_PayRates"
				+ ", FK_Holidays=@FK_Holidays";
			NonQuery nqPh = new NonQuery(mConnMgr, insBen);

			// Selected items whose shift row can no longer be found are skipped.
			foreach (PKListItem pki in list)
			{
				q1.Reset(query1);
				pki.Key.AddWhereParms(q1);
				t = q1.Run();
				if (t.Rows.Count == 0)
					continue;

				DataRow shiftRow = t.Rows[0];

				// create the records
				nqSh.Reset(insSh);
				// Each copy belongs to this post, starts today and is open-ended; only the times,
				// name, uniform, comment and DOW come from the source shift.
				nqSh.AddInputParameter("@FK_Posts", mPostKey);
				nqSh.AddInputParameter("@StartDate", DateTime.Today);
				nqSh.AddInputParameter("@EndDate", null);
				SetSame(shiftRow, "StartTime", nqSh);
				SetSame(shiftRow, "EndTime", nqSh);
				SetSame(shiftRow, "Name", nqSh);
				SetSame(shiftRow, "Uniform", nqSh);
				SetSame(shiftRow, "Comment", nqSh);
				SetSame(shiftRow, "DOW", nqSh);
				PrimaryKey newShKey = nqSh.Run("sch_shifts");
				Debug.Assert(newShKey != null);

				// assignments
				assQ.Reset(assQuery);
				pki.Key.AddWhereParms(assQ, "@FK_Shifts");
				t = assQ.Run();
				foreach (DataRow r in t.Rows)
				{
					nqAs.Reset(insAs);
					nqAs.AddInputParameter("@FK_Shifts", newShKey);
					SetSame(r, "Name", nqAs);
					SetSame(r, "Uniform", nqAs);
					SetSame(r, "Comments", nqAs);
					SetSame(r, "Supervisor", nqAs);
					SetSame(r, "Gender", nqAs);
					nqAs.Run();
				}

				// requirements
				reqQ.Reset(reqQuery);
				pki.Key.AddWhereParms(reqQ, "@FK_Shifts");
				t = reqQ.Run();
				foreach (DataRow r in t.Rows)
				{
					nqReq.Reset(insReq);
					nqReq.AddInputParameter("@FK_Shifts", newShKey);
					SetSame(r, "FK_Authorizations", nqReq);
					SetSame(r, "FK_Licenses", nqReq);
					SetSame(r, "FK_Skills", nqReq);
					SetSame(r, "FK_Groups", nqReq);
					nqReq.Run();
				}

				// holidays
				holQ.Reset(holQuery);
				pki.Key.AddWhereParms(holQ, "@FK_Shifts");
				t = holQ.Run();
				foreach (DataRow r in t.Rows)
				{
					nqHol.Reset(insHol);
					nqHol.AddInputParameter("@FK_Shifts", newShKey);
					SetSame(r, "FK_Holidays", nqHol);
					nqHol.Run();
				}

				// payrates
				prQ.Reset(prQuery);
				pki.Key.AddWhereParms(prQ, "@FK_Shifts");
				t = prQ.Run();
				foreach (DataRow r in t.Rows)
				{
					// The old pay-rate key is kept because vacations, benefits, shift
					// differentials and holidays hang off the pay rate, not the shift.
					HQ.PrimaryKey oldPRKey = new PrimaryKey(r);
					nqPr.Reset(insPr);
					nqPr.AddInputParameter("@FK_Shifts", newShKey);
					SetSame(r, "WUseOvertimeRate", nqPr);
					SetSame(r, "WUseHolidayRate", nqPr);
					SetSame(r, "WBaseRate", nqPr);
					SetSame(r, "WOTRate", nqPr);
					SetSame(r, "WHolRate", nqPr);
					SetSame(r, "BUseOvertimeRate", nqPr);
					SetSame(r, "BUseHolidayRate", nqPr);
					SetSame(r, "BBaseRate", nqPr);
					SetSame(r, "BOTRate", nqPr);
					SetSame(r, "BHolRate", nqPr);
					SetSame(r, "UseGeneralBreaks", nqPr);
					SetSame(r, "GenBreaksQty", nqPr);
					SetSame(r, "GenBreaksDur", nqPr);
					SetSame(r, "GenBreaksPay", nqPr);
					SetSame(r, "GenBreaksBill", nqPr);
					SetSame(r, "UseMealBreaks", nqPr);
					SetSame(r, "MealBreaksQty", nqPr);
					SetSame(r, "MealBreaksDur", nqPr);
					SetSame(r, "MealBreaksPay", nqPr);
					SetSame(r, "MealBreaksBill", nqPr);
					SetSame(r, "SickHours", nqPr);
					SetSame(r, "SickPeriod", nqPr);
					SetSame(r, "UseVacation", nqPr);
					SetSame(r, "HolWorkBefore", nqPr);
					SetSame(r, "HolWorkAfter", nqPr);
					SetSame(r, "UsePTO", nqPr);

					// Every row found under oldPRKey below is reinserted under this new key, so
					// the copied pay rate gets its own set of child records.
					PrimaryKey newPRKey = nqPr.Run("sch_payrates");

					// vacations
					vacQ.Reset(vacQuery);
					oldPRKey.AddWhereParms(vacQ, "@FK_PayRates");
					t = vacQ.Run();
					foreach (DataRow r2 in t.Rows)
					{
						nqVac.Reset(insVac);
						nqVac.AddInputParameter("@FK_PayRates", newPRKey);
						SetSame(r2, "Years", nqVac);
						SetSame(r2, "Hours", nqVac);
						nqVac.Run();
					}

					// benefits
					benQ.Reset(benQuery);
					oldPRKey.AddWhereParms(benQ, "@FK_PayRates");
					t = benQ.Run();
					foreach (DataRow r3 in t.Rows)
					{
						nqBen.Reset(insBen);
						nqBen.AddInputParameter("@FK_PayRates", newPRKey);
						SetSame(r3, "Name", nqBen);
						SetSame(r3, "Rate", nqBen);
						SetSame(r3, "OnPayCheck", nqBen);
						SetSame(r3, "MinHours", nqBen);
						SetSame(r3, "MaxHours", nqBen);
						SetSame(r3, "EligHours", nqBen);
						SetSame(r3, "Reqs", nqBen);
						SetSame(r3, "Options", nqBen);
						SetSame(r3, "Criteria", nqBen);
						nqBen.Run();
					}

					// shift diffs
					sdQ.Reset(sdQuery);
					oldPRKey.AddWhereParms(sdQ, "@FK_PayRates");
					t = sdQ.Run();
					foreach (DataRow r4 in t.Rows)
					{
						nqSd.Reset(insSd);
						nqSd.AddInputParameter("@FK_PayRates", newPRKey);
						SetSame(r4, "StartTime", nqSd);
						SetSame(r4, "EndTime", nqSd);
						SetSame(r4, "Rate", nqSd);
						SetSame(r4, "RateType", nqSd);
						nqSd.Run();
					}

					// holidays
					phQ.Reset(phQuery);
					oldPRKey.AddWhereParms(phQ, "@FK_PayRates");
					t = phQ.Run();
					foreach (DataRow r5 in t.Rows)
					{
						nqPh.Reset(insPh);
						nqPh.AddInputParameter("@FK_PayRates", newPRKey);
						SetSame(r5, "FK_Holidays", nqPh);
						nqPh.Run();
					}
				}
			}

			// The statements are closed only after the loop ends; an exception inside the loop
			// skips these calls.
			q1.Close();
			nqSh.Close();
			assQ.Close();
			nqAs.Close();
			reqQ.Close();
			nqReq.Close();
			holQ.Close();
			nqHol.Close();
			prQ.Close();
			nqPr.Close();
			vacQ.Close();
			nqVac.Close();
			benQ.Close();
			nqBen.Close();
			sdQ.Close();
			nqSd.Close();
			phQ.Close();
			nqPh.Close();
		}

		/// <summary>
		/// Copies mLVI into the controls and records its key. A new post has a null key, so
		/// LoadAuthorizations adds nothing.
		/// </summary>
		protected void LoadData()
		{
			mPostKey = mLVI.Key;
			t_Name.Text = mLVI.Name;
			t_PIN.Text = mLVI.PIN;
			// Options is a bit set; each checkbox reflects one flag.
			c_PrefTemp.Checked = (mLVI.Options & Post.EOptions.ePrefTempAssignments) != 0;
			c_NoTimeClock.Checked = (mLVI.Options & Post.EOptions.eNoTimeClockRequired) != 0;
			t_Location.Text = mLVI.Location;
			t_Comments.Text = mLVI.Comments;
			mc_StartDate.SelectionStart = mLVI.StartDate;
			// default day value to today if no existing start time
			dt_StartTime.Value = DateTime.Today.Add(mLVI.StartTime);
			c_UseEndDate.Checked = mLVI.HasEndDate;
			if (mLVI.HasEndDate)
			{
				mc_EndDate.SelectionStart = mLVI.EndDate;
				// default day value to today if no existing start time
				dt_EndTime.Value = DateTime.Today.Add(mLVI.EndTime);
				// The end date as stored when the dialog opened, compared later in DoSave.
				mOrigEndDate = mLVI.EndDate;
			}
			else
				dt_EndTime.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0);

			LoadAuthorizations();
		}

		/// <summary>
		/// Loads the post's requirement rows with joined display names for each referenced type,
		/// group and criteria, and adds one LVI_Requirement per row to mReqs without clearing it
		/// first.
		/// </summary>
		protected void LoadAuthorizations()
		{
			if (mPostKey == null)
				return;

			string query = "SELECT sch_requirements.*, authtypes.Descr AS AuthName, licensetypes.Descr AS LicenseName"
						 + ",empgroups.Name AS GroupName, skilltypes.Descr AS SkillName, criteria.Name AS CriteriaName FROM sch_requirements"
						 + " LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index"
						 + " LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index"
						 + " LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index"
						 + " LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index"
						 + " LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index"
						 + " WHERE FK_Posts=@FK_Posts";
			Query q = new Query(mConnMgr, query, "sch_requirements");
			mPostKey.AddWhereParms(q, "@FK_Posts");
			DataTable requirementsTable = q.Run();
			q.Close();
			foreach (DataRow r in requirementsTable.Rows)
			{
				HQ.Scheduling.LVI_Requirement newRequirements = new HQ.Scheduling.LVI_Requirement(r);
				mReqs.Add(newRequirements);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is disposed only on an explicit dispose, not from the
			// finalizer path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditPost));
         this.label1 = new System.Windows.Forms.Label();
         this.label2 = new System.Windows.Forms.Label();
         this.label3 = new System.Windows.Forms.Label();
         this.t_Name = new System.Windows.Forms.TextBox();
         this.t_Location = new System.Windows.Forms.TextBox();
         this.t_Comments = new System.Windows.Forms.TextBox();
         this.b_PayRates = new System.Windows.Forms.Button();
         this.b_Save = new System.Windows.Forms.Button();
         this.b_Cancel = new System.Windows.Forms.Button();
         this.b_Shifts = new System.Windows.Forms.Button();
         this.label4 = new System.Windows.Forms.Label();
         this.mc_StartDate = new System.Windows.Forms.MonthCalendar();
         this.c_UseEndDate = new System.Windows.Forms.CheckBox();
         this.mc_EndDate = new System.Windows.Forms.MonthCalendar();
         this.label5 = new System.Windows.Forms.Label();
         this.dt_StartTime = new System.Windows.Forms.DateTimePicker();
         this.dt_EndTime = new System.Windows.Forms.DateTimePicker();
         this.label6 = new System.Windows.Forms.Label();
         this.b_DefaultShifts = new System.Windows.Forms.Button();
         this.label7 = new System.Windows.Forms.Label();
         this.t_PIN = new System.Windows.Forms.TextBox();
         this.b_Documents = new System.Windows.Forms.Button();
         this.b_Auths = new System.Windows.Forms.Button();
         this.c_PrefTemp = new System.Windows.Forms.CheckBox();
         this.b_NotePad = new System.Windows.Forms.Button();
         this.c_NoTimeClock = new System.Windows.Forms.CheckBox();
         this.SuspendLayout();
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         // 
         // label2
         // 
         resources.ApplyResources(this.label2, "label2");
         this.label2.Name = "label2";
         // 
         // label3
         // 
         resources.ApplyResources(this.label3, "label3");
         this.label3.Name = "label3";
         // 
         // t_Name
         // 
         resources.ApplyResources(this.t_Name, "t_Name");
         this.t_Name.Name = "t_Name";
         // 
         // t_Location
         // 
         resources.ApplyResources(this.t_Location, "t_Location");
         this.t_Location.Name = "t_Location";
         // 
         // t_Comments
         // 
         resources.ApplyResources(this.t_Comments, "t_Comments");
         this.t_Comments.Name = "t_Comments";
         // 
         // b_PayRates
         // 
         resources.ApplyResources(this.b_PayRates, "b_PayRates");
         this.b_PayRates.Name = "b_PayRates";
         this.b_PayRates.Click += new System.EventHandler(this.b_PayRates_Click);
         // 
         // b_Save
         // 
         resources.ApplyResources(this.b_Save, "b_Save");
         this.b_Save.Name = "b_Save";
         this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
         // 
         // b_Cancel
         // 
         resources.ApplyResources(this.b_Cancel, "b_Cancel");
         this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.b_Cancel.Name = "b_Cancel";
         // 
         // b_Shifts
         // 
         resources.ApplyResources(this.b_Shifts, "b_Shifts");
         this.b_Shifts.Name = "b_Shifts";
         this.b_Shifts.Click += new System.EventHandler(this.b_Shifts_Click);
         // 
         // label4
         // 
         resources.ApplyResources(this.label4, "label4");
         this.label4.Name = "label4";
         // 
         // mc_StartDate
         // 
         resources.ApplyResources(this.mc_StartDate, "mc_StartDate");
         this.mc_StartDate.Name = "mc_StartDate";
         this.mc_StartDate.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.mc_StartDate_DateChanged);
         // 
         // c_UseEndDate
         // 
         resources.ApplyResources(this.c_UseEndDate, "c_UseEndDate");
         this.c_UseEndDate.Name = "c_UseEndDate";
         this.c_UseEndDate.CheckedChanged += new System.EventHandler(this.c_UseEndDate_CheckedChanged);
         // 
         // mc_EndDate
         // 
         resources.ApplyResources(this.mc_EndDate, "mc_EndDate");
         this.mc_EndDate.Name = "mc_EndDate";
         this.mc_EndDate.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.mc_EndDate_DateChanged);
         // 
         // label5
         // 
         resources.ApplyResources(this.label5, "label5");
         this.label5.Name = "label5";
         // 
         // dt_StartTime
         // 
         resources.ApplyResources(this.dt_StartTime, "dt_StartTime");
         this.dt_StartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
         this.dt_StartTime.Name = "dt_StartTime";
         this.dt_StartTime.ShowUpDown = true;
         // 
         // dt_EndTime
         // 
         resources.ApplyResources(this.dt_EndTime, "dt_EndTime");
         this.dt_EndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
         this.dt_EndTime.Name = "dt_EndTime";
         this.dt_EndTime.ShowUpDown = true;
         // 
         // label6
         // 
         resources.ApplyResources(this.label6, "label6");
         this.label6.Name = "label6";
         // 
         // b_DefaultShifts
         // 
         resources.ApplyResources(this.b_DefaultShifts, "b_DefaultShifts");
         this.b_DefaultShifts.Name = "b_DefaultShifts";
         this.b_DefaultShifts.Click += new System.EventHandler(this.b_DefaultShifts_Click);
         // 
         // label7
         // 
         resources.ApplyResources(this.label7, "label7");
         this.label7.Name = "label7";
         // 
         // t_PIN
         // 
         resources.ApplyResources(this.t_PIN, "t_PIN");
         this.t_PIN.Name = "t_PIN";
         // 
         // b_Documents
         // 
         resources.ApplyResources(this.b_Documents, "b_Documents");
         this.b_Documents.Name = "b_Documents";
         this.b_Documents.Click += new System.EventHandler(this.b_Documents_Click);
         // 
         // b_Auths
         // 
         resources.ApplyResources(this.b_Auths, "b_Auths");
         this.b_Auths.Name = "b_Auths";
         this.b_Auths.Click += new System.EventHandler(this.b_Auths_Click);
         // 
         // c_PrefTemp
         // 
         resources.ApplyResources(this.c_PrefTemp, "c_PrefTemp");
         this.c_PrefTemp.Name = "c_PrefTemp";
         // 
         // b_NotePad
         // 
         resources.ApplyResources(this.b_NotePad, "b_NotePad");
         this.b_NotePad.Name = "b_NotePad";
         this.b_NotePad.Click += new System.EventHandler(this.b_NotePad_Click);
         // 
         // c_NoTimeClock
         // 
         resources.ApplyResources(this.c_NoTimeClock, "c_NoTimeClock");
         this.c_NoTimeClock.Name = "c_NoTimeClock";
         // 
         // EditPost
         // 
         this.AcceptButton = this.b_Save;
         resources.ApplyResources(this, "$this");
         this.CancelButton = this.b_Cancel;
         this.ControlBox = false;
         this.Controls.Add(this.c_NoTimeClock);
         this.Controls.Add(this.b_NotePad);
         this.Controls.Add(this.c_PrefTemp);
         this.Controls.Add(this.b_Auths);
         this.Controls.Add(this.b_Documents);
         this.Controls.Add(this.t_PIN);
         this.Controls.Add(this.label7);
         this.Controls.Add(this.b_DefaultShifts);
         this.Controls.Add(this.label6);
         this.Controls.Add(this.dt_EndTime);
         this.Controls.Add(this.dt_StartTime);
         this.Controls.Add(this.label5);
         this.Controls.Add(this.mc_EndDate);
         this.Controls.Add(this.c_UseEndDate);
         this.Controls.Add(this.mc_StartDate);
         this.Controls.Add(this.label4);
         this.Controls.Add(this.b_Shifts);
         this.Controls.Add(this.b_Cancel);
         this.Controls.Add(this.b_Save);
         this.Controls.Add(this.b_PayRates);
         this.Controls.Add(this.t_Comments);
         this.Controls.Add(this.t_Location);
         this.Controls.Add(this.t_Name);
         this.Controls.Add(this.label3);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.label1);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.Name = "EditPost";
         this.ShowInTaskbar = false;
         this.ResumeLayout(false);
         this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Saves a new post first so the pay-rate dialog receives a key owned by a post.
		/// </summary>
		private void b_PayRates_Click(object sender, System.EventArgs e)
		{
			if (mPostKey == null)
				DoSave();
			PayRates dlg = new PayRates(mConnMgr, PrimaryKey.EOwner.ePost, mPostKey);
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// For a new post, the default-shift copy (which saves the post if any shift is chosen)
		/// runs before the shift editor opens. The second null check saves the post when no shift
		/// was copied.
		/// </summary>
		private void b_Shifts_Click(object sender, System.EventArgs e)
		{
			if (mPostKey == null)
				CreateDefaultShifts(false);
			if (mPostKey == null)
				DoSave();
			EditShifts dlg = new EditShifts(mConnMgr, PrimaryKey.EOwner.ePost, mPostKey, mWorkingEndDate);
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Returns false after showing a message if validation fails, and leaves the post unsaved.
		/// On success, mPostKey holds the saved key.
		/// </summary>
		protected bool DoSave()
		{
			// A blank PIN or exactly two characters passes: "" and "07" are accepted, "7" and
			// "123" are rejected.
			if (t_PIN.Text.Length > 0 && t_PIN.Text.Length != 2)
			{
				MessageBox.Show(this, "PIN length must be 2 characters or blank.  Do not leave the PIN blank if there is more than one active post.");
				return false;
			}

			if (t_Name.Text.Length == 0)
			{
				MessageBox.Show(this, "Please name this post before saving.");
				return false;
			}

			mLVI.Name = t_Name.Text;
			mLVI.PIN = t_PIN.Text;
			// Options is rebuilt from the two checkboxes alone, so any other flag bits held by the
			// item are not kept.
			mLVI.Options = c_PrefTemp.Checked ? Post.EOptions.ePrefTempAssignments : 0;
			if (c_NoTimeClock.Checked)
				mLVI.Options |= HQ.Post.EOptions.eNoTimeClockRequired;
			mLVI.Location = t_Location.Text;
			mLVI.Comments = t_Comments.Text;
			mLVI.StartDate = mc_StartDate.SelectionStart;
			mLVI.StartTime = dt_StartTime.Value.TimeOfDay;

			// if there's an end date, ensure it's not prior to the beginning of the current week (or the saved value)
			if (c_UseEndDate.Checked)
			{
				// Past end dates are checked against the most recent Sunday. If today is a
				// Wednesday, the loop steps back three days. An end date on or after that Sunday
				// is allowed; an earlier one is allowed only if it equals mOrigEndDate.
				if (mc_EndDate.SelectionStart < DateTime.Today)
				{
					DateTime beginningOfWeek = DateTime.Today;
					while (beginningOfWeek.DayOfWeek != DayOfWeek.Sunday)
						beginningOfWeek = beginningOfWeek.AddDays(-1);
					if (mc_EndDate.SelectionStart < beginningOfWeek)
					{
						if (mOrigEndDate == null || mOrigEndDate.Value != mc_EndDate.SelectionStart)
						{
							MessageBox.Show(this, "You cannot set the end date prior to the beginning of this week.");
							return false;
						}
					}
				}

				mLVI.EndDate = mc_EndDate.SelectionStart;
				mLVI.EndTime = dt_EndTime.Value.TimeOfDay;
			}
			else
				mLVI.HasEndDate = false;
			// The key is read back after Save so that a newly inserted post gets its key here.
			mLVI.Save(mConnMgr, mSiteKey);
			mPostKey = mLVI.Key;

			// Requirements are saved after the post because each one is stored under mPostKey.
			SaveAuthorizations();
			return true;
		}

		/// <summary>
		/// Writes every item in mReqs against this post's key; mPostKey must already be set, which
		/// DoSave ensures.
		/// </summary>
		protected void SaveAuthorizations()
		{
			foreach (HQ.Scheduling.LVI_Requirement item in mReqs)
				item.Save(mConnMgr, PrimaryKey.EOwner.ePost, mPostKey);
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (DoSave())
			{
				// Warns only when this post now has a PIN and another active post at the site was
				// found with none.
				if (mWarnEmptyPostPIN && mLVI.PIN.Length > 0)
					MessageBox.Show(this, "Warning: At least one post has an empty PIN.  You must edit each post and add a PIN or CallCenter may not allow employees to clock-in.", "Empty PIN Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// The end-date calendar and end-time picker are usable only while the end-date box is
		/// checked.
		/// </summary>
		private void c_UseEndDate_CheckedChanged(object sender, System.EventArgs e)
		{
			mc_EndDate.Enabled = c_UseEndDate.Checked;
			dt_EndTime.Enabled = c_UseEndDate.Checked;
		}

		/// <summary>
		/// Keeps the start calendar on one day and pushes the end date forward if it would fall
		/// before the start. For example, choosing a start of the 10th when the end is the 8th
		/// moves the end to the 10th.
		/// </summary>
		private void mc_StartDate_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			if (mc_StartDate.SelectionStart != mc_StartDate.SelectionEnd)
				mc_StartDate.SelectionEnd = mc_StartDate.SelectionStart;
			if (mc_EndDate.SelectionStart < mc_StartDate.SelectionStart)
				mc_EndDate.SelectionStart = mc_StartDate.SelectionStart;
		}

		/// <summary>
		/// The mirror rule: the end calendar stays on one day, and an end before the start pulls
		/// the start back to it.
		/// </summary>
		private void mc_EndDate_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			if (mc_EndDate.SelectionStart != mc_EndDate.SelectionEnd)
				mc_EndDate.SelectionEnd = mc_EndDate.SelectionStart;
			if (mc_StartDate.SelectionStart > mc_EndDate.SelectionStart)
				mc_StartDate.SelectionStart = mc_EndDate.SelectionStart;
		}

		private void b_DefaultShifts_Click(object sender, System.EventArgs e)
		{
			CreateDefaultShifts(true);
		}

		/// <summary>
		/// The documents dialog opens only once the post has a key; a failed save stops here.
		/// </summary>
		private void b_Documents_Click(object sender, System.EventArgs e)
		{
			if (mPostKey == null && !DoSave())
				return;
			Documents documentsDialog = new Documents(mConnMgr, PrimaryKey.EOwner.ePost, mPostKey);
			documentsDialog.ShowDialog(this);
		}

		/// <summary>
		/// Cancelling keeps the current list. Otherwise mReqs is replaced by the dialog's list,
		/// which is saved only by the next successful DoSave.
		/// </summary>
		protected void EditRequirements()
		{
			SiteAuths requirementsDialog = new SiteAuths(mConnMgr, mReqs, mContractKey);
			DialogResult rv = requirementsDialog.ShowDialog(this);
			if (rv == DialogResult.Cancel)
				return;
			mReqs = requirementsDialog.Requirements;
		}

		private void b_Auths_Click(object sender, System.EventArgs e)
		{
			EditRequirements();
		}

		private void b_NotePad_Click(object sender, System.EventArgs e)
		{
			// Opens the notepad for this post by its key with full-control permission.
			HQ.Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.ePost, mPostKey, Sales.Notes.EPerms.eFullControl, true);
		}
	}
}
