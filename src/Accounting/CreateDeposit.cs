/*
 * A dialog that lists payments not yet deposited and lets the user check the ones to bundle into a
 * new deposit record. The constructor sets the permission flag, builds one total row per payment
 * type, loads the open payments, and then fills the move-to menu, which depends on that flag.
 * Checking or unchecking a row moves its amount between the open and reconciled figures and the
 * matching type total. Pressing create writes a deposit header, then one item per checked payment,
 * marks those payments deposited, and logs an event.
 */
using System.ComponentModel;

namespace HQ.Accounting
{
	public class CreateDeposit : System.Windows.Forms.Form
	{
		protected ConnMgr mConnMgr;
		protected PREmployee mEmployee;
		/// <summary>
		/// True only when the employee is the connected user and has accounting permission. When
		/// true, every undeposited payment is listed and the user may move one to themselves.
		/// </summary>
		protected bool mAllAllEntries;
		/// <summary>
		/// Sum of listed payments that are not checked. It is lowered as rows are checked or moved
		/// away.
		/// </summary>
		protected decimal mAmountOpen;
		/// <summary>
		/// Sum of checked payments. This is the value saved as the deposit total.
		/// </summary>
		protected decimal mAmountReconciled;
		/// <summary>
		/// One summary row per payment type. The ItemChecked handler adds to or subtracts from
		/// these rows.
		/// </summary>
		protected Total mCashLVI;
		protected Total mChecksLVI;
		protected Total mVouchersLVI;
		protected Total mOtherLVI;
		private System.Windows.Forms.ListView lv_Items;
		private System.Windows.Forms.Button b_Create;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.ListView lv_Totals;
		private System.Windows.Forms.ColumnHeader ch_Type;
		private System.Windows.Forms.ColumnHeader ch_TotalValue;
		private System.Windows.Forms.ColumnHeader ch_Entry;
		private System.Windows.Forms.ColumnHeader ch_ItemType;
		private System.Windows.Forms.ColumnHeader ch_Value;
		private System.Windows.Forms.ColumnHeader ch_Notes;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem mi_EditNote;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label l_Open;
		private System.Windows.Forms.Label l_Reconciled;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ColumnHeader ch_Date;
		private System.Windows.Forms.ToolStripMenuItem ms_MoveDeposit;
		private System.Windows.Forms.ColumnHeader ch_DepositBy;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
		private IContainer components = null;

		/// <summary>
		/// A row in lv_Totals holding a running amount for one payment type.
		/// </summary>
		protected class Total : PKListItem
		{
			public string Title { get; set; }
			public PaymentInfo.EPaymentType PaymentType { get; set; }
			public decimal Amount { get; set; }
			public Total(PaymentInfo.EPaymentType inType) : base("")
			{
				// Drops the enum name's first character, so eCash is shown as "Cash".
				Title = inType.ToString().Substring(1);
				PaymentType = inType;
				UpdateItems();
			}
			public void Add(decimal inAmount)
			{
				Amount += inAmount;
				UpdateItems();
			}
			public override void UpdateItems()
			{
				string[] RowItems = new string[] { Title, $"{Amount:C2}" };
				SetItems(RowItems);
			}
		}

		/// <summary>
		/// A row in lv_Items built from one payment row of the LoadData query.
		/// </summary>
		private class Entry : PKListItem
		{
			public System.DateTime EntryDate { get; set; }
			public string Detail { get; set; }
			public PaymentInfo.EPaymentType PaymentType { get; set; }
			public decimal Amount { get; set; }
			public string Notes { get; set; }
			public PrimaryKey DepositByKey { get; set; }
			public string DepositByName { get; set; }
			public Entry(System.Data.DataRow row) : base(row)
			{
				Amount = (decimal)row["Amount"];
				EntryDate = (System.DateTime)row["DatePaid"];
				PaymentType = (PaymentInfo.EPaymentType)(long)row["Type"];
				Notes = "";
				// A payment with no explicit DepositBy user falls back to the user who created it
				// (payments.PK_User).
				if (!row.IsNull("DBUserName"))
				{
					DepositByKey = new PrimaryKey(row, "DBDepositByKey", PrimaryKey.EOwner.eUnknown);
					DepositByName = row["DBUserName"] as string;
				}
				else
				{
					DepositByKey = new PrimaryKey(row, "DefDepositByKey", PrimaryKey.EOwner.eUnknown);
					DepositByName = row["DefUserName"] as string;
				}
				SetDetail(row);
			}
			/// <summary>
			/// Picks a label by priority: the test series employee and client first, then the
			/// scheduled polygraph's, and otherwise the examinee's name alone. LoadData may call
			/// this again with the parent row of a split payment.
			/// </summary>
			public void SetDetail(System.Data.DataRow row)
			{
				if (!row.IsNull("TSKey"))
				{
					Detail = $"{row["TSLastName"]}, {row["TSFirstName"]} - {row["TSClient"]}";
				}
				else if (!row.IsNull("SPKey"))
				{
					Detail = $"{row["SPLastName"]}, {row["SPFirstName"]} - {row["SPClient"]}";
				}
				else
				{
					Detail = $"{row["empLastName"]}, {row["empFirstName"]}";
				}
				UpdateItems();
			}
			public override void UpdateItems()
			{
				string[] RowItems = new string[] { EntryDate.ToShortDateString(), Detail ?? "", PaymentInfo.PaymentType(PaymentType), $"{Amount:C2}", Notes ?? "", DepositByName };
				SetItems(RowItems);
			}
		}
		public CreateDeposit(ConnMgr inConnMgr, PREmployee inEmployee)
		{
			InitializeComponent();

			// Sorts lv_Items by column 0 as dates and column 1 as strings.
			new MultiSorter(lv_Items, 0, new DateSorter(new int[] { 0 }), 1, new StringSorter(true))
				.SetID(inConnMgr, "CreateDeposit_Items");

			mConnMgr = inConnMgr;
			mEmployee = inEmployee;
			// Must be set before LoadData and SetupMoveToMenu, because both read it to build their
			// SQL.
			mAllAllEntries = mEmployee.UserKey == mConnMgr.UserKey &&
				mConnMgr.CheckPermission(Permissions.kAccounting, mEmployee.UserKey);
			SetupTotals();
			LoadData();
			SetupMoveToMenu();
		}
		private void SetupMoveToMenu()
		{
			// Clearing also removes the placeholder item that the designer adds to this submenu.
			ms_MoveDeposit.DropDownItems.Clear();
			// Without the full view, the current user is left out of the list, so payments can
			// only be handed to someone else.
			string DepositClause = mAllAllEntries ? "" : " AND PK_Index <> @CurrentUser";
			string Command = "SELECT PK_Index, FullName FROM users WHERE Active=@Active" + DepositClause + " ORDER BY FullName";
			Query q = new(mConnMgr, Command, "users", false);
			if (!mAllAllEntries)
			{
				q.AddInputParameter("@CurrentUser", mConnMgr.UserKey);
			}
			q.AddInputParameter("@Active", true);
			System.Data.DataTable Tbl = q.Run();
			q.Close();
			foreach (System.Data.DataRow row in Tbl.Rows)
			{
				PKMenuItem mi = new(new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["FullName"] as string, HandleMoveTo);
				ms_MoveDeposit.DropDownItems.Add(mi);
			}
		}
		/// <summary>
		/// Reassigns the selected payment to the user chosen in the submenu. It refuses when that
		/// user already holds the payment, or when the row is checked and its amount already counts
		/// as reconciled.
		/// </summary>
		private void HandleMoveTo(object sender, System.EventArgs e)
		{
			if (sender is not PKMenuItem EmpItem) return;
			if (lv_Items.SelectedItems.Count == 0) return;
			if (lv_Items.SelectedItems[0] is not Entry SelEntry) return;

			if (SelEntry.DepositByKey == EmpItem.Key)
			{
				System.Windows.Forms.MessageBox.Show(this, AccountingLocalization.s_MoveToSameEmp, AccountingLocalization.s_MoveToTitle,
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}
			if (SelEntry.Checked)
			{
				System.Windows.Forms.MessageBox.Show(this, AccountingLocalization.s_MoveToErr, AccountingLocalization.s_MoveToTitle,
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}

			// The default button is No, so pressing Enter cancels the move.
			if (System.Windows.Forms.MessageBox.Show(this, $"{AccountingLocalization.s_MoveToPrefix} {SelEntry.Detail}{AccountingLocalization.s_MoveToMid} {EmpItem.Text}?", AccountingLocalization.s_MoveToTitle,
				System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
			{
				return;
			}

			string MoveCommand = "UPDATE payments SET DepositBy=@DepositBy WHERE " + PrimaryKey.WhereClause;
			NonQuery q = new(mConnMgr, MoveCommand);
			SelEntry.Key.AddWhereParms(q);
			q.AddInputParameter("@DepositBy", EmpItem.Key);
			q.Run();
			q.Close();
			// A restricted view only shows the user's own payments, so the moved payment leaves
			// the list. The full view keeps the row and shows the new depositor.
			if (!mAllAllEntries)
			{
				lv_Items.Items.Remove(SelEntry);
			}
			else
			{
				SelEntry.DepositByKey = EmpItem.Key;
				SelEntry.DepositByName = EmpItem.Text;
				SelEntry.UpdateItems();
			}
			mAmountOpen -= SelEntry.Amount;
			l_Open.Text = $"{mAmountOpen:C2}";
		}
		private void CreateDeposit_Shown(object sender, System.EventArgs e)
		{
			// Attaching the handler only once the form is shown keeps the initial load from
			// running it.
			lv_Items.ItemChecked += lv_Items_ItemChecked;
		}
		private void SetupTotals()
		{
			lv_Totals.Items.Clear();

			mCashLVI = new Total(PaymentInfo.EPaymentType.eCash);
			mChecksLVI = new Total(PaymentInfo.EPaymentType.eCheck);
			mVouchersLVI = new Total(PaymentInfo.EPaymentType.eVoucher);
			mOtherLVI = new Total(PaymentInfo.EPaymentType.eOther);
			lv_Totals.Items.Add(mCashLVI);
			lv_Totals.Items.Add(mChecksLVI);
			lv_Totals.Items.Add(mVouchersLVI);
			lv_Totals.Items.Add(mOtherLVI);
		}
		/// <summary>
		/// Reloads the open payments. Reconciled starts at zero because no rows are checked after a
		/// load.
		/// </summary>
		private void LoadData()
		{
			mAmountOpen = 0;
			mAmountReconciled = 0;

			// In the restricted view, a payment belongs to the user when DepositBy names them, or
			// when DepositBy is empty and they created the payment.
			string DepositClause = mAllAllEntries ? "" : " AND (DepositBy=@DepositBy OR (DepositBy IS NULL AND payments.PK_User=@DepositBy))";
			string Command =
			"SELECT payments.PK_Index, DatePaid, Payments.Type, payments.Amount," +
			"testseries.PK_Index AS TSKey, sch_polygraph.PK_Index AS SPKey, payments_splits.ParentPayment," +
			"DBUsers.FullName AS DBUserName, DBUsers.PK_Index AS DBDepositByKey," +
			" DefUsers.FullName AS DefUserName, DefUsers.PK_Index AS DefDepositByKey," +
			"TSEmployees.FirstName AS TSFirstName, TSEmployees.LastName AS TSLastName, TSClients.Name AS TSClient," +
			"SPEmployees.FirstName AS SPFirstName, SPEmployees.LastName AS SPLastName, SPClients.Name AS SPClient," +
			"Examinees.FirstName AS EmpFirstName, Examinees.LastName AS EmpLastName " +
			"FROM payments LEFT JOIN users AS DBUsers ON payments.DepositBy=DBUsers.PK_Index " +
			"LEFT JOIN users AS DefUsers ON payments.PK_User=DefUsers.PK_Index " +
			"LEFT JOIN payments_splits ON payments_splits.ChildPayment=payments.PK_Index " +
			"LEFT JOIN testseries ON testseries.FK_Payments=payments.PK_Index " +
			"LEFT JOIN employees AS TSEmployees ON testseries.FK_Employees=TSEmployees.PK_Index " +
			"LEFT JOIN poly_auths AS TSPolyAuths ON TSPolyAuths.PK_Index=testseries.FK_PolyAuths " +
			"LEFT JOIN contracts AS TSContracts ON TSContracts.PK_Index=TSPolyAuths.FK_Contracts " +
			"LEFT JOIN clients AS TSClients ON TSContracts.FK_Clients=TSClients.PK_Index " +
			"LEFT JOIN sch_polygraph ON sch_polygraph.FK_Payments=payments.PK_Index AND sch_polygraph.Status<>@Rescheduled " +
			"LEFT JOIN employees AS SPEmployees ON sch_polygraph.FK_Employees=SPEmployees.PK_Index " +
			"LEFT JOIN poly_auths AS SPPolyAuths ON SPPolyAuths.PK_Index=sch_polygraph.FK_PolyAuths " +
			"LEFT JOIN contracts AS SPContracts ON SPContracts.PK_Index=SPPolyAuths.FK_Contracts " +
			"LEFT JOIN clients AS SPClients ON SPContracts.FK_Clients=SPClients.PK_Index " +
			"LEFT JOIN employees AS Examinees ON payments.FO_PaymentBy=@Employee AND payments.FK_PaymentBy=Examinees.PK_Index " +
			"WHERE payments.DepositStatus=@DepStatus " + DepositClause +
			" ORDER BY DatePaid";
			Query q = new(mConnMgr, Command, "payments", false);
			q.AddInputParameter("@DepStatus", PaymentInfo.EDepositStatus.NotDeposited);
			q.AddInputParameter("@DepositBy", mEmployee.UserKey);
			q.AddInputParameter("@Rescheduled", Tests.ESchPolyStatus.eRescheduled);
			q.AddInputParameter("@Employee", PrimaryKey.EOwner.eEmployee);
			System.Data.DataTable Tbl = q.Run();
			q.Close();

			foreach (System.Data.DataRow row in Tbl.Rows)
			{
				Entry LVI = new Entry(row);
				// A split child takes its label from its parent payment, but only when the parent
				// is in the same result set. Otherwise it keeps the label from its own row. The
				// search scans every row for each child.
				if (!row.IsNull("ParentPayment"))
				{
					long parentKey = (long)row["ParentPayment"];
					foreach (System.Data.DataRow subrow in Tbl.Rows)
					{
						if ((long)subrow["PK_Index"] == parentKey)
						{
							LVI.SetDetail(subrow);
							break;
						}
					}
				}
				// Only the four listed types are shown and counted. For example, a 100 cash row
				// and a 50 check row give an open total of 150, while a row of any other type is
				// skipped.
				switch (LVI.PaymentType)
				{
				case PaymentInfo.EPaymentType.eCash:
				case PaymentInfo.EPaymentType.eCheck:
				case PaymentInfo.EPaymentType.eVoucher:
				case PaymentInfo.EPaymentType.eOther:
					lv_Items.Items.Add(LVI);
					mAmountOpen += LVI.Amount;
					break;
				}
			}

			l_Open.Text = $"{mAmountOpen:C2}";
			l_Reconciled.Text = $"{mAmountReconciled:C2}";
		}
		/// <summary>
		/// Notes are kept only on the row. b_Create_Click copies them into the deposit item.
		/// </summary>
		private void mi_EditNote_Click(object sender, System.EventArgs e)
		{
			if (lv_Items.SelectedItems.Count == 0)
			{
				return;
			}
			Entry SelEntry = lv_Items.SelectedItems[0] as Entry;
			GetComment Dlg = new(GetComment.EButtonStyle.eOKCancel,
				AccountingLocalization.s_SaveNoteTitle,
				AccountingLocalization.s_SaveNote, SelEntry.Notes, null);
			if (Dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				SelEntry.Notes = Dlg.Comment;
				SelEntry.UpdateItems();
			}
		}
		/// <summary>
		/// The deposit total is mAmountReconciled, so it matches the sum of the checked rows when
		/// create is pressed.
		/// </summary>
		private void b_Create_Click(object sender, System.EventArgs e)
		{
			GetComment Dlg = new(GetComment.EButtonStyle.eYesNo,
				AccountingLocalization.s_CreateDepTitle,
				AccountingLocalization.s_CreateDepConf, null, null);
			if (Dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.No)
			{
				return;
			}

			const string CreateCommand =
			"INSERT payroll_deposits SET DepositDate=@DepositDate,FK_User=@FK_User, Total=@Total, Comments=@Comments";
			NonQuery q = new(mConnMgr, CreateCommand);
			q.AddInputParameter("@DepositDate", System.DateTime.Today);
			q.AddInputParameter("@FK_User", mConnMgr.UserKey);
			q.AddInputParameter("@Total", mAmountReconciled);
			q.AddInputParameter("@Comments", Dlg.Comment);
			// This overload returns the new deposit's key, and every item row inserted below
			// refers to it.
			PrimaryKey DepKey = q.Run((PrimaryKey)null);

			const string InsertCommand =
			"INSERT payroll_deposititems SET FK_Deposits=@FK_Deposits, Amount=@Amount, FK_Payments=@FK_Payments,PaymentType=@PaymentType, Notes=@Notes, Detail=@Detail";
			string UpdateCommand =
			"UPDATE payments SET DepositStatus=@DepositStatus WHERE " + PrimaryKey.WhereClause;
			// Each checked payment gets an item row. It is then marked DepositCreated, so it no
			// longer matches LoadData's NotDeposited filter.
			foreach (Entry LVI in lv_Items.CheckedItems)
			{
				q.Reset(InsertCommand);
				q.AddInputParameter("@FK_Deposits", DepKey);
				q.AddInputParameter("@Amount", LVI.Amount);
				q.AddInputParameter("@FK_Payments", LVI.Key);
				q.AddInputParameter("@PaymentType", LVI.PaymentType);
				q.AddInputParameter("@Notes", LVI.Notes);
				q.AddInputParameter("@Detail", LVI.Detail);
				q.Run();
				q.Reset(UpdateCommand);
				LVI.Key.AddWhereParms(q);
				q.AddInputParameter("@DepositStatus", PaymentInfo.EDepositStatus.DepositCreated);
				q.Run();
			}
			q.Close();

			// Records the creation as an event tied to the deposit key and the employee.
			HQ.ActionSys.Event Eventity = new(NewPayroll.EDepositEvents.eCreateDeposit, DepKey);
			Eventity.SetForeignKey(mEmployee.EmployeeKey, PrimaryKey.EOwner.eEmployee);
			Eventity.Save(mConnMgr);

			// Setting the result tells the caller that a deposit was written.
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}
		/// <summary>
		/// Shifts a row's amount between the open and reconciled figures. Checking a 20 cash row
		/// turns open 150 into 130, reconciled 0 into 20, and the cash total into 20; unchecking it
		/// reverses all three.
		/// </summary>
		private void lv_Items_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			Entry LVI = e.Item as Entry;
			decimal Amount = LVI.Amount;
			// Stays null for any other type, and the ?. calls below then leave every type total
			// unchanged.
			Total TotalLVI = null;
			switch (LVI.PaymentType)
			{
			case PaymentInfo.EPaymentType.eCash: TotalLVI = mCashLVI; break;
			case PaymentInfo.EPaymentType.eCheck: TotalLVI = mChecksLVI; break;
			case PaymentInfo.EPaymentType.eVoucher: TotalLVI = mVouchersLVI; break;
			case PaymentInfo.EPaymentType.eOther: TotalLVI = mOtherLVI; break;
			}

			if (LVI.Checked)
			{
				mAmountOpen -= Amount;
				mAmountReconciled += Amount;
				TotalLVI?.Add(Amount);
			}
			else
			{
				mAmountOpen += Amount;
				mAmountReconciled -= Amount;
				TotalLVI?.Add(-Amount);
			}
			l_Open.Text = $"{mAmountOpen:C2}";
			l_Reconciled.Text = $"{mAmountReconciled:C2}";
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Designer layout. lv_Items has check boxes and the context menu, and Enter triggers
		/// b_Create because it is the AcceptButton.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			System.ComponentModel.ComponentResourceManager resources = new(typeof(CreateDeposit));
			lv_Items = new System.Windows.Forms.ListView();
			ch_Date = new System.Windows.Forms.ColumnHeader();
			ch_Entry = new System.Windows.Forms.ColumnHeader();
			ch_ItemType = new System.Windows.Forms.ColumnHeader();
			ch_Value = new System.Windows.Forms.ColumnHeader();
			ch_Notes = new System.Windows.Forms.ColumnHeader();
			ch_DepositBy = new System.Windows.Forms.ColumnHeader();
			contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
			mi_EditNote = new System.Windows.Forms.ToolStripMenuItem();
			ms_MoveDeposit = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			b_Create = new System.Windows.Forms.Button();
			b_Cancel = new System.Windows.Forms.Button();
			lv_Totals = new System.Windows.Forms.ListView();
			ch_Type = new System.Windows.Forms.ColumnHeader();
			ch_TotalValue = new System.Windows.Forms.ColumnHeader();
			label1 = new System.Windows.Forms.Label();
			l_Open = new System.Windows.Forms.Label();
			l_Reconciled = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			contextMenuStrip1.SuspendLayout();
			SuspendLayout();
			// 
			// lv_Items
			// 
			resources.ApplyResources(lv_Items, "lv_Items");
			lv_Items.CheckBoxes = true;
			lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Date, ch_Entry, ch_ItemType, ch_Value, ch_Notes, ch_DepositBy });
			lv_Items.ContextMenuStrip = contextMenuStrip1;
			lv_Items.FullRowSelect = true;
			lv_Items.MultiSelect = false;
			lv_Items.Name = "lv_Items";
			lv_Items.UseCompatibleStateImageBehavior = false;
			lv_Items.View = System.Windows.Forms.View.Details;
			// 
			// ch_Date
			// 
			resources.ApplyResources(ch_Date, "ch_Date");
			// 
			// ch_Entry
			// 
			resources.ApplyResources(ch_Entry, "ch_Entry");
			// 
			// ch_ItemType
			// 
			resources.ApplyResources(ch_ItemType, "ch_ItemType");
			// 
			// ch_Value
			// 
			resources.ApplyResources(ch_Value, "ch_Value");
			// 
			// ch_Notes
			// 
			resources.ApplyResources(ch_Notes, "ch_Notes");
			// 
			// ch_DepositBy
			// 
			resources.ApplyResources(ch_DepositBy, "ch_DepositBy");
			// 
			// contextMenuStrip1
			// 
			resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
			contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { mi_EditNote, ms_MoveDeposit });
			contextMenuStrip1.Name = "contextMenuStrip1";
			// 
			// mi_EditNote
			// 
			resources.ApplyResources(mi_EditNote, "mi_EditNote");
			mi_EditNote.Name = "mi_EditNote";
			mi_EditNote.Click += mi_EditNote_Click;
			// 
			// ms_MoveDeposit
			// 
			resources.ApplyResources(ms_MoveDeposit, "ms_MoveDeposit");
			ms_MoveDeposit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripMenuItem1 });
			ms_MoveDeposit.Name = "ms_MoveDeposit";
			// 
			// toolStripMenuItem1
			// 
			resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// b_Create
			// 
			resources.ApplyResources(b_Create, "b_Create");
			b_Create.Name = "b_Create";
			b_Create.UseVisualStyleBackColor = true;
			b_Create.Click += b_Create_Click;
			// 
			// b_Cancel
			// 
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.Name = "b_Cancel";
			b_Cancel.UseVisualStyleBackColor = true;
			// 
			// lv_Totals
			// 
			resources.ApplyResources(lv_Totals, "lv_Totals");
			lv_Totals.CheckBoxes = true;
			lv_Totals.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Type, ch_TotalValue });
			lv_Totals.FullRowSelect = true;
			lv_Totals.MultiSelect = false;
			lv_Totals.Name = "lv_Totals";
			lv_Totals.UseCompatibleStateImageBehavior = false;
			lv_Totals.View = System.Windows.Forms.View.Details;
			// 
			// ch_Type
			// 
			resources.ApplyResources(ch_Type, "ch_Type");
			// 
			// ch_TotalValue
			// 
			resources.ApplyResources(ch_TotalValue, "ch_TotalValue");
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// l_Open
			// 
			resources.ApplyResources(l_Open, "l_Open");
			l_Open.Name = "l_Open";
			// 
			// l_Reconciled
			// 
			resources.ApplyResources(l_Reconciled, "l_Reconciled");
			l_Reconciled.Name = "l_Reconciled";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// CreateDeposit
			// 
			AcceptButton = b_Create;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = b_Cancel;
			Controls.Add(l_Reconciled);
			Controls.Add(label4);
			Controls.Add(l_Open);
			Controls.Add(label1);
			Controls.Add(lv_Totals);
			Controls.Add(b_Cancel);
			Controls.Add(b_Create);
			Controls.Add(lv_Items);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CreateDeposit";
			Shown += CreateDeposit_Shown;
			contextMenuStrip1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();

		}
	}
}
