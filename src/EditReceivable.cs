/*
 * Dialog that edits one receivables item in place. It fills a license combo from the licensetypes
 * table and copies the item's fields into the controls. On Save it writes the controls back into
 * the same item object and closes with DialogResult.OK. mLicenses and the combo's items are filled
 * in the same order, so a combo index is also an index into mLicenses. Cancel closes without
 * copying the fields back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace HQ
{
	public class EditReceivable : Form
	{
		ConnMgr						mConnMgr;
		ReceivablesListViewItem		mItem;
		/// <summary>
		/// Holds the license type keys in the same order as cb_Descr's items, so a selected index
		/// in the combo picks the matching key here.
		/// </summary>
		ArrayList					mLicenses = new ArrayList();
		protected PrimaryKey		mLicenseKey;
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.ComboBox cb_Descr;
		protected System.Windows.Forms.CheckBox cb_PickUp;
		protected System.Windows.Forms.Button b_SelCCMsg;
		protected System.Windows.Forms.Button b_Save;
		protected System.Windows.Forms.Button b_Cancel;
		protected System.Windows.Forms.Button b_CCClear;
		protected System.Windows.Forms.OpenFileDialog of_SelectVOX;
		private System.Windows.Forms.CheckBox c_Deprecated;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Set only when a file is picked in the dialog; while it is null, Save leaves the item's
		/// File as it was.
		/// </summary>
		private System.IO.FileInfo mFile;
		private System.Windows.Forms.CheckBox c_OptInterview;
		private System.Windows.Forms.CheckBox c_OptDiscipline;
		private System.Windows.Forms.CheckBox c_OptAppManager;
		private System.Windows.Forms.CheckBox c_IsDocument;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EditReceivable(ConnMgr inConnMgr, ReceivablesListViewItem inItem)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;

			mItem = inItem;
			// LoadLicenses must run first, because LoadData searches mLicenses and sets a
			// SelectedIndex that must already exist in the combo.
			LoadLicenses();
			LoadData();
		}

		protected void LoadLicenses()
		{
			string					inSQL = "SELECT " + PrimaryKey.KeyFields + ",Descr FROM licensetypes ORDER BY Descr";
			Query					myQuery = new Query(mConnMgr, inSQL, "licensetypes", false);
			DataTable				table;

			table = myQuery.Run();
			myQuery.Close();

			foreach(DataRow row in table.Rows)
			{
				PrimaryKey			myKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

				mLicenses.Add(myKey);
				cb_Descr.Items.Add(row["Descr"] as string);
			}
		}

		protected void LoadData()
		{
			// The free text is set first; if the item's key is found below, selecting that entry
			// replaces the text with the license description.
			cb_Descr.Text = mItem.Descr;

			if(mItem.LicenseKey != null)
			{
				int		i;

				mLicenseKey = mItem.LicenseKey;

				i = 0;
				foreach(PrimaryKey key in mLicenses)
				{
					if(key == mLicenseKey)
					{
						cb_Descr.SelectedIndex = i;
						break;
					}
					i++;
				}
			}

			c_Deprecated.Checked		= mItem.Deprecated;
			cb_PickUp.Checked			= mItem.PickUp;
			b_SelCCMsg.Enabled			= mItem.PickUp;

			c_IsDocument.Checked		= mItem.IsDocument;

			c_OptInterview.Checked		= (mItem.Options & Define_Receivables.EOptions.eReportInterview) != 0;
			c_OptDiscipline.Checked		= (mItem.Options & Define_Receivables.EOptions.eReportDiscipline) != 0;
			c_OptAppManager.Checked		= (mItem.Options & Define_Receivables.EOptions.eAppManager) != 0;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditReceivable));
			this.label1 = new System.Windows.Forms.Label();
			this.cb_Descr = new System.Windows.Forms.ComboBox();
			this.cb_PickUp = new System.Windows.Forms.CheckBox();
			this.b_SelCCMsg = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_CCClear = new System.Windows.Forms.Button();
			this.of_SelectVOX = new System.Windows.Forms.OpenFileDialog();
			this.c_Deprecated = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.c_OptInterview = new System.Windows.Forms.CheckBox();
			this.c_OptDiscipline = new System.Windows.Forms.CheckBox();
			this.c_OptAppManager = new System.Windows.Forms.CheckBox();
			this.c_IsDocument = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
			// 
			// cb_Descr
			// 
            resources.ApplyResources(this.cb_Descr, "cb_Descr");
            this.cb_Descr.Name = "cb_Descr";
			// 
			// cb_PickUp
			// 
            resources.ApplyResources(this.cb_PickUp, "cb_PickUp");
            this.cb_PickUp.Name = "cb_PickUp";
            this.cb_PickUp.CheckedChanged += new System.EventHandler(this.cb_PickUp_CheckedChanged);
			// 
			// b_SelCCMsg
			// 
            resources.ApplyResources(this.b_SelCCMsg, "b_SelCCMsg");
            this.b_SelCCMsg.Name = "b_SelCCMsg";
            this.b_SelCCMsg.Click += new System.EventHandler(this.b_SelCCMsg_Click);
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
			// b_CCClear
			// 
            resources.ApplyResources(this.b_CCClear, "b_CCClear");
            this.b_CCClear.Name = "b_CCClear";
            this.b_CCClear.Click += new System.EventHandler(this.b_CCClear_Click);
			// 
			// of_SelectVOX
			// 
            resources.ApplyResources(this.of_SelectVOX, "of_SelectVOX");
			// 
			// c_Deprecated
			// 
            resources.ApplyResources(this.c_Deprecated, "c_Deprecated");
            this.c_Deprecated.Name = "c_Deprecated";
			// 
			// label2
			// 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
			// 
			// c_OptInterview
			// 
            resources.ApplyResources(this.c_OptInterview, "c_OptInterview");
            this.c_OptInterview.Name = "c_OptInterview";
			// 
			// c_OptDiscipline
			// 
            resources.ApplyResources(this.c_OptDiscipline, "c_OptDiscipline");
            this.c_OptDiscipline.Name = "c_OptDiscipline";
			// 
			// c_OptAppManager
			// 
            resources.ApplyResources(this.c_OptAppManager, "c_OptAppManager");
            this.c_OptAppManager.Name = "c_OptAppManager";
			// 
			// c_IsDocument
			// 
            resources.ApplyResources(this.c_IsDocument, "c_IsDocument");
            this.c_IsDocument.Name = "c_IsDocument";
			// 
			// EditReceivable
			// 
			this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
            this.Controls.Add(this.c_IsDocument);
            this.Controls.Add(this.c_OptAppManager);
            this.Controls.Add(this.c_OptDiscipline);
            this.Controls.Add(this.c_OptInterview);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.c_Deprecated);
            this.Controls.Add(this.b_CCClear);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.b_SelCCMsg);
            this.Controls.Add(this.cb_PickUp);
            this.Controls.Add(this.cb_Descr);
            this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditReceivable";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion


		private void b_SelCCMsg_Click(object sender, System.EventArgs e)
		{
			if(of_SelectVOX.ShowDialog(this) == DialogResult.Cancel)
				return;

			mFile = new FileInfo(of_SelectVOX.FileName);
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			mItem.Descr			= cb_Descr.Text;
			// When no entry is selected, the license key is cleared rather than kept.
			if(cb_Descr.SelectedIndex >= 0)
				mItem.LicenseKey = (PrimaryKey)mLicenses[cb_Descr.SelectedIndex];
			else
				mItem.LicenseKey = null;

			mItem.PickUp		= cb_PickUp.Checked;
			if(mFile != null)
				mItem.File = mFile;
			mItem.Deprecated	= c_Deprecated.Checked;
			mItem.IsDocument	= c_IsDocument.Checked;

			// Options is rebuilt starting from eNoOptions, so an unchecked box removes its flag,
			// and any flag without a checkbox here is not carried over.
			mItem.Options		= Define_Receivables.EOptions.eNoOptions;
			if(c_OptInterview.Checked)
				mItem.Options |= Define_Receivables.EOptions.eReportInterview;
			if(c_OptDiscipline.Checked)
				mItem.Options |= Define_Receivables.EOptions.eReportDiscipline;
			if(c_OptAppManager.Checked)
				mItem.Options |= Define_Receivables.EOptions.eAppManager;

			// Setting DialogResult before Close lets the caller tell a save apart from the Cancel
			// button's result.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cb_PickUp_CheckedChanged(object sender, System.EventArgs e)
		{
			b_SelCCMsg.Enabled = cb_PickUp.Checked;
		}

		private void b_CCClear_Click(object sender, System.EventArgs e)
		{
			// The flag is written to the item at once, without waiting for Save.
			mItem.ClearFile		= true;
		}
	}
}
