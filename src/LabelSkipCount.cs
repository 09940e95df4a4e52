/*
 * Modal dialog that asks for a count and whether to print only the selection. Print sets
 * DialogResult to OK and closes the dialog, and the Cancel button returns Cancel. The caller then
 * reads Count and PrintSelection.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class LabelSkipCount : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_Count;
		private Button b_Print;
		private Button b_Cancel;
		private CheckBox c_PrintSelection;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LabelSkipCount(bool inHasSelection)
		{
			InitializeComponent();
			//
			// Attach validators
			//
			new DigitFilter(t_Count);
			// The selection option can be chosen only when the caller reports that a selection
			// exists.
			c_PrintSelection.Enabled = inHasSelection;
		}

		/// <summary>
		/// Parses the text box on every read. Empty text makes int.Parse throw a FormatException,
		/// and a value too large for an int makes it throw an OverflowException.
		/// </summary>
		public int Count
		{
			get
			{
				return int.Parse(t_Count.Text);
			}
		}

		public bool PrintSelection
		{
			get
			{
				return c_PrintSelection.Checked;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelSkipCount));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.t_Count = new System.Windows.Forms.TextBox();
			this.b_Print = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.c_PrintSelection = new System.Windows.Forms.CheckBox();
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
			// t_Count
			// 
			resources.ApplyResources(this.t_Count, "t_Count");
			this.t_Count.Name = "t_Count";
			// 
			// b_Print
			// 
			resources.ApplyResources(this.b_Print, "b_Print");
			this.b_Print.Name = "b_Print";
			this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// c_PrintSelection
			// 
			resources.ApplyResources(this.c_PrintSelection, "c_PrintSelection");
			this.c_PrintSelection.Name = "c_PrintSelection";
			this.c_PrintSelection.UseVisualStyleBackColor = true;
			// 
			// LabelSkipCount
			// 
			this.AcceptButton = this.b_Print;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_PrintSelection);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Print);
			this.Controls.Add(this.t_Count);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "LabelSkipCount";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.LabelSkipCount_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void LabelSkipCount_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Setting DialogResult to OK before closing tells the caller that Count and PrintSelection
		/// are to be used.
		/// </summary>
		private void b_Print_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
