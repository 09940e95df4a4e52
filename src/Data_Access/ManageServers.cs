/*
 * Shows the rows of the hqservers table as one panel per server in a dialog, then on save picks
 * the active read server and write server for the ServerManager. Each ManageServerPanel finds its
 * row's server among the manager's known servers by key, or builds a new Server from the row. It
 * displays the address, port, encryption and read/write ability, and tracks whether the server was
 * active when loaded. ManageServers queries the table, builds the panels and filters them. On save
 * it picks the two servers in two passes, then asks every panel to save its own state.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;


namespace HQ.Data_Access
{
	public class ManageServerPanel: UserControl
	{
		/// <summary>
		/// Values index imageList1 in the order of the SetKeyName calls in InitializeComponent.
		/// eNone is -1 so that SetImage can hide the picture box instead of indexing.
		/// </summary>
		private enum Images
		{
			eNone = -1,
			eActive,
			eUnavailable,
			eAdded,
			eRemoved,
			eError,
			eWritable,
			eReadOnly
		}

		private ConnMgr				mConnMgr;
		private ServerManager		mServerManager;
		private ManageServers		mUI;
		/// <summary>
		/// True when this server was the manager's read-only or writeable server at load time.
		/// SetupIcon uses it to tell a kept or removed server from a newly added one.
		/// </summary>
		private bool				WasActive;

		private IContainer			components;
		private Label				l_Name;
		private CheckBox			c_Active;
		private CheckBox			c_Enabled;
		private Label				label1;
		private PictureBox			pb_Status;
		private ImageList			imageList1;
		private Label				l_RW;
		private Label				label2;
		private Label				label3;
		private Label				l_Warning;
		private Label				l_Addr;
		private Label				l_Port;
		private PictureBox			pb_Type;
		private Label				l_Enc;
		private Label				label5;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PrimaryKey			Key {get; private set;}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Server				Server {get; private set;}

		public ManageServerPanel(ConnMgr inConnMgr, DataRow inRow, ManageServers inUI, ServerManager inServerManager, int inIndex)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mUI = inUI;
			mServerManager = inServerManager;

			LoadData(inRow, inIndex);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ServerIsActive
		{
			get
			{
				return c_Active.Checked;
			}
			set
			{
				c_Active.Checked = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Available {get; private set;}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DidExist {get; private set;}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CanRead {get; private set;}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CanWrite {get; private set;}

		private void LoadData(DataRow inRow, int inIndex)
		{
			// Compared against each known server's Key below to decide whether this row is already
			// managed.
			Key = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);

			l_Name.Text = inRow["Name"] as string;
			l_Addr.Text = inRow["Address"] as string;
			// A null Port shows the text "default port" instead of a number.
			l_Port.Text = (inRow.IsNull("Port") ? "default port" : ((int)inRow["Port"]).ToString());
			l_Enc.Text = Query.ExtractBool(inRow, "UseSSL", false) ? "SSL" : "none";

			if (!inRow.IsNull("LastSlaveWarning"))
			{
				l_Warning.Text = ((DateTime)inRow["LastSlaveWarning"]).ToString();
			}

			// The first server with a matching key wins. DidExist stays false when none matches.
			foreach (Server server in mServerManager.Servers)
			{
				if (server.Key == Key)
				{
					DidExist = true;
					Server = server;
					break;
				}
			}

			if (Server == null)
			{
				// A server unknown to the manager is only added to it in Save, and only if it is
				// activated.
				Server = new Server(mConnMgr, Key, inRow);
			}

			c_Enabled.Checked = Server.Enabled;

			// Reference comparison against the manager's two current servers.
			if (mServerManager.ReadonlyServer == Server || mServerManager.WriteableServer == Server)
			{
				WasActive = true;
				c_Active.Checked = true;
			}

			Available = Query.ExtractBool(inRow, "Active", false);

			// A row not marked Active in the table cannot be checked active from this state.
			if (!Available)
				c_Active.Enabled = false;

			CanRead = Query.ExtractBool(inRow, "CanRead", false);
			CanWrite = Query.ExtractBool(inRow, "CanWrite", false);

			// Write-only shows the same icon as read-write. Rows with neither flag fall through to
			// "Read only".
			if (CanRead && CanWrite)
			{
				l_RW.Text = "Read-Write";
				pb_Type.Image = imageList1.Images[(int)Images.eWritable];
			}
			else if (CanWrite)
			{
				l_RW.Text = "Write only";
				pb_Type.Image = imageList1.Images[(int)Images.eWritable];
			}
			else
			{
				l_RW.Text = "Read only";
				pb_Type.Image = imageList1.Images[(int)Images.eReadOnly];
			}

			if (!Server.Valid)
			{
				c_Enabled.ForeColor = Color.Red;
				l_RW.Text += " (ERROR, check slave process)";
			}

			SetupIcon();

			// Grey means unavailable, cyan-tinted means already known, and red-tinted means new.
			// Even and odd indexes alternate shades, so an available known server at index 3 gets
			// (223, 255, 255).
			if (!Available)
				BackColor = (inIndex % 2 == 0) ? Color.FromArgb(239, 239, 239) : Color.FromArgb(223, 223, 223);
			else if (DidExist)
				BackColor = (inIndex % 2 == 0) ? Color.FromArgb(239, 255, 255) : Color.FromArgb(223, 255, 255);
			else
				BackColor = (inIndex % 2 == 0) ? Color.FromArgb(255, 239, 239) : Color.FromArgb(255, 223, 223);
		}

		private void SetImage(Images inImage)
		{
			pb_Status.Visible = (inImage != Images.eNone);

			if (!pb_Status.Visible)
				return;

			pb_Status.Image = imageList1.Images[(int)inImage];
		}

		private void SetupIcon()
		{
			// Being disabled or unavailable takes precedence over any active or inactive state.
			if (!c_Enabled.Checked || !Available)
			{
				SetImage(Images.eUnavailable);
				return;
			}

			if (c_Active.Checked)
			{
				if (WasActive)
				{
					SetImage(Images.eActive);
					return;
				}
				else
				{
					SetImage(Images.eAdded);
					return;
				}
			}
			else
			{
				if (WasActive)
				{
					SetImage(Images.eRemoved);
					return;
				}
				else
				{
					SetImage(Images.eNone);
					return;
				}
			}
		}

		private void c_Active_CheckedChanged(object sender, EventArgs e)
		{
			if (c_Active.Checked)
			{
				// Only servers unknown to the manager ask for confirmation. Answering No unchecks
				// the box, which re-enters this handler with Checked false and refreshes the icon.
				if (!DidExist)
				if (MessageBox.Show(mUI,
					"This server is not designated for use at this time.  " +
					"Are you sure that you want to activate it?\r\n\r\n" +
					"This will not permantely active this server.  It will only be available during this session.",
					"Activate Server",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) == DialogResult.No)
				{
					c_Active.Checked = false;
					return;
				}

				mUI.ServerWillBeActive(this);
			}

			SetupIcon();
		}

		private void c_Enabled_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecking Active here raises c_Active_CheckedChanged as well.
			if (!c_Enabled.Checked)
			{
				c_Active.Enabled = false;
				c_Active.Checked = false;
			}
			else
			{
				c_Active.Enabled = true;
			}

			SetupIcon();
		}

		public void Save()
		{
			// Only a new server that is active is handed to the manager. Every panel writes its
			// enabled state through Server.Enable.
			if (!DidExist)
			if (c_Active.Checked)
			{
				mServerManager.AddServer(Server);
			}

			Server.Enable(mConnMgr, c_Enabled.Checked);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ManageServerPanel));
			l_Name = new Label();
			c_Active = new CheckBox();
			c_Enabled = new CheckBox();
			label1 = new Label();
			pb_Status = new PictureBox();
			imageList1 = new ImageList(components);
			l_RW = new Label();
			label2 = new Label();
			label3 = new Label();
			l_Warning = new Label();
			l_Addr = new Label();
			l_Port = new Label();
			pb_Type = new PictureBox();
			l_Enc = new Label();
			label5 = new Label();
			((ISupportInitialize)pb_Status).BeginInit();
			((ISupportInitialize)pb_Type).BeginInit();
			SuspendLayout();

			resources.ApplyResources(l_Name, "l_Name");
			l_Name.Name = "l_Name";

			resources.ApplyResources(c_Active, "c_Active");
			c_Active.Name = "c_Active";
			c_Active.UseVisualStyleBackColor = true;
			c_Active.CheckedChanged += new EventHandler(c_Active_CheckedChanged);

			resources.ApplyResources(c_Enabled, "c_Enabled");
			c_Enabled.Checked = true;
			c_Enabled.CheckState = CheckState.Checked;
			c_Enabled.Name = "c_Enabled";
			c_Enabled.UseVisualStyleBackColor = true;
			c_Enabled.CheckedChanged += new EventHandler(c_Enabled_CheckedChanged);

			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";

			resources.ApplyResources(pb_Status, "pb_Status");
			pb_Status.Name = "pb_Status";
			pb_Status.TabStop = false;

			imageList1.ColorDepth = ColorDepth.Depth8Bit;
			imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
			imageList1.TransparentColor = Color.Transparent;
			imageList1.Images.SetKeyName(0, "confirm.png");
			imageList1.Images.SetKeyName(1, "delete.png");
			imageList1.Images.SetKeyName(2, "add.png");
			imageList1.Images.SetKeyName(3, "subtract.png");
			imageList1.Images.SetKeyName(4, "alert.png");
			imageList1.Images.SetKeyName(5, "save.png");
			imageList1.Images.SetKeyName(6, "search.png");

			resources.ApplyResources(l_RW, "l_RW");
			l_RW.Name = "l_RW";

			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";

			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";

			resources.ApplyResources(l_Warning, "l_Warning");
			l_Warning.Name = "l_Warning";

			resources.ApplyResources(l_Addr, "l_Addr");
			l_Addr.Name = "l_Addr";

			resources.ApplyResources(l_Port, "l_Port");
			l_Port.Name = "l_Port";

			resources.ApplyResources(pb_Type, "pb_Type");
			pb_Type.Name = "pb_Type";
			pb_Type.TabStop = false;

			resources.ApplyResources(l_Enc, "l_Enc");
			l_Enc.Name = "l_Enc";

			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";

			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			BorderStyle = BorderStyle.Fixed3D;
			Controls.Add(l_Enc);
			Controls.Add(label5);
			Controls.Add(pb_Type);
			Controls.Add(l_Port);
			Controls.Add(l_Addr);
			Controls.Add(l_Warning);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(l_RW);
			Controls.Add(pb_Status);
			Controls.Add(label1);
			Controls.Add(c_Enabled);
			Controls.Add(c_Active);
			Controls.Add(l_Name);
			Name = "ManageServerPanel";
			((ISupportInitialize)pb_Status).EndInit();
			((ISupportInitialize)pb_Type).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}

	public class ManageServers : Form
	{
		private ConnMgr				mConnMgr;
		private ServerManager		mServerManager;

		private IContainer			components;
		private Button				b_Save;
		private Button				b_Cancel;
		private Panel				p_Servers;
		private CheckBox			c_ShowAll;
		private CheckBox			c_EnableEnc;

		public ManageServers(ConnMgr inConnMgr, ServerManager inServerManager)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mServerManager = inServerManager;

			c_EnableEnc.Checked = Connection.gUseSSL;

			LoadServers();
		}

		private void LoadServers()
		{
			p_Servers.Controls.Clear();

			// Rows with Active set come first, so the index passed to each panel follows that
			// order.
			string sql = "SELECT *, NULL AS FK_Divisions, NULL AS FK_Users, NULL AS Subnet " +
							"FROM hqservers " +
							"ORDER BY Active DESC, Ordinal_, Name";
			Query query = new Query(mConnMgr, sql, "hqservers", false);
			DataTable table = query.Run();
			query.Close();

			int index = 0;

			foreach (DataRow row in table.Rows)
			{
				ManageServerPanel panel = new ManageServerPanel(mConnMgr, row, this, mServerManager, index++);

				// A panel is built for every row, but unless "show all" is checked only available,
				// already-known servers are shown.
				if (c_ShowAll.Checked || (panel.Available && panel.DidExist))
					PanelHelper.InsertNewControl(panel, p_Servers, false, true);
			}

			PanelHelper.ResizeControls(p_Servers);
		}

		public void ServerWillBeActive(ManageServerPanel inPanel)
		{
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			Connection.gUseSSL = c_EnableEnc.Checked;
			
			Server writableServer = null;
			Server readonlyServer = null;

			// The first pass prefers dedicated servers: the first active read-only panel supplies
			// the read server and the first active write-only panel the write server.
			foreach (ManageServerPanel panel in p_Servers.Controls)
			{
				if (!panel.ServerIsActive)
					continue;

				if (panel.CanRead && !panel.CanWrite)
					if (readonlyServer == null)
						readonlyServer = panel.Server;

				if (!panel.CanRead && panel.CanWrite)
					if (writableServer == null)
						writableServer = panel.Server;
			}

			// The second pass fills any role still empty from any active panel able to serve it.
			// With active A (read-write) and B (read only), pass one sets read to B and pass two
			// sets write to A.
			foreach (ManageServerPanel panel in p_Servers.Controls)
			{
				if (!panel.ServerIsActive)
					continue;

				if (panel.CanRead)
					if (readonlyServer == null)
						readonlyServer = panel.Server;

				if (panel.CanWrite)
					if (writableServer == null)
						writableServer = panel.Server;
			}

			// If either role is still empty, the method returns before any manager or panel state
			// is changed.
			if (readonlyServer == null || writableServer == null)
			{
				MessageBox.Show("At least one writable and one readable server must be selected.");
				return;
			}

			if (writableServer != mServerManager.WriteableServer)
				mServerManager.WriteableServer = writableServer;

			if (readonlyServer != mServerManager.ReadonlyServer)
				mServerManager.ReadonlyServer = readonlyServer;

			// Panels are saved after the roles are assigned, so newly activated servers are added
			// to the manager here.
			foreach (ManageServerPanel panel in p_Servers.Controls)
			{
				panel.Save();
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Rebuilding reloads the table, so checkbox changes not yet saved on the old panels are
		/// lost.
		/// </summary>
		private void c_ShowAll_CheckedChanged(object sender, EventArgs e)
		{
			LoadServers();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ManageServers));
			b_Save = new Button();
			b_Cancel = new Button();
			p_Servers = new Panel();
			c_ShowAll = new CheckBox();
			c_EnableEnc = new CheckBox();
			SuspendLayout();

			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.UseVisualStyleBackColor = true;
			b_Save.Click += new EventHandler(b_Save_Click);

			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.DialogResult = DialogResult.Cancel;
			b_Cancel.Name = "b_Cancel";
			b_Cancel.UseVisualStyleBackColor = true;

			resources.ApplyResources(p_Servers, "p_Servers");
			p_Servers.BackColor = Color.White;
			p_Servers.BorderStyle = BorderStyle.FixedSingle;
			p_Servers.Name = "p_Servers";

			resources.ApplyResources(c_ShowAll, "c_ShowAll");
			c_ShowAll.Name = "c_ShowAll";
			c_ShowAll.UseVisualStyleBackColor = true;
			c_ShowAll.CheckedChanged += new EventHandler(c_ShowAll_CheckedChanged);

			resources.ApplyResources(c_EnableEnc, "c_EnableEnc");
			c_EnableEnc.Name = "c_EnableEnc";
			c_EnableEnc.UseVisualStyleBackColor = true;

			AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = b_Cancel;
			ControlBox = false;
			Controls.Add(c_EnableEnc);
			Controls.Add(c_ShowAll);
			Controls.Add(p_Servers);
			Controls.Add(b_Cancel);
			Controls.Add(b_Save);
			Name = "ManageServers";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
