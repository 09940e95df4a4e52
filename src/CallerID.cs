/*
 * Modal dialog for editing a list of caller ID entries, each a number and a name. The constructor
 * copies every non-deleted entry it is given into mCIDs and binds each copy to a row of the list
 * view. Add, edit and delete then work only on those copies. Deleting marks the entry rather than
 * removing it, and new entries carry a null key, so after an OK result the caller can read CIDList
 * to see what was added, changed or deleted. The two check boxes are passed in and read back the
 * same way.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace HQ
{
	public class CallerID : System.Windows.Forms.Form
	{
		/// <summary>
		/// Tracks one entry's edit state. New is true while the key is null. Changed is set by the
		/// Name and Number setters and cleared by the Key setter and by Updated.
		/// </summary>
		public class CID
		{
			PrimaryKey	mKey;
			string		mNumber;
			string		mName;
			bool		mChanged = false;
			bool		mDeleted = false;

			ListViewItem mLVI = null;

			public CID(PrimaryKey inKey, string inNumber, string inName)
			{
				mKey = inKey;
				mNumber = inNumber;
				mName = inName;
				mChanged = false;
			}

			/// <summary>
			/// Copies every field except the list item, so the copy starts unbound until LoadData
			/// assigns its row.
			/// </summary>
			public CID(CallerID.CID inCID)
			{
				mKey = inCID.mKey;
				mNumber = inCID.mNumber;
				mName = inCID.mName;
				mChanged = inCID.mChanged;
				mDeleted = inCID.mDeleted;
			}

			public PrimaryKey Key
			{
				get { return mKey; }
				// Assigning a key, for example once the entry is stored, also clears Changed.
				set
				{
					mKey = value;
					mChanged = false;
				}
			}

			public bool New
			{
				get { return null == mKey; }
			}

			public bool Changed
			{
				get { return mChanged; }
			}

			public bool Deleted
			{
				get { return mDeleted; }
			}

			public string Name
			{
				get { return mName; }
				set
				{
					mName = value;
					mChanged = true;
				}
			}

			public string Number
			{
				get { return mNumber; }
				set
				{
					mNumber = value;
					mChanged = true;
				}
			}

			/// <summary>
			/// Dropping the list item means GetSelection can no longer match this entry to any row.
			/// </summary>
			public void Delete()
			{
				mDeleted = true;
				mLVI = null;
			}

			public void Updated()
			{
				mChanged = false;
			}

			public ListViewItem LVI
			{
				get { return mLVI; }
				set
				{
					mLVI = value;
				}
			}
		}

		private ConnMgr mConnMgr;
		private System.Windows.Forms.Button b_DelPO;
		private System.Windows.Forms.Button b_EditPO;
		private System.Windows.Forms.Button b_AddPO;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.CheckBox cb_Required;
		private System.Windows.Forms.CheckBox cb_Learn;
		private System.Windows.Forms.ColumnHeader ch_Number;
		private System.Windows.Forms.ListView lv_CIDs;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds the dialog's working copies, including deleted entries and new entries; CIDList
		/// hands back this same list.
		/// </summary>
		private ArrayList mCIDs = new ArrayList();

		public CallerID(ConnMgr inConnMgr, ArrayList inCIDs, bool inRequired, bool inLearn)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			LoadData(inCIDs);

			cb_Required.Checked = inRequired;
			cb_Learn.Checked = inLearn;
		}

		public bool CIDRequired
		{
			get { return cb_Required.Checked; }
		}

		public bool LearningMode
		{
			get { return cb_Learn.Checked; }
		}

		public ArrayList CIDList
		{
			get { return mCIDs; }
		}

		/// <summary>
		/// Entries already marked deleted are neither shown nor copied.
		/// </summary>
		protected void LoadData(ArrayList inCIDs)
		{
			foreach (CID cid in inCIDs)
			{
				if (!cid.Deleted)
				{
					string[] items = { cid.Number, cid.Name };
					ListViewItem lvi = new ListViewItem(items);
					lv_CIDs.Items.Add(lvi);

					CID myCID = new CID(cid);
					myCID.LVI = lvi;
					mCIDs.Add(myCID);
				}
			}
		}

		/// <summary>
		/// Finds the entry whose bound list item is the selected row, comparing references. It
		/// returns false when nothing is selected or no entry is bound to that row. MultiSelect is
		/// off, so index 0 is the only possible selection.
		/// </summary>
		protected bool GetSelection(out CID outCID, out ListViewItem outLVI)
		{
			outCID = null;
			outLVI = null;
			if (0 == lv_CIDs.SelectedItems.Count)
				return false;

			outLVI = lv_CIDs.SelectedItems[0];

			foreach (CID cid in mCIDs)
			{
				if (cid.LVI == outLVI)
				{
					outCID = cid;
					return true;
				}
			}
			return false;
		}

		protected void DoEditCID()
		{
			CID cid;
			ListViewItem lvi;

			if (!GetSelection(out cid, out lvi))
				return;

			Get2Strings gs2 = new Get2Strings(Get2Strings.EButtonStyle.eOKCancel, "Caller ID Entry",
				"Enter the Caller ID name and Number:", "Number", cid.Number, "Name", cid.Name);
			NameFilter nf = new NameFilter(gs2.TextBox2);

			if (DialogResult.Cancel == gs2.ShowDialog(this))
				return;

			// If both boxes are left empty, the entry is left unchanged.
			if (0 == gs2.TextBox1.Text.Length && 0 == gs2.TextBox2.Text.Length)
				return;

			// The entry's name and the row's Name column are both set from the second box.
			cid.Name = gs2.String2;
			lvi.SubItems[1].Text = cid.Name;
		}

		protected void DoNewCID()
		{
			Get2Strings gs2 = new Get2Strings(Get2Strings.EButtonStyle.eOKCancel, "Caller ID Entry", "Enter the Caller ID Number and/or Name:", "Number", null, "Name", null);
			NameFilter nf = new NameFilter(gs2.TextBox2);

			if (DialogResult.Cancel == gs2.ShowDialog(this))
				return;

			// The null key makes the entry New. It is added even if both boxes are empty.
			CID cid = new CID(null, gs2.String1, gs2.String2);

			string[] items = { cid.Number, cid.Name };
			cid.LVI = new ListViewItem(items);
			lv_CIDs.Items.Add(cid.LVI);

			mCIDs.Add(cid);
		}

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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CallerID));
			this.b_DelPO = new System.Windows.Forms.Button();
			this.b_EditPO = new System.Windows.Forms.Button();
			this.b_AddPO = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.lv_CIDs = new System.Windows.Forms.ListView();
			this.ch_Number = new System.Windows.Forms.ColumnHeader();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.cb_Required = new System.Windows.Forms.CheckBox();
			this.cb_Learn = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// b_DelPO
			// 
			resources.ApplyResources(this.b_DelPO, "b_DelPO");
			this.b_DelPO.Name = "b_DelPO";
			this.b_DelPO.Click += new System.EventHandler(this.b_DelPO_Click);
			// 
			// b_EditPO
			// 
			resources.ApplyResources(this.b_EditPO, "b_EditPO");
			this.b_EditPO.Name = "b_EditPO";
			this.b_EditPO.Click += new System.EventHandler(this.b_EditPO_Click);
			// 
			// b_AddPO
			// 
			resources.ApplyResources(this.b_AddPO, "b_AddPO");
			this.b_AddPO.Name = "b_AddPO";
			this.b_AddPO.Click += new System.EventHandler(this.b_AddPO_Click);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// lv_CIDs
			// 
			resources.ApplyResources(this.lv_CIDs, "lv_CIDs");
			this.lv_CIDs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ch_Number,
			this.ch_Name});
			this.lv_CIDs.FullRowSelect = true;
			this.lv_CIDs.MultiSelect = false;
			this.lv_CIDs.Name = "lv_CIDs";
			this.lv_CIDs.UseCompatibleStateImageBehavior = false;
			this.lv_CIDs.View = System.Windows.Forms.View.Details;
			this.lv_CIDs.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_CIDs_ColumnClick);
			this.lv_CIDs.DoubleClick += new System.EventHandler(this.lv_CIDs_DoubleClick);
			// 
			// ch_Number
			// 
			resources.ApplyResources(this.ch_Number, "ch_Number");
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// cb_Required
			// 
			resources.ApplyResources(this.cb_Required, "cb_Required");
			this.cb_Required.Name = "cb_Required";
			// 
			// cb_Learn
			// 
			resources.ApplyResources(this.cb_Learn, "cb_Learn");
			this.cb_Learn.Name = "cb_Learn";
			// 
			// CallerID
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.cb_Learn);
			this.Controls.Add(this.cb_Required);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_DelPO);
			this.Controls.Add(this.b_EditPO);
			this.Controls.Add(this.b_AddPO);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.lv_CIDs);
			this.Name = "CallerID";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The OK result tells the caller to read CIDList, CIDRequired and LearningMode; Cancel
		/// comes from the button's own DialogResult.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void b_AddPO_Click(object sender, System.EventArgs e)
		{
			DoNewCID();
		}

		private void b_EditPO_Click(object sender, System.EventArgs e)
		{
			DoEditCID();
		}

		private void b_DelPO_Click(object sender, System.EventArgs e)
		{
			CID cid;
			ListViewItem lvi;

			if (!GetSelection(out cid, out lvi))
				return;

			if (DialogResult.No == MessageBox.Show("Are you sure you want to delete this Caller ID entry?", "Delete Caller ID",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				return;

			// The entry stays in mCIDs, marked deleted, so the caller can still see the deletion.
			lv_CIDs.Items.Remove(lvi);
			cid.Delete();
		}

		private void lv_CIDs_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
		}

		private void lv_CIDs_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditCID();
		}

		#endregion
	}
}
