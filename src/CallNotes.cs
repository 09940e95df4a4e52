/*
 * Records a phone call with a person in a dialog. The constructor shows the phone's description
 * and formatted number when a phone key is given, and binds the type list to call types that are
 * not deprecated. Save requires a chosen type. It then saves a phone call event keyed by that type
 * and adds a history entry, both with the same description, and closes the dialog with OK.
 * HasHireRequest exposes the checkbox afterwards.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using HQ.ActionSys;

namespace HQ
{
	/// <summary>
	/// Notes of a phone call with a person: the kind of call (callnotes_types), what was said and
	/// whether the person asked to be hired. Saving records the phone call event, which triggers
	/// can match on the call type, and a history entry.
	/// </summary>
	public class CallNotes : Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;

		private Label l_Phone;
		private ComboBox cb_Type;
		private TextBox t_Notes;
		private CheckBox c_HireRequest;
		private Button b_Save;
		private Button b_Cancel;

		public CallNotes(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inPhoneKey, string inName)
		{
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			InitializeComponent();
			Text = "Call Notes - " + inName;

			if (inPhoneKey != null)
			{
				Query query = new Query(mConnMgr, "SELECT Descr, Number FROM phonenums WHERE " + PrimaryKey.WhereClause, "phonenums", false);
				inPhoneKey.AddWhereParms(query);
				DataTable phone = query.Run();
				query.Close();
				// The label stays empty unless exactly one phone row matches the key.
				if (phone.Rows.Count == 1)
					l_Phone.Text = string.Format("{0} {1}", phone.Rows[0]["Descr"], PhoneNumFilter.Format(phone.Rows[0]["Number"] as string));
			}

			Query types = new Query(mConnMgr, "SELECT PK_Index, Descr FROM callnotes_types WHERE Deprecated=@Deprecated ORDER BY Descr", "callnotes_types", false);
			types.AddInputParameter("@Deprecated", false);
			cb_Type.DisplayMember = "Descr";
			cb_Type.ValueMember = "PK_Index";
			cb_Type.DataSource = types.Run();
			types.Close();
		}

		/// <summary>
		/// The person asked to be hired during the call.
		/// </summary>
		public bool HasHireRequest
		{
			get { return c_HireRequest.Checked; }
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			// The combo is a drop-down list, so SelectedValue is null only when no type is
			// available or chosen.
			if (cb_Type.SelectedValue == null)
			{
				MessageBox.Show(this, "Please select the kind of call.", Text);
				return;
			}
			// Example: type "Follow-up" with the box checked gives "Phone call: Follow-up (hire
			// requested)". The event comments append the notes on a new line, while the history
			// entry gets them as a separate argument.
			string descr = "Phone call: " + cb_Type.Text;
			if (c_HireRequest.Checked)
				descr += " (hire requested)";

			Event call = new Event(Employee.EEvents.ePhoneCall, mEmployeeKey);
			call.Comments = descr + "\r\n" + t_Notes.Text;
			call.SetForeignKey(new PrimaryKey((long)cb_Type.SelectedValue, PrimaryKey.EOwner.eCallNoteType), PrimaryKey.EOwner.eCallNoteType);
			call.Save(mConnMgr);
			Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.ePhoneCall, descr, t_Notes.Text);

			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			Label label1 = new Label();
			Label label2 = new Label();
			l_Phone = new Label();
			cb_Type = new ComboBox();
			t_Notes = new TextBox();
			c_HireRequest = new CheckBox();
			b_Save = new Button();
			b_Cancel = new Button();
			SuspendLayout();

			l_Phone.Location = new Point(12, 9);
			l_Phone.Size = new Size(400, 18);
			l_Phone.Name = "l_Phone";

			label1.Text = "Call:";
			label1.AutoSize = true;
			label1.Location = new Point(12, 36);
			cb_Type.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Type.Location = new Point(70, 33);
			cb_Type.Size = new Size(250, 21);
			cb_Type.Name = "cb_Type";

			label2.Text = "Notes:";
			label2.AutoSize = true;
			label2.Location = new Point(12, 64);
			t_Notes.Multiline = true;
			t_Notes.ScrollBars = ScrollBars.Vertical;
			t_Notes.Location = new Point(12, 82);
			t_Notes.Size = new Size(400, 120);
			t_Notes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t_Notes.Name = "t_Notes";

			c_HireRequest.Text = "Asked to be hired";
			c_HireRequest.AutoSize = true;
			c_HireRequest.Location = new Point(12, 212);
			c_HireRequest.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			c_HireRequest.Name = "c_HireRequest";

			b_Save.Text = "Save";
			b_Save.Location = new Point(256, 238);
			b_Save.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			b_Save.Name = "b_Save";
			b_Save.Click += b_Save_Click;
			b_Cancel.Text = "Cancel";
			b_Cancel.DialogResult = DialogResult.Cancel;
			b_Cancel.Location = new Point(337, 238);
			b_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			b_Cancel.Name = "b_Cancel";

			CancelButton = b_Cancel;
			ClientSize = new Size(424, 273);
			Controls.Add(l_Phone);
			Controls.Add(label1);
			Controls.Add(cb_Type);
			Controls.Add(label2);
			Controls.Add(t_Notes);
			Controls.Add(c_HireRequest);
			Controls.Add(b_Save);
			Controls.Add(b_Cancel);
			Name = "CallNotes";
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
