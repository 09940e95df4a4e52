/*
 * A dialog for choosing one invoice, or explicitly none, from a list. It starts with the caller's
 * invoices. Two toolbar toggles swap that list for paid or voided invoices queried from the
 * database over a chosen date range, and unchecking a toggle restores the caller's list. Every
 * list change or search event goes through FilterInvoices, which rebuilds the ListView rows. After
 * the dialog closes with OK, the choice is read from Invoice.
 */
#region Using directives

using HQ.App;
using HQ.DevSupport;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace HQ.Accounting;

public class InvoiceList : Form
{
    /// <summary>
    /// Untouched copy of the caller's invoices, restored whenever the status filter goes back to
    /// Unknown.
    /// </summary>
    protected List<Invoice> mBaseInvoices;
    protected ConnMgr mConnMgr;
    /// <summary>
    /// Working list that FilterInvoices renders; replaced by query results while a status toggle is
    /// on.
    /// </summary>
    protected List<Invoice> mInvoices;
    /// <summary>
    /// Query range, starting as the year ending today and kept between toggles so the date dialog
    /// reopens with the last range used.
    /// </summary>
    protected DateTime mRangeEnd;
    protected DateTime mRangeStart;
    /// <summary>
    /// Set while a handler changes a toggle's Checked state itself; both click handlers return at
    /// once while it is true.
    /// </summary>
    private bool mStatusChangeInProgrees;
    private IContainer components;
    private ColumnHeader ch_Client;
    private ColumnHeader ch_Contract;
    private ColumnHeader ch_InvDate;
    private ColumnHeader ch_InvNum;

    private ColumnHeader ch_Period;

    private ColumnHeader ch_Status;
    private Button b_Cancel;
    private Button b_NoInvoice;
    private Button b_Select;
    private ToolStrip toolStrip1;
    private ToolStripButton b_ShowPaid;
    private ToolStripButton b_ShowVoids;

    private ToolStripLabel toolStripLabel1;

    private ToolStripSeparator toolStripSeparator2;

    private ToolStripTextBox t_Search;

    private ToolStripContainer toolStripContainer1;
    private ListView lv_Invoices;

    public InvoiceList(ConnMgr inConnMgr, List<Invoice> inInvoices, Invoice inSelection)
    {
        InitializeComponent();
        mConnMgr = inConnMgr;
        var myMultiSorter = new MultiSorter(lv_Invoices, 0, new DateSorter(0), 1, new StringSorter(true));
        myMultiSorter.SetID(mConnMgr, "InvoiceList");
        var searchManager = new SearchManager(t_Search, 1);
        searchManager.DoSearch += new SearchManager.SearchManagerDelegate(DoSearch);
        // Preset so that closing with Cancel, which never assigns Invoice, still reports the
        // caller's original selection.
        Invoice = inSelection;
        mRangeEnd = DateTime.Today;
        mRangeStart = mRangeEnd.AddYears(-1);
        // Two separate copies, so replacing mInvoices later never alters mBaseInvoices or the
        // caller's list; null input gives empty lists.
        if (inInvoices != null)
        {
            mBaseInvoices = new List<Invoice>(inInvoices);
            mInvoices = new List<Invoice>(inInvoices);
        }
        else
        {
            mBaseInvoices = new List<Invoice>();
            mInvoices = new List<Invoice>();
        }

        FilterInvoices();
    }

    private void DoSearch(object inSearchField, string inText)
    {
        FilterInvoices();
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Invoice Invoice { get; private set; }

    /// <summary>
    /// Returns false only when the user cancels the date dialog, which the toggle handlers use to
    /// undo their toggle. Unknown restores the base list without querying.
    /// </summary>
    private bool LoadInvoices(Invoice.EStatus inStatus)
    {
        if (inStatus == Invoice.EStatus.Unknown)
        {
            mInvoices = new List<Invoice>(mBaseInvoices);
            FilterInvoices();
            return true;
        }

        var frmDateRange = new GetTwoDates(AccountingLocalization.s_SelDateRange, AccountingLocalization.s_StartDate, mRangeStart,
            AccountingLocalization.s_EndDate, mRangeEnd, "");
        if (frmDateRange.ShowDialog(this) != DialogResult.Cancel)
        {
            // The working list is replaced only after the user confirms a range; on Cancel the
            // current rows stay.
            mInvoices = new List<Invoice>();

            mRangeStart = frmDateRange.Date1;
            mRangeEnd = frmDateRange.Date2;

            // Selects invoices with the given status whose InvoiceDate lies in the inclusive
            // range, joined to client and contract names and sorted by client name.
            var query =
                $"SELECT invoices.*, clients.Name AS ClientName, contracts.Name AS ContractName, clients.FK_Divisions FROM invoices INNER JOIN clients ON clients.PK_Index=invoices.FK_Clients INNER JOIN contracts ON contracts.PK_Index=invoices.FK_Contracts WHERE invoices.Status=@Status AND InvoiceDate>=@StartDate AND InvoiceDate<=@EndDate";

            query += " ORDER BY clients.Name";
            var myQuery = new Query(mConnMgr, query, "charges", false);
            myQuery.AddInputParameter("@Status", (int)inStatus);
            myQuery.AddInputParameter("@StartDate", mRangeStart);
            myQuery.AddInputParameter("@EndDate", mRangeEnd);

            var table = myQuery.Run();
            myQuery.Close();

            foreach (DataRow row in table.Rows)
            {
                var invoice = new Invoice(mConnMgr, row);
                mInvoices.Add(invoice);
            }

            FilterInvoices();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps invoices whose client name or number contains the search text, ignoring case; blank or
    /// whitespace text keeps all. For example, "ac" matches client "Acme" or number "AC-17".
    /// </summary>
    private void FilterInvoices()
    {
        if (mInvoices is null) return;

        var search = t_Search.Text;
        var hasSearch = !string.IsNullOrWhiteSpace(search);
        var items = new List<PKListItem>();
        try
        {
            foreach (var invoice_ in mInvoices)
            {
                if (invoice_ is null) continue;
                if (hasSearch)
                {
                    var ok = invoice_.ClientName.Contains(search, StringComparison.InvariantCultureIgnoreCase);
                    if (!ok) ok |= (invoice_.Number.Contains(search, StringComparison.InvariantCultureIgnoreCase));
                    if (!ok) continue;
                }

                // Order must match the column order: date, client, contract, number, period,
                // status.
                string[] values = [
                    invoice_.InvoiceDate.ToShortDateString(), invoice_.ClientName, invoice_.ContractName,
                    invoice_.Number, $"{invoice_.StartDate.ToShortDateString()} - {invoice_.EndDate.ToShortDateString()}",
                    invoice_.Status.ToString()
                ];
                var item = new PKListItem<Invoice>(invoice_.Key, values);
                item.Data = invoice_;
                items.Add(item);
            }
        }
        catch (Exception e)
        {
            // On an exception the error is logged and the rows gathered before it are still shown.
            Logger.gLogger.Error(e, $"FilterInvoices: search='{search}'", null);
        }
        // The old rows are cleared even when nothing matches, so an empty result shows an empty
        // list.
        lv_Invoices.Items.Clear();
        if (items.Count > 0) lv_Invoices.Items.AddRange(items.ToArray());
    }

    private void lv_Invoices_SelectedIndexChanged(object sender, EventArgs e)
    {
        b_Select.Enabled = (lv_Invoices.SelectedItems.Count > 0);
    }

    /// <summary>
    /// With inUseSelection false, Invoice becomes null and the dialog still closes with OK, which
    /// tells "no invoice" apart from Cancel. With true and no selected row, nothing happens.
    /// </summary>
    private void SelectInvoice(bool inUseSelection = true)
    {
        if (inUseSelection && (lv_Invoices.SelectedItems.Count < 1)) return;
        Invoice = inUseSelection ? (lv_Invoices.SelectedItems[0] as PKListItem<Invoice>).Data : null;
        DialogResult = DialogResult.OK;
        Close();
    }

    private void lv_Invoices_DoubleClick(object sender, EventArgs e)
    {
        SelectInvoice();
    }

    private void b_Select_Click(object sender, EventArgs e)
    {
        SelectInvoice();
    }

    /// <summary>
    /// CheckOnClick has already flipped Checked before Click runs, so Checked is the new state:
    /// checked loads paid invoices, unchecked restores the base list. Turning this toggle on or off
    /// first clears the voids toggle, and a cancelled date dialog flips this toggle back.
    /// </summary>
    private void b_ShowPaid_Click(object sender, EventArgs e)
    {
        if (mStatusChangeInProgrees) return;

        mStatusChangeInProgrees = true;
        b_ShowVoids.Checked = false;
        mStatusChangeInProgrees = false;

        if (!LoadInvoices(b_ShowPaid.Checked ? Invoice.EStatus.Paid : Invoice.EStatus.Unknown))
        {
            mStatusChangeInProgrees = true;
            b_ShowPaid.Checked = !b_ShowPaid.Checked;
            mStatusChangeInProgrees = false;
        }
    }

    /// <summary>
    /// Works like the paid toggle, but for voided invoices.
    /// </summary>
    private void b_ShowVoids_Click(object sender, EventArgs e)
    {
        if (mStatusChangeInProgrees) return;

        mStatusChangeInProgrees = true;
        b_ShowPaid.Checked = false;
        mStatusChangeInProgrees = false;

        if (!LoadInvoices(b_ShowVoids.Checked ? Invoice.EStatus.Voided : Invoice.EStatus.Unknown))
        {
            mStatusChangeInProgrees = true;
            b_ShowVoids.Checked = !b_ShowVoids.Checked;
            mStatusChangeInProgrees = false;
        }
    }

    private void b_NoInvoice_Click(object sender, EventArgs e)
    {
        SelectInvoice(false);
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
    /// Builds the controls and hooks up their events. b_Select is the accept button and b_Cancel
    /// the cancel button, so Enter selects and Escape cancels.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(InvoiceList));
        toolStripContainer1 = new ToolStripContainer();
        b_NoInvoice = new Button();
        lv_Invoices = new ListView();
        ch_InvDate = new ColumnHeader();
        ch_Client = new ColumnHeader();
        ch_Contract = new ColumnHeader();
        ch_InvNum = new ColumnHeader();
        ch_Period = new ColumnHeader();
        ch_Status = new ColumnHeader();
        b_Cancel = new Button();
        b_Select = new Button();
        toolStrip1 = new ToolStrip();
        b_ShowPaid = new ToolStripButton();
        b_ShowVoids = new ToolStripButton();
        toolStripSeparator2 = new ToolStripSeparator();
        toolStripLabel1 = new ToolStripLabel();
        t_Search = new ToolStripTextBox();
        toolStripContainer1.ContentPanel.SuspendLayout();
        toolStripContainer1.TopToolStripPanel.SuspendLayout();
        toolStripContainer1.SuspendLayout();
        toolStrip1.SuspendLayout();
        SuspendLayout();
        //
        // toolStripContainer1
        //
        resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
        //
        // toolStripContainer1.ContentPanel
        //
        toolStripContainer1.ContentPanel.Controls.Add(b_NoInvoice);
        toolStripContainer1.ContentPanel.Controls.Add(lv_Invoices);
        toolStripContainer1.ContentPanel.Controls.Add(b_Cancel);
        toolStripContainer1.ContentPanel.Controls.Add(b_Select);
        resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
        toolStripContainer1.Name = "toolStripContainer1";
        //
        // toolStripContainer1.TopToolStripPanel
        //
        toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
        //
        // b_NoInvoice
        //
        resources.ApplyResources(b_NoInvoice, "b_NoInvoice");
        b_NoInvoice.Name = "b_NoInvoice";
        b_NoInvoice.UseVisualStyleBackColor = true;
        b_NoInvoice.Click += new EventHandler(b_NoInvoice_Click);
        //
        // lv_Invoices
        //
        resources.ApplyResources(lv_Invoices, "lv_Invoices");
        lv_Invoices.Columns.AddRange(new ColumnHeader[] { ch_InvDate, ch_Client, ch_Contract, ch_InvNum, ch_Period, ch_Status });
        lv_Invoices.FullRowSelect = true;
        lv_Invoices.GridLines = true;
        lv_Invoices.Name = "lv_Invoices";
        lv_Invoices.UseCompatibleStateImageBehavior = false;
        lv_Invoices.View = View.Details;
        lv_Invoices.SelectedIndexChanged += new EventHandler(lv_Invoices_SelectedIndexChanged);
        lv_Invoices.DoubleClick += new EventHandler(lv_Invoices_DoubleClick);
        //
        // ch_InvDate
        //
        resources.ApplyResources(ch_InvDate, "ch_InvDate");
        //
        // ch_Client
        //
        resources.ApplyResources(ch_Client, "ch_Client");
        //
        // ch_Contract
        //
        resources.ApplyResources(ch_Contract, "ch_Contract");
        //
        // ch_InvNum
        //
        resources.ApplyResources(ch_InvNum, "ch_InvNum");
        //
        // ch_Period
        //
        resources.ApplyResources(ch_Period, "ch_Period");
        //
        // ch_Status
        //
        resources.ApplyResources(ch_Status, "ch_Status");
        //
        // b_Cancel
        //
        resources.ApplyResources(b_Cancel, "b_Cancel");
        b_Cancel.Name = "b_Cancel";
        b_Cancel.UseVisualStyleBackColor = true;
        //
        // b_Select
        //
        resources.ApplyResources(b_Select, "b_Select");
        b_Select.Name = "b_Select";
        b_Select.UseVisualStyleBackColor = true;
        b_Select.Click += new EventHandler(b_Select_Click);
        //
        // toolStrip1
        //
        resources.ApplyResources(toolStrip1, "toolStrip1");
        toolStrip1.Items.AddRange(new ToolStripItem[] { b_ShowPaid, b_ShowVoids, toolStripSeparator2, toolStripLabel1, t_Search });
        toolStrip1.Name = "toolStrip1";
        //
        // b_ShowPaid
        //
        b_ShowPaid.CheckOnClick = true;
        resources.ApplyResources(b_ShowPaid, "b_ShowPaid");
        b_ShowPaid.Name = "b_ShowPaid";
        b_ShowPaid.Click += new EventHandler(b_ShowPaid_Click);
        //
        // b_ShowVoids
        //
        b_ShowVoids.CheckOnClick = true;
        resources.ApplyResources(b_ShowVoids, "b_ShowVoids");
        b_ShowVoids.Name = "b_ShowVoids";
        b_ShowVoids.Click += new EventHandler(b_ShowVoids_Click);
        //
        // toolStripSeparator2
        //
        toolStripSeparator2.Name = "toolStripSeparator2";
        resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
        //
        // toolStripLabel1
        //
        toolStripLabel1.Name = "toolStripLabel1";
        resources.ApplyResources(toolStripLabel1, "toolStripLabel1");
        //
        // t_Search
        //
        t_Search.Name = "t_Search";
        resources.ApplyResources(t_Search, "t_Search");
        //
        // InvoiceList
        //
        AcceptButton = b_Select;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = b_Cancel;
        Controls.Add(toolStripContainer1);
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        Name = "InvoiceList";
        toolStripContainer1.ContentPanel.ResumeLayout(false);
        toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
        toolStripContainer1.TopToolStripPanel.PerformLayout();
        toolStripContainer1.ResumeLayout(false);
        toolStripContainer1.PerformLayout();
        toolStrip1.ResumeLayout(false);
        toolStrip1.PerformLayout();
        ResumeLayout(false);
    }
}
