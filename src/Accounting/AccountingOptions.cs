/*
 * Two modal option dialogs for accounting. ChargeReportOptions copies a
 * Badges.SChargeReportOptions value into its controls, lets the user pick one client through
 * PickContractSite, and on Print writes the controls back into Options before closing with OK.
 * CheckChargesOptions closes with OK from whichever action button is pressed, recording the choice
 * in Option. Cancel closes both through the button's DialogResult without gathering anything, so
 * callers should read Options or Option only after ShowDialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Accounting
{
	public class ChargeReportOptions : System.Windows.Forms.Form
	{
		ConnMgr			mConnMgr;
		System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton rb_PrintAll;
		private System.Windows.Forms.RadioButton rb_PrintSelected;
		private System.Windows.Forms.RadioButton rb_Select;
		private System.Windows.Forms.Button b_Select;
		private System.Windows.Forms.CheckBox c_IncludeBillRates;
		private System.Windows.Forms.MonthCalendar dt_Start;
		private System.Windows.Forms.MonthCalendar dt_End;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button b_Print;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label l_Entities;
		private System.Windows.Forms.Label l_SelectedCharges;
		private System.Windows.Forms.CheckBox c_IncludePaid;

		/// <summary>
		/// InitializeComponent must run before SetupUI, because SetupUI writes into the controls it
		/// creates, and Options must be assigned first so SetupUI has values to show.
		/// </summary>
		public ChargeReportOptions(ConnMgr inConnMgr, Badges.SChargeReportOptions inOptions)
		{
			InitializeComponent();
			mConnMgr	= inConnMgr;
			Options		= inOptions;
			SetupUI();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Badges.SChargeReportOptions Options { get;  private set; }

		private void SetupUI()
		{
			this.dt_Start.SetDate(Options.mStartDate);
			this.dt_End.SetDate(Options.mEndDate);
			this.c_IncludeBillRates.Checked	= Options.mIncludeBillingRates;
			this.c_IncludePaid.Checked		= Options.mIncudePaidEntries;
			// A null or empty charge list disables "print selected", since there would be nothing
			// to print.
			this.rb_PrintSelected.Enabled	= ((Options.mChargeEntries != null) && (Options.mChargeEntries.Count > 0));

			// When a list is null its label keeps the text set by the designer resources.
			if (Options.mChargeEntries != null)
				this.l_SelectedCharges.Text = $"{Options.mChargeEntries.Count} {AccountingLocalization.s_ChargesSel}";

			if (Options.mEntities != null)
				this.l_Entities.Text = $"{Options.mEntities.Count} {AccountingLocalization.s_ClientsSel}";

			// All needs no action because rb_PrintAll is checked by default in
			// InitializeComponent; checking another radio button clears it.
			switch (Options.mPrintOption)
			{
			case Badges.SChargeReportOptions.EPrintOption.All:
				break;

			case Badges.SChargeReportOptions.EPrintOption.Charges:
				this.rb_PrintSelected.Checked = true;
				break;

			case Badges.SChargeReportOptions.EPrintOption.Entities:
				this.rb_Select.Checked = true;
				break;
			}
		}

		/// <summary>
		/// Options is read into a local, changed and assigned back, so the edits reach the property
		/// even when the options type is a value type.
		/// </summary>
		private void GatherOptions()
		{
			var options = Options;
			// SelectionStart is used, so only the first day of a multi-day selection counts as the
			// start or end date.
			options.mStartDate				= dt_Start.SelectionStart;
			options.mEndDate				= dt_End.SelectionStart;
			options.mIncludeBillingRates	= c_IncludeBillRates.Checked;
			options.mIncudePaidEntries		= c_IncludePaid.Checked;

			// Each mode clears the lists it does not use; for example, printing selected charges
			// keeps mChargeEntries and drops mEntities.
			if (rb_PrintAll.Checked)
			{
				options.mChargeEntries		= null;
				options.mEntities			= null;
			}
			else if (rb_PrintSelected.Checked)
			{
				options.mEntities			= null;
			}
			else if (rb_Select.Checked)
			{
				options.mChargeEntries		= null;
			}

			Options = options;
		}

		void b_Select_Click(object sender, EventArgs e)
		{
			// The picker is opened for clients; a cancelled dialog or one with no client key
			// leaves the options unchanged.
			PickContractSite	pcs	= new PickContractSite(mConnMgr, Contract.EContractType.eUnknown, PrimaryKey.EOwner.eClient, false);
			DialogResult		dr	= pcs.ShowDialog(this);

			if (dr == DialogResult.Cancel)
				return;

			if (pcs.ClientKey == null)
				return;

			var (	entityType,
					clientKey,
					name,
					contractKey) = pcs.Selection;

			// When a contract or site rather than a client was picked, it is replaced by its
			// client key, so mEntityType is always set to client here.
			if (entityType != PrimaryKey.EOwner.eClient)
			{
				entityType	= PrimaryKey.EOwner.eClient;
				clientKey	= pcs.ClientKey;
			}

			if (clientKey == null)
				return;

			// The label shows the picked name rather than the count SetupUI writes.
			l_Entities.Text			= name;
			rb_Select.Checked		= true;
			var options				= Options;

			// Any earlier entity list is replaced by a list holding only this client.
			options.mEntities		= new List<PrimaryKey> { clientKey };
			options.mEntityType		= entityType;
			Options					= options;
		}

		/// <summary>
		/// Options is gathered before setting OK, so the caller reads the final control state.
		/// </summary>
		void b_Print_Click(object sender, EventArgs e)
		{
			this.GatherOptions();

			DialogResult = DialogResult.OK;
			Close();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChargeReportOptions));
			this.rb_PrintAll = new System.Windows.Forms.RadioButton();
			this.rb_PrintSelected = new System.Windows.Forms.RadioButton();
			this.rb_Select = new System.Windows.Forms.RadioButton();
			this.b_Select = new System.Windows.Forms.Button();
			this.c_IncludeBillRates = new System.Windows.Forms.CheckBox();
			this.dt_Start = new System.Windows.Forms.MonthCalendar();
			this.dt_End = new System.Windows.Forms.MonthCalendar();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.b_Print = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.l_Entities = new System.Windows.Forms.Label();
			this.l_SelectedCharges = new System.Windows.Forms.Label();
			this.c_IncludePaid = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// rb_PrintAll
			// 
			resources.ApplyResources(this.rb_PrintAll, "rb_PrintAll");
			this.rb_PrintAll.Checked = true;
			this.rb_PrintAll.Name = "rb_PrintAll";
			this.rb_PrintAll.TabStop = true;
			this.rb_PrintAll.UseVisualStyleBackColor = true;
			// 
			// rb_PrintSelected
			// 
			resources.ApplyResources(this.rb_PrintSelected, "rb_PrintSelected");
			this.rb_PrintSelected.Name = "rb_PrintSelected";
			this.rb_PrintSelected.UseVisualStyleBackColor = true;
			// 
			// rb_Select
			// 
			resources.ApplyResources(this.rb_Select, "rb_Select");
			this.rb_Select.Name = "rb_Select";
			this.rb_Select.UseVisualStyleBackColor = true;
			// 
			// b_Select
			// 
			resources.ApplyResources(this.b_Select, "b_Select");
			this.b_Select.Name = "b_Select";
			this.b_Select.UseVisualStyleBackColor = true;
			this.b_Select.Click += new System.EventHandler(this.b_Select_Click);
			// 
			// c_IncludeBillRates
			// 
			resources.ApplyResources(this.c_IncludeBillRates, "c_IncludeBillRates");
			this.c_IncludeBillRates.Name = "c_IncludeBillRates";
			this.c_IncludeBillRates.UseVisualStyleBackColor = true;
			// 
			// dt_Start
			// 
			resources.ApplyResources(this.dt_Start, "dt_Start");
			this.dt_Start.Name = "dt_Start";
			// 
			// dt_End
			// 
			resources.ApplyResources(this.dt_End, "dt_End");
			this.dt_End.Name = "dt_End";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// b_Print
			// 
			resources.ApplyResources(this.b_Print, "b_Print");
			this.b_Print.Name = "b_Print";
			this.b_Print.UseVisualStyleBackColor = true;
			this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// l_Entities
			// 
			resources.ApplyResources(this.l_Entities, "l_Entities");
			this.l_Entities.Name = "l_Entities";
			// 
			// l_SelectedCharges
			// 
			resources.ApplyResources(this.l_SelectedCharges, "l_SelectedCharges");
			this.l_SelectedCharges.Name = "l_SelectedCharges";
			// 
			// c_IncludePaid
			// 
			resources.ApplyResources(this.c_IncludePaid, "c_IncludePaid");
			this.c_IncludePaid.Name = "c_IncludePaid";
			this.c_IncludePaid.UseVisualStyleBackColor = true;
			// 
			// ChargeReportOptions
			// 
			this.AcceptButton = this.b_Print;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_IncludePaid);
			this.Controls.Add(this.l_SelectedCharges);
			this.Controls.Add(this.l_Entities);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Print);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.dt_End);
			this.Controls.Add(this.dt_Start);
			this.Controls.Add(this.c_IncludeBillRates);
			this.Controls.Add(this.b_Select);
			this.Controls.Add(this.rb_Select);
			this.Controls.Add(this.rb_PrintSelected);
			this.Controls.Add(this.rb_PrintAll);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ChargeReportOptions";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}


	public class CheckChargesOptions : System.Windows.Forms.Form
	{
		#region Enum Types
		/// <summary>
		/// NoChange is the default value and no handler here sets it, so Option stays NoChange when
		/// the dialog is cancelled.
		/// </summary>
		public enum EOption
		{
			NoChange,
			Uncheck,
			All,
			Uninvoiced,
			SelInvoice,
		}
		#endregion
		System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_CheckAll;
		private System.Windows.Forms.Button b_CheckUnInvoiced;
		private System.Windows.Forms.Button b_CheckSelInvoiced;
		private System.Windows.Forms.Button button1;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public EOption Option { get; private set; }

		/// <summary>
		/// Without a selected invoice the "selected invoice" button is disabled, so SelInvoice
		/// cannot be chosen.
		/// </summary>
		public CheckChargesOptions(bool inHasSelInvoice)
		{
			InitializeComponent();
			this.b_CheckSelInvoiced.Enabled	= inHasSelInvoice;
		}

		void b_CheckAll_Click(object sender, System.EventArgs e)
		{
			Option			= EOption.All;
			DialogResult	= DialogResult.OK;
			Close();
		}

		void b_CheckUnInvoiced_Click(object sender, System.EventArgs e)
		{
			Option			= EOption.Uninvoiced;
			DialogResult	= DialogResult.OK;
			Close();
		}

		void b_CheckSelInvoiced_Click(object sender, System.EventArgs e)
		{
			Option			= EOption.SelInvoice;
			DialogResult	= DialogResult.OK;
			Close();
		}

		/// <summary>
		/// button1 is the uncheck action.
		/// </summary>
		void button1_Click(object sender, System.EventArgs e)
		{
			Option			= EOption.Uncheck;
			DialogResult	= DialogResult.OK;
			Close();
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckChargesOptions));
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_CheckAll = new System.Windows.Forms.Button();
			this.b_CheckUnInvoiced = new System.Windows.Forms.Button();
			this.b_CheckSelInvoiced = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// b_CheckAll
			// 
			this.b_CheckAll.BackColor = Color.FromArgb(192, 192, 255);
			resources.ApplyResources(this.b_CheckAll, "b_CheckAll");
			this.b_CheckAll.Name = "b_CheckAll";
			this.b_CheckAll.UseVisualStyleBackColor = false;
			this.b_CheckAll.Click += new System.EventHandler(this.b_CheckAll_Click);
			// 
			// b_CheckUnInvoiced
			// 
			this.b_CheckUnInvoiced.BackColor = Color.FromArgb(192, 255, 255);
			resources.ApplyResources(this.b_CheckUnInvoiced, "b_CheckUnInvoiced");
			this.b_CheckUnInvoiced.Name = "b_CheckUnInvoiced";
			this.b_CheckUnInvoiced.UseVisualStyleBackColor = false;
			this.b_CheckUnInvoiced.Click += new System.EventHandler(this.b_CheckUnInvoiced_Click);
			// 
			// b_CheckSelInvoiced
			// 
			this.b_CheckSelInvoiced.BackColor = Color.FromArgb(192, 255, 192);
			resources.ApplyResources(this.b_CheckSelInvoiced, "b_CheckSelInvoiced");
			this.b_CheckSelInvoiced.Name = "b_CheckSelInvoiced";
			this.b_CheckSelInvoiced.UseVisualStyleBackColor = false;
			this.b_CheckSelInvoiced.Click += new System.EventHandler(this.b_CheckSelInvoiced_Click);
			// 
			// button1
			// 
			this.button1.BackColor = Color.FromArgb(255, 224, 192);
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// CheckChargesOptions
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.button1);
			this.Controls.Add(this.b_CheckSelInvoiced);
			this.Controls.Add(this.b_CheckUnInvoiced);
			this.Controls.Add(this.b_CheckAll);
			this.Controls.Add(this.b_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "CheckChargesOptions";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
