using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Payroll
{
    /// <summary>
    /// Rows the payroll part's jobs start from, written as the program writes them, and the ways a
    /// test does what the user does: press a button, answer the dialog or message box it opens.
    /// </summary>
    internal static class PayrollData
    {
        public static string Unique(string inText)
        {
            return inText + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        public static PrimaryKey Insert(ConnMgr inConnMgr, string inTable, params object[] inColumnsAndValues)
            => TestDatabase.Insert(inConnMgr, inTable, inColumnsAndValues);

        public static DataRow[] Rows(ConnMgr inConnMgr, string inSQL, params object[] inNamesAndValues)
            => TestDatabase.Rows(inConnMgr, inSQL, inNamesAndValues);

        public static DataRow Row(ConnMgr inConnMgr, string inTable, PrimaryKey inKey)
        {
            return Assert.Single(Rows(inConnMgr, "SELECT * FROM " + inTable + " WHERE PK_Index=@K", "@K", inKey));
        }

        public static PrimaryKey NewClient(ConnMgr inConnMgr, string inName, string inPrefix = null)
        {
            return Insert(inConnMgr, "clients", "Name", inName, "Prefix", inPrefix, "Status", 200L /* Client.EStatus.eActive */,
                "Classification", 0L, "FK_Divisions", inConnMgr.GetDivision(), "Active", 1);
        }

        /// <summary>
        /// A user with an employee record, as payroll lists its people (active, hired, exam pay
        /// fields set).
        /// </summary>
        public static PrimaryKey NewPayrollUser(ConnMgr inConnMgr, string inLast)
        {
            PrimaryKey emp = Insert(inConnMgr, "employees", "FirstName", "Pat", "LastName", inLast, "HireDate", DateTime.Today.AddYears(-1),
                "Salary", (byte)0, "SalaryType", (byte)0, "SalaryRate", 20.0f, "ExamHold", (short)0, "ExamRate", 0.5f,
                "FK_Divisions", inConnMgr.GetDivision(), "Classification", 200L);
            return Insert(inConnMgr, "users", "LoginName", inLast.Replace(" ", ""), "FullName", "Pat " + inLast, "Active", true, "FK_Employees", emp);
        }

        public static T Find<T>(Control inForm, string inName) where T : Control
        {
            return (T)inForm.Controls.Find(inName, true)[0];
        }

        public static T Field<T>(object inObject, string inName)
        {
            FieldInfo field = inObject.GetType().GetField(inName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Assert.True(field != null, inObject.GetType().Name + " has no " + inName);
            return (T)field.GetValue(inObject);
        }

        /// <summary>
        /// Calls a static method of an internal class of HQ (the program calls it from its own
        /// windows).
        /// </summary>
        public static object CallStatic(string inType, string inMethod, params object[] inArgs)
        {
            Type type = typeof(ConnMgr).Assembly.GetType(inType, true);
            MethodInfo method = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == inMethod && m.GetParameters().Length == inArgs.Length
                    && m.GetParameters().Select((p, i) => inArgs[i] == null || p.ParameterType.IsInstanceOfType(inArgs[i])).All(ok => ok));
            try
            {
                return method.Invoke(null, inArgs);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Does inAnswer on the first visible form that inMatch accepts and that opens while
        /// inAction runs (a modal dialog or message box the action shows), then lets inAction go on.
        /// </summary>
        public static void Answering(Func<Form, bool> inMatch, Action<Form> inAnswer, Action inAction)
        {
            Timer timer = new Timer { Interval = 50 };
            bool answered = false;
            DateTime giveUp = DateTime.Now.AddSeconds(20);
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && inMatch(f));
                if (dlg != null && !answered)
                {
                    answered = true;
                    timer.Stop();
                    inAnswer(dlg);
                }
                else if (DateTime.Now > giveUp)
                {
                    // Not the awaited dialog: close whatever modal window holds the action, so
                    // the test fails instead of waiting for ever.
                    timer.Stop();
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        f.Close();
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
                throw new Exception("no dialog was shown");
            }
        }

        public static void Answering<T>(Action<T> inAnswer, Action inAction) where T : Form
        {
            Answering(f => f is T, f => inAnswer((T)f), inAction);
        }

        /// <summary>
        /// Answers the file dialog that inAction shows (Mono's own dialog form) with inPath, as a
        /// person types the name and presses Save or Open.
        /// </summary>
        public static void AnsweringFileDialog<T>(string inPath, Action inAction) where T : FileDialog
        {
            Answering(f => f.GetType().Name == "DialogForm" && f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f) is T, f =>
            {
                FileDialog fd = (FileDialog)f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fd)).Text = inPath;
                ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fd)).PerformClick();
            }, inAction);
        }

        /// <summary>
        /// Answers the message box that inAction shows with inResult (its button of that result).
        /// </summary>
        public static void AnsweringMessageBox(DialogResult inResult, Action inAction)
        {
            Answering(f => f.GetType().Name == "MessageBoxForm", box =>
            {
                Button button = AllControls(box).OfType<Button>().FirstOrDefault(b => b.DialogResult == inResult);
                if (button != null)
                    button.PerformClick();
                else
                {
                    box.DialogResult = inResult;
                    box.Close();
                }
            }, inAction);
        }

        private static System.Collections.Generic.IEnumerable<Control> AllControls(Control inParent)
        {
            foreach (Control c in inParent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c))
                    yield return child;
            }
        }
    }
}
