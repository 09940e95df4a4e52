/*
 * Reuses an already listed checklist window for the same owner and key, or builds a new one.
 * GetChecklist searches the static sForms list for a match and otherwise calls CreateForm, which
 * runs the private constructor and then awaits Prepare to wire the notes box and load the
 * checklist. A new window is placed beside the active form, or where the last checklist was placed
 * or closed. It is nudged down and right when other forms are listed, and pulled left to fit its
 * screen. Forms leave sForms when they close or when their controlling form closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading.Tasks;
using HQ.Sales;
using static HQ.PrimaryKey;

namespace HQ
{
    /// <summary>This is a wrapper form for a very useful generic user control that implements a checklist specific to an item (must 
    /// participate in the model). Action Items, Opportunities.</summary>
    public partial class ChecklistForm : Form
    {
        /// <summary>
        /// Forms that finished CreateForm and were shown or asked to show; created lazily on the
        /// first GetChecklist call.
        /// </summary>
        private static List<ChecklistForm> sForms;
        /// <summary>
        /// Location of the last checklist placed or closed; a new window with no explicit location
        /// starts here instead of beside the active form.
        /// </summary>
        public static Point? mChecklistLoc;
        private ChecklistUserControl mControl;

        /// <summary>
        /// Records where the user left the window so the next new checklist opens at that spot.
        /// </summary>
        private static void Cf_FormClosed(object sender, FormClosedEventArgs e)
        {
            mChecklistLoc = ((Form)sender).Location;
        }

        // If inShow is false, show will happen with FormShown
        public static async Task<ChecklistForm> GetChecklist(ConnMgr inConnMgr, Form inControllingForm, EOwner inItemOwner, PrimaryKey inItemKey, bool inShow = true, Point? inLocation = null, string inTitle = null)
        {
            ChecklistForm cf = null;

            if (sForms == null)
                sForms = new List<ChecklistForm>();
            else
            {
                // The search runs only when the list already existed; on the first call it is
                // created empty. Listed forms have finished Prepare, so their ChecklistMgr is set.
                foreach (ChecklistForm f in sForms)
                {
                    if (f.ChecklistMgr.Owner == inItemOwner && f.ChecklistMgr.OwnerKey == inItemKey)
                    {
                        cf = f;
                        break;
                    }
                }
            }

            if (cf == null)
            {
                cf = await CreateForm(inConnMgr, inControllingForm, inItemOwner, inItemKey, inTitle);
                // A form created without showing is listed only from its Shown event, so the
                // search above cannot return it before then.
                if (inShow)
                {
                    sForms.Add(cf);
                }
                else
                {
                    cf.Shown += FormShown;
                }

                if (inLocation == null)
                {
                    // ActiveForm is null when no form of the application has focus, so the main
                    // form becomes the anchor.
                    Form form = ActiveForm;

                    if (form == null)
                        form = MainForm.sMainForm;

                    Point loc;

                    // The default spot is the anchor's top right corner, just right of the anchor
                    // form.
                    if (mChecklistLoc == null)
                        loc = new Point(form.Location.X + form.Width, form.Location.Y);
                    else
                        loc = (Point)mChecklistLoc;

                    // A form shown now was already added to sForms above, so the count includes it
                    // and the 10 pixel offset applies whenever inShow is true.
                    if (sForms.Count > 0)
                    {
                        loc.X += 10;
                        loc.Y += 10;
                    }

                    // The working area of the screen holding the chosen point is used for
                    // clamping; the primary screen is used when none holds it or enumeration
                    // throws.
                    Screen showScreen = Screen.PrimaryScreen;

                    try
                    {
                        foreach (Screen s in Screen.AllScreens)
                        {
                            if (s.WorkingArea.Contains(loc))
                            {
                                showScreen = s;
                                break;
                            }
                        }
                    }
                    catch { } // can throw invalid BaseControlWindow if screensaver is kicking off

                    // sLeft is the window's right edge. If it passes the screen's right edge the
                    // window moves left by the overshoot: X 1800 with width 300 gives 2100, and
                    // against a right edge of 1920 the window shifts 180 to X 1620. Only the right
                    // edge is checked.
                    int sLeft = loc.X + cf.Width;
                    int sRight = showScreen.WorkingArea.Width + showScreen.WorkingArea.X;

                    if (sLeft > sRight)
                        loc.X -= sLeft - sRight;

                    inLocation = loc;
                }

                // Without a manual start position WinForms ignores the Location set here when the
                // form is shown.
                cf.StartPosition = FormStartPosition.Manual;
                cf.Location = (Point)inLocation;

                mChecklistLoc = inLocation;

                cf.FormClosed += Cf_FormClosed;
            }

            // An existing form found above is shown and raised too; with inShow false it is
            // returned unchanged.
            if (inShow)
            {
                cf.Show();
                cf.BringToFront();
            }

            return cf;
        }

        private static void FormShown(object sender, EventArgs e)
        {
            ChecklistForm cf = sender as ChecklistForm;

            if (cf != null && sForms != null && !sForms.Contains(cf))
                sForms.Add(cf);
        }

        /// <summary>
        /// The constructor is private, so other classes create forms here; ChecklistMgr stays null
        /// until Prepare completes.
        /// </summary>
        public static async Task<ChecklistForm> CreateForm(ConnMgr inConnMgr, Form inControllingForm, EOwner inItemOwner, PrimaryKey inItemKey, string inTitle)
        {
            ChecklistForm f = new ChecklistForm(inConnMgr, inControllingForm, inItemOwner, inItemKey, inTitle);
            await f.Prepare(inConnMgr, inControllingForm, inItemOwner);
            return f;
        }

        // private so that we go through the safer async CreateForm to create
        private ChecklistForm(ConnMgr inConnMgr, Form inControllingForm, EOwner inItemOwner, PrimaryKey inItemKey, string inTitle)
        {
            InitializeComponent();

            if (inTitle != null)
                Text = inTitle;
            mControl = new ChecklistUserControl(inConnMgr, inItemOwner, inItemKey);
            // The checklist fills the first panel. The split's panels get their sizes only when it
            // lays out (under Mono after this constructor), so a size copied from the panel here
            // was 0 x 0 and the anchored list stayed invisible; docking follows the panel.
            mControl.Dock = DockStyle.Fill;
            sc_Checklist.Panel1.Controls.Add(mControl);

            // The checklist closes together with the form that controls it.
            if (inControllingForm != null)
                inControllingForm.FormClosed += InControllingForm_FormClosed;
        }

        private async Task Prepare(ConnMgr inConnMgr, Form inControllingForm, EOwner inItemOwner)
        {
            // The notes manager is bound to this form's notes box and its add and clear buttons,
            // then handed to the user control so checklist and notes share it.
            Sales.NotesManager notesMgr = new NotesManager(inConnMgr, inItemOwner, null, Notes.EPerms.eFullControl, this, t_Notes, null, b_AddNote, b_ClearNote, false);

            await mControl.Prepare(inControllingForm, notesMgr);
        }

        private void InControllingForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Close();
            if (sForms != null)
                sForms.Remove(this);
        }

        /// <summary>
        /// Null until Prepare has finished.
        /// </summary>
        public DynamicChecklistMgr ChecklistMgr => mControl.ChecklistMgr;

        /// <summary>
        /// Dropping closed forms lets a later GetChecklist for the same item build a fresh window.
        /// </summary>
        private void ChecklistForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (sForms != null)
                sForms.Remove(this);
        }
    }
}
