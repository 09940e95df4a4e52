/*
 * Pairs image files from a folder with badges whose tests fall in a chosen date range, then stores
 * each pairing as a row in documents and can delete the source files. The constructor fills the
 * category list, resolves the image folder, loads thumbnails recursively into lv_Images and
 * queries badges into mBadges and lv_Badges. Dragging an image onto a badge, shift-clicking a
 * badge or the context menu all go through DoAssignImage, which moves the file's item out of
 * lv_Images and marks the badge with icon 1. Drive events retarget the folder, and b_Save writes
 * every badge in mBadges that holds a file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using HQ.App;
using HQ.DevSupport;

using Dolinay;


namespace HQ
{
	public partial class BadgeImageMatcher : Form
	{
		/// <summary>
		/// One loaded file on disk, with the index of its 32x32 thumbnail in il_Images.
		/// </summary>
		private class ImageFile
		{
			public FileInfo FileInfo { get; set; }
			public int ImageIndex { get; set; }

			/// <summary>
			/// The constructor disposes the bitmap it is given, so loading a file does not keep it
			/// open after its thumbnail is made.
			/// </summary>
			public ImageFile(FileInfo inFileInfo, Image inImage)
			{
				FileInfo = inFileInfo;
                if (inImage != null) inImage.Dispose();
			}

			/// <summary>
			/// Each get opens a new Bitmap from the file, and the caller owns and must dispose it;
			/// a Bitmap opened from a file keeps that file locked until disposed. The setter stores
			/// nothing.
			/// </summary>
			public Image Image
			{
				get
				{
					return new Bitmap(FileInfo.FullName);
				}
				set
				{
				}
			}
		}

		/// <summary>
		/// A badge row shown directly as an item in lv_Badges, since it is added to that list and
		/// cast back from its selection. ImageFile is null until a file is assigned.
		/// </summary>
		private class BadgeData : PKListItem
		{
			public ImageFile ImageFile { get; set; }
			public string BadgeNum { get; set; }
			public PrimaryKey EmployeeKey { get; set; }
			public PrimaryKey TestSeries { get; set; }
			/// <summary>
			/// Icon index to restore when an assignment is cleared; set to 0 wherever badges are
			/// created here.
			/// </summary>
			public int OrigImageIndex { get; set; }

			public BadgeData(DataRow inRow) : base(inRow, inRow["BadgeNum"] as string)
			{
				BadgeNum = inRow["BadgeNum"] as string;
				EmployeeKey = new PrimaryKey(inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);
				TestSeries = new PrimaryKey(inRow, "FK_Tests", PrimaryKey.EOwner.eUnknown);
			}
		}

		private ConnMgr mConnMgr;
		/// <summary>
		/// Every file found by the last LoadImages call, rebuilt from scratch on each call.
		/// </summary>
		private List<ImageFile> mFiles;
		/// <summary>
		/// Master badge list; DoSearch only filters what lv_Badges shows, and b_Save walks this
		/// list rather than the view.
		/// </summary>
		private List<BadgeData> mBadges;
		/// <summary>
		/// Date range as whole days; both ends are inclusive because queries use mEnd plus one day
		/// as an exclusive bound.
		/// </summary>
		private DateTime mStart;
		private DateTime mEnd;
        private DriveDetector mDriveDetector;
        /// <summary>
        /// Radio button whose range is loaded, used by the date handlers to skip repeat reloads and
        /// to restore the choice when the custom dialog is cancelled.
        /// </summary>
        private RadioButton mCurDateButton;

		#region Designer-related definitions
		private System.ComponentModel.IContainer components;
        private ListView lv_Images;
        private ListView lv_Badges;
        private PictureBox pb_Image;
        private System.Windows.Forms.Label l_FileData;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.RadioButton rb_Today;
        private System.Windows.Forms.RadioButton rb_Yesterday;
        private System.Windows.Forms.RadioButton rb_CustomDates;
        private System.Windows.Forms.ComboBox cb_Category;
        private System.Windows.Forms.GroupBox groupBox1;
        private TextBox t_Name;
        private Label label2;
        private Label label1;
        private ImageList il_BadgeIcons;
        private FolderBrowserDialog fb_Images;
        private Button b_SelFolder;
        private ImageList il_Images;
        private CheckBox c_DeleteFiles;
        private TextBox t_PrefHeight;
        private TextBox t_PrefWidth;
        private Label label3;
        private System.Windows.Forms.PictureBox pb_FromImages;
        private System.Windows.Forms.PictureBox pb_FromBadges;
        private TextBox t_Search;
        private System.Windows.Forms.PictureBox pictureBox1;
        private ContextMenuStrip ms_Badges;
        private ToolStripMenuItem mi_ClearImage;
        private ToolStripMenuItem mi_AssignImage;
        private System.Windows.Forms.Label label4;
        private ContextMenuStrip ms_Images;
        private ToolStripMenuItem deleteFileToolStripMenuItem;
        private ImageList il_SmallBadgeIcons;
        private Button b_AddBadge;
		#endregion Designer-related definitions

		#region Constructors

		public BadgeImageMatcher(ConnMgr inConnMgr)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            mConnMgr = inConnMgr;

            // Typing in t_Search runs DoSearch through this manager.
            SearchManager sm = new SearchManager(t_Search, 1);
            sm.DoSearch += DoSearch;

            // mStart, mEnd and mCurDateButton are set before LoadBadges runs, and they match
            // rb_Today, which the designer checks.
            mStart = mEnd = DateTime.Today;
            mCurDateButton = rb_Today;

            mDriveDetector = new DriveDetector(this);
            mDriveDetector.DeviceArrived += new DriveDetectorEventHandler(mDriveDetector_DeviceArrived);
            mDriveDetector.DeviceRemoved += new DriveDetectorEventHandler(mDriveDetector_DeviceRemoved);
            mDriveDetector.QueryRemove += new DriveDetectorEventHandler(mDriveDetector_QueryRemove);

			// GetFolder must run before LoadImages, which reads fb_Images.SelectedPath; LoadBadges
			// runs with mBadges still null, so it allocates the list.
			LoadDocumentCategories();
            GetFolder();
			LoadImages();
			LoadBadges();
			SetupDragAndDrop();
		}

        /// <summary>
        /// Refuses to let a drive be removed while the image folder sits on it, comparing path
        /// roots without regard to case.
        /// </summary>
        private void mDriveDetector_QueryRemove(object sender, DriveDetectorEventArgs e)
        {
            string root = Path.GetPathRoot(fb_Images.SelectedPath);
            e.Cancel = string.Compare(root, e.Drive, true) == 0;
        }

        /// <summary>
        /// When the drive holding the image folder goes away, the folder falls back to the saved
        /// setting or the desktop default and the list is reloaded.
        /// </summary>
        private void mDriveDetector_DeviceRemoved(object sender, DriveDetectorEventArgs e)
        {
            if (string.Compare(Path.GetPathRoot(fb_Images.SelectedPath), e.Drive, true) == 0)
            {
                GetFolder();
                LoadImages();
            }
        }

        /// <summary>
        /// A newly arrived drive becomes the image folder without changing the saved setting.
        /// Asking for removal queries is what lets mDriveDetector_QueryRemove veto ejecting this
        /// drive.
        /// </summary>
        private void mDriveDetector_DeviceArrived(object sender, DriveDetectorEventArgs e)
        {
            e.HookQueryRemove = true;
            fb_Images.SelectedPath = e.Drive;
            LoadImages();
        }

        /// <summary>
        /// Rebuilds the visible badge list from mBadges. Empty text shows every badge and disables
        /// b_AddBadge; otherwise matching is a case-insensitive substring test, so "a1" matches
        /// "XA12".
        /// </summary>
        private void DoSearch(object inSearchField, string inText)
        {
            lv_Badges.Items.Clear();

            if (inText.Length == 0)
            {
                foreach (BadgeData bd in mBadges)
                {
                    lv_Badges.Items.Add(bd);
                }

                b_AddBadge.Enabled = false;

                return;
            }

            string query = inText.ToUpper();

            foreach (BadgeData bd in mBadges)
            {
                if (bd.BadgeNum.ToUpper().Contains(query))
                {
                    lv_Badges.Items.Add(bd);
                }
            }

            b_AddBadge.Enabled = true;
        }

        #region Drag & Drop

        private void SetupDragAndDrop()
        {
            lv_Badges.AllowDrop = true;

            lv_Badges.DragDrop += new DragEventHandler(lv_Badges_DragDrop);
            lv_Badges.DragEnter += new DragEventHandler(lv_Badges_DragEnter);
            lv_Badges.DragOver += new DragEventHandler(lv_Badges_DragOver);

            lv_Images.ItemDrag += new ItemDragEventHandler(lv_Images_ItemDrag);
            lv_Images.QueryContinueDrag += new QueryContinueDragEventHandler(lv_Images_QueryContinueDrag);
        }

        /// <summary>
        /// Left empty; drag continuation uses the default behavior.
        /// </summary>
        private void lv_Images_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
        }

        /// <summary>
        /// Only a single selected file is dragged, and the drag carries the ImageFile object
        /// itself, which lv_Badges_DragDrop reads back by type.
        /// </summary>
        private void lv_Images_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (lv_Images.SelectedItems.Count != 1)
            {
                return;
            }

            ImageFile data = lv_Images.SelectedItems[0].Tag as ImageFile;
            lv_Images.DoDragDrop(data, DragDropEffects.Copy);
        }

        /// <summary>
        /// Drag coordinates arrive in screen space and are converted before hit-testing. Hovering
        /// over a badge selects it and allows a copy; empty space clears the selection and refuses
        /// the drop.
        /// </summary>
        private void lv_Badges_DragOver(object sender, DragEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            pt = lv_Badges.PointToClient(pt);
            BadgeData data = lv_Badges.GetItemAt(pt.X, pt.Y) as BadgeData;
            if (data == null)
            {
                e.Effect = DragDropEffects.None;
                lv_Badges.SelectedItems.Clear();
                return;
            }

            e.Effect = DragDropEffects.Copy;

            if (!data.Selected)
            {
                lv_Badges.SelectedItems.Clear();
                data.Selected = true;
            }

            if (!lv_Badges.Focused)
            {
                lv_Badges.Focus();
            }
        }

        private void lv_Badges_DragEnter(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// The drop target is the badge under the cursor, found the same way as in DragOver; a drop
        /// on empty space does nothing.
        /// </summary>
        private void lv_Badges_DragDrop(object sender, DragEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            pt = lv_Badges.PointToClient(pt);
            BadgeData data = lv_Badges.GetItemAt(pt.X, pt.Y) as BadgeData;
            if (data == null)
            {
                return;
            }

            ImageFile imgFile = e.Data.GetData(typeof(ImageFile)) as ImageFile;

            DoAssignImage(imgFile, data);

            if (data == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.Copy;
        }
        #endregion

        /// <summary>
        /// Reloads badges tested within mStart..mEnd while keeping any badge that already has a
        /// file assigned, even if its date is now out of range.
        /// </summary>
        private void LoadBadges()
        {
            lv_Badges.Items.Clear();

            List<BadgeData> existing = new List<BadgeData>();

            if (mBadges == null)
            {
                mBadges = new List<BadgeData>();
            }
            else
            {
                // Preserve existing imported association even if they don't match the selected dates.
                foreach(BadgeData bd in mBadges)
                {
                    if (bd.ImageFile != null)
                    {
                        existing.Add(bd);
                    }
                }

                // Only badges with a file are kept; all others are discarded and re-read from the
                // query.
                mBadges.Clear();
            }

            // Only the top-level test row is joined (ParentTest IS NULL), and the end bound is
            // exclusive.
            string query = "SELECT badges.PK_Index, BadgeNum, badges.Status, FK_Employees, FK_Tests " +
                "FROM badges INNER JOIN testresults ON badges.FK_Tests=testresults.FK_TestSeries " +
                "AND testresults.ParentTest IS NULL " +
                "WHERE TestDate>=@Start AND TestDate<@End ORDER BY BadgeNum";

            Query q = new Query(mConnMgr, query, "badges");

            q.AddInputParameter("@Start", mStart);
            // Adding a day makes the whole end day count: for Today, Start is today at midnight
            // and End is tomorrow at midnight.
            q.AddInputParameter("@End", mEnd.AddDays(1));

            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow dr in dt.Rows)
            {
                BadgeData data = new BadgeData(dr);

                bool found = false;
                foreach (BadgeData bd in existing)
                {
                    // A query row whose TestSeries compares equal to a kept badge's is skipped, so
                    // the kept object with its assignment is not listed twice.
                    if (bd.TestSeries == data.TestSeries)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    data.OrigImageIndex = 0;
                    data.ImageIndex = 0;
                    lv_Badges.Items.Add(data);

                    mBadges.Add(data);
                }
            }

            // Kept badges are appended after the query rows, so they appear at the end of the list
            // instead of in BadgeNum order.
            mBadges.AddRange(existing);

            foreach (BadgeData bd in existing)
            {
                lv_Badges.Items.Add(bd);
            }
        }

        /// <summary>
        /// Fills cb_Category with non-deprecated employee document types and preselects the one
        /// whose key matches the server's test results document type setting.
        /// </summary>
        private void LoadDocumentCategories()
        {
            string query = "SELECT PK_Index, Descr FROM doctypes WHERE Category=@Category AND Deprecated=@Deprecated " +
                "ORDER BY Descr";

            Query q = new Query(mConnMgr, query, "doctypes");

            q.AddInputParameter("@Category", (int)PrimaryKey.EOwner.eEmployee);
            q.AddInputParameter("@Deprecated", false);

            DataTable dt = q.Run();

            long defKey = 0;

            try
            {
                // If the setting is missing or not a number, defKey stays 0 and the parse error is
                // swallowed.
                defKey = long.Parse(mConnMgr.GetServerValue(EditPerson.kTestResultsDocTypeKey));
            }
            catch
            {
            }

            int itemToSelect = -1;

            foreach (DataRow dr in dt.Rows)
            {
                PKListItem item = new PKListItem(new PrimaryKey(dr, "PK_Index", PrimaryKey.EOwner.eUnknown), dr["Descr"] as string);
                if (item.Key.Index == defKey)
                {
                    // Taken before the Add, so this equals the index the item receives.
                    itemToSelect = cb_Category.Items.Count;
                }

                cb_Category.Items.Add(item);
            }

            // With no match this is -1, which leaves nothing selected.
            cb_Category.SelectedIndex = itemToSelect;
        }

        /// <summary>
        /// Rebuilds the thumbnail list and mFiles from the selected folder, creating the folder if
        /// it does not exist. Any exception ends loading silently, leaving whatever was loaded so
        /// far.
        /// </summary>
        protected void LoadImages()
        {
            lv_Images.Items.Clear();
            il_Images.Images.Clear();

            mFiles = new List<ImageFile>();

            try
            {
                DirectoryInfo di = new DirectoryInfo(fb_Images.SelectedPath);
                if (!di.Exists) di.Create();
                LoadImages(di);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads files of one folder, then recurses into each subfolder, so a folder's files come
        /// before its subfolders' contents.
        /// </summary>
        protected void LoadImages(DirectoryInfo di)
        {
            FileInfo[] files = di.GetFiles();

            foreach(FileInfo fi in files)
            {
                // Hidden files and names starting with a dot are skipped.
                if ((fi.Attributes & FileAttributes.Hidden) != 0) continue;
                if (fi.Name.Length == 0 || fi.Name[0] == '.') continue;

                Image imageRaw = null;
                Image image = null;
                int index = -1;

                // A file that cannot be opened as a bitmap is skipped; index is only taken after
                // the thumbnail is made, so thumbnail indexes stay contiguous.
                try
                {
                    imageRaw = new Bitmap(fi.FullName);

                    image = imageRaw.GetThumbnailImage(32, 32, null, IntPtr.Zero);

                    index = il_Images.Images.Count;
                    il_Images.Images.Add(image);
                }
                catch
                {
                    continue;
                }

                ListViewItem item = new ListViewItem(fi.Name, index);
                lv_Images.Items.Add(item);

				// The full-size bitmap goes to ImageFile, whose constructor disposes it and
				// releases the file.
				ImageFile imgFile = new ImageFile(fi, imageRaw);
				imgFile.ImageIndex = index;

				item.Tag = imgFile;
				mFiles.Add(imgFile);
			}

			DirectoryInfo[] dirs = di.GetDirectories();

            foreach (DirectoryInfo nextDir in dirs)
            {
                LoadImages(nextDir);
            }
        }

        /// <summary>
        /// Uses the folder saved under BadgeImageFolder; with no saved value it falls back to a BC
        /// folder on the desktop, creating it if needed.
        /// </summary>
        protected void GetFolder()
        {
            string curDir = mConnMgr.ReadLocalSetting("BadgeImageFolder");
            if (curDir == null)
            {
                DirectoryInfo di = new DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory));
                string pathString = string.Format("{0}\\BC", di.FullName);

                DirectoryInfo newDi = new DirectoryInfo(pathString);
                if (!newDi.Exists) newDi.Create();

                curDir = newDi.FullName;
            }

            if (curDir != null)
            {
                fb_Images.SelectedPath = curDir;
            }
        }

        /// <summary>
        /// A cancelled dialog changes nothing; otherwise the choice is saved for later sessions and
        /// the images are reloaded.
        /// </summary>
        private void b_SelFolder_Click(object sender, EventArgs e)
        {
            if (fb_Images.ShowDialog(this) == DialogResult.Cancel) return;

            mConnMgr.SaveLocalSetting("BadgeImageFolder", fb_Images.SelectedPath);

            LoadImages();
        }

        /// <summary>
        /// Skips the reload when Today is already the loaded range.
        /// </summary>
        private void rb_Today_CheckedChanged(object sender, EventArgs e)
        {
            if (mCurDateButton == rb_Today) return;

            mStart = mEnd = DateTime.Today;
            mCurDateButton = rb_Today;

            LoadBadges();
        }

        /// <summary>
        /// Same pattern as rb_Today, with a one-day range on the previous day.
        /// </summary>
        private void rb_Yesterday_CheckedChanged(object sender, EventArgs e)
        {
            if (mCurDateButton == rb_Yesterday) return;

            mStart = mEnd = DateTime.Today.AddDays(-1);
            mCurDateButton = rb_Yesterday;

            LoadBadges();
        }

        private void rb_CustomDates_CheckedChanged(object sender, EventArgs e)
        {
            // Ignores the event when it fires for this button being unchecked, and when custom
            // dates are already loaded, so choosing Custom again does not reopen the dialog.
            if (mCurDateButton == rb_CustomDates || !rb_CustomDates.Checked) return;

            GetTwoDates dates = new GetTwoDates("Select the start and end dates", "Start Date", mStart, "End Date", mEnd);

            if (dates.ShowDialog(this) == DialogResult.Cancel)
            {
                // Rechecking the previous button restores the radio choice; that button's handler
                // returns early because mCurDateButton still names it, and this handler returns
                // because Custom is now unchecked.
                mCurDateButton.Checked = true;
                return;
            }

            mStart = dates.Date1;
            mEnd = dates.Date2;
            mCurDateButton = rb_CustomDates;
            LoadBadges();
        }

        /// <summary>
        /// The shown bitmap is one the form owns, so it is detached and disposed to release the
        /// lock on its file.
        /// </summary>
        private void ClearDisplayedImage()
        {
            if (pb_Image.Image != null)
            {
                Image img = pb_Image.Image;
                pb_Image.Image = null;
                pb_Image.Tag = null;
                img.Dispose();
            }
        }

        /// <summary>
        /// Shows a fresh bitmap of the file and its details, or a prompt when null. The label reads
        /// creation time, then width x height and size, for example "640x480 (52311 bytes)".
        /// </summary>
        private void ShowImage(ImageFile img)
        {
            ClearDisplayedImage();

            if (img == null)
            {
                l_FileData.Text = "Select an image";
                return;
            }

			Image image = img.Image;

			pb_Image.Image = image;
            pb_Image.Tag = img;
            l_FileData.Text = image != null ? string.Format("{0}\r\n{2}x{3} ({1} bytes)", img.FileInfo.CreationTime, img.FileInfo.Length, image.Width, image.Height) : "";
        }

        private void lv_Images_Click(object sender, EventArgs e)
        {
            pb_FromImages.Visible = true;
            pb_FromBadges.Visible = false;

            if (lv_Images.SelectedItems.Count == 0)
            {
                ShowImage(null);
                return;
            }

            ShowImage(lv_Images.SelectedItems[0].Tag as ImageFile);
        }

        /// <summary>
        /// Holding Shift while clicking a badge first assigns the selected image to it, so the
        /// preview below shows the new assignment.
        /// </summary>
        private void lv_Badges_Click(object sender, EventArgs e)
        {
            if (App.Utilities.IsShiftKeyDown())
            {
                DoAssignImage();
            }

            pb_FromImages.Visible = false;
            pb_FromBadges.Visible = true;

            if (lv_Badges.SelectedItems.Count == 0)
            {
                ShowImage(null);
                return;
            }

            ShowImage(((BadgeData)lv_Badges.SelectedItems[0]).ImageFile);
        }

        private void lv_Images_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Images.SelectedItems.Count == 0)
            {
                return;
            }

            // Opens the image in the default program for .jpeg files.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo((lv_Images.SelectedItems[0].Tag as ImageFile).FileInfo.FullName) { UseShellExecute = true });
        }

        /// <summary>
        /// Scales the image to the given width keeping its aspect ratio and returns it encoded as
        /// JPEG. For example, 4000x3000 at width 800 gives ratio 0.75 and a size of 800x600; the
        /// height is truncated, not rounded.
        /// </summary>
        private byte[] ProcessImage(Image inImage, int inWidth)
        {
            double ratio = (double)inImage.Height / inImage.Width;

            // Create the minimized image.
            Size newSize = new Size(inWidth, (int)(inWidth * ratio));
            Bitmap image = new Bitmap(inImage, newSize);

            // Convert the image to a JPG.
            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Jpeg);

            // Get the resulting byte array.
            byte[] sendBytes = ms.ToArray();

            // Close all the things!

            ms.Close();
            image.Dispose();

            return sendBytes;
        }

        /// <summary>
        /// Inserts one documents row per badge in mBadges that has a file, including kept badges
        /// outside the current range, then closes the form with OK.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            // Releases the preview's file lock so the displayed file can be deleted later in the
            // loop.
            ClearDisplayedImage();

            FloatingMessageBox wait = new FloatingMessageBox("Saving Images", "The images are being saved.  Please wait...");
            wait.Show(this);

            string query = "INSERT INTO documents SET FileName=@FileName, Descr=@Descr, Deprecated=@Deprecated," +
                        "FileDate=@FileDate, FileData=@FileData, FK_Employees=@FK_Employees, FK_TestSeries=@FK_TestSeries," +
                        "FK_DocTypes=@FK_DocTypes, Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key";

            NonQuery q = new NonQuery(mConnMgr);

            // Every row gets the category chosen in cb_Category.
            PrimaryKey key = (cb_Category.SelectedItem as PKListItem).Key;

            int maxImageWidth;
            // A non-numeric width becomes 0, which turns resizing off.
            if (!int.TryParse(t_PrefWidth.Text, out maxImageWidth))
            {
                maxImageWidth = 0;
            }

            pb_Image.Image = null; // releases File-locks for files that will be deleted.

            foreach (BadgeData data in mBadges)
            {
                if (data.ImageFile == null) continue;

                // The name template has {BadgeNum} replaced, so "Photo {BadgeNum}" for badge A123
                // becomes "Photo A123".
                string name = t_Name.Text.Replace("{BadgeNum}", data.BadgeNum);

                byte[] sendBytes = null;

                Image image = data.ImageFile.Image;

                // Only images wider than a positive limit are resized and re-encoded; all others
                // are stored with their original file bytes.
                if (maxImageWidth > 0 && image.Width > maxImageWidth)
                {
                    sendBytes = ProcessImage(image, maxImageWidth);
                }
                else
                {
                    sendBytes = new byte[data.ImageFile.FileInfo.Length];

                    FileStream stream = data.ImageFile.FileInfo.OpenRead();
                    stream.Read(sendBytes, 0, (int)data.ImageFile.FileInfo.Length);
                    stream.Close();
                }

				// Disposing this bitmap drops its lock so the file can be deleted below.
				image.Dispose();

                q.Reset(query);
                q.AddInputParameter("@FileName", data.ImageFile.FileInfo.Name);
                q.AddInputParameter("@Descr", name);
                q.AddInputParameter("@Deprecated", false);
                q.AddInputParameter("@FileDate", data.ImageFile.FileInfo.LastWriteTimeUtc);
                q.AddInputParameter("@FileData", sendBytes);
                q.AddInputParameter("@FK_Employees", data.EmployeeKey);
                q.AddInputParameter("@FK_TestSeries", data.TestSeries);
                q.AddInputParameter("@FK_DocTypes", key);
                // The document is tied to two owners: the employee first, then the test series.
                q.AddInputParameter("@Owner", PrimaryKey.EOwner.eEmployee);
                q.AddInputParameter("@OwnerKey", data.EmployeeKey);
                q.AddInputParameter("@Owner2", PrimaryKey.EOwner.eTestSeries);
                q.AddInputParameter("@Owner2Key", data.TestSeries);
                q.Run();

                // A failed deletion is reported and the loop goes on with the next badge; the
                // database row has already been written.
                if (c_DeleteFiles.Checked)
                {
                    string fileName = data.ImageFile.FileInfo.Name;

                    try
                    {
                        data.ImageFile.FileInfo.Delete();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "Could not delete " + fileName + ".  You will need to manually delete this file.\r\n\r\n" + ex.Message, "Error");
                    }
                }
            }

            wait.Close();
            q.Close();

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            t_Search.Text = "";
        }

        /// <summary>
        /// Every window message goes on to the drive detector after normal handling; this is how
        /// the detector built with this form sees device notifications.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);

            // DriveDetector functionality
            if (mDriveDetector != null)
            {
                mDriveDetector.WndProc(ref m);
            }
        }

        /// <summary>
        /// Returns each selected badge's file to the image list as a new item with its old
        /// thumbnail and restores the badge's original icon.
        /// </summary>
        private void mi_ClearImage_Click(object sender, EventArgs e)
        {
            foreach (BadgeData bd in lv_Badges.SelectedItems)
            {
                if (bd.ImageFile != null)
                {
                    ListViewItem item = new ListViewItem(bd.ImageFile.FileInfo.Name, bd.ImageFile.ImageIndex);
                    item.Tag = bd.ImageFile;
                    lv_Images.Items.Add(item);

                    bd.ImageFile = null;
                    bd.ImageIndex = (int)bd.OrigImageIndex;
                }
            }

			ShowImage(null);
		}

        private void mi_AssignImage_Click(object sender, EventArgs e)
        {
            DoAssignImage();
        }

        /// <summary>
        /// Acts only when exactly one image and one badge are selected.
        /// </summary>
        private void DoAssignImage()
        {
            if (lv_Images.SelectedItems.Count != 1)
            {
                return;
            }

            if (lv_Badges.SelectedItems.Count != 1)
            {
                return;
            }

            ImageFile file = lv_Images.SelectedItems[0].Tag as ImageFile;
            BadgeData dest = lv_Badges.SelectedItems[0] as BadgeData;

            DoAssignImage(file, dest);
        }

        /// <summary>
        /// Assigns a file to a badge. The file's item is found by reference and removed, so an
        /// assigned file no longer appears in lv_Images. If the badge already had a file, that file
        /// gets a new item back in lv_Images. Index 1 is the icon keyed BadgeWithImage.png in the
        /// badge lists.
        /// </summary>
        private void DoAssignImage(ImageFile image, BadgeData badge)
        {
            ListViewItem fileItem = null;

            foreach (ListViewItem item in lv_Images.Items)
            {
                if (image == item.Tag)
                {
                    fileItem = item;
                    break;
                }
            }

            if (badge.ImageFile != null)
            {
                // unassign the existing.
                ListViewItem item = new ListViewItem(badge.ImageFile.FileInfo.Name, badge.ImageFile.ImageIndex);
                item.Tag = badge.ImageFile;
                if (fileItem != null)
                {
                    fileItem.Tag = badge.ImageFile;
                }

                lv_Images.Items.Add(item);
            }

            badge.ImageFile = image;
            badge.ImageIndex = 1;

            if (fileItem != null)
            {
                lv_Images.Items.Remove(fileItem);
            }

			ShowImage(image);
        }
        #endregion

        private void ms_Badges_Opening(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// The detector is disposed on every close, whether by save, cancel or the title bar.
        /// </summary>
        private void BadgeImageMatcher_FormClosing(object sender, FormClosingEventArgs e)
        {
            mDriveDetector.Dispose();
        }

        private void b_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Deletes the selected files after a confirmation that defaults to No. A file whose
        /// deletion throws keeps its item, with no message.
        /// </summary>
        private void deleteFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lv_Images.SelectedItems.Count == 0)
            {
                return;
            }

            if (MessageBox.Show(this, "Are you sure that you want to delete the selected file(s)?  This cannot be undone.", "Delete Files?",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            List<ListViewItem> itemsToRemove = new List<ListViewItem>(lv_Images.SelectedItems.Count);

            foreach (ListViewItem item in lv_Images.SelectedItems)
            {
                try
                {
                    ImageFile file = item.Tag as ImageFile;
                    file.Image.Dispose();
                    file.Image = null;

                    file.FileInfo.Delete();
                    itemsToRemove.Add(item);
                }
                catch
                {
                }
            }

            // Items are removed after the loop because SelectedItems is being enumerated above.
            foreach(ListViewItem item in itemsToRemove)
            {
                lv_Images.Items.Remove(item);
            }
        }

        /// <summary>
        /// Opens the badge editor modally for the double-clicked badge; the list is not reloaded
        /// afterwards.
        /// </summary>
        private void lv_Badges_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Badges.SelectedItems.Count == 0)
            {
                return;
            }

            BadgeData data = lv_Badges.SelectedItems[0] as BadgeData;
            EditBadge editBadge = new EditBadge(mConnMgr, data.Key);
            editBadge.ShowDialog(this);
        }

        /// <summary>
        /// Adds every badge whose number starts with the search text, ignoring the date range, to
        /// both lv_Badges and mBadges with the no-image icon.
        /// </summary>
        private void b_AddBadge_Click(object sender, EventArgs e)
        {
            string query = "SELECT badges.PK_Index, BadgeNum, badges.Status, FK_Employees, FK_Tests " +
                "FROM badges INNER JOIN testresults ON badges.FK_Tests=testresults.FK_TestSeries " +
                "AND testresults.ParentTest IS NULL " +
                "WHERE BadgeNum LIKE @Search ORDER BY BadgeNum";

            Query q = new Query(mConnMgr, query, "badges");

            // The trailing wildcard makes this a prefix match: "A12" becomes "A12%".
            q.AddInputParameter("@Search", t_Search.Text + "%");
            q.AddInputParameter("@Start", mStart);
            q.AddInputParameter("@End", mEnd.AddDays(1));

            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow dr in dt.Rows)
            {
                BadgeData data = new BadgeData(dr);
                data.OrigImageIndex = 0;
                data.ImageIndex = 0;
                lv_Badges.Items.Add(data);

                mBadges.Add(data);
            }
        }
    }
}
