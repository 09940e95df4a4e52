/*
 * Dialog that lets the user choose values for the variables of a test item and its direct
 * sub-tests. It creates the item's ExamVariables if missing and builds one ExamVarPanel per
 * variable when first shown. Save checks every panel before gathering any, then saves the whole
 * tree and closes with OK. Cancel clears the panels and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using HQ.Polygraphs;

namespace HQ.Polygraphs
{
	public partial class ExamVars : Form
	{
		private ConnMgr mConnMgr;
		private PolygraphDetail.TestItem mTestItem;
		public ExamVars(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mTestItem = inTestItem;
			if(mTestItem.ExamVariables == null)
			{
				mTestItem.ExamVariables = new ExamVariables(mConnMgr, inTestItem);
			}
		}
		private void ExamVars_Shown(object sender, EventArgs e)
		{
			PopulateForm();
		}
		private void PopulateForm()
		{
			p_Vars.Controls.Clear();
			List<ExamVariable> vars = mTestItem.ExamVariables.GetExamVariables(true);
			if(vars == null)
				return;
			foreach(ExamVariable var in vars)
			{
				PanelHelper.InsertNewControl(new ExamVarPanel(var), p_Vars, false, true);
			}
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			// Every control in p_Vars is cast to ExamVarPanel, so the panel must hold nothing
			// else. The first invalid panel stops the save before any value is gathered.
			foreach(ExamVarPanel varPanel in p_Vars.Controls)
			{
				if(varPanel.IsValid() == false)
				{
					MessageBox.Show(this, "Please select a value for " + varPanel.Variable.Name, "Error");
					return ;
				}
			}//validate all
			foreach(ExamVarPanel varPanel in p_Vars.Controls)
			{
				varPanel.Gather();
			}
			mTestItem.ExamVariables.Save(mConnMgr, true);
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void b_Cancel_Click(object sender, EventArgs e)
		{
			foreach(ExamVarPanel varPanel in p_Vars.Controls)
			{
				varPanel.Clear();
			}
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}
	}
}
