/*
 * One editable row for an equipment item. It loads quantity and available counts from the given
 * data row, queries how many units are checked out and, for items requiring serial numbers, how
 * many undisposed serials exist, then shows a status line that flags inconsistencies. Editing any
 * of the four numeric boxes ticks the in-use check box, which marks the row for saving. Save
 * recomputes the checkout total and, when the counts imply different figures, updates the
 * equipment record and writes a history entry.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	public class InventoryLineItem : UserControl
	{
		private ConnMgr mConnMgr;

		private PrimaryKey mEqKey;

		private int mQuantity;

		private int mAvail;

		private int mCheckedOut;

		private bool mReqSN;

		/// <summary>
		/// Count of undisposed serial numbers. It is refreshed only when mReqSN is set and
		/// otherwise stays 0.
		/// </summary>
		private int mSerialNumbers;

		private IContainer components;

		private Label l_Name;

		private NumericUpDown num_Closet;

		private NumericUpDown num_Laundry;

		private NumericUpDown num_Other;

		private NumericUpDown num_Damaged;

		private Label l_Info;

		private CheckBox c_InUse;

		public InventoryLineItem(ConnMgr inConnMgr, DataRow inRow, int inIndex)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			// Even-indexed rows get a light blue background, so adjacent rows alternate.
			if (inIndex % 2 == 0)
			{
				BackColor = Color.FromArgb(224, 224, 255);
			}
			LoadData(inRow);
		}

		private void LoadData(DataRow inRow)
		{
			mEqKey = new PrimaryKey(inRow);
			mReqSN = Query.ExtractBool(inRow, "RequiresSN", inValueForNull: false);
			l_Name.Text = inRow["Descr"] as string;
			mQuantity = (int)inRow["Quantity"];
			mAvail = (int)inRow["Available"];
			ComputeCheckOutStats();
			ValidateData();
		}

		private void ComputeCheckOutStats()
		{
			string commandText = "SELECT SUM(Quantity) FROM eq_checkout WHERE FK_Equipment=@FK_Equipment";
			Query query = new Query(mConnMgr, commandText, "eq_checkout");
			query.AddInputParameter("@FK_Equipment", mEqKey);
			DataTable dataTable = query.Run();
			// SUM gives NULL when there are no checkout rows, which is mapped to 0. A non-null sum
			// arrives as decimal and is narrowed to int.
			mCheckedOut = ((dataTable.Rows.Count == 0 || dataTable.Rows[0].IsNull(0)) ? 0 : ((int)(decimal)dataTable.Rows[0][0]));
			if (mReqSN)
			{
				commandText = "SELECT COUNT(*) FROM serialnumbers WHERE FK_Equipment=@FK_Equipment AND Disposed=@Disposed";
				// Reuses the same query object for the serial count. COUNT(*) arrives as a long.
				query.Reset(commandText);
				query.AddInputParameter("@FK_Equipment", mEqKey);
				query.AddInputParameter("@Disposed", inValue: false);
				dataTable = query.Run();
				mSerialNumbers = (int)(long)dataTable.Rows[0][0];
			}
			query.Close();
		}

		private void ValidateData()
		{
			bool flag = false;
			string text;
			if (mReqSN)
			{
				string format = "[Q:{0}  A:{1} C:{2} S:{3}]";
				object[] args = new object[4] { mQuantity, mAvail, mCheckedOut, mSerialNumbers };
				text = string.Format(format, args);
			}
			else
			{
				string format2 = "[Q:{0}  A:{1} C:{2}]";
				object[] args = new object[3] { mQuantity, mAvail, mCheckedOut };
				text = string.Format(format2, args);
			}
			if (mAvail > mQuantity)
			{
				flag = true;
				text += " **Q/A mismatch";
			}
			// Every unit should be either checked out or available. For example, 3 checked out
			// plus 5 available against quantity 10 appends (3+5=10).
			if (mCheckedOut + mAvail != mQuantity)
			{
				flag = true;
				text += $" **C+A=Q mismatch ({mCheckedOut}+{mAvail}={mQuantity})";
			}
			if (mReqSN && mSerialNumbers != mQuantity)
			{
				flag = true;
				text += " **S=Q mismatch";
			}
			// Only ticked rows compare the four boxes against Available. For example, closet 4 +
			// laundry 2 + other 1 + damaged 1 = 8 must equal mAvail.
			if (c_InUse.Checked)
			{
				decimal d = 0m;
				decimal num2 = d + num_Closet.Value + num_Laundry.Value + num_Other.Value + num_Damaged.Value;
				if ((int)num2 != mAvail)
				{
					flag = true;
					text = text + " *Availability mismatch (total = " + num2.ToString() + ")";
				}
			}
			else if (mAvail < 0)
			{
				text += "  Check Available Quantity";
			}
			if (flag)
			{
				// Flagged rows show pink when unticked and red when ticked, since only ticked rows
				// are processed by Save.
				if (!c_InUse.Checked)
				{
					l_Info.ForeColor = Color.DeepPink;
				}
				else
				{
					l_Info.ForeColor = Color.Red;
				}
			}
			else
			{
				l_Info.ForeColor = Color.Black;
			}
			l_Info.Text = text;
		}

		public void Save()
		{
			if (!c_InUse.Checked)
			{
				return;
			}
			// Refreshes mCheckedOut just before writing, so the new totals use the current
			// checkout count.
			ComputeCheckOutStats();
			decimal d = 0m;
			decimal num = 0m;
			d += num_Closet.Value;
			d += num_Laundry.Value;
			d += num_Other.Value;
			num += num_Damaged.Value;
			// New quantity is checked out plus counted minus damaged, and new available is that
			// minus checked out. For example, 3 out, boxes 4+2+1 and 1 damaged give quantity 9 and
			// available 6.
			int num2 = mCheckedOut + (int)d - (int)num;
			int num3 = num2 - mCheckedOut;
			// The net change in quantity is passed as the history entry's quantity and is negative
			// when units were lost.
			int num4 = num2 - mQuantity;
			// Nothing is written when both figures already match the stored ones.
			if (mQuantity != num2 || mAvail != num3)
			{
				string commandText = "UPDATE equipment SET Quantity=@Quantity, Available=@Available WHERE " + PrimaryKey.WhereClause;
				NonQuery nonQuery = new NonQuery(mConnMgr, commandText);
				mEqKey.AddWhereParms(nonQuery);
				nonQuery.AddInputParameter("@Quantity", num2);
				nonQuery.AddInputParameter("@Available", num3);
				nonQuery.Run();
				nonQuery.Close();
				PrimaryKey inKey = mEqKey;
				ConnMgr inConnMgr = mConnMgr;
				Equipment.EEvents inEvent = Equipment.EEvents.eInventory;
				int inQuantity = num4;
				string format = "Inventory Reconciliation: Qty was {0} now {1}; Avail was {2} now {3}; Disposed of {4} damaged items";
				object[] args = new object[5] { mQuantity, num2, mAvail, num3, (int)num_Damaged.Value };
				Equipment.AddHistoryEntry(inKey, inConnMgr, inEvent, inQuantity, string.Format(format, args));
			}
		}

		private void num_Closet_ValueChanged(object sender, EventArgs e)
		{
			// Any value change ticks the row, so Save will process it.
			c_InUse.Checked = true;
			ValidateData();
		}

		private void num_Laundry_ValueChanged(object sender, EventArgs e)
		{
			c_InUse.Checked = true;
			ValidateData();
		}

		private void num_Other_ValueChanged(object sender, EventArgs e)
		{
			c_InUse.Checked = true;
			ValidateData();
		}

		private void num_Damaged_ValueChanged(object sender, EventArgs e)
		{
			c_InUse.Checked = true;
			ValidateData();
		}

		private void c_InUse_CheckedChanged(object sender, EventArgs e)
		{
			ValidateData();
		}

		private void num_Closet_KeyDown(object sender, KeyEventArgs e)
		{
			// A key press ticks the row even before the value changes.
			if (!c_InUse.Checked)
			{
				c_InUse.Checked = true;
			}
		}

		private void num_Laundry_KeyDown(object sender, KeyEventArgs e)
		{
			if (!c_InUse.Checked)
			{
				c_InUse.Checked = true;
			}
		}

		private void num_Other_KeyDown(object sender, KeyEventArgs e)
		{
			if (!c_InUse.Checked)
			{
				c_InUse.Checked = true;
			}
		}

		private void num_Damaged_KeyDown(object sender, KeyEventArgs e)
		{
			if (!c_InUse.Checked)
			{
				c_InUse.Checked = true;
			}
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
			this.l_Name = new System.Windows.Forms.Label();
			this.num_Closet = new System.Windows.Forms.NumericUpDown();
			this.num_Laundry = new System.Windows.Forms.NumericUpDown();
			this.num_Other = new System.Windows.Forms.NumericUpDown();
			this.num_Damaged = new System.Windows.Forms.NumericUpDown();
			this.l_Info = new System.Windows.Forms.Label();
			this.c_InUse = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.num_Closet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.num_Laundry)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.num_Other)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.num_Damaged)).BeginInit();
			this.SuspendLayout();
			// 
			// l_Name
			// 
			this.l_Name.Location = new System.Drawing.Point(25, 0);
			this.l_Name.Name = "l_Name";
			this.l_Name.Size = new System.Drawing.Size(250, 23);
			this.l_Name.TabIndex = 0;
			this.l_Name.Text = "Item Name";
			this.l_Name.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// num_Closet
			// 
			this.num_Closet.Location = new System.Drawing.Point(275, 1);
			this.num_Closet.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.num_Closet.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
			this.num_Closet.Name = "num_Closet";
			this.num_Closet.Size = new System.Drawing.Size(50, 20);
			this.num_Closet.TabIndex = 1;
			this.num_Closet.ValueChanged += new System.EventHandler(this.num_Closet_ValueChanged);
			this.num_Closet.KeyDown += new System.Windows.Forms.KeyEventHandler(this.num_Closet_KeyDown);
			// 
			// num_Laundry
			// 
			this.num_Laundry.Location = new System.Drawing.Point(325, 1);
			this.num_Laundry.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.num_Laundry.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
			this.num_Laundry.Name = "num_Laundry";
			this.num_Laundry.Size = new System.Drawing.Size(50, 20);
			this.num_Laundry.TabIndex = 2;
			this.num_Laundry.ValueChanged += new System.EventHandler(this.num_Laundry_ValueChanged);
			this.num_Laundry.KeyDown += new System.Windows.Forms.KeyEventHandler(this.num_Laundry_KeyDown);
			// 
			// num_Other
			// 
			this.num_Other.Location = new System.Drawing.Point(375, 1);
			this.num_Other.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.num_Other.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
			this.num_Other.Name = "num_Other";
			this.num_Other.Size = new System.Drawing.Size(50, 20);
			this.num_Other.TabIndex = 3;
			this.num_Other.ValueChanged += new System.EventHandler(this.num_Other_ValueChanged);
			this.num_Other.KeyDown += new System.Windows.Forms.KeyEventHandler(this.num_Other_KeyDown);
			// 
			// num_Damaged
			// 
			this.num_Damaged.Location = new System.Drawing.Point(425, 1);
			this.num_Damaged.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.num_Damaged.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
			this.num_Damaged.Name = "num_Damaged";
			this.num_Damaged.Size = new System.Drawing.Size(50, 20);
			this.num_Damaged.TabIndex = 4;
			this.num_Damaged.ValueChanged += new System.EventHandler(this.num_Damaged_ValueChanged);
			this.num_Damaged.KeyDown += new System.Windows.Forms.KeyEventHandler(this.num_Damaged_KeyDown);
			// 
			// l_Info
			// 
			this.l_Info.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.l_Info.Location = new System.Drawing.Point(481, 0);
			this.l_Info.Name = "l_Info";
			this.l_Info.Size = new System.Drawing.Size(316, 23);
			this.l_Info.TabIndex = 5;
			this.l_Info.Text = "Info";
			this.l_Info.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// c_InUse
			// 
			this.c_InUse.AutoSize = true;
			this.c_InUse.Location = new System.Drawing.Point(1, 4);
			this.c_InUse.Name = "c_InUse";
			this.c_InUse.Size = new System.Drawing.Size(15, 14);
			this.c_InUse.TabIndex = 0;
			this.c_InUse.UseVisualStyleBackColor = true;
			this.c_InUse.CheckedChanged += new System.EventHandler(this.c_InUse_CheckedChanged);
			// 
			// InventoryLineItem
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.c_InUse);
			this.Controls.Add(this.l_Info);
			this.Controls.Add(this.num_Damaged);
			this.Controls.Add(this.num_Other);
			this.Controls.Add(this.num_Laundry);
			this.Controls.Add(this.num_Closet);
			this.Controls.Add(this.l_Name);
			this.Name = "InventoryLineItem";
			this.Size = new System.Drawing.Size(800, 23);
			((System.ComponentModel.ISupportInitialize)(this.num_Closet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.num_Laundry)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.num_Other)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.num_Damaged)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
