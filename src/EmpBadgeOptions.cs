/*
 * A modal dialog that collects badge-print options: a site, a printer and the media to print on.
 * On construction it fills the media list with a fixed generic entry, followed by credential
 * serial numbers from the database that are not disposed and have no checkout record. After the
 * dialog closes with OK, the caller reads the choices back through the public properties. Each
 * media property returns null while the generic entry at index 0 is selected. The site and printer
 * buttons replace the stored site key and printer and update their labels.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;

namespace HQ
{
	public class EmpBadgeOptions : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button b_Print;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Printer;
        private System.Windows.Forms.Button b_Site;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label l_Site;
        private System.Windows.Forms.Label l_Printer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cb_Media;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Holds the three credential code columns of one query row. Because of `as string`, a
        /// property is null when its column is DBNull or holds a non-string value.
        /// </summary>
        private class BMDetails
        {
            public BMDetails(DataRow inRow)
            {
                this.CardCode = inRow["CardCode"] as string;
                this.SiteCode = inRow["SiteCode"] as string;
                this.BaseCode = inRow["BaseCode"] as string;
            }
            public string CardCode { get; set; }
            public string SiteCode { get; set; }
            public string BaseCode { get; set; }
        }

        private ConnMgr mConnMgr;
        private PrimaryKey mSiteKey;
        private Printer mPrinter;
        /// <summary>
        /// Passed unchanged to Printer.CreatePrinter whenever the user changes the printer.
        /// </summary>
        private string mOperation;

        /// <summary>
        /// inPrinter must not be null, because its Name is read straight away to fill the printer
        /// label.
        /// </summary>
        public EmpBadgeOptions(ConnMgr inConnMgr, Printer inPrinter, string inOperation)
		{
			InitializeComponent();
            mConnMgr = inConnMgr;
            mPrinter=inPrinter;
            this.l_Printer.Text=mPrinter.Name;
            mOperation=inOperation;
            LoadMedia();
		}

        protected void LoadMedia()
        {
            // The generic entry is always added first, so it sits at index 0. Every media property
            // below treats index 0 as "no specific media" and returns null for it.
            this.cb_Media.Items.Clear();
            this.cb_Media.Items.Add(new PKListItem("Generic ID Card"));
            cb_Media.SelectedIndex = 0;

            // The INNER JOIN on eq_credentials keeps only serial numbers that have credentials.
            // The LEFT JOIN on eq_checkout leaves EQCheckout null for serial numbers with no
            // checkout row, and the loop below relies on that.
            string sql = "SELECT serialnumbers.PK_Index, Descr, SerialNumber, equipment.PK_Index AS EQKey, eq_checkout.PK_Index AS EQCheckout,CardCode, SiteCode, BaseCode " +
                            "FROM serialnumbers " +
                            "INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index " +
                            "INNER JOIN eq_credentials ON eq_credentials.FK_SerialNumbers=serialnumbers.PK_Index " +
                            "LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=serialnumbers.PK_Index " +
                            "WHERE equipment.BaseType=@BaseType AND serialnumbers.Disposed=@Disposed";

            // The query is restricted to one equipment base type and to serial numbers not marked
            // disposed.
            Query qAptEqBM = new Query(mConnMgr, sql, "serialnumbers", false);
            qAptEqBM.AddInputParameter("@BaseType", 6);
            qAptEqBM.AddInputParameter("@Disposed", false);
            DataTable dEquipment = qAptEqBM.Run();
            qAptEqBM.Close();

            foreach (DataRow row in dEquipment.Rows)
            {
                // Only media with no checkout record are offered for printing.
                if(row.IsNull("EQCheckout"))
                { 
                    string name = (row["SerialNumber"] as string) + " (" + (row["Descr"] as string) + ")";
                    PKListItem<BMDetails> data = new PKListItem<BMDetails>(row, name);
                    // The equipment key from the EQKey column is stored in Tag, where EquipmentKey
                    // reads it back.
                    data.Tag = new PrimaryKey(row, "EQKey", PrimaryKey.EOwner.eUnknown);
                    data.Data = new BMDetails(row);
                    cb_Media.Items.Add(data);
                }
     
            }

         }

		public string SiteName
		{
			get { return this.l_Site.Text; }
		}

		public string BadgeNum
		{
			// Returns the displayed text: "Generic ID Card" for index 0, otherwise "SerialNumber
			// (Descr)".
			get { return this.cb_Media.Text; }
		}

        public PrimaryKey SerialNumberKey
        {
            get
            {
                if (cb_Media.SelectedIndex != 0)
                {
                    return((PKListItem)this.cb_Media.SelectedItem).Key;
                }
                else
                {
                    return null;
                }
            }

        }

        public PrimaryKey EquipmentKey
        {
            get
            {
                if (cb_Media.SelectedIndex != 0)
                {
                    // The cast assumes that every item past index 0 was built in LoadMedia with a
                    // PrimaryKey in Tag.
                    return (PrimaryKey)((PKListItem)this.cb_Media.SelectedItem).Tag;
                }
                else
                {
                    return null;
                }
            }

        }

        public string CardCode
        {
            get
            {
                if (cb_Media.SelectedIndex != 0)
                {
                    // The cast to the generic item type holds because every entry after index 0 is
                    // a PKListItem<BMDetails>.
                    return ((PKListItem<BMDetails>)this.cb_Media.SelectedItem).Data.CardCode;
                }
                else
                {
                    return null;
                }
            }

        }

        public string SiteCode
        {
            get
            {
                if (cb_Media.SelectedIndex != 0)
                {
                    return ((PKListItem<BMDetails>)this.cb_Media.SelectedItem).Data.SiteCode;
                }
                else
                {
                    return null;
                }
            }

        }

        public string BaseCode
        {
            get
            {
                if (cb_Media.SelectedIndex != 0)
                {
                    return ((PKListItem<BMDetails>)this.cb_Media.SelectedItem).Data.BaseCode;
                }
                else
                {
                    return null;
                }
            }

        }

        public Printer Printer
        {
            get
            {
                return this.mPrinter;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmpBadgeOptions));
            this.b_Print = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Printer = new System.Windows.Forms.Button();
            this.b_Site = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.l_Site = new System.Windows.Forms.Label();
            this.l_Printer = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cb_Media = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // b_Print
            // 
            resources.ApplyResources(this.b_Print, "b_Print");
            this.b_Print.Name = "b_Print";
            this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // b_Printer
            // 
            resources.ApplyResources(this.b_Printer, "b_Printer");
            this.b_Printer.Name = "b_Printer";
            this.b_Printer.Click += new System.EventHandler(this.b_Printer_Click);
            // 
            // b_Site
            // 
            resources.ApplyResources(this.b_Site, "b_Site");
            this.b_Site.Name = "b_Site";
            this.b_Site.Click += new System.EventHandler(this.b_Site_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // l_Site
            // 
            resources.ApplyResources(this.l_Site, "l_Site");
            this.l_Site.Name = "l_Site";
            // 
            // l_Printer
            // 
            resources.ApplyResources(this.l_Printer, "l_Printer");
            this.l_Printer.Name = "l_Printer";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cb_Media
            // 
            resources.ApplyResources(this.cb_Media, "cb_Media");
            this.cb_Media.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Media.Name = "cb_Media";
            // 
            // EmpBadgeOptions
            // 
            this.AcceptButton = this.b_Print;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.cb_Media);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.l_Printer);
            this.Controls.Add(this.l_Site);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Site);
            this.Controls.Add(this.b_Printer);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Print);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EmpBadgeOptions";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
		#endregion

        private void b_Site_Click(object sender, System.EventArgs e)
		{
			// The picker is seeded with the current site key, which is null until a site has been
			// chosen once.
			PickSite	popup=new PickSite(mConnMgr, true, mSiteKey);

			// Any result other than Cancel is taken as a selection.
			if(popup.ShowDialog(this) != DialogResult.Cancel)
			{
				mSiteKey=popup.Selection;
				l_Site.Text=popup.SelectionName;
			}
		}

        private void b_Printer_Click(object sender, System.EventArgs e)
        {
            Printer printer;
            
            // A null return means no new printer was chosen, so the current printer and label stay
            // as they are.
            printer = HQ.Printer.CreatePrinter(mOperation, mPrinter);

            if (printer != null)
            {
                mPrinter = printer;
                l_Printer.Text = mPrinter.Name;
            }
        }

        private void b_Print_Click(object sender, System.EventArgs e)
        {
            // Specific media needs a site, so the dialog stays open while the site label is empty.
            // The generic entry can be printed without a site.
            if (SerialNumberKey != null && SiteName.Length==0)
            {
                MessageBox.Show("You must specify the site where this badge will be used.  To print a general purpose badge, please select the Default media type.");
                return;
            }
            // Setting OK lets the caller know the properties now hold the confirmed choices.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
	}
}
