/*
 * Builds a bordered options row for one sign-in sheet. The keyed constructor fills contract, site
 * and post labels from names and keys passed in. The parameterless one hides those labels and puts
 * a gray placeholder text box over the contract label, where the user can type a generic timesheet
 * name. A print check box turns the header combo and the quantity spinner on or off. Callers fill
 * the header list with AddHeader and then read every choice back through the properties.
 */
namespace HQ
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    
    public class SignInSheetOptions : System.Windows.Forms.UserControl
    {
        // Fields
        private PrimaryKey mDivisionKey;
        private PrimaryKey mClientKey;
        private PrimaryKey mContractKey;
        private PrimaryKey mSiteKey;
        private PrimaryKey mPostKey;
        private TextBox mCustomName;
        /// <summary>
        /// Becomes true once the box's text changes outside the two placeholder handlers. Those
        /// handlers reset it after their own edits, so their programmatic text never counts as user
        /// input.
        /// </summary>
        private bool mUseCustomName;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label l_Contract;
        private System.Windows.Forms.NumericUpDown t_Qty;
        private System.Windows.Forms.Label l_Site;
        private System.Windows.Forms.Label l_Post;
        private System.Windows.Forms.CheckBox c_Print;
        private System.Windows.Forms.ComboBox cb_Header;

        // Constructors
        public SignInSheetOptions()
        {
            this.InitializeComponent();
            // Default to generic timesheet style
            this.l_Contract.Text = "Generic timesheet";
            this.l_Contract.Visible = false;
            this.l_Post.Visible = false;
            this.l_Site.Visible = false;
            
            // Create editable name box
            this.mCustomName = new TextBox();
            this.mCustomName.Location = this.l_Contract.Location;
            this.mCustomName.Size = this.l_Contract.Size;
            this.mCustomName.Visible = true;
            this.mCustomName.Enabled = true;
            // Set before the TextChanged handler is attached, so the placeholder does not mark the
            // name as custom.
            this.mCustomName.Text = "Generic timesheet";
            this.mCustomName.ForeColor = Color.Gray;
            this.mCustomName.TextChanged += new EventHandler(this.mEditName_TextChanged);
            this.mCustomName.Click += new EventHandler(this.mCustomName_Click);
            this.mCustomName.LostFocus += new EventHandler(this.mCustomName_LostFocus);
            this.Controls.Add(this.mCustomName);
            
            this.mUseCustomName = false;
        }
        
        /// <summary>
        /// Restores the gray placeholder if the user typed nothing. Assigning Text raises
        /// TextChanged, which sets the flag true, so the flag must be cleared again afterward.
        /// </summary>
        private void mCustomName_LostFocus(object sender, System.EventArgs e)
        {
            if (!this.mUseCustomName)
            {
                this.mCustomName.Text = "Generic timesheet";
                this.mCustomName.ForeColor = Color.Gray;
                this.mUseCustomName = false;
            }
        }
        
        /// <summary>
        /// The first click clears the placeholder and switches to black text for typing. Clearing
        /// raises TextChanged, so the flag is reset to false. Once a keystroke sets it, clicks and
        /// focus loss leave the text alone.
        /// </summary>
        private void mCustomName_Click(object sender, System.EventArgs e)
        {
            if (!this.mUseCustomName)
            {
                this.mCustomName.Text = "";
                this.mCustomName.ForeColor = Color.Black;
                this.mUseCustomName = false;
            }
        }
        
        /// <summary>
        /// Any change counts, including deleting back to an empty box, so UseCustomName can be true
        /// while CustomName is empty.
        /// </summary>
        private void mEditName_TextChanged(object sender, System.EventArgs e)
        {
            this.mUseCustomName = true;
        }

        /// <summary>
        /// No custom-name box is created here, so UseCustomName is false and CustomName is empty. A
        /// null site or post key overrides the passed name: a null site key makes SiteName return
        /// "All sites combined".
        /// </summary>
        public SignInSheetOptions(
            PrimaryKey inDivKey,
            PrimaryKey inClientKey,
            PrimaryKey inContractKey,
            PrimaryKey inSiteKey,
            PrimaryKey inPostKey,
            string inClientName,
            string inContractName,
            string inSiteName,
            string inPostName)
        {
            this.InitializeComponent();
            this.mDivisionKey = inDivKey;
            this.mClientKey = inClientKey;
            this.mContractKey = inContractKey;
            this.mSiteKey = inSiteKey;
            this.mPostKey = inPostKey;

            this.l_Contract.Text = inContractName;
            this.l_Site.Text = inSiteName;
            this.l_Post.Text = inPostName;
            if (this.mPostKey == null)
            {
                this.l_Post.Text = "All posts combined";
            }

            if (this.mSiteKey == null)
            {
                this.l_Site.Text = "All sites combined";
            }
        }

        // Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrimaryKey DivisionKey =>
            this.mDivisionKey;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrimaryKey ClientKey =>
            this.mClientKey;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrimaryKey ContractKey =>
            this.mContractKey;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ContractName =>
            this.l_Contract.Text;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrimaryKey SiteKey =>
            this.mSiteKey;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SiteName =>
            this.l_Site.Text;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrimaryKey PostKey =>
            this.mPostKey;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string PostName =>
            this.l_Post.Text;
            
        /// <summary>
        /// False whenever the box was never created, as with the keyed constructor.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseCustomName =>
            this.mUseCustomName && this.mCustomName != null;
            
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CustomName =>
            this.mCustomName != null ? this.mCustomName.Text : "";

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal Quantity
        {
            get =>
                this.t_Qty.Value;
            set
            {
                this.t_Qty.Value = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShouldPrint
        {
            get =>
                this.c_Print.Checked;
            set
            {
                this.c_Print.Checked = value;
            }
        }

        // Public methods
        public PrimaryKey Header =>
            (this.cb_Header.SelectedIndex != -1) ? ((PKListItem)this.cb_Header.SelectedItem).Key : null;

        /// <summary>
        /// Null keys are skipped without error.
        /// </summary>
        public void AddHeader(PrimaryKey inKey, string inName)
        {
            if (inKey != null)
            {
                PKListItem item = new PKListItem(inKey, inName);
                this.cb_Header.Items.Add(item);
            }
        }

        // Event handlers
        private void c_Print_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps header and quantity editable only while printing is on. c_Print starts checked
            // and the handler is attached after that, so both start enabled.
            this.cb_Header.Enabled = this.c_Print.Checked;
            this.t_Qty.Enabled = this.c_Print.Checked;
        }

        /// <summary>
        /// Child controls, including the runtime text box added to Controls, are disposed by the
        /// base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts the bold contract label on top and indents site and post below it. Quantity and
        /// header are anchored to the right edge, so they follow it when the control is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.l_Contract = new System.Windows.Forms.Label();
            this.t_Qty = new System.Windows.Forms.NumericUpDown();
            this.l_Site = new System.Windows.Forms.Label();
            this.l_Post = new System.Windows.Forms.Label();
            this.c_Print = new System.Windows.Forms.CheckBox();
            this.cb_Header = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.t_Qty)).BeginInit();
            this.SuspendLayout();
            // 
            // l_Contract
            // 
            this.l_Contract.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_Contract.Location = new System.Drawing.Point(24, 4);
            this.l_Contract.Name = "l_Contract";
            this.l_Contract.Size = new System.Drawing.Size(352, 14);
            this.l_Contract.TabIndex = 0;
            this.l_Contract.Text = "label1";
            // 
            // t_Qty
            // 
            this.t_Qty.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.t_Qty.Location = new System.Drawing.Point(502, 12);
            this.t_Qty.Name = "t_Qty";
            this.t_Qty.Size = new System.Drawing.Size(53, 20);
            this.t_Qty.TabIndex = 3;
            // 
            // l_Site
            // 
            this.l_Site.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_Site.Location = new System.Drawing.Point(34, 18);
            this.l_Site.Name = "l_Site";
            this.l_Site.Size = new System.Drawing.Size(342, 14);
            this.l_Site.TabIndex = 4;
            // 
            // l_Post
            // 
            this.l_Post.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_Post.Location = new System.Drawing.Point(34, 32);
            this.l_Post.Name = "l_Post";
            this.l_Post.Size = new System.Drawing.Size(342, 14);
            this.l_Post.TabIndex = 5;
            // 
            // c_Print
            // 
            this.c_Print.AutoSize = true;
            this.c_Print.Checked = true;
            this.c_Print.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Print.Location = new System.Drawing.Point(5, 21);
            this.c_Print.Name = "c_Print";
            this.c_Print.Size = new System.Drawing.Size(15, 14);
            this.c_Print.TabIndex = 6;
            this.c_Print.UseVisualStyleBackColor = true;
            this.c_Print.CheckedChanged += new System.EventHandler(this.c_Print_CheckedChanged);
            // 
            // cb_Header
            // 
            this.cb_Header.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_Header.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Header.FormattingEnabled = true;
            this.cb_Header.Location = new System.Drawing.Point(359, 12);
            this.cb_Header.Name = "cb_Header";
            this.cb_Header.Size = new System.Drawing.Size(121, 21);
            this.cb_Header.TabIndex = 7;
            // 
            // SignInSheetOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.cb_Header);
            this.Controls.Add(this.c_Print);
            this.Controls.Add(this.l_Post);
            this.Controls.Add(this.l_Site);
            this.Controls.Add(this.t_Qty);
            this.Controls.Add(this.l_Contract);
            this.Name = "SignInSheetOptions";
            this.Size = new System.Drawing.Size(563, 50);
            ((System.ComponentModel.ISupportInitialize)(this.t_Qty)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
