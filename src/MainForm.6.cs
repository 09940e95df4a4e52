/*
 * Event handlers and helpers of the main form. Most menu and toolbar clicks open a dialog or a
 * window and pass it the shared connection manager mConnMgr; some first check a permission. The
 * form's placement is saved as a comma-separated local setting and read back by
 * RestoreWindowLocation. The mIsSettingSize flag keeps the save routine quiet while a restore or a
 * drag-resize is under way. A converter reads a fixed-width deposit file and rewrites it as
 * comma-separated records. A grammar check sends a text box's contents to the report client, then
 * applies the reply back on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms.Tools;
using Forge.OpenAI;
using System.Net.Mail;
using System.Net.Http;
using System.Net.Cache;
using HQ.App;

namespace HQ
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Adapter that exposes one text control to the Syncfusion spell checker through
        /// ISpellCheckerAdvEditorTools; every text member reads and writes the whole Control.Text.
        /// </summary>
        private class SpellCheckEditor : ISpellCheckerAdvEditorTools
        {
            public SpellCheckEditor(TextBoxBase tb)
            {
                Control = tb;
            }

            public Control Control { get; set; }

            /// <summary>
            /// CurrentWord maps to the entire text, not a single word, so assigning it replaces
            /// everything in the control.
            /// </summary>
            public string CurrentWord
            {
                set
                {
                    Control.Text = value;
                }
                get
                {
                    return Control.Text;
                }
            }

            public string Text
            {
                set
                {
                    Control.Text = value;
                }
                get
                {
                    return Control.Text;
                }
            }

            /// <summary>
            /// ControlToCheck is an alias for Control; assigning it retargets the adapter, and the
            /// new control need not be a TextBoxBase.
            /// </summary>
            public Control ControlToCheck
            {
                set
                {
                    Control = value;
                }
                get
                {
                    return Control;
                }
            }

            /// <summary>
            /// Only a TextBoxBase can select; for any other control the null-conditional call does
            /// nothing.
            /// </summary>
            public void SelectText(int startIndex, int length)
            {
                (Control as TextBoxBase)?.Select(startIndex, length);
            }
        }

        private static ArrayList mTrackedWindows = new ArrayList();
        /// <summary>
        /// When set, GetTextBoxForMenu uses this control in preference to the context menu's source
        /// control.
        /// </summary>
        private static TextBoxBase sFocusedControl = null;
        private static ContextMenuStrip sSpellCheckerMenu = null;

        private void mi_MailingLists_Click(object sender, EventArgs e)
        {
            MailingLists dlg = new MailingLists(mConnMgr);

            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Requires the scheduling permission; without it the click silently does nothing.
        /// </summary>
        private void mi_TurnoverAnalysis_Click(object sender, EventArgs e)
        {
            if (!mConnMgr.Allows(Permissions.kScheduling))
            {
                return;
            }

            // ShowWindow is tried first, and only when it returns false is a new TurnoverAnalysis
            // built and handed to WindowOpened.
            if (!ShowWindow(typeof(TurnoverAnalysis)))
            {
                WindowOpened(new TurnoverAnalysis(mConnMgr), null);
            }
        }


        private void mi_BCDefineSites_Click(object sender, EventArgs e)
        {
            var dlg = new BackgroundChecks.BCDefineSites(mConnMgr);

            dlg.ShowDialog(this);
        }


        private void mi_BCDefineUsers_Click(object sender, EventArgs e)
        {
            var dlg = new BackgroundChecks.BCDefineUsers(mConnMgr);

            dlg.ShowDialog(this);
        }


        private void mi_FastSupport_Click(object sender, EventArgs e)
        {
            // The support program is resolved from the executable's own folder rather than the
            // working directory; Process.Start throws if that file is missing.
            FileInfo fi = new FileInfo(Application.ExecutablePath);

            Process.Start(Path.Combine(fi.DirectoryName, @"Support Files\G2A-RS Customer Attended App.exe"));
        }


        private void mi_EmpDeductions_Click(object sender, EventArgs e)
        {
            Accounting.GeneralAcct.DeductionsReport(mConnMgr);
        }

        private void mi_PayrollMgr_Click(object sender, EventArgs e)
        {
            Accounting.PayrollMgr.Show(mConnMgr);
        }


        private void b_PayrollMgr_Click(object sender, System.EventArgs e)
        {
            Accounting.PayrollMgr.Show(mConnMgr);
        }


        private void b_TestTracker_Click(object sender, System.EventArgs e)
        {
            ShowTestTrackerWindow();

        }

        private void mi_PolyTracker_Click(object sender, System.EventArgs e)
        {
            ShowTestTrackerWindow();
        }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void mi_InsuranceMgr_Click(object sender, System.EventArgs e)
        {
            ShowInsuranceManagerWindow();
        }

        /// <summary>
        /// Same pattern as the turnover window: ShowWindow first, and a new CallList only when it
        /// returns false.
        /// </summary>
        protected void ShowCallListWindow()
        {
            if (!ShowWindow(typeof(SpecialDialogs.CallList)))
            {
                WindowOpened(new SpecialDialogs.CallList(mConnMgr), null);
            }
        }

        private void mi_CallList_Click(object sender, EventArgs e)
        {
            ShowCallListWindow();
        }

        private void MainForm_LocationChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reads back the "State,X,Y,Width,Height" string that StoreWindowLocation writes and
        /// applies it. mIsSettingSize is raised first because setting Location and Size raises
        /// SizeChanged, which would otherwise save a half-applied placement.
        /// </summary>
        private void RestoreWindowLocation()
        {
            mIsSettingSize = true;

            try
            {
                Rectangle screenArea = Screen.PrimaryScreen.WorkingArea;
                Rectangle bounds = screenArea;
                string locString = mConnMgr.ReadLocalSetting("MAINWINDOWLOC", null);

                if (locString == null)
                {
                    // With nothing saved, a 1024x768 window is centred on the primary working
                    // area; a 1920x1040 area gives X = 960 - 512 = 448 and Y = 520 - 384 = 136.
                    bounds = new Rectangle()
                    {
                        X = (screenArea.Width / 2) - (1024 / 2),
                        Y = (screenArea.Height / 2) - (768 / 2),
                        Width = 1024,
                        Height = 768
                    };
                }
                else
                {
                    string[] locStrings = locString.Split(',');
                    // Enum.Parse and the int.Parse calls throw on a malformed or short string, and
                    // the catch below turns any such failure into a maximized window.
                    FormWindowState windowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), locStrings[0]);

                    // A saved maximized state restores only the state; the stored coordinates are
                    // ignored.
                    if (windowState == FormWindowState.Maximized)
                    {
                        WindowState = windowState;
                        return;
                    }

                    bounds = new Rectangle()
                    {
                        X = int.Parse(locStrings[1]),
                        Y = int.Parse(locStrings[2]),
                        Width = int.Parse(locStrings[3]),
                        Height = int.Parse(locStrings[4]),
                    };
                }

                // A size as large as the working area in either dimension is shown maximized
                // instead of placed; for example, a saved width of 1920 on a 1920-wide area.
                if (bounds.Height >= screenArea.Height || bounds.Width >= screenArea.Width)
                {
                    WindowState = FormWindowState.Maximized;
                }
                else
                {
                    Location = new Point(bounds.X, bounds.Y);
                    Size = new Size(bounds.Width, bounds.Height);
                }
            }
            catch
            {
                // Any exception while restoring falls back to a maximized window.
                WindowState = FormWindowState.Maximized;
            }

            mIsSettingSize = false;
        }


        /// <summary>
        /// Saves placement as "State,X,Y,Width,Height", for example "Normal,100,50,1280,800", under
        /// MAINWINDOWLOC, the key RestoreWindowLocation reads. Each guard below returns without
        /// saving.
        /// </summary>
        private void StoreWindowLocation()
        {
            if (mConnMgr == null)
            {
                return;
            }

            // Skipped while RestoreWindowLocation is applying a placement or the user is mid-drag,
            // so only the settled size is kept.
            if (mIsSettingSize)
            {
                return;
            }

            // Sizes under 640x480 are not stored; for example, 600x800 is rejected because the
            // width is below 640.
            if (Size.Width < 640 || Size.Height < 480)
            {
                return;
            }

            // The off-screen test applies only to the Normal state, so maximized or minimized
            // placements are saved whatever their location.
            if (WindowState == FormWindowState.Normal && (Location.X < 0 || Location.Y < 0))
            {
                return;
            }

            string windowLocation = $"{WindowState},{Location.X},{Location.Y},{Size.Width},{Size.Height}";

            mConnMgr.SaveLocalSetting("MAINWINDOWLOC", windowLocation);
        }

        /// <summary>
        /// Clears the flag set in ResizeBegin and saves once, so a drag-resize is stored when it
        /// ends rather than at every intermediate SizeChanged.
        /// </summary>
        private void MainForm_ResizeEnd(object sender, EventArgs e)
        {
            mIsSettingSize = false;
            StoreWindowLocation();
        }

        /// <summary>
        /// Handles size changes made outside a drag, such as maximizing; during a drag,
        /// StoreWindowLocation ignores these calls because mIsSettingSize is true.
        /// </summary>
        private void MainForm_SizeChanged(object sender, EventArgs e)
        {
            StoreWindowLocation();
        }

        private void MainForm_ResizeBegin(object sender, EventArgs e)
        {
            mIsSettingSize = true;
        }

        /// <summary>
        /// One entry line of the deposit input, with each field kept as the trimmed text read from
        /// its fixed columns.
        /// </summary>
        private class SDDData
        {
            public string routingNumber;
            public string accountNumber;
            public string amt;
            public string id;
            public string name;
        }

        /// <summary>
        /// Converts a fixed-width deposit file to comma-separated records. Both dialogs must be
        /// confirmed before anything is read, and cancelling either leaves no output. One pass
        /// collects the header bank fields and every entry line; the output is then one type-1
        /// header, one type-5 batch record and one type-6 record per entry.
        /// </summary>
        private void Mi_DirectDepositConverter_Click(object sender, EventArgs e)
        {
            if (ofd_DirectDeposit.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            if (sfd_DirectDeposit.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            StreamReader sr = new StreamReader(ofd_DirectDeposit.OpenFile());
            string bankRouting = "";
            string bankAccount = "";
            decimal totalAmt = 0;
            List<SDDData> ddList = new List<SDDData>();

            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();

                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                // The first character picks the record kind; lines starting with 7, 8 or 9 are
                // skipped, and any other unmatched leading character is ignored as well.
                switch (line[0])
                {
                    case '7':
                    case '8':
                    case '9':
                        continue;

                    case '1':
                        // From a header line, six characters at offset 23 and four at offset 29
                        // are kept untrimmed. A header shorter than 33 characters makes Substring
                        // throw, and if several type-1 lines appear, the last one wins.
                        bankRouting = line.Substring(23, 6);
                        bankAccount = line.Substring(29, 4);
                        continue;

                    case '6':
                        // Entry columns by offset: routing 3–11, account 12–28, amount 29–38, id
                        // 39–53, name 54–75; a line shorter than 76 characters throws.
                        SDDData ddData = new SDDData
                        {
                            routingNumber = line.Substring(3, 9).Trim(),
                            accountNumber = line.Substring(12, 17).Trim(),
                            amt = line.Substring(29, 10).Trim(),
                            id = line.Substring(39, 15).Trim(),
                            name = line.Substring(54, 22).Trim()
                        };

                        ddList.Add(ddData);
                        // decimal.Parse throws on a blank or non-numeric amount. Only the total is
                        // numeric; each amount is copied to the output as the text read.
                        totalAmt += decimal.Parse(ddData.amt);
                        break;
                }
            }

            sr.Close();

            DateTime thursday = DateTime.Today;
            // Random.Next(0, 9) excludes its upper bound, so the value is 0 through 8.
            int randomSyncID = (new Random()).Next(0, 9);

            // Steps forward one day at a time to the next Thursday, or keeps today if it is
            // already Thursday; from a Monday it lands three days later.
            for (; thursday.DayOfWeek != DayOfWeek.Thursday; thursday = thursday.AddDays(1)) ;

            StreamWriter sw = new StreamWriter(sfd_DirectDeposit.OpenFile());

            Utilities.WriteCSVField(sw, "1");
            Utilities.WriteCSVField(sw, randomSyncID);
            Utilities.WriteCSVField(sw, bankRouting);
            Utilities.WriteCSVField(sw, bankAccount);
            Utilities.WriteCSVField(sw, ddList.Count);
            // The cast drops any fractional part and D12 zero-pads to twelve digits, so a total of
            // 12345 is written as 000000012345.
            Utilities.WriteCSVField(sw, $"{(int)totalAmt:D12}");
            Utilities.WriteCSVField(sw, "");
            Utilities.WriteCSVField(sw, "001");
            Utilities.EndCSVRecord(sw);

            int batchNum = 100;

            Utilities.WriteCSVField(sw, "5");
            Utilities.WriteCSVField(sw, "220");
            Utilities.WriteCSVField(sw, "50003766");
            Utilities.WriteCSVField(sw, "PPD");
            Utilities.WriteCSVField(sw, "PAYROLL");
            // The batch date field is that Thursday's year minus 2000, followed by the month and
            // day, each padded to two digits.
            Utilities.WriteCSVField(sw, $"{thursday.Year - 2000}{thursday.Month:D2}{thursday.Day:D2}");
            Utilities.WriteCSVField(sw, $"{(int)totalAmt:D12}");
            Utilities.WriteCSVField(sw, "");
            Utilities.WriteCSVField(sw, batchNum);
            // The entry count written here and in the header is ddList.Count, the number of type-6
            // lines read.
            Utilities.WriteCSVField(sw, ddList.Count);
            Utilities.EndCSVRecord(sw);

            int recordNumber = 1;

            foreach (var dd in ddList)
            {
                Utilities.WriteCSVField(sw, "6");
                Utilities.WriteCSVField(sw, "22");
                Utilities.WriteCSVField(sw, dd.routingNumber);
                Utilities.WriteCSVField(sw, dd.accountNumber);
                Utilities.WriteCSVField(sw, dd.amt);
                Utilities.WriteCSVField(sw, dd.id);
                Utilities.WriteCSVField(sw, dd.name);
                // The trace field is the batch number directly followed by the unpadded running
                // count, so entries 1 and 12 of batch 100 give 1001 and 10012.
                Utilities.WriteCSVField(sw, $"{batchNum}{recordNumber++}");
                Utilities.WriteCSVField(sw, "");
                Utilities.EndCSVRecord(sw);
            }

            sw.Close();
        }

        private void tb_Patron_Click(object sender, EventArgs e)
        {
            Patron.PatronController.ActivateController(mConnMgr, false);
        }

        private void mi_Patron_Click(object sender, EventArgs e)
        {
            Patron.PatronController.ActivateController(mConnMgr, false);
        }

        private async void mi_InvoiceMgr_Click(object sender, EventArgs e)
        {
            await Accounting.InvoiceMgr.ShowWindow(mConnMgr);
        }

        private async void b_InvoiceMgr_Click(object sender, EventArgs e)
        {
            await Accounting.InvoiceMgr.ShowWindow(mConnMgr);
        }

        private void b_TimeClock_Click(object sender, EventArgs e)
        {
            Accounting.UserTimeClock.Show(mConnMgr);
        }

        /// <summary>
        /// Finds the text box a context-menu command acts on: sFocusedControl when set, otherwise
        /// the SourceControl of the ContextMenuStrip that owns the clicked item. The result is null
        /// if the sender is not a menu item or the source is not a text box.
        /// </summary>
        private TextBoxBase GetTextBoxForMenu(object sender)
        {
            return sFocusedControl ?? ((sender as ToolStripMenuItem)?.GetCurrentParent() as ContextMenuStrip)?.SourceControl as TextBoxBase;
        }

        /// <summary>
        /// Sends the whole text for checking, and does nothing unless a connected global
        /// ReportClient and a target text box both exist. The box travels in cmd.Tag so
        /// GrammarResponse can find it when the reply arrives.
        /// </summary>
        private void mi_GrammarChecker_Click(object sender, EventArgs e)
        {
            Reports.ReportClient rc = Reports.ReportClient.GlobalClient(mConnMgr);

            if (rc == null || !rc.Connected)
            {
                return;
            }

            TextBoxBase tb = GetTextBoxForMenu(sender);

            if (tb == null)
            {
                return;
            }

            var cmd = new Reports.GrammarCommand(tb.Text);
            cmd.Tag = tb;
            cmd.ResponseReceived += GrammarResponse;
            rc.Send(cmd);
        }

        private delegate void GrammarResponseDeelgate(Reports.Command inCommand);
        /// <summary>
        /// Reply handler for GrammarCommand. It may run off the UI thread, so it calls itself again
        /// through Invoke and returns; only the invoked pass touches the text box.
        /// </summary>
        private void GrammarResponse(Reports.Command inCommand)
        {
            if (InvokeRequired)
            {
                var dlg = new GrammarResponseDeelgate(GrammarResponse);

                Invoke(dlg, new object[] { inCommand });
                return;
            }

            try
            {
                var cmd = inCommand as Reports.GrammarCommand;

                if (cmd == null)
                {
                    return;
                }

                TextBoxBase tb = cmd.Tag as TextBoxBase;

                if (tb == null)
                {
                    return;
                }

                // cmd is replaced with the server's reply; the text box was already taken from the
                // original command's Tag.
                cmd = cmd.Response as Reports.GrammarCommand;

                if (cmd == null)
                {
                    return;
                }

                // Replies that are not Checked change nothing. Checked text that differs replaces
                // the box contents, and identical text produces a completion message instead.
                if (cmd.Checked)
                {
                    if (tb.Text != cmd.Text)
                    {
                        tb.Text = cmd.Text;
                    }
                    else
                    {
                        MessageBox.Show(tb.Parent, Properties.Resources.s_GrammarCheckComp, Properties.Resources.s_GrammarCheckTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while applying the reply are logged, not shown to the user.
                Logger.Error(ex, "Failed to apply grammar changes");
            }
        }

        private void toolStripSeparator9_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The semaphore starts with one free slot out of one, so at most one holder at a time.
        /// </summary>
        private static Semaphore OpenAISetupSem = new Semaphore(1, 1);
        private static bool sCaughtError = false;

        public delegate void TerminationNotificationType();
        private delegate void SetStatusCallback(string inStatus, int inProgressValue);
        private delegate void Proc_ExitedDelegate(object sender, EventArgs e);

        private void mi_Speech_Click(object sender, EventArgs e)
        {
            (new Polygraphs.SpeechSynth(mConnMgr)).ShowDialog();
        }
    }
}
