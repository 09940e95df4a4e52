/*
 * Edits one TDateInfo working copy. A null argument makes the dialog build a fresh entry;
 * otherwise it changes the given entry in place. LoadData copies the working values into the
 * controls, locks name and description for built-ins, and shows the time picker only when eHasTime
 * is set. Save writes the values back, sets HasChanges and closes with OK, and the caller reads
 * the entry through DateInfo.
 */
using System;
using System.Windows.Forms;

namespace HQ {
    public partial class EditContractDate : Form {
        public EditContractDate(DatesSupport.TDateInfo inDateInfo) {
            InitializeComponent();

            mDateInfo = inDateInfo;

            if ( mDateInfo == null ) {
                PrepareForNew();
            }

            LoadData();
        }

        public DatesSupport.TDateInfo DateInfo {
            get { return mDateInfo; }
        }

        /// <summary>
        /// A new entry starts with an empty name and description, today's date, no flags and no
        /// usage code.
        /// </summary>
        private void PrepareForNew() {
            DatesSupport.CDateInfo tempInfo = new DatesSupport.CDateInfo("", DateTime.Today, "", DatesSupport.EFlags.eNone, (string)null);

            mDateInfo = new DatesSupport.TDateInfo(tempInfo);

        }

        private void LoadData() {
            t_Name.Text = mDateInfo.NewName;
            if ( (mDateInfo.DateInfo.Flags & DatesSupport.EFlags.eBuiltIn) != 0 )
                    t_Name.ReadOnly = true;
            t_Descr.Text = mDateInfo.NewDescr;
            if ( (mDateInfo.DateInfo.Flags & DatesSupport.EFlags.eBuiltIn) != 0 )
                    t_Descr.ReadOnly = true;

            if ( mDateInfo.NewDate != null ) {
                dt_Date.SelectionStart = dt_Date.SelectionEnd = mDateInfo.NewDate.Value;
                dt_Time.Value = mDateInfo.NewDate.Value;
            }

            if ( (mDateInfo.DateInfo.Flags & DatesSupport.EFlags.eHasTime) != 0 ) {
                dt_Time.Visible = true;
            }
        }

        private void b_Save_Click(object sender, EventArgs e) {
            if ( (mDateInfo.DateInfo.Flags & DatesSupport.EFlags.eBuiltIn) == 0 ) {
                mDateInfo.NewName = t_Name.Text;
                mDateInfo.NewDescr = t_Descr.Text;
            }

            // The saved date is the chosen calendar day plus the picker's time of day, even when
            // the picker is hidden. Example: a day picked with the picker at 14:30 gives that day
            // at 14:30. HasChanges is set even if nothing was altered.
            mDateInfo.NewDate = dt_Date.SelectionStart.Date.Add(dt_Time.Value.TimeOfDay);
            mDateInfo.HasChanges = true;

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
