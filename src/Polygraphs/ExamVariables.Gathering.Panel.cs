/*
 * Shows one exam variable as a single-choice list of its options, with an optional first entry for
 * a typed custom value, and preselects the stored choice or the default. The text box below is
 * enabled only while that custom entry is selected. The owning dialog calls IsValid on every panel
 * first and then Gather, which writes the choice back into the ExamVariable.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using HQ.Polygraphs;
using HQ.App;

namespace HQ.Polygraphs
{
	public partial class ExamVarPanel : UserControl
	{
		public ExamVarPanel(ExamVariable inVariable)
		{
			InitializeComponent();
			Variable = inVariable;
			LoadData();
		}
		/// <summary>
		/// Set only by the constructor and hidden from designer serialization.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExamVariable Variable { get; private set;}

		/// <summary>
		/// A variable with no options, a non-empty default and no custom entry is valid with
		/// nothing selected. Otherwise the selected entry decides: an option with a key is valid,
		/// and the custom entry, whose key is null, is valid only when the text box is not empty.
		/// </summary>
		public bool IsValid()
		{
			if(Variable.VarValues == null || Variable.VarValues.Count == 0)
			{
				if(System.String.IsNullOrEmpty(Variable.DefaultValue) == false)
				{
					if(Variable.Options.HasFlag(Tests.EFringeOptions.eAllowCustomValue) == false)
					{
						return true;//this variable must have a value, but the default value is valid
					}
				}
			}
			if(lv_Values.SelectedItems.Count == 0)
				return false;
			// List entries are ExamVarValue objects, so a failed cast returns false rather than
			// letting the key check below throw.
			ExamVariable.ExamVarValue item = lv_Values.SelectedItems[0] as ExamVariable.ExamVarValue;
			if(item == null)
				return false;//this shouldn't happen, but the result would be an exception, which would be
			//a problem (and this throws many errors if not caught)
			if(item.Key != null)
				return true;//valid variable
			return String.IsNullOrEmpty(t_Value.Text) == false;
		}

		public void Gather()
		{
			if(IsValid() == false)
				throw new Exception("Selection is invalid");
			// With no selection, this line is reached only in the default-only case accepted by
			// IsValid, and the variable is left unchanged.
			if(lv_Values.SelectedItems.Count == 0)
				return;
			ExamVariable.ExamVarValue item = lv_Values.SelectedItems[0] as ExamVariable.ExamVarValue;
			// A null key marks the custom entry, so the typed text is stored instead of an option.
			if(item.Key != null)
			{
				Variable.SelectedValue = item;
			}
			else
			{
				Variable.SelectedValue = null;
				Variable.CustomValue = t_Value.Text;
			}
			Clear();//just a formality
		}

		public void Clear()
		{
			lv_Values.Clear();
		}

		/// <summary>
		/// The custom entry goes in first, so it sits at index 0 whenever custom values are
		/// allowed. A stored selection is matched by key; failing that, the first option whose text
		/// equals the default is selected. useDef records whether the default still has no place.
		/// </summary>
		private void LoadData()
		{
			if(Variable.Descr != null)
				l_Title.Text = Variable.Descr;
			else
				l_Title.Text = "Select the value for " + Variable.Name;
			// The list is disabled when the variable has no options, even if it shows the custom
			// entry.
			lv_Values.Enabled = Variable.VarValues != null && Variable.VarValues.Count > 0;
			if(Variable.Options.HasFlag(Tests.EFringeOptions.eAllowCustomValue))
			{
				ExamVariable.ExamVarValue customValueItem = new ExamVariable.ExamVarValue("Custom Value (enter below)");
				lv_Values.Items.Add(customValueItem);
			}
			bool useDef = System.String.IsNullOrEmpty(Variable.DefaultValue) == false;
			if(Variable.VarValues != null)
			{
				foreach(ExamVariable.ExamVarValue value in Variable.VarValues)
				{
					value.UpdateItems();
					lv_Values.Items.Add(value);
					if(Variable.SelectedValue != null && Variable.SelectedValue.Key == value.Key)
					{
						value.Selected = true;
						useDef = false;
					}
					else if(useDef && Variable.SelectedValue == null && value.Text == Variable.DefaultValue)
					{
						value.Selected = true;
						useDef = false;
					}
				}
			}
			// A stored custom value fills the text box and selects the custom entry at index 0;
			// with nothing selected, the default is shown in the text box instead.
			if(Variable.Options.HasFlag(Tests.EFringeOptions.eAllowCustomValue))
			{
				if(System.String.IsNullOrEmpty(Variable.CustomValue) == false)
				{
					t_Value.Text = Variable.CustomValue;
					lv_Values.Items[0].Selected = true;
				}
				else if(lv_Values.SelectedItems.Count == 0)
				{
					t_Value.Text = Variable.DefaultValue;
				}
			}
			else if(useDef)
			{
				t_Value.Text += Variable.DefaultValue;
			}
			// A list with a single entry, option or custom, is selected automatically.
			if(lv_Values.Items.Count == 1)
				lv_Values.Items[0].Selected = true;
		}
		/// <summary>
		/// Clearing the selection disables the text box; otherwise it follows whether the custom
		/// entry is the one selected.
		/// </summary>
		private void lv_Values_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(lv_Values.SelectedItems.Count == 0)
			{
				t_Value.Enabled = false;
				return ;
			}
			ExamVariable.ExamVarValue item = lv_Values.SelectedItems[0] as ExamVariable.ExamVarValue;
			t_Value.Enabled = Variable.Options.HasFlag(Tests.EFringeOptions.eAllowCustomValue) && item.Key == null;
		}

		#region Controls
		private System.Windows.Forms.Label l_Title;
		private System.Windows.Forms.ListView lv_Values;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_Value;
		#endregion
	}
}
