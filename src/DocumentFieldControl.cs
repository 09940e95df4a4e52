/*
 * A one-row form field showing a caption and the name of a linked document whose key it holds.
 * Documents picks another document, Edit opens the current one, and Assign reassigns its owner.
 * Edit and Assign stay disabled while the key is null, and picking re-enables them; callers read
 * the result through Value and TextValue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    public class DocumentFieldControl : UserControl
    {
        ConnMgr mConnMgr;
        PrimaryKey mDocKey;

        private System.ComponentModel.IContainer components;
        private Label l_Name;
        private Button b_Docs;
        private Button b_Edit;
        private Label l_DocName;
        private Button b_Assign;

        public DocumentFieldControl(ConnMgr inConnMgr, string inName, string inDocName, PrimaryKey inValue)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            l_Name.Text = inName;
            l_DocName.Text = inDocName;
            mDocKey = inValue;
            b_Edit.Enabled = mDocKey != null;
            b_Assign.Enabled = mDocKey != null;
        }

        public string TextValue
        { 
            get { return l_DocName.Text; }
        }

        public PrimaryKey Value 
        { 
            get { return mDocKey; }
        }

        private void b_Edit_Click(object sender, EventArgs e)
        {
            if (mDocKey == null)
            {
                return;
            }

            // The edit dialog gets the key both at construction and through LoadDocument before it
            // is shown; only a non-cancelled close copies its DocName back into the label.
            var lForm = new EditDocument(mConnMgr, mDocKey, true);
            lForm.LoadDocument(mDocKey);
            if (lForm.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            l_DocName.Text = lForm.DocName;
        }

        private void b_Docs_Click(object sender, EventArgs e)
        {
            // Opens the document browser unfiltered, with an unknown owner and a zero key, in
            // selection mode; the chosen document's key and text replace the current ones.
            var lForm = new Documents(mConnMgr, PrimaryKey.EOwner.eUnknown, new PrimaryKey(0L, PrimaryKey.EOwner.eUnknown), "");
            lForm.AllowSelect = true;
            if (lForm.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            var lDoc = lForm.SelectedDocument;
            mDocKey = lDoc.Key;
            l_DocName.Text = lDoc.Text;
            b_Edit.Enabled = mDocKey != null;
            b_Assign.Enabled = mDocKey != null;
        }

        private void b_Assign_Click(object sender, EventArgs e)
        {
            if (mDocKey == null)
            {
                return;
            }

            // Yes routes to exam assignment, No to person assignment, and Cancel leaves everything
            // unchanged; the confirmation appears only when the chosen path reports success.
            var lResponse = MessageBox.Show("Assign to exam?", "Assign", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (lResponse == DialogResult.Cancel)
            {
                return;
            }

            bool lAssigned = false;
            if (lResponse == DialogResult.Yes)
            {
                lAssigned = AssignToExam();
            }
            else
            {
                lAssigned = AssignToPerson();
            }

            if (lAssigned == true)
            {
                MessageBox.Show("Document assigned", "Assign", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private bool AssignToPerson()
        {
            // The employee picker opens with no preselected entry and is limited to badging
            // persons; cancelling reports false, so no confirmation is shown.
            var lForm = new PickEmployee(mConnMgr, true, (PrimaryKey)null);
            lForm.ForceClassification(Employee.EClassification.eBadgingPerson);
            if (lForm.ShowDialog(this) == DialogResult.Cancel)
            {
                return false;
            }

            ChangeDocOwner(lForm.Selection);
            return true;
        }

        private bool AssignToExam()
        {
            return false;
        }

        private void ChangeDocOwner(PrimaryKey inOwner)
        {
            // Rewrites the document's owner columns: Owner1 gets the owner type of the picked key
            // and Owner1Key the key itself.
            string lSql = "UPDATE documents SET Owner1=@Owner1, Owner1Key=@Owner1Key WHERE " + PrimaryKey.WhereClause;
            NonQuery lQuery = new NonQuery(mConnMgr, lSql);
            lQuery.AddInputParameter("@Owner1", inOwner.Owner);
            lQuery.AddInputParameter("@Owner1Key", inOwner);
            lQuery.Run();
            lQuery.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Right-anchored buttons keep their place at the right edge when the control widens, while
        /// the document-name label stretches; Edit and Assign start disabled and Assign starts
        /// hidden.
        /// </summary>
        private void InitializeComponent()
        {
            l_Name = new Label();
            b_Docs = new Button();
            b_Edit = new Button();
            l_DocName = new Label();
            b_Assign = new Button();
            SuspendLayout();
            // 
            // l_Name
            // 
            l_Name.AutoEllipsis = true;
            l_Name.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            l_Name.ImeMode = ImeMode.NoControl;
            l_Name.Location = new Point(0, 0);
            l_Name.Name = "l_Name";
            l_Name.Size = new Size(180, 23);
            l_Name.TabIndex = 1;
            l_Name.Text = "label1";
            l_Name.TextAlign = ContentAlignment.MiddleLeft;
            l_Name.UseMnemonic = false;
            // 
            // b_Docs
            // 
            b_Docs.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_Docs.Font = new Font("Microsoft Sans Serif", 7F);
            b_Docs.ImeMode = ImeMode.NoControl;
            b_Docs.Location = new Point(402, 2);
            b_Docs.Name = "b_Docs";
            b_Docs.Size = new Size(90, 20);
            b_Docs.TabIndex = 15;
            b_Docs.Text = "Documents...";
            b_Docs.UseVisualStyleBackColor = true;
            b_Docs.Click += b_Docs_Click;
            // 
            // b_Edit
            // 
            b_Edit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_Edit.Enabled = false;
            b_Edit.Font = new Font("Microsoft Sans Serif", 7F);
            b_Edit.ImeMode = ImeMode.NoControl;
            b_Edit.Location = new Point(315, 2);
            b_Edit.Name = "b_Edit";
            b_Edit.Size = new Size(81, 20);
            b_Edit.TabIndex = 16;
            b_Edit.Text = "Edit...";
            b_Edit.UseVisualStyleBackColor = true;
            b_Edit.Click += b_Edit_Click;
            // 
            // l_DocName
            // 
            l_DocName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            l_DocName.AutoEllipsis = true;
            l_DocName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            l_DocName.ImeMode = ImeMode.NoControl;
            l_DocName.Location = new Point(186, 1);
            l_DocName.Name = "l_DocName";
            l_DocName.Size = new Size(36, 23);
            l_DocName.TabIndex = 17;
            l_DocName.TextAlign = ContentAlignment.MiddleLeft;
            l_DocName.UseMnemonic = false;
            // 
            // b_Assign
            // 
            b_Assign.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_Assign.Enabled = false;
            b_Assign.Font = new Font("Microsoft Sans Serif", 7F);
            b_Assign.ImeMode = ImeMode.NoControl;
            b_Assign.Location = new Point(228, 2);
            b_Assign.Name = "b_Assign";
            b_Assign.Size = new Size(81, 20);
            b_Assign.TabIndex = 18;
            b_Assign.Text = "Assign...";
            b_Assign.UseVisualStyleBackColor = true;
            b_Assign.Visible = false;
            b_Assign.Click += b_Assign_Click;
            // 
            // DocumentFieldControl
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(b_Assign);
            Controls.Add(l_DocName);
            Controls.Add(b_Edit);
            Controls.Add(b_Docs);
            Controls.Add(l_Name);
            Name = "DocumentFieldControl";
            Size = new Size(498, 24);
            ResumeLayout(false);
        }
    }
}
