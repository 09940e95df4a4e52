namespace HQ
{
    partial class EnumFieldControl
    {
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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

        #region Windows Form Designer generated code
        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            l_Name = new System.Windows.Forms.Label();
            cb_Items = new System.Windows.Forms.ComboBox();
            SuspendLayout();
            // 
            // l_Name
            // 
            l_Name.AutoEllipsis = true;
            l_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            l_Name.Location = new System.Drawing.Point(0, 0);
            l_Name.Name = "l_Name";
            l_Name.Size = new System.Drawing.Size(180, 23);
            l_Name.TabIndex = 2;
            l_Name.Text = "label1";
            l_Name.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            l_Name.UseMnemonic = false;
            // 
            // cb_Items
            // 
            cb_Items.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            cb_Items.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Items.FormattingEnabled = true;
            cb_Items.Location = new System.Drawing.Point(186, 1);
            cb_Items.Name = "cb_Items";
            cb_Items.Size = new System.Drawing.Size(310, 21);
            cb_Items.TabIndex = 3;
            // 
            // EnumFieldControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(cb_Items);
            Controls.Add(l_Name);
            Name = "EnumFieldControl";
            Size = new System.Drawing.Size(498, 24);
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label l_Name;
        private System.Windows.Forms.ComboBox cb_Items;
    }
}
