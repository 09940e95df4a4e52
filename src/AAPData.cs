/*
 * Builds a dialog at runtime with a checkbox for each active veteran, disability and race entry,
 * shows which of them apply to one employee, and writes the user's changes back. The constructor
 * runs in a fixed order. First the designer layout is built, then LoadAAPTypes creates the
 * checkboxes and fills mCBMap, and LoadData ticks boxes from the employees row and from the
 * aap_employees rows. Only then is the text handler attached. mCBMap is the state shared by all
 * steps: each entry ties a checkbox to its lookup key and to any existing aap_employees row.
 * DoSave compares each box against those keys to choose updates, inserts and deletes, then records
 * events and history.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// This class allows a user to enter and edit affirmative action
    /// data for an employee.
    /// </summary>
    public class AAPData : System.Windows.Forms.Form
    {
        /// <summary>
        /// Supplied by the caller and used for every query the form runs.
        /// </summary>
        private ConnMgr mConnMgr;
        private PrimaryKey mEmployeeKey;
        /// <summary>
        /// Holds one SCheckBoxMap per generated checkbox, in creation order: veterans, then
        /// disabilities, then races.
        /// </summary>
        private ArrayList mCBMap;
        /// <summary>
        /// Set only by the TextChanged handler and cleared at the end of the constructor, so DoSave
        /// writes the accommodations text only after a user edit.
        /// </summary>
        private bool mAccomodationsChanged;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.TextBox t_Accomodations;
        private System.Windows.Forms.Label l_Accomodations;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public AAPData(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            mConnMgr = inConnMgr;
            mEmployeeKey = inEmployeeKey;
            mCBMap = new ArrayList();
            // Must come before LoadData, because LoadData can only tick checkboxes that already
            // exist in mCBMap.
            LoadAAPTypes();
            LoadData();
            // The handler is attached after LoadData has filled the text box, so loading stored
            // text does not count as an edit.
            t_Accomodations.TextChanged += new System.EventHandler(t_Accomodations_TextChanged);
            mAccomodationsChanged = false;
        }

        private void t_Accomodations_TextChanged(object sender, System.EventArgs e)
        {
            mAccomodationsChanged = true;
        }

        /// <summary>
        /// Places a bold, 290-pixel-wide label at (inX, ioY), then moves ioY down by the label's
        /// height so the next control stacks directly below it.
        /// </summary>
        protected Label CreateLabel(string inText, int inX, ref int ioY)
        {
            Label lNew = new Label();
            // Builds a bold font from the label's default font instead of naming a font family.
            System.Drawing.Font lFont = new Font(lNew.Font, FontStyle.Bold);
            lNew.Font = lFont;
            lNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lNew.Text = inText;
            Size lSize = lNew.Size;
            lSize.Width = 290;
            lNew.Size = lSize;
            Point lPoint = lNew.Location;
            lPoint.X = inX;
            lPoint.Y = ioY;
            lNew.Location = lPoint;
            this.Controls.Add(lNew);

            ioY += lNew.Size.Height;
            return lNew;
        }

        /// <summary>
        /// Stacks checkboxes the same way as CreateLabel. The 290-pixel width fits inside the
        /// 300-pixel column step used by LoadAAPTypes().
        /// </summary>
        protected CheckBox CreateCheckbox(string inText, int inX, ref int ioY)
        {
            CheckBox lNew = new CheckBox();

            lNew.Text = inText;
            Size lSize = lNew.Size;
            lSize.Width = 290;
            lNew.Size = lSize;
            Point lPoint = lNew.Location;
            lPoint.X = inX;
            lPoint.Y = ioY;
            lNew.Location = lPoint;

            this.Controls.Add(lNew);

            ioY += lNew.Size.Height;
            return lNew;
        }

        /// <summary>
        /// Adds a heading, then one checkbox per aaptypes row of the given type, sorted by Descr
        /// and indented by 20 pixels. Each box is tagged with that type and its row's key.
        /// </summary>
        protected void LoadAAPTypes(Employee.EAAPType inType, int inX, ref int ioY)
        {
            CreateLabel(Employee.AAPType(inType), inX, ref ioY);

            string lSQL = "SELECT * FROM aaptypes WHERE Deprecated=@Deprecated AND Type=@Type ORDER BY Descr";
            Query lQuery = new Query(mConnMgr, lSQL, "aaptypes", false);

            lQuery.AddInputParameter("@Deprecated", false);
            lQuery.AddInputParameter("@Type", (int)inType);

            DataTable lTable = lQuery.Run();
            lQuery.Close();

            foreach (DataRow lRow in lTable.Rows)
            {
                // With the as cast, a Descr value that is not a string, such as DBNull, becomes
                // null text instead of throwing.
                CheckBox lCB = CreateCheckbox(lRow["Descr"] as string, inX + 20, ref ioY);
                SCheckBoxMap lMap = new SCheckBoxMap(inType, new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown), lCB);
                mCBMap.Add(lMap);
            }
        }

        /// <summary>
        /// Uses the same pattern as the method above but reads the race table and tags every entry
        /// as eRace. Keys from race and from aaptypes are only ever compared within the same tag.
        /// </summary>
        protected void LoadEthnicityTypes(int inX, ref int ioY)
        {
            CreateLabel(Employee.AAPType(Employee.EAAPType.eRace), inX, ref ioY);

            string lSQL = "SELECT * FROM race WHERE Deprecated=@Deprecated ORDER BY Descr";
            Query lQuery = new Query(mConnMgr, lSQL, "race", false);

            lQuery.AddInputParameter("@Deprecated", false);

            DataTable lTable = lQuery.Run();
            lQuery.Close();

            foreach (DataRow lRow in lTable.Rows)
            {
                CheckBox lCB = CreateCheckbox(lRow["Descr"] as string, inX + 20, ref ioY);
                SCheckBoxMap lMap = new SCheckBoxMap(Employee.EAAPType.eRace, new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown), lCB);
                mCBMap.Add(lMap);
            }
        }

        /// <summary>
        /// Lays out two columns. Veterans and then disabilities go on the left at x = 10, with a
        /// 20-pixel gap between them, and races go on the right at x = 310. Both columns start at y
        /// = 10, and the method tracks the taller of the two.
        /// </summary>
        protected void LoadAAPTypes()
        {
            int lX = 10;
            int lY = 10;
            int lMaxY = lY;

            LoadAAPTypes(Employee.EAAPType.eVeteran, lX, ref lY);
            lY += 20;

            LoadAAPTypes(Employee.EAAPType.eDisability, lX, ref lY);
            // lMaxY was never raised after the veteran block, so this check stores the bottom of
            // the whole left column.
            if (lY > lMaxY)
            {
                lMaxY = lY;
            }

            lX += 300;
            lY = 10;

            LoadEthnicityTypes(lX, ref lY);
            if (lY > lMaxY)
            {
                lMaxY = lY;
            }

            lMaxY += 25;
            // Keeps the space below the checkboxes equal to the designer's distance from the label
            // to the form's bottom edge. For example, a form 300 high with the label at y 150 and
            // lMaxY = 425 becomes 425 + 150 = 575.
            this.Height = lMaxY + (this.Height - l_Accomodations.Location.Y);
        }

        protected void LoadData()
        {
            // Reads the employee's primary race and accommodations text. PrimaryKey.WhereClause is
            // paired with AddWhereParms to supply the key values.
            string lSQL = "SELECT Race,Accomodations FROM employees WHERE " + PrimaryKey.WhereClause;
            Query lQuery = new Query(mConnMgr, lSQL, "employees", false);
            mEmployeeKey.AddWhereParms(lQuery);
            DataTable lTable = lQuery.Run();
            lQuery.Close();

            // If there is not exactly one row, the method returns with every box unticked and the
            // text box empty.
            if (lTable.Rows.Count != 1)
            { // Something major happened
                return;
            }
            if (lTable.Rows[0].IsNull("Accomodations") == false)
            {
                t_Accomodations.Text = lTable.Rows[0]["Accomodations"] as string;
            }

            // Set the ethnicity of the employee
            PrimaryKey lEtKey = new PrimaryKey(Convert.ToInt64(lTable.Rows[0]["Race"]), PrimaryKey.EOwner.eUnknown);
            // The employees.Race value marks the primary race. Only the first matching race box is
            // ticked and flagged.
            foreach (SCheckBoxMap lMap in mCBMap)
            {
                if (lMap.mType == Employee.EAAPType.eRace && lMap.mTypeKey == lEtKey)
                {
                    lMap.mCheckBox.Checked = true;

                    // Assume that if this is the primary race, there will be no
                    // relevant entry in aap_employees
                    lMap.PrimaryRace = true;
                    break;
                }
            }

            // Load up all of the other data
            lSQL = "SELECT * FROM aap_employees WHERE FK_Employees=@FK_Employees";
            // Each aap_employees row holds either FK_AAPTypes or FK_Race, and is matched below to
            // the box with the same tag and key.
            lQuery = new Query(mConnMgr, lSQL, "aap_employees", false);
            lQuery.AddInputParameter("@FK_Employees", mEmployeeKey);
            lTable = lQuery.Run();
            lQuery.Close();

            // Find to which of the checkboxes the rows map...
            foreach (DataRow lRow in lTable.Rows)
            {
                PrimaryKey lTypeKey = null;
                if (lRow.IsNull("FK_AAPTypes") == false)
                {
                    lTypeKey = new PrimaryKey(lRow, "FK_AAPTypes", PrimaryKey.EOwner.eUnknown);
                }
                lEtKey = null;
                if (lRow.IsNull("FK_Race") == false)
                {
                    lEtKey = new PrimaryKey(lRow, "FK_Race", PrimaryKey.EOwner.eUnknown);
                }

                // FK_AAPTypes is checked first, so a row with both columns set is matched only
                // against non-race boxes.
                if (lTypeKey != null)
                {
                    foreach (SCheckBoxMap lMap in mCBMap)
                    {
                        if (lMap.mType != Employee.EAAPType.eRace && lMap.mTypeKey == lTypeKey)
                        {
                            lMap.mCheckBox.Checked = true;
                            // Stores the aap_employees row's own key, so DoSave can delete that
                            // row if the box is unticked.
                            lMap.DataKey = new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown);
                            break;
                        }
                    }
                }
                else if (lEtKey != null)
                {
                    foreach (SCheckBoxMap lMap in mCBMap)
                    {
                        if (lMap.mType == Employee.EAAPType.eRace && lMap.mTypeKey == lEtKey)
                        {
                            lMap.mCheckBox.Checked = true;
                            // A primary race that also has an aap_employees row gets a DataKey
                            // here too, and DoSave uses it to delete that extra row.
                            lMap.DataKey = new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, with nothing written, only when no race is ticked. Otherwise it writes
        /// every difference and returns true.
        /// </summary>
        protected bool DoSave()
        {
            // Have we changed anything?
            bool lAnythingChanged = false;

            // Find the primary race, if any
            SCheckBoxMap lPrimaryRace = null;
            // A ticked race still flagged as primary wins at once. If none is flagged, the last
            // ticked race in list order wins. For example, with A as the old primary now unticked
            // and B and C ticked, C becomes primary.
            foreach (SCheckBoxMap lMap in mCBMap)
            {
                if (lMap.mType == Employee.EAAPType.eRace && lMap.mCheckBox.Checked)
                {
                    lPrimaryRace = lMap;
                    if (lMap.PrimaryRace)
                    {
                        break;
                    }
                }
            }

            if (lPrimaryRace == null)
            {
                System.Windows.Forms.MessageBox.Show(this, "At least one race must be selected.", "Error Saving Affirmative Action");
                return false;
            }
            else if (lPrimaryRace.PrimaryRace == false)
            { // We have a new primary race.  Update the record.
                // A newly chosen primary race is stored only in employees.Race.
                string lSQL = "UPDATE employees SET Race=@Race WHERE " + PrimaryKey.WhereClause;
                NonQuery lNonQuery = new NonQuery(mConnMgr, lSQL);
                mEmployeeKey.AddWhereParms(lNonQuery);
                lNonQuery.AddInputParameter("@Race", lPrimaryRace.mTypeKey);
                lNonQuery.Run();
                lNonQuery.Close();

                // Just in case there was an old relevant row it should be deleted
                if (lPrimaryRace.mDataKey != null)
                {
                    // The new primary race is kept in employees.Race, so any aap_employees row it
                    // had would be a duplicate and is removed.
                    lSQL = "DELETE FROM aap_employees WHERE " + PrimaryKey.WhereClause;
                    lNonQuery = new NonQuery(mConnMgr, lSQL);
                    lPrimaryRace.mDataKey.AddWhereParms(lNonQuery);
                    lNonQuery.Run();
                    lNonQuery.Close();
                }
                lAnythingChanged = true;
            }
            // Remove the primary race from the list
            mCBMap.Remove(lPrimaryRace);

            // Insert new values, as necessary
            string lInsertSQL = "INSERT INTO aap_employees SET FK_Employees=@FK_Employees, " +
                "FK_Race=@FK_Race, FK_AAPTypes=@FK_AAPTypes";
            // One NonQuery object is reused for every insert through Reset, and likewise for
            // deletes at the line below. Both are closed only after the loop.
            NonQuery lInsertQuery = new NonQuery(mConnMgr);
            // Delete old values, as necessary
            string lDeleteSQL = "DELETE FROM aap_employees WHERE " + PrimaryKey.WhereClause;
            NonQuery lDeleteQuery = new NonQuery(mConnMgr);

            // The primary race was taken out of mCBMap above, so it is skipped here. A ticked box
            // with no DataKey gets a row inserted, and an unticked box with a DataKey has its row
            // deleted. Any other box already matches the database and is left alone.
            foreach (SCheckBoxMap lMap in mCBMap)
            {
                if (lMap.mCheckBox.Checked)
                {
                    if (lMap.mDataKey == null)
                    { // Insert
                        lInsertQuery.Reset(lInsertSQL);
                        lInsertQuery.AddInputParameter("@FK_Employees", mEmployeeKey);
                        // Race rows fill FK_Race and leave FK_AAPTypes empty, and other rows do
                        // the reverse. This matches how LoadData tells the two kinds apart.
                        if (lMap.mType == Employee.EAAPType.eRace)
                        {
                            ((QueryBase)lInsertQuery).AddInputParameter("@FK_AAPTypes", (PrimaryKey)null);
                            lInsertQuery.AddInputParameter("@FK_Race", lMap.mTypeKey);
                        }
                        else
                        {
                            lInsertQuery.AddInputParameter("@FK_AAPTypes", lMap.mTypeKey);
                            ((QueryBase)lInsertQuery).AddInputParameter("@FK_Race", (PrimaryKey)null);
                        }
                        lInsertQuery.Run();
                        lAnythingChanged = true;
                    }
                }
                else
                {
                    if (lMap.mDataKey != null)
                    {
                        lDeleteQuery.Reset(lDeleteSQL);
                        lMap.mDataKey.AddWhereParms(lDeleteQuery);
                        lDeleteQuery.Run();
                        lAnythingChanged = true;
                    }
                }
            }

            lInsertQuery.Close();
            lDeleteQuery.Close();

            // Runs only if the text changed after loading, even when the edit restored the
            // original text.
            if (mAccomodationsChanged == true)
            {
                string lUpdate = "UPDATE employees SET Accomodations=@Accomodations WHERE " + PrimaryKey.WhereClause;
                NonQuery lNonQuery = new NonQuery(mConnMgr, lUpdate);
                mEmployeeKey.AddWhereParms(lNonQuery);
                // Empty text is stored as null, which LoadData's IsNull check reads back as an
                // empty box.
                if (t_Accomodations.TextLength == 0)
                {
                    ((QueryBase)lNonQuery).AddInputParameter("@Accomodations", (PrimaryKey)null);
                }
                else
                {
                    lNonQuery.AddInputParameter("@Accomodations", (object)t_Accomodations.Text);
                }
                lNonQuery.Run();
                lNonQuery.Close();

                // An accommodation event is recorded in both cases, with fixed wording when the
                // text was cleared.
                if (t_Accomodations.Text.Length == 0)
                {
                    Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAccomodationRequest, "No accomodations required");
                }
                else
                {
                    Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAccomodationRequest, t_Accomodations.Text);
                }

                lAnythingChanged = true;
            }

            // A single history entry covers the whole save, however many rows changed.
            if (lAnythingChanged == true)
            {
                Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eOther, "Affirmative Action information updated", null);
            }

            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds only designer-created components. The generated labels and
            // checkboxes are in Controls and are disposed with the form by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AAPData));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.t_Accomodations = new System.Windows.Forms.TextBox();
            this.l_Accomodations = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            // 
            // t_Accomodations
            // 
            this.t_Accomodations.AcceptsReturn = true;
            resources.ApplyResources(this.t_Accomodations, "t_Accomodations");
            this.t_Accomodations.Name = "t_Accomodations";
            // 
            // l_Accomodations
            // 
            resources.ApplyResources(this.l_Accomodations, "l_Accomodations");
            this.l_Accomodations.Name = "l_Accomodations";
            // 
            // AAPData
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.l_Accomodations);
            this.Controls.Add(this.t_Accomodations);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AAPData";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// The dialog closes with OK only after a successful save. On the missing-race error it
        /// stays open so the user can correct the selection, and mCBMap is left as it was.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            if (!DoSave())
            {
                return;
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Links one generated checkbox to its category tag and lookup key (mTypeKey), and to its
        /// aap_employees row key (mDataKey), or null if it has no row. It also records whether the
        /// entry came from employees.Race.
        /// </summary>
        private class SCheckBoxMap
        {
            public SCheckBoxMap(Employee.EAAPType inType, PrimaryKey inTypeKey, CheckBox inCB)
            {
                mType = inType;
                mCheckBox = inCB;
                mTypeKey = inTypeKey;
                mDataKey = null;
                mPrimaryRace = false;
            }

            /// <summary>
            /// Set by LoadData for the employee's stored race. DoSave reads it to keep that race as
            /// primary while it stays ticked.
            /// </summary>
            public bool PrimaryRace
            {
                get
                {
                    return mPrimaryRace;
                }
                set
                {
                    mPrimaryRace = value;
                }
            }

            /// <summary>
            /// LoadData writes this property, while DoSave reads the mDataKey field directly. Both
            /// refer to the same value.
            /// </summary>
            public PrimaryKey DataKey
            {
                get
                {
                    return mDataKey;
                }
                set
                {
                    mDataKey = value;
                }
            }

            public Employee.EAAPType mType;
            public CheckBox mCheckBox;
            public PrimaryKey mTypeKey;
            /// <summary>
            /// A null value means no aap_employees row exists for this box, so ticking it inserts
            /// one. A non-null value means unticking it deletes that row.
            /// </summary>
            public PrimaryKey mDataKey;
            public bool mPrimaryRace;
        }
    }
}
