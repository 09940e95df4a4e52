/*
 * Holds the nested record and tree-node types that the applicant progress form builds from query
 * rows. Requirement, license, skill, authorization, class, group, receivable and address records
 * each read one row. Sites, posts and vacancies become tree nodes, and applicants become list
 * items. An SVacancyAssign links one vacancy and one applicant, and the Add and Remove methods on
 * each side keep both back-links in step. Vacancy nodes recolor themselves when their assignments
 * change, while applicants recolor only when Update runs. Alternative-authorization rules carry
 * comparison components tagged with an owner type and a test code, and can insert or update
 * themselves.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Mail;

using HQ;

using HQ.ActionSys;
using HQ.Scheduling;

namespace HQ.HR
{
    public partial class AppProgress : System.Windows.Forms.Form
    {
        #region Structs

        /// <summary>
        /// A requirement attached to a site, post or vacancy, naming one owner record by type, key
        /// and display name.
        /// </summary>
        public class SReq
        {
            public PrimaryKey mOwnerKey;
            public PrimaryKey.EOwner mOwner;
            public string mName;
            public SReq(DataRow inRow)
            {
                // The five foreign-key checks run in this order and each one overwrites the
                // fields, so if several columns are set the last one wins: Criteria beats Groups,
                // which beats Skills, then Licenses, then Authorizations. If none is set, all
                // three fields keep their defaults.
                if (!inRow.IsNull("FK_Authorizations"))
                {
                    mOwnerKey = new PrimaryKey(inRow, "FK_Authorizations");
                    mOwner = PrimaryKey.EOwner.eAuthorization;
                    mName = inRow["AuthName"] as string;
                }
                if (!inRow.IsNull("FK_Licenses"))
                {
                    mOwnerKey = new PrimaryKey(inRow, "FK_Licenses");
                    mOwner = PrimaryKey.EOwner.eLicenseType;
                    mName = inRow["LicName"] as string;
                }
                if (!inRow.IsNull("FK_Skills"))
                {
                    mOwnerKey = new PrimaryKey(inRow, "FK_Skills");
                    mOwner = PrimaryKey.EOwner.eSkillType;
                    mName = inRow["SkillName"] as string;
                }
                if (!inRow.IsNull("FK_Groups"))
                {
                    mOwnerKey = new PrimaryKey(inRow, "FK_Groups");
                    mOwner = PrimaryKey.EOwner.eGroup;
                    mName = inRow["GroupName"] as string;
                }
                if (!inRow.IsNull("FK_Criteria"))
                {
                    mOwnerKey = new PrimaryKey(inRow, "FK_Criteria");
                    mOwner = PrimaryKey.EOwner.eCriteria;
                    mName = inRow["CriteriaName"] as string;
                }
            }
            /// <summary>
            /// Builds a requirement directly from its parts, without a row.
            /// </summary>
            public SReq(string inName, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
            {
                mOwner      = inOwner;
                mOwnerKey   = inOwnerKey;
                mName       = inName;
            }
        }
        /// <summary>
        /// One license held by an applicant: the row's own key, the license type it is an instance
        /// of, validity and optional expiry.
        /// </summary>
        private class SLicense
        {
            public PrimaryKey mLicKey;
            public PrimaryKey mLicTypeKey;
            public DateTime? mExp;
            public bool mValid;
            public string mName;
            public SLicense(DataRow inRow)
            {
                mLicKey     = new PrimaryKey(inRow);
                mLicTypeKey = new PrimaryKey(inRow, "FK_LicenseTypes");
                // False is passed to ExtractBool as the fallback value for the Valid column.
                mValid      = Query.ExtractBool(inRow, "Valid", false);
                mName       = inRow["Descr"] as string;
                // mExp stays null when the Exp column is null, so callers must test HasValue
                // before using it.
                if (!inRow.IsNull("Exp"))
                {
                    mExp = (System.DateTime)inRow["Exp"];
                }
            }
        }
        /// <summary>
        /// One skill held by an applicant, read the same way as SLicense but keyed to a skill type.
        /// </summary>
        private class SSkill
        {
            public PrimaryKey mSkillKey;
            public PrimaryKey mSkillTypeKey;
            public string mName;
            public bool mValid;
            public DateTime? mExp;
            public SSkill(DataRow inRow)
            {
                mSkillKey       = new PrimaryKey(inRow);
                mSkillTypeKey   = new PrimaryKey(inRow, "FK_SkillTypes");
                mValid          = Query.ExtractBool(inRow, "Valid", false);
                mName           = inRow["Descr"] as string;
                if (!inRow.IsNull("Exp"))
                {
                    mExp = (System.DateTime)inRow["Exp"];
                }
            }
        }
        /// <summary>
        /// One authorization held by an applicant, with its permission level.
        /// </summary>
        private class SAuth
        {
            public PrimaryKey mAuthKey;
            public PrimaryKey mAuthTypeKey;
            public Authorizations.EPermission mPerm;
            public SAuth(DataRow inRow)
            {
                mAuthKey        = new PrimaryKey(inRow);
                mAuthTypeKey    = new PrimaryKey(inRow, "FK_AuthTypes");
                // The Permission column is unboxed as a Byte before the enum cast, so a column of
                // any other stored type throws InvalidCastException here.
                mPerm           = (Authorizations.EPermission)((Byte)inRow["Permission"]);
            }
        }
        /// <summary>
        /// One class enrollment of an applicant, with its student status.
        /// </summary>
        private class SClass
        {
            public PrimaryKey mStudentKey;
            public PrimaryKey mClassTypeKey;
            public School.School.EStudentStatus mStatus;
            public SClass(DataRow inRow)
            {
                mStudentKey     = new PrimaryKey(inRow);
                mClassTypeKey   = new PrimaryKey(inRow, "FK_ClassTypes");
                // Status must arrive boxed as Int64 for this unboxing to succeed.
                mStatus         = (School.School.EStudentStatus)(Int64)inRow["Status"];
            }
        }
        /// <summary>
        /// One group membership: the membership row's key and the group it belongs to.
        /// </summary>
        private class SGroup
        {
            public PrimaryKey mGroupMemKey;
            public PrimaryKey mGroupKey;
            public SGroup(DataRow inRow)
            {
                mGroupMemKey = new PrimaryKey(inRow);
                mGroupKey = new PrimaryKey(inRow, "FK_Groups");
            }
        }
        /// <summary>
        /// One received item of an applicant, with an acceptance flag and an optional expiry
        /// moment.
        /// </summary>
        private class SReceivable
        {
            public PrimaryKey mReceivedKey;
            public PrimaryKey mReceivableKey;
            public DateTime? mExp;
            public bool mAcceptable;
            public SReceivable(DataRow inRow)
            {
                mReceivedKey        = new PrimaryKey(inRow);
                mReceivableKey      = new PrimaryKey(inRow, "FK_Receivables");
                mAcceptable         = Query.ExtractBool(inRow, "Acceptable", false);
                if (!inRow.IsNull("Exp"))
                {
                    mExp = (System.DateTime)inRow["Exp"];
                    // ExpTime is only applied when Exp is present, and it is added to that date.
                    // For example, a date at midnight plus an ExpTime of 17:30 gives 17:30 on that
                    // day. A time without a date is ignored.
                    if (!inRow.IsNull("ExpTime"))
                    {
                        mExp = mExp.Value.Add((System.TimeSpan)inRow["ExpTime"]);
                    }
                }
            }
        }
        /// <summary>
        /// One address with its description, zip code, option flags and optional GPS position.
        /// </summary>
        private class SAddr
        {
            public string mDescr;
            public string mZip;
            public Double mLat;
            public Double mLon;
            public AddressSup.EOptions mOptions;
            public SAddr(DataRow inRow)
            {
                mDescr      = inRow["Descr"] as string;
                mZip        = inRow["Zip"] as string;
                mOptions    = (AddressSup.EOptions)((int)inRow["Options"]);
                // A null latitude or longitude leaves the field at 0.0, so a missing coordinate
                // cannot be told apart from a real zero by value alone.
                if (!inRow.IsNull("GPS_Lat"))
                {
                    mLat = (Double)inRow["GPS_Lat"];
                }
                if (!inRow.IsNull("GPS_Lon"))
                {
                    mLon = (Double)inRow["GPS_Lon"];
                }
            }
        }

        /// <summary>
        /// Base type for one comparison inside an alternative-authorization rule. It stores the
        /// component key and the owner record being tested. Action exposes each subclass's own test
        /// enum as a plain int, so callers can read or set it without knowing the subclass.
        /// </summary>
        public abstract class SAltAuthComp
        {
            public abstract int Action { get; set; }
            public PrimaryKey mKey;
            public PrimaryKey.EOwner mOwner;
            public PrimaryKey mOwnerKey;

            protected SAltAuthComp(PrimaryKey inKey, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
            {
                mKey = inKey;
                mOwner = inOwner;
                mOwnerKey = inOwnerKey;
            }
        }
        public class SAltAuthComp_Auth : SAltAuthComp
        {
            /// <summary>
            /// Numbered 0 to 4 in declaration order, and these numbers are what Action returns and
            /// accepts.
            /// </summary>
            public enum ETest
            {
                eAllowIfExists,
                eAllowIfGranted,
                eAllowIfSuspended,
                eAllowIfDenied,
                eAllowIfExpired,
            };
            public ETest mTestCode;
            public SAltAuthComp_Auth(PrimaryKey inKey, ETest inTestCode, PrimaryKey inAuthKey)
                : base(inKey, PrimaryKey.EOwner.eAuthorization, inAuthKey)

            {
                mTestCode = inTestCode;
            }
            /// <summary>
            /// The enum casts do no range check, so the setter stores any int unchanged, even one
            /// with no named member.
            /// </summary>
            public override int Action
            {
                get
                {
                    return (int)mTestCode;
                }
                set
                {
                    mTestCode = (ETest)value;
                }
            }
        }
        public class SAltAuthComp_License : SAltAuthComp
        {
            /// <summary>
            /// Numbered 0 to 2; the skill component below uses the same three tests and the same
            /// numbers.
            /// </summary>
            public enum ETest
            {
                eAllowIfExists,
                eAllowIfValid,
                eAllowIfExpired,
            };
            public ETest mTestCode;
            public SAltAuthComp_License(PrimaryKey inKey, ETest inTestCode, PrimaryKey inLicenseKey)
                :   base(inKey, PrimaryKey.EOwner.eLicenseType, inLicenseKey)
            
            {
                mTestCode = inTestCode;
            }
            public override int Action
            {
                get 
                {
                    return (int)mTestCode;
                }
                set
                {
                    mTestCode = (ETest)value;
                }
            }
        }
        public class SAltAuthComp_Skill : SAltAuthComp
        {
            public enum ETest
            {
                eAllowIfExists,
                eAllowIfValid,
                eAllowIfExpired,
            };
            public ETest mTestCode;
            public SAltAuthComp_Skill(PrimaryKey inKey, ETest inTestCode, PrimaryKey inSkillKey)
                : base(inKey, PrimaryKey.EOwner.eSkillType, inSkillKey)
            
            {
                mTestCode = inTestCode;
            }
            public override int Action
            {
                get
                {
                    return (int)mTestCode;
                }
                set
                {
                    mTestCode = (ETest)value;
                }
            }
        }
        public class SAltAuthComp_Class : SAltAuthComp
        {
            /// <summary>
            /// Class tests check the applicant's outcome in a class type: 0 passed, 1 failed, 2
            /// dropped.
            /// </summary>
            public enum ETest
            {
                eAllowIfPassed,
                eAllowIfFailed,
                eAllowIfDropped,
            };
            public ETest mTestCode;
            public SAltAuthComp_Class(PrimaryKey inKey, ETest inTestCode, PrimaryKey inClassKey)
                : base(inKey, PrimaryKey.EOwner.eClassType, inClassKey)
            
            {
                mTestCode = inTestCode;
            }
            public override int Action
            {
                get
                {
                    return (int)mTestCode;
                }
                set
                {
                    mTestCode = (ETest)value;
                }
            }
        }
        public class SAltAuthComp_Fringe : SAltAuthComp
        {
            /// <summary>
            /// Values are grouped by data type in blocks. Bool, text and enum tests take 0 to 5,
            /// number tests 10 to 15, date tests 20 to 24, the document test 30 and group tests 40
            /// to 42. For example, Action returns 13 for eNumAllowIfGreaterThan.
            /// </summary>
            public enum ETest
            {
                //Bool
                eBoolAllowIfFalse,
                eBoolAllowIfTrue,
                //Text
                eTextAllowIfMinLength,
                eTextAllowIfMaxLength,
                //Enums
                eEnumAllowIfEqualTo,
                eEnumAllowIfNotEqualTo,
                //Numbers
                eNumAllowIfLessThan = 10,
                eNumAllowIfLessThanOrEqual,
                eNumAllowIfEqual,
                eNumAllowIfGreaterThan,
                eNumAllowIfGreaterThanOrEqual,
                eNumAllowIfNotEqual,
                //Dates
                eDateAllowIfBefore = 20,
                eDateAllowIfBeforeOrEqual,
                eDateAllowIfEqual,
                eDateAllowIfAfter,
                eDateAllowIfAfterOrEqual,
                //Docs
                eDocAllowIfExists = 30,
                //Groups
                eGrpAllowIfAllSet = 40,
                eGrpAllowIfAllNotSet,
                eGrpAllowIfNoneSet,

            };
            public ETest mTestCode;
            public SAltAuthComp_Fringe(PrimaryKey inKey, ETest inTestCode, PrimaryKey inFringeKey)
                : base(inKey, PrimaryKey.EOwner.eFringe, inFringeKey)
            
            {
                mTestCode = inTestCode;
            }
            public override int Action
            {
                get
                {
                    return (int)mTestCode;
                }
                set
                {
                    mTestCode = (ETest)value;
                }
            }
        }


        /// <summary>
        /// A named alternative-authorization rule: an action, the owner record it applies to, and
        /// the comparison components it uses.
        /// </summary>
        public class SAltAuth
        {
            public enum EAction
            {
                eCompare,
                eAllow,
                eDeny,
            }
            public PrimaryKey       mKey;
            public EAction          mAction;
            public string           mName;
            public PrimaryKey       mOwnerKey;
            public PrimaryKey.EOwner mOwner;
            public List<SAltAuthComp>   mComps;

            /// <summary>
            /// Turns an action into its display text; any value outside the three named members
            /// gives "&lt;unknown&gt;".
            /// </summary>
            static public string Action(EAction inAction)
            {
                switch (inAction)
                {
                    case EAction.eAllow:
                        return "Allow";
                    case EAction.eDeny:
                        return "Deny";
                    case EAction.eCompare:
                        return "Compare";
                    default:
                        return "<unknown>";
                }
            }
            /// <summary>
            /// A rule created in code has no key and defaults to Allow, so its first Save inserts a
            /// new row.
            /// </summary>
            public SAltAuth(string inName)
            {
                mName = inName;
                mAction = EAction.eAllow;
            }
            public SAltAuth(DataRow inRow)
            {
                mKey    = new PrimaryKey(inRow);
                mName   = inRow["Name"] as string;
                // Action is unboxed as a byte and Owner as an int, so those column types must
                // match.
                mAction = (EAction)((byte)inRow["Action"]);
                mOwner  = (PrimaryKey.EOwner)((int)inRow["Owner"]);
                mOwnerKey = new PrimaryKey(inRow, "OwnerKey");

            }
            /// <summary>
            /// The component list is created on first use, so mComps is null for a rule with no
            /// components.
            /// </summary>
            public void Add(SAltAuthComp inComp)
            {
                if (mComps == null)
                {
                    mComps  = new List<SAltAuthComp>();
                }
                mComps.Add(inComp);
            }

            /// <summary>
            /// Writes only the rule's own four columns; the component list is not saved here. A
            /// null key selects INSERT and any other key selects UPDATE, and both use the
            /// INSERT/UPDATE ... SET form with the same column list.
            /// </summary>
            public void Save(ConnMgr inConnMgr)
            {
                string sql = mKey == null ? "INSERT" : "UPDATE";
                sql += " hraltauths SET Name=@Name, Action=@Action, Owner=@Owner, OwnerKey=@OwnerKey";
                // The WHERE clause and its parameters are added only for an update, so an insert
                // touches a new row and never an existing one.
                if (mKey != null)
                {
                    sql += " WHERE " + PrimaryKey.WhereClause;
                }
                NonQuery nq = new NonQuery(inConnMgr, sql);
                if (mKey != null)
                {
                    mKey.AddWhereParms(nq);
                }
                nq.AddInputParameter("@Name",       mName);
                nq.AddInputParameter("@Action",     (int)mAction);
                nq.AddInputParameter("@Owner",      (int)mOwner);
                nq.AddInputParameter("@OwnerKey",   mOwnerKey);

                // Run's returned key replaces mKey, so after the first insert later calls to Save
                // update that same row.
                mKey = nq.Run(mKey);

                nq.Close();
            }
        }

        /// <summary>
        /// Tree node for a vacancy site, keyed by the row's SiteKey column and labelled with its
        /// site name. It carries the client, contract, requirements and addresses.
        /// </summary>
        private class SVacancySite : PKTreeNode
        {
            public string mPIN;
            public string mComment;
            public string mClient;
            public string mContract;
            public PrimaryKey mContractKey;
            public List<SReq> mReqs;
            public PrimaryKey mDivison;
            public List<SAddr> mAddrs;

            public SAddr mPrimaryAddr;

            public SVacancySite(DataRow inRow)
                : base(new PrimaryKey(inRow, "SiteKey"), inRow["SiteName"] as string)
            {
                mPIN        = inRow["SitePIN"] as string;
                mComment    = inRow["SiteComments"] as string;
                mClient     = inRow["ClientName"] as string;
                mContract   = inRow["ContractName"] as string;
                mContractKey = new PrimaryKey(inRow, "ContractKey");
                // Image 0 marks sites in the tree; posts use 1 and vacancies use 2 to 4.
                ImageIndex = 0;
                SelectedImageIndex = ImageIndex;
            }
            public void Add(SReq inReq)
            {
                if (mReqs == null)
                {
                    mReqs = new List<SReq>();
                }
                mReqs.Add(inReq);
            }
            /// <summary>
            /// Chooses the primary address as addresses arrive. An address flagged ePrimary always
            /// replaces the current choice. An unflagged address is taken only while nothing has
            /// been chosen yet. For example, adding A (unflagged), then B (flagged), then C
            /// (flagged) leaves C as primary. Adding only unflagged addresses keeps the first one.
            /// </summary>
            public void Add(SAddr inAddr)
            {
                if (mAddrs == null)
                {
                    mAddrs = new List<SAddr>();
                }
                mAddrs.Add(inAddr);
                if ((inAddr.mOptions & AddressSup.EOptions.ePrimary) != 0)
                {
                    mPrimaryAddr = inAddr;
                }
                else if (mPrimaryAddr == null)
                {
                    mPrimaryAddr = inAddr;
                }
            }
        }
        /// <summary>
        /// Tree node for a post, keyed by PostKey, with its location, comments and requirements.
        /// </summary>
        private class SVacancyPost : PKTreeNode
        {
            public string mPIN;
            public string mLocation;
            public string mComment;
            public List<SReq> mReqs;
            public PrimaryKey mDivison;
            public SVacancyPost(DataRow inRow)
                : base(new PrimaryKey(inRow, "PostKey"), inRow["PostName"] as string)
            {
                mPIN        = inRow["PostPIN"] as string;
                mComment    = inRow["PostComments"] as string;
                mLocation   = inRow["Location"] as string;
                ImageIndex = 1;
                SelectedImageIndex = ImageIndex;
            }
            public void Add(SReq inReq)
            {
                if (mReqs == null)
                {
                    mReqs = new List<SReq>();
                }
                mReqs.Add(inReq);
            }
        }

        /// <summary>
        /// Tree node for one vacancy, keyed by the row's own key. It holds the shift times, day of
        /// week and the applicants assigned to fill it.
        /// </summary>
        private class SVacancy : PKTreeNode
        {
            public PrimaryKey mSiteKey;
            public PrimaryKey mPostKey;
            public PrimaryKey mShiftKey;
            public PrimaryKey mAssignmentKey;
            public PrimaryKey mDivison;

            public DateTime mStartDate;
            public TimeSpan mStartTime;
            public DateTime? mEndDate;
            public TimeSpan mEndTime;

            public Double mHours;
            public string mUniform;
            public string mShiftComment;
            public string mComments;
            public Shift.EDOW mDOW;

            public List<SReq> mReqs;
            public List<SVacancyAssign> mAssigns;


            public SVacancy(DataRow inRow)
                : base(new PrimaryKey(inRow), inRow["ShiftName"] as string)
            {
                // The base constructor label is replaced here by "shift/assignment".
                // SApplicant.Update copies this text into an applicant's tooltip.
                Text            = string.Format("{0}/{1}", inRow["ShiftName"], inRow["AssignmentName"]);
                mSiteKey        = new PrimaryKey(inRow, "SiteKey");
                mPostKey        = new PrimaryKey(inRow, "PostKey");
                mShiftKey       = new PrimaryKey(inRow, "ShiftKey");
                mAssignmentKey  = new PrimaryKey(inRow, "AssignmentKey");
                mStartDate      = (DateTime)inRow["StartDate"];
                mStartTime      = (TimeSpan)inRow["StartTime"];
                // A null EndDate gives an open-ended vacancy with no end date.
                mEndDate        = inRow.IsNull("EndDate") ? new Nullable<System.DateTime>() : (DateTime)inRow["EndDate"];
                mEndTime        = (TimeSpan)inRow["EndTime"];
                mUniform        = inRow["Uniform"] as string;
                mShiftComment   = inRow["ShiftComments"] as string;
                mComments       = inRow["Comments"] as string;
                mDOW            = (Shift.EDOW)(int)inRow["DOW"];
                // Shift length in hours, wrapped past midnight. For example, 22:00 to 06:00 gives
                // -16, plus 24 is 8 hours. Equal start and end times give 0, not 24.
                mHours          = (mEndTime - mStartTime).TotalHours;
                if (mHours < 0)
                {
                    mHours += 24;
                }
                UpdateIcon();
            }
            /// <summary>
            /// Sets the icon by how soon the vacancy starts and the background by whether it is
            /// filled.
            /// </summary>
            public void UpdateIcon()
            {
                // Days until start, rounded up. A start today or earlier gives 0 or less and image
                // 3. One to six days gives image 2, for example tomorrow gives 1. Seven or more
                // gives image 4.
                int days = (int)Math.Ceiling((mStartDate - DateTime.Today).TotalDays);
                if (days <= 0)
                {
                    ImageIndex = 3;
                }
                else if (days < 7)
                {
                    ImageIndex = 2;
                }
                else
                {
                    ImageIndex = 4;
                }
                SelectedImageIndex = ImageIndex;
                // The node turns light green only when at least one assignment is not
                // disqualified; a list holding only disqualified assignments stays white.
                bool assigned = mAssigns != null && mAssigns.Count > 0;
                if (assigned)
                {
                    assigned = false;
                    foreach (var va in mAssigns)
                    {
                        if (!va.IsDisqualified)
                        {
                            assigned = true;
                            break;
                        }
                    }
                }
                if (assigned)
                {
                    BackColor = Color.LightGreen;
                }
                else
                {
                    BackColor = Color.White;
                }
            }
            /// <summary>
            /// Also sets the assignment's Vacancy back-link and refreshes the node colors. The list
            /// does not check for duplicates.
            /// </summary>
            public void Add(SVacancyAssign inVA)
            {
                if (mAssigns == null)
                {
                    mAssigns = new List<SVacancyAssign>();
                }
                mAssigns.Add(inVA);
                inVA.Vacancy = this;
                UpdateIcon();
            }
            /// <summary>
            /// Does nothing if no assignment was ever added. Otherwise it clears the back-link
            /// whether or not the item was in the list, then refreshes.
            /// </summary>
            public void Remove(SVacancyAssign inVA)
            {
                if (mAssigns != null)
                {
                    mAssigns.Remove(inVA);
                    inVA.Vacancy = null;
                    UpdateIcon();
                }
            }
            public void Add(SReq inReq)
            {
                if (mReqs == null)
                {
                    mReqs = new List<SReq>();
                }
                mReqs.Add(inReq);
            }
        }

        /// <summary>
        /// List item for one applicant, holding personal details, computed age, and the records
        /// loaded for them. Each list is null until its first Add.
        /// </summary>
        private class SApplicant : PKListItem
        {
            public string mFName;
            public string mMName;
            public string mLName;
            public string mSName;
            public string mSSN;
            public string mComments;
            public string mLastNote;

            public DateTime? mDOB;
            public Decimal mAge;
            public DateTime mAppDate;
            public Employee.EStatus mStatus;

            public PrimaryKey   mDivision;

            public List<SLicense> mLicenses;
            public List<SSkill> mSkills;
            public List<SAuth> mAuths;
            public List<EmpFringe> mFringes;
            public List<SClass> mClasses;
            public List<SGroup> mGroups;
            public List<SReceivable> mReceivables;
            public List<SVacancyAssign>    mAssigns;
            public List<SAddr> mAddrs;

            public List<PrimaryKey> mDivs;

            public SApplicant(DataRow inRow)
                : base(inRow)
            {
                mFName      = inRow["FirstName"] as string;
                mMName      = inRow["MiddleName"] as string;
                mLName      = inRow["LastName"] as string;
                mSName      = inRow["Suffix"] as string;
                mStatus     = (Employee.EStatus)(Int64)inRow["Status"];
                mSSN        = inRow["SSN"] as string;
                mComments   = inRow["Comments"] as string;
                mLastNote   = inRow["LastNote"] as string;
                if (!inRow.IsNull("DOB"))
                {
                    mDOB = (DateTime)inRow["DOB"];
                }
                if (!inRow.IsNull("AppDate"))
                {
                    // When AppDate is null, mAppDate keeps default(DateTime), which is
                    // DateTime.MinValue.
                    mAppDate    = (DateTime)inRow["AppDate"];
                }
                mDivision   = new PrimaryKey(inRow, "FK_Divisions");
                // Age is a fractional number of years, built from this year's birthday. For
                // example, someone born 30 years before this year whose birthday was 73 days ago
                // gets 30 + 73/365.25, about 30.2. If the birthday is 73 days ahead, they get
                // about 29.8. With no DOB, mAge stays 0.
                if (mDOB != null)
                {
                    DateTime dob = mDOB.Value;
                    DateTime bday;
                    try
                    {
                        bday = new DateTime(DateTime.Today.Year, dob.Month, dob.Day);
                    }
                    catch
                    {
                        bday = new DateTime(DateTime.Today.Year, dob.Month, dob.Day - 1);
                    }
                    Decimal age = (decimal)(bday.Year - dob.Year);

                    if (bday < DateTime.Today)
                    {
                        age += (decimal)((DateTime.Today - bday).TotalDays / 365.25);
                    }
                    if (bday > DateTime.Today)
                    {
                        age -= (decimal)((bday - DateTime.Today).TotalDays / 365.25);
                    }
                    mAge = age;
                }
            }
            /// <summary>
            /// Sets the applicant's tooltip and background for the vacancy vac, which may be null.
            /// The tooltip lists the vacancy text of every assignment that is not disqualified.
            /// </summary>
            public void Update(SVacancy vac)
            {
                string assigns = "Not currently assigned";
                bool assigned = false;
                if (mAssigns != null && mAssigns.Count > 0)
                {
                    int requests = 0;
                    SVacancyAssign curVA = null;
                    bool first = true;
                    assigns = "Currently assigned to ";
                    // A single pass does three jobs: it finds the assignment for vac (even a
                    // disqualified one), tracks the highest HireRequests among the assignments
                    // that are not disqualified, and builds the comma-separated list. Null entries
                    // are skipped.
                    foreach (SVacancyAssign va in mAssigns)
                    {
                        if (va != null)
                        {
                            if (vac != null && vac == va.Vacancy)
                            {
                                curVA = va;
                            }
                            if (!va.IsDisqualified)
                            {
                                if (va.HireRequests > requests)
                                {
                                    requests = va.HireRequests;
                                }
                                if (!first)
                                {
                                    assigns += ", ";
                                }
                                else
                                {
                                    first = false;
                                }
                                if (va.Vacancy != null)
                                {
                                    assigns += va.Vacancy.Text;
                                }
                            }
                        }
                    }
                    assigned = true;
                    // An assignment to vac itself sets the color: gray if disqualified, otherwise
                    // light green, green, or dark green for 0, 1, or 2 or more hire requests.
                    if (curVA != null)
                    {
                        if (curVA.IsDisqualified)
                        {
                            BackColor = Color.Gray;
                        }
                        else
                        {
                            switch (curVA.HireRequests)
                            {
                                case 0:
                                    BackColor = Color.LightGreen;
                                    break;
                                case 1:
                                    BackColor = Color.Green;
                                    break;
                                case 2:
                                    BackColor = Color.DarkGreen;
                                    break;
                                default:
                                    BackColor = Color.DarkGreen;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // With no assignment to vac, the color shows the highest hire-request
                        // count across the other assignments. For example, counts 1 and 3 give a
                        // maximum of 3, which shows orange. A maximum of 0 shows white, 1 light
                        // yellow and 2 yellow.
                        switch (requests)
                        {
                            case 0:
                                BackColor = Color.White;
                                break;
                            case 1:
                                BackColor = Color.LightYellow;
                                break;
                            case 2:
                                BackColor = Color.Yellow;
                                break;
                            case 3:
                                BackColor = Color.Orange;
                                break;
                            default:
                                BackColor = Color.Orange;
                                break;
                        }
                    }
                }
                if (!assigned)
                {
                    BackColor = Color.White;
                }
                ToolTipText = assigns;
            }
            public override void UpdateItems()
            {
                base.UpdateItems();
            }
            /// <summary>
            /// Also sets the assignment's Applicant back-link. Unlike Remove, this does not call
            /// Update, so the color and tooltip stay as they were until Update runs.
            /// </summary>
            public void Add(SVacancyAssign inVA)
            {
                if (mAssigns == null)
                {
                    mAssigns = new List<SVacancyAssign>();
                }
                mAssigns.Add(inVA);
                inVA.Applicant = this;
            }
            /// <summary>
            /// After removal, Update(null) recolors the applicant by its highest remaining
            /// hire-request count instead of for a particular vacancy.
            /// </summary>
            public void Remove(SVacancyAssign inVA)
            {
                if (mAssigns != null)
                {
                    mAssigns.Remove(inVA);
                    inVA.Applicant = null;
                    Update(null);
                }
            }
            public void Add(SLicense inItem)
            {
                if (mLicenses == null)
                {
                    mLicenses = new List<SLicense>();
                }
                mLicenses.Add(inItem);
            }
            public void Add(SSkill inItem)
            {
                if (mSkills == null)
                {
                    mSkills = new List<SSkill>();
                }
                mSkills.Add(inItem);
            }
            public void Add(SAuth inItem)
            {
                if (mAuths == null)
                {
                    mAuths = new List<SAuth>();
                }
                mAuths.Add(inItem);
            }
            public void Add(SClass inItem)
            {
                if (mClasses == null)
                {
                    mClasses = new List<SClass>();
                }
                mClasses.Add(inItem);
            }
            public void Add(SGroup inItem)
            {
                if (mGroups == null)
                {
                    mGroups = new List<SGroup>();
                }
                mGroups.Add(inItem);
            }
            public void Add(SReceivable inItem)
            {
                if (mReceivables == null)
                {
                    mReceivables = new List<SReceivable>();
                }
                mReceivables.Add(inItem);
            }
            public void Add(SAddr inAddr)
            {
                if (mAddrs == null)
                {
                    mAddrs = new List<SAddr>();
                }
                mAddrs.Add(inAddr);
            }
            public void AddDiv(PrimaryKey inDivKey)
            {
                if (mDivs == null)
                {
                    mDivs = new List<PrimaryKey>();
                }
                mDivs.Add(inDivKey);
            }
        }
        /// <summary>
        /// One link between a vacancy and an applicant. The Vacancy and Applicant properties are
        /// set and cleared by the Add and Remove methods on SVacancy and SApplicant.
        /// </summary>
        private class SVacancyAssign
        {
            public PrimaryKey           Key { get; set; }
            public PrimaryKey           VacancyKey { get; set; }
            public PrimaryKey           EmployeeKey { get; set; }
            public SVacancy             Vacancy { get; set; }
            public SApplicant           Applicant { get; set; }
            public int                  HireRequests { get; set; }
            public bool                 IsDisqualified { get; set; }
            public SVacancyAssign()
            {
                
            }
        }

        #endregion

        #region Opts
        /// <summary>
        /// Categories of option columns; one common group and seven record types.
        /// </summary>
        private enum EOptType
        {
            eCommon,
            eLicense,
            eFringe,
            eSkill,
            eAuth,
            eGroup,
            eAcademy,
            eReceivable,
        }
        /// <summary>
        /// Common option references use 0 to 6 and -1 for unknown. The per-category references
        /// start at 100 and follow the same order as EOptType's members after eCommon.
        /// </summary>
        private enum EOptRef_Common
        {
            eUnknown            = -1,
            eAge                = 0,
            eDOB                = 1,
            eDistance           = 2,
            eZip                = 3,
            eAppDate            = 4,
            eLastNote           = 5,
            eAssignedHours      = 6,
            eLicense            = 100,
            eFringe             = 101,
            eSkill              = 102,
            eAuth               = 103,
            eGroup              = 104,
            eAcademy            = 105,
            eReceivable         = 106,
        }

        #endregion

        /// <summary>
        /// Ties a group's name and two keys to the tab page and panel that show it.
        /// </summary>
        private class GroupTabMap
        {
            public string Name { get; set; }
            public PrimaryKey GroupKey { get; set; }
            public PrimaryKey HRGroupKey { get; set; }
            public TabPage TabPage { get; set; }
            public GroupPanel GroupPanel { get; set; }
        }
    }
}
