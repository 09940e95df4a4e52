/*
 * Edits an optional date and time as one value. The date picker's check box records whether a
 * value exists, and the time picker, shown only when asked for, is enabled only while that box is
 * checked. Value takes the calendar day from the date picker and the time of day from the time
 * picker.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public class DateTimeFieldControl : UserControl
    {
        private Label l_Name;
        private DateTimePicker dt_Date;
        private DateTimePicker dt_Time;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public DateTimeFieldControl(string inName, DateTime inValue, bool inHasValue, bool inShowTime)
        {
            InitializeComponent();
            l_Name.Text = inName;
            // Without a value both pickers keep whatever the designer left in them; only the
            // unchecked box marks the field as empty.
            if (inHasValue)
            {
                dt_Date.Value = inValue;
                dt_Time.Value = inValue;
            }
            dt_Time.Visible = inShowTime;
            dt_Date.Checked = inHasValue;
            dt_Time.Enabled = inHasValue;
        }
        /// <summary>
        /// Value does not look at this flag, so callers must check HasValue before trusting Value.
        /// </summary>
        public Boolean HasValue  {
            get { return dt_Date.Checked; }
        }
        public DateTime Value  {
            get 
            {
                // Subtracting TimeOfDay truncates to midnight, and the time picker's time of day
                // is then added. For example, a date picker at day D 09:00 and a time picker at
                // 14:30 give day D 14:30.
                DateTime dt = dt_Date.Value;
                dt = dt.Subtract(dt.TimeOfDay);
                dt = dt.Add(dt_Time.Value.TimeOfDay);
                return dt;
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.l_Name = new System.Windows.Forms.Label();
            this.dt_Date = new System.Windows.Forms.DateTimePicker();
            this.dt_Time = new System.Windows.Forms.DateTimePicker();
            this.SuspendLayout();
            // 
            // l_Name
            // 
            this.l_Name.AutoEllipsis = true;
            this.l_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_Name.Location = new System.Drawing.Point(0, 0);
            this.l_Name.Name = "l_Name";
            this.l_Name.Size = new System.Drawing.Size(180, 23);
            this.l_Name.TabIndex = 1;
            this.l_Name.Text = "label1";
            this.l_Name.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.l_Name.UseMnemonic = false;
            // 
            // dt_Date
            // 
            this.dt_Date.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_Date.Location = new System.Drawing.Point(186, 3);
            this.dt_Date.Name = "dt_Date";
            this.dt_Date.ShowCheckBox = true;
            this.dt_Date.Size = new System.Drawing.Size(104, 20);
            this.dt_Date.TabIndex = 2;
            this.dt_Date.ValueChanged += new System.EventHandler(this.dt_Date_ValueChanged);
            // 
            // dt_Time
            // 
            this.dt_Time.CustomFormat = "HH:mm";
            this.dt_Time.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dt_Time.Location = new System.Drawing.Point(296, 3);
            this.dt_Time.Name = "dt_Time";
            this.dt_Time.ShowUpDown = true;
            this.dt_Time.Size = new System.Drawing.Size(64, 20);
            this.dt_Time.TabIndex = 3;
            // 
            // DateTimeFieldControl
            // 
            this.Controls.Add(this.dt_Time);
            this.Controls.Add(this.dt_Date);
            this.Controls.Add(this.l_Name);
            this.Name = "DateTimeFieldControl";
            this.Size = new System.Drawing.Size(498, 24);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Whenever the date picker reports a change, this recomputes the time picker's enabled
        /// state from the check box, as the constructor does on first load.
        /// </summary>
        private void dt_Date_ValueChanged(object sender, EventArgs e)
        {
            dt_Time.Enabled = this.dt_Date.Checked;
        }
    }

}
