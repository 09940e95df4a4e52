/*
 * A modal dialog that creates a firearm registration entry or edits an existing one. The
 * constructor loads all types and sizes once through Firearms.LoadTypes and fills the type list.
 * For an existing entry it then selects that entry's type and size. Changing the type refills the
 * size list from the cached sizes. Save requires both a type and a size, then builds or updates
 * the entry, exposes it through RegEntry and closes with DialogResult OK.
 */
namespace HQ
{
	public class EditFirearmRegistration : System.Windows.Forms.Form
	{
		/// <summary>
		/// Filled once by LoadTypes; mSizes holds the sizes of every type, and PopulateSizes
		/// filters it per selected type.
		/// </summary>
		private System.Collections.ArrayList	mTypes = new System.Collections.ArrayList();
		private System.Collections.ArrayList	mSizes = new System.Collections.ArrayList();
		private ConnMgr							mConnMgr;
		private Firearms.RegEntry				mReg;
		private System.Windows.Forms.Label		label1;
		private System.Windows.Forms.TextBox	t_Descr;
		private System.Windows.Forms.TextBox	t_SerialNumber;
		private System.Windows.Forms.Label		label2;
		private System.Windows.Forms.Label		label3;
		private System.Windows.Forms.Label		label4;
		private System.Windows.Forms.ComboBox	cb_Type;
		private System.Windows.Forms.ComboBox	cb_Size;
		private System.Windows.Forms.Button		b_Save;
		private System.Windows.Forms.Button		b_Cancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// inReg may be null for a new entry; LoadTypes must run before LoadData because LoadData
		/// searches cb_Type.Items.
		/// </summary>
		public EditFirearmRegistration(ConnMgr inConnMgr, Firearms.RegEntry inReg)
		{
			// Required designer support
			InitializeComponent();

			mConnMgr = inConnMgr;
			mReg = inReg;

			LoadTypes();
			LoadData();
		}

		public Firearms.RegEntry	RegEntry
		{
			get { return mReg; }
		}

		protected void	PopulateSizes()
		{
			// Clearing first means any type change discards the previous size selection.
			cb_Size.Items.Clear();
			Firearms.Type	t = (Firearms.Type)cb_Type.SelectedItem;
			foreach (Firearms.Size s in mSizes)
			{
				if (s.Type == t)
					cb_Size.Items.Add(s);
			}
		}

		protected void	LoadTypes()
		{
			Firearms.LoadTypes(mConnMgr, mTypes, mSizes);
			foreach (Firearms.Type type in mTypes)
			{
				cb_Type.Items.Add(type);
			}
		}

		protected void	LoadData()
		{
			if (mReg != null)
			{
				t_Descr.Text = mReg.Descr;
				t_SerialNumber.Text = mReg.SerialNumber;
				// Setting SelectedItem raises cb_Type_SelectedIndexChanged, which also refills
				// sizes; the explicit call below guarantees the list is filled before matching
				// mReg.Size.
				foreach (Firearms.Type type in cb_Type.Items)
				{
					if (type.Key == mReg.Type)
						cb_Type.SelectedItem = type;
				}
				PopulateSizes();
				foreach (Firearms.Size size in cb_Size.Items)
				{
					if (size.Key == mReg.Size)
						cb_Size.SelectedItem = size;
				}
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.EditFirearmRegistration));
			this.label1 = new System.Windows.Forms.Label();
			this.t_Descr = new System.Windows.Forms.TextBox();
			this.t_SerialNumber = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cb_Type = new System.Windows.Forms.ComboBox();
			this.cb_Size = new System.Windows.Forms.ComboBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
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
			// t_SerialNumber
			// 
			resources.ApplyResources(this.t_SerialNumber, "t_SerialNumber");
			this.t_SerialNumber.Name = "t_SerialNumber";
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
			// cb_Type
			// 
			resources.ApplyResources(this.cb_Type, "cb_Type");
			this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Type.Name = "cb_Type";
			this.cb_Type.SelectedIndexChanged += new System.EventHandler(this.cb_Type_SelectedIndexChanged);
			// 
			// cb_Size
			// 
			resources.ApplyResources(this.cb_Size, "cb_Size");
			this.cb_Size.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Size.Name = "cb_Size";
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
			// EditFirearmRegistration
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.cb_Size);
			this.Controls.Add(this.cb_Type);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.t_SerialNumber);
			this.Controls.Add(this.t_Descr);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditFirearmRegistration";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void cb_Type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PopulateSizes();
		}

		/// <summary>
		/// Cancel needs no handler: CancelButton closes with DialogResult.Cancel and leaves mReg
		/// untouched.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (cb_Type.SelectedItem == null)
			{
				System.Windows.Forms.MessageBox.Show(this, "Please select the type of firearm.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				return;
			}
			if (cb_Size.SelectedItem == null)
			{
				System.Windows.Forms.MessageBox.Show(this, "Please select the size of firearm.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				return;
			}

			PrimaryKey key = ((Firearms.Type)cb_Type.SelectedItem).Key;
			PrimaryKey sizeKey = ((Firearms.Size)cb_Size.SelectedItem).Key;
			// An existing entry is changed in place, so the caller's object already holds the
			// edits; a new one is built with mConnMgr.
			if (mReg == null)
			{
				mReg = new HQ.Firearms.RegEntry(mConnMgr, t_Descr.Text, t_SerialNumber.Text, key, sizeKey);
			}
			else
			{
				mReg.Descr = t_Descr.Text;
				mReg.SerialNumber = t_SerialNumber.Text;
				mReg.Type = key;
				mReg.Size = sizeKey;
			}
			// The caller reads the result through RegEntry after seeing OK.
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}
	}
}
