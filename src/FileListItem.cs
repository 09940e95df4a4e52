using System;
using System.Drawing;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.IO;
using System.Data;


namespace HQ
{
/// <summary>
/// This ListItem is used with a ListView to display the known information about
/// a file.  The user of this class can select a file from disk or the database.
/// The benefit of having two possible file sources is necessary because when deleting 
/// records, first the record is marked deleted.  Then the UI is updated.  As such
/// some operations need to be performed without attempting to access the databse record
/// because it is no longer accessible.  Most UI operations use the database, but some
/// forms deal with interactively loading and deleting new files from disk.  As
/// such a more responsive scheme was requried to inmplement the interactive editing
/// with the use of this ListItem class.
/// 
/// there are 2 ways to represent a ListItem:
///  using a FileInfo record to represent an existing disk file.
///  using a DataRow from the database.
///  
/// </summary>
public class FileListItem: PKListItem
  {
	#region Fields
	//Private Information only set at construction, so it need not be Locked for thread safety
	private string							mDescr;			// Descr field from associated dataset
	private string							mFilename;      // Filename field from associated dataset
	private DateTime						mFileDate;      // FileDate field, or file last write time
	private TempFileCollection				mTempFiles;     // Set of temporary files associated with this object and the app instance in general;
	private System.IO.FileInfo				mInfo;          // Provides file path for disk files
	private System.IO.FileInfo				mTempInfo;      // Provides file path for temp files that are created
    private byte[]							mFileData;      // Holds the bits of the file once loaded from the database.
    private Bitmap							mImage;			// If file type is a picture, and it has been loaded into a bitmap, then the bitmap is hung here for access.
    #endregion

    #region Object_Management
    /// <summary>
    /// Constructs an FileListItem from the disk file specified in the FileInfo record.
    /// The widgets are initialize to the disk file's date and name entities
    /// <param name="inInfo">Information about the file, including the file name, the file creation date
    /// and a path to the file.</param>
    /// <param name="inDescr">The descriptive label for the file</param>
    /// <param name="inTempFiles">A collection of temp files that we need to delete when done with them</param>
    /// 
    /// </summary>
    public FileListItem(FileInfo inInfo, string inDescr, TempFileCollection inTempFiles) :base((PrimaryKey)null, 
        new string[] {inInfo.LastWriteTimeUtc.ToShortDateString(),
                      inDescr, inInfo.Name }   )
        {
        mTempFiles	= inTempFiles;
        mDescr		= inDescr;
        mInfo		= inInfo;
        // Disk items show the UTC write time, while database items show FileDate as stored.
        mFileDate	= inInfo.LastWriteTimeUtc;			
        mFilename	= inInfo.Name;
        }
	
    /// <summary>
    /// Construct a file list item from a record of the files table.
    /// The widgets are initialized to the database's date and name entities
    /// <param name="inRow">A DataRow of the file information as extracted from a DataSet</param>
    /// <param name="inTempFiles">A collection of temp files that we need to delete when done with them</param>
    /// </summary>
    public FileListItem(DataRow inRow, TempFileCollection inTempFiles) :base(inRow, new string[]{"","",""} )
        {
        mTempFiles = inTempFiles;
        mDescr     = inRow["Descr"] as string;
        mFileDate  = (DateTime)inRow["FileDate"];
        mFilename  = inRow["Filename"] as string;
        // The base is given blank texts because the column values are only known after reading the
        // row.
        SubItems[0].Text = mFileDate.ToShortDateString();
        SubItems[1].Text = mDescr;
        SubItems[2].Text = mFilename;

        }

    /// <summary>
    /// Creates a new element based on a supplied prototype element.
    /// <param name="inLVI">The file item to copy.</param>
    /// <param name="inTempFiles">A collection of temp files that we need to delete when done with them</param>
    /// </summary>
    public FileListItem(FileListItem inLVI,  TempFileCollection inTempFiles)
        :base(inLVI)
        {
        mDescr       = inLVI.mDescr;       
        mFilename    = inLVI.mFilename;
        mFileDate    = inLVI.mFileDate;
        // The temp collection is not copied from the source, so the copy's temp files may be
        // cleaned up with a different collection.
        mTempFiles   = inTempFiles;
        mInfo        = inLVI.mInfo;
        // The byte array and bitmap are shared with the source item, not duplicated.
        mFileData    = inLVI.mFileData;
        mImage       = inLVI.mImage;

        }
    #endregion

    #region Properties

    /// <summary>
    /// Exposes the file descriptive name to the outside world as read-only.
    /// </summary>
    public string Descr     {  get  { return mDescr; } }
    /// <summary>
    /// The file name of the current instance.
    /// </summary>
    public string Filename  {  get { return mFilename; }    }
    /// <summary>
    /// The file creation date of the current instance.
    /// </summary>
    public DateTime FileDate { get { return mFileDate; } }
	#endregion

	/// <summary>
	/// This function returns an Image associated with the binary
	/// information the the file item represents.  It will only return non-null
	/// if the file is actually a valid image type, not some random binary data.
	/// </summary>
	/// <param name="inConnMgr">The database connection for loading file data if necessary.</param>
	/// <returns>The bitmap of a .jpg file, otherwise null.</returns>
	public Bitmap GetImage(ConnMgr inConnMgr)
		{
		if (mImage != null)
			return mImage;

		FileInfo f = GetTempFile(inConnMgr);
		if (f == null)
			return null;
		// The comparison is ordinal and case-sensitive, so ".JPG" or ".jpeg" files give no bitmap.
		if (f.Extension.CompareTo(".jpg") == 0)
			{
			// The bitmap is cached and shared with copies made by the copy constructor, so it is
			// kept for the item's lifetime.
			mImage = new Bitmap(f.FullName);
			}
		return mImage;
		}
	
	
	/// <summary>
	/// Gets back a file information structure that can be passed to other parts of the 
	/// system.  This function is particulary useful in the case of DataBase loaded 
	/// files, where we dont get to read the file with a file reader or reference directly
	/// from the disk.  This function does the job of writing a temp file, to the app's temp
	/// directory, and returning the FileInfo object that represents the temp file
	/// Once the file is constructed, it can be used in any way that the orginal file could 
	/// have been used.
	/// <param name="inConnMgr">The database connection for loading file data if necessary.</param>
	/// </summary>
	public FileInfo GetTempFile(ConnMgr inConnMgr)
		{
		if (mInfo != null) // Only need a temp file if it is not on disk already.
			return mInfo;
		// The temp copy is made once per item and reused, so later edits to the blob would not
		// reach it.
		if (mTempInfo != null) // if we already made a temp file dont replicate it.
			return mTempInfo;

		// Loading may leave mFileData null when the item has no key or no row matches; callers
		// then get null rather than a file.
		LoadFileData(inConnMgr);
		if (mFileData == null)
			return null;

		// The temp file is named after the stored file name alone, so two items with the same name
		// share one temp path and the later write replaces the earlier one.
		string filename = Path.GetTempPath() + mFilename;

		// FileMode.Create truncates any existing file at this path before writing.
		FileStream f = new FileStream(filename, FileMode.Create);
		f.Write(mFileData, 0, mFileData.Length);
		f.Close();
		// Registered without keeping it, so the collection deletes it when it is cleaned up; the
		// FileInfo returned here is valid only until then.
		mTempFiles.AddFile(filename, false);
		mTempInfo = new FileInfo(filename);
		return mTempInfo;
		}

	/// <summary>
	/// Gets a copy of the bits associated with the file data.  The source of the bits
	/// may be a disk file or a database blob object.  The disk file has to be read.
	/// The blob may need to by loaded from the database.  Once the blob is loaded, it 
	/// remains in memory until the file item is deallocated.
	/// <param name="inConnMgr">The database connection for reading BLOB objects</param>
	/// </summary>
	public byte[] FileData(ConnMgr inConnMgr)
		{
		// Database items have no FileInfo, so their bytes come from the cached or freshly loaded
		// blob.
		if (mInfo == null)
			{
			LoadFileData(inConnMgr);
			return mFileData;
			}
		// Because we don't have to support logfiles, I'll only support small files.
		FileStream f = mInfo.OpenRead();
		// The cast to int limits disk reads to files under 2 GB, and a single Read call is relied
		// on to fill the whole buffer.
		int size = (int)mInfo.Length;
		// Each call rereads the disk file and replaces mFileData, so the bytes reflect the file as
		// it is now, not as it was at construction.
		mFileData = new byte[size];
		f.Read(mFileData, 0, size);
		f.Close();
 		return mFileData;
		}

    /// <summary>
    /// Privately loads the file data referenced by the key field if required.
    /// </summary>
    /// <param name="inConnMgr">The database connection to read the file data.</param>
    protected void LoadFileData(ConnMgr inConnMgr)
        {
        // Items built from a FileInfo pass a null row to the base, so they have no key and are
        // never looked up in the database.
        if (this.Key == null)
            return;
        // A blob already in memory is never reloaded.
        if (mFileData != null)
            return;
        string sql = "SELECT Data FROM testfiles WHERE " + PrimaryKey.WhereClause;
        Query query = new Query(inConnMgr, sql, "testfiles", false);
        this.Key.AddWhereParms(query);
        DataTable dataSet = query.Run();
        query.Close();
        if (dataSet.Rows.Count == 0)
            return;
        // Only the first matching row is used.
        mFileData = (byte[])dataSet.Rows[0]["Data"];
        }

    }
}
