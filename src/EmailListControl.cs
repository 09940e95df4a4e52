/*
 * Edits one email address row for a parent record: a type combo, an address box, a fax flag, and a
 * password kept only in a field. The first two constructors leave mKey null, so ItemBaseForm.Save
 * inserts. The constructor taking a row takes its key from that row, so Save updates. Save builds
 * its SQL from GetSQLForSave and binds values in Setup, whose parameter names must match. For
 * employee links, RecordEvent logs the address and options.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
public class
EmailListControl : ItemBaseForm
{
	/// <summary>
	/// Has no on-screen control, so b_Password_Click sets Dirty by hand after a change.
	/// </summary>
	private string mPassword;
	private System.Windows.Forms.Label	label1;
	private System.Windows.Forms.Label	label3;
	private System.Windows.Forms.Button	b_Delete;
	private System.Windows.Forms.Panel	panel1;
	private System.Windows.Forms.ComboBox	tb_Descr;
	private System.Windows.Forms.PictureBox	img_Icon;
	private System.Windows.Forms.CheckBox	c_Fax;
	private System.Windows.Forms.Button	b_Password;
	private System.Windows.Forms.TextBox	tb_Address;

	public
	EmailListControl(ConnMgr inConnMgr)
	{
		InitializeComponent();
		MainForm.SetupEditMenu(this);
		new EmailFilter(tb_Address);
		LoadTypes(inConnMgr, "emailtypes", tb_Descr, true);
		SetupEvents();
		mDirty = false;
	}

	public
	EmailListControl(ConnMgr inConnMgr, string inType, string inAddress,
			string inPassword = null)
	{
		InitializeComponent();
		MainForm.SetupEditMenu(this);
		new EmailFilter(tb_Address);
		LoadTypes(inConnMgr, "emailtypes", tb_Descr, true);
		SetupEvents();
		tb_Address.Text = inAddress;
		// Set after LoadTypes so the caller's type replaces the first-item default; the
		// autocomplete handler may still complete it to a matching entry.
		tb_Descr.Text = inType;

		if (inPassword != null)
			mPassword = inPassword;

		// Marked dirty even if nothing is edited later, so the prefilled values get inserted on
		// Save.
		mDirty = true;
	}

	// Constructor from existing data
	public
	EmailListControl(DataRow inRow, ConnMgr inConnMgr)
	:
	base(inRow)
	{
		InitializeComponent();
		MainForm.SetupEditMenu(this);
		new EmailFilter(tb_Address);
		// Controls are filled before SetupEvents hooks TextChanged, so loading does not mark the
		// item dirty.
		tb_Descr.Text = Query.ExtractString(inRow, "Descr");
		tb_Address.Text = Query.ExtractString(inRow, "Address");
		mPassword = Query.ExtractString(inRow, "Password");
		EOptions	opts = (EOptions)(int)inRow["Options"];

		if (opts != EOptions.eNone)
			c_Fax.Checked = (opts & EOptions.eReceiveFaxes)
					!= EOptions.eNone;

		// false keeps the row's Descr instead of replacing it with the first type.
		LoadTypes(inConnMgr, "emailtypes", tb_Descr, false);
		SetupEvents();
		mDirty = false;
	}

	// Flags
	[FlagsAttribute] public enum
	EOptions
	{
		eNone			= 0,
		eReceiveFaxes 		= 1 << 0,
	};

	// Properties
	public override bool
	Delete
	{
		get
		{
			// A blank or whitespace address counts as deleted: "   " trims to "", so Save deletes
			// an existing row and skips a new one.
			return base.Delete || string.IsNullOrEmpty(Address);
		}
	}

	public string
	Descr
	{
		get
		{
			return tb_Descr.Text;
		}
	}

	public string
	Address
	{
		get
		{
			return tb_Address.Text.Trim();
		}
	}

	public EOptions
	Options
	{
		get
		{
			EOptions	r = EOptions.eNone;

			if (c_Fax.Checked)
				r |= EOptions.eReceiveFaxes;

			return r;
		}
	}

	// Abstract method implementations
	public override string
	HistoryName()
	{
		return "Email Address (" + Descr + ")";
	}

	protected override string
	Table()
	{
		return "emails";
	}

	protected override string
	GetSQLForSave()
	{
		// Save appends this after PrimaryKey.SetMod and before the link-key column; each parameter
		// here is bound in Setup.
		return "Address=@Address, Descr=@Descr, Options=@Options, Password=@Password";
	}

	protected override void
	Setup(NonQuery inQuery)
	{
		inQuery.AddInputParameter("@Address", Address);
		inQuery.AddInputParameter("@Descr", Descr);
		inQuery.AddInputParameter("@Options", (int)Options);
		inQuery.AddInputParameter("@Password", mPassword ?? "");
	}

	// Private methods
	protected void
	SetupEvents()
	{
		new EmailFilter(tb_Address);
		tb_Descr.TextChanged += new EventHandler(SetDirtyFlag);
		tb_Address.TextChanged += new EventHandler(SetDirtyFlag);
		b_Delete.Click += new EventHandler(HandleDelete);
		c_Fax.CheckedChanged += new EventHandler(SetDirtyFlag);
	}

	// History stuff
	protected override void
	RecordEvent(bool inDeleted, bool inUpdated, ConnMgr inConnMgr,
			PrimaryKey inLinkKey, ELinkTable inLinkTable)
	{
		if (inLinkTable != ELinkTable.eEmployees)
			return;

		string	details = "";

		if (inDeleted)
			details = "Deleted ";
		else if (inUpdated)
			details = "Updated ";
		else
			details = "Added ";

		details += HistoryName();
		details += "\n\n";
		details += Address;
		// Unlike the base version, the details add the address and options and use eEmailChanged.
		details += "\nOptions: " + Options.ToString();
		Employee.RecordEvent(inLinkKey, inConnMgr, Employee.EEvents.eEmailChanged,
				details);
	}

	// Component Designer generated code
	private void
	InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(
				typeof(EmailListControl));
		this.label1 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.tb_Address = new System.Windows.Forms.TextBox();
		this.b_Delete = new System.Windows.Forms.Button();
		this.panel1 = new System.Windows.Forms.Panel();
		this.tb_Descr = new System.Windows.Forms.ComboBox();
		this.img_Icon = new System.Windows.Forms.PictureBox();
		this.c_Fax = new System.Windows.Forms.CheckBox();
		this.b_Password = new System.Windows.Forms.Button();
		((System.ComponentModel.ISupportInitialize)(this.img_Icon)).BeginInit();
		this.SuspendLayout();
		//
		// label1
		//
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		//
		// label3
		//
		resources.ApplyResources(this.label3, "label3");
		this.label3.Name = "label3";
		//
		// tb_Address
		//
		resources.ApplyResources(this.tb_Address, "tb_Address");
		this.tb_Address.Name = "tb_Address";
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
		// img_Icon
		//
		resources.ApplyResources(this.img_Icon, "img_Icon");
		this.img_Icon.Name = "img_Icon";
		this.img_Icon.TabStop = false;
		this.img_Icon.Click += new System.EventHandler(this.img_Icon_Click);
		//
		// c_Fax
		//
		resources.ApplyResources(this.c_Fax, "c_Fax");
		this.c_Fax.Name = "c_Fax";
		this.c_Fax.UseVisualStyleBackColor = true;
		//
		// b_Password
		//
		resources.ApplyResources(this.b_Password, "b_Password");
		this.b_Password.Name = "b_Password";
		this.b_Password.UseVisualStyleBackColor = true;
		this.b_Password.Click += new System.EventHandler(this.b_Password_Click);
		//
		// EmailListControl
		//
		resources.ApplyResources(this, "$this");
		this.Controls.Add(this.b_Password);
		this.Controls.Add(this.c_Fax);
		this.Controls.Add(this.img_Icon);
		this.Controls.Add(this.tb_Descr);
		this.Controls.Add(this.panel1);
		this.Controls.Add(this.b_Delete);
		this.Controls.Add(this.tb_Address);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.label1);
		this.Name = "EmailListControl";
		((System.ComponentModel.ISupportInitialize)(this.img_Icon)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private void
	img_Icon_Click(object sender, EventArgs e)
	{
		try
		{
			System.Diagnostics.ProcessStartInfo	info =
					new System.Diagnostics.ProcessStartInfo(
					"mailto:" + tb_Address.Text);

			// Throws Win32Exception if link not valid
			info.UseShellExecute = true;
			// Any exception, including an invalid link, is shown in a message box and goes no
			// further.
			System.Diagnostics.Process.Start(info);
		}
		catch (Exception x)
		{
			MessageBox.Show("An error occurred while trying to process "
					+ "the mailto: URL.\r\n\r\n" + x.Message,
					"Error");
		}
	}

	private void
	b_Password_Click(object sender, EventArgs e)
	{
		GetString	gs = new GetString(GetString.EButtonStyle.eOKCancel,
					"Password",
					"Enter the password for this email account:",
					mPassword);

		// Only Cancel aborts; any other result stores the entered text, even if unchanged, and
		// marks the item dirty.
		if (gs.ShowDialog(ParentForm) == DialogResult.Cancel)
			return;

		mPassword = gs.String;
		Dirty = true;
	}
}
}
