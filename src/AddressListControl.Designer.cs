namespace HQ
{
  partial class AddressListControl
  {
    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddressListControl));
      this.l_Description = new System.Windows.Forms.Label();
      this.tb_Addr = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.tb_City = new System.Windows.Forms.TextBox();
      this.tb_Zip = new System.Windows.Forms.TextBox();
      this.b_Delete = new System.Windows.Forms.Button();
      this.panel1 = new System.Windows.Forms.Panel();
      this.tb_Descr = new System.Windows.Forms.ComboBox();
      this.b_Confirm = new System.Windows.Forms.Button();
      this.l_Hubzone = new System.Windows.Forms.Label();
      this.b_Map = new System.Windows.Forms.Button();
      this.img_Icon = new System.Windows.Forms.PictureBox();
      this.c_Primary = new System.Windows.Forms.CheckBox();
      this.c_Mailing = new System.Windows.Forms.CheckBox();
      this.c_Billing = new System.Windows.Forms.CheckBox();
      this.t_State = new System.Windows.Forms.TextBox();
      ((System.ComponentModel.ISupportInitialize)(this.img_Icon)).BeginInit();
      this.SuspendLayout();
      // 
      // l_Description
      // 
      resources.ApplyResources(this.l_Description, "l_Description");
      this.l_Description.Name = "l_Description";
      // 
      // tb_Addr
      // 
      this.tb_Addr.AcceptsReturn = true;
      resources.ApplyResources(this.tb_Addr, "tb_Addr");
      this.tb_Addr.Name = "tb_Addr";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // tb_City
      // 
      resources.ApplyResources(this.tb_City, "tb_City");
      this.tb_City.Name = "tb_City";
      // 
      // tb_Zip
      // 
      resources.ApplyResources(this.tb_Zip, "tb_Zip");
      this.tb_Zip.Name = "tb_Zip";
      // 
      // b_Delete
      // 
      resources.ApplyResources(this.b_Delete, "b_Delete");
      this.b_Delete.Name = "b_Delete";
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel1.Name = "panel1";
      // 
      // tb_Descr
      // 
      resources.ApplyResources(this.tb_Descr, "tb_Descr");
      this.tb_Descr.Name = "tb_Descr";
      this.tb_Descr.Sorted = true;
      // 
      // b_Confirm
      // 
      resources.ApplyResources(this.b_Confirm, "b_Confirm");
      this.b_Confirm.Name = "b_Confirm";
      this.b_Confirm.Click += new System.EventHandler(this.b_Confirm_Click);
      // 
      // l_Hubzone
      // 
      resources.ApplyResources(this.l_Hubzone, "l_Hubzone");
      this.l_Hubzone.ForeColor = System.Drawing.Color.Green;
      this.l_Hubzone.Name = "l_Hubzone";
      // 
      // b_Map
      // 
      resources.ApplyResources(this.b_Map, "b_Map");
      this.b_Map.Name = "b_Map";
      this.b_Map.Click += new System.EventHandler(this.b_Map_Click);
      // 
      // img_Icon
      // 
      resources.ApplyResources(this.img_Icon, "img_Icon");
      this.img_Icon.Name = "img_Icon";
      this.img_Icon.TabStop = false;
      this.img_Icon.Click += new System.EventHandler(this.img_Icon_Click);
      // 
      // c_Primary
      // 
      resources.ApplyResources(this.c_Primary, "c_Primary");
      this.c_Primary.Name = "c_Primary";
      this.c_Primary.UseVisualStyleBackColor = true;
      // 
      // c_Mailing
      // 
      resources.ApplyResources(this.c_Mailing, "c_Mailing");
      this.c_Mailing.Name = "c_Mailing";
      this.c_Mailing.UseVisualStyleBackColor = true;
      // 
      // c_Billing
      // 
      resources.ApplyResources(this.c_Billing, "c_Billing");
      this.c_Billing.Name = "c_Billing";
      this.c_Billing.UseVisualStyleBackColor = true;
      // 
      // t_State
      // 
      resources.ApplyResources(this.t_State, "t_State");
      this.t_State.Name = "t_State";
      // 
      // AddressListControl
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.t_State);
      this.Controls.Add(this.c_Billing);
      this.Controls.Add(this.c_Mailing);
      this.Controls.Add(this.c_Primary);
      this.Controls.Add(this.img_Icon);
      this.Controls.Add(this.b_Map);
      this.Controls.Add(this.l_Hubzone);
      this.Controls.Add(this.b_Confirm);
      this.Controls.Add(this.tb_Descr);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.b_Delete);
      this.Controls.Add(this.tb_Zip);
      this.Controls.Add(this.tb_City);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.tb_Addr);
      this.Controls.Add(this.l_Description);
      this.Name = "AddressListControl";
      ((System.ComponentModel.ISupportInitialize)(this.img_Icon)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label l_Description;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox tb_Addr;
    private System.Windows.Forms.TextBox tb_City;
    private System.Windows.Forms.TextBox tb_Zip;
    private System.Windows.Forms.Button b_Delete;
    private System.Windows.Forms.ComboBox tb_Descr;
    private System.Windows.Forms.Button b_Confirm;
    private System.Windows.Forms.Label l_Hubzone;
    private System.Windows.Forms.Button b_Map;
    private System.Windows.Forms.PictureBox img_Icon;
    private System.Windows.Forms.CheckBox c_Primary;
    private System.Windows.Forms.CheckBox c_Mailing;
    private System.Windows.Forms.CheckBox c_Billing;
    private System.Windows.Forms.TextBox t_State;
    private System.Windows.Forms.Panel panel1;
  }
}
