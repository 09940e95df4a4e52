using System.ComponentModel;

namespace HQ {

    public partial class ChangePassword
	{
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox t_Password2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox t_Password1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePassword));
            this.label8 = new System.Windows.Forms.Label();
            this.t_Password2 = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.t_Password1 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // t_Password2
            // 
            resources.ApplyResources(this.t_Password2, "t_Password2");
            this.t_Password2.Name = "t_Password2";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // t_Password1
            // 
            resources.ApplyResources(this.t_Password1, "t_Password1");
            this.t_Password1.Name = "t_Password1";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // ChangePassword
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.t_Password2);
            this.Controls.Add(this.t_Password1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ChangePassword";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
	}
}
