#pragma warning disable 1591

namespace HQ.Accounting
{
	partial class BillingOptions
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BillingOptions));
			this.c_ParentSettings = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.c_AlwaysEmail = new System.Windows.Forms.CheckBox();
			this.rb_DetailPosts = new System.Windows.Forms.RadioButton();
			this.rb_DetailNormal = new System.Windows.Forms.RadioButton();
			this.rb_DetailSites = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.c_Monthly = new System.Windows.Forms.CheckBox();
			this.rb_InvoicePost = new System.Windows.Forms.RadioButton();
			this.rb_InvoiceContract = new System.Windows.Forms.RadioButton();
			this.rb_InvoiceSite = new System.Windows.Forms.RadioButton();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.c_ShowAssignments = new System.Windows.Forms.CheckBox();
			this.c_SepSups = new System.Windows.Forms.CheckBox();
			this.c_Employees = new System.Windows.Forms.CheckBox();
			this.c_ActualShifts = new System.Windows.Forms.CheckBox();
			this.c_AvgRates = new System.Windows.Forms.CheckBox();
			this.c_NoInvoice = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.c_EarlyStarts = new System.Windows.Forms.CheckBox();
			this.c_NoStandIns = new System.Windows.Forms.CheckBox();
			this.c_AutoHoldOvers = new System.Windows.Forms.CheckBox();
			this.c_BillOT = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// c_ParentSettings
			// 
			resources.ApplyResources(this.c_ParentSettings, "c_ParentSettings");
			this.c_ParentSettings.Checked = true;
			this.c_ParentSettings.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_ParentSettings.Name = "c_ParentSettings";
			this.c_ParentSettings.UseVisualStyleBackColor = true;
			this.c_ParentSettings.CheckedChanged += new System.EventHandler(this.c_ParentSettings_CheckedChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.c_AlwaysEmail);
			this.groupBox1.Controls.Add(this.rb_DetailPosts);
			this.groupBox1.Controls.Add(this.rb_DetailNormal);
			this.groupBox1.Controls.Add(this.rb_DetailSites);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// c_AlwaysEmail
			// 
			resources.ApplyResources(this.c_AlwaysEmail, "c_AlwaysEmail");
			this.c_AlwaysEmail.Name = "c_AlwaysEmail";
			this.c_AlwaysEmail.UseVisualStyleBackColor = true;
			// 
			// rb_DetailPosts
			// 
			resources.ApplyResources(this.rb_DetailPosts, "rb_DetailPosts");
			this.rb_DetailPosts.Name = "rb_DetailPosts";
			this.rb_DetailPosts.UseVisualStyleBackColor = true;
			// 
			// rb_DetailNormal
			// 
			resources.ApplyResources(this.rb_DetailNormal, "rb_DetailNormal");
			this.rb_DetailNormal.Checked = true;
			this.rb_DetailNormal.Name = "rb_DetailNormal";
			this.rb_DetailNormal.TabStop = true;
			this.rb_DetailNormal.UseVisualStyleBackColor = true;
			// 
			// rb_DetailSites
			// 
			resources.ApplyResources(this.rb_DetailSites, "rb_DetailSites");
			this.rb_DetailSites.Name = "rb_DetailSites";
			this.rb_DetailSites.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.c_Monthly);
			this.groupBox2.Controls.Add(this.rb_InvoicePost);
			this.groupBox2.Controls.Add(this.rb_InvoiceContract);
			this.groupBox2.Controls.Add(this.rb_InvoiceSite);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// c_Monthly
			// 
			resources.ApplyResources(this.c_Monthly, "c_Monthly");
			this.c_Monthly.Name = "c_Monthly";
			this.c_Monthly.UseVisualStyleBackColor = true;
			// 
			// rb_InvoicePost
			// 
			resources.ApplyResources(this.rb_InvoicePost, "rb_InvoicePost");
			this.rb_InvoicePost.Name = "rb_InvoicePost";
			this.rb_InvoicePost.UseVisualStyleBackColor = true;
			// 
			// rb_InvoiceContract
			// 
			resources.ApplyResources(this.rb_InvoiceContract, "rb_InvoiceContract");
			this.rb_InvoiceContract.Checked = true;
			this.rb_InvoiceContract.Name = "rb_InvoiceContract";
			this.rb_InvoiceContract.TabStop = true;
			this.rb_InvoiceContract.UseVisualStyleBackColor = true;
			// 
			// rb_InvoiceSite
			// 
			resources.ApplyResources(this.rb_InvoiceSite, "rb_InvoiceSite");
			this.rb_InvoiceSite.Name = "rb_InvoiceSite";
			this.rb_InvoiceSite.UseVisualStyleBackColor = true;
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.c_ShowAssignments);
			this.groupBox3.Controls.Add(this.c_SepSups);
			this.groupBox3.Controls.Add(this.c_Employees);
			this.groupBox3.Controls.Add(this.c_ActualShifts);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// c_ShowAssignments
			// 
			resources.ApplyResources(this.c_ShowAssignments, "c_ShowAssignments");
			this.c_ShowAssignments.Name = "c_ShowAssignments";
			this.c_ShowAssignments.UseVisualStyleBackColor = true;
			// 
			// c_SepSups
			// 
			resources.ApplyResources(this.c_SepSups, "c_SepSups");
			this.c_SepSups.Name = "c_SepSups";
			this.c_SepSups.UseVisualStyleBackColor = true;
			// 
			// c_Employees
			// 
			resources.ApplyResources(this.c_Employees, "c_Employees");
			this.c_Employees.Name = "c_Employees";
			this.c_Employees.UseVisualStyleBackColor = true;
			// 
			// c_ActualShifts
			// 
			resources.ApplyResources(this.c_ActualShifts, "c_ActualShifts");
			this.c_ActualShifts.Name = "c_ActualShifts";
			this.c_ActualShifts.UseVisualStyleBackColor = true;
			// 
			// c_AvgRates
			// 
			resources.ApplyResources(this.c_AvgRates, "c_AvgRates");
			this.c_AvgRates.Name = "c_AvgRates";
			this.c_AvgRates.UseVisualStyleBackColor = true;
			// 
			// c_NoInvoice
			// 
			resources.ApplyResources(this.c_NoInvoice, "c_NoInvoice");
			this.c_NoInvoice.Name = "c_NoInvoice";
			this.c_NoInvoice.UseVisualStyleBackColor = true;
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.c_EarlyStarts);
			this.groupBox4.Controls.Add(this.c_NoStandIns);
			this.groupBox4.Controls.Add(this.c_AutoHoldOvers);
			this.groupBox4.Controls.Add(this.c_BillOT);
			this.groupBox4.Controls.Add(this.c_AvgRates);
			this.groupBox4.Controls.Add(this.c_NoInvoice);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// c_EarlyStarts
			// 
			resources.ApplyResources(this.c_EarlyStarts, "c_EarlyStarts");
			this.c_EarlyStarts.Name = "c_EarlyStarts";
			this.c_EarlyStarts.UseVisualStyleBackColor = true;
			// 
			// c_NoStandIns
			// 
			resources.ApplyResources(this.c_NoStandIns, "c_NoStandIns");
			this.c_NoStandIns.Name = "c_NoStandIns";
			this.c_NoStandIns.UseVisualStyleBackColor = true;
			// 
			// c_AutoHoldOvers
			// 
			resources.ApplyResources(this.c_AutoHoldOvers, "c_AutoHoldOvers");
			this.c_AutoHoldOvers.Name = "c_AutoHoldOvers";
			this.c_AutoHoldOvers.UseVisualStyleBackColor = true;
			// 
			// c_BillOT
			// 
			resources.ApplyResources(this.c_BillOT, "c_BillOT");
			this.c_BillOT.Name = "c_BillOT";
			this.c_BillOT.UseVisualStyleBackColor = true;
			// 
			// BillingOptions
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.c_ParentSettings);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "BillingOptions";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.BillingOptions_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
