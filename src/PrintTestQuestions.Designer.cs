namespace HQ
{
    partial class PrintTestQuestions
    {
        private System.ComponentModel.IContainer components = null;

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
            this.b_Print = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.c_ExamQs = new System.Windows.Forms.CheckBox();
            this.c_IncTrans = new System.Windows.Forms.CheckBox();
            this.cb_Lang = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cb_TLang = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cb_Contractor = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // b_Print
            // 
            this.b_Print.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_Print.Location = new System.Drawing.Point(311, 150);
            this.b_Print.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.b_Print.Name = "b_Print";
            this.b_Print.Size = new System.Drawing.Size(81, 22);
            this.b_Print.TabIndex = 0;
            this.b_Print.Text = "Print";
            this.b_Print.UseVisualStyleBackColor = true;
            this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_Cancel.Location = new System.Drawing.Point(222, 150);
            this.b_Cancel.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Size = new System.Drawing.Size(81, 22);
            this.b_Cancel.TabIndex = 1;
            this.b_Cancel.Text = "Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // c_ExamQs
            // 
            this.c_ExamQs.AutoSize = true;
            this.c_ExamQs.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.c_ExamQs.Location = new System.Drawing.Point(6, 113);
            this.c_ExamQs.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.c_ExamQs.Name = "c_ExamQs";
            this.c_ExamQs.Size = new System.Drawing.Size(158, 19);
            this.c_ExamQs.TabIndex = 2;
            this.c_ExamQs.Text = "Include Exam Questions";
            this.c_ExamQs.UseVisualStyleBackColor = true;
            // 
            // c_IncTrans
            // 
            this.c_IncTrans.AutoSize = true;
            this.c_IncTrans.Checked = true;
            this.c_IncTrans.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_IncTrans.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.c_IncTrans.Location = new System.Drawing.Point(6, 58);
            this.c_IncTrans.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.c_IncTrans.Name = "c_IncTrans";
            this.c_IncTrans.Size = new System.Drawing.Size(135, 19);
            this.c_IncTrans.TabIndex = 3;
            this.c_IncTrans.Text = "Include Translations";
            this.c_IncTrans.UseVisualStyleBackColor = true;
            this.c_IncTrans.CheckedChanged += new System.EventHandler(this.c_IncTrans_CheckedChanged);
            // 
            // cb_Lang
            // 
            this.cb_Lang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Lang.FormattingEnabled = true;
            this.cb_Lang.Location = new System.Drawing.Point(6, 27);
            this.cb_Lang.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.cb_Lang.Name = "cb_Lang";
            this.cb_Lang.Size = new System.Drawing.Size(132, 23);
            this.cb_Lang.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(6, 10);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 15);
            this.label1.TabIndex = 5;
            this.label1.Text = "Base Language";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 76);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 15);
            this.label2.TabIndex = 7;
            // 
            // cb_TLang
            // 
            this.cb_TLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_TLang.FormattingEnabled = true;
            this.cb_TLang.Location = new System.Drawing.Point(6, 77);
            this.cb_TLang.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.cb_TLang.Name = "cb_TLang";
            this.cb_TLang.Size = new System.Drawing.Size(132, 23);
            this.cb_TLang.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(183, 10);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(67, 15);
            this.label3.TabIndex = 9;
            this.label3.Text = "Contractor";
            // 
            // cb_Contractor
            // 
            this.cb_Contractor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Contractor.FormattingEnabled = true;
            this.cb_Contractor.Location = new System.Drawing.Point(183, 27);
            this.cb_Contractor.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.cb_Contractor.Name = "cb_Contractor";
            this.cb_Contractor.Size = new System.Drawing.Size(209, 23);
            this.cb_Contractor.TabIndex = 8;
            // 
            // PrintTestQuestions
            // 
            this.AcceptButton = this.b_Print;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ClientSize = new System.Drawing.Size(398, 177);
            this.ControlBox = false;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cb_Contractor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cb_TLang);
            this.Controls.Add(this.cb_Lang);
            this.Controls.Add(this.c_IncTrans);
            this.Controls.Add(this.c_ExamQs);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Print);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.Name = "PrintTestQuestions";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Print Test Questions";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button b_Print;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.CheckBox c_ExamQs;
        private System.Windows.Forms.CheckBox c_IncTrans;
        private System.Windows.Forms.ComboBox cb_Lang;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cb_TLang;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cb_Contractor;
    }
}
