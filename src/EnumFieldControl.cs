using System.Data;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// UI control to handle an enumerated property of an object
    /// </summary>
    public partial class EnumFieldControl : UserControl
    {
        private ConnMgr mConnMgr;       // holds database connection information
        private Groups.Field mField;    // holds field being edited
        private PrimaryKey mKeyValue;   // holds value of existing item

        /// <summary>
        /// Construct new UI control for enum field
        /// </summary>
        /// <param name="inConnMgr">Connection to the database</param>
        /// <param name="inField">Field being modified (must be enum type)</param>
        /// <param name="inKeyValue">Existing pk of the enum value (to pre-select)</param>
        public EnumFieldControl(ConnMgr inConnMgr, Groups.Field inField, PrimaryKey inKeyValue) {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mField = inField;
            mKeyValue = inKeyValue;

            l_Name.Text = inField.Name;

            LoadData();
        }

        /// <summary>
        /// Public property of the Key pk  we're modifying
        /// </summary>
        public PrimaryKey Value { 
            get {
                // The list is drop-down only, so a non-null selection is always one of the
                // PKListItems added by LoadData.
                if (cb_Items.SelectedItem == null)
                    return null;
                else
                    return ((PKListItem)cb_Items.SelectedItem).Key;
            } 
        }

        /// <summary>
        /// Load data
        /// </summary>
        private void LoadData() {
            // Rows come back sorted by Value, so the drop-down lists the choices alphabetically.
            string strSQL = "SELECT PK_Index, Value FROM empgroupenum WHERE FK_EmpGroupFields=@FK_EmpGroupFields ORDER BY Value";

            Query q = new Query(mConnMgr, strSQL, "empgroupenum", false);
            q.AddInputParameter("@FK_EmpGroupFields", mField.Key);

            DataTable tblValues = q.Run();
            // The results are already held in tblValues, so the query is closed before the rows
            // are walked.
            q.Close();

            PKListItem itemSelect = null;

            foreach (DataRow row in tblValues.Rows) {
                PKListItem item = new PKListItem(row, row["Value"] as string);
                cb_Items.Items.Add(item);

                if (itemSelect == null) {
                    // Only the first match is taken, so if two rows carry the same key the earlier
                    // one in Value order is preselected. A null stored key skips the test and
                    // leaves nothing selected.
                    if (mKeyValue != null && mKeyValue == item.Key) {
                        itemSelect = item;
                    }
                }
            }

            // When no row matches, the list stays unselected and Value returns null until the user
            // picks an item.
            if (itemSelect != null) {
                cb_Items.SelectedItem = itemSelect;
            }
        }

    }
}
