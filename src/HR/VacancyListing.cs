/*
 * Lists the scheduling vacancies that the current user is permitted to view, along with the
 * employees attached to each one, and lets the user edit or delete a vacancy that has no
 * attachments. Loading runs in three steps: the user's permissions, then every vacancy-employee
 * row, then the vacancy rows joined up through assignment, shift, post, site, contract and client.
 * Each vacancy row is checked against the permissions; kept rows become list items and gather
 * their attachment records, each of which links back to its vacancy and to an applicant object. An
 * accepted edit reloads the list, a delete removes one item, and closing reports OK only after an
 * accepted edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.HR {
    public partial class VacancyListing:Form {
        private ConnMgr mConnMgr;
        /// <summary>
        /// Holds Scheduling.Permission objects; LoadVacancies casts each element to that type, so
        /// nothing else may be stored here.
        /// </summary>
        private ArrayList mPerms;

        /// <summary>
        /// Loaded once, in the constructor; later reloads of the list reuse these same objects and
        /// reattach them to the newly built vacancy items.
        /// </summary>
        private List <SVacancyAssign> mVacancyAssigns;

        public VacancyListing(ConnMgr inConnMgr) {
            InitializeComponent();
            mConnMgr = inConnMgr;
            LoadData();
        }
        /// <summary>
        /// The order matters: LoadVacancies filters on mPerms and attaches entries from
        /// mVacancyAssigns, so both must be filled before it runs.
        /// </summary>
        private void LoadData() {
            LoadPerms();
            LoadVacancyAssigns();
            LoadVacancies();
        }

        private void LoadPerms() {
            mPerms = Scheduling.Permission.LoadPermsForCurrentUser(mConnMgr, Scheduling.Permission.EPermissions.eView);
        }
        private void LoadVacancyAssigns() {
            mVacancyAssigns = new List <SVacancyAssign>();
            // The inner join drops any attachment whose employee row is missing, so only
            // attachments with a known employee appear.
            string SQL = "SELECT hrvacancies.PK_Index, FK_SchVacancies, FK_Employees, HireReqs, Disqualify,"
                         + "FirstName, LastName, MiddleName, Suffix, DOB, AppDate, employees.Status, employees.FK_Divisions "
                         + "FROM hrvacancies "
                         + "INNER JOIN employees ON hrvacancies.FK_Employees=employees.PK_Index";
            Query Q = new Query(mConnMgr, SQL, "hrvacancies", false);
            DataTable tVA = Q.Run();
            Q.Close();
            foreach (DataRow R in tVA.Rows) {
                SVacancyAssign VA = new SVacancyAssign();
                VA.Key = new PrimaryKey(R, PrimaryKey.EOwner.eUnknown);
                VA.EmployeeKey = new PrimaryKey(R, "FK_Employees", PrimaryKey.EOwner.eUnknown);
                VA.VacancyKey  = new PrimaryKey(R, "FK_SchVacancies", PrimaryKey.EOwner.eUnknown);
                // This cast only succeeds if the column comes back as a boxed int; a null or wider
                // type would throw.
                VA.HireRequests = (int) R["HireReqs"];
                VA.IsDisqualified = Query.ExtractBool(R, "Disqualify", false);
                mVacancyAssigns.Add(VA);

                // A new applicant is built for every row, so an employee attached to two vacancies
                // gets two separate applicant objects, each holding one attachment. The attachment
                // is the only object that keeps a reference to it.
                SApplicant Appl = new SApplicant(R);
                Appl.Add(VA);
            }
        }
        private void LoadVacancies() {
            // Clears the list because this method also runs after each accepted edit, rebuilding
            // every item from a fresh query.
            lv_Vacancies.Items.Clear();

            // Ohh, lovely.
            string SQL = "SELECT sch_vacancies.*,"
                         + "sch_assignments.PK_Index AS AssignmentKey, sch_assignments.Name AS AssignmentName,"
                         + "sch_shifts.PK_Index AS ShiftKey, sch_shifts.Name AS ShiftName, sch_shifts.Comment AS ShiftComments,"
                         + "sch_shifts.StartTime, sch_shifts.EndTime, sch_shifts.Uniform,"
                         + "posts.PK_Index AS PostKey, posts.Name AS PostName, posts.PIN AS PostPIN, posts.Comments AS PostComments,"
                         +  "posts.Location,"
                         + "sites.PK_Index AS SiteKey, sites.Name AS SiteName, sites.PIN AS SitePIN, sites.Comments AS SiteComments, "
                         + "sites.FK_Divisions AS SiteDiv,"
                         + "contracts.PK_Index AS ContractKey, contracts.Name AS ContractName, contracts.FK_Divisions AS ContractDiv,"
                         + "clients.PK_Index AS ClientKey, clients.Name AS ClientName, clients.FK_Divisions AS ClientDiv "
                         + "FROM sch_vacancies "
                         + "LEFT JOIN sch_assignments ON sch_vacancies.FK_Assignments=sch_assignments.PK_Index "
                         + "LEFT JOIN sch_shifts ON sch_assignments.FK_Shifts=sch_shifts.PK_Index "
                         + "LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index "
                         + "LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index "
                         + "LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "
                         + "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index";
            // LEFT JOINs keep every vacancy row even when a link in the chain is missing. In that
            // case the columns for that link and those beyond it come back null.
            Query Q = new Query(mConnMgr, SQL, "sch_vacancies", false);
            DataTable tShift=Q.Run();
            Q.Close();
            foreach (DataRow R in tShift.Rows) {
                SVacancy vac = new SVacancy(R);
                // This is a bit of a pain in case one of the links in the chain is missing.
                PrimaryKey ChainDiv;
                // The division is taken from the nearest link that has one: site first, then
                // contract, then client. If both site and contract are null, the client column is
                // used even when it is null too.
                if (!R.IsNull("SiteDiv")) {
                    ChainDiv=new PrimaryKey(R, "SiteDiv", PrimaryKey.EOwner.eUnknown);
                } else if (!R.IsNull("ContractDiv")) {
                    ChainDiv=new PrimaryKey(R, "ContractDiv", PrimaryKey.EOwner.eUnknown);
                } else {
                    ChainDiv=new PrimaryKey(R, "ClientDiv", PrimaryKey.EOwner.eUnknown);
                }
                vac.mDivison = ChainDiv;

                // The idea here is to only show vacancies that the logged-in user has permissions for.
                bool Match = false;
                // A vacancy is shown as soon as any permission carrying the view bit matches it. A
                // permission matches if it covers all divisions, or if it names the vacancy's
                // post, site, contract or client, or if its division equals the derived chain
                // division.
                foreach (Scheduling.Permission Perm in mPerms) {
                    if ((Perm.Perms & Scheduling.Permission.EPermissions.eView) != 0) {
                        if (Perm.AllDivisions) {
                            Match = true;
                            break;
                        } else if (Perm.Post != null && Perm.Post == vac.mPostKey) {
                            Match = true;
                            break;
                        } else if (Perm.Site != null && Perm.Site == vac.mSiteKey) {
                            Match = true;
                            break;
                        } else if (Perm.Contract != null && !R.IsNull("ContractKey") && Perm.Contract == (long) R["ContractKey"]) {
                            Match = true;
                            break;
                        } else if (Perm.Client != null && !R.IsNull("ClientKey") && Perm.Client == (long) R["ClientKey"]) {
                            Match = true;
                            break;
                        } else if (Perm.Division == ChainDiv) {
                            Match = true;
                            break;
                        }
                    }
                }

                if (Match) {
                    lv_Vacancies.Items.Add(vac);

                    // Every loaded attachment is scanned for each shown vacancy. Add also repoints
                    // the attachment's Vacancy to this new item, replacing any item from an
                    // earlier load.
                    foreach (SVacancyAssign VA in mVacancyAssigns) {
                        if (VA.VacancyKey != vac.Key) {
                            continue;
                        }
                        vac.Add(VA);
                    }

                    // Runs after attachments are added, so the names column and the background
                    // colour reflect them.
                    vac.UpdateItems();
                }
            }
        }

        private void b_Delete_Click(object sender, EventArgs e) {
            DoDelete();
        }
        private void DoDelete() {
            if (lv_Vacancies.SelectedItems.Count==0) {
                return;
            }
            SVacancy vac = (SVacancy) lv_Vacancies.SelectedItems[0];
            // Any attachment blocks deletion, including a disqualified one, since only the count
            // is checked.
            if (vac.mAssigns != null && vac.mAssigns.Count > 0) {
                MessageBox.Show(this, "This vacancy already has assignments.  Please contact HR immediately to make changes to this vacancy.", "Cannot Delete Vacancy", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (MessageBox.Show(this, "Are you sure that you want to delete this vacancy?", "Delete Vacancy?", MessageBoxButtons.YesNo, MessageBoxIcon.Question)==DialogResult.No) {
                return;
            }
            // The key supplies its own WHERE parameters, so the statement targets just the
            // selected vacancy's row.
            string SQL="DELETE FROM sch_vacancies WHERE "+PrimaryKey.WhereClause;
            NonQuery NQ=new NonQuery(mConnMgr, SQL);
            vac.Key.AddWhereParms(NQ);
            NQ.Run();
            NQ.Close();

            // The item is removed locally rather than reloaded. Attachments are never deleted
            // here, because deletion is refused whenever the vacancy has any.
            lv_Vacancies.Items.Remove(vac);
        }

        private void b_Edit_Click(object sender, EventArgs e) {
            DoEdit();
        }
        private void lv_Vacancies_DoubleClick(object sender, EventArgs e) {
            DoEdit();
        }
        private void DoEdit() {
            if (lv_Vacancies.SelectedItems.Count==0) {
                return;
            }
            SVacancy vac = (SVacancy) lv_Vacancies.SelectedItems[0];
            if (vac.mAssigns != null && vac.mAssigns.Count > 0) {
                MessageBox.Show(this, "This vacancy already has assignments.  Please contact HR immediately to make changes to this vacancy.", "Cannot Edit Vacancy", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The dialog receives only the key, and closing it with Cancel leaves the list
            // unchanged.
            AddVacancy AV=new AddVacancy(mConnMgr, vac.Key);
            if (AV.ShowDialog(this)==DialogResult.Cancel) {
                return;
            }
            // Records that at least one edit was accepted, so the Close button can report OK to
            // the caller.
            mReturnOK = true;
            LoadVacancies();   // Easier this way
        }
        #region SVacancy
        /// <summary>
        /// List row for one vacancy. It carries the display fields from the joined query and the
        /// attachments added by LoadVacancies.
        /// </summary>
        private class SVacancy:PKListItem {
            public PrimaryKey mSiteKey;
            public string mSiteName;
            public PrimaryKey mPostKey;
            public string mPostName;
            public PrimaryKey mShiftKey;
            public string mShiftName;
            public PrimaryKey mAssignmentKey;
            public string mAssignmentName;
            public PrimaryKey mDivison;

            public DateTime mStartDate;
            public TimeSpan mStartTime;
            public DateTime? mEndDate;
            public TimeSpan mEndTime;
            public double mHours;
            public string mUniform;
            public string mShiftComment;
            public string mComments;
            public Shift.EDOW mDOW;
            public List <SVacancyAssign> mAssigns;

            /// <summary>
            /// The base item gets the vacancy's own key and uses the shift name as its text.
            /// Applicant tooltips read that text when they list assignments.
            /// </summary>
            public SVacancy(DataRow inRow):base(new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown), inRow["ShiftName"] as string) {
                mSiteKey = new PrimaryKey(inRow, "SiteKey", PrimaryKey.EOwner.eUnknown);
                mSiteName = inRow["SiteName"] as string;
                mPostKey = new PrimaryKey(inRow, "PostKey", PrimaryKey.EOwner.eUnknown);
                mPostName = inRow["PostName"] as string;
                mShiftKey = new PrimaryKey(inRow, "ShiftKey", PrimaryKey.EOwner.eUnknown);
                mShiftName = inRow["ShiftName"] as string;
                mAssignmentKey = new PrimaryKey(inRow, "AssignmentKey", PrimaryKey.EOwner.eUnknown);
                mAssignmentName = inRow["AssignmentName"] as string;

                mStartDate = (DateTime) inRow["StartDate"];
                mStartTime = (TimeSpan) inRow["StartTime"];
                // The end date is nullable; a null shows as an empty cell in the end-date column.
                mEndDate = inRow.IsNull("EndDate") ? null : (DateTime?) inRow["EndDate"];
                mEndTime = (TimeSpan) inRow["EndTime"];
                mUniform = inRow["Uniform"] as string;
                mShiftComment = inRow["ShiftComments"] as string;
                mComments = inRow["Comments"] as string;
                mDOW=(Shift.EDOW)(int) inRow["DOW"];

                // Handles shifts that cross midnight: a start of 22:00 and an end of 06:00 give
                // -16 hours, and adding 24 yields 8.
                mHours = (mEndTime - mStartTime).TotalHours;
                if (mHours < 0) {
                    mHours += 24;
                }
            }
            public override void UpdateItems() {
                // Joins the names of all attachments as "First Last", separated by commas, with
                // disqualified ones included. The text stays empty when there are none.
                string Approvals = "";
                if (mAssigns != null) {
                    bool First = true;
                    foreach (SVacancyAssign VA in mAssigns) {
                        if (First) {
                            First = false;
                        } else {
                            Approvals += ", ";
                        }
                        Approvals += $"{VA.Applicant.mFName} {VA.Applicant.mLName}";
                    }
                }

                // The empty first entry fills the icon column, which displays only the image.
                string[] Items = new string[] { "", mSiteName, mPostName, mShiftName, mAssignmentName, Shift.DOWString(mDOW), mStartDate.ToShortDateString(), mEndDate == null ? "" : mEndDate.Value.ToShortDateString(), Approvals };
                SetItems(Items);
                UpdateIcon();
            }
            public void UpdateIcon() {
                // Rounds up the days until the start date, so a start later today or earlier gives
                // 0 or less and index 3. A start tomorrow gives 1, so any value from 1 to 6
                // selects index 2, and 7 or more selects index 4.
                int DaysFromStart=(int) Math.Ceiling((mStartDate - DateTime.Today).TotalDays);
                if (DaysFromStart<=0) {
                    ImageIndex=3;
                } else if (DaysFromStart<7) {
                    ImageIndex=2;
                } else {
                    ImageIndex=4;
                }
                // The row turns light green only if at least one attachment is not disqualified.
                // An empty list or an all-disqualified list leaves it white.
                bool LiveAssign=mAssigns != null && mAssigns.Count > 0;
                if (LiveAssign) {
                    LiveAssign = false;
                    foreach (SVacancyAssign VA in mAssigns) {
                        if (!VA.IsDisqualified) {
                            LiveAssign = true;
                            break;
                        }
                    }
                }
                if (LiveAssign) {
                    BackColor=Color.LightGreen;
                } else {
                    BackColor=Color.White;
                }
            }
            /// <summary>
            /// Creates the list on first use and keeps both sides of the link consistent by setting
            /// the attachment's Vacancy.
            /// </summary>
            public void Add(SVacancyAssign inVA) {
                if (mAssigns==null) {
                    mAssigns=new List<SVacancyAssign>();
                }
                mAssigns.Add(inVA);
                inVA.Vacancy = this;
            }
            /// <summary>
            /// Does nothing if no attachment was ever added; otherwise it drops the attachment and
            /// clears its back-reference.
            /// </summary>
            public void Remove(SVacancyAssign inVA) {
                if (mAssigns==null) {
                    return;
                }
                mAssigns.Remove(inVA);
                inVA.Vacancy = null;
            }
            
        }
        #endregion

        /// <summary>
        /// An employee attached to a vacancy, built from an hrvacancies row joined to its employee
        /// row.
        /// </summary>
        private class SApplicant:PKListItem {
            public string mFName;
            public string mMName;
            public string mLName;
            public string mSName;
            public DateTime mDOB;
            public decimal mAge;
            public DateTime mAppDate;
            public Employee.EStatus mStatus;
            public PrimaryKey mDivision;
            public List <SVacancyAssign> mAssigns;

            public SApplicant(DataRow inRow):base(inRow) {
                mFName = inRow["FirstName"] as string;
                mMName = inRow["MiddleName"] as string;
                mLName = inRow["LastName"] as string;
                mSName = inRow["Suffix"] as string;
                // The status column is unboxed as long before narrowing to int; a direct int cast
                // would throw on a boxed long.
                mStatus=(Employee.EStatus) (int) (long) inRow["Status"];
                if (!inRow.IsNull("DOB")) {
                    mDOB = (DateTime) inRow["DOB"];
                }
                if (!inRow.IsNull("AppDate")) {
                    mAppDate = (DateTime) inRow["AppDate"];
                }
                mDivision = new PrimaryKey(inRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown);

                DateTime DOB=mDOB;
                DateTime Today=DateTime.Today;
                DateTime BirthdayThisYear;
                // Building the date fails for a 29 February birthday in a non-leap year, so that
                // case falls back to the 28th.
                try {
                    BirthdayThisYear = new DateTime(Today.Year, DOB.Month, DOB.Day);
                } catch {
                    // Leap-year/fixed-anniversary issue.
                    BirthdayThisYear = new DateTime(Today.Year, DOB.Month, DOB.Day - 1);
                }

                // Gives a fractional age. Someone born in year Y-34 whose birthday falls 30 days
                // after today in year Y gets 34 - 30/365.25, about 33.92. If the birthday was 30
                // days ago, the result is about 34.08.
                decimal AgeYears=(decimal)(BirthdayThisYear.Year - DOB.Year);
                if (BirthdayThisYear<Today) {
                    AgeYears+=(decimal) ((Today-BirthdayThisYear).TotalDays/365.25);
                }
                if (BirthdayThisYear>Today) {
                    AgeYears-=(decimal) ((BirthdayThisYear-Today).TotalDays/365.25);
                }
                mAge=AgeYears;
            }

            /// <summary>
            /// Sets colour and tooltip from the attachments. If vac is given and one attachment
            /// points to it, the hire-request count or disqualification of that attachment decides
            /// the green or gray shade. Otherwise the highest request count among all attachments
            /// picks yellow or orange, and white means none.
            /// </summary>
            public void Update(SVacancy vac) {
                string ToolTip="Not currently assigned";
                bool Match=false;

                if (mAssigns != null && mAssigns.Count > 0) {
                    int MaxRequest=0;
                    SVacancyAssign MatchVA=null;

                    // With a null vac the loop is skipped, so the tooltip stays "Not currently
                    // assigned" and the maximum stays 0. Any remaining attachments then give light
                    // yellow.
                    if (vac!=null) {
                        bool First=true;
                        ToolTip="Currently assigned to ";
                        foreach (SVacancyAssign VA in mAssigns) {
                            if (VA.HireRequests>MaxRequest) {
                                MaxRequest=VA.HireRequests;
                            }
                            if (VA.Vacancy==vac) {
                                MatchVA=VA;
                            }
                            if (First) {
                                First=false;
                            } else {
                                ToolTip+=", ";
                            }
                            ToolTip+=VA.Vacancy.Text;
                        }
                    }
                    Match=true;

                    if (MatchVA != null ) {
                        if (MatchVA.IsDisqualified) {
                            BackColor=Color.Gray;
                        } else switch (MatchVA.HireRequests) {
                            case 0:
                                BackColor=Color.LightGreen;
                                break;
                            case 1:
                                BackColor=Color.Green;
                                break;
                            case 2:
                                BackColor=Color.DarkGreen;
                                break;
                            default:
                                BackColor=Color.DarkGreen;
                                break;
                        }
                    } else switch (MaxRequest) {
                        case 0:
                            BackColor=Color.LightYellow;
                            break;
                        case 1:
                            BackColor=Color.Yellow;
                            break;
                        case 2:
                            BackColor=Color.Orange;
                            break;
                        default:
                            BackColor=Color.Orange;
                            break;
                    }
                }
                if (!Match) {
                    BackColor=Color.White;
                }
                ToolTipText=ToolTip;
            }
            public void Add(SVacancyAssign inVA) {
                if (mAssigns==null) {
                    mAssigns=new List<SVacancyAssign>();
                }
                mAssigns.Add(inVA);
                inVA.Applicant = this;
            }
            public void Remove(SVacancyAssign inVA) {
                if (mAssigns==null) {
                    return;
                }
                mAssigns.Remove(inVA);
                inVA.Applicant = null;
                // Refreshes with no vacancy, so colour depends only on whether attachments remain:
                // light yellow if so, white if not.
                Update(null);
            }
        }

        /// <summary>
        /// One hrvacancies row, linking a vacancy key to an employee key. It carries the
        /// hire-request count and the disqualification flag, plus references to the in-memory
        /// vacancy and applicant objects.
        /// </summary>
        private class SVacancyAssign {
            public PrimaryKey Key { get; set; }
            public PrimaryKey VacancyKey { get; set; }
            public PrimaryKey EmployeeKey { get; set; }
            public SVacancy Vacancy { get; set; }
            public SApplicant Applicant { get; set; }
            public int HireRequests { get; set; }
            public bool IsDisqualified { get; set; }
            public SVacancyAssign() {
            }
        }

        /// <summary>
        /// Starts false and is set only by DoEdit after an accepted edit. A delete does not set it.
        /// </summary>
        private bool mReturnOK;

        private void b_Close_Click(object sender, EventArgs e) {
            // The dialog result is OK only if an edit was accepted; otherwise it is Cancel, the
            // same result as the designer's cancel button.
            DialogResult = mReturnOK ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

    }
}
