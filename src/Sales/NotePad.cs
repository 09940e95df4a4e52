/*
 * Keeps one notepad window per owner through a static list, matching on owner kind and key.
 * GetNotePad either returns an open window and brings it to the front, or, when asked, creates,
 * registers and shows a new one. Each window hands note loading, display, adding and clearing to a
 * NotesManager built over its text box, history panel and buttons. Reload and NoteAdded only
 * forward to that manager. Closing a window removes it from the list, so a later request for the
 * same owner opens a fresh window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Sales
{
  /// <summary>
  /// This is a notepad form class, associated with an object, such as a user, a proposal, or a task.
  /// </summary>
	public class NotePad : System.Windows.Forms.Form
	{
        /// <summary>
        /// Shared by every NotePad instance. It is created on first need in GetNotePad, and an
        /// entry is removed when its window closes.
        /// </summary>
        private static List<NotePad> sNotepads = null;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button b_ClearNote;
        private System.Windows.Forms.Button b_AddNote;
        private System.Windows.Forms.RichTextBox t_Notes;

        private NotesManager mNotesManager;
        private ConnMgr mConnMgr;
        private System.Windows.Forms.Panel p_History;
        private System.Windows.Forms.Button b_AddContact;
        private System.Windows.Forms.Button b_ListFormat;
        private System.Windows.Forms.ImageList il_Buttons;

        /// <summary>
        /// With inCreateWindow false this is a lookup only and returns null when no window for the
        /// owner is open.
        /// </summary>
        public static NotePad GetNotePad(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, Notes.EPerms inPerms, bool inCreateWindow)
        {
            // If we already have a notepad for the owner, return it.
            if (sNotepads != null)
            {
                foreach (NotePad notepad in sNotepads)
                {
                    // Keys are compared with PrimaryKey's == operator, so what counts as the same
                    // owner depends on that type.
                    if (notepad.mNotesManager.Owner == inOwner && notepad.mNotesManager.OwnerKey == inOwnerKey)
                    {
                        // An existing window is returned as is; the inConnMgr and inPerms passed
                        // to this call are not applied to it.
                        notepad.BringToFront();
                        return notepad;
                    }
                }
            }

            if (inCreateWindow == false)
            {
                return null;
            }

            if (sNotepads == null)
            {
                sNotepads = new List<NotePad>();
            }

            // Create a new notepad
            NotePad newNotePad = new NotePad(inConnMgr, inOwner, inOwnerKey, inPerms);
            // Registered before Show, so the window is in the list for any later lookup.
            sNotepads.Add(newNotePad);
            newNotePad.Show();
            return newNotePad;
        }

        /// <summary>
        /// Private, so windows come only from GetNotePad and are always registered in sNotepads,
        /// which the FormClosed handler relies on.
        /// </summary>
        private NotePad(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, Notes.EPerms inPerms)
		{
			InitializeComponent();
            MainForm.SetupEditMenu(t_Notes);

            // Setup the notes manager
            mConnMgr = inConnMgr;
            // The third argument is null here; the owner key reaches the manager through LoadData
            // on the next line. SetTitle must follow LoadData because it reads OwnerKey from the
            // manager.
            mNotesManager = new NotesManager(inConnMgr, inOwner, null, inPerms, this, t_Notes, p_History, b_AddNote, b_ClearNote, false);
            mNotesManager.LoadData(inOwner, inOwnerKey);

            SetTitle();

            // Let the note manager know if the add contact button :
            // Only for client notes or your own meta notes
            bool supportContact = inOwner == PrimaryKey.EOwner.eUser && inOwnerKey == mConnMgr.UserKey;
            supportContact = supportContact == true ? true : inOwner == PrimaryKey.EOwner.eClient;
            if (supportContact)
            {
                // The button is handed to the manager and shown only in those cases; otherwise it
                // keeps its designer visibility.
                mNotesManager.AddContactButton = b_AddContact;
                b_AddContact.Visible = true;
            }
        }

        private void SetTitle()
        {
            // Any owner kind without a case, eClient among them, keeps the title from the form
            // resources.
            switch (mNotesManager.Owner)
            {
                case PrimaryKey.EOwner.eUser:
                    // A null key for a user owner means the logged-in user, so that user's name is
                    // used without a query.
                    if (mNotesManager.OwnerKey == null)
                    {
                        this.Text = "NotePad for " + mConnMgr.UserName;
                    }
                    else
                    {
                        // QuickQuery is given the key, table, column and a fallback text; the
                        // fallback serves as the title when the name cannot be read.
                        this.Text = "NotePad for " + Query.QuickQuery(mConnMgr, mNotesManager.OwnerKey, "users", "FullName", "Unknown User");
                    }
                    break;
                case PrimaryKey.EOwner.eEmployee:
                    if (mNotesManager.OwnerKey == null)
                    {
                        this.Text = "NotePad for Unknown Employee";
                    }
                    else
                    {
                        this.Text = "NotePad for " + Query.QuickQuery(mConnMgr, mNotesManager.OwnerKey, "employees", "FirstName", "Unknown Employee");
                    }
                    break;
                case PrimaryKey.EOwner.eProposal:
                    if (mNotesManager.OwnerKey == null)
                    {
                        this.Text = "NotePad for New Proposal";
                    }
                    else
                    {
                        this.Text = "NotePad for " + Query.QuickQuery(mConnMgr, mNotesManager.OwnerKey, "proposals", "Title", "Unknown Proposal");
                    }
                    break;
                case PrimaryKey.EOwner.eHotListItem:
                    if (mNotesManager.OwnerKey == null)
                    {
                        this.Text = "NotePad for New Hot List Item";
                    }
                    else
                    {
                        this.Text = "NotePad for " + Query.QuickQuery(mConnMgr, mNotesManager.OwnerKey, "sales_hotlist", "Title", "Unknown Proposal");
                    }
                    break;
                case PrimaryKey.EOwner.eTask:
                    if (mNotesManager.OwnerKey == null)
                    {
                        this.Text = "NotePad for New Task";
                    }
                    else
                    {
                        this.Text = "NotePad for " + Query.QuickQuery(mConnMgr, mNotesManager.OwnerKey, "sales_tasks", "Title", "Unknown Task");
                    }
                    break;
            }
        }

        public void Reload()
        {
            mNotesManager.Reload();
        }


        public void NoteAdded(PrimaryKey inNoteKey)
        {
            mNotesManager.NoteAdded(inNoteKey);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
            if (disposing)
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}

            base.Dispose(disposing);
        }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotePad));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.b_ListFormat = new System.Windows.Forms.Button();
            this.il_Buttons = new System.Windows.Forms.ImageList(this.components);
            this.b_AddContact = new System.Windows.Forms.Button();
            this.b_ClearNote = new System.Windows.Forms.Button();
            this.b_AddNote = new System.Windows.Forms.Button();
            this.t_Notes = new System.Windows.Forms.RichTextBox();
            this.p_History = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.b_ListFormat);
            this.splitContainer1.Panel1.Controls.Add(this.b_AddContact);
            this.splitContainer1.Panel1.Controls.Add(this.b_ClearNote);
            this.splitContainer1.Panel1.Controls.Add(this.b_AddNote);
            this.splitContainer1.Panel1.Controls.Add(this.t_Notes);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.p_History);
            // 
            // b_ListFormat
            // 
            resources.ApplyResources(this.b_ListFormat, "b_ListFormat");
            this.b_ListFormat.ImageList = this.il_Buttons;
            this.b_ListFormat.Name = "b_ListFormat";
            this.b_ListFormat.UseVisualStyleBackColor = true;
            this.b_ListFormat.Click += new System.EventHandler(this.b_ListFormat_Click);
            // 
            // il_Buttons
            // 
            this.il_Buttons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Buttons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Buttons.ImageStream")));
            this.il_Buttons.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Buttons.Images.SetKeyName(0, "subtract.png");
            this.il_Buttons.Images.SetKeyName(1, "add.png");
            // 
            // b_AddContact
            // 
            resources.ApplyResources(this.b_AddContact, "b_AddContact");
            this.b_AddContact.Name = "b_AddContact";
            this.b_AddContact.UseVisualStyleBackColor = true;
            // 
            // b_ClearNote
            // 
            resources.ApplyResources(this.b_ClearNote, "b_ClearNote");
            this.b_ClearNote.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_ClearNote.Name = "b_ClearNote";
            this.b_ClearNote.UseVisualStyleBackColor = true;
            // 
            // b_AddNote
            // 
            resources.ApplyResources(this.b_AddNote, "b_AddNote");
            this.b_AddNote.Name = "b_AddNote";
            this.b_AddNote.UseVisualStyleBackColor = true;
            // 
            // t_Notes
            // 
            this.t_Notes.AcceptsTab = true;
            resources.ApplyResources(this.t_Notes, "t_Notes");
            this.t_Notes.AutoWordSelection = true;
            this.t_Notes.EnableAutoDragDrop = true;
            this.t_Notes.HideSelection = false;
            this.t_Notes.Name = "t_Notes";
            // 
            // p_History
            // 
            resources.ApplyResources(this.p_History, "p_History");
            this.p_History.BackColor = System.Drawing.SystemColors.Control;
            this.p_History.Name = "p_History";
            // 
            // NotePad
            // 
            this.AcceptButton = this.b_AddNote;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.b_ClearNote;
            this.Controls.Add(this.splitContainer1);
            this.Name = "NotePad";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.NotePad_FormClosed);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Removes the window so a later GetNotePad for this owner creates a new one instead of
        /// returning a closed form.
        /// </summary>
        private void NotePad_FormClosed(object sender, FormClosedEventArgs e)
        {
            sNotepads.Remove(this);
        }

        /// <summary>
        /// Toggles between the normal and simple formats and swaps the button image to match: index
        /// 1 while simple, index 0 while normal. Any other format leaves both unchanged.
        /// </summary>
        private void b_ListFormat_Click(object sender, EventArgs e)
        {
            switch (mNotesManager.NoteFormat)
            {
                case NotesManager.ENoteFormat.eNormal:
                    mNotesManager.NoteFormat = NotesManager.ENoteFormat.eSimple;
                    b_ListFormat.ImageIndex = 1;
                    break;
                case NotesManager.ENoteFormat.eSimple:
                    mNotesManager.NoteFormat = NotesManager.ENoteFormat.eNormal;
                    b_ListFormat.ImageIndex = 0;
                    break;
            }
        }
    }
}
