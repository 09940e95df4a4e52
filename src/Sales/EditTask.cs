/*
 * A modal dialog that creates or edits one row of sales_tasks, holding a title, a due date with a
 * time of day, and a status set by two checkboxes. One constructor loads an existing task by its
 * key. The other fills the controls from given values and leaves the key null, so Save inserts a
 * new row tied to the current user. Save builds an INSERT or an UPDATE depending on whether a key
 * is held, runs it, keeps the key it returns, then closes with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Sales
{
	public class EditTask : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.CheckBox c_Complete;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.MonthCalendar dt_DueDate;
        private System.Windows.Forms.Label label2;

        private ConnMgr mConnMgr;
        /// <summary>
        /// Null means the task is not yet stored, and Save then takes the INSERT path; otherwise it
        /// selects the row to load and update.
        /// </summary>
        private PrimaryKey mTaskKey = null;
        private System.Windows.Forms.DateTimePicker dt_DueTime;
        private System.Windows.Forms.CheckBox c_Cancelled;

        public EditTask(ConnMgr inConnMgr, PrimaryKey inTaskKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mTaskKey = inTaskKey;
            // Runs after both fields are set, because the query needs the connection and the key's
            // WHERE parameters.
            LoadData();
        }

        private void LoadData()
        {
            string sql = "SELECT * FROM sales_tasks WHERE " + PrimaryKey.WhereClause;
            Query qTask = new Query(mConnMgr, sql, "sales_tasks", false);
            mTaskKey.AddWhereParms(qTask);
            DataTable dtTask = qTask.Run();
            qTask.Close();

            // With no matching row the controls keep their designer defaults, but the key is still
            // held, so Save will issue an UPDATE.
            if (dtTask.Rows.Count == 0)
            {
                return;
            }

            DataRow rTask = dtTask.Rows[0];
            t_Name.Text = rTask["Title"] as string;
            dt_DueDate.SelectionStart = dt_DueDate.SelectionEnd = (DateTime)rTask["DueDate"];
            dt_DueTime.Value = (DateTime)rTask["DueDate"];

            // The column value is unboxed as a byte before the enum cast, so a column of any other
            // stored type throws InvalidCastException here.
            SalesSupport.ETaskStatus status = (SalesSupport.ETaskStatus)(byte)rTask["Status"];
            c_Complete.Checked = status == SalesSupport.ETaskStatus.eComplete;
            c_Cancelled.Checked = status == SalesSupport.ETaskStatus.eCancelled;
            // A ticked box disables the other one, matching the CheckedChanged handlers further
            // down.
            c_Complete.Enabled = !c_Cancelled.Checked;
            c_Cancelled.Enabled = !c_Complete.Checked;
        }

		/// <summary>
		/// No key is set here, so Save inserts. Setting c_Complete.Checked raises CheckedChanged,
		/// which disables c_Cancelled.
		/// </summary>
		public EditTask(ConnMgr inConnMgr, string inTitle, DateTime inDueDate, bool inComplete)
		{
            InitializeComponent();
            mConnMgr = inConnMgr;
			t_Name.Text = inTitle;
            dt_DueDate.SelectionStart = dt_DueDate.SelectionEnd = inDueDate.Date;
            dt_DueTime.Value = inDueDate;
			c_Complete.Checked = inComplete;
		}

        public string Title
        {
            get { return t_Name.Text; }
        }

        public DateTime DueDate
        {
            // Returns only the calendar selection, without the time from dt_DueTime that Save adds
            // to the stored value.
            get { return dt_DueDate.SelectionStart; }
        }

        public bool Complete
        {
            get { return c_Complete.Checked; }
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            // Cancelled wins over complete if both are ticked; with neither ticked the task is
            // active.
            SalesSupport.ETaskStatus status = SalesSupport.ETaskStatus.eActive;
            if (c_Cancelled.Checked)
            {
                status = SalesSupport.ETaskStatus.eCancelled;
            }
            else if (c_Complete.Checked)
            {
                status = SalesSupport.ETaskStatus.eComplete;
            }

            string sqlFields = mTaskKey == null ? "INSERT " : "UPDATE ";
            sqlFields += @"sales_tasks SET Title=@Title, DueDate=@DueDate, Status=@Status";
            if (mTaskKey != null)
            {
                sqlFields += " WHERE " + PrimaryKey.WhereClause;
            }
            else
            {
                // Only a new row gets the owning user, taken from the connection's UserKey.
                sqlFields += ",FK_Users=@FK_Users";
            }
            NonQuery qSave = new NonQuery(mConnMgr, sqlFields);
            if (mTaskKey != null)
            {
                mTaskKey.AddWhereParms(qSave);
            }
            else
            {
                qSave.AddInputParameter("@FK_Users", mConnMgr.UserKey);
            }

            qSave.AddInputParameter("@Title", t_Name.Text);
            // Combines the calendar day with the picker's time. For example, the selected day at
            // 00:00 plus a picker time of 14:30 gives that day at 14:30.
            qSave.AddInputParameter("@DueDate", dt_DueDate.SelectionStart.Add(dt_DueTime.Value.TimeOfDay));
            qSave.AddInputParameter("@Status", (int)status);
            // The key returned by Run replaces mTaskKey, so the caller's form state reflects the
            // saved row.
            mTaskKey = qSave.Run(mTaskKey);
            qSave.Close();

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The two handlers keep the checkboxes mutually exclusive while the user clicks.
        /// </summary>
        private void c_Complete_CheckedChanged(object sender, EventArgs e)
        {
            c_Cancelled.Enabled = !c_Complete.Checked;
        }

        private void c_Cancelled_CheckedChanged(object sender, EventArgs e)
        {
            c_Complete.Enabled = !c_Cancelled.Checked;
        }

        #region Windows Form Designer generated code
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTask));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.c_Complete = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.dt_DueDate = new System.Windows.Forms.MonthCalendar();
            this.label2 = new System.Windows.Forms.Label();
            this.dt_DueTime = new System.Windows.Forms.DateTimePicker();
            this.c_Cancelled = new System.Windows.Forms.CheckBox();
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
            // c_Complete
            // 
            resources.ApplyResources(this.c_Complete, "c_Complete");
            this.c_Complete.Name = "c_Complete";
            this.c_Complete.UseVisualStyleBackColor = true;
            this.c_Complete.CheckedChanged += new System.EventHandler(this.c_Complete_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // dt_DueDate
            // 
            resources.ApplyResources(this.dt_DueDate, "dt_DueDate");
            this.dt_DueDate.Name = "dt_DueDate";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // dt_DueTime
            // 
            resources.ApplyResources(this.dt_DueTime, "dt_DueTime");
            this.dt_DueTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_DueTime.Name = "dt_DueTime";
            this.dt_DueTime.ShowUpDown = true;
            // 
            // c_Cancelled
            // 
            resources.ApplyResources(this.c_Cancelled, "c_Cancelled");
            this.c_Cancelled.Name = "c_Cancelled";
            this.c_Cancelled.UseVisualStyleBackColor = true;
            this.c_Cancelled.CheckedChanged += new System.EventHandler(this.c_Cancelled_CheckedChanged);
            // 
            // EditTask
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.c_Cancelled);
            this.Controls.Add(this.dt_DueTime);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dt_DueDate);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.c_Complete);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditTask";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
