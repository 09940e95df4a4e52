/*
 * Edits the QC settings of one QCListItem in a modal dialog: the type chosen from active qc_types
 * rows, the custom text and the next send date. It writes nothing to the database. On OK it only
 * changes the item's properties, and the calling form decides what to save.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Syncfusion.WinForms.Controls;

namespace HQ
{
	public class QCEntry : Form
	{
		private ConnMgr mConnMgr;
		private QCListItem mLVI;
		private Label label2;
		private ComboBox cb_QCTypes;
		private Label label3;
		private TextBox t_CustomText;
		private Button b_Close;
		private Button b_Cancel;
		private Label l_Name;
		private Label label1;
		private DateTimePicker dt_NextSend;

		private Container components = null;

		public QCEntry(ConnMgr inConnMgr, QCListItem inLVI)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;
			mLVI = inLVI;

			// Types load first because selecting the item's type by SelectedValue needs the
			// combo's data source.
			LoadTypes();
			LoadData();
		}

		protected void LoadTypes()
		{
			string sql = "SELECT * FROM qc_types WHERE Active=@Active";
			Query qSQL = new Query(mConnMgr, sql, "qc_types", false);
			qSQL.AddInputParameter("@Active", true);
			DataTable result = qSQL.Run();
			qSQL.Close();

			// Combo items show Descr and give PK_Index as SelectedValue, which b_Close_Click casts
			// to long for the item's key.
			cb_QCTypes.DisplayMember = "Descr";
			cb_QCTypes.ValueMember = "PK_Index";
			cb_QCTypes.DataSource = result;
		}

		protected void LoadData()
		{
			l_Name.Text = mLVI.SubItems[0].Text;

			if (mLVI.QCTypeKey != null)
			{
				cb_QCTypes.SelectedValue = mLVI.QCTypeKey.Index;
			}

			if (mLVI.CustomText != null)
			{
				t_CustomText.Text = mLVI.CustomText;
			}
            dt_NextSend.Value = mLVI.NextSend;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(QCEntry));
			this.l_Name = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_QCTypes = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_CustomText = new System.Windows.Forms.TextBox();
			this.b_Close = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.dt_NextSend = new System.Windows.Forms.DateTimePicker();
			this.SuspendLayout();
			// 
			// l_Name
			// 
			resources.ApplyResources(this.l_Name, "l_Name");
			this.l_Name.Name = "l_Name";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_QCTypes
			// 
			resources.ApplyResources(this.cb_QCTypes, "cb_QCTypes");
			this.cb_QCTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_QCTypes.Name = "cb_QCTypes";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_CustomText
			// 
			resources.ApplyResources(this.t_CustomText, "t_CustomText");
			this.t_CustomText.HideSelection = false;
			this.t_CustomText.Name = "t_CustomText";
			// 
			// b_Close
			// 
			resources.ApplyResources(this.b_Close, "b_Close");
			this.b_Close.Name = "b_Close";
			this.b_Close.Click += new System.EventHandler(this.b_Close_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// dt_NextSend
			// 
			resources.ApplyResources(this.dt_NextSend, "dt_NextSend");
			this.dt_NextSend.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_NextSend.Name = "dt_NextSend";
			// 
			// QCEntry
			// 
			this.AcceptButton = this.b_Close;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
            this.Controls.Add(this.dt_NextSend);
            this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Close);
			this.Controls.Add(this.t_CustomText);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cb_QCTypes);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.l_Name);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "QCEntry";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void b_Close_Click(object sender, EventArgs e)
		{
			// Empty text clears the item's CustomText to null; other text is copied only when it
			// differs, so an unchanged field is never assigned.
			if (t_CustomText.Text.Length == 0)
			{
				if (mLVI.CustomText != null)
				{
					mLVI.CustomText = null;
				}
			}
			else if (mLVI.CustomText == null || mLVI.CustomText.CompareTo(t_CustomText.Text) != 0)
			{
				mLVI.CustomText = t_CustomText.Text;
			}
			// A new PrimaryKey and display text are set only when the item had no type or the
			// chosen index differs from its key's Index.
			if (mLVI.QCTypeKey == null)
			{
				mLVI.QCTypeKey = new PrimaryKey((long) cb_QCTypes.SelectedValue, PrimaryKey.EOwner.eUnknown);
				mLVI.QCType = cb_QCTypes.Text;
			}
			else if (mLVI.QCTypeKey.Index != (long) cb_QCTypes.SelectedValue)
			{
				mLVI.QCTypeKey = new PrimaryKey((long) cb_QCTypes.SelectedValue, PrimaryKey.EOwner.eUnknown);
				mLVI.QCType = cb_QCTypes.Text;
			}
            if (dt_NextSend.Value != mLVI.NextSend)
            {
                mLVI.NextSend = dt_NextSend.Value;
            }

			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
