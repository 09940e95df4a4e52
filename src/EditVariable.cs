/*
 * Edits one variable in place through a modal dialog that ends with OK only on save. SetupUI
 * copies the variable into the controls and b_Save_Click copies them back, scaling multiplying
 * values between fractions and percentages each way. The constructor taking a ConnMgr also fills a
 * division box from the active divisions table. The other constructor disables that box, so the
 * variable's division stays as it was. Proxy variables can change only their value and division.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Text;

namespace HQ
{
	public class EditVariable : System.Windows.Forms.Form
	{
		/// <summary>
		/// The caller's object: saving writes into it directly, while cancelling leaves it
		/// untouched.
		/// </summary>
		private Proposal.CVariable mVariable; 
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox t_Value;
		private System.Windows.Forms.ComboBox cb_Type;
		private System.Windows.Forms.ComboBox cb_Application;
		private System.Windows.Forms.ComboBox cb_CompType;
		private System.Windows.Forms.ComboBox cb_Divisions;
		private System.Windows.Forms.Label label6;

		/// <summary>
		/// mVariable is set before LoadDivisions, which reads its DivKey to preselect an entry.
		/// </summary>
		public EditVariable(ConnMgr inConnMgr, Proposal.CVariable inVariable)
		{
			InitializeComponent();
            mVariable = inVariable;
            LoadDivisions(inConnMgr);
            SetupUI();
        }

        public EditVariable(Proposal.CVariable inVariable)
        {
            InitializeComponent();
            mVariable = inVariable;
            cb_Divisions.Enabled = false;
            SetupUI();
        }

        /// <summary>
        /// The first entry is built from text alone, and the save code treats its null key as all
        /// divisions, storing an empty DivName. Active divisions follow, sorted by name. The first
        /// entry whose Key equals DivKey under == is selected; with no match, the default entry
        /// stays selected.
        /// </summary>
        private void LoadDivisions(ConnMgr inConnMgr)
        {
            cb_Divisions.Items.Clear();
            
            string strCmd = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active ORDER BY Name";
            Query sqlDivisions = new Query(inConnMgr, strCmd, "divisions", false);

            sqlDivisions.AddInputParameter("@Active", true);
            DataTable dtDivisions = sqlDivisions.Run();
            sqlDivisions.Close();

            PKListItem lviDefault = new PKListItem(HQ.Properties.Resources.s_AllDivisions);
            cb_Divisions.Items.Add(lviDefault);
            cb_Divisions.SelectedItem = lviDefault;

            foreach (DataRow row in dtDivisions.Rows)
            {
                lviDefault = new PKListItem(row, row["Name"] as string); 
                cb_Divisions.Items.Add(lviDefault);
            }
            
            // Select the current selection
            if (mVariable.DivKey != null)
            {
                foreach (PKListItem lvi in cb_Divisions.Items)
                {
                    if (mVariable.DivKey == lvi.Key)
                    {
                        cb_Divisions.SelectedItem = lvi;
                        break;
                    }
                }
            }
        }

		/// <summary>
		/// Multiplying values are stored as fractions and edited as percentages: 0.15 times 100
		/// gives 15.00, which is what the text box shows.
		/// </summary>
		private void SetupUI()
		{
            decimal value = mVariable.Value;
            if (mVariable.VarComp == Proposal.CVariable.EComp.eMultiplication)
            {
                value *= 100;
            }

			t_Name.Text = mVariable.Name;
            t_Value.Text = value.ToString();
			// These two casts rely on the combo items being in the same order as the enum values.
			// Application is mapped case by case instead, and a value not listed leaves
			// cb_Application's selection unchanged.
			cb_CompType.SelectedIndex = (int)mVariable.VarComp;
			cb_Type.SelectedIndex = (int)mVariable.VarType;
			switch( mVariable.Application )
			{
				case Proposal.CVariable.EApplication.eToWageRate:
					cb_Application.SelectedIndex = 0;
					break;
				case Proposal.CVariable.EApplication.eToHalfWageRate:
					cb_Application.SelectedIndex = 1;
					break;
                case Proposal.CVariable.EApplication.eToBaseWage:
                    cb_Application.SelectedIndex = 2;
                    break;
				case Proposal.CVariable.EApplication.eToExtWage:
					cb_Application.SelectedIndex = 3;
					break;
                case Proposal.CVariable.EApplication.eToFinalWage:
                    cb_Application.SelectedIndex = 4;
                    break;
                case Proposal.CVariable.EApplication.eToService:
                    cb_Application.SelectedIndex = 5;
                    break;
				case Proposal.CVariable.EApplication.eToEquipment:
					cb_Application.SelectedIndex = 6;
					break;
                case Proposal.CVariable.EApplication.eToBillingRate:
                    cb_Application.SelectedIndex = 7;
                    break;
			}
			// These fields are disabled for a proxy, and b_Save_Click does not write them back for
			// one.
			if( mVariable is Proposal.CProxyVariable )
			{
				t_Name.Enabled = false;
				cb_Application.Enabled = false;
				cb_CompType.Enabled = false;
				cb_Type.Enabled = false;
			}
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if( !( mVariable is Proposal.CProxyVariable ) )
			{
				mVariable.Name = t_Name.Text;
				mVariable.VarComp = (Proposal.CVariable.EComp)cb_CompType.SelectedIndex;
				mVariable.VarType = (Proposal.CVariable.EType)cb_Type.SelectedIndex;
				// An index of -1, meaning nothing selected, matches no case and keeps the current
				// Application.
				switch( cb_Application.SelectedIndex )
				{
					case 0:
						mVariable.Application = Proposal.CVariable.EApplication.eToWageRate;
						break;
					case 1:
						mVariable.Application = Proposal.CVariable.EApplication.eToHalfWageRate;
						break;
                    case 2:
                        mVariable.Application = Proposal.CVariable.EApplication.eToBaseWage;
                        break;
					case 3:
						mVariable.Application = Proposal.CVariable.EApplication.eToExtWage;
						break;
                    case 4:
                        mVariable.Application = Proposal.CVariable.EApplication.eToFinalWage;
                        break;
                    case 5:
                        mVariable.Application = Proposal.CVariable.EApplication.eToService;
                        break;
					case 6:
						mVariable.Application = Proposal.CVariable.EApplication.eToEquipment;
						break;
                    case 7:
                        mVariable.Application = Proposal.CVariable.EApplication.eToBillingRate;
                        break;
				}
			}

            // Only the ConnMgr constructor leaves this box enabled; otherwise DivKey and DivName
            // are not touched.
            if (cb_Divisions.Enabled)
            {
                PKListItem lvi = (PKListItem)cb_Divisions.SelectedItem;
                mVariable.DivKey = lvi.Key;
                mVariable.DivName = lvi.Key == null ? "" : lvi.Text;
            }

            // Parsed with the current culture. The scaling uses VarComp as just written back from
            // the combo, so entering 15 gives 0.15 for multiplication and 15 for addition.
            decimal value = decimal.Parse(t_Value.Text);
            if (mVariable.VarComp == Proposal.CVariable.EComp.eMultiplication)
            {
                value /= 100;
            }
			mVariable.Value = value;

			// Status and the OK result are set only after every field is written. On OK,
			// EditVarList refreshes the row or adds the new variable.
			mVariable.LVIStatus = Proposal.ELVIStatus.eChanged;
			DialogResult = DialogResult.OK;
			Close();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditVariable));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.t_Value = new System.Windows.Forms.TextBox();
            this.cb_Type = new System.Windows.Forms.ComboBox();
            this.cb_Application = new System.Windows.Forms.ComboBox();
            this.cb_CompType = new System.Windows.Forms.ComboBox();
            this.cb_Divisions = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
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
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // t_Value
            // 
            resources.ApplyResources(this.t_Value, "t_Value");
            this.t_Value.Name = "t_Value";
            // 
            // cb_Type
            // 
            resources.ApplyResources(this.cb_Type, "cb_Type");
            this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Type.FormattingEnabled = true;
            this.cb_Type.Items.AddRange(new object[] {
            resources.GetString("cb_Type.Items"),
            resources.GetString("cb_Type.Items1"),
            resources.GetString("cb_Type.Items2"),
            resources.GetString("cb_Type.Items3"),
            resources.GetString("cb_Type.Items4"),
            resources.GetString("cb_Type.Items5")});
            this.cb_Type.Name = "cb_Type";
            // 
            // cb_Application
            // 
            resources.ApplyResources(this.cb_Application, "cb_Application");
            this.cb_Application.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Application.FormattingEnabled = true;
            this.cb_Application.Items.AddRange(new object[] {
            resources.GetString("cb_Application.Items"),
            resources.GetString("cb_Application.Items1"),
            resources.GetString("cb_Application.Items2"),
            resources.GetString("cb_Application.Items3"),
            resources.GetString("cb_Application.Items4"),
            resources.GetString("cb_Application.Items5"),
            resources.GetString("cb_Application.Items6"),
            resources.GetString("cb_Application.Items7")});
            this.cb_Application.Name = "cb_Application";
            // 
            // cb_CompType
            // 
            resources.ApplyResources(this.cb_CompType, "cb_CompType");
            this.cb_CompType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_CompType.FormattingEnabled = true;
            this.cb_CompType.Items.AddRange(new object[] {
            resources.GetString("cb_CompType.Items"),
            resources.GetString("cb_CompType.Items1")});
            this.cb_CompType.Name = "cb_CompType";
            // 
            // cb_Divisions
            // 
            resources.ApplyResources(this.cb_Divisions, "cb_Divisions");
            this.cb_Divisions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Divisions.FormattingEnabled = true;
            this.cb_Divisions.Name = "cb_Divisions";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // EditVariable
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.cb_Divisions);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cb_CompType);
            this.Controls.Add(this.cb_Application);
            this.Controls.Add(this.cb_Type);
            this.Controls.Add(this.t_Value);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "EditVariable";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
