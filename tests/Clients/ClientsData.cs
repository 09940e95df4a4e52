using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// Rows the clients part's jobs start from (a client with a contact and an e-mail address, a
    /// contract, a site), written as the program writes them, and the ways a test does what the
    /// user does on a form: press a button, let the form's threads report. Dialogs are opened
    /// modeless (Show) with what their caller hands them, never shown modal.
    /// </summary>
    internal static class ClientsData
    {
        /// <summary>
        /// A short random tag that keeps a test's names apart from other runs' in one database.
        /// </summary>
        public static string Tag()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        public static PrimaryKey Insert(ConnMgr inConnMgr, string inTable, params object[] inColumnsAndValues)
            => TestDatabase.Insert(inConnMgr, inTable, inColumnsAndValues);

        public static DataRow[] Rows(ConnMgr inConnMgr, string inSQL, params object[] inNamesAndValues)
            => TestDatabase.Rows(inConnMgr, inSQL, inNamesAndValues);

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
        /// Clicks inName on inForm as the user would: the tab pages it sits on are brought to the
        /// front first (a button on a hidden tab page does not take a click).
        /// </summary>
        public static void Click(Control inForm, string inName)
        {
            Control control = inForm.Controls.Find(inName, true)[0];
            for (Control c = control; c != null && c != inForm; c = c.Parent)
            {
                TabPage page = c as TabPage;
                if (page != null && page.Parent is TabControl)
                    ((TabControl)page.Parent).SelectedTab = page;
            }
            if (!control.Enabled)
                throw new InvalidOperationException(inName + " is not enabled");
            if (control is IButtonControl)
                ((IButtonControl)control).PerformClick();
            else if (control is RadioButton)
                ((RadioButton)control).PerformClick();
            else
                throw new ArgumentException(inName + " is not a button");
        }

        /// <summary>
        /// Lets the forms run (their load threads report through Invoke) until inDone holds, for
        /// up to inSeconds.
        /// </summary>
        public static void WaitUntil(Func<bool> inDone, int inSeconds = 20)
        {
            DateTime until = DateTime.Now.AddSeconds(inSeconds);
            while (!inDone())
            {
                if (DateTime.Now > until)
                    throw new TimeoutException("the form did not get there in " + inSeconds + "s");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private static bool IsMessageBox(Form inForm)
        {
            return inForm.GetType().Name == "MessageBoxForm";
        }

        /// <summary>
        /// The caption and text of a message box (Mono keeps the text in a field of its own form).
        /// </summary>
        private static string MessageBoxText(Form inBox)
        {
            System.Reflection.FieldInfo field = inBox.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return inBox.Text + ": " + (field != null ? field.GetValue(inBox) as string : "");
        }

        /// <summary>
        /// A guard, not a way to answer: the tests take paths that show no message box, so a box
        /// that shows anyway is an error the program reports. While the guard lives such a box is
        /// closed (it would otherwise wait for a click for ever) and kept; Dispose fails the test
        /// with its text.
        /// </summary>
        public sealed class UnexpectedBoxes : IDisposable
        {
            private readonly Timer mTimer = new Timer { Interval = 100 };
            private readonly List<string> mSeen = new List<string>();

            public UnexpectedBoxes()
            {
                mTimer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && IsMessageBox(f)).ToList())
                    {
                        mSeen.Add(MessageBoxText(box));
                        box.DialogResult = DialogResult.Cancel;
                        box.Close();
                    }
                };
                mTimer.Start();
            }

            public void Dispose()
            {
                mTimer.Stop();
                mTimer.Dispose();
                if (mSeen.Count > 0)
                    throw new Exception("the program showed: " + string.Join(" | ", mSeen));
            }
        }
    }
}
