using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// Rows the polygraph jobs start from (a client with a polygraph contract, a test type with two
    /// questions, an authorization, the administrator as examiner, an examinee) and small reads.
    /// </summary>
    internal class PolygraphData
    {
        public PrimaryKey Client, Contract, TestType, PolyAuth, Examiner, Examinee;

        /// <summary>
        /// A value of an enum nested in HQ.Tests (the class's name is hidden here by the namespace
        /// HQ.Tests of the test project).
        /// </summary>
        public static long TestsEnum(string inEnum, string inMember)
        {
            return Convert.ToInt64(Enum.Parse(typeof(ScheduledPolygraph).Assembly.GetType("HQ.Tests+" + inEnum), inMember));
        }

        public static PrimaryKey Insert(ConnMgr inConnMgr, string inTable, params object[] inColumnsAndValues)
            => TestDatabase.Insert(inConnMgr, inTable, inColumnsAndValues);

        public static DataRow[] Rows(ConnMgr inConnMgr, string inSQL, params object[] inNamesAndValues)
            => TestDatabase.Rows(inConnMgr, inSQL, inNamesAndValues);

        public static DataRow Row(ConnMgr inConnMgr, string inTable, PrimaryKey inKey)
        {
            return Rows(inConnMgr, "SELECT * FROM " + inTable + " WHERE PK_Index=@K", "@K", inKey).Single();
        }

        /// <summary>
        /// The administrator is made the (only active) examiner of polygraphs once per database.
        /// </summary>
        public static PolygraphData Make(ConnMgr inConnMgr, string inName)
        {
            PolygraphData d = new PolygraphData();
            PrimaryKey div = inConnMgr.GetDivision();
            d.Client = Insert(inConnMgr, "clients", "Name", inName + " Client", "FK_Divisions", div, "Status", 200, "Active", 1);
            d.Contract = Insert(inConnMgr, "contracts", "FK_Clients", d.Client, "FK_Divisions", div, "Name", inName + " Polygraph",
                "Status", 0, "ContractType", 1, "StartDate", DateTime.Today.AddDays(-30));
            PrimaryKey def = Insert(inConnMgr, "testtypesdef", "Name", inName, "Charts", 3);
            d.TestType = Insert(inConnMgr, "testtypes", "Name", inName + " Exam", "Type", TestsEnum("ETestTypes", "ePolygraph"),
                "FK_TestTypeDef", def, "Version", "1", "FK_Contracts", d.Contract);
            Insert(inConnMgr, "testquestions", "FK_TestTypes", d.TestType, "ID", "R1", "Question", "Did you steal from a past employer?",
                "Type", 21, "Ordinal", 1);
            Insert(inConnMgr, "testquestions", "FK_TestTypes", d.TestType, "ID", "C1", "Question", "Have you ever lied to a friend?",
                "Type", 20, "Ordinal", 2);
            d.PolyAuth = Insert(inConnMgr, "poly_auths", "FK_Contracts", d.Contract, "FK_TestTypes", d.TestType, "Status", 1);
            DataRow[] ex = Rows(inConnMgr, "SELECT PK_Index FROM testexaminers WHERE FK_Users=@U", "@U", inConnMgr.UserKey);
            d.Examiner = ex.Length > 0 ? new PrimaryKey(ex[0])
                : Insert(inConnMgr, "testexaminers", "FK_Users", inConnMgr.UserKey, "Active", 1, "ExamType", TestsEnum("ETestTypes", "ePolygraph"), "License", "PE-1");
            d.Examinee = NewEmployee(inConnMgr, "Dana", inName);
            return d;
        }

        public static PrimaryKey NewEmployee(ConnMgr inConnMgr, string inFirst, string inLast)
        {
            return Insert(inConnMgr, "employees", "FirstName", inFirst, "LastName", inLast, "Status", (long)Employee.EStatus.eActive,
                "Classification", 200L, "EmployeeType", 0, "Salary", 0, "MaxHours", 40L, "Rating", 3f,
                "HireDate", DateTime.Today.AddYears(-1), "FK_Divisions", inConnMgr.GetDivision());
        }

        /// <summary>
        /// An exam (test series) of the examinee, with its results row, checked in when asked.
        /// </summary>
        public PrimaryKey NewExam(ConnMgr inConnMgr, bool inCheckedIn = false)
        {
            PrimaryKey series = Insert(inConnMgr, "testseries", "FK_Clients", Client, "FK_Employees", Examinee, "FK_Examiner", Examiner,
                "FK_PolyAuths", PolyAuth, "PaymentBy", 0,
                "Locked", inCheckedIn ? TestsEnum("ELockStatus", "eCheckedIn") : 0L,
                "CheckInTime", inCheckedIn ? (object)DateTime.Now : null);
            Insert(inConnMgr, "testresults", "FK_TestSeries", series, "FK_TestTypes", TestType, "TestDate", DateTime.Now);
            return series;
        }

        /// <summary>
        /// Pumps this thread's messages until inDone holds or inSeconds pass (work marshalled to the
        /// window by its update thread runs here).
        /// </summary>
        public static bool PumpUntil(Func<bool> inDone, int inSeconds = 30, Form inWindow = null)
        {
            DateTime end = DateTime.Now.AddSeconds(inSeconds);
            while (!inDone())
            {
                if (DateTime.Now > end)
                    return false;
                if (inWindow != null)
                    Background(inWindow);
                (SynchronizationContext.Current as LoopContext)?.RunPosted();
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Runs inBody with this thread's own synchronization context, which PumpUntil drains, so
        /// the awaits of async handlers come back here as in the program's message loop (Mono's
        /// WindowsFormsSynchronizationContext posts to a control of whichever thread made it
        /// first, in a full run another test's; AutoInstall is off so a new form keeps ours).
        /// </summary>
        public static void InLoop(Action inBody)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            try
            {
                inBody();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
            }
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> mPosted = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                mPosted.Enqueue(() => d(state));
            }

            public void RunPosted()
            {
                while (mPosted.TryDequeue(out Action a))
                {
                    a();
                }
            }
        }

        /// <summary>
        /// The window's worker threads end with the test run even if one stops on its fatal-error
        /// message box (a failing test must not keep the runner waiting).
        /// </summary>
        private static void Background(Form inWindow)
        {
            foreach (System.Reflection.FieldInfo f in inWindow.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (f.FieldType.Name == "VALMEMEXThread" && f.GetValue(inWindow) is object t
                    && t.GetType().GetProperty("Thread").GetValue(t) is Thread thread && thread.IsAlive)
                    thread.IsBackground = true;
            }
        }

        /// <summary>
        /// Answers the modal dialog of type T that the code under test shows: when the innermost
        /// modal window's loop goes idle and it is a T, inAnswer acts on it once (fills it, clicks
        /// its button; a dialog it opens is answered the same way); work posted to InLoop's
        /// context runs there too. Any other innermost modal window is closed with Cancel at once,
        /// a T still open 30 s after its answer too (a timer keeps the loop waking), so no test
        /// waits on a dialog. Dispose ends the answering.
        /// </summary>
        public static IDisposable Answer<T>(Action<T> inAnswer) where T : Form
            => Answer(typeof(T), f => inAnswer((T)f));

        /// <summary>
        /// Answers the message boxes the code under test asks with inResult (Yes to a confirmation),
        /// as Answer does a dialog.
        /// </summary>
        public static IDisposable Confirm(DialogResult inResult = DialogResult.Yes)
            => Answer(typeof(MessageBox).GetNestedType("MessageBoxForm", System.Reflection.BindingFlags.NonPublic), f => f.DialogResult = inResult);

        /// <summary>
        /// Answer for a modal window of a type a test cannot name (Mono's file dialog, message box).
        /// </summary>
        public static IDisposable Answer(Type inType, Action<Form> inAnswer)
        {
            System.Collections.Generic.Dictionary<Form, DateTime> answered = new System.Collections.Generic.Dictionary<Form, DateTime>();
            System.Windows.Forms.Timer wake = new System.Windows.Forms.Timer { Interval = 100 };
            Exception error = null;
            wake.Tick += (s, e) => { };
            EventHandler idle = (s, e) =>
            {
                (SynchronizationContext.Current as LoopContext)?.RunPosted();
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(o => o.Modal);
                if (f == null)
                    return;
                if (inType.IsInstanceOfType(f) && !answered.ContainsKey(f))
                {
                    answered[f] = DateTime.Now;
                    try
                    {
                        inAnswer(f);
                    }
                    catch (Exception ex)
                    {
                        // a failing answer closes its dialog; Dispose rethrows it
                        error = error ?? ex;
                        f.DialogResult = DialogResult.Cancel;
                    }
                }
                else if (!mAnswering.Any(type => type.IsInstanceOfType(f))
                    || (answered.TryGetValue(f, out DateTime when) && DateTime.Now > when.AddSeconds(30)))
                {
                    f.DialogResult = DialogResult.Cancel;
                }
            };
            mAnswering.Add(inType);
            Application.Idle += idle;
            wake.Start();
            return new Unhook(() =>
            {
                wake.Dispose();
                Application.Idle -= idle;
                mAnswering.Remove(inType);
                if (error != null)
                    throw error;
            });
        }

        private static readonly System.Collections.Generic.List<Type> mAnswering = new System.Collections.Generic.List<Type>();

        private sealed class Unhook : IDisposable
        {
            private readonly Action mUndo;

            public Unhook(Action inUndo)
            {
                mUndo = inUndo;
            }

            public void Dispose()
            {
                mUndo();
            }
        }

        public static T Find<T>(Control inForm, string inName) where T : Control
        {
            return (T)inForm.Controls.Find(inName, true)[0];
        }

        public static object Field(object inTarget, string inField)
        {
            return inTarget.GetType().GetField(inField, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(inTarget);
        }

        public static object Call(object inTarget, string inMethod, params object[] inArgs)
        {
            System.Reflection.MethodInfo m = inTarget.GetType().GetMethod(inMethod,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            try
            {
                return m.Invoke(inTarget, inArgs);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
