using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ.Polygraphs;
using static HQ.Tests;

namespace HQ
{
    // The piece of PolygraphWindow that shows a day, keeps the statistics panels and the schedule
    // summary up to date, and opens the exam windows from the board.
    public partial class PolygraphWindow : Form
    {
        #region Day and list
        /// <summary>
        /// Moves the board to inDate. Past days show their finished exams as well; while the user
        /// has not chosen otherwise, a day other than today shows only that day. With inReload the
        /// lists are emptied and the update thread loads the day again at once.
        /// </summary>
        protected void ShowTests(DateTime inDate, bool inReload)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<DateTime, bool>(ShowTests), inDate, inReload);
                return;
            }

            mCurDate = inDate.Date;
            mUsingToday = mCurDate == DateTime.Today;

            mPreparingSearch = true;
            if (mSearchText == null)
            {
                c_Inactive.Checked = mCurDate < DateTime.Today;
                l_CurDate.Text = mCurDate.ToShortDateString();
            }
            if (!mUserSetSelDayOnly && !mUsingToday)
            {
                cb_SelDateOnly.Checked = true;
            }
            mPreparingSearch = false;

            if (inReload)
            {
                LoadTests();
            }
        }

        private PKListItem FindListItem(ListView inList, PrimaryKey inKey)
        {
            if (inList.InvokeRequired)
            {
                FindListItemDelegate d = FindListItem;
                return (PKListItem)inList.Invoke(d, inList, inKey);
            }

            foreach (ListViewItem item in inList.Items)
            {
                if (item is PKListItem pk && pk.Key == inKey)
                {
                    return pk;
                }
            }
            return null;
        }

        /// <summary>
        /// The toolbar summary counts the schedules of the shown day: all of them, and those still
        /// waiting for their exam.
        /// </summary>
        private void UpdateScheduleSummary()
        {
            int scheduled = 0;
            int waiting = 0;
            lock (mKnownScheduledPolys)
            {
                foreach (ScheduledPolygraph sp in mKnownScheduledPolys)
                {
                    if (sp.Date != mCurDate || sp.CurStatus == ESchPolyStatus.eCancelled || sp.CurStatus == ESchPolyStatus.eVoided)
                    {
                        continue;
                    }
                    scheduled++;
                    if (sp.CurStatus == ESchPolyStatus.eOpen)
                    {
                        waiting++;
                    }
                }
            }

            SetScheduleSummary(scheduled == 0 ? PolygraphsLocalization.s_SchSummaryEmpty
                                              : string.Format(PolygraphsLocalization.s_SchSummary, scheduled, waiting));
        }

        private void SetScheduleSummary(string inMessage)
        {
            if (InvokeRequired)
            {
                SetScheduleSummaryDelegate d = SetScheduleSummary;
                Invoke(d, inMessage);
                return;
            }
            l_ScheduleSummary.Text = inMessage;
        }
        #endregion

        #region Statistics
        /// <summary>
        /// Recounts the locations and examiners panels from the known schedules and tests. It runs
        /// on the window's thread, so the counters handed by ref come back filled.
        /// </summary>
        private void DoUpdateStats()
        {
            if (InvokeRequired)
            {
                UpdateStatsCallback d = DoUpdateStats;
                Invoke(d);
                return;
            }

            bool restrictToAssignedExams = tb_MyExams.Checked;

            LocStats noloc = FindListItem(lv_Locations, null) as LocStats;
            if (noloc == null)
            {
                noloc = new LocStats(null, PolygraphsLocalization.s_LocUnknown, null);
                AddLocStat(noloc);
            }
            Examiner noone = FindListItem(lv_ExaminerStats, null) as Examiner;
            if (noone == null)
            {
                noone = new Examiner(null, PolygraphsLocalization.s_MissingExaminer);
                AddExaminerStat(noone);
            }

            DoStartStats();
            DoUpdateScheduledPolyStats(noloc);

            int login = 0, checkin = 0, open = 0, inprogress = 0;
            lock (mKnownTestItems)
            {
                DoUpdateExaminerStats(noloc, noone, noone, restrictToAssignedExams, ref login, ref checkin, ref open, ref inprogress);
            }
            DoFinalStats(noloc, login, checkin, open, inprogress);
        }

        private void DoStartStats()
        {
            foreach (LocStats loc in lv_Locations.Items)
            {
                loc.Reset();
                loc.UpdateItems();
            }
            ResetExaminers();
        }

        /// <summary>
        /// Examiners and the unknown location keep their rows only while something is counted
        /// for them (the examiners' rows show their new counts); the status line gives the totals
        /// of the day.
        /// </summary>
        private void DoFinalStats(LocStats noloc, int login, int checkin, int open, int inprogress)
        {
            if (noloc.mScheduled + noloc.mWaiting + noloc.mInProgress + noloc.mCompleted == 0)
            {
                lv_Locations.Items.Remove(noloc);
            }
            HandleDeadExaminers();

            l_Status.Text = open == 0 ? string.Format(PolygraphsLocalization.s_FinalStatsNoOpen, login, checkin, inprogress)
                                      : string.Format(PolygraphsLocalization.s_FinalStats, login, checkin, open, inprogress);

            BuildFilterList();
        }

        private void HandleDeadExaminers()
        {
            foreach (Examiner examiner in lv_ExaminerStats.Items.Cast<Examiner>().ToList())
            {
                if (examiner.mWaiting + examiner.mInProgress + examiner.mCompleted == 0)
                {
                    lv_ExaminerStats.Items.Remove(examiner);
                }
                else
                {
                    examiner.UpdateItems();
                }
            }
        }
        #endregion

        #region Exam windows
        /// <summary>
        /// Opens (or raises) the exam's management window. A schedule without an exam is offered
        /// to be turned into one first; an exam taken offline can't be managed here.
        /// </summary>
        private void ManageExam()
        {
            PolygraphDetail.TestItem lvi = SelectedTestItem;
            if (lvi == null)
            {
                ScheduledPolygraph sp = SelectedScheduledPoly;
                if (sp == null)
                {
                    return;
                }
                if (MessageBox.Show(this, PolygraphsLocalization.s_ManageCreateExam, PolygraphsLocalization.s_ManageCreateTitle,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
                lvi = CreateTest(sp, true);
                if (lvi == null)
                {
                    return;
                }
            }

            if ((lvi.Status & ELockStatus.eOffline) != 0)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_ManageOffline, PolygraphsLocalization.s_ManageOfflineTitle,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (lvi.ManageExamWindow == null && (lvi.Status & ELockStatus.eLoggedIn) != 0)
            {
                if (MessageBox.Show(this, PolygraphsLocalization.s_ManageUserLoggedIn, PolygraphsLocalization.s_ManageUserLoggedInTitle,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
            }

            if (lvi.ManageExamWindow == null)
            {
                LoadQuestions(lvi, false);
                lvi.ManageExamWindow = new Polygraphs.ManageExam(mConnMgr, lvi, null);
                MainForm.SetupEditMenu(lvi.ManageExamWindow);
                lvi.ManageExamWindow.MdiParent = MdiParent;
                lvi.ManageExamWindow.Show();
            }
            lvi.ManageExamWindow.BringToFront();
        }

        /// <summary>
        /// Finalizes the selected exam through the review dialog. An exam that is not complete, or
        /// whose relevant questions are not all scored, is finalized only when the user confirms.
        /// </summary>
        protected void CompleteTest()
        {
            PolygraphDetail.TestItem lvi = SelectedTestItem;
            if (lvi == null)
            {
                return;
            }

            if ((lvi.Status & ELockStatus.eExamComplete) == 0)
            {
                if (MessageBox.Show(this, PolygraphsLocalization.s_CompleteNotComplete, PolygraphsLocalization.s_CompelteErrorTitle,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
            }

            LoadQuestions(lvi, false);
            bool unscored = lvi.Questions != null && lvi.Questions.Cast<PolygraphDetail.IQuestion>().Any(
                q => q.QuestionType == EQuestionTypes.eExamRelevant && !q.Inactive && (int)q.InstResponseCode == 0);
            if (unscored)
            {
                if (MessageBox.Show(this, PolygraphsLocalization.s_CompleteNotScored, PolygraphsLocalization.s_CompelteErrorTitle,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
            }

            PolygraphReview pr = new PolygraphReview(mConnMgr, lvi);
            if (pr.ShowDialog(this) == DialogResult.OK)
            {
                lvi.UpdateItems(mALFlags, mConnMgr);
                UpdateToolbar();
                UpdateAssistant(true);
            }
        }

        private void PrintResponseReport()
        {
            PolygraphDetail.TestItem lvi = SelectedTestItem;
            if (lvi != null)
            {
                Polygraphs.ManageExam.PrintResponseReport(mConnMgr, lvi.Key);
            }
        }

        private void DoWatchVerifEye()
        {
            PolygraphDetail.TestItem lvi = SelectedTestItem;
            if (lvi != null && lvi.TestTypeFlags.HasFlag(ETestTypes.eVerifEye))
            {
                WatchVerifEye.SetupWatcher(mConnMgr, lvi.Key);
            }
        }

        /// <summary>
        /// Takes the exam's VerifEye test out of the VerifEye queue and drops its link.
        /// </summary>
        private async Task<bool> DeleteVerifEyeExam(PolygraphDetail.TestItem inTest)
        {
            VerifEyeSupport.HQTest test = new VerifEyeSupport.HQTest(mConnMgr, inTest.Key);
            await test.GetTestData();
            return await test.Delete(MainForm.AppLogger);
        }
        #endregion
    }
}
