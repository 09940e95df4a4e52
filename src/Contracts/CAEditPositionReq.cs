/*
 * A dialog that edits one requirement's level and which of the other requirements are its
 * prerequisites. The constructor stores the requirement and the candidate list, then LoadData
 * fills the level combo and a checkbox list with one row per candidate. Each row carries a new
 * CAPreReq that wraps its candidate. On Save the level is written back, every row goes to
 * AddPreReq or RemovePreReq by its check state, and UpdateItems runs. Only b_Save_Click changes
 * the requirement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace HQ.Contracts
{
	public class CAEditPositionReq : Form
	{
		/// <summary>
		/// The requirement being edited. It is changed in place, so the caller sees the edits
		/// through its own reference.
		/// </summary>
		private CAEditPosition.CAReq mReq;
		/// <summary>
		/// Candidate requirements. Each one becomes a list row, in this order.
		/// </summary>
		private List<CAEditPosition.CAReq> mAvailReqs;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lv_Reqs;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_Type;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_ReqLevel;

		public CAEditPositionReq(CAEditPosition.CAReq inReq, List<CAEditPosition.CAReq> inAvailReqs)
		{
			this.InitializeComponent();
			this.mReq = inReq;
			this.mAvailReqs = inAvailReqs;
			this.LoadData();
		}

		/// <summary>
		/// Not called by this form. Keeps every other checked candidate unless one of that
		/// candidate's own prerequisites already refers to inReq. After that, inReq is appended
		/// only when its Prereqs list is non-null and none of its prerequisites is in the result.
		/// For example, if inReq has prereqs [B] and B is checked with none, the result is [B]
		/// alone.
		/// </summary>
		public static List<CAEditPosition.CAReq> FindSuitablePreReqs(CAEditPosition.CAReq inReq, List<CAEditPosition.CAReq> inAvailReqs)
		{
			List<CAEditPosition.CAReq> list = new List<CAEditPosition.CAReq>();
			foreach (CAEditPosition.CAReq caReq in inAvailReqs)
			{
				if (caReq != inReq && caReq.Checked)
				{
					if (caReq.Prereqs != null)
					{
						bool flag = false;
						foreach (CAEditPosition.CAPreReq caPreReq in caReq.Prereqs)
						{
							if (caPreReq.Req == inReq)
							{
								flag = true;
								break;
							}
						}
						if (flag)
						{
							continue;
						}
					}
					list.Add(caReq);
				}
			}
			if (inReq.Prereqs != null)
			{
				bool flag2 = false;
				foreach (CAEditPosition.CAPreReq caPreReq2 in inReq.Prereqs)
				{
					foreach (CAEditPosition.CAReq listReq in list)
					{
						if (caPreReq2.Req == listReq)
						{
							flag2 = true;
							break;
						}
					}
				}
				if (!flag2)
				{
					list.Add(inReq);
				}
			}
			return list;
		}
		/// <summary>
		/// Levels map to combo indexes 0 Optional, 1 Recommended and 2 Mandatory. Any other level
		/// leaves the combo's starting selection, which b_Save_Click maps back to None when it is
		/// -1.
		/// </summary>
		private void LoadData()
		{
			switch (mReq.Level)
			{
			case CAEditPosition.CAReq.ELevel.Optional:
				this.cb_ReqLevel.SelectedIndex = 0;
				break;
			case CAEditPosition.CAReq.ELevel.Recommended:
				this.cb_ReqLevel.SelectedIndex = 1;
				break;
			case CAEditPosition.CAReq.ELevel.Mandatory:
				this.cb_ReqLevel.SelectedIndex = 2;
				break;
			}
			foreach (CAEditPosition.CAReq caReq in this.mAvailReqs)
			{
				string[] array = new string[2];
				array[0] = caReq.ItemName;
				array[1] = caReq.ItemType;
				PKListItem<CAEditPosition.CAPreReq> pklistItem = new PKListItem<CAEditPosition.CAPreReq>(caReq.Key, array);
				// A fresh wrapper per row. Any match against existing prerequisites is left to
				// AddPreReq and RemovePreReq.
				pklistItem.Data = new CAEditPosition.CAPreReq(caReq);
				lv_Reqs.Items.Add(pklistItem);
			}
			if (mReq.Prereqs != null)
			{
				foreach (CAEditPosition.CAPreReq caPreReq in mReq.Prereqs)
				{
					foreach (PKListItem<CAEditPosition.CAPreReq> pklistItem2 in lv_Reqs.Items)
					{
						// Prerequisites marked Deleted leave their row unchecked, so saving passes
						// them to RemovePreReq.
						if (caPreReq.Req == pklistItem2.Data.Req && !caPreReq.Deleted)
						{
							pklistItem2.Checked = true;
						}
					}
				}
			}
		}
		private void b_Save_Click(object sender, EventArgs e)
		{
			int selectedIndex = this.cb_ReqLevel.SelectedIndex;
			switch (selectedIndex)
			{
			case -1:
				mReq.Level = CAEditPosition.CAReq.ELevel.None;
				break;
			case 0:
				mReq.Level = CAEditPosition.CAReq.ELevel.Optional;
				break;
			case 1:
				mReq.Level = CAEditPosition.CAReq.ELevel.Recommended;
				break;
			case 2:
				mReq.Level = CAEditPosition.CAReq.ELevel.Mandatory;
				break;
			}
			// Every row is passed, checked or not.
			foreach (PKListItem<CAEditPosition.CAPreReq> pklistItem in lv_Reqs.Items)
			{
				CAEditPosition.CAPreReq caPreReq = pklistItem.Data;
				if (pklistItem.Checked)
				{
					mReq.AddPreReq(caPreReq);
				}
				else
				{
					mReq.RemovePreReq(caPreReq);
				}
			}
			mReq.UpdateItems();
			base.DialogResult = DialogResult.OK;
			base.Close();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAEditPositionReq));
			this.lv_Reqs = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Type = new System.Windows.Forms.ColumnHeader();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_ReqLevel = new System.Windows.Forms.ComboBox();
			base.SuspendLayout();
			resources.ApplyResources(this.lv_Reqs, "lv_Reqs");
			this.lv_Reqs.CheckBoxes = true;
			this.lv_Reqs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[2]
			{
				this.ch_Name,
				this.ch_Type
			});
			this.lv_Reqs.FullRowSelect = true;
			this.lv_Reqs.Name = "lv_Reqs";
			this.lv_Reqs.UseCompatibleStateImageBehavior = false;
			this.lv_Reqs.View = System.Windows.Forms.View.Details;
			resources.ApplyResources(this.ch_Name, "ch_Name");
			resources.ApplyResources(this.ch_Type, "ch_Type");
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.cb_ReqLevel, "cb_ReqLevel");
			this.cb_ReqLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_ReqLevel.FormattingEnabled = true;
			this.cb_ReqLevel.Items.AddRange(new object[3]
			{
				resources.GetString("cb_ReqLevel.Items"),
				resources.GetString("cb_ReqLevel.Items1"),
				resources.GetString("cb_ReqLevel.Items2")
			});
			this.cb_ReqLevel.Name = "cb_ReqLevel";
			base.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = this.b_Cancel;
			base.ControlBox = false;
			base.Controls.Add(this.cb_ReqLevel);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.b_Save);
			base.Controls.Add(this.b_Cancel);
			base.Controls.Add(this.lv_Reqs);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.Name = "CAEditPositionReq";
			base.ShowInTaskbar = false;
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
