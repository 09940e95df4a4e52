using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	partial class NACHAManager
	{
		private IContainer? components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(NACHAManager));
			label1 = new Label();
			cb_Batches = new ComboBox();
			lv_Details = new ListView();
			ch_EmployeeID = new ColumnHeader();
			ch_LName = new ColumnHeader();
			ch_FName = new ColumnHeader();
			ch_Amount = new ColumnHeader();
			ch_Account = new ColumnHeader();
			ch_Routing = new ColumnHeader();
			b_Process = new Button();
			b_DelBatch = new Button();
			b_DelRecords = new Button();
			sfd_SaveCSVFile = new SaveFileDialog();
			SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// cb_Batches
			// 
			resources.ApplyResources(cb_Batches, "cb_Batches");
			cb_Batches.FormattingEnabled = true;
			cb_Batches.Name = "cb_Batches";
			cb_Batches.SelectedIndexChanged += cb_Batches_SelectedIndexChanged;
			// 
			// lv_Details
			// 
			resources.ApplyResources(lv_Details, "lv_Details");
			lv_Details.Columns.AddRange(new ColumnHeader[] { ch_EmployeeID, ch_LName, ch_FName, ch_Amount, ch_Account, ch_Routing });
			lv_Details.FullRowSelect = true;
			lv_Details.Name = "lv_Details";
			lv_Details.UseCompatibleStateImageBehavior = false;
			lv_Details.View = View.Details;
			// 
			// ch_EmployeeID
			// 
			resources.ApplyResources(ch_EmployeeID, "ch_EmployeeID");
			// 
			// ch_LName
			// 
			resources.ApplyResources(ch_LName, "ch_LName");
			// 
			// ch_FName
			// 
			resources.ApplyResources(ch_FName, "ch_FName");
			// 
			// ch_Amount
			// 
			resources.ApplyResources(ch_Amount, "ch_Amount");
			// 
			// ch_Account
			// 
			resources.ApplyResources(ch_Account, "ch_Account");
			// 
			// ch_Routing
			// 
			resources.ApplyResources(ch_Routing, "ch_Routing");
			// 
			// b_Process
			// 
			resources.ApplyResources(b_Process, "b_Process");
			b_Process.Name = "b_Process";
			b_Process.UseVisualStyleBackColor = true;
			b_Process.Click += b_Process_Click;
			// 
			// b_DelBatch
			// 
			resources.ApplyResources(b_DelBatch, "b_DelBatch");
			b_DelBatch.Name = "b_DelBatch";
			b_DelBatch.UseVisualStyleBackColor = true;
			b_DelBatch.Click += b_DelBatch_Click;
			// 
			// b_DelRecords
			// 
			resources.ApplyResources(b_DelRecords, "b_DelRecords");
			b_DelRecords.Name = "b_DelRecords";
			b_DelRecords.UseVisualStyleBackColor = true;
			b_DelRecords.Click += b_DelRecords_Click;
			// 
			// sfd_SaveCSVFile
			// 
			resources.ApplyResources(sfd_SaveCSVFile, "sfd_SaveCSVFile");
			// 
			// NACHAManager
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(b_DelRecords);
			Controls.Add(b_DelBatch);
			Controls.Add(b_Process);
			Controls.Add(lv_Details);
			Controls.Add(cb_Batches);
			Controls.Add(label1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "NACHAManager";
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}

		private Label label1;
		private ComboBox cb_Batches;
		private ListView lv_Details;
		private ColumnHeader ch_EmployeeID;
		private ColumnHeader ch_LName;
		private ColumnHeader ch_Amount;
		private ColumnHeader ch_Account;
		private ColumnHeader ch_Routing;
		private Button b_Process;
		private Button b_DelBatch;
		private Button b_DelRecords;
		private ColumnHeader ch_FName;
		private SaveFileDialog sfd_SaveCSVFile;
	}
}
