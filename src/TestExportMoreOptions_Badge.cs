/*
 * Shows a flags value as a grid of checkboxes and turns the user's choices back into a flags
 * value. The constructor maps each bit of the incoming Tests.EBIOptions onto one checkbox. Options
 * then rebuilds the value from the current checkbox states. Save returns DialogResult.OK, while
 * Cancel (or Escape, through CancelButton) returns Cancel without changing anything, so the caller
 * decides whether to read Options.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public partial class TestExportMoreOptions_Badge : Form
    {
        public TestExportMoreOptions_Badge(Tests.EBIOptions inOptions)
        {
            InitializeComponent();

            // Must run after InitializeComponent, because the checkbox fields are null until it
            // creates them.
            SetupDefaults(inOptions);
        }

        private void SetupDefaults(Tests.EBIOptions inOptions)
        {
            // Each box is set on or off from its own bit alone. For example, eClientName | eStatus
            // checks only those two boxes and clears the other fourteen.
            c_BIClientName.Checked = (inOptions & Tests.EBIOptions.eClientName) != 0;
            c_BIComments.Checked = (inOptions & Tests.EBIOptions.eComments) != 0;
            c_BIDestructionDate.Checked = (inOptions & Tests.EBIOptions.eDestructionDate) != 0;
            c_BIExpDate.Checked = (inOptions & Tests.EBIOptions.eExpDate) != 0;
            c_BIIssueDate.Checked = (inOptions & Tests.EBIOptions.eIssueDate) != 0;
            c_BINotificationDate.Checked = (inOptions & Tests.EBIOptions.eNotificationDate) != 0;
            c_BINumber.Checked = (inOptions & Tests.EBIOptions.eNumber) != 0;
            c_BIPickUpDate.Checked = (inOptions & Tests.EBIOptions.ePickUpDate) != 0;
            c_BIReturnedDate.Checked = (inOptions & Tests.EBIOptions.eReturnedDate) != 0;
            c_BIStatus.Checked = (inOptions & Tests.EBIOptions.eStatus) != 0;
            c_BISuspensionDate.Checked = (inOptions & Tests.EBIOptions.eSuspensionDate) != 0;
            c_BIType.Checked = (inOptions & Tests.EBIOptions.eType) != 0;
            c_BICreatedDate.Checked = (inOptions & Tests.EBIOptions.eCreatedDate) != 0;
            c_FilterActive.Checked = (inOptions & Tests.EBIOptions.eFilterActive) != 0;
            c_SearchOnTestDate.Checked = (inOptions & Tests.EBIOptions.eSearchOnTestDate) != 0;
            c_SearchOnIssueDate.Checked = (inOptions & Tests.EBIOptions.eSearchOnIssueDate) != 0;
        }

        /// <summary>
        /// Built fresh on every read from the sixteen checkboxes. Any bit in the constructor's
        /// value that has no checkbox is not carried through.
        /// </summary>
        public Tests.EBIOptions Options
        {
            get
            {
                // Starts from eNone and ORs in one flag per checked box, so the order of the tests
                // does not matter.
                Tests.EBIOptions opts = Tests.EBIOptions.eNone;

                if (c_BIClientName.Checked)
                    opts |= Tests.EBIOptions.eClientName;

                if (c_BIComments.Checked)
                    opts |= Tests.EBIOptions.eComments;

                if (c_BIDestructionDate.Checked)
                    opts |= Tests.EBIOptions.eDestructionDate;

                if (c_BIExpDate.Checked)
                    opts |= Tests.EBIOptions.eExpDate;

                if (c_BIIssueDate.Checked)
                    opts |= Tests.EBIOptions.eIssueDate;

                if (c_BINotificationDate.Checked)
                    opts |= Tests.EBIOptions.eNotificationDate;

                if (c_BINumber.Checked)
                    opts |= Tests.EBIOptions.eNumber;

                if (c_BIPickUpDate.Checked)
                    opts |= Tests.EBIOptions.ePickUpDate;

                if (c_BIReturnedDate.Checked)
                    opts |= Tests.EBIOptions.eReturnedDate;

                if (c_BIStatus.Checked)
                    opts |= Tests.EBIOptions.eStatus;

                if (c_BISuspensionDate.Checked)
                    opts |= Tests.EBIOptions.eSuspensionDate;

                if (c_BIType.Checked)
                    opts |= Tests.EBIOptions.eType;

                if (c_BICreatedDate.Checked)
                    opts |= Tests.EBIOptions.eCreatedDate;

                if (c_FilterActive.Checked)
                    opts |= Tests.EBIOptions.eFilterActive;

                if (c_SearchOnTestDate.Checked)
                    opts |= Tests.EBIOptions.eSearchOnTestDate;

                if (c_SearchOnIssueDate.Checked)
                    opts |= Tests.EBIOptions.eSearchOnIssueDate;

                return opts;
            }
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before Close lets ShowDialog return OK. The Cancel button gets
            // Cancel from the designer setting instead.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
