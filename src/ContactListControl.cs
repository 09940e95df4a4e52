/*
 * Shows one contact as a read-only summary: a name label over a text box that lists addresses,
 * phone numbers, emails and notes. Each constructor wires the Delete and Edit buttons and then
 * calls LoadContact(). LoadContact() reads the contacts row by key and passes it to
 * LoadContact(DataRow), which runs three more queries keyed on mKey and rebuilds the text. Editing
 * goes through a modal EditContact dialog followed by a full reload. No insert or update SQL is
 * supplied, and this class never marks itself dirty.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using HQ.Data_Access;

namespace HQ
{
public class
ContactListControl : ItemBaseForm
{
	private ConnMgr	mConnMgr;
	private System.Windows.Forms.Button	b_Delete;
	private System.Windows.Forms.Button	b_Edit;
	private System.Windows.Forms.Label	l_Name;
	private System.Windows.Forms.TextBox	l_Details;
	private System.Windows.Forms.Panel	panel1;

	// Constructor for a new item
	public
	ContactListControl(PrimaryKey inKey, ConnMgr inConnMgr)
	:
	base(inKey)
	{
		InitializeComponent();
		MainForm.SetupEditMenu(this);
		Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		mConnMgr = inConnMgr;
		SetupEvents();
		LoadContact();
		// Loading fills controls only, so the control starts out clean.
		mDirty = false;
	}

	// Constructor from existing data
	public
	ContactListControl(DataRow inRow, ConnMgr inConnMgr)
	:
	base(inRow)
	{
		InitializeComponent();
		MainForm.SetupEditMenu(this);
		mConnMgr = inConnMgr;
		SetupEvents();
		LoadContact();
		mDirty = false;
	}

	// Private methods
	protected void
	LoadContact(DataRow inRow)
	{
		// First the name
		if ((inRow["LName"] as string).Length == 0)
			l_Name.Text = string.Format("{0}",
					inRow["Title"]);
		else
			l_Name.Text = string.Format("{1}, {2} {3} ({0})",
					inRow["Title"],
					inRow["LName"],
					inRow["FName"],
					inRow["MName"]);

		// And notes
		string notes = inRow["Comments"] as string;

		// Now accummulate the details which include addresses, numbers and emails
		ArrayList	a = new ArrayList();

		// Addresses...
		string	sql = "SELECT * FROM addresses WHERE FK_Contacts=@FK_Contacts";
		// By now l_Name holds "LName, FName MName (Title)", e.g. Smith, Ann B (Dr), or only Title
		// when LName is empty. Each address adds three lines: Descr with a colon, the indented
		// street, then indented City, State Zip.
		Query	reader = new Query(mConnMgr, sql, "addresses");
		reader.AddInputParameter("@FK_Contacts", mKey);
		DataTable	tbl = reader.Run();
		reader.Close();
		foreach (DataRow row in tbl.Rows)
		{
			a.Add(string.Format("{0}:", row["Descr"]));
			a.Add(string.Format("    {0}", row["Address"]));
			a.Add(string.Format("    {0}, {1} {2}", row["City"],
					row["State"], row["Zip"]));
		}

		// Now the phone numbers...
		sql = "SELECT * FROM phonenums WHERE FK_Contacts=@FK_Contacts";
		reader = new Query(mConnMgr, sql, "phonenums");
		reader.AddInputParameter("@FK_Contacts", mKey);
		tbl = reader.Run();
		reader.Close();

		// A blank line separates addresses from phones only when phone rows exist; emails follow
		// phones with no separator.
		if (tbl.Rows.Count > 0)
			a.Add("");

		foreach (DataRow row in tbl.Rows)
		{
			string	phone = row["Number"] as string;

			// Rows with an empty Number are skipped, their Descr and Ext included;
			// PhoneNumFilter.Format rewrites phone before it is shown.
			if (phone.Length > 0)
			{
				PhoneNumFilter.Format(phone,
						out phone);
				a.Add(string.Format("{0}: {1} {2}",
						row["Descr"], phone, row["Ext"]));
			}
		}

		// And finally the email addresses...
		sql = "SELECT * FROM emails WHERE FK_Contacts=@FK_Contacts";
		reader = new Query(mConnMgr, sql, "emails");
		reader.AddInputParameter("@FK_Contacts", mKey);
		tbl = reader.Run();
		reader.Close();

		foreach (DataRow row in tbl.Rows)
			a.Add(string.Format("{0}: {1}", row["Descr"],
					row["Address"]));

		// Append notes
		if (notes != null && notes.Length > 0)
		{
			a.Add("");
			a.Add(notes);
		}

		string[]	lines = new string[a.Count];

		// C# evaluates lines[i] before a[i++], so each pass copies a[i] into lines[i] and then
		// advances i; the loop body is empty.
		for (int i = 0; i < lines.Length; lines[i] = a[i++] as string);

		l_Details.Lines = lines;
	}

	protected void
	LoadContact()
	{
		string	sql = "SELECT * FROM contacts WHERE " +
				PrimaryKey.WhereClause;
		Query	reader = new Query(mConnMgr, sql, "contacts");
		mKey.AddWhereParms(reader);
		DataTable	tbl = reader.Run();
		reader.Close();
		// Takes the first row, expecting the key to match one contact.
		LoadContact(tbl.Rows[0]);
	}

	protected void
	SetupEvents()
	{
		b_Delete.Click += new EventHandler(HandleDelete);
		b_Edit.Click += new EventHandler(HandleEdit);
	}

	// Event Handlers
	protected void
	HandleEdit(object sender, EventArgs e)
	{
		// Only an OK result triggers a fresh read; Cancel leaves the display as it was.
		EditContact	edit = new EditContact(mConnMgr, mKey);

		if (edit.ShowDialog(this) == DialogResult.OK)
			LoadContact();
	}

	// Abstract method implementations
	public override string
	HistoryName()
	{
		return "Contact (" + l_Name.Text + ")";
	}

	protected override string
	Table()
	{
		return "contacts";
	}

	protected override string
	GetSQLForSave()
	{
		return null;
	}

	protected override void
	Setup(NonQuery inQuery)
	{
	}

	/// <summary>
	/// Empty override, so Save logs no event here, though its delete path still writes the employee
	/// history entry.
	/// </summary>
	protected override void
	RecordEvent(bool inDeleted, bool inUpdated, ConnMgr inConnMgr,
			PrimaryKey inLinkKey, ELinkTable inLinkTable)
	{
	}

	#region Component Designer generated code
	private void
	InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(
				typeof(ContactListControl));
		this.b_Delete = new System.Windows.Forms.Button();
		this.panel1 = new System.Windows.Forms.Panel();
		this.b_Edit = new System.Windows.Forms.Button();
		this.l_Name = new System.Windows.Forms.Label();
		this.l_Details = new System.Windows.Forms.TextBox();
		this.SuspendLayout();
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
		// b_Edit
		//
		resources.ApplyResources(this.b_Edit, "b_Edit");
		this.b_Edit.Name = "b_Edit";
		//
		// l_Name
		//
		resources.ApplyResources(this.l_Name, "l_Name");
		this.l_Name.Name = "l_Name";
		//
		// l_Details
		//
		resources.ApplyResources(this.l_Details, "l_Details");
		this.l_Details.Name = "l_Details";
		this.l_Details.ReadOnly = true;
		//
		// ContactListControl
		//
		resources.ApplyResources(this, "$this");
		this.Controls.Add(this.l_Details);
		this.Controls.Add(this.l_Name);
		this.Controls.Add(this.b_Edit);
		this.Controls.Add(this.panel1);
		this.Controls.Add(this.b_Delete);
		this.Name = "ContactListControl";
		this.ResumeLayout(false);
		this.PerformLayout();
	}
	#endregion

	private void
	DialNumberHandler(object sender, EventArgs e)
	{
		NORDADEXMenuItem<string>	item = sender as NORDADEXMenuItem<string>;

		if (item == null)
			return;

		VOIPDial.DialAsync(mConnMgr, item.Data,
				PrimaryKey.EOwner.eUnknown, null);
	}
}
}
