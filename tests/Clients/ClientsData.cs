using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// Rows the clients part's jobs start from (a client with a contact and an e-mail address, a
    /// contract, a site), written as the program writes them, and the ways a test does what the
    /// user does on a form: press a button, answer the dialog that the press opens.
    /// </summary>
    internal static class ClientsData
    {
        public static PrimaryKey Insert(ConnMgr inConnMgr, string inTable, params object[] inColumnsAndValues)
        {
            string sql = "INSERT " + inTable + " SET ";
            for (int i = 0; i < inColumnsAndValues.Length; i += 2)
            {
                sql += (i > 0 ? ", " : "") + inColumnsAndValues[i] + "=@" + inColumnsAndValues[i];
            }
            NonQuery nq = new NonQuery(inConnMgr, sql);
            for (int i = 0; i < inColumnsAndValues.Length; i += 2)
            {
                AddParm(nq, "@" + inColumnsAndValues[i], inColumnsAndValues[i + 1]);
            }
            PrimaryKey key = nq.Run((PrimaryKey)null);
            nq.Close();
            return key;
        }

        private static void AddParm(QueryBase inQuery, string inName, object inValue)
        {
            if (inValue is PrimaryKey)
                inQuery.AddInputParameter(inName, (PrimaryKey)inValue);
            else
                inQuery.AddInputParameter(inName, inValue);
        }

        public static DataRow[] Rows(ConnMgr inConnMgr, string inSQL, params object[] inNamesAndValues)
        {
            Query q = new Query(inConnMgr, inSQL, "rows", false);
            for (int i = 0; i < inNamesAndValues.Length; i += 2)
            {
                AddParm(q, (string)inNamesAndValues[i], inNamesAndValues[i + 1]);
            }
            DataTable dt = q.Run();
            q.Close();
            return dt.Rows.Cast<DataRow>().ToArray();
        }

        public static PrimaryKey NewClient(ConnMgr inConnMgr, string inName)
        {
            return Insert(inConnMgr, "clients", "Name", inName, "Status", 200L /* Client.EStatus.eActive */,
                "Classification", 0L /* Client.EClassification.eClient */, "FK_Divisions", inConnMgr.GetDivision(), "Active", 1);
        }

        public static PrimaryKey NewContact(ConnMgr inConnMgr, PrimaryKey inClient, string inFirst, string inLast)
        {
            return Insert(inConnMgr, "contacts", "FK_Clients", inClient, "FName", inFirst, "LName", inLast, "Active", true);
        }

        public static PrimaryKey NewContract(ConnMgr inConnMgr, PrimaryKey inClient, string inName)
        {
            return Insert(inConnMgr, "contracts", "FK_Clients", inClient, "Name", inName, "Status", 0 /* Contract.EStatus.eNormal */,
                "ContractType", 0 /* Contract.EContractType.eSecurity */, "StartDate", DateTime.Today.AddMonths(-1));
        }

        public static PrimaryKey NewSite(ConnMgr inConnMgr, PrimaryKey inContract, string inName)
        {
            return Insert(inConnMgr, "sites", "FK_Contracts", inContract, "Name", inName, "Status", 1 /* Site.EStatus.eActive */,
                "FK_Divisions", inConnMgr.GetDivision());
        }

        public static T Find<T>(Control inForm, string inName) where T : Control
        {
            return (T)inForm.Controls.Find(inName, true)[0];
        }

        /// <summary>
        /// Does inAnswer on the first form of type T that opens while inAction runs (a modal dialog
        /// the action shows), then lets inAction go on.
        /// </summary>
        public static void Answering<T>(Action<T> inAnswer, Action inAction) where T : Form
        {
            Timer timer = new Timer { Interval = 50 };
            bool answered = false;
            timer.Tick += (s, e) =>
            {
                T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dlg != null && !answered)
                {
                    answered = true;
                    timer.Stop();
                    inAnswer(dlg);
                }
            };
            timer.Start();
            try
            {
                inAction();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            if (!answered)
            {
                throw new Exception("no " + typeof(T).Name + " was shown");
            }
        }
    }
}
