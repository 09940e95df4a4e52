using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// The shared pick list: a message, a list of PKListItems in columns, an optional comments box
    /// and an optional extra button, with OK and Cancel. The picked items are the checked ones
    /// when Checkboxes is on, else the selected ones.
    /// </summary>
    public class PKListDialog : Form
    {
        #region Attributes
        private Label l_Message;
        private ListView lv_Items;
        private TextBox tb_Comments;
        private Panel p_Buttons;
        private Button b_OK;
        private Button b_Cancel;
        private Button b_Other;
        private CheckBox cb_Other;
        #endregion

        #region Construction
        /// <param name="inTitle">The window title</param>
        /// <param name="inMessage">The text above the list</param>
        /// <param name="inMultiSelect">Whether more than one row can be picked</param>
        /// <param name="mSortable">Whether a click on a column header sorts the rows by it</param>
        public PKListDialog(string inTitle, string inMessage, bool inMultiSelect = false, bool mSortable = false)
        {
            InitializeComponent();
            Text = inTitle;
            l_Message.Text = inMessage;
            l_Message.Visible = !string.IsNullOrEmpty(inMessage);
            lv_Items.MultiSelect = inMultiSelect;
            if (mSortable)
                new StringSorter(lv_Items, 0, true);
        }

        private void InitializeComponent()
        {
            l_Message = new Label();
            lv_Items = new ListView();
            tb_Comments = new TextBox();
            p_Buttons = new Panel();
            b_OK = new Button();
            b_Cancel = new Button();
            b_Other = new Button();
            cb_Other = new CheckBox();
            p_Buttons.SuspendLayout();
            SuspendLayout();

            l_Message.Dock = DockStyle.Top;
            l_Message.Height = 36;
            l_Message.Padding = new Padding(6, 6, 6, 0);
            l_Message.Name = "l_Message";

            lv_Items.Dock = DockStyle.Fill;
            lv_Items.View = View.Details;
            lv_Items.FullRowSelect = true;
            lv_Items.HideSelection = false;
            lv_Items.Name = "lv_Items";
            lv_Items.DoubleClick += new EventHandler(lv_Items_DoubleClick);

            tb_Comments.Dock = DockStyle.Bottom;
            tb_Comments.Multiline = true;
            tb_Comments.Height = 60;
            tb_Comments.Visible = false;
            tb_Comments.Name = "tb_Comments";

            b_Other.Location = new Point(8, 8);
            b_Other.Size = new Size(110, 23);
            b_Other.Visible = false;
            b_Other.Name = "b_Other";

            cb_Other.Location = new Point(8, 10);
            cb_Other.Size = new Size(160, 20);
            cb_Other.Visible = false;
            cb_Other.Name = "cb_Other";

            b_OK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_OK.Location = new Point(236, 8);
            b_OK.Size = new Size(75, 23);
            b_OK.Text = CTranslator.TranslateInternal("s_BtnOK", "OK");
            b_OK.DialogResult = DialogResult.OK;
            b_OK.Name = "b_OK";
            b_OK.Click += new EventHandler(b_Close_Click);

            b_Cancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_Cancel.Location = new Point(317, 8);
            b_Cancel.Size = new Size(75, 23);
            b_Cancel.Text = CTranslator.TranslateInternal("s_BtnCancel", "Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.Click += new EventHandler(b_Close_Click);

            p_Buttons.Dock = DockStyle.Bottom;
            p_Buttons.Size = new Size(400, 40);
            p_Buttons.Controls.Add(b_Other);
            p_Buttons.Controls.Add(cb_Other);
            p_Buttons.Controls.Add(b_OK);
            p_Buttons.Controls.Add(b_Cancel);
            p_Buttons.Name = "p_Buttons";

            AcceptButton = b_OK;
            CancelButton = b_Cancel;
            ClientSize = new Size(400, 360);
            Controls.Add(lv_Items);
            Controls.Add(tb_Comments);
            Controls.Add(p_Buttons);
            Controls.Add(l_Message);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "PKListDialog";
            p_Buttons.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        #region Properties
        public bool Checkboxes
        {
            get { return lv_Items.CheckBoxes; }
            set { lv_Items.CheckBoxes = value; }
        }

        /// <summary>
        /// The first picked item, or null.
        /// </summary>
        public PKListItem LVI
        {
            get
            {
                List<PKListItem> sel = GetSelection();
                return sel.Count > 0 ? sel[0] : null;
            }
        }

        /// <summary>
        /// The key of the first picked item, or null.
        /// </summary>
        public PrimaryKey Selection
        {
            get { return LVI?.Key; }
        }

        public string Comments
        {
            get { return tb_Comments.Text; }
        }
        #endregion

        #region Methods
        public void AddColumn(string inName, int inWidth = 200)
        {
            lv_Items.Columns.Add(inName, inWidth);
        }

        /// <param name="newColor">The row starts picked</param>
        public PKListItem AddRow(PKListItem inItem, bool newColor = false)
        {
            lv_Items.Items.Add(inItem);
            if (newColor)
            {
                inItem.Checked = true;
                inItem.Selected = true;
            }
            return inItem;
        }

        public PKListItem AddRow(DataRow inRow, string[] inItems, bool newColor = false)
        {
            return AddRow(new PKListItem(inRow, inItems), newColor);
        }

        public PKListItem AddRow(DataRow inRow, string inText, bool newColor = false)
        {
            return AddRow(new PKListItem(inRow, inText), newColor);
        }

        public PKListItem AddRow(string inText)
        {
            return AddRow(new PKListItem(inText));
        }

        public List<PKListItem> GetSelection()
        {
            List<PKListItem> result = new List<PKListItem>();
            foreach (PKListItem item in lv_Items.Items)
            {
                if (lv_Items.CheckBoxes ? item.Checked : item.Selected)
                    result.Add(item);
            }
            return result;
        }

        public List<PrimaryKey> GetSelectionKeys()
        {
            List<PrimaryKey> result = new List<PrimaryKey>();
            foreach (PKListItem item in GetSelection())
                result.Add(item.Key);
            return result;
        }

        public List<PKListItem> GetAllItems()
        {
            List<PKListItem> result = new List<PKListItem>();
            foreach (PKListItem item in lv_Items.Items)
                result.Add(item);
            return result;
        }

        /// <summary>
        /// Picks every row.
        /// </summary>
        public void SelectAll()
        {
            foreach (ListViewItem item in lv_Items.Items)
            {
                if (lv_Items.CheckBoxes)
                    item.Checked = true;
                else if (lv_Items.MultiSelect)
                    item.Selected = true;
            }
        }

        public void ClearRows()
        {
            lv_Items.Items.Clear();
        }

        public void ClearAllItems()
        {
            lv_Items.Items.Clear();
        }

        /// <summary>
        /// Empties the list of its rows and columns.
        /// </summary>
        public void ResetList()
        {
            lv_Items.Items.Clear();
            lv_Items.Columns.Clear();
        }

        public void DisableList(bool inDisable)
        {
            lv_Items.Enabled = !inDisable;
        }

        /// <summary>
        /// Shows the comments box holding inComments.
        /// </summary>
        public void SetComments(string inComments)
        {
            tb_Comments.Text = inComments;
            tb_Comments.Visible = true;
        }

        /// <summary>
        /// Shows an extra button that runs inHandler and leaves the dialog open.
        /// </summary>
        public void SetOtherButton(string inText, EventHandler inHandler)
        {
            b_Other.Text = inText;
            if (inHandler != null)
                b_Other.Click += inHandler;
            b_Other.Visible = true;
        }

        /// <summary>
        /// Shows an extra check box, checked or not to begin with; inHandler runs when it changes.
        /// </summary>
        public void SetOtherButton(string inText, EventHandler inHandler, bool inChecked)
        {
            cb_Other.Text = inText;
            if (inHandler != null)
                cb_Other.CheckedChanged += inHandler;
            cb_Other.Checked = inChecked;
            cb_Other.Visible = true;
        }

        public bool IsOtherButtonChecked()
        {
            return cb_Other.Visible && cb_Other.Checked;
        }

        private void lv_Items_DoubleClick(object sender, EventArgs e)
        {
            if (!lv_Items.CheckBoxes && lv_Items.SelectedItems.Count > 0)
                b_OK.PerformClick();
        }

        /// <summary>
        /// A dialog shown without ShowDialog closes here; a modal one closes on its DialogResult.
        /// </summary>
        private void b_Close_Click(object sender, EventArgs e)
        {
            if (!Modal)
            {
                DialogResult = ((Button)sender).DialogResult;
                Close();
            }
        }
        #endregion
    }
}
