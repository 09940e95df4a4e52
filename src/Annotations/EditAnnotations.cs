/*
 * Lists the annotations for one owner and lets the user add, edit or delete them, each change
 * going through EditAnnotation or a DELETE and followed by a full reload of the list. When the
 * owner is a badge, the window title shows its badge number.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ.Annotations;

public class EditAnnotations : System.Windows.Forms.Form {
	private ConnMgr					mConnMgr;
	private PrimaryKey.EOwner		mOwner;
	private PrimaryKey				mOwnerKey;

	private System.Windows.Forms.ListView lv_Annotations;
	private System.Windows.Forms.ColumnHeader ch_Date;
	private System.Windows.Forms.ColumnHeader ch_Annotation;
	private System.Windows.Forms.ColumnHeader ch_Comments;
	private System.Windows.Forms.Button b_Close;
	private System.Windows.Forms.Button b_Add;
	private System.Windows.Forms.Button b_Edit;
	private System.Windows.Forms.Button b_Del;
    private System.ComponentModel.Container components = null;

	public EditAnnotations(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey) {
		InitializeComponent();
		// Column 0 is sorted as dates and column 1 as strings.
		new MultiSorter(lv_Annotations, 0, new DateSorter(), 1, new StringSorter(true));
		mConnMgr = inConnMgr;
		mOwner = inOwner;
		mOwnerKey = inOwnerKey;
		SetupTitle();
		LoadData();
	}

	/// <summary>
	/// Only badge owners get a custom title; for other owners, or when the key does not match
	/// exactly one badge, the designer title stays.
	/// </summary>
	private void SetupTitle() {
		string sql = null;
		if (mOwner == PrimaryKey.EOwner.eBadge) {
			sql = "SELECT BadgeNum AS Name FROM badges WHERE PK_Index=@OwnerKey";
		}
		if (sql == null) {
			return;
		}
		Query query = new Query(mConnMgr, sql, "table", false);
		query.AddInputParameter("@OwnerKey", mOwnerKey);
		System.Data.DataTable table = query.Run();
		query.Close();
		if (table.Rows.Count != 1) {
			return;
		}
		Text = string.Format("Annotations for {0}", table.Rows[0][0]);
	}

	private void LoadData() {
		lv_Annotations.Items.Clear();

		// Annotations that are not direct for this owner are still listed, but drawn in gray.
		List<Annotation> anns = Annotation.GetAnnotations(mConnMgr, mOwner, mOwnerKey);
		foreach (Annotation ann in anns) {
			if (!ann.IsDirect) {
				ann.ForeColor = System.Drawing.Color.Gray;
			}
			lv_Annotations.Items.Add(ann);
		}
	}

	private void b_Add_Click(object sender, System.EventArgs e) {
		EditAnnotation dlg = new EditAnnotation(mConnMgr, mOwner, mOwnerKey);
		// Cancel means nothing was saved, so the list is reloaded only after OK.
		if (dlg.ShowDialog(this) == DialogResult.Cancel) {
			return;
		}
		LoadData();
	}

	private void b_Edit_Click(object sender, System.EventArgs e) {
		DoEditAnnotation();
	}

	private void lv_Annotations_DoubleClick(object sender, System.EventArgs e) {
		DoEditAnnotation();
	}

	/// <summary>
	/// Shared by the Edit button and double-click; with no selection it does nothing, otherwise it
	/// opens the first selected item by its key.
	/// </summary>
	private void DoEditAnnotation() {
		if (lv_Annotations.SelectedItems.Count == 0) {
			return;
		}
		PKListItem item = (PKListItem)lv_Annotations.SelectedItems[0];
		EditAnnotation dlg = new EditAnnotation(mConnMgr, item.Key);
		if (dlg.ShowDialog(this) == DialogResult.Cancel) {
			return;
		}
		LoadData();
	}

	private void b_Del_Click(object sender, System.EventArgs e) {
		if (lv_Annotations.SelectedItems.Count == 0) {
			return;
		}
		PKListItem item = (PKListItem)lv_Annotations.SelectedItems[0];
		// No is the default button, so pressing Enter does not delete.
		if (MessageBox.Show(this, "Are you sure that you want to delete this annotation?  This cannot be undone.", "Delete Annotation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
			return;
		}
		// The row is removed by the item's primary key, and then the list is rebuilt from the
		// database.
		string sql = "DELETE FROM annotations WHERE " + PrimaryKey.WhereClause;
		NonQuery query = new NonQuery(mConnMgr, sql);
		item.Key.AddWhereParms(query);
		query.Run();
		query.Close();
		LoadData();
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing ) {
		if( disposing ) {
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAnnotations));
		this.lv_Annotations = new System.Windows.Forms.ListView();
		this.ch_Date = new System.Windows.Forms.ColumnHeader();
		this.ch_Annotation = new System.Windows.Forms.ColumnHeader();
		this.ch_Comments = new System.Windows.Forms.ColumnHeader();
		this.b_Close = new System.Windows.Forms.Button();
		this.b_Add = new System.Windows.Forms.Button();
		this.b_Edit = new System.Windows.Forms.Button();
		this.b_Del = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// lv_Annotations
		// 
		resources.ApplyResources(this.lv_Annotations, "lv_Annotations");
		this.lv_Annotations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
		this.ch_Date,
		this.ch_Annotation,
		this.ch_Comments});
		this.lv_Annotations.FullRowSelect = true;
		this.lv_Annotations.Name = "lv_Annotations";
		this.lv_Annotations.UseCompatibleStateImageBehavior = false;
		this.lv_Annotations.View = System.Windows.Forms.View.Details;
		this.lv_Annotations.DoubleClick += new System.EventHandler(this.lv_Annotations_DoubleClick);
		// 
		// ch_Date
		// 
		resources.ApplyResources(this.ch_Date, "ch_Date");
		// 
		// ch_Annotation
		// 
		resources.ApplyResources(this.ch_Annotation, "ch_Annotation");
		// 
		// ch_Comments
		// 
		resources.ApplyResources(this.ch_Comments, "ch_Comments");
		// 
		// b_Close
		// 
		resources.ApplyResources(this.b_Close, "b_Close");
		this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.b_Close.Name = "b_Close";
		this.b_Close.UseVisualStyleBackColor = true;
		// 
		// b_Add
		// 
		resources.ApplyResources(this.b_Add, "b_Add");
		this.b_Add.Name = "b_Add";
		this.b_Add.UseVisualStyleBackColor = true;
		this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
		// 
		// b_Edit
		// 
		resources.ApplyResources(this.b_Edit, "b_Edit");
		this.b_Edit.Name = "b_Edit";
		this.b_Edit.UseVisualStyleBackColor = true;
		this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
		// 
		// b_Del
		// 
		resources.ApplyResources(this.b_Del, "b_Del");
		this.b_Del.Name = "b_Del";
		this.b_Del.UseVisualStyleBackColor = true;
		this.b_Del.Click += new System.EventHandler(this.b_Del_Click);
		// 
		// EditAnnotations
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.b_Close;
		this.Controls.Add(this.b_Del);
		this.Controls.Add(this.b_Edit);
		this.Controls.Add(this.b_Add);
		this.Controls.Add(this.b_Close);
		this.Controls.Add(this.lv_Annotations);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "EditAnnotations";
		this.ShowInTaskbar = false;
		this.ResumeLayout(false);

	}
	#endregion
}
