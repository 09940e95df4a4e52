/*
 * Gathers contract terms for one proposal (services text, service address and overtime settings),
 * then previews the contract report or exports it as a PDF. The constructor enables controls by
 * permission and fills them from the saved prop_contract row, falling back to the proposal
 * contact's address. DoCreateContract builds one proposal row and a rates table for the report.
 * Outside preview it saves the form values, writes the chosen PDF, may store a copy in documents
 * and updates the proposal status, which sets WasSubmitted. Cancel also saves the form values.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;

namespace HQ.Proposals
{
    //========================================================================
    public partial class CreateContract : Form
    //========================================================================
    {
        /// <summary>
        /// Used for every permission check and query.
        /// </summary>
        ConnMgr mConnMgr;
        /// <summary>
        /// Key of the proposal whose rows this form reads and writes.
        /// </summary>
        PrimaryKey mProposalKey;

        //--------------------------------------------------------------------
        public CreateContract(ConnMgr inConnMgr, PrimaryKey inProposalKey)
        //--------------------------------------------------------------------
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mProposalKey = inProposalKey;

            bool bView = mConnMgr.Allows(Permissions.kContract_View);
            bool bEdit = mConnMgr.Allows(Permissions.kContract_Edit);
            bool bCreate = mConnMgr.Allows(Permissions.kContract_Create);

            // Preview needs any one of the three permissions, while Create needs the create
            // permission. The text fields are editable only with edit permission, but they are
            // still filled for view-only users.
            b_Preview.Enabled = bView | bEdit | bCreate;
            b_Create.Enabled = bCreate;
            t_Services.Enabled = bEdit;
            t_ServiceAddr.Enabled = bEdit;
            t_ServiceCity.Enabled = bEdit;
            t_ServiceState.Enabled = bEdit;
            t_ServiceZip.Enabled = bEdit;
            t_OTApplication.Enabled = bEdit;
            t_OTFactor.Enabled =bEdit;

            // ReadContractDetails returns false unless exactly one saved contract row exists. Only
            // then is the address taken from the proposal's contact.
            if (!ReadContractDetails())
                DefaultServiceAddress();
        }

        //--------------------------------------------------------------------
        void DefaultServiceAddress()
        //--------------------------------------------------------------------
        {
            // Without edit permission the service address stays empty.
            if (!mConnMgr.Allows(Permissions.kContract_Edit))
                return;

            // LEFT JOINs still give a row when the proposal has no contact or address. Those
            // columns are then DBNull, "as string" turns them into null, and the text boxes show
            // empty text.
            string strPhone =
            @"SELECT Address, City, State, Zip FROM proposals
LEFT JOIN contacts ON proposals.FK_Contacts=contacts.PK_Index
LEFT JOIN addresses ON addresses.FK_Contacts=contacts.PK_Index
LEFT JOIN phonenums ON phonenums.FK_Contacts=contacts.PK_Index
WHERE proposals.PK_Index=@PK_Index LIMIT 1";

            Query query = new Query(mConnMgr, strPhone, "proposals", false);
            query.AddInputParameter("@PK_Index", mProposalKey);
            DataTable table = query.Run();
            query.Close();

            if (table.Rows.Count == 0)
                return;

            foreach (DataRow row in table.Rows)
            {
                t_ServiceAddr.Text = row["Address"] as string;
                t_ServiceCity.Text = row["City"] as string;
                t_ServiceState.Text = row["State"] as string;
                t_ServiceZip.Text = row["Zip"] as string;
            }
        }

        //--------------------------------------------------------------------
        private void b_Create_Click(object sender, EventArgs e)
        //--------------------------------------------------------------------
        {
            // The form closes with OK even when DoCreateContract returned early, for example after
            // the save dialog was cancelled.
            DoCreateContract(false);

            DialogResult = DialogResult.OK;
            Close();
        }

        //--------------------------------------------------------------------
        private void b_Preview_Click(object sender, EventArgs e)
        //--------------------------------------------------------------------
        {
            // Preview only builds and shows the report, and it saves nothing.
            DoCreateContract(true);
        }

        //--------------------------------------------------------------------
        void DoCreateContract(bool inPreview)
        //--------------------------------------------------------------------
        {
            // The INNER JOINs drop a proposal that lacks a matching client or contact, so the row
            // check below then returns silently.
            string strContract =
@"SELECT proposals.StartDate, proposals.EndDate, proposals.Options, proposals.FK_Contacts,proposals.Title, proposals.Solicitation,clients.Name AS ClientName,contacts.FName AS ContactFName, contacts.LName AS ContactLName FROM proposals
INNER JOIN clients ON clients.PK_Index=proposals.FK_Clients
INNER JOIN contacts ON contacts.PK_Index=proposals.FK_Contacts
WHERE proposals.PK_Index=@PK_Index";

            Query query = new Query(mConnMgr, strContract, "proposals", false);
            query.AddInputParameter("@PK_Index", mProposalKey);
            DataTable tbContract = query.Run();
            if (tbContract.Rows.Count != 1)
                return;

            // Generate a default title.  This is used to suggest a filename in the save dialog or to create a document in the database.
            string sTitle = tbContract.Rows[0]["Title"] as string;

            // Only used if the proposal is for a solicitation
            string sSolicitation = tbContract.Rows[0]["Solicitation"] as string;
            // A blank solicitation counts as none. It then picks the "Contract - title" file name
            // and hides DetailSection2.
            if (sSolicitation != null && sSolicitation.Length == 0)
                sSolicitation = null;

            if (!inPreview)
            {
                if (sSolicitation == null)
                    saveFileDialog1.FileName = string.Format("Contract - {0}.pdf", sTitle);
                else
                    saveFileDialog1.FileName = string.Format("Contract for {0}.pdf", sSolicitation);

                // Cancelling here returns before anything is saved or written.
                if (saveFileDialog1.ShowDialog() == DialogResult.Cancel)
                    return;
            }

            // Tests bit 2 (value 4) of Options, which must come back as a 64-bit integer. For
            // example, Options 5 (binary 101) gives true and Options 3 gives false. Below, only
            // billing rows whose Unified flag equals this value are kept.
            bool bNoTitleBlock = (((Int64)tbContract.Rows[0]["Options"] & (1 << 2)) != 0);

            // The form values and the contact details become extra columns on the single proposal
            // row, so the report reads them all as fields of one row.
            tbContract.Columns.Add("Services");
            tbContract.Columns.Add("ServiceAddress");
            tbContract.Columns.Add("ServiceCity");
            tbContract.Columns.Add("ServiceState");
            tbContract.Columns.Add("ServiceZip");
            tbContract.Columns.Add("ClientAddress");
            tbContract.Columns.Add("ClientCity");
            tbContract.Columns.Add("ClientState");
            tbContract.Columns.Add("ClientZip");
            tbContract.Columns.Add("PhoneNumber");

            // The report gets the RTF markup, but RecordContractDetails saves and
            // ReadContractDetails loads plain Text.
            tbContract.Rows[0]["Services"] = t_Services.Rtf;
            tbContract.Rows[0]["ServiceAddress"] = t_ServiceAddr.Text;
            tbContract.Rows[0]["ServiceCity"] = t_ServiceCity.Text;
            tbContract.Rows[0]["ServiceState"] = t_ServiceState.Text;
            tbContract.Rows[0]["ServiceZip"] = t_ServiceZip.Text;

            // Get the contact information
            string strClient =
@"SELECT Address, City, State, Zip,phonenums.Number, phonenums.Descr AS PhoneType FROM contacts
LEFT JOIN addresses ON addresses.FK_Contacts=contacts.PK_Index
LEFT JOIN phonenums ON phonenums.FK_Contacts=contacts.PK_Index
WHERE contacts.PK_Index=@PK_Index";

            // The same Query object is reused. The contact key comes from the proposal row just
            // read.
            query.Reset(strClient);
            query.AddInputParameter("@PK_Index", tbContract.Rows[0]["FK_Contacts"]);
            DataTable tbClient = query.Run();
            if (tbClient.Rows.Count > 0)
            {
                string str = "";
                string strPhone = "";
                foreach (DataRow row in tbClient.Rows)
                {
                    // The two LEFT JOINs give one row per address and phone pair. The first row
                    // with an address sets the client address. For rows (A, fax) and (A, office),
                    // the address comes from row 1 and the phone from row 2. An empty-string
                    // address leaves str empty, so a later row may overwrite it.
                    if (str.Length == 0 && !row.IsNull("Address"))
                    {
                        tbContract.Rows[0]["ClientAddress"] = row["Address"];
                        tbContract.Rows[0]["ClientCity"] = row["City"];
                        tbContract.Rows[0]["ClientState"] = row["State"];
                        tbContract.Rows[0]["ClientZip"] = row["Zip"];
                        str = row["Address"] as string ?? "";
                    }

                    // A null PhoneType compares unequal to "fax", so an untyped number is
                    // accepted.
                    if (strPhone.Length == 0
                        && !row.IsNull("Number")
                        && string.Compare("fax", row["PhoneType"] as string, ignoreCase: true) != 0)
                    {
                        tbContract.Rows[0]["PhoneNumber"] = PhoneNumFilter.Format(row["Number"] as string);
                        strPhone = row["Number"] as string ?? "";
                    }
                }
            }


            // DetailSection5 appears only in preview, and DetailSection2 only when a solicitation
            // exists.
            HQ.Reports.ReportProxy proxy = new HQ.Reports.ReportProxy("Contract", tbContract, mConnMgr);
            proxy.SuppressSection("DetailSection5", !inPreview);
            proxy.SuppressSection("DetailSection2", sSolicitation == null);
            proxy.UseHeader = true;

            string strProposal =
@"SELECT prop_billing.Name, Unified, prop_billing.Rate, prop_billing.Hours, prop_billing.Comments,prop_billing.FK_PropPersonnel, prop_billing.FK_PropEquipment,prop_personnel.IsService FROM prop_billing
LEFT JOIN prop_personnel ON prop_personnel.PK_Index=prop_billing.FK_PropPersonnel
WHERE prop_billing.FK_Proposals=@FK_Proposals";

            // tbContract now holds the billing rows. The proposal table was already passed to the
            // proxy.
            query.Reset(strProposal);
            query.AddInputParameter("@FK_Proposals", mProposalKey);
            tbContract = query.Run();

            DataTable dt = new DataTable("rates");
            dt.Columns.Add("Name");
            dt.Columns.Add("Comments");
            dt.Columns.Add("OTApplication");
            dt.Columns.Add("BaseRate", typeof(decimal));
            dt.Columns.Add("OTRate", typeof(decimal));
            dt.Columns.Add("Hours", typeof(decimal));

            // decimal.Parse uses the current culture and throws on a blank or non-numeric factor,
            // before any report is shown or saved.
            decimal fOTFactor = decimal.Parse(t_OTFactor.Text);

            foreach (DataRow row in tbContract.Rows)
            {
                bool bUnified = Query.ExtractBool(row, "Unified");
                if (bNoTitleBlock != bUnified)
                    continue;

                // Determine if this row provides an OT Factor
                bool bUseOT = c_UseOT.Checked;
                if (bUseOT
                    && !row.IsNull("FK_PropEquipment"))
                    bUseOT = false;
                if (bUseOT
                    && !row.IsNull("FK_PropPersonnel"))
                    bUseOT = !Query.ExtractBool(row, "IsService");

                // Rate and Hours must arrive as float to be unboxed, then they are widened to
                // decimal. A rate of 50 with a factor of 1.5 gives an OTRate of 75.
                decimal fBase = (decimal)(float)row["Rate"];
                decimal fOT = fBase * fOTFactor;

                DataRow newrow = dt.NewRow();
                newrow["Name"] = row["Name"];
                newrow["Comments"] = row["Comments"];
                // For rows without overtime, OTApplication is null and OTRate stays DBNull.
                newrow["OTApplication"] = bUseOT ? t_OTApplication.Text : null;
                newrow["Hours"] = (decimal)(float)row["Hours"];
                newrow["BaseRate"] = fBase;
                if (bUseOT)
                    newrow["OTRate"] = fOT;

                dt.Rows.Add(newrow);
            }

            // The filtered rates feed the report's "Rates" subreport.
            proxy.Subreports["Rates"].SetDataSource(dt);

            query.Close();

            if (inPreview)
            {
                proxy.DisplayReport("Contract");
            }
            else
            {
                // Details are saved before export, so they persist even if the export fails.
                // RecordSubmission gets the file name without its folder.
                RecordContractDetails();

                proxy.ExportToDisk(HQ.Reports.ReportProxy.EFormat.ePDF, saveFileDialog1.FileName);

                FileInfo fi = new FileInfo(saveFileDialog1.FileName);
                RecordSubmission(proxy, fi.Name);
            }

            proxy.Close();
            proxy.Dispose();
        }

        //--------------------------------------------------------------------
        bool ReadContractDetails()
        //--------------------------------------------------------------------
        {
            // Loads the saved contract terms into the form.
            string strContractSql = "SELECT * FROM prop_contract WHERE FK_Proposals=@FK_Proposals";

            Query qContractDetails = new Query(mConnMgr, strContractSql, "prop_contract", false);
            qContractDetails.AddInputParameter("@FK_Proposals", mProposalKey);

            DataTable contract = qContractDetails.Run();
            qContractDetails.Close();

            // Zero rows or more than one both return false, and the caller then defaults the
            // address.
            if (contract.Rows.Count != 1)
                return false;

            DataRow row = contract.Rows[0];

            t_Services.Text = row["ServiceText"] as string;
            c_UseOT.Checked = Query.ExtractBool(row, "UseOT");
            // OTFactor must come back as float. It is shown in the current culture, and
            // RecordContractDetails parses it back the same way.
            t_OTFactor.Text = ((decimal)(float)row["OTFactor"]).ToString();
            t_OTApplication.Text = row["OTAppl"] as string;
            t_ServiceAddr.Text = row["ServiceAddr"] as string;
            t_ServiceCity.Text = row["ServiceCity"] as string;
            t_ServiceState.Text = row["ServiceState"] as string;
            t_ServiceZip.Text = row["ServiceZip"] as string;
            return true;
        }

        //--------------------------------------------------------------------
        void RecordContractDetails()
        //--------------------------------------------------------------------
        {
            // Without edit permission, neither Create nor Cancel persists anything.
            if (!mConnMgr.Allows(Permissions.kContract_Edit))
                return;

            // MySQL's REPLACE inserts the row, or replaces an existing row that collides on a
            // unique key.
            string strContractSql = "REPLACE prop_contract SET FK_Proposals=@FK_Proposals,ServiceText=@ServiceText, UseOT=@UseOT, OTFactor=@OTFactor, OTAppl=@OTAppl,ServiceAddr=@ServiceAddr, ServiceCity=@ServiceCity, ServiceState=@ServiceState, ServiceZip=@ServiceZip";

            NonQuery qContractDetails = new NonQuery(mConnMgr, strContractSql);
            qContractDetails.AddInputParameter("@FK_Proposals", mProposalKey);
            qContractDetails.AddInputParameter("@ServiceText", t_Services.Text);
            qContractDetails.AddInputParameter("@UseOT", c_UseOT.Checked);
            // A non-numeric factor throws here, before Run, so nothing is written.
            qContractDetails.AddInputParameter("@OTFactor", decimal.Parse(t_OTFactor.Text));
            qContractDetails.AddInputParameter("@OTAppl", t_OTApplication.Text);
            qContractDetails.AddInputParameter("@ServiceAddr", t_ServiceAddr.Text);
            qContractDetails.AddInputParameter("@ServiceCity", t_ServiceCity.Text);
            qContractDetails.AddInputParameter("@ServiceState", t_ServiceState.Text);
            qContractDetails.AddInputParameter("@ServiceZip", t_ServiceZip.Text);


            qContractDetails.Run();
            qContractDetails.Close();
        }

        //--------------------------------------------------------------------
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool WasSubmitted { get; private set; }

        //--------------------------------------------------------------------
        void RecordSubmission(HQ.Reports.ReportProxy rpt, string inTitle)
        //--------------------------------------------------------------------
        {
            string strSql = null;

            // An empty title skips the document insert, but the status is still updated.
            if (inTitle.Length > 0)
            {
                // The report is exported a second time, to a stream, and those bytes are stored as
                // FileData.
                System.IO.Stream bytes = rpt.ExportToStream(HQ.Reports.ReportProxy.EFormat.ePDF);
                byte[] ab = new byte[bytes.Length];
                bytes.Read(ab, 0, (int)bytes.Length);

                strSql = "INSERT INTO documents SET FileName=@FileName, Descr=@Descr, Deprecated=@Deprecated,FileDate=@FileDate, FileData=@FileData, FK_DocTypes=@FK_DocTypes, FK_Proposals=@FK_Proposals,Expiration=@Expiration";

                NonQuery qInsert = new NonQuery(mConnMgr, strSql);
                qInsert.AddInputParameter("@FileName", inTitle + ".pdf");
                qInsert.AddInputParameter("@Descr", "Unsigned Contract");
                qInsert.AddInputParameter("@Deprecated", false);
                qInsert.AddInputParameter("@FileDate", System.DateTime.Now);
                qInsert.AddInputParameter("@FileData", ab);
                qInsert.AddInputParameter("@FK_DocTypes", 32);
                qInsert.AddInputParameter("@FK_Proposals", mProposalKey);
                qInsert.AddInputParameter("@Expiration", (PrimaryKey)null);
                qInsert.AddInputParameter("@OwnerKey", mProposalKey);
                qInsert.AddInputParameter("@Owner", 31);
                qInsert.Run();
                qInsert.Close();
            }

            // PrimaryKey supplies the WHERE text, and AddWhereParms binds its parameters.
            strSql = "UPDATE proposals SET Status=@Status WHERE " + PrimaryKey.WhereClause;

            NonQuery query = new NonQuery(mConnMgr, strSql);
            mProposalKey.AddWhereParms(query);

            query.AddInputParameter("@Status", 60);
            query.Run();
            query.Close();

            // Set only after the status update runs.
            WasSubmitted = true;
        }

        //--------------------------------------------------------------------
        private void b_Cancel_Click(object sender, EventArgs e)
        //--------------------------------------------------------------------
        {
            // Saves edits even on Cancel, and the button's DialogResult then closes the form.
            // Escape also triggers this button through CancelButton. An invalid factor throws from
            // RecordContractDetails.
            RecordContractDetails();
        }
    }
}
