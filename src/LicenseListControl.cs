/*
 * Edits one license record as a row of a list: two number fields, a license type, an optional
 * expiry date and a valid flag. One constructor builds a blank record whose type is picked from a
 * combo box bound to every row of licensetypes. The other loads an existing row and shows its type
 * as a single fixed entry. UpdateLabels reads the current type's field captions and length limits,
 * and mFilter applies those limits to tb_Num1. The base class saves the record through
 * GetSQLForSave and Setup, and Inserted then may add a testexaminers row for an employee.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;

namespace HQ
{
	public class LicenseListControl : ItemBaseForm
	{
		private Button b_Delete;
		private Label label11;
		private CheckBox c_Valid;
		private ComboBox cb_Type;
		private DateTimePicker dt_Exp;
		private TextBox tb_Num2;
		private TextBox tb_Num1;
		private Button b_Image;
		private Label l_Expiration;
		private Label l_Num1;
		private Label l_Num2;

		private Panel panel1;
		private PictureBox pb_EmpIcon3;

		private PrimaryKey mLicenseType;
		private ConnMgr mConnMgr;
		private LimitingFilter mFilter;

		public LicenseListControl(ConnMgr inConnMgr, bool inAllowDelete)
		{
			InitializeComponent();
			// The filter starts with -1 limits; UpdateLabels sets the real ones once a license
			// type is known.
			mFilter = new LimitingFilter(tb_Num1, -1, -1);

			MainForm.SetupEditMenu(this);
			mConnMgr = inConnMgr;

			// Setup the combo box
			Query licenseComboQ = new Query(
				inConnMgr, "SELECT * FROM licensetypes ORDER BY Descr", "licensetypes", false);
			DataTable licenseTypes = licenseComboQ.Run();
			licenseComboQ.Close();
			cb_Type.DataSource = licenseTypes;
			cb_Type.DisplayMember = "Descr";
			// Binding the value to the key column lets cb_Type_SelectedValueChanged turn
			// SelectedValue into mLicenseType.
			cb_Type.ValueMember = PrimaryKey.KeyFields;
			cb_Type.Enabled = true;

			// Setup the defaults
			c_Valid.Checked = true;

			// Setup a few misc other items
			if(inAllowDelete==false)
			{
				b_Delete.Visible = false;
			} // end if
			// In this constructor mLicenseType is only ever set by cb_Type_SelectedValueChanged,
			// so UpdateLabels depends on that handler having run.
			UpdateLabels();

			SetupEvents();
			// A new record counts as changed before any edit.
			mDirty = true;
		}

		public LicenseListControl(DataRow inRow, ConnMgr inConnMgr, bool inAllowDelete) : base(inRow)
		{
			bool validExp;

			InitializeComponent();
			mFilter = new LimitingFilter(tb_Num1, -1, -1);

			MainForm.SetupEditMenu(this);
			mConnMgr = inConnMgr;

			// Determine if we allow delete
			if(inAllowDelete==false)
			{
				b_Delete.Visible = false;
			} // end if

			// Setup our display data
			c_Valid.Checked = Query.ExtractBool(inRow, "Valid", false);
			tb_Num1.Text = Query.ExtractString(inRow, "Num1");
			tb_Num2.Text = Query.ExtractString(inRow, "Num2");
			DateTime exp = Query.ExtractDateTime(inRow, "Exp", DateTime.MinValue, out validExp);
			// An expiry already past turns the label red, one less than a month ahead turns it
			// purple, and any later date keeps the default colour; for example, 20 days ahead is
			// purple and 40 days ahead is not.
			if(validExp)
			{
				if(exp<DateTime.Today)
				{
					l_Expiration.ForeColor = System.Drawing.Color.Red;
				}
				else if(exp<DateTime.Today.AddMonths(1))
				{
					l_Expiration.ForeColor = System.Drawing.Color.Purple;
				} // end if..else

				// Use an exception handler here as we might get an invalid date (ie 4-6-0000) we can't picker
				try
				{
					dt_Exp.Value = exp;
				}
				catch
				{
					// If the picker rejects the date, for example one before its 1900 MinDate, the
					// picker is left unchecked, so a later save writes a null Exp.
					validExp = false;
				}  // end catch
			} // end if
			dt_Exp.Checked = validExp;

			Query licenseTypeQ = new Query(
				inConnMgr, "SELECT * FROM licensetypes WHERE " + PrimaryKey.WhereClause, 
				"licensetypes", false);
			// mLicenseType must be set before UpdateLabels runs, because its query filters on this
			// key.
			mLicenseType = new PrimaryKey(inRow["FK_LicenseTypes"], PrimaryKey.EOwner.eUnknown);
			licenseTypeQ.AddInputParameter("@PK_Index", mLicenseType);
			DataTable licenseTypes = licenseTypeQ.Run();
			licenseTypeQ.Close();
			// The type is added as a plain item and the combo is disabled, so an existing license
			// cannot change type here; Rows[0] expects the lookup to find the type.
			cb_Type.Items.Add(licenseTypes.Rows[0]["Descr"]);
			cb_Type.SelectedIndex = 0;
			cb_Type.Enabled = false;

			UpdateLabels();

			if(!licenseTypes.Rows[0].IsNull("BadgeCode"))
			{
				if(Query.ExtractForEnum(licenseTypes.Rows[0], "BadgeCode") == 3)
				{
					pb_EmpIcon3.Visible = true;
				} // end if
			} // end if

			SetupEvents();
			mDirty = false;
		}

		/// <summary>
		/// Looks up the row for mLicenseType and uses default captions when Num1Descr or Num2Descr
		/// is null. MinLength and MaxLength are unboxed directly, so they must be non-null int
		/// columns.
		/// </summary>
		protected void UpdateLabels()
		{
			string sqlStmt = "SELECT Num1Descr,Num2Descr, MinLength, MaxLength FROM "+
				"licensetypes WHERE " + PrimaryKey.WhereClause;
			Query labelsQ = new Query(mConnMgr, sqlStmt, "licensetypes", false);
			labelsQ.AddInputParameter("@PK_Index", mLicenseType);
			DataTable labels = labelsQ.Run();
			labelsQ.Close();

			if(!labels.Rows[0].IsNull("Num1Descr"))
			{
				l_Num1.Text = labels.Rows[0]["Num1Descr"] as string;
			}
			else
			{
				l_Num1.Text = "License Number";
			} // end if..else

			if(!labels.Rows[0].IsNull("Num2Descr"))
			{
				l_Num2.Text = labels.Rows[0]["Num2Descr"] as string;
			}
			else
			{
				l_Num2.Text = "Other Number";
			} // end if..else

			// Setup the limits
			int minLength = (int)labels.Rows[0]["MinLength"];
			int maxLength = (int)labels.Rows[0]["MaxLength"];
			mFilter.SetLimits(minLength, maxLength);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Num1 {
			get { return tb_Num1.Text; }
			set { tb_Num1.Text = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Num2 {
			get { return tb_Num2.Text; }
			set { tb_Num2.Text = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.DateTime Exp {
			get { return dt_Exp.Value; }
			set { dt_Exp.Value = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Valid {
			get { return c_Valid.Checked; }
			set { c_Valid.Checked = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PrimaryKey LicenseType {
			get { return mLicenseType; }
			set
			{
				mLicenseType = value;
				// The selection only matches in the data-bound mode of the new-record constructor,
				// where the items carry key values.
				cb_Type.SelectedValue = mLicenseType.Index;
			}
		}

		public override string HistoryName()
		{
			return "License (" + cb_Type.Text + ")";
		}

		protected override string Table()
		{
			return "licenses";
		}

		/// <summary>
		/// The same SET list serves inserts and updates; each parameter name here must match one
		/// added in Setup.
		/// </summary>
		protected override string GetSQLForSave()
		// Return the SQL statement for Insert/Updates
		{
			string statement = "Num1=@Num1, Num2=@Num2, FK_LicenseTypes=@FK_LicenseTypes, "+
				"Exp=@Exp, Valid=@Valid";
			return statement;
		}

		protected override void Setup(NonQuery inQuery)
		{
			inQuery.AddInputParameter("@Num1",Num1);
			inQuery.AddInputParameter("@Num2",Num2);
			inQuery.AddInputParameter("@FK_LicenseTypes", LicenseType);
			// An unchecked picker sends a null Exp instead of the picker's current value.
			if(dt_Exp.Checked)
			{
				inQuery.AddInputParameter("@Exp", Exp);
			}
			else
			{
				((QueryBase)inQuery).AddInputParameter("@Exp", (PrimaryKey)null);
			} // end if..else

			inQuery.AddInputParameter("@Valid", Valid);
		}

		protected override void Deleted(PrimaryKey inLinkKey, ELinkTable inLinkTable)
		{
		}

		protected override void Updated(PrimaryKey inLinkKey, ELinkTable inLinkTable)
		{
		}

		/// <summary>
		/// Only runs past the base call for licenses linked to an employee, and only when the
		/// selected type has a nonzero ExaminerCode. It does nothing if that employee already has a
		/// testexaminers row of that exam type. Otherwise it adds an active row using Num1 as the
		/// license. FK_Users is filled only when exactly one users row matches the employee; in
		/// every other case it is null.
		/// </summary>
		protected override void Inserted(PrimaryKey inLinkKey, ELinkTable inLinkTable)
		{
			base.Inserted(inLinkKey, inLinkTable);
			if(inLinkTable!=ELinkTable.eEmployees)
			{
				return;
			} // end if

			// Determine if we have a valid examiner code for this
			object selItem = cb_Type.SelectedItem;
			if(selItem==null)
			{
				return;
			} // end if
			DataRow row = ((DataRowView)selItem).Row;
			// ExaminerCode is unboxed as a byte, so the column must hold that type.
			int examCode = (byte) row["ExaminerCode"];
			if(examCode==0)
			{
				return;
			} // end if
				
			// Determine if we already have a matching exam code
			string sqlStmt = "SELECT PK_Index FROM testexaminers WHERE "+
				"FK_Employees=@FK_Employees AND ExamType=@ExamType";
			Query examQ = new Query(mConnMgr, sqlStmt, "testexaminers", false);
			examQ.AddInputParameter("@FK_Employees", inLinkKey);
			examQ.AddInputParameter("@ExamType", (object)examCode);
			DataTable exampl = examQ.Run();
			examQ.Close();
			if(exampl.Rows.Count>0)
			{
				return;
			} // end if

			// Determine if we are a user
			PrimaryKey userKey = null;
			sqlStmt = "SELECT PK_Index FROM users WHERE FK_Employees=@FK_Employees";
			Query userQ = new Query(mConnMgr, sqlStmt, "users", false);
			userQ.AddInputParameter("@FK_Employees", inLinkKey);
			exampl = userQ.Run();
			userQ.Close();
			if(exampl.Rows.Count==1)
			{
				userKey = new PrimaryKey(exampl.Rows[0], PrimaryKey.EOwner.eUnknown);
			} // end if

			// Add the exam code row
			sqlStmt = "INSERT testexaminers SET "+
				"FK_Employees=@FK_Employees, FK_Users=@FK_Users, ExamType=@ExamType, License=@License, Active=@Active";
			NonQuery addExamQ = new NonQuery(mConnMgr, sqlStmt);
			addExamQ.AddInputParameter("@FK_Employees", inLinkKey);
			addExamQ.AddInputParameter("@FK_Users", userKey);
			addExamQ.AddInputParameter("@ExamType", (object)examCode);
			addExamQ.AddInputParameter("@License", tb_Num1.Text);
			addExamQ.AddInputParameter("@Active", true);
			addExamQ.Run();
			addExamQ.Close();
		}

		/// <summary>
		/// Both constructors call this after their fields are loaded, so the loading itself does
		/// not fire SetDirtyFlag. Each call adds a fresh set of handlers.
		/// </summary>
		protected void SetupEvents()
		{
			tb_Num1.TextChanged += SetDirtyFlag;
			tb_Num2.TextChanged += SetDirtyFlag;
			cb_Type.SelectedIndexChanged += SetDirtyFlag;
			c_Valid.CheckedChanged += SetDirtyFlag;
			dt_Exp.ValueChanged += SetDirtyFlag;
			b_Delete.Click += HandleDelete;
		}

		protected override void RecordEvent(bool inDeleted, bool inUpdated, ConnMgr inConnMgr, PrimaryKey inLinkKey, ELinkTable inLinkTable)
		{
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(LicenseListControl));
			b_Delete = new Button();
			c_Valid = new CheckBox();
			label11 = new Label();
			cb_Type = new ComboBox();
			dt_Exp = new DateTimePicker();
			l_Expiration = new Label();
			tb_Num2 = new TextBox();
			tb_Num1 = new TextBox();
			l_Num1 = new Label();
			b_Image = new Button();
			panel1 = new Panel();
			l_Num2 = new Label();
			pb_EmpIcon3 = new PictureBox();
			((ISupportInitialize)pb_EmpIcon3).BeginInit();
			SuspendLayout();
			// 
			// b_Delete
			// 
			resources.ApplyResources(b_Delete, "b_Delete");
			b_Delete.Name = "b_Delete";
			// 
			// c_Valid
			// 
			resources.ApplyResources(c_Valid, "c_Valid");
			c_Valid.Name = "c_Valid";
			// 
			// label11
			// 
			resources.ApplyResources(label11, "label11");
			label11.Name = "label11";
			// 
			// cb_Type
			// 
			resources.ApplyResources(cb_Type, "cb_Type");
			cb_Type.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Type.Name = "cb_Type";
			cb_Type.SelectedValueChanged += cb_Type_SelectedValueChanged;
			// 
			// dt_Exp
			// 
			resources.ApplyResources(dt_Exp, "dt_Exp");
			dt_Exp.Checked = false;
			dt_Exp.Format = DateTimePickerFormat.Short;
			dt_Exp.MinDate = new DateTime(1900, 1, 1, 0, 0, 0, 0);
			dt_Exp.Name = "dt_Exp";
			dt_Exp.ShowCheckBox = true;
			// 
			// l_Expiration
			// 
			resources.ApplyResources(l_Expiration, "l_Expiration");
			l_Expiration.Name = "l_Expiration";
			// 
			// tb_Num2
			// 
			resources.ApplyResources(tb_Num2, "tb_Num2");
			tb_Num2.Name = "tb_Num2";
			// 
			// tb_Num1
			// 
			resources.ApplyResources(tb_Num1, "tb_Num1");
			tb_Num1.Name = "tb_Num1";
			// 
			// l_Num1
			// 
			resources.ApplyResources(l_Num1, "l_Num1");
			l_Num1.Name = "l_Num1";
			// 
			// b_Image
			// 
			resources.ApplyResources(b_Image, "b_Image");
			b_Image.Name = "b_Image";
			b_Image.Click += b_Image_Click;
			// 
			// panel1
			// 
			resources.ApplyResources(panel1, "panel1");
			panel1.BorderStyle = BorderStyle.Fixed3D;
			panel1.Name = "panel1";
			// 
			// l_Num2
			// 
			resources.ApplyResources(l_Num2, "l_Num2");
			l_Num2.Name = "l_Num2";
			// 
			// pb_EmpIcon3
			// 
			resources.ApplyResources(pb_EmpIcon3, "pb_EmpIcon3");
			pb_EmpIcon3.Name = "pb_EmpIcon3";
			pb_EmpIcon3.TabStop = false;
			// 
			// LicenseListControl
			// 
			resources.ApplyResources(this, "$this");
			Controls.Add(pb_EmpIcon3);
			Controls.Add(l_Num2);
			Controls.Add(panel1);
			Controls.Add(b_Image);
			Controls.Add(c_Valid);
			Controls.Add(label11);
			Controls.Add(cb_Type);
			Controls.Add(dt_Exp);
			Controls.Add(l_Expiration);
			Controls.Add(tb_Num2);
			Controls.Add(tb_Num1);
			Controls.Add(l_Num1);
			Controls.Add(b_Delete);
			Name = "LicenseListControl";
			((ISupportInitialize)pb_EmpIcon3).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// This handler is wired in InitializeComponent, so it is already active when the combo is
		/// filled. Any failure here, such as a key value that is not a long, is swallowed and
		/// leaves the previous type and labels in place.
		/// </summary>
		private void cb_Type_SelectedValueChanged(object sender, EventArgs e)
		{
			try
			{
				if(cb_Type.SelectedValue==null)
				{
					return;
				} // end if
				mLicenseType = new PrimaryKey((long)cb_Type.SelectedValue, PrimaryKey.EOwner.eUnknown);
				UpdateLabels();
			}
			catch
			{
			} // end catch
		}

		private void b_Image_Click(object sender, EventArgs e)
		{
		}
	}
}
