/*
 * Edits the settings stored in one poly_auths row through a modal dialog. LoadData reads the row,
 * its joined contract, site and document names, the language list and the matching contacts'
 * emails into the controls, and b_Save_Click writes them back. The Status and Options properties
 * turn check boxes, radio buttons, the automation combo and the examinee pseudo-entry of the email
 * list into enum flags, and LoadData decodes those flags the other way. Keys chosen through the
 * picker buttons wait in mPrefLoc, mReleaseForm and mNewReleaseForm until save. Each email item
 * keeps its poly_reports key in Data, so a save inserts rows for newly checked items and deletes
 * rows for unchecked ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using HQ.Polygraphs;

namespace HQ
{
    /// <summary>
    /// Modal dialog bound to one poly_auths row. Save sets DialogResult to OK, and the designer's
    /// cancel button sets Cancel, so callers can tell whether anything was written.
    /// </summary>
    public class PolyOptions : Form
    {
        #region Constructor & data
        /// <summary>
        /// InitializeComponent must run before LoadData, because LoadData fills the controls it
        /// creates. Both fields must be set before LoadData as well, since its queries use the
        /// connection and the row key.
        /// </summary>
        public PolyOptions(ConnMgr inConnMgr, PrimaryKey inPolyAuthKey)
        {
            InitializeComponent();
            DigitFilter df = new DigitFilter(t_RestrictPriorExaminer);

            mConnMgr = inConnMgr;
            mPolyAuthKey = inPolyAuthKey;

            LoadData();
        }

        /// <summary>
        /// Connection used by every query here and handed to the site and document pickers.
        /// </summary>
        private ConnMgr mConnMgr;
        #endregion
        #region Exam info

        /// <summary>
        /// The database status is inactive unless the Active box is ticked. LoadData maps the
        /// stored value back to the box only by comparing it with eActive.
        /// </summary>
        public Contract.EPolyExamStatus Status
        {
            get
            {
                Contract.EPolyExamStatus retval = Contract.EPolyExamStatus.eInactive;
                if (c_Active.Checked)
                    retval = Contract.EPolyExamStatus.eActive;
                return retval;
            }
        }

        /// <summary>
        /// Builds the flag set saved into poly_auths.Options. Only one of the finalized or reviewed
        /// send flags can be set; with the none button chosen, neither is set.
        /// </summary>
        public Contract.EPolyExamOptions Options
        {
            get
            {
                Contract.EPolyExamOptions retval = Contract.EPolyExamOptions.eNone;
                if (rb_SendFinalized.Checked)
                    retval |= Contract.EPolyExamOptions.eSendFinalized;
                else if (rb_SendReviewed.Checked)
                    retval |= Contract.EPolyExamOptions.eSendReviewed;
                if (c_RestrictSending.Checked)
                    retval |= Contract.EPolyExamOptions.eRestricted;
                if (c_Automation.Checked)
                    retval |= Contract.EPolyExamOptions.eUseAutomation;
                // The cases fall through, so each automation level also includes every lower one.
                // For example, index 3 sets review, finalize and pretest, index 1 sets pretest
                // only, and index 0 adds nothing. The combo index is read even when c_Automation
                // is unticked.
                switch (cb_Automation.SelectedIndex)
                {
                    case 3:     // Review & QA
                        retval |= Contract.EPolyExamOptions.eAutomateReview;
                        goto case 2;
                    case 2:     // Finalize
                        retval |= Contract.EPolyExamOptions.eAutomateFinalize;
                        goto case 1;
                    case 1:     // Pretest
                        retval |= Contract.EPolyExamOptions.eAutomatePretest;
                        break;
                }
                // Only the examinee pseudo-entry carries an EPolyExamOptions tag. Contact items
                // are written to poly_reports at save and do not count as a flag here.
                foreach (PKListItem<PrimaryKey> itm in lv_Emails.CheckedItems)
                {
                    if ((itm.Tag is Contract.EPolyExamOptions opt) && (opt == Contract.EPolyExamOptions.eSendReportToExaminee))
                        retval |= Contract.EPolyExamOptions.eSendReportToExaminee;
                    
                }

                return retval;
            }
        }
        #endregion

        #region Control events
        /// <summary>
        /// Parses every fee first, then updates the poly_auths row, then brings poly_reports in
        /// line with the checked emails, and finally closes the dialog with OK. A fee that fails to
        /// parse stops the save before any database write.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            // A value of -1 means the box was left blank, and it is stored as NULL further down. A
            // typed negative fee also fails the >= 0 tests and is stored as NULL.
            decimal ClientFee = -1;
            decimal Copay = -1;
            decimal ClientNoShowFee = -1;
            decimal ClientCancelFee = -1;
            decimal LateClientCancelFee = -1;
            decimal SelfFee = -1;
            decimal NoExamFee = -1;
            // The "$" is stripped because LoadData shows fees with the "C2" currency format. For
            // example, with a "$" currency culture, 1234.5 is shown as "$1,234.50", and
            // decimal.Parse reads "1,234.50" back because the default number style accepts group
            // separators.
            try
            {
                if (t_ClientFee.Text.Length > 0)
                    ClientFee = decimal.Parse(t_ClientFee.Text.Replace("$", ""));
                // A copay is read only when the client fee is above zero. With a client fee of 0
                // or blank, Copay stays at -1 and is saved as NULL, whatever t_Copay holds.
                if (ClientFee > 0) 
                {
                    if (t_Copay.Text.Length > 0)
                        Copay = decimal.Parse(t_Copay.Text.Replace("$", ""));
                }
                if (t_ClientNoShow.Text.Length > 0)
                    ClientNoShowFee = decimal.Parse(t_ClientNoShow.Text.Replace("$", ""));
                if (t_ClientCancel.Text.Length > 0)
                    ClientCancelFee = decimal.Parse(t_ClientCancel.Text.Replace("$", ""));
                if (t_LateClientCancel.Text.Length > 0)
                    LateClientCancelFee = decimal.Parse(t_LateClientCancel.Text.Replace("$", ""));
                if (t_SelfFee.Text.Length > 0)
                    SelfFee = decimal.Parse(t_SelfFee.Text.Replace("$", ""));
                if (t_NoExamFee.Text.Length > 0)
                    NoExamFee = decimal.Parse(t_NoExamFee.Text.Replace("$", ""));
            }
            catch
            {
                // One message covers every fee box, and the form stays open so the user can
                // correct the entry.
                MessageBox.Show(this, "Invalid fee.  Please enter a valid fee or leave blank if no fee is specified.", "Error");
                return;
            }

            // Default scheduler options are rebuilt from the check boxes alone, so any bit that
            // LoadData read but no box shows is dropped on save.
            PolyScheduler.EOptions options = PolyScheduler.EOptions.eNone;
            if (c_Illiterate.Checked)
                options |= PolyScheduler.EOptions.eIlliterate;
            if (c_NoCompTime.Checked)
                options |= PolyScheduler.EOptions.eNoComputer;
            if (c_NotUserScheduable.Checked)
                options |= PolyScheduler.EOptions.eNotUserSchedulable;
            if (c_NotSelfSchedulable.Checked)
                options |= PolyScheduler.EOptions.eNoSelfScheduling;
            if (c_RestrictPriorExaminer.Checked)
                options |= PolyScheduler.EOptions.eRestrictPriorExaminer;

            // The statement concatenates fixed text only; every value is passed as a parameter.
            string sql = "UPDATE poly_auths SET Options=@Options, Status=@Status, AllowAnonymousUser=@AllowAnonymousUser, DefSchOptions=@DefSchOptions,";
            sql += "Fee_ClientPay=@Fee_ClientPay, Fee_Copay=@Fee_Copay, Fee_SelfPay=@Fee_SelfPay, Fee_ClientNoShow=@Fee_ClientNoShow, Fee_ClientCancel=@Fee_ClientCancel,Fee_LateClientCancel=@Fee_LateClientCancel, Fee_NoExam=@Fee_NoExam, FK_ReqLang=@FK_ReqLang,";
            sql += "PrefSite=@PrefSite, ReleaseForm=@ReleaseForm, NewReleaseForm=@NewReleaseForm, RestrictExaminerLevel=@RestrictExaminerLevel ";
            sql += "WHERE " + PrimaryKey.WhereClause;
            NonQuery query = new NonQuery(mConnMgr, sql);
            // Supplies the parameters for PrimaryKey.WhereClause, so only this dialog's row is
            // updated.
            mPolyAuthKey.AddWhereParms(query);
            query.AddInputParameter("@Options", (int)Options);
            query.AddInputParameter("@Status", (int)Status);
            query.AddInputParameter("@AllowAnonymousUser", c_AllowAnonUsers.Checked);
            query.AddInputParameter("@DefSchOptions", (int)options);
            query.AddInputParameter("@PrefSite", mPrefLoc);
            query.AddInputParameter("@ReleaseForm", mReleaseForm);
            query.AddInputParameter("@NewReleaseForm", mNewReleaseForm);
            // A blank level box saves "1". The box is enabled only while the prior-examiner
            // restriction is ticked, but its text is saved either way.
            string lvl = "1";
            if (t_RestrictPriorExaminer.Text.Length > 0)
                lvl = t_RestrictPriorExaminer.Text;
            query.AddInputParameter("@RestrictExaminerLevel", lvl);
            // Each fee is sent as its parsed value, or as NULL when it kept the -1 sentinel. This
            // mirrors LoadData, which leaves a box empty when its column is NULL.
            if (ClientFee >= 0)
                query.AddInputParameter("@Fee_ClientPay", ClientFee);
            else
                query.AddInputParameter("@Fee_ClientPay", null);
            if (Copay >= 0)
                query.AddInputParameter("@Fee_Copay", Copay);
            else
                query.AddInputParameter("@Fee_Copay", null);
            if (ClientNoShowFee >= 0)
                query.AddInputParameter("@Fee_ClientNoShow", ClientNoShowFee);
            else
                query.AddInputParameter("@Fee_ClientNoShow", null);
            if (ClientCancelFee >= 0)
                query.AddInputParameter("@Fee_ClientCancel", ClientCancelFee);
            else
                query.AddInputParameter("@Fee_ClientCancel", null);
            if (LateClientCancelFee >= 0)
                query.AddInputParameter("@Fee_LateClientCancel", LateClientCancelFee);
            else
                query.AddInputParameter("@Fee_LateClientCancel", null);
            if (SelfFee >= 0)
                query.AddInputParameter("@Fee_SelfPay", SelfFee);
            else
                query.AddInputParameter("@Fee_SelfPay", null);
            if (NoExamFee >= 0)
                query.AddInputParameter("@Fee_NoExam", NoExamFee);
            else
                query.AddInputParameter("@Fee_NoExam", null);
            // After LoadData the combo always has a selection, starting on the "None" entry at
            // index 0, so the cast to PKListItem applies to that entry too.
            if (cb_ReqLang.SelectedIndex >= 0)
                query.AddInputParameter("@FK_ReqLang", ((PKListItem)cb_ReqLang.SelectedItem).Key);
            else
                query.AddInputParameter("@FK_ReqLang", null);

            // The row update runs before the email loops, which reuse the same query object
            // through Reset.
            query.Run();

            // Adds a poly_reports row for each checked contact that has none yet. The examinee
            // entry is skipped because it was already folded into Options.
            foreach (PKListItem<PrimaryKey> itm in lv_Emails.CheckedItems)
            {
                if (itm.Tag != null && (Contract.EPolyExamOptions)itm.Tag == Contract.EPolyExamOptions.eSendReportToExaminee)
                    continue;

                // A null Data means no poly_reports row exists for this email.
                if (itm.Data == null)
                {               // this is a new entry, it's checked, we need to add it
                    sql = "INSERT INTO poly_reports SET FK_PolyAuths=@FK_PolyAuths, FK_Emails=@FK_Emails";
                    query.Reset(sql);
                    query.AddInputParameter("@FK_PolyAuths", mPolyAuthKey);
                    query.AddInputParameter("@FK_Emails", itm.Key);
                    // Whatever Run returns is kept as the item's Data, and the delete loop below
                    // uses it as the row key.
                    itm.Data = query.Run(itm.Data);
                }
            }

            // The second pass removes rows for contacts that are now unchecked. Because the insert
            // pass runs first, items it just filled are still checked and are left alone.
            foreach (PKListItem<PrimaryKey> itm in lv_Emails.Items)
            {
                if (itm.Tag != null && (Contract.EPolyExamOptions)itm.Tag == Contract.EPolyExamOptions.eSendReportToExaminee)
                    continue;

                // An item is deleted only if it has a stored row and is no longer in CheckedItems.
                if (itm.Data != null && !lv_Emails.CheckedItems.Contains(itm))
                {
                    sql = "DELETE FROM poly_reports WHERE " + PrimaryKey.WhereClause;
                    query.Reset(sql);
                    itm.Data.AddWhereParms(query);
                    query.Run();
                    // Clearing Data keeps the item consistent with the table, so checking it again
                    // would insert a new row.
                    itm.Data = null;
                }
            }

            // The shared query is closed only after every insert and delete has run.
            query.Close();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Stores the chosen site key in mPrefLoc, which is saved as PrefSite.
        /// </summary>
        private void b_PrefLoc_Click(object sender, System.EventArgs e)
        {
            // Holding Shift widens the picker to the sites of every contract type; otherwise only
            // polygraph contracts are offered.
            bool useAllSites = HQ.App.Utilities.IsShiftKeyDown();
            PickContractSite dlg = new PickContractSite(mConnMgr, 
                              useAllSites ? Contract.EContractType.eUnknown : Contract.EContractType.ePolygraph,
                                                        PrimaryKey.EOwner.eSite, false);

            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            (PrimaryKey.EOwner owner, PrimaryKey key, string name, PrimaryKey ctrtKey) = dlg.Selection;
            
            // Any selection whose owner is not a site clears the preferred site, and the save then
            // writes it as NULL.
            if (owner != PrimaryKey.EOwner.eSite)
            {
                mPrefLoc = null;
                l_PrefLoc.Text = "";
                return;
            }

            mPrefLoc = key;
            l_PrefLoc.Text = name;
        }

        /// <summary>
        /// Lets the user pick a document as the release form. The choice is kept in one of two
        /// fields, and the other field is cleared.
        /// </summary>
        private void b_SetReleaseForm_Click(object sender, System.EventArgs e)
        {
            Documents dlg = new Documents(mConnMgr);
            dlg.AllowSelect = true;

            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            // The extension test ignores case, so "Release.TXT" also goes to NewReleaseForm. Any
            // other file goes to ReleaseForm.
            if (dlg.SelectedDocument.Text.ToLower().EndsWith(".txt"))
            {
                mNewReleaseForm = dlg.SelectedDocumentKey;
                mReleaseForm = null;
            }
            else
            {
                mReleaseForm = dlg.SelectedDocumentKey;
                mNewReleaseForm = null;
            }

            l_ReleaseForm.Text = dlg.SelectedDocument.Text;
        }

        /// <summary>
        /// The level box is enabled only while the restriction box is ticked; LoadData applies the
        /// same rule on open.
        /// </summary>
        private void c_RestrictPriorExaminer_CheckedChanged(object sender, EventArgs e)
        {
            t_RestrictPriorExaminer.Enabled = c_RestrictPriorExaminer.Checked;
        }
        private void b_Fringe_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The copay box is enabled as soon as the client fee box has any text. Save still ignores
        /// the copay unless the parsed fee is above zero.
        /// </summary>
        private void t_ClientFee_TextChanged(object sender, EventArgs e)
        {
            t_Copay.Enabled = t_ClientFee.Text.Length > 0;
        }

        /// <summary>
        /// The automation level combo is enabled only while automation is ticked; LoadData applies
        /// the same rule on open.
        /// </summary>
        private void c_Automation_CheckedChanged(object sender, EventArgs e)
        {
            cb_Automation.Enabled = c_Automation.Checked;
        }
        #endregion

        #region Data
        /// <summary>
        /// Fills every control from one poly_auths row plus its joins, then builds the language
        /// combo and the email list. It also sets the three key fields that save writes back.
        /// </summary>
        private void LoadData()
        {
            string sql = "SELECT poly_auths.FK_Contracts, poly_auths.Status, poly_auths.Options, contracts.FK_Clients,";
            sql += "poly_auths.Fee_ClientPay, poly_auths.Fee_Copay, poly_auths.Fee_SelfPay, poly_auths.Fee_ClientNoSHow,";
            sql += "poly_auths.Fee_LateClientCancel, poly_auths.Fee_ClientCancel, poly_auths.Fee_NoExam,";
            sql += "poly_auths.AllowAnonymousUser, poly_auths.DefSchOptions, poly_auths.RestrictExaminerLevel,";
            sql += "sites.Name AS PrefSiteName, poly_auths.PrefSite, poly_auths.ReleaseForm, documents.Filename,";
            sql += "poly_auths.NewReleaseForm, ndocuments.FileName AS NewFilename, FK_ReqLang ";
            sql += "FROM poly_auths LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index ";
            sql += "LEFT JOIN sites ON poly_auths.PrefSite=sites.PK_Index ";
            sql += "LEFT JOIN documents ON poly_auths.ReleaseForm=documents.PK_Index ";
            sql += "LEFT JOIN documents AS ndocuments ON poly_auths.NewReleaseForm=ndocuments.PK_Index ";
            // The poly_auths prefix is needed because the joined contracts, sites and documents
            // tables have their own PK_Index.
            sql += "WHERE poly_auths." + PrimaryKey.WhereClause;
            Query query = new Query(mConnMgr, sql, "poly_auths", false);
            mPolyAuthKey.AddWhereParms(query);
            DataTable tbl = query.Run();
            query.Close();

            // Row 0 is read without a count check, so an empty result throws here. The unboxing
            // casts need exact column types: byte for Status, int for the option columns, and
            // float for fees.
            Contract.EPolyExamStatus status = (Contract.EPolyExamStatus)(byte)tbl.Rows[0]["Status"];
            c_Active.Checked = status == Contract.EPolyExamStatus.eActive;
            c_AllowAnonUsers.Checked = Query.ExtractBool(tbl.Rows[0], "AllowAnonymousUser", false);

            // Each scheduler flag maps to one check box, the reverse of the mapping in
            // b_Save_Click.
            PolyScheduler.EOptions options = (PolyScheduler.EOptions)(int)tbl.Rows[0]["DefSchOptions"];
            c_Illiterate.Checked = (options & PolyScheduler.EOptions.eIlliterate) != 0;
            c_NoCompTime.Checked = (options & PolyScheduler.EOptions.eNoComputer) != 0;
            c_NotUserScheduable.Checked = (options & PolyScheduler.EOptions.eNotUserSchedulable) != 0;
			c_NotSelfSchedulable.Checked = (options & PolyScheduler.EOptions.eNoSelfScheduling) != 0;
			c_RestrictPriorExaminer.Checked = (options & PolyScheduler.EOptions.eRestrictPriorExaminer) != 0;
            // The level is shown as text even while the restriction is off; the box is only
            // disabled then.
            t_RestrictPriorExaminer.Text = ((int)tbl.Rows[0]["RestrictExaminerLevel"]).ToString();
            t_RestrictPriorExaminer.Enabled = c_RestrictPriorExaminer.Checked;

            Contract.EPolyExamOptions eng_options = (Contract.EPolyExamOptions)(int)tbl.Rows[0]["Options"];
            // When both send flags are set, reviewed wins; when neither is set, the none button is
            // chosen.
            if ((eng_options & Contract.EPolyExamOptions.eSendReviewed) != 0)
                rb_SendReviewed.Checked = true;
            else if ((eng_options & Contract.EPolyExamOptions.eSendFinalized) != 0)
                rb_SendFinalized.Checked = true;
            else
                rb_SendNone.Checked = true;
            c_RestrictSending.Checked = (eng_options & Contract.EPolyExamOptions.eRestricted) != 0;
            c_Automation.Checked = (eng_options & Contract.EPolyExamOptions.eUseAutomation) != 0;
            cb_Automation.Enabled = c_Automation.Checked;
            // Picks the highest automation flag present as the combo index. For example, review
            // plus pretest gives 3, and no flags give 0, matching the fall-through in Options.
            int automationIndex = 0;

            if ((eng_options & Contract.EPolyExamOptions.eAutomateReview) != 0)
            {
                automationIndex = 3;
            }
            else if ((eng_options & Contract.EPolyExamOptions.eAutomateFinalize) != 0)
            {
                automationIndex = 2;
            }
            else if ((eng_options & Contract.EPolyExamOptions.eAutomatePretest) != 0)
            {
                automationIndex = 1;
            }
            cb_Automation.SelectedIndex = automationIndex;

            // NULL fee columns leave their boxes empty, and save turns empty boxes back into NULL.
            if (!tbl.Rows[0].IsNull("Fee_ClientPay"))
                t_ClientFee.Text = ((float)tbl.Rows[0]["Fee_ClientPay"]).ToString("C2");
            if (!tbl.Rows[0].IsNull("Fee_Copay"))
                t_Copay.Text = ((float)tbl.Rows[0]["Fee_Copay"]).ToString("C2");
            if (!tbl.Rows[0].IsNull("Fee_ClientNoShow"))
                t_ClientNoShow.Text = ((float)tbl.Rows[0]["Fee_ClientNoShow"]).ToString("C2");
            if (!tbl.Rows[0].IsNull("Fee_ClientCancel"))
                t_ClientCancel.Text = ((float)tbl.Rows[0]["Fee_ClientCancel"]).ToString("C2");
            if (!tbl.Rows[0].IsNull("Fee_LateClientCancel"))
                t_LateClientCancel.Text = ((float)tbl.Rows[0]["Fee_LateClientCancel"]).ToString("C2");
            if (!tbl.Rows[0].IsNull("Fee_SelfPay"))
                t_SelfFee.Text = ((float)tbl.Rows[0]["Fee_SelfPay"]).ToString("C2");
            if (!tbl.Rows[0].IsNull("Fee_NoExam"))
                t_NoExamFee.Text = ((float)tbl.Rows[0]["Fee_NoExam"]).ToString("C2");

            // The client and contract keys are kept only to choose which contacts' emails are
            // listed below.
            PrimaryKey clientKey = new PrimaryKey(tbl.Rows[0], "FK_Clients");
            PrimaryKey ctrtKey = new PrimaryKey(tbl.Rows[0], "FK_Contracts");
            // mPrefLoc stays null when PrefSite is NULL, and save then writes NULL.
            if (!tbl.Rows[0].IsNull("PrefSite"))
                mPrefLoc = new PrimaryKey(tbl.Rows[0], "PrefSite");
            l_PrefLoc.Text = tbl.Rows[0]["PrefSiteName"] as string;

            // Each release-form key is loaded only when its column is not NULL.
            if (!tbl.Rows[0].IsNull("ReleaseForm"))
                mReleaseForm = new PrimaryKey(tbl.Rows[0], "ReleaseForm");
            l_ReleaseForm.Text = tbl.Rows[0]["Filename"] as string;
            if (!tbl.Rows[0].IsNull("NewReleaseForm"))
                mNewReleaseForm = new PrimaryKey(tbl.Rows[0], "NewReleaseForm");
            l_ReleaseForm.Text = tbl.Rows[0]["NewFilename"] as string;

            // The "None" entry sits at index 0, so the language search below starts at index 1.
            cb_ReqLang.Items.Add(new PKListItem("None"));
            cb_ReqLang.SelectedIndex = 0;
            foreach (CLang lang in CLang.GetLanguages(mConnMgr))
            {
                PKListItem itm = new PKListItem(new PrimaryKey((long)lang.Lang), lang.Name);
                cb_ReqLang.Items.Add(itm);
            }

            // The first item whose key equals the stored language is selected. If none matches,
            // "None" stays selected.
            if (!tbl.Rows[0].IsNull("FK_ReqLang"))
            {
                PrimaryKey key = new PrimaryKey(tbl.Rows[0], "FK_ReqLang");
                for (int i = 1; i < cb_ReqLang.Items.Count; i++)
                {
                    if (cb_ReqLang.Items[i] is not PKListItem item)
                        continue;

                    if (item.Key == null || item.Key != key)
                        continue;

                    cb_ReqLang.SelectedIndex = i;
                    break;
                }
            }

            // Lists emails of active contacts tied either to this contract or to its client,
            // sorted by last name and then first name.
            sql = "SELECT emails.PK_Index, emails.Address, contacts.FName, contacts.LName, contacts.Title ";
            sql += "FROM emails LEFT JOIN contacts ON emails.FK_Contacts=contacts.PK_Index ";
            sql += "WHERE contacts.Active=@Active AND (contacts.FK_Contracts=@FK_Contracts OR contacts.FK_Clients=@FK_Clients) ";
            sql += "ORDER BY contacts.LName, contacts.FName";

            query = new Query(mConnMgr, sql, "emails", false);
            query.AddInputParameter("@Active", true);
            query.AddInputParameter("@FK_Contracts", ctrtKey);
            query.AddInputParameter("@FK_Clients", clientKey);
            tbl = query.Run();

            // The examinee entry is added first, so it always sits at index 0 and contact items
            // start at index 1.
            PKListItem<PrimaryKey> itm1 = new PKListItem<PrimaryKey>("<Send report to examinee>");
            lv_Emails.Items.Add(itm1);
            itm1.Tag = Contract.EPolyExamOptions.eSendReportToExaminee;
            // The flag sets both the item's own Checked value and the list box's check state,
            // because save reads the list box's CheckedItems.
            if (eng_options.HasFlag(Contract.EPolyExamOptions.eSendReportToExaminee))
            {
                itm1.Checked = true;
                lv_Emails.SetItemChecked(0, true);
            }
            // idx follows each contact's position in lv_Emails for SetItemChecked, starting at 1
            // because of the examinee entry.
            int idx = 1;
            foreach (DataRow row in tbl.Rows)
            {
                string fName = row["FName"] as string;
                string lName = row["LName"] as string;
                string offTitle = row["Title"] as string;
                string text = "";
                // The label prefers "Last, First", then the title, then whichever name is present,
                // followed by the address in parentheses. For example, a contact with only a first
                // name of Ann shows as "Ann (" + address + ")".
                if (fName.Length > 0 && lName.Length > 0)
                    text = string.Format("{0}, {1}", row["LName"], row["FName"]);
                else if (offTitle.Length > 0)
                    text = offTitle;
                else if (lName.Length > 0)
                    text = lName;
                else if (fName.Length > 0)
                    text = fName;
                text = string.Format("{0} ({1})", text, row["Address"]);
                // The item is built from the row, and its Key is used below as the email key.
                itm1 = new PKListItem<PrimaryKey>(row, text);
                lv_Emails.Items.Add(itm1);
                // One query per contact checks whether a poly_reports row already links this email
                // to this authorization.
                sql = "SELECT poly_reports.PK_Index FROM poly_reports WHERE FK_EMails=@FK_Emails AND FK_PolyAuths=@FK_PolyAuths";
                query.Reset(sql);
                query.AddInputParameter("@FK_Emails", itm1.Key);
                query.AddInputParameter("@FK_PolyAuths", mPolyAuthKey);
                tbl = query.Run();
                if (tbl.Rows.Count > 0)
                {
                    itm1.Checked = true;
                    lv_Emails.SetItemChecked(idx, true);
                    // Keeping the existing row's key in Data means save neither inserts it again
                    // nor loses it if the item is unchecked later.
                    itm1.Data = new PrimaryKey(tbl.Rows[0]);
                }
                idx++;
            }
            // The query object was reused for the contact list and every per-email lookup, so it
            // is closed once at the end.
            query.Close();
        }
        #endregion

        #region Designer
        /// <summary>
        /// Releases the designer container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies their layout and text from the form's resources, and wires
        /// the event handlers. The automation combo gets four items, which Options and LoadData
        /// treat as indexes 0 to 3.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolyOptions));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.c_RestrictSending = new System.Windows.Forms.CheckBox();
            this.rb_SendReviewed = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.rb_SendFinalized = new System.Windows.Forms.RadioButton();
            this.rb_SendNone = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lv_Emails = new System.Windows.Forms.CheckedListBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.c_Active = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.t_LateClientCancel = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.t_Copay = new System.Windows.Forms.TextBox();
            this.t_NoExamFee = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.t_ClientCancel = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.t_ClientNoShow = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.t_SelfFee = new System.Windows.Forms.TextBox();
            this.t_ClientFee = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.c_AllowAnonUsers = new System.Windows.Forms.CheckBox();
            this.c_NoCompTime = new System.Windows.Forms.CheckBox();
            this.c_Illiterate = new System.Windows.Forms.CheckBox();
            this.c_NotUserScheduable = new System.Windows.Forms.CheckBox();
            this.c_NotSelfSchedulable = new System.Windows.Forms.CheckBox();
            this.b_PrefLoc = new System.Windows.Forms.Button();
            this.l_PrefLoc = new System.Windows.Forms.Label();
            this.c_RestrictPriorExaminer = new System.Windows.Forms.CheckBox();
            this.b_SetReleaseForm = new System.Windows.Forms.Button();
            this.l_ReleaseForm = new System.Windows.Forms.Label();
            this.t_RestrictPriorExaminer = new System.Windows.Forms.TextBox();
            this.cb_ReqLang = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cb_Automation = new System.Windows.Forms.ComboBox();
            this.c_Automation = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.c_RestrictSending);
            this.groupBox1.Controls.Add(this.rb_SendReviewed);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.rb_SendFinalized);
            this.groupBox1.Controls.Add(this.rb_SendNone);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // c_RestrictSending
            // 
            resources.ApplyResources(this.c_RestrictSending, "c_RestrictSending");
            this.c_RestrictSending.Name = "c_RestrictSending";
            this.c_RestrictSending.UseVisualStyleBackColor = true;
            // 
            // rb_SendReviewed
            // 
            resources.ApplyResources(this.rb_SendReviewed, "rb_SendReviewed");
            this.rb_SendReviewed.Name = "rb_SendReviewed";
            this.rb_SendReviewed.TabStop = true;
            this.rb_SendReviewed.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // rb_SendFinalized
            // 
            resources.ApplyResources(this.rb_SendFinalized, "rb_SendFinalized");
            this.rb_SendFinalized.Name = "rb_SendFinalized";
            this.rb_SendFinalized.TabStop = true;
            this.rb_SendFinalized.UseVisualStyleBackColor = true;
            // 
            // rb_SendNone
            // 
            resources.ApplyResources(this.rb_SendNone, "rb_SendNone");
            this.rb_SendNone.Name = "rb_SendNone";
            this.rb_SendNone.TabStop = true;
            this.rb_SendNone.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.lv_Emails);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // lv_Emails
            // 
            resources.ApplyResources(this.lv_Emails, "lv_Emails");
            this.lv_Emails.CheckOnClick = true;
            this.lv_Emails.FormattingEnabled = true;
            this.lv_Emails.Name = "lv_Emails";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // c_Active
            // 
            resources.ApplyResources(this.c_Active, "c_Active");
            this.c_Active.Name = "c_Active";
            this.c_Active.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.t_LateClientCancel);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.t_Copay);
            this.groupBox3.Controls.Add(this.t_NoExamFee);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.t_ClientCancel);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.t_ClientNoShow);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.t_SelfFee);
            this.groupBox3.Controls.Add(this.t_ClientFee);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // t_LateClientCancel
            // 
            resources.ApplyResources(this.t_LateClientCancel, "t_LateClientCancel");
            this.t_LateClientCancel.Name = "t_LateClientCancel";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // t_Copay
            // 
            resources.ApplyResources(this.t_Copay, "t_Copay");
            this.t_Copay.Name = "t_Copay";
            // 
            // t_NoExamFee
            // 
            resources.ApplyResources(this.t_NoExamFee, "t_NoExamFee");
            this.t_NoExamFee.Name = "t_NoExamFee";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // t_ClientCancel
            // 
            resources.ApplyResources(this.t_ClientCancel, "t_ClientCancel");
            this.t_ClientCancel.Name = "t_ClientCancel";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // t_ClientNoShow
            // 
            resources.ApplyResources(this.t_ClientNoShow, "t_ClientNoShow");
            this.t_ClientNoShow.Name = "t_ClientNoShow";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // t_SelfFee
            // 
            resources.ApplyResources(this.t_SelfFee, "t_SelfFee");
            this.t_SelfFee.Name = "t_SelfFee";
            // 
            // t_ClientFee
            // 
            resources.ApplyResources(this.t_ClientFee, "t_ClientFee");
            this.t_ClientFee.Name = "t_ClientFee";
            this.t_ClientFee.TextChanged += new System.EventHandler(this.t_ClientFee_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // c_AllowAnonUsers
            // 
            resources.ApplyResources(this.c_AllowAnonUsers, "c_AllowAnonUsers");
            this.c_AllowAnonUsers.Name = "c_AllowAnonUsers";
            this.c_AllowAnonUsers.UseVisualStyleBackColor = true;
            // 
            // c_NoCompTime
            // 
            resources.ApplyResources(this.c_NoCompTime, "c_NoCompTime");
            this.c_NoCompTime.Name = "c_NoCompTime";
            this.c_NoCompTime.UseVisualStyleBackColor = true;
            // 
            // c_Illiterate
            // 
            resources.ApplyResources(this.c_Illiterate, "c_Illiterate");
            this.c_Illiterate.Name = "c_Illiterate";
            this.c_Illiterate.UseVisualStyleBackColor = true;
            // 
            // c_NotUserScheduable
            // 
            resources.ApplyResources(this.c_NotUserScheduable, "c_NotUserScheduable");
            this.c_NotUserScheduable.Name = "c_NotUserScheduable";
            this.c_NotUserScheduable.UseVisualStyleBackColor = true;
            // 
            // c_NotSelfSchedulable
            // 
            resources.ApplyResources(this.c_NotSelfSchedulable, "c_NotSelfSchedulable");
            this.c_NotSelfSchedulable.Name = "c_NotSelfSchedulable";
            this.c_NotSelfSchedulable.UseVisualStyleBackColor = true;
            // 
            // b_PrefLoc
            // 
            resources.ApplyResources(this.b_PrefLoc, "b_PrefLoc");
            this.b_PrefLoc.Name = "b_PrefLoc";
            this.b_PrefLoc.UseVisualStyleBackColor = true;
            this.b_PrefLoc.Click += new System.EventHandler(this.b_PrefLoc_Click);
            // 
            // l_PrefLoc
            // 
            resources.ApplyResources(this.l_PrefLoc, "l_PrefLoc");
            this.l_PrefLoc.Name = "l_PrefLoc";
            // 
            // c_RestrictPriorExaminer
            // 
            resources.ApplyResources(this.c_RestrictPriorExaminer, "c_RestrictPriorExaminer");
            this.c_RestrictPriorExaminer.Name = "c_RestrictPriorExaminer";
            this.c_RestrictPriorExaminer.UseVisualStyleBackColor = true;
            this.c_RestrictPriorExaminer.CheckedChanged += new System.EventHandler(this.c_RestrictPriorExaminer_CheckedChanged);
            // 
            // b_SetReleaseForm
            // 
            resources.ApplyResources(this.b_SetReleaseForm, "b_SetReleaseForm");
            this.b_SetReleaseForm.Name = "b_SetReleaseForm";
            this.b_SetReleaseForm.UseVisualStyleBackColor = true;
            this.b_SetReleaseForm.Click += new System.EventHandler(this.b_SetReleaseForm_Click);
            // 
            // l_ReleaseForm
            // 
            resources.ApplyResources(this.l_ReleaseForm, "l_ReleaseForm");
            this.l_ReleaseForm.Name = "l_ReleaseForm";
            // 
            // t_RestrictPriorExaminer
            // 
            resources.ApplyResources(this.t_RestrictPriorExaminer, "t_RestrictPriorExaminer");
            this.t_RestrictPriorExaminer.Name = "t_RestrictPriorExaminer";
            // 
            // cb_ReqLang
            // 
            this.cb_ReqLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_ReqLang.FormattingEnabled = true;
            resources.ApplyResources(this.cb_ReqLang, "cb_ReqLang");
            this.cb_ReqLang.Name = "cb_ReqLang";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // cb_Automation
            // 
            this.cb_Automation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Automation.FormattingEnabled = true;
            this.cb_Automation.Items.AddRange(new object[] {
            resources.GetString("cb_Automation.Items"),
            resources.GetString("cb_Automation.Items1"),
            resources.GetString("cb_Automation.Items2"),
            resources.GetString("cb_Automation.Items3")});
            resources.ApplyResources(this.cb_Automation, "cb_Automation");
            this.cb_Automation.Name = "cb_Automation";
            // 
            // c_Automation
            // 
            resources.ApplyResources(this.c_Automation, "c_Automation");
            this.c_Automation.Name = "c_Automation";
            this.c_Automation.UseVisualStyleBackColor = true;
            this.c_Automation.CheckedChanged += new System.EventHandler(this.c_Automation_CheckedChanged);
            // 
            // PolyOptions
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.c_Automation);
            this.Controls.Add(this.cb_Automation);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.cb_ReqLang);
            this.Controls.Add(this.t_RestrictPriorExaminer);
            this.Controls.Add(this.l_ReleaseForm);
            this.Controls.Add(this.b_SetReleaseForm);
            this.Controls.Add(this.c_RestrictPriorExaminer);
            this.Controls.Add(this.l_PrefLoc);
            this.Controls.Add(this.b_PrefLoc);
            this.Controls.Add(this.c_NotSelfSchedulable);
            this.Controls.Add(this.c_NotUserScheduable);
            this.Controls.Add(this.c_Illiterate);
            this.Controls.Add(this.c_NoCompTime);
            this.Controls.Add(this.c_AllowAnonUsers);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.c_Active);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "PolyOptions";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Vars
        /// <summary>
        /// Key of the poly_auths row this dialog loads and saves; it is set once in the
        /// constructor.
        /// </summary>
        private PrimaryKey mPolyAuthKey;
        /// <summary>
        /// Key of the preferred site, or null for none; save writes it as PrefSite.
        /// </summary>
        private PrimaryKey mPrefLoc;
        /// <summary>
        /// Key of a non-.txt release document; it is cleared whenever a .txt document is chosen.
        /// </summary>
        private PrimaryKey mReleaseForm;
        /// <summary>
        /// Key of a .txt release document; it is cleared whenever a non-.txt document is chosen.
        /// </summary>
        private PrimaryKey mNewReleaseForm;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Holds the examinee entry at index 0 and then one item per contact email. Each item's
        /// Data holds its poly_reports key, or null.
        /// </summary>
        private System.Windows.Forms.CheckedListBox lv_Emails;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.RadioButton rb_SendReviewed;
        private System.Windows.Forms.RadioButton rb_SendFinalized;
        private System.Windows.Forms.RadioButton rb_SendNone;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox c_Active;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox t_SelfFee;
        private System.Windows.Forms.TextBox t_ClientFee;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_ClientCancel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox t_ClientNoShow;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox c_AllowAnonUsers;
        private System.Windows.Forms.CheckBox c_NoCompTime;
        private System.Windows.Forms.CheckBox c_Illiterate;
        private System.Windows.Forms.CheckBox c_NotUserScheduable;
        private System.Windows.Forms.TextBox t_NoExamFee;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox c_RestrictSending;
        private System.Windows.Forms.CheckBox c_NotSelfSchedulable;
        private System.Windows.Forms.Button b_PrefLoc;
        private System.Windows.Forms.Label l_PrefLoc;
        private System.Windows.Forms.CheckBox c_RestrictPriorExaminer;
		private System.Windows.Forms.Button b_SetReleaseForm;
		private System.Windows.Forms.Label l_ReleaseForm;
        private TextBox t_RestrictPriorExaminer;
        private Label label7;
        private TextBox t_Copay;
		private TextBox t_LateClientCancel;
        private ComboBox cb_ReqLang;
        private Label label8;
        /// <summary>
        /// Its selected index, 0 to 3, is the automation level encoded in Options.
        /// </summary>
        private ComboBox cb_Automation;
        private CheckBox c_Automation;
        #endregion
    }
}
