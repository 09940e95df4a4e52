/*
 * A modal dialog that edits the title and comments of a billing item handed in by the caller. The
 * item's values are copied into the text boxes when the dialog opens. They are written back only
 * when Save is clicked. Cancel closes the dialog through its DialogResult and leaves the item
 * untouched.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class BillingSettings : System.Windows.Forms.Form
	{
		private EditProposal.LVI_Billing mBilling;
		private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_Title;
        private System.Windows.Forms.TextBox t_Comments;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;

        public BillingSettings(EditProposal.LVI_Billing inBilling)
		{
			InitializeComponent();

			// The item must be stored before LoadData runs, because LoadData reads its fields.
			mBilling = inBilling;

			LoadData();
		}

		private void LoadData()
		{
			t_Title.Text = mBilling.mTitle;
			t_Comments.Text = mBilling.mComments;
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			mBilling.mComments = t_Comments.Text;
			mBilling.mTitle = t_Title.Text;
			// The item is marked as changed on every Save, even when neither text was edited.
			mBilling.Changed = true;

			// Setting DialogResult tells the code that showed the dialog that Save was chosen
			// rather than Cancel.
			DialogResult = DialogResult.OK;
			Close();
		}
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BillingSettings));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.t_Title = new System.Windows.Forms.TextBox();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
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
			// t_Title
			// 
			resources.ApplyResources(this.t_Title, "t_Title");
			this.t_Title.Name = "t_Title";
			// 
			// t_Comments
			// 
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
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
			// BillingSettings
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.t_Comments);
			this.Controls.Add(this.t_Title);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "BillingSettings";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
