/*
 * A Windows Forms dialog that edits one authorization: its description, three flags, and a list of
 * dependencies (licenses, receivables, other authorizations, skills, tests, equipment, contracts
 * and criteria). The constructor fills the controls from the given item and puts a new DepListItem
 * built from each existing dependency into both the ListView and mDeps. The Add buttons open
 * picker dialogs and append the chosen entries to both collections, and Remove takes entries off
 * the ListView. Nothing is written back to the authorization item until Save runs, which copies
 * the fields and every entry in mDeps into it and closes with OK. Callers read the result through
 * LVI.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;


namespace HQ
{
	public class EditAuthorization : System.Windows.Forms.Form
	{
		/// <summary>
		/// Passed to every picker and editor dialog this form opens.
		/// </summary>
		private ConnMgr mConnMgr;
		/// <summary>
		/// The item being edited; it is created here when the caller passes null, so it is never
		/// null after construction.
		/// </summary>
		private Authorizations.AuthListItem	mAuthItem;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_Descr;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ColumnHeader ch_Descr;
		private System.Windows.Forms.ColumnHeader ch_Type;
		private System.Windows.Forms.Button b_AddLicense;
		private System.Windows.Forms.Button b_AddReceivable;
		private System.Windows.Forms.Button b_AddAuthorization;
		private System.Windows.Forms.Button b_Remove;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;

		// Holds the dependencies shown in the list.
		private ArrayList mDeps = new ArrayList();
		private System.Windows.Forms.ListView lv_Deps;
		private System.Windows.Forms.Button b_AddSkill;
		private System.Windows.Forms.Button b_AddTest;
		private System.Windows.Forms.CheckBox c_ReqEmployment;
		private System.Windows.Forms.Button b_AddEquipment;
		private System.Windows.Forms.Button b_AppContract;
		private System.Windows.Forms.CheckBox c_Deprecated;
		private System.Windows.Forms.CheckBox c_Specialist;
		private System.Windows.Forms.Button b_AddCriteria;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// inAuthItem may be null to start a new authorization with an empty description; the
		/// form's controls then keep their designer defaults.
		/// </summary>
		public EditAuthorization(ConnMgr inConnMgr,
								 Authorizations.AuthListItem inAuthItem)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;

			if (inAuthItem == null)
			{
				mAuthItem = new Authorizations.AuthListItem("");
			}
			else
			{
				mAuthItem				= inAuthItem;
				t_Descr.Text			= mAuthItem.Descr;
				c_ReqEmployment.Checked	= mAuthItem.RequiredForEmployment;
				c_Deprecated.Checked	= mAuthItem.Deprecated;
				c_Specialist.Checked	= mAuthItem.Specialist;
			}

			// Each dependency is wrapped in a new DepListItem rather than added directly, so the
			// ListView and mDeps hold objects separate from those in mAuthItem.Deps.
			foreach (Authorizations.DepListItem depItem in mAuthItem.Deps)
			{
				Authorizations.DepListItem depCopy = new Authorizations.DepListItem(depItem);
				lv_Deps.Items.Add(depCopy);
				mDeps.Add(depCopy);
			}
		}

		#region Properties
		/// <summary>
		/// Returns the edited item, or the one created for a null input; its fields reflect the
		/// dialog only after Save has run.
		/// </summary>
		public Authorizations.AuthListItem LVI
		{
			get { return mAuthItem; }
		}
		#endregion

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAuthorization));
			this.label1 = new System.Windows.Forms.Label();
			this.t_Descr = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.lv_Deps = new System.Windows.Forms.ListView();
			this.ch_Descr = new System.Windows.Forms.ColumnHeader();
			this.ch_Type = new System.Windows.Forms.ColumnHeader();
			this.b_AddLicense = new System.Windows.Forms.Button();
			this.b_AddReceivable = new System.Windows.Forms.Button();
			this.b_AddAuthorization = new System.Windows.Forms.Button();
			this.b_Remove = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_AddSkill = new System.Windows.Forms.Button();
			this.b_AddTest = new System.Windows.Forms.Button();
			this.c_ReqEmployment = new System.Windows.Forms.CheckBox();
			this.b_AddEquipment = new System.Windows.Forms.Button();
			this.b_AppContract = new System.Windows.Forms.Button();
			this.c_Deprecated = new System.Windows.Forms.CheckBox();
			this.c_Specialist = new System.Windows.Forms.CheckBox();
			this.b_AddCriteria = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_Descr
			// 
			resources.ApplyResources(this.t_Descr, "t_Descr");
			this.t_Descr.Name = "t_Descr";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// lv_Deps
			// 
			this.lv_Deps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Descr,
            this.ch_Type});
			this.lv_Deps.FullRowSelect = true;
			resources.ApplyResources(this.lv_Deps, "lv_Deps");
			this.lv_Deps.Name = "lv_Deps";
			this.lv_Deps.UseCompatibleStateImageBehavior = false;
			this.lv_Deps.View = System.Windows.Forms.View.Details;
			this.lv_Deps.DoubleClick += new System.EventHandler(this.lv_Deps_DoubleClick);
			// 
			// ch_Descr
			// 
			resources.ApplyResources(this.ch_Descr, "ch_Descr");
			// 
			// ch_Type
			// 
			resources.ApplyResources(this.ch_Type, "ch_Type");
			// 
			// b_AddLicense
			// 
			resources.ApplyResources(this.b_AddLicense, "b_AddLicense");
			this.b_AddLicense.Name = "b_AddLicense";
			this.b_AddLicense.Click += new System.EventHandler(this.b_AddLicense_Click);
			// 
			// b_AddReceivable
			// 
			resources.ApplyResources(this.b_AddReceivable, "b_AddReceivable");
			this.b_AddReceivable.Name = "b_AddReceivable";
			this.b_AddReceivable.Click += new System.EventHandler(this.b_AddReceivable_Click);
			// 
			// b_AddAuthorization
			// 
			resources.ApplyResources(this.b_AddAuthorization, "b_AddAuthorization");
			this.b_AddAuthorization.Name = "b_AddAuthorization";
			this.b_AddAuthorization.Click += new System.EventHandler(this.b_AddAuthorization_Click);
			// 
			// b_Remove
			// 
			resources.ApplyResources(this.b_Remove, "b_Remove");
			this.b_Remove.Name = "b_Remove";
			this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.Name = "b_Cancel";
			// 
			// b_AddSkill
			// 
			resources.ApplyResources(this.b_AddSkill, "b_AddSkill");
			this.b_AddSkill.Name = "b_AddSkill";
			this.b_AddSkill.Click += new System.EventHandler(this.b_AddSkill_Click);
			// 
			// b_AddTest
			// 
			resources.ApplyResources(this.b_AddTest, "b_AddTest");
			this.b_AddTest.Name = "b_AddTest";
			this.b_AddTest.Click += new System.EventHandler(this.b_AddTest_Click);
			// 
			// c_ReqEmployment
			// 
			resources.ApplyResources(this.c_ReqEmployment, "c_ReqEmployment");
			this.c_ReqEmployment.Name = "c_ReqEmployment";
			this.c_ReqEmployment.UseVisualStyleBackColor = true;
			// 
			// b_AddEquipment
			// 
			resources.ApplyResources(this.b_AddEquipment, "b_AddEquipment");
			this.b_AddEquipment.Name = "b_AddEquipment";
			this.b_AddEquipment.Click += new System.EventHandler(this.b_AddEquipment_Click);
			// 
			// b_AppContract
			// 
			resources.ApplyResources(this.b_AppContract, "b_AppContract");
			this.b_AppContract.Name = "b_AppContract";
			this.b_AppContract.Click += new System.EventHandler(this.b_AppContract_Click);
			// 
			// c_Deprecated
			// 
			resources.ApplyResources(this.c_Deprecated, "c_Deprecated");
			this.c_Deprecated.Name = "c_Deprecated";
			this.c_Deprecated.UseVisualStyleBackColor = true;
			// 
			// c_Specialist
			// 
			resources.ApplyResources(this.c_Specialist, "c_Specialist");
			this.c_Specialist.Name = "c_Specialist";
			this.c_Specialist.UseVisualStyleBackColor = true;
			// 
			// b_AddCriteria
			// 
			resources.ApplyResources(this.b_AddCriteria, "b_AddCriteria");
			this.b_AddCriteria.Name = "b_AddCriteria";
			this.b_AddCriteria.Click += new System.EventHandler(this.b_AddCriteria_Click);
			// 
			// EditAuthorization
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_AddCriteria);
			this.Controls.Add(this.c_Specialist);
			this.Controls.Add(this.c_Deprecated);
			this.Controls.Add(this.b_AppContract);
			this.Controls.Add(this.b_AddEquipment);
			this.Controls.Add(this.c_ReqEmployment);
			this.Controls.Add(this.b_AddTest);
			this.Controls.Add(this.b_AddSkill);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Remove);
			this.Controls.Add(this.b_AddAuthorization);
			this.Controls.Add(this.b_AddReceivable);
			this.Controls.Add(this.b_AddLicense);
			this.Controls.Add(this.lv_Deps);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_Descr);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditAuthorization";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Writes the control values into mAuthItem and then hands it every entry left in mDeps.
		/// Cancel never reaches this, so it leaves mAuthItem's fields untouched.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			mAuthItem.Descr = t_Descr.Text;
			mAuthItem.RequiredForEmployment = c_ReqEmployment.Checked;
			mAuthItem.Deprecated = c_Deprecated.Checked;
			mAuthItem.Specialist = c_Specialist.Checked;
			
			// mDeps still holds existing entries that Remove marked Deleted, so they reach
			// mAuthItem.Add with that flag set. New entries that were removed are no longer in
			// mDeps.
			foreach (Authorizations.DepListItem depItem in mDeps)
			{
				mAuthItem.Add(depItem);
			}

			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void b_AddLicense_Click(object sender, System.EventArgs e)
		{
			// Collects the license keys already in mDeps, including ones marked Deleted, and
			// passes them to the picker as excluded keys.
			List<PrimaryKey> excluded = new List<PrimaryKey>(mDeps.Count);
			foreach (Authorizations.DepListItem depItem in mDeps)
				if (depItem.LicenseKey != null)
					excluded.Add(depItem.LicenseKey);
			// Arguments are the title, prompt, table, column, header text, a true flag and the
			// excluded keys; the other Add handlers differ only in these values.
			PickSimple ps = new PickSimple(mConnMgr, "Select a License", 
				"Select a license to add to the authorization:", 
				"licensetypes", "Descr", "Description", true, excluded);
			if (ps.ShowDialog(this) == DialogResult.Cancel)
				return;
			// The keys and names are read as parallel lists, so names[i] labels keys[i].
			ArrayList keys = ps.SelectedItems;
			ArrayList names = ps.SelectedItemsNames;
			for (int i=0; i<keys.Count; i++)
			{
				PrimaryKey pk = keys[i] as PrimaryKey;
				// Keys that mAuthItem itself already holds as a license are skipped, so picking
				// one adds nothing and raises no message.
				if (mAuthItem.Contains(pk, Authorizations.EType.eLicense))
					continue;

				Authorizations.DepListItem lvi = new Authorizations.DepListItem(names[i] as string, pk, Authorizations.EType.eLicense);
				lv_Deps.Items.Add(lvi);
				mDeps.Add(lvi);
			}
		}

		/// <summary>
		/// Follows the same pick, skip and append steps as the license handler, using the
		/// receivable table, key and type.
		/// </summary>
		private void b_AddReceivable_Click(object sender, System.EventArgs e)
		{
			List<PrimaryKey> excluded = new List<PrimaryKey>(mDeps.Count);
			foreach (Authorizations.DepListItem depItem in mDeps)
				if (depItem.ReceivableKey != null)
					excluded.Add(depItem.ReceivableKey);
			PickSimple ps = new PickSimple(mConnMgr, "Select a Receivable", 
				"Select a receivable to add to the authorization:", 
				"receivables", "Descr", "Description", true, excluded);
			if (ps.ShowDialog(this) == DialogResult.Cancel)
				return;
			ArrayList keys = ps.SelectedItems;
			ArrayList names = ps.SelectedItemsNames;
			for (int i=0; i<keys.Count; i++)
			{
				PrimaryKey pk = keys[i] as PrimaryKey;
				if (mAuthItem.Contains(pk, Authorizations.EType.eReceivable))
					continue;

				Authorizations.DepListItem lvi = new Authorizations.DepListItem(names[i] as string, pk, Authorizations.EType.eReceivable);
				lv_Deps.Items.Add(lvi);
				mDeps.Add(lvi);
			}
		}

		/// <summary>
		/// Follows the same steps for other authorizations, with one extra skip for the item's own
		/// key.
		/// </summary>
		private void b_AddAuthorization_Click(object sender, System.EventArgs e)
		{
			List<PrimaryKey> excluded = new List<PrimaryKey>(mDeps.Count);
			foreach (Authorizations.DepListItem depItem in mDeps)
				if (depItem.AuthorizationKey != null)
					excluded.Add(depItem.AuthorizationKey);
			PickSimple ps = new PickSimple(mConnMgr, "Select an Authorization", 
				"Select an authorization to add to the authorization:", 
				"authtypes", "Descr", "Description", true, excluded);
			if (ps.ShowDialog(this) == DialogResult.Cancel)
				return;
			ArrayList keys = ps.SelectedItems;
			ArrayList names = ps.SelectedItemsNames;
			for (int i=0; i<keys.Count; i++)
			{
				PrimaryKey pk = keys[i] as PrimaryKey;
				if (pk == mAuthItem.Key) // can't select itself as a required authorization
					continue;				
				if (mAuthItem.Contains(pk, Authorizations.EType.eAuthorization))
					continue;

				Authorizations.DepListItem lvi = new Authorizations.DepListItem(names[i] as string, pk, Authorizations.EType.eAuthorization);
				lv_Deps.Items.Add(lvi);
				mDeps.Add(lvi);
			}
		}

		/// <summary>
		/// Follows the same steps for skill types.
		/// </summary>
		private void b_AddSkill_Click(object sender, System.EventArgs e)
		{
			List<PrimaryKey> excluded = new List<PrimaryKey>(mDeps.Count);
			foreach (Authorizations.DepListItem depItem in mDeps)
				if (depItem.SkillKey != null)
					excluded.Add(depItem.SkillKey);
			PickSimple ps = new PickSimple(mConnMgr, "Select a Skill", 
				"Select a skill to add to the authorization:", 
				"skilltypes", "Descr", "Description", true, excluded);
			if (ps.ShowDialog(this) == DialogResult.Cancel)
				return;
			ArrayList keys = ps.SelectedItems;
			ArrayList names = ps.SelectedItemsNames;
			for (int i=0; i<keys.Count; i++)
			{
				PrimaryKey pk = keys[i] as PrimaryKey;
				if (mAuthItem.Contains(pk, Authorizations.EType.eSkill))
					continue;

				Authorizations.DepListItem lvi = new Authorizations.DepListItem(names[i] as string, pk, Authorizations.EType.eSkill);
				lv_Deps.Items.Add(lvi);
				mDeps.Add(lvi);
			}
		}

		/// <summary>
		/// Only criteria dependencies open an editor. For any other type, or when nothing is
		/// selected, a double-click does nothing.
		/// </summary>
		private void lv_Deps_DoubleClick(object sender, System.EventArgs e)
		{
			if (lv_Deps.SelectedItems.Count < 1)
				return;

			Authorizations.DepListItem elvi = lv_Deps.SelectedItems[0] as Authorizations.DepListItem;
			if (elvi.CriteriaKey != null)
			{
				HQ.CriteriaSys.EditCriteria ecf = new HQ.CriteriaSys.EditCriteria(mConnMgr, elvi.CriteriaKey);
				if (ecf.ShowDialog(this) == DialogResult.Cancel)
					return;

				// After the editor returns OK, the row shows the criteria's current name; the key
				// on the row is unchanged.
				elvi.Text = ecf.Criteria.Name;
			}
		}

		/// <summary>
		/// Handles every selected row, not just the first one.
		/// </summary>
		private void b_Remove_Click(object sender, System.EventArgs e)
		{
			if (lv_Deps.SelectedItems.Count < 1)
				return;
			foreach (object oElvi in lv_Deps.SelectedItems)
			{
				Authorizations.DepListItem elvi = oElvi as Authorizations.DepListItem;
				// The Deleted flag is set before the checks below, so an existing entry stays in
				// mDeps and carries that flag into Save.
				elvi.Deleted = true;
				lv_Deps.Items.Remove(elvi);
				// Only entries added in this dialog are dropped from mDeps, because mAuthItem
				// never held them.
				if (elvi.New)
					mDeps.Remove(elvi);
			}
		}

		private void b_AddTest_Click(object sender, System.EventArgs e)
		{
			List<PrimaryKey> excluded = new List<PrimaryKey>(mDeps.Count);
			foreach (Authorizations.DepListItem depItem in mDeps)
				if (depItem.TestKey != null)
					excluded.Add(depItem.TestKey);
			// Unlike the other pickers, test types are listed by their Name column under a Name
			// header.
			PickSimple ps = new PickSimple(mConnMgr, "Select a Test Type", 
				"Select a test type to add to the authorization:", 
				"testtypes", "Name", "Name", true, excluded);
			if (ps.ShowDialog(this) == DialogResult.Cancel)
				return;

			ArrayList keys = ps.SelectedItems;
			ArrayList names = ps.SelectedItemsNames;
			for (int i=0; i<keys.Count; i++)
			{
				PrimaryKey pk = keys[i] as PrimaryKey;
				if (mAuthItem.Contains(pk, Authorizations.EType.eTest))
					continue;

				Authorizations.DepListItem lvi = new Authorizations.DepListItem(names[i] as string, pk, Authorizations.EType.eTest);
				lv_Deps.Items.Add(lvi);
				mDeps.Add(lvi);
			}
		}

		private void b_AddEquipment_Click(object sender, System.EventArgs e)
		{
			List<PrimaryKey> excluded = new List<PrimaryKey>(mDeps.Count);
			foreach (Authorizations.DepListItem depItem in mDeps)
				if (depItem.EquipmentKey != null)
					excluded.Add(depItem.EquipmentKey);
			// Equipment is listed from the Descr column under an Item header.
			PickSimple ps = new PickSimple(mConnMgr, "Select an Equipment Type", 
				"Select an equipment type to add to the authorization:", 
				"equipment", "Descr", "Item", true, excluded);
			if (ps.ShowDialog(this) == DialogResult.Cancel)
				return;
			ArrayList keys = ps.SelectedItems;
			ArrayList names = ps.SelectedItemsNames;
			for (int i=0; i<keys.Count; i++)
			{
				PrimaryKey pk = keys[i] as PrimaryKey;
				if (mAuthItem.Contains(pk, Authorizations.EType.eEquipment))
					continue;

				Authorizations.DepListItem lvi = new Authorizations.DepListItem(names[i] as string, pk, Authorizations.EType.eEquipment);
				lv_Deps.Items.Add(lvi);
				mDeps.Add(lvi);
			}
		}

		private void b_AppContract_Click(object sender, System.EventArgs e)
		{
			// Lists security contracts with an unknown owner, and SetItems limits the picker to
			// contracts, so one contract is added at a time.
			PickContractSite ps = new PickContractSite(mConnMgr, Contract.EContractType.eSecurity, PrimaryKey.EOwner.eUnknown, false);
			ps.SetItems(PickContractSite.EItems.eContract);
			if (ps.ShowDialog(this) == DialogResult.Cancel)
				return;
			// The dialog can return OK without a contract chosen; in that case nothing is added.
			if (ps.ContractKey == null)
				return;
			if (mAuthItem.Contains(ps.ContractKey, Authorizations.EType.eContract))
				return;
			Authorizations.DepListItem lvi = new Authorizations.DepListItem(ps.ContractName, ps.ContractKey, Authorizations.EType.eContract);
			lv_Deps.Items.Add(lvi);
			mDeps.Add(lvi);
		}

		private void b_AddCriteria_Click(object sender, System.EventArgs e)
		{
			// Opens the criteria list for the AUTHS scope. Its single Selection is added the same
			// way as the other dependencies.
			HQ.CriteriaSys.GlobalCriteria gcf = new HQ.CriteriaSys.GlobalCriteria(mConnMgr, "AUTHS", true);
			if (gcf.ShowDialog(this) == DialogResult.Cancel)
				return;

			PrimaryKey critKey = gcf.Selection;
			// Unlike the contract path, Selection is passed on without a null check.
			if (mAuthItem.Contains(critKey, Authorizations.EType.eCriteria))
				return;

			Authorizations.DepListItem lvi = new Authorizations.DepListItem(gcf.SelectionName, critKey, Authorizations.EType.eCriteria);
			lv_Deps.Items.Add(lvi);
			mDeps.Add(lvi);
		}
	}
}
