/*
 * Edits an invoice plan that is kept in three places: the invoice_plans row, its ordered charge
 * documents (ChargeOption items in lv_Charges) and its destinations (PKListItem entries in
 * lv_Dests). One constructor starts a blank plan from a client and contract key; the other loads
 * an existing plan together with its charges and destinations. The scope list only offers the
 * client and contract keys held in mScopeClient and mScopeContract, so both must be set before
 * FillScopes runs. Saving inserts or updates the plan row to learn PlanKey, then deletes and
 * rewrites both child tables in the order of the lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Accounting
{
    /// <summary>
    /// Creates or edits one invoice plan: its name, scope (the client or contract it is offered
    /// for), options, the supporting documents sent with each charge (invoice_plancharges, in
    /// order) and where the built invoice goes (invoice_plandests). InvoiceBuilder reads all of
    /// these when it builds an invoice of the plan.
    /// </summary>
    public class InvoicePlan : Form
    {
        private ConnMgr mConnMgr;
        /// <summary>
        /// These are the client and contract the plan can be scoped to, and either may be null. The
        /// client also filters the contacts offered as destinations.
        /// </summary>
        private PrimaryKey mScopeClient;
        private PrimaryKey mScopeContract;

        private Label label1;
        private TextBox t_Name;
        private CheckBox c_Active;
        private Label label2;
        private ComboBox cb_Scope;
        private GroupBox gb_Options;
        private CheckBox c_PrintInvoice;
        private CheckBox c_PrintChargeReport;
        private CheckBox c_IgnoreErrors;
        private CheckBox c_ProcessASAP;
        private GroupBox gb_Charges;
        private ListView lv_Charges;
        private Button b_AddDetail;
        private Button b_AddFringe;
        private Button b_ChargeOpts;
        private Button b_Up;
        private Button b_Down;
        private Button b_RemoveCharge;
        private GroupBox gb_Dests;
        private ListView lv_Dests;
        private Button b_AddUser;
        private Button b_AddContact;
        private Button b_AddPrinter;
        private Button b_RemoveDest;
        private Button b_Save;
        private Button b_Cancel;

        /// <summary>
        /// A new plan, scoped to the contract when one is given and otherwise to the client.
        /// </summary>
        public InvoicePlan(ConnMgr inConnMgr, PrimaryKey inClientKey, PrimaryKey inContractKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mScopeClient = inClientKey;
            mScopeContract = inContractKey;
            c_Active.Checked = true;
            c_PrintInvoice.Checked = true;
            // A contract key selects contract scope ahead of a client key; with neither key, the
            // plan starts as one for all clients.
            FillScopes(inContractKey != null ? PrimaryKey.EOwner.eContract : inClientKey != null ? PrimaryKey.EOwner.eClient : PrimaryKey.EOwner.eUnknown);
        }

        public InvoicePlan(ConnMgr inConnMgr, PrimaryKey inPlanKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            // Setting PlanKey here makes Save update this plan rather than insert a new one.
            PlanKey = inPlanKey;

            Query q = new Query(inConnMgr, "SELECT * FROM invoice_plans WHERE " + PrimaryKey.WhereClause, "invoice_plans", false);
            inPlanKey.AddWhereParms(q);
            DataTable dt = q.Run();
            PrimaryKey.EOwner scope = PrimaryKey.EOwner.eUnknown;
            // With no matching row, the controls keep their defaults and the scope stays at all
            // clients, but the charges and destinations below are still read.
            if (dt.Rows.Count == 1)
            {
                DataRow row = dt.Rows[0];
                t_Name.Text = row["Name"] as string;
                c_Active.Checked = Query.ExtractBool(row, "Active");
                InvoicePlanSup.EOptions options = (InvoicePlanSup.EOptions)(int)row["Options"];
                c_PrintInvoice.Checked = (options & InvoicePlanSup.EOptions.PrintInvoice) != 0;
                c_PrintChargeReport.Checked = (options & InvoicePlanSup.EOptions.PrintChargeReport) != 0;
                c_IgnoreErrors.Checked = (options & InvoicePlanSup.EOptions.IgnoreErrors) != 0;
                c_ProcessASAP.Checked = (options & InvoicePlanSup.EOptions.ProcessASAP) != 0;
                // A null ScopeOwnerKey means the plan is for all clients, whatever ScopeOwner
                // holds.
                if (!row.IsNull("ScopeOwnerKey"))
                {
                    scope = (PrimaryKey.EOwner)(int)row["ScopeOwner"];
                    PrimaryKey scopeKey = new PrimaryKey(row, "ScopeOwnerKey");
                    if (scope == PrimaryKey.EOwner.eContract)
                    {
                        mScopeContract = scopeKey;
                        // The contract's client is looked up as well, so the scope list can offer
                        // both and contacts can be picked for that client.
                        mScopeClient = Query.QuickQuery(inConnMgr, scopeKey, "contracts", "FK_Clients", (PrimaryKey)null);
                    }
                    else
                        mScopeClient = scopeKey;
                }
            }

            // Ordering by Ordinal gives back the order Save wrote. The LEFT JOIN keeps
            // detail-report rows that have no fringe type; only document rows take their label
            // from the joined Name.
            q.Reset("SELECT invoice_plancharges.*, testfringetypes.Name FROM invoice_plancharges LEFT JOIN testfringetypes ON testfringetypes.PK_Index=invoice_plancharges.FK_TestFringeTypes WHERE FK_InvoicePlans=@FK_InvoicePlans ORDER BY Ordinal");
            q.AddInputParameter("@FK_InvoicePlans", inPlanKey);
            foreach (DataRow row in q.Run().Rows)
            {
                ChargeOption.EChargeOptionType type = (ChargeOption.EChargeOptionType)(int)row["Type"];
                ChargeOption co = new ChargeOption(type == ChargeOption.EChargeOptionType.DocumentFromFringe ? row["Name"] as string : "Detail Report");
                co.type = type;
                co.options = (ChargeOption.EChargeOptions)(int)row["Options"];
                co.fringeTypeKey = row.IsNull("FK_TestFringeTypes") ? null : new PrimaryKey(row, "FK_TestFringeTypes");
                // UpdateItems runs after the fields are set, as it does everywhere a ChargeOption
                // is built or changed.
                co.UpdateItems();
                lv_Charges.Items.Add(co);
            }

            q.Reset("SELECT Owner, OwnerKey FROM invoice_plandests WHERE FK_InvoicePlans=@FK_InvoicePlans");
            q.AddInputParameter("@FK_InvoicePlans", inPlanKey);
            foreach (DataRow row in q.Run().Rows)
                AddDest((ChargeOption.EDestinationOptions)(int)row["Owner"], new PrimaryKey(row, "OwnerKey"));
            q.Close();

            // This runs last because the scope list needs the client and contract keys read from
            // the plan row above.
            FillScopes(scope);
        }

        public PrimaryKey PlanKey { get; private set; }

        public string PlanName
        {
            // The name is trimmed, so a name made only of spaces counts as empty and Save refuses
            // it.
            get { return t_Name.Text.Trim(); }
        }

        /// <summary>
        /// Adds entries and never clears them, so it is called once per form. All clients is always
        /// offered; the client and contract are offered only when their keys are set. If inScope
        /// has no matching entry, such as a client scope without a client key, nothing is selected
        /// and Save treats that as all clients.
        /// </summary>
        private void FillScopes(PrimaryKey.EOwner inScope)
        {
            cb_Scope.Items.Add(new PKListItem<PrimaryKey.EOwner>("All clients", PrimaryKey.EOwner.eUnknown));
            if (mScopeClient != null)
                cb_Scope.Items.Add(new PKListItem<PrimaryKey.EOwner>("Client: " + Query.QuickQuery(mConnMgr, mScopeClient, "clients", "Name", ""), PrimaryKey.EOwner.eClient));
            if (mScopeContract != null)
                cb_Scope.Items.Add(new PKListItem<PrimaryKey.EOwner>("Contract: " + Query.QuickQuery(mConnMgr, mScopeContract, "contracts", "Name", ""), PrimaryKey.EOwner.eContract));
            foreach (PKListItem<PrimaryKey.EOwner> item in cb_Scope.Items)
                if (item.Data == inScope)
                    cb_Scope.SelectedItem = item;
        }

        private void AddDest(ChargeOption.EDestinationOptions inOwner, PrimaryKey inOwnerKey)
        {
            // The name stays empty for an owner type not handled below or for a row that isn't
            // found.
            string name = "";
            switch (inOwner)
            {
                case ChargeOption.EDestinationOptions.User:
                    name = Query.QuickQuery(mConnMgr, inOwnerKey, "users", "FullName", "");
                    break;
                case ChargeOption.EDestinationOptions.Contact:
                    DataRow row = Query.QuickQuery(mConnMgr, inOwnerKey, "contacts", "FName, LName");
                    if (row != null)
                        name = row["FName"] + " " + row["LName"];
                    break;
                case ChargeOption.EDestinationOptions.Printer:
                    name = Query.QuickQuery(mConnMgr, inOwnerKey, "printers", "PrinterName", "");
                    break;
            }
            // The entry keeps the key and, in Data, the owner type; Save writes both back to
            // invoice_plandests.
            PKListItem<ChargeOption.EDestinationOptions> item = new PKListItem<ChargeOption.EDestinationOptions>(inOwnerKey, new string[] { inOwner.ToString(), name });
            item.Data = inOwner;
            lv_Dests.Items.Add(item);
        }

        private void b_AddDetail_Click(object sender, EventArgs e)
        {
            ChargeOption co = new ChargeOption("Detail Report");
            co.type = ChargeOption.EChargeOptionType.DetailReport;
            co.UpdateItems();
            lv_Charges.Items.Add(co);
        }

        private void b_AddFringe_Click(object sender, EventArgs e)
        {
            PKListDialog dlg = new PKListDialog("Add Document", "Select the documents to send with each charge:", true);
            dlg.AddColumn("Name", 200);
            dlg.AddColumn("Description", 250);
            Query q = new Query(mConnMgr, "SELECT PK_Index, Name, Descr FROM testfringetypes ORDER BY Name", "testfringetypes", false);
            foreach (DataRow row in q.Run().Rows)
                dlg.AddRow(row, new string[] { row["Name"] as string, row["Descr"] as string });
            q.Close();
            // Cancel leaves the list as it was. Each chosen document becomes its own row at the
            // end, even one already in the list.
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            foreach (PKListItem item in dlg.GetSelection())
            {
                ChargeOption co = new ChargeOption(item.Text);
                co.type = ChargeOption.EChargeOptionType.DocumentFromFringe;
                co.fringeTypeKey = item.Key;
                co.UpdateItems();
                lv_Charges.Items.Add(co);
            }
        }

        private void b_ChargeOpts_Click(object sender, EventArgs e)
        {
            // Options are edited only when exactly one row is selected, and the row's text is
            // refreshed only when the dialog returns OK.
            if (lv_Charges.SelectedItems.Count != 1)
                return;
            ChargeOption co = (ChargeOption)lv_Charges.SelectedItems[0];
            if (new InvoicePlanChargeOpts(co).ShowDialog(this) == DialogResult.OK)
                co.UpdateItems();
        }

        /// <summary>
        /// Moves the one selected row by inStep (-1 up, 1 down) and does nothing at either end:
        /// moving the first row up gives index -1. The target index is taken before removal; for a
        /// row at 2 moved down, index 3 lands past the row that slides up to 2, so the two rows
        /// swap. Removing the row drops its selection, so it is selected again.
        /// </summary>
        private void MoveCharge(int inStep)
        {
            if (lv_Charges.SelectedItems.Count != 1)
                return;
            ListViewItem item = lv_Charges.SelectedItems[0];
            int index = item.Index + inStep;
            if (index < 0 || index >= lv_Charges.Items.Count)
                return;
            lv_Charges.Items.Remove(item);
            lv_Charges.Items.Insert(index, item);
            item.Selected = true;
        }

        private void b_Up_Click(object sender, EventArgs e) => MoveCharge(-1);

        private void b_Down_Click(object sender, EventArgs e) => MoveCharge(1);

        private void b_RemoveCharge_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lv_Charges.SelectedItems)
                lv_Charges.Items.Remove(item);
        }

        private void PickDest(ChargeOption.EDestinationOptions inOwner, string inSQL, string inColumn)
        {
            PKListDialog dlg = new PKListDialog("Add Destination", "Select where the invoice is sent:", true);
            dlg.AddColumn(inColumn, 300);
            Query q = new Query(mConnMgr, inSQL, "invoice_plandests", false);
            q.AddInputParameter("@FK_Clients", mScopeClient);
            q.AddInputParameter("@Active", true);
            foreach (DataRow row in q.Run().Rows)
                dlg.AddRow(row, new string[] { row["Name"] as string });
            q.Close();
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            foreach (PrimaryKey key in dlg.GetSelectionKeys())
                AddDest(inOwner, key);
        }

        private void b_AddUser_Click(object sender, EventArgs e)
            => PickDest(ChargeOption.EDestinationOptions.User, "SELECT PK_Index, FullName AS Name FROM users WHERE Active=@Active ORDER BY FullName", "User");

        private void b_AddContact_Click(object sender, EventArgs e)
            => PickDest(ChargeOption.EDestinationOptions.Contact, "SELECT PK_Index, CONCAT(LName, ', ', FName) AS Name FROM contacts WHERE FK_Clients=@FK_Clients AND Active=@Active ORDER BY LName, FName", "Contact");

        private void b_AddPrinter_Click(object sender, EventArgs e)
            => PickDest(ChargeOption.EDestinationOptions.Printer, "SELECT PK_Index, PrinterName AS Name FROM printers ORDER BY PrinterName", "Printer");

        private void b_RemoveDest_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lv_Dests.SelectedItems)
                lv_Dests.Items.Remove(item);
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            // With no name, focus goes to the name box and nothing is written; the form stays
            // open.
            if (PlanName.Length == 0)
            {
                t_Name.Focus();
                return;
            }
            InvoicePlanSup.EOptions options = InvoicePlanSup.EOptions.None;
            if (c_PrintInvoice.Checked) options |= InvoicePlanSup.EOptions.PrintInvoice;
            if (c_PrintChargeReport.Checked) options |= InvoicePlanSup.EOptions.PrintChargeReport;
            if (c_IgnoreErrors.Checked) options |= InvoicePlanSup.EOptions.IgnoreErrors;
            if (c_ProcessASAP.Checked) options |= InvoicePlanSup.EOptions.ProcessASAP;
            // When no scope is selected, the plan counts as one for all clients, whose key is
            // null; this matches how the loader reads a null ScopeOwnerKey.
            PrimaryKey.EOwner scope = (cb_Scope.SelectedItem as PKListItem<PrimaryKey.EOwner>)?.Data ?? PrimaryKey.EOwner.eUnknown;
            PrimaryKey scopeKey = scope == PrimaryKey.EOwner.eContract ? mScopeContract : scope == PrimaryKey.EOwner.eClient ? mScopeClient : null;

            // INSERT ... SET is MySQL syntax; the WHERE clause is added only when updating.
            string sql = (PlanKey == null ? "INSERT" : "UPDATE") + " invoice_plans SET Active=@Active, Name=@Name, Options=@Options, ScopeOwner=@ScopeOwner, ScopeOwnerKey=@ScopeOwnerKey";
            if (PlanKey != null)
                sql += " WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, sql);
            PlanKey?.AddWhereParms(nq);
            nq.AddInputParameter("@Active", c_Active.Checked);
            nq.AddInputParameter("@Name", PlanName);
            nq.AddInputParameter("@Options", (int)options);
            nq.AddInputParameter("@ScopeOwner", (int)scope);
            nq.AddInputParameter("@ScopeOwnerKey", scopeKey);
            // Run gets the current key and its result becomes PlanKey, which every child row below
            // is written against.
            PlanKey = nq.Run(PlanKey);

            // The documents and destinations are written anew, in list order.
            nq.Reset("DELETE FROM invoice_plancharges WHERE FK_InvoicePlans=@FK_InvoicePlans");
            nq.AddInputParameter("@FK_InvoicePlans", PlanKey);
            nq.Run();
            // Ordinals run from 0 in list order, so three documents get 0, 1 and 2, and the
            // loader's ORDER BY Ordinal rebuilds the same order.
            int ordinal = 0;
            foreach (ChargeOption co in lv_Charges.Items)
            {
                nq.Reset("INSERT invoice_plancharges SET FK_InvoicePlans=@FK_InvoicePlans, Type=@Type, FK_TestFringeTypes=@FK_TestFringeTypes, Ordinal=@Ordinal, Options=@Options");
                nq.AddInputParameter("@FK_InvoicePlans", PlanKey);
                nq.AddInputParameter("@Type", (int)co.type);
                nq.AddInputParameter("@FK_TestFringeTypes", co.fringeTypeKey);
                nq.AddInputParameter("@Ordinal", ordinal++);
                nq.AddInputParameter("@Options", (int)co.options);
                nq.Run();
            }
            // As with the documents, destinations are deleted first, so removing every entry
            // leaves the plan with none.
            nq.Reset("DELETE FROM invoice_plandests WHERE FK_InvoicePlans=@FK_InvoicePlans");
            nq.AddInputParameter("@FK_InvoicePlans", PlanKey);
            nq.Run();
            foreach (PKListItem<ChargeOption.EDestinationOptions> item in lv_Dests.Items)
            {
                nq.Reset("INSERT invoice_plandests SET FK_InvoicePlans=@FK_InvoicePlans, Owner=@Owner, OwnerKey=@OwnerKey");
                nq.AddInputParameter("@FK_InvoicePlans", PlanKey);
                nq.AddInputParameter("@Owner", (int)item.Data);
                nq.AddInputParameter("@OwnerKey", item.Key);
                nq.Run();
            }
            nq.Close();

            // OK lets the caller read PlanKey and PlanName.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Every side button gets the same 100 by 23 size. Cancel passes a null handler, which adds
        /// nothing; its DialogResult is what closes the form.
        /// </summary>
        private static Button MakeButton(string inName, string inText, Point inLocation, EventHandler inHandler)
        {
            Button b = new Button();
            b.Name = inName;
            b.Text = inText;
            b.Location = inLocation;
            b.Size = new Size(100, 23);
            b.Click += inHandler;
            return b;
        }

        /// <summary>
        /// The side buttons come from MakeButton and are added to their group boxes along with the
        /// lists. HideSelection is off on both lists, so the selected rows stay visible while a
        /// button has focus.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            t_Name = new TextBox();
            c_Active = new CheckBox();
            label2 = new Label();
            cb_Scope = new ComboBox();
            gb_Options = new GroupBox();
            c_PrintInvoice = new CheckBox();
            c_PrintChargeReport = new CheckBox();
            c_IgnoreErrors = new CheckBox();
            c_ProcessASAP = new CheckBox();
            gb_Charges = new GroupBox();
            lv_Charges = new ListView();
            gb_Dests = new GroupBox();
            lv_Dests = new ListView();
            SuspendLayout();

            label1.Location = new Point(12, 15);
            label1.Size = new Size(60, 20);
            label1.Text = "Name:";
            t_Name.Location = new Point(78, 12);
            t_Name.Size = new Size(300, 20);
            t_Name.Name = "t_Name";
            c_Active.Location = new Point(392, 12);
            c_Active.Size = new Size(80, 20);
            c_Active.Text = "Active";
            c_Active.Name = "c_Active";
            label2.Location = new Point(12, 43);
            label2.Size = new Size(60, 20);
            label2.Text = "Scope:";
            cb_Scope.Location = new Point(78, 40);
            cb_Scope.Size = new Size(300, 21);
            cb_Scope.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Scope.Name = "cb_Scope";

            gb_Options.Location = new Point(12, 70);
            gb_Options.Size = new Size(560, 48);
            gb_Options.Text = "Options";
            c_PrintInvoice.Location = new Point(10, 18);
            c_PrintInvoice.Size = new Size(120, 20);
            c_PrintInvoice.Name = "c_PrintInvoice";
            c_PrintInvoice.Text = "Print Invoice";
            c_PrintChargeReport.Location = new Point(140, 18);
            c_PrintChargeReport.Size = new Size(140, 20);
            c_PrintChargeReport.Name = "c_PrintChargeReport";
            c_PrintChargeReport.Text = "Print Charge Report";
            c_IgnoreErrors.Location = new Point(290, 18);
            c_IgnoreErrors.Size = new Size(120, 20);
            c_IgnoreErrors.Name = "c_IgnoreErrors";
            c_IgnoreErrors.Text = "Ignore Errors";
            c_ProcessASAP.Location = new Point(420, 18);
            c_ProcessASAP.Size = new Size(130, 20);
            c_ProcessASAP.Name = "c_ProcessASAP";
            c_ProcessASAP.Text = "Process ASAP";
            gb_Options.Controls.AddRange(new Control[] { c_PrintInvoice, c_PrintChargeReport, c_IgnoreErrors, c_ProcessASAP });

            gb_Charges.Location = new Point(12, 124);
            gb_Charges.Size = new Size(560, 170);
            gb_Charges.Text = "Documents sent with each charge";
            lv_Charges.Location = new Point(10, 18);
            lv_Charges.Size = new Size(428, 142);
            lv_Charges.View = View.Details;
            lv_Charges.FullRowSelect = true;
            lv_Charges.HideSelection = false;
            lv_Charges.Columns.Add("Document", 300);
            lv_Charges.Columns.Add("Options", 100);
            lv_Charges.Name = "lv_Charges";
            b_AddDetail = MakeButton("b_AddDetail", "Detail Report", new Point(450, 18), b_AddDetail_Click);
            b_AddFringe = MakeButton("b_AddFringe", "Document...", new Point(450, 42), b_AddFringe_Click);
            b_ChargeOpts = MakeButton("b_ChargeOpts", "Options...", new Point(450, 66), b_ChargeOpts_Click);
            b_Up = MakeButton("b_Up", "Up", new Point(450, 90), b_Up_Click);
            b_Down = MakeButton("b_Down", "Down", new Point(450, 114), b_Down_Click);
            b_RemoveCharge = MakeButton("b_RemoveCharge", "Remove", new Point(450, 138), b_RemoveCharge_Click);
            gb_Charges.Controls.AddRange(new Control[] { lv_Charges, b_AddDetail, b_AddFringe, b_ChargeOpts, b_Up, b_Down, b_RemoveCharge });

            gb_Dests.Location = new Point(12, 300);
            gb_Dests.Size = new Size(560, 130);
            gb_Dests.Text = "Send the invoice to";
            lv_Dests.Location = new Point(10, 18);
            lv_Dests.Size = new Size(428, 102);
            lv_Dests.View = View.Details;
            lv_Dests.FullRowSelect = true;
            lv_Dests.HideSelection = false;
            lv_Dests.Columns.Add("Type", 100);
            lv_Dests.Columns.Add("Name", 300);
            lv_Dests.Name = "lv_Dests";
            b_AddUser = MakeButton("b_AddUser", "User...", new Point(450, 18), b_AddUser_Click);
            b_AddContact = MakeButton("b_AddContact", "Contact...", new Point(450, 42), b_AddContact_Click);
            b_AddPrinter = MakeButton("b_AddPrinter", "Printer...", new Point(450, 66), b_AddPrinter_Click);
            b_RemoveDest = MakeButton("b_RemoveDest", "Remove", new Point(450, 90), b_RemoveDest_Click);
            gb_Dests.Controls.AddRange(new Control[] { lv_Dests, b_AddUser, b_AddContact, b_AddPrinter, b_RemoveDest });

            b_Save = MakeButton("b_Save", "Save", new Point(366, 440), b_Save_Click);
            b_Cancel = MakeButton("b_Cancel", "Cancel", new Point(472, 440), null);
            b_Cancel.DialogResult = DialogResult.Cancel;

            AcceptButton = b_Save;
            CancelButton = b_Cancel;
            ClientSize = new Size(584, 475);
            Controls.AddRange(new Control[] { label1, t_Name, c_Active, label2, cb_Scope, gb_Options, gb_Charges, gb_Dests, b_Save, b_Cancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "InvoicePlan";
            Text = "Invoice Plan";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
