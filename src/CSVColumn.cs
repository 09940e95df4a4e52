/*
 * Shows one imported CSV column as a row of controls (name box, type list, include checkbox, link
 * checkbox) bound to a Column object that the parent CreateFromCSV also holds. The constructor
 * copies the Column's values into the controls through UpdateColumn. After that, each event
 * handler writes the user's change back into the same Column and asks the parent to refresh its
 * preview or re-run employee linking. Changing the type also re-parses every cell's raw text into
 * ComputedData.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	public class CSVColumn : UserControl
	{
		//----------------------------------
		//	Public Definitions
		//----------------------------------

		#region Public Definitions

		public class Cell
		{
			/// <summary>
			/// TextData keeps the raw CSV text. ComputedData holds the value parsed from it for the
			/// column's current type and is replaced whenever the type changes.
			/// </summary>
			public string TextData { get; set; }
			public object ComputedData { get; set; }
		}
		public class EnumValue
		{
			public string Value;
			public PrimaryKey Key;
		}
		public class Column
		{
			[System.Flags]
			public enum EOptions
			{
				eDoNotExport = 1,
				eDoNotDisplay = 2,
				eLinkToEmployee = 4,
				/// <summary>
				/// eIgnore is 1 | 2 = 3, so a column counts as included only when neither bit is
				/// set.
				/// </summary>
				eIgnore = eDoNotExport | eDoNotDisplay,
			}

			public string Name { get; set; }
			public Groups.EFieldType FieldType { get; set; }
			public PrimaryKey FieldKey { get; set; }
			public Column.EOptions Options { get; set; }
			public List<Cell> Cells { get; set; } = new List<Cell>(); // Not part of record
			public List<EnumValue> EnumOptions { get; set; } = new List<EnumValue>(); // Not part of record
		}

		#endregion

		//----------------------------------
		//	Private Members
		//----------------------------------

		#region Private Members

		private Column mColumn;
		private CreateFromCSV mParent;

		#endregion

		//----------------------------------
		//	Constructor and Loading Functions
		//----------------------------------

		#region Constructor and Loading Functions

		public CSVColumn(CreateFromCSV inParent, Column inColumn)
		{
			InitializeComponent();

			// Column is a class, so edits made here are seen by the parent through the same
			// reference returned by GetColumn.
			mColumn = inColumn;
			mParent = inParent;

			LoadData();
		}
		public Column GetColumn()
		{
			return mColumn;
		}

		private void LoadData()
		{
			UpdateColumn();
		}
		public void UpdateColumn()
		{
			t_Name.Text = mColumn.Name;
			// For example, Options = eDoNotExport (1) gives 1 & 3 = 1, so the box is unchecked;
			// Options = 0 or eLinkToEmployee (4) leaves it checked.
			c_Include.Checked = (mColumn.Options & Column.EOptions.eIgnore) == 0;
			c_Link.Checked = (mColumn.Options & Column.EOptions.eLinkToEmployee) != 0;
			// These indexes must match the mapping in c_Type_SelectedIndexChanged and the five
			// resource items; unlisted types show as text. Setting SelectedIndex to a new value
			// raises SelectedIndexChanged, so loading also re-parses cells and refreshes the
			// parent's preview.
			switch (mColumn.FieldType)
			{
				case Groups.EFieldType.eText:
					c_Type.SelectedIndex = 0;
					break;
				case Groups.EFieldType.eBoolean:
					c_Type.SelectedIndex = 1;
					break;
				case Groups.EFieldType.eDate:
					c_Type.SelectedIndex = 2;
					break;
				case Groups.EFieldType.eDateTime:
					c_Type.SelectedIndex = 3;
					break;
				case Groups.EFieldType.eEnum:
					c_Type.SelectedIndex = 4;
					break;
				default:
					c_Type.SelectedIndex = 0;
					break;
			}
		}

		#endregion

		//----------------------------------
		//	Event Handlers
		//----------------------------------

		#region Event Handlers

		private void t_Name_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void t_Name_Leave(object sender, System.EventArgs e)
		{
			// The name is committed only when focus leaves the box; the TextChanged handler does
			// nothing.
			mColumn.Name = t_Name.Text;
			mParent.UpdatePreviewWindow();
		}

		private void c_Type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int index = c_Type.SelectedIndex;
			// An index outside 0–4, such as -1 with nothing selected, leaves FieldType as it was,
			// but the cells are still re-parsed for that type.
			switch (index)
			{
				case 0:
					mColumn.FieldType = Groups.EFieldType.eText;
					break;
				case 1:
					mColumn.FieldType = Groups.EFieldType.eBoolean;
					break;
				case 2:
					mColumn.FieldType = Groups.EFieldType.eDate;
					break;
				case 3:
					mColumn.FieldType = Groups.EFieldType.eDateTime;
					break;
				case 4:
					mColumn.FieldType = Groups.EFieldType.eEnum;
					break;
			}

			foreach (Cell cell in mColumn.Cells)
			{
				switch (mColumn.FieldType)
				{
					case Groups.EFieldType.eBoolean:
						// Text that doesn't parse becomes false rather than null, so "yes" yields
						// false and "True" yields true.
						cell.ComputedData = bool.TryParse(cell.TextData, out bool result) ? result : false;
						break;
					case Groups.EFieldType.eDate:
						// Date and DateTime parse the same way and store null on failure; text and
						// enum columns keep the raw string.
						cell.ComputedData = System.DateTime.TryParse(cell.TextData, out System.DateTime dateResult) ? (System.DateTime?)dateResult : null;
						break;
					case Groups.EFieldType.eDateTime:
						cell.ComputedData = System.DateTime.TryParse(cell.TextData, out System.DateTime dateTimeResult) ? (System.DateTime?)dateTimeResult : null;
						break;
					case Groups.EFieldType.eEnum:
					default:
						cell.ComputedData = cell.TextData;
						break;
				}
			}

			// Linking to an employee is offered only for text columns.
			c_Link.Enabled = (mColumn.FieldType == Groups.EFieldType.eText);

			mParent.UpdatePreviewWindow();
		}

		private void c_Include_CheckedChanged(object sender, System.EventArgs e)
		{
			// XOR flips both ignore bits together: 0 ^ 3 = 3 (excluded), 3 ^ 3 = 0 (included).
			mColumn.Options ^= Column.EOptions.eIgnore; // Toggle eIgnore
			mParent.UpdatePreviewWindow();
		}

		private void c_Link_CheckStateChanged(object sender, System.EventArgs e)
		{
			// Unlike the other handlers, this one re-runs employee linking on the parent instead
			// of only refreshing the preview.
			mColumn.Options ^= Column.EOptions.eLinkToEmployee; // Toggle eLinkToEmployee
			mParent.LinkEmployees();
		}

		#endregion

		//----------------------------------
		//	Designer
		//----------------------------------

		#region Designer

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.ComboBox c_Type;
		private Syncfusion.Windows.Forms.Tools.toolstripitem mi_MatchToEmployee;
		private Syncfusion.Windows.Forms.Tools.toolstripitem mi_IgnoreColumn;
		private Syncfusion.Windows.Forms.Tools.toolstripitem mi_ViewEnum;
		private Syncfusion.Windows.Forms.Tools.SplitButton t_Options;
		private Syncfusion.Windows.Forms.Tools.toolstripitem mi_IgnoreItem;
		private Syncfusion.Windows.Forms.Tools.toolstripitem mi_LinkToEmp;
		private System.Windows.Forms.CheckBox c_Include;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv c_Link;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Control text, positions and the five type names come from the resource file; the order
		/// of the type names fixes the index mapping used above.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSVColumn));
			Syncfusion.Windows.Forms.Tools.SplitButtonRenderer splitButtonRenderer1 = new Syncfusion.Windows.Forms.Tools.SplitButtonRenderer();
			this.t_Options = new Syncfusion.Windows.Forms.Tools.SplitButton();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.c_Type = new System.Windows.Forms.ComboBox();
			this.mi_MatchToEmployee = new Syncfusion.Windows.Forms.Tools.toolstripitem();
			this.mi_IgnoreColumn = new Syncfusion.Windows.Forms.Tools.toolstripitem();
			this.mi_ViewEnum = new Syncfusion.Windows.Forms.Tools.toolstripitem();
			this.mi_IgnoreItem = new Syncfusion.Windows.Forms.Tools.toolstripitem();
			this.mi_LinkToEmp = new Syncfusion.Windows.Forms.Tools.toolstripitem();
			this.c_Include = new System.Windows.Forms.CheckBox();
			this.c_Link = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			((System.ComponentModel.ISupportInitialize)(this.c_Link)).BeginInit();
			this.SuspendLayout();
			// 
			// t_Options
			// 
			resources.ApplyResources(this.t_Options, "t_Options");
			this.t_Options.BackColor = System.Drawing.SystemColors.Control;
			this.t_Options.BeforeTouchSize = new System.Drawing.Size(75, 23);
			this.t_Options.DropDownPosition = Syncfusion.Windows.Forms.Tools.Position.Bottom;
			this.t_Options.ForeColor = System.Drawing.Color.Black;
			this.t_Options.Name = "t_Options";
			this.t_Options.Renderer = splitButtonRenderer1;
			this.t_Options.ShowDropDownOnButtonClick = false;
			this.t_Options.ThemeName = "Default";
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
			this.t_Name.TextChanged += new System.EventHandler(this.t_Name_TextChanged);
			this.t_Name.Leave += new System.EventHandler(this.t_Name_Leave);
			// 
			// c_Type
			// 
			resources.ApplyResources(this.c_Type, "c_Type");
			this.c_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.c_Type.FormattingEnabled = true;
			this.c_Type.Items.AddRange(new object[] {
				resources.GetString("c_Type.Items"),
				resources.GetString("c_Type.Items1"),
				resources.GetString("c_Type.Items2"),
				resources.GetString("c_Type.Items3"),
				resources.GetString("c_Type.Items4")});
			this.c_Type.Name = "c_Type";
			this.c_Type.SelectedIndexChanged += new System.EventHandler(this.c_Type_SelectedIndexChanged);
			// 
			// mi_MatchToEmployee
			// 
			resources.ApplyResources(this.mi_MatchToEmployee, "mi_MatchToEmployee");
			this.mi_MatchToEmployee.Name = "mi_MatchToEmployee";
			// 
			// mi_IgnoreColumn
			// 
			resources.ApplyResources(this.mi_IgnoreColumn, "mi_IgnoreColumn");
			this.mi_IgnoreColumn.Name = "mi_IgnoreColumn";
			// 
			// mi_ViewEnum
			// 
			resources.ApplyResources(this.mi_ViewEnum, "mi_ViewEnum");
			this.mi_ViewEnum.Name = "mi_ViewEnum";
			// 
			// mi_IgnoreItem
			// 
			resources.ApplyResources(this.mi_IgnoreItem, "mi_IgnoreItem");
			this.mi_IgnoreItem.Name = "mi_IgnoreItem";
			// 
			// mi_LinkToEmp
			// 
			resources.ApplyResources(this.mi_LinkToEmp, "mi_LinkToEmp");
			this.mi_LinkToEmp.Name = "mi_LinkToEmp";
			// 
			// c_Include
			// 
			resources.ApplyResources(this.c_Include, "c_Include");
			this.c_Include.Checked = true;
			this.c_Include.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_Include.Name = "c_Include";
			this.c_Include.UseVisualStyleBackColor = true;
			this.c_Include.CheckedChanged += new System.EventHandler(this.c_Include_CheckedChanged);
			// 
			// c_Link
			// 
			resources.ApplyResources(this.c_Link, "c_Link");
			this.c_Link.BeforeTouchSize = new System.Drawing.Size(49, 24);
			this.c_Link.BorderColor = System.Drawing.SystemColors.Window;
			this.c_Link.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.c_Link.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.c_Link.CheckedImage = ((System.Drawing.Image)(resources.GetObject("c_Link.CheckedImage")));
			this.c_Link.ImageCheckBox = true;
			this.c_Link.Name = "c_Link";
			this.c_Link.CheckStateChanged += new System.EventHandler(this.c_Link_CheckStateChanged);
			// 
			// CSVColumn
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.c_Link);
			this.Controls.Add(this.c_Include);
			this.Controls.Add(this.c_Type);
			this.Controls.Add(this.t_Name);
			this.Name = "CSVColumn";
			((System.ComponentModel.ISupportInitialize)(this.c_Link)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
