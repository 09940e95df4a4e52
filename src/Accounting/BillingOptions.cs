/*
 * Modal dialog that edits a Billing.EBillingOptions flag set for a contract, site or post. The
 * constructor stores the owner, then LoadData turns the flags into radio buttons and checkboxes.
 * UpdateUI enables or disables those controls from the parent-settings box and the owner level,
 * and runs again on every change of that box. Save closes the dialog with OK, after which the
 * caller reads Options, which packs the controls back into flags. eNone stands for "use the
 * parent's settings" in both directions.
 */
#pragma warning disable 1591

using System;
using System.Windows.Forms;

namespace HQ.Accounting
	{
	/// <summary>
	/// Allow user to set all the Invoicing options here.
	/// </summary>
	public partial class BillingOptions : System.Windows.Forms.Form
		{
		#region Fields

		/// <summary>
		/// Level whose options are edited; both UpdateUI and the invoicing fallback in LoadData
		/// switch on it.
		/// </summary>
		private PrimaryKey.EOwner mOwner;
		private System.Windows.Forms.CheckBox c_ParentSettings;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rb_DetailNormal;
		private System.Windows.Forms.RadioButton rb_DetailSites;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton rb_InvoicePost;
		private System.Windows.Forms.RadioButton rb_InvoiceContract;
		private System.Windows.Forms.RadioButton rb_InvoiceSite;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox c_ActualShifts;
		private System.Windows.Forms.CheckBox c_Employees;
		private System.Windows.Forms.CheckBox c_SepSups;
		private System.Windows.Forms.RadioButton rb_DetailPosts;
		private System.Windows.Forms.CheckBox c_NoInvoice;
		private System.Windows.Forms.CheckBox c_Monthly;
		private System.Windows.Forms.CheckBox c_AlwaysEmail;
		private System.Windows.Forms.CheckBox c_AvgRates;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox c_BillOT;
		private System.Windows.Forms.CheckBox c_ShowAssignments;
		private System.Windows.Forms.CheckBox c_AutoHoldOvers;
		private System.Windows.Forms.CheckBox c_NoStandIns;
		private System.Windows.Forms.CheckBox c_EarlyStarts;

		#endregion


		public BillingOptions(Billing.EBillingOptions inOptions, PrimaryKey.EOwner inOwner)
			{
			// InitializeComponent must run first so the controls exist, and mOwner must be set
			// before LoadData, because UpdateUI and the invoicing fallback read it; otherwise they
			// would switch on the field's default value.
			InitializeComponent();
			mOwner = inOwner;
			LoadData(inOptions);
			}


		//============================= Form =====================================

		//------------------------------ LoadData --------------------------------

		/// <summary>
		/// Load the options into the UI.
		/// </summary>

		private void LoadData(Billing.EBillingOptions inOptions)
			{
			// An empty flag set is how inheriting is stored. The designer starts this box ticked,
			// so for any other value the change fires c_ParentSettings_CheckedChanged and UpdateUI
			// runs from there. For eNone, Checked does not change and no event fires, so the
			// explicit call below is needed.
			c_ParentSettings.Checked	= inOptions == Billing.EBillingOptions.eNone;
			UpdateUI();

			// If both detail flags are set, checking rb_DetailPosts unchecks its sibling
			// rb_DetailSites in the same group box, so Posts wins and Normal ends up false. Normal
			// is chosen only when neither flag is present.
			rb_DetailSites.Checked	= (inOptions & Billing.EBillingOptions.eInvoiceDetailSites) != 0;
			rb_DetailPosts.Checked	= (inOptions & Billing.EBillingOptions.eInvoiceDetailPosts) != 0;
			rb_DetailNormal.Checked	= !rb_DetailSites.Checked && !rb_DetailPosts.Checked;

			// Site takes precedence over post when both flags are set. With neither flag, the
			// radio follows the owner, so a site with no processing flag shows its own site radio
			// checked. For an owner outside the three cases, the designer default (contract) stays
			// checked.
			if ((inOptions & Billing.EBillingOptions.eProcessEachSite) != 0)
				rb_InvoiceSite.Checked	= true;
			else if ((inOptions & Billing.EBillingOptions.eProcessEachPost) != 0)
				rb_InvoicePost.Checked	= true;
			else
				{
				switch (mOwner)
					{
					case PrimaryKey.EOwner.eContract:
						rb_InvoiceContract.Checked	= true;
						break;

					case PrimaryKey.EOwner.eSite:
						rb_InvoiceSite.Checked	= true;
						break;

					case PrimaryKey.EOwner.ePost:
						rb_InvoicePost.Checked	= true;
						break;
					}
				}

			// Each remaining checkbox mirrors exactly one flag, and Options maps each box back to
			// the same flag.
			c_ActualShifts.Checked		= (inOptions & Billing.EBillingOptions.eShowActualShifts) != 0;
			c_ShowAssignments.Checked	= (inOptions & Billing.EBillingOptions.eShowAssignments) != 0;
			c_Employees.Checked			= (inOptions & Billing.EBillingOptions.eShowEmployeeNames) != 0;
			c_SepSups.Checked			= (inOptions & Billing.EBillingOptions.eSeperateSupervisors) != 0;

			c_AlwaysEmail.Checked		= (inOptions & Billing.EBillingOptions.eAlwaysEmail) != 0;
			c_Monthly.Checked			= (inOptions & Billing.EBillingOptions.eInvoiceMonthly) != 0;
			c_NoInvoice.Checked			= (inOptions & Billing.EBillingOptions.eNoInvoice) != 0;
			c_AvgRates.Checked			= (inOptions & Billing.EBillingOptions.eAverageRates) != 0;
			c_BillOT.Checked			= (inOptions & Billing.EBillingOptions.eBillOvertime) != 0;
			c_AutoHoldOvers.Checked		= (inOptions & Billing.EBillingOptions.eAllowAutoHoldOvers) != 0;
			c_NoStandIns.Checked		= (inOptions & Billing.EBillingOptions.eDontBillStandIns) != 0;
			c_EarlyStarts.Checked		= (inOptions & Billing.EBillingOptions.eAllowEarlyStarts) != 0;
			}


		private void BillingOptions_Load(object sender, System.EventArgs e)
			{

			}


		/// <summary>
		/// Closing with OK tells the caller to read Options; Cancel gets its DialogResult from the
		/// designer instead.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
			{
			DialogResult	= DialogResult.OK;
			Close();
			}

		#region Properties

		//------------------------------ Options ---------------------------------

		/// <summary>
		/// Get back options.
		/// </summary>

		public Billing.EBillingOptions Options
			{
			// When parent settings is ticked, the result is eNone whatever the other controls
			// show, meaning inherit.
			get
				{
				if (c_ParentSettings.Checked)
					return Billing.EBillingOptions.eNone;
				else
					{
					// Flags are ORed onto zero. rb_DetailNormal and rb_InvoiceContract add no bit,
					// so they are expressed by absence. For example, site detail, per-site
					// processing and monthly give eInvoiceDetailSites | eProcessEachSite |
					// eInvoiceMonthly. With every box clear and both bitless radios chosen, the
					// result is also eNone, which LoadData reads back as parent settings.
					Billing.EBillingOptions	theOptions	= Billing.EBillingOptions.eNone;
					
					if (rb_DetailSites.Checked)
						theOptions	|= Billing.EBillingOptions.eInvoiceDetailSites;

					if (rb_DetailPosts.Checked)
						theOptions	|= Billing.EBillingOptions.eInvoiceDetailPosts;

					if (rb_InvoicePost.Checked)
						theOptions	|= Billing.EBillingOptions.eProcessEachPost;

					if (rb_InvoiceSite.Checked)
						theOptions	|= Billing.EBillingOptions.eProcessEachSite;

					if (c_ActualShifts.Checked)
						theOptions	|= Billing.EBillingOptions.eShowActualShifts;

					if (c_ShowAssignments.Checked)
						theOptions	|= Billing.EBillingOptions.eShowAssignments;

					if (c_Employees.Checked)
						theOptions	|= Billing.EBillingOptions.eShowEmployeeNames;

					if (c_SepSups.Checked)
						theOptions	|= Billing.EBillingOptions.eSeperateSupervisors;

					if (c_AlwaysEmail.Checked)
						theOptions	|= Billing.EBillingOptions.eAlwaysEmail;

					if (c_Monthly.Checked)
						theOptions	|= Billing.EBillingOptions.eInvoiceMonthly;

					if (c_NoInvoice.Checked)
						theOptions	|= Billing.EBillingOptions.eNoInvoice;

					if (c_AvgRates.Checked)
						theOptions	|= Billing.EBillingOptions.eAverageRates;

					if (c_BillOT.Checked)
						theOptions	|= Billing.EBillingOptions.eBillOvertime;

					if (c_AutoHoldOvers.Checked)
						theOptions	|= Billing.EBillingOptions.eAllowAutoHoldOvers;

					if (c_NoStandIns.Checked)
						theOptions	|= Billing.EBillingOptions.eDontBillStandIns;

					if (c_EarlyStarts.Checked)
						theOptions	|= Billing.EBillingOptions.eAllowEarlyStarts;


					return theOptions;
					}
				}
			}

		#endregion

		//----------------------- c_ParentSettings_CheckedChanged ----------------

		/// <summary>
		/// If using parents settings, no choice to make.
		/// </summary>

		private void c_ParentSettings_CheckedChanged(object sender, System.EventArgs e)
			{
			// Runs on each change of Checked, including changes made in code by LoadData and by
			// UpdateUI itself.
			UpdateUI();
			}




		//----------------------------- UpdateUI ---------------------------------

		/// <summary>
		/// Update UI according to what's checked.
		/// </summary>

		private void UpdateUI()
			{
			// Everything is first enabled or disabled from the parent box alone, so the owner
			// switch below can override single controls. Those owner restrictions apply whether or
			// not parent settings are in use.
			rb_DetailNormal.Enabled		= !c_ParentSettings.Checked;
			rb_DetailSites.Enabled		= !c_ParentSettings.Checked;
			rb_DetailPosts.Enabled		= !c_ParentSettings.Checked;

			rb_InvoiceContract.Enabled	= !c_ParentSettings.Checked;
			rb_InvoiceSite.Enabled		= !c_ParentSettings.Checked;
			rb_InvoicePost.Enabled		= !c_ParentSettings.Checked;

			c_ActualShifts.Enabled		= !c_ParentSettings.Checked;
			c_ShowAssignments.Enabled	= !c_ParentSettings.Checked;
			c_Employees.Enabled			= !c_ParentSettings.Checked;
			c_SepSups.Enabled			= !c_ParentSettings.Checked;

			c_AlwaysEmail.Enabled		= !c_ParentSettings.Checked;
			c_Monthly.Enabled			= !c_ParentSettings.Checked;
			c_NoInvoice.Enabled			= !c_ParentSettings.Checked;
			c_AvgRates.Enabled			= !c_ParentSettings.Checked;
			c_BillOT.Enabled			= !c_ParentSettings.Checked;
			c_AutoHoldOvers.Enabled		= !c_ParentSettings.Checked;
			c_NoStandIns.Enabled		= !c_ParentSettings.Checked;
			c_EarlyStarts.Enabled		= !c_ParentSettings.Checked;

			switch (mOwner)
				{
				// A contract has no parent, so the box is disabled and forced off. If it was
				// ticked, unticking fires CheckedChanged, and the nested UpdateUI call re-enables
				// every option before this outer call returns.
				case PrimaryKey.EOwner.eContract:
					c_ParentSettings.Enabled	= false;
					c_ParentSettings.Checked	= false;
					break;

				// At site level, invoicing per contract and site detail are not offered, and the
				// site radio is relabelled for this single site.
				case PrimaryKey.EOwner.eSite:
					rb_InvoiceContract.Enabled	= false;
					rb_InvoiceSite.Text			= "Invoice this site seperately";
					rb_DetailSites.Enabled		= false;
					break;

				// At post level, only per-post invoicing and normal or post-free detail choices
				// remain selectable, apart from the checkboxes.
				case PrimaryKey.EOwner.ePost:
					rb_InvoiceContract.Enabled	= false;
					rb_InvoiceSite.Enabled		= false;
					rb_InvoicePost.Text			= "Invoice this post seperately";

					rb_DetailSites.Enabled		= false;
					rb_DetailPosts.Enabled		= false;
					break;

				// Any other owner ends the dialog with Cancel, so the caller gets no options back.
				default:
					DialogResult	= DialogResult.Cancel;
					Close();
					break;
				}
			}
		}
	}
