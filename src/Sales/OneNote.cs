/*
 * A single note control shown in the history panel. It has a title bar with the author, date, time
 * and any association, a rich text body, save and delete buttons, and call-center flag icons. Each
 * constructor obtains a Notes record in its own way (built from text, loaded by key, or passed
 * in). It then shows the text, sets the title, sizes the note and applies permissions through
 * SetupUI. Editing the body enables the save button. Saving writes plain text for call-center
 * notes and RTF otherwise, then disables save and refreshes the title.
 */
using System;
using System.Windows.Forms;

namespace HQ.Sales
{
  public partial class OneNote : OneNoteBase
  {
    /// <summary>
    /// Builds a record for a new note. Save image 1 marks it unsaved. When inSaveNow is set,
    /// DoSaveNote stores the note and switches back to image 0 before SetupUI runs.
    /// </summary>
    public OneNote(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inRTFNote, Notes.EPerms inPerms, bool inSaveNow)
      : base(inConnMgr, inPerms)
    {
      InitializeComponent();

      mNote = new Notes();
      mNote.Text = inRTFNote;
      mNote.Owner = inOwner;
      mNote.OwnerKey = inOwnerKey;

      // Assigning Rtf throws on text that is not RTF. The catch then shows the text as plain.
      try
      {
        t_Note.Rtf = mNote.Text;
      }
      catch
      {
        t_Note.Text = mNote.Text;
      }
      b_Save.ImageIndex = 1;
      SetTitle();
      if (inSaveNow)
        DoSaveNote();
      ResizeNote(t_Note);
      SetupUI();
    } // OneNote

    /// <summary>
    /// Loads the record from the database by its key.
    /// </summary>
    public OneNote(ConnMgr inConnMgr, PrimaryKey inNoteKey, Notes.EPerms inPerms)
      : base(inConnMgr, inPerms)
    {
      InitializeComponent();
      mNote = new Notes(mConnMgr, inNoteKey);
      try
      {
        t_Note.Rtf = mNote.Text;
      }
      catch
      {
        t_Note.Text = mNote.Text;
      }
      SetTitle();
      ShowFlags();
      ResizeNote(t_Note);
      SetupUI();
    } // OneNote

    public OneNote(ConnMgr inConnMgr, Notes inNote, Notes.EPerms inPerms)
      : base(inConnMgr, inPerms)
    {
      InitializeComponent();
      mNote = inNote;
      try
      {
        // RTF text begins with a brace, so other text skips the RTF attempt. The catch still
        // covers text that starts with "{" but is not valid RTF.
        if (mNote.Text.StartsWith("{"))
          t_Note.Rtf = mNote.Text;
        else
          t_Note.Text = mNote.Text;
      }
      catch
      {
        t_Note.Text = mNote.Text;
      }
      SetTitle();
      ShowFlags();
      ResizeNote(t_Note);
      SetupUI();
    } // OneNote

    /// <summary>
    /// Runs last in every constructor. Loading text into t_Note fires TextChanged, which enables
    /// save, so b_Save.Enabled = false here resets it.
    /// </summary>
    private void SetupUI()
    {
      // Without eEdit the body is read-only and the save button is hidden.
      t_Note.ReadOnly = (mPerms & Notes.EPerms.eEdit) == 0;
      b_Save.Visible = (mPerms & Notes.EPerms.eEdit) != 0;
      b_Save.Enabled = false;
      b_Delete.Visible = (mPerms & Notes.EPerms.eDelete) != 0;

      PrimaryKey.EOwner owner = mNote.Owner;
      // The call-center menu item is enabled only for the listed owner kinds.
      switch (owner)
      {
        case PrimaryKey.EOwner.eEmployee:
        case PrimaryKey.EOwner.eClient:
        case PrimaryKey.EOwner.eContact:
        case PrimaryKey.EOwner.eHotListItem:
        case PrimaryKey.EOwner.eProposal:
        case PrimaryKey.EOwner.eCallCenter:
          mi_UseCallCenter.Enabled = true;
          break;
        default:
          mi_UseCallCenter.Enabled = false;
          break;
      }
      
      // Adds an Edit Date item for holders of eEditDate. SetupUI runs once per constructor, so the
      // item is added once.
      if ((mPerms & Notes.EPerms.eEditDate) != 0)
      {
        ToolStripMenuItem mi = new ToolStripMenuItem("Edit Date", null, new EventHandler(HandleEditDate));
        contextMenuStrip1.Items.Add(mi);
      }
    } // SetupUI

    private void HandleEditDate(object sender, EventArgs e)
    {
      // Cancel leaves the date unchanged. Otherwise the new date is written through
      // Notes.UpdateNote and the title is rebuilt.
      GetOneDate gd = new GetOneDate("Select date and time for this note:", mNote.DateAdded, true);
      if (gd.ShowDialog() == DialogResult.Cancel)
        return;
      mNote.DateAdded = gd.Date;
      Notes.UpdateNote(mConnMgr, mNote);
      SetTitle();
    }

    private void SetTitle()
    {
      // Produces "<short date> @ <HH:mm> by <username>". A non-empty association is appended in
      // parentheses.
      this.l_Title.Text = string.Format("{1} @ {2} by {0}",
        mNote.Username, mNote.DateAdded.ToShortDateString(), mNote.DateAdded.ToString("HH:mm"));
      if (mNote.Association != null && mNote.Association.Length > 0)
        l_Title.Text = l_Title.Text + " (" + mNote.Association + ")";
      this.SetLabelColor();
      ShowFlags();
    } // SetTitle

    protected override void SetLabelColor()
    {
      mi_SetHighPriority.Checked = false;
      mi_SetLowPriority.Checked = false;
      mi_SetNormalPriority.Checked = false;

      // The label color comes from the base class's GetLabelColor. Exactly one priority item is
      // checked for low, normal or high, and any other priority leaves none checked.
      l_Title.BackColor = GetLabelColor();

      if ((mNote.Flags & Notes.EFlags.eContact) != 0)
      {
        switch (mNote.Priority)
        {
          case Notes.EPriority.eLow:
            mi_SetLowPriority.Checked = true;
            break;
          case Notes.EPriority.eNormal:
            mi_SetNormalPriority.Checked = true;
            break;
          case Notes.EPriority.eHigh:
            mi_SetHighPriority.Checked = true;
            break;
        } // switch
      }
      else
      {
        switch (this.mNote.Priority)
        {
          case Notes.EPriority.eLow:
            mi_SetLowPriority.Checked = true;
            break;
          case Notes.EPriority.eNormal:
            mi_SetNormalPriority.Checked = true;
            break;
          case Notes.EPriority.eHigh:
            mi_SetHighPriority.Checked = true;
            break;
        } // switch
      }
    } // SetLabelColor

    protected override void ShowFlags()
    {
      // The call-center menu check mirrors the call-center icon's visibility.
      pb_CallCenter.Visible = (mNote.Flags & Notes.EFlags.eCallCenter) != 0;
      mi_UseCallCenter.Checked = pb_CallCenter.Visible;
      pb_CallCenterWaiting.Visible = (mNote.Flags & Notes.EFlags.eCallCenterWaiting) != 0;
    } // ShowFlags

    private void b_Delete_Click(object sender, EventArgs e)
    {
      if (MessageBox.Show("Are you sure that you want to delete this note?  This cannot be undone.", 
        "Delete Note?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        return;
      DoDeleteNote();
    }

    private void b_Save_Click(object sender, EventArgs e)
    {
      DoSaveNote();
    }

    protected override void DoSaveNote()
    {
      // Call-center notes are stored as plain text, all others as RTF.
      if ((mNote.Flags & Notes.EFlags.eCallCenter) != 0)
        mNote.Text = t_Note.Text;
      else
        mNote.Text = t_Note.Rtf;
      mNote.Save(mConnMgr);
      b_Save.Enabled = false;
      b_Save.ImageIndex = 0;
      SetTitle();
    }

    private void t_Note_TextChanged(object sender, EventArgs e)
    {
      // Only the first edit after a save switches the state, enabling save and showing image 1.
      if (!b_Save.Enabled)
      {
        b_Save.Enabled = true;
        b_Save.ImageIndex = 1;
      }
    }
  } // class OneNote
} // HQ.Sales
