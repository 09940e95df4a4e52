/*
 * Edits one SAltAuth in place: its name, its action (allow, deny or compare) and, for compare, a
 * set of criteria panels. The constructor copies the object's values into the controls, and the
 * radio buttons switch the criteria panel and its add button on or off. Save writes the name and
 * action back and saves the alt auth. It then inserts, updates or deletes one hrcomps row per
 * criteria panel before closing with OK. Cancel closes the form without writing anything back.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ.HR
{
	/// <summary>
	/// Provides the controls for adding/editing an alternate authorization.
	/// </summary>
	public class EditAltAuth : Form
	{
		// + Members
		/// <summary>
		/// The connection to the database.
		/// </summary>
		private ConnMgr mConnMgr;

		/// <summary>
		/// The alt auth that we are editing.
		/// </summary>
		private AppProgress.SAltAuth mAltAuth;
		// - Members

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton rb_Compare;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton rb_Deny;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rb_Allow;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel p_Criteria;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.Button b_AddCriteria;

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="inConnMgr">The connection to the database.</param>
		/// <param name="inAltAuth">The alt auth to edit.</param>
		public EditAltAuth(ConnMgr inConnMgr, AppProgress.SAltAuth inAltAuth)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;
			mAltAuth = inAltAuth;

			LoadData();
		}

		/// <summary>
		/// Displays the data to the user.
		/// </summary>
		private void LoadData()
		{
			t_Name.Text = mAltAuth.mName;

			// An action outside these three leaves every radio button unchecked.
			switch (mAltAuth.mAction)
			{
			case AppProgress.SAltAuth.EAction.eAllow:
				rb_Allow.Checked = true;
				break;
			case AppProgress.SAltAuth.EAction.eDeny:
				rb_Deny.Checked = true;
				break;
			case AppProgress.SAltAuth.EAction.eCompare:
				rb_Compare.Checked = true;
				break;
			}

			LoadCriteria();
		}

		/// <summary>
		/// Loads the criteria.
		/// </summary>
		private void LoadCriteria()
		{
			// Clearing first drops any blank panel that a CheckedChanged handler added while
			// LoadData set the radio button, so the panel holds only what is built below.
			p_Criteria.Controls.Clear();

			// For allow and deny the panel stays empty.
			if (mAltAuth.mAction != AppProgress.SAltAuth.EAction.eCompare)
			{
				return;
			}

			if (mAltAuth.mComps != null)
			{
				foreach (AppProgress.SAltAuthComp pComp in mAltAuth.mComps)
				{
					PanelHelper.InsertNewControl(new AltAuthPanel(mConnMgr, pComp), p_Criteria, false, true);
				}
			}

			// One blank panel always follows the saved comps, so a new criterion can be entered
			// directly. Example: two saved comps give three panels.
			AddCriteria();

			p_Criteria.Enabled = true;
			b_AddCriteria.Enabled = true;
		}

		/// <summary>
		/// Performs Add Criteria.
		/// </summary>
		private void b_AddCriteria_Click(object sender, System.EventArgs e)
		{
			AddCriteria();
		}

		/// <summary>
		/// Adds a criteria to the dialog.
		/// </summary>
		private void AddCriteria()
		{
			// Passing null builds a panel with no existing comp; Save skips it if it is still new
			// and holds no Comp.
			PanelHelper.InsertNewControl(new AltAuthPanel(mConnMgr, null), p_Criteria, false, true);
		}

		/// <summary>
		/// Performs Allow.
		/// </summary>
		private void rb_Allow_CheckedChanged(object sender, System.EventArgs e)
		{
			p_Criteria.Enabled = false;
			b_AddCriteria.Enabled = false;
		}

		/// <summary>
		/// Performs Deny.
		/// </summary>
		private void rb_Deny_CheckedChanged(object sender, System.EventArgs e)
		{
			p_Criteria.Enabled = false;
			b_AddCriteria.Enabled = false;
		}

		/// <summary>
		/// Performs Compare.
		/// </summary>
		private void rb_Compare_CheckedChanged(object sender, System.EventArgs e)
		{
			p_Criteria.Enabled = true;
			b_AddCriteria.Enabled = true;

			// A blank panel is added only when the alt auth has no saved comps.
			if ((mAltAuth.mComps == null) ||
				(mAltAuth.mComps.Count == 0))
			{
				AddCriteria();
			}
		}

		/// <summary>
		/// Saves the changes.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Defaults to allow when no radio button is checked.
			AppProgress.SAltAuth.EAction pAction = AppProgress.SAltAuth.EAction.eAllow;

			if (rb_Allow.Checked)
			{
				pAction = AppProgress.SAltAuth.EAction.eAllow;
			}
			else if (rb_Deny.Checked)
			{
				pAction = AppProgress.SAltAuth.EAction.eDeny;
			}
			else if (rb_Compare.Checked)
			{
				pAction = AppProgress.SAltAuth.EAction.eCompare;
			}

			mAltAuth.mName = t_Name.Text;
			mAltAuth.mAction = pAction;

			// Saved before the comps, whose rows take mAltAuth.mKey as FK_AltAuths.
			mAltAuth.Save(mConnMgr);

			// Save the comps
			foreach (AltAuthPanel comp in p_Criteria.Controls)
			{
				// A deleted panel removes its row only if that row already existed; a deleted new
				// panel is simply dropped.
				if (comp.Deleted)
				{
					if (!comp.New)
					{
						mAltAuth.mComps.Remove(comp.Comp);

						string sql = "DELETE FROM hrcomps WHERE " + PrimaryKey.WhereClause;

						NonQuery pQuery = new NonQuery(mConnMgr, sql);

						comp.Comp.mKey.AddWhereParms(pQuery);

						pQuery.Run();

						pQuery.Close();
					}
				}
				else if (comp.Changed)
				{
					if (comp.New)
					{
						if (comp.Comp == null)
						{
							// A new panel that was changed yet holds no comp has nothing to write
							// and is skipped.
							continue;
						}
					}

					AppProgress.SAltAuthComp pComp = comp.Comp;

					if (comp.New)
					{
						if (mAltAuth.mComps == null)
						{
							mAltAuth.mComps = new System.Collections.Generic.List<AppProgress.SAltAuthComp>();
						}

						mAltAuth.mComps.Add(pComp);
					}

					// New comps use INSERT ... SET and existing ones UPDATE ... SET with a where
					// clause on their key; both write the same four columns.
					string sql = comp.New ? "INSERT" : "UPDATE";

					sql += " hrcomps SET Owner=@Owner, OwnerKey=@OwnerKey, Action=@Action, FK_AltAuths=@FK_AltAuths";

					if (!comp.New)
					{
						sql += " WHERE " + PrimaryKey.WhereClause;
					}

					NonQuery pQuery = new NonQuery(mConnMgr, sql);

					if (!comp.New)
					{
						pComp.mKey.AddWhereParms(pQuery);

					}

					pQuery.AddInputParameter("@Owner", (int)pComp.mOwner);
					pQuery.AddInputParameter("@OwnerKey", pComp.mOwnerKey);
					pQuery.AddInputParameter("@Action", pComp.Action);
					pQuery.AddInputParameter("@FK_AltAuths", mAltAuth.mKey);

					// Run is handed the current key, and its result is stored back in mKey.
					pComp.mKey = pQuery.Run(pComp.mKey);

					pQuery.Close();

				}
			}
			// - Save the comps

			DialogResult = DialogResult.OK;

			// DialogResult is set to OK first, so ShowDialog in the caller returns OK after Close.
			Close();
		}

	#region Code Provided by Windows Form Designer
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EditAltAuth));
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.rb_Compare = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.rb_Deny = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.rb_Allow = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.p_Criteria = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.b_AddCriteria = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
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
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.rb_Compare);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.rb_Deny);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.rb_Allow);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// rb_Compare
			// 
			resources.ApplyResources(this.rb_Compare, "rb_Compare");
			this.rb_Compare.Name = "rb_Compare";
			this.rb_Compare.TabStop = true;
			this.rb_Compare.UseVisualStyleBackColor = true;
			this.rb_Compare.CheckedChanged += new System.EventHandler(this.rb_Compare_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// rb_Deny
			// 
			resources.ApplyResources(this.rb_Deny, "rb_Deny");
			this.rb_Deny.Name = "rb_Deny";
			this.rb_Deny.TabStop = true;
			this.rb_Deny.UseVisualStyleBackColor = true;
			this.rb_Deny.CheckedChanged += new System.EventHandler(this.rb_Deny_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// rb_Allow
			// 
			resources.ApplyResources(this.rb_Allow, "rb_Allow");
			this.rb_Allow.Name = "rb_Allow";
			this.rb_Allow.TabStop = true;
			this.rb_Allow.UseVisualStyleBackColor = true;
			this.rb_Allow.CheckedChanged += new System.EventHandler(this.rb_Allow_CheckedChanged);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.p_Criteria);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// p_Criteria
			// 
			resources.ApplyResources(this.p_Criteria, "p_Criteria");
			this.p_Criteria.Name = "p_Criteria";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
			// 
			// b_AddCriteria
			// 
			resources.ApplyResources(this.b_AddCriteria, "b_AddCriteria");
			this.b_AddCriteria.Name = "b_AddCriteria";
			this.b_AddCriteria.UseVisualStyleBackColor = true;
			this.b_AddCriteria.Click += new System.EventHandler(this.b_AddCriteria_Click);
			// 
			// EditAltAuth
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_AddCriteria);
			this.Controls.Add(this.t_Name);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditAltAuth";
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	#endregion

	}
}
