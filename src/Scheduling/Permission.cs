/*
 * Loads a user's scheduling permission rows and answers what rights they grant on a given
 * scheduling element. Each row is scoped to a post, site, contract, client, division or all
 * divisions. The loaders query supervisor rows joined to users and employees and build one
 * Permission per row. They then fill each row's broader scope keys by walking the posts, sites,
 * contracts and clients tables upward. GetPermission and CheckPermission take such a list plus a
 * SchedulingElement whose Owner chain mirrors that hierarchy, combine the rights of every matching
 * row with bitwise OR, and treat a null list as unrestricted.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections;

namespace HQ.Scheduling {
    class SchPerms {
    }

    // contains information about what permissions are associated with which employees in the system
    public class Permission {
        /// <summary>
        /// Bit flags, so one value can hold several rights; eAll is -1, which sets every bit, so
        /// any mask ANDed with it comes back unchanged.
        /// </summary>
        [Flags]
        public enum EPermissions {
            eNone = 0x00,
            eView = 0x01,
            eEdit = 0x02,
            ePrepPayroll = 0x04,
            eProcessPayroll = 0x08,
            eProcessBilling = 0x10,

            eAllowSettingPAs = 0x20,

            eAllowAddingTemps = 0x40,
            eSaveASFromPA = 0x400,

            eAll = -1
        }

        bool mAllDivisions;
        /// <summary>
        /// A scope key stays null when its foreign key column is null, meaning the permission is
        /// not limited at that level; the loaders fill the broader levels from the narrowest one
        /// set.
        /// </summary>
        PrimaryKey mDivision;
        PrimaryKey mClient;
        PrimaryKey mContract;
        PrimaryKey mSite;
        PrimaryKey mPost;
        EPermissions mPerms;
        PrimaryKey mUserKey;
        string mUserName;

        public Permission() {
        }

        /// <summary>
        /// Builds a permission from one joined row produced by the loaders below; Perm_Schedule is
        /// unboxed straight to the enum, so the column must hold a boxed int.
        /// </summary>
        public Permission(DataRow inRow) {
            mUserName = inRow["FullName"] as string;
            mUserKey = new PrimaryKey(inRow, "UserKey");
            mPerms = (EPermissions)inRow["Perm_Schedule"];
            mAllDivisions = Query.ExtractBool(inRow, "AllDivisions", false);
            if (!inRow.IsNull("FK_Divisions")) {
                mDivision = new PrimaryKey(inRow, "FK_Divisions");
            }
            if (!inRow.IsNull("FK_Clients")) {
                mClient = new PrimaryKey(inRow, "FK_Clients");
            }
            if (!inRow.IsNull("FK_Contracts")) {
                mContract = new PrimaryKey(inRow, "FK_Contracts");
            }
            if (!inRow.IsNull("FK_Sites")) {
                mSite = new PrimaryKey(inRow, "FK_Sites");
            }
            if (!inRow.IsNull("FK_Posts")) {
                mPost = new PrimaryKey(inRow, "FK_Posts");
            }
        }

        public string Username {
            get { return mUserName; }
        }

        public PrimaryKey UserKey {
            get { return mUserKey; }
        }

        public EPermissions Perms {
            get { return mPerms; }
            set { mPerms = value; }
        }

        public bool AllDivisions {
            get { return mAllDivisions; }
        }

        public PrimaryKey Division {
            get { return mDivision; }
            set { mDivision = value; }
        }

        public PrimaryKey Client {
            get { return mClient; }
            set { mClient = value; }
        }

        public PrimaryKey Contract {
            get { return mContract; }
            set { mContract = value; }
        }

        public PrimaryKey Site {
            get { return mSite; }
            set { mSite = value; }
        }

        public PrimaryKey Post {
            get { return mPost; }
            set { mPost = value; }
        }

        /// <summary>
        /// Returns the whole mask when the keys compare equal with ==, otherwise eNone; there is no
        /// partial match.
        /// </summary>
        protected EPermissions CompareOne(PrimaryKey inKey1, PrimaryKey inKey2) {
            // see if what we're holding this permission for matches the target
            // then return it back if it does
            if (inKey1 == inKey2)
                return mPerms;
            return EPermissions.eNone;
        }

        /// <summary>
        /// Only the narrowest scope that is set is tested, and broader keys are never consulted. A
        /// post-scoped permission checked against a different post yields eNone even if its site
        /// would match. AllDivisions applies only when no scope key is set and a division is
        /// supplied. Example: mPost null, mSite = 7 and inSite = 7 give mPerms, while inSite = 8
        /// gives eNone.
        /// </summary>
        public EPermissions GetPerms(PrimaryKey inDivision, PrimaryKey inClient, PrimaryKey inContract, PrimaryKey inSite, PrimaryKey inPost, ref PrimaryKey.EOwner outLevel) {
            if (mPost != null) {
                return CompareOne(mPost, inPost);
            }
            if (mSite != null) {
                return CompareOne(mSite, inSite);
            }
            if (mContract != null) {
                return CompareOne(mContract, inContract);
            }
            if (mClient != null) {
                return CompareOne(mClient, inClient);
            }
            if (mDivision != null) {
                return CompareOne(mDivision, inDivision);
            }
            if (inDivision != null && mAllDivisions) {
                return mPerms;
            }

            return EPermissions.eNone;
        }

        public static EPermissions GetPerms(System.Collections.ArrayList inPermList, PrimaryKey inDivision, PrimaryKey inClient, PrimaryKey inContract, PrimaryKey inSite, PrimaryKey inPost) {
            PrimaryKey.EOwner maxOwnerType = PrimaryKey.EOwner.eUnknown;
            EPermissions maxPerm = EPermissions.eNone;

            foreach (Permission p in inPermList) {
                PrimaryKey.EOwner curLevel = PrimaryKey.EOwner.eUnknown;
                EPermissions curPerm = p.GetPerms(inDivision, inClient, inContract, inSite, inPost, ref curLevel);

                if (curLevel > maxOwnerType) {
                    maxPerm = curPerm;
                }
            }

            return maxPerm;
        }

        /// <summary>
        /// Delegates to LoadPermsForUser with the connection's own user key.
        /// </summary>
        public static ArrayList LoadPermsForCurrentUser(ConnMgr inConnMgr) {
            return LoadPermsForUser(inConnMgr, inConnMgr.UserKey);
        }

        /// <summary>
        /// Loads the user's supervisor rows whose Classification is 200 or 300 and whose employee
        /// status lies between 200 and 250 inclusive. The query is closed as soon as its table is
        /// read, before any permission is built.
        /// </summary>
        static public ArrayList LoadPermsForUser(ConnMgr inConnMgr, PrimaryKey inUserKey) {
            ArrayList permList = new ArrayList();

            string SQL;
            SQL = "SELECT supervisors.*, users.FullName, users.PK_Index AS UserKey " +
                "FROM users INNER JOIN employees ON users.FK_Employees=employees.PK_Index " +
                "INNER JOIN supervisors ON users.FK_Employees=supervisors.FK_Employees " +
                "WHERE users.PK_Index=@User " +
                " AND (Classification=@Classification1 OR Classification=@Classification2) " +
                " AND (employees.Status>=@Status1 AND employees.Status<=@Status2)";
            Query qry = new Query(inConnMgr, SQL, "users", false);

            qry.AddInputParameter("@User", inUserKey);
            qry.AddInputParameter("@Status1", 200);
            qry.AddInputParameter("@Status2", 250);
            qry.AddInputParameter("@Classification1", 200);
            qry.AddInputParameter("@Classification2", 300);

            DataTable dt = qry.Run();
            qry.Close();

            foreach (DataRow row in dt.Rows) {
                Permission p = new Permission(row);
                permList.Add(p);
            }
            // Each step runs only if the previous key is now non-null, so a post-scoped row gets
            // Site, Contract, Client and Division in four single-value lookups, while a
            // client-scoped row only gets Division. A lookup result replaces any value the row
            // already carried. GetPermission relies on these filled keys when the checked element
            // sits above the row's own level.
            foreach (Permission p in permList) {
                if (p.Post != null)
                    p.Site = Query.QuickQuery(inConnMgr, p.Post, "posts", "FK_Sites", (PrimaryKey)null);
                if (p.Site != null)
                    p.Contract = Query.QuickQuery(inConnMgr, p.Site, "sites", "FK_Contracts", (PrimaryKey)null);
                if (p.Contract != null)
                    p.Client = Query.QuickQuery(inConnMgr, p.Contract, "contracts", "FK_Clients", (PrimaryKey)null);
                if (p.Client != null)
                    p.Division = Query.QuickQuery(inConnMgr, p.Client, "clients", "FK_Divisions", (PrimaryKey)null);
            }

            return permList;
        }

        /// <summary>
        /// Same as the one-argument overload, then filtered by inReqPerm.
        /// </summary>
        public static ArrayList LoadPermsForCurrentUser(ConnMgr inConnMgr, EPermissions inReqPerm) {
            return LoadPermsForUser(inConnMgr, inConnMgr.UserKey, inReqPerm);
        }

        /// <summary>
        /// Keeps a row when it shares at least one bit with inReqPerm, not all of them: asking for
        /// eView | eEdit keeps a row holding only eView.
        /// </summary>
        static public ArrayList LoadPermsForUser(ConnMgr inConnMgr, PrimaryKey inUserKey, EPermissions inReqPerm) {
            ArrayList fullList = LoadPermsForUser(inConnMgr, inUserKey);
            ArrayList permList = new ArrayList(fullList.Count);
            foreach (Permission p in fullList) {
                if ((p.Perms & inReqPerm) != 0)
                    permList.Add(p);
            }

            return permList;
        }

        /// <summary>
        /// Same query and scope filling as LoadPermsForUser but without the user filter, so the
        /// list holds rows for every user in the classification and status ranges; UserKey tells
        /// them apart.
        /// </summary>
        static public ArrayList LoadPerms(ConnMgr inConnMgr) {
            ArrayList permList = new ArrayList();

            string SQL;
            SQL = "SELECT supervisors.*, users.FullName, users.PK_Index AS UserKey " +
                "FROM users INNER JOIN employees ON users.FK_Employees=employees.PK_Index " +
                "INNER JOIN supervisors ON users.FK_Employees=supervisors.FK_Employees " +
                "WHERE " +
                " (Classification=@Classification1 OR Classification=@Classification2) " +
                " AND (employees.Status>=@Status1 AND employees.Status<=@Status2)";
            Query qry = new Query(inConnMgr, SQL, "users", false);

            qry.AddInputParameter("@Status1", 200);
            qry.AddInputParameter("@Status2", 250);
            qry.AddInputParameter("@Classification1", 200);
            qry.AddInputParameter("@Classification2", 300);

            DataTable dt = qry.Run();
            qry.Close();

            foreach (DataRow row in dt.Rows) {
                Permission p = new Permission(row);
                permList.Add(p);
            }
            foreach (Permission p in permList) {
                if (p.Post != null)
                    p.Site = Query.QuickQuery(inConnMgr, p.Post, "posts", "FK_Sites", (PrimaryKey)null);
                if (p.Site != null)
                    p.Contract = Query.QuickQuery(inConnMgr, p.Site, "sites", "FK_Contracts", (PrimaryKey)null);
                if (p.Contract != null)
                    p.Client = Query.QuickQuery(inConnMgr, p.Contract, "contracts", "FK_Clients", (PrimaryKey)null);
                if (p.Client != null)
                    p.Division = Query.QuickQuery(inConnMgr, p.Client, "clients", "FK_Divisions", (PrimaryKey)null);
            }

            return permList;
        }

        /// <summary>
        /// Filters LoadPerms by any overlapping bit, as the user overload does.
        /// </summary>
        static public ArrayList LoadPerms(ConnMgr inConnMgr, EPermissions inReqPerm) {
            ArrayList fullList = LoadPerms(inConnMgr);
            ArrayList permList = new ArrayList(fullList.Count);
            foreach (Permission p in fullList) {
                if ((p.Perms & inReqPerm) != 0)
                    permList.Add(p);
            }

            return permList;
        }

        /// <summary>
        /// ORs inPerms into the running mask when the keys compare equal, so rights from separate
        /// rows accumulate rather than replace each other.
        /// </summary>
        private static bool CheckAndSet(PrimaryKey inKey1, PrimaryKey inKey2, EPermissions inPerms, ref EPermissions ioPerms) {
            if (inKey1 == inKey2) {
                ioPerms = ioPerms | inPerms;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when every desired bit is granted. Desiring eView | eEdit (0x03) with a
        /// granted mask of 0x01 gives 0x01 != 0x03, so false. A null list grants eAll, which makes
        /// this true for any mask.
        /// </summary>
        public static bool CheckPermission(EPermissions inDesiredPerms, ArrayList inPerms, SchedulingElement inElement, PrimaryKey.EOwner inOwnerType, PrimaryKey inAltDivision) {
            return (GetPermission(inPerms, inElement, inOwnerType, inAltDivision) & inDesiredPerms) == inDesiredPerms;
        }

        /// <summary>
        /// Wraps a bare key in a temporary element with a fixed localized name whose Owner is
        /// inElementOwner, so the upward walk in GetPermission can still reach the ancestors.
        /// </summary>
        public static bool CheckPermission(EPermissions inDesiredPerms, ArrayList inPerms, PrimaryKey inElementKey, SchedulingElement inElementOwner, PrimaryKey.EOwner inOwnerType, PrimaryKey inAltDivision) {
            SchedulingElement element = new SchedulingElement(inElementKey, SchedulingLocalization.s_Placeholder, inElementOwner);
            return CheckPermission(inDesiredPerms, inPerms, element, inOwnerType, inAltDivision);
        }

        /// <summary>
        /// For each row, starts at the level named by inOwnerType and steps up one Owner per level
        /// where the row has no key. It tests only the first level the row does have. Example:
        /// check site 5, owned by contract 3, as eSite against a View row on site 5 and an Edit row
        /// on contract 3. The first row adds View; the second has no Site, moves to contract 3 and
        /// adds Edit, giving 0x03.
        /// </summary>
        public static EPermissions GetPermission(ArrayList inPerms, SchedulingElement inElement, PrimaryKey.EOwner inOwnerType, PrimaryKey inAltDivision) {
            if (inPerms == null)
                return EPermissions.eAll;

            EPermissions perms = EPermissions.eNone;

            foreach (Permission p in inPerms) {
                SchedulingElement element = inElement;
                // The goto case chain moves element up through its owners, so the element must
                // have an Owner at each level stepped through; a null Owner makes the next
                // element.Key throw. Owner types other than these four grant nothing.
                switch (inOwnerType) {
                    case PrimaryKey.EOwner.ePost:
                        if (p.Post != null) {
                            CheckAndSet(p.Post, element.Key, p.Perms, ref perms);
                            break;
                        }
                        element = element.Owner;
                        goto case PrimaryKey.EOwner.eSite;

                    case PrimaryKey.EOwner.eSite:
                        if (p.Site != null) {
                            CheckAndSet(p.Site, element.Key, p.Perms, ref perms);
                            break;
                        }
                        element = element.Owner;
                        goto case PrimaryKey.EOwner.eContract;

                    case PrimaryKey.EOwner.eContract:
                        if (p.Contract != null) {
                            CheckAndSet(p.Contract, element.Key, p.Perms, ref perms);
                            break;
                        }
                        element = element.Owner;
                        goto case PrimaryKey.EOwner.eClient;

                    // A division-scoped row is compared with the owner of the client-level
                    // element, or with inAltDivision when one is supplied. A row with no client or
                    // division but with AllDivisions set adds its rights whatever the element.
                    case PrimaryKey.EOwner.eClient:
                        if (p.Client != null) {
                            CheckAndSet(p.Client, element.Key, p.Perms, ref perms);
                        } else if (p.Division != null) {
                            if (inAltDivision == null) {
                                // when comparing what the person's permission to the schedule is, it should be
                                // based on the division that the client reports to in the employee section, 
                                // not the division the site is in the longest, thus warranting the "owner" property
                                CheckAndSet(p.Division, element.Owner.Key, p.Perms, ref perms);
                            }
                            else {
                                CheckAndSet(p.Division, inAltDivision, p.Perms, ref perms);
                            }
                        } else if (p.AllDivisions) {
                            perms |= p.Perms;
                        }
                        break;
                }
            }
            // Rows that matched nothing leave the mask unchanged, so an empty list yields eNone
            // while a null list yields eAll.
            return perms;
        }
    }
}
