/*
 * Event handlers for an employee edit form. Add buttons put new list controls into their panels.
 * Workflow menu items first validate and save the record, then call a static Employee operation,
 * take the new status, classification or dates back through out parameters, and refresh the status
 * display and history. Photo handlers keep the picked or captured image bytes in fields for a
 * later save, or write the stored photo to a file. The remaining handlers cover equipment dialogs,
 * PIN assignment, division changes and the age label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Net.Mail;
using System.Net;
using HQ.App;

namespace HQ
{
	public partial class EditEmployee : System.Windows.Forms.Form
	{
        #region Form Events
        private void EditEmployee_Closed(object sender, EventArgs e)
        {
            // Takes this form out of the shared window list once it has closed.
            mWindows.Remove(this);
		}
        #endregion Form Events

		private void b_AddAddr_Click(object sender, EventArgs e)
		{
			// The new control is created with the connection manager so it can look up its own
			// data; the panel layout is left to PanelHelper.
			PanelHelper.InsertNewControl(new AddressListControl(mConnMgr, POI.EStyle.eEmployeeAddr), p_Addresses, true, false);
		}

		private void b_AddPhoneNum_Click(object sender, EventArgs e)
		{
			PanelHelper.InsertNewControl(new PhoneNumListControl(mConnMgr), p_PhoneNums, true, false);
		}

		private void b_AddEmail_Click(object sender, EventArgs e)
		{
			PanelHelper.InsertNewControl(new EmailListControl(mConnMgr), p_Emails, true, false);
		}

		private void b_AddTOPSEmail_Click(object sender, EventArgs e)
		{
			// Both the email type and the address pattern are server settings, with the second
			// argument used as the default. In the pattern, {0} is the first name and {1} the last
			// name.
			string emailType = mConnMgr.GetServerValue("TOPS_EMAIL_TYPE", "VALMEMEX", false);
			string emailFormat = mConnMgr.GetServerValue("TOPS_EMAIL_FORMAT", "{0}.{1}@mail.example", false);
			string address = null;
			string password = "";
			int suffix = 0;
			string sql = "SELECT COUNT(*) FROM emails WHERE Address=@Address";
			// One query object is reused for every candidate address and is reset before each run.
			Query query = new Query(mConnMgr, sql, "emails", false);

			// find an address that is not yet in use, appending a number to the last name if needed
			while (address == null)
			{
				// The first pass uses the plain last name. Each taken address makes the next pass
				// append the suffix. With first name Ann and last name Lee, the tries are Ann.Lee,
				// then Ann.Lee1, then Ann.Lee2, until the count comes back zero.
				string lastName = tb_LName.Text;
				if (suffix > 0)
					lastName += suffix.ToString();

				address = string.Format(emailFormat, tb_FName.Text, lastName);
				query.Reset(sql);
				query.AddInputParameter("@Address", (object)address);
				// COUNT(*) is cast to long, so the provider must return a 64-bit value here.
				if ((long)query.Run().Rows[0][0] > 0L)
					address = null;
				suffix++;
			}
			query.Close();

			// The password is built from a server-configured format whose {0} slot takes four
			// digits.
			string passwordFormat = mConnMgr.GetServerValue("PSBAccountPasswordFormat", "PASSWORD_FORMAT_{0}", false);
			string digits;
			// When the SSN box holds at least four characters, its last four are used. Otherwise a
			// random number is drawn; the upper bound of GetInt32 is exclusive, so the range is
			// 1000 to 9998.
			if (tb_SSN.Text.Length >= 4)
				digits = tb_SSN.Text.Substring(tb_SSN.Text.Length - 4, 4);
			else
				digits = RandomNumberGenerator.GetInt32(1000, 9999).ToString();
			password = string.Format(passwordFormat, digits);

			// The generated address and password are passed to the new email row, which is added
			// to the email panel like a manually added one.
			PanelHelper.InsertNewControl(new EmailListControl(mConnMgr, emailType, address, password), p_Emails, true, false);

			// Holding Shift while clicking also copies the new address to the clipboard.
			if (HQ.App.Utilities.IsShiftKeyDown())
				Clipboard.SetText(address);
		}

		private void b_AddLicense_Click(object sender, EventArgs e)
		{
			PanelHelper.InsertNewControl(new LicenseListControl(mConnMgr, true), p_Licenses, true, false);
		}

		private void b_AddSkill_Click(object sender, EventArgs e)
		{
			PanelHelper.InsertNewControl(new SkillListControl(mConnMgr), p_Skills, true, false);
		}

		protected void DoCancel()
		{
			// Setting mCancel before Close tells EditEmployee_Closing to skip its unsaved-changes
			// prompt.
			mCancel = true;
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void b_Cancel_Click(object sender, EventArgs e)
		{
			DoCancel();
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			// ValidateForSave returns null when the record passes, and only then does the save
			// start.
			if (ValidateForSave(true) == null)
				StartSave();
		}

		private void EditEmployee_Closing(object sender, CancelEventArgs e)
		{
			// The prompt appears only for a close that did not come through DoCancel and only when
			// there are changes.
			if (!mCancel && Dirty)
			{
				DialogResult result = MessageBox.Show(this, "Would you like to save the changes to this employee?", "Save Employee", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (result == DialogResult.Cancel)
				{
					// Cancel keeps the form open with its edits.
					e.Cancel = true;
					return;
				}
				if (result == DialogResult.Yes)
				{
					// Yes starts the save and still cancels this close, so the window stays open
					// for now. No falls through and lets the form close without saving.
					StartSave();
					e.Cancel = true;
				}
			}
		}

		private void SelectNewPhoto()
		{
			if (choosePicture.ShowDialog() == DialogResult.Cancel)
				return;

			try
			{
				// The image is decoded from one stream for display. The file is then opened a
				// second time below to keep its raw bytes.
				Stream stream = choosePicture.OpenFile();
				pic_Photo.Image = new Bitmap(stream);
				stream.Close();

				FileInfo info = new FileInfo(choosePicture.FileName);
				// The file's last write time and extension are kept with the photo so SetPhotoInfo
				// can show them and the save can store them.
				mPhotoDate = info.LastWriteTimeUtc;
				mNewPhotoExt = info.Extension;
				SetPhotoInfo();

				BinaryReader reader = new BinaryReader(info.Open(FileMode.Open));
				// The whole file is read as raw bytes. The cast to int assumes the file is under 2
				// GB.
				mNewPhotoData = reader.ReadBytes((int)info.Length);
				reader.Close();
				// A new photo marks the record dirty so closing the form prompts to save it.
				Dirty = true;
			}
			catch (Exception ex)
			{
				// Any failure in decoding, reading or the file info lands here, and the user is
				// shown the exception message.
				MessageBox.Show(this, "The selected file could not be loaded.  It may not be a valid image file or you may not have permission to access the file.\n\n" + ex.Message, "Error Selecting Photo", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void SavePhotoToDisk()
		{
			try
			{
				// Only the most recent stored picture for this employee is exported. With no saved
				// picture, the method returns without showing anything.
				PrimaryKey photoKey = Employee.GetLastPictureKey(mConnMgr, mKey);
				if (photoKey == null)
					return;

				string sql = "SELECT * FROM empphotos WHERE PK_Index=@EmpPhoto";
				Query query = new Query(mConnMgr, sql, "empphotos", false);
				photoKey.AddWhereParms(query, "@EmpPhoto");
				DataTable table = query.Run();
				query.Close();

				if (table.Rows.Count > 0)
				{
					DataRow row = table.Rows[0];
					if (!row.IsNull("Photo"))
					{
						byte[] data = (byte[])row["Photo"];
						string ext = row["PhotoType"] as string;
						// A stored photo with no type is written with a .jpg extension.
						if (ext == null)
							ext = ".jpg";

						// The suggested file name is "Last, First" plus the extension.
						sfd_Photo.FileName = tb_LName.Text + ", " + tb_FName.Text + ext;
						if (sfd_Photo.ShowDialog(this) == DialogResult.Cancel)
							return;

						Stream stream = sfd_Photo.OpenFile();
						stream.Write(data, 0, data.Length);
						stream.Seek(0L, SeekOrigin.Begin);
						stream.Close();
					}
				}
			}
			catch
			{
			}
		}

		private void b_Photo_Click(object sender, EventArgs e)
		{
			// A photo picked in this session exists only in memory, while the save-to-disk path
			// reads the stored photo from the database. So with new data pending, or with no image
			// shown, the handler goes straight to picking.
			if (mNewPhotoData != null)
			{
				SelectNewPhoto();
				return;
			}
			if (pic_Photo.Image == null)
			{
				SelectNewPhoto();
				return;
			}

			// Yes picks a new picture, No exports the stored one, and Cancel does nothing.
			DialogResult result = MessageBox.Show(this, "Would you like to add a new picture or save the existing picture to disk?  (click Yes to add a new picture or No to save the current one to disk)", "Save Picture", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (result == DialogResult.Cancel)
				return;
			if (result == DialogResult.Yes)
			{
				SelectNewPhoto();
				return;
			}
			SavePhotoToDisk();
		}

		private bool AssignPIN()
		{
			// The PIN is derived by Employee.AssignPIN from the classification and the SSN text.
			// The result is written to the box even when it is null or empty.
			string pin = Employee.AssignPIN(mConnMgr, mClassification, tb_SSN.Text);
			tb_PIN.Text = pin;
			// Success means a non-empty PIN came back.
			return pin != null && pin.Length > 0;
		}

		private void tb_SSN_Leave(object sender, EventArgs e)
		{
			// Leaving the SSN box fills the PIN only when it is still empty, so an existing PIN is
			// never replaced here.
			if (tb_PIN.Text.Length == 0)
				AssignPIN();
		}

		private void b_AssignPIN_Click(object sender, EventArgs e)
		{
			// Applicants may get a PIN without an SSN; other classifications need at least four
			// SSN characters.
			if (tb_SSN.Text.Length < 4 && mClassification != Employee.EClassification.eApplicant)
			{
				MessageBox.Show(this, "To auto-assign a PIN, the SSN must be set.", "Error");
				return;
			}
			if (!AssignPIN())
				MessageBox.Show(this, "A unique PIN\\Password could not be auto-assigned.", "Error");
		}

		private void mi_AppComplete_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			// Save(false) must succeed first so the operation works on a stored record with a key.
			if (!Save(false))
				return;
			// mStatus is overwritten through the out parameter, and only on success are the status
			// controls and history refreshed.
			if (Employee.ApplicationComplete(mConnMgr, mKey, out mStatus))
			{
				StatusChanged();
				LoadHistory();
			}
		}

		private void mi_ReviewApp_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			Employee.ReviewApplication(mConnMgr, mKey, mMainForm);
		}

		private void mi_School_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			if (Employee.ScheduleForSchool(mConnMgr, mKey))
				LoadHistory();
		}

		private void mi_DeleteDupApp_Click(object sender, EventArgs e)
		{
			// A record that was never saved has no key to delete, so the user is told to cancel
			// instead.
			if (mKey == null)
			{
				MessageBox.Show(this, "This record has not been saved.  Please click Cancel if you do not want to keep this record.", "Delete?", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			Employee.DeleteApplicant(mConnMgr, mKey);
		}

		private void mi_Hire_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			if (Employee.Hire(mConnMgr, mKey, out mStatus, out mClassification, out mHireDate))
			{
				// After hiring, the PIN and employee number are read back from the employees row
				// so the form shows the stored values. The current text is passed along to
				// QuickQuery.
				tb_PIN.Text = Query.QuickQuery(mConnMgr, mKey, "employees", "PIN", tb_PIN.Text);
				tb_EmpNum.Text = Query.QuickQuery(mConnMgr, mKey, "employees", "EmployeeID", tb_EmpNum.Text);
				// The hire date was returned through mHireDate. This flag marks it as set for the
				// rest of the form.
				mHasHireDate = true;
				StatusChanged();
				LoadHistory();
			}
		}

		private void mi_Leave_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			if (Employee.ScheduleLeave(mConnMgr, mKey))
				LoadHistory();
		}

		private void mi_Terminate_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			if (Employee.Terminate(mConnMgr, mKey, out mStatus, out mTermDate, out mEligibleForRehire))
			{
				mHasTermDate = true;
				StatusChanged();
				LoadHistory();
			}
		}

		private void mi_Receive_Click(object sender, EventArgs e)
		{
			// A new record is validated and saved only to obtain a key. An existing one opens the
			// dialog without saving pending edits.
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			if (new Receive(mKey, mConnMgr).ShowDialog() == DialogResult.OK)
				LoadHistory();
		}

		private void ReloadAfterEquipmentChange()
		{
			// All three reloads share one connection, which is closed afterwards.
			Connection conn = mConnMgr.Connect(false);
			LoadEquipment(conn);
			LoadHistory(conn);
			LoadPhoneNumbers(conn);
			conn.Close();
		}

		private void mi_CheckOut_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			CheckOut_Equipment dlg = new CheckOut_Equipment(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey);
			if (dlg.ShowDialog(this) == DialogResult.OK)
				ReloadAfterEquipmentChange();
		}

		private void mi_CheckIn_Click(object sender, EventArgs e)
		{
			if (mKey == null)
				return;
			CheckIn_Equipment dlg = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey);
			if (dlg.ShowDialog(this) == DialogResult.OK)
				ReloadAfterEquipmentChange();
		}

		private void b_CheckinEquipment_Click(object sender, EventArgs e)
		{
			if (mKey == null)
				return;
			CheckIn_Equipment dlg = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey);
			if (dlg.ShowDialog(this) == DialogResult.OK)
				ReloadAfterEquipmentChange();
		}

		private void b_CheckoutEquipment_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			CheckOut_Equipment dlg = new CheckOut_Equipment(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey);
			if (dlg.ShowDialog(this) == DialogResult.OK)
				ReloadAfterEquipmentChange();
		}

		private void b_CheckinUniforms_Click(object sender, EventArgs e)
		{
			if (mKey == null)
				return;
			// Uniform check-in uses the same equipment check-in dialog.
			CheckIn_Equipment dlg = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey);
			if (dlg.ShowDialog(this) == DialogResult.OK)
				ReloadAfterEquipmentChange();
		}

		private void b_CheckoutUniforms_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			UniformCheckOut dlg = new UniformCheckOut(mConnMgr, mKey);
			if (dlg.ShowDialog(this) == DialogResult.OK)
				ReloadAfterEquipmentChange();
		}

		private void mi_Firearms_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			FirearmRegistry dlg = new FirearmRegistry(mConnMgr, mKey);
			dlg.ShowDialog(this);
		}

		protected void ShowChecklist()
		{
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			// Both the menu item and the button route through here, so the save-before-open rule
			// lives in one place.
			EmploymentChecklist.Open(mConnMgr, mKey);
		}

		private void mi_EmpChecklist_Click(object sender, EventArgs e)
		{
			ShowChecklist();
		}

		private void b_Checklist_Click(object sender, EventArgs e)
		{
			ShowChecklist();
		}

		private void b_HistAddComment_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			GetComment dlg = new GetComment(GetComment.EButtonStyle.eOKCancel, "Add Comment", null, null, null);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;
			// An empty comment is treated like Cancel and nothing is recorded.
			if (dlg.Comment.Length == 0)
				return;

			// The comment is written twice: once as an event and once as a history entry, which
			// the history list then reloads.
			Employee.RecordEvent(mKey, mConnMgr, Employee.EEvents.eComment, dlg.Comment);
			Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eComment, "Comment", dlg.Comment);
			LoadHistory();
		}

		private void mi_Pickup_Click(object sender, EventArgs e)
		{
			if (mKey == null)
				return;
			PickUp dlg = new PickUp(mConnMgr, mKey);
			dlg.ShowDialog(this);
		}

		private void mi_Authorizations_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			Employee.ManageAuthorizations(mConnMgr, mKey);
			LoadHistory();
		}

		private void mi_IncidentReports_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			IncidentReports dlg = new IncidentReports(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey);
			dlg.ShowDialog(this);
		}

		private void mi_Counseling_Click(object sender, EventArgs e)
		{
			// The permission check runs before any save, so a user without access never triggers a
			// save.
			if (!mConnMgr.CheckPermission(Permissions.kViewCounselStmts, null))
				return;
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			CounselingStatements dlg = new CounselingStatements(mConnMgr, mKey, tb_LName.Text + ", " + tb_FName.Text);
			dlg.ShowDialog(this);
		}

		private void mi_UniformsIn_Click(object sender, EventArgs e)
		{
			// Uniform check-in from the menu reuses the equipment check-in handler.
			mi_CheckIn_Click(sender, e);
		}

		private void mi_UniformsOut_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				if (ValidateForSave(true) != null)
					return;
				if (!Save(false))
					return;
			}
			UniformCheckOut dlg = new UniformCheckOut(mConnMgr, mKey);
			// Unlike the uniform checkout button, this path reloads only the history.
			if (dlg.ShowDialog(this) == DialogResult.OK)
				LoadHistory();
		}

		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Changes made while the form is loading are ignored, so no authorization check or ID
			// assignment runs.
			if (mLoading)
				return;

			// SelectedValue is cast to long, so the combo's values must be boxed longs.
			PrimaryKey division = new PrimaryKey((long)cb_Division.SelectedValue, PrimaryKey.EOwner.eUnknown);
			if (mKey != null && mClassification == Employee.EClassification.eEmployee)
			{
				string missing = "";
				// Only saved records with the employee classification are checked. When
				// authorizations are missing and the user answers No, the selection goes back to
				// mDefDivision. The default button is No.
				if (!Employee.VerifyDivisionalAuthorizations(mConnMgr, mKey, ref missing, division) &&
					MessageBox.Show(this, "This employee is not eligible for assignment to " + cb_Division.Text + ".  Do you want to override the required authorizations and assign the employee to this division?\n\n" + missing, "Authorization Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				{
					cb_Division.SelectedValue = mDefDivision.Index;
					return;
				}
			}

			// A new employee whose number box is editable gets the next employee ID for the chosen
			// division.
			if (mClassification == Employee.EClassification.eEmployee && tb_EmpNum.Enabled && mKey == null)
				tb_EmpNum.Text = Employee.GetNextEmployeeID(mConnMgr, division);
		}

		private void mi_PrintLicPic_Click(object sender, EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_View))
				return;
			Employee.PrintLicensePicture(mConnMgr, mKey);
		}

		private void mi_RptEquipment_Click(object sender, EventArgs e)
		{
			Equipment.CheckoutReport(mConnMgr, mKey, PrimaryKey.EOwner.eEmployee, true);
		}

		private void mi_PrintBadge_Click(object sender, EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_View))
				return;
			Employee.PrintBadge(mConnMgr, mKey);
		}

		private void mi_RptDetail_Click(object sender, EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_View))
				return;
			// The detail report runs on mKey alone; the null and false arguments pass no further
			// options.
			Employee.DetailReport(mConnMgr, mKey, null, null, null, false);
		}

		private void mi_HoldApplication_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			if (Employee.HoldApplication(mConnMgr, mKey, out mStatus))
			{
				StatusChanged();
				LoadHistory();
			}
		}

		private void mi_AppDeny_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			if (Employee.DenyApplication(mConnMgr, mKey, out mStatus))
			{
				StatusChanged();
				LoadHistory();
			}
		}

		private void mi_Availability_Click(object sender, EventArgs e)
		{
			Availability dlg = new Availability(mConnMgr, mKey);
			dlg.ShowDialog(this);
		}

		private void mi_ReOpenApp_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			if (Employee.ReOpenApplication(mConnMgr, mKey, out mStatus, out mClassification))
			{
				StatusChanged();
				LoadHistory();
			}
		}

		private void b_CallNotes_Click(object sender, EventArgs e)
		{
			// use the focused phone number, otherwise the first one
			PrimaryKey phoneKey = null;
			// Each child of p_PhoneNums is cast to PhoneNumListControl, so the panel must hold
			// only those. The focused row wins; otherwise the first row's key is kept. With no
			// rows, the key stays null.
			foreach (PhoneNumListControl control in p_PhoneNums.Controls)
			{
				if (control.ContainsFocus)
				{
					phoneKey = control.Key;
					break;
				}
				if (phoneKey == null)
					phoneKey = control.Key;
			}
			new CallNotes(mConnMgr, mKey, phoneKey, tb_FName.Text + " " + tb_LName.Text).Show();
		}

		private void mi_RankTitle_Click(object sender, EventArgs e)
		{
			// Both the rank and the title permission are required before the dialog opens.
			if (!mConnMgr.Allows(Permissions.kEmployee_SetRank))
				return;
			if (!mConnMgr.Allows(Permissions.kEmployee_SetTitle))
				return;
			if (mKey == null)
			{
				MessageBox.Show(this, "Employee must be saved before Rank and Title can be set.", "Rank and Title");
				return;
			}
			Rank_Title dlg = new Rank_Title(mConnMgr, mKey);
			dlg.ShowDialog(this);
		}

		private void mi_Interview_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			if (Employee.ScheduleInterview(mConnMgr, mKey))
				LoadHistory();
		}

		private void mi_Tests_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				MessageBox.Show(this, "Employee must be saved before Tests can be edited.", "Edit Tests");
				return;
			}
			TestList dlg = new TestList(mConnMgr, mKey);
			dlg.ShowDialog(this);
			LoadHistory();
		}

		private void lv_History_DoubleClick(object sender, EventArgs e)
		{
			if (lv_History.SelectedItems.Count == 0)
				return;
			// Selected items are cast to PKListItem, so the history list must be filled with that
			// type.
			PKListItem item = (PKListItem)lv_History.SelectedItems[0];
			HistoryEntry dlg = new HistoryEntry(mConnMgr, item.Key);
			dlg.ShowDialog(this);
		}

		private void mi_ChangeToContractor_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			if (Employee.ContractWith(mConnMgr, mKey, out mStatus, out mHireDate))
			{
				mHasHireDate = true;
				StatusChanged();
				LoadHistory();
			}
		}

		private void mi_AAPData_Click(object sender, EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_EEOC))
				return;
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;

			AAPData dlg = new AAPData(mConnMgr, mKey);
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				LoadHistory();

				// After the dialog, Race is read back from the row so the combo matches the stored
				// value. A result that is not exactly one row leaves the combo unchanged.
				string sql = "SELECT Race FROM employees WHERE " + PrimaryKey.WhereClause;
				Query query = new Query(mConnMgr, sql, "employees", false);
				mKey.AddWhereParms(query);
				DataTable table = query.Run();
				query.Close();
				if (table.Rows.Count != 1)
					return;
				cb_Race.SelectedValue = table.Rows[0]["Race"];
			}
		}

		private void mi_Documents_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			Documents dlg = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey);
			dlg.ShowDialog(this);
			LoadHistory();
		}

		private void mi_Payroll_Click(object sender, EventArgs e)
		{
			if (ValidateForSave(true) != null)
				return;
			if (!Save(false))
				return;
			PayrollDetails dlg = new PayrollDetails(mConnMgr, mKey);
			dlg.ShowDialog(this);
			LoadHistory();
		}

		private void b_Camera_Click(object sender, EventArgs e)
		{
			// CreateCamera may return null, and then nothing happens.
			ICameraForm camera = CameraForm.CreateCamera(mConnMgr, "EditEmployee");
			if (camera == null)
				return;
			if (camera.ShowDialog(this) == DialogResult.Cancel)
				return;

			// The camera's photo replaces any pending photo data, even when it is null. The image,
			// extension and date are updated only when data came back.
			mNewPhotoData = camera.Photo;
			if (mNewPhotoData != null)
			{
				MemoryStream stream = new MemoryStream(mNewPhotoData);
				Bitmap bitmap = new Bitmap(stream);
				pic_Photo.Image = bitmap;
				stream.Close();
				mNewPhotoExt = camera.Ext;
				mPhotoDate = camera.PhotoDateTime;
			}
			// SetPhotoInfo runs on both paths, so the info display follows the current fields.
			SetPhotoInfo();
		}

		private void employeeeToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}

		private void lv_Equipment_DoubleClick(object sender, EventArgs e)
		{
			if (lv_Equipment.SelectedItems.Count == 0)
				return;

			EqListItem item = (EqListItem)lv_Equipment.SelectedItems[0];
			GetOneDate dlg = new GetOneDate("Please set the expiration date for this item", item.Exp);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			// The chosen date, or no date, is stored on the list item first so the update and the
			// history text use the same value.
			item.Exp = dlg.GetDate;
			string sql = "UPDATE eq_checkout SET Exp=@Exp WHERE " + PrimaryKey.WhereClause;
			NonQuery update = new NonQuery(mConnMgr, sql);
			item.Key.AddWhereParms(update);
			// A missing date is sent as a null cast to PrimaryKey to select that overload, which
			// clears Exp. Otherwise the date value is sent.
			if (!item.Exp.HasValue)
				update.AddInputParameter("@Exp", (PrimaryKey)null);
			else
				update.AddInputParameter("@Exp", (object)item.Exp.Value);
			update.Run();
			update.Close();

			// An empty expiry is logged as "indefinite". Sub-items 1 and 2 of the row are appended
			// to identify the item.
			string expText = !item.Exp.HasValue ? "indefinite" : item.Exp.Value.ToShortDateString();
			Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eOther, "Expiration date changed", expText + " - " + item.SubItems[1].Text + " " + item.SubItems[2].Text);
			LoadHistory();
		}

		private void tb_LName_TextChanged(object sender, EventArgs e)
		{
			// Both name boxes refresh the title bar on every keystroke.
			SetupTitleBar();
		}

		private void tb_FName_TextChanged(object sender, EventArgs e)
		{
			SetupTitleBar();
		}

		private void CalcAge()
		{
			// Age is the difference in years, minus one if this year's birthday has not come yet.
			// For example, with a birthday in month 6 on day 15, checked in month 6 on day 14, the
			// year difference is reduced by one.
			int age = DateTime.Now.Year - dt_DOB.Value.Year;
			if (DateTime.Now.Month < dt_DOB.Value.Month || (DateTime.Now.Month == dt_DOB.Value.Month && DateTime.Now.Day < dt_DOB.Value.Day))
				age--;
			l_Age.Text = string.Format("{0}", age);
		}

		private void dt_DOB_ValueChanged(object sender, EventArgs e)
		{
			CalcAge();
		}

		private void b_AltDivs_Click(object sender, EventArgs e)
		{
			HandleAltDivisions();
		}
	}
}
