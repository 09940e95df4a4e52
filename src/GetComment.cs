/*
 * Shows a modal prompt with a message, a comment box, an optional icon, an optional check box and
 * up to three buttons. The EButtonStyle given to the constructor decides the captions and
 * visibility of the buttons. The same value is read again by the click handlers to map the first
 * two buttons to Yes, No, OK or Cancel; the third button always yields Cancel. A caller may attach
 * a handler to the check box that can overrule each change. After closing, the caller reads
 * Comment, CheckBox1 and whatever it placed in Storage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace HQ
{
    public class GetComment : System.Windows.Forms.Form
    {
        #region Constants, enums and structures
        /// <summary>
        /// The handler receives the proposed check state by reference and may change it; the dialog
        /// then forces the check box to the value it leaves.
        /// </summary>
        public delegate void CheckBoxHandlerType(GetComment inDialog, ref bool ioChecked);

        /// <summary>
        /// In each name, the first word is the result of b_Save and the second that of b_Cancel; a
        /// trailing Cancel means b_Cancel2 is shown.
        /// </summary>
        public        enum   EButtonStyle
        {
            eYesNo          = 0,
            eYesNoCancel    = 1,
            eNoYes          = 2,
            eNoYesCancel    = 3,
            eOKCancel       = 4,
            eCancel         = 5
        };
        #endregion
        #region Private member variables

        private EButtonStyle     mButtonStyle;
        /// <summary>
        /// A multicast delegate; each SetupCheckbox1 call with a handler adds another one.
        /// </summary>
        private CheckBoxHandlerType mHandler;
        /// <summary>
        /// Opaque caller data; the dialog never reads it, so a check box handler can reach it
        /// through the dialog it is given.
        /// </summary>
        private Object           mStorage;
        #endregion

        #region Controls
        private System.Windows.Forms.Label          l_Message;
        private System.Windows.Forms.TextBox        tb_Comments;
        private System.Windows.Forms.Label          label1;
        private System.Windows.Forms.Button         b_Save;
        private System.Windows.Forms.Button         b_Cancel;
        private System.Windows.Forms.CheckBox       cb_CheckBox1;
        private System.Windows.Forms.Button         b_Cancel2;
        private System.Windows.Forms.PictureBox     pb_Icon;
        #endregion

        private System.ComponentModel.Container components = null;

        #region Constructors and destructor
        public GetComment(EButtonStyle inButtonStyle, string inTitle, string inMessage, string inComment = null, Image inIcon = null)
        {
            InitializeComponent();
            MainForm.SetupEditMenu(this);

            this.Text       = inTitle;
            mButtonStyle    = inButtonStyle;

            l_Message.Text  = inMessage;
            if (inComment != null)
                tb_Comments.Text = inComment;
            if (inIcon != null)
                pb_Icon.Image = inIcon;

            // Only eOKCancel and eNoYes rewrite captions; for eNoYes, b_Save reads No and b_Cancel
            // reads Yes, matching the results their handlers return.
            switch (mButtonStyle)
            {
            case EButtonStyle.eOKCancel:
                b_Save.Text     = CTranslator.TranslateInternal("EButtonStyle.eOKCancel_OK", "OK", null);
                b_Cancel.Text   = CTranslator.TranslateInternal("EButtonStyle.eOKCancel_Cancel", "Cancel", null);
                break;
            case EButtonStyle.eNoYes:
                b_Save.Text     = CTranslator.TranslateInternal("EButtonStyle.eYesNo_No", "No", null);
                b_Cancel.Text   = CTranslator.TranslateInternal("EButtonStyle.eYesNo_Yes", "Yes", null);
                break;
            // Both three-button styles only reveal b_Cancel2; the first two captions come from the
            // designer resources.
            case EButtonStyle.eYesNoCancel:
            case EButtonStyle.eNoYesCancel:
                b_Cancel2.Visible = true;
                break;
            // Leaves the dialog with only the cancel-type buttons usable, since b_Save cannot be
            // clicked.
            case EButtonStyle.eCancel:
                b_Save.Enabled      = false;
                b_Cancel2.Visible   = true;
                break;
            }
        }
        #endregion
        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String Button1
        {
            set
            {
                b_Save.Text = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String Button2
        {
            set
            {
                b_Cancel.Text = value;
            }
        }

        /// <summary>
        /// Setting a caption also reveals the third button, even for two-button styles.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String Button3
        {
            set
            {
                b_Cancel2.Text  = value;
                b_Cancel2.Visible = true;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String Comment
        {
            get
            {
                return tb_Comments.Text;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image OpIcon
        {
            // A null value is ignored, so the current image is kept.
            set
            {
                if (value != null)
                    pb_Icon.Image = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object Storage
        {
            get
            {
                return mStorage;
            }
            set
            {
                mStorage = value;
            }
        }

        /// <summary>
        /// Read after the dialog closes to get the final state, including any change a handler
        /// forced.
        /// </summary>
        public Boolean CheckBox1
        {
            get
            {
                return cb_CheckBox1.Checked;
            }
        }
        #endregion
        #region Public methods
        public void SetupCheckbox1(String inTitle,Boolean inChecked)
        {
            cb_CheckBox1.Text       = inTitle;
            cb_CheckBox1.Checked    = inChecked;
            cb_CheckBox1.Visible    = true;
        }

        /// <summary>
        /// Handlers accumulate; with several attached, each one sees the value the previous one
        /// left in the shared ref argument.
        /// </summary>
        public void SetupCheckbox1(String inTitle,Boolean inChecked,CheckBoxHandlerType inHandler)
        {
            SetupCheckbox1(inTitle,inChecked);

            mHandler += inHandler;
        }
        #endregion
        #region Checkbox event handler
        /// <summary>
        /// For example, the user ticks the box, State is true, and the handler sets it to false.
        /// The box is then unticked, which raises this event again with State false. When the
        /// handler leaves it unchanged, nothing more happens. A handler that keeps flipping the
        /// value would recurse.
        /// </summary>
        private void cb_CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (mHandler != null)
            {
                Boolean State = cb_CheckBox1.Checked;

                mHandler(this,ref State);

                // Writes Checked only when the handler changed the value, since each write raises
                // this event again.
                if (cb_CheckBox1.Checked && !State)
                    cb_CheckBox1.Checked = false;
                else
                if (!cb_CheckBox1.Checked && State)
                    cb_CheckBox1.Checked = true;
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
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(GetComment));
            this.l_Message = new System.Windows.Forms.Label();
            this.tb_Comments = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.cb_CheckBox1 = new System.Windows.Forms.CheckBox();
            this.b_Cancel2 = new System.Windows.Forms.Button();
            this.pb_Icon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Icon)).BeginInit();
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
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // cb_CheckBox1
            // 
            resources.ApplyResources(this.cb_CheckBox1, "cb_CheckBox1");
            this.cb_CheckBox1.Name = "cb_CheckBox1";
            this.cb_CheckBox1.CheckedChanged += new System.EventHandler(this.cb_CheckBox1_CheckedChanged);
            // 
            // b_Cancel2
            // 
            resources.ApplyResources(this.b_Cancel2, "b_Cancel2");
            this.b_Cancel2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel2.Name = "b_Cancel2";
            this.b_Cancel2.Click += new System.EventHandler(this.b_Cancel2_Click);
            // 
            // pb_Icon
            // 
            resources.ApplyResources(this.pb_Icon, "pb_Icon");
            this.pb_Icon.Name = "pb_Icon";
            this.pb_Icon.TabStop = false;
            // 
            // GetComment
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.pb_Icon);
            this.Controls.Add(this.b_Cancel2);
            this.Controls.Add(this.cb_CheckBox1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.tb_Comments);
            this.Controls.Add(this.l_Message);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "GetComment";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pb_Icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region event handlers
        /// <summary>
        /// There is no eCancel case because b_Save is disabled in that style.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            switch (mButtonStyle)
            {
            case EButtonStyle.eYesNo:
                DialogResult = DialogResult.Yes;
                break;
            case EButtonStyle.eYesNoCancel:
                DialogResult = DialogResult.Yes;
                break;
            case EButtonStyle.eNoYes:
                DialogResult = DialogResult.No;
                break;
            case EButtonStyle.eNoYesCancel:
                DialogResult = DialogResult.No;
                break;
            case EButtonStyle.eOKCancel:
                DialogResult = DialogResult.OK;
                break;
            }
            Close();
        }

        /// <summary>
        /// With eCancel no case matches, so the form keeps the Cancel result that comes from the
        /// button's designer DialogResult.
        /// </summary>
        private void b_Cancel_Click(object sender, System.EventArgs e)
        {
            switch (mButtonStyle)
            {
            case EButtonStyle.eYesNo:
                DialogResult = DialogResult.No;
                break;
            case EButtonStyle.eYesNoCancel:
                DialogResult = DialogResult.No;
                break;
            case EButtonStyle.eNoYes:
                DialogResult = DialogResult.Yes;
                break;
            case EButtonStyle.eNoYesCancel:
                DialogResult = DialogResult.Yes;
                break;
            case EButtonStyle.eOKCancel:
                DialogResult = DialogResult.Cancel;
                break;
            }
            Close();
        }

        /// <summary>
        /// Returns Cancel for every style, so a caller can tell the third button apart from the
        /// other two in the two-result styles.
        /// </summary>
        private void b_Cancel2_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion
    }
}
