#region Header
/**************************************************************************************
 ManageGroup - Management Page for a group

 This is the UI surface for managing the people in a subgroup.
***************************************************************************************/
#endregion

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace HQ
{
	/// <summary>
	/// Window for managing the members of a group.
	/// </summary>
	public class ManageGroup : System.Windows.Forms.Form
	{
		//---------------------------------------------------------------------------
		// Local variables
		//---------------------------------------------------------------------------
		private ConnMgr mConnMgr;
		/// <summary>
		/// Designer-created toolbar items. Their Click events are wired in InitializeComponent, and
		/// most wired handlers below simply forward to p_Group.
		/// </summary>
		private ToolStripContainer toolStripContainer1;
		private ToolStrip toolStrip1;
		private ToolStripButton tb_AddPeople;
		private ToolStripButton tb_RemovePeople;
		private ToolStripButton tb_Edit;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton b_AddPhantom;
		private ToolStripButton b_EditPerson;
		private ToolStripButton b_Checklist;
		private ToolStripButton b_Archive;
		private ToolStripDropDownButton b_PrintMenu;
		private ToolStripMenuItem mi_PrintGroup;
		private ToolStripMenuItem mi_PrintLabels;
		private ToolStripDropDownButton toolStripDropDownButton1;
		private ToolStripMenuItem customFieldsToolStripMenuItem;
		private ToolStripMenuItem groupOPtionsToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem mi_LinkPhantom;
		private ToolStripMenuItem mi_Export;
		private ToolStripMenuItem mi_DupGroup;
		private ToolStripMenuItem mi_SaveAs;
		private ToolStripSeparator toolStripSeparator3;
		/// <summary>
		/// This form never sets this label's text itself; it is handed to p_Group through
		/// SetupPanel.
		/// </summary>
		private ToolStripLabel t_EntryCount;
		/// <summary>
		/// Holds the group view and the group actions. This form hosts it, restores window geometry
		/// and forwards toolbar commands to it.
		/// </summary>
		private GroupPanel p_Group;
        private ToolStripButton b_AddPerson;
		private ToolStripButton b_Documents;

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		public ManageGroup(ConnMgr inConnMgr, PrimaryKey inGroupKey, MainForm inMainForm)
		{
			// Must run first because it creates p_Group and the toolbar. It also sets p_Group's
			// WindowSize and WindowLocation to zero, which the checks below read as nothing saved
			// unless SetupPanel replaced them.
			InitializeComponent();

            // mConnMgr has to be set before LoadData, which runs its query through it.
            mConnMgr = inConnMgr;
            // Applies the width and height stored on the empgroups row before the panel is set up.
            LoadData(inGroupKey);

			// Everything below reads p_Group, so this call must come before the title and window
			// checks.
			p_Group.SetupPanel(inConnMgr, inGroupKey, inMainForm, t_EntryCount, 0L, true);

			// If we remember the location and size, apply it.
            Text = p_Group.GroupName;
            // A width of 0 means no size is held, so the current size, possibly already set by
            // LoadData, is stored back into the panel. For example, if LoadData set 600 by 400 and
            // the panel holds 0 by 0, the panel ends up with 600 by 400.
            if (p_Group.WindowSize.Width > 0)
				this.Size = p_Group.WindowSize;
			else
                p_Group.WindowSize = this.Size;

			// X must be strictly positive. A saved X of 0, or a negative X from a screen placed
			// left of the primary one, is treated as unsaved and replaced with the current
			// location.
			if (p_Group.WindowLocation.X > 0)
			{
				// But only if the screen still exists!
				foreach (Screen s in Screen.AllScreens)
				{
					// WorkingArea excludes taskbars. With one 1920 by 1080 screen, a saved point
					// (2500, 200) lies in no working area, so the form keeps its default position.
					if (s.WorkingArea.Contains(p_Group.WindowLocation))
					{
						// The first screen that contains the point is enough; break stops the
						// search.
						this.Location = p_Group.WindowLocation;
						break;
					}
				}
			}
			else
				p_Group.WindowLocation = this.Location;
		}

		//---------------------------------------------------------------------------
		// Get the saved size of the window
		//---------------------------------------------------------------------------
		protected void LoadData(PrimaryKey inGroupKey)
		{
		    // Reads only the two size columns that ManageGroup_ResizeEnd writes.
		    // PrimaryKey.WhereClause and AddWhereParms supply the key condition and its
		    // parameters.
		    string sql  = "SELECT WindowWidth, WindowHeight FROM empgroups WHERE " + PrimaryKey.WhereClause;	
            Query query = new Query(mConnMgr, sql, "empgroups", false);
            inGroupKey.AddWhereParms(query);
            // The query is closed straight after Run, and only the returned table is used
            // afterwards.
            var rows = query.Run();
            query.Close();

            // Expects at least one matching row. With none, Rows[0] throws, and a NULL width or
            // height makes the int cast throw.
            int width = (int)rows.Rows[0]["WindowWidth"];
            int height = (int)rows.Rows[0]["WindowHeight"];

            // Zero or negative values mean nothing was saved, so the size from the designer
            // resources stays. Each dimension is checked on its own.
            if (height > 0) { Height = height; }
            if (width > 0) { Width = width;   }
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		public PrimaryKey GroupKey
		{
			// No key is stored on the form; this returns whatever p_Group reports.
			get { return p_Group.GroupKey; }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer container for non-visual components; Dispose releases it when it is not null.
		/// </summary>
		private System.ComponentModel.IContainer components;

		//---------------------------------------------------------------------------
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed parts are released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageGroup));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.p_Group = new HQ.GroupPanel();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tb_AddPeople = new System.Windows.Forms.ToolStripButton();
			this.b_AddPhantom = new System.Windows.Forms.ToolStripButton();
			this.tb_RemovePeople = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tb_Edit = new System.Windows.Forms.ToolStripButton();
			this.b_PrintMenu = new System.Windows.Forms.ToolStripDropDownButton();
			this.mi_PrintGroup = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_PrintLabels = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
			this.customFieldsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.groupOPtionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_LinkPhantom = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_Export = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_DupGroup = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_SaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.b_AddPerson = new System.Windows.Forms.ToolStripButton();
			this.b_EditPerson = new System.Windows.Forms.ToolStripButton();
			this.b_Documents = new System.Windows.Forms.ToolStripButton();
			this.b_Checklist = new System.Windows.Forms.ToolStripButton();
			this.b_Archive = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.t_EntryCount = new System.Windows.Forms.ToolStripLabel();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			// 
			// toolStripContainer1.BottomToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
			// 
			// toolStripContainer1.ContentPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Group);
			// 
			// toolStripContainer1.LeftToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
			this.toolStripContainer1.Name = "toolStripContainer1";
			// 
			// toolStripContainer1.RightToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			// 
			// p_Group
			// 
			resources.ApplyResources(this.p_Group, "p_Group");
			this.p_Group.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			this.p_Group.Name = "p_Group";
			this.p_Group.WindowLocation = new System.Drawing.Point(0, 0);
			this.p_Group.WindowSize = new System.Drawing.Size(0, 0);
			this.p_Group.Load += new System.EventHandler(this.p_Group_Load);
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tb_AddPeople,
            this.b_AddPhantom,
            this.tb_RemovePeople,
            this.toolStripSeparator2,
            this.tb_Edit,
            this.b_PrintMenu,
            this.toolStripSeparator1,
            this.toolStripDropDownButton1,
            this.b_AddPerson,
            this.b_EditPerson,
            this.b_Documents,
            this.b_Checklist,
            this.b_Archive,
            this.toolStripSeparator3,
            this.t_EntryCount});
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked_1);
			// 
			// tb_AddPeople
			// 
			resources.ApplyResources(this.tb_AddPeople, "tb_AddPeople");
			this.tb_AddPeople.Name = "tb_AddPeople";
			this.tb_AddPeople.Click += new System.EventHandler(this.tb_AddPeople_Click);
			// 
			// b_AddPhantom
			// 
			resources.ApplyResources(this.b_AddPhantom, "b_AddPhantom");
			this.b_AddPhantom.Name = "b_AddPhantom";
			this.b_AddPhantom.Click += new System.EventHandler(this.b_AddPhantom_Click);
			// 
			// tb_RemovePeople
			// 
			resources.ApplyResources(this.tb_RemovePeople, "tb_RemovePeople");
			this.tb_RemovePeople.Name = "tb_RemovePeople";
			this.tb_RemovePeople.Click += new System.EventHandler(this.tb_RemovePeople_Click);
			// 
			// toolStripSeparator2
			// 
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// tb_Edit
			// 
			resources.ApplyResources(this.tb_Edit, "tb_Edit");
			this.tb_Edit.Name = "tb_Edit";
			this.tb_Edit.Click += new System.EventHandler(this.tb_Edit_Click);
			// 
			// b_PrintMenu
			// 
			resources.ApplyResources(this.b_PrintMenu, "b_PrintMenu");
			this.b_PrintMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_PrintGroup,
            this.mi_PrintLabels});
			this.b_PrintMenu.Name = "b_PrintMenu";
			// 
			// mi_PrintGroup
			// 
			resources.ApplyResources(this.mi_PrintGroup, "mi_PrintGroup");
			this.mi_PrintGroup.Name = "mi_PrintGroup";
			this.mi_PrintGroup.Click += new System.EventHandler(this.mi_PrintGroup_Click);
			// 
			// mi_PrintLabels
			// 
			resources.ApplyResources(this.mi_PrintLabels, "mi_PrintLabels");
			this.mi_PrintLabels.Name = "mi_PrintLabels";
			this.mi_PrintLabels.Click += new System.EventHandler(this.mi_PrintLabels_Click);
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// toolStripDropDownButton1
			// 
			resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
			this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.customFieldsToolStripMenuItem,
            this.groupOPtionsToolStripMenuItem,
            this.toolStripMenuItem1,
            this.mi_LinkPhantom,
            this.mi_Export,
            this.mi_DupGroup,
            this.mi_SaveAs});
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			// 
			// customFieldsToolStripMenuItem
			// 
			resources.ApplyResources(this.customFieldsToolStripMenuItem, "customFieldsToolStripMenuItem");
			this.customFieldsToolStripMenuItem.Name = "customFieldsToolStripMenuItem";
			this.customFieldsToolStripMenuItem.Click += new System.EventHandler(this.customFieldsToolStripMenuItem_Click);
			// 
			// groupOPtionsToolStripMenuItem
			// 
			resources.ApplyResources(this.groupOPtionsToolStripMenuItem, "groupOPtionsToolStripMenuItem");
			this.groupOPtionsToolStripMenuItem.Name = "groupOPtionsToolStripMenuItem";
			this.groupOPtionsToolStripMenuItem.Click += new System.EventHandler(this.groupOPtionsToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// mi_LinkPhantom
			// 
			resources.ApplyResources(this.mi_LinkPhantom, "mi_LinkPhantom");
			this.mi_LinkPhantom.Name = "mi_LinkPhantom";
			this.mi_LinkPhantom.Click += new System.EventHandler(this.mi_LinkPhantom_Click);
			// 
			// mi_Export
			// 
			resources.ApplyResources(this.mi_Export, "mi_Export");
			this.mi_Export.Name = "mi_Export";
			this.mi_Export.Click += new System.EventHandler(this.mi_Export_Click);
			// 
			// mi_DupGroup
			// 
			resources.ApplyResources(this.mi_DupGroup, "mi_DupGroup");
			this.mi_DupGroup.Name = "mi_DupGroup";
			this.mi_DupGroup.Click += new System.EventHandler(this.mi_DupGroup_Click);
			// 
			// mi_SaveAs
			// 
			resources.ApplyResources(this.mi_SaveAs, "mi_SaveAs");
			this.mi_SaveAs.Name = "mi_SaveAs";
			this.mi_SaveAs.Click += new System.EventHandler(this.mi_SaveAs_Click);
			// 
			// b_AddPerson
			// 
			resources.ApplyResources(this.b_AddPerson, "b_AddPerson");
			this.b_AddPerson.Name = "b_AddPerson";
			this.b_AddPerson.Click += new System.EventHandler(this.B_AddPerson_Click);
			// 
			// b_EditPerson
			// 
			resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
			this.b_EditPerson.Name = "b_EditPerson";
			this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
			// 
			// b_Documents
			// 
			resources.ApplyResources(this.b_Documents, "b_Documents");
			this.b_Documents.Name = "b_Documents";
			this.b_Documents.Click += new System.EventHandler(this.B_Documents_Click);
			// 
			// b_Checklist
			// 
			resources.ApplyResources(this.b_Checklist, "b_Checklist");
			this.b_Checklist.Name = "b_Checklist";
			this.b_Checklist.Click += new System.EventHandler(this.b_Checklist_Click);
			// 
			// b_Archive
			// 
			resources.ApplyResources(this.b_Archive, "b_Archive");
			this.b_Archive.Name = "b_Archive";
			this.b_Archive.Click += new System.EventHandler(this.b_Archive_Click);
			// 
			// toolStripSeparator3
			// 
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			// 
			// t_EntryCount
			// 
			resources.ApplyResources(this.t_EntryCount, "t_EntryCount");
			this.t_EntryCount.Name = "t_EntryCount";
			// 
			// ManageGroup
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "ManageGroup";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ManageGroup_FormClosing);
			this.ResizeEnd += new System.EventHandler(this.ManageGroup_ResizeEnd);
			this.LocationChanged += new System.EventHandler(this.ManageGroup_LocationChanged);
			this.Move += new System.EventHandler(this.ManageGroup_Move);
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Toolbar Events
		/// <summary>
		/// Same panel call as groupOPtionsToolStripMenuItem_Click and tb_Options_Click.
		/// </summary>
		private void b_Options_Click(object sender, System.EventArgs e)
		{
			p_Group.EditGroupOptions();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void b_RemoveEmployee_Click(object sender, System.EventArgs e)
		{
			// Same panel call as tb_RemovePeople_Click.
			p_Group.RemoveEmployees();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void b_AddEmployees_Click(object sender, System.EventArgs e)
		{
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private async void b_EditEmployee_Click(object sender, System.EventArgs e)
		{
			// Passes no entry key, unlike EditEntry, which is given one.
			await p_Group.DoEditEntry(null);
		}

		/// <summary>
		/// Opens the editor for the given member key through the panel. Because it is async void,
		/// it returns to the caller at the first await, and the caller can neither await it nor
		/// catch its exceptions.
		/// </summary>
		public async void EditEntry(PrimaryKey inGroupMemKey)
		{
			await p_Group.EditEntry(inGroupMemKey);
		}

        //---------------------------------------------------------------------------
        //---------------------------------------------------------------------------
        private void b_Fields_Click(object sender, System.EventArgs e)
		{
			// Same panel call as tb_Custom_Click and customFieldsToolStripMenuItem_Click.
			p_Group.EditCustomFields();
		}
        #endregion

        #region Printing
		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void b_Print_Click(object sender, System.EventArgs e)
		{
			// Same print action as mi_PrintGroup_Click and tb_Print_Click.
			p_Group.PrintGroup();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void toolStrip1_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
		}
        #endregion

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void tb_AddPeople_Click(object sender, System.EventArgs e)
		{
			// The Add People button goes through AddOneEmployee, while b_AddPerson uses the
			// panel's awaited AddPerson instead.
			p_Group.AddOneEmployee();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void tb_RemovePeople_Click(object sender, System.EventArgs e)
		{
			p_Group.RemoveEmployees();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private async void tb_Edit_Click(object sender, System.EventArgs e)
		{
			// Any exception from the awaited task is rethrown on the UI thread with no caller to
			// catch it, as in the other async void handlers here.
			await p_Group.DoEditEntry(null);
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void tb_Print_Click(object sender, System.EventArgs e)
		{
			p_Group.PrintGroup();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void tb_Custom_Click(object sender, System.EventArgs e)
		{
			p_Group.EditCustomFields();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void tb_Options_Click(object sender, System.EventArgs e)
		{
			p_Group.EditGroupOptions();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void ManageGroup_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Only the panel's property is updated here and no SQL runs, unlike
			// ManageGroup_ResizeEnd, which writes the size to empgroups.
			p_Group.WindowLocation = Location;
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void b_Labels_Click(object sender, System.EventArgs e)
		{
			// Same panel call as mi_PrintLabels_Click.
			p_Group.DoLabels();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private async void b_AddPhantom_Click(object sender, System.EventArgs e)
		{
			// Awaited so the handler resumes on the UI thread after the panel's work finishes.
			await p_Group.AddPhantom();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void b_EditPerson_Click(object sender, System.EventArgs e)
		{
			p_Group.EditPerson();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private async void b_Checklist_Click(object sender, System.EventArgs e)
		{
			// Passes null for the argument, as tb_Edit_Click does for DoEditEntry.
			await p_Group.Checklist(null);
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void b_Archive_Click(object sender, System.EventArgs e)
		{
			// Each toolbar or menu action maps to one panel method; this form adds no checks of
			// its own before the call.
			p_Group.DoArchive();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void mi_PrintGroup_Click(object sender, System.EventArgs e)
		{
			p_Group.PrintGroup();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void mi_PrintLabels_Click(object sender, System.EventArgs e)
		{
			p_Group.DoLabels();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void customFieldsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			p_Group.EditCustomFields();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void groupOPtionsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			p_Group.EditGroupOptions();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void mi_LinkPhantom_Click(object sender, System.EventArgs e)
		{
			p_Group.LinkPhantom();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void mi_Export_Click(object sender, System.EventArgs e)
		{
			p_Group.ExportGroup();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void mi_DupGroup_Click(object sender, System.EventArgs e)
		{
			p_Group.DupGroup();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void mi_SaveAs_Click(object sender, System.EventArgs e)
		{
			p_Group.SaveAs();
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void ManageGroup_ResizeEnd(object sender, System.EventArgs e)
		{
			// Updates the panel first so its copy matches the form, then stores the new size so
			// LoadData can restore it when this group is next opened.
			p_Group.WindowSize = this.Size;

			// Save this for the next time we open this group
		    string sql  = "UPDATE empgroups SET WindowWidth=@Width, WindowHeight=@Height WHERE " + PrimaryKey.WhereClause;
            // ResizeEnd also fires after the user finishes dragging the window, so a plain move
            // rewrites the same size too.
            NonQuery nq = new NonQuery(mConnMgr, sql);
            // Adds the key parameters that PrimaryKey.WhereClause refers to in the UPDATE text.
            p_Group.GroupKey.AddWhereParms(nq);
            // Width and Height are the form's outer size, the same values LoadData later assigns
            // back to Width and Height.
            nq.AddInputParameter("@Width", Width);
            nq.AddInputParameter("@Height", Height);
            // Runs once per finished resize or move, not on every intermediate size change.
            nq.Run();
            nq.Close();
		}
		
		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void ManageGroup_Move(object sender, System.EventArgs e)
		{
		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void ManageGroup_LocationChanged(object sender, System.EventArgs e)
		{

		}

        //---------------------------------------------------------------------------
        //---------------------------------------------------------------------------
        private async void B_AddPerson_Click(object sender, System.EventArgs e)
        {
            // Awaited on the UI thread; an exception from AddPerson surfaces there with no caller
            // to catch it.
            await p_Group.AddPerson();
        }

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void B_Documents_Click(object sender, System.EventArgs e)
		{
			// Forwards to the panel like the other toolbar buttons; the form keeps no document
			// state.
			p_Group.DoDocuments();
		}

		/// <summary>
		/// Wired to toolStrip1.ItemClicked in InitializeComponent, but the buttons' own Click
		/// handlers do the work.
		/// </summary>
		private void toolStrip1_ItemClicked_1(object sender, ToolStripItemClickedEventArgs e)
		{

		}

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void p_Group_Load(object sender, System.EventArgs e)
		{

		}
	}
}
