/*
 * Caches employee photos loaded from the empphotos table and keeps them current. A single static
 * cache instance serves lookups; each entry is a Photo that loads its image, tracks when to
 * recheck the database and when to expire, and notifies subscribers when its image changes. A
 * background loop repeatedly drops expired entries and refreshes entries whose recheck time has
 * passed. A Photo can also hold a temporary image set by the caller, which can be saved as a new
 * database row or reset to the previous one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace HQ
{
    public class PhotoCache
    {
        /// <summary>
        /// The first cache constructed becomes this shared instance and alone subscribes to
        /// termination; later instances still start their own loop but are not reachable through
        /// the static Photo methods.
        /// </summary>
        public static PhotoCache sPhotoCache;
        protected ConnMgr mConnMgr;
        protected List<Photo> mCache;
        private VALMEMEXThread mThread;

        public PhotoCache(ConnMgr inConnMgr)
        {
            if (sPhotoCache == null)
            {
                sPhotoCache = this;
                MainForm.TerminationNotification += MainForm_TerminationNotification;
            }

            mConnMgr = inConnMgr;
            mCache = new List<Photo>();

            mThread = new VALMEMEXThread(RunThread, "PhotoCache", mConnMgr);
            mThread.Start();
        }

        private void MainForm_TerminationNotification()
        {
            VALMEMEXThread.SafeThreadCancel(mThread);
        }

        public static async Task<Photo> Photo(PrimaryKey inEmployeeKey)
        {
            if (sPhotoCache == null)
            {
                return null;
            }

            return await sPhotoCache.GetPhoto(inEmployeeKey);
        }

        /// <summary>
        /// A hit renews the entry's 60-minute expiration; a miss loads a new entry from the
        /// database and then appends it. The load runs outside the lock, because a lock block
        /// cannot contain an await.
        /// </summary>
        public async Task<Photo> GetPhoto(PrimaryKey inEmployeeKey)
        {
            if (inEmployeeKey == null)
            {
                return null;
            }

            lock (mCache)
            {
                foreach (Photo lPhoto in mCache)
                {
                    if (lPhoto.EmployeeKey == inEmployeeKey)
                    {
                        lPhoto.Renew();
                        return lPhoto;
                    }
                }
            }

            var lNewPhoto = await HQ.Photo.CreatePhotoEntry(mConnMgr, inEmployeeKey);
            lock (mCache)
            {
                mCache.Add(lNewPhoto);
            }

            return lNewPhoto;
        }

        public Photo GetPhotoFromCache(PrimaryKey inEmployeeKey)
        {
            if (inEmployeeKey == null)
            {
                return null;
            }

            lock (mCache)
            {
                foreach (Photo lPhoto in mCache)
                {
                    if (lPhoto.EmployeeKey == inEmployeeKey)
                    {
                        return lPhoto;
                    }
                }
            }
            return null;
        }

        public static async Task<Photo> Photo(PrimaryKey inEmployeeKey, Photo.PhotoNotification inAction)
        {
            if (sPhotoCache == null)
            {
                return null;
            }

            return await sPhotoCache.GetPhoto(inEmployeeKey, inAction);
        }

        /// <summary>
        /// The callback runs once right away with the current photo and is then subscribed, so it
        /// also receives later image changes; a subscribed entry is not removed by ExpireCache.
        /// </summary>
        public async Task<Photo> GetPhoto(PrimaryKey inEmployeeKey, Photo.PhotoNotification inAction)
        {
            var lPhoto = await GetPhoto(inEmployeeKey);
            if (inAction != null)
            {
                inAction(lPhoto);
                lPhoto.NotifyPhotoUpdated += inAction;
            }
            return lPhoto;
        }

        /// <summary>
        /// Loops until the thread is cancelled: expire entries, refresh due ones, then call
        /// Wait(1000) before the next pass.
        /// </summary>
        protected void RunThread()
        {
            while (!mThread.Cancel)
            {
                ExpireCache();
                CheckForUpdates();
                mThread.Wait(1000);
            }
        }

        protected void ExpireCache()
        {
            DateTime lNow = DateTime.Now;

            List<Photo> lRemove = null;
            lock (mCache)
            {
                foreach (Photo lPhoto in mCache)
                {
                    // Expired entries are collected first, because the list cannot be changed
                    // while it is being enumerated.
                    if (lPhoto.Expiration < lNow)
                    {
                        if (lRemove == null)
                        {
                            lRemove = new List<Photo>();
                        }
                        lRemove.Add(lPhoto);
                    }
                }
                if (lRemove == null)
                {
                    return;
                }
                foreach (Photo lRem in lRemove)
                {
                    // Every expired entry gets the will-expire notice, but only entries with no
                    // update subscribers are removed and get the expired notice. Subscribed
                    // entries keep a past expiration, so they get the will-expire notice again on
                    // each pass until renewed.
                    if (lRem.NotifyPhotoWillExpire != null)
                    {
                        lRem.NotifyPhotoWillExpire(lRem);
                    }
                    if (lRem.NotifyPhotoUpdated == null)
                    {
                        mCache.Remove(lRem);
                        if (lRem.NotifyPhotoExpired != null)
                        {
                            lRem.NotifyPhotoExpired(lRem);
                        }
                    }
                }
            }
        }

        protected void CheckForUpdates()
        {
            DateTime lToday = DateTime.Now;

            lock (mCache)
            {
                foreach (Photo lPhoto in mCache)
                {
                    if (lPhoto != null)
                    {
                        // A null UpdateCheck compares false here, so entries holding a temporary
                        // image are not refreshed. Each due entry is updated synchronously while
                        // the lock is held, and a failure is logged without stopping the remaining
                        // entries.
                        if (lPhoto.UpdateCheck < lToday)
                        {
                            try
                            {
                                lPhoto.Update().GetAwaiter().GetResult();
                            }
                            catch (Exception lEx)
                            {
                                MainForm.AppLogger.Error(lEx, "Could not update photo.");
                            }
                        }
                    }
                }
            }
        }
    }


    public class Photo
    {
        /// <summary>
        /// Constructs an entry for the employee with a fresh expiration and, unless told otherwise,
        /// loads its image before returning.
        /// </summary>
        public static async Task<Photo> CreatePhotoEntry(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, bool inRetrievePhoto = true)
        {
            Photo newPhoto = new Photo(inConnMgr, inEmployeeKey); 
            if (inRetrievePhoto == true)
            {
                await newPhoto.Update();
            }

            return newPhoto;
        }

        readonly private ConnMgr mConnMgr;

        public PrimaryKey PhotoKey { get; protected set; }
        public PrimaryKey EmployeeKey { get; protected set; }

        public DateTime? UpdateCheck { get; set; }
        public DateTime Expiration { get; protected set; }
        public DateTime ModDate { get; protected set; }

        public Image Image { get; protected set; }

        public delegate void PhotoNotification(Photo inPhoto);
        public PhotoNotification NotifyPhotoUpdated;
        public PhotoNotification NotifyPhotoWillExpire;
        public PhotoNotification NotifyPhotoExpired;

        protected Photo(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            mConnMgr = inConnMgr;
            EmployeeKey = inEmployeeKey;
            Renew();
        }

        public void Renew()
        {
            Expiration = DateTime.Now.AddMinutes(60);
        }

        /// <summary>
        /// Schedules the next recheck this many minutes ahead, 10 by default; zero or a negative
        /// value clears it.
        /// </summary>
        private void UpdateInterval(int inInterval = 10)
        {
            if (inInterval <= 0)
            {
                UpdateCheck = null;
            }
            else
            {
                UpdateCheck = DateTime.Now.AddMinutes(inInterval);
            }
        }

        private delegate void UpdatePictureBoxDelegate(PictureBox inPictureBox);

        /// <summary>
        /// When called from another thread, re-enters itself through Invoke on the picture box's UI
        /// thread, so the assignment below always runs on the thread that owns the control.
        /// </summary>
        public void Update(PictureBox inPictureBox)
        {
            if (inPictureBox.InvokeRequired == true) // ensure that we are running in the context of the window thread that created this control
            {
                UpdatePictureBoxDelegate lUpdatePhoto = new UpdatePictureBoxDelegate(Update);
                inPictureBox.Invoke(lUpdatePhoto, inPictureBox);
            }
            else
            {
                try
                {
                    inPictureBox.Image = Image;
                }
                catch (Exception lEx)
                {
                    MainForm.AppLogger.Error(lEx, "Error updating photo cache entry");
                }
            }
        }

        /// <summary>
        /// Takes an image supplied from outside: stamps ModDate now, reschedules the recheck in 10
        /// minutes, renews expiration to 60 minutes, then notifies subscribers.
        /// </summary>
        public void Update(Image inPhoto)
        {
            Image = inPhoto;
            ModDate = DateTime.Now;
            UpdateInterval();
            Expiration = DateTime.Now.AddMinutes(60);
            if (NotifyPhotoUpdated != null)
            {
                NotifyPhotoUpdated(this);
            }
        }
        
        /// <summary>
        /// Reschedules the recheck first, then compares the employee's latest picture key with the
        /// held one. A new or missing key reloads the image; for the same key it reads only
        /// PK_Modified and reloads when the row is gone, clearing the key, or when the timestamp
        /// differs from ModDate.
        /// </summary>
        public async Task Update() 
        {
            UpdateInterval();
            PrimaryKey lPhotoKey = await Employee.GetLastPictureKeyAsync(mConnMgr, EmployeeKey);
            if (lPhotoKey == null || lPhotoKey != PhotoKey)
            {
                PhotoKey = lPhotoKey;
                await GetImage();
            }
            else
            {
                string lSql = "SELECT PK_Modified FROM empphotos WHERE " + PrimaryKey.WhereClause;
                Query lQuery = new Query(mConnMgr, lSql, "empphotos");
                PhotoKey.AddWhereParms(lQuery);
                var lTable = await lQuery.RunAsync();
                lQuery.Close();
                if (lTable.Rows.Count != 1)
                {
                    PhotoKey = null;
                    await GetImage();
                }
                else if ((DateTime)lTable.Rows[0]["PK_Modified"] != ModDate)
                {
                    await GetImage();
                }
            }
        }

        private bool mTempImage = false;
        private PrimaryKey mOrigKey;
        private Image mOrigImage;

        /// <summary>
        /// Does nothing while a temporary image is held, so a refresh cannot overwrite it. With no
        /// key, or no single matching row, the image becomes null; otherwise the stored bytes are
        /// decoded and ModDate is taken from the row. Subscribers are notified in each of those
        /// three cases.
        /// </summary>
        private async Task GetImage()
        {
            if (mTempImage == false)
            {
                if (PhotoKey == null)
                {
                    Image = null;
                    if (NotifyPhotoUpdated != null)
                    {
                        NotifyPhotoUpdated(this);
                    }
                }
                else
                {
                    string lSql = "SELECT Photo, PK_Modified FROM empphotos WHERE " + PrimaryKey.WhereClause;
                    Query lQuery = new Query(mConnMgr, lSql, "empphotos");
                    PhotoKey.AddWhereParms(lQuery);
                    var lTable = await lQuery.RunAsync();
                    lQuery.Close();
                    if (lTable.Rows.Count != 1)
                    {
                        Image = null;
                        if (NotifyPhotoUpdated != null)
                        {
                            NotifyPhotoUpdated(this);
                        }
                    }
                    else
                    {
                        var lRow = lTable.Rows[0];

                        ModDate = (DateTime)lRow["PK_Modified"];

                        var lMs = new MemoryStream((byte[])lRow["Photo"]);
                        var lBitmap = new Bitmap(lMs);
                        // The decoded bitmap is copied so the image no longer depends on the
                        // memory stream closed next.
                        Image = new Bitmap(lBitmap);

                        lMs.Close();

                        if (NotifyPhotoUpdated != null)
                        {
                            NotifyPhotoUpdated(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first temporary image saves the current key and image for Reset; further calls keep
        /// that saved pair. Rechecks are disabled and the key cleared while a temporary image is
        /// held, and saving, if asked, happens before subscribers are notified.
        /// </summary>
        public async Task SetImage(Image inImage, bool inSave)
        {
            if (mTempImage == false)
            {
                mOrigKey = PhotoKey;
                mOrigImage = Image;
            }

            UpdateInterval(0);

            mTempImage = true;
            PhotoKey = null;
            Image = inImage;

            if (inSave == true)
            {
                await Save();
            }

            if (NotifyPhotoUpdated != null)
            {
                NotifyPhotoUpdated(this);
            }
        }

        public async Task SetImage(Stream inStream, bool inSave)
        {
            if (inStream == null)
            {
                return;
            }

            // Copied into a second bitmap so the caller can close the stream once this returns.
            var lBitmap = new Bitmap(inStream);
            var lTemp = new Bitmap(lBitmap);
            lBitmap.Dispose();

            await SetImage(lTemp, inSave);
        }

        public async Task SetImage(byte[] inData, bool inSave)
        {
            if (inData == null)
            {
                return;
            }

            var lMs = new MemoryStream(inData);
            await SetImage(lMs, inSave);
            lMs.Close();
        }

        /// <summary>
        /// Restores the key and image saved by the first SetImage, leaves temporary mode and
        /// reschedules rechecks; does nothing when no temporary image is held, including after
        /// Save.
        /// </summary>
        public void Reset()
        {
            if (mTempImage == false)
            {
                return;
            }

            PhotoKey = mOrigKey;
            mOrigKey = null;
            Image = mOrigImage;
            mOrigImage = null;
            mTempImage = false;

            UpdateInterval();

            if (NotifyPhotoUpdated != null)
            {
                NotifyPhotoUpdated(this);
            }
        }

        /// <summary>
        /// Writes the temporary image as a new JPEG row for the employee and commits it: the key
        /// comes from the insert, temporary state and saved originals are dropped, rechecks resume
        /// and a history entry is recorded. Returns without writing when no temporary image is held
        /// or it is null.
        /// </summary>
        public async Task Save()
        {
            if (mTempImage == false)
            {
                return; // silently ignore
            }

            if (Image == null)
            {
                return;
            }

            var lMs = new MemoryStream();
            Image.Save(lMs, System.Drawing.Imaging.ImageFormat.Jpeg);
            lMs.Position = 0;
            byte[] lData = new byte[lMs.Length];
            await lMs.ReadAsync(lData, 0, lData.Length);
            lMs.Close();

            string lSql = "INSERT empphotos SET Photo=@Photo,PhotoType=@PhotoType,Date=@Date,FK_Employees=@FK_Employees";
            NonQuery lQuery = new NonQuery(mConnMgr, lSql);
            lQuery.AddInputParameter("@Photo", lData);
            lQuery.AddInputParameter("@PhotoType", ".jpg");
            lQuery.AddInputParameter("@Date", DateTime.Now);
            lQuery.AddInputParameter("@FK_Employees", EmployeeKey);
            PhotoKey = await lQuery.RunAsync(PhotoKey);
            lQuery.Close();

            mTempImage = false;
            mOrigImage = null;
            mOrigKey = null;
            UpdateInterval();

            Employee.AddHistoryEntry(EmployeeKey, mConnMgr, Employee.EEvents.eOther, "Photo Updated");
        }
    }
}
