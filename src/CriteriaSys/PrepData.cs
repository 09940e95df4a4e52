/*
 * Carries tagged DataTables that dependency Prep methods load once for a whole batch of employees,
 * together with the connection and the SQL list of employee indexes they filter by. During
 * evaluation, each employee's rows are read back out by tag through GetRows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace HQ.CriteriaSys
{
    public class PrepData
    {
        protected List<DataObject> Data { get; set; }
        public ConnMgr ConnMgr { get; set; }
        public List<Criteria.CheckResults> CheckResults { get; protected set; }
        public string EmployeeList_SQL { get; protected set; }


        public PrepData(ConnMgr inConnMgr)
        {
            this.ConnMgr = inConnMgr;
            Data = new List<DataObject>();
        }

        /// <summary>
        /// Joins each entry's EmployeeKey.Index with commas inside parentheses; for example,
        /// indexes 4 and 9 give (4, 9). An empty list leaves EmployeeList_SQL null.
        /// </summary>
        public PrepData(ConnMgr inConnMgr, List<Criteria.CheckResults> inResults)
        {
            this.ConnMgr = inConnMgr;
            CheckResults = inResults;
            Data = new List<DataObject>();
            bool lFirst = true;
            string lEmployeeList = "";

            foreach (Criteria.CheckResults lResults in CheckResults)
            {
                if (lFirst)
                    lFirst = false;
                else
                    lEmployeeList += ", ";

                lEmployeeList += lResults.EmployeeKey.Index;
            }

            if (lEmployeeList.Length == 0)
                return;

            EmployeeList_SQL = "(" + lEmployeeList + ")";
        }

        /// <summary>
        /// Returns the first object with the tag, so if a tag is added twice, the later objects are
        /// never returned.
        /// </summary>
        public DataObject Get(string inTag)
        {
            foreach (DataObject lObject in Data)
            {
                if (lObject.Tag == inTag)
                    return (lObject);
            }

            return null;
        }

        /// <summary>
        /// Keeps rows whose FK_Employees matches the employee and, when inField is given, whose
        /// inField value matches inOwnerKey. Both columns are unboxed as long. An unprepared tag
        /// returns null, but a prepared tag with no matching rows returns an empty list.
        /// </summary>
        public List<DataRow> GetRows(string inTag, PrimaryKey inEmployeeKey, string inField, PrimaryKey inOwnerKey)
        {
            DataObject lData = Get(inTag);
            if (lData == null)
                return null;


            List<DataRow> lRowsList = new List<DataRow>(lData.DT.Rows.Count);
            foreach (DataRow lRow in lData.DT.Rows)
            {
                long lKey = (long)lRow["FK_Employees"];
                if (inEmployeeKey == lKey)
                {
                    if (inField != null)
                    {
                        lKey = (long)lRow[inField];
                        if (inOwnerKey != lKey)
                            continue;
                    }
                    lRowsList.Add(lRow);
                }
            }

            return lRowsList;
        }


        public void Add(DataObject inObject)
        {
            Data.Add(inObject);
        }

        public void Add(string inTag, DataTable inDT)
        {
            DataObject lObject = new DataObject();
            lObject.Tag = inTag;
            lObject.DT = inDT;
            Add(lObject);
        }

        public class DataObject
        {
            public DataObject()
            {
            }
            public string Tag { get; set; }
            public DataTable DT { get; set; }
        }
    }
}
