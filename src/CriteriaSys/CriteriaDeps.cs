/*
 * Holds one dependency of a criterion and loads, saves and tests it. A dependency records which
 * owner kind and owner key it applies to, an optional field, a numeric test code, a selected
 * operator and a typed comparison value. These are loaded from a criteria_dep data row and written
 * back by Save, which uses Changed, New and Deleted to choose between DELETE, INSERT, UPDATE or
 * nothing. Subclasses supply SetTest, GetTestOptions, TestString, Clone and Evaluate. An Evaluate
 * can fetch an employee's rows through GetRows, which tries PrepData before querying, and then
 * decide with the DoCompare overloads, which all read SelectedOp.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Resources;

namespace HQ.CriteriaSys;

public abstract class CriteriaDeps : PKItem {

  /// <summary>
  /// Each single operator is its own bit, so any set of them can be OR'ed into AllowedOps. The
  /// composite members group operators by value type; for example eStrings covers bits 6 to 11,
  /// that is eEqualTo through eEmpty.
  /// </summary>
  [Flags]
  public enum EOperations {
    eNone = 0,
    eEqual = 1 << 0,
    eNotEqual = 1 << 1,
    eLessThan = 1 << 2,
    eLessOrEqual = 1 << 3,
    eGreaterThan = 1 << 4,
    eGreaterOrEqual = 1 << 5,
    eEqualTo = 1 << 6,
    eEqualToCS = 1 << 7,
    eContains = 1 << 8,
    eBeginsWith = 1 << 9,
    eEndsWith = 1 << 10,
    eEmpty = 1 << 11,

    eEquality = eEqual|eNotEqual, // valid for bool & date
    eLess = eLessThan|eLessOrEqual,
    eGreater = eGreaterThan|eGreaterOrEqual,
    eInequality = eLess|eGreater,
    eContainment = eEqualTo|eEqualToCS|eContains|eBeginsWith|eEndsWith,

    eBoolean = eEquality,
    eStrings = eContainment|eEmpty,
    eDateTime = eEquality|eInequality,
    eNumeric = eEquality|eInequality,

    /// <summary>
    /// Sets every bit, including bits with no named operator; AllowedOpsList still yields only the
    /// twelve named single operators for it.
    /// </summary>
    eAllOps = (int)~0
  }

  public PrimaryKey.EOwner Owner { get; private set; }

  protected ConnMgr mConnMgr; // We might need this to get primary keys...

  private PrimaryKey mOwnerKey;

  protected TestField mField;

  protected List<TestField> mFields;

  public PrimaryKey OwnerKey {
    get { return mOwnerKey; }
    // Going through this setter marks the item Changed, so the constructors that assign OwnerKey
    // also leave it Changed.
    set { mOwnerKey = value; Changed = true; }
  }

  public string Name { get; protected set; }

  /// <summary>
  /// Starts with all bits set and keeps that value until something assigns Test, for example a
  /// subclass's SetTest or the copy constructor.
  /// </summary>
  private uint mTest = 0xffffffff;

  private EOperations mSelectedOp;

  public virtual TestField Field {
    get { return mField; }
    set { mField = value; Changed = true; }
  }

   /// <summary>
   /// The connection is ignored here; mFields is never assigned in this class, so the base version
   /// returns null unless a subclass fills it.
   /// </summary>
   public virtual List<TestField> Fields(ConnMgr inConnMgr) {
    return mFields;
  }

  public uint Test {
    get { return mTest; }
    protected set { mTest = value; Changed = true; }
  }

  // Each type of criteria has a different set of operators and values
  public EOperations SelectedOp {
    get {
      return mSelectedOp;
    }
    set {
      mSelectedOp = value;
      Changed = true;
    }
  }

  /// <summary>
  /// This can be a single value of EOperations or the values or'ed together
  /// </summary>
  public EOperations AllowedOps { get; protected set; }

  /// <summary>
  /// Save reads Value.ValueType with no null check, so a dependency needs a Value before it is
  /// saved.
  /// </summary>
  public TestValue Value { get; protected set; }

  protected List<TestEnumValue> mEnums;
 
  public virtual List<TestEnumValue> Enums { 
    get { return mEnums; }
    protected set { mEnums = value; }
  }

  /// <summary>
  /// Called from the base constructors, directly or through LoadData, before a subclass constructor
  /// body runs, so an override must not rely on fields that the subclass constructor sets.
  /// </summary>
  public abstract void SetTest(uint inValue);

  /// <summary>
  /// Subclasses can build each entry with the protected Add helper, which pairs a test code with
  /// its TestString label.
  /// </summary>
  public abstract List<TestOptions> GetTestOptions();

  public abstract bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData);

  public abstract string TestString(uint inTest);

  // This is for debugging...
  public string DepType {
    get {
      return PrimaryKey.OwnerName(Owner);
    }
  }

  public string TestString() {
    return TestString(Test);
  }

  /// <summary>
  /// Only single operators are translated. Any combined value, such as eLess or eAllOps, matches no
  /// case and returns the untranslated "Aggregate".
  /// </summary>
  public string OpString(EOperations inOp) {
    switch (inOp) {
      case EOperations.eNone: return CTranslator.TranslateInternal(EOperations.eNone, "None", (ResourceManager)null);
      case EOperations.eEqual: return CTranslator.TranslateInternal(EOperations.eEqual, "Equal", (ResourceManager)null);
      case EOperations.eNotEqual: return CTranslator.TranslateInternal(EOperations.eNotEqual, "Not Equal", (ResourceManager)null);
      case EOperations.eLessThan: return CTranslator.TranslateInternal(EOperations.eLessThan, "Less Than", (ResourceManager)null);
      case EOperations.eLessOrEqual: return CTranslator.TranslateInternal(EOperations.eLessOrEqual, "Less Than or Equal", (ResourceManager)null);
      case EOperations.eGreaterThan: return CTranslator.TranslateInternal(EOperations.eGreaterThan, "Greater Than", (ResourceManager)null);
      case EOperations.eGreaterOrEqual: return CTranslator.TranslateInternal(EOperations.eGreaterOrEqual, "Greater Than or Equal", (ResourceManager)null);
      case EOperations.eEqualTo: return CTranslator.TranslateInternal(EOperations.eEqualTo, "Equals", (ResourceManager)null);
      case EOperations.eEqualToCS: return CTranslator.TranslateInternal(EOperations.eEqualToCS, "Equals (case sensitive)", (ResourceManager)null);
      case EOperations.eEndsWith: return CTranslator.TranslateInternal(EOperations.eEndsWith, "Ends With", (ResourceManager)null);
      case EOperations.eContains: return CTranslator.TranslateInternal(EOperations.eContains, "Contains", (ResourceManager)null);
      case EOperations.eBeginsWith: return CTranslator.TranslateInternal(EOperations.eBeginsWith, "Begins With", (ResourceManager)null);
      case EOperations.eEmpty: return CTranslator.TranslateInternal(EOperations.eEmpty, "Empty", (ResourceManager)null);
    }
    return "Aggregate";
  }

  /// <summary>
  /// Expands the AllowedOps bit set into single operators. The order is fixed, but eBeginsWith
  /// comes before eContains even though its bit is higher; for example eStrings yields EqualTo,
  /// EqualToCS, BeginsWith, Contains, EndsWith, Empty.
  /// </summary>
  public List<EOperations> AllowedOpsList {
    get {
      List<EOperations> retVal = new List<EOperations>();

      // Special cases
      if (AllowedOps == EOperations.eNone) {
        retVal.Add(EOperations.eNone);
        return retVal;
      }

      if ((AllowedOps & EOperations.eEqual) != 0) {
        retVal.Add(EOperations.eEqual);
      }
      if ((AllowedOps & EOperations.eNotEqual) != 0) {
        retVal.Add(EOperations.eNotEqual);
      }
      if ((AllowedOps & EOperations.eLessThan) != 0) {
        retVal.Add(EOperations.eLessThan);
      }
      if ((AllowedOps & EOperations.eLessOrEqual) != 0) {
        retVal.Add(EOperations.eLessOrEqual);
      }
      if ((AllowedOps & EOperations.eGreaterThan) != 0) {
        retVal.Add(EOperations.eGreaterThan);
      }
      if ((AllowedOps & EOperations.eGreaterOrEqual) != 0) {
        retVal.Add(EOperations.eGreaterOrEqual);
      }
      if ((AllowedOps & EOperations.eEqualTo) != 0) {
        retVal.Add(EOperations.eEqualTo);
      }
      if ((AllowedOps & EOperations.eEqualToCS) != 0) {
        retVal.Add(EOperations.eEqualToCS);
      }
      if ((AllowedOps & EOperations.eBeginsWith) != 0) {
        retVal.Add(EOperations.eBeginsWith);
      }
      if ((AllowedOps & EOperations.eContains) != 0) {
        retVal.Add(EOperations.eContains);
      }
      if ((AllowedOps & EOperations.eEndsWith) != 0) {
        retVal.Add(EOperations.eEndsWith);
      }
      if ((AllowedOps & EOperations.eEmpty) != 0) {
        retVal.Add(EOperations.eEmpty);
      }
      
      return retVal;
    }
  }

  /// <summary>
  /// Name starts as a visible placeholder that a subclass is expected to replace; SetTest(0) runs
  /// last so an override sees Owner and OwnerKey already set.
  /// </summary>
  protected CriteriaDeps(PrimaryKey.EOwner inOwner) {
    Owner = inOwner;
    OwnerKey = null;
    Name = "Error: Not Set";
    SetTest(0);
  }

  protected CriteriaDeps(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey) {
    Owner = inOwner;
    OwnerKey = inOwnerKey;
    Name = "Error: Not Set";
    SetTest(0);
  }

  protected CriteriaDeps(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, ConnMgr inConnMgr) {
    Owner = inOwner;
    OwnerKey = inOwnerKey;
    Name = "Error: Not Set";
    mConnMgr = inConnMgr;
    SetTest(0);
  }

  /// <summary>
  /// Both DataRow constructors let the base take the key from the row and then call the virtual
  /// LoadData, so a subclass override of LoadData also runs before the subclass constructor body.
  /// </summary>
  protected CriteriaDeps(DataRow inRow)
    : base(inRow) {
    Name = "Error: Not Set";
    LoadData(inRow);
  }

  protected CriteriaDeps(DataRow inRow, ConnMgr inConnMgr)
    : base(inRow) {
    Name = "Error: Not Set";
    mConnMgr = inConnMgr;
    LoadData(inRow);
  }

  /// <summary>
  /// Copies another dependency under the same Key, sharing the mEnums list with the source; unlike
  /// the other constructors it does not call SetTest, and it does not copy mFields.
  /// </summary>
  protected CriteriaDeps(CriteriaDeps inDep)
    : base(inDep.Key) {
    Owner = inDep.Owner;
    OwnerKey = inDep.OwnerKey;
    Name = inDep.Name;
    Field = inDep.Field;
    Test = inDep.Test;
    SelectedOp = inDep.SelectedOp;
    AllowedOps = inDep.AllowedOps;
    mEnums = inDep.mEnums;
    Value = inDep.Value;
    mConnMgr = inDep.mConnMgr;
  }

  protected void Add(List<TestOptions> inList, uint inTest) {
    inList.Add(new TestOptions(TestString(inTest), inTest));
  }

  /// <summary>
  /// Unboxing needs the exact stored type: Owner, Operation and ValueType must be boxed Int32 and
  /// Test a boxed Int64, or the cast throws.
  /// </summary>
  protected virtual void LoadData(DataRow inRow) {
    Owner = (PrimaryKey.EOwner)(int)inRow["Owner"];

    if (!inRow.IsNull("OwnerKey")) {
      OwnerKey = new PrimaryKey(inRow, "OwnerKey", PrimaryKey.EOwner.eUnknown);
    }

    // LoadedFieldValue writes mField directly, so loading the field does not go through the Field
    // setter.
    if (!inRow.IsNull("Field")) {
      LoadedFieldValue(new PrimaryKey(inRow, "Field", PrimaryKey.EOwner.eUnknown));
    }

    // The Int64 from the row is narrowed to uint before being handed to the subclass's SetTest.
    SetTest((UInt32)(Int64)inRow["Test"]);
    SelectedOp = (EOperations)(Int32)inRow["Operation"];

    // The stored text is parsed by ValueType and mirrors how Save writes it. Decimal and DateTime
    // parsing use the current culture, as the matching ToString calls do, and bool expects the
    // text Boolean.ToString produces. An unlisted type leaves Value as it was.
    TestValue.EValueTypes type = (TestValue.EValueTypes)(Int32)inRow["ValueType"];
    string sValue = inRow["Value"] as string;

    switch (type) {
      case TestValue.EValueTypes.eString:
        Value = new TestValue_String(sValue);
        break;
      case TestValue.EValueTypes.eBool:
        Value = new TestValue_Bool(Boolean.Parse(sValue));
        break;
      case TestValue.EValueTypes.eNumeric:
        Value = new TestValue_Numeric(decimal.Parse(sValue));
        break;
      case TestValue.EValueTypes.eDate:
        Value = new TestValue_Date(DateTime.Parse(sValue));
        break;
      case TestValue.EValueTypes.eDateTime:
        Value = new TestValue_DateTime(DateTime.Parse(sValue));
        break;
      case TestValue.EValueTypes.eEnum:
        // Only the code is stored, so the enum value goes through a virtual hook that a subclass
        // can override to resolve the code.
        LoadedEnumValue(Int32.Parse(sValue));
        break;
      case TestValue.EValueTypes.eTableRef:
        Value = new TestValue_TableRef(sValue);
        break;
      case TestValue.EValueTypes.ePeriod:
        Value = new TestValue_Period(sValue);
        break;
    }
  }

  public void Save(ConnMgr inConnMgr, Criteria inCriteria) {
    // Deleted wins over Changed. A deleted item that is still New was never written, so nothing is
    // sent to the database.
    if (Deleted) {
      if (!New) {
        // execute deletes in the appropriate order
        string query = "DELETE FROM criteria_dep WHERE " + PrimaryKey.WhereClause;

        NonQuery nonQuery = new NonQuery(inConnMgr, query);
        Key.AddWhereParms(nonQuery);

        nonQuery.Run();
        nonQuery.Close();
      }
    }
    else if (Changed || New) {
      // The same SET list serves both INSERT and UPDATE; SetupSave appends the WHERE clause only
      // for an existing row.
      string sQuery = (New ? "INSERT " : "UPDATE ");
      sQuery += "criteria_dep SET FK_Criteria=@FK_Criteria, Owner=@Owner, OwnerKey=@OwnerKey," +
        "Test=@Test, Operation=@Operation, Field=@Field, ValueType=@ValueType, Value=@Value";

      NonQuery nonQuery = SetupSave(inConnMgr, ref sQuery);

      nonQuery.AddInputParameter("@FK_Criteria", inCriteria.Key);
      nonQuery.AddInputParameter("@Owner", (int)Owner);
      nonQuery.AddInputParameter("@OwnerKey", OwnerKey);
      nonQuery.AddInputParameter("@Test", Test);
      nonQuery.AddInputParameter("@Operation", (int)SelectedOp);
      // A missing field is saved as a null parameter rather than dereferenced.
      nonQuery.AddInputParameter("@Field", Field == null ? null : Field.Key);
      nonQuery.AddInputParameter("@ValueType", (int)Value.ValueType);

      // Each typed value is flattened to text. eDate keeps only the short date string, so any time
      // part is lost on save, while eDateTime keeps the full ToString form; enums save just their
      // Code.
      switch (Value.ValueType) {
        case TestValue.EValueTypes.eString:
          nonQuery.AddInputParameter("@Value", (Value as TestValue<string>).Value);
          break;
        case TestValue.EValueTypes.eBool:
          nonQuery.AddInputParameter("@Value", (Value as TestValue<bool>).Value.ToString());
          break;
        case TestValue.EValueTypes.eNumeric:
          nonQuery.AddInputParameter("@Value", (Value as TestValue<decimal>).Value.ToString());
          break;
        case TestValue.EValueTypes.eDate:
          nonQuery.AddInputParameter("@Value", (Value as TestValue<DateTime>).Value.ToShortDateString());
          break;
        case TestValue.EValueTypes.eDateTime:
          nonQuery.AddInputParameter("@Value", (Value as TestValue<DateTime>).Value.ToString());
          break;
        case TestValue.EValueTypes.eEnum:
          nonQuery.AddInputParameter("@Value", (Value as TestValue<TestEnumValue>).Value.Code.ToString());
          break;
        case TestValue.EValueTypes.eTableRef:
          nonQuery.AddInputParameter("@Value", (Value as TestValue_TableRef).Value);
          break;
        case TestValue.EValueTypes.ePeriod:
          nonQuery.AddInputParameter("@Value", (Value as TestValue_Period).Value);
          break;
      }

      // Key is replaced by whatever Run returns for the current Key.
      Key = nonQuery.Run(Key);
      nonQuery.Close();

      // Changed is cleared only after Run and Close return; New is not touched here.
      Changed = false;
    }
  }

  /// <summary>
  /// The query text is passed by ref so the caller's string also carries the WHERE clause. The key
  /// parameters are added only when that clause was appended, keeping the text and the parameters
  /// in step.
  /// </summary>
  protected virtual NonQuery SetupSave(ConnMgr inConnMgr, ref string sql) {
    if (!New) {
      sql = sql + " WHERE " + PrimaryKey.WhereClause;
    }

    NonQuery retVal = new NonQuery(inConnMgr, sql);

    if (!New) {
      Key.AddWhereParms(retVal);
    }
    return retVal;
  }

  /// <summary>
  /// The enum entry gets an empty name and only the stored code.
  /// </summary>
  protected virtual void LoadedEnumValue(int inCode) {
    Value = new TestValue_Enum(new TestEnumValue("", inCode));
  }

  /// <summary>
  /// Builds a field that holds only the stored key, with an empty name.
  /// </summary>
  protected virtual void LoadedFieldValue(PrimaryKey inFieldKey) {
    mField = new TestField(inFieldKey, "");
  }

  public abstract CriteriaDeps Clone();

  public virtual void DoSelect() {
    // Nothing to do ... well, it is virtual
  }

  /// <summary>
  /// The dialog is seeded with the current value only when it is already a period; otherwise it
  /// gets null. Cancel returns early, leaving Value untouched.
  /// </summary>
  protected virtual void DoSelectPeriod() {
    TestValue_Period value = null;
    if (Value is TestValue_Period)
      value = Value as TestValue_Period;

    SelectPeriod dialog = new SelectPeriod(value);
    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
      return;

    Value = value;
  }

  /// <summary>
  /// Rows already gathered in PrepData are used first. Only a null result falls through to the
  /// query, so an empty cached list counts as an answer. inTable and inOwnerKeyField are pasted
  /// into the SQL text, so they must be table and column names, not user input.
  /// </summary>
  protected List<DataRow> GetRows(ConnMgr inConnMgr, PrepData inPrepData, string inTag, PrimaryKey inEmployeeKey, string inOwnerKeyField, string inTable) {
    List<DataRow> retVal = null;

    if (inPrepData != null) {
      retVal = inPrepData.GetRows(inTag, inEmployeeKey, inOwnerKeyField, OwnerKey);
    }

    if (retVal == null) {
      string sql = "SELECT * FROM " + inTable + " WHERE FK_Employees=@FK_Employees";
      // The owner-key filter is added only when both a key and a column name exist, and the same
      // test guards its parameter below so that SQL and parameters agree.
      if (OwnerKey != null && inOwnerKeyField != null) {
        sql += " AND " + inOwnerKeyField + "=@OwnerKey";
      }
      Query query = new Query(inConnMgr, sql, inTable, false);
      query.AddInputParameter("@FK_Employees", inEmployeeKey);
      if (OwnerKey != null && inOwnerKeyField != null) {
        query.AddInputParameter("@OwnerKey", OwnerKey);
      }
      DataTable dataTable = query.Run();
      query.Close();

      // Get these out of there quick so we can get going again...
      retVal = new List<DataRow>(dataTable.Rows.Count);
      foreach (DataRow row in dataTable.Rows) {
        retVal.Add(row);
      }
    }
    return retVal;
  }

  /// <summary>
  /// Same lookup as above, with extra select columns and joins. inFields must not be null because
  /// its Length is read, and an empty string adds nothing. inJoins is appended directly after the
  /// table name, so it needs its own leading space, as in " JOIN t2 ON ...".
  /// </summary>
  protected List<DataRow> GetRows(ConnMgr inConnMgr, PrepData inPrepData, string inTag, PrimaryKey inEmployeeKey,
    string inOwnerKeyField, string inTable, string inFields, string inJoins) {
    List<DataRow> retVal = null;

    if (inPrepData != null) {
      retVal = inPrepData.GetRows(inTag, inEmployeeKey, inOwnerKeyField, OwnerKey);
    }

    if (retVal == null) {
      string sql = "SELECT *" + (inFields.Length > 0 ? "," + inFields : "") + " FROM " + inTable + inJoins + " WHERE FK_Employees=@FK_Employees";
      if (OwnerKey != null && inOwnerKeyField != null) {
        sql += " AND " + inOwnerKeyField + "=@OwnerKey";
      }
      Query query = new Query(inConnMgr, sql, inTable, false);
      query.AddInputParameter("@FK_Employees", inEmployeeKey);
      if (OwnerKey != null && inOwnerKeyField != null) {
        query.AddInputParameter("@OwnerKey", OwnerKey);
      }
      DataTable dataTable = query.Run();
      query.Close();

      // Get these out of there quick so we can get going again...
      retVal = new List<DataRow>(dataTable.Rows.Count);
      foreach (DataRow row in dataTable.Rows) {
        retVal.Add(row);
      }
    }
    return retVal;
  }

  /// <summary>
  /// A null column value is treated as "", so eEmpty matches null. eEqualTo, eNotEqual and the
  /// ordering operators ignore case, while BeginsWith, Contains and EndsWith are case sensitive.
  /// Any operator not listed, including eEqual, returns false.
  /// </summary>
  protected bool DoCompare(string c, TestValue_String v) {
    if (c == null)
      c = "";

    switch (SelectedOp) {
      case EOperations.eBeginsWith:
        return c.StartsWith(v.Value);
      case EOperations.eContains:
        return c.Contains(v.Value);
      case EOperations.eEmpty:
        return c.Length == 0;
      case EOperations.eEndsWith:
        return c.EndsWith(v.Value);
      case EOperations.eEqualTo:
        return string.Compare(c, v.Value, true) == 0;
      case EOperations.eNotEqual:
        return string.Compare(c, v.Value, true) != 0;
      case EOperations.eEqualToCS:
        return string.Compare(c, v.Value, false) == 0;
      case EOperations.eGreaterThan:
        return string.Compare(c, v.Value, true) > 0;
      case EOperations.eGreaterOrEqual:
        return string.Compare(c, v.Value, true) >= 0;
      case EOperations.eLessThan:
        return string.Compare(c, v.Value, true) < 0;
      case EOperations.eLessOrEqual:
        return string.Compare(c, v.Value, true) <= 0;
    }
    return false;
  }

  protected bool DoCompare(decimal c, TestValue_Numeric v) {
    return DoCompare(c, v.Value);
  }

  protected bool DoCompare(decimal c, decimal v) {
    return DoCompare(c, v, SelectedOp);
  }

  /// <summary>
  /// Takes the operator explicitly so callers can compare with something other than SelectedOp;
  /// operators other than the six listed return false.
  /// </summary>
  protected bool DoCompare(decimal c, decimal v, EOperations inOp) {
    switch (inOp) {
      case EOperations.eEqual:
        return c == v;
      case EOperations.eNotEqual:
        return c != v;
      case EOperations.eGreaterThan:
        return c > v;
      case EOperations.eGreaterOrEqual:
        return c >= v;
      case EOperations.eLessThan:
        return c < v;
      case EOperations.eLessOrEqual:
        return c <= v;
    }
    return false;
  }

  /// <summary>
  /// Only the column value is cut to its date, e.g. 14:30 on a day becomes 00:00 that day. v.Value
  /// is compared as it is, so eEqual matches only when v holds no time part.
  /// </summary>
  protected bool DoCompare(DateTime c, TestValue_Date v) {
    c = c.Date;

    switch (SelectedOp) {
      case EOperations.eEqual:
        return c == v.Value;
      case EOperations.eNotEqual:
        return c != v.Value;
      case EOperations.eLessThan:
        return c < v.Value;
      case EOperations.eLessOrEqual:
        return c <= v.Value;
      case EOperations.eGreaterThan:
        return c > v.Value;
      case EOperations.eGreaterOrEqual:
        return c >= v.Value;
    }
    return false;
  }

  /// <summary>
  /// Compares full timestamps, so values that differ by any time part are not equal.
  /// </summary>
  protected bool DoCompare(DateTime c, TestValue_DateTime v)
  {
    switch (SelectedOp) {
      case EOperations.eEqual:
        return c == v.Value;
      case EOperations.eNotEqual:
        return c != v.Value;
      case EOperations.eLessThan:
        return c < v.Value;
      case EOperations.eLessOrEqual:
        return c <= v.Value;
      case EOperations.eGreaterThan:
        return c > v.Value;
      case EOperations.eGreaterOrEqual:
        return c >= v.Value;
    }
    return false;
  }

  protected bool DoCompare(DateTime c, DateTime v) {
    switch (SelectedOp) {
      case EOperations.eEqual:
        return c == v;
      case EOperations.eNotEqual:
        return c != v;
      case EOperations.eLessThan:
        return c < v;
      case EOperations.eLessOrEqual:
        return c <= v;
      case EOperations.eGreaterThan:
        return c > v;
      case EOperations.eGreaterOrEqual:
        return c >= v;
    }
    return false;
  }

  protected bool DoCompare(bool c, bool v) {
    switch (SelectedOp) {
      case EOperations.eEqual:
        return c == v;
      case EOperations.eNotEqual:
        return c != v;
    }
    return false;
  }

  /// <summary>
  /// The span is measured in seconds and is negative when end is before start.
  /// </summary>
  public bool DoCompare(DateTime start, DateTime end, TestValue_Period v) {
    var diff = end - start;
    var length = (decimal)diff.TotalSeconds;
    return DoCompare(length, TestValue_Period.EDuration.eSeconds, v);
  }

  /// <summary>
  /// Tests a length against a period whose ends may be open. eEqual means "inside the period" and
  /// eNotEqual "outside". With both ends set, eLess operators compare against the start and
  /// eGreater operators against the end. Example: start 1 hour, end 2 hours, length 5400 s gives
  /// eEqual true, eGreaterThan false and eLessThan false.
  /// </summary>
  public bool DoCompare(decimal inLength, TestValue_Period.EDuration inDuration, TestValue_Period v) {
    // A period with neither end set matches nothing for any operator.
    if (
      v.Start.Duration == TestValue_Period.EDuration.eNone &&
        v.End.Duration == TestValue_Period.EDuration.eNone
    ) {
      return false;
    }

    // Everything is compared in seconds, so the length is first converted from the unit the caller
    // gave.
    decimal lengthSec = TestValue_Period.SValue.DurationAs(inLength, inDuration, TestValue_Period.EDuration.eSeconds);
    decimal endSec, startSec;

    // With only an end, eEqual means "at most end" and both eLess operators always return false.
    if (v.Start.Duration == TestValue_Period.EDuration.eNone) {
      endSec = v.End.DurationAs(TestValue_Period.EDuration.eSeconds);
      switch (SelectedOp) {
        case EOperations.eEqual:
          return lengthSec <= endSec;
        case EOperations.eNotEqual:
          return lengthSec > endSec;
        case EOperations.eLessThan:
          return false;
        case EOperations.eLessOrEqual:
          return false;
        case EOperations.eGreaterThan:
          return lengthSec > endSec;
        case EOperations.eGreaterOrEqual:
          return lengthSec >= endSec;
      }
    }
    else if (v.End.Duration == TestValue_Period.EDuration.eNone) {
      startSec = v.Start.DurationAs(TestValue_Period.EDuration.eSeconds);
      switch (SelectedOp) {
        case EOperations.eEqual:
          return lengthSec >= startSec;
        case EOperations.eNotEqual:
          return lengthSec < startSec;
        case EOperations.eLessThan:
          return lengthSec < startSec;
        case EOperations.eLessOrEqual:
          return lengthSec <= startSec;
        case EOperations.eGreaterThan:
          return lengthSec > startSec;
        case EOperations.eGreaterOrEqual:
          return lengthSec >= startSec;
      }
    }
    else {
      startSec = v.Start.DurationAs(TestValue_Period.EDuration.eSeconds);
      endSec = v.End.DurationAs(TestValue_Period.EDuration.eSeconds);
      switch (SelectedOp) {
        case EOperations.eEqual:
          return lengthSec >= startSec && lengthSec <= endSec;
        case EOperations.eNotEqual:
          return lengthSec < startSec || lengthSec > endSec;
        case EOperations.eLessThan:
          return lengthSec < startSec;
        case EOperations.eLessOrEqual:
          return lengthSec <= startSec;
        case EOperations.eGreaterThan:
          return lengthSec > endSec;
        case EOperations.eGreaterOrEqual:
          return lengthSec >= endSec;
      }
    }

    return false;
  }
  }
