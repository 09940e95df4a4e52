/*
 * Reads, renders, edits and stores employee groups: Field is a custom column definition, GroupMem
 * is one member shown as a ListView row, and GroupMemCustomField is one member's value for one
 * Field. A GroupMem learns which columns to show from the ListView's ColumnHeader tags, loads
 * itself from a joined DataRow, and renders one cell per column. SetValue and RemoveValue redraw
 * the row only when the value object reports Changed. The static helpers run SQL through Query and
 * NonQuery to add and remove members, logging each change on the employee or as a phantom event.
 * They also create, duplicate, export and print groups and compute permission masks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using HQ.Reports;
using HQ.ActionSys;
using System.Windows.Forms;
using System.IO;
using System.Drawing;


namespace HQ
{
    /// <summary>
    /// Container for the nested group types and the static helpers. It holds no instance state of
    /// its own, so every helper takes its ConnMgr or NonQuery as a parameter.
    /// </summary>
    public class Groups
    {
        #region Nested Classes...

        #region Field...
        /// <summary>
        /// Definition of one custom column in a group: its name, its type, an optional dependency
        /// key and a typed default value. As a PKListItem it renders itself as a two-cell row (type
        /// label, then default) through UpdateItems. Every setter except Width marks Changed and
        /// then calls UpdateItems.
        /// </summary>
        public class Field : PKListItem
        {
            /// <summary>
            /// Kept so LoadValues can query enum values. It stays null for instances made with the
            /// parameterless constructor.
            /// </summary>
            private ConnMgr mConnMgr;
            private string mName;
            private int mWidth;
            /// <summary>
            /// Decides which default is displayed and whether enum values are loaded at
            /// construction.
            /// </summary>
            private EFieldType mType;
            /// <summary>
            /// Null when the FK_DepType column is NULL. CreateCustomField and DuplicateGroup write
            /// it back as-is.
            /// </summary>
            private PrimaryKey mDepTypeKey;
            private string mDefText;
            /// <summary>
            /// Null means no default was chosen, and UpdateItems then shows an empty default for a
            /// boolean field.
            /// </summary>
            private bool? mDefBool;                 // true == Yes, false == No
            /// <summary>
            /// Not nullable, so it always holds some date. The row constructor supplies
            /// DateTime.Now as the fallback, and so does the blank constructor.
            /// </summary>
            private DateTime mDefDateTime;

            /// <summary>
            /// Enum choices as key/text items for eEnum fields. It stays null for every other type,
            /// and TextKeyValue, EnumTextValue and ToString test for that before searching.
            /// </summary>
            private List<PKListItem> mValues;

//----------------------------------------------------------------

            public Field(ConnMgr inConnMgr, DataRow inRow)
                : base(inRow)
            {
                // mConnMgr and mType must be set before LoadValues runs, and every field must be
                // set before UpdateItems, because both read them.
                mConnMgr = inConnMgr;

                mName = inRow["Name"] as string;
                // The value is unboxed as int first, so the column must hold an Int32. That number
                // then maps to EFieldType by position, with eText as 0.
                mType = (EFieldType)(int)inRow["Type"];

                if (!inRow.IsNull("FK_DepType"))
                {
                    mDepTypeKey = new PrimaryKey(inRow, "FK_DepType", PrimaryKey.EOwner.eUnknown);
                }

                mDefText = inRow["DefText"] as string;
                if (!inRow.IsNull("DefBool"))
                {
                    // Assigned only for a non-null column, so a NULL DefBool stays null instead of
                    // collapsing to the false fallback given to ExtractBool.
                    mDefBool = Query.ExtractBool(inRow, "DefBool", false);
                }
                bool dbg;
                // The current time is the fallback handed to ExtractDateTime, so a row without a
                // usable default date reads as the moment it was loaded.
                mDefDateTime = Query.ExtractDateTime(inRow, "DefDateTime", DateTime.Now, out dbg);

                // Only enum definitions query empgroupenum, which costs one extra round trip per
                // enum field loaded.
                if (mType == EFieldType.eEnum)
                {
                    LoadValues();
                }

                // Builds the display cells immediately, so a loaded definition is ready for a
                // ListView without any setter call.
                UpdateItems();
            }

            /// <summary>
            /// Blank definition with a null key. Name, values and dependency stay null and
            /// UpdateItems is not run, so the item shows nothing until a property setter redraws
            /// it.
            /// </summary>
            public Field() 
                : base((PrimaryKey)null)
            {
                mDefDateTime = DateTime.Now;
            }

//----------------------------------------------------------------

            public string Name
            {
                get { return mName; }
                // Each of these setters marks the item Changed and rebuilds its cells. Assigning
                // the value the field already holds still counts as a change.
                set
                {
                    mName = value;
                    Changed = true;
                    UpdateItems();
                }
            }
            public int Width
            {
                get { return mWidth; }
                // Unlike the other setters, Width neither marks Changed nor redraws. The row
                // constructor never reads it, so it is 0 until assigned.
                set { mWidth = value; }
            }
            public EFieldType Type
            {
                get { return mType; }
                set
                {
                    mType = value;
                    Changed = true;
                    UpdateItems();
                }
            }
            public PrimaryKey DepTypeKey
            {
                get { return mDepTypeKey; }
                set
                {
                    mDepTypeKey = value;
                    Changed = true;
                    UpdateItems();
                }
            }
            public string DefText
            {
                get { return mDefText; }
                set
                {
                    mDefText = value;
                    Changed = true;
                    UpdateItems();
                }
            }
            public bool? DefBool
            {
                get { return mDefBool; }
                set
                {
                    mDefBool = value;
                    Changed = true;
                    UpdateItems();
                }
            }
            public DateTime DefDateTime
            {
                get { return mDefDateTime; }
                set
                {
                    mDefDateTime = value;
                    Changed = true;
                    UpdateItems();
                }
            }
            public HorizontalAlignment Alignment
            {
                // Boolean columns are centred and every other type is left-aligned.
                get 
                { 
                    if(Type == EFieldType.eBoolean)
                    {
                        return HorizontalAlignment.Center;
                    }
                    return HorizontalAlignment.Left;
                }
            }
            public List<PKListItem> Values
            {
                // Exposes the list object itself, so anything a caller adds to it changes what
                // enum lookups find.
                get { return mValues; }
                set { mValues = value; }
            }

//----------------------------------------------------------------

            private void LoadValues()
            {
                // Replaces mValues with one PKListItem per empgroupenum row owned by this field's
                // Key, with the Value text as the item text. There is no ORDER BY, so the order is
                // whatever the query returns.
                string sql = "SELECT PK_Index, Value FROM empgroupenum WHERE FK_EmpGroupFields=@FK_EmpGroupFields";
                Query q = new Query(mConnMgr, sql, "empgroupenum", false);
                q.AddInputParameter("@FK_EmpGroupFields", Key);
                DataTable t = q.Run();
                // The DataTable is read after Close, so the rows must already be materialised by
                // Run.
                q.Close();

                mValues = new List<PKListItem>(t.Rows.Count);
                foreach (DataRow row in t.Rows)
                {
                    PKListItem i = new PKListItem(row, row["Value"] as string);
                    mValues.Add(i);
                }
            }

//----------------------------------------------------------------

            public override void UpdateItems()
            {
                // Rebuilds the two display cells: FieldType's label and a text form of the
                // default. Only boolean, date, datetime and text show a real default, and eGroup
                // shows the localized No. Every other listed type, and any type the switch omits
                // such as eDocument, shows an empty string. Example: eBoolean with DefBool true
                // gives {s_YesNo, s_Yes}, while DefBool null leaves the second cell empty.
                string value = "";

                switch (mType)
                {
                    case EFieldType.eBoolean:
                        if (mDefBool != null)
                        {
                            value = (bool)mDefBool ? GroupsLocalization.s_Yes : GroupsLocalization.s_No;
                        }
                        break;
                    case EFieldType.eDate:
                        value = mDefDateTime.ToShortDateString();
                        break;
                    case EFieldType.eDateTime:
                        // Short date in the current culture plus 24-hour hours and minutes, so
                        // seconds are dropped.
                        value = mDefDateTime.ToShortDateString() + " " + mDefDateTime.ToString("HH:mm");
                        break;
                    case EFieldType.eText:
                        value = mDefText;
                        break;
                    case EFieldType.eEnum:
                        value = "";
                        break;
                    case EFieldType.eAuthorization:
                        value = "";
                        break;
                    case EFieldType.eLicense:
                        value = "";
                        break;
                    case EFieldType.eReceivable:
                        value = "";
                        break;
                    case EFieldType.eSkill:
                        value = "";
                        break;
                    case EFieldType.eTest:
                        value = "";
                        break;
                    case EFieldType.eGroup:
                        value = GroupsLocalization.s_No;
                        break;
                    case EFieldType.eClassType:
                        value = "";
                        break;
                    case EFieldType.eCriteria:
                        value = "";
                        break;
                    case EFieldType.eChecklist:
                        value = "";
                        break;
                }

                string[] text = new string[2] {
                    Groups.FieldType(mType),
                    value
                };

                // The field name goes to SetItems as its own argument, separate from the two
                // cells.
                SetItems(mName, text);
            }
        }
        #endregion

        #region EDBFields
        // NOTE:  Do not change the values here unless you KNOW what you are doing as it will
        // break compatibility with existing databases.  In addition,  This enum is NOT sequential as it is
        // the result of a shifting flags value.  This seemed to be the simplest way of incorporating new groups
        // members without rewriting the database with new values;
        [Flags]
        public enum EDBFields
        {
            eNone = 0,
            /// <summary>
            /// Values are persisted, so each member must keep its bit. A group's chosen columns are
            /// the OR of these bits, for example eNameLF | eSSN = 1 | 128 = 129.
            /// </summary>
            eNameLF = 1,
            eNameFL = 2,
            eLastName = 4,
            eFirstName = 8,
            eMiddleName = 16,
            eEmployeeID = 32,
            eDOB = 64,
            eSSN = 128,
            eHireDate = 256,
            eTermDate = 512,
            eComments = 1024,
            eGender = 2048,
            eUser = 4096,
            eAge = 8192,
            eAppDate = 16384,
            eStatus = 32768,
            eClassification = 65536,
            eType = 131072,
            eSalary = 262144,
            eMaxHours = 524288,
            eEligibleRehire = 1048576,
            eAccomodations = 2097152,
            eRating = 4194304,
            eDivision = 8388608,
            /// <summary>
            /// 0x40000000 / 2 is 0x20000000, the single bit just above eLMCheckDate (0x10000000),
            /// so this is still one distinct flag.
            /// </summary>
            eEmailAddress = 0x40000000 / 2,
            eLMStatus = 0x1000000,
            eLMDate = 0x2000000,
            eLMPSB50 = 0x4000000,
            eLMCheckNum = 0x8000000,
            eLMCheckDate = 0x10000000,
            /// <summary>
            /// Union of the five LM bits, 0x1F000000. GroupMem.UpdateItems compares a column's flag
            /// with ==, so a column tagged with this union matches no branch and shows empty text.
            /// </summary>
            eLicenseManager = eLMStatus | eLMDate | eLMPSB50 | eLMCheckNum | eLMCheckDate,
        }

        [Flags]
        public enum EEmailOptions
        {
            eNone           = 0,
            eShowOldest     = 1,
            eShowNewest     = 2,
            eMatchDescr     = 1024,
            /// <summary>
            /// eShowAll equals 3. UpdateFromRow switches on the whole value, so only 0, 1, 2, 3 and
            /// 1024 have a case. A mix such as eShowOldest | eMatchDescr (1025) adds no SQL clause
            /// and lists every address.
            /// </summary>
            eShowAll        = eShowOldest | eShowNewest,
        }
        #endregion

        #region Group...
        /// <summary>
        /// Stored in ColumnHeader.Tag for built-in columns, tying the column to its group and to
        /// the single EDBFields bit it displays. Columns for custom fields carry a Field tag
        /// instead, and GroupMem tells the two apart by type.
        /// </summary>
        public class GroupColumnHeaderData
        {
            /// <summary>
            /// UpdateFromRow reads the email options and description of this group when the column
            /// shows the email bit.
            /// </summary>
            public Group mGroup;
            public EDBFields mColumnField;

            public GroupColumnHeaderData(Group inGroup, EDBFields inDBField)
            {
                mGroup = inGroup;
                mColumnField = inDBField;
            }
        }
        #endregion

        #region GroupMem...
        /// <summary>
        /// One group member shown as a ListView row. The constructors attach it to the ListView and
        /// to the group's custom field definitions. UpdateFromRow loads the joined employee, color
        /// and LM columns, and UpdateItems renders one cell per column of that ListView. Custom
        /// values live in mCustomFields and are edited through SetValue, RemoveValue and Add.
        /// </summary>
        public class GroupMem : PKListItem
        {
            private ConnMgr mConnMgr;

            /// <summary>
            /// Key of the empgroupmems row. mEmployeeKey is the employee it points to and stays
            /// null for a member with no EmployeeKey, which the event code treats as a phantom.
            /// </summary>
            private PrimaryKey mGroupMemKey;
            private PrimaryKey mEmployeeKey;

            /// <summary>
            /// OR of the EDBFields bits of every tagged column, recomputed on each UpdateFromRow.
            /// </summary>
            private EDBFields mDBFields;

            /// <summary>
            /// These string defaults survive only when the row has no EmployeeKey. Otherwise they
            /// are overwritten, and a NULL column turns them into null through the as-cast.
            /// </summary>
            private string mEmployeeID = "";
            private string mLastName = "";
            private string mFirstName = "";
            private string mMiddleName = "";
            private string mGender = "";            // "M" or "F"
            private string mSSN = "";
            private string mComments = "";
            /// <summary>
            /// Each date is paired with a Has flag because the DateTime itself cannot be null. When
            /// the flag is false the DateTime keeps its default value.
            /// </summary>
            private bool mHasHireDate;
            private DateTime mHireDate;
            private bool mHasTermDate;
            private DateTime mTermDate;
            private bool mHasAppDate;
            private DateTime mAppDate;
            private bool mHasDOB;
            private DateTime mDOB;
            private string mUser;

            private Employee.EStatus mStatus;
            private Employee.EClassification mClassification;
            private Employee.EEmpType mEmpType;
            private Employee.EPayrollType mPayrollType;
            private decimal mMaxHours;
            private bool mEligibleForRehire;
            private string mAccomodations;
            private float mRating;
            private string mDivision;
            private string mEmail;

            /// <summary>
            /// Shared with the caller, not copied. The third constructor also hands the template's
            /// list to the new member.
            /// </summary>
            private List<Field> mCustomFieldDefs;
            /// <summary>
            /// Starts empty because no constructor loads values from the database; entries arrive
            /// through Add or SetValue.
            /// </summary>
            private List<GroupMemCustomField> mCustomFields;

            /// <summary>
            /// Its columns decide both whether UpdateFromRow runs the email lookup and how many
            /// cells UpdateItems produces.
            /// </summary>
            private ListView mListView;

            private Color? mColor;      // null = no color

// License Manger Only fields...
            private LicenseManagerSys.EEmpStatus mLMStatus = (LicenseManagerSys.EEmpStatus)(-1);
            private DateTime? mLMDateAdded;
            private DateTime? mLMPSB50Date;
            private DateTime? mLMCheckReceived;
            private string mLMCheckNum;

//----------------------------------------------------------------

            public GroupMem(ConnMgr inConnMgr,
                            ListView inListView,
                            List<Field> inCustomFieldDefs)
                : base((PrimaryKey)null)
            {
                // Blank member without a row: no key, no UpdateFromRow and no cells until
                // UpdateItems is called. inCustomFieldDefs must not be null, because its Count
                // sizes the list.
                mConnMgr = inConnMgr;
                mListView = inListView;
                mCustomFieldDefs = inCustomFieldDefs;
                mCustomFields = new List<GroupMemCustomField>(mCustomFieldDefs.Count);
            }

            /// <summary>
            /// Normal load path. The ListView and definitions are wired first because UpdateFromRow
            /// reads mListView.Columns and ends by rendering.
            /// </summary>
            public GroupMem(ConnMgr inConnMgr,
                            DataRow inRow,
                            ListView inListView,
                            List<Field> inCustomFieldDefs)
                : base(inRow)
            {
                mConnMgr = inConnMgr;
                mListView = inListView;
                mCustomFieldDefs = inCustomFieldDefs;
                mCustomFields = new List<GroupMemCustomField>(mCustomFieldDefs.Count);

                UpdateFromRow(inRow);
            }

            /// <summary>
            /// Builds a member from a row using another member as a template. It reuses the
            /// template's definitions, custom-value list and ListView, so both members share one
            /// mCustomFields list and edits through either are seen by both.
            /// </summary>
            public GroupMem(ConnMgr inConnMgr,
                            DataRow inRow,
                            GroupMem inPhantomTemplate)
                : base(inRow)
            {
                mConnMgr = inConnMgr;

                mCustomFieldDefs = inPhantomTemplate.mCustomFieldDefs;
                mCustomFields = inPhantomTemplate.mCustomFields;
                mListView = inPhantomTemplate.mListView;

                UpdateFromRow(inRow);
                // Runs after UpdateFromRow, so the template's color replaces any Color value read
                // from the row.
                mColor = inPhantomTemplate.mColor;
            }
//----------------------------------------------------------------

            protected void UpdateFromRow(DataRow inRow)
            {
                // Reloads every cached value from a joined member row and re-renders. Column tags
                // are scanned first so the email lookup runs only when the ListView has an email
                // column. Employee columns are read only when EmployeeKey is present, while User,
                // Color and the LM columns are read for every row.
                GroupColumnHeaderData emailColumn = null;

                mDBFields = EDBFields.eNone;
                foreach (ColumnHeader col in mListView.Columns)
                {
                    if (col.Tag is GroupColumnHeaderData)
                    {
                        GroupColumnHeaderData data = (GroupColumnHeaderData)col.Tag;

                        // Example: columns tagged eLastName (4) and eSSN (128) give mDBFields =
                        // 132.
                        mDBFields |= data.mColumnField;
                        
                        // If several columns carry the email bit, the last one scanned supplies
                        // the group and its options.
                        if ((data.mColumnField & EDBFields.eEmailAddress) != 0)
                        {
                            emailColumn = data;
                        }
                    }
                }

                mGroupMemKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
                if (inRow.IsNull("EmployeeKey") == false)
                {
                    mEmployeeKey = new PrimaryKey(inRow, "EmployeeKey", PrimaryKey.EOwner.eUnknown);
                }

                if (mEmployeeKey != null)
                {
                    mEmployeeID = inRow["EmployeeID"] as string;
                    mFirstName = inRow["FirstName"] as string;
                    mLastName = inRow["LastName"] as string;
                    mMiddleName = inRow["MiddleName"] as string;
                    mGender = inRow["Gender"] as string;
                    // The raw SSN passes through SSNFilter.Format before it is cached, so both the
                    // SSN column and the export see the formatted text.
                    mSSN = SSNFilter.Format(inRow["SSN"] as string);
                    mComments = inRow["Comments"] as string;
                    mHasHireDate = !inRow.IsNull("HireDate");
                    if (mHasHireDate == true)
                    {
                        mHireDate = (DateTime)inRow["HireDate"];
                    }
                    mHasTermDate = !inRow.IsNull("TermDate");
                    if (mHasTermDate == true)
                    {
                        mTermDate = (DateTime)inRow["TermDate"];
                    }
                    mHasAppDate = !inRow.IsNull("AppDate");
                    if (mHasAppDate == true)
                    {
                        mAppDate = (DateTime)inRow["AppDate"];
                    }
                    mHasDOB = !inRow.IsNull("DOB");
                    if (mHasDOB == true)
                    {
                        mDOB = (DateTime)inRow["DOB"];
                    }
                    // These unboxing casts need exact column types: Status and Classification as
                    // Int64, EmployeeType as Int32 and Salary as Byte. Any other stored type
                    // throws InvalidCastException.
                    mStatus = (Employee.EStatus)(long)inRow["Status"];
                    mClassification = (Employee.EClassification)(long)inRow["Classification"];
                    mEmpType = (Employee.EEmpType)(int)inRow["EmployeeType"];
                    mPayrollType = (Employee.EPayrollType)(byte)inRow["Salary"];
                    // NULL MaxHours becomes 0, which UpdateItems shows as an empty cell because
                    // only values above 0 are printed.
                    mMaxHours = inRow.IsNull("MaxHours") ? 0 : (decimal)(long)inRow["MaxHours"];
                    mAccomodations = inRow["Accomodations"] as string;
                    // Rating must be stored as Single. The raw value is converted by
                    // Employee.ConvertRawRating before caching.
                    mRating = Employee.ConvertRawRating((float)inRow["Rating"]);
                    mDivision = inRow["DivPrefix"] as string;
                    // A NULL EligibleForRehire counts as eligible, unlike the false fallback
                    // passed to ExtractBool for non-null values.
                    if (inRow.IsNull("EligibleForRehire") == true)
                    {
                        mEligibleForRehire = true;
                    }
                    else
                    {
                        mEligibleForRehire = Query.ExtractBool(inRow, "EligibleForRehire", false);
                    }

                    // One extra query per member row, issued only when an email column was found
                    // above.
                    if (emailColumn != null)
                    {
                        EEmailOptions opt = emailColumn.mGroup.mEmailOptions;

                        string sql = "SELECT Address FROM emails WHERE FK_Employees=@FK_Employees";

                        // The switch needs the exact option value. eNone throws, so a group with
                        // an email column must have email options set.
                        switch (opt)
                        {
                            case EEmailOptions.eNone:
                                throw new Exception("Email column with no email options set!");
                            case EEmailOptions.eShowNewest:
                                sql += " ORDER BY PK_Modified ASC LIMIT 1";
                                break;
                            case EEmailOptions.eShowOldest:
                                sql += " ORDER BY PK_Modified DESC LIMIT 1";
                                break;
                            case EEmailOptions.eMatchDescr:
                                // LIKE lets the stored description contain % or _ wildcards that
                                // match many descriptions.
                                sql += " AND Descr LIKE @Descr";
                                break;
                            case EEmailOptions.eShowAll:
                                break;
                        }

                        Query q = new Query(mConnMgr, sql, "emails", false);
                        q.AddInputParameter("@FK_Employees", mEmployeeKey);
                        if (opt == EEmailOptions.eMatchDescr)
                        {
                            q.AddInputParameter("@Descr", emailColumn.mGroup.mEmailDescr);
                        }
                        DataTable emails = q.Run();
                        q.Close();

                        // With no address rows mEmail keeps its previous value, which is null on a
                        // fresh member, and UpdateItems shows it as empty.
                        if (emails.Rows.Count > 0)
                        {
                            StringBuilder e = new StringBuilder();
                            bool first = true;
                            foreach (DataRow row in emails.Rows)
                            {
                                if (first)
                                {
                                    first = false;
                                }
                                else
                                {
                                    e.Append("; ");
                                }
                                e.Append(row["Address"] as string);

                                // The newest and oldest options keep only the first address
                                // returned. Every other option joins all rows, so two addresses
                                // become "a; b".
                                if (opt == EEmailOptions.eShowNewest ||
                                    opt == EEmailOptions.eShowOldest)
                                {
                                    break;
                                }
                            }

                            mEmail = e.ToString();
                        }
                    }
                }
                // Read even when there is no employee, so every row passed in must carry a User
                // column.
                mUser = inRow["User"] as string;

                if(!inRow.IsNull("Color"))
                {
                    // Color is stored as a signed ARGB int, the same form AddGroupMem writes with
                    // ToArgb.
                    mColor = System.Drawing.Color.FromArgb((int)inRow["Color"]);
                }

                if (!inRow.IsNull("LMKey"))
                {
                    // LMKey and the LM values below are set only for non-null columns. Otherwise
                    // they keep their initial values: null, or -1 for the status.
                    LMKey = new PrimaryKey(inRow, "LMKey", PrimaryKey.EOwner.eUnknown);
                }
                if (!inRow.IsNull("LMStatus"))
                {
                    mLMStatus = (LicenseManagerSys.EEmpStatus)(byte)inRow["LMStatus"];
                }
                if (!inRow.IsNull("DateAdded"))
                {
                    mLMDateAdded = (DateTime)inRow["DateAdded"];
                }
                if (!inRow.IsNull("PSB50"))
                {
                    mLMPSB50Date = (DateTime)inRow["PSB50"];
                }
                if (!inRow.IsNull("CheckNumber"))
                {
                    mLMCheckNum = inRow["CheckNumber"] as string;
                }
                if (!inRow.IsNull("CheckReceived"))
                {
                    mLMCheckReceived = (DateTime)inRow["CheckReceived"];
                }

                // Rendering needs mListView, which every constructor that reaches this method sets
                // first.
                UpdateItems();
            }
            public EditGroupEntry EditGroupEntry { get; set; }
//----------------------------------------------------------------

// Convenience access...
            public PrimaryKey EmployeeKey 
            { 
                get { return mEmployeeKey; } 
            }
            public PrimaryKey GroupMemKey
            {
                get { return mGroupMemKey; }
            }
            public string EmployeeID
            {
                get { return mEmployeeID; }
            }
            public string FirstName
            {
                get { return mFirstName; }
            }
            public string LastName
            {
                get { return mLastName; }
            }
            public string MiddleName
            {
                get { return mMiddleName; }
            }
            public string Gender
            {
                get { return mGender; }
            }
            public string SSN
            {
                get { return mSSN; }
            }
            public string Comments
            {
                get { return mComments; }
            }
            public bool HasHireDate
            {
                get { return mHasHireDate; }
            }
            public DateTime HireDate
            {
                get { return mHireDate; }
            }
            public bool HasTermDate
            {
                get { return mHasTermDate; }
            }
            public DateTime TermDate
            {
                get { return mTermDate; }
            }
            public bool HasAppDate
            {
                get { return mHasAppDate; }
            }
            public DateTime AppDate
            {
                get { return mAppDate; }
            }
            public bool HasDOB
            {
                get { return mHasDOB; }
            }
            public DateTime DOB
            {
                get { return mDOB; }
            }
            public string User
            {
                get { return mUser; }
            }
            public Employee.EStatus Status
            {
                get { return mStatus; }
            }
            public Employee.EClassification Classification
            {
                get { return mClassification; }
            }
            public Employee.EEmpType EmpType
            {
                get { return mEmpType; }
            }
            public Employee.EPayrollType PayrollType
            {
                get { return mPayrollType; }
            }
            public decimal MaxHours
            {
                get { return mMaxHours; }
            }
            public bool EligibleForRehire
            {
                get { return mEligibleForRehire; }
            }
            public string Accomodations
            {
                get { return mAccomodations; }
            }
            public float Rating
            {
                get { return mRating; }
            }
            public string Division
            {
                get { return mDivision; }
            }
            public string Email
            {
                get { return mEmail; }
            }

            /// <summary>
            /// Filled only from a non-null LMKey column. Unlike the other LM values it can be set
            /// from outside.
            /// </summary>
            public PrimaryKey LMKey { get; set; }
            /// <summary>
            /// mLMStatus starts at -1, which stands for "no status" because the enum field cannot
            /// be null. That value is shown as an empty string, and every other value goes through
            /// LicenseManagerSys.Status.
            /// </summary>
            public string LMStatus
            {
                get 
                {
                    if (mLMStatus == (LicenseManagerSys.EEmpStatus)(-1))
                    {
                        return "";
                    }
                    return LicenseManagerSys.Status(mLMStatus);
                }
            }
            public DateTime? LMDate
            {
                get { return mLMDateAdded; }
            }
            public DateTime? LMCheckReceived
            {
                get { return mLMCheckReceived; }
            }
            public string LMCheckNum
            {
                get { return mLMCheckNum; }
            }
            public DateTime? LMPSB50Date
            {
                get { return mLMPSB50Date; }
            }
            /// <summary>
            /// Stores the color without touching BackColor, so the row looks unchanged until
            /// UpdateItems or the public SetColor runs.
            /// </summary>
            protected void SetColor(int inARGB)
            {
                mColor = System.Drawing.Color.FromArgb(inARGB);
            }
            public Color? Color
            {
                get { return mColor; }
            }
            /// <summary>
            /// Does nothing when the color is unchanged; otherwise it stores the color and paints
            /// the row, with null painted as White. Equality is System.Drawing.Color equality,
            /// which also compares the name, so Color.Red and FromArgb(255, 255, 0, 0) count as a
            /// change.
            /// </summary>
            public void SetColor(Color? value)
            {
                bool nochg = false;
                if (mColor == null && value == null)
                {
                    nochg = true;
                }
                else if (mColor != null && value != null)
                {
                    nochg = (Color)mColor == (Color)value;
                }
                if (nochg)
                {
                    // Nothing changed.
                    return;
                }

                mColor = value;
                BackColor = (mColor == null) ? System.Drawing.Color.White : (Color)mColor;
            }
            public List<GroupMemCustomField> CustomFields
            {
                get { return mCustomFields; }
            }

//----------------------------------------------------------------

            public override void UpdateItems()
            {
                // Builds one text per ListView column, in column order, hands the array to
                // SetItems and then paints BackColor. Every column Tag must be either
                // GroupColumnHeaderData or a Field, because anything else fails the Field cast or
                // its Key access.
                int subItemIndex = 0;

                // Setup main PK display item.
                string[] text = new string[mListView.Columns.Count];

                // subItemIndex advances once per column, so text[i] always belongs to column i
                // even when that column shows nothing.
                foreach (ColumnHeader col in mListView.Columns)
                {
                    string textItem = "";

                    if(col.Tag is GroupColumnHeaderData)
                    {
                        EDBFields dbField = ((GroupColumnHeaderData)col.Tag).mColumnField;

                        #region DB field display...
                        // The flag is compared with ==, so each column must carry exactly one
                        // EDBFields bit. A combined value falls through every branch and leaves
                        // the cell empty.
                        if (dbField == EDBFields.eEmployeeID)
                        {
                            textItem = mEmployeeID;
                        }
                        else if (dbField == EDBFields.eNameLF)
                        {
                            textItem = mLastName + ", " + mFirstName;
                        }
                        else if (dbField == EDBFields.eNameFL)
                        {
                            textItem = mFirstName + " " + mLastName;
                        }
                        else if (dbField == EDBFields.eLastName)
                        {
                            textItem = mLastName;
                        }
                        else if (dbField == EDBFields.eFirstName)
                        {
                            textItem = mFirstName;
                        }
                        else if (dbField == EDBFields.eMiddleName)
                        {
                            textItem = mMiddleName;
                        }
                        else if (dbField == EDBFields.eGender)
                        {
                            textItem = mGender;
                        }
                        else if (dbField == EDBFields.eSSN)
                        {
                            textItem = mSSN;
                        }
                        else if (dbField == EDBFields.eDOB)
                        {
                            textItem = mHasDOB ? mDOB.ToShortDateString() : "";
                        }
                        else if (dbField == EDBFields.eHireDate)
                        {
                            textItem = mHasHireDate ? mHireDate.ToShortDateString() : "";
                        }
                        else if (dbField == EDBFields.eTermDate)
                        {
                            textItem = mHasTermDate ? mTermDate.ToShortDateString() : "";
                        }
                        else if (dbField == EDBFields.eComments)
                        {
                            textItem = mComments == null ? "" : mComments;
                        }
                        else if (dbField == EDBFields.eUser)
                        {
                            textItem = mUser;
                        }
                        else if (dbField == EDBFields.eAge)
                        {
                            // Age is the year difference, less one if this year's birthday has not
                            // arrived yet. Example: born in June and viewed in May thirty calendar
                            // years later gives 30 - 1 = 29, while viewing on the birth month and
                            // day gives 30. A missing DOB shows "?".
                            string age = "?";
                            if (HasDOB == true)
                            {
                                int years = DateTime.Now.Year - mDOB.Year;

                                if (DateTime.Now.Month < mDOB.Month ||
                                    (DateTime.Now.Month == mDOB.Month &&
                                     DateTime.Now.Day < mDOB.Day))
                                {
                                    years--;
                                }
                                age = years.ToString();
                            }
                            textItem = age;
                        }
                        else if (dbField == EDBFields.eAppDate)
                        {
                            textItem = mHasAppDate ? mAppDate.ToShortDateString() : "";
                        }
                        else if (dbField == EDBFields.eStatus)
                        {
                            // Status text depends on the classification as well as on the raw
                            // status.
                            textItem = Employee.Status(mClassification, mStatus);
                        }
                        else if (dbField == EDBFields.eClassification)
                        {
                            textItem = Employee.Classification(mClassification);
                        }
                        else if (dbField == EDBFields.eType)
                        {
                            textItem = Employee.EmployeeType(mEmpType);
                        }
                        else if (dbField == EDBFields.eSalary)
                        {
                            textItem = Employee.PayrollType(mPayrollType);
                        }
                        else if (dbField == EDBFields.eMaxHours)
                        {
                            textItem = mMaxHours > 0 ? mMaxHours.ToString() : "";
                        }
                        else if (dbField == EDBFields.eEligibleRehire)
                        {
                            // Rehire eligibility is shown only for inactive employees and for
                            // applicants. Active employees and other classifications get an empty
                            // cell.
                            if (mClassification == Employee.EClassification.eEmployee &&
                                mStatus == Employee.EStatus.eInactive)
                            {
                                textItem = mEligibleForRehire ? "Yes" : "No";
                            }
                            else if (mClassification == Employee.EClassification.eApplicant)
                            {
                                textItem = mEligibleForRehire ? "Yes" : "No";
                            }
                            else
                            {
                                textItem = "";
                            }
                        }
                        else if (dbField == EDBFields.eAccomodations)
                        {
                            textItem = mAccomodations == null ? "" : mAccomodations;
                        }
                        else if (dbField == EDBFields.eRating)
                        {
                            textItem = mRating.ToString();
                        }
                        else if (dbField == EDBFields.eDivision)
                        {
                            textItem = mDivision == null ? "" : mDivision;
                        }
                        else if (dbField == EDBFields.eEmailAddress)
                        {
                            textItem = mEmail == null ? "" : mEmail;
                        }
                        else if (dbField == EDBFields.eLMStatus)
                        {
                            textItem = LMStatus == null ? "" : LMStatus;
                        }
                        else if (dbField == EDBFields.eLMDate)
                        {
                            textItem = mLMDateAdded == null ? "" : ((DateTime)mLMDateAdded).ToShortDateString();
                        }
                        else if (dbField == EDBFields.eLMCheckDate)
                        {
                            textItem = mLMCheckReceived == null ? "" : ((DateTime)mLMCheckReceived).ToShortDateString();
                        }
                        else if (dbField == EDBFields.eLMCheckNum)
                        {
                            textItem = mLMCheckNum == null ? "" : mLMCheckNum;
                        }
                        else if (dbField == EDBFields.eLMPSB50)
                        {
                            textItem = mLMPSB50Date == null ? "" : ((DateTime)mLMPSB50Date).ToShortDateString();
                        }
                        #endregion
                    }
                    else
                    {
                        #region Custom field display...
                        // Get custom field value.
                        Field custFieldDef = (Field)col.Tag;
                        // The scan does not stop at a live match, so a later entry for the same
                        // definition overwrites the text. A deleted entry ends the scan and leaves
                        // whatever text is already set, which is empty if it was the first match.
                        foreach (GroupMemCustomField custFieldVal in mCustomFields)
                        {
                            if (custFieldVal.FieldDefKey == custFieldDef.Key)
                            {
                                if (custFieldVal.Deleted == true)
                                {
                                    break;
                                }

                                // TextValue is the fallback for eText and for any type the switch
                                // below does not list.
                                textItem = custFieldVal.TextValue;      // Default

                                switch (custFieldDef.Type)
                                {
                                    case EFieldType.eText:
                                        break;
                                    case EFieldType.eBoolean:
                                        if (custFieldVal.BoolValue == null)
                                        {
                                            textItem = "";
                                        }
                                        else
                                        {
                                            textItem = (bool)custFieldVal.BoolValue ? "Yes" : "No";
                                        }
                                        break;
                                    case EFieldType.eDate:
                                        // A date shows even if it was never set, as the date of
                                        // DateTime's default value, because DateTimeValue is not
                                        // nullable.
                                        textItem = custFieldVal.DateTimeValue.ToShortDateString();
                                        break;
                                    case EFieldType.eDateTime:
                                        textItem = custFieldVal.DateTimeValue.ToShortDateString() + " " + custFieldVal.DateTimeValue.ToString("HH:mm");
                                        break;
                                    case EFieldType.eEnum:
                                        textItem = custFieldVal.EnumTextValue;
                                        break;
                                }
                            }
                        }
                        #endregion
                    }

                    // Store back in display items.
                    text[subItemIndex++] = textItem;
                }

                // SetItems replaces all cells at once, and the array length equals the column
                // count.
                SetItems(text);

                // White stands for "no color", the same convention SetColor and the ListView form
                // of CreateGroup use.
                if (mColor == null)
                {
                    BackColor = System.Drawing.Color.White;
                }
                else
                {
                    BackColor = (Color)mColor;
                }
            }

//----------------------------------------------------------------

            public void Add(GroupMemCustomField inField, bool inForceAdd)
            {
                // Adds a custom value and updates only its cell instead of rebuilding the row.
                // Without inForceAdd, an existing entry with the same Key is removed first; this
                // is the value row's key, not its definition key. The loop breaks right after
                // Remove, so the list is not enumerated after it changes.
                if (mCustomFields == null)
                {
                    mCustomFields = new List<GroupMemCustomField>();
                }

                // Remove old instances.
                if (inForceAdd == false)
                {
                    foreach (GroupMemCustomField field in mCustomFields)
                    {
                        if (field.Key == inField.Key)
                        {
                            mCustomFields.Remove(field);
                            break;
                        }
                    }
                }
                mCustomFields.Add(inField);

                // Update display.
                int subItemIndex = -1;
                // subItemIndex counts every column, DB columns included, so it indexes SubItems by
                // column position. Only the first column whose Field key matches is updated.
                foreach (ColumnHeader col in mListView.Columns)
                {
                    subItemIndex++;
                    if (!(col.Tag is Field))
                    {
                        continue;
                    }
                    Field fieldDef = (Field)col.Tag;

                    if (inField.FieldDefKey == fieldDef.Key)
                    {
                        // Got a match.
                        string text = "";
                        switch (fieldDef.Type)
                        {
                            case EFieldType.eText:
                                text = inField.TextValue;
                                break;
                            case EFieldType.eBoolean:
                                if (inField.BoolValue != null)
                                {
                                    // In this path boolean cells use the localized Yes/No, and
                                    // types without a case fall back to TextValue.
                                    text = (bool)inField.BoolValue ? GroupsLocalization.s_Yes : GroupsLocalization.s_No;
                                }
                                break;
                            case EFieldType.eDate:
                                text = inField.DateTimeValue.ToShortDateString();
                                break;
                            case EFieldType.eDateTime:
                                text = inField.DateTimeValue.ToShortDateString() + " " + inField.DateTimeValue.ToString("HH:mm");
                                break;
                            case EFieldType.eEnum:
                                text = inField.EnumTextValue;
                                break;
                            default:
                                text = inField.TextValue;
                                break;
                        }
                        SubItems[subItemIndex].Text = text;
                        break;
                    }
                }
            }

            /// <summary>
            /// Linear search by definition key. It returns the first entry, including one marked
            /// Deleted, or null when the list is null or has no match.
            /// </summary>
            public GroupMemCustomField GetCustomField(Field inFieldDef)
            {
                if (mCustomFields == null)
                {
                    return null;
                }

                foreach (GroupMemCustomField field in mCustomFields)
                {
                    if (field.FieldDefKey == inFieldDef.Key)
                    {
                        return field;
                    }
                }

                return null;
            }

            /// <summary>
            /// Falls back to the definition's DefText when the member has no entry for that
            /// definition.
            /// </summary>
            public string TextValue(Field inFieldDef)
            {
                GroupMemCustomField field = GetCustomField(inFieldDef);
                if (field == null)
                {
                    return inFieldDef.DefText;
                }

                return field.TextValue;
            }
            /// <summary>
            /// Resolves an enum value to its display text through the definition's Values. No entry
            /// gives DefText. Missing Values, no stored key, or a key not among the Values give an
            /// empty string.
            /// </summary>
            public string TextKeyValue(Field inFieldDef)
            {
                GroupMemCustomField field = GetCustomField(inFieldDef);
                if (field == null)
                {
                    return inFieldDef.DefText;
                }
                if (inFieldDef.Values == null || field.KeyValue == null)
                {
                    return "";
                }

                foreach(PKListItem item in inFieldDef.Values)
                {
                    if(item.Key == field.KeyValue)
                    {
                        return item.Text;
                    }
                }

                return "";
            }
            /// <summary>
            /// True whenever any entry exists for the definition, whichever value column that entry
            /// actually holds.
            /// </summary>
            public bool HasDateTimeValue(Field inFieldDef)
            {
                return GetCustomField(inFieldDef) != null;
            }
            /// <summary>
            /// DateTime.MaxValue is returned when the member has no entry, so a missing date
            /// compares later than any stored date.
            /// </summary>
            public DateTime DateTimeValue(Field inFieldDef)
            {
                GroupMemCustomField field = GetCustomField(inFieldDef);
                if (field == null)
                {
                    return DateTime.MaxValue;
                }
                return field.DateTimeValue;
            }
            /// <summary>
            /// Returns null both when no entry exists and when the entry's boolean is unset.
            /// </summary>
            public bool? BoolValue(Field inFieldDef)
            {
                GroupMemCustomField field = GetCustomField(inFieldDef);
                if (field == null)
                {
                    return null;
                }
                return field.BoolValue;
            }
            public PrimaryKey KeyValue(Field inFieldDef)
            {
                GroupMemCustomField field = GetCustomField(inFieldDef);
                if (field == null)
                {
                    return null;
                }
                return field.KeyValue;
            }

//----------------------------------------------------------------

            public void SetValue(Field inFieldDef, string inValue)
            {
                // Creates the entry on first use, assigns the value, and re-renders only if the
                // entry reports Changed. Example: a new entry given a null string compares equal
                // to its null starting text, so it joins the list but Changed stays false and
                // nothing redraws. Once Changed is true it stays true, so later identical
                // assignments still redraw.
                GroupMemCustomField field = GetCustomField(inFieldDef);

                if (field == null)
                {
                    field = new GroupMemCustomField(inFieldDef);
                    // Needs a non-null mCustomFields; unlike Add, this path does not create the
                    // list.
                    mCustomFields.Add(field);
                }
                field.TextValue = inValue;

                if (field.Changed)
                {
                    UpdateItems();
                }
            }
            /// <summary>
            /// Same create-assign-redraw pattern for the boolean column, where null is a valid
            /// "unset" value.
            /// </summary>
            public void SetValue(Field inFieldDef, bool? inValue)
            {
                GroupMemCustomField field = GetCustomField(inFieldDef);

                if (field == null)
                {
                    field = new GroupMemCustomField(inFieldDef);
                    mCustomFields.Add(field);
                }
                field.BoolValue = inValue;

                if (field.Changed)
                {
                    UpdateItems();
                }
            }
            public void SetValue(Field inFieldDef, DateTime inValue)
            {
                GroupMemCustomField field = GetCustomField(inFieldDef);

                if (field == null)
                {
                    field = new GroupMemCustomField(inFieldDef);
                    mCustomFields.Add(field);
                }
                field.DateTimeValue = inValue;

                if (field.Changed)
                {
                    UpdateItems();
                }
            }
            public void SetValue(Field inFieldDef, PrimaryKey inValue)
            {
                GroupMemCustomField field = GetCustomField(inFieldDef);

                if (field == null)
                {
                    field = new GroupMemCustomField(inFieldDef);
                    mCustomFields.Add(field);
                }
                field.KeyValue = inValue;

                if (field.Changed)
                {
                    UpdateItems();
                }
            }
            /// <summary>
            /// Marks the entry Deleted rather than removing it, so GetCustomField and the value
            /// accessors still find it while UpdateItems shows an empty cell. Deleting an entry
            /// that is already deleted sets Changed to false and skips the redraw.
            /// </summary>
            public void RemoveValue(Field inFieldDef)
            {
                GroupMemCustomField field = GetCustomField(inFieldDef);

                if (field == null)
                {
                    return;
                }

                field.Deleted = true;

                if (field.Changed)
                {
                    UpdateItems();
                }
            }

        }
        #endregion

        #region GroupMemCustomField...
        /// <summary>
        /// One member's value for one custom field definition. A single row holds text, date-time,
        /// boolean and key columns, and the definition's Type chooses which one counts. New,
        /// Changed and Deleted track what needs saving. Value setters raise Changed only on a real
        /// difference, Deleted sets it to whether the flag flipped, and assigning Key clears both
        /// New and Changed.
        /// </summary>
        public class GroupMemCustomField
        {
            private PrimaryKey mKey;
            private bool mNew;
            private bool mChanged;
            private bool mDeleted;
            private bool mReadOnly;

            private PrimaryKey mFieldDefKey;
            /// <summary>
            /// Resolved definition used by EnumTextValue and the parameterless ToString. The row
            /// constructor leaves it null when no definition in the list has a matching key, so
            /// those members need the definition to be found.
            /// </summary>
            private Field mFieldDef;

            private string mTextValue;
            private DateTime mDateTimeValue;
            private bool? mBoolValue;
            private PrimaryKey mKeyValue;

            //----------------------------------------------------------------

            public GroupMemCustomField(List<Field> inCustomFieldDefs, DataRow inRow)
            {
                // Loads an existing value row. A NULL DateTimeValue leaves DateTime's default,
                // NULL BoolValue and KeyValue stay null, and the definition is matched by key
                // against the supplied list.
                mKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
                mFieldDefKey = new PrimaryKey(inRow, "FK_EmpGroupFields", PrimaryKey.EOwner.eUnknown);
                mTextValue = inRow["TextValue"] as string;
                if (inRow.IsNull("DateTimeValue") == false)
                {
                    mDateTimeValue = (DateTime)inRow["DateTimeValue"];
                }
                if (inRow.IsNull("BoolValue") == false)
                {
                    mBoolValue = Query.ExtractBool(inRow, "BoolValue", false);
                }
                if (inRow.IsNull("KeyValue") == false)
                {
                    mKeyValue = new PrimaryKey(inRow, "KeyValue", PrimaryKey.EOwner.eUnknown);
                }

                foreach (Field field in inCustomFieldDefs)
                {
                    if (field.Key == mFieldDefKey)
                    {
                        mFieldDef = field;
                        break;
                    }
                }

                mNew = false;
                mChanged = false;
            }

            /// <summary>
            /// Starts a value for a definition that has no database row yet, with a null Key and
            /// New set. Value columns start empty: null text and key, unset boolean and the default
            /// date.
            /// </summary>
            public GroupMemCustomField(Field inFieldDef)
            {
                mFieldDefKey = inFieldDef.Key;
                mFieldDef = inFieldDef;
                mKey = null;
                mNew = true;
                mChanged = false;
            }

            //----------------------------------------------------------------

            public bool New
            {
                get { return mNew; }
            }
            public bool Changed
            {
                get { return mChanged; }
                set { mChanged = value; }
            }
            public bool Deleted
            {
                get { return mDeleted; }
                set 
                { 
                    // Changed becomes exactly whether the flag flipped, replacing any earlier
                    // Changed state. False to true gives true, but true to true gives false.
                    mChanged = mDeleted != value;
                    mDeleted = value; 
                }
            }
            public bool ReadOnly
            {
                get { return mReadOnly; }
                set { mReadOnly = value; }
            }

            /// <summary>
            /// Assigning a key marks the entry as neither new nor changed.
            /// </summary>
            public PrimaryKey Key
            {
                get { return mKey; }
                set
                {
                    mKey = value;
                    mNew = false;
                    mChanged = false;
                }
            }
            public Field FieldDef
            {
                get { return mFieldDef; }
            }
            public PrimaryKey FieldDefKey
            {
                get { return mFieldDefKey; }
            }
            public string TextValue
            {
                get { return mTextValue; }
                set 
                {
                    // string.Compare treats two nulls as equal and null as different from an empty
                    // string, so setting "" on a null value counts as a change.
                    if (string.Compare(mTextValue, value) == 0)
                    {
                        // No change
                        return;
                    }

                    mTextValue = value;
                    Changed = true;
                }
            }
            public DateTime DateTimeValue
            {
                get { return mDateTimeValue; }
                set
                {
                    // DateTime.CompareTo looks at ticks only, so values that differ only in Kind
                    // count as equal and leave Changed alone.
                    if (mDateTimeValue.CompareTo(value) == 0)
                    {
                        // No change
                        return;
                    }

                    mDateTimeValue = value;
                    Changed = true;
                }
            }
            public bool? BoolValue
            {
                get { return mBoolValue; }
                set
                {
                    // Lifted nullable comparison: null to null is no change, while null to false
                    // is a change.
                    if (mBoolValue == value)
                    {
                        // No change
                        return;
                    }

                    mBoolValue = value;
                    Changed = true;
                }
            }
            public PrimaryKey KeyValue
            {
                get { return mKeyValue; }
                set
                {
                    if (mKeyValue == value)
                    {
                        // No change.
                        return;
                    }

                    mKeyValue = value;
                    // Writes mChanged directly rather than through Changed; the effect is the
                    // same.
                    mChanged = true;
                }
            }
            /// <summary>
            /// Looks the stored key up in the definition's enum Values. It returns empty text when
            /// there are no Values, no key or no match.
            /// </summary>
            public string EnumTextValue
            {
                get
                {
                    if (mFieldDef.Values == null || KeyValue == null)
                    {
                        return "";
                    }

                    foreach (PKListItem item in mFieldDef.Values)
                    {
                        if (item.Key == KeyValue)
                        {
                            return item.Text;
                        }
                    }

                    return "";
                }
            }


            //----------------------------------------------------------------
            public string ToString(Field inField)
            {
                return ToString(inField.Type);
            }
            /// <summary>
            /// Text form chosen by the given type rather than by the stored definition.
            /// "&lt;unknown&gt;" survives only for an eEnum whose key matches none of the Values,
            /// and types without a case fall back to the text value. Date-time text uses 24-hour
            /// HH:mm.
            /// </summary>
            public string ToString(EFieldType inType)
            {
                string text = "<unknown>";
                switch (inType)
                {
                    case EFieldType.eBoolean:
                        if (mBoolValue == null)
                        {
                            text = "";
                        }
                        else
                        {
                            text = (bool)mBoolValue ? GroupsLocalization.s_Yes : GroupsLocalization.s_No;
                        }
                        break;
                    case EFieldType.eDate:
                        text = mDateTimeValue.ToShortDateString();
                        break;
                    case EFieldType.eDateTime:
                        text = mDateTimeValue.ToShortDateString() + " " + mDateTimeValue.ToString("HH:mm");
                        break;
                    case EFieldType.eText:
                        text = mTextValue;
                        break;
                    case EFieldType.eEnum:
                        if (mFieldDef.Values == null || KeyValue == null)
                        {
                            text = "";
                        }
                        else
                        {
                            foreach (PKListItem item in mFieldDef.Values)
                            {
                                if (item.Key == KeyValue)
                                {
                                    text = item.Text;
                                    break;
                                }
                            }
                        }
                        break;
                    default:
                        text = mTextValue;
                        break;
                }
                return text;
            }

            /// <summary>
            /// Uses the resolved definition's type, so it needs mFieldDef to be set.
            /// </summary>
            public override string ToString()
            {
                return ToString(mFieldDef.Type);
            }
        }
        #endregion

        #region EOptions...
        /// <summary>
        /// Group option bits. Groups created by DoCreateGroup start with none set, and
        /// DuplicateGroup copies the source value.
        /// </summary>
        [Flags]
        public enum EOptions
        {
            eNone = 0,
            eReportOnVerify = 0x01,
            eHoldVerify = 0x02,
            eArchiveOnRemove = 0x04,
            eAppManager = 0x08,
            eCSIntegration = 0x10,
            eAcaIntegration = 0x20,
        }
        #endregion

        #region EPermFlags...
        // Note:  If you add any additional permissions here you must be sure
        // to update the group list screen as well to add the new column values.
        [Flags]
        public enum EPermFlags
        {
            eNone               = 0x00,
            eView               = 0x01,
            eAddToGroup         = 0x02,
            eRemoveFromGroup    = 0x04,
            eChangePerms        = 0x08,
            eDeleteGroup        = 0x10,
            eEditCustomFields   = 0x20,
            /// <summary>
            /// -1 sets every bit, so any permission test against it succeeds. OR-ing it into a mask
            /// yields full control whatever else is set.
            /// </summary>
            eFullControl        = -1,
        }

        /// <summary>
        /// Pairs a group key with the mask CachePerms computed, so later lookups through the list
        /// overload of GetPerms need no query.
        /// </summary>
        public class PermCache
        {
            public EPermFlags Perms { get; set; }
            public PrimaryKey GroupKey { get; set; }
        }
        #endregion

        #region EGroupEvents...

        public enum EGroupEvents
        {
            eNone,
            eBulkEntered
        }
        #endregion

        #region EFieldType...

        /// <summary>
        /// Values are implicit, from eText = 0 through eDocument = 14. CreateCustomField stores
        /// them as int and readers cast back, so reordering or inserting members changes the
        /// meaning of saved rows.
        /// </summary>
        public enum EFieldType
        {
            eText,
            eBoolean,
            eDate,
            eDateTime,
            eAuthorization,
            eLicense,
            eSkill,
            eTest,
            eReceivable,
            eEnum,
            eGroup,
            eClassType,
            eCriteria,
            eChecklist,
            eDocument
        }
        #endregion

        #region SFieldMap...
        /// <summary>
        /// One old-key to new-key pair used when copying members between groups. For enum fields,
        /// EnumMap holds the same kind of pairs for the enum value keys.
        /// </summary>
        public class SFieldMap
        {
            public PrimaryKey mOrigField { get; set; }
            public PrimaryKey mNewField { get; set; }
            public List<SFieldMap> EnumMap { get; set; }
        }
#endregion
        #endregion

        #region Methods...

        /// <summary>
        /// Returns the localized label for a field type. eDocument has no case and, like any
        /// unlisted value, gets "&lt;unknown&gt;".
        /// </summary>
        public static string FieldType(EFieldType inType)
        {
            switch (inType)
            {
                case EFieldType.eBoolean:
                    return GroupsLocalization.s_YesNo;
                case EFieldType.eDate:
                    return GroupsLocalization.s_Date;
                case EFieldType.eDateTime:
                    return GroupsLocalization.s_DateTime;
                case EFieldType.eText:
                    return GroupsLocalization.s_Text;
                case EFieldType.eAuthorization:
                    return GroupsLocalization.s_Auth;
                case EFieldType.eLicense:
                    return GroupsLocalization.s_License;
                case EFieldType.eSkill:
                    return GroupsLocalization.s_Skill;
                case EFieldType.eTest:
                    return GroupsLocalization.s_Test;
                case EFieldType.eReceivable:
                    return GroupsLocalization.s_Receiveable;
                case EFieldType.eEnum:
                    return GroupsLocalization.s_Enum;
                case EFieldType.eGroup:
                    return GroupsLocalization.s_Group;
                case EFieldType.eClassType:
                    return GroupsLocalization.s_Class;
                case EFieldType.eCriteria:
                    return GroupsLocalization.s_Criteria;
                case EFieldType.eChecklist:
                    return GroupsLocalization.s_Checklist;
            }

            return "<unknown>";       // Points out bug (when displayed) in code rather than just plugging it in as something else...
        }

        /// <summary>
        /// Prints address labels for a group. It loads every member joined to its employee and
        /// address rows, optionally narrows them to the selected members, and adds blank rows for
        /// label positions the user wants to skip. The table then goes to the EmpAddressLabels
        /// report. Because of the inner joins, members without an employee or address get no label,
        /// and one with several addresses gets several.
        /// </summary>
        public static void PrintAddressLabels(ConnMgr inConnMgr,
                                              PrimaryKey inGroupKey,
                                              List<GroupMem> inSelectedItems)
        {
            string sql = "SELECT empgroupmems.PK_Index AS MemKey, addresses.*, employees.FirstName, employees.LastName"
                    + " FROM empgroupmems"
                    + " INNER JOIN employees ON empgroupmems.FK_Employees=employees.PK_Index"
                    + " INNER JOIN addresses ON addresses.FK_Employees=empgroupmems.FK_Employees"
                    + " WHERE empgroupmems.FK_Groups=@FK_Groups";

            Query q = new Query(inConnMgr, sql, "empgroupmems", false);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            DataTable t = q.Run();
            q.Close();
            // No joined rows means nothing to print, so the user is told and nothing else runs.
            if (t.Rows.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(GroupsLocalization.s_GroupNoAddrs);
                return;
            }

            // The dialog is told whether a selection exists, so it can offer printing only the
            // selected members.
            LabelSkipCount censusRow = new LabelSkipCount((inSelectedItems != null && inSelectedItems.Count > 0));
            if (censusRow.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }
            if (censusRow.PrintSelection == true)
            {
                // Clone copies the schema only. Matching rows are copied into it column by column,
                // in the order of inSelectedItems, and the break keeps one address row per
                // selected member.
                DataTable selectedRowsDT = t.Clone();

                // Grab selected rows from the current result set...
                foreach(GroupMem mem in inSelectedItems)
                {
                    foreach(DataRow row in t.Rows)
                    {
                        // Compares the member key with the MemKey alias, which must hold an Int64
                        // for the unboxing cast.
                        if (mem.Key == (long)row["MemKey"])
                        {
                            DataRow newRow = selectedRowsDT.NewRow();
                            foreach(DataColumn col in t.Columns)
                            {
                                newRow[col.ColumnName] = row[col];
                            }
                            selectedRowsDT.Rows.Add(newRow);
                            break;
                        }
                    }
                }
                t = selectedRowsDT;
            }

            // Add any census rows requested by the user for label skipping.
            for (int i = 0; i < censusRow.Count; i++)
            {
                // Each blank row goes to index 0, so Count blanks lead the table and the first
                // real label follows them.
                DataRow row = t.NewRow();
                t.Rows.InsertAt(row, 0);
            }

            ReportProxy r = new ReportProxy("HQ.Reports.EmpAddressLabels", t, inConnMgr);
            Printer p = Printer.GetPrinter("EmployeeAddressLabels", GroupsLocalization.s_PrinterAddrLabels);
            // If no printer comes back, the print ends without output.
            if (p == null)
            {
                return;
            }
            p = p.PrepareToPrint("EmployeeAddressLabels", GroupsLocalization.s_PrinterAddrLabelsTitle, GroupsLocalization.s_PrinterAddrLabelsTitle);
            p.SetupReport(r);
            r.PrintToPrinter(1, true, 1, 999);
            // The report is closed and disposed once printing has been requested.
            r.Close();
            r.Dispose();
        }

//----------------------------------------------------------------

        public static EPermFlags GetPerms(ConnMgr inConnMgr,
            PrimaryKey inGroupKey)
        {
            // Computes the current user's permission mask for one group by OR-ing PermFlags from
            // every empgroupperms row that applies. A row applies when its user is null or the
            // current user, its division is null or the current division, and its FK_GroupPerm is
            // null or names a group containing this user's linked employee. Example: a null-user
            // row with eView (1) plus a row for this user with eAddToGroup (2) gives 3.
            EPermFlags perms = EPermFlags.eNone;

            // Select perms for this collection entirely.
            string sql = "SELECT empgroupperms.PermFlags, empgroupperms.FK_Users AS UserKey, empgroupperms.FK_Divisions AS DivKey, empgroupperms.FK_GroupPerm,"
                            + "(SELECT COUNT(*) FROM empgroupmems"
                            + " WHERE empgroupmems.FK_Groups=empgroupperms.FK_GroupPerm AND empgroupmems.FK_Employees=@FK_Employees) AS IsInGroup"
                            + " FROM empgroupperms WHERE FK_Groups=@FK_Groups";
            Query q = new Query(inConnMgr, sql, "empgroupperms", false);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            // The subquery counts the linked employee's memberships in the row's FK_GroupPerm
            // group, so IsInGroup is nonzero only when that employee belongs to it.
            q.AddInputParameter("@FK_Employees", inConnMgr.GetLinkedEmployeeKeyForUser());

            DataTable t = q.Run();
            q.Close();

            PrimaryKey userKey = inConnMgr.UserKey;
            PrimaryKey divKey = inConnMgr.GetDivision();
            foreach (DataRow r in t.Rows)
            {
                // Both keys are unboxed as Int64, so FK_Users and FK_Divisions must be stored as
                // 64-bit values.
                if (r.IsNull("UserKey") || userKey == (long)r["UserKey"])
                {
                    if (r.IsNull("DivKey") || divKey == (long)r["DivKey"])
                    {
                        if (r.IsNull("FK_GroupPerm") || Query.ExtractBool(r, "IsInGroup", false))
                        {
                            // PermFlags is unboxed as Int32; a stored -1 brings in eFullControl.
                            EPermFlags p = (EPermFlags)(int)r["PermFlags"];
                            perms |= p;
                        }
                    }
                }
            }

            return perms;
        }

        /// <summary>
        /// Reads a mask from a list built by CachePerms. The first entry with the same group key
        /// wins, and a group not in the list gets eNone.
        /// </summary>
        public static EPermFlags GetPerms(List<PermCache> inPerms, PrimaryKey inGroupKey)
        {
            foreach (PermCache cache in inPerms)
            {
                if (cache.GroupKey == inGroupKey)
                {
                    return cache.Perms;
                }
            }
            return EPermFlags.eNone;
        }

        /// <summary>
        /// Loads permissions for many groups with one query and returns one PermCache per input
        /// key, in input order with duplicates kept. The user and division rules match GetPerms,
        /// but FK_GroupPerm is neither selected nor tested here. A row tied to a membership group
        /// therefore applies to every user it matches.
        /// </summary>
        public static List<PermCache> CachePerms(ConnMgr inConnMgr, List<PrimaryKey> inGroupKeys)
        {
            // Select perms for this collection entirely.
            string sql = "SELECT empgroupperms.PermFlags, empgroupperms.FK_Groups" +
                                ",users.PK_Index AS UserKey, divisions.PK_Index AS DivKey" +
                         " FROM empgroupperms" +
                            " LEFT JOIN users ON empgroupperms.FK_Users=users.PK_Index" +
                            " LEFT JOIN divisions ON empgroupperms.FK_Divisions=divisions.PK_Index" +
                         " WHERE FK_Groups IN " + PrimaryKey.BuildList(inGroupKeys, false);
            // The IN list comes from PrimaryKey.BuildList and is written into the SQL text; no
            // parameters are bound for this query.
            Query q = new Query(inConnMgr, sql, "empgroupperms", false);
            DataTable t = q.Run();
            q.Close();

            PrimaryKey userKey = inConnMgr.UserKey;
            PrimaryKey divKey = inConnMgr.GetDivision();

            List<PermCache> result = new List<PermCache>(t.Rows.Count);

            foreach (PrimaryKey groupKey in inGroupKeys)
            {
                PermCache cache = new PermCache();
                result.Add(cache);

                cache.GroupKey = groupKey;
                cache.Perms = EPermFlags.eNone;

                // Every result row is rescanned for each group key, and rows belonging to other
                // groups are skipped.
                foreach (DataRow r in t.Rows)
                {
                    if (groupKey != (long)r["FK_Groups"])
                    {
                        continue;
                    }

                    if (r.IsNull("UserKey") || userKey == (long)r["UserKey"])
                    {
                        if (r.IsNull("DivKey") || divKey == (long)r["DivKey"])
                        {
                            EPermFlags p = (EPermFlags)(int)r["PermFlags"];
                            cache.Perms |= p;
                        }
                    }
                }
            }

            return result;
        }

//----------------------------------------------------------------

        public static void RemoveGroupMem(ConnMgr inConnMgr,
            PrimaryKey inGroupMemKey)
        {
            // Opens a NonQuery for the delete-and-log overload and closes it once that returns.
            NonQuery q = new NonQuery(inConnMgr);
            RemoveGroupMem(inConnMgr, q, inGroupMemKey);
            q.Close();
        }

        /// <summary>
        /// Deletes a member row and its custom field values, then logs the removal. The group and
        /// employee keys are read before the delete because the member row is gone afterwards. A
        /// member with an employee is logged on that employee as eGroupRemovedFrom, and any other
        /// member as a phantom removal event keyed on the member.
        /// </summary>
        public static void RemoveGroupMem(ConnMgr inConnMgr, NonQuery q, PrimaryKey inGroupMemKey)
        {
            PrimaryKey empKey = null;
            PrimaryKey groupKey = null;
            // Both keys start null because GetGroupKeys leaves them untouched when the row or
            // column is missing.
            GetGroupKeys(inConnMgr, inGroupMemKey, ref groupKey, ref empKey);

            string sql = "DELETE FROM empgroupmems WHERE PK_Index=@PK_Index";
            q.Reset(sql);
            q.AddInputParameter("@PK_Index", inGroupMemKey);
            q.Run();

            sql = "DELETE FROM empgroupmemfields WHERE FK_EmpGroupMems=@FK_EmpGroupMems";
            q.Reset(sql);
            q.AddInputParameter("@FK_EmpGroupMems", inGroupMemKey);
            q.Exec();

            // Record event in either the employee log or phantom event monitor.
            if (empKey != null)
            {
                // GetGroupName runs another query and gives "Unknown Group" when the group cannot
                // be found.
                Employee.RecordEvent(empKey, inConnMgr, Employee.EEvents.eGroupRemovedFrom, GetGroupName(inConnMgr, groupKey), groupKey, PrimaryKey.EOwner.eGroup);
            }
            else
            {
                Event ev = new Event(ActionSys.ActionSys.EGeneralEvents.ePhantomRemovedFromGroup, inGroupMemKey, PrimaryKey.EOwner.eGroupMember);
                ev.SetForeignKey(groupKey, PrimaryKey.EOwner.eGroup);
                ev.Save(inConnMgr);
            }
        }

        /// <summary>
        /// Removes the member matching group, employee, Ref and RefOwner. Nothing happens when no
        /// such row exists or when inEmpKey is null, since GetMemKey then returns null.
        /// </summary>
        public static void RemoveGroupMem(ConnMgr inConnMgr,
            PrimaryKey inGroupKey,
            PrimaryKey inEmpKey,
            PrimaryKey inRefKey,
            PrimaryKey.EOwner inRefOwner)
        {
            PrimaryKey key = GetMemKey(inConnMgr, inGroupKey, inEmpKey, inRefKey, inRefOwner);
            if (key == null)
            {
                return;
            }

            RemoveGroupMem(inConnMgr, key);
        }

        /// <summary>
        /// Same as above without the Ref match. If several rows match, only the first one returned
        /// is removed.
        /// </summary>
        public static void RemoveGroupMem(ConnMgr inConnMgr,
            PrimaryKey inGroupKey,
            PrimaryKey inEmpKey)
        {
            PrimaryKey key = GetMemKey(inConnMgr, inGroupKey, inEmpKey);
            if (key == null)
            {
                return;
            }

            RemoveGroupMem(inConnMgr, key);
        }

//----------------------------------------------------------------

        #region AddGroupMem()
        public static PrimaryKey AddGroupMem(ConnMgr inConnMgr,
            				    	          PrimaryKey inGroupKey,
            						          PrimaryKey inEmpKey,
                                              Color? inColor = null)
        {
            // Inserts a member row and records the addition: on the employee's log for a real
            // employee, or as a phantom event keyed on the new member otherwise. Color is stored
            // as an ARGB int, so Color.Red gives -65536, and null leaves the column NULL.
            string sql = "INSERT INTO empgroupmems SET FK_Groups=@FK_Groups, FK_Employees=@FK_Employees, Color=@Color";
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            q.AddInputParameter("@FK_Employees", inEmpKey);
            if(inColor == null)
            {
                q.AddInputParameter("@Color", null);
            }
            else
            {
                q.AddInputParameter("@Color", ((Color)inColor).ToArgb());
            }
            // The key returned by Run is used as the new member's key, both for the phantom event
            // and as the return value.
            PrimaryKey memKey = q.Run((PrimaryKey)null);
            q.Close();

            // Record event in either the employee log or phantom event monitor.
            if (inEmpKey != null)
            {
                Employee.RecordEvent(inEmpKey, inConnMgr, Employee.EEvents.eGroupAddedTo, GetGroupName(inConnMgr, inGroupKey), inGroupKey, PrimaryKey.EOwner.eGroup);
            }
            else
            {      
                Event ev = new Event(ActionSys.ActionSys.EGeneralEvents.ePhantomAddedToGroup, memKey, PrimaryKey.EOwner.eGroupMember);
                ev.SetForeignKey(inGroupKey, PrimaryKey.EOwner.eGroup);
                ev.Save(inConnMgr);
            }

            return memKey;
        }

        public static PrimaryKey AddGroupMem(ConnMgr inConnMgr,
        				    	              PrimaryKey inGroupKey,
        				    	              PrimaryKey inEmpKey,
        						              PrimaryKey inRefKey,
        						              PrimaryKey.EOwner inRefOwner,
                                              Color? inColor = null)
        {
            // Same insert as the overload above, plus the Ref/RefOwner pair that the five-argument
            // GetMemKey matches on. RefOwner is stored as its int value.
            string sql = "INSERT INTO empgroupmems SET FK_Groups=@FK_Groups, FK_Employees=@FK_Employees, Color=@Color"
                            + ", Ref=@Ref, RefOwner=@RefOwner";
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            q.AddInputParameter("@FK_Employees", inEmpKey);
            if (inColor == null)
            {
                q.AddInputParameter("@Color", null);
            }
            else
            {
                q.AddInputParameter("@Color", ((Color)inColor).ToArgb());
            }
            q.AddInputParameter("@Ref", inRefKey);
            q.AddInputParameter("@RefOwner", (int)inRefOwner);
            PrimaryKey memKey = q.Run((PrimaryKey)null);
            q.Close();

            // Record event in either the employee log or phantom event monitor.
            if (inEmpKey != null)
            {
                Employee.RecordEvent(inEmpKey, inConnMgr, Employee.EEvents.eGroupAddedTo, GetGroupName(inConnMgr, inGroupKey), inGroupKey, PrimaryKey.EOwner.eGroup);
            }
            else
            {
                Event ev = new Event(ActionSys.ActionSys.EGeneralEvents.ePhantomAddedToGroup, memKey, PrimaryKey.EOwner.eGroupMember);
                ev.SetForeignKey(inGroupKey, PrimaryKey.EOwner.eGroup);
                ev.Save(inConnMgr);
            }

            return memKey;
        }
        #endregion

//----------------------------------------------------------------

        public static string GetGroupName(ConnMgr inConnMgr, PrimaryKey inGroupKey)
        {
            // Anything other than exactly one row, whether zero or several, gives "Unknown Group"
            // rather than an error.
            string sql = "SELECT Name FROM empgroups WHERE " + PrimaryKey.WhereClause;
            Query query = new Query(inConnMgr, sql, "empgroups", false);
            inGroupKey.AddWhereParms(query);
            DataTable groups = query.Run();
            query.Close();

            if (groups.Rows.Count != 1)
            {
                return "Unknown Group";
            }
            return groups.Rows[0]["Name"] as string;
        }

        public static List<PrimaryKey> GetGroupMemKeys(ConnMgr inConnMgr,
                                                       PrimaryKey inGroupKey)
        {
            // Returns every member key of the group, phantoms included, as built by
            // PrimaryKey.BuildKeyList.
            string sql = "SELECT PK_Index FROM empgroupmems WHERE FK_Groups=@FK_Groups";
            Query q = new Query(inConnMgr, sql, "empgroupmems", false);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            DataTable t = q.Run();
            q.Close();

            return PrimaryKey.BuildKeyList(t);
        }

        public static PrimaryKey GetMemKey(ConnMgr inConnMgr,
                                           PrimaryKey inGroupKey,
                                           PrimaryKey inEmpKey)
        {
            // Phantom members cannot be found this way: a null employee key returns null without
            // querying.
            if (inEmpKey == null)
            {
                return null;
            }

            string sql = "SELECT PK_Index FROM empgroupmems WHERE FK_Groups=@FK_Groups AND FK_Employees=@FK_Employees";
            Query q = new Query(inConnMgr, sql, "empgroupmems", false);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            q.AddInputParameter("@FK_Employees", inEmpKey);
            DataTable t = q.Run();
            q.Close();

            if (t.Rows.Count == 0)
            {
                return null;
            }

            // If the employee appears more than once in the group, the first row returned is used.
            return new PrimaryKey(t.Rows[0], PrimaryKey.EOwner.eUnknown);
        }

        public static PrimaryKey GetMemKey(ConnMgr inConnMgr,
                                           PrimaryKey inGroupKey,
                                           PrimaryKey inEmpKey,
                                           PrimaryKey inRefKey,
                                           PrimaryKey.EOwner inRefOwner)
        {
            if (inEmpKey == null)
            {
                return null;
            }

            string sql = "SELECT PK_Index FROM empgroupmems WHERE FK_Groups=@FK_Groups AND FK_Employees=@FK_Employees AND Ref=@Ref AND RefOwner=@RefOwner";
            Query q = new Query(inConnMgr, sql, "empgroupmems", false);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            q.AddInputParameter("@FK_Employees", inEmpKey);
            q.AddInputParameter("@Ref", inRefKey);
            q.AddInputParameter("@RefOwner", (int)inRefOwner);
            DataTable t = q.Run();
            q.Close();

            if (t.Rows.Count == 0)
            {
                return null;
            }

            return new PrimaryKey(t.Rows[0], PrimaryKey.EOwner.eUnknown);
        }

        public static void GetGroupKeys(ConnMgr inConnMgr,
                                        PrimaryKey inGroupMemKey,
                                        ref PrimaryKey outGroupKey,
                                        ref PrimaryKey outEmpKey)
        {
            // Fills the ref outputs only when the member row exists and the column is non-null.
            // Otherwise the caller's values stay as they were, so callers initialise them first.
            string sql = "SELECT FK_Groups, FK_Employees FROM empgroupmems WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(inConnMgr, sql, "empgroupmems", false);
            inGroupMemKey.AddWhereParms(q);
            DataTable t = q.Run();
            q.Close();
            if (t.Rows.Count == 0)
            {
                return;
            }
            if (t.Rows[0].IsNull("FK_Groups") == false)
            {
                outGroupKey = new PrimaryKey(t.Rows[0], "FK_Groups", PrimaryKey.EOwner.eUnknown);
            }
            if (t.Rows[0].IsNull("FK_Employees") == false)
            {
                outEmpKey = new PrimaryKey(t.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
            }
        }

        /// <summary>
        /// Batch variant on a caller-owned NonQuery. It resets q, inserts the member and returns
        /// the key, but records no event and leaves q open.
        /// </summary>
        public static PrimaryKey AddGroupMem(NonQuery q,
            				    	          PrimaryKey inGroupKey,
            						          PrimaryKey inEmpKey,
                                              Color? inColor = null)
        {
            string sql = "INSERT INTO empgroupmems SET FK_Groups=@FK_Groups, FK_Employees=@FK_Employees, Color=@Color";
            q.Reset(sql);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            q.AddInputParameter("@FK_Employees", inEmpKey);
            if (inColor == null)
            {
                q.AddInputParameter("@Color", null);
            }
            else
            {
                q.AddInputParameter("@Color", ((Color)inColor).ToArgb());
            }
            return q.Run((PrimaryKey)null);
        }

//----------------------------------------------------------------

        public static PrimaryKey CreateCustomField(ConnMgr inConnMgr,
            						            string inName,
            								    EFieldType inType,
            								    int inOrdinal,
            					        		int inWidth,
            							        PrimaryKey inGroupKey,
                                                PrimaryKey inDepTypeKey)
        {
            // Adds a field definition to a group. Type is saved as the enum's int value and
            // FK_DepType may be null, while the default-value columns are not set here.
            string sql = "INSERT INTO empgroupfields SET Name=@Name, Type=@Type, FK_Groups=@FK_Groups, Width=@Width, Ordinal=@Ordinal, FK_DepType=@FK_DepType";
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@Name", inName);
            q.AddInputParameter("@Type", (int)inType);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            q.AddInputParameter("@Width", inWidth);
            q.AddInputParameter("@Ordinal", inOrdinal);
            q.AddInputParameter("@FK_DepType", inDepTypeKey);

            return q.Run((PrimaryKey)null);
        }

        public static PrimaryKey CreateEnum(ConnMgr inConnMgr,
            						     string inValue,
            							     PrimaryKey inGroupFieldKey)
        {
            // Adds one enum choice to a field; LoadValues reads these rows back by
            // FK_EmpGroupFields.
            string sql = "INSERT INTO empgroupenum SET Value=@Value, FK_EmpGroupFields=@FK_EmpGroupFields";
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@Value", inValue);
            q.AddInputParameter("@FK_EmpGroupFields", inGroupFieldKey);

            return q.Run((PrimaryKey)null);
        }

        public static EFieldType GetFieldType(ConnMgr inConnMgr,
            								  PrimaryKey inFieldKey)
        {
            // A field that cannot be found is reported as eText. The Type column is unboxed
            // straight to EFieldType, which needs it stored as Int32.
            string sql = "SELECT Type FROM empgroupfields WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(inConnMgr, sql, "empgroupfields", false);
            inFieldKey.AddWhereParms(q);
            DataTable t = q.Run();
            q.Close();
            if (t.Rows.Count == 0)
            {
                return EFieldType.eText;
            }

            return (EFieldType)t.Rows[0]["Type"];
        }

        #region SetCustomField()...
        /// <summary>
        /// Convenience wrapper that opens its own NonQuery for the batch overload and closes it
        /// afterwards.
        /// </summary>
        public static PrimaryKey SetCustomField(ConnMgr inConnMgr, PrimaryKey inFieldKey, PrimaryKey inMemberKey, string inValue)
        {
            NonQuery q = new NonQuery(inConnMgr);
            PrimaryKey result = SetCustomField(q, inFieldKey, inMemberKey, inValue);
            q.Close();
            return result;
        }
        /// <summary>
        /// REPLACE INTO writes only FK_EmpGroupMems, FK_EmpGroupFields and TextValue. If it
        /// replaces a row through a unique key, the old row's other value columns are not carried
        /// over.
        /// </summary>
        public static PrimaryKey SetCustomField(NonQuery q, PrimaryKey inFieldKey, PrimaryKey inMemberKey, string inValue)
        {
            string sql = "REPLACE INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems"
                    + ", FK_EmpGroupFields=@FK_EmpGroupFields, TextValue=@Value";
            q.Reset(sql);
            q.AddInputParameter("@FK_EmpGroupMems", inMemberKey);
            q.AddInputParameter("@FK_EmpGroupFields", inFieldKey);
            q.AddInputParameter("@Value", inValue);
            return q.Run((PrimaryKey)null);
        }
        /// <summary>
        /// Same REPLACE for the DateTimeValue column, opening and closing its own NonQuery.
        /// </summary>
        public static PrimaryKey SetCustomField(ConnMgr inConnMgr, PrimaryKey inFieldKey, PrimaryKey inMemberKey, DateTime inValue)
        {
            string sql = "REPLACE INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems"
                    + ", FK_EmpGroupFields=@FK_EmpGroupFields, DateTimeValue=@Value";
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@FK_EmpGroupMems", inMemberKey);
            q.AddInputParameter("@FK_EmpGroupFields", inFieldKey);
            q.AddInputParameter("@Value", inValue);
            PrimaryKey result = q.Run((PrimaryKey)null);
            q.Close();
            return result;
        }
        /// <summary>
        /// Same REPLACE for the BoolValue column; the bool is passed straight to the parameter.
        /// </summary>
        public static PrimaryKey SetCustomField(ConnMgr inConnMgr, PrimaryKey inFieldKey, PrimaryKey inMemberKey, bool inValue)
        {
            string sql = "REPLACE INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems"
                    + ", FK_EmpGroupFields=@FK_EmpGroupFields, BoolValue=@Value";
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@FK_EmpGroupMems", inMemberKey);
            q.AddInputParameter("@FK_EmpGroupFields", inFieldKey);
            q.AddInputParameter("@Value", inValue);
            PrimaryKey result = q.Run((PrimaryKey)null);
            q.Close();
            return result;
        }
        /// <summary>
        /// Same REPLACE for the KeyValue column, used for enum choices.
        /// </summary>
        public static PrimaryKey SetCustomField(ConnMgr inConnMgr, PrimaryKey inFieldKey, PrimaryKey inMemberKey, PrimaryKey inValue)
        {
            string sql = "REPLACE INTO empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems"
                    + ", FK_EmpGroupFields=@FK_EmpGroupFields, KeyValue=@Value";
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@FK_EmpGroupMems", inMemberKey);
            q.AddInputParameter("@FK_EmpGroupFields", inFieldKey);
            q.AddInputParameter("@Value", inValue);
            PrimaryKey result = q.Run((PrimaryKey)null);
            q.Close();
            return result;
        }
        #endregion

//----------------------------------------------------------------

        #region GetFieldValue()...
        public static string GetFieldValue(ConnMgr inConnMgr, PrimaryKey inFieldKey, PrimaryKey inMemberKey, string inDefValue)
        {
            // inDefValue is returned only when no row exists. A row with NULL TextValue returns
            // null through the as-cast.
            string sql = "SELECT TextValue FROM empgroupmemfields"
                    + " WHERE FK_EmpGroupMems=@FK_EmpGroupMems AND FK_EmpGroupFields=@FK_EmpGroupFields";
            Query q = new Query(inConnMgr, sql, "empgroupmemfields", false);
            q.AddInputParameter("@FK_EmpGroupMems", inMemberKey);
            q.AddInputParameter("@FK_EmpGroupFields", inFieldKey);
            DataTable t = q.Run();
            q.Close();
            if (t.Rows.Count == 0)
            {
                return inDefValue;
            }

            return t.Rows[0][0] as string;
        }
        public static DateTime GetFieldValue(ConnMgr inConnMgr, PrimaryKey inFieldKey, PrimaryKey inMemberKey, DateTime inDefValue)
        {
            // The default covers only a missing row; an existing row is read with a direct cast to
            // DateTime.
            string sql = "SELECT DateTimeValue FROM empgroupmemfields"
                    + " WHERE FK_EmpGroupMems=@FK_EmpGroupMems AND FK_EmpGroupFields=@FK_EmpGroupFields";
            Query q = new Query(inConnMgr, sql, "empgroupmemfields", false);
            q.AddInputParameter("@FK_EmpGroupMems", inMemberKey);
            q.AddInputParameter("@FK_EmpGroupFields", inFieldKey);
            DataTable t = q.Run();
            q.Close();
            if (t.Rows.Count == 0)
            {
                return inDefValue;
            }

            return (DateTime)t.Rows[0][0];
        }
        public static bool GetFieldValue(ConnMgr inConnMgr, PrimaryKey inFieldKey, PrimaryKey inMemberKey, bool inDefValue)
        {
            // An existing row goes through Query.ExtractBool with false as its fallback.
            string sql = "SELECT BoolValue FROM empgroupmemfields"
                    + " WHERE FK_EmpGroupMems=@FK_EmpGroupMems AND FK_EmpGroupFields=@FK_EmpGroupFields";
            Query q = new Query(inConnMgr, sql, "empgroupmemfields", false);
            q.AddInputParameter("@FK_EmpGroupMems", inMemberKey);
            q.AddInputParameter("@FK_EmpGroupFields", inFieldKey);
            DataTable t = q.Run();
            q.Close();
            if (t.Rows.Count == 0)
            {
                return inDefValue;
            }

            return Query.ExtractBool(t.Rows[0], "BoolValue", false);
        }
        public static PrimaryKey GetFieldValue(ConnMgr inConnMgr, PrimaryKey inFieldKey, PrimaryKey inMemberKey, PrimaryKey inDefValue)
        {
            // Builds the key from the KeyValue column of the first row returned.
            string sql = "SELECT KeyValue FROM empgroupmemfields"
                    + " WHERE FK_EmpGroupMems=@FK_EmpGroupMems AND FK_EmpGroupFields=@FK_EmpGroupFields";
            Query q = new Query(inConnMgr, sql, "empgroupmemfields", false);
            q.AddInputParameter("@FK_EmpGroupMems", inMemberKey);
            q.AddInputParameter("@FK_EmpGroupFields", inFieldKey);
            DataTable t = q.Run();
            q.Close();
            if (t.Rows.Count == 0)
            {
                return inDefValue;
            }

            return new PrimaryKey(t.Rows[0], "KeyValue", PrimaryKey.EOwner.eUnknown);
        }
        #endregion

//----------------------------------------------------------------

        #region CreateGroup()...
        public static PrimaryKey CreateGroup(ConnMgr inConnMgr,
                                             string inName,
                                             string inComments,
                                             ListView inListView,
                                             string inCategories = null)
        {
            // Creates the group through the four-argument overload, which may prompt, and then
            // adds one member per ListView item. Items must be PKListItem, or the foreach cast
            // throws. No color and no events are written.
            PrimaryKey groupKey = CreateGroup(inConnMgr, inName, inComments, inCategories);
            if (groupKey == null)
            {
                return null;
            }

            string sql = "INSERT INTO empgroupmems SET FK_Groups=@FK_Groups, FK_Employees=@FK_Employees";
            NonQuery q = new NonQuery(inConnMgr, sql);

            foreach (PKListItem item in inListView.Items)
            {
                q.Reset(sql);
                q.AddInputParameter("@FK_Groups", groupKey);
                q.AddInputParameter("@FK_Employees", item.Key);
                q.Run();
            }

            q.Close();

            return groupKey;
        }

        public static PrimaryKey CreateGroup(ConnMgr inConnMgr,
        							         string inName, 
        							         string inComments,
                                             List<PrimaryKey> inEmpKeys,
                                             string inCategories = null)
        {
            // Same as the ListView version but takes employee keys directly; each key gets one
            // member row and no event is recorded.
            PrimaryKey groupKey = CreateGroup(inConnMgr, inName, inComments, inCategories);
            if (groupKey == null)
            {
                return null;
            }

            string sql = "INSERT INTO empgroupmems SET FK_Groups=@FK_Groups, FK_Employees=@FK_Employees";
            NonQuery q = new NonQuery(inConnMgr, sql);

            foreach (PrimaryKey empKey in inEmpKeys)
            {
                q.Reset(sql);
                q.AddInputParameter("@FK_Groups", groupKey);
                q.AddInputParameter("@FK_Employees", empKey);
                q.Run();
            }

            q.Close();

            return groupKey;
        }

        public static PrimaryKey CreateGroup(ConnMgr inConnMgr,
                                             string inName,
                                             string inComments,
                                             ListView inListView,
                                             int inColumn,
                                             EFieldType inType,
                                             int inWidth,
                                             string inCategories = null)
        {
            // Creates the group, then one custom field named after column inColumn with ordinal 0.
            // It then adds one member per item, carrying the item's back color and that column's
            // cell text as the field value. Example: an item with a White background is stored
            // with NULL Color.
            PrimaryKey groupKey = CreateGroup(inConnMgr, inName, inComments, inCategories);
            if (groupKey == null)
            {
                return null;
            }

            // ColumnHeader.Name is used, not the header text, so the column needs its Name set.
            PrimaryKey fieldKey = CreateCustomField(inConnMgr, inListView.Columns[inColumn].Name, inType, 0, inWidth,
                                                    groupKey, null);

            string sql = "INSERT INTO empgroupmems SET FK_Groups=@FK_Groups, FK_Employees=@FK_Employees, Color=@Color";
            NonQuery q = new NonQuery(inConnMgr, sql);

            foreach(PKListItem item in inListView.Items)
            {
                q.Reset(sql);
                q.AddInputParameter("@FK_Groups", groupKey);
                q.AddInputParameter("@FK_Employees", item.Key);
                if(item.BackColor == Color.White)
                {
                    q.AddInputParameter("@Color", null);
                }
                else
                {
                    q.AddInputParameter("@Color", item.BackColor.ToArgb());
                }
                PrimaryKey memKey = q.Run((PrimaryKey)null);

                // Reuses q: SetCustomField resets it to the REPLACE, and the next iteration resets
                // it back to the member insert.
                SetCustomField(q, fieldKey, memKey, item.SubItems[inColumn].Text);
            }

            q.Close();

            return groupKey;
        }

        /// <summary>
        /// Prompts for a name when inName is null and for comments when inComments is null.
        /// Cancelling either dialog, or entering an empty name, returns null with nothing written.
        /// A non-null empty name passed in is not checked.
        /// </summary>
        public static PrimaryKey CreateGroup(ConnMgr inConnMgr,
        					                 string inName, 
        					                 string inComments,
                                             string inCategories)
        {
            if (inName == null)
            {
                GetString dlg = new GetString(GetString.EButtonStyle.eOKCancel,
                                              GroupsLocalization.s_GroupNameTitle,
                                              GroupsLocalization.s_GroupNameMsg,
                                              "");
                if (dlg.ShowDialog() == DialogResult.Cancel)
                {
                    return null;
                }

                inName = dlg.String;
                if (inName.Length == 0)
                {
                    // No name => no group...
                    return null;
                }
            }
            if (inComments == null)
            {
                GetComment dlg = new GetComment(GetComment.EButtonStyle.eOKCancel,
                                                GroupsLocalization.s_GroupCommentTitle,
                                                GroupsLocalization.s_GroupCommentMsg,
                                                null,
                                                null);
                if (dlg.ShowDialog() == DialogResult.Cancel)
                {
                    return null;
                }
                inComments = dlg.Comment;
            }

            return DoCreateGroup(inConnMgr, inName, inComments, inCategories);
        }

        /// <summary>
        /// Inserts the empgroups row and grants the creating user eFullControl on it, so a new
        /// group starts with its creator holding every permission bit.
        /// </summary>
        private static PrimaryKey DoCreateGroup(ConnMgr inConnMgr,
            					                  string inName,
                                                  string inComments,
                                                  string inCategories)
        {
            // An empty category string is stored as NULL; null stays null.
            switch (inCategories)
            {
                case "":
                    inCategories = null;
                    break;
            }

            string sql = "INSERT INTO empgroups SET Name=@Name, Comments=@Comments, Category=@Category,"
                            + " DisplayFields=@DisplayFields, Options=@Options";
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@Name", inName);
            q.AddInputParameter("@Comments", inComments);
            q.AddInputParameter("@Category", inCategories);
            q.AddInputParameter("@DisplayFields", 1);
            q.AddInputParameter("@Options", 0x00);          // None
            // This Run overload takes the table name, and its returned key becomes the new group's
            // key.
            PrimaryKey groupKey = q.Run("empgroups");

            sql = "INSERT INTO empgroupperms SET FK_Users=@FK_Users, FK_Groups=@FK_Groups, PermFlags=@PermFlags";
            q.Reset(sql);
            q.AddInputParameter("@FK_Users", inConnMgr.UserKey);
            q.AddInputParameter("@FK_Groups", groupKey);
            q.AddInputParameter("@PermFlags", (int)EPermFlags.eFullControl);
            q.Run();
            q.Close();

            return groupKey;
        }
        #endregion

//----------------------------------------------------------------

        private static void WriteField(string inData, StreamWriter output, ref bool ioFirst)
        {
            // Writes one CSV field. A comma goes before every field but the first, tracked through
            // ioFirst. Null writes no text but still takes its position, and data is quoted only
            // when it contains a comma. Example: "x, y", null and "5" produce "x, y",,5.
            if (ioFirst == false)
            {
                output.Write(',');
            }
            else
            {
                ioFirst = false;
            }

            if (inData == null)
            {
                return;
            }

            bool doquotes = inData.Contains(",");
            if (doquotes)
            {
                output.Write('"');
            }

            output.Write(inData);

            if (doquotes)
            {
                output.Write('"');
            }
        }

        /// <summary>
        /// Writes a CSV of the given members using the group's selected columns and its custom
        /// fields. The optional header and each data row test the flags in the same fixed order,
        /// which must stay in step. Custom fields always come last, in mCustomFieldDefs order.
        /// </summary>
        public static void ExportGroup(Group inGroup, List<GroupMem> emps, string inPath, bool inShowHeader)
        {
            // The flags come from the group, not from a ListView, so the export follows the
            // group's stored column selection.
            EDBFields flags = inGroup.mDBFields;

            // The StreamWriter path constructor overwrites an existing file at inPath and writes
            // UTF-8.
            StreamWriter output = new StreamWriter(inPath);

            if (inShowHeader == true)
            {
                bool first = true;

                if ((flags & EDBFields.eEmployeeID) != 0)
                {
                    WriteField("Employee ID", output, ref first);
                }
                if ((flags & EDBFields.eNameLF) != 0)
                {
                    WriteField("Name", output, ref first);
                }
                if ((flags & EDBFields.eNameFL) != 0)
                {
                    WriteField("Name", output, ref first);
                }
                if ((flags & EDBFields.eLastName) != 0)
                {
                    WriteField("Last Name", output, ref first);
                }
                if ((flags & EDBFields.eFirstName) != 0)
                {
                    WriteField("First Name", output, ref first);
                }
                if ((flags & EDBFields.eMiddleName) != 0)
                {
                    WriteField("Middle Name", output, ref first);
                }
                if ((flags & EDBFields.eGender) != 0)
                {
                    WriteField("Gender", output, ref first);
                }
                if ((flags & EDBFields.eSSN) != 0)
                {
                    WriteField("SSN", output, ref first);
                }
                if ((flags & EDBFields.eDOB) != 0)
                {
                    WriteField("DOB", output, ref first);
                }
                if ((flags & EDBFields.eHireDate) != 0)
                {
                    WriteField("Hire Date", output, ref first);
                }
                if ((flags & EDBFields.eTermDate) != 0)
                {
                    WriteField("Term Date", output, ref first);
                }
                if ((flags & EDBFields.eComments) != 0)
                {
                    WriteField("Comments", output, ref first);
                }
                if ((flags & EDBFields.eUser) != 0)
                {
                    WriteField("User", output, ref first);
                }
                if ((flags & EDBFields.eAge) != 0)
                {
                    WriteField("Age", output, ref first);
                }
                if ((flags & EDBFields.eAppDate) != 0)
                {
                    WriteField("App Date", output, ref first);
                }
                if ((flags & EDBFields.eStatus) != 0)
                {
                    WriteField("Status", output, ref first);
                }
                if ((flags & EDBFields.eClassification) != 0)
                {
                    WriteField("Classification", output, ref first);
                }
                if ((flags & EDBFields.eType) != 0)
                {
                    WriteField("Employee Type", output, ref first);
                }
                if ((flags & EDBFields.eSalary) != 0)
                {
                    WriteField("Payroll Type", output, ref first);
                }
                if ((flags & EDBFields.eMaxHours) != 0)
                {
                    WriteField("Max Hours", output, ref first);
                }
                if ((flags & EDBFields.eEligibleRehire) != 0)
                {
                    WriteField("Can Rehire", output, ref first);
                }
                if ((flags & EDBFields.eAccomodations) != 0)
                {
                    WriteField("Accomodations", output, ref first);
                }
                if ((flags & EDBFields.eRating) != 0)
                {
                    WriteField("Rating", output, ref first);
                }
                if ((flags & EDBFields.eDivision) != 0)
                {
                    WriteField("Division", output, ref first);
                }
                // Header and rows both test mEmailOptions here, not the eEmailAddress bit, so the
                // email column appears whenever options are set.
                if (inGroup.mEmailOptions != EEmailOptions.eNone)
                {
                    WriteField("Email", output, ref first);
                }
                if ((flags & EDBFields.eLMStatus) != 0)
                {
                    WriteField("LM Status", output, ref first);
                }
                if ((flags & EDBFields.eLMDate) != 0)
                {
                    WriteField("LM Date", output, ref first);
                }
                if ((flags & EDBFields.eLMCheckDate) != 0)
                {
                    WriteField("LM Check Date", output, ref first);
                }
                if ((flags & EDBFields.eLMCheckNum) != 0)
                {
                    WriteField("LM Check Number", output, ref first);
                }
                if ((flags & EDBFields.eLMPSB50) != 0)
                {
                    WriteField("LM PSB50", output, ref first);
                }

                foreach (Field def in inGroup.mCustomFieldDefs)
                {
                    WriteField(def.Name, output, ref first);
                }

                output.WriteLine();
            }

            foreach (GroupMem emp in emps)
            {
                bool first = true;

                if ((flags & EDBFields.eEmployeeID) != 0)
                {
                    WriteField(emp.EmployeeID, output, ref first);
                }
                if ((flags & EDBFields.eNameLF) != 0)
                {
                    WriteField(string.Format("{0}, {1}", emp.LastName, emp.FirstName), output, ref first);
                }
                if ((flags & EDBFields.eNameFL) != 0)
                {
                    // {1} {0} puts the first name before the last name.
                    WriteField(string.Format("{1} {0}", emp.LastName, emp.FirstName), output, ref first);
                }
                if ((flags & EDBFields.eLastName) != 0)
                {
                    WriteField(emp.LastName, output, ref first);
                }
                if ((flags & EDBFields.eFirstName) != 0)
                {
                    WriteField(emp.FirstName, output, ref first);
                }
                if ((flags & EDBFields.eMiddleName) != 0)
                {
                    WriteField(emp.MiddleName, output, ref first);
                }
                if ((flags & EDBFields.eGender) != 0)
                {
                    WriteField(emp.Gender, output, ref first);
                }
                if ((flags & EDBFields.eSSN) != 0)
                {
                    WriteField(emp.SSN, output, ref first);
                }
                if ((flags & EDBFields.eDOB) != 0)
                {
                    // Date columns are written whether or not the matching Has flag is set; an
                    // unset date prints as DateTime's default date.
                    WriteField(emp.DOB.ToShortDateString(), output, ref first);
                }
                if ((flags & EDBFields.eHireDate) != 0)
                {
                    WriteField(emp.HireDate.ToShortDateString(), output, ref first);
                }
                if ((flags & EDBFields.eTermDate) != 0)
                {
                    WriteField(emp.TermDate.ToShortDateString(), output, ref first);
                }
                if ((flags & EDBFields.eComments) != 0)
                {
                    WriteField(emp.Comments, output, ref first);
                }
                if ((flags & EDBFields.eUser) != 0)
                {
                    WriteField(emp.User, output, ref first);
                }
                if ((flags & EDBFields.eAge) != 0)
                {
                    string age = "";
                    if (emp.HasDOB)
                    {
                        // Uses the birthday in the current year: if today is before DOB plus the
                        // year difference, one is subtracted. A 29 February birthday becomes 28
                        // February in a non-leap year through AddYears, so the age rises on the
                        // 28th. No DOB gives an empty field.
                        int years = DateTime.Today.Year - emp.DOB.Year;
                        if (DateTime.Today < emp.DOB.Date.AddYears(years))
                        {
                            years--;
                        }
                        age = years.ToString();
                    }
                    WriteField(age, output, ref first);
                }
                if ((flags & EDBFields.eAppDate) != 0)
                {
                    WriteField(emp.AppDate.ToShortDateString(), output, ref first);
                }
                if ((flags & EDBFields.eStatus) != 0)
                {
                    WriteField(Employee.Status(emp.Classification, emp.Status), output, ref first);
                }
                if ((flags & EDBFields.eClassification) != 0)
                {
                    WriteField(Employee.Classification(emp.Classification), output, ref first);
                }
                if ((flags & EDBFields.eType) != 0)
                {
                    WriteField(Employee.EmployeeType(emp.EmpType), output, ref first);
                }
                if ((flags & EDBFields.eSalary) != 0)
                {
                    WriteField(Employee.PayrollType(emp.PayrollType), output, ref first);
                }
                if ((flags & EDBFields.eMaxHours) != 0)
                {
                    // MaxHours is printed as-is, so 0 is written as 0 rather than left empty as in
                    // the list view.
                    WriteField(emp.MaxHours.ToString(), output, ref first);
                }
                if ((flags & EDBFields.eEligibleRehire) != 0)
                {
                    // Rehire eligibility is written for every member, not only for the inactive
                    // employees and applicants the list view limits it to.
                    WriteField(emp.EligibleForRehire ? "Yes" : "No", output, ref first);
                }
                if ((flags & EDBFields.eAccomodations) != 0)
                {
                    WriteField(emp.Accomodations == null ? "" : emp.Accomodations, output, ref first);
                }
                if ((flags & EDBFields.eRating) != 0)
                {
                   WriteField(emp.Rating.ToString(), output, ref first);
                }
                if ((flags & EDBFields.eDivision) != 0)
                {
                    WriteField(emp.Division == null ? "" : emp.Division, output, ref first);
                }
                if (inGroup.mEmailOptions != EEmailOptions.eNone)
                {
                    WriteField(emp.Email == null ? "" : emp.Email, output, ref first);
                }
                if ((flags & EDBFields.eLMStatus) != 0)
                {
                    WriteField(emp.LMStatus, output, ref first);
                }
                if ((flags & EDBFields.eLMDate) != 0)
                {
                    WriteField((emp.LMDate == null) ? "" : ((DateTime)emp.LMDate).ToShortDateString(), output, ref first);
                }
                if ((flags & EDBFields.eLMCheckDate) != 0)
                {
                    WriteField((emp.LMCheckReceived == null) ? "" : ((DateTime)emp.LMCheckReceived).ToShortDateString(), output, ref first);
                }
                if ((flags & EDBFields.eLMCheckNum) != 0)
                {
                    WriteField((emp.LMCheckNum == null) ? "" : emp.LMCheckNum, output, ref first);
                }
                if ((flags & EDBFields.eLMPSB50) != 0)
                {
                    WriteField((emp.LMPSB50Date == null) ? "" : ((DateTime)emp.LMPSB50Date).ToShortDateString(), output, ref first);
                }

                // Custom fields match up with custom headers, not custom fields.
                foreach (Field def in inGroup.mCustomFieldDefs)
                {
                    // A definition gets exactly one column when the member has one entry or none
                    // for it. A missing entry writes an empty field so later columns stay aligned.
                    bool found = false;
                    foreach (GroupMemCustomField field in emp.CustomFields)
                    {
                        if (field.FieldDefKey == def.Key)
                        {
                            // Got a match.
                            found = true;

                            switch (def.Type)
                            {
                                case EFieldType.eBoolean:
                                    WriteField((field.BoolValue == null) ? "" : ((bool)field.BoolValue ? "Yes" : "No"), output, ref first);
                                    break;
                                case EFieldType.eDate:
                                    WriteField(field.DateTimeValue.ToShortDateString(), output, ref first);
                                    break;
                                case EFieldType.eDateTime:
                                    // The time here uses the culture's short time format instead
                                    // of the list view's HH:mm.
                                    WriteField(field.DateTimeValue.ToShortDateString() + " " + field.DateTimeValue.ToShortTimeString(), output, ref first);
                                    break;
                                case EFieldType.eEnum:
                                    WriteField(field.EnumTextValue, output, ref first);
                                    break;
                                case EFieldType.eText:
                                    WriteField(field.TextValue, output, ref first);
                                    break;

                                default:
                                    WriteField(field.TextValue, output, ref first);
                                    break;
                            }
                        }
                    }
                    if (found == false)
                    {
                        WriteField("", output, ref first);
                    }
                }

                output.WriteLine();
            }
            // Closing flushes the buffered text to the file.
            output.Close();
        }

        /// <summary>
        /// Copies a group under a new name: the group row, its field definitions and enum values,
        /// its permission rows, and optionally its members with their field values. Returns null if
        /// the source group is not exactly one row. Old and new keys are gathered in fieldMap so
        /// copied member values can point at the new fields and enum entries.
        /// </summary>
        public static PrimaryKey DuplicateGroup(ConnMgr inConnMgr, PrimaryKey inGroupKey, string inName,
            bool inCopyMembers)
        {
            string sql = "SELECT * FROM empgroups WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(inConnMgr, sql, "empgroups", false);
            inGroupKey.AddWhereParms(q);
            DataTable groups = q.Run();

            if (groups.Rows.Count != 1)
            {
                q.Close();
                return null;
            }

            // Create new group.
            sql = "INSERT empgroups SET Name=@Name, Comments=@Comments, "
                    + "DisplayFields=@DisplayFields, Options=@Options, SortColumn=@SortColumn, Category=@Category,"
                    + "WindowWidth=@WindowWidth, WindowHeight=@WindowHeight, "
                    + "EmailOptions=@EmailOptions, EmailDescr=@EmailDescr";
            // Comments, options, sort column, category, window size and email settings are copied
            // from the source; only the name is new.
            NonQuery insert = new NonQuery(inConnMgr, sql);
            insert.AddInputParameter("@Name", inName);
            insert.AddInputParameter("@Comments", groups.Rows[0]["Comments"]);
            insert.AddInputParameter("@DisplayFields", groups.Rows[0]["DisplayFields"]);
            insert.AddInputParameter("@Options", groups.Rows[0]["Options"]);
            insert.AddInputParameter("@SortColumn", groups.Rows[0]["SortColumn"]);
            insert.AddInputParameter("@Category", groups.Rows[0]["Category"]);
            insert.AddInputParameter("@WindowWidth", groups.Rows[0]["WindowWidth"]);
            insert.AddInputParameter("@WindowHeight", groups.Rows[0]["WindowHeight"]);
            insert.AddInputParameter("@EmailOptions", groups.Rows[0]["EmailOptions"]);
            insert.AddInputParameter("@EmailDescr", groups.Rows[0]["EmailDescr"]);

            PrimaryKey groupKey = insert.Run((PrimaryKey)null);

            // Create field copies.
            sql = "SELECT * FROM empgroupfields WHERE FK_Groups=@FK_Groups";
            // q and the groups variable are reused: groups now holds the field rows, and later the
            // permission rows.
            q.Reset(sql);
            q.AddInputParameter("@FK_Groups", inGroupKey);

            groups = q.Run();

            sql = "INSERT empgroupfields SET Name=@Name, Type=@Type, DefText=@DefText, DefBool=@DefBool, DefDateTime=@DefDateTime,"
                    + "FK_Groups=@FK_Groups, Ordinal=@Ordinal, Width=@Width, FK_DepType=@FK_DepType";

            List<SFieldMap> fieldMap = new List<SFieldMap>(groups.Rows.Count);

            foreach (DataRow group in groups.Rows)
            {
                insert.Reset(sql);
                insert.AddInputParameter("@Name", group["Name"]);
                insert.AddInputParameter("@Type", group["Type"]);
                insert.AddInputParameter("@DefText", group["DefText"]);
                insert.AddInputParameter("@DefBool", group["DefBool"]);
                insert.AddInputParameter("@DefDateTime", group["DefDateTime"]);
                insert.AddInputParameter("@FK_Groups", groupKey);
                insert.AddInputParameter("@Ordinal", group["Ordinal"]);
                insert.AddInputParameter("@Width", group["Width"]);
                insert.AddInputParameter("@FK_DepType", group["FK_DepType"]);

                PrimaryKey newFieldKey = insert.Run((PrimaryKey)null);

                SFieldMap map = new SFieldMap();
                map.mOrigField = new PrimaryKey(group, PrimaryKey.EOwner.eUnknown);
                map.mNewField = newFieldKey;
                fieldMap.Add(map);

                // Only enum fields have their empgroupenum values copied; EnumMap stays null for
                // every other type.
                if ((EFieldType)group["Type"] == EFieldType.eEnum)
                {
                    string sql2 = "SELECT * FROM empgroupenum WHERE FK_EmpGroupFields=@FK_EmpGroupFields";
                    q.Reset(sql2);
                    q.AddInputParameter("@FK_EmpGroupFields", group["PK_Index"]);
                    DataTable enums = q.Run();

                    map.EnumMap = new List<SFieldMap>(enums.Rows.Count);

                    sql2 = "INSERT empgroupenum SET Value=@Value, FK_EmpGroupFields=@FK_EmpGroupFields";
                    foreach (DataRow @enum in enums.Rows)
                    {
                        insert.Reset(sql2);
                        insert.AddInputParameter("@Value", @enum["Value"]);
                        insert.AddInputParameter("@FK_EmpGroupFields", newFieldKey);
                        PrimaryKey newEnumKey = insert.Run((PrimaryKey)null);

                        SFieldMap emap = new SFieldMap();
                        emap.mOrigField = new PrimaryKey(@enum, PrimaryKey.EOwner.eUnknown);
                        emap.mNewField = newEnumKey;
                        map.EnumMap.Add(emap);
                    }
                }
            }

            // Create permissions copies.
            sql = "SELECT * FROM empgroupperms WHERE FK_Groups=@FK_Groups";
            q.Reset(sql);
            q.AddInputParameter("@FK_Groups", inGroupKey);
            groups = q.Run();

            sql = "INSERT empgroupperms SET FK_Users=@FK_Users, FK_Divisions=@FK_Divisions, PermFlags=@PermFlags, FK_Groups=@FK_Groups";
            // Permission rows are copied unchanged, so the new group grants the same users and
            // divisions the same flags.
            foreach (DataRow group in groups.Rows)
            {
                insert.Reset(sql);
                insert.AddInputParameter("@FK_Users", group["FK_Users"]);
                insert.AddInputParameter("@FK_Divisions", group["FK_Divisions"]);
                insert.AddInputParameter("@PermFlags", group["PermFlags"]);
                insert.AddInputParameter("@FK_Groups", groupKey);
                insert.Run();
            }

            insert.Close();
            q.Close();

            // Members are copied last because their field values need the completed field map.
            if (inCopyMembers == true)
            {
                // Create member copies.
                DuplicateGroupMembers(inConnMgr, inGroupKey, groupKey, fieldMap);
            }

            return groupKey;
        }

        /// <summary>
        /// Builds an old-to-new field map between two keys. Equal keys give an identity map.
        /// Otherwise each row from the first query is paired with the first row from the second
        /// whose Type is equal and whose Name matches under case-sensitive string.Compare.
        /// Unmatched rows get no entry, and no EnumMap is built.
        /// </summary>
        public static List<SFieldMap> CreateFieldMap(ConnMgr inConnMgr, PrimaryKey inKey1, PrimaryKey inKey2)
        {
            // This will try to attempt to map the field instances from inKey1 to inKey2 by name.
            string sql = "SELECT Name,Type FROM empgroupfields WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(inConnMgr, sql, "empgroupfields", false);
            inKey1.AddWhereParms(q);
            DataTable group1 = q.Run();

            List<SFieldMap> r = new List<SFieldMap>(group1.Rows.Count);

            if (inKey1 == inKey2)
            {
                // Easy way out.
                foreach (DataRow row in group1.Rows)
                {
                    SFieldMap map = new SFieldMap();
                    map.mOrigField = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                    map.mNewField = map.mOrigField;
                    r.Add(map);
                }

                q.Close();

                return r;
            }

            q.Reset(sql);         // Added .Reset so as not to orphan group 1.
            inKey2.AddWhereParms(q);
            DataTable group2 = q.Run();
            q.Close();

            foreach (DataRow row1 in group1.Rows)
            {
                EFieldType type1 = (EFieldType)row1["Type"];
                string name1 = row1["Name"] as string;

                foreach (DataRow row2 in group2.Rows)
                {
                    EFieldType type2 = (EFieldType)row2["Type"];
                    string name2 = row2["Name"] as string;

                    if (type1 == type2 && string.Compare(name1, name2) == 0)
                    {
                        // Got name and type match.
                        SFieldMap map = new SFieldMap();
                        map.mOrigField = new PrimaryKey(row1, PrimaryKey.EOwner.eUnknown);
                        map.mNewField = new PrimaryKey(row2, PrimaryKey.EOwner.eUnknown);

                        r.Add(map);
                        break;
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Returns the first map whose original key equals inKey1, or null when there is no map or
        /// no match.
        /// </summary>
        private static SFieldMap MapField(List<SFieldMap> inFieldMap, PrimaryKey inKey1)
        {
            if (inFieldMap == null)
            {
                return null;
            }

            foreach (SFieldMap map in inFieldMap)
            {
                if (map.mOrigField == inKey1)
                {
                    return map;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies each member of the original group into the new group with its employee key and
        /// color, then copies its custom values for fields present in the map. Values whose field
        /// has no mapping are dropped. Enum keys are translated through EnumMap when the map has
        /// one, and otherwise copied unchanged.
        /// </summary>
        public static void DuplicateGroupMembers(ConnMgr inConnMgr, PrimaryKey inOrigGroupKey, PrimaryKey inNewGroupKey, List<SFieldMap> inFieldMap)
        {
            // Without a map from the caller, CreateFieldMap builds one from the two group keys.
            if (inFieldMap == null)
            {
                inFieldMap = CreateFieldMap(inConnMgr, inOrigGroupKey, inNewGroupKey);
            }

            if (inFieldMap == null)
            {
                return;
            }

            string sql = "SELECT * FROM empgroupmems WHERE FK_Groups=@FK_Groups";
            Query q = new Query(inConnMgr, sql, "empgroupmems", false);
            q.AddInputParameter("@FK_Groups", inOrigGroupKey);
            DataTable mems = q.Run();

            sql = "INSERT empgroupmems SET FK_Groups=@FK_Groups, FK_Employees=@FK_Employees, Color=@Color";

            NonQuery insert = new NonQuery(inConnMgr, sql);

            foreach (DataRow mem in mems.Rows)
            {
                // Ref and RefOwner are not part of this insert, so each copy carries only group,
                // employee and color.
                insert.Reset(sql);
                insert.AddInputParameter("@FK_Groups", inNewGroupKey);
                insert.AddInputParameter("@FK_Employees", mem["FK_Employees"]);
                insert.AddInputParameter("@Color", mem["Color"]);
                PrimaryKey newMemKey = insert.Run((PrimaryKey)null);

                // Get custom fields.
                string sql2 = "SELECT * FROM empgroupmemfields WHERE FK_EmpGroupMems=@FK_EmpGroupMems";
                // q is reused for the per-member lookup; mems was already read into its own
                // DataTable and is not disturbed.
                q.Reset(sql2);
                q.AddInputParameter("@FK_EmpGroupMems", mem["PK_Index"]);
                DataTable customFields = q.Run();

                sql2 = "INSERT empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, TextValue=@TextValue, DateTimeValue=@DateTimeValue, BoolValue=@BoolValue,"
                            + "FK_EmpGroupFields=@FK_EmpGroupFields, KeyValue=@KeyValue, Color=@Color";

                foreach (DataRow customField in customFields.Rows)
                {
                    SFieldMap fieldMap = MapField(inFieldMap, new PrimaryKey(customField, "FK_EmpGroupFields", PrimaryKey.EOwner.eUnknown));
                    if (fieldMap != null)
                    {
                        PrimaryKey keyValue = null;
                        if(!customField.IsNull("KeyValue"))
                        {
                            // We have to do another lookup here...
                            keyValue = new PrimaryKey(customField, "KeyValue", PrimaryKey.EOwner.eUnknown);
                            // An enum key not found in EnumMap keeps its original value.
                            if (fieldMap.EnumMap != null)
                            {
                                SFieldMap fieldMap2 = MapField(fieldMap.EnumMap, keyValue);
                                if (fieldMap2 != null)
                                {
                                    keyValue = fieldMap2.mNewField;
                                }
                            }
                        }
                        insert.Reset(sql2);
                        insert.AddInputParameter("@FK_EmpGroupMems", newMemKey);
                        insert.AddInputParameter("@TextValue", customField["TextValue"]);
                        insert.AddInputParameter("@DateTimeValue", customField["DateTimeValue"]);
                        insert.AddInputParameter("@BoolValue", customField["BoolValue"]);
                        // The value is re-pointed at the new field's key from the map.
                        insert.AddInputParameter("@FK_EmpGroupFields", fieldMap.mNewField);
                        insert.AddInputParameter("@KeyValue", keyValue);
                        insert.AddInputParameter("@Color", customField["Color"]);
                        insert.Run();
                    }
                }
            }

            insert.Close();
            q.Close();
        }

        #endregion
    }
}
