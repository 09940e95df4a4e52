/*
 * Dialog that edits one benefit list item: its name, rate, minimum, eligibility and maximum hours,
 * an options flag set, a requirements flag set and an optional criteria key. LoadData fills the
 * controls from the item and decodes each flag into a check box. Save validates the numbers,
 * writes everything back into the item and closes with DialogResult.OK. While the dialog is open
 * the criteria key lives in mCriteria; only the criteria check box handler changes it, and Save
 * copies it to the item. mLoading keeps that handler from opening the picker while LoadData sets
 * the box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using HQ.CriteriaSys;
using HQ.Scheduling;

namespace HQ
{
    public class EditBenefit : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr;
        private LVI_Benefits mLVI;
        /// <summary>
        /// Criteria key chosen in this dialog; it is null when nothing is selected or when the item
        /// is new.
        /// </summary>
        private PrimaryKey mCriteria;
        /// <summary>
        /// True only while LoadData runs, so setting c_Criteria.Checked there does not open the
        /// criteria picker.
        /// </summary>
        private bool mLoading;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.TextBox t_Rate;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox c_NoCS;
        private System.Windows.Forms.CheckBox c_OnTime;
        private System.Windows.Forms.CheckBox c_NoLateCallOff;
        private System.Windows.Forms.CheckBox c_NoCallOff;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox t_MaxHours;
        private System.Windows.Forms.TextBox t_EligHours;
        private System.Windows.Forms.TextBox t_MinHours;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox c_OnVacation;
        private System.Windows.Forms.CheckBox c_OnHolidays;
        private System.Windows.Forms.CheckBox c_OnOT;
        private System.Windows.Forms.CheckBox c_OnPaycheck;
        private System.Windows.Forms.CheckBox c_OnSickLeave;
        private System.Windows.Forms.CheckBox c_ReqOvertime;
        private System.Windows.Forms.CheckBox c_Criteria;
        private System.ComponentModel.Container components;

        public EditBenefit( ConnMgr inConnMgr, LVI_Benefits inLVI )
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mLVI = inLVI;

            // A null item means a new benefit, and mCriteria then stays null until the user picks
            // criteria.
            if( mLVI == null )
            {
                mLVI = new LVI_Benefits();
            }
            else
            {
                mCriteria = mLVI.Criteria;
            }

            LoadData();
        }

        public LVI_Benefits LVI { get { return mLVI; } }

        protected void LoadData()
        {
            mLoading = true;
            t_Name.Text = mLVI.Name;
            // The rate is shown with two decimals; for example, 12.5 becomes 12.50.
            t_Rate.Text = string.Format( "{0:F2}", mLVI.Rate);
            t_MinHours.Text = mLVI.MinHours.ToString();
            t_EligHours.Text = mLVI.EligHours.ToString();
            t_MaxHours.Text = mLVI.MaxHours.ToString();
            // Each box reflects one bit of the flag sets, so the designer's default check states
            // are overwritten here.
            this.c_OnPaycheck.Checked = (mLVI.Options & Benefits.EOptions.eOnPaycheck) != 0;
            this.c_OnOT.Checked = (mLVI.Options & Benefits.EOptions.eOnOvertime) != 0;
            this.c_OnHolidays.Checked = (mLVI.Options & Benefits.EOptions.eOnHolidays) != 0;
            this.c_OnSickLeave.Checked = (mLVI.Options & Benefits.EOptions.eOnSickLeave) != 0;
            this.c_OnVacation.Checked = (mLVI.Options & Benefits.EOptions.eOnVacation) != 0;
            this.c_ReqOvertime.Checked = (mLVI.Options & Benefits.EOptions.eOvertime) != 0;
            this.c_NoCallOff.Checked = (mLVI.Reqs & Benefits.ERequirements.eNoCallOffs) != 0;
            this.c_NoLateCallOff.Checked = (mLVI.Reqs & Benefits.ERequirements.eNoLateCallOffs) != 0;
            this.c_OnTime.Checked = (mLVI.Reqs & Benefits.ERequirements.eAlwaysOnTime) != 0;
            this.c_NoCS.Checked = (mLVI.Reqs & Benefits.ERequirements.eNoDiscipline) != 0;
            this.c_Criteria.Checked = (mLVI.Reqs & Benefits.ERequirements.eCriteria) != 0;
            // The box caption shows the criteria name, loaded through the connection, only when
            // the requirement bit is set and a key exists.
            if( this.c_Criteria.Checked && mLVI.Criteria != null )
            {
                Criteria crit = Criteria.Load( mConnMgr, mLVI.Criteria );
                this.c_Criteria.Text = crit.Name;
            }
            mLoading = false;
        }

        /// <summary>
        /// components is disposed only on an explicit dispose, not on the finalizer path.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditBenefit));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.t_Rate = new System.Windows.Forms.TextBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.c_Criteria = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.c_NoCS = new System.Windows.Forms.CheckBox();
            this.c_OnTime = new System.Windows.Forms.CheckBox();
            this.c_NoLateCallOff = new System.Windows.Forms.CheckBox();
            this.c_NoCallOff = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.t_MaxHours = new System.Windows.Forms.TextBox();
            this.t_EligHours = new System.Windows.Forms.TextBox();
            this.t_MinHours = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.c_ReqOvertime = new System.Windows.Forms.CheckBox();
            this.c_OnSickLeave = new System.Windows.Forms.CheckBox();
            this.c_OnVacation = new System.Windows.Forms.CheckBox();
            this.c_OnHolidays = new System.Windows.Forms.CheckBox();
            this.c_OnOT = new System.Windows.Forms.CheckBox();
            this.c_OnPaycheck = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // t_Rate
            // 
            resources.ApplyResources(this.t_Rate, "t_Rate");
            this.t_Rate.Name = "t_Rate";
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
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.c_Criteria);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.c_NoCS);
            this.groupBox1.Controls.Add(this.c_OnTime);
            this.groupBox1.Controls.Add(this.c_NoLateCallOff);
            this.groupBox1.Controls.Add(this.c_NoCallOff);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // c_Criteria
            // 
            resources.ApplyResources(this.c_Criteria, "c_Criteria");
            this.c_Criteria.Name = "c_Criteria";
            this.c_Criteria.CheckedChanged += new System.EventHandler(this.c_Criteria_CheckedChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // c_NoCS
            // 
            resources.ApplyResources(this.c_NoCS, "c_NoCS");
            this.c_NoCS.Name = "c_NoCS";
            // 
            // c_OnTime
            // 
            resources.ApplyResources(this.c_OnTime, "c_OnTime");
            this.c_OnTime.Name = "c_OnTime";
            // 
            // c_NoLateCallOff
            // 
            resources.ApplyResources(this.c_NoLateCallOff, "c_NoLateCallOff");
            this.c_NoLateCallOff.Name = "c_NoLateCallOff";
            // 
            // c_NoCallOff
            // 
            resources.ApplyResources(this.c_NoCallOff, "c_NoCallOff");
            this.c_NoCallOff.Name = "c_NoCallOff";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.t_MaxHours);
            this.groupBox2.Controls.Add(this.t_EligHours);
            this.groupBox2.Controls.Add(this.t_MinHours);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // t_MaxHours
            // 
            resources.ApplyResources(this.t_MaxHours, "t_MaxHours");
            this.t_MaxHours.Name = "t_MaxHours";
            // 
            // t_EligHours
            // 
            resources.ApplyResources(this.t_EligHours, "t_EligHours");
            this.t_EligHours.Name = "t_EligHours";
            // 
            // t_MinHours
            // 
            resources.ApplyResources(this.t_MinHours, "t_MinHours");
            this.t_MinHours.Name = "t_MinHours";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.c_ReqOvertime);
            this.groupBox3.Controls.Add(this.c_OnSickLeave);
            this.groupBox3.Controls.Add(this.c_OnVacation);
            this.groupBox3.Controls.Add(this.c_OnHolidays);
            this.groupBox3.Controls.Add(this.c_OnOT);
            this.groupBox3.Controls.Add(this.c_OnPaycheck);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // c_ReqOvertime
            // 
            resources.ApplyResources(this.c_ReqOvertime, "c_ReqOvertime");
            this.c_ReqOvertime.Checked = true;
            this.c_ReqOvertime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_ReqOvertime.Name = "c_ReqOvertime";
            // 
            // c_OnSickLeave
            // 
            resources.ApplyResources(this.c_OnSickLeave, "c_OnSickLeave");
            this.c_OnSickLeave.Checked = true;
            this.c_OnSickLeave.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_OnSickLeave.Name = "c_OnSickLeave";
            // 
            // c_OnVacation
            // 
            resources.ApplyResources(this.c_OnVacation, "c_OnVacation");
            this.c_OnVacation.Checked = true;
            this.c_OnVacation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_OnVacation.Name = "c_OnVacation";
            // 
            // c_OnHolidays
            // 
            resources.ApplyResources(this.c_OnHolidays, "c_OnHolidays");
            this.c_OnHolidays.Checked = true;
            this.c_OnHolidays.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_OnHolidays.Name = "c_OnHolidays";
            // 
            // c_OnOT
            // 
            resources.ApplyResources(this.c_OnOT, "c_OnOT");
            this.c_OnOT.Checked = true;
            this.c_OnOT.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_OnOT.Name = "c_OnOT";
            // 
            // c_OnPaycheck
            // 
            resources.ApplyResources(this.c_OnPaycheck, "c_OnPaycheck");
            this.c_OnPaycheck.Checked = true;
            this.c_OnPaycheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_OnPaycheck.Name = "c_OnPaycheck";
            // 
            // EditBenefit
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.t_Rate);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditBenefit";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void b_Save_Click(object sender, System.EventArgs e)
        {
            // validate numerics
            string whichOne = "unknown";
            // Each field is parsed in turn with whichOne set just before it, so the catch names
            // the first field that fails to parse; float.Parse follows the current culture.
            try
            {
                whichOne = SchedulingLocalization.s_Rate;
                _ = float.Parse(t_Rate.Text);
                whichOne = SchedulingLocalization.s_MinHours;
                _ = float.Parse(t_MinHours.Text);
                whichOne = SchedulingLocalization.s_EligHours;
                _ = float.Parse(t_EligHours.Text);
                whichOne = SchedulingLocalization.s_MaxHours;
                _ = float.Parse(t_MaxHours.Text);
            }
            catch
            {
                MessageBox.Show(this, SchedulingLocalization.s_InvalidItem + ": " + whichOne, SchedulingLocalization.s_CannotSave);
                return;
            }

            // validate hours
            float minHours = float.Parse(t_MinHours.Text);
            float maxHours = float.Parse(t_MaxHours.Text);
            if( maxHours < minHours )
            {
                MessageBox.Show(this, SchedulingLocalization.s_MinMaxErr, SchedulingLocalization.s_CannotSave);
                return;
            }

            mLVI.Name = t_Name.Text;
            mLVI.Rate = float.Parse(t_Rate.Text);
            mLVI.MinHours = minHours;
            mLVI.EligHours = float.Parse(t_EligHours.Text);
            mLVI.MaxHours = maxHours;
            mLVI.UpdateItems();

            // Flags are rebuilt from eNone, so unchecked boxes clear bits that were set before.
            Benefits.EOptions options = Benefits.EOptions.eNone;
            if( c_OnPaycheck.Checked )
            {
                options |= Benefits.EOptions.eOnPaycheck;
            }
            if( c_OnOT.Checked )
            {
                options |= Benefits.EOptions.eOnOvertime;
            }
            if( c_OnHolidays.Checked )
            {
                options |= Benefits.EOptions.eOnHolidays;
            }
            if( c_OnSickLeave.Checked )
            {
                options |= Benefits.EOptions.eOnSickLeave;
            }
            if( c_OnVacation.Checked )
            {
                options |= Benefits.EOptions.eOnVacation;
            }
            if( c_ReqOvertime.Checked )
            {
                options |= Benefits.EOptions.eOvertime;
            }
            mLVI.Options = options;

            Benefits.ERequirements reqs = Benefits.ERequirements.eNone;
            if( c_NoCallOff.Checked )
            {
                reqs |= Benefits.ERequirements.eNoCallOffs;
            }
            if( c_NoLateCallOff.Checked )
            {
                reqs |= Benefits.ERequirements.eNoLateCallOffs;
            }
            if( c_OnTime.Checked )
            {
                reqs |= Benefits.ERequirements.eAlwaysOnTime;
            }
            if( c_NoCS.Checked )
            {
                reqs |= Benefits.ERequirements.eNoDiscipline;
            }
            // A checked box with no selected criteria does not set eCriteria, for example after
            // the picker was cancelled on a first check.
            if( c_Criteria.Checked && mCriteria != null )
            {
                reqs |= Benefits.ERequirements.eCriteria;
            }
            mLVI.Reqs = reqs;
            // Copied even when null, which clears any criteria the item held once the box was
            // unchecked.
            mLVI.Criteria = mCriteria;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void c_Criteria_CheckedChanged(object sender, System.EventArgs e)
        {
            if( mLoading )
            {
                return;
            }

            // Unchecking forgets the selection, so Save will store no criteria key.
            if( !c_Criteria.Checked )
            {
                c_Criteria.Text = "Criteria...";
                mCriteria = null;
            }
            else
            {
                GlobalCriteria dlg = new GlobalCriteria( mConnMgr, "BENEFITS", true );
                // On Cancel the box stays checked and the earlier selection, which may be null, is
                // kept.
                if( dlg.ShowDialog(this) == DialogResult.Cancel )
                {
                    return;
                }
                if( dlg.Selection == null )
                {
                    // Unchecking here raises this handler again, and that call takes the unchecked
                    // branch, clearing mCriteria and the caption.
                    c_Criteria.Checked = false;
                    return;
                }
                mCriteria = dlg.Selection;
                c_Criteria.Text = dlg.SelectionName;
            }
        }
    }
}
