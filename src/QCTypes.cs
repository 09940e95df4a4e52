/*
 * Lists the active QC types and opens QCDefineType to add one or edit the selected one. It also
 * defines a list item that carries a QC entry's keys, custom text and next send date. QCTypes
 * fills lv_Types from qc_types when it is built and fills it again after an editor dialog returns
 * OK. QCListItem reads its fields once from a data row, and every setter except QCType's marks the
 * item Changed.
 */
#define TRACE
using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using HQ;

namespace HQ
{
	/// <summary>
	/// Summary description for QCListItem.
	/// </summary>
	public class QCListItem : PKListItem {
		private PrimaryKey mQCKey;
		private PrimaryKey mQCTypeKey;
		private string mQCType;
		private string mCustomText;
		/// <summary>
		/// NextSend keeps today's date when the row's NextSend column is null.
		/// </summary>
		private DateTime mNextSend = DateTime.Today;
		public QCListItem(System.Data.DataRow inRow, string[] inItems):base(inRow, inItems) {
			if (!inRow.IsNull("QCEntry")) mQCKey = new PrimaryKey(inRow, "QCEntry", PrimaryKey.EOwner.eUnknown);
			// The description is read only when a type key is present. Because of the "as" cast, a
			// non-string value leaves it null.
			if (!inRow.IsNull("QCType")) {
				mQCTypeKey = new PrimaryKey(inRow, "QCType", PrimaryKey.EOwner.eUnknown);
				mQCType = inRow["QCTypeDescr"] as string;
			}
			if (!inRow.IsNull("CustomText")) mCustomText = inRow["CustomText"] as string;
			if (!inRow.IsNull("NextSend")) mNextSend = (DateTime)inRow["NextSend"];
		}
		public PrimaryKey QCKey {
			get {return mQCKey;}
			set {mQCKey = value; Changed = true;}
		}
		public PrimaryKey QCTypeKey {
			get {return mQCTypeKey;}
			set {mQCTypeKey = value; Changed = true;}
		}
		public string QCType {
			get {return mQCType;}
			// Unlike the other setters, this one leaves Changed as it is.
			set {mQCType = value;}
		}
		public string CustomText {
			get {return mCustomText;}
			set {mCustomText = value; Changed = true;}
		}
		public DateTime NextSend {
			get {return mNextSend;}
			set {mNextSend = value; Changed = true;}
		}
	}

	public class QCTypes : System.Windows.Forms.Form {
		private ConnMgr mConnMgr;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.Button b_Close;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.ListView lv_Types;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public QCTypes(ConnMgr inConnMgr) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			mConnMgr = inConnMgr;
			LoadData();
		}

		//
		// LoadData:
		protected void LoadData() {
			// Clearing first means each reload replaces the list instead of adding duplicates.
			lv_Types.Items.Clear();
			string strSQL = "SELECT PK_Index,Descr FROM qc_types WHERE Active=@Active";
			Query sql = new Query(mConnMgr, strSQL, "qc_types", false);
			sql.AddInputParameter("@Active", true);
			DataTable rs = sql.Run();
			// The query is closed before the loop, which then reads only the DataTable that Run
			// returned.
			sql.Close();
			foreach (DataRow cur in rs.Rows) {
				string[] items = {cur["Descr"] as string};
				// Each row becomes a PKListItem built from the row, with Descr as its only column.
				// DoEdit later reads the row's key back from that item.
				PKListItem item = new PKListItem(cur, items);
				lv_Types.Items.Add(item);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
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
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QCTypes));
            this.lv_Types = new System.Windows.Forms.ListView();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.b_Close = new System.Windows.Forms.Button();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_Types
            // 
            resources.ApplyResources(this.lv_Types, "lv_Types");
            this.lv_Types.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name});
            this.lv_Types.FullRowSelect = true;
            this.lv_Types.Name = "lv_Types";
            this.lv_Types.UseCompatibleStateImageBehavior = false;
            this.lv_Types.View = System.Windows.Forms.View.Details;
            this.lv_Types.DoubleClick += new System.EventHandler(this.lv_Types_DoubleClick);
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // b_Close
            // 
            resources.ApplyResources(this.b_Close, "b_Close");
            this.b_Close.Name = "b_Close";
            this.b_Close.Click += new System.EventHandler(this.b_Close_Click);
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // QCTypes
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.b_Close);
            this.Controls.Add(this.lv_Types);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "QCTypes";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

		}
		#endregion

		private void b_Close_Click(object sender, System.EventArgs e) {
			Close();
		}

		//
		// DoEdit:
		void DoEdit() {
			// Nothing happens unless exactly one row is selected, so a double click on empty space
			// or a multi-row selection opens no editor.
			if (lv_Types.SelectedItems.Count != 1) return;
			PKListItem item = (PKListItem)lv_Types.SelectedItems[0];
			QCDefineType qcdt = new QCDefineType(mConnMgr, item.Key);
			// The list is reloaded only when the editor returns OK, so a cancelled edit costs no
			// query.
			if (qcdt.ShowDialog(this) == DialogResult.OK) LoadData();
		}
		private void b_Edit_Click(object sender, System.EventArgs e) {
			DoEdit();
		}

		private void b_Add_Click(object sender, System.EventArgs e) {
			// A null key is passed here instead of a selected item's key, which is the only
			// difference from DoEdit.
			QCDefineType qcdt = new QCDefineType(mConnMgr, null);
			if (qcdt.ShowDialog(this) == DialogResult.OK) LoadData();
		}

		private void lv_Types_DoubleClick(object sender, System.EventArgs e) {
			DoEdit();
		}
	}
}
