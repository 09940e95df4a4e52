/*
 * Dialog that edits one assignment list item in place. The constructor takes the item, or creates
 * an empty one when passed null. LoadData copies the item's name, uniform, comments, supervisor
 * flag and gender into the controls. Save writes them back, calls UpdateItems and closes with
 * DialogResult.OK, and callers read the edited item through the LVI property. The pay rates button
 * may first save the item through the connection and shift key, so that it has a key before its
 * rates are edited.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using HQ.Scheduling;

namespace HQ
{
    public class EditAssignment : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr;
        /// <summary>
        /// Used only by the pay rates button, to save an item that has no key yet.
        /// </summary>
        private PrimaryKey mShiftKey;
        private LVI_Assignment mLVI;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.CheckBox c_Supervisor;
        private System.Windows.Forms.TextBox t_Comments;
        private System.Windows.Forms.TextBox t_Uniform;
        private System.Windows.Forms.RadioButton rb_Male;
        private System.Windows.Forms.RadioButton rb_Female;
        private System.Windows.Forms.RadioButton rb_GenderNeutral;
        private System.Windows.Forms.Button b_PayRates;
        private System.ComponentModel.Container components;

        public EditAssignment( ConnMgr inConnMgr, LVI_Assignment inLVI, PrimaryKey inShiftKey )
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mShiftKey = inShiftKey;
            mLVI = inLVI;

            // A null item means a new assignment: the form then edits a fresh empty item, and LVI
            // returns that one.
            if( mLVI == null )
            {
                mLVI = new LVI_Assignment();
            }

            LoadData();
        }

        public LVI_Assignment LVI { get { return mLVI; } }

        protected void LoadData()
        {
            this.t_Name.Text = mLVI.Name;
            this.t_Uniform.Text = mLVI.Uniform;
            this.t_Comments.Text = mLVI.Comments;
            this.c_Supervisor.Checked = mLVI.Supervisor;
            // Male wins if both flags are set, and with neither flag set the neutral button is
            // chosen.
            if( mLVI.Male )
            {
                this.rb_Male.Checked = true;
            }
            else if( mLVI.Female )
            {
                this.rb_Female.Checked = true;
            }
            else
            {
                this.rb_GenderNeutral.Checked = true;
            }
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAssignment));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.c_Supervisor = new System.Windows.Forms.CheckBox();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.t_Uniform = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.rb_GenderNeutral = new System.Windows.Forms.RadioButton();
            this.rb_Male = new System.Windows.Forms.RadioButton();
            this.rb_Female = new System.Windows.Forms.RadioButton();
            this.b_PayRates = new System.Windows.Forms.Button();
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
            // c_Supervisor
            // 
            resources.ApplyResources(this.c_Supervisor, "c_Supervisor");
            this.c_Supervisor.Name = "c_Supervisor";
            // 
            // t_Comments
            // 
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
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
            // t_Uniform
            // 
            resources.ApplyResources(this.t_Uniform, "t_Uniform");
            this.t_Uniform.Name = "t_Uniform";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // rb_GenderNeutral
            // 
            resources.ApplyResources(this.rb_GenderNeutral, "rb_GenderNeutral");
            this.rb_GenderNeutral.Name = "rb_GenderNeutral";
            // 
            // rb_Male
            // 
            resources.ApplyResources(this.rb_Male, "rb_Male");
            this.rb_Male.Name = "rb_Male";
            // 
            // rb_Female
            // 
            resources.ApplyResources(this.rb_Female, "rb_Female");
            this.rb_Female.Name = "rb_Female";
            // 
            // b_PayRates
            // 
            resources.ApplyResources(this.b_PayRates, "b_PayRates");
            this.b_PayRates.Name = "b_PayRates";
            this.b_PayRates.UseVisualStyleBackColor = true;
            this.b_PayRates.Click += new System.EventHandler(this.b_PayRates_Click);
            // 
            // EditAssignment
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_PayRates);
            this.Controls.Add(this.rb_Female);
            this.Controls.Add(this.rb_Male);
            this.Controls.Add(this.rb_GenderNeutral);
            this.Controls.Add(this.t_Uniform);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.c_Supervisor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditAssignment";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void b_Save_Click(object sender, System.EventArgs e)
        {
            mLVI.Name = t_Name.Text;
            if( rb_Male.Checked )
            {
                mLVI.Male = true;
            }
            else if( rb_Female.Checked )
            {
                mLVI.Female = true;
            }
            mLVI.Uniform = t_Uniform.Text;
            mLVI.Comments = t_Comments.Text;
            mLVI.Supervisor = c_Supervisor.Checked;

            // UpdateItems runs after every field has been copied, so it sees the edited values.
            mLVI.UpdateItems();

            // Cancel needs no handler, because the designer gives b_Cancel DialogResult.Cancel and
            // makes it the form's CancelButton.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void b_PayRates_Click(object sender, System.EventArgs e)
        {
            // PayRates is built with mLVI.Key as the owner of the rates, so an item with no key is
            // saved first, under the shift key.
            if( mLVI.Key == null )
            {
                mLVI.Save( mConnMgr, mShiftKey );
            }
            PayRates dlg = new PayRates( mConnMgr, PrimaryKey.EOwner.eAssignment, mLVI.Key );
            dlg.ShowDialog(this);
        }
    }
}
