namespace HQ.Patron
{
    partial class PatronController
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatronController));
            b_ShowPatron = new System.Windows.Forms.Button();
            lv_Defaults = new System.Windows.Forms.ListView();
            ch_Message = new System.Windows.Forms.ColumnHeader();
            t_MessageTop = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            t_MessageMiddle = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            t_MessageLower = new System.Windows.Forms.TextBox();
            b_MoveToTop = new System.Windows.Forms.Button();
            b_MoveToMiddle = new System.Windows.Forms.Button();
            b_MoveToLower = new System.Windows.Forms.Button();
            b_ClearTop = new System.Windows.Forms.Button();
            b_ClearMiddle = new System.Windows.Forms.Button();
            b_ClearLower = new System.Windows.Forms.Button();
            b_Update = new System.Windows.Forms.Button();
            pb_Changed = new System.Windows.Forms.PictureBox();
            b_SaveTop = new System.Windows.Forms.Button();
            b_SaveMiddle = new System.Windows.Forms.Button();
            b_SaveLower = new System.Windows.Forms.Button();
            c_AutoShow = new System.Windows.Forms.CheckBox();
            c_Button1 = new System.Windows.Forms.CheckBox();
            label4 = new System.Windows.Forms.Label();
            t_Number1 = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            t_Purpose1 = new System.Windows.Forms.TextBox();
            c_Menu1 = new System.Windows.Forms.CheckBox();
            t_Menu1 = new System.Windows.Forms.TextBox();
            t_Menu2 = new System.Windows.Forms.TextBox();
            c_Menu2 = new System.Windows.Forms.CheckBox();
            t_Purpose2 = new System.Windows.Forms.TextBox();
            label6 = new System.Windows.Forms.Label();
            t_Number2 = new System.Windows.Forms.TextBox();
            label7 = new System.Windows.Forms.Label();
            c_Button2 = new System.Windows.Forms.CheckBox();
            t_Menu3 = new System.Windows.Forms.TextBox();
            c_Menu3 = new System.Windows.Forms.CheckBox();
            t_Purpose3 = new System.Windows.Forms.TextBox();
            label8 = new System.Windows.Forms.Label();
            t_Number3 = new System.Windows.Forms.TextBox();
            label9 = new System.Windows.Forms.Label();
            c_Button3 = new System.Windows.Forms.CheckBox();
            t_Menu4 = new System.Windows.Forms.TextBox();
            c_Menu4 = new System.Windows.Forms.CheckBox();
            t_Purpose4 = new System.Windows.Forms.TextBox();
            label10 = new System.Windows.Forms.Label();
            t_Number4 = new System.Windows.Forms.TextBox();
            label11 = new System.Windows.Forms.Label();
            c_Button4 = new System.Windows.Forms.CheckBox();
            t_Menu5 = new System.Windows.Forms.TextBox();
            c_Menu5 = new System.Windows.Forms.CheckBox();
            t_Purpose5 = new System.Windows.Forms.TextBox();
            label12 = new System.Windows.Forms.Label();
            t_Number5 = new System.Windows.Forms.TextBox();
            label13 = new System.Windows.Forms.Label();
            c_Button5 = new System.Windows.Forms.CheckBox();
            t_Menu6 = new System.Windows.Forms.TextBox();
            c_Menu6 = new System.Windows.Forms.CheckBox();
            t_Purpose6 = new System.Windows.Forms.TextBox();
            label14 = new System.Windows.Forms.Label();
            t_Number6 = new System.Windows.Forms.TextBox();
            label15 = new System.Windows.Forms.Label();
            c_Button6 = new System.Windows.Forms.CheckBox();
            t_Menu7 = new System.Windows.Forms.TextBox();
            c_Menu7 = new System.Windows.Forms.CheckBox();
            t_Purpose7 = new System.Windows.Forms.TextBox();
            label16 = new System.Windows.Forms.Label();
            t_Number7 = new System.Windows.Forms.TextBox();
            label17 = new System.Windows.Forms.Label();
            c_Button7 = new System.Windows.Forms.CheckBox();
            t_Menu8 = new System.Windows.Forms.TextBox();
            c_Menu8 = new System.Windows.Forms.CheckBox();
            t_Purpose8 = new System.Windows.Forms.TextBox();
            label18 = new System.Windows.Forms.Label();
            t_Number8 = new System.Windows.Forms.TextBox();
            label19 = new System.Windows.Forms.Label();
            c_Button8 = new System.Windows.Forms.CheckBox();
            t_Menu9 = new System.Windows.Forms.TextBox();
            c_Menu9 = new System.Windows.Forms.CheckBox();
            t_Purpose9 = new System.Windows.Forms.TextBox();
            label20 = new System.Windows.Forms.Label();
            t_Number9 = new System.Windows.Forms.TextBox();
            label21 = new System.Windows.Forms.Label();
            c_Button9 = new System.Windows.Forms.CheckBox();
            cb_Lang = new System.Windows.Forms.ComboBox();
            c_SingleShot1 = new System.Windows.Forms.CheckBox();
            c_SingleShot2 = new System.Windows.Forms.CheckBox();
            c_SingleShot3 = new System.Windows.Forms.CheckBox();
            c_SingleShot4 = new System.Windows.Forms.CheckBox();
            c_SingleShot8 = new System.Windows.Forms.CheckBox();
            c_SingleShot7 = new System.Windows.Forms.CheckBox();
            c_SingleShot6 = new System.Windows.Forms.CheckBox();
            c_SingleShot5 = new System.Windows.Forms.CheckBox();
            c_SingleShot9 = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)pb_Changed).BeginInit();
            SuspendLayout();
            // 
            // b_ShowPatron
            // 
            resources.ApplyResources(b_ShowPatron, "b_ShowPatron");
            b_ShowPatron.Name = "b_ShowPatron";
            b_ShowPatron.UseVisualStyleBackColor = true;
            b_ShowPatron.Click += b_ShowPatron_Click;
            // 
            // lv_Defaults
            // 
            lv_Defaults.Columns.AddRange(new ColumnHeader[] { ch_Message });
            lv_Defaults.FullRowSelect = true;
            resources.ApplyResources(lv_Defaults, "lv_Defaults");
            lv_Defaults.MultiSelect = false;
            lv_Defaults.Name = "lv_Defaults";
            lv_Defaults.ShowItemToolTips = true;
            lv_Defaults.UseCompatibleStateImageBehavior = false;
            lv_Defaults.View = View.Details;
            // 
            // ch_Message
            // 
            resources.ApplyResources(ch_Message, "ch_Message");
            // 
            // t_MessageTop
            // 
            resources.ApplyResources(t_MessageTop, "t_MessageTop");
            t_MessageTop.Name = "t_MessageTop";
            t_MessageTop.TextChanged += t_MessageTop_TextChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // t_MessageMiddle
            // 
            resources.ApplyResources(t_MessageMiddle, "t_MessageMiddle");
            t_MessageMiddle.Name = "t_MessageMiddle";
            t_MessageMiddle.TextChanged += t_MessageMiddle_TextChanged;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // t_MessageLower
            // 
            resources.ApplyResources(t_MessageLower, "t_MessageLower");
            t_MessageLower.Name = "t_MessageLower";
            t_MessageLower.TextChanged += t_MessageLower_TextChanged;
            // 
            // b_MoveToTop
            // 
            b_MoveToTop.Image = HQ.Properties.Resources.forward;
            resources.ApplyResources(b_MoveToTop, "b_MoveToTop");
            b_MoveToTop.Name = "b_MoveToTop";
            b_MoveToTop.UseVisualStyleBackColor = true;
            b_MoveToTop.Click += b_MoveToTop_Click;
            // 
            // b_MoveToMiddle
            // 
            b_MoveToMiddle.Image = HQ.Properties.Resources.forward;
            resources.ApplyResources(b_MoveToMiddle, "b_MoveToMiddle");
            b_MoveToMiddle.Name = "b_MoveToMiddle";
            b_MoveToMiddle.UseVisualStyleBackColor = true;
            b_MoveToMiddle.Click += b_MoveToMiddle_Click;
            // 
            // b_MoveToLower
            // 
            b_MoveToLower.Image = HQ.Properties.Resources.forward;
            resources.ApplyResources(b_MoveToLower, "b_MoveToLower");
            b_MoveToLower.Name = "b_MoveToLower";
            b_MoveToLower.UseVisualStyleBackColor = true;
            b_MoveToLower.Click += b_MoveToLower_Click;
            // 
            // b_ClearTop
            // 
            resources.ApplyResources(b_ClearTop, "b_ClearTop");
            b_ClearTop.Name = "b_ClearTop";
            b_ClearTop.UseVisualStyleBackColor = true;
            b_ClearTop.Click += b_ClearTop_Click;
            // 
            // b_ClearMiddle
            // 
            resources.ApplyResources(b_ClearMiddle, "b_ClearMiddle");
            b_ClearMiddle.Name = "b_ClearMiddle";
            b_ClearMiddle.UseVisualStyleBackColor = true;
            b_ClearMiddle.Click += b_ClearMiddle_Click;
            // 
            // b_ClearLower
            // 
            resources.ApplyResources(b_ClearLower, "b_ClearLower");
            b_ClearLower.Name = "b_ClearLower";
            b_ClearLower.UseVisualStyleBackColor = true;
            b_ClearLower.Click += b_ClearLower_Click;
            // 
            // b_Update
            // 
            resources.ApplyResources(b_Update, "b_Update");
            b_Update.Name = "b_Update";
            b_Update.UseVisualStyleBackColor = true;
            b_Update.Click += b_Update_Click;
            // 
            // pb_Changed
            // 
            resources.ApplyResources(pb_Changed, "pb_Changed");
            pb_Changed.Image = HQ.Properties.Resources.alert;
            pb_Changed.Name = "pb_Changed";
            pb_Changed.TabStop = false;
            // 
            // b_SaveTop
            // 
            resources.ApplyResources(b_SaveTop, "b_SaveTop");
            b_SaveTop.Name = "b_SaveTop";
            b_SaveTop.UseVisualStyleBackColor = true;
            b_SaveTop.Click += b_SaveTop_Click;
            // 
            // b_SaveMiddle
            // 
            resources.ApplyResources(b_SaveMiddle, "b_SaveMiddle");
            b_SaveMiddle.Name = "b_SaveMiddle";
            b_SaveMiddle.UseVisualStyleBackColor = true;
            b_SaveMiddle.Click += b_SaveMiddle_Click;
            // 
            // b_SaveLower
            // 
            resources.ApplyResources(b_SaveLower, "b_SaveLower");
            b_SaveLower.Name = "b_SaveLower";
            b_SaveLower.UseVisualStyleBackColor = true;
            b_SaveLower.Click += b_SaveLower_Click;
            // 
            // c_AutoShow
            // 
            resources.ApplyResources(c_AutoShow, "c_AutoShow");
            c_AutoShow.Name = "c_AutoShow";
            c_AutoShow.UseVisualStyleBackColor = true;
            c_AutoShow.CheckedChanged += c_AutoShow_CheckedChanged;
            // 
            // c_Button1
            // 
            resources.ApplyResources(c_Button1, "c_Button1");
            c_Button1.Name = "c_Button1";
            c_Button1.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // t_Number1
            // 
            resources.ApplyResources(t_Number1, "t_Number1");
            t_Number1.Name = "t_Number1";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // t_Purpose1
            // 
            resources.ApplyResources(t_Purpose1, "t_Purpose1");
            t_Purpose1.Name = "t_Purpose1";
            // 
            // c_Menu1
            // 
            resources.ApplyResources(c_Menu1, "c_Menu1");
            c_Menu1.Name = "c_Menu1";
            c_Menu1.UseVisualStyleBackColor = true;
            c_Menu1.CheckedChanged += c_Menu1_CheckedChanged;
            // 
            // t_Menu1
            // 
            resources.ApplyResources(t_Menu1, "t_Menu1");
            t_Menu1.Name = "t_Menu1";
            t_Menu1.TextChanged += t_Menu1_TextChanged;
            // 
            // t_Menu2
            // 
            resources.ApplyResources(t_Menu2, "t_Menu2");
            t_Menu2.Name = "t_Menu2";
            t_Menu2.TextChanged += t_Menu2_TextChanged;
            // 
            // c_Menu2
            // 
            resources.ApplyResources(c_Menu2, "c_Menu2");
            c_Menu2.Name = "c_Menu2";
            c_Menu2.UseVisualStyleBackColor = true;
            c_Menu2.CheckedChanged += c_Menu2_CheckedChanged;
            // 
            // t_Purpose2
            // 
            resources.ApplyResources(t_Purpose2, "t_Purpose2");
            t_Purpose2.Name = "t_Purpose2";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // t_Number2
            // 
            resources.ApplyResources(t_Number2, "t_Number2");
            t_Number2.Name = "t_Number2";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // c_Button2
            // 
            resources.ApplyResources(c_Button2, "c_Button2");
            c_Button2.Name = "c_Button2";
            c_Button2.UseVisualStyleBackColor = true;
            // 
            // t_Menu3
            // 
            resources.ApplyResources(t_Menu3, "t_Menu3");
            t_Menu3.Name = "t_Menu3";
            t_Menu3.TextChanged += t_Menu3_TextChanged;
            // 
            // c_Menu3
            // 
            resources.ApplyResources(c_Menu3, "c_Menu3");
            c_Menu3.Name = "c_Menu3";
            c_Menu3.UseVisualStyleBackColor = true;
            c_Menu3.CheckedChanged += c_Menu3_CheckedChanged;
            // 
            // t_Purpose3
            // 
            resources.ApplyResources(t_Purpose3, "t_Purpose3");
            t_Purpose3.Name = "t_Purpose3";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // t_Number3
            // 
            resources.ApplyResources(t_Number3, "t_Number3");
            t_Number3.Name = "t_Number3";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // c_Button3
            // 
            resources.ApplyResources(c_Button3, "c_Button3");
            c_Button3.Name = "c_Button3";
            c_Button3.UseVisualStyleBackColor = true;
            // 
            // t_Menu4
            // 
            resources.ApplyResources(t_Menu4, "t_Menu4");
            t_Menu4.Name = "t_Menu4";
            t_Menu4.TextChanged += t_Menu4_TextChanged;
            // 
            // c_Menu4
            // 
            resources.ApplyResources(c_Menu4, "c_Menu4");
            c_Menu4.Name = "c_Menu4";
            c_Menu4.UseVisualStyleBackColor = true;
            c_Menu4.CheckedChanged += c_Menu4_CheckedChanged;
            // 
            // t_Purpose4
            // 
            resources.ApplyResources(t_Purpose4, "t_Purpose4");
            t_Purpose4.Name = "t_Purpose4";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // t_Number4
            // 
            resources.ApplyResources(t_Number4, "t_Number4");
            t_Number4.Name = "t_Number4";
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // c_Button4
            // 
            resources.ApplyResources(c_Button4, "c_Button4");
            c_Button4.Name = "c_Button4";
            c_Button4.UseVisualStyleBackColor = true;
            // 
            // t_Menu5
            // 
            resources.ApplyResources(t_Menu5, "t_Menu5");
            t_Menu5.Name = "t_Menu5";
            t_Menu5.TextChanged += t_Menu5_TextChanged;
            // 
            // c_Menu5
            // 
            resources.ApplyResources(c_Menu5, "c_Menu5");
            c_Menu5.Name = "c_Menu5";
            c_Menu5.UseVisualStyleBackColor = true;
            c_Menu5.CheckedChanged += c_Menu5_CheckedChanged;
            // 
            // t_Purpose5
            // 
            resources.ApplyResources(t_Purpose5, "t_Purpose5");
            t_Purpose5.Name = "t_Purpose5";
            // 
            // label12
            // 
            resources.ApplyResources(label12, "label12");
            label12.Name = "label12";
            // 
            // t_Number5
            // 
            resources.ApplyResources(t_Number5, "t_Number5");
            t_Number5.Name = "t_Number5";
            // 
            // label13
            // 
            resources.ApplyResources(label13, "label13");
            label13.Name = "label13";
            // 
            // c_Button5
            // 
            resources.ApplyResources(c_Button5, "c_Button5");
            c_Button5.Name = "c_Button5";
            c_Button5.UseVisualStyleBackColor = true;
            // 
            // t_Menu6
            // 
            resources.ApplyResources(t_Menu6, "t_Menu6");
            t_Menu6.Name = "t_Menu6";
            t_Menu6.TextChanged += t_Menu6_TextChanged;
            // 
            // c_Menu6
            // 
            resources.ApplyResources(c_Menu6, "c_Menu6");
            c_Menu6.Name = "c_Menu6";
            c_Menu6.UseVisualStyleBackColor = true;
            c_Menu6.CheckedChanged += c_Menu6_CheckedChanged;
            // 
            // t_Purpose6
            // 
            resources.ApplyResources(t_Purpose6, "t_Purpose6");
            t_Purpose6.Name = "t_Purpose6";
            // 
            // label14
            // 
            resources.ApplyResources(label14, "label14");
            label14.Name = "label14";
            // 
            // t_Number6
            // 
            resources.ApplyResources(t_Number6, "t_Number6");
            t_Number6.Name = "t_Number6";
            // 
            // label15
            // 
            resources.ApplyResources(label15, "label15");
            label15.Name = "label15";
            // 
            // c_Button6
            // 
            resources.ApplyResources(c_Button6, "c_Button6");
            c_Button6.Name = "c_Button6";
            c_Button6.UseVisualStyleBackColor = true;
            // 
            // t_Menu7
            // 
            resources.ApplyResources(t_Menu7, "t_Menu7");
            t_Menu7.Name = "t_Menu7";
            t_Menu7.TextChanged += t_Menu7_TextChanged;
            // 
            // c_Menu7
            // 
            resources.ApplyResources(c_Menu7, "c_Menu7");
            c_Menu7.Name = "c_Menu7";
            c_Menu7.UseVisualStyleBackColor = true;
            c_Menu7.CheckedChanged += c_Menu7_CheckedChanged;
            // 
            // t_Purpose7
            // 
            resources.ApplyResources(t_Purpose7, "t_Purpose7");
            t_Purpose7.Name = "t_Purpose7";
            // 
            // label16
            // 
            resources.ApplyResources(label16, "label16");
            label16.Name = "label16";
            // 
            // t_Number7
            // 
            resources.ApplyResources(t_Number7, "t_Number7");
            t_Number7.Name = "t_Number7";
            // 
            // label17
            // 
            resources.ApplyResources(label17, "label17");
            label17.Name = "label17";
            // 
            // c_Button7
            // 
            resources.ApplyResources(c_Button7, "c_Button7");
            c_Button7.Name = "c_Button7";
            c_Button7.UseVisualStyleBackColor = true;
            // 
            // t_Menu8
            // 
            resources.ApplyResources(t_Menu8, "t_Menu8");
            t_Menu8.Name = "t_Menu8";
            t_Menu8.TextChanged += t_Menu8_TextChanged;
            // 
            // c_Menu8
            // 
            resources.ApplyResources(c_Menu8, "c_Menu8");
            c_Menu8.Name = "c_Menu8";
            c_Menu8.UseVisualStyleBackColor = true;
            c_Menu8.CheckedChanged += c_Menu8_CheckedChanged;
            // 
            // t_Purpose8
            // 
            resources.ApplyResources(t_Purpose8, "t_Purpose8");
            t_Purpose8.Name = "t_Purpose8";
            // 
            // label18
            // 
            resources.ApplyResources(label18, "label18");
            label18.Name = "label18";
            // 
            // t_Number8
            // 
            resources.ApplyResources(t_Number8, "t_Number8");
            t_Number8.Name = "t_Number8";
            // 
            // label19
            // 
            resources.ApplyResources(label19, "label19");
            label19.Name = "label19";
            // 
            // c_Button8
            // 
            resources.ApplyResources(c_Button8, "c_Button8");
            c_Button8.Name = "c_Button8";
            c_Button8.UseVisualStyleBackColor = true;
            // 
            // t_Menu9
            // 
            resources.ApplyResources(t_Menu9, "t_Menu9");
            t_Menu9.Name = "t_Menu9";
            t_Menu9.TextChanged += t_Menu9_TextChanged;
            // 
            // c_Menu9
            // 
            resources.ApplyResources(c_Menu9, "c_Menu9");
            c_Menu9.Name = "c_Menu9";
            c_Menu9.UseVisualStyleBackColor = true;
            c_Menu9.CheckedChanged += c_Menu9_CheckedChanged;
            // 
            // t_Purpose9
            // 
            resources.ApplyResources(t_Purpose9, "t_Purpose9");
            t_Purpose9.Name = "t_Purpose9";
            // 
            // label20
            // 
            resources.ApplyResources(label20, "label20");
            label20.Name = "label20";
            // 
            // t_Number9
            // 
            resources.ApplyResources(t_Number9, "t_Number9");
            t_Number9.Name = "t_Number9";
            // 
            // label21
            // 
            resources.ApplyResources(label21, "label21");
            label21.Name = "label21";
            // 
            // c_Button9
            // 
            resources.ApplyResources(c_Button9, "c_Button9");
            c_Button9.Name = "c_Button9";
            c_Button9.UseVisualStyleBackColor = true;
            // 
            // cb_Lang
            // 
            cb_Lang.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Lang.FormattingEnabled = true;
            resources.ApplyResources(cb_Lang, "cb_Lang");
            cb_Lang.Name = "cb_Lang";
            cb_Lang.SelectedIndexChanged += cb_Lang_SelectedIndexChanged;
            // 
            // c_SingleShot1
            // 
            resources.ApplyResources(c_SingleShot1, "c_SingleShot1");
            c_SingleShot1.Name = "c_SingleShot1";
            c_SingleShot1.UseVisualStyleBackColor = true;
            // 
            // c_SingleShot2
            // 
            resources.ApplyResources(c_SingleShot2, "c_SingleShot2");
            c_SingleShot2.Name = "c_SingleShot2";
            c_SingleShot2.UseVisualStyleBackColor = true;
            // 
            // c_SingleShot3
            // 
            resources.ApplyResources(c_SingleShot3, "c_SingleShot3");
            c_SingleShot3.Name = "c_SingleShot3";
            c_SingleShot3.UseVisualStyleBackColor = true;
            // 
            // c_SingleShot4
            // 
            resources.ApplyResources(c_SingleShot4, "c_SingleShot4");
            c_SingleShot4.Name = "c_SingleShot4";
            c_SingleShot4.UseVisualStyleBackColor = true;
            // 
            // c_SingleShot8
            // 
            resources.ApplyResources(c_SingleShot8, "c_SingleShot8");
            c_SingleShot8.Name = "c_SingleShot8";
            c_SingleShot8.UseVisualStyleBackColor = true;
            // 
            // c_SingleShot7
            // 
            resources.ApplyResources(c_SingleShot7, "c_SingleShot7");
            c_SingleShot7.Name = "c_SingleShot7";
            c_SingleShot7.UseVisualStyleBackColor = true;
            // 
            // c_SingleShot6
            // 
            resources.ApplyResources(c_SingleShot6, "c_SingleShot6");
            c_SingleShot6.Name = "c_SingleShot6";
            c_SingleShot6.UseVisualStyleBackColor = true;
            // 
            // c_SingleShot5
            // 
            resources.ApplyResources(c_SingleShot5, "c_SingleShot5");
            c_SingleShot5.Name = "c_SingleShot5";
            c_SingleShot5.UseVisualStyleBackColor = true;
            // 
            // c_SingleShot9
            // 
            resources.ApplyResources(c_SingleShot9, "c_SingleShot9");
            c_SingleShot9.Name = "c_SingleShot9";
            c_SingleShot9.UseVisualStyleBackColor = true;
            // 
            // PatronController
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(c_SingleShot9);
            Controls.Add(c_SingleShot8);
            Controls.Add(c_SingleShot7);
            Controls.Add(c_SingleShot6);
            Controls.Add(c_SingleShot5);
            Controls.Add(c_SingleShot4);
            Controls.Add(c_SingleShot3);
            Controls.Add(c_SingleShot2);
            Controls.Add(c_SingleShot1);
            Controls.Add(cb_Lang);
            Controls.Add(t_Menu9);
            Controls.Add(c_Menu9);
            Controls.Add(t_Purpose9);
            Controls.Add(label20);
            Controls.Add(t_Number9);
            Controls.Add(label21);
            Controls.Add(c_Button9);
            Controls.Add(t_Menu8);
            Controls.Add(c_Menu8);
            Controls.Add(t_Purpose8);
            Controls.Add(label18);
            Controls.Add(t_Number8);
            Controls.Add(label19);
            Controls.Add(c_Button8);
            Controls.Add(t_Menu7);
            Controls.Add(c_Menu7);
            Controls.Add(t_Purpose7);
            Controls.Add(label16);
            Controls.Add(t_Number7);
            Controls.Add(label17);
            Controls.Add(c_Button7);
            Controls.Add(t_Menu6);
            Controls.Add(c_Menu6);
            Controls.Add(t_Purpose6);
            Controls.Add(label14);
            Controls.Add(t_Number6);
            Controls.Add(label15);
            Controls.Add(c_Button6);
            Controls.Add(t_Menu5);
            Controls.Add(c_Menu5);
            Controls.Add(t_Purpose5);
            Controls.Add(label12);
            Controls.Add(t_Number5);
            Controls.Add(label13);
            Controls.Add(c_Button5);
            Controls.Add(t_Menu4);
            Controls.Add(c_Menu4);
            Controls.Add(t_Purpose4);
            Controls.Add(label10);
            Controls.Add(t_Number4);
            Controls.Add(label11);
            Controls.Add(c_Button4);
            Controls.Add(t_Menu3);
            Controls.Add(c_Menu3);
            Controls.Add(t_Purpose3);
            Controls.Add(label8);
            Controls.Add(t_Number3);
            Controls.Add(label9);
            Controls.Add(c_Button3);
            Controls.Add(t_Menu2);
            Controls.Add(c_Menu2);
            Controls.Add(t_Purpose2);
            Controls.Add(label6);
            Controls.Add(t_Number2);
            Controls.Add(label7);
            Controls.Add(c_Button2);
            Controls.Add(t_Menu1);
            Controls.Add(c_Menu1);
            Controls.Add(t_Purpose1);
            Controls.Add(label5);
            Controls.Add(t_Number1);
            Controls.Add(label4);
            Controls.Add(c_Button1);
            Controls.Add(c_AutoShow);
            Controls.Add(b_SaveLower);
            Controls.Add(b_SaveMiddle);
            Controls.Add(b_SaveTop);
            Controls.Add(pb_Changed);
            Controls.Add(b_Update);
            Controls.Add(b_ClearLower);
            Controls.Add(b_ClearMiddle);
            Controls.Add(b_ClearTop);
            Controls.Add(b_MoveToLower);
            Controls.Add(b_MoveToMiddle);
            Controls.Add(b_MoveToTop);
            Controls.Add(t_MessageLower);
            Controls.Add(t_MessageMiddle);
            Controls.Add(t_MessageTop);
            Controls.Add(lv_Defaults);
            Controls.Add(b_ShowPatron);
            Controls.Add(label1);
            Controls.Add(label2);
            Controls.Add(label3);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MinimizeBox = false;
            Name = "PatronController";
            FormClosed += PatronController_FormClosed;
            ((System.ComponentModel.ISupportInitialize)pb_Changed).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button b_ShowPatron;
        private System.Windows.Forms.ListView lv_Defaults;
        private System.Windows.Forms.TextBox t_MessageTop;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_MessageMiddle;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox t_MessageLower;
        private System.Windows.Forms.Button b_MoveToTop;
        private System.Windows.Forms.Button b_MoveToMiddle;
        private System.Windows.Forms.Button b_MoveToLower;
        private System.Windows.Forms.Button b_ClearTop;
        private System.Windows.Forms.Button b_ClearMiddle;
        private System.Windows.Forms.Button b_ClearLower;
        private System.Windows.Forms.Button b_Update;
        private System.Windows.Forms.PictureBox pb_Changed;
        private System.Windows.Forms.Button b_SaveTop;
        private System.Windows.Forms.Button b_SaveMiddle;
        private System.Windows.Forms.Button b_SaveLower;
        private System.Windows.Forms.ColumnHeader ch_Message;
        private System.Windows.Forms.CheckBox c_AutoShow;
        private System.Windows.Forms.CheckBox c_Button1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox t_Number1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox t_Purpose1;
        private System.Windows.Forms.CheckBox c_Menu1;
        private System.Windows.Forms.TextBox t_Menu1;
        private System.Windows.Forms.TextBox t_Menu2;
        private System.Windows.Forms.CheckBox c_Menu2;
        private System.Windows.Forms.TextBox t_Purpose2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox t_Number2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox c_Button2;
        private System.Windows.Forms.TextBox t_Menu3;
        private System.Windows.Forms.CheckBox c_Menu3;
        private System.Windows.Forms.TextBox t_Purpose3;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox t_Number3;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox c_Button3;
        private System.Windows.Forms.TextBox t_Menu4;
        private System.Windows.Forms.CheckBox c_Menu4;
        private System.Windows.Forms.TextBox t_Purpose4;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox t_Number4;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox c_Button4;
        private System.Windows.Forms.TextBox t_Menu5;
        private System.Windows.Forms.CheckBox c_Menu5;
        private System.Windows.Forms.TextBox t_Purpose5;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox t_Number5;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox c_Button5;
        private System.Windows.Forms.TextBox t_Menu6;
        private System.Windows.Forms.CheckBox c_Menu6;
        private System.Windows.Forms.TextBox t_Purpose6;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox t_Number6;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.CheckBox c_Button6;
        private System.Windows.Forms.TextBox t_Menu7;
        private System.Windows.Forms.CheckBox c_Menu7;
        private System.Windows.Forms.TextBox t_Purpose7;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox t_Number7;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.CheckBox c_Button7;
        private System.Windows.Forms.TextBox t_Menu8;
        private System.Windows.Forms.CheckBox c_Menu8;
        private System.Windows.Forms.TextBox t_Purpose8;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox t_Number8;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.CheckBox c_Button8;
        private System.Windows.Forms.TextBox t_Menu9;
        private System.Windows.Forms.CheckBox c_Menu9;
        private System.Windows.Forms.TextBox t_Purpose9;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox t_Number9;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.CheckBox c_Button9;
        private System.Windows.Forms.ComboBox cb_Lang;
        private System.Windows.Forms.CheckBox c_SingleShot1;
        private System.Windows.Forms.CheckBox c_SingleShot2;
        private System.Windows.Forms.CheckBox c_SingleShot3;
        private System.Windows.Forms.CheckBox c_SingleShot4;
        private System.Windows.Forms.CheckBox c_SingleShot8;
        private System.Windows.Forms.CheckBox c_SingleShot7;
        private System.Windows.Forms.CheckBox c_SingleShot6;
        private System.Windows.Forms.CheckBox c_SingleShot5;
        private System.Windows.Forms.CheckBox c_SingleShot9;
    }
}
