/*
 * Shows one employee's application for review in a window. It loads name, SSN, birth date, gender
 * and race from the employees table into editable controls, puts job history in one list, and puts
 * licenses, skills and class enrollments in a second list. A static list of open windows lets
 * ShowReviewAppWindow reuse the window already open for a key, and the FormClosed handler takes
 * each window off that list. Change handlers attached after loading set a dirty flag, and DoSave
 * writes the edited fields back only when that flag is set. The edit, document, enroll, print and
 * save buttons all call DoSave before acting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace HQ
{
	public class ReviewApp: Form
	{
		/// <summary>
		/// Registry of open review windows, shared by all instances and created on first use;
		/// windows are added after Show and removed when they close.
		/// </summary>
		private static List<ReviewApp>	sReviewAppWindows;

		protected ConnMgr		mConnMgr;
		protected MainForm		mMainForm;
		protected PrimaryKey	mEmployeeKey;
		/// <summary>
		/// Set by SetDirty, cleared at the end of LoadData and after a successful DoSave.
		/// </summary>
		protected bool			mDirty;
		/// <summary>
		/// Read only by SetupUI to build the status label; filled from the employees row in
		/// LoadData.
		/// </summary>
		protected Employee.EStatus		mStatus;
		protected Employee.EClassification	mClassification;
		private IContainer components;
		private Label label1;
		private TextBox t_FName;
		private TextBox t_LName;
		private Label label2;
		private TextBox t_SSN;
		private Label label3;
		private Button b_EditPerson;
		private Button b_EditEmployee;
		private Label l_DOB;
		private DateTimePicker dt_DOB;
		private ComboBox cb_Gender;
		private Label label5;
		private ComboBox cb_Race;
		private Label label6;
		private Button b_Save;
		private Button b_Cancel;
		private Label label7;
		private ListView lv_JobHist;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private ColumnHeader columnHeader5;
		private Button b_Enroll;
		private Button b_AckForm;
		private Button b_Schedule;
		private Button b_ClassInfo;
		private Button b_Docs;
		private Label label8;
		private Label l_Status;
		private Button b_AAP;
		private ListView lv_Items;
		private ColumnHeader columnHeader6;
		private ColumnHeader columnHeader7;
		private ColumnHeader columnHeader8;
		private ColumnHeader columnHeader9;
		private Label label9;
		private Button b_Checklist;
		private Button b_CheckForErrors;
		private ImageList imageList1;

		/// <summary>
		/// Returns the open window for the key, brought to the front, or builds and shows a new
		/// one, which has already loaded its data in its constructor.
		/// </summary>
		public static ReviewApp ShowReviewAppWindow(ConnMgr inConnMgr,PrimaryKey inEmployeeKey,MainForm inMainForm)
		{
			if (sReviewAppWindows == null)
			{
				sReviewAppWindows = new List<ReviewApp>();
			}

			foreach (ReviewApp ra in sReviewAppWindows)
			{
				// Reuse depends on how the == operator behaves for PrimaryKey.
				if (inEmployeeKey == ra.EmployeeKey)
				{
					ra.BringToFront();
					return ra;
				}
			}

			ReviewApp	newRA = new ReviewApp(inConnMgr,inEmployeeKey,inMainForm);

			newRA.Show();
			sReviewAppWindows.Add(newRA);

			return newRA;
		}

		private static void Remove(ReviewApp inRA)
		{
			if (sReviewAppWindows == null)
			{
				return;
			}

			sReviewAppWindows.Remove(inRA);
		}

		/// <summary>
		/// Private so that windows are created only through ShowReviewAppWindow. The race list must
		/// be filled before LoadData so the stored race can be selected. The dirty handlers are
		/// attached after loading so that filling the controls does not mark the record as changed.
		/// </summary>
		private ReviewApp(ConnMgr inConnMgr,PrimaryKey inEmployeeKey,MainForm inMainForm)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mMainForm = inMainForm;
			mEmployeeKey = inEmployeeKey;

			LoadRaceMenu();
			LoadData();

			// Silent mode only sets the button icon and shows no message box.
			CheckForErrors(true);

			this.t_FName.TextChanged += new EventHandler(SetDirty);
			this.t_LName.TextChanged += new EventHandler(SetDirty);
			this.t_SSN.TextChanged += new EventHandler(SetDirty);
			this.dt_DOB.ValueChanged += new EventHandler(SetDirty);
			this.cb_Gender.SelectedIndexChanged += new EventHandler(SetDirty);
			this.cb_Race.SelectedIndexChanged += new EventHandler(SetDirty);
		}

		/// <summary>
		/// Runs one query with three correlated counts. An email counts only if its address is
		/// non-empty, and a phone counts only if Valid&gt;0 and its number is non-empty. Each zero
		/// count adds a line to the report. If no employee row is found, the method returns and the
		/// icon is left unchanged.
		/// </summary>
		private void CheckForErrors(bool inSilent)
		{
			string		cmdStr =
				"SELECT " +
				"(SELECT COUNT(*) FROM addresses WHERE FK_Employees=employees.PK_Index) AS AddrCount," +
				"(SELECT COUNT(*) FROM emails WHERE FK_Employees=employees.PK_Index AND LENGTH(emails.Address)>0) AS EmailCount," +
				"(SELECT COUNT(*) FROM phonenums WHERE FK_Employees=employees.PK_Index AND phonenums.Valid>0 AND LENGTH(phonenums.Number)>0) AS PhoneCount" +
				" FROM employees WHERE " + PrimaryKey.WhereClause;
			Query		q = new Query(mConnMgr,cmdStr,"employees");

			mEmployeeKey.AddWhereParms(q);
			DataTable	t = q.Run();

			q.Close();

			if (t.Rows.Count == 0)
			{
				return;
			}

			DataRow			row = t.Rows[0];
			bool			errors = false;
			StringBuilder	errStr = new StringBuilder();

			// Each count is unboxed as long, so the provider must return a 64-bit integer for
			// COUNT(*).
			if ((long)row["AddrCount"] == 0)
			{
				errors = true;
				errStr.Append("No addresses found\r\n");
			}
			if ((long)row["PhoneCount"] == 0)
			{
				errors = true;
				errStr.Append("No valid phone numbers found\r\n");
			}
			if ((long)row["EmailCount"] == 0)
			{
				errors = true;
				errStr.Append("No valid email addresses found\r\n");
			}

			if (!errors)
			{
				// Index 1 is the image keyed "search.png" and index 0 is "alert.png" in
				// imageList1.
				this.b_CheckForErrors.ImageIndex = 1;
				if (!inSilent)
				{
					MessageBox.Show(this,"No errors found.","Check for Errors");
				}
			}
			else
			{
				this.b_CheckForErrors.ImageIndex = 0;
				if (!inSilent)
				{
					string	msg = string.Format("The following errors were found for this person:\r\n\r\n{0}",errStr.ToString());

					MessageBox.Show(this,msg,"Check for Errors");
				}
			}
		}

		private void SetDirty(object sender,EventArgs e)
		{
			mDirty = true;
		}

		/// <summary>
		/// Adds one item per race that is not deprecated, sorted by Descr, and wraps the whole row.
		/// The combo is not cleared first, and only the constructor calls this method.
		/// </summary>
		private void LoadRaceMenu()
		{
			string		cmdStr = "SELECT * FROM race WHERE Deprecated=@Deprecated ORDER BY Descr";
			Query		q = new Query(mConnMgr,cmdStr,"race");

			q.AddInputParameter("@Deprecated",false);

			DataTable	t = q.Run();

			q.Close();

			foreach (DataRow raceData in t.Rows)
			{
				PKListItem	newItem = new PKListItem(raceData,raceData["Descr"] as string);

				this.cb_Race.Items.Add(newItem);
			}
		}

		public PrimaryKey EmployeeKey
		{
			get
			{
				return mEmployeeKey;
			}
		}

		/// <summary>
		/// Needs exactly one matching employee row; otherwise it returns and leaves the controls
		/// and lists as they were. It ends by clearing mDirty, because setting the controls fires
		/// the change handlers once they are attached.
		/// </summary>
		private void LoadData()
		{
			string		cmdStr =
				"SELECT FirstName, LastName, DOB, SSN, Race, Gender, AppDate, Status, Classification FROM employees WHERE " +
				PrimaryKey.WhereClause;
			Query		q = new Query(mConnMgr,cmdStr,"employees");

			mEmployeeKey.AddWhereParms(q);

			DataTable	t = q.Run();

			q.Close();

			if (t.Rows.Count != 1)
			{
				return;
			}

			DataRow		tableData = t.Rows[0];

			// Status and Classification are stored as integers and are cast to the enums through
			// long.
			mStatus = (Employee.EStatus)(long)tableData["Status"];
			mClassification = (Employee.EClassification)(long)tableData["Classification"];

			this.t_FName.Text = tableData["FirstName"] as string;
			this.t_LName.Text = tableData["LastName"] as string;
			// Shown formatted here; DoSave writes SSNFilter.Strip of the text, so the two must
			// agree.
			this.t_SSN.Text = SSNFilter.Format(tableData["SSN"] as string);

			// A null DOB unchecks the picker, and DoSave writes null while the picker is
			// unchecked.
			if (!tableData.IsNull("DOB"))
			{
				this.dt_DOB.Value = (DateTime)tableData["DOB"];
				this.dt_DOB.Checked = true;
			}
			else
			{
				this.dt_DOB.Checked = false;
			}

			if (!tableData.IsNull("Gender"))
			{
				// A first letter of 'M' selects item 0 and any other letter selects item 1. DoSave
				// writes back the first character of the selected item's text.
				if ((tableData["Gender"] as string)[0] == 'M')
				{
					this.cb_Gender.SelectedIndex = 0;
				}
				else
				{
					this.cb_Gender.SelectedIndex = 1;
				}
			}

			if (!tableData.IsNull("Race"))
			{
				// The lookup key is built with owner eUnknown and matched with == against each
				// item's Key. If nothing matches, the race selection is left as it was.
				PrimaryKey		raceKey = new PrimaryKey(Convert.ToInt64(tableData["Race"]),PrimaryKey.EOwner.eUnknown);

				foreach (PKListItem raceItem in this.cb_Race.Items)
				{
					if (raceItem.Key == raceKey)
					{
						this.cb_Race.SelectedItem = raceItem;
						break;
					}
				}
			}

			// Called directly because assigning an unchanged Value or changing only Checked does
			// not raise ValueChanged.
			ValidateDOB();

			LoadJobHistory();
			// Licenses, skills and classes are appended to lv_Items in that order, each group
			// sorted by its own query.
			LoadLicenses();
			LoadSkills();
			LoadClasses();

			SetupUI();

			mDirty = false;
		}

		/// <summary>
		/// Clears the list and then adds one row per job, oldest start date first. A null date
		/// shows as an empty cell.
		/// </summary>
		private void LoadJobHistory()
		{
			this.lv_JobHist.Items.Clear();

			string		cmdStr = "SELECT PK_Index, Employer, Title, StartDate, EndDate, ReasonLeaving FROM app_jobhistory WHERE FK_Employees=@FK_Employees ORDER BY StartDate";
			Query		q = new Query(mConnMgr,cmdStr,"app_jobhistory");

			q.AddInputParameter("@FK_Employees",mEmployeeKey);

			DataTable	t = q.Run();

			q.Close();

			foreach (DataRow jhRow in t.Rows)
			{
				string[] subStrs =
				{
					jhRow["Employer"] as string,
					jhRow["Title"] as string,
					jhRow.IsNull("StartDate") ? "" : ((DateTime)jhRow["StartDate"]).ToShortDateString(),
					jhRow.IsNull("EndDate") ? "" : ((DateTime)jhRow["EndDate"]).ToShortDateString(),
					jhRow["ReasonLeaving"] as string
				};
				PKListItem		newJHItem = new PKListItem(jhRow,subStrs);

				this.lv_JobHist.Items.Add(newJHItem);
			}
		}

		/// <summary>
		/// The last column reads Valid through Query.ExtractBool with a default of false, so a
		/// missing value shows as "Invalid".
		/// </summary>
		private void LoadLicenses()
		{
			string		cmdStr = "SELECT licenses.PK_Index, Exp, Descr, Valid FROM licenses INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index WHERE FK_Employees=@FK_Employees ORDER BY Descr";
			Query		q = new Query(mConnMgr,cmdStr,"licenses");

			q.AddInputParameter("@FK_Employees",mEmployeeKey);

			DataTable	t = q.Run();

			q.Close();

			foreach (DataRow rowData in t.Rows)
			{
				string[] subItems =
				{
					rowData["Descr"] as string,
					"License",
					rowData.IsNull("Exp") ? "" : ((DateTime)rowData["Exp"]).ToShortDateString(),
					Query.ExtractBool(rowData,"Valid",false) ? "Valid" : "Invalid"
				};
				PKListItem		newItem = new PKListItem(rowData,subItems);

				this.lv_Items.Items.Add(newItem);
			}
		}

		/// <summary>
		/// Skills have no validity column, so the fourth cell is empty.
		/// </summary>
		private void LoadSkills()
		{
			string		cmdStr = "SELECT skills.PK_Index, Exp, Descr, Valid FROM skills INNER JOIN skilltypes ON skills.FK_SkillTypes=skilltypes.PK_Index WHERE FK_Employees=@FK_Employees ORDER BY Descr";
			Query		q = new Query(mConnMgr,cmdStr,"skills");

			q.AddInputParameter("@FK_Employees",mEmployeeKey);

			DataTable	t = q.Run();

			q.Close();

			foreach (DataRow rowData in t.Rows)
			{
				string[] subItems =
				{
					rowData["Descr"] as string,
					"Skill",
					rowData.IsNull("Exp") ? "" : ((DateTime)rowData["Exp"]).ToShortDateString(),
					""
				};
				PKListItem		newItem = new PKListItem(rowData,subItems);

				this.lv_Items.Items.Add(newItem);
			}
		}

		/// <summary>
		/// The student status integer is cast to EStudentStatus and shown as text through
		/// School.Status.
		/// </summary>
		private void LoadClasses()
		{
			string		cmdStr = "SELECT aca_students.PK_Index, aca_students.Status,aca_classtypes.Name, aca_classes.StartDate FROM aca_students INNER JOIN aca_classes ON aca_students.FK_Classes=aca_classes.PK_Index INNER JOIN aca_classtypes ON aca_classes.FK_ClassTypes=aca_classtypes.PK_Index WHERE aca_students.FK_Employees=@FK_Employees ORDER BY aca_classes.StartDate";
			Query		q = new Query(mConnMgr,cmdStr,"aca_students");

			q.AddInputParameter("@FK_Employees",mEmployeeKey);

			DataTable	t = q.Run();

			q.Close();

			foreach (DataRow jhRow in t.Rows)
			{
				School.School.EStudentStatus	status = (School.School.EStudentStatus)(long)jhRow["Status"];

				string[] subStrs =
				{
					jhRow["Name"] as string,
					"Class",
					jhRow.IsNull("StartDate") ? "" : ((DateTime)jhRow["StartDate"]).ToShortDateString(),
					School.School.Status(status)
				};
				PKListItem		newItem = new PKListItem(jhRow,subStrs);

				this.lv_Items.Items.Add(newItem);
			}
		}

		private void SetupUI()
		{
			// For example, a status text followed by a space and then the classification text.
			string		statusStr = Employee.Status(mClassification,mStatus) + " " + Employee.Classification(mClassification);

			this.l_Status.Text = statusStr;
		}

		/// <summary>
		/// Takes the window off the registry so that the next request for this employee opens a new
		/// window.
		/// </summary>
		private void ReviewApp_FormClosed(object sender,FormClosedEventArgs e)
		{
			Remove(this);
		}

		/// <summary>
		/// Saves first so the dialog reads current data, then reloads every field and list unless
		/// the dialog was cancelled.
		/// </summary>
		private void b_EditPerson_Click(object sender,EventArgs e)
		{
			DoSave();

			EditPerson	editPersonDlg = new EditPerson(mConnMgr,mEmployeeKey);
			DialogResult	dr = editPersonDlg.ShowDialog(this);

			if (dr == DialogResult.Cancel)
			{
				return;
			}

			LoadData();
		}

		/// <summary>
		/// The employee editor is a separate window, so nothing is reloaded here.
		/// </summary>
		private void b_EditEmployee_Click(object sender,EventArgs e)
		{
			DoSave();

			EditEmployee.GetWindow(mEmployeeKey,mConnMgr,mMainForm);
		}

		private void b_Docs_Click(object sender,EventArgs e)
		{
			DoSave();

			Documents	docDlg = new Documents(mConnMgr,PrimaryKey.EOwner.eEmployee,mEmployeeKey);

			docDlg.ShowDialog(this);
		}

		private void b_Enroll_Click(object sender,EventArgs e)
		{
			DoSave();

			HQ.School.EnrollStudent		enrollDlg = new HQ.School.EnrollStudent(mConnMgr,mEmployeeKey,true);
			DialogResult	dr = enrollDlg.ShowDialog(this);

			if (dr == DialogResult.Cancel)
			{
				return;
			}

			LoadData();
		}

		private void b_AckForm_Click(object sender,EventArgs e)
		{
			DoSave();

			Employee.PrintApplicantAcknowledgment(mConnMgr,mEmployeeKey);
		}

		private void b_Schedule_Click(object sender,EventArgs e)
		{
			DoSave();

			Employee.PrintSchedule(mConnMgr,mEmployeeKey);
		}

		private void b_ClassInfo_Click(object sender,EventArgs e)
		{
			DoSave();

			School.School.PrintClassEnrollment(mConnMgr,mEmployeeKey);
		}

		private void b_AAP_Click(object sender,EventArgs e)
		{
			DoSave();

			AAPData		aapDlg = new AAPData(mConnMgr,mEmployeeKey);
			DialogResult	dr = aapDlg.ShowDialog(this);

			if (dr == DialogResult.Cancel)
			{
				return;
			}

			LoadData();
		}

		/// <summary>
		/// Closes without calling DoSave, so unsaved edits are dropped.
		/// </summary>
		private void b_Cancel_Click(object sender,EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Does nothing unless a field has changed. Every field is written, each nullable one as a
		/// typed null when it is empty.
		/// </summary>
		private void DoSave()
		{
			if (!mDirty)
			{
				return;
			}

			PKListItem	raceItem = (PKListItem)this.cb_Race.SelectedItem;
			string		cmdStr = "UPDATE employees SET FirstName=@FirstName, LastName=@LastName, SSN=@SSN, DOB=@DOB, Race=@Race, Gender=@Gender WHERE " +
				PrimaryKey.WhereClause;
			NonQuery	nq = new NonQuery(mConnMgr,cmdStr);
			
			mEmployeeKey.AddWhereParms(nq);
			nq.AddInputParameter("@FirstName",this.t_FName.Text);
			nq.AddInputParameter("@LastName",this.t_LName.Text);
			nq.AddInputParameter("@SSN",SSNFilter.Strip(this.t_SSN.Text));
			if (this.dt_DOB.Checked)
			{
				nq.AddInputParameter("@DOB",this.dt_DOB.Value);
			}
			else
			{
				// The (PrimaryKey) cast picks one AddInputParameter overload for the null value.
				nq.AddInputParameter("@DOB",(PrimaryKey)null);
			}
			if ((raceItem != null) && (raceItem.Key != null))
			{
				nq.AddInputParameter("@Race",raceItem.Key);
			}
			else
			{
				nq.AddInputParameter("@Race",(PrimaryKey)null);
			}
			if (this.cb_Gender.SelectedIndex >= 0)
			{
				nq.AddInputParameter("@Gender",this.cb_Gender.Text[0]);
			}
			else
			{
				nq.AddInputParameter("@Gender",(PrimaryKey)null);
			}

			nq.Run();
			nq.Close();

			// Cleared only after Run returns, so if the update throws, the flag stays set.
			mDirty = false;
		}

		/// <summary>
		/// Saves, then asks ChangeAppStatus whether to change the status. If that returns false,
		/// the window stays open; otherwise it closes with OK.
		/// </summary>
		private void b_Save_Click(object sender,EventArgs e)
		{
			DoSave();

			if (!ChangeAppStatus.AskToChangeStatus(mConnMgr,mEmployeeKey))
			{
				return;
			}

			this.DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Opens the checklist without calling DoSave first.
		/// </summary>
		private void b_Checklist_Click(object sender,EventArgs e)
		{
			EmploymentChecklist.Open(mConnMgr,mEmployeeKey);
		}

		/// <summary>
		/// Turns the label red when no date is set or the person is younger than 17*365.25 =
		/// 6209.25 days; otherwise black. For example, a date 6000 days ago is red and one 6300
		/// days ago is black.
		/// </summary>
		private void ValidateDOB()
		{
			if (dt_DOB.Checked)
			{
				this.l_DOB.ForeColor = Color.Black;
				if (DateTime.Today.Subtract(this.dt_DOB.Value).TotalDays < (17*365.25))
				{
					this.l_DOB.ForeColor = Color.Red;
				}
			}
			else
			{
				this.l_DOB.ForeColor = Color.Red;
			}
		}

		private void dt_DOB_ValueChanged(object sender,EventArgs e)
		{
			ValidateDOB();
		}

		/// <summary>
		/// Same check as at load, but shows the result in a message box.
		/// </summary>
		private void b_CheckForErrors_Click(object sender,EventArgs e)
		{
			CheckForErrors(false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components holds the image list, so it is disposed with the form.
			if( disposing && (components != null) )
			{
				components.Dispose();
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
			this.components = new Container();
			var resources = new ComponentResourceManager(typeof(ReviewApp));
			this.label1 = new Label();
			this.t_FName = new TextBox();
			this.t_LName = new TextBox();
			this.label2 = new Label();
			this.t_SSN = new TextBox();
			this.label3 = new Label();
			this.b_EditPerson = new Button();
			this.b_EditEmployee = new Button();
			this.l_DOB = new Label();
			this.dt_DOB = new DateTimePicker();
			this.cb_Gender = new ComboBox();
			this.label5 = new Label();
			this.cb_Race = new ComboBox();
			this.label6 = new Label();
			this.b_Save = new Button();
			this.b_Cancel = new Button();
			this.label7 = new Label();
			this.lv_JobHist = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.columnHeader2 = new ColumnHeader();
			this.columnHeader3 = new ColumnHeader();
			this.columnHeader4 = new ColumnHeader();
			this.columnHeader5 = new ColumnHeader();
			this.b_Enroll = new Button();
			this.b_AckForm = new Button();
			this.b_Schedule = new Button();
			this.b_ClassInfo = new Button();
			this.b_Docs = new Button();
			this.label8 = new Label();
			this.l_Status = new Label();
			this.b_AAP = new Button();
			this.lv_Items = new ListView();
			this.columnHeader6 = new ColumnHeader();
			this.columnHeader7 = new ColumnHeader();
			this.columnHeader8 = new ColumnHeader();
			this.columnHeader9 = new ColumnHeader();
			this.label9 = new Label();
			this.b_Checklist = new Button();
			this.b_CheckForErrors = new Button();
			this.imageList1 = new ImageList(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1,"label1");
			this.label1.Name = "label1";
			// 
			// t_FName
			// 
			resources.ApplyResources(this.t_FName,"t_FName");
			this.t_FName.Name = "t_FName";
			// 
			// t_LName
			// 
			resources.ApplyResources(this.t_LName,"t_LName");
			this.t_LName.Name = "t_LName";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2,"label2");
			this.label2.Name = "label2";
			// 
			// t_SSN
			// 
			resources.ApplyResources(this.t_SSN,"t_SSN");
			this.t_SSN.Name = "t_SSN";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3,"label3");
			this.label3.Name = "label3";
			// 
			// b_EditPerson
			// 
			resources.ApplyResources(this.b_EditPerson,"b_EditPerson");
			this.b_EditPerson.Name = "b_EditPerson";
			this.b_EditPerson.UseVisualStyleBackColor = true;
			this.b_EditPerson.Click += this.b_EditPerson_Click;
			// 
			// b_EditEmployee
			// 
			resources.ApplyResources(this.b_EditEmployee,"b_EditEmployee");
			this.b_EditEmployee.Name = "b_EditEmployee";
			this.b_EditEmployee.UseVisualStyleBackColor = true;
			this.b_EditEmployee.Click += this.b_EditEmployee_Click;
			// 
			// l_DOB
			// 
			resources.ApplyResources(this.l_DOB,"l_DOB");
			this.l_DOB.Name = "l_DOB";
			// 
			// dt_DOB
			// 
			resources.ApplyResources(this.dt_DOB,"dt_DOB");
			this.dt_DOB.Format = DateTimePickerFormat.Short;
			this.dt_DOB.Name = "dt_DOB";
			this.dt_DOB.ShowCheckBox = true;
			this.dt_DOB.ValueChanged += this.dt_DOB_ValueChanged;
			// 
			// cb_Gender
			// 
			resources.ApplyResources(this.cb_Gender,"cb_Gender");
			this.cb_Gender.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_Gender.FormattingEnabled = true;
			this.cb_Gender.Items.AddRange(new object[] {
						resources.GetString("cb_Gender.Items"),
						resources.GetString("cb_Gender.Items1")});
			this.cb_Gender.Name = "cb_Gender";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5,"label5");
			this.label5.Name = "label5";
			// 
			// cb_Race
			// 
			resources.ApplyResources(this.cb_Race,"cb_Race");
			this.cb_Race.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_Race.FormattingEnabled = true;
			this.cb_Race.Name = "cb_Race";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6,"label6");
			this.label6.Name = "label6";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save,"b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += this.b_Save_Click;
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel,"b_Cancel");
			this.b_Cancel.DialogResult = DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			this.b_Cancel.Click += this.b_Cancel_Click;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7,"label7");
			this.label7.Name = "label7";
			// 
			// lv_JobHist
			// 
			resources.ApplyResources(this.lv_JobHist,"lv_JobHist");
			this.lv_JobHist.Columns.AddRange(new ColumnHeader[] {
						this.columnHeader1,
						this.columnHeader2,
						this.columnHeader3,
						this.columnHeader4,
						this.columnHeader5});
			this.lv_JobHist.FullRowSelect = true;
			this.lv_JobHist.Name = "lv_JobHist";
			this.lv_JobHist.UseCompatibleStateImageBehavior = false;
			this.lv_JobHist.View = View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1,"columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2,"columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3,"columnHeader3");
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4,"columnHeader4");
			// 
			// columnHeader5
			// 
			resources.ApplyResources(this.columnHeader5,"columnHeader5");
			// 
			// b_Enroll
			// 
			resources.ApplyResources(this.b_Enroll,"b_Enroll");
			this.b_Enroll.Name = "b_Enroll";
			this.b_Enroll.UseVisualStyleBackColor = true;
			this.b_Enroll.Click += this.b_Enroll_Click;
			// 
			// b_AckForm
			// 
			resources.ApplyResources(this.b_AckForm,"b_AckForm");
			this.b_AckForm.Name = "b_AckForm";
			this.b_AckForm.UseVisualStyleBackColor = true;
			this.b_AckForm.Click += this.b_AckForm_Click;
			// 
			// b_Schedule
			// 
			resources.ApplyResources(this.b_Schedule,"b_Schedule");
			this.b_Schedule.Name = "b_Schedule";
			this.b_Schedule.UseVisualStyleBackColor = true;
			this.b_Schedule.Click += this.b_Schedule_Click;
			// 
			// b_ClassInfo
			// 
			resources.ApplyResources(this.b_ClassInfo,"b_ClassInfo");
			this.b_ClassInfo.Name = "b_ClassInfo";
			this.b_ClassInfo.UseVisualStyleBackColor = true;
			this.b_ClassInfo.Click += this.b_ClassInfo_Click;
			// 
			// b_Docs
			// 
			resources.ApplyResources(this.b_Docs,"b_Docs");
			this.b_Docs.Name = "b_Docs";
			this.b_Docs.UseVisualStyleBackColor = true;
			this.b_Docs.Click += this.b_Docs_Click;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8,"label8");
			this.label8.Name = "label8";
			// 
			// l_Status
			// 
			resources.ApplyResources(this.l_Status,"l_Status");
			this.l_Status.Name = "l_Status";
			// 
			// b_AAP
			// 
			resources.ApplyResources(this.b_AAP,"b_AAP");
			this.b_AAP.Name = "b_AAP";
			this.b_AAP.UseVisualStyleBackColor = true;
			this.b_AAP.Click += this.b_AAP_Click;
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items,"lv_Items");
			this.lv_Items.Columns.AddRange(new ColumnHeader[] {
						this.columnHeader6,
						this.columnHeader7,
						this.columnHeader8,
						this.columnHeader9});
			this.lv_Items.FullRowSelect = true;
			this.lv_Items.Name = "lv_Items";
			this.lv_Items.UseCompatibleStateImageBehavior = false;
			this.lv_Items.View = View.Details;
			// 
			// columnHeader6
			// 
			resources.ApplyResources(this.columnHeader6,"columnHeader6");
			// 
			// columnHeader7
			// 
			resources.ApplyResources(this.columnHeader7,"columnHeader7");
			// 
			// columnHeader8
			// 
			resources.ApplyResources(this.columnHeader8,"columnHeader8");
			// 
			// columnHeader9
			// 
			resources.ApplyResources(this.columnHeader9,"columnHeader9");
			// 
			// label9
			// 
			resources.ApplyResources(this.label9,"label9");
			this.label9.Name = "label9";
			this.label9.UseMnemonic = false;
			// 
			// b_Checklist
			// 
			resources.ApplyResources(this.b_Checklist,"b_Checklist");
			this.b_Checklist.Name = "b_Checklist";
			this.b_Checklist.UseVisualStyleBackColor = true;
			this.b_Checklist.Click += this.b_Checklist_Click;
			// 
			// b_CheckForErrors
			// 
			resources.ApplyResources(this.b_CheckForErrors,"b_CheckForErrors");
			this.b_CheckForErrors.ImageList = this.imageList1;
			this.b_CheckForErrors.Name = "b_CheckForErrors";
			this.b_CheckForErrors.UseVisualStyleBackColor = true;
			this.b_CheckForErrors.Click += this.b_CheckForErrors_Click;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = ColorDepth.Depth8Bit;
			this.imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
			this.imageList1.TransparentColor = Color.Transparent;
			this.imageList1.Images.SetKeyName(0,"alert.png");
			this.imageList1.Images.SetKeyName(1,"search.png");
			// 
			// ReviewApp
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this,"$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.Controls.Add(this.b_CheckForErrors);
			this.Controls.Add(this.b_Checklist);
			this.Controls.Add(this.lv_Items);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.b_AAP);
			this.Controls.Add(this.l_Status);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.b_Docs);
			this.Controls.Add(this.b_ClassInfo);
			this.Controls.Add(this.b_Schedule);
			this.Controls.Add(this.b_AckForm);
			this.Controls.Add(this.b_Enroll);
			this.Controls.Add(this.lv_JobHist);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.cb_Race);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cb_Gender);
			this.Controls.Add(this.dt_DOB);
			this.Controls.Add(this.l_DOB);
			this.Controls.Add(this.b_EditEmployee);
			this.Controls.Add(this.b_EditPerson);
			this.Controls.Add(this.t_SSN);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.t_LName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_FName);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "ReviewApp";
			this.ShowIcon = false;
			this.FormClosed += new FormClosedEventHandler(this.ReviewApp_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
