/*
 * Builds a dialog for recording a new charge against a client, optionally linked to a test series
 * or a badge found from an ID typed by the user. Typing in t_ID drives one of three lookups, each
 * of which fills mReference and mRefOwner, writes a reason line and a person summary, and can fill
 * in the client when none was picked yet. The client can also be chosen from a list of active
 * clients, and ticking Paid opens a payment dialog whose result is kept in mPayment. Save passes
 * all of this, with the selected charge type and order date, to Badges.RecordCharge_Client and
 * stores the returned key in ChargeKey.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ.Accounting;

public class NewCharge : Form
{
    /// <summary>
    /// Connection passed to every query, to the payment dialog, to the badge and test editors, and
    /// to the save call.
    /// </summary>
    private readonly ConnMgr mConnMgr;
    /// <summary>
    /// Client the charge is recorded against; Save does nothing while it is null, and it is set
    /// either from the client list or by the first successful ID lookup.
    /// </summary>
    private PrimaryKey mClientKey;
    /// <summary>
    /// Key of the badge or test series found from t_ID, or null when the current text matched
    /// nothing; b_View is enabled only while it is set.
    /// </summary>
    private PrimaryKey mReference;
    /// <summary>
    /// Tells which kind of record mReference points to, so b_View can open the right editor; reset
    /// to eUnknown on every change of t_ID.
    /// </summary>
    private PrimaryKey.EOwner mRefOwner;
    /// <summary>
    /// Payment captured from PaymentDetails; it is null until the user first ticks Paid and
    /// confirms the dialog.
    /// </summary>
    private PaymentInfo mPayment;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private Button b_Client;
    private Label l_Client;
    private ComboBox cb_ChargeType;
    private Label label2;
    private Label label3;
    private TextBox t_ID;
    private Label l_Person;
    private Label label1;
    private TextBox t_Comments;
    private Button b_EditPayment;
    private CheckBox c_Paid;
    private Button b_View;
    private Button b_Cancel;
    private Button b_Save;
    private Label l_PaymentInfo;
    private Label label4;
    private DateTimePicker dt_OrderDate;
    private TextBox t_Reason;
    private Label label5;

    public NewCharge(ConnMgr inConnMgr)
    {
        // Must run before LoadChargeTypes, which adds items to the combo box this call creates.
        InitializeComponent();

        mConnMgr = inConnMgr;

        LoadChargeTypes();
    }

    /// <summary>
    /// Hidden from designer serialization because it only has a value after Save and is read by the
    /// caller once the dialog returns OK.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PrimaryKey ChargeKey { get; private set; }

    /// <summary>
    /// Adds fourteen charge types to the combo box in this order; each item shows the text from
    /// Badges.Charge and carries the enum in Data, which b_Save_Click reads back from the selected
    /// item.
    /// </summary>
    private void LoadChargeTypes()
    {
        PKListItem<Badges.EChargeType> item = null;

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eMisc));
        item.Data = Badges.EChargeType.eMisc;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eBadge_Min));
        item.Data = Badges.EChargeType.eBadge_Min;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eBadgeDenial));
        item.Data = Badges.EChargeType.eBadgeDenial;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eBadgeReactivated));
        item.Data = Badges.EChargeType.eBadgeReactivated;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eBadgeReissue));
        item.Data = Badges.EChargeType.eBadgeReissue;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eBadgeRenewal));
        item.Data = Badges.EChargeType.eBadgeRenewal;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eBadgeSuspension));
        item.Data = Badges.EChargeType.eBadgeSuspension;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eTest_Min));
        item.Data = Badges.EChargeType.eTest_Min;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eTest_Cancelled));
        item.Data = Badges.EChargeType.eTest_Cancelled;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eTest_NoShow));
        item.Data = Badges.EChargeType.eTest_NoShow;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eTest_NoExam));
        item.Data = Badges.EChargeType.eTest_NoExam;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eTest_NotTested));
        item.Data = Badges.EChargeType.eTest_NotTested;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eTest_Refused));
        item.Data = Badges.EChargeType.eTest_Refused;
        cb_ChargeType.Items.Add(item);

        item = new PKListItem<Badges.EChargeType>(Badges.Charge(Badges.EChargeType.eTest_SupplementalTest));
        item.Data = Badges.EChargeType.eTest_SupplementalTest;
        cb_ChargeType.Items.Add(item);
    }

    private void b_Client_Click(object sender, EventArgs e)
    {
        // Only clients with active status are listed, sorted by name, each with its division name
        // from the inner join.
        string sqlCmd = "SELECT clients.PK_Index, clients.Name, clients.Prefix, FK_Divisions, " + "divisions.Name AS DivName " + "FROM clients INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index " + "WHERE clients.Status=@Status ORDER BY clients.Name";
        Query query = new Query(mConnMgr, sqlCmd, "clients");
        query.AddInputParameter("@Status", (int)Client.EStatus.eActive);
        query.AddInputParameter("@Classification", (int)Client.EClassification.eClient);

        DataTable dt = query.Run();

        query.Close();

        // The three columns match the order of the description array built for each row below.
        PKListDialog diag = new PKListDialog("Select Client", "Select the client for this charge:", false);
        diag.AddColumn("Prefix", 75);
        diag.AddColumn("Client", 200);
        diag.AddColumn("Division", 200);

        foreach (DataRow dr in dt.Rows)
        {
            string[] description = { dr["Prefix"] as string, dr["Name"] as string, dr["DivName"] as string };

            diag.AddRow(dr, description);
        }

        // Cancelling keeps whatever client was set before, including one filled in by an ID
        // lookup.
        if (diag.ShowDialog(this) == DialogResult.Cancel)
            return;

        mClientKey = diag.Selection;

        // Sub-item 1 is the Client column, so the label shows the client name rather than the
        // prefix.
        l_Client.Text = diag.LVI.SubItems[1].Text;
    }

    /// <summary>
    /// Each keystroke first clears the previous match, so a partial or unmatched ID leaves no
    /// reference behind; a client filled in by an earlier lookup stays, because mClientKey is not
    /// cleared here.
    /// </summary>
    private void t_ID_TextChanged(object sender, EventArgs e)
    {
        t_Reason.Text = "";
        l_Person.Text = "";
        mReference = null;
        mRefOwner = PrimaryKey.EOwner.eUnknown;

        string id = t_ID.Text;

        // Text length picks the lookup: five characters are matched as a test code, nine starting
        // with a letter as a badge number, and anything else goes to the SSN branch below.
        if (t_ID.Text.Length == 5)
        {
            LookupPTSC(id);
        }
        else if (t_ID.Text.Length == 9 && char.IsLetter(t_ID.Text[0]))
        {
            LookupBadge(id);
        }
        else
        {
            // The stripped result is looked up only when it is non-null and exactly nine
            // characters long; for example a nine-character ID starting with a digit reaches this
            // branch.
            string newid = SSNFilter.Strip(t_ID.Text);

            if (newid != null && newid.Length == 9)
            {
                LookupSSN(newid);
            }
        }

        // Enabled only when one of the lookups found a row and set mReference.
        b_View.Enabled = (mReference != null);
    }

    private bool LookupPTSC(string id)
    {
        // One row per test result of the employee holding this code, newest test date first;
        // series without a test date are skipped.
        string sqlCmd = "SELECT testseries.PK_Index, testtypes.Descr, " + "employees.FirstName, employees.LastName, TestDate," + "clients.PK_Index AS ClientKey, clients.Name AS ClientName " + "FROM testcodes " + "INNER JOIN employees ON testcodes.FK_Employees=employees.PK_Index " + "INNER JOIN testseries ON testseries.FK_Employees=employees.PK_Index " + "INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " + "INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index " + "LEFT JOIN clients ON testseries.FK_Clients=clients.PK_Index " + "WHERE Code=@ID AND TestDate IS NOT NULL ORDER BY TestDate DESC";
        Query query = new Query(mConnMgr, sqlCmd, "testcodes");
        query.AddInputParameter("@ID", id);

        DataTable dt = query.Run();

        query.Close();

        if (dt.Rows.Count == 0)
            return false;

        // Only the newest row is used, so the reference points to the most recent dated test
        // series.
        DataRow dr = dt.Rows[0];

        mRefOwner = PrimaryKey.EOwner.eTestSeries;
        mReference = new PrimaryKey(dr);

        // LastName, FirstName and test type
        t_Reason.Text = string.Format("{0}, {1} - {2}", dr["LastName"], dr["FirstName"], dr["Descr"]);

        // Date, LastName, FirstName and test type
        l_Person.Text = $"{((DateTime)dr["TestDate"]).ToShortDateString()} {dr["LastName"]}, {dr["FirstName"]}  {dr["Descr"]}";

        // The client from the test series is used only if none is chosen yet; the left join can
        // give a null ClientKey, in which case the client stays unset.
        if (mClientKey == null && !dr.IsNull("ClientKey"))
        {
            mClientKey = new PrimaryKey(dr, "ClientKey");
            l_Client.Text = dr["ClientName"] as string;
        }

        return true;
    }

    private bool LookupSSN(string id)
    {
        // Same query as the test code lookup, but the employee is matched directly on SSN instead
        // of through testcodes.
        string sqlCmd = "SELECT testseries.PK_Index, testtypes.Descr, " + "employees.FirstName, employees.LastName, TestDate," + "clients.PK_Index AS ClientKey, clients.Name AS ClientName " + "FROM employees " + "INNER JOIN testseries ON testseries.FK_Employees=employees.PK_Index " + "INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " + "INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index " + "LEFT JOIN clients ON testseries.FK_Clients=clients.PK_Index " + "WHERE SSN=@ID AND TestDate IS NOT NULL ORDER BY TestDate DESC";
        Query query = new Query(mConnMgr, sqlCmd, "employees");
        query.AddInputParameter("@ID", id);

        DataTable dt = query.Run();

        query.Close();

        if (dt.Rows.Count == 0)
            return false;

        // The newest dated test series wins, as in LookupPTSC.
        DataRow dr = dt.Rows[0];

        mRefOwner = PrimaryKey.EOwner.eTestSeries;
        mReference = new PrimaryKey(dr);

        // LastName, FirstName and test type
        t_Reason.Text = string.Format("{0}, {1} - {2}", dr["LastName"], dr["FirstName"], dr["Descr"]);

        // Date, LastName, FirstName and test type
        l_Person.Text = $"{((DateTime)dr["TestDate"]).ToShortDateString()} {dr["LastName"]}, {dr["FirstName"]}  {dr["Descr"]}";

        if (mClientKey == null && !dr.IsNull("ClientKey"))
        {
            mClientKey = new PrimaryKey(dr, "ClientKey");
            l_Client.Text = dr["ClientName"] as string;
        }

        return true;
    }

    private bool LookupBadge(string id)
    {
        // Matches one badge by its exact number and brings the badge type, its test type and the
        // badge's client.
        string sqlCmd = "SELECT badges.PK_Index, badgetypes.Descr, " + "employees.FirstName, employees.LastName, IssueDate,BadgeNum, " + "testtypes.Descr AS TestType," + "clients.PK_Index AS ClientKey, clients.Name AS ClientName " + "FROM badges " + "INNER JOIN employees ON badges.FK_Employees=employees.PK_Index " + "INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index " + "INNER JOIN testtypes ON badgetypes.FK_TestTypes=testtypes.PK_Index " + "LEFT JOIN clients ON badges.FK_Clients=clients.PK_Index " + "WHERE badges.BadgeNum=@ID";
        Query query = new Query(mConnMgr, sqlCmd, "badges");
        query.AddInputParameter("@ID", id);

        DataTable dt = query.Run();

        query.Close();

        if (dt.Rows.Count == 0)
            return false;

        DataRow dr = dt.Rows[0];

        mRefOwner = PrimaryKey.EOwner.eBadge;
        mReference = new PrimaryKey(dr);

        // LastName, FirstName and badge number
        t_Reason.Text = string.Format("{0}, {1} [{2}]", dr["LastName"], dr["FirstName"], dr["BadgeNum"]);

        // Issue date, LastName, FirstName and badge type
        l_Person.Text = $"{(dr.IsNull("IssueDate") ? "[" + AccountingLocalization.s_Open + "] " : ((DateTime)dr["IssueDate"]).ToShortDateString())} {dr["LastName"]}, {dr["FirstName"]}  {dr["Descr"]}";

        // As in the test lookups, a client is taken from the badge only when none has been chosen.
        if (mClientKey == null && !dr.IsNull("ClientKey"))
        {
            mClientKey = new PrimaryKey(dr, "ClientKey");
            l_Client.Text = dr["ClientName"] as string;
        }

        return true;
    }

    /// <summary>
    /// Unchecking only refreshes the display; mPayment keeps its last value.
    /// </summary>
    private void c_Paid_CheckedChanged(object sender, EventArgs e)
    {
        if (c_Paid.Checked)
        {
            // The current mPayment is passed in, so a second confirmation starts from the payment
            // entered before.
            PaymentDetails diag = new PaymentDetails(mConnMgr, mPayment, false, false);

            // Give users a chance to cancel 'Paid' if no record entered
            if (diag.ShowDialog(this) == DialogResult.Cancel)
            {
                // Unchecking here raises CheckedChanged again, so the nested call clears the
                // payment label before this one continues to ShowPaymentInfo.
                c_Paid.Checked = false;
            }
            else
            {
                mPayment = diag.Payment;
            }
        }

        ShowPaymentInfo();
    }

    private void ShowPaymentInfo()
    {
        if (c_Paid.Checked)
        {
            // Check payments use the localized s_CheckNum format with check number, amount and
            // comments; other types show the type name, the amount as currency and the comments.
            if (mPayment.Type == PaymentInfo.EPaymentType.eCheck)
                l_PaymentInfo.Text = string.Format(AccountingLocalization.s_CheckNum, mPayment.CheckNo,
mPayment.Amount, mPayment.Comments);
            else
                l_PaymentInfo.Text = $"{PaymentInfo.PaymentType(mPayment.Type)}  {mPayment.Amount:C}  {mPayment.Comments}";

            b_EditPayment.Enabled = true;
        }
        else
        {
            l_PaymentInfo.Text = "";
            b_EditPayment.Enabled = false;
        }
    }

    private void cb_ChargeType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The ID box stays disabled until a charge type is selected.
        t_ID.Enabled = cb_ChargeType.SelectedItem != null;
    }

    private void b_Save_Click(object sender, EventArgs e)
    {
        // Both checks return silently, leaving the dialog open, so the user must pick a client and
        // a charge type before saving.
        if (mClientKey == null)
            return;

        if (cb_ChargeType.SelectedItem == null)
            return;

        Badges.EChargeType ct = ((PKListItem<Badges.EChargeType>)cb_ChargeType.SelectedItem).Data;

        // mReference may be null here, meaning the charge is not tied to a badge or test series.
        ChargeKey = Badges.RecordCharge_Client(mConnMgr, ct, mClientKey, mReference, mRefOwner, t_Reason.Text, t_Comments.Text, mPayment, dt_OrderDate.Value);

        DialogResult = DialogResult.OK;
        Close();
    }

    private void b_View_Click(object sender, EventArgs e)
    {
        if (mReference == null)
            return;

        if (mRefOwner == PrimaryKey.EOwner.eBadge)
        {
            EditBadge diag = new EditBadge(mConnMgr, mReference);

            diag.ShowDialog(this);
        }
        else if (mRefOwner == PrimaryKey.EOwner.eTestSeries)
        {
            // The lookup may return null, in which case no window is shown.
            EditTest window = EditTest.GetEditTestWindowForTestSeries(mConnMgr, mReference);
            if (window != null)
                window.ShowDialog(this);
        }
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewCharge));
        this.b_Client = new Button();
        this.l_Client = new Label();
        this.cb_ChargeType = new ComboBox();
        this.label2 = new Label();
        this.label3 = new Label();
        this.t_ID = new TextBox();
        this.l_Person = new Label();
        this.label1 = new Label();
        this.t_Comments = new TextBox();
        this.b_EditPayment = new Button();
        this.c_Paid = new CheckBox();
        this.b_View = new Button();
        this.b_Cancel = new Button();
        this.b_Save = new Button();
        this.l_PaymentInfo = new Label();
        this.label4 = new Label();
        this.dt_OrderDate = new DateTimePicker();
        this.t_Reason = new TextBox();
        this.label5 = new Label();
        this.SuspendLayout();
        // 
        // b_Client
        // 
        resources.ApplyResources(this.b_Client, "b_Client");
        this.b_Client.Name = "b_Client";
        this.b_Client.UseVisualStyleBackColor = true;
        this.b_Client.Click += new EventHandler(this.b_Client_Click);
        // 
        // l_Client
        // 
        resources.ApplyResources(this.l_Client, "l_Client");
        this.l_Client.Name = "l_Client";
        // 
        // cb_ChargeType
        // 
        resources.ApplyResources(this.cb_ChargeType, "cb_ChargeType");
        this.cb_ChargeType.DropDownStyle = ComboBoxStyle.DropDownList;
        this.cb_ChargeType.FormattingEnabled = true;
        this.cb_ChargeType.Name = "cb_ChargeType";
        this.cb_ChargeType.SelectedIndexChanged += new EventHandler(this.cb_ChargeType_SelectedIndexChanged);
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // label3
        // 
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";
        // 
        // t_ID
        // 
        resources.ApplyResources(this.t_ID, "t_ID");
        this.t_ID.Name = "t_ID";
        this.t_ID.TextChanged += new EventHandler(this.t_ID_TextChanged);
        // 
        // l_Person
        // 
        resources.ApplyResources(this.l_Person, "l_Person");
        this.l_Person.Name = "l_Person";
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // t_Comments
        // 
        resources.ApplyResources(this.t_Comments, "t_Comments");
        this.t_Comments.Name = "t_Comments";
        // 
        // b_EditPayment
        // 
        resources.ApplyResources(this.b_EditPayment, "b_EditPayment");
        this.b_EditPayment.Name = "b_EditPayment";
        this.b_EditPayment.UseVisualStyleBackColor = true;
        // 
        // c_Paid
        // 
        resources.ApplyResources(this.c_Paid, "c_Paid");
        this.c_Paid.Name = "c_Paid";
        this.c_Paid.UseVisualStyleBackColor = true;
        this.c_Paid.CheckedChanged += new EventHandler(this.c_Paid_CheckedChanged);
        // 
        // b_View
        // 
        resources.ApplyResources(this.b_View, "b_View");
        this.b_View.Name = "b_View";
        this.b_View.UseVisualStyleBackColor = true;
        this.b_View.Click += new EventHandler(this.b_View_Click);
        // 
        // b_Cancel
        // 
        resources.ApplyResources(this.b_Cancel, "b_Cancel");
        this.b_Cancel.DialogResult = DialogResult.Cancel;
        this.b_Cancel.Name = "b_Cancel";
        this.b_Cancel.UseVisualStyleBackColor = true;
        // 
        // b_Save
        // 
        resources.ApplyResources(this.b_Save, "b_Save");
        this.b_Save.Name = "b_Save";
        this.b_Save.UseVisualStyleBackColor = true;
        this.b_Save.Click += new EventHandler(this.b_Save_Click);
        // 
        // l_PaymentInfo
        // 
        resources.ApplyResources(this.l_PaymentInfo, "l_PaymentInfo");
        this.l_PaymentInfo.Name = "l_PaymentInfo";
        // 
        // label4
        // 
        resources.ApplyResources(this.label4, "label4");
        this.label4.Name = "label4";
        // 
        // dt_OrderDate
        // 
        resources.ApplyResources(this.dt_OrderDate, "dt_OrderDate");
        this.dt_OrderDate.Format = DateTimePickerFormat.Short;
        this.dt_OrderDate.Name = "dt_OrderDate";
        // 
        // t_Reason
        // 
        resources.ApplyResources(this.t_Reason, "t_Reason");
        this.t_Reason.Name = "t_Reason";
        // 
        // label5
        // 
        resources.ApplyResources(this.label5, "label5");
        this.label5.Name = "label5";
        // 
        // NewCharge
        // 
        this.AcceptButton = this.b_Save;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.b_Cancel;
        this.ControlBox = false;
        this.Controls.Add(this.t_Reason);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.dt_OrderDate);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.l_PaymentInfo);
        this.Controls.Add(this.b_Cancel);
        this.Controls.Add(this.b_Save);
        this.Controls.Add(this.b_View);
        this.Controls.Add(this.b_EditPayment);
        this.Controls.Add(this.c_Paid);
        this.Controls.Add(this.t_Comments);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.l_Person);
        this.Controls.Add(this.t_ID);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.cb_ChargeType);
        this.Controls.Add(this.l_Client);
        this.Controls.Add(this.b_Client);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = "NewCharge";
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion
}
