/*
 * Modal dialog for mapping a typed-in address. The user enters a description, street, city, state
 * and zip. Map It sends these to the Map form from MainForm.GetMap as an address with no database
 * key, drawn in the employee-address style and loaded at once. The dialog then closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace HQ
{

  //****************************************************************************************
  public class MapAddress : Form
  {
    private ConnMgr mConnMgr;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ComboBox cb_State;
    private System.Windows.Forms.TextBox tb_Zip;
    private System.Windows.Forms.TextBox tb_City;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox tb_Addr;
    private System.Windows.Forms.Label l_Description;
    private System.Windows.Forms.TextBox t_Descr;
    private System.Windows.Forms.Button b_MapIt;
    private System.Windows.Forms.Button b_Cancel;

    //***************************************************************************************
    public MapAddress(ConnMgr inConnMgr)
    {
      InitializeComponent();

      mConnMgr = inConnMgr;

      // Selects the first state entry that starts with "TX". If none matches, the list is left
      // with no selection.
      foreach (string state in this.cb_State.Items)
      {
        if (state.StartsWith("TX"))
        {
          this.cb_State.SelectedItem = state;
          break;
        }
      }
    }

    //***************************************************************************************
    private void b_MapIt_Click(object sender, EventArgs e)
    {
      // Only the first two characters of the state entry are passed, so entries must begin with
      // the code. Substring throws if the state text is shorter than two characters. The returned
      // point is ignored, so the dialog closes with OK even when no single match is found.
      MainForm.GetMap(mConnMgr).AddAddress(null, this.t_Descr.Text, this.tb_Addr.Text,
                                           this.tb_City.Text, this.cb_State.Text.Substring(0, 2),
                                           this.tb_Zip.Text, POI.EStyle.eEmployeeAddr, true);
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Designer components are released only on explicit disposal.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    //***************************************************************************************
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapAddress));
      this.cb_State = new System.Windows.Forms.ComboBox();
      this.tb_Zip = new System.Windows.Forms.TextBox();
      this.tb_City = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.tb_Addr = new System.Windows.Forms.TextBox();
      this.l_Description = new System.Windows.Forms.Label();
      this.t_Descr = new System.Windows.Forms.TextBox();
      this.b_MapIt = new System.Windows.Forms.Button();
      this.b_Cancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // cb_State
      // 
      resources.ApplyResources(this.cb_State, "cb_State");
      this.cb_State.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_State.Items.AddRange(new object[] {
            resources.GetString("cb_State.Items"),
            resources.GetString("cb_State.Items1"),
            resources.GetString("cb_State.Items2"),
            resources.GetString("cb_State.Items3"),
            resources.GetString("cb_State.Items4"),
            resources.GetString("cb_State.Items5"),
            resources.GetString("cb_State.Items6"),
            resources.GetString("cb_State.Items7"),
            resources.GetString("cb_State.Items8"),
            resources.GetString("cb_State.Items9"),
            resources.GetString("cb_State.Items10"),
            resources.GetString("cb_State.Items11"),
            resources.GetString("cb_State.Items12"),
            resources.GetString("cb_State.Items13"),
            resources.GetString("cb_State.Items14"),
            resources.GetString("cb_State.Items15"),
            resources.GetString("cb_State.Items16"),
            resources.GetString("cb_State.Items17"),
            resources.GetString("cb_State.Items18"),
            resources.GetString("cb_State.Items19"),
            resources.GetString("cb_State.Items20"),
            resources.GetString("cb_State.Items21"),
            resources.GetString("cb_State.Items22"),
            resources.GetString("cb_State.Items23"),
            resources.GetString("cb_State.Items24"),
            resources.GetString("cb_State.Items25"),
            resources.GetString("cb_State.Items26"),
            resources.GetString("cb_State.Items27"),
            resources.GetString("cb_State.Items28"),
            resources.GetString("cb_State.Items29"),
            resources.GetString("cb_State.Items30"),
            resources.GetString("cb_State.Items31"),
            resources.GetString("cb_State.Items32"),
            resources.GetString("cb_State.Items33"),
            resources.GetString("cb_State.Items34"),
            resources.GetString("cb_State.Items35"),
            resources.GetString("cb_State.Items36"),
            resources.GetString("cb_State.Items37"),
            resources.GetString("cb_State.Items38"),
            resources.GetString("cb_State.Items39"),
            resources.GetString("cb_State.Items40"),
            resources.GetString("cb_State.Items41"),
            resources.GetString("cb_State.Items42"),
            resources.GetString("cb_State.Items43"),
            resources.GetString("cb_State.Items44"),
            resources.GetString("cb_State.Items45"),
            resources.GetString("cb_State.Items46"),
            resources.GetString("cb_State.Items47"),
            resources.GetString("cb_State.Items48"),
            resources.GetString("cb_State.Items49"),
            resources.GetString("cb_State.Items50")});
      this.cb_State.Name = "cb_State";
      // 
      // tb_Zip
      // 
      resources.ApplyResources(this.tb_Zip, "tb_Zip");
      this.tb_Zip.Name = "tb_Zip";
      // 
      // tb_City
      // 
      resources.ApplyResources(this.tb_City, "tb_City");
      this.tb_City.Name = "tb_City";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // tb_Addr
      // 
      this.tb_Addr.AcceptsReturn = true;
      resources.ApplyResources(this.tb_Addr, "tb_Addr");
      this.tb_Addr.Name = "tb_Addr";
      // 
      // l_Description
      // 
      resources.ApplyResources(this.l_Description, "l_Description");
      this.l_Description.Name = "l_Description";
      // 
      // t_Descr
      // 
      resources.ApplyResources(this.t_Descr, "t_Descr");
      this.t_Descr.Name = "t_Descr";
      // 
      // b_MapIt
      // 
      resources.ApplyResources(this.b_MapIt, "b_MapIt");
      this.b_MapIt.Name = "b_MapIt";
      this.b_MapIt.UseVisualStyleBackColor = true;
      this.b_MapIt.Click += new System.EventHandler(this.b_MapIt_Click);
      // 
      // b_Cancel
      // 
      resources.ApplyResources(this.b_Cancel, "b_Cancel");
      this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.b_Cancel.Name = "b_Cancel";
      this.b_Cancel.UseVisualStyleBackColor = true;
      // 
      // MapAddress
      // 
      this.AcceptButton = this.b_MapIt;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.b_Cancel;
      this.ControlBox = false;
      this.Controls.Add(this.b_Cancel);
      this.Controls.Add(this.b_MapIt);
      this.Controls.Add(this.t_Descr);
      this.Controls.Add(this.cb_State);
      this.Controls.Add(this.tb_Zip);
      this.Controls.Add(this.tb_City);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.tb_Addr);
      this.Controls.Add(this.l_Description);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "MapAddress";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
