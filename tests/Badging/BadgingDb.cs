using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Badging
{
    /// <summary>
    /// Helpers of the badging tests: the forms are shown modally and driven from their Shown event,
    /// their controls reached by field name, as the user would fill them in.
    /// </summary>
    internal static class BadgingDb
    {
        /// <summary>
        /// A test type (polygraph's table) for the sites and badges to refer to.
        /// </summary>
        public static PrimaryKey TestType(ConnMgr inConnMgr, string inName)
        {
            NonQuery nq = new NonQuery(inConnMgr, "INSERT testtypes SET Name=@Name");
            nq.AddInputParameter("@Name", inName);
            PrimaryKey key = nq.Run("testtypes");
            nq.Close();
            return key;
        }

        public static T Field<T>(object inForm, string inName)
        {
            FieldInfo field = inForm.GetType().GetField(inName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Assert.True(field != null, inForm.GetType().Name + " has no " + inName);
            return (T)field.GetValue(inForm);
        }

        /// <summary>
        /// Shows inForm modally, runs inUser once it is up (it presses the buttons) and gives the
        /// dialog's result; a dialog still open afterwards is cancelled.
        /// </summary>
        public static DialogResult Show(Form inForm, Action inUser)
        {
            Exception failure = null;
            inForm.Shown += (s, e) => inForm.BeginInvoke(new MethodInvoker(() =>
            {
                try
                {
                    inUser();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                if (inForm.Visible)
                {
                    inForm.DialogResult = DialogResult.Cancel;
                }
            }));
            DialogResult result = inForm.ShowDialog();
            if (failure != null)
            {
                throw new Exception("while the form was up", failure);
            }
            return result;
        }

        /// <summary>
        /// Answers the pick lists the code opens, in turn: each PKListDialog that comes up gets
        /// the row whose text is the next of inRows picked and OK pressed.
        /// </summary>
        public static void Pick(params string[] inRows)
        {
            int next = 0;
            HashSet<Form> answered = new HashSet<Form>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    PKListDialog dialog = form as PKListDialog;
                    if (dialog == null || !dialog.Visible || answered.Contains(dialog) || next >= inRows.Length)
                    {
                        continue;
                    }
                    answered.Add(dialog);
                    foreach (PKListItem item in dialog.GetAllItems())
                    {
                        item.Selected = item.Text == inRows[next];
                    }
                    next++;
                    ((IButtonControl)dialog.AcceptButton).PerformClick();
                    break;
                }
                if (next >= inRows.Length)
                {
                    timer.Stop();
                }
            };
            timer.Start();
        }

        public static void Click(Form inForm, string inButton)
        {
            Field<Button>(inForm, inButton).PerformClick();
        }
    }
}
