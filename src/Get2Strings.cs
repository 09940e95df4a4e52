/*
 * Shows a modal prompt with a message and two labelled text boxes, and maps its two buttons to
 * either Yes/No or OK/Cancel results. The constructor fills in the captions and optional default
 * texts. The button style is kept so that the click handlers can pick the matching DialogResult.
 * After the dialog closes, the caller reads String1 and String2, or works on the TextBox1 and
 * TextBox2 controls directly.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace HQ
{
    public class Get2Strings : System.Windows.Forms.Form
    {
        public enum EButtonStyle
        {
            eYesNo   = 0,
            eOKCancel = 1
        };

        #region Private member variables

        /// <summary>
        /// Set once in the constructor and read by both click handlers to pick the result pair.
        /// </summary>
        private EButtonStyle     mButtonStyle;
        #endregion

        #region Controls
        private System.Windows.Forms.Label          l_Message;
        private System.Windows.Forms.TextBox        tb_Comments;
        private System.Windows.Forms.Button         b_Save;
        private System.Windows.Forms.Button         b_Cancel;
        private System.Windows.Forms.Label          l_Label1;
        private System.Windows.Forms.Label          l_Label2;
        private System.Windows.Forms.TextBox        tb_Comments2;
        #endregion

        private System.ComponentModel.Container components = null;

        #region Constructors and destructor
        public Get2Strings(EButtonStyle inButtonStyle, String inTitle, String inMessage, String inLabel1, String inDefault1, String inLabel2, String inDefault2)
        {
            InitializeComponent();
            MainForm.SetupEditMenu(this);

            this.Text       = inTitle;
            mButtonStyle    = inButtonStyle;

            l_Message.Text  = inMessage;
            l_Label1.Text   = inLabel1;
            l_Label2.Text   = inLabel2;

            // A null default leaves whatever text the designer resources gave the box.
            if (inDefault1 != null)
                tb_Comments.Text = inDefault1;
            if (inDefault2 != null)
                tb_Comments2.Text = inDefault2;


            // Only eOKCancel rewrites the captions; with eYesNo the buttons keep their resource
            // captions.
            if (mButtonStyle == EButtonStyle.eOKCancel)
            {
                b_Save.Text     = "OK";
                b_Cancel.Text   = "Cancel";
            }
        }

        /// <summary>
        /// Exposes the controls themselves so callers can change properties such as length or
        /// focus, not just the text.
        /// </summary>
        public TextBox TextBox1
        {
            get
            {
                return tb_Comments;
            }
        }

        public TextBox TextBox2
        {
            get
            {
                return tb_Comments2;
            }
        }
        #endregion
        #region Properties
        public String String1
        {
            get
            {
                return tb_Comments.Text;
            }
        }

        public String String2
        {
            get
            {
                return tb_Comments2.Text;
            }
        }
        #endregion

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(Get2Strings));
            this.l_Message = new System.Windows.Forms.Label();
            this.tb_Comments = new System.Windows.Forms.TextBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.l_Label1 = new System.Windows.Forms.Label();
            this.l_Label2 = new System.Windows.Forms.Label();
            this.tb_Comments2 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // l_Message
            // 
            resources.ApplyResources(this.l_Message, "l_Message");
            this.l_Message.Name = "l_Message";
            // 
            // tb_Comments
            // 
            resources.ApplyResources(this.tb_Comments, "tb_Comments");
            this.tb_Comments.Name = "tb_Comments";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
            // 
            // l_Label1
            // 
            resources.ApplyResources(this.l_Label1, "l_Label1");
            this.l_Label1.Name = "l_Label1";
            // 
            // l_Label2
            // 
            resources.ApplyResources(this.l_Label2, "l_Label2");
            this.l_Label2.Name = "l_Label2";
            // 
            // tb_Comments2
            // 
            resources.ApplyResources(this.tb_Comments2, "tb_Comments2");
            this.tb_Comments2.Name = "tb_Comments2";
            // 
            // Get2Strings
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.l_Label2);
            this.Controls.Add(this.tb_Comments2);
            this.Controls.Add(this.l_Label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.tb_Comments);
            this.Controls.Add(this.l_Message);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Get2Strings";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region event handlers
        /// <summary>
        /// Enter also lands here because b_Save is the AcceptButton; with eOKCancel it yields OK,
        /// otherwise Yes.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            DialogResult = (mButtonStyle == EButtonStyle.eOKCancel) ? DialogResult.OK : DialogResult.Yes;
            Close();
        }

        /// <summary>
        /// Escape lands here through CancelButton; with eYesNo this replaces the button's designer
        /// Cancel result with No.
        /// </summary>
        private void b_Cancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = (mButtonStyle == EButtonStyle.eOKCancel) ? DialogResult.Cancel : DialogResult.No;
            Close();
        }
        #endregion
    }
}
