/*
 * Shows a toolbar entry as a label in a panel that creates page elements on an editable picture
 * box. A left click places a new element at 100,100 of the visible area; a left drag starts a drag
 * and drop of the label itself. Alternate items, kept in a context menu, change the title and
 * default text, and a small triangle is painted when such a menu exists. Subclasses override
 * CreateElement, DoClick and DoContextMenu to change what clicking and choosing do.
 */
using System;
using System.Resources;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using HQ.DevSupport;

namespace HQ
{
	/// <summary>
	/// Tool Elemennt Base - for toolbar windows.  Contains no well-defined interaction with the tool bar.  It
	/// is more of an interface between the tool bar and the editable picture box.
	/// </summary>
	class ToolElementBase : GradientLabel
	{
		protected ConnMgr mConnMgr;
		protected string mDefText;
		protected EditablePictureBox mTarget;
		/// <summary>
		/// Holds drag state from a left mouse-down until a drag starts or the button is released.
		/// </summary>
		protected VALMEMEXDragDrop.DDPosData mDragDropData;

        protected Font sSmallFont;

		protected ToolElementBase(ConnMgr inConnMgr, string inTitle, int inID, Panel inParent, Image inImage, EditablePictureBox inTarget, string inDefaultText)
		{
			mConnMgr = inConnMgr;
			ID = inID;
			mTarget = inTarget;
			mDefText = inDefaultText;
			Text = inTitle;
			PanelHelper.InsertNewControl (this, inParent);
			// The label fills the panel width less 6 pixels at a fixed height of 23.
			Size = new Size(inParent.Width - 6, 23);
			Location = new Point (1, Location.Y + 5);
			Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			Image = inImage;
			ImageAlign = ContentAlignment.MiddleLeft;
			Enabled = true;
			Visible = true;
			if(!string.IsNullOrEmpty(mDefText))
			{
				ToolTip aToolTip = new ToolTip();
				aToolTip.SetToolTip(this, mDefText);
			}
			SizeF tSizeF = this.CreateGraphics().MeasureString(Text, Font);
			// If the title does not fit the width minus 10 and the image width, a 7-point font is
			// used; a 150-wide label with a 16-wide image shrinks when the text is wider than 124.
			if (tSizeF.Width > Width - (10 + (Image == null ? 0 : Image.Width)))
            {
                if (sSmallFont == null)
                    sSmallFont = new Font(this.Font.FontFamily, 7);
				this.Font = sSmallFont;
            }
			Click += new EventHandler(ToolElement_Click);
			
			MouseDown += new MouseEventHandler(DD_MouseDown);
			MouseUp += new MouseEventHandler(DD_MouseUp);
			MouseMove += new MouseEventHandler(DD_MouseMove);
			GiveFeedback += new GiveFeedbackEventHandler(DD_GiveFeedback);
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ID { get; private set; }


		protected override void OnPaintBackground (PaintEventArgs pe)
		{
			base.OnPaintBackground (pe);
			// The triangle appears only when a context menu exists.
			if(ContextMenuStrip == null)
				return;
			Pen aPen = Enabled ? Pens.Black : Pens.Gray;
			int tLeft = Width - 12;
			int tRight = tLeft + 5;
			int tY = 10;
			// Draws lines of width 5, 3 and 1 on rows 10, 11 and 12, ending at the right edge
			// minus 7, which forms a downward triangle.
			for(; tLeft < tRight; tLeft++, tRight--)
			{
				pe.Graphics.DrawLine (aPen, tLeft, tY, tRight, tY);
				tY++;
			}
		}

		private void DD_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
		}
		private void DD_MouseMove(object sender, MouseEventArgs e)
		{
			if (VALMEMEXDragDrop.MouseMoved(mDragDropData, e))
			{
				// After the drag returns, the state is invalidated so it cannot start again until
				// the next mouse-down.
				DoDragDrop(this, DragDropEffects.Move);
				mDragDropData.Valid = false;
                mDragDropData = null;
			}
		}

		private void DD_MouseUp(object sender, MouseEventArgs e)
		{
			// Only a left release ends the pending drag.
			if((e.Button & MouseButtons.Left) == 0)
				return;
			if(mDragDropData == null)
                return;
            mDragDropData.Valid = false;
            mDragDropData = null;
		}
		private void DD_MouseDown(object sender, MouseEventArgs e)
		{
			if((e.Button & MouseButtons.Left) == 0)
				return;
            mDragDropData = new VALMEMEXDragDrop.DDPosData {Valid = true, Start = e.Location};
		}
		private void ToolElement_Click(object sender, EventArgs e)
		{
			MouseEventArgs tArgs = e as MouseEventArgs;
			// Clicks not given as mouse events still go through; only non-left mouse buttons are
			// ignored.
			if((tArgs != null) && (tArgs.Button != MouseButtons.Left))
				return;

			DoClick();
		}

		/// <summary>
		/// computes where to create the field
		/// </summary>
		protected virtual void DoClick()
		{
			// Adds the panel's scroll offsets so the element lands at 100,100 of the visible area;
			// with vertical scroll 400 it goes to y 500.
			int x = 100;
			int y = 100;
			var tPanel = mTarget.Parent as Panel;
			if(tPanel != null)
			{
				x += tPanel.HorizontalScroll.Value;
				y += tPanel.VerticalScroll.Value;
			}
			CreateElement(mTarget, new Point(x, y));
		}
		/// <summary>
		/// creates the appropriate page element associated with the type of tool element
		/// </summary>
		/// <param name="inTarget"></param>
		/// <param name="inLocation"></param>
		public virtual PageElement CreateElement(EditablePictureBox inTarget, Point inLocation)
		{
			// Returns null here; callers check for null before using the element.
			return null;
		}


		public void AddAlternateItem (string inName, string inValue)
		{
			// The first call creates the menu and, when a default text exists, adds an item that
			// restores the current title and default text.
			if(ContextMenuStrip == null)
			{
				ContextMenuStrip = new ContextMenuStrip();				
				if (!string.IsNullOrEmpty(mDefText))
				{
					var tItem0 = new PKMenuItem<string>(Text) {Data = mDefText};
					tItem0.Click += new EventHandler(ClickContextItem);
					ContextMenuStrip.Items.Add(tItem0);
				}
			}
			var tItem = new PKMenuItem<string>(inName) {Data = inValue};
			tItem.Click += new EventHandler(ClickContextItem);
			ContextMenuStrip.Items.Add(tItem);
		}

		public void ClearAlternateItems(string inDefText = null)
		{
			// Drops the menu, and so the triangle, and resets the default text used by the next
			// AddAlternateItem.
			ContextMenuStrip = null;
			mDefText = inDefText;
		}

		private void ClickContextItem(object sender, EventArgs e)
		{
			var tItem = sender as PKMenuItem<string>;
			if(tItem == null)
				return;
			DoContextMenu(tItem);
		}

		protected virtual void DoContextMenu(PKMenuItem<string> mi)
		{
            // Choosing an item sets the title and the default text, and adds a tooltip when that
            // text is not empty.
            this.Text = mi.Text;
			mDefText = mi.Data;
			if (!string.IsNullOrEmpty(mDefText))
			{
				ToolTip aToolTip = new ToolTip();
				aToolTip.SetToolTip(this, mDefText);
			}
		}
	}
}
