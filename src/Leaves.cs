/*
 * Lists one employee's leaves and lets the user add, edit or cancel them. LoadData reads the
 * leaves rows, newest start date first, into LeaveListItem rows, and each add, edit or cancel that
 * succeeds reloads the whole list. Add and Edit open EditLeave with a null key for a new leave, or
 * with the selected item's key, and reload only when that dialog returns OK. Cancel writes a new
 * status for the selected leave, then records an event and a history entry for the employee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace HQ
{
	/// <summary>
	/// Edit a list of leaves for an employee
	/// </summary>
	public class Leaves : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;

		private System.Windows.Forms.ListView lv_Vacations;
		private System.Windows.Forms.Button b_Close;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.ColumnHeader ch_StartDate;
		private System.Windows.Forms.ColumnHeader ch_EndDate;
		private System.Windows.Forms.ColumnHeader ch_Type;
		private System.Windows.Forms.ColumnHeader ch_Status;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Cancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Leaves(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			InitializeComponent();
			// Sorters are built on the list view; the date sorter is given columns 0 and 1 and set
			// to reverse order.
			new StringSorter(lv_Vacations, 0, true);
			var dateSort = new DateSorter(lv_Vacations, 0, new int[] { 0, 1 });
			dateSort.Reverse = true;

			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			LoadData();
		}

		protected void LoadData()
		{
			// Clears first, so a reload after a change does not duplicate rows.
			lv_Vacations.Items.Clear();

			string					theStatement = "SELECT * FROM leaves WHERE FK_Employees=@FK_Employees ORDER BY StartDate DESC";
			Query					theQuery = new Query(mConnMgr, theStatement, "leaves");
			theQuery.AddInputParameter("@FK_Employees", mEmployeeKey);
			DataTable				theTable = theQuery.Run();
			theQuery.Close();

			foreach (DataRow row in theTable.Rows)
			{
				var		theLeaveItem = new LeaveListItem(row);
				lv_Vacations.Items.Add(theLeaveItem);
			}
		}

		protected LeaveListItem Selection
		{
			get
			{
				// MultiSelect is off, so at most one item is selected; null means nothing is
				// selected, and callers then do nothing.
				if (lv_Vacations.SelectedItems.Count == 0)
				{
					return null;
				}
				return (LeaveListItem)lv_Vacations.SelectedItems[0];
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Leaves));
			this.lv_Vacations = new System.Windows.Forms.ListView();
			this.ch_StartDate = new System.Windows.Forms.ColumnHeader();
			this.ch_EndDate = new System.Windows.Forms.ColumnHeader();
			this.ch_Type = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.b_Close = new System.Windows.Forms.Button();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Vacations
			// 
			resources.ApplyResources(this.lv_Vacations, "lv_Vacations");
			this.lv_Vacations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.ch_StartDate,
																							this.ch_EndDate,
																							this.ch_Type,
																							this.ch_Status});
			this.lv_Vacations.FullRowSelect = true;
			this.lv_Vacations.MultiSelect = false;
			this.lv_Vacations.Name = "lv_Vacations";
			this.lv_Vacations.UseCompatibleStateImageBehavior = false;
			this.lv_Vacations.View = System.Windows.Forms.View.Details;
			this.lv_Vacations.DoubleClick += new System.EventHandler(this.lv_Vacations_DoubleClick);
			// 
			// ch_StartDate
			// 
			resources.ApplyResources(this.ch_StartDate, "ch_StartDate");
			// 
			// ch_EndDate
			// 
			resources.ApplyResources(this.ch_EndDate, "ch_EndDate");
			// 
			// ch_Type
			// 
			resources.ApplyResources(this.ch_Type, "ch_Type");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// b_Close
			// 
			resources.ApplyResources(this.b_Close, "b_Close");
			this.b_Close.Name = "b_Close";
			this.b_Close.Click += new System.EventHandler(this.b_Close_Click);
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// Leaves
			// 
			this.AcceptButton = this.b_Close;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.b_Close);
			this.Controls.Add(this.lv_Vacations);
			this.Name = "Leaves";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			var theEdit = new EditLeave(mConnMgr, mEmployeeKey, null);
			if (theEdit.ShowDialog(this) == DialogResult.OK)
			{
				LoadData();
			}
		}

		private void DoEdit()
		{
			LeaveListItem		selection = Selection;
			if (selection == null)
			{
				return;
			}
			// Cancelled and complete leaves cannot be edited, so Edit or a double-click on them is
			// silently ignored.
			if (selection.Status == HQ.Leave.EStatus.eCancelled)
			{
				return;
			}
			if (selection.Status == HQ.Leave.EStatus.eComplete)
			{
				return;
			}
			var	theEdit = new EditLeave(mConnMgr, mEmployeeKey, selection.Key);
			if (theEdit.ShowDialog(this) == DialogResult.OK)
			{
				LoadData();
			}
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			LeaveListItem		selection = Selection;
			if (selection == null)
			{
				return;
			}
			// A leave that is already cancelled is ignored, complete and processing leaves get an
			// explanation, and only the remaining statuses reach the confirmation.
			if (selection.Status == HQ.Leave.EStatus.eCancelled)
			{
				return;
			}
			if (selection.Status == HQ.Leave.EStatus.eComplete)
			{
				MessageBox.Show(this, "The selected leave or vacation has already been completed and cannot be cancelled.");
				return;
			}
			if (selection.Status == HQ.Leave.EStatus.eProcessing)
			{
				MessageBox.Show(this, "The selected leave or vacation is in progress.  You may change the end date by editing the entry but the entry cannot be cancelled.");
				return;
			}

			if (MessageBox.Show(this, "Are you sure that you want to cancel the selected leave or vacation?", "Cancel Leave or Vacation?",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
			string					theStatement = "UPDATE leaves SET Status=@Status WHERE " + PrimaryKey.WhereClause;
			NonQuery				theQuery = new NonQuery(mConnMgr, theStatement);
			selection.Key.AddWhereParms(theQuery);
			// Writes status 10 directly against the selected leave's key.
			theQuery.AddInputParameter("@Status", 10);
			theQuery.Run();
			theQuery.Close();

			// Reloads before recording the event; selection still holds the key taken from the old
			// list item, so the event and history calls are unaffected.
			LoadData();
			Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eLeaveCancelled, selection.Key, PrimaryKey.EOwner.eLeave);
			Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eLeaveCancelled, "Cancelled leave");
		}

		private void b_Close_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void lv_Vacations_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		/// <summary>
		/// One list row built from a leaves DataRow; the key comes from the PKListItem base, and
		/// the row also keeps the dates, type, status, event key and pay-only flag.
		/// </summary>
		protected class LeaveListItem : PKListItem
		{
			private DateTime				mStart;
			private bool					mHasEnd;
			private DateTime				mEnd;
			private Leave.EType				mType;
			private Leave.EStatus			mStatus;
			private PrimaryKey				mEventKey;
			private bool					mPayOnly;

			public LeaveListItem(DataRow inRow) : base(inRow)
			{
				mStart = (DateTime)inRow["StartDate"];
				// A null EndDate clears mHasEnd and leaves mEnd at its default, which EndDate then
				// returns, while the end-date column shows "indefinite".
				mHasEnd = !inRow.IsNull("EndDate");
				if (mHasEnd)
				{
					mEnd = (DateTime)inRow["EndDate"];
				}
				// Type and Status must be stored as int, because the unboxing cast fails for other
				// column types.
				mType = (Leave.EType)(int)inRow["Type"];
				mStatus = (Leave.EStatus)(int)inRow["Status"];
				// FK_Events is optional, and EventKey stays null when the column is null.
				if (!inRow.IsNull("FK_Events"))
				{
					mEventKey = new PrimaryKey(inRow, "FK_Events");
				}
				mPayOnly = Query.ExtractBool(inRow, "PayOnly", false);
				UpdateItems();
			}

			public DateTime StartDate
			{
				get { return mStart; }
			}

			public DateTime EndDate
			{
				get { return mEnd; }
			}

			public Leave.EType Type
			{
				get { return mType; }
			}

			public Leave.EStatus Status
			{
				get { return mStatus; }
			}

			public PrimaryKey EventKey
			{
				get { return mEventKey; }
			}

			public override void UpdateItems()
			{
				string				typeName = HQ.Leave.TypeName(mType);
				// For example, a pay-only leave shows its type name followed by " (pay only)".
				if (mPayOnly)
				{
					typeName += " (pay only)";
				}
				string[]	theRow =
					{
						mHasEnd ? mEnd.ToShortDateString() : "indefinite",
						typeName,
						HQ.Leave.StatusName(mStatus),
					};
				// The start date is passed first, followed by end date, type and status, the same
				// order as the four columns declared in InitializeComponent.
				SetItems(mStart.ToShortDateString(), theRow);
			}
		}
	}
}
