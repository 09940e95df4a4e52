/*
 * Represents a scheduling post that belongs to a Site and is built from one row of the posts
 * query. The static LoadAll methods each run one query covering many posts. The matching instance
 * or static Load methods then pick out the rows for one post or site, so the table must be loaded
 * first. The effective start and end dates combine the post's own dates with the dates of its
 * site's contract. Lock periods are kept in a list that LoadLocks fills from the database and that
 * Lock and Unlock change, both in memory and in sch_postlock.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using HQ.Scheduling;

namespace HQ
{
    public class Post : SchedulingElement
    {
        // Names in the posts table
        public const string TableName = "posts";
        public const string cFK_Sites = "FK_Sites";
        public const string cName = "Name";
        public const string cPIN = "PIN";

        /// <summary>
        /// Stays null until LoadLocks finds a matching row or Lock is called; GetLockStatus treats
        /// null as having no lock periods.
        /// </summary>
        List<LockStatus> mLocks = null;
        string mPIN;
        EOptions mOptions;
        string mLocation;
        string mComments;
        DateTime mStartDate;
        TimeSpan mStartTime;
        /// <summary>
        /// True when the row's EndDate is not null; mEndDate and mEndTime are only read when this
        /// is set.
        /// </summary>
        bool mHasEndDate;
        DateTime mEndDate;
        TimeSpan mEndTime;

        /// <summary>
        /// Filled from the contract columns that LoadAllPosts aliases as ContractStartDate and
        /// ContractEndDate; null when the row has no contract date.
        /// </summary>
        DateTime? mContractStart;
        DateTime? mContractEnd;

        public enum EStatus
        {
            eUnlocked,
            eLocked
        }
        /// <summary>
        /// One lock period covering StartDate up to, but not including, EndDate, as GetLockStatus
        /// tests it.
        /// </summary>
        protected class LockStatus
        {
            public EStatus Status { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public PrimaryKey MasterLock { get; set; }
            public PrimaryKey PostLock { get; set; }
            public string LockingUser { get; set; }
        }

        /// <summary>
        /// Values can be combined; for example ePrefTempAssignments|eIgnoreOpenShifts is 5.
        /// </summary>
        [Flags]
        public enum EOptions
        {
            eNone=0,
            ePrefTempAssignments=1,
            eNoTimeClockRequired=2,
            eIgnoreOpenShifts=4
        }

        /// <summary>
        /// The row must carry the columns selected by LoadAllPosts, including the contract aliases.
        /// StartDate and Options are cast without a null check, so a null there throws
        /// InvalidCastException. A null StartTime or EndTime leaves the field at TimeSpan.Zero.
        /// </summary>
        protected Post(DataRow inRow, Site inOwner) : base(inRow, "Name", inOwner)
        {
            mPIN = inRow["PIN"] as string;
            mOptions = (EOptions)(int)inRow["Options"];
            mLocation = inRow["Location"] as string;
            mComments = inRow["Comments"] as string;
            mStartDate = (DateTime)inRow["StartDate"];
            if (!inRow.IsNull("StartTime"))
            {
                mStartTime = (TimeSpan)inRow["StartTime"];
            }
            mHasEndDate = !inRow.IsNull("EndDate");
            if (mHasEndDate)
            {
                mEndDate = (DateTime)inRow["EndDate"];
                if (!inRow.IsNull("EndTime"))
                {
                    mEndTime = (TimeSpan)inRow["EndTime"];
                }
            }
            if(!inRow.IsNull("ContractStartDate"))
            {
                mContractStart = (DateTime)inRow["ContractStartDate"];
            }
            if(!inRow.IsNull("ContractEndDate"))
            {
                mContractEnd = (DateTime)inRow["ContractEndDate"];
            }
        }
        public string PIN
        {
            get { return mPIN; }
        }
        public EOptions Options
        {
            get { return mOptions; }
        }
        public string Location
        {
            get { return mLocation; }
        }
        public string Comments { get { return mComments; } }
        /// <summary>
        /// When the contract starts after the post's own start date, the effective start moves to
        /// the contract date (see StartDate), and the post's stored start time is replaced with
        /// midnight.
        /// </summary>
        public TimeSpan StartTime
        {
            get
            {
                if(mContractStart.HasValue)
                {
                    if(mContractStart.Value>mStartDate)
                    {
                        return TimeSpan.Zero;
                    }
                }
                return mStartTime;
            }
        }
        /// <summary>
        /// Returns the later of the post's start date and the contract start; for a post starting
        /// on day 1 under a contract starting on day 5 this gives day 5, and StartTime gives zero.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                if(mContractStart.HasValue)
                {
                    if(mContractStart.Value>mStartDate)
                    {
                        return mContractStart.Value;
                    }
                }
                return mStartDate;
            }
        }
        public bool HasEndDate
        {
            // True if either the post or its contract sets an end.
            get { return mHasEndDate || mContractEnd.HasValue; }
        }
        /// <summary>
        /// Pairs with EndDate: 24:00 marks the whole final day, and it is used when there is no end
        /// or when the contract end is the bound.
        /// </summary>
        public TimeSpan EndTime
        {
            get
            {
                if(!mHasEndDate&&!mContractEnd.HasValue)
                {
                    return new TimeSpan(24, 0, 0);
                }
                if(mContractEnd.HasValue)
                {
                    if(!mHasEndDate||mContractEnd.Value<mEndDate)
                    {
                        return new TimeSpan(24, 0, 0);
                    }
                }
                return mEndTime;
            }
        }
        /// <summary>
        /// Returns the earlier of the post end and the contract end, or DateTime.MaxValue when
        /// neither exists. For a post ending on day 20 under a contract ending on day 15 this gives
        /// day 15 with EndTime 24:00. When both are the same day, the contract is not earlier, so
        /// the post's own EndDate and EndTime apply.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                if(!mHasEndDate && !mContractEnd.HasValue)
                {
                    return DateTime.MaxValue;
                }
                if(mContractEnd.HasValue)
                {
                    if(!mHasEndDate||mContractEnd.Value<mEndDate)
                    {
                        return mContractEnd.Value;
                    }
                }
                return mEndDate;
            }
        }
        /// <summary>
        /// Elements is cleared first, so calling this again replaces the shifts instead of adding
        /// to them. The table may hold shifts for many posts, and rows for other posts are skipped.
        /// </summary>
        public void LoadShifts(DataTable inDT,ArrayList inPermRecords)
        {
            Elements.Clear();
            foreach (DataRow dr in inDT.Rows)
            {
                if ((long)dr["FK_Posts"] == Key.Index)
                {
                    new Shift(dr, this);
                }
            }
        }
        public void Add(Shift inShift) { Elements.Add(inShift); }

        /// <summary>
        /// These four methods pass the foreign-key column name FK_Posts to the overloads that take
        /// a column name, so the shared loading code matches rows to posts.
        /// </summary>
        public static DataTable LoadAllRequirements(ConnMgr inConnMgr)
        {
            return LoadAllRequirements(inConnMgr, "FK_Posts");
        }
        public void LoadRequirements(DataTable inDT)
        {
            LoadRequirements(inDT, "FK_Posts");
        }

        public static DataTable LoadAllRestrictions(ConnMgr inConnMgr)
        {
            return LoadAllRestrictions(inConnMgr, "FK_Posts");
        }
        public void LoadRestrictions(DataTable inDT,ArrayList inEmployees)
        {
            LoadRestrictions(inDT, "FK_Posts",inEmployees);
        }

        /// <summary>
        /// Returns the first period in the list whose half-open range contains inDate, or null. If
        /// periods overlap, the one loaded or added first wins.
        /// </summary>
        protected LockStatus GetLockStatus(DateTime inDate)
        {
            if(mLocks==null)
            {
                return null;
            }
            foreach(LockStatus ls in mLocks)
            {
                if(ls.StartDate<=inDate && ls.EndDate>inDate)
                {
                    return ls;
                }
            }
            return null;
        }
        /// <summary>
        /// A date outside every lock period counts as unlocked.
        /// </summary>
        public EStatus Status(DateTime inDate)
        {
            LockStatus ls = GetLockStatus(inDate);
            if(ls==null)
            {
                return EStatus.eUnlocked;
            }
            return ls.Status;
        }
        public bool Locked(DateTime inDate)
        {
            return Status(inDate) == EStatus.eLocked;
        }
        /// <summary>
        /// The three accessors below return null only when no period covers the date. An unlocked
        /// period still reports its last master lock, post lock and user, because Unlock only
        /// changes Status.
        /// </summary>
        public PrimaryKey MasterLock(DateTime inDate)
        {
            LockStatus ls = GetLockStatus(inDate);
            if(ls==null)
            {
                return null;
            }
            return ls.MasterLock;
        }
        public PrimaryKey PostLock(DateTime inDate)
        {
            LockStatus ls = GetLockStatus(inDate);
            if (ls == null)
            {
                return null;
            }
            return ls.PostLock;
        }
        public string LockingUser(DateTime inDate)
        {
            LockStatus ls = GetLockStatus(inDate);
            if(ls==null)
            {
                return null;
            }
            return ls.LockingUser;
        }
        /// <summary>
        /// Selects post locks whose master lock lies wholly inside the window. The start is moved
        /// back seven days, so for a window from day 10 to day 17 any master lock from day 3 to day
        /// 17 is included.
        /// </summary>
        public static DataTable LoadAllLocks(
            ConnMgr inConnMgr,
            DateTime inStartDate,
            DateTime inEndDate)
        {
            string sql = "SELECT sch_postLock.*, users.FullName, sch_masterlock.StartDate, sch_masterlock.EndDate" +
                " FROM sch_postLock" +
                " INNER JOIN sch_masterlock ON sch_postlock.FK_MasterLock=sch_masterlock.PK_Index" +
                " INNER JOIN users ON sch_masterlock.FK_Users=users.PK_Index" +
                " WHERE sch_masterlock.StartDate>=@StartDate AND sch_masterlock.EndDate<=@EndDate";
            Query qry = new Query(inConnMgr, sql, "sch_postLock", false);
            qry.AddInputParameter("@StartDate", inStartDate.AddDays(-7));
            qry.AddInputParameter("@EndDate", inEndDate);
            DataTable result = qry.Run();
            qry.Close();
            return result;
        }
        /// <summary>
        /// Appends to any periods already held without clearing them. Rows with a null Status are
        /// skipped.
        /// </summary>
        public void LoadLocks(DataTable inDT)
        {
            foreach(DataRow dr in inDT.Rows)
            {
                if((long)dr["FK_Posts"]==Key.Index&&!dr.IsNull("Status"))
                {
                    if(mLocks==null)
                    {
                        mLocks = new List<LockStatus>();
                    }
                    LockStatus ls = new LockStatus();
                    ls.Status = (EStatus)(int)dr["Status"];
                    ls.StartDate = (DateTime)dr["StartDate"];
                    ls.EndDate = (DateTime)dr["EndDate"];
                    // The post lock key comes from the row's own primary key, and the master lock
                    // key comes from its FK_MasterLock column.
                    ls.PostLock = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                    ls.MasterLock = new PrimaryKey(dr, "FK_MasterLock", PrimaryKey.EOwner.eUnknown);
                    ls.LockingUser = dr["FullName"] as string;
                    mLocks.Add(ls);
                }
            }
        }
        /// <summary>
        /// Returns the posts that overlap the date range, meaning they start before inEndDate and
        /// have no end or end on or after inStartDate. Sites, contracts and clients are left joined
        /// so their columns can be used by the permission filter. A null inPerms means no
        /// filtering.
        /// </summary>
        public static DataTable LoadAllPosts(
            ConnMgr inConnMgr,
            ArrayList inPerms,
            DateTime inStartDate, DateTime inEndDate)
        {
            string sql = "SELECT posts.PK_Index, posts.Name, posts.PIN, posts.Location, posts.Comments,posts.FK_Sites,"+
                " posts.StartDate, posts.StartTime, posts.EndDate, posts.EndTime, posts.Options,"+
                "sites.Status AS SiteStatus, contracts.Status AS ContractStatus,"+
                "contracts.StartDate AS ContractStartDate, contracts.EndDate AS ContractEndDate" +
                " FROM posts" +
                " LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index" +
                " LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index"+
                " LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index"+
                " WHERE posts.StartDate<@EndDate AND (posts.EndDate IS NULL OR posts.EndDate>=@StartDate)";
            // A null permission list grants everything. Otherwise the method looks for any view
            // permission and stops at the first one that covers all divisions.
            bool fAll = inPerms == null;
            bool fHasAny = inPerms == null;
            if (inPerms != null)
            {
                foreach (Permission perm in inPerms)
                {
                    if ((perm.Perms & Permission.EPermissions.eView) != 0)
                    {
                        fHasAny = true;
                        if (perm.AllDivisions)
                        {
                            fAll = true;
                            break;
                        }
                    }
                }
            }
            // With no view permission at all, the method returns null without querying, so callers
            // must handle a null table.
            if (!fHasAny) { return null; }
            // Each view permission adds one OR term for its most specific scope, checked in the
            // order post, site, contract, client, division. For example, view on site 3 and then
            // on post 7 gives "AND (sites.PK_Index=3 OR posts.PK_Index=7)". A division adds three
            // terms, because the division may be set on the client, the contract or the site.
            if (!fAll)
            {
                sql += "   AND (";
                int count = 0;
                foreach (Permission perm in inPerms)
                {
                    if ((perm.Perms & Permission.EPermissions.eView) != 0)
                    {
                        if (perm.Post != null)
                        {
                            if (count++ > 0) { sql += " OR "; }
                            sql += "posts.PK_Index="+perm.Post.Index.ToString();
                        }
                        else if (perm.Site != null)
                        {
                            if (count++ > 0) { sql += " OR "; }
                            sql += "sites.PK_Index=" + perm.Site.Index.ToString();
                        }
                        else if (perm.Contract != null)
                        {
                            if (count++ > 0) { sql += " OR "; }
                            sql += "contracts.PK_Index=" + perm.Contract.Index.ToString();
                        }
                        else if (perm.Client != null)
                        {
                            if (count++ > 0) { sql += " OR "; }
                            sql += "clients.PK_Index=" + perm.Client.Index.ToString();
                        }
                        else if (perm.Division != null)
                        {
                            if (count++ > 0) { sql += " OR "; }
                            sql += "clients.FK_Divisions="+perm.Division.Index.ToString();
                            sql += " OR contracts.FK_Divisions="+perm.Division.Index.ToString();
                            sql += " OR sites.FK_Divisions="+perm.Division.Index.ToString();
                        }
                    }
                }
                sql += ")";
            }
            sql += " ORDER BY Name";
            Query qry = new Query(inConnMgr, sql, "posts", false);
            qry.AddInputParameter("@StartDate", inStartDate);
            qry.AddInputParameter("@EndDate", inEndDate);
            DataTable result = qry.Run();
            qry.Close();
            return result;
        }
        /// <summary>
        /// Builds Post objects for the rows whose FK_Sites matches inOwner. With permissions, a row
        /// is accepted by any view permission that has no Post or whose Post equals this key.
        /// Narrowing to site, contract, client or division scopes happens in the SQL of
        /// LoadAllPosts.
        /// </summary>
        public static void Load(DataTable inDT,ArrayList inPerms,Site inOwner)
        {
            foreach(DataRow dr in inDT.Rows)
            {
                if((long)dr["FK_Sites"]==inOwner.Key.Index)
                {
                    PrimaryKey pk = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                    Post p = null;
                    if (inPerms == null)
                    {
                        p = new Post(dr, inOwner);
                    }
                    else
                    {
                        foreach (Permission perm in inPerms)
                        {
                            if ((perm.Perms & Permission.EPermissions.eView) != 0)
                            {
                                if (perm.Post == null || perm.Post==pk)
                                {
                                    p = new Post(dr, inOwner);
                                    break;
                                }
                            }
                        }
                    }
                    if(p!=null)
                    {
                        // Posts whose key is already among the site's elements are not added
                        // again, so a repeated Load does not add duplicates.
                        bool fAlreadyExists = false;
                        foreach (Post inP in inOwner.Elements)
                        {
                            if (inP.Key == p.Key)
                            {
                                fAlreadyExists = true;
                                break;
                            }
                        }
                        if(!fAlreadyExists)
                        {
                            inOwner.Add(p);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds the period covering inStartDate. If there is none, it inserts a new locked row and
        /// a new period. If the period is already locked, it returns false and changes nothing.
        /// Otherwise it updates that row to locked under the new master lock. After a successful
        /// lock, the post's actual shifts that fall in the range are split.
        /// </summary>
        public bool Lock(ConnMgr inConnMgr, PrimaryKey inMasterLock, DateTime inStartDate, DateTime inEndDate)
        {
            // The list is created before the lookup so the new period can be added to it.
            if(mLocks==null)
            {
                mLocks = new List<LockStatus>();
            }
            LockStatus ls = GetLockStatus(inStartDate);
            if (ls == null)
            {
                ls = new LockStatus();
                mLocks.Add(ls);
                ls.StartDate = inStartDate;
                ls.EndDate = inEndDate;
                ls.LockingUser = inConnMgr.UserName;
                ls.MasterLock = inMasterLock;

                string sql = "INSERT INTO sch_postlock SET FK_MasterLock=@FK_MasterLock, FK_Posts=@FK_Posts, Status=@Status";
                NonQuery nqi = new NonQuery(inConnMgr, sql);
                nqi.AddInputParameter("@FK_MasterLock", ls.MasterLock);
                nqi.AddInputParameter("@FK_Posts", Key);
                nqi.AddInputParameter("@Status", (int)EStatus.eLocked);
                // The value returned by Run is kept as the period's PostLock, and Unlock and a
                // later relock use it as the row's WHERE key.
                ls.PostLock = nqi.Run("sch_postlock");
                nqi.Close();
            }
            else
            {
                if(ls.Status==EStatus.eLocked)
                {
                    return false;
                }
                string sql = "UPDATE sch_postlock SET FK_MasterLock=@FK_MasterLock, Status=@Status WHERE " + PrimaryKey.WhereClause;
                NonQuery nqi = new NonQuery(inConnMgr, sql);
                ls.PostLock.AddWhereParms(nqi);
                nqi.AddInputParameter("@FK_MasterLock", inMasterLock);
                nqi.AddInputParameter("@Status", (int)EStatus.eLocked);
                nqi.Run();
                nqi.Close();
                // A reused period keeps its original StartDate and EndDate, so relocking with a
                // different range changes only the master lock, the user and the status.
                ls.LockingUser = inConnMgr.UserName;
                ls.MasterLock = inMasterLock;
            }
            ls.Status = EStatus.eLocked;
            // Split results are gathered per shift and added after the inner loop, so the
            // collection being enumerated is not changed while it is being enumerated.
            List<ActualShift> newShifts = new List<ActualShift>();
            foreach(Shift s in Elements)
            {
                if(s.ActualShifts!=null)
                {
                    foreach(ActualShift a in s.ActualShifts)
                    {
                        if(!a.Cancelled)
                        {
                            ActualShift aResult;
                            // Compares calendar dates only. A shift whose actual end falls on
                            // inStartDate still overlaps, but one starting on inEndDate does not.
                            // Cancelled shifts are never split.
                            if (a.ActualStart.Date<inEndDate && a.ActualEnd.Date>=inStartDate)
                            {
                                aResult = a.Split(inConnMgr, inStartDate, inEndDate, true);
                                if (aResult != null)
                                {
                                    newShifts.Add(aResult);
                                }
                            }
                        }
                    }
                    foreach(ActualShift na in newShifts)
                    {
                        s.ActualShifts.Add(na);
                    }
                    newShifts.Clear();
                }
            }
            return true;
        }
        /// <summary>
        /// Always returns true. When no period covers inDate, or that period is already unlocked,
        /// no database write happens. Otherwise only the Status column and field change, and the
        /// period stays in the list.
        /// </summary>
        public bool Unlock(ConnMgr inConnMgr,DateTime inDate)
        {
            LockStatus ls = GetLockStatus(inDate);
            if(ls==null)
            {
                return true;
            }
            if(ls.Status==EStatus.eUnlocked)
            {
                return true;
            }
            string sql = "UPDATE sch_postlock SET Status=@Status WHERE "+PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(inConnMgr, sql);
            ls.PostLock.AddWhereParms(nq);
            nq.AddInputParameter("@Status", (int)EStatus.eUnlocked);
            nq.Run();
            nq.Close();
            ls.Status = EStatus.eUnlocked;
            return true;
        }
    }
}
