/*
 * Wraps WinForms list items, tree nodes, menu items and column headers so each can carry a
 * PrimaryKey, and in the generic forms a typed payload, next to its display text. The list items
 * and tree nodes also hold New, Changed, Deleted and InitialCheck flags. New starts true when no
 * key is given and false when the key is built from a DataRow. PKItemComparer orders PKListItems
 * by the text of one column. PKValue pairs a row's key with one typed column value, shown through
 * ToString.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace HQ {

  /// <summary>
  /// List row bound to a record key. Apart from the constructors and Key, only the property setters
  /// change the state flags.
  /// </summary>
  public class PKListItem : ListViewItem, IPKItem {

    /// <summary>
    /// Signature used to call SetItems again on the ListView's UI thread.
    /// </summary>
    public delegate void SetItemsDelegate(string inText, string[] inItems);
    private PrimaryKey mKey;
    protected bool mNew;
    protected bool mChanged;
    protected bool mDeleted;
    protected bool mInitialCheck;

    /// <summary>
    /// An item built without a key has a null key and starts as New.
    /// </summary>
    public PKListItem(string inText) : base(inText) {
      mKey = null;
      mNew = true;
    }
    public PKListItem(string inText, string inItem1) : base(inText) {
      mKey = null;
      mNew = true;
      // Goes through the virtual SetItems, so the text becomes the first column and inItem1 the
      // second.
      SetItems(inText, new string[] {inItem1});
    }
    public PKListItem(string[] inItems) : base(inItems) {
      mKey = null;
      mNew = true;
    }
    public PKListItem(PrimaryKey inKey) : base("") {
      mKey = inKey;
      // New is true exactly when the key passed in is null.
      mNew = inKey == null;
    }
    public PKListItem(PrimaryKey inKey, string inText) : base(inText) {
      mKey = inKey;
      mNew = inKey == null;
    }
    public PKListItem(PrimaryKey inKey, string[] inItems) : base(inItems) {
      mKey = inKey;
      mNew = inKey == null;
    }
    /// <summary>
    /// The key comes from the row, so the item is not New.
    /// </summary>
    public PKListItem(DataRow inRow) : base("") {
      mKey = new PrimaryKey(inRow);
      mNew = false;
    }
    public PKListItem(DataRow inRow, string inText) : base(inText) {
      mKey = new PrimaryKey(inRow);
      mNew = false;
    }
    public PKListItem(DataRow inRow, string[] inItems) : base(inItems) {
      // This overload treats a null row as no key, which gives a New item that still shows the
      // given texts.
      if (inRow == null) {
        mKey = null;
        mNew = true;
        return;
      }
      mKey = new PrimaryKey(inRow);
      mNew = false;
    }
    /// <summary>
    /// Copies the text, the sub-item texts, the key and the New, Changed and Deleted flags.
    /// InitialCheck is not copied.
    /// </summary>
    public PKListItem(PKListItem inItem) {
      this.SubItems.Clear();
      this.Text = inItem.Text;
      string[] items = new string[inItem.SubItems.Count];
      // Index 0 holds the item text, which is set separately above, so copying starts at 1.
      for (int i = 1; i < inItem.SubItems.Count; i++) {
        items[i] = inItem.SubItems[i].Text;
      }
      this.SubItems.AddRange(items);
      mKey = inItem.mKey;
      mNew = inItem.mNew;
      mChanged = inItem.mChanged;
      mDeleted = inItem.mDeleted;
    }

    public bool InitialCheck {
      get { return mInitialCheck; }
      set { mInitialCheck = value; } 
    }

    /// <summary>
    /// Does nothing here. It is virtual so derived items can supply their own refresh.
    /// </summary>
    public virtual void UpdateItems() {
    }

    /// <summary>
    /// Called from a non-UI thread while the item is in a ListView, it re-invokes itself
    /// synchronously on the control's thread and returns. If the current sub-item count already
    /// equals inItems.Length + 1, the texts are overwritten in place; otherwise the sub-items are
    /// cleared and rebuilt. Example: an item showing its text plus 2 columns is updated in place
    /// when given 2 strings, but is cleared and refilled when given 3. Any exception is swallowed.
    /// </summary>
    public virtual void SetItems(string inText, string[] inItems) {
      if (this.ListView != null) {
        if (this.ListView.InvokeRequired) {
          SetItemsDelegate d = new SetItemsDelegate(SetItems);
          object[] parameters = new object[] { inText, inItems };
          this.ListView.Invoke(d, parameters);
          return;
        }
      }
      try {
        if (inItems == null) {
          this.SubItems.Clear();
          this.SubItems[0].Text = inText;
          return;
        }
        // The count includes the item text at index 0, hence the + 1.
        if (this.SubItems.Count != inItems.Length + 1) {
          this.SubItems.Clear();
          this.SubItems[0].Text = inText;
          if (inItems != null) this.SubItems.AddRange(inItems);
          return;
        }
        this.SubItems[0].Text = inText;
        for (int i = 0; i < inItems.Length; i++) {
          this.SubItems[i + 1].Text = inItems[i];
        }
      }
      catch {
      }

    }

    /// <summary>
    /// Treats inItems[0] as the item text and the rest as columns, so {"A","B","C"} gives text A
    /// with columns B and C. Unlike the other overload, it always rebuilds and never marshals to
    /// the UI thread. An empty array fails on inItems[0], and that exception is swallowed.
    /// </summary>
    public void SetItems(string[] inItems) {
      try {
        this.SubItems.Clear();
        if (inItems == null) return;
        this.SubItems[0].Text = inItems[0];
        string[] items = new string[inItems.Length - 1];
        for (int i = 0; i < inItems.Length - 1; i++) {
          items[i] = inItems[i + 1];
        }
        this.SubItems.AddRange(items);
      }
      catch {
      }

    }

    /// <summary>
    /// Assigning a key also recomputes New, so setting the key to null marks the item New again.
    /// </summary>
    public PrimaryKey Key {
      get { return mKey; }
      set {
        mKey = value;
        mNew = mKey == null;
      }
    }
    public bool New {
      get {
        return mNew;
      }
      set {
        mNew = value;
      }
    }
    public bool Changed {
      get {
        return mChanged;
      }
      set {
        mChanged = value;
      }
    }
    public bool Deleted {
      get {
        return mDeleted;
      }
      set {
        mDeleted = value;
      }
    }

    /// <summary>
    /// Returning Text lets the item show its caption wherever it is converted to a string.
    /// </summary>
    public override string ToString() {
      return this.Text;
    }
  }

  /// <summary>
  /// List item that carries a second PrimaryKey besides its own. The second key has no effect on
  /// New.
  /// </summary>
  public class PKListItem2 : PKListItem {
    private PrimaryKey mOtherKey;

    public PKListItem2(string inText, PrimaryKey inOtherKey) : base(inText) {
      mOtherKey = inOtherKey;
    }
    public PKListItem2(PrimaryKey inKey, PrimaryKey inOtherKey) : base(inKey) {
      mOtherKey = inOtherKey;
    }
    public PKListItem2(PrimaryKey inKey, string inText, PrimaryKey inOtherKey) : base(inKey, inText) {
      mOtherKey = inOtherKey;
    }
    public PKListItem2(PrimaryKey inKey, string[] inItems, PrimaryKey inOtherKey) : base(inKey, inItems) {
      mOtherKey = inOtherKey;
    }
    public PKListItem2(DataRow inRow, PrimaryKey inOtherKey) : base(inRow) {
      mOtherKey = inOtherKey;
    }
    public PKListItem2(DataRow inRow, string inText, PrimaryKey inOtherKey) : base(inRow, inText) {
      mOtherKey = inOtherKey;
    }
    public PKListItem2(DataRow inRow, string[] inItems, PrimaryKey inOtherKey) : base(inRow, inItems) {
      mOtherKey = inOtherKey;
    }
    public PKListItem2(PKListItem2 inItem) : base(inItem) {
      mOtherKey = inItem.mOtherKey;
    }

    public PrimaryKey OtherKey {
      get {
        return mOtherKey;
      }
      set {
        mOtherKey = value;
      }
    }
  }

  /// <summary>
  /// List item with a typed payload. Only the (string, T) constructor and the copy constructor set
  /// Data; every other constructor leaves it at default(T).
  /// </summary>
  public class PKListItem<T> : PKListItem {
    private T mData;

    public PKListItem(string inText) : base(inText) { }
    public PKListItem(string inText, T inData) : base(inText) {
      mData = inData;
    }
    public PKListItem(PrimaryKey inKey) : base(inKey) { }
    public PKListItem(PrimaryKey inKey, string inText) : base(inKey, inText) { }
    public PKListItem(PrimaryKey inKey, string[] inItems) : base(inKey, inItems) { }
    public PKListItem(DataRow inRow) : base(inRow) { }
    public PKListItem(DataRow inRow, string inText) : base(inRow, inText) { }
    public PKListItem(DataRow inRow, string[] inItems) : base(inRow, inItems) { }
    public PKListItem(PKListItem<T> inItem) : base(inItem) {
      mData = inItem.mData;
    }

    public T Data {
      get {
        return mData;
      }
      set {
        mData = value;
      }
    }
  }


  /// <summary>
  /// Tree node counterpart of PKListItem, with the same key and the same New, Changed, Deleted and
  /// InitialCheck state.
  /// </summary>
  public class PKTreeNode : TreeNode {
    protected PrimaryKey mKey;
    protected bool mNew;
    protected bool mChanged;
    protected bool mDeleted;
    protected bool mInitialCheck;

    public PKTreeNode(string inText) : base(inText) {
      mKey = null;
      mNew = true;
    }
    public PKTreeNode(PrimaryKey inKey) : base("") {
      mKey = inKey;
      mNew = inKey == null;
    }
    public PKTreeNode(PrimaryKey inKey, string inText) : base(inText) {
      mKey = inKey;
      mNew = inKey == null;
    }
    public PKTreeNode(DataRow inRow) : base("") {
      mKey = new PrimaryKey(inRow);
      mNew = false;
    }
    public PKTreeNode(DataRow inRow, string inText) : base(inText) {
      mKey = new PrimaryKey(inRow);
      mNew = false;
    }
    /// <summary>
    /// Copies only the text, the key and three flags. InitialCheck, child nodes and other node
    /// properties are not copied.
    /// </summary>
    public PKTreeNode(PKTreeNode inItem) {
      this.Text = inItem.Text;
      mKey = inItem.mKey;
      mNew = inItem.mNew;
      mChanged = inItem.mChanged;
      mDeleted = inItem.mDeleted;
    }

    public bool InitialCheck {
      get { return mInitialCheck; }
      set { mInitialCheck = value; } 
    }
    /// <summary>
    /// Unlike PKListItem.Key, assigning here always clears New, even when the value is null.
    /// </summary>
    public PrimaryKey Key {
      get { return mKey; }
      set {
        mKey = value;
        mNew = false;
      }
    }
    public bool New {
      get {
        return mNew;
      }
      set {
        mNew = value;
      }
    }
    public bool Changed {
      get {
        return mChanged;
      }
      set {
        mChanged = value;
      }
    }
    public bool Deleted {
      get {
        return mDeleted;
      }
      set {
        mDeleted = value;
      }
    }

    public override string ToString() {
      return this.Text;
    }
  }

  public class PKTreeNode<T> : PKTreeNode {
    public PKTreeNode(string inText) : base(inText) { }
    public PKTreeNode(PrimaryKey inKey) : base(inKey) { }
    public PKTreeNode(PrimaryKey inKey, string inText) : base(inKey, inText) { }
    public PKTreeNode(DataRow inRow) : base(inRow) { }
    public PKTreeNode(DataRow inRow, string inText) : base(inRow, inText) { }
    public PKTreeNode(PKTreeNode inItem) : base(inItem) {  }
  }

  /// <summary>
  /// Menu item that carries a PrimaryKey. The handler given to the constructor is attached as its
  /// Click handler.
  /// </summary>
  public class PKMenuItem : ToolStripMenuItem {
    protected PrimaryKey mKey;

    public PKMenuItem() : base() { }
    public PKMenuItem(string inText) : base(inText) {
      mKey = null;
    }
    public PKMenuItem(PrimaryKey inKey, string inText, EventHandler inHandler)
      : base(inText, null, inHandler) {
      mKey = inKey;
    }
    /// <summary>
    /// Hidden keeps the WinForms designer from writing this property into generated code.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public PrimaryKey Key {
      get { return mKey; }
      set { mKey = value; }
    }

  }

  public class PKMenuItem<T> : PKMenuItem {
    public PKMenuItem() : base() { }
    public PKMenuItem(string inText) : base(inText) { }
    public PKMenuItem(PrimaryKey inKey, string inText, EventHandler inHandler)
      : base(inKey, inText, inHandler) { }

    [System.ComponentModel.DesignerSerializationVisibility(
      System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public T Data {
      get;
      set;
    }
  }

  /// <summary>
  /// Menu item that carries an untyped object next to its Click handler.
  /// </summary>
  public class ObjectMenuItem : ToolStripMenuItem {
    private Object mObject;

    public ObjectMenuItem(Object inObject, string inText, EventHandler inHandler)
      : base(inText, null, inHandler) {
      mObject = inObject;
    }
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public Object Object {
      get { return mObject; }
      set { mObject = value; }
    }

  }

  /// <summary>
  /// Typed form of ObjectMenuItem. It derives from ToolStripMenuItem directly, not from
  /// ObjectMenuItem, so it does not pass an ObjectMenuItem type test.
  /// </summary>
  public class ObjectMenuItem<T> : ToolStripMenuItem {
    private T mObject;

    public ObjectMenuItem(T inObject, string inText, EventHandler inHandler)
      : base(inText, null, inHandler) {
      mObject = inObject;
    }
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public T Object {
      get { return mObject; }
      set { mObject = value; }
    }
  }

  /// <summary>
  /// ObjectMenuItem with a second object slot.
  /// </summary>
  public class ObjectMenuItem2 : ObjectMenuItem {
    private Object mObject2;
    public ObjectMenuItem2(Object inObject, Object inObject2, string inText, EventHandler inHandler)
      : base(inObject, inText, inHandler) {
      mObject2 = inObject2;
    }
    [System.ComponentModel.DesignerSerializationVisibility(
    System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public Object Object2 {
      get { return mObject2; }
      set { mObject2 = value; }
    }

  }

  /// <summary>
  /// Keyed menu item with a CanEnable flag that defaults to true. Nothing in this class reads the
  /// flag, so it affects Enabled only through code that checks it.
  /// </summary>
  public class NORDADEXMenuItem : ToolStripMenuItem {
    private PrimaryKey mKey;
    private bool mCanEnable = true;

    public NORDADEXMenuItem(PrimaryKey inKey, string inText, EventHandler inHandler)
      : base(inText, null, inHandler) {
      mKey = inKey;
    }
    public NORDADEXMenuItem(string inText) : base(inText) {  }
    [System.ComponentModel.DesignerSerializationVisibility(
    System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public PrimaryKey Key {
      get { return mKey; }
      set { mKey = value; }
    }
    [System.ComponentModel.DesignerSerializationVisibility(
    System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public bool CanEnable {
      get { return mCanEnable; }
      set { mCanEnable = value; }
    }
  }

  public class NORDADEXMenuItem<T> : NORDADEXMenuItem {
    public NORDADEXMenuItem(string inText) : base(inText) {  }
    public NORDADEXMenuItem(PrimaryKey inKey, string inText, EventHandler inHandler)
      : base(inKey, inText, inHandler) { }

    [System.ComponentModel.DesignerSerializationVisibility(
    System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public T Data {
      get;
      set;
    }
  }



  /// <summary>
  /// Orders PKListItems by the text of one column, ignoring case.
  /// </summary>
  public class PKItemComparer : IComparer {
    protected int mColumn;

    public PKItemComparer(int inColumn) { mColumn = inColumn; }
    /// <summary>
    /// Also installs itself as the ListView's item sorter.
    /// </summary>
    public PKItemComparer(int inColumn, ListView inLVC) { 
      mColumn = inColumn;
      inLVC.ListViewItemSorter = this;
    }

    /// <summary>
    /// Both arguments must be PKListItems that have a sub-item at mColumn. When column 0 ties, the
    /// sort falls back to column 1, so two rows both titled "a" are ordered by their second column,
    /// which must then exist. Ties on any other column return 0.
    /// </summary>
    public int Compare(Object x, Object y) {
      PKListItem item1 = x as PKListItem;
      PKListItem item2 = y as PKListItem;
      int ret = String.Compare(item1.SubItems[mColumn].Text, item2.SubItems[mColumn].Text, true);
      if (ret == 0 && mColumn == 0)
        ret = String.Compare(item1.SubItems[1].Text, item2.SubItems[1].Text, true);
      return ret;
    }
  }

  /// <summary>
  /// Column header that carries a PrimaryKey; its text and width are set at construction.
  /// </summary>
  public class PKColumnHeader : ColumnHeader {
    protected PrimaryKey mKey;

    public PKColumnHeader(PrimaryKey inKey, string inText, int inWidth) {
      mKey = inKey;
      base.Text = inText;
      base.Width = inWidth;
    }
    [System.ComponentModel.DesignerSerializationVisibility(
    System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public PrimaryKey Key {
      get { return mKey; }
      set { mKey = value; }
    }
  }

  public class PKColumnHeader<T> : PKColumnHeader {
    public PKColumnHeader(PrimaryKey inKey, string inText, int inWidth)
      : base(inKey, inText, inWidth) { }

    [System.ComponentModel.DesignerSerializationVisibility(
    System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public T Data {
      get;
      set;
    }
  }

  /// <summary>
  /// Pairs a row's key with one column value, which ToString displays.
  /// </summary>
  public class PKValue<T> {

    public PrimaryKey Key {
      get;
      set;
    }

    public T Value {
      get;
      set;
    }
    public PKValue(DataRow inRow, string inValueField) {
      Key = new PrimaryKey(inRow);
      // This is an unboxing cast, so the column's stored type must match T. For example, a long
      // column read with T = int throws InvalidCastException.
      Value = (T)inRow[inValueField];
    }

    /// <summary>
    /// Copies the key and value from another PKValue; no data row is needed.
    /// </summary>
    public PKValue(PKValue<T> inValue) {
      Key = inValue.Key;
      Value = inValue.Value;
    }

    public override string ToString() {
      // Value must be non-null here.
      return this.Value.ToString();
    }
  }

}
