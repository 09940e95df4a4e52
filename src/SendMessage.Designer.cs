using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    public class SendMessage : Form
    {
        private ConnMgr mConnMgr;
        private PrimaryKey.EOwner mContext;
        private PrimaryKey mContextKey;
        private PrimaryKey mEmployeeKey;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button b_Send;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cb_Address;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_Message;
        private System.Windows.Forms.ComboBox cb_Country;
        private System.Windows.Forms.Label l_Prefix;


        public SendMessage(ConnMgr inConnMgr,
                            PrimaryKey.EOwner inContext,
                            PrimaryKey inContextKey,
                            CLang inLang)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mContext = inContext;
            mContextKey = inContextKey;
            if (mContext == PrimaryKey.EOwner.eEmployee)
                mEmployeeKey = mContextKey;

            inLang = GetLanguage(inLang);
            PrepareDefaultMessage(inLang);

            LoadCountries();
            LoadAddressOptions();
        }

        CLang GetLanguage(CLang inLang)
        {
            if (inLang == null)
                inLang = CLang.Default;
            return inLang;
        }

        /// <summary>
        /// Fills cb_Country with the country codes and shows the default prefix.
        /// </summary>
        void LoadCountries()
        {
            HQ.Data_Access.CountryCode defCountry = HQ.Data_Access.CountryCode.CountryCodes(mConnMgr, false, cb_Country, l_Prefix, null, cb_Address);
            if (defCountry != null)
                l_Prefix.Text = "+" + defCountry.Code;
        }
        void LoadAddressOptions()
        {
            if (mContext == PrimaryKey.EOwner.eSchPolygraph)
                LoadSchPolyNumber(mContextKey);

            if (mEmployeeKey != null) // Employees phone numbers can be defaults
            {
                string qstr = "SELECT PK_Index, Descr, Number, FK_CountryCode FROM phonenums WHERE FK_Employees=@FK_Employees";
                Query query = new Query(mConnMgr, qstr, "phonenums");
                query.AddInputParameter("@FK_Employees", mEmployeeKey);

                System.Data.DataTable dt = query.Run();
                query.Close();
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    HQ.Data_Access.CountryCode country = row.IsNull("FK_CountryCode") ? null : new Data_Access.CountryCode(mConnMgr, new PrimaryKey(row, "FK_CountryCode"));
                    string num = HQ.PhoneNumFilter.Format(row["Number"] as string, country);

                    PhoneNumData data = new PhoneNumData() { Number = num, CountryCode = country };

                    string desc = row["Descr"] as string;
                    string text = string.IsNullOrEmpty(desc) ? num : desc + " - " + num;
                    PKListItem item = new PKListItem(row, text);
                    item.Tag = data;
                    this.cb_Address.Items.Add(item);
                    if ((this.cb_Address.Text == "") && text.Contains("cell"))
                        this.cb_Address.Text = num;
                }
            }
            if (cb_Address.Text == "" && cb_Address.Items.Count > 0)
                this.cb_Address.SelectedIndex = 0;
        }
        void LoadSchPolyNumber(PrimaryKey inSchKey)
        {
            if (inSchKey == null)
                return;

            string qstr = "SELECT PhoneNum, FK_CountryCode FROM sch_polygraph WHERE " + PrimaryKey.WhereClause;
            Query query = new Query(mConnMgr, qstr, "sch_polygraph");
            inSchKey.AddWhereParms(query);

            System.Data.DataTable dt = query.Run();
            query.Close();

            if (dt.Rows.Count > 0
                && !dt.Rows[0].IsNull("PhoneNum")
                && !string.IsNullOrEmpty(dt.Rows[0]["PhoneNum"] as string))
            {
                HQ.Data_Access.CountryCode country = dt.Rows[0].IsNull("FK_CountryCode") ? null : new Data_Access.CountryCode(mConnMgr, new PrimaryKey(dt.Rows[0], "FK_CountryCode"));
                AddPhoneNumber("Schedule Number", HQ.PhoneNumFilter.Format(dt.Rows[0]["PhoneNum"] as string, country), country);
            }
        }
        void AddPhoneNumber(string descr, string phnum, HQ.Data_Access.CountryCode country)
        {
            PKListItem item = new PKListItem(string.IsNullOrEmpty(descr) ? phnum : descr + " - " + phnum);
            PhoneNumData data = new PhoneNumData()
            {
                Number = PhoneNumFilter.Strip(phnum),
                CountryCode = country
            };
            item.Tag = data;
            this.cb_Address.Items.Add(item);
        }

        /// <summary>
        /// Fills in message default. It could be nothing if we don't know anything, or fill 
        /// in something more specific like the scheduled appointment.
        /// </summary>
        void PrepareDefaultMessage(CLang inLang)
        {
            string msg = null;
            switch (mContext)
            {
                case PrimaryKey.EOwner.eTestSeries:
                    msg = GetMessageForTestSeries(mContextKey, inLang);
                    break;
                case PrimaryKey.EOwner.eSchPolygraph:
                    msg = HQ.ActionSys.ActionProcessor.GetMessageForScheduledPoly(mConnMgr, mContextKey, inLang).Item1;
                    break;
            }

            if (string.IsNullOrEmpty(msg))
                msg = "Sample Agency\r\n(555) 555-0100\r\n100 Main St.\r\nAnytown, ST 00000";
            this.t_Message.Text = msg;
        }

        string GetMessageForTestSeries(PrimaryKey inKey, CLang inLang)
        {
            string qstr = "SELECT sch_polygraph.PK_Index AS FK_SchPolygraph, testseries.FK_Employees, PhoneNum, sch_polygraph.FK_CountryCode FROM testseries LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("testseries");
            Query query = new Query(mConnMgr, qstr, "testseries");
            inKey.AddWhereParms(query);

            System.Data.DataTable dt = query.Run();
            query.Close();

            if (dt.Rows.Count == 1)
            {
                if (mEmployeeKey == null && !dt.Rows[0].IsNull("FK_Employees"))
                    mEmployeeKey = new PrimaryKey(dt.Rows[0], "FK_Employees");

                if (!dt.Rows[0].IsNull("FK_SchPolygraph"))
                {
                    if (!dt.Rows[0].IsNull("PhoneNum"))
                    {
                        var country = dt.Rows[0].IsNull("FK_CountryCode") ? null : new Data_Access.CountryCode(mConnMgr, new PrimaryKey(dt.Rows[0], "FK_CountryCode"));
                        AddPhoneNumber("Schedule Number", HQ.PhoneNumFilter.Format(dt.Rows[0]["PhoneNum"] as string, country), country);
                    }
                    PrimaryKey schKey = new PrimaryKey(dt.Rows[0], "FK_SchPolygraph");
                    return HQ.ActionSys.ActionProcessor.GetMessageForScheduledPoly(mConnMgr, schKey, inLang).Item1;
                }
            }
            return "";
        }

        void B_Send_Click(object sender, EventArgs e)
        {
            string target = this.cb_Address.Text;
            if (this.cb_Address.SelectedItem != null)
            {
                PKListItem item = this.cb_Address.SelectedItem as PKListItem;
                if (item != null && item.Tag != null)
                    target = (item.Tag as PhoneNumData).Number;
            }
            target = PhoneNumFilter.Strip(target);

            if (string.IsNullOrEmpty(target))
                return;

            var country = this.cb_Country.SelectedItem as HQ.Data_Access.CountryCode;

            if (!HQ.RalleVia.SMSManager.Send(mConnMgr, null, t_Message.Text, target, country, null))
            {
                MessageBox.Show("Failed to send message", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (mContextKey != null)
                Sales.Notes.CreateNote(mConnMgr, "SMS Sent to " + target + ":\r\n" + t_Message.Text, Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, mContext, mContextKey);
            else if (mEmployeeKey != null)
                Sales.Notes.CreateNote(mConnMgr, "SMS Sent to " + target + ":\r\n" + t_Message.Text, Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eEmployee, mEmployeeKey);

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void cb_Address_SelectedIndexChanged(object sender, EventArgs e)
        {
            PKListItem selected = this.cb_Address.SelectedItem as PKListItem;
            var data = selected?.Tag as PhoneNumData;
            if (data?.CountryCode == null)
                return;
            foreach (Data_Access.CountryCode code in this.cb_Country.Items)
            {
                if (code.Key == data.CountryCode.Key)
                {
                    cb_Country.SelectedItem = code;
                    return;
                }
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendMessage));
            this.b_Send = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cb_Address = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.t_Message = new System.Windows.Forms.TextBox();
            this.cb_Country = new System.Windows.Forms.ComboBox();
            this.l_Prefix = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // b_Send
            // 
            resources.ApplyResources(this.b_Send, "b_Send");
            this.b_Send.Name = "b_Send";
            this.b_Send.UseVisualStyleBackColor = true;
            this.b_Send.Click += new System.EventHandler(this.B_Send_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cb_Address
            // 
            resources.ApplyResources(this.cb_Address, "cb_Address");
            this.cb_Address.FormattingEnabled = true;
            this.cb_Address.Name = "cb_Address";
            this.cb_Address.SelectedIndexChanged += new System.EventHandler(this.cb_Address_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // t_Message
            // 
            this.t_Message.AcceptsReturn = true;
            resources.ApplyResources(this.t_Message, "t_Message");
            this.t_Message.Name = "t_Message";
            // 
            // cb_Country
            // 
            resources.ApplyResources(this.cb_Country, "cb_Country");
            this.cb_Country.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Country.FormattingEnabled = true;
            this.cb_Country.Name = "cb_Country";
            // 
            // l_Prefix
            // 
            resources.ApplyResources(this.l_Prefix, "l_Prefix");
            this.l_Prefix.Name = "l_Prefix";
            // 
            // SendMessage
            // 
            this.AcceptButton = this.b_Send;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.Controls.Add(this.l_Prefix);
            this.Controls.Add(this.cb_Country);
            this.Controls.Add(this.t_Message);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cb_Address);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Send);
            this.Name = "SendMessage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        class PhoneNumData
        {
            public string Number { get; set; }
            public Data_Access.CountryCode CountryCode { get; set; }
        }
    }
}
