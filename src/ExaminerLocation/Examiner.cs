/*
 * Builds examiner records from rows of a query that joins examiner, user, employee and license
 * tables, and loads lists of them filtered by test type and permission. LoadExaminers runs one
 * parameterized query and hands each row to the virtual Setup on a new T. It keeps a row only if
 * the connection manager grants that examiner's user key a permission matching one of the
 * requested test types. For a lone EyeDetect or VerifEye request it calls itself again for
 * polygraph examiners and attaches matching users as secondary examiners. CurrentUserExaminer
 * picks the entries whose user key equals the connection's user key.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace HQ.ExaminerLocation
{
    public class Examiner
    {
        public string FullName { get; set; }
        /// <summary>
        /// Only Setup assigns this, from the row's own key.
        /// </summary>
        public PrimaryKey ExaminerKey { get; private set; }
        public PrimaryKey UserKey { get; set; }
        public PrimaryKey EmployeeKey { get; set; }
        public PrimaryKey.EOwner ExaminerType { get; set; }
        public DateTime? LicenseExp { get; set; }

        /// <summary>
        /// Nothing in this class fills this list; it can only be assigned from inside the assembly.
        /// </summary>
        public List<LocationInfo.AvailabilityInfo> Availability { get; internal set; }
        /// <summary>
        /// Stays null until the first AddSecondaryExaminer call, so readers must allow for null.
        /// </summary>
        public List<Examiner> SecondaryExaminers { get; private set; }

        public Examiner() { }
        public Examiner(DataRow inRow)
        {
            Setup(inRow);
        }

        public void AddSecondaryExaminer(Examiner e)
        {
            if (SecondaryExaminers == null)
            {
                SecondaryExaminers = new List<Examiner>();
            }

            SecondaryExaminers.Add(e);
        }

        /// <summary>
        /// Keeps object's reference-based hash; Equals is not overridden either, so two examiners
        /// built from the same row are distinct.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        public override string ToString()
        {
            return $"{FullName} | User: {UserKey.Index} | Emp: {EmployeeKey.Index}";
        }

        /// <summary>
        /// Handles two row shapes: one linked to a user, which may carry a license expiry, and one
        /// for an employee only. Derived classes can extend it, and LoadExaminers calls it after
        /// the parameterless constructor.
        /// </summary>
        protected virtual void Setup(DataRow inRow)
        {
            ExaminerKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
            if (!inRow.IsNull("FK_Users"))
            {
                UserKey = new PrimaryKey(inRow, "FK_Users", PrimaryKey.EOwner.eUnknown);
                ExaminerType = PrimaryKey.EOwner.eUser;
                // Prefers the examiner record's own employee link and falls back to the employee
                // linked to the user.
                if (!inRow.IsNull("FK_Employees"))
                {
                    EmployeeKey = new PrimaryKey(inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);
                }
                else if (!inRow.IsNull("UserEmployee"))
                {
                    EmployeeKey = new PrimaryKey(inRow, "UserEmployee", PrimaryKey.EOwner.eUnknown);
                }

                FullName = inRow["FullName"] as string;
                if (!inRow.IsNull("LicExp"))
                {
                    LicenseExp = (DateTime)inRow["LicExp"];
                }
            }
            else // An employee with access to test only
            {
                // With no user joined, the name is built from the employee's first and last names;
                // a null part becomes an empty string in the interpolation.
                EmployeeKey = new PrimaryKey(inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);
                ExaminerType = PrimaryKey.EOwner.eEmployee;
                FullName = $"{(inRow["FirstName"] as string)} {(inRow["LastName"] as string)}";
            }
        }

        /// <summary>
        /// inTesttype is treated as a set of flags; inDate filters polygraph licenses by expiry,
        /// and inUsers limits the result to those user keys. Rows come back ordered by name.
        /// </summary>
        public static List<T> LoadExaminers<T> (ConnMgr inConnMgr, Tests.ETestTypes inTesttype, DateTime? inDate=null, List<PrimaryKey> inUsers=null) where T: Examiner, new()
        {
            string str;
            List<T> outList = new List<T>();

            string extra = "";
            PrimaryKey polyKey = null;
            // Only polygraph requests join a license type; otherwise polyKey stays null and the
            // license join is bound to that null key.
            if ((inTesttype & Tests.ETestTypes.ePolygraphQs) != 0)
            {
                polyKey = new PrimaryKey(84L, PrimaryKey.EOwner.eUnknown);
                if (inDate.HasValue)
                {
                    // Keeps licenses expiring on or after the exam date, or with no expiry. With
                    // the LEFT JOIN, an examiner with no license row also has a null Exp and
                    // passes.
                    extra = " AND (licenses.Exp>=@ExamDate OR licenses.Exp IS NULL)";
                }
            }

            string users = "";
            if (inUsers != null)
            {
                users = " AND users.PK_Index IN " + PrimaryKey.BuildList(inUsers);
            }

            // Get the users 
            str = $"SELECT testexaminers.PK_Index, users.FullName, testexaminers.FK_Users, testexaminers.FK_Employees,testexaminers.ExamDurModifier,employees.FirstName, employees.LastName, users.FK_Employees AS UserEmployee, licenses.Exp AS LicExp " +
                  $"FROM testexaminers " +
                  $"LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
                  $"LEFT JOIN employees ON testexaminers.FK_Employees=employees.PK_Index " +
                  $"LEFT JOIN licenses ON licenses.FK_Employees = employees.PK_Index AND FK_LicenseTypes=@FK_LicenseTypes " +
                  $"WHERE users.FK_Employees IS NOT NULL AND testexaminers.Active=@Active AND users.Active=@Active" + 
                  $"   AND (testexaminers.ExamType & @ExamType) <> 0" +
                  $"{extra}{users} " +
                  $"ORDER BY FullName, FirstName, LastName, testexaminers.ExamType";

            // The table is fully read before Close, so the rows remain usable afterwards.
            Query q = new Query(inConnMgr, str, "testexaminers", false);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@FK_LicenseTypes", polyKey);
            q.AddInputParameter("@ExamDate", inDate);
            q.AddInputParameter("@ExamType", inTesttype);
            DataTable dt = q.Run();
            q.Close();

            bool isPoly = (inTesttype & Tests.ETestTypes.ePolygraphQs) != 0;
            bool isEyeDetect = (inTesttype & Tests.ETestTypes.eEyeDetect) != 0;
            bool isVerifEye = (inTesttype & Tests.ETestTypes.eVerifEye) != 0;

            foreach (DataRow r in dt.Rows)
            {
                T e = new T();
                e.Setup(r);

                // Flags are tested in the order polygraph, EyeDetect, VerifEye; the else-if chain
                // adds each row at most once, even when several flags match.
                if (isPoly && inConnMgr.CheckPermission(Permissions.kPolygraphExaminer, e.UserKey))
                {
                    outList.Add(e);
                }
                else if (isEyeDetect && inConnMgr.CheckPermission(Permissions.kEyeDetectClerk, e.UserKey))
                {
                    outList.Add(e);
                }
                else if (isVerifEye && inConnMgr.CheckPermission(Permissions.kVerifEyeClerk, e.UserKey))
                {
                    outList.Add(e);
                }
            
            }
            
            // Secondary Examiners
            if (inTesttype == Tests.ETestTypes.eEyeDetect || inTesttype == Tests.ETestTypes.eVerifEye)
            {
                List<T> pList = LoadExaminers<T>(inConnMgr, Tests.ETestTypes.ePolygraphQs, inDate, inUsers);
                foreach (T re in outList)
                {
                    foreach (T rp in pList)
                    {
                        // Compares the keys with PrimaryKey's == operator; every polygraph entry
                        // for the same user is attached.
                        if (re.UserKey == rp.UserKey)
                        {
                            re.AddSecondaryExaminer(rp);
                        }
                    }
                }
            }

            return outList;
        }

        /// <summary>
        /// Returns null when no entry matches. Later matches, such as the same user listed under
        /// another exam type, are folded into the first match's secondary list.
        /// </summary>
        public static T CurrentUserExaminer<T>(ConnMgr inConnMgr, List<T> inExaminers) where T : Examiner, new()
        {
            // Load for all tests types if null
            if (inExaminers == null)
            {
                // int.MaxValue sets every flag bit, so examiners of every test type are loaded. No
                // date is passed, so no expiry filter applies, and the secondary-examiner step is
                // skipped because the type is not a single value.
                inExaminers = LoadExaminers<T>(inConnMgr, (Tests.ETestTypes)int.MaxValue);
                
            }
            
            T e = null;
            foreach (T r in inExaminers)
            {
                if (r.UserKey != null && r.UserKey == inConnMgr.UserKey)
                {
                    if (e == null)
                    {
                        e = r;
                    }
                    else
                    {
                        e.AddSecondaryExaminer(r);
                    }
                }
            }
            return e;           
        }

    }
}
