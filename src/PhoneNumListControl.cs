/*
 * Edits one phone number record as a row in a list, built on ItemBaseForm. One constructor starts
 * a new entry with defaults. The other fills the controls from a DataRow, including country, flags
 * and whether dialing is allowed. The Valid and Options setters keep the options menu, label
 * colour and status icon in step with the data, and mark the row dirty. Table, GetSQLForSave and
 * Setup give the base class the table name, column assignments and parameter values. The history
 * and event methods build text entries only for employee links, while the dial buttons, icon and
 * options menu handle dialing, flag toggles and call lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using HQ.Data_Access;
using HQ.SpecialDialogs;
using Syncfusion.Windows.Forms.Tools;

namespace HQ
{
    public class PhoneNumListControl : ItemBaseForm
    {
        /// <summary>
        /// Kept from the constructor and reused for the country list, dialing and the call-list
        /// dialog.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// Set before Valid is first assigned in each constructor, because the Valid setter
        /// compares it with six months ago to pick the icon.
        /// </summary>
        private DateTime mModDate;

        private System.Windows.Forms.Label l_Description;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button b_Delete;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tb_Number;
        private System.Windows.Forms.ComboBox tb_Descr;
        private System.Windows.Forms.Button b_Dial;
        private System.Windows.Forms.Button b_Confirm;
        private System.Windows.Forms.PictureBox img_Icon;
        private Syncfusion.Windows.Forms.Tools.SplitButton b_Options;
        private Syncfusion.Windows.Forms.Tools.toolstripitem ts_Valid;
        private Syncfusion.Windows.Forms.Tools.toolstripitem ts_Contact;
        private System.Windows.Forms.ImageList il_Icons;
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.toolstripitem ts_NonCallable;
        private Syncfusion.Windows.Forms.Tools.toolstripitem ts_NoSMS;
        private Syncfusion.Windows.Forms.Tools.toolstripitem ts_AddToCallList;
        private System.Windows.Forms.ComboBox cb_Country;
        private System.Windows.Forms.Label l_Prefix;
        private System.Windows.Forms.TextBox tb_Ext;
        
        /// <summary>
        /// Builds a blank entry with the description preset and the number marked valid.
        /// </summary>
        public PhoneNumListControl(ConnMgr inConnMgr)
        {
            InitializeComponent();

            MainForm.SetupEditMenu(this);

            mConnMgr = inConnMgr;

            new PhoneNumFilter(tb_Number).ShouldValidate += shouldValidateDelegate;
            new DigitFilter(tb_Ext).ShouldValidate += shouldValidateDelegate;

            // Load countries 
            CountryCode.CountryCodes(mConnMgr, true, cb_Country, l_Prefix, tb_Number);
            LoadTypes(inConnMgr, "phonenumtypes", tb_Descr, true);

            // Preset default to "Home"
            tb_Descr.Text = "Home";
            // A new entry counts as just modified, so it never gets the aged icon.
            mModDate = DateTime.Now;

            Valid = true;
            SetupEvents();

            // Cleared last because the Valid setter above sets mDirty to true.
            mDirty = false;
        }
        /// <summary>
        /// Builds the row from an existing record; PK_Modified, Options and Descr are read without
        /// null checks.
        /// </summary>
        public PhoneNumListControl(DataRow inRow, ConnMgr inConnMgr) : base(inRow)
        {
            InitializeComponent();

            MainForm.SetupEditMenu(this);

            mConnMgr = inConnMgr;

            new PhoneNumFilter(tb_Number).ShouldValidate += shouldValidateDelegate;
            new HQ.DigitFilter(tb_Ext).ShouldValidate += shouldValidateDelegate;
                        
            // Read before Valid is assigned so the icon age test uses the stored date, not the
            // default.
            mModDate = (DateTime)inRow["PK_Modified"];
            tb_Descr.Text = Query.ExtractString(inRow, "Descr");
            LoadCountry(inRow);
            PhoneNumFilter.Format(tb_Number, Query.ExtractString(inRow, "Number"), null);
            tb_Ext.Text = Query.ExtractString(inRow, "Ext");
            Valid = Query.ExtractBool(inRow, "Valid");
            // The stored int is cast straight to the flags enum; the setter then updates the menu
            // display.
            Options = (Equipment.EPhoneNumOptions)((int)inRow["Options"]);

            // The Callable column is optional, so calling stays enabled when the table lacks it.
            bool lEnableCall = true;
            if (inRow.Table != null && inRow.Table.Columns.Contains("Callable"))
                lEnableCall = Query.ExtractBool(inRow, "Callable", true);
            // A number that cannot be called also cannot have its non-callable flag toggled from
            // the menu.
            if (lEnableCall == false)
                ts_NonCallable.Enabled = false;
            // Either a false Callable value or the eNonCallable flag disables both dial and
            // confirm.
            if (lEnableCall && (Options & Equipment.EPhoneNumOptions.eNonCallable) != 0)
                lEnableCall = false; // If some standard instruction about a number then do not let user dial it
            b_Dial.Enabled = lEnableCall;
            b_Confirm.Enabled = lEnableCall;
            
            LoadTypes(inConnMgr, "phonenumtypes", tb_Descr, false);

            SetupEvents();

            mDirty = false;
        }
        /// <summary>
        /// Fills the country list first, then selects the entry whose key matches FK_CountryCode. A
        /// null key leaves whatever selection CountryCodes made.
        /// </summary>
        private void LoadCountry(DataRow inRow)
        {
            // Load countries 
            CountryCode.CountryCodes(mConnMgr, true, cb_Country, l_Prefix, tb_Number);

            PrimaryKey lCountryKey = inRow.IsNull("FK_CountryCode") ? null : new PrimaryKey(inRow["FK_CountryCode"], PrimaryKey.EOwner.eUnknown);
            if (lCountryKey == null)
                return;

            // Find in drop down list
            foreach (Object lObj in cb_Country.Items)
            {
                // Items that are not CountryCode objects are skipped, and the first matching key
                // wins.
                if (lObj is CountryCode)
                {
                    CountryCode lCountry = lObj as CountryCode;
                    if (lCountry.Key == lCountryKey)
                    {
                        cb_Country.SelectedItem = lCountry;
                        break;
                    }
                }
            }
        }
        public String Descr
        {
            get { return tb_Descr.Text; }
        }
        public String Number
        {
            get { return tb_Number.Text; }
        }
        public String Ext
        {
            get { return tb_Ext.Text; }
        }

        /// <summary>
        /// Backing field for Valid; only the setter changes the display, so assign through Valid.
        /// </summary>
        bool mValid;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Valid  // New accessor
        {
            get { return mValid; }
            set {
                mValid = value;
                ts_Valid.DisplayStyle = mValid ?  ToolStripItemDisplayStyle.ImageAndText :  ToolStripItemDisplayStyle.Text;
                
                l_Description.ForeColor = mValid ? Color.Black : Color.Red;
                if (mValid == false)
                    img_Icon.Image = il_Icons.Images[2];
                else if (mModDate < DateTime.Today.AddMonths(-6))
                    img_Icon.Image = il_Icons.Images[1];
                else if (!b_Dial.Enabled)
                    img_Icon.Image = il_Icons.Images[3];
                else
                    img_Icon.Image = il_Icons.Images[0];

                mDirty = true;
            }
        }
        private HQ.Equipment.EPhoneNumOptions mOptions;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HQ.Equipment.EPhoneNumOptions Options  // New accessor
        {
            get { return mOptions; }
            set {
                mOptions = value;
                bool lState = (mOptions & HQ.Equipment.EPhoneNumOptions.eEmergencyContact) != 0;
                ts_Contact.DisplayStyle = lState ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text;
                lState = (mOptions & HQ.Equipment.EPhoneNumOptions.eNonCallable) != 0;
                ts_NonCallable.DisplayStyle = lState ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text;
                lState = (mOptions & HQ.Equipment.EPhoneNumOptions.eNoSMS) != 0;
                ts_NoSMS.DisplayStyle = lState ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text;

                mDirty = true;
            }
        }
        /// <summary>
        /// The description in brackets feeds both history and event text.
        /// </summary>
        public override string HistoryName()
        {
            return "Phone Number (" + Descr + ")";
        }
        protected override String Table()
        {
            return "phonenums";
        }
        protected override String GetSQLForSave()
        {
            return "Number=@Number, Ext=@Ext, Descr=@Descr, Valid=@Valid, Options=@Options, FK_CountryCode=@FK_CountryCode";
        }
        /// <summary>
        /// The number is stored stripped of the formatting shown in tb_Number. FK_CountryCode is
        /// null when the selected item is not a CountryCode.
        /// </summary>
        protected override void Setup(HQ.NonQuery inQuery)
        {
            inQuery.AddInputParameter("@Number", PhoneNumFilter.Strip(Number));
            inQuery.AddInputParameter("@Ext", Ext);
            inQuery.AddInputParameter("@Descr", Descr);
            inQuery.AddInputParameter("@Valid", Valid);
            inQuery.AddInputParameter("@Options", (int)Options);
            inQuery.AddInputParameter("@FK_CountryCode", (cb_Country.SelectedItem as HQ.Data_Access.CountryCode)?.Key);
        }
        /// <summary>
        /// Called once per constructor, after the fields are filled, so loading the controls does
        /// not reach SetDirtyFlag. A second call would attach the handlers twice.
        /// </summary>
        protected void SetupEvents()
        {
            // Format number as you type
            new PhoneNumFilter(tb_Number);
            new DigitFilter(tb_Ext);

            tb_Descr.TextChanged += SetDirtyFlag;
            tb_Number.TextChanged += SetDirtyFlag;
            tb_Ext.TextChanged += SetDirtyFlag;

            b_Delete.Click += new EventHandler(HandleDelete);
            b_Confirm.Click += new EventHandler(HandleConfirm);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(HQ.PhoneNumListControl));
            SplitButtonRenderer splitButtonRenderer = new SplitButtonRenderer();
            this.b_Options = new Syncfusion.Windows.Forms.Tools.SplitButton();
            this.ts_Valid = new Syncfusion.Windows.Forms.Tools.toolstripitem();
            this.ts_Contact = new Syncfusion.Windows.Forms.Tools.toolstripitem();
            this.ts_NonCallable = new Syncfusion.Windows.Forms.Tools.toolstripitem();
            this.ts_NoSMS = new Syncfusion.Windows.Forms.Tools.toolstripitem();
            this.ts_AddToCallList = new Syncfusion.Windows.Forms.Tools.toolstripitem();
            this.l_Description = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_Number = new System.Windows.Forms.TextBox();
            this.b_Delete = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tb_Ext = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_Descr = new System.Windows.Forms.ComboBox();
            this.b_Dial = new System.Windows.Forms.Button();
            this.b_Confirm = new System.Windows.Forms.Button();
            this.img_Icon = new System.Windows.Forms.PictureBox();
            this.il_Icons = new System.Windows.Forms.ImageList(this.components);
            this.cb_Country = new System.Windows.Forms.ComboBox();
            this.l_Prefix = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)this.img_Icon).BeginInit();
            this.SuspendLayout();
            // 
            // b_Options
            // 
            componentResourceManager.ApplyResources(this.b_Options, "b_Options");
            this.b_Options.BackColor = System.Drawing.SystemColors.Control;
            this.b_Options.BeforeTouchSize = new System.Drawing.Size(81, 23);
            this.b_Options.DropDownItems.Add(this.ts_Valid);
            this.b_Options.DropDownItems.Add(this.ts_Contact);
            this.b_Options.DropDownItems.Add(this.ts_NonCallable);
            this.b_Options.DropDownItems.Add(this.ts_NoSMS);
            this.b_Options.DropDownItems.Add(this.ts_AddToCallList);
            this.b_Options.DropDownPosition = Syncfusion.Windows.Forms.Tools.Position.Left;
            this.b_Options.ForeColor = System.Drawing.Color.Black;
            this.b_Options.Name = "b_Options";
            this.b_Options.Renderer = splitButtonRenderer;
            this.b_Options.ShowDropDownOnButtonClick = true;
            this.b_Options.ThemeName = "Default";
            this.b_Options.DropDowItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.b_Options_DropDowItemClicked);
            //
            // ts_Valid
            //
            this.ts_Valid.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.ts_Valid.Image = Properties.Resources.assign;
            this.ts_Valid.Name = "ts_Valid";
            componentResourceManager.ApplyResources(this.ts_Valid, "ts_Valid");
            //
            // ts_Contact
            //
            this.ts_Contact.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.ts_Contact.Image = Properties.Resources.assign;
            this.ts_Contact.Name = "ts_Contact";
            componentResourceManager.ApplyResources(this.ts_Contact, "ts_Contact");
            //
            // ts_NonCallable
            //
            this.ts_NonCallable.Image = Properties.Resources.assign;
            this.ts_NonCallable.Name = "ts_NonCallable";
            componentResourceManager.ApplyResources(this.ts_NonCallable, "ts_NonCallable");
            // 
            // ts_NoSMS
            // 
            this.ts_NoSMS.Image = Properties.Resources.assign;
            this.ts_NoSMS.Name = "ts_NoSMS";
            componentResourceManager.ApplyResources(this.ts_NoSMS, "ts_NoSMS");
            //
            // ts_AddToCallList
            //
            this.ts_AddToCallList.Name = "ts_AddToCallList";
            componentResourceManager.ApplyResources(this.ts_AddToCallList, "ts_AddToCallList");
            // 
            // l_Description
            // 
            componentResourceManager.ApplyResources(this.l_Description, "l_Description");
            this.l_Description.Name = "l_Description";
            // 
            // label3
            // 
            componentResourceManager.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tb_Number
            // 
            componentResourceManager.ApplyResources(this.tb_Number, "tb_Number");
            this.tb_Number.Name = "tb_Number";
            // 
            // b_Delete
            // 
            componentResourceManager.ApplyResources(this.b_Delete, "b_Delete");
            this.b_Delete.Name = "b_Delete";
            // 
            // panel1
            // 
            componentResourceManager.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Name = "panel1";
            // 
            // tb_Ext
            // 
            componentResourceManager.ApplyResources(this.tb_Ext, "tb_Ext");
            this.tb_Ext.Name = "tb_Ext";
            // 
            // label2
            // 
            componentResourceManager.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tb_Descr
            // 
            componentResourceManager.ApplyResources(this.tb_Descr, "tb_Descr");
            this.tb_Descr.Name = "tb_Descr";
            this.tb_Descr.Sorted = true;
            // 
            // b_Dial
            // 
            componentResourceManager.ApplyResources(this.b_Dial, "b_Dial");
            this.b_Dial.Name = "b_Dial";
            this.b_Dial.Click += new System.EventHandler(this.b_Dial_Click);
            // 
            // b_Confirm
            // 
            componentResourceManager.ApplyResources(this.b_Confirm, "b_Confirm");
            this.b_Confirm.Name = "b_Confirm";
            // 
            // img_Icon
            // 
            componentResourceManager.ApplyResources(this.img_Icon, "img_Icon");
            this.img_Icon.Name = "img_Icon";
            this.img_Icon.TabStop = false;
            this.img_Icon.Click += new System.EventHandler(this.img_Icon_Click);
            // 
            // il_Icons
            // 
            this.il_Icons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(componentResourceManager.GetObject("il_Icons.ImageStream")));
            this.il_Icons.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Icons.Images.SetKeyName(0, "Phone.png");
            this.il_Icons.Images.SetKeyName(1, "Phone_orange.png");
            this.il_Icons.Images.SetKeyName(2, "Phone_red.png");
            this.il_Icons.Images.SetKeyName(3, "Tablet_grey.png");
            // 
            // cb_Country
            // 
            this.cb_Country.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Country.FormattingEnabled = true;
            componentResourceManager.ApplyResources(this.cb_Country, "cb_Country");
            this.cb_Country.Name = "cb_Country";
            // 
            // l_Prefix
            // 
            componentResourceManager.ApplyResources(this.l_Prefix, "l_Prefix");
            this.l_Prefix.Name = "l_Prefix";
            // 
            // PhoneNumListControl
            // 
            this.Controls.Add(this.l_Prefix);
            this.Controls.Add(this.cb_Country);
            this.Controls.Add(this.b_Options);
            this.Controls.Add(this.img_Icon);
            this.Controls.Add(this.b_Confirm);
            this.Controls.Add(this.b_Dial);
            this.Controls.Add(this.tb_Descr);
            this.Controls.Add(this.tb_Ext);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.tb_Number);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.l_Description);
            this.Name = "PhoneNumListControl";
            componentResourceManager.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)this.img_Icon).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Example: action "Added", Descr "Mobile" with eNoSMS set gives "Added Phone Number
        /// (Mobile) SMS Disabled".
        /// </summary>
        protected override void RecordEmployeeHistoryEntry(PrimaryKey inLinkKey, ConnMgr inConnMgr, string inAction, String inComment=null)
        {
            string lNoSMS = (mOptions & Equipment.EPhoneNumOptions.eNoSMS) == 0 ? "" : " SMS Disabled";
            String lString = inAction + " " + HistoryName() + lNoSMS;
            Employee.AddHistoryEntry(inLinkKey, inConnMgr, Employee.EEvents.ePhoneNumberChanged, lString, inComment);
        }
        /// <summary>
        /// Only employee links record anything. Example: an updated valid number 5551234 with
        /// description Work gives "Updated Phone Number (Work)", a blank line, then "5551234
        /// Valid".
        /// </summary>
        protected override void RecordEvent(bool inDeleted, bool inUpdated, ConnMgr inConnMgr, PrimaryKey inLinkKey, ELinkTable inLinkTable)
        {
            if (inLinkTable != ELinkTable.eEmployees)
                return;

            String lString = "";
            // Deleted wins over updated, and neither flag means the record was added.
            if (inDeleted)
                lString = "Deleted ";
            else if (inUpdated)
                lString = "Updated ";
            else
                lString = "Added ";

            lString += HistoryName();
            lString += "\n\n";
            lString += Number + (Valid ? "  Valid" : "  ** Invalid **");
            if ((mOptions & Equipment.EPhoneNumOptions.eNoSMS) != 0)
                lString += "  SMS disabled";

            Employee.RecordEvent(inLinkKey, inConnMgr, Employee.EEvents.ePhoneNumberChanged, lString);
        }
        /// <summary>
        /// Sends the digits-only number, so formatting characters never reach the dialer.
        /// </summary>
        private void b_Dial_Click(object sender, EventArgs e)
        {
            VOIPDial.DialAsync(mConnMgr, PhoneNumFilter.Strip(tb_Number.Text), PrimaryKey.EOwner.eUnknown, null);
        }

        /// <summary>
        /// Dials the same stripped number through the overload that takes an extra false argument.
        /// </summary>
        private void img_Icon_Click(object sender, EventArgs e)
        {
            VOIPDial.DialAsync(mConnMgr, PhoneNumFilter.Strip(tb_Number.Text), false, PrimaryKey.EOwner.eUnknown, null);
        }

        /// <summary>
        /// Matches items by their displayed Text, which InitializeComponent loads from resources,
        /// so changing that text stops the match. Each toggle goes through the Valid or Options
        /// setter, so the menu, icon and dirty flag update together.
        /// </summary>
        private void b_Options_DropDowItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Check the item data 
            if (e.ClickedItem.Text.CompareTo("Valid") == 0)
                Valid = !Valid;
            else if (e.ClickedItem.Text.CompareTo("Emergency Contact") == 0)
            {
                // The flag is added when clear and removed when set; the same pattern repeats for
                // each flag below.
                if ((Options & HQ.Equipment.EPhoneNumOptions.eEmergencyContact) == 0)
                    Options |= HQ.Equipment.EPhoneNumOptions.eEmergencyContact;
                else
                    Options &= ~HQ.Equipment.EPhoneNumOptions.eEmergencyContact;
            }
            else if (e.ClickedItem.Text.CompareTo("Non-Callable") == 0)
            {
                if ((Options & HQ.Equipment.EPhoneNumOptions.eNonCallable) == 0)
                    Options |= HQ.Equipment.EPhoneNumOptions.eNonCallable;
                else
                    Options &= ~HQ.Equipment.EPhoneNumOptions.eNonCallable;
            }
            else if (e.ClickedItem.Text.CompareTo("No SMS") == 0)
            {
                if ((Options & HQ.Equipment.EPhoneNumOptions.eNoSMS) == 0)
                    Options |= HQ.Equipment.EPhoneNumOptions.eNoSMS;
                else
                    Options &= ~HQ.Equipment.EPhoneNumOptions.eNoSMS;
            }
            else if (e.ClickedItem.Text.CompareTo("Add to Call List...") == 0)
            {
                // Launch the dialog to add this phone number to a call list
                CallList.DoAddToCallList(mConnMgr, PrimaryKey.EOwner.ePhoneNum, mKey);
            }
        }
    }
}
