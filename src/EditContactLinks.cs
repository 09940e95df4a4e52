using System;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Lists the locations (client, contract or site) a contact is linked to through contact_links and
	/// edits each link's options; a link can also be removed. OK saves the changes and hands back the
	/// selected link (or the one the dialog was opened on) as ModifiedLink, whose location
	/// EditContact then takes as the contact's own.
	/// </summary>
	public class EditContactLinks : Form
	{
		public class LinkData
		{
			public ContactLink.EOptions Options;
			public PrimaryKey ClientKey;
			public PrimaryKey ContractKey;
			public PrimaryKey SiteKey;
			public bool Removed;
		}

		private ConnMgr mConnMgr;
		private PrimaryKey mContactKey;
		private PrimaryKey mLinkKey;
		private bool mLoading;
		private PKListItem<LinkData> mModifiedLink;
		private ListView lv_Links;
		private CheckBox c_Primary;
		private CheckBox c_Unrestricted;
		private CheckBox c_Client;
		private Button b_Remove;
		private Button b_Save;
		private Button b_Cancel;

		public EditContactLinks(ConnMgr inConnMgr, PrimaryKey inContactKey, PrimaryKey inLinkKey)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mContactKey = inContactKey;
			mLinkKey = inLinkKey;
			LoadLinks();
		}

		public PKListItem<LinkData> ModifiedLink
		{
			get { return mModifiedLink; }
		}

		private void LoadLinks()
		{
			string sql = "SELECT contact_links.PK_Index, FO_LinkLoc, FK_LinkLoc, LinkOptions, " +
				"clients.PK_Index AS ClientKey, clients.Name AS ClientName, " +
				"contracts.PK_Index AS ContractKey, contracts.Name AS ContractName, " +
				"sites.PK_Index AS SiteKey, sites.Name AS SiteName " +
				"FROM contact_links " +
				"LEFT JOIN sites ON FO_LinkLoc=@eSite AND sites.PK_Index=FK_LinkLoc " +
				"LEFT JOIN contracts ON (FO_LinkLoc=@eContract AND contracts.PK_Index=FK_LinkLoc) OR contracts.PK_Index=sites.FK_Contracts " +
				"LEFT JOIN clients ON (FO_LinkLoc=@eClient AND clients.PK_Index=FK_LinkLoc) OR clients.PK_Index=contracts.FK_Clients " +
				"WHERE FK_Contacts=@FK_Contacts ORDER BY ClientName, ContractName, SiteName";
			Query q = new Query(mConnMgr, sql, "contact_links", false);
			q.AddInputParameter("@eSite", (int)PrimaryKey.EOwner.eSite);
			q.AddInputParameter("@eContract", (int)PrimaryKey.EOwner.eContract);
			q.AddInputParameter("@eClient", (int)PrimaryKey.EOwner.eClient);
			q.AddInputParameter("@FK_Contacts", mContactKey);
			DataTable dt = q.Run();
			q.Close();

			foreach (DataRow row in dt.Rows)
			{
				PrimaryKey.EOwner owner = (PrimaryKey.EOwner)(int)row["FO_LinkLoc"];
				LinkData data = new LinkData();
				data.Options = (ContactLink.EOptions)(row.IsNull("LinkOptions") ? 0 : (int)row["LinkOptions"]);
				data.ClientKey = row.IsNull("ClientKey") ? null : new PrimaryKey(row, "ClientKey");
				if (owner != PrimaryKey.EOwner.eClient)
					data.ContractKey = row.IsNull("ContractKey") ? null : new PrimaryKey(row, "ContractKey");
				if (owner == PrimaryKey.EOwner.eSite)
					data.SiteKey = row.IsNull("SiteKey") ? null : new PrimaryKey(row, "SiteKey");

				PKListItem<LinkData> lvi = new PKListItem<LinkData>(new PrimaryKey(row), new string[] {
					row["ClientName"] as string ?? "",
					data.ContractKey == null ? "" : row["ContractName"] as string,
					data.SiteKey == null ? "" : row["SiteName"] as string,
					"" });
				lvi.Data = data;
				ShowOptions(lvi);
				lv_Links.Items.Add(lvi);
				if (lvi.Key == mLinkKey)
					lvi.Selected = true;
			}
		}

		private static void ShowOptions(PKListItem<LinkData> inItem)
		{
			string text = "";
			if ((inItem.Data.Options & ContactLink.EOptions.Primary) != 0)
				text += "Primary ";
			if ((inItem.Data.Options & ContactLink.EOptions.Unrestricted) != 0)
				text += "Unrestricted ";
			if ((inItem.Data.Options & ContactLink.EOptions.Client) != 0)
				text += "Client";
			inItem.SubItems[3].Text = inItem.Data.Removed ? "(removed)" : text.Trim();
		}

		private PKListItem<LinkData> SelectedLink
		{
			get { return lv_Links.SelectedItems.Count == 1 ? (PKListItem<LinkData>)lv_Links.SelectedItems[0] : null; }
		}

		private void lv_Links_SelectedIndexChanged(object sender, EventArgs e)
		{
			PKListItem<LinkData> lvi = SelectedLink;
			mLoading = true;
			c_Primary.Checked = lvi != null && (lvi.Data.Options & ContactLink.EOptions.Primary) != 0;
			c_Unrestricted.Checked = lvi != null && (lvi.Data.Options & ContactLink.EOptions.Unrestricted) != 0;
			c_Client.Checked = lvi != null && (lvi.Data.Options & ContactLink.EOptions.Client) != 0;
			c_Primary.Enabled = c_Unrestricted.Enabled = c_Client.Enabled = b_Remove.Enabled = lvi != null && !lvi.Data.Removed;
			mLoading = false;
		}

		private void c_Option_CheckedChanged(object sender, EventArgs e)
		{
			PKListItem<LinkData> lvi = SelectedLink;
			if (mLoading || lvi == null)
				return;
			ContactLink.EOptions opts = 0;
			if (c_Primary.Checked)
				opts |= ContactLink.EOptions.Primary;
			if (c_Unrestricted.Checked)
				opts |= ContactLink.EOptions.Unrestricted;
			if (c_Client.Checked)
				opts |= ContactLink.EOptions.Client;
			// A contact has one primary location: checking it here clears it on the others.
			if ((opts & ContactLink.EOptions.Primary) != 0 && (lvi.Data.Options & ContactLink.EOptions.Primary) == 0)
			{
				foreach (PKListItem<LinkData> other in lv_Links.Items)
				{
					if (other != lvi && (other.Data.Options & ContactLink.EOptions.Primary) != 0)
					{
						other.Data.Options &= ~ContactLink.EOptions.Primary;
						other.Changed = true;
						ShowOptions(other);
					}
				}
			}
			lvi.Data.Options = opts;
			lvi.Changed = true;
			ShowOptions(lvi);
		}

		private void b_Remove_Click(object sender, EventArgs e)
		{
			PKListItem<LinkData> lvi = SelectedLink;
			if (lvi == null)
				return;
			lvi.Data.Removed = true;
			lvi.Changed = true;
			ShowOptions(lvi);
			lv_Links_SelectedIndexChanged(sender, e);
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			NonQuery nq = new NonQuery(mConnMgr);
			foreach (PKListItem<LinkData> lvi in lv_Links.Items)
			{
				if (!lvi.Changed)
					continue;
				nq.Reset(lvi.Data.Removed ? "DELETE FROM contact_links WHERE " + PrimaryKey.WhereClause
					: "UPDATE contact_links SET LinkOptions=@LinkOptions WHERE " + PrimaryKey.WhereClause);
				lvi.Key.AddWhereParms(nq);
				if (!lvi.Data.Removed)
					nq.AddInputParameter("@LinkOptions", (int)lvi.Data.Options);
				nq.Run();
			}
			nq.Close();

			mModifiedLink = SelectedLink;
			if (mModifiedLink == null)
			{
				foreach (PKListItem<LinkData> lvi in lv_Links.Items)
				{
					if (lvi.Key == mLinkKey)
						mModifiedLink = lvi;
				}
			}
			if (mModifiedLink != null && mModifiedLink.Data.Removed)
				mModifiedLink = null;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.lv_Links = new ListView();
			this.c_Primary = new CheckBox();
			this.c_Unrestricted = new CheckBox();
			this.c_Client = new CheckBox();
			this.b_Remove = new Button();
			this.b_Save = new Button();
			this.b_Cancel = new Button();
			this.SuspendLayout();
			this.lv_Links.FullRowSelect = true;
			this.lv_Links.HideSelection = false;
			this.lv_Links.MultiSelect = false;
			this.lv_Links.View = View.Details;
			this.lv_Links.Columns.Add("Client", 150);
			this.lv_Links.Columns.Add("Contract", 130);
			this.lv_Links.Columns.Add("Site", 130);
			this.lv_Links.Columns.Add("Options", 140);
			this.lv_Links.Location = new System.Drawing.Point(12, 12);
			this.lv_Links.Size = new System.Drawing.Size(570, 220);
			this.lv_Links.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lv_Links.Name = "lv_Links";
			this.lv_Links.SelectedIndexChanged += new EventHandler(this.lv_Links_SelectedIndexChanged);
			this.c_Primary.Location = new System.Drawing.Point(12, 242);
			this.c_Primary.Size = new System.Drawing.Size(100, 20);
			this.c_Primary.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.c_Primary.Name = "c_Primary";
			this.c_Primary.Text = "Primary";
			this.c_Primary.Enabled = false;
			this.c_Primary.CheckedChanged += new EventHandler(this.c_Option_CheckedChanged);
			this.c_Unrestricted.Location = new System.Drawing.Point(118, 242);
			this.c_Unrestricted.Size = new System.Drawing.Size(110, 20);
			this.c_Unrestricted.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.c_Unrestricted.Name = "c_Unrestricted";
			this.c_Unrestricted.Text = "Unrestricted";
			this.c_Unrestricted.Enabled = false;
			this.c_Unrestricted.CheckedChanged += new EventHandler(this.c_Option_CheckedChanged);
			this.c_Client.Location = new System.Drawing.Point(234, 242);
			this.c_Client.Size = new System.Drawing.Size(100, 20);
			this.c_Client.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.c_Client.Name = "c_Client";
			this.c_Client.Text = "Client";
			this.c_Client.Enabled = false;
			this.c_Client.CheckedChanged += new EventHandler(this.c_Option_CheckedChanged);
			this.b_Remove.Location = new System.Drawing.Point(340, 240);
			this.b_Remove.Size = new System.Drawing.Size(80, 23);
			this.b_Remove.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.b_Remove.Name = "b_Remove";
			this.b_Remove.Text = "Remove";
			this.b_Remove.Enabled = false;
			this.b_Remove.Click += new EventHandler(this.b_Remove_Click);
			this.b_Save.Location = new System.Drawing.Point(426, 272);
			this.b_Save.Size = new System.Drawing.Size(75, 23);
			this.b_Save.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.b_Save.Name = "b_Save";
			this.b_Save.Text = "OK";
			this.b_Save.Click += new EventHandler(this.b_Save_Click);
			this.b_Cancel.Location = new System.Drawing.Point(507, 272);
			this.b_Cancel.Size = new System.Drawing.Size(75, 23);
			this.b_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Text = "Cancel";
			this.b_Cancel.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.b_Save;
			this.CancelButton = this.b_Cancel;
			this.ClientSize = new System.Drawing.Size(594, 307);
			this.Controls.Add(this.lv_Links);
			this.Controls.Add(this.c_Primary);
			this.Controls.Add(this.c_Unrestricted);
			this.Controls.Add(this.c_Client);
			this.Controls.Add(this.b_Remove);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Cancel);
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "EditContactLinks";
			this.Text = "Contact Locations";
			this.ResumeLayout(false);
		}
	}
}
