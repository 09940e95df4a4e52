/*
 * Renders each post's schedule control to a JPEG and passes one row per post to a post-schedule
 * report, and assigns a picked applicant to the selected shift. Also defines helper types: a name
 * comparer for scheduling elements, a set of filter flags, and a button and a label for posts.
 * StatusEntry objects share one ArrayList used as a stack of status messages, and only the last
 * entry in it writes its text to the status label. Clearing an entry removes it and shows the new
 * last entry's text, or blanks the label when none remain. Label writes are marshaled onto the
 * form's thread with Invoke.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using HQ.HR;
using HQ.Reports;
using HQ.Scheduling;
using Syncfusion.Windows.Forms.Tools;
using NodaTime;
using NodaTime.Extensions;
using Newtonsoft.Json.Linq;

namespace HQ
{
    public partial class Schedules : System.Windows.Forms.Form
    {
        //MEMBERS
        //CALLBACKS
        private delegate void GeneralCallback();

        private delegate void GeneralCallback_Key(PrimaryKey inKey);

        private delegate Employee GetSelectedEmployeeDelegate();

        private delegate void UpdateSiteCallback(SiteListItem inLVI);

        private delegate void UpdateSiteCallback_Site(Site inSite);

        private void PrintPostSchedules()
        {
            var site = GetSite;
            // Without a site nothing is built or shown.
            if (site == null)
            {
                return;
            }

            DataTable table = new("schedules");

            table.Columns.Add("SiteName");
            table.Columns.Add("PostName");
            table.Columns.Add("StartDate", typeof(DateTime));
            table.Columns.Add("EndDate", typeof(DateTime));
            table.Columns.Add("Schedule", typeof(byte[]));

            // Each item in cb_Posts is cast to ScheduleControl and yields one table row.
            foreach (ScheduleControl sc in cb_Posts.Items)
            {
                Rectangle r = sc.Bounds;
                // Moves the rectangle's origin to zero so the control draws at the bitmap's
                // top-left, e.g. bounds (10,20,300,200) become (0,0,300,200).
                r.Offset(-1 * r.Left, -1 * r.Top);
                Bitmap bitmap = new Bitmap(r.Width, r.Height);
                sc.DrawToBitmap(bitmap, r);
                // The buffer holds four bytes per pixel, e.g. 300x200 gives 240000 bytes. A
                // MemoryStream over a fixed array cannot grow, so the JPEG must fit. The whole
                // array is stored in the row, including the bytes after the JPEG data.
                byte[] memory = new byte[r.Width * r.Height * 4];
                MemoryStream stream = new(memory, true);
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                stream.Close();
                var row = table.NewRow();
                row["SiteName"] = site.Name;
                row["PostName"] = sc.Post.Name;
                row["StartDate"] = mStartDate;
                row["EndDate"] = mEndDate;
                row["Schedule"] = memory;
                table.Rows.Add(row);
            }

            // The finished table and the connection manager go to the report named
            // "Reports.PostSchedule".
            ReportProxy r0 = new("Reports.PostSchedule", table, mConnMgr, true, null, null);
            r0.DisplayReport(SchedulingLocalization.s_PostSchedule);
        }

        //EVENTS
        private void mi_SelectApplicant_Click(object sender, EventArgs e)
        {
            // Does nothing unless a shift is selected.
            if (mSelectedShift == null)
            {
                return;
            }

            // The second button (No) is the default, so pressing Enter cancels.
            if (MessageBox.Show(this
#pragma warning disable CS0618 // Type or member is obsolete
                , SchedulingLocalization.s_InsertAppConf, SchedulingLocalization.s_InsertAppConfTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
#pragma warning restore CS0618 // Type or member is obsolete
                MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            PickEmployee pick = new(mConnMgr, true, (PrimaryKey)null);
            // Limits the picker to applicants.
            pick.ForceClassification(Employee.EClassification.eApplicant);

            if (pick.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            Employee app = null;
            var selection = pick.Selection;
            // Reuses the matching Employee already held in mEmployees, found by comparing keys
            // with ==, before loading one from the database.
            foreach (var e0 in mEmployees)
            {
                if (selection == ((Employee)e0).Key)
                {
                    app = (Employee)e0;
                    break;
                }
            }

            if (app == null)
            {
                app = Employee.Load(mConnMgr, selection);
            }

            // If the key cannot be loaded either, the click is dropped silently.
            if (app == null)
            {
                return;
            }

            // The shift's day of week is passed through Shift.Convert before the assignment.
            DoAssignEmployee(app, mSelectedShift.Shift, mSelectedShift.StartDate,
                Shift.Convert(mSelectedShift.DOW));
        }

        private void mi_ViewVacancies_Click(object sender, EventArgs e)
        {
            VacancyListing form = new(mConnMgr);
            form.ShowDialog(this);
        }

        private class ContractAuth
        {
            public PrimaryKey AuthKey { get; set; }

            public PrimaryKey ContractKey { get; set; }

            public string AuthName { get; set; }

            public string ContractName { get; set; }
        }

        /// <summary>
        /// Orders scheduling elements by Name. A null sorts before any element, and two nulls
        /// compare equal. Two elements use culture-sensitive string.Compare, so "Alpha" comes
        /// before "Bravo".
        /// </summary>
        private class ElementComp : IComparer
        {
            //METHODS
            public int Compare(object x, object y)
            {
                SchedulingElement z1 = (SchedulingElement)x;
                SchedulingElement z2 = (SchedulingElement)y;
                if (z1 == null && z2 == null)
                {
                    return 0;
                }

                if (z1 == null && z2 != null)
                {
                    return -1;
                }

                if (z1 != null && z2 == null)
                {
                    return 1;
                }

                return string.Compare(z1.Name, z2.Name);
            }
        }

        /// <summary>
        /// Each filter is its own bit and can be combined with |. The declaration order does not
        /// follow bit order, and bits 14 and 15 are unassigned. eAll is ~0, which sets every bit.
        /// </summary>
        [FlagsAttribute]
        private enum EFilters
        {
            eRequirements = 1 << 0,
            eAuthorizations = 1 << 1,
            eLicenses = 1 << 2,
            eSkills = 1 << 3,
            eGroups = 1 << 12,
            eCriteria = 1 << 13,
            eGender = 1 << 4,
            eConflicts = 1 << 5,
            eAvailability = 1 << 6,
            eOvertime = 1 << 7,
            eRestrictions = 1 << 8,
            eEmployeePref = 1 << 9,
            eCompany = 1 << 10,
            eClient = 1 << 11,
            eOthers = 1 << 16,
            eHours = 1 << 17,
            eDivisions = 1 << 18,
            eAll = ~0,
        };


        /// <summary>
        /// Builds its caption from the post name, then the PIN in parentheses if it is not null,
        /// then a week suffix when inIndex is nonzero. For example, name "Gate", PIN "7" and index
        /// 2 give "Gate (7) [Week 2]".
        /// </summary>
        private class PostButton : Button
        {
            //MEMBERS
            private Post mPost;

            //CONSTRUCTORS
            public PostButton(Post inPost, int inX, int inY, int inWidth, int inHeight, int inIndex)
            {
                mPost = inPost;
                string text;
                if (inPost.PIN != null)
                {
                    text = inPost.Name + " (" + inPost.PIN + ")";
                }
                else
                {
                    text = inPost.Name;
                }

                if (inIndex != 0)
                {
                    text = string.Format("{0} [Week {1}]", text, inIndex);
                }

                Text = text;
                ForeColor = Color.Black;
                BackColor = Color.DarkGray;
                FlatStyle = FlatStyle.Flat;
                Width = inWidth;
                Height = inHeight;
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                // Point is a value type, so the location is copied, changed and assigned back.
                Point loc = Location;
                loc.X = inX;
                loc.Y = inY;
                Location = loc;
                Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, FontStyle.Bold,
                    GraphicsUnit.Point, 0);
            }

            public Post Post => mPost;

            //METHODS
            public override string ToString()
            {
                // Returns the caption so lists that display the button show the same text.
                return Text;
            }
        }

        private class PostLabel : Label
        {
            //CONSTRUCTORS
            public PostLabel(string inText, int inX, int inY, int inWidth, int inHeight)
            {
                Text = inText;
                Width = inWidth;
                // The label is never shorter than its font's PreferredHeight, even if a smaller
                // height is requested.
                Height = (PreferredHeight > inHeight) ? PreferredHeight : inHeight;
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                Point loc = Location;
                loc.X = inX;
                loc.Y = inY;
                Location = loc;
            }
        }
    }

    //STATUS CALLBACK RELATED
    internal class StatusEntry
    {
        //MEMBERS
        private string mText;
        /// <summary>
        /// The list is shared by every entry for the form, and its last element is the one shown.
        /// </summary>
        private ArrayList mQueue;
        private ToolStripStatusLabel mLabel;
        private ToolStripProgressBar mProgress;
        private Schedules mSchedulesForm;

        public StatusEntry(Schedules inSchedulesForm, ToolStripStatusLabel inLabel, ToolStripProgressBar inProgress,
            ArrayList inQueue, string inText)
        {
            mLabel = inLabel;
            mProgress = null;
            mSchedulesForm = inSchedulesForm;
            mQueue = inQueue;
            // A new entry goes to the end of the list and becomes active, so the Update call below
            // displays its text at once.
            mQueue.Add(this);
            if (mProgress != null)
            {
                mProgress.Visible = true;
                mProgress.MarqueeAnimationSpeed = 100;
            }

            Update(inText);
        }

        //METHODS
        private void DoUpdate()
        {
            try
            {
                // Calls from other threads re-run this method on the form's thread. Any exception
                // is swallowed, so a failed write just leaves the old text.
                if (mSchedulesForm.InvokeRequired)
                {
                    mSchedulesForm.Invoke(new UpdateCallback(DoUpdate));
                }
                else
                {
                    mLabel.Text = mText;
                }
            }
            catch
            {
                //NOT A BIG DEAL IF THIS FAILS
            }
        }

        public void Update(string inText)
        {
            mText = inText;
            // Entries that are not last only store their text. It is shown later when Activate is
            // called after the entries above them clear.
            if (mQueue.IndexOf(this) == (mQueue.Count - 1))
            {
                DoUpdate();
            }
        }

        public void Clear()
        {
            // Removing an entry from the middle changes nothing on screen beyond re-showing the
            // current last entry. Removing the last entry reveals the one below it.
            mQueue.Remove(this);
            if (mProgress != null)
            {
                mProgress.Visible = false;
                mProgress.MarqueeAnimationSpeed = 0;
            }

            if (mQueue.Count > 0)
            {
                ((StatusEntry)mQueue[mQueue.Count - 1]).Activate();
            }
            else
            {
                // With no entries left, the label is set to an empty string.
                mText = "";
                DoUpdate();
            }
        }

        /// <summary>
        /// Shows the stored text again. It is called when this entry becomes the last in the list.
        /// </summary>
        protected void Activate()
        {
            DoUpdate();
            if (mProgress != null)
            {
                mProgress.Visible = true;
                mProgress.MarqueeAnimationSpeed = 100;
            }
        }

        private delegate void UpdateCallback();
    }
}
