using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ.BackgroundChecks {
	/// <summary>
	/// Viewer for Background Checks
	/// </summary>
	public partial class BCViewer : System.Windows.Forms.UserControl {
        /// <summary>
        /// Delegate to allow parent to be notified when control is ready for background checking
        /// </summary>
        /// <param name="inViewer">The sending record viewer</param>
        /// <param name="inStatus">Current status of the viewer</param>
        public delegate void StatusChangedHandler(BCViewer inViewer, string inStatus);

        /// <summary>
        /// Possible checking/viewing states
        /// </summary>
        private enum EState {
            /// <summary>Not In Use</summary>
            eStopped,
            /// <summary>Just starting</summary>
            eSetup,
            /// <summary>Set the login fields</summary>
            eLogin,
            /// <summary>Logging In</summary>
            eLoggingIn,
            /// <summary>Logged In</summary>
            eLoggedIn,
            /// <summary>Set search criteria</summary>
            eSearch,
            /// <summary>Finish Agreement</summary>
            eAgreeing,
            /// <summary>Start search</summary>
            eSearchEntry, 
            /// <summary>Waiting for record to complete</summary>
            eWaiting,
            /// <summary>Did search</summary>
            eSearching,
            /// <summary>Confirming search</summary>
            eConfirm,
            /// <summary>Search result</summary>
            eComplete,
            /// <summary>Record Saved</summary>
            eSaved
        }

        /// <summary>Connection</summary>
        ConnMgr mConnMgr = null;
        /// <summary>Web Site</summary>
        BCSite mSite = null;
        /// <summary>Search Parms</summary>
        BCSearchParms mSearchParms = null;
        /// <summary>Viewer State</summary>
        EState mState = EState.eStopped;
        /// <summary>Result</summary>
        PrimaryKey mResultKey = null;
        /// <summary>Available Answers</summary>
        List<BCAnswer> mAnswers = null;

        /// <summary>
        /// Create new viewer
        /// </summary>
        /// <param name="inConnMgr">Connection manager</param>
        /// <param name="inSite">Web site configuration</param>
		public BCViewer(ConnMgr inConnMgr, BCSite inSite) {
            // Controls must exist before LoadAnswers fills cb_Result, so InitializeComponent has
            // to run first.
            InitializeComponent();

            mConnMgr = inConnMgr;
            mSite = inSite;

            // Answers are loaded once per viewer; a site whose TestTypeKey is null leaves mAnswers
            // null, and CompleteSearch would then fail when it walks the list.
            LoadAnswers();
        }

        /// <summary>
        /// Fetch the site configuration for this control
        /// </summary>
        public BCSite WebSite {
            get {
                return mSite;
            }
        }

        /// <summary>
        /// Save the new results
        /// </summary>
        public void Save() {
            // Nothing is written unless DoCheck found exactly one matching testresults row; a
            // check without a test series, or with zero or several rows, never saves.
            if (mResultKey == null) {
                return;
            }
            if (mState == EState.eStopped) {
                return;
            }

            // With no result picked, the row is written with a null answer and Failed false, which
            // is how Clear and an empty search are recorded.
            PrimaryKey answerCode = null;
            bool failure = false;
            if (cb_Result.SelectedItem != null) {
                PKListItem<BCAnswer> li = (PKListItem<BCAnswer>)cb_Result.SelectedItem;
                answerCode = li.Data.AnswerKey;
                failure = li.Data.Failure;
            }

            string cmd = "UPDATE testresults SET FK_TestAnswers=@FK_TestAnswers, Failed=@Failed, Comments=@Comments WHERE PK_Index=@PK_Index";
            NonQuery nq = new NonQuery(mConnMgr, cmd);
            nq.AddInputParameter("@PK_Index", mResultKey);
            nq.AddInputParameter("@FK_TestAnswers", answerCode);
            nq.AddInputParameter("@Failed", failure);
            // An empty comment box is stored as null rather than an empty string.
            nq.AddInputParameter("@Comments", t_Comments.Text.Length == 0 ? null : t_Comments.Text);
            nq.Run();
            nq.Close();

            // Saved must be set before the badge touch so listeners see the new status even if
            // that call fails.
            SetState(EState.eSaved);

            // Only badge-owned checks touch the active item; other owner kinds just update the
            // result row.
            if (mSearchParms.Owner == PrimaryKey.EOwner.eBadge) {
                Badges.TouchActiveItemByBadge(mConnMgr, mSearchParms.OwnerKey);
            }
        }

        public void RecordImage() {
        }

        public void DoPageSetup() {
            wb_Viewer.ShowPageSetupDialog();
        }

        public void DoPrint() {
            wb_Viewer.ShowPrintDialog();
        }
        
        /// <summary>External components can connect to this signal</summary>
        public event StatusChangedHandler StatusChanged;

        /// <summary>
        /// Get the current status of the viewer
        /// </summary>
        public string Status {
            get {
                // eComplete reports an empty status so the parent can show its own text once a
                // result is ready to save.
                switch (mState) {
                case EState.eStopped:   return "Inactive";
                case EState.eSetup:     return "Starting";
                case EState.eLogin:     // Drop through
                case EState.eLoggingIn: // Drop through
                case EState.eLoggedIn:  return "Logging In";
                case EState.eSearch:    // Drop through
                case EState.eAgreeing:  // Drop through
                case EState.eSearchEntry: // Drop through
                case EState.eSearching: // Drop through
                case EState.eConfirm:   return "Searching";
                case EState.eWaiting:   return "Waiting";
                case EState.eComplete:  return "";
                case EState.eSaved:     return "Saved";
                default:                return "Unknown";
                }
            }
        }

        /// <summary>
        /// Update the viewer's state
        /// </summary>
        /// <param name="inState"></param>
        private void SetState(EState inState) {
            mState = inState;
            UpdateStatus();
        }

        /// <summary>
        /// Send the status message to any external listeners
        /// </summary>
        private void UpdateStatus() {
            // The handler is invoked from the UI thread inside browser and control events, so
            // listeners can touch controls directly.
            if (StatusChanged != null) {
                StatusChanged(this, Status);
            }
        }

        /// <summary>
        /// Load the result list from the database
        /// </summary>
        private void LoadAnswers() {
            // Cleared first so a site without a test type shows an empty list instead of stale
            // answers.
            cb_Result.Items.Clear();

            if (mSite.TestTypeKey == null) {
                return;
            }

            // Default is quoted because it is a reserved word; deprecated answers are left out so
            // they cannot be picked for new results.
            string cmd = "SELECT PK_Index, Descr, Failure, `Default` FROM testanswers WHERE FK_TestTypes=@FK_TestTypes AND Deprecated=@Deprecated ORDER BY Descr";

            Query q = new Query(mConnMgr, cmd, "testanswers", false);
            q.AddInputParameter("@FK_TestTypes", mSite.TestTypeKey);
            q.AddInputParameter("@Deprecated", false);

            DataTable dt = q.Run();
            q.Close();

            // Sized to the row count; mAnswers and cb_Result hold the same BCAnswer objects, which
            // CompleteSearch relies on when it compares by reference.
            mAnswers = new List<BCAnswer>(dt.Rows.Count);

            foreach (DataRow dr in dt.Rows) {
                BCAnswer bca = new BCAnswer(dr);
                mAnswers.Add(bca);

                PKListItem<BCAnswer> li = new PKListItem<BCAnswer>(bca.AnswerKey, bca.Descr);
                li.Data = bca;
                cb_Result.Items.Add(li);
            }
        }

        /// <summary>
        /// Stop checking and clear data
        /// </summary>
        public void ClearCheck() {
            // Dropping mSearchParms and mResultKey makes Save a no-op until the next DoCheck.
            mSearchParms = null;
            mResultKey = null;
            cb_Result.SelectedItem = null;

            cb_Result.Enabled = false;
            b_Clear.Enabled = false;
            t_Comments.Enabled = false;

            // Stopped means browser events no longer drive any step, since ProcessStateChange has
            // no case for it.
            SetState(EState.eStopped);
        }

        /// <summary>
        /// When false, StartLogin and DoLogin always go through the login page even if the site
        /// thinks it is logged in; CompleteLogin sets it back to true.
        /// </summary>
        private bool mCanShortCircuitLogin = true;

        /// <summary>
        /// Recheck after error
        /// </summary>
        public void Recheck() {
            // Forcing a fresh login clears both the shared site flag and the local shortcut
            // permission.
            mSite.IsLoggedIn = false;
            mCanShortCircuitLogin = false;
            cb_Result.SelectedItem = null;
            // Sites flagged SimpleResetOnReSearch go straight back to the search page instead of
            // logging in again.
            SetState((mSite.SimpleResetOnReSearch ? EState.eSearch : EState.eSetup));
            ProcessStateChange();
        }

        /// <summary>
        /// Execute a background check on the web page
        /// </summary>
        /// <param name="inSearchParms">Search parms</param>
        public void DoCheck(BCSearchParms inSearchParms) {
            // Resets the previous check first, which disables the controls; they are re-enabled
            // just below.
            ClearCheck();

            cb_Result.Enabled = true;
            b_Clear.Enabled = true;
            t_Comments.Enabled = true;

            mSearchParms = inSearchParms;
            // The search-only shortcut is used only when a page is already loaded; the first check
            // on a new viewer always starts at setup.
            SetState((mSite.SimpleResetOnReSearch && (wb_Viewer.Document != null) ? EState.eSearch : EState.eSetup));

            if (mSearchParms.TestSeriesKey != null) {
                string cmd = "SELECT PK_Index, FK_TestAnswers, Comments FROM testresults WHERE FK_TestSeries=@FK_TestSeries AND FK_TestTypes=@FK_TestTypes";
                Query q = new Query(mConnMgr, cmd, "testresults", false);
                q.AddInputParameter("@FK_TestSeries", mSearchParms.TestSeriesKey);
                q.AddInputParameter("@FK_TestTypes", mSite.TestTypeKey);
                DataTable dt = q.Run();
                q.Close();

                // Only a single matching row is treated as this check's result; with none or many,
                // mResultKey stays null and Save does nothing.
                if (dt.Rows.Count == 1) {
                    mResultKey = new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown);
                    // A null comments column becomes a null Text, which the TextBox shows as
                    // empty.
                    t_Comments.Text = dt.Rows[0]["Comments"] as string;
                    if (!dt.Rows[0].IsNull("FK_TestAnswers")) {
                        // Selecting an existing answer here makes DoSearch skip clicking Search
                        // and go to waiting.
                        long answerKey = (long)dt.Rows[0]["FK_TestAnswers"];
                        foreach (PKListItem<BCAnswer> li in cb_Result.Items) {
                            if (li.Data.AnswerKey == answerKey) {
                                cb_Result.SelectedItem = li;
                                break;
                            }
                        }
                    }
                }
            }

            // Starts the first step; later steps run from DocumentCompleted once each page loads.
            ProcessStateChange();
        }

        /// <summary>
        /// Move to the next step in the checking process
        /// </summary>
        private void ProcessStateChange() {
            // Each state names the step to run when the next page finishes loading. eStopped,
            // eWaiting, eComplete and eSaved fall through, so loads in those states do nothing.
            switch (mState) {
            case EState.eSetup:
                if (mSite.LoginURL != null) {
                    StartLogin();
                } else {
                    StartSearch();
                }
                break;
            case EState.eLogin:
                DoLogin();
                break;
            case EState.eLoggingIn:
                CompleteLogin();
                break;
            case EState.eLoggedIn:
                StartSearch();
                break;
            case EState.eSearch:
                // A site with an agreement checkbox gets it handled before the search fields are
                // filled.
                if (mSite.Login_AgreeCheck != null) {
                    DoAgreement();
                } else {
                    DoSearchEntry();
                }
                break;
            case EState.eAgreeing:
                DoSearchEntry();
                break;
            case EState.eSearchEntry:
                DoSearch();
                break;
            case EState.eSearching:
                ConfirmSearch();
                break;
            case EState.eConfirm:
                CompleteSearch();
                break;
            }
        }

        /// <summary>
        /// When a new page has navigated, check for external redirect
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wb_Viewer_Navigated(object sender, WebBrowserNavigatedEventArgs e) {
            // check for exceptions, particularly, redirect URL that requires login
            if ((mState == EState.eSearch) && (mSite.LoginRedirect != null) && e.Url.OriginalString.StartsWith(mSite.LoginRedirect)) {
                // When the site redirects a search to its login page, the state goes back to setup
                // so the next DocumentCompleted logs in again without trusting cookies.
                mSite.IsLoggedIn = false;
                SetState(EState.eSetup);
                mCanShortCircuitLogin = false;
            }
        }

        /// <summary>
        /// When a new page is navigating
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wb_Viewer_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
        }

        /// <summary>
        /// Set a value into a field on the current page
        /// </summary>
        /// <param name="inField">Name of the field</param>
        /// <param name="inValue">Value for the field</param>
        private void SetField(string inField, string inValue) {
            // A site with no field name configured skips that field quietly.
            if ((inField == null) || (inField.Length == 0)) {
                return;
            }

            // Only the first element with the name is set; later elements with the same name are
            // left alone.
            HtmlElementCollection ec = wb_Viewer.Document.All.GetElementsByName(inField);
            if ((ec != null) && (ec.Count >= 1)) {
                HtmlElement e = ec[0];

                e.SetAttribute("value", inValue);
            }
        }

        /// <summary>
        /// Set the checked state of a field on the current page
        /// </summary>
        /// <param name="inField">Name of the field</param>
        /// <param name="inValue">Checked state for the field</param>
        private void CheckField(string inField, bool inValue) {
            if ((inField == null) || (inField.Length == 0)) {
                return;
            }

            HtmlElementCollection ec = wb_Viewer.Document.All.GetElementsByName(inField);
            if ((ec != null) && (ec.Count >= 1)) {
                HtmlElement e = ec[0];
                // The checked attribute is set as a string of true or false.
                e.SetAttribute("checked", (inValue ? "true" : "false"));
            }
        }

        /// <summary>
        /// Click a button input on the current page
        /// </summary>
        /// <param name="inButton">Name of the button input</param>
        private void ClickButton(string inButton) {
            if (inButton == null) {
                return;
            }

            // An empty name (not null) means click the first unnamed INPUT, or else the first
            // unnamed submit BUTTON.
            if (inButton.Length == 0) {
                HtmlElementCollection ec = wb_Viewer.Document.GetElementsByTagName("INPUT");
                if (ec != null) {
                    foreach (HtmlElement e in ec) {
                        if (e.Name.Length == 0) {
                            e.InvokeMember("click");
                            return;
                        }
                    }
                }
                ec = wb_Viewer.Document.GetElementsByTagName("BUTTON");
                if (ec != null) {
                    foreach (HtmlElement e in ec) {
                        if ((e.Name.Length == 0) && (e.GetAttribute("type").CompareTo("submit") == 0)) {
                            e.InvokeMember("click");
                            return;
                        }
                    }
                }
            } else {
                // A named button clicks only an INPUT element; a BUTTON tag with that name is
                // ignored.
                HtmlElementCollection ec = wb_Viewer.Document.All.GetElementsByName(inButton);
                if (ec != null) {
                    foreach (HtmlElement e in ec) {
                        if (e.TagName.ToUpper().Equals("INPUT")) {
                            e.InvokeMember("click");
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When a page is complete, do what is needed for the next step
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wb_Viewer_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
            // Get around script file issues
            if (mSite.StopBodyScript) {
                // Clearing onload and onsubmit assumes the page has a body and at least one form;
                // Forms[0] fails when there is none.
                wb_Viewer.Document.Body.SetAttribute("onload", "");
                wb_Viewer.Document.Forms[0].SetAttribute("onsubmit", "");
            }

            // check for reset and reload page if necessary
            if ((mSite.LoginResetText != null) && (wb_Viewer.DocumentText.Contains(mSite.LoginResetText))) {
                if (mSite.LoginResetLink == null) {
                    Recheck();
                } else {
                    // Set before clicking so the page loaded by the link restarts from setup.
                    SetState(EState.eSetup);
                    HtmlElement he = FindElementContaining(mSite.LoginResetLink, wb_Viewer.Document.GetElementsByTagName("HTML")[0]);
                    if (he != null) {
                        he.InvokeMember("click");
                    }
                }
            } else {
                ProcessStateChange();
            }
        }

        /// <summary>
        /// Start the login process
        /// </summary>
        private void StartLogin() {
            // The login page is skipped when already logged in, unless a recheck or redirect has
            // cleared the shortcut.
            if (mSite.IsLoggedIn && mCanShortCircuitLogin) {
                CompleteLogin();
                return;
            }

            SetState(EState.eLogin);
            // The fields are filled only after this page reports DocumentCompleted in eLogin.
            wb_Viewer.Url = new Uri(mSite.LoginURL);
        }

        /// <summary>
        /// Do the actual login, if the login page was loaded
        /// </summary>
        private void DoLogin() {
            // A non-empty login cookie named by Cookie_Login counts as logged in. For "a=1;
            // sid=xyz" with Cookie_Login "sid", the entry "sid=xyz" matches.
            if (mCanShortCircuitLogin && (mSite.Cookie_Login != null) && (wb_Viewer.Document.Cookie != null)) {
                char[] c = {';'};
                char[] d = {'='};

                string[] cookies = wb_Viewer.Document.Cookie.Split(c);
                foreach (string s in cookies) {
                    string[] entries = s.Trim().Split(d);
                    // Length is tested after entries[0]; Split always returns at least one
                    // element, so entries[0] exists.
                    if (entries[0].Equals(mSite.Cookie_Login) && (entries.Length > 1) && (entries[1].Length > 0)) {
                        CompleteLogin();
                        return;
                    }
                }
            }

            SetField(mSite.Field_LoginName, mSite.LoginName);
            SetField(mSite.Field_Password, mSite.LoginPwd);

            if (mSite.Field_LoginOther1 != null) {
                SetField(mSite.Field_LoginOther1, mSite.Value_LoginOther1);
            }

            // The state must change before the click because the click starts navigation that
            // raises DocumentCompleted.
            SetState(EState.eLoggingIn);
            ClickButton(mSite.Button_Login);
        }

        /// <summary>
        /// Shortcut to avoid login, if we're already logged in once
        /// </summary>
        private void CompleteLogin() {
            // The state is set before recursing so ProcessStateChange goes on to StartSearch.
            SetState(EState.eLoggedIn);
            mSite.IsLoggedIn = true;
            mCanShortCircuitLogin = true;
            ProcessStateChange();
        }

        /// <summary>
        /// Agree to the TOS on the new page
        /// </summary>
        private void DoAgreement() {
            // The agreement step runs only if the checkbox is on the current page; otherwise
            // search entry goes ahead directly.
            if (wb_Viewer.Document.All.GetElementsByName(mSite.Login_AgreeCheck).Count > 0) {
                SetState(EState.eAgreeing);
                CheckField(mSite.Login_AgreeCheck, true);
                ClickButton(mSite.Login_AgreeButton);
            } else {
                DoSearchEntry();
            }
        }

        /// <summary>
        /// Start actual search, possibly by loading the search page
        /// </summary>
        private void StartSearch() {
            // If the search page is already shown, no reload is done and entry starts at once;
            // Uri.Equals compares to the string SearchURL.
            if ((wb_Viewer.Url != null) && wb_Viewer.Url.Equals(mSite.SearchURL)) {
                DoSearchEntry();
            } else {
                SetState(EState.eSearch);
                wb_Viewer.Url = new Uri(mSite.SearchURL);
            }
        }

        /// <summary>
        /// Find the element containing the specified text and below the given parent
        /// </summary>
        /// <param name="inText">Text to find</param>
        /// <param name="inParent">Element to begin the search below</param>
        /// <returns>Element containing the text (null if not found)</returns>
        private HtmlElement FindElementContaining(string inText, HtmlElement inParent) {
            // All returns every descendant; recursing into the first match returns the deepest
            // element holding the text, so the click hits the link and not its container.
            foreach (HtmlElement he in inParent.All) {
                if ((he.InnerText != null) && he.InnerText.Contains(inText)) {
                    HtmlElement found = FindElementContaining(inText, he);
                    return (found == null) ? he : found;
                }
            }
            return null;
        }

        /// <summary>
        /// Begin the actual search process
        /// </summary>
        private void DoSearchEntry() {
            // SearchTag clicks a tab or link first; if it is missing or not found, the step
            // continues without waiting for a page load.
            SetState(EState.eSearchEntry);
            if (mSite.SearchTag == null) {
                ProcessStateChange();
            } else {
                HtmlElement he = FindElementContaining(mSite.SearchTag, wb_Viewer.Document.GetElementsByTagName("HTML")[0]);
                if (he != null) {
                    he.InvokeMember("click");
                } else {
                    ProcessStateChange();
                }
            }
        }

        /// <summary>
        /// Find an element by name
        /// </summary>
        /// <param name="inName">Name of the element</param>
        /// <returns>HTML Element object</returns>
        private HtmlElement FindElementByName(string inName) {
            HtmlElementCollection ec = wb_Viewer.Document.All.GetElementsByName(inName);

            // Returns null when the name is missing or is used more than once.
            if ((ec != null) && (ec.Count == 1)) {
                return ec[0];
            }

            return null;
        }

        /// <summary>
        /// Set a value into an element
        /// </summary>
        /// <param name="e">Element to set</param>
        /// <param name="inValue">Int value</param>
        /// <param name="inValueStr">String value</param>
        private void SetElementValue(HtmlElement e, int inValue, string inValueStr) {
            string tag = e.TagName.ToUpper();

            if (tag.Equals("INPUT")) {
                e.SetAttribute("value", inValue.ToString());
                return;
            } 
            
            if (tag.Equals("SELECT")) {
                string valStr = inValue.ToString();
                // Options are matched by the given text, the plain number or a two-digit form. For
                // month 3 with "March", "March", "3" and "03" all match.
                string valStr2 = inValue.ToString("D2");

                int i = 0;
                foreach (HtmlElement ecc in e.Children) {
                    if ((inValueStr != null) && ecc.InnerText.Contains(inValueStr)) {
                        e.SetAttribute("selectedIndex", i.ToString());
                        break;
                    }
                    if (ecc.InnerText == valStr) {
                        e.SetAttribute("selectedIndex", i.ToString());
                        break;
                    }
                    if (ecc.InnerText == valStr2) {
                        e.SetAttribute("selectedIndex", i.ToString());
                        break;
                    }
                    ++i;
                }
            }
        }

        /// <summary>
        /// Populate the fields on the search page
        /// </summary>
        private void SetSearchFields() {
            if ((mSite == null) || (mSearchParms == null)) {
                return;
            }

            string lname = mSearchParms.Search_LName;
            // With RemoveCompoundNames, "Smith-Jones" is searched as "Smith"; the compound search
            // below still uses the full last name.
            if (mSite.RemoveCompoundNames && lname.Contains('-')) {
                lname = lname.Substring(0, lname.IndexOf('-'));
            }
            SetField(mSite.Field_LName, lname);

            SetField(mSite.Field_FName, mSearchParms.Search_FName);
            SetField(mSite.Field_MName, mSearchParms.Search_MName);
            SetField(mSite.Field_SSN, mSearchParms.Search_SSN);

            if (mSearchParms.Search_DOB != null) {
                // A single DOB field takes the normal string; otherwise separate month, day and
                // year fields are filled where present.
                if (mSite.Field_DOB != null) {
                    SetField(mSite.Field_DOB, mSearchParms.Search_DOB_Normal);
                } else {
                    HtmlElement he = FindElementByName(mSite.Field_DOB_Month);
                    if (he != null) {
                        SetElementValue(he, mSearchParms.Search_DOB.Value.Month, mSearchParms.Search_DOB.Value.ToString("MMMM"));
                    }
                    he = FindElementByName(mSite.Field_DOB_Day);
                    if (he != null) {
                        SetElementValue(he, mSearchParms.Search_DOB.Value.Day, null);
                    }
                    he = FindElementByName(mSite.Field_DOB_Year);
                    if (he != null) {
                        SetElementValue(he, mSearchParms.Search_DOB.Value.Year, null);
                    }
                }
            }

            if (mSite.Field_CompoundSearch != null) {
                string comp = mSite.Value_CompoundSearch;
                comp = comp.Replace("{FName}", mSearchParms.Search_FName);
                comp = comp.Replace("{MName}", mSearchParms.Search_MName);
                comp = comp.Replace("{LName}", mSearchParms.Search_LName);
                if (mSearchParms.Search_DOB != null) {
                    // ToShortDateString follows the current culture, so the format sent depends on
                    // the machine's settings.
                    comp = comp.Replace("{DOB}", mSearchParms.Search_DOB.Value.ToShortDateString());
                } else {
                    comp = comp.Replace("{DOB}", "");
                }
                SetField(mSite.Field_CompoundSearch, comp);
            }
        }

        /// <summary>
        /// Click search button
        /// </summary>
        private void DoSearch() {
            SetSearchFields();

            SetState(EState.eSearching);
            // An answer already saved for this check stops the search from being submitted again;
            // the viewer waits for staff instead.
            if (cb_Result.SelectedItem == null) {
                ClickButton(mSite.Button_Search);
            } else {
                SetState(EState.eWaiting);
            }
        }

        /// <summary>
        /// Complete search if necessary
        /// </summary>
        private void ConfirmSearch() {
            SetState(EState.eConfirm);
            // Without a confirm button, the completion step runs on the current page without
            // waiting for another load.
            if (mSite.Button_Confirm != null) {
                ClickButton(mSite.Button_Confirm);
            } else {
                ProcessStateChange();
            }
        }

        /// <summary>
        /// Display the search results as necessary
        /// </summary>
        private void CompleteSearch() {
            // Some sites clear the form after a search; refilling lets staff see what was
            // searched.
            if (mSite.ResetFieldsAfterSearch) {
                SetSearchFields();
            }

            // When the site says nothing was found, the answer marked Default among the
            // non-failure answers is picked, or else the first non-failure answer in description
            // order.
            if ((mSite.Text_NoRecordsInd != null) && wb_Viewer.DocumentText.Contains(mSite.Text_NoRecordsInd)) {
                BCAnswer Default = null;
                foreach (BCAnswer ba in mAnswers) {
                    if (ba.Failure) {
                        continue;
                    }
                    if (ba.Default || (Default == null)) {
                        Default = ba;
                    }
                }

                // Cleared first so that an answer list with no non-failure entry leaves nothing
                // picked.
                cb_Result.SelectedItem = null;
                if (Default != null) {
                    foreach (PKListItem<BCAnswer> li in cb_Result.Items) {
                        if (li.Data == Default) {
                            cb_Result.SelectedItem = li;
                            break;
                        }
                    }
                }
            } 

            SetState(EState.eComplete);
        }

        /// <summary>
        /// Clear the check result
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void b_Clear_Click(object sender, EventArgs e) {
            // Setting SelectedItem to null may also raise SelectedIndexChanged, so listeners can
            // be told twice.
            cb_Result.SelectedItem = null;
            UpdateStatus();
        }

        /// <summary>
        /// Update status on changed value;
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_Result_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateStatus();
        }

        internal void DoDocuments() {
            if (mSearchParms == null) {
                return;
            }

            if (mSearchParms.TestSeriesKey == null) {
                // Without a test series the documents are shown for the employee alone; with one,
                // they are tied to the series, with a document type read from the server setting
                // when that is not empty.
                Documents d = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, mSearchParms.EmployeeKey);
                d.ShowDialog(this);
            } else {
                PrimaryKey docType = null;
                string docTypeStr = mConnMgr.GetServerValue("TestResultsDocTypeKey", null, false);
                if ((docTypeStr != null) && (docTypeStr.Length > 0)) {
                    docType = new PrimaryKey(docTypeStr, PrimaryKey.EOwner.eUnknown);
                }
                Documents d = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, mSearchParms.EmployeeKey, docType, PrimaryKey.EOwner.eTestSeries, mSearchParms.TestSeriesKey);
                d.SetDefReceiveable = true;
                d.ShowDialog(this);
            }
        }

        internal void DoNotePad() {
            if (mSearchParms == null) {
                return;
            }

            HQ.Sales.NotePad.GetNotePad(mConnMgr, mSearchParms.Owner, mSearchParms.OwnerKey, HQ.Sales.Notes.EPerms.eFullControl, true);
        }
    }
}
