/*
 * A dialog that creates or edits one row of ca_thirdpartysvcs: its name, instructions and test
 * type. A null key means a new service, so LoadData reads nothing and Save inserts a row.
 * Otherwise LoadData fills the controls from the row and Save updates it. After an OK result the
 * caller reads Name, Key and TestType.
 */
using Devart.Data.MySql;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Contracts
{
	public class CAEditTPS : Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null for a new service until Save. It is then replaced by the value NonQuery.Run
		/// returns.
		/// </summary>
		private PrimaryKey mTPSKey;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cb_Type;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_Instructions;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;

		public CAEditTPS(ConnMgr inConnMgr, PrimaryKey inTPSKey)
		{
			this.InitializeComponent();
			this.mConnMgr = inConnMgr;
			this.mTPSKey = inTPSKey;
			this.LoadData();
		}
		/// <summary>
		/// The service's name as typed; the contract window lists the service under it.
		/// </summary>
		public new string Name
		{
			get
			{
				return this.t_Name.Text;
			}
		}
		/// <summary>
		/// After Save, this holds the key returned by the save command, including for a newly
		/// inserted service.
		/// </summary>
		public PrimaryKey Key
		{
			get
			{
				return this.mTPSKey;
			}
		}
		/// <summary>
		/// Set only in b_Save_Click, so before Save it holds its default value. It is hidden from
		/// designer serialization.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Tests.ETestTypes TestType { get; private set; }
		private void LoadData()
		{
			if (this.mTPSKey == null)
			{
				return;
			}
			string sqlStr = "SELECT * FROM ca_thirdpartysvcs WHERE " + PrimaryKey.WhereClause;
			Query sqlQuery = new Query(this.mConnMgr, sqlStr, "ca_thirdpartysvcs", false);
			this.mTPSKey.AddWhereParms(sqlQuery);
			DataTable sqlData = sqlQuery.Run();
			sqlQuery.Close();
			// Expects the key to match a row and reads the first one.
			DataRow row = sqlData.Rows[0];
			this.t_Name.Text = (row["Name"] as string);
			this.t_Instructions.Text = (row["Instructions"] as string);
			// The stored code is unboxed as int and treated as ETestTypes flags.
			Tests.ETestTypes typeCode = (Tests.ETestTypes)(int)row["TestTypeCode"];
			// TestTypeCode is read as flags in this order, so with several bits set the first
			// match wins. The indexes are those b_Save_Click writes (4 Questionnaire, 3 Top-level):
			// a code with none of these bits shows index 3.
			if ((typeCode & Tests.ETestTypes.eQuestionnaire) != 0)
			{
				this.cb_Type.SelectedIndex = 4;
				return;
			}
			else if ((typeCode & Tests.ETestTypes.ePolygraphQs) != 0)
			{
				this.cb_Type.SelectedIndex = 0;
				return;
			}
			else if ((typeCode & Tests.ETestTypes.eEyeDetect) != 0)
			{
				this.cb_Type.SelectedIndex = 1;
				return;
			}
			else if ((typeCode & Tests.ETestTypes.eVerifEye) != 0)
			{
				this.cb_Type.SelectedIndex = 2;
				return;
			}
			else
			{
				this.cb_Type.SelectedIndex = 3;
				return;
			}
		}
		private void b_Save_Click(object sender, EventArgs e)
		{
			// This value is kept when no case matches, so a SelectedIndex of -1 (nothing chosen)
			// saves as a questionnaire.
			this.TestType = Tests.ETestTypes.eQuestionnaire;
			switch (this.cb_Type.SelectedIndex)
			{
			case 0:
				this.TestType = Tests.ETestTypes.ePolygraphQs;
				break;
			case 1:
				this.TestType = Tests.ETestTypes.eEyeDetect;
				break;
			case 2:
				this.TestType = Tests.ETestTypes.eVerifEye;
				break;
			case 3:
				this.TestType = Tests.ETestTypes.eTopLevel;
				break;
			case 4:
				this.TestType = Tests.ETestTypes.eQuestionnaire;
				break;
			}
			// A null key uses MySQL's INSERT ... SET form. Otherwise the same SET list is used
			// with UPDATE of this service's row.
			string sqlStr = (this.mTPSKey == null) ? "INSERT " : "UPDATE";
			sqlStr +=  @" ca_thirdpartysvcs SET
				 Name=@Name,
                Instructions=@Instructions,
				TestTypeCode=@TestTypeCode";
			if (this.mTPSKey != null) { sqlStr += " WHERE " + PrimaryKey.WhereClause; }
			NonQuery sqlCmd = new NonQuery(this.mConnMgr, sqlStr);
			// Key parameters are bound only for the UPDATE form, matching the WHERE clause added
			// above.
			if (this.mTPSKey != null) { this.mTPSKey.AddWhereParms(sqlCmd); }
			sqlCmd.AddInputParameter("@Name", this.t_Name.Text);
			sqlCmd.AddInputParameter("@Instructions", this.t_Instructions.Text);
			sqlCmd.AddInputParameter("@TestTypeCode", this.TestType);
			// The key returned by Run replaces mTPSKey, which Key reports once the dialog closes.
			this.mTPSKey = sqlCmd.Run(this.mTPSKey);
			sqlCmd.Close();
			base.DialogResult = DialogResult.OK;
			base.Close();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.Contracts.CAEditTPS));
			this.label1 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_Type = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_Instructions = new System.Windows.Forms.TextBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			base.SuspendLayout();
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
			// cb_Type
			// 
			resources.ApplyResources(this.cb_Type, "cb_Type");
			this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Type.FormattingEnabled = true;
			this.cb_Type.Items.AddRange(new object[5]
			{
				resources.GetString("cb_Type.Items"),
				resources.GetString("cb_Type.Items1"),
				resources.GetString("cb_Type.Items2"),
				resources.GetString("cb_Type.Items3"),
				resources.GetString("cb_Type.Items4")
			});
			this.cb_Type.Name = "cb_Type";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_Instructions
			// 
			resources.ApplyResources(this.t_Instructions, "t_Instructions");
			this.t_Instructions.Name = "t_Instructions";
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
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// CAEditTPS
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			base.ControlBox = false;
			base.Controls.Add(this.b_Cancel);
			base.Controls.Add(this.b_Save);
			base.Controls.Add(this.t_Instructions);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.cb_Type);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.t_Name);
			base.Controls.Add(this.label1);
			base.Name = "CAEditTPS";
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
