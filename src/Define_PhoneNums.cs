/*
 * Edits the phonenumtypes table through a list of rows: each row is loaded with its key, the user
 * adds, renames or marks rows for deletion in memory, and Save writes the changes back.
 * PhoneNumsListViewItem holds each row's key and its New, Update and Delete flags, with the text
 * colour showing which applies. Only b_Save_Click touches the database after loading, issuing at
 * most one statement per changed row; Cancel closes and leaves the table as it was.
 */
using HQ.Properties;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace HQ
{
	public partial class Define_PhoneNums : Form
	{
		private ConnMgr mConnMgr;

		public Define_PhoneNums ( ConnMgr inConnMgr )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Set before LoadTypes, which builds its query from this connection.
			mConnMgr = inConnMgr;
			LoadTypes();
		}

		protected void LoadTypes ( )
		{
			string CmdText = "SELECT * from phonenumtypes";
			Query Query = new Query(mConnMgr, CmdText, "phonenumtypes", false);
			DataTable Table = Query.Run();
			// The table is read after the query is closed.
			Query.Close();

			foreach (DataRow Row in Table.Rows)
			{
				// Loaded rows carry a key, so Save treats them as existing.
				ListViewItem Item = new PhoneNumsListViewItem(Row);
				lv_Items.Items.Add(Item);
			}
		}

		private void b_Delete_Click ( object sender, System.EventArgs e )
		{
			// Does nothing unless the box holds text and a row is selected.
			if (tb_Descr.Text.Length == 0)
			{
				return;
			}

			if (lv_Items.SelectedItems.Count == 0)
			{
				return;
			}

			PhoneNumsListViewItem Item = (PhoneNumsListViewItem) lv_Items.SelectedItems[0];
			// A second click clears the mark; the row stays in the list until Save.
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

			PhoneNumsListViewItem Item = (PhoneNumsListViewItem) lv_Items.SelectedItems[0];
			Item.Descr = tb_Descr.Text;
		}

		private void b_Add_Click ( object sender, System.EventArgs e )
		{
			if (tb_Descr.Text.Length == 0)
			{
				return;
			}

			// Keyless item, so Save will INSERT it.
			PhoneNumsListViewItem Item = new PhoneNumsListViewItem(tb_Descr.Text);
			lv_Items.Items.Add(Item);
		}

		private void b_Save_Click ( object sender, System.EventArgs e )
		{
			try
			{
				// Order of tests matters: a deleted row is never written, a deleted new row needs
				// no statement, and a new row wins over Update so a renamed new row is inserted,
				// not updated.
				foreach (PhoneNumsListViewItem Item in lv_Items.Items)
				{
					if (Item.Delete)
					{
						if (!Item.New)
						{
							string CmdText = "DELETE FROM " + "phonenumtypes" + " WHERE " + PrimaryKey.WhereClause;
							NonQuery Cmd = new NonQuery(mConnMgr, CmdText);
							Item.Key.AddWhereParms(Cmd);
							Cmd.Run();
						}
					}
					else if (Item.New)
					{
						string CmdText = "INSERT " + "phonenumtypes" + " SET Descr=@Descr, " + PrimaryKey.SetMod;
						NonQuery Cmd = new NonQuery(mConnMgr, CmdText);
						Cmd.AddInputParameter("@Descr", Item.Descr);
						Cmd.Run();
					}
					else if (Item.Update)
					{
						string CmdText = "UPDATE " + "phonenumtypes" + " SET Descr=@Descr, " + PrimaryKey.SetMod + " WHERE " + PrimaryKey.WhereClause;
						NonQuery Cmd = new NonQuery(mConnMgr, CmdText);
						Cmd.AddInputParameter("@Descr", Item.Descr);
						Item.Key.AddWhereParms(Cmd);
						// Statements are not grouped, so a failure on a later row leaves earlier
						// rows already changed; the catch reports it and keeps the dialog open.
						Cmd.Run();
					}
				}
				// Only reached after every row was written.
				this.DialogResult = DialogResult.OK;	//  Save changes!
				this.Close();
			}
			catch (Exception Er)
			{
				MessageBox.Show(this, "An error occurred while saving the phone number types.  Some changes may not have been saved.\n\n" + Er.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void lv_Items_SelectedIndexChanged ( object sender, System.EventArgs e )
		{
			if (lv_Items.SelectedItems.Count > 0)
			{
				// The selected text fills the box so the Add and Delete checks see non-empty text.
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
			// A cancelled edit gives a null Label and changes nothing.
			if (e.Label != null)
			{
				(lv_Items.Items[e.Item] as PhoneNumsListViewItem).Descr = e.Label;
			}
		}

		protected class PhoneNumsListViewItem : ListViewItem
		{
			/// <summary>
			/// Row from the table: Descr as text, key from the row, black.
			/// </summary>
			public PhoneNumsListViewItem ( DataRow inRow ) : base(inRow["Descr"] as string)
			{
				mKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
				ForeColor = Color.Black;
			}

			/// <summary>
			/// Typed-in row: null key marks it new, blue.
			/// </summary>
			public PhoneNumsListViewItem ( string inDescr ) : base(inDescr)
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
					// Sets the Update flag used by Save and colours the row dark blue.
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
					// Clearing the mark always restores black, losing the new or renamed colour;
					// ListView must be set, so the item has to be in a list.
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
