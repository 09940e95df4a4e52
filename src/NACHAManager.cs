/*
 * Lists open NACHA records grouped by batch ID and lets the user cancel selected ones. LoadData
 * reads the open rows with employee names, sorted by batch, and starts a new NACHABatch at each
 * change of batch ID, adding it both to mBatches and to the combo. Picking a batch fills the list
 * view from that batch's records. Cancelling sets each selected record's status in the database,
 * then drops it from both the batch and the view. Process only shows a save dialog with CSV
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Devart.Data;

namespace HQ
{
	public partial class NACHAManager : Form
	{
		/// <summary>
		/// Stored in nacha.Status as its integer value, so member order fixes the stored numbers:
		/// open 0, processed 1, cancelled 2.
		/// </summary>
		public enum EStatus
		{
			eOpen,
			eProcessed,
			eCancelled,
		}

		public NACHAManager(ConnMgr inConnMgr)
		{
			InitializeComponent();

			// set the sorter for the listview
			new StringSorter(lv_Details, 0, true);

			mConnMgr = inConnMgr;
			mBatches = new List<NACHABatch>();
			// mBatches must exist before LoadData adds to it.
			LoadData();
		}

		private void LoadData()
		{
			const string kSQL = $"SELECT nacha.*, employees.EmployeeID, employees.LastName, employees.FirstName FROM nacha INNER JOIN employees ON nacha.FK_Employees=employees.PK_Index WHERE nacha.Status=@Status ORDER BY BatchID, LastName, FirstName";
			Query q = new(mConnMgr, kSQL, "nacha", false);
			q.AddInputParameter("@Status", (int) EStatus.eOpen);
			DataTable dt = q.Run();
			q.Close();
			NACHABatch? cur = null;
			foreach (DataRow dr in dt.Rows)
			{
				string? batch = dr["BatchID"] as string;
				// Grouping depends on the ORDER BY BatchID: rows with batch IDs "A", "a", "B" give
				// two batches, since the comparison ignores case.
				if (cur == null || string.Compare(cur.BatchID, batch, true) != 0)
				{
					cur = new NACHABatch((string) batch!);
					mBatches!.Add(cur);
					cb_Batches!.Items.Add(cur);
				}
				cur.AddRecord(dr);
			}
			// Setting the index raises SelectedIndexChanged, which fills the list view for the
			// first batch.
			if (cb_Batches!.Items.Count > 0)
				cb_Batches.SelectedIndex = 0;
		}

		private void LoadBatch()
		{
			lv_Details!.Items.Clear();
			if (cb_Batches!.SelectedIndex == -1)
				return;
			NACHABatch batch = (NACHABatch) cb_Batches.SelectedItem;
			foreach (NACHARecord rec in batch.Records)
				lv_Details.Items.Add(rec);
		}

		private void cb_Batches_SelectedIndexChanged(object? sender, EventArgs e)
		{
			LoadBatch();
		}

		private void b_DelBatch_Click(object? sender, EventArgs e)
		{

		}

		private void b_DelRecords_Click(object? sender, EventArgs e)
		{
			if (lv_Details!.SelectedItems.Count == 0)
				return;
			if (cb_Batches!.SelectedIndex == -1)
				return;
			NACHABatch batch = (NACHABatch) cb_Batches.SelectedItem;
			string kSQL = $"UPDATE nacha SET Status=@Status WHERE {PrimaryKey.WhereClause}";
			NonQuery nq = new(mConnMgr);
			foreach (NACHARecord rec in lv_Details.SelectedItems)
			{
				// The statement is the same for each record; only the key and status parameters
				// change.
				nq.Reset(kSQL);
				rec.Key.AddWhereParms(nq);
				nq.AddInputParameter("@Status", EStatus.eCancelled);
				nq.Run();
				// Dropping the record from the batch too keeps it from coming back when the batch
				// is selected again.
				batch.Records.Remove(rec);
				lv_Details.Items.Remove(rec);
			}
			nq.Close();
		}

		/// <summary>
		/// One list view row built from a joined row, with columns in header order; Amount is shown
		/// as currency with two decimals.
		/// </summary>
		private class NACHARecord : PKListItem
		{
			public NACHARecord(DataRow inRow) :
				base(inRow, [
					inRow["EmployeeID"] as string,
					inRow["LastName"] as string,
					inRow["FirstName"] as string,
					string.Format("{0:C2}", inRow["Amount"]),
					inRow["Account"] as string,
					inRow["Routing"] as string
				]
			)
			{
			}
		}

		private class NACHABatch
		{
			private string mBatchID;
			private List<NACHARecord> mRecords;
			public string BatchID { get { return mBatchID; } }
			public List<NACHARecord> Records { get { return mRecords; } }
			public NACHABatch(string inBatchID)
			{
				mBatchID = inBatchID;
				mRecords = new List<NACHARecord>();
			}
			public override string ToString()
			{
				return mBatchID;
			}
			public NACHARecord AddRecord(DataRow inRow)
			{
				NACHARecord rec = new(inRow);
				mRecords.Add(rec);
				return rec;
			}
		}

		private ConnMgr mConnMgr;
		private List<NACHABatch> mBatches;

		private void b_Process_Click(object? sender, EventArgs e)
		{
			sfd_SaveCSVFile!.AddExtension = true;
			sfd_SaveCSVFile!.DefaultExt = ".csv";
			sfd_SaveCSVFile!.FileName = "Payroll Data " + DateTime.Today.ToShortDateString();
			sfd_SaveCSVFile!.RestoreDirectory = true;
			sfd_SaveCSVFile!.ShowDialog(this);
		}
	}
}
