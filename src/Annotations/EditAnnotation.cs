/*
 * Dialog that either edits one existing annotation or creates a new one for an owner, depending on
 * which constructor runs. The edit path loads the record's comments, effective time and its fixed
 * type. The create path fills the type list from annotation_types filtered through annotation_map
 * and defaults the effective date to now. Saving builds a single INSERT or UPDATE, chosen by
 * whether mAnnotationKey is null, then closes with DialogResult.OK.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ.Annotations;

/// <summary>
/// Summary description for EditAnnotation.
/// </summary>
public class EditAnnotation : System.Windows.Forms.Form {
	private ConnMgr					mConnMgr;
	/// <summary>
	/// Null when the form was opened to create an annotation; b_Save_Click relies on that null to
	/// choose INSERT and to add the owner and type columns.
	/// </summary>
	private PrimaryKey				mAnnotationKey;
	/// <summary>
	/// Set only by the create constructor and written into the new row on save.
	/// </summary>
	private PrimaryKey.EOwner		mOwner;
	private PrimaryKey				mOwnerKey;

	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.DateTimePicker dt_EffTime;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.TextBox t_Comments;
	private System.Windows.Forms.Button b_Save;
	private System.Windows.Forms.Button b_Cancel;
	private System.Windows.Forms.ComboBox cb_Type;
	private System.Windows.Forms.DateTimePicker dt_EffDate;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.DateTimePicker dt_ExpDate;
	private System.Windows.Forms.DateTimePicker dt_ExpTime;
	private System.Windows.Forms.Label label5;
	private System.ComponentModel.Container components = null;

	public EditAnnotation(ConnMgr inConnMgr, PrimaryKey inAnnotationKey) {
		InitializeComponent();

		mConnMgr = inConnMgr;
		mAnnotationKey = inAnnotationKey;
		LoadData();
	}

	/// <summary>
	/// Create mode: LoadTypes must fill the list, since save refuses to proceed without a selected
	/// type.
	/// </summary>
	public EditAnnotation(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey) {
		InitializeComponent();

		mConnMgr = inConnMgr;
		mOwner = inOwner;
		mOwnerKey = inOwnerKey;
		LoadTypes();
		PrepareForNew();
	}

	private void LoadTypes() {
		cb_Type.Items.Clear();
		// For a badge owner the map is matched against the badge's type, looked up through
		// FK_BadgeTypes, not the badge itself; any other owner passes eUnknown and null.
		PrimaryKey.EOwner eowner = PrimaryKey.EOwner.eUnknown;
		PrimaryKey key = null;
		if (mOwner == PrimaryKey.EOwner.eBadge) {
			eowner = PrimaryKey.EOwner.eBadgeType;
			key = Query.QuickQuery(mConnMgr, mOwnerKey, "badges", "FK_BadgeTypes", (PrimaryKey)null);
		}
		// A type with no map row gets a NULL Owner from the left join and is offered to everyone;
		// otherwise it must be mapped to the owner kind for all keys or to this exact key.
		string sql =
			"SELECT annotation_types.PK_Index, Name FROM annotation_types LEFT JOIN annotation_map" +
			" ON annotation_types.PK_Index=annotation_map.FK_AnnotationType" +
			" WHERE Owner IS NULL " +
			 "  OR (Owner=@MapOwner AND OwnerKey IS NULL)" +
			 "  OR (Owner=@MapOwner AND OwnerKey=@MapOwnerKey)";
		Query query = new Query(mConnMgr, sql, "annotation_types", false);
		query.AddInputParameter("@MapOwner", (int)eowner);
		query.AddInputParameter("@MapOwnerKey", key);
		System.Data.DataTable table = query.Run();
		query.Close();
		foreach (System.Data.DataRow row in table.Rows) {
			PKListItem item = new PKListItem(row, row["Name"] as string);
			cb_Type.Items.Add(item);
		}
		cb_Type.Enabled = true;
		// A single candidate is preselected so the user can save without opening the list.
		if (cb_Type.Items.Count == 1) {
			cb_Type.SelectedIndex = 0;
		}
	}

	private void PrepareForNew() {
		dt_EffDate.Value = DateTime.Today;
		dt_EffTime.Value = DateTime.Now;
	}

	private void LoadData() {
		string sql =
			"SELECT `DateTime`, Comments, Name, annotation_types.PK_Index AS TypeKey FROM annotations" +
			" INNER JOIN annotation_types ON annotations.FK_AnnotationType=annotation_types.PK_Index" +
			" WHERE annotations." + PrimaryKey.WhereClause;
		Query query = new Query(mConnMgr, sql, "annotations", false);
		mAnnotationKey.AddWhereParms(query);
		System.Data.DataTable table = query.Run();
		query.Close();
		// No matching row leaves the form empty.
		if (table.Rows.Count == 0) {
			return;
		}
		System.Data.DataRow row = table.Rows[0];
		t_Comments.Text = row["Comments"] as string;
		dt_EffDate.Checked = !row.IsNull("DateTime");
		if (dt_EffDate.Checked) {
			DateTime	dt = (DateTime)row["DateTime"];
			dt_EffDate.Value = dt;
			dt_EffTime.Value = dt;
			// A stored time of 00:00 leaves the time box unchecked, so save writes the bare date
			// back; 09:15 checks it.
			dt_EffTime.Checked = (dt.TimeOfDay.TotalHours > 0);
		}
		// Only the record's own type is listed and the list is disabled, because the UPDATE never
		// changes the type.
		cb_Type.Items.Add(new PKListItem(new PrimaryKey(row["TypeKey"], PrimaryKey.EOwner.eUnknown), row["Name"] as string));
		cb_Type.Enabled = false;
		cb_Type.SelectedIndex = 0;
	}

	/// <summary>
	/// The save button was clicked.  
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void b_Save_Click(Object sender, System.EventArgs e) {
		if (cb_Type.SelectedIndex < 0) {
			MessageBox.Show(this, "Please select an annotation type first.", "Error");
			return;
		}
		// Both statements use the MySQL-style SET form so they can share the same column
		// assignments.
		string sql = (mAnnotationKey == null) ? "INSERT " : "UPDATE ";
		sql += "annotations SET `DateTime`=@DateTime, ExpDate=@ExpDate, Comments=@Comments";
		if (mAnnotationKey == null) {
			sql += ", Owner=@Owner, OwnerKey=@OwnerKey, FK_AnnotationType=@FK_AnnotationType";
		} else {
			sql = sql + " WHERE " + PrimaryKey.WhereClause;
		}
		// The picker date is taken at midnight and the time picker's time of day is added only
		// when checked: 14:30 checked gives that day at 14:30, unchecked gives 00:00, and an
		// unchecked date gives NULL.
		DateTime? dt = null;
		if (dt_EffDate.Checked) {
			dt = dt_EffDate.Value.Date;
			if (dt_EffTime.Checked) {
				dt = dt.Value.Add(dt_EffTime.Value.TimeOfDay);
			}
		}
		DateTime? dtExp = null;
		if (dt_ExpDate.Checked) {
			dtExp = dt_ExpDate.Value.Date;
			if (dt_ExpTime.Checked) {
				dtExp = dtExp.Value.Add(dt_ExpTime.Value.TimeOfDay);
			}
		}
		NonQuery query = new NonQuery(mConnMgr, sql, true);
		query.AddInputParameter("@DateTime", dt);
		query.AddInputParameter("@ExpDate", dtExp);
		query.AddInputParameter("@Comments", t_Comments.Text);
		if (mAnnotationKey == null) {
			query.AddInputParameter("@Owner", (int) mOwner);
			query.AddInputParameter("@OwnerKey", mOwnerKey);
			query.AddInputParameter("@FK_AnnotationType", ((PKListItem)cb_Type.SelectedItem).Key);
		} else {
			mAnnotationKey.AddWhereParms(query);
		}
		query.Run();
		query.Close();
		// OK tells the calling list to reload; b_Cancel closes with Cancel and saves nothing.
		this.DialogResult = DialogResult.OK;
		this.Close();
	}

	/// <summary>
	/// The time picker is usable only while its date is checked, since save ignores the time
	/// otherwise.
	/// </summary>
	private void dt_EffDate_ValueChanged(Object sender, System.EventArgs e) {
		dt_EffTime.Enabled = dt_EffDate.Checked;
	}

	private void dt_ExpDate_ValueChanged(Object sender, System.EventArgs e) {
		dt_ExpTime.Enabled = dt_ExpDate.Checked;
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAnnotation));
		this.label1 = new System.Windows.Forms.Label();
		this.dt_EffTime = new System.Windows.Forms.DateTimePicker();
		this.label2 = new System.Windows.Forms.Label();
		this.t_Comments = new System.Windows.Forms.TextBox();
		this.b_Save = new System.Windows.Forms.Button();
		this.b_Cancel = new System.Windows.Forms.Button();
		this.cb_Type = new System.Windows.Forms.ComboBox();
		this.dt_EffDate = new System.Windows.Forms.DateTimePicker();
		this.label3 = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.dt_ExpDate = new System.Windows.Forms.DateTimePicker();
		this.dt_ExpTime = new System.Windows.Forms.DateTimePicker();
		this.label5 = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// dt_EffTime
		// 
		resources.ApplyResources(this.dt_EffTime, "dt_EffTime");
		this.dt_EffTime.Checked = false;
		this.dt_EffTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
		this.dt_EffTime.Name = "dt_EffTime";
		this.dt_EffTime.ShowCheckBox = true;
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		// 
		// t_Comments
		// 
		resources.ApplyResources(this.t_Comments, "t_Comments");
		this.t_Comments.Name = "t_Comments";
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
		// cb_Type
		// 
		resources.ApplyResources(this.cb_Type, "cb_Type");
		this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cb_Type.FormattingEnabled = true;
		this.cb_Type.Name = "cb_Type";
		// 
		// dt_EffDate
		// 
		resources.ApplyResources(this.dt_EffDate, "dt_EffDate");
		this.dt_EffDate.Name = "dt_EffDate";
		this.dt_EffDate.ShowCheckBox = true;
		this.dt_EffDate.ValueChanged += new System.EventHandler(this.dt_EffDate_ValueChanged);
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
		// dt_ExpDate
		// 
		resources.ApplyResources(this.dt_ExpDate, "dt_ExpDate");
		this.dt_ExpDate.Checked = false;
		this.dt_ExpDate.Name = "dt_ExpDate";
		this.dt_ExpDate.ShowCheckBox = true;
		this.dt_ExpDate.ValueChanged += new System.EventHandler(this.dt_ExpDate_ValueChanged);
		// 
		// dt_ExpTime
		// 
		resources.ApplyResources(this.dt_ExpTime, "dt_ExpTime");
		this.dt_ExpTime.Checked = false;
		this.dt_ExpTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
		this.dt_ExpTime.Name = "dt_ExpTime";
		this.dt_ExpTime.ShowCheckBox = true;
		// 
		// label5
		// 
		resources.ApplyResources(this.label5, "label5");
		this.label5.Name = "label5";
		// 
		// EditAnnotation
		// 
		this.AcceptButton = this.b_Save;
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.b_Cancel;
		this.ControlBox = false;
		this.Controls.Add(this.label4);
		this.Controls.Add(this.dt_ExpDate);
		this.Controls.Add(this.dt_ExpTime);
		this.Controls.Add(this.label5);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.dt_EffDate);
		this.Controls.Add(this.cb_Type);
		this.Controls.Add(this.b_Cancel);
		this.Controls.Add(this.b_Save);
		this.Controls.Add(this.t_Comments);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.dt_EffTime);
		this.Controls.Add(this.label1);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Name = "EditAnnotation";
		this.ResumeLayout(false);
		this.PerformLayout();

	}
	#endregion
}
