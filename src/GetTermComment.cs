/*
 * Prompts for a termination comment and whether the person is eligible for rehire, which starts
 * checked. Save enforces a comment rule and closes with DialogResult.Yes, Cancel closes with
 * DialogResult.No, and the caller reads Comment and EligibleForRehire.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Prompt for a termination comment.
	/// </summary>
	public class GetTermComment : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label l_Message;
		private System.Windows.Forms.TextBox tb_Comments;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.CheckBox cb_Rehire;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Construct a new GetComment form.
		/// </summary>
		/// <param name="inMessage">Message to be displayed at the top of the form</param>
		public GetTermComment(
			string	inMessage)
		{
			InitializeComponent();
			MainForm.SetupEditMenu(this);

			l_Message.Text = inMessage;
		}

		/// <summary>
		/// Same as the one-argument constructor, but pre-fills the comment box with inComment.
		/// </summary>
		public GetTermComment(
			string	inMessage,
			string	inComment)
		{
			InitializeComponent();
			MainForm.SetupEditMenu(this);

			l_Message.Text = inMessage;
			tb_Comments.Text = inComment;
		}

		public string Comment
		{
			get { return tb_Comments.Text; }
		}

		public bool EligibleForRehire
		{
			// True unless the user unchecks the box, because cb_Rehire starts checked in
			// InitializeComponent.
			get { return cb_Rehire.Checked; }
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetTermComment));
			this.l_Message = new System.Windows.Forms.Label();
			this.tb_Comments = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.cb_Rehire = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// l_Message
			// 
			resources.ApplyResources(this.l_Message, "l_Message");
			this.l_Message.Name = "l_Message";
			// 
			// tb_Comments
			// 
			resources.ApplyResources(this.tb_Comments, "tb_Comments");
			this.tb_Comments.Name = "tb_Comments";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// cb_Rehire
			// 
			resources.ApplyResources(this.cb_Rehire, "cb_Rehire");
			this.cb_Rehire.Checked = true;
			this.cb_Rehire.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cb_Rehire.Name = "cb_Rehire";
			// 
			// GetTermComment
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.cb_Rehire);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tb_Comments);
			this.Controls.Add(this.l_Message);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "GetTermComment";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// An empty comment is refused outright when rehire is unchecked. When rehire is
			// checked, the user is asked with No as the default button, and only Yes closes the
			// form. A non-empty comment of any length closes it directly.
			if (tb_Comments.Text.Length == 0)
			{
				if (!cb_Rehire.Checked)
				{
					MessageBox.Show(this, "Please provide a comment explaining why this person is ineligible for rehire",
						"Comment Required");
					return;
				}
				if (MessageBox.Show(this, "You should provide a comment explaining why this person has been terminated.  Do you want to continue without entering a comment?",
					"Comment Required", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					DialogResult = DialogResult.Yes;
					Close();
				}
			}
			else
			{
				DialogResult = DialogResult.Yes;
				Close();
			}
		}

		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			// Callers see DialogResult.No here rather than the Cancel value set on the button in
			// the designer.
			DialogResult = DialogResult.No;
			Close();
		}
	}
}
