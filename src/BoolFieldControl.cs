/*
 * Shows a labelled three-way choice for a nullable boolean. The constructor selects the Yes, No or
 * N/A radio button from the initial value, and Value reads the selection back, giving null for N/A
 * or when nothing is selected.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public class BoolFieldControl : UserControl
    {
        private Label l_Name;
        private RadioButton rb_Yes;
        private RadioButton rb_No;
        private RadioButton rb_NA;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public BoolFieldControl(string inName, Boolean? inValue)
        {
            InitializeComponent();
            l_Name.Text = inName;
            // A null input checks the N/A button. A value checks exactly one of Yes or No, because
            // the two assignments are complements.
            if (inValue.HasValue)
            {
                rb_Yes.Checked = inValue.Value;
                rb_No.Checked = (inValue.Value == false);
            }
            else
                rb_NA.Checked = true;
        }
        public Boolean? Value  {
            get
            {
                // Null comes back both for an explicit N/A choice and for no selection at all, so
                // callers cannot tell those two cases apart.
                if (rb_NA.Checked)
                    return new Boolean?();
                else if (!rb_Yes.Checked && !rb_No.Checked)
                    return new Boolean?();
                else
                    return rb_Yes.Checked;
            }
        }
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

        #region Component Designer generated code
        /// <summary>
        /// Text, position and size of every child come from the resource file through
        /// ApplyResources, so layout changes belong there rather than here.
        /// </summary>
        private void InitializeComponent()
        {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoolFieldControl));
            this.l_Name = new System.Windows.Forms.Label();
            this.rb_Yes = new System.Windows.Forms.RadioButton();
            this.rb_No = new System.Windows.Forms.RadioButton();
            this.rb_NA = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // l_Name
            // 
            resources.ApplyResources(this.l_Name, "l_Name");
            this.l_Name.AutoEllipsis = true;
            this.l_Name.Name = "l_Name";
            this.l_Name.UseMnemonic = false;
            // 
            // rb_Yes
            // 
            resources.ApplyResources(this.rb_Yes, "rb_Yes");
            this.rb_Yes.Name = "rb_Yes";
            // 
            // rb_No
            // 
            resources.ApplyResources(this.rb_No, "rb_No");
            this.rb_No.Name = "rb_No";
            // 
            // rb_NA
            // 
            resources.ApplyResources(this.rb_NA, "rb_NA");
            this.rb_NA.Name = "rb_NA";
            // 
            // BoolFieldControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.rb_NA);
            this.Controls.Add(this.rb_No);
            this.Controls.Add(this.rb_Yes);
            this.Controls.Add(this.l_Name);
            this.Name = "BoolFieldControl";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
