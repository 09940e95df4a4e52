/*
 * Shows a proposal's variables in a list view and lets the user add, edit and remove them,
 * changing the caller's list in place. CreateVariableList rebuilds the rows from mVariables. It
 * hides deleted entries and any whose global key, or whose proxy master's global key, the user may
 * not view. Adding and editing both go through the EditVariable dialog, and a new variable joins
 * the list only when that dialog is not cancelled. Removal marks the variable deleted instead of
 * taking it out of the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ
{
	public class EditVarList : System.Windows.Forms.Form
	{
		/// <summary>
		/// The caller's own list, not a copy: additions and deletion marks made here are seen by
		/// whoever passed it in.
		/// </summary>
		protected List<Proposal.CVariable> mVariables; 
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button b_Remove;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.ListView lv_Variables;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_Type;
		private System.Windows.Forms.ColumnHeader ch_App;
		private System.Windows.Forms.ColumnHeader ch_Comp;
		private System.Windows.Forms.ColumnHeader ch_Value;
		private System.Windows.Forms.ColumnHeader ch_Global;
		private System.Windows.Forms.Button b_Close;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ColumnHeader ch_CompVar;
        private ColumnHeader ch_Div;

        public EditVarList(List<Proposal.CVariable> inVariables)
        {
            InitializeComponent();

            // Needs lv_Variables, so it must come after InitializeComponent.
            new StringSorter(lv_Variables, 0, true);

            mVariables = inVariables;
            CreateVariableList();
        }

		/// <summary>
		/// A variable with no global key is shown without any access check. A proxy is also hidden
		/// when its master has a global key the user may not view, even if the proxy itself passes
		/// the first test.
		/// </summary>
		private void CreateVariableList()
		{
			// Add list items
			lv_Variables.Items.Clear();
			foreach( Proposal.CVariable var in mVariables  )
			{
				if( var.LVIStatus != Proposal.ELVIStatus.eDeleted 
				    && ( var.GlobalVarKey == null ||
				         AccessControl.Allow( var.GlobalVarKey, PrimaryKey.EOwner.eProposalVar,
				                                 AccessControl.EACLPerms.eView ) ) )
				{
                    if (var is Proposal.CProxyVariable)
                    {
                        Proposal.CProxyVariable proxyVar = (Proposal.CProxyVariable)var;
                        if (proxyVar.Master != null && proxyVar.Master.GlobalVarKey != null && !AccessControl.Allow(proxyVar.Master.GlobalVarKey, PrimaryKey.EOwner.eProposalVar, AccessControl.EACLPerms.eView))
                        {
                            continue;
                        }
                    }

                    LVI_Variable lvi = new LVI_Variable(var);
					lv_Variables.Items.Add(lvi);
				}
			}
		}

		/// <summary>
		/// This dialog is opened without a connection, so its division box is disabled and the new
		/// variable's DivKey is left unset.
		/// </summary>
		private void b_Add_Click(object sender, System.EventArgs e)
		{
			Proposal.CVariable newVar = new Proposal.CVariable();
			newVar.Application = Proposal.CVariable.EApplication.eToExtWage;
			newVar.VarType = Proposal.CVariable.EType.eUnknown;
            newVar.VarComp = Proposal.CVariable.EComp.eMultiplication;
			newVar.VarComp = Proposal.CVariable.EComp.eMultiplication;
			newVar.LVIStatus = Proposal.ELVIStatus.eNew;

			EditVariable dlgEditVariable = new EditVariable(newVar);
			if( dlgEditVariable.ShowDialog( this ) == DialogResult.Cancel )
			{
				return;
			}

			// Appended only when the dialog returns something other than Cancel. The whole view is
			// then rebuilt, so the new row passes the same filters as the others.
			mVariables.Add( newVar );
			CreateVariableList();
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEditVar();
		}

		/// <summary>
		/// Shared by the Edit button and double-click, and works on the first selected row only.
		/// The view check is repeated before the dialog opens. The dialog writes straight into the
		/// variable, so on success only this row's text needs refreshing.
		/// </summary>
		protected void DoEditVar()
		{
			if( lv_Variables.SelectedItems.Count == 0 )
			{
				return;
			}
			LVI_Variable lvi = (LVI_Variable)lv_Variables.SelectedItems[0];
			if (lvi.Variable.GlobalVarKey != null &&
				!AccessControl.Allow(lvi.Variable.GlobalVarKey, PrimaryKey.EOwner.eProposalVar,
									 AccessControl.EACLPerms.eView))
			{
				return;
			}

			EditVariable dlgEditVariable = new EditVariable( lvi.Variable );
			if( dlgEditVariable.ShowDialog( this ) == DialogResult.Cancel )
			{
				return;
			}

			lvi.UpdateItems();
		}

		private void lv_Variables_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditVar();
		}

		/// <summary>
		/// Removal is a soft delete: the variable stays in mVariables with status eDeleted, so the
		/// caller still sees it, and CreateVariableList skips it on any later rebuild.
		/// </summary>
		private void b_Remove_Click(object sender, System.EventArgs e)
		{
			if( lv_Variables.SelectedItems.Count == 0 )
			{
				return;
			}
			LVI_Variable lvi = (LVI_Variable)lv_Variables.SelectedItems[0];
			lvi.Variable.LVIStatus = Proposal.ELVIStatus.eDeleted;
			lvi.Deleted = true;
			lv_Variables.Items.Remove( lvi );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns imageList1, which was created with it in InitializeComponent.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditVarList));
            this.b_Remove = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Add = new System.Windows.Forms.Button();
            this.lv_Variables = new System.Windows.Forms.ListView();
            this.ch_Global = new System.Windows.Forms.ColumnHeader();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_Type = new System.Windows.Forms.ColumnHeader();
            this.ch_App = new System.Windows.Forms.ColumnHeader();
            this.ch_Comp = new System.Windows.Forms.ColumnHeader();
            this.ch_Value = new System.Windows.Forms.ColumnHeader();
            this.ch_CompVar = new System.Windows.Forms.ColumnHeader();
            this.ch_Div = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.b_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // b_Remove
            // 
            resources.ApplyResources(this.b_Remove, "b_Remove");
            this.b_Remove.Name = "b_Remove";
            this.b_Remove.UseVisualStyleBackColor = true;
            this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // lv_Variables
            // 
            resources.ApplyResources(this.lv_Variables, "lv_Variables");
            this.lv_Variables.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Global,
            this.ch_Name,
            this.ch_Type,
            this.ch_App,
            this.ch_Comp,
            this.ch_Value,
            this.ch_CompVar,
            this.ch_Div});
            this.lv_Variables.FullRowSelect = true;
            this.lv_Variables.Name = "lv_Variables";
            this.lv_Variables.SmallImageList = this.imageList1;
            this.lv_Variables.UseCompatibleStateImageBehavior = false;
            this.lv_Variables.View = System.Windows.Forms.View.Details;
            this.lv_Variables.DoubleClick += new System.EventHandler(this.lv_Variables_DoubleClick);
            // 
            // ch_Global
            // 
            resources.ApplyResources(this.ch_Global, "ch_Global");
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // ch_Type
            // 
            resources.ApplyResources(this.ch_Type, "ch_Type");
            // 
            // ch_App
            // 
            resources.ApplyResources(this.ch_App, "ch_App");
            // 
            // ch_Comp
            // 
            resources.ApplyResources(this.ch_Comp, "ch_Comp");
            // 
            // ch_Value
            // 
            resources.ApplyResources(this.ch_Value, "ch_Value");
            // 
            // ch_CompVar
            // 
            resources.ApplyResources(this.ch_CompVar, "ch_CompVar");
            // 
            // ch_Div
            // 
            resources.ApplyResources(this.ch_Div, "ch_Div");
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "lock.png");
            this.imageList1.Images.SetKeyName(1, "clear.png");
            this.imageList1.Images.SetKeyName(2, "contract.png");
            // 
            // b_Close
            // 
            resources.ApplyResources(this.b_Close, "b_Close");
            this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Close.Name = "b_Close";
            this.b_Close.UseVisualStyleBackColor = true;
            // 
            // EditVarList
            // 
            this.AcceptButton = this.b_Close;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Close;
            this.Controls.Add(this.b_Close);
            this.Controls.Add(this.b_Remove);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.lv_Variables);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditVarList";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// List row bound to one variable. The null is cast to PrimaryKey to pick that base
        /// constructor, so rows carry no key of their own.
        /// </summary>
        private class LVI_Variable : PKListItem
        {
            public Proposal.CVariable Variable { get; set; }

            public LVI_Variable(Proposal.CVariable inVar)
                : base((PrimaryKey)null)
            {
                Variable = inVar;
                UpdateItems();
            }

            public override void UpdateItems()
            {
                // A multiplying variable is a percentage of the cost (0.15 shows as 15.00 %), an
                // adding one a currency amount. Both formats follow the current culture.
                string strValue = (Variable.VarComp == Proposal.CVariable.EComp.eMultiplication) ? Variable.Value.ToString("P2") : Variable.Value.ToString("C2");
                string strCompRate = Variable.CompRate.ToString("C2");
                // One string per column, in the order given to Columns.AddRange. The first is
                // empty because the ch_Global column shows only the row image. A null DivName
                // shows as All Divisions.
                string[] strings = { "", Variable.Name, Proposal.CVariable.AsString(Variable.VarType), 
				               Proposal.CVariable.AsString(Variable.Application),
				               Proposal.CVariable.AsString(Variable.VarComp) , strValue, strCompRate , 
                               Variable.DivName == null ? "All Divisions" : Variable.DivName };
                SetItems(strings);

                // Indexes point into imageList1. 2 is the image keyed contract.png, used for a
                // proxy whose UseMaster is set, 1 is clear.png for other proxies, and -1 shows no
                // image.
                if (Variable is Proposal.CProxyVariable)
                {
                    ImageIndex = ((Proposal.CProxyVariable)Variable).UseMaster ? 2 : 1;
                }
                else
                {
                    ImageIndex = -1;
                }
            }
        }
	}
}
