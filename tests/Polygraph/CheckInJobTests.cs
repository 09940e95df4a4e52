using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// J125: Check In. With the examinee's photo and scanned ID in place, Save checks the exam in
    /// for the examiner and files the ID with the person and the exam.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class CheckInJobTests
    {
        private readonly TestDatabase mDb;

        public CheckInJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void CheckInMarksTheExamAndFilesTheScannedID()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "CheckIn");
            PrimaryKey series = d.NewExam(connMgr);
            string idFile = Path.Combine(Path.GetTempPath(), "poly-checkin-id-" + Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap id = new Bitmap(40, 25))
            {
                id.Save(idFile);
            }

            // the dialog loads and saves through async handlers: their awaits come back through the loop
            PolygraphData.InLoop(() =>
            {
                CheckInForTest dlg = new CheckInForTest(connMgr, series, d.Examinee, d.Examiner, null, true);
                try
                {
                    dlg.Show();
                    Assert.True(PolygraphData.PumpUntil(() => PolygraphData.Find<Button>(dlg, "b_Save").Enabled, 20));
                    // what the camera and the ID scanner app hand in
                    PolygraphData.Find<PictureBox>(dlg, "pb_Photo").Image = new Bitmap(30, 40);
                    typeof(CheckInForTest).GetField("mIDFile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(dlg, idFile);
                    PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                    Assert.True(PolygraphData.PumpUntil(() => dlg.DialogResult == DialogResult.OK, 20));
                }
                finally
                {
                    dlg.Dispose();
                    File.Delete(idFile);
                }
            });

            DataRow row = PolygraphData.Row(connMgr, "testseries", series);
            Assert.NotEqual(0L, Convert.ToInt64(row["Locked"]) & PolygraphData.TestsEnum("ELockStatus", "eCheckedIn"));
            Assert.False(row.IsNull("CheckInTime"));
            Assert.Equal(d.Examiner.Index, (long)row["FK_Examiner"]);
            DataRow doc = PolygraphData.Rows(connMgr, "SELECT * FROM documents WHERE Owner2=@O AND Owner2Key=@S",
                "@O", (int)PrimaryKey.EOwner.eTestSeries, "@S", series).Single();
            Assert.Equal(d.Examinee.Index, (long)doc["OwnerKey"]);
            Assert.Equal(Path.GetFileName(idFile), doc["Filename"]);
        }
    }
}
