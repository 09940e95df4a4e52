/*
 * Loads an employee's checked-out equipment and history into the form, saves the general record,
 * photo, sub-item panels and fringe entries, and checks the fields before a save. LoadAll opens
 * one Connection and passes it to every loader that takes one, while the saves reload history on a
 * connection of their own. Save must run SaveGeneral first: for a new employee it is the insert
 * there that sets mKey, and the photo, panel and comment steps need that key. The fields mDirty,
 * mDirtyComments and mLoadedNames carry state between loading and saving. SetupHistory and
 * CloseWindow re-invoke themselves on the form's thread, so Save can be called from another
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Data;

namespace HQ
{
	public partial class EditEmployee : Form
	{
		/// <summary>
		/// The LEFT JOINs keep every checkout row even when it has no serial number, phone or
		/// vehicle record; the columns from those tables are then DBNull. Needs a non-null mKey.
		/// </summary>
		void LoadEquipment(Connection inConn)
		{
			// Asssigned Equipment - This will be tricky.  First get the things that have
			// been checked out
			const string qry = "SELECT " +
			  "eq_checkout.*, equipment.Descr, equipment.Cost, equipment.BaseType, " +
			  "SerialNumber, PhoneNumber, PrivateID, License, UnitID " +
			  "FROM eq_checkout " +
			  "LEFT JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index " +
			  "LEFT JOIN serialnumbers ON eq_checkout.FK_SerialNumbers=serialnumbers.PK_Index " +
			  "LEFT JOIN eq_phones ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index " +
			  "LEFT JOIN eq_vehicles ON eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index " +
			  "WHERE FK_Employees=@FK_Employees";
			Query q = new Query(inConn, qry, "eq_checkout");
			q.AddInputParameter("@FK_Employees", mKey.Index);
			System.Data.DataTable t = q.Run();
			SetupEquipment(t);
		}

		//----------------------------------------------------------------------
		// Methods related to the display of history items

		void SetupHistory(System.Data.DataTable dt)
		{
			// When called off the UI thread, this re-enters itself through a synchronous Invoke on
			// the form's thread and returns, because the list view may only be changed on the
			// thread that created it.
			if(base.InvokeRequired)
			{
				SetupHistoryDelegate sd = new SetupHistoryDelegate(SetupHistory);
				Invoke(sd, new object[] {dt});
				return;
			}
			lv_History.Items.Clear();
			lv_History.BeginUpdate();
			// Rows arrive newest first (ORDER BY PK_Index DESC), so the count runs down. With 3
			// rows the newest is numbered 3 and the oldest 1.
			int num = dt.Rows.Count;
			foreach(System.Data.DataRow dr in dt.Rows)
			{
				// FullName is null when the LEFT JOIN finds no user, and it is shown as empty.
				// Descr and Comment go through "as string", so a DBNull there becomes null.
				string fn = dr.IsNull("FullName") ? "" : dr["FullName"] as string;
				// Date is unboxed directly, so every history row must have a non-null Date.
				DateTime dtm = (DateTime)dr["Date"];
				string[] row = new string[] 
					{num.ToString(), dtm.ToShortDateString(), dr["Descr"] as string, dr["Comment"] as string, fn};
				PKListItem i = new PKListItem(dr, row);
				lv_History.Items.Add(i);
				// Events not listed keep the default colours. Some events set the background and
				// others the text colour.
				switch((Employee.EEvents)(int)dr["Event"])
				{
				case Employee.EEvents.eHired:
					i.BackColor = Color.LightGreen;
					break;
				case Employee.EEvents.eAssignedDivision:
					i.BackColor = Color.SeaGreen;
					break;
				case Employee.EEvents.eTerminated:
					i.BackColor = Color.LightPink;
					break;
				case Employee.EEvents.eUnassignedDivision:
					i.BackColor = Color.Salmon;
					break;
				case Employee.EEvents.eAppDenied:
					i.BackColor = Color.LightPink;
					break;
				case Employee.EEvents.eTestFailed:
					i.ForeColor = Color.Red;
					break;
				case Employee.EEvents.eAccomodationRequest:
					i.ForeColor = Color.RoyalBlue;
					break;
				case Employee.EEvents.eAuthorizationGranted:
					i.ForeColor = Color.Green;
					break;
				case Employee.EEvents.eAuthorizationDenied:
					i.ForeColor = Color.Red;
					break;
				case Employee.EEvents.eChangeRank:
					i.ForeColor = Color.RoyalBlue;
					break;
				}
				--num;
			}
			lv_History.EndUpdate();
			lv_History.Enabled = true;
		}

		/// <summary>
		/// Opens and closes its own connection, for reloads after a save when no connection is
		/// passed in.
		/// </summary>
		void LoadHistory()
		{
			Connection c = mConnMgr.Connect(false);
			LoadHistory(c);
			c.Close();
		}

		void LoadHistory(Connection inConn)
		{
			const string qry = "SELECT history.*, users.FullName "+
				"FROM history " +
				"LEFT JOIN users ON history.FK_Users=users.PK_Index " +
				"WHERE history.FK_Employees=@FK_Employees " +
				"ORDER BY history.PK_Index DESC";
			Query q = new Query(inConn, qry, "history");
			q.AddInputParameter("@FK_Employees", mKey.Index);
			System.Data.DataTable t = q.Run();
			SetupHistory(t);
		}

		/// <summary>
		/// Read the information from the database and put it in
		/// the form
		/// </summary>
		void LoadAll()
		{
			// All loaders share one connection in this order. Any exception stops the rest, shows
			// the message and disables b_Save, so a partly loaded form cannot be saved. The inner
			// try ignores a failure of the message box itself.
			try
			{
				Connection c = mConnMgr.Connect(false);
				LoadGeneral(c);
				LoadAddresses(c);
				LoadPhoneNumbers(c);
				LoadEmailAddresses(c);
				LoadLicenses(c);
				LoadSkills(c);
				LoadFringe();
				LoadPhoto(c);
				LoadEquipment(c);
				LoadHistory(c);
				c.Close();
			}
			catch(Exception e)
			{
				try
				{
					MessageBox.Show(this, "A fatal error occurred.  This employee could not be loaded\n\n" +
						e.Message, "Cannot load employee", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					b_Save.Enabled = false;
				}
				catch
				{
				}
			}
			// Runs whether or not loading failed, so the form starts out not dirty.
			mDirty = false;
		}

		// Cleanup
		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// A typed comment is recorded even when nothing else changed, but only for an existing
		/// employee. For a new one the same block further down handles it after the insert has set
		/// mKey.
		/// </summary>
		protected void SaveGeneral()
		{
			// If the user has added a comment then save it regardless of if the entire
			// form needs to be saved.
			if(mKey != null && mDirtyComments && tb_Comments.Text.Length > 0)
			{
				Employee.RecordEvent(mKey, mConnMgr, Employee.EEvents.eComment, tb_Comments.Text);
				Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eComment, "Comment", tb_Comments.Text);
				mDirtyComments = false;
			}

			// If the form is not dirty then tere is nothing to save
			if(!mDirty && mKey != null)
				return;

			// Both paths use the "SET col=value" form, so one column list serves insert and
			// update. AppDate is only written when inserting an applicant. Classification, Status
			// and EmployeeID are only written on insert, so an edit never changes them here.
			bool inserting = mKey == null;
			string qry = (inserting ? "INSERT" : "UPDATE");
			qry += " employees SET " + PrimaryKey.SetMod +
				   ", LastName=@LastName" +
				   ", FirstName=@FirstName" +
				   ", MiddleName=@MiddleName" +
				   ", Suffix=@Suffix" +
				   ", SSN=@SSN" +
				   ", DOB=@DOB" +
				   ", POB=@POB" +
				   ", Race=@Race" +
				   ", Gender=@Gender" +
				   ", Comments=@Comments" +
				   ", PIN=@PIN" +
				   ", Hashed=@Hashed, FK_Divisions=@FK_Divisions";
			if(mKey == null && mClassification == Employee.EClassification.eApplicant )
				qry += ",AppDate=@AppDate";
			if(mKey == null)
				qry += ",Classification=@Classification, Status=@Status, EmployeeID=@EmployeeID";
			if(!inserting)
				qry += " WHERE " + PrimaryKey.WhereClause;

			string fName = tb_FName.Text.Trim();
			string mName = tb_MName.Text.Trim();
			string lName = tb_LName.Text.Trim();
			string suffix = t_Suffix.Text.Trim();

			// Remove SSN mask, if present
			string tmpSSN = SSNFilter.Strip(tb_SSN);

			NonQuery nq = new NonQuery(mConnMgr, qry);
			nq.AddInputParameter("@FirstName", fName);
			nq.AddInputParameter("@MiddleName", mName);
			nq.AddInputParameter("@Suffix", suffix);
			nq.AddInputParameter("@LastName", lName);
			nq.AddInputParameter("@POB", tb_POB.Text.Trim());
			nq.AddInputParameter("@SSN", tmpSSN);
			// An unchecked date picker means no DOB. The null is typed as PrimaryKey and called
			// through QueryBase, which fixes which overload is chosen.
			if(dt_DOB.Checked)
				nq.AddInputParameter("@DOB", dt_DOB.Value);
			else
				((QueryBase)nq).AddInputParameter("@DOB", (PrimaryKey)null);
			nq.AddInputParameter("@Race", cb_Race.SelectedValue);
			nq.AddInputParameter("@FK_Divisions", cb_Division.SelectedValue);

			// The gender code comes from the start of the selected text: "Male…" gives 'M',
			// "Female…" gives 'F', anything else '?'. A null SelectedItem would throw here, and
			// ValidateForSave rejects an empty selection.
			string itStr = cb_Gender.SelectedItem as string;
			if(itStr.StartsWith("Male"))
				nq.AddInputParameter("@Gender", 'M');
			else if(itStr.StartsWith("Female"))
				nq.AddInputParameter("@Gender", 'F');
			else
				nq.AddInputParameter("@Gender", '?');

			if(mKey == null && mClassification == Employee.EClassification.eApplicant )
				nq.AddInputParameter("@AppDate", DateTime.Today);
			if(mKey == null)
			{
				nq.AddInputParameter("@EmployeeID", tb_EmpNum.Text);
				nq.AddInputParameter("@Status", (int)mStatus);
				nq.AddInputParameter("@Classification", (int)mClassification);
			}

			nq.AddInputParameter("@Comments", tb_Comments.Text);
			nq.AddInputParameter("@PIN", tb_PIN.Text);
			nq.AddInputParameter("@Hashed", false);
			if(!inserting)
				mKey.AddWhereParms(nq);
			// An update matches the WHERE parameters. An insert returns the new key, which is
			// stored in mKey, so every later step treats the record as existing.
			if(!inserting)
				nq.Run();
			else
				mKey = nq.Run("employees");
			nq.Close();
			mDirty = false;

			if(inserting)
				Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eOther, "New " + Employee.Classification(mClassification), null);
			else
			{
				Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eOther, "General Information Updated", null);
				// The trimmed names are compared with the loaded snapshot in the order last,
				// first, middle, suffix. The old name is written first-middle-last-suffix:
				// {"Doe","Jane","Q",""} gives "Previous Name: Jane Q Doe ".
				if( mLoadedNames[0].CompareTo(lName) != 0 ||
					mLoadedNames[1].CompareTo(fName) != 0 ||
					mLoadedNames[2].CompareTo(mName) != 0 ||
					mLoadedNames[3].CompareTo(suffix) != 0)
				{
					string str = String.Format("Previous Name: {0} {1} {2} {3}", mLoadedNames[1],
						mLoadedNames[2], mLoadedNames[0], mLoadedNames[3]);
					Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eNameChanged, "Name Changed", str);
					Employee.RecordEvent(mKey, mConnMgr, Employee.EEvents.eNameChanged, str);
				}
					
			}
			// Refreshes the snapshot, so a later save compares against what was just written.
			mLoadedNames = new string[] { lName, fName, mName, suffix };

			// For an existing employee the top block has already cleared mDirtyComments, so this
			// only fires after an insert and the comment is never recorded twice.
			if(mKey != null && mDirtyComments && tb_Comments.Text.Length > 0)
			{
				Employee.RecordEvent(mKey, mConnMgr, Employee.EEvents.eComment, tb_Comments.Text);
				Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eComment, "Comment", tb_Comments.Text);
				mDirtyComments = false;
			}

			// SelectedValue is unboxed as long, so the division combo's values must be boxed
			// longs.
			if(mDefDivision != null && mDefDivision.Index != (long)cb_Division.SelectedValue)
				Employee.RecordEvent(mKey, mConnMgr, Employee.EEvents.eAssignedHomeDivision,
					"Changed home division to " + cb_Division.Text, new PrimaryKey(cb_Division.SelectedValue, PrimaryKey.EOwner.eUnknown), PrimaryKey.EOwner.eDivision);

			LoadHistory();
		}

		/// <summary>
		/// Does nothing without new photo data. Otherwise it always inserts a new empphotos row
		/// dated mPhotoDate and never updates an existing one.
		/// </summary>
		protected void SavePhoto()
		{
			if(mNewPhotoData == null)
				return;

			const string insQry = "INSERT empphotos SET Photo=@Photo,PhotoType=@PhotoType,Date=@Date,FK_Employees=@FK_Employees";
			NonQuery nq = new NonQuery(mConnMgr, insQry);
			nq.AddInputParameter("@Photo", mNewPhotoData);
			nq.AddInputParameter("@PhotoType", mNewPhotoExt);
			nq.AddInputParameter("@Date", mPhotoDate);
			nq.AddInputParameter("@FK_Employees", mKey);
			nq.Run();
			nq.Close();
			Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eOther, "Photo Updated", null);
			LoadHistory();
		}

		/// <summary>
		/// Every child control of the panel must be an ItemBaseForm, or the foreach cast throws
		/// InvalidCastException. An unsaved employee has no key to link the items to, so they are
		/// skipped.
		/// </summary>
		protected void SavePanels(Panel inPanel)
		{
			if(mKey == null)
				return;
			foreach(ItemBaseForm ibf in inPanel.Controls)
				ibf.Save(mConnMgr, mKey, ItemBaseForm.ELinkTable.eEmployees);
		}

		protected void SaveAddresses()
		{
			SavePanels(p_Addresses);
		}

		protected void SavePhoneNumbers()
		{
			SavePanels(p_PhoneNums);
		}

		protected void SaveEmailAddresses()
		{
			SavePanels(p_Emails);
		}

		protected void SaveLicenses()
		{
			SavePanels(p_Licenses);
		}

		protected void SaveSkills()
		{
			SavePanels(p_Skills);
		}

		/// <summary>
		/// A null list means no fringe entries were loaded, so there is nothing to save.
		/// </summary>
		protected void SaveFringe()
		{
			if(mFringe == null)
				return;
			foreach(EmpFringe ef in mFringe)
				ef.Save(mConnMgr);
		}

		//----------------------------------------------------------------------
		// Methods related to saving in the background

		protected void SaveThread()
		{
			// Saves and closes. UI work is routed back to the form's thread through the Invoke
			// checks in SetupHistory and CloseWindow.
			Save(true);
		}

		private void CloseWindow()
		{
			if(base.InvokeRequired)
			{
				CloseWindowDelegate cwd = new CloseWindowDelegate(CloseWindow);
				Invoke(cwd);
				return;
			}
			Close();
		}

		protected bool Save(bool inCloseAfterSave)
		{
			// The steps commit one by one. An exception stops the remaining ones, but earlier
			// steps stay written, since no transaction is used here.
			try
			{
				// First perform a save on data in the sub-classes
				SaveGeneral();
				SavePhoto();
				SaveAddresses();
				SavePhoneNumbers();
				SaveEmailAddresses();
				SaveLicenses();
				SaveSkills();
				SaveFringe();

				// The form is not dirty any longer
				mDirty = false;

				// If the employee list is open then signal it to update itself
				try
				{
					// Any failure while refreshing the employee list is ignored, so it cannot turn
					// a completed save into a reported failure.
					EmployeeList el = (EmployeeList)mMainForm.GetWindow(typeof(EmployeeList));
					if(el != null)
						el.UpdateEmployee(mKey);
				}
				catch {}

					// Close the window if necessary
				if(inCloseAfterSave)
				{
					mWindows.Remove(this);
					CloseWindow();
				}
				return true;
			}
			catch(Exception e)
			{
				// The error is only shown when closing was requested. Otherwise the caller just
				// gets false.
				if(inCloseAfterSave)
				{
					BringToFront();
					MessageBox.Show(this, "The employee could not be saved.\n\n" + e.Message,
						"Error while saving", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				return false;
			}
		}
		
		//----------------------------------------------------------------------
		// Validation support

		/// <summary>
		/// See if only one employee\applicant has this value stored in the
		/// specific field
		/// </summary>
		/// <param name="inField">Name of the field to test</param>
		/// <param name="inValue">Supposedly unique value</param>
		/// <returns>True if the value is unique in the field given, false otherwise</returns>
		protected bool TestUniqueField(string inField, string inValue)
		{
			bool ret = true;
			const string qry = "SELECT PK_Index FROM employees WHERE {0}=@{0} AND " +
				"(Classification=@Emp OR Classification=@App)";
			string qry2 = String.Format(qry, inField);
			Query q = new Query(mConnMgr, qry2, "employees", false);
			q.AddInputParameter("@Emp", (int)Employee.EClassification.eEmployee);
			q.AddInputParameter("@App", (int)Employee.EClassification.eApplicant);
			q.AddInputParameter("@" + inField, inValue);
			System.Data.DataTable t = q.Run();
			q.Close();
			// The value counts as unique when there is no match, or exactly one match that is this
			// record. So a new record (mKey null) with one match fails, and two matches fail even
			// if one is this record.
			if(t.Rows.Count != 0)
			{
				ret = false;
				if(t.Rows.Count == 1
					&& mKey != null
					&& new PrimaryKey(t.Rows[0], PrimaryKey.EOwner.eUnknown) == mKey)
					ret = true;
			}
			return ret;
		}

		/// <summary>
		/// Returns null when everything is valid, otherwise one tab-indented line per problem.
		/// </summary>
		protected string ValidateForSave(bool inShowErrors)
		{
			string err = "";

			// SSN, EMP #, and PIN number must be unique
			if(mClassification == Employee.EClassification.eEmployee)
			{
				// The employee number is required and must be unique only for employees.
				if(tb_EmpNum.Text.Length == 0)
					err += "\t- Employee Number must be set\n";
				else if(!TestUniqueField("EmployeeID", tb_EmpNum.Text))
					err += "\t- Employee Number must be unique\n";
			}
			if(mClassification == Employee.EClassification.eEmployee || mClassification == Employee.EClassification.eApplicant)
			{
				// Emptiness is checked on the raw text, but uniqueness on the SSN with its mask
				// stripped, which matches how SaveGeneral stores it.
				if(tb_SSN.Text.Length == 0)
					err += "\t- SSN must be set\n";
				else if(!TestUniqueField("SSN", SSNFilter.Strip(tb_SSN.Text)))
					err += "\t- SSN must be unique\n";
			}

			// A PIN is required only for active employees, but any PIN that is entered must be
			// unique.
			if(tb_PIN.Text.Length == 0)
			{
				if(mClassification == Employee.EClassification.eEmployee && mStatus == Employee.EStatus.eActive)
					err += "\t- PIN\\Password must be set\n";
			}
			else if(!TestUniqueField("PIN", tb_PIN.Text))
				err += "\t- PIN\\Password must be unique\n";

			if(tb_LName.Text.Length == 0)
				err += "\t- Last name must be set\n";
			if(tb_FName.Text.Length == 0)
				err += "\t- First name must be set\n";
			if(cb_Gender.SelectedIndex == -1)
				err += "\t- Gender must be set\n";
			if(cb_Race.SelectedIndex == -1)
				err += "\t- Race must be set\n";
			if(mClassification == Employee.EClassification.eEmployee || mClassification == Employee.EClassification.eApplicant)
			{
				if(tb_POB.Text.Length == 0)
					err += "\t- POB must be set";
				if(dt_DOB.Checked)
				{
					// The birth date must lie at least 15 years before today. For a DOB where
					// adding 15 years gives a date after today, the entry is rejected.
					if(dt_DOB.Value.AddYears(15) > DateTime.Today)
						err += "\t- Date of birth is invalid";
				}
			}
			if(err.Length == 0)
				return null;
			if(inShowErrors)
				ShowSaveErrorsDialog(err);
			return err;
		}

		protected void ShowSaveErrorsDialog(string inMessage)
		{
			MessageBox.Show(this, "The employee cannot be saved.  The following fields are not valid:\n\n" + inMessage,
				"Invalid Entries", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		//----------------------------------------------------------------------
		// Controller methods
		protected void StartSave()
		{
			// Saves and closes without calling ValidateForSave first.
			Save(true);
		}
	}
}
