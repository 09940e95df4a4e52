/*
 * Binds a note-entry rich text box, a history panel and a few buttons on a form to the notes
 * stored for one owner. LoadData or LoadDataAsync records the owner and owner key, then fills the
 * panel with one note control per stored note, using the control type chosen by NoteFormat.
 * Changing NoteFormat or ReverseOrder reloads with the stored owner. The add buttons first ask
 * GetKeyHandler for the owner key when a handler is set. They then build a note control from the
 * box's RTF, place it in the panel and raise NotifyNoteAdded. Text still in the box when the
 * parent form closes is stored as a new note for the current owner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ.Sales
{
  internal class NotesManager
  {
    public enum ENoteFormat
    {
      eNormal,
      eSimple
    }

    /// <summary>
    /// Returns the owner key that a new note attaches to. The add handlers store the result in
    /// mOwnerKey, and a null result cancels the add.
    /// </summary>
    public delegate PrimaryKey GetKeyForNewNote(NotesManager inNoteManager);
    /// <summary>
    /// Raised after an add button has placed a new note control, with that control as the argument.
    /// </summary>
    public delegate void NoteAddedDelegate(NotesManager inNotesManager, OneNoteBase inNote);

    private ConnMgr mConnMgr = null;
    private PrimaryKey.EOwner mOwner;
    private PrimaryKey mOwnerKey;
    /// <summary>
    /// Picks OneNote or OneNote_Simple for every note control this class creates.
    /// </summary>
    private ENoteFormat mNoteFormat = ENoteFormat.eNormal;
    private Notes.EPerms mPerms;
    /// <summary>
    /// When true, new controls go to the top of the panel through
    /// PanelHelper.InsertNewControlAtTop. Otherwise they go through PanelHelper.InsertNewControl.
    /// </summary>
    private bool mReverseOrder = false;

    private Form mParentForm = null;
    private RichTextBox mRTFField = null;
    private Panel mHistoryPanel = null;
    private Button mAddNoteButton = null;
    private Button mClearFieldButton = null;
    /// <summary>
    /// Set only through the AddContactButton property, not by the constructor.
    /// </summary>
    private Button mAddContactButton = null;

    /// <summary>
    /// When null, the add handlers use whatever mOwnerKey the last load left.
    /// </summary>
    private GetKeyForNewNote GetKeyHandler;
    public NoteAddedDelegate NotifyNoteAdded = null;

    public NotesManager(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner,
      GetKeyForNewNote inGetKeyHandler, Notes.EPerms inPerms, Form inParentForm,
      RichTextBox inRTFField, Panel inHistoryPanel, 
      Button inAddNoteButton, Button inClearFieldButton, bool inReverseOrder = false)
    {
      mConnMgr = inConnMgr;
      mOwner = inOwner;
      GetKeyHandler = inGetKeyHandler;
      mPerms = inPerms;
      mReverseOrder = inReverseOrder;

      mParentForm = inParentForm;
      mRTFField = inRTFField;
      mHistoryPanel = inHistoryPanel;
      mAddNoteButton = inAddNoteButton;
      mClearFieldButton = inClearFieldButton;

      if (mParentForm != null)
        mParentForm.FormClosing += new FormClosingEventHandler(mParentForm_FormClosing);
      if (mHistoryPanel != null)
      {
        // Empties the panel so that it holds only note controls added by this class.
        mHistoryPanel.Controls.Clear();
        mHistoryPanel.AutoScroll = true;
      }
      if (mAddNoteButton != null)
        mAddNoteButton.Click += new EventHandler(mAddNoteButton_Click);
      if (mClearFieldButton != null)
        mClearFieldButton.Click += new EventHandler(mClearFieldButton_Click);
    }

    public bool ReverseOrder
    {
      get { return mReverseOrder; }
      // Reloads only when the value actually changes. The reload queries with the stored owner and
      // key, and the key is null before the first load.
      set
      {
        if (mReverseOrder == value)
          return;
        mReverseOrder = value;
        Reload();
      }
    }

    public ENoteFormat NoteFormat
    {
      get { return mNoteFormat; }
      set
      {
        if (mNoteFormat == value)
          return;
        mNoteFormat = value;
        Reload();
      }
    }

    public PrimaryKey.EOwner Owner
    {
      get { return mOwner; }
    }

    public PrimaryKey OwnerKey
    {
      get { return mOwnerKey; }
    }

    public Button AddContactButton
    {
      get { return mAddContactButton; }
      // Attaches the contact handler to the assigned button. A null assignment just leaves no
      // contact button.
      set 
      { 
        mAddContactButton = value;
        if (mAddContactButton != null)
          mAddContactButton.Click += new EventHandler(mAddContactButton_Click);
      }
    }

    private void mAddContactButton_Click(object sender, EventArgs e)
    {
      if (GetKeyHandler != null)
      {
        // The returned key replaces mOwnerKey, so later reloads also use it.
        mOwnerKey = GetKeyHandler(this);
        if (mOwnerKey == null)
          return;
      }
      // Creates the note with the contact flag and normal priority. Normal priority means no
      // SetPriority call is made.
      OneNoteBase note = AddNewNoteToHist(Notes.EFlags.eContact, Notes.EPriority.eNormal);
      if (mRTFField != null)
        mRTFField.Clear();
      // note is null when the box was empty, so nothing is announced.
      if (note != null && NotifyNoteAdded != null)
        NotifyNoteAdded(this, note);
    }

    /// <summary>
    /// Loads the note record by key and appends it as a control, which lets code elsewhere that
    /// created a note show it here.
    /// </summary>
    public void NoteAdded(PrimaryKey inNoteKey)
    {
      Notes raw = new Notes(mConnMgr, inNoteKey);
      AddNoteToHist(raw);
    } // NoteAdded

    /// <summary>
    /// Removes only the controls; the owner and key stay as they were.
    /// </summary>
    public void ClearData()
    {
      if (mHistoryPanel != null)
        mHistoryPanel.Controls.Clear();
    } // ClearData

    public void Reload()
    {
      LoadData(mOwner, mOwnerKey);
    }

    /// <summary>
    /// Clearing and storing the owner happen before the await, so the panel is empty while the
    /// query runs. Being async void, callers cannot await it or catch its exceptions.
    /// </summary>
    public async void LoadDataAsync(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
    {
      ClearData();

      mOwner = inOwner;
      mOwnerKey = inOwnerKey;

      List<Notes> notes = await Notes.GetNotesAsync(mConnMgr, mOwner, mOwnerKey, false);
      // Unlike LoadData, this version runs the query before checking for a panel.
      if (mHistoryPanel == null)
        return;
      mHistoryPanel.SuspendLayout();
      // Clears again after the await. This drops controls added while the query ran, such as
      // through NoteAdded. If two loads overlap, the one finishing last decides the panel's
      // contents.
      mHistoryPanel.Controls.Clear();
      foreach (Notes note in notes)
      {
        AddNoteToHist(note);
      } // foreach
      mHistoryPanel.ResumeLayout();
    } // LoadDataAsync

    /// <summary>
    /// Synchronous load. It returns before querying when there is no panel.
    /// </summary>
    public void LoadData(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
    {
      ClearData();

      mOwner = inOwner;
      mOwnerKey = inOwnerKey;

      if (mHistoryPanel == null)
        return;
      List<Notes> notes = Notes.GetNotes(mConnMgr, mOwner, mOwnerKey, true);
      // SuspendLayout/ResumeLayout batch the layout work so the panel is not re-laid out once per
      // added note.
      mHistoryPanel.SuspendLayout();
      foreach (Notes note in notes)
      {
        AddNoteToHist(note);
      } // foreach
      mHistoryPanel.ResumeLayout();
    } // LoadData

    /// <summary>
    /// Wraps an already loaded record in a control of the current format. With no panel, the
    /// control is still built and returned, just not placed.
    /// </summary>
    private OneNoteBase AddNoteToHist(Notes inNote)
    {
      OneNoteBase note = null;
      switch (mNoteFormat)
      {
        case ENoteFormat.eNormal:
          note = new OneNote(mConnMgr, inNote, mPerms);
          break;
        case ENoteFormat.eSimple:
          note = new OneNote_Simple(mConnMgr, inNote, mPerms);
          break;
      } // switch
      if (mHistoryPanel != null)
      {
        if (ReverseOrder)
          PanelHelper.InsertNewControlAtTop(note, mHistoryPanel);
        else
          PanelHelper.InsertNewControl(note, mHistoryPanel);
      }
      return note;
    } // AddNoteToHist

    /// <summary>
    /// Builds the control from a note key instead of a record. The OneNote key constructor loads
    /// the record itself. Unlike the record overload, it does nothing without a panel.
    /// </summary>
    private void AddNoteToHist(PrimaryKey inNoteKey)
    {
      if (mHistoryPanel == null)
        return;
      OneNoteBase note = null;
      switch (mNoteFormat)
      {
        case ENoteFormat.eNormal:
          note = new OneNote(mConnMgr, inNoteKey, mPerms);
          break;
        case ENoteFormat.eSimple:
          note = new OneNote_Simple(mConnMgr, inNoteKey, mPerms);
          break;
      } // switch
      if (ReverseOrder)
        PanelHelper.InsertNewControlAtTop(note, mHistoryPanel);
      else
        PanelHelper.InsertNewControl(note, mHistoryPanel);
    } // AddNoteToHist

    /// <summary>
    /// Uses the given text instead of the box. A null or empty string yields null. The trailing
    /// true asks the control to save the new note during construction.
    /// </summary>
    private OneNoteBase AddNewNoteToHist(string inText)
    {
      if (inText == null || inText.Length == 0)
        return null;
      OneNoteBase note = null;
      switch (mNoteFormat)
      {
        case ENoteFormat.eNormal:
          note = new OneNote(mConnMgr, mOwner, mOwnerKey, inText, mPerms, true);
          break;
        case ENoteFormat.eSimple:
          note = new OneNote_Simple(mConnMgr, mOwner, mOwnerKey, inText, mPerms, true);
          break;
      } // switch
      if (mHistoryPanel != null)
      {
        if (ReverseOrder)
          PanelHelper.InsertNewControlAtTop(note, mHistoryPanel);
        else
          PanelHelper.InsertNewControl(note, mHistoryPanel);
      }
      return note;
    } // AddNewNoteToHist

    private OneNoteBase AddNewNoteToHist()
    {
      // The emptiness test uses Text but the note stores Rtf. A box with formatting and no visible
      // characters therefore counts as empty.
      if (mRTFField == null || mRTFField.Text.Length == 0)
        return null;
      OneNoteBase note = null;
      switch (mNoteFormat)
      {
        case ENoteFormat.eNormal:
          note = new OneNote(mConnMgr, mOwner, mOwnerKey, mRTFField.Rtf, mPerms, true);
          break;
        case ENoteFormat.eSimple:
          note = new OneNote_Simple(mConnMgr, mOwner, mOwnerKey, mRTFField.Rtf, mPerms, true);
          break;
      } // switch
      if (mHistoryPanel != null)
      {
        if (ReverseOrder)
          PanelHelper.InsertNewControlAtTop(note, mHistoryPanel);
        else
          PanelHelper.InsertNewControl(note, mHistoryPanel);
      }
      return note;
    } // AddNewNoteToHist

    private OneNoteBase AddNewNoteToHist(Notes.EFlags inFlags, Notes.EPriority inPriority)
    {
      if (mRTFField == null || mRTFField.Text.Length == 0)
        return null;
      OneNoteBase note = null;
      switch (mNoteFormat)
      {
        case ENoteFormat.eNormal:
          note = new OneNote(mConnMgr, mOwner, mOwnerKey, mRTFField.Rtf, mPerms, true);
          break;
        case ENoteFormat.eSimple:
          note = new OneNote_Simple(mConnMgr, mOwner, mOwnerKey, mRTFField.Rtf, mPerms, true);
          break;
      } // switch

      // Priority and flag are applied after the constructor has already run with inSaveNow true.
      if (inPriority != Notes.EPriority.eNormal)
        note.SetPriority(inPriority);
      if (inFlags != Notes.EFlags.eNone)
        note.SetFlag(inFlags, true);

      if (mHistoryPanel != null)
      {
        if (ReverseOrder)
          PanelHelper.InsertNewControlAtTop(note, mHistoryPanel);
        else
          PanelHelper.InsertNewControl(note, mHistoryPanel);
      }
      return note;
    } // AddNewNoteToHist

    private void mParentForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Stores leftover box content as a normal-priority note with no flags for the last owner
      // key, without consulting GetKeyHandler.
      if (mRTFField != null && mRTFField.Text.Length > 0)
        Notes.CreateNote(mConnMgr, mRTFField.Rtf, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, mOwner, mOwnerKey);
    }

    private void mClearFieldButton_Click(object sender, EventArgs e)
    {
      if (mRTFField != null)
        mRTFField.Clear();
    }

    private void mAddNoteButton_Click(object sender, EventArgs e)
    {
      if (GetKeyHandler != null)
      {
        // A null key from the handler aborts before anything is added.
        mOwnerKey = GetKeyHandler(this);
        if (mOwnerKey == null)
          return;
      }
      OneNoteBase note = AddNewNoteToHist();
      // Clears the box even when nothing was added, for example when only formatting was present.
      mRTFField.Clear();
      if (note != null && NotifyNoteAdded != null)
        NotifyNoteAdded(this, note);
    }
  } // class NotesManager
} // HQ.Sales
