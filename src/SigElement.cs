/*
 * Places a signature box on a page, captures ink from a signature pad, and lets the user save,
 * reload or delete named signature images per user in the sig_bitmaps table. While editing, a
 * SigPlusNET control sits over the element's bounds in the parent and takes the ink. EndEdit or
 * GenImage turns the ink into mImage, which Paint, PaintMirror and both Draw methods render.
 * Saving or loading sets mSigKey, which makes the element edit-locked so the pad is no longer
 * reopened until the stored signature is deleted. The options menu is rebuilt after every save,
 * load and delete so its items follow mSigKey.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Topaz;

namespace HQ
{
	/// <summary>
	/// Signature Element.
	/// </summary>
	class SigElement : PageElement
	{
		/// <summary>
		/// Shared by all instances; the constructor creates it only once, for the on-screen "Sign
		/// on the signature pad" prompt.
		/// </summary>
		private static Font sFont;
		/// <summary>
		/// Pad control, created lazily by CreateSigPad and added to the parent's controls, not to
		/// this element.
		/// </summary>
		private SigPlusNET mSig;
		/// <summary>
		/// Last rendered signature, either generated from the pad in EndEdit or decoded from the
		/// database in LoadSig; null after Clear.
		/// </summary>
		private Image mImage;
        /// <summary>
        /// Key of the stored signature now shown; non-null means the element is edit-locked and the
        /// menu offers Delete.
        /// </summary>
        private PrimaryKey mSigKey;
        private string mSigName;
        private Button mClearButton;
        private SplitButton mOptionsBtn;
		/// <summary>
		/// Set on the first pen-up; while false and the pad is shown, PaintMirror draws the prompt
		/// text.
		/// </summary>
		private bool mStarted;
		private bool _HasSignature;

        public delegate void SignatureChangedHandler(SigElement inSigElement);
        public event SignatureChangedHandler OnSignatureChanged;
		
		public SigElement()
		{
			if(sFont == null)
				sFont = new Font(FontFamily.GenericSerif,18,FontStyle.Bold);
		}
		
		public override void Setup(ConnMgr inConnMgr, EditablePictureBox inParent, Point inLocation, bool inFocus)
		{
			// The size is set before base setup, so it is the default 300 by 100 box.
			this.Size = new Size(300,100);
			base.Setup(inConnMgr, inParent, inLocation, inFocus);
            BuildOptionsMenu();
			// A focused new element opens the pad at once so the user can sign without another
			// click.
			if(this.Focused)
				BeginEdit();
		}

        private void BuildOptionsMenu()
        {
            mOptionsBtn = new SplitButton();
            mOptionsBtn.DropDowItemClicked += new ToolStripItemClickedEventHandler(DropDowItemClicked);
            mOptionsBtn.Text = CTranslator.TranslateInternal("s_BtnOptions", "Options");
            mOptionsBtn.Font = sBtnFont;
            AddControl(mOptionsBtn);
            this.CreateOptions();
        }
        /// <summary>
        /// thie MenuItems will be in two blocks.  Headers and then stored items save and load item.
        /// </summary>
        private void CreateOptions()
        {
            // Menu order is Save, then Delete only when a stored signature is shown, then a
            // disabled header and one item per saved signature of the current user.
            DataTable aTable;
            toolstripitem aTsI;
            // Cleared first because this runs again after each save, load and delete.
            this.mOptionsBtn.DropDownItems.Clear();
            aTsI = new toolstripitem();
            aTsI.Text = HQ.CTranslator.TranslateInternal("s_BtnSave","Save...");
            aTsI.Tag = "SAVE";
            this.mOptionsBtn.DropDownItems.Add(aTsI);
            if (this.mSigKey != null)
            {
                aTsI = new toolstripitem();
                aTsI.Text = "Delete " + this.mSigName;
                aTsI.Tag = "DEL";
                this.mOptionsBtn.DropDownItems.Add(aTsI);
            }


            string aQuery = "SELECT PK_Index, Name FROM sig_bitmaps WHERE FK_User=@FK_User";
            Query aQry = new Query(mConnMgr, aQuery, "sig_bitmaps",false);
            aQry.AddInputParameter("@FK_User", mConnMgr.UserKey);
            aTable = aQry.Run();
			aQry.Close();

            // With no saved signatures the header is not added, so the menu holds only Save and
            // possibly Delete.
            if (aTable.Rows.Count == 0)
                return;
            aTsI = new toolstripitem();
            aTsI.Text = HQ.CTranslator.TranslateInternal("s_BtnSavedSigs","-- Saved Signatures --");
            // The header has no Tag, so clicking it matches neither branch of DropDowItemClicked
            // and does nothing.
            aTsI.Enabled = false;
            this.mOptionsBtn.DropDownItems.Add(aTsI);
            foreach (DataRow aRow in aTable.Rows)
            {
                aTsI = new toolstripitem();
                aTsI.Text = aRow["Name"] as string;
                // A PrimaryKey tag marks a saved signature, in contrast to the string tags of the
                // command items.
                aTsI.Tag = new PrimaryKey(aRow, PrimaryKey.EOwner.eUnknown);
                this.mOptionsBtn.DropDownItems.Add(aTsI);
            }
        }
        /// <summary>
        /// Handles selection of a menu item give it a reaction to what was selected.  Tag
        /// values are used to differentiate functionalities.
        /// </summary>
        /// <param name="sender">object being wana-be.  not used</param>
        /// <param name="e">holds the clicked item whose tag is evaluated</param>
        private void DropDowItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string aString;
            PrimaryKey aPK;
            // String tags are commands; any other string is ignored. A non-string tag is tried as
            // a PrimaryKey and loaded.
            aString = e.ClickedItem.Tag as string;
            if (aString != null)
            {
                switch (aString)
                {
                    case "SAVE":
                        this.SaveSig();
                        break;
                    case "DEL":
                        this.DeleteSig();
                        break;
                    default:
                        break;
                }
                return;
            }
            aPK = e.ClickedItem.Tag as PrimaryKey;
            if (aPK != null)
            {
                this.LoadSig(aPK);
                return;
            }
        }
        private void DeleteSig()
        {
            if (this.mSigKey == null)
                return;
            (int, int) aSaveScrollLoc = this.ScrollLocation; //save the scroll position - after the dialog
            if (MessageBox.Show(CTranslator.TranslateInternal("s_DelSigConfPrefix", "This will permanently delete your signature") + " '" + this.mSigName + "'.  "
                + CTranslator.TranslateInternal("s_DelSigConfPostfix", "Are you sure that you want to do this?"), CTranslator.TranslateInternal("s_DelSigConfTitle", "Delete Signature?"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
            {
                // The scroll position is restored on both the cancel path and after deletion.
                this.ScrollLocation = aSaveScrollLoc;
                return;
            }

            string aQuery = "DELETE FROM sig_bitmaps WHERE " + PrimaryKey.WhereClause;
            NonQuery aDel = new NonQuery(mConnMgr, aQuery);
            mSigKey.AddWhereParms(aDel);
            aDel.Run();
            aDel.Close();
            // Clearing the key lifts the edit lock, so the following BeginEdit can reopen the pad
            // and the rebuilt menu drops the Delete item.
            mSigKey = null;
            CreateOptions();
            BeginEdit();
            this.Parent.Invalidate();
            this.ScrollLocation = aSaveScrollLoc;

        }
        /// <summary>
        /// Prompt the user for a signature name.  Create the bitmap and save it in the datatbase
        /// EndEdit make the bitmap and make the timapr transparent
        /// Builds a memory stream
        /// save the bitmap file on the memory stream
        /// Turn the stream into an array of bytes
        /// Create a NonQuery to save it on the database
        /// </summary>
        private void SaveSig()
        {
            (int,int) aSaveScrollLoc = this.ScrollLocation; //save the scroll position - after the dialog
            GetString aDlg = new GetString(GetString.EButtonStyle.eOKCancel, CTranslator.TranslateInternal("s_SaveSigConfTitle","Save Signature"), CTranslator.TranslateInternal("s_SaveSigConf", "Please give this signature a name:"), "MySignature");
            if (aDlg.ShowDialog() == DialogResult.Cancel)
            {
                this.ScrollLocation = aSaveScrollLoc;
                return;
            }

            // EndEdit turns the current ink into a transparent PNG in mImage before it is
            // serialized; it returns early if no pad was ever created.
            EndEdit();
            MemoryStream aStream;
            aStream = new MemoryStream();
            this.mImage.Save(aStream, ImageFormat.Png);
            // The PNG bytes are copied out of the stream so they can be sent as the BitMap
            // parameter.
            byte[] aDxfSig = new byte[aStream.Length];
            aStream.Position = 0;
            aStream.Read(aDxfSig, 0, (int)aStream.Length);
            aStream.Close();
            string aQuery = "INSERT sig_bitmaps SET BitMap=@BitMap, Name=@Name, FK_User=@FK_User,"
                + "X=@X, Y=@Y, Width=@Width, Height=@Height";
            NonQuery aQry = new NonQuery(mConnMgr, aQuery);
            aQry.AddInputParameter("@FK_User", mConnMgr.UserKey);
            aQry.AddInputParameter("@Name", aDlg.String);
            aQry.AddInputParameter("@BitMap", aDxfSig);
            aQry.AddInputParameter("@X", this.Location.X);
            aQry.AddInputParameter("@Y", this.Location.Y);
            aQry.AddInputParameter("@Width", Size.Width);
            aQry.AddInputParameter("@Height", Size.Height);
            // The returned key becomes mSigKey, so the element is edit-locked from now on.
            this.mSigKey = aQry.Run("sig_bitmaps"); // new PrimaryKey
            aQry.Close();
            this.mSigName = aDlg.String;
            // A stored signature cannot be cleared from the pad, so the Clear button is turned
            // off.
            if (this.mClearButton != null)
                this.mClearButton.Enabled = false;
            CreateOptions();
            this.ScrollLocation = aSaveScrollLoc;
        }
        /// <summary>
        /// query the database for the bitmap that was created
        /// turn it into an array of bytes and copy it to a memory stream
        /// then we can turn into a bitmap again
        /// </summary>
        /// <param name="inKey">primary key of the bitmap being wanted</param>
        private void LoadSig(PrimaryKey inKey)
        {
            string aQuery = "SELECT * FROM sig_bitmaps WHERE " + PrimaryKey.WhereClause;
            Query aQry = new Query(mConnMgr, aQuery, "sig_bitmaps",false);
            inKey.AddWhereParms(aQry);
            DataTable aTable = aQry.Run();
			aQry.Close();
			
            // Anything other than exactly one row, such as a key deleted meanwhile, leaves the
            // element unchanged.
            if (aTable.Rows.Count != 1)
                return;
            DataRow aRow = aTable.Rows[0];
            MemoryStream aSigStream = new MemoryStream((byte[])aRow["BitMap"]);
            this.mImage = new Bitmap(aSigStream);
            aSigStream.Close();
            Size = new Size((int)aRow["Width"], (int)aRow["height"]);
            int aX = (int)aRow["X"];
            int aY = (int)aRow["Y"];
            // A stored position too near the parent's bottom or right edge is pulled in so the
            // whole box is visible; for example, with parent height 1000, stored Y 990 and height
            // 100, Y becomes 900.
            if (aY > this.Parent.Height - 20)
                aY = this.Parent.Height - Size.Height;
            if (aX > this.Parent.Width - 20)
                aX = this.Parent.Width - Size.Width;
            this.Location = new Point(aX, aY);
            this.Parent.Invalidate();
            this.mSigKey = inKey;
            this.mSigName = aRow["Name"] as string;
            if (this.mClearButton != null)
                this.mClearButton.Enabled = false;
            // Hiding the pad makes Paint draw the loaded image instead of the live ink.
            if (this.mSig != null && this.mSig.Visible)
                this.mSig.Visible = false;
            this.HasSignature = true;
            CreateOptions();
        }


		protected override void OnDelete(object sender, EventArgs e)
		{
			base.OnDelete(sender,e);
			if(mSig != null)
			{
				// The pad is put into state 0 and removed from the parent, since it lives there
				// and not inside this element.
				mSig.SetTabletState(0);
				Parent.Controls.Remove(mSig);
			}
		}

		protected override void SizeChanged()
		{
			// Keeps the pad overlay matching the element's bounds when it is resized.
			if(mSig != null)
				mSig.Size = Size;
			base.SizeChanged ();
		}

		protected override void LocationChanged ()
		{
			// Keeps the pad overlay at the element's location when it is moved.
			if(mSig != null)
				mSig.Location = Location;
			base.LocationChanged ();
		}

		private void CreateSigPad()
		{
			// Runs only once per element; the Clear button is created together with the pad.
			if(mSig != null)
				return;
			mClearButton = AddButton(CTranslator.TranslateInternal("s_BtnClear","Clear"), ClearButton_Click);
			mSig = new SigPlusNET();
			mSig.SetAntiAliasEnable(false);
			mSig.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
			mSig.BackColor = Color.White;
			mSig.ForeColor = Color.Black;
            mSig.Location = Location;
			mSig.Size = Size;
			mSig.PenMove += new System.EventHandler(OnSigPenMove);
			mSig.PenUp += new System.EventHandler(OnSigPenUp);
			// The pad is added to the parent's controls at the element's location, so it covers
			// the element's area.
			Parent.Controls.Add(mSig);
		}

		private void OnSigPenUp(object sender, EventArgs e)
		{
			// Hides the prompt and tells the parent the element has changed after each stroke.
			mStarted = true;
			HasSignature = true;
			Parent.ElementChanged(this);
		}
		private void OnSigPenMove(object sender, EventArgs e)
		{
			HasSignature = true;
		}

		public bool HasSignature
		{
			get { return _HasSignature; }
			// The event fires and the Clear button follows the value on every assignment, even
			// when the value is unchanged.
			set
			{
				_HasSignature = value;
				if(mClearButton != null)
					mClearButton.Enabled = value;
				if(OnSignatureChanged != null)
					OnSignatureChanged (this);
			}
		}

		private void ClearButton_Click(object sender, EventArgs e)
		{
			// Resetting mStarted brings the prompt back; mImage is dropped only when a pad exists.
			mStarted = false;
			HasSignature = false;
			if(mSig != null)
			{
				mSig.ClearTablet();
				mImage = null;
				Parent.ElementChanged(this);
			}
		}

		public override bool IsEditLocked
		{
            get { return this.mSigKey != null; }
		}

		public override void BeginEdit()
		{
			base.BeginEdit ();
            // A saved or loaded signature keeps the pad closed.
            if (IsEditLocked)
                return;

			try
			{
				CreateSigPad();		
				mSig.SetJustifyMode(5);
				mSig.SetTabletState(1);
                mSig.Visible = true;
			}
			catch {}			
		}

        private Image GenImage(bool scale = false, bool opaque = false)
		{
            // When edit-locked or never given a pad, the stored image is returned without touching
            // the pad.
            if (IsEditLocked)
				return mImage;			// Already have it... Must have been loaded

			if (mSig == null)
				return mImage;	
		
			mSig.SetJustifyMode(5);
			// The pad renders a 500 by 150 image; with scale set it is resized to the element's
			// Size, otherwise DrawImage stretches it later.
			mSig.SetImageXSize(500);
			mSig.SetImageYSize(150);
			Image tSigImage = mSig.GetSigImage();
			Bitmap tSigBitmap;
			if(scale)
				tSigBitmap = new Bitmap(tSigImage,Size);
			else
				tSigBitmap = new Bitmap(tSigImage);

			if (!opaque)
				tSigBitmap.MakeTransparent(Color.White);
			MemoryStream img = new MemoryStream();
			tSigBitmap.Save(img, ImageFormat.Png);
			img.Position = 0;
			// The returned bitmap is decoded from the PNG bytes just written, not the bitmap that
			// was modified.
			tSigBitmap = new Bitmap(img);
			img.Close();
			return tSigBitmap;
		}
		
		public override void EndEdit()
		{
			if (mSig == null)
				return;
			// The pad is put into state 0 and hidden before the image is taken, so Paint switches
			// to drawing mImage.
			mSig.SetTabletState(0);
			mSig.Visible = false;	
			mImage = GenImage();
			base.EndEdit ();
		}

		public override void PaintMirror(PaintEventArgs pe)
		{
			// UseBackground is turned off for the drawing and restored at the end.
			bool tUse = UseBackground;
			UseBackground = false;
			// A fresh image is generated from the pad on every mirror paint, so it shows the live
			// ink.
			Image tImage = GenImage();
			if (tImage != null)
			{					
				Rectangle tBounds = new Rectangle(Location, Size);
				pe.Graphics.DrawImage(tImage, tBounds);			
			}
			if (Focused && mSig != null && mSig.Visible && !mStarted)
				pe.Graphics.DrawString("Sign on the signature pad", sFont, Brushes.Red, new PointF(Location.X,Location.Y+Size.Height/2));				
			UseBackground = tUse;
		}

		public override void Paint(PaintEventArgs e)
		{
			base.Paint (e);
            // While the pad is visible it shows the ink itself, so mImage is drawn only when the
            // pad is absent or hidden.
            if (mSig == null || !mSig.Visible)
			{
				if (mImage != null)
				{
					Rectangle tBounds = new Rectangle(Location, Size);
					e.Graphics.DrawImage(mImage, tBounds);
				}
			}				
		}

		internal override void Draw(Graphics g, double inScaleFactor)
		{
			// Ending the edit first makes sure mImage holds the latest ink before it is drawn.
			if(mSig != null && mSig.Visible)
				EndEdit();
			if (mImage == null)
				return;
			// Bounds are scaled and truncated to whole units; location (40,20) and size 300 by 100
			// at factor 2 give (80,40,600,200).
			RectangleF tRect = new RectangleF((int)(Location.X * inScaleFactor), (int)(Location.Y * inScaleFactor),(int)(Size.Width * inScaleFactor), (int)(Size.Height * inScaleFactor));
			g.DrawImage(mImage, tRect);			
		}

		internal override void Draw(Syncfusion.Pdf.Graphics.PdfGraphics g, double inScaleFactor) 
		{
			if(mSig != null && mSig.Visible)
				EndEdit();
			if (mImage == null)
				return;
			// Same flow as the Graphics overload, drawing mImage as a PDF image into the scaled
			// and truncated rectangle.
			Syncfusion.Pdf.Graphics.PdfImage tImage = Syncfusion.Pdf.Graphics.PdfImage.FromImage(mImage) as Syncfusion.Pdf.Graphics.PdfImage;
			RectangleF tRect = new RectangleF((int)(Location.X * inScaleFactor), (int)(Location.Y * inScaleFactor),(int)(Size.Width * inScaleFactor), (int)(Size.Height * inScaleFactor));
			g.DrawImage(tImage, tRect);			
		}
	}
}
