using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Panels
{
	/// <summary>
	/// One person of a call list: title and name, then a link for each callable number that
	/// dials it through VOIPDial.
	/// </summary>
	public class PhoneNumDialer : UserControl
	{
		private ConnMgr mConnMgr;
		private PrimaryKey.EOwner mOwner;
		private PrimaryKey mOwnerKey;
		private Label l_Name;
		private Label l_Title;
		private int mNextTop;

		public PhoneNumDialer(ConnMgr inConnMgr, string inTitle, string inName, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			mConnMgr = inConnMgr;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;

			l_Name = new Label();
			l_Name.Name = "l_Name";
			l_Name.Text = inName;
			l_Name.Font = new Font(Font, FontStyle.Bold);
			l_Name.AutoSize = true;
			l_Name.Location = new Point(3, 3);
			l_Title = new Label();
			l_Title.Name = "l_Title";
			l_Title.Text = inTitle;
			l_Title.AutoSize = true;
			l_Title.Location = new Point(200, 3);
			Controls.Add(l_Name);
			Controls.Add(l_Title);

			mNextTop = 22;
			Height = mNextTop + 4;
		}

		public void AddNumber(string inDescr, string inNumber, string inExt)
		{
			if (string.IsNullOrEmpty(inNumber))
			{
				return;
			}
			string text = string.IsNullOrEmpty(inDescr) ? inNumber : inDescr + ": " + inNumber;
			if (!string.IsNullOrEmpty(inExt))
			{
				text += " x" + inExt;
			}
			LinkLabel link = new LinkLabel();
			link.Text = text;
			link.Tag = inNumber;
			link.AutoSize = true;
			link.Location = new Point(20, mNextTop);
			link.LinkClicked += new LinkLabelLinkClickedEventHandler(Number_LinkClicked);
			Controls.Add(link);

			mNextTop += 20;
			Height = mNextTop + 4;
			if (Parent is Panel panel)
			{
				PanelHelper.ReorderControls(panel);
			}
		}

		private void Number_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			VOIPDial.Dial(mConnMgr, (string)((LinkLabel)sender).Tag, mOwner, mOwnerKey);
		}
	}
}
