/*
 * Lists DocAnalyzer results in a check-box grid and copies each change of a row's check back into
 * its result's SetDocIndex. Add remembers which results arrived with SetDocIndex set. The
 * ItemCheck handler refuses to check any other row, and ItemChecked writes every change it allows
 * to the result in the row's Tag. Selecting a row fills the read-only box below with that result's
 * extracted values, followed by its page text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
    /// <summary>
    /// Shows what DocAnalyzer found in a document, one row per identified document with its pages,
    /// and the extracted values and page text of the selected row. The check box of a row is its
    /// SetDocIndex: whether OK files those pages and dates in the document index. Only a row the
    /// caller offered for the index can be checked; the user may decline it.
    /// </summary>
    public class DocAnalysis : Form
    {
        private ConnMgr mConnMgr;
        /// <summary>
        /// Results that arrived with SetDocIndex set; only these can be checked, including again
        /// after the user unchecks them.
        /// </summary>
        private HashSet<DocAnalyzer.DocDefResult> mIndexable = new HashSet<DocAnalyzer.DocDefResult>();
        private ListView lv_Results;
        private TextBox t_Details;
        private Button b_OK;
        private Button b_Cancel;

        public DocAnalysis(ConnMgr inConnMgr)
        {
            mConnMgr = inConnMgr;
            InitializeComponent();
        }

        public void Add(DocAnalyzer.DocDefResult inResult)
        {
            // Pages are zero-based and shown one-based: FirstPage 2 and LastPage 4 show "3 - 5", a
            // single page 0 shows "1".
            string pages = inResult.FirstPage == inResult.LastPage ? $"{inResult.FirstPage + 1}" : $"{inResult.FirstPage + 1} - {inResult.LastPage + 1}";
            ListViewItem item = new ListViewItem(new string[] { inResult.DocDef?.Name ?? "", pages, inResult.Summary ?? "" });
            item.Tag = inResult;
            if (inResult.SetDocIndex)
                mIndexable.Add(inResult);
            item.Checked = inResult.SetDocIndex;
            // Greyed rows can still be checked if they were offered for the index.
            if (!inResult.IsApplicable || inResult.IsUnknown)
                item.ForeColor = SystemColors.GrayText;
            lv_Results.Items.Add(item);
            // The first row added is selected, which fills the details box.
            if (lv_Results.Items.Count == 1)
                item.Selected = true;
        }

        private void lv_Results_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Putting back CurrentValue cancels the check; unchecking is never blocked.
            if (e.NewValue == CheckState.Checked && !mIndexable.Contains((DocAnalyzer.DocDefResult)lv_Results.Items[e.Index].Tag))
                e.NewValue = e.CurrentValue;
        }

        private void lv_Results_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            ((DocAnalyzer.DocDefResult)e.Item.Tag).SetDocIndex = e.Item.Checked;
        }

        private void lv_Results_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lv_Results.SelectedItems.Count == 0)
            {
                t_Details.Text = "";
                return;
            }

            DocAnalyzer.DocDefResult r = (DocAnalyzer.DocDefResult)lv_Results.SelectedItems[0].Tag;
            StringBuilder sb = new StringBuilder();
            if (r.Results != null)
            {
                foreach (DocAnalyzer.DocResult f in r.Results)
                {
                    // Date nodes show their parsed date, others their text; pages are shown
                    // one-based.
                    string value = f.Node is DocAnalyzer.DocSearchDate ? f.DateValue.ToShortDateString() : f.Value;
                    sb.AppendLine($"{f.Node?.ElementName}: {value}  (page {f.Page + 1})");
                }
                sb.AppendLine();
            }
            sb.Append(r.Text);
            // CRLF is first folded to LF so that existing CRLF pairs do not become CR CR LF; every
            // break then becomes CRLF for the multiline TextBox.
            t_Details.Text = sb.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        private void InitializeComponent()
        {
            lv_Results = new ListView();
            t_Details = new TextBox();
            b_OK = new Button();
            b_Cancel = new Button();
            SuspendLayout();
            lv_Results.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lv_Results.Location = new Point(8, 8);
            lv_Results.Size = new Size(624, 150);
            lv_Results.View = View.Details;
            lv_Results.CheckBoxes = true;
            lv_Results.FullRowSelect = true;
            lv_Results.HideSelection = false;
            lv_Results.MultiSelect = false;
            lv_Results.Columns.Add("Document", 220);
            lv_Results.Columns.Add("Pages", 70);
            lv_Results.Columns.Add("Summary", 320);
            lv_Results.ItemCheck += lv_Results_ItemCheck;
            lv_Results.ItemChecked += lv_Results_ItemChecked;
            lv_Results.SelectedIndexChanged += lv_Results_SelectedIndexChanged;
            t_Details.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            t_Details.Location = new Point(8, 166);
            t_Details.Size = new Size(624, 260);
            t_Details.Multiline = true;
            t_Details.ReadOnly = true;
            t_Details.ScrollBars = ScrollBars.Both;
            b_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            b_OK.Location = new Point(452, 434);
            b_OK.Size = new Size(86, 26);
            b_OK.Text = "OK";
            b_OK.DialogResult = DialogResult.OK;
            b_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            b_Cancel.Location = new Point(546, 434);
            b_Cancel.Size = new Size(86, 26);
            b_Cancel.Text = "Cancel";
            b_Cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = b_OK;
            CancelButton = b_Cancel;
            ClientSize = new Size(640, 468);
            Controls.Add(lv_Results);
            Controls.Add(t_Details);
            Controls.Add(b_OK);
            Controls.Add(b_Cancel);
            Text = "Document Analysis";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
