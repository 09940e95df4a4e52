/*
 * Edits one bc_sites row, or builds a new one when no key is given, in a generated form of caption
 * and box pairs. The two static tables drive all of it: InitializeComponent makes one TextBox or
 * CheckBox per table row, LoadData fills them from the row by the same index, and b_Save_Click
 * builds the INSERT or UPDATE from the same column names. The test types are read before the row,
 * so the row's FK_TestTypes can be matched to a list item. Save closes the form with
 * DialogResult.OK, Cancel with DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.BackgroundChecks
{
	/// <summary>
	/// Edits one background-check site (a bc_sites row): its name, the test type its answers are
	/// saved under, and the login and search fields BCSite reads for BCViewer.
	/// </summary>
	public class BCEditSite : Form
	{
		// The text columns of bc_sites and their captions, in the order they are shown.
		private static readonly string[,] sTextFields =
		{
			{ "SiteName", "Site Name" },
			{ "Site_Login", "Login URL" },
			{ "Login_Redirect", "Login Redirect" },
			{ "Login_RestartText", "Login Restart Text" },
			{ "Login_RestartLink", "Login Restart Link" },
			{ "Login_Name", "Login Name" },
			{ "Login_Password", "Login Password" },
			{ "Field_LoginName", "Login Name Field" },
			{ "Field_LoginPwd", "Login Password Field" },
			{ "Field_LoginOther1", "Other Login Field" },
			{ "Value_LoginOther1", "Other Login Value" },
			{ "Cookie_Login", "Login Cookie" },
			{ "Button_Login", "Login Button" },
			{ "Login_AgreeCheck", "Agree Check Box" },
			{ "Login_AgreeButton", "Agree Button" },
			{ "Site_Search", "Search URL" },
			{ "Site_EntryTag", "Search Entry Tag" },
			{ "Field_FName", "First Name Field" },
			{ "Field_MName", "Middle Name Field" },
			{ "Field_LName", "Last Name Field" },
			{ "Field_DOB", "DOB Field" },
			{ "Field_DOB_Month", "DOB Month Field" },
			{ "Field_DOB_Day", "DOB Day Field" },
			{ "Field_DOB_Year", "DOB Year Field" },
			{ "Field_SSN", "SSN Field" },
			{ "Field_CompoundSearch", "Compound Search Field" },
			{ "Value_CompoundSearch", "Compound Search Value" },
			{ "Button_Search", "Search Button" },
			{ "Button_Confirm", "Confirm Button" },
			{ "NoRecordInd", "No Records Text" },
		};

		// The flag columns of bc_sites and their captions.
		private static readonly string[,] sFlagFields =
		{
			{ "Active", "Active" },
			{ "StopBodyScript", "Stop Body Script" },
			{ "SimpleResetOnReSearch", "Simple Reset On Re-Search" },
			{ "ResetFieldsAfterSearch", "Reset Fields After Search" },
			{ "RemoveCompoundNames", "Remove Compound Names" },
		};

		private ConnMgr		mConnMgr;
		private PrimaryKey	mSiteKey;
		/// <summary>
		/// Entry i belongs to the column in row i of sTextFields or sFlagFields, so the order of
		/// the tables fixes both the layout and which column each box reads and writes.
		/// </summary>
		private TextBox[]	mTexts;
		private CheckBox[]	mFlags;
		private ComboBox	cb_TestType;
		private Button		b_Save;
		private Button		b_Cancel;
		private IContainer	components = null;

		/// <summary>
		/// A null inSiteKey opens an empty form for a new site; any other key loads that row.
		/// </summary>
		public BCEditSite(ConnMgr inConnMgr, PrimaryKey inSiteKey)
		{
			// Must run first: it creates cb_TestType, mTexts and mFlags, which the loads below
			// fill.
			InitializeComponent();

			mConnMgr = inConnMgr;
			mSiteKey = inSiteKey;

			LoadTestTypes();
			// mFlags[0] is the Active column, so a new site starts active.
			if (mSiteKey == null)
				mFlags[0].Checked = true;
			else
				LoadData();
		}
		//------------------------------------------------------------------------------
		private void LoadTestTypes()
		{
			string qry = "SELECT PK_Index, Name FROM testtypes ORDER BY Name";
			Query query = new Query(mConnMgr, qry, "testtypes", false);
			DataTable dt = query.Run();
			query.Close();

			// Each item keeps its testtypes key and shows the name, in alphabetical order.
			foreach (DataRow row in dt.Rows)
				cb_TestType.Items.Add(new PKListItem(row, row["Name"] as string));
		}
		//------------------------------------------------------------------------------
		private void LoadData()
		{
			string qry = "SELECT * FROM bc_sites WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, qry, "bc_sites", false);
			mSiteKey.AddWhereParms(query);
			DataTable dt = query.Run();
			query.Close();

			// If the key finds no single row, the boxes keep their empty start.
			if (dt.Rows.Count != 1)
				return;

			DataRow row = dt.Rows[0];
			for (int i = 0; i < mTexts.Length; i++)
				mTexts[i].Text = row[sTextFields[i, 0]] as string ?? "";
			for (int i = 0; i < mFlags.Length; i++)
				mFlags[i].Checked = Query.ExtractBool(row, sFlagFields[i, 0], false);

			// A NULL FK_TestTypes gives no key. The loop selects the first item whose key compares
			// equal with ==; if none does, nothing is selected and Save then asks for a test type.
			PrimaryKey testType = row.IsNull("FK_TestTypes") ? null : new PrimaryKey(row, "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
			foreach (PKListItem item in cb_TestType.Items)
			{
				if (item.Key == testType)
				{
					cb_TestType.SelectedItem = item;
					break;
				}
			}
		}
		//------------------------------------------------------------------------------
		private void b_Save_Click(object sender, EventArgs e)
		{
			// The site list joins the test type, so a site without one would not be listed.
			if (mTexts[0].Text.Length == 0 || cb_TestType.SelectedItem == null)
			{
				MessageBox.Show(this, "Please enter the site name and select its test type.", "Background Check Site");
				return;
			}

			// Example for an existing site: "UPDATE bc_sites SET FK_TestTypes=@FK_TestTypes,
			// SiteName=@SiteName, …, RemoveCompoundNames=@RemoveCompoundNames WHERE " plus
			// PrimaryKey.WhereClause. A new site gets the same SET list after "INSERT ". Column
			// names come only from the static tables, and every value is passed as a parameter.
			string qry = (mSiteKey == null ? "INSERT " : "UPDATE ") + "bc_sites SET FK_TestTypes=@FK_TestTypes";
			for (int i = 0; i < mTexts.Length; i++)
				qry += $", {sTextFields[i, 0]}=@{sTextFields[i, 0]}";
			for (int i = 0; i < mFlags.Length; i++)
				qry += $", {sFlagFields[i, 0]}=@{sFlagFields[i, 0]}";
			if (mSiteKey != null)
				qry += " WHERE " + PrimaryKey.WhereClause;

			NonQuery query = new NonQuery(mConnMgr, qry);
			if (mSiteKey != null)
				mSiteKey.AddWhereParms(query);
			query.AddInputParameter("@FK_TestTypes", ((PKListItem)cb_TestType.SelectedItem).Key);
			// Empty boxes are stored as null, which BCSite and BCViewer read as "not used".
			for (int i = 0; i < mTexts.Length; i++)
				query.AddInputParameter("@" + sTextFields[i, 0], mTexts[i].Text.Length == 0 ? null : mTexts[i].Text);
			// Flags are bound as bool, whatever their checked state.
			for (int i = 0; i < mFlags.Length; i++)
				query.AddInputParameter("@" + sFlagFields[i, 0], mFlags[i].Checked);

			// mSiteKey takes the key that Run returns for this statement.
			mSiteKey = query.Run(mSiteKey);
			query.Close();

			// OK tells the caller that a row was written.
			DialogResult = DialogResult.OK;
			Close();
		}
		//------------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays the fields out in one scrolling column of caption and box pairs.
		/// </summary>
		private void InitializeComponent()
		{
			const int cRow = 26;
			Panel p_Fields = new Panel();
			p_Fields.AutoScroll = true;
			p_Fields.Location = new Point(0, 0);
			p_Fields.Size = new Size(520, 420);
			p_Fields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			int y = 8;
			p_Fields.Controls.Add(new Label { Text = "Test Type", Location = new Point(8, y + 3), Size = new Size(170, 20) });
			cb_TestType = new ComboBox { Name = "cb_TestType", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(180, y), Size = new Size(310, 21) };
			p_Fields.Controls.Add(cb_TestType);
			y += cRow;

			mTexts = new TextBox[sTextFields.GetLength(0)];
			for (int i = 0; i < mTexts.Length; i++, y += cRow)
			{
				p_Fields.Controls.Add(new Label { Text = sTextFields[i, 1], Location = new Point(8, y + 3), Size = new Size(170, 20) });
				mTexts[i] = new TextBox { Name = "t_" + sTextFields[i, 0], Location = new Point(180, y), Size = new Size(310, 20) };
				p_Fields.Controls.Add(mTexts[i]);
			}
			mTexts[6].UseSystemPasswordChar = true;

			mFlags = new CheckBox[sFlagFields.GetLength(0)];
			for (int i = 0; i < mFlags.Length; i++, y += cRow)
			{
				mFlags[i] = new CheckBox { Name = "c_" + sFlagFields[i, 0], Text = sFlagFields[i, 1], Location = new Point(180, y), Size = new Size(310, 20) };
				p_Fields.Controls.Add(mFlags[i]);
			}

			b_Save = new Button { Name = "b_Save", Text = "Save", Location = new Point(340, 430), Size = new Size(80, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			b_Save.Click += new EventHandler(b_Save_Click);
			b_Cancel = new Button { Name = "b_Cancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(428, 430), Size = new Size(80, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

			AcceptButton = b_Save;
			CancelButton = b_Cancel;
			ClientSize = new Size(520, 465);
			Controls.Add(p_Fields);
			Controls.Add(b_Save);
			Controls.Add(b_Cancel);
			Name = "BCEditSite";
			Text = "Background Check Site";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
