using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// The editor's state, its two ways in (a new person of a classification, or an existing one
	/// through GetWindow) and the status, title and dirty handling the other pieces call.
	/// </summary>
	public partial class EditEmployee : Form
	{
		private ConnMgr mConnMgr;
		private MainForm mMainForm;
		private PrimaryKey mKey;
		private Employee.EClassification mClassification;
		private Employee.EStatus mStatus;

		/// <summary>
		/// Last, first, middle name and suffix as stored; SaveGeneral compares against them.
		/// </summary>
		private string[] mLoadedNames;
		private PrimaryKey mDefDivision;
		private string mRank;
		private string mTitle;
		private bool mHasHireDate;
		private DateTime mHireDate;
		private bool mHasTermDate;
		private DateTime mTermDate;
		private bool mEligibleForRehire = true;

		/// <summary>
		/// A photo taken or picked and not yet saved (SavePhoto writes it).
		/// </summary>
		private byte[] mNewPhotoData;
		private string mNewPhotoExt;
		private DateTime mPhotoDate;

		private List<EmpFringe> mFringe;
		private Font mFringeGroupFont;
		private Font mFringeFont;

		private bool mDirty;
		private bool mDirtyComments;
		private bool mCancel;

		/// <summary>
		/// True while the stored record is put into the controls, so their change handlers know
		/// the change is not the user's.
		/// </summary>
		private bool mLoading;

		/// <summary>
		/// A new person of the given classification (Add Employee, Add Applicant). It starts in
		/// setup status; a new employee gets the next employee number of the division.
		/// </summary>
		public EditEmployee(Employee.EClassification inClassification, ConnMgr inConnMgr, MainForm inMainForm)
		{
			Setup(inConnMgr, inMainForm);
			mClassification = inClassification;
			mStatus = Employee.EStatus.eSetup;
			tb_EmpNum.Enabled = mClassification == Employee.EClassification.eEmployee;

			PrimaryKey division = mConnMgr.GetDivision();
			if (division != null)
				cb_Division.SelectedValue = division.Index;
			if (cb_Division.SelectedValue != null)
				cb_Division_SelectedIndexChanged(cb_Division, EventArgs.Empty);

			StatusChanged();
			mDirty = false;
		}

		private EditEmployee(PrimaryKey inKey, ConnMgr inConnMgr, MainForm inMainForm)
		{
			Setup(inConnMgr, inMainForm);
			mKey = inKey;
			l_EmpKey.Text = mKey.Index.ToString();
			mLoading = true;
			LoadAll();
			mLoading = false;
		}

		/// <summary>
		/// Brings the open editor of this person to the front, or opens one in the main window.
		/// </summary>
		public static Form GetWindow(PrimaryKey inKey, ConnMgr inConnMgr, MainForm inMainForm)
		{
			foreach (EditEmployee window in mWindows)
			{
				if (window.mKey == inKey)
				{
					window.BringToFront();
					return window;
				}
			}
			EditEmployee edit = new EditEmployee(inKey, inConnMgr, inMainForm);
			MainForm.WindowOpened(edit, inMainForm);
			return edit;
		}

		private void Setup(ConnMgr inConnMgr, MainForm inMainForm)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mMainForm = inMainForm;
			mWindows.Add(this);

			new SSNFilter(tb_SSN);

			mLoading = true;
			LoadDivisions();
			LoadRaces();
			mLoading = false;

			tb_LName.TextChanged += SetDirtyFlag;
			tb_FName.TextChanged += SetDirtyFlag;
			tb_MName.TextChanged += SetDirtyFlag;
			t_Suffix.TextChanged += SetDirtyFlag;
			tb_POB.TextChanged += SetDirtyFlag;
			tb_SSN.TextChanged += SetDirtyFlag;
			tb_PIN.TextChanged += SetDirtyFlag;
			tb_EmpNum.TextChanged += SetDirtyFlag;
			cb_Gender.SelectedIndexChanged += SetDirtyFlag;
			cb_Race.SelectedIndexChanged += SetDirtyFlag;
			cb_Division.SelectedIndexChanged += SetDirtyFlag;
			dt_DOB.ValueChanged += SetDirtyFlag;
		}

		private void LoadDivisions()
		{
			Query query = new Query(mConnMgr, "SELECT PK_Index, Name FROM divisions ORDER BY Name", "divisions", false);
			DataTable table = query.Run();
			query.Close();
			cb_Division.DisplayMember = "Name";
			cb_Division.ValueMember = "PK_Index";
			cb_Division.DataSource = table;
		}

		private void LoadRaces()
		{
			Query query = new Query(mConnMgr, "SELECT PK_Index, Descr FROM race ORDER BY Descr", "race", false);
			DataTable table = query.Run();
			query.Close();
			cb_Race.DisplayMember = "Descr";
			cb_Race.ValueMember = "PK_Index";
			cb_Race.DataSource = table;
			cb_Race.SelectedIndex = -1;
		}

		private void SetDirtyFlag(object sender, EventArgs e)
		{
			mDirty = true;
		}

		/// <summary>
		/// Unsaved changes in the general fields or in any address, phone, e-mail, licence or
		/// skill entry.
		/// </summary>
		private bool Dirty
		{
			get
			{
				if (mDirty)
					return true;
				foreach (Panel panel in new Panel[] { p_Addresses, p_PhoneNums, p_Emails, p_Licenses, p_Skills })
					foreach (ItemBaseForm item in panel.Controls)
						if (item.Dirty)
							return true;
				return false;
			}
			set
			{
				mDirty = value;
			}
		}

		/// <summary>
		/// Shows the classification, status, hire and termination dates, offers the applicant
		/// workflow only to applicants and applies the menu permissions.
		/// </summary>
		private void StatusChanged()
		{
			string summary = Employee.Classification(mClassification) + ": " + Employee.Status(mClassification, mStatus);
			if (mHasHireDate)
				summary += "; hired " + mHireDate.ToShortDateString();
			if (mHasTermDate)
			{
				summary += "; termination date " + mTermDate.ToShortDateString();
				if (!mEligibleForRehire)
					summary += " (not eligible for rehire)";
			}
			l_Summary.Text = summary;

			UpdateMenus();
			applicantToolStripMenuItem.Visible = mClassification == Employee.EClassification.eApplicant;
			SetupTitleBar();
		}

		private void SetupTitleBar()
		{
			string title = Employee.Classification(mClassification) + ": ";
			if (mRank != null)
				title += mRank + " ";
			title += tb_LName.Text + ", " + tb_FName.Text;
			if (mTitle != null)
				title += " (" + mTitle + ")";
			Text = title;
		}
	}
}
