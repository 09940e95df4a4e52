using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ.Contracts
{
	/// <summary>
	/// Checked list of NAICS codes and groups. inCurrent are checked at the start; inAvailable, when
	/// given, limits the list to those codes (an item's codes come from its contract's), else every
	/// naics row is offered. Selected holds the checked codes (the objects of inCurrent where they
	/// stay checked, so their ca_naics keys are kept) plus inCurrent's unchecked ones marked Deleted.
	/// </summary>
	public class SelectNAICSCodes : Form
	{
		private ConnMgr mConnMgr;
		private List<NAICS> mCurrent;
		private List<NAICS> mSelected;
		private ListView lv_Codes;
		private Button b_Save;
		private Button b_Cancel;

		public SelectNAICSCodes(ConnMgr inConnMgr, List<NAICS> inCurrent, List<NAICS> inAvailable)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mCurrent = inCurrent;
			LoadCodes(inAvailable);
		}

		public List<NAICS> Selected
		{
			get { return mSelected; }
		}

		private void LoadCodes(List<NAICS> inAvailable)
		{
			List<NAICS> codes = new List<NAICS>();
			if (inAvailable != null)
			{
				foreach (NAICS code in inAvailable)
				{
					if (!code.Deleted)
						codes.Add(code);
				}
			}
			else
			{
				Query q = new Query(mConnMgr, "SELECT * FROM naics ORDER BY IsGroup DESC, Code, Name", "naics", false);
				DataTable dt = q.Run();
				q.Close();
				foreach (DataRow row in dt.Rows)
				{
					codes.Add(Query.ExtractBool(row, "IsGroup", false) ? new NAICSGroup(row) : new NAICS(row));
				}
			}

			lv_Codes.BeginUpdate();
			foreach (NAICS code in codes)
			{
				ListViewItem lvi = new ListViewItem(new string[] { code.Code, code.Title });
				lvi.Tag = FindCurrent(code.Key) ?? code;
				lvi.Checked = FindCurrent(code.Key) != null;
				lv_Codes.Items.Add(lvi);
			}
			lv_Codes.EndUpdate();
		}

		private NAICS FindCurrent(PrimaryKey inKey)
		{
			if (mCurrent != null)
			{
				foreach (NAICS code in mCurrent)
				{
					if (!code.Deleted && code.Key == inKey)
						return code;
				}
			}
			return null;
		}

		private NAICS LoadCode(PrimaryKey inKey)
		{
			Query q = new Query(mConnMgr, "SELECT * FROM naics WHERE " + PrimaryKey.WhereClause, "naics", false);
			inKey.AddWhereParms(q);
			DataRow row = q.Run().Rows[0];
			q.Close();
			return Query.ExtractBool(row, "IsGroup", false) ? new NAICSGroup(row) : new NAICS(row);
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			mSelected = new List<NAICS>();
			foreach (ListViewItem lvi in lv_Codes.Items)
			{
				if (!lvi.Checked)
					continue;
				NAICS code = (NAICS)lvi.Tag;
				if (FindCurrent(code.Key) == null)
				{
					// A newly checked code gets its own object, marked New so NAICS.Save links it
					// (one reached through inAvailable is the contract's, with the contract's link).
					code = LoadCode(code.Key);
					code.New = true;
				}
				mSelected.Add(code);
			}
			NAICS.Merge(mSelected, mCurrent);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.lv_Codes = new ListView();
			this.b_Save = new Button();
			this.b_Cancel = new Button();
			this.SuspendLayout();
			this.lv_Codes.CheckBoxes = true;
			this.lv_Codes.FullRowSelect = true;
			this.lv_Codes.View = View.Details;
			this.lv_Codes.Columns.Add("Code", 90);
			this.lv_Codes.Columns.Add("Title", 330);
			this.lv_Codes.Location = new System.Drawing.Point(12, 12);
			this.lv_Codes.Size = new System.Drawing.Size(440, 330);
			this.lv_Codes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lv_Codes.Name = "lv_Codes";
			this.b_Save.Location = new System.Drawing.Point(296, 352);
			this.b_Save.Size = new System.Drawing.Size(75, 23);
			this.b_Save.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.b_Save.Name = "b_Save";
			this.b_Save.Text = "OK";
			this.b_Save.Click += new EventHandler(this.b_Save_Click);
			this.b_Cancel.Location = new System.Drawing.Point(377, 352);
			this.b_Cancel.Size = new System.Drawing.Size(75, 23);
			this.b_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Text = "Cancel";
			this.b_Cancel.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.b_Save;
			this.CancelButton = this.b_Cancel;
			this.ClientSize = new System.Drawing.Size(464, 387);
			this.Controls.Add(this.lv_Codes);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Cancel);
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "SelectNAICSCodes";
			this.Text = "NAICS Codes";
			this.ResumeLayout(false);
		}
	}
}
