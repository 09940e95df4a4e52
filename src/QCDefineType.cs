/*
 * Edits one qc_types row in a modal dialog: a new row when the constructor gets a null key, or an
 * existing row that LoadData reads by key. The two file buttons only remember the chosen paths.
 * The files are read into byte arrays when Save runs, and only a file column with a new choice is
 * written, so an update otherwise keeps the stored files. Save builds one INSERT or UPDATE with
 * the same SET list, binds the form values as parameters, and closes with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;

using Syncfusion.WinForms.Controls;

namespace HQ
{
	public class QCDefineType : Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Key of the edited qc_types row; null means the dialog creates a new row, and LoadData
		/// and b_Save_Click both branch on it.
		/// </summary>
		private PrimaryKey mQCTypeKey;
		private Label label1;
		private OpenFileDialog openFileDialog1;
		private TextBox t_Name;
		private Label label2;
		private TextBox t_CustomMsg;
		private CheckBox c_Active;
		private Label label3;
		private TextBox t_From;
		private Label label4;
		private TextBox t_Subject;
		private Label label5;
		private TextBox t_Freq;
		private ComboBox cb_FreqType;
		private Button b_SelectTextFile;
		private Button b_SelectHTMLFile;
		private Button b_Save;
		private Button b_Cancel;
		private Container components = null;

		// keep track of newly selected files -- on saves, we will want to update the BLOBS.
		private string mNewTextFile;
		private string mNewHTMLFile;

		public QCDefineType(ConnMgr inConnMgr, PrimaryKey inQCTypeKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;
			mQCTypeKey = inQCTypeKey;

			// This choice comes after InitializeComponent so that the controls exist before they
			// are filled.
			if (inQCTypeKey == null)
			{
				PrepareForNew();
			}
			else
			{
				LoadData();
			}
		}

		protected void PrepareForNew()
		{
            // New types start at 14 with the first frequency type selected; FreqType is stored as
            // this combo index, so the order of the three combo items defines the stored values.
            t_Freq.Text = "14";
            cb_FreqType.SelectedIndex = 0;

            c_Active.Checked = true;
            t_Subject.Text = "Quality Control Questionnaire";
            t_From.Text = "qc@qcmail.example";
        }

		protected void LoadData()
		{
			string sql;
			Query qSQL;

			sql = "SELECT * FROM qc_types WHERE " + PrimaryKey.WhereClause;
			
			qSQL = new Query(mConnMgr, sql, "qc_types", false);
			mQCTypeKey.AddWhereParms(qSQL);
			DataTable result = qSQL.Run();
			qSQL.Close();

			// Anything other than exactly one matching row leaves the controls at their designer
			// defaults.
			if (result.Rows.Count != 1) return;

			DataRow qcType = result.Rows[0];

			t_Name.Text = qcType["Descr"] as string;
			t_CustomMsg.Text = qcType["OtherText"] as string;
			c_Active.Checked = Query.ExtractBool(qcType, "Active", false);
			t_From.Text = qcType["FromEmail"] as string;
			t_Subject.Text = qcType["Subject"] as string;
            // Frequency and FreqType are unboxed straight to int, so these columns must hold
            // integers.
            t_Freq.Text = ((int)qcType["Frequency"]).ToString();
            cb_FreqType.SelectedIndex = (int)qcType["FreqType"];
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(QCDefineType));
			this.label1 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.t_CustomMsg = new System.Windows.Forms.TextBox();
			this.c_Active = new System.Windows.Forms.CheckBox();
			this.t_From = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_Subject = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.t_Freq = new System.Windows.Forms.TextBox();
			this.cb_FreqType = new System.Windows.Forms.ComboBox();
			this.b_SelectTextFile = new System.Windows.Forms.Button();
			this.b_SelectHTMLFile = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// t_CustomMsg
			// 
			resources.ApplyResources(this.t_CustomMsg, "t_CustomMsg");
			this.t_CustomMsg.Name = "t_CustomMsg";
			// 
			// c_Active
			// 
			resources.ApplyResources(this.c_Active, "c_Active");
			this.c_Active.Checked = true;
			this.c_Active.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_Active.Name = "c_Active";
			// 
			// t_From
			// 
			resources.ApplyResources(this.t_From, "t_From");
			this.t_From.Name = "t_From";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_Subject
			// 
			resources.ApplyResources(this.t_Subject, "t_Subject");
			this.t_Subject.Name = "t_Subject";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// t_Freq
			// 
			resources.ApplyResources(this.t_Freq, "t_Freq");
			this.t_Freq.Name = "t_Freq";
			// 
			// cb_FreqType
			// 
			resources.ApplyResources(this.cb_FreqType, "cb_FreqType");
			this.cb_FreqType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_FreqType.Items.AddRange(new object[] {
            resources.GetString("cb_FreqType.Items"),
            resources.GetString("cb_FreqType.Items1"),
            resources.GetString("cb_FreqType.Items2")});
			this.cb_FreqType.Name = "cb_FreqType";
			// 
			// b_SelectTextFile
			// 
			resources.ApplyResources(this.b_SelectTextFile, "b_SelectTextFile");
			this.b_SelectTextFile.Name = "b_SelectTextFile";
			this.b_SelectTextFile.Click += new System.EventHandler(this.b_SelectTextFile_Click);
			// 
			// b_SelectHTMLFile
			// 
			resources.ApplyResources(this.b_SelectHTMLFile, "b_SelectHTMLFile");
			this.b_SelectHTMLFile.Name = "b_SelectHTMLFile";
			this.b_SelectHTMLFile.Click += new System.EventHandler(this.b_SelectHTMLFile_Click);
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
			// openFileDialog1
			// 
			resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
			// 
			// QCDefineType
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_SelectHTMLFile);
			this.Controls.Add(this.b_SelectTextFile);
			this.Controls.Add(this.cb_FreqType);
			this.Controls.Add(this.t_Freq);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.t_Subject);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.t_From);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.c_Active);
			this.Controls.Add(this.t_CustomMsg);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_Name);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "QCDefineType";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void b_SelectTextFile_Click(object sender, EventArgs e)
		{
			openFileDialog1.Filter = "Text Files|*.txt|All Files|*.*";

			// Cancelling keeps any earlier choice, because the path field is only overwritten on
			// OK.
			if (openFileDialog1.ShowDialog(this) == DialogResult.Cancel) return;

			mNewTextFile = openFileDialog1.FileName;
		}

		private void b_SelectHTMLFile_Click(object sender, EventArgs e)
		{
			openFileDialog1.Filter = "HTML Files|*.htm;*.html|Text Files|*.txt|All Files|*.*";

			if (openFileDialog1.ShowDialog(this) == DialogResult.Cancel) return;

			mNewHTMLFile = openFileDialog1.FileName;
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			byte[] fileContent;
			FileStream fStream;

			// The name and file checks apply only when creating a row; an update may be saved with
			// no new file at all.
			if (mQCTypeKey == null)
			{
				if (t_Name.Text.Length == 0)
				{
					MessageBox.Show(this, "You must name this type before saving.", "Error Saving QC Type", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				if (mNewTextFile == null && mNewHTMLFile == null)
				{
					MessageBox.Show(this, "You must specify either a text file, an HTML file, or both.", "Error Saving QC Type", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			// For example, an edit with only a new HTML file gives UPDATE qc_types SET
			// ...,FreqType=@FreqType,HTMLFile=@HTMLFile WHERE followed by the key clause.
			string sql = mQCTypeKey == null ? "INSERT INTO " : "UPDATE ";

			sql += " qc_types SET Descr=@Descr,OtherText=@OtherText,Active=@Active,FromEmail=@FromEmail,Subject=@Subject,Frequency=@Frequency,FreqType=@FreqType";
			if (mNewTextFile != null)
			{
				sql += ",TextFile=@TextFile";
			}
			if (mNewHTMLFile != null)
			{
				sql += ",HTMLFile=@HTMLFile";
			}
			if (mQCTypeKey != null)
			{
				sql += " WHERE " + PrimaryKey.WhereClause;
			}

			NonQuery nqSQL = new NonQuery(mConnMgr, sql);
			if (mQCTypeKey != null)
			{
				// Key parameters are added only for updates, matching the WHERE clause appended
				// above.
				mQCTypeKey.AddWhereParms(nqSQL);
			}
			nqSQL.AddInputParameter("@Descr", t_Name.Text);
			nqSQL.AddInputParameter("@OtherText", t_CustomMsg.Text);
			nqSQL.AddInputParameter("@Active", c_Active.Checked);
			nqSQL.AddInputParameter("@FromEmail", t_From.Text);
			nqSQL.AddInputParameter("@Subject", t_Subject.Text);
            nqSQL.AddInputParameter("@Frequency", int.Parse(t_Freq.Text));
            nqSQL.AddInputParameter("@FreqType", cb_FreqType.SelectedIndex);

            if (mNewTextFile != null)
			{
				// The whole file is loaded into memory and bound as a byte array parameter for its
				// column.
				fStream = new FileStream(mNewTextFile, FileMode.Open, FileAccess.Read);
				fileContent = new byte[fStream.Length];
				fStream.Read(fileContent, 0, (int)fStream.Length);
				fStream.Close();
				nqSQL.AddInputParameter("@TextFile", fileContent);
			}
			if (mNewHTMLFile != null)
			{
				fStream = new FileStream(mNewHTMLFile, FileMode.Open, FileAccess.Read);
				fileContent = new byte[fStream.Length];
				fStream.Read(fileContent, 0, (int)fStream.Length);
				fStream.Close();
				nqSQL.AddInputParameter("@HTMLFile", fileContent);
			}

			nqSQL.Run();
			nqSQL.Close();

			// Setting DialogResult to OK lets the caller tell a saved edit from a cancel.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
