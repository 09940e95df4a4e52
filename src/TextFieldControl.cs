/*
 * Shows one named field as a bold label beside a text box and exposes the box's text as Value. The
 * constructor fills both parts and sets whether the box is read-only. When editing is allowed, the
 * label is underlined and clicking it opens a GetComment dialog prefilled with the current text,
 * and an OK result replaces that text. The designer also wires the label's double-click to that
 * same dialog for every instance.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class TextFieldControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label l_Name;
		private System.Windows.Forms.TextBox t_Value;
		private System.ComponentModel.Container components = null;

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		public TextFieldControl(string inName, string inValue, bool inCanEdit)
		{
            InitializeComponent();

			// With Left and Right anchors the control stretches with its parent, and the text box,
			// anchored the same way, widens with it.
			Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			l_Name.Text = inName;
			t_Value.Text = inValue;
			t_Value.ReadOnly = !inCanEdit;

			if (inCanEdit)
			{
				l_Name.Click += new EventHandler(l_Name_DoubleClick);
				Font f = new Font(l_Name.Font, FontStyle.Underline);
				l_Name.Font = f;
			}
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		public string Value
		{
			get
			{
				return t_Value.Text;
			}
		}

		#region Component Designer generated code
		//---------------------------------------------------------------------------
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

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void InitializeComponent()
		{
			this.l_Name = new System.Windows.Forms.Label();
			this.t_Value = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// l_Name
			// 
			this.l_Name.AutoEllipsis = true;
			this.l_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.l_Name.Location = new System.Drawing.Point(0, 0);
			this.l_Name.Name = "l_Name";
			this.l_Name.Size = new System.Drawing.Size(180, 23);
			this.l_Name.TabIndex = 0;
			this.l_Name.Text = "label1";
			this.l_Name.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.l_Name.UseMnemonic = false;
			this.l_Name.DoubleClick += new System.EventHandler(this.l_Name_DoubleClick);
			// 
			// t_Value
			// 
			this.t_Value.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.t_Value.Location = new System.Drawing.Point(186, 1);
			this.t_Value.Name = "t_Value";
			this.t_Value.Size = new System.Drawing.Size(310, 20);
			this.t_Value.TabIndex = 1;
			// 
			// TextFieldControl
			// 
			this.Controls.Add(this.t_Value);
			this.Controls.Add(this.l_Name);
			this.Name = "TextFieldControl";
			this.Size = new System.Drawing.Size(498, 24);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void l_Name_DoubleClick(object sender, System.EventArgs e)
		{
			GetComment dlg = new GetComment(GetComment.EButtonStyle.eOKCancel, "Edit Value",
					"Enter the value for this field", t_Value.Text, null);

			// Cancel keeps the old text; any other result takes dlg.Comment.
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
				return;

			t_Value.Text = dlg.Comment;
		}
	}
}
