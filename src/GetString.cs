/*
 * Modal dialog that shows a message and lets the user edit one text value, with its two buttons
 * answering either Yes/No or OK/Cancel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
    public class GetString : Form
    {
        /// <summary>
        /// Chooses which DialogResult pair the two buttons return.
        /// </summary>
        public enum EButtonStyle
        {
            eYesNo = 0,
            eOKCancel = 1
        }
        
        private EButtonStyle mButtonStyle;
        private Label l_Message;
        private TextBox tb_Comments;
        private Button b_Save;
        private Button b_Cancel;
        private Container components = null;

        /// <summary>
        /// In OK/Cancel mode the button captions are set here; in Yes/No mode they keep the texts
        /// from the form's resources.
        /// </summary>
        public GetString(EButtonStyle inButtonStyle,
                         string inTitle,
                         string inMessage,
                         string inDefault = null)
        {
            InitializeComponent();

            MainForm.SetupEditMenu(this);

            Text = inTitle;
            mButtonStyle = inButtonStyle;
            l_Message.Text = inMessage;
            if (inDefault != null)
            {
                tb_Comments.Text = inDefault;
            }
            if (mButtonStyle == EButtonStyle.eOKCancel)
            {
                b_Save.Text = "OK";
                b_Cancel.Text = "Cancel";
            }
        }

        /// <summary>
        /// Still readable after No or Cancel, so callers check the dialog result first.
        /// </summary>
        public string String
        {
            get { return tb_Comments.Text; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GetString));
            l_Message = new Label();
            tb_Comments = new TextBox();
            b_Save = new Button();
            b_Cancel = new Button();
            SuspendLayout();
            resources.ApplyResources(l_Message, "l_Message");
            l_Message.Name = "l_Message";
            resources.ApplyResources(tb_Comments, "tb_Comments");
            tb_Comments.Name = "tb_Comments";
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += new EventHandler(b_Save_Click);
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.Click += new EventHandler(b_Cancel_Click);
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(tb_Comments);
            Controls.Add(l_Message);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            Name = "GetString";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            DialogResult =
                (mButtonStyle == EButtonStyle.eOKCancel) ?
                DialogResult.OK : DialogResult.Yes;
            Close();
        }

        /// <summary>
        /// Replaces the Cancel result set on b_Cancel in InitializeComponent, so in Yes/No mode
        /// both this click and Escape, through CancelButton, return No.
        /// </summary>
        private void b_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult =
                (mButtonStyle == EButtonStyle.eOKCancel) ?
                DialogResult.Cancel : DialogResult.No;
            Close();
        }
    }
}
