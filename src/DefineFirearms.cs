/*
 * Lets a user edit the list of firearm types and the sizes under each type, then writes the
 * changes back through the connection manager. LoadData fills mTypes and mSizes once, and both
 * lists feed the two list views. The rows are the Type and Size objects themselves, so edits made
 * through the dialogs change the same objects that Save later reads. Selecting a type refills the
 * size list from mSizes. Save walks the types first and then the sizes, issuing at most one
 * statement per flagged item, and then closes with OK.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace HQ
{
	/// <summary>
	/// Summary description for DefineFirearms.
	/// </summary>
	public class DefineFirearms : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button b_AddType;
		private System.Windows.Forms.Button b_AddSize;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.ListView lv_Types;
		private System.Windows.Forms.ListView lv_Sizes;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Connection manager from the caller; it is used by the load and by every statement Save
		/// issues.
		/// </summary>
		private ConnMgr mConnMgr;
		/// <summary>
		/// All types and all sizes stay in memory while the form is open; each size holds a
		/// reference to its type, and the size list view only ever shows a filtered subset of
		/// mSizes.
		/// </summary>
		private System.Collections.ArrayList mTypes = new System.Collections.ArrayList();
		private System.Collections.ArrayList mSizes = new System.Collections.ArrayList();

		public DefineFirearms(ConnMgr inConnMgr)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;
			// Loading in the constructor fills the lists before the form is shown.
			LoadData();
		}

		protected void LoadData()
		{
			lv_Types.BeginUpdate();
			// Fills both lists in one call, but only types are shown here; sizes appear only once
			// a type is selected.
			Firearms.LoadTypes(mConnMgr,mTypes,mSizes);
			foreach(Firearms.Type type in mTypes)
			{
				lv_Types.Items.Add(type);
			}
			lv_Types.EndUpdate();
		}

		// =============================================================
		private Firearms.Type SelectedType
		{
			get
			{
				if(lv_Types.SelectedItems.Count == 0)
				{
					return null;
				}
				// The list items are the Type objects themselves, so the selected row casts
				// straight back to its model.
				return (Firearms.Type)lv_Types.SelectedItems[0];
			}
		} // DefineFirearms::SelectedType

		// =============================================================
		private Firearms.Size SelectedSize
		{
			get
			{
				if(lv_Sizes.SelectedItems.Count == 0)
				{
					return null;
				}
				return (Firearms.Size)lv_Sizes.SelectedItems[0];
			}
		} // DefineFirearms::SelectedSize

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineFirearms));
			this.lv_Types = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.lv_Sizes = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.b_AddType = new System.Windows.Forms.Button();
			this.b_AddSize = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Types
			// 
			resources.ApplyResources(this.lv_Types, "lv_Types");
			this.lv_Types.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lv_Types.FullRowSelect = true;
			this.lv_Types.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lv_Types.Name = "lv_Types";
			this.lv_Types.UseCompatibleStateImageBehavior = false;
			this.lv_Types.View = System.Windows.Forms.View.Details;
			this.lv_Types.SelectedIndexChanged += new System.EventHandler(this.lv_Types_SelectedIndexChanged);
			this.lv_Types.DoubleClick += new System.EventHandler(this.lv_Types_DoubleClick);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// lv_Sizes
			// 
			resources.ApplyResources(this.lv_Sizes, "lv_Sizes");
			this.lv_Sizes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
			this.lv_Sizes.FullRowSelect = true;
			this.lv_Sizes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lv_Sizes.Name = "lv_Sizes";
			this.lv_Sizes.UseCompatibleStateImageBehavior = false;
			this.lv_Sizes.View = System.Windows.Forms.View.Details;
			this.lv_Sizes.DoubleClick += new System.EventHandler(this.lv_Sizes_DoubleClick);
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// b_AddType
			// 
			resources.ApplyResources(this.b_AddType, "b_AddType");
			this.b_AddType.Name = "b_AddType";
			this.b_AddType.Click += new System.EventHandler(this.b_AddType_Click);
			// 
			// b_AddSize
			// 
			resources.ApplyResources(this.b_AddSize, "b_AddSize");
			this.b_AddSize.Name = "b_AddSize";
			this.b_AddSize.Click += new System.EventHandler(this.b_AddSize_Click);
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
			// DefineFirearms
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_AddSize);
			this.Controls.Add(this.b_AddType);
			this.Controls.Add(this.lv_Sizes);
			this.Controls.Add(this.lv_Types);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "DefineFirearms";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		private void lv_Types_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Cleared first so that deselecting every type leaves the size list empty rather than
			// still showing the previous type's sizes.
			lv_Sizes.Items.Clear();
			Firearms.Type type = SelectedType;
			if(type == null)
			{
				return;
			}
			lv_Sizes.BeginUpdate();
			foreach(Firearms.Size size in mSizes)
			{
				// Reference comparison: a size belongs to the exact Type object it was built or
				// loaded with.
				if(size.Type == type)
				{
					lv_Sizes.Items.Add(size);
				}
			}
			lv_Sizes.EndUpdate();
		}

		private void b_AddType_Click(object sender, System.EventArgs e)
		{
			GetString getter = new GetString(GetString.EButtonStyle.eOKCancel,
				"Add Type","Enter the description for the new type:",null);
			if(getter.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			Firearms.Type type = new Firearms.Type(getter.String);
			mTypes.Add(type);
			lv_Types.Items.Add(type);
		}

		private void b_AddSize_Click(object sender, System.EventArgs e)
		{
			// A size needs a parent type, so with no type selected the button does nothing.
			Firearms.Type type = SelectedType;
			if(type == null)
			{
				return;
			}
			GetString getter = new GetString(GetString.EButtonStyle.eOKCancel,
				"Add Size","Enter the description for the new size:",null);
			if(getter.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			Firearms.Size size = new Firearms.Size(getter.String,type);
			mSizes.Add(size);
			// The new size belongs to the selected type, so it can go straight into the currently
			// filtered list.
			lv_Sizes.Items.Add(size);
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Types are written before sizes so that a newly inserted type already has the Key
			// from its insert when a new or changed size reads size.Type.Key for FK_FirearmTypes.
			foreach(Firearms.Type type in mTypes)
			{
				// Deleted is checked before New and Changed, so each item gets at most one
				// statement per save.
				if(type.Deleted)
				{
					string sql = "DELETE firearmtypes WHERE "+PrimaryKey.WhereClause;
					NonQuery deleter = new NonQuery(mConnMgr,sql);
					type.Key.AddWhereParms(deleter);
					deleter.Run();
				}
				else if(type.New)
				{
					string sql = "INSERT firearmtypes SET Descr=@Descr";
					NonQuery inserter = new NonQuery(mConnMgr,sql);
					inserter.AddInputParameter("@Descr",type.Name);
					// The value Run returns for the named table becomes the item's key, which
					// later updates and child-size inserts use.
					type.Key = inserter.Run("firearmtypes");
				}
				else if(type.Changed)
				{
					string sql = "UPDATE firearmtypes SET Descr=@Descr WHERE "
						+PrimaryKey.WhereClause;
					NonQuery updater = new NonQuery(mConnMgr,sql);
					type.Key.AddWhereParms(updater);
					updater.AddInputParameter("@Descr",type.Name);
					updater.Run();
					type.Changed = false;
				}
			}
			foreach(Firearms.Size size in mSizes)
			{
				if(size.Deleted)
				{
					string sql = "DELETE firearmcalibers WHERE "+PrimaryKey.WhereClause;
					NonQuery deleter = new NonQuery(mConnMgr,sql);
					size.Key.AddWhereParms(deleter);
					deleter.Run();
				}
				else if(size.New)
				{
					string sql = "INSERT firearmcalibers SET Descr=@Descr, "
						+"FK_FirearmTypes=@FK_FirearmTypes";
					NonQuery inserter = new NonQuery(mConnMgr,sql);
					size.Type.Key.AddWhereParms(inserter,"@FK_FirearmTypes");
					inserter.AddInputParameter("@Descr",size.Name);
					size.Key = inserter.Run("firearmcalibers");
				}
				else if(size.Changed)
				{
					string sql = "UPDATE firearmcalibers SET Descr=@Descr, "
						+"FK_FirearmTypes=@FK_FirearmTypes WHERE "+PrimaryKey.WhereClause;
					NonQuery updater = new NonQuery(mConnMgr,sql);
					size.Key.AddWhereParms(updater);
					size.Type.Key.AddWhereParms(updater,"@FK_FirearmTypes");
					updater.AddInputParameter("@Descr",size.Name);
					updater.Run();
					size.Changed = false;
				}
			}
			// OK is set here because b_Save has no DialogResult of its own, unlike b_Cancel.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void lv_Types_DoubleClick(object sender, System.EventArgs e)
		{
			Firearms.Type type = SelectedType;
			if(type == null)
			{
				return;
			}
			GetString getter = new GetString(GetString.EButtonStyle.eOKCancel,
				"Change Type","Enter the description for this type:",type.Name);
			if(getter.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			type.Name = getter.String;
			// The row text is set directly so that the list shows the new description at once.
			lv_Types.SelectedItems[0].Text = type.Name;
		}

		private void lv_Sizes_DoubleClick(object sender, System.EventArgs e)
		{
			Firearms.Size size = SelectedSize;
			if(size == null)
			{
				return;
			}
			GetString getter = new GetString(GetString.EButtonStyle.eOKCancel,
				"Change Size","Enter the description for this size:",size.Name);
			if(getter.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			size.Name = getter.String;
			lv_Sizes.SelectedItems[0].Text = size.Name;
		}
	}
}
