/*
 * Defines a fixed tool-window form with three tabs (overview, clients, locations), each holding
 * two detail-view lists and a set of count labels, and the client and location tabs each add a
 * pick-only drop-down. Text, sizes and positions come from the form's resource file, looked up by
 * each control's name, so the code here only builds the control tree and wires a few click events.
 */
using System;
using System.Windows.Forms;

namespace HQ.Polygraphs
{
	public class PolyStatus : Form
	{
		/// <summary>
		/// Owns the tab image list, so Dispose releases it along with the form.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private TabControl tabControl1;
		private TabPage tp_Overview;
		private TabPage tp_Clients;
		private TabPage tp_Locations;
		private ImageList il_Tabs;
		private Label label12;
		private Label label11;
		private ListView lv_OExaminers;
		private ListView lv_OUpcoming;
		private Label l_OLoggedIn;
		private Label label10;
		private Label l_OInProgress;
		private Label label8;
		private Label l_OOpen;
		private Label label6;
		private Label l_OCheckedIn;
		private Label label4;
		private Label l_OTotal;
		private Label label1;
		private ComboBox cb_Clients;
		private ComboBox cb_Locations;
		private Label label23;
		private Label label24;
		private ListView lv_CExaminers;
		private ListView lv_CUpcoming;
		private Label l_CLoggedIn;
		private Label label14;
		private Label l_CInProgress;
		private Label label16;
		private Label l_COpen;
		private Label label18;
		private Label l_CCheckedIn;
		private Label label20;
		private Label l_CTotal;
		private Label label22;
		private Label label25;
		private Label label26;
		private ListView lv_LExaminers;
		private ListView lv_LUpcoming;
		private Label l_LLoggedIn;
		private Label label28;
		private Label l_LInProgress;
		private Label label30;
		private Label l_LOpen;
		private Label label32;
		private Label l_LCheckedIn;
		private Label label34;
		private Label l_LTotal;
		private Label label36;

		public PolyStatus()
		{
			InitializeComponent();
		}

		private void l_CLoggedIn_Click(object sender, EventArgs e)
		{
		}

		private void l_CInProgress_Click(object sender, EventArgs e)
		{
		}

		private void l_COpen_Click(object sender, EventArgs e)
		{
		}

		private void l_CCheckedIn_Click(object sender, EventArgs e)
		{
		}

		private void l_CTotal_Click(object sender, EventArgs e)
		{
		}

		private void label34_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Disposes the container only when called from Dispose rather than a finalizer, then lets
		/// the base form release its own controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is suspended on the tab control, all three pages and the form while properties
		/// are applied, then resumed in the same order, so the form lays itself out only once at
		/// the end.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolyStatus));
			tabControl1 = new TabControl();
			tp_Overview = new TabPage();
			label12 = new Label();
			label11 = new Label();
			lv_OExaminers = new ListView();
			lv_OUpcoming = new ListView();
			l_OLoggedIn = new Label();
			label10 = new Label();
			l_OInProgress = new Label();
			label8 = new Label();
			l_OOpen = new Label();
			label6 = new Label();
			l_OCheckedIn = new Label();
			label4 = new Label();
			l_OTotal = new Label();
			label1 = new Label();
			tp_Clients = new TabPage();
			label23 = new Label();
			label24 = new Label();
			lv_CExaminers = new ListView();
			lv_CUpcoming = new ListView();
			l_CLoggedIn = new Label();
			label14 = new Label();
			l_CInProgress = new Label();
			label16 = new Label();
			l_COpen = new Label();
			label18 = new Label();
			l_CCheckedIn = new Label();
			label20 = new Label();
			l_CTotal = new Label();
			label22 = new Label();
			cb_Clients = new ComboBox();
			tp_Locations = new TabPage();
			label25 = new Label();
			label26 = new Label();
			lv_LExaminers = new ListView();
			lv_LUpcoming = new ListView();
			l_LLoggedIn = new Label();
			label28 = new Label();
			l_LInProgress = new Label();
			label30 = new Label();
			l_LOpen = new Label();
			label32 = new Label();
			l_LCheckedIn = new Label();
			label34 = new Label();
			l_LTotal = new Label();
			label36 = new Label();
			cb_Locations = new ComboBox();
			il_Tabs = new ImageList(components);
			tabControl1.SuspendLayout();
			tp_Overview.SuspendLayout();
			tp_Clients.SuspendLayout();
			tp_Locations.SuspendLayout();
			SuspendLayout();
			// 
			// tabControl1
			// 
			resources.ApplyResources(tabControl1, "tabControl1");
			tabControl1.Controls.Add(tp_Overview);
			tabControl1.Controls.Add(tp_Clients);
			tabControl1.Controls.Add(tp_Locations);
			tabControl1.ImageList = il_Tabs;
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			// 
			// tp_Overview
			// 
			resources.ApplyResources(tp_Overview, "tp_Overview");
			tp_Overview.Controls.Add(label12);
			tp_Overview.Controls.Add(label11);
			tp_Overview.Controls.Add(lv_OExaminers);
			tp_Overview.Controls.Add(lv_OUpcoming);
			tp_Overview.Controls.Add(l_OLoggedIn);
			tp_Overview.Controls.Add(label10);
			tp_Overview.Controls.Add(l_OInProgress);
			tp_Overview.Controls.Add(label8);
			tp_Overview.Controls.Add(l_OOpen);
			tp_Overview.Controls.Add(label6);
			tp_Overview.Controls.Add(l_OCheckedIn);
			tp_Overview.Controls.Add(label4);
			tp_Overview.Controls.Add(l_OTotal);
			tp_Overview.Controls.Add(label1);
			tp_Overview.Name = "tp_Overview";
			tp_Overview.UseVisualStyleBackColor = true;
			// 
			// label12
			// 
			resources.ApplyResources(label12, "label12");
			label12.Name = "label12";
			// 
			// label11
			// 
			resources.ApplyResources(label11, "label11");
			label11.Name = "label11";
			// 
			// lv_OExaminers
			// 
			resources.ApplyResources(lv_OExaminers, "lv_OExaminers");
			lv_OExaminers.FullRowSelect = true;
			lv_OExaminers.Name = "lv_OExaminers";
			lv_OExaminers.UseCompatibleStateImageBehavior = false;
			lv_OExaminers.View = View.Details;
			// 
			// lv_OUpcoming
			// 
			resources.ApplyResources(lv_OUpcoming, "lv_OUpcoming");
			lv_OUpcoming.FullRowSelect = true;
			lv_OUpcoming.Name = "lv_OUpcoming";
			lv_OUpcoming.UseCompatibleStateImageBehavior = false;
			lv_OUpcoming.View = View.Details;
			// 
			// l_OLoggedIn
			// 
			resources.ApplyResources(l_OLoggedIn, "l_OLoggedIn");
			l_OLoggedIn.Name = "l_OLoggedIn";
			// 
			// label10
			// 
			resources.ApplyResources(label10, "label10");
			label10.Name = "label10";
			// 
			// l_OInProgress
			// 
			resources.ApplyResources(l_OInProgress, "l_OInProgress");
			l_OInProgress.Name = "l_OInProgress";
			// 
			// label8
			// 
			resources.ApplyResources(label8, "label8");
			label8.Name = "label8";
			// 
			// l_OOpen
			// 
			resources.ApplyResources(l_OOpen, "l_OOpen");
			l_OOpen.Name = "l_OOpen";
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			// 
			// l_OCheckedIn
			// 
			resources.ApplyResources(l_OCheckedIn, "l_OCheckedIn");
			l_OCheckedIn.Name = "l_OCheckedIn";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// l_OTotal
			// 
			resources.ApplyResources(l_OTotal, "l_OTotal");
			l_OTotal.Name = "l_OTotal";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// tp_Clients
			// 
			resources.ApplyResources(tp_Clients, "tp_Clients");
			tp_Clients.Controls.Add(label23);
			tp_Clients.Controls.Add(label24);
			tp_Clients.Controls.Add(lv_CExaminers);
			tp_Clients.Controls.Add(lv_CUpcoming);
			tp_Clients.Controls.Add(l_CLoggedIn);
			tp_Clients.Controls.Add(label14);
			tp_Clients.Controls.Add(l_CInProgress);
			tp_Clients.Controls.Add(label16);
			tp_Clients.Controls.Add(l_COpen);
			tp_Clients.Controls.Add(label18);
			tp_Clients.Controls.Add(l_CCheckedIn);
			tp_Clients.Controls.Add(label20);
			tp_Clients.Controls.Add(l_CTotal);
			tp_Clients.Controls.Add(label22);
			tp_Clients.Controls.Add(cb_Clients);
			tp_Clients.Name = "tp_Clients";
			tp_Clients.UseVisualStyleBackColor = true;
			// 
			// label23
			// 
			resources.ApplyResources(label23, "label23");
			label23.Name = "label23";
			// 
			// label24
			// 
			resources.ApplyResources(label24, "label24");
			label24.Name = "label24";
			// 
			// lv_CExaminers
			// 
			resources.ApplyResources(lv_CExaminers, "lv_CExaminers");
			lv_CExaminers.FullRowSelect = true;
			lv_CExaminers.Name = "lv_CExaminers";
			lv_CExaminers.UseCompatibleStateImageBehavior = false;
			lv_CExaminers.View = View.Details;
			// 
			// lv_CUpcoming
			// 
			resources.ApplyResources(lv_CUpcoming, "lv_CUpcoming");
			lv_CUpcoming.FullRowSelect = true;
			lv_CUpcoming.Name = "lv_CUpcoming";
			lv_CUpcoming.UseCompatibleStateImageBehavior = false;
			lv_CUpcoming.View = View.Details;
			// 
			// l_CLoggedIn
			// 
			resources.ApplyResources(l_CLoggedIn, "l_CLoggedIn");
			l_CLoggedIn.Name = "l_CLoggedIn";
			l_CLoggedIn.Click += l_CLoggedIn_Click;
			// 
			// label14
			// 
			resources.ApplyResources(label14, "label14");
			label14.Name = "label14";
			// 
			// l_CInProgress
			// 
			resources.ApplyResources(l_CInProgress, "l_CInProgress");
			l_CInProgress.Name = "l_CInProgress";
			l_CInProgress.Click += l_CInProgress_Click;
			// 
			// label16
			// 
			resources.ApplyResources(label16, "label16");
			label16.Name = "label16";
			// 
			// l_COpen
			// 
			resources.ApplyResources(l_COpen, "l_COpen");
			l_COpen.Name = "l_COpen";
			l_COpen.Click += l_COpen_Click;
			// 
			// label18
			// 
			resources.ApplyResources(label18, "label18");
			label18.Name = "label18";
			// 
			// l_CCheckedIn
			// 
			resources.ApplyResources(l_CCheckedIn, "l_CCheckedIn");
			l_CCheckedIn.Name = "l_CCheckedIn";
			l_CCheckedIn.Click += l_CCheckedIn_Click;
			// 
			// label20
			// 
			resources.ApplyResources(label20, "label20");
			label20.Name = "label20";
			// 
			// l_CTotal
			// 
			resources.ApplyResources(l_CTotal, "l_CTotal");
			l_CTotal.Name = "l_CTotal";
			l_CTotal.Click += l_CTotal_Click;
			// 
			// label22
			// 
			resources.ApplyResources(label22, "label22");
			label22.Name = "label22";
			// 
			// cb_Clients
			// 
			resources.ApplyResources(cb_Clients, "cb_Clients");
			cb_Clients.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Clients.FormattingEnabled = true;
			cb_Clients.Name = "cb_Clients";
			// 
			// tp_Locations
			// 
			resources.ApplyResources(tp_Locations, "tp_Locations");
			tp_Locations.Controls.Add(label25);
			tp_Locations.Controls.Add(label26);
			tp_Locations.Controls.Add(lv_LExaminers);
			tp_Locations.Controls.Add(lv_LUpcoming);
			tp_Locations.Controls.Add(l_LLoggedIn);
			tp_Locations.Controls.Add(label28);
			tp_Locations.Controls.Add(l_LInProgress);
			tp_Locations.Controls.Add(label30);
			tp_Locations.Controls.Add(l_LOpen);
			tp_Locations.Controls.Add(label32);
			tp_Locations.Controls.Add(l_LCheckedIn);
			tp_Locations.Controls.Add(label34);
			tp_Locations.Controls.Add(l_LTotal);
			tp_Locations.Controls.Add(label36);
			tp_Locations.Controls.Add(cb_Locations);
			tp_Locations.Name = "tp_Locations";
			tp_Locations.UseVisualStyleBackColor = true;
			// 
			// label25
			// 
			resources.ApplyResources(label25, "label25");
			label25.Name = "label25";
			// 
			// label26
			// 
			resources.ApplyResources(label26, "label26");
			label26.Name = "label26";
			// 
			// lv_LExaminers
			// 
			resources.ApplyResources(lv_LExaminers, "lv_LExaminers");
			lv_LExaminers.FullRowSelect = true;
			lv_LExaminers.Name = "lv_LExaminers";
			lv_LExaminers.UseCompatibleStateImageBehavior = false;
			lv_LExaminers.View = View.Details;
			// 
			// lv_LUpcoming
			// 
			resources.ApplyResources(lv_LUpcoming, "lv_LUpcoming");
			lv_LUpcoming.FullRowSelect = true;
			lv_LUpcoming.Name = "lv_LUpcoming";
			lv_LUpcoming.UseCompatibleStateImageBehavior = false;
			lv_LUpcoming.View = View.Details;
			// 
			// l_LLoggedIn
			// 
			resources.ApplyResources(l_LLoggedIn, "l_LLoggedIn");
			l_LLoggedIn.Name = "l_LLoggedIn";
			// 
			// label28
			// 
			resources.ApplyResources(label28, "label28");
			label28.Name = "label28";
			// 
			// l_LInProgress
			// 
			resources.ApplyResources(l_LInProgress, "l_LInProgress");
			l_LInProgress.Name = "l_LInProgress";
			// 
			// label30
			// 
			resources.ApplyResources(label30, "label30");
			label30.Name = "label30";
			// 
			// l_LOpen
			// 
			resources.ApplyResources(l_LOpen, "l_LOpen");
			l_LOpen.Name = "l_LOpen";
			// 
			// label32
			// 
			resources.ApplyResources(label32, "label32");
			label32.Name = "label32";
			// 
			// l_LCheckedIn
			// 
			resources.ApplyResources(l_LCheckedIn, "l_LCheckedIn");
			l_LCheckedIn.Name = "l_LCheckedIn";
			// 
			// label34
			// 
			resources.ApplyResources(label34, "label34");
			label34.Name = "label34";
			label34.Click += label34_Click;
			// 
			// l_LTotal
			// 
			resources.ApplyResources(l_LTotal, "l_LTotal");
			l_LTotal.Name = "l_LTotal";
			// 
			// label36
			// 
			resources.ApplyResources(label36, "label36");
			label36.Name = "label36";
			// 
			// cb_Locations
			// 
			resources.ApplyResources(cb_Locations, "cb_Locations");
			cb_Locations.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Locations.FormattingEnabled = true;
			cb_Locations.Name = "cb_Locations";
			// 
			// il_Tabs
			// 
			il_Tabs.ColorDepth = ColorDepth.Depth8Bit;
			il_Tabs.ImageStream = (ImageListStreamer)resources.GetObject("il_Tabs.ImageStream");
			il_Tabs.TransparentColor = System.Drawing.Color.Transparent;
			il_Tabs.Images.SetKeyName(0, "users.png");
			il_Tabs.Images.SetKeyName(1, "client.png");
			il_Tabs.Images.SetKeyName(2, "site.png");
			// 
			// PolyStatus
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(tabControl1);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "PolyStatus";
			tabControl1.ResumeLayout(false);
			tp_Overview.ResumeLayout(false);
			tp_Overview.PerformLayout();
			tp_Clients.ResumeLayout(false);
			tp_Clients.PerformLayout();
			tp_Locations.ResumeLayout(false);
			tp_Locations.PerformLayout();
			ResumeLayout(false);
		}
	}
}
