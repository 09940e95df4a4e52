/*
 * Modal dialog for editing a name as four parts (first, middle, last, suffix), plus static helpers
 * that pack the parts into one "SSN:"-prefixed shorthand string and unpack it again. In that
 * string a space separates the parts and spaces inside a part are stored as tabs. EncodedName
 * re-encodes the boxes' current text once the dialog closes with OK.
 */
using System;

namespace HQ
{
    public class EditName : System.Windows.Forms.Form
    {
        /// <summary>
        /// Spaces inside one part become this character when encoded, so a part like "Mary Ann"
        /// survives the split on kInterNameSep.
        /// </summary>
        const char kIntraNameSep = '\t';
        const char kInterNameSep = ' ';

        private System.ComponentModel.IContainer? components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_FName;
        private System.Windows.Forms.TextBox t_MName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_LName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox t_Suffix;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;

        /// <summary>
        /// Needs the text boxes, so it must follow InitializeComponent; one NameFilter is created
        /// per box and no reference to it is kept here.
        /// </summary>
        private void Setup()
        {
            new NameFilter(t_FName);
            new NameFilter(t_MName);
            new NameFilter(t_LName);
            new NameFilter(t_Suffix);
        }

        public EditName()
            : base()
        {
            InitializeComponent();
            Setup();
        }

        public EditName(string inName)
            : base()
        {
            InitializeComponent();
            Setup();
            // If inName is null or DecodeName rejects it, the boxes stay empty.
            if (inName != null)
            {   //  decode a name from its shorthand string
                string? fname = null;
                string? mname = null;
                string? lname = null;
                string? suffix = null;
                if (DecodeName(inName, ref fname, ref mname, ref lname, ref suffix))
                {
                    t_FName.Text = fname;
                    t_MName.Text = mname;
                    t_LName.Text = lname;
                    t_Suffix.Text = suffix;
                }
            }
        }

        public EditName(string inFirstName, string inMiddleName, string inLastName, string inSuffix)
            : base()
        {
            InitializeComponent();
            Setup();

            t_FName.Text = inFirstName;
            t_MName.Text = inMiddleName;
            t_LName.Text = inLastName;
            t_Suffix.Text = inSuffix;
        }

        /// <summary>
        /// Reads the boxes on every call, so it reflects edits made in the dialog; empty boxes
        /// encode as empty parts.
        /// </summary>
        public string EncodedName
        {
            get { return EncodeName(t_FName.Text, t_MName.Text, t_LName.Text, t_Suffix.Text); }
        }

        /// <summary>
        /// Callers tell Save from Cancel by DialogResult; the Cancel button gets
        /// DialogResult.Cancel from the designer.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Trims, then turns inner spaces into tabs; an empty part yields a single space.
        /// </summary>
        static private string EncodePartialName(string inName)
        {
            string name = inName.Trim();
            name = name.Replace(kInterNameSep, kIntraNameSep);
            return name.Length > 0 ? name : " ";
        }

        /// <summary>
        /// Reverses the tab encoding after trimming, which also strips outer tabs; an empty part
        /// yields null.
        /// </summary>
        static private string? DecodePartialName(string inName)
        {
            string name = inName.Trim();
            name = name.Replace(kIntraNameSep, kInterNameSep);
            return name.Length > 0 ? name : null;
        }

        /// <summary>
        /// Null parts become empty strings. Example: "Mary Ann", null, "Smith", null gives
        /// "SSN:Mary\tAnn  Smith ", with a tab inside the first part, two spaces around the empty
        /// middle part and a trailing space for the empty suffix.
        /// </summary>
        static public string EncodeName(string? inFName, string? inMName, string? inLName, string? inSuffix)
        {
            inFName = inFName?.Trim().Replace(kInterNameSep, kIntraNameSep) ?? "";
            inMName = inMName?.Trim().Replace(kInterNameSep, kIntraNameSep) ?? "";
            inLName = inLName?.Trim().Replace(kInterNameSep, kIntraNameSep) ?? "";
            inSuffix = inSuffix?.Trim().Replace(kInterNameSep, kIntraNameSep) ?? "";
            string shorthand = @"SSN:{0} {1} {2} {3}";

            return string.Format(shorthand, inFName, inMName, inLName, inSuffix);
        }

        /// <summary>
        /// Returns false, leaving the outputs untouched, unless the prefix is present and splitting
        /// on spaces gives exactly four parts. The example from EncodeName splits into "Mary\tAnn",
        /// "", "Smith", "" and decodes to "Mary Ann", null, "Smith", null.
        /// </summary>
        static public bool DecodeName(string inName, ref string? outFName, ref string? outMName, ref string? outLName, ref string? outSuffix)
        {
            if (!inName.StartsWith("SSN:"))
                return false;
            inName = inName.Substring(4);
            char[] splitter = new char[] { kInterNameSep };
            string[] parts = inName.Split(splitter);
            if (parts.Length != 4)
                return false;
            outFName = DecodePartialName(parts[0]);
            outMName = DecodePartialName(parts[1]);
            outLName = DecodePartialName(parts[2]);
            outSuffix = DecodePartialName(parts[3]);

            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose, not on the finalizer path.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditName));
            this.label1 = new System.Windows.Forms.Label();
            this.t_FName = new System.Windows.Forms.TextBox();
            this.t_MName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.t_LName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.t_Suffix = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_FName
            // 
            resources.ApplyResources(this.t_FName, "t_FName");
            this.t_FName.Name = "t_FName";
            // 
            // t_MName
            // 
            resources.ApplyResources(this.t_MName, "t_MName");
            this.t_MName.Name = "t_MName";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // t_LName
            // 
            resources.ApplyResources(this.t_LName, "t_LName");
            this.t_LName.Name = "t_LName";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // t_Suffix
            // 
            resources.ApplyResources(this.t_Suffix, "t_Suffix");
            this.t_Suffix.Name = "t_Suffix";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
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
            // EditName
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.t_Suffix);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.t_LName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.t_MName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.t_FName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditName";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
