using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Sales
{
  /// <summary>
  /// The compact note format of NotesManager (ENoteFormat.eSimple): one title line (date, time,
  /// user, priority colour, call-centre mark) over the plain text, read-only, with the priority
  /// and call-centre choices on the title's menu. Built the three ways OneNote is.
  /// </summary>
  public class OneNote_Simple : OneNoteBase
  {
    private Label l_Title;
    private RichTextBox t_Note;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem mi_SetHighPriority;
    private ToolStripMenuItem mi_SetNormalPriority;
    private ToolStripMenuItem mi_SetLowPriority;
    private ToolStripMenuItem mi_UseCallCenter;

    public OneNote_Simple(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inRTFNote, Notes.EPerms inPerms, bool inSaveNow)
      : base(inConnMgr, inPerms)
    {
      InitializeComponent();
      mNote = new Notes();
      mNote.Text = inRTFNote;
      mNote.Owner = inOwner;
      mNote.OwnerKey = inOwnerKey;
      ShowText();
      if (inSaveNow)
        DoSaveNote();
      SetTitle();
    }

    public OneNote_Simple(ConnMgr inConnMgr, PrimaryKey inNoteKey, Notes.EPerms inPerms)
      : this(inConnMgr, new Notes(inConnMgr, inNoteKey), inPerms)
    {
    }

    public OneNote_Simple(ConnMgr inConnMgr, Notes inNote, Notes.EPerms inPerms)
      : base(inConnMgr, inPerms)
    {
      InitializeComponent();
      mNote = inNote;
      ShowText();
      SetTitle();
    }

    private void ShowText()
    {
      try
      {
        // The compact format shows the words only: RTF is read for its text.
        if (mNote.Text != null && mNote.Text.StartsWith("{"))
        {
          t_Note.Rtf = mNote.Text;
          t_Note.Text = t_Note.Text.TrimEnd();
        }
        else
          t_Note.Text = mNote.Text;
      }
      catch (ArgumentException)
      {
        t_Note.Text = mNote.Text;
      }
      ResizeNote(t_Note);
    }

    private void SetTitle()
    {
      l_Title.Text = string.Format("{0} {1} - {2}", mNote.DateAdded.ToShortDateString(), mNote.DateAdded.ToString("HH:mm"), mNote.Username);
      SetLabelColor();
    }

    protected override void SetLabelColor()
    {
      l_Title.ForeColor = GetLabelColor();
      mi_SetHighPriority.Checked = mNote.Priority == Notes.EPriority.eHigh;
      mi_SetNormalPriority.Checked = mNote.Priority == Notes.EPriority.eNormal;
      mi_SetLowPriority.Checked = mNote.Priority == Notes.EPriority.eLow;
      ShowFlags();
    }

    protected override void ShowFlags()
    {
      mi_UseCallCenter.Checked = (mNote.Flags & Notes.EFlags.eCallCenter) != 0;
      l_Title.Font = new Font(l_Title.Font, mi_UseCallCenter.Checked ? FontStyle.Bold | FontStyle.Italic : FontStyle.Bold);
    }

    protected override void DoSaveNote()
    {
      mNote.Save(mConnMgr);
      SetTitle();
    }

    private void InitializeComponent()
    {
      this.contextMenuStrip1 = new ContextMenuStrip();
      this.mi_SetHighPriority = new ToolStripMenuItem("High Priority", null, new EventHandler(this.mi_SetHighPriority_Click));
      this.mi_SetNormalPriority = new ToolStripMenuItem("Normal Priority", null, new EventHandler(this.mi_SetNormalPriority_Click));
      this.mi_SetLowPriority = new ToolStripMenuItem("Low Priority", null, new EventHandler(this.mi_SetLowPriority_Click));
      this.mi_UseCallCenter = new ToolStripMenuItem("Call Center", null, new EventHandler(this.mi_UseCallCenter_Click));
      this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
        this.mi_SetHighPriority, this.mi_SetNormalPriority, this.mi_SetLowPriority, new ToolStripSeparator(), this.mi_UseCallCenter });
      this.l_Title = new Label();
      this.t_Note = new RichTextBox();
      this.SuspendLayout();
      this.Size = new Size(383, 36);
      this.l_Title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.l_Title.ContextMenuStrip = this.contextMenuStrip1;
      this.l_Title.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
      this.l_Title.Location = new Point(0, 0);
      this.l_Title.Name = "l_Title";
      this.l_Title.Size = new Size(383, 15);
      this.t_Note.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.t_Note.BorderStyle = BorderStyle.None;
      this.t_Note.Location = new Point(8, 16);
      this.t_Note.Name = "t_Note";
      this.t_Note.ReadOnly = true;
      this.t_Note.ScrollBars = RichTextBoxScrollBars.None;
      this.t_Note.Size = new Size(375, 18);
      this.Controls.Add(this.t_Note);
      this.Controls.Add(this.l_Title);
      this.Name = "OneNote_Simple";
      this.ResumeLayout(false);
    }
  }
}
