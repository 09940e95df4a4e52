namespace HQ.HR
{
    partial class AltAuthPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AltAuthPanel));
            this.cb_Type = new System.Windows.Forms.ComboBox();
            this.cb_Item = new System.Windows.Forms.ComboBox();
            this.cb_Action = new System.Windows.Forms.ComboBox();
            this.b_Delete = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cb_Type
            // 
            this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Type.FormattingEnabled = true;
            this.cb_Type.Location = new System.Drawing.Point(3, 3);
            this.cb_Type.Name = "cb_Type";
            this.cb_Type.Size = new System.Drawing.Size(121, 21);
            this.cb_Type.TabIndex = 0;
            this.cb_Type.SelectedIndexChanged += new System.EventHandler(this.cb_Type_SelectedIndexChanged);
            // 
            // cb_Item
            // 
            this.cb_Item.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_Item.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Item.Enabled = false;
            this.cb_Item.FormattingEnabled = true;
            this.cb_Item.Location = new System.Drawing.Point(130, 3);
            this.cb_Item.Name = "cb_Item";
            this.cb_Item.Size = new System.Drawing.Size(171, 21);
            this.cb_Item.TabIndex = 1;
            this.cb_Item.SelectedIndexChanged += new System.EventHandler(this.cb_Item_SelectedIndexChanged);
            // 
            // cb_Action
            // 
            this.cb_Action.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_Action.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Action.Enabled = false;
            this.cb_Action.FormattingEnabled = true;
            this.cb_Action.Location = new System.Drawing.Point(307, 3);
            this.cb_Action.Name = "cb_Action";
            this.cb_Action.Size = new System.Drawing.Size(115, 21);
            this.cb_Action.TabIndex = 2;
            this.cb_Action.SelectedIndexChanged += new System.EventHandler(this.cb_Action_SelectedIndexChanged);
            // 
            // b_Delete
            // 
            this.b_Delete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.b_Delete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_Delete.Image = ((System.Drawing.Image)(resources.GetObject("b_Delete.Image")));
            this.b_Delete.Location = new System.Drawing.Point(428, 3);
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.Size = new System.Drawing.Size(23, 23);
            this.b_Delete.TabIndex = 3;
            this.b_Delete.UseVisualStyleBackColor = true;
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // AltAuthPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.cb_Action);
            this.Controls.Add(this.cb_Item);
            this.Controls.Add(this.cb_Type);
            this.Name = "AltAuthPanel";
            this.Size = new System.Drawing.Size(455, 29);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ComboBox cb_Type;
        private System.Windows.Forms.ComboBox cb_Item;
        private System.Windows.Forms.ComboBox cb_Action;
        private System.Windows.Forms.Button b_Delete;
    }
}
