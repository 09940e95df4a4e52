/*
 * Lists the academy classes whose status is at most in progress and that the person is not yet a
 * student of, as checkable rows, and collects the checked ones with a comment. The constructor
 * builds the controls before LoadClasses fills the list. On OK the checked rows go into
 * SelectedClasses, and with inEnrollNow set Enroll writes them at once; otherwise the caller
 * passes SelectedClasses and Comments to Enroll later.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using HQ.ActionSys;

namespace HQ.School
{
	/// <summary>
	/// Picks the open academy classes a person is to be enrolled in, with a comment. With
	/// inEnrollNow the enrollment is written on OK; otherwise the caller reads SelectedClasses and
	/// Comments and calls Enroll once the person is saved (EditPerson).
	/// </summary>
	public class EnrollStudent : Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;
		private bool mEnrollNow;
		/// <summary>
		/// Filled only by b_OK_Click, so it stays empty when the dialog is cancelled.
		/// </summary>
		private List<PKListItem> mSelectedClasses = new List<PKListItem>();

		private ListView lv_Classes;
		private TextBox t_Comments;
		private Button b_OK;
		private Button b_Cancel;

		public EnrollStudent(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, bool inEnrollNow)
		{
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			mEnrollNow = inEnrollNow;
			InitializeComponent();
			// LoadClasses adds rows to lv_Classes, so it must run after InitializeComponent has
			// created the list.
			LoadClasses();
		}

		public List<PKListItem> SelectedClasses
		{
			get { return mSelectedClasses; }
		}

		public string Comments
		{
			get { return t_Comments.Text; }
		}

		/// <summary>
		/// Classes still open (up to in progress) that the person is not already a student of.
		/// </summary>
		private void LoadClasses()
		{
			string sql = "SELECT aca_classes.PK_Index, aca_classes.Name, StartDate, EndDate FROM aca_classes"
				+ " WHERE aca_classes.Status<=@Status"
				+ " AND NOT EXISTS (SELECT * FROM aca_students WHERE aca_students.FK_Classes=aca_classes.PK_Index AND aca_students.FK_Employees=@FK_Employees)"
				+ " ORDER BY StartDate, aca_classes.Name";
			Query query = new Query(mConnMgr, sql, "aca_classes", false);
			query.AddInputParameter("@Status", (int)School.EClassStatus.eInProgress);
			// A null key is sent as -1 so the parameter always has a value.
			query.AddInputParameter("@FK_Employees", mEmployeeKey == null ? -1 : mEmployeeKey.Index);
			DataTable table = query.Run();
			query.Close();

			foreach (DataRow row in table.Rows)
			{
				string[] items =
				{
					row["Name"] as string,
					((DateTime)row["StartDate"]).ToShortDateString(),
					((DateTime)row["EndDate"]).ToShortDateString()
				};
				// Enroll later reads each item's Key as the class key and its Text for the history
				// entry.
				lv_Classes.Items.Add(new PKListItem(row, items));
			}
		}

		/// <summary>
		/// Adds the person to each class as an active student, with an enrollment event and a
		/// history entry per class.
		/// </summary>
		public static void Enroll(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, string inComments, List<PKListItem> inClasses)
		{
			string sql = "INSERT aca_students SET FK_Classes=@FK_Classes, FK_Employees=@FK_Employees, Comments=@Comments, Status=@Status";
			NonQuery insert = new NonQuery(inConnMgr);
			foreach (PKListItem item in inClasses)
			{
				// Reset with the SQL before each class so one NonQuery serves every insert.
				insert.Reset(sql);
				insert.AddInputParameter("@FK_Classes", item.Key);
				insert.AddInputParameter("@FK_Employees", inEmployeeKey);
				insert.AddInputParameter("@Comments", inComments);
				insert.AddInputParameter("@Status", (int)School.EStudentStatus.eActive);
				// Run returns the new student row's key, which the enrollment event below is
				// attached to.
				PrimaryKey studentKey = insert.Run("aca_students");

				Event enrolled = new Event(School.EStudentEvents.eStudentEnrolled, studentKey);
				enrolled.SetForeignKey(item.Key, PrimaryKey.EOwner.eClass);
				enrolled.Comments = inComments;
				enrolled.Save(inConnMgr);
				Employee.AddHistoryEntry(inEmployeeKey, inConnMgr, Employee.EEvents.eOther, SchoolLocalization.s_StudentEnrolled, item.Text);
			}
			insert.Close();
		}

		private void b_OK_Click(object sender, EventArgs e)
		{
			// Cleared first because OK can be pressed again after the empty-selection message,
			// which would otherwise add the same items twice.
			mSelectedClasses.Clear();
			foreach (PKListItem item in lv_Classes.CheckedItems)
				mSelectedClasses.Add(item);
			// With nothing checked, the dialog stays open and no DialogResult is set.
			if (mSelectedClasses.Count == 0)
			{
				MessageBox.Show(this, "Please check the classes to enroll in.", Text);
				return;
			}
			// Enroll runs before DialogResult is set, so if it throws, the dialog is not closed as
			// OK.
			if (mEnrollNow)
				Enroll(mConnMgr, mEmployeeKey, t_Comments.Text, mSelectedClasses);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			lv_Classes = new ListView();
			t_Comments = new TextBox();
			b_OK = new Button();
			b_Cancel = new Button();
			Label label1 = new Label();
			SuspendLayout();

			lv_Classes.CheckBoxes = true;
			lv_Classes.View = View.Details;
			lv_Classes.FullRowSelect = true;
			lv_Classes.Location = new Point(12, 12);
			lv_Classes.Size = new Size(460, 220);
			lv_Classes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lv_Classes.Columns.Add("Class", 240);
			lv_Classes.Columns.Add("Start", 100);
			lv_Classes.Columns.Add("End", 100);
			lv_Classes.Name = "lv_Classes";

			label1.Text = "Comments:";
			label1.AutoSize = true;
			label1.Location = new Point(12, 242);
			label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

			t_Comments.Multiline = true;
			t_Comments.Location = new Point(12, 260);
			t_Comments.Size = new Size(460, 50);
			t_Comments.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t_Comments.Name = "t_Comments";

			b_OK.Text = "Enroll";
			b_OK.Location = new Point(316, 320);
			b_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			b_OK.Name = "b_OK";
			b_OK.Click += b_OK_Click;

			b_Cancel.Text = "Cancel";
			b_Cancel.DialogResult = DialogResult.Cancel;
			b_Cancel.Location = new Point(397, 320);
			b_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			b_Cancel.Name = "b_Cancel";

			AcceptButton = b_OK;
			CancelButton = b_Cancel;
			ClientSize = new Size(484, 355);
			Controls.Add(lv_Classes);
			Controls.Add(label1);
			Controls.Add(t_Comments);
			Controls.Add(b_OK);
			Controls.Add(b_Cancel);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			Name = "EnrollStudent";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Enroll in Classes";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
