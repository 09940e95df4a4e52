/*
 * Describes one background-check site built from a data row. It holds the login page address and
 * the names of its form elements, the search page address and its field names, the button names,
 * and the text that marks a search with no records. The constructor copies each column into a
 * property, although several column names differ from the property names. User-specific
 * credentials replace the site's default login when they are present. The search address has the
 * resolved login name substituted into it.
 */
using System;
using System.Data;

namespace HQ.BackgroundChecks
{
	public class BCSite
	{
		//========================================================================================
		public	string			SiteName { get; set; }
		/// <summary>
		/// Left null when FK_TestTypes is null.
		/// </summary>
		public	PrimaryKey		TestTypeKey { get; set; }
		/// <summary>
		/// The constructor never sets this, so a new site starts with false.
		/// </summary>
		public	bool			IsLoggedIn { get; set; }

		// Login stuff
		public	string			LoginURL { get; set; }
		public	string			LoginRedirect { get; set; }
		public	string			LoginResetText { get; set; }
		public	string			LoginResetLink { get; set; }
		public	string			LoginName { get; set; }
		public	string			LoginPwd { get; set; }
		public	string			Field_LoginName { get; set; }
		public	string			Field_Password { get; set; }
		public	string			Field_LoginOther1 { get; set; }
		public	string			Value_LoginOther1 { get; set; }
		public	string			Cookie_Login { get; set; }
		public	string			Button_Login { get; set; }
		public	string			Login_AgreeCheck { get; set; }
		public	string			Login_AgreeButton { get; set; }

		// Search stuff
		public	string			SearchURL { get; set; }
		public	string			SearchTag { get; set; }
		public	bool			StopBodyScript { get; set; }
		public	bool			SimpleResetOnReSearch { get; set; }
		public	bool			ResetFieldsAfterSearch { get; set; }
		public	bool			RemoveCompoundNames { get; set; }

		// Search fields
		public	string			Field_FName { get; set; }
		public	string			Field_MName { get; set; }
		public	string			Field_LName { get; set; }
		public	string			Field_DOB { get; set; }
		public	string			Field_DOB_Month { get; set; }
		public	string			Field_DOB_Day { get; set; }
		public	string			Field_DOB_Year { get; set; }
		public	string			Field_SSN { get; set; }
		public	string			Field_CompoundSearch { get; set; }
		public	string			Value_CompoundSearch { get; set; }

		// Search button
		public	string			Button_Search { get; set; }
		public	string			Button_Confirm { get; set; }
		public	string			Text_NoRecordsInd { get; set; }

		//=================================================================================
		public BCSite(DataRow row)
		{
			// nameof ties this column name to the property name, so renaming the property changes
			// which column is read. For every string column read with as string, a database null
			// becomes null.
			SiteName = row[nameof(SiteName)] as string;

			// Login stuff
			if (!row.IsNull("FK_TestTypes"))
				TestTypeKey = new PrimaryKey(row, "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
			// Column names differ from property names here, for example Site_Login feeds LoginURL
			// and Login_RestartText feeds LoginResetText.
			LoginURL		= row["Site_Login"] as string;
			LoginRedirect	= row["Login_Redirect"] as string;
			LoginResetText	= row["Login_RestartText"] as string;
			LoginResetLink	= row["Login_RestartLink"] as string;
			// A non-null Username wins over the site's default Login_Name. When Username is null,
			// Login_Name is used.
			LoginName		= row.IsNull("Username") ? row["Login_Name"] as string : row["UserName"] as string;
			// The same override applies to the password: Password is used when present, otherwise
			// Login_Password.
			LoginPwd		= row.IsNull("Password") ? row["Login_Password"] as string : row["Password"] as string;
			Field_LoginName	= row["Field_LoginName"] as string;
			// Field_Password is read from the Field_LoginPwd column.
			Field_Password	= row["Field_LoginPwd"] as string;
			Field_LoginOther1 = row["Field_LoginOther1"] as string;
			Value_LoginOther1 = row["Value_LoginOther1"] as string;
			Cookie_Login	= row["Cookie_Login"] as string;
			Button_Login	= row["Button_Login"] as string;
			Login_AgreeCheck= row["Login_AgreeCheck"] as string;
			Login_AgreeButton = row["Login_AgreeButton"] as string;

			// Search stuff
			SearchURL			= row["Site_Search"] as string;
			// This must run after LoginName is resolved. A URL containing {LoginName} gets the
			// chosen login name in its place, and a null LoginName removes the placeholder.
			// Site_Search must hold a string, since Replace is called on it.
			SearchURL			= SearchURL.Replace("{LoginName}", LoginName);
			SearchTag			= row["Site_EntryTag"] as string;
			// These flags read columns named after their properties and fall back to false.
			StopBodyScript		= Query.ExtractBool(row, nameof(StopBodyScript), false);
			SimpleResetOnReSearch = Query.ExtractBool(row, nameof(SimpleResetOnReSearch), false);
			ResetFieldsAfterSearch = Query.ExtractBool(row, nameof(ResetFieldsAfterSearch), false);
			RemoveCompoundNames = Query.ExtractBool(row, nameof(RemoveCompoundNames), false);


			// Search fields
			Field_FName		= row["Field_FName"] as string;
			Field_LName		= row["Field_LName"] as string;
			Field_MName		= row["Field_MName"] as string;
			Field_SSN		= row["Field_SSN"] as string;
			// A single date-of-birth field name and separate month, day and year names are all
			// read, and any of them may be null.
			Field_DOB		= row["Field_DOB"] as string;
			Field_DOB_Month = row["Field_DOB_Month"] as string;
			Field_DOB_Day	= row["Field_DOB_Day"] as string;
			Field_DOB_Year	= row["Field_DOB_Year"] as string;
			Field_CompoundSearch = row["Field_CompoundSearch"] as string;
			Value_CompoundSearch = row["Value_CompoundSearch"] as string;

			Button_Search	= row["Button_Search"] as string;
			Button_Confirm	= row["Button_Confirm"] as string;
			// Text_NoRecordsInd is read from the NoRecordInd column.
			Text_NoRecordsInd = row["NoRecordInd"] as string;
		}
	}
}
