/*
 * A modal dialog that asks which contract type to create and whether to base it on one of the
 * client's existing contracts of that type. Each radio button carries a numeric tag;
 * SetupRadioButtons turns the tag into a contract-type value and label text, and ContractType
 * reads that value back from the checked button. With a connection and client key, LoadContracts
 * fills the based-on list with the client's contracts of the selected type, and it runs again when
 * a radio button wired to the shared handler changes. Callers read ContractType, IsBasedOn and
 * BasedOn after an OK result.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using static HQ.Contract;
using System.Linq;

namespace HQ
{
    public class NewContractType : Form
    {
        private ConnMgr mConnMgr;
        private PrimaryKey mClientKey;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rb_Type0;
        private System.Windows.Forms.RadioButton rb_Type1;
        private System.Windows.Forms.RadioButton rb_Type2;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Create;
        private RadioButton rb_Type3;
        private RadioButton rb_Type254;
        private RadioButton rb_Type100;
        private CheckBox c_BasedOn;
        private ComboBox cb_BasedOn;
        private RadioButton rb_Type200;

        /// <summary>
        /// Without a connection, the based-on controls are hidden, and the radio handler then never
        /// queries.
        /// </summary>
        public NewContractType()
        {
            InitializeComponent();
            SetupRadioButtons();

            c_BasedOn.Visible = false;
            cb_BasedOn.Visible = false;
        }

        /// <summary>
        /// The fields must be set before LoadContracts, which returns early while mConnMgr is null.
        /// </summary>
        public NewContractType(ConnMgr inConnMgr, PrimaryKey inClientKey)
        {
            InitializeComponent();
            SetupRadioButtons();

            mConnMgr = inConnMgr;
            mClientKey = inClientKey;

            LoadContracts();
        }

        private void SetupRadioButtons()
        {
            foreach (RadioButton r in Controls.OfType<RadioButton>())
            {
                Control c = (Control)r;
                EContractType typ = (EContractType)(int.Parse(((string)c.Tag)));
                c.Text = Contract.ContractType(typ);
                c.Tag = typ;
            }
        }

        private void LoadContracts()
        {
            if (mConnMgr == null)
                return;

            string lQueryString = "SELECT PK_Index, Name, StartDate, EndDate, Status FROM contracts WHERE FK_Clients=@FK_Clients AND ContractType=@ContractType";

            Query lQuery = new Query(mConnMgr, lQueryString, "contracts", false);

            lQuery.AddInputParameter("@FK_Clients", mClientKey);
            // The query takes the type of the checked button. rb_Type1 starts checked, so the
            // first load uses type 1.
            lQuery.AddInputParameter("@ContractType", (int)ContractType);
            DataTable lTable = lQuery.Run();

            lQuery.Close();

            // With no matching contracts, the checkbox is cleared so that IsBasedOn cannot report
            // true.
            bool found = lTable.Rows.Count > 0;

            c_BasedOn.Enabled = found;
            if (!found)
                c_BasedOn.Checked = false;

            cb_BasedOn.Enabled = found && c_BasedOn.Checked;

            cb_BasedOn.ValueMember = "PK_Index";
            cb_BasedOn.DisplayMember = "Name";
            // The binding members are set before the data source so the bound list shows names and
            // yields primary keys.
            cb_BasedOn.DataSource = lTable;
        }

        /// <summary>
        /// Both the checkbox and a selected row are needed. An empty list leaves SelectedValue
        /// null.
        /// </summary>
        public bool IsBasedOn { get { return c_BasedOn.Checked && cb_BasedOn.SelectedValue != null; } }

        /// <summary>
        /// The result is null whenever IsBasedOn is false.
        /// </summary>
        public PrimaryKey BasedOn { get { return IsBasedOn ? new PrimaryKey(cb_BasedOn.SelectedValue, PrimaryKey.EOwner.eUnknown) : null; } }

        public EContractType ContractType
        {
            get
            {
                // All the radio buttons sit directly on the form, so at most one of them is
                // checked.
                RadioButton c = Controls.OfType<RadioButton>().FirstOrDefault(r => r.Checked);
                if (c != null)
                    return (EContractType)c.Tag;

                return EContractType.eUnknown;
            }
        }

        private void b_Create_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void c_BasedOn_CheckedChanged(object sender, EventArgs e)
        {
            cb_BasedOn.Enabled = c_BasedOn.Checked;
        }

        /// <summary>
        /// CheckedChanged fires on both the button that loses its check and the one that gains it,
        /// so one switch can reload twice.
        /// </summary>
        private void rb_Type0_CheckedChanged(object sender, EventArgs e)
        {
            if (c_BasedOn.Visible)
                LoadContracts();
        }
        #region NoClass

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewContractType));
            this.label1 = new System.Windows.Forms.Label();
            this.rb_Type0 = new System.Windows.Forms.RadioButton();
            this.rb_Type1 = new System.Windows.Forms.RadioButton();
            this.rb_Type2 = new System.Windows.Forms.RadioButton();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Create = new System.Windows.Forms.Button();
            this.rb_Type3 = new System.Windows.Forms.RadioButton();
            this.rb_Type254 = new System.Windows.Forms.RadioButton();
            this.rb_Type100 = new System.Windows.Forms.RadioButton();
            this.c_BasedOn = new System.Windows.Forms.CheckBox();
            this.cb_BasedOn = new System.Windows.Forms.ComboBox();
            this.rb_Type200 = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // rb_Type0
            // 
            resources.ApplyResources(this.rb_Type0, "rb_Type0");
            this.rb_Type0.Name = "rb_Type0";
            this.rb_Type0.Tag = "0";
            this.rb_Type0.UseVisualStyleBackColor = true;
            this.rb_Type0.CheckedChanged += new System.EventHandler(this.rb_Type0_CheckedChanged);
            // 
            // rb_Type1
            // 
            resources.ApplyResources(this.rb_Type1, "rb_Type1");
            this.rb_Type1.Checked = true;
            this.rb_Type1.Name = "rb_Type1";
            this.rb_Type1.TabStop = true;
            this.rb_Type1.Tag = "1";
            this.rb_Type1.UseVisualStyleBackColor = true;
            this.rb_Type1.CheckedChanged += new System.EventHandler(this.rb_Type0_CheckedChanged);
            // 
            // rb_Type2
            // 
            resources.ApplyResources(this.rb_Type2, "rb_Type2");
            this.rb_Type2.Name = "rb_Type2";
            this.rb_Type2.Tag = "2";
            this.rb_Type2.UseVisualStyleBackColor = true;
            this.rb_Type2.CheckedChanged += new System.EventHandler(this.rb_Type0_CheckedChanged);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_Create
            // 
            resources.ApplyResources(this.b_Create, "b_Create");
            this.b_Create.Name = "b_Create";
            this.b_Create.UseVisualStyleBackColor = true;
            this.b_Create.Click += new System.EventHandler(this.b_Create_Click);
            // 
            // rb_Type3
            // 
            resources.ApplyResources(this.rb_Type3, "rb_Type3");
            this.rb_Type3.Name = "rb_Type3";
            this.rb_Type3.Tag = "3";
            this.rb_Type3.UseVisualStyleBackColor = true;
            this.rb_Type3.CheckedChanged += new System.EventHandler(this.rb_Type0_CheckedChanged);
            // 
            // rb_Type254
            // 
            resources.ApplyResources(this.rb_Type254, "rb_Type254");
            this.rb_Type254.Name = "rb_Type254";
            this.rb_Type254.Tag = "254";
            this.rb_Type254.UseVisualStyleBackColor = true;
            this.rb_Type254.CheckedChanged += new System.EventHandler(this.rb_Type0_CheckedChanged);
            // 
            // rb_Type100
            // 
            resources.ApplyResources(this.rb_Type100, "rb_Type100");
            this.rb_Type100.Name = "rb_Type100";
            this.rb_Type100.Tag = "100";
            this.rb_Type100.UseVisualStyleBackColor = true;
            this.rb_Type100.CheckedChanged += new System.EventHandler(this.rb_Type0_CheckedChanged);
            // 
            // c_BasedOn
            // 
            resources.ApplyResources(this.c_BasedOn, "c_BasedOn");
            this.c_BasedOn.Name = "c_BasedOn";
            this.c_BasedOn.UseVisualStyleBackColor = true;
            this.c_BasedOn.CheckedChanged += new System.EventHandler(this.c_BasedOn_CheckedChanged);
            // 
            // cb_BasedOn
            // 
            this.cb_BasedOn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_BasedOn, "cb_BasedOn");
            this.cb_BasedOn.FormattingEnabled = true;
            this.cb_BasedOn.Name = "cb_BasedOn";
            // 
            // rb_Type200
            // 
            resources.ApplyResources(this.rb_Type200, "rb_Type200");
            this.rb_Type200.Name = "rb_Type200";
            this.rb_Type200.Tag = "200";
            this.rb_Type200.UseVisualStyleBackColor = true;
            // 
            // NewContractType
            // 
            this.AcceptButton = this.b_Create;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.rb_Type200);
            this.Controls.Add(this.cb_BasedOn);
            this.Controls.Add(this.c_BasedOn);
            this.Controls.Add(this.rb_Type100);
            this.Controls.Add(this.rb_Type254);
            this.Controls.Add(this.rb_Type3);
            this.Controls.Add(this.b_Create);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.rb_Type2);
            this.Controls.Add(this.rb_Type1);
            this.Controls.Add(this.rb_Type0);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "NewContractType";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
