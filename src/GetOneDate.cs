/*
 * Modal dialog that asks for one date, an optional time of day, and optionally lets the user say
 * there is no date or no time. Each constructor sets the mode: whether the no-date checkbox is
 * shown, whether the time box and no-time checkbox are used, and the starting values. After
 * ShowDialog returns OK, callers read Date or GetDate and Time or GetTime. These properties are
 * recomputed from the controls on every read, so the time text is parsed each time. The select
 * handler reads the same properties first, so a bad time entry shows an error and keeps the dialog
 * open instead of closing it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
    public class GetOneDate : Form
    {
        /// <summary>
        /// Set only by the constructors; when false, Date ignores the time text and the select
        /// handler does not check it.
        /// </summary>
        private bool mUseTime = false;
        private Label l_Descr;
        private MonthCalendar mc_Date;
        private Button b_Select;
        private Button b_Cancel;
        private CheckBox c_NoDate;
        private MaskedTextBox t_Time;
        private Label label1;
        private CheckBox c_NoTime;
        private Container components = null;

        /// <summary>
        /// Date only: the no-date checkbox is hidden and stays unchecked, so GetDate never returns
        /// null, and mUseTime stays false, so Date is midnight of the chosen day.
        /// </summary>
        public GetOneDate (string inMessage,
                           DateTime inDate)
        {
            InitializeComponent();
            l_Descr.Text = inMessage;
            c_NoDate.Visible = false;
            mc_Date.SelectionStart = inDate;
            mc_Date.SelectionEnd = inDate;
        }

        /// <summary>
        /// With inUseTime, the time box starts at inDate's hour and minute, e.g. 14:05 gives
        /// "14:05"; the no-time checkbox is hidden and unchecked, so a time is always read.
        /// </summary>
        public GetOneDate (string inMessage,
                           DateTime inDate,
                           bool inUseTime)
        {
            InitializeComponent();
            l_Descr.Text = inMessage;
            c_NoDate.Visible = false;
            mc_Date.SelectionStart = inDate;
            mc_Date.SelectionEnd = inDate;
            mUseTime = inUseTime;
            t_Time.Enabled = mUseTime;
            t_Time.Visible = mUseTime;
            c_NoTime.Enabled = false;
            c_NoTime.Visible = false;
            if (mUseTime)
            {
                t_Time.Text = inDate.ToString("HH:mm");
            }
        }

        /// <summary>
        /// A null inDate checks the no-date box and leaves the calendar on its default selection;
        /// mUseTime stays false.
        /// </summary>
        public GetOneDate (string inMessage,
                           DateTime? inDate)
        {
            InitializeComponent();
            l_Descr.Text = inMessage;
            c_NoDate.Visible = true;
            if (inDate == null)
            {
                c_NoDate.Checked = true;
            }
            else
            {
                mc_Date.SelectionStart = inDate.Value;
                mc_Date.SelectionEnd = inDate.Value;
            }
        }

        /// <summary>
        /// When inDate is null, the time text is left as InitializeComponent set it.
        /// </summary>
        public GetOneDate (string inMessage,
                           DateTime? inDate,
                           bool inUseTime)
        {
            InitializeComponent();
            l_Descr.Text = inMessage;
            mUseTime = inUseTime;
            t_Time.Enabled = mUseTime;
            t_Time.Visible = mUseTime;
            c_NoTime.Enabled = mUseTime;
            c_NoTime.Visible = mUseTime;
            c_NoDate.Visible = true;
            if (inDate == null)
            {
                c_NoDate.Checked = true;
            }
            else
            {
                mc_Date.SelectionStart = inDate.Value;
                mc_Date.SelectionEnd = inDate.Value;
                t_Time.Text = inDate.Value.ToString("HH:mm");
            }
        }

        /// <summary>
        /// The time is passed separately; a null inTime checks no-time, which also disables the
        /// time box through c_NoTime_CheckedChanged.
        /// </summary>
        public GetOneDate (string inMessage,
                           DateTime? inDate,
                           TimeSpan? inTime)
        {
            InitializeComponent();
            l_Descr.Text = inMessage;
            mUseTime = true;
            t_Time.Enabled = mUseTime;
            t_Time.Visible = mUseTime;
            c_NoTime.Enabled = mUseTime;
            c_NoTime.Visible = mUseTime;
            c_NoDate.Visible = true;
            if (inDate == null)
            {
                c_NoDate.Checked = true;
            }
            else
            {
                mc_Date.SelectionStart = inDate.Value;
                mc_Date.SelectionEnd = inDate.Value;
            }

            if (inTime == null)
            {
                c_NoTime.Checked = true;
            }
            else
            {
                // Adding the span to today's midnight lets it be formatted as a clock time: 9 h 15
                // min gives "09:15", and 25 h wraps to "01:00".
                t_Time.Text = (DateTime.Today + inTime.Value).ToString("HH:mm");
            }
        }

        /// <summary>
        /// The calendar selection is cut to midnight, then the parsed time is added when time is in
        /// use and not switched off; e.g. time text "14:30" adds 14 h 30 min. It throws if that
        /// text does not parse. It ignores c_NoDate, so use GetDate to get the nullable form.
        /// </summary>
        public DateTime Date
        {
            get
            {
                DateTime rValue = mc_Date.SelectionStart;
                rValue = rValue.Date;
                if ((mUseTime) &&
                    (!c_NoTime.Checked))
                {
                    rValue += Time;
                }
                return rValue;
            }
        }

        public DateTime? GetDate
        {
            get
            {
                return c_NoDate.Checked ? null : Date;
            }
        }

        /// <summary>
        /// TimeSpan.Parse of the box text, which throws on text it cannot read.
        /// </summary>
        public TimeSpan Time
        {
            get
            {
                return TimeSpan.Parse(t_Time.Text);
            }
        }

        public TimeSpan? GetTime
        {
            get
            {
                return c_NoTime.Checked ? null : Time;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// With ControlBox off, the dialog closes only through its buttons: Enter runs
        /// b_Select_Click, and Escape closes with Cancel without reading any value.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GetOneDate));
            l_Descr = new Label();
            mc_Date = new MonthCalendar();
            b_Select = new Button();
            b_Cancel = new Button();
            c_NoDate = new CheckBox();
            t_Time = new MaskedTextBox();
            label1 = new Label();
            c_NoTime = new CheckBox();
            SuspendLayout();
            resources.ApplyResources(l_Descr, "l_Descr");
            l_Descr.Name = "l_Descr";
            resources.ApplyResources(mc_Date, "mc_Date");
            mc_Date.Name = "mc_Date";
            mc_Date.DateSelected += new DateRangeEventHandler(mc_Date_DateSelected);
            resources.ApplyResources(b_Select, "b_Select");
            b_Select.Name = "b_Select";
            b_Select.Click += new EventHandler(b_Select_Click);
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            resources.ApplyResources(c_NoDate, "c_NoDate");
            c_NoDate.Name = "c_NoDate";
            c_NoDate.UseVisualStyleBackColor = true;
            resources.ApplyResources(t_Time, "t_Time");
            t_Time.Name = "t_Time";
            t_Time.ValidatingType = typeof(DateTime);
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            resources.ApplyResources(c_NoTime, "c_NoTime");
            c_NoTime.Name = "c_NoTime";
            c_NoTime.UseVisualStyleBackColor = true;
            c_NoTime.CheckedChanged += new EventHandler(c_NoTime_CheckedChanged);
            AcceptButton = b_Select;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(c_NoTime);
            Controls.Add(label1);
            Controls.Add(t_Time);
            Controls.Add(c_NoDate);
            Controls.Add(b_Cancel);
            Controls.Add(b_Select);
            Controls.Add(mc_Date);
            Controls.Add(l_Descr);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "GetOneDate";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Date and Time are read only to trigger their parse exceptions. On failure the message
        /// box appears and DialogResult is not set, so the dialog stays open for correction.
        /// </summary>
        private void b_Select_Click(object sender, EventArgs e)
        {
            try
            {
                if (!c_NoDate.Checked)
                {
                    DateTime temp = Date;
                }
                if ((mUseTime) &&
                    (!c_NoTime.Checked))
                {
                    TimeSpan temp = Time;
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception x)
            {
                MessageBox.Show(this, "An error has occurred. Please check your date/time entries.\r\n" + x.Message, "Error");
            }
        }

        /// <summary>
        /// Picking a date on the calendar clears the no-date choice.
        /// </summary>
        private void mc_Date_DateSelected(object sender, DateRangeEventArgs e)
        {
            c_NoDate.Checked = false;
        }

        private void c_NoTime_CheckedChanged(object sender, EventArgs e)
        {
            t_Time.Enabled = !c_NoTime.Checked;
        }
    }
}
