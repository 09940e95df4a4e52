/*
 * Loads every row of the offenses table into an editable list, lets the user add, rename and mark
 * rows for deletion in memory, and writes the pending changes back only when Save is clicked. Each
 * row is held by an OffenseListViewItem that carries its key and its own New, Update and Delete
 * state, shown by its text colour. b_Save_Click walks the list and issues at most one DELETE,
 * INSERT or UPDATE per row; Cancel closes without touching the database.
 */
using HQ.Properties;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace HQ
{
	public partial class Define_Offenses : Form
	{
		private ConnMgr mConnMgr;

		public Define_Offenses ( ConnMgr inConnMgr )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The connection must be stored before LoadTypes runs, because its query uses it.
			mConnMgr = inConnMgr;
			LoadTypes();
		}

		protected void LoadTypes ( )
		{
			string CmdText = "SELECT * from offenses";
			Query Query = new Query(mConnMgr, CmdText, "offenses", false);
			DataTable Table = Query.Run();
			// The DataTable returned by Run is still read after Close.
			Query.Close();

			foreach (DataRow Row in Table.Rows)
			{
				// Rows read from the table get a key, so they count as existing rather than new.
				ListViewItem Item = new OffenseListViewItem(Row);
				lv_Items.Items.Add(Item);
			}
		}

		private void b_Delete_Click ( object sender, System.EventArgs e )
		{
			// Both a non-empty description box and a selected row are needed; otherwise the click
			// does nothing.
			if (tb_Descr.Text.Length == 0)
			{
				return;
			}

			if (lv_Items.SelectedItems.Count == 0)
			{
				return;
			}

			OffenseListViewItem Item = (OffenseListViewItem) lv_Items.SelectedItems[0];
			// Toggling means a second click unmarks the row; nothing is removed until Save.
			Item.Delete = !Item.Delete;
		}

		private void b_Update_Click ( object sender, System.EventArgs e )
		{
			if (tb_Descr.Text.Length == 0)
			{
				return;
			}

			if (lv_Items.SelectedItems.Count == 0)
			{
				return;
			}

			OffenseListViewItem Item = (OffenseListViewItem) lv_Items.SelectedItems[0];
			Item.Descr = tb_Descr.Text;
		}

		private void b_Add_Click ( object sender, System.EventArgs e )
		{
			if (tb_Descr.Text.Length == 0)
			{
				return;
			}

			// The new item has no key, so Save inserts it; an equal description already in the
			// list is not checked for.
			OffenseListViewItem Item = new OffenseListViewItem(tb_Descr.Text);
			lv_Items.Items.Add(Item);
		}

		private void b_Save_Click ( object sender, System.EventArgs e )
		{
			try
			{
				// Delete is tested first, so a marked row is never inserted or updated, and a new
				// row marked for deletion is simply dropped; a new row that was also renamed is
				// inserted once with its current text.
				foreach (OffenseListViewItem Item in lv_Items.Items)
				{
					if (Item.Delete)
					{
						if (!Item.New)
						{
							string CmdText = "DELETE FROM " + "offenses" + " WHERE " + PrimaryKey.WhereClause;
							NonQuery Cmd = new NonQuery(mConnMgr, CmdText);
							Item.Key.AddWhereParms(Cmd);
							// Each statement runs on its own, so an exception partway leaves the
							// earlier ones done and the form stays open.
							Cmd.Run();
						}
					}
					else if (Item.New)
					{
						string CmdText = "INSERT " + "offenses" + " SET Descr=@Descr, " + PrimaryKey.SetMod;
						NonQuery Cmd = new NonQuery(mConnMgr, CmdText);
						Cmd.AddInputParameter("@Descr", Item.Descr);
						Cmd.Run();
					}
					else if (Item.Update)
					{
						string CmdText = "UPDATE " + "offenses" + " SET Descr=@Descr, " + PrimaryKey.SetMod + " WHERE " + PrimaryKey.WhereClause;
						NonQuery Cmd = new NonQuery(mConnMgr, CmdText);
						Cmd.AddInputParameter("@Descr", Item.Descr);
						Item.Key.AddWhereParms(Cmd);
						Cmd.Run();
					}
				}
				// Reached only when every row was written without an exception.
				this.DialogResult = DialogResult.OK;	//  Save changes!
				this.Close();
			}
			catch (Exception Er)
			{
				MessageBox.Show(this, "An error occurred while saving the offense types.  Some changes may not have been saved.\n\n" + Er.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void lv_Items_SelectedIndexChanged ( object sender, System.EventArgs e )
		{
			if (lv_Items.SelectedItems.Count > 0)
			{
				// Copying the selected text into the box is what lets Add and Delete pass their
				// empty-text check.
				tb_Descr.Text = lv_Items.SelectedItems[0].Text;
			}
			else
			{
				tb_Descr.Text = "";
			}
		}

		private void lv_Items_DoubleClick ( object sender, System.EventArgs e )
		{
			lv_Items.SelectedItems[0].BeginEdit();
		}

		private void lv_Items_AfterLabelEdit ( object sender, System.Windows.Forms.LabelEditEventArgs e )
		{
			// Label is null when the edit is cancelled, leaving the row untouched.
			if (e.Label != null)
			{
				(lv_Items.Items[e.Item] as OffenseListViewItem).Descr = e.Label;
			}
		}

		protected class OffenseListViewItem : ListViewItem
		{
			/// <summary>
			/// Existing row: text from the Descr column, key built from the row, shown black.
			/// </summary>
			public OffenseListViewItem ( DataRow inRow ) : base(inRow["Descr"] as string)
			{
				mKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
				ForeColor = Color.Black;
			}

			/// <summary>
			/// A null key is what makes New true; new rows are shown blue.
			/// </summary>
			public OffenseListViewItem ( string inDescr ) : base(inDescr)
			{
				mKey = null;
				ForeColor = Color.Blue;
			}

			public PrimaryKey Key
			{
				get
				{
					return mKey;
				}
			}

			public string Descr
			{
				get
				{
					return Text;
				}
				set
				{
					// Any rename marks the row for UPDATE and shows it dark blue.
					Text = value;
					mUpdate = true;
					ForeColor = Color.DarkBlue;
				}
			}

			public bool New
			{
				get
				{
					return (mKey == null);
				}
			}

			public bool Update
			{
				get
				{
					return mUpdate;
				}
				set
				{
					mUpdate = value;
				}
			}

			public bool Delete
			{
				get
				{
					return mDelete;
				}
				set
				{
					mDelete = value;
					// Unmarking always returns to black, even for new or renamed rows; Invalidate
					// needs the item to be in a ListView.
					ForeColor = mDelete ? Color.Red : Color.Black;
					ListView.Invalidate();
				}
			}

			private PrimaryKey mKey;
			private bool mDelete;
			private bool mUpdate;
		}
	}
}
