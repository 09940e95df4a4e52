using System;
using System.Collections;
using System.Data;

namespace HQ.Scheduling
{
    /// <summary>
    /// A division as the root of the scheduling tree: Division, Client, Contract, Site, Post.
    /// Its elements are the clients that Client.Load/LoadAll attach to it. The names of the
    /// divisions table are kept here as well, in the pattern of Contract, Site and Post.
    /// </summary>
    public class Division : SchedulingElement
    {
        public const string TableName = "divisions";
        public const string cPK_Index = "PK_Index";
        public const string cName = "Name";
        public const string cActive = "Active";
        public const string cSubcontractor = "Subcontractor";

        private bool mIsSubcontractor;

        public Division(DataRow inRow)
            : base(inRow, cName, null)
        {
            DivisionKey = Key;
            mIsSubcontractor = Query.ExtractBool(inRow, cSubcontractor, false);
        }

        /// <summary>
        /// Hours worked at a subcontractor division can be left out of a division's totals.
        /// </summary>
        public bool IsSubcontractor
        {
            get { return mIsSubcontractor; }
        }

        public void Add(Client inElement)
        {
            Elements.Add(inElement);
        }

        /// <summary>
        /// The active divisions, by name, that the permission list lets the user see: all of them
        /// for a null list or an all-divisions grant, else those a grant names (a client, contract,
        /// site or post grant carries its division, see Permission.LoadPermsForUser).
        /// </summary>
        public static ArrayList Load(ConnMgr inConnMgr, ArrayList inPerms)
        {
            string sql = "SELECT " + cPK_Index + "," + cName + "," + cSubcontractor + " FROM " + TableName +
                " WHERE " + cActive + "=@Active ORDER BY " + cName;
            Query qy = new Query(inConnMgr, sql, TableName, false);
            qy.AddInputParameter("@Active", true);
            DataTable dt = qy.Run();
            qy.Close();

            ArrayList elements = new ArrayList();
            foreach (DataRow row in dt.Rows)
            {
                Division div = new Division(row);
                bool ok = (inPerms == null);
                if (!ok)
                {
                    foreach (Permission p in inPerms)
                    {
                        if (p.AllDivisions || (p.Division != null && p.Division == div.Key))
                        {
                            ok = true;
                            break;
                        }
                    }
                }
                if (ok)
                {
                    elements.Add(div);
                }
            }
            return elements;
        }

        public static Client FindClient(ArrayList inDivisions, PrimaryKey inKey)
        {
            foreach (Division div in inDivisions)
            {
                foreach (Client client in div.Elements)
                {
                    if (client.Key == inKey)
                    {
                        return client;
                    }
                }
            }
            return null;
        }

        public static Contract FindContract(ArrayList inDivisions, PrimaryKey inKey)
        {
            foreach (Division div in inDivisions)
            {
                foreach (Client client in div.Elements)
                {
                    foreach (Contract contract in client.Elements)
                    {
                        if (contract.Key == inKey)
                        {
                            return contract;
                        }
                    }
                }
            }
            return null;
        }
    }
}
