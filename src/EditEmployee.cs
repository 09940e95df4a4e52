/*
 * Loads one employee's records from the database and shows them in this form's controls. Each
 * LoadX method runs a Query on the given connection and passes the result to a matching SetX or
 * SetupX method. That method re-invokes itself through Invoke when InvokeRequired is true, so
 * control updates run on the thread that owns the form. Fringe fields are built at run time: every
 * editor for one EmpFringe carries that object in its Tag, and the event handlers find sibling
 * controls through that shared Tag to keep the value and the controls in step. Equipment rows fill
 * a list view and a running total value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using HQ.Data_Access;

namespace HQ
{
	public partial class EditEmployee : Form
	{
		private delegate void SetGeneralCallback(DataRow row);
		/// <summary>
		/// Fills the general tab from one employee row and enables its editors. mLoadedNames keeps
		/// the four name fields exactly as loaded. mDirtyComments is cleared only after the
		/// Comments text is assigned, so the loaded text starts out not dirty.
		/// </summary>
		private void SetGeneral(DataRow row)
		{
			if (InvokeRequired)
			{
				SetGeneralCallback cb = new SetGeneralCallback(SetGeneral);
				Invoke(cb, new object[] { row });
			}
			else
			{
				tb_LName.Text = Query.ExtractString(row, "LastName");
				tb_FName.Text = Query.ExtractString(row, "FirstName");
				tb_MName.Text = Query.ExtractString(row, "MiddleName");
				t_Suffix.Text = Query.ExtractString(row, "Suffix");
				mLoadedNames = new string[] { tb_LName.Text, tb_FName.Text, tb_MName.Text, t_Suffix.Text };
				tb_EmpNum.Text = Query.ExtractString(row, "EmployeeID");
				tb_POB.Text = Query.ExtractString(row, "POB");
				SSNFilter.Format(tb_SSN, Query.ExtractString(row, "SSN"));
				tb_PIN.Text = Query.ExtractString(row, "PIN");
				tb_Comments.Text = Query.ExtractString(row, "Comments");
				mDirtyComments = false;

				tb_FName.Enabled = true;
				tb_MName.Enabled = true;
				t_Suffix.Enabled = true;
				tb_LName.Enabled = true;
				tb_POB.Enabled = true;
				// The employee number stays visible but is made read-only, unlike the other
				// fields, which are only enabled.
				tb_EmpNum.ReadOnly = true;
				tb_SSN.Enabled = true;
				tb_PIN.Enabled = true;
				b_AssignPIN.Enabled = true;
				tb_Comments.Enabled = true;

				// Rank and Title come from the LEFT JOINs in LoadGeneral. When they are null,
				// mRank and mTitle keep whatever they held before.
				if (!row.IsNull("Rank"))
				{
					mRank = row["Rank"] as string;
				}
				if (!row.IsNull("Title"))
				{
					mTitle = row["Title"] as string;
				}
				
				// The division combo shows the row's division, but it can be changed only with the
				// transfer permission; the alternate-divisions button follows the same rule.
				mDefDivision = new PrimaryKey(row, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
				cb_Division.SelectedValue = mDefDivision.Index;
				cb_Division.Enabled = mConnMgr.Allows(Permissions.kEmployee_Transfer);
				b_AltDivs.Enabled = cb_Division.Enabled;
				
				// The unboxing cast needs a non-null float in Rating. The stored value is shifted
				// by 5 for display, so a stored -1.5 shows as "3.50/10".
				float rating = (float)row["Rating"];
				l_Rating.Text = string.Format("{0:F2}/10", (rating+5));
				// Classification and Status are read as Int64 and narrowed to int before the enum
				// casts.
				mClassification = (Employee.EClassification)(int)Query.ExtractInt64(row, "Classification");
				mStatus = (Employee.EStatus)(int)Query.ExtractInt64(row, "Status");
				dt_DOB.Enabled = true;
				bool couldSet;
				// couldSet comes back false when DOB can't be read; the picker's MinDate is the
				// fallback value.
				DateTime dob = Query.ExtractDateTime(row, "DOB", dt_DOB.MinDate, out couldSet);
				if (couldSet)
				{
					// must test against date picker range
					couldSet = dob >= dt_DOB.MinDate && dob <= dt_DOB.MaxDate;
				}
				if (couldSet)
				{
					dt_DOB.Value = dob;
				}
				// An unchecked picker marks a DOB that is missing or outside the picker's range,
				// and CalcAge runs after that state is set.
				dt_DOB.Checked = couldSet;
				this.CalcAge();
				cb_Race.SelectedValue = row["Race"];
				cb_Race.Enabled = true;
				char gender = Query.ExtractChar(row, "Gender");
				// found is reset on every item, so each item is tested for both genders. 'M'
				// selects the first item starting with "Male" and 'F' the first starting with
				// "Female"; any other character selects nothing and leaves the current selection
				// as it is.
				foreach (string g in cb_Gender.Items)
				{
					bool found = false;
					if (!found)
					{
						found = gender == 'M' && g.StartsWith("Male");
					}
					if (!found)
					{
						found = gender == 'F' && g.StartsWith("Female");
					}
					if (found)
					{
						cb_Gender.SelectedItem = g;
						break;
					}
				}
				cb_Gender.Enabled = true;

				// The hire and term dates are read only when their flags show the columns are
				// non-null.
				mHasHireDate = !row.IsNull("HireDate");
				if (mHasHireDate)
				{
					mHireDate = (DateTime)row["HireDate"];
				}
				mHasTermDate = !row.IsNull("TermDate");
				if (mHasTermDate)
				{
					mTermDate = (DateTime)row["TermDate"];
				}
				// A null EligibleForRehire counts as eligible.
				mEligibleForRehire = row.IsNull("EligibleForRehire") || Query.ExtractBool(row, "EligibleForRehire", false);
				// Runs last, once status, hire and term dates and rehire eligibility are all set.
				StatusChanged();
			}
		}
		/// <summary>
		/// The LEFT JOINs keep an employee who has no rank or title, giving nulls in those columns.
		/// The key must match a row, because Rows[0] throws on an empty result.
		/// </summary>
		private void LoadGeneral(Connection inConn)
		{
			string cmd = "SELECT employees.*, ranks.Descr as `Rank`, titles.Descr as Title, Rating "
				+ "FROM employees "
				+ "LEFT JOIN ranks ON employees.FK_Ranks=ranks.PK_Index "
				+ "LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index "
				+ "WHERE employees." + PrimaryKey.WhereClause;
			Query q = new Query(inConn, cmd, "employees");
			mKey.AddWhereParms(q);
			DataTable dt = q.Run();
			SetGeneral(dt.Rows[0]);
		}

		private delegate void SetPhotoInfoDelegate();
		/// <summary>
		/// The info text depends only on whether LoadPhoto set an image. The photo button is
		/// enabled in both cases.
		/// </summary>
		private void SetPhotoInfo()
		{
			if (InvokeRequired)
			{
				SetPhotoInfoDelegate cb = new SetPhotoInfoDelegate(SetPhotoInfo);
				Invoke(cb);
			}
			else
			{
				if (pic_Photo.Image == null)
				{
					l_PhotoInfo.Text = "No photo available";
				}
				else
				{
					l_PhotoInfo.Text = "Photo taken: " + mPhotoDate.ToShortDateString();
				}
				b_Photo.Enabled = true;
			}
		}
		/// <summary>
		/// Looks up the employee's last picture key and, if a stored photo exists, decodes its
		/// bytes into the picture box. The MemoryStream is left open because a GDI+ Bitmap built
		/// from a stream needs that stream for its lifetime. The empty catch swallows any failure;
		/// SetPhotoInfo is inside the try and is skipped when an exception occurs.
		/// </summary>
		private void LoadPhoto(Connection inConn)
		{
			try
			{
				PrimaryKey key = Employee.GetLastPictureKey(mConnMgr, mKey); 
				if (key != null)
				{
					string cmd = "SELECT * FROM empphotos WHERE PK_Index=@EmpPhoto";
					Query q = new Query(inConn, cmd, "empphotos");
					key.AddWhereParms(q, "@EmpPhoto");
					DataTable dt = q.Run();
					if (dt.Rows.Count > 0)
					{
						DataRow row = dt.Rows[0];
						if (!row.IsNull("Photo"))
						{
							mPhotoDate = (DateTime)row["Date"];
							MemoryStream ms = new MemoryStream((byte[])row["Photo"]);
							pic_Photo.Image = new Bitmap(ms);
						}
					}
				}
				SetPhotoInfo();
			}
			catch { }
		}

		private delegate void SetupAddressesDelegate(DataTable dt);
		/// <summary>
		/// Appends one AddressListControl per row to the panel; existing controls are not removed
		/// first.
		/// </summary>
		private void SetupAddresses(DataTable dt)
		{
			if (InvokeRequired)
			{
				SetupAddressesDelegate cb = new SetupAddressesDelegate(SetupAddresses);
				Invoke(cb, new object[] { dt });
			}
			else
			{
				foreach (DataRow row in dt.Rows)
				{
					PanelHelper.InsertNewControl(new AddressListControl(row, mConnMgr), p_Addresses, false, true);
				}
				b_AddAddr.Enabled = true;
			}
		}
		private void LoadAddresses(Connection inConn)
		{
			Query q = new Query(inConn, "SELECT * FROM addresses WHERE FK_Employees=@FK_Employees", "addresses");
			// Binds the key's Index under a named parameter, whereas the other loaders bind
			// through AddWhereParms and a positional "?".
			q.AddInputParameter("@FK_Employees", mKey.Index);
			DataTable dt = q.Run();
			SetupAddresses(dt);
		}

		private delegate void SetupPhoneNumbersDelegate(DataTable dt);
		/// <summary>
		/// Rebuilds the phone panel while keeping controls that already exist. It takes a snapshot
		/// of the current controls, clears the panel, and for each row reinserts the old control
		/// whose Key equals the row's key, creating a new one only when none matches. Old controls
		/// with no matching row are left out of the panel.
		/// </summary>
		private void SetupPhoneNumbers(DataTable dt)
		{
			if (InvokeRequired)
			{
				SetupPhoneNumbersDelegate cb = new SetupPhoneNumbersDelegate(SetupPhoneNumbers);
				Invoke(cb, new object[] { dt });
				return;
			}
			bool hadControls = p_PhoneNums.Controls.Count > 0;
			ArrayList rehash = null;
			if (hadControls)
			{
				rehash = new ArrayList(p_PhoneNums.Controls);
			}
			p_PhoneNums.Controls.Clear();
			foreach (DataRow row in dt.Rows)
			{
				bool createNew = true;
				if (hadControls)
				{
					PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
					foreach (ItemBaseForm cont in rehash)
					{
						if (cont.Key == key)
						{
							// The snapshot is changed inside its own foreach, which is sound only
							// because break follows immediately and the enumeration never
							// continues.
							rehash.Remove(cont);
							PanelHelper.InsertNewControl(cont, p_PhoneNums, false, true);
							createNew = false;
							break;
						}
					}
				}
				if (createNew)
				{
					PanelHelper.InsertNewControl(new PhoneNumListControl(row, mConnMgr), p_PhoneNums, false, true);
				}
			}
			b_AddPhoneNum.Enabled = true;
		}
		private void LoadPhoneNumbers(Connection inConn)
		{
			// Adds Callable through phone, serial number and equipment joins. A number with no
			// equipment link has a NULL Disposed and is kept. A number linked only to disposed
			// serials is dropped, and a number linked to several live serials yields several rows.
			Query q = new Query(inConn, "SELECT phonenums.*, Callable FROM phonenums LEFT JOIN eq_phones ON phonenums.Number=eq_phones.PhoneNumber LEFT JOIN serialnumbers ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index LEFT JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index WHERE FK_Employees=? AND (serialnumbers.Disposed IS NULL OR serialnumbers.Disposed=0)", "phonenums");
			mKey.AddWhereParms(q);
			DataTable dt = q.Run();
			SetupPhoneNumbers(dt);
		}

		private delegate void SetupEmailAddressesDelegate(DataTable dt);
		/// <summary>
		/// Appends one EmailListControl per row without clearing the panel.
		/// </summary>
		private void SetupEmailAddresses(DataTable dt)
		{
			if (InvokeRequired)
			{
				SetupEmailAddressesDelegate cb = new SetupEmailAddressesDelegate(SetupEmailAddresses);
				Invoke(cb, new object[] { dt });
			}
			else
			{
				foreach (DataRow row in dt.Rows)
				{
					PanelHelper.InsertNewControl(new EmailListControl(row, mConnMgr), p_Emails, false, true);
				}
				b_AddEmail.Enabled = true;
			}
		}
		private void LoadEmailAddresses(Connection inConn)
		{
			Query q = new Query(inConn, "SELECT * FROM emails WHERE FK_Employees=?", "emails");
			mKey.AddWhereParms(q);
			DataTable dt = q.Run();
			SetupEmailAddresses(dt);
		}

		private delegate void SetupLicensesDelegate(DataTable dt);
		/// <summary>
		/// Appends one LicenseListControl per row without clearing the panel.
		/// </summary>
		private void SetupLicenses(DataTable dt)
		{
			if (InvokeRequired)
			{
				SetupLicensesDelegate cb = new SetupLicensesDelegate(SetupLicenses);
				Invoke(cb, new object[] { dt });
			}
			else
			{
				foreach (DataRow row in dt.Rows)
				{
					PanelHelper.InsertNewControl(new LicenseListControl(row, mConnMgr, true), p_Licenses, false, true);
				}
				b_AddLicense.Enabled = true;
			}
		}
		private void LoadLicenses(Connection inConn)
		{
			Query q = new Query(inConn, "SELECT * FROM licenses WHERE FK_Employees=?", "licenses");
			mKey.AddWhereParms(q);
			DataTable dt = q.Run();
			SetupLicenses(dt);
		}

		private delegate void SetupSkillsDelegate(DataTable dt);
		/// <summary>
		/// Appends one SkillListControl per row without clearing the panel.
		/// </summary>
		private void SetupSkills(DataTable dt)
		{
			if (InvokeRequired)
			{
				SetupSkillsDelegate cb = new SetupSkillsDelegate(SetupSkills);
				Invoke(cb, new object[] { dt });
			}
			else
			{
				foreach (DataRow row in dt.Rows)
				{
					PanelHelper.InsertNewControl(new SkillListControl(row, mConnMgr), p_Skills, false, true);
				}
				b_AddSkill.Enabled = true;
			}
		}
		private void LoadSkills(Connection inConn)
		{
			Query q = new Query(inConn, "SELECT * FROM skills WHERE FK_Employees=?", "skills");
			mKey.AddWhereParms(q);
			DataTable dt = q.Run();
			SetupSkills(dt);
		}

		private delegate void SetupFringeDelegate(List<EmpFringe> inFringe);
		/// <summary>
		/// Clears the fringe panel and lays out the whole tree from x 10, y 0; y is threaded by ref
		/// through the recursive overloads.
		/// </summary>
		private void SetupFringe(List<EmpFringe> inFringe)
		{
			if (InvokeRequired)
			{
				SetupFringeDelegate cb = new SetupFringeDelegate(SetupFringe);
				Invoke(cb, new object[] { inFringe });
			}
			else
			{
				p_Fringe.Controls.Clear();
				int y = 0;
				this.SetupFringe(inFringe, 10, ref y);
			}
		}
		/// <summary>
		/// Lays out each entry in turn and adds a 15-pixel gap after each group.
		/// </summary>
		private void SetupFringe(List<EmpFringe> inFringe, int inX, ref int inY)
		{
			foreach (EmpFringe fr in inFringe)
			{
				this.SetupFringe(fr, inX, ref inY);
				if (fr.Type == EmpFringe.EFringeTypes.eFringeGroup)
				{
					inY += 15;
				}
			}
		}
		/// <summary>
		/// A group gets a bold label and its children are laid out 20 pixels further right. A leaf
		/// gets a regular label followed by editors whose column starts 10 pixels past the label,
		/// but never left of 250: a label 80 wide at x 30 gives 120, raised to 250, while a label
		/// 300 wide at x 10 gives 320. Both fonts are created once and then shared.
		/// </summary>
		private void SetupFringe(EmpFringe inFringe, int inX, ref int inY)
		{
			Label l = new Label();
			l.Text = inFringe.Name;
			l.Location = new Point(inX, inY);
			l.AutoSize = true;
			p_Fringe.Controls.Add(l);
			if (inFringe.Type == EmpFringe.EFringeTypes.eFringeGroup)
			{
				if (mFringeGroupFont == null)
				{
					mFringeGroupFont = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold);
				}
				l.Font = mFringeGroupFont;
				inY += l.Height;
				if (inFringe.Elements != null)
				{
					this.SetupFringe(inFringe.Elements, inX + 20, ref inY);
				}
			}
			else
			{
				if (mFringeFont == null)
				{
					mFringeFont = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Regular);
				}
				l.Font = mFringeFont;

				inX += (l.Width + 10);
				if (inX < 250)
				{
					inX = 250;
				}
				switch (inFringe.Type)
				{
				// AutoCheck is off because all radio buttons share p_Fringe as their container, so
				// automatic checking would treat every boolean fringe as one group. When the
				// fringe has no value, neither button is checked.
				case EmpFringe.EFringeTypes.eBoolean:
					RadioButton rb = new RadioButton();
					rb.Checked = inFringe.HasValue && inFringe.Value_Bool;
					rb.Tag = inFringe;
					rb.Text = EmployeeLocalization.s_Yes;
					rb.Location = new Point(inX, inY);
					rb.AutoSize = true;
					rb.AutoCheck = false;
					rb.Click += new EventHandler(this.RadioButton_True);
					p_Fringe.Controls.Add(rb);
					inX += (rb.Width + 10);

					rb = new RadioButton();
					rb.Checked = inFringe.HasValue && !inFringe.Value_Bool;
					rb.Tag = inFringe;
					rb.Text = EmployeeLocalization.s_No;
					rb.Location = new Point(inX, inY);
					rb.AutoSize = true;
					rb.AutoCheck = false;
					rb.Click += new EventHandler(this.RadioButton_False);
					p_Fringe.Controls.Add(rb);
					break;
				case EmpFringe.EFringeTypes.eDate:
				case EmpFringe.EFringeTypes.eDateTime:
					// The date and time pickers share the fringe through Tag; DateTime_Changed
					// joins the two back into one value.
					DateTimePicker dp = new DateTimePicker();
					dp.Tag = inFringe;
					dp.Format = DateTimePickerFormat.Short;
					dp.ShowCheckBox = true;
					if (inFringe.HasValue)
					{
						dp.Value = inFringe.Value_DateTime;
					}
					dp.Location = new Point(inX, inY);
					p_Fringe.Controls.Add(dp);
					inX += (dp.Width + 10);
					dp = new DateTimePicker();
					dp.Tag = inFringe;
					dp.Format = DateTimePickerFormat.Time;
					dp.ShowCheckBox = true;
					if (inFringe.HasValue)
					{
						dp.Value = inFringe.Value_DateTime;
					}
					dp.Location = new Point(inX, inY);
					p_Fringe.Controls.Add(dp);
					break;
				case EmpFringe.EFringeTypes.eString:
				case EmpFringe.EFringeTypes.eNumber:
					TextBox tb = new TextBox();
					tb.Tag = inFringe;
					// Value_String is shown only when the fringe has a FringeKey; otherwise the
					// box starts empty.
					tb.Text = (inFringe.FringeKey == null) ? "" : inFringe.Value_String;
					tb.Location = new Point(inX, inY);
					tb.TextChanged += new EventHandler(this.TextBox_Changed);
					// Number boxes get a digit filter and a fixed width of 50; string boxes
					// stretch to 100 pixels short of the form's right edge.
					if (inFringe.Type == EmpFringe.EFringeTypes.eNumber)
					{
						new DigitFilter(tb);
						tb.Width = 50;
					}
					else
					{
						tb.Width = this.Width - inX - 100;
					}
					p_Fringe.Controls.Add(tb);
					break;
				case EmpFringe.EFringeTypes.eURL:
					RichTextBox rtb = new RichTextBox();
					rtb.DetectUrls = true;
					rtb.Tag = inFringe;
					rtb.Text = (inFringe.FringeKey == null) ? "" : inFringe.Value_String;
					rtb.Location = new Point(inX, inY);
					rtb.TextChanged += new EventHandler(this.TextBox_Changed);
					rtb.Width = this.Width - inX - 100;
					p_Fringe.Controls.Add(rtb);
					break;
				case EmpFringe.EFringeTypes.eDocument:
					Button b = new Button();
					b.Tag = inFringe;
					b.Click += new EventHandler(this.Button_SelectDocument);
					b.Text = EmployeeLocalization.s_BtnSelect;
					b.Location = new Point(inX, inY);
					b.AutoSize = true;
					p_Fringe.Controls.Add(b);
					inX += (b.Width + 10);
					b = new Button();
					// View is enabled only when a document reference is set. The trailing label
					// shows the document name, and Handle_Clear blanks it.
					b.Enabled = inFringe.Value_Ref != null;
					b.Tag = inFringe;
					b.Click += new EventHandler(this.Button_ViewDocument);
					b.Text = "View";
					b.Location = new Point(inX, inY);
					b.AutoSize = true;
					p_Fringe.Controls.Add(b);
					inX += (b.Width + 10);
					Label lb = new Label();
					lb.Tag = inFringe;
					lb.Text = inFringe.Value_String;
					lb.Location = new Point(inX, inY);
					lb.AutoSize = true;
					p_Fringe.Controls.Add(lb);
					break;
				case EmpFringe.EFringeTypes.eEnumeration:
					ComboBox cb = new ComboBox();
					// The handler is attached before the items are added, so setting SelectedItem
					// below fires ComboBox_Enum and writes the matching value back to the fringe.
					cb.SelectedIndexChanged += new EventHandler(this.ComboBox_Enum);
					cb.Tag = inFringe;
					cb.DropDownStyle = ComboBoxStyle.DropDownList;
					cb.Location = new Point(inX, inY);
					cb.AutoSize = true;
					p_Fringe.Controls.Add(cb);
					if (inFringe.Enums != null)
					{
						foreach (PKValue<string> enm in inFringe.Enums)
						{
							cb.Items.Add(enm);
							if (inFringe.HasValue && enm.Key == inFringe.Value_Ref)
							{
								cb.SelectedItem = enm;
							}
						}
					}
					break;
				}
				
				// Each leaf gets a Clear button pinned near the form's right edge and skipped by
				// Tab. The row then advances by the label's height.
				Button clear = new Button();
				clear.Tag = inFringe;
				clear.Text = EmployeeLocalization.s_BtnClear;
				clear.Location = new Point(this.Width-clear.Width-25, inY);
				clear.AutoSize = true;
				clear.TabStop = false;
				clear.Click += new EventHandler(this.Handle_Clear);
				p_Fringe.Controls.Add(clear);
				inY += l.Height;
			}
		}
		/// <summary>
		/// Marks the fringe as having no value and blanks each control tagged with it, except the
		/// button that was clicked. The caption label has no Tag, so it keeps its text, and the
		/// Select and View buttons are left as they are.
		/// </summary>
		public void Handle_Clear(object sender, EventArgs e)
		{
			EmpFringe fringe = (EmpFringe)(sender as Control).Tag;
			fringe.HasValue = false;
			foreach (Control cont in p_Fringe.Controls)
			{
				if ((cont.Tag == fringe) && (cont != sender))
				{
					if (cont is RadioButton)
					{
						((RadioButton)cont).Checked = false;
					}
					else if (cont is TextBox)
					{
						((TextBox)cont).Text = "" ;
					}
					else if (cont is Label)
					{
						((Label)cont).Text = "" ;
					}
					else if (cont is ComboBox)
					{
						((ComboBox)cont).SelectedIndex = -1 ;
					}
					else if (cont is DateTimePicker)
					{
						((DateTimePicker)cont).Checked = false;
					}
				}
			}
		}

		/// <summary>
		/// Because AutoCheck is off, this handler checks the clicked button itself, unchecks the
		/// other radio button of the same fringe, and stores true.
		/// </summary>
		public void RadioButton_True(object sender, EventArgs e)
		{
			EmpFringe fringe = (EmpFringe)(sender as Control).Tag;
			fringe.Value_Bool = true;
			(sender as RadioButton).Checked = true;
			foreach (Control cont in p_Fringe.Controls)
			{
				if ((cont.Tag == fringe) && (cont != sender) && (cont is RadioButton))
				{
					((RadioButton)cont).Checked = false;
				}
			}
		}
		/// <summary>
		/// Mirror of RadioButton_True: it stores false and leaves only the "No" button checked.
		/// </summary>
		public void RadioButton_False(object sender, EventArgs e)
		{
			EmpFringe fringe = (EmpFringe)(sender as Control).Tag;
			fringe.Value_Bool = false;
			(sender as RadioButton).Checked = true;
			foreach (Control cont in p_Fringe.Controls)
			{
				if ((cont.Tag == fringe) && (cont != sender) && (cont is RadioButton))
				{
					((RadioButton)cont).Checked = false;
				}
			}
		}

		/// <summary>
		/// For numbers, empty text clears HasValue; any other text must parse as a decimal. Every
		/// other tagged text control, the URL RichTextBox included, stores its raw text.
		/// </summary>
		public void TextBox_Changed(object sender, EventArgs e)
		{
			EmpFringe fringe = (EmpFringe)((Control)sender).Tag;
			if (fringe.Type == EmpFringe.EFringeTypes.eNumber)
			{
				Control tb = (Control)sender;
				if (tb.Text.Length == 0)
				{
					fringe.HasValue = false;
				}
				else
				{
					fringe.Value_Number = decimal.Parse(tb.Text);
				}
			}
			else
			{
				fringe.Value_String = ((Control)sender).Text;
			}
		}
		/// <summary>
		/// An index of -1, as set by Handle_Clear, gives a null SelectedItem and so a null
		/// Value_Enum.
		/// </summary>
		public void ComboBox_Enum(object sender, EventArgs e)
		{
			EmpFringe fringe = (EmpFringe)((Control)sender).Tag;
			fringe.Value_Enum = (PKValue<string>)((ComboBox)sender).SelectedItem;
		}
		/// <summary>
		/// Takes the date part from the Short-format picker and the time of day from the
		/// Time-format picker. For example, a time picker reading 14:30 gives the date picker's day
		/// at 14:30. A missing date picker leaves DateTime.MinValue, and a missing time picker
		/// leaves midnight.
		/// </summary>
		public void DateTime_Changed(object sender, EventArgs e)
		{
			EmpFringe fringe = (EmpFringe)((Control)sender).Tag;
			DateTime dt = DateTime.MinValue;
			TimeSpan ts = TimeSpan.Zero;
			foreach (Control cont in p_Fringe.Controls)
			{
				if ((cont.Tag == fringe) && (cont is DateTimePicker))
				{
					DateTimePicker picker = (DateTimePicker)cont;
					if (picker.Format == DateTimePickerFormat.Time)
					{
						ts = picker.Value.TimeOfDay;
					}
					else
					{
						dt = picker.Value;
					}
				}
			}
			fringe.Value_DateTime = dt.Date.Add(ts);
		}
		/// <summary>
		/// Opens the document editor for this employee; on Cancel the fringe is left unchanged.
		/// Otherwise the fringe stores the chosen key and name, every other button tagged with it
		/// (View and Clear) is enabled, and the tagged label shows the name.
		/// </summary>
		public void Button_SelectDocument(object sender, EventArgs e)
		{
			EmpFringe fringe = (EmpFringe)((Control)sender).Tag;
			EditDocument edit = new EditDocument(mConnMgr, EditDocument.kDocScanPathKey, fringe.Name, PrimaryKey.EOwner.eEmployee, mKey);
			if (edit.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			fringe.SetValueRef(edit.DocKey, edit.DocName);
			foreach (Control cont in p_Fringe.Controls)
			{
				if ((cont.Tag == fringe) && (cont != sender))
				{
					if (cont is Button)
					{
						cont.Enabled = true;
					}
					else if (cont is Label)
					{
						cont.Text = edit.DocName;
					}
				}
			}
		}
		public void Button_ViewDocument(object sender, EventArgs e)
		{
			EmpFringe fringe = (EmpFringe)((Control)sender).Tag;
			// Does nothing until a document has been chosen.
			if (fringe.Value_Ref == null)
			{
				return;
			}
			Documents.ViewDocument(mConnMgr, fringe.Value_Ref);
		}

		private void LoadFringe()
		{
			// mFringe holds the loaded tree, so the handlers' edits to the tagged EmpFringe
			// objects stay reachable from the form.
			mFringe = EmpFringe.LoadFringes(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey, EmpFringe.EFringeSystem.eEmployee);
			this.SetupFringe(mFringe);
		}

		
		private delegate void SetupEquipmentDelegate(DataTable dt);
		/// <summary>
		/// Replaces the list with one item per checked-out equipment row and totals cost times
		/// quantity. A row with no cost counts as 0, so cost 12.50 with quantity 3 adds 37.50.
		/// BaseType must be a long, Quantity an int and Date a non-null DateTime, as the casts
		/// require.
		/// </summary>
		private void SetupEquipment(DataTable dt)
		{
			if (InvokeRequired)
			{
				SetupEquipmentDelegate cb = new SetupEquipmentDelegate(SetupEquipment);
				Invoke(cb, new object[] { dt });
			}
			else
			{
				lv_Equipment.Items.Clear();
				decimal fullValue = 0;
				foreach (DataRow row in dt.Rows)
				{
					string descr = row["Descr"] as string;
					string snum = "";
					Equipment.EBaseTypes baseType = (Equipment.EBaseTypes)(int)(long)row["BaseType"];
					// Serial text is built only for rows linked to a serial number. Cell phones
					// show "phone  private ID  SN: x" and vehicles "license  unit  SN: x".
					if (!row.IsNull("FK_SerialNumbers"))
					{
						snum = "SN: " + (row["SerialNumber"] as string);
						if (baseType == Equipment.EBaseTypes.eCellPhone)
						{
							snum = string.Format("{1}  {2}  {0}", 
								snum, 
								PhoneNumFilter.Format(row["PhoneNumber"] as string, (CountryCode)null, false), 
								row["PrivateID"]);
						}
						else if (baseType == Equipment.EBaseTypes.eVehicle)
						{
							snum = string.Format("{1}  {2}  {0}", 
								snum, 
								row["License"], 
								row["UnitID"]);
						}
					}
					DateTime checkedDate = (DateTime)row["Date"];
					int quantity = (int)row["Quantity"];
					decimal value = (!row.IsNull("Cost")) ? (decimal)(float)row["Cost"] : 0m;
					fullValue += value * quantity;
					string[] items = 
					{ 
						checkedDate.ToShortDateString(), 
						descr, 
						snum,
						quantity.ToString(),
						!row.IsNull("Exp") ? ((DateTime)row["Exp"]).ToShortDateString() : "",
						!row.IsNull("Cost") ? string.Format("{0:C}", value) : ""
					};
					// The item keeps its source row next to the display texts.
					EqListItem item = new EqListItem(row, items);
					lv_Equipment.Items.Add(item);
				}
				l_EqValue.Text = string.Format("Value: {0:C}", fullValue);
			}
		}
	}
}
