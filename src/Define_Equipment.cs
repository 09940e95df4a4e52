/*
 * Defines or edits one equipment item. The caller builds the dialog either empty or pre-filled,
 * shows it, and on OK reads the entered values back through the read-only properties. The numeric
 * text boxes are parsed only when their property is read, and a failed parse gives 0 or null
 * rather than throwing. Choosing a base type sets the serial-number checkbox to that type's
 * default and leaves it editable and visible only for the general type.
 */
using System.Data;
using System.Data.SqlClient;
using System;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Summary description for Define_Equipment.
    /// </summary>
    public class Define_Equipment : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tb_Descr;
        private System.Windows.Forms.ComboBox cb_BaseType;
        private System.Windows.Forms.CheckBox cb_SNRequired;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.TextBox tb_ROLevel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tb_ROQty;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox c_Deprecated;
        private System.Windows.Forms.CheckBox c_Disposable;
        private TextBox t_Cost;
        private Label label5;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public Define_Equipment()
        {
            InitializeComponent();

            // Both reorder boxes get a DigitFilter; the form does not store the filter objects.
            new DigitFilter(tb_ROLevel);
            new DigitFilter(tb_ROQty);
            // The combo item order is taken to match the EBaseTypes values. Setting SelectedIndex
            // runs cb_BaseType_SelectedIndexChanged, which sets the serial-number checkbox to
            // match.
            cb_BaseType.SelectedIndex = (int)Equipment.EBaseTypes.eGeneral;
        }

        public Define_Equipment(string inDescr, int inBaseType, bool inReqSNs, int inROLevel, int inROQty, bool inDeprecated, bool inDisposable, decimal? inCost)
        {
            InitializeComponent();
            new DigitFilter(tb_ROLevel);
            new DigitFilter(tb_ROQty);
            tb_Descr.Text = inDescr;
            tb_ROLevel.Text = inROLevel.ToString();
            tb_ROQty.Text = inROQty.ToString();
            // A null inCost turns into an empty string here, which the Cost property later reads
            // back as null.
            t_Cost.Text = inCost.ToString();
            // Base type is set before cb_SNRequired.Checked because the change handler resets the
            // checkbox to the type's default. Setting the checkbox afterwards lets the stored
            // value win.
            cb_BaseType.SelectedIndex = inBaseType;
            cb_SNRequired.Checked = inReqSNs;
            c_Deprecated.Checked = inDeprecated;
            c_Disposable.Checked = inDisposable;
        }
        public string Descr { get { return tb_Descr.Text; } }
        /// <summary>
        /// Index of the chosen combo item, which the change handler treats as an EBaseTypes value.
        /// </summary>
        public int BaseType { get { return cb_BaseType.SelectedIndex; } }
        public bool RequireSN { get { return cb_SNRequired.Checked; } }
        /// <summary>
        /// Any text that does not parse as an int, such as an empty box, reads as 0.
        /// </summary>
        public int ROLevel
        {
            get
            {
                try
                {
                    return Int32.Parse(tb_ROLevel.Text);
                }
                catch
                {
                    return 0;
                }
            }
        }
        public int ROQty
        {
            get
            {
                try
                {
                    return Int32.Parse(tb_ROQty.Text);
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns null when the box is empty or cannot be parsed as a decimal, so a blank cost
        /// stays distinct from zero.
        /// </summary>
        public decimal? Cost
        {
            get
            {
                try
                {
                    return Decimal.Parse(t_Cost.Text);
                }
                catch
                {
                    return null;
                }
            }
        }

        public bool Deprecated { get { return c_Deprecated.Checked; } }
        public bool Disposable { get { return c_Disposable.Checked; } }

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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_Equipment));
            this.label1 = new System.Windows.Forms.Label();
            this.tb_Descr = new System.Windows.Forms.TextBox();
            this.cb_BaseType = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cb_SNRequired = new System.Windows.Forms.CheckBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.tb_ROLevel = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_ROQty = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.c_Deprecated = new System.Windows.Forms.CheckBox();
            this.c_Disposable = new System.Windows.Forms.CheckBox();
            this.t_Cost = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tb_Descr
            // 
            resources.ApplyResources(this.tb_Descr, "tb_Descr");
            this.tb_Descr.Name = "tb_Descr";
            // 
            // cb_BaseType
            // 
            resources.ApplyResources(this.cb_BaseType, "cb_BaseType");
            this.cb_BaseType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_BaseType.Items.AddRange(new object[] {
            resources.GetString("cb_BaseType.Items"),
            resources.GetString("cb_BaseType.Items1"),
            resources.GetString("cb_BaseType.Items2"),
            resources.GetString("cb_BaseType.Items3"),
            resources.GetString("cb_BaseType.Items4"),
            resources.GetString("cb_BaseType.Items5"),
            resources.GetString("cb_BaseType.Items6")});
            this.cb_BaseType.Name = "cb_BaseType";
            this.cb_BaseType.SelectedIndexChanged += new System.EventHandler(this.cb_BaseType_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cb_SNRequired
            // 
            resources.ApplyResources(this.cb_SNRequired, "cb_SNRequired");
            this.cb_SNRequired.Name = "cb_SNRequired";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_Save.Name = "b_Save";
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // tb_ROLevel
            // 
            resources.ApplyResources(this.tb_ROLevel, "tb_ROLevel");
            this.tb_ROLevel.Name = "tb_ROLevel";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tb_ROQty
            // 
            resources.ApplyResources(this.tb_ROQty, "tb_ROQty");
            this.tb_ROQty.Name = "tb_ROQty";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // c_Deprecated
            // 
            resources.ApplyResources(this.c_Deprecated, "c_Deprecated");
            this.c_Deprecated.Name = "c_Deprecated";
            this.c_Deprecated.UseVisualStyleBackColor = true;
            // 
            // c_Disposable
            // 
            resources.ApplyResources(this.c_Disposable, "c_Disposable");
            this.c_Disposable.Name = "c_Disposable";
            this.c_Disposable.UseVisualStyleBackColor = true;
            // 
            // t_Cost
            // 
            resources.ApplyResources(this.t_Cost, "t_Cost");
            this.t_Cost.Name = "t_Cost";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // Define_Equipment
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.t_Cost);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.c_Disposable);
            this.Controls.Add(this.c_Deprecated);
            this.Controls.Add(this.tb_ROQty);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tb_ROLevel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.cb_SNRequired);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cb_BaseType);
            this.Controls.Add(this.tb_Descr);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Define_Equipment";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Both constructors trigger this when they set SelectedIndex, as well as any user choice.
        /// </summary>
        private void cb_BaseType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            bool reqSN = false;

            switch ((Equipment.EBaseTypes)cb_BaseType.SelectedIndex)
            {
                case Equipment.EBaseTypes.eGeneral:
                    reqSN = false;
                    break;
                case Equipment.EBaseTypes.eCellPhone:
                    reqSN = true;
                    break;
                case Equipment.EBaseTypes.eRadio:
                    reqSN = true;
                    break;
                case Equipment.EBaseTypes.eFirearm:
                    reqSN = true;
                    break;
                case Equipment.EBaseTypes.eVehicle:
                    reqSN = true;
                    break;
                case Equipment.EBaseTypes.eUniform:
                    reqSN = false;
                    break;
                case Equipment.EBaseTypes.eBadgeMedia:
                    reqSN = true;
                    break;
            }
            // For every type other than general, the default chosen above is final for the user,
            // because the checkbox is then disabled and hidden.
            cb_SNRequired.Checked = reqSN;
            cb_SNRequired.Enabled = (Equipment.EBaseTypes)cb_BaseType.SelectedIndex == Equipment.EBaseTypes.eGeneral;

            cb_SNRequired.Visible = cb_BaseType.SelectedIndex == (int)Equipment.EBaseTypes.eGeneral;
        }
    }
}
