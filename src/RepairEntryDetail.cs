/*
 * Modal dialog that edits a VehicleEntry.RepairEntry in place. The constructor copies the entry's
 * quantity, amount and comments into text boxes and disables the boxes its action does not use.
 * Save parses the boxes, writes the values back, refreshes the entry through UpdateItems and
 * closes with OK. Cancel closes through the designer-set DialogResult without touching the entry.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class RepairEntryDetail : System.Windows.Forms.Form
	{
        private VehicleEntry.RepairEntry mEntry;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.TextBox t_Qty;
        private System.Windows.Forms.TextBox t_Amount;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label l_Descr;
        private System.Windows.Forms.TextBox t_Comments;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RepairEntryDetail(VehicleEntry.RepairEntry inEntry)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            l_Descr.Text = "Please enter the following information for " + inEntry.Name;
            mEntry = inEntry;
            t_Qty.Text = mEntry.Quantity.ToString();
            t_Amount.Text = mEntry.Amount.ToString();
            t_Comments.Text = mEntry.Comments;

            // disable fields not used:
            if (mEntry.Action == Equipment.EVehActions.eProblemReport)
            {
                // Problem reports use neither quantity nor amount. The disabled boxes still hold
                // the entry's values, and Save still parses them.
                t_Qty.Enabled = false;
                t_Amount.Enabled = false;
            }
            else
            if ( mEntry.Action == Equipment.EVehActions.eOilChange )
            {
                // Oil changes record an amount but no quantity.
                t_Qty.Enabled = false;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepairEntryDetail));
            this.l_Descr = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.t_Qty = new System.Windows.Forms.TextBox();
            this.t_Amount = new System.Windows.Forms.TextBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // l_Descr
            // 
            resources.ApplyResources(this.l_Descr, "l_Descr");
            this.l_Descr.Name = "l_Descr";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // t_Qty
            // 
            resources.ApplyResources(this.t_Qty, "t_Qty");
            this.t_Qty.Name = "t_Qty";
            // 
            // t_Amount
            // 
            resources.ApplyResources(this.t_Amount, "t_Amount");
            this.t_Amount.Name = "t_Amount";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // t_Comments
            // 
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
            // 
            // RepairEntryDetail
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.t_Amount);
            this.Controls.Add(this.t_Qty);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.l_Descr);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "RepairEntryDetail";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Quantity is parsed before amount. On a failed parse, a message is shown and the dialog
        /// stays open for correction. A quantity already assigned stays on the entry if the amount
        /// then fails to parse.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            try
            {
                // float.Parse uses the current culture's number format.
                mEntry.Quantity = float.Parse(t_Qty.Text);
            }
            catch
            {
                MessageBox.Show("Invalid quantity - please correct and try saving again.", "Error");
                return;
            }
            try
            {
                mEntry.Amount = decimal.Parse(t_Amount.Text);
            }
            catch
            {
                MessageBox.Show("Invalid amount - please correct and try saving again.", "Error");
                return;
            }
            mEntry.Comments = t_Comments.Text;
            mEntry.UpdateItems();
            // Setting DialogResult reports OK to the ShowDialog caller.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
 	}
}
