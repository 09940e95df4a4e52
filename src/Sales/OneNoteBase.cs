using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Sales
{
  /// <summary>
  /// Base of the note controls that NotesManager stacks in a history panel (OneNote, and
  /// OneNote_Simple for the compact format): holds the note, the connection and the user's note
  /// permissions, and does what both formats share: priority and flag changes (stored at once for
  /// a saved note), the title colour by priority, fitting the height to the text, and deleting.
  /// </summary>
  public abstract class OneNoteBase : UserControl
  {
    protected ConnMgr mConnMgr;
    protected Notes.EPerms mPerms;
    protected Notes mNote;

    protected OneNoteBase()
    {
    }

    protected OneNoteBase(ConnMgr inConnMgr, Notes.EPerms inPerms)
    {
      mConnMgr = inConnMgr;
      mPerms = inPerms;
    }

    protected abstract void SetLabelColor();
    protected abstract void ShowFlags();
    protected abstract void DoSaveNote();

    public void SetPriority(Notes.EPriority inPriority)
    {
      mNote.Priority = inPriority;
      Notes.UpdateNote(mConnMgr, mNote);
      SetLabelColor();
    }

    public void SetFlag(Notes.EFlags inFlag, bool inSet)
    {
      mNote.SetFlag(inFlag, inSet);
      Notes.UpdateNote(mConnMgr, mNote);
      ShowFlags();
    }

    /// <summary>
    /// Title colour: red for high priority, grey for low, green for a contact note, else blue.
    /// </summary>
    protected Color GetLabelColor()
    {
      switch (mNote.Priority)
      {
        case Notes.EPriority.eHigh:
          return Color.FromArgb(192, 0, 0);
        case Notes.EPriority.eLow:
          return Color.Gray;
      }
      if ((mNote.Flags & Notes.EFlags.eContact) != 0)
        return Color.FromArgb(0, 128, 64);
      return Color.FromArgb(128, 128, 255);
    }

    /// <summary>
    /// Makes the text box tall enough for its whole text and the control as much taller, then
    /// lets the history panel lay its notes out again.
    /// </summary>
    protected void ResizeNote(RichTextBox inBox)
    {
      Size text = TextRenderer.MeasureText(inBox.Text.Length == 0 ? " " : inBox.Text, inBox.Font,
        new Size(Math.Max(inBox.Width - 8, 20), int.MaxValue), TextFormatFlags.WordBreak);
      int height = text.Height + inBox.Font.Height / 2 + 8;
      int delta = height - inBox.Height;
      if (delta == 0)
        return;
      inBox.Height = height;
      Height += delta;
      if (Parent is Panel)
        PanelHelper.ReorderControls((Panel)Parent);
    }

    /// <summary>
    /// Deletes the stored note and takes this control out of its panel.
    /// </summary>
    protected void DoDeleteNote()
    {
      Notes.DeleteNote(mConnMgr, mNote.Key);
      Panel panel = Parent as Panel;
      if (Parent != null)
        Parent.Controls.Remove(this);
      if (panel != null)
        PanelHelper.ReorderControls(panel);
      Dispose();
    }

    protected void mi_SetHighPriority_Click(object sender, EventArgs e)
    {
      SetPriority(Notes.EPriority.eHigh);
    }

    protected void mi_SetNormalPriority_Click(object sender, EventArgs e)
    {
      SetPriority(Notes.EPriority.eNormal);
    }

    protected void mi_SetLowPriority_Click(object sender, EventArgs e)
    {
      SetPriority(Notes.EPriority.eLow);
    }

    protected void mi_UseCallCenter_Click(object sender, EventArgs e)
    {
      SetFlag(Notes.EFlags.eCallCenter, (mNote.Flags & Notes.EFlags.eCallCenter) == 0);
    }
  }
}
