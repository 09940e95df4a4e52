/*
 * Shows a modal choice of how to save a counseling statement: serve it, close it, just save it, or
 * cancel, with a print checkbox. The constructor enables Serve and Close only when the caller says
 * they are allowed and not already done. Serve, Close and Save all end the dialog with OK; Cancel
 * ends it with Cancel. After ShowDialog returns, the caller reads ShouldServe, ShouldClose and
 * ShouldPrint to learn the choice.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class CounselingStatementSaveType : System.Windows.Forms.Form
	{
		private bool					mServe;
		private bool					mClose;
		private System.Windows.Forms.Label l_Message;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Serve;
		private System.Windows.Forms.Button b_Close;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox c_Print;
		private System.Windows.Forms.Button b_Save;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Served is tested before closed, so when both flags are true the message reports the
		/// statement as served.
		/// </summary>
		public CounselingStatementSaveType ( bool inServed, bool inCanServe, bool inClosed, bool inCanClose )
		{
			InitializeComponent();
			
			this.b_Serve.Enabled = inCanServe && !inServed;
			this.b_Close.Enabled = inCanClose && !inClosed;
			if ( inServed )
			{
				this.l_Message.Text = "This counseling statement has already been served.";
			}
			else if ( inClosed )
			{
				this.l_Message.Text = "This counseling statement has already been closed.";
			}
			else
			{
				this.l_Message.Text = "This counseling statement has not been served.";
			}
		}

		/// <summary>
		/// True only when Serve was clicked; Save and Cancel leave it false.
		/// </summary>
		public bool ShouldServe
		{
			get
			{
				return mServe;
			}
		}

		public bool ShouldClose
		{
			get
			{
				return mClose;
			}
		}

		/// <summary>
		/// Read live from the checkbox, which InitializeComponent starts checked, so this is true
		/// unless the user clears it, even after Cancel.
		/// </summary>
		public bool ShouldPrint
		{
			get
			{
				return c_Print.Checked;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CounselingStatementSaveType));
			this.l_Message = new System.Windows.Forms.Label();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Serve = new System.Windows.Forms.Button();
			this.b_Close = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.c_Print = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			//
			// l_Message
			//
			resources.ApplyResources(this.l_Message, "l_Message");
			this.l_Message.Name = "l_Message";
			//
			// b_Cancel
			//
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			//
			// b_Serve
			//
			resources.ApplyResources(this.b_Serve, "b_Serve");
			this.b_Serve.Name = "b_Serve";
			this.b_Serve.Click += new System.EventHandler(this.b_Serve_Click);
			//
			// b_Close
			//
			resources.ApplyResources(this.b_Close, "b_Close");
			this.b_Close.Name = "b_Close";
			this.b_Close.Click += new System.EventHandler(this.b_Close_Click);
			//
			// b_Save
			//
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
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
			// label3
			//
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			//
			// label4
			//
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			//
			// c_Print
			//
			resources.ApplyResources(this.c_Print, "c_Print");
			this.c_Print.Checked = true;
			this.c_Print.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_Print.Name = "c_Print";
			//
			// CounselingStatementSaveType
			//
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_Print);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Close);
			this.Controls.Add(this.b_Serve);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.l_Message);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CounselingStatementSaveType";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		private void b_Serve_Click(object sender, System.EventArgs e)
		{
			mServe = true;
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close ();
		}

		private void b_Close_Click(object sender, System.EventArgs e)
		{
			mClose = true;
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close ();
		}

		/// <summary>
		/// Returns OK with both flags still false, which is how the caller tells a plain save apart
		/// from serve or close.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close ();
		}
	}
}
