/*
 * Modal dialog that asks for two dates, each under its own caption, plus a free comment, and lets
 * the second date be absent. When the first calendar changes, the second is kept from falling
 * before it, and a checkbox switches the second calendar off. Callers read Date1, Date2, NoDate2
 * and Comments after OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
    public class GetTwoDates : Form
    {
        private Label l_Descr;
        private Button b_Select;
        private Button b_Cancel;
        private MonthCalendar mc_Date1;
        private Label l_Title1;
        private Label l_Title2;
        private MonthCalendar mc_Date2;
        private TextBox tb_Comments;
        private Label label1;
        private CheckBox c_NoDate;
        private Container components = null;

        /// <summary>
        /// A null inDate2 starts the second calendar on inDate1, checks and shows the no-date box
        /// and disables the calendar; otherwise the box's visibility is left to the resources.
        /// </summary>
        public GetTwoDates (string inMessage,
                            string inTitle1,
                            DateTime inDate1,
                            string inTitle2,
                            DateTime? inDate2,
                            string inComments = null)
        {
            InitializeComponent();

            l_Descr.Text = inMessage;
            l_Title1.Text = inTitle1;
            mc_Date1.SelectionStart = inDate1;
            mc_Date1.SelectionEnd = inDate1;
            l_Title2.Text = inTitle2;
            if (inDate2 != null)
            {
                mc_Date2.SelectionStart = inDate2.Value;
                mc_Date2.SelectionEnd = inDate2.Value;
            }
            else
            {
                mc_Date2.SelectionStart = inDate1;
                mc_Date2.SelectionEnd = inDate1;
                c_NoDate.Checked = true;
                c_NoDate.Visible = true;
                mc_Date2.Enabled = false;
            }
            if (inComments != null)
            {
                tb_Comments.Text = inComments;
            }
        }

        public DateTime Date1
        {
            get { return mc_Date1.SelectionStart; }
        }

        /// <summary>
        /// Still returns the calendar's selection when NoDate2 is true, so check NoDate2 first.
        /// </summary>
        public DateTime Date2
        {
            get { return mc_Date2.SelectionStart; }
        }

        public bool NoDate2
        {
            get
            {
                return c_NoDate.Checked;
            }
        }

        public string Comments
        {
            get { return tb_Comments.Text; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GetTwoDates));
            l_Descr = new Label();
            mc_Date1 = new MonthCalendar();
            b_Select = new Button();
            b_Cancel = new Button();
            l_Title1 = new Label();
            l_Title2 = new Label();
            mc_Date2 = new MonthCalendar();
            tb_Comments = new TextBox();
            label1 = new Label();
            c_NoDate = new CheckBox();
            SuspendLayout();
            resources.ApplyResources(l_Descr, "l_Descr");
            l_Descr.Name = "l_Descr";
            resources.ApplyResources(mc_Date1, "mc_Date1");
            mc_Date1.Name = "mc_Date1";
            mc_Date1.DateChanged += new DateRangeEventHandler(mc_Date1_DateChanged);
            resources.ApplyResources(b_Select, "b_Select");
            b_Select.Name = "b_Select";
            b_Select.Click += new EventHandler(b_Select_Click);
            b_Cancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.Name = "b_Cancel";
            resources.ApplyResources(l_Title1, "l_Title1");
            l_Title1.Name = "l_Title1";
            resources.ApplyResources(l_Title2, "l_Title2");
            l_Title2.Name = "l_Title2";
            resources.ApplyResources(mc_Date2, "mc_Date2");
            mc_Date2.Name = "mc_Date2";
            resources.ApplyResources(tb_Comments, "tb_Comments");
            tb_Comments.Name = "tb_Comments";
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            resources.ApplyResources(c_NoDate, "c_NoDate");
            c_NoDate.Name = "c_NoDate";
            c_NoDate.UseVisualStyleBackColor = true;
            c_NoDate.CheckedChanged += new EventHandler(c_NoDate_CheckedChanged);
            AcceptButton = b_Select;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(c_NoDate);
            Controls.Add(label1);
            Controls.Add(tb_Comments);
            Controls.Add(l_Title2);
            Controls.Add(mc_Date2);
            Controls.Add(l_Title1);
            Controls.Add(b_Cancel);
            Controls.Add(b_Select);
            Controls.Add(mc_Date1);
            Controls.Add(l_Descr);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "GetTwoDates";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// No checks are run, since each calendar always holds a selection.
        /// </summary>
        private void b_Select_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Pushes the second date forward to match the first, e.g. if the first moves to the 10th
        /// while the second is on the 5th, both end on the 10th. This runs even while the second
        /// calendar is disabled. Changing the second calendar itself is not constrained here.
        /// </summary>
        private void mc_Date1_DateChanged(object sender, DateRangeEventArgs e)
        {
            if (mc_Date1.SelectionStart > mc_Date2.SelectionStart)
            {
                mc_Date2.SelectionStart = mc_Date1.SelectionStart;
            }
        }

        /// <summary>
        /// The second calendar can be used only while a second date is wanted.
        /// </summary>
        private void c_NoDate_CheckedChanged(object sender, EventArgs e)
        {
            mc_Date2.Enabled = !c_NoDate.Checked;
        }
    }
}
