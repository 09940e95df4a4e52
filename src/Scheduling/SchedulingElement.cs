/*
 * Models a node in an ownership tree of scheduling elements; each node keeps its key, name, owner
 * and a division key inherited from its owner. Requirements and restrictions are stored per node
 * but read through properties that gather them from the node and every ancestor. Subclasses load
 * children by overriding Load. They load requirements or restrictions by fetching one table per
 * level with the static LoadAll methods, then letting each node keep only the rows whose column
 * equals its own key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections;

namespace HQ.Scheduling
{
    public class SchedulingElement
    {
        PrimaryKey mKey;
        string mName;
        SchedulingElement mOwner;
        PrimaryKey mDivisionKey;

        ArrayList mElements;
        ArrayList mRequirements;
        ArrayList mRestrictions;

        /// <summary>
        /// DivisionKey is copied once from the owner here, so a later change to the owner's
        /// division or a reassigned Owner does not update it. A null owner leaves it null unless a
        /// subclass sets it.
        /// </summary>
        public SchedulingElement(PrimaryKey inKey, string inName, SchedulingElement inOwner)
        {
            mKey = inKey;
            mName = inName;
            mOwner = inOwner;
            if (inOwner != null)
                mDivisionKey = inOwner.DivisionKey;
        }

        public SchedulingElement(DataRow inRow, string inNameField, SchedulingElement inOwner)
        {
            // The key is read from the row by PrimaryKey's own constructor, and inNameField picks
            // the column that holds the display name.
            mKey = new PrimaryKey(inRow);
            mName = inRow[inNameField] as string;
            Owner = inOwner;
            if ( inOwner != null )
                mDivisionKey = inOwner.DivisionKey;
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public PrimaryKey Key
        {
            get { return mKey; }
            set { mKey = value; }
        }

        public SchedulingElement Owner
        {
            get { return mOwner; }
            set { mOwner = value; }
        }

        /// <summary>
        /// Loaded lazily on first read through the virtual Load, and assigning null makes the next
        /// read load again.
        /// </summary>
        public ArrayList Elements
        {
            get
            {
                if ( mElements == null )
                {
                    Load();
                }
                return mElements;
            }
            set
            {
                mElements = value;
            }
        }

        public PrimaryKey DivisionKey
        {
            get { return mDivisionKey; }
            protected set { mDivisionKey = value; }
        }

        public override string ToString()
        {
            return mName;
        }

        /// <summary>
        /// Walks from this node up through every owner and builds a new list on each call, own
        /// entries first, then each ancestor's. Nodes whose list was never loaded add nothing.
        /// Example: a node with 2 requirements under an owner with 1 returns 3, the node's 2 first.
        /// </summary>
        public ArrayList Requirements
        {
            get 
            {
                ArrayList arr = new ArrayList();
                SchedulingElement elem = this;
                while ( elem != null )
                {
                    if (elem.mRequirements != null )
                    {
                        arr.AddRange(elem.mRequirements);
                    }
                    elem = elem.Owner;
                }
                return arr;
            }
        }

        public ArrayList Restrictions
        {
            get
            {
                ArrayList arr = new ArrayList();
                SchedulingElement elem = this;
                while (elem != null)
                {
                    if (elem.mRestrictions != null)
                    {
                        arr.AddRange(elem.mRestrictions);
                    }
                    elem = elem.Owner;
                }
                return arr;
            }
        }

        /// <summary>
        /// The search includes this node itself, so asking for the node's own type returns the
        /// node.
        /// </summary>
        public T GetAncestor<T>() where T : SchedulingElement
        {
            SchedulingElement elem = this;
            // loop through self and then all up ancestors until 
            // we find one that is of the right type, or return null
            while (elem != null)
            {
                if (elem is T)
                    return elem as T;
                elem = elem.Owner;
            }
            return null;
        }

        /// <summary>
        /// The base version gives an empty child list, and subclasses override it to fill
        /// mElements.
        /// </summary>
        protected virtual void Load()
        {
            mElements = new ArrayList();
        }

        /// <summary>
        /// inFieldName is both the column that must be non-null here and, in LoadRequirements, the
        /// column matched against each node's key, so the same name must be passed to both.
        /// </summary>
        protected static DataTable LoadAllRequirements(ConnMgr inConnMgr, string inFieldName)
        {
            string SQL;
            SQL = "SELECT sch_requirements.*," +
                "authtypes.Descr AS AuthName, authtypes.PK_Index AS AuthTypeKey," +
                "licensetypes.Descr AS LicenseName, licensetypes.PK_Index AS LicenseTypeKey, licensetypes.SupercededBy AS SuperLicense," +
                "skilltypes.Descr AS SkillName, skilltypes.PK_Index AS SkillTypeKey," +
                "empgroups.Name AS GroupName, empgroups.PK_Index AS GroupKey," +
                "criteria.Name AS CriteriaName, criteria.PK_Index AS CriteriaKey " +
                "FROM sch_requirements  " +
                "LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index " +
                "LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index " +
                "LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index " +
                "LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index " +
                "LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index " +
                "WHERE " + inFieldName + " IS NOT NULL";
            Query qry = new Query(inConnMgr, SQL, "sch_requirements", false );
            DataTable dt = qry.Run();
            qry.Close();
            return dt;
        }
        protected void LoadRequirements(DataTable dt, string inFieldName)
        {
            mRequirements = new ArrayList();
            foreach (DataRow row in dt.Rows)
            {
                // The cast needs the column to hold an Int64, and only rows whose value equals
                // this node's Key.Index are kept. Each call replaces the list rather than
                // appending to it.
                if (!row.IsNull(inFieldName) && (long)row[inFieldName] == Key.Index)
                {
                    Requirement req = new Requirement(row);
                    mRequirements.Add(req);
                }
            }
        }

        /// <summary>
        /// This has the same pattern as LoadAllRequirements; inFieldName is selected too, since
        /// LoadRestrictions matches rows on it.
        /// </summary>
        protected static DataTable LoadAllRestrictions(ConnMgr inConnMgr, string inFieldName)
        {
            string SQL;
            SQL = "SELECT Restriction,FK_Employees," + inFieldName + " " +
                "FROM sch_restrictions " +
                "WHERE " + inFieldName + " IS NOT NULL";
            Query qry = new Query(inConnMgr, SQL, "sch_restrictions", false);
            DataTable dt = qry.Run();
            qry.Close();
            return dt;
        }
        /// <summary>
        /// Restrictions are matched the same way as requirements, and inEmployees is passed to
        /// every Restriction so each can resolve its employee.
        /// </summary>
        protected void LoadRestrictions(DataTable dt, string inFieldName, System.Collections.ArrayList inEmployees )
        {
            mRestrictions = new ArrayList();
            foreach (DataRow row in dt.Rows)
            {
                if (!row.IsNull(inFieldName) && (long)row[inFieldName] == Key.Index)
                {
                    Restriction req = new Restriction(row, inEmployees);
                    mRestrictions.Add(req);
                }
            }
        }

    }
}
